using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TerraNova.Utils
	{
	/// <summary>
	/// Shows the wait cursor over a control (optionally disabling it) until disposed.
	/// </summary>
	public class WaitCursor : IDisposable
		{
		private readonly Control oCtl;
		private readonly Cursor oOld;
		private readonly bool bDisable;

		public WaitCursor (Control ctl) : this (ctl, false) { }

		public WaitCursor (Control ctl, bool bDisable)
			{
			oCtl = ctl;
			this.bDisable = bDisable;
			oOld = ctl.Cursor;
			ctl.Cursor = Cursor.Current = Cursors.WaitCursor;
			if (bDisable)
				ctl.Enabled = false;
			}

		public void Dispose ()
			{
			if (bDisable)
				oCtl.Enabled = true;
			oCtl.Cursor = oOld;
			Cursor.Current = Cursors.Default;
			}
		}

	/// <summary>
	/// Adds case formats to string.Format: {0:L} lower-cases, {0:U} upper-cases.
	/// </summary>
	public class FmtCase : IFormatProvider, ICustomFormatter
		{
		public static readonly FmtCase Prvd = new FmtCase ();

		public object GetFormat (Type t)
			{
			return t == typeof (ICustomFormatter) ? this : null;
			}

		public string Format (string sFmt, object arg, IFormatProvider fp)
			{
			if (sFmt == "L")
				return Convert.ToString (arg).ToLower ();
			if (sFmt == "U")
				return Convert.ToString (arg).ToUpper ();
			IFormattable f = arg as IFormattable;
			return f != null ? f.ToString (sFmt, null) : Convert.ToString (arg);
			}
		}

	/// <summary>
	/// An id and its text, for list controls bound through idItem and sItem.
	/// </summary>
	public class ListItem
		{
		public int idItem { get; set; }
		public string sItem { get; set; }

		public override string ToString ()
			{
			return sItem;
			}

		public static void AddListItem (List<ListItem> ls, int id, string s)
			{
			ls.Add (new ListItem { idItem = id, sItem = s });
			}
		}
	}
