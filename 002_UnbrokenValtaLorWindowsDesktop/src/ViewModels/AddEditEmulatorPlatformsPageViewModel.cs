using System.Linq;
using System.Text.RegularExpressions;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>The platforms the emulator plays, each with its command line (and RetroArch core) and whether it is the platform's default emulator.</summary>
public class AddEditEmulatorPlatformsPageViewModel : AddEditEmulatorPageViewModelBase
{
	/// <summary>One platform row of the page.</summary>
	public class PlatformRecord : PropertyChangedBase
	{
		public string PlatformName { get; set; }

		/// <summary>The RetroArch core (the "-L cores\name.dll" part of the command line), null for other emulators.</summary>
		public string Core { get; set; }

		public string CommandLine { get; set; }

		public bool IsDefault { get; set; }
	}

	private static readonly Regex CorePattern = new Regex(@"^\s*-L\s+""?cores[\\/](?<core>[^""\s]+?)\.dll""?\s*", RegexOptions.IgnoreCase);

	public AddEditEmulatorPlatformsPageViewModel()
		: base(Strings.LabelPlatforms)
	{
	}

	public BindableCollection<PlatformRecord> Platforms { get; } = new BindableCollection<PlatformRecord>();

	/// <summary>The names a row can take: the library's platforms and the games database's, as the import wizard offers them.</summary>
	public BindableCollection<string> PlatformNames { get; } = new BindableCollection<string>();

	public string PlatformLabel => Strings.FieldPlatform;

	public string CoreLabel => Strings.LabelCoreColon.TrimEnd(':');

	public string CommandLineLabel => Strings.LabelCommandLineParameters;

	public string DefaultLabel => Strings.LabelDefaultEmulatorBasic;

	public override void OnFormLoad(AddEditEmulatorViewModel rootModel)
	{
		PlatformNames.AddRange(Root.DataManager.GetAllPlatformsWithDefaults(true));
		foreach (var platform in rootModel.Emulator.Platforms)
		{
			var match = CorePattern.Match(platform.CommandLine ?? string.Empty);
			Platforms.Add(new PlatformRecord
			{
				PlatformName = platform.Platform,
				Core = match.Success ? match.Groups["core"].Value : null,
				CommandLine = match.Success ? platform.CommandLine.Substring(match.Length) : platform.CommandLine,
				IsDefault = platform.IsDefault
			});
		}

		if (rootModel.IsAddingEmulator && !string.IsNullOrWhiteSpace(rootModel.OpenToPlatform) && Platforms.Count == 0)
		{
			Platforms.Add(new PlatformRecord { PlatformName = rootModel.OpenToPlatform.Trim(), IsDefault = true });
		}
	}

	public override bool ValidateValues() => true;

	public override void Save(Emulator emulator)
	{
		emulator.Platforms = Platforms
			.Where(p => !string.IsNullOrWhiteSpace(p.PlatformName))
			.Select(p => new EmulatorPlatform
			{
				Emulator = emulator.Id,
				Platform = p.PlatformName.Trim(),
				CommandLine = string.IsNullOrWhiteSpace(p.Core) ? p.CommandLine : ($"-L \"cores\\{p.Core}.dll\" " + (p.CommandLine ?? string.Empty)).Trim(),
				IsDefault = p.IsDefault
			})
			.ToList();
		Root.DataManager.KeepOneDefaultEmulator(emulator);
	}
}
