namespace Unbroken.ValtaLor.Windows
{
    using System;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Downloads a file to a path on a background thread, reporting progress. The address may be a web URL,
    /// a file:// URL or a plain local path (then the file is copied).
    /// </summary>
    public class RushDownloader
    {
        private readonly string url;
        private readonly string targetPath;
        private readonly long chunkSize;
        private readonly string userAgent;
        private readonly TimeSpan timeout;
        private CancellationTokenSource cancellation;

        public RushDownloader(string url, string targetPath, int connections, long chunkSize, string userAgent = null, TimeSpan timeout = default)
        {
            this.url = url;
            this.targetPath = targetPath;
            this.chunkSize = Math.Max(4096, Math.Min(chunkSize, 16 * 1024 * 1024));
            this.userAgent = userAgent;
            this.timeout = timeout;
        }

        public event EventHandler Progress;

        public event EventHandler Completed;

        public event EventHandler Failed;

        /// <summary>The size of the file (0 while unknown).</summary>
        public long FileLength { get; private set; }

        public long ProgressBytes { get; private set; }

        public Exception Error { get; private set; }

        /// <summary>Starts the download; when <paramref name="resume"/> and part of the file is there, goes on from its end.</summary>
        public void DownloadFile(bool resume)
        {
            cancellation = new CancellationTokenSource();
            var token = cancellation.Token;
            Task.Run(() =>
            {
                try
                {
                    Run(resume, token);
                    if (!token.IsCancellationRequested)
                        Completed?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    Error = ex;
                    if (!token.IsCancellationRequested)
                        Failed?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public void Cancel() => cancellation?.Cancel();

        /// <summary>The bytes at the address (web URL, file:// URL or local path).</summary>
        public static byte[] DownloadData(string url, string userAgent = null)
        {
            using (var stream = OpenRead(url, userAgent, 0, default, out _))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        private void Run(bool resume, CancellationToken token)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(targetPath));
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);

            var offset = resume && File.Exists(targetPath) ? new FileInfo(targetPath).Length : 0;
            using (var source = OpenRead(url, userAgent, offset, timeout, out var length))
            using (var target = new FileStream(targetPath, offset > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
            {
                FileLength = length > 0 ? length + offset : 0;
                ProgressBytes = offset;
                var buffer = new byte[Math.Min(chunkSize, 1024 * 1024)];
                int read;
                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    token.ThrowIfCancellationRequested();
                    target.Write(buffer, 0, read);
                    ProgressBytes += read;
                    Progress?.Invoke(this, EventArgs.Empty);
                }
            }

            if (FileLength == 0)
                FileLength = ProgressBytes;
        }

        private static Stream OpenRead(string address, string userAgent, long offset, TimeSpan timeout, out long length)
        {
            if (string.IsNullOrWhiteSpace(address))
                throw new ArgumentException("No address to download from.", nameof(address));

            var localPath = GetLocalPath(address);
            if (localPath != null)
            {
                var file = File.OpenRead(localPath);
                length = file.Length - offset;
                file.Seek(offset, SeekOrigin.Begin);
                return file;
            }

            var request = (HttpWebRequest)WebRequest.Create(address);
            if (!string.IsNullOrEmpty(userAgent))
                request.UserAgent = userAgent;
            if (timeout > TimeSpan.Zero)
                request.Timeout = (int)timeout.TotalMilliseconds;
            if (offset > 0)
                request.AddRange(offset);

            var response = request.GetResponse();
            length = response.ContentLength;
            var stream = new ResponseStream(response);
            if (offset > 0 && response is HttpWebResponse http && http.StatusCode != HttpStatusCode.PartialContent)
            {
                // The whole file came back: skip the part that is already there.
                var skip = new byte[81920];
                var left = offset;
                int n;
                while (left > 0 && (n = stream.Read(skip, 0, (int)Math.Min(skip.Length, left))) > 0)
                    left -= n;
                if (length > 0)
                    length = Math.Max(0, length - offset);
            }

            return stream;
        }

        /// <summary>The local file path of a file:// URL or a plain path; null for web addresses.</summary>
        internal static string GetLocalPath(string address)
        {
            if (Uri.TryCreate(address, UriKind.Absolute, out var uri))
            {
                if (uri.IsFile)
                    return uri.LocalPath;
                if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeFtp)
                    return null;
            }

            return address;
        }

        private sealed class ResponseStream : Stream
        {
            private readonly WebResponse response;
            private readonly Stream inner;

            public ResponseStream(WebResponse response)
            {
                this.response = response;
                inner = response.GetResponseStream();
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override int Read(byte[] buffer, int offset, int count) => inner.Read(buffer, offset, count);
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    inner.Dispose();
                    response.Dispose();
                }

                base.Dispose(disposing);
            }
        }
    }
}
