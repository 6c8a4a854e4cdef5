// Stand-in for the Windows API (Windows.Media.Capture, Windows.Media.MediaProperties, Windows.System.Launcher), not
// the real Windows Runtime: no camera, microphone or player; the host (or a test) sets what they give through the
// public static "host hook" members, and the stand-in records what the code asked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Windows.Foundation;
using Windows.Media.MediaProperties;
using Windows.Storage;

namespace Windows.Media.Capture
{
    public enum CameraCaptureUIMode { PhotoOrVideo, Photo, Video }
    public enum CameraCaptureUIPhotoFormat { Jpeg, Png, JpegXR }
    public enum CameraCaptureUIVideoFormat { Mp4, Wmv }
    public enum StreamingCaptureMode { AudioAndVideo, Audio, Video }

    public sealed class CameraCaptureUIPhotoCaptureSettings
    {
        public CameraCaptureUIPhotoFormat Format { get; set; }
    }

    public sealed class CameraCaptureUIVideoCaptureSettings
    {
        public CameraCaptureUIVideoFormat Format { get; set; }
    }

    public sealed class CameraCaptureUI
    {
        /// <summary>Host hook: the file a photo capture gives (null or "" = the user cancels).</summary>
        public static string HostPhotoPath;
        /// <summary>Host hook: the file a video capture gives (null or "" = the user cancels).</summary>
        public static string HostVideoPath;
        /// <summary>Host hook: the last capture UI shown (its settings as the code set them).</summary>
        public static CameraCaptureUI Last;

        public CameraCaptureUIPhotoCaptureSettings PhotoSettings { get; } = new CameraCaptureUIPhotoCaptureSettings();
        public CameraCaptureUIVideoCaptureSettings VideoSettings { get; } = new CameraCaptureUIVideoCaptureSettings();

        /// <summary>Never throws: a cancel gives null.</summary>
        public IAsyncOperation<StorageFile> CaptureFileAsync(CameraCaptureUIMode mode) => AsyncInfo.Run(() =>
        {
            Last = this;
            var path = mode == CameraCaptureUIMode.Video ? HostVideoPath : HostPhotoPath;
            return string.IsNullOrEmpty(path) ? null : new StorageFile(StoragePath.Normalize(path));
        });
    }

    public sealed class MediaCaptureInitializationSettings
    {
        public StreamingCaptureMode StreamingCaptureMode { get; set; }
    }

    public sealed class MediaCapture
    {
        /// <summary>Host hook: InitializeAsync throws UnauthorizedAccessException (no microphone or camera access).</summary>
        public static bool HostFailInitialize;
        /// <summary>Host hook: the 16-bit mono 44.1 kHz samples each recording holds (none = a header-only WAV).</summary>
        public static byte[] HostSamples = Array.Empty<byte>();
        /// <summary>Host hook: the mode of each successful InitializeAsync, in order.</summary>
        public static readonly List<StreamingCaptureMode> Initialized = new List<StreamingCaptureMode>();

        bool initialized;
        IStorageFile recording;

        public IAsyncAction InitializeAsync(MediaCaptureInitializationSettings mediaCaptureInitializationSettings) => AsyncInfo.Run(() =>
        {
            if (HostFailInitialize) throw new UnauthorizedAccessException("Access to the capture device is denied.");
            lock (Initialized) Initialized.Add(mediaCaptureInitializationSettings.StreamingCaptureMode);
            initialized = true;
        });

        public IAsyncAction StartRecordToStorageFileAsync(MediaEncodingProfile encodingProfile, IStorageFile file) => AsyncInfo.Run(() =>
        {
            if (!initialized) throw new InvalidOperationException("The capture is not initialized.");
            if (recording != null) throw new InvalidOperationException("A recording is running.");
            recording = file;
        });

        /// <summary>Writes the WAV (44-byte header and HostSamples) into the recording's file.</summary>
        public IAsyncAction StopRecordAsync() => AsyncInfo.Run(() =>
        {
            if (recording == null) throw new InvalidOperationException("No recording is running.");
            var data = HostSamples ?? Array.Empty<byte>();
            using (var w = new BinaryWriter(File.Create(recording.Path)))
            {
                w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + data.Length); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(44100); w.Write(44100 * 2); w.Write((short)2); w.Write((short)16);
                w.Write(Encoding.ASCII.GetBytes("data")); w.Write(data.Length); w.Write(data);
            }
            recording = null;
        });
    }
}

namespace Windows.Media.MediaProperties
{
    public enum AudioEncodingQuality { Auto, High, Medium, Low }

    public sealed class MediaEncodingProfile
    {
        MediaEncodingProfile() { }
        public static MediaEncodingProfile CreateWav(AudioEncodingQuality quality) => new MediaEncodingProfile();
    }
}

namespace Windows.System
{
    public static class Launcher
    {
        /// <summary>Host hook: the path of each launched file, in order.</summary>
        public static readonly List<string> Launched = new List<string>();

        public static IAsyncOperation<bool> LaunchFileAsync(IStorageFile file) => AsyncInfo.Run(() =>
        {
            lock (Launched) Launched.Add(file.Path);
            return true;
        });
    }
}
