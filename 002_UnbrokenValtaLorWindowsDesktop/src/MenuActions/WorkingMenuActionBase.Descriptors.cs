using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	// The small helpers that WorkingMenuActionBase.GetGame.cs calls under their renamed names
	// (lambda bodies of its Select/Where calls and the GOG start-file choice).
	public abstract partial class WorkingMenuActionBase
	{
		private static readonly string[] NonGameShortcutWords = { "manual", "documentation", "uninstall", "support", "readme", "website", "settings", "config" };

		// The GOG game's start shortcut among the .lnk files of its folder: the first one
		// that is not a manual, uninstaller or support link (shortest path first, i.e. the top folder).
		private static string GetGogStartShortcut(IEnumerable<string> executableFiles)
		{
			var files = executableFiles?.Where(f => !string.IsNullOrWhiteSpace(f)).ToList() ?? new List<string>();
			if (files.Count == 0)
				return null;

			var candidates = files
				.Where(f => !NonGameShortcutWords.Any(w => Path.GetFileNameWithoutExtension(f).IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0))
				.OrderBy(f => f.Count(c => c == Path.DirectorySeparatorChar || c == Path.AltDirectorySeparatorChar))
				.ToList();

			return candidates.FirstOrDefault() ?? GetPreferredFile(files);
		}

		// MAME data for one file of a combined rom set (UseMameData, no copy).
		private static MameFileResult GetCombinedMameFileResult(string filePath)
		{
			return LocalDb.GetMameFileResult(filePath, false, null);
		}

		// MAME data for one file of a combined rom set (UseMameData, files copied or moved).
		private static MameFileResult GetCombinedMameFileResultForCopy(string filePath)
		{
			return LocalDb.GetMameFileResult(filePath, false, null);
		}

		// One file of a combined (multi-disc / multi-version) rom set, no copy.
		private static RomFile CreateCombinedRomFile(string filePath)
		{
			return new RomFile(Path.GetFileNameWithoutExtension(filePath), filePath, null, null);
		}

		// One file of a combined rom set, files copied or moved.
		private static RomFile CreateCombinedRomFileForCopy(string filePath)
		{
			return new RomFile(Path.GetFileNameWithoutExtension(filePath), filePath, null, null);
		}

		// The additional applications of an existing GOG game that belong to GOG (refreshed on re-import).
		private static bool IsGogAdditionalApplication(AdditionalApplicationBase app)
		{
			return app is AdditionalApplication gogApp && !string.IsNullOrWhiteSpace(gogApp.GogAppId);
		}
	}
}
