// Stand-in for the maker's WPFAssets library: walks up the visual (or logical) tree.
using System.Windows;
using System.Windows.Media;

namespace WPFAssets.Helpers
{
    public static class VisualTreeHelperEx
    {
        public static T GetParentObject<T>(DependencyObject obj) where T : DependencyObject
        {
            DependencyObject parent = obj;
            while (parent != null)
            {
                if (parent is T found)
                {
                    return found;
                }
                parent = parent is Visual ? VisualTreeHelper.GetParent(parent) ?? LogicalTreeHelper.GetParent(parent) : LogicalTreeHelper.GetParent(parent);
            }
            return null;
        }
    }
}
