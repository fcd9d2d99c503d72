namespace WELLERIX.AppSuite {
  using System;
  using System.Windows.Forms;

  partial class wpSqlData {

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing )
    {
      if( disposing && (components != null) ) {
        components.Dispose( );
      }
      base.Dispose( disposing );
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent( )
    {
      //
      // Form setup
      //
      this.txDbData = new System.Windows.Forms.TextBox();
      this.txDbName = new System.Windows.Forms.TextBox();
      this.lblDbData = new System.Windows.Forms.Label();
      this.lblDbName = new System.Windows.Forms.Label();
      this.lblDbLogs = new System.Windows.Forms.Label();
      this.txDbLogs = new System.Windows.Forms.TextBox();
      this.txDbBkup = new System.Windows.Forms.TextBox();
      this.chBkBfor = new System.Windows.Forms.CheckBox();
      this.chBkAftr = new System.Windows.Forms.CheckBox();
      this.lblDbNote = new System.Windows.Forms.Label();
      this.img1 = new System.Windows.Forms.PictureBox();
      this.udSizeDat = new System.Windows.Forms.NumericUpDown();
      this.udSizeLog = new System.Windows.Forms.NumericUpDown();
      this.lblDbSize = new System.Windows.Forms.Label();
      this.lblDbBkup = new System.Windows.Forms.Label();
      this.txSizeDat = new System.Windows.Forms.TextBox();
      this.txSizeLog = new System.Windows.Forms.TextBox();
      this.txSizeTot = new System.Windows.Forms.TextBox();
      this.lnkMsdn = new System.Windows.Forms.LinkLabel();
      this.btSizeDat = new System.Windows.Forms.Button();
      this.btSizeLog = new System.Windows.Forms.Button();
      this.cbDbRcvr = new System.Windows.Forms.ComboBox();
      this.txDeltDat = new System.Windows.Forms.TextBox();
      this.txDeltLog = new System.Windows.Forms.TextBox();
      this.lblDbDelt = new System.Windows.Forms.Label();
      this.lblMiB = new System.Windows.Forms.Label();
      this.lblPaths = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.img1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.udSizeDat)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.udSizeLog)).BeginInit();
      this.SuspendLayout();
      // 
      // txDbData
      // 
      this.txDbData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.txDbData.BackColor = System.Drawing.SystemColors.Info;
      this.txDbData.Location = new System.Drawing.Point(40, 76);
      this.txDbData.Name = "txDbData";
      this.txDbData.ReadOnly = true;
      this.txDbData.Size = new System.Drawing.Size(320, 21);
      this.txDbData.TabIndex = 8;
      this.txDbData.TabStop = false;
      // 
      // txDbName
      // 
      this.txDbName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.txDbName.Location = new System.Drawing.Point(40, 32);
      this.txDbName.MaxLength = 64;
      this.txDbName.Name = "txDbName";
      this.txDbName.Size = new System.Drawing.Size(240, 21);
      this.txDbName.TabIndex = 1;
      this.txDbName.TextChanged += new System.EventHandler(this.txDbName_TextChanged);
      this.txDbName.Validating += new System.ComponentModel.CancelEventHandler(this.txDbName_Validating);
      // 
      // lblDbData
      // 
      this.lblDbData.AutoSize = true;
      this.lblDbData.Location = new System.Drawing.Point(24, 60);
      this.lblDbData.Name = "lblDbData";
      this.lblDbData.Size = new System.Drawing.Size(51, 13);
      this.lblDbData.TabIndex = 7;
      this.lblDbData.Text = "Data file:";
      // 
      // lblDbName
      // 
      this.lblDbName.AutoSize = true;
      this.lblDbName.Location = new System.Drawing.Point(24, 16);
      this.lblDbName.Name = "lblDbName";
      this.lblDbName.Size = new System.Drawing.Size(86, 13);
      this.lblDbName.TabIndex = 0;
      this.lblDbName.Text = "&Database name:";
      // 
      // lblDbLogs
      // 
      this.lblDbLogs.AutoSize = true;
      this.lblDbLogs.Location = new System.Drawing.Point(24, 104);
      this.lblDbLogs.Name = "lblDbLogs";
      this.lblDbLogs.Size = new System.Drawing.Size(45, 13);
      this.lblDbLogs.TabIndex = 14;
      this.lblDbLogs.Text = "Log file:";
      // 
      // txDbLogs
      // 
      this.txDbLogs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.txDbLogs.BackColor = System.Drawing.SystemColors.Info;
      this.txDbLogs.Location = new System.Drawing.Point(40, 120);
      this.txDbLogs.Name = "txDbLogs";
      this.txDbLogs.ReadOnly = true;
      this.txDbLogs.Size = new System.Drawing.Size(320, 21);
      this.txDbLogs.TabIndex = 15;
      this.txDbLogs.TabStop = false;
      // 
      // txDbBkup
      // 
      this.txDbBkup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.txDbBkup.BackColor = System.Drawing.SystemColors.Info;
      this.txDbBkup.Location = new System.Drawing.Point(40, 192);
      this.txDbBkup.Name = "txDbBkup";
      this.txDbBkup.ReadOnly = true;
      this.txDbBkup.Size = new System.Drawing.Size(432, 21);
      this.txDbBkup.TabIndex = 24;
      this.txDbBkup.TabStop = false;
      // 
      // chBkBfor
      // 
      this.chBkBfor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.chBkBfor.Checked = true;
      this.chBkBfor.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chBkBfor.Location = new System.Drawing.Point(160, 174);
      this.chBkBfor.Name = "chBkBfor";
      this.chBkBfor.Size = new System.Drawing.Size(152, 17);
      this.chBkBfor.TabIndex = 22;
      this.chBkBfor.Text = "prior";
      this.chBkBfor.UseVisualStyleBackColor = true;
      // 
      // chBkAftr
      // 
      this.chBkAftr.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.chBkAftr.Checked = true;
      this.chBkAftr.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chBkAftr.Location = new System.Drawing.Point(320, 174);
      this.chBkAftr.Name = "chBkAftr";
      this.chBkAftr.Size = new System.Drawing.Size(152, 17);
      this.chBkAftr.TabIndex = 23;
      this.chBkAftr.Text = "after ";
      this.chBkAftr.UseVisualStyleBackColor = true;
      // 
      // lblDbNote
      // 
      this.lblDbNote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.lblDbNote.ForeColor = System.Drawing.SystemColors.HotTrack;
      this.lblDbNote.Location = new System.Drawing.Point(48, 220);
      this.lblDbNote.Name = "lblDbNote";
      this.lblDbNote.Size = new System.Drawing.Size(424, 28);
      this.lblDbNote.TabIndex = 25;
      this.lblDbNote.Text = "backup note";
      // 
      // img1
      // 
      this.img1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.img1.Location = new System.Drawing.Point(28, 220);
      this.img1.Name = "img1";
      this.img1.Size = new System.Drawing.Size(16, 16);
      this.img1.TabIndex = 15;
      this.img1.TabStop = false;
      // 
      // udSizeDat
      // 
      this.udSizeDat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.udSizeDat.Location = new System.Drawing.Point(360, 60);
      this.udSizeDat.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
      this.udSizeDat.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.udSizeDat.Name = "udSizeDat";
      this.udSizeDat.Size = new System.Drawing.Size(72, 21);
      this.udSizeDat.TabIndex = 9;
      this.udSizeDat.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.udSizeDat.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.udSizeDat.Visible = false;
      this.udSizeDat.ValueChanged += new System.EventHandler(this.udSize_ValueChanged);
      // 
      // udSizeLog
      // 
      this.udSizeLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.udSizeLog.Location = new System.Drawing.Point(360, 104);
      this.udSizeLog.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
      this.udSizeLog.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.udSizeLog.Name = "udSizeLog";
      this.udSizeLog.Size = new System.Drawing.Size(72, 21);
      this.udSizeLog.TabIndex = 16;
      this.udSizeLog.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.udSizeLog.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.udSizeLog.Visible = false;
      this.udSizeLog.ValueChanged += new System.EventHandler(this.udSize_ValueChanged);
      // 
      // lblDbSize
      // 
      this.lblDbSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.lblDbSize.Location = new System.Drawing.Point(360, 16);
      this.lblDbSize.Name = "lblDbSize";
      this.lblDbSize.Size = new System.Drawing.Size(72, 13);
      this.lblDbSize.TabIndex = 4;
      this.lblDbSize.Text = "Size:";
      this.lblDbSize.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // lblDbBkup
      // 
      this.lblDbBkup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lblDbBkup.AutoSize = true;
      this.lblDbBkup.Location = new System.Drawing.Point(24, 174);
      this.lblDbBkup.Name = "lblDbBkup";
      this.lblDbBkup.Size = new System.Drawing.Size(58, 13);
      this.lblDbBkup.TabIndex = 21;
      this.lblDbBkup.Text = "&Backup to:";
      // 
      // txSizeDat
      // 
      this.txSizeDat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.txSizeDat.BackColor = System.Drawing.SystemColors.Info;
      this.txSizeDat.Location = new System.Drawing.Point(360, 76);
      this.txSizeDat.Name = "txSizeDat";
      this.txSizeDat.ReadOnly = true;
      this.txSizeDat.Size = new System.Drawing.Size(72, 21);
      this.txSizeDat.TabIndex = 10;
      this.txSizeDat.TabStop = false;
      this.txSizeDat.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      // 
      // txSizeLog
      // 
      this.txSizeLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.txSizeLog.BackColor = System.Drawing.SystemColors.Info;
      this.txSizeLog.Location = new System.Drawing.Point(360, 120);
      this.txSizeLog.Name = "txSizeLog";
      this.txSizeLog.ReadOnly = true;
      this.txSizeLog.Size = new System.Drawing.Size(72, 21);
      this.txSizeLog.TabIndex = 17;
      this.txSizeLog.TabStop = false;
      this.txSizeLog.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      // 
      // txSizeTot
      // 
      this.txSizeTot.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.txSizeTot.BackColor = System.Drawing.SystemColors.Info;
      this.txSizeTot.Location = new System.Drawing.Point(360, 32);
      this.txSizeTot.Name = "txSizeTot";
      this.txSizeTot.ReadOnly = true;
      this.txSizeTot.Size = new System.Drawing.Size(72, 21);
      this.txSizeTot.TabIndex = 5;
      this.txSizeTot.TabStop = false;
      this.txSizeTot.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      // 
      // lnkMsdn
      // 
      this.lnkMsdn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.lnkMsdn.Location = new System.Drawing.Point(232, 16);
      this.lnkMsdn.Name = "lnkMsdn";
      this.lnkMsdn.Size = new System.Drawing.Size(128, 16);
      this.lnkMsdn.TabIndex = 2;
      this.lnkMsdn.TabStop = true;
      this.lnkMsdn.Text = "Recovery Model:";
      this.lnkMsdn.TextAlign = System.Drawing.ContentAlignment.TopRight;
      this.lnkMsdn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkMsdn_LinkClicked);
      // 
      // btSizeDat
      // 
      this.btSizeDat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btSizeDat.Location = new System.Drawing.Point(472, 76);
      this.btSizeDat.Name = "btSizeDat";
      this.btSizeDat.Size = new System.Drawing.Size(16, 21);
      this.btSizeDat.TabIndex = 13;
      this.btSizeDat.Text = "..";
      this.btSizeDat.UseVisualStyleBackColor = true;
      this.btSizeDat.Click += new System.EventHandler(this.btSizeDat_Click);
      // 
      // btSizeLog
      // 
      this.btSizeLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btSizeLog.Location = new System.Drawing.Point(472, 120);
      this.btSizeLog.Name = "btSizeLog";
      this.btSizeLog.Size = new System.Drawing.Size(16, 21);
      this.btSizeLog.TabIndex = 19;
      this.btSizeLog.Text = "..";
      this.btSizeLog.UseVisualStyleBackColor = true;
      this.btSizeLog.Click += new System.EventHandler(this.btSizeLog_Click);
      // 
      // cbDbRcvr
      // 
      this.cbDbRcvr.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.cbDbRcvr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbDbRcvr.FormattingEnabled = true;
      this.cbDbRcvr.Location = new System.Drawing.Point(280, 32);
      this.cbDbRcvr.Name = "cbDbRcvr";
      this.cbDbRcvr.Size = new System.Drawing.Size(80, 21);
      this.cbDbRcvr.TabIndex = 3;
      // 
      // txDeltDat
      // 
      this.txDeltDat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.txDeltDat.BackColor = System.Drawing.SystemColors.Info;
      this.txDeltDat.Location = new System.Drawing.Point(432, 76);
      this.txDeltDat.Name = "txDeltDat";
      this.txDeltDat.ReadOnly = true;
      this.txDeltDat.Size = new System.Drawing.Size(40, 21);
      this.txDeltDat.TabIndex = 12;
      this.txDeltDat.TabStop = false;
      this.txDeltDat.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      // 
      // txDeltLog
      // 
      this.txDeltLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.txDeltLog.BackColor = System.Drawing.SystemColors.Info;
      this.txDeltLog.Location = new System.Drawing.Point(432, 120);
      this.txDeltLog.Name = "txDeltLog";
      this.txDeltLog.ReadOnly = true;
      this.txDeltLog.Size = new System.Drawing.Size(40, 21);
      this.txDeltLog.TabIndex = 18;
      this.txDeltLog.TabStop = false;
      this.txDeltLog.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      // 
      // lblDbDelt
      // 
      this.lblDbDelt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.lblDbDelt.Location = new System.Drawing.Point(360, 60);
      this.lblDbDelt.Name = "lblDbDelt";
      this.lblDbDelt.Size = new System.Drawing.Size(128, 13);
      this.lblDbDelt.TabIndex = 11;
      this.lblDbDelt.Text = "Autogrowth:";
      this.lblDbDelt.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // lblMiB
      // 
      this.lblMiB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.lblMiB.Location = new System.Drawing.Point(432, 36);
      this.lblMiB.Name = "lblMiB";
      this.lblMiB.Size = new System.Drawing.Size(56, 13);
      this.lblMiB.TabIndex = 6;
      this.lblMiB.Text = " MiB";
      // 
      // lblPaths
      // 
      this.lblPaths.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.lblPaths.ForeColor = System.Drawing.SystemColors.HotTrack;
      this.lblPaths.Location = new System.Drawing.Point(48, 144);
      this.lblPaths.Name = "lblPaths";
      this.lblPaths.Size = new System.Drawing.Size(424, 16);
      this.lblPaths.TabIndex = 20;
      this.lblPaths.Text = "path note";
      // 
      // wpSqlData
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.Controls.Add(this.lblPaths);
      this.Controls.Add(this.lblDbNote);
      this.Controls.Add(this.img1);
      this.Controls.Add(this.txDbBkup);
      this.Controls.Add(this.chBkAftr);
      this.Controls.Add(this.chBkBfor);
      this.Controls.Add(this.lblDbBkup);
      this.Controls.Add(this.btSizeLog);
      this.Controls.Add(this.txDeltLog);
      this.Controls.Add(this.txSizeLog);
      this.Controls.Add(this.udSizeLog);
      this.Controls.Add(this.txDbLogs);
      this.Controls.Add(this.lblDbLogs);
      this.Controls.Add(this.btSizeDat);
      this.Controls.Add(this.txDeltDat);
      this.Controls.Add(this.txSizeDat);
      this.Controls.Add(this.udSizeDat);
      this.Controls.Add(this.txDbData);
      this.Controls.Add(this.lblDbData);
      this.Controls.Add(this.lblDbDelt);
      this.Controls.Add(this.txSizeTot);
      this.Controls.Add(this.lblMiB);
      this.Controls.Add(this.lblDbSize);
      this.Controls.Add(this.cbDbRcvr);
      this.Controls.Add(this.lnkMsdn);
      this.Controls.Add(this.txDbName);
      this.Controls.Add(this.lblDbName);
      this.Name = "wpSqlData";
      this.Size = new System.Drawing.Size(496, 250);
      this.Load += new System.EventHandler(this.wpSqlData_Load);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.wpSqlData_KeyDown);
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.wpSqlData_MouseMove);
      ((System.ComponentModel.ISupportInitialize)(this.img1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.udSizeDat)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.udSizeLog)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    public CompSql oSql;

    private IWizController WizCtl;

    private System.Windows.Forms.TextBox txDbData;
    private System.Windows.Forms.TextBox txDbName;
    private System.Windows.Forms.Label lblDbData;
    private System.Windows.Forms.Label lblDbName;
    private System.Windows.Forms.Label lblDbLogs;
    private System.Windows.Forms.TextBox txDbLogs;
    private System.Windows.Forms.TextBox txDbBkup;
    private System.Windows.Forms.CheckBox chBkBfor;
    private System.Windows.Forms.CheckBox chBkAftr;
    private System.Windows.Forms.Label lblDbNote;
    private System.Windows.Forms.PictureBox img1;
    private System.Windows.Forms.NumericUpDown udSizeDat;
    private System.Windows.Forms.NumericUpDown udSizeLog;
    private System.Windows.Forms.Label lblDbSize;
    private System.Windows.Forms.Label lblDbBkup;
    private System.Windows.Forms.TextBox txSizeDat;
    private System.Windows.Forms.TextBox txSizeLog;
    private System.Windows.Forms.TextBox txSizeTot;
    private System.Windows.Forms.LinkLabel lnkMsdn;
    private System.Windows.Forms.Button btSizeDat;
    private System.Windows.Forms.Button btSizeLog;
    private System.Windows.Forms.ComboBox cbDbRcvr;
    private System.Windows.Forms.TextBox txDeltDat;
    private System.Windows.Forms.TextBox txDeltLog;
    private System.Windows.Forms.Label lblDbDelt;
    private System.Windows.Forms.Label lblMiB;
    private System.Windows.Forms.Label lblPaths;
  }
}
