// Stand-in for the maker's Peldabex.UI library: LinkCommands.NavigateLink as reached through Peldabex.UI.Command.
using System.Windows;

namespace Peldabex.UI.Command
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
