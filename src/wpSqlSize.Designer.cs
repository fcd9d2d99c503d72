namespace WELLERIX.AppSuite
  {
  partial class wpSqlSize
    {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
      {
      if (disposing && (components != null))
        {
        components.Dispose();
        }
      base.Dispose(disposing);
      }

    #region Component Designer generated code

    private void InitializeComponent()
      {
      this.rbDemo = new System.Windows.Forms.RadioButton();
      this.rbProd = new System.Windows.Forms.RadioButton();
      this.lbDemo = new System.Windows.Forms.Label();
      this.lbProd = new System.Windows.Forms.Label();
      this.lbPflow = new System.Windows.Forms.Label();
      this.cbPflow = new System.Windows.Forms.ComboBox();
      this.lbUsers = new System.Windows.Forms.Label();
      this.cbUsers = new System.Windows.Forms.ComboBox();
      this.lbUnits = new System.Windows.Forms.Label();
      this.cbUnits = new System.Windows.Forms.ComboBox();
      this.lbIntro = new System.Windows.Forms.Label();
      this.chRtls = new System.Windows.Forms.CheckBox();
      this.lbSizes = new System.Windows.Forms.Label();
      this.txParams = new System.Windows.Forms.TextBox();
      this.lbCalls = new System.Windows.Forms.Label();
      this.cbCalls = new System.Windows.Forms.ComboBox();
      this.chClin = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // rbDemo
      // 
      this.rbDemo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.rbDemo.Location = new System.Drawing.Point(24, 36);
      this.rbDemo.Name = "rbDemo";
      this.rbDemo.Size = new System.Drawing.Size(448, 20);
      this.rbDemo.TabIndex = 1;
      this.rbDemo.TabStop = true;
      this.rbDemo.Text = "&Demo";
      this.rbDemo.TextAlign = System.Drawing.ContentAlignment.TopLeft;
      this.rbDemo.UseVisualStyleBackColor = true;
      this.rbDemo.CheckedChanged += new System.EventHandler(this.rbDemo_CheckedChanged);
      // 
      // rbProd
      // 
      this.rbProd.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.rbProd.Location = new System.Drawing.Point(24, 84);
      this.rbProd.Name = "rbProd";
      this.rbProd.Size = new System.Drawing.Size(448, 20);
      this.rbProd.TabIndex = 3;
      this.rbProd.TabStop = true;
      this.rbProd.Text = "&Production";
      this.rbProd.TextAlign = System.Drawing.ContentAlignment.TopLeft;
      this.rbProd.UseVisualStyleBackColor = true;
      this.rbProd.CheckedChanged += new System.EventHandler(this.rbProd_CheckedChanged);
      // 
      // lbDemo
      // 
      this.lbDemo.Location = new System.Drawing.Point(48, 56);
      this.lbDemo.Name = "lbDemo";
      this.lbDemo.Size = new System.Drawing.Size(424, 28);
      this.lbDemo.TabIndex = 2;
      this.lbDemo.Text = "SIMPLE recovery model.  Initial size is set to minimum to keep disk space usage low.";
      this.lbDemo.Click += new System.EventHandler(this.lbDemo_Click);
      // 
      // lbProd
      // 
      this.lbProd.Location = new System.Drawing.Point(48, 104);
      this.lbProd.Name = "lbProd";
      this.lbProd.Size = new System.Drawing.Size(424, 28);
      this.lbProd.TabIndex = 4;
      this.lbProd.Text = "FULL recovery model for 24x7 operation (**frequent T-log backups are required**).  Initial size recommendation will be based on the following metrics:";
      this.lbProd.Click += new System.EventHandler(this.lbProd_Click);
      // 
      // lbPflow
      // 
      this.lbPflow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.lbPflow.AutoSize = true;
      this.lbPflow.Location = new System.Drawing.Point(192, 144);
      this.lbPflow.Name = "lbPflow";
      this.lbPflow.Size = new System.Drawing.Size(134, 13);
      this.lbPflow.TabIndex = 7;
      this.lbPflow.Text = "&Patient turnover per year:";
      // 
      // cbPflow
      // 
      this.cbPflow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.cbPflow.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbPflow.FormattingEnabled = true;
      this.cbPflow.Location = new System.Drawing.Point(344, 140);
      this.cbPflow.Name = "cbPflow";
      this.cbPflow.Size = new System.Drawing.Size(128, 21);
      this.cbPflow.TabIndex = 8;
      this.cbPflow.SelectedIndexChanged += new System.EventHandler(this.frm_StateChanged);
      // 
      // lbUsers
      // 
      this.lbUsers.AutoSize = true;
      this.lbUsers.Location = new System.Drawing.Point(48, 168);
      this.lbUsers.Name = "lbUsers";
      this.lbUsers.Size = new System.Drawing.Size(35, 13);
      this.lbUsers.TabIndex = 9;
      this.lbUsers.Text = "&Staff:";
      // 
      // cbUsers
      // 
      this.cbUsers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbUsers.FormattingEnabled = true;
      this.cbUsers.Location = new System.Drawing.Point(104, 164);
      this.cbUsers.Name = "cbUsers";
      this.cbUsers.Size = new System.Drawing.Size(80, 21);
      this.cbUsers.TabIndex = 10;
      this.cbUsers.SelectedIndexChanged += new System.EventHandler(this.frm_StateChanged);
      // 
      // lbUnits
      // 
      this.lbUnits.AutoSize = true;
      this.lbUnits.Location = new System.Drawing.Point(48, 144);
      this.lbUnits.Name = "lbUnits";
      this.lbUnits.Size = new System.Drawing.Size(35, 13);
      this.lbUnits.TabIndex = 5;
      this.lbUnits.Text = "&Units:";
      // 
      // cbUnits
      // 
      this.cbUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbUnits.FormattingEnabled = true;
      this.cbUnits.Location = new System.Drawing.Point(104, 140);
      this.cbUnits.Name = "cbUnits";
      this.cbUnits.Size = new System.Drawing.Size(80, 21);
      this.cbUnits.TabIndex = 6;
      this.cbUnits.SelectedIndexChanged += new System.EventHandler(this.frm_StateChanged);
      // 
      // lbIntro
      // 
      this.lbIntro.AutoSize = true;
      this.lbIntro.Location = new System.Drawing.Point(24, 16);
      this.lbIntro.Name = "lbIntro";
      this.lbIntro.Size = new System.Drawing.Size(143, 13);
      this.lbIntro.TabIndex = 0;
      this.lbIntro.Text = "Choose installation purpose:";
      // 
      // chRtls
      // 
      this.chRtls.Location = new System.Drawing.Point(52, 192);
      this.chRtls.Name = "chRtls";
      this.chRtls.Size = new System.Drawing.Size(128, 20);
      this.chRtls.TabIndex = 17;
      this.chRtls.Text = "RT&LS in use";
      this.chRtls.UseVisualStyleBackColor = true;
      this.chRtls.CheckedChanged += new System.EventHandler(this.frm_StateChanged);
      // 
      // lbSizes
      // 
      this.lbSizes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lbSizes.AutoSize = true;
      this.lbSizes.ForeColor = System.Drawing.Color.DarkBlue;
      this.lbSizes.Location = new System.Drawing.Point(24, 224);
      this.lbSizes.Name = "lbSizes";
      this.lbSizes.Size = new System.Drawing.Size(122, 13);
      this.lbSizes.TabIndex = 20;
      this.lbSizes.Text = "Recommended settings:";
      // 
      // txParams
      // 
      this.txParams.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txParams.BackColor = System.Drawing.SystemColors.Info;
      this.txParams.Location = new System.Drawing.Point(168, 220);
      this.txParams.Name = "txParams";
      this.txParams.ReadOnly = true;
      this.txParams.Size = new System.Drawing.Size(304, 21);
      this.txParams.TabIndex = 21;
      this.txParams.TabStop = false;
      this.txParams.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      // 
      // lbCalls
      // 
      this.lbCalls.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.lbCalls.AutoSize = true;
      this.lbCalls.Location = new System.Drawing.Point(192, 168);
      this.lbCalls.Name = "lbCalls";
      this.lbCalls.Size = new System.Drawing.Size(130, 13);
      this.lbCalls.TabIndex = 11;
      this.lbCalls.Text = "&Average activity per day:";
      // 
      // cbCalls
      // 
      this.cbCalls.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.cbCalls.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbCalls.FormattingEnabled = true;
      this.cbCalls.Location = new System.Drawing.Point(344, 164);
      this.cbCalls.Name = "cbCalls";
      this.cbCalls.Size = new System.Drawing.Size(128, 21);
      this.cbCalls.TabIndex = 12;
      this.cbCalls.SelectedIndexChanged += new System.EventHandler(this.frm_StateChanged);
      // 
      // chClin
      // 
      this.chClin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.chClin.Location = new System.Drawing.Point(196, 192);
      this.chClin.Name = "chClin";
      this.chClin.Size = new System.Drawing.Size(128, 20);
      this.chClin.TabIndex = 17;
      this.chClin.Text = "Rounding or Clinic";
      this.chClin.UseVisualStyleBackColor = true;
      this.chClin.CheckedChanged += new System.EventHandler(this.frm_StateChanged);
      // 
      // wpSqlSize
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.txParams);
      this.Controls.Add(this.lbSizes);
      this.Controls.Add(this.chClin);
      this.Controls.Add(this.chRtls);
      this.Controls.Add(this.cbCalls);
      this.Controls.Add(this.lbCalls);
      this.Controls.Add(this.cbUsers);
      this.Controls.Add(this.lbUsers);
      this.Controls.Add(this.cbPflow);
      this.Controls.Add(this.lbPflow);
      this.Controls.Add(this.cbUnits);
      this.Controls.Add(this.lbUnits);
      this.Controls.Add(this.lbProd);
      this.Controls.Add(this.rbProd);
      this.Controls.Add(this.lbDemo);
      this.Controls.Add(this.rbDemo);
      this.Controls.Add(this.lbIntro);
      this.Name = "wpSqlSize";
      this.Size = new System.Drawing.Size(496, 250);
      this.Load += new System.EventHandler(this.wpSqlSize_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
      }

    #endregion

    private System.Windows.Forms.RadioButton rbDemo;
    private System.Windows.Forms.RadioButton rbProd;
    private System.Windows.Forms.Label lbDemo;
    private System.Windows.Forms.Label lbProd;
    private System.Windows.Forms.Label lbPflow;
    private System.Windows.Forms.ComboBox cbPflow;
    private System.Windows.Forms.Label lbUsers;
    private System.Windows.Forms.ComboBox cbUsers;
    private System.Windows.Forms.Label lbUnits;
    private System.Windows.Forms.ComboBox cbUnits;
    private System.Windows.Forms.Label lbIntro;
    private System.Windows.Forms.CheckBox chRtls;
    private System.Windows.Forms.Label lbSizes;
    private System.Windows.Forms.TextBox txParams;
    private System.Windows.Forms.Label lbCalls;
    private System.Windows.Forms.ComboBox cbCalls;
    private System.Windows.Forms.CheckBox chClin;
    }
  }
