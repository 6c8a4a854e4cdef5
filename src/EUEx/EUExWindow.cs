/*
 * Turns calls from page script into native window actions. Most public methods take one raw
 * parameter string, split it with GetParameters, and return silently when there are too few parts.
 * They parse numbers with fixed fallbacks and then forward to control, control.window, a window
 * looked up in the current widget's history, or a system dialog or toast. The alert, confirm,
 * prompt and actionSheet methods set control.window.IsInModelDialog before showing a ModelDialog.
 * That dialog later calls mdDialogCB, which clears the flag and may answer the page through
 * DispatchEUExCallback. Sizes and positions given in page units are multiplied by
 * PhoneInfo.GetScaleForWebBrowser before they are forwarded.
 */
using System;
using System.Linq;
using System.Text;

using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

using Windows.Data.Xml.Dom;
using Windows.Foundation;
using Windows.UI.Notifications;
using Windows.UI.Popups;


using TelmeTia.Engineer;
using TelmeTia.Platform;
using TelmeTia.Utilities;
using TelmeTia.Utilities.Dialog;

namespace TelmeTia.EUEx
{
    /// <summary>
    /// Script-facing window plugin. It inherits control, GetParameters and DispatchEUExCallback
    /// from EUExBase, and every method here relies on them.
    /// </summary>
    public class EUExWindow : EUExBase
    {
        /// <summary>
        /// Captured once when the plugin is constructed. open, evaluateScript and getState read
        /// currentWidget on each call, and adUrl reads MainWidget, so changes inside the manager
        /// are seen, but a later reassignment of WidgetOne.widgetsMgr itself is not.
        /// </summary>
        private EWidgetsMgr widgetMgr = WidgetOne.widgetsMgr;

        /// <summary>
        /// Public, but nothing in the engine reads or writes it.
        /// </summary>
        public bool didShowKeyboard = false;

        /// <summary>
        /// Opens a window, or reopens one with the same name. Expects at least seven parts: name,
        /// data type, data, animation id, width, height and flag, plus an optional animation
        /// duration.
        /// </summary>
        public void open(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string wndName;
            string dataType;
            string data;
            string aniID;
            string width;
            string height;
            string flag;
            string aniDuration;
            // Fewer than seven parts makes the call a no-op. A missing eighth part becomes "",
            // which fails to parse below and so gives a duration of 0.
            if (pArray.Length >= 7)
            {
                wndName = pArray[0];
                dataType = pArray[1];
                data = pArray[2];
                aniID = pArray[3];
                width = pArray[4];
                height = pArray[5];
                flag = pArray[6];
                if (pArray.Length > 7)
                {
                    aniDuration = pArray[7];
                }
                else
                {
                    aniDuration = "";
                }
            }
            else
            {
                return;
            }

            EWindowOpenParams eWindowOpenParams = new EWindowOpenParams();
            // A blank name is stored as "". The exact, case-sensitive name "root" makes the call
            // return before anything is opened.
            if (string.IsNullOrWhiteSpace(wndName))
            {
                eWindowOpenParams.wndName = "";
            }
            else
            {
                if (wndName.Equals("root"))
                {
                    return;
                }
                eWindowOpenParams.wndName = wndName;
            }
            // Each failed parse falls back: dataType, aniID, flag and aniDuration become 0, and
            // width and height become the screen size truncated to int. Unlike openPopover, a
            // parsed width is neither scaled nor replaced when it is 0.
            if (!int.TryParse(dataType, out eWindowOpenParams.dataType))
            {
                eWindowOpenParams.dataType = 0;
            }
            eWindowOpenParams.data = data;
            if (!int.TryParse(aniID, out eWindowOpenParams.aniID))
            {
                eWindowOpenParams.aniID = 0;
            }
            if (!int.TryParse(width, out eWindowOpenParams.width))
            {
                eWindowOpenParams.width = (int)(PhoneInfo.GetPhoneScreenWidth());
            }
            if (!int.TryParse(height, out eWindowOpenParams.height))
            {
                eWindowOpenParams.height = (int)(PhoneInfo.GetPhoneScreenHeight());
            }
            if (!int.TryParse(flag, out eWindowOpenParams.flag))
            {
                eWindowOpenParams.flag = 0;
            }
            if (!int.TryParse(aniDuration, out eWindowOpenParams.aniDuration))
            {
                eWindowOpenParams.aniDuration = 0;
            }

            // Nothing is opened or updated when the flag has the DisableCrossdomain bit set; the
            // method simply ends.
            if ((eWindowOpenParams.flag & EUExConstants.Constant_UexWindowFlag_DisableCrossdomain) != EUExConstants.Constant_UexWindowFlag_DisableCrossdomain)
            {
                // An existing window with this name in the current widget's history is reused.
                // Otherwise a new window is built from the current widget, the parsed params and
                // this plugin's control.
                EWindow eWindow = widgetMgr.currentWidget.windowsHistory.GetWindowByName(eWindowOpenParams.wndName);
                if (eWindow == null)
                {
                    eWindow = new EWindow(widgetMgr.currentWidget, eWindowOpenParams, control);
                }
                else
                {
                    //窗口存在则更新
                    bool isNowHidden = ((eWindow.openParams.flag & EUExConstants.Constant_UexWindowFlag_Hidden) == EUExConstants.Constant_UexWindowFlag_Hidden);
                    // The call returns only when both the existing window's flags and the new
                    // flags carry the Hidden bit. In every other combination the old params are
                    // replaced and open runs again.
                    bool isSetHidden = ((eWindowOpenParams.flag & EUExConstants.Constant_UexWindowFlag_Hidden) == EUExConstants.Constant_UexWindowFlag_Hidden);
                    if (isNowHidden && isSetHidden)
                    {
                        //控制显示隐藏
                        return;
                    }
                    // The window reopens with the new data, animation and flags.
                    eWindow.openParams = eWindowOpenParams;
                }
                //打开窗口
                eWindow.open();
            }
        }

