/*
 * Keeps one shared 60-pixel-high ad strip, which Create builds and adds to a host Grid. Create
 * must run before setVisible, because setVisible uses the strip that Create builds. setVisible
 * places the strip with margins, adds a FrameControl built from the given parameters, and shows
 * it. Unless inDTime is "0", it also starts a DispatcherTimer that flips the strip between shown
 * and hidden every inInterval seconds.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Core;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Input;
using TelmeTia.EUEx;
using TelmeTia.Platform;
using TelmeTia.Engineer.WindowControl;
using Windows.UI.Xaml.Media;
using Windows.UI.Popups;
using Windows.ApplicationModel.Core;
using Windows.ApplicationModel;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.UI;

namespace TelmeTia.Engineer
{
    class EAdWindow
    {
        private Grid ad;
        private static EAdWindow instance;

        private EAdWindow()
        {

        }
        public static EAdWindow Instance
        {
            get
            {
                // The instance is created on the first read and returned on every later read.
                return instance ?? (instance = new EAdWindow());
            }
        }

        public void Create(Grid canvas) {
            this.ad = new Grid();
            this.ad.Name = "Advertise";
            // The height is fixed at 60, and the margin math in setVisible subtracts that same 60
            // from the screen height.
            this.ad.Width = PhoneInfo.GetPhoneScreenWidth();
            this.ad.Height = 60;
            this.ad.Visibility = Visibility.Collapsed;
            // A z-index of 3 draws the strip above siblings in the host that have a lower z-index.
            Canvas.SetZIndex(this.ad, 3);
            canvas.Children.Add(this.ad);
        }

        public void setVisible(string inType, string inDTime, string inInterval, EAdOpenParams parameters)
        {
            double screenHeight = PhoneInfo.GetPhoneScreenHeight();
            switch (inType)
            {
                case "0":
                    // Pins the strip to the top: with a screen height of 800, the bottom margin is
                    // 740, leaving a 60-pixel band at the top.
                    this.ad.Margin = new Thickness(0, 0, 0, screenHeight-60);
                    break;
                case "1":
                    // Centres the strip: with a screen height of 800, the top and bottom margins
                    // are each 370.
                    this.ad.Margin = new Thickness(0, (screenHeight - 60) / 2, 0, (screenHeight - 60) / 2);
                    break;
                case "2":
                    this.ad.Margin = new Thickness(0, screenHeight-60, 0, 0);
                    break;
                // Any type other than "1" or "2" gets the same top placement as "0".
                default:
                    this.ad.Margin = new Thickness(0, 0, 0, screenHeight - 60);
                    break;
            }
             
            Engineer.WindowControl.FrameControl frame = new Engineer.WindowControl.FrameControl(null,parameters);
            frame.VerticalAlignment = VerticalAlignment.Stretch;
            frame.HorizontalAlignment = HorizontalAlignment.Stretch;
            // Each call adds another FrameControl, and frames added by earlier calls stay as
            // children of the strip.
            this.ad.Children.Add(frame);
            this.ad.Visibility = Visibility.Visible;
            // Only the exact string "0" skips the timer, and any other value goes through
            // Convert.ToInt32 in setTimer.
            if (!inDTime.Equals("0"))
            {
                setTimer(inDTime, inInterval);
            }
        }

        public void openIE(string url)
        {

        }

        private DispatcherTimer timer;
        //设置需要关闭的时间
        private void setTimer(string inTime, string inInterval)
        {
            int dTime = Convert.ToInt32(inTime);
            int interval = Convert.ToInt32(inInterval);
            // The previous timer is stopped before it is replaced, so repeated calls leave only
            // the newest timer ticking.
            if (timer != null)
            {
                timer.Stop();
            }
            timer = new DispatcherTimer();
            timer.Tick += timer_Tick;
            // Every tick flips visibility: with an interval of 5, the strip hides at 5 s, shows
            // again at 10 s, and so on.
            timer.Interval = TimeSpan.FromSeconds(interval);
            timer.Start();
        }

        private async void timer_Tick(object sender, object e)
        {
            // The toggle runs through the strip's own dispatcher, so the visibility change happens
            // on its UI thread.
            await ad.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, this.ToggleVisibility);
        }


        private void ToggleVisibility() {
            if (this.ad.Visibility == Visibility.Visible)
            {
                this.ad.Visibility = Visibility.Collapsed;
            }
            else {
                this.ad.Visibility = Visibility.Visible;
            }
        }
    }
}
