/*
 * Wizard page shown while work runs; it hides both wizard buttons and offers setters that the
 * running code calls for the icon, the action line, the step counter, the bar and a log text. Each
 * setter calls Update so the change is painted at once rather than at the next message-loop pass.
 * Action lines and appended descriptions are also written to Audit.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using WELLERIX.Main;

namespace WELLERIX.AppSuite
{	/// <summary> Wizard page that displays execution progress</summary>
	public class wpPrgress : System.Windows.Forms.UserControl
	,IWizPage
	{	private IWizController WizCtl;
		
		bool bInPath = true;
		bool IWizPage.IsInPath
		{	get { return bInPath; }
			set { bInPath = value; }
		  }
		void IWizPage.WpShow( )
		{	WizCtl.ShowPageName( Properties.Resources.wpProgress_Name, Properties.Resources.wpProgress_Desc );
			// Both buttons are set to None, so the user cannot navigate while progress is shown.
			WizCtl.ShowButtons( Button.None, Button.None );
			this.Visible = true;
		  }
		void IWizPage.WpHide( )
		{
			this.Visible = false;
		  }
		bool IWizPage.CanProceed( )
		{
			return true;
		  }
		string IWizPage.Summary
		{	get { return null; }
		  }

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ProgressBar barPrgr;
		private System.Windows.Forms.Label lblDesc;
		private System.Windows.Forms.Label lblActn;
		private System.Windows.Forms.PictureBox imgIcon;
		private System.Windows.Forms.TextBox txDesc;
		private System.Windows.Forms.Label lblStep;

		/// <summary>
		/// The parent's parent must implement IWizController, or the cast throws. Parent and Dock
		/// are set before InitializeComponent.
		/// </summary>
		public wpPrgress( Control parent )
		{	this.Visible = false;
			this.Parent  =        parent;
			WizCtl       = (IWizController)parent.Parent;
			this.Dock    = DockStyle.Fill;

			InitializeComponent( );

			txDesc.ForeColor = Program.kfItemDis;
			lblActn.ForeColor = Program.kfHiLight;
		  }

		public void SetPrgrIcon( int idx )
		{	imgIcon.Image = Program.oImgList.Images[ idx ];
 			imgIcon.  Update( );
		  }
		/// <summary>
		/// The text is formatted once, then the same string is shown and written to Audit under
		/// pfx.
		/// </summary>
		public void SetPrgrActn( Audit.EnPfx pfx, string sFmt, params object[ ] aoArg )
		{	lblActn.Text = string.Format( sFmt, aoArg );
 			lblActn.  Update( );
			Audit.WriteLine( pfx, lblActn.Text );
		  }
		/// <summary>
		/// Clears the step label but leaves the bar's Value as it is.
		/// </summary>
		public void SetPrgrMax( int iMax )
		{	barPrgr.Maximum = iMax;
 			barPrgr.Update( );
			lblStep.Text = null;
			lblStep.Update( );
		  }
		public void SetPrgrIdx( int iIdx )
		{	lblStep.Text = string.Format( Properties.Resources.wpProgress_Step, ++iIdx, barPrgr.Maximum );
			lblStep.Update( );
		  }
		/// <summary>
		/// Setting Value one past the target and back makes the bar draw the target at once. When
		/// iIdx equals Maximum, say 5, Maximum goes to 6, Value to 6, and lowering Maximum back to
		/// 5 clamps Value to 5, so the bar shows full.
		/// </summary>
		public void SetPrgrBar( int iIdx )
		{	if      ( iIdx < barPrgr.Maximum )
			{	barPrgr.Value = iIdx + 1;
				barPrgr.Value = iIdx;
			  }
		   else
			{	barPrgr.Maximum++;
				barPrgr.Value = iIdx + 1;
				barPrgr.Maximum--;
			  }
			barPrgr.Update( );
		  }
		public void SetPrgrDesc( string sDesc )
		{	txDesc.Text = sDesc;
			txDesc.Update( );
		  }
		public void AddPrgrDesc( string sDesc )
		{	txDesc.Text += "\r\n" + sDesc;
			txDesc.Update( );
			Audit.Trc( Audit.En.Debug, sDesc );
		  }

		protected override void Dispose( bool disposing )
		{	if ( disposing && components != null )
			{	components.Dispose( );
			  }
		   base.Dispose( disposing );
		  }

		private void InitializeComponent()
		{
			this.barPrgr = new System.Windows.Forms.ProgressBar();
			this.lblDesc = new System.Windows.Forms.Label();
			this.lblActn = new System.Windows.Forms.Label();
			this.imgIcon = new System.Windows.Forms.PictureBox();
			this.txDesc = new System.Windows.Forms.TextBox();
			this.lblStep = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.imgIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// barPrgr
			// 
			this.barPrgr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.barPrgr.Location = new System.Drawing.Point(8, 228);
			this.barPrgr.Name = "barPrgr";
			this.barPrgr.Size = new System.Drawing.Size(480, 16);
			this.barPrgr.TabIndex = 3;
			// 
			// lblDesc
			// 
			this.lblDesc.Location = new System.Drawing.Point(8, 36);
			this.lblDesc.Name = "lblDesc";
			this.lblDesc.Size = new System.Drawing.Size(480, 184);
			this.lblDesc.TabIndex = 4;
			this.lblDesc.Text = "desc";
			this.lblDesc.Visible = false;
			// 
			// lblActn
			// 
			this.lblActn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lblActn.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblActn.Location = new System.Drawing.Point(32, 12);
			this.lblActn.Name = "lblActn";
			this.lblActn.Size = new System.Drawing.Size(376, 16);
			this.lblActn.TabIndex = 0;
			// 
			// imgIcon
			// 
			this.imgIcon.Location = new System.Drawing.Point(8, 10);
			this.imgIcon.Name = "imgIcon";
			this.imgIcon.Size = new System.Drawing.Size(16, 16);
			this.imgIcon.TabIndex = 6;
			this.imgIcon.TabStop = false;
			// 
			// txDesc
			// 
			this.txDesc.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txDesc.BackColor = System.Drawing.SystemColors.Info;
			this.txDesc.Location = new System.Drawing.Point(8, 32);
			this.txDesc.Multiline = true;
			this.txDesc.Name = "txDesc";
			this.txDesc.ReadOnly = true;
			this.txDesc.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txDesc.Size = new System.Drawing.Size(480, 192);
			this.txDesc.TabIndex = 2;
			this.txDesc.TabStop = false;
			// 
			// lblStep
			// 
			this.lblStep.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblStep.Location = new System.Drawing.Point(408, 12);
			this.lblStep.Name = "lblStep";
			this.lblStep.Size = new System.Drawing.Size(80, 16);
			this.lblStep.TabIndex = 1;
			this.lblStep.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// wpPrgress
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblStep);
			this.Controls.Add(this.txDesc);
			this.Controls.Add(this.imgIcon);
			this.Controls.Add(this.barPrgr);
			this.Controls.Add(this.lblDesc);
			this.Controls.Add(this.lblActn);
			this.Name = "wpPrgress";
			this.Size = new System.Drawing.Size(496, 250);
			((System.ComponentModel.ISupportInitialize)(this.imgIcon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	  }
}
