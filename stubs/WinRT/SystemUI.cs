// Stand-in for the Windows API (pickers, clipboard, view state, toasts, XML DOM, message dialogs), not the real
// Windows Runtime: no system UI is shown; the host (or a test) sets what the user picks through the public static
// "host hook" members, and the stand-in records what the code asked.
using System;
using System.Collections.Generic;
using Windows.Data.Xml.Dom;
using Windows.Foundation;
using Windows.Storage;
using SysXml = System.Xml;

namespace Windows.Storage.Pickers
{
    public enum PickerLocationId { ComputerFolder, PicturesLibrary }
    public enum PickerViewMode { List, Thumbnail }

    public sealed class FileOpenPicker
    {
        /// <summary>Host hook: paths of the files the next picks give, in order (none queued = the user cancels).</summary>
        public static readonly Queue<string> Queue = new Queue<string>();
        /// <summary>Host hook: the last picker shown (its filter, location and view as the code set them).</summary>
        public static FileOpenPicker Last;

        public IList<string> FileTypeFilter { get; } = new List<string>();
        public PickerLocationId SuggestedStartLocation { get; set; }
        public PickerViewMode ViewMode { get; set; }

        /// <summary>The next queued file, or null; never throws.</summary>
        public IAsyncOperation<StorageFile> PickSingleFileAsync() => AsyncInfo.Run(() =>
        {
            Last = this;
            lock (Queue) return Queue.Count == 0 ? null : File(Queue.Dequeue());
        });

        /// <summary>Every queued file (empty when none); never throws.</summary>
        public IAsyncOperation<IReadOnlyList<StorageFile>> PickMultipleFilesAsync() => AsyncInfo.Run<IReadOnlyList<StorageFile>>(() =>
        {
            Last = this;
            var files = new List<StorageFile>();
            lock (Queue) while (Queue.Count > 0) { var f = File(Queue.Dequeue()); if (f != null) files.Add(f); }
            return files;
        });

        static StorageFile File(string path) => string.IsNullOrEmpty(path) ? null : new StorageFile(StoragePath.Normalize(path));
    }
}

namespace Windows.ApplicationModel.DataTransfer
{
    public sealed class DataPackage
    {
        internal string Text;
        public void SetText(string value) { Text = value; }
    }

    public sealed class DataPackageView
    {
        readonly string text;
        internal DataPackageView(string text) { this.text = text; }
        public bool Contains(string formatId) => formatId == StandardDataFormats.Text && text != null;
        /// <summary>The text; throws when the clipboard holds none, as Windows does.</summary>
        public IAsyncOperation<string> GetTextAsync() => AsyncInfo.Run(() => text ?? throw new InvalidOperationException("The clipboard holds no text."));
    }

    public static class StandardDataFormats
    {
        public static string Text => "Text";
    }

    /// <summary>An in-memory clipboard.</summary>
    public static class Clipboard
    {
        /// <summary>Host hook: the clipboard's text (null = empty).</summary>
        public static string Text;
        /// <summary>Host hook: how many times Flush was called.</summary>
        public static int Flushes;

        public static void SetContent(DataPackage content) { Text = content?.Text; }
        public static DataPackageView GetContent() => new DataPackageView(Text);
        public static void Flush() { Flushes++; }
    }
}

namespace Windows.UI.ViewManagement
{
    public enum ApplicationViewState { FullScreenLandscape, Filled, Snapped, FullScreenPortrait }

    /// <summary>The view is never snapped.</summary>
    public static class ApplicationView
    {
        public static ApplicationViewState Value => ApplicationViewState.FullScreenLandscape;
        public static bool TryUnsnap() => true;
    }
}

namespace Windows.Data.Xml.Dom
{
    /// <summary>A document parsed by System.Xml.</summary>
    public sealed class XmlDocument
    {
        readonly SysXml.XmlDocument doc = new SysXml.XmlDocument();
        public void LoadXml(string xml) => doc.LoadXml(xml);
        public string GetXml() => doc.OuterXml;
    }
}

namespace Windows.UI.Notifications
{
    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content) { Content = content; }
        public XmlDocument Content { get; }
    }

    public static class ToastNotificationManager
    {
        public static ToastNotifier CreateToastNotifier() => new ToastNotifier();
    }

    public sealed class ToastNotifier
    {
        /// <summary>Host hook: the XML of each toast shown, in order.</summary>
        public static readonly List<string> Shown = new List<string>();

        internal ToastNotifier() { }
        public void Show(ToastNotification notification) { lock (Shown) Shown.Add(notification.Content.GetXml()); }
    }
}

namespace Windows.UI.Popups
{
    public delegate void UICommandInvokedHandler(IUICommand command);

    public interface IUICommand
    {
        string Label { get; }
        UICommandInvokedHandler Invoked { get; }
    }

    public sealed class UICommand : IUICommand
    {
        public UICommand(string label, UICommandInvokedHandler action = null) { Label = label; Invoked = action; }
        public string Label { get; }
        public UICommandInvokedHandler Invoked { get; }
    }

    public sealed class MessageDialog
    {
        /// <summary>Host hook: the index of the command the user picks (default 0).</summary>
        public static int HostChoice;
        /// <summary>Host hook: each dialog shown, in order.</summary>
        public static readonly List<MessageDialog> Shown = new List<MessageDialog>();

        public MessageDialog(string content, string title) { Content = content; Title = title; }
        public string Content { get; }
        public string Title { get; }
        public IList<IUICommand> Commands { get; } = new List<IUICommand>();
        public uint DefaultCommandIndex { get; set; }

        /// <summary>Completes with the host-chosen command (a "Close" command when there are none), after its handler ran.</summary>
        public IAsyncOperation<IUICommand> ShowAsync() => AsyncInfo.Run(() =>
        {
            lock (Shown) Shown.Add(this);
            var command = Commands.Count == 0 ? new UICommand("Close") : Commands[Math.Min(Math.Max(HostChoice, 0), Commands.Count - 1)];
            command.Invoked?.Invoke(command);
            return command;
        });
    }
}
