/*
 * Converts an AppleDevice enum value for WPF bindings according to the requested target type.
 * String targets get a display name, ImageSource targets get an icon from the application
 * resources, and bool? targets get a match flag. Visibility targets get a value that hides only
 * Apple TV. ConvertBack turns a true flag plus the device name in the converter parameter back
 * into the enum. The names it checks must match those DeviceToString produces for a round trip to
 * work.
 */
using ReiBoot.Enum;
using ReiBoot.Models;
using ReiBoot.ViewModel;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace ReiBoot.Converter
{
    public class AppleDeviceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            // The unboxing assumes the bound value is an AppleDevice, so any other non-null type
            // throws InvalidCastException.
            var appleDevice = (AppleDevice)value;
            object toValue = null;
            if (targetType == typeof(string))
            {
                toValue = DeviceToString(appleDevice);
            }
            else if (targetType == typeof(ImageSource))
            {
                toValue = DeviceToImage(appleDevice);
            }
            else if (targetType == typeof(bool?))
            {
                // The parameter names the device this target stands for. For example, device iPad
                // with parameter "ipad" gives true because case is ignored, while parameter
                // "iPhone" gives false.
                var val = parameter as string;
                var strMyDeviceType = DeviceToString(appleDevice);
                // A device without a display name, or a missing parameter, returns null rather
                // than false.
                if (string.IsNullOrEmpty(strMyDeviceType) || string.IsNullOrEmpty(val))
                {
                    return toValue;
                }
                if (val.Equals(strMyDeviceType, StringComparison.InvariantCultureIgnoreCase))
                {
                    toValue = true;
                }
                else
                {
                    toValue = false;
                }
            }
            else if (targetType == typeof(Visibility))
            {
                toValue = DeviceToVisibility(appleDevice);
            }

            // Target types not handled above also end here with null.
            return toValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a true value selects a device and false returns null; the value must be a boxed
            // bool for this cast to succeed.
            if (!(bool)value)
            {
                return null;
            }
            object toValue = null;
            if (targetType == typeof(AppleDevice))
            {
                var paramVal = parameter as string;
                if (string.IsNullOrEmpty(paramVal))
                {
                    return toValue;
                }

                // Names are matched ignoring case against the strings DeviceToString produces, so
                // "apple tv" gives AppleDevice.AppleTV; an unknown name leaves null.
                if (paramVal.Equals("iPhone", StringComparison.InvariantCultureIgnoreCase))
                {
                    toValue = AppleDevice.iPhone;
                }
                else if (paramVal.Equals("iPad", StringComparison.InvariantCultureIgnoreCase))
                {
                    toValue = AppleDevice.iPad;
                }
                else if (paramVal.Equals("iPod", StringComparison.InvariantCultureIgnoreCase))
                {
                    toValue = AppleDevice.iPod;
                }
                else if (paramVal.Equals("Apple TV", StringComparison.InvariantCultureIgnoreCase))
                {
                    toValue = AppleDevice.AppleTV;
                }
            }
            return toValue;
        }

        private string DeviceToString(AppleDevice device)
        {
            // Enum values other than the four listed keep the empty string, which Convert treats
            // as no match for bool? targets.
            string toStr = string.Empty;
            switch (device)
            {
                case AppleDevice.iPhone:
                    toStr = "iPhone";
                    break;
                case AppleDevice.iPad:
                    toStr = "iPad";
                    break;
                case AppleDevice.iPod:
                    toStr = "iPod";
                    break;
                case AppleDevice.AppleTV:
                    toStr = "Apple TV";
                    break;
                default:
                    break;
            }
            return toStr;
        }

        private object DeviceToImage(AppleDevice device)
        {
            object toImage = null;
            // Icons come from Application.Current.Resources under a per-device key, and a key that
            // is not present yields null instead of throwing.
            var resDic = Application.Current.Resources;
            var key = string.Empty;
            switch (device)
            {
                case AppleDevice.iPhone:
                    key = "iPhone_iCon";
                    break;
                case AppleDevice.iPad:
                    key = "iPad_iCon";
                    break;
                case AppleDevice.iPod:
                    key = "iPod_iCon";
                    break;
                case AppleDevice.AppleTV:
                    key = "Apple_tv_iCon";
                    break;
                default:
                    break;
            }
            if (resDic.Contains(key))
            {
                toImage = resDic[key];
            }
            return toImage;
        }

        private Visibility DeviceToVisibility(AppleDevice device)
        {
            // Every device other than AppleTV stays Visible.
            Visibility toVisibility = Visibility.Visible;
            if (device == AppleDevice.AppleTV)
            {
                toVisibility = Visibility.Collapsed;
            }

            return toVisibility;
        }
    }
}
