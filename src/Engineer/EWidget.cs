/*
 * Represents one running web-app widget: its package metadata, its place in the visual tree, its
 * window history and the hand-off of data between it and the widget that opened it.
 * SetDisplayComponents attaches a collapsed WidgetControl under the shared root grid, and start
 * then opens the first window at the home page. Once that page loads, the widget is shown, with an
 * animation from the opener's window unless it is the main widget. For a child widget,
 * SetWidgetStartInfo records the opener and the animation before start. FinishCurrentWidget later
 * runs the reverse animation, closes the widget, raises OnFinishCallback to the opener and clears
 * the start state.
 */
using System;
using Windows.Storage;
using System.IO;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml;
using TelmeTia.Engineer.WindowControl;
using TelmeTia.Utilities;
using TelmeTia.Platform;
using Newtonsoft.Json;

namespace TelmeTia.Engineer
{
    public class EWidget
    {
        internal const int F_WWIDGET_NO_OBFUSCATION = 0;
        internal const int F_WWIDGET_OBFUSCATION = 1;

        internal const int F_WWIDGET_SPACEWIDGET = 0;
        internal const int F_WWIDGET_MAINWIDGET = 1;
        internal const int F_WWIDGET_OTHERSWIDGET = 2;
        internal const int F_WWIDGET_TMPWIDGET = 3;
        internal const int F_WWIDGET_PLUGINWIDGET = 4;

        internal const int WIDGETREPORT_SPACESTATUS_OPEN = 1;
        internal const int WIDGETREPORT_SPACESTATUS_EXTEN_OPEN = 2;

        private const string ISO_WIDGET_PHOTO_DIR = "photo";
        private const string ISO_WIDGET_VIDEO_DIR = "video";
        private const string ISO_WIDGET_DATA_DIR = "data";
        private const string ISO_WIDGET_AUDIO_DIR = "audio";
        private const string ISO_WIDGET_MYSPACE_DIR = "myspace";

        private const string WIDGET_MAIN_WINDOW_NAME = "root";

        /// <summary>
        /// Null until SetDisplayComponents runs; widgetOpenCallback dereferences it on both the old
        /// and the new widget, so each must have had its display components set.
        /// </summary>
        public WidgetControl widgetRootVisual;
        public FrameworkElement MySpaceBtn;
        public FrameworkElement windowsVisual;

        public EWindowsHistory windowsHistory;
        public EWidgetOne widgetOne;

        /// <summary>
        /// Raised at most once per close, then cleared in widgetCloseCallback, so a handler must be
        /// re-added for every launch.
        /// </summary>
        public event EventHandler<EventWidgetResult> OnFinishCallback;
        /// <summary>
        /// One-shot: cleared after the first load-complete notification, so later page loads in the
        /// main frame do not raise it again.
        /// </summary>
        public event EventHandler<EventWidgetStarted> OnStartedCallback;

        /// <summary>
        /// Launch state: set by SetWidgetStartInfo (and inResultInfo by FinishCurrentWidget), read
        /// during the open and close animations, and reset to null or zero once the widget has
        /// closed.
        /// </summary>
        private EWidget parentWidget;
        private string inInfo;
        private string inForResult;
        private int inAnimId;
        private int inAnimDuration;
        private string inResultInfo;
        private bool _isMainWidget = false;
        private bool _isMySpaceWidget = false;
        private string _widgetOneId;
        private string _widgetId;
        private string _appId;
        private string _ver;
        private string _channelCode;
        private string _imei;
        private string _md5Code;
        private string _widgetName;
        private string _iconPath;
        private string _widgetPath;
        private string _indexUrl;
        private int _obfuscation;
        private int _wgtType;
        private string _logServerIp;
        private string _updateUrl;
        private bool _showMySpace;
        private string _description;
        private string _email;
        private string _author;
        private string _license;
        private int _orientation;
        private int _openAdStatus;
        private int _preload;

        public bool isMainWidget
        {
            get { return _isMainWidget; }
            set { _isMainWidget = value; }
        }

        public bool isMySpaceWidget
        {
            get { return _isMySpaceWidget; }
            set { _isMySpaceWidget = value; }
        }

        public string widgetOneId
        {
            get { return _widgetOneId; }
            set { _widgetOneId = value; }
        }

        public string widgetId
        {
            get { return _widgetId; }
            set { _widgetId = value; }
        }

