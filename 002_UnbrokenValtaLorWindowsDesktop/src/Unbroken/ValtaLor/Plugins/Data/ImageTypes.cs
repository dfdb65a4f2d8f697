namespace Unbroken.ValtaLor.Plugins.Data
{
    /// <summary>
    /// The image types of games (each one is also the name of its folder under Images\&lt;platform&gt;).
    /// </summary>
    public static class ImageTypes
    {
        private static readonly string[] s_Integration =
        {
            "Amazon Background", "Amazon Poster", "Amazon Screenshot",
            "Epic Games Background", "Epic Games Poster", "Epic Games Screenshot",
            "GOG Poster", "GOG Screenshot",
            "Origin Background", "Origin Poster", "Origin Screenshot",
            "Steam Banner", "Steam Poster", "Steam Screenshot",
            "Uplay Background", "Uplay Thumbnail"
        };

        private static readonly string[] s_Standard =
        {
            "Advertisement Flyer - Back", "Advertisement Flyer - Front",
            "Arcade - Cabinet", "Arcade - Circuit Board", "Arcade - Control Panel", "Arcade - Controls Information", "Arcade - Marquee",
            "Banner",
            "Box - 3D", "Box - Back", "Box - Back - Reconstructed", "Box - Front", "Box - Front - Reconstructed", "Box - Full", "Box - Spine",
            "Cart - 3D", "Cart - Back", "Cart - Front",
            "Clear Logo",
            "Disc",
            "Fanart - Background", "Fanart - Box - Back", "Fanart - Box - Front", "Fanart - Cart - Back", "Fanart - Cart - Front", "Fanart - Disc",
            "Screenshot - Game Over", "Screenshot - Game Select", "Screenshot - Game Title", "Screenshot - Gameplay", "Screenshot - High Scores"
        };

        public static string[] GetList()
        {
            var list = new string[s_Standard.Length + s_Integration.Length];
            s_Standard.CopyTo(list, 0);
            s_Integration.CopyTo(list, s_Standard.Length);
            return list;
        }

        /// <summary>The image types that come from the store integrations (Steam, GOG, Epic Games, ...).</summary>
        public static string[] IntegrationImageTypes() => (string[])s_Integration.Clone();
    }
}
