/*
 * Compresses a file or folder into a zip archive at a destination path, and extracts a zip archive
 * into a destination folder, reporting each result to script through a callback. Both operations
 * take their parameters from GetParameters and resolve every path through FileSystem.GetActualPath
 * with control. For zip, ZipFile or ZipFolder (which recurses through AddZipFolderToEntry) builds
 * the whole archive in memory, and zip then writes those bytes to the destination file. For unzip,
 * UnZipFile reads the whole archive into memory and writes each file entry, using
 * IsRelativeEntryPath to keep every written path inside the destination folder.
 */
namespace TelmeTia.EUEx
{
    #region using
    using TelmeTia.Platform;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Runtime.InteropServices.WindowsRuntime;
    using System.Threading.Tasks;
    using Windows.Storage;
    using Windows.Storage.Streams;
    using System.Linq;
    #endregion

    /// <summary>
    /// zip应用插件类
    /// </summary>
    public class EUExZip : EUExBase
    {
        #region callbackNames
        /// <summary>
        /// Script callback names passed to ScriptCallback; each result is dispatched as an int that
        /// is either the success value or the failure value.
        /// </summary>
        private const string ZipCB = @"uexZip.cbZip";
        private const string UnZipCB = @"uexZip.cbUnZip";
        private const string ZipWithPasswordCB = @"uexZip.cbZipWithPassword";
        private const string UnZipWithPasswordCB = @"uexZip.cbUnZipWithPassWord";

        #endregion

