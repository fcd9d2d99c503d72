/*
 * Checks the wizard's pure helpers with fixed inputs and no wizard run: version comparison,
 * database version text, power-of-two sizing, encryption and building of the connection string,
 * and licence ids.
 */
using System.Data.SqlClient;
using WELLERIX.AppSuite;
using WELLERIX.Main;
using Xunit;

namespace Setup.Tests
	{
	/// <summary>
	/// Rules the wizard rests on: upgrade detection, sizes and timeouts, the stored connection, licence ids.
	/// </summary>
	public class RulesTests
		{
		[Fact]
		public void CompareVersions_ComparesSharedSegmentsNumerically ()
			{
			Assert.Equal (-1, Program.CompareVersions ("5.9", "5.10"));
			Assert.Equal (1, Program.CompareVersions ("10.0.1", "9.9"));
			// Only the segments that both versions have are compared, so 1.2 and 1.2.5 are equal;
			// 5.9 is lower than 5.10 because 9 < 10 as numbers.
			Assert.Equal (0, Program.CompareVersions ("1.2", "1.2.5"));
			}

		[Fact]
		public void NormDbVer_GivesMajorDotTwoDigitMinor ()
			{
			Assert.Equal ("5.20", Program.NormDbVer (520));
			// The major part is the value divided by 100, and the minor part is the remainder
			// padded to two digits: 1003 gives 10 and 03.
			Assert.Equal ("10.03", Program.NormDbVer (1003));
			}

		[Fact]
		public void BinaryRoundUp_GivesNextPowerOfTwo ()
			{
			// Zero rounds up to 1, and a power of two stays as it is.
			Assert.Equal (1u, Utils.BinaryRoundUp (0u));
			Assert.Equal (64u, Utils.BinaryRoundUp (64u));
			Assert.Equal (128u, Utils.BinaryRoundUp (65u));
			Assert.Equal (1UL << 40, Utils.BinaryRoundUp ((1UL << 39) + 1));
			// BinaryReverse mirrors the 32 bits, so bit 0 moves to bit 31.
			Assert.Equal (0x80000000u, Utils.BinaryReverse (1u));
			}

		[Fact]
		public void Crypto_RoundTripsAndPassesPlainTextThrough ()
			{
			const string sConn = "Data Source=localhost;User ID=sa;Password=x";
			string sEnc = Crypto.Encrypt (sConn);
			Assert.NotEqual (sConn, sEnc);
			Assert.Equal (sConn, Crypto.Decrypt (sEnc));
			// Decrypt returns text that is not encrypted unchanged.
			Assert.Equal (sConn, Crypto.Decrypt (sConn));
			}

		[Fact]
		public void AppID_ReadsLicenceIdAndModule ()
			{
			Assert.Equal (0x85, AppID.GetAppID ("SELBEBEX.J7985.msi"));
			Assert.Equal (0x83, AppID.GetAppID ("J7983"));
			Assert.Equal (0, AppID.GetAppID ("Sql\\db7983\\"));
			Assert.Equal (Module.SELBEBEX, AppID.GetModID ("selbebex"));
			Assert.Equal (Module.NullId, AppID.GetModID ("Unknown"));
			}

		[Fact]
		public void ConnStr_BuildsSqlOrWindowsLoginAndMasksPassword ()
			{
			ConnStr cs = new ConnStr ("localhost", false, "sa", "secret", false, "master");
			SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder (cs.sConn);
			Assert.Equal ("sa", csb.UserID);
			Assert.Equal ("master", csb.InitialCatalog);
			Assert.False (csb.IntegratedSecurity);
			Assert.DoesNotContain ("secret", cs.NoPass ());

			// Parsing the built string again keeps the host and drops the password for a Windows
			// login.
			ConnStr cw = new ConnStr (new ConnStr ("srv", true, "sa", "secret").sConn);
			Assert.True (cw.bSspi);
			Assert.Equal ("srv", cw.sHost);
			Assert.True (string.IsNullOrEmpty (cw.sPass));
			}

		[Fact]
		public void ConnStr_IsExpressAndProductName ()
			{
			Assert.True (ConnStr.IsExpress (" Express Edition (64-bit)"));
			Assert.False (ConnStr.IsExpress ("Developer Edition (64-bit)"));
			Assert.Equal ("SQL Server 2019", ConnStr.GetSqlProduct ("15.0.2000.5"));
			Assert.Equal ("SQL Server 2008 R2", ConnStr.GetSqlProduct ("10.50.1600"));
			}
		}
	}
