// Stand-in for Microsoft.WindowsAPICodePack's CommonOpenFileDialog and CommonFileDialogResult (served by no registry here), done with the WinForms dialogs.
using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using Forms = System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs;

/// <summary>How a common file dialog was closed.</summary>
public enum CommonFileDialogResult
{
	Ok,
	Cancel,
}

/// <summary>Lets the user pick a folder (<see cref="IsFolderPicker"/>) or a file; the choice is in <see cref="FileName"/>.</summary>
public class CommonOpenFileDialog
{
	public string Title { get; set; }

	/// <summary>Picks a folder rather than a file.</summary>
	public bool IsFolderPicker { get; set; }

	/// <summary>Kept for the callers; the WinForms dialogs keep no recent-files list of their own.</summary>
	public bool AddToMostRecentlyUsedList { get; set; }

	/// <summary>Kept for the callers; the WinForms dialogs only offer file-system items.</summary>
	public bool AllowNonFileSystemItems { get; set; }

	public bool EnsureFileExists { get; set; }

	public bool EnsurePathExists { get; set; }

	public bool EnsureReadOnly { get; set; }

	public bool EnsureValidNames { get; set; }

	public bool Multiselect { get; set; }

	/// <summary>Kept for the callers; the WinForms dialogs always show the places list.</summary>
	public bool ShowPlacesList { get; set; }

	/// <summary>The folder the dialog opens in.</summary>
	public string InitialDirectory { get; set; }

	/// <summary>The folder the dialog opens in when <see cref="InitialDirectory"/> is not set.</summary>
	public string DefaultDirectory { get; set; }

	/// <summary>The chosen folder or file (the first one when several were chosen).</summary>
	public string FileName { get; private set; }

	/// <summary>Shows the dialog over the window (none: over the active one) and returns how it was closed.</summary>
	public CommonFileDialogResult ShowDialog(Window ownerWindow)
	{
		var owner = ownerWindow != null ? new OwnerHandle(new WindowInteropHelper(ownerWindow).Handle) : null;
		var startDirectory = !string.IsNullOrEmpty(InitialDirectory) ? InitialDirectory : DefaultDirectory;

		if (IsFolderPicker)
		{
			using var folderDialog = new Forms.FolderBrowserDialog
			{
				Description = Title ?? string.Empty,
				ShowNewFolderButton = true,
			};
			if (!string.IsNullOrEmpty(startDirectory) && Directory.Exists(startDirectory))
				folderDialog.SelectedPath = startDirectory;
			if (folderDialog.ShowDialog(owner) != Forms.DialogResult.OK)
				return CommonFileDialogResult.Cancel;
			FileName = folderDialog.SelectedPath;
			return CommonFileDialogResult.Ok;
		}

		using var fileDialog = new Forms.OpenFileDialog
		{
			Title = Title,
			InitialDirectory = startDirectory ?? string.Empty,
			CheckFileExists = EnsureFileExists,
			CheckPathExists = EnsurePathExists,
			ReadOnlyChecked = EnsureReadOnly,
			ValidateNames = EnsureValidNames,
			Multiselect = Multiselect,
		};
		if (fileDialog.ShowDialog(owner) != Forms.DialogResult.OK)
			return CommonFileDialogResult.Cancel;
		FileName = fileDialog.FileName;
		return CommonFileDialogResult.Ok;
	}

	private sealed class OwnerHandle : Forms.IWin32Window
	{
		public OwnerHandle(IntPtr handle) => Handle = handle;

		public IntPtr Handle { get; }
	}
}
