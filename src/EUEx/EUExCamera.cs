/*
 * Opens the system camera UI to take one JPEG photo and reports the result to script through
 * DispatchEUExCallback: an error callback with code 1030108 when nothing is captured, an error
 * callback with code 1030105 when the file has no path, and otherwise uexCamera.cbOpen with the
 * Text data type and the file path.
 */
using System;
using System.IO;
using Windows.Media.Capture;
using Windows.Storage;
using Windows.UI.Xaml;

namespace TelmeTia.EUEx
{
    public class EUExCamera : EUExBase
    {
        private const string OpenCB = "uexCamera.cbOpen";
        private const string ErrorCB = "uexWidgetOne.cbError";

        public async void open(string inParameters)
        {
            CameraCaptureUI captureUI = new CameraCaptureUI();
            captureUI.PhotoSettings.Format = CameraCaptureUIPhotoFormat.Jpeg;
            // CaptureFileAsync returns null when the user closes the capture UI without taking a
            // photo, which is the first case checked below.
            StorageFile photoFile = await captureUI.CaptureFileAsync(CameraCaptureUIMode.Photo);

            if (photoFile == null)
            {
                object[] args = new object[] { 0, EUExErrCode.ERRCODE_1030108, EUExErrCode.ERRCODE_DESCRIPT_1030108 };
                ScriptCallback sc = new ScriptCallback(ErrorCB, args, false);
                DispatchEUExCallback(sc);
                return;
            }

            if (string.IsNullOrEmpty(photoFile.Path))
            {
                object[] args = new object[] { 0, EUExErrCode.ERRCODE_1030105, EUExErrCode.ERRCODE_DESCRIPT_1030105 };
                ScriptCallback sc = new ScriptCallback(ErrorCB, args, false);
                DispatchEUExCallback(sc);
            }
            else
            {
                object[] args = new object[] { 0, EUExConstants.Constant_CallbackDataType_Text,
                photoFile.Path };
                ScriptCallback sc = new ScriptCallback(OpenCB, args, false);
                DispatchEUExCallback(sc);
            }
        }
    }
}
