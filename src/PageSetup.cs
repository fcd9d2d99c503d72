/*
 * Shows the last wizard page, which reports how a run ended: a list of each handled component with
 * its version and result, and a status line with an icon and the elapsed time. Through IWizPage,
 * WpShow sets the page title and buttons, makes the page visible and rebuilds the list from
 * Program's shared state (the SQL settings and the module list). SetFinStatus sets the status line
 * on its own and writes it to the audit log. Each error row stores its module's index in its Tag,
 * so a double-click on that row can open the error dialog for that module. EnIcon holds the row
 * icons as static indices into the shared image list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using WELLERIX.Main;

namespace WELLERIX.AppSuite
{
	public class wpZFinish:UserControl, IWizPage
	{
		//	props:
		bool bInPath = true;

		//	objs:
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblStat;
		private System.Windows.Forms.PictureBox imgIcon;
		private System.Windows.Forms.LinkLabel lnkView;
		private System.Windows.Forms.ListView lvwItem;
		private System.Windows.Forms.ColumnHeader colComp;
		private System.Windows.Forms.ColumnHeader colVers;
		private System.Windows.Forms.ColumnHeader colActn;
		//
		private IWizController WizCtl;

		protected override void Dispose(bool disposing) { if (disposing && (components != null)) components.Dispose(); base.Dispose(disposing); }
		private void InitializeComponent()
		{
			this.lblStat = new System.Windows.Forms.Label();
			this.imgIcon = new System.Windows.Forms.PictureBox();
			this.lnkView = new System.Windows.Forms.LinkLabel();
			this.lvwItem = new System.Windows.Forms.ListView();
			this.colComp = new System.Windows.Forms.ColumnHeader();
			this.colVers = new System.Windows.Forms.ColumnHeader();
			this.colActn = new System.Windows.Forms.ColumnHeader();
			((System.ComponentModel.ISupportInitialize)(this.imgIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// lblStat
			// 
			this.lblStat.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.lblStat.Location = new System.Drawing.Point(32, 232);
			this.lblStat.Name = "lblStat";
			this.lblStat.Size = new System.Drawing.Size(384, 16);
			this.lblStat.TabIndex = 1;
			// 
			// imgIcon
			// 
			this.imgIcon.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.imgIcon.Location = new System.Drawing.Point(12, 231);
			this.imgIcon.Name = "imgIcon";
			this.imgIcon.Size = new System.Drawing.Size(16, 16);
			this.imgIcon.TabIndex = 5;
			this.imgIcon.TabStop = false;
			// 
			// lnkView
			// 
			this.lnkView.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.lnkView.Location = new System.Drawing.Point(416, 232);
			this.lnkView.Name = "lnkView";
			this.lnkView.Size = new System.Drawing.Size(72, 16);
			this.lnkView.TabIndex = 2;
			this.lnkView.TabStop = true;
			this.lnkView.Text = "View log..";
			this.lnkView.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.lnkView.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkView_LinkClicked);
			// 
			// lvwItem
			// 
			this.lvwItem.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.lvwItem.BackColor = System.Drawing.SystemColors.Info;
			this.lvwItem.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.colComp,
			this.colVers,
			this.colActn});
			this.lvwItem.Location = new System.Drawing.Point(8, 4);
			this.lvwItem.Name = "lvwItem";
			this.lvwItem.ShowItemToolTips = true;
			this.lvwItem.Size = new System.Drawing.Size(480, 225);
			this.lvwItem.TabIndex = 0;
			this.lvwItem.UseCompatibleStateImageBehavior = false;
			this.lvwItem.View = System.Windows.Forms.View.Details;
			this.lvwItem.DoubleClick += new System.EventHandler(this.lvwItem_DoubleClick);
			// 
			// colComp
			// 
			this.colComp.DisplayIndex = 1;
			this.colComp.Text = "Component";
			this.colComp.Width = 308;
			// 
			// colVers
			// 
			this.colVers.DisplayIndex = 2;
			this.colVers.Text = "Version";
			this.colVers.Width = 86;
			// 
			// colActn
			// 
			this.colActn.DisplayIndex = 0;
			this.colActn.Text = "Result";
			this.colActn.Width = 64;
			// 
			// wpZFinish
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lvwItem);
			this.Controls.Add(this.lnkView);
			this.Controls.Add(this.lblStat);
			this.Controls.Add(this.imgIcon);
			this.Name = "wpZFinish";
			this.Size = new System.Drawing.Size(496, 250);
			this.Resize += new System.EventHandler(this.wpZFinish_Resize);
			((System.ComponentModel.ISupportInitialize)(this.imgIcon)).EndInit();
			this.ResumeLayout(false);

		}

		//	cons: -------------------------------------------------------------
		public wpZFinish(Control parent)
		{
			// Parent is set before InitializeComponent, and the controller is the parent's own
			// parent. A null parent, or a grandparent that is not an IWizController, makes this
			// constructor throw.
			this.Visible = false;
			this.Parent  = parent;
			WizCtl = (IWizController)parent.Parent;
			this.Dock = DockStyle.Fill;
			InitializeComponent();
			// The list uses the program-wide image list, so the EnIcon indices passed to
			// ListViewItem refer to this list.
			this.lvwItem.SmallImageList = Program.oImgList;
			// The status line stays empty until SetFinStatus fills it.
			lblStat.Text = null;
			lblStat.Font = lnkView.Font = Utils.fntTahBld;
		}

		//	supp: -------------------------------------------------------------
		private void wpZFinish_Resize(object sender, EventArgs e)
		{
			// Extra width beyond the base page width is split between the columns.
			int iOffset = Width - Program.icWpWidth;
			// The Result column gains 16 px per icWpScale of extra width. The product is taken
			// before the integer division, so an offset of 2*icWpScale gives 62+32=94. A negative
			// offset shrinks the column.
			colActn.Width = 62 + 16 * iOffset / Program.icWpScale;
			// Component takes the remaining width after the scrollbar, Version and Result.
			colComp.Width = lvwItem.Width - Program.icWpScrll - colVers.Width - colActn.Width;
		}
		//--------------------------------------------------------------------
		public void ShowItems()
		{
			// Clearing first keeps a repeated WpShow from adding the rows twice.
			lvwItem.Items.Clear();
			ListViewItem oItem;
			CompMsi oMsi;
			CompSql oSql;
			bool bExpress;
			string sEdition;
			int iItem;

			if (Program.bUseSql)
			{
				oItem = new ListViewItem(new string[] {Program.GetSqlFull(), Program.sSqlVer, CompSql.scOn}, EnIcon.icoSqlRun);
				oItem.Font    = Utils.fntTahBld;
				lvwItem.Items.Add(oItem);
				//
				sEdition = Program.sSqlEdt;
				// An Express edition is marked with a note and the failure colour. Any other
				// edition gets the success colour.
				bExpress = ConnStr.IsExpress(sEdition);
				if (bExpress) sEdition += "  NO SCHEDULED BACKUPS";
				oItem = new ListViewItem(new string[] {sEdition, null, CompSql.scEdition});
				oItem.ForeColor = bExpress ? Program.kfItemNay : Program.kfItemAye;
				lvwItem.Items.Add(oItem);
				//
				oItem = new ListViewItem(new string[] {Program.sSqlFldPath, null, CompSql.scInPath});
				oItem.ForeColor = Program.kfItemAux;
				lvwItem.Items.Add(oItem);
			}
			for (iItem = 0; iItem < Program.lsModule.Count; iItem++)
			{
				oMsi = Program.lsModule[iItem];
				// Only chosen modules are listed.
				if (oMsi.IsChosen)
				{
					// Version is the detected one when removing, or when the module was removed,
					// and the MSI one otherwise. On Success the result is sAction plus "ed" with
					// "ee" folded, so "Remove" gives "Removed" and "Install" gives "Installed".
					// Icon priority is Missed, Warning, Failure, then the SQL database icon, and
					// the success icon otherwise.
					oItem = new ListViewItem(
						new string[] {
							oMsi.ProdName,
							Program.iAction == Action.Remv || oMsi.State == EnState.Removed ? oMsi.sVerDet : oMsi.sVerMsi,
							oMsi.State == EnState.Success ? (Program.sAction + "ed").Replace("ee", "e") : oMsi.State == EnState.Failure ? Properties.Resources.ProgramAction_Failed : (oMsi.State).ToString()
						},
						oMsi.State == EnState.Missed ? EnIcon.icoSttMiss : oMsi.State == EnState.Warning ? EnIcon.icoSttWrn : oMsi.State == EnState.Failure ? EnIcon.icoSttErr : oMsi.IsSqlDb ? EnIcon.icoSqlChk : EnIcon.icoSttSucc
					);
					// oSql is assigned in both branches, so the IsSqlDb block below can use it.
					if (oMsi.IsSqlDb)
					{
						oSql = (CompSql)oMsi;
						oItem.Text += oSql.NameDesc();
					}
					else oSql = null;
					oItem.Font = Utils.fntTahBld;
					// Colour priority: a removed module during a removal, or a success, is Aye; a
					// failure is Nay; any state other than Missed is highlighted; Missed is
					// dimmed.
					oItem.ForeColor = oMsi.State == EnState.Removed && Program.iAction == Action.Remv ? Program.kfItemAye
						: oMsi.State == EnState.Success ? Program.kfItemAye
						: oMsi.State == EnState.Failure ? Program.kfItemNay
						: oMsi.State != EnState.Missed ? Program.kfHiLight
						: Program.kfItemDis;										//	<= State == EnState.Missed
					lvwItem.Items.Add(oItem);
					if (oMsi.IsSqlDb)
					{
						// Data and log file rows follow their database row.
						oItem = new ListViewItem(new string[] {oSql.sPathDat, oSql.SizeDat(), CompSql.scData});
						oItem.ForeColor = Program.kfItemAux;
						lvwItem.Items.Add(oItem);

						oItem = new ListViewItem(new string[] {oSql.sPathLog, oSql.SizeLog(), CompSql.scTlog});
						oItem.ForeColor = Program.kfItemAux;
						lvwItem.Items.Add(oItem);
					}
					if (oMsi.oXcpErr != null)
					{
						oItem = new ListViewItem(new string[] {oMsi.oXcpErr.ToString(), null, Properties.Resources.frmSetup_Errors});
						// The Tag holds the index into Program.lsModule, not the list view index.
						// Only error rows get a Tag.
						oItem.Tag = iItem;
						oItem.ForeColor = Program.kfItemNay;
						lvwItem.Items.Add(oItem);
					}
				}
			}
			lvwItem.Focus();
		}
		//--------------------------------------------------------------------
		public void SetFinStatus(bool bSuccess, string sElapsed)
		{
			string sStat;

			// Failure wins over warnings. A successful run with any recorded exception still shows
			// the warning state.
			if (!bSuccess)
			{
				imgIcon.Image = Properties.Resources.icoSttErr;
				lblStat.ForeColor = Color.DarkRed;
				sStat = Properties.Resources.wpFinish_Failure;
			}
			else if (0 < Program.lsXcpErr.Count)
			{
				imgIcon.Image = Properties.Resources.icoSttWarn;
				lblStat.ForeColor = Color.DarkMagenta;
				sStat = Properties.Resources.wpFinish_Warning;
			}
			else
			{
				imgIcon.Image = Properties.Resources.icoSttSucc;
				lblStat.ForeColor = Color.DarkGreen;
				sStat = Properties.Resources.wpFinish_Success;
			}
			lblStat.Text = string.Format(Properties.Resources.wpFinish_Log, sStat, sElapsed);
			// The same text goes to the audit log under the page name in upper case.
			Audit.WriteLine(Audit.EnPfx.Audit, Properties.Resources.wpFinish_Name.ToUpper() + "\r\n"+ lblStat.Text);
		}

		//	--------------------------------------------------------------------
		private void lvwItem_DoubleClick(object sender, EventArgs e)
		{
			if (lvwItem.SelectedItems.Count > 0)
			{
				object oTag = lvwItem.SelectedItems[0].Tag;
				// Rows without a Tag, which are all rows except error rows, ignore the
				// double-click.
				if (oTag != null)
				{
					Int32 iItem = (Int32)oTag;
					XcpErr oXcpErr = Program.lsModule[iItem].oXcpErr;
					// The dialog is modal, owned by the main form, and disposed when it closes.
					using (dlgError oDlgError = new dlgError(oXcpErr))
					{
						oDlgError.ShowDialog(Program.oFrmMain); 
					}
				}
			}
		}
		//--------------------------------------------------------------------
		private void lnkView_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Audit.ViewLog();
		}
		#region IWizPage interface
			//--------------------------------------------------------------------
			bool   IWizPage.IsInPath { get { return bInPath; } set { bInPath = value; } }

			//--------------------------------------------------------------------
			void   IWizPage.WpShow()
			{
				WizCtl.ShowPageName(Properties.Resources.wpFinish_Name, Properties.Resources.wpFinish_Desc);
				// Both button slots get Quit.
				WizCtl.ShowButtons(Button.Quit, Button.Quit);
				Visible = true;
				// Pending trace output is pushed to its listeners before the list is built.
				System.Diagnostics.Trace.Flush();
				ShowItems();
			}
			void   IWizPage.WpHide() { Visible = false; }
			/// <summary>
			/// This page never blocks proceeding.
			/// </summary>
			bool   IWizPage.CanProceed() { return true; }

			//--------------------------------------------------------------------
			string IWizPage.Summary { get { return null; } }
		#endregion
	}

	//	EnIcon: -----------------------------------------------------------------
	public class EnIcon
	{
		/// <summary>
		/// Each field defaults to 0 until it is assigned.
		/// </summary>
		public static int icoSysMobo;
		public static int icoSystem;
		public static int icoThisPC;
		public static int icoSysCPU;
		public static int icoSysRAM1;
		public static int icoSysRAM2;
		public static int icoNetAdpt;
		public static int icoNetRJ45;
		public static int icoNetWiFi;
		public static int icoNetRssi;
		public static int icoNetBlth;
		public static int icoNicCnt;
		public static int icoNicNct;
		public static int icoSysDDA;
		public static int icoSysDDU;
		public static int icoSysDDF;
		public static int icoSysDDH;
		public static int icoSysDDC;
		public static int icoSysDDN;
		public static int icoSysDDR;
		public static int icoWinLogo;
		public static int icoSysIIS;
		public static int icoMsNET;
		public static int icoUsrAdm;
		public static int icoUsrReg;
		public static int icoFldrOp;
		public static int icoFldrCl;
		public static int icoSql_NA;
		public static int icoSql_DB;
		public static int icoSqlRun;
		public static int icoSqlChk;
		public static int icoSqlWrn;
		public static int icoWinSvc;
		public static int icoAppWpf;
		public static int icoApp_CO;
		public static int icoAppWeb;
		public static int icoAppWww;
		public static int icoAppDrd;
		public static int icoSttNone;
		public static int icoSttMiss;
		public static int icoSttQue;
		public static int icoSttInf;
		public static int icoSttWrn;
		public static int icoSttErr;
		public static int icoSttSucc;
		public static int icoSttUnch;
		public static int icoSttRun;
		public static int icoSttStop;
	}
}
