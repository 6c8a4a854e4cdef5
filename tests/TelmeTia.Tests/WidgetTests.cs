/*
 * Tests the widget plugin that opens, finishes and removes installed apps, checks for updates and
 * answers push queries. Installed supplies two apps, one with a page and one with only its config.
 * Opening an app adds a WebView and a "Wgt_" grid for it and hides the main app's WidgetControl;
 * finishing removes that grid, shows the main app again and calls the opener's callback in the
 * root frame. Update checks run against Server's /update path, whose answer each test switches.
 */
using TelmeTia.Engineer.WindowControl;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using static TelmeTia.Tests.Engine;
using static TelmeTia.Tests.NetworkTests;

namespace TelmeTia.Tests;

public class WidgetTests
{
    /// <summary>The installed apps of jobs 0.10, made in the local folder before the start.</summary>
    static void Installed(Engine e)
    {
        Directory.CreateDirectory(Path.Combine(e.Ls, "widgets/sub"));
        Directory.CreateDirectory(Path.Combine(e.Ls, "widgets/w2"));
        File.WriteAllText(Path.Combine(e.Ls, "widgets/sub/config.xml"), "<widget appId=\"subapp\"><content src=\"index.html\"/></widget>");
        File.WriteAllText(Path.Combine(e.Ls, "widgets/sub/index.html"), "<html><body>sub</body></html>");
        File.WriteAllText(Path.Combine(e.Ls, "widgets/w2/config.xml"), "<widget appId=\"w2app\"/>");
    }

    [Fact]
    public void StartWidgetOpensAnInstalledAppWhichGetsTheOpenerInfoAndFinishesBackToTheOpener()
    {
        using var engine = new Engine(Installed);
        var root = engine.Root;
        // Arguments are the appId, a numeric animation id, the callback name and the data handed
        // to the opened app.
        engine.Send(root, "uex://uexWidget.startWidget/?subapp&&0&&onSubDone&&hello");
        var sub = engine.All<WebView>().Single(v => v != root);
        // The opened app's page is loaded from its folder under widgets, not from the package.
        Assert.Equal(Path.Combine(engine.Ls, "widgets/sub/index.html"), sub.Source.OriginalString);
        Assert.Equal(Visibility.Visible, engine.Find<Grid>("Wgt_subapp").Visibility);
        Assert.Equal(Visibility.Collapsed, engine.All<WidgetControl>().First().Visibility);
        // Opening also makes the app's photo, audio, video and data folders under apps.
        foreach (var dir in new[] { "photo", "audio", "video", "data" })
            Assert.True(Directory.Exists(Path.Combine(engine.Ls, "apps/subapp", dir)), dir);
        Assert.Equal(Cb("uexWidget.cbStartWidget", "\"\",2,0"), Engine.Evals(root).Last());

        engine.Send(sub, "uex://uexWidget.getOpenerInfo/");
        // The opened app gets the data passed by its opener.
        Assert.Equal(Cb("uexWidget.cbGetOpenerInfo", "\"\",0,\"hello\""), Engine.Evals(sub).Last());
        engine.OnUI(() => { sub.RaiseScriptNotify("uex://uexWidgetOne.getCurrentWidgetInfo/"); return 0; });
        // Current widget info inside the opened app describes subapp, not the main app.
        Assert.Contains("\\\"appId\\\":\\\"subapp\\\"", Engine.Evals(sub).Last());

        engine.Send(sub, "uex://uexWidget.finishWidget/?bye");
        Assert.Null(engine.Find<Grid>("Wgt_subapp"));
        Assert.Equal(Visibility.Visible, engine.All<WidgetControl>().First().Visibility);
        // The result reaches the opener's callback as a single-quoted string argument.
        Assert.Equal("if(typeof(eval('onSubDone'))=='function') onSubDone('bye');", Engine.Evals(root).Last());
    }

    [Fact]
    public void StartWidgetStartsNothingForAnUnknownAppOrABadAnimationIdAndTheMainAppGetsNoOpenerInfo()
    {
        using var engine = new Engine(Installed);
        var root = engine.Root;
        int before = Engine.Evals(root).Count;
        // An unknown app, a non-numeric animation id and a missing fourth argument each open
        // nothing and answer nothing.
        engine.Send(root, "uex://uexWidget.startWidget/?nosuchapp&&0&&cb&&x");
        engine.Send(root, "uex://uexWidget.startWidget/?subapp&&x&&cb&&x");
        engine.Send(root, "uex://uexWidget.startWidget/?subapp&&0&&cb");
        Assert.Single(engine.All<WebView>());
        Assert.Equal(before, Engine.Evals(root).Count);
        engine.Send(root, "uex://uexWidget.getOpenerInfo/");
        // The main app has no opener, so its data is null.
        Assert.Equal(Cb("uexWidget.cbGetOpenerInfo", "\"\",0,null"), Engine.Evals(root).Last());
    }

