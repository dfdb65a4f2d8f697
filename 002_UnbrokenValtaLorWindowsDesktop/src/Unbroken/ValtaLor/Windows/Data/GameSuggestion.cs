namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.Windows.Controls;
    using Unbroken.ValtaLor.Data;

    /// <summary>A game that a <see cref="GameSuggester"/> suggests; its menu and double click are the details view's.</summary>
    public class GameSuggestion
    {
        /// <summary>Builds the context menu of a suggested game (set by the game details).</summary>
        public static Func<GameBase, ContextMenu> GameContextMenuFunc { get; set; }

        /// <summary>Shows a suggested game when it is double-clicked (set by the game details).</summary>
        public static Action<GameBase> GameDoubleClickAction { get; set; }

        public GameSuggestion(GameBase game)
        {
            Game = game;
        }

        public GameBase Game { get; }

        public string Title => Game.Title;

        public string Platform => Game.Platform;

        public ContextMenu ContextMenu => GameContextMenuFunc?.Invoke(Game);

        public void OnDoubleClick()
        {
            GameDoubleClickAction?.Invoke(Game);
        }
    }
}
