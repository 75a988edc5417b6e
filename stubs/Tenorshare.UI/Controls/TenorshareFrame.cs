// Stand-in for the maker's Tenorshare.UI library: a WPF frame whose Navigated event gives the page's URI as Source.
using System;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Tenorshare.UI.Controls
{
    public class TenorshareFrame : Frame
    {
        public TenorshareFrame()
        {
            // The pages shown in it bring their own back buttons, which keep their own history.
            NavigationUIVisibility = NavigationUIVisibility.Hidden;
            base.Navigated += (sender, e) =>
            {
                Navigated?.Invoke(this, new Navigation.NavigationEventArgs(e.Uri));
            };
        }

        public new event EventHandler<Navigation.NavigationEventArgs> Navigated;
    }
}
