/*
 * Holds a flat catalogue of seven-digit error codes and matching Chinese descriptions for the uex*
 * plugin calls, all as public static string fields that callers read without creating an instance.
 * Each code field ERRCODE_n has a description field ERRCODE_DESCRIPT_n with the same numeric
 * suffix. Nothing in the class links the two, so a caller pairs them by choosing both names. The
 * value of every code field equals its own suffix; for example, ERRCODE_1090302 holds "1090302".
 * No method runs here, and all values come from the static field initialisers.
 */
namespace TelmeTia.EUEx
{
    /// <summary>
    /// Only static fields are declared, so an instance carries no data of its own.
    /// </summary>
    public class EUExErrCode
    {
        /// <summary>
        /// Empty; no code or description needs an instance to be read.
        /// </summary>
        public EUExErrCode()
        {
        }

        /// <summary>
        /// The last two digits name the kind of failure, and the same pair means the same kind in
        /// every code below. For example, 01 is always a parameter error (1010101, 1240601), 04 a
        /// file that is not open (1010204, 1200204), 20 a failed operation (1010320, 1260220) and
        /// 08 a device that does not support the call (1010808, 1170108).
        /// </summary>
        public static string ERRCODE_1010101 = "1010101";
        public static string ERRCODE_1010104 = "1010104";
        /// <summary>
        /// Here the first three digits group the uexAudio codes under 101, and the middle two
        /// select the call. So 1010204 is play with a file that is not open, and 1010304 is pause
        /// with the same failure.
        /// </summary>
        public static string ERRCODE_1010204 = "1010204";
        public static string ERRCODE_1010220 = "1010220";
        public static string ERRCODE_1010304 = "1010304";
        public static string ERRCODE_1010320 = "1010320";
        public static string ERRCODE_1010404 = "1010404";
        public static string ERRCODE_1010420 = "1010420";
        public static string ERRCODE_1010504 = "1010504";
        public static string ERRCODE_1010604 = "1010604";
        public static string ERRCODE_1010701 = "1010701";
        public static string ERRCODE_1010808 = "1010808";
        /// <summary>
        /// 1011001 to 1011104 continue the audio group with the sound-pool calls, using 01 for bad
        /// arguments and 04 for a file that is not open.
        /// </summary>
        public static string ERRCODE_1011001 = "1011001";
        public static string ERRCODE_1011004 = "1011004";
        public static string ERRCODE_1011101 = "1011101";
        public static string ERRCODE_1011104 = "1011104";
        public static string ERRCODE_1020101 = "1020101";
        /// <summary>
        /// The prefix 103 is shared by uexCamera (1030105, 1030106, 1030108) and uexControl
        /// (1030201), so the first three digits alone do not identify a single plugin. Among the
        /// kind digits, 06 marks a storage device error and 05 a failure to save a file.
        /// </summary>
        public static string ERRCODE_1030106 = "1030106";
        public static string ERRCODE_1030105 = "1030105";
        public static string ERRCODE_1030108 = "1030108";
        public static string ERRCODE_1030201 = "1030201";
        public static string ERRCODE_1070201 = "1070201";
        public static string ERRCODE_1070301 = "1070301";
        public static string ERRCODE_1080101 = "1080101";
        public static string ERRCODE_1080102 = "1080102";
        /// <summary>
        /// The 109 block covers uexFileMgr. Every call has a 01 parameter-error code, and openFile,
        /// deleteFileByPath, deleteFileByID and getFileTypeByID also have 02 for a file that does
        /// not exist.
        /// </summary>
        public static string ERRCODE_1090101 = "1090101";
        /// <summary>
        /// 1090106 and 1091006 reuse 06 for a storage device error, on createFile and explorer.
        /// </summary>
        public static string ERRCODE_1090106 = "1090106";
        public static string ERRCODE_1090201 = "1090201";
        public static string ERRCODE_1090301 = "1090301";
        public static string ERRCODE_1090302 = "1090302";
        public static string ERRCODE_1090401 = "1090401";
        public static string ERRCODE_1090402 = "1090402";
        public static string ERRCODE_1090501 = "1090501";
        public static string ERRCODE_1090502 = "1090502";
        public static string ERRCODE_1090601 = "1090601";
        public static string ERRCODE_1090701 = "1090701";
        public static string ERRCODE_1090702 = "1090702";
        public static string ERRCODE_1090801 = "1090801";
        public static string ERRCODE_1090901 = "1090901";
        public static string ERRCODE_1091001 = "1091001";
        public static string ERRCODE_1091006 = "1091006";
        public static string ERRCODE_1091101 = "1091101";
        public static string ERRCODE_1091201 = "1091201";
        public static string ERRCODE_1091301 = "1091301";
        public static string ERRCODE_1091401 = "1091401";
        public static string ERRCODE_1091501 = "1091501";
        public static string ERRCODE_1091601 = "1091601";
        public static string ERRCODE_1091701 = "1091701";
        public static string ERRCODE_1091801 = "1091801";
        public static string ERRCODE_1091901 = "1091901";
        /// <summary>
        /// The uexImageBrowser codes break the middle-digit pattern: 1100108 and 1100201 both
        /// describe Open, while 1100301 and 1100309 both describe Save. The kind 09 appears only
        /// here.
        /// </summary>
        public static string ERRCODE_1100108 = "1100108";
        public static string ERRCODE_1100201 = "1100201";
        public static string ERRCODE_1100301 = "1100301";
        public static string ERRCODE_1100309 = "1100309";
        /// <summary>
        /// The Jabber codes start at call 02. 1110302 and 1110301 both belong to sendFile, the
        /// first for a missing file.
        /// </summary>
        public static string ERRCODE_1110201 = "1110201";
        public static string ERRCODE_1110302 = "1110302";
        public static string ERRCODE_1110301 = "1110301";
        public static string ERRCODE_1110401 = "1110401";
        public static string ERRCODE_1110501 = "1110501";
        public static string ERRCODE_1110601 = "1110601";
        public static string ERRCODE_1120201 = "1120201";
        /// <summary>
        /// 11 marks a network error, shared by uexLocation.getAddress here and uexLog.sendLog in
        /// 1130111.
        /// </summary>
        public static string ERRCODE_1120211 = "1120211";
        public static string ERRCODE_1130111 = "1130111";
        public static string ERRCODE_1140101 = "1140101";
        public static string ERRCODE_1140102 = "1140102";
        public static string ERRCODE_1170101 = "1170101";
        /// <summary>
        /// 1170108 and 1180108 both mean the device does not support open, for uexSensor and uexSMS
        /// respectively.
        /// </summary>
        public static string ERRCODE_1170108 = "1170108";
        public static string ERRCODE_1170201 = "1170201";
        public static string ERRCODE_1180108 = "1180108";
        public static string ERRCODE_1180201 = "1180201";
        /// <summary>
        /// In the 120 uploader block, 02 and 04 separate a file that does not exist from one that
        /// is not open, both for uploadFile.
        /// </summary>
        public static string ERRCODE_1200101 = "1200101";
        public static string ERRCODE_1200202 = "1200202";
        public static string ERRCODE_1200204 = "1200204";
        public static string ERRCODE_1200301 = "1200301";
        /// <summary>
        /// uexVideo adds 03 for an incorrect file format (1210103) and reuses 05 for a failed save
        /// on record (1210105).
        /// </summary>
        public static string ERRCODE_1210101 = "1210101";
        public static string ERRCODE_1210102 = "1210102";
        public static string ERRCODE_1210103 = "1210103";
        public static string ERRCODE_1210105 = "1210105";
        /// <summary>
        /// The 124 uexWindow block runs call numbers 01 through 10 with parameter-error codes only;
        /// 1241001 is the tenth call, toast.
        /// </summary>
        public static string ERRCODE_1240101 = "1240101";
        public static string ERRCODE_1240201 = "1240201";
        public static string ERRCODE_1240301 = "1240301";
        public static string ERRCODE_1240401 = "1240401";
        public static string ERRCODE_1240501 = "1240501";
        public static string ERRCODE_1240601 = "1240601";
        public static string ERRCODE_1240701 = "1240701";
        public static string ERRCODE_1240801 = "1240801";
        public static string ERRCODE_1240901 = "1240901";
        public static string ERRCODE_1241001 = "1241001";
        public static string ERRCODE_1250101 = "1250101";
        /// <summary>
        /// The zip and unzip parameter errors (1260101, 1260201) are paired with 20 for an
        /// operation that failed (1260120, 1260220).
        /// </summary>
        public static string ERRCODE_1260101 = "1260101";
        public static string ERRCODE_1260120 = "1260120";
        public static string ERRCODE_1260201 = "1260201";
        public static string ERRCODE_1260220 = "1260220";
        /// <summary>
        /// 1270101 is the only uexLocalStorage entry and the last code. Any new code needs an
        /// ERRCODE_DESCRIPT_ field with the same suffix below, because no table joins the two
        /// lists.
        /// </summary>
        public static string ERRCODE_1270101 = "1270101";

