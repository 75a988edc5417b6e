using AppService.Component;
using System;
using System.Data;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using TSCommon;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : TS.UI.Controls.ModernWindow
    {
        ILanguageService _lanSer = AppService.Core.IoC.Get<ILanguageService>();
        public AboutDialog()
        {
            InitializeComponent();
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public override void OnApplyTemplate()
        {
            //获取当前的版本号
            Version v1 = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            this.runVersion.Text = string.Format("{0}.{1}.{2}", v1.Major, v1.Minor, v1.Build);

            // 不同语言版跳不同官网
            this.link_Home.Text = TSCommon.TSCommon.Instance().GetHomeAddressForAboutShow();

            string strSynopsis = Components.LanSer.GetString("Since_being_built_in_2007__0_has_been_focusing_on_");
            // The translated product name is passed for both format arguments of the localized
            // synopsis string.
            this.tb_synopsis.Text = string.Format(strSynopsis, Helper.MainAssemblyHelper.Instance.TranslateUpdateProductName, Helper.MainAssemblyHelper.Instance.TranslateUpdateProductName);

            this.tb_ProductName.Text = Helper.MainAssemblyHelper.Instance.TranslateUpdateProductName;
            this.tb_Copyright.Text = Components.LanSer.GetString("TSCN_Copyright");
            base.OnApplyTemplate();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            //跳转到官网主页
            TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.Official_Home);
        }
    }
}
