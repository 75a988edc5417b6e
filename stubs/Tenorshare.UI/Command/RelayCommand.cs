// Stand-in for the maker's Tenorshare.UI library: a command that runs the action it is given (Peldabex.UI's RelayCommand).
using System;

namespace Tenorshare.UI.Command
{
    public class RelayCommand : CommandBase
    {
        private readonly Peldabex.UI.Command.RelayCommand _command;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _command = new Peldabex.UI.Command.RelayCommand(execute, canExecute);
        }

        public override bool CanExecute(object parameter)
        {
            return _command.CanExecute(parameter);
        }

        protected override void OnExecute(object parameter)
        {
            _command.Execute(parameter);
        }
    }
}
