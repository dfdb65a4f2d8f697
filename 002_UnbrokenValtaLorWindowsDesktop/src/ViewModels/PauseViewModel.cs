/*
 * Desktop pause screen whose resume calls App.MainViewModel.GamePause() and returns false. Its
 * select, move and back sound hooks are empty.
 */
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.ViewModels;

#nullable enable
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
  public class PauseViewModel : PauseViewModelBase
  {
    public PauseViewModel(Game game)
      : base(game)
    {
    }

    public override bool ResumeGame()
    {
      App.MainViewModel.GamePause();
      return false;
    }

    public override void PlaySelectSound()
    {
    }

    public override void PlayMoveSound()
    {
    }

    public override void PlayBackSound()
    {
    }
  }
}
