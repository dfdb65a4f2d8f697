using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.GameControllers
{
    /// <summary>
    /// One reading of a game controller compared with the reading before: which buttons are down now, which were down
    /// before, and the button each action is bound to. An action was just pressed when its button went down since the last
    /// reading; it is held when its button was down in both readings.
    /// </summary>
    public class GameControllerStatus
    {
        private readonly IDictionary<InputAction, int> m_Bindings;
        private readonly HashSet<int> m_Pressed;
        private readonly HashSet<int> m_PreviouslyPressed;

        public GameControllerStatus(IDictionary<InputAction, int> bindings, IEnumerable<int> pressedButtons, IEnumerable<int> previouslyPressedButtons)
        {
            m_Bindings = bindings ?? new Dictionary<InputAction, int>();
            m_Pressed = new HashSet<int>(pressedButtons ?? Enumerable.Empty<int>());
            m_PreviouslyPressed = new HashSet<int>(previouslyPressedButtons ?? Enumerable.Empty<int>());
        }

        public bool GetWasBindingJustPressedForAction(InputAction action)
        {
            return m_Bindings.TryGetValue(action, out var button) && m_Pressed.Contains(button) && !m_PreviouslyPressed.Contains(button);
        }

        public bool GetIsBindingHeldForAction(InputAction action)
        {
            return m_Bindings.TryGetValue(action, out var button) && m_Pressed.Contains(button) && m_PreviouslyPressed.Contains(button);
        }
    }
}
