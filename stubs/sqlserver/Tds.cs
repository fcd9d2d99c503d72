// Stand-in for Microsoft SQL Server: the TDS 7.4 wire format (packets, login, requests, result tokens)
// as System.Data.SqlClient speaks it. Own code written from the protocol; only what the client uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlStandIn
{
	/// <summary>
	/// Frames TDS messages into packets with 8-byte headers and builds or parses their payloads.
	/// Wire joins packets until the end-of-message bit and splits replies at PacketSize. Tokens
	/// writes the response tokens into one buffer. Req reads login fields, batch headers and RPC
	/// parameters by moving one shared offset P, so its readers must be called in wire order.
	/// </summary>
	enum T { TinyInt, SmallInt, Int, BigInt, Bit, Real, Float, DateTime, NVarChar }

	class Col { public string Name; public T Type; public Col (string n, T t) { Name = n; Type = t; } }

	// Reads and writes whole TDS messages (one or more packets) on a stream.
	class Wire
	{
		readonly Stream s;
		public int PacketSize = 4096;
		public Wire (Stream st) { s = st; }

		void Fill (byte[] b, int n)
		{
			for (int o = 0; o < n; )
			{
				int r = s.Read (b, o, n - o);
				if (r <= 0) throw new EndOfStreamException ();
				o += r;
			}
		}

		// Returns the payload of one message; type and status of its first packet.
		public byte[] Read (out byte type, out byte status)
		{
			MemoryStream ms = new MemoryStream ();
			byte[] h = new byte[8];
			type = status = 0;
			for (bool first = true; ; first = false)
			{
				Fill (h, 8);
				if (first) { type = h[0]; status = h[1]; }
				int len = (h[2] << 8 | h[3]) - 8;
				byte[] b = new byte[len];
				Fill (b, len);
				ms.Write (b, 0, len);
				if ((h[1] & 1) != 0) return ms.ToArray ();
			}
		}

		public void Send (byte type, byte[] data)
		{
			int max = PacketSize - 8, off = 0, id = 1;
			do
			{
				int n = Math.Min (max, data.Length - off);
				bool last = off + n >= data.Length;
				byte[] p = new byte[n + 8];
				p[0] = type; p[1] = (byte) (last ? 1 : 0);
				p[2] = (byte) ((n + 8) >> 8); p[3] = (byte) (n + 8);
				// Header bytes 4 and 5 stay zero in this stub, whereas SQL Server puts the
				// session's SPID there.
				p[6] = (byte) id++;
				Buffer.BlockCopy (data, off, p, 8, n);
				s.Write (p, 0, p.Length);
				off += n;
			} while (off < data.Length);
			s.Flush ();
		}
	}

	// Builds the token stream of one response.
	class Tokens
	{
		public MemoryStream Ms = new MemoryStream ();
		public BinaryWriter W;
		public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };	// Latin1_General CI_AS, LCID 1033
		public Tokens () { W = new BinaryWriter (Ms, Encoding.Unicode); }

		public void BVarChar (string v) { v = v ?? ""; W.Write ((byte) v.Length); W.Write (Encoding.Unicode.GetBytes (v)); }
		public void UsVarChar (string v) { v = v ?? ""; W.Write ((ushort) v.Length); W.Write (Encoding.Unicode.GetBytes (v)); }

		// Writes a token whose body starts with a 2-byte length.
		void Sized (byte tok, Action<BinaryWriter> body)
		{
			MemoryStream m = new MemoryStream ();
			body (new BinaryWriter (m, Encoding.Unicode));
			W.Write (tok); W.Write ((ushort) m.Length); W.Write (m.ToArray ());
		}

		public void EnvChange (byte type, string nv, string ov)
		{
			Sized (0xE3, w => { w.Write (type); Str (w, nv); Str (w, ov); });
		}
		public void EnvChangeBin (byte type, byte[] nv, byte[] ov)
		{
			Sized (0xE3, w => { w.Write (type); w.Write ((byte) nv.Length); w.Write (nv); w.Write ((byte) ov.Length); w.Write (ov); });
		}
		static void Str (BinaryWriter w, string v) { v = v ?? ""; w.Write ((byte) v.Length); w.Write (Encoding.Unicode.GetBytes (v)); }

		public void Message (bool info, int number, byte cls, string msg, string proc, int line)
		{
			Sized ((byte) (info ? 0xAB : 0xAA), w => {
				w.Write (number); w.Write ((byte) 1); w.Write (cls);
				w.Write ((ushort) msg.Length); w.Write (Encoding.Unicode.GetBytes (msg));
				Str (w, Server.Name); Str (w, proc); w.Write (line);
			});
		}

		public void LoginAck (Version v)
		{
			Sized (0xAD, w => {
				w.Write ((byte) 1); w.Write (new byte[] { 0x74, 0, 0, 4 });
				Str (w, "Microsoft SQL Server");
				w.Write ((byte) v.Major); w.Write ((byte) v.Minor); w.Write ((byte) (v.Build >> 8)); w.Write ((byte) v.Build);
			});
		}

		public void Done (byte tok, ushort status, long rows)
		{
			// The current-command field is always 0xC1 in this stub, whereas SQL Server sets it
			// from the statement that the DONE token closes.
			W.Write (tok); W.Write (status); W.Write ((ushort) 0xC1); W.Write (rows);
		}

		public void ReturnStatus (int v) { W.Write ((byte) 0x79); W.Write (v); }

		static readonly byte[] Len = { 1, 2, 4, 8, 1, 4, 8, 8 };

		public void ColMetadata (List<Col> cols)
		{
			W.Write ((byte) 0x81); W.Write ((ushort) cols.Count);
			foreach (Col c in cols)
			{
				W.Write (0); W.Write ((ushort) 1);
				switch (c.Type)
				{
				case T.TinyInt: case T.SmallInt: case T.Int: case T.BigInt: W.Write ((byte) 0x26); W.Write (Len[(int) c.Type]); break;
				case T.Bit: W.Write ((byte) 0x68); W.Write ((byte) 1); break;
				case T.Real: case T.Float: W.Write ((byte) 0x6D); W.Write (Len[(int) c.Type]); break;
				case T.DateTime: W.Write ((byte) 0x6F); W.Write ((byte) 8); break;
				// Every NVarChar column is declared with 8000 bytes and the fixed Collation, and
				// Row cuts values to 4000 characters; SQL Server sends each column's own length
				// and collation, and sends nvarchar(max) columns in chunks.
				default: W.Write ((byte) 0xE7); W.Write ((ushort) 8000); W.Write (Collation); break;
				}
				BVarChar (c.Name);
			}
		}

		public void Row (List<Col> cols, object[] vals)
		{
			W.Write ((byte) 0xD1);
			for (int i = 0; i < cols.Count; i++)
			{
				object v = vals[i];
				T t = cols[i].Type;
				if (v == null || v is DBNull) { if (t == T.NVarChar) W.Write ((ushort) 0xFFFF); else W.Write ((byte) 0); continue; }
				switch (t)
				{
				case T.TinyInt: W.Write ((byte) 1); W.Write (Convert.ToByte (v)); break;
				case T.SmallInt: W.Write ((byte) 2); W.Write (Convert.ToInt16 (v)); break;
				case T.Int: W.Write ((byte) 4); W.Write (Convert.ToInt32 (v)); break;
				case T.BigInt: W.Write ((byte) 8); W.Write (Convert.ToInt64 (v)); break;
				case T.Bit: W.Write ((byte) 1); W.Write ((byte) (Convert.ToInt64 (v) != 0 ? 1 : 0)); break;
				case T.Real: W.Write ((byte) 4); W.Write (Convert.ToSingle (v)); break;
				case T.Float: W.Write ((byte) 8); W.Write (Convert.ToDouble (v)); break;
				case T.DateTime:
					DateTime d = Sql.ToDate (v);
					W.Write ((byte) 8); W.Write ((d.Date - new DateTime (1900, 1, 1)).Days);
					W.Write ((uint) Math.Min (25919999, Math.Round (d.TimeOfDay.Ticks * 3 / 100000.0)));
					break;
				default:
					string s = Convert.ToString (v, System.Globalization.CultureInfo.InvariantCulture);
					if (s.Length > 4000) s = s.Substring (0, 4000);
					W.Write ((ushort) (s.Length * 2)); W.Write (Encoding.Unicode.GetBytes (s));
					break;
				}
			}
		}
	}

	// Reads the request payloads: LOGIN7 fields, batch text, RPC calls with typed parameters.
	class Req
	{
		public readonly byte[] B;
		public int P;
		public Req (byte[] b) { B = b; }

		public byte U8 () { return B[P++]; }
		public ushort U16 () { P += 2; return BitConverter.ToUInt16 (B, P - 2); }
		public int I32 () { P += 4; return BitConverter.ToInt32 (B, P - 4); }
		public string Uni (int chars) { P += chars * 2; return Encoding.Unicode.GetString (B, P - chars * 2, chars * 2); }
		public void SkipHeaders () { if (B.Length >= 4) { int n = I32 (); P += n - 4; } }

		public string LoginStr (int at)
		{
			int off = BitConverter.ToUInt16 (B, at), len = BitConverter.ToUInt16 (B, at + 2);
			return Encoding.Unicode.GetString (B, off, len * 2);
		}

		public string LoginPassword ()
		{
			int off = BitConverter.ToUInt16 (B, 44), len = BitConverter.ToUInt16 (B, 46) * 2;
			byte[] p = new byte[len];
			for (int i = 0; i < len; i++)
			{
				int b = B[off + i] ^ 0xA5;
				p[i] = (byte) ((b << 4 | b >> 4) & 0xFF);
			}
			return Encoding.Unicode.GetString (p);
		}

		// One RPC parameter: its value as a .NET object and its declared SQL type name.
		public object Param (out string name, out bool output, out string type)
		{
			name = Uni (U8 ());
			output = (U8 () & 1) != 0;
			byte t = U8 ();
			int fixLen = -1;
			switch (t)
			{
			case 0x30: type = "tinyint"; fixLen = 1; break;
			case 0x32: type = "bit"; fixLen = 1; break;
			case 0x34: type = "smallint"; fixLen = 2; break;
			case 0x38: type = "int"; fixLen = 4; break;
			case 0x7F: type = "bigint"; fixLen = 8; break;
			case 0x3B: type = "real"; fixLen = 4; break;
			case 0x3E: type = "float"; fixLen = 8; break;
			case 0x3D: type = "datetime"; fixLen = 8; break;
			default: type = null; break;
			}
			if (fixLen > 0) return Fixed (t, fixLen);
			switch (t)
			{
			case 0x26: case 0x68: case 0x6D: case 0x6F:
				{
					int max = U8 (), n = U8 ();
					type = t == 0x68 ? "bit" : t == 0x6F ? "datetime" : t == 0x6D ? (max == 4 ? "real" : "float")
						: max == 1 ? "tinyint" : max == 2 ? "smallint" : max == 4 ? "int" : "bigint";
					if (n == 0) return null;
					byte f = t == 0x68 ? (byte) 0x32 : t == 0x6F ? (byte) 0x3D : t == 0x6D ? (n == 4 ? (byte) 0x3B : (byte) 0x3E)
						: n == 1 ? (byte) 0x30 : n == 2 ? (byte) 0x34 : n == 4 ? (byte) 0x38 : (byte) 0x7F;
					return Fixed (f, n);
				}
			case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
				{
					bool uni = t == 0xE7 || t == 0xEF, bin = t == 0xA5 || t == 0xAD;
					int max = U16 ();
					if (!bin) P += 5;
					type = bin ? "varbinary" : "nvarchar";
					byte[] data;
					if (max == 0xFFFF)
					{
						long total = BitConverter.ToInt64 (B, P); P += 8;
						if (total == -1) return null;
						MemoryStream ms = new MemoryStream ();
						for (int n; (n = I32 ()) > 0; P += n) ms.Write (B, P, n);
						data = ms.ToArray ();
					}
					else
					{
						int n = U16 ();
						if (n == 0xFFFF) return null;
						data = new byte[n]; Buffer.BlockCopy (B, P, data, 0, n); P += n;
					}
					return bin ? (object) data : uni ? Encoding.Unicode.GetString (data) : Encoding.Default.GetString (data);
				}
			case 0x63: case 0x23:
				{
					P += 4 + 5;
					type = "nvarchar";
					int n = I32 ();
					if (n < 0) return null;
					P += n;
					return t == 0x63 ? Encoding.Unicode.GetString (B, P - n, n) : Encoding.Default.GetString (B, P - n, n);
				}
			case 0x6A: case 0x6C:
				{
					U8 (); U8 (); int scale = U8 (), n = U8 ();
					// Decimal and numeric parameters come back as a double with type float, unlike
					// SQL Server, which keeps them exact with their precision and scale.
					type = "float";
					if (n == 0) return null;
					bool pos = U8 () == 1;
					decimal m = 0, mul = 1;
					for (int i = 0; i < n - 1; i++, mul *= 256) m += B[P + i] * mul;
					P += n - 1;
					for (int i = 0; i < scale; i++) m /= 10;
					return (double) (pos ? m : -m);
				}
			}
			throw new NotSupportedException ("parameter type 0x" + t.ToString ("X2"));
		}

		object Fixed (byte t, int n)
		{
			P += n;
			int o = P - n;
			switch (t)
			{
			case 0x30: return (long) B[o];
			case 0x32: return (long) (B[o] != 0 ? 1 : 0);
			case 0x34: return (long) BitConverter.ToInt16 (B, o);
			case 0x38: return (long) BitConverter.ToInt32 (B, o);
			case 0x7F: return BitConverter.ToInt64 (B, o);
			case 0x3B: return (double) BitConverter.ToSingle (B, o);
			case 0x3E: return BitConverter.ToDouble (B, o);
			default:
				return new DateTime (1900, 1, 1).AddDays (BitConverter.ToInt32 (B, o))
					.AddTicks ((long) Math.Round (BitConverter.ToUInt32 (B, o + 4) * 100000.0 / 3));
			}
		}
	}
}
