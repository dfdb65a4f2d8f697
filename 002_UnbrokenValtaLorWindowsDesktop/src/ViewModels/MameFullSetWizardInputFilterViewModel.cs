/*
 * Holds the wizard page where the user chooses which MAME games to leave out by control type and
 * which playlists to create. Each option is a plain field-backed property that raises no change
 * notification of its own, so the bulk check and uncheck methods call Refresh afterwards to make
 * the bound view show the new values. On activation the page reads the filter page's
 * SkipRequiresChd flag to decide whether the CHD playlist option is offered. The parse page later
 * reads the skip flags and MaxButtonsValue from this page when it builds the game list.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	using System;
	using System.Windows;

	using Caliburn.Micro;

	using Unbroken.ValtaLor.Properties;
	using Unbroken.ValtaLor.Windows.Data;

	public class MameFullSetWizardInputFilterViewModel : WizardPageViewModelBase
	{
		public String CheckAllLabel
		{
			get { return Strings.LabelCheckAll; }
		}

		/// <summary>
		/// Playlist options start checked, while every skip option below starts unchecked.
		/// </summary>
		private Boolean m_CreateChdPlaylist = true;
		public Boolean CreateChdPlaylist
		{
			get { return this.m_CreateChdPlaylist; }
			set { this.m_CreateChdPlaylist = value; }
		}
		public String CreateChdPlaylistLabel
		{
			get { return Strings.LabelCreateChdPlaylist; }
		}
		private Visibility m_CreateChdPlaylistVisibility;
		public Visibility CreateChdPlaylistVisibility
		{
			get { return this.m_CreateChdPlaylistVisibility; }
			set { this.m_CreateChdPlaylistVisibility = value; }
		}

		private Boolean m_CreatePlayerCountPlaylists = true;
		public Boolean CreatePlayerCountPlaylists
		{
			get { return this.m_CreatePlayerCountPlaylists; }
			set { this.m_CreatePlayerCountPlaylists = value; }
		}
		public String CreatePlayerCountPlaylistsLabel
		{
			get { return Strings.LabelCreatePlaylistsForMamePlayers; }
		}

		public String CreatePlaylistsLabel
		{
			get { return Strings.LabelCreatePlaylists; }
		}

		private Boolean m_CreateGenrePlaylists = true;
		public Boolean CreateGenrePlaylists
		{
			get { return this.m_CreateGenrePlaylists; }
			set { this.m_CreateGenrePlaylists = value; }
		}
		public String CreateGenrePlaylistsLabel
		{
			get { return Strings.LabelCreatePlaylistsForMameGenres; }
		}
		private Boolean m_CreateScreenOrientationPlaylists = true;
		public Boolean CreateScreenOrientationPlaylists
		{
			get { return this.m_CreateScreenOrientationPlaylists; }
			set { this.m_CreateScreenOrientationPlaylists = value; }
		}
		public String CreateScreenOrientationPlaylistsLabel
		{
			get { return Strings.LabelCreateVerticallyOrientatedPlaylist; }
		}
		private Boolean m_CreateSubcategoryPlaylists = true;
		public Boolean CreateSubcategoryPlaylists
		{
			get { return this.m_CreateSubcategoryPlaylists; }
			set { this.m_CreateSubcategoryPlaylists = value; }
		}

		public String CreateSubcategoryPlaylistsLabel
		{
			get { return Strings.LabelCreatePlaylistsForMameSubcategories; }
		}

		/// <summary>
		/// Only used when SkipButtonsGames is true: the parse page then passes it as the button
		/// limit, and otherwise passes null so no button filter applies. Defaults to 8.
		/// </summary>
		private Int32 m_MaxButtonsValue = 8;
		public Int32 MaxButtonsValue
		{
			get { return this.m_MaxButtonsValue; }
			set { this.m_MaxButtonsValue = value; }
		}

		private Boolean m_SkipButtonsGames;
		public Boolean SkipButtonsGames
		{
			get { return this.m_SkipButtonsGames; }
			set { this.m_SkipButtonsGames = value; }
		}
		public String SkipButtonsLabel
		{
			get { return Strings.LabelSkipGamesWithMoreButtons; }
		}

		private Boolean m_SkipDoubleJoyGames;
		public Boolean SkipDoubleJoyGames
		{
			get { return this.m_SkipDoubleJoyGames; }
			set { this.m_SkipDoubleJoyGames = value; }
		}
		public String SkipDoubleJoyLabel
		{
			get { return Strings.LabelSkipDoubleJoyGames; }
		}

		public String SkipGamesLabel
		{
			get { return Strings.LabelControllerSupport; }
		}

		private Boolean m_SkipLightGunGames;
		public Boolean SkipLightGunGames
		{
			get { return this.m_SkipLightGunGames; }
			set { this.m_SkipLightGunGames = value; }
		}
		public String SkipLightGunLabel
		{
			get { return Strings.LabelSkipLightGunGames; }
		}
		private Boolean m_SkipSpinnerGames;
		public Boolean SkipSpinnerGames
		{
			get { return this.m_SkipSpinnerGames; }
			set { this.m_SkipSpinnerGames = value; }
		}
		public String SkipSpinnerLabel
		{
			get { return Strings.LabelSkipSpinnerGames; }
		}
		private Boolean m_SkipTrackballGames;
		public Boolean SkipTrackballGames
		{
			get { return this.m_SkipTrackballGames; }
			set { this.m_SkipTrackballGames = value; }
		}
		public String SkipTrackballGamesLabel
		{
			get { return Strings.LabelSkipTrackballGames; }
		}
		private Boolean m_SkipWheelGames;
		public Boolean SkipWheelGames
		{
			get { return this.m_SkipWheelGames; }
			set { this.m_SkipWheelGames = value; }
		}
		public String SkipWheelGamesLabel
		{
			get { return Strings.LabelSkipWheelGames; }
		}

		public String UncheckAllLabel
		{
			get { return Strings.LabelUncheckAll; }
		}

		public MameFullSetWizardInputFilterViewModel()
		{
			this.Title = Strings.LabelHowWouldYouLikeToFilterGames;
		}
		/// <summary>
		/// Turns on all six control-type skip flags at once. MaxButtonsValue is left as it is, so
		/// the buttons filter uses whatever limit was last set.
		/// </summary>
		public void CheckFilters()
		{
			this.SkipWheelGames = true;
			this.SkipTrackballGames = true;
			this.SkipSpinnerGames = true;
			this.SkipLightGunGames = true;
			this.SkipDoubleJoyGames = true;
			this.SkipButtonsGames = true;
			// Needed because the setters raise no property-changed event; without it the
			// checkboxes would keep showing their old state.
			this.Refresh();
		}
		public void CheckPlaylists()
		{
			this.CreateSubcategoryPlaylists = true;
			this.CreateScreenOrientationPlaylists = true;
			this.CreatePlayerCountPlaylists = true;
			this.CreateGenrePlaylists = true;
			this.CreateChdPlaylist = true;
			this.Refresh();
		}
		/// <summary>
		/// When the filter page skips games that need a CHD, the CHD playlist option is forced off
		/// and collapsed; otherwise it is shown again. Showing it does not turn the flag back on,
		/// so a value cleared here stays false until the user or CheckPlaylists sets it. A missing
		/// wizard or filter page counts as not skipping.
		/// </summary>
		public override void OnActivated()
		{
			if (this.WizardViewModel?.GetPage<MameFullSetWizardFilterViewModel>()?.SkipRequiresChd == true)
			{
				this.CreateChdPlaylist = false;
				this.CreateChdPlaylistVisibility = Visibility.Collapsed;
			}
			else
			{
				this.CreateChdPlaylistVisibility = Visibility.Visible;
			}
			this.Refresh();
		}
		public override void OnCancelled()
		{
		}
		public override void OnDeactivated()
		{
		}
		/// <summary>
		/// Mirror of CheckFilters: clears the six skip flags and leaves MaxButtonsValue untouched.
		/// </summary>
		public void UncheckFilters()
		{
			this.SkipWheelGames = false;
			this.SkipTrackballGames = false;
			this.SkipSpinnerGames = false;
			this.SkipLightGunGames = false;
			this.SkipDoubleJoyGames = false;
			this.SkipButtonsGames = false;
			this.Refresh();
		}
		/// <summary>
		/// Clears all five playlist flags, including the CHD flag even while its checkbox is
		/// collapsed.
		/// </summary>
		public void UncheckPlaylists()
		{
			this.CreateSubcategoryPlaylists = false;
			this.CreateScreenOrientationPlaylists = false;
			this.CreatePlayerCountPlaylists = false;
			this.CreateGenrePlaylists = false;
			this.CreateChdPlaylist = false;
			this.Refresh();
		}
		/// <summary>
		/// Every combination of options is accepted, so this page never stops the wizard from
		/// advancing.
		/// </summary>
		public override Boolean Validate() { return true; }
	}
}
