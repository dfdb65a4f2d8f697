namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;

    /// <summary>
    /// A playlist as a JSON file beside the library's playlist files: its name, its filter and the emulators
    /// that launch its games.
    /// </summary>
    [DataContract]
    public class JsonPlaylist
    {
        [DataMember(Order = 0)]
        public string Name { get; set; }

        [DataMember(Order = 1, EmitDefaultValue = false)]
        public string Filter { get; set; }

        [DataMember(Order = 2, EmitDefaultValue = false)]
        public PlaylistEmulator[] Emulators { get; set; }
    }

    /// <summary>An emulator of a JSON playlist, named by its title.</summary>
    [DataContract]
    public class PlaylistEmulator
    {
        [DataMember(Order = 0)]
        public string EmulatorTitle { get; set; }

        [DataMember(Order = 1, EmitDefaultValue = false)]
        public string Filter { get; set; }

        [DataMember(Order = 2)]
        public bool UseAsFallback { get; set; }

        [DataMember(Order = 3)]
        public bool UseAsFallbackSpecified { get; set; }
    }

    /// <summary>Reads and writes JSON playlist files.</summary>
    public static class JsonPlaylistReader
    {
        private static readonly DataContractJsonSerializer Serializer = new DataContractJsonSerializer(typeof(JsonPlaylist));

        public static void WriteToPath(JsonPlaylist playlist, string path)
        {
            if (playlist == null)
                throw new ArgumentNullException(nameof(playlist));

            var folder = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);

            var temp = path + ".tmp";
            using (var stream = new FileStream(temp, FileMode.Create, FileAccess.Write, FileShare.None))
                Serializer.WriteObject(stream, playlist);

            if (File.Exists(path))
                File.Delete(path);
            File.Move(temp, path);
        }

        public static JsonPlaylist ReadFromPath(string path)
        {
            using (var stream = File.OpenRead(path))
                return (JsonPlaylist)Serializer.ReadObject(stream);
        }

        /// <summary>Where the JSON file of a playlist goes: Data/Playlists/&lt;name&gt;.json.</summary>
        public static string GetPlaylistPath(this DataManager dataManager, JsonPlaylist playlist) =>
            Path.Combine(dataManager.DataFolder, "Playlists", NamingHelper.CoerceValidFileName(playlist.Name ?? "Playlist") + ".json");
    }

    /// <summary>Checks whether another program holds a file open.</summary>
    public static class CWrapper
    {
        /// <summary>True while the file exists and cannot be opened for writing without sharing.</summary>
        public static bool InUse(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return false;

            try
            {
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    return false;
            }
            catch (IOException)
            {
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