        public string appId
        {
            get { return _appId; }
            set { _appId = value; }
        }

        public string ver
        {
            get { return _ver; }
            set { _ver = value; }
        }

        public string channelCode
        {
            get { return _channelCode; }
            set { _channelCode = value; }
        }

        public string imei
        {
            get { return _imei; }
            set { _imei = value; }
        }

        public string md5Code
        {
            get { return _md5Code; }
            set { _md5Code = value; }
        }

        public string widgetName
        {
            get { return _widgetName; }
            set { _widgetName = value; }
        }

        public string iconPath
        {
            get { return _iconPath; }
            set { _iconPath = value; }
        }

        public string widgetPath
        {
            get { return _widgetPath; }
            set { _widgetPath = value; }
        }

        public string indexUrl
        {
            get { return _indexUrl; }
            set { _indexUrl = value; }
        }

        public int obfuscation
        {
            get { return _obfuscation; }
            set { _obfuscation = value; }
        }

        public int wgtType
        {
            get { return _wgtType; }
            set { _wgtType = value; }
        }

        public string logServerIp
        {
            get { return _logServerIp; }
            set { _logServerIp = value; }
        }

        public string updateUrl
        {
            get { return _updateUrl; }
            set { _updateUrl = value; }
        }

        public bool showMySpace
        {
            get { return _showMySpace; }
            set { _showMySpace = value; }
        }

        public string description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string email
        {
            get { return _email; }
            set { _email = value; }
        }

        public string author
        {
            get { return _author; }
            set { _author = value; }
        }

        public string license
        {
            get { return _license; }
            set { _license = value; }
        }

        public int orientation
        {
            get { return _orientation; }
            set { _orientation = value; }
        }

        public int openAdStatus
        {
            get { return _openAdStatus; }
            set { _openAdStatus = value; }
        }

        public int preload
        {
            get { return _preload; }
            set { _preload = value; }
        }

        /// <summary>
        /// windowsHistory is always created, but widgetOne stays null here; SetDisplayComponents,
        /// SetWidgetStartInfo and FinishCurrentWidget all dereference it, so it must be assigned
        /// before those are called.
        /// </summary>
        public EWidget()
        {
            this.windowsHistory = new EWindowsHistory();
        }
        
        public EWidget(EWidgetOne wgtone)
        {
            this.windowsHistory = new EWindowsHistory();
            this.widgetOne = wgtone;
        }

        /// <summary>
        /// Returns indexUrl as given when it contains ":/" or ":\", treating it as already
        /// absolute. Otherwise it is appended to widgetPath. A blank indexUrl or "#" falls back to
        /// "index.html".
        /// </summary>
        public string GetHomePage()
        {
            string homeIndex;
            if ((indexUrl == "#") || string.IsNullOrWhiteSpace(indexUrl))
            {
                homeIndex = "index.html";
            }
            else
            {
                homeIndex = indexUrl;
            }

            if (homeIndex.Contains(":/") || homeIndex.Contains(":\\"))
            {
                return homeIndex;
            }

            // Plain concatenation with no separator added, so widgetPath must already end with
            // one.
            return this.widgetPath + homeIndex;
        }
               
        /// <summary>
        /// Does nothing when the button has not been taken from the widget control yet, i.e. before
        /// SetDisplayComponents.
        /// </summary>
        public void SetMySpaceButtonVisual(bool flag)
        {
            if (this.MySpaceBtn == null)
                return;
           
            if (flag)
            {
                this.MySpaceBtn.Visibility = Visibility.Visible;
            }
            else
            {
                this.MySpaceBtn.Visibility = Visibility.Collapsed;
            } 
        }

