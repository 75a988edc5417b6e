// Stand-in for the maker's AppService library: the base of the program's view models.
using TS.MvvmLight;
using TS.UI.Controls;

namespace AppService.VVM
{
    /// <summary>
    /// NavigationHelper makes one view model per page type and calls OnActivate when its page is
    /// shown, OnDeactivate when another page replaces it, OnClosing when the main window closes on
    /// it. View is the page or window showing the view model, set after OnActivate.
    /// </summary>
    public class ViewModelBase : BindBase
    {
        public IView View { get; internal set; }

        public virtual void OnActivate()
        {
        }

        public virtual void OnDeactivate()
        {
        }

        /// <summary>
        /// Set isCancel to keep the window open.
        /// </summary>
        public virtual void OnClosing(ref bool isCancel)
        {
        }

        protected bool SetProperty<T>(ref T field, T value, string propertyName)
        {
            return Set(ref field, value, propertyName);
        }
    }
}
