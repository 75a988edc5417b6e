/*
 * Backs the repair result view with three click handlers: two pass control to TSCommon's JumpLink
 * and to GuideHelper, and the contact link sends two GAMessageEx objects before running the shared
 * feedback command.
 */
using AppService.VVM;
using ReiBoot.Helper;
using ReiBoot.Manager;
using System.Collections.Generic;
using System.Windows;
using TSCommon;

namespace ReiBoot.View.FixiOS
{
    /// <summary>
    /// RepairResultView.xaml 的交互逻辑
    /// </summary>
    public partial class RepairResultView : BaseView
    {
        public RepairResultView()
        {
            InitializeComponent();
        }

        private void Button_Click_Ultdata(object sender, RoutedEventArgs e)
        {
            TSCommon.TSCommon.Instance().JumpLink(ProductLinkType.Buy, "UltData");
        }

        private void Button_Click_iCarefone(object sender, RoutedEventArgs e)
        {
            GuideHelper.GuideiCarefone();
        }

        private void Hyperlink_Click_ContactUs(object sender, RoutedEventArgs e)
        {
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.R_RepairFailedContactsUS003, Label = string.Empty });
            // A fresh dictionary is built on every click, so the two Add calls for Label1 and
            // Label2 never meet an existing key.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // True maps to "DeepRe" and false to "StandRe"; the flag is read at click time, so it
            // reflects whatever repair parameters ParamesMgr holds at that moment.
            string repairMethod = ParamesMgr.CurParames.IsDeepRepair ? "DeepRe" : "StandRe";
            dic.Add("Label1", repairMethod);
            dic.Add("Label2", "ContactUs");
            GA.GetInstance().SendMessageToGA(new GAMessageEx() { EnumAction = GAAction.RailureRepair, Labels = dic });
            MenuCommands.MenuFeedbackCommand.Execute(null);
        }
    }
}
