/*
 * Wraps an Action<T> and an optional Predicate<T> as a WPF ICommand, casting the command parameter
 * to T before passing it on.
 */
using System;
using System.Windows.Input;

namespace Virtual_Console.TinyMVVM
{
    // RelayCommand ; Delegate Command   Command 을 만드는데 도움되는 Class
    public class RelayCommandT<T> : ICommand
    {
        public Action<T> ExecuteCommand 
        { 
            get; 
            private set; 
        }

        public Predicate<T> CanExecuteCommand
        {
            get;
            private set;
        }

        public RelayCommandT(Action<T> executeCommand, Predicate<T> canExecuteCommand)
        {
            this.ExecuteCommand = executeCommand;
            this.CanExecuteCommand = canExecuteCommand;
        }


        public RelayCommandT(Action<T> executeCommand)
            : this (executeCommand, null)
        {
        }

        public void Execute(Object parameter)
        {
            // The cast throws InvalidCastException for a parameter of another type. A null
            // parameter cannot be unboxed when T is a value type.
            if (ExecuteCommand != null)
                ExecuteCommand((T)parameter);
        }

        public Boolean CanExecute(Object parameter)
        {
            // A missing predicate means the command is always executable, and the parameter is
            // cast only when a predicate exists.
            return (CanExecuteCommand == null) || CanExecuteCommand((T)parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // As in the parameterless version, handlers go to CommandManager.RequerySuggested only
            // if a predicate was given.
            add
            {
                if (CanExecuteCommand != null)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (CanExecuteCommand != null)
                    CommandManager.RequerySuggested -= value;
            }
        }
    }
}
