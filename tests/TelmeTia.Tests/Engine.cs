// Test helper: starts the App as the host does, on a temporary package and local folder, and plays the page.
using System.Reflection;
using Windows.ApplicationModel;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TelmeTia.Tests;

/// <summary>
/// Each instance builds a fresh temporary package and local folder, points Package.InstallPath and
/// ApplicationData.LocalPath at them, starts App on its own UI thread, and Dispose exits that App.
/// The assembly attribute above turns off parallel tests, so two engines never set these shared
/// statics at the same time.
/// </summary>
public sealed class Engine : IDisposable
{
    /// <summary>
    /// Pkg is the package root holding the copied plugin folders, plugin.xml and the widget files;
    /// Ls is the local-data root, where the tests look for the files that commands produce.
    /// </summary>
    public readonly string Pkg, Ls;
    readonly Thread ui;
    readonly CoreDispatcher dispatcher;

    /// <summary>The fixture package (jobs 0.10); prepare may change it before the start.</summary>
    public Engine(Action<Engine> prepare = null, string configExtra = "")
    {
        // Both roots sit under one new temporary directory, so every engine starts with an empty
        // local folder and its own package copy.
        var root = Directory.CreateTempSubdirectory("telmetia").FullName;
        Pkg = Path.Combine(root, "pkg");
        Ls = Path.Combine(root, "ls");
        Directory.CreateDirectory(Ls);
        foreach (var dir in new[] { "TelmeTia", "Engineer", "Utilities" })
            Copy(Path.Combine(AppContext.BaseDirectory, dir), Path.Combine(Pkg, dir));
        File.Copy(Path.Combine(AppContext.BaseDirectory, "plugin.xml"), Path.Combine(Pkg, "plugin.xml"));
        Write("widget/config.xml", "<widget appId=\"demo01\" widgetId=\"w001\" version=\"1.0.0\"><name>Demo</name><icon src=\"img/icon.png\"/>" +
            "<content src=\"index.html\"/>" + configExtra + "</widget>");
        // Each page holds only its own name as body text.
        foreach (var page in new[] { "index", "page2", "login", "pre", "top", "pop1", "pop2" })
            Write("widget/" + page + ".html", "<html><body>" + page + "</body></html>");
        // prepare runs after the fixture files are written and before the statics are set, so it
        // can add or overwrite package files through Write.
        prepare?.Invoke(this);

        Package.InstallPath = Pkg;
        ApplicationData.LocalPath = Ls;
        Window.Current.Bounds = new Windows.Foundation.Rect(0, 0, 480, 800);
        // Sets the private static MitaNexJS field to null through reflection, so a value left
        // there by an earlier engine in the same process is not seen by the new App.
        typeof(TelmeTia.Engineer.EWidgetOne).GetField("MitaNexJS", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        // Application.Start on the new thread replaces CoreDispatcher.Main; the loop below spins
        // until that happens, which is how the constructor picks up the new dispatcher. The thread
        // is a background thread, so it does not keep the test process alive.
        var previous = CoreDispatcher.Main;
        ui = new Thread(() => Application.Start(p => new App())) { IsBackground = true };
        ui.Start();
        while (CoreDispatcher.Main == previous) Thread.Sleep(5);
        dispatcher = CoreDispatcher.Main;
        // Waits until the startup work queued on the dispatcher is done, so the page is ready
        // before the first command is sent.
        Pump();
    }

    public void Write(string packagePath, string text)
    {
        // packagePath is relative to Pkg; missing parent folders are created and an existing file
        // is overwritten.
        var path = Path.Combine(Pkg, packagePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    static void Copy(string from, string to)
    {
        // Recursive copy that keeps each file's path relative to from; File.Copy throws if the
        // target already exists.
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
    }

    /// <summary>
    /// Fails the test when WaitIdle returns false, meaning the UI queue never became idle.
    /// </summary>
    public void Pump() => Assert.True(dispatcher.WaitIdle());

    public T OnUI<T>(Func<T> work)
    {
        T result = default;
        // Queues work on the UI thread and blocks until it finishes; result is read only after
        // Wait, so the assignment made on the UI thread is complete by then.
        dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => result = work()).AsTask().Wait();
        return result;
    }

    /// <summary>The page sends a command; the queue runs until idle.</summary>
    public void Send(WebView frame, string command)
    {
        OnUI(() => { frame.RaiseScriptNotify(command); return 0; });
        Pump();
    }

    /// <summary>Waits until the condition holds (network answers come from other threads).</summary>
    public bool WaitFor(Func<bool> condition, int ms = 3000)
    {
        // Polls every 10 ms; on timeout it returns false without pumping, and on success it pumps
        // so that work queued by the answer also finishes.
        var until = DateTime.UtcNow.AddMilliseconds(ms);
        while (!condition()) { if (DateTime.UtcNow > until) return false; Thread.Sleep(10); }
        Pump();
        return true;
    }

    /// <summary>The script a callback answer evaluates: NAME(args) if the page defines NAME.</summary>
    public static string Cb(string name, string args) => "if(typeof(eval(" + name + "))==\"function\") " + name + "(" + args + ");";

    /// <summary>The user clicks the button; the queue runs until idle.</summary>
    public void Click(Button button)
    {
        OnUI(() => { button.RaiseClick(); return 0; });
        Pump();
    }

    public static List<string> Evals(WebView frame)
    {
        // Locks the log because entries can arrive from other threads; returns a copy holding the
        // first argument of each eval entry, in order.
        lock (frame.Log) return frame.Log.Where(c => c.Key == "eval").Select(c => c.Value[0]).ToList();
    }

    /// <summary>
    /// Depth-first, pre-order walk: a Panel yields its children, a UserControl or ContentControl
    /// its Content (null content ends that branch at the first check), and any other element is a
    /// leaf.
    /// </summary>
    public static IEnumerable<UIElement> Tree(UIElement e)
    {
        if (e == null) yield break;
        yield return e;
        var children = e is Panel p ? p.Children.ToList() : e is UserControl u ? new List<UIElement> { u.Content }
            : e is ContentControl c ? new List<UIElement> { c.Content as UIElement } : new List<UIElement>();
        foreach (var child in children)
            foreach (var d in Tree(child)) yield return d;
    }

    /// <summary>
    /// ToList runs the walk on the UI thread, instead of leaving a deferred query for the caller's
    /// thread.
    /// </summary>
    public IEnumerable<T> All<T>() => OnUI(() => Tree(Window.Current.Content).OfType<T>().ToList());

    /// <summary>
    /// First element in tree order with that Name, or null when none matches.
    /// </summary>
    public T Find<T>(string name) where T : FrameworkElement => All<T>().FirstOrDefault(e => e.Name == name);

    /// <summary>The main WebView of the root window.</summary>
    public WebView Root => All<WebView>().First();

    /// <summary>
    /// Calls Exit on the UI thread and waits for the call to return.
    /// </summary>
    public void Dispose() => OnUI(() => { Application.Current.Exit(); return 0; });
}
