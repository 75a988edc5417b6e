/*
 * Provides a two-step guide control that drives its own IntoDfuWithRecovery view model and reports
 * its progress to the visual tree. The constructor makes the view model the DataContext. It then
 * turns the view model's DFUNavigateStartedEvent and DFUNavigateFinishedEvent into the bubbling
 * routed events Start and Finished, so ancestors can react without touching the view model. Step
 * images and tip templates are dependency properties the host supplies.
 */
namespace ReiBoot.View.StateGuide
{
    using AppService.Core;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// ManuallyGuidePage.xaml 的交互逻辑
    /// </summary>
    public partial class ManuallyGuidePage : UserControl
    {
        /// <summary>
        /// Each instance creates its view model at construction, so each page gets a separate view
        /// model object.
        /// </summary>
        private ViewModels.DFU.IntoDfuWithRecovery _vm = new ViewModels.DFU.IntoDfuWithRecovery();

        public ManuallyGuidePage()
        {
            this.InitializeComponent();
            // Assigned after InitializeComponent, it overrides any DataContext inherited from the
            // host, so bindings inside this control resolve against the view model.
            this.DataContext = _vm;
            // Start is raised directly on whatever thread raises the view model event, unlike
            // Finished below.
            _vm.DFUNavigateStartedEvent += (p, q) =>
            {
                RoutedEventArgs arg = new RoutedEventArgs();
                arg.RoutedEvent = StartEvent;
                this.RaiseEvent(arg);
            };
            _vm.DFUNavigateFinishedEvent += (p, q) =>
            {
                RoutedEventArgs arg = new RoutedEventArgs();
                arg.RoutedEvent = FinishedEvent;
                // Finished is marshalled through Execute.OnUIThread, so the view model may raise
                // its finished event from a background thread.
                Execute.OnUIThread(() => { this.RaiseEvent(arg); });
            };
        }

        public ImageSource Step1Image
        {
            get { return (ImageSource)GetValue(Step1ImageProperty); }
            set { SetValue(Step1ImageProperty, value); }
        }
        public ImageSource Step2Image
        {
            get { return (ImageSource)GetValue(Step2ImageProperty); }
            set { SetValue(Step2ImageProperty, value); }
        }
        public DataTemplate Step1Tips
        {
            get { return (DataTemplate)GetValue(Step1TipsProperty); }
            set { SetValue(Step1TipsProperty, value); }
        }
        public DataTemplate Step2Tips
        {
            get { return (DataTemplate)GetValue(Step2TipsProperty); }
            set { SetValue(Step2TipsProperty, value); }
        }
        /// <summary>
        /// Step3Tips has no matching image property, and this control, unlike its siblings, has no
        /// TitleTips.
        /// </summary>
        public DataTemplate Step3Tips
        {
            get { return (DataTemplate)GetValue(Step3TipsProperty); }
            set { SetValue(Step3TipsProperty, value); }
        }

        #region 引导教程完成事件
        /// <summary>
        /// The accessors attach handlers to the routed event. Handlers added here and ones declared
        /// on ancestors for FinishedEvent both run as it bubbles.
        /// </summary>
        public event RoutedEventHandler Finished
        {
            add { this.AddHandler(FinishedEvent, value); }
            remove { this.RemoveHandler(FinishedEvent, value); }
        }

        #endregion

        #region 引导教程进入事件
        public event RoutedEventHandler Start
        {
            add { this.AddHandler(StartEvent, value); }
            remove { this.RemoveHandler(StartEvent, value); }
        }
        #endregion


        #region import property

        public static readonly DependencyProperty Step1ImageProperty =
                            DependencyProperty.Register("Step1Image", typeof(ImageSource), typeof(ManuallyGuidePage));

        public static readonly DependencyProperty Step2ImageProperty =
                            DependencyProperty.Register("Step2Image", typeof(ImageSource), typeof(ManuallyGuidePage));

        public static readonly DependencyProperty Step1TipsProperty =
                            DependencyProperty.Register("Step1Tips", typeof(DataTemplate), typeof(ManuallyGuidePage));

        public static readonly DependencyProperty Step2TipsProperty =
                           DependencyProperty.Register("Step2Tips", typeof(DataTemplate), typeof(ManuallyGuidePage));

        public static readonly DependencyProperty Step3TipsProperty =
                           DependencyProperty.Register("Step3Tips", typeof(DataTemplate), typeof(ManuallyGuidePage));
        #endregion

        #region Routed Event

        public static readonly RoutedEvent StartEvent =
                                EventManager.RegisterRoutedEvent("Start", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ManuallyGuidePage));

        public static readonly RoutedEvent FinishedEvent =
                                EventManager.RegisterRoutedEvent("Finished", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ManuallyGuidePage));

        #endregion
    }
}
