namespace Unbroken.ValtaLor.Windows;

/// <summary>
/// Marks the assembly that holds the shared WPF views and controls (the Unbroken.ValtaLor.Windows namespaces):
/// the bootstrapper hands <c>typeof(WpfTools).Assembly</c> to Caliburn so that their views are found.
/// </summary>
public static class WpfTools
{
}
