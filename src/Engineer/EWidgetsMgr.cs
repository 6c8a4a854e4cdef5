/*
 * Discovers widgets by reading each one's config.xml into an EWidget, keeps them in a list, and
 * starts, switches and closes them through an EWidgetsStack of running widgets. InitWidgets must
 * run first: it loads the main widget from widget/config.xml and then, depending on
 * EWidgetOne.IsDevelopVersion, either the widgetapp plugins or the myspace widget plus the widgets
 * plugins. StartMainWidget and StartWidget push a widget on the stack and make it currentWidget,
 * which CanGoBack and GoBack then use. RemoveWidget deletes a plugin's folder and list entry only
 * when it is not running. CheckUpdate queries a widget's update URL and reports the parsed reply
 * through OnCheckUpdateCallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelmeTia.Platform;
using Windows.Storage;
using System.Xml.Linq;
using System.Net.Http;
using Windows.UI.Core;
using TelmeTia.Engineer.WindowControl;

namespace TelmeTia.Engineer
{
    public class EWidgetsMgr
    {
        #region config.xml tag

        /// <summary>
        /// CreateWidget reads most of these as element or attribute names; the root element must be
        /// named widget.
        /// </summary>
        internal const String CONFIG_TAG_WIDGET = "widget";
        internal const String CONFIG_TAG_APPID = "appId";//appID
        internal const String CONFIG_TAG_CHANNELCODE = "channelCode";
        internal const String CONFIG_TAG_VERSION = "version";
        internal const String CONFIG_TAG_NAME = "name";
        internal const String CONFIG_TAG_DESCRIPTION = "description";
        internal const String CONFIG_TAG_AUTHOR = "author";
        internal const String CONFIG_TAG_EMAIL = "email";
        internal const String CONFIG_TAG_LICENSE = "license";
        internal const String CONFIG_TAG_HREF = "href";
        internal const String CONFIG_TAG_ICON = "icon";
        internal const String CONFIG_TAG_CONTENT = "content";
        internal const String CONFIG_TAG_SRC = "src";
        internal const String CONFIG_TAG_LOGSERVERIP = "logserverip";
        internal const String CONFIG_TAG_OBFUSCATION = "obfuscation";
        internal const String CONFIG_TAG_UPDATEURL = "updateurl";
        internal const String CONFIG_TAG_SHOWMYSPACE = "showmyspace";
        internal const String CONFIG_TAG_ORIENTATION = "orientation";
        internal const String CONFIG_TAG_PRELOAD = "preload";
        internal const String CONFIG_TAG_WIDGETID = "widgetId";
        internal const String CONFIG_TAG_WIDGETONEID = "widgetOneId";
        internal const String CONFIG_TAG_WIDGETPATH = "widgetPath";
        internal const String CONFIG_TAG_WIDGETTYPE = "wgtType";

        #endregion

        #region 路径

        /// <summary>
        /// These are static fields rather than consts, and the paths built from APP_BASE_DIR below
        /// are computed once when the type loads.
        /// </summary>
        internal static String APP_INSTALL_BASE_DIR = "widget/";
        internal static String APP_BASE_DIR = "widget/";
        /// <summary>
        /// Static initializers run in text order, so this reads APP_BASE_DIR after it is set; the
        /// const APP_MYSPACE_DIR is inlined and never unset.
        /// </summary>
        private static String WIDGET_PATH_MYSPACE = APP_BASE_DIR + APP_MYSPACE_DIR;
        /// <summary>
        /// Set by InitWidgets; StartMainWidget uses it without a null check of its own.
        /// </summary>
        public EWidget MainWidget;
        public EWidget MySpaceWidget;

        /// <summary>
        /// Concatenated at type load, so a later change to APP_BASE_DIR does not reach these paths.
        /// </summary>
        private static String CONFIG_PATH_MAIN_WIDGET = APP_BASE_DIR + CONFIG_FILE_NAME;
        private static String CONFIG_PATH_MYSPACE_WIDGET = APP_BASE_DIR  + APP_MYSPACE_DIR + CONFIG_FILE_NAME;
        private static String CONFIG_DIR_NORMAL_WIDGETS = APP_BASE_DIR + APP_NORMAL_WIDGETS_DIR;

        public const String ISO_APPS_ROOT_DIR = "apps/";
        public const String ISO_WIDGETAPP_ROOT_DIR = "widgetapp/";
        public const String ISO_WIDGETS_ROOT_DIR = "widgets/";
        public const String ISO_BOX_ROOT_DIR = "box/";
        public const String APP_MYSPACE_DIR = "myspace/";
        public const String APP_NORMAL_WIDGETS_DIR = "plugin/";
        public const String CONFIG_FILE_NAME = "config.xml";

        #endregion

        /// <summary>
        /// Set only when a widget is started; CanGoBack and GoBack read it and do not guard against
        /// null.
        /// </summary>
        public EWidget currentWidget;

        private EWidgetOne widgetOne;

        /// <summary>
        /// Holds every discovered widget, in load order: main, then myspace in release builds, then
        /// plugins; the Contains checks keep an entry from being added twice.
        /// </summary>
        private List<EWidget> widgets;

        /// <summary>
        /// Tracks the widgets that are running; it is given this manager so it can call back into
        /// it.
        /// </summary>
        private EWidgetsStack widgetsStack;

        /// <summary>
        /// Raised by CheckUpdate with either the parsed reply or a failure flag.
        /// </summary>
        public event EventHandler<EventCheckUpdateArgs> OnCheckUpdateCallback;

        public EWidgetsMgr(EWidgetOne wgtone)
        {
            this.widgetOne = wgtone;

            widgets = new List<EWidget>();
            widgetsStack = new EWidgetsStack(this);

        }
        /// <summary>
        /// Returns the first widget whose appId equals id with an exact, case-sensitive comparison;
        /// a blank id, no match, or any exception while looping all give null.
        /// </summary>
        public EWidget GetWidgetById(String id)
        {
            if (String.IsNullOrWhiteSpace(id))
            {
                return null;
            }
            try
            {
                foreach (var item in widgets)
                {
                    if (id.Equals(item.appId))
                    {
                        return item;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }
        /// <summary>
        /// 检查目录结构，初始化widget
        /// </summary>
        /// <returns></returns>
        public async Task InitWidgets()
        {
            /*
             * 1. 初始化主widget，myspace widget
             * 2. 初始化插件widget
             */


            //创建主widget
            //主widget存储在widget目录下
            String path = APP_BASE_DIR;

            // If the main config is missing or has no widget root, MainWidget stays null and
            // nothing else is loaded, because every later step is inside this check.
            MainWidget = await CreateWidget(path + CONFIG_FILE_NAME);
            if (MainWidget != null)
            {
                MainWidget.widgetPath = path;
                MainWidget.isMainWidget = true;
                if (!widgets.Contains(MainWidget))
                {
                    widgets.Add(MainWidget);
                }

                // Development builds load plugins from widgetapp/ instead of loading myspace and
                // the widgets/ folder.
                if (EWidgetOne.IsDevelopVersion)
                {
                    //如果是调试版本解析widgetapp下面的插件
                    await InitNormalWidgets(EWidgetsMgr.ISO_WIDGETAPP_ROOT_DIR);
                }
                else
                {
                    //发布版本加载myspace和widgets下面的widget
                    MySpaceWidget = await CreateWidget(CONFIG_PATH_MYSPACE_WIDGET);
                    if (MySpaceWidget != null)
                    {
                        MySpaceWidget.widgetPath = WIDGET_PATH_MYSPACE;
                        MySpaceWidget.isMySpaceWidget = true;

                        if (!widgets.Contains(MySpaceWidget))
                        {
                            widgets.Add(MySpaceWidget);
                        }
                    }

                    // Awaited, so the plugin widgets are in the list when InitWidgets finishes.
                    await InitNormalWidgets(EWidgetsMgr.ISO_WIDGETS_ROOT_DIR);
                    
                }
            }
        }

        /// <summary>
        /// Each subfolder's config.xml is passed to CreateWidget and the folder becomes its
        /// widgetPath; any exception stops the scan and keeps the widgets added so far.
        /// </summary>
        async private Task InitNormalWidgets(String path)
        { 
            //遍历文件夹创建所有的插件
            try
            {
                // Only the immediate subfolders are scanned; a plugin nested deeper is not found.
                var actualPath = FileSystem.GetActualPath(path);
                var dirInfo = await StorageFolder.GetFolderFromPathAsync(actualPath);
                var dirs = await dirInfo.GetFoldersAsync();
                foreach (var dir in dirs)
                {
                    // A subfolder with no config.xml is skipped, but one with malformed XML throws
                    // and ends the scan.
                    EWidget w = await CreateWidget(dir.Path + "/" + CONFIG_FILE_NAME);
                    if (w != null)
                    {
                        // Unlike main and myspace, whose widgetPath is relative such as widget/, a
                        // plugin's widgetPath is the folder's full Path with a trailing slash.
                        w.widgetPath = dir.Path + "/";
                        if (!widgets.Contains(w))
                        {
                            widgets.Add(w);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns an empty string rather than null for a missing attribute, so callers can call
        /// Equals on the result directly.
        /// </summary>
        private String GetAttributeByElement(XElement element, String attr)
        {
            if (element.Attribute(attr) != null)
            {
                return (element.Attribute(attr).Value);
            }

            return "";
        }

        /// <summary>
        /// Returns the text of the first child with this name, or an empty string when there is
        /// none.
        /// </summary>
        private String GetSubElementValue(XElement element, String subName)
        {
            var subE = element.Element(subName);
            if (subE != null)
            {
                return subE.Value;
            }

            return "";
        }
        /// <summary>
        /// An empty string comes back both when the child is missing and when it lacks the
        /// attribute.
        /// </summary>
        private String GetSubElementAttribute(XElement element, String subName, String attr)
        {
            var subE = element.Element(subName);
            if (subE != null)
            {
                return GetAttributeByElement(subE, attr);
            }

            return "";
        }
        //创建一个widget
        async private Task<EWidget> CreateWidget(String path)
        {
            // A missing file gives null, while an existing file that is not valid XML makes
            // XDocument.Parse throw to the caller.
            if (!await FileSystem.isFileExistByPath( path))
            {
                return null;
            }
            EWidget wt = new EWidget(this.widgetOne);

            String str = await FileSystem.ReadFileToString(path);
            
            XDocument doc = XDocument.Parse(str);
            // Element looks only at the root and matches the name without a namespace, so any
            // other root yields null.
            var widgetElement = doc.Element(CONFIG_TAG_WIDGET);

            //已经解析成功
            if (widgetElement != null)
            {
                // Absent attributes and elements leave these fields as empty strings, not null.
                wt.widgetId = GetAttributeByElement(widgetElement, CONFIG_TAG_WIDGETID);
                wt.appId = GetAttributeByElement(widgetElement, CONFIG_TAG_APPID);
                wt.channelCode = GetAttributeByElement(widgetElement, CONFIG_TAG_CHANNELCODE);
                wt.ver = GetAttributeByElement(widgetElement, CONFIG_TAG_VERSION);

                wt.widgetName = GetSubElementValue(widgetElement, CONFIG_TAG_NAME);
                wt.description = GetSubElementValue(widgetElement, CONFIG_TAG_DESCRIPTION);
                wt.author = GetSubElementValue(widgetElement, CONFIG_TAG_AUTHOR);
                wt.email = GetSubElementAttribute(widgetElement, CONFIG_TAG_AUTHOR, CONFIG_TAG_EMAIL);
                wt.iconPath = GetSubElementAttribute(widgetElement, CONFIG_TAG_ICON, CONFIG_TAG_SRC);
                wt.license = GetSubElementAttribute(widgetElement, CONFIG_TAG_LICENSE, CONFIG_TAG_HREF);

                var indexUrlPath = GetSubElementAttribute(widgetElement, CONFIG_TAG_CONTENT, CONFIG_TAG_SRC);
                // A content src of # or blank falls back to index.html; any other value is kept
                // exactly as written.
                if (indexUrlPath == "#" || String.IsNullOrWhiteSpace(indexUrlPath))
                {
                    wt.indexUrl = "index.html";
                }
                else
                {
                    wt.indexUrl = indexUrlPath;
                }
                wt.logServerIp = GetSubElementValue(widgetElement, CONFIG_TAG_LOGSERVERIP);
                var obfuscationStr = GetSubElementValue(widgetElement, CONFIG_TAG_OBFUSCATION);
                // Becomes 1 only when the element's text is true ignoring case; a missing element
                // gives an empty string and therefore 0.
                if (obfuscationStr.Equals("true", StringComparison.CurrentCultureIgnoreCase))
                {
                    wt.obfuscation = 1;
                }
                else
                {
                    wt.obfuscation = 0;
                }
                wt.updateUrl = GetSubElementValue(widgetElement, CONFIG_TAG_UPDATEURL);
                var showMyspace = GetSubElementValue(widgetElement, CONFIG_TAG_SHOWMYSPACE);
                // Defaults to true: only a case-insensitive false turns it off, so a missing or
                // misspelled value still shows myspace.
                if (showMyspace.Equals("false", StringComparison.CurrentCultureIgnoreCase))
                {
                    wt.showMySpace = false;
                }
                else
                {
                    wt.showMySpace = true;
                }
                var orientation = GetSubElementValue(widgetElement, CONFIG_TAG_ORIENTATION);
                // A missing, blank or non-numeric value gives 1; for example 3 gives 3, and x
                // gives 1.
                if (String.IsNullOrWhiteSpace(orientation))
                {
                    wt.orientation = 1;
                }
                else
                {
                    int parsedOrientation = -1;
                    if (int.TryParse(orientation, out parsedOrientation))
                    {
                        wt.orientation = parsedOrientation;
                    }
                    else
                    {
                        wt.orientation = 1;
                    }
                }

                return wt;
            }
            
            return null;
        }

        /// <summary>
        /// Only the main widget cannot go back; currentWidget must already be set.
        /// </summary>
        public bool CanGoBack()
        {
            if (currentWidget.isMainWidget)
            {
                return false;
           }
            return true;
        }
        /// <summary>
        /// Asks the stack to close the current widget; currentWidget itself is not changed here.
        /// </summary>
        public void GoBack()
        {
            widgetsStack.CloseWidget(currentWidget);
            return;
        }


        /// <summary>
        /// Returns whatever the stack reports about closing the widget.
        /// </summary>
        public bool CloseWidget(EWidget wgt)
        {
            return widgetsStack.CloseWidget(wgt);
        }

        /// <summary>
        /// Runs the same steps as StartWidget but adds the widget to the stack without checking the
        /// result; any exception, including a null MainWidget, stops the remaining steps silently
        /// and leaves currentWidget unchanged.
        /// </summary>
        public void StartMainWidget()
        {
            try
            {
                MainWidget.SetDisplayComponents();
                MainWidget.CreateSandboxPath();
                widgetsStack.AddWidget(MainWidget);
                MainWidget.start();
                currentWidget = MainWidget;
            }
            catch (Exception ex)
            {

            }
        }

        public bool StartWidget(EWidget widget)
        {
            // If the stack refuses the widget (it is already running), it is not started, its
            // display is left as it is and currentWidget stays as it was.
            bool result = widgetsStack.AddWidget(widget);
            // Display setup, sandbox creation and start happen only after the stack has accepted
            // the widget.
            if (result)
            {
                widget.SetDisplayComponents();
                widget.CreateSandboxPath();
                widget.start();
                currentWidget = widget;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the highest valid index, one less than the count; an empty list gives -1.
        /// </summary>
        public int GetWidgetNumber()
        {
            return widgets.Count() - 1;
        }

        /// <summary>
        /// An index outside the list makes ElementAt throw, which is turned into null.
        /// </summary>
        public EWidget GetWidgetByIndex(int index)
        {
            try
            {
                return widgets.ElementAt(index);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 判断widget是否可以被删除，主widget和myspace不能删除
        /// </summary>
        /// <param name="wgt"></param>
        /// <returns></returns>
        private bool IsWidgetCanRemove(EWidget wgt)
        {
            // Main and myspace widgets are never removable, and a plugin is removable only while
            // it is not on the running stack.
            if (!wgt.isMainWidget && !wgt.isMySpaceWidget)
            {
                if (!widgetsStack.ContainWidget(wgt))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A widget may close only when the stack reports it as the top entry.
        /// </summary>
        internal bool CanWidgetClose(EWidget wgt)
        {
            return widgetsStack.isWidgetInTop(wgt);
        }

        /// <summary>
        /// The loop walks a copy of the list so the entry can be removed inside it; widgets that
        /// match appId but cannot be removed are passed over, and the first removable match has its
        /// folder deleted and returns true.
        /// </summary>
        async public Task<Boolean> RemoveWidget(FrameControl control, String appId)
        {
            try
            {
                //判断是否是当前的widget
                foreach (var wgt in widgets.ToList())
                {
                    if (wgt.appId == appId && IsWidgetCanRemove(wgt))
                    {
                        // The stored widgetPath is mapped through GetActualPath before the folder
                        // is opened, and DeleteAsync removes the whole folder.
                        String appPath = FileSystem.GetActualPath(wgt.widgetPath);
                        var folder = await StorageFolder.GetFolderFromPathAsync(appPath);
                        await folder.DeleteAsync();

                        if (widgets.Contains(wgt))
                        {
                            // The entry leaves the list only after the folder is deleted, so a
                            // failed delete returns false and the widget stays listed.
                            widgets.Remove(wgt);
                        }

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Collects every frame control from every window in each running widget's window history,
        /// in the order the stack returns them.
        /// </summary>
        public List<FrameControl> GetAllFrameControls()
        {
            List<FrameControl> fcs = new List<FrameControl>();


            foreach (var item in widgetsStack.GetAllWidget())
            {
                foreach (var win in item.windowsHistory.GetAllWindows())
                {
                    var list = win.GetAllFrameControls();
                    for (int i = 0; i < list.Count; i++)
                    {
                        fcs.Add(list[i]);
                    }
                }
            }
            return fcs;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it; the only result is the
        /// OnCheckUpdateCallback event.
        /// </summary>
        async public void CheckUpdate(EWidget wgt)
        {
            try
            {
                String url = "";
                // The query is appended with & when updateUrl already has a query string and with
                // ? otherwise; for example u?x=1 becomes u?x=1&appId=A&ver=1.0&platform=..., while
                // u becomes u?appId=A&ver=1.0&platform=....
                if (wgt.updateUrl.Contains("?"))
                {
                    url = wgt.updateUrl + "&appId=" + wgt.appId + "&ver=" + wgt.ver + "&platform=" + EUEx.EUExConstants.Platform_WindowsPhone;
                }
                else
                {
                    url = wgt.updateUrl + "?appId=" + wgt.appId + "&ver=" + wgt.ver + "&platform=" + EUEx.EUExConstants.Platform_WindowsPhone;
                }

                var httpClient = new HttpClient();
                var response = await httpClient.GetAsync(url);
                // A non-success status throws here and is reported through the catch as a failure.
                response.EnsureSuccessStatusCode();
                var stream = await response.Content.ReadAsStreamAsync();

                // The body must be a single well-formed XML element; a parse error also goes to
                // the failure path.
                XElement content = XElement.Load(stream);

                var args = new EventCheckUpdateArgs(true, content);
                this.OnCheckUpdateCallback(null, args);
            }
            catch (Exception ex)
            {
                // On failure the event carries false and null content.
                if (OnCheckUpdateCallback != null)
                {
                    var args = new EventCheckUpdateArgs(false, null);
                    this.OnCheckUpdateCallback(null, args);
                }
            }
            return;
        }

    }
}