        /// <summary>
        /// Opens a top or bottom companion view of the calling window. It takes six parts: type,
        /// source type, url, data, width and height.
        /// </summary>
        public void openSlibing(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string sType;
            string srcType;
            string url;
            string data;
            string width;
            string height;
            if (pArray.Length >= 6)
            {
                sType = pArray[0];
                srcType = pArray[1];
                url = pArray[2];
                data = pArray[3];
                width = pArray[4];
                height = pArray[5];
            }
            else
            {
                return;
            }

            ESlibingOpenParams eSlibingOpenParams = new ESlibingOpenParams();

            // A width that fails to parse, or parses as 0, becomes the full screen width. Any
            // other width is scaled and truncated. Example: "320" with a scale of 1.5 gives 480,
            // while "0" or "x" gives the screen width.
            if (!int.TryParse(width, out eSlibingOpenParams.width))
            {
                eSlibingOpenParams.width = (int)(PhoneInfo.GetPhoneScreenWidth());
            }
            else if (eSlibingOpenParams.width == 0)
            {
                eSlibingOpenParams.width = (int)(PhoneInfo.GetPhoneScreenWidth());
            }
            else
            {
                eSlibingOpenParams.width = (int)(eSlibingOpenParams.width * PhoneInfo.GetScaleForWebBrowser());
            }

            // Height follows the same three cases as width, using the screen height as the
            // fallback.
            if (!int.TryParse(height, out eSlibingOpenParams.height))
            {
                eSlibingOpenParams.height = (int)(PhoneInfo.GetPhoneScreenHeight());
            }
            else if (eSlibingOpenParams.height == 0)
            {
                eSlibingOpenParams.height = (int)(PhoneInfo.GetPhoneScreenHeight());
            }
            else
            {
                eSlibingOpenParams.height = (int)(eSlibingOpenParams.height * PhoneInfo.GetScaleForWebBrowser());
            }

            // int.TryParse writes 0 on failure, so the -1 start value never survives. An
            // unparsable type becomes 0 and opens a view only if 0 equals the Top or Bottom
            // constant.
            int iSType = -1;
            // Inside the branch, TryParse on srcType overwrites this value, with 0 when srcType is
            // not a number.
            eSlibingOpenParams.dataType = EUExConstants.Constant_UexWindowSourceType_Url;
            int.TryParse(sType, out iSType);
            // Any type other than Top or Bottom returns without opening anything.
            if (iSType == EUExConstants.Constant_UexWindowType_Top || iSType == EUExConstants.Constant_UexWindowType_Bottom)
            {
                int.TryParse(srcType, out eSlibingOpenParams.dataType);
                // Name, position, flag and font size are zeroed, so the view is placed only by its
                // type and its size.
                eSlibingOpenParams.name = string.Empty;
                eSlibingOpenParams.url = url;
                eSlibingOpenParams.data = data;
                eSlibingOpenParams.flag = 0;
                eSlibingOpenParams.x = 0;
                eSlibingOpenParams.y = 0;
                eSlibingOpenParams.fontSize = 0;
                control.window.openSlibing(control, iSType, eSlibingOpenParams);
            }
        }

        /// <summary>
        /// Shows the companion view of the given type. An unparsable type becomes 0 through
        /// TryParse, and any integer is forwarded without a range check.
        /// </summary>
        public void showSlibing(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string sType;

            if(pArray.Length >= 1)
            {
                sType = pArray[0];
            }
            else
            {
                return;
            }

            int iSType = -1;
            int.TryParse(sType, out iSType);
            control.window.showSlibing(iSType);
        }

        /// <summary>
        /// Closes the calling window. A null parameter array is treated as two empty parts, which
        /// parse to window type 0 and animation 0. An empty array returns without closing.
        /// </summary>
        public void close(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string winType;
            string animId;

            if (pArray == null)
            {
                winType = "";
                animId = "";
            }
            else if (pArray.Length >= 1)
            {
                winType = pArray[0];
                if (pArray.Length >= 2)
                {
                    animId = pArray[1];
                }
                else
                {
                    animId = "";
                }
            }
            else
            {
                return;
            }

            int iWinType;
            // Missing or non-numeric values fall back to 0, so "close()" and "close(0,0)" behave
            // the same.
            if (!int.TryParse(winType, out iWinType))
            {
                iWinType = 0;
            }
            int iAnimId;
            if(!int.TryParse(animId, out iAnimId))
            {
                iAnimId = 0;
            }
            control.window.close(control, iWinType, iAnimId);
        }

        /// <summary>
        /// Closes the companion view of the given type. As with showSlibing, an unparsable type
        /// reaches the window as 0.
        /// </summary>
        public void closeSlibing(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string winType;

            if (pArray.Length >= 1)
            {
                winType = pArray[0];
            }
            else
            {
                return;
            }

            int iWinType = -1;
            int.TryParse(winType, out iWinType);
            control.window.closeSlibing(iWinType);
        }

