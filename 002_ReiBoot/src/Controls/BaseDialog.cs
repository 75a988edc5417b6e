using System.Windows;

namespace ReiBoot.Controls
{
    /// <summary>
    /// The window the older dialogs under Dialogs/ are built on. Their XAML wires the close
    /// buttons to Close_Click.
    /// </summary>
    public class BaseDialog : Window
    {
        protected void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
