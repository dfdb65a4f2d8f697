namespace Unbroken.ValtaLor.Plugins.Data
{
    /// <summary>
    /// A platform, platform category or playlist as plugins see it.
    /// </summary>
    public interface IPlatform
    {
        string Name { get; }
    }
}
