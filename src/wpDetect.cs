/*
 * Reads the Windows Uninstall registry entries, in the 32-bit view and, in a 64-bit process, also
 * the 64-bit view, to fill in each module's detected version and install date. It then lists the
 * modules with a status icon and colour, and writes a tab-aligned detection table to the audit
 * log. The constructor sets up the legend icons and labels, Load runs the detection and fills the
 * list, and Resize shares out the column widths. The wizard drives the page through IWizPage, and
 * the page never blocks moving on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;


using System.Globalization;
using WELLERIX.Main;
using WELLERIX.AppSuite.Properties;

namespace WELLERIX.AppSuite
{
    public class wpDetect : UserControl, IWizPage
    {
        private IContainer components;

        System.Windows.Forms.ListView lvwItem;
        System.Windows.Forms.ColumnHeader colComp;
        System.Windows.Forms.ColumnHeader colVers;
        private ColumnHeader colInst;
        private ColumnHeader colMsi;
        private Label lbl1;
        private PictureBox img1;
        private Label lbl2;
        private PictureBox img2;
        private Label lbl4;
        private PictureBox img4;
        private Label lbl3;
        private PictureBox img3;
        private Label lbl5;
        private PictureBox img5;
        private Label lbl6;
        private PictureBox img6;


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.lvwItem = new System.Windows.Forms.ListView();
            this.colComp = new System.Windows.Forms.ColumnHeader();
            this.colMsi = new System.Windows.Forms.ColumnHeader();
            this.colVers = new System.Windows.Forms.ColumnHeader();
            this.colInst = new System.Windows.Forms.ColumnHeader();
            this.lbl1 = new System.Windows.Forms.Label();
            this.img1 = new System.Windows.Forms.PictureBox();
            this.lbl2 = new System.Windows.Forms.Label();
            this.img2 = new System.Windows.Forms.PictureBox();
            this.lbl4 = new System.Windows.Forms.Label();
            this.img4 = new System.Windows.Forms.PictureBox();
            this.lbl3 = new System.Windows.Forms.Label();
            this.img3 = new System.Windows.Forms.PictureBox();
            this.lbl5 = new System.Windows.Forms.Label();
            this.img5 = new System.Windows.Forms.PictureBox();
            this.lbl6 = new System.Windows.Forms.Label();
            this.img6 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.img1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.img2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.img4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.img3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.img5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.img6)).BeginInit();
            this.SuspendLayout();
            // 
            // lvwItem
            // 
            this.lvwItem.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvwItem.BackColor = System.Drawing.SystemColors.Info;
            this.lvwItem.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colComp,
            this.colMsi,
            this.colVers,
            this.colInst});
            this.lvwItem.FullRowSelect = true;
            this.lvwItem.Location = new System.Drawing.Point(8, 4);
            this.lvwItem.Name = "lvwItem";
            this.lvwItem.ShowItemToolTips = true;
            this.lvwItem.Size = new System.Drawing.Size(480, 225);
            this.lvwItem.TabIndex = 0;
            this.lvwItem.UseCompatibleStateImageBehavior = false;
            this.lvwItem.View = System.Windows.Forms.View.Details;
            // 
            // colComp
            // 
            this.colComp.Text = "Component";
            this.colComp.Width = 256;
            // 
            // colMsi
            // 
            this.colMsi.Text = "Included";
            this.colMsi.Width = 62;
            // 
            // colVers
            // 
            this.colVers.Text = "Detected";
            this.colVers.Width = 62;
            // 
            // colInst
            // 
            this.colInst.Text = "Installed On";
            this.colInst.Width = 78;
            // 
            // lbl1
            // 
            this.lbl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbl1.Location = new System.Drawing.Point(32, 232);
            this.lbl1.Name = "lbl1";
            this.lbl1.Size = new System.Drawing.Size(96, 16);
            this.lbl1.TabIndex = 10;
            // 
            // img1
            // 
            this.img1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.img1.Location = new System.Drawing.Point(12, 231);
            this.img1.Name = "img1";
            this.img1.Size = new System.Drawing.Size(16, 16);
            this.img1.TabIndex = 13;
            this.img1.TabStop = false;
            // 
            // lbl2
            // 
            this.lbl2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbl2.Location = new System.Drawing.Point(152, 232);
            this.lbl2.Name = "lbl2";
            this.lbl2.Size = new System.Drawing.Size(96, 16);
            this.lbl2.TabIndex = 9;
            // 
            // img2
            // 
            this.img2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.img2.Location = new System.Drawing.Point(132, 231);
            this.img2.Name = "img2";
            this.img2.Size = new System.Drawing.Size(16, 16);
            this.img2.TabIndex = 14;
            this.img2.TabStop = false;
            // 
            // lbl4
            // 
            this.lbl4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbl4.Location = new System.Drawing.Point(392, 232);
            this.lbl4.Name = "lbl4";
            this.lbl4.Size = new System.Drawing.Size(96, 16);
            this.lbl4.TabIndex = 8;
            // 
            // img4
            // 
            this.img4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.img4.Location = new System.Drawing.Point(372, 231);
            this.img4.Name = "img4";
            this.img4.Size = new System.Drawing.Size(16, 16);
            this.img4.TabIndex = 12;
            this.img4.TabStop = false;
            // 
            // lbl3
            // 
            this.lbl3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbl3.Location = new System.Drawing.Point(272, 232);
            this.lbl3.Name = "lbl3";
            this.lbl3.Size = new System.Drawing.Size(96, 16);
            this.lbl3.TabIndex = 7;
            // 
            // img3
            // 
            this.img3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.img3.Location = new System.Drawing.Point(252, 231);
            this.img3.Name = "img3";
            this.img3.Size = new System.Drawing.Size(16, 16);
            this.img3.TabIndex = 11;
            this.img3.TabStop = false;
            // 
            // lbl5
            // 
            this.lbl5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbl5.Location = new System.Drawing.Point(512, 232);
            this.lbl5.Name = "lbl5";
            this.lbl5.Size = new System.Drawing.Size(96, 16);
            this.lbl5.TabIndex = 16;
            // 
            // img5
            // 
            this.img5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.img5.Location = new System.Drawing.Point(492, 231);
            this.img5.Name = "img5";
            this.img5.Size = new System.Drawing.Size(16, 16);
            this.img5.TabIndex = 18;
            this.img5.TabStop = false;
            // 
            // lbl6
            // 
            this.lbl6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbl6.Location = new System.Drawing.Point(632, 232);
            this.lbl6.Name = "lbl6";
            this.lbl6.Size = new System.Drawing.Size(96, 16);
            this.lbl6.TabIndex = 15;
            // 
            // img6
            // 
            this.img6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.img6.Location = new System.Drawing.Point(612, 231);
            this.img6.Name = "img6";
            this.img6.Size = new System.Drawing.Size(16, 16);
            this.img6.TabIndex = 17;
            this.img6.TabStop = false;
            // 
            // wpDetect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbl5);
            this.Controls.Add(this.img5);
            this.Controls.Add(this.lbl6);
            this.Controls.Add(this.img6);
            this.Controls.Add(this.lbl1);
            this.Controls.Add(this.img1);
            this.Controls.Add(this.lbl2);
            this.Controls.Add(this.img2);
            this.Controls.Add(this.lbl4);
            this.Controls.Add(this.img4);
            this.Controls.Add(this.lbl3);
            this.Controls.Add(this.img3);
            this.Controls.Add(this.lvwItem);
            this.Name = "wpDetect";
            this.Size = new System.Drawing.Size(496, 250);
            this.Load += new System.EventHandler(this.wpDetect_Load);
            this.Resize += new System.EventHandler(this.wpDetect_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.img1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.img2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.img4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.img3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.img5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.img6)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion



		#region	IWizPage CLASS IMPLEMENTATION


		/// <summary>
		/// Backs IWizPage.IsInPath and starts true, so the page is in the wizard path unless the
		/// controller clears it.
		/// </summary>
		bool bInPath = true;
		IWizController WizCtl;

		public wpDetect(Control parent)
		{
			Visible = false;
			Parent = parent;
            // The page's grandparent must implement IWizController, or this cast throws
            // InvalidCastException.
            WizCtl = (IWizController)parent.Parent;
			Dock = DockStyle.Fill;

			InitializeComponent();

			// Item ImageIndex values set in Load are EnIcon indices into this shared list.
			lvwItem.SmallImageList = Program.oImgList;
			img1.Image = Program.oImgList.Images[EnIcon.icoSttMiss];
			img2.Image = Program.oImgList.Images[EnIcon.icoSttWrn];
			img3.Image = Program.oImgList.Images[EnIcon.icoSttSucc];
			img4.Image = Program.oImgList.Images[EnIcon.icoSttErr];

			lbl1.Text = Resources.wpDetect_NotDetected;
			lbl2.Text = Resources.wpDetect_Upgradeable;
			lbl3.Text = Resources.wpDetect_AlreadyLast;
			lbl4.Text = Resources.wpDetect_PackageError;
			lbl2.ForeColor = Program.kfHiLight;
			lbl3.ForeColor = Program.kfItemAye;
			lbl4.ForeColor = Program.kfItemNay;
            // The error legend stays hidden until Load finds a module with an empty product name.
            img4.Visible = lbl4.Visible = false;
		}


		void wpDetect_Load(object sender, EventArgs e)
		{
            // Header of the audit table; Load appends one row for each installed module.
            StringBuilder oSttInst = new StringBuilder("DETECTION\t(* upgradeable)\r\n\r\n\tSource_______\tPresent____ \tInstalled__ \tIncluded___ \tComponent_______________________");

            // If the registry read fails, the list stays empty and nothing is logged.
            if (GetInstalled()) {
                foreach (CompMsi oCom in Program.lsModule) {
                    // The icon depends on whether the module is an MSI package; within each set,
                    // upgradeable wins over installed, which wins over missing. For example, an
                    // installed non-MSI module that cannot be upgraded gets icoSqlChk.
                    ListViewItem oItem = new ListViewItem( new[] {
                            oCom.ProdName, oCom.sVerMsi, oCom.sVerDet, oCom.Installed},
                            oCom.IsMsiPak
                                ? (oCom.CanUpgrade
                                    ? EnIcon.icoSttWrn
                                    : oCom.IsInstalled ? EnIcon.icoSttSucc : EnIcon.icoSttMiss)
                                : (oCom.CanUpgrade
                                    ? EnIcon.icoSqlWrn
                                    : oCom.IsInstalled ? EnIcon.icoSqlChk : EnIcon.icoSql_NA));

                    // An empty product name marks a source that failed to load. A remove-only
                    // module in that state is dropped silently; any other is shown with its source
                    // in the error colour.
                    if (String.IsNullOrEmpty(oCom.ProdName)) {
                        if (oCom.RemoveOnly)
                            continue;

                        oItem.Text = String.Format(Resources.wpDetect_SrcFailure, oCom.sSource);
                        oItem.ImageIndex = EnIcon.icoSttErr;
                        oItem.ForeColor = lbl4.ForeColor;
                        img4.Visible = lbl4.Visible = true;
                    }
                    else {
                        if (oCom.IsInstalled) {
                            // Negative widths left-align the values into padded columns, and a
                            // null in slot 4 prints nothing, so only upgradeable rows get the "*".
                            oSttInst.AppendFormat("\r\n\t[{0}]\tv.{1,-10}\t{2,-12}\tv.{3,-10}{4}\t'{5}'",
                                oCom.sSource,
                                oCom.sVerDet,
                                oCom.Installed,
                                oCom.sVerMsi,
                                oCom.CanUpgrade ? "*" : null,
                                oCom.ProdName);

                            // A SQL database row has its NameSize text appended to both outputs:
                            // with the connection host for the list item, and without an argument
                            // for the log.
                            if (oCom.IsSqlDb) {
                                CompSql oSql = (CompSql)oCom;
                                oItem.Text += oSql.NameSize(Program.oConnStr.sHost);
                                oSttInst.Append(oSql.NameSize());
                            }
                            // Row colours reuse the legend label colours, so each row matches its
                            // legend entry.
                            oItem.ForeColor = oCom.CanUpgrade
                                ? lbl2.ForeColor
                                : lbl3.ForeColor;
                        }
                        else {
                            oItem.ForeColor = lbl1.ForeColor;
                        }

                        // This check runs after the audit row is added, so an installed
                        // remove-only module is still logged. It is listed only if installed, with
                        // the Included column replaced by the remove-only text.
                        if (oCom.RemoveOnly) {
                            if (!oCom.IsInstalled)
                                continue;

                            oItem.ForeColor = Program.kfItemAux;
                            oItem.SubItems[1].Text = Resources.wpDetect_RemoveOnly;
                        }
                    }
                    lvwItem.Items.Add( oItem );
                }
                Audit.WriteLine( Audit.EnPfx.Info, oSttInst.ToString() );
            }
		}


		void wpDetect_Resize(object sender, EventArgs e)
		{
			// The extra width beyond icWpWidth is split in proportion: each icWpScale pixels add
			// 140 to the Component column and 16 to Installed On, with integer division
			// truncating. Whatever is left after the scrollbar allowance is shared equally by the
			// other two columns.
			int iDelta = Width - Program.icWpWidth;
			colComp.Width = 256 + 140 * iDelta / Program.icWpScale;
			colInst.Width = 78 + 16 * iDelta / Program.icWpScale;
			colMsi.Width = colVers.Width = (lvwItem.Width - Program.icWpScrll - colComp.Width - colInst.Width) / 2;
		}


        /// <summary>
        /// Each subkey of the Uninstall key is compared with every module's ProdCode, and a match
        /// copies DisplayVersion and InstallDate onto that module.
        /// </summary>
        static bool LoopInstalled(RegistryKey rkHKLM) {
            RegistryKey rkUn = null;
            RegistryKey rkUnk = null;
            bool bSucc = false;
            try {
                rkUn = rkHKLM.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
                if( rkUn != null ) {
                    foreach( string sKey in rkUn.GetSubKeyNames() ) {
                        // The previous subkey is closed before the next one opens, so only one
                        // subkey handle is open at a time; the finally block closes the last one.
                        Utils.RegKeyClose( rkUnk );
                        rkUnk = rkUn.OpenSubKey(sKey);
                        foreach ( CompMsi oMsi in Program.lsModule ) {
                            // Uninstall subkeys are matched to components by product code, ignoring
                            // case as registry key names do. The first match wins for each key.
                            if( string.Compare( oMsi.ProdCode, sKey, true ) == 0 ) {
                                Object oObj = rkUnk.GetValue( "DisplayVersion" );
                                oMsi.sVerDet = oObj != null ? oObj.ToString() : null;
                                // InstallDate must parse as yyyyMMdd, and a missing value becomes
                                // Utils.dcSqlZero. A malformed value throws FormatException, which
                                // ends the scan of this view at the catch below.
                                oObj = rkUnk.GetValue( "InstallDate" );
                                oMsi.InstalOn = oObj == null ? Utils.dcSqlZero
                                    : DateTime.ParseExact( oObj.ToString(), "yyyyMMdd",  CultureInfo.InvariantCulture );
                                break;
                            }
                        }
                    }
                }
            }
            catch( Exception e ) {
                Program.LogEx( e, Audit.EnLvl.Error );
            }
            finally {
                Utils.RegKeyClose( rkUnk );
                Utils.RegKeyClose( rkUn );
            }
            return bSucc;
        }


        /// <summary>
        /// Reads the 32-bit view first and then the 64-bit view, so a product code found in both
        /// keeps the 64-bit values. LoopInstalled logs its own failures, so these do not make this
        /// method return false.
        /// </summary>
        static bool GetInstalled()
        {
            RegistryKey rkHKLM = null;
            bool bSucc = false;
            try {
                rkHKLM = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry32 );
                if( rkHKLM == null )
                    return bSucc;

                LoopInstalled(rkHKLM);

                // The 32-bit key is closed before the variable is reused, so the finally block
                // only has to release the 64-bit key.
                if (rkHKLM != null)
                    rkHKLM.Close();

                // A 32-bit process reads only the 32-bit view.
                if (Environment.Is64BitProcess) {
                    rkHKLM = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry64 );
                    if( rkHKLM == null )
                        return bSucc;

                    LoopInstalled(rkHKLM);
                }

                bSucc = true;
            }
            catch( Exception e ) {
                Program.LogEx( e, Audit.EnLvl.Error );
            }
            finally {
                Utils.RegKeyClose( rkHKLM );
            }
            return bSucc;
        }


		#region	IWizPage IMPLEMENTATION


		bool IWizPage.IsInPath { get { return bInPath; } set { bInPath = value; } }


		void IWizPage.WpShow()
		{
			WizCtl.ShowPageName(Resources.wpDetect_Name, Resources.wpDetect_Desc);
			// Enables Back, Next and Quit, passing Next as the second argument.
			WizCtl.ShowButtons(Button.Back | Button.Next | Button.Quit, Button.Next);
			this.Visible = true;
		}


		void IWizPage.WpHide()
		{
			this.Visible = false;
		}


		/// <summary>
		/// Detection never blocks the Next button.
		/// </summary>
		bool IWizPage.CanProceed()
		{
			return true;
		}

        /// <summary>
        /// This page adds nothing to the wizard summary.
        /// </summary>
        string IWizPage.Summary { get { return null; } }

		#endregion	IWizPage IMPLEMENTATION

		#endregion	IWizPage CLASS IMPLEMENTATION
	}
}
