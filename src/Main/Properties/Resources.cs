/*
 * Supplies the assembly's localizable texts. Each property asks one shared ResourceManager, on
 * every read, for the entry whose key is that property's own name, and nothing is cached in this
 * class. The manager is built once, when the class is first used, and reads the resources embedded
 * in this assembly under the base name WELLERIX.Main.Properties.Resources.
 */
namespace WELLERIX.Main.Properties
	{
	/// <summary>
	/// The helper library's strings, from Resources.resx.
	/// </summary>
	internal static class Resources
		{
		/// <summary>
		/// GetString with no culture uses the current thread's UI culture and falls back to the
		/// neutral resources. A key found in none of them gives null. If the embedded resource is
		/// missing, the call throws MissingManifestResourceException.
		/// </summary>
		private static readonly global::System.Resources.ResourceManager rm =
			new global::System.Resources.ResourceManager ("WELLERIX.Main.Properties.Resources", typeof (Resources).Assembly);

		internal static string dlgCfg_btAccept => rm.GetString ("dlgCfg_btAccept");
		internal static string dlgCfg_btCancel => rm.GetString ("dlgCfg_btCancel");
		internal static string dlgCfg_lbVerConn => rm.GetString ("dlgCfg_lbVerConn");
		internal static string dlgCfg_WrnRequired => rm.GetString ("dlgCfg_WrnRequired");
		internal static string dlgCfg_ttLogPath => rm.GetString ("dlgCfg_ttLogPath");
		internal static string dlgCfg_ttSvcAuto => rm.GetString ("dlgCfg_ttSvcAuto");
		internal static string dlgCfg_ttSvcStrt => rm.GetString ("dlgCfg_ttSvcStrt");
		internal static string dlgCfg_ttTcpHost => rm.GetString ("dlgCfg_ttTcpHost");
		internal static string dlgCfg_ttTcpPort => rm.GetString ("dlgCfg_ttTcpPort");
		internal static string dlgConn_ttSqlList => rm.GetString ("dlgConn_ttSqlList");
		internal static string sErr_ConnNone => rm.GetString ("sErr_ConnNone");
		internal static string sErr_InvalidPath => rm.GetString ("sErr_InvalidPath");
		internal static string sInst_SvcChState => rm.GetString ("sInst_SvcChState");
		internal static string sMsg_7984_Bridge => rm.GetString ("sMsg_7984_Bridge");
		internal static string sMsg_Response => rm.GetString ("sMsg_Response");
		internal static string sMsg_Start => rm.GetString ("sMsg_Start");
		internal static string sMsg_Starting => rm.GetString ("sMsg_Starting");
		internal static string sMsg_Stop => rm.GetString ("sMsg_Stop");
		internal static string sMsg_Stopping => rm.GetString ("sMsg_Stopping");
		internal static string sMsg_SvcFail => rm.GetString ("sMsg_SvcFail");
		internal static string sMsg_SvcSucc => rm.GetString ("sMsg_SvcSucc");
		internal static string sMsg_WiFiLic => rm.GetString ("sMsg_WiFiLic");
		}
	}
