using AppService.Component;
using ReiBoot.Enum;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace ReiBoot.Converter
{
    /// <summary>
    /// The text of a home card: values[0] is the card's FunctionModel, values[1] the current
    /// language name, bound only so that the text is read again after a language switch. Functions
    /// that have a title text use it; the others use the key "Function_" + their name.
    /// </summary>
    public class FunctionNameConverter : IMultiValueConverter
    {
        private static readonly Dictionary<FunctionModel, string> _keys = new Dictionary<FunctionModel, string>()
        {
            { FunctionModel.iOS_UP_And_Down, "iOS_Upgrade_Downgrade" },
            { FunctionModel.DeviceReset, "Reset_Device" },
            { FunctionModel.Backup_Restore, "data_backuprestore" },
            { FunctionModel.MacOSRepair, "Repair_MacOS_system_issues" },
            { FunctionModel.Mac_UP_And_Down, "macOS_Upgrade_Downgrade" },
            { FunctionModel.Mac_DeviceReset, "Mac_OS_Reset" },
            { FunctionModel.iOS_BetaDetection, "Explore_iOS_Beta_features_" },
            { FunctionModel.PreventDataRecovery, "antidata_recovery_mode" },
            { FunctionModel.Error1110, "1110_error_repair" },
            { FunctionModel.MoreTool, "More_Features" }
        };

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0 || !(values[0] is FunctionModel))
            {
                return string.Empty;
            }
            FunctionModel function = (FunctionModel)values[0];
            string key;
            if (!_keys.TryGetValue(function, out key))
            {
                key = "Function_" + function;
            }
            return Components.LanSer.GetString(key);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
