// Stand-in for the maker's TSEmbeddedPurchase library: its purchase window, a plain WPF window whose
// payment always fails; it can only be cancelled, or hand the user to the program's web links.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using log4net;
using TSEmbeddedPurchase.Helpers;

namespace TSEmbeddedPurchase.Views
{
    internal class PurchaseWindow : Window
    {
        private static readonly ILog _logger = LogManager.GetLogger("loginfo");

        private readonly TextBlock _messageText = new TextBlock { Foreground = Brushes.Firebrick, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 8) };

        internal static UIElement Banner { get; set; }

        internal static FontFamily WindowFontFamily { get; set; }

        private PurchaseWindow()
        {
            Title = "Purchase";
            Width = 460;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            if (WindowFontFamily != null)
            {
                FontFamily = WindowFontFamily;
            }

            DockPanel root = new DockPanel { Margin = new Thickness(16) };
            UIElement banner = Banner;
            if (banner != null && VisualTreeHelper.GetParent(banner) == null)
            {
                DockPanel.SetDock(banner, Dock.Left);
                root.Children.Add(banner);
                Closed += (s, e) => root.Children.Remove(banner);
            }

            StackPanel panel = new StackPanel { Margin = new Thickness(12, 0, 0, 0) };
            panel.Children.Add(new TextBlock { Text = "Not paid yet.", TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(_messageText);

            Button payButton = new Button { Content = "Pay", IsDefault = true, MinWidth = 90, Margin = new Thickness(0, 0, 8, 0) };
            payButton.Click += (s, e) => OnPay();
            Button cancelButton = new Button { Content = "Cancel", IsCancel = true, MinWidth = 90 };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(payButton);
            buttons.Children.Add(cancelButton);
            panel.Children.Add(buttons);

            TextBlock links = new TextBlock { Margin = new Thickness(0, 12, 0, 0), TextWrapping = TextWrapping.Wrap };
            links.Inlines.Add(CreateLink("Buy on the website", TSChinesePurchaseInitHelper.RaiseJumpWebBuy));
            links.Inlines.Add(new Run("   "));
            links.Inlines.Add(CreateLink("User agreement", TSChinesePurchaseInitHelper.RaiseUserAgreement));
            links.Inlines.Add(new Run("   "));
            links.Inlines.Add(CreateLink("Privacy policy", TSChinesePurchaseInitHelper.RaisePrivacyPolicy));
            links.Inlines.Add(new Run("   "));
            links.Inlines.Add(CreateLink("Feedback", TSChinesePurchaseInitHelper.RaiseFeedBack));
            panel.Children.Add(links);

            root.Children.Add(panel);
            Content = root;
        }

        internal static void ShowPurchase()
        {
            Application app = Application.Current;
            if (app == null)
            {
                _logger.Info("TSEmbeddedPurchase: no WPF application is running; the purchase window is not shown.");
                return;
            }
            Action show = () =>
            {
                PurchaseWindow window = new PurchaseWindow();
                Window owner = app.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != window) ?? app.MainWindow;
                if (owner != null && owner.IsVisible)
                {
                    window.Owner = owner;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                else
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                window.ShowDialog();
            };
            if (app.Dispatcher.CheckAccess())
            {
                show();
            }
            else
            {
                app.Dispatcher.Invoke(show);
            }
        }

        private void OnPay()
        {
            _logger.Info("TSEmbeddedPurchase: payment for product " + TSResourceResetHelper.ProductMinPid + " failed: there is no pay service here.");
            _messageText.Text = "The payment could not be made. Nothing was charged.";
        }

        private static Hyperlink CreateLink(string text, Action action)
        {
            Hyperlink link = new Hyperlink(new Run(text));
            link.Click += (s, e) => action();
            return link;
        }
    }
}
