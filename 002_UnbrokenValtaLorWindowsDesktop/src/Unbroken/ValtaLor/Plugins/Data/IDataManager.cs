namespace Unbroken.ValtaLor.Plugins.Data
{
    /// <summary>
    /// The library as plugins see it.
    /// </summary>
    public interface IDataManager
    {
        /// <summary>Whether the program runs under a valid licence (the premium check).</summary>
        bool IsRegistered { get; }
    }
}
