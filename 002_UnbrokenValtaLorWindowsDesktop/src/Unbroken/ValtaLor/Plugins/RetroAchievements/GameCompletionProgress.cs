namespace Unbroken.ValtaLor.Plugins.RetroAchievements
{
    /// <summary>How far a RetroAchievements user is in one game: achievements earned (softcore, hardcore) of the possible ones.</summary>
    public class GameCompletionProgress
    {
        public int GameId { get; set; }

        public int MaxPossible { get; set; }

        public int NumAwarded { get; set; }

        public int NumAwardedHardcore { get; set; }
    }
}
