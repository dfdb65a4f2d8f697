using CefSharp;
using CefSharp.Wpf;
using Meta.Vlc;
using Meta.Vlc.Interop.Media;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows;
using Unbroken.ValtaLor.Cloud;
using Unbroken.ValtaLor.Config;
using Unbroken.ValtaLor.ConfigResolution;
using Unbroken.ValtaLor.Core;
using Unbroken.ValtaLor.Core.Intents;
using Unbroken.ValtaLor.Core.Intents.PlayHistories;
using Unbroken.ValtaLor.Cues;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.ExternalTools;
using Unbroken.ValtaLor.Extensibility;
using Unbroken.ValtaLor.Extensibility.Update;
using Unbroken.ValtaLor.Files;
using Unbroken.ValtaLor.Files.MameMetadata;
using Unbroken.ValtaLor.Platforms;
using Unbroken.ValtaLor.Platforms.Instr;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Options.ValtaLorOptions;
using Unbroken.ValtaLor.Windows.Options.ValtaLorOptions.ViewModels;
using Unbroken.ValtaLor.Windows.Remote;
using Unbroken.ValtaLor.Windows.Subviews;
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public partial class GameDetailsViewModel : ViewModelBase
	{
		private void PopulateTopMameLeaderboard(string regId)
		{
			dynamic leaderboard = GamesDatabase.DownloadMameGameLeaderboard(regId);
			if (leaderboard == null || leaderboard.Count == 0)
			{
				return;
			}
			MameLeaderboard = leaderboard;
			MameLeaderboardVisibility = Visibility.Visible;
			HighScoresNotSupportedVisibility = Visibility.Collapsed;
			HighScoresSupportedVisibility = Visibility.Collapsed;
		}
		private void PopulateTopMameLeaderboardYearly(string year)
		{
			dynamic leaderboard = GamesDatabase.DownloadMameGameLeaderboardYearly(year);
			if (leaderboard == null || leaderboard.Count == 0)
			{
				return;
			}
			MameLeaderboardYearly = leaderboard;
			MameLeaderboardYearlyVisibility = Visibility.Visible;
			HighScoresNotSupportedVisibility = Visibility.Collapsed;
			HighScoresSupportedVisibility = Visibility.Collapsed;
		}
		private void PopulateTopMameLeaderboardMonthly(string month)
		{
			dynamic leaderboard = GamesDatabase.DownloadMameGameLeaderboardMonthly(month);
			if (leaderboard == null || leaderboard.Count == 0)
			{
				return;
			}
			MameLeaderboardMonthly = leaderboard;
			MameLeaderboardMonthlyVisibility = Visibility.Visible;
			HighScoresNotSupportedVisibility = Visibility.Collapsed;
			HighScoresSupportedVisibility = Visibility.Collapsed;
		}
	}
}
