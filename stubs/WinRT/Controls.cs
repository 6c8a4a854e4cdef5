// Stand-in for the Windows API (Windows.UI.Xaml.Controls and the controls' namespaces), not the real Windows
// Runtime: nothing is drawn or played. Controls keep what the code sets; the WebView runs no script: it records each
// InvokeScript for the host, resolves Navigate targets against the install folder and queues its load events; the
// host raises the page's ScriptNotify, a page navigation and a button's Click.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace Windows.UI.Xaml.Controls
{
    public enum Orientation { Vertical, Horizontal }

    public sealed class UIElementCollection : IList<UIElement>
    {
        readonly List<UIElement> items = new List<UIElement>();
        readonly UIElement owner;
        internal UIElementCollection(UIElement owner) { this.owner = owner; }

        public UIElement this[int index] { get => items[index]; set { owner.Orphan(items[index]); items[index] = value; owner.Adopt(value); } }
        public int Count => items.Count;
        public bool IsReadOnly => false;
        public void Add(UIElement item) { items.Add(item); owner.Adopt(item); }
        public void Insert(int index, UIElement item) { items.Insert(index, item); owner.Adopt(item); }
        public bool Remove(UIElement item) { bool r = items.Remove(item); if (r) owner.Orphan(item); return r; }
        public void RemoveAt(int index) => Remove(items[index]);
        public void Clear() { foreach (var i in items.ToList()) Remove(i); }
        public bool Contains(UIElement item) => items.Contains(item);
        public int IndexOf(UIElement item) => items.IndexOf(item);
        public void CopyTo(UIElement[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public IEnumerator<UIElement> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; }
        public Brush Background { get; set; }
        internal override IEnumerable<UIElement> VisualChildren => Children;
    }

    public struct GridLength
    {
        public double Value { get; set; }
        public bool IsAuto { get; set; }
        public bool IsStar { get; set; }
    }

    public sealed class RowDefinition
    {
        public GridLength Height { get; set; }
    }

    public sealed class RowDefinitionCollection : List<RowDefinition> { }

    public class Grid : Panel
    {
        public RowDefinitionCollection RowDefinitions { get; } = new RowDefinitionCollection();
        public static void SetRow(FrameworkElement element, int value) => element.Attached["Grid.Row"] = value;
    }

    public class Canvas : Panel
    {
        public static void SetZIndex(UIElement element, int value) => element.Attached["Canvas.ZIndex"] = value;
        public static int GetZIndex(UIElement element) => element.GetAttached<int>("Canvas.ZIndex");
        public static void SetLeft(UIElement element, double length) => element.Attached["Canvas.Left"] = length;
        public static void SetTop(UIElement element, double length) => element.Attached["Canvas.Top"] = length;
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class Control : FrameworkElement
    {
        public double FontSize { get; set; } = 11;
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
    }

    public class ContentControl : Control
    {
        object content;
        public object Content
        {
            get => content;
            set { Orphan(content as UIElement); content = value; Adopt(value as UIElement); }
        }
        internal override IEnumerable<UIElement> VisualChildren => content is UIElement e ? new[] { e } : Enumerable.Empty<UIElement>();
    }

    public class UserControl : Control
    {
        UIElement content;
        public UIElement Content
        {
            get => content;
            set { Orphan(content); content = value; Adopt(value); }
        }
        internal override IEnumerable<UIElement> VisualChildren => content != null ? new[] { content } : Enumerable.Empty<UIElement>();
    }

    public class Page : UserControl { }
    public class Frame : ContentControl { }

    public class Button : ButtonBase { }

    public sealed class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public double FontSize { get; set; } = 11;
        public List<Run> Inlines { get; } = new List<Run>();
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
    }

    public sealed class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class GridView : Control
    {
        public object ItemsSource { get; set; }
    }

    public enum MediaElementState { Closed, Opening, Buffering, Playing, Paused, Stopped }

    public sealed class MediaElement : FrameworkElement
    {
        double volume = 0.5;
        public Uri Source { get; set; }
        public bool AutoPlay { get; set; } = true;
        public bool IsLooping { get; set; }
        public double Volume { get => volume; set => volume = Math.Max(0, Math.Min(1, value)); }
        public MediaElementState CurrentState { get; private set; } = MediaElementState.Closed;
        /// <summary>
        /// Play, Pause and Stop set CurrentState at once in this stub and raise no event, whereas
        /// the Windows MediaElement moves through its states asynchronously and raises
        /// CurrentStateChanged.
        /// </summary>
        public void Play() => CurrentState = MediaElementState.Playing;
        public void Pause() => CurrentState = MediaElementState.Paused;
        public void Stop() => CurrentState = MediaElementState.Stopped;
    }

    public sealed class NotifyEventArgs
    {
        public NotifyEventArgs(string value) { Value = value; }
        public string Value { get; }
    }

    public sealed class WebViewNavigationFailedEventArgs
    {
        public Uri Uri { get; internal set; }
    }

    public delegate void LoadCompletedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NotifyEventHandler(object sender, NotifyEventArgs e);
    public delegate void WebViewNavigationFailedEventHandler(object sender, WebViewNavigationFailedEventArgs e);

    public sealed class WebView : FrameworkElement
    {
        /// <summary>Host hook: told of every script call of every WebView (the view, the function name, the arguments).</summary>
        public static event Action<WebView, string, string[]> ScriptInvoked;

        /// <summary>The script calls of this view, in order.</summary>
        public List<KeyValuePair<string, string[]>> Log { get; } = new List<KeyValuePair<string, string[]>>();
        public string Html { get; private set; }

        public event LoadCompletedEventHandler LoadCompleted;
        public event NotifyEventHandler ScriptNotify;
        public event WebViewNavigationFailedEventHandler NavigationFailed;

        /// <summary>
        /// Only stored in this stub: RaiseScriptNotify does not check it, whereas the Windows 8
        /// WebView raises ScriptNotify only for pages whose address is in this list.
        /// </summary>
        public IList<Uri> AllowedScriptNotifyUris { get; set; }
        public Uri Source { get; set; }

        /// <summary>
        /// Records the call and returns an empty string without running anything, whereas the
        /// Windows WebView calls the page's named script function and returns its string result.
        /// </summary>
        public string InvokeScript(string scriptName, string[] arguments)
        {
            lock (Log) Log.Add(new KeyValuePair<string, string[]>(scriptName, arguments));
            ScriptInvoked?.Invoke(this, scriptName, arguments);
            return "";
        }

        public void Navigate(Uri source)
        {
            // A rooted relative address is a file path of this machine.
            bool rooted = !source.IsAbsoluteUri && source.OriginalString.StartsWith("/");
            if (!source.IsAbsoluteUri && !rooted) throw new ArgumentException("A relative address cannot be navigated: " + source);
            Source = source;
            bool found;
            switch (rooted ? "file" : source.Scheme)
            {
                // Web addresses count as loaded without any request in this stub, whereas the
                // Windows WebView fetches the page and raises NavigationFailed when it cannot.
                case "http": case "https": found = true; break;
                case "ms-appx-web": case "ms-appx": found = FindInPackage(Uri.UnescapeDataString(source.AbsolutePath)) != null; break;
                case "file": found = File.Exists(rooted ? source.OriginalString : source.LocalPath); break;
                default: found = false; break;
            }
            if (found) Dispatcher.Post(() => LoadCompleted?.Invoke(this, new NavigationEventArgs(source)));
            else Dispatcher.Post(() => NavigationFailed?.Invoke(this, new WebViewNavigationFailedEventArgs { Uri = source }));
        }

        public void NavigateToString(string text)
        {
            Html = text;
            Dispatcher.Post(() => LoadCompleted?.Invoke(this, new NavigationEventArgs(null)));
        }

        /// <summary>A file of the install folder, names matched without regard to case.</summary>
        static string FindInPackage(string path)
        {
            string current = Windows.ApplicationModel.Package.InstallPath;
            foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Directory.Exists(current)) return null;
                current = Directory.EnumerateFileSystemEntries(current)
                    .FirstOrDefault(e => string.Equals(global::System.IO.Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase));
                if (current == null) return null;
            }
            return File.Exists(current) ? current : null;
        }

        /// <summary>Host hook: the page calls window.external.notify(value).</summary>
        public void RaiseScriptNotify(string value) => ScriptNotify?.Invoke(this, new NotifyEventArgs(value));

        /// <summary>Host hook: the page navigated by itself to the address.</summary>
        public void SimulateNavigation(Uri uri)
        {
            Source = uri;
            LoadCompleted?.Invoke(this, new NavigationEventArgs(uri));
        }
    }

    public sealed class WebViewBrush : Brush
    {
        public WebView SourceView { get; private set; }
        public int Redraws { get; private set; }
        public void SetSource(WebView source) => SourceView = source;
        /// <summary>
        /// Only counts the calls, whereas the Windows WebViewBrush redraws the source view's
        /// current content into the brush.
        /// </summary>
        public void Redraw() => Redraws++;
    }
}

namespace Windows.UI.Xaml.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>Host hook: the user clicks the button.</summary>
        public void RaiseClick() => Click?.Invoke(this, new RoutedEventArgs());
    }
}

namespace Windows.UI.Xaml.Documents
{
    public sealed class Run
    {
        public string Name { get; set; }
        public string Text { get; set; } = "";
    }
}

namespace Windows.UI.Xaml.Navigation
{
    public sealed class NavigationEventArgs
    {
        internal NavigationEventArgs(Uri uri) { Uri = uri; }
        public Uri Uri { get; }
    }
}

namespace Windows.UI.Xaml.Shapes
{
    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
    }

    public sealed class Rectangle : Shape { }
}
