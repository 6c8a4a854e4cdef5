/*
 * Checks what the engine does at start and how its script bridge answers: the root page and the
 * scripts evaluated into it, the generated bridge and its cache, the start-up grids and folders, a
 * start without uex.js, app-info commands, the JSON helper and ignored malformed commands.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace TelmeTia.Tests;

public class StartTests
{
    /// <summary>
    /// Fourth script evaluated at start; it calls onStateChange(0) only if the page defines it.
    /// </summary>
    const string StateShown = "if((typeof(uexWindow.onStateChange)!='undefined')&&(uexWindow.onStateChange!=null)){uexWindow.onStateChange(0);}";

    [Fact]
    public void StartShowsTheRootPageWithTheBridgeAndRevealsTheAppAreaAfterItsTimer()
    {
        using var engine = new Engine();
        var root = engine.Root;
        Assert.Equal("ms-appx-web:///widget/index.html", root.Source.ToString());
        Assert.Equal(1, root.Opacity);
        // The expected bridge is uex.js from the package followed by the script generated from
        // plugin.xml.
        var bridge = File.ReadAllText(Path.Combine(engine.Pkg, "TelmeTia/js/uex.js")) + MitaNexLib.XmlToJS.transform("plugin.xml");
        // Exactly these four scripts, in this order, are evaluated in the root frame at start.
        Assert.Equal(new[] { bridge, "uexWidgetOne.platformName = \"Windows 8\"; uexWidgetOne.platformVersion = \"1.0.0.0\";",
            "if(typeof(window.uexOnload)=='function') window.uexOnload(0);", StateShown }, Engine.Evals(root));
        Assert.Contains("window.uexFileMgr={createFile:function()", bridge);
        // Asked again, the bridge comes from the cache whole.
        Assert.Equal(bridge, engine.OnUI(() => TelmeTia.EUEx.EUExBase.WidgetOne.GetMitaNexJs()).Result);

        var advert = engine.Find<Grid>("Advertise");
        // The advert grid starts collapsed at 480 by 60 with z-index 3, and the app area stays
        // collapsed until its timer fires.
        Assert.Equal((Visibility.Collapsed, 480d, 60d, 3), (advert.Visibility, advert.Width, advert.Height, Canvas.GetZIndex(advert)));
        Assert.Equal(Visibility.Collapsed, engine.Find<Grid>("WidgetRoot").Visibility);
        Assert.NotNull(engine.Find<Grid>("Wgt_demo01"));
        foreach (var dir in new[] { "apps", "widgetapp", "widgets", "box", "apps/demo01/photo", "apps/demo01/data", "apps/demo01/myspace" })
            Assert.True(Directory.Exists(Path.Combine(engine.Ls, dir)), dir);

        // The app area becomes visible within 4 s.
        Assert.True(engine.WaitFor(() => engine.Find<Grid>("WidgetRoot").Visibility == Visibility.Visible, 4000));
    }

    [Fact]
    public void WithoutTheBridgeScriptNothingStarts()
    {
        // The hook runs before the start and deletes uex.js, after which no WebView is made and
        // the page's grid has no children.
        using var engine = new Engine(e => File.Delete(Path.Combine(e.Pkg, "TelmeTia/js/uex.js")));
        Assert.Empty(engine.All<WebView>());
        Assert.Empty(engine.OnUI(() => ((Grid)((Page)((Frame)Window.Current.Content).Content).Content).Children.ToList()));
    }

    [Fact]
    public void BridgeAnswersAppInfoToTheSendingFrame()
    {
        using var engine = new Engine();
        var root = engine.Root;
        int before = Engine.Evals(root).Count;
        engine.Send(root, "uex://uexWidgetOne.getPlatform/");
        // A percent-encoded command is decoded and handled like the plain form.
        engine.Send(root, "uex%3A%2F%2FuexWidgetOne.getMainWidgetId%2F");
        engine.Send(root, "uex://uexWidgetOne.cleanCache/?x");
        Assert.Equal(new[] {
            "if(typeof(eval(uexWidgetOne.cbGetPlatform))==\"function\") uexWidgetOne.cbGetPlatform(\"\",2,5);",
            "if(typeof(eval(uexWidgetOne.cbGetMainWidgetId))==\"function\") uexWidgetOne.cbGetMainWidgetId(null,0,\"demo01\");",
            "if(typeof(eval(uexWidgetOne.cbCleanCache))==\"function\") uexWidgetOne.cbCleanCache(null,2,1);" }, Engine.Evals(root).Skip(before));

        // getCurrentWidgetInfo answers at once, before the queue runs again.
        int count = engine.OnUI(() => { root.RaiseScriptNotify("uex://uexWidgetOne.getCurrentWidgetInfo/"); return Engine.Evals(root).Count; });
        // Three answers from the sends plus one from getCurrentWidgetInfo give before + 4.
        Assert.Equal(before + 4, count);
        Assert.EndsWith("uexWidgetOne.cbGetCurrentWidgetInfo(null,1,\"{\\\"widgetId\\\":\\\"w001\\\",\\\"appId\\\":\\\"demo01\\\",\\\"version\\\":\\\"1.0.0\\\",\\\"name\\\":\\\"Demo\\\",\\\"icon\\\":\\\"img\\/icon.png\\\"}\");",
            Engine.Evals(root).Last());
    }

    [Fact]
    public void JsonHelperUnquotesOnlyStringsAndOtherValuesReadBack()
    {
        // A string is escaped but not wrapped in quotes; numbers, booleans and arrays come out as
        // JSON and read back.
        Assert.Equal(new[] { "a\\\"b", "5", "true", "[1,2]" }, new object[] { "a\"b", 5, true, new[] { 1, 2 } }.Select(TelmeTia.Utilities.JsonHelper.Serialize));
        Assert.Equal(new[] { 1, 2 }, TelmeTia.Utilities.JsonHelper.Deserialize<int[]>(TelmeTia.Utilities.JsonHelper.Serialize(new[] { 1, 2 })));
    }

    [Fact]
    public void MalformedOrUnknownCommandsChangeNothing()
    {
        using var engine = new Engine();
        var root = engine.Root;
        int before = Engine.Evals(root).Count;
        // A wrong-case method, a missing method, an unknown plugin, two query parts, a missing
        // scheme and an unhandled method each evaluate no script.
        foreach (var bad in new[] { "uex://uexWidgetOne.GetPlatform/", "uex://uexWidgetOne/", "uex://uexNoSuch.x/",
                     "uex://uexWidgetOne.getPlatform/?a/?b", "uexWidgetOne.getPlatform/", "uex://uexWidget.startPush/" })
            engine.Send(root, bad);
        Assert.Equal(before, Engine.Evals(root).Count);
    }
}
