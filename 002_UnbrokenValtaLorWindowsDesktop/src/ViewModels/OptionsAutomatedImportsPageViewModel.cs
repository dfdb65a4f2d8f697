/*
 * Options page for the automatic ROM import setting. The constructor loads the stored flag,
 * treating null as false. Save writes the flag back and then changes the directory monitor to
 * match. Turning imports off stops watching and clears stray folders under the Games root. Turning
 * them on queues work that creates the monitor if needed and starts it.
 */
using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels {
    public class OptionsAutomatedImportsPageViewModel : OptionsPageViewModelBase {

        bool _EnableImports;

        /// <summary>
        /// The setter raises no change notification; the value is only read back in Save.
        /// </summary>
        public bool EnableImports {
            get {
                return _EnableImports;
            }
            set {
                _EnableImports = value;
            }
        }

        public string EnableImportsDescription {
            get {
                return _EnableImportsDescription;
            }
        }

        public string EnableImportsLabel {
            get {
                return _EnableImportsLabel;
            }
        }

        readonly string _EnableImportsDescription;

        readonly string _EnableImportsLabel;

        public OptionsAutomatedImportsPageViewModel() : base(Unbroken.ValtaLor.Properties.Strings.LabelAutomatedImports) {
            this.EnableImports = Root.DataManager.Settings.EnableRomAutoImports ?? false;
            _EnableImportsLabel = Unbroken.ValtaLor.Properties.Strings.LabelEnableAutomaticRomImports;
            _EnableImportsDescription = Unbroken.ValtaLor.Properties.Strings.LabelAutomaticRomImportDescription;
        }

        public override void Save() {
            Root.DataManager.Settings.EnableRomAutoImports = this.EnableImports;

            if (!this.EnableImports) {
                App.GameDirectoryMonitor.StopWatching();

                // Holds each platform's games folder as a full path, compared as exact strings
                // against the subfolder paths GetDirectories returns.
                var platformImportFolders = new HashSet<string>(Root.DataManager.Platforms.Values.OfType<Platform>().Select(p => FileHelper.GetFullPath(p.GetGamesFolderPath(false), null)));

                var gamesFolder = System.IO.Path.Combine(NamingHelper.RootFolder, "Games");
                // A missing Games folder gives an empty array, so the loop does nothing.
                foreach (var f in System.IO.Directory.Exists(gamesFolder) ? System.IO.Directory.GetDirectories(gamesFolder) : new string[0]) {
                    if (!platformImportFolders.Contains(f)) {
                        try {
                            // A non-recursive delete fails on a non-empty folder, and the
                            // exception is swallowed, so only empty folders are removed.
                            System.IO.Directory.Delete(f);
                        } catch {

                        }
                    }
                }
            } else {
                // The queued work waits half a second before it touches the monitor. It creates
                // the monitor only when none exists, so an existing one is reused.
                Threading.PriorityQueue(() => {
                    System.Threading.Thread.Sleep(500);

                    if (App.GameDirectoryMonitor == null) {
                        App.GameDirectoryMonitor = new Monitoring.GameDirectoryMonitor();
                    }

                    App.GameDirectoryMonitor.StartWatching();
                });
            }
        }
    }
}
