/*
 * Sends a text message through the default SMS device to each comma-separated recipient and
 * reports the result to script through callbacks dispatched by the base class. The parameter
 * string is split by GetParameters, and send needs exactly two entries: the recipient list and the
 * message body. If the device cannot be obtained or is not Ready, uexWidgetOne.onError is raised
 * with code 1180108. A failure while sending reports the recipient being sent at that moment with
 * code 1180201, and success raises uexSMS.cbSend with the integer 1.
 */
using System;
using System.Net.Http;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Devices;
using Windows.ApplicationModel.Resources.Core;
using Windows.UI.Popups;
using Windows.Data.Json;
using Windows.ApplicationModel.Core;
using Windows.ApplicationModel;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Notifications;
using Windows.Data.Xml.Dom;
using Windows.ApplicationModel.DataTransfer;
using Windows.System;
using Windows.ApplicationModel.Payments;
using Windows.UI.Xaml;
using Windows.Devices.Sms;

namespace TelmeTia.EUEx
{
    /// <summary>
    /// 短信模块
    /// </summary>
    public class EUExSMS : EUExBase
    {
        /// <summary>
        /// 回调发送状态
        /// </summary>
        const string SendCB = "uexSMS.cbSend";

        /// <summary>
        /// 回调错误信息
        /// </summary>
        const string ErrorCB = "uexWidgetOne.onError";

        /// <summary>
        /// 打开发送短信界面
        /// </summary>
        /// <param name="inParameters">参数(JSON格式)收件人号码</param>
        public void open(string inParameters)
        {
            // open ignores inParameters and dispatches the 1180108 error callback every time it is
            // called.
            Object[] args = { "SMS", EUExErrCode.ERRCODE_1180108, EUExErrCode.ERRCODE_DESCRIPT_1180108 };
            ScriptCallback cb = new ScriptCallback(EUExSMS.ErrorCB, args, false);
            DispatchEUExCallback(cb);
        }

        /// <summary>
        /// 短信发送
        /// </summary>
        /// <param name="inParameters">参数(JSON格式)收件人,短信内容</param>
        public async void send(string inParameters)
        {
            // Any entry count other than two returns at once, without any callback, so script gets
            // neither success nor error.
            String[] parameters = GetParameters(inParameters);
            if (parameters.Length != 2)
            {
                return;
            }

            // Recipients are comma-separated; empty entries from ",," or a trailing comma are
            // skipped.
            string[] recipients = parameters[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string messageText = parameters[1];

            SmsDevice smsDevice;
            try
            {
                // send is async void, so the caller cannot observe an exception from this await;
                // the catch turns a failed device lookup into the error callback instead.
                smsDevice = await SmsDevice.GetDefaultAsync();
            }
            catch
            {
                Object[] args = { "SMS", EUExErrCode.ERRCODE_1180108, EUExErrCode.ERRCODE_DESCRIPT_1180108 };
                ScriptCallback cb = new ScriptCallback(EUExSMS.ErrorCB, args, false);
                DispatchEUExCallback(cb);
                return;
            }
            // Tracks the recipient being attempted so the error callback can name it. Messages to
            // earlier recipients have already gone out. Example: with recipients a,b,c where b
            // fails, a is sent, the callback carries b, and c is never tried.
            String failedRecipient = String.Empty;
            try
            {
                // If the device is not Ready, nothing is sent and error 1180108 is reported.
                if (smsDevice.DeviceStatus == SmsDeviceStatus.Ready)
                {
                    foreach (string recipient in recipients)
                    {
                        failedRecipient = recipient;
                        SmsTextMessage smsMessage = new SmsTextMessage();
                        smsMessage.To = recipient;
                        smsMessage.Body = messageText;

                        // Sends are awaited one at a time, in list order.
                        await smsDevice.SendMessageAsync(smsMessage);
                    }
                }
                else
                {
                    Object[] notReadyArgs = { "SMS", EUExErrCode.ERRCODE_1180108, EUExErrCode.ERRCODE_DESCRIPT_1180108 };
                    DispatchEUExCallback(new ScriptCallback(EUExSMS.ErrorCB, notReadyArgs, false));
                    return;
                }

                // Reached only after the loop finishes; with an empty recipient list (for example
                // the input "," after splitting) nothing is sent and success is still reported.
                Object[] args = { "", EUExConstants.Constant_CallbackDataType_Int, 1 };
                ScriptCallback cb = new ScriptCallback(EUExSMS.SendCB, args, false);
                DispatchEUExCallback(cb);
            }
            catch
            {
                Object[] args = { failedRecipient, EUExErrCode.ERRCODE_1180201, EUExErrCode.ERRCODE_DESCRIPT_1180201 };
                ScriptCallback cb = new ScriptCallback(EUExSMS.ErrorCB, args, false);
                DispatchEUExCallback(cb);
                smsDevice = null;
                return;
            }
        }
    }
}
