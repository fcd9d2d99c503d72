using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace WELLERIX.Main
	{
	/// <summary>
	/// The licence as the 7984 bridge hands it out. Request: "J7984?LIC\r\n". Reply: 40 app id
	/// slots, the workflow count (Int16, little endian), the gateway count (byte), then a length
	/// byte and that many ASCII characters of the 7987 licence text.
	/// </summary>
	public static class Comm
		{
		public const string scLicRq = "J7984?LIC\r\n";
		public const int icTimeout = 5000;

		public static byte[] baLicAppID = new byte[40];
		public static short siLicMaxWFs;
		public static byte tiLicMaxGWs;
		public static string Lic7987str = string.Empty;

		private static TcpClient oClient;

		/// <summary>
		/// App ids are held from the third slot on; an empty slot ends the list.
		/// </summary>
		public static bool IsLicensed (int iAppID)
			{
			for (int i = 2; i < baLicAppID.Length && baLicAppID[i] != 0; i++)
				if (baLicAppID[i] == iAppID)
					return true;
			return false;
			}

		public static bool IsValidAddr (string sHost, int iPort)
			{
			return !string.IsNullOrWhiteSpace (sHost) && 0 < iPort && iPort < 65536;
			}

		/// <summary>
		/// Connects to Utils.sTcpHost:iTcpPort and reads the licence; throws when it cannot.
		/// </summary>
		public static void TcpDoConn ()
			{
			TcpDisConn ();
			oClient = new TcpClient { ReceiveTimeout = icTimeout, SendTimeout = icTimeout };
			oClient.Connect (Utils.sTcpHost, Utils.iTcpPort);

			NetworkStream ns = oClient.GetStream ();
			byte[] baRq = Encoding.ASCII.GetBytes (scLicRq);
			ns.Write (baRq, 0, baRq.Length);

			byte[] baHead = ReadFull (ns, 44);
			byte[] baText = ReadFull (ns, baHead[43]);

			Buffer.BlockCopy (baHead, 0, baLicAppID, 0, 40);
			siLicMaxWFs = BitConverter.ToInt16 (baHead, 40);
			tiLicMaxGWs = baHead[42];
			Lic7987str = Encoding.ASCII.GetString (baText);
			}

		private static byte[] ReadFull (NetworkStream ns, int iLen)
			{
			byte[] ba = new byte[iLen];
			for (int iGot = 0, n; iGot < iLen; iGot += n)
				if ((n = ns.Read (ba, iGot, iLen - iGot)) == 0)
					throw new EndOfStreamException ("The 7984 bridge closed the connection before the licence was read.");
			return ba;
			}

		public static void TcpDisConn ()
			{
			if (oClient != null)
				oClient.Close ();
			oClient = null;
			}
		}
	}
