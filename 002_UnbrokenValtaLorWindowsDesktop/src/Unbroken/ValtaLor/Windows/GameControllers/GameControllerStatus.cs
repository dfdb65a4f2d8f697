using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.GameControllers
{
    /// <summary>
    /// One reading of a game controller compared with the reading before: which buttons are down now, which were down
    /// before, and the buttons each action is bound to (a combination: all of them down). An action was just pressed when its
    /// buttons came to be all down since the last reading; it is held when they were all down in both readings.
    /// </summary>
    public class GameControllerStatus
    {
        private readonly IDictionary<InputAction, int[]> m_Bindings;
        private readonly HashSet<int> m_Pressed;
        private readonly HashSet<int> m_PreviouslyPressed;

        public GameControllerStatus(IDictionary<InputAction, int[]> bindings, IEnumerable<int> pressedButtons, IEnumerable<int> previouslyPressedButtons)
        {
            m_Bindings = bindings ?? new Dictionary<InputAction, int[]>();
            m_Pressed = new HashSet<int>(pressedButtons ?? Enumerable.Empty<int>());
            m_PreviouslyPressed = new HashSet<int>(previouslyPressedButtons ?? Enumerable.Empty<int>());
        }

        /// <summary>The buttons down now (what a mapping that waits for input takes).</summary>
        public IEnumerable<int> PressedButtons => m_Pressed;

        public bool GetWasBindingJustPressedForAction(InputAction action)
        {
            return IsDown(action, m_Pressed) && !IsDown(action, m_PreviouslyPressed);
        }

        public bool GetIsBindingHeldForAction(InputAction action)
        {
            return IsDown(action, m_Pressed) && IsDown(action, m_PreviouslyPressed);
        }

        private bool IsDown(InputAction action, HashSet<int> buttons) =>
            m_Bindings.TryGetValue(action, out var combination) && combination?.Length > 0 && combination.All(buttons.Contains);
    }
}
