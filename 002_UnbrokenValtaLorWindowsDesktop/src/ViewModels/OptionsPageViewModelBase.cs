/*
 * Base for options pages: it stores a title, requires subclasses to implement Save, and on
 * AttachView wires each Hyperlink in the view to open a web link chosen by the hyperlink's
 * CommandParameter string. Static events let pages announce login-state changes and a warning
 * toggle, and let listeners veto an achievement scan through a ref flag. Because these events are
 * static, they are shared by all pages and outlive any single instance.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public abstract class OptionsPageViewModelBase : ViewModelBase
	{
		public enum LoginState
		{
			LoggedOut,
			LogInExpired,
			LoggedIn,
		}

		public static event Action<LoginState> AmazonLoginStatusChanged;
		public static event Action<LoginState> EaLoginStatusChanged;
		public static event Action<LoginState> EpicGamesLoginStatusChanged;
		public static event Action<bool> OnDisableCheevoWarningChanged;
		public static event Action<LoginState> XboxLoginStatusChanged;
		public static event AchievementScanHandler OnBeforeAchievementScan;
		private bool _HyperlinksHaveEvents;
		private readonly string _title;

		/// <summary>
		/// Asset.Protect is called again on every read; a true result also collapses the premium
		/// prompt through PremiumVisibility.
		/// </summary>
		public bool IsPremium => global::ValtaLor.Identifiers.Asset.Protect();

		public string PremiumLinkLabel => Unbroken.ValtaLor.Properties.Strings.LabelPremiumLink;
		public string PremiumMessage => Unbroken.ValtaLor.Properties.Strings.LabelPremiumMessage;
		public Visibility PremiumVisibility => global::ValtaLor.Identifiers.Asset.Protect() ? Visibility.Collapsed : Visibility.Visible;


		public string PrivacyPolicyLinkLabel => Unbroken.ValtaLor.Properties.Strings.LabelPrivacyPolicyLink;

		public string Title => _title;

		/// <summary>
		/// The flag is passed by ref so each handler can overwrite the caller's decision.
		/// </summary>
		public delegate void AchievementScanHandler(ref bool fireScan);

		/// <summary>
		/// Only the warning and scan events are reset; the four login-status events keep their
		/// subscribers.
		/// </summary>
		public static void ClearEvents()
		{
			OnDisableCheevoWarningChanged = null;
			OnBeforeAchievementScan = null;
		}

		private void HookUpHyperlinkEvents()
		{
			if (View == null)
			{
				return;
			}

			var hyperlinks = GetVisuals(View).OfType<Hyperlink>();

			// The flag is set even if the view has no hyperlinks, so later calls on this instance
			// add no Click handlers and repeated attaches do not stack duplicates.
			if (_HyperlinksHaveEvents)
			{
				return;
			}

			_HyperlinksHaveEvents = true;

			foreach (var hyperlink in hyperlinks)
			{
				// Each handler reads CommandParameter when it is clicked; a missing, non-string or
				// unlisted parameter matches no case and does nothing.
				hyperlink.Click += (sender, args) =>
				{
					switch (hyperlink.CommandParameter as string)
					{
						case "ObsLink":
							Root.OpenWebLink("https://obsproject.com/");
							break;

						case "Hi2TxtLink":
							Root.OpenWebLink("http://hi2txt.example/hi2txt/");
							break;

						case "PremiumLink":
							Root.OpenWebLink("https://www.gamelauncher.example/premium");
							break;

						case "SteamApiKeyLink":
							Root.OpenWebLink("http://steamcommunity.com/dev/apikey");
							break;

						case "TutorialLink":
							Root.OpenWebLink("https://www.youtube.com/watch?v=-ITLlnxDli0");
							break;

						case "PrivacyPolicy":
							Root.OpenWebLink("https://www.gamelauncher.example/PrivacyPolicy");
							break;

						case "RetroAchievementsCreateAccount":
							Root.OpenWebLink("http://retroachievements.org/createaccount.php");
							break;
						case "RetroAchievementsRetrieveKey":
							Root.OpenWebLink("http://retroachievements.org/controlpanel.php");
							break;
						case "EmuMoviesLink":
							Root.OpenWebLink("http://emumovies.com/");
							break;
					}
				};
			}
		}

		protected OptionsPageViewModelBase(string title)
		{
			_title = title;
		}

		public virtual void OnPageEnter()
		{
		}

		public virtual void OnPageLeave()
		{
		}

		public override void AttachView(object view, object context = null)
		{
			base.AttachView(view, context);

			if (View == null)
			{
				return;
			}

			// Runs only after base.AttachView has set a non-null View.
			HookUpHyperlinkEvents();
		}

		protected void ChangeAmazonLoginStatus(LoginState state)
		{
			// Raising with no subscribers is a no-op, and every subscriber hears the change
			// whichever page raised it.
			AmazonLoginStatusChanged?.Invoke(state);
		}

		protected void ChangeEaLoginStatus(LoginState state)
		{
			EaLoginStatusChanged?.Invoke(state);
		}

		protected void ChangeEpicGamesLoginStatus(LoginState state)
		{
			EpicGamesLoginStatusChanged?.Invoke(state);
		}

		protected void ChangeXboxLoginStatus(LoginState state)
		{
			XboxLoginStatusChanged?.Invoke(state);
		}

		public void SetDisableCheevoWarning(bool value)
		{
			OnDisableCheevoWarningChanged?.Invoke(value);
		}

		public static bool CheckAchievementScan()
		{
			// The result starts true, and handlers run in subscription order, each able to change
			// it, so the last write wins. With no subscribers it returns true, and if a single
			// handler sets it false, it returns false.
			var fireScan = true;
			OnBeforeAchievementScan?.Invoke(ref fireScan);
			return fireScan;
		}

		public abstract void Save();
	}
}
