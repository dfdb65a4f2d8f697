using Unbroken.ValtaLor.Data;

namespace Unbroken.ValtaLor.Windows.Desktop;

/// <summary>
/// The links that ask a store's program to install or uninstall a game, made from the store id in the game's (or
/// additional application's) application path: Steam installs and uninstalls, Epic, GOG Galaxy and Ubisoft Connect
/// install. Null when the store has no such link.
/// </summary>
internal static class StoreInstallLinks
{
	public static string GetInstallLink(string applicationPath, string gogAppId = null)
	{
		string id;
		if ((id = GameBase.GetStoreId(applicationPath, GameBase.SteamPrefix)) != null)
		{
			return "steam://install/" + id;
		}

		if ((id = GameBase.GetStoreId(applicationPath, GameBase.EpicPrefix)) != null)
		{
			var end = id.IndexOf('?');
			return GameBase.EpicPrefix + (end >= 0 ? id.Substring(0, end) : id) + "?action=install";
		}

		if ((id = GameBase.GetStoreId(applicationPath, GameBase.UplayPrefix)) != null)
		{
			return "uplay://install/" + id.Split('/')[0];
		}

		id = !string.IsNullOrWhiteSpace(gogAppId) ? gogAppId.Trim() : GameBase.GetStoreId(applicationPath, GameBase.GogPrefix);
		return id != null ? "goggalaxy://openGameView/" + id : null;
	}

	public static string GetUninstallLink(string applicationPath)
	{
		var id = GameBase.GetStoreId(applicationPath, GameBase.SteamPrefix);
		return id != null ? "steam://uninstall/" + id : null;
	}
}
