using System;

namespace Unbroken.ValtaLor.Integrations.RetroAchievements
{
    /// <summary>
    /// The RetroAchievements integration's hook for archived ROMs: the program sets ExtractionAction (in the Bootstrapper) to
    /// the function that extracts an archive's file to a temporary location and answers its path.
    /// </summary>
    public static partial class RetroAchievements
    {
        public static Func<string, string> ExtractionAction { get; set; }
    }
}
