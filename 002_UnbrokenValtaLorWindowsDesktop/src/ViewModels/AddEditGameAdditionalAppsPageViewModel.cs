/*
 * Holds the additional-applications page of the add/edit game dialog, a bindable list that starts
 * from the game's own applications and that the add, edit, delete and make-default commands
 * change. OnFormLoad must run first, because the commands and DefaultDirectory rely on the root
 * model, game id and sibling pages it stores. Edits never touch the game's objects directly: the
 * dialog works on a copy, and m_Edits ties that copy to its original. Save then rebuilds the
 * game's list, writing each edit back into its original. Applications dropped from the list that
 * carry a GOG id or a "://" path are added to the data manager's ignored ids.
 */
using Caliburn.Micro;
using System;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.Properties;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

public class AddEditGameAdditionalAppsPageViewModel : AddEditGamePageViewModelBase
{
    private AddEditGameViewModel m_RootModel;
    private AddEditGameLaunchingPageViewModel m_LaunchingPage;
    private AddEditGameRootFolderPageViewModel m_RootFolderPage;
    /// <summary>
    /// Set once an application has been added, after which DefaultDirectory returns an empty string
    /// for the rest of this page's life.
    /// </summary>
    private bool m_HasManuallyChangedDefaultDirectory;
    /// <summary>
    /// Guards against subscribing the grid's double-click handler again when AttachView is called
    /// more than once.
    /// </summary>
    private bool m_HasAddedDoubleclickEvent;
    private string m_GameId;
    private AdditionalApplicationBase m_AdditionalAppSelected;
    private readonly BindableCollection<AdditionalApplicationBase> _AdditionalApps;
    // The edited copies listed, with the application each stands for and the edit that Save writes into it.
    private readonly System.Collections.Generic.Dictionary<AdditionalApplicationBase, (AdditionalApplication Original, AddEditAdditionalAppViewModel Edit)> m_Edits = new();

    public AddEditGameAdditionalAppsPageViewModel() :
        base(Strings.FieldAdditionalApps)
    {
        _AdditionalApps = new BindableCollection<AdditionalApplicationBase>();
    }

    /// <summary>
    /// Opens the edit dialog for a new application tied to this game and the metadata page's
    /// platform, if that page exists. The new object goes into the list only when the dialog
    /// returns true.
    /// </summary>
    private void DoAddAdditionalApp()
    {
        var appVm = new AddEditAdditionalAppViewModel(
            m_GameId,
            m_RootModel.GetChild<AddEditGameMetadataPageViewModel>()?.Platform);
        // The dialog is opened from a callback passed through Threading.PriorityQueue and then
        // Threading.Invoke at Input priority, rather than directly inside the command.
        Threading.PriorityQueue(
            delegate
            {
                Threading.Invoke(
                    delegate
                    {
                        var manager = new WindowManager();
                        var result = manager.ShowDialog(appVm);
                        if (!result.GetValueOrDefault())
                            return;

                        AdditionalApps.Add(appVm.AdditionalApplication);
                        m_HasManuallyChangedDefaultDirectory = true;
                    },
                    DispatcherPriority.Input);
            });
    }

    public override void AttachView(object view, object context = null)
    {
        base.AttachView(view, context);

        // Looks up the grid by its logical name "AppGrid". Views without it keep neither the
        // handler nor the focus element.
        if (view is System.Windows.DependencyObject d)
        {
            var appGrid = System.Windows.LogicalTreeHelper.FindLogicalNode(d, "AppGrid") as System.Windows.Controls.DataGrid;
            if (appGrid != null)
            {
                if (!m_HasAddedDoubleclickEvent)
                {
                    appGrid.MouseDoubleClick += OnAppGridDoubleClick;
                    m_HasAddedDoubleclickEvent = true;
                }

                FocusElement = appGrid;
            }
        }
    }

