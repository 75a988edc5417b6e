// Stand-in for the maker's CommonRegister library: its register window, a plain WPF window that
// takes an email and a registration code and refuses every code with a message.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using CommonRegister.Helpers;
using CommonRegister.Models;
using log4net;

namespace CommonRegister.Views
{
    internal class RegisterWindow : Window
    {
        private static readonly ILog _logger = LogManager.GetLogger("loginfo");

        private readonly StackPanel _panel = new StackPanel { Margin = new Thickness(16) };

        private readonly TextBox _emailBox = new TextBox { Margin = new Thickness(0, 2, 0, 8) };

        private readonly TextBox _codeBox = new TextBox { Margin = new Thickness(0, 2, 0, 8) };

        private readonly TextBlock _messageText = new TextBlock { Foreground = Brushes.Firebrick, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) };

        internal static UIElement Banner { get; set; }

        internal static Brush AccentBrush { get; set; }

        private RegisterWindow(string email, string code)
        {
            string productName = ResourceDictionaryHelper.ProductInfo.ProductName;
            Title = string.IsNullOrEmpty(productName) ? "Register" : "Register " + productName;
            Width = 420;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            Language = XmlLanguage.GetLanguage(ResourceDictionaryHelper.Culture.IetfLanguageTag);
            FlowDirection = ResourceDictionaryHelper.Culture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            UIElement banner = Banner;
            if (banner != null && VisualTreeHelper.GetParent(banner) == null)
            {
                _panel.Children.Add(banner);
                Closed += (s, e) => _panel.Children.Remove(banner);
            }
            _emailBox.Text = email ?? string.Empty;
            _codeBox.Text = code ?? string.Empty;
            _panel.Children.Add(new TextBlock { Text = "Email" });
            _panel.Children.Add(_emailBox);
            _panel.Children.Add(new TextBlock { Text = "Registration code" });
            _panel.Children.Add(_codeBox);
            _panel.Children.Add(_messageText);

            Button registerButton = new Button { Content = "Register", IsDefault = true, MinWidth = 90, Margin = new Thickness(0, 0, 8, 0) };
            if (AccentBrush != null)
            {
                registerButton.Background = AccentBrush;
                registerButton.Foreground = Brushes.White;
            }
            registerButton.Click += (s, e) => OnRegister();
            Button buyButton = new Button { Content = "Buy Now", MinWidth = 90, Margin = new Thickness(0, 0, 8, 0) };
            buyButton.Click += (s, e) => CommonUrlAction.RaiseBuyProduct(EnumBuyType.LaunchTabBuy);
            Button cancelButton = new Button { Content = "Cancel", IsCancel = true, MinWidth = 90 };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(registerButton);
            buttons.Children.Add(buyButton);
            buttons.Children.Add(cancelButton);
            _panel.Children.Add(buttons);

            TextBlock links = new TextBlock { Margin = new Thickness(0, 12, 0, 0), TextWrapping = TextWrapping.Wrap };
            links.Inlines.Add(CreateLink("Retrieve registration code", CommonUrlAction.RaiseRegisterQuery));
            links.Inlines.Add(new Run("   "));
            links.Inlines.Add(CreateLink("Account", () => CommonUrlAction.RaiseOpenBrowser(NewRegisterBuyHelper.AccountDomain)));
            links.Inlines.Add(new Run("   "));
            links.Inlines.Add(CreateLink("Order FAQ", CommonUrlAction.RaiseOrderFAQ));
            links.Inlines.Add(new Run("   "));
            links.Inlines.Add(CreateLink("Customer center", CommonUrlAction.RaiseCustomerCenter));
            links.Inlines.Add(new Run("   "));
            links.Inlines.Add(CreateLink("Support", CommonUrlAction.RaiseSupport));
            _panel.Children.Add(links);

            Content = _panel;
        }

        internal static void ShowRegister(string email, string code)
        {
            OnUIThread(() =>
            {
                RegisterWindow window = new RegisterWindow(email, code);
                window.SetOwner();
                window.ShowDialog();
            });
        }

        internal static void ShowDeviceLimit()
        {
            OnUIThread(() =>
            {
                string text = "Your licence has no room left for the connected device.";
                Window owner = OwnerWindow();
                if (owner != null)
                {
                    MessageBox.Show(owner, text, "Device limit", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(text, "Device limit", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            });
        }

        private void OnRegister()
        {
            string message;
            NewRegisterBuyHelper.TryRegister(_emailBox.Text.Trim(), _codeBox.Text.Trim(), out message);
            _messageText.Text = message;
        }

        private void SetOwner()
        {
            Window owner = OwnerWindow();
            if (owner != null)
            {
                Owner = owner;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private static Hyperlink CreateLink(string text, Action action)
        {
            Hyperlink link = new Hyperlink(new Run(text));
            link.Click += (s, e) => action();
            return link;
        }

        /// <summary>
        /// The active window (a dialog may be open over the main window), else the main window.
        /// </summary>
        private static Window OwnerWindow()
        {
            Application app = Application.Current;
            Window owner = app?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? app?.MainWindow;
            return owner != null && owner.IsVisible ? owner : null;
        }

        private static void OnUIThread(Action action)
        {
            Application app = Application.Current;
            if (app == null)
            {
                _logger.Info("CommonRegister: no WPF application is running; the window is not shown.");
                return;
            }
            if (app.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                app.Dispatcher.Invoke(action);
            }
        }
    }
}
