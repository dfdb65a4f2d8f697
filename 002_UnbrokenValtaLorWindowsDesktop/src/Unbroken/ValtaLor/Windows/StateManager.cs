using System;
using Unbroken.Items;

namespace Unbroken.ValtaLor.Windows;

public sealed partial class StateManager
{
    /// <summary>
    /// Premium state, always the licence check itself. Setting it true (after a licence is applied) asks the check again;
    /// when the check says no, the setting is refused.
    /// </summary>
    public bool IsPremium
    {
        get => IteratorInfo.CreateInvalidInfo();
        set
        {
            if (value && !IteratorInfo.CreateInvalidInfo())
            {
                throw new InvalidOperationException("The licence does not grant premium features.");
            }
        }
    }
}
