// Stand-in for the maker's Tenorshare.UI library: its window, the same plain WPF window as Peldabex.UI's.
namespace Tenorshare.UI.Controls
{
    public class MetroWindow : Peldabex.UI.Controls.MetroWindow
    {
    }
}
