/*
 * Shows date and time picker dialogs for script calls and sends the chosen value back as a JSON
 * string callback. openDatePicker and openTimePicker turn the parameters into a DateTime and
 * report bad numbers through uexWidgetOne.cbError with code 1030201. Each then gives a
 * DateTimePicker the matching openDateCB or openTimeCB, which builds the reply.
 */
using System;
using TelmeTia.Utilities.Dialog;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace TelmeTia.EUEx
{
    public class EUExControl : EUExBase
    {
        private const string OpenDatePickerCB = "uexControl.cbOpenDatePicker";
        private const string OpenTimePickerCB = "uexControl.cbOpenTimePicker";
        private const string ErrorCB = "uexWidgetOne.cbError";

        public void openDatePicker(string inParameters)
        {
            string[] parameters = GetParameters(inParameters);//year,month,day
            // Any parameter count other than three, for year, month and day, returns without any
            // callback.
            if (parameters.Length != 3)
            {
                return;
            }
            DateTime dt = new DateTime();
            try
            {
                // A non-numeric part makes Convert throw, and an out-of-range date such as month
                // 13 or day 31 in April makes the DateTime constructor throw; both cases land in
                // the catch below.
                dt = new DateTime(Convert.ToInt32(parameters[0]), Convert.ToInt32(parameters[1]), Convert.ToInt32(parameters[2]));
            }
            catch
            {
                object[] callbackParams = new object[] { "", EUExErrCode.ERRCODE_1030201, EUExErrCode.ERRCODE_DESCRIPT_1030201 };
                ScriptCallback sc = new ScriptCallback(ErrorCB, callbackParams, false);
                DispatchEUExCallback(sc);
                return;
            }
            TelmeTia.Utilities.Dialog.DateTimePicker dateTimePickerDialog = new TelmeTia.Utilities.Dialog.DateTimePicker(control, ControlTypes.Date, new TelmeTia.Utilities.Dialog.ConfirmCallBack(openDateCB), dt);
            dateTimePickerDialog.Show();
        }

        public void openTimePicker(string inParameters)
        {
            string[] parameters = GetParameters(inParameters);//hour min
            if (parameters.Length != 2)
            {
                return;
            }
            DateTime dt = System.DateTime.Now;
            try
            {
                // Keeps today's date and the current second and replaces only the hour and minute,
                // so input 14 and 30 gives today at 14:30; an hour above 23 or a minute above 59
                // throws and is reported as error 1030201.
                dt = new DateTime(dt.Year, dt.Month, dt.Day, Convert.ToInt32(parameters[0]), Convert.ToInt32(parameters[1]), dt.Second);
            }
            catch
            {
                object[] callbackParams = new object[] { "", EUExErrCode.ERRCODE_1030201, EUExErrCode.ERRCODE_DESCRIPT_1030201 };
                ScriptCallback sc = new ScriptCallback(ErrorCB, callbackParams, false);
                DispatchEUExCallback(sc);
                return;
            }
            TelmeTia.Utilities.Dialog.DateTimePicker dateTimePickerDialog = new TelmeTia.Utilities.Dialog.DateTimePicker(control, ControlTypes.Time, new TelmeTia.Utilities.Dialog.ConfirmCallBack(openTimeCB), dt);
            dateTimePickerDialog.Show();
        }

        public void openInputDialog(string inParameters)
        {
        }

        public void openDateCB(DateTime dt)
        {
            // The fields are quoted strings without zero padding, so a date in May yields
            // 'month':'5'.
            string parameters = "{ 'year':'" + dt.Year + "', 'month':'" + dt.Month + "', 'day':'" + dt.Day + "' }";
            object[] callbackParams = new object[] { "", EUExConstants.Constant_CallbackDataType_Json, parameters };
            ScriptCallback sc = new ScriptCallback(OpenDatePickerCB, callbackParams, false);
            DispatchEUExCallback(sc);
        }

        public void openTimeCB(DateTime dt)
        {
            // The seconds of the picked time are left out; only the hour and minute are sent.
            string parameters = "{ 'hour':'" + dt.Hour + "', 'minute':'" + dt.Minute + "' }";
            object[] callbackParams = new object[] { "", EUExConstants.Constant_CallbackDataType_Json, parameters };
            ScriptCallback sc = new ScriptCallback(OpenTimePickerCB, callbackParams, false);
            DispatchEUExCallback(sc);
        }
    }
}
