using System;
using System.Collections.Generic;
using System.IO;


using Windows.Foundation;
using Windows.UI.ViewManagement;
using Windows.Storage;
using Windows.Storage.Pickers;
using Newtonsoft.Json;
using System.Text;
using Windows.Storage.Streams;
using TelmeTia.Platform;
using System.Runtime.InteropServices.WindowsRuntime;

namespace TelmeTia.EUEx
{
    /// <summary>
    /// Extension of plug-in uexFileMgr
    /// Based on the UWP FileSystem dimensions and functional support
    /// </summary>
    public class EUExFileMgr : EUExBase
    {
        /// <summary>
        /// Plug-in root directory ID projection table
        /// </summary>
        Dictionary<string, FileInfo> FileInfoDic = new Dictionary<string, FileInfo>();
        /// <summary>
        /// Class declaration
        /// </summary>
        public class FileInfo
        {
            /// <summary>
            /// Set for entries made by createFile and openFile; null for folder entries.
            /// </summary>
            public string FilePath { get; set; }
            /// <summary>
            /// Set only by createDir.
            /// </summary>
            public string FolderPath { get; set; }
            /// <summary>
            /// Owned by the entry and disposed by closeFile or deleteFileByID.
            /// </summary>
            public IRandomAccessStream FileStream { get; set; }
            /// <summary>
            /// Read offset for readNext and readPre, always the byte just past the last chunk they
            /// returned. The seek methods set it; writeFile, readFile and readPercent leave it
            /// unchanged.
            /// </summary>
            public Int64 Position { get; set; }
            /// <summary>
            /// Leading bytes trimmed by RemoveExtraBytes in the last readFile, readNext or readPre.
            /// </summary>
            public int Start { set; get; }
            /// <summary>
            /// Trailing bytes trimmed by RemoveExtraBytes in the last readFile, readNext or
            /// readPre.
            /// </summary>
            public int End { set; get; }
            /// <summary>
            /// Byte length of the chunk last returned by readNext or readPre; readPre steps back
            /// over it.
            /// </summary>
            public int ByteLength { set; get; }
        }

        /// <summary>
        /// Results of return results indicate an error
        /// </summary>
        const string ErrorCB = "uexWidgetOne.cbError";
        /// <summary>
        /// Callback results return plugin create a document 
        /// </summary>
        const string CreateFileCB = "uexFileMgr.cbCreateFile";
        /// <summary>
        /// Results of the callback to return the plugin to create a new folder
        /// </summary>
        const string CreateDirCB = "uexFileMgr.cbCreateDir";
        /// <summary>
        /// Results of the callback to return the plugin opens a file
        /// </summary>
        const string OpenFileCB = "uexFileMgr.cbOpenFile";
        /// <summary>
        /// Delete the plugin through the results of the callback
        /// </summary>
        const string DeleteFileByPathCB = "uexFileMgr.cbDeleteFileByPath";
        /// <summary>
        /// Delete the plugin through the results of the callback
        /// </summary>
        const string DeleteFileByIDCB = "uexFileMgr.cbDeleteFileByID";
        /// <summary>
        /// Obtain the type of the results of the plugin by the path to return callback
        /// </summary>
        const string GetFileTypeByPathCB = "uexFileMgr.cbGetFileTypeByPath";
        /// <summary>
        /// Get the type of the ID of the plug-in returns the callback result
        /// </summary>
        const string GetFileTypeByIDCB = "uexFileMgr.cbGetFileTypeById";
        /// <summary>
        /// Whether the plug-in through the file path results of the callback
        /// </summary>
        const string FileExistByPathCB = "uexFileMgr.cbIsFileExistByPath";
        /// <summary>
        /// Whether the ID of the plug-in through the file results of the callback
        /// </summary>
        const string FileExistByIDCB = "uexFileMgr.cbIsFileExistById";
        /// <summary>
        /// Selecting a file callback results through the plug-in
        /// </summary>
        const string ExplorerCB = "uexFileMgr.cbExplorer";
        /// <summary>
        /// Multiple file selection through the results of the callback of the plug-in
        /// </summary>
        const string MultiExplorerCB = "uexFileMgr.cbMultiExplorer";
        /// <summary>
        /// Read the results of the callback of the plug-in
        /// </summary>
        const string ReadFileCB = "uexFileMgr.cbReadFile";
        /// <summary>
        /// For the plug-ins to get the file size of the callback
        /// </summary>
        const string GetFileSizeCB = "uexFileMgr.cbGetFileSize";
        /// <summary>
        /// Get the file path to return callback result plugin
        /// </summary>
        const string GetFilePathCB = "uexFileMgr.cbGetFilePath";
        /// <summary>
        /// Get the file real path to return results plugin callback
        /// </summary>
        const string GetFileRealPathCB = "uexFileMgr.cbGetFileRealPath";
        /// <summary>
        /// Get the file offset plug-in returns the callback result
        /// </summary>
        const string GetReaderOffsetCB = "uexFileMgr.cbGetReaderOffset";
        /// <summary>
        /// The percentage of the file read callback to return the plugin results
        /// </summary>
        const string ReadPercentCB = "uexFileMgr.cbReadPercent";
        /// <summary>
        /// According to the file offset read backward callback results return plugin
        /// </summary>
        const string ReadNextCB = "uexFileMgr.cbReadNext";
        /// <summary>
        /// Pre-reading according to document shift callback results return plugin
        /// </summary>
        const string ReadPreCB = "uexFileMgr.cbReadPre";
        /// <summary>
        /// The open file security callback results return plugin
        /// </summary>
        const string OpenSecureCB = "uexFileMgr.cbOpenSecure";
        /// <summary>
        /// Create file security callback results return plugin
        /// </summary>
        const string CreateSecureCB = "uexFileMgr.cbCreateSecure";



