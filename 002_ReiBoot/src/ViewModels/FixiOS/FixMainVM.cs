/*
 * Drives the first repair page: the user picks a problem category, and the view model shows the
 * localized list of issues for it and a page title. The start command then sends analytics
 * messages and moves on to the fix-mode page. Choosing a category writes a number from 1 to 6 into
 * GAHelper.iOSProblemFlag, which StartCommand later turns back into a label, so the two switches
 * must stay in step. The problem list is rebuilt when the category changes, because the view model
 * listens to its own PropertyChanged, and when the language changes. Both of those subscriptions
 * exist only between OnActivate and OnDeactivate. The device type is not stored here; it is read
 * from and written to ParamesMgr.CurParames.
 */
using AppService.Component;
using AppService.VVM;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TS.UI.Presentations;

namespace ReiBoot.ViewModels.FixiOS
{
    public class FixMainVM : ViewModelBase
    {
        /// <summary>
        /// There is no backing field: the value lives in ParamesMgr.CurParames and is shared with
        /// other pages, so setting it here also changes what they read.
        /// </summary>
        public AppleDevice CurrentAppleDeviceType
        {
            get
            {
                return ParamesMgr.CurParames.CurrentAppleDeviceType;
            }
            set
            {
                ParamesMgr.CurParames.CurrentAppleDeviceType = value;
                RaisePropertyChanged("CurrentAppleDeviceType");
            }
        }

        public iOSProblemType CurrentiOSProblemType
        {
            get
            {
                return this._currentiOSProblemType;
            }
            set
            {
                this._currentiOSProblemType = value;
                // Maps the category to the number that StartCommand reads back, from
                // CommoniOSIssues as 1 through iTunesError as 6. Any other value leaves the flag
                // as it was, so the flag can then differ from this property.
                switch (this._currentiOSProblemType)
                {
                    case iOSProblemType.CommoniOSIssues:
                        GAHelper.iOSProblemFlag = 1;
                        break;
                    case iOSProblemType.DeviceBug:
                        GAHelper.iOSProblemFlag = 2;
                        break;
                    case iOSProblemType.ScreenStuck:
                        GAHelper.iOSProblemFlag = 3;
                        break;
                    case iOSProblemType.iPadAppleTVIssues:
                        GAHelper.iOSProblemFlag = 4;
                        break;
                    case iOSProblemType.iPhoneError:
                        GAHelper.iOSProblemFlag = 5;
                        break;
                    case iOSProblemType.iTunesError:
                        GAHelper.iOSProblemFlag = 6;
                        break;
                    default:
                        break;
                }
                // Raised on every set, even when the value is the same. OnPropertyChanged catches
                // it and rebuilds the problem list, but only while the page is active.
                this.RaisePropertyChanged("CurrentiOSProblemType");
            }
        }
        public List<StrModel> iOSProblemContent
        {
            get
            {
                return this._iOSProblemContent;
            }
            set
            {
                this._iOSProblemContent = value;
                this.RaisePropertyChanged("iOSProblemContent");
            }
        }

        public string PageTitle
        {
            get { return _pageTitle; }
            set 
            { 
                _pageTitle = value;
                RaisePropertyChanged("PageTitle");
            }
        }

