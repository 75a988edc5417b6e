/*
 * Notice window that, once loaded, inserts the product title into two localized tip strings and
 * shows the home address. Its hyperlink opens the official home page, and its OK button closes it.
 */
using AppService.Component;
using ReiBoot.Helper;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// Interaction logic for CrackeDialog.xaml
    /// </summary>
    public partial class CrackeDialog : TS.UI.Controls.ModernWindow
    {
        ILanguageService _lanSer = AppService.Core.IoC.Get<ILanguageService>();

        public CrackeDialog()
        {
            InitializeComponent();
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //根据运行的系统语言，在窗体生成时，给标题的产品名赋值
            string strCrackTitle = Components.LanSer.GetString("crack_title_tip");
            // Each tip is a localized format string whose first argument is the product title from
            // MainAssemblyHelper.
            this.txt_tip1.Text = string.Format(strCrackTitle,ReiBoot.Helper.MainAssemblyHelper.Instance.Title);
            string strUpCrackTitle = Components.LanSer.GetString("crack_title_pro");
            this.txt_tip2.Text = string.Format(strUpCrackTitle, ReiBoot.Helper.MainAssemblyHelper.Instance.Title);

            // 官网主页
            this.runHome.Text = TSCommon.TSCommon.Instance().GetHomeAddressForAboutShow();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            //跳转到官网主页
            TSCommon.TSCommon.Instance().JumpLink(TSCommon.ProductLinkType.Official_Home);
        }

        //点击按钮，退出窗口
        private void Button_Click_OK(object sender, RoutedEventArgs e)
        {
            // Closing is the only action here; no DialogResult is set.
            Close();
        }
    }
}
