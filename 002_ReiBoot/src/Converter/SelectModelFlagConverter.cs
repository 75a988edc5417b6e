using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;

namespace ReiBoot.Converter
{
    /// <summary>
    /// Shows an image from the iOSUpAndDown folder by file name, and reports Visible only when that
    /// file exists as a resource.
    /// </summary>
    public class SelectModelFlagConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Target types other than Visibility and ImageSource, and any exception thrown by
            // the image helper, leave Binding.DoNothing so the target keeps its value; an
            // exception for a Visibility target collapses the element.
            var result = Binding.DoNothing;
            try
            {
                if (targetType == typeof(Visibility))
                {
                    result = this.ToVisibility(value);
                }
                else if (targetType == typeof(ImageSource))
                {
                    result = this.ToImageSource(value);
                }
            }
            catch {
                if (targetType == typeof(Visibility))
                {
                    result = Visibility.Collapsed;
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }


        protected Visibility ToVisibility(object value)
        {
            var str = value as string;
            if (string.IsNullOrEmpty(str))
            {
                return Visibility.Collapsed;
            }
            var manifestUri = new Uri("/ReiBoot;component/Themes/Images/iOSUpAndDown/" + str, UriKind.RelativeOrAbsolute);
            // The stream is opened only to test that the resource exists, then closed at once;
            // GetResourceStream throws for a missing resource, which Convert catches, so the
            // element is collapsed.
            var manifestResourceStream = Application.GetResourceStream( manifestUri);
            if (manifestResourceStream != null && manifestResourceStream.Stream != null)
            {
                manifestResourceStream.Stream.Close();
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        protected ImageSource ToImageSource(object value)
        {
            var str = value as string;
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }

            // A missing file makes BitmapImage throw here, which Convert also catches.
            return new BitmapImage(new Uri("/ReiBoot;component/Themes/Images/iOSUpAndDown/" + str, UriKind.RelativeOrAbsolute));
        }
    }
}
