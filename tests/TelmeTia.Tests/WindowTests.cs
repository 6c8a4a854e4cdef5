using TelmeTia.EUEx;
using TelmeTia.Engineer.WindowControl;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Notifications;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Shapes;

using static TelmeTia.Tests.Engine;

namespace TelmeTia.Tests;

public class WindowTests
{
    /// <summary>
    /// State-change script that a window receives when it becomes visible, carrying 0. A new window
    /// gets it just after its onload, and root gets it back when w2 closes.
    /// </summary>
    const string Shown = "if((typeof(uexWindow.onStateChange)!='undefined')&&(uexWindow.onStateChange!=null)){uexWindow.onStateChange(0);}";
    /// <summary>
    /// The same callback carrying 1, which a window receives when it is covered. Root gets it when
    /// w2 opens and when a pre-opened window is finally shown.
    /// </summary>
    const string Hidden = "if((typeof(uexWindow.onStateChange)!='undefined')&&(uexWindow.onStateChange!=null)){uexWindow.onStateChange(1);}";

    /// <summary>
    /// Window names in history order, oldest first. In these tests, windowBack and windowForward
    /// leave the list unchanged, and only close removes an entry.
    /// </summary>
    static List<string> History() => EUExBase.WidgetOne.widgetsMgr.currentWidget.windowsHistory.winHistory.Select(w => w.openParams.wndName).ToList();
    static WebView Frame(Engine e, string name) => e.Find<FrameControl>(name).Browser;
    /// <summary>
    /// Takes the first WebView in the named window's visual tree as its main page. After a reload
    /// it returns the new WebView, which lets the reload check tell the two views apart.
    /// </summary>
    static WebView MainView(Engine e, string window) => Engine.Tree(e.Find<WinControl>(window)).OfType<WebView>().First();

    [Fact]
    public void WindowsOpenAnswerNavigateAndClose()
    {
        using var e = new Engine();
        var r = e.Root;
        // The URL carries a query string. It is kept out of the navigated Source and comes back
        // later from getUrlQuery as "x=1".
        e.Send(r, "uex://uexWindow.open/?w2&&0&&page2.html?x=1&&2&&&&&&0");
        var w2 = MainView(e, "w2");
        Assert.Equal("ms-appx-web:///widget/page2.html", w2.Source.ToString());
        // Opening w2 hides its opener: w2 becomes visible and root collapses.
        Assert.Equal((Visibility.Visible, Visibility.Collapsed), (e.Find<WinControl>("w2").Visibility, e.Find<WinControl>("root").Visibility));
        Assert.Equal(new[] { "root", "w2" }, History());
        Assert.Equal(Hidden, Engine.Evals(r).Last());
        // w2 gets its onload with 0 and then Shown, in that order.
        Assert.Equal(new[] { "if(typeof(window.uexOnload)=='function') window.uexOnload(0);", Shown }, Engine.Evals(w2).TakeLast(2));

        e.Send(w2, "uex://uexWindow.getUrlQuery/");
        e.Send(w2, "uex://uexWindow.getState/");
        e.Send(r, "uex://uexWindow.getState/");
        // getState answers 0 for the visible w2 and 1 for the hidden root, the same values that
        // Shown and Hidden carry.
        Assert.Equal(new[] { Cb("uexWindow.cbGetUrlQuery", "\"\",0,\"x=1\""), Cb("uexWindow.cbGetState", "\"\",2,0") }, Engine.Evals(w2).TakeLast(2));
        Assert.Equal(Cb("uexWindow.cbGetState", "\"\",2,1"), Engine.Evals(r).Last());

        // Root addresses the script to w2 by name, and it arrives there word for word.
        e.Send(r, "uex://uexWindow.evaluateScript/?w2&&0&&var a=1");
        Assert.Equal("var a=1", Engine.Evals(w2).Last());

        // windowBack with 0 swaps visibility back to root but keeps w2 in history, so
        // windowForward can return to it later.
        e.Send(w2, "uex://uexWindow.windowBack/?0");
        Assert.Equal((Visibility.Collapsed, Visibility.Visible), (e.Find<WinControl>("w2").Visibility, e.Find<WinControl>("root").Visibility));
        Assert.Equal(new[] { "root", "w2" }, History());

        // Reload on an existing name rebuilds the window with a new WebView.
        e.Send(r, "uex://uexWindow.open/?w2&&0&&page2.html&&0&&&&&&4");
        var w2b = MainView(e, "w2");
        // The old view is replaced, yet only one WinControl named w2 remains, so the reload does
        // not stack a second window under the same name.
        Assert.NotSame(w2, w2b);
        Assert.Single(e.All<WinControl>(), w => w.Name == "w2");
        Assert.Equal(Visibility.Visible, e.Find<WinControl>("w2").Visibility);

        e.Send(w2b, "uex://uexWindow.windowBack/?0");
        // Going back from the new view and then forward from root shows the rebuilt w2 again.
        e.Send(r, "uex://uexWindow.windowForward/?0");
        Assert.Equal(Visibility.Visible, e.Find<WinControl>("w2").Visibility);

        // close with -1 removes w2 from both the tree and the history, and root receives Shown
        // again.
        e.Send(w2b, "uex://uexWindow.close/?-1");
        Assert.Null(e.Find<WinControl>("w2"));
        Assert.Equal(new[] { "root" }, History());
        Assert.Equal(Shown, Engine.Evals(r).Last());

        e.Send(r, "uex://uexWindow.back/");
        // Window-level back becomes a guarded call to the page's own browser history.
        Assert.Equal("if(typeof(eval(window.history.back))==\"function\") window.history.back();", Engine.Evals(r).Last());
    }

