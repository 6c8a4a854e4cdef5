// What the XAML compiler generates for DateTimePicker.xaml, written by hand (XAML isn't compiled here): the named parts
// and InitializeComponent, which loads the view through Application.LoadComponent.
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;

namespace TelmeTia.Utilities.Dialog
{
    partial class DateTimePicker
    {
        internal Grid background;
        internal TextBlock txtTitle;
        internal Button btnSetup;
        internal Button btnCancel;
        internal Grid gridYear;
        internal Run txtYear;
        internal Grid gridMonth;
        internal Run txtMonth;
        internal Grid gridDay;
        internal Run txtDay;
        internal Grid gridHour;
        internal Run txtHour;
        internal Grid gridMinute;
        internal Run txtMinute;

        public void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("ms-appx:///Utilities/Dialog/DateTimePicker.xaml"));
        }
    }
}
