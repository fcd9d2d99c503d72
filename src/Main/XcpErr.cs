using System;
using System.Drawing;
using System.Net.Sockets;
using System.Windows.Forms;

namespace WELLERIX.Main
	{
	/// <summary>
	/// An error kept for the user: an exception and/or a text, with its level.
	/// </summary>
	public class XcpErr
		{
		public readonly Exception oXcp;
		public readonly string sText;
		public readonly Audit.EnLvl eLvl;

		public XcpErr (string s, Audit.EnLvl lvl) : this (null, s, lvl) { }

		public XcpErr (Exception x, Audit.EnLvl lvl) : this (x, null, lvl) { }

		public XcpErr (Exception x, string s, Audit.EnLvl lvl)
			{
			oXcp = x;
			sText = s;
			eLvl = lvl;
			}

		/// <summary>
		/// One line: the text, else the exception's message.
		/// </summary>
		public override string ToString ()
			{
			return sText ?? oXcp?.Message ?? string.Empty;
			}

		/// <summary>
		/// Everything known: text, exception type, message and stack.
		/// </summary>
		public string Details ()
			{
			return oXcp == null ? sText : string.Format ("{0}\r\n\r\n{1}", sText, oXcp).TrimStart ();
			}
		}

	/// <summary>
	/// Shows an XcpErr, or a message with its level; OK closes it.
	/// </summary>
	public class dlgError : Form
		{
		public dlgError (XcpErr xe) : this (xe.ToString (), xe.Details (), xe.eLvl) { }

		public dlgError (string sMsg, string sDetails, Audit.EnLvl lvl)
			{
			Button btOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
			TextBox txDetails = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = sDetails };
			Label lbMsg = new Label { Text = sMsg, Dock = DockStyle.Top, Height = 40, Font = Utils.fntTahBld };

			Text = string.Format ("{0} - {1}", Utils.sMsgTitle, lvl);
			Font = Utils.fntTahoma;
			ClientSize = new Size (520, 300);
			StartPosition = FormStartPosition.CenterParent;
			Controls.Add (txDetails);
			Controls.Add (lbMsg);
			Controls.Add (btOk);
			AcceptButton = CancelButton = btOk;
			}
		}

	/// <summary>
	/// A client socket and its receive buffer.
	/// </summary>
	public class TcpComm
		{
		public readonly Socket oSockt;
		public readonly byte[] baData;

		public TcpComm (Socket s, int iSize)
			{
			oSockt = s;
			baData = new byte[iSize];
			}
		}
	}
