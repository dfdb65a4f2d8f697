using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ContextMenus;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows.Search;
using Unbroken.ValtaLor.Windows.Server;
using MessageBox = System.Windows.MessageBox;
using Application = System.Windows.Application;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
  public class DownloadStarRatingsMenuAction : MenuActionBase
  {
    public override void OnSelect()
    {
      using (new WaitCursor())
      {
        if (!App.MainViewModel.WorkingVisible || BulkImageDownloader.ProcessingQueue)
        {
          if (MessageBoxManager.PromptYesNo(Strings.MessageDownloadCommunityStarRatings, Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult.Yes) == Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult.No)
            return;
          BulkImageDownloader.StopProcessingQueue();
          App.MainViewModel.WorkingViewModel.Hide();
          App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.MessageRefreshingLocalMetadata);
          Threading.Queue(() =>
          {
            if (LocalDbWindows.NeedsUpdate)
            {
              try
              {
                LocalDbWindows.DownloadUpdate((Action<double>) (progress =>
                {
                  if (progress > 0.98)
                    App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageRefreshingLocalMetadata, string.Empty);
                  else
                    App.MainViewModel.WorkingViewModel.ReportProgress(progress, 1.0, Strings.MessageRefreshingLocalMetadata, string.Empty);
                }), (Func<bool>) (() => App.MainViewModel.WorkingViewModel.Cancelled), true);
              }
              catch (Exception ex)
              {
                App.MainViewModel.WorkingViewModel.Hide();
                ImageDownloaderHelp.ProcessQueue();
                Threading.Invoke((Action) (() => MessageBoxManager.ShowError(string.Format((IFormatProvider) CultureInfo.CurrentCulture, Strings.ErrorOccurredDownloadingLocalMetadata, (object) ex.Message))), DispatcherPriority.Input);
                return;
              }
            }
            if (App.MainViewModel.WorkingViewModel.Cancelled)
            {
              App.MainViewModel.WorkingViewModel.Hide();
              ImageDownloaderHelp.ProcessQueue();
            }
            else
            {
              List<IGame> list = Root.DataManager.GetAllGames().Where<IGame>((Func<IGame, bool>) (g => g.ValtaLorDbId.HasValue)).ToList<IGame>();
              int updateCount = list.Count<IGame>();
              int processedCount = 0;
              if (!App.MainViewModel.WorkingViewModel.Cancelled)
              {
                int num;
                App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.LabelUpdatingCommunityStarRatings);
                if ((num = Environment.ProcessorCount - 1) < 1)
                  num = 1;
                if (updateCount > 0)
                {
                  if (updateCount < num)
                    num = updateCount;
                  int increment = updateCount / num + 1;
                  List<Thread> threadList = new List<Thread>();
                  for (int index = 0; index < num; ++index)
                  {
                    List<IGame> items = list.Skip<IGame>(index * increment).Take<IGame>(increment).ToList<IGame>();
                    threadList.Add(new Thread((ThreadStart) (() =>
                    {
                      foreach (IGame game in items)
                      {
                        if (App.MainViewModel.WorkingViewModel.Cancelled)
                        {
                          App.MainViewModel.WorkingViewModel.Hide();
                          return;
                        }
                        ++processedCount;
                        App.MainViewModel.WorkingViewModel.ReportProgress((double) processedCount, (double) updateCount, Strings.LabelUpdatingCommunityStarRatings, string.Format((IFormatProvider) CultureInfo.CurrentCulture, Strings.LabelUpdatingCommunityStarRatingsForGame, (object) game.Title));
                        int? valtaLorDbId = game.ValtaLorDbId;
                        int gameId = valtaLorDbId.GetValueOrDefault();
                        LocalDbSearchResultGame gameById = LocalDb.GetGameById(gameId);
                        if (gameById != null)
                        {
                          game.CommunityStarRating = gameById.CommunityRating;
                          game.CommunityStarRatingTotalVotes = gameById.CommunityRatingCount;
                        }
                      }
                    })));
                  }
                  foreach (Thread thread in threadList)
                    thread.Start();
                  foreach (Thread thread in threadList)
                    thread.Join();
                  if (!App.MainViewModel.WorkingViewModel.Cancelled)
                  {
                    App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.LabelFinishingUp);
                    Root.DataManager.Save(true);
                  }
                }
                App.MainViewModel.WorkingViewModel.Hide();
                Threading.Invoke((Action) (() =>
                {
                  bool flag = App.MainViewModel.WorkingViewModel.Cancelled;
                  ImageDownloaderHelp.ProcessQueue();
                  if (flag)
                    return;
                  MessageBoxManager.ShowInfo(Strings.MessageStarRatingsUpdated);
                }), DispatcherPriority.Input);
              }
              else
              {
                App.MainViewModel.WorkingViewModel.Hide();
                ImageDownloaderHelp.ProcessQueue();
              }
            }
          });
        }
        else
        {
          MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunning);
        }
      }
    }

    public static void Go()
    {
      new DownloadStarRatingsMenuAction().OnSelect();
    }
  }
}