    private void DoMakeDefault()
    {
        if (AdditionalAppSelected == null)
            return;

        // The prompt defaults to No, so dismissing it leaves the default unchanged.
        if (MessageBoxManager.PromptYesNo(
                m_RootModel?.Window ?? App.MainView,
                Strings.MessageMakeDefaultApplication,
                MessageBoxResult.No) == MessageBoxResult.No)
            return;

        // Only concrete AdditionalApplication selections raise the event; other
        // AdditionalApplicationBase kinds are confirmed but ignored.
        if (AdditionalAppSelected is not AdditionalApplication app)
            return;

        OnAdditionalAppMadeDefault?.Invoke(app);
    }

    private void DoDeleteAdditionalApp()
    {
        if (AdditionalAppSelected != null)
        {
            // Only the list changes here; Save later treats anything missing from the list as
            // deleted.
            AdditionalApps.Remove(AdditionalAppSelected);
        }
    }

    private void DoEditAdditionalApp()
    {
        if (AdditionalAppSelected != null)
        {
            var selected = (AdditionalApplication)AdditionalAppSelected;
            // If the selection is already an edited copy, its recorded original is reused, so
            // editing twice still writes back into the game's real object and not into the earlier
            // copy.
            var original = m_Edits.TryGetValue(selected, out var edit) ? edit.Original : selected;
            var appVm = new AddEditAdditionalAppViewModel(
                (AdditionalApplication)selected.CopyFor(selected.GameId));
            Threading.PriorityQueue(
                delegate
                {
                    Threading.Invoke(
                    delegate
                    {
                        var manager = new WindowManager();
                        var result = manager.ShowDialog(appVm);
                        if (!result.GetValueOrDefault())
                            return;
                        // Swaps the copy into the selected item's place, keeping its position in
                        // the list. The old copy's m_Edits entry stays but is no longer listed, so
                        // Save skips it.
                        AdditionalApps[AdditionalApps.IndexOf(selected)] = appVm.AdditionalApplication;
                        m_Edits[appVm.AdditionalApplication] = (original, appVm);
                    },
                    DispatcherPriority.Input);
                });
        }
    }

    public event Action<AdditionalApplication> OnAdditionalAppMadeDefault;

    /// <summary>
    /// Derived from the selection, which is why the AdditionalAppSelected setter also raises its
    /// change notification.
    /// </summary>
    public bool AdditionalAppCommandsEnabled =>
        AdditionalAppSelected != null;

    public string AdditionalAppExplanationLabel =>
        Strings.LabelAdditionaApplicationExplanation;

    public BindableCollection<AdditionalApplicationBase> AdditionalApps =>
        _AdditionalApps;

    /// <summary>
    /// Each read builds a new command around the same handler.
    /// </summary>
    public ActionCommand AdditionalAppsAddCommand =>
        new(DoAddAdditionalApp);

    public string AdditionalAppsAddLabel =>
        Strings.LabelAddApplication+"...";
    
    public ActionCommand AdditionalAppsDefaultCommand =>
        new(DoMakeDefault);

    public ActionCommand AdditionalAppsDeleteCommand =>
        new(DoDeleteAdditionalApp);

    public ActionCommand AdditionalAppsEditCommand =>
        new(DoEditAdditionalApp);

    public string AdditionalAppsEditLabel =>
        Strings.LabelEditApplication+"...";

    public AdditionalApplicationBase? AdditionalAppSelected
    {
        get => m_AdditionalAppSelected;
        set
        {
            m_AdditionalAppSelected = value;
            NotifyOfPropertyChange(() => AdditionalAppSelected);
            NotifyOfPropertyChange(() => AdditionalAppCommandsEnabled);
        }
    }

    public string AdditionalAppsTabLabel =>
        Strings.FieldAdditionalApps;