        /// <summary>
        /// Runs a script in a named window. It takes three parts: window name, animation id and
        /// script text.
        /// </summary>
        public void evaluateScript(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string wndName;
            string animId;
            string script;

            if (pArray.Length >= 3)
            {
                wndName = pArray[0];
                animId = pArray[1];
                script = pArray[2];
            }
            else
            {
                return;
            }

            int iAnimId = 0;
            int.TryParse(animId, out iAnimId);
            // The script is passed on as a one-element array.
            string[] scriptArray = new string[] {
                script
            };
            // An empty name, or the calling window's own name, runs the script here without a
            // history lookup. A whitespace-only name is not empty, so it goes to the lookup.
            if (string.IsNullOrEmpty(wndName) || wndName.Equals(control.window.openParams.wndName))
            {
                control.window.execScript(iAnimId, scriptArray);
            }
            else
            {
                // A name not found in the current widget's history drops the script silently.
                EWindow eWindow = widgetMgr.currentWidget.windowsHistory.GetWindowByName(wndName);
                if (eWindow != null)
                {
                    eWindow.execScript(iAnimId, scriptArray);
                }
            }
        }

        /// <summary>
        /// Loads a packaged file, passes its contents through EUExEncrypt.fileDecode, and shows the
        /// result as the calling browser's page.
        /// </summary>
        public async void loadObfuscationData(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string inPath;

            if (pArray.Length >= 1)
            {
                inPath = pArray[0];
            }
            else
            {
                return;
            }
            // A path that GetActualPath cannot resolve returns null and ends the call before any
            // file is read.
            string actualPath = FileSystem.GetActualPath(control, inPath);
            if (actualPath == null)
            {
                return;
            }
            // Because the method is async void, the caller cannot await it. Any exception thrown
            // after this await is not returned to the caller.
            string htmlCon = await EUExEncrypt.fileDecode(actualPath);
            string htmlData = FileSystem.GetHtmlForBrowserNavigate(htmlCon);
            // NavigateToString replaces whatever page the browser currently shows.
            control.Browser.NavigateToString(htmlData);
        }

        /// <summary>
        /// Ignores its parameter and asks the page to run its own history back step, by dispatching
        /// a callback that names window.history.back with no arguments.
        /// </summary>
        public void back(string inParameters)
        {
            ScriptCallback scb = new ScriptCallback(UexHistoryBack, null);
            DispatchEUExCallback(scb);
        }
        private const string UexHistoryBack = "window.history.back";

        /// <summary>
        /// Mirror of back: dispatches window.history.forward with no arguments.
        /// </summary>
        public void forward(string inParameters)
        {
            ScriptCallback scb = new ScriptCallback(UexHistoryForward, null);
            DispatchEUExCallback(scb);
        }
        private const string UexHistoryForward = "window.history.forward";

        /// <summary>
        /// Steps the calling window back in its history. It needs at least one part; a non-numeric
        /// window type becomes 0, and the animation id forwarded is always 0.
        /// </summary>
        public void windowBack(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string winType;
            string animId;

            if(pArray.Length >= 1)
            {
                winType = pArray[0];
                if (pArray.Length >= 2)
                {
                    animId = pArray[1];
                }
                else
                {
                    animId = "";
                }
            }
            else
            {
                return;
            }

            int iWinType;
            if (!int.TryParse(winType, out iWinType))
            {
                iWinType = 0;
            }
            int iAnimId = 0;
            control.window.back(iWinType, iAnimId);
        }

        /// <summary>
        /// Same parsing as windowBack, forwarding to control.window.forward with an animation id of
        /// 0.
        /// </summary>
        public void windowForward(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string winType;
            string animId;

            if (pArray.Length >= 1)
            {
                winType = pArray[0];
                if (pArray.Length >= 2)
                {
                    animId = pArray[1];
                }
                else
                {
                    animId = "";
                }
            }
            else
            {
                return;
            }

            int iWinType;
            if (!int.TryParse(winType, out iWinType))
            {
                iWinType = 0;
            }
            int iAnimId = 0;
            control.window.forward(iWinType, iAnimId);
        }

        /// <summary>
        /// Completion handler that ModelDialog receives from alert, confirm, prompt and
        /// actionSheet. Buttons -1 and -2 send nothing, and an alert never sends anything. Confirm
        /// and action sheets send the button number as an int; prompts send JSON.
        /// </summary>
        public void mdDialogCB(int type, int btn, string msg)
        {
            if (btn != -2 && btn != -1)
            {
                if (type == DialogType.DIALOG_TYPE_CONFIRM)
                {
                    object[] callbackParams = new object[] {
                        "",
                        EUExConstants.Constant_CallbackDataType_Int,
                        btn
                    };
                    ScriptCallback scb = new ScriptCallback(confirmCB, callbackParams);
                    DispatchEUExCallback(scb);
                }
                else if (type == DialogType.DIALOG_TYPE_PROMPT)
                {
                    // The JSON is built by hand. Example: button 1 with the text He said "hi"
                    // gives {"num":1,"value":"He said \"hi\""}. A null or empty msg gives
                    // "value":"".
                    string inParam = "{\"num\":";
                    inParam += btn;
                    inParam += ",\"value\":\"";
                    inParam += EscapeJsonString(msg);
                    inParam += "\"}";
                    object[] callbackParams = new object[] {
                        "",
                        EUExConstants.Constant_CallbackDataType_Json,
                        inParam
                    };
                    ScriptCallback scb = new ScriptCallback(promptCB, callbackParams);
                    DispatchEUExCallback(scb);
                }
                else if (type == DialogType.DIALOG_TYPE_ACTION)
                {
                    object[] callbackParams = new object[] {
                        "",
                        EUExConstants.Constant_CallbackDataType_Int,
                        btn
                    };
                    ScriptCallback scb = new ScriptCallback(actionSheetCB, callbackParams);
                    DispatchEUExCallback(scb);
                }
            }
            // Runs for every button and dialog type, including ignored buttons. Without it the
            // flag set before show would stay true.
            control.window.IsInModelDialog = false;
        }
        private static string EscapeJsonString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        // U+2028 and U+2029 end a line in JavaScript source, so they are escaped
                        // along with the HTML-significant characters. This keeps the callback text
                        // on one line and free of markup.
                        if (c < 0x20 || c == '\u2028' || c == '\u2029' || c == '<' || c == '>' || c == '\'')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }
        private const string confirmCB = "uexWindow.cbConfirm";
        private const string promptCB = "uexWindow.cbPrompt";
        private const string actionSheetCB = "uexWindow.cbActionSheet";

