/*
 * A wizard page collects a SQL Server host and an authentication mode, then verifies a connection
 * before the wizard may move on. On Load the controls are filled from Program.oConnStr and other
 * Program values. When CanProceed runs, the required fields are checked and Program.oConnStr is
 * replaced with a new ConnStr aimed at the "master" database. VerifyItems then tests that
 * connection, shows the detected version and path, logs them, enforces the minimum version, and on
 * success writes the connection string to the configuration. Summary reuses the same host format
 * that VerifyItems logs.
 */
using System;
using System.Data.SqlClient;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Win32;

using WELLERIX.Main;
using TerraNova.Utils;

namespace WELLERIX.AppSuite {

	public class wpSqlHost : UserControl, IWizPage {
		#region fields

		/// <summary>
		/// Arguments are {0} server name, {1} version text and {2} installation path. VerifyItems
		/// puts "using\t'{3}'\r\n" in front of it, so argument 3 there is the result of NoPass().
		/// </summary>
		const string scFmtHost =
			"\t'{0}' is {1}\r\n" +
			"\t\t\tin\t'{2}'\r\n";

		/// <summary>
		/// Each refresh creates a new one-shot timer, and its callback disposes it.
		/// </summary>
		System.Threading.Timer oTimer;

		/// <summary>
		/// The wizard host. The constructor casts parent.Parent to it, so a page placed under a
		/// parent without such a grandparent throws InvalidCastException.
		/// </summary>
		IWizController WizCtl;

		/// <summary>
		/// Starts as true, so the page contributes its Summary until the controller clears the
		/// flag.
		/// </summary>
		bool bInPath = true;

		#endregion fields
		#region constructors

		public wpSqlHost(Control parent) {
			Visible = false;
			Parent = parent;

			WizCtl = (IWizController)(parent.Parent);
			Dock = DockStyle.Fill;

			// This must run before the lines below, because it creates every control they
			// configure.
			InitializeComponent();

			lblSqlName.Font = lblSqlAuth.Font = lblSqlAcct.Font = Utils.fntTahBld;
			// This copies the designer's blue from lblSqlConn, so the time offset matches the
			// progress label.
			lblSqlTzOff.ForeColor = lblSqlConn.ForeColor;

			//extract Resources
			lblSqlName.Text = Properties.Resources.wpSqlHost_SqlName;
			btSqlSrvr.Text = Properties.Resources.wpSqlHost_Refresh;
			lblSqlVers.Text = Properties.Resources.wpSqlHost_SqlVers;
			lblSqlPath.Text = Properties.Resources.wpSqlHost_SqlPath;
			lblSqlAuth.Text = Properties.Resources.wpSqlHost_SqlAuth;
			radAuthStd.Text = Properties.Resources.wpSqlHost_AuthStd;
			radAuthWin.Text = Properties.Resources.wpSqlHost_AuthWin;
			lblSqlAcct.Text = Properties.Resources.wpSqlHost_SqlAcct;
			btSqlAcct.Text = Properties.Resources.wpSqlHost_SqlEdit;
			lblSqlNote.Text = Properties.Resources.wpSqlHost_SqlNote;
			WizCtl.SetToolTip(btSqlSrvr, Main.Properties.Resources.dlgConn_ttSqlList);
			img1.Image = Program.oImgList.Images[EnIcon.icoSttWrn];
			img2.Image = Program.oImgList.Images[EnIcon.icoSttRun];
		}
		#endregion constructors
		#region UI handlers

		/// <summary>
		/// The handlers are called explicitly because setting Checked raises CheckedChanged only
		/// when the value actually changes. Each handler acts only if its own button is checked, so
		/// exactly one mode's settings are applied.
		/// </summary>
		private void wpSqlHost_Load(
				object sender,
				EventArgs e) {

			cbSqlSrvr.Text = Program.oConnStr.sHost;
			txWinUser.Text = Program.sUserAcct;

			// SQL parameters
			txSqlUser.Text = Program.oConnStr.sUser;
			txSqlPass.Text = Program.oConnStr.sPass;

			// derived-values read-only
			txSqlPath.Text = Program.sSqlFldPath;
			txSqlVers.Text = Program.sSqlVer;

			radAuthWin.Checked = Program.oConnStr.bSspi;
			radAuthStd.Checked = !radAuthWin.Checked;

			radAuthStd_CheckedChanged(this, null);
			radAuthWin_CheckedChanged(this, null);
		}

