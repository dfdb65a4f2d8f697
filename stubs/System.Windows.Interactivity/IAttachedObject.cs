// Stand-in for System.Windows.Interactivity's IAttachedObject (Blend SDK, served by no registry here).
namespace System.Windows.Interactivity;

/// <summary>An object that works on the element it is attached to.</summary>
public interface IAttachedObject
{
	DependencyObject AssociatedObject { get; }
}
