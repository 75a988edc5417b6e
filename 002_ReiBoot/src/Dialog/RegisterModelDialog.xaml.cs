/*
 * Shows a dialog whose content template is chosen by resource key. Its buttons open a purchase or
 * contact link and then close, and the content's reading direction is set from the current
 * language.
 */
using System.Windows;
using System.Windows.Controls;
using ReiBoot.Helper;
using ReiBoot.Manager;
using TS.Common;
using TSCommon;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// RegisterModelDialog.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterModelDialog : BaseDialog
    {
        public RegisterModelDialog(string template)
        {
            InitializeComponent();
            // TryFindResource returns null for an unknown key, and the as cast gives null for a
            // resource that is not a DataTemplate.
            ContentTemplate = TryFindResource(template) as DataTemplate;
        }

        private void BuyNowButton_Click(object sender, RoutedEventArgs e)
        {
            TSCommon.ProductLinkManager.Instance().JumpLink(ProductLinkType.UpgradeASAP, string.Empty);
            this.Close();
        }

        private void ContactUsButton_Click(object sender, RoutedEventArgs e)
        {
            TSCommon.ProductLinkManager.Instance().JumpLink(ProductLinkType.ContactUs, string.Empty);
            this.Close();
        }

        private void BaseDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Only ar-AE lays out right to left; every other language is set back to left to
            // right.
            if (LanguageHelper.GetInstance().CurrentLanguageName == "ar-AE")
            {
                this.PART_Content.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                this.PART_Content.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }
        }
    }
}
