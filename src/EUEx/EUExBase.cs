/*
 * Shared base for the plugin classes: it holds the FrameControl used for path lookups, splits H5
 * input strings on "&&", runs a plugin action by method name through reflection, and forwards
 * results to the page through the OnEUExCallback event until Dispose detaches every handler.
 */
using System;
using TelmeTia.Engineer;
using TelmeTia.Engineer.WindowControl;
using TelmeTia.EUEx;
using TelmeTia.Platform;
using System.Reflection;

namespace TelmeTia.EUEx
{
    /// <summary>
    /// 插件基类
    /// </summary>
    public abstract class EUExBase : IDisposable
    {
        /// <summary>
        /// Static, so every plugin shares one instance; EUExAudio reaches the root page through it.
        /// </summary>
        public static EWidgetOne WidgetOne;

        /// <summary>
        /// 用于文件绝对路径转换,以及打开window当前帧页
        /// </summary>
        protected FrameControl control;

        /// <summary>
        /// 对H5窗口进行回调
        /// </summary>
        public event EventHandler<ScriptCallback> OnEUExCallback;

        /// <summary>
        /// 构造
        /// </summary>
        public EUExBase()
        {
           
        }

        /// <summary>
        /// 带窗口当前帧的构造
        /// </summary>
        /// <param name="con"></param>
        internal EUExBase(FrameControl con)
        {
            control = con;
        }

        /// <summary>
        /// Replaces the frame after construction; later path lookups use the new frame.
        /// </summary>
        internal void SetControl(FrameControl fc)
        {
            this.control = fc;
        }

        /// <summary>
        /// 分割H5传入的参数
        /// </summary>
        /// <param name="inParameters"></param>
        /// <returns></returns>
        public string[] GetParameters(string inParameters)
        {
            // Null, empty or whitespace input gives one empty element, so callers can test Length
            // >= 1 and read [0] without an index error.
            if (String.IsNullOrWhiteSpace(inParameters))
            {
                return new string[] { "" };
            }
            string[] split = new string[] {"&&"};
            // StringSplitOptions.None keeps empty parts: "a&&b" gives {"a","b"} and "a&&" gives
            // {"a",""}.
            string[] para = inParameters.Split(split , StringSplitOptions.None);
            return para;
        }

        /// <summary>
        /// 反射调用方法,方法必须是成员方法且为public
        /// </summary>
        /// <param name="methodName">方法名</param>
        /// <param name="args">参数</param>
        /// <returns></returns>
        public object InvokeMethodNamed(string methodName, params object[] args)
        {
            // GetDeclaredMethod looks only at methods declared on the runtime class itself, not
            // inherited ones; an unmatched name throws MissingMemberException.
            var method = this.GetType().GetTypeInfo().GetDeclaredMethod(methodName);
            if (method != null)
            {
                return method.Invoke(this, args);
            }
            throw new MissingMemberException();
        }

        /// <summary>
        /// 对H5窗口回调信息
        /// </summary>
        /// <param name="result"></param>
        public void DispatchEUExCallback(ScriptCallback result)
        {
            // With no subscriber, or after Dispose, the result is dropped without error.
            if (OnEUExCallback != null)
            {
                OnEUExCallback(this, result);
            }
        }

        /// <summary>
        /// 释放插件对象资源
        /// </summary>
        public void Dispose()
        {
            OnEUExCallback = null;
        }
    }
}