    /// <summary>
    /// Suggested starting folder. The launching page's application path gives its containing folder
    /// when that file exists. Otherwise an existing root folder gives its parent, because
    /// GetDirectoryName of a folder path drops the last segment. For example, a root folder of
    /// C:\Games\Foo yields C:\Games. Failing both, the Games folder under NamingHelper.RootFolder
    /// is used.
    /// </summary>
    public string DefaultDirectory
    {
        get
        {
            if (m_HasManuallyChangedDefaultDirectory)
                return string.Empty;

            var launchingPage = m_LaunchingPage;
            if (!string.IsNullOrWhiteSpace(launchingPage?.ApplicationPath) && File.Exists(
                    FileHelper.GetFullPath(m_LaunchingPage.ApplicationPath)))
            {
                return Path.GetDirectoryName(FileHelper.GetFullPath(m_LaunchingPage.ApplicationPath));
            }

            var rootFolderPage = m_RootFolderPage;
            if (!string.IsNullOrWhiteSpace(rootFolderPage?.RootFolder) && Directory.Exists(
                    FileHelper.GetFullPath(m_RootFolderPage.RootFolder)))
            {
                return Path.GetDirectoryName(FileHelper.GetFullPath(m_RootFolderPage.RootFolder));
            }

            return Path.Combine(NamingHelper.RootFolder, "Games");
        }
    }

    public string DeleteLabel =>
        Strings.LabelDeleteApplication;
    
    public string MakeDefaultLabel =>
        Strings.LabelMakeDefault;

    public string NameLabel =>
        Strings.LabelName;

    public string PathLabel =>
        Strings.LabelPath;

    /// <summary>
    /// Stores the root model and the launching and root-folder pages that DefaultDirectory reads,
    /// then fills the list with the game's existing applications.
    /// </summary>
    public override void OnFormLoad(AddEditGameViewModel rootModel)
    {
        m_RootModel = rootModel;
        m_GameId = rootModel.Game.Id;
        m_LaunchingPage = rootModel.GetChild<AddEditGameLaunchingPageViewModel>();
        m_RootFolderPage = rootModel.GetChild<AddEditGameRootFolderPageViewModel>();

        if (rootModel.Game?.AdditionalApplications?.Count > 0)
        {
            AdditionalApps.AddRange(rootModel.Game.AdditionalApplications);
        }
    }

    /// <summary>
    /// Drains the game's applications into remaining, then re-adds the listed ones in list order.
    /// Anything still in remaining afterwards was deleted on this page.
    /// </summary>
    public override void Save(Game game)
    {
        var remaining = new System.Collections.Generic.List<AdditionalApplicationBase>();
        while (game.AdditionalApplications.Count > 0)
        {
            var additionalApplication = game.AdditionalApplications.Take()!;
            remaining.Add(additionalApplication);
        }

        foreach (var listed in AdditionalApps)
        {
            var additionalApplication = listed;
            if (m_Edits.TryGetValue(listed, out var edit))
            {
                // Copies the dialog's values into the original object and adds that original, so
                // the game keeps its own instance instead of the copy.
                edit.Edit.Write(edit.Original);
                additionalApplication = edit.Original;
            }
            game.AdditionalApplications.Add(additionalApplication);
            // Removing by instance takes the kept application out of the deleted set. New
            // applications were never in remaining, so removing them has no effect.
            remaining.Remove(additionalApplication);
        }

        foreach (var additionalApplication in remaining)
        {
            if (additionalApplication is AdditionalApplication gameApp)
            {
                if (!string.IsNullOrWhiteSpace(gameApp.GogAppId))
                {
                    Root.DataManager.IgnoredGameIds.TryAdd("gog://" + gameApp.GogAppId, null);
                }
                else if (gameApp.ApplicationPath?.Contains("://") == true)
                {
                    Root.DataManager.IgnoredGameIds.TryAdd(gameApp.ApplicationPath, null);
                }
            }
        }
    }

    /// <summary>
    /// This page never blocks saving.
    /// </summary>
    public override bool ValidateValues() =>
        true;

    #region Event Handlers

    private void OnAppGridDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) =>
        DoEditAdditionalApp();

    #endregion
}
