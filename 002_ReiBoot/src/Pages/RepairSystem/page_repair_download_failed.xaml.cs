/*
 * Handles the page shown after a firmware download fails. Its retry button either warns that the
 * network is down, or moves the enclosing repair container back to the download page, runs the
 * view model's download command again and sends an analytics event. The container is looked up
 * when the page loads.
 */
using ReiBoot.Dialog;
using ReiBoot.Helper;
using ReiBoot.ViewModel;
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
namespace ReiBoot.Pages.RepairSystem {
	public partial class page_repair_download_failed:UserControl {
		/// <summary>
		/// Stays null until UserControl_Loaded runs, so retrying depends on the page having loaded.
		/// </summary>
		private page_repair_modules_main parentControl = null;
		public page_repair_download_failed() {
			this.InitializeComponent();
		}
		private void Button_tryAgain_Click(object sender, RoutedEventArgs e) {
			// With no network, the page stays where it is and the failure message appears in a
			// network dialog.
			if(!ReiBoot.Helper.Network.NetworkStatus.IsAvailable) {
				ReiBoot.Dialog.MessageDialog.Show(Application.Current.MainWindow, ReiBoot.Dialog.MessageDialogType.NetworkBrokenDialog, ReiBoot.Helper.LanguageHelper.GetInstance().GetString("page_repair_download_downloading_FirmwareFailed"));
			}
			else {
				// Returns to the download page, passing this page as the one being left, before
				// the download restarts.
				this.parentControl.NavigateForward("/Pages/RepairSystem/page_repair_download.xaml", "/Pages/RepairSystem/page_repair_download_failed.xaml");
				ViewModelLocator.GetInstance().RepairSystem.DownloadFirmwareCommand.Execute(null);
				GA.GetInstance().SendMessageToGA(new GAMessage {
					Action = GAAction.R_DownloadFirmware002, 
					IsTrial = DllWrapper.Weblog.__nabaa111dbbab812e2ffa3ab7.Instance().IsRegsitered(), 
					Message = ""
				});
			}
		}
		private void UserControl_Loaded(object sender, RoutedEventArgs e) {
			// Finds the ancestor named "repair_main" in the visual tree.
			this.parentControl = ReiBoot.Helper.VisualTreeHelper.GetParentObject<page_repair_modules_main>(this, "repair_main");
		}
	}
}