        /// <summary>
        /// Expects the source path and then the destination archive path; extra parameters are
        /// ignored, and with fewer than two it returns without dispatching any callback.
        /// </summary>
        public async void zip(string inParameters)
        {

            string inSource = null;
            string inDest = null;

            string[] parameters = GetParameters(inParameters);
            if (parameters.Length >= 2)
            {
                inSource = parameters[0];
                inDest = parameters[1];
            }
            else
            {
                return;
            }
            try
            {
                string source = FileSystem.GetActualPath(control, inSource);
                string dest = FileSystem.GetActualPath(control, inDest);
                // The source may be either a file or a folder, so both checks are made before
                // choosing how to build the archive.
                bool isfile = await FileSystem.isFileExistByPath(source), isfolder = await FileSystem.isFolderExistByPath(source);
                byte[] bytes = null;
                // A source that is neither a file nor a folder gets the failure callback, and
                // nothing is written.
                if (!(isfile || isfolder))
                {
                    object[] args = { "", EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                    ScriptCallback cb = new ScriptCallback(ZipCB, args, false);
                    DispatchEUExCallback(cb);
                    return;
                }
                // A single file becomes an archive with one root entry named after the file.
                if (isfile)
                {
                    StorageFile file = await StorageFile.GetFileFromPathAsync(source);
                    bytes = await ZipFile(file);
                }
                // Entries are relative to the folder itself, so its own name is not in them: a
                // folder holding a.txt and sub/b.txt gives the entries "a.txt" and "sub/b.txt".
                if (isfolder)
                {
                    StorageFolder folder = await StorageFolder.GetFolderFromPathAsync(source);
                    bytes = await ZipFolder(folder);
                }
                // The destination's parent folder is created if it is missing, because
                // CreateFileAsync needs a folder that already exists; ReplaceExisting then
                // overwrites any file already at the destination.
                string directoryname = Path.GetDirectoryName(dest);
                bool dirExists = await FileSystem.isFolderExistByPath(directoryname);
                if (!dirExists)
                {
                    await FileSystem.CreateDir(directoryname);
                }
                StorageFolder destFolder = await StorageFolder.GetFolderFromPathAsync(directoryname);
                StorageFile destFile = await destFolder.CreateFileAsync(Path.GetFileName(dest), CreationCollisionOption.ReplaceExisting);
                await FileIO.WriteBytesAsync(destFile, bytes);
                object[] successArgs = { "", EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Success };
                ScriptCallback successCb = new ScriptCallback(ZipCB, successArgs, false);
                DispatchEUExCallback(successCb);
            }
            catch (Exception)
            {
                // Any exception from path resolution, reading or writing ends in the same failure
                // callback as a missing source.
                object[] args = { "", EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                DispatchEUExCallback(new ScriptCallback(ZipCB, args, false));
            }
        }

        /// <summary>
        /// The source must be an existing archive file, while the destination is a folder that is
        /// created when absent; fewer than two parameters returns with no callback.
        /// </summary>
        public async void unzip(string inParameters)
        {
            string inSource = null;
            string inDest = null;
            string[] parameters = GetParameters(inParameters);
            if (parameters.Length >= 2)
            {
                inSource = parameters[0];
                inDest = parameters[1];
            }
            else
            {
                return;
            }
            try
            {
                string source = FileSystem.GetActualPath(control, inSource);
                string dest = FileSystem.GetActualPath(control, inDest);
                bool isfile = await FileSystem.isFileExistByPath(source);
                // A missing source, or a source that is a folder, gets the failure callback, and
                // the destination is left untouched.
                if (isfile)
                {
                    StorageFile file = await StorageFile.GetFileFromPathAsync(source);
                    bool dirExists = await FileSystem.isFolderExistByPath(dest);
                    if (!dirExists)
                    {
                        await FileSystem.CreateDir(dest);
                    }
                    StorageFolder destFolder = await StorageFolder.GetFolderFromPathAsync(dest);
                    await UnZipFile(file, destFolder);
                    object[] successArgs = { "", EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Success };
                    ScriptCallback successCb = new ScriptCallback(UnZipCB, successArgs, false);
                    DispatchEUExCallback(successCb);
                }
                else
                {
                    object[] args = { "", EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                    ScriptCallback cb = new ScriptCallback(UnZipCB, args, false);
                    DispatchEUExCallback(cb);
                }
            }
            catch (Exception)
            {
                // Entries written before the failure stay in the destination.
                object[] args = { "", EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                DispatchEUExCallback(new ScriptCallback(UnZipCB, args, false));
            }
        }

        public void zipWithPassword(string inParameters)
        {
            string inSource = null, inDest, inPassword;
            string[] parameters = GetParameters(inParameters);
            if (parameters.Length >= 3)
            {
                inSource = parameters[0];
                inDest = parameters[1];
                inPassword = parameters[2];
            }
            else
            {
                return;
            }
            try
            {
                string source = FileSystem.GetActualPath(control, inSource);
                string dest = FileSystem.GetActualPath(control, inDest);
            }
            catch (Exception)
            {
            }
        }

        public void unzipWithPassword(string inParameters)
        {
            string inSource = null, inDest, inPassword;
            string[] parameters = GetParameters(inParameters);
            if (parameters.Length >= 3)
            {
                inSource = parameters[0];
                inDest = parameters[1];
                inPassword = parameters[2];
            }
            else
            {
                return;
            }
            try
            {
                string source = FileSystem.GetActualPath(control, inSource);
                string dest = FileSystem.GetActualPath(control, inDest);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The whole file is read into memory and written as one entry. The archive is disposed
        /// before m.ToArray runs, because ZipArchive writes its central directory on dispose.
        /// MemoryStream.ToArray still returns the data after the archive has closed the stream.
        /// </summary>
        private async Task<byte[]> ZipFile(StorageFile file)
        {
            using (MemoryStream m = new MemoryStream())
            {
                using (ZipArchive archive = new ZipArchive(m, ZipArchiveMode.Create))
                {
                    IBuffer fileBuffer = await FileIO.ReadBufferAsync(file);
                    byte[] buffer = fileBuffer.ToArray();
                    ZipArchiveEntry entry = archive.CreateEntry(file.Name);
                    using (Stream entryStream = entry.Open())
                    {
                        await entryStream.WriteAsync(buffer, 0, buffer.Length);
                    }
                }
                return m.ToArray();
            }
        }

        /// <summary>
        /// Builds the archive in memory in the same way as ZipFile. An empty folder yields an
        /// archive with no entries, and empty subfolders add no entries either.
        /// </summary>
        private async Task<byte[]> ZipFolder(StorageFolder folder)
        {
            using (MemoryStream m = new MemoryStream())
            {
                using (ZipArchive zipArchive = new ZipArchive(m, ZipArchiveMode.Create))
                {
                    await AddZipFolderToEntry(zipArchive, folder, "");
                }
                return m.ToArray();
            }
        }

        /// <summary>
        /// 压缩根目录里的文件
        /// </summary>
        /// <param name="entryPrefix">里层文件与根目录的相对路径</param>
        private async Task<bool> AddZipFolderToEntry(ZipArchive zipArchive, StorageFolder folder, string entryPrefix)
        {
            // Files at this level are added first, and then each subfolder is added recursively
            // with the prefix extended by its name and "/". For example, the prefix "" becomes
            // "sub/", and then "sub/deep/" one level further down.
            IReadOnlyList<StorageFile> files = await folder.GetFilesAsync();
            foreach (StorageFile fileinfo in files)
            {// 压缩文件
                IBuffer fileBuffer = await FileIO.ReadBufferAsync(fileinfo);
                byte[] buffer = fileBuffer.ToArray();
                ZipArchiveEntry entry = zipArchive.CreateEntry(entryPrefix + fileinfo.Name);
                using (Stream entryStream = entry.Open())
                {
                    await entryStream.WriteAsync(buffer, 0, buffer.Length);
                }
            }
            IReadOnlyList<StorageFolder> folders = await folder.GetFoldersAsync();// 压缩文件夹
            foreach (StorageFolder folderinfo in folders)
            {
                // The returned flag is not checked; the recursion relies only on the entries each
                // call adds to the shared archive.
                await AddZipFolderToEntry(zipArchive, folderinfo, entryPrefix + folderinfo.Name + "/");
            }
            return true;
        }

        private async Task UnZipFile(StorageFile file, StorageFolder folder)
        {
            // The whole archive is buffered in memory before it is read.
            IBuffer fileBuffer = await FileIO.ReadBufferAsync(file);
            byte[] buffer = fileBuffer.ToArray();
            using (MemoryStream m = new MemoryStream(buffer))
            {
                using (ZipArchive archive = new ZipArchive(m, ZipArchiveMode.Read))
                {
                    foreach (var entry in archive.Entries)
                    {
                        // Directory entries are skipped because folders are made from each file
                        // entry's path, so empty folders in the archive are not recreated.
                        if (string.IsNullOrEmpty(entry.FullName) || entry.FullName.EndsWith("/")) continue;
                        // Separators are unified to backslashes so IsRelativeEntryPath and the
                        // split below work on a single separator character.
                        string name = entry.FullName.Replace(@"/", @"\");
                        // Entries with rooted paths, drive colons or ".." segments are skipped, so
                        // every written file stays under the destination folder.
                        if (!IsRelativeEntryPath(name)) continue;
                        using (var entryStream = entry.Open())
                        {
                            // CreateFileAsync takes a plain file name, so an entry's folders are
                            // made (or opened) first. ReplaceExisting lets an archive entry
                            // overwrite a file of the same name already in the destination.
                            int cut = name.LastIndexOf('\\');
                            // For example, with "a\b\c.txt", cut is 3, so the folder part is "a\b"
                            // and the file name is "c.txt". With "c.txt", cut is -1, so the file
                            // goes directly into the destination and Substring(0) keeps the whole
                            // name.
                            StorageFolder entryFolder = cut < 0 ? folder : await folder.CreateFolderAsync(name.Substring(0, cut), CreationCollisionOption.OpenIfExists);
                            StorageFile entryFile = await entryFolder.CreateFileAsync(name.Substring(cut + 1), CreationCollisionOption.ReplaceExisting);
                            using (var fileStream = await entryFile.OpenAsync(FileAccessMode.ReadWrite))
                            {
                                // The write stream is flushed and disposed before the underlying
                                // random-access stream closes, so the buffered bytes reach the
                                // file.
                                Stream writeStream = fileStream.AsStreamForWrite();
                                await entryStream.CopyToAsync(writeStream);
                                await writeStream.FlushAsync();
                                writeStream.Dispose();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only for relative paths without a drive colon or a ".." segment. For
        /// example, "a\b.txt" is accepted, while "..\x", "C:\x" and "a\ .. \b" are rejected,
        /// because segments are trimmed before they are compared.
        /// </summary>
        private static bool IsRelativeEntryPath(string name)
        {
            if (Path.IsPathRooted(name.Replace('\\', Path.DirectorySeparatorChar)) || name.IndexOf(':') >= 0) return false;
            return !name.Split('\\').Any(part => part.Trim() == "..");
        }
    }
}
