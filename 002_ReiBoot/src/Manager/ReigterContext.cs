using System;
using CommonRegister.Core.Outside;
using CommonRegister.Helpers;
using ReiBoot.Helper;
using TSEmbeddedPurchase.Services;
using static CommonRegister.Helpers.NewRegisterBuyHelper;

namespace ReiBoot.Manager
{
    /// <summary>
    /// Implements IRegisters with phone registration turned off (false, an empty number, no-op
    /// setters) and email registration always reported as absent. Email and code pairs go to
    /// NewRegisterBuyHelper to be shown or registered.
    /// </summary>
    public class ReigterContext : IRegisters
    {
        public bool IsRegister => false;

        public bool IsEmailRegister => false;

        public string GetRegisterPhone()
        {
            return string.Empty;
        }

        public bool IPhoneRegister(string phone)
        {
            return false;
        }

        public void SetPhoneOnRegisterWin(string phone)
        {
        }



        public void SetEmailAndCodeOnRegisterWin(string email, string code)
        {
            // ShowRegister comes from the static import of NewRegisterBuyHelper.
            ShowRegister(email, code);
        }

        public bool IEmailAndCodeRegister(string email, string code)
        {
            bool res = false;
            try
            {
                // After a successful registration in subprogram mode the new state is pushed to
                // the toolkit; an exception is logged and the result stays false.
                res = NewRegisterBuyHelper.AotoRegisterAccountSystem(email, code);
                if (res && SiteHelper.IsToolKitSubprogram)
                {
                    RegisterStateMgr.Instance.SyncRegisterInfoToToolkit();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("IEmailAndCodeRegister: ", ex);
            }
            return res;
        }
    }
}
