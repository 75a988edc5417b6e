/*
 * A window whose code-behind only sets reading direction after InitializeComponent. It uses
 * right-to-left when the current culture name equals ar-AE, ignoring case, and left-to-right
 * otherwise.
 */
using AppService.Core;
using ReiBoot.Controls;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Models;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using TS.UI.Controls;
using AppService.Component;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// ShoppingCartDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ShoppingCartDialog : ModernWindow
    {

        public ShoppingCartDialog()
        {
            InitializeComponent();
            if (Components.LanSer.CurrentInfo.Culture.Name.Equals("ar-AE", StringComparison.InvariantCultureIgnoreCase))
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
            }
        }

      
    }
}
