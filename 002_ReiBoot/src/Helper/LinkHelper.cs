/*
 * Opens the purchase flow for the user and records the click. The site and embedded-purchase
 * settings choose between the in-app dialog and the web page. After that, first-click GA events
 * are sent and the stored click data is updated.
 */
using System;

using TS.Common.Helper;
using TSEmbeddedPurchase.Helpers;

namespace ReiBoot.Helper
{
    public class LinkHelper
    {
        public static void JumpBuy()
        {
            // Only CN sites can use the in-app purchase dialog. Every other site always opens the
            // web purchase page.
            if (SiteHelper.IsCNSite)
            {
                if(EmbeddedPurchaseHelper.IsNeedHideEmbeddedPurchase)
                {
                    TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.PurchasePage,string.Empty);
                }
                else
                {
                TSChinesePurchaseBaseHelper.ShowPurchaseDialog();
                }
            }
            else
            {
                TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.PurchasePage, string.Empty);
            }

            DiscountHelper.Instance.RecordBuy();

            // This is checked before UpdateGoBuyLinkDateTimeAndCount writes LastGoBuy, so the two
            // events below are sent only for the first recorded click.
            if(!GARecordHelper.Instance.IsClickedBuy())
            {
                // Whole days since first run. For example, 3 days 5 hours gives the label "3".
                TimeSpan ts = DateTime.Now - GARecordHelper.Instance.FirstRunDateTime();

                //installDay
                GA.GetInstance().SendMessageToGA(new GAMessageEx()
                {
                    EnumAction = GAAction.Install_to_Buy,
                    Label = String.Format("{0}", ts.Days)
                });

                GA.GetInstance().SendMessageToGA(new GAMessageEx()
                {
                    EnumAction = GAAction.Start_to_Buy,
                    Label = String.Format("{0}", GAHelper.LaunchTimes())
                });
            }

            GARecordHelper.Instance.UpdateGoBuyLinkDateTimeAndCount();
        }
    }
}
