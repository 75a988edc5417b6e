/*
 * Tracks one attached device at a time through a native recovery library and exposes its details
 * and recovery-mode switches to the UI. The lazily created singleton builds a model-name table,
 * initialises the native layer and registers Callback, which the library calls with a mode and a
 * device handle. Callback records that handle and mode, then raises DeviceModePropertyChanged.
 * GetDeviceInfo, EnterRecoveryMode and ExitRecoveryMode all act on the handle Callback captured,
 * so they depend on a prior notification, and they report results through an
 * Action<Object,Exception>.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using SoftWareLogWrapper;
using ReiBoot.Native;
using ReiBoot.View;
using System.Runtime.InteropServices;
using ReiBoot.Helper;

namespace ReiBoot.Services
{
    /// <summary>
    /// Handlers receive the tracked device handle as a boxed int in sender, not the service
    /// instance.
    /// </summary>
    public delegate void ModeChangeEventHandler(object sender,DeviceModeEventArg e);

   /// <summary>
   /// Filled by GetDeviceInfo: DeviceType holds the display name from the lookup table, or the raw
   /// product type when no entry matches.
   /// </summary>
   public class DeviceInfo
    {
       public string DeviceName { get; set; }
       public string DeviceType { get; set; }
       public string DeviceVersion { get; set; }
    }

   public  class DeviceService 
    {
        /// <summary>
        /// Guards creation in GetInstance only; no other member takes this lock.
        /// </summary>
        private static object _lock = new object();
        public static DeviceService Instance;

        /// <summary>
        /// Zero means no device is tracked; Callback adopts the first handle it sees while this is
        /// zero and ignores other handles until a mode 2 or 6 resets it.
        /// </summary>
        private int deviceHandle;

        private recoverydll.iphone_mode iPhoneConnectState;

        public int DeviceHandle
        {
            get { return deviceHandle; }
        }

        public recoverydll.iphone_mode IPhoneConnectState
        {
            get { return iPhoneConnectState; }
        }

        /// <summary>
        /// Maps product-type identifiers to display names; several identifiers share one name.
        /// </summary>
        private Dictionary<String, String> iPhoneTypeDic;

        //声明回调的委托参  
        public static AutoResetEvent DeviceResetEvent=new AutoResetEvent(false);
       /// <summary>
       /// Held in a field so the delegate passed to native code stays referenced; a local would
       /// become collectable while the library can still call it.
       /// </summary>
       private recoverydll.DelegateMode_callback_t mode_callback_t;

       private DeviceService() 
       {
           InitiPhoneVersion();
           InitIOSConnect();       
       }

       /// <summary>
       /// Double-checked lock: the outer test skips locking once the instance exists, and the inner
       /// test stops two racing threads from each building a service and registering a second
       /// native callback.
       /// </summary>
       public static  DeviceService GetInstance()
       {
           if(Instance == null)
           {
               lock(_lock)
                   {
                       if(Instance == null)
                       {
                           Instance= new DeviceService();
                       }
                   }
           }

           return Instance;
       }

        private void InitiPhoneVersion()
        {
           // Dictionary.Add throws on a repeated key, so each identifier may appear only once.
           iPhoneTypeDic = new Dictionary<String, String>();
           iPhoneTypeDic.Add("iPhone8,2", "iPhone 6s Plus");
           iPhoneTypeDic.Add("iPhone8,1", "iPhone 6s");
			iPhoneTypeDic.Add("iPhone7,2", "iPhone 6");
			iPhoneTypeDic.Add("iPhone7,1", "iPhone 6 Plus");
			iPhoneTypeDic.Add("iPhone6,2", "iPhone 5s");
			iPhoneTypeDic.Add("iPhone6,1", "iPhone 5s");
			iPhoneTypeDic.Add("iPhone5,4", "iPhone 5c");
			iPhoneTypeDic.Add("iPhone5,3", "iPhone 5c");
			iPhoneTypeDic.Add("iPhone5,2", "iPhone 5");
			iPhoneTypeDic.Add("iPhone5,1", "iPhone 5");
			iPhoneTypeDic.Add("iPhone4,1", "iPhone 4s");
			iPhoneTypeDic.Add("iPhone3,3", "iPhone 4");
			iPhoneTypeDic.Add("iPhone3,2", "iPhone 4");
			iPhoneTypeDic.Add("iPhone3,1", "iPhone 4");
			iPhoneTypeDic.Add("iPhone2,1", "iPhone 3GS");
			iPhoneTypeDic.Add("iPhone1,2", "iPhone 3G");
			iPhoneTypeDic.Add("iPad4,6", "iPad");
            iPhoneTypeDic.Add("iPad4,5", "iPad mini2 LTE");
            iPhoneTypeDic.Add("iPad4,4", "iPad mini2 WIFI");
			iPhoneTypeDic.Add("iPad4,3", "iPad");
			iPhoneTypeDic.Add("iPad4,2", "iPad Air LTE");
			iPhoneTypeDic.Add("iPad4,1", "iPad Air WIFI");
			iPhoneTypeDic.Add("iPad3,6", "iPad 4");
			iPhoneTypeDic.Add("iPad3,3", "iPad 3");
			iPhoneTypeDic.Add("iPad3,2", "iPad 3");
			iPhoneTypeDic.Add("iPad3,1", "iPad 3");
			iPhoneTypeDic.Add("iPad2,7", "iPad mini");
			iPhoneTypeDic.Add("iPad2,6", "iPad mini");
			iPhoneTypeDic.Add("iPad2,5", "iPad mini");
			iPhoneTypeDic.Add("iPad2,4", "iPad 2");
			iPhoneTypeDic.Add("iPad2,3", "iPad 2");
			iPhoneTypeDic.Add("iPad2,2", "iPad 2");
			iPhoneTypeDic.Add("iPad2,1", "iPad 2");
			iPhoneTypeDic.Add("iPad1,1", "iPad");
			iPhoneTypeDic.Add("iPod5,1", "iPod");
			iPhoneTypeDic.Add("iPod4,1", "iPod");
			iPhoneTypeDic.Add("iPod3,1", "iPod");
			iPhoneTypeDic.Add("iPod2,1", "iPod");
			iPhoneTypeDic.Add("iPod1,1", "iPod");
        }

        private void InitIOSConnect()
        {
            recoverydll.modification_init();
            mode_callback_t = new recoverydll.DelegateMode_callback_t(Callback);
            recoverydll.device_connect(mode_callback_t);
            
         }

		 //设备的插拔
      public   event ModeChangeEventHandler DeviceModePropertyChanged;

      /// <summary>
      /// Requests three properties for the tracked handle and passes a DeviceInfo or an exception
      /// to callback. Returns -1 after callback(1, null) when no product type came back while the
      /// mode is NORMAL_CONNECTED; otherwise returns 0, even after an exception.
      /// </summary>
      public int GetDeviceInfo(Action<Object,Exception> callback)
      {
          DeviceInfo info=new DeviceInfo();

          String[] keyArray ;         
       // Three named keys plus a trailing null; the native call is told the count is 3.
       keyArray = new string[] { "DeviceName", "ProductType", "ProductVersion", null };

       String[] valueArray;
       valueArray = new string[] { null, null, null, null };

       IntPtr[] key = new IntPtr[keyArray.Length];
       for (int i = 0; i < valueArray.Length; i++)
       {
           key[i] = Marshal.StringToCoTaskMemUni(valueArray[i]);
       }

       GCHandle gch = GCHandle.Alloc(key, GCHandleType.Pinned);
       IntPtr array = gch.AddrOfPinnedObject();
       gch.Free();
       for (int i = 0; i < valueArray.Length; i++)
       {
           Marshal.FreeCoTaskMem(key[i]);
       }
          try
          {
              recoverydll.GetDeviceInfo(DeviceHandle, keyArray, 3, key);
             if (key[1] == IntPtr.Zero&& iPhoneConnectState==recoverydll.iphone_mode.NORMAL_CONNECTED)
             {
                 callback(1,null);
                 return -1;
             }
                 byte []nameBytes = new byte[40];
                 // Reads a fixed 40 bytes and cuts at the first NUL; if none occurs in those bytes
                 // IndexOf returns -1, Substring throws and the catch passes that exception to
                 // callback.
                 Marshal.Copy(key[0],nameBytes,0,40);
             	info.DeviceName =   Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length) ;
				info.DeviceName = info.DeviceName.Substring(0, info.DeviceName.IndexOf("\0"));
                var productType = Marshal.PtrToStringAnsi(key[1]);
			if (!String.IsNullOrEmpty(productType))
				{
					string typeName;
					// A key found in the table yields its display name and an unknown identifier
					// is kept as is; a null or empty product type leaves DeviceType null.
					info.DeviceType = iPhoneTypeDic.TryGetValue(productType, out typeName) ? typeName : productType;
				}
                 info.DeviceVersion = Marshal.PtrToStringAnsi(key[2]);
                 
                 callback(info, null);

                  recoverydll.FreeDeviceInfo(key, 4); 
          }
          catch (Exception e)
          {
              callback(null,e);
          }
          
          return 0;
      }

      

      /// <summary>
      /// Switches the tracked device into recovery; callback gets (null, e) on failure or (null,
      /// null) on success, and 0 is returned either way.
      /// </summary>
      public   int EnterRecoveryMode(Action<Object,Exception> callback)
                {
                    try
                    {
                        recoverydll.intorecovery(DeviceHandle);
                    }
                    catch (Exception e)
                    {
                       callback(null,e);
                       return 0;
                    }
                  
                 callback(null,null);
                   return 0;

                }

      /// <summary>
      /// Counterpart of EnterRecoveryMode for leaving recovery, with the same callback and return
      /// rules.
      /// </summary>
      public  int ExitRecoveryMode(Action<Object,Exception> callback)
                {
                    try
                    {
                        recoverydll.outrecovery(DeviceHandle);
                    }
                    catch (Exception e)
                    {
                       callback(null,e);
                       return 0;
                    }
                   callback(null,null);
                       return 0;

                }

       /// <summary>
       /// The null check skips raising when nobody subscribed.
       /// </summary>
       private void RaiseModeChangeEvent(DeviceModeEventArg e)
       {
           if (DeviceModePropertyChanged != null)
               DeviceModePropertyChanged(DeviceHandle,e);
       }

      /// <summary>
      /// Native notification entry point; always returns 0. Mode 1 on a Wi-Fi connection is
      /// ignored, and a notification for a handle other than the tracked one is dropped unless no
      /// handle is tracked yet, in which case it is adopted.
      /// </summary>
      private int Callback(int mode,int devHandle)
    {
           
       if(mode==1)//1会返回多个设备句柄
           if(recoverydll.IsWiFiConnect(devHandle))
           {
              return 0;
           }
 
       if(devHandle!=DeviceHandle)
       {
           if(DeviceHandle==0)
               deviceHandle=devHandle;
           else
               return 0;
       }

         iPhoneConnectState = (recoverydll.iphone_mode)mode;
         RaiseModeChangeEvent(new DeviceModeEventArg((recoverydll.iphone_mode)mode));

        // The reset happens after the event, so handlers for modes 2 and 6 still read the old
        // DeviceHandle. Example: handle 5 tracked, mode 2 for 5 raises with sender 5, then
        // deviceHandle becomes 0 and a later notification from handle 7 is adopted.
        if (mode==2||mode==6)
           {
              deviceHandle=0;
              iPhoneConnectState=recoverydll.iphone_mode.NORMAL_UNKNOWN;
           }

        return 0;
    }
    }

    /// <summary>
    /// Carries the mode reported to Callback, cast unchanged from the native int.
    /// </summary>
    public class DeviceModeEventArg : EventArgs
    {
        public recoverydll.iphone_mode Mode { get; set; }

        public DeviceModeEventArg(recoverydll.iphone_mode mode)
        {
            this.Mode = mode;
        }
    }
}
