/*
 * Returns a bool for WPF bindings: true when the bound value is non-null and its ToString is
 * non-empty. The converter parameter "Inverse" flips the test, giving true for null or empty
 * values. Converting back is not supported and throws.
 */
using System;
using System.Windows.Data;

namespace UpdateCom.Converter
{
    public class NullableToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool flag = true;
            string str = parameter as string;
            if (str == "Inverse")
            {
                flag = (value == null || string.IsNullOrEmpty(value.ToString()));
            }
            else
            {
                flag = (value != null && !string.IsNullOrEmpty(value.ToString()));
            }
            return flag;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
