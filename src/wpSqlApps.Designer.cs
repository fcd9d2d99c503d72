using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.ServiceProcess;
using System.Windows.Forms;
using WELLERIX.Main;
using TerraNova.Utils;

namespace WELLERIX.AppSuite {
public partial class wpSqlApps : UserControl, IWizPage {
	System.ComponentModel.IContainer components;
	System.Windows.Forms.ListView lvwItem;
	System.Windows.Forms.ColumnHeader colComp;
	System.Windows.Forms.ColumnHeader colStrt;
	System.Windows.Forms.ColumnHeader colHost;
	System.Windows.Forms.Label lblDbNote;
	System.Windows.Forms.PictureBox img0;
	System.Windows.Forms.Label lbl1;
	System.Windows.Forms.PictureBox img1;
	System.Windows.Forms.Label lbl2;
	System.Windows.Forms.PictureBox img2;
	System.Windows.Forms.Label lbl4;
	System.Windows.Forms.PictureBox img4;
	System.Windows.Forms.Label lbl3;
	System.Windows.Forms.PictureBox img3;
	System.Windows.Forms.Label lbl5;
	System.Windows.Forms.PictureBox img5;
	System.Windows.Forms.Label lbl6;
	System.Windows.Forms.PictureBox img6;
	System.Windows.Forms.ColumnHeader colLast;
	System.Windows.Forms.ColumnHeader col_PID;

	protected override void Dispose(bool disposing) {
	if(disposing && components != null) {
		components.Dispose();
		}
	base.Dispose(disposing);
	}


