/*
 * Implements a script-callable HTTP request manager. Script code calls open to register a request
 * under an id, then optionally setHeaders, setBody or setPostData to fill it, send to perform it,
 * and close to drop it. Each request's state lives in an XmlHttpInfo held by id in the
 * per-instance dictionary, while cookies sit in a static collection shared by every instance and
 * saved to an app-data text file. send builds a GET, a multipart body when any post field is
 * binary, a url-encoded form when there are other fields, or a raw string body. It then reports
 * the response text or the exception message through the onData callback; calls for an id that was
 * never opened are ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TelmeTia.Platform;
using TelmeTia;
using Windows.Storage;
using Windows.Storage.Streams;

namespace TelmeTia.EUEx
{
    /// <summary>
    /// Each instance keeps its own request table, so ids need to be unique only within one
    /// instance, while the cookie collection and its read task are static and shared.
    /// </summary>
    public class EUExXmlHttpMgr : EUExBase
    {
        //回调js的函数名
        const string DataON = "uexXmlHttpMgr.onData";
        //请求错误返回的函数名
        const string ErrorCB = "uexWidgetOne.cbError";

        //存储收发请求数据的字典
        Dictionary<string, XmlHttpInfo> dic = new Dictionary<string, XmlHttpInfo>();

        //存储cookie的集合
        static CookieCollection collection = new CookieCollection();

        //读取保存的cookie的任务，send发请求前等它结束
        static Task cookiesRead = Task.CompletedTask;

        /// <summary>
        /// Expects four parameters: id, method, url and a timeout in milliseconds; with fewer it
        /// returns silently. Any exception before dic.Add, such as a non-numeric timeout in
        /// Convert.ToInt32, is swallowed and leaves no entry, so a later send for that id does
        /// nothing.
        /// </summary>
        public void open(string inParameters)
        {
            string[] data = GetParameters(inParameters);
            //请求ID
            string id;
            //请求的方法
            string method;
            //请求地址Url
            string url;
            //超时时间
            string timeOut;

            if (data.Length >= 4)
            {
                id = data[0];
                method = data[1];
                url = data[2];
                timeOut = data[3];
            }
            else
            {
                return;
            }

            try
            {
                //重复的id回调
                if (dic.ContainsKey(id))
                {
                    // A duplicate id is not replaced: the caller gets the error callback, and the
                    // existing request stays until close removes it.
                    object[] callback_data = { id, EUExErrCode.ERRCODE_1250101, EUExErrCode.ERRCODE_DESCRIPT_1250101 };
                    ScriptCallback cb = new ScriptCallback(ErrorCB, callback_data, false);
                    DispatchEUExCallback(cb);
                    return;
                }

                // An empty timeout or "0" becomes a two-second default; any other value goes
                // unchanged to Convert.ToInt32.
                if (string.IsNullOrEmpty(timeOut) || timeOut == "0")
                {
                    timeOut = "2000";
                }

                //读取之前保存的cookie
                if (collection.Count == 0)
                {
                    // Reading starts only while the shared collection is empty, and the task is
                    // not awaited here, so the loop below may copy none or only part of the saved
                    // cookies; send awaits this task and copies the collection again.
                    cookiesRead = ReadCookiesFromFile();
                }

                //将之前保存的cookie赋值给CookieContainer
                CookieContainer cookieContainer = new CookieContainer();
                // Gives this request its own container, filled from the shared collection as it
                // stands at this moment.
                foreach (Cookie item in collection)
                {
                    //按cookie自身的域和路径添加，由CookieContainer决定随哪些请求发送
                    cookieContainer.Add(GetCookieUri(item), item);
                }

                var httpClientHandler = new HttpClientHandler();
                httpClientHandler.UseDefaultCredentials = true;
                httpClientHandler.AllowAutoRedirect = true;
                // With UseCookies and this container, the handler sends matching cookies and
                // stores Set-Cookie responses in the same container, which send reads back
                // afterwards.
                httpClientHandler.UseCookies = true;
                httpClientHandler.CookieContainer = cookieContainer;

                // The five-argument constructor takes days, hours, minutes, seconds and
                // milliseconds, so "2000" gives a timeout of two seconds.
                var ts = new TimeSpan(0, 0, 0, 0, Convert.ToInt32(timeOut));
                var httpclient = new HttpClient(httpClientHandler);
                httpclient.Timeout = ts;
                //"User-Agent:Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.2; WOW64; Trident/6.0)"
                httpclient.DefaultRequestHeaders.Add("user-agent", "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.2; WOW64; Trident/6.0)");

                //保存发送请求的数据
                XmlHttpInfo info = new XmlHttpInfo();
                info.HttpClient = httpclient;
                info.ServerUrl = url;
                // Upper-casing lets "get" or "Get" match the "GET" comparison in send; every other
                // method is sent as a POST.
                info.Method = method.ToUpper();
                info.CookieContainer = cookieContainer;
                // The boundary is 27 hyphens followed by the 32 hex digits of a GUID without
                // dashes; it is used only if send builds a multipart body.
                info.Boundary = "---------------------------" + Guid.NewGuid().ToString().Replace("-", "");
                info.KeyValueList = new List<KeyValue>();

                //添加数据
                dic.Add(id, info);
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Expects an id and a JSON object string. Only the "Content-type" property is read, and
        /// the JObject lookup is case-sensitive, so a "Content-Type" key leaves Header null.
        /// Invalid JSON throws and is swallowed, and each call replaces the previous value.
        /// </summary>
        public void setHeaders(string inParameters)
        {
            string[] data = GetParameters(inParameters);
            //请求的ID
            string id;
            //json字符串
            string headers;

            if (data.Length >= 2)
            {
                id = data[0];
                headers = data[1];
            }
            else
            {
                return;
            }

            try
            {
                if (dic.ContainsKey(id))
                {
                    JObject obj = JObject.Parse(headers);
                    // Header is used only for a raw body, when no setPostData fields were added.
                    dic[id].Header = (string)obj["Content-type"];
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores the raw body text and replaces any earlier value; send uses it only when the
        /// request has no post fields.
        /// </summary>
        public void setBody(string inParameters)
        {
            string[] data = GetParameters(inParameters);
            //请求ID
            string id;
            //请求正文内容
            string body;

            if (data.Length >= 2)
            {
                id = data[0];
                body = data[1];
            }
            else
            {
                return;
            }

            try
            {
                if (dic.ContainsKey(id))
                {
                    dic[id].Body = body;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 设置文件上传流。
        /// </summary>
        /// <param name="inParameters">文件路径</param>
        public void setInputStream(string inParameters)
        {
            string[] data = GetParameters(inParameters);
            //请求ID
            string id;
            //文件路径
            string path;

            if (data.Length >= 2)
            {
                id = data[0];
                path = data[1];
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Expects id, type, key and value. Fields are appended in call order, so repeated keys are
        /// all sent.
        /// </summary>
        public void setPostData(string inParameters)
        {
            string[] data = GetParameters(inParameters);
            //请求的ID
            string id;
            //数据类型
            string type;
            //Key
            string key;
            //Value
            string value;

            if (data.Length >= 4)
            {
                id = data[0];
                type = data[1];
                key = data[2];
                value = data[3];
            }
            else
            {
                return;
            }

            try
            {
                if (dic.ContainsKey(id))
                {
                    //将请求的数据组合成KeyValue
                    KeyValue keyValue = new KeyValue();
                    // Type stays a string. send converts it with Convert.ToInt32, so a non-numeric
                    // type throws there and ends in the error callback.
                    keyValue.Type = type;
                    keyValue.Key = key;
                    keyValue.Value = value;

                    //将实例添加到请求对应的KeyValueList中
                    dic[id].KeyValueList.Add(keyValue);
                }
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Declared async void, so the caller cannot await it and learns the outcome only from the
        /// onData callback. The entry stays in dic after the request, so the same id can be sent
        /// again until close removes it.
        /// </summary>
        public async void send(string inParameters)
        {
            string[] data = GetParameters(inParameters);
            //请求的ID
            string id;

            if (data.Length >= 1)
            {
                id = data[0];
            }
            else
            {
                return;
            }

            try
            {
                //判断是否含有指定的id，指定ID才能请求网络
                if (dic.ContainsKey(id))
                {
                    XmlHttpInfo info = dic[id];
                    HttpResponseMessage response = null;

                    //open时cookie可能还没读完：等读完，再把它们交给本次请求
                    await cookiesRead;
                    foreach (Cookie item in collection)
                    {
                        info.CookieContainer.Add(GetCookieUri(item), item);
                    }

                    //Get请求
                    if (info.Method.Equals("GET"))
                    {
                        // A GET ignores the body, the header and all post fields.
                        response = await info.HttpClient.GetAsync(new Uri(info.ServerUrl,UriKind.Absolute));
                    }
                    else
                    {
                        HttpContent content = null;

                        //Key-Value
                        if ((info.KeyValueList.Count != 0))
                        {
                            //判断是否包含二进制文件
                            bool isFile = false;
                            // One binary field is enough to switch the whole form to multipart.
                            foreach (KeyValue item in info.KeyValueList)
                            {
                                //Key-Value中包含二进制文件
                                if (Convert.ToInt32(item.Type) == EUExConstants.Constant_XmlHttpRequestPostBinary)
                                {
                                    isFile = true;
                                    break;
                                }
                            }

                            //Form表单提交方式，包含二进制
                            if (isFile)
                            {
                                MemoryStream stream = new MemoryStream();
                                foreach (KeyValue item in info.KeyValueList)
                                {
                                    // Each field becomes one multipart section, written in the
                                    // order the fields were added.
                                    byte[] part = await PackagePostData(info.Boundary, item.Type, item.Key, item.Value);
                                    stream.Write(part, 0, part.Length);
                                }

                                // The closing delimiter is "--" plus the boundary plus "--\r\n",
                                // which ends the multipart body.
                                StringBuilder stringBuilder = new StringBuilder();
                                stringBuilder.Append("--");
                                stringBuilder.Append(info.Boundary);
                                stringBuilder.Append("--");
                                stringBuilder.Append("\r\n");
                                byte[] end = Encoding.UTF8.GetBytes(stringBuilder.ToString());
                                stream.Write(end, 0, end.Length);

                                content = new ByteArrayContent(stream.ToArray());
                                // The header must carry the same boundary the sections were
                                // written with, or the server cannot split the body.
                                content.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/form-data; boundary=" + info.Boundary);
                            }
                            //application-www-urlencode方式，不包含二进制
                            else
                            {
                                // number counts the fields written so far, so "&" goes only
                                // between pairs. For example, fields a=1 and b="x y" give
                                // "a=1&b=x+y", because WebUtility.UrlEncode turns a space into
                                // "+".
                                int number = 0;
                                StringBuilder stringBuilder = new StringBuilder();
                                foreach (KeyValue item in info.KeyValueList)
                                {
                                    stringBuilder.Append(WebUtility.UrlEncode(item.Key));
                                    stringBuilder.Append("=");
                                    stringBuilder.Append(WebUtility.UrlEncode(item.Value));
                                    number += 1;
                                    if (number != info.KeyValueList.Count)
                                    {
                                        stringBuilder.Append("&");
                                    }
                                }
                                content = new StringContent(stringBuilder.ToString());
                                // Replaces the whole text/plain type that StringContent sets by
                                // default.
                                content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
                            }
                        }
                        //流式数据Body
                        else
                        {
                            //没有setBody时正文为空，没有setHeaders时保留StringContent的默认类型
                            content = new StringContent(info.Body ?? string.Empty);
                            // A Header string that MediaTypeHeaderValue cannot parse throws here
                            // and is reported through the error callback.
                            if (info.Header != null)
                            {
                                content.Headers.ContentType = MediaTypeHeaderValue.Parse(info.Header);
                            }
                        }

                        response = await info.HttpClient.PostAsync(new Uri(info.ServerUrl,UriKind.Absolute), content);
                    }

                    //在响应头里获取cookie并保存
                    CookieCollection cookies = info.CookieContainer.GetCookies(new Uri(info.ServerUrl, UriKind.Absolute));
                    // Cookies for the request URL, including any the server just set, are added to
                    // the shared collection before the status check, so an error response still
                    // updates the stored cookies.
                    collection.Add(cookies);
                    //将cookieCollection写到文件
                    WriteCookiesToFile();

                    // A non-success status throws here, so script code gets the exception message
                    // with the error status and never the response body.
                    response.EnsureSuccessStatusCode();
                    string res = await response.Content.ReadAsStringAsync();

                    //返回给JS处理的字符串
                    object[] callback_data = { id, EUExConstants.Constant_XmlHttpRequestStatusFinish, res };
                    // On success the callback receives the id, the finish status and the body
                    // text.
                    ScriptCallback cb = new ScriptCallback(DataON, callback_data, false);
                    DispatchEUExCallback(cb);
                }
            }
            catch (Exception e)
            {
                //超时、网络错误或非成功状态码：以错误状态回调
                object[] callback_data = { id, EUExConstants.Constant_XmlHttpRequestStatusError, e.Message };
                ScriptCallback cb = new ScriptCallback(DataON, callback_data, false);
                DispatchEUExCallback(cb);
            }
           
        }

        /// <summary>
        /// Removing the entry frees the id, so open can register it again.
        /// </summary>
        public void close(string inParameters)
        {
            string[] data = GetParameters(inParameters);
            //请求的ID
            string id;

            if (data.Length >= 1)
            {
                id = data[0];
            }
            else
            {
                return;
            }

            try
            {
                if (dic.ContainsKey(id))
                {
                    //根据ID删除请求数据
                    dic.Remove(id);
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// 组合POST数据
        /// </summary>
        /// <param name="boundary">boundary</param>
        /// <param name="type">客户端携带数据类型</param>
        /// <param name="key">数据KEY</param>
        /// <param name="value">数据Value</param>
        /// <returns>以boundary,contentdisposition,type,value构成的流式数据（文件内容按原字节）</returns>
        async private Task<byte[]> PackagePostData(string boundary, string type, string key, string value)
        {
            // A text-type field becomes a plain form section; any other type is treated as a file
            // path whose bytes are embedded.
            StringBuilder stringBuilder = new StringBuilder();
            try
            {
                //客户端携带数据类型为CONSTANT_TYPE_TEXT
                if (Convert.ToInt32(type) == EUExConstants.Constant_CallbackDataType_Text)
                {
                    // For key "name" and value "Tom" this builds
                    // "--boundary\r\nContent-Disposition:form-data;name=\"name\"\r\n\r\nTom\r\n".
                    stringBuilder.Append("--");
                    stringBuilder.Append(boundary);
                    stringBuilder.Append("\r\n");
                    stringBuilder.Append("Content-Disposition:form-data;name=\"");
                    stringBuilder.Append(key);
                    stringBuilder.Append("\"");
                    stringBuilder.Append("\r\n\r\n");
                    stringBuilder.Append(value);
                    stringBuilder.Append("\r\n");
                }
                //客户端携带数据类型不为CONSTANT_TYPE_TEXT
                else
                {
                    //value为一个文件路径
                    StorageFile file = await StorageFile.GetFileFromPathAsync(value);
                    // If the file cannot be found or opened, this throws before anything is
                    // appended, so the method returns zero bytes and that field is left out of the
                    // body.
                    IRandomAccessStream accessStream = await file.OpenAsync(Windows.Storage.FileAccessMode.Read);

                    using (accessStream)
                    using (IInputStream inputStream = accessStream.GetInputStreamAt(0))
                    using (DataReader read = new DataReader(inputStream))
                    {
                        read.UnicodeEncoding = Windows.Storage.Streams.UnicodeEncoding.Utf8;
                        // The whole file is loaded into memory in one call, sized by the stream
                        // length cast to uint.
                        await read.LoadAsync((uint)accessStream.Size);

                        //给一个字节数组，并赋值长度
                        byte[] bytes = new byte[accessStream.Size];
                        read.ReadBytes(bytes);

                        //得到文件名
                        int start = value.LastIndexOf('/');
                        // Takes the text after the last '/'. For "a/b/c.txt" that is "c.txt"; a
                        // path with only backslashes gives -1 + 1 = 0, so the whole path becomes
                        // the file name.
                        string fileName = value.Substring(start + 1);

                        stringBuilder.Append("--");
                        stringBuilder.Append(boundary);
                        stringBuilder.Append("\r\n");
                        stringBuilder.Append("Content-Disposition:form-data;name=\"");
                        stringBuilder.Append(key);
                        stringBuilder.Append("\";filename=\"");
                        stringBuilder.Append(fileName);
                        stringBuilder.Append("\"");
                        stringBuilder.Append("\r\n");
                        // Every file section is labeled text/plain, whatever the file holds.
                        stringBuilder.Append("Content-Type:text/plain");
                        stringBuilder.Append("\r\n\r\n");

                        //文件内容按原字节放在头部和结尾的换行之间
                        return Encoding.UTF8.GetBytes(stringBuilder.ToString()).Concat(bytes).Concat(Encoding.UTF8.GetBytes("\r\n")).ToArray();
                    }
                }

                // Reached only for text fields; the file branch has already returned.
                return Encoding.UTF8.GetBytes(stringBuilder.ToString());
            }
            catch (Exception)
            {

            }

            // Reached only after an exception, and returns whatever header text was built before
            // it.
            return Encoding.UTF8.GetBytes(stringBuilder.ToString());
        }

        /// <summary>
        /// 根据cookie的域和路径得到其所属的Uri
        /// </summary>
        private static Uri GetCookieUri(Cookie cookie)
        {
            string scheme = cookie.Secure ? "https" : "http";
            string host = cookie.Domain.TrimStart('.');
            string path = string.IsNullOrEmpty(cookie.Path) ? "/" : cookie.Path;
            return new Uri(scheme + "://" + host + path, UriKind.Absolute);
        }

        /// <summary>
        /// 从私有目录读取cookie
        /// </summary>
        async private Task ReadCookiesFromFile()
        {
            // Each line of the file is one cookie with six semicolon-separated fields: domain,
            // path, name, value, expiry and secure flag. This is the same order that
            // WriteCookiesToFile writes.
            try
            {
                // FileSystem.GetActualPath turns this app-data URI into the physical path used
                // with StorageFile.
                string fullName = @"ms-appdata:///tellarocookies.txt";
                //文件的实际物理位置
                string actualPath = FileSystem.GetActualPath(fullName);
                //判断文件是否存在
                bool fileExists = await FileSystem.isFileExistByPath(actualPath);
                if (fileExists)
                {
                    //根据文件路径获取文件对象
                    StorageFile file = await StorageFile.GetFileFromPathAsync(actualPath);
                    IRandomAccessStream accessStream = await file.OpenAsync(Windows.Storage.FileAccessMode.Read);

                    using (IInputStream inputStream = accessStream.GetInputStreamAt(0))
                    using (DataReader read = new DataReader(inputStream))
                    {
                        read.UnicodeEncoding = Windows.Storage.Streams.UnicodeEncoding.Utf8;
                        await read.LoadAsync((uint)accessStream.Size);

                        byte[] bytes = new byte[accessStream.Size];
                        read.ReadBytes(bytes);

                        // Detaching keeps the reader's disposal from closing the input stream; the
                        // access stream is disposed on its own below.
                        read.DetachStream();
                        string readStr = Encoding.UTF8.GetString(bytes, 0, bytes.Length);

                        //将字符串组成CookieCollection集合
                        string[] lines = readStr.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        foreach (string line in lines)
                        {
                            string[] fields = line.Split(";".ToCharArray());
                            // A line that fails to parse throws, and the catch ends the whole
                            // read; cookies from earlier lines stay in the collection.
                            DateTime datetime = DateTime.Parse(fields[4]);
                            Cookie cookie = new Cookie();
                            cookie.Discard = false;
                            cookie.Domain = fields[0];

                            //Cookie过期判断
                            if ((datetime.CompareTo(DateTime.Now)<0))
                            {
                                // Expired cookies are still added to the collection, only flagged
                                // as expired.
                                cookie.Expired = true;
                            }
                            else
                            {
                                cookie.Expired = false;
                            }
                            // HttpOnly is always set on loaded cookies, because the file does not
                            // store it.
                            cookie.HttpOnly = true;
                            cookie.Path = fields[1];
                            cookie.Name = fields[2];
                            cookie.Value = fields[3];
                            cookie.Expires = datetime;
                            // Boolean.Parse accepts the "True" and "False" text that AppendFormat
                            // writes for a bool.
                            cookie.Secure = Boolean.Parse(fields[5]);

                            //将cookie添加到collection中
                            collection.Add(cookie);
                        }

                    }
                    accessStream.Dispose();
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 将cookie保存到私有目录文件中
        /// </summary>
        async private void WriteCookiesToFile()
        {
            // Rewrites the whole file from the shared collection on each call, so the file ends up
            // matching the collection as it stood when the text was built.
            try
            {
                StringBuilder stringBuilder = new StringBuilder();

                //将cookie拼接成一个字符串
                foreach (Cookie item in collection)
                {
                    // Expires is formatted with the current culture, and ReadCookiesFromFile
                    // parses it back with DateTime.Parse, which also uses the current culture.
                    stringBuilder.AppendFormat("{0};{1};{2};{3};{4};{5}\r\n",
                        item.Domain, item.Path, item.Name, item.Value, item.Expires, item.Secure);
                }

                //最终的字符串
                string writeStr = stringBuilder.ToString();

                string fullName = @"ms-appdata:///tellarocookies.txt";
                //文件实际路径
                string actualPath = FileSystem.GetActualPath(fullName);
                // The path is split because CreateFileAsync runs on a folder and takes only a file
                // name.
                string dir = Path.GetDirectoryName(actualPath);
                string fileName = Path.GetFileName(actualPath);

                //先获取文件所在的目录
                StorageFolder folder = await StorageFolder.GetFolderFromPathAsync(dir);
                //创建文件，如果存在则覆盖，如果不存在则新建
                StorageFile file = await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
                IRandomAccessStream accessStream = await file.OpenAsync(Windows.Storage.FileAccessMode.ReadWrite);
                using (IOutputStream outputStream = accessStream.GetOutputStreamAt(0))
                using (DataWriter writer = new DataWriter(outputStream))
                {
                    writer.UnicodeEncoding = Windows.Storage.Streams.UnicodeEncoding.Utf8;
                    writer.WriteString(writeStr);
                    // StoreAsync commits the writer's buffer to the stream, and FlushAsync then
                    // flushes the stream.
                    await writer.StoreAsync();

                    await writer.FlushAsync();
                    // Detaching keeps the writer's disposal from closing the output stream before
                    // the access stream is disposed below.
                    writer.DetachStream();
                }
                accessStream.Dispose();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 请求数据类
        /// </summary>
        private class XmlHttpInfo
        {
            /// <summary>
            /// 服务器URL
            /// </summary>
            public string ServerUrl { get; set; }
            /// <summary>
            /// HttpClient
            /// </summary>
            public HttpClient HttpClient { get; set; }
            /// <summary>
            /// 请求方式
            /// </summary>
            public string Method { get; set; }
            /// <summary>
            /// 分割符Boundary
            /// </summary>
            public string Boundary { get; set; }
            /// <summary>
            /// Key-Value数据集合
            /// </summary>
            public List<KeyValue> KeyValueList { get; set; }
            /// <summary>
            /// Cookie集合
            /// </summary>
            public CookieContainer CookieContainer { get; set; }
            /// <summary>
            /// 请求的Header
            /// </summary>
            public string Header { get; set; }
            /// <summary>
            /// 请求的正文内容
            /// </summary>
            public string Body { get; set; }
        }

        /// <summary>
        /// Key-Value数据类型
        /// </summary>
        private class KeyValue
        {
            /// <summary>
            /// 类型
            /// </summary>
            public string Type { get; set; }
            /// <summary>
            /// Key
            /// </summary>
            public string Key { get; set; }
            /// <summary>
            /// Value
            /// </summary>
            public string Value{ get; set; }
        }
    }
}
