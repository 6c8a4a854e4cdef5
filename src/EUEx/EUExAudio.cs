/*
 * Exposes audio actions to H5 pages: each public method takes one string, splits it with
 * GetParameters into "&&"-separated values, and acts on hidden MediaElement controls placed in the
 * root page's LayoutRoot grid. A single player in media is created by open, driven by play, pause,
 * volumeUp and volumeDown, and torn down by stop. A second set of players is kept by id in dic
 * between openSoundPool and closeSoundPool. Background recording to a WAV file runs through
 * capture and file from startBackgroundRecord to stopBackgroundRecord. Most methods catch every
 * exception and return without a callback; only the two recording methods report errors, through
 * ErrorCB.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml;
using TelmeTia.Platform;
using Windows.Storage;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.System;

namespace TelmeTia.EUEx
{
    public class EUExAudio : EUExBase
    {
        private const string PlayFinishedCB = "uexAudio.onPlayFinished";
        private const string RecordCB = "uexAudio.cbRecord";
        /// <summary>
        /// Callback name that receives the saved recording's file path from stopBackgroundRecord.
        /// </summary>
        private const string BackgroundRecordCB = "uexAudio.cbBackgroundRecord";
        /// <summary>
        /// Callback name for recording errors; both recording methods send it with the
        /// ERRCODE_1010808 code and its description.
        /// </summary>
        private const string ErrorCB = "uexWidgetOne.cbError";

		/// <summary>
		/// 播放音频文件
		/// </summary>
        private MediaElement media;
		/// <summary>
		/// 音频池
		/// </summary>
        private Dictionary<string, SoundInfo> dic;
		/// <summary>
		/// 开始录音
		/// </summary>
        private MediaCapture capture;

        /// <summary>
        /// WAV file of the current background recording; set by startBackgroundRecord, and its Path
        /// is reported by stopBackgroundRecord.
        /// </summary>
        private StorageFile file;

        /// <summary>
        /// 打开音频文件
        /// </summary>
        /// <param name="inParameters"></param>
        public async void open(string inParameters)
        {
            try
            {
                string[] array = GetParameters(inParameters);
                string absolutePath;
                // GetParameters never returns an empty array, so this check always passes; an
                // empty call gives absolutePath "".
                if (array.Length >= 1)
                {
                    absolutePath = array[0];
                }
                else
                {
                    return;
                }
                // When a player already exists, the call leaves it and its source unchanged; stop
                // must run first for open to load a different file.
                if (media != null)
                {

                }
                else
                {
                    Grid mainGrid = WidgetOne.rootPage.FindName("LayoutRoot") as Grid;
                    media = new MediaElement();
                    
                    media.Visibility = Visibility.Collapsed;
                    media.AutoPlay = false;
                    if (absolutePath.StartsWith("http://"))
                    {
                        media.Source = new Uri(absolutePath, UriKind.Absolute);
                    }
                    else
                    {
                        string actualPath = FileSystem.GetActualPath(this.control , absolutePath);
                        // If the local file is missing, Source stays unset but the element is
                        // still added to the grid and kept in media.
                        if (await FileSystem.isFileExistByPath(actualPath))
                        {
                            
                            Uri uri = new Uri(actualPath, UriKind.RelativeOrAbsolute);
                            media.Source = uri;
                        }
                    }
                    // The element joins LayoutRoot collapsed, so it takes no space on the page.
                    mainGrid.Children.Add(media);
                }
                return;
            }
            catch (Exception)
            {
                return;
            }
        }

		/// <summary>
		/// 播放
		/// </summary>
		/// <param name="inParameters"></param>
        public void play(string inParameters)
        {
            string loopMode;
            string[] array = GetParameters(inParameters);
            if (array.Length >= 1)
            {
                loopMode = array[0];
            }
            else
            {
                return;
            }
            try
            {
                if (media != null)
                {
                    // Only the exact text "0" turns looping off; any other value, including ""
                    // from an empty call, makes the track repeat. Example: "0" plays once, "1"
                    // loops.
                    if (loopMode.Equals("0"))
                    {
                        media.IsLooping = false;
                    }
                    else
                    {
                        media.IsLooping = true;
                    }
                    media.Play();
                }
            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// 暂停
		/// </summary>
		/// <param name="inParameters"></param>
        public void pause(string inParameters)
        {
            try
            {
                if (media != null)
                {
                    media.Pause();
                }
            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// 停止
		/// </summary>
		/// <param name="inParameters"></param>
        public void stop(string inParameters)
        {
            try
            {
                if (media != null)
                {
                    media.Stop();
                    // Removing the element and clearing media is what lets the next open build a
                    // new player; pause keeps both.
                    Grid mainGrid = WidgetOne.rootPage.FindName("LayoutRoot") as Grid;
                    mainGrid.Children.Remove(media);
                    media = null;
                }
            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// 音量+
		/// </summary>
		/// <param name="inParameters"></param>
        public void volumeUp(string inParameters)
        {
            try
            {
                if (media != null)
                {
                    // Each call moves the volume by 0.1, e.g. 0.5 becomes 0.6.
                    media.Volume += 0.1;
                }
            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// 音量-
		/// </summary>
		/// <param name="inParameters"></param>
        public void volumeDown(string inParameters)
        {
            try
            {
                if (media != null)
                {
                    // Mirror of volumeUp: each call lowers the volume by 0.1, e.g. 0.5 becomes
                    // 0.4.
                    media.Volume -= 0.1;
                }
            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// 播放音频
		/// </summary>
		/// <param name="inParameters"></param>
        public async void openPlayer(string inParameters)
        {
            try
            {
                string path;
                string indexText;
                string[] array = GetParameters(inParameters);
                if (array.Length >= 1)
                {
                    path = array[0];
                    // The index defaults to "0" when only a path list is given.
                    if (array.Length >= 2)
                    {
                        indexText = array[1];
                    }
                    else
                    {
                        indexText = "0";
                    }
                }
                else
                {
                    return;
                }
                try
                {
                    // The first value may hold several comma-separated paths and the index picks
                    // one. Example: "a.mp3,b.mp3" with "1" opens b.mp3, with "5" falls back to
                    // a.mp3.
                    string[] splits = path.Split(',');
                    // A non-numeric index makes Convert.ToInt32 throw, and a negative one fails at
                    // splits[pathIndex]; both end in the inner catch with nothing opened.
                    int pathIndex = System.Convert.ToInt32(indexText);
                    if (pathIndex >= splits.Length)
                    {
                        pathIndex = 0;
                    }

                    if (splits[pathIndex].StartsWith("http://"))
                    {
                        
                    }
                    else
                    {
                        string actualPath = FileSystem.GetActualPath(this.control , splits[pathIndex]);
                        if (await FileSystem.isFileExistByPath(actualPath))
                        {
                            // Local files are handed through Launcher to the system's default app
                            // for their type, not to the in-page MediaElement.
                            StorageFile sFile = await Windows.Storage.StorageFile.GetFileFromPathAsync(actualPath);
                            await Windows.System.Launcher.LaunchFileAsync(sFile);
                        }
                    }
                    return;
                }
                catch (Exception)
                {
                    return;
                }
            }
            catch (Exception)
            {
                return;
            }
        }

		/// <summary>
		/// 录制音频，仅读取参数
		/// </summary>
		/// <param name="inParameters"></param>
        public void record(string inParameters)
        {
            string param;
            string[] array = GetParameters(inParameters);
            if (array.Length >= 1)
            {
                param = array[0];
            }
            else
            {
                return;
            }
        }

		
        /// <summary>
        /// 本地后台录音
        /// </summary>
		/// <param name="inParameters">录音文件保存地址</param>
        public async void startBackgroundRecord(string inParameters)
        {
			string[] array = GetParameters(inParameters);
			if (array.Length >= 1){}
			else
			{
				return;
			}
            try
            {
                // While a recording is running, a further call does nothing.
                if (this.capture == null)
                {
                    // The name carries a new GUID, and GenerateUniqueName still renames the file
                    // on any clash in the Videos library.
                    String aFileName = "Audio-" + Guid.NewGuid().ToString() + ".wav";
                    this.file = await KnownFolders.VideosLibrary.CreateFileAsync(aFileName, CreationCollisionOption.GenerateUniqueName);

                    capture = new MediaCapture();
                    MediaCaptureInitializationSettings mSettings = new MediaCaptureInitializationSettings();
                    // Audio mode makes InitializeAsync set up only audio capture, which the WAV
                    // profile below then encodes.
                    mSettings.StreamingCaptureMode = StreamingCaptureMode.Audio;
                    await capture.InitializeAsync(mSettings);
                    MediaEncodingProfile mediaEncodingProfile = MediaEncodingProfile.CreateWav(AudioEncodingQuality.Auto);
                    // Recording continues after this returns; capture and file stay set until
                    // stopBackgroundRecord.
                    await capture.StartRecordToStorageFileAsync(mediaEncodingProfile, this.file);
                    return;
                }
            }
            catch (Exception e)
            {
                // The file made for this recording is empty; it is removed and the page is told.
                if (capture != null)
                {
                    await this.file.DeleteAsync();
                }
                // Clearing capture lets a later start begin again from scratch.
                capture = null;
                DispatchEUExCallback(new ScriptCallback(ErrorCB, new object[] { 0, EUExErrCode.ERRCODE_1010808, EUExErrCode.ERRCODE_DESCRIPT_1010808 }, false));
            }
        }
        
        /// <summary>
        /// 停止本地后台录音
        /// </summary>
        public async void stopBackgroundRecord(string inParameters)
        {
            try
            {
                if (capture != null)
                {
                    // The path is sent only after StopRecordAsync completes.
                    await capture.StopRecordAsync();
                    capture = null;
                    // Callback arguments are an empty first value, the text data type and the
                    // recording's full path.
                    object[] objs = { "",  EUExConstants.Constant_CallbackDataType_Text , file.Path};
                    ScriptCallback call = new ScriptCallback(BackgroundRecordCB, objs, false);
                    DispatchEUExCallback(call);
                }
            }
            catch (Exception e)
            {
                // capture is cleared even on failure so that a new start is possible.
                capture = null;
                DispatchEUExCallback(new ScriptCallback(ErrorCB, new object[] { 0, EUExErrCode.ERRCODE_1010808, EUExErrCode.ERRCODE_DESCRIPT_1010808 }, false));
            }
        }

        /// <summary>
        /// 初始化音频池
        /// </summary>
		/// <param name="inParameters"></param>
        public void openSoundPool(string inParameters)
        {
            try
            {
                // Calling it again keeps the existing pool and its sounds.
                if (dic == null)
                {
                    dic = new Dictionary<string, SoundInfo>();
                }
            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// 加载音频池中的音频文件
		/// </summary>
		/// <param name="inParameters"></param>
        public async void addSound(string inParameters)
        {
            try
            {
                string id, path;
                string[] array = GetParameters(inParameters);
                // Needs both an id and a path; with a single value the call returns.
                if (array.Length >= 2)
                {
                    id = array[0];
                    path = array[1];
                }
                else
                {
                    return;
                }

                // dic must exist, so openSoundPool has to run first; otherwise this throws and the
                // outer catch returns silently. A repeated id keeps the first sound.
                if (dic.ContainsKey(id))
                {
                    return;
                }
                else
                {
                    Grid mainGrid = WidgetOne.rootPage.FindName("LayoutRoot") as Grid;
                    MediaElement medi = new MediaElement();
                    mainGrid.Children.Add(medi);
                    medi.Visibility = Visibility.Collapsed;
                    medi.AutoPlay = false;
                   
                    if (path.StartsWith("http://"))
                    {
                        medi.Source = new Uri(path, UriKind.Absolute);
                    }
                    else
                    {
                        string actualPath = FileSystem.GetActualPath(this.control , path);
                        if (await FileSystem.isFileExistByPath(actualPath))
                        {
                            Uri uri = new Uri(actualPath, UriKind.RelativeOrAbsolute);
                            medi.Source = uri;
                        }
                    }
                    
                    SoundInfo info = new SoundInfo();
                    info.Media = medi;
                    dic.Add(id, info);
                }
                return;
            }
            catch (Exception)
            {
                return;
            }
        }

		/// <summary>
		/// 播放音频池中的音频文件
		/// </summary>
		/// <param name="inParameters"></param>
        public void playFromSoundPool(string inParameters)
        {
            string id;
            string[] array = GetParameters(inParameters);
            if (array.Length >= 1)
            {
                id = array[0];
            }
            else
            {
                return;
            }
            try
            {
                // Unknown ids are ignored; a null pool throws and the exception is caught.
                if (dic.ContainsKey(id))
                {
                    SoundInfo info = dic[id];
                    info.Media.Play();
                }
            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// 暂停音频池中的音频文件
		/// </summary>
		/// <param name="inParameters"></param>
        public void stopFromSoundPool(string inParameters)
        {
            string id;
            string[] array = GetParameters(inParameters);
            if (array.Length >= 1)
            {
                id = array[0];
            }
            else
            {
                return;
            }
            try
            {
                if (dic.ContainsKey(id))
                {
                    SoundInfo info = dic[id];
                    // Stop rather than Pause, so the next playFromSoundPool starts the sound from
                    // its beginning.
                    info.Media.Stop();
                }
            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// 释放音频池
		/// </summary>
		/// <param name="inParameters"></param>
        public void closeSoundPool(string inParameters)
        {
            try
            {
                Grid mainGrid = WidgetOne.rootPage.FindName("LayoutRoot") as Grid;
                // Each pooled element is taken off the grid before the pool is emptied; dic then
                // becomes null, so openSoundPool is required again before addSound.
                foreach (KeyValuePair<string, SoundInfo> kvp in dic)
                {
                    mainGrid.Children.Remove(kvp.Value.Media);
                }
                dic.Clear();
                dic = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Holder for one pooled sound's MediaElement, stored in dic under the page's id.
        /// </summary>
        private class SoundInfo
        {
            public MediaElement Media
            {
                get;
                set;
            }
        }
    }
}
