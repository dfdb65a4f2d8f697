using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Plugins.Data;

namespace Unbroken.ValtaLor
{
    /// <summary>
    /// The badges known to the program (its own and the plugins'), which of them are shown, and their pictures
    /// (Images\Badges\&lt;badge name&gt;.png, which the user may replace, else the badge's own picture).
    /// </summary>
    public static class BadgeManager
    {
        private static readonly object s_Lock = new object();
        private static readonly List<IGameBadge> s_Badges = new List<IGameBadge>();
        private static readonly HashSet<string> s_ActiveIds = new HashSet<string>();
        private static readonly Dictionary<string, Image> s_Images = new Dictionary<string, Image>();

        /// <summary>Raised when a badge is shown (true) or hidden (false).</summary>
        public static event Action<IGameBadge, bool> OnBadgeToggled;

        /// <summary>Every badge added, shown or not (the Badges menu lists them).</summary>
        public static IEnumerable<IGameBadge> Badges
        {
            get
            {
                lock (s_Lock)
                    return s_Badges.ToList();
            }
        }

        public static IEnumerable<IGameBadge> ActiveBadges
        {
            get
            {
                lock (s_Lock)
                    return s_Badges.Where(b => s_ActiveIds.Contains(b.UniqueId)).ToList();
            }
        }

        public static IEnumerable<string> ActiveIds
        {
            get
            {
                lock (s_Lock)
                    return s_Badges.Select(b => b.UniqueId).Where(s_ActiveIds.Contains).ToList();
            }
        }

        public static void AddBadge(IGameBadge badge, bool active)
        {
            lock (s_Lock)
            {
                s_Badges.RemoveAll(b => b.UniqueId == badge.UniqueId);
                s_Badges.Add(badge);
                if (active)
                    s_ActiveIds.Add(badge.UniqueId);
                else
                    s_ActiveIds.Remove(badge.UniqueId);
            }
        }

        public static void ToggleBadge(IGameBadge badge)
        {
            bool active;
            lock (s_Lock)
            {
                active = !s_ActiveIds.Remove(badge.UniqueId);
                if (active)
                    s_ActiveIds.Add(badge.UniqueId);
            }
            OnBadgeToggled?.Invoke(badge, active);
        }

        public static Image GetImage(IGameBadge badge)
        {
            lock (s_Lock)
            {
                if (s_Images.TryGetValue(badge.UniqueId, out var image))
                    return image;
                var path = Path.Combine(NamingHelper.RootFolder, "Images", "Badges", NamingHelper.CoerceValidFileName(badge.Name) + ".png");
                if (File.Exists(path))
                {
                    // Read through a copy so that the file can be replaced while the program runs
                    using (var stream = new MemoryStream(File.ReadAllBytes(path)))
                    using (var fromFile = Image.FromStream(stream))
                        image = new Bitmap(fromFile);
                }
                image = image ?? badge.DefaultIcon;
                s_Images[badge.UniqueId] = image;
                return image;
            }
        }
    }
}
