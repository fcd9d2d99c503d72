/*
 * Wizard page that sets the SQL Server database size and recovery model and writes them into the
 * CompSql object passed to the constructor. The constructor fills four item lists whose idItem
 * values feed the sizing math, and Load binds those lists to the combo boxes. Any change to a
 * radio button, combo box or check box goes through frm_StateChanged. In Production mode it adds
 * up per-table byte estimates with Bytes, turns the total into MiB sizes and growth steps, and
 * forces FULL recovery. In Demo mode it copies CompSql's minimum constants with SIMPLE recovery.
 * WpShow restores the mode from the CompSql recovery model, and CanProceed requires one mode to be
 * chosen.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;
using WELLERIX.Main;
using Ut = TerraNova.Utils;

namespace WELLERIX.AppSuite
  {

  public partial class wpSqlSize : UserControl, IWizPage
    {
    //------------------------------------------------------ Private Members
    private const long l8K = 0x2000;                          // cluster size on SQL NTFS volume
    /// <summary>
    /// The mask clears the low 13 bits and the top bit, so ANDing a value with it truncates the
    /// value down to a multiple of 8192.
    /// </summary>
    private const long lPg = 0x7FFFFFFFFFFFE000;              // round any size back down to cluster or page size
    private CompSql oSql;                                     // access to current SQL compo
    /// <summary>
    /// Each entry pairs idItem, the number used in the size math, with sItem, the text shown in the
    /// combo box.
    /// </summary>
    private List<Ut.ListItem> lsUnits = new List<Ut.ListItem>();
    private List<Ut.ListItem> lsUsers = new List<Ut.ListItem>();
    private List<Ut.ListItem> lsPflow = new List<Ut.ListItem>();
    private List<Ut.ListItem> lsCalls = new List<Ut.ListItem>();
    /// <summary>
    /// Set only by the Production branch of frm_StateChanged; CanProceed writes it to the trace
    /// log.
    /// </summary>
    private ulong ulSize;                                     // total DB size in bytes
    private IWizController WizCtl;                            // ref to Wizard Controller

    //---------------------------------------------- wpSqlSize Constructor
    public wpSqlSize(Control parent, CompSql oMsi)
      {
      Visible = false;
      Parent = parent;
      // The controller is the grandparent control; the tooltip calls below depend on it being set
      // here.
      WizCtl = (IWizController)parent.Parent;
      Dock = DockStyle.Fill;
      InitializeComponent();
      rbDemo.Font = rbProd.Font = Utils.fntTahBld;
      oSql = oMsi;

      // populate controls
      cbUnits.DisplayMember = cbPflow.DisplayMember = cbUsers.DisplayMember = cbCalls.DisplayMember = "sItem";
      // These member names must match the ListItem property names, or the combo boxes cannot show
      // text or give values.
      cbUnits.ValueMember = cbPflow.ValueMember = cbUsers.ValueMember = cbCalls.ValueMember = "idItem";

      // Each stored id is a power of two while the text shows a round number, for example 16 for
      // "15"; the non-breaking spaces pad the text so the numbers line up in the list.
      Ut.ListItem.AddListItem(lsUnits,   16, "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0  15");
      Ut.ListItem.AddListItem(lsUnits,   32, "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0  30");
      Ut.ListItem.AddListItem(lsUnits,   64, "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0  60");
      Ut.ListItem.AddListItem(lsUnits,  128, "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0120");
      Ut.ListItem.AddListItem(lsUnits,  256, "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0240");

      Ut.ListItem.AddListItem(lsUsers,  512, "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0    \u00A0500");
      Ut.ListItem.AddListItem(lsUsers, 1024, "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0  1 000");
      Ut.ListItem.AddListItem(lsUsers, 2048, "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0  2 000");
      Ut.ListItem.AddListItem(lsUsers, 4096, " \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0 4 000");
      Ut.ListItem.AddListItem(lsUsers, 8192, "\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0  8 000");

      Ut.ListItem.AddListItem(lsPflow,     4, "\u00A0<    4 - Low");
      Ut.ListItem.AddListItem(lsPflow,     8, "\u00A0<    8 - Moderate");
      Ut.ListItem.AddListItem(lsPflow,    16, "\u00A0<  16 - High");

      Ut.ListItem.AddListItem(lsCalls,    16, "\u00A0<  16 - Low");
      Ut.ListItem.AddListItem(lsCalls,    64, "\u00A0<  64 - Moderate");
      Ut.ListItem.AddListItem(lsCalls,   256, "\u00A0<256 - High");

      // set some tool tips
      WizCtl.SetToolTip(txParams,  Properties.Resources.wpSqlSize_ttSize);
      WizCtl.SetToolTip(lbUnits,   Properties.Resources.wpSqlSize_ttUnits);
      WizCtl.SetToolTip(cbUnits,   Properties.Resources.wpSqlSize_ttUnits);
      WizCtl.SetToolTip(lbUsers,   Properties.Resources.wpSqlSize_ttUsers);
      WizCtl.SetToolTip(cbUsers,   Properties.Resources.wpSqlSize_ttUsers);
      WizCtl.SetToolTip(lbPflow,   Properties.Resources.wpSqlSize_ttPflow);
      WizCtl.SetToolTip(cbPflow,   Properties.Resources.wpSqlSize_ttPflow);
      WizCtl.SetToolTip(lbCalls,   Properties.Resources.wpSqlSize_ttCalls);
      WizCtl.SetToolTip(cbCalls,   Properties.Resources.wpSqlSize_ttCalls);
      WizCtl.SetToolTip(chRtls,    Properties.Resources.wpSqlSize_ttRtls);
      WizCtl.SetToolTip(chClin,    Properties.Resources.wpSqlSize_ttClin);
      } //------------------------------------------ END: wpSqlSize

    /// <summary>
    /// Binds each list and picks its first, smallest entry as the default. Then, if any byte of
    /// Comm.baLicAppID at index 2 through 39 equals 129, chRtls starts checked and the scan stops
    /// at that match.
    /// </summary>
    private void wpSqlSize_Load(object sender, EventArgs e)
      {
      // load comboboxs
      cbUnits.DataSource = lsUnits;
      cbUnits.SelectedIndex = 0;

      cbPflow.DataSource = lsPflow;
      cbPflow.SelectedIndex = 0;

      cbUsers.DataSource = lsUsers;
      cbUsers.SelectedIndex = 0;

      cbCalls.DataSource = lsCalls;
      cbCalls.SelectedIndex = 0;

      // set other defaults
      for (int i = 2; i < 40; i++)
        if (Comm.baLicAppID[i] == 129)
          { chRtls.Checked = true; return; }
      } //------------------------------------------ END: wpSqlSize_Load

    //------------------------------------------- Bytes
    private ulong Bytes(ulong lRows, uint iWidth)
      {
      // Example: 100 rows of width 110 give 11000 bytes. That leaves 2808 past 8192, so (11000 +
      // 8192) & lPg = 16384, which is two whole 8 KiB units.
      ulong lBytes = lRows * iWidth;
      // An exact multiple of 8192, including zero, is returned unchanged.
      if (0 < lBytes % l8K) lBytes = (lBytes + l8K) & lPg;
      return lBytes;
      }

    //------------------------------------------- SizeDB        //SQL Server Math (bytes=rows*width)
    private void frm_StateChanged(Object sender, EventArgs e)
      {
      // A null EventArgs makes the call do nothing; every handler wired here passes through the
      // event's own argument.
      if (null == e) return;  // to allow us to call at anytime without cause

      // 365 is the day count used to scale the per-day and per-year inputs below.
      uint iQuar = 365;
      // The sum starts at one 8 KiB page, so the Production total is never zero.
      ulong ulPage = l8K;
      const ulong ulGWticksPerHour = 0x10;
      // Comm.tiLicMaxGWs times 16 gives the row base for the first group of tables below.
      ulong ulGWage = Comm.tiLicMaxGWs * ulGWticksPerHour;   // Lifecycle of GetWell

      // do our size calculations
      ulong ulUnits = (ulong)((Ut.ListItem)cbUnits.SelectedItem).idItem;
      ulong ulPflow = (ulong)((Ut.ListItem)cbPflow.SelectedItem).idItem;
      ulong ulUsers = (ulong)((Ut.ListItem)cbUsers.SelectedItem).idItem;
      ulong ulCalls = (ulong)((Ut.ListItem)cbCalls.SelectedItem).idItem;
      if (rbProd.Checked)
        {
        ulPage += Bytes( ulGWage, 0x6E);                        // 110\r  
        // ulRows is reused and rescaled as it goes: twice ulGWage here, doubled again at the next
        // scaling step, then replaced by values based on units, users, the product below, and
        // calls.
        ulong ulRows = ulGWage * 2;                            // GWticks/long
        ulPage += Bytes( ulRows, 0x1D);                        //  29\r Argus
        ulPage += Bytes( ulRows * ulPflow * iQuar, 0x141);     // 321\r  Aphrodite
        ulRows *= 2;                                           // GWticks/int
        ulPage += Bytes( ulRows, 0x25E);                       // 606\r  Athena
        ulPage += Bytes(ulRows * 4, 0x6);                      //   6\r   HermesPages
        ulPage += Bytes(1024, 0x68);                            // 104\r   ESheet
        ulPage += Bytes(4096, 0x28);                            //  40\r    RealDFS
        ulPage += Bytes(ulUnits, 0x1E);                         //  30\rHadesUnits
        ulRows = ulUnits * 2;                                  // GWticks/short
        ulPage += Bytes(ulRows, 0x21);                         //  33\r Cerberus
        ulPage += Bytes(ulRows, 0x13);                         //  19\r  Acheron
        ulPage += Bytes(ulRows * 48, 0x1C);                    //  28\r   Styx
        ulPage += Bytes(ulUsers, 0x27E);                        // 638\rPersephone
        ulPage += Bytes(ulUsers >> 3, 0x1D);                    //  29\rCaronPages
        if (chRtls.Checked)
          ulPage += Bytes(ulGWage << 1, 0x10C) + Bytes(ulUsers, 0x1F);  // 268 + 31
        ulPage += Bytes(ulUsers << 1, 0x18B);                   // 395\r  Hestia
        // Users divided by 64: for example, 512 users give 8 rows.
        ulRows = ulUsers >> 6;
        ulPage += Bytes(ulRows, 0x13E);                        // 318\rAskrAnders
        ulPage += Bytes(ulRows * ulUnits, 0x8);                //   8\r     Vili
        ulPage += Bytes(ulRows * ulUsers, 0x0A);               //  10\r     Ve
        ulPage += Bytes(ulUsers * ulUnits, 0x0A);               //  10\r     Odin
        // With the default choices (16 units, 4 patients), this is ulGWage × 16 × 4 × 365 × 64 =
        // ulGWage × 1,495,040 rows.
        ulRows = ulGWage * ulUnits * ulPflow * iQuar * 64;
        ulPage += Bytes(ulRows, 0x25);                         //  37\rApollo
        ulPage += Bytes(ulRows << 1, 0x25);                    //  37\r Artemis
        ulPage += Bytes(ulCalls, 0x2D);                         //  45\r  Dionysus
        ulRows = ulCalls * iQuar;                              // per quarter
        ulPage += Bytes(ulRows, 0x21F);                        // 543\r   Ares
        ulPage += Bytes(iQuar, 0x0C);                           //  12\r    Ripa
        // Calls times 365 times users: with the defaults this is 16 × 365 × 512 = 2,990,080 rows.
        ulRows *= ulUsers;
        ulPage += Bytes(ulRows, 0x8);                          //   8\rChronos
        ulPage += Bytes(ulRows << 2, 0x0D);                    //  13\rChronosJ
        if (chRtls.Checked)
          ulRows <<= 3;                                        // 8x rows if RTLS
        ulPage += Bytes(ulRows << 4, 0x5F);                    //  95\rIchotical 1x
        ulPage += Bytes(ulRows, 0x105);                        // 261\r Lachesis 1x
        ulPage += Bytes(ulRows << 3, 0x2D);                    //  45\r  Atropos 1x
        ulPage += Bytes(ulRows << 2, 0x36);                    //  54\r  Minos 1x
        if (chClin.Checked)                                     // Rounding or Clinic
          ulPage += Bytes(ulRows * ulGWage << 4, 0x37);        //  55\r  ClotuhoPages

        ulSize = ulPage;
        // The shift by 20 takes the byte count in MiB before rounding up to a power of two.
        // Anything under 1 MiB gives 0, which BinaryRoundUp then receives.
        oSql.iSizeDat = (int)Utils.BinaryRoundUp(ulPage >> 20);    // MiB size, MSSQL wants power of 2 multiples  
        // Integer division throughout. Example: a data size of 4096 MiB gives a 512 MiB log, a
        // data growth of 512 capped to 256, and a log growth of 64.
        oSql.iSizeLog = oSql.iSizeDat / 8;                         // log is 1/8 the data size
        oSql.iGrowDat = oSql.iSizeDat / 8;                         // Grow is 1/8 the initial size
        if (256 < oSql.iGrowDat) oSql.iGrowDat = 256;              // limit it
        oSql.iGrowLog = oSql.iSizeLog / 8;                         // Grow is 1/8 the initial size
        if (128 < oSql.iGrowLog) oSql.iGrowLog = 128;              // limit it
        // Production always switches to FULL recovery, whatever recovery model was set before.
        oSql.tiRcvr = ConnStr.EnRM.FULL;                           // *force* FULL recovery model
        }
      else
        {
        // Demo ignores every input and uses the CompSql constants.
        oSql.iSizeDat = CompSql.icSizeDat;                         // 32\r assigned to HadesDB (minimum)
        oSql.iGrowDat = CompSql.icGrowDat;
        oSql.iSizeLog = CompSql.icSizeLog;                         //  8\r assigned to HadesLog (minimum)
        oSql.iGrowLog = CompSql.icGrowLog;
        oSql.tiRcvr = ConnStr.EnRM.SIMPLE;
        }//end if prod

      // display that to the user
      txParams.Text = String.Format("{0}\tData: {1:N0} MiB  +{2}\tTlog: {3:N0} MiB  +{4}",
                                    oSql.tiRcvr, 
                                    oSql.iSizeDat, oSql.iGrowDat,
                                    oSql.iSizeLog, oSql.iGrowLog);
      }//----------------------------------- END: SizeDB

    private void rbDemo_CheckedChanged(object sender, EventArgs e)
      {
      // CheckedChanged fires on both checking and unchecking. Demo mode disables every sizing
      // input.
      lbUnits.Enabled = lbPflow.Enabled = lbUsers.Enabled = lbCalls.Enabled = 
      cbUnits.Enabled = cbPflow.Enabled = cbUsers.Enabled = cbCalls.Enabled = 
                                                chRtls.Enabled = chClin.Enabled = false;
      // Recomputes so txParams and oSql show the Demo values.
      frm_StateChanged(sender, e);
      }//--------------------------------------------- END: rbDemo_CheckedChanged

    private void rbProd_CheckedChanged(object sender, EventArgs e)
      {
      lbUnits.Enabled = lbPflow.Enabled = lbUsers.Enabled = lbCalls.Enabled =
      cbUnits.Enabled = cbPflow.Enabled = cbUsers.Enabled = cbCalls.Enabled = 
                                                chRtls.Enabled = chClin.Enabled = true;
      // Recomputes with the current inputs now that they apply.
      frm_StateChanged(sender, e);
      }//------------------------------------------- END: rbProd_CheckedChanged

    private void lbDemo_Click(object sender, EventArgs e)
      {
      // Clicking the description label selects its radio button, as long as the button is enabled.
      if (rbDemo.Enabled) rbDemo.Checked = true;
      }//------------------------------------------- END: lbDemo_Click

    private void lbProd_Click(object sender, EventArgs e)
      {
      if (rbProd.Enabled) rbProd.Checked = true;
      }//------------------------------------------- END: lbProd_Click



//------------------------ IWizPage Support -------------------------------
    #region IWizPage methods
    bool IWizPage.IsInPath
      {
      get { return bInPath; }
      set { bInPath = value; }
      } private bool bInPath = true;

    //------- WpShow
    void IWizPage.WpShow()
      {
      WizCtl.ShowPageName(Properties.Resources.wpSqlSize_Name, Properties.Resources.wpSqlSize_Desc);
      WizCtl.ShowButtons(Button.Back | Button.Next | Button.Quit, Button.Next);
      Visible = true;
      // The mode comes from the recovery model stored in oSql. Setting Checked raises
      // CheckedChanged, and so recomputes, only when the value actually changes.
      if (oSql.tiRcvr == ConnStr.EnRM.SIMPLE) rbDemo.Checked = true;
      else rbProd.Checked = true;
      } //---------------- END: IWizPage.WpShow

    //------- WpHide
    void IWizPage.WpHide()
      {
      Visible = false;
      } //---------------- END: IWizPage.WpHide

    //------- CanProceed
    bool IWizPage.CanProceed()
      {
      // Both operands are plain bools, so the non-short-circuit OR gives the same result.
      bool b = rbDemo.Checked | rbProd.Checked;
      // When no mode is chosen, an error is logged and the result of Program.LogMsg is returned.
      if (!b) 
        return Program.LogMsg(Audit.EnLvl.Error, Properties.Resources.wpSqlSize_Req);
      else if (rbProd.Checked) Program.LogMsg(Audit.EnLvl.Trace, "Provision DB:\tPROD\t{0} units\t{1} users\t{2} pat/yr\t{3} calls/day\tRTLS|{4}\tRnd/Cln|{5}\t\tSize: {6:N0} B",
          ((Ut.ListItem)cbUnits.SelectedItem).idItem, ((Ut.ListItem)cbUsers.SelectedItem).idItem, 
          ((Ut.ListItem)cbPflow.SelectedItem).idItem, ((Ut.ListItem)cbCalls.SelectedItem).idItem,
          Utils.BoolToStr(chRtls.Checked), Utils.BoolToStr(chClin.Checked), ulSize);
      else Program.LogMsg(Audit.EnLvl.Trace, "Provision DB:\tDEMO");
      // True whenever one of the two modes is checked.
      return b;   
      } //-------------------- END: IWizPage.CanProceed

    //------- Summary
    string IWizPage.Summary
      {
      get
        {
        // The mode label is followed by two spaces.
        StringBuilder sb = new StringBuilder("Chosen MODE:\t" + (rbDemo.Checked ? "DEMO" : "PROD") + "  ");
        // Appends Program.icDashLen dashes and then cuts the text to that length, so the line has
        // a fixed width. For example, with 40 the 19-character "Chosen MODE:\tDEMO  " gets 21
        // dashes.
        return sb.Append('-',Program.icDashLen).ToString().Substring(0,Program.icDashLen) + Environment.NewLine;
        }
      } //------------------ END: IWizPage.Summary
    #endregion

    }//-------------------------------------- CLASS: wpSqlSize

  }//---------------------------------------- NAMESPACE: WELLERIX.AppSuite
