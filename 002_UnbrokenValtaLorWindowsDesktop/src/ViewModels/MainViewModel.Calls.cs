using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// The members that other files call on App.MainViewModel and that none of its halves has, written from their call sites.
/// </summary>
public sealed partial class MainViewModel
{
    /// <summary>
    /// Plays a game: the game itself, or one of its additional applications; with an emulator given (a RetroArch netplay
    /// session), the game's file runs in that emulator with its usual command line followed by the extra arguments.
    /// </summary>
    public void PlayGame(Game game, AdditionalApplication additionalApplication = null, Emulator emulator = null, string extraArguments = null)
    {
        if (game == null)
            return;

        if (emulator == null)
        {
            if (additionalApplication != null)
                new OpenAdditionalApplicationMenuAction(game, additionalApplication).OnSelect();
            else
                new PlayGameMenuAction(game).OnSelect();
            return;
        }

        using (new WaitCursor())
        {
            var romPath = FileHelper.GetFullPath(additionalApplication?.ApplicationPath ?? game.ApplicationPath);
            var commandLine = GameLaunching.GetEmulatorCommandLine(game, emulator, game.Platform, romPath, additionalApplication);
            if (!string.IsNullOrWhiteSpace(extraArguments))
                commandLine = (commandLine + " " + extraArguments.Trim()).Trim();

            var failure = game.PlayEmulator(Root.DataManager, null, romPath, emulator.Id, null, commandLine);
            if (!string.IsNullOrEmpty(failure))
            {
                MessageBoxManager.ShowError(failure);
                return;
            }

            foreach (var plugin in Root.GameLaunchingPlugins.Values)
            {
                try
                {
                    plugin.OnAfterGameLaunched(game, additionalApplication, emulator);
                }
                catch (Exception ex)
                {
                    Root.Logging.PublishIgnoredException(ex);
                }
            }

            game.LastPlayedDate = DateTime.Now;
            game.PlayCount++;
            GameTimeTracker.Start(game, additionalApplication);
            Root.DataManager.Save(false);
        }
    }

    /// <summary>
    /// Closes the main window (its Closing handler saves the layout, its Closed handler ends the program); with
    /// <paramref name="startBigBox"/>, Big Box starts once the window has closed.
    /// </summary>
    public void Close(bool startBigBox = false)
    {
        if (startBigBox)
            BigBoxOnClose = true;
        m_Exiting = true;

        if (mainWindow != null)
            mainWindow.Close();
        else
        {
            StartBigBoxIfAsked();
            Application.Current?.Shutdown();
        }
    }

    /// <summary>When the window closed for Big Box: starts BigBox.exe from the program's folder.</summary>
    private void StartBigBoxIfAsked()
    {
        if (!BigBoxOnClose)
            return;
        BigBoxOnClose = false;
        var bigBoxPath = Path.Combine(NamingHelper.RootFolder, "BigBox.exe");
        if (!File.Exists(bigBoxPath))
        {
            Root.Logging.PublishInfo("Big Box was asked for but " + bigBoxPath + " does not exist");
            return;
        }
        try
        {
            Process.Start(new ProcessStartInfo(bigBoxPath) { UseShellExecute = true, WorkingDirectory = NamingHelper.RootFolder });
        }
        catch (Exception ex)
        {
            Root.Logging.PublishIgnoredException(ex);
        }
    }

    /// <summary>Shows a dialog (a wizard) over the main window and waits for it to close.</summary>
    public bool? AddDialog(object dialog)
    {
        if (dialog == null)
            return null;
        return new WindowManager().ShowDialog(dialog);
    }

    /// <summary>
    /// Refreshes what is shown after the layout or the media changed: every binding of the window, each item of the
    /// content (its images) and the details of the selection.
    /// </summary>
    public void RefreshData()
    {
        Refresh();
        var content = ContentViewModel;
        if (content?.Items != null)
        {
            foreach (var item in content.Items)
                item.Refresh();
        }
        RefreshContentGameDetails();
    }

    /// <summary>
    /// The side bar starts a new population of the content: the one still running (if any) is marked outdated, so that it
    /// stops at its next check; the new population then sets its own instance.
    /// </summary>
    public void RenewPopulationInstance()
    {
        PopulationInstance = Guid.NewGuid();
    }

    /// <summary>Pops the details out into their own window, as wide as the details panel and as tall as the main window, beside its right edge.</summary>
    public void PopOutGameDetails()
    {
        var width = GameDetailsWidth > 0 ? GameDetailsWidth : Root.DataManager.Settings.FiltersWidth ?? 460;
        var height = mainWindow?.ActualHeight > 0 ? mainWindow.ActualHeight : 700;
        PopOutGameDetails(height, width);
    }

    /// <summary>Pops the details out into a window of the given size, placed at the right edge of the main window.</summary>
    public void PopOutGameDetails(double height, double width)
    {
        double left = 0, top = 0;
        if (mainWindow != null)
        {
            left = mainWindow.Left + Math.Max(0, mainWindow.ActualWidth - width);
            top = mainWindow.Top;
        }
        PopOutGameDetails(left, top, width, height, false);
    }
}
