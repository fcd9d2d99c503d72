/*
 * Builds the wizard's final summary: optional SQL Server rows, then each chosen module with its
 * version and action. Database modules get extra rows for their data and log files. Under the
 * list, six fixed icon and label pairs serve as a legend. WpShow rebuilds the list on every show
 * through ShowItems. ShowItems also turns the main form's verbose display on when any chosen
 * module is not a database, and WpHide turns it back off. Resize keeps the action and component
 * columns sized to the page width.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace WELLERIX.AppSuite {
   public class wpSummary : UserControl, IWizPage {

      private IContainer components;
      private ListView lvwItem;

      private IWizController WizCtl;
      private ColumnHeader colComp;
      private ColumnHeader colVers;
      private ColumnHeader colActn;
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


      protected override void Dispose(bool disposing) {
         if (disposing && components != null) { components.Dispose(); }
         base.Dispose(disposing);
      }

      private void InitializeComponent() {
         lvwItem = new ListView();
         colComp = new ColumnHeader();
         colVers = new ColumnHeader();
         colActn = new ColumnHeader();
         lbl1 = new Label();
         img1 = new PictureBox();
         lbl2 = new Label();
         img2 = new PictureBox();
         lbl4 = new Label();
         img4 = new PictureBox();
         lbl3 = new Label();
         img3 = new PictureBox();
         lbl5 = new Label();
         img5 = new PictureBox();
         lbl6 = new Label();
         img6 = new PictureBox();
         ((System.ComponentModel.ISupportInitialize)(img1)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(img2)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(img4)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(img3)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(img5)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(img6)).BeginInit();
         SuspendLayout();
         // 
         // lvwItem
         // 
         lvwItem.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
         lvwItem.BackColor = System.Drawing.SystemColors.Info;
         lvwItem.Columns.AddRange(new ColumnHeader[] { colComp, colVers, colActn });
         lvwItem.Location = new System.Drawing.Point(8, 4);
         lvwItem.Name = "lvwItem";
         lvwItem.ShowItemToolTips = true;
         lvwItem.Size = new System.Drawing.Size(480, 225);
         lvwItem.TabIndex = 0;
         lvwItem.UseCompatibleStateImageBehavior = false;
         lvwItem.View = View.Details;
         // 
         // colComp
         // 
         colComp.DisplayIndex = 1;
         colComp.Text = "Component";
         colComp.Width = 308;
         // 
         // colVers
         // 
         colVers.DisplayIndex = 2;
         colVers.Text = "Version";
         colVers.Width = 86;
         // 
         // colActn
         // 
         colActn.DisplayIndex = 0;
         colActn.Text = "Action";
         colActn.Width = 64;
         // 
         // lbl1
         // 
         lbl1.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
         lbl1.Location = new System.Drawing.Point(32, 232);
         lbl1.Name = "lbl1";
         lbl1.Size = new System.Drawing.Size(96, 16);
         lbl1.TabIndex = 33;
         // 
         // img1
         // 
         img1.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
         img1.Location = new System.Drawing.Point(12, 231);
         img1.Name = "img1";
         img1.Size = new System.Drawing.Size(16, 16);
         img1.TabIndex = 36;
         img1.TabStop = false;
         // 
         // lbl2
         // 
         lbl2.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
         lbl2.Location = new System.Drawing.Point(152, 232);
         lbl2.Name = "lbl2";
         lbl2.Size = new System.Drawing.Size(96, 16);
         lbl2.TabIndex = 32;
         // 
         // img2
         // 
         img2.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
         img2.Location = new System.Drawing.Point(132, 231);
         img2.Name = "img2";
         img2.Size = new System.Drawing.Size(16, 16);
         img2.TabIndex = 37;
         img2.TabStop = false;
         // 
         // lbl4
         // 
         lbl4.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
         lbl4.Location = new System.Drawing.Point(392, 232);
         lbl4.Name = "lbl4";
         lbl4.Size = new System.Drawing.Size(96, 16);
         lbl4.TabIndex = 31;
         // 
         // img4
         // 
         img4.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
         img4.Location = new System.Drawing.Point(372, 231);
         img4.Name = "img4";
         img4.Size = new System.Drawing.Size(16, 16);
         img4.TabIndex = 35;
         img4.TabStop = false;
         // 
         // lbl3
         // 
         lbl3.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
         lbl3.Location = new System.Drawing.Point(272, 232);
         lbl3.Name = "lbl3";
         lbl3.Size = new System.Drawing.Size(96, 16);
         lbl3.TabIndex = 30;
         // 
         // img3
         // 
         img3.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
         img3.Location = new System.Drawing.Point(252, 231);
         img3.Name = "img3";
         img3.Size = new System.Drawing.Size(16, 16);
         img3.TabIndex = 34;
         img3.TabStop = false;
         // 
         // lbl5
         // 
         lbl5.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
         lbl5.Location = new System.Drawing.Point(512, 232);
         lbl5.Name = "lbl5";
         lbl5.Size = new System.Drawing.Size(96, 16);
         lbl5.TabIndex = 39;
         // 
         // img5
         // 
         img5.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
         img5.Location = new System.Drawing.Point(492, 231);
         img5.Name = "img5";
         img5.Size = new System.Drawing.Size(16, 16);
         img5.TabIndex = 41;
         img5.TabStop = false;
         // 
         // lbl6
         // 
         lbl6.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
         lbl6.Location = new System.Drawing.Point(632, 232);
         lbl6.Name = "lbl6";
         lbl6.Size = new System.Drawing.Size(96, 16);
         lbl6.TabIndex = 38;
         // 
         // img6
         // 
         img6.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
         img6.Location = new System.Drawing.Point(612, 231);
         img6.Name = "img6";
         img6.Size = new System.Drawing.Size(16, 16);
         img6.TabIndex = 40;
         img6.TabStop = false;
         // 
         // wpSummary
         // 
         AutoScaleDimensions = new SizeF(6F, 13F);
         AutoScaleMode = AutoScaleMode.Font;
         Controls.Add(lbl5);
         Controls.Add(img5);
         Controls.Add(lbl6);
         Controls.Add(img6);
         Controls.Add(lbl1);
         Controls.Add(img1);
         Controls.Add(lbl2);
         Controls.Add(img2);
         Controls.Add(lbl4);
         Controls.Add(img4);
         Controls.Add(lbl3);
         Controls.Add(img3);
         Controls.Add(lvwItem);
         Name = "wpSummary";
         Size = new System.Drawing.Size(496, 250);
         Resize += new EventHandler(wpSummary_Resize);
         ((System.ComponentModel.ISupportInitialize)(img1)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(img2)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(img4)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(img3)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(img5)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(img6)).EndInit();
         ResumeLayout(false);
      }

      bool bInPath= true;

      /// <summary>
      /// As with the other pages, the host panel's parent must be the wizard controller. Each
      /// legend image is taken by EnIcon index from the shared image list, and pair n (img n, lbl
      /// n) shows one component kind. The pairs sit left to right in order 1 to 6, and the last two
      /// start beyond the initial 496-pixel width.
      /// </summary>
      public wpSummary(Control parent) {
         Visible= false;
         Parent=  parent;
         WizCtl=  (IWizController) parent.Parent;
         Dock= DockStyle.Fill;
         InitializeComponent();

         lvwItem.SmallImageList= Program.oImgList;
         img1.Image= Program.oImgList.Images[EnIcon.icoSql_DB];
         img2.Image= Program.oImgList.Images[EnIcon.icoWinSvc];
         img3.Image= Program.oImgList.Images[EnIcon.icoAppWpf];
         img4.Image= Program.oImgList.Images[EnIcon.icoAppWeb];
         img5.Image= Program.oImgList.Images[EnIcon.icoApp_CO];
         img6.Image= Program.oImgList.Images[EnIcon.icoAppDrd];
         lbl1.Text= Properties.Resources.wpComponent_SqlDB;
         lbl2.Text= Properties.Resources.wpComponent_WinSvc;
         lbl3.Text= Properties.Resources.wpComponent_WinApp;
         lbl4.Text= Properties.Resources.wpComponent_WebApp;
         lbl5.Text= Properties.Resources.wpComponent_App_CO;
         lbl6.Text= Properties.Resources.wpComponent_AppDrd;
      }

      /// <summary>
      /// The action column grows 16 pixels per icWpScale pixels beyond icWpWidth. The component
      /// column takes the rest after the scroll bar allowance and the fixed version width. Example:
      /// at exactly icWpWidth, action is 62 and component is the list width minus icWpScrll minus
      /// 148.
      /// </summary>
      private void wpSummary_Resize(object sender, EventArgs e) {
         int iDelta= Width - Program.icWpWidth;
         colActn.Width= 62 + 16 * iDelta / Program.icWpScale;
         colComp.Width= lvwItem.Width - Program.icWpScrll - colVers.Width - colActn.Width;
      }

      /// <summary>Show component descriptioans</summary>
      public void ShowItems() {

         ListViewItem         lvi;
         CompMsi              oMsi;
         CompSql              oDB= null;
         bool                 bDtl= false;
         // Clearing first keeps a repeated WpShow from duplicating rows.
         lvwItem.Items.Clear();

         if (Program.bUseSql) {
            // Array slots fill the columns in creation order: component, version, action. Because
            // the action column has DisplayIndex 0, the third slot appears leftmost on screen.
            string[] s= new string[3] { Program.GetSqlFull(), Program.sSqlVer, CompSql.scOn };
            lvi= new ListViewItem(s, EnIcon.icoSqlRun);
            lvi.Font= Main.Utils.fntTahBld;
            lvwItem.Items.Add(lvi);

            string txt= Program.sSqlEdt;
            bool isExpr= Main.ConnStr.IsExpress(txt);
            // An Express edition is marked in the text and coloured with kfItemNay; any other
            // edition uses kfItemAye.
            if (isExpr) { txt+= "  NO SCHEDULED BACKUPS"; }

            s= new string[3] { txt, null,  CompSql.scEdition };
            lvi= new ListViewItem(s);
            lvi.ForeColor= isExpr ? Program.kfItemNay : Program.kfItemAye;
            lvwItem.Items.Add(lvi);

            s= new string[3] { Program.sSqlFldPath, null, CompSql.scInPath };
            lvi= new ListViewItem(s);
            lvi.ForeColor= Program.kfItemAux;
            lvwItem.Items.Add(lvi);
         }

         for (int i= 0; i < Program.lsModule.Count; i++) {
            oMsi= Program.lsModule[i];
            if (oMsi.IsChosen) {
               string[] s= new string[3] { oMsi.ProdName,
                             (Program.iAction == Action.Remv ? oMsi.sVerDet : oMsi.sVerMsi),
                             Program.sAction };
               lvi= new ListViewItem(s, Program.GetIconIdx(oMsi.ModType));
               if (oMsi.IsSqlDb) {
                  oDB= (CompSql) oMsi;
                  // Text is the first cell, so the database's description is appended to the
                  // product name.
                  lvi.Text+= oDB.NameDesc();
               } else {
                  bDtl= true;
                  oDB= null;
               }
               // The row's Tag holds the module's index in Program.lsModule. Only head rows get
               // one; the data and log rows have none.
               lvi.Tag= i;
               lvi.Font= Main.Utils.fntTahBld;
               lvi.ForeColor= Program.kfHiLight;
               lvwItem.Items.Add(lvi);

               if (oMsi.IsSqlDb) {
                  s= new string[3] { oDB.sPathDat, oDB.SizeDat(), CompSql.scData };
                  lvi= new ListViewItem(s);
                  lvi.ForeColor= Program.kfItemAux;
                  lvwItem.Items.Add(lvi);
                  s= new string[3] { oDB.sPathLog, oDB.SizeLog(), CompSql.scTlog };
                  lvi= new ListViewItem(s);
                  lvi.ForeColor= Program.kfItemAux;
                  lvwItem.Items.Add(lvi);
               }
            }
         }
         // bDtl is true if at least one chosen module is not a database, so database-only or empty
         // selections hide the verbose display.
         Program.oFrmMain.ShowVerbose(bDtl);
         lvwItem.Focus();
      }

      #region IWizPage

      //    ... Implementation of IWizPage interface

      bool IWizPage.IsInPath { get { return bInPath; } set { bInPath= value; } }

      void   IWizPage.WpShow() {
         WizCtl.ShowPageName(Properties.Resources.wpSummary_Name, Properties.Resources.wpSummary_Desc);
         WizCtl.ShowButtons(Button.Back | Button.Perf | Button.Quit, Button.Perf);
         Visible= true;
         ShowItems();
      }
      /// <summary>
      /// Verbose is switched off before hiding so it does not carry over to other pages.
      /// </summary>
      void   IWizPage.WpHide()     { Program.oFrmMain.ShowVerbose(false); Visible= false; }
      bool   IWizPage.CanProceed() { return true;                   }
      string IWizPage.Summary      { get { return null;           } }

      #endregion
   }
}
