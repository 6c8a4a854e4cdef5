/*
 * Keeps the screen size passed to SetScreenWidthAndHeight in static fields and derives browser
 * scales from it against a 320×480 reference. Until that call every value is 0, so the scales are
 * 0 and the aspect ratio is NaN.
 */
namespace TelmeTia.Platform
{
    public class PhoneInfo
    {
        public static string platformName = "Windows 8";
        public static string platformVersion = "1.0.0.0";

        static double ScnWidth = 0;
        static double ScnHeight = 0;
        public static void SetScreenWidthAndHeight(double width, double height)
        {
            ScnWidth = width;
            ScnHeight = height;
        }

        public static void GetPhoneScreenWidthAndHeight(ref double width, ref double height)
        {
            width = ScnWidth;
            height = ScnHeight;
        }

        public static double GetPhoneScreenWidth()
        {
            return ScnWidth;
        }

        public static double GetPhoneScreenHeight()
        {
            return ScnHeight;
        }


        public static double GetWidthScaleForWebBrowser()
        {
            // A width of 640 gives 2.0; the height scale below divides by 480 the same way.
            return GetPhoneScreenWidth() / 320.0;
        }

        public static double GetHeightScaleForWebBrowser()
        {
            return GetPhoneScreenHeight() / 480.0;
        }

        public static double GetScaleForWebBrowser()
        {
            // Fixed at 1.0 whatever screen size was set.
            return 1.0;
        }

        public static double GetAspectRatio()
        {
            // Height over width: 800 over 480 gives about 1.667.
            return GetPhoneScreenHeight() / GetPhoneScreenWidth();
        }

    }
}
