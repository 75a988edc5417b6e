/*
 * RadioButton subclass that adds two image sources and a control template as dependency
 * properties. The class only stores these values. Anything shown from them comes from a style or
 * template that binds to them, so bindings re-evaluate when the values change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ReiBoot.Controls
{
    /// <summary>
    /// 解决切换语言时RadioButton不更新，因为按钮是Style，按钮上有Image所以做成自定义控件显示Image
    /// </summary>
    public class FixMainRadioButton : RadioButton
    {
        /// <summary>
        /// Image for the unchecked look; registered without metadata, so it is null until set and
        /// has no change callback.
        /// </summary>
        public static readonly DependencyProperty UnselectedImageUriProperty =
                            DependencyProperty.Register("UnselectedImageUri", typeof(ImageSource), typeof(FixMainRadioButton));

        public ImageSource UnselectedImageUri
        {
            get { return (ImageSource)GetValue(UnselectedImageUriProperty); }
            set { SetValue(UnselectedImageUriProperty, value); }
        }

        /// <summary>
        /// Image for the checked look; like the unchecked image, it defaults to null.
        /// </summary>
        public static readonly DependencyProperty SelectedImageUriProperty =
                            DependencyProperty.Register("SelectedImageUri", typeof(ImageSource), typeof(FixMainRadioButton));

        public ImageSource SelectedImageUri
        {
            get { return (ImageSource)GetValue(SelectedImageUriProperty); }
            set { SetValue(SelectedImageUriProperty, value); }
        }

        /// <summary>
        /// Template that a style can bind to; this class never reads it itself.
        /// </summary>
        public static readonly DependencyProperty FunctionTipsCTProperty =
                            DependencyProperty.Register("FunctionTipsCT", typeof(ControlTemplate), typeof(FixMainRadioButton));

        public ControlTemplate FunctionTipsCT
        {
            get { return (ControlTemplate)GetValue(FunctionTipsCTProperty); }
            set { SetValue(FunctionTipsCTProperty, value); }
        }
    }
}
