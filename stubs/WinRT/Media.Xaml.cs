// Stand-in for the Windows API (Windows.UI, Windows.UI.Xaml.Media, .Animation, .Imaging), not the real Windows
// Runtime: nothing is drawn or animated. Brushes, transforms and timelines keep their values; Storyboard.Begin records
// the storyboard (Storyboard.Begun, for the host) and queues its Completed once.
using System;
using System.Collections;
using System.Collections.Generic;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace Windows.UI
{
    public struct Color
    {
        public byte A, R, G, B;
        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };
    }
}

namespace Windows.UI.Xaml.Media
{
    public class Brush : DependencyObject { }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class ImageSource : DependencyObject { }
    public class Projection : DependencyObject { }
    public class Transform : DependencyObject { }

    public sealed class PlaneProjection : Projection
    {
        public double RotationX { get; set; }
        public double RotationY { get; set; }
        public double RotationZ { get; set; }
    }

    public sealed class TranslateTransform : Transform
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public sealed class CompositeTransform : Transform { }

    public sealed class ScaleTransform : Transform
    {
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        public double ScaleX { get; set; } = 1;
        public double ScaleY { get; set; } = 1;
    }

    public sealed class TransformCollection : List<Transform> { }

    public sealed class TransformGroup : Transform
    {
        public TransformCollection Children { get; set; } = new TransformCollection();
    }
}

namespace Windows.UI.Xaml.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        public IRandomAccessStream Stream { get; private set; }
        /// <summary>
        /// Windows decodes the stream into the image. This stub only keeps the stream, so no pixel
        /// data or image size ever comes from it.
        /// </summary>
        public void SetSource(IRandomAccessStream streamSource) => Stream = streamSource;
    }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
    }
}

namespace Windows.UI.Xaml.Media.Animation
{
    public enum FillBehavior { HoldEnd, Stop }
    public enum EasingMode { EaseOut, EaseIn, EaseInOut }

    public struct KeyTime
    {
        public TimeSpan TimeSpan { get; private set; }
        public static KeyTime FromTimeSpan(TimeSpan timeSpan) => new KeyTime { TimeSpan = timeSpan };
    }

    public struct RepeatBehavior
    {
        public RepeatBehavior(double count) { Count = count; }
        public double Count { get; }
    }

    public class EasingFunctionBase : DependencyObject
    {
        public EasingMode EasingMode { get; set; }
    }

    public sealed class ExponentialEase : EasingFunctionBase { }

    public class Timeline : DependencyObject
    {
        public event EventHandler<object> Completed;
        public Duration Duration { get; set; }
        public FillBehavior FillBehavior { get; set; }
        public RepeatBehavior RepeatBehavior { get; set; }
        public TimeSpan? BeginTime { get; set; }
        public bool AutoReverse { get; set; }
        internal void RaiseCompleted() => Completed?.Invoke(this, null);
    }

    public sealed class TimelineCollection : List<Timeline> { }

    public sealed class Storyboard : Timeline
    {
        /// <summary>Host hook: every storyboard begun, in order.</summary>
        public static readonly List<Storyboard> Begun = new List<Storyboard>();

        public TimelineCollection Children { get; } = new TimelineCollection();

        public static void SetTarget(Timeline element, DependencyObject target) => element.Attached["Storyboard.Target"] = target;
        public static void SetTargetProperty(Timeline element, string path) => element.Attached["Storyboard.TargetProperty"] = path;
        public static DependencyObject GetTarget(Timeline element) => element.GetAttached<DependencyObject>("Storyboard.Target");
        public static string GetTargetProperty(Timeline element) => element.GetAttached<string>("Storyboard.TargetProperty");

        /// <summary>
        /// Unlike Windows, nothing is applied to the targets and no time passes. The Completed
        /// queued through Dispatcher.Post fires whatever the Duration, BeginTime, RepeatBehavior or
        /// AutoReverse say.
        /// </summary>
        public void Begin()
        {
            lock (Begun) Begun.Add(this);
            Dispatcher.Post(RaiseCompleted);
        }

        /// <summary>
        /// In Windows, Stop ends the storyboard and keeps its Completed from being raised. This
        /// stub's Stop is empty, so a Completed already queued by Begin still fires.
        /// </summary>
        public void Stop() { }
    }

    public sealed class BeginStoryboard : DependencyObject
    {
        public Storyboard Storyboard { get; set; }
    }

    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public EasingFunctionBase EasingFunction { get; set; }
    }

    public class DoubleKeyFrame : DependencyObject
    {
        public KeyTime KeyTime { get; set; }
        public double Value { get; set; }
    }

    public sealed class EasingDoubleKeyFrame : DoubleKeyFrame { }
    public sealed class DoubleKeyFrameCollection : List<DoubleKeyFrame> { }

    public sealed class DoubleAnimationUsingKeyFrames : Timeline
    {
        public DoubleKeyFrameCollection KeyFrames { get; } = new DoubleKeyFrameCollection();
    }

    public class ObjectKeyFrame : DependencyObject
    {
        public KeyTime KeyTime { get; set; }
        public object Value { get; set; }
    }

    public sealed class DiscreteObjectKeyFrame : ObjectKeyFrame { }
    public sealed class ObjectKeyFrameCollection : List<ObjectKeyFrame> { }

    public sealed class ObjectAnimationUsingKeyFrames : Timeline
    {
        public ObjectKeyFrameCollection KeyFrames { get; } = new ObjectKeyFrameCollection();
    }
}
