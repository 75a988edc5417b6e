/*
 * Picks a reset illustration from a multi-binding of a string and an AppleDevice, loading a PNG
 * stored in the ReiBoot assembly under a path built from both values and the converter parameter.
 */
using ReiBoot.Enum;
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ReiBoot.Converter
{
    public class ResetImageMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null)
            {
                return null;
            }
            if (values.Length >= 2)
            {
                // The string must come first and the device second. For example, "front",
                // AppleDevice.iPhone and parameter "1" load ResetDevice/iPhone/front-1.png, and a
                // null parameter is formatted as an empty string.
                if (values[0] is string back && values[1] is AppleDevice device)
                {
                    var deviceName = device.ToString();
                    var uri = new Uri(string.Format("/ReiBoot;component/Themes/Images/ResetDevice/{0}/{1}-{2}.png", deviceName, back, parameter), UriKind.RelativeOrAbsolute);
                    ImageSource img = null;
                    try
                    {
                        // Any exception while creating the bitmap is swallowed, and null is
                        // returned instead.
                        img = new BitmapImage(uri);
                    }
                    catch
                    {
                    }
                    return img;
                }
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
