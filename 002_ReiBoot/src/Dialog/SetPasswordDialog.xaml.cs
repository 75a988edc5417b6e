/*
 * The code-behind only runs InitializeComponent, so everything this window shows and does is
 * defined by its XAML.
 */
using AppService.Core;
using ReiBoot.Helper;
using ReiBoot.Manager;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using TS.UI.Controls;
using ReiBoot.Models;
using AppService.Component;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// SetPasswordDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SetPasswordDialog : ModernWindow
    {
        public SetPasswordDialog()
        {
            InitializeComponent();
        }
    }

}
