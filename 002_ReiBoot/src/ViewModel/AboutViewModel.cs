/*
 * Supplies the about screen with the local version and build date read from app settings through
 * IDataService, and a command that opens the home page. The build date is re-read and reformatted
 * each time the service raises LanguageChangedEvent, so the shown short date follows the culture
 * current at that moment.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ReiBoot.Services;
using System.Security.Policy;
using System.Diagnostics;
using ReiBoot.Helper;

namespace ReiBoot.ViewModel
{
    public class AboutViewModel : ViewModelBase
    {
        private readonly IDataService _dataService;

        public AboutViewModel(IDataService dataService)
        {
            _dataService = dataService;
            ReleaseVersion = dataService.ReadAppSettingsConfig("LocalVersion");
            // Convert.ToDateTime returns DateTime.MinValue for a null string and throws
            // FormatException for text it cannot parse, which would make construction fail.
            DateTime t = Convert.ToDateTime(_dataService.ReadAppSettingsConfig("BuildDate"));
            BuildDate=t.ToShortDateString();
           
            dataService.LanguageChangedEvent += dataService_LanguageChangedEvent;
        }

        void dataService_LanguageChangedEvent(string language)
        {
            DateTime t = Convert.ToDateTime(_dataService.ReadAppSettingsConfig("BuildDate"));
            BuildDate=t.ToShortDateString();
        }

        private  String releaseVersion;

        public String ReleaseVersion
        {
            get { return releaseVersion; } 
            set { releaseVersion = value; RaisePropertyChanged("ReleaseVersion");} 
        } 
        
        private  String buildDate;

        public String BuildDate
        {
            get { return buildDate; }
            set
            {

                buildDate = value;
                RaisePropertyChanged("BuildDate");
            } 
        } 	

        public Url HomeUrl
        {
            get
            {
                 return new Url("http://www.peldabex.com/products/reiboot.html");
            }
        }

        /// <summary>
        /// Builds a new RelayCommand on each read; running it hands the home page address to
        /// Process.Start, which opens it with the system's default handler.
        /// </summary>
        public RelayCommand OpenUrl
        {
            get
            {
                return new RelayCommand(()=>
                {
                  Process.Start(HomeUrl.Value);
                });
            }
        }

        
    }
}
