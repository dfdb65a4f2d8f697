/*
 * A Notification subtype with no behaviour of its own. Both constructors hand their icon, message,
 * optional label-to-action buttons, minimum lifespan and error flag straight to the base class.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Unbroken.ValtaLor.Windows.Desktop.Notifications;

public class UpdateFoundNotification : Notification
{
    public UpdateFoundNotification( ImageSource icon, string message, int minLifeSpan = 0, bool isError = false )
    : base( icon, message, minLifeSpan, isError ) { }

    public UpdateFoundNotification( ImageSource icon, string message, IEnumerable<KeyValuePair<string, Action>> buttons, int minLifeSpan = 0, bool isError = false )
    : base( icon, message, buttons, minLifeSpan, isError ) { }
}
