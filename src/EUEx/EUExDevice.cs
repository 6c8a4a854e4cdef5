/*
 * Answers script queries about the device through the uexDevice.cbGetInfo callback. getInfo takes
 * one numeric code as text, picks the matching fact and sends it as a one-key JSON string with the
 * Json data type.
 */
using System;
using Windows.Devices.Input;
using Windows.Graphics.Display;
using Windows.Media.Capture;
using Windows.Security.ExchangeActiveSyncProvisioning;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;

namespace TelmeTia.EUEx
{
    public class EUExDevice : EUExBase
    {
        private const string GetInfoCB = "uexDevice.cbGetInfo";

        public void vibrate(string inParameters)
        {
        }

        public void cancelVibrate(string inParameters)
        {
        }

        public void getInfo(String inParameters)
        {
            string[] parameters = GetParameters(inParameters);
            // Zero parameters or more than one end the call with no callback.
            if (parameters.Length != 1)
                return;

            String paramType = parameters[0];
            // Any exception inside this block, including one from creating the device information
            // object for any code, ends the call with no callback sent.
            try
            {
                // This one-element array is what gets sent for code 0, codes 10 to 16 and any
                // unlisted code, because those paths leave it unchanged; the filled replies have
                // three elements.
                Object[] args = new Object[]{
                    EUExConstants.Constant_CallbackDataType_Json
                };
                EasClientDeviceInformation deviceInfo = new EasClientDeviceInformation();
                switch (paramType)
                {
                    case "0":
                        break;
                    case "1":
                        args = new Object[] { "",EUExConstants.Constant_CallbackDataType_Json,
                    "{\"os\":\""+deviceInfo.OperatingSystem+"\"}"
                };
                        break;
                    case "2":
                        args = new Object[] { "",EUExConstants.Constant_CallbackDataType_Json,
                        "{\"manufacturer\":\""+deviceInfo.SystemManufacturer+"\"}"
                };
                        break;
                    case "3":
                        KeyboardCapabilities keyboardCapabilities = new KeyboardCapabilities();
                        // KeyboardPresent is 0 when no keyboard is found, which maps to "0"; any
                        // other value maps to "1".
                        args = new Object[] { "",EUExConstants.Constant_CallbackDataType_Json, keyboardCapabilities.KeyboardPresent == 0 ?
                        "{\"keyboard\":\"0\"}":"{\"keyboard\":\"1\"}"};
                        break;
                    case "4":
                    case "5":
                    case "6":
                        // Codes 4, 5 and 6 all give the same fixed camera answer, and codes 7 and
                        // 8 give fixed zero answers, none of them querying hardware.
                        args = new Object[] { "",EUExConstants.Constant_CallbackDataType_Json, "{\"camera\":\"1\"}" };
                        break;
                    case "7":
                        args = new Object[] { "",EUExConstants.Constant_CallbackDataType_Json, "{\"gps\":\"0\"}" };
                        break;
                    case "8":
                        args = new Object[] { "",EUExConstants.Constant_CallbackDataType_Json, "{\"gprs\":\"0\"}" };
                        break;
                    case "9":
                        TouchCapabilities touchCapabilities = new TouchCapabilities();
                        // Touch follows the same rule as the keyboard: a TouchPresent of 0 gives
                        // "0" and any other value gives "1".
                        args = new Object[] { "",EUExConstants.Constant_CallbackDataType_Json, touchCapabilities.TouchPresent == 0 ?
                        "{\"touch\":\"0\"}":"{\"touch\":\"1\"}" };
                        break;
                    case "10":
                    case "11":
                    case "12":
                    case "13":
                    case "14":
                    case "15":
                    case "16":
                        break;
                }
                ScriptCallback sc = new ScriptCallback(GetInfoCB, args, false);
                DispatchEUExCallback(sc);
            }
            catch (Exception)
            {
            }
        }

    }
}
