namespace Unbroken.ValtaLor.Windows
{
    using System.IO;

    /// <summary>The CRC32 checksum (IEEE polynomial, as zip files and EmuMovies write it).</summary>
    public static class Crc32
    {
        private static readonly uint[] Table = MakeTable();

        public static uint Compute(byte[] data)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in data)
                crc = Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return ~crc;
        }

        public static uint ComputeFile(string path) => Compute(File.ReadAllBytes(path));

        private static uint[] MakeTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                var c = i;
                for (var k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[i] = c;
            }

            return table;
        }
    }
}
