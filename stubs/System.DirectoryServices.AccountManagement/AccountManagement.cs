// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): only what the setup
// wizard calls. The machine context reads this machine's local groups from /etc/group (members also
// from the primary groups in /etc/passwd); a group's SID is S-1-5-21-<machine id>-<gid>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Principal;

[assembly: AssemblyVersion("4.0.0.0")]
[assembly: AssemblyTitle("System.DirectoryServices.AccountManagement stand-in")]

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType { Machine = 0, Domain = 1, ApplicationDirectory = 2 }

    public enum IdentityType { SamAccountName = 0, Name = 1, UserPrincipalName = 2, DistinguishedName = 3, Sid = 4, Guid = 5 }

    public class PrincipalContext : IDisposable
    {
        public PrincipalContext (ContextType contextType)
        {
            // Any context type other than Machine throws InvalidOperationException at once. The
            // library instead tries to reach a domain or directory server, and raises
            // PrincipalServerDownException only when none answers.
            if (contextType != ContextType.Machine)
                throw new InvalidOperationException ("The server could not be contacted.");
            ContextType = contextType;
        }

        public ContextType ContextType { get; private set; }
        public string ConnectedServer { get { return Environment.MachineName; } }
        /// <summary>
        /// UserName here is the account running the process. The library returns the user name
        /// passed to the constructor, which is null for this one-argument form.
        /// </summary>
        public string UserName { get { return Environment.UserName; } }
        public void Dispose () { }
    }

    public class Principal : IDisposable
    {
        public string SamAccountName { get; internal set; }
        public string Name { get { return SamAccountName; } }
        public SecurityIdentifier Sid { get; internal set; }
        public override string ToString () { return SamAccountName; }
        public void Dispose () { }

        // Local accounts get SIDs in this machine's domain: S-1-5-21-a-b-c-<id>, a-b-c from /etc/machine-id.
        internal static SecurityIdentifier MachineSid (int rid)
        {
            string id = File.Exists ("/etc/machine-id") ? File.ReadAllText ("/etc/machine-id").Trim () : "";
            id = (id + "000000000000000000000000").Substring (0, 24);
            return new SecurityIdentifier (String.Format ("S-1-5-21-{0}-{1}-{2}-{3}", Convert.ToUInt32 (id.Substring (0, 8), 16),
                Convert.ToUInt32 (id.Substring (8, 8), 16), Convert.ToUInt32 (id.Substring (16, 8), 16), rid));
        }
    }

    public class UserPrincipal : Principal { }

    public class PrincipalCollection : List<Principal> { }

    public class GroupPrincipal : Principal
    {
        public PrincipalCollection Members { get; private set; }

        public static GroupPrincipal FindByIdentity (PrincipalContext context, IdentityType identityType, string identityValue)
        {
            if (context == null) throw new ArgumentNullException ("context");
            foreach (string line in File.ReadAllLines ("/etc/group")) {
                string[] f = line.Split (':');        // name:password:gid:user,user
                if (f.Length < 4) continue;
                int gid = int.Parse (f[2]);
                SecurityIdentifier sid = MachineSid (gid);
                bool hit = identityType == IdentityType.Sid ? String.Equals (sid.Value, identityValue, StringComparison.OrdinalIgnoreCase)
                                                            : String.Equals (f[0], identityValue, StringComparison.OrdinalIgnoreCase);
                if (!hit) continue;
                var g = new GroupPrincipal { SamAccountName = f[0], Sid = sid, Members = new PrincipalCollection () };
                var names = new List<string> (f[3].Split (new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                foreach (string u in File.ReadAllLines ("/etc/passwd")) {
                    string[] p = u.Split (':');       // name:password:uid:gid:...
                    if (p.Length > 3 && p[3] == f[2] && !names.Contains (p[0])) names.Add (p[0]);
                }
                foreach (string n in names) g.Members.Add (new UserPrincipal { SamAccountName = n });
                return g;
            }
            return null;
        }
    }
}
