using System.Windows.Controls;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.ContextMenus
{
    /// <summary>
    /// The Tools drop-down: adding and exporting games, downloads, ROMs, emulation, the managers, backups, the cloud
    /// (by its connection state), updates and the options.
    /// </summary>
    public static class ToolsMenu
    {
        public static ContextMenu Instance
        {
            get
            {
                var menu = new ContextMenu();
                MenuItems.Add(menu, Strings.LabelAddGames, () => new WindowManager().ShowDialog(new AddGamesViewModel()));
                MenuItems.Add(menu, Strings.LabelImportImagePack, ImportImagePackMenuAction.Go);
                MenuItems.Add(menu, Strings.LabelExportImagePack, ExportImagePackMenuAction.Go);
                MenuItems.Add(menu, Strings.LabelExportToAndroid, ExportToAndroidMenuAction.Go);
                menu.Items.Add(new Separator());

                var download = new ContextMenu();
                MenuItems.Add(download, Strings.LabelDownloadMetadataAndMediaAllGames, DownloadMetadataAndMediaMenuAction.GoAllGames);
                MenuItems.Add(download, Strings.LabelUpdateLocalGamesDatabase, UpdateLocalDbMenuAction.Go);
                MenuItems.Add(download, Strings.LabelDownloadStarRatings, DownloadStarRatingsMenuAction.Go);
                MenuItems.Add(download, Strings.LabelDownloadPlatformPlaylistThemeVideos, DownloadPlatformThemeVideosMenuAction.Go);
                menu.Items.Add(HamburgerMenu.Submenu(Strings.LabelDownload, download));

                var roms = new ContextMenu();
                MenuItems.Add(roms, Strings.LabelScanForAddedRomsAllPlatforms, ScanForAddedRomsForAllPlatformsMenuAction.Go);
                MenuItems.Add(roms, Strings.LabelScanForRemovedRomsAllPlatforms, ScanForRemovedRomsForAllPlatformsMenuAction.Go);
                roms.Items.Add(new Separator());
                // these act on the selected games and on the platform selected in the side bar (not its All entry)
                var sideBar = App.MainViewModel?.SideBarViewModel;
                MenuItems.Add(roms, Strings.LabelChangeRomsFolderPath, ChangeRomsFolderPathMenuAction.Go).IsEnabled = App.MainViewModel?.ContentViewModel?.SelectedItems.Count > 0;
                MenuItems.Add(roms, Strings.LabelConsolidateRoms, ConsolidateRomsMenuAction.Go).IsEnabled = sideBar?.SelectedFilterType == FilterTypes.Platform && sideBar.SelectedNode?.IsAll == false;
                menu.Items.Add(HamburgerMenu.Submenu(Strings.LabelRoms, roms));

                var emulation = new ContextMenu();
                MenuItems.Add(emulation, Strings.LabelInstallRetroArch, InstallRetroArchMenuAction.Go);
                MenuItems.Add(emulation, Strings.LabelRetroArchNetplayNoEllipsis, RetroArchNetplayMenuAction.Go);
                emulation.Items.Add(new Separator());
                MenuItems.Add(emulation, Strings.LabelOpenDosBox, OpenDosBoxMenuAction.Go);
                MenuItems.Add(emulation, Strings.LabelEditDefaultDosBoxConfiguration, EditDefaultDosBoxConfigurationMenuAction.Go);
                MenuItems.Add(emulation, Strings.LabelOpenScummVm, OpenScummVmMenuAction.Go);
                var emulators = new ContextMenu();
                foreach (var emulator in Root.DataManager?.GetAllEmulators() ?? new System.Collections.Generic.List<Emulator>())
                    MenuItems.Add(emulators, emulator.Title, () => new OpenEmulatorMenuAction(emulator).OnSelect());
                var openEmulator = HamburgerMenu.Submenu(Strings.LabelOpenEmulator, emulators);
                openEmulator.IsEnabled = openEmulator.HasItems;
                emulation.Items.Add(openEmulator);
                emulation.Items.Add(new Separator());
                MenuItems.Add(emulation, Strings.LabelEditAutoHotkeyScriptForWindowsGames, EditAutoHotkeyScriptForWindowsMenuAction.Go);
                MenuItems.Add(emulation, Strings.LabelEditAutoHotkeyScriptForDosBoxGames, EditAutoHotkeyScriptForDosBoxMenuAction.Go);
                MenuItems.Add(emulation, Strings.LabelEditAutoHotkeyScriptForScummVmGames, EditAutoHotkeyScriptForScummVmMenuAction.Go);
                menu.Items.Add(HamburgerMenu.Submenu(Strings.LabelEmulation, emulation));
                menu.Items.Add(new Separator());

                MenuItems.Add(menu, Strings.LabelManagePlatforms, ManagePlatformsMenuAction.Go);
                MenuItems.Add(menu, Strings.LabelManageEmulators, ManageEmulatorsMenuAction.Go);
                MenuItems.Add(menu, Strings.LabelManageStorefronts, ManageStorefrontsMenuAction.Go);
                MenuItems.Add(menu, Strings.LabelManageGameControllersEllipsis, ManageGameControllersMenuAction.Go);
                MenuItems.Add(menu, Strings.LabelCleanUpMedia, CleanUpMediaMenuAction.Go);
                menu.Items.Add(new Separator());

                MenuItems.Add(menu, Strings.LabelBackUpDataAndSettings, BackupDataAndSettingsMenuAction.Go);
                MenuItems.Add(menu, Strings.LabelRestoreDataAndSettings, RestoreDataAndSettingsMenuAction.Go);
                var cloud = new ContextMenu();
                if (string.IsNullOrEmpty(Root.DataManager?.Settings?.CloudAuthenticationToken))
                {
                    MenuItems.Add(cloud, Strings.LabelCloudConnect, CloudConnectMenuAction.Go);
                }
                else
                {
                    MenuItems.Add(cloud, Strings.LabelCloudBrowse, CloudBrowseMenuAction.Go);
                    MenuItems.Add(cloud, Strings.LabelCloudSync, CloudSyncMenuAction.Go);
                    MenuItems.Add(cloud, Strings.LabelCloudDisconnect, CloudDisconnectMenuAction.Go);
                }
                menu.Items.Add(HamburgerMenu.Submenu(Strings.LabelCloud, cloud));
                menu.Items.Add(new Separator());

                MenuItems.Add(menu, Strings.LabelUpdates, CheckForUpdateMenuAction.Go);
                MenuItems.Add(menu, Strings.LabelScanForPluginUpdates, ScanForPluginUpdatesMenuAction.Go);
                MenuItems.Add(menu, Strings.LabelOptions, OptionsMenuAction.Go);
                return menu;
            }
        }
    }
}
