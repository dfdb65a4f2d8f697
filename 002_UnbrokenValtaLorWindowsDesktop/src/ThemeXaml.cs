using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Windows.Desktop.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop
{
	/// <summary>
	/// Writes the Default theme's view files from the resources (what App.CopyThemeXaml, CopyPauseThemeXaml and CopyStartupThemeXaml do).
	/// A file that is missing, or still holds a copy shipped by this or the previous version (<see cref="OldThemedViews"/>), is written;
	/// a file that the user changed is kept.
	/// </summary>
	public static class ThemeXaml
	{
		private static readonly Dictionary<string, Func<byte[]>> m_Views = new()
		{
			["BoxesContentView"] = () => ThemedViews.BoxesContentView,
			["ContentBackgroundView"] = () => ThemedViews.ContentBackgroundView,
			["ControlsView"] = () => ThemedViews.ControlsView,
			["Fonts"] = () => ThemedViews.Fonts,
			["GameDetailsView"] = () => ThemedViews.GameDetailsView,
			["Images"] = () => ThemedViews.Images,
			["ListContentView"] = () => ThemedViews.ListContentView,
			["MainView"] = () => ThemedViews.MainView,
			["NotificationListView"] = () => ThemedViews.NotificationListView,
			["NotificationView"] = () => ThemedViews.NotificationView,
			["PlatformFiltersDetailsView"] = () => ThemedViews.PlatformFiltersDetailsView,
			["SideBarView"] = () => ThemedViews.SideBarView,
			["WorkingView"] = () => ThemedViews.WorkingView,
		};

		private static readonly Dictionary<string, Func<byte[]>> m_OldViews = new()
		{
			["BoxesContentView"] = () => OldThemedViews.BoxesContentView,
			["ContentBackgroundView"] = () => OldThemedViews.ContentBackgroundView,
			["ControlsView"] = () => OldThemedViews.ControlsView,
			["GameDetailsView"] = () => OldThemedViews.GameDetailsView,
			["ListContentView"] = () => OldThemedViews.ListContentView,
			["MainView"] = () => OldThemedViews.MainView,
			["PlatformFiltersDetailsView"] = () => OldThemedViews.PlatformFiltersDetailsView,
			["SideBarView"] = () => OldThemedViews.SideBarView,
			["WorkingView"] = () => OldThemedViews.WorkingView,
		};

		public static void WriteDefaultTheme(string rootFolder)
		{
			var folder = Path.Combine(rootFolder, "LBThemes", "Default", "Views");
			foreach (var view in m_Views)
			{
				var old = m_OldViews.TryGetValue(view.Key, out var getOld) ? getOld() : null;
				Write(Path.Combine(folder, view.Key + ".xaml"), view.Value(), old);
			}
		}

		public static void WriteDefaultPauseTheme(string rootFolder)
		{
			Write(Path.Combine(rootFolder, "PauseThemes", "Default", "Default.xaml"), (byte[])ThemedViews.ResourceManager.GetObject("PauseView"), null);
		}

		public static void WriteDefaultStartupTheme(string rootFolder)
		{
			var folder = Path.Combine(rootFolder, "StartupThemes", "Default");
			Write(Path.Combine(folder, "Default.xaml"), (byte[])ThemedViews.ResourceManager.GetObject("StartupView"), null);
			Write(Path.Combine(folder, "Default Shutdown.xaml"), (byte[])ThemedViews.ResourceManager.GetObject("ShutdownView"), null);
		}

		private static void Write(string path, byte[] content, byte[] oldContent)
		{
			if (File.Exists(path))
			{
				var existing = File.ReadAllBytes(path);
				if (existing.SequenceEqual(content) || oldContent == null || !existing.SequenceEqual(oldContent))
					return;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, content);
		}
	}
}