        /// <summary>
        /// Builds the widget's container, adds it collapsed to the root grid and keeps references
        /// to the control's button and window host. Any exception is caught and discarded, which
        /// leaves widgetRootVisual, MySpaceBtn and windowsVisual null if it fails early.
        /// </summary>
        public void SetDisplayComponents()
        {
            try
            {
                Grid widgetVisual = widgetOne.GetRootVisual();
                this.widgetRootVisual = new WidgetControl(this);
                this.widgetRootVisual.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch;
                this.widgetRootVisual.VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch;
                this.widgetRootVisual.Margin = new Thickness(0, 0, 0, 0);
                // Starts hidden; it becomes visible only in widgetOpenCallback after the home page
                // has loaded.
                this.widgetRootVisual.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                widgetVisual.Children.Add(this.widgetRootVisual);

                this.MySpaceBtn = widgetRootVisual.buttonVisual;
                this.windowsVisual = widgetRootVisual.windowsVisual;
               

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Creates the shared root directories first, since the per-app folders sit beneath
        /// ISO_APPS_ROOT_DIR. Exceptions are discarded, so a failure part-way leaves the
        /// directories that were already created.
        /// </summary>
        public void CreateSandboxPath()
        {
            try
            {
                FileSystem.CreateDir(EWidgetsMgr.ISO_APPS_ROOT_DIR);
                FileSystem.CreateDir(EWidgetsMgr.ISO_WIDGETAPP_ROOT_DIR);
                FileSystem.CreateDir(EWidgetsMgr.ISO_WIDGETS_ROOT_DIR);
                FileSystem.CreateDir(EWidgetsMgr.ISO_BOX_ROOT_DIR);

                // With a blank appId only the shared roots are created, and no per-app photo,
                // audio, video or data folders.
                if (!string.IsNullOrWhiteSpace(this.appId))
                {
                    string appPath = Path.Combine(EWidgetsMgr.ISO_APPS_ROOT_DIR, this.appId);
                    FileSystem.CreateDir(appPath);

                    string photoPath = Path.Combine(appPath, ISO_WIDGET_PHOTO_DIR);
                    FileSystem.CreateDir(photoPath);

                    string audioPath = Path.Combine(appPath, ISO_WIDGET_AUDIO_DIR);
                    FileSystem.CreateDir(audioPath);

                    string videoPath = Path.Combine(appPath, ISO_WIDGET_VIDEO_DIR);
                    FileSystem.CreateDir(videoPath);

                    string dataPath = Path.Combine(appPath, ISO_WIDGET_DATA_DIR);
                    FileSystem.CreateDir(dataPath);

                    // The myspace folder is made only for the main widget.
                    if (isMainWidget)
                    {
                        string mySpacePath = Path.Combine(appPath, ISO_WIDGET_MYSPACE_DIR);
                        FileSystem.CreateDir(mySpacePath);
                    }
                }
            }
            catch (Exception Ex)
            {

            }

        }

        #region Window Operate API
        public EWindow GetWindowParent(EWindow win)
        {
            return this.windowsHistory.GetWindowParent(win);
        }

        public Boolean CanGoBack()
        {
            if (this.windowsHistory.CanGoBack())
            {
                return true;
            }

            return false;
        }

        public void GoBack()
        {
            this.windowsHistory.GoBack();
        }
        #endregion

        /// <summary>
        /// Opens the home-page window, subscribes to its load-complete notification and then
        /// applies showMySpace to the button.
        /// </summary>
        public void start()
        {
            string homepage = this.GetHomePage();
            EWindow mainWin = new EWindow(this, homepage);
            mainWin.start();
            mainWin.mainFrame.loadCompleteCB += mainFrame_loadWidgetCompleteCB;
            this.SetMySpaceButtonVisual(this.showMySpace);
        }

        /// <summary>
        /// Runs when the main frame finishes loading. A child widget animates from the opener's
        /// current window to its own window, while the main widget is simply shown. Either way
        /// widgetOpenCallback does the visibility swap. For a non-main widget, parentWidget must
        /// have been set by SetWidgetStartInfo, or this dereferences null.
        /// </summary>
        void mainFrame_loadWidgetCompleteCB(FrameControl control, int res)
        {
            if (!this.isMainWidget)
            {
				//其他widget 启动后 启动动画
                AnimalHelper.start(this.parentWidget.windowsHistory.GetCurrent(), control.window, this.inAnimId, this.inAnimDuration, widgetOpenCallback);
			}
            else
            {
                // No old window is passed, so nothing is collapsed; only this widget becomes
                // visible.
                widgetOpenCallback(null, windowsHistory.GetCurrent());
            }

		     if (OnStartedCallback != null)
			{
				EventWidgetStarted e = new EventWidgetStarted(res);
				OnStartedCallback(this, e);
				OnStartedCallback = null;
			}

        }
     
        /// <summary>
        /// Used as the completion step of the open animation: hides the outgoing widget's
        /// container, if any, and shows the incoming one.
        /// </summary>
        public void widgetOpenCallback(EWindow oldWin,EWindow newWin)
        {
            if (oldWin != null)
            {
                oldWin.widget.widgetRootVisual.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            }
            newWin.widget.widgetRootVisual.Visibility = Windows.UI.Xaml.Visibility.Visible;
        }

        /// <summary>
        /// Animation id and duration arrive as text; anything int.TryParse rejects becomes 0, e.g.
        /// "300" gives 300 and "" or "abc" gives 0. The opener is taken as whichever widget is
        /// current at the moment of the call, so this must run before the new widget becomes
        /// current.
        /// </summary>
        public void SetWidgetStartInfo(string info, string forResult, string animId, string animDuration)
        {
            if (!int.TryParse(animId, out this.inAnimId))
            {
                this.inAnimId = 0;
            }

            if (!int.TryParse(animDuration, out this.inAnimDuration))
            {
                this.inAnimDuration = 0;
            }

            this.inInfo = info;
            this.inForResult = forResult;
            this.parentWidget = this.widgetOne.widgetsMgr.currentWidget;
        }

        /// <summary>
        /// Completion step of the closing animation. The order matters: the manager releases the
        /// widget first, then the opener is notified with the callback name and result text, and
        /// only after that is the launch state cleared, because the event still needs parentWidget
        /// and inForResult.
        /// </summary>
        public void widgetCloseCallback(EWindow oldWin, EWindow newWin)
        {
            //释放widget
            this.widgetOne.widgetsMgr.CloseWidget(this);

            EventWidgetResult e = new EventWidgetResult(this.inForResult, this.inResultInfo);
            if (this.OnFinishCallback != null)
            {
                // The sender passed to handlers is the opener, not the closing widget.
                this.OnFinishCallback(this.parentWidget, e);
                this.OnFinishCallback = null;
            }

            this.parentWidget = null;
            this.inInfo = null;
            this.inForResult = null;
            this.inAnimId = 0;
            this.inAnimDuration = 0;
            this.inResultInfo = null;
        }

        /// <summary>
        /// Animates from this widget's current window back to the opener's current window, then
        /// calls widgetCloseCallback.
        /// </summary>
        internal void widgetFinishAnimal()
        {
            AnimalHelper.start(this.windowsHistory.GetCurrent(), this.parentWidget.windowsHistory.GetCurrent(), this.inAnimId, this.inAnimDuration, widgetCloseCallback);
        }

        /// <summary>
        /// The main widget can never be finished. Any other widget closes only when the manager
        /// allows it, and the result text is kept for widgetCloseCallback to pass to the opener.
        /// </summary>
        public void FinishCurrentWidget(string resultInfo)
        {
            if (this.isMainWidget)
                return;

            if (this.widgetOne.widgetsMgr.CanWidgetClose(this))
            {
                this.inResultInfo = resultInfo;
                widgetFinishAnimal();
            }

        }

        /// <summary>
        /// Delivers a child widget's result to the given widget's page by evaluating script on the
        /// browser's dispatcher thread. As an async void method it cannot be awaited, and callers
        /// see none of its exceptions.
        /// </summary>
        public async void HandleWidgetFinishCallback(EWidget widget, EventWidgetResult result)
        {
            await widget.windowsHistory.GetCurrent().mainFrame.Browser.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal,delegate {

                // The typeof guard means nothing is called when the page has not defined
                // uexWidget.cbStartWidget as a function.
                string script = "if(typeof(eval(";
                script += "uexWidget.cbStartWidget";
                script += "))=='function') ";
                script += "uexWidget.cbStartWidget";
                script += "(";
                // JsonConvert.ToString with a single-quote delimiter turns the value into a
                // quoted, escaped JavaScript string literal, so quotes in the text cannot break
                // the script.
                script += JsonConvert.ToString(result.ResultCallback, '\'');
                script += ","; 
                // ResultInfo is first serialized to JSON and then quoted, so the page gets the
                // JSON as a string, not as an object.
                script += JsonConvert.ToString(JsonHelper.Serialize(result.ResultInfo), '\'');
                script += ");";

                widget.windowsHistory.GetCurrent().mainFrame.Browser.InvokeScript("eval", new string[] { script });

            });       
        }

        /// <summary>
        /// Returns the info passed by the opener in SetWidgetStartInfo, or null once the widget has
        /// closed or for a widget started without it.
        /// </summary>
        public string GetOpenerInfo()
        {
            return this.inInfo;
        }
         
    }

}
