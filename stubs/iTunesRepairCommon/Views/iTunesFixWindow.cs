// Stand-in for the maker's iTunesRepairCommon library: its repair window, a plain WPF window that
// says the iTunes and driver repair is not available here.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace iTunesRepairCommon.Views
{
    internal class iTunesFixWindow : Window
    {
        internal static Brush ButtonBackground { get; set; }

        internal static Brush ButtonForeground { get; set; }

        internal static double ButtonCornerRadius { get; set; }

        internal static Brush CheckedForeground { get; set; }

        internal static double WindowCornerRadius { get; set; }

        internal static Brush CloseMinButtonForeground { get; set; }

        internal iTunesFixWindow(CultureInfo culture, string productName)
        {
            culture = culture ?? CultureInfo.CurrentUICulture;
            Title = string.IsNullOrEmpty(productName) ? "iTunes repair" : productName + " - iTunes repair";
            Width = 420;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            Language = XmlLanguage.GetLanguage(culture.IetfLanguageTag);
            FlowDirection = culture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            StackPanel panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock
            {
                Text = "The repair of iTunes and of the Apple device drivers is not available here. Nothing was changed on this computer.",
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 0, 0, 12)
            });
            Button okButton = new Button { Content = "OK", IsDefault = true, IsCancel = true, MinWidth = 90, Padding = new Thickness(8, 4, 8, 4), HorizontalAlignment = HorizontalAlignment.Right };
            ApplyButtonStyle(okButton);
            okButton.Click += (s, e) => Close();
            panel.Children.Add(okButton);
            Content = panel;
        }

        /// <summary>
        /// The program's button colours and corner radius.
        /// </summary>
        private static void ApplyButtonStyle(Button button)
        {
            if (ButtonBackground == null)
            {
                return;
            }
            button.Background = ButtonBackground;
            button.Foreground = ButtonForeground ?? Brushes.White;
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(ButtonCornerRadius));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(Control.PaddingProperty));
            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            border.AppendChild(content);
            button.Template = new ControlTemplate(typeof(Button)) { VisualTree = border };
        }
    }
}
