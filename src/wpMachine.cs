/*
 * Shows a wizard page listing machine details in a read-only, icon-capable list whose rows come
 * from the shared Program.lsLvi collection. The constructor attaches the page to its host panel,
 * takes the host's parent as the wizard controller and builds the controls. Load copies the shared
 * rows into the list, and Resize keeps the three columns filling the list width. Each WpShow sets
 * the page title and buttons, then logs a verbose note when the web server is older than the
 * minimum or its metabase is absent.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace WELLERIX.AppSuite {
   ///<summary>Client and server machine details</summary>
   public class wpMachine : UserControl, IWizPage {

      private IContainer components;
      private TextBox txMachine;
      private ListView lvwItem;
      private ColumnHeader colItem;
      private ColumnHeader colDtl0;
      private ColumnHeader colDtl1;

      private IWizController WizCtl;

      protected override void Dispose(bool disposing) {
         if (disposing && components != null) { components.Dispose(); }
         base.Dispose(disposing);
      }

      private void InitializeComponent() {
         txMachine = new TextBox();
         lvwItem = new ListView();
         colItem = new ColumnHeader();
         colDtl0 = new ColumnHeader();
         colDtl1 = new ColumnHeader();
         SuspendLayout();
         // 
         // txMachine
         // 
         txMachine.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right));
         txMachine.BackColor = System.Drawing.SystemColors.Info;
         txMachine.Location = new System.Drawing.Point(8, 180);
         txMachine.Multiline = true;
         txMachine.Name = "txMachine";
         txMachine.ReadOnly = true;
         txMachine.ScrollBars = ScrollBars.Vertical;
         txMachine.Size = new System.Drawing.Size(480, 64);
         txMachine.TabIndex = 1;
         txMachine.Visible = false;
         txMachine.WordWrap = false;
         // 
         // lvwItem
         // 
         lvwItem.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
         lvwItem.BackColor = System.Drawing.SystemColors.Info;
         lvwItem.Columns.AddRange(new ColumnHeader[] { colItem, colDtl0, colDtl1 });
         lvwItem.FullRowSelect = true;
         lvwItem.Location = new System.Drawing.Point(8, 4);
         lvwItem.Name = "lvwItem";
         lvwItem.ShowItemToolTips = true;
         lvwItem.Size = new System.Drawing.Size(480, 243);
         lvwItem.TabIndex = 0;
         lvwItem.UseCompatibleStateImageBehavior = false;
         lvwItem.View = View.Details;
         // 
         // colItem
         // 
         colItem.Text = "Category";
         colItem.Width = 256;
         // 
         // colDtl0
         // 
         colDtl0.Text = "Detail";
         colDtl0.Width = 101;
         // 
         // colDtl1
         // 
         colDtl1.Text = "";
         colDtl1.Width = 101;
         // 
         // wpMachin
         // 
         AutoScaleDimensions = new SizeF(6F, 13F);
         AutoScaleMode = AutoScaleMode.Font;
         BackColor = SystemColors.Control;
         Controls.Add(txMachine);
         Controls.Add(lvwItem);
         Name = "wpMachin";
         Size = new System.Drawing.Size(496, 250);
         Load += new EventHandler(wpMachine_Load);
         Resize += new EventHandler(wpMachine_Resize);
         ResumeLayout(false);
         PerformLayout();
      }

      bool bInPath= true;

      /// <summary>
      /// The host panel's own parent must implement IWizController, or the cast throws
      /// InvalidCastException. The second detail column is then given the first one's header text.
      /// </summary>
      public wpMachine(Control parent) {
         Visible= false;
         Parent=  parent;
         WizCtl=  (IWizController) parent.Parent;
         Dock= DockStyle.Fill;
         InitializeComponent();
         colDtl1.Text= colDtl0.Text;
         lvwItem.SmallImageList= Program.oImgList;
      }

      /// <summary>
      /// The same ListViewItem objects are added, not copies, and WinForms rejects an item that
      /// already belongs to another ListView.
      /// </summary>
      private void wpMachine_Load(object sender, EventArgs e) {
         foreach (ListViewItem lvi in Program.lsLvi) { lvwItem.Items.Add(lvi); }
      }

      /// <summary>
      /// Integer arithmetic. The category column grows 140 pixels for every icWpScale pixels of
      /// width beyond icWpWidth, and shrinks when the page is narrower. The two detail columns
      /// split what remains after the scroll bar allowance. Example: at exactly icWpWidth, the
      /// category column is 256.
      /// </summary>
      private void wpMachine_Resize(object sender, EventArgs e) {
         int iDelta= Width - Program.icWpWidth;
         colItem.Width= 256 + 140 * iDelta / Program.icWpScale;
         colDtl0.Width= colDtl1.Width= (lvwItem.Width - Program.icWpScrll - colItem.Width) / 2;
      }

      #region IWizPage

      //    ... Implementation of IWizPage interface

      bool IWizPage.IsInPath { get { return bInPath; } set { bInPath= value; } }
      void   IWizPage.WpShow() {

         WizCtl.ShowPageName(       string.Format(Properties.Resources.wpMachine_Name, Main.Utils.sMachine),
                Properties.Resources.wpMachine_Desc );
         WizCtl.ShowButtons(Button.Back | Button.Next | Button.Quit, Button.Next);
         Visible= true;
         txMachine.Focus();
         txMachine.Select(0, 0);

         // The metabase is checked only when the version meets the minimum, so at most one note is
         // logged per show.
         if (Program.iIisMaj < Program.icIisMin) { Program.LogMsg(Main.Audit.EnLvl.Verbose,
                       String.Format(Properties.Resources.wpMachine_NoWeb,
                             Properties.Resources.wpMachine_IisSvcs));
         } else if (!Program.IsIisMeta) { Program.LogMsg(Main.Audit.EnLvl.Verbose,
                       String.Format(Properties.Resources.wpMachine_NoWeb,
                             Properties.Resources.wpMachine_IisMeta));
         }
      }
      void   IWizPage.WpHide()    { Visible= false;                }
      bool   IWizPage.CanProceed(){ return true;                   }
      string IWizPage.Summary     { get { return null;           } }

      #endregion
   }
}
