using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.GameControllers
{
    /// <summary>
    /// Reads the connected game controllers on a timer (<see cref="GameControllerDevices"/>) and hands each one's status,
    /// built from the saved bindings (<see cref="ControllerBindings"/>) and its reading before, to the handler.
    /// </summary>
    public sealed class GameControllerPoller : IDisposable
    {
        private readonly Action<GameControllerStatus> m_Handler;
        private readonly Dictionary<string, int[]> m_Previous = new Dictionary<string, int[]>();
        private Timer m_Timer;
        private int m_Polling;

        public GameControllerPoller(Action<GameControllerStatus> handler) => m_Handler = handler;

        public void Start(int intervalMilliseconds = 50) => m_Timer = new Timer(_ => Poll(), null, 0, intervalMilliseconds);

        public void Poll()
        {
            if (Interlocked.Exchange(ref m_Polling, 1) == 1)
                return;
            try
            {
                var readings = GameControllerDevices.ReadPressedButtons();
                var bindings = ControllerBindings.GetAll();
                foreach (var reading in readings)
                {
                    m_Previous.TryGetValue(reading.Key, out var previous);
                    m_Previous[reading.Key] = reading.Value;
                    m_Handler(new GameControllerStatus(bindings, reading.Value, previous));
                }
                foreach (var gone in m_Previous.Keys.Except(readings.Keys).ToList())
                    m_Previous.Remove(gone);
            }
            catch (Exception ex)
            {
                Root.Logging.PublishIgnoredException(ex);
            }
            finally
            {
                m_Polling = 0;
            }
        }

        public void Dispose()
        {
            m_Timer?.Dispose();
            m_Timer = null;
        }
    }
}