		void oTimer_Elapsed(object state) {
			oTimer.Dispose();
			// The timer fires on a thread-pool thread; the list drops open on the UI thread.
			cbSqlSrvr.BeginInvoke((MethodInvoker)(() => cbSqlSrvr.DroppedDown = true));
		}

		private void btSqlSrvr_Click(
				object sender,
				EventArgs e) {
			using (WaitCursor oWait = new WaitCursor(this, true)) {
				try {
					ConnStr.QrySqlSrvs(this);
					cbSqlSrvr.Items.Clear();
					foreach (string s in ConnStr.lsSqlSrv) {
						cbSqlSrvr.Items.Add(s);
					}
					// The due time is 63 ms and the period is Timeout.Infinite, so the callback
					// fires once and opens the list after this handler has returned.
					oTimer = new System.Threading.Timer(oTimer_Elapsed, null, 63, Timeout.Infinite);
				}
				catch (Exception ex) {
					ConnStr.ShowEx(this, ex, null);
				}
			}
		}

		private void cbSqlSrvr_DropDown(
				object sender,
				EventArgs e) {
			// The servers are queried only while the list is empty. An empty query result leaves
			// it empty, so the next drop-down queries again.
			if (cbSqlSrvr.Items.Count > 0)
				return;
			btSqlSrvr_Click(sender, e);
		}

		private void radAuthWin_CheckedChanged(
				object sender,
				EventArgs e) {
			// Only the newly checked button's handler acts; the unchecked button's handler does
			// nothing.
			if (radAuthWin.Checked) {
				// Windows integrated security
				txSqlUser.Enabled = txSqlPass.Enabled = false;
				txWinUser.BackColor = txSqlVers.BackColor;
			}
		}

		private void radAuthStd_CheckedChanged(
				object sender,
				EventArgs e) {
			if (radAuthStd.Checked) {
				// SQL login
				txWinUser.BackColor = this.BackColor;
				txSqlUser.Enabled = txSqlPass.Enabled = true;
				txSqlUser.Focus();
			}
		}

		private void btSqlAcct_Click(
				object sender,
				EventArgs e) {
			using (dlgSqlAcct dlg = new dlgSqlAcct())
				dlg.ShowDialog();
		}
		/// <summary>
		/// Returns false when the connection test fails, or returns LogMsg's result when the
		/// version is too low. The finally block re-enables Next in both cases. The configuration
		/// is written only after both checks pass.
		/// </summary>
		private bool VerifyItems() {
			string sConnStr = Program.oConnStr.sConn;

			using (WaitCursor oWait = new WaitCursor(Parent.Parent, false)) {
				try {
					WizCtl.EnableNext(false);
					lblSqlConn.Text = string.Format(
						Main.Properties.Resources.dlgCfg_lbVerConn,
						cbSqlSrvr.Text);
					img2.Visible = lblSqlConn.Visible = true;
					{	// clear out read-only values
						// The old values are cleared and repainted first, so stale values are not
						// shown while the test runs.
						txSqlVers.Text = txSqlPath.Text = null;
						Update();
					}
					// sConnStr was captured above from the ConnStr that CanProceed has just built.
					if (!Program.TestSqlConn(sConnStr))
						return false;
					{	// show derived-values read-only
						Program.sSqlProd = ConnStr.GetSqlProduct(Program.sSqlVer);
						txSqlVers.Text = string.Format(
							"{0} {1} (v.{2}), {3}",
							Program.sSqlProd, Program.sSqlLvl,
							Program.sSqlVer, Program.sSqlEdt);
						txSqlVers.Update();
						txSqlPath.Text = Program.sSqlFldPath;
						txSqlPath.Update();
						lblSqlTzOff.Text = string.Format(
							"Time offset: {0:hh\\:mm\\:ss}",
							Program.tsTzOffset);
					}
					Audit.WriteLine(Audit.EnPfx.Info,
						"using\t'{3}'\r\n" + scFmtHost,
						cbSqlSrvr.Text, txSqlVers.Text, Program.sSqlFldPath,
						Program.oConnStr.NoPass());
					// The live connection gets the plain string, while the configuration may
					// receive an encrypted copy.
					Program.oSqlConn.ConnectionString = Program.oConnStr.sConn;
					Application.DoEvents();
					// With the UI thread paused here, the progress label and icon stay on screen
					// for two seconds before the finally block hides them.
					Thread.Sleep(2000);
					// A negative result means the detected version is below sSqlVerMin.
					if (Program.CompareVersions(Program.sSqlVer, Program.sSqlVerMin) < 0) {
						// minimum version SQL Server requirement not met
						return Program.LogMsg(Audit.EnLvl.Error,
							Properties.Resources.ProgramErr_ReqSql,
							Program.sSqlVerMin, ConnStr.GetSqlProduct(Program.sSqlVerMin), cbSqlSrvr.Text);
					}
				}
				finally {
					img2.Visible = lblSqlConn.Visible = false;
					WizCtl.EnableNext(true);
				}
			}
			// Encrypt connection-string if it was encrypted originally.
			if (Program.bEncrypt)
				sConnStr = Crypto.Encrypt(sConnStr);
			// Write connection-string to the configuration.
			Program.SetConfigValue("sSqlConn", sConnStr, RegistryValueKind.String);
			return true;
		}
		#endregion UI handlers
		#region IWizPage implementation

