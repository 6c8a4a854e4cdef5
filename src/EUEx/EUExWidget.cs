/*
 * Bridges script calls to widget management: starting, finishing and removing widgets, update
 * checks, opener info and push-related calls. Start and update results come back as events from
 * the widget manager; this class subscribes to them and turns them into script callbacks. A
 * widget's finish result is instead run in the page as script built around a callback name that is
 * checked first. Requests whose parameters are too few return without a callback.
 */
using System;
using System.IO;
using System.Text;
using Windows.UI.Popups;
using TelmeTia.Utilities;
using TelmeTia.Platform;
using Windows.Storage;
using TelmeTia.Engineer;
using Windows.Networking.PushNotifications;
using Windows.Foundation;
using Windows.Data.Xml.Dom;
using Windows.Networking.Connectivity;
using System.Net;

namespace TelmeTia.EUEx
{
    class EUExWidget : EUExBase
    {
        /// <summary>
        /// Taken from the static WidgetOne instance when this object is created.
        /// </summary>
        EWidgetsMgr widgetMgr = EUExBase.WidgetOne.widgetsMgr;
        string widgetId = string.Empty;

        const string UexHistoryBack = "window.history.back";
        const string startWidgetCB = "uexWidget.cbStartWidget";
        const string removeWidgetCB = "uexWidget.cbRemoveWidget";
        const string getOpenerInfoCB = "uexWidget.cbGetOpenerInfo";
        const string checkUpdateCB = "uexWidget.cbCheckUpdate";
        const string getPushInfoCB = "uexWidget.cbGetPushInfo";
        const string getPushStateCB = "uexWidget.cbGetPushState";
        /// <summary>
        /// Holds the callback name set by setPushNotifyCallback.
        /// </summary>
        string needCallbackFunction = "";
        private string channelName = "ToastSampleChannel";

        /// <summary>
        /// Needs widget id, animation id, opener and data, with an optional fifth value for the
        /// animation duration that defaults to "". An unknown widget id returns with no callback.
        /// </summary>
        public void startWidget(string inParameters)
        {
            string widgetId;
            string animDuration;
            string opener;
            string data;
            string animId;
            string[] paras = GetParameters(inParameters);
            if (paras.Length >= 4)
            {
                widgetId = paras[0];
                animId = paras[1];
                opener = paras[2];
                data = paras[3];
                if (paras.Length >= 5)
                {
                    animDuration = paras[4];
                }
                else
                    animDuration = "";
            }
            else
                return;
            // The result is discarded. This only makes a non-numeric animation id throw before the
            // widget is looked up.
            Convert.ToInt32(animId);

            EWidget widget = widgetMgr.GetWidgetById(widgetId);
            if (widget == null)
            {
                return;
            }
            widget.SetWidgetStartInfo(data, opener, animId, animDuration);

            // This page's handlers are removed before they are added, so a repeated start (one that
            // the stack refuses, too) does not stack duplicate callbacks.
            widget.OnStartedCallback -= new EventHandler<EventWidgetStarted>(widget_OnStartedCallback);
            widget.OnFinishCallback -= new EventHandler<EventWidgetResult>(widget_OnFinishCallback);
            widget.OnStartedCallback += new EventHandler<EventWidgetStarted>(widget_OnStartedCallback);
            widget.OnFinishCallback += new EventHandler<EventWidgetResult>(widget_OnFinishCallback);
            bool r = widgetMgr.StartWidget(widget);
            // A refused start is reported as failed through the same handler that a real start
            // event uses, so script sees one callback either way.
            if (!r)
            {
                widget_OnStartedCallback(null, new EventWidgetStarted(EUExConstants.Constant_CallbackIntValue_Failed));
            }
        }