    [Fact]
    public void OpenRefusesTooFewArgumentsAndTheRootName()
    {
        using var e = new Engine();
        // Counting root's scripts first shows that neither refused open evaluated anything there.
        int before = Engine.Evals(e.Root).Count;
        // This open has only three arguments, while the accepted form carries seven, so no window
        // appears.
        e.Send(e.Root, "uex://uexWindow.open/?w3&&0&&page2.html");
        // This open has a full argument list but uses the start window's name, root, and is also
        // refused.
        e.Send(e.Root, "uex://uexWindow.open/?root&&0&&page2.html&&0&&&&&&0");
        Assert.Single(e.All<WinControl>());
        Assert.Equal(before, Engine.Evals(e.Root).Count);
    }

    [Fact]
    public void BarsOpenShowTakeScriptsAndClose()
    {
        using var e = new Engine();
        var r = e.Root;
        // The first bar opens with 0 as its first argument, and one FrameControl exists
        // afterwards.
        e.Send(r, "uex://uexWindow.openSlibing/?0&&0&&top.html&&&&0&&100");
        Assert.Single(e.All<FrameControl>());
        e.Send(r, "uex://uexWindow.openSlibing/?1&&0&&top.html&&&&0&&100");
        var bar = e.All<FrameControl>().Last();
        // The second bar, opened with 1, starts collapsed. Its bottom margin of 700 plus the
        // requested height of 100 gives 800, the same height the popover margins give.
        Assert.Equal((Visibility.Collapsed, "0,0,0,700"), (bar.Visibility, bar.Margin.ToString()));
        Assert.Equal("if(typeof(window.uexOnload)=='function') window.uexOnload(1);", Engine.Evals(bar.Browser).Last());
        // The onload carrying 1 reaches both the bar and root.
        Assert.Equal("if(typeof(window.uexOnload)=='function') window.uexOnload(1);", Engine.Evals(r).Last());
        e.Send(r, "uex://uexWindow.showSlibing/?1");
        Assert.Equal(Visibility.Visible, bar.Visibility);
        // An empty window name with bar index 1 sends the script to that bar.
        e.Send(r, "uex://uexWindow.evaluateScript/?&&1&&document.title='t'");
        Assert.Equal("document.title='t'", Engine.Evals(bar.Browser).Last());
        e.Send(r, "uex://uexWindow.closeSlibing/?1");
        // Closing bar 1 leaves only bar 0.
        Assert.Single(e.All<FrameControl>());

        // A script for a bar that is closed or was never opened goes nowhere and faults nothing.
        var errors = new List<Exception>();
        var report = CoreDispatcher.ErrorReported;
        // The error hook is swapped for a collector and restored in finally. Any fault during the
        // sends below lands in errors, and the hook does not carry over into other tests.
        CoreDispatcher.ErrorReported = errors.Add;
        int before = Engine.Evals(r).Count;
        try
        {
            // Bar 1 was just closed.
            e.Send(r, "uex://uexWindow.evaluateScript/?&&1&&var c=1");
            // Bar 2 was never opened.
            e.Send(r, "uex://uexWindow.evaluateScript/?&&2&&var c=2");
        }
        finally { CoreDispatcher.ErrorReported = report; }
        Assert.Empty(errors);
        // Root also received no new script from either send.
        Assert.Equal(before, Engine.Evals(r).Count);
    }

