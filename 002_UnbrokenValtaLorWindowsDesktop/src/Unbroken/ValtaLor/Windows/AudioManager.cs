using System;
using System.Collections.Generic;
using NAudio.CoreAudioApi;
using Unbroken.ValtaLor.Data;

namespace Unbroken.ValtaLor.Windows
{
    /// <summary>
    /// Mutes the game being played while its pause screen is open: the Windows audio sessions (WASAPI, through NAudio) of its
    /// process (GameBase.LaunchingProcess) that are not muted yet are muted, and only those are unmuted again.
    /// </summary>
    public static class AudioManager
    {
        private static readonly List<SimpleAudioVolume> s_Muted = new List<SimpleAudioVolume>();

        public static void MuteIfNeeded()
        {
            var process = GameBase.LaunchingProcess;
            if (process == null)
                return;
            try
            {
                using (var devices = new MMDeviceEnumerator())
                {
                    foreach (var device in devices.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active))
                    {
                        var sessions = device.AudioSessionManager.Sessions;
                        for (var i = 0; i < sessions.Count; i++)
                        {
                            var session = sessions[i];
                            var volume = session.SimpleAudioVolume;
                            if (session.GetProcessID == (uint)process.Id && !volume.Mute)
                            {
                                volume.Mute = true;
                                s_Muted.Add(volume);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Root.Logging.PublishIgnoredException(ex);
            }
        }

        public static void UnmuteIfNeeded()
        {
            foreach (var volume in s_Muted)
            {
                try
                {
                    volume.Mute = false;
                }
                catch (Exception ex)
                {
                    Root.Logging.PublishIgnoredException(ex);
                }
            }
            s_Muted.Clear();
        }
    }
}
