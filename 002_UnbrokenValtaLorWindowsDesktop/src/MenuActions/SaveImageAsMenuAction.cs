/*
 * Copies the selected game's current front or back image file to a path the user picks in a save
 * dialog. Go builds the action from the first selected item, so with no selection Game is null and
 * nothing happens. Any failure while finding, choosing or copying the file is reported as one
 * error message.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Properties;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class SaveImageAsMenuAction : MenuActionBase
	{
		public SaveImageAsMenuAction(Game game) : base(game)
		{
		}

		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				if (Game == null)
				{
					return;
				}

				try
				{
					// ShowBack decides which side is saved. A null result means there is no image,
					// and the action stops silently.
					var fileName = (Game.ShowBack ? Game.GetActualRandomBackImage() : Game.GetActualRandomFrontImage());

					if (fileName == null)
					{
						return;
					}
					
					// The suggested name is the title plus the source extension before it passes
					// through CoerceValidFileName: title Star Quest with a.PNG gives Star
					// Quest.PNG.
					var fileTitle = Game.Title + Path.GetExtension(fileName);
					var dialog = new SaveFileDialog();
					// Extensions are matched case-insensitively, so .JPEG also gets the JPEG
					// filter. An extension not listed here leaves the dialog's filter unset.
					if (fileName.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase))
					{
						dialog.Filter = Strings.LabelJpegBrowseFilter;
					}
					else if (fileName.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
					{
						dialog.Filter = Strings.LabelPngBrowseFilter;
					}
					else if (fileName.EndsWith(".gif", StringComparison.OrdinalIgnoreCase))
					{
						dialog.Filter = Strings.LabelGifBrowseFilter;
					}
					else if (fileName.EndsWith(".wmf", StringComparison.OrdinalIgnoreCase))
					{
						dialog.Filter = Strings.LabelWmfBrowseFilter;
					}
					else if (fileName.EndsWith(".tiff", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith(".tif", StringComparison.OrdinalIgnoreCase))
					{
						dialog.Filter = Strings.LabelTiffBrowseFilter;
					}
					else if (fileName.EndsWith(".emf", StringComparison.OrdinalIgnoreCase))
					{
						dialog.Filter = Strings.LabelEmfBrowseFilter;
					}
					else if (fileName.EndsWith(".bmp", StringComparison.OrdinalIgnoreCase))
					{
						dialog.Filter = Strings.LabelBmpBrowseFilter;
					}

					dialog.FileName = NamingHelper.CoerceValidFileName(fileTitle);

					if (dialog.ShowDialog() != DialogResult.OK)
					{
						return;
					}
					
					// File.Copy without the overwrite flag throws when the target exists, so an
					// existing file at the chosen path is deleted first.
					if (File.Exists(dialog.FileName))
					{
						File.Delete(dialog.FileName);
					}
					
					File.Copy(fileName, dialog.FileName);
				}
				catch (Exception ex)
				{
					MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.ErrorCouldNotSaveImageFile, ex.Message));
				}
			}
		}

		public static void Go()
		{
			new SaveImageAsMenuAction(App.MainViewModel?.ContentViewModel?.SelectedItems?.FirstOrDefault()?.Game).OnSelect();
		}
	}
}
