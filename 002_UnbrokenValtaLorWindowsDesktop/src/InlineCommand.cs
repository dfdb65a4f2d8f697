/*
 * Wraps an Action as a WPF ICommand that can always execute. Execute ignores its parameter and
 * does nothing when no action is set, and the shown code never raises CanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace Unbroken.ValtaLor.Windows.Desktop
{
    public class InlineCommand : ICommand
    {
        public InlineCommand(Action executeAction)
        {
            ExecuteAction = executeAction;
        }

        public event EventHandler CanExecuteChanged;

        public Action ExecuteAction { get; set; }
        
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            if (ExecuteAction != null)
                ExecuteAction();
        }
    }
}
