/*
 * Backs the emulation page of the add/edit game form: whether the game runs through an emulator,
 * which stored emulator it uses, and an optional custom command line. OnFormLoad subscribes to
 * events on the metadata, additional-apps, ScummVM and DOSBox sibling pages, then sets the
 * starting state from the platform's default emulator or from the game. Turning ScummVM or DOSBox
 * on switches emulation off and disables it with a reason, and a platform change with a default
 * emulator does the reverse. RefreshEmulators rebuilds the bound list whenever the selection or
 * the emulator store changes, and drops a selection that is no longer listed. Save writes the
 * choice back to the game, and ValidateValues asks the user to add or pick an emulator when an
 * emulated platform has none chosen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class AddEditGameEmulationPageViewModel : AddEditGamePageViewModelBase
    {
        /// <summary>
        /// Set in OnFormLoad and null before it, so every use either checks it or runs only after
        /// the form has loaded.
        /// </summary>
        private AddEditGameViewModel _rootModel;
        private AddEditGameMetadataPageViewModel _metadataPage;
        /// <summary>
        /// Found by name in AttachView and used only by ValidateValues to focus the emulator
        /// picker; stays null if the view has no such control.
        /// </summary>
        private ComboBox _emulatorsComboBox;
        /// <summary>
        /// Gates both the page and UseEmulatorCommandLine, which reads false while this is false
        /// even if the stored flag is true.
        /// </summary>
        private bool _emulatorEnabled;
        private bool _emulatorIdEditDeleteEnabled;
        private bool _useEmulator;
        private bool _useEmulatorCommandLine;
        private string _disabledReason;
        private string _emulatorCommandLine;
        private string _emulatorId;
        /// <summary>
        /// One collection instance, cleared and refilled by RefreshEmulators so bound controls keep
        /// the same source.
        /// </summary>
        private BindableCollection<KeyValuePair<string, string>> _emulators;

        /// <summary>
        /// Raised only by the UseEmulator setter when the value actually changes;
        /// OnUseScummVmChanged and OnUseDosboxChanged write the field directly and do not raise it.
        /// </summary>
        public event Action<bool> OnUseEmulatorChanged;

        public string AddLabel
        {
            get
            {
                return Strings.LabelAdd + "...";
            }
        }

        /// <summary>
        /// Has no setter of its own, so the UseEmulator setter raises its change notification.
        /// </summary>
        public bool ChildrenEnabled
        {
            get
            {
                return UseEmulator;
            }
        }

        public string DeleteLabel
        {
            get
            {
                return Strings.LabelDelete;
            }
        }

        public string DisabledReason
        {
            get
            {
                return _disabledReason;
            }
            set
            {
                _disabledReason = value;
                base.NotifyOfPropertyChange<string>(() => DisabledReason);
            }
        }

        public string EditLabel
        {
            get
            {
                return Strings.LabelEditBare + "...";
            }
        }

        public string EmulatorCommandLine
        {
            get
            {
                return _emulatorCommandLine;
            }
            set
            {
                _emulatorCommandLine = value;
                base.NotifyOfPropertyChange<string>(() => EmulatorCommandLine);
            }
        }

        /// <summary>
        /// Enabling clears DisabledReason, but disabling keeps whatever reason is set, so callers
        /// set the reason after disabling.
        /// </summary>
        public bool EmulatorEnabled
        {
            get
            {
                return _emulatorEnabled;
            }
            set
            {
                _emulatorEnabled = value;
                if (_emulatorEnabled)
                {
                    DisabledReason = string.Empty;
                }
                base.NotifyOfPropertyChange<bool>(() => EmulatorEnabled);
            }
        }

        /// <summary>
        /// Every real change rebuilds the list, and RefreshEmulators may then overwrite the backing
        /// field with an empty string if the id is not in the store.
        /// </summary>
        public string EmulatorId
        {
            get
            {
                return _emulatorId;
            }
            set
            {
                // The equality check stops repeated rebuilds when a binding writes back the same
                // value.
                if (string.Equals(_emulatorId, value))
                {
                    return;
                }

                _emulatorId = value;
                EmulatorIdEditDeleteEnabled = !string.IsNullOrWhiteSpace(_emulatorId);
                base.NotifyOfPropertyChange<string>(() => EmulatorId);
                base.NotifyOfPropertyChange<bool>(() => HasAssignedEmulator);
                RefreshEmulators();
            }
        }

        /// <summary>
        /// Each read builds a new command around the private action; the three commands below work
        /// the same way.
        /// </summary>
        public ActionCommand EmulatorIdAddCommand
        {
            get
            {
                return new ActionCommand(new Action(AddEmulator));
            }
        }

        public ActionCommand EmulatorIdDeleteCommand
        {
            get
            {
                return new ActionCommand(new Action(DeleteEmulator));
            }
        }

        public ActionCommand EmulatorIdEditCommand
        {
            get
            {
                return new ActionCommand(new Action(EditEmulator));
            }
        }

        /// <summary>
        /// HasAssignedEmulator wins over the stored flag, so the Guid.Empty string selection keeps
        /// edit and delete off even though it is not blank.
        /// </summary>
        public bool EmulatorIdEditDeleteEnabled
        {
            get
            {
                if (!HasAssignedEmulator)
                {
                    return false;
                }

                return _emulatorIdEditDeleteEnabled;
            }
            set
            {
                _emulatorIdEditDeleteEnabled = value;
                base.NotifyOfPropertyChange<bool>(() => EmulatorIdEditDeleteEnabled);
            }
        }

        public string EmulatorIdLabel
        {
            get
            {
                return Strings.LabelChooseAnEmulator;
            }
        }

        public BindableCollection<KeyValuePair<string, string>> Emulators
        {
            get
            {
                return _emulators;
            }
            private set
            {
                _emulators = value;
            }
        }

        /// <summary>
        /// Compares only against the Guid.Empty string, so null and empty ids also count as
        /// assigned here; callers that need a real selection check for blank ids separately.
        /// </summary>
        public bool HasAssignedEmulator
        {
            get
            {
                return EmulatorId != Guid.Empty.ToString();
            }
        }

        public string UseEmulatorLabel
        {
            get
            {
                return Strings.LabelUseAnEmulatorBare;
            }
        }

        /// <summary>
        /// Turning off clears the command line, the selection (which rebuilds the list) and the
        /// custom command-line flag before listeners hear of the change.
        /// </summary>
        public bool UseEmulator
        {
            get
            {
                return _useEmulator;
            }
            set
            {
                if (_useEmulator == value)
                {
                    return;
                }

                _useEmulator = value;
                if (!_useEmulator)
                {
                    EmulatorCommandLine = string.Empty;
                    EmulatorId = string.Empty;
                    UseEmulatorCommandLine = false;
                }
                // Copies the event to a local before the null check so the invocation uses the
                // delegate that was checked.
                Action<bool> emulatorChangedHandler = OnUseEmulatorChanged;
                if (emulatorChangedHandler != null)
                {
                    emulatorChangedHandler(_useEmulator);
                }
                base.NotifyOfPropertyChange<bool>(() => ChildrenEnabled);
                base.NotifyOfPropertyChange<bool>(() => UseEmulator);
            }
        }

        public bool UseEmulatorCommandLine
        {
            get
            {
                // Example: stored flag true while EmulatorEnabled is false reads as false, and
                // Save then writes an empty command line.
                return EmulatorEnabled && _useEmulatorCommandLine;
            }
            set
            {
                _useEmulatorCommandLine = value;
                base.NotifyOfPropertyChange<bool>(() => UseEmulatorCommandLine);
            }
        }

        public string UseEmulatorCommandLineLabel
        {
            get
            {
                return Strings.LabelUseCustomCommandlineParameters;
            }
        }

        /// <summary>
        /// Fills the list before any view binds; EmulatorId is null here, so the Guid.Empty-id
        /// emulator is left out.
        /// </summary>
        public AddEditGameEmulationPageViewModel()
            : base(Strings.LabelEmulation)
        {
            RefreshEmulators();
        }

        /// <summary>
        /// Hands the work to Threading.PriorityQueue; QueueAddEmulatorDialog then invokes
        /// ShowAddEmulatorDialog at Input dispatcher priority.
        /// </summary>
        private void AddEmulator()
        {
            Threading.PriorityQueue(new Action(QueueAddEmulatorDialog));
        }

        /// <summary>
        /// Looks up the logical child named "Emulators"; if it is missing or not a ComboBox, any
        /// earlier reference is kept.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            ComboBox control;
            base.AttachView(view, context);
            DependencyObject contentControl = view as DependencyObject;
            if (contentControl != null)
            {
                control = LogicalTreeHelper.FindLogicalNode(contentControl, "Emulators") as ComboBox;
                if (control != null)
                {
                    _emulatorsComboBox = control;
                }
            }
        }

        /// <summary>
        /// Confirms against the form's window when there is one, otherwise the main view, with No
        /// as the default answer.
        /// </summary>
        private void DeleteEmulator()
        {
            Emulator emulator;
            if (string.IsNullOrWhiteSpace(EmulatorId))
            {
                return;
            }
            AddEditGameViewModel addEditGameViewModel = _rootModel;
            if ((addEditGameViewModel != null ? addEditGameViewModel.Window : null) == null)
            {
                if (MessageBoxManager.PromptYesNo(App.MainView, Strings.MessageAreYouSureDeleteEmulator, MessageBoxResult.No) != MessageBoxResult.Yes)
                {
                    return;
                }
            }
            else if (MessageBoxManager.PromptYesNo(_rootModel.Window, Strings.MessageAreYouSureDeleteEmulator, MessageBoxResult.No) != MessageBoxResult.Yes)
            {
                return;
            }
            // TryRemove does nothing if the id is absent; after saving, RefreshEmulators no longer
            // finds the id and clears the selection, which also turns edit and delete off.
            Root.DataManager.Emulators.TryRemove(EmulatorId, out emulator);
            Root.DataManager.Save(false);
            RefreshEmulators();
        }

        /// <summary>
        /// Requires the current id to be in the store, because ShowEditEmulatorDialog reads it with
        /// the dictionary indexer.
        /// </summary>
        private void EditEmulator()
        {
            if (string.IsNullOrWhiteSpace(EmulatorId) || !Root.DataManager.Emulators.ContainsKey(EmulatorId))
            {
                return;
            }
            Threading.PriorityQueue(new Action(QueueEditEmulatorDialog));
        }

        /// <summary>
        /// Mirrors the emulator choice of the additional app just made default; an app without an
        /// emulator switches emulation off, while the command line is left as it is.
        /// </summary>
        private void OnAdditionalAppMadeDefault(AdditionalApplication additionalApp)
        {
            if (additionalApp == null)
            {
                return;
            }
            if (!additionalApp.UseEmulator || string.IsNullOrWhiteSpace(additionalApp.EmulatorId))
            {
                UseEmulator = false;
                return;
            }
            EmulatorEnabled = true;
            UseEmulator = true;
            EmulatorId = additionalApp.EmulatorId;
        }

        /// <summary>
        /// Wires sibling-page events first, then picks the starting state; when adding a game whose
        /// platform has a default emulator, that default wins and the game's stored values are not
        /// read.
        /// </summary>
        public override void OnFormLoad(AddEditGameViewModel rootModel)
        {
            _rootModel = rootModel;
            _metadataPage = rootModel.GetChild<AddEditGameMetadataPageViewModel>();
            if (_metadataPage != null)
            {
                _metadataPage.OnPlatformChanged += new Action<string>(OnPlatformChanged);
            }
            AddEditGameAdditionalAppsPageViewModel child = rootModel.GetChild<AddEditGameAdditionalAppsPageViewModel>();
            if (child != null)
            {
                child.OnAdditionalAppMadeDefault += new Action<AdditionalApplication>(OnAdditionalAppMadeDefault);
            }
            AddEditGameScummVmPageViewModel scummVmPage = rootModel.GetChild<AddEditGameScummVmPageViewModel>();
            if (scummVmPage != null)
            {
                scummVmPage.OnUseScummVmChanged += new Action<bool>(OnUseScummVmChanged);
            }
            AddEditGameDosBoxPageViewModel addEditGameDosBoxPageViewModel = rootModel.GetChild<AddEditGameDosBoxPageViewModel>();
            if (addEditGameDosBoxPageViewModel != null)
            {
                addEditGameDosBoxPageViewModel.OnUseDosboxChanged += new Action<bool>(OnUseDosboxChanged);
            }
            if (_rootModel.IsAddingGame)
            {
                AddEditGameMetadataPageViewModel addEditGameMetadataPageViewModel = _metadataPage;
                if (!string.IsNullOrWhiteSpace(addEditGameMetadataPageViewModel != null ? addEditGameMetadataPageViewModel.Platform : null))
                {
                    Emulator defaultEmulatorForPlatform = Root.DataManager.GetDefaultEmulatorForPlatform(_metadataPage.Platform);
                    if (defaultEmulatorForPlatform != null)
                    {
                        UseEmulator = true;
                        EmulatorEnabled = true;
                        EmulatorId = defaultEmulatorForPlatform.Id;
                        return;
                    }
                }
            }
            // With no stored emulator, ScummVM is checked before DOSBox, so a game with both set
            // shows the ScummVM reason.
            if (string.IsNullOrWhiteSpace(rootModel.Game.EmulatorId))
            {
                if (!rootModel.Game.UseScummVm)
                {
                    if (!rootModel.Game.UseDosBox)
                    {
                        UseEmulator = false;
                        EmulatorEnabled = true;
                        return;
                    }
                    UseEmulator = false;
                    EmulatorEnabled = false;
                    DisabledReason = Strings.MessageEmulationCannotBeEnabledWithDosBox;
                    return;
                }
                UseEmulator = false;
                EmulatorEnabled = false;
                DisabledReason = Strings.MessageEmulationCannotBeEnabledWithScummVm;
                return;
            }
            // UseEmulator is set before EmulatorId; setting EmulatorId while emulation is on keeps
            // the selection, and the setter rebuilds the list.
            UseEmulator = true;
            EmulatorEnabled = true;
            EmulatorId = rootModel.Game.EmulatorId;
            EmulatorCommandLine = rootModel.Game.CommandLine ?? string.Empty;
            // The custom command-line box starts ticked only when the stored command line is not
            // blank.
            UseEmulatorCommandLine = !string.IsNullOrWhiteSpace(EmulatorCommandLine);
        }

        /// <summary>
        /// Reads the platform from the metadata page rather than from the argument; when the
        /// platform has no default emulator nothing changes.
        /// </summary>
        private void OnPlatformChanged(string platform)
        {
            Emulator defaultEmulatorForPlatform = Root.DataManager.GetDefaultEmulatorForPlatform(_metadataPage.Platform);
            if (defaultEmulatorForPlatform != null)
            {
                // A default emulator takes over from ScummVM and DOSBox, so both sibling pages are
                // switched off first.
                AddEditGameScummVmPageViewModel child = _rootModel?.GetChild<AddEditGameScummVmPageViewModel>();
                if (child != null)
                {
                    child.UseScummVm = false;
                }
                AddEditGameDosBoxPageViewModel addEditGameDosBoxPageViewModel = _rootModel?.GetChild<AddEditGameDosBoxPageViewModel>();
                if (addEditGameDosBoxPageViewModel != null)
                {
                    addEditGameDosBoxPageViewModel.UseDosbox = false;
                }
                UseEmulator = true;
                EmulatorEnabled = true;
                // Keeps the custom command line when the default is already the selected emulator;
                // a different emulator resets it.
                if (!string.Equals(EmulatorId, defaultEmulatorForPlatform.Id))
                {
                    EmulatorId = defaultEmulatorForPlatform.Id;
                    UseEmulatorCommandLine = false;
                    EmulatorCommandLine = string.Empty;
                }
            }
        }

        /// <summary>
        /// Lists every stored emulator except the one whose id is the Guid.Empty string, which is
        /// added only while it is the current selection, then sorts by title in the current
        /// culture.
        /// </summary>
        private void RefreshEmulators()
        {
            Emulator emulator;
            if (Emulators == null)
            {
                Emulators = new BindableCollection<KeyValuePair<string, string>>();
            }
            List<Emulator> emulators = new List<Emulator>(Root.DataManager.Emulators.Values.Where<Emulator>((Emulator e) => !string.Equals(e.Id, Guid.Empty.ToString())));
            if (EmulatorId == Guid.Empty.ToString() && Root.DataManager.Emulators.TryGetValue(Guid.Empty.ToString(), out emulator))
            {
                emulators.Add(emulator);
            }
            emulators.Sort((Emulator emulator1, Emulator emulator2) => string.Compare(emulator1.Title, emulator2.Title, StringComparison.CurrentCulture));
            // Null becomes empty so the comparison below never sees null; a null selection
            // therefore ends up as an empty string.
            string emulatorId = EmulatorId ?? string.Empty;
            Emulators.Clear();
            bool availableEmulator = false;
            foreach (Emulator emulator1 in emulators)
            {
                Emulators.Add(new KeyValuePair<string, string>(emulator1.Id, emulator1.Title));
                if (emulator1.Id != emulatorId)
                {
                    continue;
                }
                availableEmulator = true;
            }
            // Writes the backing field directly so the setter does not call back into this method.
            // Example: the selected id was deleted, no list entry matches, and the selection
            // becomes empty with edit and delete disabled.
            _emulatorId = (!availableEmulator ? string.Empty : emulatorId);
            EmulatorIdEditDeleteEnabled = !string.IsNullOrWhiteSpace(_emulatorId);
            base.NotifyOfPropertyChange<string>(() => EmulatorId);
            base.NotifyOfPropertyChange<bool>(() => HasAssignedEmulator);
        }

        /// <summary>
        /// When emulation is off only the emulator id is cleared; the game's CommandLine is left
        /// untouched.
        /// </summary>
        public override void Save(Game game)
        {
            game.EmulatorId = (UseEmulator ? EmulatorId : string.Empty);
            if (UseEmulator)
            {
                // The custom command line is saved only if its flag reads true (which needs
                // EmulatorEnabled) and HasAssignedEmulator holds; otherwise it is saved empty.
                game.CommandLine = (!UseEmulatorCommandLine || !HasAssignedEmulator ? string.Empty : EmulatorCommandLine);
            }
        }

        /// <summary>
        /// Blocks saving only when the user answers Yes to a prompt; answering No, or any case not
        /// covered below, returns true.
        /// </summary>
        public override bool ValidateValues()
        {
            if (!_useEmulator)
            {
                return true;
            }
            AddEditGameMetadataPageViewModel addEditGameMetadataPageViewModel = _metadataPage;
            // A missing metadata page or platform becomes an empty string for the LocalDb lookup
            // and the message text.
            string str = (addEditGameMetadataPageViewModel != null ? addEditGameMetadataPageViewModel.Platform : null) ?? string.Empty;
            LocalDbPlatform platform = LocalDb.GetPlatform(str);
            // Prompts only for a platform LocalDb knows and marks as emulated, and only while no
            // emulator is selected.
            if (platform != null && platform.IsEmulated && string.IsNullOrWhiteSpace(EmulatorId))
            {
                // If no emulator serves this platform and none exists without platforms, the user
                // is offered to add one; otherwise they are asked to pick from the list.
                if (Root.DataManager.GetAllEmulatorsForPlatform(str, false).Count <= 0 && !Root.DataManager.GetDoEmulatorsExistWithoutPlatforms())
                {
                    AddEditGameViewModel addEditGameViewModel = _rootModel;
                    if ((addEditGameViewModel != null ? addEditGameViewModel.Window : null) == null)
                    {
                        if (MessageBoxManager.PromptYesNo(App.MainView, string.Format(CultureInfo.CurrentCulture, Strings.MessageNeedToAddEmulator, str), MessageBoxResult.Yes) == MessageBoxResult.Yes)
                        {
                            if (_rootModel != null)
                            {
                                // Switches the form to this page before the add dialog is queued,
                                // so the new emulator is selected where the user can see it.
                                _rootModel.SelectedPageViewModel = this;
                            }
                            AddEmulator();
                            return false;
                        }
                    }
                    else if (MessageBoxManager.PromptYesNo(_rootModel.Window, string.Format(CultureInfo.CurrentCulture, Strings.MessageNeedToAddEmulator, str), MessageBoxResult.Yes) == MessageBoxResult.Yes)
                    {
                        if (_rootModel != null)
                        {
                            _rootModel.SelectedPageViewModel = this;
                        }
                        AddEmulator();
                        return false;
                    }
                }
                else
                {
                    AddEditGameViewModel addEditGameViewModel = _rootModel;
                    if ((addEditGameViewModel != null ? addEditGameViewModel.Window : null) == null)
                    {
                        if (MessageBoxManager.PromptYesNo(App.MainView, string.Format(CultureInfo.CurrentCulture, Strings.MessageNeedToSpecifyEmulator, str), MessageBoxResult.Yes) == MessageBoxResult.Yes)
                        {
                            if (_rootModel != null)
                            {
                                _rootModel.SelectedPageViewModel = this;
                            }
                            // Focuses the picker only if AttachView found it; the page is still
                            // selected either way.
                            ComboBox emulatorsComboBox = _emulatorsComboBox;
                            if (emulatorsComboBox != null)
                            {
                                emulatorsComboBox.Focus();
                            }
                            return false;
                        }
                    }
                    else if (MessageBoxManager.PromptYesNo(_rootModel.Window, string.Format(CultureInfo.CurrentCulture, Strings.MessageNeedToSpecifyEmulator, str), MessageBoxResult.Yes) == MessageBoxResult.Yes)
                    {
                        if (_rootModel != null)
                        {
                            _rootModel.SelectedPageViewModel = this;
                        }
                        ComboBox comboBox = _emulatorsComboBox;
                        if (comboBox != null)
                        {
                            comboBox.Focus();
                        }
                        return false;
                    }
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Runs from Threading.PriorityQueue and invokes the dialog at Input dispatcher priority.
        /// </summary>
        private void QueueAddEmulatorDialog()
        {
            Threading.Invoke(new Action(ShowAddEmulatorDialog), System.Windows.Threading.DispatcherPriority.Input);
        }

        private void ShowAddEmulatorDialog()
        {
            AddEditGameMetadataPageViewModel addEditGameMetadataPageViewModel = _metadataPage;
            // Passes the current platform (null if there is no metadata page) so the new emulator
            // can be set up for it.
            AddEditEmulatorViewModel addEditEmulatorViewModel = new AddEditEmulatorViewModel((addEditGameMetadataPageViewModel != null ? addEditGameMetadataPageViewModel.Platform : null), true);
            if (new WindowManager().ShowDialog(addEditEmulatorViewModel, null, null).GetValueOrDefault())
            {
                // Adds to the store before setting EmulatorId, because the setter rebuilds the
                // list and would clear an id the store did not yet hold. TryAdd keeps an existing
                // entry with the same id.
                Root.DataManager.Emulators.TryAdd(addEditEmulatorViewModel.Emulator.Id, addEditEmulatorViewModel.Emulator);
                EmulatorId = addEditEmulatorViewModel.Emulator.Id;
                Root.DataManager.Save(false);
                // Saves, then rebuilds again; the EmulatorId setter skips its own rebuild when the
                // new id equals the current one.
                RefreshEmulators();
            }
        }

        /// <summary>
        /// Same hand-off as QueueAddEmulatorDialog, for the edit dialog.
        /// </summary>
        private void QueueEditEmulatorDialog()
        {
            Threading.Invoke(new Action(ShowEditEmulatorDialog), System.Windows.Threading.DispatcherPriority.Input);
        }

        private void ShowEditEmulatorDialog()
        {
            // Reads the emulator with the indexer, which throws if the id has left the store since
            // EditEmulator checked it.
            AddEditEmulatorViewModel addEditEmulatorViewModel = new AddEditEmulatorViewModel(Root.DataManager.Emulators[EmulatorId], null);
            // On confirmation the store is saved and the list rebuilt so title changes appear in
            // sort order; nothing is written back to the dictionary here.
            if (new WindowManager().ShowDialog(addEditEmulatorViewModel, null, null).GetValueOrDefault())
            {
                Root.DataManager.Save(false);
                RefreshEmulators();
            }
        }

        /// <summary>
        /// Turning ScummVM off re-enables the page and clears the reason, but leaves emulation off
        /// for the user to turn on again.
        /// </summary>
        private void OnUseScummVmChanged(bool useScummVm)
        {
            if (!useScummVm)
            {
                EmulatorEnabled = true;
                return;
            }
            // Writes the field directly, so OnUseEmulatorChanged is not raised back to sibling
            // pages, and raises both notifications by hand.
            _useEmulator = false;
            base.NotifyOfPropertyChange<bool>(() => UseEmulator);
            base.NotifyOfPropertyChange<bool>(() => ChildrenEnabled);
            EmulatorCommandLine = string.Empty;
            EmulatorId = string.Empty;
            UseEmulatorCommandLine = false;
            // Disables before setting the reason, since the EmulatorEnabled setter only clears the
            // reason when enabling.
            EmulatorEnabled = false;
            DisabledReason = Strings.MessageEmulationCannotBeEnabledWithScummVm;
        }

        /// <summary>
        /// Same steps as OnUseScummVmChanged, with the DOSBox reason shown instead.
        /// </summary>
        private void OnUseDosboxChanged(bool useDosbox)
        {
            if (!useDosbox)
            {
                EmulatorEnabled = true;
                return;
            }
            _useEmulator = false;
            base.NotifyOfPropertyChange<bool>(() => UseEmulator);
            base.NotifyOfPropertyChange<bool>(() => ChildrenEnabled);
            EmulatorCommandLine = string.Empty;
            EmulatorId = string.Empty;
            UseEmulatorCommandLine = false;
            EmulatorEnabled = false;
            DisabledReason = Strings.MessageEmulationCannotBeEnabledWithDosBox;
        }
    }
}
