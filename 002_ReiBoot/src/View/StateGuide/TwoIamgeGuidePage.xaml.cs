/*
 * Provides a two-step guide control with step images, tip templates and title visibility as
 * dependency properties. It holds no logic beyond the wrappers; unset images and tips read null,
 * and TitleTips starts Collapsed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ReiBoot.View.StateGuide
{
    /// <summary>
    /// TwoIamgeGuidePage.xaml 的交互逻辑
    /// </summary>
    public partial class TwoIamgeGuidePage : UserControl
    {
        public TwoIamgeGuidePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The wrappers only forward to GetValue and SetValue. XAML and bindings bypass them, so
        /// logic placed in a setter would be skipped.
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
        /// <summary>
        /// Tip values are DataTemplates, so the host supplies templated content for each step's
        /// hint.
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

        public Visibility TitleTips
        {
            get { return (Visibility)GetValue(TitleTipsProperty); }
            set { SetValue(TitleTipsProperty, value); }
        }

        /// <summary>
        /// Each Register name matches its wrapper; changing one without the other breaks setting
        /// the property by name in XAML.
        /// </summary>
        public static readonly DependencyProperty Step1ImageProperty =
                            DependencyProperty.Register("Step1Image", typeof(ImageSource), typeof(TwoIamgeGuidePage));

        public static readonly DependencyProperty Step2ImageProperty =
                            DependencyProperty.Register("Step2Image", typeof(ImageSource), typeof(TwoIamgeGuidePage));

        public static readonly DependencyProperty Step1TipsProperty =
                            DependencyProperty.Register("Step1Tips", typeof(DataTemplate), typeof(TwoIamgeGuidePage));

        public static readonly DependencyProperty Step2TipsProperty =
                           DependencyProperty.Register("Step2Tips", typeof(DataTemplate), typeof(TwoIamgeGuidePage));

        /// <summary>
        /// The Collapsed default hides the title hint until a host sets it.
        /// </summary>
        public static readonly DependencyProperty TitleTipsProperty =
                            DependencyProperty.Register("TitleTips", typeof(Visibility), typeof(TwoIamgeGuidePage), new PropertyMetadata(Visibility.Collapsed));
    }
}
