// Stand-in for the maker's TS.UI library: the message dialog that returns the button pressed.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace TS.UI.Controls
{
    /// <summary>
    /// A message with a system icon, an optional view model shown through the DataTemplate its
    /// ResourceKey property names, and the buttons of GetButtons. Result is the result of the button
    /// pressed, None when the window was closed without one.
    /// </summary>
    public class CustomMessageDialog : ModernWindow
    {
        private readonly Image _icon = new Image { Width = 32, Height = 32, Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Top };
        private readonly TextBlock _message = new TextBlock { TextWrapping = TextWrapping.Wrap, MaxWidth = 420 };
        private readonly ContentControl _extra = new ContentControl();
        private readonly StackPanel _buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0) };

        public CustomMessageDialog()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            StackPanel text = new StackPanel();
            text.Children.Add(_message);
            text.Children.Add(_extra);
            DockPanel body = new DockPanel { Margin = new Thickness(20) };
            DockPanel.SetDock(_buttons, Dock.Bottom);
            DockPanel.SetDock(_icon, Dock.Left);
            body.Children.Add(_buttons);
            body.Children.Add(_icon);
            body.Children.Add(text);
            Content = body;
        }

        public MessageBoxResult Result { get; private set; } = MessageBoxResult.None;

        public Button YesButton
        {
            get
            {
                return CreateCloseDialogButton(ResourceText("btn_yes", "Yes"), true, false, MessageBoxResult.Yes);
            }
        }

        public Button CancelButton
        {
            get
            {
                return CreateCloseDialogButton(ResourceText("btn_cancel", "Cancel"), false, true, MessageBoxResult.Cancel);
            }
        }

        protected virtual IEnumerable<Button> GetButtons()
        {
            yield return YesButton;
        }

        protected Button CreateCloseDialogButton(string content, bool isDefault, bool isCancel, MessageBoxResult result = MessageBoxResult.Yes)
        {
            Button button = new Button { Content = content, IsDefault = isDefault, IsCancel = isCancel, MinWidth = 80, Padding = new Thickness(12, 4, 12, 4), Margin = new Thickness(8, 0, 0, 0) };
            button.Click += (sender, e) =>
            {
                Result = result;
                Close();
            };
            return button;
        }

        public static MessageBoxResult ShowMessage<T>(string message, string title, MessageBoxImage system_icon = MessageBoxImage.None, params Window[] main_window) where T : CustomMessageDialog, new()
        {
            T dialog;
            return Show(message, title, system_icon, null, out dialog, main_window);
        }

        public static MessageBoxResult ShowMessage<T>(string message, string title, MessageBoxImage system_icon, object viewModel, params Window[] main_window) where T : CustomMessageDialog, new()
        {
            T dialog;
            return Show(message, title, system_icon, viewModel, out dialog, main_window);
        }

        /// <summary>
        /// dialog is set before the dialog shows, so the caller can close it from elsewhere meanwhile.
        /// </summary>
        public static MessageBoxResult ShowMessage<T>(string message, string title, MessageBoxImage system_icon, out T dialog, params Window[] main_window) where T : CustomMessageDialog, new()
        {
            return Show(message, title, system_icon, null, out dialog, main_window);
        }

        public static MessageBoxResult ShowMessage<T>(string message, string title, MessageBoxImage system_icon, out T dialog, object viewModel, params Window[] main_window) where T : CustomMessageDialog, new()
        {
            return Show(message, title, system_icon, viewModel, out dialog, main_window);
        }

        private static MessageBoxResult Show<T>(string message, string title, MessageBoxImage icon, object viewModel, out T dialog, Window[] owners) where T : CustomMessageDialog, new()
        {
            if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
            {
                T shown = null;
                MessageBoxResult result = Application.Current.Dispatcher.Invoke(() => Show(message, title, icon, viewModel, out shown, owners));
                dialog = shown;
                return result;
            }

            dialog = new T();
            dialog.Fill(message, title, icon, viewModel);
            Window owner = owners?.FirstOrDefault(w => w != null && w.IsVisible);
            if (owner != null)
            {
                dialog.Owner = owner;
            }
            else
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            dialog.ShowDialog();
            return dialog.Result;
        }

        private void Fill(string message, string title, MessageBoxImage icon, object viewModel)
        {
            Title = title;
            _message.Text = message;
            _message.Visibility = string.IsNullOrEmpty(message) ? Visibility.Collapsed : Visibility.Visible;
            _icon.Source = IconSource(icon);
            _icon.Visibility = _icon.Source == null ? Visibility.Collapsed : Visibility.Visible;

            if (viewModel != null)
            {
                DataContext = viewModel;
                string key = viewModel.GetType().GetProperty("ResourceKey")?.GetValue(viewModel) as string;
                DataTemplate template = string.IsNullOrEmpty(key) ? null : TryFindResource(key) as DataTemplate;
                if (template != null)
                {
                    _extra.ContentTemplate = template;
                    _extra.Content = viewModel;
                }
            }

            foreach (Button button in GetButtons())
            {
                _buttons.Children.Add(button);
            }
        }

        private static BitmapSource IconSource(MessageBoxImage icon)
        {
            System.Drawing.Icon systemIcon;
            switch (icon)
            {
                case MessageBoxImage.Error:
                    systemIcon = System.Drawing.SystemIcons.Error;
                    break;
                case MessageBoxImage.Question:
                    systemIcon = System.Drawing.SystemIcons.Question;
                    break;
                case MessageBoxImage.Warning:
                    systemIcon = System.Drawing.SystemIcons.Warning;
                    break;
                case MessageBoxImage.Information:
                    systemIcon = System.Drawing.SystemIcons.Information;
                    break;
                default:
                    return null;
            }
            return Imaging.CreateBitmapSourceFromHIcon(systemIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        private static string ResourceText(string key, string english)
        {
            return Application.Current?.TryFindResource(key) as string ?? english;
        }
    }
}