		bool IWizPage.IsInPath {
			get { return bInPath; }
			set { bInPath = value; }
		}

		/// <summary>
		/// ModifierKeys is sampled only when the page is shown, so the account controls appear only
		/// if Ctrl+Shift is held at that moment.
		/// </summary>
		void IWizPage.WpShow() {
			// Sql accounts controls are shown only while Ctrl+Shift is held
			lblSqlAcct.Visible = btSqlAcct.Visible =
				(ModifierKeys == (Keys.Control | Keys.Shift));

			WizCtl.ShowPageName(Properties.Resources.wpSqlHost_Name, Properties.Resources.wpSqlHost_Desc);
			// Next is passed as the second argument.
			WizCtl.ShowButtons(Button.Back | Button.Next | Button.Quit, Button.Next);
			this.Visible = true;
			cbSqlSrvr.Focus();
		}

		void IWizPage.WpHide() {
			this.Visible = false;
		}

		/// <summary>
		/// An empty server name, or Standard mode with an empty login, adds one line per missing
		/// field. The method then returns LogMsg's result without touching Program.oConnStr.
		/// </summary>
		bool IWizPage.CanProceed() {
			// Sanity-check input
			StringBuilder oMsg = new StringBuilder();
			if (cbSqlSrvr.Text.Length <= 0)
				oMsg.AppendLine("  SQL Server name,");
			if (radAuthStd.Checked && txSqlUser.Text.Length <= 0)
				oMsg.AppendLine("  DB-owner SQL-login,");
			if (oMsg.Length > 0)
				// required field(s) not specified..
				return Program.LogMsg(Audit.EnLvl.Warning,
					Properties.Resources.ProgramErr_ReqFld, oMsg);

			Utils.TrimText(cbSqlSrvr);
			Utils.TrimText(txSqlUser);
			// The connection string is replaced before verification, so it keeps the entered
			// values even if VerifyItems fails.
			Program.oConnStr = new ConnStr(
				cbSqlSrvr.Text, radAuthWin.Checked,
				txSqlUser.Text, txSqlPass.Text,
				false, "master");

			return VerifyItems();
		}

