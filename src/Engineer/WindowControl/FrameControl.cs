/*
 * Hosts one WebView page for a window, popover, sibling or ad and connects it to the native layer.
 * Each constructor turns its opening parameters into a start address, an optional query string and
 * optional inline HTML, then createBrowser builds the WebView hidden and wires its events. Loaded
 * navigates once, and LoadCompleted injects scripts, reports OAuth results to the parent, fires
 * uexOnload and then the load callback. Page commands arrive through ScriptNotify and go to
 * ENativeMgr. Animations must be driven in order: BeginAnimition, then the Set/Make calls, then
 * CommitAnimition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

// The User Control item template is documented at http://go.microsoft.com/fwlink/?LinkId=234236

namespace TelmeTia.Engineer.WindowControl
{
    /// <summary>
    /// Receives the control that finished and either
    /// EUExConstants.Constant_CallbackIntValue_Success or Constant_CallbackIntValue_Failed.
    /// </summary>
    public delegate void LoadCompleteCallback(FrameControl control, int result);

    public sealed partial class FrameControl : UserControl
    {
        
        /// <summary>
        /// Inline HTML that Loaded passes through FileSystem.GetHtmlForBrowserNavigate; null
        /// whenever the source type is URL only.
        /// </summary>
        public string data { get; set; }
        /// <summary>
        /// Set only at the end of LoadCompleted, so a Loaded event arriving before the first load
        /// completes still navigates again.
        /// </summary>
        private Boolean IsBrowserInitialized;
        /// <summary>
        /// Built in createBrowser around the same WebView; ScriptNotify hands every parsed command
        /// to it.
        /// </summary>
        private ENativeMgr nativeManager;
        public EWindow window;
        /// <summary>
        /// Set by code outside this class; the OAuth report for popovers and relative-path
        /// resolution in GetActualUri and GetActualUrl both read it.
        /// </summary>
        public FrameControl parentControl;
        /// <summary>
        /// Address without its query part; null when the page comes only from inline data.
        /// </summary>
        private string startUrl;
        /// <summary>
        /// Text after the first '?', without the '?'; stays null when there is no query or the
        /// address ends with '?'.
        /// </summary>
        private string UrlParams;
        /// <summary>
        /// Updated on each completed load that has a Source; child controls resolve relative
        /// addresses against the directory of this value.
        /// </summary>
        public string currentUrl;
        internal Parameters controlArgs;
        /// <summary>
        /// Cleared after the first success or failure report, so each subscription set fires at
        /// most once per load outcome.
        /// </summary>
        private LoadCompleteCallback loadCompleteHandler;
        private WebView UexBrowser;
        public string WgtPath = "";

        /// <summary>
        /// Handlers added after a report has cleared the delegate are kept and called by the next
        /// completed or failed navigation.
        /// </summary>
        public event LoadCompleteCallback loadCompleteCB
        {
            add { loadCompleteHandler += value; }
            remove { loadCompleteHandler -= value; }
        }

        /// <summary>
        /// Looks the element up by name on every call; the cast throws if the named element is not
        /// a Grid.
        /// </summary>
        public Grid _LayoutRoot
        {
            get { return (Grid)FindName("LayoutRoot"); }
        }

        public WebView Browser
        {
            get { return UexBrowser; }
        }

        /// <summary>
        /// Splits the ad address at the first '?'. Example: "ad/index.html?id=7" gives startUrl
        /// "ad/index.html" and UrlParams "id=7", while "ad/index.html" or "ad/index.html?" is kept
        /// whole with UrlParams null.
        /// </summary>
        public FrameControl(EWindow win, EUEx.EAdOpenParams parameters)
        {
            controlArgs = new Parameters(parameters);
            window = win;
            string address = controlArgs.url;
            int queryStart = address.IndexOf('?');
            if (queryStart == -1 || address.EndsWith("?"))
            {
                startUrl = address;
            }
            else
            {
                startUrl = address.Substring(0, queryStart);
                UrlParams = address.Substring(queryStart + 1);
            }
            data = null;
            createBrowser();
        }

        /// <summary>
        /// Chooses what to load from controlArgs.dataType: URL only, inline data only, or both; any
        /// other value is handled like URL only.
        /// </summary>
        public FrameControl(EWindow win, EUEx.EPopOverOpenParams parameters)
        {
            controlArgs = new Parameters(parameters);
            window = win;
            string address = controlArgs.url;
            string inlineData = controlArgs.data;
            if (controlArgs.dataType == EUEx.EUExConstants.Constant_UexWindowSourceType_Url)
            {
                int queryStart = address.IndexOf('?');
                if (queryStart == -1 || address.EndsWith("?"))
                {
                    startUrl = address;
                }
                else
                {
                    startUrl = address.Substring(0, queryStart);
                    UrlParams = address.Substring(queryStart + 1);
                }
                data = null;
            }
            else if (controlArgs.dataType == EUEx.EUExConstants.Constant_UexWindowSourceType_Data)
            {
                // No address is kept here, so Loaded navigates to the wrapped inline HTML instead.
                startUrl = null;
                data = inlineData;
            }
            else if (controlArgs.dataType == EUEx.EUExConstants.Constant_UexWindowSourceType_UrlAndData)
            {
                int queryStart = address.IndexOf('?');
                if (queryStart == -1 || address.EndsWith("?"))
                {
                    startUrl = address;
                }
                else
                {
                    startUrl = address.Substring(0, queryStart);
                    UrlParams = address.Substring(queryStart + 1);
                }
                // Both the split address and the inline HTML are kept; Loaded acts only on the URL
                // and data types, so neither triggers navigation there.
                data = inlineData;
            }
            else {
                // Unrecognised source types fall back to URL behaviour and drop any inline data.
                int queryStart = address.IndexOf('?');
                if (queryStart == -1 || address.EndsWith("?"))
                {
                    startUrl = address;
                }
                else
                {
                    startUrl = address.Substring(0, queryStart);
                    UrlParams = address.Substring(queryStart + 1);
                }
                data = null;
            }
            createBrowser();
        }

        /// <summary>
        /// Same selection as the popover constructor; inType is passed on to Parameters together
        /// with the sibling parameters.
        /// </summary>
        public FrameControl(EWindow win, EUEx.ESlibingOpenParams parameters, int inType)
        {
            controlArgs = new Parameters(parameters,inType);
            window = win;
            string address = controlArgs.url;
            string inlineData = controlArgs.data;
            if (controlArgs.dataType == EUEx.EUExConstants.Constant_UexWindowSourceType_Url)
            {
                int queryStart = address.IndexOf('?');
                if (queryStart == -1 || address.EndsWith("?"))
                {
                    startUrl = address;
                }
                else
                {
                    startUrl = address.Substring(0, queryStart);
                    UrlParams = address.Substring(queryStart + 1);
                }
                data = null;
            }
            else if (controlArgs.dataType == EUEx.EUExConstants.Constant_UexWindowSourceType_Data)
            {
                startUrl = null;
                data = inlineData;
            }
            else if (controlArgs.dataType == EUEx.EUExConstants.Constant_UexWindowSourceType_UrlAndData)
            {
                int queryStart = address.IndexOf('?');
                if (queryStart == -1 || address.EndsWith("?"))
                {
                    startUrl = address;
                }
                else
                {
                    startUrl = address.Substring(0, queryStart);
                    UrlParams = address.Substring(queryStart + 1);
                }
                data = inlineData;
            }
            else {
                int queryStart = address.IndexOf('?');
                if (queryStart == -1 || address.EndsWith("?"))
                {
                    startUrl = address;
                }
                else
                {
                    startUrl = address.Substring(0, queryStart);
                    UrlParams = address.Substring(queryStart + 1);
                }
                data = null;
            }
            createBrowser();
        }

        /// <summary>
        /// Unlike the other constructors, this one has no separate UrlAndData branch: that type
        /// lands in the final else, which keeps the address and drops the inline data.
        /// </summary>
        public FrameControl(EWindow win, EUEx.EWindowOpenParams parameters, int inType)
        {
            window = win;
            controlArgs = new Parameters(parameters,inType);
            string address = controlArgs.url;
            string inlineData = controlArgs.data;
            if (controlArgs.dataType == EUEx.EUExConstants.Constant_UexWindowSourceType_Url)
            {
                int queryStart = address.IndexOf('?');
                if (queryStart == -1 || address.EndsWith("?") || address.StartsWith("http://") || address.StartsWith("https://"))
                {
                    startUrl = address;
                }
                else
                {
                    startUrl = address.Substring(0, queryStart);
                    UrlParams = address.Substring(queryStart + 1);
                }
                data = null;
            }
            else if (controlArgs.dataType == EUEx.EUExConstants.Constant_UexWindowSourceType_Data)
            {
                startUrl = null;
                data = inlineData;
            }
            else
            {
                int queryStart = address.IndexOf('?');
                if (queryStart == -1 || address.EndsWith("?"))
                {
                    startUrl = address;
                }
                else
                {
                    startUrl = address.Substring(0, queryStart);
                    UrlParams = address.Substring(queryStart + 1);
                }
                data = null;
            }
            createBrowser();
        }

        /// <summary>
        /// Runs once at the end of every constructor, after startUrl and data are set. Any
        /// exception in these steps is caught and dropped, so the control can exist without a
        /// browser or native manager.
        /// </summary>
        private void createBrowser()
        {
            try
            {
                // The XAML must be loaded first, because LayoutRoot is used further down to host
                // the WebView.
                this.InitializeComponent();
                UexBrowser = new WebView();
                UexBrowser.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch;
                UexBrowser.VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch;
                UexBrowser.Loaded += UexBrowser_Loaded;
                UexBrowser.Unloaded += UexBrowser_Unloaded;
                UexBrowser.ScriptNotify += UexBrowser_ScriptNotify;
                UexBrowser.LoadCompleted += UexBrowser_LoadCompleted;
                UexBrowser.NavigationFailed += UexBrowser_NavigationFailed;

                List<Uri> uriList = new List<Uri>();
                // Only pages under these two URIs may raise ScriptNotify, which is the channel
                // used to send commands to nativeManager.
                uriList.Add(new Uri("ms-appx-web:///widget\\"));
                uriList.Add(new Uri("uex:\\\\"));
                Browser.AllowedScriptNotifyUris = uriList;
                // The view stays invisible until LoadCompleted sets Opacity back to 1 after the
                // page scripts are injected.
                UexBrowser.Opacity = 0;

                LayoutRoot.Children.Add(UexBrowser);
                // Created last, after the WebView exists and is placed in the tree, because the
                // manager is given a reference to that WebView.
                nativeManager = new ENativeMgr(ref UexBrowser);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Unescapes the notification text and parses it into a command; text that
        /// CommandParse.Parse rejects with null is ignored, and anything else runs with this
        /// control as the caller.
        /// </summary>
        private void UexBrowser_ScriptNotify(object sender, NotifyEventArgs e)
        {
            String s = Uri.UnescapeDataString(e.Value);
            
            Utilities.CommandParse cp = Utilities.CommandParse.Parse(s);
            if (cp == null)
            {
                return;
            }
            nativeManager.ProcessCommand(cp, this);
        }

        /// <summary>
        /// The load callback fires at most once. Clearing loadCompleteHandler means a later success
        /// or failure on the same control reports nothing.
        /// </summary>
        private void UexBrowser_NavigationFailed(object sender, WebViewNavigationFailedEventArgs e)
        {
            if (loadCompleteHandler != null)
            {
                loadCompleteHandler(this, EUEx.EUExConstants.Constant_CallbackIntValue_Failed);
                loadCompleteHandler = null;
            }
        }

        /// <summary>
        /// Returns 1 when the page is scrolled to the top, 2 when it is at the bottom, and 0
        /// otherwise. It reads four page metrics through script and compares the control's aspect
        /// ratio with the page viewport's ratio.
        /// </summary>
        private int IsScrollToTopOrBottom()
        {
            double scrollTop = GetScrollTop();
            if (scrollTop == 0d) //is it scroll at top
            {
                return 1;
            }
            double actualWidth = Browser.ActualWidth;
            double actualHeight = Browser.ActualHeight;
            // Height over width of the control; for example, 480 by 800 gives 1.667.
            double zoom = actualHeight / actualWidth;
            double clientWidth = GetClientWidth();
            double clientHeight = GetClientHeight();
            double clientZoom = clientHeight / clientWidth;
            double scrollHeight = GetScrollHeight();
            // When the control is relatively narrower than the viewport, the viewport height is
            // used directly. Example: scrollHeight 2000, scrollTop 1400 and clientHeight 600 leave
            // 0, which is below 1, so the result is 2.
            if (zoom < clientZoom)
            {
                if (scrollHeight - scrollTop - clientHeight < 1d)
                {
                    return 2; // scroll to bottom
                }
            }
            else
            {
                // Otherwise the visible page height is estimated as clientWidth times the
                // control's ratio, and anything under one pixel left below counts as the bottom.
                double remaining = scrollHeight - scrollTop - (clientWidth * zoom);
                if (remaining < 1d)
                {
                    return 2; // scroll to bottom
                }
            }
            return 0;
        }

        /// <summary>
        /// Viewport width from the first non-zero source among innerWidth, documentElement and
        /// body, returned as a string.
        /// </summary>
        private double GetClientWidth()
        {
            string str = Browser.InvokeScript("eval", new string[] { "(function(){return (window.innerWidth || document.documentElement.clientWidth || document.body.clientWidth).toString();})();" });
            // double.Parse uses the current culture and throws if the script returns non-numeric
            // text.
            return double.Parse(str);
        }

        private double GetClientHeight()
        {
            string str = Browser.InvokeScript("eval", new string[] { "(function(){return (window.innerHeight || document.documentElement.clientHeight || document.body.clientHeight).toString();})();" });
            return double.Parse(str);
        }

        private double GetScrollHeight()
        {
            string str = Browser.InvokeScript("eval", new string[] { "(function(){return document.documentElement.scrollHeight.toString();})();" });
            return double.Parse(str);
        }

        private double GetScrollTop()
        {
            string str = Browser.InvokeScript("eval", new string[] { "(function(){return document.documentElement.scrollTop.toString();})();" });
            return double.Parse(str);
        }

        /// <summary>
        /// Calls uexWindow.onBounceStateChange only if the page defines it, passing both values as
        /// quoted strings. Example: type 0 and status 1 produce "...onBounceStateChange('0','1');".
        /// </summary>
        private void ReportBounceEvent(int type, int status)
        {
            string str = "if(typeof(";
            str += "uexWindow.onBounceStateChange";
            str += ")=='function') ";
            str += "uexWindow.onBounceStateChange";
            str += "('";
            str += type;
            str += "','";
            str += status;
            str += "');";
            Browser.InvokeScript("eval", new string[] { str });
        }

        internal void SetBounce(bool flag)
        {
        }

        private Boolean TopNotifyBounceEvent = false;
        private Boolean BottomNotifyBounceEvent = false;

        /// <summary>
        /// Type 0 records the top edge and type 1 the bottom edge; status 1 turns that edge on, any
        /// other status turns it off, and other types change nothing.
        /// </summary>
        internal void NotifyBounceEvent(int type, int status)
        {
            if (type == 0)
            {
                if (status == 1)
                {
                    TopNotifyBounceEvent = true;
                }
                else
                {
                    TopNotifyBounceEvent = false;
                }
            }
            else if (type == 1)
            {
                if (status == 1)
                {
                    BottomNotifyBounceEvent = true;
                }
                else
                {
                    BottomNotifyBounceEvent = false;
                }
            }
        }

        /// <summary>
        /// Called from LoadCompleted right after MitaNexJS is evaluated, and writes the platform
        /// name and version into uexWidgetOne.
        /// </summary>
        private void PropertyUpdate()
        {
            string s = string.Format("uexWidgetOne.platformName = \"{0}\"; uexWidgetOne.platformVersion = \"{1}\";", Platform.PhoneInfo.platformName, Platform.PhoneInfo.platformVersion);
            Browser.InvokeScript("eval", new string[] { s });
        }

        /// <summary>
        /// Starts the first navigation. Only the URL and data source types navigate here. Because
        /// the method is async void, any exception, including one from the awaits, is caught by the
        /// handler below.
        /// </summary>
        private async void UexBrowser_Loaded(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree; once a load has
            // completed, it must not restart navigation.
            if (IsBrowserInitialized)
                return;
            try
            {
                if (controlArgs.dataType == EUEx.EUExConstants.Constant_UexWindowSourceType_Url)
                {
                    // When this flag bit is set, the page file is not navigated to directly. It is
                    // decoded by EUExEncrypt.fileDecode and shown as a string.
                    if ((controlArgs.flag & EUEx.EUExConstants.Constant_UexWindowFlag_Obfuscation) == EUEx.EUExConstants.Constant_UexWindowFlag_Obfuscation)
                    {
                        string uri = GetActualUrl(startUrl);
                        // GetActualUrl yields an ms-appx form for file access. If no file exists
                        // at that path, nothing is navigated and LoadCompleted never runs.
                        if (await Platform.FileSystem.isFileExistByPath(uri))
                        {
                            string str = await EUEx.EUExEncrypt.fileDecode(uri);
                            string html = str;
                            string resource = Platform.FileSystem.GetHtmlForBrowserNavigate(html);
                            UexBrowser.NavigateToString(resource);
                        }
                    }
                    else
                    {
                        // Direct navigation needs the ms-appx-web form produced by GetActualUri
                        // rather than the file path form.
                        Uri uri = GetActualUri(startUrl);
                        UexBrowser.Navigate(uri);
                    }
                }
                else if (controlArgs.dataType == EUEx.EUExConstants.Constant_UexWindowSourceType_Data)
                {
                    // Inline data is wrapped by the platform helper before NavigateToString.
                    string html = Platform.FileSystem.GetHtmlForBrowserNavigate(data);
                    UexBrowser.NavigateToString(html);
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void UexBrowser_Unloaded(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs after each navigation. It injects the bridge script, handles OAuth or ad hooks by
        /// control type, records currentUrl, fires uexOnload and reports success once. The two try
        /// blocks are separate so that a failed injection does not stop the later steps, and the
        /// last two statements run even if both blocks fail.
        /// </summary>
        private void UexBrowser_LoadCompleted(object sender, Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            try
            {
                string attachScript = EWidgetOne.MitaNexJS;
                // Injects the MitaNexJS script into the page; PropertyUpdate must follow it.
                UexBrowser.InvokeScript("eval", new string[] { attachScript });
                PropertyUpdate();
            }
            catch (Exception ex) {
            }

            // Each completed navigation with a Source goes through these OAuth, ad and currentUrl
            // steps again, not just the first one.
            try {
                if (Browser.Source != null)
                {
                    if (controlArgs.IsFrameType())
                    {
                        if ((controlArgs.flag & EUEx.EUExConstants.Constant_UexWindowFlag_OAuth) == EUEx.EUExConstants.Constant_UexWindowFlag_OAuth)
                        {
                            // For frame types with the OAuth flag, the new address is reported to
                            // the parent window under this window's name.
                            EWindow win = window.widget.GetWindowParent(window);
                            win.OAuthCallback(window.openParams.wndName, Browser.Source.ToString());
                        }
                    }
                    else
                    {
                        if (controlArgs.type == Parameters.FrameControl_Type_PopOver)
                        {
                            // A popover reports its new address to the control that opened it,
                            // using that parent's name.
                            parentControl.OAuthCallback(parentControl.controlArgs.name, Browser.Source.ToString());
                        }
                        else if (controlArgs.type == Parameters.FrameControl_Type_AD)
                        {
                            try
                            {
                                // These scripts define helpers on the page, and Initialize scans
                                // every anchor. Each href starting with "http" is stored in adURL
                                // and attaches a document-wide click handler, so a click opens the
                                // last link scanned through uexWindow.openAdBrowser.
                                Browser.InvokeScript("eval", new string[] { "var adURL; window.ReactiveURLTag=function() { uexWindow.openAdBrowser(adURL);}" });
                                Browser.InvokeScript("eval", new string[] { "window.ScanURLTag=function(elem) { if (elem.getAttribute('href') != null) { var url = elem.getAttribute('href'); if (url.indexOf('http')==0) { adURL = url; document.attachEvent('onclick', ReactiveURLTag); } } }" });
                                Browser.InvokeScript("eval", new string[] { "window.Initialize=function() { var elems = document.getElementsByTagName('a'); for (var i = 0; i < elems.length; i++) ScanURLTag(elems[i]); }" });
                                // Must run after the three definitions above, because Initialize
                                // calls ScanURLTag and ReactiveURLTag.
                                Browser.InvokeScript("Initialize", new string[0]);
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                    // Child controls resolve their relative addresses against this value.
                    currentUrl = Browser.Source.ToString();
                }

                // Frame types pass their own type number to uexOnload; every other type passes 0.
                if (controlArgs.IsFrameType())
                {
                    string s = "if(typeof(window.uexOnload)=='function') window.uexOnload(";
                    s += controlArgs.type;
                    s += ");";
                    UexBrowser.InvokeScript("eval", new string[] { s });
                }
                else
                {
                    string s ="if(typeof(window.uexOnload)=='function') window.uexOnload(";
                    s += 0;
                    s += ");";
                    UexBrowser.InvokeScript("eval", new string[] { s });
                }
                // Success is reported once. Clearing loadCompleteHandler means later navigations in
                // the same view do not call it again.
                if (loadCompleteHandler != null)
                {
                    loadCompleteHandler(this, EUEx.EUExConstants.Constant_CallbackIntValue_Success);
                    loadCompleteHandler = null;
                }
            }
            catch (Exception ex)
            {
            }
            //for "flash"
            UexBrowser.Opacity = 1;
            // From here on, a repeated Loaded event does not navigate again.
            IsBrowserInitialized = true;
        }

        /// <summary>
        /// Returns the query captured by the constructor, or null if there was none.
        /// </summary>
        public string getUrlQuery()
        {
            return UrlParams;
        }

        private Uri GetActualUri(string str)
        {
            Uri uri = null;
            if (str.StartsWith("ms-appx:///"))
            {
                string url = System.IO.Path.Combine("ms-appx-web:///", str.Substring("ms-appx:///".Length));
                uri = new Uri(url);
            }
            else if (str.StartsWith("ms-appx-web:///"))
            {
                uri = new Uri(str);
            }
            else if ((str.Contains(":/") || str.Contains(":\\"))) {
                // Any string with a scheme-like separator counts as complete, including http,
                // https and drive paths.
                uri = new Uri(str, UriKind.RelativeOrAbsolute);
            }
            else if (parentControl != null)
            {
                // The parent's directory is first mapped into ms-appx-web, so the combined path
                // stays inside the web-visible package area.
                string dirPath = Platform.FileSystem.GetDirFromUrl(parentControl.currentUrl);
                if (dirPath.StartsWith("ms-appx:///"))
                {
                    dirPath = System.IO.Path.Combine("ms-appx-web:///", dirPath.Substring("ms-appx:///".Length));
                }
                else if (!dirPath.StartsWith("ms-appx-web:///") && !dirPath.Contains(":/") && !dirPath.Contains(":\\"))
                {//widget dir use it
                    dirPath = System.IO.Path.Combine("ms-appx-web:///", dirPath);
                }
                string temp = System.IO.Path.Combine(dirPath, str);
                uri = new Uri(temp, UriKind.RelativeOrAbsolute);
            }
            else
            {
                string url = System.IO.Path.Combine("ms-appx-web:///", str);
                uri = new Uri(url, UriKind.RelativeOrAbsolute);
            }
            return uri;
        }

        /// <summary>
        /// Does the reverse of GetActualUri for file access: ms-appx-web directories become
        /// ms-appx. Addresses that already contain ":/" or ":\", and relative paths with no parent,
        /// are returned unchanged.
        /// </summary>
        private string GetActualUrl(string str)
        {
            string uri = null;
            if ((str.Contains(":/") || str.Contains(":\\")))
            {
                uri = str;
            }
            else if (parentControl != null)
            {
                // Uses Path.GetDirectoryName of the parent's currentUrl, not
                // FileSystem.GetDirFromUrl as GetActualUri does.
                string dirPath = System.IO.Path.GetDirectoryName(parentControl.currentUrl);
                if (dirPath.StartsWith("ms-appx-web:///"))
                {
                    dirPath = System.IO.Path.Combine("ms-appx:///", dirPath.Substring("ms-appx-web:///".Length));
                }
                else if (!dirPath.Contains(":/") && !dirPath.Contains(":\\"))
                {//widget dir use it
                    dirPath = System.IO.Path.Combine("ms-appx:///", dirPath);
                }
                uri = System.IO.Path.Combine(dirPath, str);
            }
            else
            {
                uri = str;
            }
            return uri;
        }

        /// <summary>
        /// Prepares text for a single-quoted JavaScript literal. Null stays null, which string
        /// concatenation turns into an empty string.
        /// </summary>
        private static string EscapeScriptString(string value)
        {
            if (value == null)
            {
                return null;
            }
            // Backslashes must be escaped first, or the backslashes added for quotes and line
            // breaks would be doubled. Example: it's becomes it\'s.
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        /// <summary>
        /// Child controls call this on their parent. It runs uexWindow.onOAuthInfo(name, url) with
        /// both values escaped, but only if the page defines it as a function.
        /// </summary>
        public void OAuthCallback(string name, string url)
        {
            string s = "if(typeof(eval(";
            s += "uexWindow.onOAuthInfo";
            s += "))=='function') ";
            s += "uexWindow.onOAuthInfo";
            s += "('";
            s += EscapeScriptString(name);
            s += "','";
            s += EscapeScriptString(url);
            s += "');";
            Browser.InvokeScript("eval", new string[] { s });
        }

        /// <summary>
        /// Reports 0 to uexWindow.onStateChange when the window comes to the foreground and 1 when
        /// it goes to the background. Nothing is called if the handler is undefined or null, and
        /// script errors are dropped.
        /// </summary>
        public void OnStateChangeCallback(bool isForeground)
        {
            try
            {
                if (isForeground)
                {
                    Browser.InvokeScript("eval", new string[] { "if((typeof(uexWindow.onStateChange)!='undefined')&&(uexWindow.onStateChange!=null)){uexWindow.onStateChange(0);}" });
                }
                else
                {
                    Browser.InvokeScript("eval", new string[] { "if((typeof(uexWindow.onStateChange)!='undefined')&&(uexWindow.onStateChange!=null)){uexWindow.onStateChange(1);}" });
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Control size captured by BeginAnimition; it sets the centre of the ScaleTransform and
        /// the divisor for the translateZ scale.
        /// </summary>
        private double browserActualWidth;
        private double browserActualHeight;

        /// <summary>
        /// animation begin
        /// </summary>
        internal void BeginAnimition()
        {
            _storyBoard = null;//set null
            _delay = 0;
            _duration = 250; // default 250ms
            _repeatBehavior = 1; // default 1
            _autoReverse = false; // default false;
            _translateX = 0;
            _translateY = 0;
            _translateZ = 0;
            _scaleX = 0;
            _scaleY = 0;
            _degrees = 0;
            _rotateX = false;
            _rotateY = false;
            _rotateZ = false;
            _alpha = 1; // default 1 (no changes)
            // Measures the control and keeps its current size, so that scale centres and
            // translateZ ratios use the size at the start of the animation.
            Browser.Measure(new Windows.Foundation.Size(Double.MaxValue, Double.MaxValue));
            browserActualHeight = Browser.ActualHeight;
            browserActualWidth = Browser.ActualWidth;
            // A fresh projection and transform group replace any earlier ones. CommitAnimition
            // addresses child [0] as the CompositeTransform and child [1] as the centred
            // ScaleTransform, so this order must not change.
            Browser.Projection = new PlaneProjection() { RotationX = 0, RotationY = 0, RotationZ = 0 };
            Browser.RenderTransform = new TransformGroup { Children = new TransformCollection { new CompositeTransform(), new ScaleTransform { CenterX = browserActualWidth / 2, CenterY = browserActualHeight / 2 } } };
        }

        /// <summary>
        /// animation delay
        /// </summary>
        /// <param name="delay">time in millisecond</param>
        internal void SetAnimitionDelay(int delay)
        {
            // Negative delays are clamped to 0, which CommitAnimition treats as no BeginTime.
            _delay = delay < 0 ? 0 : delay;
        }

        /// <summary>
        /// animation duration 
        /// </summary>
        /// <param name="duration">time in millisecond</param>
        internal void SetAnimitionDuration(int duration)
        {
            // No bounds are applied; CommitAnimition uses this value for rotations and half of it
            // for the other animations.
            _duration = duration;
        }

        /// <summary>
        /// animation curve
        /// </summary>
        /// <param name="curve">type of animation curve</param>
        internal void SetAnimitionCurve(int curve)
        {
            // Values outside 1 to 3 leave the previous easeMode in place. BeginAnimition does not
            // reset easeMode, so a curve carries over to later animations.
            if (curve > 3 || curve < 1)
            {
                return;
            }
            // A new ExponentialEase is created on each accepted call; the matching constant then
            // sets its mode.
            easeMode = new Windows.UI.Xaml.Media.Animation.ExponentialEase();
            // EaseIn EaseOut EaseInOut here supported
            if (curve == EUEx.EUExConstants.Constant_ViewAnimCurveEaseIn)
            {
                easeMode.EasingMode = Windows.UI.Xaml.Media.Animation.EasingMode.EaseIn;
            }
            else if (curve == EUEx.EUExConstants.Constant_ViewAnimCurveEaseOut) {
                easeMode.EasingMode = Windows.UI.Xaml.Media.Animation.EasingMode.EaseOut;
            }
            else if (curve == EUEx.EUExConstants.Constant_ViewAnimaCurveEaseInOut) {
                easeMode.EasingMode = Windows.UI.Xaml.Media.Animation.EasingMode.EaseInOut;
            }
        }

        /// <summary>
        /// animation repeat time
        /// </summary>
        /// <param name="repeatCount">repeat count</param>
        internal void SetAnimitionRepeatCount(int repeatCount)
        {
            // Stored as the total number of plays: 0 or below plays once, and n plays n+1 times,
            // so 2 gives 3 iterations.
            _repeatBehavior = repeatCount <= 0 ? 1 : repeatCount+1;
        }

        /// <summary>
        /// animation auto reverse
        /// </summary>
        /// <param name="autoReverse">whether the animation plays back in reverse</param>
        internal void SetAnimitionAutoReverse(bool autoReverse)
        {
            _autoReverse = autoReverse;
        }

        /// <summary>
        /// animation translation
        /// </summary>
        /// <param name="x">translate X</param>
        /// <param name="y">translate Y</param>
        /// <param name="z">translate Z</param>
        internal void MakeTranslation(int x, int y, int z)
        {
            _translateX = x;
            _translateY = y;
            _translateZ = z;
        }

        /// <summary>
        /// animation scaling
        /// </summary>
        /// <param name="scaleX">scale X axis</param>
        /// <param name="scaleY">scale Y axis</param>
        /// <param name="scaleZ">scale Z axis</param>
        internal void MakeScale(float scaleX, float scaleY, float scaleZ)
        {
            // A non-zero Z factor multiplies both axes. Example: (2, 1, 0.5) stores 1 and 0.5, and
            // a zero Z keeps the given values.
            if (scaleZ != 0.0)
            {
                _scaleX = scaleX * scaleZ;
                _scaleY = scaleY * scaleZ;
            }
            else
            {
                _scaleX = scaleX;
                _scaleY = scaleY;
            }
        }

        /// <summary>
        /// animation rotation
        /// </summary>
        /// <param name="degrees">volume of degrees to rotate</param>
        /// <param name="rotateX">is-X-axis enabled</param>
        /// <param name="rotateY">is-Y-axis enabled</param>
        /// <param name="rotateZ">is-Z-axis enabled</param>
        internal void MakeRotate(int degrees, bool rotateX, bool rotateY, bool rotateZ)
        {
            _degrees = degrees;
            _rotateX = rotateX;
            _rotateY = rotateY;
            _rotateZ = rotateZ;
        }

        /// <summary>
        /// animation alpha
        /// </summary>
        /// <param name="alpha">alpha for control</param>
        internal void MakeAlpha(float alpha)
        {
            // Values outside 0 to 1 become 1, which CommitAnimition treats as no opacity change.
            _alpha = alpha >= 0 && alpha <= 1 ? alpha : 1;
        }

        /// <summary>
        /// Null means the next CommitAnimition will build and start a storyboard; BeginAnimition
        /// resets it to null.
        /// </summary>
        private Storyboard _storyBoard;
        private int _delay;
        /// <summary>
        /// Length in milliseconds, used for rotations; the other animations take half of it.
        /// </summary>
        private int _duration = 250;
        private ExponentialEase easeMode;
        /// <summary>
        /// Total iteration count handed to RepeatBehavior.
        /// </summary>
        private int _repeatBehavior = 1;
        private bool _autoReverse;
        private int _translateX;
        private int _translateY;
        private int _translateZ;
        private float _scaleX;
        private float _scaleY;
        private int _degrees;
        private float _alpha = 1;
        private bool _rotateX;
        private bool _rotateY;
        private bool _rotateZ;

        /// <summary>
        /// Builds one storyboard from the values set since BeginAnimition and starts it. A second
        /// call without BeginAnimition does nothing, because _storyBoard is no longer null.
        /// Exceptions are dropped.
        /// </summary>
        internal void CommitAnimition()
        {
            try
            {
                if (_storyBoard == null)
                {
                    Windows.UI.Xaml.Duration duration = new Windows.UI.Xaml.Duration(TimeSpan.FromMilliseconds(_duration));
                    // Integer division: 250 ms gives 125 ms, and 251 ms also gives 125 ms.
                    Windows.UI.Xaml.Duration halfDuration = new Windows.UI.Xaml.Duration(TimeSpan.FromMilliseconds(_duration / 2));
                    Windows.UI.Xaml.Media.Animation.BeginStoryboard _beginStoryBoard = new BeginStoryboard();
                    _storyBoard = new Storyboard();
                    // The count stored by SetAnimitionRepeatCount is used directly as the number
                    // of iterations.
                    _storyBoard.RepeatBehavior = new Windows.UI.Xaml.Media.Animation.RepeatBehavior(_repeatBehavior);
                    _storyBoard.AutoReverse = _autoReverse;
                    _beginStoryBoard.Storyboard = _storyBoard;

                    // A zero delay leaves BeginTime at its default, so the storyboard starts at
                    // once.
                    if (_delay != 0)
                    {
                        _storyBoard.BeginTime = TimeSpan.FromMilliseconds(_delay);
                    }
                    // _degrees switches rotation on; each enabled axis turns to _degrees.
                    if (_degrees != 0)
                    {
                        if (_rotateX)
                        {
                            var rotationAnimationX = new DoubleAnimation();
                            rotationAnimationX.Duration = duration;
                            rotationAnimationX.FillBehavior = FillBehavior.HoldEnd;
                            rotationAnimationX.To = _degrees;
                            rotationAnimationX.EasingFunction = easeMode;
                            Storyboard.SetTarget(rotationAnimationX, Browser);
                            Storyboard.SetTargetProperty(rotationAnimationX, "(UIElement.Projection).(PlaneProjection.RotationX)");
                            _storyBoard.Children.Add(rotationAnimationX);
                        }

                        if (_rotateY)
                        {
                            var rotationAnimationY = new DoubleAnimation();
                            rotationAnimationY.Duration = duration;
                            rotationAnimationY.FillBehavior = FillBehavior.HoldEnd;
                            rotationAnimationY.To = _degrees;
                            rotationAnimationY.EasingFunction = easeMode;
                            Storyboard.SetTarget(rotationAnimationY, Browser);
                            Storyboard.SetTargetProperty(rotationAnimationY, "(UIElement.Projection).(PlaneProjection.RotationY)");
                            _storyBoard.Children.Add(rotationAnimationY);
                        }

                        if (_rotateZ)
                        {
                            var rotationAnimationZ = new DoubleAnimation();
                            rotationAnimationZ.Duration = duration;
                            rotationAnimationZ.FillBehavior = FillBehavior.HoldEnd;
                            rotationAnimationZ.To = _degrees;
                            rotationAnimationZ.EasingFunction = easeMode;
                            Storyboard.SetTarget(rotationAnimationZ, Browser);
                            Storyboard.SetTargetProperty(rotationAnimationZ, "(UIElement.Projection).(PlaneProjection.RotationZ)");
                            _storyBoard.Children.Add(rotationAnimationZ);
                        }

                    }
                    // Translation moves CompositeTransform child [0] to the stored pixel offset
                    // over half the duration and holds it at the end.
                    if (_translateX != 0)
                    {
                        var translationAnimationX = new DoubleAnimation();
                        translationAnimationX.Duration = halfDuration;
                        translationAnimationX.FillBehavior = FillBehavior.HoldEnd;
                        translationAnimationX.EasingFunction = easeMode;
                        translationAnimationX.To = _translateX;
                        Storyboard.SetTarget(translationAnimationX, Browser);
                        Storyboard.SetTargetProperty(translationAnimationX, "(UIElement.RenderTransform).(TransformGroup.Children)[0].(CompositeTransform.TranslateX)");
                        _storyBoard.Children.Add(translationAnimationX);
                    }
                    if (_translateY != 0)
                    {
                        var translationAnimationY = new DoubleAnimation();
                        translationAnimationY.Duration = halfDuration;
                        translationAnimationY.FillBehavior = FillBehavior.HoldEnd;
                        translationAnimationY.EasingFunction = easeMode;
                        translationAnimationY.To = _translateY;
                        Storyboard.SetTarget(translationAnimationY, Browser);
                        Storyboard.SetTargetProperty(translationAnimationY, "(UIElement.RenderTransform).(TransformGroup.Children)[0].(CompositeTransform.TranslateY)");
                        _storyBoard.Children.Add(translationAnimationY);
                    }
                    // Explicit scale animates the centred ScaleTransform, child [1]; an axis with
                    // scale 0 is left unanimated.
                    if (_scaleX != 0 || _scaleY != 0)
                    {
                        if (_scaleX != 0)
                        {
                            var scaleAnimationX = new DoubleAnimation();
                            scaleAnimationX.Duration = halfDuration;
                            scaleAnimationX.FillBehavior = FillBehavior.HoldEnd;
                            scaleAnimationX.To = _scaleX;
                            scaleAnimationX.EasingFunction = easeMode;
                            Storyboard.SetTarget(scaleAnimationX, Browser);
                            Storyboard.SetTargetProperty(scaleAnimationX, "(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleX)");
                            _storyBoard.Children.Add(scaleAnimationX);
                        }
                        if (_scaleY != 0)
                        {
                            var scaleAnimationY = new DoubleAnimation();
                            scaleAnimationY.Duration = halfDuration;
                            scaleAnimationY.FillBehavior = FillBehavior.HoldEnd;
                            scaleAnimationY.To = _scaleY;
                            scaleAnimationY.EasingFunction = easeMode;
                            Storyboard.SetTarget(scaleAnimationY, Browser);
                            Storyboard.SetTargetProperty(scaleAnimationY, "(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleY)");
                            _storyBoard.Children.Add(scaleAnimationY);
                        }
                    }
                    else if (_translateZ != 0 && _scaleX == 0 && _scaleY == 0)
                    {
                        // Without an explicit scale, a Z translation is shown as scaling of
                        // CompositeTransform child [0]. Example: translateZ 240 on a 480-wide
                        // control gives a target ScaleX of 0.5.
                        double scaleRateX = _translateZ / browserActualWidth;
                        double scaleRateY = _translateZ / browserActualHeight;
                        var scaleAnimationX = new DoubleAnimation();
                        scaleAnimationX.Duration = halfDuration;
                        scaleAnimationX.FillBehavior = FillBehavior.HoldEnd;
                        scaleAnimationX.To = scaleRateX;
                        scaleAnimationX.EasingFunction = easeMode;
                        Storyboard.SetTarget(scaleAnimationX, Browser);
                        Storyboard.SetTargetProperty(scaleAnimationX, "(UIElement.RenderTransform).(TransformGroup.Children)[0].(CompositeTransform.ScaleX)");
                        _storyBoard.Children.Add(scaleAnimationX);
                        var scaleAnimationY = new DoubleAnimation();
                        scaleAnimationY.Duration = halfDuration;
                        scaleAnimationY.FillBehavior = FillBehavior.HoldEnd;
                        scaleAnimationY.To = scaleRateY;
                        scaleAnimationY.EasingFunction = easeMode;
                        Storyboard.SetTarget(scaleAnimationY, Browser);
                        Storyboard.SetTargetProperty(scaleAnimationY, "(UIElement.RenderTransform).(TransformGroup.Children)[0].(CompositeTransform.ScaleY)");
                        _storyBoard.Children.Add(scaleAnimationY);
                    }
                    // Opacity animates only when _alpha is below 1, so the default of 1 adds no
                    // fade.
                    if (_alpha >= 0 && _alpha < 1)
                    {
                        var alphaAnimation = new DoubleAnimation();
                        alphaAnimation.Duration = halfDuration;
                        alphaAnimation.FillBehavior = FillBehavior.HoldEnd;
                        alphaAnimation.To = _alpha;
                        alphaAnimation.EasingFunction = easeMode;
                        Storyboard.SetTarget(alphaAnimation, Browser);
                        Storyboard.SetTargetProperty(alphaAnimation, "Opacity");
                        _storyBoard.Children.Add(alphaAnimation);
                    }
                    // All child animations start together after any BeginTime delay, and their
                    // HoldEnd fill keeps the final values.
                    _storyBoard.Begin();
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
