using System;
using System.IO;
using Unbroken.ValtaLor.Windows.Desktop;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
	public class ThemeXamlTests : IDisposable
	{
		private readonly string m_Root = Path.Combine(Path.GetTempPath(), "ThemeXamlTests-" + Guid.NewGuid().ToString("N"));

		public void Dispose() => Directory.Delete(m_Root, true);

		private string View(string name) => Path.Combine(m_Root, "LBThemes", "Default", "Views", name + ".xaml");

		[Fact]
		public void DefaultThemeHasEveryViewAndTheLicenceTextTheBootstrapperRequires()
		{
			ThemeXaml.WriteDefaultTheme(m_Root);

			foreach (var name in new[] { "MainView", "SideBarView", "GameDetailsView", "BoxesContentView", "ListContentView", "ContentBackgroundView", "ControlsView", "NotificationListView", "NotificationView", "PlatformFiltersDetailsView", "WorkingView", "Fonts", "Images" })
				Assert.Contains("http://schemas.microsoft.com/winfx/2006/xaml/presentation", File.ReadAllText(View(name)));
			var main = File.ReadAllText(View("MainView"));
			Assert.Contains("{Binding LicenseText}", main);
			Assert.Contains("<Button x:Name=\"License\" ", main);
		}

		[Fact]
		public void AChangedViewIsKeptAndAMissingOneIsWrittenAgain()
		{
			ThemeXaml.WriteDefaultTheme(m_Root);
			File.WriteAllText(View("SideBarView"), "<UserControl />");
			File.Delete(View("WorkingView"));

			ThemeXaml.WriteDefaultTheme(m_Root);

			Assert.Equal("<UserControl />", File.ReadAllText(View("SideBarView")));
			Assert.True(File.Exists(View("WorkingView")));
		}

		[Fact]
		public void AViewThePreviousVersionWroteIsReplaced()
		{
			ThemeXaml.WriteDefaultTheme(m_Root);
			File.WriteAllBytes(View("SideBarView"), Properties.OldThemedViews.SideBarView);

			ThemeXaml.WriteDefaultTheme(m_Root);

			Assert.NotEqual(Properties.OldThemedViews.SideBarView, Properties.ThemedViews.SideBarView);
			Assert.Equal(Properties.ThemedViews.SideBarView, File.ReadAllBytes(View("SideBarView")));
		}

		[Fact]
		public void DefaultStartupAndPauseThemesAreWritten()
		{
			ThemeXaml.WriteDefaultStartupTheme(m_Root);
			ThemeXaml.WriteDefaultPauseTheme(m_Root);

			Assert.True(File.Exists(Path.Combine(m_Root, "StartupThemes", "Default", "Default.xaml")));
			Assert.True(File.Exists(Path.Combine(m_Root, "StartupThemes", "Default", "Default Shutdown.xaml")));
			Assert.True(File.Exists(Path.Combine(m_Root, "PauseThemes", "Default", "Default.xaml")));
		}
	}
}
