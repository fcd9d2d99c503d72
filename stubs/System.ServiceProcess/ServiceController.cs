// Stand-in for the Windows service control manager (System.ServiceProcess.ServiceController) under Mono.
// Services live where Windows keeps them: HKLM\SYSTEM\CurrentControlSet\Services\<name> (DisplayName,
// ImagePath, Start). Start runs the ImagePath as a detached process and records its PID (values "Pid" and
// "PidTag" = boot id/start time, so a reused PID does not count) in the service key, so other processes see
// it; Stop ends that process; Running = that process is alive and not a zombie.
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;

[assembly: AssemblyVersion("4.0.0.0")]
[assembly: AssemblyTitle("System.ServiceProcess stand-in")]

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1, StartPending = 2, StopPending = 3, Running = 4,
        ContinuePending = 5, PausePending = 6, Paused = 7
    }

    public class TimeoutException : SystemException
    {
        public TimeoutException () { }
        public TimeoutException (string message) : base (message) { }
    }

    public class ServiceController : Component
    {
        const string ServicesKey = @"SYSTEM\CurrentControlSet\Services";
        const string StateDir = "/tmp/stubs/scm";        // service output logs

        [DllImport ("libc", SetLastError = true)]
        static extern int kill (int pid, int sig);

        readonly string name, machine;
        string displayName;
        ServiceControllerStatus? status;

        public ServiceController (string name) : this (name, ".") { }

        public ServiceController (string name, string machineName)
        {
            if (String.IsNullOrEmpty (name)) throw new ArgumentException ("Invalid value '' for parameter 'name'.");
            // Any machine other than this one throws here in this stub; .NET's ServiceController
            // also accepts a remote computer name.
            CheckMachine (machineName);
            this.machine = machineName;
            // A service that is not registered throws at construction in this stub; .NET's
            // constructor does not check this, and the error comes when the service is first
            // queried.
            using (RegistryKey k = OpenKey (name))
                if (k == null || k.GetValue ("ImagePath") == null) throw NotFound (name, machineName);
            this.name = name;   // Mono's registry folds key names to lower case; keep the caller's spelling
        }

        public string ServiceName { get { return name; } }
        public string MachineName { get { return machine; } }

        public string DisplayName {
            get {
                if (displayName == null)
                    using (RegistryKey k = Open ())
                        displayName = (k.GetValue ("DisplayName") as string) ?? name;
                return displayName;
            }
        }

        public ServiceControllerStatus Status {
            get {
                if (status == null)
                    status = RecordedPid () > 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
                return status.Value;
            }
        }

        public void Refresh () { status = null; displayName = null; }

        public static ServiceController[] GetServices ()
        {
            var list = new List<ServiceController> ();
            using (RegistryKey root = Registry.LocalMachine.OpenSubKey (ServicesKey))
                if (root != null)
                    foreach (string s in root.GetSubKeyNames ())
                        using (RegistryKey k = root.OpenSubKey (s))
                            if (k != null && k.GetValue ("ImagePath") != null)
                                list.Add (new ServiceController (s));
            return list.ToArray ();
        }

        public void Start ()
        {
            Refresh ();
            if (Status == ServiceControllerStatus.Running) throw CannotDo ("start");
            string image;
            using (RegistryKey k = Open ())
                image = Environment.ExpandEnvironmentVariables ((string) k.GetValue ("ImagePath"));
            if (image.Contains ("'")) throw CannotDo ("start");
            // A managed program is run by mono; the shell splits program and (quoted) arguments.
            string prog = image.StartsWith ("\"") ? image.Substring (1, Math.Max (0, image.IndexOf ('"', 1) - 1))
                                                  : image.Split (' ')[0];
            if (prog.EndsWith (".exe", StringComparison.OrdinalIgnoreCase) && File.Exists (prog))
                image = "mono " + image;
            Directory.CreateDirectory (StateDir);
            string log = Path.Combine (StateDir, name + ".log");
            var psi = new ProcessStartInfo ("/bin/sh",
                "-c 'exec setsid " + image + " >>\"" + log + "\" 2>&1 </dev/null'");
            psi.UseShellExecute = false;
            int pid;
            using (Process p = Process.Start (psi)) pid = p.Id;
            using (RegistryKey k = Open (true)) {
                k.SetValue ("Pid", pid, RegistryValueKind.DWord);
                k.SetValue ("PidTag", Tag (pid) ?? "");
                k.Flush ();
            }
            // Start here waits 300 ms and throws if the process is already gone, whereas .NET's
            // Start returns without waiting for the service.
            Thread.Sleep (300);
            Refresh ();
            if (Tag (pid) == null) throw CannotDo ("start");
        }

        public void Stop ()
        {
            int pid = RecordedPid ();
            if (pid == 0) { Refresh (); throw CannotDo ("stop"); }
            // The service runs in its own session, so its whole process group is ended.
            if (kill (-pid, 15) != 0) kill (pid, 15);
            // Stop here blocks for up to ten seconds and sends SIGKILL after five, and it leaves
            // dependent services alone; .NET's Stop returns without waiting and stops dependent
            // services first.
            for (int i = 0; i < 100 && Tag (pid) != null; i++) {
                if (i == 50) { if (kill (-pid, 9) != 0) kill (pid, 9); }
                Thread.Sleep (100);
            }
            using (RegistryKey k = Open (true)) { k.DeleteValue ("Pid", false); k.DeleteValue ("PidTag", false); k.Flush (); }
            Refresh ();
        }

        static void CheckMachine (string m)
        {
            if (m == "." || String.Equals (m, "localhost", StringComparison.OrdinalIgnoreCase)
                || String.Equals (m, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                return;
            throw new InvalidOperationException (String.Format (
                "Cannot open Service Control Manager on computer '{0}'. This operation might require other privileges.", m));
        }

        static RegistryKey OpenKey (string svc, bool write = false)
        {
            return Registry.LocalMachine.OpenSubKey (ServicesKey + "\\" + svc, write);
        }

        RegistryKey Open (bool write = false)
        {
            RegistryKey k = OpenKey (name, write);
            if (k == null) throw NotFound (name, machine);
            return k;
        }

        // The PID of the service's process when that process is still alive, else 0.
        int RecordedPid ()
        {
            using (RegistryKey k = Open ()) {
                object o = k.GetValue ("Pid");
                int pid = o is int ? (int) o : 0;
                return pid > 0 && Tag (pid) != null && Tag (pid) == (k.GetValue ("PidTag") as string) ? pid : 0;
            }
        }

        // "<boot id>/<start time>" of a live process (/proc/<pid> exists, not a zombie), else null.
        static string Tag (int pid)
        {
            try {
                string stat = File.ReadAllText ("/proc/" + pid + "/stat");
                string[] f = stat.Substring (stat.LastIndexOf (')') + 2).Split (' ');   // f[0] state, f[19] start time
                if (f[0] == "Z" || f[0] == "X") return null;
                return File.ReadAllText ("/proc/sys/kernel/random/boot_id").Trim () + "/" + f[19];
            } catch (IOException) { return null; }
        }

        static InvalidOperationException NotFound (string svc, string m)
        {
            return new InvalidOperationException (String.Format ("Service {0} was not found on computer '{1}'.", svc, m));
        }

        InvalidOperationException CannotDo (string what)
        {
            return new InvalidOperationException (String.Format ("Cannot {0} service {1} on computer '{2}'.", what, name, machine));
        }
    }
}
