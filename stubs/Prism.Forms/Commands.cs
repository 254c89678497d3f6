// Stand-in for Prism.Forms' Prism.Commands: commands that run a delegate.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action execute;

        public DelegateCommand(Action execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute();
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        public DelegateCommand(Action<T> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(T parameter) => execute(parameter);

        /// <summary>
        /// A parameter that is not a T runs the action with default(T) here; Prism casts it and
        /// throws instead.
        /// </summary>
        void ICommand.Execute(object parameter) => execute(parameter is T value ? value : default(T));
    }
}
