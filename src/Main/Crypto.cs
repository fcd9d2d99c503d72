using System;
using System.Security.Cryptography;
using System.Text;

namespace WELLERIX.Main
	{
	/// <summary>
	/// Protects stored secrets (the SQL connection string) for this machine.
	/// </summary>
	public static class Crypto
		{
		private static readonly byte[] baEntropy = Encoding.ASCII.GetBytes ("WELLERIX.AppSuite");

		public static string Encrypt (string sPlain)
			{
			byte[] ba = ProtectedData.Protect (Encoding.UTF8.GetBytes (sPlain), baEntropy, DataProtectionScope.LocalMachine);
			return Convert.ToBase64String (ba);
			}

		/// <summary>
		/// A value that was stored unencrypted comes back unchanged.
		/// </summary>
		public static string Decrypt (string sStored)
			{
			try
				{
				byte[] ba = ProtectedData.Unprotect (Convert.FromBase64String (sStored), baEntropy, DataProtectionScope.LocalMachine);
				return Encoding.UTF8.GetString (ba);
				}
			catch (FormatException)
				{
				return sStored;
				}
			catch (CryptographicException)
				{
				return sStored;
				}
			}
		}
	}
