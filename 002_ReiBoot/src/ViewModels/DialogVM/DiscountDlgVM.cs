/*
 * Backs a discount dialog that shows a discount code and a background image taken from
 * DiscountHelper. The code is put on the clipboard as soon as the view model is created, and again
 * by CopyCommand, which also raises IsCopySuccess for two seconds as feedback. BuyCommand picks a
 * purchase route by site and then sends three GA events. CloseCommand logs the click and closes
 * the window.
 */
using AppService.VVM;
using ReiBoot.Helper;
using System;
using System.Threading;
using System.Threading.Tasks;
using TS.UI.Presentations;



namespace ReiBoot.ViewModels.DialogVM
{
    internal class DiscountDlgVM : ViewModelBase,IDisposable
    {
        private string _discountCode = string.Empty;

        private bool _isCopySuccess;

        private bool _isShowCloseProgram = true;


        public string DiscountCode
        {
            get { return _discountCode; }
            set
            {
                _discountCode = value;
                RaisePropertyChanged("DiscountCode");
            }
        }

        public string  BGImage
        {
            get
            {
                // Read through to DiscountHelper on every access and never announced with
                // RaisePropertyChanged, so a later change there only appears when the binding
                // reads the property again.
                return DiscountHelper.Instance.ActivityImage;
            }
        }

        public bool IsCopySuccess
        {
            get { return _isCopySuccess; }
            set
            {
                _isCopySuccess = value;
                RaisePropertyChanged("IsCopySuccess");
            }
        }

        public bool IsShowCloseProgram
        {
            get { return _isShowCloseProgram; }
            set
            {
                _isShowCloseProgram = value;
                RaisePropertyChanged("IsShowCloseProgram");
            }
        }

        public DiscountDlgVM()
        {
            DiscountCode = DiscountHelper.Instance.DiscountCode;
            try
            {
                // Copies the code and keeps it after the process exits, trying up to 3 times 200
                // ms apart; any failure is swallowed so the dialog still opens.
                System.Windows.Forms.Clipboard.SetDataObject(DiscountCode, true, 3, 200);
            }
            catch
            {
            }
        }

        public void Dispose()
        {
        }

        /// <summary> 购买 </summary>
        public RelayCommand BuyCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    // When SiteHelper.IsCNSite is true, the purchase page link opens if embedded
                    // purchase is hidden, and otherwise the embedded purchase dialog; other sites
                    // open the tutorial link keyed DiscountBuy.
                    if (SiteHelper.IsCNSite)
                    {
                        if (TS.Common.Helper.EmbeddedPurchaseHelper.IsNeedHideEmbeddedPurchase)
                        {
                            TSCommon.TSLinkManager.Instance().JumpLink(TSCommon.ProductLinkType.PurchasePage, string.Empty);
                        }
                        else
                        {
                            TSEmbeddedPurchase.Helpers.TSChinesePurchaseBaseHelper.ShowPurchaseDialog();
                        }
                    }
                    else
                    {
                        TSCommon.TSLinkManager.Instance().JumpLink(TSCommon.ProductLinkType.Tutorial, "DiscountBuy");
                    }
                    // These three events are sent whichever route ran: the click, the discount
                    // value as label, and the problem flag formatted as text.
                    GA.GetInstance().SendMessageToGA(new ReiBoot.Helper.GAMessageEx() { EnumAction = GAAction.click_marketing_popup, Label = "buy_now" });
                    GA.GetInstance().SendMessageToGA(new ReiBoot.Helper.GAMessageEx() { EnumAction = GAAction.BuyNow_DiscountPopup, Label = DiscountHelper.Instance.Discount});

                    GA.GetInstance().SendMessageToGA(new ReiBoot.Helper.GAMessageEx() { EnumAction = GAAction.Reason_Buy, Label = string.Format("{0}", GAHelper.iOSProblemFlag) });
                });
            }
        }
        /// <summary> 关闭 </summary>
        public RelayCommand CloseCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    GA.GetInstance().SendMessageToGA(new ReiBoot.Helper.GAMessageEx() { EnumAction = GAAction.click_marketing_popup, Label = "close" });

                    // The command parameter is passed on to the routed close-window command with
                    // no explicit target.
                    System.Windows.SystemCommands.CloseWindowCommand.Execute(p, null);
                });
            }
        }

        /// <summary>
        /// 复制
        /// </summary>
        public RelayCommand CopyCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    try
                    {
                        GA.GetInstance().SendMessageToGA(new ReiBoot.Helper.GAMessageEx() { EnumAction = GAAction.click_marketing_popup, Label = "copy" });

                        System.Windows.Forms.Clipboard.SetDataObject(DiscountCode, true, 3, 200);
                        IsCopySuccess = true;
                        // Clears the flag after 2000 ms on a pool thread; each copy starts its own
                        // reset, and the first reset to finish clears the flag.
                        Task.Run(() =>
                        {
                            Thread.Sleep(2000);
                            IsCopySuccess = false;
                        });
                    }
                    catch (Exception ex)
                    {
                        // Only the exception message is logged, and IsCopySuccess stays unchanged
                        // when the copy throws.
                        LogHelper.WriteLog("Collapsed " + ex.Message);
                    }
                });
            }
        }

    }
}
