using System;
using System.Collections.Concurrent;

namespace Unbroken.ValtaLor.Windows.Transitions
{
    /// <summary>
    /// The named transitions themes can ask for: "Fade" (half a second), "Fade Quick" (a fifth of a second) and "None".
    /// An unknown name gets the plain fade.
    /// </summary>
    public static class Transitions
    {
        private static readonly ConcurrentDictionary<string, TransitionSelector> m_Selectors = new ConcurrentDictionary<string, TransitionSelector>(StringComparer.OrdinalIgnoreCase);

        public static TransitionSelector GetTransitionSelector(string name)
        {
            name = string.IsNullOrWhiteSpace(name) ? "Fade" : name.Trim();
            return m_Selectors.GetOrAdd(name, n => new TransitionSelector(n, GetDuration(n)));
        }

        private static TimeSpan GetDuration(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "none":
                    return TimeSpan.Zero;
                case "fade quick":
                    return TimeSpan.FromMilliseconds(200);
                default:
                    return TimeSpan.FromMilliseconds(500);
            }
        }
    }
}
