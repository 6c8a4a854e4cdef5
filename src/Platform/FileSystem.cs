using System;
using System.Linq;
using System.Text;
using Windows.Storage;
using TelmeTia.Engineer.WindowControl;
using Windows.Storage.Streams;
using System.IO;
using System.Threading.Tasks;
using Windows.ApplicationModel;

namespace TelmeTia.Platform
{
    class FileSystem
    {
        /// <summary>
        /// 文件路径scheme
        /// </summary>
        public const string PATH_FILE_SCHEME = "file://";
        /// <summary>
        /// 普通程序包中的资源路径scheme
        /// </summary>
        public const string PATH_INSTALL_PACKAGE_SCHEME = "ms-appx:///";
        public const string PATH_INSTALL_PACKAGE_WEB_SCHEME = "ms-appx-web:///";
        /// <summary>
        /// 独立存储区路径scheme
        /// </summary>
        public const string STRING_ISOLATED_STORAGE_SCHEME = "ms-appdata:///";
        /// <summary>
        /// 应用实例沙箱scheme
        /// </summary>
        public const string PATH_WIDGET_SANDBOX_SCHEME = "wgt://";
        /// <summary>
        /// 应用实例资源scheme
        /// </summary>
        public const string PATH_WIDGET_WGTRES_SCHEME = "res://";
        /// <summary>
        /// 应用的private目录
        /// </summary>
        public const string PATH_APP_BOX_SCHEME = "box://";
        /// <summary>
        /// 应用的实例widgets目录
        /// </summary>
        public const string PATH_APP_WIDGETS_SCHEME = "wgts://";

        /// <summary>
        /// 获取安装的程序包程序的路径
        /// </summary>
        /// <returns></returns>
        private static string GetInstallPackagePath()
        {
            StorageFolder sf = Package.Current.InstalledLocation;
            string path = sf.Path;
            // Backslashes become '/' so the folder can be joined with URL-style fragments;
            // GetActualPath converts them back at its end.
            path = path.Replace('\\', '/');
            return path;
        }


        /// <summary>
        /// 获取用户应用独立存储路径
        /// </summary>
        /// <returns></returns>
        private static string GetIsolatedStoragePath()
        {
            StorageFolder sf = ApplicationData.Current.LocalFolder;
            string path = sf.Path;
            path = path.Replace('\\', '/');
            return path;
        }

        /// <summary>
        /// 通过实际路径获取独立存储路径
        /// </summary>
        /// <returns></returns>
        public static string GetIsolatedStoragePathByActualPath(string path)
        {
            string storagePath = GetIsolatedStoragePath();
            storagePath = storagePath.Replace('\\', '/');
            // The input must begin with the LocalFolder path written with '/' separators, because
            // the prefix is cut by length only. With root R, R/box/a.txt gives /box/a.txt, then
            // box/a.txt below; a path shorter than the root makes Substring throw.
            string retPath = path.Substring(storagePath.Length);
            if (retPath.StartsWith("/"))
            {
                retPath = retPath.Substring(1);
            }
            return retPath;
        }




