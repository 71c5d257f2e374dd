/*
 * A WinForms control that fetches a JSON file list from FileListUrl, then downloads each listed
 * file into one folder in turn and checks it by size and SHA-1 hash. DownloadFiles drives the
 * whole run: it sums the listed sizes, skips files already present and valid, downloads the rest
 * through one FileDownloader, and asks the user whether to retry when a file fails its check.
 * Progress events from the downloader are marshalled onto the UI thread and update two labels and
 * two bars, using the per-file event data and the running totals kept in the overall fields. A run
 * returns the names of the files it obtained, or null when it stops early.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;

namespace FileListDownloadCtrl
{
    public partial class FileListDownloadControl : UserControl
    {
        #region Fields
        /// <summary>
        /// Owned by the control and released in Dispose; its events are wired up in the Load
        /// handler.
        /// </summary>
        private FileDownloader fileDownloader = new FileDownloader();

        /// <summary>
        /// Run state read by the progress formatting methods: the file count, the index of the file
        /// in progress, the sum of the listed sizes, and the listed sizes of the files already
        /// finished.
        /// </summary>
        private int overallNumberOfFiles;
        private int overallIndexOfCurrentFile;
        private long overallTotalBytesToReceive;
        private long overallBytesReceivedFromCompletedDownloads;
        private FileDownloader.FileDownloadList.DownloadFile currentFile;

        /// <summary>
        /// Holds the last value reported by ResumabilityChanged, so after a run it reflects the
        /// server's answer for the most recent download.
        /// </summary>
        private bool downloadSupportsResume;

        #endregion


        #region Properties
        public string UserAgent
        {
            get
            {
                return this.fileDownloader.UserAgent;
            }
            set
            {
                this.fileDownloader.UserAgent = value;
            }
        }

        public string FileListUrl { get; set; }

        /// <summary>
        /// The Text_ properties hold the messages shown to the user and can be replaced before a
        /// run.
        /// </summary>
        public string Text_FileListUrlMissing { get; set; } = "The Url of the file list is not specified!";

        public string Text_FileListDownloadFailed { get; set; } = "Failed to get the list of files to download!";

        public string Text_EmptyFileList { get; set; } = "The list of the files to download was empty!";

        /// <summary>
        /// Must keep its {0} placeholder, which string.Format fills with the file name.
        /// </summary>
        public string Text_File_0_CouldNotBeDownloadedTryAgain { get; set; } = "The file '{0}' could not be downloaded successfully. Try again?";

        public string Text_DownloadFinished { get; set; } = "Download finished.";
        
        public string Text_DownloadingFile { get; set; } = "Downloading file";

        public string Text_CurrentFile { get; set; } = "Current file";

        public bool DownloadSupportsResume
        {
            get
            {
                return downloadSupportsResume;
            }
        }

        /// <summary>
        /// Non-null only inside DownloadFiles, so a caller can cancel the download in progress
        /// through it; it is null before a run starts and after it ends.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; private set; }

        #endregion Properties


        #region Constructors and Destructor
        public FileListDownloadControl()
        {
            InitializeComponent();
        }
        #endregion Constructors and Destructor


        #region Public Methods
        /// <summary>
        /// Downloads the files.
        /// </summary>
        /// <param name="downloadPath">The download path.</param>
        /// <returns></returns>
        public async Task<List<string>> DownloadFiles(string downloadPath)
        {
            try
            {
                this.CancellationTokenSource = null;

                if (string.IsNullOrWhiteSpace(this.FileListUrl))
                {
                    MessageBox.Show(this, this.Text_FileListUrlMissing, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return null;
                }

                // Any failure to fetch or parse the list comes back as null and shows a warning.
                var filesToDownload = await this.fileDownloader.GetDownloadFileListAsync(FileListUrl);
                if (filesToDownload == null)
                {
                    MessageBox.Show(this, this.Text_FileListDownloadFailed, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return null;
                }
                else if (filesToDownload.Files == null || filesToDownload.Files.Count == 0)
                {
                    MessageBox.Show(this, this.Text_EmptyFileList, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return null;
                }

                this.currentFile = null;
                // The overall total is the sum of the listed sizes, not of the lengths the server
                // reports, so the overall bar depends on the list being accurate.
                this.overallTotalBytesToReceive = 0;
                this.overallBytesReceivedFromCompletedDownloads = 0;
                foreach (var file in filesToDownload.Files)
                {
                    this.overallTotalBytesToReceive += file.FileSize;
                }

                var successfullyDownloadedFiles = new List<string>();

                // Each run gets a fresh source, and the using block disposes it when the loop ends
                // or returns.
                using (this.CancellationTokenSource = new CancellationTokenSource())
                {
                    this.overallNumberOfFiles = filesToDownload.Files.Count;
                    this.overallIndexOfCurrentFile = 0;

                    for (int i = 0; i < this.overallNumberOfFiles; i++)
                    {
                        this.overallIndexOfCurrentFile = i;
                        this.currentFile = filesToDownload.Files[i];

                        var path = System.IO.Path.Combine(downloadPath, this.currentFile.FileName);
                        // Rejects a name from the list that resolves outside downloadPath, such as
                        // "..\setup.exe", and stops the whole run.
                        if (!IsPathInsideFolder(downloadPath, path))
                        {
                            Trace.WriteLine("FileListDownloadControl.DownloadFiles: file name '" + this.currentFile.FileName + "' points outside the download folder.");
                            return null;
                        }

                        // Resets the per-file display to zero bytes before the file is checked or
                        // downloaded.
                        FileDownloader_ProgressChanged(this, new FileDownloader.DownloadProgressChangedEventArgs(0, this.currentFile.FileSize, 0));

                        bool retryFailedDownload = false;
                        do
                        {
                            retryFailedDownload = false;

                            // A file already on disk with the listed size and hash is kept and not
                            // downloaded again.
                            if (!await this.FileIsAlreadyDownloadedAsync(this.currentFile, path))
                            {
                                // A failed or cancelled download ends the whole run with null, and
                                // the ".part" file is left for a later resume.
                                if (!await fileDownloader.DownloadFileAsync(this.currentFile.DownloadLink, path, this.CancellationTokenSource.Token))
                                {
                                    return null;
                                }

                                // DownloadFileAsync only reports HTTP success, so the size and
                                // hash are checked here.
                                if (!await VerifyDownloadedFileAsync(this.currentFile, path))
                                {
                                    if (MessageBox.Show(string.Format(this.Text_File_0_CouldNotBeDownloadedTryAgain, this.currentFile.FileName), this.Text, MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Retry)
                                    {
                                        retryFailedDownload = true;
                                        // Deletes both the bad file and any leftover ".part" file,
                                        // so the retry downloads from byte 0 instead of resuming
                                        // onto bad data.
                                        File.Delete(path);
                                        string pathPart = path + ".part";
                                        if (File.Exists(pathPart))
                                            File.Delete(pathPart);
                                    }
                                    else
                                    {
                                        return null;
                                    }
                                }
                            }
                        }
                        while (retryFailedDownload);

                        successfullyDownloadedFiles.Add(this.currentFile.FileName);
                        // Adds the listed size, so the overall count lines up at each file
                        // boundary whatever the server sent; for example, 300 of 1000 bytes after
                        // a first file of 300.
                        this.overallBytesReceivedFromCompletedDownloads += this.currentFile.FileSize;
                    }
                    // The last file's bytes are now counted: shows the finished text and full bars.
                    FileDownloader_ProgressChanged(this, null);
                }

                return successfullyDownloadedFiles;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FileListDownloadControl.DownloadFiles: " + ex.Message);
            }
            finally
            {
                this.CancellationTokenSource = null;
            }

            return null;
        }
        #endregion Public Methods


        #region Event handlers
        private void FileListDownloadControl_Load(object sender, EventArgs e)
        {
            labelOverall.Text = null;
            labelCurrentFileStatus.Text = null;
            
            // The downloader's events reach this control only after Load; before that, only the
            // direct calls from DownloadFiles update the display.
            this.fileDownloader.ProgressChanged += FileDownloader_ProgressChanged;
            this.fileDownloader.Completed += FileDownloader_Completed;
            this.fileDownloader.ResumabilityChanged += FileDownloader_ResumabilityChanged;
        }

        /// <summary>
        /// DownloadFileAsync resumes its awaits with ConfigureAwait(false), so these events can
        /// arrive off the UI thread. In that case the call is re-sent through Invoke, which waits
        /// until the UI thread has run it. A null argument marks the end of the run: the overall
        /// bar gets no current-file bytes and the file bar is set to 100.
        /// </summary>
        private void FileDownloader_ProgressChanged(object sender, FileDownloader.DownloadProgressChangedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                MethodInvoker action = new MethodInvoker(delegate
                { 
                    FileDownloader_ProgressChanged(sender, e);
                });

                this.Invoke(action);
            }
            else
            {
                labelOverall.Text = CreateFormatOverallProgressMessage();
                progressBarOverall.Value = CalcOverallProgressPercentage(e != null ? e.BytesReceived : 0);

                labelCurrentFileStatus.Text = CreateFormatCurrentFileProgressMessage(e);
                progressBarCurrentFile.Value = e != null ? e.ProgressPercentage : 100;
            }
        }

        private void FileDownloader_Completed(object sender, EventArgs e)
        {
        }

        private void FileDownloader_ResumabilityChanged(object sender, FileDownloader.DownloadStatusChangedEventArgs e)
        {
            this.downloadSupportsResume = e.ResumeSupported;
        }
        #endregion


        #region Private Methods
        /// <summary>
        /// Both paths are made absolute and the folder gets a trailing separator before a
        /// case-insensitive prefix test. Without the separator, "C:\dl" would also accept
        /// "C:\dl2\a.msi". An empty folder means the current directory.
        /// </summary>
        private static bool IsPathInsideFolder(string folder, string path)
        {
            string folderFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!folderFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                folderFull += Path.DirectorySeparatorChar;
            }

            string pathFull = Path.GetFullPath(path);
            return pathFull.StartsWith(folderFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Uses the same checks as after a download, so a missing file or one of the wrong size
        /// counts as not yet downloaded.
        /// </summary>
        private async Task<bool> FileIsAlreadyDownloadedAsync(FileDownloader.FileDownloadList.DownloadFile currentFile, string path)
        {
            return await this.VerifyDownloadedFileAsync(currentFile, path);
        }

        /// <summary>
        /// Verifies the downloaded file.
        /// </summary>
        /// <param name="currentFile">The current file.</param>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        private async Task<bool> VerifyDownloadedFileAsync(FileDownloader.FileDownloadList.DownloadFile currentFile, string path)
        {
            // Every failed check or exception gives false, and nothing is thrown to the caller.
            if (currentFile == null || string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            try
            {
                var fileInfo = new FileInfo(path);
                
                if (!fileInfo.Exists)
                {
                    return false;
                }

                // The size is compared first because it is cheap, and only a matching size leads
                // to hashing.
                if (fileInfo.Length != currentFile.FileSize)
                {
                    return false;
                }

                // Shows the file as complete while its hash is computed.
                FileDownloader_ProgressChanged(this, new FileDownloader.DownloadProgressChangedEventArgs(currentFile.FileSize, currentFile.FileSize, 0));

                // Hashing runs on the thread pool so the UI stays responsive. If cancellation was
                // already requested, the task never starts and the await throws into the catch,
                // which gives false. The hex strings are compared ignoring case.
                bool isMatchingShaHash = await Task.Run(() => {
                        string fileHash = CalculateSHA1FileHash(path);
                        if (!string.Equals(fileHash, currentFile.SHA1Hash, StringComparison.OrdinalIgnoreCase))
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    },
                    CancellationTokenSource.Token);

                return isMatchingShaHash;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FileListDownloadControl.VerifyDownloadedFile: " + ex.Message);
            }

            return false;
        }

        private string CreateFormatOverallProgressMessage()
        {
            // The finished text appears only on the last index once the finished-bytes total
            // equals the listed total, which happens after the last file's size is added.
            // Otherwise, at index 1 of 3 for example, the label reads "Downloading file 2/3".
            if (this.overallIndexOfCurrentFile == this.overallNumberOfFiles - 1 && this.overallBytesReceivedFromCompletedDownloads == this.overallTotalBytesToReceive)
            {
                return Text_DownloadFinished;
            }
            else
            {
                return string.Format(this.Text_DownloadingFile + " {0}/{1}", this.overallIndexOfCurrentFile + 1, this.overallNumberOfFiles);
            }
        }

        private string CreateFormatCurrentFileProgressMessage(FileDownloader.DownloadProgressChangedEventArgs e)
        {
            if (e == null)
            {
                return null;
            }

            string fileName = this.currentFile?.FileName;
            // Sizes are shown in MiB with one decimal; for example, 5242880 of 10485760 bytes
            // gives "5.0 MB / 10.0 MB".
            string fileSize = string.Format("{0} MB / {1} MB", (e.BytesReceived / 1024.0 / 1024.0).ToString("0.0"), (e.TotalBytesToReceive / 1024.0 / 1024.0).ToString("0.0"));
            
            string downloadSpeed;
            // The switch to MB/s happens just above 1024 KB/s, so, for example, 2048 B/s is shown
            // as "2.0 KB/s".
            if (e.CurrentSpeedInBytesPerSecond > 1024 * 1024)
            {
                downloadSpeed = string.Format("{0} MB/s", (e.CurrentSpeedInBytesPerSecond / 1024.0 / 1024.0).ToString("0.0"));
            }
            else
            {
                downloadSpeed = string.Format("{0} KB/s", (e.CurrentSpeedInBytesPerSecond / 1024.0).ToString("0.0"));
            }

            // Uses TimeSpan's default format, so 2 seconds prints as "00:00:02".
            string remainDownloadTime = string.Format("{0}", e.TimeLeft);

            // The \n puts the sizes, speed and remaining time on a second line under the file
            // name.
            return string.Format(this.Text_CurrentFile + ": {0}\n{1} @ {2} ~ {3}", fileName, fileSize, downloadSpeed, remainDownloadTime);
        }

        private int CalcOverallProgressPercentage(long bytesReceivedDuringCurrentDownload)
        {
            // An empty total, such as a list whose sizes are all 0, shows 0.
            if (this.overallTotalBytesToReceive == 0)
                return 0;

            // Adds the current file's bytes to the finished ones and rounds; for example, 300
            // finished plus 50 of the current file out of 1000 gives 35.
            double pctDouble = 100.0 * ((this.overallBytesReceivedFromCompletedDownloads + bytesReceivedDuringCurrentDownload) / (double)this.overallTotalBytesToReceive);

            if (pctDouble < 0)
                return 0;
            else if (pctDouble > 100)
                return 100;
            else
                return (int)Math.Round(pctDouble);
        }

        /// <summary>
        /// Returns the file's SHA-1 as 40 lowercase hex characters, or null when the file is
        /// missing or cannot be read.
        /// </summary>
        private string CalculateSHA1FileHash(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    string result = null;

                    using (SHA1 shaM = SHA1.Create())
                    {
                        using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                        {
                            fileStream.Position = 0;
                            byte[] hashValue = shaM.ComputeHash(fileStream);
                            StringBuilder sb = new StringBuilder(2 * hashValue.Length);

                            foreach (byte b in hashValue)
                            {
                                sb.AppendFormat("{0:x2}", b);
                            }

                            result = sb.ToString();
                            fileStream.Close();
                        }
                    }

                    return result;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FileListDownloadControl.CalculateSHA1FileHash: " + ex.Message);
            }

            return null;
        }
        #endregion


        #region Disposing 
        /// <summary>
        /// Also disposes the downloader and, with it, its HttpClient; the field is set to null so a
        /// second call skips it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (fileDownloader != null)
                {
                    fileDownloader.Dispose();
                    fileDownloader = null;
                }
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
