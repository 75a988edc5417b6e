using ReiBoot.Enum;
using ReiBoot.ViewModels;

namespace ReiBoot.Helper
{
    public static class ProductFunctionHelper
    {
        public static ProductFunction CurFunctionType
        {
            get { return AppVM.Instance.CurFunctionType; }
            set { AppVM.Instance.CurFunctionType = value; }
        }

        /// <summary>
        /// True only for the Mac functions. The value lives in AppVM, so it follows whatever
        /// set CurFunctionType last.
        /// </summary>
        public static bool IsMacFunction
        {
            get
            {
                var result = false;
                switch (CurFunctionType)
                {
                    case ProductFunction.RepairMac:
                    case ProductFunction.DowngradeMac:
                    case ProductFunction.MacUpgrade:
                    case ProductFunction.U2LockMac:
                    case ProductFunction.MacResetDevice:
                        result = true;
                        break;
                }
                return result;
            }
        }
    }
}
