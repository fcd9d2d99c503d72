/*
 * IWizController lets a page set the host's title, buttons, Next state and tooltips, and IWizPage
 * lets the host show, hide, validate and summarise a page.
 */
using System.Windows.Forms;

namespace WELLERIX.AppSuite
	{
	internal interface IWizController
		{
		void	ShowPageName (string name, string desc);
		void	ShowButtons (Button buttons, Button dflt);
		void	EnableNext (bool bEnable);
		bool	IsNextEnabled { get; }
		void	SetToolTip (Control ctl, string sCaption);
		}

	internal interface IWizPage
		{
		bool	IsInPath { get; set; }
		void	WpShow();
		void	WpHide();
		bool	CanProceed();
		string	Summary { get; }
		}
}
