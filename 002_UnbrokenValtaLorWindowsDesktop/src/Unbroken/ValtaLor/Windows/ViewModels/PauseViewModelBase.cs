using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.ViewModels
{
    /// <summary>The pause screen of a running game (a window the main view model closes to resume): the game paused, resuming it and the menu's sounds (the program's own).</summary>
    public abstract class PauseViewModelBase : Screen
    {
        protected PauseViewModelBase(Game game)
        {
            Game = game;
        }

        public Game Game { get; }

        public string ResumeGameLabel => Unbroken.ValtaLor.Properties.Strings.LabelResumeGame;

        /// <summary>Resumes the game; true when the pause screen should stay open.</summary>
        public virtual bool ResumeGame() => false;

        public virtual void PlaySelectSound()
        {
        }

        public virtual void PlayMoveSound()
        {
        }

        public virtual void PlayBackSound()
        {
        }
    }
}
