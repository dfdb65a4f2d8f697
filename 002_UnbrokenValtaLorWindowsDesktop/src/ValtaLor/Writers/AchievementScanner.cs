using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Plugins.RetroAchievements;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Desktop;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Dr = Unbroken.ValtaLor.Windows.Root;
using Integrations = Unbroken.ValtaLor.Windows.Integrations;
using RetroAchievements = Unbroken.ValtaLor.Integrations.RetroAchievements;

namespace ValtaLor.Writers
{
    internal class AchievementScanner : Unbroken.ValtaLor.Windows.Desktop.MenuActions.MenuActionBase
    {
        internal readonly bool m_ForceUpdate;
        internal readonly object m_PlatformName;

        internal AchievementScanner(string platformName, bool forceUpdate)
        {
            m_PlatformName = platformName; m_ForceUpdate = forceUpdate;
        }

        internal AchievementScanner() : this(null, false) { }
        
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                if (App.MainViewModel.WorkingVisible)
                {
                    MessageBoxManager.ShowError(Unbroken.ValtaLor.Properties.Strings.ErrorExistingProcessRunning);
                }
                else
                {
                    var username = Dr.DataManager?.Settings?.RetroAchievementsUsername;
                    var apiKey = Dr.DataManager?.Settings?.RetroAchievementsApiKey;
                    var raIntegration = !string.IsNullOrWhiteSpace(username) && !string.IsNullOrWhiteSpace(apiKey)
                                        && RetroAchievementsApi.TestCredentials(username, apiKey);
                    var vm = new ProgressDialogViewModel(Unbroken.ValtaLor.Properties.Strings.LabelAchievementsScan,
                        Unbroken.ValtaLor.Properties.Strings.LabelScanningAchievementData, true, true);
                    Dictionary<int, Integrations.Steam.OwnedSteamGameData> ownedSteamGames = null;

                    Threading.PriorityQueue(() =>
                    {
                        Dictionary<string, GameCompletionProgress> allGameProgress;
                        if (raIntegration)
                        {
                             allGameProgress = RetroAchievementsApi.GetAllUserCompletionProgress(username, apiKey, username)
                                                    ?.ToDictionary(p => p.GameId.ToString()) ?? new Dictionary<string, GameCompletionProgress>();
                        }
                        else
                        {
                            allGameProgress = new Dictionary<string, GameCompletionProgress>();
                        }

                        if (!string.IsNullOrWhiteSpace((string) m_PlatformName))
                        {
                            var platformName = (string) m_PlatformName;

                            if (Dr.DataManager.Platforms.TryGetValue(platformName, out var platform))
                            {
                                if (vm.Cancelled)
                                {
                                    return;
                                }

                                var games = Dr.DataManager.Games.Values
                                    .Where(g => g.Platform == platform.Name)
                                    .ToList();
                                var numGames = games.Count;
                                
                                vm.ProgressMax = numGames;
                                vm.ProgressMin = 0;
                                vm.IsIndeterminate = false;
                                var i = -1;

                                string cheevosConsoleId = null;
                                if (raIntegration)
                                {
                                    cheevosConsoleId = RetroAchievements.RetroAchievements
                                        .GetConsoleId(username, apiKey, platform);
                                    if (!RetroAchievements.RetroAchievements.GetGamesForConsole(username, apiKey, cheevosConsoleId).Any())
                                    {
                                        cheevosConsoleId = null;
                                    }
                                }

                                foreach (var game in games)
                                {
                                    if (vm.Cancelled)
                                    {
                                        break;
                                    }
                                    
                                    vm.ProgressValue = ++i;

                                    vm.TopText = Unbroken.ValtaLor.Properties.Strings.LabelScanningAchievementData;
                                    vm.BottomText = game.Platform + @": " + game.Title;
                                    if (game is Unbroken.ValtaLor.Windows.Data.Game g)
                                    {
                                        if (g.HasSteamAppId(out var appId, true))
                                        {
                                            ownedSteamGames ??= Integrations.Steam
                                             .GetGamesForUser(Dr.DataManager.Settings.SteamUserName,
                                                 Dr.DataManager.Settings.SteamApiKey) ?? new Dictionary<int, Integrations.Steam.OwnedSteamGameData>();
                                            Integrations.Steam.UpdateAchievementProgress(g, appId,
                                                ownedSteamGames);
                                            continue;
                                        }

                                        if (g.HasGogAppId(out var gogGameId, true))
                                        {
                                            Integrations.Gog.Gog.UpdateAchievementProgress(g, gogGameId);
                                            continue;
                                        }
                                    }

                                    if (raIntegration && cheevosConsoleId != null)
                                    {
                                        RetroAchievements.RetroAchievements.UpdateRetroAchievementFields(username,
                                            apiKey, game, m_ForceUpdate, cheevosConsoleId);
                                        if (game.RetroAchievementsId != null)
                                        {
                                            if (allGameProgress.TryGetValue(game.RetroAchievementsId, out var gameProgress))
                                            {
                                                game.RetroAchievementsHardcoreProgress = (1f * gameProgress.NumAwardedHardcore) / gameProgress.MaxPossible;
                                                game.RetroAchievementsSoftcoreProgress = (1f * gameProgress.NumAwarded) / gameProgress.MaxPossible;
                                            }
                                            else
                                            {
                                                game.RetroAchievementsHardcoreProgress = null;
                                                game.RetroAchievementsSoftcoreProgress = null;
                                            }
                                        }
                                        else
                                        {
                                            game.RetroAchievementsHardcoreProgress = null;
                                            game.RetroAchievementsSoftcoreProgress = null;
                                        }
                                    }
                                    else
                                    {
                                        game.RetroAchievementsId = null;
                                        game.RetroAchievementsHardcoreProgress = null;
                                        game.RetroAchievementsSoftcoreProgress = null;
                                    }
                                }

                                vm.Close();
                                App.MainViewModel?.SideBarViewModel?.Repopulate(saveData: true, forceAll: true);
                            }
                        }
                        else
                        {
                            var numGames = Dr.DataManager.Games.Count();
                            var i = -1;

                            vm.ProgressMax = numGames;
                            vm.ProgressMin = 0;
                            vm.IsIndeterminate = false;

                            foreach (var platform in Dr.DataManager.Platforms.Values)
                            {
                                if (vm.Cancelled)
                                {
                                    break;
                                }

                                string cheevosConsoleId = null;
                                if (raIntegration)
                                {
                                    cheevosConsoleId = RetroAchievements.RetroAchievements.GetConsoleId(username, apiKey,
                                        platform);
                                    if (!RetroAchievements.RetroAchievements.GetGamesForConsole(username, apiKey, cheevosConsoleId).Any())
                                    {
                                        cheevosConsoleId = null;
                                    }
                                }

                                foreach (var game in Dr.DataManager.Games.Values.Where(g => g.Platform == platform.Name))
                                {
                                    if (vm.Cancelled)
                                    {
                                        break;
                                    }

                                    vm.ProgressValue = ++i;
                                    
                                    vm.TopText = Unbroken.ValtaLor.Properties.Strings.LabelCalculatingCheevoHashId;
                                    vm.BottomText = game.Platform + @": " + game.Title;
                                    if (game is Unbroken.ValtaLor.Windows.Data.Game g && g.HasSteamAppId(out var steamGameId, true))
                                    {
                                        ownedSteamGames ??= Integrations.Steam
                                            .GetGamesForUser(Dr.DataManager.Settings.SteamUserName,
                                                Dr.DataManager.Settings.SteamApiKey) ?? new Dictionary<int, Integrations.Steam.OwnedSteamGameData>();
                                        Integrations.Steam.UpdateAchievementProgress(g, steamGameId,
                                            ownedSteamGames);
                                    }
                                    else if (game is Unbroken.ValtaLor.Windows.Data.Game gogGame && gogGame.HasGogAppId(out var gogGameId, true))
                                    {
                                        Integrations.Gog.Gog.UpdateAchievementProgress(gogGame, gogGameId);
                                    }
                                    else if (raIntegration && cheevosConsoleId != null)
                                    {
                                        RetroAchievements.RetroAchievements.UpdateRetroAchievementFields(username, apiKey,
                                            game, m_ForceUpdate, cheevosConsoleId);
                                        if (game.RetroAchievementsId != null)
                                        {
                                            if (allGameProgress.TryGetValue(game.RetroAchievementsId, out var gameProgress))
                                            {
                                                game.RetroAchievementsHardcoreProgress = (1f * gameProgress.NumAwardedHardcore) / gameProgress.MaxPossible;
                                                game.RetroAchievementsSoftcoreProgress = (1f * gameProgress.NumAwarded) / gameProgress.MaxPossible;
                                            }
                                            else
                                            {
                                                game.RetroAchievementsHardcoreProgress = null;
                                                game.RetroAchievementsSoftcoreProgress = null;
                                            }
                                        }
                                        else
                                        {
                                            game.RetroAchievementsHardcoreProgress = null;
                                            game.RetroAchievementsSoftcoreProgress = null;
                                        }
                                    }
                                    else
                                    {
                                        game.RetroAchievementsId = null;
                                        game.RetroAchievementsHardcoreProgress = null;
                                        game.RetroAchievementsSoftcoreProgress = null;
                                    }
                                }
                            }

                            vm.Close();
                            App.MainViewModel?.SideBarViewModel?.Repopulate(saveData: true, forceAll: true);
                        }
                    });
                    var wm = new Caliburn.Micro.WindowManager();
                    wm.ShowDialog(vm);
                }
            }
        }

        public static bool NeedsScan(IList<Unbroken.ValtaLor.Windows.Data.Game> games)
        {
            if (games == null)
            {
                return false;
            }
            var username = Dr.DataManager?.Settings?.RetroAchievementsUsername;
            var apiKey = Dr.DataManager?.Settings?.RetroAchievementsApiKey;
            var raIntegration = !string.IsNullOrWhiteSpace(username) && !string.IsNullOrWhiteSpace(apiKey)
                                && RetroAchievementsApi.TestCredentials(username, apiKey);
            var ConsoleTracking = new Dictionary<string, bool>();
            foreach (var game in games)
            {
                if (game.HasSteamAppId(out _, true) && game.HasSteamAchievements == null || game.HasGogAppId(out _, true) && game.HasGogAchievements == null)
                {
                    return true;
                }

                if (raIntegration && !string.IsNullOrWhiteSpace(game?.ApplicationPath) && string.IsNullOrWhiteSpace(game.RetroAchievementsHash))
                {
                    if (ConsoleTracking.TryGetValue(game.Platform, out var cacheResult))
                    {
                        if (cacheResult)
                            return true;
                        continue;
                    }
                    if (Dr.DataManager.Platforms.TryGetValue(game.Platform, out var platform))
                    {
                        var cheevosConsoleId = RetroAchievements.RetroAchievements.GetConsoleId(username, apiKey, platform);
                        if (cheevosConsoleId != null && RetroAchievements.RetroAchievements.GetGamesForConsole(username, apiKey, cheevosConsoleId).Any())
                            return true;
                        ConsoleTracking.Add(game.Platform, false);
                    }
                }
            }
            return false;
        }
    }
}
