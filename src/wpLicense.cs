/*
 * Wizard page that shows the licence text in a read-only, scrolling box. Load reads the whole file
 * named by Program.sEulaPath into that box. The wizard controller then drives the page through
 * IWizPage: WpShow makes it visible with only Next and Quit buttons, and WpHide hides it. The page
 * always lets the user proceed and adds nothing to the summary.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;

namespace WELLERIX.AppSuite
  {
  public partial class wpLicense : UserControl, IWizPage
    {
    //------------------------------------------------------ Private Members
    private IWizController WizCtl;

    //---------------------------------------------- wpLicense Constructor
    public wpLicense(Control parent)
      {
      Visible = false;
      Parent = parent;
      // The wizard controller is the grandparent, not the given parent, so parent.Parent must
      // implement IWizController or this cast throws.
      WizCtl = (IWizController)parent.Parent;
      Dock = DockStyle.Fill;
      InitializeComponent();
      } //------------------------------------------ END: wpLicense

    //------------------------------------------- wpLicense_Load
    private void wpLicense_Load(object sender, EventArgs e)
      {
      try
        {
        // An empty path is thrown as an exception so it ends up in the same Program.LogEx call as
        // a failed read; either way the box stays empty and the page still proceeds.
        if (String.IsNullOrEmpty(Program.sEulaPath))
          throw new ArgumentNullException("Program.sEulaPath", Properties.Resources.wpLicense_Err);
        // read in the license file
        using (StreamReader sr = new StreamReader(Program.sEulaPath))
          txLicense.Text = sr.ReadToEnd();
        }
      catch (Exception ex) { Program.LogEx(ex); }
      } //------------------------------------------ END: wpLicense_Load


    //------------------------ IWizPage Support -------------------------------
    #region IWizPage methods
    bool IWizPage.IsInPath
      {
      get { return bInPath; }
      set { bInPath = value; }
      } private bool bInPath = true;

    //------- WpShow
    void IWizPage.WpShow()
      {
      WizCtl.ShowPageName(Properties.Resources.wpLicense_Name, Properties.Resources.wpLicense_Desc);
      WizCtl.ShowButtons(Button.Next | Button.Quit, Button.Next);
      Visible = true;
      // Focus first, then collapse the selection to the start, so the text opens at its top with
      // nothing highlighted.
      txLicense.Focus();
      txLicense.Select(0,0);
      } //---------------- END: IWizPage.WpShow


    //------- WpHide
    void IWizPage.WpHide()
      {
      Visible = false;
      } //---------------- END: IWizPage.WpHide

    //------- CanProceed
    bool IWizPage.CanProceed()
      {
      // Always true: the page itself checks for no acceptance before Next.
      return true;
      } //-------------------- END: IWizPage.CanProceed


    //------- Summary
    string IWizPage.Summary
      { get { return null; } } //------------------ END: IWizPage.Summary
    #endregion

    }//-------------------------------------- CLASS: wpLicense

  }//---------------------------------------- NAMESPACE: WELLERIX.AppSuite
