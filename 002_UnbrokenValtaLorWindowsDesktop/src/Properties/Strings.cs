namespace Unbroken.ValtaLor.Windows.Desktop.Properties;

/// <summary>Lets code in the desktop namespaces write <c>Properties.Strings.X</c> for the shared <see cref="Unbroken.ValtaLor.Properties.Strings"/> texts.</summary>
internal class Strings : Unbroken.ValtaLor.Properties.Strings { }
