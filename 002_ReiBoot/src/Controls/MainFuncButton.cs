/*
 * Button subclass adding two image sources and a description string as dependency properties. The
 * class only stores them; how they appear is left to the style or template that binds to them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ReiBoot.Controls
{
    /// <summary>
    /// 解决切换语言时Button不更新，因为按钮是Style，按钮上有Image所以做成自定义控件显示Image
    /// </summary>
    public class MainFuncButton : Button
    {
        /// <summary>
        /// Main image; null until set, with no change callback.
        /// </summary>
        public static readonly DependencyProperty ImageUriProperty =
                            DependencyProperty.Register("ImageUri", typeof(ImageSource), typeof(MainFuncButton));

        public ImageSource ImageUri
        {
            get { return (ImageSource)GetValue(ImageUriProperty); }
            set { SetValue(ImageUriProperty, value); }
        }

        /// <summary>
        /// Second image, also defaulting to null.
        /// </summary>
        public static readonly DependencyProperty FlagImageUriProperty =
                            DependencyProperty.Register("FlagImageUri", typeof(ImageSource), typeof(MainFuncButton));

        public ImageSource FlagImageUri
        {
            get { return (ImageSource)GetValue(FlagImageUriProperty); }
            set { SetValue(FlagImageUriProperty, value); }
        }

        /// <summary>
        /// Text for a template to show; a binding to it updates when the value is replaced.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty =
                            DependencyProperty.Register("Description", typeof(string), typeof(MainFuncButton));

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }
    }
}
