// Stand-in for the reverse-geocoding web service that uexLocation.getAddress asks (not part of the engine: the real
// service needs map data that can't be had here). It listens on 127.0.0.1:<port> and serves as the host's HTTP proxy
// (http_proxy=http://127.0.0.1:<port>), so no request leaves the machine. Each GET whose query has latlng=<lat>,<lng>
// is answered with the asked position as the address; when latlng is not two numbers, with ZERO_RESULTS.
// Usage: Geocoder <port>
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

static class Program
{
    static async Task Main(string[] args)
    {
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("geocoder on 127.0.0.1:" + args[0]);
        while (true) _ = Answer(await listener.AcceptTcpClientAsync());
    }

    static async Task Answer(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            var target = ((await reader.ReadLineAsync()) ?? "").Split(' ');
            while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
            string[] latlng = null;
            int query = target.Length > 1 ? target[1].IndexOf('?') : -1;
            if (query >= 0)
                foreach (var pair in target[1].Substring(query + 1).Split('&'))
                    if (pair.StartsWith("latlng=")) latlng = Uri.UnescapeDataString(pair.Substring(7)).Split(',');
            bool found = target[0] == "GET" && latlng != null && latlng.Length == 2
                && Array.TrueForAll(latlng, v => double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out _));
            var body = Encoding.UTF8.GetBytes(found
                ? "{\"status\":\"OK\",\"results\":[{\"formatted_address\":\"" + latlng[0].Trim() + "," + latlng[1].Trim() + "\"}]}"
                : "{\"status\":\"ZERO_RESULTS\",\"results\":[]}");
            var head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: "
                + body.Length + "\r\nConnection: close\r\n\r\n");
            await stream.WriteAsync(head);
            await stream.WriteAsync(body);
        }
    }
}
