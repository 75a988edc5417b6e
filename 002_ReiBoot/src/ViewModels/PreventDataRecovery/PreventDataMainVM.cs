using AppService.VVM;
using ReiBoot.Manager;
using TS.UI.Presentations;

namespace ReiBoot.ViewModels.PreventDataRecovery
{
    /// <summary>
    /// The prevent data recovery start page. The job itself is the repair pipeline under the
    /// PreventDataRecovery function, which the page sets when it loads; starting opens its connect
    /// page, and the erase confirmation comes before the repair starts.
    /// </summary>
    class PreventDataMainVM : ViewModelBase
    {
        public RelayCommand StartCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    // The repair erases the data (deep repair), as Error1110 does.
                    ParamesMgr.CurParames.IsDeepRepair = true;
                    NavigationHelper.GoToPage("/ReiBoot;component/View/FixiOS/ConnectDeviceView.xaml");
                });
            }
        }
    }
}
