/*
 * Holds three firmware lookup managers, built once by the static constructor, and hands out the
 * one matching the current product function. The default manager tries the release index, the
 * common firmware endpoint and the catalogue in turn, keeping the first non-empty answer. The beta
 * manager uses only the beta endpoint, and upgrade and downgrade share one manager over
 * MultipleFirmwareServiceImpl. Each manager keeps its own per-device cache, so data loaded in one
 * mode is not seen in another.
 */
using ReiBoot.Enum;
using ReiBoot.Interface;
using ReiBoot.Manager.Firmware;
using ReiBoot.Manager.FirmwareInfoMgr;
using System.Collections.Generic;

namespace ReiBoot.Manager.FirmwareInfoMgr
{
    /// <summary>
    /// 固件管理类
    /// </summary>
    public static class FirmwareInfoMgr
    {
        /// <summary>
        /// Runs on first use of the class, before CurFirmwareMgr can return anything.
        /// </summary>
        static FirmwareInfoMgr()
        {
            Init();
        }

        private static FirmwareInfoMgrImpl _betaInfoMgr;
        private static FirmwareInfoMgrImpl _firmwareInfoMgr;
        private static FirmwareInfoMgrImpl _iOSUpgradefirmwareInfoMgr;

        private static void Init()
        {
            #region init _firmwareInfoMgr
            List<IFirmwareService> firmwareServices = new List<IFirmwareService>();

            IpswMeFirmwareServiceImpl ipswMeFirmwareServiceImpl = new IpswMeFirmwareServiceImpl();
            TSFirmwareServiceImpl tsFirmwareServiceImpl = new TSFirmwareServiceImpl(false);
            OfficialFirmwareServiceImpl officialFirmwareServiceImpl = new OfficialFirmwareServiceImpl();

            // The order of this list is the order in which FirmwareInfoMgrImpl tries the sources.
            firmwareServices.Add(ipswMeFirmwareServiceImpl);
            firmwareServices.Add(tsFirmwareServiceImpl);
            firmwareServices.Add(officialFirmwareServiceImpl);

            _firmwareInfoMgr = new FirmwareInfoMgrImpl(firmwareServices);
            #endregion

            #region init _betaInfoMgr
            List<IFirmwareService> betaFirmwareServices = new List<IFirmwareService>();

            TSFirmwareServiceImpl tsBetaFirmwareServiceImpl = new TSFirmwareServiceImpl(true);

            betaFirmwareServices.Add(tsBetaFirmwareServiceImpl);
            _betaInfoMgr = new FirmwareInfoMgrImpl(betaFirmwareServices);
            #endregion

            #region init _iOSUpgradefirmwareInfoMgr
            List<IFirmwareService> upgradeFirmwareServices = new List<IFirmwareService>();

            MultipleFirmwareServiceImpl multipleFirmwareServiceImpl = new MultipleFirmwareServiceImpl();
           
            upgradeFirmwareServices.Add(multipleFirmwareServiceImpl);
            _iOSUpgradefirmwareInfoMgr = new FirmwareInfoMgrImpl(upgradeFirmwareServices);
            #endregion
        }

        public static IFirmwareInfoMgr CurFirmwareMgr
        {
            get
            {
                // Evaluated on every access, so a change of function type switches the manager on
                // the next read.
                switch (Helper.ProductFunctionHelper.CurFunctionType)
                {
                    case ProductFunction.iOSToBetaVersion:
                        return _betaInfoMgr;
                    case ProductFunction.iOSUpgrade:
                        return _iOSUpgradefirmwareInfoMgr;
                    // Downgrade gets the same instance as upgrade, so both modes share one cache.
                    case ProductFunction.iOSDowngrade:
                        return _iOSUpgradefirmwareInfoMgr;
                    default:
                        return _firmwareInfoMgr;
                }
            }
        }
    }
}
