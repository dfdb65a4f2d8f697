namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

/// <summary>
/// The audit: each game of the platform (all platforms when none) with what it lacks: its application file on disk,
/// and the usual images, video, music and manual. Can show only the games that lack something.
/// </summary>
public class AuditViewModel : ViewModelBase
{
    private readonly Platform m_Platform;
    private readonly AuditRow[] m_Rows;
    private bool m_OnlyIncomplete;

    public AuditViewModel(Platform platform)
    {
        m_Platform = platform;
        m_Rows = Root.DataManager.Games.Values.OfType<Game>()
            .Where(g => platform == null || string.Equals(g.Platform, platform.Name, StringComparison.OrdinalIgnoreCase))
            .OrderBy(g => g.Platform, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(g => g.Title, StringComparer.CurrentCultureIgnoreCase)
            .Select(g => new AuditRow(g))
            .ToArray();
    }

    public string Title => m_Platform?.Name ?? Strings.LabelPlatform;

    public string CloseLabel => Strings.LabelOk;

    public string TitleLabel => Strings.LabelTitle;
    public string PlatformLabel => Strings.FieldPlatform;
    public string NoFileLabel => Strings.LabelAuditNoFile;
    public string NoBoxFrontLabel => Strings.LabelAuditNoBoxFront;
    public string NoClearLogoLabel => Strings.LabelAuditNoClearLogo;
    public string NoBackgroundLabel => Strings.LabelAuditNoBackground;
    public string NoScreenshotLabel => Strings.LabelAuditNoScreenshot;
    public string NoVideoLabel => Strings.LabelAuditNoVideo;
    public string NoMusicLabel => Strings.LabelAuditNoMusic;
    public string NoManualLabel => Strings.LabelAuditNoManual;
    public string OnlyIncompleteLabel => Strings.LabelAuditOnlyIncomplete;

    public BindableCollection<AuditRow> Games => new BindableCollection<AuditRow>(m_OnlyIncomplete ? m_Rows.Where(r => r.LacksAnything) : m_Rows);

    public bool OnlyIncomplete
    {
        get => m_OnlyIncomplete;
        set
        {
            m_OnlyIncomplete = value;
            NotifyOfPropertyChange(() => OnlyIncomplete);
            NotifyOfPropertyChange(() => Games);
        }
    }

    public void Close()
    {
        (View as System.Windows.Window)?.Close();
    }

    /// <summary>A game and what it lacks, read once when the audit opens.</summary>
    public class AuditRow
    {
        public AuditRow(Game game)
        {
            Game = game;
            MissingApplication = string.IsNullOrWhiteSpace(game.ApplicationPath) || !Search.RomFiles.Exists(FileHelper.GetFullPath(game.ApplicationPath));
            MissingBoxFrontImage = game.MissingBoxFrontImage;
            MissingClearLogoImage = game.MissingClearLogoImage;
            MissingBackgroundImage = game.MissingBackgroundImage;
            MissingScreenshotImage = game.MissingScreenshotImage;
            MissingVideo = game.MissingVideo;
            MissingMusic = game.MissingMusic;
            MissingManual = game.MissingManual;
        }

        public Game Game { get; }
        public string Title => Game.Title;
        public string Platform => Game.Platform;
        public bool MissingApplication { get; }
        public bool MissingBoxFrontImage { get; }
        public bool MissingClearLogoImage { get; }
        public bool MissingBackgroundImage { get; }
        public bool MissingScreenshotImage { get; }
        public bool MissingVideo { get; }
        public bool MissingMusic { get; }
        public bool MissingManual { get; }

        public bool LacksAnything => MissingApplication || MissingBoxFrontImage || MissingClearLogoImage || MissingBackgroundImage
                                     || MissingScreenshotImage || MissingVideo || MissingMusic || MissingManual;
    }
}
