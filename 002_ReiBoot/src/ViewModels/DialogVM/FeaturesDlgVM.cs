/*
 * Fills a pricing dialog from the goods list in GoodsInfoManager and opens a purchase link for the
 * plan the user picks. The constructor copies the monthly item's price and former price, then the
 * yearly item's price, former price and currency. It sets IsCustomizedVersion when embedded
 * purchase is hidden or the site is the CN one. BuyCommand maps the text of its parameter to a
 * tutorial link per plan.
 */
using TS.UI.Presentations;
using AppService.VVM;
using System.Windows;
using TS.Common.Helper;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Models;
using ReiBoot.Enum;
using CommonRegister.Helpers;

namespace ReiBoot.ViewModels.DialogVM
{
    /// <summary>
    /// 新功能的窗口
    /// </summary>
    internal class FeaturesDlgVM : ViewModelBase
    {
        #region 成员变量
        /// <summary>
        /// Backing fields for the bound properties below, each raising its own change notification
        /// when set.
        /// </summary>
        protected bool _isCustomizedVersion;
        protected string _monthPrice;
        protected string _monthFormerPrice;
        protected string _yearPrice;
        protected string _yearFormerPrice;
        protected string _currency;
        #endregion

        #region 属性实现
        public bool IsCustomizedVersion
        {
            get { return _isCustomizedVersion; }
            set
            {
                _isCustomizedVersion = value;
                RaisePropertyChanged("IsCustomizedVersion");
            }
        }

        public string MonthPrice
        {
            get { return _monthPrice; }
            set
            {
                _monthPrice = value;
                RaisePropertyChanged("MonthPrice");
            }
        }

        public string MonthFormerPrice
        {
            get { return _monthFormerPrice; }
            set
            {
                _monthFormerPrice = value;
                RaisePropertyChanged("MonthFormerPrice");
            }
        }

        public string YearPrice
        {
            get { return _yearPrice; }
            set
            {
                _yearPrice = value;
                RaisePropertyChanged("YearPrice");
            }
        }
        public string YearFormerPrice
        {
            get { return _yearFormerPrice; }
            set
            {
                _yearFormerPrice = value;
                RaisePropertyChanged("YearFormerPrice");
            }
        }
        public string Currency
        {
            get { return _currency; }
            set
            {
                _currency = value;
                RaisePropertyChanged("Currency");
            }
        }
        #endregion

        public FeaturesDlgVM()
        {
            // Runs only when the list count is not zero; an empty list leaves every property at
            // its default, null for the strings and false for IsCustomizedVersion.
            if (GoodsInfoManager.Instance.GoodsInfoList?.Count != 0)
            {
                GoodsInfoModel model = new GoodsInfoModel();

                // Find returns the first item of each cycle type; the same variable is reused, so
                // after the yearly lookup it holds the yearly item.
                model = GoodsInfoManager.Instance.GoodsInfoList.Find(p => p.CycleType == CycleType.OneMonth);
                MonthPrice = model.Price;
                MonthFormerPrice = model.Former_price;

                model = GoodsInfoManager.Instance.GoodsInfoList.Find(p => p.CycleType == CycleType.OneYear);
                YearPrice = model.Price;
                YearFormerPrice = model.Former_price;

                // Currency is read after the reassignment, so it comes from the yearly item.
                Currency = model.Currency;
                // True if either condition holds, and assigned only inside this branch.
                IsCustomizedVersion = (EmbeddedPurchaseHelper.IsNeedHideEmbeddedPurchase || SiteHelper.IsCNSite);
            }
        }

        public RelayCommand BuyCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    // The parameter is compared by its ToString text; a null parameter stays null,
                    // matches no case, and does nothing.
                    string type = p?.ToString();
                    switch (type)
                    {
                        // Month and year each send their own GA event before opening their
                        // tutorial link; Lifetime only opens its link and sends no event.
                        case "OneMonth":
                            {
                                GA.GetInstance().SendMessageToGA(new ReiBoot.Helper.GAMessageEx() { EnumAction = GAAction.Buy_Month_Try, Label = string.Empty });
                                TSCommon.TSLinkManager.Instance().JumpLink(TSCommon.ProductLinkType.Tutorial, "MonthLimitCar");
                                break;
                            }
                        case "OneYear":
                            {
                                GA.GetInstance().SendMessageToGA(new ReiBoot.Helper.GAMessageEx() { EnumAction = GAAction.Buy_Year_Try, Label = string.Empty });
                                TSCommon.TSLinkManager.Instance().JumpLink(TSCommon.ProductLinkType.Tutorial, "YearLimitCar");
                                break;
                            }
                        case "Lifetime":
                            {
                                TSCommon.TSLinkManager.Instance().JumpLink(TSCommon.ProductLinkType.Tutorial, "NoTimeLimitCar");
                                break;
                            }
                        // Any other value does nothing.
                        default:
                            {
                                break;
                            }
                    }
                });
            }
        }
    }
}
