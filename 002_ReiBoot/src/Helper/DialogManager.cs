/*
 * Shows WPF modal dialogs whose flow direction follows the current UI culture: right-to-left for
 * ar-AE and left-to-right for every other culture. The generic overloads create the window
 * themselves. They make the main window its owner, center it there and keep it out of the taskbar.
 * They also set the shared AppVM shadow-layer flag for as long as the blocking ShowDialog call
 * runs, then return DialogResult. CloseDialog queues a search of the open windows onto the UI
 * dispatcher and closes the visible ones of exactly type T, so it can be called from any thread.
 */
using AppService.Component;
using ReiBoot.ViewModels;
using System;
using System.Windows;
using System.Windows.Threading;
using TS.UI.Controls;

namespace ReiBoot.Helper
{
    public class DialogManager
    {
        public static void ShowDialog(ModernWindow dialog)
        {
            // A null dialog is ignored and nothing is shown.
            if (dialog == null)
            {
                return;
            }

            // The culture name comparison ignores case, so "AR-ae" also switches to right-to-left;
            // every other culture gets left-to-right.
            if (Components.LanSer.CurrentInfo.Culture.Name.Equals("ar-AE", StringComparison.InvariantCultureIgnoreCase))
            {
                dialog.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                dialog.FlowDirection = FlowDirection.LeftToRight;
            }
            

            // No owner or start position is set on this path, so the caller's settings on the
            // passed window apply as they are.
            dialog.ShowDialog();
        }

        public static bool? ShowDialog<T>(bool isShowShadowLayer=false) where T : ModernWindow, new()
        {
            
            T dialog = new T();
            if (Components.LanSer.CurrentInfo.Culture.Name.Equals("ar-AE", StringComparison.InvariantCultureIgnoreCase))
            {
                dialog.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                dialog.FlowDirection = FlowDirection.LeftToRight;
            }
            // Setting the main window as Owner is what makes WindowStartupLocation.CenterOwner on
            // the next line center the dialog on it.
            dialog.Owner = System.Windows.Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.ShowInTaskbar = false;
            // The shadow flag holds the caller's choice only while the modal loop runs; afterwards
            // it is set to false, whatever value it had before the call.
            AppVM.Instance.IsShowShadowLayer = isShowShadowLayer;
            dialog.ShowDialog();
            AppVM.Instance.IsShowShadowLayer = false;
            // DialogResult is null when the window is closed without the dialog setting it, so
            // callers should treat null as neither true nor false.
            return dialog.DialogResult;
        }

        public static bool? ShowDialog<T>(object viewmodel,bool isShowShadowLayer = false) where T : ModernWindow, new()
        {
            T dialog = new T();
            if (Components.LanSer.CurrentInfo.Culture.Name.Equals("ar-AE", StringComparison.InvariantCultureIgnoreCase))
            {
                dialog.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                dialog.FlowDirection = FlowDirection.LeftToRight;
            }
            // DataContext is assigned before ShowDialog so bindings resolve against the view model
            // from the first load.
            dialog.DataContext = viewmodel;
            dialog.Owner = System.Windows.Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.ShowInTaskbar = false;
            AppVM.Instance.IsShowShadowLayer = isShowShadowLayer;
            dialog.ShowDialog();
            AppVM.Instance.IsShowShadowLayer = false;
            return dialog.DialogResult;
        }

        public static void CloseDialog<T>() where T : ModernWindow
        {
            var dispatcher = System.Windows.Application.Current.Dispatcher;
            // BeginInvoke returns at once; the windows are closed later on the UI thread, so they
            // may still be open when CloseDialog returns.
            dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Action(() =>
                {
                    var ws = System.Windows.Application.Current.Windows;
                    foreach (Window window in System.Windows.Application.Current.Windows)
                    {
                        // The type check is exact, so windows of a subclass of T are not closed.
                        if (window.GetType() == typeof(T))
                        {
                            var win = (T)window;
                            // Hidden instances of T are skipped and stay open.
                            if (win != null && win.IsVisible)
                            {
                               window.Close();
                            }
                        }
                    }

                }));
        }


        
    }
}
