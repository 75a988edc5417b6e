/*
 * View model for a message dialog: it exposes ResourceKey with change notification and turns each
 * UserCommand execution into a UserEvent call, with the command parameter as sender and empty
 * EventArgs.
 */
using AppService.VVM;
using System;
using TS.UI.Presentations;

namespace ReiBoot.ViewModels.DialogVM
{
    internal class CustomMessageDlgVM : ViewModelBase, IDisposable
    {
        private string _resourceKey = string.Empty;
        public string ResourceKey
        {
            get { return _resourceKey; }
            set
            {
                _resourceKey = value;
                RaisePropertyChanged("ResourceKey");
            }
        }

        public CustomMessageDlgVM()
        {

        }

        public RelayCommand UserCommand
        {
            get
            {

                // A new command is built on every read of the property.
                return new RelayCommand((p) =>
                {
                    UserEvent(p, new EventArgs());
                });
            }
        }

        public event UserEventHandler UserEvent;
        public void Dispose()
        {

        }
    }
}