    [Fact]
    public void PopoversOpenMoveLayerAndClose()
    {
        using var e = new Engine();
        var r = e.Root;
        e.Send(r, "uex://uexWindow.openPopover/?p1&&0&&pop1.html&&&&10&&20&&200&&300&&&&0");
        // Opening p1 a second time still leaves a single frame with that name.
        e.Send(r, "uex://uexWindow.openPopover/?p1&&0&&pop1.html&&&&10&&20&&200&&300&&&&0");
        var p1 = e.Find<FrameControl>("p1");
        Assert.Single(e.All<FrameControl>(), f => f.Name == "p1");
        // The margins are the space the surface leaves around the frame. x 10, y 20, width 200 and
        // height 300 give a right margin of 480−10−200 = 270 and a bottom margin of 800−20−300 =
        // 480, so the surface is 480 by 800. The first popover has z-index 0.
        Assert.Equal((0, "10,20,270,480", 200d, 300d, Visibility.Visible), (Canvas.GetZIndex(p1), p1.Margin.ToString(), p1.Width, p1.Height, p1.Visibility));
        Assert.Equal("if(typeof(window.uexOnload)=='function') window.uexOnload(0);", Engine.Evals(p1.Browser).Last());
        // Root receives an onOAuthInfo call that names root and gives the popover's full URL.
        Assert.Equal("if(typeof(eval(uexWindow.onOAuthInfo))=='function') uexWindow.onOAuthInfo('root','ms-appx-web:///widget/pop1.html');", Engine.Evals(r).Last());

        e.Send(r, "uex://uexWindow.openPopover/?p2&&0&&pop2.html&&&&0&&0&&100&&100&&&&0");
        var p2 = e.Find<FrameControl>("p2");
        // A second popover stacks above the first one.
        Assert.Equal(1, Canvas.GetZIndex(p2));
        // The first argument is left empty; the popover's name comes second.
        e.Send(r, "uex://uexWindow.evaluatePopoverScript/?&&p1&&var b=2");
        Assert.Equal("var b=2", Engine.Evals(p1.Browser).Last());
        e.Send(r, "uex://uexWindow.setPopoverFrame/?p1&&0&&0&&100&&100");
        // 0,0,100,100 gives right 480−0−100 = 380 and bottom 800−0−100 = 700.
        Assert.Equal(("0,0,380,700", 100d, 100d), (p1.Margin.ToString(), p1.Width, p1.Height));
        e.Send(r, "uex://uexWindow.bringPopoverToFront/?p1");
        // After bringPopoverToFront, p1 holds 1 and p2 drops to 0; sendPopoverToBack then swaps
        // them back.
        Assert.Equal((0, 1), (Canvas.GetZIndex(p2), Canvas.GetZIndex(p1)));
        e.Send(r, "uex://uexWindow.sendPopoverToBack/?p1");
        Assert.Equal((0, 1), (Canvas.GetZIndex(p1), Canvas.GetZIndex(p2)));
        e.Send(p2.Browser, "uex://uexWindow.bringToFront/");
        // Commands sent from the popover's own browser act on that popover, and a bare close
        // removes it.
        e.Send(p2.Browser, "uex://uexWindow.close/");
        Assert.Null(e.Find<FrameControl>("p2"));
        e.Send(r, "uex://uexWindow.closePopover/?p1");
        Assert.Null(e.Find<FrameControl>("p1"));
    }

