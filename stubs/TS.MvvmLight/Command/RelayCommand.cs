// Stand-in for the maker's TS.MvvmLight library: commands, handed on to MVVM Light's RelayCommand.
using System;

namespace TS.MvvmLight.Command
{
    /// <summary>
    /// Keeps its delegate alive: the view models build commands from closures that nothing else holds.
    /// </summary>
    public class RelayCommand : GalaSoft.MvvmLight.Command.RelayCommand
    {
        public RelayCommand(Action execute)
            : base(execute, true)
        {
        }
    }

    public class RelayCommand<T> : GalaSoft.MvvmLight.Command.RelayCommand<T>
    {
        public RelayCommand(Action<T> execute)
            : base(execute, true)
        {
        }

        public RelayCommand(Action<T> execute, bool keepTargetAlive)
            : base(execute, keepTargetAlive)
        {
        }
    }

    public class DelegateCommand<T> : RelayCommand<T>
    {
        public DelegateCommand(Action<T> execute)
            : base(execute)
        {
        }
    }
}
