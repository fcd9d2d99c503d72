namespace WELLERIX.AppSuite
  {
  partial class wpLicense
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
      this.txLicense = new System.Windows.Forms.TextBox();
      this.SuspendLayout();
      // 
      // txLicense
      // 
      this.txLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txLicense.BackColor = System.Drawing.SystemColors.Info;
      this.txLicense.Location = new System.Drawing.Point(8, 4);
      this.txLicense.Multiline = true;
      this.txLicense.Name = "txLicense";
      this.txLicense.ReadOnly = true;
      this.txLicense.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.txLicense.Size = new System.Drawing.Size(480, 243);
      this.txLicense.TabIndex = 0;
      // 
      // wpLicense
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.Controls.Add(this.txLicense);
      this.Name = "wpLicens";
      this.Size = new System.Drawing.Size(496, 250);
      this.Load += new System.EventHandler(this.wpLicense_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
      }

    #endregion

    private System.Windows.Forms.TextBox txLicense;
    }
  }
