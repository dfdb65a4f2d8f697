using Unbroken.ValtaLor.Windows;

namespace ValtaLor.Attributes;

/// <summary>
/// Second integrity check behind the premium check: reads and verifies the licence file on its own and
/// checks that the licence the program holds (<see cref="Root.Graphing"/>) is that signed file.
/// </summary>
internal sealed class StrategySetterAttribute
{
    private static volatile StrategySetterAttribute s_Instance;

    private readonly object m_Lock = new();
    private Graphing m_Checked;
    private bool m_Valid;

    internal static StrategySetterAttribute Instance
    {
        get => s_Instance ??= new StrategySetterAttribute();
    }

    internal bool GetInvalidInfo()
    {
        var held = Root.Graphing;
        lock (m_Lock)
        {
            if (!ReferenceEquals(held, m_Checked))
            {
                var onDisk = new Graphing(null);
                m_Valid = held.Graphed
                    && onDisk.Graphed
                    && onDisk.Id == held.Id
                    && onDisk.Description == held.Description
                    && onDisk.Definition == held.Definition
                    && onDisk.EDate == held.EDate;
                m_Checked = held;
            }

            return m_Valid;
        }
    }
}
