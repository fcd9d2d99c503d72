/*
 * Reads the module registry of one database through the pr_Module_GetAll procedure, turns each row
 * into a DbApp and returns those whose type ranks above Database. The constructor maps columns by
 * position, and the database build decides which optional columns are present. For Windows
 * services registered on this machine, the start time is taken from the running process. Each call
 * also builds a text table of the result and traces it only when its hash differs from the last
 * one traced.
 */
using System;
using System.Collections.Generic  ;
using System.Data                 ;
using System.Data.SqlClient       ;
using System.Diagnostics          ;
using System.ServiceProcess       ;
using System.Text                 ;
using TerraNova.Hash              ;

namespace WELLERIX.AppSuite { using WELLERIX.Main              ;
    public class DbApp {
        public Module idModule ;
        public string sModule  ;
        public string sDesc    ;
        public bool   bLicense ;
        public ModType tiModType   ;
        public  string sIpAddr   ;
        public  string sHost   ;
        public  string sPath   ;
        public  string sVersion;
        public  string sArgs   ;
        public  byte   tiLvl;
        public  bool   HasDb;


        /// <summary>
        /// Started, LastAct and PID return null instead of the sentinel values, so the table shows
        /// an empty cell for an unknown time or process.
        /// </summary>
        public string Started { get { 
            if ( dtStarted == Utils.dcSqlZero ) return null ;
            return dtStarted.ToString( sFmtDT ) ;
        } }
        public string LastAct { get {
            if ( dtLastAct == Utils.dcSqlZero ) return null ;
            return dtLastAct.ToString( sFmtDT ) ;
        } }
        public string PID { get { 
            if ( iPID <= 0 ) return null ;
            return iPID.ToString( ) ;
        } } 

        /// <summary>
        /// Columns are read strictly by position: ii advances once per expected column, and the
        /// three build checks decide whether tiLvl, sPath and iPID occupy a slot. For build 7000,
        /// columns 0 to 4 are idModule to tiModType, 5 is tiLvl, 6 sIpAddr, 7 sHost, 8 sVersion, 9
        /// dtStarted, 10 sArgs and 11 dtLastAct. A build that does not match the row shape shifts
        /// every later column.
        /// </summary>
        public DbApp( SqlDataReader dr, short siBuild ) {
            int ii = 0 ;
            if ( ! dr.IsDBNull( ii ) ) idModule = (Module)dr.GetByte( ii ) ;
            if ( ! dr.IsDBNull(++ii) ) sModule = dr.GetString( ii ) ;
            if ( ! dr.IsDBNull(++ii) ) sDesc   = dr.GetString( ii ) ;
            if ( ! dr.IsDBNull(++ii) ) bLicense= dr.GetBoolean( ii ) ;
            if ( ! dr.IsDBNull(++ii) ) tiModType   = (ModType)dr.GetByte( ii ) ;
            if ( 6284 <= siBuild ) {
            if ( ! dr.IsDBNull(++ii) ) tiLvl   = dr.GetByte( ii ) ;
            }
            if ( ! dr.IsDBNull(++ii) ) sIpAddr = dr.GetString( ii ) ;
            if ( ! dr.IsDBNull(++ii) ) sHost   = dr.GetString( ii ) ;
            if ( 9008 <= siBuild ) {
            if ( ! dr.IsDBNull(++ii) ) sPath   = dr.GetString( ii ) ;
            }
            if ( ! dr.IsDBNull(++ii) ) sVersion   = dr.GetString( ii ) ;
            if ( 7027 <= siBuild ) {
            if ( ! dr.IsDBNull(++ii) ) iPID = dr.GetInt32( ii ) ;
            }
            if ( ! dr.IsDBNull(++ii) ) dtStarted = dr.GetDateTime( ii ) ;
            if ( ! dr.IsDBNull(++ii) ) sArgs   = dr.GetString( ii ) ;
            if ( ! dr.IsDBNull(++ii) ) dtLastAct = dr.GetDateTime( ii ) ;
        } // DbApp( SqlDataReader dr, short siBuild )


        /// <summary>
        /// Field initializers run before the constructor body, so a NULL or absent column leaves -1
        /// or Utils.dcSqlZero, which the properties above turn into null.
        /// </summary>
        public int iPID = -1 ;
        public DateTime dtStarted = Utils.dcSqlZero ;
        public DateTime dtLastAct = Utils.dcSqlZero ;

