// Stand-in for the Windows API (Windows.Storage.Streams and the stream/buffer extensions), not the real Windows
// Runtime: streams are System.IO streams; a random-access stream's input and output views keep their own position
// and leave the file open when they are disposed.
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Storage.Streams
{
    public enum UnicodeEncoding { Utf8, Utf16LE, Utf16BE }

    public interface IBuffer
    {
        uint Capacity { get; }
        uint Length { get; set; }
    }

    public sealed class Buffer : IBuffer
    {
        internal byte[] Data;
        public Buffer(uint capacity) { Data = new byte[capacity]; }
        internal Buffer(byte[] data) { Data = data; Length = (uint)data.Length; }
        public uint Capacity => (uint)Data.Length;
        public uint Length { get; set; }
    }

    public interface IInputStream : IDisposable { }
    public interface IOutputStream : IDisposable { }

    public interface IRandomAccessStream : IInputStream, IOutputStream
    {
        ulong Size { get; set; }
        ulong Position { get; }
        void Seek(ulong position);
        IInputStream GetInputStreamAt(ulong position);
        IOutputStream GetOutputStreamAt(ulong position);
    }

    public interface IRandomAccessStreamWithContentType : IRandomAccessStream
    {
        string ContentType { get; }
    }

    /// <summary>An input or output stream over a .NET stream (file views, sockets).</summary>
    public class StreamAdapter : IInputStream, IOutputStream
    {
        internal readonly Stream Base;
        readonly bool owns;
        public StreamAdapter(Stream stream, bool ownsStream = true) { Base = stream; owns = ownsStream; }
        public void Dispose() { if (owns) Base.Dispose(); }
    }

    /// <summary>A random-access stream over a file stream.</summary>
    public sealed class FileRandomAccessStream : StreamAdapter, IRandomAccessStreamWithContentType
    {
        readonly FileStream file;
        public FileRandomAccessStream(FileStream file) : base(file) { this.file = file; }
        public ulong Size { get => (ulong)file.Length; set => file.SetLength((long)value); }
        public ulong Position => (ulong)file.Position;
        public string ContentType => "application/octet-stream";
        public void Seek(ulong position) => file.Position = (long)position;
        public IInputStream GetInputStreamAt(ulong position) => new StreamAdapter(new ViewStream(file, (long)position), false);
        public IOutputStream GetOutputStreamAt(ulong position) => new StreamAdapter(new ViewStream(file, (long)position), false);
        internal Stream Stream => file;
    }

    /// <summary>A view on a shared stream with a position of its own.</summary>
    sealed class ViewStream : Stream
    {
        readonly Stream parent;
        long position;
        public ViewStream(Stream parent, long position) { this.parent = parent; this.position = position; }
        public override bool CanRead => true;
        public override bool CanSeek => true;
        public override bool CanWrite => true;
        public override long Length => parent.Length;
        public override long Position { get => position; set => position = value; }
        public override void Flush() => parent.Flush();
        public override long Seek(long offset, SeekOrigin origin)
            => position = origin == SeekOrigin.Begin ? offset : origin == SeekOrigin.Current ? position + offset : Length + offset;
        public override void SetLength(long value) => parent.SetLength(value);
        public override int Read(byte[] buffer, int offset, int count)
        {
            lock (parent) { parent.Position = position; int n = parent.Read(buffer, offset, count); position += n; return n; }
        }
        public override void Write(byte[] buffer, int offset, int count)
        {
            lock (parent) { parent.Position = position; parent.Write(buffer, offset, count); position += count; }
        }
    }

    public sealed class DataReaderLoadOperation : AsyncOperation<uint, object>, IAsyncOperation<uint>
    {
        internal DataReaderLoadOperation(Func<uint> work) : base((c, p) => Run(work).Task) { }
    }

    public sealed class DataWriterStoreOperation : AsyncOperation<uint, object>, IAsyncOperation<uint>
    {
        internal DataWriterStoreOperation(Func<uint> work) : base((c, p) => Run(work).Task) { }
    }

    public sealed class DataReader : IDisposable
    {
        IInputStream stream;
        readonly MemoryStream loaded = new MemoryStream();
        int consumed;

        public DataReader(IInputStream inputStream) { stream = inputStream; }
        /// <summary>A reader holding bytes already received (a datagram).</summary>
        internal DataReader(byte[] data) { loaded.Write(data, 0, data.Length); }

        public UnicodeEncoding UnicodeEncoding { get; set; }
        public uint UnconsumedBufferLength => (uint)(loaded.Length - consumed);

        /// <summary>Reads up to count bytes, fewer only at the end of the stream.</summary>
        public DataReaderLoadOperation LoadAsync(uint count) => new DataReaderLoadOperation(() =>
        {
            var source = ((StreamAdapter)stream).Base;
            var buffer = new byte[count];
            int total = 0, n;
            while (total < count && (n = source.Read(buffer, total, (int)count - total)) > 0) total += n;
            loaded.Write(buffer, 0, total);
            return (uint)total;
        });

        public void ReadBytes(byte[] value)
        {
            if (value.Length > UnconsumedBufferLength) throw new InvalidOperationException("Not enough data loaded.");
            Array.Copy(loaded.GetBuffer(), consumed, value, 0, value.Length);
            consumed += value.Length;
        }

        public IInputStream DetachStream() { var s = stream; stream = null; return s; }
        public void Dispose() { stream?.Dispose(); }
    }

    public sealed class DataWriter : IDisposable
    {
        IOutputStream stream;
        readonly MemoryStream pending = new MemoryStream();

        public DataWriter(IOutputStream outputStream) { stream = outputStream; }
        public UnicodeEncoding UnicodeEncoding { get; set; }

        public uint WriteString(string value)
        {
            var bytes = (UnicodeEncoding == UnicodeEncoding.Utf8 ? Encoding.UTF8
                : UnicodeEncoding == UnicodeEncoding.Utf16LE ? Encoding.Unicode : Encoding.BigEndianUnicode).GetBytes(value);
            pending.Write(bytes, 0, bytes.Length);
            return (uint)bytes.Length;
        }

        public void WriteBytes(byte[] value) => pending.Write(value, 0, value.Length);

        /// <summary>Writes what is pending in one write of the underlying stream.</summary>
        public DataWriterStoreOperation StoreAsync() => new DataWriterStoreOperation(() =>
        {
            var bytes = pending.ToArray();
            pending.SetLength(0);
            ((StreamAdapter)stream).Base.Write(bytes, 0, bytes.Length);
            return (uint)bytes.Length;
        });

        public IAsyncOperation<bool> FlushAsync() => AsyncOperation<bool, object>.Run(() => { ((StreamAdapter)stream).Base.Flush(); return true; });
        public IOutputStream DetachStream() { var s = stream; stream = null; return s; }
        public void Dispose() { stream?.Dispose(); }
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStreamExtensions
    {
        public static Stream AsStream(this IRandomAccessStream stream) => ((StreamAdapter)stream).Base;
        public static Stream AsStreamForRead(this IInputStream stream, int bufferSize) => ((StreamAdapter)stream).Base;
        public static Stream AsStreamForRead(this IInputStream stream) => ((StreamAdapter)stream).Base;
        public static Stream AsStreamForWrite(this IOutputStream stream) => ((StreamAdapter)stream).Base;
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        public static byte[] ToArray(this IBuffer source) => source.ToArray(0, (int)source.Length);
        public static byte[] ToArray(this IBuffer source, uint sourceIndex, int count)
        {
            var result = new byte[count];
            Array.Copy(((global::Windows.Storage.Streams.Buffer)source).Data, sourceIndex, result, 0, count);
            return result;
        }
        public static void CopyTo(this byte[] source, int sourceIndex, IBuffer destination, uint destinationIndex, int count)
        {
            Array.Copy(source, sourceIndex, ((global::Windows.Storage.Streams.Buffer)destination).Data, destinationIndex, count);
            if (destination.Length < destinationIndex + count) destination.Length = destinationIndex + (uint)count;
        }
    }
}
