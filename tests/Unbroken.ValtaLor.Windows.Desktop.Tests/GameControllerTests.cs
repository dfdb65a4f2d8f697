using System;
using System.IO;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.GameControllers;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class GameControllerTests
    {
        [Fact]
        public void AnActionFiresOnceWhenAllOfItsSavedButtonsComeDown()
        {
            var root = Path.Combine(Path.GetTempPath(), "vl-tests-" + Guid.NewGuid().ToString("N"));
            try
            {
                Root.DataManager = new DataManager(root);
                ControllerBindings.Set(InputAction.PlayGame, new[] { 3, 0 });
                // read back from the file, as on the next start
                Root.DataManager = new DataManager(root + "-other");
                Assert.Empty(ControllerBindings.GetAll());
                Root.DataManager = new DataManager(root);
                var bindings = ControllerBindings.GetAll();

                Assert.False(new GameControllerStatus(bindings, new[] { 0 }, new int[0]).GetWasBindingJustPressedForAction(InputAction.PlayGame));
                Assert.True(new GameControllerStatus(bindings, new[] { 0, 3 }, new[] { 0 }).GetWasBindingJustPressedForAction(InputAction.PlayGame));
                var held = new GameControllerStatus(bindings, new[] { 0, 3 }, new[] { 3, 0 });
                Assert.False(held.GetWasBindingJustPressedForAction(InputAction.PlayGame));
                Assert.True(held.GetIsBindingHeldForAction(InputAction.PlayGame));
            }
            finally
            {
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }
    }
}
