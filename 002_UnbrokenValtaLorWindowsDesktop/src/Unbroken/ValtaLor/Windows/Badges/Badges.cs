using System.Linq;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Badges
{
    public class FavoriteBadge : GameBadgeBase
    {
        public FavoriteBadge() : base("Favorite", "ValtaLor.Favorite") { }

        public override bool AppliesTo(Game game) => game.Favorite;
    }

    public class UnplayedBadge : GameBadgeBase
    {
        public UnplayedBadge() : base("Unplayed", "ValtaLor.Unplayed") { }

        public override bool AppliesTo(Game game) => game.PlayCount == 0 && game.LastPlayedDate == null;
    }

    public class CompletedBadge : GameBadgeBase
    {
        public CompletedBadge() : base("Completed", "ValtaLor.Completed") { }

        public override bool AppliesTo(Game game) => game.Completed;
    }

    public class HiddenBadge : GameBadgeBase
    {
        public HiddenBadge() : base("Hidden", "ValtaLor.Hidden") { }

        public override bool AppliesTo(Game game) => game.Hide;
    }

    public class BrokenBadge : GameBadgeBase
    {
        public BrokenBadge() : base("Broken", "ValtaLor.Broken") { }

        public override bool AppliesTo(Game game) => game.Broken;
    }

    public class PortableBadge : GameBadgeBase
    {
        public PortableBadge() : base("Portable", "ValtaLor.Portable") { }

        public override bool AppliesTo(Game game) => game.Portable;
    }

    public class MultipleDiscsBadge : GameBadgeBase
    {
        public MultipleDiscsBadge() : base("Multiple Discs", "ValtaLor.MultipleDiscs") { }

        public override bool AppliesTo(Game game) => game.AdditionalApplications?.Count(a => a.Disc != null) > 1;
    }

    public class MultipleVersionsBadge : GameBadgeBase
    {
        public MultipleVersionsBadge() : base("Multiple Versions", "ValtaLor.MultipleVersions") { }

        public override bool AppliesTo(Game game) => game.AdditionalApplications?.Any(a => a.Disc == null && a.UseEmulator && !a.AutoRunBefore && !a.AutoRunAfter) == true;
    }

    public class InstalledBadge : GameBadgeBase
    {
        public InstalledBadge() : base("Installed", "ValtaLor.Installed") { }

        public override bool AppliesTo(Game game) => game.Installed == true;
    }

    public class NotInstalledBadge : GameBadgeBase
    {
        public NotInstalledBadge() : base("Not Installed", "ValtaLor.NotInstalled") { }

        public override bool AppliesTo(Game game) => game.Installed == false;
    }

    public class SteamBadge : GameBadgeBase
    {
        public SteamBadge() : base("Steam", "ValtaLor.Steam") { }

        public override bool AppliesTo(Game game) => game.HasSteamAppId(out _);
    }

    public class GogBadge : GameBadgeBase
    {
        public GogBadge() : base("GOG", "ValtaLor.Gog") { }

        public override bool AppliesTo(Game game) => game.HasGogAppId(out _);
    }

    public class EpicGamesBadge : GameBadgeBase
    {
        public EpicGamesBadge() : base("Epic Games", "ValtaLor.EpicGames") { }

        public override bool AppliesTo(Game game) => game.HasEpicGamesId(out _);
    }

    public class UplayBadge : GameBadgeBase
    {
        public UplayBadge() : base("Uplay", "ValtaLor.Uplay") { }

        public override bool AppliesTo(Game game) => game.HasUplayGameId(out _);
    }

    public class MameHighScoresBadge : GameBadgeBase
    {
        public MameHighScoresBadge() : base("MAME High Scores", "ValtaLor.MameHighScores") { }

        public override bool AppliesTo(Game game) => game.HasMameHighScoreSupport;
    }

    public class EaBadge : GameBadgeBase
    {
        public EaBadge() : base("EA", "ValtaLor.Ea") { }

        public override bool AppliesTo(Game game) => game.HasOriginAppId();
    }

    public class AmazonGamesBadge : GameBadgeBase
    {
        public AmazonGamesBadge() : base("Amazon Games", "ValtaLor.AmazonGames") { }

        public override bool AppliesTo(Game game) => HasAmazonGamesId(game);

        private static bool HasAmazonGamesId(Game game)
        {
            string id = null;
            return game.HasAmazonGamesId(ref id);
        }
    }

    public class XboxBadge : GameBadgeBase
    {
        public XboxBadge() : base("Xbox", "ValtaLor.Xbox") { }

        public override bool AppliesTo(Game game) => game.HasXboxGameId;
    }

    public class GamepadSupportBadge : GameBadgeBase
    {
        public GamepadSupportBadge() : base("Gamepad Support", "ValtaLor.GamepadSupport") { }

        public override bool AppliesTo(Game game) => SupportsController(game, "Gamepad");
    }

    public class JoystickSupportBadge : GameBadgeBase
    {
        public JoystickSupportBadge() : base("Joystick Support", "ValtaLor.JoystickSupport") { }

        public override bool AppliesTo(Game game) => SupportsController(game, "Joystick");
    }

    public class KeyboardSupportBadge : GameBadgeBase
    {
        public KeyboardSupportBadge() : base("Keyboard Support", "ValtaLor.KeyboardSupport") { }

        public override bool AppliesTo(Game game) => SupportsController(game, "Keyboard");
    }

    public class LightGunSupportBadge : GameBadgeBase
    {
        public LightGunSupportBadge() : base("Light Gun Support", "ValtaLor.LightGunSupport") { }

        public override bool AppliesTo(Game game) => SupportsController(game, "Light Gun");
    }

    public class MotionSupportBadge : GameBadgeBase
    {
        public MotionSupportBadge() : base("Motion Support", "ValtaLor.MotionSupport") { }

        public override bool AppliesTo(Game game) => SupportsController(game, "Motion");
    }

    public class MouseSupportBadge : GameBadgeBase
    {
        public MouseSupportBadge() : base("Mouse Support", "ValtaLor.MouseSupport") { }

        public override bool AppliesTo(Game game) => SupportsController(game, "Mouse");
    }

    public class PaddleSupportBadge : GameBadgeBase
    {
        public PaddleSupportBadge() : base("Paddle Support", "ValtaLor.PaddleSupport") { }

        public override bool AppliesTo(Game game) => SupportsController(game, "Paddle");
    }

    public class RhythmSupportBadge : GameBadgeBase
    {
        public RhythmSupportBadge() : base("Rhythm Support", "ValtaLor.RhythmSupport") { }

        public override bool AppliesTo(Game game) => SupportsController(game, "Rhythm");
    }

    public class TrackballSupportBadge : GameBadgeBase
    {
        public TrackballSupportBadge() : base("Trackball Support", "ValtaLor.TrackballSupport") { }

        public override bool AppliesTo(Game game) => SupportsController(game, "Trackball");
    }

    public class VrSupportBadge : GameBadgeBase
    {
        public VrSupportBadge() : base("VR Support", "ValtaLor.VrSupport") { }

        public override bool AppliesTo(Game game) => SupportsController(game, "VR");
    }

    public class WheelYokeSupportBadge : GameBadgeBase
    {
        public WheelYokeSupportBadge() : base("Wheel/Yoke Support", "ValtaLor.WheelYokeSupport") { }

        public override bool AppliesTo(Game game) => SupportsController(game, "Wheel/Yoke");
    }

    public class DocumentsBadge : GameBadgeBase
    {
        public DocumentsBadge() : base("Documents", "ValtaLor.Documents") { }

        public override bool AppliesTo(Game game) => !string.IsNullOrEmpty(game.GetManualPath());
    }

    public class AchievementsBadge : GameBadgeBase
    {
        public AchievementsBadge() : base("Achievements", "ValtaLor.Achievements") { }

        public override bool AppliesTo(Game game) => game.HasSteamAchievements == true || game.HasGogAchievements == true || !string.IsNullOrEmpty(game.RetroAchievementsHash);
    }

    public class HasSavedGameBadge : GameBadgeBase
    {
        public HasSavedGameBadge() : base("Has Saved Game", "ValtaLor.HasSavedGame") { }

        public override bool AppliesTo(Game game) => HasSaveFiles(game, false);
    }

    public class HasSaveStatesBadge : GameBadgeBase
    {
        public HasSaveStatesBadge() : base("Has Save States", "ValtaLor.HasSaveStates") { }

        public override bool AppliesTo(Game game) => HasSaveFiles(game, true);
    }
}
