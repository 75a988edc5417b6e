/*
 * Button subclass whose only addition is a PathStyle dependency property of type Style, defaulting
 * to null, for its template to bind.
 */
using System.Windows;
using System.Windows.Controls;

namespace ReiBoot.Controls
{
    /// <summary>
    /// Icon使用Path绘制，根据按钮的状态来绘制Icon
    /// </summary>
    public class TitleButton : Button
    {
        public static readonly DependencyProperty PathStyleProperty =
                          DependencyProperty.Register("PathStyle", typeof(Style), typeof(TitleButton));

        public Style PathStyle
        {
            get { return (Style)GetValue(PathStyleProperty); }
            set { SetValue(PathStyleProperty, value); }
        }
    }
}
