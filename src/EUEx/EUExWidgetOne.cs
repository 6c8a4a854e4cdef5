/*
 * Answers script calls about widgets by building a three-element array (an empty string or null, a
 * data-type constant, then the value) and passing it with a fixed callback name to
 * DispatchEUExCallback from EUExBase. Every method reads the same widget manager, captured when
 * the object is created. The widget count and widget-by-index calls return silently unless
 * EWidgetOne.IsDevelopVersion is true. Exceptions raised inside the try blocks are caught and
 * discarded, so the script then receives no callback at all.
 */
using System;
using TelmeTia.Engineer;

namespace TelmeTia.EUEx
{
    class EUExWidgetOne
        :EUExBase
    {
        /// <summary>
        /// Read once from WidgetOne.widgetsMgr when this object is constructed, so a later
        /// reassignment of that field is not seen here.
        /// </summary>
        private EWidgetsMgr widgetMgr = WidgetOne.widgetsMgr;
        private const string PlatformCB = "uexWidgetOne.cbGetPlatform";
        const string WidgetNumberCB = "uexWidgetOne.cbGetWidgetNumber";
        const string WidgetInfoCB = "uexWidgetOne.cbGetWidgetInfo";
        const string CurrentWidgetInfoCB = "uexWidgetOne.cbGetCurrentWidgetInfo";
        const string CleanCacheCB = "uexWidgetOne.cbCleanCache";
        const string MainWidgetIdCB = "uexWidgetOne.cbGetMainWidgetId";

        /// <summary>
        /// The input is ignored, and Platform_Windows8 is both sent through the callback and
        /// returned to the caller.
        /// </summary>
        public int getPlatform(string inParameters)
        {
            object[] callbackParams = new object[]{
                string.Empty,
                EUExConstants.Constant_CallbackDataType_Int,
                EUExConstants.Platform_Windows8
            };

            var cb = new ScriptCallback(PlatformCB, callbackParams, false);
            this.DispatchEUExCallback(cb);

            return EUExConstants.Platform_Windows8;
        }

        public void getWidgetNumber(string inParameters)
        {
            // Outside a develop build the method returns before any callback is dispatched.
            if (!EWidgetOne.IsDevelopVersion)
                return;

            // Called before the try block, so an exception from GetWidgetNumber reaches the caller
            // instead of being swallowed.
            int count = widgetMgr.GetWidgetNumber();
            try
            {
                object[] callbackParams = new object[]{
                    string.Empty,
                    EUExConstants.Constant_CallbackDataType_Int,
                    count
                };

                var cb = new ScriptCallback(WidgetNumberCB, callbackParams, false);
                this.DispatchEUExCallback(cb);
            }
            catch (Exception)
            {

            }
        }

        public void getWidgetInfo(string inIndex)
        {
            if (!EWidgetOne.IsDevelopVersion)
                return;

            int index = 0;
            // A non-numeric input such as "abc" ends the call with no callback, while "2" becomes
            // index 2 and goes straight to GetWidgetByIndex.
            if (!int.TryParse(inIndex, out index))
                return;

            EWidget widget = widgetMgr.GetWidgetByIndex(index);
            try
            {
                // If GetWidgetByIndex gave null, reading its fields throws here inside the try,
                // and the empty catch drops the callback.
                object[] callbackParams = new object[]{
                    null,
                    EUExConstants.Constant_CallbackDataType_Json,
                    "{\"widgetId\":\"" + widget.widgetId + "\",\"appId\":\"" + widget.appId + "\",\"version\":\"" + widget.ver + "\",\"name\":\"" + widget.widgetName + "\",\"icon\":\"" + widget.iconPath + "\"}"
                };

                var cb = new ScriptCallback(WidgetInfoCB, callbackParams, false);
                this.DispatchEUExCallback(cb);
            }
            catch (Exception)
            {

            }
        }

        public void getCurrentWidgetInfo(string inParameters)
        {
            try
            {
                EWidget widget = widgetMgr.currentWidget;
                object[] callbackParams = new object[]{
                    null,
                    EUExConstants.Constant_CallbackDataType_Json,
                    "{\"widgetId\":\"" + widget.widgetId + "\",\"appId\":\"" + widget.appId + "\",\"version\":\"" + widget.ver + "\",\"name\":\"" + widget.widgetName + "\",\"icon\":\"" + widget.iconPath + "\"}"
                };

                // This is the only callback in the class that passes true as the third
                // ScriptCallback argument.
                var cb = new ScriptCallback(CurrentWidgetInfoCB, callbackParams, true);
                this.DispatchEUExCallback(cb);
            }
            catch (Exception)
            {

            }
        }

        public void exit(string inParameters)
        {

        }

        public void cleanCache(string inParameters)
        {
            // Sends Constant_CallbackIntValue_Failed on every call without touching any cache.
            var cb = new ScriptCallback(CleanCacheCB, new object[] { null, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed }, false);
            this.DispatchEUExCallback(cb);
        }

        public void getMainWidgetId(string inParameters)
        {
            try
            {
                // The text sent is MainWidget.appId, and a null MainWidget throws here, so the
                // catch sends nothing.
                string widgetId = widgetMgr.MainWidget.appId;
                var cb = new ScriptCallback(MainWidgetIdCB, new object[] { null, EUExConstants.Constant_CallbackDataType_Text, widgetId }, false);
                this.DispatchEUExCallback(cb);
            }
            catch (Exception)
            {

            }
        }
    }
}
