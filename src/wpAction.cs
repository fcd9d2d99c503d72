/*
 * Provides the first wizard page, where the user picks install, upgrade, configure or remove, sets
 * the bridge host and port and the log folder, and chooses the express and service-start options.
 * The constructor fills the controls from Main.Utils and Main.Audit and starts with the option
 * boxes disabled. The Load handler enables only the actions that the modules in Program.lsModule
 * allow, and each radio handler turns on its own options and the restart flag. CanProceed
 * validates the input, saves the settings, tests the bridge connection and, in single-DB mode,
 * marks modules licensed or unsuitable from the licence table. It then publishes the chosen action
 * that Summary and the main form read.
 */
using System;
using System.Windows.Forms;
using WELLERIX.Main;
namespace WELLERIX.AppSuite {
   public partial class wpAction: UserControl, IWizPage {
      /// <summary>
      /// Wizard host, taken from the grandparent control. It is used for tooltips, the page title,
      /// the button set and enabling Next.
      /// </summary>
      private IWizController WizCtl;
      /// <summary>
      /// The page starts in the wizard path; the host may clear this through the interface.
      /// </summary>
      bool IWizPage.IsInPath { get; set; } = true;
      /****************************************************************************/
      public wpAction( Control parent ) {
         // Hidden before being parented, so the page does not appear until WpShow makes it
         // visible.
         this.Visible = false;
         this.Parent = parent;
         // The grandparent must implement IWizController, otherwise this cast throws and the page
         // cannot be built.
         WizCtl = (IWizController)parent.Parent;
         this.Dock = DockStyle.Fill;
         InitializeComponent();
         lbTcpHost.Font
                   = lbTcpPort.Font
                      = lbLogPath.Font
                         = radInstal.Font
                            = radUpgrad.Font
                               = radConfig.Font
                                  = radConfig.Font
                                     = radRemove.Font
                                        = Main.Utils.fntTahBld;

         // The leading '&' makes the first letter of each localized action name the radio button's
         // keyboard mnemonic.
         radInstal.Text = '&' + Properties.Resources.ProgramAction_Inst;
         radUpgrad.Text = '&' + Properties.Resources.ProgramAction_Upgr;
         radConfig.Text = '&' + Properties.Resources.ProgramAction_Cnfg;
         radRemove.Text = '&' + Properties.Resources.ProgramAction_Remv;
         lblInstal.Text = Properties.Resources.wpAction_Instal;
         lblUpgrad.Text = Properties.Resources.wpAction_Upgrad;
         lblConfig.Text = Properties.Resources.wpAction_Config;
         lblRemove.Text = Properties.Resources.wpAction_Remove;
         chIxpress.Text = Properties.Resources.wpAction_Ixpress;
         chUxpress.Text = Properties.Resources.wpAction_Uxpress;
         chSvcAuto.Text = Properties.Resources.wpAction_SvcAuto;
         chSvcStrt.Text = Properties.Resources.wpAction_SvcStart;
         // Range is widened before Value is assigned, because NumericUpDown throws when Value
         // falls outside Minimum..Maximum and the designer leaves Maximum at its default of 100.
         // Without this, a stored port such as 8080 would fail.
         udTcpPort.Minimum = 0;
         udTcpPort.Maximum = ushort.MaxValue;  //  tcp port is U16
         txTcpHost.Text = Main.Utils.sTcpHost;
         udTcpPort.Value = Main.Utils.iTcpPort;
         txLogPath.Text = Main.Audit.sLogPath;
         // The designer sets Minimum to 15 and leaves Maximum at 100, so a stored keep period
         // outside 15..100 makes this assignment throw.
         udLogDays.Value = Main.Audit.iLogKeep;
         WizCtl.SetToolTip( lbTcpHost,  Main.Properties.Resources.dlgCfg_ttTcpHost );
         WizCtl.SetToolTip( txTcpHost,  Main.Properties.Resources.dlgCfg_ttTcpHost );
         WizCtl.SetToolTip( lbTcpPort,  Main.Properties.Resources.dlgCfg_ttTcpPort );
         WizCtl.SetToolTip( udTcpPort,  Main.Properties.Resources.dlgCfg_ttTcpPort );
         WizCtl.SetToolTip( chRst7984,  Properties.Resources.wpAction_ttRst7984    );
         WizCtl.SetToolTip( lbLogPath,  Properties.Resources.wpAction_LogsDesc     );
         WizCtl.SetToolTip( txLogPath,  Properties.Resources.wpAction_LogsDesc     );
         WizCtl.SetToolTip( btLogPath,  Main.Properties.Resources.dlgCfg_ttLogPath );
         WizCtl.SetToolTip( chSvcAuto,  Main.Properties.Resources.dlgCfg_ttSvcAuto );
         WizCtl.SetToolTip( chSvcStrt,  Main.Properties.Resources.dlgCfg_ttSvcStrt );
         img1.Image = Program.oImgList.Images[EnIcon.icoSttRun];
         // Express and service options stay disabled until a radio CheckedChanged handler enables
         // the set that belongs to the checked action.
         lbSvcDflt.Enabled
            = chSvcAuto.Enabled
               = chSvcStrt.Enabled
                  = chIxpress.Enabled
                     = chUxpress.Enabled
                        = false;         // radIsntal.Handlers will enable scrIx, chSvc?? only on demand
         radConfig.Visible
            = lblConfig.Visible
                  = false;               // not implemented yet
      }
      /****************************************************************************/
      private void wpAction_Load( object sender, EventArgs e ) {
         // bCnfg is never set here, so Configure stays disabled and is never preselected.
         bool bInst = false, bUpgr = false, bCnfg = false, bRemv = false;
         // A module that is not installed allows Install, and an installed one allows Remove. A
         // module that reports CanUpgrade allows Upgrade, independently of the other two flags.
         foreach ( CompMsi oComp in Program.lsModule ) {
            if ( !oComp.IsInstalled )   bInst = true;
            if (  oComp.IsInstalled )   bRemv = true;
            if (  oComp.CanUpgrade )    bUpgr = true;
         }
         /* -----------------------------------
         *  prefer INS/UPG/CFG/DEL by this order
         *  ----------------------------------- */
         radInstal.Enabled = lblInstal.Enabled = bInst;
         // Each label is enabled together with its radio, because the label Click handlers only
         // forward to an enabled radio.
         radUpgrad.Enabled = lblUpgrad.Enabled = bUpgr;
         radConfig.Enabled = lblConfig.Enabled = bCnfg;
         radRemove.Enabled = lblRemove.Enabled = bRemv;
         // A radio is preselected only when exactly one action is possible. For example, with
         // every module installed and one upgradable, bUpgr and bRemv are both true, so nothing is
         // checked and the user must choose.
         if ( bInst==true  && bUpgr == false && bCnfg == false && bRemv == false )
            { radInstal.Checked = true; return; }
         if ( bInst == false && bUpgr == true  && bCnfg == false && bRemv == false )
            { radUpgrad.Checked = true; return; }
         if ( bInst == false && bUpgr == false && bCnfg == true  && bRemv == false )
            { radConfig.Checked = true; return; }
         if ( bInst == false && bUpgr == false && bCnfg == false && bRemv == true )
            { radRemove.Checked = true; return; }
      }
      /****************************************************************************/
      public Action GetAction() {
         // Radios share one container, so normally at most one is checked. The if order below
         // still fixes a precedence of Inst, Upgr, Cnfg, Remv.
         bool bInst = radInstal.Checked;
         bool bUpgr = radUpgrad.Checked;
         bool bCnfg = radConfig.Checked;
         bool bRemv = radRemove.Checked;
         // Returns Action.None when no radio is checked, such as after Load found more than one
         // possible action.
         if ( bInst ) return Action.Inst;
         if ( bUpgr ) return Action.Upgr;
         if ( bCnfg ) return Action.Cnfg;
         if ( bRemv ) return Action.Remv;
         return Action.None;
      }
      /****************************************************************************/
      public bool GetXpress() {
         // The express flag counts only for its own action, so a checked box left over from
         // another action is ignored.
         if ( radInstal.Checked ) return chIxpress.Checked;
         if ( radUpgrad.Checked ) return chUxpress.Checked;
         return false;
      }
      /****************************************************************************/
      public bool GetSvcAuto() { return chSvcAuto.Checked; }
      /****************************************************************************/
      public bool GetSvcStart() { return chSvcStrt.Checked; }
      /****************************************************************************/
      private void radInstal_CheckedChanged( object sender, EventArgs e ) {
         /* -----------------------------------
         *  Inst    Ixpress allowed
         *  Upgr/Rmv  Uxpress allowed
         *  ----------------------------------- */
         lbSvcDflt.Enabled
            = chSvcAuto.Enabled
               = chSvcStrt.Enabled
                  = chIxpress.Enabled = radInstal.Checked;
         // CheckedChanged fires on both check and uncheck, so the enable state follows
         // radInstal.Checked, and the restart flag is cleared either way.
         chRst7984.Checked = false;
      }
      /****************************************************************************/
      private void radUpgrad_CheckedChanged( object sender, EventArgs e ) {
         // The shared service checkboxes are also driven by radInstal's handler. Their final state
         // comes from whichever radio handler runs last.
         lbSvcDflt.Enabled
            = chSvcAuto.Enabled
               = chSvcStrt.Enabled
                  = chUxpress.Enabled = radUpgrad.Checked;
         /* -----------------------------------
         *  rst7984 indicates reset 7984 extra msg consuming
         *  ----------------------------------- */
         foreach ( CompMsi oComp in Program.lsModule ) {
            // The first Cctv module that can upgrade sets the restart flag and ends the scan.
            if ( oComp.ModType == ModType.Cctv && oComp.CanUpgrade ) {
               chRst7984.Checked = true;
               return;
            }
         }
         // Without an upgradable Cctv module, only the restart flag is cleared.
         chRst7984.Checked = false;
      }
      /****************************************************************************/
      private void radRemove_CheckedChanged( object sender, EventArgs e ) {
         /* -----------------------------------
         *  rst7984 indicates reset 7984 extra msg consuming
         *  ----------------------------------- */
         chRst7984.Checked = true;
         // This handler does not test radRemove.Checked, so leaving Remove also recomputes the
         // flag from whether a Cctv module is installed.
         foreach ( CompMsi oComp in Program.lsModule ) {
            if ( oComp.ModType == ModType.Cctv && oComp.IsInstalled ) {
               chRst7984.Checked = true;   // needed to complete this CCTV module UNinstallation
               return;
            }
         }
         // Reached only when no installed Cctv module was found.
         chRst7984.Checked = false;         // don't need to bother 7984 any more
      }
      /****************************************************************************/
      private void lblInstal_Click( object sender, EventArgs e ) {
         // Clicking a description label selects its radio only when that action is allowed, so a
         // disabled action cannot be chosen through its label.
         if ( radInstal.Enabled )
            radInstal.Checked = true;
      }
      /****************************************************************************/
      private void lblUpgrad_Click( object sender, EventArgs e ) {
         if ( radUpgrad.Enabled )
            radUpgrad.Checked = true;
      }
      /****************************************************************************/
      private void lblConfig_Click( object sender, EventArgs e ) {
         if ( radConfig.Enabled )
            radConfig.Checked = true;
      }
      /****************************************************************************/
      private void lblRemove_Click( object sender, EventArgs e ) {
         if ( radRemove.Enabled )
            radRemove.Checked = true;
      }
      /****************************************************************************/
      private void btLogPath_Click( object sender, EventArgs e ) {
         // The using block disposes the dialog whether it closes normally or throws.
         using ( FolderBrowserDialog oDlg = new FolderBrowserDialog() ) {
            try {
               oDlg.Description = Properties.Resources.wpAction_LogsDesc;
               // Starts browsing at the current path only when one is typed; an empty box leaves
               // the dialog's default.
               if ( !string.IsNullOrEmpty( txLogPath.Text ) )
                  oDlg.SelectedPath = txLogPath.Text;
               // Cancel leaves the typed path unchanged.
               if ( oDlg.ShowDialog()==DialogResult.OK )
                  txLogPath.Text = oDlg.SelectedPath;
            } catch ( Exception oEx ) {
               // Any exception from the dialog is logged and the path is left as it was.
               Program.LogEx( oEx );
            }
         }
      }
      /****************************************************************************/
      void IWizPage.WpShow() {
         // Sets the title and description and shows Back, Next and Quit, with Next as the second
         // argument passed to ShowButtons.
         WizCtl.ShowPageName( Properties.Resources.wpAction_Name
                           , Properties.Resources.wpAction_Desc );
         WizCtl.ShowButtons( Button.Back | Button.Next | Button.Quit
                           , Button.Next );
         /* -----------------------------------
         *  allow ixpressing only at shift+ctrl
         *  ----------------------------------- */
         chIxpress.Visible = ModifierKeys==(Keys.Shift|Keys.Control);
         Visible = true;
      }
      /****************************************************************************/
      void IWizPage.WpHide() {
         Visible = false;
      }
      /****************************************************************************/
      bool IWizPage.CanProceed() {
         // One builder is shared by the licence-override loop, which clears it after each message,
         // and the skip report, so it is empty when the report starts.
         System.Text.StringBuilder oSB = new System.Text.StringBuilder();
         CompMsi oComp;
         bool bInst = radInstal.Checked;
         bool bUpgr = radUpgrad.Checked;
         bool bCnfg = radConfig.Checked;
         bool bRemv = radRemove.Checked;
         bool bAnyProg = bInst || bUpgr || bCnfg || bRemv;
         // Stored before any validation, so the restart choice is kept even when this call later
         // returns false.
         Program.bRst7984 = chRst7984.Checked;  // to avoid reset @ next access on remove required
         Audit.WriteLine( Audit.EnPfx.Sep, null );
         if ( !bAnyProg )
            return Program.LogMsg( Audit.EnLvl.Warning, Properties.Resources.wpAction_Req );
         // Whitespace is trimmed in the text boxes themselves, so the saved and tested values
         // match what the user then sees.
         Utils.TrimText( txTcpHost );
         Utils.TrimText( txLogPath );
         // Host and port must form a valid address and the log path must not be empty before the
         // more specific checks run.
         if ( !Comm.IsValidAddr( txTcpHost.Text, (int)udTcpPort.Value )
         ||   string.IsNullOrEmpty( txLogPath.Text )
            )
            return Program.LogMsg( Audit.EnLvl.Warning, Main.Properties.Resources.dlgCfg_WrnRequired );
         // The bridge host may not be this computer's own name, compared case-insensitively.
         if ( string.Compare( txTcpHost.Text, Environment.MachineName, ignoreCase:true )==0 )
            return Program.LogMsg( Audit.EnLvl.Error, Main.Properties.Resources.dlgCfg_ttTcpHost );
         if ( !System.IO.Directory.Exists( txLogPath.Text ) )
            return Program.LogMsg( Audit.EnLvl.Warning, Main.Properties.Resources.sErr_InvalidPath, txLogPath.Text );
         // The log path is normalized and written back to the box before it is saved, so the
         // config and the UI hold the same string.
         txLogPath.Text = Main.Utils.EnsureProperPath( txLogPath.Text );
         Program.SetConfigValue( "sLogPath", txLogPath.Text, Microsoft.Win32.RegistryValueKind.String );
         // The decimal keep period is cast to int because it is stored as a DWORD value.
         Program.SetConfigValue( "iLogDays", (int)udLogDays.Value, Microsoft.Win32.RegistryValueKind.DWord );  // reg doesn't have i64
         // Shows a wait cursor on the wizard window while the connection test runs.
         using ( TerraNova.Utils.WaitCursor oCsr = new TerraNova.Utils.WaitCursor( this.Parent.Parent, false ) ) {
            try {
               // Next is disabled so the user cannot proceed again while the test is running.
               WizCtl.EnableNext( false );
               /* -----------------------------------
               *  Store updates TcpName/Port, test connection
               *  ----------------------------------- */
               Utils.sTcpHost = txTcpHost.Text;
               Utils.iTcpPort = (int)udTcpPort.Value;
               lbVerConn.Text = string.Format( Main.Properties.Resources.dlgCfg_lbVerConn, Utils.sTcp7984 );
               Audit.WriteLine();
               Audit.Trc( Audit.En.App, lbVerConn.Text );
               img1.Visible = lbVerConn.Visible = true;
               // Forces a repaint so the "verifying" label and icon appear before the blocking
               // connect.
               this.Update();
               Comm.TcpDoConn(); // throw if unable, using updated Host/Port
               // Host and port are persisted only after a successful connection.
               Program.SetConfigValue( "sTcpHost", Utils.sTcpHost, Microsoft.Win32.RegistryValueKind.String );
               Program.SetConfigValue( "iTcpPort", Utils.iTcpPort, Microsoft.Win32.RegistryValueKind.DWord );
            } catch ( Exception oEx ) {
               Program.LogEx( oEx, Audit.EnLvl.Error
                             , Main.Properties.Resources.sErr_ConnNone
                             , Main.Properties.Resources.sMsg_7984_Bridge, Utils.sTcp7984
                             );
               // A failed connection keeps the user on this page; the finally block still runs
               // first.
               return false;
            } finally {
               // Runs on success and on failure: logs the licence table and licence counts,
               // disconnects, hides the progress indicator and re-enables Next.
               Audit.Data( Comm.baLicAppID, Audit.EnLvl.Trace
                         , Properties.Resources.wpAction_Licenses );
               Audit.Trc( Audit.En.App, Main.Properties.Resources.sMsg_WiFiLic
                        , Comm.siLicMaxWFs, Comm.Lic7987str );
               Comm.TcpDisConn();
               img1.Visible = lbVerConn.Visible = false;
               WizCtl.EnableNext( true );
            }
            #region detect FORCE'ing without license
            // Scans command-line arguments. "/nowarn" sets Program.bNoWarns. Each listed "-nn"
            // argument removes the first matching ID from licence slots 2..39, and other arguments
            // are skipped.
            for ( int iN = 0; iN < Program.asArg.Length; iN++ ) {
               string sArg = Program.asArg[iN];
               if ( sArg.CompareTo( "/nowarn" ) == 0 ) {
                  Program.bNoWarns = true;
                  continue;
               }
               if ( sArg[0] != '-' )
                  continue;
               byte bAppID;
               // Each accepted argument maps to the byte with the same hex digits; for example
               // "-81" becomes 0x81.
               if ( sArg.CompareTo( "-83" ) == 0 )      bAppID = 0x83;
               else if ( sArg.CompareTo( "-80" ) == 0 ) bAppID = 0x80;
               else if ( sArg.CompareTo( "-81" ) == 0 ) bAppID = 0x81;
               else if ( sArg.CompareTo( "-82" ) == 0 ) bAppID = 0x82;
               else if ( sArg.CompareTo( "-85" ) == 0 ) bAppID = 0x85;
               else if ( sArg.CompareTo( "-86" ) == 0 ) bAppID = 0x86;
               else if ( sArg.CompareTo( "-87" ) == 0 ) bAppID = 0x87;
               else if ( sArg.CompareTo( "-70" ) == 0 ) bAppID = 0x70;
               else
                  continue;
               for ( int iApp= 2; iApp<40; iApp++ )
                  if ( Comm.baLicAppID[iApp] == bAppID ) { // -nn was binded to a License
                     // Writing 0xFF keeps the slot non-zero, so the later licence scan passes it
                     // without breaking and no module matches it. For example, if slot 5 held
                     // 0x81, modules with tiAppID 0x81 are no longer marked licensed.
                     Comm.baLicAppID[iApp] = 0xFF;        // "nuke" it from license list
                     oSB.AppendFormat( Properties.Resources.wpAction_NoLic0, bAppID ); oSB.AppendLine();
                     break;
                  }
               // The override message is traced per argument and the builder cleared, so the skip
               // report later starts empty.
               if ( oSB.Length > 0 ) {
                  Audit.Trc( Audit.En.App, oSB.ToString() );
                  oSB.Clear();
               }
            }
            #endregion
            #region find out IS | NOT D B module present
            bool bMySQL = false;
            bool bSqlsv = false;
            /* -----------------------------------
            *  seek if SingleDB mode 8/8
            *  ----------------------------------- */
            for ( int iN = 2; iN < 40; iN++ ) {
               byte iAppID = Comm.baLicAppID[iN];
              if ( iAppID == 0x80 ) bMySQL = true;
               else
               if ( iAppID == 0x83 ) bSqlsv = true;
               else
               if ( iAppID == 0x00 ) break;
               for ( int iComp = 0; iComp < Program.lsModule.Count; iComp++ ) {
                  oComp = Program.lsModule[iComp];
                  if ( oComp.tiAppID == iAppID ) {
                     oComp.IsLicensed = true;
                  }
               }
            }
            // Everything up to the closing brace before the end of the using block runs only in
            // single-DB mode, including the suitability pruning and the skip report.
            if ( Program.bSingleDB ) {
               for ( int iComp = 0; iComp < Program.lsModule.Count; iComp++ ) {
                  oComp = Program.lsModule[iComp];
                  // Only the first SQL database module in list order is licensed, whatever the
                  // licence table says.
                  if ( oComp.IsSqlDb ) {
                     oComp.IsLicensed = true;
                     break;
                  }
               }
            #region A_MESS only! - proper code in mod-sql.cs
            /* -----------------------------------
             *  without license, no SQL modules are suitable, but one will be licensed
             *  with license, MY(PG) xor SQL will be suitable, as well as same category modules
             *  ----------------------------------- */
            /* -----------------------------------
             *  - check MySQL(PGSql) and SQL Server 2005 Express licensed/suitable only
             *  ----------------------------------- */
            if ( bSqlsv && !bMySQL ) {
               // When only bSqlsv is set, the four *_Sql modules are marked unsuitable.
               for ( int iComp = 0; iComp < Program.lsModule.Count; iComp++ ) {
                  oComp = Program.lsModule[iComp];
                  if ( oComp.idModule == Module.Srv_Sql
                  ||   oComp.idModule == Module.WiF_Sql
                  ||   oComp.idModule == Module.Cus_Sql
                  ||   oComp.idModule == Module.Sav_Sql
                     )
                     oComp.IsSuitable = false;
               }
            } else
            if ( bMySQL && !bSqlsv) {
               // When only bMySQL is set, the four *_Pgsq modules are marked unsuitable.
               for ( int iComp = 0; iComp < Program.lsModule.Count; iComp++ ) {
                  oComp = Program.lsModule[iComp];
                  if ( oComp.idModule == Module.Srv_Pgsq
                  ||   oComp.idModule == Module.WiF_Pgsq
                  ||   oComp.idModule == Module.Cus_Pgsq
                  ||   oComp.idModule == Module.Sav_Pgsq
                     )
                     oComp.IsSuitable = false;
               }
            }
            /* -----------------------------------
             *  dont install 2005Express and skip Browser SqlNoIX modules, regardless of lic.
             *  ----------------------------------- */
            else if ( !bMySQL && !bSqlsv) {
              // With neither flag, all eight Pgsq and Sql modules are marked unsuitable.
              for ( int iComp = 0; iComp < Program.lsModule.Count; iComp++ ) {
                  oComp = Program.lsModule[iComp];
                  if ( oComp.idModule == Module.Srv_Pgsq || oComp.idModule == Module.WiF_Pgsq
                  ||   oComp.idModule == Module.Srv_Sql || oComp.idModule == Module.WiF_Sql
                  ||   oComp.idModule == Module.Cus_Pgsq || oComp.idModule == Module.Cus_Sql
                  ||   oComp.idModule == Module.Sav_Pgsq || oComp.idModule == Module.Sav_Sql
                     )
                     oComp.IsSuitable = false;
               }
            } else { // both not skipped
               // With both flags, Srv_Pgsq, WiF_Pgsq, Cus_Sql and Sav_Sql are marked unsuitable,
               // leaving one of each pair.
               for ( int iComp = 0; iComp < Program.lsModule.Count; iComp++ ) {
                  oComp = Program.lsModule[iComp];
                  if ( oComp.idModule == Module.Srv_Pgsq || oComp.idModule == Module.Cus_Sql
                  ||   oComp.idModule == Module.Sav_Sql  || oComp.idModule == Module.WiF_Pgsq
                     )
                     oComp.IsSuitable = false;
               }
            }
            #endregion
            // Lists every unsuitable module, including any marked unsuitable elsewhere, in one
            // trace entry.
            for ( int iComp = 0; iComp < Program.lsModule.Count; iComp++ ) {
               oComp = Program.lsModule[iComp];
               if ( !oComp.IsSuitable ) {
                  oSB.AppendFormat( Properties.Resources.Program_Skipping, oComp.sSource );
                  oSB.AppendLine();
               }
            }
            if ( oSB.Length > 0 )
               Audit.Trc( Audit.En.App, oSB.ToString() );
            }
            #endregion
         }
         // Reached only after all checks passed, so the published action reflects a validated
         // page.
         Program.iAction = GetAction();
         Program.sAction=( Program.iAction == Action.Inst ) ? Properties.Resources.ProgramAction_Inst
                        :( Program.iAction == Action.Upgr ) ? Properties.Resources.ProgramAction_Upgr
                        :( Program.iAction == Action.Cnfg ) ? Properties.Resources.ProgramAction_Cnfg
                        :( Program.iAction == Action.Remv ) ? Properties.Resources.ProgramAction_Remv
                        : null;
         // The main form's perform button takes the action name, with '&' making its first letter
         // the mnemonic.
         Program.oFrmMain.btPerf.Text = '&' + Program.sAction;
         // Always true here, since a missing action returned earlier.
         return bAnyProg;
      }
      /****************************************************************************/
      string IWizPage.Summary {
         get {
            // Reads Program.sAction, which CanProceed sets, so the summary is meaningful only
            // after the page has been accepted. Action and options are separated by tab
            // characters.
            System.Text.StringBuilder oSB = new System.Text.StringBuilder( "Chosen ACTION:\t" );
            oSB.Append( Program.sAction.ToUpper() );
            if ( GetXpress() ) oSB.Append( Properties.Resources.wpAction_Express );
            oSB.Append( '\t' );
            if ( GetSvcAuto() ) oSB.Append( Properties.Resources.wpAction_SvcAuto );
            if ( GetSvcStart() )oSB.Append( Properties.Resources.wpAction_SvcStart );
            return oSB.ToString();
         }
      }
   }
}