        /// <summary>
        /// 转换路径
        /// 主要在WebView浏览本地或者包内的文件导航中转换路径，将路径转换为WebView支持的格式
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns></returns>
        public static string GetActualPath(FrameControl control, string path)
        {
            string resultPath = null;//结果路径
            try
            {
                //转换scheme格式的file协议，实际路径：独立存储文档目录
                if (path.StartsWith(FileSystem.PATH_FILE_SCHEME))
                {
                    string documentsPath = FileSystem.GetIsolatedStoragePath();
                    resultPath = Path.Combine(documentsPath, path.Substring(PATH_FILE_SCHEME.Length));
                }
                //应用实例沙箱scheme，实际路径：独立存储文档目录/apps/应用实例的Id/沙箱目录
                else if (path.StartsWith(FileSystem.PATH_WIDGET_SANDBOX_SCHEME))
                {
                    var widgetId = control.window.widget.appId;   //应用实例的Id
                    // An empty appId returns null at once, skipping both the fallback and the
                    // separator conversion at the end.
                    if (string.IsNullOrWhiteSpace(widgetId))
                    {
                        return null;
                    }
                    resultPath = GetActualPath("apps/");
                    resultPath = Path.Combine(resultPath, widgetId + "/");
                    resultPath = Path.Combine(resultPath, path.Substring(PATH_WIDGET_SANDBOX_SCHEME.Length));

                }
                //应用实例资源scheme，实际路径：独立存储文档目录/apps/应用实例的Id/widget目录/widgetRes/资源路径
                else if (path.StartsWith(FileSystem.PATH_WIDGET_WGTRES_SCHEME))
                {
                    var widgetPath = GetActualPath(control.window.widget.widgetPath);   //应用实例的widget目录
                    if (string.IsNullOrWhiteSpace(widgetPath))
                    {
                        return null;
                    }
                    resultPath = Path.Combine(widgetPath, "wgtRes/");
                    resultPath = Path.Combine(resultPath, path.Substring(PATH_WIDGET_WGTRES_SCHEME.Length));

                }
                //应用的private目录，实际路径：独立存储文档目录/box/
                else if (path.StartsWith(FileSystem.PATH_APP_BOX_SCHEME))
                {
                    resultPath = Path.Combine(GetActualPath("box/"), path.Substring(PATH_APP_BOX_SCHEME.Length));
                }
                //应用的实例widgets目录，实际路径：独立存储文档目录/widgets/
                else if (path.StartsWith(FileSystem.PATH_APP_WIDGETS_SCHEME))
                {
                    resultPath = Path.Combine(GetActualPath("widgets/"), path.Substring(PATH_APP_WIDGETS_SCHEME.Length));
                }

                //转换scheme格式的程序包内的文件协议，实际路径为安装目录
                else if (path.StartsWith(FileSystem.PATH_INSTALL_PACKAGE_SCHEME))
                {
                    string installPackagePath = FileSystem.GetInstallPackagePath();
                    resultPath = Path.Combine(installPackagePath, path.Substring(PATH_INSTALL_PACKAGE_SCHEME.Length));
                }
                //转换Windows body 文件路径，路径无scheme：绝对路径，实际路径：独立存储文档目录+相对路径
                else if (!path.Contains(":"))
                {
                    //绝对路径
                    if (path.StartsWith("/"))
                    {
                        // A leading '/' means rooted at LocalFolder. The slash is dropped because
                        // Path.Combine would otherwise return the rooted second argument alone, so
                        // /www/a.html gives LocalFolder/www/a.html.
                        string documentsPath = FileSystem.GetIsolatedStoragePath();
                        resultPath = Path.Combine(documentsPath, path.Substring(1));
                    }
                    else
                    {
                        string documentsPath = FileSystem.GetIsolatedStoragePath();
                        //资源文件的相对路径
                        string parentPath = Path.GetDirectoryName(control.currentUrl);
                        resultPath = Path.Combine(documentsPath, parentPath);
                        resultPath = Path.Combine(resultPath, path);
                    }
                }

                else
                {
                    // Any other path containing a colon, such as a drive-letter path or an http
                    // URL, is passed through as given.
                    resultPath = path;
                }
            }
            catch (Exception)
            {
                resultPath = path;
            }
            // Runs for every result that reaches this point, including inputs returned unchanged,
            // so callers get platform separators.
            resultPath = resultPath.Replace('/', Path.DirectorySeparatorChar);
            return resultPath;
        }


        /// <summary>
        /// 转url为实际路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetActualPath(string path)
        {
            string resultPath = null;//结果路径
            try
            {
                //转换scheme格式的程序包内的文件协议，实际路径为安装目录
                if (path.StartsWith(FileSystem.PATH_INSTALL_PACKAGE_SCHEME))
                {
                    string installPackagePath = FileSystem.GetInstallPackagePath();
                    resultPath = Path.Combine(installPackagePath, path.Substring(PATH_INSTALL_PACKAGE_SCHEME.Length));
                }
                //转换scheme格式的独立存储区文件协议，实际路径为独立存储文档目录
                else if (path.StartsWith(FileSystem.STRING_ISOLATED_STORAGE_SCHEME))
                {
                    string documentsPath = FileSystem.GetIsolatedStoragePath();
                    resultPath = Path.Combine(documentsPath, path.Substring(STRING_ISOLATED_STORAGE_SCHEME.Length));
                }
                else if (!path.Contains(":"))//转换Windows body 文件路径，路径无scheme：实际路径为独立存储文档目录
                {
                    string documentsPath = FileSystem.GetIsolatedStoragePath();
                    // Expects a relative path such as box/. A path beginning with '/' is rooted,
                    // and Path.Combine then returns it without the LocalFolder prefix.
                    resultPath = Path.Combine(documentsPath, path);
                }

                else
                {
                    //不作转换
                    resultPath = path;
                }
            }
            catch (Exception)
            {
                resultPath = path;
            }
            resultPath = resultPath.Replace('/', Path.DirectorySeparatorChar);
            return resultPath;
        }

