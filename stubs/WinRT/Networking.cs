// Stand-in for the Windows API (Windows.Networking, Windows.Networking.Sockets, Windows.System.Threading.ThreadPool),
// not the real Windows Runtime: sockets are real ones, over System.Net.Sockets. A TCP socket connects to the first
// resolved address that answers and reads and writes through a NetworkStream; a UDP socket binds or connects a real
// socket, receives on a loop that raises MessageReceived and sends one datagram per DataWriter.StoreAsync. Failures carry
// the HRESULT of their Winsock error (a name that does not resolve: 0x80072AF9). Work items run on their own threads.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;

namespace Windows.Networking
{
    public sealed class HostName
    {
        /// <summary>A host name or an IP address; "" or text that is neither throws ArgumentException.</summary>
        public HostName(string hostName)
        {
            if (hostName == null) throw new ArgumentNullException(nameof(hostName));
            if (Uri.CheckHostName(hostName) == UriHostNameType.Unknown) throw new ArgumentException("Not a host name: \"" + hostName + "\"", nameof(hostName));
            DisplayName = hostName;
        }

        public string DisplayName { get; }
        public override string ToString() => DisplayName;
    }
}

namespace Windows.Networking.Sockets
{
    /// <summary>A socket failure with the HResult Windows gives it (0x8007xxxx for Winsock error xxxx).</summary>
    sealed class SocketFailureException : Exception
    {
        public SocketFailureException(string message, int hresult, Exception inner) : base(message, inner) { HResult = hresult; }
    }

    static class SocketSupport
    {
        public const int HostNotFound = unchecked((int)0x80072AF9);

        public static Exception Failure(SocketException e)
            => new SocketFailureException(e.Message, unchecked((int)0x80070000) | ((int)e.SocketErrorCode & 0xFFFF), e);

        /// <summary>A port number ("" is any port for a bind).</summary>
        public static int Port(string serviceName, bool emptyIsAny)
        {
            if (emptyIsAny && string.IsNullOrEmpty(serviceName)) return 0;
            if (!ushort.TryParse(serviceName, NumberStyles.None, CultureInfo.InvariantCulture, out var port))
                throw new ArgumentException("Not a port number: \"" + serviceName + "\"", nameof(serviceName));
            return port;
        }

        /// <summary>The addresses of a host; a name that does not resolve fails with HResult 0x80072AF9.</summary>
        public static async Task<IPAddress[]> Resolve(HostName host, CancellationToken cancel)
        {
            var name = host.DisplayName.Trim('[', ']');
            if (IPAddress.TryParse(name, out var literal)) return new[] { literal };
            IPAddress[] addresses;
            try { addresses = await Dns.GetHostAddressesAsync(name, cancel); }
            catch (SocketException e) { throw new SocketFailureException("No such host is known: " + name, HostNotFound, e); }
            if (addresses.Length == 0) throw new SocketFailureException("No such host is known: " + name, HostNotFound, null);
            return addresses;
        }

        public static HostName Address(EndPoint endPoint)
        {
            var address = ((IPEndPoint)endPoint).Address;
            return new HostName((address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address).ToString());
        }

        public static string PortOf(EndPoint endPoint) => ((IPEndPoint)endPoint).Port.ToString(CultureInfo.InvariantCulture);
    }

    public sealed class StreamSocketInformation
    {
        /// <summary>The peer's IP address and port once connected, null before.</summary>
        public HostName RemoteAddress { get; internal set; }
        public string RemotePort { get; internal set; }
    }

    /// <summary>A TCP client socket. Disposing it ends a pending connect (canceled) and a pending read (it throws).</summary>
    public sealed class StreamSocket : IDisposable
    {
        readonly CancellationTokenSource closing = new CancellationTokenSource();
        NetworkStream stream;
        StreamAdapter input, output;

        public StreamSocketInformation Information { get; } = new StreamSocketInformation();
        public IInputStream InputStream => input ?? throw new InvalidOperationException("The socket is not connected.");
        public IOutputStream OutputStream => output ?? throw new InvalidOperationException("The socket is not connected.");

        /// <summary>Resolves the host and connects to the first of its addresses that accepts.</summary>
        public IAsyncAction ConnectAsync(HostName remoteHostName, string remoteServiceName) => AsyncInfo.FromTask(async cancel =>
        {
            int port = SocketSupport.Port(remoteServiceName, false);
            using var both = CancellationTokenSource.CreateLinkedTokenSource(cancel, closing.Token);
            SocketException last = null;
            foreach (var address in await SocketSupport.Resolve(remoteHostName, both.Token))
            {
                var socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                try { await socket.ConnectAsync(new IPEndPoint(address, port), both.Token); }
                catch (SocketException e) { socket.Dispose(); last = e; continue; }
                catch { socket.Dispose(); throw; }
                lock (closing)
                {
                    if (closing.IsCancellationRequested) { socket.Dispose(); throw new OperationCanceledException(closing.Token); }
                    stream = new NetworkStream(socket, true);
                    input = new StreamAdapter(stream, false);
                    output = new StreamAdapter(stream, false);
                    Information.RemoteAddress = SocketSupport.Address(socket.RemoteEndPoint);
                    Information.RemotePort = SocketSupport.PortOf(socket.RemoteEndPoint);
                }
                return;
            }
            throw SocketSupport.Failure(last);
        });

        public void Dispose()
        {
            lock (closing)
            {
                closing.Cancel();
                stream?.Dispose();
            }
        }
    }

    public sealed class DatagramSocketInformation
    {
        /// <summary>The connected peer's IP address and port, null before ConnectAsync.</summary>
        public HostName RemoteAddress { get; internal set; }
        public string RemotePort { get; internal set; }
    }

