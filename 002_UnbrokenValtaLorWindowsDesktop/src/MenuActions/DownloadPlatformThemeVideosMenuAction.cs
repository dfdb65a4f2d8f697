/*
 * Downloads theme videos that the user picks for platforms, platform categories and playlists,
 * after a premium check and a check that no other working task is visible. The selection dialog
 * runs through Threading.Invoke and returns three maps, each from an item name to a video URL. The
 * queued work then processes those maps one after another, each against its data store. For every
 * entry it downloads to a temp file and moves the file to the item's new video path, counting
 * successes and failures. At the end it saves the data, hides the progress view and shows either a
 * success count or the collected errors.
 */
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
  /// <summary>
  /// Menu action that starts the download flow. Go builds a fresh instance and calls OnSelect, so
  /// the action carries no state between runs.
  /// </summary>
  public class DownloadPlatformThemeVideosMenuAction : MenuActionBase
  {
    public override void OnSelect()
    {
      using (new WaitCursor())
      {
        if (LaunchLogic.IsPremium)
        {
          // Only one working task may run at a time, so the flow stops with an error while the
          // working view is showing.
          if (App.MainViewModel.WorkingVisible)
          {
            MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunning);
          }
          else
          {
            Threading.Queue( () =>
            {
              // These locals are filled inside the Invoke delegate and read right after it. The
              // code therefore relies on Invoke having run the delegate by the time it returns.
              var viewModel = new DownloadPlatformVideosViewModel();
              bool flag = false;
              IReadOnlyDictionary<string, string> dictionary1 = (IReadOnlyDictionary<string, string>) null;
              IReadOnlyDictionary<string, string> dictionary2 = (IReadOnlyDictionary<string, string>) null;
              IReadOnlyDictionary<string, string> dictionary3 = (IReadOnlyDictionary<string, string>) null;
              Threading.Invoke((Action) (() =>
              {
                // A cancelled or closed dialog gives false or null, and GetValueOrDefault turns
                // null into false. In that case flag stays false and the queued work ends without
                // doing anything.
                if (!new Caliburn.Micro.WindowManager().ShowDialog(viewModel).GetValueOrDefault())
                  return;
                flag = true;
                dictionary1 = viewModel.PlatformResults;
                dictionary2 = viewModel.PlaylistResults;
                dictionary3 = viewModel.PlatformCategoryResults;
              }), DispatcherPriority.Input);
              if (!flag)
                return;
              // A null result map is treated as an empty selection, so the counts and loops below
              // never see null.
              if (dictionary1 == null)
                dictionary1 = new Dictionary<string, string>();
              if (dictionary2 == null)
                dictionary2 = new Dictionary<string, string>();
              if (dictionary3 == null)
                dictionary3 = new Dictionary<string, string>();
              // The dialog can be accepted with nothing picked. That case only shows an info
              // message, and no data is saved.
              if (dictionary1.Count == 0 && dictionary2.Count == 0 && dictionary3.Count == 0)
              {
                MessageBoxManager.ShowInfo(Strings.MessageNoPlatformVideosSelected);
              }
              else
              {
                App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.MessageDownloadingPlatformThemeVideos);
                // The progress total is the number of entries across all three maps. For 2
                // platforms, 1 category and 3 playlists it is 6, and progress rises from 1 to 6 as
                // each entry starts.
                double val1 = (double) (dictionary1.Count + dictionary2.Count + dictionary3.Count);
                double progress = 0.0;
                // num1 counts successful downloads and num2 counts failures. Each failure also
                // adds its message to concurrentBag for the error dialog.
                int num1 = 0;
                int num2 = 0;
                ConcurrentBag<string> concurrentBag = new ConcurrentBag<string>();
                foreach (string key in dictionary1.Keys)
                {
                  // On cancellation the loop breaks. The later loops see the same flag and break
                  // at once, but the save and the summary below still run for the entries already
                  // done.
                  if (!App.MainViewModel.WorkingViewModel.Cancelled)
                  {
                    ++progress;
                    App.MainViewModel.WorkingViewModel.ReportProgress(progress, val1, Strings.MessageDownloadingPlatformThemeVideos, string.Format((IFormatProvider) CultureInfo.CurrentCulture, Strings.MessageDownloadingPlatformThemeVideo, (object) key));
                    string remotePlatformVideoPath = Root.DataManager.Platforms[key].GetPlatformVideoPath(false, true);
                    string str1 = dictionary1[key];
                    try
                    {
                      // If the existing video resolves to the same full path as the new file, it
                      // is deleted first. File.Move throws when the destination already exists, so
                      // without this the move would fail.
                      string fullPath1 = FileHelper.GetFullPath(Root.DataManager.Platforms[key].GetNewPlatformVideoPath(str1), (string) null);
                      if (!string.IsNullOrEmpty(remotePlatformVideoPath))
                      {
                        string fullPath2 = FileHelper.GetFullPath(remotePlatformVideoPath, (string) null);
                        if (fullPath2 == fullPath1)
                          File.Delete(remotePlatformVideoPath);
                      }
                      using (WebClient webClient = new WebClient())
                      {
                        // The video is downloaded to a temp file and only then moved into place,
                        // so a failed download leaves no partial file at the target path.
                        string tempFilePath = Paths.GetTempFilePath();
                        webClient.DownloadFile(new Uri(str1), tempFilePath);
                        File.Move(tempFilePath, fullPath1);
                      }
                      ++num1;
                      // VideoPath is cleared only after the move succeeds. When an exception is
                      // thrown, the item keeps its old value.
                      Root.DataManager.Platforms[key].VideoPath = string.Empty;
                    }
                    catch (Exception ex)
                    {
                      // Any exception for one platform is recorded and counted, and the loop goes
                      // on to the next key.
                      App.MainViewModel.WorkingViewModel.AddError(concurrentBag, string.Format((IFormatProvider) CultureInfo.CurrentCulture, Strings.ErrorCouldNotDownloadPlatformVideoForPlatform, (object) key, (object) ex.Message));
                      ++num2;
                    }
                  }
                  else
                    break;
                }
                // Categories are handled before playlists, which is the reverse of the order in
                // which the maps were read from the dialog.
                foreach (string key in dictionary3.Keys)
                {
                  if (!App.MainViewModel.WorkingViewModel.Cancelled)
                  {
                    ++progress;
                    App.MainViewModel.WorkingViewModel.ReportProgress(progress, val1, Strings.MessageDownloadingPlatformCategoryThemeVideos, string.Format((IFormatProvider) CultureInfo.CurrentCulture, Strings.MessageDownloadingPlatformCategoryThemeVideo, (object) key));
                    string remotePlatformVideoPath = Root.DataManager.PlatformCategories[key].GetPlatformVideoPath(false, true);
                    string str1 = dictionary3[key];
                    try
                    {
                      string fullPath1 = FileHelper.GetFullPath(Root.DataManager.PlatformCategories[key].GetNewPlatformVideoPath(str1), (string) null);
                      if (!string.IsNullOrEmpty(remotePlatformVideoPath))
                      {
                        string fullPath2 = FileHelper.GetFullPath(remotePlatformVideoPath, (string) null);
                        if (fullPath2 == fullPath1)
                          File.Delete(remotePlatformVideoPath);
                      }
                      using (WebClient webClient = new WebClient())
                      {
                        string tempFilePath = Paths.GetTempFilePath();
                        webClient.DownloadFile(new Uri(str1), tempFilePath);
                        File.Move(tempFilePath, fullPath1);
                      }
                      ++num1;
                      Root.DataManager.PlatformCategories[key].VideoPath = string.Empty;
                    }
                    catch (Exception ex)
                    {
                      App.MainViewModel.WorkingViewModel.AddError(concurrentBag, string.Format((IFormatProvider) CultureInfo.CurrentCulture, Strings.ErrorCouldNotDownloadPlatformCategoryVideo, (object) key, (object) ex.Message));
                      ++num2;
                    }
                  }
                  else
                    break;
                }
                foreach (string key1 in dictionary2.Keys)
                {
                  // The key is copied to a local because the lambda below captures it.
                  string key = key1;
                  if (!App.MainViewModel.WorkingViewModel.Cancelled)
                  {
                    ++progress;
                    App.MainViewModel.WorkingViewModel.ReportProgress(progress, val1, Strings.MessageDownloadingPlaylistThemeVideos, string.Format((IFormatProvider) CultureInfo.CurrentCulture, Strings.MessageDownloadingPlaylistThemeVideo, (object) key));
                    // Playlists are found by their Name, and the first match is used. If no
                    // playlist matches, the entry is skipped: progress still advances, but it
                    // counts as neither a success nor a failure.
                    Playlist playlist = ((IEnumerable<Playlist>) Root.DataManager.Playlists.Values).FirstOrDefault<Playlist>((Func<Playlist, bool>) ( p => p.Name == key));
                    if (playlist != null)
                    {
                      string remotePlatformVideoPath = playlist.GetPlatformVideoPath(false, true);
                      string str1 = dictionary2[key];
                      try
                      {
                        string fullPath1 = FileHelper.GetFullPath(playlist.GetNewPlatformVideoPath(str1), (string) null);
                        if (!string.IsNullOrEmpty(remotePlatformVideoPath))
                        {
                          string fullPath2 = FileHelper.GetFullPath(remotePlatformVideoPath, (string) null);
                          if (fullPath2 == fullPath1)
                            File.Delete(remotePlatformVideoPath);
                        }
                        using (WebClient webClient = new WebClient())
                        {
                          string tempFilePath = Paths.GetTempFilePath();
                          webClient.DownloadFile(new Uri(str1), tempFilePath);
                          File.Move(tempFilePath, fullPath1);
                        }
                        ++num1;
                        playlist.VideoPath = string.Empty;
                      }
                      catch (Exception ex)
                      {
                        App.MainViewModel.WorkingViewModel.AddError(concurrentBag, string.Format((IFormatProvider) CultureInfo.CurrentCulture, Strings.ErrorCouldNotDownloadVideoForPlaylist, (object) key, (object) ex.Message));
                        ++num2;
                      }
                    }
                  }
                  else
                    break;
                }
                // The data is saved once after all three loops. Every cleared VideoPath is written
                // together, including after a cancellation.
                Root.DataManager.Save(true);
                App.MainViewModel.WorkingViewModel.Hide();
                Threading.Invoke((Action) (() =>
                {
                  // The summary runs through Threading.Invoke. With no failures it shows the
                  // success count. Otherwise ErrorsForm lists each message, with the success count
                  // in its heading; for example, 2 successes and 1 failure show one error line
                  // under a heading built from 2.
                  if (num2 == 0)
                  {
                    MessageBoxManager.ShowInfo(string.Format((IFormatProvider) CultureInfo.CurrentCulture, Strings.MessageSuccessfullyDownloadedVideosForPlatforms, (object) num1));
                  }
                  else
                  {
                    using (ErrorsForm errorsForm = new ErrorsForm(string.Format((IFormatProvider) CultureInfo.CurrentCulture, Strings.MessagePlatformVideosDownloadErrors, (object) num1), concurrentBag.ToArray<string>()))
                      errorsForm.ShowDialog();
                  }
                }), DispatcherPriority.Input);
              }
            }
              );
          }
        }
        else
        {
          // Without premium, the user is asked a yes/no question that defaults to Yes. Only a Yes
          // answer opens the web link.
          if (MessageBoxManager.PromptYesNo(Strings.MessagePremium, Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult.Yes) != Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult.Yes)
            return;
          Root.OpenWebLink("http://www.launcher-app.example/premium");
        }
      }
    }

    public static void Go()
    {
      new DownloadPlatformThemeVideosMenuAction().OnSelect();
    }
  }
}
