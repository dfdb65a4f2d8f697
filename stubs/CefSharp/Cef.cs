// Stand-in for CefSharp's Cef and ICookieManager (CefSharp, the embedded Chromium browser, is served by no registry here and is not rebuilt).
// No embedded browser runs, so its cookie store is always empty: deleting cookies succeeds with nothing to delete.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CefSharp;

/// <summary>The embedded browser's global state.</summary>
public static class Cef
{
	/// <summary>The cookie store shared by the embedded browsers; dispose it after use.</summary>
	public static ICookieManager GetGlobalCookieManager() => new CookieManager();
}

/// <summary>The embedded browser's cookie store.</summary>
public interface ICookieManager : IDisposable
{
	/// <summary>Deletes the cookies set for <paramref name="url"/> (every site when null) named <paramref name="name"/> (every name when null); true when the store took the request.</summary>
	bool DeleteCookies(string url, string name);
}

internal sealed class CookieManager : ICookieManager
{
	private bool m_Disposed;

	public bool DeleteCookies(string url, string name)
	{
		if (m_Disposed)
			throw new ObjectDisposedException(nameof(CookieManager));
		// The store holds no cookies: there is nothing to delete.
		return true;
	}

	public void Dispose() => m_Disposed = true;
}

/// <summary>A cookie in the embedded browser's store.</summary>
public sealed class Cookie
{
	public string Name { get; set; }
	public string Domain { get; set; }
}

/// <summary>The cookie store's asynchronous visits.</summary>
public static class AsyncExtensions
{
	/// <summary>Every cookie in the store; the store holds none.</summary>
	public static Task<List<Cookie>> VisitAllCookiesAsync(this ICookieManager cookieManager) => Task.FromResult(new List<Cookie>());
}
