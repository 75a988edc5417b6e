using TS.UI.Presentations;

namespace ReiBoot.ViewModels.ProblemGuide
{
    /// <summary>
    /// Guide for putting a device into DFU mode.
    /// </summary>
    class EnterDFUGuideVM : DeviceGuideVM
    {
        public RelayCommand WatchVideoCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    TSCommon.Tool.PlayDFUVideo();
                });
            }
        }
    }
}
