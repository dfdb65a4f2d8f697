using System.Drawing;

namespace Unbroken.ValtaLor.Plugins.Data
{
    /// <summary>
    /// A badge drawn on the games it applies to. The program's own badges and plugins' badges implement it.
    /// </summary>
    public interface IGameBadge
    {
        string Name { get; }

        string UniqueId { get; }

        /// <summary>The picture used when the user has not put one of the badge's name in Images\Badges.</summary>
        Image DefaultIcon { get; }

        bool GetAppliesToGame(IGame game);
    }
}
