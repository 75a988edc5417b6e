/*
 * Provides a three-step guide control whose step images, tip templates and title visibility are
 * dependency properties a host can set, bind or style. It holds no logic beyond the property
 * wrappers. Unset images and tips read as null, and TitleTips starts Collapsed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ReiBoot.View.StateGuide
{
    /// <summary>
    /// ImageGuidePage.xaml 的交互逻辑
    /// </summary>
    public partial class ImageGuidePage : UserControl
    {
        public ImageGuidePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These wrappers only forward to GetValue and SetValue. XAML and bindings set the values
        /// without calling them, so no logic belongs in the setters.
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
        /// <summary>
        /// Each tip is a DataTemplate, letting the host supply any templated content for that
        /// step's hint.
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

        /// <summary>
        /// Defaults to Collapsed through the metadata registered below, hiding the title hint
        /// unless a host changes it.
        /// </summary>
        public Visibility TitleTips
        {
            get { return (Visibility)GetValue(TitleTipsProperty); }
            set { SetValue(TitleTipsProperty, value); }
        }

        /// <summary>
        /// Registered under the same names as the wrappers; renaming one without the other breaks
        /// XAML use by name.
        /// </summary>
        public static readonly DependencyProperty Step1ImageProperty =
                            DependencyProperty.Register("Step1Image", typeof(ImageSource), typeof(ImageGuidePage));

        public static readonly DependencyProperty Step2ImageProperty =
                            DependencyProperty.Register("Step2Image", typeof(ImageSource), typeof(ImageGuidePage));

        public static readonly DependencyProperty Step3ImageProperty =
                            DependencyProperty.Register("Step3Image", typeof(ImageSource), typeof(ImageGuidePage));

        public static readonly DependencyProperty Step1TipsProperty =
                            DependencyProperty.Register("Step1Tips", typeof(DataTemplate), typeof(ImageGuidePage));

        public static readonly DependencyProperty Step2TipsProperty =
                           DependencyProperty.Register("Step2Tips", typeof(DataTemplate), typeof(ImageGuidePage));

        public static readonly DependencyProperty Step3TipsProperty =
                           DependencyProperty.Register("Step3Tips", typeof(DataTemplate), typeof(ImageGuidePage));

        /// <summary>
        /// Unlike the image and tip properties, this one has a non-null default.
        /// </summary>
        public static readonly DependencyProperty TitleTipsProperty =
                            DependencyProperty.Register("TitleTips", typeof(Visibility), typeof(ImageGuidePage), new PropertyMetadata(Visibility.Collapsed));
    }
}
