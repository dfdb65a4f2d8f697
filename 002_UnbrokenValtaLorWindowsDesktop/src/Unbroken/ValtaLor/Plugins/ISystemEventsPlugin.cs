namespace Unbroken.ValtaLor.Plugins
{
    /// <summary>
    /// A plugin told of events of the program (for example "SelectionChanged").
    /// </summary>
    public interface ISystemEventsPlugin
    {
        void OnEventRaised(string eventType);
    }
}
