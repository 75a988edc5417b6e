using System;
using System.Windows;
using System.Windows.Markup;
using ReiBoot.Helper;

namespace ReiBoot.Dialog
{
    /// <summary>
    /// The window the older dialogs of this folder are built on. When it is shown, and again
    /// whenever the program's language changes, it hands its content to ChangeLanguage; a dialog
    /// overrides that to name the part that follows the language.
    /// </summary>
    public class BaseDialog : Window
    {
        public BaseDialog()
        {
            Loaded += OnDialogLoaded;
            Closed += OnDialogClosed;
        }

        /// <summary>
        /// Sets the element's language (formatting, hyphenation) to the program's current one.
        /// </summary>
        protected virtual void ChangeLanguage(FrameworkElement control)
        {
            if (control == null)
            {
                return;
            }
            control.Language = XmlLanguage.GetLanguage(LanguageHelper.GetInstance().CurrentLanguage.LanguageCulture.IetfLanguageTag);
        }

        private void OnDialogLoaded(object sender, RoutedEventArgs e)
        {
            LanguageHelper.GetInstance().ChangeLanguageEvent += OnChangeLanguage;
            ChangeLanguage(Content as FrameworkElement);
        }

        private void OnDialogClosed(object sender, EventArgs e)
        {
            LanguageHelper.GetInstance().ChangeLanguageEvent -= OnChangeLanguage;
        }

        private void OnChangeLanguage(object sender, EventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() => ChangeLanguage(Content as FrameworkElement));
        }
    }
}
