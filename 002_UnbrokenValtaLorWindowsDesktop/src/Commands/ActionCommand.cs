/*
 * Wraps a parameterless delegate as a WPF command that ignores its parameter and reports it can
 * execute only when a delegate was supplied.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.Commands
{
  using System;
  using System.Windows.Input;

  public class ActionCommand : ICommand
  {
    private readonly Action _action;

    public ActionCommand(Action action)
    {
      this._action = action;
    }

    public bool CanExecute(object parameter)
    {
      return _action != null;
    }

    public void Execute(object parameter)
    {
      this._action?.Invoke();
    }

    public event EventHandler CanExecuteChanged;
  }
}
