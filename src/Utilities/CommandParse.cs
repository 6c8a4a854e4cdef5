using System;

namespace TelmeTia.Utilities
{
    /// <summary>
    /// 解析JavaScript端传至c#的指令
    /// </summary>
    public class CommandParse
    {
        private const string STRING_ARGUMENTS_PREFIX = "uex://";
        /// <summary>
        /// Separates the service.method part from the argument text. The split uses
        /// RemoveEmptyEntries, so empty pieces around it are dropped.
        /// </summary>
        private const string STRING_METHOD_SPLIT_TAG = "/?";
        private const string STRING_ARGUMENTS_SPLIT_TAG = "&&";

        /// <summary>
        /// Set to "uex" on every instance Parse returns.
        /// </summary>
        public string Protocol { get; private set; }
        public string Service { get; private set; }
        public string Method { get; private set; }
        /// <summary>
        /// Holds exactly one element: the text after /? as one unsplit string, or an empty string
        /// when no argument follows.
        /// </summary>
        public string[] Args { get; private set; }

        /// <summary>
        /// 解析JavaScript端传至c#的指令
        /// </summary>
        /// <param name="commandStr">指令字符串</param>
        /// <returns>解析同的CommandParse实例，如果参数不正确，则返回null</returns>
        public static CommandParse Parse(string commandStr)
        {
            if (string.IsNullOrEmpty(commandStr))
            {
                return null;
            }

            // Window message and error notifications are rejected before the prefix is checked.
            if (commandStr.StartsWith("window.onmessage ::") ||
              commandStr.StartsWith("window.onerror ::"))
            {
                return null;
            }

            //is uex event
            bool isUEXEvent = commandStr.StartsWith(STRING_ARGUMENTS_PREFIX);
            if (!isUEXEvent)
            {
                return null;
            }

            string commandArgumentStr = commandStr.Substring(STRING_ARGUMENTS_PREFIX.Length);

            if (string.IsNullOrEmpty(commandArgumentStr))
            {
                return null;
            }

            CommandParse parse = new CommandParse();

            parse.Protocol = "uex";

            string[] methodSplit = { STRING_METHOD_SPLIT_TAG };

            string[] methodSplitResult = commandArgumentStr.Split(methodSplit, StringSplitOptions.RemoveEmptyEntries);

            if (methodSplitResult.Length == 2)
            {
                // The name must contain exactly one dot, so "a.b.c" or "ab" yields null.
                string[] serviceMethodPair = methodSplitResult[0].Split(new char[] { '.' });

                if (serviceMethodPair.Length == 2)
                {
                    parse.Service = serviceMethodPair[0];
                    parse.Method = serviceMethodPair[1];
                    parse.Args = new[] { methodSplitResult[1] };
                }
                else
                {
                    return null;
                }
            }
            else if (methodSplitResult.Length > 2)
            {
                // More than one /? separator, as in "a.b/?x/?y", is rejected.
                return null;
            }
            else
            {
                // Here at most one piece remains, so no argument was given. The bare, trailing "/"
                // and trailing "/?" forms below all set Args to [""].
                string serviceMethod = commandArgumentStr;

                if (commandArgumentStr.EndsWith("/"))
                {
                    // Drops the trailing slash so that "a.b/" parses as service "a" and method
                    // "b".
                    serviceMethod = commandArgumentStr.Substring(0, commandArgumentStr.Length - 1);
                    string[] serviceMethodPair = serviceMethod.Split(new char[] { '.' });

                    if (serviceMethodPair.Length != 2)
                    {
                        return null;
                    }

                    parse.Service = serviceMethodPair[0];
                    parse.Method = serviceMethodPair[1];
                    parse.Args = new[] { "" };
                }
                else if (commandArgumentStr.EndsWith(STRING_METHOD_SPLIT_TAG))
                {
                    // The split has already removed the trailing "/?", so piece 0 of "a.b/?" is
                    // "a.b".
                    serviceMethod = methodSplitResult[0];
                    string[] serviceMethodPair = serviceMethod.Split(new char[] { '.' });

                    if (serviceMethodPair.Length != 2)
                    {
                        return null;
                    }

                    parse.Service = serviceMethodPair[0];
                    parse.Method = serviceMethodPair[1];
                    parse.Args = new[] { "" };
                }
                else
                {
                    string[] serviceMethodPair = serviceMethod.Split(new char[] { '.' });

                    if (serviceMethodPair.Length != 2)
                    {
                        return null;
                    }

                    parse.Service = serviceMethodPair[0];
                    parse.Method = serviceMethodPair[1];
                    parse.Args = new[] { "" };
                }
            }

            return parse;
        }

        /// <summary>
        /// Private, so instances come only from Parse.
        /// </summary>
        private CommandParse()
        { }
    }
}
