/*
 * Lists the application instances recorded against a SQL Server database as a wizard page, colours
 * each row by connection state, and stops local Windows services or IIS for instances recorded as
 * started. ShowItems rebuilds the list, attempts the stops, and runs a second pass when database
 * sessions remain. It leaves the joined session text in sDbSess, which CanProceed reads to decide
 * whether the wizard may continue.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using WELLERIX.Main;
using TerraNova.Utils;

namespace WELLERIX.AppSuite {
public partial class wpSqlApps: UserControl, IWizPage {
	CompSql oSql;
	/// <summary>
	/// Text of the sessions found on the latest pass; it stays null when there are none, which
	/// CanProceed treats as clear to proceed.
	/// </summary>
	string sDbSess;
	IWizController WizCtl;

	// Constructor
	// ___________________________________________________________________________

	public wpSqlApps(Control parent, CompSql oMsi) {
	Visible = false;
	Parent  = parent;
	// The page must sit in a container whose own parent implements IWizController, or this cast
	// throws.
	WizCtl = (IWizController)parent.Parent;

	Dock = DockStyle.Fill;
	InitializeComponent();

	lvwItem.SmallImageList = Program.oImgList;
	img0.Image = Program.oImgList.Images[EnIcon.icoSttWrn];
	img1.Image = Program.oImgList.Images[EnIcon.icoWinSvc];
	img2.Image = Program.oImgList.Images[EnIcon.icoAppWpf];
	img3.Image = Program.oImgList.Images[EnIcon.icoApp_CO];
	img4.Image = Program.oImgList.Images[EnIcon.icoAppWeb];
	img5.Image = Program.oImgList.Images[EnIcon.icoSttInf];
	img6.Image = Program.oImgList.Images[EnIcon.icoSttErr];
	lbl1.Text = Properties.Resources.wpComponent_WinSvc;
	lbl2.Text = Properties.Resources.wpComponent_WinApp;
	lbl3.Text = Properties.Resources.wpComponent_App_CO;
	lbl4.Text = Properties.Resources.wpComponent_WebApp;
	lbl5.Text = Properties.Resources.wpSqlApps_Connected;
	lbl6.Text = Properties.Resources.wpSqlApps_StuckSvc;
	// The stuck legend stays hidden until ShowItems finds a started instance with no database
	// connection.
	img6.Visible = lbl6.Visible = false;
	lblDbNote.Text = Properties.Resources.wpSqlApps_DbNote;

	oSql = oMsi;
	}

	void wpSqlApps_Resize(object sender, EventArgs e) {
	// Width beyond icWpWidth widens the Component column by 140/icWpScale per pixel, and Host
	// takes whatever remains; at the design width iWMore is 0 and Component stays 178.
	int iWMore = (Width - Program.icWpWidth);
	colComp.Width = 178 + 140*iWMore / Program.icWpScale;
	colHost.Width = lvwItem.Width - Program.icWpScrll - colComp.Width - colStrt.Width - col_PID.Width - colLast.Width;
	}

	public void ShowItems(Boolean bAutoSkip, Boolean bDelay) {
	// There are at most two passes: the first check sees 1 and decrements it, and the second sees
	// 0 and exits.
	Int32 iRetry = 1;
	Int32 iConnect = 0;
	using(WaitCursor oWait = new WaitCursor(Parent.Parent, false)) {
		// Next is disabled for the whole loop and re-enabled only after it ends.
		WizCtl.EnableNext(false);
		while(true) {
		lvwItem.Items.Clear();
		sDbSess = null;

		List<DbApp> aInst = DbApp.GetInst(oSql);
		List<DbSess> aSess = DbSess.GetAll(oSql.sDbName, aInst);
		DbApp.sFmtDT = "yyyy-MMM-dd HH:mm";

		foreach(DbApp oInst in aInst) {
			ListViewItem oItem = new ListViewItem(
				new String[] { oInst.sDesc, oInst.sHost, oInst.PID, oInst.Started, oInst.LastAct },
				Program.GetIconIdx(oInst.tiModType));

			// Rows with a database connection take the legend's connected colour and are counted.
			// Rows with no host are greyed. Rows that were started but are not connected, other
			// than InfRetro_Web, are marked stuck.
			if(oInst.HasDb) {
			oItem.ForeColor = lbl5.ForeColor;
			iConnect++;
			}
			else if(String.IsNullOrEmpty(oInst.sHost))
				oItem.ForeColor = Program.kfItemDis;
			else if(Utils.dcSqlZero < oInst.dtStarted && oInst.idModule != Module.InfRetro_Web) {
				oItem.ForeColor = lbl6.ForeColor;
				img6.Visible = lbl6.Visible = true;
				}
			lvwItem.Items.Add(oItem);
			}
		lvwItem.Refresh();
		// Pumping messages lets the list repaint before the blocking sleeps and service calls.
		Application.DoEvents();
		if(bDelay) Thread.Sleep(1000);

		foreach(DbSess oProc in aSess)
			sDbSess += oProc.ToString();

		// Do autostop stuff
		Audit.Trc(Audit.En.Trace, Properties.Resources.wpSqlApps_AutoStop, oSql.sDbName);
		ServiceController[] aWinSvc;
		try {
			aWinSvc = ServiceController.GetServices();
			foreach(DbApp oInst in aInst) {
			// Instances are skipped unless their start time is later than the SQL zero date.
			if(Utils.dcSqlZero < oInst.dtStarted) {
				if(oInst.tiModType == ModType.WinSvc
				&& String.Compare(oInst.sHost, Utils.sMachine, true)==0) {
					foreach(ServiceController oWinSvc in aWinSvc) 
					if(String.Compare(oWinSvc.ServiceName, oInst.sModule, true)==0) {
						if(oWinSvc.Status == ServiceControllerStatus.Running)
							Program.oFrmMain.WinSvcCtrl(oWinSvc, ServiceControllerStatus.Stopped);
						break;
						}
					}
				else if(oInst.tiModType == ModType.WebApp
				     &&         Program.bRunIisRst) {
				if(String.Compare(oInst.sHost, Utils.sMachine, true)==0) {
					foreach(ServiceController oWinSvc in aWinSvc) 
					if(oWinSvc.Status == ServiceControllerStatus.Running
					&& String.Compare(oWinSvc.ServiceName, "W3SVC", true)==0) {
						// The OR accumulates whether W3SVC was stopped on any pass.
						Program.bRunWwwSvc |=
						Program.oFrmMain.WinSvcCtrl(oWinSvc, ServiceControllerStatus.Stopped);
						break;
						}
					}
				else if(!String.IsNullOrEmpty(oInst.sHost))
					Program.ResetIis(oInst.sHost);
				}
				}
			}
			}
		catch (Exception e) {
			// A failure while enumerating or stopping services is logged as a warning and does not
			// end the loop.
			Program.LogEx(e, Audit.EnLvl.Warning);
			}

		// The loop exits when auto-skipping with nothing connected, when no sessions remain, or
		// when the retry is spent.
		if(iConnect==0 && bAutoSkip)
			break;
		Application.DoEvents();
		if(bDelay) Thread.Sleep(2000);
		if(aSess.Count <= 0)
			break;
		if(iRetry-- <= 0)
			break;

		Thread.Sleep(1000);
		Audit.WriteLine();
		Audit.Trc(Audit.En.Trace, Properties.Resources.wpSqlApps_Retry);
		}
	WizCtl.EnableNext(true);
	}
	}
	// IWizPage implementation
	// ___________________________________________________________________________

	Boolean    IWizPage.IsInPath { get { return (Program.iAction != Action.Inst && oSql.IsChosen); }
		// Assignments are ignored; membership in the path depends only on the action and whether
		// the component was chosen.
		set {}
		}
	void IWizPage.WpShow() {
	WizCtl.ShowPageName(
		String.Format(Properties.Resources.wpSqlApps_Name, oSql.ProdName),
		String.Format(Properties.Resources.wpSqlApps_Desc, oSql.sDbName));
	WizCtl.ShowButtons(Button.Back|Button.Next | Button.Quit, Button.Next);
	Visible = true;
	// During automatic advance, auto-skip and delays are both on, and Next is clicked if it ended
	// enabled.
	ShowItems(Program.oFrmMain.bWizNext, Program.oFrmMain.bWizNext);
	if(Program.oFrmMain.bWizNext && WizCtl.IsNextEnabled)
		Program.oFrmMain.AcceptButton.PerformClick();
	lvwItem.Focus();
	}
	void IWizPage.WpHide() {
	Visible = false;
	}
	Boolean IWizPage.CanProceed() {
	ShowItems(true, false);
	// When sessions remain, the result is whatever LogMsg returns for the warning that lists them.
	return String.IsNullOrEmpty(sDbSess)
	       || Program.LogMsg(Audit.EnLvl.Warning, String.Format(Properties.Resources.wpSqlApps_Req, oSql.sDbName, sDbSess));
	}
	String IWizPage.Summary { get { return null; }}
}}
