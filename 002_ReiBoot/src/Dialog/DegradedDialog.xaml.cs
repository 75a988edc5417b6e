/*
 * A modal confirmation window whose caller reads the answer from ShowDialog's return value. OK
 * sets DialogResult to true and Cancel sets it to false, and each then closes the window. A
 * hyperlink opens the downgrade guide link. The Loaded handler and the OnApplyTemplate override
 * add nothing beyond the base window's behavior.
 */
using AppService.Core;
using ReiBoot.Controls;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Models;
using iTunesRepairCommon.Helpers;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using TS.UI.Controls;
using AppService.Component;
using TSEmbeddedPurchase.Helpers;
using TS.Common.Helper;
using System.Windows.Controls.Primitives;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// DegradedDialog.xaml 的交互逻辑
    /// </summary>
    public partial class DegradedDialog : ModernWindow
    {
        ILanguageService _lanSer = AppService.Core.IoC.Get<ILanguageService>();

        public DegradedDialog()
        {
            InitializeComponent();
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
        private void Button_Click_OK(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }


        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Passes "MenuKeepData" along with the DowngradeGuide link type. The window stays open
            // and its DialogResult is left unchanged.
            TSCommon.__nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(TSCommon.ProductLinkType.DowngradeGuide, "MenuKeepData");
        }
    }
}
