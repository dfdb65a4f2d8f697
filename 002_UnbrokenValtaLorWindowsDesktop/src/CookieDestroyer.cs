namespace Unbroken.ValtaLor.Windows.Desktop
{
    using System;
    using System.Collections.Generic;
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

            var includeSubDomains = (domain ?? string.Empty).Trim().StartsWith(".", StringComparison.Ordinal);
            var host = (domain ?? string.Empty).Trim().TrimStart('.');
            if (host.Length == 0)
            {
                return;
            }

            // Deleting by URL alone removes only the host cookies of that host; domain and sub-domain cookies are deleted by name below.
            cookieManager.DeleteCookies("https://" + host, null);
            cookieManager.DeleteCookies("http://" + host, null);

            // The caller disposes the manager on return, so the visit is waited for.
            foreach (var cookie in cookieManager.VisitAllCookiesAsync().Result ?? new List<Cookie>())
            {
                var cookieHost = (cookie.Domain ?? string.Empty).TrimStart('.');
                if (cookieHost.Equals(host, StringComparison.OrdinalIgnoreCase)
                    || (includeSubDomains && cookieHost.EndsWith("." + host, StringComparison.OrdinalIgnoreCase)))
                {
                    cookieManager.DeleteCookies("https://" + cookieHost, cookie.Name);
                    cookieManager.DeleteCookies("http://" + cookieHost, cookie.Name);
                }
            }
        }
    }
}
