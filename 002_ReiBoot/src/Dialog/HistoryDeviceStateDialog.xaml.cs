/*
 * A window whose code-behind only sets reading direction after InitializeComponent. It uses
 * right-to-left when the current culture name equals ar-AE, compared ignoring case, and
 * left-to-right for every other culture.
 */
using AppService.Core;
using ReiBoot.Controls;
using ReiBoot.Helper;
using ReiBoot.Manager;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using TS.UI.Controls;
using AppService.Component;
using ReiBoot.Enum;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// HistoryDeviceStateDialog.xaml 的交互逻辑
    /// </summary>
    public partial class HistoryDeviceStateDialog : ModernWindow
    {

        public HistoryDeviceStateDialog()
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