    public sealed class DatagramSocketMessageReceivedEventArgs
    {
        readonly byte[] data;
        internal DatagramSocketMessageReceivedEventArgs(byte[] data, EndPoint from)
        {
            this.data = data;
            RemoteAddress = SocketSupport.Address(from);
            RemotePort = SocketSupport.PortOf(from);
        }

        /// <summary>The IP address and port the datagram came from.</summary>
        public HostName RemoteAddress { get; }
        public string RemotePort { get; }

        /// <summary>A reader already holding the whole datagram.</summary>
        public DataReader GetDataReader() => new DataReader(data);
    }

    /// <summary>A UDP socket: bound or connected, it receives on a loop; its output stream sends one datagram per write.</summary>
    public sealed class DatagramSocket : IDisposable
    {
        readonly object gate = new object();
        Socket socket;
        bool receiving;
        volatile bool disposed;

        public DatagramSocket() { OutputStream = new StreamAdapter(new DatagramOutput(this), false); }

        public event TypedEventHandler<DatagramSocket, DatagramSocketMessageReceivedEventArgs> MessageReceived;
        public DatagramSocketInformation Information { get; } = new DatagramSocketInformation();
        public IOutputStream OutputStream { get; }

        /// <summary>Binds 0.0.0.0:port (no address reuse) and starts receiving.</summary>
        public IAsyncAction BindServiceNameAsync(string localServiceName) => AsyncInfo.Run(() =>
        {
            int port = SocketSupport.Port(localServiceName, true);
            lock (gate)
            {
                if (disposed) throw new ObjectDisposedException(nameof(DatagramSocket));
                if (socket != null) throw new InvalidOperationException("The socket is already bound or connected.");
                var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                try { s.Bind(new IPEndPoint(IPAddress.Any, port)); }
                catch (SocketException e) { s.Dispose(); throw SocketSupport.Failure(e); }
                socket = s;
                StartReceiving();
            }
        });

        /// <summary>Sets the peer of a bound socket (keeping its port), or of a new one on a free port.</summary>
        public IAsyncAction ConnectAsync(HostName remoteHostName, string remoteServiceName) => AsyncInfo.FromTask(async cancel =>
        {
            int port = SocketSupport.Port(remoteServiceName, false);
            var addresses = await SocketSupport.Resolve(remoteHostName, cancel);
            Socket s;
            lock (gate)
            {
                if (disposed) throw new ObjectDisposedException(nameof(DatagramSocket));
                var family = socket?.AddressFamily ?? addresses[0].AddressFamily;
                var address = Array.Find(addresses, a => a.AddressFamily == family)
                    ?? throw new SocketFailureException("No address of the socket's family.", SocketSupport.HostNotFound, null);
                s = socket ??= new Socket(family, SocketType.Dgram, ProtocolType.Udp);
                try { s.Connect(new IPEndPoint(address, port)); }
                catch (SocketException e) { throw SocketSupport.Failure(e); }
                Information.RemoteAddress = SocketSupport.Address(s.RemoteEndPoint);
                Information.RemotePort = SocketSupport.PortOf(s.RemoteEndPoint);
                StartReceiving();
            }
        });

        void StartReceiving()
        {
            if (receiving) return;
            receiving = true;
            var s = socket;
            Task.Run(async () =>
            {
                var buffer = new byte[65536];
                while (!disposed)
                {
                    SocketReceiveFromResult received;
                    try
                    {
                        var any = new IPEndPoint(s.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
                        received = await s.ReceiveFromAsync(new ArraySegment<byte>(buffer), SocketFlags.None, any);
                    }
                    catch (SocketException) when (!disposed) { continue; } // an ICMP error reported on a connected socket
                    catch (Exception) { return; }
                    var data = new byte[received.ReceivedBytes];
                    Array.Copy(buffer, data, data.Length);
                    try { MessageReceived?.Invoke(this, new DatagramSocketMessageReceivedEventArgs(data, received.RemoteEndPoint)); }
                    catch (Exception) { }
                }
            });
        }

        internal void Send(byte[] buffer, int offset, int count)
        {
            var s = socket;
            if (disposed) throw new ObjectDisposedException(nameof(DatagramSocket));
            if (s == null || !s.Connected) throw new InvalidOperationException("The socket is not connected.");
            try { s.Send(buffer, offset, count, SocketFlags.None); }
            catch (SocketException e) { throw SocketSupport.Failure(e); }
        }

        /// <summary>Closes the socket: the receive loop ends and the port is free again.</summary>
        public void Dispose()
        {
            lock (gate)
            {
                disposed = true;
                socket?.Dispose();
            }
        }
    }

    /// <summary>The output of a datagram socket: each write is one datagram to the connected peer.</summary>
    sealed class DatagramOutput : Stream
    {
        readonly DatagramSocket owner;
        public DatagramOutput(DatagramSocket owner) { this.owner = owner; }
        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => owner.Send(buffer, offset, count);
    }
}

namespace Windows.System.Threading
{
    public delegate void WorkItemHandler(IAsyncAction operation);

    public static class ThreadPool
    {
        /// <summary>Runs the handler on a thread of its own (a long-running task); the action completes when it returns.</summary>
        public static IAsyncAction RunAsync(WorkItemHandler handler)
        {
            AsyncOperation<object, object> operation = null;
            operation = new AsyncOperation<object, object>((cancel, progress) => Task.Factory.StartNew(() =>
            {
                handler(operation);
                return (object)null;
            }, cancel, TaskCreationOptions.LongRunning, TaskScheduler.Default), startNow: false);
            var started = operation.Task;
            return operation;
        }
    }
}
