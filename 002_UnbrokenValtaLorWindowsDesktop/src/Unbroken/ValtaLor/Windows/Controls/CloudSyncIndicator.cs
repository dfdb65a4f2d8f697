using System;
using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Controls
{
    /// <summary>
    /// The cloud sync button a theme may show: clicking it runs CloudConnectionAction (the Bootstrapper sets it to the
    /// cloud connect menu action).
    /// </summary>
    public class CloudSyncIndicator : Button
    {
        public static Action CloudConnectionAction { get; set; }

        protected override void OnClick()
        {
            base.OnClick();
            CloudConnectionAction?.Invoke();
        }
    }
}
