/*
 * A blocking notice shown when required media software is missing. Its message text comes from the
 * window's Tag. The button and every other way of closing the window shut down the whole
 * application, while the hyperlink opens a fixed download page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Peldabex.UI.Controls;
using System.Diagnostics;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// NoiTunesDialog.xaml 的交互逻辑
    /// </summary>
    public partial class NoiTunesDialog : MetroWindow
    {
        public NoiTunesDialog()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            // Tag must be assigned before the template is applied, because a null Tag would throw
            // here.
            this.tb_iTunes.Text = this.Tag.ToString();
            base.OnApplyTemplate();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(@"http://www.apple.com/iTunes/download");
        }

        private void MetroWindow_Closed(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }   
    }
}
