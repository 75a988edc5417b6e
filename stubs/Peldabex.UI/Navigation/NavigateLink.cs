// Stand-in for the maker's Peldabex.UI library: the link command that navigates a frame to a page.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Peldabex.UI.Navigation.LinkCommands
{
    public static class NavigateLink
    {
        /// <summary>
        /// Navigates the frame that target is or lies in to uri (e.g. "/Pages/page1.xaml"). A null
        /// target stands for the element with the keyboard focus, as for a routed command. With no
        /// frame above it, the first frame of the main window is navigated.
        /// </summary>
        public static void Execute(string uri, DependencyObject target)
        {
            Frame frame = FindParentFrame(target ?? Keyboard.FocusedElement as DependencyObject) ?? FindMainFrame();
            if (frame == null)
            {
                return;
            }
            frame.Navigate(new Uri(uri, UriKind.RelativeOrAbsolute));
        }

        private static Frame FindParentFrame(DependencyObject element)
        {
            while (element != null)
            {
                if (element is Frame frame)
                {
                    return frame;
                }
                DependencyObject parent = null;
                if (element is Visual || element is Visual3D)
                {
                    parent = VisualTreeHelper.GetParent(element);
                }
                element = parent ?? LogicalTreeHelper.GetParent(element);
            }
            return null;
        }

        private static Frame FindMainFrame()
        {
            if (Application.Current == null || Application.Current.MainWindow == null)
            {
                return null;
            }
            // Breadth first, so the window's own frame is found before any frame inside a page.
            Queue<DependencyObject> queue = new Queue<DependencyObject>();
            queue.Enqueue(Application.Current.MainWindow);
            while (queue.Count > 0)
            {
                DependencyObject element = queue.Dequeue();
                if (element is Frame frame)
                {
                    return frame;
                }
                foreach (object child in LogicalTreeHelper.GetChildren(element))
                {
                    if (child is DependencyObject dependencyObject)
                    {
                        queue.Enqueue(dependencyObject);
                    }
                }
            }
            return null;
        }
    }
}
