// Stand-in for the maker's AppService library: what an application built on TSApplication provides.
using AppService.Component;
using TS.MvvmLight.Ioc;

namespace AppService
{
    public interface ITSApplication
    {
        /// <summary>
        /// The application's own configuration, or null for the one read from appSettings.
        /// </summary>
        AppConfig InitCustomConfig();

        void OnCheckFilesBeModified();

        void RegisterRequiredTypes(ISimpleIoc ioc);
    }
}
