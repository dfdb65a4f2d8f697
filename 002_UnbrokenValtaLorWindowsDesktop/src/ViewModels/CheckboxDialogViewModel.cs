namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

/// <summary>A message with a check box and a row of buttons; a button runs its action (when it has one) and closes the dialog.</summary>
public class CheckboxDialogViewModel : ViewModelBase
{
    private bool _isChecked;

    public CheckboxDialogViewModel(string title, string message, string checkboxLabel, params KeyValuePair<string, Action>[] buttons)
    {
        Title = title;
        Message = message;
        CheckboxLabel = checkboxLabel;
        Buttons = buttons.Select(b => new DialogButton(b.Key, new InlineCommand(() => Press(b.Value)))).ToList();
    }

    public string Title { get; }

    public string Message { get; }

    public string CheckboxLabel { get; }

    public List<DialogButton> Buttons { get; }

    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            if (_isChecked == value)
                return;
            _isChecked = value;
            NotifyOfPropertyChange(() => IsChecked);
        }
    }

    private void Press(Action action)
    {
        action?.Invoke();
        (View as Window)?.Close();
    }

    public class DialogButton
    {
        public DialogButton(string label, ICommand command)
        {
            Label = label;
            Command = command;
        }

        public string Label { get; }

        public ICommand Command { get; }
    }
}
