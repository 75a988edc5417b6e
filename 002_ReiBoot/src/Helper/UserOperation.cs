/*
 * Maps user actions to fixed, non-contiguous numeric codes, so declaration order carries no
 * meaning.
 */
namespace ReiBoot.Helper
{
    enum UserOperation
    {
        Buy = 10017,
        Startup = 10201,//app启动
        Exit = 10202,//app退出
        EnterRecoveryMode = 10903,//进入恢复模式
        ExitRecoveryMode = 10904,//退出恢复模式
        FaceBook = 10018,
        Share = 10019
    }
}
