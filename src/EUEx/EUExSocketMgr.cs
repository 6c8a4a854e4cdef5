/*
 * Exposes UDP and TCP sockets to script code, each stored under a caller-chosen opcode string, and
 * reports results by dispatching named script callbacks. The dictionary dic is the shared state
 * behind every call. createUDPSocket binds a DatagramSocket to a local port, and createTCPSocket
 * registers an unconnected StreamSocket. setTimeOut stores a connect limit, setInetAddressAndPort
 * connects and, for TCP, starts a thread-pool read loop, sendData writes to the entry's socket,
 * and closeSocket disposes and removes it. Incoming bytes reach script through onData, either as
 * UTF-8 text or as a string of binary digits, depending on the entry's data type.
 */
using Windows.Foundation;
using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;
using Windows.System.Threading;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TelmeTia.EUEx
{
    /// <summary>
    /// Each public method takes one packed parameter string split by GetParameters; with too few
    /// fields it returns at once and dispatches no callback.
    /// </summary>
    public class EUExSocketMgr : EUExBase
    {
        #region 常量
        /// <summary>
        /// Callback names the results are dispatched to; create, connect and send results carry the
        /// opcode, an int type marker and a success or failure value.
        /// </summary>
        private const string CreateUDPCB = "uexSocketMgr.cbCreateUDPSocket";
        private const string CreateTCPCB = "uexSocketMgr.cbCreateTCPSocket";
        private const string ConnectedCB = "uexSocketMgr.cbConnected";
        private const string SendDataCB = "uexSocketMgr.cbSendData";
        private const string DataON = "uexSocketMgr.onData";
        #endregion

        /// <summary>
        /// One entry per opcode. createUDPSocket sets only DSocket and createTCPSocket sets only
        /// SSocket, so the other methods test both for null to tell UDP from TCP.
        /// </summary>
        class SocketInfo
        {
            /// <summary>
            /// UDPSocket-DatagramSocket
            /// </summary>
            public DatagramSocket DSocket { get; set; }

            /// <summary>
            /// TCPSocket-StreamSocket
            /// </summary>
            public StreamSocket SSocket { get; set; }

            /// <summary>
            /// Copies the dictionary key so that receive handlers, which find an entry by its
            /// socket, can name the opcode in onData.
            /// </summary>
            public string OpCode { get; set; }

            /// <summary>
            /// 线程池的未处理的线程，用于关闭socket，让线程结束，在dispose的时候，其实就会关闭的
            /// </summary>
            public IAsyncAction ThreadPoolWorkItem { get; set; }

            /// <summary>
            /// "1" selects binary-digit strings for both receiving and sending; any other value,
            /// including the default "0", means UTF-8 text.
            /// </summary>
            public string DataType { get; set; }

            /// <summary>
            /// Kept as the raw parameter string and parsed as milliseconds only when
            /// setInetAddressAndPort connects; null or empty means no limit.
            /// </summary>
            public string TimeOut { get; set; }
        }

        /// <summary>
        /// Holds one entry per opcode, because both create methods refuse an opcode that is already
        /// present. Entries leave only through closeSocket or a timed-out connect.
        /// </summary>
        private Dictionary<string, SocketInfo> dic = new Dictionary<string, SocketInfo>();
        // {key-SocketInfo}

        public EUExSocketMgr()
            : base()
        {
        }

        #region UDPAPI
        /// <summary>
        /// 创建UDPSocket
        /// </summary>
        /// <param name="inParameters">
        /// inOpCode-操作码
        /// inPort-端口
        /// inDataType-数据格式（0：字符串数据，1：二进制数据）
        /// </param>
        public async void createUDPSocket(string inParameters)
        {
            string[] paramArr = GetParameters(inParameters);
            string inOpCode;
            string inPort;
            string inDataType;
            // Opcode and local port are required, and the data type defaults to "0" when it is
            // omitted.
            if (paramArr.Length >= 2)
            {
                inOpCode = paramArr[0];
                inPort = paramArr[1];
                if (paramArr.Length >= 3)
                {
                    inDataType = paramArr[2];
                }
                else
                {
                    inDataType = "0";
                }
            }
            else
            {
                return;
            }

            DatagramSocket socket = null;
            try
            {
                // A duplicate opcode reports failure and leaves the existing entry and its socket
                // untouched.
                if (dic.ContainsKey(inOpCode))
                {
                    object[] resultData1 = { inOpCode, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                    ScriptCallback sc = new ScriptCallback(CreateUDPCB, resultData1, false);
                    DispatchEUExCallback(sc);
                    return;
                }

                socket = new DatagramSocket();
                // DatagramSocket needs its MessageReceived handler attached before it is bound or
                // connected, so the handler is wired up first.
                socket.MessageReceived += DatagramSocket_MessageReceived;

                // The socket is added to dic only after binding succeeds, so a failed bind leaves
                // no entry; it disposes the socket and reports failure.
                await socket.BindServiceNameAsync(inPort);

                SocketInfo socketInfo = new SocketInfo()
                {
                    DSocket = socket,
                    OpCode = inOpCode,
                    DataType = inDataType
                };
                dic.Add(inOpCode, socketInfo);

                object[] resultData2 = { inOpCode, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Success };
                ScriptCallback sc1 = new ScriptCallback(CreateUDPCB, resultData2, false);
                DispatchEUExCallback(sc1);
            }
            catch (Exception e)
            {
                // socket is still null here only if creating the DatagramSocket itself threw.
                if (socket != null)
                {
                    socket.Dispose();
                }
                object[] resultData3 = { inOpCode, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                ScriptCallback sc2 = new ScriptCallback(CreateUDPCB, resultData3, false);
                DispatchEUExCallback(sc2);
            }
        }

        private void DatagramSocket_MessageReceived(DatagramSocket sender, DatagramSocketMessageReceivedEventArgs args)
        {
            try
            {
                // The entry is found by comparing the sender with each stored DatagramSocket,
                // which makes this a linear scan. The loop breaks after the first match.
                foreach (KeyValuePair<string, SocketInfo> item in dic)
                {
                    if (item.Value.DSocket != null && item.Value.DSocket.Equals(sender))
                    {
                        DataReader reader = args.GetDataReader();
                        uint length = reader.UnconsumedBufferLength;
                        byte[] resData = new byte[length];
                        reader.ReadBytes(resData);

                        string data = string.Empty;
                        // Each byte becomes eight binary digits padded with leading zeros, so byte
                        // 5 gives "00000101" and n bytes give 8n characters.
                        if (item.Value.DataType.Equals("1"))
                        {
                            StringBuilder sb = new StringBuilder();
                            for (int i = 0; i < resData.Length; i++)
                            {
                                var str = Convert.ToString(resData[i], 2);
                                sb.Append(str.PadLeft(8, '0'));
                            }
                            data = sb.ToString();
                        }
                        else
                        {
                            // A datagram arrives whole, so decoding each one on its own cannot
                            // split a UTF-8 character.
                            data = Encoding.UTF8.GetString(resData, 0, resData.Length);
                        }

                        // The prefix names the datagram's sender, so a socket that is only bound
                        // (never connected) reports its data too.
                        ScriptCallback sc1 = new ScriptCallback(DataON, new object[] { item.Value.OpCode, "{" + args.RemoteAddress.DisplayName + ":" + args.RemotePort + "}" + data }, false);

                        // Script receives the opcode and a string of the form "{host:port}"
                        // followed by the converted data.
                        DispatchEUExCallback(sc1);
                        break;
                    }
                }
            }
            catch (Exception e)
            {

            }
        }

        #endregion

        #region TCPAPI
        /// <summary>
        /// 创建TCPSocket
        /// </summary>
        /// <param name="inParameters">
        /// inOpCode-操作码
        /// inDataType-数据格式（0：字符串数据，1：二进制数据）
        /// </param>
        public void createTCPSocket(string inParameters)
        {
            string[] paramArr = GetParameters(inParameters);
            string inOpCode;
            string inDataType;
            // Only the opcode is needed, because a TCP socket gets its endpoint when
            // setInetAddressAndPort connects it.
            if (paramArr.Length >= 1)
            {
                inOpCode = paramArr[0];
                if (paramArr.Length >= 2)
                {
                    inDataType = paramArr[1];
                }
                else
                {
                    inDataType = "0";
                }
            }
            else
            {
                return;
            }
            try
            {
                if (dic.ContainsKey(inOpCode))
                {
                    object[] resultData1 = { inOpCode, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                    ScriptCallback sc = new ScriptCallback(CreateTCPCB, resultData1, false);
                    DispatchEUExCallback(sc);
                    return;
                }

                // The socket stays unconnected until setInetAddressAndPort runs for this opcode.
                StreamSocket socket = new StreamSocket();

                SocketInfo socketInfo = new SocketInfo()
                 {
                     SSocket = socket,
                     OpCode = inOpCode,
                     DataType = inDataType
                 };
                // The entry is added at once, so a second create with the same opcode is rejected
                // even before any connect.
                dic.Add(inOpCode, socketInfo);

                object[] resultData2 = { inOpCode, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Success };
                ScriptCallback sc1 = new ScriptCallback(CreateTCPCB, resultData2, false);
                DispatchEUExCallback(sc1);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Started once per successful TCP connect rather than by an event. It runs a blocking read
        /// loop in a thread-pool work item that is kept in ThreadPoolWorkItem.
        /// </summary>
        private void StreamSocket_MessageReceived(SocketInfo socketInfo)
        {
            socketInfo.ThreadPoolWorkItem = Windows.System.Threading.ThreadPool.RunAsync((source) =>
            {
                // Any exception ends the loop silently. This includes the one a pending read
                // throws after closeSocket disposes the socket.
                try
                {
                    // Each Read returns up to 2048 bytes of whatever has arrived, so one onData
                    // callback need not match one send by the peer.
                    Stream streamIn = socketInfo.SSocket.InputStream.AsStreamForRead(1024 * 2);
                    byte[] receiveBuffer = new byte[1024 * 2];
                    // One decoder for the whole stream keeps a UTF-8 character split between two
                    // reads whole.
                    Decoder decoder = Encoding.UTF8.GetDecoder();

                    while (true)
                    {
                        int len = streamIn.Read(receiveBuffer, 0, receiveBuffer.Length);
                        // A zero-length read means the peer closed the connection. The loop ends,
                        // but the entry stays in dic until closeSocket removes it.
                        if (len == 0)
                        {
                            return;
                        }

                        string data = string.Empty;
                        if (socketInfo.DataType.Equals("1"))
                        {
                            StringBuilder sb = new StringBuilder();
                            // The buffer is reused between reads, so only its first len bytes
                            // belong to this read.
                            for (int i = 0; i < len; i++)
                            {
                                var str = Convert.ToString(receiveBuffer[i], 2);
                                sb.Append(str.PadLeft(8, '0'));

                            }
                            data = sb.ToString();
                        }
                        else
                        {
                            // The decoder holds back the bytes of an incomplete trailing
                            // character. A three-byte character whose first two bytes end one read
                            // adds nothing until its third byte arrives in the next read.
                            char[] chars = new char[decoder.GetCharCount(receiveBuffer, 0, len)];
                            decoder.GetChars(receiveBuffer, 0, len, chars, 0);
                            data = new string(chars);
                        }

                        // The remote endpoint comes from the connected socket's information, so it
                        // stays the same for every chunk.
                        ScriptCallback sc1 = new ScriptCallback(DataON, new object[] { socketInfo.OpCode, "{" + socketInfo.SSocket.Information.RemoteAddress.DisplayName + ":" + socketInfo.SSocket.Information.RemotePort + "}" + data }, false);

                        DispatchEUExCallback(sc1);
                    }
                }
                catch (Exception e)
                {
                }
            });

            // The Completed handler does nothing, so the end of the loop is not reported to
            // script.
            socketInfo.ThreadPoolWorkItem.Completed = delegate { return; };
        }

        /// <summary>
        /// 设置连接超时时间
        /// </summary>
        /// <param name="inParameters">
        /// inOpCode-操作码
        /// inTimeOut-超时时长（单位：ms）
        /// </param>
        public void setTimeOut(string inParameters)
        {
            // The timeout is stored only for an existing opcode and only affects later connect
            // calls. An unknown opcode is ignored without a callback.
            string[] paramArr = GetParameters(inParameters);
            string inOpCode;
            string inTimeOut;
            if (paramArr.Length >= 2)
            {
                inOpCode = paramArr[0];
                inTimeOut = paramArr[1];
            }
            else
            {
                return;
            }

            try
            {
                if (dic.ContainsKey(inOpCode))
                {
                    dic[inOpCode].TimeOut = inTimeOut;
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Socket连接
        /// </summary>
        /// <param name="inParameters"></param>
        public async void setInetAddressAndPort(string inParameters)
        {
            // Opcode, remote host and port are all required, and an unknown opcode returns without
            // a callback.
            string[] paramArr = GetParameters(inParameters);
            string inOpCode;
            string inInetAddress;
            string inPort;
            if (paramArr.Length >= 3)
            {
                inOpCode = paramArr[0];
                inInetAddress = paramArr[1];
                inPort = paramArr[2];
            }
            else
            {
                return;
            }

            try
            {
                if (!dic.ContainsKey(inOpCode))
                {
                    return;
                }
                SocketInfo socketInfo = dic[inOpCode];
                // HostName accepts a host name or an IP literal. An invalid value throws, and the
                // outer handler reports failure.
                HostName hostName = new HostName(inInetAddress);

                var cts = new CancellationTokenSource();
                try
                {
                    if (!string.IsNullOrEmpty(socketInfo.TimeOut))
                    {
                        // A value of "3000" cancels the connect after three seconds. A non-numeric
                        // value throws here, before any connect, and is reported by the outer
                        // handler with the entry kept.
                        cts.CancelAfter(Convert.ToInt32(socketInfo.TimeOut));
                    }

                    // For UDP, connecting fixes the remote endpoint that sendData's writes through
                    // OutputStream go to.
                    if (socketInfo.DSocket != null)
                    {
                        await socketInfo.DSocket.ConnectAsync(hostName, inPort).AsTask(cts.Token);
                    }

                    // The read loop starts only after the TCP connect succeeds, since reading from
                    // an unconnected stream socket fails.
                    if (socketInfo.SSocket != null)
                    {
                        await socketInfo.SSocket.ConnectAsync(hostName, inPort).AsTask(cts.Token);
                        //TCP需要的监听接收
                        StreamSocket_MessageReceived(socketInfo);
                    }

                    // Success is reported once the connect completes and any read loop has been
                    // started, not when data first arrives.
                    object[] resultData1 = { inOpCode, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Success };
                    ScriptCallback sc1 = new ScriptCallback(ConnectedCB, resultData1, false);
                    DispatchEUExCallback(sc1);
                }
                catch (TaskCanceledException e)
                {
                    // Only the timeout path disposes the socket and removes the entry. Other
                    // connect errors reach the outer handler directly, and the entry stays
                    // registered.
                    if (socketInfo.DSocket != null)
                    {
                        socketInfo.DSocket.Dispose();
                    }

                    if (socketInfo.SSocket != null)
                    {
                        socketInfo.SSocket.Dispose();
                    }
                    // The disposed socket is of no further use: its opcode is freed and the outer
                    // handler reports the failure.
                    dic.Remove(inOpCode);
                    // The rethrow lets the outer handler send the single failure callback.
                    throw;
                }
            }
            catch (Exception e)
            {
                // Every connect error (host not found, refused, unreachable, timed out) reports
                // failure to the page.
                object[] resultData1 = { inOpCode, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                ScriptCallback sc1 = new ScriptCallback(ConnectedCB, resultData1, false);
                DispatchEUExCallback(sc1);
            }
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="inParameters">
        /// inOpCode-操作码
        /// inData-数据
        /// </param>
        public async void sendData(string inParameters)
        {
            string[] paramArr = GetParameters(inParameters);
            string inOpCode;
            string inStrData;
            if (paramArr.Length >= 2)
            {
                inOpCode = paramArr[0];
                inStrData = paramArr[1];
            }
            else
            {
                return;
            }

            try
            {
                // An unknown opcode makes the send end without any callback.
                if (dic.ContainsKey(inOpCode))
                {
                    SocketInfo socketInfo = dic[inOpCode];

                    DataWriter writer = null;
                    byte[] valueBuffer = null;

                    if (socketInfo.DataType.Equals("1"))
                    {
                        List<Byte> byteList = new List<Byte>();
                        // Only whole groups of eight digits are converted, so a length that is not
                        // a multiple of eight drops the trailing digits; "0000000101" sends the
                        // single byte 1. A character other than 0 or 1 throws, and the send is
                        // abandoned with a failure callback.
                        for (int i = 0; i < inStrData.Length / 8; i++)
                        {
                            var value = Convert.ToByte(inStrData.Substring(i * 8, 8), 2);
                            byteList.Add(value);
                        }
                        valueBuffer = byteList.ToArray();
                    }
                    else
                    {
                        // In text mode the string's UTF-8 bytes are sent unchanged.
                        valueBuffer = Encoding.UTF8.GetBytes(inStrData);
                    }

                    // Only one of the two sockets is set per entry, so the writer wraps the output
                    // stream of that socket.
                    if (socketInfo.DSocket != null)
                    {
                        writer = new DataWriter(socketInfo.DSocket.OutputStream);
                    }

                    if (socketInfo.SSocket != null)
                    {
                        writer = new DataWriter(socketInfo.SSocket.OutputStream);
                    }

                    writer.WriteBytes(valueBuffer);
                    // StoreAsync commits the buffered bytes to the socket's stream, so success
                    // means they were handed off, not that the peer received them.
                    await writer.StoreAsync();

                    // Detaching before Dispose keeps disposal of the writer from closing the
                    // socket's output stream, which later sends still need.
                    writer.DetachStream();
                    writer.Dispose();

                    object[] resultData1 = { inOpCode, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Success };
                    ScriptCallback sc1 = new ScriptCallback(SendDataCB, resultData1, false);
                    DispatchEUExCallback(sc1);
                }
            }
            catch (Exception e)
            {
                object[] resultData2 = { inOpCode, EUExConstants.Constant_CallbackDataType_Int, EUExConstants.Constant_CallbackIntValue_Failed };
                ScriptCallback sc2 = new ScriptCallback(SendDataCB, resultData2, false);
                DispatchEUExCallback(sc2);
            }
        }

        /// <summary>
        /// 根据opCode关闭Socket
        /// </summary>
        /// <param name="inParameters">inOpCode-操作码</param>
        public void closeSocket(string inParameters)
        {
            // Only the opcode is needed, and an unknown opcode is ignored silently.
            string[] paramArr = GetParameters(inParameters);
            string inOpCode;
            if (paramArr.Length >= 1)
            {
                inOpCode = paramArr[0];
            }
            else
            {
                return;
            }

            try
            {
                if (dic.ContainsKey(inOpCode))
                {
                    //当关闭UDP和TCP的时候出现sendData的new SocketException，让work正常结束
                    if (dic[inOpCode].DSocket != null)
                    {
                        dic[inOpCode].DSocket.Dispose();
                    }

                    if (dic[inOpCode].SSocket != null)
                    {
                        // Disposing the stream socket also makes the TCP read loop's pending read
                        // throw, which ends that work item.
                        dic[inOpCode].SSocket.Dispose();
                    }
                    // Removing the entry frees the opcode for a later create call.
                    dic.Remove(inOpCode);
                }
            }
            catch (Exception e)
            {

            }
        }
        #endregion
    }
}
