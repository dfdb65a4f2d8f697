using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Unbroken.ValtaLor.Windows.Transitions
{
    /// <summary>
    /// A transition of a themed content area when its content changes (the main window's content, background and details):
    /// the new content fades in over <see cref="Duration"/>.
    /// </summary>
    public class TransitionSelector
    {
        public TransitionSelector(string name, TimeSpan duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; }

        public TimeSpan Duration { get; }

        /// <summary>Runs the transition on the element that just became the content.</summary>
        public void Apply(UIElement newContent)
        {
            if (newContent == null)
                return;
            if (Duration <= TimeSpan.Zero)
            {
                newContent.Opacity = 1;
                return;
            }
            newContent.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, 1, new Duration(Duration)));
        }
    }
}
