/*
 * Reads the navigation back stack of the main window's frame so that callers can ask whether a
 * page type was visited. GetHistory reads the frame's non-public "history" field by reflection.
 * When called off the dispatcher thread, it queues the read on that thread and blocks until the
 * read finishes. IsHistoryPage builds the pack-style URI for a page type and looks it up in that
 * stack.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using TS.UI.Controls;

namespace ReiBoot.Helper
{
    public class NavigationHistoryHelper
    {
        public static Stack<Uri> GetHistory()
        {
            try
            {
                Stack<Uri> historyStack = null;
                ModernFrame frame = null;
                // WPF objects may be touched only on their dispatcher thread. A background caller
                // therefore queues the read and waits on the event, and the UI thread must be free
                // to run the queued action for WaitOne to return.
                if (Thread.CurrentThread != Application.Current.Dispatcher.Thread)
                {
                    AutoResetEvent resetEvent = new AutoResetEvent(false);
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        try
                        {
                            // If there is no main window, or it is not a MainWindow, reading
                            // main_frame throws; the catch logs it and the result stays null.
                            frame = ((Application.Current.MainWindow == null) ? null : (Application.Current.MainWindow as MainWindow)).main_frame;
                            // The value returned is the frame's own Stack object, not a copy.
                            historyStack = ((frame == null) ? null : frame.GetType().GetField("history", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(frame) as Stack<Uri>);
                        }
                        catch (Exception ex)
                        {
                            historyStack = null;
                            LogHelper.WriteLog(string.Format("GetHistoryError:{0}", ex));
                        }
                        finally
                        {
                            // The event is set in finally so the waiting thread is released even
                            // when the read fails.
                            resetEvent.Set();
                        }
                    }));
                    resetEvent.WaitOne();
                }
                else
                {
                    frame = ((Application.Current.MainWindow == null) ? null : (Application.Current.MainWindow as MainWindow)).main_frame;
                    historyStack = ((frame == null) ? null : frame.GetType().GetField("history", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(frame) as Stack<Uri>);
                }
                return historyStack;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(string.Format("GetHistoryError:{0}", ex));
                return null;
            }
        }

        public static bool IsHistoryPage<T>()
        {
            bool result = false;
            Uri pageUri;
            try
            {
                Stack<Uri> stack = GetHistory();
                if (stack == null || stack.Count == 0)
                {
                    return result;
                }
                // The first namespace segment is replaced by the "/ReiBoot;component" prefix. For
                // example, ReiBoot.Views.HomePage becomes /ReiBoot;component/Views/HomePage.xaml,
                // so a page matches only if its folder path mirrors its namespace.
                string[] pageFullNames = typeof(T).FullName.Split(new char[]
                {
                        '.'
                });
                string uriPath = "/ReiBoot;component";
                for (int i = 1; i < pageFullNames.Length; i++)
                {
                    uriPath = uriPath + "/" + pageFullNames[i];
                }
                uriPath += ".xaml";
                pageUri = new Uri(uriPath, UriKind.RelativeOrAbsolute);
                // Contains compares by Uri equality, so stored entries must have exactly this
                // form.
                result = stack.Contains(pageUri);
                return result;
            }

            catch (Exception ex)
            {
                LogHelper.WriteLog(string.Format("IsHistoryPageError:{0}", ex));
                return result;
            }
        }
    }
}