        /// <summary>
        /// Button handler for jsalert. The system dialog closes on its own when its command is
        /// invoked, so no work is needed here.
        /// </summary>
        private void alertCallback(IUICommand command)
        {
        }

        /// <summary>
        /// Shows a system MessageDialog directly instead of a ModelDialog. IsInModelDialog is never
        /// set, mdDialogCB never runs, and no callback reaches the page.
        /// </summary>
        public async void jsalert(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string title;
            string msg;
            string cmdLabel;

            // Exactly three parts are required. Four or more make the call a no-op, unlike confirm
            // and prompt, which accept extras.
            if (pArray.Length == 3)
            {
                title = pArray[0];
                msg = pArray[1];
                cmdLabel = pArray[2];
            }
            else
            {
                return;
            }

            var messageDialog = new Windows.UI.Popups.MessageDialog(msg, title);
            messageDialog.Commands.Add(new Windows.UI.Popups.UICommand(cmdLabel, new Windows.UI.Popups.UICommandInvokedHandler(alertCallback)));
            messageDialog.DefaultCommandIndex = 0;
            await messageDialog.ShowAsync();
        }

        /// <summary>
        /// Also needs exactly three parts. A blank title or message becomes "", and a blank label
        /// gives a single button with an empty label.
        /// </summary>
        public void alert(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string title;
            string msg;
            string cmdLabel;

            if (pArray.Length == 3)
            {
                title = pArray[0];
                msg = pArray[1];
                cmdLabel = pArray[2];
            }
            else
            {
                return;
            }

            string inTitle = string.Empty;
            if(!string.IsNullOrWhiteSpace(title))
            {
                inTitle = title;
            }
            string inMsg = string.Empty;
            if (!string.IsNullOrWhiteSpace(msg))
            {
                inMsg = msg;
            }
            string[] buttonLabel = new string[] {
                ""
            };
            if (!string.IsNullOrWhiteSpace(cmdLabel))
            {
                buttonLabel = new string[] {
                    cmdLabel
                };
            }

            DialogArgs dlgArgs = new DialogArgs()
            {
                type = DialogType.DIALOG_TYPE_ALERT,
                title = inTitle,
                message = inMsg,
                buttonLabel = buttonLabel
                };
            ModelDialog dialog = new ModelDialog(control, dlgArgs, mdDialogCB);
            // Set before show, so the flag is already true while the dialog is up. mdDialogCB
            // resets it to false when the dialog ends.
            control.window.IsInModelDialog = true;
            dialog.show();
        }

        /// <summary>
        /// Shows a confirm dialog whose button number is returned through uexWindow.cbConfirm. It
        /// needs at least three parts.
        /// </summary>
        public void confirm(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string title;
            string msg;
            string buttonLabels;

            if (pArray.Length >= 3)
            {
                title = pArray[0];
                msg = pArray[1];
                buttonLabels = pArray[2];
            }
            else
            {
                return;
            }

            string inTitle = string.Empty;
            if (!string.IsNullOrWhiteSpace(title))
            {
                inTitle = title;
            }
            string inMsg = string.Empty;
            if (!string.IsNullOrWhiteSpace(msg))
            {
                inMsg = msg;
            }
            string[] buttonLabel = new string[] { };
            // Labels are split on commas with empty entries and spaces kept. "OK,,Cancel" gives
            // three buttons, and "OK, Cancel" gives " Cancel". A blank label list returns without
            // showing any dialog.
            if (!string.IsNullOrWhiteSpace(buttonLabels))
            {
                buttonLabel = buttonLabels.Split(',');
            }
            else
            {
                return;
            }

            DialogArgs dlgArgs = new DialogArgs()
            {
                type = DialogType.DIALOG_TYPE_CONFIRM,
                title = inTitle,
                message = inMsg,
                buttonLabel = buttonLabel
            };
            ModelDialog dialog = new ModelDialog(control, dlgArgs, mdDialogCB);
            control.window.IsInModelDialog = true;
            dialog.show();
        }

        /// <summary>
        /// Shows an input dialog whose button number and entered text come back as JSON through
        /// uexWindow.cbPrompt. It needs four parts: title, message, default text and
        /// comma-separated labels.
        /// </summary>
        public void prompt(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string title;
            string msg;
            string defaultValue;
            string buttonLabels;

            if (pArray.Length >= 4)
            {
                title = pArray[0];
                msg = pArray[1];
                defaultValue = pArray[2];
                buttonLabels = pArray[3];
            }
            else
            {
                return;
            }

            string inTitle = string.Empty;
            if (!string.IsNullOrWhiteSpace(title))
            {
                inTitle = title;
            }
            string inMsg = string.Empty;
            if (!string.IsNullOrWhiteSpace(msg))
            {
                inMsg = msg;
            }
            string inDefaultValue = defaultValue;
            // A whitespace-only default is replaced by "", so the input starts empty rather than
            // with spaces.
            if (string.IsNullOrWhiteSpace(defaultValue))
            {
                inDefaultValue = "";
            }
            string[] inButtonLabel = new string[] { };
            if (!string.IsNullOrWhiteSpace(buttonLabels))
            {
                inButtonLabel = buttonLabels.Split(',');
            }
            else
            {
                return;
            }

            DialogArgs dlgArgs = new DialogArgs()
            {
                type = DialogType.DIALOG_TYPE_PROMPT,
                title = inTitle,
                message = inMsg,
                inputText = inDefaultValue,
                buttonLabel = inButtonLabel
            };
            ModelDialog dialog = new ModelDialog(control, dlgArgs, mdDialogCB);
            control.window.IsInModelDialog = true;
            dialog.show();
        }

