namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Lets the compiler emit records and init-only setters for .NET Framework 4.8, which lacks this type.
    /// </summary>
    internal static class IsExternalInit
    {
    }
}
