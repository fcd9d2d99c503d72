/*
 * Shows the modules in Program.lsModule that fit the current action (Inst, Upgr, Cnfg, Remv) as
 * checkable rows, and keeps each module's IsChosen flag equal to its row's checkbox. ShowItems
 * must rebuild the list before the page is shown. WpShow then sets the title and buttons and
 * checks a lone row. Each row's Tag holds its index into Program.lsModule, which is how the check
 * and toggle handlers find the module. CanProceed needs at least one chosen module and sets
 * Program.bUseSql, while Summary reports the chosen modules that have IsMsiPak set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace WELLERIX.AppSuite
{
  public class wpCompon : System.Windows.Forms.UserControl, IWizPage
  {
    /// <summary>
    /// Check-all toggle state. ShowItems resets it to false, so the first header click or key press
    /// checks every eligible row.
    /// </summary>
    bool bChkAll;
    IWizController WizCtl;
    System.ComponentModel.IContainer components;
    System.Windows.Forms.ListView lvwItem;
    System.Windows.Forms.ColumnHeader colComp;
    System.Windows.Forms.ColumnHeader colVers;
    System.Windows.Forms.ColumnHeader colInst;
    System.Windows.Forms.ColumnHeader colMsi;
    System.Windows.Forms.PictureBox img1;
    System.Windows.Forms.Label lbl1;
    System.Windows.Forms.PictureBox img3;
    System.Windows.Forms.Label lbl3;
    System.Windows.Forms.PictureBox img2;
    System.Windows.Forms.Label lbl2;
    System.Windows.Forms.PictureBox img4;
    System.Windows.Forms.Label lbl4;
    System.Windows.Forms.PictureBox img5;
    System.Windows.Forms.Label lbl5;
    System.Windows.Forms.PictureBox img6;
    System.Windows.Forms.Label lbl6;
    bool bInPath = true;

    public wpCompon(System.Windows.Forms.Control parent)
    {
      this.Visible = false;
      this.Parent = parent;
      // The parent's parent must implement IWizController, or this cast throws and the page cannot
      // be built.
      this.WizCtl = (IWizController)parent.Parent;
      this.Dock = System.Windows.Forms.DockStyle.Fill;
      this.InitializeComponent();

      this.lvwItem.SmallImageList = Program.oImgList;
      this.img1.Image = Program.oImgList.Images[EnIcon.icoSql_DB];
      this.img2.Image = Program.oImgList.Images[EnIcon.icoWinSvc];
      this.img3.Image = Program.oImgList.Images[EnIcon.icoAppWpf];
      this.img4.Image = Program.oImgList.Images[EnIcon.icoAppWeb];
      this.img5.Image = Program.oImgList.Images[EnIcon.icoApp_CO];
      this.img6.Image = Program.oImgList.Images[EnIcon.icoAppDrd];
      this.lbl1.Text = WELLERIX.AppSuite.Properties.Resources.wpComponent_SqlDB;
      this.lbl2.Text = WELLERIX.AppSuite.Properties.Resources.wpComponent_WinSvc;
      this.lbl3.Text = WELLERIX.AppSuite.Properties.Resources.wpComponent_WinApp;
      this.lbl4.Text = WELLERIX.AppSuite.Properties.Resources.wpComponent_WebApp;
      this.lbl5.Text = WELLERIX.AppSuite.Properties.Resources.wpComponent_App_CO;
      this.lbl6.Text = WELLERIX.AppSuite.Properties.Resources.wpComponent_AppDrd;
    }

    void wpCompon_Resize(object sender, EventArgs e)
    {
      // nPlus is how much wider the page is than Program.icWpWidth. If nPlus equals icWpScale,
      // colComp becomes 256+140=396 and colInst becomes 78+16=94. Integer division truncates, and
      // a negative nPlus shrinks both columns.
      int nPlus = this.Width - Program.icWpWidth;
      this.colComp.Width = 256 + 140 * nPlus / Program.icWpScale;
      this.colInst.Width = 78 + 16 * nPlus / Program.icWpScale;
      // The two version columns share what is left of the list width after the scrollbar
      // allowance, so an odd leftover pixel is dropped.
      this.colMsi.Width = this.colVers.Width =
      (this.lvwItem.Width - Program.icWpScrll - this.colComp.Width - this.colInst.Width) / 2;
    }

    public void ShowItems()
    {
      bChkAll = false;
      this.lvwItem.Items.Clear();

      CompMsi oModule;
      for (Int32 i = 0; i < Program.lsModule.Count; i++)
      {
        oModule = Program.lsModule[i];
        // solo considerar lo valido para la accion y no RemoveOnly
        if (Program.iAction == Action.Inst && oModule.CanInstall && !oModule.RemoveOnly
          || Program.iAction == Action.Upgr && oModule.CanUpgrade && !oModule.RemoveOnly
          || Program.iAction == Action.Cnfg && oModule.IsInstalled && !oModule.RemoveOnly
          || Program.iAction == Action.Remv && oModule.IsInstalled)
        {
          // The sub-item order (name, sVerMsi, sVerDet, Installed) must match the AddRange order
          // colComp, colMsi, colVers, colInst.
          System.Windows.Forms.ListViewItem oItemList = new System.Windows.Forms.ListViewItem(
            new String[] { oModule.ProdName, oModule.sVerMsi, oModule.sVerDet, oModule.Installed },
            Program.GetIconIdx(oModule.ModType));
          if (oModule.IsInstalled && oModule.IsSqlDb)
          {
            // Modules that report IsSqlDb must be CompSql instances, or this cast throws.
            oItemList.Text += ((CompSql)oModule).NameSize(Program.oConnStr.sHost);
          }
          // Only the first failing check is shown, tested in this order: license, then
          // suitability, then prerequisites. Each one greys the row and replaces the Installed On
          // text.
          if (!oModule.IsLicensed)
          {
            oItemList.ForeColor = Program.kfItemDis;
            oItemList.SubItems[3].Text = WELLERIX.AppSuite.Properties.Resources.wpDetect_NoLicense;
          }
          else if (!oModule.IsSuitable)
          {
            oItemList.ForeColor = Program.kfItemDis;
            oItemList.SubItems[3].Text = WELLERIX.AppSuite.Properties.Resources.wpDetect_NoSuitable;
          }
          else if (!oModule.ArePrReqOk)
          {
            oItemList.ForeColor = Program.kfItemNay;
            oItemList.SubItems[3].Text = WELLERIX.AppSuite.Properties.Resources.wpDetect_CantInstall;
          }

          // RemoveOnly rows pass the filter only when the action is Remv. Such a row is greyed,
          // and its Included column shows a remove-only note.
          if (oModule.RemoveOnly)
          {
            if (!oModule.IsInstalled)
              continue;
            oItemList.ForeColor = Program.kfItemDis;
            oItemList.SubItems[1].Text = WELLERIX.AppSuite.Properties.Resources.wpDetect_RemoveOnly;
          }
          // This index ties the row back to Program.lsModule for the check handler.
          oItemList.Tag = i;
          this.lvwItem.Items.Add(oItemList);
        } // solo considerar lo valido para la accion actual
        oModule.IsChosen = false;
      }
    }

    void lvwItem_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
    {
      // Only the first column toggles. A null e comes from the keyboard path and also toggles.
      if (e != null && e.Column > 0)
        return;

      bChkAll = !bChkAll;
      foreach (System.Windows.Forms.ListViewItem lvwItem in this.lvwItem.Items)
      {
        // Unlicensed rows are skipped unless removing. Unsuitable rows or rows with failed
        // prerequisites are still checked here, but ItemChecked unchecks them at once.
        if (Program.lsModule[(Int32)lvwItem.Tag].IsLicensed || Program.iAction == Action.Remv)
          lvwItem.Checked = bChkAll;
      }
    }

    void lvwItem_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      if (e.KeyCode == System.Windows.Forms.Keys.A || e.KeyCode == System.Windows.Forms.Keys.Multiply)
      {
        this.lvwItem_ColumnClick(sender, null);
      }
    }

    void lvwItem_ItemChecked(object sender, System.Windows.Forms.ItemCheckedEventArgs e)
    {
      System.Windows.Forms.ListViewItem lvw = e.Item;
      CompMsi ocmp = Program.lsModule[(Int32)lvw.Tag];
      // Unchecking here raises ItemChecked again. The nested call finds the row unchecked and
      // clears IsChosen, so the module stays unchosen.
      if ((!ocmp.IsLicensed && Program.iAction != Action.Remv)
        || !ocmp.IsSuitable || !ocmp.ArePrReqOk)
        lvw.Checked = false;
      // sincronizar isChosen con checked
      ocmp.IsChosen = lvw.Checked;
      // Checked rows are shown in bold.
      lvw.Font = lvw.Checked ? WELLERIX.Main.Utils.fntTahBld : WELLERIX.Main.Utils.fntTahoma;
    }
    #region IWizPage Members

    bool IWizPage.IsInPath
    {
      get { return this.bInPath; }
      set { this.bInPath = value; }
    }

    void IWizPage.WpShow()
    {
      WizCtl.ShowPageName(String.Format(WELLERIX.AppSuite.Properties.Resources.wpComponent_Name, Program.sAction),
        WELLERIX.AppSuite.Properties.Resources.wpComponent_Desc);
      WizCtl.ShowButtons(Button.Back | Button.Next | Button.Quit, Button.Next);
      this.Visible = true;
      this.lvwItem.Focus();
      // A single row is checked automatically, and the ItemChecked checks still apply to it.
      if (this.lvwItem.Items.Count == 1)
      {
        this.lvwItem.Items[0].Checked = true;
      }
    }

    void IWizPage.WpHide()
    {
      this.Visible = false;
    }

    bool IWizPage.CanProceed()
    {
      Boolean bSelect = false;
      Boolean bSqlDb = false;
      // The loop stops at the first chosen SQL module, because bSelect is already true by then.
      foreach (var module in Program.lsModule)
      {
        if (module.IsChosen)
        {
          bSelect = true;
          if (module.IsSqlDb)
          {
            bSqlDb = true;
            break;
          }
        }
      }

      if (!bSelect)
        return Program.LogMsg(WELLERIX.Main.Audit.EnLvl.Error, WELLERIX.AppSuite.Properties.Resources.wpComponent_Req);

      // Program.bUseSql is only updated once a selection exists.
      Program.bUseSql = bSqlDb;
      return true;
    }

    String IWizPage.Summary
    {
      get
      {
        System.Text.StringBuilder sbd = new System.Text.StringBuilder(
          "\r\n\r\n\tInstalled__ \tIncluded___ \tComponent_______________________\r\n");
        foreach (var item in Program.lsModule)
        {
          if (item.IsChosen && item.IsMsiPak)
          {
            // {0,-10} left-pads each version to ten characters so the columns line up. For
            // example, "1.2" becomes "1.2" followed by seven spaces.
            sbd.AppendFormat("\tv.{0,-10}\tv.{1,-10}\t'{2}'\r\n", item.sVerDet, item.sVerMsi, item.ProdName);
          }
        }
        return sbd.ToString();
      }
    }

    #endregion

    protected override void Dispose(bool disposing)
    {
      // components is disposed only on an explicit Dispose, not when the finalizer runs.
      if (disposing && this.components != null)
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout. The lvwItem column order set here fixes which sub-item appears under which
    /// header, and the legend icons and labels are anchored to the bottom-left.
    /// </summary>
    void InitializeComponent()
    {
      this.lvwItem = new System.Windows.Forms.ListView();
      this.colComp = new System.Windows.Forms.ColumnHeader();
      this.colMsi = new System.Windows.Forms.ColumnHeader();
      this.colVers = new System.Windows.Forms.ColumnHeader();
      this.colInst = new System.Windows.Forms.ColumnHeader();
      this.img1 = new System.Windows.Forms.PictureBox();
      this.lbl1 = new System.Windows.Forms.Label();
      this.img3 = new System.Windows.Forms.PictureBox();
      this.lbl3 = new System.Windows.Forms.Label();
      this.img2 = new System.Windows.Forms.PictureBox();
      this.lbl2 = new System.Windows.Forms.Label();
      this.img4 = new System.Windows.Forms.PictureBox();
      this.lbl4 = new System.Windows.Forms.Label();
      this.img5 = new System.Windows.Forms.PictureBox();
      this.lbl5 = new System.Windows.Forms.Label();
      this.img6 = new System.Windows.Forms.PictureBox();
      this.lbl6 = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.img1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.img3)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.img2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.img4)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.img5)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.img6)).BeginInit();
      this.SuspendLayout();
      // 
      // lvwItem
      // 
      this.lvwItem.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
        | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right)));
      this.lvwItem.CheckBoxes = true;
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
      this.lvwItem.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvwItem_ColumnClick);
      this.lvwItem.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lvwItem_ItemChecked);
      this.lvwItem.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvwItem_KeyDown);
      // 
      // colComp
      // 
      this.colComp.Text = "Component  (click here to check/uncheck all)";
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
      // img1
      // 
      this.img1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.img1.Location = new System.Drawing.Point(12, 231);
      this.img1.Name = "img1";
      this.img1.Size = new System.Drawing.Size(16, 16);
      this.img1.TabIndex = 6;
      this.img1.TabStop = false;
      // 
      // lbl1
      // 
      this.lbl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lbl1.Location = new System.Drawing.Point(32, 232);
      this.lbl1.Name = "lbl1";
      this.lbl1.Size = new System.Drawing.Size(96, 16);
      this.lbl1.TabIndex = 3;
      // 
      // img3
      // 
      this.img3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.img3.Location = new System.Drawing.Point(252, 231);
      this.img3.Name = "img3";
      this.img3.Size = new System.Drawing.Size(16, 16);
      this.img3.TabIndex = 6;
      this.img3.TabStop = false;
      // 
      // lbl3
      // 
      this.lbl3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lbl3.Location = new System.Drawing.Point(272, 232);
      this.lbl3.Name = "lbl3";
      this.lbl3.Size = new System.Drawing.Size(96, 16);
      this.lbl3.TabIndex = 1;
      // 
      // img2
      // 
      this.img2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.img2.Location = new System.Drawing.Point(132, 231);
      this.img2.Name = "img2";
      this.img2.Size = new System.Drawing.Size(16, 16);
      this.img2.TabIndex = 6;
      this.img2.TabStop = false;
      // 
      // lbl2
      // 
      this.lbl2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lbl2.Location = new System.Drawing.Point(152, 232);
      this.lbl2.Name = "lbl2";
      this.lbl2.Size = new System.Drawing.Size(96, 16);
      this.lbl2.TabIndex = 2;
      // 
      // img4
      // 
      this.img4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.img4.Location = new System.Drawing.Point(372, 231);
      this.img4.Name = "img4";
      this.img4.Size = new System.Drawing.Size(16, 16);
      this.img4.TabIndex = 6;
      this.img4.TabStop = false;
      // 
      // lbl4
      // 
      this.lbl4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lbl4.Location = new System.Drawing.Point(392, 232);
      this.lbl4.Name = "lbl4";
      this.lbl4.Size = new System.Drawing.Size(96, 16);
      this.lbl4.TabIndex = 1;
      // 
      // img5
      // 
      this.img5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.img5.Location = new System.Drawing.Point(492, 231);
      this.img5.Name = "img5";
      this.img5.Size = new System.Drawing.Size(16, 16);
      this.img5.TabIndex = 6;
      this.img5.TabStop = false;
      // 
      // lbl5
      // 
      this.lbl5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lbl5.Location = new System.Drawing.Point(512, 232);
      this.lbl5.Name = "lbl5";
      this.lbl5.Size = new System.Drawing.Size(96, 16);
      this.lbl5.TabIndex = 1;
      // 
      // img6
      // 
      this.img6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.img6.Location = new System.Drawing.Point(612, 231);
      this.img6.Name = "img6";
      this.img6.Size = new System.Drawing.Size(16, 16);
      this.img6.TabIndex = 6;
      this.img6.TabStop = false;
      // 
      // lbl6
      // 
      this.lbl6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lbl6.Location = new System.Drawing.Point(632, 232);
      this.lbl6.Name = "lbl6";
      this.lbl6.Size = new System.Drawing.Size(96, 16);
      this.lbl6.TabIndex = 1;
      // 
      // wpCompon
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.lbl1);
      this.Controls.Add(this.img1);
      this.Controls.Add(this.lbl2);
      this.Controls.Add(this.img2);
      this.Controls.Add(this.lbl4);
      this.Controls.Add(this.img4);
      this.Controls.Add(this.lbl3);
      this.Controls.Add(this.img3);
      this.Controls.Add(this.lbl5);
      this.Controls.Add(this.img5);
      this.Controls.Add(this.lbl6);
      this.Controls.Add(this.img6);
      this.Controls.Add(this.lvwItem);
      this.Name = "wpCompon";
      this.Size = new System.Drawing.Size(496, 250);
      this.Resize += new System.EventHandler(this.wpCompon_Resize);
      ((System.ComponentModel.ISupportInitialize)(this.img1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.img3)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.img2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.img4)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.img5)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.img6)).EndInit();
      this.ResumeLayout(false);
    }
  }
}
