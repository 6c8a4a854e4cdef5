/*
 * Builds a JavaScript statement for a script host out of a function name and an argument array.
 * The statement calls the function only when evaluating its name yields a function. The
 * constructor stores that statement in Args, always sets ScriptName to "eval", and records the
 * sync flag in isSync without using it further. Arguments are written in order: null as null,
 * strings between double quotes around JsonHelper output, and every other value as text.
 */
using Windows.UI.Xaml;
using TelmeTia.Utilities;
using System;
using System.Globalization;

namespace TelmeTia.EUEx
{
    public class ScriptCallback : EventArgs
    {
        public bool isSync;

        public string ScriptName { get; private set; }

        public string Args { get; private set; }

        public ScriptCallback(string function, object[] args, bool sync = false)
        {
            isSync = sync;
            // With null or empty args the else branch builds the same guard around an empty call,
            // such as app.show();.
            if (args != null && args.Length > 0)
            {
                int l = args.Length;
                ScriptName = "eval";
                // Trace: function app.show with args {null, 2, true} gives Args =
                // if(typeof(eval(app.show))=="function") app.show(null,2,true);, so nothing runs
                // when the name does not evaluate to a function.
                string strArgs = "if(typeof(eval(";
				strArgs += function;
                strArgs += "))==\"function\") ";
                strArgs += function;
                strArgs += "(";
                if (args[0] == null)
                {
                    strArgs += "null";
                }
                else if (args[0].GetType().FullName == "System.String")
                {
                    // The type is matched by full name, so only System.String is quoted; a char,
                    // for example, falls to the conversion below and is written unquoted.
                    strArgs += "\"";
					strArgs += JsonHelper.Serialize(args[0]);
                    strArgs += "\"";
                }
                else
                {
                    // Numbers and booleans are written as JavaScript reads them: 1.5, true.
                    strArgs += args[0] is bool ? args[0].ToString().ToLowerInvariant() : Convert.ToString(args[0], CultureInfo.InvariantCulture);
                }
                // Each argument after the first is preceded by a comma, so the list never ends
                // with a separator.
                for (int i = 1; i < l; i++)
                {
                    strArgs += ",";
                    if (args[i] == null)
                    {
                        strArgs += "null";
                    }
                    else if (args[i].GetType().FullName == "System.String")
                    {
                        strArgs += "\"";
                        strArgs += JsonHelper.Serialize(args[i]);
                        strArgs += "\"";
                    }
                    else
                    {
                        strArgs += args[i] is bool ? args[i].ToString().ToLowerInvariant() : Convert.ToString(args[i], CultureInfo.InvariantCulture);
                    }

                }
                strArgs += ");";
                Args = strArgs;
            }
            else
            {
                ScriptName = "eval";
                string strArgs = "if(typeof(eval(";
				strArgs += function;
                strArgs += "))==\"function\") ";
                strArgs += function;
                strArgs += "(";
                strArgs += ");";
                Args = strArgs;
            }
        }
    }
}
