// Stand-in for the maker's Tenorshare.UI library: what TenorshareFrame.Navigated tells.
using System;

namespace Tenorshare.UI.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri source)
        {
            Source = source;
        }

        public Uri Source { get; private set; }
    }
}
