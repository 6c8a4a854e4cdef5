using System.Globalization;
using TelmeTia.Utilities.Dialog;
using Windows.ApplicationModel.DataTransfer;
using Windows.Devices.Input;
using Windows.Devices.Sensors;
using Windows.Devices.Sms;
using Windows.Media.Capture;
using Windows.Security.ExchangeActiveSyncProvisioning;
using Windows.Storage.Pickers;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Shapes;

using static TelmeTia.Tests.Engine;

namespace TelmeTia.Tests;

/// <summary>Devices and media (jobs D1-D14): the host sets what the device gives, the page gets what the engine makes of it.</summary>
public class DeviceTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterwards. The hooks are static,
    /// so without this reset a sensor, a queued pick or the failing-initialize flag set by one test
    /// would reach the next one.
    /// </summary>
    public void Dispose()
    {
        Accelerometer.Host = null; OrientationSensor.Host = null; Inclinometer.Host = null; LightSensor.Host = null;
        CameraCaptureUI.HostPhotoPath = CameraCaptureUI.HostVideoPath = null;
        MediaCapture.HostFailInitialize = false;
        lock (FileOpenPicker.Queue) FileOpenPicker.Queue.Clear();
        lock (Launcher.Launched) Launcher.Launched.Clear();
        SmsDevice.Host = null;
        Clipboard.Text = null;
        EasClientDeviceInformation.HostOperatingSystem = "WINDOWS"; EasClientDeviceInformation.HostSystemManufacturer = "Stand-in";
        KeyboardCapabilities.HostKeyboardPresent = 1; TouchCapabilities.HostTouchPresent = 0;
        Windows.Devices.Geolocation.Geolocator.HostDenied = false;
    }

    /// <summary>
    /// Quotes a path and escapes each "/" as "\/", giving the form the expected answers hold paths
    /// in; for example, tmp/CCapture.jpg becomes "tmp\/CCapture.jpg", quotes included.
    /// </summary>
    static string Q(string path) => "\"" + path.Replace("/", "\\/") + "\"";

    /// <summary>Puts a file into the local folder before the start.</summary>
    static Action<Engine> Files(params string[] names) => e =>
    {
        foreach (var name in names)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(e.Ls, name)));
            // Each file's content is its own name, so a copy can later be traced to its source, as
            // the save test does with "img/1.jpg".
            File.WriteAllText(Path.Combine(e.Ls, name), name);
        }
    };

    static List<string> Since(WebView view, int count) => Engine.Evals(view).Skip(count).ToList();
    /// <summary>
    /// Copies the launch list under the lock the tests also take when they clear it in Dispose.
    /// </summary>
    static string[] Launched() { lock (Launcher.Launched) return Launcher.Launched.ToArray(); }

    [Fact]
    public void AudioOpensPlaysPausesTurnsAndStopsALocalFileWithoutAnswering()
    {
        using var engine = new Engine(Files("music/a.mp3"));
        var root = engine.Root;
        int before = Engine.Evals(root).Count;
        // Playing before any open must create no media element and, as the final check shows, no
        // answer either.
        engine.Send(root, "uex://uexAudio.play/?1");
        Assert.Empty(engine.All<MediaElement>());

        engine.Send(root, "uex://uexAudio.open/?file://music/a.mp3");
        // Opening the same file twice still leaves a single element, otherwise Single would throw.
        engine.Send(root, "uex://uexAudio.open/?file://music/a.mp3");
        var media = engine.All<MediaElement>().Single();
        Assert.Equal((Path.Combine(engine.Ls, "music/a.mp3"), "LayoutRoot", Visibility.Collapsed, false),
            (media.Source.OriginalString, ((FrameworkElement)media.Parent).Name, media.Visibility, media.AutoPlay));
        engine.Send(root, "uex://uexAudio.play/?1");
        engine.Send(root, "uex://uexAudio.volumeUp/");
        // An argument of 1 to play is expected to turn on looping. Since volumeUp gives 0.6 and
        // the following volumeDown gives 0.5, the volume starts at 0.5 and moves in steps of 0.1;
        // rounding keeps any floating-point remainder out of the comparison.
        Assert.Equal((true, MediaElementState.Playing, 0.6), (media.IsLooping, media.CurrentState, Math.Round(media.Volume, 6)));
        engine.Send(root, "uex://uexAudio.pause/");
        engine.Send(root, "uex://uexAudio.volumeDown/");
        Assert.Equal((MediaElementState.Paused, 0.5), (media.CurrentState, Math.Round(media.Volume, 6)));
        engine.Send(root, "uex://uexAudio.stop/");
        // Stop both stops the element and removes it from the tree, so its Parent becomes null.
        Assert.Equal((MediaElementState.Stopped, null), (media.CurrentState, media.Parent));
        Assert.Empty(engine.All<MediaElement>());
        Assert.Empty(Since(root, before));
    }

    [Fact]
    public void OpenPlayerHandsTheChosenFileToTheSystemPlayer()
    {
        using var engine = new Engine(Files("music/a.mp3", "music/b.mp3"));
        engine.Send(engine.Root, "uex://uexAudio.openPlayer/?file://music/a.mp3,file://music/b.mp3&&1");
        engine.Send(engine.Root, "uex://uexAudio.openPlayer/?file://music/a.mp3,file://music/b.mp3&&x");
        engine.Send(engine.Root, "uex://uexAudio.openPlayer/?file://music/a.mp3,file://music/b.mp3&&5");
        // Index 1 launches b.mp3. Of the non-numeric "x" and the out-of-range "5", one launches
        // the first file, a.mp3, and the other launches nothing; the assertion does not pin which
        // does which.
        Assert.Equal(new[] { Path.Combine(engine.Ls, "music/b.mp3"), Path.Combine(engine.Ls, "music/a.mp3") }, Launched());
    }

    [Fact]
    public void BackgroundRecordingTwiceGivesTwoFilesAndTwoAnswers()
    {
        using var engine = new Engine();
        var root = engine.Root;
        int before = Engine.Evals(root).Count;
        engine.Send(root, "uex://uexAudio.stopBackgroundRecord/");
        // Stopping when no recording runs gives no answer.
        Assert.Empty(Since(root, before));
        for (int i = 0; i < 2; i++)
        {
            engine.Send(root, "uex://uexAudio.startBackgroundRecord/?x");
            engine.Send(root, "uex://uexAudio.stopBackgroundRecord/");
        }
        var files = Directory.GetFiles(Path.Combine(engine.Ls, "Libraries/Videos"), "Audio-*.wav");
        Assert.Equal(2, files.Length);
        // 44 bytes is the length of a canonical PCM WAV header with no sample data.
        Assert.All(files, f => Assert.Equal(44, new FileInfo(f).Length));
        // Both sides are sorted because the order of GetFiles need not match the order of the
        // answers.
        Assert.Equal(files.Select(f => Cb("uexAudio.cbBackgroundRecord", "\"\",0," + Q(f))).OrderBy(s => s), Since(root, before).OrderBy(s => s));
    }

    [Fact]
    public void ARecordingThatFailsToStartLeavesTheNextOneFree()
    {
        using var engine = new Engine();
        var root = engine.Root;
        int before = Engine.Evals(root).Count;
        MediaCapture.HostFailInitialize = true;
        engine.Send(root, "uex://uexAudio.startBackgroundRecord/?x");
        MediaCapture.HostFailInitialize = false;
        engine.Send(root, "uex://uexAudio.startBackgroundRecord/?x");
        engine.Send(root, "uex://uexAudio.stopBackgroundRecord/");
        var recorded = Directory.GetFiles(Path.Combine(engine.Ls, "Libraries/Videos")).Single();
        // The failed start answers cbError with code 1010808, and the next start still records, so
        // the failure leaves no recording marked as running.
        Assert.Equal(new[] { Cb("uexWidgetOne.cbError", "0,\"1010808\",\"uexAudio.record设备不支持错误\""),
            Cb("uexAudio.cbBackgroundRecord", "\"\",0," + Q(recorded)) }, Since(root, before));
    }

    [Fact]
    public void SoundPoolAddsPlaysStopsAndClosesItsSounds()
    {
        using var engine = new Engine(Files("s/a.wav", "s/b.wav"));
        var root = engine.Root;
        engine.Send(root, "uex://uexAudio.addSound/?1&&file://s/a.wav");
        // Adding a sound before the pool is open creates nothing.
        Assert.Empty(engine.All<MediaElement>());
        engine.Send(root, "uex://uexAudio.openSoundPool/");
        engine.Send(root, "uex://uexAudio.addSound/?1&&file://s/a.wav");
        engine.Send(root, "uex://uexAudio.addSound/?1&&file://s/b.wav");
        // A second add under id 1 keeps the first file: there is one element, and it holds a.wav.
        var sound = engine.All<MediaElement>().Single();
        Assert.Equal(Path.Combine(engine.Ls, "s/a.wav"), sound.Source.OriginalString);
        engine.Send(root, "uex://uexAudio.playFromSoundPool/?1");
        Assert.Equal(MediaElementState.Playing, sound.CurrentState);
        engine.Send(root, "uex://uexAudio.stopFromSoundPool/?1");
        Assert.Equal(MediaElementState.Stopped, sound.CurrentState);
        engine.Send(root, "uex://uexAudio.closeSoundPool/");
        Assert.Empty(engine.All<MediaElement>());
    }

    [Fact]
    public void CameraAnswersTheCapturedPhotoOrItsErrorOnCancel()
    {
        using var engine = new Engine(Files("tmp/CCapture.jpg"));
        var root = engine.Root;
        int before = Engine.Evals(root).Count;
        CameraCaptureUI.HostPhotoPath = Path.Combine(engine.Ls, "tmp/CCapture.jpg");
        engine.Send(root, "uex://uexCamera.open/");
        CameraCaptureUI.HostPhotoPath = null;
        engine.Send(root, "uex://uexCamera.open/");
        // With a photo path set, the open answers 0,0 and the quoted path; with none (the capture
        // is cancelled), it answers cbError with code 1030108.
        Assert.Equal(new[] { Cb("uexCamera.cbOpen", "0,0," + Q(Path.Combine(engine.Ls, "tmp/CCapture.jpg"))),
            Cb("uexWidgetOne.cbError", "0,\"1030108\",\"uexCamera.open设备不支持\"") }, Since(root, before));
        Assert.Equal(CameraCaptureUIPhotoFormat.Jpeg, CameraCaptureUI.Last.PhotoSettings.Format);
    }

    [Fact]
    public void VideoOpensLocalFilesInTheSystemPlayerAndRecordAnswersTheCapturedFile()
    {
        using var engine = new Engine(Files("movie/m.mp4", "tmp/CCapture.mp4"));
        var root = engine.Root;
        int before = Engine.Evals(root).Count;
        engine.Send(root, "uex://uexVideo.open/?file://movie/m.mp4");
        engine.Send(root, "uex://uexVideo.open/?file://movie/none.mp4");
        // A file that doesn't exist is never launched.
        Assert.Equal(new[] { Path.Combine(engine.Ls, "movie/m.mp4") }, Launched());
        engine.Send(root, "uex://uexVideo.record/");
        CameraCaptureUI.HostVideoPath = Path.Combine(engine.Ls, "tmp/CCapture.mp4");
        engine.Send(root, "uex://uexVideo.record/");
        // The record sent while no video path is set answers nothing, so only the second record
        // answers.
        Assert.Equal(new[] { Cb("uexVideo.cbRecord", "\"\",0," + Q(CameraCaptureUI.HostVideoPath)) }, Since(root, before));
    }

    /// <summary>
    /// Gets the file behind an image source; the casts throw unless the source is a BitmapImage
    /// whose stream is a FileStream.
    /// </summary>
    static string FileOf(ImageSource source) => ((FileStream)((BitmapImage)source).Stream.AsStream()).Name;

    [Fact]
    public void ImageBrowserShowsTheGridOrOneImageOverTheFrameUntilBack()
    {
        using var engine = new Engine(Files("img/1.jpg", "img/2.jpg"));
        var root = engine.Root;
        int before = Engine.Evals(root).Count;
        engine.Send(root, "uex://uexImageBrowser.open/?file://img/1.jpg,,file://img/none.jpg,file://img/2.jpg&&0&&0");
        var viewer = engine.All<ImageBrowser>().Single();
        Assert.Equal("root", ((FrameworkElement)viewer.Parent).Name);
        // The four entries give three items: the two existing files plus one item with no source,
        // so one of the empty and the missing entries is dropped and the other is kept.
        Assert.Equal(new[] { Path.Combine(engine.Ls, "img/1.jpg"), null, Path.Combine(engine.Ls, "img/2.jpg") },
            viewer.ImageList.Select(i => i.Source == null ? null : FileOf(i.Source)));
        Assert.Same(viewer.ImageList, engine.Find<GridView>("gridview").ItemsSource);
        var rect = engine.All<Rectangle>().Single();
        Assert.StartsWith("rect_", rect.Name);
        // The rectangle is filled with a brush drawn from the root web view while the view itself
        // is collapsed.
        Assert.Equal((root, Visibility.Collapsed), (((WebViewBrush)rect.Fill).SourceView, root.Visibility));

        engine.Click(engine.Find<Button>("backButton"));
        Assert.Empty(engine.All<ImageBrowser>());
        Assert.Empty(engine.All<Rectangle>());
        // Back removes both the browser and the rectangle, and shows the web view again.
        Assert.Equal(Visibility.Visible, root.Visibility);

        engine.Send(root, "uex://uexImageBrowser.open/?file://img/1.jpg,file://img/2.jpg&&1&&1");
        // With the arguments 1 and 1, the browser shows a single image, the one at index 1
        // (2.jpg), rather than the grid.
        Assert.Equal(Path.Combine(engine.Ls, "img/2.jpg"), FileOf(engine.Find<Image>("image").Source));
        Assert.Empty(Since(root, before));
        engine.Send(root, "uex://uexImageBrowser.open/?file://img/1.jpg&&x&&1");
        // A non-numeric second argument answers onError with code 1100201; none of the opens
        // before it answered.
        Assert.Equal(new[] { Cb("uexWidgetOne.onError", "\"\",\"1100201\",\"uexImageBrowser.Open参数错误\"") }, Since(root, before));
    }

    [Fact]
    public void PickAnswersThePickedImageAndNothingOnCancel()
    {
        using var engine = new Engine(Files("Libraries/Pictures/p.jpg"));
        var root = engine.Root;
        int before = Engine.Evals(root).Count;
        lock (FileOpenPicker.Queue) FileOpenPicker.Queue.Enqueue(Path.Combine(engine.Ls, "Libraries/Pictures/p.jpg"));
        engine.Send(root, "uex://uexImageBrowser.pick/");
        engine.Send(root, "uex://uexImageBrowser.pick/");
        Assert.Equal(new[] { Cb("uexImageBrowser.cbPick", "\"\",0," + Q(Path.Combine(engine.Ls, "Libraries/Pictures/p.jpg"))) }, Since(root, before));
        Assert.Equal(new[] { ".jpg", ".jpeg", ".png", ".bmp" }, FileOpenPicker.Last.FileTypeFilter);
    }

    [Fact]
    public void SaveCopiesALocalImageAndDownloadsAnHttpOne()
    {
        using var server = new NetworkTests.Server();
        using var engine = new Engine(Files("img/1.jpg"));
        var root = engine.Root;
        int before = Engine.Evals(root).Count;
        engine.Send(root, "uex://uexImageBrowser.save/?file://img/1.jpg");
        engine.Send(root, "uex://uexImageBrowser.save/?file://img/none.jpg");
        var ok = Cb("uexImageBrowser.cbSave", "\"\",2,0");
        Assert.Equal(new[] { ok, Cb("uexImageBrowser.cbSave", "\"\",2,1") }, Since(root, before));
        // A local image is copied to Libraries/Documents, and its content matches the source's
        // name written by Files. A missing file answers 2,1 instead of 2,0.
        Assert.Equal("img/1.jpg", File.ReadAllText(Path.Combine(engine.Ls, "Libraries/Documents/1.jpg")));

        engine.Send(root, "uex://uexImageBrowser.save/?" + server.Url + "a.jpg");
        // The HTTP save answers on another thread, so the test waits for a third answer, which
        // must be the same success answer.
        Assert.True(engine.WaitFor(() => Engine.Evals(root).Count == before + 3));
        Assert.Equal(ok, Engine.Evals(root).Last());
        // Downloaded images go to Libraries/Pictures, unlike local copies.
        Assert.Equal(server.Jpeg, File.ReadAllBytes(Path.Combine(engine.Ls, "Libraries/Pictures/a.jpg")));
    }

    [Fact]
    public void SmsSendsToEachRecipientThenAnswersAndOpenAnswersItsError()
    {
        using var engine = new Engine();
        var root = engine.Root;
        int before = Engine.Evals(root).Count;
        engine.Send(root, "uex://uexSMS.send/?10086,10010&&hello");
        var device = SmsDevice.Host = new SmsDevice();
        engine.Send(root, "uex://uexSMS.send/?10086");
        engine.Send(root, "uex://uexSMS.send/?10086,10010&&hello");
        device.FailingRecipients.Add("10010");
        engine.Send(root, "uex://uexSMS.send/?10010,10000&&again");
        engine.Send(root, "uex://uexSMS.open/");
        device.DeviceStatus = SmsDeviceStatus.Off;
        engine.Send(root, "uex://uexSMS.send/?10086&&off");
        // Only the two "hello" sends reach the outbox: the send without a message sends nothing,
        // and the "again" send, whose first recipient fails, reaches no one, not even 10000.
        Assert.Equal(new[] { ("10086", "hello"), ("10010", "hello") }, device.Outbox);
        var unsupported = Cb("uexWidgetOne.onError", "\"SMS\",\"1180108\",\"uexSMS.open设备不支持\"");
        // Six commands give five answers. With no device, with the device off, and on open, the
        // answer is the unsupported error (1180108). The failing recipient gets error 1180201,
        // naming it. Of the send without a message and the two-recipient send, one answers cbSend
        // 2,1 and the other answers nothing.
        Assert.Equal(new[] { unsupported, Cb("uexSMS.cbSend", "\"\",2,1"),
            Cb("uexWidgetOne.onError", "\"10010\",\"1180201\",\"uexSMS.send参数错误\""), unsupported, unsupported }, Since(root, before));
    }

    [Fact]
    public void SensorReadingsReachThePageAtTheAskedRate()
    {
        using var engine = new Engine();
        var root = engine.Root;
        var (acc, ori, inc, light) = (Accelerometer.Host = new Accelerometer(), OrientationSensor.Host = new OrientationSensor(),
            Inclinometer.Host = new Inclinometer(), LightSensor.Host = new LightSensor());
        int before = Engine.Evals(root).Count;
        engine.Send(root, "uex://uexSensor.open/?1&&3");
        engine.Send(root, "uex://uexSensor.open/?1&&3");
        engine.Send(root, "uex://uexSensor.open/?2&&0");
        engine.Send(root, "uex://uexSensor.open/?3&&1");
        engine.Send(root, "uex://uexSensor.open/?6&&2");
        // The rate maps to a report interval in milliseconds: 0 gives 1, 1 gives 17, 2 gives 33
        // and 3 gives 100. Opening the accelerometer twice keeps 100.
        Assert.Equal(new uint[] { 100, 1, 17, 33 }, new[] { acc.ReportInterval, ori.ReportInterval, inc.ReportInterval, light.ReportInterval });
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        // While the readings are raised, this thread's culture uses a comma as its decimal
        // separator; the expected answers still use points, so the readings must not be formatted
        // with the current culture.
        CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator = ",";
        acc.RaiseReadingChanged(0.1, -0.2, 9.8);
        ori.RaiseReadingChanged(0.5f, 0.25f, -0.125f, 1);
        inc.RaiseReadingChanged(10, -20.5f, 30);
        light.RaiseReadingChanged(312.6f);
        CultureInfo.CurrentCulture = culture;
        Assert.True(engine.WaitFor(() => Engine.Evals(root).Count >= before + 4));
        // After the four expected answers arrive, the short wait and the pump let any extra late
        // answer show up, so the equality also catches duplicates.
        Thread.Sleep(100);
        engine.Pump();
        Assert.Equal(new[] { Cb("uexSensor.onAccelerometerChange", "0.1,-0.2,9.8"), Cb("uexSensor.onOrientationChange", "0.5,0.25,-0.125"),
            Cb("uexSensor.onMagneticChange", "10,-20.5,30"), Cb("uexSensor.onLightChange", "313") }, Since(root, before));
        foreach (var type in new[] { "1", "2", "3", "6" })
            engine.Send(root, "uex://uexSensor.close/?" + type);
        acc.RaiseReadingChanged(0.1, -0.2, 9.8);
        ori.RaiseReadingChanged(0.5f, 0.25f, -0.125f, 1);
        inc.RaiseReadingChanged(10, -20.5f, 30);
        light.RaiseReadingChanged(312.6f);
        Thread.Sleep(100);
        engine.Pump();
        // Once the four types are closed, new readings produce no evaluations at all.
        Assert.Equal(before + 4, Engine.Evals(root).Count);
    }

    [Fact]
    public void SensorErrorsNameTheBadTypeOrRateAndMissingDevices()
    {
        using var engine = new Engine();
        var root = engine.Root;
        int before = Engine.Evals(root).Count;
        foreach (var command in new[] { "open/?9&&0", "open/?1&&7", "open/?1&&0", "open/?4&&0", "open/?1", "close/?x", "close/?8", "close/?1" })
            engine.Send(root, "uex://uexSensor." + command);
        string Bad(string v) => Cb("uexWidgetOne.cbError", v + ",\"1170101\",\"uexSensor.open参数错误\"");
        string None(string v) => Cb("uexWidgetOne.cbError", v + ",\"1170108\",\"uexSensor.open设备不支持\"");
        // Eight commands give six answers. Close of type 8 is reported with the uexSensor.open
        // message. Types 1 and 4 are valid but have no host device here, so they answer 1170108,
        // while bad types and rates answer 1170101.
        Assert.Equal(new[] { Bad("9"), Bad("7"), None("1"), None("4"), Bad("-1"), Bad("8") }, Since(root, before));
    }

    [Fact]
    public void DeviceInfoAnswersEachSelectorFromTheHostsValues()
    {
        using var engine = new Engine();
        var root = engine.Root;
        (EasClientDeviceInformation.HostOperatingSystem, EasClientDeviceInformation.HostSystemManufacturer) = ("WINDOWS", "Maker");
        (KeyboardCapabilities.HostKeyboardPresent, TouchCapabilities.HostTouchPresent) = (0, 1);
        int before = Engine.Evals(root).Count;
        var expected = new[] { ("1", "os", "WINDOWS"), ("2", "manufacturer", "Maker"), ("3", "keyboard", "0"), ("4", "camera", "1"),
            ("6", "camera", "1"), ("7", "gps", "0"), ("8", "gprs", "0"), ("9", "touch", "1") };
        foreach (var (selector, _, _) in expected)
            engine.Send(root, "uex://uexDevice.getInfo/?" + selector);
        foreach (var selector in new[] { "0", "10", "99", "1&&2" })
            engine.Send(root, "uex://uexDevice.getInfo/?" + selector);
        // Each answer carries a quoted string holding one JSON pair; keyboard 0 and touch 1 follow
        // the host values set above. Selectors 0, 10 and 99 answer a bare 1, and one of the four
        // bad selectors answers nothing.
        Assert.Equal(expected.Select(e => Cb("uexDevice.cbGetInfo", "\"\",1,\"{\\\"" + e.Item2 + "\\\":\\\"" + e.Item3 + "\\\"}\""))
            .Concat(Enumerable.Repeat(Cb("uexDevice.cbGetInfo", "1"), 3)), Since(root, before));
    }

    [Fact]
    public void ClipboardGivesBackTheCopiedText()
    {
        using var engine = new Engine();
        var root = engine.Root;
        int before = Engine.Evals(root).Count;
        engine.Send(root, "uex://uexClipboard.getContent/");
        engine.Send(root, "uex://uexClipboard.copy/?hello&&world");
        engine.Send(root, "uex://uexClipboard.copy/");
        engine.Send(root, "uex://uexClipboard.getContent/");
        // An empty clipboard answers an empty string. The copied text keeps "&&" rather than being
        // split into arguments, and a copy with no argument leaves the earlier text in place.
        Assert.Equal(new[] { Cb("uexClipboard.cbGetContent", "0,0,\"\""), Cb("uexClipboard.cbGetContent", "0,0,\"hello&&world\"") }, Since(root, before));
    }

    /// <summary>
    /// Reads the text of a grid's middle child on the UI thread; the first and last children are
    /// its step buttons.
    /// </summary>
    static string Text(Engine engine, string grid) { var g = engine.Find<Grid>(grid); return engine.OnUI(() => ((TextBlock)g.Children[1]).Inlines[0].Text); }

    [Fact]
    public void DatePickerStepsAndAnswersTheSetDate()
    {
        using var engine = new Engine();
        var root = engine.Root;
        int before = Engine.Evals(root).Count;
        engine.Send(root, "uex://uexControl.openDatePicker/?2013&&5&&7");
        var picker = engine.All<DateTimePicker>().Single();
        Assert.Equal(("root", "设置日期", "2013", Visibility.Collapsed, Visibility.Collapsed),
            (((FrameworkElement)picker.Parent).Name, engine.Find<TextBlock>("txtTitle").Text, Text(engine, "gridYear"),
             engine.Find<Grid>("gridHour").Visibility, root.Visibility));
        engine.Click((Button)engine.Find<Grid>("gridYear").Children[0]);
        engine.Click((Button)engine.Find<Grid>("gridMonth").Children[2]);
        // The first button of the year grid steps 2013 to 2014, and the last button of the month
        // grid steps 5 to 4, which is shown zero-padded as "04".
        Assert.Equal(("2014", "04"), (Text(engine, "gridYear"), Text(engine, "gridMonth")));
        engine.Click(engine.Find<Button>("btnSetup"));
        engine.Pump();
        Assert.Empty(engine.All<DateTimePicker>());
        Assert.Equal(Visibility.Visible, root.Visibility);
        // The answer holds the month unpadded, as '4', and the day 7 is unchanged.
        Assert.Equal(new[] { Cb("uexControl.cbOpenDatePicker", "\"\",1,\"{ 'year':'2014', 'month':'4', 'day':'7' }\"") }, Since(root, before));
    }

    [Fact]
    public void TimePickerAnswersOnSetNothingOnCancelAndBadValuesTheErrorCode()
    {
        using var engine = new Engine();
        var root = engine.Root;
        int before = Engine.Evals(root).Count;
        engine.Send(root, "uex://uexControl.openTimePicker/?9&&5");
        Assert.Equal("设置时间", engine.Find<TextBlock>("txtTitle").Text);
        engine.Click(engine.Find<Button>("btnCancel"));
        // Cancel removes the picker without an answer.
        Assert.Empty(engine.All<DateTimePicker>());
        engine.Send(root, "uex://uexControl.openTimePicker/?9&&5");
        engine.Click(engine.Find<Button>("btnSetup"));
        engine.Pump();
        engine.Send(root, "uex://uexControl.openDatePicker/?2013&&13&&7");
        engine.Send(root, "uex://uexControl.openTimePicker/?24&&0");
        var bad = Cb("uexWidgetOne.cbError", "\"\",\"1030201\",\"uexControl.openDatePicker参数错误\"");
        // Hour and minute are answered unpadded. A month of 13 and an hour of 24 both give error
        // 1030201 under the openDatePicker name, and neither leaves a picker open.
        Assert.Equal(new[] { Cb("uexControl.cbOpenTimePicker", "\"\",1,\"{ 'hour':'9', 'minute':'5' }\""), bad, bad }, Since(root, before));
        Assert.Empty(engine.All<DateTimePicker>());
    }

    [Fact]
    public void LocationAnswersThePositionOnceAndCloseDropsTheLocator()
    {
        using var engine = new Engine();
        var root = engine.Root;
        Windows.Devices.Geolocation.Geolocator.HostLatitude = 39.9042;
        Windows.Devices.Geolocation.Geolocator.HostLongitude = 116.4074;
        int made = Windows.Devices.Geolocation.Geolocator.Constructed;
        engine.Send(root, "uex://uexLocation.openLocation/");
        engine.Send(root, "uex://uexLocation.openLocation/");
        Assert.Equal(Cb("uexLocation.onChange", "39.9042,116.4074"), Engine.Evals(root).Last());
        // The second open reuses the first locator, so the counter rises by only one.
        Assert.Equal(made + 1, Windows.Devices.Geolocation.Geolocator.Constructed);
        int before = Engine.Evals(root).Count;
        engine.Send(root, "uex://uexLocation.closeLocation/");
        Windows.Devices.Geolocation.Geolocator.HostDenied = true;
        engine.Send(root, "uex://uexLocation.openLocation/");
        Assert.Equal(made + 2, Windows.Devices.Geolocation.Geolocator.Constructed);
        // After close, open builds a new locator; with access denied it answers nothing.
        Assert.Equal(before, Engine.Evals(root).Count);
    }
}
