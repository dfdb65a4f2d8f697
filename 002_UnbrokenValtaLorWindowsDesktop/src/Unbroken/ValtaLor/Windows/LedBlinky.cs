namespace Unbroken.ValtaLor.Windows
{
    /// <summary>LEDBlinky (Options, LEDBlinky): told of the list shown when it is enabled and its path is set.</summary>
    public static partial class LedBlinky
    {
        /// <summary>The list shown changed to the named platform, playlist or category (null: no list).</summary>
        public static void ListChange(string listName)
        {
            var settings = Root.DataManager?.Settings;
            if (settings?.EnableLedBlinky == true && !string.IsNullOrWhiteSpace(settings.LedBlinkyPath))
                SendListChange(FileHelper.GetFullPath(settings.LedBlinkyPath), settings.LedBlinkyUseAdvanced, listName);
        }
    }
}
