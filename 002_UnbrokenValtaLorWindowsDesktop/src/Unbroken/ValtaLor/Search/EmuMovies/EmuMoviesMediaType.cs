namespace Unbroken.ValtaLor.Search.EmuMovies
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// One of the kinds of media that EmuMovies serves (by the name EmuMovies gives it), with the kind of file it is
    /// and the image type it is saved under.
    /// </summary>
    public class EmuMoviesMediaType
    {
        public enum EmuMoviesGeneralType
        {
            Image,
            Manual,
            GameMusic,
            Music,
            Video,
            VideoPack
        }

        private static readonly List<EmuMoviesMediaType> Known = new List<EmuMoviesMediaType>
        {
            new EmuMoviesMediaType("Advert", "Advertisement Flyer", EmuMoviesGeneralType.Image, "Advertisement Flyer - Front"),
            new EmuMoviesMediaType("Background", "Background", EmuMoviesGeneralType.Image, "Fanart - Background"),
            new EmuMoviesMediaType("Banner", "Banner", EmuMoviesGeneralType.Image, "Banner"),
            new EmuMoviesMediaType("Box", "Box - Front", EmuMoviesGeneralType.Image, "Box - Front"),
            new EmuMoviesMediaType("BoxBack", "Box - Back", EmuMoviesGeneralType.Image, "Box - Back"),
            new EmuMoviesMediaType("Box_3D", "Box - 3D", EmuMoviesGeneralType.Image, "Box - 3D"),
            new EmuMoviesMediaType("Cabinet", "Arcade - Cabinet", EmuMoviesGeneralType.Image, "Arcade - Cabinet"),
            new EmuMoviesMediaType("Cart", "Cart - Front", EmuMoviesGeneralType.Image, "Cart - Front"),
            new EmuMoviesMediaType("CartTop", "Cart - Back", EmuMoviesGeneralType.Image, "Cart - Back"),
            new EmuMoviesMediaType("ControlPanel", "Arcade - Control Panel", EmuMoviesGeneralType.Image, "Arcade - Control Panel"),
            new EmuMoviesMediaType("Logos", "Clear Logo", EmuMoviesGeneralType.Image, "Clear Logo"),
            new EmuMoviesMediaType("Marquee", "Arcade - Marquee", EmuMoviesGeneralType.Image, "Arcade - Marquee"),
            new EmuMoviesMediaType("Snap", "Screenshot - Gameplay", EmuMoviesGeneralType.Image, "Screenshot - Gameplay"),
            new EmuMoviesMediaType("Title", "Screenshot - Game Title", EmuMoviesGeneralType.Image, "Screenshot - Game Title"),
            new EmuMoviesMediaType("Manual", "Manual", EmuMoviesGeneralType.Manual, null),
            new EmuMoviesMediaType("Music", "Music", EmuMoviesGeneralType.GameMusic, null),
            new EmuMoviesMediaType("Video", "Video", EmuMoviesGeneralType.Video, null),
            new EmuMoviesMediaType("VideoSnap", "Video Snap", EmuMoviesGeneralType.Video, null),
            new EmuMoviesMediaType("4GP_3DS_GameplayMovies", "Gameplay Movie", EmuMoviesGeneralType.Video, null),
            new EmuMoviesMediaType("A8_Xbox_GameTrailers", "Game Trailer", EmuMoviesGeneralType.Video, null),
            new EmuMoviesMediaType("Video_MP4_HI_QUAL", "Theme Video", EmuMoviesGeneralType.VideoPack, null)
        };

        public EmuMoviesMediaType(string name, string friendlyName, EmuMoviesGeneralType generalType, string imageType)
        {
            Name = name;
            FriendlyName = friendlyName;
            GeneralType = generalType;
            ImageType = imageType;
        }

        /// <summary>The name EmuMovies gives the media type.</summary>
        public string Name { get; }

        public string FriendlyName { get; }

        public EmuMoviesGeneralType GeneralType { get; }

        /// <summary>The image type the file is saved under (images only).</summary>
        public string ImageType { get; }

        /// <summary>Whether the program can save media of this type.</summary>
        public bool Supported => GeneralType != EmuMoviesGeneralType.Image || !string.IsNullOrEmpty(ImageType);

        /// <summary>The known media type of that EmuMovies name, or null.</summary>
        public static EmuMoviesMediaType GetMediaType(string name) =>
            Known.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));

        public override string ToString() => FriendlyName;
    }
}