        /// <summary>
        /// Create a new documentat folder
        /// Android platform used to create a document (the need for the upper folder)
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["1","/sdcard/data/data.txt"]</param>
        /// inParameters[0]:file uex id for later reference
        /// inParameters[1]:created in the file path
        public async void createFile(string inParameters)
        {
            // These methods are async void, so an exception escaping them would be raised on the
            // UI synchronization context. Every exception is caught here, and in that case the
            // caller gets no callback.
            try
            {
                String[] paramArray = this.GetParameters(inParameters);
                string id = null;
                string filePath = null;
                if (paramArray.Length >= 2)
                {
                    id = paramArray[0];//UWP新增参数,Windows平台特有
                    filePath = paramArray[1];
                }
                else
                {
                    // With too few parameters every method returns without any callback.
                    return;
                }
                try
                {
                    // Ids are shared by files and folders. Reusing an id that is still registered
                    // fails, even if its file was deleted, until closeFile removes it.
                    if (this.FileInfoDic.ContainsKey(id))
                    {
                        object[] cbArray = new object[] { id, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                        ScriptCallback callback = new ScriptCallback(CreateFileCB, cbArray);
                        this.DispatchEUExCallback(callback);
                        return;
                    }

                    string actualPath = FileSystem.GetActualPath(control, filePath);
                    string refFolderPath = System.IO.Path.GetDirectoryName(actualPath);

                    {//如果参考的UWP文件夹不存在，则先创建文件夹
                        // StorageFolder.GetFolderFromPathAsync below needs the parent folder to
                        // exist, so a missing parent is created first.
                        bool hasFolder = (await FileSystem.isFolderExistByPath(refFolderPath));//因为uex.filemgr.createFile只想创建文件,不想创建文件夹
                        if (!hasFolder)
                            await FileSystem.CreateDir(refFolderPath);
                    }

                    FileInfo model = new FileInfo();
                    model.FilePath = actualPath;
                    // The entry is added before the file exists so that the catch below can remove
                    // it if creation fails. The id then stays free for another attempt. Removing
                    // an id that was never added does nothing.
                    this.FileInfoDic.Add(id, model); //每次Createfile对应的path的所在文件夹 类似于android 的filepath

                    //在UWP文件夹中创建文件
                    StorageFolder refFolder = await StorageFolder.GetFolderFromPathAsync(refFolderPath);
                    // ReplaceExisting empties any file already at this path, unlike openFile's
                    // create mode, which keeps existing content.
                    StorageFile newFile = await refFolder.CreateFileAsync(System.IO.Path.GetFileName(actualPath), CreationCollisionOption.ReplaceExisting);//有则替换，无则创建
                    // The stream stays open and belongs to the entry until closeFile or
                    // deleteFileByID disposes it.
                    model.FileStream = await newFile.OpenAsync(Windows.Storage.FileAccessMode.ReadWrite);//供writeFile/readFile使用的文件流

                    object[] cbArray2 = { id, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Success };
                    ScriptCallback callback2 = new ScriptCallback(CreateFileCB, cbArray2);
                    this.DispatchEUExCallback(callback2);
                }
                catch (Exception e)
                {
                    this.FileInfoDic.Remove(id);
                    object[] cbArray3 = { id, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                    this.DispatchEUExCallback(new ScriptCallback(CreateFileCB, cbArray3));
                }
            }
            catch (Exception e) { }
        }


        /// <summary>
        /// Create a new folder
        /// Android platform for uex file delete callback by path
        /// </summary>
        /// <param name="inParameters"> in parameters is a array,like :["1","/sdcard/data/data.txt"]</param>
        /// inParameters[0]:dir uex id for later reference
        /// inParameters[1]:the path dir create in         
        public async void createDir(string inParameters)
        {
            try
            {
                String[] paramArray = this.GetParameters(inParameters);
                string id = null;
                string path = null;
                if (paramArray.Length >= 2)
                {
                    id = paramArray[0];//UWP新增参数,Windows平台特有
                    path = paramArray[1];
                }
                else
                {
                    return;
                }
                try
                {
                    if (this.FileInfoDic.ContainsKey(id))
                    {
                        object[] cbArray = { id, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                        ScriptCallback callback = new ScriptCallback(CreateDirCB, cbArray);
                        this.DispatchEUExCallback(callback);
                        return;
                    }

                    {
                        string folderPath = FileSystem.GetActualPath(control, path);
                        // A folder that already exists is accepted and registered as a success.
                        if (!await FileSystem.isFolderExistByPath(folderPath))
                        {//如果参考的UWP文件夹不存在，则先创建文件夹
                            if (!await FileSystem.CreateDir(folderPath))
                            {
                                object[] cbArray2 = { id, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                                this.DispatchEUExCallback(new ScriptCallback(CreateDirCB, cbArray2));
                                return;
                            }
                        }

                        FileInfo model = new FileInfo();
                        model.FolderPath = folderPath;
                        // Folder entries set only FolderPath and leave FilePath null.
                        // getFileTypeByID covers this with ??, while the other id-based methods
                        // read FilePath only.
                        this.FileInfoDic.Add(id, model); //每次Createfile对应的path的所在文件夹 类似于android 的filepath


                        object[] cbArray = { id, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Success };
                        ScriptCallback callback = new ScriptCallback(CreateDirCB, cbArray);
                        this.DispatchEUExCallback(callback);

                    }
                }
                catch (Exception e) { }
            }
            catch (Exception e) { }
        }



        /// <summary>
        /// Open file /browse mode: the system's default way
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["1","/sdcard/data/data.txt","2"]</param>
        /// inParameters[0]:id
        /// inParameters[1]:file path
        /// inParameters[2]:open mode 7executable 3writable 5readable 9createable  If you do not set do not open (ie 0)
        /// addition :WINDOWS VIEW MODE
        /// READ    open the file for read.Windows store apps need "Read" as the module's capabilitie    
        /// WRITE   open the file for write.Windows store apps need "Write" as the module's capabilitie
        /// EXECUTE executable.Windows store apps need "PicturesLibrary" as the module's capabilitie.        
        /// CREATE  create a file for write. Windows store apps need "PicturesLibrary" as the module's capabilities
        /// BROWSER the system's default way.    
        /// </param>
        public async void openFile(string inParameters)
        {
            try
            {
                String[] paramArray = this.GetParameters(inParameters);
                string id = null;
                string filePath = null;
                string mode = null;
                if (paramArray.Length >= 3)
                {
                    id = paramArray[0];//UWP新增参数,Windows平台特有
                    filePath = paramArray[1];
                    mode = paramArray[2];
                }
                else
                {
                    return;
                }
                try
                {
                    if (this.FileInfoDic.ContainsKey(id))
                    {
                        object[] cbArray = new object[] { id, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                        ScriptCallback callback = new ScriptCallback(OpenFileCB, cbArray);
                        this.DispatchEUExCallback(callback);
                        return;
                    }


                    int iMode = Convert.ToInt32(mode);

                    {
                        string actualPath = FileSystem.GetActualPath(control, filePath);
                        Windows.Storage.FileAccessMode winMode = Windows.Storage.FileAccessMode.Read;//打开文件的模式
                        // Only modes 1..15 do anything. Modes 0, negatives and 16 upward return
                        // with no callback and no entry. A non-numeric mode throws in
                        // Convert.ToInt32 above and is swallowed.
                        if ((iMode > 0) && (iMode < 16))
                        {

                            // The mode is a bit set. Each test requires all bits of the constant,
                            // so flags combine, for example create plus write.
                            if ((iMode & EUExConstants.Constant_FileOpenMode_New) == EUExConstants.Constant_FileOpenMode_New)
                            {//打开文件模式--创建并写
                                string refFolderPath = System.IO.Path.GetDirectoryName(actualPath);
                                {//如果参考的UWP文件夹不存在，则先创建文件夹    
                                    bool hasFolder = await FileSystem.isFolderExistByPath(refFolderPath);
                                    if (!hasFolder)
                                        await FileSystem.CreateDir(refFolderPath);
                                }

                                //在UWP文件夹中创建文件
                                StorageFolder refFolder = await StorageFolder.GetFolderFromPathAsync(refFolderPath);
                                // OpenIfExists keeps existing content. The file is then opened
                                // below through the existence check, so create mode reaches the
                                // success path unless creation threw.
                                StorageFile existingFile = await refFolder.CreateFileAsync(System.IO.Path.GetFileName(actualPath), CreationCollisionOption.OpenIfExists);//创建新文件，已有则打开
                                winMode = Windows.Storage.FileAccessMode.ReadWrite;//写模式的==创建并写                                
                            }
                            // Without the write or create bit the stream is opened for reading
                            // only.
                            if ((iMode & EUExConstants.Constant_FileOpenMode_Write) == EUExConstants.Constant_FileOpenMode_Write)
                                winMode = Windows.Storage.FileAccessMode.ReadWrite;//写模式

                            if (await FileSystem.isFileExistByPath(actualPath))
                            {
                                StorageFile existingFile = await StorageFile.GetFileFromPathAsync(actualPath);
                                IRandomAccessStream fileStream = await existingFile.OpenAsync(winMode);//文件流                            

                                FileInfo model = new FileInfo();
                                model.FilePath = actualPath;
                                model.FileStream = fileStream;
                                this.FileInfoDic.Add(id, model); //每次Createfile对应的path的所在文件夹 类似于android 的filepath

                                object[] cbArray = { id, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Success };
                                ScriptCallback callback = new ScriptCallback(OpenFileCB, cbArray);
                                this.DispatchEUExCallback(callback);

                            }
                            else
                            {
                                object[] cbArray = { id, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                                ScriptCallback callback = new ScriptCallback(OpenFileCB, cbArray);
                                this.DispatchEUExCallback(callback);
                                return;
                            }

                        }
                    }
                }
                catch (Exception e) { }
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Delete files / folders according to your path
        /// Android platform for uex file delete callback by path/android does not delete folder only delete file
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["1","/sdcard/data/data.txt"]</param>
        /// inParameters[0]:file path to delete
        public async void deleteFileByPath(string inParameters)
        {
            try
            {
                String[] paramArray = this.GetParameters(inParameters);
                string filePath = null;
                if (paramArray.Length >= 1)
                {
                    filePath = paramArray[0];//UWP新增参数,Windows平台特有

                }
                else
                {
                    return;
                }
                try
                {
                    {
                        string actualPath = FileSystem.GetActualPath(control, filePath);
                        // This works on the path alone and leaves any registered id and its open
                        // stream untouched. The callback id is always "".
                        if (await FileSystem.isFileExistByPath(actualPath))
                        {

                            StorageFile existingFile = await StorageFile.GetFileFromPathAsync(actualPath);
                            await existingFile.DeleteAsync();//delete存储的访问权限

                            if (await FileSystem.isFileExistByPath(actualPath))//删除失败
                            {
                                object[] cbArray = { "", EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                                ScriptCallback callback = new ScriptCallback(DeleteFileByPathCB, cbArray);
                                this.DispatchEUExCallback(callback);

                            }
                            else//删除成功
                            {
                                object[] cbArray = { "", EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Success };
                                ScriptCallback callback = new ScriptCallback(DeleteFileByPathCB, cbArray);
                                this.DispatchEUExCallback(callback);

                            }

                        }
                        else
                        {//文件不存在
                            object[] cbArray = { "", EUExErrCode.ERRCODE_1090402, EUExErrCode.ERRCODE_DESCRIPT_1090402 };
                            ScriptCallback callback = new ScriptCallback(ErrorCB, cbArray);
                            this.DispatchEUExCallback(callback);
                        }


                    }

                }
                catch (Exception e) { }
            }
            catch (Exception e) { }
        }



        /// <summary>
        /// Deleted according to plug-in root folder ID 
        /// Android platform for uex file delete callback by path/android does not delete folder only delete file
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["1"]</param>
        /// inParameters[0]:file id to delete      
        public async void deleteFileByID(string inParameters)
        {
            try
            {
                String[] paramArray = this.GetParameters(inParameters);
                string id = null;
                if (paramArray.Length >= 1)
                {
                    id = paramArray[0];//UWP新增参数,Windows平台特有
                }
                else
                {
                    return;
                }

                if (this.FileInfoDic.ContainsKey(id))
                {

                    string actualPath = this.FileInfoDic[id].FilePath;

                    {
                        if (await FileSystem.isFileExistByPath(actualPath))
                        {

                            if (this.FileInfoDic[id].FileStream != null)
                                this.FileInfoDic[id].FileStream.Dispose();//先关闭打开的流，文件才能删除
                            // The stream is cleared but the entry remains, so the id stays taken.
                            // readPercent, readNext and readPre return early on the null stream
                            // until closeFile removes the entry.
                            this.FileInfoDic[id].FileStream = null;
                            StorageFile existingFile = await StorageFile.GetFileFromPathAsync(actualPath);
                            await existingFile.DeleteAsync();//delete存储的访问权限

                            // Success is judged by checking the path again after DeleteAsync.
                            if (await FileSystem.isFileExistByPath(actualPath))//删除失败
                            {
                                object[] cbArray = { id, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                                ScriptCallback callback = new ScriptCallback(DeleteFileByIDCB, cbArray);
                                this.DispatchEUExCallback(callback);

                            }
                            else//删除成功
                            {
                                object[] cbArray = { id, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Success };
                                ScriptCallback callback = new ScriptCallback(DeleteFileByIDCB, cbArray);
                                this.DispatchEUExCallback(callback);

                            }


                        }
                        else
                        {//文件不存在
                            object[] cbArray = { id, EUExErrCode.ERRCODE_1090502, EUExErrCode.ERRCODE_DESCRIPT_1090502 };     
                            ScriptCallback callback = new ScriptCallback(ErrorCB, cbArray);
                            this.DispatchEUExCallback(callback);
                        }

                    }
                }
                else
                {
                    object[] cbArray = { id, EUExErrCode.ERRCODE_1090501, EUExErrCode.ERRCODE_DESCRIPT_1090501 };     //"没有对应的ID的文件"
                    ScriptCallback callback = new ScriptCallback(ErrorCB, cbArray);
                    this.DispatchEUExCallback(callback);
                }



            }

            catch (Exception e) { }


        }

        /// <summary>
        /// Get the file type (a file or directory)to return callback result through the ID plugin
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["1","/sdcard/temp/logo.ico"]</param>
        /// inParameters[0]:file path
        public async void getFileTypeByPath(string inParameters)
        {
            try
            {
                String[] paramArray = this.GetParameters(inParameters);
                string filePath = null;
                if (paramArray.Length >= 1)
                {
                    filePath = paramArray[0];//UWP新增参数,Windows平台特有
                }
                else
                {
                    return;
                }
                try
                {


                    string actualPath = FileSystem.GetActualPath(control, filePath);
                    bool isFile = await FileSystem.isFileExistByPath(actualPath);
                    bool isfolder = await FileSystem.isFolderExistByPath(actualPath);
                    // Both tests run and a type callback is sent for each one that is true. The
                    // error callback is sent only when neither is true.
                    if (isFile)
                    {
                        object[] cbArray = { "", EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_FileMgr_isFile };
                        ScriptCallback callback = new ScriptCallback(GetFileTypeByPathCB, cbArray);
                        this.DispatchEUExCallback(callback);

                    }

                    if (isfolder)
                    {
                        object[] cbArray = { "", EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_FileMgr_isFolder };
                        ScriptCallback callback = new ScriptCallback(GetFileTypeByPathCB, cbArray);
                        this.DispatchEUExCallback(callback);

                    }

                    if (!isFile && !isfolder)
                    {
                        string[] cbArray = { "", EUExErrCode.ERRCODE_1090601, EUExErrCode.ERRCODE_DESCRIPT_1090601 }; 
                        ScriptCallback callback = new ScriptCallback(ErrorCB, cbArray);
                        this.DispatchEUExCallback(callback);
                    }

                }
                catch (Exception e) { }
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Get the file type (a file or directory)to return callback result through the ID plugin
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["1","1021"]</param>
        /// inParameters[0]:open file ID
        public async void getFileTypeByID(string inParameters)
        {
            try
            {
                String[] paramArray = this.GetParameters(inParameters);
                string id = null;
                if (paramArray.Length >= 1)
                {
                    id = paramArray[0];//UWP新增参数,Windows平台特有
                }
                else
                {
                    return;
                }
                try
                {

                    if (!this.FileInfoDic.ContainsKey(id))
                    {
                        object[] cbArray1 = { id, EUExErrCode.ERRCODE_1090701,EUExErrCode.ERRCODE_DESCRIPT_1090701 }; 
                        ScriptCallback callback1 = new ScriptCallback(ErrorCB, cbArray1);
                        this.DispatchEUExCallback(callback1);
                    }
                    else
                    {
                        string actualPath = this.FileInfoDic[id].FilePath ?? this.FileInfoDic[id].FolderPath;
                        bool isFile = await FileSystem.isFileExistByPath(actualPath);
                        bool isfolder = await FileSystem.isFolderExistByPath(actualPath);

                        if (isFile)
                        {
                            object[] cbArray = { "", EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_FileMgr_isFile };
                            ScriptCallback callback = new ScriptCallback(GetFileTypeByIDCB, cbArray);
                            this.DispatchEUExCallback(callback);

                        }

                        if (isfolder)
                        {
                            object[] cbArray = { "", EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_FileMgr_isFolder };
                            ScriptCallback callback = new ScriptCallback(GetFileTypeByIDCB, cbArray);
                            this.DispatchEUExCallback(callback);

                        }

                        if (!isFile && !isfolder)
                        {
                            string[] cbArray = { id, EUExErrCode.ERRCODE_1090702,EUExErrCode.ERRCODE_DESCRIPT_1090702 };    
                            ScriptCallback callback = new ScriptCallback(ErrorCB, cbArray);
                            this.DispatchEUExCallback(callback);
                        }
                    }
                }
                catch (Exception e) { }
            }
            catch (Exception e) { }
        }


        /// <summary>
        /// Whether the file exists to return the result callback by path plug-ins / folder
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["","/sdcard/temp/logo.ico"]</param>
        /// inParameters[0]:file ID
        /// inParameters[1]:file path
        public async void isFileExistByPath(string inParameters)
        {
            try
            {
                String[] paramArray = this.GetParameters(inParameters);
                string id = "";
                string filePath = null;
                if (paramArray.Length >= 1)
                {
                    filePath = paramArray[0];//UWP新增参数,Windows平台特有
                    // A single parameter is taken as the path, with id "". Two or more parameters
                    // mean id, then path.
                    if (paramArray.Length > 1)
                    {
                        id = paramArray[0];
                        filePath = paramArray[1];
                    }
                    else
                    {
                        id = "";
                    }
                }
                else
                {
                    return;
                }
                try
                {

                    {
                        string actualPath = FileSystem.GetActualPath(control, filePath);

                        bool isExist = await FileSystem.isFileExistByPath(actualPath);

                        if (isExist)
                        {


                            object[] cbArray = { id, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_True };
                            ScriptCallback callback = new ScriptCallback(FileExistByPathCB, cbArray);
                            this.DispatchEUExCallback(callback);

                        }
                        else
                        {
                            object[] cbArray = { id, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_False };
                            ScriptCallback callback = new ScriptCallback(FileExistByPathCB, cbArray);
                            this.DispatchEUExCallback(callback);

                        }

                    }
                }
                catch (Exception e) { }
            }
            catch (Exception e) { }
        }
        /// <summary>
        /// Whether the file exists to return the result callback plug-in according to the open file ID
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["100"]</param>
        /// inParameters[0]:open file id
        public async void isFileExistByID(string inParameters)
        {
            try
            {
                String[] paramArray = this.GetParameters(inParameters);
                string id = null;
                if (paramArray.Length >= 1)
                {
                    id = paramArray[0];//UWP新增参数,Windows平台特有
                }
                else
                {
                    return;
                }
                try
                {

                    if (this.FileInfoDic.ContainsKey(id))
                    {

                        // Only FilePath is consulted; folder entries made by createDir have none.
                        string actualPath = this.FileInfoDic[id].FilePath;
                        bool isExist = await FileSystem.isFileExistByPath(actualPath);

                        if (isExist)
                        {


                            object[] cbArray = { id, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_True };
                            ScriptCallback callback = new ScriptCallback(FileExistByIDCB, cbArray);
                            this.DispatchEUExCallback(callback);

                        }
                        else
                        {


                            object[] cbArray = { id, EUExConstants.Constant_CallbackDataType_Int , EUExConstants.Constant_CallbackIntValue_False};
                            ScriptCallback callback = new ScriptCallback(FileExistByIDCB, cbArray);
                            this.DispatchEUExCallback(callback);
                        }
                    }
                    else
                    {
                        //没有对应的ID的文件
                        object[] cbArray = { id, EUExErrCode.ERRCODE_1090901, EUExErrCode.ERRCODE_DESCRIPT_1090901 };
                        ScriptCallback callback = new ScriptCallback(ErrorCB, cbArray);
                        this.DispatchEUExCallback(callback);
                    }

                }
                catch (Exception e) { }
            }
            catch (Exception e) { }
        }


        /// <summary>
        /// Make sure the application is not snapped, so that a picker can be shown
        /// </summary>
        /// <returns>true if the application is not snapped or could be unsnapped</returns>
        private bool EnsureUnsnapped()
        {
            // Pickers cannot be shown while the app is snapped. A false result makes explorer send
            // the error callback instead.
            return ApplicationView.Value != ApplicationViewState.Snapped || ApplicationView.TryUnsnap();
        }


        /// <summary>
        /// Platform to provide flexible access for users:保存媒体库中读取数据的plug-ins (photos, music, video) 
        /// </summary>
        /// <param name="inParameters">No need for incoming parameters</param>        
        public async void explorer(string inParameters)
        {
            try
            {

                if (this.EnsureUnsnapped())
                {

                    string tmpPath = FileSystem.GetActualPath("ms-appdata:///Tmp");
                    bool hasTmpFolder = await FileSystem.isFolderExistByPath(tmpPath);
                    if (!hasTmpFolder)
                    {//如果临时文件夹没有创建则创建
                        await FileSystem.CreateDir(tmpPath);
                    }
                    // Create and initialize the file open picker.
                    StorageFolder tmpFolder = await StorageFolder.GetFolderFromPathAsync(tmpPath);
                    //
                    // Get all common files including documents, music,pictures and videos，此处用picker打开的文件供用户选择临时路径存储，最终调用：返回CopyTO（）后的StoreFilepath到页面，供用户复制临时存储文件
                    //
                       
                    FileOpenPicker openPicker = new FileOpenPicker();
                    openPicker.ViewMode = PickerViewMode.List;
                    openPicker.SuggestedStartLocation = PickerLocationId.ComputerFolder;

                    // FileOpenPicker throws when FileTypeFilter is empty; "*" admits every type.
                    openPicker.FileTypeFilter.Add("*");

                    //
                    // Open file picker.
                    //
                    StorageFile file = await openPicker.PickSingleFileAsync();
                    //
                    // Waiting the latest file was returned.
                    //
                    StorageFile storeFile = null;
                    // CopyAsync with only a target folder fails when a file of that name already
                    // exists there, so an earlier copy with the same name is deleted first.
                    // Cancelling the picker leaves file null; the resulting exception is caught
                    // and no callback is sent.
                    if (await FileSystem.isFileExistByPath(tmpPath + "\\" + System.IO.Path.GetFileName(file.Name)))
                    {
                        StorageFile targetFile = await StorageFile.GetFileFromPathAsync(tmpPath + "\\" + System.IO.Path.GetFileName(file.Name));
                        await targetFile.DeleteAsync();                        
                    }
                    // The picked file is copied into the app's Tmp folder, and the path of that
                    // copy, not of the original, is returned.
                    storeFile = await file.CopyAsync(tmpFolder);//实现选中单个文件复制到临时文件下

                    if (storeFile != null)//临时路径文件返回
                    {                        

                        object[] cbArray1 = { "",EUExConstants.Constant_CallbackDataType_Text, storeFile.Path};
                        ScriptCallback callback1 = new ScriptCallback(ExplorerCB, cbArray1);
                        this.DispatchEUExCallback(callback1);
                    }
                }
                else
                {
                    object[] cbArray = { "", EUExErrCode.ERRCODE_1091001, EUExErrCode.ERRCODE_DESCRIPT_1091001 };     //"文件夹获取失败"
                    ScriptCallback callback = new ScriptCallback(ErrorCB, cbArray);
                    this.DispatchEUExCallback(callback);
                }
            }
            catch (Exception e)
            {

            }

        }


        /// <summary>
        /// Retrieve the file or folder selected by the user to return results
        /// </summary>
        /// <param name="inParameters">No need for incoming parameters</param>        
        public async void multiExplorer(string inParameters)
        {
            try
            {
                if (this.EnsureUnsnapped())
                {
                    //
                    // Create and initialize the file open picker.
                    //
                    FileOpenPicker openPicker = new FileOpenPicker();
                    openPicker.ViewMode = PickerViewMode.List;
                    openPicker.SuggestedStartLocation = PickerLocationId.ComputerFolder;

                    openPicker.FileTypeFilter.Add("*");

                    //
                    // Open file picker.
                    //
                    IReadOnlyList<StorageFile> files = await openPicker.PickMultipleFilesAsync();
                    //
                    // Waiting the latest file was returned.
                    //


                    //paths传入H5页面

                    if (files.Count > 0)
                    {
                        // The JSON object is built by hand, keyed by index as a string. Two files
                        // give {"0":"C:\\a.txt","1":"C:\\b.txt"}. Only backslashes are escaped.
                        StringBuilder sb = new StringBuilder();
                        sb.Append("{");
                        for (int i = 0; i < files.Count; i++)
                        {
                            sb.Append("\"");
                            sb.Append(i);
                            sb.Append("\":\"");
                            // 转义双反斜杠
                            string escapedPath = files[i].Path.Replace("\\", "\\\\");

                            sb.Append(escapedPath);
                            sb.Append("\"");
                            sb.Append(",");
                        }
                        // 去除末尾的逗号
                        sb.Remove(sb.Length - 1, 1);
                        sb.Append("}");

                        object[] cbArray = { "", EUExConstants.Constant_CallbackDataType_Json, sb.ToString() };
                        ScriptCallback callback = new ScriptCallback(MultiExplorerCB, cbArray);
                        this.DispatchEUExCallback(callback);
                    }
                }

            }
            catch (Exception e) { }
        }


        /// <summary>
        /// Move the offset of the opened file to the given position
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["1","1024"]</param>
        /// inParameters[0]:file ID
        /// inParameters[1]:offset
        public void seekFile(string inParameters)
        {
            string id;
            string offset;

            {
                String[] paramArray = this.GetParameters(inParameters);
                if (paramArray.Length >= 2)
                {
                    id = paramArray[0];
                    offset = paramArray[1];
                }
                else
                {
                    return;
                }
            }

            try
            {
                if (this.FileInfoDic.ContainsKey(id))
                {
                    IRandomAccessStream stream = this.FileInfoDic[id].FileStream;
                    // The offset goes to both the stream and Position; readNext and readPre work
                    // from Position. ByteLength is kept, so a readPre right after a seek still
                    // steps back over the last chunk's length. An unknown id is ignored without a
                    // callback.
                    stream.Seek((ulong)Convert.ToInt64(offset));
                    this.FileInfoDic[id].Position = Convert.ToInt64(offset);
                }
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Move the offset of the opened file to the beginning
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["1"]</param>
        /// inParameters[0]:file ID
        public void seekBeginOfFile(string inParameters)
        {
            string id;

            {
                String[] paramArray = this.GetParameters(inParameters);
                if (paramArray.Length >= 1)
                {
                    id = paramArray[0];
                }
                else
                {
                    return;
                }
            }

            try
            {
                if (this.FileInfoDic.ContainsKey(id))
                {
                    IRandomAccessStream stream = this.FileInfoDic[id].FileStream;
                    stream.Seek(0);
                    this.FileInfoDic[id].Position = 0;
                }
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Move the offset of the opened file to the end
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["1"]</param>
        /// inParameters[0]:file ID
        public void seekEndOfFile(string inParameters)
        {
            string id;

            {
                String[] paramArray = this.GetParameters(inParameters);
                if (paramArray.Length >= 1)
                {
                    id = paramArray[0];
                }
                else
                {
                    return;
                }
            }

            try
            {
                if (this.FileInfoDic.ContainsKey(id))
                {
                    IRandomAccessStream stream = this.FileInfoDic[id].FileStream;
                    stream.Seek(stream.Size);
                    // With Position at Size, a following readNext finds nothing to read and sends
                    // no callback.
                    this.FileInfoDic[id].Position = (long)stream.Size;
                }
            }
            catch (Exception e) { }
        }


        /// <summary>
        /// Write data to the opened file
        /// </summary>
        /// <param name="inParameters">
        /// inParameters[0]:file ID
        /// inParameters[1]:write mode, 0 overwrites the file, other values append
        /// inParameters[2]:data to write</param>
        public async void writeFile(string inParameters)
        {
            try
            {
                String[] paramArray = this.GetParameters(inParameters);
                string id = null;
                string mode = null;
                string data = null;
                if (paramArray.Length >= 3)
                {
                    id = paramArray[0];//UWP新增参数,Windows平台特有
                    mode = paramArray[1];
                    data = paramArray[2];
                }
                else
                {
                    return;
                }
                try
                {
                    if (this.FileInfoDic.ContainsKey(id))
                    {
                        IRandomAccessStream stream = this.FileInfoDic[id].FileStream;
                        int writeMode = Convert.ToInt32(mode);
                        ulong position = 0;
                        // Mode 0 empties the file and writes from offset 0. Any other value
                        // appends at the current Size, ignoring seekFile and Position. Success
                        // sends no callback, and Position is not changed by writing.
                        if (writeMode == 0) //数据是字符
                        {
                            stream.Size = 0;//清空
                            position = 0;
                        }
                        else
                        {
                            position = stream.Size;
                        }


                        using (IOutputStream outputStream = stream.GetOutputStreamAt(position))//截断输出流                        
                        using (DataWriter writer = new DataWriter(outputStream))//将字符串写入输出流
                        {
                            // Text is written as UTF-8 without a byte order mark, the same
                            // encoding the read methods decode.
                            writer.UnicodeEncoding = Windows.Storage.Streams.UnicodeEncoding.Utf8;
                            writer.WriteString(data);
                            // StoreAsync commits the buffered string bytes to the output stream;
                            // without it nothing reaches the file.
                            await writer.StoreAsync();//等待提交所有异步数据
                            await writer.FlushAsync();
                            // The writer is detached before it is disposed, so disposing the
                            // writer does not close the output stream. The outer using disposes
                            // that stream itself.
                            writer.DetachStream();
                        }
                    }
                    else
                    {
                        object[] cbArray = { id, EUExErrCode.ERRCODE_1091401,EUExErrCode.ERRCODE_DESCRIPT_1091401 };
                        ScriptCallback callback = new ScriptCallback(ErrorCB, cbArray);
                        this.DispatchEUExCallback(callback);
                    }

                }
                catch (Exception e) { }
            }
            catch (Exception e) { }
        }
        /// <summary>
        /// Open file from any offset, request returns file data
        /// </summary>
        /// <param name="inParameters">
        /// inParameters[0]:file ID
        /// inParameters[1]:read the specified number of text--1 means read the entire file content, -1 indicates read to the end of the specified number of text
        /// </param>
        public async void readFile(string inParameters)
        {
            try
            {
                String[] paramArray = this.GetParameters(inParameters);
                string id = null;
                string length = null;
                if (paramArray.Length >= 2)
                {
                    id = paramArray[0];
                    length = paramArray[1];
                }
                else
                {
                    return;
                }
                try
                {
                    if (this.FileInfoDic.ContainsKey(id))
                    {
                        IRandomAccessStream stream = this.FileInfoDic[id].FileStream;
                        uint ulength = 0;
                        if (length.Equals("-1"))
                        {
                            // "-1" reads from offset 0 to the end. Any other negative value wraps
                            // to a large uint and is clamped just below, so it also reads the
                            // whole file.
                            ulength = (uint)stream.Size;
                        }
                        else                        
                        {
                            ulength = (uint)Convert.ToInt32(length);
                        }
                        if (ulength > stream.Size)
                            ulength = (uint)stream.Size;


                        // This always reads from offset 0. Neither the seek methods nor Position
                        // affect readFile, and readFile does not move Position.
                        using (IInputStream inputStream = stream.GetInputStreamAt(0))
                        {
                            using (DataReader reader = new DataReader(inputStream))
                            {
                                reader.UnicodeEncoding = Windows.Storage.Streams.UnicodeEncoding.Utf8;
                                await reader.LoadAsync(ulength);
                                int start = 0, end = 0;
                                var bytes = new byte[ulength];
                                reader.ReadBytes(bytes);
                                this.RemoveExtraBytes(bytes, ref start, ref end);
                                this.FileInfoDic[id].Start = start;
                                this.FileInfoDic[id].End = end;
                                // Only the trailing bytes counted in end are cut from the text.
                                // Start is recorded but not applied.
                                string s = Encoding.UTF8.GetString(bytes, 0, bytes.Length - end);
                                object[] cbArray = { id, EUExConstants.Constant_CallbackDataType_Text, s };
                                ScriptCallback callback = new ScriptCallback(ReadFileCB, cbArray);
                                this.DispatchEUExCallback(callback);
                            }

                        }
                    }
                    else
                    {
                        object[] cbArray = { id, EUExErrCode.ERRCODE_1091501,EUExErrCode.ERRCODE_DESCRIPT_1091501 };
                        ScriptCallback callback = new ScriptCallback(ErrorCB, cbArray);
                        this.DispatchEUExCallback(callback);
                    }

                }
                catch (Exception e) { }
            }
            catch (Exception e) { }
        }





        /// <summary>
        /// Obtain file size, returns the results of the callback plugin
        /// </summary>
        /// <param name="inParameters">
        /// inParameters[0]:file ID</param>
        public async void getFileSize(string inParameters)
        {
            try
            {
                String[] paramArray = this.GetParameters(inParameters);
                string id = null;
                if (paramArray.Length >= 1)
                {
                    id = paramArray[0];

                }
                else
                {
                    return;
                }
                try
                {
                    if (this.FileInfoDic.ContainsKey(id))
                    {
                        // The size is taken from a separately opened read stream on the path,
                        // which is then disposed; the entry's own stream is left as it was. The
                        // size is sent with the Text data type.
                        StorageFile file = await StorageFile.GetFileFromPathAsync(this.FileInfoDic[id].FilePath);
                        IRandomAccessStream fileStream = await file.OpenAsync(Windows.Storage.FileAccessMode.Read);
                        if (fileStream != null)
                        {
                            ulong size = fileStream.Size;
                            fileStream.Dispose();
                            object[] cbArray = { id, EUExConstants.Constant_CallbackDataType_Text, size };
                            ScriptCallback callback = new ScriptCallback(GetFileSizeCB, cbArray);
                            this.DispatchEUExCallback(callback);
                        }
                    }
                    else
                    {
                        object[] cbArray = { id, EUExErrCode.ERRCODE_1091601, EUExErrCode.ERRCODE_DESCRIPT_1091601 };
                        ScriptCallback callback = new ScriptCallback(ErrorCB, cbArray);
                        this.DispatchEUExCallback(callback);
                    }
                }
                catch (Exception e) { }
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Open file temporarily stored path, return to the results of the callback plug-in platform specific API-Windows system does not provide services to store the original file path
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["1","/sdcard/data/data.txt"]</param>
        /// inParameters[0]:file path
        public void getFilePath(string inParameters)
        {
            string id;

            {
                String[] paramArray = this.GetParameters(inParameters);
                if (paramArray.Length >= 1)
                {
                    id = paramArray[0];
                }
                else
                {
                    return;
                }
            }

            try
            {
                if (this.FileInfoDic.ContainsKey(id))
                {
                    // This is the resolved absolute path, and it is null for ids made by
                    // createDir.
                    string path = this.FileInfoDic[id].FilePath;
                    object[] cbArray = { id, EUExConstants.Constant_CallbackDataType_Text, path };
                    ScriptCallback callback = new ScriptCallback(GetFilePathCB, cbArray);
                    this.DispatchEUExCallback(callback);
                }
                else
                {
                    object[] cbArray = { id, EUExErrCode.ERRCODE_1091701, EUExErrCode.ERRCODE_DESCRIPT_1091701 };
                    ScriptCallback callback = new ScriptCallback(ErrorCB, cbArray);
                    this.DispatchEUExCallback(callback);
                }
            }

            catch (Exception e) { }

        }

        /// <summary>
        /// Get the file real path to return results plugin callback
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["1","/sdcard/data/data.txt"]</param>
        /// inParameters[0]:file path/need not　open
        public void getFileRealPath(string inParameters)
        {
            string path;

            {
                String[] paramArray = this.GetParameters(inParameters);
                if (paramArray.Length >= 1)
                {
                    path = paramArray[0];
                }
                else
                {
                    return;
                }
            }


            try
            {
                // The path does not need to be registered or to exist; it is only resolved.
                string actualPath = FileSystem.GetActualPath(control, path);
                object[] cbArray = { "", EUExConstants.Constant_CallbackDataType_Text, actualPath };
                ScriptCallback callback = new ScriptCallback(GetFileRealPathCB, cbArray);
                this.DispatchEUExCallback(callback);
            }

            catch (Exception e) { }

        }


        /// <summary>
        /// Close the opened file according to the ID
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["1001"]</param>
        ///  inParameters[0]:file ID
        public void closeFile(string inParameters)
        {
            string id;

            {
                String[] paramArray = this.GetParameters(inParameters);
                if (paramArray.Length >= 1)
                {
                    id = paramArray[0];
                }
                else
                {
                    return;
                }
            }

            try
            {
                if (this.FileInfoDic.ContainsKey(id))
                {
                    if (this.FileInfoDic[id].FileStream != null)
                        this.FileInfoDic[id].FileStream.Dispose();//关闭流，一旦关闭资源被回收。

                    // Removing the entry frees the id for reuse. Apart from a failed createFile,
                    // this is the only place entries leave the table.
                    this.FileInfoDic.Remove(id);
                }
                else
                {
                    //没有对应的文件ID删除
                    string[] cbArray = { id, EUExErrCode.ERRCODE_1091801,EUExErrCode.ERRCODE_DESCRIPT_1091801 };
                    ScriptCallback callback = new ScriptCallback(ErrorCB, cbArray);
                    this.DispatchEUExCallback(callback);
                }
            }
            catch (Exception e) { }

        }


        /// <summary>
        /// According to the ID，获得文件阅读偏移量
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["1001"]</param>
        ///  inParameters[0]:file ID
        public async void getReaderOffset(string inParameters)
        {
            try
            {
                String[] paramArray = this.GetParameters(inParameters);
                string id = null;
                if (paramArray.Length >= 1)
                {
                    id = paramArray[0];

                }
                else
                {
                    return;
                }
                try
                {
                    if (this.FileInfoDic.ContainsKey(id))
                    {
                        // The offset is reported only while the file still exists; otherwise no
                        // callback is sent. The callback id is "" rather than the id.
                        if (await FileSystem.isFileExistByPath(this.FileInfoDic[id].FilePath))
                        {
                            object[] cbArray = { "", EUExConstants.Constant_CallbackDataType_Int, this.FileInfoDic[id].Position };
                            ScriptCallback callback = new ScriptCallback(GetReaderOffsetCB, cbArray);
                            this.DispatchEUExCallback(callback);
                        }
                    }
                    else
                    {
                        string[] cbArray = { id, EUExErrCode.ERRCODE_1091901, EUExErrCode.ERRCODE_DESCRIPT_1091901 };
                        ScriptCallback callback = new ScriptCallback(ErrorCB, cbArray);
                        this.DispatchEUExCallback(callback);
                    }
                }
                catch (Exception e) { }
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// According to the document reads a percentage
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["1","10","20"]</param>
        /// inParameters[0]:id
        /// inParameters[1]:read percentage
        /// inParameters[2]:number of bytes to read the
        public async void readPercent(string inParameters)
        {
            try
            {
                String[] paramArray = this.GetParameters(inParameters);//参数传入1,10表示从第一个字符开始读；
                string id = null;
                string percent = null;
                string length = null;
                if (paramArray.Length >= 3)
                {
                    id = paramArray[0];
                    percent = paramArray[1];
                    length = paramArray[2];
                }
                else
                {
                    return;
                }
                try
                {
                    if (this.FileInfoDic.ContainsKey(id))
                    {
                        IRandomAccessStream stream = this.FileInfoDic[id].FileStream;
                        if (stream == null)
                            return;

                        long intLength = Convert.ToInt64(length);

                        double doublePercent = Convert.ToDouble(percent) * 0.01;
                        // percent is on a 0-100 scale and picks a start offset, not an amount.
                        // Example: size 1000, percent "10", length 20 reads bytes 100..119.
                        long intPosition = (Int64)(doublePercent * stream.Size);
                        // Reads past the end are shortened to what is left. Example: size 1000,
                        // percent "99", length 20 gives offset 990 and 10 bytes. Percent "100"
                        // leaves 0 bytes and returns without a callback. readPercent never moves
                        // Position.
                        if (intPosition + intLength >= (Int64)stream.Size)
                        {
                            intLength = (Int64)stream.Size - intPosition;
                        }
                        if (intLength == 0) return;

                        using (IInputStream inputStream = stream.GetInputStreamAt((ulong)intPosition))
                        {
                            using (DataReader reader = new DataReader(inputStream))
                            {
                                reader.UnicodeEncoding = Windows.Storage.Streams.UnicodeEncoding.Utf8;
                                await reader.LoadAsync((uint)intLength);
                                int start = 0, end = 0;
                                var bytes = new byte[intLength];
                                reader.ReadBytes(bytes);
                                this.RemoveExtraBytes(bytes, ref start, ref end);
                                // Both trims apply here because a percentage offset can land
                                // inside a character at either edge.
                                string s = Encoding.UTF8.GetString(bytes, start, bytes.Length - end - start);
                                object[] cbArray = { id, EUExConstants.Constant_CallbackDataType_Text, s };
                                ScriptCallback callback = new ScriptCallback(ReadPercentCB, cbArray);
                                this.DispatchEUExCallback(callback);
                            }

                        }
                    }
                }
                catch (Exception e) { }
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// According to offset when the file reads backward
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["1","1024"]</param>
        /// inParameters[0]:file ID
        /// inParameters[1]:read the number of characters
        public async void readNext(string inParameters)
        {
            try
            {
                String[] paramArray = this.GetParameters(inParameters);
                string id = null;
                string length = null;
                if (paramArray.Length >= 2)
                {
                    id = paramArray[0];
                    length = paramArray[1];
                }
                else
                {
                    return;
                }
                try
                {
                    if (this.FileInfoDic.ContainsKey(id))
                    {
                        IRandomAccessStream stream = this.FileInfoDic[id].FileStream;
                        if (stream == null)
                            return;

                        int intLength = Convert.ToInt32(length);
                        ulong intPosition = (ulong)this.FileInfoDic[id].Position;
                        // Reads are shortened at the end of the file. Example: size 100, Position
                        // 95, length 10 reads 5 bytes. At Position 100 the length becomes 0 and no
                        // callback is sent.
                        if (intPosition + (ulong)intLength > stream.Size)
                        {
                            intLength = (int)(stream.Size - intPosition);
                        }
                        if (intLength == 0) return;

                        using (IInputStream inputStream = stream.GetInputStreamAt(intPosition))
                        {
                            using (DataReader reader = new DataReader(inputStream))
                            {
                                reader.UnicodeEncoding = Windows.Storage.Streams.UnicodeEncoding.Utf8;
                                await reader.LoadAsync((uint)intLength);
                                int start = 0, end = 0;
                                var bytes = new byte[intLength];
                                reader.ReadBytes(bytes);
                                this.RemoveExtraBytes(bytes, ref start, ref end);
                                this.FileInfoDic[id].Start = start;
                                this.FileInfoDic[id].End = end;
                                string s = Encoding.UTF8.GetString(bytes, 0, bytes.Length - end);
                                // Position moves forward only by the bytes actually turned into
                                // text, so the bytes trimmed by end are read again at the start of
                                // the next readNext. Example: Position 0, length 10, last byte a
                                // lone lead byte gives text from bytes 0..8, Position 9 and
                                // ByteLength 9.
                                this.FileInfoDic[id].Position = this.FileInfoDic[id].Position + intLength - end;
                                this.FileInfoDic[id].ByteLength = bytes.Length - end;//实际读来的字符数

                                object[] cbArray = { id, EUExConstants.Constant_CallbackDataType_Text, s };
                                ScriptCallback callback = new ScriptCallback(ReadNextCB, cbArray);
                                this.DispatchEUExCallback(callback);
                            }

                        }
                    }
                }
                catch (Exception e) { }
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Remove spare added UTF-8 characters
        /// </summary>
        /// <param name="byteData">the returned byte array</param>
        /// <param name="start">the number of characters removed in front</param>
        /// <param name="end">the number of characters removed in back</param>
        void RemoveExtraBytes(byte[] byteData, ref int start, ref int end)
        {
            // Callers use this to keep a read from cutting a multi-byte UTF-8 character in half.
            // Encoding.UTF8 turns broken or truncated sequences into U+FFFD. start counts such
            // characters at the front and end counts them at the back, and callers then use both
            // as byte counts when trimming. An empty array leaves both at zero.
            char[] charData;
            charData = Encoding.UTF8.GetChars(byteData);

            // find the count of extra bytes started from left
            for (int i = 0; i < charData.Length; i++)
            {
                // 65533 is U+FFFD, the replacement character. The first real character stops the
                // count, so only a broken run at the very edge of the buffer is counted.
                if (charData[i] != 65533)
                    break;
                start++;
            }

            // find the count of extra bytes started from right
            for (int i = charData.Length - 1; i >= 0; i--)
            {
                if (charData[i] != 65533)
                    break;
                end++;

                // For each trailing U+FFFD the array is decoded again without its last byte, and
                // any trailing U+FFFD in that shorter copy is added to end. This lets end grow
                // when shortening exposes more broken bytes. Example: ten bytes ending in a lone
                // lead byte of a multi-byte character decode with one trailing U+FFFD, so end
                // becomes 1; the nine-byte copy is clean, end stays 1, and the caller drops one
                // byte.
                IBuffer tempBuffer = new Windows.Storage.Streams.Buffer((uint)byteData.Length - 1);
                byteData.CopyTo(0, tempBuffer, 0, byteData.Length - 1);

                byte[] tempByte = tempBuffer.ToArray(0, byteData.Length - 1);
                int temp = 0;
                RemoveExtraBytes(tempByte, ref temp, ref end);
            }
        }

        /// <summary>
        ///According to the document shift before reading
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["1","1024"]</param>
        /// inParameters[0]:file ID
        /// inParameters[1]:read the number of characters
        public async void readPre(string inParameters)
        {
            try
            {
                String[] paramArray = this.GetParameters(inParameters);
                string id = null;
                string length = null;
                if (paramArray.Length >= 2)
                {
                    id = paramArray[0];
                    length = paramArray[1];
                }
                else
                {
                    return;
                }
                try
                {
                    if (this.FileInfoDic.ContainsKey(id))
                    {
                        IRandomAccessStream stream = this.FileInfoDic[id].FileStream;
                        if (stream == null)
                            return;

                        int intLength = Convert.ToInt32(length);
                        // This steps back over the chunk returned last (ByteLength) and then
                        // length more bytes, so successive readPre calls walk backwards chunk by
                        // chunk. Example: Position 108, ByteLength 8, length 50 reads bytes
                        // 50..99.
                        long intPosition = this.FileInfoDic[id].Position - this.FileInfoDic[id].ByteLength - intLength;
                        // Near the start of the file the window is clamped to offset 0 and
                        // shortened by the overshoot. Example: Position 20, ByteLength 8, length
                        // 50 gives -38, so 12 bytes are read from offset 0. When Position minus
                        // ByteLength is already 0, nothing is left before it, intLength becomes 0
                        // and no callback is sent.
                        if (intPosition < 0)
                        {
                            intLength = (int)(intPosition) + intLength;
                            intPosition = 0;
                        }
                        if (intLength == 0) return;

                        using (IInputStream inputStream = stream.GetInputStreamAt((ulong)intPosition))
                        {
                            using (DataReader reader = new DataReader(inputStream))
                            {
                                reader.UnicodeEncoding = Windows.Storage.Streams.UnicodeEncoding.Utf8;
                                await reader.LoadAsync((uint)intLength);
                                int start = 0, end = 0;
                                var bytes = new byte[intLength];
                                reader.ReadBytes(bytes);
                                this.RemoveExtraBytes(bytes, ref start, ref end);
                                this.FileInfoDic[id].End = end;
                                this.FileInfoDic[id].Start = start;
                                // Only the leading bytes counted in start are dropped here. The
                                // trailing count is stored in End but is not applied to the text.
                                string s = Encoding.UTF8.GetString(bytes, start, bytes.Length - start);
                                // Afterwards Position is the byte just past the chunk returned,
                                // the same meaning readNext leaves it with, so the two methods can
                                // be mixed. In the first example Position becomes 100 and
                                // ByteLength becomes 50 minus start.
                                this.FileInfoDic[id].Position = this.FileInfoDic[id].Position - this.FileInfoDic[id].ByteLength;
                                this.FileInfoDic[id].ByteLength = bytes.Length - start;//实际读来的字符数
                                object[] cbArray = { id, EUExConstants.Constant_CallbackDataType_Text, s };
                                ScriptCallback callback = new ScriptCallback(ReadPreCB, cbArray);
                                this.DispatchEUExCallback(callback);
                            }

                        }
                    }
                }
                catch (Exception e) { }
            }
            catch (Exception e) { }
        }


        /// <summary>
        ///Open file security
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["1","1024","xx.txt","123456"]</param>
        public void openSecure(string inParameters)
        {
            String[] paramArray = this.GetParameters(inParameters);

            string id = null;
            string percent = null;
            string filename = null;
            string password = null;

            if (paramArray.Length >= 4)
            {
                id = paramArray[0];//前端给的唯一标识Id，文件唯一ID
                percent = paramArray[1];//读取的字节数              
                filename = paramArray[2];
                password = paramArray[3];//密码

            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Create file security
        /// </summary>
        /// <param name="inParameters">in parameters is a array,like :["1","1024","xx.txt"]</param>
        public void createSecure(string inParameters)
        {
            string[] paramArray = this.GetParameters(inParameters);

            string id = null;
            string percent = null;
            string filename = null;

            if (paramArray.Length >= 3)
            {
                id = paramArray[0];//前端给的唯一标识Id，文件唯一ID
                percent = paramArray[1];//读取的字节数              
                filename = paramArray[2];

            }
            else
            {
                return;
            }
        }

    }
}
