namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using Caliburn.Micro;
    using Unbroken.ValtaLor.Windows.Data;
    using Unbroken.ValtaLor.Windows.Desktop.Commands;

    /// <summary>
    /// One row of Options, Mappings: an action and the controller buttons bound to it. "Set" makes the row take
    /// the next buttons pressed (<see cref="TakeInput(IEnumerable{int})"/>); Save writes the binding.
    /// Actions marked premium can be bound only with a premium licence.
    /// </summary>
    public class ControllerBindingViewModel : PropertyChangedBase
    {
        private readonly Action m_OnChanged;
        private readonly bool m_RequiresPremium;
        private int[] m_Buttons;
        private bool m_IsTakingInput;

        public ControllerBindingViewModel(string label, InputAction action, Action onChanged, bool requiresPremium = false)
        {
            Label = label;
            Action = action;
            m_OnChanged = onChanged;
            m_RequiresPremium = requiresPremium;
            m_Buttons = ControllerBindings.Get(action);
        }

        public string Label { get; }
        public InputAction Action { get; }

        public bool IsEnabled => !m_RequiresPremium || global::ValtaLor.Identifiers.Asset.Protect();

        public string BindingText => IsTakingInput ? "..." : ControllerBindings.Describe(m_Buttons);

        public string ClearLabel => Unbroken.ValtaLor.Properties.Strings.LabelClearPlain;

        public ICommand SetCommand => new ActionCommand(Set);

        public ICommand ClearCommand => new ActionCommand(Clear);

        public bool IsTakingInput
        {
            get => m_IsTakingInput;
            private set
            {
                if (m_IsTakingInput == value)
                {
                    return;
                }

                m_IsTakingInput = value;
                NotifyOfPropertyChange(() => IsTakingInput);
                NotifyOfPropertyChange(() => BindingText);
            }
        }

        /// <summary>"Set": the other rows stop listening, this one waits for buttons.</summary>
        public void Set()
        {
            if (!IsEnabled)
            {
                return;
            }

            m_OnChanged?.Invoke();
            IsTakingInput = true;
        }

        /// <summary>The buttons held on the controller while this row listens become its binding.</summary>
        public void TakeInput(IEnumerable<int> buttons)
        {
            var pressed = (buttons ?? Enumerable.Empty<int>()).Distinct().OrderBy(b => b).ToArray();
            if (!IsTakingInput || pressed.Length == 0)
            {
                return;
            }

            m_Buttons = pressed;
            IsTakingInput = false;
        }

        public void Clear()
        {
            m_Buttons = new int[0];
            IsTakingInput = false;
            NotifyOfPropertyChange(() => BindingText);
        }

        public void StopTakingInput() => IsTakingInput = false;

        public void Save() => ControllerBindings.Set(Action, m_Buttons);
    }
}
