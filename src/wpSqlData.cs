/*
 * A wizard page that collects SQL database settings: the database name, recovery model, data and
 * log file paths and sizes, autogrowth, and whether to back up before or after the action. Load
 * and WpShow fill the controls from the shared CompSql object, and how they behave depends on
 * Program.iAction. During an install the fields are editable and CanProceed writes them back to
 * oSql. During a removal only the backup-before choice is offered. CanProceed validates the page,
 * asks for confirmations, and runs VerifyItems last, which checks whether the database already
 * exists.
 */
namespace WELLERIX.AppSuite {
  using WELLERIX.Main;
  using WELLERIX.AppSuite.Properties;

  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Text;
  using System.Text.RegularExpressions;
  using Microsoft.Win32;

  public partial class wpSqlData : UserControl, IWizPage
  {
    /// <summary>
    /// Appended after the literal "yyyyMMdd-HHmm" text, so the backup box shows a name pattern
    /// rather than a real timestamped file name.
    /// </summary>
    const string scBakVer = "--vvv-bbbb.bak";

    /// <summary>
    /// The cast of parent.Parent to IWizController throws if the grandparent does not implement it.
    /// The page stays hidden until WpShow sets Visible.
    /// </summary>
    public wpSqlData( Control parent, CompSql oMsi )
    {
      this.Visible = false;
      this.Parent  = parent;
      WizCtl       = (IWizController)parent.Parent;
      this.Dock    = System.Windows.Forms.DockStyle.Fill;
      //
      InitializeComponent();
      //
      lblDbName.Font =
      lblDbSize.Font =
      lblDbDelt.Font =
      lblDbBkup.Font =
      lnkMsdn  .Font = Utils.fntTahBld;
      //
      lblDbNote.Text = Resources.wpSqlData_DbNote;
      //
      string s = string.Format( Resources.wpSqlData_ttDbFull, Program.sUrlMsdn );
      // The link label and the recovery-model combo share one tooltip built from the documentation
      // URL.
      WizCtl.SetToolTip( lnkMsdn,    s );
      WizCtl.SetToolTip( cbDbRcvr,   s );
      //
      WizCtl.SetToolTip( lblDbName,  s = Resources.wpSqlData_ttDbName  );
      WizCtl.SetToolTip( txDbName,   s );
      WizCtl.SetToolTip( txSizeTot, Resources.wpSqlData_ttSizeTot );
      // The assignment inside the argument also stores the text in s, so the following calls reuse
      // it.
      WizCtl.SetToolTip( udSizeDat,  s = Resources.wpSqlData_ttSizeFile );
      WizCtl.SetToolTip( udSizeLog,  s );
      WizCtl.SetToolTip( txSizeDat,  s );
      WizCtl.SetToolTip( txSizeLog,  s );
      WizCtl.SetToolTip( txDeltDat, s = Resources.wpSqlData_Autogrowth );
      WizCtl.SetToolTip( txDeltLog, s );
      WizCtl.SetToolTip( btSizeDat, s);
      WizCtl.SetToolTip( btSizeLog, s);
      //
      img1.Image = Program.oImgList.Images[ EnIcon.icoSttWrn ];
      //
      udSizeDat.Top = txSizeDat.Top;
      // Each up-down sits on top of its read-only size box. WpShow makes only one of each pair
      // visible, depending on the action.
      udSizeLog.Top = txSizeLog.Top;
      //
      oSql = oMsi;
      //
      cbDbRcvr.Items.Add( ConnStr.EnRM.FULL   );
      // The items are enum values, not strings, so WpShow can select the entry that equals
      // oSql.tiRcvr and CanProceed can cast SelectedItem back.
      cbDbRcvr.Items.Add( ConnStr.EnRM.BULK   );
      cbDbRcvr.Items.Add( ConnStr.EnRM.SIMPLE );

    }
    //
    private void wpSqlData_MouseMove( object sender, MouseEventArgs e )
    {
      // Hides the tooltip that WpShow shows on lnkMsdn during an install. The cast requires WizCtl
      // to be a frmSetup.
      if( Program.iAction == Action.Inst
      ) {
        ((frmSetup)WizCtl).ToolTipHide( lnkMsdn );
      }
    }
    //
    private void wpSqlData_KeyDown( object sender, KeyEventArgs e )
    {
      // Passing null is acceptable because the mouse handler never reads its event arguments.
      wpSqlData_MouseMove( sender, null );
    }
    //
    private void wpSqlData_Load( object sender, EventArgs e )
    {
      txDbName.Text =  oSql.sDbName;
      txDbData.Text =  oSql.sPathDat;
      txDbLogs.Text =  oSql.sPathLog;
      // The backup path is built the same way as in txDbName_TextChanged: the backup folder, the
      // name, a dash, the date pattern, then scBakVer.
      txDbBkup.Text =  Program.sSqlFldBkup +
                       oSql.sDbName +
                       '-' + "yyyyMMdd-HHmm" + scBakVer;
      //
      if( string.IsNullOrEmpty( txDbData.Text )
      ||  string.IsNullOrEmpty( txDbLogs.Text )
      ) {
        // Fills in the missing paths from the name, but only during an install, because
        // TextChanged returns early otherwise.
        txDbName_TextChanged( this, null );
      }
    }
    //
    private void lnkMsdn_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
    {
      Program.OpenUrl( "sUrlMsdn" );
    }
    //
    private void txDbName_Validating( object sender, System.ComponentModel.CancelEventArgs e )
    {
      // Requires an ASCII letter or underscore first, followed only by letters, digits or
      // underscores. For example, "db_1" passes, while "1db", "my db" and an empty name fail.
      Regex re = new Regex( @"^[A-Z_a-z][A-Z_a-z0-9]*$" );
      //
      if( !re.IsMatch( txDbName.Text ) ) {
        // The orange highlight lasts only for the LogMsg call. Setting e.Cancel keeps focus in the
        // name box.
        txDbName.BackColor = Color.Orange;
        Program.LogMsg( Audit.EnFac.IU | Audit.EnLvl.Asrt, Resources.wpSqlData_ttDbName );
        txDbName.BackColor = SystemColors.Window;
        e.Cancel = true;
        return;
      }
    }
    //
    private void txDbName_TextChanged( object sender, EventArgs e )
    {
      // Paths are derived from the name only when installing. For other actions they keep the
      // values loaded from oSql.
      if( Program.iAction != Action.Inst ) { return; }
      //
      txDbData.Text =   Program.sSqlFldData + txDbName.Text + ".mdf";
      // For a name of "abc", the data file is sSqlFldData + "abc.mdf" and the log file is
      // sSqlFldLogs + "abc.ldf".
      txDbLogs.Text =   Program.sSqlFldLogs + txDbName.Text + ".ldf";
      txDbBkup.Text =  Program.sSqlFldBkup +
                       txDbName.Text +
                       '-' + "yyyyMMdd-HHmm" + scBakVer;
      //
      txDbBkup.TextAlign =
      txDbData.TextAlign =
      txDbLogs.TextAlign = HorizontalAlignment.Right;
      //
      txDbBkup.TextAlign =
      txDbData.TextAlign =
      txDbLogs.TextAlign = HorizontalAlignment.Left;
      //
      WizCtl.SetToolTip( txDbData, txDbData.Text );
      WizCtl.SetToolTip( txDbLogs, txDbLogs.Text );
      WizCtl.SetToolTip( txDbBkup, txDbBkup.Text );
    }
    //
    private void udSize_ValueChanged( object sender, EventArgs e )
    {
      // Shows the sum of the two up-downs with a trailing space. For example, 100 and 20 display
      // as "120 ".
      txSizeTot.Text = string.Format( "{0} ", udSizeDat.Value +
                                              udSizeLog.Value );
    }
    //
    private void btSizeDat_Click( object sender, EventArgs e )
    {
      // The dialog is given the current grow settings. They are copied back to oSql only when the
      // user clicks OK.
      using( dlgSqlGrow o = new dlgSqlGrow( txDbData.Text,
                                            oSql.bGrowDat, oSql.iGrowDat )
      ) {
        if( o.ShowDialog() == DialogResult.OK )  {
          oSql.bGrowDat  =  o.GrowMByte;
          oSql.iGrowDat  =  o.GrowDelta;
          txDeltDat.Text = string.Format( "{0} ", oSql.DeltDat() );
        }
      }
    }
    //
    private void btSizeLog_Click( object sender, EventArgs e )
    {
      using( dlgSqlGrow o = new dlgSqlGrow( txDbLogs.Text,
                                            oSql.bGrowLog, oSql.iGrowLog )
      ) {
        if( o.ShowDialog() == DialogResult.OK )  {
          // The log-side counterpart of btSizeDat_Click, working on the log grow fields.
          oSql.bGrowLog  =  o.GrowMByte;
          oSql.iGrowLog  =  o.GrowDelta;
          txDeltLog.Text = string.Format( "{0} ", oSql.DeltLog() );
        }
      }
    }
    //
    private bool VerifyItems( )
    {
      // The wait cursor covers only the database-existence check. The using block restores the
      // cursor before the method returns.
      using( new TerraNova.Utils.WaitCursor( this.Parent.Parent ) ) {
        if( Program.iAction == Action.Inst
        &&  Program.DoesDbExist( oSql ) ) {
          // Answering No returns focus to the name box and blocks the page. Any other answer lets
          // the page proceed over the existing database.
          if( Program.LogWrn( Resources.wpSqlData_DbExists,
                          txDbName.Text, Program.oConnStr.sHost
                        ) == DialogResult.No
          ) {
            txDbName.Focus( );
            return false;
          }
        }
      }

      return true;

    }

