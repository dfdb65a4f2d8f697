namespace Unbroken.ValtaLor.Windows
{
    using System.Collections.Concurrent;

    /// <summary>ConcurrentBag.Clear of newer .NET, which .NET Framework 4.8 lacks.</summary>
    public static class ConcurrentBagExtensions
    {
        public static void Clear<T>(this ConcurrentBag<T> bag)
        {
            while (bag.TryTake(out _))
            {
            }
        }
    }
}
