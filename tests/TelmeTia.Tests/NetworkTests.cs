using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Windows.UI.Xaml.Controls;

using static TelmeTia.Tests.Engine;

namespace TelmeTia.Tests;

public class NetworkTests
{

    /// <summary>
    /// Polls the engine until the frame's list of evaluated scripts holds one equal to the whole
    /// script, not merely containing it, giving up after ms milliseconds (5000 by default); tests
    /// assert the returned flag is true.
    /// </summary>
    internal static bool Answered(Engine engine, WebView frame, string script, int ms = 5000) => engine.WaitFor(() => Engine.Evals(frame).Contains(script), ms);

    /// <summary>
    /// Binds to port 0 so the OS picks a free IPv4 loopback port; the socket is disposed on return,
    /// so the port is unbound again and the caller can bind it or use it as a port nobody listens
    /// on.
    /// </summary>
    static int FreePort(SocketType type)
    {
        using var s = new Socket(AddressFamily.InterNetwork, type, type == SocketType.Stream ? ProtocolType.Tcp : ProtocolType.Udp);
        s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        return ((IPEndPoint)s.LocalEndPoint).Port;
    }

    /// <summary>An HTTP server on 127.0.0.1 (jobs 0.10) recording each request; it stops after 20 s at the latest.</summary>
    internal sealed class Server : IDisposable
    {
        readonly HttpListener listener = new();
        /// <summary>
        /// One-shot timer that disposes the server 20 s after construction, so the accept loop ends
        /// even if a test never disposes it.
        /// </summary>
        readonly Timer stop;
        public readonly string Url;
        /// <summary>
        /// Requests in arrival order, each enqueued before its answer is written, so a test that
        /// has seen its callback can dequeue the matching request; Count reflects only items not
        /// yet taken out.
        /// </summary>
        public readonly ConcurrentQueue<(string Method, string Path, string Type, string Cookie, string UserAgent, WebHeaderCollection Headers, byte[] Body, string Query)> Seen = new();
        /// <summary>What /update answers (switchable); null answers 404.</summary>
        public volatile string Update;
        /// <summary>
        /// 1 MiB (1 &lt;&lt; 20 = 1048576 bytes, the size the download test expects) where byte i
        /// is the low 8 bits of i*7, e.g. i = 40 gives 280 &amp; 255 = 24, so a shifted or
        /// truncated copy fails the comparison.
        /// </summary>
        public readonly byte[] File = Enumerable.Range(0, 1 << 20).Select(i => (byte)(i * 7)).ToArray();
        /// <summary>
        /// The JPEG start marker FF D8 and end marker FF D9 around three other bytes; served at
        /// /a.jpg and uploaded as a file by the multipart test.
        /// </summary>
        public readonly byte[] Jpeg = { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 };

