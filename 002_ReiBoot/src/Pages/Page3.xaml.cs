/*
 * Builds a page that uses a FixStuckViewModel as its data context and shows a localized sentence
 * in tb_contact with a clickable link that runs the view model's OpenSubmitDialogAction. The
 * sentence is built when the control loads and rebuilt whenever the language changes. A purchase
 * link is read from the version manager and re-read when version info updates.
 */
using ReiBoot.Helper;
using System;
using System.Configuration;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ReiBoot.Pages
{
    public partial class Page3 : UserControl
    {
        string updateUrl = "";

        public Page3()
        {
            InitializeComponent();

            DataContext = new ViewModel.FixStuckViewModel();

            updateUrl = Manager.VersionManager.GetInstance().GetCurrentVersionLinkInfo("buy").ToString();

            // Rebuilds the link text so it follows the newly selected language.
            LanguageHelper.GetInstance().ChangeLanguageEvent += (p, q) =>
            {
                ChangeLinkText("FixiOSStuck_openSubmitDialog", "FixiOSStuck_openSubmitDialog_link", tb_contact, (DataContext as ViewModel.FixStuckViewModel).OpenSubmitDialogAction);
            };

            Manager.VersionManager.GetInstance().UpdateVersionInfoEvent += () =>
            {
                updateUrl = Manager.VersionManager.GetInstance().GetCurrentVersionLinkInfo("buy").ToString();
            };

        }

        /// <summary>
        /// Splits the localized sentence around the first occurrence of the localized link text,
        /// e.g. "Click here now" with link "here" gives "Click ", "here", " now". If the link text
        /// is absent, IndexOf returns -1 and Substring throws ArgumentOutOfRangeException.
        /// </summary>
        void ChangeLinkText(string desttext, string destlink, TextBlock dest, Action destAction, bool useAccentColor = false)
        {
            string[] str = new string[3];
            string tmp = LanguageHelper.GetInstance().GetString(desttext);
            str[0] = tmp.Substring(0, tmp.IndexOf(LanguageHelper.GetInstance().GetString(destlink)));
            str[1] = LanguageHelper.GetInstance().GetString(destlink);
            str[2] = tmp.Substring(tmp.IndexOf(LanguageHelper.GetInstance().GetString(destlink)) + LanguageHelper.GetInstance().GetString(destlink).Length);

            Run cur = new Run(str[0]);
            
            Run desturl = new Run(str[1]);
            Hyperlink hyperlink = new Hyperlink(desturl);
            // By default the link takes the TextBlock's own colour; otherwise it uses the accent
            // brush of the theme named in the "Theme" app setting.
            if (!useAccentColor)
            {
                hyperlink.Foreground = dest.Foreground;
            }
            else
            {
                hyperlink.Foreground = (SolidColorBrush)UI.ThemeManager.GetAccent(ConfigurationManager.AppSettings["Theme"]).Resources["AccentColorBrush"];
            }
            hyperlink.Click += (x, y) =>
            {
                destAction();
            };

            Run next = new Run(str[2]);

            dest.BeginInit();
            // Clearing first keeps repeated calls from appending duplicate runs.
            dest.Inlines.Clear();
            dest.Inlines.Add(cur);
            dest.Inlines.Add(hyperlink);
            dest.Inlines.Add(next);
            dest.EndInit();
        }

        /// <summary>
        /// Sends the main window to the repair modules page.
        /// </summary>
        private void btn_upgrade_Click(object sender, RoutedEventArgs e)
        {
            (Application.Current.MainWindow as MainWindow).NavigateTo("/Pages/RepairSystem/page_repair_modules_main.xaml");
        }
        /// <summary>
        /// Builds the link text for the first time.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ChangeLinkText("FixiOSStuck_openSubmitDialog", "FixiOSStuck_openSubmitDialog_link", tb_contact, (DataContext as ViewModel.FixStuckViewModel).OpenSubmitDialogAction);
        }
    }
}
