/*
 * An exit-time discount window that lets the user either leave or go on to purchase. The right
 * button passes a Close_Exit message to GA and closes with DialogResult true when the window is
 * active. The left button branches on its CommandParameter: DisCount copies the stored discount
 * code to the clipboard before opening purchase, and NoDisCount opens purchase directly. On the CN
 * site, purchase goes to the PurchaseLog link when IsNeedHideEmbeddedPurchase is true; otherwise
 * this window closes and the built-in purchase dialog is shown. Exceptions from the left button
 * are only logged.
 */
using AppService.Core;
using ReiBoot.Controls;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Models;
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using TS.UI.Controls;
using AppService.Component;
using TSEmbeddedPurchase.Helpers;
using TS.Common.Helper;
using System.Windows.Controls.Primitives;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// NewDisCountDialog.xaml 的交互逻辑
    /// </summary>
    public partial class NewDisCountDialog : ModernWindow
    {
        public NewDisCountDialog()
        {
            InitializeComponent();
            if (Components.LanSer.CurrentInfo.Culture.Name.Equals("ar-AE", StringComparison.InvariantCultureIgnoreCase))
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
            }
        }

        private void BtnRight_Click(object sender, RoutedEventArgs e)
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.Close_Exit, Label = System.String.Empty });
            // DialogResult can only be set on a window shown as a dialog. The IsActive check keeps
            // a click on an inactive window from closing it, while the GA message above is sent
            // either way.
            if (this != null && this.IsActive)
            {
                DialogResult = true;
                this.Close();
            }
        }

        private void BtnLeft_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            try
            {
                // This BuySkip message goes out for every left-button click, before the parameter
                // is examined, even when the parameter matches neither case.
                Dictionary<string, string> Labels = new Dictionary<string, string>() { { "Label0", "CloseBuySkip" } };
                GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.BuySkip, Labels = Labels });
                switch (button?.CommandParameter.ToString())
                {
                    case "DisCount":

                        {
                            //复制打折码到剪贴板
                            GA.GetInstance().SendMessageToGA(new GAMessageEx { EnumAction = GAAction.Buy_Exit, Label = System.String.Empty });
                            var _info = GoodsInfoManager.Instance.DiscountInfo;
                            // Passing copy as true keeps the code on the clipboard after the
                            // program exits. If the clipboard is busy, up to 3 attempts are made,
                            // 200 ms apart.
                            System.Windows.Forms.Clipboard.SetDataObject(_info?.DisCountCode, true, 3, 200);
                            if (SiteHelper.IsCNSite)
                            {
                                if (EmbeddedPurchaseHelper.IsNeedHideEmbeddedPurchase)
                                {
                                    TSCommon.__nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(TSCommon.ProductLinkType.PurchaseLog, String.Empty);
                                }
                                else
                                {
                                    // This window closes first and then the purchase dialog is
                                    // shown. In the link branches this window stays open.
                                    Close();
                                    TSChinesePurchaseBaseHelper.ShowPurchaseDialog();
                                }
                            }
                            else
                            {
                                TSCommon.__nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(TSCommon.ProductLinkType.DiscountBuy, "DiscountBuy");
                            }
                        }
                        break;
                    case "NoDisCount":
                        {
                            if (SiteHelper.IsCNSite)
                            {
                                if (EmbeddedPurchaseHelper.IsNeedHideEmbeddedPurchase)
                                {
                                    TSCommon.__nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(TSCommon.ProductLinkType.PurchaseLog, String.Empty);
                                }
                                else
                                {
                                    Close();
                                    TSChinesePurchaseBaseHelper.ShowPurchaseDialog();
                                }
                            }
                            else
                            {
                                // Outside the CN site the two cases differ: NoDisCount opens
                                // PurchaseLog, while DisCount opens DiscountBuy.
                                TSCommon.__nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(TSCommon.ProductLinkType.PurchaseLog, string.Empty);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the clipboard, is logged with its message only
                // and is not rethrown.
                LogHelper.WriteLog("Collapsed " + ex.Message);
            }
        }


    }
}
