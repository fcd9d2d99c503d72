/*
 * Shows a database file name and asks how it should grow, either in megabytes or in percent, with
 * a value. The constructor seeds the file box, the unit and the amount. On Load a one-shot thread
 * timer marshals Init back onto the UI thread, and Init sets the radio buttons, enables the
 * matching box and gives it focus. After OK the caller reads GrowMByte and GrowDelta, which come
 * from whichever radio is checked.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using WELLERIX.Main;

namespace WELLERIX.AppSuite
{	/// <summary> Dialog to prompt for SQL database growth values</summary>
	public class dlgSqlGrow : System.Windows.Forms.Form
	{	private System.Threading.Timer oTimer;
		/// <summary>
		/// Created in Load and passed to Invoke by the timer callback, so Init runs on the UI
		/// thread.
		/// </summary>
		public fInit fnInit;
		/// <summary>
		/// Unit requested by the constructor and applied by Init; the parameterless constructor
		/// leaves it false, which selects percent.
		/// </summary>
		private bool bMbyte = false;

		public delegate void fInit( );

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lbDbFile;
		private System.Windows.Forms.TextBox txDbFile;
		private System.Windows.Forms.Label lblGrowth;
		private System.Windows.Forms.RadioButton radPcent;
		private System.Windows.Forms.RadioButton radMbyte;
		private System.Windows.Forms.NumericUpDown udPcent;
		private System.Windows.Forms.NumericUpDown udMbyte;
		private System.Windows.Forms.Button btAccept;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.GroupBox grpBot;
		
		public dlgSqlGrow( )
		{	InitializeComponent( );
		  }
		public dlgSqlGrow( string sFile, bool bMbyte, int iDelta )
		{	InitializeComponent( );
			
			lblGrowth.Font = Utils.fntTahBld;

			txDbFile.Text = sFile;
			this.bMbyte = bMbyte;

			// An out-of-range iDelta is ignored and the designer default stays. For example, 0 MB
			// leaves 1024 in udMbyte, and 150 % stays at 10 because udPcent keeps NumericUpDown's
			// default maximum of 100.
			if ( bMbyte )
			{	if (   (udMbyte.Minimum <= iDelta)
				    && (                  iDelta <= udMbyte.Maximum) )
				{	udMbyte.Value = iDelta;
				  }
			  }
		   else
			{	if (   (udPcent.Minimum <= iDelta)
				    && (                  iDelta <= udPcent.Maximum) )
				{	udPcent.Value = iDelta;
				  }
			  }

			btAccept.Text = WELLERIX.Main.Properties.Resources.dlgCfg_btAccept;
			btCancel.Text = WELLERIX.Main.Properties.Resources.dlgCfg_btCancel;
		  }
		
		private void dlgSqlGrow_Load(object sender, System.EventArgs e)
		{	fnInit = new fInit( Init );

		   // A due time of 63 ms with an infinite period fires the callback once.
		   oTimer = new System.Threading.Timer( oTimer_Elapsed, null
			  , 63, Timeout.Infinite );
		  }

		/// <summary>
		/// Runs on a thread-pool thread. It disposes the one-shot timer, then blocks in Invoke
		/// until Init has finished on the UI thread.
		/// </summary>
		public void oTimer_Elapsed( object state )
		{	oTimer.Dispose( );
			this.Invoke( fnInit );
		  }
		/// <summary>
		/// Each radio is checked in turn and the handler run after each. Then the final state comes
		/// from bMbyte, and the handler runs again so Enabled and BackColor match the checked
		/// radio.
		/// </summary>
		public void Init( )
		{	radMbyte.Checked = true;  radType_CheckedChanged( this, null );
			radPcent.Checked = true;  radType_CheckedChanged( this, null );

			radMbyte.Checked = bMbyte;
			radPcent.Checked = ! bMbyte;
			radType_CheckedChanged( this, null );

			if ( radMbyte.Checked )  udMbyte.Focus( );
			else                     udPcent.Focus( );
		  }
		/// <summary>
		/// The assignment inside the condition sets Enabled and picks the colour from the same
		/// value. With radMbyte checked, udMbyte is enabled and white while udPcent is disabled and
		/// grey.
		/// </summary>
		private void radType_CheckedChanged(object sender, System.EventArgs e)
		{	udPcent.BackColor = (udPcent.Enabled =        radPcent.Checked )
				  ? SystemColors.Window : SystemColors.Control;
			udMbyte.BackColor = (udMbyte.Enabled =        radMbyte.Checked )
				  ? SystemColors.Window : SystemColors.Control;
		  }

		public bool GrowMByte
		{	get { return radMbyte.Checked; }
		  }
		/// <summary>
		/// The decimal value of the active box is cast to int; DecimalPlaces is left at zero, so no
		/// fraction is lost.
		/// </summary>
		public int GrowDelta
		{	get { return (int)( radMbyte.Checked ? udMbyte.Value : udPcent.Value ); }
		  }

		/// <summary>
		/// btAccept has no designer DialogResult, so OK is set only here.
		/// </summary>
		private void btAccept_Click(object sender, System.EventArgs e)
		{	DialogResult = DialogResult.OK;
			Close( );
		  }
		private void btCancel_Click(object sender, System.EventArgs e)
		{	DialogResult = DialogResult.Cancel;
			Close( );
		  }

		protected override void Dispose( bool disposing )
		{	if ( disposing && components != null )
			{	components.Dispose( );
			  }
		   base.Dispose( disposing );
		  }

		private void InitializeComponent(  )
		{
			this.lbDbFile = new System.Windows.Forms.Label();
			this.txDbFile = new System.Windows.Forms.TextBox();
			this.lblGrowth = new System.Windows.Forms.Label();
			this.radPcent = new System.Windows.Forms.RadioButton();
			this.radMbyte = new System.Windows.Forms.RadioButton();
			this.udPcent = new System.Windows.Forms.NumericUpDown();
			this.udMbyte = new System.Windows.Forms.NumericUpDown();
			this.btAccept = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.grpBot = new System.Windows.Forms.GroupBox();
			((System.ComponentModel.ISupportInitialize)(this.udPcent)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udMbyte)).BeginInit();
			this.SuspendLayout();
			// 
			// lbDbFile
			// 
			this.lbDbFile.AutoSize = true;
			this.lbDbFile.Location = new System.Drawing.Point(8, 8);
			this.lbDbFile.Name = "lbDbFile";
			this.lbDbFile.Size = new System.Drawing.Size(74, 13);
			this.lbDbFile.TabIndex = 0;
			this.lbDbFile.Text = "Database file:";
			this.lbDbFile.Visible = false;
			// 
			// txDbFile
			// 
			this.txDbFile.BackColor = System.Drawing.SystemColors.Info;
			this.txDbFile.Location = new System.Drawing.Point(8, 4);
			this.txDbFile.Name = "txDbFile";
			this.txDbFile.ReadOnly = true;
			this.txDbFile.Size = new System.Drawing.Size(256, 21);
			this.txDbFile.TabIndex = 1;
			this.txDbFile.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// lblGrowth
			// 
			this.lblGrowth.AutoSize = true;
			this.lblGrowth.Location = new System.Drawing.Point(8, 32);
			this.lblGrowth.Name = "lblGrowth";
			this.lblGrowth.Size = new System.Drawing.Size(47, 13);
			this.lblGrowth.TabIndex = 2;
			this.lblGrowth.Text = "Grow in:";
			// 
			// radPcent
			// 
			this.radPcent.AutoSize = true;
			this.radPcent.Location = new System.Drawing.Point(96, 56);
			this.radPcent.Name = "radPcent";
			this.radPcent.Size = new System.Drawing.Size(84, 17);
			this.radPcent.TabIndex = 4;
			this.radPcent.TabStop = true;
			this.radPcent.Text = "&Percent (%)";
			this.radPcent.UseVisualStyleBackColor = true;
			this.radPcent.CheckedChanged += new System.EventHandler(this.radType_CheckedChanged);
			// 
			// radMbyte
			// 
			this.radMbyte.AutoSize = true;
			this.radMbyte.Location = new System.Drawing.Point(96, 32);
			this.radMbyte.Name = "radMbyte";
			this.radMbyte.Size = new System.Drawing.Size(78, 17);
			this.radMbyte.TabIndex = 3;
			this.radMbyte.TabStop = true;
			this.radMbyte.Text = "&Megabytes";
			this.radMbyte.UseVisualStyleBackColor = true;
			this.radMbyte.CheckedChanged += new System.EventHandler(this.radType_CheckedChanged);
			// 
			// udPcent
			// 
			this.udPcent.Location = new System.Drawing.Point(184, 52);
			this.udPcent.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.udPcent.Name = "udPcent";
			this.udPcent.Size = new System.Drawing.Size(80, 21);
			this.udPcent.TabIndex = 6;
			this.udPcent.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.udPcent.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
			// 
			// udMbyte
			// 
			this.udMbyte.Location = new System.Drawing.Point(184, 28);
			this.udMbyte.Maximum = new decimal(new int[] {
            1048576,
            0,
            0,
            0});
			this.udMbyte.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.udMbyte.Name = "udMbyte";
			this.udMbyte.Size = new System.Drawing.Size(80, 21);
			this.udMbyte.TabIndex = 5;
			this.udMbyte.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.udMbyte.ThousandsSeparator = true;
			this.udMbyte.Value = new decimal(new int[] {
            1024,
            0,
            0,
            0});
			// 
			// btAccept
			// 
			this.btAccept.Location = new System.Drawing.Point(96, 88);
			this.btAccept.Name = "btAccept";
			this.btAccept.Size = new System.Drawing.Size(80, 23);
			this.btAccept.TabIndex = 8;
			this.btAccept.UseVisualStyleBackColor = true;
			this.btAccept.Click += new System.EventHandler(this.btAccept_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(184, 88);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(80, 23);
			this.btCancel.TabIndex = 9;
			this.btCancel.UseVisualStyleBackColor = true;
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// grpBot
			// 
			this.grpBot.Location = new System.Drawing.Point(8, 74);
			this.grpBot.Name = "grpBot";
			this.grpBot.Size = new System.Drawing.Size(256, 8);
			this.grpBot.TabIndex = 7;
			this.grpBot.TabStop = false;
			// 
			// dlgSqlGrow
			// 
			this.AcceptButton = this.btAccept;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(274, 115);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btAccept);
			this.Controls.Add(this.udMbyte);
			this.Controls.Add(this.udPcent);
			this.Controls.Add(this.radMbyte);
			this.Controls.Add(this.radPcent);
			this.Controls.Add(this.lblGrowth);
			this.Controls.Add(this.txDbFile);
			this.Controls.Add(this.lbDbFile);
			this.Controls.Add(this.grpBot);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgSqlGrow";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "File Autogrowth";
			this.Load += new System.EventHandler(this.dlgSqlGrow_Load);
			((System.ComponentModel.ISupportInitialize)(this.udPcent)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udMbyte)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	  }
}
