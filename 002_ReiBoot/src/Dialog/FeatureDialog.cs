/*
 * Builds a comparison table of free versus full edition features, with buy and register buttons
 * that report clicks to analytics before acting. Each FeatureData cell is an int code: 0 shows a
 * "none" mark, int.MinValue a selected mark, int.MaxValue the features template, and any other
 * value a text template. FeaturesTemplateSelector maps those codes to templates, while
 * FeaturesContentTemplateSelector picks the normal or customized layout from a bool. Which rows
 * and counts appear depends on SiteHelper flags and, on the CN site, on limitHelper's trial
 * counts.
 */
using AppService.Component;
using ReiBoot.Enum;
using ReiBoot.Helper;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TS.Common.Helper;
using TS.UI.Controls;
using TS.UI.Presentations;
using WPFAssets.Helpers;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// Plain data holder with no change notification, so values must be final before the list is
    /// bound.
    /// </summary>
    public class FeatureData
    {
        /// <summary>
        /// 版本功能项
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 免费版大于0表示可用，0:不可用，int.MinValue: 表示为选中状态
        /// </summary>
        public int FreeVersion { get; set; }
        /// <summary>
        /// 正式版大于0表示可用，0:不可用，int.MinValue: 表示为选中状态，int.MaxValue：文字
        /// </summary>
        public int OfficialVersion { get; set; }
        /// <summary>
        /// 已使用次数
        /// </summary>
        public int UsedVersion { get; set; }


    }

    /// <summary>
    /// Interaction logic for FeaturesDialog.xaml
    /// </summary>
    public partial class FeaturesDialog : TS.UI.Controls.ModernWindow
    {
        /// <summary>
        /// Rebuilt in ModernWindow_Loaded and bound to both grids there.
        /// </summary>
        List<FeatureData> datas = new List<FeatureData>();
        public FeaturesDialog()
        {
            InitializeComponent();
        }

        private void ModernWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var lanSer = Components.LanSer;

            // 权益
            datas = new List<FeatureData>()
            {
                new FeatureData(){Title = lanSer.GetString("1_Click_to_Enter_Recovery_Mode"),FreeVersion = int.MinValue , OfficialVersion = int.MaxValue ,UsedVersion = 0},
                new FeatureData(){Title = lanSer.GetString("One_key_Reset"),FreeVersion = 0,OfficialVersion = int.MaxValue,UsedVersion = 0},
                new FeatureData(){Title = lanSer.GetString("ios_ata_backuprestore"),FreeVersion = 0,OfficialVersion = int.MaxValue,UsedVersion = 0}
            };

            // mac修复放在了这里
            var macFeatureData = new FeatureData() { Title = lanSer.GetString("macOS_Upgrade_Downgrade"), FreeVersion = int.MinValue, OfficialVersion = int.MaxValue, UsedVersion = 0 };

            // Outside the CN site, exit recovery shows "none" for the free edition. On the CN site
            // the free column holds the edition's limit count and UsedVersion the remaining try
            // count from limitHelper.
            if (!SiteHelper.IsCNSite)
            {
                // 国外的免费版、正式版没有次数限制
                datas.Add(new FeatureData() { Title = lanSer.GetString("1_Click_to_Exit_Recovery_Mode"), FreeVersion = 0, OfficialVersion = int.MaxValue, UsedVersion = 0 });
            }
            else
            {
                // 国内的免费版、正式版有次数限制
                datas.Add(new FeatureData()
                {
                    Title = lanSer.GetString("1_Click_to_Exit_Recovery_Mode"), FreeVersion = limitHelper.Instance.TheVersionLimitCount(LimitFunction.ExitRecovery)
                    , OfficialVersion = int.MaxValue
                    , UsedVersion = limitHelper.Instance.SurplusTryCount(LimitFunction.ExitRecovery)
                });
            }
            // Row order is fixed: three base rows, exit recovery, these three, then the macOS row
            // last.
            datas.AddRange(new List<FeatureData>()
            {
                new FeatureData(){Title = lanSer.GetString("Fix_All_iOS_System_Problems"),FreeVersion = 0,OfficialVersion = int.MaxValue,UsedVersion = 0},
                new FeatureData(){Title = lanSer.GetString("Hard_Reset_iPhone_iPad_iPod_touch"),FreeVersion = 0,OfficialVersion = int.MaxValue,UsedVersion = 0},
                new FeatureData(){Title = lanSer.GetString("Downgradable_iOS_version"),FreeVersion = 0,OfficialVersion = int.MaxValue,UsedVersion = 0}
            });

            // mac功能在免费版上是否可用
            if(!SiteHelper.IsFreeMacRepair)
            {
                // When free Mac repair is not offered, the macOS free cell switches from the
                // selected mark to "none".
                macFeatureData.FreeVersion = 0;
            }
            datas.Add(macFeatureData);

            // Both grids are bound to the same list instance, so they show identical rows.
            this.dg_data.ItemsSource = datas;
            this.dg_dataCustomized.ItemsSource = datas;
            // 试用期
            try
            {
                // Only the CN site sets the seven-day money-back text; any exception here is
                // swallowed, so loading still completes.
                if (SiteHelper.IsCNSite)
                {
                    //7天无理由退款
                    this.tb_DaysMoneyBackCustomized.Text = Components.LanSer.GetString("7_Day_Money_Back_Guarantee");
                    this.tb_DaysMoneyBack.Text = Components.LanSer.GetString("7_Day_Money_Back_Guarantee");
                }
            }
            catch
            {
            }
        }

        private void Button_Click_Register(object sender, RoutedEventArgs e)
        {
            // 添加GA
            Dictionary<string, string> dicLabels = new Dictionary<string, string>();
            // Label0 carries the current function type and Label1 the clicked button, so register
            // and buy clicks can be told apart per function.
            dicLabels.Add("Label0", string.Format("{0}", ProductFunctionHelper.CurFunctionType));
            dicLabels.Add("Label1", "ClickRegister");
              GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.TryWindowClick, Labels = dicLabels });


            // The window closes before the account center is opened.
            this.Close();
            // 注册
             
                ComRegisterHelper.AccountCenter();
        }

        private void Button_Click_Buy(object sender, RoutedEventArgs e)
        {
            // GA 试用升级按钮交互,如果不在EmbeddPurchase内跳转，弹窗不关闭
            Dictionary<string, string> dicLabels = new Dictionary<string, string>();
            dicLabels.Add("Label0", string.Format("{0}", ProductFunctionHelper.CurFunctionType));
            dicLabels.Add("Label1", "ClickBuy");
              GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.TryWindowClick, Labels = dicLabels });


            // 升级
            if (!EmbeddedPurchaseHelper.IsNeedHideEmbeddedPurchase)
            {
                // When embedded purchase is hidden, the window stays open while the purchase page
                // opens.
                this.Close();
            }
            LinkHelper.JumpBuy();

            // GA
              GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Buy_Try, Label = string.Empty });

            GAAction enumAction;
            string strLabe = string.Empty;
            // Maps the current function to a GA action and label. For example, ResetDevice sends
            // Reset with "ResetiOS", and MainWindows sends Recovery with "HomeBuy". RepairSystem
            // and the upgrade or downgrade cases send an empty label.
            switch (ProductFunctionHelper.CurFunctionType)
            {
                case ProductFunction.RepairSystem:
                    enumAction = GAAction.Repair;
                    break;
                case ProductFunction.EnterExitRecovery:
                    enumAction = GAAction.Recovery;
                    strLabe = "ChildBuy";
                    break;
                case ProductFunction.ResetDevice:
                    enumAction = GAAction.Reset;
                    strLabe = "ResetiOS";
                    break;
                case ProductFunction.MacResetDevice:
                    enumAction = GAAction.Reset;
                    strLabe = "ResetMac";
                    break;
                case ProductFunction.MainWindows:
                    enumAction = GAAction.Recovery;
                    strLabe = "HomeBuy";
                    break;
                case ProductFunction.iOSUpgrade:
                case ProductFunction.iOSDowngrade:
                    enumAction = GAAction.downgrade;
                    break;
                case ProductFunction.RepairMac:
                case ProductFunction.MacUpgrade:
                case ProductFunction.MacDowngrade:
                    enumAction = GAAction.MacOS_Repair;
                    break;
                case ProductFunction.MoreTools:
                case ProductFunction.iOSToBetaVersion:
                    // MoreTools, iOSToBetaVersion and any unlisted function stop here, so only the
                    // click and Buy_Try events are sent for them.
                    return;
                default:
                    return;
            }
              GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = enumAction, Label = strLabe });
              GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.Reason_Buy, Label = string.Format("{0}", GAHelper.iOSProblemFlag)});
              // The final event records whether the current parameters are set for deep or
              // standard repair.
              GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.LimitRepair_Buy_Type, Label = ReiBoot.Manager.ParamesMgr.CurParames.IsDeepRepair ? "Deep" : "Standard" });
        }
    }

    /// <summary>
    /// 版本选择模板
    /// </summary>
    public class FeaturesTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            if (item != null)
            {
                // Templates are looked up in the resources of the ItemsControl that hosts the
                // cell.
                ItemsControl itemsControl = VisualTreeHelperEx.GetParentObject<ItemsControl>(container);
                // Only int cell values are handled here; any other value, or a container with no
                // ItemsControl ancestor, falls back to the base selector.
                if (itemsControl != null && item is int)
                {
                    int val = (int)item;
                    // no
                    if (val == 0)
                    {
                        return itemsControl.TryFindResource("noneTemplate") as DataTemplate;
                    }
                    // 可用 -
                    else if (val == int.MinValue)
                    {
                        return itemsControl.TryFindResource("selectedTemplate") as DataTemplate;
                    }
                    // 文字
                    else if (val == int.MaxValue)
                    {
                        return itemsControl.TryFindResource("featuresTemplate") as DataTemplate;
                    }
                    else
                    {
                        // Any other int, such as a CN-site limit count of 5, uses the text
                        // template.
                        return itemsControl.TryFindResource("TextTemplate") as DataTemplate;
                    }
                }
            }

            return base.SelectTemplate(item, container);
        }
    }
    
    /// <summary>
    /// 功能比较模板
    /// </summary>
    public class FeaturesContentTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            // Non-bool items get no template.
            if (!(item is bool))
            {
                return null;
            }
            FrameworkElement ele = container as FrameworkElement;
            string resourceDefine = "NormalVersionTemplate";

            if((bool)item)
            {
                // True selects the customized layout; false keeps the normal one.
                resourceDefine = "CustomizedVersionTemplate";
            }
            return ele.TryFindResource(resourceDefine) as System.Windows.DataTemplate;
        }
    }
}
