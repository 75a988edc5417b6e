/*
 * Shows the failure page for a firmware check-and-extract step and decides where "back" leads.
 * OnActivate takes the failure kind from MemoryCache.Default and removes it, so each stored result
 * is shown once. For the out-of-space case it also takes the required byte count and disk name in
 * the same way. BackCommand reports the click with a label for the failure kind and then navigates
 * to BackTarget. BackTarget picks a page from the current product function, the navigation history
 * and whether a device is connected.
 */
using System;
using System.Runtime.Caching;
using System.Windows.Controls;
using AppService.VVM;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Interface;
using ReiBoot.Manager;
using ReiBoot.View.DeviceReset;
using ReiBoot.View.FixiOS;
using ReiBoot.View.ProblemGuide;
using TS.MvvmLight.Command;

namespace ReiBoot.ViewModels.FixiOS
{
    internal class ExtractFailedVM : ViewModelBase, INavigationBack
    {
        /// <summary>
        /// Failure kind set once in OnActivate. Only CheckFailedAndOutOfRetry and
        /// CheckFailedAndOutOfSpace get an analytics label in BackCommand.
        /// </summary>
        private CheckAndExtractResult _extractFailed;

        /// <summary>
        /// Required space in GiB, rounded to two decimals. It is set only when the failure is out
        /// of space.
        /// </summary>
        private double _failedSpaceSize;

        private string _failedDiskName;

        public CheckAndExtractResult ExtractFailed
        {
            get
            {
                return _extractFailed;
            }

            set
            {
                base.SetProperty(ref _extractFailed, value, "ExtractFailed");
            }
        }

        public double FailedSpaceSize
        {
            get
            {
                return _failedSpaceSize;
            }

            set
            {
                base.SetProperty(ref _failedSpaceSize, value, "FailedSpaceSize");
            }
        }

        public string FailedDiskName
        {
            get
            {
                return _failedDiskName;
            }

            set
            {
                base.SetProperty(ref _failedDiskName, value, "FailedDiskName");
            }
        }

        public RelayCommand BackCommand => new(delegate
        {
            // Any other failure kind is sent with an empty label.
            string label = string.Empty;
            if (ExtractFailed == CheckAndExtractResult.CheckFailedAndOutOfRetry)
            {
                label = "times_exceeded";
            }
            else if (ExtractFailed == CheckAndExtractResult.CheckFailedAndOutOfSpace)
            {
                label = "not_enough_space";
            }
            GA.GetInstance().SendMessageToGA(new GAMessageEx
            {
                EnumAction = GAAction.click_return,
                Label = label
            });
            // The cast reaches the explicitly implemented interface property, which is not visible
            // as a public member.
            NavigationHelper.BrowseBack((this as INavigationBack).BackTarget);
        });

        string INavigationBack.BackTarget
        {
            get
            {
                // Product functions not listed below fall through with an empty target.
                string result = string.Empty;

                switch (ProductFunctionHelper.CurFunctionType)
                {
                    case ProductFunction.RepairSystem:
                    case ProductFunction.RepairMac:
                    case ProductFunction.MacUpgrade:
                    case ProductFunction.MacDowngrade:
                        // A ProblemGuideMainView entry in the history leads back to device
                        // connection even when no device is attached.
                        if (NavigationHistoryHelper.IsHistoryPage<ProblemGuideMainView>())
                        {
                            result = "/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml";
                        }
                        else if (DeviceManager.CheckHasDeviceConnected())
                        {
                            result = "/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml";
                        }
                        else
                        {
                            result = "/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml";
                        }

                        break;

                    case ProductFunction.ResetDevice:
                    case ProductFunction.MacResetDevice:
                        if (DeviceManager.CheckHasDeviceConnected())
                        {
                            result = "/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml";
                        }
                        else
                        {
                            result = "/ReiBoot;component/View/DeviceReset/DeviceResetMainView.xaml";
                        }

                        break;

                    case ProductFunction.iOSUpgrade:
                    case ProductFunction.iOSDowngrade:
                        {
                            bool hasDevice = DeviceManager.CheckHasDeviceConnected();
                            // hasDevice is checked first, so CurrentDevice is not dereferenced
                            // when nothing is connected.
                            if (hasDevice && DeviceManager.Instance.CurrentDevice.State == DeviceState.Normal)
                            {
                                result = "/ReiBoot;component/View/Downgrade/CheckDowngradeFirmwareView.xaml";
                            }
                            else
                            {
                                result = "/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml";
                            }

                            break;
                        }

                    case ProductFunction.iOSToBetaVersion:
                        if (FunctionsHelper.IsMainFunction(ProductFunction.iOSToBetaVersion))
                        {
                            result = "/ReiBoot;component/View/MainView.xaml";
                        }
                        else
                        {
                            result = "/ReiBoot;component/View/ProblemGuide/ProblemGuideMainView.xaml";
                        }

                        break;

                    case ProductFunction.PreventDataRecovery:
                    case ProductFunction.Error1110:
                        result = "/ReiBoot;component/View/MainView.xaml";
                        break;
                }
                return result;
            }
        }

        public bool CanNavigationBack()
        {
            return true;
        }

        public override void OnActivate()
        {
            LogHelper.WriteLog("ExtractFailedVM OnActivate");
            base.OnActivate();
            // The caller must store a boxed CheckAndExtractResult under this key before navigating
            // here. A missing entry makes the unboxing cast throw.
            CheckAndExtractResult checkAndExtractResult = (CheckAndExtractResult)MemoryCache.Default.Get("CheckAndExtractResult");
            // Removing the entry stops a later visit from showing a stale result.
            MemoryCache.Default.Remove("CheckAndExtractResult");
            ExtractFailed = checkAndExtractResult;
            // Only an out-of-space failure carries the size and disk entries, so other kinds stop
            // here.
            if (ExtractFailed != CheckAndExtractResult.CheckFailedAndOutOfSpace)
            {
                return;
            }

            // The cached value must be a boxed long. A boxed int or a missing entry makes this
            // cast throw.
            long spaceSize = (long)MemoryCache.Default.Get("CheckAndExtractResult_OutOfSapce_SapceSize");
            MemoryCache.Default.Remove("CheckAndExtractResult_OutOfSapce_SapceSize");
            // Bytes are divided by 1024 three times to give GiB. For example, 1610612736 bytes
            // gives 1.5 and 5368709120 gives 5.
            FailedSpaceSize = Math.Round(Convert.ToDouble(spaceSize) / 1024.0 / 1024.0 / 1024.0, 2);
            string diskName = (string)MemoryCache.Default.Get("CheckAndExtractResult_OutOfSapce_Disk");
            MemoryCache.Default.Remove("CheckAndExtractResult_OutOfSapce_Disk");
            FailedDiskName = diskName;
        }
    }
}
