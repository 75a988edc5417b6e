using AppService.VVM;
using ReiBoot.Dialog;
using ReiBoot.Helper;
using ReiBoot.Interface;
using ReiBoot.View;
using ReiBoot.ViewModels;
using ReiBoot.ViewModels.DialogVM;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Navigation;
using TS.UI.Controls;

namespace ReiBoot
{
    /// <summary>
    /// The program's window: the title, back and close buttons, the menu (MenuCommands) and the
    /// frame main_frame that shows the pages, opened on the home page.
    /// </summary>
    public partial class MainWindow : ModernWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            Title = MainAssemblyHelper.Instance.Title;
            ContentRendered += MainWindow_ContentRendered;
        }

        /// <summary>
        /// Once the window has been shown, the updater checks for a newer version by itself.
        /// </summary>
        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            ContentRendered -= MainWindow_ContentRendered;
            MenuCommands.AutoCheckUpdate();
        }

        /// <summary>
        /// Back goes where the page's view model says (INavigationBack), if it allows it; otherwise
        /// to the page before.
        /// </summary>
        private void Button_Click_Back(object sender, RoutedEventArgs e)
        {
            INavigationBack navigationBack = (main_frame.Content as FrameworkElement)?.DataContext as INavigationBack;
            if (navigationBack == null)
            {
                NavigationHelper.BrowseBack();
                return;
            }
            if (navigationBack.CanNavigationBack())
            {
                NavigationHelper.BrowseBack(navigationBack.BackTarget);
            }
        }

        private void Button_Click_Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// While the close button is disabled (AppVM.IsEnabledCloseBtn), the window's own close
        /// does nothing either. When the discount tip is due, it is shown once; the program closes
        /// only when the user takes its close-program link.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (!AppVM.Instance.IsEnabledCloseBtn)
            {
                e.Cancel = true;
            }
            else if (DiscountHelper.Instance.CheckNeedShowTips())
            {
                DiscountHelper.Instance.RecordShowTips();
                e.Cancel = DialogManager.ShowDialog<DiscountDialog>(new DiscountDlgVM()) != true;
            }
        }

        /// <summary>
        /// The home page has nowhere to go back to.
        /// </summary>
        private void main_frame_Navigated(object sender, NavigationEventArgs e)
        {
            btnBack.Visibility = main_frame.Content is MainView ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
