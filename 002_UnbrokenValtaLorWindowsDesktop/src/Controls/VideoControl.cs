using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Controls
{
	/// <summary>
	/// Plays a game's video (Source) in a loop. The videos shown are one set for the whole program: Stop stops them all (when the
	/// details change), PauseOrResumeVideo pauses the playing ones or resumes the paused ones (a click on the video, the window
	/// losing the focus).
	/// </summary>
	public class VideoControl : ContentControl
	{
		public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(nameof(Source), typeof(Uri), typeof(VideoControl),
			new PropertyMetadata(null, OnSourceChanged));

		private static readonly List<WeakReference<VideoControl>> m_Controls = new List<WeakReference<VideoControl>>();

		private readonly MediaElement _Media;
		private bool _Playing;

		public VideoControl()
		{
			_Media = new MediaElement { LoadedBehavior = MediaState.Manual, UnloadedBehavior = MediaState.Stop };
			_Media.MediaEnded += (sender, args) =>
			{
				_Media.Position = TimeSpan.Zero;
				_Media.Play();
			};
			Content = _Media;
			lock (m_Controls)
				m_Controls.Add(new WeakReference<VideoControl>(this));
		}

		public Uri Source
		{
			get => (Uri)GetValue(SourceProperty);
			set => SetValue(SourceProperty, value);
		}

		/// <summary>Stops every video shown.</summary>
		public static void Stop()
		{
			foreach (var control in GetControls())
			{
				OnControlThread(control, () =>
				{
					control._Media.Stop();
					control._Playing = false;
				});
			}
		}

		/// <summary>
		/// Pauses the videos playing; when none plays and the main window is active, resumes the ones that have a video (so the
		/// repeated calls while the window loses the focus only pause).
		/// </summary>
		public static void PauseOrResumeVideo()
		{
			var controls = GetControls();
			var anyPlaying = controls.Exists(c => c._Playing);
			foreach (var control in controls)
			{
				OnControlThread(control, () =>
				{
					if (anyPlaying)
					{
						control._Media.Pause();
						control._Playing = false;
					}
					else if (State.MainWindowActive && control._Media.Source != null)
					{
						control._Media.Play();
						control._Playing = true;
					}
				});
			}
		}

		private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = (VideoControl)d;
			control._Media.Stop();
			control._Media.Source = e.NewValue as Uri;
			// without auto-play (AutoPlayDetailsVideo) the video waits, paused, for a click
			control._Playing = control._Media.Source != null && Root.DataManager?.Settings?.AutoPlayDetailsVideo != false;
			if (control._Playing)
				control._Media.Play();
			else if (control._Media.Source != null)
				control._Media.Pause();
		}

		private static void OnControlThread(VideoControl control, Action action)
		{
			if (control.Dispatcher.CheckAccess())
				action();
			else
				control.Dispatcher.Invoke(action);
		}

		private static List<VideoControl> GetControls()
		{
			var controls = new List<VideoControl>();
			lock (m_Controls)
			{
				m_Controls.RemoveAll(r => !r.TryGetTarget(out _));
				foreach (var reference in m_Controls)
				{
					if (reference.TryGetTarget(out var control))
						controls.Add(control);
				}
			}
			return controls;
		}
	}
}
