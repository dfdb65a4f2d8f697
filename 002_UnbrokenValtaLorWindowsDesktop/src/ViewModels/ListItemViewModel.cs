/*
 * Wraps a Game as one row of a list view and turns its fields into display strings. Dates become
 * culture short-date text, each paired with a yyyyMMdd sort key. Flags become localized Yes/No
 * text and ratings become numbers with at most two decimals. A missing optional value gives an
 * empty string. SetImage stores the delivered image and raises the change notification, unless the
 * item has been disposed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

public class ListItemViewModel : ItemViewModelBase
{
	public string ReleaseDate => Game.ReleaseDate?.ToShortDateString() ?? string.Empty;

	/// <summary>
	/// The fixed yyyyMMdd form sorts as text in date order, which culture short dates may not. For
	/// example, 2003-07-09 gives "20030709" and sorts before "20031101". A missing date gives an
	/// empty key.
	/// </summary>
	public string ReleaseDateSortValue => Game.ReleaseDate?.ToString("yyyyMMdd") ?? string.Empty;

	public string Genres => Game.GetGenresString(true);

	public string LastPlayed => Game.LastPlayedDate?.ToShortDateString() ?? string.Empty;

	public string LastPlayedSortValue => Game.LastPlayedDate?.ToString("yyyyMMdd") ?? string.Empty;

	public string DateAdded => Game.DateAdded.ToShortDateString();

	public string DateAddedSortValue => Game.DateAdded.ToString("yyyyMMdd");

	public string DateModified => Game.DateModified.ToShortDateString();

	public string DateModifiedSortValue => Game.DateModified.ToString("yyyyMMdd");

	public string Favorite
	{
		get
		{
			if (Game.Favorite)
			{
				return Unbroken.ValtaLor.Properties.Strings.ValueYes;
			}
			return Unbroken.ValtaLor.Properties.Strings.ValueNo;
		}
	}

	public string Completed
	{
		get
		{
			if (Game.Completed)
			{
				return Unbroken.ValtaLor.Properties.Strings.ValueYes;
			}
			return Unbroken.ValtaLor.Properties.Strings.ValueNo;
		}
	}

	public string Broken
	{
		get
		{
			if (Game.Broken)
			{
				return Unbroken.ValtaLor.Properties.Strings.ValueYes;
			}
			return Unbroken.ValtaLor.Properties.Strings.ValueNo;
		}
	}

	public string Portable
	{
		get
		{
			if (Game.Portable)
			{
				return Unbroken.ValtaLor.Properties.Strings.ValueYes;
			}
			return Unbroken.ValtaLor.Properties.Strings.ValueNo;
		}
	}

	public string Hide
	{
		get
		{
			if (Game.Hide)
			{
				return Unbroken.ValtaLor.Properties.Strings.ValueYes;
			}
			return Unbroken.ValtaLor.Properties.Strings.ValueNo;
		}
	}

	/// <summary>
	/// "0.##" rounds to two decimals and drops trailing zeros: 4 gives "4", 3.5 gives "3.5" and
	/// 3.456 gives "3.46". The current culture sets the decimal separator.
	/// </summary>
	public string StarRating => Game.StarRatingFloat.ToString("0.##", CultureInfo.CurrentCulture);

	public string CommunityStarRating => Game.CommunityStarRating.ToString("0.##", CultureInfo.CurrentCulture);

	/// <summary>
	/// Each name is trimmed, and a non-blank region is added in parentheses. For example, "Foo "
	/// with region "EU" and "Bar" with no region give "Foo (EU); Bar". An empty list gives an empty
	/// string.
	/// </summary>
	public string AlternateNames => string.Join("; ", Game.AlternateNames.Select(altName => altName.Name.Trim() + (string.IsNullOrWhiteSpace(altName.Region) ? string.Empty : (" (" + altName.Region.Trim() + ")"))));

	public string ValtaLorDbId
	{
		get
		{
			if (Game.ValtaLorDbId.HasValue)
			{
				return string.Format(Unbroken.ValtaLor.Properties.Strings.LabelValtaLorDatabaseId, Game.ValtaLorDbId.Value.ToString());
			}
			return string.Empty;
		}
	}

	public string ValtaLorDbUrl
	{
		get
		{
			if (!Game.ValtaLorDbId.HasValue)
			{
				return string.Empty;
			}
			// The link is a fixed base address, then the id, then a trailing slash. It is built
			// only after the id check above, so an item without an id gives empty text.
			string str = "https://gamesdb.valtalor-app.com/games/dbid/";
			int? valtaLorDbId = Game.ValtaLorDbId;
			return str + valtaLorDbId.ToString() + "/";
		}
	}

	public string Installed
	{
		get
		{
			// Installed is tri-state, so an unknown value shows as empty text rather than No.
			bool? installed = Game.Installed;
			if (installed.HasValue)
			{
				if (installed.GetValueOrDefault())
				{
					return Unbroken.ValtaLor.Properties.Strings.ValueYes;
				}
				return Unbroken.ValtaLor.Properties.Strings.ValueNo;
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// The null-conditional access means a null Game gives empty text here, while the other
	/// properties read Game directly.
	/// </summary>
	public string WikipediaUrl => Game?.WikipediaUrl ?? string.Empty;

	public string VideoUrl => Game?.VideoUrl ?? string.Empty;

	public ListItemViewModel(Unbroken.ValtaLor.Windows.Data.Game game, bool selected)
		: base(game)
	{
		base.IsSelected = selected;
	}

	public override void SetImage(ImageSource source, Color backgroundColor, bool isMissing)
	{
		// Once the item is disposed, a late image delivery is ignored.
		if (disposed)
		{
			return;
		}
		ContentImage = source;
		// The queued flag is cleared before the notification, so the item no longer counts as
		// waiting for an image.
		imageQueued = false;
		NotifyOfPropertyChange(() => ContentImage);
	}
}
