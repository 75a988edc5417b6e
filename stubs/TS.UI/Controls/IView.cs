// Stand-in for the maker's TS.UI library: what a view model sees of the page or window that shows it.
namespace TS.UI.Controls
{
    public interface IView
    {
        ModernFrame NavigationFrame { get; }
    }
}
