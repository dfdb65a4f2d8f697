namespace Unbroken.ValtaLor.Windows.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// A kind of controller that games can support (gamepad, light gun, ...).
    /// </summary>
    public class GameController
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string AssociatedPlatforms { get; set; }
    }

    public static class GameControllerCategories
    {
        public const string Gamepad = "Gamepad";
    }

    /// <summary>
    /// How well a game supports a controller; SupportLevel holds a <see cref="Data.SupportLevel"/> index.
    /// </summary>
    public class GameControllerSupport
    {
        public string GameId { get; set; }
        public string ControllerId { get; set; }
        public int? SupportLevel { get; set; }
    }

    public class SupportLevel
    {
        public static readonly SupportLevel NotSupported = new SupportLevel(0, "Not Supported");
        public static readonly SupportLevel PartialSupport = new SupportLevel(1, "Partial Support");
        public static readonly SupportLevel FullSupport = new SupportLevel(2, "Full Support");
        public static readonly SupportLevel Required = new SupportLevel(3, "Required");

        public SupportLevel(int index, string name)
        {
            Index = index;
            Name = name;
        }

        public static List<SupportLevel> AllLevels => new List<SupportLevel> { NotSupported, PartialSupport, FullSupport, Required };

        public int Index { get; }
        public string Name { get; }

        public override string ToString() => Name;
    }
}
