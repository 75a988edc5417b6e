/*
 * Code-behind for the update dialog, which runs the check, shows the result, and downloads and
 * installs the update through the TSCommon ISTSUpdaterManager singleton. The window is its own
 * DataContext, so its properties raise PropertyChanged for bindings. The CurUpdateState setter
 * swaps root_template's ControlTemplate and resizes the window; manager callbacks and buttons move
 * the dialog along by setting that state. Manager events are subscribed on Loaded and removed on
 * Unloaded. A state preset with SetCurrentUpdateState before loading skips the check and opens
 * straight on the update-info view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UpdateCom.Helpers;
using WPFAssets;
using WPFAssets.Helpers;

namespace UpdateCom
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        string _whatsNew = "";
        /// <summary>
        /// Like the other bound properties, the setter raises PropertyChanged on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        public string WhatsNew
        {
            get { return this._whatsNew; }
            set
            {
                _whatsNew = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WhatsNew)));
            }
        }

        string _versionInfo = "";
        public string VersionInfo 
        {
            get { return this._versionInfo; }
            set
            {
                _versionInfo = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(VersionInfo)));
            }
        }

        private string _windowTitle;
        public string WindowTitle
        {
            get { return this._windowTitle; }
            set
            {
                _windowTitle = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WindowTitle)));
            }
        }

        /// <summary>
        /// Download percentage from 0 to 100. The progress handler computes it, and a successful
        /// finish sets it to 100.
        /// </summary>
        private double _downloadProcessed;
        public double DownloadProcessed
        {
            get { return this._downloadProcessed; }
            set
            {
                _downloadProcessed = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DownloadProcessed)));
            }
        }

        private string lanFlag = string.Empty;
        private string winTitle = string.Empty;
        private LanguageType langType = LanguageType.English;
        private EnumAndTemplateSelector.UpdateState _curUpdateState;
        public EnumAndTemplateSelector.UpdateState CurUpdateState
        {
            get { return this._curUpdateState; }
            set { 

                _curUpdateState = value;
                // Invoke lets manager callbacks set the state from any thread, while the template
                // swap and resize run on the UI thread. States not listed keep the current
                // template.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    switch (this._curUpdateState)
                    {
                        case EnumAndTemplateSelector.UpdateState.Checking:
                            root_template.Template = this.FindResource("CheckingTemplate") as ControlTemplate;
                            break;
                        case EnumAndTemplateSelector.UpdateState.CheckDone_Fail:
                            root_template.Template = this.FindResource("CheckErrorTemplate") as ControlTemplate;
                            break;
                        case EnumAndTemplateSelector.UpdateState.CheckDone_HasNew:
                            // The update details are filled in before the template that displays
                            // them is applied.
                            ShowUpdateinfos();
                            root_template.Template = this.FindResource("UpdaterInfoTemplate") as ControlTemplate;
                            break;
                        case EnumAndTemplateSelector.UpdateState.CheckDone_Latest:
                            root_template.Template = this.FindResource("ThisVersionIsLatestTemplate") as ControlTemplate;
                            break;
                        case EnumAndTemplateSelector.UpdateState.Downloading:
                            root_template.Template = this.FindResource("DownloadingTemplate") as ControlTemplate;
                            break;
                        case EnumAndTemplateSelector.UpdateState.DownloadDone_Fail:
                            root_template.Template = this.FindResource("DownloadFailedTemplate") as ControlTemplate;
                            break;
                        case EnumAndTemplateSelector.UpdateState.DownloadDone_Success:
                            root_template.Template = this.FindResource("DownloadSuccessTemplate") as ControlTemplate;
                            break;
                        default:
                            break;
                    }
                    if (EnumAndTemplateSelector.UpdateState.CheckDone_HasNew == this._curUpdateState)
                    {
                        // The update-info view is 420 high, and each time this state is set, Top
                        // moves up by 160. A window at Top 500 ends at 340.
                        this.Height = 420;
                        this.Top = Top - 160;
                    }
                    else if (EnumAndTemplateSelector.UpdateState.Downloading == this._curUpdateState 
                    || EnumAndTemplateSelector.UpdateState.DownloadDone_Success == this._curUpdateState) {
                        // The downloading and success views are 175 high. Every other state,
                        // including Checking and both failure states, uses 160.
                        this.Height = 175;
                    }
                    else
                    {
                        this.Height = 160;
                    }
                });
            }
        }
        internal MainWindow(LanguageType type,int pid)
        {
            InitializeComponent();
            // Setting Topmost and clearing it at once brings the new window in front of others
            // without keeping it always on top.
            this.Topmost = true;
            this.Topmost = false;
            // Merges Assets.xaml only if no merged dictionary's source already contains its path.
            InitResourceDictionary();
            this.pid = pid;
            lanFlag = UpdaterHelper.GetLangugeFlag(type);
            langType = type;
            // The title is ProductName from Updater.ini, or empty when the key is absent. winTitle
            // is also the caption of the stop-download confirmation.
            winTitle = UpdaterHelper.ReadIniData().ContainsKey("ProductName") ? UpdaterHelper.ReadIniData()["ProductName"] : string.Empty;
            WindowTitle = winTitle;
            // Binding paths such as WhatsNew, VersionInfo, WindowTitle and DownloadProcessed
            // resolve against this window.
            this.DataContext = this;
            if(type == LanguageType.Arabic)
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Restores the owner's focus and hit testing, which the helper turned off when it
            // attached this window.
            if (this.Owner != null)
            {               
                this.Owner.IsHitTestVisible = true;
                this.Owner.Focusable = true;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove lets the borderless window be moved by dragging with the left button
            // anywhere that passes the event up.
            this.DragMove();
        }

        private void InitResourceDictionary()
        {
            if (!Application.Current.Resources.MergedDictionaries.Any(x => x.Source.OriginalString.Contains("/WPFAssets;component/Assets.xaml")))
            {
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                {
                    Source = new Uri("pack://application:,,,/WPFAssets;component/Assets.xaml")
                });
            }
        }
        #region 基础配置
        // PID
        int pid;
        #endregion
        /// <summary>
        /// Stores the state in the backing field, bypassing the setter, so no template or size
        /// change happens yet. Window_Loaded later reapplies CheckDone_HasNew through the property.
        /// </summary>
        internal void SetCurrentUpdateState(EnumAndTemplateSelector.UpdateState state)
        {
            this._curUpdateState = state;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TSCommon.ISTSUpdaterManager isTSUpdaterManager = TSCommon.ISTSUpdaterManager.Instance();
            // These four subscriptions are removed in Win_Unloaded. Without that, the singleton
            // manager would keep calling this window after it unloads.
            isTSUpdaterManager.CheckFinishedValidEvent += UpdateDialog_CheckFinishedValidEvent;
            isTSUpdaterManager.DownloadBeginHandler += UpdateDialog_DownloadBeginHandler;
            isTSUpdaterManager.DownloadProgressHandler += UpdateDialog_DownloadProgressHandler;
            isTSUpdaterManager.DownloadFinishedHandler += UpdateDialog_DownloadFinishedHandler;
            // A state still at the enum default means nothing was preset, so the checking view is
            // shown and a check is started with this window's pid and language. Otherwise the
            // helper has already found an update, and only the update-info view is applied.
            if (this.CurUpdateState == default(EnumAndTemplateSelector.UpdateState))
            {
                this.CurUpdateState = EnumAndTemplateSelector.UpdateState.Checking;
                TSCommon.UpdaterLanguage uptype = UpdaterHelper.GetUpdaterLanguageFlag(langType);
                isTSUpdaterManager.CheckUpdate(pid.ToString(),uptype);
            }
            else
            {
                this.CurUpdateState = EnumAndTemplateSelector.UpdateState.CheckDone_HasNew;
            }
        }

        private void Win_Unloaded(object sender, RoutedEventArgs e)
        {
            TSCommon.ISTSUpdaterManager isTSUpdaterManager = TSCommon.ISTSUpdaterManager.Instance();
            isTSUpdaterManager.CheckFinishedValidEvent -= UpdateDialog_CheckFinishedValidEvent;
            isTSUpdaterManager.DownloadBeginHandler -= UpdateDialog_DownloadBeginHandler;
            isTSUpdaterManager.DownloadProgressHandler -= UpdateDialog_DownloadProgressHandler;
            isTSUpdaterManager.DownloadFinishedHandler -= UpdateDialog_DownloadFinishedHandler;
        }

        private void UpdateDialog_DownloadFinishedHandler(object sender, TSCommon.DownloadFinishedEventArgs args)
        {
            // ErrorCode 0 is success. The bar is then set to 100 regardless of the last progress
            // value.
            if (args.ErrorCode == 0)
            {
                this.CurUpdateState = EnumAndTemplateSelector.UpdateState.DownloadDone_Success;
                DownloadProcessed = 100;
            }
            else
            {
                this.CurUpdateState = EnumAndTemplateSelector.UpdateState.DownloadDone_Fail;
            }
        }

        private void UpdateDialog_DownloadProgressHandler(object sender, TSCommon.DownloadProgressEventArgs args)
        {
            // Events with a zero total are skipped, so no invalid percentage is produced. For
            // example, 25 of 200 gives 25 * 100 / 200 = 12.5.
            if (args.TotalSize != 0)
            {
                DownloadProcessed = args.DownloadSize * 100d / args.TotalSize;
            }
        }

        /// <summary>
        /// Does nothing. The Downloading state is already set by ButtonUpdate_Click and
        /// ButtonRetry_Click before they start the download.
        /// </summary>
        private void UpdateDialog_DownloadBeginHandler(object sender, EventArgs args)
        {
        }

        private void UpdateDialog_CheckFinishedValidEvent(object sender, TSCommon.CheckFinishedEventArgs args)
        {
            // A nonzero code shows the error view. A successful check shows the update info when
            // IsCanUpdate is true and the latest-version view otherwise.
            if (args.ErrorCode == 0)
            {
                if (TSCommon.ISTSUpdaterManager.Instance().IsCanUpdate())
                {
                    this.CurUpdateState = EnumAndTemplateSelector.UpdateState.CheckDone_HasNew;
                }
                else
                {
                    this.CurUpdateState = EnumAndTemplateSelector.UpdateState.CheckDone_Latest;
                }
            }
            else
            {
                this.CurUpdateState = EnumAndTemplateSelector.UpdateState.CheckDone_Fail;
            }
        }

        #region 按钮事件处理
        /// <summary>
        /// 退出,取消下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonQuit_Click(object sender, RoutedEventArgs e)
        {
            // Only an active download asks for confirmation. In any other state the window closes
            // at once.
            if (EnumAndTemplateSelector.UpdateState.Downloading == this.CurUpdateState)
            {
                string comfirmcontent = WinHelper.GetResource("UpdateCom_update_download_confirm_stop") as string;
                string yes = WinHelper.GetResource("UpdateCom_update_btn_yes") as string;
                string no = WinHelper.GetResource("UpdateCom_update_btn_no") as string;
                EnumAndTemplateSelector.ExMessageBoxResult result =  UpdateCom.Controls.MessageDialog.Show(this, winTitle, comfirmcontent, 
                    EnumAndTemplateSelector.ExMessageBoxImage.Question, EnumAndTemplateSelector.ExMessageBoxButton.Both, yes, no);
                // The yes text labels the Left button, so only Left cancels the download and
                // closes. Any other result leaves the window open and the download running.
                if(result == EnumAndTemplateSelector.ExMessageBoxResult.Left)
                {
                    TSCommon.ISTSUpdaterManager.Instance().Cancel();
                    this.Close();
                }
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// 下载失败时重新尝试下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonRetry_Click(object sender, RoutedEventArgs e)
        {
            // The state changes to Downloading before the manager call, so the progress view is in
            // place when progress events arrive.
            this.CurUpdateState = EnumAndTemplateSelector.UpdateState.Downloading;
            TSCommon.ISTSUpdaterManager.Instance().ReDownload();

        }

        /// <summary>
        /// 开始下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonUpdate_Click(object sender, RoutedEventArgs e)
        {
            this.CurUpdateState = EnumAndTemplateSelector.UpdateState.Downloading;
            TSCommon.ISTSUpdaterManager.Instance().Download();
        }
        #endregion
        private void ShowUpdateinfos()
        {
            Dictionary<string, string> dictobj = null;
            // The keys "What's News", "Version" and "Release Date" are matched exactly. A missing
            // key leaves its text unchanged.
            dictobj = TSCommon.ISTSUpdaterManager.Instance().GetUpdateInfo();

            if (dictobj.ContainsKey("What's News"))
            {
                this.WhatsNew = WinHelper.GetResourceStr("UpdateCom_update_whatisnew_text");
                // WhatsNew is built from the localized heading, a newline and the notes, raising
                // PropertyChanged once per step.
                this.WhatsNew += "\n";
                this.WhatsNew += dictobj["What's News"];
            }

            string version = string.Empty;
            string datetime = string.Empty;
            if (dictobj.ContainsKey("Version"))
            {
                version = dictobj["Version"];
            }

            if (dictobj.ContainsKey("Release Date"))
            {
                // Convert.ToDateTime parses with the current culture and throws FormatException
                // for an unparsable date. The result is reformatted with that culture's default
                // pattern.
                datetime = Convert.ToDateTime(dictobj["Release Date"]).ToString();
            }

            // VersionInfo is set only when both parts are present, giving "<new-version text> 2.1
            // | <release-date text> <date>" for version 2.1.
            if (!string.IsNullOrEmpty(version) && !string.IsNullOrEmpty(datetime))
            {
                this.VersionInfo = WinHelper.GetResourceStr("UpdateCom_update_new_version") + " " + version + " | " +
                    WinHelper.GetResourceStr("UpdateCom_update_release_date") + " " + datetime;
            }
        }

        private void ButtonInstall_Click(object sender, RoutedEventArgs e)
        {
            // Installation and relaunch are handed to the manager. This window does not change
            // state here.
            TSCommon.ISTSUpdaterManager.Instance().InstallAndRelaunch();
        }
    }

    
}
