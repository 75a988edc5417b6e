// Stand-in for the maker's Peldabex.UI library: the window its dialogs are built on, a plain WPF window.
using System.Windows;

namespace Peldabex.UI.Controls
{
    public class MetroWindow : Window
    {
    }
}
