/*
 * Holds app-wide UI state in one shared, bindable instance: the register state, close-button and
 * shadow-layer flags, the current product function, the language name and the Shareit fields. Each
 * settable property stores its value and raises PropertyChanged with its own name only when the
 * new value differs. MainWindowVM subscribes to these notifications and rebuilds its title on
 * CurFunctionType. The site flags are read straight from SiteHelper on every get and never raise
 * change notifications.
 */
using AppService.Component;
using CommonRegister.Helpers;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.View;
using ReiBoot.View.BackupRestore;
using ReiBoot.View.DeviceReset;
using System.Windows.Controls;
using TS.UI.Presentations;

namespace ReiBoot.ViewModels
{
    public class AppVM : TS.MvvmLight.BindBase
    {
        public static AppVM Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Created when the type is first used and never replaced, so every caller of Instance
        /// shares the same object and the same subscribers.
        /// </summary>
        protected static AppVM _instance = new AppVM();

        protected bool _isShareitShow = false;
        public bool IsShareitShow
        {
            get
            {
                return _isShareitShow;
            }
            set
            {
                // Equality guard: assigning the current value does nothing and raises no
                // notification; e.g. setting IsShareitShow to false while it is already false
                // leaves bindings untouched. The other setters follow the same pattern.
                if (_isShareitShow != value)
                {
                    _isShareitShow = value;
                    RaisePropertyChanged("IsShareitShow");
                }
            }
        }

        protected string _shareitDialoTime = string.Empty;
        public string ShareitDialoTime
        {
            get
            {
                return _shareitDialoTime;
            }
            set
            {
                if (_shareitDialoTime != value)
                {
                    _shareitDialoTime = value;
                    RaisePropertyChanged("ShareitDialoTime");
                }
            }
        }

        protected ProductFunction _curFunction;
        public ProductFunction CurFunctionType
        {
            get
            {
                return _curFunction;
            }
            set
            {
                // A change raises the string CurFunctionType, which
                // MainWindowVM.OnAppvmPropertyChanged matches exactly to rebuild the window title,
                // so that string and the listener must stay in step.
                if (_curFunction != value)
                {
                    _curFunction = value;
                    RaisePropertyChanged("CurFunctionType");
                }
            }
        }

        protected string _currentlangueName = string.Empty;
        public string CurrentlangueName
        {
            get
            {
                return _currentlangueName;
            }
            set
            {
                if (_currentlangueName != value)
                {
                    _currentlangueName = value;
                    RaisePropertyChanged("CurrentlangueName");
                }                
            }
        }

        protected bool _isRegister = false;
        public bool IsRegister
        {
            get
            {
                return _isRegister;                
            }
            set
            {
                if (_isRegister != value)
                {
                    _isRegister = value;
                    RaisePropertyChanged("IsRegister");
                }
            }
        }

        /// <summary>
        /// Computed on each read with no PropertyChanged, so a binding gets the SiteHelper value
        /// when it first reads it and is not told of any later change.
        /// </summary>
        public bool IsCNSite => SiteHelper.IsCNSite;

        public bool IsToolKitSubprogram => SiteHelper.IsToolKitSubprogram;

        public bool IsMSStore => SiteHelper.IsMSStore;

        /// <summary>
        /// Starts true, unlike the other boolean flags here, which start false.
        /// </summary>
        protected bool _isEnabledCloseBtn = true;
        public bool IsEnabledCloseBtn
        {
            get { return _isEnabledCloseBtn; }
            set
            {
                if (_isEnabledCloseBtn != value)
                {
                    _isEnabledCloseBtn = value;
                    RaisePropertyChanged("IsEnabledCloseBtn");
                }
            }
        }

        protected bool _isShowShadowLayer = false;
        public bool IsShowShadowLayer
        {
            get
            {
                return _isShowShadowLayer;
            }
            set
            {
                if (_isShowShadowLayer != value)
                {
                    _isShowShadowLayer = value;
                    RaisePropertyChanged("IsShowShadowLayer");
                }
            }
        }
    }
}