    [Fact]
    public void FinishWidgetEscapesTheResultAndCallsOnlyADottedName()
    {
        using var engine = new Engine(Installed);
        var root = engine.Root;
        engine.Send(root, "uex://uexWidget.startWidget/?subapp&&0&&a.b_c&&x");
        engine.Send(engine.All<WebView>().Last(), "uex://uexWidget.finishWidget/?it's\n\"q\"");
        // Quote, newline and double quote in the result are backslash-escaped inside the
        // single-quoted argument.
        Assert.Equal("if(typeof(eval('a.b_c'))=='function') a.b_c('it\\'s\\n\\\"q\\\"');", Engine.Evals(root).Last());

        // A callback that is not a dotted name is never called, but finishing still closes the
        // app.
        engine.Send(root, "uex://uexWidget.startWidget/?subapp&&0&&alert(1)&&x");
        int before = Engine.Evals(root).Count;
        engine.Send(engine.All<WebView>().Last(), "uex://uexWidget.finishWidget/?bye");
        Assert.Null(engine.Find<Grid>("Wgt_subapp"));
        Assert.Equal(before, Engine.Evals(root).Count);

        // Starting the same app twice and finishing once gives exactly one callback and leaves no
        // Wgt_subapp grid.
        engine.Send(root, "uex://uexWidget.startWidget/?subapp&&0&&a.b_c&&x");
        engine.Send(root, "uex://uexWidget.startWidget/?subapp&&0&&a.b_c&&x");
        before = Engine.Evals(root).Count;
        engine.Send(engine.All<WebView>().Last(), "uex://uexWidget.finishWidget/?bye");
        Assert.Equal(new[] { "if(typeof(eval('a.b_c'))=='function') a.b_c('bye');" }, Engine.Evals(root).Skip(before));
        Assert.Null(engine.Find<Grid>("Wgt_subapp"));
    }

    [Fact]
    public void RemoveWidgetDeletesAnIdleInstalledAppAndRefusesTheMainAndARunningOne()
    {
        using var engine = new Engine(Installed);
        var root = engine.Root;
        // An installed app that is not running is deleted with its folder and answers 0.
        engine.Send(root, "uex://uexWidget.removeWidget/?w2app");
        Assert.Equal(Cb("uexWidget.cbRemoveWidget", "\"\",2,0"), Engine.Evals(root).Last());
        Assert.False(Directory.Exists(Path.Combine(engine.Ls, "widgets/w2")));

        // The main app demo01 and the running subapp are both refused with 1, and subapp's files
        // stay.
        engine.Send(root, "uex://uexWidget.removeWidget/?demo01");
        Assert.Equal(Cb("uexWidget.cbRemoveWidget", "\"\",2,1"), Engine.Evals(root).Last());
        engine.Send(root, "uex://uexWidget.startWidget/?subapp&&0&&cb&&x");
        var sub = engine.All<WebView>().Last();
        engine.Send(sub, "uex://uexWidget.removeWidget/?subapp");
        Assert.Equal(Cb("uexWidget.cbRemoveWidget", "\"\",2,1"), Engine.Evals(sub).Last());
        Assert.True(File.Exists(Path.Combine(engine.Ls, "widgets/sub/config.xml")));
    }

    [Fact]
    public void CheckUpdateAnswersTheUpdateValuesOrNoUpdateOncePerCheckAndNothingOnAFailure()
    {
        using var server = new Server();
        // null passes no setup hook; the update URL comes from the extra config text.
        using var engine = new Engine(null, "<updateurl>" + server.Url + "update</updateurl>");
        var root = engine.Root;
        server.Update = "<results><updateFileName>app.zip</updateFileName><fileSize>1024</fileSize><updateFileUrl>" + server.Url +
            "app.zip</updateFileUrl><version>1.0.1</version></results>";
        engine.Send(root, "uex://uexWidget.checkUpdate/");
        var update = Cb("uexWidget.cbCheckUpdate", "\"\",1,\"{\\\"result\\\":\\\"0\\\",\\\"name\\\":\\\"app.zip\\\",\\\"size\\\":\\\"1024\\\",\\\"url\\\":\\\"" +
            server.Url.Replace("/", "\\/") + "app.zip\\\",\\\"version\\\":\\\"1.0.1\\\"}\"");
        Assert.True(Answered(engine, root, update));
        Assert.True(server.Seen.TryDequeue(out var seen));
        // The check adds appId, version and platform 4 as query parameters.
        Assert.Equal(("/update", "?appId=demo01&ver=1.0.0&platform=4"), (seen.Path, seen.Query));

        server.Update = "<results/>";
        // An empty results element answers result 1 with no other fields.
        var noUpdate = Cb("uexWidget.cbCheckUpdate", "\"\",1,\"{\\\"result\\\":1}\"");
        engine.Send(root, "uex://uexWidget.checkUpdate/");
        Assert.True(engine.WaitFor(() => Engine.Evals(root).Contains(noUpdate)));
        // Exactly one no-update answer arrives per check.
        Assert.Single(Engine.Evals(root), noUpdate);

        server.Update = null;
        int before = Engine.Evals(root).Count;
        engine.Send(root, "uex://uexWidget.checkUpdate/");
        // The first request was dequeued above, so a count of 2 means the third check's request
        // has arrived; it gets a 404.
        Assert.True(engine.WaitFor(() => server.Seen.Count == 2));
        // Gives a late callback time to arrive and pumps the UI queue so it would be evaluated
        // before the count is compared.
        Thread.Sleep(300);
        engine.Pump();
        Assert.Equal(before, Engine.Evals(root).Count);
    }

    [Fact]
    public void PushStateIsAlwaysOffAndPushInfoNeverAnswers()
    {
        using var engine = new Engine();
        var root = engine.Root;
        int before = Engine.Evals(root).Count;
        // Only getPushState answers, with 0 even after setPushState asked for 1;
        // setPushNotifyCallback and getPushInfo evaluate nothing.
        engine.Send(root, "uex://uexWidget.setPushState/?1");
        engine.Send(root, "uex://uexWidget.setPushNotifyCallback/?onPush");
        engine.Send(root, "uex://uexWidget.getPushInfo/");
        engine.Send(root, "uex://uexWidget.getPushState/");
        Assert.Equal(new[] { Cb("uexWidget.cbGetPushState", "\"\",2,0") }, Engine.Evals(root).Skip(before));
    }
}
