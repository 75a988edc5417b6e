// Stand-in for the maker's AppService library: the base of the program's pages.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TS.UI.Controls;

namespace AppService.VVM
{
    /// <summary>
    /// A page shown in a ModernFrame; when it is loaded there, NavigationHelper gives it its view model.
    /// </summary>
    public class BaseView : Page, IView
    {
        public BaseView()
        {
            Loaded += (sender, e) => NavigationHelper.Activate(this);
        }

        /// <summary>
        /// The frame showing this page, else the main window's frame.
        /// </summary>
        public ModernFrame NavigationFrame
        {
            get
            {
                DependencyObject parent = VisualTreeHelper.GetParent(this);
                while (parent != null && !(parent is ModernFrame))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }
                return parent as ModernFrame ?? NavigationHelper.MainFrame();
            }
        }
    }
}
