using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// The "combine games" dialog: chooses which of the selected games stays as the overview (root) game; the others
/// become its additional versions. Starts on the first game.
/// </summary>
public class RootGameViewModel : DialogViewModelBase
{
	private GameChoice _selectedGame;

	public RootGameViewModel(IEnumerable<Game> games)
	{
		Games = (games ?? Enumerable.Empty<Game>()).Where(g => g != null).Select(g => new GameChoice(g)).ToList();
		_selectedGame = Games.FirstOrDefault();
	}

	public List<GameChoice> Games { get; }

	public GameChoice SelectedGame
	{
		get => _selectedGame;
		set
		{
			_selectedGame = value;
			NotifyOfPropertyChange(() => SelectedGame);
		}
	}

	/// <summary>The id of the game chosen as the root game.</summary>
	public string SelectedGameId => SelectedGame?.Game.Id;

	public string Title => Strings.LabelAdditionalVersionsBare;

	public void Ok()
	{
		if (SelectedGame != null)
		{
			Close(true);
		}
	}

	/// <summary>One game of the list, shown as its title with its version, region and platform.</summary>
	public class GameChoice
	{
		public GameChoice(Game game)
		{
			Game = game;
		}

		public Game Game { get; }

		public string Text
		{
			get
			{
				var details = string.Join(", ", new[] { Game.Version, Game.Region, Game.Platform }.Where(s => !string.IsNullOrWhiteSpace(s)));
				return details.Length == 0 ? Game.Title : string.Format(Strings.LabelGameTextWithVersion, Game.Title, details);
			}
		}
	}
}
