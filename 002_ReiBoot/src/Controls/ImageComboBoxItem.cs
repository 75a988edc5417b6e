/*
 * ComboBoxItem subclass adding one FlagImage dependency property of type ImageSource, registered
 * without metadata so it defaults to null, for an item template to bind.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ReiBoot.Controls
{
    /// <summary>
    /// 解决多语言切换时为更新的问题
    /// </summary>
    public class ImageComboBoxItem : ComboBoxItem
    {
        public static readonly DependencyProperty FlagImageProperty =
                          DependencyProperty.Register("FlagImage", typeof(ImageSource), typeof(ImageComboBoxItem));

        public ImageSource FlagImage
        {
            get { return (ImageSource)GetValue(FlagImageProperty); }
            set { SetValue(FlagImageProperty, value); }
        }
    }
}
