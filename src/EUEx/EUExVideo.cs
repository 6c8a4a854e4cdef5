/*
 * Exposes two video actions to script. open hands an existing local file to the system's default
 * handler, and record captures MP4 video through the camera dialog and returns the saved file's
 * path. Both run as async void and swallow exceptions, so a failure produces no callback.
 */
using System;
using System.Runtime.Serialization.Json;
using Windows.Media.Capture;
using Windows.Storage;
using TelmeTia.Utilities;

namespace TelmeTia.EUEx
{
    public class EUExVideo : EUExBase
    {
        private const string RecordCB = "uexVideo.cbRecord";

        public async void open(string inParameters)
        {
            string[] paras = base.GetParameters(inParameters);
            string srcPath;
            if (paras.Length >= 1)
                srcPath = paras[0];
            else
                return;
            try
            {
                if (!srcPath.StartsWith("http://"))
                {
                    var path = Platform.FileSystem.GetActualPath(control, srcPath);
                    var fileExists = await Platform.FileSystem.isFileExistByPath(path);
                    if (fileExists)
                    {
                        StorageFile storageFile = await StorageFile.GetFileFromPathAsync(path);
                        await Windows.System.Launcher.LaunchFileAsync(storageFile);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }


        public async void record(string inParameters)
        {
            try
            {
                CameraCaptureUI dialog = new CameraCaptureUI();
                dialog.VideoSettings.Format = CameraCaptureUIVideoFormat.Mp4;
                StorageFile file = await dialog.CaptureFileAsync(CameraCaptureUIMode.Video);
                // A cancelled capture yields a null file and therefore no callback.
                if (file != null)
                {
                    object[] result = { string.Empty, EUExConstants.Constant_CallbackDataType_Text, file.Path };
                    ScriptCallback obj = new ScriptCallback(RecordCB, result, false);
                    DispatchEUExCallback(obj);
                }
            }
            catch(Exception ex)
            {
            }
        }
    }
}
