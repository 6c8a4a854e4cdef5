/*
 * Gives script code three image operations and reports every outcome by dispatching a
 * ScriptCallback to a named script function. open shows a viewer for a comma-separated image list,
 * and pick lets the user choose one picture file and returns its path. save first validates the
 * input as a URI. It then tries to copy a matching local file into the Documents library, and only
 * for an absolute http or https address does it download into the Pictures library instead.
 */
using System;
using System.Linq;
using TelmeTia.Utilities.Dialog;
using Windows.Storage;
using Windows.Storage.Pickers;
using TelmeTia.Platform;
using TelmeTia.Utilities;


namespace TelmeTia.EUEx {
    public class EUExImageBrowser : EUExBase {
        private const String PickCB = "uexImageBrowser.cbPick";
        private const String SaveCB = "uexImageBrowser.cbSave";
        private const String ErrorCB = "uexWidgetOne.onError";

        /// <summary>
        /// Expects exactly three parameters (image list, start index, show flag); any other count
        /// returns without a callback. Splitting on commas turns "a.png,b.png" into two entries and
        /// an empty list string into one empty entry.
        /// </summary>
        public void open(String inParameters) {
            String[] parameters = GetParameters(inParameters);
            if (parameters.Length != 3) {
                return;
            }
            String[] inputImgList = parameters[0].Split(',');
            String inputStartIndex = parameters[1];
            String inputShowFlag = parameters[2];

            int startIndex = 0;
            // The start index is parsed only when the flag is "1". For any other flag startIndex
            // stays 0, so "a.png", "x", "0" opens at 0, while the same input with flag "1" sends
            // error 1100201 instead.
            if (inputShowFlag == "1" && !Int32.TryParse(inputStartIndex, out startIndex)) {
                Object[] paramErrorOfFlag = { "", EUExErrCode.ERRCODE_1100201, EUExErrCode.ERRCODE_DESCRIPT_1100201 };
                ScriptCallback callback = new ScriptCallback(ErrorCB, paramErrorOfFlag, false);
                DispatchEUExCallback(callback);
                return;
            }

            ImageBrowser imageBrowser = new ImageBrowser(control, inputImgList, startIndex, inputShowFlag);
            imageBrowser.Show();
        }

        /// <summary>
        /// The parameter string is ignored. A cancelled picker returns null, and then no callback
        /// is sent at all, neither success nor error.
        /// </summary>
        public async void pick(String inParameters) {
            FileOpenPicker openPicker = new FileOpenPicker();
            openPicker.ViewMode = PickerViewMode.Thumbnail;
            openPicker.SuggestedStartLocation = PickerLocationId.PicturesLibrary;
            openPicker.FileTypeFilter.Add(".jpg");
            openPicker.FileTypeFilter.Add(".jpeg");
            openPicker.FileTypeFilter.Add(".png");
            openPicker.FileTypeFilter.Add(".bmp");

            StorageFile imgFile = await openPicker.PickSingleFileAsync();

            if (imgFile != null) {
                // The callback carries the full path of the chosen file as text.
                Object[] param = { "", EUExConstants.Constant_CallbackDataType_Text, imgFile.Path };
                ScriptCallback callback = new ScriptCallback(PickCB, param, false);
                DispatchEUExCallback(callback);
            }
        }

        public async void save(String inParameters) {
            Uri inputUri;
            // With RelativeOrAbsolute most strings parse as a relative URI, so this error path is
            // reached only for input that fits neither form.
            if (!Uri.TryCreate(inParameters, UriKind.RelativeOrAbsolute, out inputUri)) {
                Object[] param = { "", EUExErrCode.ERRCODE_1100301, EUExErrCode.ERRCODE_DESCRIPT_1100301 };
                ScriptCallback callback = new ScriptCallback(ErrorCB, param, false);
                DispatchEUExCallback(callback);
                return;
            }

            // A path that resolves to an existing local file is copied; only an http(s) address that
            // is no local file falls through to treating the input as a download address.
            String uriLocalPath = FileSystem.GetActualPath(control, inParameters);

            try {
                // GetFileFromPathAsync throws when the resolved path names no existing file, so
                // the catch below is the normal route for remote addresses.
                StorageFile localFile = await StorageFile.GetFileFromPathAsync(uriLocalPath);
                if (localFile != null) {
                    // The copy keeps the original file name and overwrites any file of that name
                    // already in the Documents library.
                    await localFile.CopyAsync(KnownFolders.DocumentsLibrary, localFile.Name, NameCollisionOption.ReplaceExisting);
                    Object[] param = { "", EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Success };
                    ScriptCallback callback = new ScriptCallback(SaveCB, param, false);
                    DispatchEUExCallback(callback);
                    return;
                }
            } catch {
                // StartsWith("http") admits both http and https. Every other scheme, and any
                // relative input, ends here with the failure value.
                if (!(inputUri.IsAbsoluteUri && inputUri.Scheme.StartsWith("http"))) {
                    Object[] param = { "", EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                    ScriptCallback callback = new ScriptCallback(SaveCB, param, false);
                    DispatchEUExCallback(callback);
                    return;
                }
            }

            StorageFile fileTmp = null;
            try {
                String fileName = inputUri.Segments.LastOrDefault();
                fileTmp = await KnownFolders.PicturesLibrary.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
            } catch {
                Object[] param = { "", EUExErrCode.ERRCODE_1100309, EUExErrCode.ERRCODE_DESCRIPT_1100309 };
                ScriptCallback tmpFileErrCallback = new ScriptCallback(ErrorCB, param, false);
                DispatchEUExCallback(tmpFileErrCallback);
                return;
            }

            try {
                Windows.Networking.BackgroundTransfer.BackgroundDownloader downloader = new Windows.Networking.BackgroundTransfer.BackgroundDownloader();
                Windows.Networking.BackgroundTransfer.DownloadOperation _loadingTask = downloader.CreateDownload(inputUri, fileTmp);
                // Success is reported only after the transfer completes. Any exception from
                // creating or running the download produces the failure value on the save
                // callback.
                await _loadingTask.StartAsync();

                Object[] param = { "", EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Success };
                ScriptCallback callback = new ScriptCallback(SaveCB, param, false);
                DispatchEUExCallback(callback);
            } catch {
                Object[] param = { "", EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                ScriptCallback callback = new ScriptCallback(SaveCB, param, false);
                DispatchEUExCallback(callback);
            }
        }

        public void cleanCache(String inParameters) {
        }
    }
}
