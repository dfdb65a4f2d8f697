namespace Unbroken.ValtaLor.Windows;

public static partial class State
{
    /// <summary>The licence belongs to the maker's staff (its e-mail is at the maker's domain).</summary>
    public static bool Staff { get; set; }
}
