/*
 * Gets the all-time, yearly and monthly MAME leaderboards for a ROM name from GamesDatabase and
 * shows each one only when it has entries. The three methods work the same way and touch different
 * leaderboard properties. They also set the same two high-score visibility properties, so any
 * non-empty board hides both of those panels.
 */
using CefSharp;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows;
using Unbroken.ValtaLor.Cloud;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows;
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public partial class GameDetailsViewModel : ViewModelBase
	{
		private void PopulateTopMameLeaderboard(string romName)
		{
			dynamic leaderboard = GamesDatabase.DownloadMameGameLeaderboard(romName);
			// The result is dynamic, so Count is resolved at runtime. Null or empty returns early
			// and leaves every property as it was.
			if (leaderboard == null || leaderboard.Count == 0)
			{
				return;
			}
			MameLeaderboard = leaderboard;
			MameLeaderboardVisibility = Visibility.Visible;
			// Both generic high-score panels are collapsed even when the yearly or monthly board
			// stays empty.
			HighScoresNotSupportedVisibility = Visibility.Collapsed;
			HighScoresSupportedVisibility = Visibility.Collapsed;
		}
		private void PopulateTopMameLeaderboardYearly(string romName)
		{
			dynamic leaderboard = GamesDatabase.DownloadMameGameLeaderboardYearly(romName);
			if (leaderboard == null || leaderboard.Count == 0)
			{
				return;
			}
			MameLeaderboardYearly = leaderboard;
			MameLeaderboardYearlyVisibility = Visibility.Visible;
			HighScoresNotSupportedVisibility = Visibility.Collapsed;
			HighScoresSupportedVisibility = Visibility.Collapsed;
		}
		private void PopulateTopMameLeaderboardMonthly(string romName)
		{
			dynamic leaderboard = GamesDatabase.DownloadMameGameLeaderboardMonthly(romName);
			// Same empty-result rule as the all-time board.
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
