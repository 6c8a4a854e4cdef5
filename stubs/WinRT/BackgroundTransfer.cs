// Stand-in for the Windows API (Windows.Networking.BackgroundTransfer), not the real Windows Runtime: transfers run in
// this process over one shared System.Net.Http.HttpClient, not in a system service, and end with the process. A download
// GETs its address into a file, an upload POSTs a file's bytes; each starts when its StartAsync operation is awaited or
// turned into a task, reports itself as progress, faults on a status other than 2xx and ends canceled when canceled.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;

namespace Windows.Networking.BackgroundTransfer
{
    static class Transfer
    {
        public static readonly HttpClient Http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        public const int Chunk = 64 * 1024;

    }

    public struct BackgroundDownloadProgress
    {
        public ulong BytesReceived;
        public ulong TotalBytesToReceive;
    }

    public struct BackgroundUploadProgress
    {
        public ulong BytesSent;
        public ulong TotalBytesToReceive;
        public ulong TotalBytesToSend;
    }

    public sealed class ResponseInformation
    {
        internal ResponseInformation(HttpResponseMessage response) { StatusCode = (uint)response.StatusCode; }
        public uint StatusCode { get; }
    }

    public sealed class BackgroundDownloader
    {
        public DownloadOperation CreateDownload(Uri uri, IStorageFile resultFile) => new DownloadOperation(uri, resultFile.Path);
    }

    public sealed class DownloadOperation
    {
        readonly Uri uri;
        readonly string path;
        BackgroundDownloadProgress progress;
        ResponseInformation response;

        internal DownloadOperation(Uri uri, string path) { this.uri = uri; this.path = path; }

        public BackgroundDownloadProgress Progress => progress;

        /// <summary>The response's status once its headers arrived, null before.</summary>
        public ResponseInformation GetResponseInformation() => response;

        /// <summary>Does nothing: the transfer goes on until it ends or is canceled.</summary>
        public void Pause() { }

        /// <summary>GETs the address into the file (replacing its content); starts when awaited or turned into a task.</summary>
        public IAsyncOperationWithProgress<DownloadOperation, DownloadOperation> StartAsync()
            => new AsyncOperation<DownloadOperation, DownloadOperation>(async (cancel, report) =>
            {
                using (var message = await Transfer.Http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancel))
                {
                    response = new ResponseInformation(message);
                    message.EnsureSuccessStatusCode();
                    progress.TotalBytesToReceive = (ulong)(message.Content.Headers.ContentLength ?? 0);
                    report.Report(this);
                    using (var body = await message.Content.ReadAsStreamAsync(cancel))
                    using (var file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
                    {
                        var buffer = new byte[Transfer.Chunk];
                        ulong reported = 0;
                        int n;
                        while ((n = await body.ReadAsync(buffer, 0, buffer.Length, cancel)) > 0)
                        {
                            await file.WriteAsync(buffer, 0, n, cancel);
                            progress.BytesReceived += (ulong)n;
                            if (progress.BytesReceived - reported >= Transfer.Chunk) { reported = progress.BytesReceived; report.Report(this); }
                        }
                    }
                }
                report.Report(this);
                return this;
            }, startNow: false);
    }

    public sealed class BackgroundUploader
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A header for the uploads created after this call.</summary>
        public void SetRequestHeader(string headerName, string headerValue) => headers[headerName] = headerValue;

        public UploadOperation CreateUpload(Uri uri, IStorageFile sourceFile)
            => new UploadOperation(uri, sourceFile.Path, new Dictionary<string, string>(headers, StringComparer.OrdinalIgnoreCase));
    }

    public sealed class UploadOperation
    {
        readonly Uri uri;
        readonly string path;
        readonly Dictionary<string, string> headers;
        BackgroundUploadProgress progress;
        ResponseInformation response;

        internal UploadOperation(Uri uri, string path, Dictionary<string, string> headers) { this.uri = uri; this.path = path; this.headers = headers; }

        public BackgroundUploadProgress Progress => progress;

        /// <summary>The response's status once its headers arrived, null before.</summary>
        public ResponseInformation GetResponseInformation() => response;

        /// <summary>POSTs the file's bytes with the uploader's headers; starts when awaited or turned into a task.</summary>
        public IAsyncOperationWithProgress<UploadOperation, UploadOperation> StartAsync()
            => new AsyncOperation<UploadOperation, UploadOperation>(async (cancel, report) =>
            {
                using (var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
                {
                    progress.TotalBytesToSend = (ulong)file.Length;
                    request.Content = new FileContent(file, sent =>
                    {
                        progress.BytesSent = (ulong)sent;
                        report.Report(this);
                    });
                    foreach (var header in headers)
                        if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    using (var message = await Transfer.Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel))
                    {
                        response = new ResponseInformation(message);
                        message.EnsureSuccessStatusCode();
                        progress.TotalBytesToReceive = (ulong)(message.Content.Headers.ContentLength ?? 0);
                        report.Report(this);
                        var body = await message.Content.ReadAsByteArrayAsync(cancel);
                        if (progress.TotalBytesToReceive == 0) progress.TotalBytesToReceive = (ulong)body.Length;
                    }
                }
                report.Report(this);
                return this;
            }, startNow: false);

        /// <summary>A file's bytes as a request body, telling the count sent after each chunk.</summary>
        sealed class FileContent : HttpContent
        {
            readonly FileStream file;
            readonly Action<long> sent;
            public FileContent(FileStream file, Action<long> sent) { this.file = file; this.sent = sent; }

            protected override Task SerializeToStreamAsync(Stream stream, TransportContext context)
                => SerializeToStreamAsync(stream, context, CancellationToken.None);

            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context, CancellationToken cancel)
            {
                file.Position = 0;
                var buffer = new byte[Transfer.Chunk];
                long total = 0;
                int n;
                while ((n = await file.ReadAsync(buffer, 0, buffer.Length, cancel)) > 0)
                {
                    await stream.WriteAsync(buffer, 0, n, cancel);
                    total += n;
                    sent(total);
                }
            }

            protected override bool TryComputeLength(out long length) { length = file.Length; return true; }
        }
    }
}
