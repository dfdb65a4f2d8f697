/*
 * Holds a game's details for display: two images loaded on first read and then cached, localized
 * label strings, a star rating that notifies on change, and the backing fields the rest of the
 * class uses. ShouldLoadMedia decides whether media may load. It returns false once the instance
 * is disposed; otherwise it returns true when this instance is the main view model's current
 * details view, is shown in its own window, or an optional callback reports it active. The two
 * image getters store the first bitmap they build in a field. They return null without storing
 * anything when the instance is disposed, no game is set or no usable path is found, so the next
 * read tries again.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public partial class GameDetailsViewModel : ViewModelBase
	{
		/// <summary>
		/// Callers can check this before loading media. It returns false after disposal whatever
		/// the other conditions are, and true when any one of the three activity checks passes.
		/// </summary>
		internal bool ShouldLoadMedia()
		{
			if (this.isDisposed)
			{
				return false;
			}
			// The checks are evaluated left to right and stop at the first true one. If
			// isActiveCheck is null, null == true is false, so a missing callback counts as
			// inactive rather than throwing.
			return App.MainViewModel.GameDetailsViewModel == this || this.IsInWindow || this.isActiveCheck?.Invoke() == true;
		}

		public ImageSource GameBackgroundImage
		{
			get
			{
				// A non-null field means an earlier read already built the bitmap, and that bitmap
				// is returned as is, with no new random path chosen.
				if (this.gameBackgroundImage == null)
				{
					if (!this.isDisposed && this.Game != null)
					{
						bool flag;
						// Even when a path comes back, the out flag being true makes the getter
						// skip loading and return null.
						string actualRandomBackgroundImagePath = this.Game.GetActualRandomBackgroundImagePath(out flag);
						if (!string.IsNullOrWhiteSpace(actualRandomBackgroundImagePath) && !flag)
						{
							BitmapImage bitmapImage = new BitmapImage();
							bitmapImage.BeginInit();
							bitmapImage.UriSource = new Uri(actualRandomBackgroundImagePath);
							// OnLoad decodes the whole file during EndInit, so the file is not
							// kept open afterwards. IgnoreImageCache makes WPF read the file again
							// instead of reusing an image it cached earlier for the same URI.
							bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
							bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
							bitmapImage.EndInit();
							// Freezing makes the bitmap read-only, so it can be shared with other
							// threads and with bindings without copies.
							bitmapImage.Freeze();
							this.gameBackgroundImage = bitmapImage;
							return bitmapImage;
						}
						// A blank path or a set flag gives null. Null is not stored, so every
						// later read asks the game for a path again.
						return null;
					}
					else
					{
						return null;
					}
				}
				return this.gameBackgroundImage;
			}
		}

		/// <summary>
		/// Same lazy pattern as GameBackgroundImage, but the game call has no flag, so any
		/// non-blank path is loaded.
		/// </summary>
		public ImageSource GameClearLogoImage
		{
			get
			{
				ImageSource result;
				// The assignment inside the condition both reads the cached field and tests it for
				// null. A cached image is returned through result.
				if ((result = this.gameClearLogoImage) == null)
				{
					if (!this.isDisposed && this.Game != null)
					{
						string actualRandomClearLogoImage = this.Game.GetActualRandomClearLogoImage();
						if (!string.IsNullOrWhiteSpace(actualRandomClearLogoImage))
						{
							BitmapImage bitmapImage = new BitmapImage();
							bitmapImage.BeginInit();
							bitmapImage.UriSource = new Uri(actualRandomClearLogoImage);
							bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
							bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
							bitmapImage.EndInit();
							bitmapImage.Freeze();
							this.gameClearLogoImage = bitmapImage;
							return bitmapImage;
						}
					}
					// Reached when the instance is disposed, no game is set or the path is blank.
					// The caller gets null and the cache stays empty.
					result = null;
				}
				return result;
			}
		}

		/// <summary>
		/// The setter raises no property-changed notification, so a binding sees a new value only
		/// when it reads the property again. ShouldLoadMedia reads this value.
		/// </summary>
		public bool IsInWindow
		{
			get
			{
				return this.isInWindow;
			}
			private set
			{
				this.isInWindow = value;
			}
		}

		/// <summary>
		/// This and the label properties below look up their resource string on every get, so they
		/// follow the current resource culture.
		/// </summary>
		public string PopOutWindow
		{
			get
			{
				return Strings.LabelPopOutWindow;
			}
		}

		public string MoreOptionsLabel
		{
			get
			{
				return Strings.LabelMoreOptions;
			}
		}

		public string ViewAllImagesLabel
		{
			get
			{
				return Strings.LabelViewAllImages;
			}
		}

		public string NoAvailableMediaLabel
		{
			get
			{
				return Strings.LabelNoAvailableMedia;
			}
		}

		public string ReleaseDateLabel
		{
			get
			{
				return Strings.FieldReleaseDate;
			}
		}

		public string LinkLabel
		{
			get
			{
				return Strings.LabelLink;
			}
		}

		public string InformationLabel
		{
			get
			{
				return Strings.LabelInformation;
			}
		}

		public string DescriptionLabel
		{
			get
			{
				return Strings.LabelDescription;
			}
		}

		public string ExpandLabel
		{
			get
			{
				return Strings.LabelExpand;
			}
		}

		public string ViewMoreLabel
		{
			get
			{
				return Strings.LabelViewMore;
			}
		}

		public float StarRatingValue
		{
			get
			{
				return this.starRatingValue;
			}
			private set
			{
				this.starRatingValue = value;
				// The notification is raised every time the setter runs, even when the value has
				// not changed.
				base.NotifyOfPropertyChange<float>(() => this.StarRatingValue);
			}
		}

		#region Fields
		/// <summary>
		/// Optional callback used by ShouldLoadMedia as its last activity test. When it is null,
		/// that test counts as false.
		/// </summary>
		private Func<bool> isActiveCheck;

		private TextBlock textBox;

		private float starRatingValue;

		private float lastHeight;

		private bool already_reloading;

		private bool lastPressOutside;

		private bool threshold_in_code;

		/// <summary>
		/// Once set, ShouldLoadMedia returns false and both image getters stop building bitmaps.
		/// Images that were already cached are still returned.
		/// </summary>
		private bool isDisposed;

		private bool ignoreTab;

		private readonly string displayControl;

		private VideoControl videoControl;

		private readonly List<Image> imageControls;

		private object previousTemplate;

		private object platformTemplate;

		private object playlistTemplate;

		private object previousGroupedTemplate;

		private Visibility clearLogoVisibility;

		private Visibility platformVideoVisibility;

		private Visibility detailsVideoVisibility;

		private Visibility gameModeVideoVisibility;

		private Visibility playlistVideoVisibility;

		private Visibility imagesVisibility;

		private string coverBackgroundColorHex;

		private FrameworkElement clearLogoContainer;

		/// <summary>
		/// Cache for GameBackgroundImage. It stays null until a load succeeds.
		/// </summary>
		private ImageSource gameBackgroundImage;

		/// <summary>
		/// Cache for GameClearLogoImage. It works the same way as the background cache.
		/// </summary>
		private ImageSource gameClearLogoImage;

		private UIElement imagesControl;

		private UIElement platformImagesControl;

		private UIElement playlistImagesControl;

		private readonly GameSuggester platformFormerlySuggester;

		private List<GameSuggestion> platformFormerlySuggestions;

		private readonly GameSuggester platformSuggester;

		private List<GameSuggestion> platformSuggestions;

		private readonly GameSuggester formerlySuggester;

		private List<GameSuggestion> formerlySuggestions;

		private Visibility platformFormerliesVisibility;

		private Visibility platformModificationDateVisibility;

		private Visibility platformCreationDateVisibility;

		private Visibility formerlyVisibility;

		private Visibility modificationDateVisibility;

		private Visibility creationDateVisibility;

		/// <summary>
		/// Backing field for IsInWindow.
		/// </summary>
		private bool isInWindow;

		private Game game;

		private string tagsText;

		private string platformDescription;

		private readonly string platformName;

		private readonly HeaderValuesPair descriptionButton;

		private HeaderValuesPair releaseDateButton;

		private readonly HeaderValuesPair linkButton;

		private readonly HeaderValuesPair configurationButton;

		private readonly HeaderValuesPair informationButton;

		private readonly HeaderValuesPair gameModeInformationButton;

		private readonly HeaderValuesPair playlistInformationButton;

		private readonly HeaderValuesPair expandButton;

		private readonly HeaderValuesPair finishesButton;

		private readonly HeaderValuesPair imagesButton;

		private readonly HeaderValuesPair platformInformationButton;

		private HeaderValuesPair achievementsButton;

		private readonly HeaderValuesPair playlistDescriptionButton;

		private readonly HeaderValuesPair[] expandButtons;

		private HeaderValuesPair formerlyButton;

		private HeaderValuesPair modificationDateButton;

		private readonly HeaderValuesPair informationPane;

		private readonly string listDisplay;

		private string expandedToSideButton;

		private double heightOffset;

		private string markdownDescription;

		private readonly string popOutWindow;

		private HeaderValuesPair creationDateButton;

		private readonly HeaderValuesPair linkLabelButton;

		private readonly HeaderValuesPair achievementsPane;

		/// <summary>
		/// BindableCollection raises collection-change notifications, so adding or removing rows
		/// updates any bound list.
		/// </summary>
		private readonly BindableCollection<HeaderValuesPair> detailRows;

		private readonly string link;

		private readonly string[] detailLabels;

		private readonly string[] platformDetailLabels;

		private Visibility pageVisibility;

		private readonly Visibility launchVisibility;

		private readonly Visibility navigationVisibility;

		private readonly Visibility playVersionsVisibility;

		private readonly Visibility platformLaunchVisibility;

		private readonly Visibility playlistLaunchVisibility;

		private readonly Visibility manageVisibility;

		private readonly Visibility favoriteVisibility;

		private readonly Visibility completedVisibility;

		private readonly Visibility hiddenVisibility;

		private Visibility navigationButtonsVisibility;

		private readonly Visibility detailsVisibility;

		private Visibility platformEditVisibility;

		private Visibility platformFinishVisibility;

		private readonly Visibility platformDetailsVisibility;

		private readonly Visibility platformManageVisibility;

		private readonly Visibility playlistDetailsVisibility;

		private readonly Visibility playlistManageVisibility;

		private Visibility editVisibility;

		private readonly Visibility gameDetailsVisibility;

		private readonly Visibility gameManageVisibility;

		private readonly Visibility gameOptionsVisibility;

		private Visibility finishVisibility;

		private Visibility achievementsVisibility;

		private Visibility documentsVisibility;

		private Visibility tagsVisibility;

		private Visibility ratingVisibility;

		private readonly Visibility platformOptionsVisibility;

		private readonly Visibility playlistOptionsVisibility;

		private Visibility descriptionVisibility;

		private Visibility shortDescriptionVisibility;

		private readonly Visibility platformDescriptionVisibility;

		private readonly Visibility playlistDescriptionVisibility;

		private readonly Visibility gameModeDescriptionVisibility;

		private ScrollBarVisibility maxHeightScrollBarVisibility;

		private Brush achievementsButtonBackground;

		private Brush achievementsButtonForeground;

		private Brush achievementsButtonBorderBrush;

		private Visibility selfVisibility;

		private Visibility gameModeVisibility;

		private string platformsText;

		private readonly AchievementsCollection achievements;

		private GameDetailAchievementListViewModel achievementListViewModel;

		private readonly ActionCommand setGameModePrimaryCommand;

		private string shortDescriptionText;

		private string title;

		private string platformTitle;

		/// <summary>
		/// Bindable list of GameDocument entries, nested in this class. Changes are pushed to bound
		/// views the same way as for detailRows.
		/// </summary>
		private readonly BindableCollection<GameDetailsViewModel.GameDocument> gameDocuments;
		#endregion
	}
}
