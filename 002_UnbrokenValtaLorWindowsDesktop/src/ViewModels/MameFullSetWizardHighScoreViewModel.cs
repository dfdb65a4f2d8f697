namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Unbroken.ValtaLor.Properties;

	/// <summary>
	/// MAME full set wizard: whether MAME keeps high scores, i.e. the "hiscore" plugin is switched on in the plugin.ini
	/// beside the chosen MAME executable.
	/// </summary>
	public class MameFullSetWizardHighScoreViewModel : WizardPageViewModelBase
	{
		private Boolean m_EnableHighScores = true;

		public MameFullSetWizardHighScoreViewModel()
		{
			this.Title = Strings.LabelHighScores;
		}

		public String EnableHighScoresLabel => Strings.FieldMameHighScoreSupported;

		public Boolean EnableHighScores
		{
			get { return this.m_EnableHighScores; }
			set
			{
				this.m_EnableHighScores = value;
				this.NotifyOfPropertyChange(() => this.EnableHighScores);
			}
		}

		public override void OnActivated()
		{
		}

		public override void OnCancelled()
		{
		}

		public override void OnDeactivated()
		{
		}

		public override Boolean Validate()
		{
			var emulator = this.WizardViewModel?.GetPage<MameFullSetWizardEmulatorViewModel>()?.Emulator;
			var appPath = String.IsNullOrWhiteSpace(emulator?.ApplicationPath) ? null : FileHelper.GetFullPath(emulator.ApplicationPath);
			var folder = appPath == null ? null : Path.GetDirectoryName(appPath);
			if (folder == null || !Directory.Exists(folder))
			{
				return true;
			}

			try
			{
				SetHiscorePlugin(Path.Combine(folder, "plugin.ini"), this.EnableHighScores);
			}
			catch (Exception ex)
			{
				Root.Logging?.PublishIgnoredException(ex);
			}

			return true;
		}

		/// <summary>Writes "hiscore 1" (or 0) into MAME's plugin.ini, keeping its other lines.</summary>
		internal static void SetHiscorePlugin(String pluginIniPath, Boolean enabled)
		{
			var lines = File.Exists(pluginIniPath) ? File.ReadAllLines(pluginIniPath).ToList() : new List<String>();
			var value = "hiscore                   " + (enabled ? "1" : "0");
			var index = lines.FindIndex(l => l.TrimStart().StartsWith("hiscore ", StringComparison.OrdinalIgnoreCase) || l.Trim().Equals("hiscore", StringComparison.OrdinalIgnoreCase));
			if (index >= 0)
			{
				lines[index] = value;
			}
			else
			{
				lines.Add(value);
			}

			File.WriteAllLines(pluginIniPath, lines);
		}
	}
}
