/*
 * Manages named upload jobs, keyed by an operation code that script passes in. createUploader
 * registers a code with its target address and a BackgroundUploader. uploadFile then maps a local
 * path, builds a transfer for that entry and reports progress and the final result through the
 * onStatus callback. closeUploader cancels any running transfer and drops the entry. All three
 * share one dictionary, so uploadFile acts only on codes that createUploader added and
 * closeUploader has not yet removed. Progress reports find their entry by comparing the reporting
 * UploadOperation with each stored Upload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using TelmeTia.Utilities;
using System.Runtime.Serialization.Json;
using Windows.Networking.BackgroundTransfer;
using Windows.Storage;

namespace TelmeTia.EUEx
{
    public class EUExUploaderMgr : EUExBase
    {
        /// <summary>
        /// One entry per operation code. It holds the code's address, its uploader, the current
        /// transfer and that transfer's cancellation source, and it lives from createUploader until
        /// closeUploader.
        /// </summary>
        private Dictionary<string, UploadInfo> dic = new Dictionary<string, UploadInfo>();
        private const string CreateCB = "uexUploaderMgr.cbCreateUploader";
        private const string StatusON = "uexUploaderMgr.onStatus";
        private const string ErrorCB = "uexWidgetOne.cbError";
        /// <summary>
        /// Expects at least an operation code and a target address; with fewer parameters it
        /// returns without any callback. The address is stored as given and is first parsed in
        /// uploadFile.
        /// </summary>
        public void createUploader(string inParameters)
        {
            string opCode;
            string targetAddress;
            string[] paras = base.GetParameters(inParameters);
            if (paras.Length >= 2)
            {
                opCode = paras[0];
                targetAddress = paras[1];
            }
            else
                return;
            try {
                // A code that is already registered is answered with the failed value, and the
                // existing entry, including any upload in progress, is left as it is.
                if (dic.ContainsKey(opCode))
                {
                    object[] result = { opCode, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                    ScriptCallback cb = new ScriptCallback(CreateCB, result, false);
                    DispatchEUExCallback(cb);
                    return;
                }
                else
                {
                    // Each code gets its own uploader, so the request header that uploadFile sets
                    // stays with this code's transfers.
                    BackgroundUploader uploader = new BackgroundUploader();
                    UploadInfo up = new UploadInfo();
                    up.OpCode = opCode;
                    up.TargetAddress = targetAddress;
                    up.Uploader = uploader;
                    dic.Add(opCode, up);
                    object[] result = { opCode, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Success };
                    ScriptCallback cb = new ScriptCallback(CreateCB, result, false);
                    DispatchEUExCallback(cb);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Runs as async void, so callers get no task; every outcome arrives as a callback. It
        /// needs code, path, field name and charset, and it returns silently for fewer parameters
        /// or an unregistered code.
        /// </summary>
        public async void uploadFile(string inParameters)
        {
            string[] paras = GetParameters(inParameters);
            string opCode;
            string srcPath;
            string fieldName;
            string charset;
            string callbackStyle;
            if (paras.Length >= 4)
            {
                opCode = paras[0];
                srcPath = paras[1];
                fieldName = paras[2];
                charset = paras[3];
                if (paras.Length >= 5)
                {
                    // The style value is read but not used further.
                    callbackStyle = paras[4]; // 忽略即可
                }
            }
            else
                return;

            try
            {
                if (!dic.ContainsKey(opCode))
                    return;

                // A missing file is reported on the general error callback with code 1200202, not
                // with an onStatus error.
                string filePath = Platform.FileSystem.GetActualPath(control, srcPath);
                bool fileExists = await Platform.FileSystem.isFileExistByPath(filePath);
                if (!fileExists)
                {
                    object[] error = { opCode, EUExErrCode.ERRCODE_1200202, EUExErrCode.ERRCODE_DESCRIPT_1200202 };
                    ScriptCallback errorCb = new ScriptCallback(ErrorCB, error, false);
                    DispatchEUExCallback(errorCb);
                    return;
                }

                // The target address is parsed only here, so a relative or malformed address
                // throws and ends in the catch with the error status.
                Uri serverUri = new Uri(dic[opCode].TargetAddress, UriKind.Absolute);


                StorageFile storageFile = await StorageFile.GetFileFromPathAsync(filePath);
                string fileName = Path.GetFileName(filePath);
                // The header name is fieldName, or "Filename" when fieldName is empty, and the
                // value is only the file's name. For example, a path ending in "\docs\a.jpg" sends
                // "a.jpg".
                if (String.IsNullOrEmpty(fieldName))
                {
                    dic[opCode].Uploader.SetRequestHeader("Filename", fileName);
                }
                else
                {
                    dic[opCode].Uploader.SetRequestHeader(fieldName, fileName);
                }

                // The operation is stored on the entry so UploadProgress can match it and the
                // completion step can read its response.
                dic[opCode].Upload = dic[opCode].Uploader.CreateUpload(serverUri, storageFile);

                
                // A fresh source per call replaces any earlier one on this entry; closeUploader
                // cancels whichever is stored at that moment.
                dic[opCode].CTS = new CancellationTokenSource();


                // Progress<T> calls UploadProgress for each report while the awaited task runs.
                Progress<UploadOperation> progressCallback = new Progress<UploadOperation>(UploadProgress);

                // Cancelling CTS from closeUploader throws here, so a close ends with the error
                // status, not the completion status.
                await dic[opCode].Upload.StartAsync().AsTask(dic[opCode].CTS.Token, progressCallback);


                // A success status (2xx) sends the completion status, any other the error status.
                ResponseInformation response = dic[opCode].Upload.GetResponseInformation();
                // For example, 201 reports completion, while 304 or 404 reports the error status
                // with percent 0.
                if (response.StatusCode >= 200 && response.StatusCode < 300)
                {
                    // The completion payload reports TotalBytesToSend, the file size, as the
                    // progress reports do. Percent is fixed at 100 and the final flag is the
                    // finish status.
                    object[] result = { opCode, dic[opCode].Upload.Progress.TotalBytesToSend, 100, dic[opCode].TargetAddress, EUExConstants.Constant_FinishUpload };
                    ScriptCallback obj = new ScriptCallback(StatusON, result, false);
                    DispatchEUExCallback(obj);
                }
                else
                {
                    object[] result = { opCode, dic[opCode].Upload.Progress.TotalBytesToSend, 0, dic[opCode].TargetAddress, EUExConstants.Constant_UploadError };
                    ScriptCallback obj = new ScriptCallback(StatusON, result, false);
                    DispatchEUExCallback(obj);
                }
            }
            catch (Exception ex)
            {
                // A bad address, a network or file error, an error status or a close ends the
                // upload with the error status; after a close the address is no longer known.
                object[] result = { opCode, 0, 0, dic.ContainsKey(opCode) ? dic[opCode].TargetAddress : "", EUExConstants.Constant_UploadError };
                ScriptCallback obj = new ScriptCallback(StatusON, result, false);
                DispatchEUExCallback(obj);
            }
        }

        /// <summary>
        /// Converts one report to a percentage and sends it for every entry whose stored Upload
        /// equals the reporting operation. A total of zero reports 100.
        /// </summary>
        private void UploadProgress(UploadOperation upload)
        {
            BackgroundUploadProgress progress = upload.Progress;

            double percentToComplete = 100;
            if (progress.TotalBytesToSend > 0)
            {
                // The byte counts are integers, so the division truncates: 1023 of 2048 bytes
                // gives 102300 / 2048 = 49, not 50.
                percentToComplete = (progress.BytesSent * 100 / progress.TotalBytesToSend);
            }
            ScriptCallback callback;
            foreach (KeyValuePair<string, UploadInfo> kv in dic)
            {
                // Entries that have never started an upload have a null Upload and are skipped.
                if (kv.Value.Upload != null && kv.Value.Upload.Equals(upload))
                {
                    // The last value marks an in-progress report, as opposed to the finish status
                    // on completion.
                    callback = new ScriptCallback(StatusON, new object[]{kv.Value.OpCode, progress.TotalBytesToSend, percentToComplete, kv.Value.TargetAddress, EUExConstants.Constant_Uploading}, false);
                    DispatchEUExCallback(callback);
                }
            }
        }

        /// <summary>
        /// Needs one parameter; an unknown code is ignored. The source is cancelled before disposal
        /// so a running StartAsync stops, and the entry is removed whether or not an upload was
        /// started.
        /// </summary>
        public void closeUploader(string inParameters)
        {
            string opCode;
            string[] paras = GetParameters(inParameters);
            if (paras.Length >= 1)
            {
                opCode = paras[0];
            }
            else
                return;
            try
            {
                if (dic.ContainsKey(opCode))
                {
                    // CTS is null until uploadFile has reached its transfer step for this code.
                    if (dic[opCode].CTS != null)
                    {
                        dic[opCode].CTS.Cancel();
                        dic[opCode].CTS.Dispose();
                    }
                    dic.Remove(opCode);
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Per-code state shared by all methods through the dictionary.
        /// </summary>
        class UploadInfo
        {
            public string OpCode
            {
                get;
                set;
            }

            public string TargetAddress
            {
                get;
                set;
            }

            public BackgroundUploader Uploader
            {
                get;
                set;
            }

            public UploadOperation Upload
            {
                get;
                set;
            }

            public CancellationTokenSource CTS
            {
                get;
                set;
            }

        }
    }



}
