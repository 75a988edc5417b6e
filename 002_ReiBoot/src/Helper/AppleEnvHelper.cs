/*
 * Sets up the device environment at launch. A driver reinstall runs on a background task and
 * reports its outcome, while the dependency check and the device-name list load run on the calling
 * thread. When that list finishes downloading, OnDownloaded refreshes device info. If a connected
 * device still has no product version, it waits for the main window to load and then shows a
 * reconnect prompt.
 */
using AppService;
using AppService.Component;
using AppService.Core;
using iTunesRepairCommon.Helpers;
using ReiBoot.Controls;
using ReiBoot.Manager;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TS.Common;
using TS.Common.iOSUtil;
using TS.UI.Controls;

namespace ReiBoot.Helper
{
    class AppleEnvHelper
    {      
        internal static void Init()
        {            
            Task.Factory.StartNew(() =>
                {                 
                    int result = iTunesFixHelper.ReInstallDriver(true);                  
                    // The label is 1 minus the returned code, so a result of 0 is sent as "1" and
                    // a result of 1 as "0".
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.start_drive_install, Label = $"{1 - result}" }); 
                }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);

            iTunesNoDependHelper.CheckiTunesNoDepend();
            iOSDeviceNameHelper.Init(OnDownloaded);
        }

        protected static void OnDownloaded(string filename)
        {
            DeviceManager.Instance.UpdateJsonDevInfo();

            bool isShowed = false;
            if (DeviceManager.CheckHasDeviceConnected() && string.IsNullOrEmpty(DeviceManager.Instance.CurrentDevice.ProductVersion))
            {
                // Retries every 500 ms until the main window has loaded, then shows the dialog and
                // leaves the loop.
                while (true)
                {
                    Execute.OnUIThread(() =>
                   {
                       if (!Application.Current.MainWindow.IsLoaded)
                       {
                           return;
                       }

                       isShowed = true;
                       CustomMessageDialog.ShowMessage<OkMessageDialog>(Components.LanSer.GetString("Unable_to_discover_device_model_please_reconnect_t"), MainAssemblyHelper.Instance.Title, MessageBoxImage.Asterisk);
                   });

                    if (isShowed)
                    {
                        break;
                    }

                    Thread.Sleep(100 * 5);
                }
            }
        }
    }
}
