/*
 * Wraps a parameterless action and an optional condition as a WPF ICommand, ignoring the command
 * parameter. It shares its name with the generic RelayCommandT<T>, and C# tells the two apart by
 * their number of type parameters.
 */
using System;
using System.Windows.Input;

namespace Virtual_Console.TinyMVVM
{
    // RelayCommand ; Delegate Command   Command 을 만드는데 도움되는 Class
    public class RelayCommandT : ICommand
    {
        public Action ExecuteCommand 
        { 
            get; 
            private set; 
        }

        public Func<bool> CanExecuteCommand
        {
            get;
            private set;
        }

        public RelayCommandT(Action executeCommand, Func<bool> canExecuteCommand)
        {
            this.ExecuteCommand = executeCommand;
            this.CanExecuteCommand = canExecuteCommand;
        }


        public RelayCommandT(Action executeCommand)
            : this (executeCommand, null)
        {
        }

        public void Execute(Object parameter)
        {
            if (ExecuteCommand != null)
                ExecuteCommand();
        }

        public Boolean CanExecute(Object parameter)
        {
            // With no condition the command can always run.
            return (CanExecuteCommand == null) || CanExecuteCommand();
        }
        // CanExecuteChanged  이벤트를 구독한 애한테 변경사항 알려줌.
        public event EventHandler CanExecuteChanged
        {
            // Handlers are attached to CommandManager.RequerySuggested only when a condition
            // exists, so WPF re-queries CanExecute on its own triggers. Without a condition there
            // is nothing to re-check.
            add
            {
                if (CanExecuteCommand != null)
                    // RequerySuggested event 를 구독 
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