		string IWizPage.Summary {
			get {
				// Returns null when the page is out of the path. Otherwise it returns, for
				// example, "\t'host\\inst' is <version text>\r\n\t\t\tin\t'<path>'\r\n".
				return bInPath ?
					string.Format(scFmtHost,
						cbSqlSrvr.Text, txSqlVers.Text, Program.sSqlFldPath)
					: null;
			}
		}
		#endregion IWizPage implementation
		#region designer

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TextBox txSqlVers;
		private System.Windows.Forms.Label lblSqlVers;
		private System.Windows.Forms.Label lblSqlName;
		private System.Windows.Forms.Label lblSqlAuth;
		private System.Windows.Forms.TextBox txWinUser;
		private System.Windows.Forms.TextBox txSqlPass;
		private System.Windows.Forms.TextBox txSqlUser;
		private System.Windows.Forms.RadioButton radAuthStd;
		private System.Windows.Forms.RadioButton radAuthWin;
		private System.Windows.Forms.Label lblSqlPath;
		private System.Windows.Forms.TextBox txSqlPath;
		private System.Windows.Forms.Label lblSqlConn;
		private System.Windows.Forms.PictureBox img2;
		private System.Windows.Forms.Label lblSqlNote;
		private System.Windows.Forms.PictureBox img1;
		private System.Windows.Forms.ComboBox cbSqlSrvr;
		private System.Windows.Forms.Button btSqlSrvr;
		private System.Windows.Forms.Button btSqlAcct;
		private System.Windows.Forms.Label lblSqlAcct;
		private System.Windows.Forms.Label lblSqlTzOff;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the controls and wires the Load, CheckedChanged, DropDown and Click handlers.
		/// Because cbSqlSrvr is Sorted, queried servers are listed alphabetically whatever order
		/// lsSqlSrv gives.
		/// </summary>
		private void InitializeComponent() {
			this.txSqlVers = new System.Windows.Forms.TextBox();
			this.lblSqlVers = new System.Windows.Forms.Label();
			this.lblSqlName = new System.Windows.Forms.Label();
			this.lblSqlAuth = new System.Windows.Forms.Label();
			this.txWinUser = new System.Windows.Forms.TextBox();
			this.txSqlPass = new System.Windows.Forms.TextBox();
			this.txSqlUser = new System.Windows.Forms.TextBox();
			this.radAuthStd = new System.Windows.Forms.RadioButton();
			this.radAuthWin = new System.Windows.Forms.RadioButton();
			this.lblSqlPath = new System.Windows.Forms.Label();
			this.txSqlPath = new System.Windows.Forms.TextBox();
			this.lblSqlConn = new System.Windows.Forms.Label();
			this.img2 = new System.Windows.Forms.PictureBox();
			this.lblSqlNote = new System.Windows.Forms.Label();
			this.img1 = new System.Windows.Forms.PictureBox();
			this.cbSqlSrvr = new System.Windows.Forms.ComboBox();
			this.btSqlSrvr = new System.Windows.Forms.Button();
			this.btSqlAcct = new System.Windows.Forms.Button();
			this.lblSqlAcct = new System.Windows.Forms.Label();
			this.lblSqlTzOff = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.img2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.img1)).BeginInit();
			this.SuspendLayout();
			//
			// txSqlVers
			//
			this.txSqlVers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txSqlVers.BackColor = System.Drawing.SystemColors.Info;
			this.txSqlVers.Location = new System.Drawing.Point(40, 152);
			this.txSqlVers.Name = "txSqlVers";
			this.txSqlVers.ReadOnly = true;
			this.txSqlVers.Size = new System.Drawing.Size(432, 21);
			this.txSqlVers.TabIndex = 12;
			this.txSqlVers.TabStop = false;
			//
			// lblSqlVers
			//
			this.lblSqlVers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblSqlVers.AutoSize = true;
			this.lblSqlVers.Location = new System.Drawing.Point(24, 136);
			this.lblSqlVers.Name = "lblSqlVers";
			this.lblSqlVers.Size = new System.Drawing.Size(93, 13);
			this.lblSqlVers.TabIndex = 11;
			this.lblSqlVers.Text = "Detected version:";
			//
			// lblSqlName
			//
			this.lblSqlName.AutoSize = true;
			this.lblSqlName.Location = new System.Drawing.Point(24, 4);
			this.lblSqlName.Name = "lblSqlName";
			this.lblSqlName.Size = new System.Drawing.Size(189, 13);
			this.lblSqlName.TabIndex = 0;
			this.lblSqlName.Text = "&SQL Server (including instance name):";
			//
			// lblSqlAuth
			//
			this.lblSqlAuth.AutoSize = true;
			this.lblSqlAuth.Location = new System.Drawing.Point(24, 48);
			this.lblSqlAuth.Name = "lblSqlAuth";
			this.lblSqlAuth.Size = new System.Drawing.Size(323, 13);
			this.lblSqlAuth.TabIndex = 4;
			this.lblSqlAuth.Text = "&DBO account (database owner;  use same account for upgrades):";
			//
			// txWinUser
			//
			this.txWinUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txWinUser.BackColor = System.Drawing.SystemColors.Info;
			this.txWinUser.Location = new System.Drawing.Point(272, 88);
			this.txWinUser.Name = "txWinUser";
			this.txWinUser.ReadOnly = true;
			this.txWinUser.Size = new System.Drawing.Size(200, 21);
			this.txWinUser.TabIndex = 9;
			this.txWinUser.TabStop = false;
			//
			// txSqlPass
			//
			this.txSqlPass.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txSqlPass.Location = new System.Drawing.Point(376, 64);
			this.txSqlPass.Name = "txSqlPass";
			this.txSqlPass.PasswordChar = '*';
			this.txSqlPass.Size = new System.Drawing.Size(96, 21);
			this.txSqlPass.TabIndex = 7;
			this.txSqlPass.UseSystemPasswordChar = true;
			//
			// txSqlUser
			//
			this.txSqlUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txSqlUser.Location = new System.Drawing.Point(272, 64);
			this.txSqlUser.Name = "txSqlUser";
			this.txSqlUser.Size = new System.Drawing.Size(96, 21);
			this.txSqlUser.TabIndex = 6;
			//
			// radAuthStd
			//
			this.radAuthStd.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.radAuthStd.Location = new System.Drawing.Point(40, 66);
			this.radAuthStd.Name = "radAuthStd";
			this.radAuthStd.Size = new System.Drawing.Size(224, 17);
			this.radAuthStd.TabIndex = 5;
			this.radAuthStd.Text = "Standard (mixed mode;  recommended):";
			this.radAuthStd.UseVisualStyleBackColor = true;
			this.radAuthStd.CheckedChanged += new System.EventHandler(this.radAuthStd_CheckedChanged);
			//
			// radAuthWin
			//
			this.radAuthWin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.radAuthWin.Location = new System.Drawing.Point(40, 90);
			this.radAuthWin.Name = "radAuthWin";
			this.radAuthWin.Size = new System.Drawing.Size(224, 17);
			this.radAuthWin.TabIndex = 8;
			this.radAuthWin.Text = "Windows (integrated authentication):";
			this.radAuthWin.UseVisualStyleBackColor = true;
			this.radAuthWin.CheckedChanged += new System.EventHandler(this.radAuthWin_CheckedChanged);
			//
			// lblSqlPath
			//
			this.lblSqlPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblSqlPath.AutoSize = true;
			this.lblSqlPath.Location = new System.Drawing.Point(24, 176);
			this.lblSqlPath.Name = "lblSqlPath";
			this.lblSqlPath.Size = new System.Drawing.Size(89, 13);
			this.lblSqlPath.TabIndex = 13;
			this.lblSqlPath.Text = "Installation path:";
			//
			// txSqlPath
			//
			this.txSqlPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txSqlPath.BackColor = System.Drawing.SystemColors.Info;
			this.txSqlPath.Location = new System.Drawing.Point(40, 192);
			this.txSqlPath.Name = "txSqlPath";
			this.txSqlPath.ReadOnly = true;
			this.txSqlPath.Size = new System.Drawing.Size(432, 21);
			this.txSqlPath.TabIndex = 14;
			this.txSqlPath.TabStop = false;
			//
			// lblSqlConn
			//
			this.lblSqlConn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblSqlConn.AutoSize = true;
			this.lblSqlConn.ForeColor = System.Drawing.Color.Blue;
			this.lblSqlConn.Location = new System.Drawing.Point(176, 136);
			this.lblSqlConn.Name = "lblSqlConn";
			this.lblSqlConn.Size = new System.Drawing.Size(112, 13);
			this.lblSqlConn.TabIndex = 10;
			this.lblSqlConn.Text = "verifying connection..";
			this.lblSqlConn.Visible = false;
			//
			// img2
			//
			this.img2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.img2.Location = new System.Drawing.Point(160, 134);
			this.img2.Name = "img2";
			this.img2.Size = new System.Drawing.Size(16, 16);
			this.img2.TabIndex = 13;
			this.img2.TabStop = false;
			this.img2.Visible = false;
			//
			// lblSqlNote
			//
			this.lblSqlNote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblSqlNote.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.lblSqlNote.Location = new System.Drawing.Point(48, 220);
			this.lblSqlNote.Name = "lblSqlNote";
			this.lblSqlNote.Size = new System.Drawing.Size(424, 28);
			this.lblSqlNote.TabIndex = 15;
			this.lblSqlNote.Text = "sql auth note";
			//
			// img1
			//
			this.img1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.img1.Location = new System.Drawing.Point(28, 220);
			this.img1.Name = "img1";
			this.img1.Size = new System.Drawing.Size(16, 16);
			this.img1.TabIndex = 16;
			this.img1.TabStop = false;
			//
			// cbSqlSrvr
			//
			this.cbSqlSrvr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cbSqlSrvr.FormattingEnabled = true;
			this.cbSqlSrvr.Location = new System.Drawing.Point(40, 20);
			this.cbSqlSrvr.Name = "cbSqlSrvr";
			this.cbSqlSrvr.Size = new System.Drawing.Size(328, 21);
			this.cbSqlSrvr.Sorted = true;
			this.cbSqlSrvr.TabIndex = 2;
			this.cbSqlSrvr.DropDown += new System.EventHandler(this.cbSqlSrvr_DropDown);
			//
			// btSqlSrvr
			//
			this.btSqlSrvr.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btSqlSrvr.Location = new System.Drawing.Point(376, 20);
			this.btSqlSrvr.Name = "btSqlSrvr";
			this.btSqlSrvr.Size = new System.Drawing.Size(96, 21);
			this.btSqlSrvr.TabIndex = 3;
			this.btSqlSrvr.Text = "&Refresh";
			this.btSqlSrvr.UseVisualStyleBackColor = true;
			this.btSqlSrvr.Click += new System.EventHandler(this.btSqlSrvr_Click);
			//
			// btSqlAcct
			//
			this.btSqlAcct.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btSqlAcct.Location = new System.Drawing.Point(376, 112);
			this.btSqlAcct.Name = "btSqlAcct";
			this.btSqlAcct.Size = new System.Drawing.Size(96, 21);
			this.btSqlAcct.TabIndex = 3;
			this.btSqlAcct.Text = "Edit..";
			this.btSqlAcct.UseVisualStyleBackColor = true;
			this.btSqlAcct.Click += new System.EventHandler(this.btSqlAcct_Click);
			//
			// lblSqlAcct
			//
			this.lblSqlAcct.AutoSize = true;
			this.lblSqlAcct.Location = new System.Drawing.Point(24, 116);
			this.lblSqlAcct.Name = "lblSqlAcct";
			this.lblSqlAcct.Size = new System.Drawing.Size(285, 13);
			this.lblSqlAcct.TabIndex = 4;
			this.lblSqlAcct.Text = "App accounts (mixed mode;  for components at run-time):";
			//
			// lblSqlTzOff
			//
			this.lblSqlTzOff.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.lblSqlTzOff.Location = new System.Drawing.Point(312, 136);
			this.lblSqlTzOff.Name = "lblSqlTzOff";
			this.lblSqlTzOff.Size = new System.Drawing.Size(160, 13);
			this.lblSqlTzOff.TabIndex = 17;
			//
			// wpSqlHost
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.lblSqlTzOff);
			this.Controls.Add(this.img1);
			this.Controls.Add(this.lblSqlNote);
			this.Controls.Add(this.img2);
			this.Controls.Add(this.lblSqlConn);
			this.Controls.Add(this.txSqlPath);
			this.Controls.Add(this.lblSqlPath);
			this.Controls.Add(this.txSqlVers);
			this.Controls.Add(this.lblSqlVers);
			this.Controls.Add(this.btSqlAcct);
			this.Controls.Add(this.lblSqlAcct);
			this.Controls.Add(this.txWinUser);
			this.Controls.Add(this.radAuthWin);
			this.Controls.Add(this.txSqlPass);
			this.Controls.Add(this.txSqlUser);
			this.Controls.Add(this.radAuthStd);
			this.Controls.Add(this.lblSqlAuth);
			this.Controls.Add(this.btSqlSrvr);
			this.Controls.Add(this.cbSqlSrvr);
			this.Controls.Add(this.lblSqlName);
			this.Name = "wpSqlHost";
			this.Size = new System.Drawing.Size(496, 250);
			this.Load += new System.EventHandler(this.wpSqlHost_Load);
			((System.ComponentModel.ISupportInitialize)(this.img2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.img1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion designer
	}	// end of class wpSqlHost
}
