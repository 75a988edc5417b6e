// Stand-in for the maker's TS.UI library: the page frame, which keeps the pages it has shown.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace TS.UI.Controls
{
    /// <summary>
    /// history holds the pack paths of the pages on the way to the current one, the current page on
    /// top, in the form the program navigates with ("/ReiBoot;component/View/MainView.xaml").
    /// Showing a page already in it goes back to that page; any other page is added on top.
    /// </summary>
    public class ModernFrame : Frame
    {
        private readonly Stack<Uri> history = new Stack<Uri>();

        public ModernFrame()
        {
            NavigationUIVisibility = NavigationUIVisibility.Hidden;
            JournalOwnership = JournalOwnership.OwnsJournal;
            Navigated += OnNavigated;
        }

        internal Stack<Uri> History
        {
            get
            {
                return history;
            }
        }

        private void OnNavigated(object sender, NavigationEventArgs e)
        {
            Uri uri = e.Uri;
            if (uri == null)
            {
                return;
            }
            if (uri.IsAbsoluteUri && uri.Scheme == "pack")
            {
                uri = new Uri(uri.AbsolutePath, UriKind.Relative);
            }

            if (history.Contains(uri))
            {
                while (!history.Peek().Equals(uri))
                {
                    history.Pop();
                }
            }
            else
            {
                history.Push(uri);
            }

            // The frame's own journal would let Backspace or the mouse's back button leave a page
            // behind the program's back: the program goes back through history only.
            while (CanGoBack)
            {
                RemoveBackEntry();
            }
        }

        /// <summary>
        /// The ModernFrame named main_frame in root, else the first ModernFrame in its logical tree.
        /// </summary>
        internal static ModernFrame FindIn(DependencyObject root)
        {
            ModernFrame named = (root as FrameworkElement)?.FindName("main_frame") as ModernFrame;
            return named ?? FindFirst(root);
        }

        private static ModernFrame FindFirst(DependencyObject node)
        {
            if (node is ModernFrame frame)
            {
                return frame;
            }
            foreach (object child in LogicalTreeHelper.GetChildren(node))
            {
                DependencyObject element = child as DependencyObject;
                ModernFrame found = element == null ? null : FindFirst(element);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