        /// <summary>
        /// Shows an action sheet built from a comma-separated button list plus a separate cancel
        /// button. It has no message field; a blank list returns without showing anything.
        /// </summary>
        public void actionSheet(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string title;
            string cancelTitle;
            string buttonTitles;

            if (pArray.Length >= 3)
            {
                title = pArray[0];
                cancelTitle = pArray[1];
                buttonTitles = pArray[2];
            }
            else
            {
                return;
            }

            string inTitle = string.Empty;
            if (!string.IsNullOrWhiteSpace(title))
            {
                inTitle = title;
            }
            string[] buttonLabel = new string[] { };
            if (!string.IsNullOrWhiteSpace(buttonTitles))
            {
                buttonLabel = buttonTitles.Split(',');
            }
            else
            {
                return;
            }
            string inCancelTitle = string.Empty;
            if (!string.IsNullOrWhiteSpace(cancelTitle))
            {
                inCancelTitle = cancelTitle;
            }

            DialogArgs dlgArgs = new DialogArgs()
            {
                type = DialogType.DIALOG_TYPE_ACTION,
                title = inTitle,
                buttonLabel = buttonLabel,
                buttonCancel = inCancelTitle
            };
            ModelDialog dialog = new ModelDialog(control, dlgArgs, mdDialogCB);
            control.window.IsInModelDialog = true;
            dialog.show();
        }

        /// <summary>
        /// Shows a system toast with one line of text. It needs four parts: duration, text, icon
        /// path and image type.
        /// </summary>
        public void toast(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string durationTime;
            string textString;
            string iconPath;
            string imgType;

            if (pArray.Length >= 4)
            {
                durationTime = pArray[0];
                textString = pArray[1];
                iconPath = pArray[2];
                imgType = pArray[3];
            }
            else
            {
                return;
            }

            // The toast shows textString, XML-escaped; the duration and icon parameters are read
            // but not mapped.
            int iDurationTime = 0;
            if (!int.TryParse(durationTime, out iDurationTime))
            {
                iDurationTime = 0;
            }

            string toastXmlString = string.Empty;
            // SecurityElement.Escape replaces &, <, >, quotes and apostrophes with entities.
            // Without it, text containing < or & would make LoadXml throw.
            toastXmlString = "<toast>" +
                             "<visual version='1'>" +
                             "<binding template='ToastText01'>" +
                             "<text id='1'>" + System.Security.SecurityElement.Escape(textString) + "</text>" +
                             "</binding>" +
                             "</visual>" +
                             "</toast>";
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(toastXmlString);
            ToastNotification toast = new ToastNotification(xmlDoc);
            ToastNotificationManager.CreateToastNotifier().Show(toast);
        }

        /// <summary>
        /// Reports foreground only when this window's widget is the current widget and this window
        /// is the current entry in its history. Every other case reports background. The answer
        /// arrives through uexWindow.cbGetState, not through a return value.
        /// </summary>
        public void getState(string inParameters)
        {
            if (control.window.widget == widgetMgr.currentWidget && control.window.widget.windowsHistory.GetCurrent() == control.window)
            {
                object[] callbackParams = new object[] {
                    "",
                    EUExConstants.Constant_CallbackDataType_Int,
                    EUExConstants.Constant_WindowStateForeGround
                };
                ScriptCallback scb = new ScriptCallback(getStateCB, callbackParams);
                DispatchEUExCallback(scb);
            }
            else
            {
                //background
                object[] callbackParams = new object[] {
                    "",
                    EUExConstants.Constant_CallbackDataType_Int,
                    EUExConstants.Constant_UexWindowState_BackGround
                };
                ScriptCallback scb = new ScriptCallback(getStateCB, callbackParams);
                DispatchEUExCallback(scb);
            }
        }
        private const string getStateCB = "uexWindow.cbGetState";

        /// <summary>
        /// Sends the query through the uexWindow.cbGetUrlQuery callback and also returns it, so
        /// native callers can use it directly.
        /// </summary>
        public string getUrlQuery(string inParameters)
        {
            string query = control.getUrlQuery();
            object[] callbackParams = new object[] {
                "",
                EUExConstants.Constant_CallbackDataType_Text,
                query
            };
            ScriptCallback scb = new ScriptCallback(getUrlQueryCB, callbackParams);
            DispatchEUExCallback(scb);
            return query;
        }
        private const string getUrlQueryCB = "uexWindow.cbGetUrlQuery";
        private const string onOAuthInfo = "uexWindow.onOAuthInfo";

        /// <summary>
        /// Ignores its parameter and passes the calling control to the window.
        /// </summary>
        public void preOpenStart(string inParameters)
        {
            control.window.PreOpenStart(control);
        }

