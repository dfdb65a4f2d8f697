/*
 * Shows a picture viewer dialog for either one game's images or one platform's images. Each
 * constructor sets the game or the platform plus an image path. OnSelect queues QueueViewer under
 * a wait cursor. QueueViewer marshals ShowViewer to the dispatcher at Input priority, and
 * ShowViewer builds the view model and shows it modally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
  public class ViewImageFullscreenMenuAction : MenuActionBase
  {
    /// <summary>
    /// Each constructor sets only one of game and platform and leaves the other null. ShowViewer
    /// checks game first.
    /// </summary>
    private readonly Unbroken.ValtaLor.Windows.Data.Game game;
    private readonly Unbroken.ValtaLor.Windows.Data.Platform platform;
    private readonly string imagePath;

    public ViewImageFullscreenMenuAction(Unbroken.ValtaLor.Windows.Data.Game game, string imagePath)
    {
      this.game = game;
      this.imagePath = imagePath;
    }

    public ViewImageFullscreenMenuAction(Unbroken.ValtaLor.Windows.Data.Platform platform, string imagePath)
    {
      this.platform = platform;
      this.imagePath = imagePath;
    }

    public override void OnSelect()
    {
      using (new WaitCursor())
        Threading.PriorityQueue(new Action(this.QueueViewer));
    }

    private void QueueViewer()
    {
      Threading.Invoke(new Action(this.ShowViewer), System.Windows.Threading.DispatcherPriority.Input);
    }

    private void ShowViewer()
    {
      PictureViewerViewModel content = (PictureViewerViewModel) null;
      if (this.game != null)
      {
        content = new PictureViewerViewModel(this.game, this.imagePath, true);
      }
      else
      {
        // Returns without a dialog when neither field is set, for example when a constructor was
        // given a null game or platform.
        if (this.platform == null)
          return;
        // Images are gathered in a fixed category order: Banner, Device, Fanart, Clear Logo,
        // Default Box, Default 3D Box, Default Cart, Default 3D Cart. Each path is labelled with
        // its category, so two fanart paths become two "Fanart" entries after all banner and
        // device entries. The imagePath is passed along with the list.
        List<ImageData> imageDataList = new List<ImageData>();
        imageDataList.AddRange(this.platform.GetPlatformBannerImagePaths().Select<string, ImageData>(path => new ImageData("Banner", path, null)));
        imageDataList.AddRange(this.platform.GetPlatformDeviceImagePaths().Select<string, ImageData>(path => new ImageData("Device", path, null)));
        imageDataList.AddRange(this.platform.GetPlatformFanartImagePaths().Select<string, ImageData>(path => new ImageData("Fanart", path, null)));
        imageDataList.AddRange(this.platform.GetPlatformClearLogoImagePaths().Select<string, ImageData>(path => new ImageData("Clear Logo", path, null)));
        imageDataList.AddRange(this.platform.GetPlatformDefaultBoxImagePaths().Select<string, ImageData>(path => new ImageData("Default Box", path, null)));
        imageDataList.AddRange(this.platform.GetPlatformDefault3DBoxImagePaths().Select<string, ImageData>(path => new ImageData("Default 3D Box", path, null)));
        imageDataList.AddRange(this.platform.GetPlatformDefaultCartImagePaths().Select<string, ImageData>(path => new ImageData("Default Cart", path, null)));
        imageDataList.AddRange(this.platform.GetPlatformDefault3DCartImagePaths().Select<string, ImageData>(path => new ImageData("Default 3D Cart", path, null)));
        content = new PictureViewerViewModel(imageDataList, this.imagePath);
      }
      new Caliburn.Micro.WindowManager().ShowDialog((object) content, (object) null, (System.Collections.Generic.IDictionary<string, object>) null);
    }
  }
}