        /// <summary>
        /// Each description is the plugin call name followed by a Chinese phrase for the failure
        /// kind, so text shown to a user or written to a log comes out in Chinese. Each field must
        /// keep the suffix of its code above, since that suffix is the only link between them.
        /// </summary>
        public static string ERRCODE_DESCRIPT_1010101 = "uexAudio.open参数错误";
        public static string ERRCODE_DESCRIPT_1010104 = "uexAudio.open文件未打开错误";
        public static string ERRCODE_DESCRIPT_1010204 = "uexAudio.play文件未打开错误";
        public static string ERRCODE_DESCRIPT_1010220 = "uexAudio.play操作失败";
        public static string ERRCODE_DESCRIPT_1010304 = "uexAudio.pause文件未打开错误";
        public static string ERRCODE_DESCRIPT_1010320 = "uexAudio.pause操作失败";
        public static string ERRCODE_DESCRIPT_1010404 = "uexAudio.stop文件未打开错误";
        public static string ERRCODE_DESCRIPT_1010420 = "uexAudio.stop操作失败";
        public static string ERRCODE_DESCRIPT_1010504 = "uexAudio.volumeUp文件未打开错误";
        public static string ERRCODE_DESCRIPT_1010604 = "uexAudio.volumeDown文件未打开错误";
        public static string ERRCODE_DESCRIPT_1010701 = "uexAudio.openPlayer参数错误";
        /// <summary>
        /// The 08 suffix reads as a device that is not supported, matching the same kind on the
        /// camera, image browser, sensor and SMS entries.
        /// </summary>
        public static string ERRCODE_DESCRIPT_1010808 = "uexAudio.record设备不支持错误";
        public static string ERRCODE_DESCRIPT_1011001 = "uexAudio.playFromSoundPool参数错误";
        public static string ERRCODE_DESCRIPT_1011004 = "uexAudio.playFromSoundPool文件未打开错误";
        public static string ERRCODE_DESCRIPT_1011101 = "uexAudio.stopFromSoundPool参数错误";
        public static string ERRCODE_DESCRIPT_1011104 = "uexAudio.stopFromSoundPool文件未打开错误";
        public static string ERRCODE_DESCRIPT_1020101 = "uexCall.call参数错误";
        public static string ERRCODE_DESCRIPT_1030106 = "uexCamera.open存储设备错误";
        public static string ERRCODE_DESCRIPT_1030105 = "uexCamera.open文件保存失败";
        public static string ERRCODE_DESCRIPT_1030108 = "uexCamera.open设备不支持";
        public static string ERRCODE_DESCRIPT_1030201 = "uexControl.openDatePicker参数错误";
        public static string ERRCODE_DESCRIPT_1070201 = "uexDownloaderMgr.download参数错误";
        public static string ERRCODE_DESCRIPT_1070301 = "uexDownloaderMgr.closeDownloader参数错误";
        public static string ERRCODE_DESCRIPT_1080101 = "uexEmail.open参数错误";
        public static string ERRCODE_DESCRIPT_1080102 = "uexEmail.open文件不存在";
        public static string ERRCODE_DESCRIPT_1090101 = "uexFileMgr.createFile参数错误";
        public static string ERRCODE_DESCRIPT_1090106 = "uexFileMgr.createFile存储设备错误";
        public static string ERRCODE_DESCRIPT_1090201 = "uexFileMgr.createDir参数错误";
        public static string ERRCODE_DESCRIPT_1090301 = "uexFileMgr.openFile参数错误";
        public static string ERRCODE_DESCRIPT_1090302 = "uexFileMgr.openFile文件不存在";
        public static string ERRCODE_DESCRIPT_1090401 = "uexFileMgr.deleteFileByPath参数错误";
        public static string ERRCODE_DESCRIPT_1090402 = "uexFileMgr.deleteFileByPath文件不存在";
        public static string ERRCODE_DESCRIPT_1090501 = "uexFileMgr.deleteFileByID参数错误";
        public static string ERRCODE_DESCRIPT_1090502 = "uexFileMgr.deleteFileByID文件不存在";
        public static string ERRCODE_DESCRIPT_1090601 = "uexFileMgr.getFileTypeByPath参数错误";
        public static string ERRCODE_DESCRIPT_1090701 = "uexFileMgr.getFileTypeByID参数错误";
        public static string ERRCODE_DESCRIPT_1090702 = "uexFileMgr.getFileTypeByID文件不存在";
        public static string ERRCODE_DESCRIPT_1090801 = "uexFileMgr.isFileExistByPath参数错误";
        public static string ERRCODE_DESCRIPT_1090901 = "uexFileMgr.isFileExistByID参数错误";
        public static string ERRCODE_DESCRIPT_1091001 = "uexFileMgr.explorer参数错误";
        public static string ERRCODE_DESCRIPT_1091006 = "uexFileMgr.explorer存储设备错误";
        public static string ERRCODE_DESCRIPT_1091101 = "uexFileMgr.seekFile参数错误";
        public static string ERRCODE_DESCRIPT_1091201 = "uexFileMgr.seekBeginOfFile参数错误";
        public static string ERRCODE_DESCRIPT_1091301 = "uexFileMgr.seekEndOfFile参数错误";
        public static string ERRCODE_DESCRIPT_1091401 = "uexFileMgr.writeFile参数错误";
        public static string ERRCODE_DESCRIPT_1091501 = "uexFileMgr.readFile参数错误";
        public static string ERRCODE_DESCRIPT_1091601 = "uexFileMgr.getFileSize参数错误";
        public static string ERRCODE_DESCRIPT_1091701 = "uexFileMgr.getFilePath参数错误";
        public static string ERRCODE_DESCRIPT_1091801 = "uexFileMgr.closeFile参数错误";
        public static string ERRCODE_DESCRIPT_1091901 = "uexFileMgr.getReaderOffset参数错误";        
        public static string ERRCODE_DESCRIPT_1100108 = "uexImageBrowser.Open设备不支持";
        public static string ERRCODE_DESCRIPT_1100201 = "uexImageBrowser.Open参数错误";
        public static string ERRCODE_DESCRIPT_1100301 = "uexImageBrowser.Save参数错误";
        /// <summary>
        /// Unlike the other descriptions, this one adds an explanation after a dash, naming the
        /// picturesLibrary capability that reading and writing the picture library needs.
        /// </summary>
        public static string ERRCODE_DESCRIPT_1100309 = "uexImageBrowser.Save picturesLibrary - 需要此项才能读取和写入用户的图片库";
        public static string ERRCODE_DESCRIPT_1110201 = "uexJabber.sendData参数错误";
        public static string ERRCODE_DESCRIPT_1110302 = "uexJabber.sendFile文件不存在";
        public static string ERRCODE_DESCRIPT_1110301 = "uexJabber.sendFile参数错误";
        public static string ERRCODE_DESCRIPT_1110401 = "uexJabber.receiveFile参数错误";
        public static string ERRCODE_DESCRIPT_1110501 = "uexJabber.refuseAcceptFile参数错误";
        public static string ERRCODE_DESCRIPT_1110601 = "uexJabber.logout参数错误";
        public static string ERRCODE_DESCRIPT_1120201 = "uexLocation.getAddress参数错误";
        /// <summary>
        /// The 11 network-error phrase here matches 1130111 below, so both network failures read
        /// alike.
        /// </summary>
        public static string ERRCODE_DESCRIPT_1120211 = "uexLocation.getAddress网络错误";        
        public static string ERRCODE_DESCRIPT_1130111 = "uexLog.sendLog网络错误";
        public static string ERRCODE_DESCRIPT_1140101 = "uexMMS.send参数错误";
        public static string ERRCODE_DESCRIPT_1140102 = "uexMMS.send文件不存在";
        public static string ERRCODE_DESCRIPT_1170101 = "uexSensor.open参数错误";
        public static string ERRCODE_DESCRIPT_1170108 = "uexSensor.open设备不支持";
        public static string ERRCODE_DESCRIPT_1170201 = "uexSensor.close参数错误";
        public static string ERRCODE_DESCRIPT_1180108 = "uexSMS.open设备不支持";
        public static string ERRCODE_DESCRIPT_1180201 = "uexSMS.send参数错误";
        public static string ERRCODE_DESCRIPT_1200101 = "uexUploaderMg.createUploader参数错误";
        public static string ERRCODE_DESCRIPT_1200202 = "uexUploaderMgr.uploadFile文件不存在";
        public static string ERRCODE_DESCRIPT_1200204 = "uexUploaderMgr.uploadFile文件未打开";
        public static string ERRCODE_DESCRIPT_1200301 = "uexUploaderMgr.closeUploader参数错误";
        public static string ERRCODE_DESCRIPT_1210101 = "uexVideo.open参数错误";
        public static string ERRCODE_DESCRIPT_1210102 = "uexVideo.open文件不存在";
        /// <summary>
        /// 03 is the file-format failure and appears only for uexVideo.open.
        /// </summary>
        public static string ERRCODE_DESCRIPT_1210103 = "uexVideo.open文件格式不正确";
        public static string ERRCODE_DESCRIPT_1210105 = "uexVideo.record文件保存失败";
        public static string ERRCODE_DESCRIPT_1240101 = "uexWindow.open参数错误";
        public static string ERRCODE_DESCRIPT_1240201 = "uexWindow.openSlibing参数错误";
        public static string ERRCODE_DESCRIPT_1240301 = "uexWindow.showSlibing参数错误";
        public static string ERRCODE_DESCRIPT_1240401 = "uexWindow.close参数错误";
        public static string ERRCODE_DESCRIPT_1240501 = "uexWindow.closeSlibing参数错误";
        public static string ERRCODE_DESCRIPT_1240601 = "uexWindow.evaluateScript参数错误";
        public static string ERRCODE_DESCRIPT_1240701 = "uexWindow.setReportKey参数错误";
        public static string ERRCODE_DESCRIPT_1240801 = "uexWindow.windowBack参数错误";
        public static string ERRCODE_DESCRIPT_1240901 = "uexWindow.windowForward参数错误";
        public static string ERRCODE_DESCRIPT_1241001 = "uexWindow.toast参数错误";
        public static string ERRCODE_DESCRIPT_1250101 = "uexXmlHttpMgr.open参数错误";
        public static string ERRCODE_DESCRIPT_1260101 = "uexZip.zip参数错误";
        public static string ERRCODE_DESCRIPT_1260120 = "uexZip.zip操作失败";
        public static string ERRCODE_DESCRIPT_1260201 = "uexZip.unzip参数错误";
        public static string ERRCODE_DESCRIPT_1260220 = "uexZip.unzip操作失败";
        /// <summary>
        /// Last description, paired with ERRCODE_1270101. The code and description lists each hold
        /// 94 fields with the same suffixes in the same order, so an entry at any position in one
        /// list lines up with the entry at that position in the other.
        /// </summary>
        public static string ERRCODE_DESCRIPT_1270101 = "uexLocalStorage.getItem参数错误";

    }
}
