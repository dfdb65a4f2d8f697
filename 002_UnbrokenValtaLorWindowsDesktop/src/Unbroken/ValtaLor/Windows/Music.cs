using System;
using System.IO;
using System.Linq;
using System.Windows.Media;

namespace Unbroken.ValtaLor.Windows
{
    /// <summary>
    /// The game music player of the main window: a list of tracks (the selected game's music files) played one after another
    /// with WPF's MediaPlayer. The main window's controls follow it through the actions set at start.
    /// </summary>
    public static class Music
    {
        private static MediaPlayer m_Player;
        private static string[] m_Tracks = new string[0];
        private static int m_Index;

        /// <summary>Called when a track starts: title, detail, extra detail, track number, track count, source file.</summary>
        public static Action<string, string, string, int, int, string> NotificationAction { get; set; }

        /// <summary>Called when the track list changes: the tracks, the play button's tool tip, their count.</summary>
        public static Action<string[], string, int> TrackListAction { get; set; }

        /// <summary>Called when playing resumes after a pause.</summary>
        public static Action ResumeAction { get; set; }

        /// <summary>Called when playing stops.</summary>
        public static Action StopAction { get; set; }

        /// <summary>Called when playing pauses.</summary>
        public static Action PauseAction { get; set; }

        public static bool IsPlaying { get; private set; }

        /// <summary>Whether the music playing was started automatically (selecting a game), not by the user.</summary>
        public static bool IsAutoPlaying { get; private set; }

        private static bool IsPaused { get; set; }

        /// <summary>Replaces the track list; starts the first track when <paramref name="autoPlay"/> is set.</summary>
        public static void SetTracks(string[] tracks, bool autoPlay, bool shuffle = false)
        {
            Stop();
            m_Tracks = (tracks ?? new string[0]).Where(File.Exists).ToArray();
            if (shuffle)
            {
                var random = new Random();
                m_Tracks = m_Tracks.OrderBy(_ => random.Next()).ToArray();
            }
            m_Index = 0;
            var toolTip = m_Tracks.Length == 0 ? null : Path.GetFileNameWithoutExtension(m_Tracks[0]);
            TrackListAction?.Invoke(m_Tracks, toolTip, m_Tracks.Length);
            if (autoPlay && m_Tracks.Length > 0)
            {
                PlayTrack(0);
                IsAutoPlaying = true;
            }
        }

        /// <summary>Plays: resumes after a pause, or starts the current track.</summary>
        public static void Play()
        {
            if (m_Tracks.Length == 0)
                return;
            IsAutoPlaying = false;
            if (IsPaused && m_Player != null)
            {
                Threading.Invoke(() => m_Player.Play());
                IsPaused = false;
                IsPlaying = true;
                ResumeAction?.Invoke();
                return;
            }
            PlayTrack(m_Index);
        }

        public static void Next()
        {
            if (m_Tracks.Length > 0)
                PlayTrack((m_Index + 1) % m_Tracks.Length);
        }

        public static void Previous()
        {
            if (m_Tracks.Length > 0)
                PlayTrack((m_Index + m_Tracks.Length - 1) % m_Tracks.Length);
        }

        public static void Pause()
        {
            if (!IsPlaying || m_Player == null)
                return;
            Threading.Invoke(() => m_Player.Pause());
            IsPlaying = false;
            IsPaused = true;
            PauseAction?.Invoke();
        }

        public static void Stop()
        {
            var player = m_Player;
            m_Player = null;
            var wasActive = IsPlaying || IsPaused;
            IsPlaying = IsPaused = IsAutoPlaying = false;
            if (player != null)
            {
                Threading.Invoke(() =>
                {
                    player.Stop();
                    player.Close();
                });
            }
            if (wasActive)
                StopAction?.Invoke();
        }

        private static void PlayTrack(int index)
        {
            m_Index = index;
            var file = m_Tracks[index];
            Threading.Invoke(() =>
            {
                if (m_Player == null)
                {
                    m_Player = new MediaPlayer();
                    m_Player.MediaEnded += (s, e) => Next();
                }
                var volume = Root.DataManager?.Settings?.VolumeNext ?? 50;
                m_Player.Volume = Math.Max(0, Math.Min(1, volume / 100.0));
                m_Player.Open(new Uri(file));
                m_Player.Play();
            });
            IsPlaying = true;
            IsPaused = false;
            NotificationAction?.Invoke(Path.GetFileNameWithoutExtension(file), null, null, index + 1, m_Tracks.Length, file);
        }
    }
}
