/*
 * Asks what the arcade platform should be called, defaulting to Arcade and offering the existing
 * platform names as choices. Validate rejects a blank name, and the install page passes Platform
 * to the MAME installer.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	using System;
	using System.Collections.Generic;

	using Caliburn.Micro;

	using Unbroken.ValtaLor.Properties;

	public class MameFullSetWizardPlatformSelectViewModel : WizardPageViewModelBase
	{
		private System.Windows.Controls.ComboBox m_PlatformsBox;

		public String PageContent
		{
			get { return Strings.LabelMameFullSetPlatformSelectContent; }
		}

		public String Platform
		{
			get { return this.m_Platform; }
			set { this.m_Platform = value; }
		}
		private String m_Platform;
		public BindableCollection<String> Platforms
		{
			get { return this.m_Platforms; }
		}
		private readonly BindableCollection<String> m_Platforms;

		public MameFullSetWizardPlatformSelectViewModel()
		{
			this.Title = Strings.LabelWhatWouldYouLikeToCallArcade;
			this.Platform = "Arcade";
			this.m_Platforms = new BindableCollection<String>();

			// Emulated, unemulated and logical-construct platforms are included; a null or empty
			// result leaves the list empty.
			Unbroken.CaseInsensitiveStringCollection platforms = Root.DataManager.GetAllPlatforms(
				emulated: true, unemulated: true, highscores: false, mobygames: false, metadata: false, media: false, music: false,
				logicalConstructs: true, metadataFiles: false, ver: false);
			if (platforms != null && platforms.Count != 0)
			{
				this.Platforms.AddRange(platforms);
				return;
			}
		}
		public override void AttachView(Object view, Object context = null)
		{
			base.AttachView(view, context);
			if (view is System.Windows.DependencyObject dependedObject)
			{
				// The combo box is found by the name PlatformsBox in the view's logical tree and
				// kept only so that Validate can focus it. If it isn't found, the focus step is
				// skipped.
				if (System.Windows.LogicalTreeHelper.FindLogicalNode(dependedObject, "PlatformsBox") is System.Windows.Controls.ComboBox box)
				{
					this.m_PlatformsBox = box;
				}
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
			// Names made only of whitespace count as blank.
			if (String.IsNullOrWhiteSpace(this.Platform))
			{
				MessageBoxManager.ShowError(this.WizardViewModel.Window, Strings.ErrorPleaseSpecifyPlatform);
				this.m_PlatformsBox?.Focus();
				return false;
			}

			return true;
		}
	}
}
