/*
 * Runs the import wizard page that asks the EmuMovies service which media types it has and lets
 * the user tick the ones to download. Activating the page queues StartSearch, which either reports
 * missing credentials or queues SearchEmuMovies; that call builds a MediaType row for each
 * supported type, keeps a snapshot of the rows and then shows only the rows whose image type is
 * known to the settings. Cancel/Retry and Configure buttons, status text and the Next button are
 * driven through notifying properties, and their visibility depends on whether PageContent holds
 * any text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search.EmuMovies;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.Forms;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
  public class ImportWizardEmuMoviesViewModel : WizardPageViewModelBase
  {
    /// <summary>
    /// One row of the media grid: an EmuMovies media type, whether to download it, and a
    /// comma-separated list of the local image categories its image type belongs to.
    /// </summary>
    public class MediaType : PropertyChangedBase
    {
      private bool _Download;
      private readonly string _ImageGroup;
      private readonly EmuMoviesMediaType _Type;

      public bool Download
      {
        get { return this._Download; }
        set
        {
          this._Download = value;
          NotifyOfPropertyChange(() => Download);
        }
      }

      public string ImageGroup
      {
        get { return this._ImageGroup; }
      }

      public EmuMoviesMediaType Type
      {
        get { return this._Type; }
      }

      /// <summary>
      /// ImageGroup is built by checking the type's ImageType against each of the nine settings
      /// lists in a fixed order and appending that list's label, with ", " before every label after
      /// the first. For example, an ImageType found only in FrontImageTypes and
      /// ScreenshotImageTypes gives LabelBoxes + ", " + LabelScreenshots. A null type or a blank
      /// ImageType gives an empty group, while Type still stores what was passed.
      /// </summary>
      public MediaType(EmuMoviesMediaType type, bool download)
      {
        this._Type = type;
        this.Download = download;

        if (!String.IsNullOrWhiteSpace(type?.ImageType))
        {
          StringBuilder builder = new StringBuilder();

          if (Root.DataManager.Settings.BackgroundImageTypes.Contains(type.ImageType))
            builder.Append(Strings.LabelBackgrounds);

          if (Root.DataManager.Settings.FrontImageTypes.Contains(type.ImageType))
          {
            if (builder.Length > 0)
              builder.Append(", ");

            builder.Append(Strings.LabelBoxes);
          }

          if (Root.DataManager.Settings.BackImageTypes.Contains(type.ImageType))
          {
            if (builder.Length > 0)
              builder.Append(", ");

            builder.Append(Strings.LabelBoxBack);
          }

          if (Root.DataManager.Settings.Box3DImageTypes.Contains(type.ImageType))
          {
            if (builder.Length > 0)
              builder.Append(", ");

            builder.Append(Strings.Label3dBoxes);
          }

          if (Root.DataManager.Settings.CartFrontImageTypes.Contains(type.ImageType))
          {
            if (builder.Length > 0)
              builder.Append(", ");

            builder.Append(Strings.LabelCarts);
          }

          if (Root.DataManager.Settings.CartBackImageTypes.Contains(type.ImageType))
          {
            if (builder.Length > 0)
              builder.Append(", ");

            builder.Append(Strings.LabelCartBack);
          }

          if (Root.DataManager.Settings.Cart3DImageTypes.Contains(type.ImageType))
          {
            if (builder.Length > 0)
              builder.Append(", ");

            builder.Append(Strings.Label3dCarts);
          }

          if (Root.DataManager.Settings.MarqueeImageTypes.Contains(type.ImageType))
          {
            if (builder.Length > 0)
              builder.Append(", ");

            builder.Append(Strings.LabelMarquees);
          }

          if (Root.DataManager.Settings.ScreenshotImageTypes.Contains(type.ImageType))
          {
            if (builder.Length > 0)
              builder.Append(", ");

            builder.Append(Strings.LabelScreenshots);
          }

          this._ImageGroup = builder.ToString();
        }
        else
          this._ImageGroup = String.Empty;
      }
    }
    /// <summary>
    /// Requested visibility only; the public getter also requires PageContent to be visible.
    /// </summary>
    private Visibility _CancelRetryVisibility;

    private readonly BindableCollection<MediaType> _MediaTypes;
    /// <summary>
    /// Snapshot of every row created by the last successful search. It stays null until then, and
    /// OnActivated uses null to decide whether a search is still needed.
    /// </summary>
    private IReadOnlyCollection<MediaType> _OriginalMediaTypes;
    private string _PageContent;
    private Visibility _ConfigureVisibility;
    /// <summary>
    /// Read by SearchEmuMovies after the service call returns, so cancelling discards the result
    /// rather than interrupting the request.
    /// </summary>
    private bool _SearchCancelled;

    public ImportWizardEmuMoviesViewModel()
    {
      this.Title = Strings.LabelWouldyouLikeToDownloadMediaFromEmuMovies;

      _CancelRetryVisibility = Visibility.Collapsed;
      _ConfigureVisibility = Visibility.Collapsed;

      _MediaTypes = new BindableCollection<MediaType>();

      // Next stays disabled until the search ends in any outcome: success, error, missing
      // credentials or cancellation.
      NextButtonEnabled = false;
    }


    public ActionCommand CancelRetryCommand
    {
      // A new command is created on every read, and each execution toggles between cancelling and
      // retrying through FillPageContent.
      get { return new ActionCommand(() => FillPageContent()); }
    }

    public string CancelRetryLabel
    {
      get
      {
        if (_SearchCancelled)
          return Strings.LabelTryAgain;
        else
          return Strings.LabelCancel;
      }
    }

    public Visibility CancelRetryVisibility
    {
      get
      {
        // Visible only while a status message is shown, so clearing PageContent after a successful
        // search hides the button even if the flag is still set.
        if ((this.PageContentVisibility == Visibility.Visible) &&
          (_CancelRetryVisibility == Visibility.Visible))
        {
          return Visibility.Visible;
        }
        else
          return Visibility.Collapsed;
      }
      set
      {
        _CancelRetryVisibility = value;

        NotifyOfPropertyChange(() => CancelRetryVisibility);
      }
    }

    public string CheckAllLabel
    {
      get { return Strings.LabelCheckAll; }
    }

    public string CheckNoneLabel
    {
      get { return Strings.LabelCheckNone; }
    }

    public string ConfigureLabel
    {
      get { return Strings.LabelConfigureEmuMovies; }
    }

    public Visibility ConfigureVisibility
    {
      get
      {
        // Same rule as CancelRetryVisibility: the Configure button needs both its own flag and a
        // non-blank PageContent.
        if ((this.PageContentVisibility == Visibility.Visible) &&
          (_ConfigureVisibility == Visibility.Visible))
        {
          return Visibility.Visible;
        }
        else
          return Visibility.Collapsed;
      }
      set
      {
        _ConfigureVisibility = value;

        NotifyOfPropertyChange(() => ConfigureVisibility);
      }
    }

    public Visibility DataGridVisibility
    {
      get
      {
        // Change notification for this property is raised only at the end of a successful search.
        if (MediaTypes.Count == 0)
          return Visibility.Collapsed;
        else
          return Visibility.Visible;
      }
    }

    public string DownloadLabel
    {
      get { return Strings.LabelDownload; }
    }

    public string MediaTypeLabel
    {
      get { return Strings.LabelMediaType; }
    }

    public BindableCollection<MediaType> MediaTypes
    {
      get { return this._MediaTypes; }
    }

    public string PageContent
    {
      get { return this._PageContent; }
      set
      {
        this._PageContent = value;

        NotifyOfPropertyChange(() => PageContent);
        // Both visibility properties below depend on PageContent, so the bindings are told they
        // changed too.
        NotifyOfPropertyChange(() => PageContentVisibility);
        NotifyOfPropertyChange(() => ConfigureVisibility);
      }
    }

    public Visibility PageContentVisibility
    {
      get
      {
        if (!String.IsNullOrWhiteSpace(this.PageContent))
          return Visibility.Visible;

        return Visibility.Collapsed;
      }
    }

    public bool SearchCancelled
    {
      get { return this._SearchCancelled; }
      set
      {
        this._SearchCancelled = value;

        NotifyOfPropertyChange(() => CancelRetryLabel);

        // Setting the flag to false only refreshes the label; the retry path in FillPageContent
        // shows the wait message itself.
        if (_SearchCancelled)
        {
          this.PageContent = Strings.LabelEmuMoviesSearchWasCancelled;

          this.CancelRetryVisibility = Visibility.Visible;
          this.ConfigureVisibility = Visibility.Collapsed;

          Threading.Invoke(() =>
            {
              NextButtonEnabled = true;
              this.WizardViewModel.NextEnabled = true;
            }, DispatcherPriority.Input);
        }
      }
    }

    public override void AttachView(object view, object context = null)
    {
      base.AttachView(view, context);

      var v = this.View;

      if (v != null)
      {
        // Looks up the grid by its logical name and localizes the first three column headers, so
        // the view is expected to define at least three columns.
        var dataGrid = LogicalTreeHelper.FindLogicalNode(v, "MediaGrid")
          as DataGrid;

        if (dataGrid != null)
        {
          dataGrid.Columns[0].Header = new TextBlock()
          {
            HorizontalAlignment = HorizontalAlignment.Center,
            Text = this.DownloadLabel
          };

          dataGrid.Columns[1].Header = MediaTypeLabel;
          dataGrid.Columns[2].Header = Strings.LabelImageGroup;
        }
      }
    }

    public void ConfigureEmuMovies()
    {
      using (ConfigureEmuMoviesForm efrm = new ConfigureEmuMoviesForm())
      {
        if (efrm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
          return;

        // After a successful dialog the page is activated again. If a search has already succeeded
        // this only refilters the rows; otherwise it starts a new search with the saved
        // credentials.
        this.OnActivated();
      }
    }

    private void FillMediaTypes()
    {
      // Nothing is filtered until a search has produced rows and the image types page exposes a
      // MediaLimit.
      if (_OriginalMediaTypes == null ||
        this.WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.MediaLimit == null)
        return;

      // Gathers every non-blank image type from the nine settings lists into a set, then adds a
      // fixed list of extra names so those types are offered too.
      var imageTypes = new HashSet<string>(
        Root.DataManager.Settings.BackgroundImageTypes
        .Concat(Root.DataManager.Settings.FrontImageTypes)
        .Concat(Root.DataManager.Settings.BackImageTypes)
        .Concat(Root.DataManager.Settings.Box3DImageTypes)
        .Concat(Root.DataManager.Settings.CartFrontImageTypes)
        .Concat(Root.DataManager.Settings.CartBackImageTypes)
        .Concat(Root.DataManager.Settings.Cart3DImageTypes)
        .Concat(Root.DataManager.Settings.MarqueeImageTypes)
        .Concat(Root.DataManager.Settings.ScreenshotImageTypes)
        .Where(t => !String.IsNullOrWhiteSpace(t)));

      imageTypes.Add("Arcade - Cabinet");
      imageTypes.Add("Arcade - Circuit Board");
      imageTypes.Add("Arcade - Control Panel");
      imageTypes.Add("Arcade - Controls Information");
      imageTypes.Add("Box - Full");
      imageTypes.Add("Box - Spine");
      imageTypes.Add("Clear Logo");

      // The grid is refilled from the snapshot, so the same MediaType objects reappear and keep
      // their Download choices across reactivations.
      this.MediaTypes.Clear();

      this.MediaTypes.AddRange(
        from m in _OriginalMediaTypes
        where String.IsNullOrWhiteSpace(m.Type.ImageType) ||
          imageTypes.Contains(m.Type.ImageType)
        select m);
    }

    private void StartSearch()
    {
      // A blank user id or stored password skips the service call. The page shows a message and
      // the Configure button and lets the user move on without EmuMovies.
      if (String.IsNullOrWhiteSpace(Root.DataManager?.Settings?.EmuMoviesUserId) ||
        String.IsNullOrWhiteSpace(Root.DataManager?.Settings?.EmuMoviesPassword))
      {
        this.PageContent = Strings.LabelEmuMoviesCredentialsNotConfigured;

        this.ConfigureVisibility = Visibility.Visible;

        Threading.Invoke(() =>
          {
            NextButtonEnabled = true;
            this.WizardViewModel.NextEnabled = true;
          }, DispatcherPriority.Input);
      }
      else
        Threading.PriorityQueue(() => SearchEmuMovies());
    }

    public override void OnActivated()
    {
      // On reactivation the earlier results are reused and only the filter runs again, because the
      // image type settings may have changed.
      if (_OriginalMediaTypes != null)
      {
        this.FillMediaTypes();

        if (this.WizardViewModel != null)
          this.WizardViewModel.NextEnabled = true;
      }
      else
      {
        // The wait message also makes PageContentVisibility visible, which the Cancel/Retry button
        // needs.
        this.PageContent = Strings.LabelPleaseWaitParsingEmumovies;

        this.ConfigureVisibility = Visibility.Collapsed;

        Threading.PriorityQueue(() => StartSearch());
      }
    }

    public override void OnCancelled() { }

    public override void OnDeactivated() { }
    

    public void SelectAll()
    {
      // Only affects rows that pass the current filter; rows hidden by FillMediaTypes keep their
      // choice.
      foreach (MediaType m in this.MediaTypes)
        m.Download = true;
    }

    public void SelectNone()
    {
      foreach (MediaType m in this.MediaTypes)
        m.Download = false;
    }

    public override bool Validate()
    {
      // The page never blocks the wizard; Next is controlled through NextEnabled instead.
      return true;
    }

    private void FillPageContent()
    {
      // If the last search was cancelled, this path clears the flag, disables Next again and
      // queues a fresh search. Otherwise it marks the running search as cancelled, which shows the
      // cancelled message and enables Next.
      if (_SearchCancelled)
      {
        this.SearchCancelled = false;

        Threading.Invoke(() =>
          {
            NextButtonEnabled = false;
            this.WizardViewModel.NextEnabled = false;
          }, DispatcherPriority.Input);

        this.PageContent = Strings.LabelPleaseWaitParsingEmumovies;

        this.ConfigureVisibility = Visibility.Collapsed;

        Threading.PriorityQueue(() => StartSearch());
      }
      else
      {
        this.SearchCancelled = true;
      }
    }

    private void SearchEmuMovies()
    {
      EmuMoviesWrapper.EmuMoviesError error = EmuMoviesWrapper.EmuMoviesError.None;
      IList<string> mediaTypes;

      using (new WaitCursor())
      {
        // The Cancel/Retry button is shown for the length of the service call. SearchCancelled is
        // reset here so that a cancel arriving during the call can be detected afterward.
        Threading.Invoke(() =>
          {
            this.CancelRetryVisibility = Visibility.Visible;
            this.ConfigureVisibility = Visibility.Collapsed;

            this.SearchCancelled = false;
          }, DispatcherPriority.Input);

        var user = Root.DataManager.Settings.EmuMoviesUserId;

        // The stored password is decrypted before use, with the settings Id passed as both of the
        // extra arguments.
        var pass = Rijndael.Decrypt(Root.DataManager.Settings.EmuMoviesPassword,
          Root.DataManager.Settings.Id, Root.DataManager.Settings.Id);

        mediaTypes = EmuMoviesWrapper.GetAllMediaTypes(user, pass, out error);
      }

      if (_SearchCancelled)
        return;

      // Errors are checked before the result list. A failed login offers Configure and returns
      // without touching the rows or the snapshot.
      if (error == EmuMoviesWrapper.EmuMoviesError.AuthenticationFailure)
      {
        this.PageContent = Strings.LabelEmuMoviesUnableToLogin;

        this.CancelRetryVisibility = Visibility.Collapsed;
        this.ConfigureVisibility = Visibility.Visible;

        Threading.Invoke(() =>
          {
            NextButtonEnabled = true;
            this.WizardViewModel.NextEnabled = true;
          }, DispatcherPriority.Input);

        return;
      }
      else if (error == EmuMoviesWrapper.EmuMoviesError.InvalidSystem)
      {
        this.PageContent = Strings.LabelEmuMoviesInvalidSystem;

        this.CancelRetryVisibility = Visibility.Collapsed;

        Threading.Invoke(() =>
          {
            NextButtonEnabled = true;
            this.WizardViewModel.NextEnabled = true;
          }, DispatcherPriority.Input);
      }
      else if (mediaTypes == null || (mediaTypes.Count == 0))
      {
        this.PageContent = Strings.LabelEmuMoviesGameNotFound;

        this.CancelRetryVisibility = Visibility.Collapsed;

        Threading.Invoke(() =>
          {
            NextButtonEnabled = true;
            this.WizardViewModel.NextEnabled = true;
          }, DispatcherPriority.Input);
      }
      else
      {
        // Each name from the service is mapped to an EmuMoviesMediaType; names that yield null or
        // an unsupported type are dropped, and the rest are sorted by FriendlyName.
        foreach (var type in from t in mediaTypes
                             select EmuMoviesMediaType.GetMediaType(t) into t
                             where t != null && t.Supported
                             orderby t.FriendlyName
                             select t)
        {
          var friendly = "EmuMovies " + type;
          // The default Download state for each row comes from a per-type ImageTypeSettings entry
          // keyed "EmuMovies " + type. The entry is created on first sight and reused on later
          // searches.
          ImageTypeSettings settings = Root.DataManager.ImageTypeSettings.GetOrAdd(friendly, s => 
            new ImageTypeSettings(s));

          this._MediaTypes.Add(new MediaType(type, settings.IsDefault));
        }

        // The full list is copied before filtering, because FillMediaTypes clears _MediaTypes and
        // refills it from this copy.
        _OriginalMediaTypes = new List<MediaType>(this._MediaTypes);

        FillMediaTypes();

        // Clearing the message hides the status text and, through the visibility getters, the
        // Cancel/Retry and Configure buttons, which leaves the grid in view.
        this.PageContent = null;
        this.CancelRetryVisibility = Visibility.Collapsed;

        this.NotifyOfPropertyChange(() => DataGridVisibility);

        Threading.Invoke(() =>
          {
            NextButtonEnabled = true;
            this.WizardViewModel.NextEnabled = true;
          }, DispatcherPriority.Input);
      }
    }
  }
}
