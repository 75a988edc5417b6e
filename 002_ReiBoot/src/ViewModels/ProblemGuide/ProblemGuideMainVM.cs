using AppService.Component;
using AppService.VVM;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Models;
using System.Collections.ObjectModel;
using TS.UI.Presentations;

namespace ReiBoot.ViewModels.ProblemGuide
{
    /// <summary>
    /// The problem guide / more tools page: the functions of the configuration's "More" list. Each
    /// is entered the same way as a home page card.
    /// </summary>
    class ProblemGuideMainVM : ViewModelBase
    {
        private ObservableCollection<ProblemGuideData> _problemGuideDataObsCol = new ObservableCollection<ProblemGuideData>();

        public ObservableCollection<ProblemGuideData> ProblemGuideDataObsCol
        {
            get
            {
                return _problemGuideDataObsCol;
            }
            set
            {
                _problemGuideDataObsCol = value;
                RaisePropertyChanged("ProblemGuideDataObsCol");
            }
        }

        public RelayCommand EnterFunctionCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    ProblemGuideData data = p as ProblemGuideData;
                    if (data != null && data.FunData != null)
                    {
                        FunctionsHelper.EnterFunction(data.FunData.FunctionName);
                    }
                });
            }
        }

        public override void OnActivate()
        {
            UpdateProblemGuideData();
            Components.LanSer.LanguageChangedEvent += OnLanguageChanged;
        }

        public override void OnDeactivate()
        {
            Components.LanSer.LanguageChangedEvent -= OnLanguageChanged;
        }

        /// <summary>
        /// The titles are the function names as text keys, so the list is built again when the
        /// language changes.
        /// </summary>
        protected void UpdateProblemGuideData()
        {
            ProblemGuideDataObsCol.Clear();
            if (FunctionConfigMgr.Instance.MoreFunctions == null)
            {
                return;
            }
            foreach (FunctionData item in FunctionConfigMgr.Instance.MoreFunctions)
            {
                ProblemGuideDataObsCol.Add(new ProblemGuideData
                {
                    FunData = item,
                    Title = Components.LanSer.GetString(item.FunctionName.ToString())
                });
            }
        }

        protected void OnLanguageChanged(object sender, LanguageChangedEventArgs args)
        {
            UpdateProblemGuideData();
        }
    }
}
