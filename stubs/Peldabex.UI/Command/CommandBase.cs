// Stand-in for the maker's Peldabex.UI library: the base of its commands, an ICommand that runs OnExecute.
using System;
using System.Windows.Input;

namespace Peldabex.UI.Command
{
    public abstract class CommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }
            OnExecute(parameter);
        }

        protected abstract void OnExecute(object parameter);
    }
}
