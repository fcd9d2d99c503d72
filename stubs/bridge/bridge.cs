// Stand-in for the suite's 7984 bridge (the licence server the setup wizard queries over TCP).
// It always refuses: to any request (read up to "\n" or 64 bytes) it answers 40 zero app id bytes,
// Int16 workflow count 0, byte gateway count 0, licence string length 0 (44 bytes), then closes.
// Usage: bridge.exe [host port]; without arguments sTcpHost/iTcpPort come from $OUT/Setup.exe.config.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;

static class Bridge
{
    static void Main (string[] a)
    {
        string host = "localhost", port = "7984";
        if (a.Length >= 2) { host = a[0]; port = a[1]; }
        else {
            string cfg = Path.Combine (Environment.GetEnvironmentVariable ("OUT") ?? ".", "Setup.exe.config");
            if (File.Exists (cfg)) {
                var x = new XmlDocument ();
                x.Load (cfg);
                foreach (XmlElement e in x.SelectNodes ("//appSettings/add")) {
                    if (e.GetAttribute ("key") == "sTcpHost") host = e.GetAttribute ("value");
                    if (e.GetAttribute ("key") == "iTcpPort") port = e.GetAttribute ("value");
                }
            }
        }
        var threads = new System.Collections.Generic.List<Thread> ();
        foreach (IPAddress ip in Dns.GetHostAddresses (host)) {
            var l = new TcpListener (ip, int.Parse (port));
            l.Start ();
            Console.WriteLine ("7984 bridge stand-in listening on {0}", l.LocalEndpoint);
            var t = new Thread (() => { for (;;) { TcpClient c = l.AcceptTcpClient (); ThreadPool.QueueUserWorkItem (Serve, c); } });
            t.Start ();
            threads.Add (t);
        }
        foreach (Thread t in threads) t.Join ();
    }

    static void Serve (object o)
    {
        using (var c = (TcpClient) o)
        try {
            c.ReceiveTimeout = c.SendTimeout = 5000;
            NetworkStream ns = c.GetStream ();
            for (int n = 0, b; n < 64 && (b = ns.ReadByte ()) >= 0 && b != '\n'; n++) { }
            ns.Write (new byte[44], 0, 44);   // no app ids, 0 workflows, 0 gateways, empty licence
        } catch (IOException) { }
    }
}