    [Fact]
    public void PreOpenShowsTheWindowWithItsPopoversOnceTheyLoaded()
    {
        using var e = new Engine();
        var r = e.Root;
        e.Send(r, "uex://uexWindow.open/?pre&&0&&pre.html&&0&&&&&&64");
        var pre = MainView(e, "pre");
        // Flag 64 opens the window but leaves it collapsed.
        Assert.Equal(Visibility.Collapsed, e.Find<WinControl>("pre").Visibility);
        e.OnUI(() =>
        {
            // The notifications are raised on the UI side as if the pre page sent them, and Pump
            // then runs what they queued.
            pre.RaiseScriptNotify("uex://uexWindow.preOpenStart/");
            pre.RaiseScriptNotify("uex://uexWindow.openPopover/?pp&&0&&pop1.html&&&&0&&0&&0&&0&&&&0");
            pre.RaiseScriptNotify("uex://uexWindow.preOpenFinish/");
            return 0;
        });
        e.Pump();
        // Once preOpenFinish has run, both the popover and the window are visible and root is
        // collapsed, as after a plain open.
        Assert.Equal((Visibility.Visible, Visibility.Visible, Visibility.Collapsed),
            (e.Find<FrameControl>("pp").Visibility, e.Find<WinControl>("pre").Visibility, e.Find<WinControl>("root").Visibility));
        Assert.Equal(Hidden, Engine.Evals(r).Last());
        Assert.Equal(Shown, Engine.Evals(pre).Last());

        // A popover closed before it loads does not keep the others and the window hidden.
        e.Send(r, "uex://uexWindow.open/?pre2&&0&&pre.html&&0&&&&&&64");
        var pre2 = MainView(e, "pre2");
        e.OnUI(() =>
        {
            pre2.RaiseScriptNotify("uex://uexWindow.preOpenStart/");
            pre2.RaiseScriptNotify("uex://uexWindow.openPopover/?q1&&0&&pop1.html&&&&0&&0&&0&&0&&&&0");
            pre2.RaiseScriptNotify("uex://uexWindow.openPopover/?q2&&0&&pop2.html&&&&0&&0&&0&&0&&&&0");
            // q2 is closed between the start and the finish of the pre-open.
            pre2.RaiseScriptNotify("uex://uexWindow.closePopover/?q2");
            pre2.RaiseScriptNotify("uex://uexWindow.preOpenFinish/");
            return 0;
        });
        e.Pump();
        Assert.Null(e.Find<FrameControl>("q2"));
        // Even so, q1 and the window become visible.
        Assert.Equal((Visibility.Visible, Visibility.Visible), (e.Find<FrameControl>("q1").Visibility, e.Find<WinControl>("pre2").Visibility));

        // Without the pre-open flag the popover shows at once and no window changes.
        using var plain = new Engine();
        // Root was not opened with flag 64, so preOpenStart has nothing to hold back.
        plain.Send(plain.Root, "uex://uexWindow.preOpenStart/");
        plain.Send(plain.Root, "uex://uexWindow.openPopover/?pp&&0&&pop1.html&&&&0&&0&&0&&0&&&&0");
        Assert.Equal(Visibility.Visible, plain.Find<FrameControl>("pp").Visibility);
        // No window is created.
        Assert.Single(plain.All<WinControl>());
    }


