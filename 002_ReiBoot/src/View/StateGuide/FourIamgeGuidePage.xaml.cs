/*
 * Provides a four-step guide control. Four step images, four tip templates and a title visibility
 * flag are registered as dependency properties, so a host can set, bind or style them. Each CLR
 * property only wraps GetValue and SetValue on its static field, and the control has no other
 * logic. Images and tips register without metadata, so unset ones read as null; TitleTips starts
 * as Collapsed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ReiBoot.View.StateGuide
{
    /// <summary>
    /// FourIamgeGuidePage.xaml 的交互逻辑
    /// </summary>
    public partial class FourIamgeGuidePage : UserControl
    {
        public FourIamgeGuidePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WPF sets dependency properties from XAML and bindings through SetValue directly,
        /// skipping these wrappers, so any code added to a setter here would not run in those
        /// cases.
        /// </summary>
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
        public ImageSource Step3Image
        {
            get { return (ImageSource)GetValue(Step3ImageProperty); }
            set { SetValue(Step3ImageProperty, value); }
        }
        public ImageSource Step4Image
        {
            get { return (ImageSource)GetValue(Step4ImageProperty); }
            set { SetValue(Step4ImageProperty, value); }
        }
        /// <summary>
        /// Tips are DataTemplate values rather than strings, so each step's hint can be any
        /// templated content supplied by the host.
        /// </summary>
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
        public DataTemplate Step3Tips
        {
            get { return (DataTemplate)GetValue(Step3TipsProperty); }
            set { SetValue(Step3TipsProperty, value); }
        }
        public DataTemplate Step4Tips
        {
            get { return (DataTemplate)GetValue(Step4TipsProperty); }
            set { SetValue(Step4TipsProperty, value); }
        }

        /// <summary>
        /// Controls whether the title hint is shown; without a value from the host it stays
        /// Collapsed per its metadata.
        /// </summary>
        public Visibility TitleTips
        {
            get { return (Visibility)GetValue(TitleTipsProperty); }
            set { SetValue(TitleTipsProperty, value); }
        }

        /// <summary>
        /// The name passed to Register must equal the wrapper property's name, or XAML setting and
        /// binding by that name will not find it.
        /// </summary>
        public static readonly DependencyProperty Step1ImageProperty =
                            DependencyProperty.Register("Step1Image", typeof(ImageSource), typeof(FourIamgeGuidePage));

        public static readonly DependencyProperty Step2ImageProperty =
                            DependencyProperty.Register("Step2Image", typeof(ImageSource), typeof(FourIamgeGuidePage));

        public static readonly DependencyProperty Step3ImageProperty =
                            DependencyProperty.Register("Step3Image", typeof(ImageSource), typeof(FourIamgeGuidePage));

        public static readonly DependencyProperty Step4ImageProperty =
                            DependencyProperty.Register("Step4Image", typeof(ImageSource), typeof(FourIamgeGuidePage));

        public static readonly DependencyProperty Step1TipsProperty =
                            DependencyProperty.Register("Step1Tips", typeof(DataTemplate), typeof(FourIamgeGuidePage));

        public static readonly DependencyProperty Step2TipsProperty =
                           DependencyProperty.Register("Step2Tips", typeof(DataTemplate), typeof(FourIamgeGuidePage));

        public static readonly DependencyProperty Step3TipsProperty =
                           DependencyProperty.Register("Step3Tips", typeof(DataTemplate), typeof(FourIamgeGuidePage));

        public static readonly DependencyProperty Step4TipsProperty =
                          DependencyProperty.Register("Step4Tips", typeof(DataTemplate), typeof(FourIamgeGuidePage));

        /// <summary>
        /// Only this property carries metadata. Its Collapsed default means a host that never sets
        /// TitleTips sees no title hint.
        /// </summary>
        public static readonly DependencyProperty TitleTipsProperty =
                            DependencyProperty.Register("TitleTips", typeof(Visibility), typeof(FourIamgeGuidePage), new PropertyMetadata(Visibility.Collapsed));


    }
}
