// Stand-in for the maker's FeedbackCommon library: its feedback window, a plain WPF window that
// takes an email address and a description and sends them with the program's logs.
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FeedbackCommon.Helpers;
using RegisterAndLog;

namespace FeedbackCommon.Views
{
    internal class FeedbackWindow : Window
    {
        private readonly string _info;

        private readonly TextBox _emailBox = new TextBox { Margin = new Thickness(0, 2, 0, 8) };

        private readonly TextBox _descriptionBox = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Height = 140, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Margin = new Thickness(0, 2, 0, 8) };

        private readonly TextBlock _messageText = new TextBlock { Foreground = Brushes.Firebrick, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) };

        private readonly Button _sendButton = new Button { Content = "Send", IsDefault = true, MinWidth = 90, Margin = new Thickness(0, 0, 8, 0) };

        internal FeedbackWindow(CultureInfo culture, string info)
        {
            _info = info;
            culture = culture ?? CultureInfo.CurrentUICulture;
            Title = "Feedback";
            Width = 460;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            Language = XmlLanguage.GetLanguage(culture.IetfLanguageTag);
            FlowDirection = culture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            StackPanel panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = "Your email address" });
            panel.Children.Add(_emailBox);
            panel.Children.Add(new TextBlock { Text = "Describe the problem (the program's logs are attached)" });
            panel.Children.Add(_descriptionBox);
            panel.Children.Add(_messageText);

            _sendButton.Click += (s, e) => OnSend();
            Button cancelButton = new Button { Content = "Cancel", IsCancel = true, MinWidth = 90 };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(_sendButton);
            buttons.Children.Add(cancelButton);
            panel.Children.Add(buttons);

            TextBlock links = new TextBlock { Margin = new Thickness(0, 12, 0, 0), TextWrapping = TextWrapping.Wrap };
            links.Inlines.Add(CreateLink("Customer center", CommonAction.RaiseCustomerCenter));
            links.Inlines.Add(new Run("   "));
            links.Inlines.Add(CreateLink("Support", CommonAction.RaiseSupport));
            links.Inlines.Add(new Run("   "));
            links.Inlines.Add(CreateLink("Order FAQ", CommonAction.RaiseOrderFAQ));
            panel.Children.Add(links);

            Content = panel;
        }

        private void OnSend()
        {
            string email = _emailBox.Text.Trim();
            string description = _descriptionBox.Text.Trim();
            if (!Verify.IsEmail(email))
            {
                _messageText.Text = "Please enter a valid email address.";
                return;
            }
            if (string.IsNullOrEmpty(description))
            {
                _messageText.Text = "Please describe the problem.";
                return;
            }
            _messageText.Text = "Sending...";
            _sendButton.IsEnabled = false;
            Task.Run(() => FeedbackSender.Send(email, description, _info)).ContinueWith(task =>
            {
                if (!task.IsFaulted && task.Result)
                {
                    ShowSent();
                }
                else
                {
                    _messageText.Text = "Your feedback could not be sent. Please try again.";
                    _sendButton.IsEnabled = true;
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void ShowSent()
        {
            StackPanel panel = new StackPanel { Margin = new Thickness(16) };
            string imagePath = ResourceDictionaryHelper.SuccessImagePath;
            if (!string.IsNullOrEmpty(imagePath))
            {
                try
                {
                    panel.Children.Add(new Image { Source = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute)), Height = 64, Margin = new Thickness(0, 0, 0, 8) });
                }
                catch (Exception ex) when (ex is UriFormatException || ex is System.IO.IOException || ex is NotSupportedException)
                {
                }
            }
            panel.Children.Add(new TextBlock { Text = "Thank you. Your feedback has been sent.", HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 0, 0, 12) });
            Button closeButton = new Button { Content = "Close", IsDefault = true, IsCancel = true, MinWidth = 90, HorizontalAlignment = HorizontalAlignment.Center };
            closeButton.Click += (s, e) => Close();
            panel.Children.Add(closeButton);
            Content = panel;
        }

        private static Hyperlink CreateLink(string text, Action action)
        {
            Hyperlink link = new Hyperlink(new Run(text));
            link.Click += (s, e) => action();
            return link;
        }
    }
}
