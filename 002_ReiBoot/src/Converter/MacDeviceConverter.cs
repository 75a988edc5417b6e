/*
 * Maps a Mac model name from a binding to one of two drawing images in the application resources,
 * one for the laptop models and one for the desktop models. The conversion is one-way.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows;

namespace ReiBoot.Converter
{
    public class MacDeviceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            // A value that is not a string gives null, the same as a null value.
            if (value is string str)
            {
                return DeviceToImage(str);
            }
            return null;
        }

        private object DeviceToImage(string device)
        {
            object image = null;
            var resDic = Application.Current.Resources;
            var key = string.Empty;
            // Names must match exactly, case included. For example, "Mac mini" maps to
            // iMacDrawingImage, while "mac mini" falls to the default and finds no image.
            switch (device)
            {
                case "MacBook Air":
                case "MacBook Pro":
                    key = "macbookDrawingImage";
                    break;
                case "iMac":
                case "iMac Pro":
                case "Mac mini":
                case "Mac Studio":
                case "Mac Pro":
                    key = "iMacDrawingImage";
                    break;
                default:
                    break;
            }
            if (resDic.Contains(key))
            {
                image = resDic[key];
            }
            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing leaves the source unchanged if a binding ever calls back.
            return Binding.DoNothing;
        }
    }
}
