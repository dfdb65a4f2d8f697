using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// The controls bar under the games: the music buttons (play, pause, previous, next) and volume for the
    /// selected games' music, the box size, and whether titles show under all boxes.
    /// </summary>
    public class ControlsViewModel : ViewModelBase
    {
        private bool m_NextEnabled;
        private bool m_PreviousEnabled;
        private bool m_PlayEnabled;
        private Visibility m_PlayVisibility = Visibility.Visible;
        private Visibility m_PauseVisibility = Visibility.Collapsed;
        private string m_PlayPauseToolTip;
        private bool m_TextEnabled;
        private double m_VolumeValue = Root.DataManager?.Settings?.VolumeNext ?? 50;
        private string[] m_Tracks = new string[0];

        public bool NextEnabled
        {
            get => m_NextEnabled;
            set
            {
                m_NextEnabled = value;
                NotifyOfPropertyChange(() => NextEnabled);
            }
        }

        public bool PreviousEnabled
        {
            get => m_PreviousEnabled;
            set
            {
                m_PreviousEnabled = value;
                NotifyOfPropertyChange(() => PreviousEnabled);
            }
        }

        public bool PlayEnabled
        {
            get => m_PlayEnabled;
            set
            {
                m_PlayEnabled = value;
                NotifyOfPropertyChange(() => PlayEnabled);
            }
        }

        public Visibility PlayVisibility
        {
            get => m_PlayVisibility;
            set
            {
                m_PlayVisibility = value;
                NotifyOfPropertyChange(() => PlayVisibility);
            }
        }

        public Visibility PauseVisibility
        {
            get => m_PauseVisibility;
            set
            {
                m_PauseVisibility = value;
                NotifyOfPropertyChange(() => PauseVisibility);
            }
        }

        /// <summary>What plays (or would play): the track and the game.</summary>
        public string PlayPauseToolTip
        {
            get => m_PlayPauseToolTip;
            set
            {
                m_PlayPauseToolTip = value;
                NotifyOfPropertyChange(() => PlayPauseToolTip);
            }
        }

        /// <summary>Whether the titles show under every box (not only under boxes without an image).</summary>
        public bool TextEnabled
        {
            get => m_TextEnabled;
            set
            {
                if (m_TextEnabled == value)
                {
                    return;
                }

                m_TextEnabled = value;
                NotifyOfPropertyChange(() => TextEnabled);
                if (App.MainViewModel?.ContentViewModel is BoxesContentViewModel boxes)
                {
                    boxes.TextVisibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>The music volume, 0 to 100; the next track plays at it.</summary>
        public double VolumeValue
        {
            get => m_VolumeValue;
            set
            {
                m_VolumeValue = value;
                if (Root.DataManager?.Settings != null)
                {
                    Root.DataManager.Settings.VolumeNext = value;
                }

                NotifyOfPropertyChange(() => VolumeValue);
            }
        }

        /// <summary>The size of the boxes (the main window's box size).</summary>
        public double BoxSize
        {
            get => App.MainViewModel?.BoxSize ?? 0;
            set
            {
                if (App.MainViewModel != null)
                {
                    App.MainViewModel.BoxSize = value;
                }
            }
        }

        public void Play()
        {
            Music.Play();
        }

        public void Pause()
        {
            Music.Pause();
        }

        public void Next()
        {
            Music.Next();
        }

        public void Previous()
        {
            Music.Previous();
        }

        /// <summary>Takes the music of the selected games as the track list (starting it when music plays automatically).</summary>
        public void SelectionChanged(IList<ItemViewModelBase> selectedItems)
        {
            var tracks = (selectedItems ?? new List<ItemViewModelBase>())
                .Select(i => i?.Game?.GetMusicPath())
                .Where(path => !string.IsNullOrEmpty(path))
                .Distinct()
                .ToArray();

            // The same games again (a repopulated list): the music goes on.
            if (tracks.SequenceEqual(m_Tracks))
            {
                return;
            }

            m_Tracks = tracks;
            var main = App.MainViewModel;
            Music.SetTracks(tracks, main?.AutoPlayMusic == true && main.EmulatorBeingRun == null, main?.ShuffleMusic == true);
        }
    }
}
