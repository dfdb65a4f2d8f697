/*
 * Attaches to a FrameworkElement and listens for the configured routed event, passing each
 * occurrence to the base trigger's OnEvent so that the trigger's actions run.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Unbroken.ValtaLor.Windows.Desktop
{
    public class RoutedEventTrigger : EventTriggerBase<DependencyObject>
    {

    #region Public Properties

    /// <summary>
    ///   Gets or sets the routed event the trigger should listen to.
    /// </summary>
    public RoutedEvent RoutedEvent { get; set; }

    #endregion

    #region Private Methods

    protected override void OnAttached()
    {
      var element = AssociatedObject as FrameworkElement;
      // A Behavior is not itself a FrameworkElement, so the element is taken from the object the
      // behavior is attached to.
      if (this.AssociatedObject is Behavior behavior)
      {
        element = ((IAttachedObject)behavior).AssociatedObject as FrameworkElement;
      }

      if (element == null)
      {
          throw new ArgumentException("Routed Event trigger can only be associated to framework elements");
      }

      // When RoutedEvent is unset, attaching still succeeds but no handler is added, so the
      // trigger never fires.
      if (RoutedEvent != null)
      {
          element.AddHandler(this.RoutedEvent, new RoutedEventHandler(this.OnRoutedEvent));
      }
    }

    private void OnRoutedEvent(object sender, RoutedEventArgs token)
    {
      this.OnEvent(token);
    }

    protected override string GetEventName()
    {
      return this.RoutedEvent.Name;
    }

    #endregion
  }
}
