/*
 * Copies script-supplied text to the system clipboard and reads clipboard text back to script
 * through the uexClipboard.cbGetContent callback.
 */
using System;
using Windows.ApplicationModel.DataTransfer;

namespace TelmeTia.EUEx
{
    public class EUExClipboard : EUExBase
    {
        private const string GetContentCB = "uexClipboard.cbGetContent";

        public void copy(string inParameters)
        {
            // Null or empty input leaves the current clipboard content unchanged.
            if (string.IsNullOrEmpty(inParameters))
                return;
            DataPackage package = new DataPackage();
            package.SetText(inParameters);
            Clipboard.SetContent(package);
            // Flush releases the package from this app so the copied text stays available after
            // the app exits.
            Clipboard.Flush();
        }

        public async void getContent(string inParameters)
        {
            DataPackageView view = Clipboard.GetContent();
            // Sends the clipboard text with the Text data type; an empty or non-text clipboard gives "".
            string content = view.Contains(StandardDataFormats.Text) ? await view.GetTextAsync() : string.Empty;
            object[] args = new object[] { 0, EUExConstants.Constant_CallbackDataType_Text, content };
            ScriptCallback sc = new ScriptCallback(GetContentCB, args, false);
            DispatchEUExCallback(sc);
        }
    }
}
