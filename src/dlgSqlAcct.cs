/*
 * Prompts for two login/password pairs, one labelled for clients and one for services, and keeps
 * them in Program's static fields. The boxes are filled from those fields on load and written back
 * only when Accept finds all four boxes filled. Cancel, the Escape key or closing the window leave
 * the fields as they were.
 */
using System;
using System.Windows.Forms;

using WELLERIX.Main;

namespace WELLERIX.AppSuite
{	/// <summary> Dialog to prompt for SQL logins / passwords</summary>
	public class dlgSqlAcct : System.Windows.Forms.Form
	{	private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox grpBot;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btAccept;
		private System.Windows.Forms.Label lblSqlAcct;
		private System.Windows.Forms.Label lblReader;
		private System.Windows.Forms.TextBox txRdrLogin;
		private System.Windows.Forms.TextBox txRdrPword;
		private System.Windows.Forms.Label lblWriter;
		private System.Windows.Forms.TextBox txWrtLogin;
		private System.Windows.Forms.TextBox txWrtPword;

		protected override void Dispose( bool disposing )
		{	if ( disposing && components != null )
			{	components.Dispose( );
			  }
		   base.Dispose( disposing );
		  }

		private void InitializeComponent()
		{
			this.grpBot = new System.Windows.Forms.GroupBox();
			this.btCancel = new System.Windows.Forms.Button();
			this.btAccept = new System.Windows.Forms.Button();
			this.lblSqlAcct = new System.Windows.Forms.Label();
			this.lblReader = new System.Windows.Forms.Label();
			this.txRdrLogin = new System.Windows.Forms.TextBox();
			this.txRdrPword = new System.Windows.Forms.TextBox();
			this.lblWriter = new System.Windows.Forms.Label();
			this.txWrtLogin = new System.Windows.Forms.TextBox();
			this.txWrtPword = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// grpBot
			// 
			this.grpBot.Location = new System.Drawing.Point(8, 74);
			this.grpBot.Name = "grpBot";
			this.grpBot.Size = new System.Drawing.Size(256, 8);
			this.grpBot.TabIndex = 7;
			this.grpBot.TabStop = false;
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
			// btAccept
			// 
			this.btAccept.Location = new System.Drawing.Point(96, 88);
			this.btAccept.Name = "btAccept";
			this.btAccept.Size = new System.Drawing.Size(80, 23);
			this.btAccept.TabIndex = 8;
			this.btAccept.UseVisualStyleBackColor = true;
			this.btAccept.Click += new System.EventHandler(this.btAccept_Click);
			// 
			// lblSqlAcct
			// 
			this.lblSqlAcct.AutoSize = true;
			this.lblSqlAcct.Location = new System.Drawing.Point(8, 8);
			this.lblSqlAcct.Name = "lblSqlAcct";
			this.lblSqlAcct.Size = new System.Drawing.Size(29, 13);
			this.lblSqlAcct.TabIndex = 0;
			this.lblSqlAcct.Text = "intro";
			// 
			// lblReader
			// 
			this.lblReader.AutoSize = true;
			this.lblReader.Location = new System.Drawing.Point(8, 32);
			this.lblReader.Name = "lblReader";
			this.lblReader.Size = new System.Drawing.Size(58, 13);
			this.lblReader.TabIndex = 1;
			this.lblReader.Text = "for clients:";
			// 
			// txRdrLogin
			// 
			this.txRdrLogin.Location = new System.Drawing.Point(96, 28);
			this.txRdrLogin.Name = "txRdrLogin";
			this.txRdrLogin.Size = new System.Drawing.Size(80, 21);
			this.txRdrLogin.TabIndex = 2;
			// 
			// txRdrPword
			// 
			this.txRdrPword.Location = new System.Drawing.Point(184, 28);
			this.txRdrPword.Name = "txRdrPword";
			this.txRdrPword.PasswordChar = '*';
			this.txRdrPword.Size = new System.Drawing.Size(80, 21);
			this.txRdrPword.TabIndex = 3;
			this.txRdrPword.UseSystemPasswordChar = true;
			// 
			// lblWriter
			// 
			this.lblWriter.AutoSize = true;
			this.lblWriter.Location = new System.Drawing.Point(8, 56);
			this.lblWriter.Name = "lblWriter";
			this.lblWriter.Size = new System.Drawing.Size(67, 13);
			this.lblWriter.TabIndex = 4;
			this.lblWriter.Text = "for services:";
			// 
			// txWrtLogin
			// 
			this.txWrtLogin.Location = new System.Drawing.Point(96, 52);
			this.txWrtLogin.Name = "txWrtLogin";
			this.txWrtLogin.Size = new System.Drawing.Size(80, 21);
			this.txWrtLogin.TabIndex = 5;
			// 
			// txWrtPword
			// 
			this.txWrtPword.Location = new System.Drawing.Point(184, 52);
			this.txWrtPword.Name = "txWrtPword";
			this.txWrtPword.PasswordChar = '*';
			this.txWrtPword.Size = new System.Drawing.Size(80, 21);
			this.txWrtPword.TabIndex = 6;
			this.txWrtPword.UseSystemPasswordChar = true;
			// 
			// dlgSqlAcct
			// 
			this.AcceptButton = this.btAccept;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(274, 115);
			this.Controls.Add(this.txWrtPword);
			this.Controls.Add(this.txRdrPword);
			this.Controls.Add(this.txWrtLogin);
			this.Controls.Add(this.lblWriter);
			this.Controls.Add(this.txRdrLogin);
			this.Controls.Add(this.lblReader);
			this.Controls.Add(this.lblSqlAcct);
			this.Controls.Add(this.grpBot);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btAccept);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgSqlAcct";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Application Accounts";
			this.Load += new System.EventHandler(this.dlgSqlAcct_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public dlgSqlAcct()
		{	InitializeComponent( );

			// Both row labels get the shared bold font after InitializeComponent, so the
			// designer's font does not overwrite it.
			lblReader.Font 
			  = lblWriter.Font 
			  = Utils.fntTahBld;

			btAccept.Text = WELLERIX.Main.Properties.Resources.dlgCfg_btAccept;
			btCancel.Text = WELLERIX.Main.Properties.Resources.dlgCfg_btCancel;
		  }

		/// <summary>
		/// Runs once before the dialog is first shown. The boxes start from Program's values at
		/// that moment, and edits reach Program only through btAccept_Click.
		/// </summary>
		private void dlgSqlAcct_Load(object sender, System.EventArgs e)
		{	lblSqlAcct.Text = Properties.Resources.dlgSqlAcct_lblSqlAcct;
			
			txRdrLogin.Text = Program.sRdrLogin;
			txRdrPword.Text = Program.sRdrPword;
			txWrtLogin.Text = Program.sWriLogin;
			txWrtPword.Text = Program.sWriPword;
		  }

		/// <summary>
		/// Logins are trimmed, passwords are kept as typed. Unless all four boxes are non-empty,
		/// the dialog stays open with no message. btAccept has no DialogResult, so OK is set only
		/// here, and the logins are handed on to the secure script's arguments.
		/// </summary>
		private void btAccept_Click(object sender, System.EventArgs e)
		{	txRdrLogin.Text = txRdrLogin.Text.Trim( );
			txWrtLogin.Text = txWrtLogin.Text.Trim( );

			if ( (txRdrLogin.Text.Length > 0) && ( txRdrPword.Text.Length > 0)
			  && (txWrtLogin.Text.Length > 0) && ( txWrtPword.Text.Length > 0))
			{	Program.sRdrLogin = txRdrLogin.Text;
				Program.sRdrPword = txRdrPword.Text;
				Program.sWriLogin = txWrtLogin.Text;
				Program.sWriPword = txWrtPword.Text;
				DialogResult = DialogResult.OK;
				Close( );
			  }
		  }

		/// <summary>
		/// The designer already gives btCancel a DialogResult of Cancel; this handler sets the same
		/// result and closes explicitly.
		/// </summary>
		private void btCancel_Click(object sender, System.EventArgs e)
		{	DialogResult = DialogResult.Cancel;
			Close( );
		  }
	  }
  }