    [Fact]
    public void DialogsAnswerTheButtonPressed()
    {
        using var e = new Engine();
        var r = e.Root;
        e.Send(r, "uex://uexWindow.alert/?T&&M");
        // An alert creates no ModelDialogControl.
        Assert.Empty(e.All<TelmeTia.Utilities.Dialog.ModelDialogControl>());

        e.Send(r, "uex://uexWindow.confirm/?T&&M&&OK,Cancel");
        Assert.Single(e.All<TelmeTia.Utilities.Dialog.ModelDialogControl>());
        // A confirm dialog collapses root and adds the rect_ overlay above it.
        Assert.Equal(Visibility.Collapsed, r.Visibility);
        Assert.NotNull(e.Find<Rectangle>("rect_"));
        // With two labels the buttons start at button2, so button3 is the second label and answers
        // index 1. The dialog and the overlay then go away and root shows again.
        e.Click(e.Find<Button>("button3"));
        Assert.Empty(e.All<TelmeTia.Utilities.Dialog.ModelDialogControl>());
        Assert.Null(e.Find<Rectangle>("rect_"));
        Assert.Equal(Visibility.Visible, r.Visibility);
        Assert.Equal(Cb("uexWindow.cbConfirm", "\"\",2,1"), Engine.Evals(r).Last());

        e.Send(r, "uex://uexWindow.prompt/?T&&M&&def&&OK,Cancel");
        var text = e.Find<TextBox>("text");
        Assert.Equal("def", text.Text);
        text.Text = "he said \"hi\"";
        e.Click(e.Find<Button>("button1"));
        // The answer is JSON holding the button index 0 and the text. Its quotes are escaped once
        // for the JSON and again because the JSON is sent as a string argument, which doubles the
        // backslashes.
        Assert.Equal(Cb("uexWindow.cbPrompt", "\"\",1,\"{\\\"num\\\":0,\\\"value\\\":\\\"he said \\\\\\\"hi\\\\\\\"\\\"}\""), Engine.Evals(r).Last());

        e.Send(r, "uex://uexWindow.actionSheet/?Pick&&Cancel&&A,B,C");
        var sheet = e.Find<Grid>("buttonArray").Children.Cast<Button>().ToList();
        // The action-sheet buttons follow the given labels, with the cancel label last.
        Assert.Equal(new object[] { "A", "B", "C", "Cancel" }, sheet.Select(b => b.Content));
        e.Click(sheet[1]);
        Assert.Equal(Cb("uexWindow.cbActionSheet", "\"\",2,1"), Engine.Evals(r).Last());
        // Clicking B answers index 1 and removes the canvas.
        Assert.Null(e.Find<Canvas>("canvas"));

        // jsalert and toast answer nothing through scripts, which the unchanged count below
        // confirms.
        int before = Engine.Evals(r).Count;
        e.Send(r, "uex://uexWindow.jsalert/?T&&M&&OK");
        var dialog = MessageDialog.Shown.Last();
        // jsalert becomes a MessageDialog with the message as content, the title, and the single
        // label as its command.
        Assert.Equal(("M", "T", "OK"), (dialog.Content, dialog.Title, dialog.Commands[0].Label));
        e.Send(r, "uex://uexWindow.toast/?2000&&a < b & \"c\"&&&&0");
        // Parsing the toast XML and reading its text node shows that <, & and quotes were escaped
        // and come back unchanged.
        Assert.Equal("a < b & \"c\"", System.Xml.Linq.XDocument.Parse(ToastNotifier.Shown.Last()).Descendants("text").Single().Value);
        Assert.Equal(before, Engine.Evals(r).Count);
    }

