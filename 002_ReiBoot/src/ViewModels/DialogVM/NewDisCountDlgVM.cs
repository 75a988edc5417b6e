/*
 * Backs a discount popup. The constructor copies the current discount info from GoodsInfoManager
 * into bound properties, falls back to a bundled background image when there is no discount URI,
 * and formats the introduction text with the product title. BuyCommand opens a purchase path
 * chosen by site and then sends three analytics events. CloseCommand closes the window that holds
 * the element passed as its parameter.
 */
using AppService.Component;

using AppService.VVM;

using ReiBoot.Enum;

using ReiBoot.Helper;

using ReiBoot.Manager;

using System;


using System.Text;



using System.Windows;

using System.Windows.Controls;



using TS.UI.Controls;

using TS.UI.Presentations;



namespace ReiBoot.ViewModels.DialogVM

{
    class NewDisCountDlgVM : ViewModelBase,

        IDisposable

    {



        string _discountCode = string.Empty;

        string _discountText = string.Empty;

        string _bGImage;

        bool _isCopySuccess;

        /// <summary>
        /// Starts true, and nothing in this class changes it.
        /// </summary>
        bool _isShowCloseProgram = true;

        /// <summary>
        /// Replaced in the constructor by a value derived from the discount URI.
        /// </summary>
        bool _isHaveDisCount = true;

        string _functionIntroduction;

        public string DiscountCode

        {

            get

            {

                return _discountCode;

            }

            set

            {

                _discountCode = value;

                RaisePropertyChanged("DiscountCode");

            }

        }

        public string BGImage

        {

            get

            {

                return _bGImage;

            }

            set

            {

                _bGImage = value;

                RaisePropertyChanged("BGImage");

            }

        }

        public string DiscountText

        {

            get

            {

                return _discountText;

            }

            set

            {

                _discountText = value;

                RaisePropertyChanged("DiscountText");

            }

        }

        public bool IsCopySuccess

        {

            get

            {

                return _isCopySuccess;

            }

            set

            {

                _isCopySuccess = value;

                RaisePropertyChanged("IsCopySuccess");

            }

        }

        public bool IsShowCloseProgram

        {

            get

            {

                return _isShowCloseProgram;

            }

            set

            {

                _isShowCloseProgram = value;

                RaisePropertyChanged("IsShowCloseProgram");

            }

        }

        public bool IsHaveDisCount

        {

            get

            {

                return _isHaveDisCount;

            }

            set

            {

                _isHaveDisCount = value;

                RaisePropertyChanged("IsShowCloseProgram");

            }

        }



        public string FunctionIntroduction

        {

            get

            {
                return _functionIntroduction;
            }

            set

            {
                _functionIntroduction = value;
                RaisePropertyChanged("IsShowCloseProgram");
            }

        }



        public NewDisCountDlgVM()

        {

            LogHelper.WriteLog("NewDisCountDlgVM " + GoodsInfoManager.Instance.DiscountInfo.DisCountUri);

            // Packaged image used as the background when DiscountInfo has no DisCountUri.
            string defautImage = @"pack://application:,,,/Themes/Images/Discount/Left.png";

            BGImage = GoodsInfoManager.Instance.DiscountInfo.DisCountUri == null ? defautImage:
                GoodsInfoManager.Instance.DiscountInfo.DisCountUri;

            // Without a URI the flag is forced false. With one, it takes
            // DiscountInfo.IsHaveDisCount; for example, a null URI gives false even when that
            // value is true.
            IsHaveDisCount = GoodsInfoManager.Instance.DiscountInfo.DisCountUri == null ? false : GoodsInfoManager.Instance.DiscountInfo.IsHaveDisCount;

            DiscountCode = GoodsInfoManager.Instance.DiscountInfo.DisCountCode;

            DiscountText = GoodsInfoManager.Instance.DiscountInfo.DiscountText;

            string f = Components.LanSer.GetString("0_give_your_ios_device_a_brand_new_look");

            // The localized string is a format template, and the product title is its first
            // argument.
            FunctionIntroduction = string.Format(f, MainAssemblyHelper.Instance.Title);

        }



        public RelayCommand BuyCommand

        {

            get

            {

                return new RelayCommand((p) =>

                {

                    // On the CN site, purchase goes through the Purchase link when embedded
                    // purchase is hidden, otherwise through the embedded purchase dialog. On any
                    // other site it goes to the ShoppingCart link tagged "DiscountBuy".
                    if (SiteHelper.IsCNSite)

                    {

                        if (TS.Common.Helper.EmbeddedPurchaseHelper.IsNeedHideEmbeddedPurchase)

                        {

                            TSCommon.BuyHelper.Instance().JumpLink(TSCommon.ProductLinkType.Purchase, string.Empty);

                        }

                        else 
                        {
                            TSEmbeddedPurchase.Helpers.TSChinesePurchaseBaseHelper.ShowPurchaseDialog();

                        }

                    }

                    else

                    {

                        TSCommon.BuyHelper.Instance().JumpLink(TSCommon.ProductLinkType.ShoppingCart, "DiscountBuy");

                    }

                    // All three events are sent after whichever purchase path ran;
                    // BuyNow_DiscountPopup carries the current discount and Reason_Buy carries the
                    // iOS problem flag as text.
                    GA.GetInstance().SendMessageToGA(new GAMessageEx()

                    {

                        EnumAction = GAAction.click_marketing_popup,

                        Label = "buy_now",

                    });

                    GA.GetInstance().SendMessageToGA(new GAMessageEx()

                    {

                        EnumAction = GAAction.BuyNow_DiscountPopup,

                        Label = DiscountHelper.Instance.Discount,

                    });

                    

                        GA.GetInstance().SendMessageToGA(new GAMessageEx()

                        {

                            EnumAction = GAAction.Reason_Buy,

                            Label = string.Format("{0}", GAHelper.iOSProblemFlag)

                        });

                    
                });

            }

        }



        public RelayCommand CloseCommand

        {

            get

            {

                return new RelayCommand((p) =>

                {

                    GA.GetInstance().SendMessageToGA(new GAMessageEx()

                    {

                        EnumAction = GAAction.click_marketing_popup,

                        Label = "close",

                    });

                    // The parameter is expected to be an element inside the popup. If it is not a
                    // DependencyObject, has no window, or its window is not active, only the
                    // analytics event is sent.
                    DependencyObject obj = p as DependencyObject;

                    if (obj != null)

                    {

                        Window dis = Window.GetWindow(obj);

                        if (dis != null)

                        {

                            if (dis.IsActive)

                            {

                                dis?.Close();

                            }

                        }



                    }

                });

            }

        }

        public RelayCommand CopyGotoBuyCommand

        {

            get

            {

                return new RelayCommand((p) =>

                {



                });

            }

        }



        public void Dispose()

        {

        }

    }



}
