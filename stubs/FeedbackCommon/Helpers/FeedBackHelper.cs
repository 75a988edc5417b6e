// Stand-in for the maker's FeedbackCommon library: opens the feedback window.
using System.Globalization;
using System.Windows;
using FeedbackCommon.Views;

namespace FeedbackCommon.Helpers
{
    public static class FeedBackHelper
    {
        /// <summary>
        /// Shows the feedback window (modal) over the owner; the info text is added to the mail.
        /// </summary>
        public static void ShowFeedBackWin(CultureInfo culture, string info, Window owner)
        {
            FeedbackWindow window = new FeedbackWindow(culture, info);
            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            window.ShowDialog();
        }
    }
}
