/*
 * Manages IIS application pools and web applications through ServerManager for an application
 * name: the pool is that name plus the _AppPool suffix, and the application path is the name after
 * a slash. Each method opens its own ServerManager, finds items by a case-insensitive linear scan,
 * commits its changes and disposes the manager. StartAppPool also grants the IIS_IUSRS group and
 * the Local Service account read, write and delete rights on the application's rpt subfolder.
 * Progress goes to the audit trace, with scFmtSuccess recording the index found or used.
 */
using Microsoft.Web.Administration;
using System;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace WELLERIX.AppSuite { using WELLERIX.Main;
    public class Web { 
        public const string  scIIS_USRS   = "IIS_IUSRS" ;
        /// <summary>
        /// Returns the position of the first pool whose name matches case-insensitively, or -1 when
        /// none does. Callers use the result both to test existence and to address the collection.
        /// </summary>
        static int GetAppPoolIdx( ServerManager sm, string sAppPool ) {
            for ( int ii = 0 ; ii < sm.ApplicationPools.Count ; ii ++ ) {
                if ( string.Compare( sm.ApplicationPools[ii].Name, sAppPool, true ) == 0 ) {
                    return ii ;
                }
            }
            return -1 ;
        }
        public const string scTokAppPool    = "_AppPool" ;
        /// <summary>
        /// When the pool is missing, it only logs, and the success line shows -1. The pool is
        /// stopped and given one second before removal, which takes effect at CommitChanges.
        /// </summary>
        public static void DeleteAppPool(        string sAppPool ) {
                                                    sAppPool += scTokAppPool ;
            Audit.Trc( Audit.En.WB_APPPOOL, "\tDeleting AppPool '{0}'", sAppPool ) ;
            ServerManager sm = new ServerManager( ) ;
            int iAppPoolIdx ;

            using ( sm ) {
            iAppPoolIdx = GetAppPoolIdx( sm, sAppPool ) ;
            if ( 0 <= iAppPoolIdx ) {
                sm.ApplicationPools[iAppPoolIdx].Stop( ) ;
                Thread.Sleep( 1000 ) ;
                sm.ApplicationPools.RemoveAt( iAppPoolIdx ) ;
                sm.CommitChanges( ) ;
            }
            Audit.Trc( Audit.En.WB_APPPOOL, scFmtSuccess, iAppPoolIdx ) ;
            }
        }
        public const string scFmtSuccess    =
                                                    "\t\tSuccess [{0}]" ;
        /// <summary>
        /// An existing pool is reused and its settings overwritten, so repeated calls leave one
        /// pool. The success line logs the old index, or -1 when the pool was just added.
        /// </summary>
        public static void CreateAppPool(        string sAppPool ) {
                                                    sAppPool += scTokAppPool ;
            Audit.Trc( Audit.En.WB_APPPOOL, "\tCreating AppPool '{0}'", sAppPool ) ;
            ApplicationPool appPool ;
            ServerManager   sm      = new ServerManager( ) ;
            int             idx     ;

            using ( sm ) {
            idx = GetAppPoolIdx( sm, sAppPool ) ;
            if ( idx < 0 ) {
                appPool = sm.ApplicationPools.Add( sAppPool ) ;
            } else {
                appPool = sm.ApplicationPools[idx] ;
            }
            // The chained assignment sets both AutoStart and Enable32BitAppOnWin64 to true.
            appPool.AutoStart                        = 
            appPool.Enable32BitAppOnWin64            = true ;
            appPool.ManagedPipelineMode              = ManagedPipelineMode.Integrated ;
            appPool.ManagedRuntimeVersion            = "v4.0" ;
            // 7*24 hours makes the pool recycle once a week (168 hours).
            appPool.Recycling.PeriodicRestart.Time   = new TimeSpan( 7*24,0,0 ) ;
            sm.CommitChanges( ) ;
            Audit.Trc( Audit.En.WB_APPPOOL, scFmtSuccess, idx ) ;
            }
        }
        /// <summary>
        /// Returns silently when the pool does not exist, which also skips the permission step.
        /// iWebSite indexes the site collection by position, so the default 0 means the first site,
        /// not a site id.
        /// </summary>
        public static void StartAppPool( string sAppPool, int iWebSite = 0 ) {
            ApplicationPool appPool ;
            // The path is built before the suffix is appended, so the application is '/name' while
            // the pool is 'name_AppPool'.
            string          sVirtDir = '/'+sAppPool
                    ,       sPath    = null ;
                                        sAppPool += scTokAppPool ;
            Audit.Trc( Audit.En.WB_APPPOOL, "\tStarting AppPool '{0}'", sAppPool ) ;
            int             idx      ;
            ServerManager   sm       = new ServerManager( ) ;
            Application     app ;
            Site            site     ;
            PrincipalContext ac      ;
            GroupPrincipal   gp      ;
            DirectoryInfo   di       ;
            DirectorySecurity         ds  ;
            // Read, write, append, delete and attribute rights without ChangePermissions or
            // TakeOwnership, granted below to both accounts.
            const                 FileSystemRights fsrWrt
                    = FileSystemRights.ReadData 
                    | FileSystemRights.WriteData 
                    | FileSystemRights.AppendData 
                    | FileSystemRights.ReadExtendedAttributes 
                    | FileSystemRights.WriteExtendedAttributes 
                    | FileSystemRights.ExecuteFile 
                    | FileSystemRights.DeleteSubdirectoriesAndFiles 
                    | FileSystemRights.ReadAttributes 
                    | FileSystemRights.WriteAttributes 
                    | FileSystemRights.Delete 
                    | FileSystemRights.ReadPermissions ;
                                                        

            using ( sm ) {
            idx = GetAppPoolIdx( sm, sAppPool ) ;
            if ( idx < 0 ) return ;
            appPool = sm.ApplicationPools[idx] ;
            if ( appPool.State != ObjectState.Started ) {
                appPool.Start(   ) ;
            }
            Audit.Trc( Audit.En.WB_APPPOOL, scFmtSuccess, idx ) ;

            // idx is reused as the loop counter; after a match it holds the application's
            // position, which the final success line logs.
            site = sm.Sites[iWebSite] ;
            for ( idx = 0 ; idx < site.Applications.Count ; idx ++ ) {
                app = site.Applications[idx] ;
                if ( string.Compare( app.Path, sVirtDir, true ) == 0 ) {
                    // Only the first virtual directory of the matching application is used, and
                    // its physical path plus \rpt is the folder granted access. With no match,
                    // sPath stays null, Directory.Exists returns false and nothing changes.
                    sPath = app.VirtualDirectories[0].PhysicalPath+@"\rpt" ;
                    break ;
                }
            }
            }

            // Runs after the ServerManager is disposed, since only the path string is needed.
            if ( Directory.Exists( sPath ) ) {
                Audit.Trc( Audit.En.WB_APPPOOL, "\tGranting access to {0} on '{1}'", scIIS_USRS,sPath ) ;
                using ( ac = new PrincipalContext( ContextType.Machine ) ) {
                // IIS_IUSRS is looked up by SAM name in the local machine store. If it is not
                // found, no rule is added, not even the Local Service one.
                using ( gp = GroupPrincipal.FindByIdentity( ac, IdentityType.SamAccountName, scIIS_USRS ) ) {
                if ( ac != null ) {
                    Audit.Trc( Audit.En.WB_APPPOOL, "\t\tPC:\t'{0}'\t'{1}'", ac.ConnectedServer,ac.UserName ) ;
                    if ( gp != null ) {
                        Audit.Trc( Audit.En.WB_APPPOOL, "\t\tGP:\t'{0}'\t'{1}'\t{2} members",
                                                        gp.SamAccountName,gp.Sid,gp.Members.Count ) ;
                        Audit.Trc( Audit.En.WB_APPPOOL, "\tSetting permissions on '{0}'", sPath ) ;
                        di = new DirectoryInfo(  sPath ) ;
                        ds = di.GetAccessControl( AccessControlSections.Access ) ;
                        // Both rules inherit to subfolders and files, and nothing is written until
                        // SetAccessControl applies the modified descriptor.
                        ds.AddAccessRule( new FileSystemAccessRule( gp.Sid                     ,fsrWrt 
                                                                        , InheritanceFlags.ContainerInherit 
                                                                        | InheritanceFlags.ObjectInherit    
                                                                        , PropagationFlags.None             
                                                                        , AccessControlType.Allow           )) ;
                        ds.AddAccessRule( new FileSystemAccessRule( new SecurityIdentifier(WellKnownSidType.LocalServiceSid,null),
                                                                                            fsrWrt 
                                                                        , InheritanceFlags.ContainerInherit 
                                                                        | InheritanceFlags.ObjectInherit    
                                                                        , PropagationFlags.None             
                                                                        , AccessControlType.Allow           )) ;
                        di.SetAccessControl( ds ) ;
                        Audit.Trc( Audit.En.WB_APPPOOL, scFmtSuccess, idx ) ;
                    }
                }
                }
                }
            }
        }
        /// <summary>
        /// Removes only the first application whose path matches, commits, waits a second and then
        /// deletes its physical folder recursively. The path is captured before RemoveAt so the
        /// folder can still be found afterward. When nothing matches, only the opening line is
        /// logged.
        /// </summary>
        public static void DeleteVirtDir(        string sVirtDir, int iWebSite = 0 ) {
                                                    sVirtDir = '/'+sVirtDir ;
            Audit.Trc( Audit.En.WB_APPPOOL, "\tDeleting VirtDir '{0}'", sVirtDir ) ;
            ServerManager   sm       = new ServerManager( ) ;
            Application     app ;
            Site            site     ;
            int             idx      ;
            string          sPath    ;


            using ( sm ) {
            site = sm.Sites[iWebSite] ;
            for ( idx = 0 ; idx < site.Applications.Count ; idx ++ ) {
                app = site.Applications[idx] ;
                if ( string.Compare( app.Path, sVirtDir, true ) == 0 ) {
                    sPath = app.VirtualDirectories[0].PhysicalPath ;
                    site.Applications.RemoveAt( idx ) ;
                    sm.CommitChanges( ) ;
                    Audit.Trc( Audit.En.WB_APPPOOL, scFmtSuccess, idx ) ;
                    Thread.Sleep( 1000 ) ;
                    if ( Directory.Exists(  sPath ) ) {
                        Audit.Trc( Audit.En.WB_APPPOOL, "\tDeleting PFolder '{0}'", sPath ) ;
                        try {
                            Directory.Delete( sPath, true ) ;
                        } catch ( IOException iox ) {
                            // Compares the start of the exception text, so the one retry after two
                            // seconds only happens on systems whose message reads this way; other
                            // IO errors are rethrown.
                            if ( iox.Message.StartsWith( @"The directory is not empty" ) ) {
                                Thread.Sleep( 2000 ) ;
                                Directory.Delete( sPath, true ) ;
                            } else {
                                Utils.PreserveStackTrace( iox ) ;
                                throw ;
                            }
                        } // try
                        Audit.Trc( Audit.En.WB_APPPOOL, scFmtSuccess, 0 ) ;
                    } // if
                    break ;
                } // if
            } // for ( idx = 0 ; 
            }
        }
        /// <summary>
        /// Returns the first virtual directory's physical path, passed through
        /// Utils.EnsureProperPath, or null when no application has that path. Returning inside the
        /// using block still disposes the ServerManager.
        /// </summary>
        public static string GetVirtDirPath( string sVirtDir, int iWebSite = 0 ) {
                                                    sVirtDir = '/'+sVirtDir ;
            Audit.Trc( Audit.En.WB_APPPOOL, "\tGetting VirtDir '{0}'", sVirtDir ) ;
            ServerManager   sm       = new ServerManager( ) ;
            Application     app ;
            Site            site     ;
            int             idx      ;


            using ( sm ) {
            site = sm.Sites[iWebSite] ;
            for ( idx = 0 ; idx < site.Applications.Count ; idx ++ ) {
                app = site.Applications[idx] ;
                if ( string.Compare( app.Path, sVirtDir, true ) == 0 ) {
                    return Utils.EnsureProperPath( app.VirtualDirectories[0].PhysicalPath ) ;
                }
            }
            }
            return null ;
        }
    }
}
