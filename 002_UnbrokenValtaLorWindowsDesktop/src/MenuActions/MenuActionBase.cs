using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    /// <summary>
    /// Base of the menu actions: holds the game or games the action works on and runs the action in OnSelect.
    /// </summary>
    public abstract class MenuActionBase
    {
        private IEnumerable<Game> _games;

        protected MenuActionBase()
        {
        }

        protected MenuActionBase(Game game)
        {
            Game = game;
        }

        protected MenuActionBase(IEnumerable<Game> games)
        {
            _games = games;
            Game = games?.FirstOrDefault();
        }

        /// <summary>The game the action works on (the first one when several were given).</summary>
        public Game Game { get; protected set; }

        /// <summary>The games the action works on; the single game when only one was given.</summary>
        public IEnumerable<Game> Games
        {
            get
            {
                if (_games != null)
                {
                    return _games.Where(g => g != null);
                }

                return Game != null ? new[] { Game } : Enumerable.Empty<Game>();
            }
        }

        public abstract void OnSelect();
    }
}
