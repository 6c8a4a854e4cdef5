/*
 * Builds a widget's visual tree: a root Grid named with a fixed prefix plus the widget's appId,
 * holding a full-screen Grid named "windows". That inner Grid is kept in windowsVisual so other
 * code can place window content into it.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using TelmeTia.Platform;

namespace TelmeTia.Engineer.WindowControl
{
    public sealed partial class WidgetControl : UserControl
    {
        #region 字段

        // 当前的WidgetControl控件的名字规则为：CONTROL_WIDGET_NAME_PREFIX + wgt.appId
        private const string CONTROL_WIDGET_NAME_PREFIX = "Wgt_";
        // 控件的子元素的名字规则
        private const string CONTROL_WIDGET_MYSPACE_NAME = "MySpaceBtn";
        // rootVisual的名字 以便查找到
        private string rootVisualName = string.Empty;
        internal Button buttonVisual;
        internal Grid windowsVisual;

        #endregion
        
        public WidgetControl(EWidget wgt)
        {
            this.InitializeComponent();
            Grid root = new Grid();
            // The name combines the prefix with the widget's appId, so each widget's root can be
            // found by name.
            root.Name = CONTROL_WIDGET_NAME_PREFIX + wgt.appId;

            // 新建 显示在sbzone上的窗口。
            Grid window = new Grid();
            window.Name = "windows";
            window.HorizontalAlignment = HorizontalAlignment.Stretch;
            window.VerticalAlignment = VerticalAlignment.Stretch;
            // The inner grid is sized to the whole phone screen, not to its parent.
            window.Height = PhoneInfo.GetPhoneScreenHeight();
            window.Width = PhoneInfo.GetPhoneScreenWidth();

            Canvas.SetZIndex(window, 0);
            root.Children.Add(window);
            windowsVisual = window;
            this.LayoutRoot.Children.Add(root);
       }
        
        
        private void ShowMySpace_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
