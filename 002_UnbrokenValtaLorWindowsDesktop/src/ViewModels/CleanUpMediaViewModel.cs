/*
 * Backs a dialog where the user picks which media kinds (images, videos, manuals, music) to clean
 * up, for one platform or none, and whether to scan roughly. The caller reads the option
 * properties and Cancelled after the dialog closes. Cancelled starts true, so only a call to Ok
 * marks the choice as confirmed, and any other way the window closes leaves it reported as
 * cancelled.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Logging;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;

public class CleanUpMediaViewModel : Screen
{
    private readonly Unbroken.ValtaLor.Windows.Data.Platform _platform;

    private bool _images;

    private bool _videos;

    private bool _manuals;

    private bool _music;

    private bool _scanRough;

    private bool _cancelled;

    public string TitleLabel
    {
        get
        {
            // With no platform the generic title is used; otherwise the platform's Name is
            // formatted into the hyphenated title string.
            if (_platform is null)
            {
                return Strings.LabelCleanUpMedia;
            }
            return string.Format(Strings.LabelCleanUpMediaHyphenPlatform, _platform.Name);
        }
    }

    public string DescriptionLabel => Strings.LabelCleanUpMediaDescriptionNew;

    public string ImagesLabel => Strings.LabelImages;

    public string VideosLabel => Strings.LabelVideos;

    public string ManualsLabel => Strings.LabelManuals;

    public string MusicLabel => Strings.LabelMusicCautious;

    public string OkLabel => Strings.LabelOk;

    public string CancelLabel => Strings.LabelCancel;

    public string ScanRoughLabel => Strings.LabelScanRough;

    public bool Images
    {
        get
        {
            return _images;
        }
        set
        {
            // Notifies only on a real change, so assigning the same value raises no
            // PropertyChanged; the other option setters follow the same pattern.
            if (value != _images)
            {
                _images = value;
                NotifyOfPropertyChange(() => Images);
            }
        }
    }

    public bool Videos
    {
        get
        {
            return _videos;
        }
        set
        {
            if (value != _videos)
            {
                _videos = value;
                NotifyOfPropertyChange(() => Videos);
            }
        }
    }

    public bool Manuals
    {
        get
        {
            return _manuals;
        }
        set
        {
            if (value != _manuals)
            {
                _manuals = value;
                NotifyOfPropertyChange(() => Manuals);
            }
        }
    }

    public bool Music
    {
        get
        {
            return _music;
        }
        set
        {
            if (value != _music)
            {
                _music = value;
                NotifyOfPropertyChange(() => Music);
            }
        }
    }

    public bool ScanRough
    {
        get
        {
            return _scanRough;
        }
        set
        {
            if (value != _scanRough)
            {
                _scanRough = value;
                NotifyOfPropertyChange(() => ScanRough);
            }
        }
    }

    /// <summary>
    /// Raises no change notification, unlike the option properties, and can only be changed from
    /// inside the class.
    /// </summary>
    public bool Cancelled
    {
        get
        {
            return _cancelled;
        }
        private set
        {
            _cancelled = value;
        }
    }

    public CleanUpMediaViewModel(Unbroken.ValtaLor.Windows.Data.Platform platform)
        : base()
    {
        // Images, videos and manuals start checked, while music and rough scan stay false by
        // default and must be opted into.
        this.Images = true;
        this.Videos = true;
        this.Manuals = true;
        // Defaulting to cancelled means that closing the window without going through Ok reports a
        // cancellation.
        this.Cancelled = true;
		_platform = platform;
    }

    public void Ok()
    {
        // The flag is cleared before TryClose, so it is already false by the time the close
        // completes.
        this.Cancelled = false;
		TryClose(null);
	}

    public void Cancel()
    {
        // Only the flag is set here; this method does not close the window.
        this.Cancelled = true;
	}
}
