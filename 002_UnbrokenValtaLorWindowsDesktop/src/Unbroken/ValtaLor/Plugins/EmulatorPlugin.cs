using System;
using System.Collections.Generic;
using System.IO;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Plugins
{
    /// <summary>
    /// Knows one emulator: its versions, its install, the options offered when games are imported for it, and the dependency
    /// (BIOS) files that it needs for a platform. The program's own controllers and those of plugin assemblies derive from it;
    /// Root.GetBestEmulatorController picks one for an emulator.
    /// </summary>
    public abstract class EmulatorPlugin
    {
        /// <summary>The emulator's name, as emulators are titled (RetroArch, MAME, ...).</summary>
        public abstract string EmulatorName { get; }

        /// <summary>Whether this controller runs games of the platform; null platform means any.</summary>
        public virtual bool SupportsPlatform(string platform) => true;

        /// <summary>The version of the emulator installed at the path, or null when unknown.</summary>
        public virtual string GetCurrentVersion(string applicationPath) => null;

        /// <summary>The versions that can be installed, newest first.</summary>
        public virtual IEnumerable<EmulatorControllerVersion> GetInstallableVersions() => new EmulatorControllerVersion[0];

        public virtual bool IsUpdateAvailable(Emulator emulator, out EmulatorControllerVersion latestVersion)
        {
            latestVersion = null;
            return false;
        }

        public virtual EmulatorInstallResponse InstallEmulator(InstallEmulatorArgs args) => new EmulatorInstallResponse(false, null, null);

        public virtual IEnumerable<EmulatorImportAction> GetImportActions() => new EmulatorImportAction[0];

        /// <summary>Does what the options of GetImportActions ask, as the user set them, when games of the platform are imported for the emulator; a controller that offers none has nothing to do.</summary>
        public virtual void ApplyImportActions(Emulator emulator, string platform, IEnumerable<EmulatorImportAction> actions)
        {
        }

        /// <summary>The dependency files that the emulator needs for the platform, or null when it needs none.</summary>
        public virtual EmulatorBiosFile[] GetBiosFilesForPlatform(string applicationPath, string platform, string commandLine) => null;

        /// <summary>Removes a save of a game played in the emulator; by default, deletes the save's file.</summary>
        public virtual EmulatorSaveResponse RemoveSave(GameSaveBase save)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(save?.FilePath) && File.Exists(save.FilePath))
                    File.Delete(save.FilePath);
                return new EmulatorSaveResponse(true, null);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return new EmulatorSaveResponse(false, ex.Message);
            }
        }
    }

    /// <summary>The outcome of a controller's work on a save: whether it succeeded, and the message to show when not.</summary>
    public class EmulatorSaveResponse
    {
        public EmulatorSaveResponse(bool wasSuccess, string message)
        {
            WasSuccess = wasSuccess;
            Message = message;
        }

        public bool WasSuccess { get; }
        public string Message { get; }
    }

    /// <summary>A version of an emulator that can be installed.</summary>
    public class EmulatorControllerVersion
    {
        public EmulatorControllerVersion(string identifier, string label)
        {
            Identifier = identifier;
            Label = label;
        }

        public string Identifier { get; }
        public string Label { get; }
    }

    /// <summary>What installing an emulator asks for.</summary>
    public class InstallEmulatorArgs
    {
        public delegate void ReportProgressHandler(string status, string details, double? progress);

        public InstallEmulatorArgs(string platform, ReportProgressHandler reportProgress, System.Func<bool> isCancelled, Emulator updateEmulator, string version, bool addToEmulators)
        {
            Platform = platform;
            ReportProgress = reportProgress;
            IsCancelled = isCancelled;
            UpdateEmulator = updateEmulator;
            Version = version;
            AddToEmulators = addToEmulators;
        }

        public string Platform { get; }
        public ReportProgressHandler ReportProgress { get; }
        public System.Func<bool> IsCancelled { get; }
        /// <summary>The emulator to update in place, or null for a new install.</summary>
        public Emulator UpdateEmulator { get; }
        public string Version { get; }
        public bool AddToEmulators { get; }
    }

    /// <summary>The outcome of installing an emulator.</summary>
    public class EmulatorInstallResponse
    {
        public EmulatorInstallResponse(bool wasSuccess, Emulator installedEmulator, string message)
        {
            WasSuccess = wasSuccess;
            InstalledEmulator = installedEmulator;
            Message = message;
        }

        public bool WasSuccess { get; }
        /// <summary>The emulator entry made by a new install, null when an existing entry was updated.</summary>
        public Emulator InstalledEmulator { get; }
        public string Message { get; }
    }
}
