using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Plugins
{
    /// <summary>
    /// A plugin told when a game (or one of its additional applications) has been started.
    /// </summary>
    public interface IGameLaunchingPlugin
    {
        /// <param name="game">The game started.</param>
        /// <param name="app">The additional application started, or null for the game itself.</param>
        /// <param name="emulator">The emulator that runs it, or null.</param>
        void OnAfterGameLaunched(IGame game, AdditionalApplication app, Emulator emulator);
    }
}
