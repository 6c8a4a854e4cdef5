using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace TelmeTia.Utilities
{
    /// <summary>
    /// JSON序列化和反序列化辅助类
    /// </summary>
    public static class JsonHelper
    {
        #region Method

        /// <summary>
        /// JSON序列化
        /// </summary>
        public static string Serialize(object obj)
        {
            if (obj == null)
            {
                // A null object gives the JSON literal null, and this result skips the trimming
                // below.
                return "null";
            }

            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
            MemoryStream ms = new MemoryStream();
            serializer.WriteObject(ms, obj);
            ms.Position = 0;
            string json = String.Empty;
            using (StreamReader sr = new StreamReader(ms))
            {
                json = sr.ReadToEnd();
            }
            ms.Dispose();
            // A string loses its enclosing quotes: "abc" serialized as "\"abc\"" comes back as abc.
            // Numbers, booleans and objects come back as whole JSON.
            if (obj is string)
                json = json.Substring(1, json.Length - 2);
            return json;
        }

        /// <summary>
        /// JSON反序列化
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            using (MemoryStream mStream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                // The input is read as UTF-8. A null json string causes an exception in GetBytes.
                return (T)serializer.ReadObject(mStream);
            }
        }
        #endregion Method
    }
}
