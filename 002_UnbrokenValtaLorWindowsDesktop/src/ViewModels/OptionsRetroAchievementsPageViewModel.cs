/*
 * Backs the RetroAchievements options page. The constructor loads the stored username, API key and
 * warning flag into editable properties, and Save writes them back to Root.DataManager.Settings.
 * Until Save runs, Username and ApiKey hold unsaved edits, so ConfirmUnsavedCredentials compares
 * them with the stored values before an achievement scan and then either cancels the scan or saves
 * first. Save also decides what happens to stored progress when the username changes. The
 * credential test runs through Threading.PriorityQueue and reports back through TestResults and
 * TestEnabled, which raise change notifications for the view.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public class OptionsRetroAchievementsPageViewModel : OptionsPageViewModelBase
	{
		private bool _DisableCheevoWarning;

		/// <summary>
		/// TestCredentials clears this while a test runs and sets it again in its finally block, so
		/// a second test can't start until the first one ends.
		/// </summary>
		private bool _TestEnabled;


		private string _TestResults;


		/// <summary>
		/// Holds the edited value only; the stored setting changes when Save runs.
		/// </summary>
		public String ApiKey { get; set; }


		public String ApiKeyLabel
		{
			get
			{
				return Strings.LabelApiKey;
			}
		}


		public Boolean DisableCheevoWarnings
		{
			get
			{
				return _DisableCheevoWarning;
			}

			// The setter goes through SetDisableCheevoWarning rather than writing the field.
			// HandleDisableCheevoWarningChanged also updates the field.
			set
			{
				SetDisableCheevoWarning(value);
			}
		}
		

		public String DisableCheevoWarningsLabel
		{
			get
			{
				return Strings.LabelDisableAchievementWarnings;
			}
		}


		public String PageTextPart1
		{
			get
			{
				return Strings.LabelRetroAchievementsOptionsPage1;
			}
		}


		public String PageTextPart2
		{
			get
			{
				return Strings.LabelRetroAchievementsOptionsPage2;
			}
		}


		public String RegisterLabel
		{
			get
			{
				return Strings.LabelClickHereToRegister;
			}
		}


		public String RetrieveKeyLabel
		{
			get
			{
				return Strings.LabelClickHereToRetrieveYourApiKey;
			}
		}


		public String ScanNowLabel
		{
			get
			{
				return Strings.LabelScanNow;
			}
		}


		public String ScanMessage
		{
			get
			{
				return Strings.MessageRetroAchievementsScan;
			}
		}


		public Boolean TestEnabled
		{
			get
			{
				return _TestEnabled;
			}

			set
			{
				_TestEnabled = value;
				NotifyOfPropertyChange(() => TestEnabled);
			}
		}


		public String TestLabel
		{
			get
			{
				return Strings.LabelTest;
			}
		}
		

		public String TestResults
		{
			get
			{
				return _TestResults;
			}

			set
			{
				_TestResults = value;
				NotifyOfPropertyChange(() => TestResults);
			}
		}


		public String Username { get; set; }


		public String UsernameLabel
		{
			get
			{
				return Strings.LabelUsername;
			}
		}


		public OptionsRetroAchievementsPageViewModel() : base(Strings.LabelRetroAchievements)
		{
			TestEnabled = true;
			// Null settings become empty strings, so the bound text boxes always get a string.
			Username = Root.DataManager.Settings.RetroAchievementsUsername ?? String.Empty;
			ApiKey = Root.DataManager.Settings.RetroAchievementsApiKey ?? String.Empty;
			// The field is written directly, so the setter's logic doesn't run during
			// construction.
			_DisableCheevoWarning = Root.DataManager.Settings.DisableCheevoWarnings;
			OnDisableCheevoWarningChanged += HandleDisableCheevoWarningChanged;
			OnBeforeAchievementScan += ConfirmUnsavedCredentials;
		}


		/// <summary>
		/// Runs before an achievement scan. proceed is passed by reference so this handler can veto
		/// the scan, and a veto already made (proceed false) is left as it is.
		/// </summary>
		private void ConfirmUnsavedCredentials(ref Boolean
		                                                                     proceed)
		{
			if (!proceed)
			{
				return;
			}
			
			// Any difference between the edited and stored username or key counts as unsaved. The
			// comparison is ordinal, so a change of case also counts.
			if (
				!String.Equals(Root.DataManager.Settings.RetroAchievementsUsername, 
				               Username) ||
				!String.Equals(Root.DataManager.Settings.RetroAchievementsApiKey, ApiKey))
			{
				// No is the default button. Anything but an explicit Yes cancels the scan rather
				// than scanning with the old stored credentials.
				if (MessageBoxManager.PromptYesNo(
						Strings.MessageRetroAchievementsUnsavedChanges, 
						MessageBoxResult.No) != MessageBoxResult.Yes)
				{
					proceed = false;
					return;
				}
				
				// Save writes every setting on this page, including the warning flag, not only the
				// credentials.
				Save();
			}
		}


		private void HandleDisableCheevoWarningChanged(bool
		                                                        disabled)
		{
			_DisableCheevoWarning = disabled;
			NotifyOfPropertyChange(() => DisableCheevoWarnings);
		}


		public override void Save()
		{
			Root.DataManager.Settings.DisableCheevoWarnings = DisableCheevoWarnings;
			
			// This must be captured before the settings are overwritten below, because afterwards
			// the comparison would always find them equal.
			bool usernameChanged = 
				!String.Equals(Root.DataManager.Settings.RetroAchievementsUsername, Username);
			
			Root.DataManager.Settings.RetroAchievementsUsername = Username;
			Root.DataManager.Settings.RetroAchievementsApiKey = ApiKey;
			
			// A change to the API key alone is stored, but it triggers neither a reset nor a
			// refresh.
			if (!usernameChanged)
			{
				return;
			}
			
			// For example, a new username with an empty key clears stored progress, while a new
			// username with a key queues a full progress update.
			if (String.IsNullOrWhiteSpace(
					Root.DataManager.Settings.RetroAchievementsUsername) ||
				String.IsNullOrWhiteSpace(
					Root.DataManager.Settings.RetroAchievementsApiKey))
			{
				Root.DataManager.ResetRetroAchievementsProgress();
			}
			else
			{
				Threading.Queue(RetroAchievementsApi.UpdateAllGameProgress);
			}
		}


		public void ScanLibrary()
		{
			// The scanner is created only when CheckAchievementScan returns true.
			if (CheckAchievementScan())
			{
				global::ValtaLor.Writers.AchievementScanner scanner = new global::ValtaLor.Writers.AchievementScanner(null, false);
				scanner.OnSelect();
			}
		}
		

		public void TestCredentials()
		{
			// The cursor is created on the calling thread and disposed in the queued work's
			// finally block, so it stays busy until the test ends, even if the test throws.
			WaitCursor waitCursor = new WaitCursor();
			TestResults = Strings.LabelWorking;
			TestEnabled = false;
			Threading.PriorityQueue(() =>
			                                 {
			                                	 try
			                                	 {
			                                		 var success = 
				                                   RetroAchievementsApi.TestCredentials(
				                                   	Username,
				                                   	ApiKey);
			                                		 
			                                		 String result = success
			                                		           ? Strings.LabelSuccessfullyConnectedToRetroAchievements
			                                		           : Strings.LabelInvalidRetroAchievementsCredentials;
			                                		 
			                                		 TestResults = result;
			                                	 }
			                                	 catch (Exception ex)
			                                	 {
			                                		 // The exception message is placed into the localized
			                                		 // error text using the current culture.
			                                		 TestResults = String.Format(
				                                   CultureInfo.CurrentCulture,
				                                   Strings.ErrorCouldNotConnectToRetroAchievements, 
				                                   ex.Message);
			                                	 }
			                                	 finally
			                                	 {
			                                		 waitCursor.Dispose();
			                                		 TestEnabled = true;
			                                	 }
			                                 });
		}
	}
}
