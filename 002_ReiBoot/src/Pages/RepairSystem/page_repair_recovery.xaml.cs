/*
 * Shows the recovery-mode repair page, links to the DFU repair page, and keeps its text in the
 * current language. Each time the page loads, it attaches the language-change handler once and
 * runs it right away. Both then and on later language changes, the handler gives seven content
 * controls the DataTemplate whose resource key equals the current language name.
 */
using ReiBoot.Dialog;
using ReiBoot.Helper;
using System.Windows;
using System.Windows.Controls;
using Peldabex.UI.Command;
using Peldabex.UI.Navigation.LinkCommands;

namespace ReiBoot.Pages.RepairSystem {
    /// <summary>
    /// page_repair_recovery.xaml 的交互逻辑
    /// </summary>
    public partial class page_repair_recovery : UserControl {


        public page_repair_recovery() {
            InitializeComponent();
            // Binding to itself lets XAML bindings such as LinkCommand resolve against this page's
            // own properties.
            this.DataContext = this;
        }

        /// <summary>
        /// Each read builds a new RelayCommand that ignores its parameter and passes this page as
        /// the navigation source, while the click handler passes null.
        /// </summary>
        public RelayCommand LinkCommand {
            get {
                return new RelayCommand((p) => {
                    NavigateLink.Execute("/Pages/RepairSystem/page_repair_DFU.xaml", this);
                });
            }
        }
        private void hlink_dfu_Click(object sender, RoutedEventArgs e) {
            NavigateLink.Execute("/Pages/RepairSystem/page_repair_DFU.xaml", null);
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            // Removing before adding keeps a single subscription even when Loaded fires more than
            // once.
            LanguageHelper.GetInstance().ChangeLanguageEvent -= Page_repair_recovery_ChangeLanguageEvent;
            LanguageHelper.GetInstance().ChangeLanguageEvent += Page_repair_recovery_ChangeLanguageEvent;
            // Applies the current language at once, without waiting for the next change event.
            Page_repair_recovery_ChangeLanguageEvent(LanguageHelper.GetInstance(), null);
        }

        private void Page_repair_recovery_ChangeLanguageEvent(object sender, System.EventArgs args) {
            try {
                var lang = LanguageHelper.GetInstance().CurrentLanguageName;


                // If the language name is "en", this searches upward from the control for a
                // resource keyed "en"; a missing or non-template resource leaves ContentTemplate
                // null.
                var resource86 = this.tb_other_2.TryFindResource(lang);
                DataTemplate dataTemplate86 = resource86 as DataTemplate;
                this.tb_other_2.ContentTemplate = dataTemplate86;

                var resource787 = this.tb_7_2.TryFindResource(lang);
                DataTemplate dataTemplate787 = resource787 as DataTemplate;
                this.tb_7_2.ContentTemplate = dataTemplate787;

                var resource1088 = this.tb_8_2.TryFindResource(lang);
                DataTemplate dataTemplate1088 = resource1088 as DataTemplate;
                this.tb_8_2.ContentTemplate = dataTemplate1088;

                var resource958 = this.tb_apptv_2.TryFindResource(lang);
                DataTemplate dataTemplate958 = resource958 as DataTemplate;
                this.tb_apptv_2.ContentTemplate = dataTemplate958;

                var resource1080 = this.tb_apptv_3.TryFindResource(lang);
                DataTemplate dataTemplate1080 = resource1080 as DataTemplate;
                this.tb_apptv_3.ContentTemplate = dataTemplate1080;

                var resource959 = this.tb_apptv_hd_2.TryFindResource(lang);
                DataTemplate dataTemplate959 = resource959 as DataTemplate;
                this.tb_apptv_hd_2.ContentTemplate = dataTemplate959;

                var resource1081 = this.tb_apptv_hd_3.TryFindResource(lang);
                DataTemplate dataTemplate1081 = resource1081 as DataTemplate;
                this.tb_apptv_hd_3.ContentTemplate = dataTemplate1081;

            } catch (System.Exception ex) {
                // Controls after the one that threw keep their previous templates.
                MessageDialog.Show(Application.Current.MainWindow, MessageDialogType.CommonErrorTemplate, ex.Message);
            }
        }
    }
}
