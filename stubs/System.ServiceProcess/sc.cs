// Stand-in for Windows' sc.exe (service control tool), for the stand-ins' shell scripts:
//   sc.exe create <name> <display name> <image path> [start type, default 2]
//   sc.exe start|stop|query|delete <name>
// Uses the System.ServiceProcess stand-in; services are keys under HKLM\SYSTEM\CurrentControlSet\Services.
using System;
using System.ServiceProcess;
using Microsoft.Win32;

static class Sc
{
    static int Main (string[] a)
    {
        if (a.Length < 2) { Console.Error.WriteLine ("usage: sc.exe create|start|stop|query|delete <name> ..."); return 87; }
        string key = @"SYSTEM\CurrentControlSet\Services\" + a[1];
        try {
            switch (a[0].ToLowerInvariant ()) {
            case "create":
                if (a.Length < 4) goto default;
                using (RegistryKey k = Registry.LocalMachine.CreateSubKey (key)) {
                    k.SetValue ("DisplayName", a[2]);
                    k.SetValue ("ImagePath", a[3], RegistryValueKind.ExpandString);
                    // Start defaults to 2 (automatic), unlike sc.exe create, which defaults to
                    // demand start (3).
                    k.SetValue ("Start", a.Length > 4 ? int.Parse (a[4]) : 2, RegistryValueKind.DWord);
                    k.Flush ();
                }
                break;
            case "delete":
                // A running service is stopped and its key removed at once; sc.exe only marks it
                // for deletion.
                using (var sc = new ServiceController (a[1]))
                    if (sc.Status == ServiceControllerStatus.Running) sc.Stop ();
                Registry.LocalMachine.DeleteSubKeyTree (key);
                break;
            case "start":
                using (var sc = new ServiceController (a[1]))
                    if (sc.Status != ServiceControllerStatus.Running) sc.Start ();
                break;
            case "stop":
                using (var sc = new ServiceController (a[1]))
                    if (sc.Status == ServiceControllerStatus.Running) sc.Stop ();
                break;
            case "query":
                break;
            default:
                Console.Error.WriteLine ("sc.exe: bad arguments"); return 87;
            }
            if (a[0].ToLowerInvariant () != "delete")
                using (var sc = new ServiceController (a[1]))
                    Console.WriteLine ("{0}: {1}", sc.ServiceName, sc.Status);
            return 0;
        } catch (InvalidOperationException e) {
            Console.Error.WriteLine ("sc.exe: " + e.Message);
            return 1;
        }
    }
}
