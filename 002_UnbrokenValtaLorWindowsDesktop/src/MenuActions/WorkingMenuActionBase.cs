/*
 * Turns EmuMovies search results into a download list for one game and hands it to
 * BulkImageDownloader.Queue along with the task's duplicate and limit settings. The import variant
 * only fills media the game lacks. The metadata variant can also replace existing media when the
 * download mode is Multiple. Existing images are matched by region paths or by CRC. ROM files are
 * moved or copied into the platform folder, with folders handed to the task. Failures are logged
 * to the task's errors and the source path is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search.EmuMovies;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public abstract partial class WorkingMenuActionBase
		: MenuActionBase
	{
		/// <summary>
		/// Import variant. It only queues media the game lacks. Unlike the metadata variant, it
		/// does not add each parsed CRC to the cached set, so two results with the same CRC in one
		/// call are both queued.
		/// </summary>
		protected void DownloadEmuMovies(Game game, ImportTask task, IEnumerable<EmuMoviesSearchResult> results)
		{
			var themeVideos = new List<EmuMoviesSearchResult>();
			var downloads = new List<BulkImageDownloader.Download>();
			// Maps each image type to the game's existing checksums for that type. A type's
			// checksums are loaded once, on the first image result of that type.
			var existingChecksums = new Dictionary<string, ICollection<uint>>();
			var themeVideoFound = false;

			foreach (var result in results)
			{
				// Results whose media type name was not selected on the task are ignored.
				if (!task.EmuMoviesMediaTypes.Contains(result.MediaType.Name))
					continue;

				switch (result.MediaType.GeneralType)
				{
					case EmuMoviesMediaType.EmuMoviesGeneralType.Image:
						// When the game has a region and already has images of this type for it,
						// the result is skipped. With no region, only the CRC check below applies.
						if (!string.IsNullOrEmpty(game.Region) && game.GetImageFilePaths(result.MediaType.ImageType, game.Region).Length != 0)
							break;

						if(!existingChecksums.ContainsKey(result.MediaType.ImageType))
							existingChecksums.Add(result.MediaType.ImageType, game.GetImageChecksums(result.MediaType.ImageType));

						try
						{
							// The CRC is read as hex, so "1A2B" becomes 6699. The continue here
							// moves to the next result, not just out of the switch. A null, empty,
							// non-hex or over-range CRC throws, and the catch queues the download
							// anyway.
							var resultChecksum = Convert.ToUInt32(result.Crc, 16);
							if (existingChecksums[result.MediaType.ImageType].Contains(resultChecksum))
								continue;

							downloads.Add(new BulkImageDownloader.Download(game.Id, result.DownloadUrl, result.MediaType.ImageType, crc: result.Crc));
						}
						catch
						{
							downloads.Add(new BulkImageDownloader.Download(game.Id, result.DownloadUrl, result.MediaType.ImageType, crc: result.Crc));
						}

						break;
					case EmuMoviesMediaType.EmuMoviesGeneralType.Manual:
						if(string.IsNullOrEmpty(game.GetManualPath()))
							downloads.Add(new BulkImageDownloader.Download(game.Id, result.DownloadUrl, "Manual", crc: result.Crc));

						break;
					case EmuMoviesMediaType.EmuMoviesGeneralType.GameMusic:
						if (string.IsNullOrEmpty(game.GetMusicPath()))
							downloads.Add(new BulkImageDownloader.Download(game.Id, result.DownloadUrl, "Music", crc: result.Crc));

						break;
					case EmuMoviesMediaType.EmuMoviesGeneralType.Video:
						themeVideos.Add(result);
						break;
					case EmuMoviesMediaType.EmuMoviesGeneralType.VideoPack:
						// Only the first VideoPack result can become the theme video, and only if
						// the game has none.
						if (!themeVideoFound && string.IsNullOrEmpty(game.GetThemeVideoPath()))
						{
							downloads.Add(new BulkImageDownloader.Download(game.Id, result.DownloadUrl, VideoTypes.ThemeVideo, crc: result.Crc));
							themeVideoFound = true;
						}

						break;
				}
			}

			// Video results are chosen in a fixed order: VideoSnap first, then
			// 4GP_3DS_GameplayMovies, then A8_Xbox_GameTrailers. Video results with any other name
			// are collected but never picked.
			var themeVideo = themeVideos.FirstOrDefault(v => v.MediaType.Name == "VideoSnap") ?? themeVideos.FirstOrDefault(v => v.MediaType.Name == "4GP_3DS_GameplayMovies") ?? themeVideos.FirstOrDefault(v => v.MediaType.Name == "A8_Xbox_GameTrailers");

			if (themeVideo != null)
			{
				if (string.IsNullOrEmpty(game.GetVideoPath(VideoTypes.VideoSnap)))
					downloads.Add(new BulkImageDownloader.Download(game.Id, themeVideo.DownloadUrl, VideoTypes.VideoSnap, crc: themeVideo.Crc));
			}

			BulkImageDownloader.Queue(game, downloads, task.RemoveRoughDuplicates, task.MediaLimit);
		}

		/// <summary>
		/// Metadata variant. In DownloadMode.Multiple, manual, music, theme video and video snap
		/// downloads are queued even when the game already has them.
		/// </summary>
		protected static void DownloadEmuMovies(Game game, DownloadMetadataTask task, IEnumerable<EmuMoviesSearchResult> results)
		{
			var themeVideos = new List<EmuMoviesSearchResult>();
			var existingChecksums = new Dictionary<string, ICollection<uint>>();
			var themeVideoFound = false;
			var downloads = new List<BulkImageDownloader.Download>();
			foreach (var result in results)
			{
				if (!task.EmuMoviesMediaTypes.Contains(result.MediaType.Name))
					continue;

				switch (result.MediaType.GeneralType)
				{
					case EmuMoviesMediaType.EmuMoviesGeneralType.Image:
						if (!string.IsNullOrEmpty(game.Region) && game.GetImageFilePaths(result.MediaType.ImageType, game.Region).Length != 0)
							break;

						if (!existingChecksums.ContainsKey(result.MediaType.ImageType))
							existingChecksums.Add(result.MediaType.ImageType, game.GetImageChecksums(result.MediaType.ImageType));

						try
						{
							var resultChecksum = Convert.ToUInt32(result.Crc, 16);
							if (existingChecksums[result.MediaType.ImageType].Contains(resultChecksum))
								continue;

							// Recording the CRC means a later result with the same CRC in this
							// call hits the Contains check and is skipped.
							existingChecksums[result.MediaType.ImageType].Add(resultChecksum);
							downloads.Add(new BulkImageDownloader.Download(game.Id, result.DownloadUrl, result.MediaType.ImageType, crc: result.Crc));
						}
						catch
						{
							downloads.Add(new BulkImageDownloader.Download(game.Id, result.DownloadUrl, result.MediaType.ImageType, crc: result.Crc));
						}

						break;
					case EmuMoviesMediaType.EmuMoviesGeneralType.Manual:
						// In Multiple mode the current manual file is deleted and ManualPath
						// cleared before the new one is queued. The existing file is gone even if
						// the download later fails.
						if (string.IsNullOrEmpty(game.GetManualPath()) || task.DownloadMode == DownloadMode.Multiple)
						{
							// Delete old manual if necessary
							var f = game.GetManualPath();
							if (!string.IsNullOrEmpty(f) && File.Exists(f.GetFullPath()))
								File.Delete(f.GetFullPath());

							game.ManualPath = string.Empty;
							downloads.Add(new BulkImageDownloader.Download(game.Id, result.DownloadUrl, "Manual", crc: result.Crc));
						}

						break;
					case EmuMoviesMediaType.EmuMoviesGeneralType.GameMusic:
						if (string.IsNullOrEmpty(game.GetMusicPath()) || task.DownloadMode == DownloadMode.Multiple)
						{
							// Delete old music if necessary
							var f = game.GetMusicPath();
							if (!string.IsNullOrEmpty(f) && File.Exists(f.GetFullPath()))
								File.Delete(f.GetFullPath());

							// Same pattern as the manual branch, applied to the music file and
							// MusicPath.
							game.MusicPath = string.Empty;
							downloads.Add(new BulkImageDownloader.Download(game.Id, result.DownloadUrl, "Music", crc: result.Crc));
						}

						break;
					case EmuMoviesMediaType.EmuMoviesGeneralType.Video:
						themeVideos.Add(result);
						break;
					case EmuMoviesMediaType.EmuMoviesGeneralType.VideoPack:
						// The first VideoPack result that qualifies sets the flag, so later packs
						// are ignored in either mode.
						if (themeVideoFound)
							break;

						if (string.IsNullOrEmpty(game.GetThemeVideoPath()) || task.DownloadMode == DownloadMode.Multiple)
						{
							downloads.Add(new BulkImageDownloader.Download(game.Id, result.DownloadUrl, VideoTypes.ThemeVideo, crc: result.Crc));
							themeVideoFound = true;
						}

						break;
				}
			}

			var themeVideo = themeVideos.FirstOrDefault(v => v.MediaType.Name == "VideoSnap") ?? themeVideos.FirstOrDefault(v => v.MediaType.Name == "4GP_3DS_GameplayMovies") ?? themeVideos.FirstOrDefault(v => v.MediaType.Name == "A8_Xbox_GameTrailers");

			// Video Snap Videos
			if (themeVideo != null)
			{
				// No existing snap file is deleted here, even in Multiple mode.
				if (task.DownloadMode == DownloadMode.Multiple || string.IsNullOrEmpty(game.GetVideoPath(VideoTypes.VideoSnap)))
					downloads.Add(new BulkImageDownloader.Download(game.Id, themeVideo.DownloadUrl, VideoTypes.VideoSnap, crc: themeVideo.Crc));
			}

			BulkImageDownloader.Queue(game, downloads, task.RemoveRoughDuplicates, task.MediaLimit);
		}

		/// <summary>
		/// The parameters are typed as object and cast inside. The task must be a RomImportTask
		/// that is also an ImportTask. A path that is a directory is passed to MoveOrCopyRomFolder;
		/// anything else is treated as a single file.
		/// </summary>
		private static string MoveOrCopyRomFile(object task, object game, object romPath, object platform)
		{
			try
			{
				if (!Directory.Exists((string)romPath))
				{
					var folder = Root.DataManager.GetPlatformFolder((string)platform).GetFullPath();
					if (((RomImportTask)task).CopyToSubfolders)
					{
						var directoryName = ((Game)game).Title;
						if (((Game)game).ReleaseDate.HasValue)
							directoryName += " [" + ((Game)game).ReleaseDate.Value.Year.ToString(CultureInfo.InvariantCulture) + "]";

						folder = Path.Combine(folder, directoryName.CoerceValidFileName());
					}

					if (!Directory.Exists(folder))
						Paths.CreateDirectory(folder);

					// A null file name throws, and the outer catch turns this into a logged error.
					var uri = Path.Combine(folder, Path.GetFileName((string)romPath) ?? throw new InvalidOperationException());
					// A name clash gives the ROM an incremented file name rather than overwriting
					// the existing file.
					if (File.Exists(uri))
						uri = uri.GetIncrementedFileName();

					// Both the destination and the source are registered with the directory
					// monitor before the file is touched, so the move or copy is not picked up as
					// a new game file.
					App.GameDirectoryMonitor.IgnoreFile(uri);
					App.GameDirectoryMonitor.IgnoreFile((string)romPath);
					// Every copy mode other than Copy moves the file.
					if (((ImportTask)task).CopyMode != ImportCopyMode.Copy)
						File.Move((string)romPath, uri);
					else
						File.Copy((string)romPath, uri);

					if (((RomImportTask)task).CopyAllFilesWithSameNames)
					{
						// Finds sibling files sharing the ROM's base name, such as game.cue next
						// to game.bin. The ROM itself is excluded by comparing full paths.
						var strs = Paths.GetFolderFiles(Path.GetDirectoryName(((string)romPath).GetFullPath()), Path.GetFileNameWithoutExtension((string)romPath) + ".*", SearchOption.TopDirectoryOnly);
						foreach (var str in strs)
						{
							if (str == ((string)romPath).GetFullPath())
								continue;

							// Siblings take the destination's base name, so they stay paired with
							// the ROM even after it was renamed by incrementing.
							var str1 = Path.Combine(folder, $"{Path.GetFileNameWithoutExtension(uri)}{Path.GetExtension(str)}");
							App.GameDirectoryMonitor.IgnoreFile(str1);
							App.GameDirectoryMonitor.IgnoreFile(str);
							if (((ImportTask)task).CopyMode != ImportCopyMode.Copy)
								File.Move(str, str1);
							else
								File.Copy(str, str1);
						}
					}

					return uri;
				}
				else
				{
					return MoveOrCopyRomFolder(task, game, romPath, platform);
				}
			}
			catch (Exception exception)
			{
				// The original path is returned, so the caller continues with the source location.
				App.MainViewModel.WorkingViewModel.AddError((task as ImportTask).Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorUnableToMoveOrCopyRomFile, romPath, exception.Message));
				return (string)romPath;
			}
		}

		private static string MoveOrCopyRomFolder(object task, object game, object folderPath, object platform)
		{
			try
			{
				// The task performs the folder move or copy using the same directory monitor.
				return ((RomImportTask)task).MoveOrCopyRomFolder((string)folderPath, (string)platform, App.GameDirectoryMonitor);
			}
			catch (Exception exception)
			{
				App.MainViewModel.WorkingViewModel.AddError((task as ImportTask).Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorUnableToMoveOrCopyRomFile, folderPath, exception.Message));
				return (string)folderPath;
			}
		}

		/// <summary>
		/// Picks one file from a list. An empty list gives null and a single entry is returned as
		/// is. Otherwise the first name ending in "Metadata.txt" wins, then the first ".emu" file,
		/// then the first entry, all compared case-insensitively. For ["a.zip", "b.EMU"] the result
		/// is "b.EMU".
		/// </summary>
		internal static string GetPreferredFile(IReadOnlyList<string> files)
		{
			if (files.Count == 0)
			{
				return null;
			}
			else if (files.Count == 1)
			{
				return files[0];
			}
			else
			{
				var strs = files.FirstOrDefault((string e) => e.EndsWith("Metadata.txt", StringComparison.InvariantCultureIgnoreCase));
				if (!string.IsNullOrEmpty(strs))
				{
					return strs;
				}
				else
				{
					strs = files.FirstOrDefault((string e) => e.EndsWith(".emu", StringComparison.InvariantCultureIgnoreCase));
					return string.IsNullOrEmpty(strs) ? files[0] : strs;
				}
			}
		}
	}
}
