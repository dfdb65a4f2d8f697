using System;
using System.IO;
using Unbroken.ValtaLor.Windows.Data;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class PlaylistNameTests
    {
        // Playlists are saved to files named after them, so the playlist dialog refuses a name another playlist has,
        // also when it differs only in case or in characters a file name cannot hold; the playlist keeps its own name.
        [Fact]
        public void APlaylistNameThatAnotherPlaylistHasIsRefused()
        {
            var root = Path.Combine(Path.GetTempPath(), "vl-playlistname-" + Guid.NewGuid().ToString("N"));
            try
            {
                var data = new DataManager(root);
                var existing = new Playlist("Shoot: Em Up");
                data.AddPlaylist(existing);
                var edited = new Playlist("Favourites");
                data.AddPlaylist(edited);

                Assert.True(data.IsPlaylistNameUsed("shoot: em up", edited));
                Assert.True(data.IsPlaylistNameUsed("Shoot_ Em Up", new Playlist()));
                Assert.False(data.IsPlaylistNameUsed("FAVOURITES", edited));
                Assert.False(data.IsPlaylistNameUsed("Racing", new Playlist()));
            }
            finally
            {
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }
    }
}
