/*
 * A dialog control that lets the user step a date, a time or both up and down one unit at a time,
 * then hands the chosen value to a callback. The constructor stores the mode, the starting value
 * and the callback, looks up the host grid in the owning window, and fills the fields through
 * InitializeData. Show puts the control into that grid and swaps each visible browser frame for a
 * still image of its page. Closing, by confirm or by cancel, removes the control and undoes the
 * swap by finding those images by name. Each plus or minus button changes currentDateTime and then
 * rewrites all five text fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Popups;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Shapes;
using TelmeTia.Engineer;
using TelmeTia.Engineer.WindowControl;
using Windows.UI;
// The User Control item template is documented at http://go.microsoft.com/fwlink/?LinkID=390556

namespace TelmeTia.Utilities.Dialog
{
    public enum ControlTypes { Date, Time, DateTime }
    /// <summary>
    /// Receives the picked value when the user confirms.
    /// </summary>
    public delegate void ConfirmCallBack(DateTime value);

    public sealed partial class DateTimePicker : UserControl
    {
        TelmeTia.Engineer.EWindow window;
        Grid gridContainer;
        ControlTypes controlType;
        DateTime currentDateTime;
        /// <summary>
        /// Holds both the constructor callback and any handlers added through Confirm; all of them
        /// are invoked together when the user confirms.
        /// </summary>
        ConfirmCallBack confirm;
        public DateTimePicker(FrameControl con, ControlTypes controlType, ConfirmCallBack callBack, DateTime defaultTime)
        {
            this.InitializeComponent();
            background.Background = new SolidColorBrush(Color.FromArgb(255, 31, 31, 31));
            ControlType = controlType;
            CurrentDateTime = defaultTime;
            window = con.window;
            // The grid named by the window's wndName opening parameter is where Show adds this
            // control and where CloseDateTimePicker removes it.
            gridContainer =  con.window.windowRootControl.FindName(window.openParams.wndName) as Grid;
            confirm = callBack;
            InitializeData();
        }

        public event ConfirmCallBack Confirm
        {
            add { confirm += value; }

            remove { confirm -= value; }
        }

        public ControlTypes ControlType
        {
            get
            {
                return controlType;
            }
            set
            {
                this.controlType = value;
            }
        }

        public DateTime CurrentDateTime
        {
            get
            {
                return currentDateTime;
            }
            set
            {
                this.currentDateTime = value;
            }
        }



        private void InitializeData()
        {
            // A default DateTime, which is DateTime.MinValue, means no start value was given, so
            // the current local time is used instead.
            if (CurrentDateTime == default(DateTime))
            {
                CurrentDateTime = DateTime.Now;
            }
            // Each mode shows the year, month and day columns, the hour and minute columns, or all
            // five. Any other value falls back to the date layout.
            switch (ControlType)
            {
                case ControlTypes.Date:
                    SetVisibility(true, true, true, false, false);
                    txtTitle.Text = "设置日期";
                    break;
                case ControlTypes.Time:
                    SetVisibility(false, false, false, true, true);
                    txtTitle.Text = "设置时间";
                    break;
                case ControlTypes.DateTime:
                    SetVisibility(true, true, true, true, true);
                    txtTitle.Text = "设置日期";
                    break;
                default:
                    SetVisibility(true, true, true, false, false);
                    txtTitle.Text = "设置日期";
                    break;
            }
            SetContent();
        }

        private void SetVisibility(bool yearVisibility, bool monthVisibility, bool dayVisibility, bool hourVisibility, bool minuteVisibility)
        {
            gridYear.Visibility = yearVisibility ? Visibility.Visible : Visibility.Collapsed;
            gridMonth.Visibility = monthVisibility ? Visibility.Visible : Visibility.Collapsed;
            gridDay.Visibility = dayVisibility ? Visibility.Visible : Visibility.Collapsed;
            gridHour.Visibility = hourVisibility ? Visibility.Visible : Visibility.Collapsed;
            gridMinute.Visibility = minuteVisibility ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SetContent()
        {
            // Format "MM" is the month and "mm" is the minute. "HH" gives a 24-hour value, so 3 PM
            // shows as 15. Hidden columns are filled as well.
            txtYear.Text = CurrentDateTime.ToString("yyyy");
            txtMonth.Text = CurrentDateTime.ToString("MM");
            txtDay.Text = CurrentDateTime.ToString("dd");
            txtHour.Text = CurrentDateTime.ToString("HH");
            txtMinute.Text = CurrentDateTime.ToString("mm");
        }

        /// <summary>
        /// Steps one unit forward according to addType. An unknown name leaves the value unchanged
        /// but still refreshes the fields.
        /// </summary>
        private void AddDateTime(string addType)
        {
            // Once the year reaches 9999, the value wraps to DateTime.MinValue instead of
            // stepping, whichever unit was pressed. So 9999-03-01 plus one minute becomes
            // 0001-01-01 00:00, and no step is ever taken from year 9999.
            if (CurrentDateTime.Year >= DateTime.MaxValue.Year)
                CurrentDateTime = DateTime.MinValue;
            else
            {
                switch (addType)
                {
                    case "Year":
                        CurrentDateTime = CurrentDateTime.AddYears(1);
                        break;
                    case "Month":
                        // AddMonths clamps the day to the length of the new month, so 31 January
                        // plus one month becomes 28 or 29 February.
                        CurrentDateTime = CurrentDateTime.AddMonths(1);
                        break;
                    case "Day":
                        CurrentDateTime = CurrentDateTime.AddDays(1);
                        break;
                    case "Hour":
                        CurrentDateTime = CurrentDateTime.AddHours(1);
                        break;
                    case "Minute":
                        CurrentDateTime = CurrentDateTime.AddMinutes(1);
                        break;
                    default:
                        break;
                }
            }

            SetContent();
        }
        private void SubstractDateTime(string SubType)
        {
            // Mirrors AddDateTime: in year 1, any minus press jumps to DateTime.MaxValue instead
            // of stepping, whichever unit was chosen.
            if (CurrentDateTime.Year <= DateTime.MinValue.Year)
                CurrentDateTime = DateTime.MaxValue;
            else
            {
                switch (SubType)
                {
                    case "Year":
                        CurrentDateTime = CurrentDateTime.AddYears(-1);
                        break;
                    case "Month":
                        CurrentDateTime = CurrentDateTime.AddMonths(-1);
                        break;
                    case "Day":
                        CurrentDateTime = CurrentDateTime.AddDays(-1);
                        break;
                    case "Hour":
                        CurrentDateTime = CurrentDateTime.AddHours(-1);
                        break;
                    case "Minute":
                        CurrentDateTime = CurrentDateTime.AddMinutes(-1);
                        break;
                    default:
                        break;
                }
            }
            SetContent();
        }
        #region ButtonClick

        private void YearAdd(object sender, RoutedEventArgs e)
        {
            AddDateTime("Year");
        }

        private void YearSubstract(object sender, RoutedEventArgs e)
        {
            SubstractDateTime("Year");
        }
        private void MonthAdd(object sender, RoutedEventArgs e)
        {
            AddDateTime("Month");
        }
        private void MonthSubstract(object sender, RoutedEventArgs e)
        {
            SubstractDateTime("Month");
        }

        private void DayAdd(object sender, RoutedEventArgs e)
        {
            AddDateTime("Day");
        }
        private void DaySubstract(object sender, RoutedEventArgs e)
        {
            SubstractDateTime("Day");
        }
        private void HourAdd(object sender, RoutedEventArgs e)
        {
            AddDateTime("Hour");
        }

        private void HourSubstract(object sender, RoutedEventArgs e)
        {
            SubstractDateTime("Hour");
        }
        private void MinuteAdd(object sender, RoutedEventArgs e)
        {
            AddDateTime("Minute");
        }

        private void MinuteSubstract(object sender, RoutedEventArgs e)
        {
            SubstractDateTime("Minute");
        }
       
        /// <summary>
        /// The dialog is closed and the browsers are restored before the callback runs; the
        /// callback gets the value as last shown.
        /// </summary>
        private void Setup_Click(object sender, RoutedEventArgs e)
        {
            CloseDateTimePicker();
            if (confirm != null)
            {
               confirm.Invoke(CurrentDateTime);
            }
        }
        #endregion

        public void Show()
        {
            gridContainer.Children.Add(this);

            //截图
            List<FrameControl> controls = window.GetAllFrameControls();
            // Each visible frame gets a WebViewBrush snapshot of its browser, painted onto a
            // Rectangle named "rect_" plus the frame name. The live browser is then collapsed, so
            // the page stays visible as a still image while the dialog is open.
            foreach (var con in controls)
            {
                if(con.Visibility == Visibility.Visible)
                {
                    WebViewBrush brush = new WebViewBrush();
                    brush.SetSource(con.Browser);
                    // Redraw captures the browser's current content into the brush.
                    brush.Redraw();
                    Rectangle rect = new Rectangle();
                    rect.Name = "rect_" + con.Name;
                    rect.Fill = brush;

                    con._LayoutRoot.Children.Add(rect);
                    con.Browser.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            CloseDateTimePicker();
        }
        /// <summary>
        /// Finds the snapshot rectangles by the same "rect_" names Show gave them. Frames without
        /// one, such as those that were hidden when Show ran, keep their browser visibility
        /// unchanged.
        /// </summary>
        private void CloseDateTimePicker()
        {
            gridContainer.Children.Remove(this);
            List<FrameControl> controls = window.GetAllFrameControls();

            foreach (var con in controls)
            {
                Rectangle rect =  con._LayoutRoot.FindName("rect_" + con.Name) as Rectangle;
                if(rect != null)
                {
                    con._LayoutRoot.Children.Remove(rect);
                    con.Browser.Visibility = Visibility.Visible; 
                }
            }
        }
    }
}
