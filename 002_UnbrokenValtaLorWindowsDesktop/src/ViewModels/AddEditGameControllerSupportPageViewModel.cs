/*
 * Lets the user pick which controllers a game supports, each with an optional support level.
 * OnFormLoad fills the level list with an extra empty entry, stores the root model and game, and
 * calls Initialize. Initialize loads the game's stored controller rows only on its first run; each
 * run then rebuilds the offered controllers and re-matches the rows to them. It runs again on page
 * entry and after the manage-controllers dialog closes. ValidateValues rejects duplicate
 * controllers, and Save writes rows that have a controller back to the game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public sealed class AddEditGameControllerSupportPageViewModel : AddEditGamePageViewModelBase
	{
		/// <summary>
		/// One editable row: a controller and its support level, both raising change notifications
		/// for binding.
		/// </summary>
		public class ControllerData : PropertyChangedBase
		{
			private GameController _Controller;            
			public GameController Controller
			{
				get { return _Controller; }
				set
				{
					if (_Controller == value)
						return;
					_Controller = value;
					NotifyOfPropertyChange(() => Controller);
				}
			}

			private SupportLevel _Level;
			
			
			public SupportLevel Level
			{
				get { return _Level; }
				set
				{					
                    SupportLevel previous = _Level;
					// Levels are compared by Index, so a different instance with the same Index
					// counts as no change; null and null are also equal.
					if (previous?.Index == value?.Index)
						return;
					// Index -1 is the empty entry added in OnFormLoad; choosing it stores null,
					// which Save writes as a null support level.
					_Level = ((value != null) && (value.Index == -1) ? 
                        null : 
                        value);
					NotifyOfPropertyChange(() => Level);
				}
			}
			
			public ControllerData()
			{
				_Controller = null;
                _Level = null;
			}
			
			public ControllerData(GameController controller, SupportLevel level = null)
			{
				_Controller = controller;
				_Level = level;				
			}
		}
		
		private readonly BindableCollection<GameController> _AllControllers;
		private readonly BindableCollection<SupportLevel> _AllLevels;
		private readonly BindableCollection<ControllerData> _GameControllers;
		private AddEditGameViewModel _RootModel;
		/// <summary>
		/// Ensures the game's stored controller support is read from _ThisGame only once; later
		/// Initialize calls work from the rows already present.
		/// </summary>
		private bool m_Initialized;
		private ControllerData _SelectedController;
		private Game _ThisGame;

		public string AddControllerLabel
		{
			get
			{
				return Strings.LabelAddController;
			}
		}

        public BindableCollection<GameController> AllControllers
        {
			get
			{
				return _AllControllers;
			}
		}

		public BindableCollection<SupportLevel> AllLevels
		{
			get
			{
				return _AllLevels;
			}
		}

		public string ControllerLabel
		{
			get
			{
				return Strings.LabelController;
			}
		}

		public string DeleteControllerLabel
		{
			get
			{
				return Strings.LabelDeleteController;
			}
		}

		/// <summary>
		/// Re-notified by the SelectedController setter, since it depends on the selection.
		/// </summary>
		public bool DeleteEnabled
		{
			get
			{
				return (SelectedController != null);
			}
		}

		public BindableCollection<ControllerData> GameControllers
		{
			get
			{
				return _GameControllers;
			}
		}

		public string ManageControllerLabel
		{
			get
			{
				return Strings.LabelManageGameControllersEllipsis;
			}
		}

		public ControllerData SelectedController
		{
			get
			{
				return _SelectedController;
			}
			set
			{				
				_SelectedController = value;
				NotifyOfPropertyChange(() => SelectedController);
				NotifyOfPropertyChange(() => DeleteEnabled);
			}
		}

		public string SupportLabel
		{
			get
			{
				return Strings.LabelSupportParensOptional;
			}
		}

		public AddEditGameControllerSupportPageViewModel() 
            : base(Strings.LabelControllerSupport)        
		{
			_AllControllers = new BindableCollection<GameController>();
			_AllLevels = new BindableCollection<SupportLevel>();
			_GameControllers = new BindableCollection<ControllerData>();			
		}

		public void AddController()
		{
			// The new row has no controller yet; Initialize drops such rows the next time it runs.
			var controllerData = new ControllerData();
			GameControllers.Add(controllerData);
			SelectedController = controllerData;
		}

		public void DeleteController()
		{
			var gameControllersEditViewModel = SelectedController;
			if (gameControllersEditViewModel == null)
				return;
			GameControllers.Remove(gameControllersEditViewModel);
			SelectedController = null;
		}

        private void Initialize()
		{
            // Snapshot of the current rows taken before anything changes. On the first run it is
            // empty, and the rows loaded below are appended at the end of this block, so the
            // rebuild loop handles both cases.
            List<ControllerData> oldGameControllers = GameControllers.ToList();
            if (!m_Initialized)
			{
				m_Initialized = true;
				foreach (GameControllerSupport support in _ThisGame.Controllers)
				{
					GameController key;
					ControllerData viewModel;
					if (!Root.DataManager.GameControllers.TryGetValue(
                        support.ControllerId, 
                        out key))
                    {
						// A stored entry whose controller id is not in the global controller
						// dictionary is skipped.
						continue;
                    }
					viewModel = new ControllerData(
                        key, 
                        SupportLevel.AllLevels.FirstOrDefault(
                            i => (i.Index == support.SupportLevel)));
					GameControllers.Add(viewModel);
				}
				oldGameControllers.AddRange(GameControllers);
			}
			// This runs before the Clear below because it reads GameControllers: controllers
			// already used by a row stay offered even when their platforms don't match.
			UpdateGameControllersFromGlobalList();
            
            // Rows are re-added from the snapshot. Rows with a blank controller id, or whose
            // controller is no longer in AllControllers, are dropped. Kept rows are pointed at the
            // AllControllers instance with the same Id.
            GameControllers.Clear();
			foreach (ControllerData t in oldGameControllers)
            {
				if (String.IsNullOrWhiteSpace(t?.Controller?.Id))
					continue;								
				
                GameController gameController = AllControllers.FirstOrDefault(
                    c => c.Id == t.Controller.Id);
				if (gameController == null)
					continue;
				
                t.Controller = gameController;
				GameControllers.Add(t);
			}
		}

		public void ManageControllers()
		{
            using (new WaitCursor())
            {
                ManageGameControllersViewModel viewModel = new ManageGameControllersViewModel();
                WindowManager manager = new WindowManager();
				
                // The dialog is shown via a queued invoke at Input priority. Initialize runs after
                // ShowDialog returns, so controller edits made in the dialog reach this page.
                Threading.PriorityQueue(() =>
				{
					Threading.Invoke(
						() =>
						{
							manager.ShowDialog(viewModel);
							Initialize();
						}, 
                        System.Windows.Threading.DispatcherPriority.Input);
				});
			}
		}
		
		public override void OnFormLoad(AddEditGameViewModel rootModel)
		{
			_RootModel = rootModel;
			AllLevels.Clear();
			// Placeholder level with Index -1, which ControllerData.Level turns into null.
			AllLevels.Add(new SupportLevel(-1, Strings.LabelEmpty));
			AllLevels.AddRange(SupportLevel.AllLevels);
			_ThisGame = rootModel.Game;
			Initialize();
		}

		public override void OnPageEnter()
		{
			base.OnPageEnter();
			Initialize();
		}

		/// <summary>
		/// Rebuilds AllControllers, sorted by Name. With no metadata page, every controller is
		/// offered. Otherwise a controller is offered if it has no associated platforms, is already
		/// used by a row, or its semicolon-separated platforms contain the page's Platform. For
		/// example, "PC; Xbox" splits and trims to PC and Xbox, which matches the platform Xbox.
		/// </summary>
		private void UpdateGameControllersFromGlobalList()
		{
			AllControllers.Clear();
			AddEditGameViewModel rootModel = _RootModel;
			AddEditGameMetadataPageViewModel metaDataModel;
            if (rootModel != null)
            {
                metaDataModel = rootModel.GetChild<AddEditGameMetadataPageViewModel>();
            }
            else
            {
                metaDataModel = null;
            }
            
			AddEditGameMetadataPageViewModel platform = metaDataModel;
			if (platform == null)
			{
                AllControllers.AddRange(
                    Root.DataManager.GameControllers.Values
                        .OrderBy(
                            c => c.Name));
				return;
			}
			
            foreach (var current in Root.DataManager.GameControllers.Values
                .OrderBy(c => c.Name))
			{
				if (String.IsNullOrWhiteSpace(current.AssociatedPlatforms))
                {
					AllControllers.Add(current);
					continue;
				}
				
                if (GameControllers.Any(c => c.Controller?.Id == current.Id))
				{
					AllControllers.Add(current);
					continue;
				}
				
                if ((current.AssociatedPlatforms.Split(';').Select(
                    s => s.Trim())).Contains(platform.Platform))
				{
					AllControllers.Add(current);
				}
			}
		}

		public override void Save(Game game)
		{
            // Rows without a controller are skipped, and a null level is saved as a null index.
            game?.UpdateControllerSupport(
                GameControllers
                    .Where(
                        r => (r.Controller != null))
                    .Select(
                        r => new GameControllerSupport
                        {
                            GameId = game.Id,
                            ControllerId = r.Controller.Id,
                            SupportLevel = r.Level?.Index
						}));
		}

		public override bool ValidateValues()
		{
			// Passes when no controller Id occurs in more than one row that has a controller. For
			// example, rows A, B, A give A a count of 2, so validation fails.
			if (!(GameControllers.Where(
                spec => (spec.Controller != null)).Any(
                    controllerData => GameControllers.Where(
                        r => (r.Controller != null)).Count(
                        ic => (ic.Controller.Id == controllerData.Controller.Id)) > 1)))
			{
				return true;
			}
			
			if (_RootModel != null)
			{
				// Switches the editor to this page before the error is shown.
				_RootModel.SelectedPageViewModel = this;
				MessageBoxManager.ShowError(_RootModel.Window, Strings.ErrorDuplicateController);
			}
			else
			{
				MessageBoxManager.ShowError(Strings.ErrorDuplicateController);
			}
			return false;
		}
	}
}
