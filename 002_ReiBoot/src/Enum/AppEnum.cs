/*
 * Lists the values the app uses to identify its product pages and to drive the recovery page's
 * layout and images.
 */
namespace ReiBoot.Enum
{
    public enum ProductPage
    {
        MainWindowsPage = 0,
        SelectRepairModePage = 1,
        OtherPage = 2,
    }

    public enum EnterExitRecoveryPageType
    {
        NoConnect = 0,
        NormalConnect = 1,
        RecoveryConnect = 2,
        DFUConnect = 3,
        EnteringRecovery = 4,
        ExitingRecovery = 5,
    }
}
