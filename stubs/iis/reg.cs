// Stand-in for Windows' reg.exe, "import" only: reg.exe import <file.reg> writes the keys and values of
// a registry script into Mono's registry. Lines: [HKEY_LOCAL_MACHINE\key], "name"="text", "name"=dword:hex.
using System;
using System.IO;
using Microsoft.Win32;

static class Reg
{
    static int Main (string[] a)
    {
        if (a.Length != 2 || a[0].ToLowerInvariant () != "import") { Console.Error.WriteLine ("usage: reg.exe import <file.reg>"); return 1; }
        RegistryKey key = null;
        foreach (string raw in File.ReadAllLines (a[1])) {
            string l = raw.Trim ();
            if (l.StartsWith ("[") && l.EndsWith ("]")) {
                if (key != null) key.Close ();
                string path = l.Substring (1, l.Length - 2);
                int i = path.IndexOf ('\\');
                string hive = path.Substring (0, i), sub = path.Substring (i + 1);
                // Every hive other than the local machine one is written under HKEY_CURRENT_USER.
                // reg.exe writes HKEY_CLASSES_ROOT, HKEY_USERS and the other hives to their own
                // places.
                key = (hive == "HKEY_LOCAL_MACHINE" || hive == "HKLM" ? Registry.LocalMachine : Registry.CurrentUser).CreateSubKey (sub);
            } else if (key != null && l.StartsWith ("\"")) {
                int q = l.IndexOf ("\"=", 1);
                string name = l.Substring (1, q - 1), v = l.Substring (q + 2);
                if (v.StartsWith ("dword:"))
                    key.SetValue (name, Convert.ToInt32 (v.Substring (6), 16), RegistryValueKind.DWord);
                else
                    key.SetValue (name, v.Substring (1, v.Length - 2).Replace ("\\\\", "\\"), RegistryValueKind.String);
            }
        }
        if (key != null) key.Close ();
        return 0;
    }
}
