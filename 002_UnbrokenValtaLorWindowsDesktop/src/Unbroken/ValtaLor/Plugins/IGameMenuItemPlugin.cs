using Unbroken.ValtaLor.Plugins.Data;

namespace Unbroken.ValtaLor.Plugins
{
    /// <summary>
    /// A plugin that adds an item to the menu of the selected game or games.
    /// </summary>
    public interface IGameMenuItemPlugin
    {
        void OnSelected(IGame selectedGame);

        void OnSelected(IGame[] selectedGames);
    }
}
