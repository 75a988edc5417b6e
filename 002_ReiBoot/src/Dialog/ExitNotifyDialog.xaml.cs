/*
 * A small exit-prompt window. Cancel only closes it. Share first writes a share entry to the log,
 * then opens the share link configured for the current interface language, then closes the window.
 */
using ReiBoot.Helper;
using ReiBoot.Manager;
using System;
using System.Windows;
using System.Windows.Controls;
using Peldabex.UI.Controls;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// ExitNotifyDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ExitNotifyDialog : MetroWindow
    {
        public ExitNotifyDialog()
        {
            this.InitializeComponent();
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void btn_share_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Instance.WriteShareInfo();

            // The link table is indexed first by the lower-cased culture name, such as "en-US"
            // becoming "en-us", and then by the link key.
            string shareURL = VersionManager.GetCurrentVersionInfo().LinkDic[LanguageHelper.Instance.CurrentLanguage.LanguageCulture.Name.ToLower()]["facebook_share_reiboot"];
            System.Diagnostics.Process.Start(shareURL);
            this.Close();
        }
    }
}
