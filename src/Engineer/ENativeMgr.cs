/*
 * Routes commands from a web page to native service objects. On first use of a service name, it
 * creates one EUExBase by reflection and caches it by that name. Each new service gets the
 * FrameControl from its first command and a handler that sends its ScriptCallback results back to
 * the WebView as script calls. Failures while creating or invoking a service are caught and
 * dropped. Callbacks marked isSync call the script directly, and the others are queued on the
 * WebView's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using System.IO;
using TelmeTia.Utilities;
using TelmeTia.Engineer.WindowControl;
using Windows.UI.Core;
using TelmeTia.EUEx;

namespace TelmeTia.Engineer
{
    public class ENativeMgr
    {
        /// <summary>
        /// This WebView receives every script callback; it is set once in the constructor.
        /// </summary>
        private readonly WebView webBrowser;
        /// <summary>
        /// Keys are full service names, and an entry is stored only after SetControl succeeded on
        /// the new instance.
        /// </summary>
        private Dictionary<string, EUExBase> ServiceDict = new Dictionary<string, EUExBase>();

        public ENativeMgr(ref WebView browser)
        {
            if (browser == null) { throw new ArgumentNullException("browser"); }
            webBrowser = browser;            
        }


        public void ProcessCommand(CommandParse commandParams, FrameControl control)
        {
            if (commandParams == null)
            {
                throw new ArgumentNullException("commandParams");
            }

            string service = commandParams.Service;
            
            if (string.IsNullOrEmpty(commandParams.Service))
            {
                throw new ArgumentNullException("Service", "service to create can't be null");
            }
            
            // Only the first command for a name creates the service, and the control passed with
            // later commands is not applied to the cached instance.
            if (!ServiceDict.ContainsKey(service))
            {
                try 
                {
                    Type nativeType = this.GetServiceNativeType(service);

                    if (nativeType != null)
                    {
                        // If the type does not derive from EUExBase, as gives null and SetControl
                        // throws; the catch drops this, nothing is cached, and the next command
                        // for that name tries again.
                        var instance = Activator.CreateInstance(nativeType) as EUExBase;
                        instance.SetControl(control);
                        ServiceDict[service] = instance;
                        EventHandler<ScriptCallback> callback = delegate(object o, ScriptCallback res)
                        {
                            InvokeScriptCallback(res);
                        };
                        ServiceDict[service].OnEUExCallback += callback;
                    }
                }
                catch (Exception)
                {
                    // swallow all exception is to prevent malicious service to crash the program
                }
            }

            // The second check covers a type that was not found or failed to build; in that case
            // the command is dropped without any signal.
            if (ServiceDict.ContainsKey(service))
            {
                try {
                    // Method and Args are passed through unchanged, and the service decides how to
                    // interpret them.
                    ServiceDict[service].InvokeMethodNamed(commandParams.Method, commandParams.Args);
                } catch (Exception) {
                    // swallow all exception is to prevent malicious service to crash the program
                }
            }
        }

        /// <summary>
        /// A null script or an empty ScriptName throws before any call is made to the WebView.
        /// </summary>
        private async void InvokeScriptCallback(ScriptCallback script)
        {
            DispatchedHandler handler = null;
            if (script == null)
            {
                throw new ArgumentNullException("script");
            }

            if (String.IsNullOrEmpty(script.ScriptName))
            {
                throw new ArgumentNullException("ScriptName");
            }

            // The isSync path calls InvokeScript on the current thread without going through the
            // dispatcher.
            if (script.isSync)
            {
                // this maybe a synchronous result, invoke it directly
                try
                {
                    // Args is wrapped as a one-element array, so the page function receives a
                    // single string argument.
                    this.webBrowser.InvokeScript(script.ScriptName, new[] { script.Args});
                }
                catch (Exception)
                {
                    // swallow all the exception to prevent from it crashing
                }
            }
            else
            {
                // run on UI thread
                if (handler == null)
                   handler = delegate()
                   {
                       try
                       {
                           this.webBrowser.InvokeScript(script.ScriptName, new[] { script.Args });
                       }
                       catch (Exception)
                       {
                           // swallow all the exception to prevent from it crashing
                       }
                   };
                // For results that are not synchronous, the script call is queued on the WebView's
                // UI thread at normal priority.
                await webBrowser.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, handler);
            }
        }

         private Type GetServiceNativeType(string service)
        {
            // Drops the first three characters of the service name and prefixes "EUEx", so
            // "xyzFoo" resolves to TelmeTia.EUEx.EUExFoo. Names shorter than three characters
            // throw, and that exception is caught by the caller.
            string subServicename = "EUEx" + service.Substring(3);
            // A name without an assembly part is looked up only in the calling assembly and
            // mscorlib, and the result is null if the type is not found there.
            Type value = Type.GetType("TelmeTia.EUEx." + subServicename);
            if (value != null) { return value; }

            return null;
        }

        private string GetAssemblyPathByService(string name)
        {
            // Builds ./Models/<name minus its first three characters>Plugin/lib/<name>, so
            // "xyzFoo" gives ./Models/FooPlugin/lib/xyzFoo.
            string modelDirectory = @"./Models";
            string dirname = name.Substring(3) + "Plugin";
            string pluginDirname = @"lib";
            string dllname = name;
            string assemblyPath = Path.Combine(modelDirectory, dirname, pluginDirname, dllname);
            return assemblyPath;
        }

    }
}
