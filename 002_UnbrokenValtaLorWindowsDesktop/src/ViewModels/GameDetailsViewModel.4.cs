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
