/*
 * A marketing popup window. Its constructor passes an open_marketing_popup GAMessageEx to GA. The
 * hyperlink passes a click_marketing_popup message labelled close_program, then closes the window
 * with DialogResult true, so the caller of ShowDialog gets true.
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
    /// DiscountDialog.xaml 的交互逻辑
    /// </summary>
    public partial class DiscountDialog : ModernWindow
    {
        

        public DiscountDialog()
        {
            InitializeComponent();
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.open_marketing_popup, Label = System.String.Empty });
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.click_marketing_popup, Label = "close_program" });
            DialogResult = true;
            this.Close();
        }

    }
}