        /// <summary>
        /// Runs the result callback only when its name passes IsScriptFunctionName. The result is
        /// serialized to JSON, escaped for a single-quoted literal, and wrapped in a typeof guard
        /// so that a name resolving to no function does nothing. For example, name "app.done" with
        /// result text it's becomes app.done('...it\'s...').
        /// </summary>
        void widget_OnFinishCallback(object sender, EventWidgetResult e)
        {
            if (!IsScriptFunctionName(e.ResultCallback))
            {
                return;
            }
            string resultInfo = JsonHelper.Serialize(e.ResultInfo) ?? string.Empty;
            // Quotes, carriage returns, line feeds and the two Unicode line separators would
            // otherwise end or break the single-quoted literal.
            resultInfo = resultInfo.Replace("'", "\\'")
                                   .Replace("\r", "\\r")
                                   .Replace("\n", "\\n")
                                   .Replace("\u2028", "\\u2028")
                                   .Replace("\u2029", "\\u2029");
            string script = "if(typeof(eval('";
            script += e.ResultCallback;
            script += "'))=='function') ";
            script += e.ResultCallback;
            script += "('";
            script += resultInfo;
            script += "');";
            control.Browser.InvokeScript("eval", new string[] { script });
        }

        /// <summary>
        /// Accepts only dot-separated identifiers whose parts are non-empty, do not start with a
        /// digit and contain only letters, digits, '_' or '$'. For example, "a.b1" passes, while
        /// "a..b", "1a" and "f()" fail. Unicode letters also pass.
        /// </summary>
        private static bool IsScriptFunctionName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            foreach (string part in name.Split('.'))
            {
                if (part.Length == 0 || char.IsDigit(part[0]))
                {
                    return false;
                }
                foreach (char c in part)
                {
                    if (!char.IsLetterOrDigit(c) && c != '_' && c != '$')
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reports the event's integer result on the start callback.
        /// </summary>
        void widget_OnStartedCallback(object sender, EventWidgetStarted e)
        {
            object[] result = { String.Empty, EUExConstants.Constant_CallbackDataType_Int, e.Result};
            ScriptCallback obj = new ScriptCallback(startWidgetCB, result, false);
            DispatchEUExCallback(obj);
        }

        /// <summary>
        /// Acts on the manager's current widget, whatever the calling page is.
        /// </summary>
        public void finishWidget(string inParameters)
        {
            string finishData;
            string[] paras = GetParameters(inParameters);
            if (paras.Length >= 1)
            {
                finishData = paras[0];
            }
            else
                return;
            widgetMgr.currentWidget.FinishCurrentWidget(finishData);
        }

        public async void removeWidget(string inParameters)
        {
            string widgetId;
            string[] paras = GetParameters(inParameters);
            if (paras.Length >= 1)
            {
                widgetId = paras[0];

            }
            else
                return;
            // The manager's boolean result maps directly to the success or failed value.
            bool result = await widgetMgr.RemoveWidget(control, widgetId);
            if (result)
            {
                object[] r = { string.Empty, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Success };
                ScriptCallback obj = new ScriptCallback(removeWidgetCB, r, false);
                DispatchEUExCallback(obj);
            }
            else
            {
                object[] r = { string.Empty, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                ScriptCallback obj = new ScriptCallback(removeWidgetCB, r, false);
                DispatchEUExCallback(obj);
            }
        }



        /// <summary>
        /// Checks the widget of this control's window.
        /// </summary>
        public void checkUpdate(string inParameters)
        {
            // The handler is removed before it is added, so each check answers once.
            widgetMgr.OnCheckUpdateCallback -= new EventHandler<EventCheckUpdateArgs>(cbCheckUpdate);
            widgetMgr.OnCheckUpdateCallback += new EventHandler<EventCheckUpdateArgs>(cbCheckUpdate);
            widgetMgr.CheckUpdate(control.window.widget);
        }

        /// <summary>
        /// Only a result with flag set produces a callback. A result with child elements counts as
        /// an update, and one without counts as no update.
        /// </summary>
        private void cbCheckUpdate(object sender, EventCheckUpdateArgs e)
        {
            if (e.flag)
            {
                object[] r;
                if (e.result.HasElements)
                {
                    string map = string.Empty;
                    map += "{\"result\":\"";
                    map += EUExConstants.JSON_Value_Update;
                    map += "\",\"name\":\"";
                    // A missing element casts to null and appends as nothing, leaving an empty
                    // field.
                    map += (string)e.result.Element("updateFileName");
                    map += "\",\"size\":\"";
                    map += (string)e.result.Element("fileSize");
                    map += "\",\"url\":\"";
                    map += (string)e.result.Element("updateFileUrl");
                    map += "\",\"version\":\"";
                    map += (string)e.result.Element("version");
                    map += "\"" + "}";

                    r = new object[] { string.Empty, EUExConstants.Constant_CallbackDataType_Json, map };
                    ScriptCallback obj = new ScriptCallback(checkUpdateCB, r, false);
                    DispatchEUExCallback(obj);
                }
                else
                {
                    string map = string.Empty;
                    // Unlike the update case, the constant is written without quotes, so its text
                    // forms the JSON value directly.
                    map += "{\"result\":";
                    map += EUExConstants.JSON_Value_NoUpdate;
                    map += "}";

                    r = new object[] { string.Empty, EUExConstants.Constant_CallbackDataType_Json, map };
                    ScriptCallback obj = new ScriptCallback(checkUpdateCB, r, false);
                    DispatchEUExCallback(obj);
                }
            }
        }

        public void loadApp(string inParameters)
        {

        }

        /// <summary>
        /// Any exception is swallowed, so script gets no callback.
        /// </summary>
        public void getOpenerInfo(string inParameters)
        {
            try
            {
                string openerInfo = control.window.widget.GetOpenerInfo();
                object[] r = { String.Empty, EUExConstants.Constant_CallbackDataType_Text, openerInfo };
                ScriptCallback obj = new ScriptCallback(getOpenerInfoCB, r, false);
                DispatchEUExCallback(obj);
            }
            catch
            {

            }
        }

        string receivePushContent = null;
        /// <summary>
        /// Answers only when receivePushContent holds text; otherwise no callback is sent.
        /// </summary>
        public void getPushInfo(string inParameters)
        {
            if (receivePushContent != null)
            {
                object[] r = { String.Empty, EUExConstants.Constant_CallbackDataType_Text, receivePushContent };
                ScriptCallback obj = new ScriptCallback(getPushInfoCB, r, false);
                DispatchEUExCallback(obj);

            }

        }

        /// <summary>
        /// Stores the first parameter as the push callback name; with no parameters the previous
        /// value stays.
        /// </summary>
        public void setPushNotifyCallback(string inParameters)
        {
            string[] paras = base.GetParameters(inParameters);
            if (paras.Length >= 1)
            {
                needCallbackFunction = paras[0];
            }
        }
        /// <summary>
        /// The body that RequestStreamCallback writes as UTF-8.
        /// </summary>
        string postData = "";
        public void setPushInfo(string inParameters)
        {
            string[] paras = GetParameters(inParameters);
            if (paras.Length >= 2)
            {
            }
        }

        // send post data
        private void RequestStreamCallback(IAsyncResult result)
        {
            try
            {
                // The request must be passed as AsyncState. The stream is closed before
                // BeginGetResponse so the body is complete when the response is requested.
                HttpWebRequest request = result.AsyncState as HttpWebRequest;
                Stream stream = request.EndGetRequestStream(result);
                byte[] buffer = Encoding.UTF8.GetBytes(postData);
                stream.Write(buffer, 0, buffer.Length);
                stream.Flush();
                stream.Dispose();
                request.BeginGetResponse(new AsyncCallback(ResponseCallback), request);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Reads the whole response and discards it. Only WebException is caught, so other
        /// exceptions leave this callback.
        /// </summary>
        private void ResponseCallback(IAsyncResult result)
        {
            HttpWebRequest request = result.AsyncState as HttpWebRequest;
            try
            {
                HttpWebResponse response = request.EndGetResponse(result) as HttpWebResponse;
                if (response != null)
                {
                    Stream stream = response.GetResponseStream();
                    StreamReader reader = new StreamReader(stream);
                    reader.ReadToEnd();
                    stream.Dispose();
                    reader.Dispose();
                }
            }
            catch (WebException)
            {
            }
        }

        public void setPushState(string inParameters)
        {
            string[] paras = GetParameters(inParameters);
            if (paras.Length >= 1)
            {
            }
        }

        /// <summary>
        /// Always reports 0.
        /// </summary>
        public void getPushState(string inParameters)
        {
            object[] r = { String.Empty, EUExConstants.Constant_CallbackDataType_Int, 0 };
            ScriptCallback obj = new ScriptCallback(getPushStateCB, r, false);
            DispatchEUExCallback(obj);
        }


        public void startPush()
        {
        }

        /// <summary>
        /// Appends the key to a fixed base address with no separator or encoding.
        /// </summary>
        private string getPushAddress(String pushKey)
        {
            String str = "http://db3.notify.live.net/throttledthirdparty/01.00/";
            return str + pushKey;
        }
    }
}
