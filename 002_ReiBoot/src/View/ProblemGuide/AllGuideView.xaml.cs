/*
 * Loads the AllGuideView markup into a BaseView; the code-behind holds no fields or shared state.
 */
using AppService.VVM;
using System.Windows;

namespace ReiBoot.View.ProblemGuide
{
    /// <summary>
    /// Interaction logic for AllGuideView.xaml
    /// </summary>
    public partial class AllGuideView : BaseView
    {
        public AllGuideView()
        {
            InitializeComponent();
        }

        private void BaseView_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
