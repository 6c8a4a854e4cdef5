/*
 * Holds the shared integer codes of the extension layer as public static fields, grouped by topic
 * from callback data types and file modes through window, toast, sensor, transfer, request, update
 * and device values to platform ids. The extension classes in this document read only the Text and
 * Json data types, which they pass as the second callback argument. Some groups are bit masks and
 * others are plain enumerations, so a value means something only together with the field it is
 * compared against.
 */
namespace TelmeTia.EUEx
{
    public class EUExConstants
    {
        //Callback数据类型
        public static int Constant_CallbackDataType_Text = 0;
        /// <summary>
        /// Json 1 and Int 2 follow Text 0; in this document Text labels a plain string payload such
        /// as a file path, and Json labels a JSON string such as the device info reply.
        /// </summary>
        public static int Constant_CallbackDataType_Json = 1;
        public static int Constant_CallbackDataType_Int = 2;

        //文件打开模式
        public static int Constant_FileOpenMode_Read = 0x00000001;
        /// <summary>
        /// The open modes are single bits, so they can be combined with bitwise OR; for example,
        /// Read plus Write is 0x1 | 0x2 = 3.
        /// </summary>
        public static int Constant_FileOpenMode_Write = 0x00000002;
        public static int Constant_FileOpenMode_New = 0x00000004;
        public static int Constant_FileOpenMode_Reader = 0x00000008;

        //文件写入模式
        public static int Constant_FileWriteMode_Append = 0x00000001;

        //文件类型
        public static int Constant_FileMgr_isFile = 0;
        public static int Constant_FileMgr_isFolder = 1;

        //窗口类型
        public static int Constant_UexWindowType_Normal = 0;
        public static int Constant_UexWindowType_Top = 1;
        public static int Constant_UexWindowType_Bottom = 2;

        //窗口状态
        public static int Constant_UexWindowState_ForGround = 0;
        public static int Constant_UexWindowState_BackGround = 1;
        /// <summary>
        /// Source types are plain choices from 0 to 2, not bits: UrlAndData has its own value 2 and
        /// is not Url OR Data, which would be 0 | 1 = 1.
        /// </summary>
        public static int Constant_UexWindowSourceType_Url = 0;
        public static int Constant_UexWindowSourceType_Data = 1;
        public static int Constant_UexWindowSourceType_UrlAndData = 2;

        //窗口标识
        public static int Constant_UexWindowFlag_None = 0x00000000;
        /// <summary>
        /// Each window flag takes one bit from 0x01 to 0x80, and None is 0, so a set of flags is
        /// their OR; for example, OAuth plus Reload gives 0x01 | 0x04 = 0x05, and a flag is present
        /// when masking leaves a nonzero value.
        /// </summary>
        public static int Constant_UexWindowFlag_OAuth = 0x00000001;
        public static int Constant_UexWindowFlag_Obfuscation = 0x00000002;
        public static int Constant_UexWindowFlag_Reload = 0x00000004;
        public static int Constant_UexWindowFlag_DisableCrossdomain = 0x00000008;
        public static int Constant_UexWindowFlag_Opaque = 0x00000010;
        public static int Constant_UexWindowFlag_Hidden = 0x00000020;
        public static int Constant_UexWindowFlag_PreOpen = 0x00000040;
        public static int Constant_UexWindowFlag_EnableScale = 0x00000080;

        //动画Id
        public static int Constant_UexWindowAnimalId_None = 0;
        /// <summary>
        /// Animation ids run without gaps from None 0 to 16, so each is a single choice rather than
        /// a bit.
        /// </summary>
        public static int Constant_UexWindowAnimalId_LeftToRight = 1;
        public static int Constant_UexWindowAnimalId_RightToLeft = 2;
        public static int Constant_UexWindowAnimalId_UpToDown = 3;
        public static int Constant_UexWindowAnimalId_DownToUp = 4;
        public static int Constant_UexWindowAnimalId_FadeOutFadeIn = 5;
        public static int Constant_UexWindowAnimalId_LeftFlip = 6;
        public static int Constant_UexWindowAnimalId_RightFlip = 7;
        public static int Constant_UexWindowAnimalId_Ripple = 8;
        public static int Constant_UexWindowAnimalId_LeftToRightMoveIn = 9;
        public static int Constant_UexWindowAnimalId_RightToLeftMoveIn = 10;
        public static int Constant_UexWindowAnimalId_TopToBottomMoveIn = 11;
        public static int Constant_UexWindowAnimalId_BottomToTopMoveIn = 12;
        public static int Constant_UexWindowAnimalId_LeftToRightReveal = 13;
        public static int Constant_UexWindowAnimalId_RightToLeftReveal = 14;
        public static int Constant_UexWindowAnimalId_TopToBottomReveal = 15;
        public static int Constant_UexWindowAnimalId_BottomToTopReveal = 16;

        //Toast位置
        public static int Constant_ToastLocationLeftTop = 1;
        /// <summary>
        /// The nine toast positions are numbered 1 to 9 in reading order over a three-by-three
        /// grid: the top row is 1 to 3, the middle row is 4 to 6 with Middle at 5, and the bottom
        /// row is 7 to 9.
        /// </summary>
        public static int Constant_ToastLocationTop = 2;
        public static int Constant_ToastLocationRightTop = 3;
        public static int Constant_ToastLocationLeft = 4;
        public static int Constant_ToastLocationMiddle = 5;
        public static int Constant_ToastLocationRight = 6;
        public static int Constant_ToastLocationBottomLeft = 7;
        public static int Constant_ToastLocationBottom = 8;
        public static int Constant_ToastLocationRightBottom = 9;