    /// <summary>
    /// The page is part of the wizard path only when the SQL component is chosen. Assignments to
    /// this property are ignored.
    /// </summary>
    bool IWizPage.IsInPath
    {
      get { return oSql.IsChosen ; }
      set { /* nop */                }
    }
    //
    void IWizPage.WpShow( )
    {
      string sDesc = Program.iAction==Action.Inst
                   ? Resources.wpSqlData_Desc1
                   : Resources.wpSqlData_Desc2;
      WizCtl.ShowPageName( Resources.wpSqlData_Name, string.Format( sDesc, oSql.ProdName ) );
      WizCtl.ShowButtons( Button.Back | Button.Next | Button.Quit, Button.Next );
      //
      udSizeDat  .Visible =
      udSizeLog  .Visible =
      btSizeDat  .Enabled =
      btSizeLog  .Enabled =
      cbDbRcvr   .Enabled =
      txDbName   .TabStop = Program.iAction == Action.Inst;
      //
      txSizeDat  .Visible =
      txSizeLog  .Visible =
      txDbName   .ReadOnly = Program.iAction != Action.Inst;
      // Editable fields get the window color for an install, and the read-only info color
      // otherwise.
      txDbName   .BackColor =
      cbDbRcvr   .BackColor =
                 Program.iAction == Action.Inst
                 ? SystemColors.Window
                 : SystemColors.Info;
      //
      lblPaths.Text = string.Format( Resources.wpSqlData_PathNote,
                                     ConnStr.NetName( Program.oConnStr.sHost ) );
      //
      txSizeDat.Text = string.Format( "{0} ", udSizeDat.Value = oSql.iSizeDat );
      // Setting Value raises ValueChanged, which updates txSizeTot. Values outside the range 1 to
      // int.MaxValue make the NumericUpDown setter throw.
      txSizeLog.Text = string.Format( "{0} ", udSizeLog.Value = oSql.iSizeLog );
      // Rewrites the total directly from oSql, so it is correct even when neither Value assignment
      // raised the event.
      txSizeTot.Text = string.Format( "{0} ", oSql.iSizeDat + oSql.iSizeLog );
      txDeltDat.Text = string.Format( "{0} ", oSql.DeltDat() );
      txDeltLog.Text = string.Format( "{0} ", oSql.DeltLog() );
      //
      cbDbRcvr.SelectedItem = oSql.tiRcvr;
      //
      if( Program.iAction == Action.Inst
      ) {
        // For an install, the backup-before option is hidden and cleared, and backup-after is
        // shown but disabled, reflecting oSql.DoBkAftr. For other actions, the check states set
        // earlier are left as they are.
        chBkAftr.Enabled   =
        chBkBfor.Checked   =
        chBkBfor.Visible   = false;
        chBkAftr.Checked   = oSql.DoBkAftr;
      }
      else
      if( Program.iAction == Action.Remv
      ) {
        // For a removal, only backup-before is offered.
        chBkAftr.Checked   =
        chBkAftr.Visible   = false;
        chBkBfor.Checked   = oSql.DoBkBfor;
      }
      //
      chBkBfor.Text = string.Format( TerraNova.Utils.FmtCase.Prvd, "&{0} {1:L}",
                                     Resources.CompSql_Prior, Program.sAction );
      chBkAftr.Text = string.Format( TerraNova.Utils.FmtCase.Prvd, "&{0} {1:L}",
                                     Resources.CompSql_After, Program.sAction );

      //
      this.Visible = true;
      //
      if( Program.iAction == Action.Inst ) {
        // Focuses the name box and shows the recovery-model tooltip. For other actions, focus goes
        // to the first visible backup check box.
        txDbName.Focus( );
        ((frmSetup)WizCtl).ToolTipShow( lnkMsdn );
      }
      else
      if( chBkBfor.Visible ) {
        chBkBfor.Focus( );
      }
      else
      if( chBkAftr.Visible ) {
        chBkAftr.Focus( );
      }
    }
    //
    void IWizPage.WpHide( )
    {
      this.Visible = false;
    }
    //
    bool IWizPage.CanProceed( )
    {
      // Trims the name before any check or write-back, so the stored name has no surrounding
      // spaces.
      Utils.TrimText( txDbName );
      //
      if( Program.iAction == Action.Inst ) {
        if( cbDbRcvr.SelectedIndex < 0 ) {
          return Program.LogMsg( Audit.EnFac.IU | Audit.EnLvl.Asrt, Resources.ProgramErr_ReqFld
                               , Resources.Program_RecoveryModel );
        }
        // The BULK recovery model is listed but refused at install time.
        if( (ConnStr.EnRM)cbDbRcvr.SelectedItem == ConnStr.EnRM.BULK
        ) {
          cbDbRcvr.BackColor = Color.Orange;
          Program.LogMsg( Audit.EnFac.IU | Audit.EnLvl.Asrt, Resources.wpSqlData_ErrDbRcvr );
          cbDbRcvr.BackColor = SystemColors.Window;
          return false;
        }
      }

      // Name, sizes, paths and recovery model are saved only when installing. The backup flags
      // below are saved for every action.
      if( Program.iAction == Action.Inst ) {
        oSql.sDbName   =  txDbName.Text;
        oSql.tiRcvr    =  (ConnStr.EnRM)cbDbRcvr.SelectedItem;
        oSql.iSizeDat  = (int)udSizeDat.Value;
        oSql.iSizeLog  = (int)udSizeLog.Value;
        //
        oSql.sPathDat  =  txDbData.Text;
        oSql.sPathLog  =  txDbLogs.Text;
      }
      //
      oSql.DoBkBfor  =  chBkBfor.Checked;
      oSql.DoBkAftr  =  chBkAftr.Checked;
      //
      if( Program.iAction == Action.Inst ) {
        // Choosing FULL leads to up to three confirmations, each opening a URL first. Express
        // editions get an extra middle prompt. Answering No at any step stops the page, and the
        // finally block restores the combo color on every exit.
        if( oSql.tiRcvr == ConnStr.EnRM.FULL
        ) {
          try {
          cbDbRcvr.BackColor = Color.Orange;
          Program.OpenUrl( "sUrlMsdn" );
          if( Program.LogWrn( Resources.wpSqlData_DbFullConf
                            , Resources.wpSqlData_DbFullMsdn  ) == DialogResult.No
          ) {
            return false;
          }
          if( ConnStr.IsExpress( Program.sSqlEdt ) ) {
            Program.OpenUrl( "sUrlOlas" );
            if( Program.LogWrn( Resources.wpSqlData_DbFullConf
                              , Resources.wpSqlData_DbFullExpr  ) == DialogResult.No
            ) {
              return false;
            }
          }
          Program.OpenUrl( "sUrlDefs" );
          if( Program.LogWrn( Resources.wpSqlData_DbFullConf
                            , Resources.wpSqlData_DbFullReal  ) == DialogResult.No
          ) {
            return false;
          }
          }
          finally {
          cbDbRcvr.BackColor = SystemColors.Window;
          }
        }
      }
      else {
        // When a backup is possible but backup-before is unchecked, the user must confirm going
        // ahead without it.
        if( oSql.CanBackup
        &&  !chBkBfor.Checked
        ) {
          if( Program.LogWrn( Resources.wpSqlData_Bkup
                            , txDbName.Text
                            , Resources.CompSql_Prior + ' ' + Program.sAction
                            ) == DialogResult.No
          ) {
            return false;
          }
        }
      }

      // The database-existence check runs last, only after every other condition has passed.
      return      VerifyItems( );

    }
    //
    string IWizPage.Summary
    {
      get {
        StringBuilder sb = new StringBuilder( );
        if( oSql.IsChosen ) {
          // Each version is left-aligned and padded to 10 characters, followed by the quoted
          // product name.
          const string szFmt = "\tv.{0,-10}\tv.{1,-10}\t'{2}'";
          sb.AppendFormat( szFmt,
                          oSql.sVerDet, oSql.sVerMsi, oSql.ProdName );

          // Argument {1}, the database name, appears in both the .mdf and the .ldf entries, after
          // each folder and before each file's size.
          sb.AppendFormat( "{0}\r\n\t{2}\t'{3}{1}.mdf'= {4},\r\n\t{5}\t'{6}{1}.ldf'= {7}\r\n"
                         , oSql.NameDesc( ), oSql.sDbName
                         , CompSql.scData, Program.sSqlFldData, oSql.SizeDat( )
                         , CompSql.scTlog, Program.sSqlFldLogs, oSql.SizeLog( )
                         );
        }
        //
        return sb.ToString( );
      }
    }

  }

}
