// Stand-in for the game controller device API (DirectInput / XInput on Windows), which can't be had here.
// No controller is connected: every reading is empty.
namespace Unbroken.ValtaLor.Windows.GameControllers
{
    using System.Collections.Generic;

    public static class GameControllerDevices
    {
        /// <summary>The buttons held (zero-based numbers) on each connected controller, by the controller's id.</summary>
        public static IDictionary<string, int[]> ReadPressedButtons() => new Dictionary<string, int[]>();
    }
}
