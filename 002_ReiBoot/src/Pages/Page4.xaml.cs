/*
 * A WPF page whose Continue button queries the iTunes environment through CheckiTunesStore and
 * then either navigates to the repair modules page or opens the component dialog. Before the
 * dialog opens, it re-runs the install command if the install is in a low-disk or failed step.
 * Upgrade opens the product update link, Back navigates to page1, and Loaded looks up the
 * enclosing repair_main page.
 */
using ReiBoot.Dialog;
using ReiBoot.Helper;
using ReiBoot.Pages.RepairSystem;
using ReiBoot.ViewModel;
using Peldabex.UI.Navigation.LinkCommands;
using System.Windows;
using System.Windows.Controls;



namespace ReiBoot.Pages
{
    /// <summary>
    /// Page4.xaml 的交互逻辑
    /// </summary>
    public partial class Page4 : UserControl
    {
        private page_repair_modules_main parentControl = null;
        public Page4()
        {
            InitializeComponent();

            // Each page instance gets its own FixStuckViewModel as binding source.
            DataContext = new FixStuckViewModel();
        }

        private void btn_Continue_Click(object sender, RoutedEventArgs e)
        {
            // CheckiTunesEnv is called anew for each branch test; results other than the three
            // handled values leave the click without any action.
            if (DllWrapper.CheckiTunesStore.Instance().CheckiTunesEnv() == DllWrapper.CheckiTunesStore.TunesEnvResult.ITUNES_NOT_INSTALL)
            {
                if (ViewModelLocator.GetInstance().InstallComponent.IsNeedInstall())
                {
                    // Only the DownloadLowDisk, InstallLowSysDisk and InstallFailed steps restart
                    // installation; in any other step the dialog is shown without re-running the
                    // command.
                    if (ViewModelLocator.GetInstance().InstallComponent.Step == InstallComponentStep.DownloadLowDisk ||
                        ViewModelLocator.GetInstance().InstallComponent.Step == InstallComponentStep.InstallLowSysDisk || 
                        ViewModelLocator.GetInstance().InstallComponent.Step == InstallComponentStep.InstallFailed)
                    {
                        ((Peldabex.UI.Command.CommandBase)ViewModelLocator.GetInstance().InstallComponent.InstallCommand).Execute(null);
                    }

                    ComponentDialog.ShowComponentDialog(Application.Current.MainWindow);
                }
                else
                {
                    // iTunes is absent but no component install is needed, so the repair flow can
                    // proceed directly.
                    LinkCommands.NavigateLink.Execute("/Pages/RepairSystem/page_repair_modules_main.xaml", null);
                }
            }
            else if (DllWrapper.CheckiTunesStore.Instance().CheckiTunesEnv() == DllWrapper.CheckiTunesStore.TunesEnvResult.ALL_FILES_OK)
            {
                LinkCommands.NavigateLink.Execute("/Pages/RepairSystem/page_repair_modules_main.xaml", null);
            }
            else if (DllWrapper.CheckiTunesStore.Instance().CheckiTunesEnv() == DllWrapper.CheckiTunesStore.TunesEnvResult.ITUNES_VERSION_ERROR)
            {
                // A version error skips the IsNeedInstall check, so the component dialog always
                // opens here, after the same retry of stuck installs.
                if (ViewModelLocator.GetInstance().InstallComponent.Step == InstallComponentStep.DownloadLowDisk ||
                        ViewModelLocator.GetInstance().InstallComponent.Step == InstallComponentStep.InstallLowSysDisk ||
                        ViewModelLocator.GetInstance().InstallComponent.Step == InstallComponentStep.InstallFailed)
                {
                    ((Peldabex.UI.Command.CommandBase)ViewModelLocator.GetInstance().InstallComponent.InstallCommand).Execute(null);
                }

                ComponentDialog.ShowComponentDialog(Application.Current.MainWindow);
            }
        }


        private void btn_Upgrade_Click(object sender, RoutedEventArgs e)
        {
            TSCommon.iTunesHelper.Instance().JumpLink(TSCommon.ProductLinkType.Update, string.Empty); 
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Searches up the visual tree for the page_repair_modules_main named repair_main.
            this.parentControl = VisualTreeHelper.GetParentObject<page_repair_modules_main>(this, "repair_main");

        }
        private void btn_back_Click(object sender, RoutedEventArgs e)
        {
            LinkCommands.NavigateLink.Execute("/Pages/page1.xaml", null);
        }
    }
}
