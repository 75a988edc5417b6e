/*
 * Code-behind for a user control whose button click navigates to the fix-mode selection page.
 */
#region

using System.Windows;
using System.Windows.Controls;
using AppService.VVM;

#endregion

namespace ReiBoot.View.FixiOS
{
    /// <summary>
    ///     iOSProBrlmView.xaml 的交互逻辑
    /// </summary>
    public partial class iOSProbrlmView : UserControl
    {
        public iOSProbrlmView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Null is passed as the frame argument, so no particular frame is named for this
            // navigation.
            NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml", null);
        }
    }
}