    [Fact]
    public void DialogButtonsAreIndexedByLabelCount()
    {
        using var e = new Engine();
        var r = e.Root;
        e.Send(r, "uex://uexWindow.confirm/?T&&M&&A");
        // With one label, button1 is collapsed and button2 carries the label, so clicking it
        // answers index 0.
        Assert.Equal((Visibility.Collapsed, Visibility.Visible), (e.Find<Button>("button1").Visibility, e.Find<Button>("button2").Visibility));
        e.Click(e.Find<Button>("button2"));
        Assert.Equal(Cb("uexWindow.cbConfirm", "\"\",2,0"), Engine.Evals(r).Last());
        e.Send(r, "uex://uexWindow.confirm/?T&&M&&A,B,C");
        // With three labels the buttons start at button1, so button2 is the second label and
        // answers 1.
        e.Click(e.Find<Button>("button2"));
        Assert.Equal(Cb("uexWindow.cbConfirm", "\"\",2,1"), Engine.Evals(r).Last());
        int before = Engine.Evals(r).Count;
        // A confirm with no labels and a prompt with a single label both open no dialog.
        e.Send(r, "uex://uexWindow.confirm/?T&&M&&");
        e.Send(r, "uex://uexWindow.prompt/?T&&M&&def&&OK");
        Assert.Empty(e.All<TelmeTia.Utilities.Dialog.ModelDialogControl>());
    }

    [Fact]
    public void WindowBackAndForwardSkipHiddenWindows()
    {
        using var e = new Engine();
        e.Send(e.Root, "uex://uexWindow.open/?w2&&0&&page2.html&&0&&&&&&0");
        var w2 = MainView(e, "w2");
        // w3, opened from w2 with flag 32, enters the history but stays collapsed while w2 stays
        // visible.
        e.Send(w2, "uex://uexWindow.open/?w3&&0&&login.html&&0&&&&&&32");
        Assert.Equal(new[] { "root", "w2", "w3" }, History());
        Assert.Equal((Visibility.Visible, Visibility.Collapsed), (e.Find<WinControl>("w2").Visibility, e.Find<WinControl>("w3").Visibility));
        // windowForward from w2 passes over the hidden w3, so w2 stays visible.
        e.Send(w2, "uex://uexWindow.windowForward/?0");
        Assert.Equal(Visibility.Visible, e.Find<WinControl>("w2").Visibility);
        // windowBack from w2 shows root and collapses w2.
        e.Send(w2, "uex://uexWindow.windowBack/?0");
        Assert.Equal((Visibility.Visible, Visibility.Collapsed), (e.Find<WinControl>("root").Visibility, e.Find<WinControl>("w2").Visibility));
    }

