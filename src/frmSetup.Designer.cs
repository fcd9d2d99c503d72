namespace WELLERIX.AppSuite
{
    partial class frmSetup
    {
        private System.ComponentModel.IContainer components = null;

        // ---------------------------------------------------------------------
        protected override void Dispose (bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose ();
            base.Dispose (disposing);
        }

        // ---------------------------------------------------------------------
        private void InitializeComponent ()
        {
            this.components = new System.ComponentModel.Container ();
            this.pnlTop = new System.Windows.Forms.Panel ();
            this.chVerbose = new System.Windows.Forms.CheckBox ();
            this.lblTopDesc = new System.Windows.Forms.Label ();
            this.lblTopName = new System.Windows.Forms.Label ();
            this.pnlMid = new System.Windows.Forms.Panel ();
            this.grpBot = new System.Windows.Forms.GroupBox ();
            this.pnlBot = new System.Windows.Forms.Panel ();
            this.lblVersion = new System.Windows.Forms.Label ();
            this.lblProduct = new System.Windows.Forms.Label ();
            this.btBack = new System.Windows.Forms.Button ();
            this.btNext = new System.Windows.Forms.Button ();
            this.btQuit = new System.Windows.Forms.Button ();
            this.btPerf = new System.Windows.Forms.Button ();
            this.btCncl = new System.Windows.Forms.Button ();
            this.lblTable = new System.Windows.Forms.Label ();
            this.lblTbRows = new System.Windows.Forms.Label ();
            this.lblTimeout = new System.Windows.Forms.Label ();
            this.lblTimes = new System.Windows.Forms.Label ();
            this.lblElapsed = new System.Windows.Forms.Label ();
            this.lblTimer = new System.Windows.Forms.Label ();
            this.ttInfo = new System.Windows.Forms.ToolTip (this.components);
            this.pnlTop.SuspendLayout ();
            this.pnlBot.SuspendLayout ();
            this.SuspendLayout ();
            //
            // pnlTop
            //
            this.pnlTop.BackColor = System.Drawing.SystemColors.Window;
            this.pnlTop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pnlTop.Controls.Add (this.chVerbose);
            this.pnlTop.Controls.Add (this.lblTopDesc);
            this.pnlTop.Controls.Add (this.lblTopName);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point (0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size (496, 57);
            this.pnlTop.TabIndex = 1;
            this.pnlTop.DoubleClick += new System.EventHandler (this.lblTopName_DoubleClick);
            //
            // chVerbose
            //
            this.chVerbose.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.chVerbose.ForeColor = System.Drawing.Color.DarkBlue;
            this.chVerbose.Location = new System.Drawing.Point (164, 38);
            this.chVerbose.Name = "chVerbose";
            this.chVerbose.Size = new System.Drawing.Size (324, 20);
            this.chVerbose.TabIndex = 2;
            this.chVerbose.Text = "&Generate verbose logs for each MSI component?";
            this.chVerbose.UseVisualStyleBackColor = false;
            this.chVerbose.Visible = false;
            //
            // lblTopDesc
            //
            this.lblTopDesc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTopDesc.Location = new System.Drawing.Point (160, 24);
            this.lblTopDesc.Name = "lblTopDesc";
            this.lblTopDesc.Size = new System.Drawing.Size (328, 28);
            this.lblTopDesc.TabIndex = 1;
            this.lblTopDesc.Text = "description";
            this.lblTopDesc.DoubleClick += new System.EventHandler (this.lblTopName_DoubleClick);
            //
            // lblTopName
            //
            this.lblTopName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTopName.Location = new System.Drawing.Point (144, 8);
            this.lblTopName.Name = "lblTopName";
            this.lblTopName.Size = new System.Drawing.Size (344, 13);
            this.lblTopName.TabIndex = 0;
            this.lblTopName.Text = "name";
            this.lblTopName.DoubleClick += new System.EventHandler (this.lblTopName_DoubleClick);
            //
            // pnlMid
            //
            this.pnlMid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMid.Location = new System.Drawing.Point (0, 57);
            this.pnlMid.Name = "pnlMid";
            this.pnlMid.Size = new System.Drawing.Size (496, 252);
            this.pnlMid.TabIndex = 2;
            //
            // grpBot
            //
            this.grpBot.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.grpBot.Location = new System.Drawing.Point (0, 309);
            this.grpBot.Name = "grpBot";
            this.grpBot.Size = new System.Drawing.Size (496, 4);
            this.grpBot.TabIndex = 3;
            this.grpBot.TabStop = false;
            //
            // pnlBot
            //
            this.pnlBot.Controls.Add (this.lblVersion);
            this.pnlBot.Controls.Add (this.lblProduct);
            this.pnlBot.Controls.Add (this.btBack);
            this.pnlBot.Controls.Add (this.btNext);
            this.pnlBot.Controls.Add (this.btQuit);
            this.pnlBot.Controls.Add (this.btPerf);
            this.pnlBot.Controls.Add (this.btCncl);
            this.pnlBot.Controls.Add (this.lblTable);
            this.pnlBot.Controls.Add (this.lblTbRows);
            this.pnlBot.Controls.Add (this.lblTimeout);
            this.pnlBot.Controls.Add (this.lblTimes);
            this.pnlBot.Controls.Add (this.lblElapsed);
            this.pnlBot.Controls.Add (this.lblTimer);
            this.pnlBot.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBot.Location = new System.Drawing.Point (0, 313);
            this.pnlBot.Name = "pnlBot";
            this.pnlBot.Size = new System.Drawing.Size (496, 42);
            this.pnlBot.TabIndex = 4;
            //
            // lblVersion
            //
            this.lblVersion.Location = new System.Drawing.Point (8, 8);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size (152, 28);
            this.lblVersion.TabIndex = 0;
            this.lblVersion.Text = "version";
            this.lblVersion.DoubleClick += new System.EventHandler (this.lblVersion_DoubleClick);
            //
            // lblProduct
            //
            this.lblProduct.Location = new System.Drawing.Point (8, 8);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new System.Drawing.Size (152, 28);
            this.lblProduct.TabIndex = 5;
            this.lblProduct.Text = "product";
            this.lblProduct.Visible = false;
            //
            // btBack
            //
            this.btBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btBack.Location = new System.Drawing.Point (168, 9);
            this.btBack.Name = "btBack";
            this.btBack.Size = new System.Drawing.Size (96, 24);
            this.btBack.TabIndex = 1;
            this.btBack.Text = "< &Back";
            this.btBack.UseVisualStyleBackColor = true;
            this.btBack.Visible = false;
            this.btBack.Click += new System.EventHandler (this.btBack_Click);
            //
            // btNext
            //
            this.btNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btNext.Enabled = false;
            this.btNext.Location = new System.Drawing.Point (272, 9);
            this.btNext.Name = "btNext";
            this.btNext.Size = new System.Drawing.Size (96, 24);
            this.btNext.TabIndex = 3;
            this.btNext.Text = "Initializing..";
            this.btNext.UseVisualStyleBackColor = true;
            this.btNext.Visible = false;
            this.btNext.Click += new System.EventHandler (this.btNext_Click);
            //
            // btQuit
            //
            this.btQuit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btQuit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btQuit.Location = new System.Drawing.Point (376, 9);
            this.btQuit.Name = "btQuit";
            this.btQuit.Size = new System.Drawing.Size (96, 24);
            this.btQuit.TabIndex = 5;
            this.btQuit.Text = "Close";
            this.btQuit.UseVisualStyleBackColor = true;
            this.btQuit.Visible = false;
            this.btQuit.Click += new System.EventHandler (this.btQuit_Click);
            //
            // btPerf
            //
            this.btPerf.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btPerf.Location = new System.Drawing.Point (320, 9);
            this.btPerf.Name = "btPerf";
            this.btPerf.Size = new System.Drawing.Size (96, 24);
            this.btPerf.TabIndex = 4;
            this.btPerf.Text = "perform";
            this.btPerf.UseVisualStyleBackColor = true;
            this.btPerf.Visible = false;
            this.btPerf.Click += new System.EventHandler (this.btPerf_Click);
            //
            // btCncl
            //
            this.btCncl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btCncl.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.btCncl.Location = new System.Drawing.Point (224, 9);
            this.btCncl.Name = "btCncl";
            this.btCncl.Size = new System.Drawing.Size (96, 24);
            this.btCncl.TabIndex = 2;
            this.btCncl.Text = "Cancel";
            this.btCncl.UseVisualStyleBackColor = true;
            this.btCncl.Visible = false;
            this.btCncl.Click += new System.EventHandler (this.btCncl_Click);
            //
            // lblTable
            //
            this.lblTable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTable.Location = new System.Drawing.Point (224, 8);
            this.lblTable.Name = "lblTable";
            this.lblTable.Size = new System.Drawing.Size (96, 12);
            this.lblTable.TabIndex = 6;
            this.lblTable.Text = "Rows to process:";
            this.lblTable.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTable.Visible = false;
            //
            // lblTbRows
            //
            this.lblTbRows.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTbRows.ForeColor = System.Drawing.Color.Blue;
            this.lblTbRows.Location = new System.Drawing.Point (312, 8);
            this.lblTbRows.Name = "lblTbRows";
            this.lblTbRows.Size = new System.Drawing.Size (80, 12);
            this.lblTbRows.TabIndex = 7;
            this.lblTbRows.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblTbRows.Visible = false;
            //
            // lblTimeout
            //
            this.lblTimeout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTimeout.Location = new System.Drawing.Point (224, 21);
            this.lblTimeout.Name = "lblTimeout";
            this.lblTimeout.Size = new System.Drawing.Size (64, 12);
            this.lblTimeout.TabIndex = 6;
            this.lblTimeout.Text = "Cmd time:";
            this.lblTimeout.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTimeout.Visible = false;
            //
            // lblTimes
            //
            this.lblTimes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTimes.ForeColor = System.Drawing.Color.Blue;
            this.lblTimes.Location = new System.Drawing.Point (280, 21);
            this.lblTimes.Name = "lblTimes";
            this.lblTimes.Size = new System.Drawing.Size (112, 12);
            this.lblTimes.TabIndex = 7;
            this.lblTimes.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblTimes.Visible = false;
            //
            // lblElapsed
            //
            this.lblElapsed.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblElapsed.Location = new System.Drawing.Point (424, 8);
            this.lblElapsed.Name = "lblElapsed";
            this.lblElapsed.Size = new System.Drawing.Size (64, 12);
            this.lblElapsed.TabIndex = 6;
            this.lblElapsed.Text = "Elapsed:";
            this.lblElapsed.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblElapsed.Visible = false;
            //
            // lblTimer
            //
            this.lblTimer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTimer.ForeColor = System.Drawing.Color.Blue;
            this.lblTimer.Location = new System.Drawing.Point (424, 21);
            this.lblTimer.Name = "lblTimer";
            this.lblTimer.Size = new System.Drawing.Size (64, 12);
            this.lblTimer.TabIndex = 7;
            this.lblTimer.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblTimer.Visible = false;
            //
            // ttInfo
            //
            this.ttInfo.AutoPopDelay = 30000;
            this.ttInfo.InitialDelay = 100;
            this.ttInfo.IsBalloon = true;
            this.ttInfo.ReshowDelay = 100;
            //
            // frmSetup
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btQuit;
            this.ClientSize = new System.Drawing.Size (496, 355);
            this.Controls.Add (this.pnlMid);
            this.Controls.Add (this.pnlTop);
            this.Controls.Add (this.grpBot);
            this.Controls.Add (this.pnlBot);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size (804, 602);
            this.MinimumSize = new System.Drawing.Size (504, 382);
            this.Name = "frmSetup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Setup Wizard";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler (this.frmSetup_FormClosing);
            this.Load += new System.EventHandler (this.frmSetup_Load);
            this.Resize += new System.EventHandler (this.frmSetup_Resize);
            this.pnlTop.ResumeLayout (false);
            this.pnlBot.ResumeLayout (false);
            this.ResumeLayout (false);
        }

        // ---------------------------------------------------------------------
        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.Label lblTopDesc;
        private System.Windows.Forms.Label lblTopName;
        private System.Windows.Forms.Panel pnlMid;
        private System.Windows.Forms.GroupBox grpBot;
        private System.Windows.Forms.Panel pnlBot;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblProduct;
        private System.Windows.Forms.Button btBack;
        private System.Windows.Forms.Button btNext;
        private System.Windows.Forms.Button btQuit;
        public  System.Windows.Forms.Button btPerf;
        private System.Windows.Forms.Label lblTimer;
        private System.Windows.Forms.Label lblElapsed;
        private System.Windows.Forms.Button btCncl;
        private System.Windows.Forms.Label lblTimeout;
        private System.Windows.Forms.Label lblTimes;
        private System.Windows.Forms.Label lblTable;
        private System.Windows.Forms.Label lblTbRows;
        private System.Windows.Forms.ToolTip ttInfo;
        private System.Windows.Forms.CheckBox chVerbose;
    }
}
