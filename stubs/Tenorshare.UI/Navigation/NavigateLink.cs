// Stand-in for the maker's Tenorshare.UI library: its NavigateLink, the same as Peldabex.UI's.
using System.Windows;

namespace Tenorshare.UI.Navigation.LinkCommands
{
    public static class NavigateLink
    {
        public static void Execute(string uri, DependencyObject target)
        {
            Peldabex.UI.Navigation.LinkCommands.NavigateLink.Execute(uri, target);
        }
    }
}