        public static string GetHtmlForBrowserNavigate(string HTML)
        {
            StringBuilder builder = new StringBuilder();

            // Each code point above 127 becomes a decimal character reference, such as é to
            // &#233;. Iterating runes keeps a surrogate pair as one reference, such as &#128512;,
            // instead of two halves.
            foreach (Rune c in HTML.EnumerateRunes())
            {
                // The (char) cast below loses nothing, because the value is at most 127 there.
                if (c.Value > 127)
                    builder.Append("&#" + c.Value + ";");

                else
                    builder.Append((char)c.Value);
            }

            return builder.ToString();
        }

        public static async Task<string> ReadFileToString(string path)
        {
            string content = null;
            try
            {
                var realPath = GetActualPath(path);
                // Any failure, such as a missing file or a path that cannot be resolved, leaves
                // content null.
                content = await PathIO.ReadTextAsync(realPath);
            }
            catch (Exception) { }

            return content;
        }

        public static async Task<bool> CreateDir(string path)
        {
            try
            {
                var realPath = GetActualPath(path);
                var folder = ApplicationData.Current.LocalFolder;

                // CreateFolderAsync takes a path relative to LocalFolder, so the root and one
                // separator are cut: box/logs resolves to LocalFolder\box\logs and becomes
                // box\logs. Paths outside LocalFolder are passed unchanged. OpenIfExists makes an
                // existing folder count as success.
                if (realPath.StartsWith(folder.Path))
                    realPath = realPath.Substring(folder.Path.Length + 1);

                await folder.CreateFolderAsync(realPath, CreationCollisionOption.OpenIfExists);
                return true;
            }
            catch (Exception) { return false; }
        }

        public static async Task<bool> isFileExistByPath(string path)
        {
            bool result = false;
            try
            {
                //转换Windows body 文件路径，路径无scheme：绝对路径，实际路径：独立存储文档目录+相对路径
                path = GetActualPath(path);
                // Forces the backslash form GetFileFromPathAsync expects. Any exception, whether
                // not-found or access denied, reports false.
                path = path.Replace('/', '\\');
                await StorageFile.GetFileFromPathAsync(path);
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;

        }

        public static async Task<bool> isFolderExistByPath(string path)
        {
            bool result = false;
            try
            {
                //转换Windows body 文件路径，路径无scheme：绝对路径，实际路径：独立存储文档目录+相对路径
                path = GetActualPath(path);
                path = path.Replace('/', '\\');
                // Same check for folders; the bare catch turns every failure into false.
                await StorageFolder.GetFolderFromPathAsync(path);
                result = true;
            }
            catch
            {
                result = false;
            }
            return result;

        }

        public static async Task<Stream> FileOpen(string path, FileAccessMode mode)
        {
            Stream result = null;
            try
            {
                //转换Windows body 文件路径，路径无scheme：绝对路径，实际路径：独立存储文档目录+相对路径
                var realpath = GetActualPath(path);
                // The returned Stream wraps the file's random-access stream, and the caller owns
                // it and must dispose it. Null means resolution, lookup or opening failed.
                StorageFile f = await StorageFile.GetFileFromPathAsync(realpath);
                var rss = await f.OpenAsync(mode);
                result = rss.AsStream();
            }
            catch
            {
            }
            return result;
        }
        public static string GetDirFromUrl(string path)
        {
            // Keeps everything through the last '/' after turning backslashes into '/': a\b\c.html
            // gives a/b/. With no separator, lastIndex is -1 and the result is empty.
            string newPath = path.Replace("\\", "/");
            int lastIndex = newPath.LastIndexOf('/');
            newPath = newPath.Substring(0, lastIndex + 1);
            return newPath;
        }
    }
}
