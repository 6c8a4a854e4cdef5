/*
 * Builds one window's visual tree. A Grid named after the window holds a PopOversControl, whose
 * main view Grid holds the window's main FrameControl. The constructor builds this at once, then
 * hands the main frame and popover control back to the EWindow for other code to use.
 * CreatePopOverControl can later attach another popover host to the same named Grid.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using TelmeTia.Platform;
using TelmeTia.EUEx;

namespace TelmeTia.Engineer.WindowControl
{
    public sealed partial class WinControl : UserControl
    {
        #region private vars

        FrameControl mainFrame;
        EWindow eWindow;
        const string WINDOW_VIEW_NAME = "view";
        const int WINDOW_TYPE_MAIN = 0;
        const int WINDOW_TYPE_TOP = 1;
        const int WINDOW_TYPE_BOTTOM = 2;
        #endregion

        private PopOversControl popOverControl;

        public WinControl(EWindow window)
        {
            this.InitializeComponent();
            this.eWindow = window;
            AddSubElements();            
        }

        public void AddSubElements()
        {
            Grid win = new Grid();
            //window controls naming rule, eg: win
            EWindowOpenParams param = eWindow.openParams;
            // CreatePopOverControl finds this Grid again through this name.
            win.Name = eWindow.openParams.wndName;
            win.HorizontalAlignment = HorizontalAlignment.Stretch;
            win.VerticalAlignment = VerticalAlignment.Stretch;
            win.Margin = new Windows.UI.Xaml.Thickness(0, 0, 0, 0);
            win.Visibility = Visibility.Visible;

            Grid view = new Grid();
            view.Name = WINDOW_VIEW_NAME;
            view.HorizontalAlignment = HorizontalAlignment.Stretch;
            view.VerticalAlignment = VerticalAlignment.Stretch;
            view.Margin = new Windows.UI.Xaml.Thickness(0, 0, 0, 0);
            view.Height = PhoneInfo.GetPhoneScreenHeight();
            view.Width = PhoneInfo.GetPhoneScreenWidth();

            //创建normal类型窗口
            mainFrame = new FrameControl(eWindow, param, WINDOW_TYPE_MAIN);
            mainFrame.HorizontalAlignment = HorizontalAlignment.Stretch;
            mainFrame.VerticalAlignment = VerticalAlignment.Stretch;
            mainFrame.Margin = new Windows.UI.Xaml.Thickness(0, 0, 0, 0);
            // Only the height is fixed; the view around it is fixed at full screen size.
            mainFrame.Height = PhoneInfo.GetPhoneScreenHeight();
            mainFrame.Visibility = Visibility.Visible;
            mainFrame.parentControl = eWindow.parentControl;
            view.Children.Add(mainFrame);
           
            // add popover control.
            popOverControl = new PopOversControl();
            // The popover host takes the view as its bottom layer at ZIndex -1, so popovers added
            // later stack above the main frame.
            popOverControl.AddMainView(view);
            win.Children.Add(popOverControl);
            this.LayoutRoot.Children.Add(win);

            // These assignments come after the tree is built, so the window receives fully
            // connected controls.
            eWindow.mainFrame = mainFrame;
            eWindow.popOverControl = popOverControl;
        }

        internal PopOversControl CreatePopOverControl() 
        {
            //在已有的页面添加popovercontrol
            popOverControl = new PopOversControl();
            // If no Grid has the window's name, win is null and the Add call below throws.
            Grid win = this.LayoutRoot.FindName(eWindow.openParams.wndName) as Grid;
            //插入popOverControl到win控件下
            win.Children.Add(popOverControl);
            // The window now points to this new host, which has no main view of its own. The
            // earlier host is not removed here.
            eWindow.popOverControl = popOverControl;
            return popOverControl;
        }

        internal FrameControl GetMainFrame() 
        {
            return mainFrame;            
        }
    }
}
