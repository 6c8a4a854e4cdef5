/*
 * Sends the first script parameter as one UDP datagram to the current widget's log server on port
 * 30050. No callback is sent, and every failure is swallowed.
 */
using System;
using TelmeTia.Utilities.Dialog;
using Windows.Storage;
using Windows.Storage.Pickers;
using TelmeTia.Platform;
using TelmeTia.Utilities;
using Windows.Networking.Sockets;
using Windows.Networking;
using Windows.Storage.Streams;
using TelmeTia.Engineer;


namespace TelmeTia.EUEx {
    public class EUExLog : EUExBase {

        /// <summary>
        /// The manager is captured once per instance, but currentWidget is read on each call, so
        /// the target follows the current widget.
        /// </summary>
        private EWidgetsMgr widgetMgr = WidgetOne.widgetsMgr;

        public async void sendLog(String inParameters) {
            String logInfo;
            String[] parameters = GetParameters(inParameters);
            if (parameters.Length >= 1) {
                logInfo = parameters[0];
            } else {
                return;
            }
            try {
                DatagramSocket socket = new DatagramSocket();
                string ipText = widgetMgr.currentWidget.logServerIp;
                HostName ip = new HostName(ipText);

                // On a DatagramSocket, ConnectAsync only fixes the remote endpoint; no handshake
                // takes place.
                await socket.ConnectAsync(ip, "30050");

                DataWriter writer = new DataWriter(socket.OutputStream);
                writer.WriteString(logInfo);
                await writer.StoreAsync();
                // The stream is detached before the writer is disposed, so the writer does not
                // close the socket's output stream.
                writer.DetachStream();
                writer.Dispose();
                socket.Dispose();
                socket = null;
            } catch (Exception) { }
        }
    }
}