	void InitializeComponent() {
	      this.lvwItem = new System.Windows.Forms.ListView();
	      this.colComp = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
	      this.colHost = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
	      this.col_PID = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
	      this.colStrt = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
	      this.colLast = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
	      this.lblDbNote = new System.Windows.Forms.Label();
	      this.img0 = new System.Windows.Forms.PictureBox();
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
	      ((System.ComponentModel.ISupportInitialize)(this.img0)).BeginInit();
	      ((System.ComponentModel.ISupportInitialize)(this.img1)).BeginInit();
	      ((System.ComponentModel.ISupportInitialize)(this.img2)).BeginInit();
	      ((System.ComponentModel.ISupportInitialize)(this.img4)).BeginInit();
	      ((System.ComponentModel.ISupportInitialize)(this.img3)).BeginInit();
	      ((System.ComponentModel.ISupportInitialize)(this.img5)).BeginInit();
	      ((System.ComponentModel.ISupportInitialize)(this.img6)).BeginInit();
	      this.SuspendLayout();
	      
	      lvwItem.Anchor = ((((System.Windows.Forms.AnchorStyles.Top 
	                  | System.Windows.Forms.AnchorStyles.Bottom) 
	                  | System.Windows.Forms.AnchorStyles.Left) 
	                  | System.Windows.Forms.AnchorStyles.Right));
	      lvwItem.BackColor = System.Drawing.SystemColors.Info;
	      lvwItem.Columns.AddRange(new System.Windows.Forms.ColumnHeader[5] {
	            this.colComp,
	            this.colHost,
	            this.col_PID,
	            this.colStrt,
	            this.colLast
	            });
	      lvwItem.FullRowSelect = true;
	      lvwItem.Location = new System.Drawing.Point(8, 4);
	      lvwItem.Name = "lvwItem";
	      lvwItem.ShowItemToolTips = true;
	      lvwItem.Size = new System.Drawing.Size(480, 191);
	      lvwItem.TabIndex = 0;
	      lvwItem.UseCompatibleStateImageBehavior = false;
	      lvwItem.View = System.Windows.Forms.View.Details;

	      this.colComp.Text = "Component";
	      this.colComp.Width = 178;
	      this.colHost.Text = "Host";
	      this.colHost.Width = 122;
	      this.col_PID.Text = "PID";
	      this.col_PID.Width = 48;
	      this.colStrt.Text = "Started";
	      this.colStrt.Width = 110;
	      this.colLast.Text = "Last active";
	      this.colLast.Width = 110;
	      this.lblDbNote.Anchor = (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
	      this.lblDbNote.ForeColor = System.Drawing.Color.DarkBlue;
	      this.lblDbNote.Location = new System.Drawing.Point(48, 220);
	      this.lblDbNote.Name = "lblDbNote";
	      this.lblDbNote.Size = new System.Drawing.Size(424, 28);
	      this.lblDbNote.TabIndex = 6;
	      this.lblDbNote.Text = "stop note";
	      
	      this.img0.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
	      this.img0.Location = new System.Drawing.Point(28, 220);
	      this.img0.Name = "img0";
	      this.img0.Size = new System.Drawing.Size(16, 16);
	      this.img0.TabIndex = 21;
	      this.img0.TabStop = false;
	      this.lbl1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
	      this.lbl1.Location = new System.Drawing.Point(32, 200);
	      this.lbl1.Name = "lbl1";
	      this.lbl1.Size = new System.Drawing.Size(96, 16);
	      this.lbl1.TabIndex = 25;
	      this.img1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
	      this.img1.Location = new System.Drawing.Point(12, 199);
	      this.img1.Name = "img1";
	      this.img1.Size = new System.Drawing.Size(16, 16);
	      this.img1.TabIndex = 28;
	      this.img1.TabStop = false;
	      this.lbl2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
	      this.lbl2.Location = new System.Drawing.Point(152, 200);
	      this.lbl2.Name = "lbl2";
	      this.lbl2.Size = new System.Drawing.Size(96, 16);
	      this.lbl2.TabIndex = 24;
	      this.img2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
	      this.img2.Location = new System.Drawing.Point(132, 199);
	      this.img2.Name = "img2";
	      this.img2.Size = new System.Drawing.Size(16, 16);
	      this.img2.TabIndex = 29;
	      this.img2.TabStop = false;
	      this.lbl4.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
	      this.lbl4.Location = new System.Drawing.Point(392, 200);
	      this.lbl4.Name = "lbl4";
	      this.lbl4.Size = new System.Drawing.Size(96, 16);
	      this.lbl4.TabIndex = 23;
	      this.img4.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
	      this.img4.Location = new System.Drawing.Point(372, 199);
	      this.img4.Name = "img4";
	      this.img4.Size = new System.Drawing.Size(16, 16);
	      this.img4.TabIndex = 27;
	      this.img4.TabStop = false;
	      this.lbl3.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
	      this.lbl3.Location = new System.Drawing.Point(272, 200);
	      this.lbl3.Name = "lbl3";
	      this.lbl3.Size = new System.Drawing.Size(96, 16);
	      this.lbl3.TabIndex = 22;
	      this.img3.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
	      this.img3.Location = new System.Drawing.Point(252, 199);
	      this.img3.Name = "img3";
	      this.img3.Size = new System.Drawing.Size(16, 16);
	      this.img3.TabIndex = 26;
	      this.img3.TabStop = false;
	      this.lbl5.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
	      this.lbl5.ForeColor = System.Drawing.Color.Blue;
	      this.lbl5.Location = new System.Drawing.Point(512, 200);
	      this.lbl5.Name = "lbl5";
	      this.lbl5.Size = new System.Drawing.Size(96, 16);
	      this.lbl5.TabIndex = 31;
	      this.img5.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
	      this.img5.Location = new System.Drawing.Point(492, 199);
	      this.img5.Name = "img5";
	      this.img5.Size = new System.Drawing.Size(16, 16);
	      this.img5.TabIndex = 33;
	      this.img5.TabStop = false;
	      this.lbl6.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
	      this.lbl6.ForeColor = System.Drawing.Color.Red;
	      this.lbl6.Location = new System.Drawing.Point(632, 200);
	      this.lbl6.Name = "lbl6";
	      this.lbl6.Size = new System.Drawing.Size(96, 16);
	      this.lbl6.TabIndex = 30;
	      this.img6.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
	      this.img6.Location = new System.Drawing.Point(612, 199);
	      this.img6.Name = "img6";
	      this.img6.Size = new System.Drawing.Size(16, 16);
	      this.img6.TabIndex = 32;
	      this.img6.TabStop = false;
	      // wpSqlApps
	      this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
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
	      this.Controls.Add(this.lblDbNote);
	      this.Controls.Add(this.img0);
	      this.Controls.Add(this.lvwItem);
	      this.Name = "wpSqlApps";
	      this.Size = new System.Drawing.Size(496, 250);
	      this.Resize += new System.EventHandler(this.wpSqlApps_Resize);
	      ((System.ComponentModel.ISupportInitialize)(this.img0)).EndInit();
	      ((System.ComponentModel.ISupportInitialize)(this.img1)).EndInit();
	      ((System.ComponentModel.ISupportInitialize)(this.img2)).EndInit();
	      ((System.ComponentModel.ISupportInitialize)(this.img4)).EndInit();
	      ((System.ComponentModel.ISupportInitialize)(this.img3)).EndInit();
	      ((System.ComponentModel.ISupportInitialize)(this.img5)).EndInit();
	      ((System.ComponentModel.ISupportInitialize)(this.img6)).EndInit();
	      this.ResumeLayout(false);
	}
	}}
