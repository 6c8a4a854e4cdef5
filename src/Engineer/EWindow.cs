/*
 * Represents one named window of a widget. Opening creates a collapsed WinControl in the widget's
 * "windows" grid and registers the window in widget.windowsHistory. When the main frame first
 * finishes loading, the window asks the history to show it, unless its flags mark it pre-open or
 * hidden. It also keeps optional top and bottom sibling frames inside the popover view grid, and
 * forwards popover requests to a PopOversControl that is created on first use. Scripts reach the
 * pages by calling InvokeScript("eval") on a frame's browser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Windows.ApplicationModel;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Automation;
using Windows.Foundation;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml.Controls.Primitives;

using TelmeTia.Engineer.WindowControl;
using TelmeTia.EUEx;
using TelmeTia.Platform;

namespace TelmeTia.Engineer
{
    public class EWindow
    {
        /// <summary>
        /// Window name that start() gives the widget's first window.
        /// </summary>
        public const String WIDGET_MAIN_WINDOW_NAME = "root";

        /// <summary>
        /// Key passed to popOverControl.GetView to get the grid that holds the sibling frames.
        /// </summary>
        private const String WINDOW_VIEW_NAME = "view";
        private const Int32 WINDOW_TYPE_MAIN = 0;
        private const Int32 WINDOW_TYPE_TOP = 1;
        private const Int32 WINDOW_TYPE_BOTTOM = 2;

        /// <summary>
        /// Pre-open states: PreOpenStart sets None or OnGoing from the PreOpen flag, and
        /// PreOpenFinish sets Finish.
        /// </summary>
        internal const Int32 PreOpening_None = 0;
        internal const Int32 PreOpening_OnGoing = 1;
        internal const Int32 PreOpening_Finish = 2;

        /// <summary>
        /// Owning widget, which supplies the window history, the visual trees and the home page.
        /// </summary>
        public EWidget widget;
        /// <summary>
        /// Assigned by SetWindowDisplayComponents; its main frame's load-complete event decides
        /// when the window is shown.
        /// </summary>
        public WinControl windowRootControl;
        public FrameControl mainFrame = null;
        /// <summary>
        /// Holds at most one top and one bottom sibling; openSlibing assigns them and closeSlibing
        /// clears them.
        /// </summary>
        private FrameControl TopFrame = null;
        private FrameControl BottomFrame = null;

        /// <summary>
        /// Set only by the first constructor and read by start().
        /// </summary>
        private String mainUrl = null;

        /// <summary>
        /// The flag bits here (Reload, Hidden, PreOpen) steer opening, showing and pre-open
        /// handling, so this must be set before any of those run.
        /// </summary>
        public EWindowOpenParams openParams = null;
        public FrameControl parentControl;
        /// <summary>
        /// Stays null until the first OpenPopOver; the forwarding methods below dereference it
        /// directly, so they need a popover to have been opened first.
        /// </summary>
        internal PopOversControl popOverControl = null;

        internal int IsPreOpening = PreOpening_None;

        internal Boolean IsInModelDialog = false;


        /// <summary>
        /// Constructor for the widget's root window; openParams stays null until start() fills it.
        /// </summary>
        public EWindow(EWidget wgt, String url)
        {
            widget = wgt;
            mainUrl = url;
        }

        /// <summary>
        /// Constructor for a window requested from an existing frame, with the caller's parameters
        /// and that frame as parent.
        /// </summary>
        public EWindow(EWidget wgt, EWindowOpenParams parameters, FrameControl control)
        {
            widget = wgt;
            openParams = parameters;
            parentControl = control;
        }

        /// <summary>
        /// Builds root-window parameters: URL source, no flags and no animation.
        /// </summary>
        public void start()
        {
            EWindowOpenParams tempParams = new EWindowOpenParams();

            tempParams.wndName             = WIDGET_MAIN_WINDOW_NAME;
            tempParams.dataType            = EUExConstants.Constant_UexWindowSourceType_Url;
            tempParams.data                = mainUrl;
            tempParams.flag                = EUExConstants.Constant_UexWindowFlag_None;
            tempParams.aniID               = 0;
            tempParams.aniDuration         = 0;

            // Must be assigned before openWithParams, which reads openParams.flag rather than its
            // arguments.
            openParams = tempParams;

            openWithParams(tempParams.wndName, tempParams.dataType, tempParams.data);
        }

        /// <summary>
        /// A same-named window is replaced only when this window's own Reload flag is set; it is
        /// then dropped from the history and its root control is removed from the windows visual.
        /// Without Reload, the existing window stays where it is.
        /// </summary>
        public void openWithParams(String wndName, int dataType, String data)
        {
            EWindow existingWindow = widget.windowsHistory.GetWindowByName(wndName);
            if ((existingWindow != null) && (openParams.flag & EUExConstants.Constant_UexWindowFlag_Reload) == EUExConstants.Constant_UexWindowFlag_Reload)
            {
                widget.windowsHistory.winHistory.Remove(existingWindow);
                var panel = widget.windowsVisual as Grid;
                panel.Children.Remove(existingWindow.windowRootControl);
            }

            var widgetRoot = widget.widgetRootVisual;
            var windows = widgetRoot.FindName("windows") as Grid;
            
            // Also sets windowRootControl, which the next line depends on.
            var win = SetWindowDisplayComponents(windows, wndName);

            // The handler is attached before the window enters the history, and it detaches itself
            // on the first load completion.
            this.windowRootControl.GetMainFrame().loadCompleteCB += EWindow_loadCompleteCB;

            widget.windowsHistory.Add(this);
        }

        /// <summary>
        /// Fires once, whatever the result. It shows the window unless PreOpen is set, and
        /// ShowCurrentWindow still skips windows flagged Hidden.
        /// </summary>
        private void EWindow_loadCompleteCB(FrameControl control, int result)
        {
            if ((openParams.flag & EUExConstants.Constant_UexWindowFlag_PreOpen) != EUExConstants.Constant_UexWindowFlag_PreOpen)
            {
                ShowCurrentWindow();
            }

            windowRootControl.GetMainFrame().loadCompleteCB -= EWindow_loadCompleteCB;
        }

        /// <summary>
        /// The control starts collapsed, so nothing appears until the history shows it. Calling
        /// this again replaces the windowRootControl reference.
        /// </summary>
        public WinControl SetWindowDisplayComponents(Grid wins, String winName)
        {
            WinControl winControl = new WinControl(this);

            winControl.Name = winName;
            winControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            winControl.VerticalAlignment = VerticalAlignment.Stretch;
            winControl.Margin = new Thickness(0, 0, 0, 0);
            winControl.Visibility = Visibility.Collapsed;

            wins.Children.Add(winControl);

            windowRootControl = winControl;
            return winControl;
        }

        /// <summary>
        /// Returns null until OpenPopOver has created popOverControl; openSlibing and closeSlibing
        /// add to and remove from this grid.
        /// </summary>
        internal Grid GetView()
        {
            if (popOverControl == null)
            {
                return null;
            }

            return popOverControl.GetView(WINDOW_VIEW_NAME);
        }

        /// <summary>
        /// Either Hidden or PreOpen blocks showing. For example, flags with only Reload set give
        /// true.
        /// </summary>
        public bool CanShowWindow()
        {
            if (((openParams.flag & EUExConstants.Constant_UexWindowFlag_Hidden) == EUExConstants.Constant_UexWindowFlag_Hidden) || ((openParams.flag & EUExConstants.Constant_UexWindowFlag_PreOpen) == EUExConstants.Constant_UexWindowFlag_PreOpen))
            {
                return false;
            }

            return true;
        }

        public String GetHomePage()
        {
            return widget.GetHomePage();
        }

        public String GetUexJS()
        {
            return EWidgetOne.MitaNexJS;
        }

        /// <summary>
        /// Reopening a name that is already in the history without Reload only jumps to the
        /// existing window. Empty data, or a source type that is neither URL nor data, opens
        /// nothing.
        /// </summary>
        public void open()
        {
            var pageInHistory = widget.windowsHistory.GetWindowByName(openParams.wndName);
            if ((pageInHistory != null) && (openParams.flag & EUExConstants.Constant_UexWindowFlag_Reload) != EUExConstants.Constant_UexWindowFlag_Reload)
            {
                widget.windowsHistory.Jump(pageInHistory);
                return;
            }

            if (openParams.data.Length > 0)
            {
                if (openParams.dataType == EUExConstants.Constant_UexWindowSourceType_Url)
                {
                    openWithParams(openParams.wndName, EUExConstants.Constant_UexWindowSourceType_Url, openParams.data);
                }
                else if (openParams.dataType == EUExConstants.Constant_UexWindowSourceType_Data)
                {
                    openWithParams(openParams.wndName, EUExConstants.Constant_UexWindowSourceType_Data, openParams.data);
                }
            }
        }

        /// <summary>
        /// A popover is closed by name through the window that owns the control. An AD-type control
        /// is left alone. Any other control removes this window from the history using the given
        /// animation.
        /// </summary>
        public void close(FrameControl control, int aniId, int aniDuration)
        {
            if (control.controlArgs.type == Parameters.FrameControl_Type_PopOver)
            {
                control.window.ClosePopOver(null, control.Name);
            }
            else if (control.controlArgs.type == Parameters.FrameControl_Type_AD)
            {
            }
            else
            {
                widget.windowsHistory.Remove(this, aniId, aniDuration);
            }
        }

        /// <summary>
        /// Navigation is left entirely to the widget's window history.
        /// </summary>
        public void back(int aniId, int aniDuration)
        {
            widget.windowsHistory.back(this, aniId, aniDuration);
        }

        public void forward(int aniId, int aniDuration)
        {
            widget.windowsHistory.forward(this, aniId, aniDuration);
        }

        /// <summary>
        /// Only top and bottom types create a frame; other types return without changes. The new
        /// frame starts collapsed and appears only after showSlibing.
        /// </summary>
        public void openSlibing(FrameControl control, int type, ESlibingOpenParams parameters)
        {
            if ((type == EUExConstants.Constant_UexWindowType_Top) || (type == EUExConstants.Constant_UexWindowType_Bottom))
            {
                //通过View为父窗口添加子窗口
                Grid widgetView = this.GetView();             

                FrameControl slibingFrame = new FrameControl(this, parameters, type);
                slibingFrame.loadCompleteCB += slibingFrame_loadCompleteCB;
                slibingFrame.parentControl = control;
                slibingFrame.HorizontalAlignment = HorizontalAlignment.Stretch;
                slibingFrame.VerticalAlignment = VerticalAlignment.Stretch;
                Thickness t;

                if (type == EUExConstants.Constant_UexWindowType_Top)
                {
                    // The frame is centred horizontally, and a large bottom margin limits it to
                    // the requested height at the top. For example, screen 480x800 with width 400
                    // and height 100 gives margins 40, 0, 40 and 700.
                    t = new Thickness((PhoneInfo.GetPhoneScreenWidth() - parameters.width) / 2, 0, (PhoneInfo.GetPhoneScreenWidth() - parameters.width) / 2, PhoneInfo.GetPhoneScreenHeight() - parameters.height);
                }
                else if (type == EUExConstants.Constant_UexWindowType_Bottom)
                {
                    // Mirror of the top case: the top margin (800-100=700 in the same example)
                    // pushes the frame to the bottom edge.
                    t = new Thickness((PhoneInfo.GetPhoneScreenWidth() - parameters.width) / 2, PhoneInfo.GetPhoneScreenHeight() - parameters.height, (PhoneInfo.GetPhoneScreenWidth() - parameters.width) / 2, 0);
                }
                else
                {
                    return;
                }

                slibingFrame.Margin = t;
                slibingFrame.Visibility = Visibility.Collapsed;

                widgetView.Children.Add(slibingFrame);

                // The reference is kept so that showSlibing, closeSlibing, execScript and
                // GetAllFrameControls can reach the frame.
                if (type == EUExConstants.Constant_UexWindowType_Top)
                {
                    this.TopFrame = slibingFrame;
                }
                else if (type == EUExConstants.Constant_UexWindowType_Bottom)
                {
                    this.BottomFrame = slibingFrame;
                }
            }
        }

        /// <summary>
        /// Failed loads are ignored. On success the main frame's page gets window.uexOnload(type),
        /// but only if it defines that function, so pages without a handler see no error.
        /// </summary>
        void slibingFrame_loadCompleteCB(FrameControl control, int res)
        {
            if (res != EUExConstants.Constant_CallbackIntValue_Success)
            {
                return;
            }

            if ((control.controlArgs.type == EUExConstants.Constant_UexWindowType_Top) ||
                (control.controlArgs.type == EUExConstants.Constant_UexWindowType_Bottom))
            {
                StringBuilder script = new StringBuilder();
                script.Append("if(typeof(window.uexOnload)=='function') window.uexOnload(");
                script.Append(control.controlArgs.type);
                script.Append(");");

                // Runs synchronously and needs mainFrame to be set.
                mainFrame.Browser.InvokeScript("eval", new String[] { script.ToString() });
            }
        }

        /// <summary>
        /// Only changes visibility. A type that was never opened, or was already closed, does
        /// nothing.
        /// </summary>
        public void showSlibing(int type)
        {
            if (type == EUExConstants.Constant_UexWindowType_Top)
            {
                if (TopFrame != null)
                {
                    TopFrame.Visibility = Visibility.Visible;
                }
            }
            else if (type == EUExConstants.Constant_UexWindowType_Bottom)
            {
                if (BottomFrame != null)
                {
                    BottomFrame.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Removing the frame and nulling the reference together keeps later scripts and frame
        /// listings from reaching a detached frame.
        /// </summary>
        public void closeSlibing(int type)
        {
            Grid widgetView = this.GetView();

            if((type == EUExConstants.Constant_UexWindowType_Top) && (TopFrame != null))
            {
                widgetView.Children.Remove(TopFrame);
                TopFrame = null;
            }
            else if ((type == EUExConstants.Constant_UexWindowType_Bottom) && (BottomFrame != null))
            {
                widgetView.Children.Remove(BottomFrame);
                BottomFrame = null;
            }
        }

        /// <summary>
        /// Any type other than top or bottom targets the main frame; a top or bottom frame that is
        /// not open takes nothing. The script runs on the browser's dispatcher because InvokeScript
        /// has to run on the UI thread. Script errors are swallowed, so a failing script leaves the
        /// caller unaffected.
        /// </summary>
        public async void execScript(int type, string[] scriptArray)
        {
            // A null script array does nothing.
            if (scriptArray != null)
            {
                FrameControl fc = null;
                if (type == EUExConstants.Constant_UexWindowType_Top)
                {
                    fc = this.TopFrame;
                }
                else if (type == EUExConstants.Constant_UexWindowType_Bottom)
                {
                    fc = this.BottomFrame;
                }
                else
                {
                    fc = this.mainFrame;
                }

                if (fc == null)
                {
                    return;
                }

                await fc.Browser.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                {
                    try
                    {
                        fc.Browser.InvokeScript("eval", scriptArray);
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Calls uexWindow.onOAuthInfo(name, url) in the main page if it is a function. Both values
        /// are escaped into single-quoted literals, so a name such as it's becomes 'it\'s'. Unlike
        /// execScript, this runs on the calling thread.
        /// </summary>
        public void OAuthCallback(String name, String url)
        {
            StringBuilder script = new StringBuilder();
            script.Append("if(typeof(eval(");
            script.Append("uexWindow.onOAuthInfo");
            script.Append("))=='function') ");
            script.Append("uexWindow.onOAuthInfo");
            script.Append("('");
            script.Append(EscapeScriptString(name));
            script.Append("','");
            script.Append(EscapeScriptString(url));
            script.Append("');");

            mainFrame.Browser.InvokeScript("eval", new String[] { script.ToString() });
        }

        /// <summary>
        /// Backslashes are doubled first so the escapes added afterwards are not doubled again. For
        /// example, a\b'c becomes a\\b\'c. Null stays null, and StringBuilder.Append then adds
        /// nothing, which leaves an empty literal.
        /// </summary>
        private static String EscapeScriptString(String value)
        {
            if (value == null)
            {
                return null;
            }

            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        /// <summary>
        /// Records whether this opening is a pre-open, based on the window's own PreOpen flag.
        /// </summary>
        public void PreOpenStart(FrameControl control)
        {
            if ((openParams.flag & EUExConstants.Constant_UexWindowFlag_PreOpen) == EUExConstants.Constant_UexWindowFlag_PreOpen)
            {
                this.IsPreOpening = PreOpening_OnGoing;
            }
            else
            {
                this.IsPreOpening = PreOpening_None;
            }
        }

        /// <summary>
        /// The popover control is created once and reused. ShowCurrentWindow is handed over so the
        /// popover code can trigger showing the window.
        /// </summary>
        public void OpenPopOver(FrameControl control, EPopOverOpenParams parameters)
        {
            if (popOverControl == null)
            {
                popOverControl = windowRootControl.CreatePopOverControl();
            }

            popOverControl.openNew(this, control, parameters, ShowCurrentWindow);
        }

        public void PreOpenFinish(FrameControl control)
        {
            this.IsPreOpening = PreOpening_Finish;
        }

        /// <summary>
        /// Hidden windows are never shown here; visibility is left to the history's
        /// ShowAfterPreLoaded.
        /// </summary>
        private void ShowCurrentWindow()
        {
            if ((openParams.flag & EUExConstants.Constant_UexWindowFlag_Hidden) != EUExConstants.Constant_UexWindowFlag_Hidden)
            {
                widget.windowsHistory.ShowAfterPreLoaded(this);
            }
        }

        /// <summary>
        /// Requires an existing popover control.
        /// </summary>
        public void ClosePopOver(FrameControl control, String name)
        {
            popOverControl.ClosePopOver(this, control, name);
        }

        /// <summary>
        /// Position and size are passed through unchanged to the popover control.
        /// </summary>
        public void SetPopOverFrame(FrameControl control, String name, int x, int y, int w, int h)
        {
            popOverControl.SetPopOverFrame(this, control, name, x, y, w, h);
        }

        /// <summary>
        /// A blank window name targets this window's popovers. Otherwise the named window is looked
        /// up in the history, and an unknown name does nothing. That window's popover control must
        /// exist.
        /// </summary>
        public void EvaluatePopOverScript(FrameControl control, String inWndName, String inPopName, String inScript)
        {
            if(String.IsNullOrWhiteSpace(inWndName))
            {
                popOverControl.EvaluatePopOverScript(this, control, inPopName, inScript);
            }
            else
            {
                var namedWindow = widget.windowsHistory.GetWindowByName(inWndName);
            
                if(namedWindow != null)
                {
                    namedWindow.popOverControl.EvaluatePopOverScript(this, control, inPopName, inScript);
                }
            }
        }

        /// <summary>
        /// Controls that are not popovers are ignored; the same check guards SendToBack,
        /// InsertAbove and InsertBelow.
        /// </summary>
        public void BringToFront(FrameControl control)
        {
            if (control.controlArgs.type == Parameters.FrameControl_Type_PopOver)
            {
                // bring popover to front
                popOverControl.BringToFront(control);
            }
        }

        public void SendToBack(FrameControl control)
        {
            if (control.controlArgs.type == Parameters.FrameControl_Type_PopOver)
            {
                // send popover to back
                popOverControl.SendToBack(control);
            }
        }

        public void InsertAbove(FrameControl control, String inName)
        {
            if (control.controlArgs.type == Parameters.FrameControl_Type_PopOver)
            {
                popOverControl.InsertAbove(control, inName);
            }
        }

        public void InsertBelow(FrameControl control, String inName)
        {
            if (control.controlArgs.type == Parameters.FrameControl_Type_PopOver)
            {
                popOverControl.InsertBelow(control, inName);
            }
        }

        /// <summary>
        /// The popover methods from here on forward without checking the control type.
        /// </summary>
        public void InsertPopoverAbovePopover(FrameControl control, String inNameA, String inNameB)
        {
            popOverControl.InsertPopoverAbovePopover(control, inNameA, inNameB);
        }

        public void InsertPopoverBelowPopover(FrameControl control, String inNameA, String inNameB)
        {
            popOverControl.InsertPopoverBelowPopover(control, inNameA, inNameB);
        }

        public void BringPopoverToFront(FrameControl control, String inName)
        {
            popOverControl.BringPopoverToFront(control, inName);
        }

        public void SendPopoverToBack(FrameControl control, String inName)
        {
            popOverControl.SendPopoverToBack(control, inName);
        }

        /// <summary>
        /// Builds a new list on each call in a fixed order: main frame, top, bottom, then popovers.
        /// Frames that are null are skipped, so the count ranges from zero upward.
        /// </summary>
        internal List<FrameControl> GetAllFrameControls()
        {
            List<FrameControl> res = new List<FrameControl>();

            if (mainFrame != null)
            {
                res.Add(mainFrame);
            }

            if (TopFrame != null)
            {
                res.Add(TopFrame);
            }

            if (BottomFrame != null)
            {
                res.Add(BottomFrame);
            }

            if (popOverControl != null)
            {
                List<FrameControl> list = popOverControl.GetAllPopOvers();
                foreach (var popOver in list)
                {
                    res.Add(popOver);
                }
            }

            return res;
        }
    }
}
