/*
 * Shows a modal prompt with Register, Remind and Upgrade buttons and returns which one was chosen.
 * The constructor picks the content template from the Release config value and hides Register when
 * the product is already registered. Show can set an alternative upgrade tip, positions the
 * window, attaches the commands to the buttons, adds the buttons to ButtonCollection and blocks
 * until the window closes. Register returns Yes, Remind returns Cancel and Upgrade returns No;
 * closing any other way leaves None.
 */
using ReiBoot.Dialog;
using ReiBoot.Helper;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Tenorshare.UI.Command;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// Interaction logic for NotifyRegisterDialog.xaml
    /// </summary>
    public partial class NotifyRegisterDialog : BaseDialog
    {
        /// <summary>
        /// Keeps its default, MessageBoxResult.None, unless one of the three commands runs.
        /// </summary>
        private MessageBoxResult messageBoxResult;

        /// <summary>
        /// Exposes the buttons as a bindable collection, which Show fills after wiring the
        /// commands.
        /// </summary>
        public static readonly DependencyProperty ButtonCollectionProperty =
            DependencyProperty.Register("ButtonCollection", typeof(ObservableCollection<Button>), typeof(NotifyRegisterDialog),
            new System.Windows.PropertyMetadata(new ObservableCollection<Button>()));

        public ObservableCollection<Button> ButtonCollection
        {
            get { return (ObservableCollection<Button>)GetValue(ButtonCollectionProperty) ; }
            set { this.SetValue(ButtonCollectionProperty, value); }
        }

        public MessageBoxResult MessageBoxResult
        {
            get
            {
                return this.messageBoxResult;
            }
        }

        /// <summary>
        /// Replaces the tip text; Show uses this for the anyDFUTip variant.
        /// </summary>
        public void SetUpgradeTip(string tip)
        {
            this.tb_upgradeTip.Text = tip;
        }

        /// <summary>
        /// A Release value of NET, Bing or Yahoo selects PART_TemplateNET; any other value selects
        /// PART_Template. FindResource throws when a key is missing, so the null checks only cover
        /// a resource of another type.
        /// </summary>
        public NotifyRegisterDialog()
        {
            InitializeComponent();

            if ((ConfigHelper.GetAppConfig("Release") == "NET")||(ConfigHelper.GetAppConfig("Release") == "Bing")
                ||(ConfigHelper.GetAppConfig("Release") == "Yahoo"))
            {
                DataTemplate templ = this.FindResource("PART_TemplateNET") as DataTemplate;
                if (templ != null)
                {
                    this.PART_Notify.ContentTemplate = templ;
                }
            }
            else
            {
                DataTemplate templ = this.FindResource("PART_Template") as DataTemplate;
                if (templ != null)
                {
                    this.PART_Notify.ContentTemplate = templ;
                }
            }


            // Hidden keeps the space the button takes in the layout, unlike Collapsed.
            if ((DllWrapper.Weblog.WeblogFactory.Instance().IsRegsitered()))
            {
                btn_Register.Visibility = Visibility.Hidden;
            }
            else
            {
                btn_Register.Visibility = Visibility.Visible;
            }
        }

        private void btn_Remind_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Opens the product link through TSCommon with an empty extra argument.
        /// </summary>
        private void btn_Upgrade_Click(object sender, RoutedEventArgs e)
        {
            TSCommon.TSCommonFactory.Instance().JumpLink(TSCommon.ProductLinkType.PROLINK_TFO, string.Empty);
        }

        /// <summary>
        /// Only closes the window; the result comes from RegisterCommand.
        /// </summary>
        private void btn_Register_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Centres on the owner when one is given and on the screen otherwise, and returns after
        /// the window closes.
        /// </summary>
        public static MessageBoxResult Show(Window owner, bool anyDFUTip = false)
        {
            NotifyRegisterDialog dialog = new NotifyRegisterDialog();
            if (anyDFUTip == true)
            {
                dialog.SetUpgradeTip(LanguageHelper.GetInstance().GetString("please_pro_edition_tip_with_any"));
            }

            if (owner != null)
            {
                dialog.Owner = owner;
            }
            if (dialog.Owner != null)
            {
                dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            }
            else
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // Each command getter creates a new RelayCommand, so every button gets its own
            // instance here.
            dialog.btn_Register.Command = dialog.RegisterCommand;
            dialog.btn_Remind.Command = dialog.RemindCommand;
            dialog.btn_Upgrade.Command = dialog.UpgradeCommand;

            dialog.ButtonCollection.Add(dialog.btn_Register);
            dialog.ButtonCollection.Add(dialog.btn_Remind);
            dialog.ButtonCollection.Add(dialog.btn_Upgrade);

            dialog.ShowDialog();
            return dialog.MessageBoxResult;
        }

        /// <summary>
        /// Walks up the visual tree from the element's parent and returns the nearest ancestor of
        /// type T, or null when the root is reached. The element itself is never returned.
        /// </summary>
        private static T Find<T>(DependencyObject element) where T : FrameworkElement
        {
            DependencyObject parent = VisualTreeHelper.GetParent(element);
            while (parent != null)
            {
                if (parent is T)
                    return (T)parent;

                parent = VisualTreeHelper.GetParent(parent);
            }

            return null;
        }

        /// <summary>
        /// Register maps to Yes, Remind to Cancel and Upgrade to No; each records its result and
        /// then closes the window.
        /// </summary>
        public RelayCommand RegisterCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    messageBoxResult = MessageBoxResult.Yes;
                    this.Close();
                });
            }
        }
        public RelayCommand RemindCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    messageBoxResult = MessageBoxResult.Cancel;
                    this.Close();
                });
            }
        }
        public RelayCommand UpgradeCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    messageBoxResult = MessageBoxResult.No;
                    this.Close();
                });
            }
        }

        /// <summary>
        /// Reuses the upgrade handler, which reads neither its sender nor its arguments.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            btn_Upgrade_Click(null, null);
        }

        /// <summary>
        /// Applies the language update to NotifyRegisterContent, whatever control is passed in.
        /// </summary>
        protected override void ChangeLanguage(FrameworkElement control)
        {
            base.ChangeLanguage(this.NotifyRegisterContent);
        }
    }
}
