// The host's part, a stand-in for the Windows shell that runs the app (not part of the engine): starts the App on a
// UI thread with a 480x800 window, then plays the page: each line read from standard input is raised as
// window.external.notify(line) of the front-most visible frame, and every script the engine evaluates is printed
// with the name of its window and frame.
// Usage: Host [local folder]   (or the environment variable TELMETIA_LOCAL_FOLDER; default: LocalState beside it)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using TelmeTia.Engineer.WindowControl;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

static class Program
{
    static void Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        var local = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("TELMETIA_LOCAL_FOLDER");
        if (!string.IsNullOrEmpty(local)) ApplicationData.LocalPath = local;

        WebView.ScriptInvoked += (view, name, arguments) =>
            Console.WriteLine("[" + FrameName(view) + "] " + name + (arguments.Length > 0 ? ": " + string.Join(" | ", arguments) : ""));
        new Thread(() => Application.Start(p => new TelmeTia.App())) { IsBackground = true }.Start();
        while (CoreDispatcher.Main == null) Thread.Sleep(10);
        CoreDispatcher.Main.WaitIdle();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            WebView target = null;
            for (int i = 0; i < 100 && (target = FrontMost()) == null; i++) Thread.Sleep(50);
            if (target == null) { Console.WriteLine("(no visible frame)"); continue; }
            string command = line;
            CoreDispatcher.Main.RunAsync(CoreDispatcherPriority.Normal, () => target.RaiseScriptNotify(command));
            Thread.Sleep(100);
            CoreDispatcher.Main.WaitIdle();
        }
        Thread.Sleep(500);
        CoreDispatcher.Main.WaitIdle();
    }

    static string FrameName(WebView view)
    {
        var frame = Ancestors(view).OfType<FrameControl>().FirstOrDefault();
        return frame == null ? "?" : (frame.window?.openParams?.wndName ?? "") + "/" + frame.Name;
    }

    /// <summary>The last visible WebView in drawing order (children by ZIndex).</summary>
    static WebView FrontMost()
    {
        WebView found = null;
        var done = new ManualResetEventSlim();
        CoreDispatcher.Main.RunAsync(CoreDispatcherPriority.Normal, () =>
        {
            found = Visible(Window.Current.Content).OfType<WebView>().LastOrDefault();
            done.Set();
        });
        done.Wait();
        return found;
    }

    static IEnumerable<UIElement> Visible(UIElement e)
    {
        if (e == null || e.Visibility != Visibility.Visible) yield break;
        yield return e;
        IEnumerable<UIElement> children = e is Panel p ? p.Children.OrderBy(Canvas.GetZIndex).ToList()
            : e is UserControl u ? new[] { u.Content } : e is ContentControl c ? new[] { c.Content as UIElement } : new UIElement[0];
        foreach (var child in children)
            foreach (var v in Visible(child)) yield return v;
    }

    static IEnumerable<UIElement> Ancestors(UIElement e)
    {
        for (var p = e.Parent; p != null; p = p.Parent) yield return p;
    }
}