        /// <summary>
        /// Opens a named floating view over the calling window. It takes ten parts: name, data
        /// type, url, data, x, y, width, height, font size and flag.
        /// </summary>
        public void openPopover(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string name;
            string dataType;
            string url;
            string data;
            string x;
            string y;
            string width;
            string height;
            string fontSize;
            string flag;

            if (pArray.Length >= 10)
            {
                name = pArray[0];
                dataType = pArray[1];
                url = pArray[2];
                data = pArray[3];
                x = pArray[4];
                y = pArray[5];
                width = pArray[6];
                height = pArray[7];
                fontSize = pArray[8];
                flag = pArray[9];
            }
            else
            {
                return;
            }

            EPopOverOpenParams param = new EPopOverOpenParams();
            // A blank name returns without opening, since popovers are later addressed by name.
            if(!string.IsNullOrWhiteSpace(name))
            {
                param.name = name;
            }
            else
            {
                return;
            }
            if(!int.TryParse(dataType, out param.dataType))
            {
                param.dataType = 0;
            }
            if(!string.IsNullOrWhiteSpace(url))
            {
                param.url = url;
            }
            else
            {
                param.url = "";
            }
            if(!string.IsNullOrWhiteSpace(data))
            {
                param.data = data;
            }
            else
            {
                param.data = "";
            }
            // A parsed x or y is scaled, while an unparsable one stays 0. Example: "20" at scale
            // 1.5 gives 30.
            if(!int.TryParse(x, out param.x))
            {
                param.x = 0;
            }
            else
            {
                param.x = (int)(param.x * PhoneInfo.GetScaleForWebBrowser());
            }
            if (!int.TryParse(y, out param.y))
            {
                param.y = 0;
            }
            else
            {
                param.y = (int)(param.y * PhoneInfo.GetScaleForWebBrowser());
            }
            // Width and height follow openSlibing: an unparsable value or 0 becomes the screen
            // size, and anything else is scaled.
            if (!int.TryParse(width, out param.width))
            {
                param.width = (int)(PhoneInfo.GetPhoneScreenWidth());
            }
            else if (param.width == 0)
            {
                param.width = (int)(PhoneInfo.GetPhoneScreenWidth());
            }
            else
            {
                param.width = (int)(param.width * PhoneInfo.GetScaleForWebBrowser());
            }
            if (!int.TryParse(height, out param.height))
            {
                param.height = (int)(PhoneInfo.GetPhoneScreenHeight());
            }
            else if (param.height == 0)
            {
                param.height = (int)(PhoneInfo.GetPhoneScreenHeight());
            }
            else
            {
                param.height = (int)(param.height * PhoneInfo.GetScaleForWebBrowser());
            }
            // An unparsable font size becomes 12 without scaling. A parsed one is scaled, so "14"
            // at scale 2 gives 28.
            if (!int.TryParse(fontSize, out param.fontSize))
            {
                param.fontSize = 12;
            }
            else
            {
                param.fontSize = (int)(param.fontSize * PhoneInfo.GetScaleForWebBrowser());
            }
            if (!int.TryParse(flag, out param.flag))
            {
                param.flag = 0;
            }
            control.window.OpenPopOver(control, param);
        }

        /// <summary>
        /// Pairs with preOpenStart. Like it, this ignores its parameter and passes the calling
        /// control to the window.
        /// </summary>
        public void preOpenFinish(string inParameters)
        {
            control.window.PreOpenFinish(control);
        }

        /// <summary>
        /// Closes a popover by name. A missing or blank name returns without calling the window.
        /// </summary>
        public void closePopover(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string name;
            if(pArray.Length >= 1)
            {
                name = pArray[0];
            }
            else
            {
                return;
            }
            if(string.IsNullOrWhiteSpace(name))
            {
                return;
            }
            control.window.ClosePopOver(control, name);
        }

        /// <summary>
        /// Moves and resizes a named popover. Unlike openPopover, an unparsable width or height
        /// becomes 0 rather than the screen size, and 0 is passed on unchanged.
        /// </summary>
        public void setPopoverFrame(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string name;
            string x;
            string y;
            string width;
            string height;

            if (pArray.Length >= 5)
            {
                name = pArray[0];
                x = pArray[1];
                y = pArray[2];
                width = pArray[3];
                height = pArray[4];
            }
            else
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }

            int popOverX = 0;
            if(!int.TryParse(x, out popOverX))
            {
                popOverX = 0;
            }
            else
            {
                popOverX = (int)(popOverX * PhoneInfo.GetScaleForWebBrowser());
            }

            int popOverY = 0;
            if(!int.TryParse(y, out popOverY))
            {
                popOverY = 0;
            }
            else
            {
                popOverY = (int)(popOverY * PhoneInfo.GetScaleForWebBrowser());
            }

            int popOverWidth = 0;
            if(!int.TryParse(width, out popOverWidth))
            {
                popOverWidth = 0;
            }
            else
            {
                popOverWidth = (int)(popOverWidth * PhoneInfo.GetScaleForWebBrowser());
            }

            int popOverHeight = 0;
            if(!int.TryParse(height, out popOverHeight))
            {
                popOverHeight = 0;
            }
            else
            {
                popOverHeight = (int)(popOverHeight * PhoneInfo.GetScaleForWebBrowser());
            }