        public Server()
        {
            // The port was just released by FreePort; the trailing slash is required for an
            // HttpListener prefix and lets tests append paths such as "hello".
            Url = "http://127.0.0.1:" + FreePort(SocketType.Stream) + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // A period of Timeout.Infinite makes the timer fire only once.
            stop = new Timer(_ => Dispose(), null, 20000, Timeout.Infinite);
            // Serves requests one at a time on a pool thread until the listener stops; closing it
            // makes GetContextAsync throw, which ends the loop.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext c;
                    try { c = await listener.GetContextAsync(); } catch { return; }
                    var q = c.Request;
                    using var body = new MemoryStream();
                    // Reads the whole request body before answering, so /echo can return it and
                    // Seen keeps it.
                    q.InputStream.CopyTo(body);
                    var headers = new WebHeaderCollection();
                    // Copies each header into a standalone collection kept with the request; the
                    // upload test reads its custom "file" header from it.
                    foreach (string key in q.Headers) headers[key] = q.Headers[key];
                    Seen.Enqueue((q.HttpMethod, q.Url.AbsolutePath, q.ContentType, q.Headers["Cookie"], q.UserAgent, headers, body.ToArray(), q.Url.Query));
                    // Chooses the body by path; null means no known resource and becomes a 404
                    // below, as does /update while Update is null.
                    var answer = q.Url.AbsolutePath switch
                    {
                        "/hello" => Encoding.UTF8.GetBytes("hello world"),
                        "/echo" => body.ToArray(),
                        "/file.bin" => File,
                        "/a.jpg" => Jpeg,
                        "/up" or "/created" => Encoding.UTF8.GetBytes("OK"),
                        "/update" => Update == null ? null : Encoding.UTF8.GetBytes(Update),
                        _ => null,
                    };
                    // Only /hello sets a cookie, so the first XmlHttp test can check that it is
                    // stored and sent back on a later request.
                    if (q.Url.AbsolutePath == "/hello") c.Response.AppendHeader("Set-Cookie", "sid=abc; Path=/");
                    // Example: /created gives 201 with "OK", an unknown path such as /404 gives
                    // 404, any other known path gives 200.
                    c.Response.StatusCode = answer == null ? 404 : q.Url.AbsolutePath == "/created" ? 201 : 200;
                    // A 404 still sends an explicit zero Content-Length and an empty body.
                    answer ??= Array.Empty<byte>();
                    c.Response.ContentLength64 = answer.Length;
                    // Errors while writing or closing, e.g. from a client that already gave up,
                    // are ignored so the loop keeps serving.
                    try { c.Response.OutputStream.Write(answer); c.Response.Close(); } catch { }
                }
            });
        }

        /// <summary>
        /// Can run twice, once from the timer and once from using; errors from closing an already
        /// closed listener are swallowed.
        /// </summary>
        public void Dispose() { stop.Dispose(); try { listener.Close(); } catch { } }
    }

    /// <summary>
    /// Drives uexXmlHttpMgr through a GET, a form POST, a reopened id, a JSON body, an empty POST
    /// and two multipart uploads, all answered by Server's fixed or echo paths.
    /// </summary>
    [Fact]
    public void XmlHttpGetsAndPostsTextFormsAndFilesAndRefusesAnOpenId()
    {
        using var server = new Server();
        using var engine = new Engine();
        var root = engine.Root;
        var file = Path.Combine(engine.Ls, "f.txt");
        File.WriteAllText(file, "file text");

        // Arguments are joined with "&&" after the id; send then issues the request opened for
        // that id.
        engine.Send(root, "uex://uexXmlHttpMgr.open/?x1&&GET&&" + server.Url + "hello&&0");
        engine.Send(root, "uex://uexXmlHttpMgr.send/?x1");
        // The second callback argument is 1 here, against -1 for the failed request in the next
        // test, followed by the response text.
        Assert.True(Answered(engine, root, Cb("uexXmlHttpMgr.onData", "\"x1\",1,\"hello world\"")));
        Assert.True(server.Seen.TryDequeue(out var get));
        // The request carries a fixed Internet Explorer 10 style User-Agent string.
        Assert.Equal(("GET", "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.2; WOW64; Trident/6.0)"), (get.Method, get.UserAgent));
        // The Set-Cookie from /hello has been written to the cookie file in the local folder as
        // one semicolon separated line that starts with host, path, name and value.
        Assert.Equal("127.0.0.1;/;sid;abc;01/01/0001 00:00:00;False\r\n", File.ReadAllText(Path.Combine(engine.Ls, "tellarocookies.txt")));

        // Lowercase "post" is accepted and sent as POST, as the assertion on form.Method shows.
        engine.Send(root, "uex://uexXmlHttpMgr.open/?x2&&post&&" + server.Url + "echo&&3000");
        engine.Send(root, "uex://uexXmlHttpMgr.setPostData/?x2&&0&&name&&bob");
        engine.Send(root, "uex://uexXmlHttpMgr.setPostData/?x2&&0&&age&&7");
        // A value holding non-ASCII characters, a space and the separators = and &, to test form
        // encoding.
        engine.Send(root, "uex://uexXmlHttpMgr.setPostData/?x2&&0&&city&&北京 a=b&c");
        engine.Send(root, "uex://uexXmlHttpMgr.send/?x2");
        // Fields are form-encoded in the order given: UTF-8 bytes become %XX, the space becomes +,
        // and = and & become %3D and %26, so the value cannot split into extra fields.
        Assert.True(Answered(engine, root, Cb("uexXmlHttpMgr.onData", "\"x2\",1,\"name=bob&age=7&city=%E5%8C%97%E4%BA%AC+a%3Db%26c\"")));
        Assert.True(server.Seen.TryDequeue(out var form));
        // The cookie stored from /hello is sent back on this later request to the same host.
        Assert.Equal(("POST", "application/x-www-form-urlencoded", "sid=abc"), (form.Method, form.Type, form.Cookie));

        // x2 stays registered after its request completed, so opening it again is refused with
        // error 1250101.
        engine.Send(root, "uex://uexXmlHttpMgr.open/?x2&&GET&&" + server.Url + "hello&&0");
        Assert.Contains(Cb("uexWidgetOne.cbError", "\"x2\",\"1250101\",\"uexXmlHttpMgr.open参数错误\""), Engine.Evals(root));

        engine.Send(root, "uex://uexXmlHttpMgr.open/?x3&&POST&&" + server.Url + "echo&&0");
        // The header set for x3 becomes the request's Content-Type, and setBody sends its raw text
        // instead of form fields.
        engine.Send(root, "uex://uexXmlHttpMgr.setHeaders/?x3&&{\"Content-type\":\"application/json\"}");
        engine.Send(root, "uex://uexXmlHttpMgr.setBody/?x3&&{\"a\":1}");
        engine.Send(root, "uex://uexXmlHttpMgr.send/?x3");
        // Quotes in the echoed JSON come back backslash-escaped inside the callback's string
        // argument.
        Assert.True(Answered(engine, root, Cb("uexXmlHttpMgr.onData", "\"x3\",1,\"{\\\"a\\\":1}\"")));
        Assert.True(server.Seen.TryDequeue(out var json));
        Assert.Equal(("application/json", "{\"a\":1}"), (json.Type, Encoding.UTF8.GetString(json.Body)));

        // A POST with neither post data nor a body still succeeds, with an empty request body and
        // an empty answer.
        engine.Send(root, "uex://uexXmlHttpMgr.open/?x5&&POST&&" + server.Url + "echo&&0");
        engine.Send(root, "uex://uexXmlHttpMgr.send/?x5");
        Assert.True(Answered(engine, root, Cb("uexXmlHttpMgr.onData", "\"x5\",1,\"\"")));
        Assert.True(server.Seen.TryDequeue(out var empty));
        Assert.Equal(("POST", 0), (empty.Method, empty.Body.Length));

        engine.Send(root, "uex://uexXmlHttpMgr.open/?x4&&POST&&" + server.Url + "echo&&0");
        engine.Send(root, "uex://uexXmlHttpMgr.setPostData/?x4&&0&&k&&v");
        // A type 1 field sends the file at that path; with one present the request is multipart,
        // as x6 with a single file field shows too.
        engine.Send(root, "uex://uexXmlHttpMgr.setPostData/?x4&&1&&doc&&" + file);
        engine.Send(root, "uex://uexXmlHttpMgr.send/?x4");
        // Waits for the request itself rather than a callback, because the multipart body is
        // checked first.
        Assert.True(engine.WaitFor(() => server.Seen.Count > 0));
        Assert.True(server.Seen.TryDequeue(out var multi));
        // "boundary=" is 9 characters long, so the substring starts right after it.
        var boundary = multi.Type.Substring(multi.Type.IndexOf("boundary=") + 9);
        // The boundary is 27 dashes followed by 32 lowercase hex digits.
        Assert.Matches("^multipart/form-data; boundary=-{27}[0-9a-f]{32}$", multi.Type);
        // Part headers have no space after their colons, each part body ends with CRLF and the
        // closing delimiter adds a trailing "--"; the file part takes its filename from the path
        // and is labelled text/plain.
        Assert.Equal("--" + boundary + "\r\nContent-Disposition:form-data;name=\"k\"\r\n\r\nv\r\n--" + boundary +
            "\r\nContent-Disposition:form-data;name=\"doc\";filename=\"f.txt\"\r\nContent-Type:text/plain\r\n\r\nfile text\r\n--" + boundary + "--\r\n",
            Encoding.UTF8.GetString(multi.Body));
        // Only the start of this callback is matched, because the echoed body holds the random
        // boundary.
        Assert.True(engine.WaitFor(() => Engine.Evals(root).Any(e => e.Contains("uexXmlHttpMgr.onData(\"x4\",1,"))));

        // The file is written with the server's JPEG bytes so the posted body can be compared byte
        // for byte.
        File.WriteAllBytes(Path.Combine(engine.Ls, "b.jpg"), server.Jpeg);
        engine.Send(root, "uex://uexXmlHttpMgr.open/?x6&&POST&&" + server.Url + "up&&0");
        engine.Send(root, "uex://uexXmlHttpMgr.setPostData/?x6&&1&&img&&" + Path.Combine(engine.Ls, "b.jpg"));
        engine.Send(root, "uex://uexXmlHttpMgr.send/?x6");
        Assert.True(engine.WaitFor(() => server.Seen.Count > 0));
        Assert.True(server.Seen.TryDequeue(out var image));
        boundary = image.Type.Substring(image.Type.IndexOf("boundary=") + 9);
        // Binary content is also labelled text/plain, and its bytes, 0xFF included, appear
        // unchanged between the part header and the closing boundary.
        Assert.Equal(Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition:form-data;name=\"img\";filename=\"b.jpg\"\r\nContent-Type:text/plain\r\n\r\n")
            .Concat(server.Jpeg).Concat(Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n")), image.Body);
    }

    /// <summary>
    /// A path Server does not know gets a 404; the callback carries -1 and the status message text
    /// instead of a body.
    /// </summary>
    [Fact]
    public void XmlHttpAnswersTheErrorStatusForAFailedStatus()
    {
        using var server = new Server();
        using var engine = new Engine();
        var root = engine.Root;
        engine.Send(root, "uex://uexXmlHttpMgr.open/?x1&&GET&&" + server.Url + "404&&0");
        engine.Send(root, "uex://uexXmlHttpMgr.send/?x1");
        Assert.True(Answered(engine, root, Cb("uexXmlHttpMgr.onData", "\"x1\",-1,\"Response status code does not indicate success: 404 (Not Found).\"")));
        // Exactly one request reaches the server, so the failure is answered without a retry.
        Assert.Single(server.Seen);
    }

    /// <summary>
    /// dataType 0 sends the text as it is; dataType 1 sends sixteen binary digits packed eight per
    /// byte, 01101000 = 0x68 'h' and 01101001 = 0x69 'i', so the peer receives "hi".
    /// </summary>
    [Theory]
    [InlineData("0", "hello", "hello")]
    [InlineData("1", "0110100001101001", "hi")]
    public async Task TcpSocketConnectsSendsReceivesAndCloses(string dataType, string data, string wire)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        var got = new MemoryStream();
        // The peer accepts one client, echoes each chunk back and records it in got; it yields
        // true only if the client closes its end before the 10 s timeout, and it stops the
        // listener in every case.
        var eof = Task.Run(async () =>
        {
            using var timeout = new CancellationTokenSource(10000);
            try
            {
                using var peer = await listener.AcceptTcpClientAsync(timeout.Token);
                var stream = peer.GetStream();
                var buffer = new byte[4096];
                int n;
                while ((n = await stream.ReadAsync(buffer, timeout.Token)) > 0)
                {
                    // got is also read by the test thread, so both sides lock it.
                    lock (got) got.Write(buffer, 0, n);
                    await stream.WriteAsync(buffer.AsMemory(0, n), timeout.Token);
                }
                return true;
            }
            catch { return false; }
            finally { listener.Stop(); }
        });
        using var engine = new Engine();
        var root = engine.Root;
        engine.Send(root, "uex://uexSocketMgr.createTCPSocket/?t1&&" + dataType);
        Assert.Contains(Cb("uexSocketMgr.cbCreateTCPSocket", "\"t1\",2,0"), Engine.Evals(root));
        // Creating the same id a second time is refused with result 1.
        engine.Send(root, "uex://uexSocketMgr.createTCPSocket/?t1");
        Assert.Contains(Cb("uexSocketMgr.cbCreateTCPSocket", "\"t1\",2,1"), Engine.Evals(root));

        engine.Send(root, "uex://uexSocketMgr.setTimeOut/?t1&&3000");
        // Setting the address starts the connect; the outcome arrives later as cbConnected.
        engine.Send(root, "uex://uexSocketMgr.setInetAddressAndPort/?t1&&127.0.0.1&&" + port);
        Assert.True(Answered(engine, root, Cb("uexSocketMgr.cbConnected", "\"t1\",2,0")));
        engine.Send(root, "uex://uexSocketMgr.sendData/?t1&&" + data);
        Assert.True(Answered(engine, root, Cb("uexSocketMgr.cbSendData", "\"t1\",2,0")));
        // Received data is reported with a "{host:port}" prefix naming the sender, and for
        // dataType 1 as the same digit string that was sent.
        Assert.True(Answered(engine, root, Cb("uexSocketMgr.onData", "\"t1\",\"{127.0.0.1:" + port + "}" + data + "\"")));
        lock (got) Assert.Equal(wire, Encoding.UTF8.GetString(got.ToArray()));

        // Closing must evaluate no callback, and the peer must read end-of-stream within 3 s.
        int before = Engine.Evals(root).Count;
        engine.Send(root, "uex://uexSocketMgr.closeSocket/?t1");
        Assert.True(await eof.WaitAsync(TimeSpan.FromSeconds(3)));
        Assert.Equal(before, Engine.Evals(root).Count);
    }

    /// <summary>
    /// Three ways a TCP connect fails, each answered by cbConnected with result 1: a name that
    /// cannot resolve, a port with no listener, and a listener whose queue is full so the connect
    /// waits until the socket's timeout.
    /// </summary>
    [Fact]
    public void TcpConnectToAnUnknownHostARefusedPortOrTimingOutAnswersFailure()
    {
        using var engine = new Engine();
        var root = engine.Root;
        engine.Send(root, "uex://uexSocketMgr.createTCPSocket/?t1");
        engine.Send(root, "uex://uexSocketMgr.setInetAddressAndPort/?t1&&no-such-host.invalid&&80");
        Assert.True(Answered(engine, root, Cb("uexSocketMgr.cbConnected", "\"t1\",2,1"), 10000));

        engine.Send(root, "uex://uexSocketMgr.createTCPSocket/?t2");
        // FreePort returns a port nobody listens on, so this connect is refused.
        engine.Send(root, "uex://uexSocketMgr.setInetAddressAndPort/?t2&&127.0.0.1&&" + FreePort(SocketType.Stream));
        Assert.True(Answered(engine, root, Cb("uexSocketMgr.cbConnected", "\"t2\",2,1")));

        // A listener with a full queue that never accepts: the next connect waits until the timeout.
        using var full = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        full.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        // With a backlog of 0, the three pending connects below take up the queue.
        full.Listen(0);
        var queued = Enumerable.Range(0, 3).Select(_ => new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)).ToList();
        foreach (var q in queued) _ = q.ConnectAsync(full.LocalEndPoint);
        engine.Send(root, "uex://uexSocketMgr.createTCPSocket/?t3");
        // A 300 ms timeout keeps the wait well inside Answered's default 5 s.
        engine.Send(root, "uex://uexSocketMgr.setTimeOut/?t3&&300");
        engine.Send(root, "uex://uexSocketMgr.setInetAddressAndPort/?t3&&127.0.0.1&&" + ((IPEndPoint)full.LocalEndPoint).Port);
        Assert.True(Answered(engine, root, Cb("uexSocketMgr.cbConnected", "\"t3\",2,1")));
        // A failed connect releases the id, so creating t3 again succeeds with result 0 and is the
        // last script evaluated.
        engine.Send(root, "uex://uexSocketMgr.createTCPSocket/?t3");
        Assert.Equal(Cb("uexSocketMgr.cbCreateTCPSocket", "\"t3\",2,0"), Engine.Evals(root).Last());
        queued.ForEach(q => q.Dispose());
    }

    /// <summary>
    /// A UDP socket binds a chosen local port, reports a datagram before any peer is set, then
    /// connects to an echo peer, sends, receives the echo and is closed so its port can be bound
    /// again.
    /// </summary>
    [Fact]
    public async Task UdpSocketBindsConnectsSendsAndReceives()
    {
        using var peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        // q is the echo peer's port; local is the port the engine's socket will bind.
        int q = ((IPEndPoint)peer.Client.LocalEndPoint).Port, local = FreePort(SocketType.Dgram);
        // Returns the first datagram to its sender and yields its text and the sender's port, or
        // (null, 0) after 10 s.
        var echo = Task.Run(async () =>
        {
            using var timeout = new CancellationTokenSource(10000);
            try
            {
                var r = await peer.ReceiveAsync(timeout.Token);
                await peer.SendAsync(r.Buffer, r.RemoteEndPoint, timeout.Token);
                return (Encoding.UTF8.GetString(r.Buffer), r.RemoteEndPoint.Port);
            }
            catch { return (null, 0); }
        });
        using var engine = new Engine();
        var root = engine.Root;
        // The first create binds local and answers 0; the second create with the same id is
        // refused with 1 even though it names another port.
        engine.Send(root, "uex://uexSocketMgr.createUDPSocket/?u1&&" + local + "&&0");
        Assert.True(Answered(engine, root, Cb("uexSocketMgr.cbCreateUDPSocket", "\"u1\",2,0")));
        engine.Send(root, "uex://uexSocketMgr.createUDPSocket/?u1&&" + FreePort(SocketType.Dgram));
        Assert.True(Answered(engine, root, Cb("uexSocketMgr.cbCreateUDPSocket", "\"u1\",2,1")));
        using (var early = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        {
            // Data from any sender is reported as soon as the socket is bound, before
            // setInetAddressAndPort, with the sender's port in the prefix.
            early.Send(Encoding.UTF8.GetBytes("early"), new IPEndPoint(IPAddress.Loopback, local));
            Assert.True(Answered(engine, root, Cb("uexSocketMgr.onData", "\"u1\",\"{127.0.0.1:" + ((IPEndPoint)early.Client.LocalEndPoint).Port + "}early\"")));
        }

        engine.Send(root, "uex://uexSocketMgr.setInetAddressAndPort/?u1&&127.0.0.1&&" + q);
        Assert.True(Answered(engine, root, Cb("uexSocketMgr.cbConnected", "\"u1\",2,0")));
        engine.Send(root, "uex://uexSocketMgr.sendData/?u1&&ping");
        Assert.True(Answered(engine, root, Cb("uexSocketMgr.cbSendData", "\"u1\",2,0")));
        // The echo peer saw "ping" coming from local, so the engine sends from the socket it
        // bound.
        Assert.Equal(("ping", local), await echo.WaitAsync(TimeSpan.FromSeconds(3)));
        Assert.True(Answered(engine, root, Cb("uexSocketMgr.onData", "\"u1\",\"{127.0.0.1:" + q + "}ping\"")));

        engine.Send(root, "uex://uexSocketMgr.closeSocket/?u1");
        // Binding local again succeeds only if closeSocket released the port.
        using var again = new UdpClient(new IPEndPoint(IPAddress.Loopback, local));
    }

    /// <summary>
    /// Downloads Server's 1 MiB file to a path under the local folder and checks its onStatus
    /// callbacks and the written bytes.
    /// </summary>
    [Fact]
    public void DownloadFillsTheLocalFileReportingProgressAndItsEnd()
    {
        using var server = new Server();
        using var engine = new Engine();
        var root = engine.Root;
        engine.Send(root, "uex://uexDownloaderMgr.createDownloader/?d1");
        Assert.Contains(Cb("uexDownloaderMgr.cbCreateDownloader", "\"d1\",2,0"), Engine.Evals(root));
        engine.Send(root, "uex://uexDownloaderMgr.createDownloader/?d1");
        Assert.Contains(Cb("uexDownloaderMgr.cbCreateDownloader", "\"d1\",2,1"), Engine.Evals(root));

        engine.Send(root, "uex://uexDownloaderMgr.download/?d1&&" + server.Url + "file.bin&&/dl/file.bin&&0");
        // Arguments are id, total size 1048576, percent 100 and a status value; value 1 must
        // appear exactly once, and value 0 must also arrive.
        var done = Cb("uexDownloaderMgr.onStatus", "\"d1\",1048576,100,1");
        Assert.True(Answered(engine, root, done));
        Assert.Single(Engine.Evals(root), done);
        Assert.True(Answered(engine, root, Cb("uexDownloaderMgr.onStatus", "\"d1\",1048576,100,0")));
        // The destination "/dl/file.bin" resolves under the local folder, in a dl directory the
        // test never created.
        Assert.Equal(server.File, File.ReadAllBytes(Path.Combine(engine.Ls, "dl/file.bin")));
        engine.Send(root, "uex://uexDownloaderMgr.closeDownloader/?d1");
    }

    /// <summary>
    /// A 404 answers status 2 with size and percent 0, as the only onStatus script, and still
    /// leaves an empty file at the destination.
    /// </summary>
    [Fact]
    public void DownloadOfAMissingFileAnswersTheErrorStatus()
    {
        using var server = new Server();
        using var engine = new Engine();
        var root = engine.Root;
        engine.Send(root, "uex://uexDownloaderMgr.createDownloader/?d1");
        engine.Send(root, "uex://uexDownloaderMgr.download/?d1&&" + server.Url + "404&&/dl/x.bin&&0");
        Assert.True(Answered(engine, root, Cb("uexDownloaderMgr.onStatus", "\"d1\",0,0,2")));
        Assert.Single(Engine.Evals(root), e => e.Contains("onStatus"));
        Assert.Equal(0, new FileInfo(Path.Combine(engine.Ls, "dl/x.bin")).Length);
    }

    /// <summary>
    /// Uploads a local file as the raw POST body and checks the callbacks for 200, 201 and 404
    /// answers and the error for a missing file.
    /// </summary>
    [Fact]
    public void UploadPostsTheFileWithItsNameHeaderAndReportsTheEnd()
    {
        using var server = new Server();
        using var engine = new Engine();
        var root = engine.Root;
        Directory.CreateDirectory(Path.Combine(engine.Ls, "up"));
        File.WriteAllText(Path.Combine(engine.Ls, "up/a.txt"), "hello upload");
        // Callback strings escape each / as \/, so expected URLs are built the same way.
        var url = server.Url.Replace("/", "\\/") + "up";
        engine.Send(root, "uex://uexUploaderMgr.createUploader/?u1&&" + server.Url + "up");
        Assert.Contains(Cb("uexUploaderMgr.cbCreateUploader", "\"u1\",2,0"), Engine.Evals(root));

        // A missing file is refused at once with error 1200202 and sends no request, since the
        // next request dequeued is the a.txt upload.
        engine.Send(root, "uex://uexUploaderMgr.uploadFile/?u1&&/up/missing.txt&&file&&utf-8");
        Assert.Contains(Cb("uexWidgetOne.cbError", "\"u1\",\"1200202\",\"uexUploaderMgr.uploadFile文件不存在\""), Engine.Evals(root));

        engine.Send(root, "uex://uexUploaderMgr.uploadFile/?u1&&/up/a.txt&&file&&utf-8");
        // 12 is the byte length of "hello upload"; both the 1 and the 0 status must arrive.
        Assert.True(Answered(engine, root, Cb("uexUploaderMgr.onStatus", "\"u1\",12,100,\"" + url + "\",1")));
        Assert.True(Answered(engine, root, Cb("uexUploaderMgr.onStatus", "\"u1\",12,100,\"" + url + "\",0")));
        Assert.True(server.Seen.TryDequeue(out var up));
        // The file name travels in a "file" header and the body is the file's bytes alone.
        Assert.Equal(("POST", "a.txt", "hello upload"), (up.Method, up.Headers["file"], Encoding.UTF8.GetString(up.Body)));

        // A 201 counts as success like 200 (end 1, 12 bytes, 100 percent); a 404 ends with 2 and
        // zero size and percent.
        foreach (var (op, path, end) in new[] { ("u2", "created", 1), ("u3", "404", 2) })
        {
            engine.Send(root, "uex://uexUploaderMgr.createUploader/?" + op + "&&" + server.Url + path);
            engine.Send(root, "uex://uexUploaderMgr.uploadFile/?" + op + "&&/up/a.txt&&file&&utf-8");
            var size = end == 1 ? "12,100" : "0,0";
            Assert.True(Answered(engine, root, Cb("uexUploaderMgr.onStatus", "\"" + op + "\"," + size + ",\"" + server.Url.Replace("/", "\\/") + path + "\"," + end)));
        }
    }

    /// <summary>
    /// sendLog sends its text to port 30050 of the configured log server, here the loopback sink,
    /// and evaluates no script.
    /// </summary>
    [Fact]
    public async Task SendLogSendsTheFirstPartAsOneDatagramToTheLogServer()
    {
        using var sink = new UdpClient(new IPEndPoint(IPAddress.Loopback, 30050));
        using var engine = new Engine(configExtra: "<logserverip>127.0.0.1</logserverip>");
        var root = engine.Root;
        int before = Engine.Evals(root).Count;
        // Only the part before "&&" is sent, e.g. "first&&second" arrives as "first".
        foreach (var (text, expected) in new[] { ("hello log", "hello log"), ("first&&second", "first") })
        {
            engine.Send(root, "uex://uexLog.sendLog/?" + text);
            // Each datagram must arrive within 3 s, otherwise WaitAsync throws and the test fails.
            var received = await sink.ReceiveAsync().WaitAsync(TimeSpan.FromSeconds(3));
            Assert.Equal(expected, Encoding.UTF8.GetString(received.Buffer));
        }
        Assert.Equal(before, Engine.Evals(root).Count);
    }

    /// <summary>
    /// A stub on loopback acts as the HTTP proxy so the lookup never leaves the machine; it answers
    /// two requests in turn, one with an address and one with no results.
    /// </summary>
    [Fact]
    public void GetAddressAsksTheGeocoderThroughTheProxyAndAnswersTheAddressOrAnError()
    {
        var stub = new TcpListener(IPAddress.Loopback, 0);
        stub.Start();
        var lines = new ConcurrentQueue<string>();
        var answers = new Queue<string>(new[] { "{\"status\":\"OK\",\"results\":[{\"formatted_address\":\"1 Test Road\"}]}", "{\"status\":\"ZERO_RESULTS\",\"results\":[]}" });
        // Reads each request head byte by byte up to the blank line, keeps its request line and
        // writes the next canned JSON with Connection: close; it stops after both answers or 15 s.
        var serving = Task.Run(async () =>
        {
            using var timeout = new CancellationTokenSource(15000);
            try
            {
                while (answers.Count > 0)
                {
                    using var c = await stub.AcceptTcpClientAsync(timeout.Token);
                    var s = c.GetStream();
                    var head = new StringBuilder();
                    var b = new byte[1];
                    while (!head.ToString().EndsWith("\r\n\r\n") && await s.ReadAsync(b, timeout.Token) == 1) head.Append((char)b[0]);
                    lines.Enqueue(head.ToString().Split("\r\n")[0]);
                    var body = Encoding.UTF8.GetBytes(answers.Dequeue());
                    await s.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nConnection: close\r\nContent-Length: " + body.Length + "\r\n\r\n").Concat(body).ToArray(), timeout.Token);
                }
            }
            catch { }
            finally { stub.Stop(); }
        });
        var proxy = WebRequest.DefaultWebProxy;
        // DefaultWebProxy is process-wide, so it is restored in finally even if an assertion
        // fails.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)stub.LocalEndpoint).Port);
        try
        {
            using var engine = new Engine();
            var root = engine.Root;
            // An empty first argument is a parameter error 1120201 with an empty id.
            engine.Send(root, "uex://uexLocation.getAddress/?&&116.4");
            Assert.Contains(Cb("uexWidgetOne.cbError", "\"\",\"1120201\",\"uexLocation.getAddress参数错误\""), Engine.Evals(root));

            engine.Send(root, "uex://uexLocation.getAddress/?39.9&&116.4");
            Assert.True(Answered(engine, root, Cb("uexLocation.cbGetAddress", "0,0,\"1 Test Road\"")));
            Assert.True(lines.TryDequeue(out var line));
            // Through a proxy the request line carries the absolute URL, with the coordinates in
            // latlng in the order given.
            Assert.Equal("GET http://maps.google.com/maps/api/geocode/json?language=zh-CN&sensor=false&latlng=39.9,116.4 HTTP/1.1", line);

            engine.Send(root, "uex://uexLocation.getAddress/?39.9&&116.4");
            // The ZERO_RESULTS answer is reported as error 1120211 rather than as an empty
            // address.
            Assert.True(Answered(engine, root, Cb("uexWidgetOne.cbError", "0,\"1120211\",\"uexLocation.getAddress网络错误\"")));
        }
        finally { WebRequest.DefaultWebProxy = proxy; stub.Stop(); }
    }
}
