/*
 * P/Invoke declarations for the Windows Installer API, with every handle kept as a uint. Reading a
 * property takes MsiOpenDatabase, MsiDatabaseOpenView with scSelPropValue, MsiViewExecute,
 * MsiViewFetch and MsiRecordGetString, then MsiViewClose and MsiCloseHandle on each handle opened.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace WELLERIX.AppSuite
	{
	internal static class MSI
		{
		/// <summary>
		/// {0} is the property name, so "ProductCode" yields select Value from Property where
		/// Property='ProductCode'.
		/// </summary>
		public const string scSelPropValue = "select Value from Property where Property='{0}'";

		/// <summary>
		/// Each function returns a Windows error code, 0 on success, and hands back any handle
		/// through an out parameter.
		/// </summary>
		[DllImport ("MSI.DLL", EntryPoint = "MsiOpenPackage", CharSet = CharSet.Auto)]
		public static extern uint MsiOpenPackage (string sPath, out uint hPackage);

		[DllImport ("MSI.DLL", EntryPoint = "MsiOpenDatabase", CharSet = CharSet.Auto)]
		public static extern uint MsiOpenDatabase (string sPath, MsiPersistMode iPersist, out uint hDatabase);

		[DllImport ("MSI.DLL", EntryPoint = "MsiDatabaseOpenView", CharSet = CharSet.Auto)]
		public static extern uint MsiDatabaseOpenView (uint hDatabase, string sQuery, out uint hView);

		/// <summary>
		/// Passing 0 as hRecord runs a query that has no parameters.
		/// </summary>
		[DllImport ("MSI.DLL", EntryPoint = "MsiViewExecute", CharSet = CharSet.Auto)]
		public static extern uint MsiViewExecute (uint hView, uint hRecord);

		[DllImport ("MSI.DLL", EntryPoint = "MsiViewFetch", CharSet = CharSet.Auto)]
		public static extern uint MsiViewFetch (uint hView, out uint hRecord);

		[DllImport ("MSI.DLL", EntryPoint = "MsiRecordGetString", CharSet = CharSet.Auto)]
		public static extern uint MsiRecordGetString (uint hRecord, uint iIndex, StringBuilder sBuffer, out uint iBufLen);

		[DllImport ("MSI.DLL", EntryPoint = "MsiViewClose", CharSet = CharSet.Auto)]
		public static extern uint MsiViewClose (uint hView);

		[DllImport ("MSI.DLL", EntryPoint = "MsiCloseHandle", CharSet = CharSet.Auto)]
		public static extern uint MsiCloseHandle (uint hMsi);

		public enum MsiPersistMode : int
			{
			MSIDBOPEN_READONLY		= 0,
			MSIDBOPEN_TRANSACT		= 1,
			MSIDBOPEN_DIRECT		= 2,
			MSIDBOPEN_CREATE		= 3,
			MSIDBOPEN_CREATEDIRECT	= 4,
			}
		}
}
