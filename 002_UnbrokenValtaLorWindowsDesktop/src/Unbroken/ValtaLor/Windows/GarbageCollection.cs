using System;
using System.Runtime;

namespace Unbroken.ValtaLor.Windows
{
    /// <summary>
    /// Gives back the memory of released pictures (large objects) at once, e.g. after the shown games' images are cleared.
    /// </summary>
    public static class GarbageCollection
    {
        public static void Process()
        {
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
