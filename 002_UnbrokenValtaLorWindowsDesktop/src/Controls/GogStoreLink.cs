/*
 * Makes content into a clickable link to a game's GOG store page. Setting the Game property runs a
 * callback that looks up a GOG app id for the game and gets the store URL from it. A URL that is
 * not blank is stored in link, and the control is enabled with a hand cursor. A missing id, a
 * blank URL or any exception clears link and disables the control. A left click opens the stored
 * link and marks the event handled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Integrations.Gog;
using Unbroken.ValtaLor.Windows.Integrations.Gog.Models;

namespace Unbroken.ValtaLor.Windows.Desktop.Controls;

public class GogStoreLink : ContentControl
{
    /// <summary>
    /// Each change of Game runs GameValueChanged, which recomputes link and the enabled state.
    /// </summary>
    public static readonly DependencyProperty GameProperty = DependencyProperty.Register(nameof(Game), typeof(Game), typeof(GogStoreLink), new PropertyMetadata(new PropertyChangedCallback(GameValueChanged)));

    /// <summary>
    /// Holds the store URL only while the control is enabled.
    /// </summary>
    private string? link;

    private static void GameValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not GogStoreLink control)
            return;

        if (e.NewValue is Game game)
        {
            if (game.HasGogAppId(out var appId, true))
            {
                try
                {
                    // Any exception from the lookup goes to the catch below and disables the
                    // control.
                    var gog = GogGame.FromGameId(appId);
                    if (!string.IsNullOrWhiteSpace(gog.StoreUrl))
                    {
                        control.link = gog.StoreUrl;
                        control.IsEnabled = true;
                        control.Cursor = Cursors.Hand;
                        return;
                    }
                }
                catch
                {
                    control.link = null;
                    control.IsEnabled = false;
                    control.Cursor = null;
                    return;
                }
            }
            // Reached when no app id is found or when the URL is blank.
            control.link = null;
            control.IsEnabled = false;
            control.Cursor = null;
            return;
        }

        // Here Game is null or not a Game.
        control.IsEnabled = false;
        control.Cursor = null;
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        // With no link, the click is left unhandled.
        if (!string.IsNullOrWhiteSpace(link))
        {
            e.Handled = true;
            Root.OpenWebLink(link);
            return;
        }
    }
}
