// Stand-in for the maker's AppService library: page navigation in the main window's frame.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using AppService.Component;
using AppService.Core;
using TS.UI.Controls;

namespace AppService.VVM
{
    /// <summary>
    /// Navigates a ModernFrame (the main window's when none is given) to a pack path such as
    /// "/ReiBoot;component/View/FixiOS/RepairView.xaml" and pairs the page with its view model by
    /// name: ReiBoot.View.FixiOS.RepairView gets ReiBoot.ViewModels.FixiOS.RepairVM, one instance per
    /// page type. Callable from any thread; the navigation is queued on the UI thread.
    /// </summary>
    public static class NavigationHelper
    {
        private static readonly Dictionary<Type, ViewModelBase> _viewModels = new Dictionary<Type, ViewModelBase>();
        private static readonly HashSet<object> _watchedWindows = new HashSet<object>();
        private static ViewModelBase _current;

        public static void GoToPage(string uri)
        {
            Navigate(uri, null, false);
        }

        public static void GoToPage(string uri, ModernFrame frame)
        {
            Navigate(uri, frame, false);
        }

        /// <summary>
        /// Back to the page before the current one.
        /// </summary>
        public static void BrowseBack()
        {
            Navigate(null, null, true);
        }

        /// <summary>
        /// Back to the named page: the pages after it leave the frame's history. An empty uri is the
        /// page before the current one.
        /// </summary>
        public static void BrowseBack(string uri)
        {
            Navigate(uri, null, true);
        }

        public static void BrowseBack(string uri, ModernFrame frame)
        {
            Navigate(uri, frame, true);
        }

        internal static ModernFrame MainFrame()
        {
            Window window = Application.Current?.MainWindow;
            return window == null ? null : ModernFrame.FindIn(window);
        }

        /// <summary>
        /// Called when a page is loaded: deactivates the view model shown before and activates the
        /// page's own.
        /// </summary>
        internal static void Activate(BaseView view)
        {
            ViewModelBase viewModel = ViewModelOf(view.GetType());
            if (viewModel == _current && (viewModel == null || viewModel.View == view))
            {
                return;
            }
            ViewModelBase previous = _current;
            _current = viewModel;
            previous?.OnDeactivate();
            if (viewModel != null)
            {
                view.DataContext = viewModel;
                viewModel.OnActivate();
                viewModel.View = view;
            }
            WatchClosing(Window.GetWindow(view));
        }

        /// <summary>
        /// Gives a window's view model its View (TSApplication hooks it to every ModernWindow's Loaded).
        /// </summary>
        internal static void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            ModernWindow window = sender as ModernWindow;
            ViewModelBase viewModel = window?.DataContext as ViewModelBase;
            if (viewModel != null)
            {
                viewModel.View = window;
            }
        }

        /// <summary>
        /// frame is typed object so that the calls without one stay free of WPF types (Mono tests).
        /// </summary>
        private static void Navigate(string uri, object frame, bool back)
        {
            if (!Execute.HasUIThread)
            {
                Components.Logger.Info("No UI to navigate to " + uri);
                return;
            }
            Execute.UIThreadBeginInvoke(() =>
            {
                ModernFrame target = frame as ModernFrame ?? MainFrame();
                if (target == null)
                {
                    Components.Logger.Error("No ModernFrame to navigate to " + uri);
                    return;
                }
                Uri page = string.IsNullOrEmpty(uri)
                    ? (back ? target.History.Skip(1).FirstOrDefault() : null)
                    : new Uri(uri, UriKind.RelativeOrAbsolute);
                if (page != null)
                {
                    target.Navigate(page);
                }
            });
        }

        private static ViewModelBase ViewModelOf(Type viewType)
        {
            ViewModelBase viewModel;
            if (!_viewModels.TryGetValue(viewType, out viewModel))
            {
                Type viewModelType = viewType.Assembly.GetType(ViewModelName(viewType));
                if (viewModelType != null && typeof(ViewModelBase).IsAssignableFrom(viewModelType))
                {
                    viewModel = (ViewModelBase)Activator.CreateInstance(viewModelType, true);
                }
                _viewModels[viewType] = viewModel;
            }
            return viewModel;
        }

        /// <summary>
        /// The namespace part View becomes ViewModels, the suffix View becomes VM.
        /// </summary>
        private static string ViewModelName(Type viewType)
        {
            string[] parts = (viewType.Namespace ?? string.Empty).Split('.');
            int index = Array.LastIndexOf(parts, "View");
            if (index >= 0)
            {
                parts[index] = "ViewModels";
            }
            string name = viewType.Name.EndsWith("View") ? viewType.Name.Substring(0, viewType.Name.Length - 4) : viewType.Name;
            return string.Join(".", parts) + "." + name + "VM";
        }

        private static void WatchClosing(Window window)
        {
            if (window != null && _watchedWindows.Add(window))
            {
                window.Closing += OnWindowClosing;
            }
        }

        private static void OnWindowClosing(object sender, CancelEventArgs e)
        {
            if (_current != null)
            {
                bool isCancel = e.Cancel;
                _current.OnClosing(ref isCancel);
                e.Cancel = isCancel;
            }
        }
    }
}
