using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// Loads the pictures of the shown games (of the main window's image group, the back when a box is flipped)
    /// in the background, scaled to the box size and kept as PNG files in the images cache folder (the size at the
    /// end of the file name; Refresh All Images clears the folder), and hands each picture with its average colour
    /// to its item view model.
    /// </summary>
    public static class BoxImageCache
    {
        private static readonly ConcurrentQueue<ItemViewModelBase> s_Items = new ConcurrentQueue<ItemViewModelBase>();
        private static readonly ConcurrentQueue<Game> s_Games = new ConcurrentQueue<Game>();
        private static readonly object s_Sync = new object();
        private static bool s_Processing;

        /// <summary>Loads the picture of the item's game and gives it to the item.</summary>
        public static void Queue(ItemViewModelBase item)
        {
            if (item?.Game == null)
            {
                return;
            }

            s_Items.Enqueue(item);
            StartProcessing();
        }

        /// <summary>Prepares the cached pictures of these games ahead of their items.</summary>
        public static void Queue(IEnumerable<Game> games)
        {
            foreach (var game in games ?? Enumerable.Empty<Game>())
            {
                if (game != null)
                {
                    s_Games.Enqueue(game);
                }
            }

            StartProcessing();
        }

        /// <summary>Deletes the cached pictures of the other box sizes.</summary>
        public static void ClearCacheForOtherSizes()
        {
            var current = GetSizeSuffix(GetPixelHeight());
            var root = Paths.GetValtaLorImagesCacheFolderPath();
            Threading.Queue(() =>
            {
                foreach (var file in Directory.GetFiles(root, "*.png"))
                {
                    if (file.EndsWith(current, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        Root.Logging.PublishIgnoredException(ex);
                    }
                }
            });
        }

        internal static string GetSizeSuffix(int pixelHeight) => "-" + pixelHeight + ".png";

        /// <summary>The cache file of a picture at a size: the game id first (Game.ClearAllImageCaches finds it), then a hash of the source and its date, then the size.</summary>
        internal static string GetCacheFileName(string gameId, string sourcePath, DateTime sourceWriteTime, int pixelHeight)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(sourcePath.ToLowerInvariant() + "|" + sourceWriteTime.Ticks + "|" + pixelHeight));
                return gameId + "-" + BitConverter.ToString(hash).Replace("-", string.Empty).Substring(0, 16) + GetSizeSuffix(pixelHeight);
            }
        }

        /// <summary>The image types of an image group, in priority order.</summary>
        internal static IList<string> GetImageTypes(string imageGroup, bool back)
        {
            var settings = Root.DataManager.Settings;
            switch (imageGroup)
            {
                case "3D Boxes":
                    return settings.Box3DImageTypes;
                case "Screenshots":
                    return settings.ScreenshotImageTypes;
                case "Clear Logos":
                    return new[] { "Clear Logo" };
                case "Carts":
                    return back ? settings.CartBackImageTypes : settings.CartFrontImageTypes;
                case "3D Carts":
                    return settings.Cart3DImageTypes;
                case "Marquees":
                    return settings.MarqueeImageTypes;
                case "Steam Banners":
                    return new[] { "Steam Banner" };
                case "Backgrounds":
                    return settings.BackgroundImageTypes;
                default:
                    return back ? settings.BackImageTypes : settings.FrontImageTypes;
            }
        }

        private static int GetPixelHeight() => Math.Max(16, (int)Math.Round(1450 * (App.MainViewModel?.BoxSize ?? 0.1)));

        private static void StartProcessing()
        {
            lock (s_Sync)
            {
                if (s_Processing)
                {
                    return;
                }

                s_Processing = true;
            }

            Threading.QueueLongRunning(ProcessQueues);
        }

        private static void ProcessQueues()
        {
            while (true)
            {
                if (s_Items.TryDequeue(out var item))
                {
                    try
                    {
                        Load(item);
                    }
                    catch (Exception ex)
                    {
                        Root.Logging.PublishIgnoredException(ex);
                    }

                    continue;
                }

                if (s_Games.TryDequeue(out var game))
                {
                    try
                    {
                        var source = FindSourceImage(game, game.ShowBack);
                        if (source != null)
                        {
                            GetCachedFile(game, source, GetPixelHeight());
                        }
                    }
                    catch (Exception ex)
                    {
                        Root.Logging.PublishIgnoredException(ex);
                    }

                    continue;
                }

                lock (s_Sync)
                {
                    if (s_Items.IsEmpty && s_Games.IsEmpty)
                    {
                        s_Processing = false;
                        return;
                    }
                }
            }
        }

        private static void Load(ItemViewModelBase item)
        {
            var game = item.Game;
            var source = FindSourceImage(game, game.ShowBack);
            if (source == null)
            {
                Threading.Invoke(() => item.SetImage(null, Colors.Transparent, true));
                return;
            }

            var cached = GetCachedFile(game, source, GetPixelHeight());
            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
            image.UriSource = new Uri(cached);
            image.EndInit();
            image.Freeze();

            var color = GetAverageColor(image);
            Threading.Invoke(() => item.SetImage(image, color, false));
        }

        private static string FindSourceImage(Game game, bool back)
        {
            foreach (var imageType in GetImageTypes(App.MainViewModel?.ImageGroup, back) ?? new List<string>())
            {
                var file = game.GetImageFilePaths(imageType).FirstOrDefault();
                if (file != null)
                {
                    return file;
                }
            }

            return null;
        }

        // The picture scaled to the height (never enlarged), made once per size and source date.
        private static string GetCachedFile(Game game, string sourcePath, int pixelHeight)
        {
            var folder = Paths.GetValtaLorImagesCacheFolderPath();
            var cachePath = Path.Combine(folder, GetCacheFileName(game.Id, sourcePath, File.GetLastWriteTimeUtc(sourcePath), pixelHeight));
            if (File.Exists(cachePath))
            {
                return cachePath;
            }

            using (var original = System.Drawing.Image.FromFile(sourcePath))
            using (var scaled = ImageProcessor.ScaleImage(original, int.MaxValue / 4, pixelHeight, true, false))
            {
                var temp = cachePath + ".tmp";
                scaled.Save(temp, ImageFormat.Png);
                if (File.Exists(cachePath))
                {
                    File.Delete(temp);
                }
                else
                {
                    File.Move(temp, cachePath);
                }
            }

            return cachePath;
        }

        private static Color GetAverageColor(BitmapSource image)
        {
            var converted = new FormatConvertedBitmap(image, PixelFormats.Bgra32, null, 0);
            var stride = converted.PixelWidth * 4;
            var pixels = new byte[stride * converted.PixelHeight];
            converted.CopyPixels(pixels, stride, 0);

            long blue = 0, green = 0, red = 0, count = 0;
            for (var i = 0; i < pixels.Length; i += 4)
            {
                if (pixels[i + 3] < 128)
                {
                    continue;
                }

                blue += pixels[i];
                green += pixels[i + 1];
                red += pixels[i + 2];
                count++;
            }

            return count == 0
                ? Colors.Transparent
                : Color.FromRgb((byte)(red / count), (byte)(green / count), (byte)(blue / count));
        }
    }
}
