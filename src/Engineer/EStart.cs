/*
 * Declares three EventArgs payloads: an integer start result, a callback-and-info string pair, and
 * an update-check result made of a success flag and an XElement. Each constructor only copies its
 * arguments into public fields.
 */
using System;
using Windows.Storage.Streams;
using System.Xml.Linq;
using TelmeTia.Utilities;
using TelmeTia.Platform;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Security.Cryptography.DataProtection;

namespace TelmeTia.Engineer
{
    public class EventWidgetStarted : EventArgs
    {
        public int Result;
        public EventWidgetStarted(int result) { this.Result = result; }
    }

    public class EventWidgetResult : EventArgs
    {
        public string ResultCallback;
        public string ResultInfo;
        public EventWidgetResult(string callback, string info) { this.ResultCallback = callback; this.ResultInfo = info; }
    }

    public class EventCheckUpdateArgs : EventArgs
    {
        public bool flag;
        /// <summary>
        /// This field holds whatever XElement the constructor received, including null.
        /// </summary>
        public XElement result;
        public EventCheckUpdateArgs(bool success, XElement e)
        {
            flag = success;
            result = e;
        }

    }
}