        //动画缓动曲线
        public static int Constant_ViewAnimaCurveNone = 0;
        public static int Constant_ViewAnimaCurveEaseInOut = 1;
        public static int Constant_ViewAnimCurveEaseIn = 2;
        public static int Constant_ViewAnimCurveEaseOut = 3;
        public static int Constant_ViewAnimCurveLinear = 4;

        //窗口状态
        public static int Constant_WindowStateForeGround = 0;
        /// <summary>
        /// These repeat the values of Constant_UexWindowState_ForGround and
        /// Constant_UexWindowState_BackGround, so either pair compares equal.
        /// </summary>
        public static int Constant_WindowStateBackGround = 1;

        // Callback核心参数

        //成功或失败
        public static int Constant_CallbackIntValue_Success = 0;
        /// <summary>
        /// Success is 0 and Failed is 1, the reverse of the True and False pair below, where True
        /// is 1; a reply value of 1 therefore means failure or true depending on which pair the
        /// caller compares against.
        /// </summary>
        public static int Constant_CallbackIntValue_Failed = 1;

        //True or False
        public static int Constant_CallbackIntValue_True = 1;
        public static int Constant_CallbackIntValue_False = 0;

        //Exist or Not Exist
        public static int Constant_CallbackIntValue_Exist = 0;
        /// <summary>
        /// Exist 0 and NotExist 1 follow the Success and Failed polarity, not the True and False
        /// one.
        /// </summary>
        public static int Constant_CallbackIntValue_NotExist = 1;

        //方向常量
        public static int Constant_OrientationPortraitUp = 1;
        /// <summary>
        /// Orientation values are single bits 1, 2, 4 and 8, so several orientations fit in one
        /// mask; for example, PortraitUp plus LandscapeRight gives 1 | 8 = 9.
        /// </summary>
        public static int Constant_OrientationLandscapeLeft = 2;
        public static int Constant_OrientationPortraitDown = 4;
        public static int Constant_OrientationLandscapeRight = 8;

        //重力传感器
        public static int Constant_SensorTypeAccelerometer = 1;
        public static int Constant_SensorTypeOrientation = 2;
        public static int Constant_SensorTypeMagnetic = 3;
        public static int Constant_SensorTypeTemperature = 4;
        public static int Constant_SensorTypePressure = 5;
        public static int Constant_SensorTypeLight = 6;
        public static int Constant_SensorRateFastest = 0;
        public static int Constant_SensorRateGame = 1;
        public static int Constant_SensorRateUI = 2;
        public static int Constant_SensorRateNormal = 3;

        //断点标志
        public static int Constant_Not_Breakpoint = 0;          //不断点
        public static int Constant_Breakpoint = 1;              //断点

        //下载状态标识
        public static int Constant_Downloading = 0;             //下载中
        public static int Constant_FinishDownload = 1;          //下载中止
        public static int Constant_DownloadError = 2;           //下载出错

        //上传状态标识
        public static int Constant_Uploading = 0;               //上传中
        public static int Constant_FinishUpload = 1;            //上传中止
        public static int Constant_UploadError = 2;             //上传出错

        //网络请求方式
        public static int Constant_XmlHttpRequestPostText = 0;
        public static int Constant_XmlHttpRequestPostBinary = 1;

        //网络请求状态标识
        public static int Constant_XmlHttpRequestStatusReceive = 0;
        public static int Constant_XmlHttpRequestStatusFinish = 1;
        /// <summary>
        /// Error is the only negative request status: Receive is 0, Finish is 1 and Error is -1.
        /// </summary>
        public static int Constant_XmlHttpRequestStatusError = -1;

        //启动更新
        public static int JSON_Value_Update = 0;
        public static int JSON_Value_NoUpdate = 1;
        public static int JSON_Value_Error = 2;

        //启动更新设备工具
        public static int JSON_Value_DeviceSupport = 1;
        /// <summary>
        /// Here supported is 1 and unsupported is 0, and the connection status below uses -1 for no
        /// connection, placed ahead of Wifi at 0.
        /// </summary>
        public static int JSON_Value_DeviceUnsupport = 0;
        public static int JSON_Value_DeviceTypeIPhone = 0;
        public static int JSON_Value_DeviceTypeIPad = 1;
        public static int JSON_Value_DeviceTypeIPodTouch = 2;
        public static int JSON_Value_ConnectStatusUnreachability = -1;
        public static int JSON_Value_ConnectStatusWifi = 0;
        public static int JSON_Value_ConnectStatus3G = 1;
        public static int JSON_Value_ConnectStatusGPRS = 2;

        //平台标识
        public static int Platform_IOS = 0;
        public static int Platform_Android = 1;
        public static int Platform_Chrome = 2;
        public static int Platform_Symbian = 3;
        public static int Platform_WindowsPhone = 4;
        public static int Platform_Windows8 = 5;
    }
}
