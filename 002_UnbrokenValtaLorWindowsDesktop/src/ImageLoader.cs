/*
 * Loads image files on a long-running background worker and hands each result to a callback as a
 * frozen BitmapSource, or null on failure. Enqueue adds requests to a shared concurrent queue and
 * starts a worker when the _processing flag is clear. The worker drains the queue, first writing a
 * blurred copy to a temp JPEG when a blur radius is set, then picks a decoder from the file
 * extension. When the content does not match the extension, it retries with a second decoder.
 * _queueItems and _processing are the state shared between callers and the worker.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Unbroken.ValtaLor.Windows.Native;

namespace Unbroken.ValtaLor.Windows.Desktop
{
    public static class ImageLoader
    {
        /// <summary>
        /// Created on the first enqueue with a non-empty path; ProcessQueue only runs after that,
        /// so it finds the queue in place.
        /// </summary>
        private static ConcurrentQueue<ImageLoaderQueueItem> _queueItems;
        /// <summary>
        /// Set before the worker is queued and cleared after it drains the queue; while it is set,
        /// new items just join the queue for the running worker.
        /// </summary>
        private static bool _processing;

        /// <summary>
        /// A blurRadius of 0 or less loads the image without blurring.
        /// </summary>
        public static void Enqueue(string imagePath, Action<BitmapSource> onLoadedAction, int blurRadius = 0)
        {
            Enqueue(new ImageLoaderQueueItem(imagePath, onLoadedAction, blurRadius));
        }

        public static void Enqueue(ImageLoaderQueueItem item)
        {
            // A null or empty path is not queued; the callback gets null at once on the caller's
            // thread.
            if (!string.IsNullOrEmpty(item.ImagePath))
            {
                if (_queueItems == null)
                    _queueItems = new ConcurrentQueue<ImageLoaderQueueItem>();
                _queueItems.Enqueue(item);
                if (!_processing)
                {
                    _processing = true;
                    Threading.QueueLongRunning(ProcessQueue);
                }
            }
            else
                item.OnLoadedAction(null);
        }

        /// <summary>
        /// The object argument is cast to a string path. Images larger than the primary screen are
        /// first scaled down to fit it with their aspect ratio kept, so the blur works on at most
        /// screen-sized pixels.
        /// </summary>
        static string BlurAndSaveImage(object image, int blurRadius)
        {
            using (var originalImage = (Bitmap)Bitmap.FromFile((string)image))
            {
                GaussianBlur blurrer;
                if (originalImage.Width > SystemParameters.PrimaryScreenWidth || originalImage.Height > SystemParameters.PrimaryScreenHeight)
                {
                    var newWidth = originalImage.Width;
                    var newHeight = originalImage.Height;

                    if (newWidth > SystemParameters.PrimaryScreenWidth)
                    {
                        // Integer arithmetic, e.g. screen 1920x1080 and image 2000x3000: width
                        // becomes 1920 and height 1920*3000/2000 = 2880; that exceeds 1080, so
                        // below height becomes 1080 and width 1080*2000/3000 = 720.
                        newHeight = (int)(newWidth = (int)SystemParameters.PrimaryScreenWidth) * originalImage.Height / originalImage.Width;
                    }
                    if (newHeight > SystemParameters.PrimaryScreenHeight)
                    {
                        newWidth = (int)(newHeight = (int)SystemParameters.PrimaryScreenHeight) * originalImage.Width / originalImage.Height;
                    }

                    using (var resizedImage = new Bitmap(originalImage, new System.Drawing.Size(newWidth, newHeight)))
                    {
                        blurrer = new GaussianBlur(resizedImage);
                    }
                }
                else
                {
                    blurrer = new GaussianBlur(originalImage);
                }
                using (var blurredImage = blurrer.Process(blurRadius))
                {
                    // The .jpg extension sends the blurred file down the JPEG branch of
                    // ProcessQueue.
                    var path = Paths.GetTempFilePath() + ".jpg";
                    blurredImage.Save(path, ImageFormat.Jpeg);
                    return path;
                }
            }
        }

        static void ProcessQueue()
        {
            // Items enqueued while this loop runs are picked up in the same pass. A path that ends
            // in none of the handled extensions is dequeued without its callback being called.
            while (_queueItems.TryDequeue(out var item))
            {
                try
                {
                    // A failed blur is swallowed and leaves ImagePath unchanged, so the unblurred
                    // original is loaded.
                    if (item.BlurRadius > 0)
                    {
                        item.ImagePath = BlurAndSaveImage(item.ImagePath, item.BlurRadius);
                    }
                }
                catch {}

                // If supposed to be JPG, don't allow it to load as PNG
                if ((item.ImagePath.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase)) ||
                    (item.ImagePath.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase)))
                {
                    // OnLoad reads the whole file while the decoder is built, and Freeze lets the
                    // frame be used from threads other than this worker, where the callback runs.
                    try
                    {
                        var frame = new JpegBitmapDecoder(new Uri(FileHelper.GetFullPath(item.ImagePath, null)), BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad).Frames[0];
                        frame.Freeze();
                        item.OnLoadedAction(frame);
                    }
                    catch (FileFormatException)
                    {
                        // Not actually JPG, try PNG
                        try
                        {
                            // Reached only when the JPEG decoder raised FileFormatException; any
                            // other JPEG failure, or a failed PNG retry, gives the callback null.
                            var frame = new PngBitmapDecoder(new Uri(FileHelper.GetFullPath(item.ImagePath, null)), BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad).Frames[0];
                            frame.Freeze();
                            item.OnLoadedAction(frame);
                        }
                        catch
                        {
                            item.OnLoadedAction(null);
                        }
                    }
                    catch
                    {
                        item.OnLoadedAction(null);
                    }
                }
                // If supposed to be PNG, don't allow it to load as JPG
                else if (item.ImagePath.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // Unlike the JPEG and GIF branches, failures here are logged through
                        // PublishIgnoredException before the callback gets null.
                        var frame = new PngBitmapDecoder(new Uri(FileHelper.GetFullPath(item.ImagePath, null)), BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad).Frames[0];
                        frame.Freeze();
                        item.OnLoadedAction(frame);
                    }
                    catch (FileFormatException)
                    {
                        // Not actually PNG, try to load JPG
                        try
                        {
                            var frame = new JpegBitmapDecoder(new Uri(FileHelper.GetFullPath(item.ImagePath, null)), BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad).Frames[0];
                            frame.Freeze();
                            item.OnLoadedAction(frame);
                        }
                        catch (Exception ex)
                        {
                            Root.Logging.PublishIgnoredException(ex);
                            item.OnLoadedAction(null);
                        }
                    }
                    catch (Exception ex)
                    {
                        Root.Logging.PublishIgnoredException(ex);
                        item.OnLoadedAction(null);
                    }
                }
                // If supposed to be GIF, don't allow it to load as PNG
                else if (item.ImagePath.EndsWith(".gif", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // Only Frames[0] is used, so an animated GIF yields its first frame.
                        var frame = new GifBitmapDecoder(new Uri(FileHelper.GetFullPath(item.ImagePath, null)), BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad).Frames[0];
                        frame.Freeze();
                        item.OnLoadedAction(frame);
                    }
                    catch (FileFormatException)
                    {
                        // Not actually GIF, try PNG
                        try
                        {
                            var frame = new PngBitmapDecoder(new Uri(FileHelper.GetFullPath(item.ImagePath, null)), BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad).Frames[0];
                            frame.Freeze();
                            item.OnLoadedAction(frame);
                        }
                        catch
                        {
                            item.OnLoadedAction(null);
                        }
                    }
                    catch (Exception)
                    {
                        item.OnLoadedAction(null);
                    }
                }
            }
            // Cleared only after TryDequeue finds the queue empty, so the next Enqueue starts a
            // new worker.
            _processing = false;
        }
    }
}
