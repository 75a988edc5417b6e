/*
 * Prefixes a bound version value with the OS family name of the current device, which is read from
 * DeviceManager rather than from the binding itself.
 */
using System;
using System.Windows.Data;

namespace ReiBoot.Converter
{
    class VersionDeviceTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns null when there is no value or when the current device has no type string.
            if (value == null || string.IsNullOrEmpty(Manager.DeviceManager.Instance.CurrentDevice.DeviceType))
                return null;
            var type = Manager.ParamesMgr.String2AppleDeviceType(Manager.DeviceManager.Instance.CurrentDevice.DeviceType);
            var val = value.ToString();
            // For example, an iPad with value 16.1 becomes "iPadOS 16.1", and a type not listed
            // keeps only the value's text.
            switch (type)
            {
                case Enum.AppleDevice.AppleTV:
                    val = "TvOS " + value.ToString();
                    break;
                case Enum.AppleDevice.iPad:
                    val = "iPadOS " + value.ToString();
                    break;
                case Enum.AppleDevice.iPhone:
                    val = "iOS " + value.ToString();
                    break;
                case Enum.AppleDevice.iPod:
                    val = "iPod " + value.ToString();
                    break;
                case Enum.AppleDevice.Mac:
                    val = "MacOS " + value.ToString();
                    break;
                default:
                    val = value.ToString() ?? "";
                    break;
            }
            return val;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