            control.window.SetPopOverFrame(control, name, popOverX, popOverY, popOverWidth, popOverHeight);
        }

        /// <summary>
        /// Runs a script inside a named popover. A blank animation id returns early, and the id is
        /// forwarded as a string. The name is not checked here.
        /// </summary>
        public void evaluatePopoverScript(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string name;
            string animId;
            string script;

            if (pArray.Length >= 3)
            {
                name = pArray[0];
                animId = pArray[1];
                script = pArray[2];
            }
            else
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(animId))
            {
                return;
            }

            control.window.EvaluatePopOverScript(control, name, animId, script);
        }

        /// <summary>
        /// Ignores its parameter and asks the window to raise the calling control.
        /// </summary>
        public void bringToFront(string inParameters)
        {
            control.window.BringToFront(control);
        }

        public void sendToBack(string inParameters)
        {
            control.window.SendToBack(control);
        }

        /// <summary>
        /// Takes the raw string as the name, without GetParameters, and returns early on a blank
        /// name.
        /// </summary>
        public void insertAbove(string inName)
        {
            if(string.IsNullOrWhiteSpace(inName))
            {
                return;
            }
            control.window.InsertAbove(control, inName);
        }

        public void insertBelow(string inName)
        {
            if (string.IsNullOrWhiteSpace(inName))
            {
                return;
            }
            control.window.InsertBelow(control, inName);
        }

        /// <summary>
        /// Reorders popovers: the first part names the popover to move and the second names the one
        /// it goes above. Both must be non-blank.
        /// </summary>
        public void insertPopoverAbovePopover(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string inNameNew;
            string inNameOld;
            if (pArray.Length >= 2)
            {
                inNameNew = pArray[0];
                inNameOld = pArray[1];
            }
            else
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(inNameNew))
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(inNameOld))
            {
                return;
            }
            control.window.InsertPopoverAbovePopover(control, inNameNew, inNameOld);
        }

        /// <summary>
        /// Same checks as insertPopoverAbovePopover, placing the first popover below the second.
        /// </summary>
        public void insertPopoverBelowPopover(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string inNameNew;
            string inNameOld;
            if (pArray.Length >= 2)
            {
                inNameNew = pArray[0];
                inNameOld = pArray[1];
            }
            else
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(inNameNew))
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(inNameOld))
            {
                return;
            }
            control.window.InsertPopoverBelowPopover(control, inNameNew, inNameOld);
        }

        /// <summary>
        /// Raw-string name, as in insertAbove. A blank name is ignored.
        /// </summary>
        public void bringPopoverToFront(string inName)
        {
            if (string.IsNullOrWhiteSpace(inName))
            {
                return;
            }
            control.window.BringPopoverToFront(control, inName);
        }

        public void sendPopoverToBack(string inName)
        {
            if(string.IsNullOrWhiteSpace(inName))
            {
                return;
            }
            control.window.SendPopoverToBack(control, inName);
        }

        /// <summary>
        /// Starts collecting an animation on control. The set and make methods below pass their
        /// values to control, and commitAnimition closes the sequence.
        /// </summary>
        public void beginAnimition(string inParameters)
        {
            control.BeginAnimition();
        }

        /// <summary>
        /// An unparsable delay becomes 0. Negative values are forwarded unchanged.
        /// </summary>
        public void setAnimitionDelay(string inDelay)
        {
            int delayms = 0;
            if(!int.TryParse(inDelay, out delayms))
            {
                delayms = 0;
            }
            control.SetAnimitionDelay(delayms);
        }

        /// <summary>
        /// An unparsable value or 0 becomes 250. Negative values are forwarded unchanged.
        /// </summary>
        public void setAnimitionDuration(string inDuration)
        {
            int duration = 0;
            if(!int.TryParse(inDuration, out duration))
            {
                duration = 250;
            }
            else if (duration == 0)
            {
                duration = 250;
            }
            control.SetAnimitionDuration(duration);
        }

        public void setAnimitionCurve(string inCurve)
        {
            int curve = 0;
            if(!int.TryParse(inCurve, out curve))
            {
                curve = 0;
            }
            // Curve ids outside 0 through 5 are replaced by 0.
            if (curve < 0 || curve > 5)
            {
                curve = 0;
            }
            control.SetAnimitionCurve(curve);
        }

        public void setAnimitionRepeatCount(string inCount)
        {
            int count = 0;
            if(!int.TryParse(inCount, out count))
            {
                count = 0;
            }
            // Negative repeat counts are clamped to 0.
            if(count < 0)
            {
                count = 0;
            }
            control.SetAnimitionRepeatCount(count);
        }

        public void setAnimitionAutoReverse(string inReverse)
        {
            int reverse = 0;
            if(!int.TryParse(inReverse, out reverse))
            {
                reverse = 0;
            }
            bool isReverse = false;
            // Only exactly 1 turns reverse on; "2" or "true" leave it off.
            if (reverse == 1)
            {
                isReverse = true;
            }
            control.SetAnimitionAutoReverse(isReverse);
        }

        /// <summary>
        /// Moves the view by three offsets given as integers. Each offset is scaled and truncated
        /// toward zero, so -5 at scale 1.5 gives -7.
        /// </summary>
        public void makeTranslation(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string tx;
            string ty;
            string tz;

            if (pArray.Length >= 3)
            {
                tx = pArray[0];
                ty = pArray[1];
                tz = pArray[2];
            }
            else
            {
                return;
            }

            int iTx;
            if (!int.TryParse(tx, out iTx))
            {
                iTx = 0;
            }
            int iTy;
            if (!int.TryParse(ty, out iTy))
            {
                iTy = 0;
            }
            int iTz;
            if (!int.TryParse(tz, out iTz))
            {
                iTz = 0;
            }

            control.MakeTranslation((int)(iTx * PhoneInfo.GetScaleForWebBrowser()), (int)(iTy * PhoneInfo.GetScaleForWebBrowser()), (int)(iTz * PhoneInfo.GetScaleForWebBrowser()));
        }

        /// <summary>
        /// float.TryParse without a culture argument uses the current culture, so the accepted
        /// decimal separator follows the device settings. Unparsable or negative factors become 0.
        /// </summary>
        public void makeScale(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string sx;
            string sy;
            string sz;

            if (pArray.Length >= 3)
            {
                sx = pArray[0];
                sy = pArray[1];
                sz = pArray[2];
            }
            else
            {
                return;
            }

            float scaleX;
            if (!float.TryParse(sx, out scaleX))
            {
                scaleX = 0f;
            }
            float scaleY;
            if (!float.TryParse(sy, out scaleY))
            {
                scaleY = 0f;
            }
            float scaleZ;
            if (!float.TryParse(sz, out scaleZ))
            {
                scaleZ = 0f;
            }
            if (scaleX < 0f)
            {
                scaleX = 0f;
            }
            if (scaleY < 0f)
            {
                scaleY = 0f;
            }
            if (scaleZ < 0f)
            {
                scaleZ = 0f;
            }

            control.MakeScale(scaleX, scaleY, scaleZ);
        }

        /// <summary>
        /// Rotates by an integer angle about the chosen axes. An axis is on only when its part is
        /// exactly 1; a shared flag variable is reused for all three parses.
        /// </summary>
        public void makeRotate(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string angle;
            string x;
            string y;
            string z;

            if (pArray.Length >= 4)
            {
                angle = pArray[0];
                x = pArray[1];
                y = pArray[2];
                z = pArray[3];
            }
            else
            {
                return;
            }

            int iAngle = 0;
            bool isX = false;
            bool isY = false;
            bool isZ = false;
            int flag = 0;

            if (!int.TryParse(angle, out iAngle))
            {
                iAngle = 0;
            }
            if (int.TryParse(x, out flag))
            {
                if (flag == 1)
                {
                    isX = true;
                }
            }
            if (int.TryParse(y, out flag))
            {
                if (flag == 1)
                {
                    isY = true;
                }
            }
            if (int.TryParse(z, out flag))
            {
                if (flag == 1)
                {
                    isZ = true;
                }
            }

            control.MakeRotate(iAngle, isX, isY, isZ);
        }

        /// <summary>
        /// Values that do not parse, or that fall outside 0 through 1, are dropped without calling
        /// control. The current alpha is left unchanged.
        /// </summary>
        public void makeAlpha(string inAlpha)
        {
            float alpha = 0.0f;
            if (float.TryParse(inAlpha, out alpha))
            {
                if (alpha >= 0.0f && alpha <= 1.0f)
                {
                    control.MakeAlpha(alpha);
                }
            }
        }

        /// <summary>
        /// Ends the animation started by beginAnimition, using the values set since then.
        /// </summary>
        public void commitAnimition(string inParameters)
        {
            control.CommitAnimition();
        }

        /// <summary>
        /// Shows an ad view. It needs four parts: x, y, type and flag. x, y and type are forwarded
        /// as unparsed strings, and the type is also used to build the ad URL.
        /// </summary>
        public void openAd(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string x;
            string y;
            string type;
            string flag;
            if (pArray.Length >= 4)
            {
                x = pArray[0];
                y = pArray[1];
                type = pArray[2];
                flag = pArray[3];
            }
            else
            {
                return;
            }

            String url = adUrl(type);
            EAdOpenParams openParam = new EAdOpenParams();
            openParam.url = url;
            // An empty or non-numeric flag gives 0.
            int.TryParse(flag, out openParam.flag);
            EAdWindow.Instance.setVisible(x, y, type, openParam);
        }

        /// <summary>
        /// Builds the ad request URL. Only "0", "1" and "2" map to their numbers; any other type,
        /// such as "7", gives type=0. The query carries the main widget's app id and its MD5 hash,
        /// a fixed pt of 0, and the screen size truncated to int. The app id is inserted without
        /// URL encoding.
        /// </summary>
        private string adUrl(string inType)
        {
            int iInType = 0;
            switch (inType)
            {
                case "0":
                    {
                        iInType = 0;
                        break;
                    }
                case "1":
                    {
                        iInType = 1;
                        break;
                    }
                case "2":
                    {
                        iInType = 2;
                        break;
                    }
            }
            StringBuilder stringBuilder = new StringBuilder("http://ads.example/mobile/adver.wg");
            int dw = (int)(PhoneInfo.GetPhoneScreenWidth());
            int dh = (int)(PhoneInfo.GetPhoneScreenHeight());
            String appid = widgetMgr.MainWidget.appId;
            String md5 = MD5.GetMd5String(appid);
            string append = string.Format("?appid={0}&pt={1}&dw={2}&dh={3}&md5={4}&type={5}", appid, 0, dw, dh, md5, iInType);
            stringBuilder.Append(append);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Passes the URL to the ad window's browser without checking it.
        /// </summary>
        public void openAdBrowser(String url)
        {
            EAdWindow.Instance.openIE(url);
        }

        /// <summary>
        /// Turns bounce on for "1" and off for "0". Any other value, or text that is not a number,
        /// leaves the setting unchanged.
        /// </summary>
        public void setBounce(string opId)
        {
            int operation = 0;
            if (int.TryParse(opId, out operation))
            {
                if (operation == 1)
                {
                    // 打开
                    control.SetBounce(true);
                    return;
                }
                else if (operation == 0)
                {
                    //关闭
                    control.SetBounce(false);
                    return;
                }
            }
        }

        public void showBounceView(string inParameters)
        {
        }

        public void resetBounceView(string inType)
        {
        }

        public void hiddenBounceView(string inType)
        {
        }

        /// <summary>
        /// Forwards a bounce id and state. Each needs its explicit failure branch to be -1, because
        /// TryParse stores 0 on failure and would otherwise turn bad input into 0.
        /// </summary>
        public void notifyBounceEvent(string inParameters)
        {
            string[] pArray = GetParameters(inParameters);
            string bounceId;
            string state;
            if (pArray.Length >= 2)
            {
                bounceId = pArray[0];
                state = pArray[1];
            }
            else
            {
                return;
            }

            int iBounceId = -1;
            int iState = -1;
            if(!int.TryParse(bounceId, out iBounceId))
            {
                iBounceId = -1;
            }
            if (!int.TryParse(state, out iState))
            {
                iState = -1;
            }
            control.NotifyBounceEvent(iBounceId, iState);
        }

        public void setBounceParams(string inParameters)
        {
        }

        public void statusBarNotification(string inParameters)
        {
        }
    }
}