        public RelayCommand StartCommand
        {
            get
            {
                // A new command object is built each time this property is read. The three
                // messages go out in this order before any branching. The second one carries the
                // flag as text, for example "3" after ScreenStuck was chosen.
                return new RelayCommand(p =>
                {
                    //GA: have clicked device model
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.ClickDeviceModel });
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.click_fix_now, Label = string.Format("{0}", GAHelper.iOSProblemFlag) });
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Device_is_connect, Label = DeviceManager.CheckHasDeviceConnected() ? "1" : "0" });
                    if (ProductFunctionHelper.CurFunctionType == ProductFunction.RepairSystem)
                    {
                        // Turns the flag back into a label. A flag outside 1 to 6, such as 0,
                        // matches no case, so the label stays empty, yet both repair messages are
                        // still sent. The same label then goes out a second time as the Label1
                        // entry of a dictionary.
                        var label = string.Empty;
                        switch (GAHelper.iOSProblemFlag)
                        {
                            case 1:
                                label = "iOSProblems";
                                break;
                            case 2:
                                label = "iPhoneProblems";
                                break;
                            case 3:
                                label = "iPhoneLock";
                                break;
                            case 4:
                                label = "iPadOrAppleTV";
                                break;
                            case 5:
                                label = "iPhone_Error";
                                break;
                            case 6:
                                label = "iTunesError";
                                break;
                        }
                        GA.GetInstance().SendMessageToGA(new GAMessageEx()
                        {
                            EnumAction = GAAction.ClickRepair,
                            Label = label
                        });
                        var eventValues = new Dictionary<string, string>();
                        eventValues.Add("Label1", label);
                        GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Click_Repair, Labels = eventValues });
                    }
                    // Navigation happens for every function type, not only RepairSystem.
                    NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/SelectFixModeView.xaml");
                });
            }
        }

        /// <summary>
        /// Starts at CommoniOSIssues, but a field initializer does not run the setter, so
        /// GAHelper.iOSProblemFlag is not set from it. OnActivate covers this by turning a flag of
        /// 0 into 1, the number that matches this default.
        /// </summary>
        private iOSProblemType _currentiOSProblemType = iOSProblemType.CommoniOSIssues;
        private List<StrModel> _iOSProblemContent = new List<StrModel>();
        private string _pageTitle = string.Empty;

        public override void OnActivate()
        {
            LogHelper.WriteLog("FixMainVM OnActivate");
            // Each subscription has a matching removal in OnDeactivate. Without the removal, every
            // later activation would add one more handler, and each change would rebuild the list
            // several times.
            Components.LanSer.LanguageChangedEvent += OnLanguageChanged;
            this.PropertyChanged += OnPropertyChanged;
            // Makes bindings read the device type again, since another page may have changed
            // ParamesMgr.CurParames while this one was inactive.
            RaisePropertyChanged("CurrentAppleDeviceType");
            base.OnActivate();
            if (GAHelper.iOSProblemFlag == 0)
            {
                GAHelper.iOSProblemFlag = 1;
            }
            UpdateProblems(Components.LanSer.CurrentInfo);
        }
        public override void OnDeactivate()
        {
            Components.LanSer.LanguageChangedEvent -= OnLanguageChanged;
            this.PropertyChanged -= OnPropertyChanged;
            base.OnDeactivate();
        }

        protected void OnLanguageChanged(object sender, LanguageChangedEventArgs args)
        {
            UpdateProblems(args.NewValue);
        }

        /// <summary>
        /// Listens to this object's own change notices. UpdateProblems also raises notices for
        /// iOSProblemContent and PageTitle, but those names do not match, so the rebuild does not
        /// loop.
        /// </summary>
        protected void OnPropertyChanged(object obj, PropertyChangedEventArgs args)
        {
            if (args == null)
            {
                return;
            }

            if (args.PropertyName.Equals("CurrentiOSProblemType"))
            {
                UpdateProblems(Components.LanSer.CurrentInfo);
            }
        }

        protected void UpdateProblems(LanguageItemInfo languageInfo)
        {
            List<StrModel> problems = new List<StrModel>();
            // Each string is wrapped in a new StrModel, and the finished list replaces the old one
            // as a whole. The change notice from the setter is what makes the view show the new
            // items.
            List<string> strs = iOSProblemHelper.GetProblemList(CurrentiOSProblemType, languageInfo);
            foreach (var str in strs)
            {
                StrModel model = new StrModel();
                model.Str = str;
                problems.Add(model);
            }
            iOSProblemContent = problems;

            // The title text comes from the language service's current strings, not from
            // languageInfo. Its {0} placeholder is filled with the application title.
            string tmp = Components.LanSer.GetString("ReiBoot_will_fix_all_issues_listed_below");

            PageTitle = string.Format(tmp, MainAssemblyHelper.Instance.Title);
        }
    }

    /// <summary>
    /// Wraps one problem string for list binding. Str raises no change notice, so it is set before
    /// the item goes into the list.
    /// </summary>
    public class StrModel : ViewModelBase
    {
        public string Str { get; set; }
    }
}
