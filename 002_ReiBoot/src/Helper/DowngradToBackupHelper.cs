/*
 * Decides whether to offer a device backup before a data-erasing repair or downgrade, and shows
 * the matching warning dialogs. IsNeedShow looks up the newest recorded backup for a device in a
 * shared BackupFileRepository. It asks again when there is none or when that backup is 48 hours or
 * more away from now. ShowMessage turns the downgrade dialog's answer into go or stop; when the
 * user picks backup, it sends an analytics event and opens the backup page. ShowSelfMessage
 * reports the repair dialog's answer as a bool.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using AppService.Component;
using AppService.VVM;
using Newtonsoft.Json;
using DllWrapper.FeedBack;
using FeedbackCommon.Helpers;
using FeedbackCommon.Models;
using TS.Base;
using TS.Common.Helper;
using ReiBoot.Dialog;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Models;
using ReiBoot.Controls;
using System.Windows;
using TS.UI.Controls;
using System.Windows.Controls;

namespace ReiBoot.Helper
{
    public class DowngradToBackupHelper
    {
        /// <summary>
        /// Created once, when the class is first used, so the record file path is settled then and
        /// every static method shares it.
        /// </summary>
        private static BackupFileRepository _backupFileRepository = new BackupFileRepository("TS_backups.json");

        //本地是否有备份
        public static bool IsNeedShow(string uuid)
        {
            if (string.IsNullOrEmpty(uuid))
            {
                return false;
            }

            var latestBackup = _backupFileRepository.GetLatestBackup(file => file.Uuid == uuid);
            // An empty uuid gives false. Otherwise the result is true when this device has no
            // backup with a parsable date, or when the newest one is 48 hours or more away.
            return latestBackup == null || IsInterval48Hours(latestBackup.Date);
        }

        public static bool IsInterval48Hours(string inputTime)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(inputTime))
                {
                    return false;
                }

                DateTime? parsedTime = ParseDateSafe(inputTime);
                if (!parsedTime.HasValue)
                {
                    return false;
                }

                TimeSpan timeDifference = DateTime.Now - parsedTime.Value;
                // Math.Abs makes a date 48 hours in the future count as well; e.g. 47.5 hours ago
                // gives false, 50 hours ago gives true.
                return Math.Abs(timeDifference.TotalHours) >= 48;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog($"IsInterval48Hours is error {ex}");
                return false;
            }
        }

        public static bool ShowSelfMessage()
        {
            RepairBackupDialog.ShowMessage(Components.LanSer.GetString("system_repair_will_erase_all_data_on_the"), MainAssemblyHelper.Instance.Title, Application.Current.MainWindow);
            // Yes, and None for closing without an answer, both give false; any other answer, such
            // as No or Cancel, gives true.
            if ((System.Windows.MessageBoxResult.Yes != RepairBackupDialog.MessageBoxres) && (RepairBackupDialog.MessageBoxres != System.Windows.MessageBoxResult.None))
            {
                return true;
            }
            return false;
        }

        //true-flash false-cancel
        public static bool ShowMessage()
        {
            TS.UI.Controls.MessageBoxResult messageBoxResult = TS.UI.Controls.MessageBoxResult.Yes;

            messageBoxResult = CustomMessageDialog.ShowMessage<DowngradeBackupDialog>( Components.LanSer.GetString("system_downgrade_will_erase_all_data_on"),
                                                MainAssemblyHelper.Instance.Title,
                                                MessageBoxImage.Question,
                                                System.Windows.Application.Current.MainWindow);
                                                
            // Closed without a choice: neither. The backup button returns Yes, start downgrade
            // (the relabelled Cancel button) Cancel.
            if (messageBoxResult == TS.UI.Controls.MessageBoxResult.None)
            {
                return false;
            }
            else if (messageBoxResult == TS.UI.Controls.MessageBoxResult.Yes)
            {
                // Choosing backup logs an analytics event tagged as coming from the pre-flash
                // warning, opens the backup page and returns false, so the downgrade does not
                // start.
                Dictionary<string, string> Labels = new Dictionary<string, string>();
                Labels.Add("Label0", "PreFlashWarn");

                GA.GetInstance().SendMessageToGA(new GAMessageEx
                {
                    EnumAction = GAAction.TapBkupRestore,
                    Labels = Labels
                });

                NavigationHelper.GoToPage(@"/ReiBoot;component/View/BackupRestore/SelectFunctionView.xaml");
                return false;
            }
            // Any result other than None or Yes, including Cancel, returns true.
            return true;
        }

        /// <summary>
        /// Uses the repository's approach with two extra orders. Exact formats are tried in the
        /// listed order, so MM/dd comes before dd/MM; e.g. 03/04 with a year and time is read as
        /// month 3, day 4.
        /// </summary>
        private static DateTime? ParseDateSafe(string dateString)
        {
            if (string.IsNullOrWhiteSpace(dateString))
            {
                return null;
            }
            // 尝试多种常见的日期格式
            string[] formats =
            {
                "yyyy-MM-dd HH:mm:ss",
                "yyyy/MM/dd HH:mm:ss",
                "yyyyMMddHHmmss",
                "yyyy-MM-dd",
                "yyyy/MM/dd",
                "MM/dd/yyyy HH:mm:ss",
                "dd/MM/yyyy HH:mm:ss"
            };
            // 先尝试精确匹配多种格式
            if (DateTime.TryParseExact(dateString, formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime result))
            {
                return result;
            }
            // 如果精确匹配失败，再尝试一般解析
            if (DateTime.TryParse(dateString, out result))
            {
                return result;
            }
            return null;
        }
    }
}
