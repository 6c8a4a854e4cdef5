/*
 * Manages named background downloads for script code. createDownloader registers a
 * BackgroundDownloader under an operation code, download starts a transfer for that code into a
 * local file, and closeDownloader stops the transfer and forgets the code. All three share the dic
 * table, so download works only for a code that createDownloader has registered first. Results go
 * back to the script as callbacks. Creation sends a success or failure code. The onStatus
 * callbacks carry the code, total bytes, percent and a status constant, and come from
 * DownloadProgress while bytes arrive and from download when the transfer ends or fails.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net.Http;
using TelmeTia.Platform;

using Windows.Networking.BackgroundTransfer;
using Windows.Storage;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Storage.Streams;

//namespace name == plugin namespace
namespace TelmeTia.EUEx
{
    public class EUExDownloaderMgr : EUExBase
    {
        /// <summary>
        /// Script-side callback names; each dispatched callback carries the operation code as its
        /// first value.
        /// </summary>
        const string CreateCB = "uexDownloaderMgr.cbCreateDownloader";
        const string StatusON = "uexDownloaderMgr.onStatus";
        const string GetInfoCB = "uexDownloaderMgr.cbGetInfo";

        /// <summary>
        /// One entry per operation code; Download and CTS stay null until download runs for that
        /// code, and a later download call on the same code replaces both.
        /// </summary>
        class DownloadInfo
        {
            public string OpCode { get; set; }
            public BackgroundDownloader Downloader { get; set; }
            public DownloadOperation Download { get; set; }
            public CancellationTokenSource CTS { get; set; }
        }
        
        /// <summary>
        /// Keyed by operation code and shared by every method here; DownloadProgress scans it to
        /// map a progress report back to its code.
        /// </summary>
        Dictionary<string, DownloadInfo> dic = new Dictionary<string, DownloadInfo>();

        public EUExDownloaderMgr()
        {
        }

        public void createDownloader(string inParameters)
        {
            string[] ArrStr = GetParameters(inParameters);

            string strOpCode = null;

            // Without an operation code the call returns without any callback.
            if (ArrStr.Length >= 1)
                strOpCode = ArrStr[0];
            else
                return;

          

            try
            {
               
                // A code that is already registered is reported as failed, and its existing entry,
                // including any running download, is left untouched.
                if (dic.ContainsKey(strOpCode))
                {
                    object[] objCB = new object[] { strOpCode, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                    ScriptCallback callback = new ScriptCallback(CreateCB, objCB, false);
                    DispatchEUExCallback(callback);
                    return;
                }

                BackgroundDownloader downloader = new BackgroundDownloader();
                DownloadInfo info = new DownloadInfo
                {
                    OpCode = strOpCode,
                    Downloader = downloader
                };
                dic.Add(strOpCode, info);

                object[] obj = new object[] { strOpCode, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Success };
                ScriptCallback callbackDownload = new ScriptCallback(CreateCB, obj, false);
                DispatchEUExCallback(callbackDownload);

            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Starts the transfer for a registered code and awaits it to the end; being async void, it
        /// gives callers no task, and outcomes reach the script only through onStatus callbacks.
        /// </summary>
        public async void download(string inParameters)
        {
            string[] ArrStr = GetParameters(inParameters);

            string strOpCode = null;
            string strURL = null;
            string strLocalPath = null;
            string jsCallback = null;

            // All four values are required; fewer, like an unregistered code at the check below,
            // ends the call with no callback at all.
            if (ArrStr.Length >= 4)
            {
                strOpCode = ArrStr[0];
                strURL = ArrStr[1];
                strLocalPath = ArrStr[2];
                jsCallback = ArrStr[3];
            }
            else
                return;

            try
            {
                if (dic.ContainsKey(strOpCode))
                {
                    // The script path is mapped to a real path, and a missing parent folder is
                    // created before the file, because GetFolderFromPathAsync and CreateFileAsync
                    // need an existing folder.
                    string localPath = FileSystem.GetActualPath(control, strLocalPath);
                    string dir = System.IO.Path.GetDirectoryName(localPath);
                    bool dirExists = await FileSystem.isFolderExistByPath(dir);
                    if (!dirExists)
                    {
                        await FileSystem.CreateDir(dir);
                    }

                    StorageFolder folder = await StorageFolder.GetFolderFromPathAsync(dir);
                    StorageFile file = await folder.CreateFileAsync(System.IO.Path.GetFileName(localPath), CreationCollisionOption.ReplaceExisting); //if file is exist, delete
                    // A relative URL makes this constructor throw, and the catch turns that into
                    // the error status.
                    Uri source = new Uri(strURL, UriKind.Absolute);


                    dic[strOpCode].Download = dic[strOpCode].Downloader.CreateDownload(source, file);
                    // Kept in a local so the response is read from this operation even if a later
                    // call replaces the entry's Download.
                    DownloadOperation download = dic[strOpCode].Download;
                    dic[strOpCode].CTS = new CancellationTokenSource();
                    // Progress<T> posts each report through the context captured at its
                    // construction, so DownloadProgress runs there rather than on the transfer's
                    // thread.
                    var progress = new Progress<DownloadOperation>(DownloadProgress);

                    // closeDownloader cancels this token, so closing an active download ends this
                    // await with an exception and the script receives the error status.
                    await dic[strOpCode].Download.StartAsync().AsTask(dic[strOpCode].CTS.Token, progress);

                    // Get information about the response.
                    ResponseInformation response = download.GetResponseInformation();
                    // Only status 200 sends the finish callback, with percent fixed at 100;
                    // another status that completes without an exception sends nothing.
                    if (response.StatusCode == 200)
                    {
                        //callbackDownload
                        object[] obj = new object[] { strOpCode, dic[strOpCode].Download.Progress.TotalBytesToReceive, 100, EUExConstants.Constant_FinishDownload };
                        ScriptCallback callbackDownload = new ScriptCallback(StatusON, obj, false);
                        DispatchEUExCallback(callbackDownload);
                    }
                }
            }
            catch (Exception ex)
            {
                // A bad address, an unreachable host, an error status, a file error or a cancel
                // ends the download with the error status.
                object[] obj = new object[] { strOpCode, 0, 0, EUExConstants.Constant_DownloadError };
                ScriptCallback callbackDownload = new ScriptCallback(StatusON, obj, false);
                DispatchEUExCallback(callbackDownload);
            }
        }

        private void DownloadProgress(DownloadOperation download)
        {

            double percent = 100;

            // TotalBytesToReceive is 0 while the size is unknown, so percent stays at 100. Both
            // counts are ulong, so the division truncates before the result becomes a double:
            // 1,999 of 4,000 bytes gives 199,900 / 4,000 = 49, not 49.975.
            if (download.Progress.TotalBytesToReceive > 0)
                percent = download.Progress.BytesReceived * 100 / download.Progress.TotalBytesToReceive;


            // The report carries only the operation, so its entry is found by comparing it with
            // each stored Download.
            foreach (KeyValuePair<string, DownloadInfo> kvp in dic)
            {
                if (kvp.Value.Download != null && kvp.Value.Download.Equals(download))
                {
                    //callbackDownload
                    object[] obj = new object[] { kvp.Value.OpCode, download.Progress.TotalBytesToReceive, percent, EUExConstants.Constant_Downloading };
                    ScriptCallback callbackDownload = new ScriptCallback(StatusON, obj, false);
                    DispatchEUExCallback(callbackDownload);
                }
            }
        }


        public void closeDownloader(string inParameters)
        {
            string[] ArrStr = GetParameters(inParameters);

            string strOpCode = null;

            if (ArrStr.Length >= 1)
                strOpCode = ArrStr[0];
            else
                return;
            try
            {
                // Unknown codes are ignored. The transfer is paused, its token is cancelled so
                // that the await in download ends, and the entry is removed so that
                // createDownloader can register the code again.
                if (dic.ContainsKey(strOpCode))
                {
                    if (dic[strOpCode].Download != null)
                        dic[strOpCode].Download.Pause();
                    if (dic[strOpCode].CTS != null)
                    {
                        dic[strOpCode].CTS.Cancel();
                        dic[strOpCode].CTS.Dispose();
                    }
                    dic.Remove(strOpCode);
                }
            }
            catch (Exception)
            {
                
            }
        }

        public void getInfo(string inParameters)
        {
            string[] ArrStr = GetParameters(inParameters);
            if (ArrStr.Length >= 1)
            {
                string strOpCode = ArrStr[0];
            }
            else
                return;


        }

        public void clearTask(string inParameters)
        {
            string[] ArrStr = GetParameters(inParameters);
            if (ArrStr.Length >= 2)
            {
                string strOpCode = ArrStr[0];
                string strType = ArrStr[1];

            }
            else
                return;

        }
    }

}
