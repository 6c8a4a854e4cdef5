/*
 * Boots the widget engine on a XAML frame. The constructor registers this instance as
 * EUExBase.WidgetOne, creates the isolated storage folders and builds the widget manager. run then
 * initialises the widgets, caches the uex.js script with the plugin.xml-derived script appended,
 * builds the visual tree under the supplied Grid and starts the main widget. The widget host grid
 * starts collapsed, and a three-second thread-pool timer reveals it through the UI dispatcher.
 * Exceptions in the constructor, run and ShowWidgetRoot are swallowed, so failures show only as
 * state that was never set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Windows.ApplicationModel;
using Windows.Storage;
using Windows.System.Threading;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;

using TelmeTia.EUEx;
using TelmeTia.Platform;
using System.Threading.Tasks;

namespace TelmeTia.Engineer
{
    public class EWidgetOne
    {
        /// <summary>
        /// Stays null if the constructor throws before its last step; run then throws at
        /// InitWidgets, and its catch returns 0.
        /// </summary>
        internal EWidgetsMgr widgetsMgr;

        public Frame rootFrame = null;
        public Page rootPage = null;
        Grid pageVisual = null;
        
        // 存储web UI框架资源
        internal static string MitaNexJS = null;

        // 显示启动画面的元素
        Image SplashImage = null;

        // 保存工程的根元素，以用于隐藏All-UI对象
        Grid wgtsRoot = null;

        TextBox DevMark = null;


        // 构造函数
        public EWidgetOne(Frame context)
        {
            try
            {
                rootFrame = context;
                // The static reference is published before the manager is constructed, so code
                // reached from the EWidgetsMgr constructor can already read it.
                EUExBase.WidgetOne = this;

                FileSystem.CreateDir(EWidgetsMgr.ISO_APPS_ROOT_DIR);
                FileSystem.CreateDir(EWidgetsMgr.ISO_WIDGETAPP_ROOT_DIR);
                FileSystem.CreateDir(EWidgetsMgr.ISO_WIDGETS_ROOT_DIR);
                FileSystem.CreateDir(EWidgetsMgr.ISO_BOX_ROOT_DIR);                

                EWidgetsMgr.APP_BASE_DIR = "ms-appx:///widget/";

                widgetsMgr = new EWidgetsMgr(this);
            }
            catch (Exception)
            {

            }
        }

        internal static bool IsDevelopVersion = false;
        public static bool userStartReport = false;
        public static bool useOpenControl = false;
        public static bool useUpdateControl = false;
        public static bool useOnlineArgsControl = false;
        public static bool usePushControl = false;
        public static bool useDataStatisticsControl = false;

        // 获取AppCan.js的初始化脚本
        internal async Task<string> GetMitaNexJs()
        {
            var result = MitaNexJS;
            // The cached text is only read, never written here; run assigns the result to
            // MitaNexJS, so a second call after a successful run returns that text.
            if (string.IsNullOrEmpty(MitaNexJS))
            {
                var package = Windows.ApplicationModel.Package.Current;
                var packageId = package.Id;
                var name = packageId.Name;

                var url = new Uri("ms-appx://" + name + @"/TelmeTia/js/uex.js");
                var file = await StorageFile.GetFileFromApplicationUriAsync(url);


                using (Stream stream = await file.OpenStreamForReadAsync())
                {
                    using (StreamReader pluginReader = new StreamReader(stream))
                    {
                        result = pluginReader.ReadToEnd();
                    }
                }

                // The combined script is the uex.js text followed by whatever XmlToJS produces
                // from plugin.xml.
                result = result + MitaNexLib.XmlToJS.transform("plugin.xml");

            }

            return result;
        }

        // 引擎运行
        public async Task<int> run(Page page, Grid root)
        {
            try
            {
				// Widgets are initialised and the script is cached before any visual is built, so
				// MitaNexJS is already set when the main widget starts.
				await widgetsMgr.InitWidgets();
                MitaNexJS = await GetMitaNexJs();
                rootPage = page;
                pageVisual = root;
                // If building the visual tree throws, run returns without starting the main
                // widget. Every path returns 0, so the return value does not tell callers whether
                // the start succeeded.
                if(this.SetRootVisual(root)==false)
                    return 0;
                
                // 启动主widget
                if (this.widgetsMgr != null)
                {
                    // The handler is subscribed before StartMainWidget, so a start event raised
                    // during that call still reaches it.
                    this.widgetsMgr.MainWidget.OnStartedCallback += new EventHandler<EventWidgetStarted>(MainWidget_OnStartedCallback);
                    this.widgetsMgr.StartMainWidget();
                }
                
            }
            catch (Exception)
            {

            }

            return 0;
        }

        /// <summary>
        /// Shows the widget host and fades SplashImage from opacity 1 to 0 over 1000 ms. When the
        /// storyboard completes, it collapses the image and removes it from pageVisual. SplashImage
        /// must be non-null for the animation target and the removal.
        /// </summary>
        private void MainPage_LayoutUpdated(object sender, EventArgs e)
        {
            wgtsRoot.Visibility = Visibility.Visible;
            Storyboard storyboard = new Storyboard();

            var animation = new DoubleAnimation
            {
                From = 1,
                To = 0
            };

            Storyboard.SetTarget(animation, SplashImage);
            Storyboard.SetTargetProperty(animation, "UIElement.Opacity");
            storyboard.Children.Add(animation);
            storyboard.Duration = TimeSpan.FromMilliseconds(1000);
            storyboard.Completed += delegate
            {
                SplashImage.Visibility = Visibility.Collapsed;
                pageVisual.Children.Remove(SplashImage);
            };

            storyboard.Begin();
        }

        private void MainWidget_OnStartedCallback(object sender, EventWidgetStarted e)
        {
            int result = e.Result;
            if (result == EUExConstants.Constant_CallbackIntValue_Success)
            {
            }
        }

        private bool SetRootVisual(Grid root)
        {
            try
            {
                // 广告窗口
                Grid windowRoot = new Grid();

                // UI窗口
                wgtsRoot = new Grid();
                wgtsRoot.Name = "WidgetRoot";
                wgtsRoot.Visibility = Visibility.Collapsed;

                // After 3000 ms the callback runs on a pool thread. The returned timer is not
                // kept, and nothing cancels it.
                ThreadPoolTimer timer = ThreadPoolTimer.CreateTimer(SplashTimer, TimeSpan.FromMilliseconds(3000));
                Canvas.SetZIndex(wgtsRoot, 0);

                // EAdWindow fills windowRoot first and wgtsRoot is added after it, giving the
                // hierarchy root > windowRoot > wgtsRoot, with wgtsRoot collapsed until the timer
                // fires.
                EAdWindow.Instance.Create(windowRoot);
                windowRoot.Children.Add(wgtsRoot);

                root.Children.Add(windowRoot);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, where XAML elements cannot be touched, so the visibility
        /// change is queued on wgtsRoot's dispatcher.
        /// </summary>
        private async void SplashTimer(ThreadPoolTimer timer)
        {
            await wgtsRoot.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, delegate
            {
                ShowWidgetRoot();
            });
        }

        private void SplashView_Completed(object sender, object e)
        {
            SplashImage.Visibility = Visibility.Collapsed;
            pageVisual.Children.Remove(SplashImage);
        }

        private void ShowWidgetRoot()
        {
            try
            {
                wgtsRoot.Visibility = Visibility.Visible;
            }
            catch (Exception)
            {

            }
        }

        // 获取页面根容器
        public Grid GetRootVisual()
        {
            // Looks up "WidgetRoot", the name given to wgtsRoot, through the page's name scope.
            // The result is null before run sets rootPage, or when the lookup yields no Grid.
            if (rootPage != null)
            {
                return rootPage.FindName("WidgetRoot") as Grid;
            }
            return null;
        }
    }
}
