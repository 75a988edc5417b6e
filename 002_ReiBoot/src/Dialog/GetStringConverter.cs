/*
 * Multi-value converter that turns a used count and a total count into a localized string of
 * remaining uses, for one-way bindings.
 */
using AppService.Component;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// 语言绑定转换器 目前只有元素2个的数组才能转换
    /// </summary>
    public class GetStringConverter : IMultiValueConverter
    {
        /// <summary>
        /// data: 数组，数组的第1个元素是已使用次数，第2个元素是可用总次数
        /// </summary>
        /// <param name="values">值</param>
        /// <param name="targetType">目标类型</param>
        /// <param name="parameter">转换的参数</param>
        /// <param name="culture">当前语言</param>
        /// <returns>产生的绑定显示值</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Needs at least two non-null values; otherwise Binding.DoNothing leaves the target's
            // current value in place.
            if (values == null || values.Length < 2 || values[0] == null || values[1] == null)
            {
                return Binding.DoNothing;
            }

            int maxVal = 0;
            int usedVal = 0;
            int surplusSize = 0;
            if (int.TryParse(values[1].ToString(), out maxVal)
             && int.TryParse(values[0].ToString(), out usedVal))
            {
                // For example, values 2 and 5 give 3 remaining, shown with "5" as the total. If
                // either value fails to parse as an int, the remaining count stays 0, and the
                // total is still shown as its raw text.
                surplusSize = maxVal - usedVal;
            }
            return string.Format(Components.LanSer.GetString("5_Times"), surplusSize, values[1].ToString());
        }

        /// <summary>
        /// 转换回源数据类型
        /// </summary>
        /// <param name="value">绑定显示值</param>
        /// <param name="targetTypes">转换的元数据类型</param>
        /// <param name="parameter">转换的参数</param>
        /// <param name="culture">当前语言</param>
        /// <returns>源数据类型值</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so null is returned.
            return null;
        }
    }
}
