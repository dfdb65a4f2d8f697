/*
 * Passes the games given at construction to a game menu-item plugin when its entry is selected,
 * logging and swallowing any exception the plugin throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;

#nullable enable

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class GamePluginSelectedMenuAction : MenuActionBase
    {
        /// <summary>
        /// Receives the games through OnSelected; when null, OnSelect does nothing.
        /// </summary>
        private readonly IGameMenuItemPlugin plugin;

        public GamePluginSelectedMenuAction(IEnumerable<Game> games, IGameMenuItemPlugin plugin) : base(games)
        {
            this.plugin = plugin;
        }

        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // An empty game sequence sends nothing to the plugin.
                if (!(Games?.Count() == 0) && plugin is not null)
                {
                    // One game goes to the single-game OnSelected; two or more are cast to IGame
                    // and passed together as an array.
                    if (!(Games?.Count() > 1))
                    {
                        try
                        {
                            plugin.OnSelected(Games?.First());
                        }
                        catch (Exception ex)
                        {
                            // Logged and swallowed, so the exception does not propagate out of
                            // OnSelect.
                            Root.Logging.PublishIgnoredException(ex);
                        }
                    }
                    else
                    {
                        try
                        {
                            plugin.OnSelected(Games.Cast<IGame>().ToArray());
                        }
                        catch (Exception ex)
                        {
                            Root.Logging.PublishIgnoredException(ex);
                        }
                    }
                }
            }
        }
    }
}
