// Stand-in for the maker's Peldabex.UI library: a command that runs the action it is given.
using System;

namespace Peldabex.UI.Command
{
    public class RelayCommand : CommandBase
    {
        private readonly Action<object> _execute;

        private readonly Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        protected override void OnExecute(object parameter)
        {
            _execute(parameter);
        }
    }
}