        /// <summary>
        /// Shared by all instances; GetAll switches it to a seconds format on each call, and the
        /// properties use that format from then on.
        /// </summary>
        public static string sFmtDT = "yyyy-MMM-dd HH:mm";
        /// <summary>
        /// Hash of the last table traced, shared across calls and starting at zero.
        /// </summary>
        private static          uint    uiHash  ;
        /// <summary>
        /// Any exception is logged and swallowed, so the caller gets the rows read before the
        /// failure, possibly none, and the traced table is equally partial.
        /// </summary>
        static public List<DbApp> GetAll( CompSql oSql, bool bInstalledOnly ) {
            StringBuilder       sb  = new StringBuilder( ) ;
            List<DbApp>         lsApps = new List<DbApp>( )   ;
            sb.AppendFormat(    "REGISTERED in [{0}] v.{1}"
                          + "\r\n\tType__\tModule___\tVersion_________\tLast Activity_______\tStarted_____________\tPID__\tHost____________\tIP____"
                          + "\r\n"
                    , oSql.sDbName, oSql.sVerDet ) ;
            sFmtDT = "yyyy-MMM-dd HH:mm:ss" ;

            SqlConnection conn     = null ;

            try {
                // Uses the program's server and credentials but connects to oSql.sDbName.
                ConnStr connStr  = new ConnStr( Program.oConnStr.sHost
                                              , Program.oConnStr.bSspi
                                              , Program.oConnStr.sUser
                                              , Program.oConnStr.sPass
                                              , false
                                              , oSql.sDbName );
                conn = new SqlConnection(   connStr.sConn )                                ;
                ServiceController[] scs = ServiceController.GetServices( )  ;
                using ( SqlCommand cmd = Utils.NewSqlCmdProc( conn, "pr_Module_GetAll", 30 ) ) {
                    Utils.SqlAddParam( cmd, "bInstall", SqlDbType.Bit ).Value  = true ;
                    Utils.SqlAddParam( cmd, "bActive" , SqlDbType.Bit ).Value  = false ;
                          conn.Open( ) ;
                    // CloseConnection ties the connection to the reader; the finally block still
                    // closes it when opening or executing throws.
                    using ( SqlDataReader dr  = cmd.ExecuteReader(  CommandBehavior.SingleResult
                                                                  | CommandBehavior.CloseConnection )) {
                        while ( dr.Read(  ) ) {
                         DbApp oApp = new DbApp( dr, oSql.siBldDet ) ;
                         // Only module types above Database are listed and returned; lower types are
                         // dropped.
                         if ( ModType.Database < oApp.tiModType ) {
                            // Only services registered under this machine's name are compared with
                            // the local service list. A running match gets the start time of the
                            // process named like the module. The scan stops at the first name
                            // match, whatever its status.
                            if ( oApp.tiModType == ModType.WinSvc 
                              && string.Compare( oApp.sHost, Utils.sMachine, true ) == 0 ) {
                                foreach ( ServiceController sc in scs ) {
                                    if ( string.Compare( sc.ServiceName, oApp.sModule, true ) == 0 ) {
                                        if ( sc.Status == ServiceControllerStatus.Running ) {
                                            using ( Process p = Process.GetProcessesByName( oApp.sModule )[0] ) {
                                                oApp.dtStarted = p.StartTime; 
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                            sb.AppendFormat( "\t" + "{0}" + "\t[" + "{1}" + "]\t" + "{2,-16}" + "\t" + "{3,-20}" 
                                                                                       + "\t" + "{4,-20}" + "\t" + "{5,-5}" 
                                                                                       + "\t" + "{6,-16}" + "\t" + "{7}" + "\r\n"
                                         , oApp.tiModType, oApp.idModule, oApp.sVersion, oApp.LastAct, oApp.Started, oApp.PID
                                         , oApp.sHost, oApp.sIpAddr                                   ) ;
                            lsApps.Add( oApp ) ;
                        }
                        } // while ( dr.Read()
                    } // using ( SqlDataReader dr  = cmd.ExecuteReader
                } // using ( SqlCommand cmd = Utils.NewSqlCmdProc
            } catch ( Exception ex ) { 
                Program.LogEx( ex ) ;
            }
            finally { ConnStr.Close( conn, true ) ; }
            string sMsg = sb.ToString( ) ;
            // Hashing the UTF-16 bytes of the table lets an identical listing skip the trace.
            uint       ui    = Murmur2.GetHash( Encoding.Unicode.GetBytes(sMsg), 0 ) ;
            if ( uiHash   != ui ) {
                Audit.Trc( Audit.En.PROTOCOL, sMsg ) ;
                uiHash = ui ;
            }
            return lsApps ;
        } // GetAll( CompSql oSql, bool bInstalledOnly )
        static public List<DbApp> GetInst( CompSql oSql ) {
            return GetAll( oSql, true ) ;
        }

    }
}
