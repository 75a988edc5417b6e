using TS.UI.Presentations;

namespace ReiBoot.ViewModels.ProblemGuide
{
    /// <summary>
    /// Guide for putting a device into recovery mode.
    /// </summary>
    class EnterRecoveryGuideVM : DeviceGuideVM
    {
        public RelayCommand WatchVideoCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    TSCommon.Tool.PlayRecoveryVideo();
                });
            }
        }
    }
}
