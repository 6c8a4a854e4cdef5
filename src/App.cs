// The program's start, which the host launches: a page whose content is the grid "LayoutRoot", the screen size
// from the window's bounds, then the engine runs on that page.
using TelmeTia.Engineer;
using TelmeTia.Platform;
using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace TelmeTia
{
    public sealed class App : Application
    {
        public EWidgetOne widgetOne;

        protected override async void OnLaunched(LaunchActivatedEventArgs args)
        {
            Grid layoutRoot = new Grid { Name = "LayoutRoot" };
            Page page = new Page { Content = layoutRoot };
            Frame frame = new Frame { Content = page };
            Window.Current.Content = frame;
            Window.Current.Activate();

            PhoneInfo.SetScreenWidthAndHeight(Window.Current.Bounds.Width, Window.Current.Bounds.Height);
            widgetOne = new EWidgetOne(frame);
            await widgetOne.run(page, layoutRoot);
        }
    }
}
