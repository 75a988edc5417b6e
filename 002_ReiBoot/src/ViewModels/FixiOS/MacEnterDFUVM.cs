/*
 * Drives a Mac DFU guide with two linked pickers: a model family such as "MacBook Air" and its
 * specific variants such as "MacBook Air (M2, 2022)". Both lists come from iOSDeviceNameHelper's
 * device table. Only entries whose display name contains "Mac" are kept, and T2-chip models are
 * dropped while the current function is MacDowngrade. Setting CurrentMacDeviceName rebuilds the
 * variant list and selects its first entry. The field initializers build both lists when the view
 * model is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.VVM;
using iTunesRepairCommon.Helpers;
using ReiBoot.Enum;
using ReiBoot.Helper;
using TS.Common.iOSUtil;
using TS.MvvmLight.Command;

namespace ReiBoot.ViewModels.FixiOS
{
    public class MacEnterDFUVM : ViewModelBase
    {
        /// <summary>
        /// Built at construction from the device table, filtered by the product function current at
        /// that time.
        /// </summary>
        protected List<string> _allMacDeviceNames = GetMacDeviceNames();

        protected List<string> _allMacDeviceChips = GetMacDeviceChips("MacBook Air");

        /// <summary>
        /// This initial selection is not checked against _allMacDeviceChips.
        /// </summary>
        protected string _currentMacDeviceChipType = "MacBook Air (M2, 2022)";

        protected string _currentMacDeviceName = "MacBook Air";

        public List<string> AllMacDeviceNames
        {
            get
            {
                return _allMacDeviceNames;
            }

            set
            {
                _allMacDeviceNames = value;
                base.RaisePropertyChanged("AllMacDeviceNames");
            }
        }

        protected static int String2Weight(string str)
        {
            // A family's position in this list is its sort weight. "MacBook Air" is 0, "iMac" is 2
            // and "Mac Pro" is 6.
            List<string> list = new() { "MacBook Air", "MacBook Pro", "iMac", "iMac Pro", "Mac mini", "Mac Studio", "Mac Pro" };
            for (int i = 0; i < list.Count; i++)
            {
                if (string.Equals(list[i], str, StringComparison.InvariantCultureIgnoreCase))
                {
                    return i;
                }
            }

            // Unknown families get 99, so they sort after every known family.
            return 99;
        }

        protected static List<string> GetSupportMacDevices()
        {
            List<string> list = new();

            foreach (KeyValuePair<string, string> allDeviceInfo in iOSDeviceNameHelper.GetAllDeviceInfos())
            {
                string value = allDeviceInfo.Value;
                // This match ignores case, so any display name containing "mac" in any casing
                // passes.
                if (value.IndexOf("Mac", StringComparison.InvariantCultureIgnoreCase) == -1)
                {
                    continue;
                }

                string key = allDeviceInfo.Key;

                // The T2 test uses the device identifier key, not the display name.
                if (ProductFunctionHelper.CurFunctionType == ProductFunction.MacDowngrade &&
                    MacHandleHelper.CheckIsT2ChipDevice(key))
                {
                    continue;
                }

                // Several identifiers can share one display name, so the names are de-duplicated.
                if (!list.Contains(value))
                {
                    list.Add(value);
                }
            }
            return list;
        }

        private static List<string> GetMacDeviceNames()
        {
            List<string> list = new();
            foreach (string supportMacDevice in GetSupportMacDevices())
            {
                // The family is the text before the first '('. For example, "MacBook Pro (M1,
                // 2020)" becomes "MacBook Pro", and a name without '(' is kept whole.
                string[] array = supportMacDevice.Split('(');
                array[0] = array[0].TrimEnd();
                if (!list.Contains(array[0]))
                {
                    list.Add(array[0]);
                }
            }
            list.Sort((string p, string q) =>
            {
                int weightP = String2Weight(p);
                int weightQ = String2Weight(q);
                // Subtraction is safe because the weights range only from 0 to 99.
                return weightP - weightQ;
            });
            return list;
        }

        public List<string> AllMacDeviceChips
        {
            get
            {
                return _allMacDeviceChips;
            }

            set
            {
                _allMacDeviceChips = value;
                base.RaisePropertyChanged("AllMacDeviceChips");
            }
        }

        private static List<string> GetMacDeviceChips(string macName)
        {
            List<string> list = new();
            foreach (string supportMacDevice in GetSupportMacDevices())
            {
                // Unlike the earlier filter, this test is case-sensitive.
                if (supportMacDevice.Contains("Mac"))
                {
                    string[] array = supportMacDevice.Split('(');
                    array[0] = array[0].TrimEnd();
                    // Full variant names are returned when their trimmed family prefix exactly
                    // equals macName, with case counted.
                    if (!list.Contains(supportMacDevice) && array[0] == macName)
                    {
                        list.Add(supportMacDevice);
                    }
                }
            }

            return list;
        }

        public string CurrentMacDeviceChipType
        {
            get
            {
                return _currentMacDeviceChipType;
            }

            set
            {
                _currentMacDeviceChipType = value;
                base.RaisePropertyChanged("CurrentMacDeviceChipType");
            }
        }

        public string CurrentMacDeviceName
        {
            get
            {
                return _currentMacDeviceName;
            }

            set
            {
                _currentMacDeviceName = value;
                // The variant list is rebuilt before a selection is made, so the selection always
                // comes from the new family.
                AllMacDeviceChips = GetMacDeviceChips(_currentMacDeviceName);
                // This needs at least one variant for the family. An empty list makes indexing [0]
                // throw ArgumentOutOfRangeException.
                CurrentMacDeviceChipType = AllMacDeviceChips[0];
                base.RaisePropertyChanged("CurrentMacDeviceChipType");
            }
        }

        public override void OnActivate()
        {
        }

        public override void OnDeactivate()
        {
            base.OnDeactivate();
        }

        /// <summary>
        /// This property is static and creates a new command on each read. It opens the iTunes
        /// repair window using the main window, the current UI culture and the app name.
        /// </summary>
        public static TS.UI.Presentations.RelayCommand iTunesRepairCommand => new(delegate
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = GAAction.click_repair_iTunes,
                Label = "Mac"
            });
            iTunesFixHelper.ShowiTunesFixWindow(System.Windows.Application.Current.MainWindow, AppService.Component.Components.LanSer.CurrentInfo.Culture, AppService.Component.Components.AppConfig.Name);
        });


        public RelayCommand RefreshListCommand => new(delegate
        {
            RefreshList();
        });

        private void RefreshList()
        {
            List<string> list = GetMacDeviceNames();
            // The list is replaced only when its contents or order differ, so bindings are not
            // refreshed for an identical list.
            if (!Enumerable.SequenceEqual(list, AllMacDeviceNames))
            {
                AllMacDeviceNames = list;
            }
        }

        public RelayCommand RemoveCommand => new(delegate
        {
            Remove();
        });

        private void Remove()
        {
        }
    }
}
