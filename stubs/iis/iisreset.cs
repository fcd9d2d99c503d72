// Stand-in for IIS's iisreset.exe: stops and/or starts every application pool of the
// Microsoft.Web.Administration stand-in (pools kept in $IIS_APPHOST, default /tmp/stubs/applicationHost.xml).
// iisreset [/stop | /start | /restart] [/noforce] [computer]; no action means restart.
using System;
using Microsoft.Web.Administration;

static class IisReset
{
    static int Main (string[] a)
    {
        bool stop = true, start = true;
        foreach (string s in a) {
            string o = s.ToLowerInvariant ();
            if (o == "/stop") start = false;
            else if (o == "/start") stop = false;
            else if (o == "/restart" || o == "/noforce") { }
            else if (o.StartsWith ("/")) { Console.Error.WriteLine ("Invalid option: " + s); return 1; }
            else if (o != "." && o != "localhost" && o != Environment.MachineName.ToLowerInvariant ()) {
                // Any other computer name gets this access-denied text, and no connection is
                // tried. iisreset itself would try to reach that computer.
                Console.Error.WriteLine ("Access denied, you must be an administrator of the remote computer to use this\ncommand. Either have your account added to the administrator local group of\nthe remote computer or to the domain administrator global group.\n(could not reach computer '{0}')", s);
                return 1;
            }
        }
        using (var sm = new ServerManager ()) {
            if (stop) {
                Console.WriteLine ("Attempting stop...");
                foreach (ApplicationPool p in sm.ApplicationPools) p.Stop ();
                Console.WriteLine ("Internet services successfully stopped");
            }
            if (start) {
                Console.WriteLine ("Attempting start...");
                foreach (ApplicationPool p in sm.ApplicationPools) p.Start ();
                Console.WriteLine (stop ? "Internet services successfully restarted" : "Internet services successfully started");
            }
            sm.CommitChanges ();
        }
        return 0;
    }
}
