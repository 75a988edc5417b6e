// Stand-in for the maker's Peldabex.UI library: LinkCommands.NavigateLink, the name some pages use for NavigateLink.
using System.Windows;

namespace Peldabex.UI.Navigation.LinkCommands
{
    public static class LinkCommands
    {
        public static class NavigateLink
        {
            public static void Execute(string uri, DependencyObject target)
            {
                global::Peldabex.UI.Navigation.LinkCommands.NavigateLink.Execute(uri, target);
            }
        }
    }
}