    [Fact]
    public void ViewAnimationCommitsOneStoryboardOnTheFrame()
    {
        using var e = new Engine();
        var r = e.Root;
        // These commands build one animation on root: a 400 duration, a translation of 100 on X
        // and an alpha of 0.5. Commit then starts a single storyboard.
        foreach (var c in new[] { "beginAnimition/", "setAnimitionDuration/?400", "makeTranslation/?100&&0&&0", "makeAlpha/?0.5", "commitAnimition/" })
            e.Send(r, "uex://uexWindow." + c);
        var board = Storyboard.Begun.Last();
        var tracks = board.Children.Cast<DoubleAnimation>().ToList();
        Assert.All(tracks, t => Assert.Same(r, Storyboard.GetTarget(t)));
        // Each track runs 200 ms, half of the 400 requested, and holds its end value.
        Assert.All(tracks, t => Assert.Equal((200d, FillBehavior.HoldEnd), (t.Duration.TimeSpan.TotalMilliseconds, t.FillBehavior)));
        // The translation targets the first child of the render transform group and the alpha
        // targets Opacity, in the order they were made.
        Assert.Equal(new[] { ("(UIElement.RenderTransform).(TransformGroup.Children)[0].(CompositeTransform.TranslateX)", 100d), ("Opacity", 0.5) },
            tracks.Select(t => (Storyboard.GetTargetProperty(t), t.To.Value)));

        // An alpha outside 0..1 adds no track.
        foreach (var c in new[] { "beginAnimition/", "makeAlpha/?2", "makeTranslation/?5&&0&&0", "commitAnimition/" })
            e.Send(r, "uex://uexWindow." + c);
        // Only the translation's track is left.
        Assert.Single(Storyboard.Begun.Last().Children);

        // makeRotate with 45 and a last argument of 1 animates the projection's Z rotation to 45.
        foreach (var c in new[] { "beginAnimition/", "makeRotate/?45&&0&&0&&1", "commitAnimition/" })
            e.Send(r, "uex://uexWindow." + c);
        Assert.Equal(("(UIElement.Projection).(PlaneProjection.RotationZ)", 45d),
            Storyboard.Begun.Last().Children.Cast<DoubleAnimation>().Select(t => (Storyboard.GetTargetProperty(t), t.To.Value)).Single());

        // A zero Z scales by X and Y as given; another Z multiplies them.
        const string scaleX = "(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleX)";
        const string scaleY = "(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleY)";
        // Worked cases: 2,0.5,0 keeps X at 2 and Y at 0.5, while 2,1,0.5 multiplies by Z to give X
        // = 2×0.5 = 1 and Y = 1×0.5 = 0.5. Scale targets the second child of the transform group.
        foreach (var (scale, x, y) in new[] { ("2&&0.5&&0", 2d, 0.5), ("2&&1&&0.5", 1d, 0.5) })
        {
            foreach (var c in new[] { "beginAnimition/", "makeScale/?" + scale, "commitAnimition/" })
                e.Send(r, "uex://uexWindow." + c);
            Assert.Equal(new[] { (scaleX, x), (scaleY, y) },
                Storyboard.Begun.Last().Children.Cast<DoubleAnimation>().Select(t => (Storyboard.GetTargetProperty(t), t.To.Value)));
        }
    }

    [Fact]
    public void OpenAdShowsTheBandAndNavigatesItsFrame()
    {
        using var e = new Engine();
        e.Send(e.Root, "uex://uexWindow.openAd/?0&&0&&1&&x");
        var band = e.Find<Grid>("Advertise");
        // The Advertise grid becomes visible, and its bottom margin of 740 leaves it 60 of the
        // 800-high surface.
        Assert.Equal((Visibility.Visible, "0,0,0,740"), (band.Visibility, band.Margin.ToString()));
        var ad = Engine.Tree(band).OfType<WebView>().Single();
        Assert.Equal("http://ads.example/mobile/adver.wg", ad.Source.ToString());
        Assert.Equal("if(typeof(window.uexOnload)=='function') window.uexOnload(0);", Engine.Evals(ad).Last());
        // The single WebView in the band receives the onload with 0 and logs an Initialize call.
        Assert.Contains(ad.Log, c => c.Key == "Initialize");
    }

    [Fact]
    public void FlaggedWindowReportsEachLoadToItsOpener()
    {
        using var e = new Engine();
        var r = e.Root;
        // Builds the report script that the opener expects for a given window name and URL.
        string Report(string name, string url) => "if(typeof(eval(uexWindow.onOAuthInfo))=='function') uexWindow.onOAuthInfo('" + name + "','" + url + "');";
        e.Send(r, "uex://uexWindow.open/?auth&&0&&login.html&&0&&&&&&1");
        // Flag 1 reports the first load of auth to root, its opener.
        Assert.Contains(Report("auth", "ms-appx-web:///widget/login.html"), Engine.Evals(r));
        var auth = MainView(e, "auth");
        // A later navigation inside auth is reported again with the new URL.
        e.OnUI(() => { auth.SimulateNavigation(new Uri("ms-appx-web:///widget/page2.html")); return 0; });
        e.Pump();
        Assert.Contains(Report("auth", "ms-appx-web:///widget/page2.html"), Engine.Evals(r));

        e.Send(auth, "uex://uexWindow.open/?auth2&&0&&login.html&&0&&&&&&0");
        // auth2, opened from auth without the flag, sends auth no report.
        Assert.DoesNotContain(Engine.Evals(auth), s => s.Contains("onOAuthInfo"));
    }
}
