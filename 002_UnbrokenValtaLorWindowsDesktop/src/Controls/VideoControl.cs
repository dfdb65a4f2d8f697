using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Unbroken.ValtaLor.Windows.Desktop.Controls;

/// <summary>
/// A video player: a MediaElement that plays the file named by <see cref="Source"/>, looping, and starts on its own
/// when the settings ask for auto-playing details videos. The control that played last is the current one: the
/// static <see cref="PauseOrResumeVideo"/> and <see cref="Stop"/> act on it (the game details and the main view
/// call them without holding the control).
/// </summary>
public class VideoControl : UserControl
{
    public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(nameof(Source), typeof(string), typeof(VideoControl), new PropertyMetadata(null, OnSourceChanged));

    private static VideoControl s_Current;

    private readonly MediaElement mediaElement;

    public VideoControl()
    {
        mediaElement = new MediaElement
        {
            LoadedBehavior = MediaState.Manual,
            UnloadedBehavior = MediaState.Manual,
            Stretch = Stretch.Uniform,
            ScrubbingEnabled = true,
        };
        mediaElement.MediaEnded += OnMediaEnded;
        Content = mediaElement;
        Unloaded += (sender, e) => StopVideo();
    }

    /// <summary>The full path of the video file; null or empty shows nothing.</summary>
    public string Source
    {
        get => (string) GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    /// <summary>Whether a video is loaded and held paused.</summary>
    public bool IsPaused { get; private set; }

    /// <summary>Whether a video is loaded and playing.</summary>
    public bool IsPlaying { get; private set; }

    /// <summary>Pauses the current video when it plays, plays it again when it was paused.</summary>
    public static void PauseOrResumeVideo()
    {
        s_Current?.PauseOrResume();
    }

    /// <summary>Stops the current video and lets go of its file.</summary>
    public static void Stop()
    {
        s_Current?.StopVideo();
    }

    public void Play()
    {
        var path = Source;
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
        {
            StopVideo();
            return;
        }

        if (s_Current != null && s_Current != this)
        {
            s_Current.StopVideo();
        }

        s_Current = this;
        var uri = new Uri(Path.GetFullPath(path));
        if (mediaElement.Source != uri)
        {
            mediaElement.Source = uri;
        }

        mediaElement.Play();
        IsPlaying = true;
        IsPaused = false;
    }

    public void PauseOrResume()
    {
        if (IsPlaying)
        {
            mediaElement.Pause();
            IsPlaying = false;
            IsPaused = true;
        }
        else
        {
            Play();
        }
    }

    public void StopVideo()
    {
        if (mediaElement.Source != null)
        {
            mediaElement.Stop();
            mediaElement.Close();
            mediaElement.Source = null;
        }

        IsPlaying = false;
        IsPaused = false;
        if (s_Current == this)
        {
            s_Current = null;
        }
    }

    private void OnMediaEnded(object sender, RoutedEventArgs e)
    {
        mediaElement.Position = TimeSpan.Zero;
        mediaElement.Play();
    }

    private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (VideoControl) d;
        control.StopVideo();
        if (string.IsNullOrWhiteSpace((string) e.NewValue))
        {
            return;
        }

        if (Root.DataManager?.Settings?.AutoPlayDetailsVideo ?? true)
        {
            control.Play();
        }
        else
        {
            if (s_Current != null && s_Current != control)
            {
                s_Current.StopVideo();
            }

            s_Current = control;
            control.IsPaused = true;
        }
    }
}
