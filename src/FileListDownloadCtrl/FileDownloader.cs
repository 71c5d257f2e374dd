/*
 * Downloads files over HTTP with resume support, and fetches a JSON list that describes the files
 * to fetch. DownloadFileAsync writes into a sibling ".part" file and asks the server only for the
 * bytes after whatever that file already holds. It renames the file to the target path only when
 * the body was read to its end without cancellation. While it runs it raises ResumabilityChanged
 * once the response headers arrive, ProgressChanged after each written chunk and Completed after
 * the rename, on whichever thread the awaited calls resume on. One HttpClient, created in the
 * constructor, serves every request until Dispose releases it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace FileListDownloadCtrl
{
    public class FileDownloader: IDisposable
    {
        #region EventArgs
        /// <summary>
        /// Carries whether the server answered the range request with 206 Partial Content, which
        /// decides whether the ".part" file is appended to or rewritten.
        /// </summary>
        public class DownloadStatusChangedEventArgs : EventArgs
        {
            #region Constructors
            public DownloadStatusChangedEventArgs(bool canResume)
            {
                this.ResumeSupported = canResume;
            }
            #endregion Constructors


            #region Public Properties
            public bool ResumeSupported { get; private set; }
            #endregion
        }

        /// <summary>
        /// A snapshot of one download's progress; BytesReceived counts the bytes already in the
        /// ".part" file plus those read in this request.
        /// </summary>
        public class DownloadProgressChangedEventArgs : EventArgs
        {
            #region Constructors
            public DownloadProgressChangedEventArgs(long totalReceived, long fileSize, long currentSpeed)
            {
                this.BytesReceived = totalReceived;
                this.TotalBytesToReceive = fileSize;
                this.CurrentSpeedInBytesPerSecond = currentSpeed;
            }
            #endregion Constructors


            #region Public Properties
            public long BytesReceived { get; private set; }

            public long TotalBytesToReceive { get; private set; }

            /// <summary>
            /// Clamped to 0..100 and truncated, so 999 of 1000 bytes shows 99; a total of 0 or less
            /// shows 0.
            /// </summary>
            public int ProgressPercentage
            {
                get
                {
                    if (this.TotalBytesToReceive <= 0)
                        return 0;
                    else
                    {
                        double pctDouble = 100.0 * ((double)BytesReceived / (double)TotalBytesToReceive);
                        if (pctDouble < 0)
                            return 0;
                        else if (pctDouble > 100)
                            return 100;
                        else
                            return (int)pctDouble;
                    }
                }
            }

            public long CurrentSpeedInBytesPerSecond { get; private set; }

            /// <summary>
            /// Remaining bytes divided by the speed with integer division, so 2500 bytes left at
            /// 1000 B/s gives 2 seconds; a speed of 0 or less gives TimeSpan.Zero.
            /// </summary>
            public TimeSpan TimeLeft
            {
                get
                {
                    if (CurrentSpeedInBytesPerSecond <= 0)
                        return TimeSpan.Zero;
                    else
                        return TimeSpan.FromSeconds((TotalBytesToReceive - BytesReceived) / CurrentSpeedInBytesPerSecond);
                }
            }
            #endregion
        }
        #endregion EventArgs


        #region Events
        // Declare the event using EventHandler<T>
        public event System.EventHandler<DownloadStatusChangedEventArgs> ResumabilityChanged;

        public event System.EventHandler<DownloadProgressChangedEventArgs> ProgressChanged;

        public event System.EventHandler Completed;
        #endregion


        #region Protected Events
        /// <summary>
        /// The delegate is copied to a local first, so a handler removed on another thread between
        /// the null check and the call cannot leave a null invocation.
        /// </summary>
        protected virtual void OnResumabilityChanged(DownloadStatusChangedEventArgs e)
        {
            System.EventHandler<DownloadStatusChangedEventArgs> handler = this.ResumabilityChanged;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnProgressChanged(DownloadProgressChangedEventArgs e)
        {
            System.EventHandler<DownloadProgressChangedEventArgs> handler = this.ProgressChanged;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnCompleted(EventArgs e)
        {
            System.EventHandler handler = this.Completed;
            if (handler != null)
                handler(this, e);
        }
        #endregion



        #region Public Properties
        /// <summary>
        /// Sent as the User-Agent header only when not blank; TryParseAdd drops a value that does
        /// not parse as a header instead of throwing.
        /// </summary>
        public string UserAgent
        {
            get;
            set;
        }
        #endregion Public Properties


        #region Private Data
        /// <summary>
        /// Shared by both request methods and owned by this object; only Dispose releases it.
        /// </summary>
        private readonly HttpClient httpClient;
        private bool isDisposed;
        #endregion Private Data


        #region Constructors
        public FileDownloader()
        {
            httpClient = new HttpClient();
        }
        #endregion Constructors


        #region Public methods
        /// <summary>
        /// Returns true only when the server gave a success status, the body was fully read, and
        /// the file was moved into place without cancellation, or when a 416 says that the ".part"
        /// file is already whole and it was moved into place. Every failure, exception or
        /// cancellation returns false; nothing is thrown to the caller.
        /// </summary>
        public async Task<bool> DownloadFileAsync(string downloadLink, string path, CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(downloadLink) || string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            try
            {
                // The partial file lives beside the target, and its current length is the resume
                // offset, which is 0 when the file does not exist.
                var partialDownloadFileName = path + ".part";
                var fileInfo = new FileInfo(partialDownloadFileName);
                var existingLength = 0L;
                if (fileInfo.Exists)
                {
                    existingLength = fileInfo.Length;
                }

                using (var requestMessage = new HttpRequestMessage(HttpMethod.Get, downloadLink))
                {
                    if (!string.IsNullOrWhiteSpace(UserAgent))
                    {
                        requestMessage.Headers.UserAgent.TryParseAdd(UserAgent);
                    }
                    // Always sends an open range from the offset, so 1000 bytes on disk gives
                    // "bytes=1000-", and an empty start still asks for "bytes=0-".
                    requestMessage.Headers.Range = new RangeHeaderValue(from: existingLength, to: null);

                    // ResponseHeadersRead returns as soon as the headers arrive, so the body is
                    // streamed below instead of being buffered whole in memory.
                    var response = await httpClient.SendAsync(requestMessage, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                    if (!response.IsSuccessStatusCode)
                    {
                        response.Dispose();
                        // 416: the range starts at the end, so the ".part" file already holds the
                        // whole file (cancelled right after its last chunk). It is moved into
                        // place, and the caller's check tells whether it is right.
                        if (response.StatusCode != HttpStatusCode.RequestedRangeNotSatisfiable || existingLength == 0)
                        {
                            return false;
                        }
                        // File.Move throws when the target already exists, so any older copy is
                        // deleted first.
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                        File.Move(partialDownloadFileName, path);
                        return true;
                    }

                    var downloadSupportsResume = false;

                    // A 206 means the server honoured the range, so new bytes go after the
                    // existing ones. Any other success, such as 200, carries the whole file, so
                    // the offset is reset and the file is rewritten.
                    if (response.StatusCode == HttpStatusCode.PartialContent)
                    {
                        downloadSupportsResume = true;
                    }
                    else
                    {
                        //Server got no resume support, HTTP response code is "200 OK" --> so download optimistically from the beginning
                        existingLength = 0;
                    }

                    // The expected full size is the offset plus this response's body length; for
                    // example, 1000 bytes on disk and a 206 with Content-Length 500 gives 1500.
                    var fileSize = existingLength + response.Content.Headers.ContentLength ?? 0L;
                    
                    OnResumabilityChanged(new DownloadStatusChangedEventArgs(downloadSupportsResume));
                    
                    // Append keeps the bytes from earlier attempts, while Create truncates the
                    // ".part" file when the body starts from byte zero.
                    using (var saveFileStream = fileInfo.Open(downloadSupportsResume ? FileMode.Append : FileMode.Create, FileAccess.Write))
                    {
                        using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(continueOnCapturedContext: false))
                        {
                            var downBuffer = new byte[4096];
                            var bytesFromStreamCount = 0;
                            // Starts at the offset, since bytesFromStreamCount is still 0, so
                            // progress includes the bytes already on disk.
                            var totalReceived = bytesFromStreamCount + existingLength;
                            Stopwatch sw = Stopwatch.StartNew();

                            // The loop stops at end of stream or when cancellation is seen between
                            // chunks. A cancellation inside ReadAsync throws instead and lands in
                            // the catch, which returns false. Either way the ".part" file keeps
                            // what was written, so a later call resumes from there.
                            while (!cancellationToken.IsCancellationRequested && (bytesFromStreamCount = await stream.ReadAsync(downBuffer, 0, downBuffer.Length, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)) > 0)
                            {
                                saveFileStream.Write(downBuffer, 0, bytesFromStreamCount);
                                totalReceived += bytesFromStreamCount;

                                // Counts only the bytes of this request over the time since the
                                // stream opened; for example, 2 MiB read in 4 s gives 524288 B/s.
                                double currentSpeed = ((double)(totalReceived - existingLength) / sw.Elapsed.TotalSeconds);
                                OnProgressChanged(new DownloadProgressChangedEventArgs(totalReceived, fileSize, (long)currentSpeed));
                            }

                            sw.Stop();
                        }
                    }

                    // After a cancellation the data stays in ".part" and Completed is not raised.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                        File.Move(partialDownloadFileName, path);
                        OnCompleted(EventArgs.Empty);
                    }
                }

                // A cancellation seen after the loop also reaches this point and yields false.
                if (!cancellationToken.IsCancellationRequested)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FileDownloader.DownloadFileAsync: " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Fetches the list as JSON and maps it onto FileDownloadList by member name. It returns
        /// null on a non-success status, a failed request or JSON that cannot be read, and logs any
        /// exception to Trace.
        /// </summary>
        public async Task<FileDownloadList> GetDownloadFileListAsync(string fileListUrl)
        {
            try
            {
                using (var requestMessage = new HttpRequestMessage(HttpMethod.Get, fileListUrl))
                {
                    if (!string.IsNullOrWhiteSpace(UserAgent))
                    {
                        requestMessage.Headers.UserAgent.TryParseAdd(UserAgent);
                    }
                    requestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var response = await httpClient.SendAsync(requestMessage).ConfigureAwait(continueOnCapturedContext: false);
                    if (!response.IsSuccessStatusCode)
                    {
                        response.Dispose();
                        return null;
                    }

                    var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);

                    var serializer = new JavaScriptSerializer();
                    return serializer.Deserialize<FileDownloadList>(jsonString);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FileDownloader.GetDownloadFileListAsync: " + ex.Message);
            }

            return null;
        }
        #endregion Public methods


        #region Protected methods
        /// <summary>
        /// isDisposed makes repeat calls do nothing, and the HttpClient is released only on the
        /// disposing path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing && httpClient != null)
                {
                    httpClient.Dispose();
                }

                isDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion Protected methods


        #region Classes
        /// <summary>
        /// The shape of the JSON list: a Files array whose entries give each file's name, expected
        /// byte size, SHA-1 hex string and URL.
        /// </summary>
        public class FileDownloadList
        {
            public class DownloadFile
            {
                public string FileName { get; set; }
                public long FileSize { get; set; }
                public string SHA1Hash { get; set; }
                public string DownloadLink { get; set; }
            }

            #region Public Properties
            /// <summary>
            /// A public field rather than a property; JavaScriptSerializer fills it as well, and it
            /// stays null when the JSON has no Files member.
            /// </summary>
            public List<DownloadFile> Files;
            #endregion Public Properties
        }
        #endregion Classes
    }
}
