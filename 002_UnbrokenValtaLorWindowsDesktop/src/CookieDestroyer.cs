namespace Unbroken.ValtaLor.Windows.Desktop
{
    using System;
    using CefSharp;

    /// <summary>
    /// Logs the embedded browser out of a store: deletes the cookies a site set, given its cookie domain
    /// (".epicgames.com" or "signin.ea.com").
    /// </summary>
    public static class CookieDestroyer
    {
        /// <summary>Deletes every cookie of the domain (and, for a ".domain", of its sub-domains) over http and https.</summary>
        public static void DeleteDomainCookies(ICookieManager cookieManager, string domain)
        {
            if (cookieManager == null)
            {
                throw new ArgumentNullException(nameof(cookieManager));
            }

            var host = (domain ?? string.Empty).Trim().TrimStart('.');
            if (host.Length == 0)
            {
                return;
            }

            // The browser deletes by URL: the cookies that URL would be sent, host-only and domain cookies alike.
            cookieManager.DeleteCookies("https://" + host, null);
            cookieManager.DeleteCookies("http://" + host, null);
        }
    }
}
