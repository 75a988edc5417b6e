/*
 * Binds an iOSProblemType to bool? targets. Convert reports whether the value's enum name equals
 * the converter parameter, and ConvertBack parses the parameter back into the enum when the target
 * is set to true.
 */
using ReiBoot.Enum;
using ReiBoot.Manager;
using ReiBoot.Models;
using ReiBoot.ViewModel;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ReiBoot.Converter
{
    public class iOSProblemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            // The value must be a boxed iOSProblemType; any other type throws on this cast.
            var problemType = (iOSProblemType)value;
            object toVal = null;

            if (targetType == typeof(bool?))
            {
                var val = parameter as string;
                // The name comes from the enum's ToString and is compared ignoring case, so the
                // parameter may differ in case here.
                var strProblemType = problemType.ToString();
                if (string.IsNullOrEmpty(strProblemType) || string.IsNullOrEmpty(val))
                {
                    return toVal;
                }

                if (val.Equals(strProblemType, StringComparison.InvariantCultureIgnoreCase))
                {
                    toVal = true;
                }
                else
                {
                    toVal = false;
                }
            }
            return toVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(bool)value)
            {
                return null;
            }
            object toVal = null;
            // Target types other than iOSProblemType give null. Enum.Parse in this overload is
            // case-sensitive and throws ArgumentException for a name that is not a member, so here
            // the parameter must spell the member exactly.
            if (targetType == typeof(iOSProblemType))
            {
                var strIosProblemType = parameter as string;
                if (string.IsNullOrEmpty(strIosProblemType))
                {
                    return toVal;
                }
                toVal = System.Enum.Parse(typeof(iOSProblemType), strIosProblemType);
            }
            return toVal;
        }
    }
}
