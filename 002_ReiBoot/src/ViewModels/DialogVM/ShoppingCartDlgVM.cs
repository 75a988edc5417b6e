/*
 * Drives the shopping cart dialog: it lists the available plans and turns button clicks into
 * account, pricing and purchase actions. The constructor copies the goods list from
 * GoodsInfoManager, sorted by CycleType from highest to lowest, and sets IsNotGerman from the
 * current UI language. LoginOnCommand closes the dialog's window and opens the account center.
 * ViewPricesCommand and BuyNowCommand each send a GA message and open a product link, and
 * BuyNowCommand chooses the message and link by plan name.
 */
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Models;
using AppService.Component;
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.VVM;
using TS.UI.Presentations;
using System.Windows;
using System.Windows.Controls;
using TS.Common.Helper;
using TS.Common;
using TSCommon;

namespace ReiBoot.ViewModels.DialogVM
{
    class ShoppingCartDlgVM : ViewModelBase
    {
        /// <summary>
        /// Returns this same object.
        /// </summary>
        public ShoppingCartDlgVM Instance => this;

        List<GoodsInfoModel> _goodsInfoList;
        public List<GoodsInfoModel> GoodsInfoList
        {
            get { return _goodsInfoList; }
            set
            {
                _goodsInfoList = value;
                RaisePropertyChanged("GoodsInfoList");
            }
        }

        bool _isNotGerman;
        public bool IsNotGerman
        {
            get { return _isNotGerman; }
            set { _isNotGerman = value;RaisePropertyChanged("IsNotGerman"); }
        }

        public ShoppingCartDlgVM()
        {
            _goodsInfoList = new List<GoodsInfoModel>() ;
            // Defaults to true. Only a current language named exactly de clears it, and a null
            // CurrentInfo leaves it true.
            _isNotGerman = true;
            if (Components.LanSer.CurrentInfo?.Name.Equals("de")==true)
            {
                IsNotGerman = false;
            }
            GoodsInfoList?.Clear();
            // ToList gives the dialog its own sorted list, so the ordering does not reorder the
            // manager's list.
            GoodsInfoList = GoodsInfoManager.Instance.GoodsInfoList.OrderByDescending(s => s.CycleType).ToList();
        }

        public RelayCommand LoginOnCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    AppService.Core.Execute.OnUIThread(() =>
                    {
                        // The command parameter is expected to be an element inside the dialog,
                        // and Window.GetWindow finds its window to close. Any other parameter
                        // skips the close.
                        var dp = p as DependencyObject;
                        if (dp != null)
                            Window.GetWindow(dp)?.Close();
                    });
                    // The account center opens whether or not a window was found.
                    ComRegisterHelper.AccountCenter();
                }
                );
            }
        }

        public RelayCommand ViewPricesCommand
        {
            get
            {

                return new RelayCommand((p) =>
                {
                    GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Buy_Mpre_Cart, Label = string.Empty });
                    TSCommon.TSCommon.Instance().JumpLink(ProductLinkType.BuyProductPage, string.Empty);
                }
                );
            }
        }

        public RelayCommand BuyNowCommand
        {
            get
            {

                return new RelayCommand((p) =>
                {
                    GoogleMPHelper mpHelper = new GoogleMPHelper();

                    // The parameter's string form selects the plan. A null or unknown name does
                    // nothing.
                    switch (p?.ToString())
                    {
                        case "OneMonth":
                            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Buy_Month_Cart, Label = string.Empty });

                            // The extra DataReport call is made only when SiteFlag equals ts,
                            // ignoring case. The GA message and the link are sent on every site.
                            if (SiteHelper.SiteFlag.Equals("ts", StringComparison.InvariantCultureIgnoreCase))
                            {
                                mpHelper.DataReport("G-XXXXXXXXXX", "YOUR_API_SECRET", "add_to_cart_from_product", "ReiBoot", "Buy_Month_Cart");
                            }
                            TSCommon.TSCommon.Instance().JumpLink(ProductLinkType.JumpLink, "MonthLimitCar");
                            break;
                        case "OneYear":
                            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Buy_Year_Cart, Label = string.Empty });

                            if (SiteHelper.SiteFlag.Equals("ts", StringComparison.InvariantCultureIgnoreCase))
                            {
                                mpHelper.DataReport("G-XXXXXXXXXX", "YOUR_API_SECRET", "add_to_cart_from_product", "ReiBoot", "Buy_Year_Cart");
                            }
                            // Each plan has its own link key: MonthLimitCar, YearLimitCar or
                            // NoTimeLimitCar.
                            TSCommon.TSCommon.Instance().JumpLink(ProductLinkType.JumpLink, "YearLimitCar");
                            break;
                        case "Lifetime":
                            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Buy_Lifetime_Cart, Label = string.Empty });

                            if (SiteHelper.SiteFlag.Equals("ts", StringComparison.InvariantCultureIgnoreCase))
                            {
                                mpHelper.DataReport("G-XXXXXXXXXX", "YOUR_API_SECRET", "add_to_cart_from_product", "ReiBoot", "Buy_Lifetime_Cart");
                            }
                            TSCommon.TSCommon.Instance().JumpLink(ProductLinkType.JumpLink, "NoTimeLimitCar");
                            break;
                        default:

                            break;
                    }
                }
                );
            }
        }




    }
}
