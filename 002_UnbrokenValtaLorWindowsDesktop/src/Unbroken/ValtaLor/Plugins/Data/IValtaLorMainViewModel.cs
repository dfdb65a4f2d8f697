using System;

namespace Unbroken.ValtaLor.Plugins.Data
{
    /// <summary>
    /// The main window as plugins see it.
    /// </summary>
    public interface IValtaLorMainViewModel
    {
        bool IsMoving { get; }

        DateTime LastActivationTime { get; }

        bool BigBoxOnClose { get; set; }
    }
}
