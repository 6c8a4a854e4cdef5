// Stand-in for the Windows API (Windows.UI.Core, Windows.UI.Xaml core), not the real Windows Runtime. Nothing is
// drawn: elements keep what the code sets. One dispatcher per UI thread runs a FIFO queue; Loaded is queued when an
// element joins the live tree (Window.Current.Content and below); exceptions that escape queued work are reported.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Windows.UI.Core
{
    public enum CoreDispatcherPriority { Idle = -2, Low = -1, Normal = 0, High = 1 }
    public delegate void DispatchedHandler();

    public sealed class CoreDispatcher
    {
        [ThreadStatic] static CoreDispatcher current;
        static CoreDispatcher last;
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int busy;
        Thread thread;

        /// <summary>Host hook: where errors of queued work are reported (default: standard error).</summary>
        public static Action<Exception> ErrorReported = e => Console.Error.WriteLine("UI error: " + e);

        /// <summary>Host hook: the dispatcher of the last UI thread started.</summary>
        public static CoreDispatcher Main => last;

        /// <summary>The dispatcher of this thread, or of the last UI thread started.</summary>
        internal static CoreDispatcher Current => current ?? last ?? (last = new CoreDispatcher());

        public bool HasThreadAccess => Thread.CurrentThread == thread;

        /// <summary>
        /// The priority is ignored in this stub: every callback joins one FIFO queue, unlike the
        /// CoreDispatcher of Windows, which runs higher-priority work first.
        /// </summary>
        public IAsyncAction RunAsync(CoreDispatcherPriority priority, DispatchedHandler agileCallback)
        {
            var done = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() => { try { agileCallback(); } finally { done.TrySetResult(null); } });
            return new AsyncOperation<object, object>((c, p) => done.Task);
        }

        internal void Post(Action work) { Interlocked.Increment(ref busy); queue.Add(work); }

        /// <summary>Host hook: makes this thread the UI thread and runs the queue until the application exits.</summary>
        internal void Attach()
        {
            thread = Thread.CurrentThread;
            current = last = this;
            SynchronizationContext.SetSynchronizationContext(new UiContext(this));
        }

        internal void Loop(CancellationToken stop)
        {
            try
            {
                foreach (var work in queue.GetConsumingEnumerable(stop))
                {
                    try { work(); }
                    catch (Exception e) { ErrorReported(e); }
                    finally { Interlocked.Decrement(ref busy); }
                }
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>Host hook: waits until the queue is empty and nothing runs, or the time is up.</summary>
        public bool WaitIdle(int timeoutMs = 5000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            int quiet = 0;
            while (DateTime.UtcNow < until)
            {
                quiet = Volatile.Read(ref busy) == 0 ? quiet + 1 : 0;
                if (quiet >= 3) return true;
                Thread.Sleep(5);
            }
            return false;
        }

        sealed class UiContext : SynchronizationContext
        {
            readonly CoreDispatcher dispatcher;
            public UiContext(CoreDispatcher d) { dispatcher = d; }
            public override void Post(SendOrPostCallback d, object state) => dispatcher.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (dispatcher.HasThreadAccess) d(state);
                else dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => d(state)).AsTask().Wait();
            }
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

namespace Windows.ApplicationModel.Activation
{
    public sealed class LaunchActivatedEventArgs
    {
        public string Arguments { get; internal set; } = "";
    }
}

namespace Windows.UI.Xaml
{
    public enum Visibility { Visible = 0, Collapsed = 1 }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public delegate void ApplicationInitializationCallback(ApplicationInitializationCallbackParams p);
    public sealed class ApplicationInitializationCallbackParams { }

    public class RoutedEventArgs : EventArgs { }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public override string ToString() => Left + "," + Top + "," + Right + "," + Bottom;
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan) { TimeSpan = timeSpan; }
        public TimeSpan TimeSpan { get; }
        public static implicit operator Duration(TimeSpan timeSpan) => new Duration(timeSpan);
    }

    public class DependencyObject
    {
        internal readonly Dictionary<string, object> Attached = new Dictionary<string, object>();
        public CoreDispatcher Dispatcher { get; } = CoreDispatcher.Current;
        internal T GetAttached<T>(string key) => Attached.TryGetValue(key, out var v) ? (T)v : default;
    }

    public class UIElement : DependencyObject
    {
        public UIElement Parent { get; internal set; }
        internal bool IsLive;

        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1;
        public Transform RenderTransform { get; set; }
        public Projection Projection { get; set; }
        public Size DesiredSize { get; private set; }
        /// <summary>
        /// Measure always gives a zero DesiredSize in this stub, whatever the element holds; in
        /// Windows it comes from measuring the element's content.
        /// </summary>
        public void Measure(Size availableSize) => DesiredSize = new Size(0, 0);

        /// <summary>The element's children in the tree (panel children, content).</summary>
        internal virtual IEnumerable<UIElement> VisualChildren => Enumerable.Empty<UIElement>();

        internal void Adopt(UIElement child)
        {
            if (child == null) return;
            child.Parent = this;
            if (IsLive) child.Enter();
        }

        internal void Orphan(UIElement child)
        {
            if (child == null) return;
            child.Parent = null;
            if (child.IsLive) child.Leave();
        }

        internal void Enter()
        {
            IsLive = true;
            if (this is FrameworkElement fe) Dispatcher.Post(fe.RaiseLoaded);
            foreach (var c in VisualChildren.ToList()) c.Enter();
        }

        internal void Leave()
        {
            IsLive = false;
            if (this is FrameworkElement fe) Dispatcher.Post(fe.RaiseUnloaded);
            foreach (var c in VisualChildren.ToList()) c.Leave();
        }
    }

    public class FrameworkElement : UIElement
    {
        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;

        public string Name { get; set; } = "";
        public object Tag { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        /// <summary>
        /// ActualWidth and ActualHeight are only the set Width and Height in this stub, or 0 when
        /// unset; in Windows they come from the layout pass.
        /// </summary>
        public double ActualWidth => double.IsNaN(Width) ? 0 : Width;
        public double ActualHeight => double.IsNaN(Height) ? 0 : Height;
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;

        internal void RaiseLoaded() { if (IsLive) Loaded?.Invoke(this, new RoutedEventArgs()); }
        internal void RaiseUnloaded() => Unloaded?.Invoke(this, new RoutedEventArgs());

        /// <summary>Pre-order search of the descendants (never the element itself); first match.</summary>
        public object FindName(string name)
        {
            foreach (var c in VisualChildren)
            {
                if (c is FrameworkElement fe && fe.Name == name) return fe;
                var found = (c as FrameworkElement)?.FindName(name);
                if (found != null) return found;
            }
            return null;
        }
    }

    public class DispatcherTimer
    {
        readonly CoreDispatcher dispatcher = CoreDispatcher.Current;
        Timer timer;
        public event EventHandler<object> Tick;
        public TimeSpan Interval { get; set; }
        public void Start()
        {
            Stop();
            timer = new Timer(_ => dispatcher.Post(() => { if (timer != null) Tick?.Invoke(this, null); }), null, Interval, Interval);
        }
        public void Stop() { timer?.Dispose(); timer = null; }
    }

    public sealed class Window
    {
        UIElement content;
        public static Window Current { get; } = new Window();

        /// <summary>Set by the host: the screen size.</summary>
        public Rect Bounds { get; set; } = new Rect(0, 0, 480, 800);

        public UIElement Content
        {
            get => content;
            set
            {
                if (content != null && content.IsLive) content.Leave();
                content = value;
                content?.Enter();
            }
        }

        /// <summary>
        /// Activate does nothing in this stub, since there is no window to show.
        /// </summary>
        public void Activate() { }
    }

    public class Application
    {
        readonly CancellationTokenSource exit = new CancellationTokenSource();
        public static Application Current { get; private set; }

        public Application() { Current = this; }

        protected virtual void OnLaunched(Windows.ApplicationModel.Activation.LaunchActivatedEventArgs args) { }

        public void Exit() => exit.Cancel();

        /// <summary>Runs the application on this thread: makes it the UI thread, creates the application, launches
        /// it and runs the UI queue until Exit.</summary>
        public static void Start(ApplicationInitializationCallback callback)
        {
            var dispatcher = new CoreDispatcher();
            dispatcher.Attach();
            var stop = new CancellationTokenSource();
            dispatcher.Post(() =>
            {
                callback(new ApplicationInitializationCallbackParams());
                Current.exit.Token.Register(stop.Cancel);
                Current.OnLaunched(new Windows.ApplicationModel.Activation.LaunchActivatedEventArgs());
            });
            dispatcher.Loop(stop.Token);
        }

        /// <summary>Reads a view's .xaml from the install folder and builds it into the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator) => XamlLoader.Load(component, resourceLocator);
    }
}
