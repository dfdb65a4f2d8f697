// Stand-in for System.Windows.Interactivity's Behavior (Blend SDK, served by no registry here).
namespace System.Windows.Interactivity;

/// <summary>Behaviour added to an element: the element it works on.</summary>
public abstract class Behavior : DependencyObject, IAttachedObject
{
	protected DependencyObject AssociatedObject { get; }

	DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;
}
