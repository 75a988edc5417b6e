/*
 * Loads the ProblemGuideMainView markup and, on each Loaded event, sets MoreTools as the current
 * product function; it also decorates recommended entries as their Borders load.
 */
using AppService.VVM;
using ReiBoot.Decorators;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.ViewModels.ProblemGuide;
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.View.ProblemGuide
{
    /// <summary>
    /// Interaction logic for ProblemGuideMainView.xaml
    /// </summary>
    public partial class ProblemGuideMainView : BaseView
    {
        public ProblemGuideMainView()
        {
            InitializeComponent();
        }

        private void BaseView_Loaded(object sender, RoutedEventArgs e)
        {
            ProductFunctionHelper.CurFunctionType = ProductFunction.MoreTools;
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            // Returns without action when the sender is not a Border or its DataContext is not a
            // ProblemGuideData.
            Border tempBorder = sender as Border;
            if (null != tempBorder)
            {
                ProblemGuideData _Data = tempBorder.DataContext as ProblemGuideData;
                if (null != _Data)
                {
                    // Only a RecommendFlag of 1 or more gets the adorner: 0 or a negative value
                    // returns here, while a flag of 2 reaches AddToAdornerLayer with the MoreFunc
                    // type.
                    if (_Data.FunData.RecommendFlag < 1)
                    {
                        return;
                    }
                    MainFunctionAdornerDecorator.AddToAdornerLayer(AdornerDecoratorType.MoreFunc, tempBorder, false);
                }
            }
        }
    }
}
