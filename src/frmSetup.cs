/*
 * Runs a multi-page setup wizard and then installs, upgrades or removes the suite's MSI packages,
 * Windows services and SQL databases. Load and Init build an ordered list of pages. Next and Back
 * walk that list and skip pages whose IsInPath is false, and Perform runs the chosen action. Each
 * long operation (msiexec, a service state change, a SQL batch) runs on the one shared
 * BackgroundWorker: the caller attaches a DoWork handler, polls IsBusy while pumping messages,
 * reads the result from oBgExc and bBgCnc, and then detaches the handler. A System.Threading.Timer
 * hands work to the UI thread through fnTick: first a one-shot Init, then a per-second elapsed
 * display between ElapsedBeg and ElapsedEnd.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using WELLERIX.Main;
using WELLERIX.AppSuite.Properties;
using Microsoft.Win32;

namespace WELLERIX.AppSuite
{
    // -------------------------------------------------------------------------
    public partial class frmSetup : Form, IWizController
    {
        /// <summary>
        /// Signature of the work the timer callback runs on the UI thread; fnTick holds the current
        /// one, or null to make ticks do nothing.
        /// </summary>
        private delegate void fTick();      // periodic timer

        /// <summary>
        /// Created in Load as a one-shot timer (due in 1000 ms, period -1) that triggers Init.
        /// ElapsedBeg replaces it with a one-second periodic timer, and FormClosing disposes it.
        /// </summary>
        private System.Threading.Timer oTimer;                  // periodic timer object
        /// <summary>
        /// Read by oTimer_Tick on every tick: Init at load, ElapsedTick after ElapsedBeg, null
        /// after ElapsedEnd.
        /// </summary>
        private fTick               fnTick;                     // user worker function
        /// <summary>
        /// Start of the whole Perform run; ElapsedTick shows Now minus this value in lblTimer.
        /// </summary>
        private DateTime            dtProgr;                    // progress timer start
        /// <summary>
        /// One worker is shared by msiexec runs, service control and SQL commands. Each caller adds
        /// its own DoWork handler, runs the worker, waits for IsBusy to clear and removes the
        /// handler in finally, so only one operation can be in flight at a time.
        /// </summary>
        private BackgroundWorker    oBgWrk;                     // background worker object to wrap Process
        /// <summary>
        /// Set from e.Cancelled by the completion handler; ExecMsi and RunScript turn a true value
        /// into an abort exception.
        /// </summary>
        private bool                bBgCnc;                     // background worker cancelled
        /// <summary>
        /// Each DoWork handler clears this before it starts, and the completion handler copies
        /// e.Error into it. The polling caller rethrows it on the UI thread.
        /// </summary>
        private Exception           oBgExc;                     // background worker exception
        /// <summary>
        /// Handed to oBgWrkr_DoAppWork by ExecMsi for the length of one msiexec run, then set back
        /// to null.
        /// </summary>
        private Process             oProcess;                   // application MSI setup object
        /// <summary>
        /// Service that oBgWrkr_DoWinSvc drives; set and cleared by WinSvcCtrl around each run.
        /// </summary>
        private ServiceController   oWinSvc;                    // win service handle object
        /// <summary>
        /// Target state for oBgWrkr_DoWinSvc: Stopped calls Stop, and any other value calls Start.
        /// </summary>
        private ServiceControllerStatus iSvcSta;                // win service required state
        /// <summary>
        /// Pieces of the current script after RunScript splits it on lines that begin with "go";
        /// RunScript walks it in order.
        /// </summary>
        private String[]            saCmd;                      // query command strings
        /// <summary>
        /// Minus one second. Each ElapsedTick adds it to tsTout, so the timeout shown in lblTimes
        /// counts down.
        /// </summary>
        private TimeSpan            tsTick = new TimeSpan (0, 0, -1);   // progress timer increment
        /// <summary>
        /// Remaining command timeout shown after the slash in lblTimes. RunScript sets it to the
        /// command's timeout before each batch.
        /// </summary>
        private TimeSpan            tsTout;                     // current command timeout
        /// <summary>
        /// Start of the current SQL batch, used for the elapsed part of lblTimes.
        /// </summary>
        private DateTime            dtCmd;                      // current command est started

        // ---------------------------------------------------------------------
        private wpAction        wpActn;         // radio options - install/upgrade/remove
        private wpCompon        wpComp;         // product components selection

        /// <summary>
        /// After the components page, btNext_Click sets this page's IsInPath from Program.bUseSql.
        /// </summary>
        private wpSqlHost       wpHost;         // SQL host connection string
        /// <summary>
        /// Created only in single-database mode when the last SQL module is not yet installed, so
        /// it may stay null; btNext_Click checks for that.
        /// </summary>
        private wpSqlSize       wpSize;         // SQL file group sizes
        /// <summary>
        /// Filled in parallel with wpaApps in Init: index i of both lists belongs to the same
        /// CompSql, and Init adds the two pages to wpaPage as a pair.
        /// </summary>
        private List<wpSqlData> wpaData;        // SQL db pages
        private List<wpSqlApps> wpaApps;        // SQL app pages
        private wpSummary       wpSumm;
        private wpPrgress       wpPrgr;
        private wpZFinish       wpFini;         // setup complete
        /// <summary>
        /// Ordered page list that Next and Back move through. Its last three entries are summary,
        /// progress and finish, and btPerf_Click steps through them by raising iCurPage directly.
        /// </summary>
        private List<IWizPage>  wpaPage;        // all pages
        /// <summary>
        /// Starts at 0, the license page, which Load shows first.
        /// </summary>
        private Int16           iCurPage;       // index of current page
        /// <summary>
        /// Public flag: set true by Next and false by Back, so it records the direction of the last
        /// move.
        /// </summary>
        public  bool            bWizNext;

        /// <summary>
        /// Two icon indexes for the progress page. ElapsedTick shows iIco0 on even seconds and
        /// iIco1 on odd ones, and setting both to the same value stops the blinking.
        /// </summary>
        private Int32 iIco0;
        private Int32 iIco1;

        // ---------------------------------------------------------------------
        public frmSetup ()
        {
            // Runs the designer setup first, so every control exists before the lines below change
            // it.
            InitializeComponent ();
            Icon = Resources.icoSetup;
            Font = Utils.fntTahoma;
            // IntPtr.Size << 3 turns pointer bytes into bits, so a 64-bit process gets " [x64]" in
            // the title (8 << 3 = 64) and a 32-bit one gets " [x32]".
            Text = Utils.sMsgTitle + String.Format (" [x{0}]", IntPtr.Size << 3);
            // Perf sits where Next is and Cancel sits where Quit is, so whichever of each pair
            // ShowButtons makes visible appears in the same place.
            btPerf.Left = btNext.Left;
            btCncl.Left = btQuit.Left;

            pnlTop.BackgroundImage = Resources.imgSetup;
            lblTopName.Font = Utils.fntTahBld;
            // Version label shows the product version followed by the build time in yyyy-MMM-dd
            // HH:mm format.
            lblVersion.Text = Resources.frmSetup_Version + Application.ProductVersion;
            lblVersion.Text += Resources.frmSetup_Built + Utils.dtBuilt.ToString ("yyyy-MMM-dd HH:mm");
            ttInfo.SetToolTip (chVerbose, Resources.frmSetup_ttVerbose);

            // The form does not start at MaximumSize, so this call grows it to 804 by 602 and
            // centres it on the primary screen. LoadWndPos in Load may then move it again.
            lblTopName_DoubleClick (this, null);
        } // constructor

        // ---------------------------------------------------------------------
        private void frmSetup_Load (Object sender, EventArgs e)
        {
            using (new TerraNova.Utils.WaitCursor (this, false))
            {
                // Restores the saved window position, after the constructor has already resized
                // and centred the form.
                Utils.LoadWndPos (this);

                wpaData = new List<wpSqlData> ();
                wpaApps = new List<wpSqlApps> ();
                wpaPage = new List<IWizPage> ();
                // Only the license and machine pages exist until Init has loaded the component
                // list; all other pages are added after them.
                wpaPage.Add (new wpLicense(pnlMid));
                wpaPage.Add (new wpMachine(pnlMid));
                wpaPage[iCurPage].WpShow ();

                oBgWrk = new BackgroundWorker ();
                oBgWrk.WorkerReportsProgress = false;
                // The completion handler is attached once for the form's life, whereas DoWork
                // handlers are attached per operation.
                oBgWrk.RunWorkerCompleted += oBgWrkr_RunWorkerCompleted;

                // Info messages from the shared SQL connection go to the audit log until
                // FormClosing detaches this handler.
                Program.oSqlConn.InfoMessage += oSqlConn_InfoMessage;
                // Init runs on the UI thread through oTimer_Tick about one second after load.
                // Until it finishes, btNext stays disabled with its designer caption.
                fnTick = Init;
                // Period -1 makes this a one-shot timer, so Init runs only once.
                oTimer = new System.Threading.Timer(oTimer_Tick, null, 1000, -1);
            }
        } // frmSetup_Load

        // ---------------------------------------------------------------------
        private void frmSetup_FormClosing (Object sender, FormClosingEventArgs e)
        {
            // Closing never waits on a page's field check; Mono checks the fields of every page,
            // shown or not, when the window closes.
            e.Cancel = false;
            // Detached so the shared connection stops calling this form's handler once the form
            // closes.
            Program.oSqlConn.InfoMessage -= oSqlConn_InfoMessage;
            Utils.SaveWndPos (this);
            // Null-conditional, so closing works even if Load never created the timer; oTimer_Tick
            // also checks IsDisposed.
            oTimer?.Dispose ();
        } // frmSetup_FormClosing

        // ---------------------------------------------------------------------
        private void Init ()
        {
            // After the loop below, this holds the last SQL database module in lsModule order, or
            // null if there is none; the size-page test uses it.
            CompSql oSql = null;

            using (new TerraNova.Utils.WaitCursor (this, false))
            try
            {
                // If the component list fails to load, the wizard closes and reports
                // DialogResult.No to its caller.
                if (!Program.LoadComponents ())
                {
                    btQuit_Click (this, null);
                    DialogResult = DialogResult.No;
                    return;
                }

                // Each SQL database module gets one data page and one apps page, created here but
                // added to the page list further down.
                foreach (var m in Program.lsModule)
                if (m.IsSqlDb)
                {
                    oSql = (CompSql)m;
                    wpaData.Add (new wpSqlData (pnlMid, oSql));
                    wpaApps.Add (new wpSqlApps (pnlMid, oSql));
                }

                // Fixed page order: detect, action, components, SQL host, optional SQL size, the
                // data and apps page pairs, then summary, progress and finish.
                wpaPage.Add (new wpDetect(pnlMid));
                wpaPage.Add (wpActn = new wpAction(pnlMid));
                wpaPage.Add (wpComp = new wpCompon(pnlMid));
                wpaPage.Add (wpHost = new wpSqlHost(pnlMid));
                // The size page exists only in single-database mode when the last SQL module found
                // above is not installed yet.
                if (Program.bSingleDB && oSql != null && !oSql.IsInstalled)
                    wpaPage.Add (wpSize = new wpSqlSize(pnlMid, oSql));

                // The pairs alternate: data 0, apps 0, data 1, apps 1, and so on.
                for (Int32 i=0; i<wpaData.Count; ++i)
                {
                    wpaPage.Add (wpaData[i]);
                    wpaPage.Add (wpaApps[i]);
                }

                wpaPage.Add (wpSumm = new wpSummary(pnlMid));
                wpaPage.Add (wpPrgr = new wpPrgress(pnlMid));
                wpaPage.Add (wpFini = new wpZFinish(pnlMid));

                // Next gets its Accept caption and becomes enabled only after the whole page list
                // is built. If anything above throws, the button stays disabled.
                btNext.Text = Resources.frmSetup_btAccept;
                btNext.Enabled = true;
            }
            catch (Exception ex)
            {
                // A failure is logged as a fault and the wizard stays on the page it is showing.
                Program.LogEx (ex, Audit.EnLvl.Fault);
            }
        } // Init

        // ---------------------------------------------------------------------
        private void ElapsedTick ()
        {
            // One Now value serves both the total and the per-command display, so the two agree.
            DateTime dtTick = DateTime.Now;
            TimeSpan tsUsed = dtTick.Subtract (dtProgr);

            // The hh format shows only the hours part of the TimeSpan, so days are not shown; 65
            // seconds, for example, shows as 00:01:05.
            lblTimer.Text = tsUsed.ToString (@"hh\:mm\:ss");
            lblTimer.Update ();

            // When the two icons differ, the icon blinks once a second; at 7 seconds, for example,
            // 7 & 1 is 1, so iIco1 is shown.
            if (iIco0 != iIco1)
                wpPrgr.SetPrgrIcon (((tsUsed.Seconds & 0x01) == 0)? iIco0 : iIco1);

            // lblTimes is visible only while RunScript has DatabaseOp(true) in effect, so the
            // countdown runs only during SQL batches.
            if (lblTimes.Visible)
            {
                // Each call takes one second off tsTout. RunScript calls this right after setting
                // a 30-second timeout, for example, so the first display already reads 00:00:29.
                tsTout = tsTout.Add (tsTick);
                lblTimes.Text = dtTick.Subtract (dtCmd).ToString (@"hh\:mm\:ss") + " / " + tsTout.ToString (@"hh\:mm\:ss");
                lblTimes.Update ();
            }
        } // ElapsedTick

        // ---------------------------------------------------------------------
        internal void ElapsedBeg ()
        {
            // Marks the start of the run for ElapsedTick, before the timer that calls it exists.
            dtProgr = DateTime.Now;
            fnTick = ElapsedTick;
            // A new timer replaces the one-shot startup timer, which is disposed, and fires every
            // second. fnTick is switched to ElapsedTick before the timer starts.
            oTimer.Dispose ();
            // ElapsedEnd only pauses this timer with Change, so a later ElapsedBeg can dispose it
            // here and create a fresh one.
            oTimer = new System.Threading.Timer (oTimer_Tick, null, 1000, 1000);   // update once per second
            lblElapsed.Visible = (lblTimer.Visible = true);
            // Immediate tick, so the labels show 00:00:00 at once instead of after the first
            // second.
            ElapsedTick ();
        } // ElapsedBeg

        // ---------------------------------------------------------------------
        internal void ElapsedEnd ()
        {
            // Cleared before the timer is paused, so a callback already under way reads null and
            // does nothing.
            fnTick = null;
            // Infinite due time and period stop the timer without disposing it.
            oTimer.Change (Timeout.Infinite, Timeout.Infinite);
            lblElapsed.Visible = (lblTimer.Visible = false);
        } // ElapsedEnd

        // ---------------------------------------------------------------------
        private void oTimer_Tick (Object state)
        {
            // The callback runs on a thread-pool thread. Invoke marshals the work onto the UI
            // thread and waits for it; fnTick is read once, as the UI thread may clear it.
            fTick fn = fnTick;
            // A tick that arrives after the form is disposed is dropped rather than invoked.
            if (fn != null && !IsDisposed)
                Invoke (fn);
        } // oTimer_Tick

        // ---------------------------------------------------------------------
        private void lblVersion_DoubleClick (Object sender, EventArgs e)
        {
            // Double-clicking the version label opens the audit log.
            Audit.ViewLog ();
        } // lblVersion_DoubleClick

        // ---------------------------------------------------------------------
        private void lblTopName_DoubleClick (Object sender, EventArgs e)
        {
            // Toggles between the minimum and maximum sizes; the header panel and its labels share
            // this handler.
            Size = (Size == MaximumSize)? MinimumSize : MaximumSize;
            Rectangle scn = Screen.PrimaryScreen.WorkingArea;
            // Centres on the primary screen's working area, where >> 1 halves the difference: a
            // 1920-pixel-wide area and an 804-pixel form give (1920 - 804) >> 1 = 558.
            Left = (scn.Width - Width) >> 1;
            Top = (scn.Height - Height) >> 1;
        } // lblTopName_DoubleClick

        // ---------------------------------------------------------------------
        private void frmSetup_Resize (Object sender, EventArgs e)
        {
            // Header texts shift right by half of the width beyond the minimum. At 804 wide
            // against a minimum of 504, iRt is 300 >> 1 = 150, so lblTopName moves from 144 to
            // 294; the base offsets match the designer positions.
            Int32 iRt = (Size.Width - MinimumSize.Width) >> 1;
            lblTopName.Left = 144 + iRt;
            lblTopDesc.Left = 160 + iRt;
            chVerbose .Left = 164 + iRt;
        } // frmSetup_Resize

        // ---------------------------------------------------------------------
        private void DatabaseOp (Boolean bShow)
        {
            // Shows or hides the row-count and command-time labels together; lblTimes being
            // visible is what turns on the countdown in ElapsedTick.
            lblTable  .Visible = lblTbRows.Visible =
            lblTimeout.Visible = lblTimes .Visible = bShow;
            // Repaints at once, as the UI thread is otherwise busy in a polling loop.
            Update ();
        } // DatabaseOp

        // ---------------------------------------------------------------------
        public void ShowVerbose (Boolean bShow)
        {
            // Public hook for pages to show or hide the verbose-log checkbox, whose value is later
            // passed to every msiexec call.
            chVerbose.Visible = bShow;
            Update ();
        } // ShowVerbose

        // ---------------------------------------------------------------------
        public void ToolTipShow (Control ctl)
        {
            // Shows on demand whatever text is already registered for the control.
            ttInfo.Show (ttInfo.GetToolTip (ctl), ctl);
        } // ToolTipShow

        // ---------------------------------------------------------------------
        public void ToolTipHide (Control ctl)
        {
            ttInfo.Hide (ctl);
        } // ToolTipHide

        // ---------------------------------------------------------------------
        void IWizController.ShowPageName(String name, String desc)
        {
            lblTopName.Text = name;
            lblTopDesc.Text = desc;
        } // IWizController.ShowPageName

        // ---------------------------------------------------------------------
        void IWizController.ShowButtons(Button buttons, Button dflt)
        {
            // Button is tested as a set of flag bits; each bit makes one bottom-panel button
            // visible.
            btBack.Visible = ((buttons & Button.Back) != 0) ;
            btNext.Visible = ((buttons & Button.Next) != 0) ;
            btPerf.Visible = ((buttons & Button.Perf) != 0) ;
            btCncl.Visible = ((buttons & Button.Cncl) != 0) ;
            btQuit.Visible = ((buttons & Button.Quit) != 0) ;
            // Perf is re-enabled every time it is shown, so a page that needs it disabled must do
            // that after this call.
            btPerf.Enabled = btPerf.Visible ;

            // AcceptButton changes only when dflt matches one of the five buttons; any other value
            // leaves the previous default in place.
            if (dflt == Button.Back) AcceptButton = btBack;
            if (dflt == Button.Next) AcceptButton = btNext;
            if (dflt == Button.Perf) AcceptButton = btPerf;
            if (dflt == Button.Cncl) AcceptButton = btCncl;
            if (dflt == Button.Quit) AcceptButton = btQuit;
        } // IWizController.ShowButtons

        // ---------------------------------------------------------------------
        void IWizController.EnableNext(bool bEnable)
        {
            btNext.Enabled = bEnable;
        } // IWizController.EnableNext

        // ---------------------------------------------------------------------
        bool IWizController.IsNextEnabled
        {
            get { return btNext.Enabled; }
        } // IWizController EnableNext

        // ---------------------------------------------------------------------
        void IWizController.SetToolTip(Control ctl, String sCaption)
        {
            ttInfo.SetToolTip(ctl, sCaption);
        } // IWizController.SetToolTip

        // ---------------------------------------------------------------------
        private void btQuit_Click (Object sender, EventArgs e)
        {
            // Close raises FormClosing, which saves the window position and disposes the timer.
            Close ();
        } // btQuit_Click

        // ---------------------------------------------------------------------
        private void btBack_Click (Object sender, EventArgs e)
        {
            // Hides the current page, then steps backwards to the nearest page whose IsInPath is
            // true. The walk stops at index 0 even if that page is not in the path; from page 5
            // with page 4 out of the path, for example, it lands on 3.
            wpaPage[iCurPage].WpHide ();
            while (0 < iCurPage && iCurPage <= wpaPage.Count-1)
                if (wpaPage[--iCurPage].IsInPath) break;
            // Returning to the first page restores the Accept caption that Next replaced.
            if (iCurPage == 0) btNext.Text = Resources.frmSetup_btAccept;
            // Records that the last move was backwards.
            bWizNext = false;
            wpaPage[iCurPage].WpShow ();
        } // btBack_Click

        // ---------------------------------------------------------------------
        private void btNext_Click (Object sender, EventArgs e)
        {
            // The page's own CanProceed check can keep the wizard where it is; a false result
            // leaves the page shown and changes nothing.
            IWizPage oPge = wpaPage[iCurPage];
            if (!oPge.CanProceed ())    return;

            oPge.WpHide ();
            // When the action page is left, the component list is refreshed before the components
            // page is shown.
            if     (oPge is wpAction) wpComp.ShowItems ();
            else if(oPge is wpCompon)
            {
                ((IWizPage)wpHost).IsInPath = Program.bUseSql;
                if (wpSize != null)
                    ((IWizPage)wpSize).IsInPath = Program.bUseSql;
            }

            // Steps forward to the next page whose IsInPath is true, and stops at the last index
            // even if that page is not in the path. From 3 with pages 4 and 5 out of the path, for
            // example, it lands on 6.
            while (0 <= iCurPage && iCurPage < wpaPage.Count-1)
                if (wpaPage[++iCurPage].IsInPath)
                    break;
            // Any page after the first gets the Next caption in place of Accept.
            if (iCurPage > 0)
                btNext.Text = Resources.frmSetup_btNext;

            bWizNext = true;
            wpaPage[iCurPage].WpShow ();
        } // btNext_Click

        // ---------------------------------------------------------------------
        private void btPerf_Click (Object sender, EventArgs e)
        {
            Boolean bOutcome = false;
            StringBuilder sb = new StringBuilder ();
            using (new TerraNova.Utils.WaitCursor (this, false))
            {
                // The summaries of the action, component, host and each data page are joined and
                // written to the audit log as one line before any work starts.
                sb.Append (((IWizPage)wpActn).Summary);
                sb.Append (((IWizPage)wpComp).Summary);
                sb.Append (((IWizPage)wpHost).Summary);
                foreach (var pg in wpaData)
                    sb.Append (((IWizPage)pg).Summary);
                Audit.WriteLine (Audit.EnPfx.OpGen, sb.ToString ());

                // Moves from the summary page to the progress page by index, which relies on Init
                // adding wpSumm directly before wpPrgr.
                wpaPage[iCurPage++].WpHide ();
                wpaPage[iCurPage].WpShow ();

                // Packs three values by addition into one Int32 (bit 24 and up, bit 16 and up, and
                // the low bits) and inverts every bit with ^ -1. For example, unlicensed with 2
                // and 5 gives 0x00020005, which becomes 0xFFFDFFFA.
                Int32 iLicense = ((Comm.IsLicensed (135) ? 0x0A<<24 : 0x00)
                                + (Comm.tiLicMaxGWs << 16)
                                + (Comm.siLicMaxWFs      )) ^ -1;

                Int32 iMsiPort;
                try
                {
                    // These options are written before any msiexec run and removed again in
                    // finally, so they exist only for this run.
                    Program.SetConfigValue ("bSvcAuto", wpActn.GetSvcAuto (), RegistryValueKind.DWord);
                    Program.SetConfigValue ("bSvcStart", wpActn.GetSvcStart (), RegistryValueKind.DWord);
                    Program.SetConfigValue ("bVerbose", chVerbose.Checked, RegistryValueKind.DWord);
                    Program.SetConfigValue ("sSvc7984", Program.sSvc7984);

                    // Port 0 lets the system pick a free loopback port; the real port can be read
                    // from LocalEndpoint only after Start.
                    Program.oMsiSrvr    = new TcpListener (new IPEndPoint (IPAddress.Loopback, 0));
                    Program.lsTcpMsi    = new List<TcpComm> ();

                    Program.oMsiSrvr.Start ();
                    // The thread that accepts connections starts only after the listener is
                    // running.
                    Utils.thTcpComm = Utils.NewThread (Program.AcceptTcpConn, true);
                    Program.SetConfigValue ("iLogPort", iMsiPort = ((IPEndPoint)Program.oMsiSrvr.LocalEndpoint).Port, RegistryValueKind.DWord);
                    // The stored license value is XORed with Utils.BinaryReverse of this run's
                    // port, so it is tied to the port stored just before it.
                    Program.SetConfigValue ("iLicense", iLicense ^ (Int32)Utils.BinaryReverse ((UInt32)iMsiPort), RegistryValueKind.DWord);
                    Program.SetConfigValue ("sSqlHost", Program.oConnStr.sHost);

                    Audit.Trc (Audit.En.OpGen, "Listening on {0}.", Program.oMsiSrvr.LocalEndpoint) ;
                    Audit.Trc (Audit.En.OpGen, Resources.frmSetup_SqlHost, Program.oConnStr.sHost);

                    // The elapsed display covers the whole action; ElapsedEnd is reached both on
                    // the normal path and in the catch.
                    ElapsedBeg ();
                    switch (Program.iAction)
                    {
                    case Action.Inst:
                        bOutcome = Install ();
                        break;
                    case Action.Upgr:
                        // An upgrade first removes the chosen MSI components, marking them
                        // Removed, then upgrades each chosen database in list order and stops at
                        // the first failure, and finally installs the new packages only if
                        // everything before succeeded.
                        bOutcome = Remove (EnState.Removed);
                        if (bOutcome)
                        {
                            foreach (var wpSql in wpaData)
                            if (wpSql.oSql.IsChosen)
                            {
                                bOutcome = bOutcome && DbUpgrade (wpSql.oSql);
                                if (!bOutcome) break;
                            }
                            if (bOutcome)
                                bOutcome = Install ();
                        }
                        break;
                    case Action.Remv:
                        // A plain removal marks each removed component as Success, not Removed.
                        bOutcome = Remove (EnState.Success);
                        break;
                    }
                    ElapsedEnd ();
                }
                catch (Exception ex)
                {
                    ElapsedEnd ();
                    // Both icon slots get the stop icon, so the progress icon stops blinking on
                    // the failure state.
                    wpPrgr.SetPrgrIcon (iIco0 = iIco1 = EnIcon.icoSttStop);
                    Program.LogEx (ex, Audit.EnLvl.Fault);
                }

                finally
                {
                    // Utils.IsStopRq is set before the connections and the listener are torn down;
                    // the accept thread then gets at most one second to finish.
                    Utils.IsStopRq = true;
                    if (Utils.thTcpComm != null)
                    {
                        try
                        {
                            // MSI connections still open at this point are reported as a warning
                            // with their count, then closed and forgotten.
                            if (Program.lsTcpMsi.Count > 0)
                            {
                                Program.LogMsg (Audit.EnLvl.Warning,
                                                Resources.frmSetup_MsiConn, Program.lsTcpMsi.Count) ;
                                foreach (var o in Program.lsTcpMsi)
                                {
                                    o.oSockt.Close ();
                                    o.oSockt.Dispose ();
                                }
                                Program.lsTcpMsi.Clear ();
                            }
                            // Errors while closing sockets or stopping the listener are logged,
                            // and the join and option cleanup below still run.
                            Program.oMsiSrvr.Stop ();
                            Program.oMsiSrvr = null;
                        }
                        catch (Exception ex)
                        {
                            Audit.HandleEx (ex, Audit.EnLvl.Fault, Audit.En.OpLoc, 1);
                        }

                        Utils.thTcpComm.Join (1000);
                        Utils.thTcpComm  = null;
                    }

//      Clear persistent application options for this execution session

                    Program.SetConfigValue ("iLogPort");
                    Program.SetConfigValue ("iLicense");
                    Program.SetConfigValue ("bExpress");
                    Program.SetConfigValue ("bNoWarns");
                    Program.SetConfigValue ("bVerbose");
                    Program.SetConfigValue ("bSvcAuto");
                    Program.SetConfigValue ("bSvcStart");
                }

                // Whatever the outcome, moves from the progress page to the finish page, which
                // shows the result and the final elapsed time.
                wpaPage[iCurPage++].WpHide ();
                wpaPage[iCurPage].WpShow ();
                wpFini.SetFinStatus (bOutcome, lblTimer.Text);
                // A failed action returns DialogResult.Abort to whoever showed the form.
                if (!bOutcome)
                    DialogResult = DialogResult.Abort;
            }
        } // btPerf_Click

        // ---------------------------------------------------------------------
        private void J7984svc_Stop ()
        {
            // Does nothing when no TCP host machine name is set; otherwise the service named
            // Program.sSvc7984 is controlled on that machine.
            if (String.IsNullOrEmpty (Utils.sTcpHost))
                return;

            try
            {
                using (ServiceController oSvc = new ServiceController (Program.sSvc7984, Utils.sTcpHost))
                {
                    wpPrgr.SetPrgrActn
                    (
                        Audit.EnPfx.OpGen,
                        Resources.frmSetup_WinSvcCtrl,
                        WELLERIX.Main.Properties.Resources.sMsg_Stopping,
                        oSvc.DisplayName,
                        Utils.sTcpHost
                    );

                    // WinSvcCtrl waits until the service is Stopped or about a minute has passed.
                    WinSvcCtrl (oSvc, ServiceControllerStatus.Stopped);
                }
            }
            catch
            (Exception ex)
            {
                // Failures are only warnings, so the install or removal goes on without this
                // service change.
                Program.LogEx (ex, Audit.EnLvl.Warning);
            }
        } // J7984svc_Stop

        // ---------------------------------------------------------------------
        private void J7984svc_Start ()
        {
            // Same machine and service name check as J7984svc_Stop.
            if (String.IsNullOrEmpty (Utils.sTcpHost))
                return;

            try
            {
                using (ServiceController oSvc = new ServiceController (Program.sSvc7984, Utils.sTcpHost))
                {
                    wpPrgr.SetPrgrActn
                    (
                        Audit.EnPfx.OpGen,
                        Resources.frmSetup_WinSvcCtrl,
                        WELLERIX.Main.Properties.Resources.sMsg_Starting,
                        oSvc.DisplayName,
                        Utils.sTcpHost
                    );

                    // Errors below are warnings too, so a failed restart does not fail the action.
                    WinSvcCtrl (oSvc, ServiceControllerStatus.Running);
                }
            }
            catch
            (Exception ex)
            {
                Program.LogEx (ex, Audit.EnLvl.Warning);
            }
        } // J7984svc_Start

        // ---------------------------------------------------------------------
        private Boolean Install ()
        {
            // The section header gets the express and no-warnings notes added when those options
            // are active.
            String sInfo = Resources.ProgramAction_Installation;
            Boolean bOutcome = false;

            // The express flag is written to configuration only when chosen; btPerf_Click's
            // finally removes it.
            if (wpActn.GetXpress ())
            {
                Program.SetConfigValue ("bExpress", true, RegistryValueKind.DWord);
                sInfo += Resources.wpAction_Express;
            }

            if (Program.bNoWarns)
            {
                Program.SetConfigValue ("bNoWarns", true, RegistryValueKind.DWord);
                sInfo += Resources.wpAction_NoWarns;
            }

            Audit.WriteLine (Audit.EnPfx.Section, sInfo + "\r\n");

            try
            {
//      Install SQL instances and databases

                wpPrgr.SetPrgrIcon (iIco0 = iIco1 = EnIcon.icoSttRun);
                // Databases are created only for a fresh install; in an upgrade, DbUpgrade has
                // already handled them before Install is called.
                if (Program.iAction == Action.Inst)
                {
                    iIco1 = EnIcon.icoSql_DB;
                    foreach (var wp in wpaData)
                    {
                        CompSql oSql = wp.oSql;
                        // On the first database that fails, its install time is stamped, that
                        // database alone is passed to DbRemove with a Failure state, and Install
                        // returns false without touching MSI packages.
                        if (oSql.IsChosen && !DbInstall (oSql))
                        {
                            oSql.InstalOn = DateTime.Now;
                            DbRemove (oSql, EnState.Failure);
                            return false;
                        }
                    }
                }

                wpPrgr.SetPrgrBar (0);
                wpPrgr.SetPrgrIdx (0);
                wpPrgr.SetPrgrIcon (iIco0 = iIco1 = EnIcon.icoSttRun);
                wpPrgr.SetPrgrActn (Audit.EnPfx.OpGen, Resources.frmSetup_ChkWinSvcs);
                // Snapshot of this machine's services, taken before any package is installed.
                ServiceController[] aWinSvc = ServiceController.GetServices ();
                Int32 iX;
                for (iX=0; iX < Program.lsModule.Count; ++iX)
                {
                    CompMsi oComp = Program.lsModule[iX];
                    if (oComp.IsMsiPak && oComp.IsChosen)
                    {
                        // The service name is the MSI source file name up to its first dot, so
                        // "Foo.msi" gives "Foo". A source with no dot makes IndexOf return -1 and
                        // Substring throw, which lands in the catch below.
                        if (oComp.ModType == ModType.WinSvc)
                        {
                            String sWinSvc = oComp.sSource;
                            sWinSvc = sWinSvc.Substring (0, sWinSvc.IndexOf ('.'));
                            foreach (var oSvc in aWinSvc)
                                if (String.Compare (oSvc.ServiceName, sWinSvc, true) == 0)
                                {
                                    sInfo = String.Format (Resources.frmSetup_SvcErr,
                                                           oSvc.ServiceName, oSvc.DisplayName, oSvc.Status,
                                                           Application.ProductName, oComp.ProdName);
                                    oComp.State = EnState.Failure;
                                    Program.AddErr (oComp.AddErr (sInfo, Audit.EnLvl.Fatal));
                                    return Program.LogMsg (Audit.EnLvl.Fatal, sInfo);
                                }
                        }
                    }
                }

                Int32 iMax, iBar;
                iBar = 0;

                // First pass only counts chosen MSI packages to size the progress bar; 3 chosen
                // out of 7 modules, for example, sets the maximum to 3.
                for (iMax = iX = 0; iX < Program.lsModule.Count; ++iX)
                {
                    CompMsi oComp = Program.lsModule[iX];
                    if (oComp.IsMsiPak && oComp.IsChosen)
                        ++iMax;
                }
                wpPrgr.SetPrgrMax (iMax);

                // Packages install in list order, whereas Remove works in reverse.
                for (iX=0; iX < Program.lsModule.Count; ++iX)
                {
                    CompMsi oComp = Program.lsModule[iX];
                    if (oComp.IsMsiPak && oComp.IsChosen)
                    {
                        wpPrgr.SetPrgrIdx (iBar);
                        wpPrgr.SetPrgrIcon (iIco1 = Program.GetIconIdx (oComp.ModType));
                        wpPrgr.SetPrgrActn ( Audit.EnPfx.OpGen,
                                             Resources.frmSetup_Installing,
                                             oComp.ProdName, oComp.sVerMsi);
                        // The installer path is the application folder plus the source file name;
                        // verbose logging follows the checkbox, and the run is quiet unless the
                        // component asks for the full UI.
                        if (!ExecMsi (Program.sAppPath, oComp, true, chVerbose.Checked, !oComp.UseFullUI))
                        {
                            oComp.State = EnState.Failure;
                            return false;
                        }
                        oComp.State = EnState.Success;
                        wpPrgr.SetPrgrBar (++iBar);
                    }
                }

                // One-second pause after the last package, before the TCP host service is
                // restarted.
                Thread.Sleep (1000);

//      restart win service tcp host

                if (Program.bRst7984)
                    J7984svc_Start ();

                bOutcome = true;
            }
            catch (Exception ex)
            {
                wpPrgr.SetPrgrIcon (iIco0 = iIco1 = EnIcon.icoSttStop);
                Program.LogEx (ex, Audit.EnLvl.Fault);
            }
            return bOutcome;
        } // Install

        // ---------------------------------------------------------------------
        private Boolean Remove (EnState st)
        {
            Boolean bOutcome = false;
            String sWinSvc = null;

            Audit.WriteLine (Audit.EnPfx.Section, Resources.ProgramAction_Removal);

//      remove all components, reverse order

            try
            {
                Int32 iX;
                wpPrgr.SetPrgrBar (0);
                wpPrgr.SetPrgrIdx (0);
                wpPrgr.SetPrgrIcon (iIco0 = iIco1 = EnIcon.icoSttRun);
                wpPrgr.SetPrgrActn (Audit.EnPfx.OpGen, Resources.frmSetup_ChkWinSvcs);

                Int32 iMax, iBar;
                // Only components that are installed, chosen and MSI packages are counted,
                // matching the filter in the removal loop.
                for (iMax = iX = 0; iX < Program.lsModule.Count; ++iX)
                {
                    CompMsi oComp = Program.lsModule[iX];
                    if (oComp.IsInstalled && oComp.IsChosen && oComp.IsMsiPak)
                        ++iMax;
                }
                wpPrgr.SetPrgrMax (iMax);

                // The TCP host service is stopped before any package is removed and started again
                // after the databases are handled.
                if (Program.bRst7984)
                    J7984svc_Stop ();

                iBar = 0;
                // Reverse list order, so modules A, B, C are removed as C, B, A.
                for (iX = Program.lsModule.Count-1; 0 <= iX; --iX)
                {
                    CompMsi oComp = Program.lsModule[iX];
                    if (oComp.IsInstalled && oComp.IsChosen && oComp.IsMsiPak)
                    {
                        wpPrgr.SetPrgrIdx (iBar);
                        wpPrgr.SetPrgrIcon (iIco1 = Program.GetIconIdx (oComp.ModType));

                        if (oComp.ModType == ModType.WinSvc)
                        {
                            sWinSvc = oComp.sSource;
                            sWinSvc = sWinSvc.Substring (0, sWinSvc.IndexOf ('.'));

                            // A service that is already stopped is left alone; any other state
                            // goes through WinSvcCtrl on this machine.
                            using (ServiceController oSvc = new ServiceController (sWinSvc))
                            if (oSvc != null && oSvc.Status != ServiceControllerStatus.Stopped)
                            {
                                wpPrgr.SetPrgrActn (Audit.EnPfx.OpGen, Resources.frmSetup_Stopping,
                                                    oComp.ProdName, oComp.sVerDet);
                                try
                                {
                                    WinSvcCtrl (oSvc, ServiceControllerStatus.Stopped);
                                }
                                catch (System.ServiceProcess.TimeoutException)
                                {
                                    // A service-control timeout only logs a warning, and only if
                                    // the service is still not stopped; removal of the package
                                    // goes ahead either way.
                                    if (oSvc.Status != ServiceControllerStatus.Stopped)
                                        Program.LogMsg (Audit.EnLvl.Warning,
                                                        Resources.frmSetup_SvcWarn, sWinSvc, Program.iSvcWait);
                                }
                            }
                        }

                        wpPrgr.SetPrgrActn ( Audit.EnPfx.OpGen,
                                             Resources.frmSetup_Removing,
                                             oComp.ProdName, oComp.sVerDet);

                        // Uninstalls by product code; bQuiet keeps its default, so removals always
                        // add /qb, unlike installs, which honour UseFullUI.
                        if (!ExecMsi (oComp.ProdCode, oComp, false, chVerbose.Checked))
                        {
                            oComp.State = EnState.Failure;
                            return false;
                        }

                        // Success is marked with the state the caller passed: Removed during an
                        // upgrade, Success during a plain removal.
                        oComp.State = st;
                        wpPrgr.SetPrgrBar (++iBar);
                    }
                }

                Thread.Sleep (1000);
                wpPrgr.SetPrgrIcon (iIco0 = iIco1 = EnIcon.icoSttRun);
                Audit.WriteLine ();

                // Databases are dropped only for a plain removal; an upgrade keeps them for
                // DbUpgrade.
                if (Program.iAction == Action.Remv)
                {
                    iIco1 = EnIcon.icoSql_DB;
                    foreach (var wp in wpaData)
                    {
                        CompSql oSql = wp.oSql;
                        if (oSql.IsChosen && !DbRemove (oSql, EnState.Removed))
                            return false;
                    }
                }

//          restart win service tcp host

                if (Program.bRst7984)
                {
                    J7984svc_Start ();
                    // Cleared after the restart, so the Install that follows in an upgrade does
                    // not start the service again.
                    Program.bRst7984 = false;
                }

//      restart WWW publishing service

                if (Program.bRunWwwSvc)
                using (ServiceController oSvc = new ServiceController ("W3SVC"))
                {
                    wpPrgr.SetPrgrActn
                    (
                        Audit.EnPfx.OpGen,
                        Resources.frmSetup_WinSvcCtrl,
                        WELLERIX.Main.Properties.Resources.sMsg_Starting,
                        oSvc.DisplayName,
                        '.'
                    );

                    // The W3SVC service on this machine is started only when Program.bRunWwwSvc is
                    // set; the '.' argument is what the progress message shows as the machine.
                    WinSvcCtrl (oSvc, ServiceControllerStatus.Running);
                }

                bOutcome = true;
            }
            catch (Exception ex)
            {
                wpPrgr.SetPrgrIcon (iIco0 = iIco1 = EnIcon.icoSttStop);
                Program.LogEx (ex, Audit.EnLvl.Fault);
            }
            return bOutcome;
        } // Remove

        // ---------------------------------------------------------------------
        private Boolean DoBackup (CompSql oSql,
                                  String  sState,
                                  String  s,
                                  Int16   siVer, Int16 siBld,
                                  String  sPhase, String sUpg = null)
        {
            // Progress message names the backup script and database before the script is loaded.
            wpPrgr.SetPrgrActn
            (
                Audit.EnPfx.OpGen,
                Resources.frmSetup_Script,
                sState,
                oSql.sDbName,
                Program.sSqlBackup
            );

            // The backup script comes from the common SQL folder; RunScript then works on what
            // ReadScript has loaded into Program.sBuffer.
            if (!Program.ReadScript (Program.sSqlFolder + Program.sSqlBackup))
                return false;

            // Script placeholders get the database name, the backup path and a description. For
            // database "Ops", stamp S, version 3 and build 12, the file is sSqlFldBkup +
            // "Ops-S--3-12.bak", and the description reads sPhase, the action in lower case, " of
            // v.3.12", sUpg and " by " plus the product version.
            return RunScript
            (
                oSql,
                oSql.sDbName,
                Program.sSqlFldBkup + oSql.sDbName + '-' + s + String.Format ("--{0}-{1}.bak", siVer, siBld),
                sPhase + " " + Program.sAction.ToLower () + " of v." + siVer + '.' + siBld + sUpg
                + " by " + Application.ProductVersion
            );
        } // DoBackup

        // ---------------------------------------------------------------------
        private Boolean DbInstall (CompSql oSql)
        {
            String sFile;
            Boolean bOutcome = false;

            try
            {
                // Reopens the shared connection only if it is closed; other states are left as
                // they are.
                if (Program.oSqlConn.State == ConnectionState.Closed)
                    Program.oSqlConn.Open ();

                // The create script runs only for a database that does not exist yet, and outside
                // the transaction started below, as SQL Server does not allow CREATE DATABASE
                // inside a transaction.
                if (!oSql.IsInstalled)
                {
                    wpPrgr.SetPrgrActn
                    (
                        Audit.EnPfx.OpSql,
                        Resources.frmSetup_Script,
                        Resources.frmSetup_Db_Inst,
                        oSql.sDbName,
                        Program.sSqlCreate
                    );

                    if (!Program.ReadScript (oSql.sSource + Program.sSqlCreate))
                        return false;

                    // Arguments fill placeholders 0 to 9: name, data folder, size, growth and
                    // unit, then log folder, size, growth and unit, then recovery model. Each unit
                    // is "MB" when its flag is set and "%" otherwise.
                    if (!RunScript
                        (
                            oSql,
                            oSql.sDbName,
                            Program.sSqlFldData, oSql.iSizeDat, oSql.iGrowDat, (oSql.bGrowDat ? "MB" : "%"),
                            Program.sSqlFldLogs, oSql.iSizeLog, oSql.iGrowLog, (oSql.bGrowLog ? "MB" : "%"),
                            oSql.tiRcvr
                        ))
                        return false;
                }

                // The security, schema and config scripts share one transaction, which the finally
                // block ends through Program.FinishTran with the outcome.
                Program.oSqlCmd.Transaction = Program.oSqlTran = Program.oSqlConn.BeginTransaction ();

                wpPrgr.SetPrgrActn
                (
                    Audit.EnPfx.OpGen,
                    Resources.frmSetup_Script,
                    Resources.frmSetup_Db_Inst,
                    oSql.sDbName,
                    Program.sSqlSecure
                );

                if (!Program.ReadScript (oSql.sSource + Program.sSqlSecure))
                    return false;

                // The writer and reader logins and passwords fill placeholders 1 to 4 of the
                // security script.
                if (!RunScript
                    (
                        oSql,
                        oSql.sDbName,
                        Program.sWriLogin, Program.sWriPword,
                        Program.sRdrLogin, Program.sRdrPword
                    ))
                    return false;

                wpPrgr.SetPrgrActn
                (
                    Audit.EnPfx.OpGen,
                    Resources.frmSetup_Script,
                    Resources.frmSetup_Db_Inst,
                    oSql.sDbName,
                    Program.sSqlSchema
                );

                if (!Program.ReadScript (oSql.sSource + Program.sSqlSchema))
                    return false;

                if (!RunScript (oSql, oSql.sDbName))
                    return false;

                wpPrgr.SetPrgrActn
                (
                    Audit.EnPfx.OpGen,
                    Resources.frmSetup_Script,
                    Resources.frmSetup_Db_Inst,
                    oSql.sDbName,
                    Program.sSqlConfig
                );

                // The config script is optional and runs only if its file exists under the
                // application folder.
                sFile = oSql.sSource + Program.sSqlConfig;
                if (File.Exists (Program.sAppPath + sFile))
                {
                    if (!Program.ReadScript (sFile))
                        return false;

                    if (!RunScript (oSql, oSql.sDbName))
                    {
                        oSql.DoBkBfor = false; // don't try to backup missing database
                        return false;
                    }
                }

                // Stores the database name under its original name as the key, plus the
                // single-database flag as text.
                Program.SetConfigValue (oSql.sDbOrig, oSql.sDbName);
                Program.SetConfigValue ("bSingleDB", Program.bSingleDB.ToString ());
                bOutcome = true;
            }
            catch (Exception ex)
            {
                Program.LogEx (ex, Audit.EnLvl.Fatal);
            }
            finally
            {
                // Also runs on the early returns above, so every path ends the transaction, clears
                // the connection pool and sets Success or Failure.
                Program.FinishTran (bOutcome);
                SqlConnection.ClearPool (Program.oSqlConn);
                oSql.State = bOutcome ? EnState.Success : EnState.Failure ;
            }

//      when applicable, we perform backup on new or upgraded databases after the database transaction has
//      commited, since msdb may insist on the target db having been committed once without concurrent
//      transactions - at least back on MSSQL 2008 anyway.

            if (bOutcome && oSql.DoBkAftr)
            {
                // Timestamp for the backup file name in an invariant yyyyMMdd-HHmm format.
                sFile = DateTime.Now.ToString ("yyyyMMdd-HHmm", CultureInfo.InvariantCulture);
                oSql.State = EnState.Warning ;  // not yet successful, this flag is char'ed in the UI while waiting
                if (!DoBackup (oSql, Resources.frmSetup_Db_Bkup, sFile, oSql.siVerSrc, oSql.siBldSrc, Resources.frmSetup_After))
                    return false;

                oSql.State = EnState.Success ;  // backup is complete, chck in the UI
            }
            return bOutcome;
        } // DbInstall

        // ---------------------------------------------------------------------
        private Boolean DbRemove (CompSql oSql, EnState st)
        {
            // Timestamp taken once, before any work, for a possible backup file name.
            String sStamp = DateTime.Now.ToString ("yyyyMMdd-HHmm", CultureInfo.InvariantCulture);
            Boolean bOutcome = false;

            try
            {
                if (Program.oSqlConn.State == ConnectionState.Closed)
                    Program.oSqlConn.Open ();

                // A requested backup runs first; if it fails, the method returns false and the
                // database is not dropped.
                if (oSql.CanBackup && oSql.DoBkBfor)
                    if (!DoBackup (oSql, Resources.frmSetup_Db_Bkup_Auto, sStamp, oSql.siVerDet, oSql.siBldDet, Resources.CompSql_Prior))
                        return false;

                // The drop script runs only for an installed database; either way the
                // configuration key below is removed.
                if (oSql.IsInstalled)
                {
                    wpPrgr.SetPrgrActn
                    (
                        Audit.EnPfx.OpSql,
                        Resources.frmSetup_Script,
                        Resources.frmSetup_Db_Remv,
                        oSql.sDbName,
                        Program.sSqlRemove
                    );

                    if (!Program.ReadScript (oSql.sSource + Program.sSqlRemove))
                        return false;

                    if (!RunScript (oSql, oSql.sDbName))
                        return false;
                }

                Program.SetConfigValue (oSql.sDbOrig);
                bOutcome = true;
            }
            catch (Exception ex)
            {
                Program.LogEx (ex, Audit.EnLvl.Fatal);
            }
            finally
            {
                SqlConnection.ClearPool (Program.oSqlConn);
                // Success gets the caller's state: Removed for a plain removal, Failure when
                // Install is rolling back a failed database.
                oSql.State = bOutcome ? st : EnState.Failure ;
            }
            return bOutcome;
        } // DbRemove

        // ---------------------------------------------------------------------
        private static String QuoteName (String sName)
        {
            // Doubles each ']' so the name can sit inside [ ] in T-SQL: "a]b" becomes "a]]b", and
            // null passes through unchanged.
            return sName == null ? null : sName.Replace ("]", "]]");
        } // QuoteName

        // ---------------------------------------------------------------------
        private Boolean DbUpgrade (CompSql oSql)
        {
            // Timestamp for the pre-upgrade backup name; the variable is later reused for script
            // file names.
            String sFile = DateTime.Now.ToString ("yyyyMMdd-HHmm", CultureInfo.InvariantCulture);
            Boolean bOutcome = false;

            Audit.WriteLine (Audit.EnPfx.Section, "{0}\t\t[{1}]\r\n", Resources.ProgramAction_Upgr.ToUpper (), oSql.sDbName);
            try
            {
                // Only iIco0 gets the run icon, and iIco1 gets the database icon, so the icon
                // blinks between them during the upgrade.
                wpPrgr.SetPrgrIcon (iIco0 = EnIcon.icoSttRun);
                iIco1 = EnIcon.icoSql_DB;

                if (Program.oSqlConn.State == ConnectionState.Closed)
                    Program.oSqlConn.Open ();

                wpPrgr.SetPrgrActn
                (
                    Audit.EnPfx.OpSql,
                    Resources.frmSetup_Script,
                    Resources.frmSetup_Db_Usage,
                    oSql.sDbName,
                    "single_user"
                );

                // The leading -- line is a T-SQL comment, so only the second statement runs,
                // switching the database to single_user with rollback immediate.
                Program.oSqlCmd.CommandText = String.Format
                (
                    "--alter database\t[{0}]\tset auto_update_statistics_async off;\r\nalter database\t[{0}]\tset {1} with rollback immediate",
                    QuoteName (oSql.sDbName), "single_user"
                );
                Utils.SqlCmdExecNonQry (Program.oSqlCmd);

                // The backup before the upgrade is labelled with the target version through the
                // sUpg argument.
                if (oSql.CanBackup && oSql.DoBkBfor)
                    if (!DoBackup (oSql,
                                   Resources.frmSetup_Db_Bkup, sFile, oSql.siVerDet, oSql.siBldDet, Resources.CompSql_Prior,
                                   " to v." + oSql.siVerSrc + '.' + oSql.siBldSrc))
                        return false;

                // All upgrade scripts run in one transaction, which the finally block ends through
                // Program.FinishTran.
                Program.oSqlCmd.Transaction = Program.oSqlTran = Program.oSqlConn.BeginTransaction ();

                // Runs versioned scripts named by four-digit version and build. With 3.10 detected
                // and 4.12 in the source, for example, it tries 00030011.sql, 00030012.sql,
                // 00040011.sql and 00040012.sql in that order, and skips any file that does not
                // exist.
                if (oSql.CanUpgrade)
                {
                    Int16 siUdVer = oSql.siVerDet;
                    Int16 siUdBld = oSql.siBldDet;

                    do
                    {
                        for (++siUdBld; siUdBld <= oSql.siBldSrc; ++siUdBld)
                        {
                            sFile = oSql.sSource + String.Format ("{0:D4}{1:D4}.sql", siUdVer, siUdBld);
                            if (File.Exists (Program.sAppPath + sFile))
                            {
                                wpPrgr.SetPrgrActn
                                (
                                    Audit.EnPfx.OpSql,
                                    Resources.frmSetup_Script,
                                    Resources.frmSetup_Db_Upgr,
                                    oSql.sDbName,
                                    sFile
                                );

                                if (!Program.ReadScript (sFile))
                                    return false;

                                if (!RunScript (oSql, oSql.sDbName))
                                    return false;

                                Thread.Sleep (1000);
                            }
                        }
                        // Each later version restarts its build loop just after the detected
                        // build.
                        siUdBld = oSql.siBldDet;
                    } while (++siUdVer <= oSql.siVerSrc);
                }
                bOutcome = true;
            }
            catch (Exception ex)
            {
                Program.LogEx (ex, Audit.EnLvl.Fatal);
            }
            finally
            {
                // Cleanup runs in steps: end the transaction, reopen the connection if needed,
                // shrink, then return to multi_user. Each step has its own try, so a failure in
                // one does not skip the next.
                Program.FinishTran (bOutcome);

                if (Program.oSqlConn.State == ConnectionState.Closed)
                    Program.oSqlConn.Open ();

                try
                {
                    // The shrink script runs only for databases using the SIMPLE recovery model;
                    // if it cannot be read, it is skipped without an error.
                    if (oSql.tiRcvr == ConnStr.EnRM.SIMPLE)
                    {
                        sFile = Program.sSqlFolder + Program.sSqlShrink;
                        wpPrgr.SetPrgrActn
                        (
                            Audit.EnPfx.OpSql,
                            Resources.frmSetup_Script,
                            Resources.frmSetup_Db_Shrink,
                            oSql.sDbName,
                            sFile
                        );

                        if (Program.ReadScript (sFile))
                            RunScript (oSql, oSql.sDbName);
                    }
                }
                catch (Exception ex)
                {
                    Program.LogEx (ex, Audit.EnLvl.Fatal);
                }

                try
                {
                    wpPrgr.SetPrgrActn
                    (
                        Audit.EnPfx.OpSql,
                        Resources.frmSetup_Script,
                        Resources.frmSetup_Db_Usage,
                        oSql.sDbName,
                        "multi_user"
                    );

                    // Same single-statement pattern as above, this time restoring multi_user
                    // access.
                    Program.oSqlCmd.CommandText = String.Format
                    (
                        "--alter database\t[{0}]\tset auto_update_statistics_async off;\r\nalter database\t[{0}]\tset {1} with rollback immediate",
                        QuoteName (oSql.sDbName), "multi_user"
                    );
                    Utils.SqlCmdExecNonQry (Program.oSqlCmd);
                }
                catch (Exception ex)
                {
                    Program.LogEx (ex, Audit.EnLvl.Fatal);
                }

                SqlConnection.ClearPool (Program.oSqlConn);
                oSql.State = bOutcome ? EnState.Success : EnState.Failure ;
                // Stops the blinking by making both icon slots the same.
                iIco1 = iIco0;
            }

//      when applicable, we perform backup on new or upgraded databases after the database transaction has
//      commited, since msdb may insist on the target db having been committed once without concurrent
//      transactions - at least back on MSSQL 2008 anyway.

            if (bOutcome && oSql.DoBkAftr)
            {
                // The database icon blinks again while the post-upgrade backup runs.
                iIco1 = EnIcon.icoSql_DB;
                sFile = DateTime.Now.ToString ("yyyyMMdd-HHmm", CultureInfo.InvariantCulture);
                oSql.State = EnState.Warning ;  // not yet successful, this flag is char'ed in the UI while waiting
                if (!DoBackup (oSql, Resources.frmSetup_Db_Bkup, sFile, oSql.siVerSrc, oSql.siBldSrc, Resources.frmSetup_After))
                    return false;

                oSql.State = EnState.Success ;  // backup is complete, chck in the UI
                iIco1 = iIco0;
            }
            return bOutcome;
        } // DbUpgrade

        // ---------------------------------------------------------------------
        #region BackgroundWorker
        // ---------------------------------------------------------------------
        private void oBgWrkr_RunWorkerCompleted (Object sender, RunWorkerCompletedEventArgs e)
        {
            // Raised through the UI thread's message loop, which the polling loops pump with
            // Application.DoEvents. IsBusy clears as part of this completion, so the result is
            // stored by the time a loop sees IsBusy go false.
            if (e.Error != null)
                oBgExc = e.Error;
            else if (e.Cancelled)
                bBgCnc = true;
            else
                bBgCnc = false;
        } // oBgWrkr_RunWorkerCompleted

        // ---------------------------------------------------------------------
        private void oBgWrkr_DoWinSvc (Object sender, DoWorkEventArgs e)
        {
            oBgExc = null;
            // Deadline 60 seconds from now, counted in ticks.
            Int64 iExpirTicks = DateTime.Now.Ticks + 60 * TimeSpan.TicksPerSecond;
            if (iSvcSta == ServiceControllerStatus.Stopped)
                oWinSvc.Stop ();
            else
                oWinSvc.Start ();

            // Checks every 250 ms until the service reaches the target state or the deadline
            // passes. Missing the deadline does not throw; the caller compares the status
            // afterwards.
            do
            {
                Thread.Sleep (250);
                oWinSvc.Refresh ();
                if (oWinSvc.Status == iSvcSta)
                    break;
            } while (DateTime.Now.Ticks < iExpirTicks);

            // Fixed 2-second wait after the state change, plus 2 more when the service being
            // stopped is named Module.SELBEBEX.
            Thread.Sleep (2000); // extra wait for auxiliary threads to spawn/complete
            if (oWinSvc.ServiceName == Module.SELBEBEX.ToString () && iSvcSta == ServiceControllerStatus.Stopped)
                Thread.Sleep (2000); // extra wait for any upgrade processes to spawn/complete
        } // oBgWrkr_DoWinSvc

        // ---------------------------------------------------------------------
        public Boolean WinSvcCtrl (ServiceController svc, ServiceControllerStatus stt)
        {
            // Refresh first, so the comparison uses the service's current status.
            svc.Refresh ();
            if (svc.Status != stt)
            {
                Audit.Trc (Audit.En.OpGen, "\t" + WELLERIX.Main.Properties.Resources.sInst_SvcChState,
                           stt == ServiceControllerStatus.Running ? WELLERIX.Main.Properties.Resources.sMsg_Start : WELLERIX.Main.Properties.Resources.sMsg_Stop,
                           svc.ServiceName, svc.MachineName, svc.Status);
                // Only Stopped to Running and Running to Stopped start the worker. A pending or
                // paused state is just logged and then rechecked below.
                if ((stt == ServiceControllerStatus.Running && svc.Status == ServiceControllerStatus.Stopped)
                 || (stt == ServiceControllerStatus.Stopped && svc.Status == ServiceControllerStatus.Running))
                try
                {
                    oWinSvc = svc;
                    iSvcSta = stt;
                    oBgWrk.WorkerSupportsCancellation = false;
                    oBgWrk.DoWork += oBgWrkr_DoWinSvc;
                    oBgWrk.RunWorkerAsync ();

                    // The UI thread checks every 500 ms and pumps messages so the form stays
                    // responsive.
                    while (oBgWrk.IsBusy)
                    {
                        Thread.Sleep (500);
                        Application.DoEvents ();
                    }

                    // A worker exception is rethrown only to be logged by the catch below, so
                    // WinSvcCtrl reports failure through its return value instead of throwing.
                    if (oBgExc != null) throw oBgExc;
                }
                catch (Exception ex)
                {
                    Program.LogEx (ex, Audit.EnLvl.Fault);
                }
                finally
                {
                    oBgWrk.DoWork -= oBgWrkr_DoWinSvc;
                    oWinSvc = null;
                }

                svc.Refresh ();
                Audit.Trc (Audit.En.OpGen, '\t' + (svc.Status == stt ? WELLERIX.Main.Properties.Resources.sMsg_SvcSucc : WELLERIX.Main.Properties.Resources.sMsg_SvcFail));
            }
            else
            {
                Audit.Trc (Audit.En.OpGen, '\t' + Resources.frmSetup_SvcState, svc.Status);
            }
            // True only if the refreshed status equals the requested state.
            return svc.Status == stt;
        } // WinSvcCtrl

        // ---------------------------------------------------------------------
        private void oBgWrkr_DoAppWork (Object sender, DoWorkEventArgs e)
        {
            oBgExc = null;
            // Starts msiexec on the worker thread and checks once a second until it exits.
            oProcess.Start ();

            while (!oProcess.HasExited)
            {
                Thread.Sleep (1000);
                Application.DoEvents ();
            }
        } // oBgWrkr_DoAppWork

        // ---------------------------------------------------------------------
        private Boolean ExecMsi (String sPath, CompMsi oMod, Boolean bInstall,
                                 Boolean bVxLog = false, Boolean bQuiet = true)
        {
            String sAppPool = null;
            Boolean bOutcome = false;

            // Web applications get an application pool only when IIS is at least the minimum major
            // version; the pool name is the source file name up to its first dot.
            if (oMod.ModType == ModType.WebApp && Program.icIisMin <= Program.iIisMaj)
            {
                sAppPool = oMod.sSource;
                sAppPool = sAppPool.Substring (0, sAppPool.IndexOf ('.'));
            }

//          create our web aplication pool name

            if (sAppPool != null)
                if (bInstall)
                    Web.CreateAppPool (sAppPool);

            using (Process oProc = new Process ())
            {
                oProc.StartInfo.FileName = "msiexec.exe";
                if (bInstall)
                {
                    // For example, sPath "C:\App\", source "Web.msi" and pool "Web" give /i
                    // "C:\App\Web.msi" TARGETAPPPOOL="Web_AppPool". On removal sPath is a product
                    // code, passed as /x followed by the code.
                    oProc.StartInfo.Arguments = String.Format ("/i \"{0}{1}\"", sPath, oMod.sSource);
                    if (sAppPool != null)
                        oProc.StartInfo.Arguments += String.Format (" TARGETAPPPOOL=\"{0}\"", sAppPool + "_AppPool");
                }
                else
                    oProc.StartInfo.Arguments = String.Format ("/x {0}", sPath);

                if (bQuiet) // suppress user interactions on the setup client
                    oProc.StartInfo.Arguments += (" /qb");

                // capture detailed setup logs
                if (bVxLog)
                    oProc.StartInfo.Arguments += String.Format
                    (
                        " /lvx+ \"{0}{1:yyyyMMdd_HHmm}_{2}\"",
                        Audit.sLogPath, DateTime.Now, oMod.sSource.Replace (".msi", "_msi.log")
                    );

                String sPars = oProc.StartInfo.Arguments;
                // Braces are doubled because Audit.Trc treats the text as a format string, and MSI
                // product codes are GUIDs written in braces.
                sPars = sPars.Replace ("{", "{{").Replace ("}", "}}");
                sPars = String.Format ("\t{0} {1}", oProc.StartInfo.FileName, sPars);
                Audit.Trc (Audit.En.OpGen, sPars);

                try
                {
                    // The progress page shows the command line without doubled braces.
                    wpPrgr.SetPrgrDesc (String.Format ("{0} {1}", oProc.StartInfo.FileName, oProc.StartInfo.Arguments));
                    oProcess = oProc;
                    oBgWrk.WorkerSupportsCancellation = true;
                    oBgWrk.DoWork += oBgWrkr_DoAppWork;
                    oBgWrk.RunWorkerAsync ();

                    while (oBgWrk.IsBusy)
                    {
                        Thread.Sleep (500);
                        Application.DoEvents ();
                    }

                    if (oBgExc != null)
                        throw oBgExc;
                    // Exit code 1602, the Windows Installer user-cancel code, and a cancelled
                    // worker both count as an abort; any other nonzero code is a failure that
                    // names the command.
                    if (bBgCnc || oProc.ExitCode == 1602)
                        throw new ApplicationException (Resources.frmSetup_AppAbort);
                    if (oProc.ExitCode != 0)
                        throw new ApplicationException (String.Format ("{0} has exited with return code {1}", sPars, oProc.ExitCode));

                    bOutcome = true;
                }
                catch (Exception ex)
                {
                    // Errors are recorded on the module and logged, and ExecMsi returns false
                    // instead of throwing.
                    oMod.AddErr (ex, Audit.EnLvl.Fatal);
                    Program.LogEx (ex, Audit.EnLvl.Fatal);
                }
                finally
                {
                    oBgWrk.DoWork -= oBgWrkr_DoAppWork;
                    oProcess = null;
                }
            }

//      start or delete our web aplication pool name

            if (sAppPool != null)
                if (bInstall && bOutcome != false)
                {
                    try
                    {
                        Web.StartAppPool (sAppPool);
                    }
                    catch (Exception ex)
                    {
                        oMod.AddErr (ex, Audit.EnLvl.Fatal);
                        Program.LogEx (ex, Audit.EnLvl.Warning);
                    }
                }
                else if ((bInstall && bOutcome == false) || (!bInstall && bOutcome != false))
                {
                    try
                    {
                        Web.DeleteVirtDir (sAppPool);
                    }
                    catch (Exception ex)
                    {
                        oMod.AddErr (ex, Audit.EnLvl.Fatal);
                        Program.LogEx (ex, Audit.EnLvl.Warning);
                    }

                    Thread.Sleep (2000);
                    try
                    {
                        Web.DeleteAppPool (sAppPool);
                    }
                    catch (Exception ex)
                    {
                        oMod.AddErr (ex, Audit.EnLvl.Fatal);
                        Program.LogEx (ex, Audit.EnLvl.Warning);
                    }
                }
            return bOutcome;
        } // ExecMsi

        // ---------------------------------------------------------------------
        private void oSqlConn_InfoMessage (Object sender, SqlInfoMessageEventArgs e)
        {
            // Every server info message is traced together with its source.
            Audit.Trc (Audit.En.OpGen, "'{0}'\r\n{1}", e.Source, e.Message);
            // When the audit Error level is on, each SqlError is written as a warning: message
            // first, then number, class, state, procedure and line. The code field always shows
            // 0x00000000.
            if ((Audit.Level & Audit.EnLvl.Error) != 0 && e.Errors.Count > 0)
            {
                StringBuilder sb = new StringBuilder ();
                foreach (SqlError er in e.Errors)
                    sb.AppendFormat ("\r\n{6}\r\n\tcode 0x{0:X8}, err {1}, lvl {2}, st {3}, '{4}':{5}",
                       0, er.Number, er.Class, er.State, er.Procedure, er.LineNumber, er.Message);
                Audit.Wrn (Audit.En.OpSql, sb.ToString ());
            }
            Audit.WriteLine ();
        } // oSqlConn_InfoMessage

        // ---------------------------------------------------------------------
        private void oBgWrkr_DoSqlWork (Object sender, DoWorkEventArgs e)
        {
            oBgExc = null;
            // Runs on the worker thread, executing whatever RunScript last put into the shared
            // Program.oSqlCmd.
            Program.oSqlCmd.ExecuteNonQuery ();
        } // oBgWrkr_DoSqlWork

        // ---------------------------------------------------------------------
        private Boolean RunScript (CompSql oMod, params Object [] aoArg)
        {
            // Arguments are logged as one list with strings in quotes: ("Ops", 200), for example,
            // logs as 'Ops', 200.
            StringBuilder sb = new StringBuilder ();
            Stopwatch oStpw = new Stopwatch ();
            TimeSpan tsCmd;
            // Multiline makes ^ match at every line start, so each line beginning with "go", in
            // any case, splits the script. Only those two letters are removed; the rest of that
            // line stays at the start of the next piece.
            Regex oRegx = new Regex ("^go", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            Int32  iTout;
            String sTout, sComm;
            String sText = String.Empty;
            Int32 iRows, iX2;
            Int32 iX;
            // Holds the last hinted estimate in seconds, starting at 1; it is the divisor of the
            // Adj ratio.
            Int32 iPeek = 1;
            // Threshold in minutes above which a command is logged even without a timing hint.
            Double dMinT = 1.0;
            Boolean bOutcome = false;

            try
            {
                wpPrgr.SetPrgrIdx (0);

                for (iX = 0; iX < aoArg.Length; ++iX)
                {
                    if (iX > 0)
                        sb.Append (", ");

                    Object oArg = aoArg[iX];
                    if (oArg is String)
                        sb.AppendFormat ("'{0}'", oArg);
                    else
                        sb.Append (oArg);
                }
                Audit.Trc (Audit.En.OpGen, "\tArgs:  {0}.", sb);

                // Program.sBuffer holds the script loaded by the preceding Program.ReadScript
                // call.
                saCmd = oRegx.Split (Program.sBuffer);
                // The progress maximum counts every piece, including the blank ones skipped later.
                wpPrgr.SetPrgrMax (saCmd.Length);
                Audit.Trc (Audit.En.OpGen, "\t\t{0} cmds", saCmd.Length);
            }
            catch (Exception ex)
            {
                wpPrgr.SetPrgrIcon (iIco0 = iIco1 = EnIcon.icoSttStop);
                oMod.AddErr (ex, Audit.EnLvl.Fatal);
                Program.LogEx (ex, Audit.EnLvl.Fault);
                // A failure while splitting or logging arguments returns false before the worker
                // is touched.
                return bOutcome;
            }
            Audit.WriteLine ();

            try
            {
                // Shows the row and time labels; lblTimes being visible is what makes ElapsedTick
                // count down.
                DatabaseOp (true);
                oBgWrk.WorkerSupportsCancellation = true;
                oBgWrk.DoWork += oBgWrkr_DoSqlWork;

                for (iX = 0; iX < saCmd.Length; ++iX)
                try
                {
                    // Blank pieces, such as the one before a leading "go", are skipped.
                    if (String.IsNullOrWhiteSpace (sComm = saCmd[iX]))
                        continue;
                    lblTbRows.Text = null;
                    lblTbRows.Update ();

                    wpPrgr.SetPrgrIdx (iX);
                    wpPrgr.SetPrgrBar (iX);
                    // Each piece is a String.Format template filled from aoArg, so {0}, {1} and so
                    // on take the arguments and literal braces in the SQL must be doubled.
                    wpPrgr.SetPrgrDesc ((sText = String.Format (sComm, aoArg)));

                    iTout = Program.iSqlTout;
                    // A timing hint is a line "--\t<...>" after a line break. It holds either
                    // seconds, as in <45>, or a factor and table, as in <3,dbo.T>. With no hint,
                    // iRows is -1 here.
                    if ((iRows = sComm.IndexOf ("\r\n--\t<")) >= 0)
                    {
                        Audit.Trc (Audit.En.OpGen, "cmd\t#{0} of {1}:{2}", iX + 1, saCmd.Length, sText);
                        iRows += "\r\n--\t<".Length;
                        iX2 = sComm.IndexOf ('>', iRows);
                        if (iX2 < 0)
                            throw new ApplicationException ("closing '>' not found!");

                        sTout = sComm.Substring (iRows, iX2 - iRows);
                        iRows = sTout.IndexOf (',');
                        if (iRows > 0)
                        {
                            // The factor before the comma is read as an integer; iRows++ moves
                            // past the comma to the table name.
                            iX2 = Int32.Parse (sTout.Substring (0, iRows++));
                            sTout = sTout.Substring (iRows);
                            // Row count of the table's heap or clustered index (index_id < 2);
                            // single quotes in the name are doubled for the object_id literal.
                            Program.oSqlCmd.CommandText =
                                  "select\tcast(sum(row_count) as int)\r\n"
                                + "\tfrom\tsys.dm_db_partition_stats\r\n"
                                + "\twhere\tobject_id = object_id('" + sTout.Replace ("'", "''") + "')"
                                + "\tand\tindex_id < 2";
                            using (SqlDataReader oRdr = Utils.SqlCmdExecReader (Program.oSqlCmd, CommandBehavior.SingleRow|CommandBehavior.SingleResult))
                            {
                                if (oRdr.Read ())
                                {
                                    iRows = oRdr.GetInt32 (0);
                                    lblTbRows.Text = iRows.ToString ("N0");
                                    lblTbRows.Update ();
                                    // Estimate in seconds is Utils.BinaryRoundUp(rows) times the
                                    // factor, shifted right by 20, which divides by 1,048,576. If
                                    // BinaryRoundUp gave 2,097,152 and the factor were 3, the
                                    // result would be 6. Zero is raised to 1.
                                    iTout = (Int32) (Utils.BinaryRoundUp ((UInt32)iRows) * iX2 >> 20);
                                    if (iTout == 0) iTout = 1;
                                    Audit.Trc (Audit.En.OpGen, "Est {0:hh\\:mm\\:ss\\.fff} ({1:N3} sec)\t{3} rows in [{2}]", new TimeSpan (0, 0, iTout), (Double)iTout, sTout, iRows);
                                }
                                oRdr.Close ();
                            }
                        }
                        else
                            iTout = Int32.Parse (sTout);

                        // iPeek keeps the unclamped estimate. The timeout used is clamped between
                        // Program.iSqlTout and 86400 seconds (one day): an estimate of 5 with a
                        // default of 30 uses 30, and 100000 uses 86400.
                        iPeek = iTout;
                        if (iTout < Program.iSqlTout)
                            iTout = Program.iSqlTout;
                        else if (86400 < iTout)
                            iTout = 86400;
                        Audit.Trc (Audit.En.OpGen, "Use {0:hh\\:mm\\:ss\\.fff}", new TimeSpan (0, 0, iTout));
                    }

                    Program.oSqlCmd.CommandTimeout = iTout;
                    Program.oSqlCmd.CommandText = sText;
                    Audit.Dbg (Audit.En.DbgGen, Program.oSqlCmd.CommandText);

                    oStpw.Reset ();
                    // Countdown starts at the full timeout; the ElapsedTick call below shows it at
                    // once.
                    tsTout = new TimeSpan (0, 0, iTout);
                    dtCmd  = DateTime.Now;
                    ElapsedTick ();

                    oStpw.Start ();
                    oBgWrk.RunWorkerAsync ();

                    // Checks every 16 ms and pumps messages so labels and timer ticks keep
                    // updating during the command.
                    while (oBgWrk.IsBusy)
                    {
                        Thread.Sleep (16);
                        Application.DoEvents ();
                    }

                    // A worker exception is rethrown into this command's catch below.
                    if (oBgExc != null)
                        throw oBgExc;
                    if (bBgCnc)
                        throw new ApplicationException (Resources.frmSetup_SqlAbort);

                    oStpw.Stop ();
                    tsCmd = oStpw.Elapsed;
                    // iRows is negative after no hint or a seconds-only hint, as IndexOf found no
                    // comma. Such commands are logged here only when they ran longer than a
                    // minute.
                    if (iRows < 0 && dMinT < tsCmd.TotalMinutes)
                        Audit.Trc (Audit.En.OpGen, "cmd\t#{0} of {1}:{2}", iX + 1, saCmd.Length, sText);

                    if (iRows >= 0 || dMinT < tsCmd.TotalMinutes)
                    {
                        // Adj is actual seconds divided by the hinted estimate; 12 seconds against
                        // an estimate of 6, for example, gives 2.
                        Audit.Trc (Audit.En.OpGen, "Act {0:hh\\:mm\\:ss\\.fff} ({1:N3} sec)\tAdj= {2}",
                                   tsCmd, tsCmd.TotalSeconds, tsCmd.TotalSeconds/iPeek);
                        Audit.WriteLine ();
                    }
                }
                catch (Exception ex)
                {
                    wpPrgr.SetPrgrIcon (iIco0 = iIco1 = EnIcon.icoSttStop);
                    Audit.Err (Audit.En.OpLoc, "cmd\t#{0} of {1}:{2}", iX + 1, saCmd.Length, (sComm = sText));
                    // Builds a short excerpt: skips leading lines that start with -- and empty
                    // lines, then keeps the first remaining line plus "..". If the first line is
                    // already code, the whole text is kept.
                    oRegx = new Regex ("^--");
                    iX2 = sComm.IndexOf ("\r\n");
                    for (iRows = 0; oRegx.IsMatch (sComm.Substring (iRows)) || iRows == iX2; iRows = iX2 + 2, iX2 = sComm.IndexOf ("\r\n", iRows)) ;
                    if (iRows > 0)
                        sComm = sComm.Substring (iRows, iX2 - iRows) + "\r\n..";

                    // The error text combines script name, command number and total, the excerpt,
                    // the exception and SQL error details, and is recorded on the module, in the
                    // log and in the program's error list.
                    sComm = String.Format (Resources.ProgramErr_SqlCmd, Program.sSqlScript, iX + 1, saCmd.Length, sComm, ex) + ConnStr.SqlExToStr (ex);
                    oMod.AddErr (ex, sComm, Audit.EnLvl.Fatal);
                    Audit.Ftl (Audit.En.Cmplt, sComm);
                    Audit.WriteLine ();
                    Program.AddErr (sComm, Audit.EnLvl.Fault);
                    // The first failing command ends the script; the commands after it do not run.
                    return bOutcome;
                }
                bOutcome = true;
            }

            finally
            {
                // Runs on every exit after setup, so the handler is never left attached and the
                // labels are hidden again.
                oBgWrk.DoWork -= oBgWrkr_DoSqlWork;
                DatabaseOp (false);
            }

            return bOutcome;
        } // RunScript

        // ---------------------------------------------------------------------
        #endregion BackgroundWorker
        // ---------------------------------------------------------------------
        private void btCncl_Click (Object sender, EventArgs e)
        {
            btCncl.Enabled = false;
        } // btCncl_Click
    } // frmSetup
} // WELLERIX.AppSuite
