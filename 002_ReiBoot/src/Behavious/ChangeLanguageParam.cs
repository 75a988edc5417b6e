/*
 * Localizes a TextBlock by formatting the behaviour's Text format string with values read by
 * reflection from the DataContext. Each ChangeLanguageParam in Params names one DataContext
 * property, and its position in Params is the placeholder index it fills. The text is rebuilt when
 * the behaviour attaches, whenever the language service raises LanguageChangedEvent, and whenever
 * the DataContext changes. Both subscriptions are removed on detach.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using AppService.Component;
using System.Windows.Interactivity;

#region// 多语言需要传递参数
namespace ReiBoot.Behavious
{
    /// <summary>
    /// Names one DataContext property whose current value fills the placeholder matching this
    /// entry's index in Params.
    /// </summary>
    public class ChangeLanguageParam : DependencyObject
    {
        public static readonly DependencyProperty ParamProperty = DependencyProperty.Register("ParamProperty", typeof(string), typeof(ChangeLanguageParam), new PropertyMetadata(null));
        public string Param
        {
            get { return (string)GetValue(ParamProperty); }
            set { SetValue(ParamProperty, value); }
        }
    }


}
#endregion


namespace ReiBoot.Behavious
{
    public class ChangeLanguageBehaviour : Behavior<TextBlock>
    {
        /// <summary>
        /// Kept so the handlers can reach the TextBlock; set in OnAttached.
        /// </summary>
        private TextBlock associatedTextBlock;

        //当前xaml所有ChangeLanguageParam参数
        public static readonly DependencyProperty ParamsProperty = DependencyProperty.Register("Params", typeof(ObservableCollection<DependencyObject>)
            , typeof(ChangeLanguageBehaviour), new PropertyMetadata(new ObservableCollection<DependencyObject>()));

        //key
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ChangeLanguageBehaviour), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Entries that are not ChangeLanguageParam still take up an index and format as empty.
        /// Without an assigned collection, every instance reads the same default collection from
        /// the property metadata.
        /// </summary>
        public ObservableCollection<DependencyObject> Params
        {
            get { return (ObservableCollection<DependencyObject>)GetValue(ChangeLanguageBehaviour.ParamsProperty); }
            set { SetValue(ChangeLanguageBehaviour.ParamsProperty, value); }
        }
        public string Text
        {
            get { return (string)GetValue(ChangeLanguageBehaviour.TextProperty); }
            set { SetValue(ChangeLanguageBehaviour.TextProperty, value); }
        }

        protected override void OnAttached()
        {
            // Subscribes before the first build so later language switches re-run the same
            // formatting.
            Components.LanSer.LanguageChangedEvent += LanSer_LanguageChangedEvent;
            associatedTextBlock = AssociatedObject;
            associatedTextBlock.DataContextChanged += AssociatedTextBlock_DataContextChanged;//解决依赖key带索引值问题
            // Builds the text at once; the handler ignores its arguments, so passing nulls is
            // enough.
            LanSer_LanguageChangedEvent(null, null);
            base.OnAttached();
        }

        private void AssociatedTextBlock_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            LanSer_LanguageChangedEvent(null, null);//datacontext改变去更新数据
        }

        private void LanSer_LanguageChangedEvent(object sender, LanguageChangedEventArgs e)
        {
            if (associatedTextBlock == null) return;
            // With no DataContext there is nothing to read, so the TextBlock keeps its current
            // text.
            if (associatedTextBlock.DataContext == null) return;
            //拼接参数
            string[] arr = new string[Params.Count];
            for (int i = 0; i < Params.Count; i++)
            {
                // A slot left unset stays null, and string.Format renders a null argument as an
                // empty string.
                ChangeLanguageParam ps = Params[i] as ChangeLanguageParam;
                if (ps != null)
                {
                    object viewModel = associatedTextBlock.DataContext;
                    // A property name that does not exist on the DataContext yields null through
                    // the null-conditional call rather than an exception.
                    object propertyValue = viewModel.GetType().GetProperty(ps.Param)?.GetValue(viewModel);
                    arr[i] = propertyValue == null ? null : propertyValue.ToString();
                }
            }
            // Example: Text "{0} of {1}" with Params naming Done and Total, and a DataContext with
            // Done = 3 and Total = 5, gives "3 of 5". A placeholder index at or above Params.Count
            // throws FormatException.
            associatedTextBlock.Text = string.Format(Text, arr);
        }


        protected override void OnDetaching()
        {
            // Removes both handlers so a detached behaviour no longer updates the TextBlock.
            Components.LanSer.LanguageChangedEvent -= LanSer_LanguageChangedEvent;
            associatedTextBlock.DataContextChanged -= AssociatedTextBlock_DataContextChanged;
            base.OnDetaching();
        }
    }
}
