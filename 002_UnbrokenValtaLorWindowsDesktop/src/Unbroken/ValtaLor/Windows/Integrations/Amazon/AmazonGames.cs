namespace Unbroken.ValtaLor.Windows.Integrations.Amazon
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Microsoft.Data.Sqlite;

    /// <summary>
    /// Amazon Games installed on this computer, as the Amazon Games app's install database says
    /// (Amazon Games/Data/Games/Sql/GameInstallInfo.sqlite, table DbSet).
    /// </summary>
    public static partial class AmazonGames
    {
        /// <summary>The Amazon Games app's data folder (settable so that another folder can be read).</summary>
        internal static string DataFolder { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Amazon Games", "Data");

        /// <summary>Installed games: Amazon game id to title. None when the app's database is not there or cannot be read.</summary>
        public static Dictionary<string, string> GetInstalledGameIds()
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var file = Path.Combine(DataFolder, "Games", "Sql", "GameInstallInfo.sqlite");
            if (!File.Exists(file))
                return result;

            try
            {
                var connectionString = new SqliteConnectionStringBuilder { DataSource = file, Mode = SqliteOpenMode.ReadOnly, Pooling = false }.ToString();
                using (var connection = new SqliteConnection(connectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT Id, ProductTitle FROM DbSet WHERE Installed = 1";
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var id = reader.IsDBNull(0) ? null : reader.GetString(0);
                                if (!string.IsNullOrWhiteSpace(id) && !result.ContainsKey(id))
                                    result.Add(id, reader.IsDBNull(1) ? id : reader.GetString(1));
                            }
                        }
                    }
                }
            }
            catch (SqliteException)
            {
            }

            return result;
        }
    }
}
