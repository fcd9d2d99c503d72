using System;
using System.Windows.Forms;
namespace WELLERIX.AppSuite {
   partial class wpAction {
      protected override void Dispose( bool disposing ) {
         if ( disposing && (components != null) )
            components.Dispose();
         base.Dispose( disposing );
      }
      private void InitializeComponent() {
         this.radInstal = new System.Windows.Forms.RadioButton();
         this.radUpgrad = new System.Windows.Forms.RadioButton();
         this.radConfig = new System.Windows.Forms.RadioButton();
         this.radRemove = new System.Windows.Forms.RadioButton();
         this.lblRemove = new System.Windows.Forms.Label();
         this.lblInstal = new System.Windows.Forms.Label();
         this.lblUpgrad = new System.Windows.Forms.Label();
         this.lblConfig = new System.Windows.Forms.Label();
         this.chUxpress = new System.Windows.Forms.CheckBox();
         this.chIxpress = new System.Windows.Forms.CheckBox();
         this.chRst7984 = new System.Windows.Forms.CheckBox();
         this.udTcpPort = new System.Windows.Forms.NumericUpDown();
         this.lbTcpPort = new System.Windows.Forms.Label();
         this.txTcpHost = new System.Windows.Forms.TextBox();
         this.lbTcpHost = new System.Windows.Forms.Label();
         this.lbVerConn = new System.Windows.Forms.Label();
         this.btLogPath = new System.Windows.Forms.Button();
         this.txLogPath = new System.Windows.Forms.TextBox();
         this.lbLogPath = new System.Windows.Forms.Label();
         this.lbLogDay2 = new System.Windows.Forms.Label();
         this.udLogDays = new System.Windows.Forms.NumericUpDown();
         this.img1 = new System.Windows.Forms.PictureBox();
         this.lbLogDay1 = new System.Windows.Forms.Label();
         this.chSvcAuto = new System.Windows.Forms.CheckBox();
         this.chSvcStrt = new System.Windows.Forms.CheckBox();
         this.lbSvcDflt = new System.Windows.Forms.Label();
         ((System.ComponentModel.ISupportInitialize)(this.udTcpPort)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.udLogDays)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.img1)).BeginInit();
         this.SuspendLayout();
         // 
         // radInstal
         // 
         this.radInstal.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.radInstal.Location = new System.Drawing.Point(24, 36);
         this.radInstal.Name = "radInstal";
         this.radInstal.Size = new System.Drawing.Size(448, 20);
         this.radInstal.TabIndex = 6;
         this.radInstal.TabStop = true;
         this.radInstal.Text = "install";
         this.radInstal.TextAlign = System.Drawing.ContentAlignment.TopLeft;
         this.radInstal.UseVisualStyleBackColor = true;
         this.radInstal.CheckedChanged += new System.EventHandler( this.radInstal_CheckedChanged );
         // 
         // radUpgrad
         // 
         this.radUpgrad.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.radUpgrad.Enabled = false;
         this.radUpgrad.Location = new System.Drawing.Point(24, 92);
         this.radUpgrad.Name = "radUpgrad";
         this.radUpgrad.Size = new System.Drawing.Size(448, 20);
         this.radUpgrad.TabIndex = 9;
         this.radUpgrad.TabStop = true;
         this.radUpgrad.Text = "upgrade";
         this.radUpgrad.TextAlign = System.Drawing.ContentAlignment.TopLeft;
         this.radUpgrad.UseVisualStyleBackColor = true;
         this.radUpgrad.CheckedChanged += new System.EventHandler( this.radUpgrad_CheckedChanged );
         // 
         // radConfig
         // 
         this.radConfig.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.radConfig.Enabled = false;
         this.radConfig.Location = new System.Drawing.Point(24, 148);
         this.radConfig.Name = "radConfig";
         this.radConfig.Size = new System.Drawing.Size(448, 20);
         this.radConfig.TabIndex = 12;
         this.radConfig.TabStop = true;
         this.radConfig.Text = "configure";
         this.radConfig.TextAlign = System.Drawing.ContentAlignment.TopLeft;
         this.radConfig.UseVisualStyleBackColor = true;
         // 
         // radRemove
         // 
         this.radRemove.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.radRemove.Enabled = false;
         this.radRemove.Location = new System.Drawing.Point(24, 184);
         this.radRemove.Name = "radRemove";
         this.radRemove.Size = new System.Drawing.Size(448, 20);
         this.radRemove.TabIndex = 14;
         this.radRemove.TabStop = true;
         this.radRemove.Text = "remove";
         this.radRemove.TextAlign = System.Drawing.ContentAlignment.TopLeft;
         this.radRemove.UseVisualStyleBackColor = true;
         this.radRemove.CheckedChanged += new System.EventHandler( this.radRemove_CheckedChanged );
         // 
         // lblRemove
         // 
         this.lblRemove.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.lblRemove.Location = new System.Drawing.Point(48, 204);
         this.lblRemove.Name = "lblRemove";
         this.lblRemove.Size = new System.Drawing.Size(424, 16);
         this.lblRemove.TabIndex = 15;
         this.lblRemove.Click += new System.EventHandler( this.lblRemove_Click );
         // 
         // lblInstal
         // 
         this.lblInstal.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.lblInstal.Location = new System.Drawing.Point(48, 56);
         this.lblInstal.Name = "lblInstal";
         this.lblInstal.Size = new System.Drawing.Size(424, 16);
         this.lblInstal.TabIndex = 7;
         this.lblInstal.Click += new System.EventHandler( this.lblInstal_Click );
         // 
         // lblUpgrad
         // 
         this.lblUpgrad.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.lblUpgrad.Location = new System.Drawing.Point(48, 112);
         this.lblUpgrad.Name = "lblUpgrad";
         this.lblUpgrad.Size = new System.Drawing.Size(424, 16);
         this.lblUpgrad.TabIndex = 10;
         this.lblUpgrad.Click += new System.EventHandler( this.lblUpgrad_Click );
         // 
         // lblConfig
         // 
         this.lblConfig.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.lblConfig.Location = new System.Drawing.Point(48, 168);
         this.lblConfig.Name = "lblConfig";
         this.lblConfig.Size = new System.Drawing.Size(424, 16);
         this.lblConfig.TabIndex = 13;
         this.lblConfig.Click += new System.EventHandler( this.lblConfig_Click );
         // 
         // chUxpress
         // 
         this.chUxpress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.chUxpress.CheckAlign = System.Drawing.ContentAlignment.BottomLeft;
         this.chUxpress.ForeColor = System.Drawing.SystemColors.HotTrack;
         this.chUxpress.Location = new System.Drawing.Point(52, 128);
         this.chUxpress.Name = "chUxpress";
         this.chUxpress.Size = new System.Drawing.Size(420, 17);
         this.chUxpress.TabIndex = 11;
         this.chUxpress.Text = "express";
         this.chUxpress.UseVisualStyleBackColor = true;
         // 
         // chIxpress
         // 
         this.chIxpress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.chIxpress.CheckAlign = System.Drawing.ContentAlignment.BottomLeft;
         this.chIxpress.ForeColor = System.Drawing.SystemColors.HotTrack;
         this.chIxpress.Location = new System.Drawing.Point(52, 72);
         this.chIxpress.Name = "chIxpress";
         this.chIxpress.Size = new System.Drawing.Size(420, 17);
         this.chIxpress.TabIndex = 8;
         this.chIxpress.Text = "express";
         this.chIxpress.UseVisualStyleBackColor = true;
         // 
         // chRst7984
         // 
         this.chRst7984.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.chRst7984.ForeColor = System.Drawing.Color.Blue;
         this.chRst7984.Location = new System.Drawing.Point(400, 4);
         this.chRst7984.Name = "chRst7984";
         this.chRst7984.Size = new System.Drawing.Size(72, 20);
         this.chRst7984.TabIndex = 4;
         this.chRst7984.Text = "Re&start?";
         this.chRst7984.UseVisualStyleBackColor = true;
         // 
         // udTcpPort
         // 
         this.udTcpPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.udTcpPort.Location = new System.Drawing.Point(320, 4);
         this.udTcpPort.Name = "udTcpPort";
         this.udTcpPort.Size = new System.Drawing.Size(64, 21);
         this.udTcpPort.TabIndex = 3;
         // 
         // lbTcpPort
         // 
         this.lbTcpPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.lbTcpPort.AutoSize = true;
         this.lbTcpPort.Location = new System.Drawing.Point(308, 8);
         this.lbTcpPort.Name = "lbTcpPort";
         this.lbTcpPort.Size = new System.Drawing.Size(11, 13);
         this.lbTcpPort.TabIndex = 2;
         this.lbTcpPort.Text = ":";
         // 
         // txTcpHost
         // 
         this.txTcpHost.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.txTcpHost.Location = new System.Drawing.Point(120, 4);
         this.txTcpHost.Name = "txTcpHost";
         this.txTcpHost.Size = new System.Drawing.Size(184, 21);
         this.txTcpHost.TabIndex = 1;
         // 
         // lbTcpHost
         // 
         this.lbTcpHost.AutoSize = true;
         this.lbTcpHost.Location = new System.Drawing.Point(24, 8);
         this.lbTcpHost.Name = "lbTcpHost";
         this.lbTcpHost.Size = new System.Drawing.Size(68, 13);
         this.lbTcpHost.TabIndex = 0;
         this.lbTcpHost.Text = "&7984 Bridge:";
         // 
         // lbVerConn
         // 
         this.lbVerConn.AutoSize = true;
         this.lbVerConn.ForeColor = System.Drawing.Color.Blue;
         this.lbVerConn.Location = new System.Drawing.Point(136, 28);
         this.lbVerConn.Name = "lbVerConn";
         this.lbVerConn.Size = new System.Drawing.Size(144, 13);
         this.lbVerConn.TabIndex = 5;
         this.lbVerConn.Text = "verifying connection to {0}..";
         this.lbVerConn.Visible = false;
         // 
         // btLogPath
         // 
         this.btLogPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.btLogPath.Location = new System.Drawing.Point(352, 224);
         this.btLogPath.Name = "btLogPath";
         this.btLogPath.Size = new System.Drawing.Size(16, 21);
         this.btLogPath.TabIndex = 18;
         this.btLogPath.Text = "..";
         this.btLogPath.UseVisualStyleBackColor = true;
         this.btLogPath.Click += new System.EventHandler( this.btLogPath_Click );
         // 
         // txLogPath
         // 
         this.txLogPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.txLogPath.Location = new System.Drawing.Point(120, 224);
         this.txLogPath.Name = "txLogPath";
         this.txLogPath.Size = new System.Drawing.Size(232, 21);
         this.txLogPath.TabIndex = 17;
         // 
         // lbLogPath
         // 
         this.lbLogPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.lbLogPath.AutoSize = true;
         this.lbLogPath.Location = new System.Drawing.Point(24, 228);
         this.lbLogPath.Name = "lbLogPath";
         this.lbLogPath.Size = new System.Drawing.Size(71, 13);
         this.lbLogPath.TabIndex = 16;
         this.lbLogPath.Text = "Keep &Logs in:";
         // 
         // lbLogDay2
         // 
         this.lbLogDay2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.lbLogDay2.AutoSize = true;
         this.lbLogDay2.Location = new System.Drawing.Point(444, 228);
         this.lbLogDay2.Name = "lbLogDay2";
         this.lbLogDay2.Size = new System.Drawing.Size(30, 13);
         this.lbLogDay2.TabIndex = 21;
         this.lbLogDay2.Text = "days";
         // 
         // udLogDays
         // 
         this.udLogDays.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.udLogDays.Location = new System.Drawing.Point(400, 224);
         this.udLogDays.Minimum = new decimal(new int[] {
            15,
            0,
            0,
            0});
         this.udLogDays.Name = "udLogDays";
         this.udLogDays.Size = new System.Drawing.Size(40, 21);
         this.udLogDays.TabIndex = 20;
         this.udLogDays.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
         // 
         // img1
         // 
         this.img1.Location = new System.Drawing.Point(120, 26);
         this.img1.Name = "img1";
         this.img1.Size = new System.Drawing.Size(16, 16);
         this.img1.TabIndex = 21;
         this.img1.TabStop = false;
         this.img1.Visible = false;
         // 
         // lbLogDay1
         // 
         this.lbLogDay1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.lbLogDay1.AutoSize = true;
         this.lbLogDay1.Location = new System.Drawing.Point(376, 228);
         this.lbLogDay1.Name = "lbLogDay1";
         this.lbLogDay1.Size = new System.Drawing.Size(21, 13);
         this.lbLogDay1.TabIndex = 19;
         this.lbLogDay1.Text = "for";
         // 
         // chSvcAuto
         // 
         this.chSvcAuto.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.chSvcAuto.Checked = true;
         this.chSvcAuto.CheckState = System.Windows.Forms.CheckState.Checked;
         this.chSvcAuto.ForeColor = System.Drawing.SystemColors.HotTrack;
         this.chSvcAuto.Location = new System.Drawing.Point(120, 160);
         this.chSvcAuto.Name = "chSvcAuto";
         this.chSvcAuto.Size = new System.Drawing.Size(168, 17);
         this.chSvcAuto.TabIndex = 22;
         this.chSvcAuto.Text = "automatic";
         this.chSvcAuto.UseVisualStyleBackColor = true;
         // 
         // chSvcStrt
         // 
         this.chSvcStrt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.chSvcStrt.Checked = true;
         this.chSvcStrt.CheckState = System.Windows.Forms.CheckState.Checked;
         this.chSvcStrt.ForeColor = System.Drawing.SystemColors.HotTrack;
         this.chSvcStrt.Location = new System.Drawing.Point(296, 160);
         this.chSvcStrt.Name = "chSvcStrt";
         this.chSvcStrt.Size = new System.Drawing.Size(168, 17);
         this.chSvcStrt.TabIndex = 23;
         this.chSvcStrt.Text = "start";
         this.chSvcStrt.UseVisualStyleBackColor = true;
         // 
         // lbSvcDflt
         // 
         this.lbSvcDflt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.lbSvcDflt.AutoSize = true;
         this.lbSvcDflt.Location = new System.Drawing.Point(52, 160);
         this.lbSvcDflt.Name = "lbSvcDflt";
         this.lbSvcDflt.Size = new System.Drawing.Size(51, 13);
         this.lbSvcDflt.TabIndex = 24;
         this.lbSvcDflt.Text = "Defaults:";
         // 
         // wpAction
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add( this.lbSvcDflt );
         this.Controls.Add( this.chSvcStrt );
         this.Controls.Add( this.chSvcAuto );
         this.Controls.Add( this.img1 );
         this.Controls.Add( this.lbLogDay2 );
         this.Controls.Add( this.udLogDays );
         this.Controls.Add( this.lbLogDay1 );
         this.Controls.Add( this.btLogPath );
         this.Controls.Add( this.txLogPath );
         this.Controls.Add( this.lbLogPath );
         this.Controls.Add( this.lbVerConn );
         this.Controls.Add( this.chRst7984 );
         this.Controls.Add( this.udTcpPort );
         this.Controls.Add( this.lbTcpPort );
         this.Controls.Add( this.txTcpHost );
         this.Controls.Add( this.lbTcpHost );
         this.Controls.Add( this.chIxpress );
         this.Controls.Add( this.chUxpress );
         this.Controls.Add( this.lblConfig );
         this.Controls.Add( this.lblUpgrad );
         this.Controls.Add( this.lblInstal );
         this.Controls.Add( this.lblRemove );
         this.Controls.Add( this.radRemove );
         this.Controls.Add( this.radConfig );
         this.Controls.Add( this.radUpgrad );
         this.Controls.Add( this.radInstal );
         this.Name = "wpAction";
         this.Size = new System.Drawing.Size(496, 250);
         this.Load += new System.EventHandler( this.wpAction_Load );
         ((System.ComponentModel.ISupportInitialize)(this.udTcpPort)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.udLogDays)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.img1)).EndInit();
         this.ResumeLayout( false );
         this.PerformLayout();

      }

      #region Windows Form Designer generated code

      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;
      private RadioButton radInstal;
      private RadioButton radUpgrad;
      private RadioButton radConfig;
      private RadioButton radRemove;
      private Label lblRemove;
      private Label lblInstal;
      private Label lblUpgrad;
      private Label lblConfig;
      private CheckBox chUxpress;
      private CheckBox chIxpress;
      private CheckBox chRst7984;
      protected NumericUpDown udTcpPort;
      protected Label lbTcpPort;
      protected TextBox txTcpHost;
      protected Label lbTcpHost;
      protected Label lbVerConn;
      private System.Windows.Forms.Button btLogPath;
      private TextBox txLogPath;
      private Label lbLogPath;
      private Label lbLogDay2;
      private NumericUpDown udLogDays;
      private PictureBox img1;
      private Label lbLogDay1;
      private CheckBox chSvcAuto;
      private CheckBox chSvcStrt;
      private Label lbSvcDflt;
      #endregion
   }
}
