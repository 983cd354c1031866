// Stand-in for Microsoft SQL Server Express (instance SQLEXPRESS and its SQL Browser), for running SOAP3's
// unchanged System.Data.SqlClient code on this machine. It speaks TDS 7.4 on this machine's addresses (so the
// machine's name reaches it, as the program's audit and image databases do), accepts SQL and
// integrated (NTLM/SPNEGO) logins without checking them, and hands the T-SQL it receives to SQLite, one
// database file per database in the data folder, translated only as far as the program's statements need.
// Settings: --port N / SQLSTUB_PORT (TCP, default 14330), --data DIR / SQLSTUB_DATA (default $TMPDIR/sqlserver-standin).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	static class Program
	{
		public static int Port;
		public static string DataDir;
		public static Encoding Ansi;

		static string Setting(string[] args, string sArg, string sEnv, string sDefault)
		{
			int i = Array.IndexOf(args, sArg);
			if (i >= 0 && i + 1 < args.Length) return args[i + 1];
			return Environment.GetEnvironmentVariable(sEnv) ?? sDefault;
		}

		static void Main(string[] args)
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			Ansi = Encoding.GetEncoding(1252);
			Port = int.Parse(Setting(args, "--port", "SQLSTUB_PORT", "14330"));
			DataDir = Path.GetFullPath(Setting(args, "--data", "SQLSTUB_DATA", Path.Combine(Path.GetTempPath(), "sqlserver-standin")));
			Directory.CreateDirectory(DataDir);
			Db.Open("master", true).Dispose();

			foreach (IPAddress a in new[] { IPAddress.Any, IPAddress.IPv6Loopback })
			{
				try
				{
					UdpClient udp = new UdpClient(new IPEndPoint(a, 1434));
					new Thread(() => Browser(udp)) { IsBackground = true }.Start();
				}
				catch (Exception e) { Console.Error.WriteLine("browser " + a + ": " + e.Message); }
				try
				{
					TcpListener l = new TcpListener(a, Port);
					l.Start();
					new Thread(() => { while (true) { TcpClient c = l.AcceptTcpClient(); new Thread(() => new Session(c).Run()) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
				}
				catch (Exception e) { Console.Error.WriteLine("tcp " + a + ": " + e.Message); }
			}
			Console.WriteLine("SQL Server stand-in: tcp " + Port + ", browser udp 1434, data " + DataDir);
			Thread.Sleep(Timeout.Infinite);
		}

		// SQL Browser: a request naming an instance (0x04 + name) gets the TCP port of this server.
		static void Browser(UdpClient udp)
		{
			while (true)
			{
				IPEndPoint from = null;
				byte[] req;
				try { req = udp.Receive(ref from); } catch { continue; }
				if (req.Length == 0 || req[0] > 0x04) continue;
				// The real SQL Browser answers a named request only for an instance that exists.
				// Here any name in a 0x04 request gets this server's port. Requests 0x01 to 0x03
				// are always answered as SQLEXPRESS.
				string sInstance = req[0] == 0x04 ? Encoding.ASCII.GetString(req, 1, req.Length - 1).TrimEnd('\0') : "SQLEXPRESS";
				byte[] body = Encoding.ASCII.GetBytes("ServerName;" + Environment.MachineName + ";InstanceName;" + sInstance +
					";IsClustered;No;Version;16.0.1000.6;tcp;" + Port + ";;");
				byte[] resp = new byte[3 + body.Length];
				resp[0] = 0x05;
				resp[1] = (byte)body.Length;
				resp[2] = (byte)(body.Length >> 8);
				body.CopyTo(resp, 3);
				try { udp.Send(resp, resp.Length, from); } catch { }
			}
		}
	}

	// One SQLite file per database: master.db, ClientData.db, ...
	static class Db
	{
		public static string PathOf(string sName)
		{
			foreach (string f in Directory.GetFiles(Program.DataDir, "*.db"))
				if (string.Equals(Path.GetFileNameWithoutExtension(f), sName, StringComparison.OrdinalIgnoreCase)) return f;
			return null;
		}

		public static List<string> Names()
		{
			return Directory.GetFiles(Program.DataDir, "*.db").Select(f => Path.GetFileNameWithoutExtension(f)).ToList();
		}

		public static SqliteConnection Open(string sName, bool bCreate)
		{
			string sPath = PathOf(sName);
			if (sPath == null)
			{
				if (!bCreate) return null;
				sPath = Path.Combine(Program.DataDir, sName + ".db");
			}
			SqliteConnection c = new SqliteConnection("Data Source=" + sPath + ";Pooling=False;Default Timeout=60");
			c.Open();
			Exec(c, "PRAGMA journal_mode=WAL;" +
				"CREATE TABLE IF NOT EXISTS sys_symmetric_keys (name TEXT, key_guid TEXT, keydata BLOB);" +
				"CREATE TABLE IF NOT EXISTS sys_certificates (name TEXT, subject TEXT);" +
				"CREATE TEMP VIEW IF NOT EXISTS sysobjects AS SELECT name || '' AS name, 'U' AS xtype, 'U' AS type FROM main.sqlite_master " +
				"WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name NOT LIKE 'sys!_%' ESCAPE '!';" +
				"CREATE TEMP VIEW IF NOT EXISTS INFORMATION_SCHEMA_TABLES AS SELECT '" + sName + "' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, " +
				"name || '' AS TABLE_NAME, 'BASE TABLE' AS TABLE_TYPE FROM main.sqlite_master " +
				"WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name NOT LIKE 'sys!_%' ESCAPE '!';" +
				"CREATE TEMP TABLE IF NOT EXISTS sys_databases (name nvarchar(128), database_id int);");
			return c;
		}

		public static void Exec(SqliteConnection c, string sql)
		{
			using (SqliteCommand cmd = c.CreateCommand()) { cmd.CommandText = sql; cmd.ExecuteNonQuery(); }
		}

		public static object Scalar(SqliteConnection c, string sql, params object[] prms)
		{
			using (SqliteCommand cmd = c.CreateCommand())
			{
				cmd.CommandText = sql;
				for (int i = 0; i < prms.Length; i++) cmd.Parameters.AddWithValue("$" + i, prms[i] ?? DBNull.Value);
				return cmd.ExecuteScalar();
			}
		}
	}

	class SqlError : Exception
	{
		public int Number;
		public SqlError(int n, string s) : base(s) { Number = n; }
	}

	// Column of a result set, as TDS describes it.
	class Col
	{
		public enum K { Int, BigInt, Bit, Money, Dec, Float, DateTime, VarChar, NVarChar, Text, VarBin }
		public K Kind;
		public int Len;
		public byte Prec = 18, Scale;
		public string Name, BaseTable, BaseColumn;
		public bool Key, Identity, Nullable = true;
		public bool Fixed { get { return !Nullable && Kind != K.Dec && Kind < K.VarChar; } }

		public static Col FromDecl(string sDecl)
		{
			if (string.IsNullOrEmpty(sDecl)) return null;
			Match m = Regex.Match(sDecl.ToLowerInvariant(), @"^\s*(\w+)\s*(?:\(\s*(-?\d+)\s*(?:,\s*(\d+)\s*)?\))?");
			int n = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
			Col c = new Col();
			switch (m.Groups[1].Value)
			{
				case "int": case "integer": case "smallint": case "tinyint": c.Kind = K.Int; break;
				case "bigint": c.Kind = K.BigInt; break;
				case "bit": c.Kind = K.Bit; break;
				case "money": case "smallmoney": c.Kind = K.Money; break;
				case "decimal": case "numeric":
					c.Kind = K.Dec;
					c.Prec = (byte)(n > 0 ? n : 18);
					c.Scale = (byte)(m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0);
					break;
				case "float": case "real": case "double": c.Kind = K.Float; break;
				case "datetime": case "date": case "smalldatetime": case "datetime2": c.Kind = K.DateTime; break;
				case "varchar": case "char": c.Kind = K.VarChar; c.Len = n > 0 && n <= 8000 ? n : (m.Groups[2].Success ? -1 : 1); break;
				case "nvarchar": case "nchar": c.Kind = K.NVarChar; c.Len = n > 0 && n <= 4000 ? n : (m.Groups[2].Success ? -1 : 1); break;
				case "text": c.Kind = K.Text; break;
				case "ntext": c.Kind = K.NVarChar; c.Len = -1; break;
				case "varbinary": case "image": case "blob": c.Kind = K.VarBin; c.Len = -1; break;
				default: return null;
			}
			return c;
		}

		// Column whose type SQLite does not know (an expression): from the values it holds.
		public static Col FromValues(List<object[]> rows, int i)
		{
			Col c = new Col { Kind = K.Int };
			int nMax = 1;
			foreach (object[] r in rows)
			{
				object v = r[i];
				if (v is long l && (l < int.MinValue || l > int.MaxValue)) c.Kind = K.BigInt;
				else if (v is double) c.Kind = K.Float;
				else if (v is string s) { c.Kind = K.NVarChar; nMax = Math.Max(nMax, s.Length); }
				else if (v is byte[]) { c.Kind = K.VarBin; c.Len = -1; }
				if (c.Kind == K.NVarChar || c.Kind == K.VarBin) break;
			}
			if (c.Kind == K.NVarChar && rows.All(r => !(r[i] is string sd) || Regex.IsMatch(sd, Conv.DateRx)))
				c.Kind = K.DateTime;
			if (c.Kind == K.NVarChar)
				foreach (object[] r in rows) if (r[i] is string s) nMax = Math.Max(nMax, s.Length);
			if (c.Kind == K.NVarChar) c.Len = nMax > 4000 ? -1 : 4000;
			return c;
		}
	}

	// TDS token writer and packet framing.
	class Tds
	{
		public MemoryStream Buf = new MemoryStream();
		public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

		public void B(int b) { Buf.WriteByte((byte)b); }
		public void U16(int v) { B(v); B(v >> 8); }
		public void I32(int v) { U16(v); U16(v >> 16); }
		public void I64(long v) { I32((int)v); I32((int)(v >> 32)); }
		public void Bytes(byte[] b) { Buf.Write(b, 0, b.Length); }
		public void BVarChar(string s) { B(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
		public void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

		// Token with a 2-byte length: the body is written by fill.
		public void Token(int type, Action<Tds> fill)
		{
			Tds t = new Tds();
			fill(t);
			B(type);
			U16((int)t.Buf.Length);
			Bytes(t.Buf.ToArray());
		}

		public void EnvChange(int type, string sNew, string sOld)
		{
			Token(0xE3, t => { t.B(type); t.BVarChar(sNew); t.BVarChar(sOld); });
		}

		public void Message(int token, int number, int cls, string sText)
		{
			Token(token, t => { t.I32(number); t.B(1); t.B(cls); t.UsVarChar(sText); t.BVarChar("SQLEXPRESS"); t.BVarChar(""); t.I32(1); });
		}

		public void Done(int token, int status, int curCmd, long count)
		{
			B(token); U16(status); U16(curCmd); I64(count);
		}

		public void Send(Stream s, int type, int nPacket)
		{
			byte[] all = Buf.ToArray();
			int nBody = nPacket - 8, id = 1, pos = 0;
			do
			{
				int n = Math.Min(nBody, all.Length - pos);
				byte[] p = new byte[n + 8];
				p[0] = (byte)type;
				p[1] = (byte)(pos + n >= all.Length ? 1 : 0);
				p[2] = (byte)((n + 8) >> 8);
				p[3] = (byte)(n + 8);
				p[6] = (byte)id++;
				Array.Copy(all, pos, p, 8, n);
				s.Write(p, 0, p.Length);
				pos += n;
			} while (pos < all.Length);
			s.Flush();
			Buf = new MemoryStream();
		}

		public void ColMetaData(List<Col> cols)
		{
			B(0x81);
			U16(cols.Count);
			foreach (Col c in cols)
			{
				I32(0);
				U16((c.Nullable ? 0x01 : 0) | (c.BaseTable != null && !c.Identity ? 0x08 : 0) | (c.Identity ? 0x10 : 0) | (c.Key ? 0x4000 : 0));
				switch (c.Kind)
				{
					case Col.K.Int: if (c.Fixed) B(0x38); else { B(0x26); B(4); } break;
					case Col.K.BigInt: if (c.Fixed) B(0x7F); else { B(0x26); B(8); } break;
					case Col.K.Bit: if (c.Fixed) B(0x32); else { B(0x68); B(1); } break;
					case Col.K.Money: if (c.Fixed) B(0x3C); else { B(0x6E); B(8); } break;
					case Col.K.Dec: B(0x6A); B(17); B(c.Prec); B(c.Scale); break;
					case Col.K.Float: if (c.Fixed) B(0x3E); else { B(0x6D); B(8); } break;
					case Col.K.DateTime: if (c.Fixed) B(0x3D); else { B(0x6F); B(8); } break;
					case Col.K.VarChar: B(0xA7); U16(c.Len < 0 ? 0xFFFF : c.Len); Bytes(Collation); break;
					case Col.K.NVarChar: B(0xE7); U16(c.Len < 0 ? 0xFFFF : c.Len * 2); Bytes(Collation); break;
					case Col.K.VarBin: B(0xA5); U16(0xFFFF); break;
					case Col.K.Text: B(0x23); I32(int.MaxValue); Bytes(Collation); B(1); UsVarChar(c.BaseTable ?? ""); break;
				}
				BVarChar(c.Name);
			}
		}

		// TABNAME and COLINFO, the key and base-table information of browse mode.
		public void BrowseInfo(List<Col> cols)
		{
			List<string> tables = cols.Where(c => c.BaseTable != null).Select(c => c.BaseTable).Distinct().ToList();
			Token(0xA4, t => { foreach (string s in tables) { t.B(1); t.UsVarChar(s); } });
			Token(0xA5, t =>
			{
				for (int i = 0; i < cols.Count; i++)
				{
					Col c = cols[i];
					bool bDiff = c.BaseColumn != null && c.BaseColumn != c.Name;
					t.B(i + 1);
					t.B(c.BaseTable == null ? 0 : tables.IndexOf(c.BaseTable) + 1);
					t.B((c.BaseTable == null ? 0x04 : 0) | (c.Key ? 0x08 : 0) | (bDiff ? 0x20 : 0));
					if (bDiff) t.BVarChar(c.BaseColumn);
				}
			});
		}

		void Plp(byte[] b)
		{
			if (b == null) { I64(-1); return; }
			I64(b.Length);
			if (b.Length > 0) { I32(b.Length); Bytes(b); }
			I32(0);
		}

		// A NOT NULL column of a fixed-size type goes as that type, without a length byte.
		void Len(Col c, int n) { if (!c.Fixed) B(n); }

		public void Row(List<Col> cols, object[] vals)
		{
			B(0xD1);
			for (int i = 0; i < cols.Count; i++)
			{
				Col c = cols[i];
				object v = Conv.To(c.Kind, vals[i]);
				switch (c.Kind)
				{
					case Col.K.Int: if (v == null) B(0); else { Len(c, 4); I32((int)(long)v); } break;
					case Col.K.BigInt: if (v == null) B(0); else { Len(c, 8); I64((long)v); } break;
					case Col.K.Bit: if (v == null) B(0); else { Len(c, 1); B((bool)v ? 1 : 0); } break;
					case Col.K.Float: if (v == null) B(0); else { Len(c, 8); I64(BitConverter.DoubleToInt64Bits((double)v)); } break;
					case Col.K.Money:
						if (v == null) B(0);
						else { long m = (long)decimal.Round((decimal)v * 10000m); Len(c, 8); I32((int)(m >> 32)); I32((int)m); }
						break;
					case Col.K.Dec:
						if (v == null) B(0);
						else
						{
							decimal d = (decimal)v;
							decimal u = decimal.Truncate(decimal.Round(Math.Abs(d), c.Scale) * (decimal)Math.Pow(10, c.Scale));
							int[] bits = decimal.GetBits(u);
							B(17); B(d < 0 ? 0 : 1); I32(bits[0]); I32(bits[1]); I32(bits[2]); I32(0);
						}
						break;
					case Col.K.DateTime:
						if (v == null) B(0);
						else
						{
							DateTime t = (DateTime)v;
							Len(c, 8); I32((t.Date - new DateTime(1900, 1, 1)).Days); I32((int)Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3));
						}
						break;
					case Col.K.VarChar: case Col.K.NVarChar: case Col.K.VarBin:
						byte[] b = v == null ? null : v is byte[] ? (byte[])v : c.Kind == Col.K.NVarChar ? Encoding.Unicode.GetBytes((string)v) : Program.Ansi.GetBytes((string)v);
						if (c.Len < 0) Plp(b);
						else if (b == null) U16(0xFFFF);
						else { U16(b.Length); Bytes(b); }
						break;
					case Col.K.Text:
						if (v == null) B(0);
						else
						{
							byte[] t = v is byte[] ? (byte[])v : Program.Ansi.GetBytes((string)v);
							B(16); Bytes(new byte[16]); Bytes(new byte[8]); I32(t.Length); Bytes(t);
						}
						break;
				}
			}
		}
	}

	// Value conversions between SQLite storage and SQL Server types.
	static class Conv
	{
		static readonly CultureInfo US = CultureInfo.GetCultureInfo("en-US");
		public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff", DateRx = @"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}\.\d{3}$";

		public static bool TryDate(string s, out DateTime d)
		{
			return DateTime.TryParse(s, US, DateTimeStyles.AllowWhiteSpaces, out d) || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d);
		}

		public static string Text(object v)
		{
			if (v == null || v is DBNull) return null;
			if (v is byte[] b) return Program.Ansi.GetString(b);
			if (v is double d) return d.ToString(CultureInfo.InvariantCulture);
			return Convert.ToString(v, CultureInfo.InvariantCulture);
		}

		public static object To(Col.K k, object v)
		{
			if (v == null || v is DBNull) return null;
			try
			{
				switch (k)
				{
					case Col.K.Int: case Col.K.BigInt:
						if (v is string si) { si = si.Trim(); if (si.Length == 0) return null; return (long)double.Parse(si, CultureInfo.InvariantCulture); }
						return Convert.ToInt64(v, CultureInfo.InvariantCulture);
					case Col.K.Bit:
						if (v is string sb) { sb = sb.Trim().ToLowerInvariant(); return sb == "true" || sb == "1" ? true : sb == "false" || sb == "0" ? (object)false : null; }
						return Convert.ToDouble(v) != 0;
					case Col.K.Float: return Convert.ToDouble(v, CultureInfo.InvariantCulture);
					case Col.K.Money: case Col.K.Dec:
						if (v is string sm && sm.Trim().Length == 0) return null;
						return Convert.ToDecimal(v, CultureInfo.InvariantCulture);
					case Col.K.DateTime:
						return v is string sd && TryDate(sd, out DateTime d) ? (object)d : null;
					case Col.K.VarBin: return v is byte[] ? v : Program.Ansi.GetBytes(Text(v));
					default: return v is byte[] ? v : Text(v);
				}
			}
			catch (Exception) { return null; }
		}

		// A value to store or bind in SQLite.
		public static object ToDb(object v)
		{
			if (v == null || v is DBNull) return DBNull.Value;
			if (v is DateTime d) return d.ToString(DateFormat, CultureInfo.InvariantCulture);
			if (v is bool b) return b ? "True" : "False";
			// SQL Server's decimal keeps every digit up to its precision. Here decimals are stored
			// as SQLite doubles, so digits beyond double precision are lost before they reach the
			// file.
			if (v is decimal m) return (double)m;
			return v;
		}
	}

	// Translation of the program's T-SQL into SQLite.
	static class Sql
	{
		static readonly Regex rxDateLiteral = new Regex(@"^(\d{1,2}/\d{1,2}/\d{4}|\d{4}-\d{2}-\d{2})([ T]\d{1,2}:\d{2}(:\d{2}(\.\d+)?)?(\s*[AaPp][Mm])?)?$");

		// Splits into code and string-literal parts; literals keep their quotes.
		public static List<string> Parts(string s)
		{
			List<string> parts = new List<string>();
			int start = 0, i = 0;
			while (i < s.Length)
			{
				if (s[i] == '\'')
				{
					parts.Add(s.Substring(start, i - start));
					int j = i + 1;
					while (j < s.Length && (s[j] != '\'' || (j + 1 < s.Length && s[j + 1] == '\''))) j += s[j] == '\'' ? 2 : 1;
					j = Math.Min(j + 1, s.Length);
					parts.Add(s.Substring(i, j - i));
					start = i = j;
				}
				else i++;
			}
			parts.Add(s.Substring(start));
			return parts;
		}

		public static string Translate(string sql)
		{
			List<string> parts = Parts(sql);
			bool bDdl = Regex.IsMatch(sql, @"^\s*(CREATE|ALTER)\s+TABLE\b", RegexOptions.IgnoreCase);
			bool bIdentity = bDdl && Regex.IsMatch(sql, @"\bIDENTITY\s*\(", RegexOptions.IgnoreCase);
			StringBuilder sb = new StringBuilder();
			for (int p = 0; p < parts.Count; p++)
			{
				string s = parts[p];
				if (p % 2 == 1)
				{
					string sInner = s.Length >= 2 ? s.Substring(1, s.Length - 2).Replace("''", "'") : "";
					if (rxDateLiteral.IsMatch(sInner.Trim()) && Conv.TryDate(sInner, out DateTime d))
						s = "'" + d.ToString(Conv.DateFormat, CultureInfo.InvariantCulture) + "'";
					sb.Append(s);
					continue;
				}
				if (p + 1 < parts.Count) s = Regex.Replace(s, @"\bN$", "");
				s = Regex.Replace(s, @"\[([^\]]*)\]", "\"$1\"");
				s = Regex.Replace(s, @"\b(dbo|""dbo"")\.", "", RegexOptions.IgnoreCase);
				s = Regex.Replace(s, @"\bsys\.(symmetric_keys|certificates|databases)\b", "sys_$1", RegexOptions.IgnoreCase);
				s = Regex.Replace(s, @"\bINFORMATION_SCHEMA\.TABLES\b", "INFORMATION_SCHEMA_TABLES", RegexOptions.IgnoreCase);
				s = Regex.Replace(s, @"\bCONVERT\s*\(\s*(\w+)\s*(\(\s*\w+\s*\))?\s*,", "tsql_convert('$1',", RegexOptions.IgnoreCase);
				if (bDdl)
				{
					s = Regex.Replace(s, @"\(\s*MAX\s*\)", "(-1)", RegexOptions.IgnoreCase);
					if (bIdentity)
					{
						// The IDENTITY seed and increment are dropped. SQLite's AUTOINCREMENT then
						// numbers rows from 1 by 1, while SQL Server follows the declared
						// IDENTITY(seed, increment).
						s = Regex.Replace(s, @"(\w+)\s+int\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", "$1 INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
						s = Regex.Replace(s, @",?\s*PRIMARY\s+KEY\s*\(\s*\w+\s*\)", "", RegexOptions.IgnoreCase);
					}
					// SQL Server's default collation ignores case.
					s = Regex.Replace(s, @"\b(n?varchar|n?char|n?text|bit)\b(\s*\(\s*-?\d+\s*\))?", "$0 COLLATE NOCASE", RegexOptions.IgnoreCase);
				}
				sb.Append(s);
			}
			string r = sb.ToString().Trim().TrimEnd(';');
			Match m = Regex.Match(r, @"^SELECT\s+(DISTINCT\s+)?TOP\s*(\(\s*(\d+)\s*\)|(\d+))\s*", RegexOptions.IgnoreCase);
			if (m.Success)
				r = "SELECT " + m.Groups[1].Value + r.Substring(m.Length) + " LIMIT " + (m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value);
			r = Regex.Replace(r, @"^DELETE\s+(?!FROM\b)", "DELETE FROM ", RegexOptions.IgnoreCase);
			return r;
		}

		// Length of the statement at pos: up to a ';' outside quotes and parentheses, or up to the SET
		// options SqlClient appends without a separator.
		public static int StatementEnd(string s, int pos)
		{
			int depth = 0;
			for (int i = pos; i < s.Length; i++)
			{
				char ch = s[i];
				if (ch == '\'') { i++; while (i < s.Length && (s[i] != '\'' || (i + 1 < s.Length && s[i + 1] == '\''))) i += s[i] == '\'' ? 2 : 1; }
				else if (ch == '[') { while (i < s.Length && s[i] != ']') i++; }
				else if (ch == '(') depth++;
				else if (ch == ')') depth--;
				else if (ch == ';' && depth <= 0) return i;
				else if (depth <= 0 && i > pos && char.IsWhiteSpace(s[i - 1]) && Regex.IsMatch(s.Substring(i, Math.Min(40, s.Length - i)), @"^SET\s+(FMTONLY|NO_BROWSETABLE)\b", RegexOptions.IgnoreCase))
					return i;
			}
			return s.Length;
		}

		public static int GroupEnd(string s, int i)
		{
			int depth = 0;
			for (; i < s.Length; i++)
			{
				if (s[i] == '\'') { i++; while (i < s.Length && (s[i] != '\'' || (i + 1 < s.Length && s[i + 1] == '\''))) i += s[i] == '\'' ? 2 : 1; }
				else if (s[i] == '(') depth++;
				else if (s[i] == ')' && --depth == 0) return i + 1;
			}
			return s.Length;
		}

		public static string Word(string s, int pos)
		{
			Match m = Regex.Match(s.Substring(pos), @"^\w+");
			return m.Value.ToUpperInvariant();
		}

		public static int SkipSpace(string s, int pos)
		{
			while (pos < s.Length && (char.IsWhiteSpace(s[pos]) || s[pos] == ';')) pos++;
			return pos;
		}
	}

	class Session
	{
		TcpClient client;
		Stream net;
		int nPacket = 4096;
		string sLoginDb = "master", sDb = "master";
		SqliteConnection conn;
		bool bFmtOnly, bBrowse, bInProc, bFailed;
		Dictionary<string, byte[]> openKeys = new Dictionary<string, byte[]>();
		Tds o = new Tds();

		public Session(TcpClient c) { client = c; net = c.GetStream(); }

		byte[] ReadExact(int n)
		{
			byte[] b = new byte[n];
			int got = 0;
			while (got < n)
			{
				int r = net.Read(b, got, n - got);
				if (r <= 0) return null;
				got += r;
			}
			return b;
		}

		bool ReadMessage(out int type, out int status, out byte[] data)
		{
			MemoryStream ms = new MemoryStream();
			type = status = 0;
			data = null;
			bool bFirst = true;
			while (true)
			{
				byte[] h = ReadExact(8);
				if (h == null) return false;
				if (bFirst) { type = h[0]; status = h[1]; bFirst = false; }
				byte[] body = ReadExact(((h[2] << 8) | h[3]) - 8);
				if (body == null) return false;
				ms.Write(body, 0, body.Length);
				if ((h[1] & 1) != 0) break;
			}
			data = ms.ToArray();
			return true;
		}

		public void Run()
		{
			try
			{
				while (ReadMessage(out int type, out int status, out byte[] data))
				{
					if ((status & 0x18) != 0) Reset();
					switch (type)
					{
						case 0x12: PreLogin(); break;
						case 0x10: if (!Login(data)) return; break;
						case 0x01: Batch(data); break;
						case 0x03: Rpc(data); break;
						case 0x06: o.Done(0xFD, 0x20, 0, 0); o.Send(net, 4, nPacket); break;
						// Any other packet type, such as a transaction manager request, gets a
						// bare DONE. None of the work or environment changes SQL Server would
						// perform or report for it takes place.
						default: o.Done(0xFD, 0, 0, 0); o.Send(net, 4, nPacket); break;
					}
				}
			}
			catch (Exception e) { Console.Error.WriteLine("session: " + e.Message); }
			finally { conn?.Dispose(); client.Close(); }
		}

		void Reset()
		{
			openKeys.Clear();
			bFmtOnly = bBrowse = false;
			if (!string.Equals(sDb, sLoginDb, StringComparison.OrdinalIgnoreCase)) UseDb(sLoginDb, false);
		}

		void PreLogin()
		{
			// VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS
			byte[] opts = { 0, 1, 2, 3, 4 };
			byte[][] vals = { new byte[] { 16, 0, 0x03, 0xE8, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
			int off = opts.Length * 5 + 1;
			for (int i = 0; i < opts.Length; i++)
			{
				o.B(opts[i]); o.B(off >> 8); o.B(off); o.B(0); o.B(vals[i].Length);
				off += vals[i].Length;
			}
			o.B(0xFF);
			foreach (byte[] v in vals) o.Bytes(v);
			o.Send(net, 4, nPacket);
		}

		bool Login(byte[] d)
		{
			nPacket = Math.Max(512, Math.Min(32767, BitConverter.ToInt32(d, 8)));
			// SQL Server grants the client's packet size anywhere from 512 bytes up. Here a
			// requested size below 4096 is raised to 4096, and that size is what the ENVCHANGE
			// then reports.
			if (nPacket < 4096) nPacket = 4096;
			int nDbOff = BitConverter.ToUInt16(d, 68), nDbLen = BitConverter.ToUInt16(d, 70);
			int nSspiOff = BitConverter.ToUInt16(d, 78), nSspiLen = BitConverter.ToUInt16(d, 80);
			string sDatabase = Encoding.Unicode.GetString(d, nDbOff, nDbLen * 2);
			if (nSspiLen > 0)
			{
				byte[] tok = new byte[nSspiLen];
				Array.Copy(d, nSspiOff, tok, 0, nSspiLen);
				byte[] reply = Ntlm.Reply(tok);
				o.B(0xED); o.U16(reply.Length); o.Bytes(reply);
				o.Send(net, 4, nPacket);
				// the client's answer (packet type 0x11) completes the handshake; it is not checked
				if (!ReadMessage(out int t, out int s, out byte[] a)) return false;
			}
			string sName = sDatabase.Length > 0 ? sDatabase : "master";
			Console.WriteLine("login " + (nSspiLen > 0 ? "integrated" : "sql") + ", database " + sName);
			if (Db.PathOf(sName) == null)
			{
				o.Message(0xAA, 4060, 11, "Cannot open database \"" + sName + "\" requested by the login. The login failed.");
				o.Done(0xFD, 0x02, 0, 0);
				o.Send(net, 4, nPacket);
				return false;
			}
			sLoginDb = Path.GetFileNameWithoutExtension(Db.PathOf(sName));
			UseDb(sLoginDb, true);
			o.EnvChange(2, "us_english", "");
			o.EnvChange(4, nPacket.ToString(), "4096");
			o.Token(0xE3, t => { t.B(7); t.B(5); t.Bytes(Tds.Collation); t.B(0); });
			o.Token(0xAD, t =>
			{
				t.B(1); t.B(0x74); t.B(0); t.B(0); t.B(4);
				t.BVarChar("Microsoft SQL Server"); t.B(16); t.B(0); t.B(0x03); t.B(0xE8);
			});
			o.Done(0xFD, 0, 0, 0);
			o.Send(net, 4, nPacket);
			return true;
		}

		void UseDb(string sName, bool bReport)
		{
			string sPath = Db.PathOf(sName);
			if (sPath == null)
				throw new SqlError(911, "Database '" + sName + "' does not exist. Make sure that the name is entered correctly.");
			string sOld = sDb;
			conn?.Dispose();
			sDb = Path.GetFileNameWithoutExtension(sPath);
			conn = Db.Open(sDb, false);
			conn.CreateFunction<string, object, object>("tsql_convert", (t, v) => Convert(t, v));
			conn.CreateFunction<object, object>("len", v => v == null || v is DBNull ? null : (object)(long)Conv.Text(v).TrimEnd(' ').Length);
			conn.CreateFunction<object, object>("Key_GUID", v => Db.Scalar(conn, "SELECT key_guid FROM sys_symmetric_keys WHERE name = $0", Conv.Text(v)));
			conn.CreateFunction<object, object, object>("EncryptByKey", (g, v) => Encrypt(Conv.Text(g), v));
			conn.CreateFunction<object, object>("DecryptByKey", v => Decrypt(v));
			conn.CreateFunction<object>("getdate", () => DateTime.Now.ToString(Conv.DateFormat, CultureInfo.InvariantCulture));
			if (bReport)
			{
				o.EnvChange(1, sDb, sOld);
				o.Message(0xAB, 5701, 0, "Changed database context to '" + sDb + "'.");
			}
		}

		static object Convert(string sType, object v)
		{
			if (v == null || v is DBNull) return null;
			Col c = Col.FromDecl(sType);
			if (c == null) return v;
			switch (c.Kind)
			{
				case Col.K.DateTime: return v is string s && Conv.TryDate(s, out DateTime d) ? d.ToString(Conv.DateFormat, CultureInfo.InvariantCulture) : null;
				case Col.K.VarBin: return Conv.To(c.Kind, v);
				case Col.K.VarChar: case Col.K.NVarChar: case Col.K.Text:
					if (v is string sv && Conv.TryDate(sv, out DateTime d2) && Regex.IsMatch(sv, Conv.DateRx))
						return d2.ToString("MMM d yyyy h:mmtt", CultureInfo.InvariantCulture);
					return Conv.Text(v);
				default: return Conv.ToDb(Conv.To(c.Kind, v));
			}
		}

		// EncryptByKey: 16-byte key GUID, 16-byte IV, AES-256-CBC of the value's bytes.
		object Encrypt(string sGuid, object v)
		{
			// SQL Server's EncryptByKey output also carries a version field and an inner header
			// around the data. Values encrypted here and values encrypted by SQL Server cannot be
			// decrypted by the other.
			if (sGuid == null || v == null || v is DBNull || !openKeys.TryGetValue(sGuid, out byte[] key)) return null;
			byte[] plain = v is byte[] b ? b : Program.Ansi.GetBytes(Conv.Text(v));
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				aes.GenerateIV();
				byte[] enc = aes.EncryptCbc(plain, aes.IV);
				return new Guid(sGuid).ToByteArray().Concat(aes.IV).Concat(enc).ToArray();
			}
		}

		object Decrypt(object v)
		{
			byte[] b = v as byte[] ?? (v is string s ? Program.Ansi.GetBytes(s) : null);
			if (b == null || b.Length < 48) return null;
			string sGuid = new Guid(b.Take(16).ToArray()).ToString();
			if (!openKeys.TryGetValue(sGuid, out byte[] key)) return null;
			try
			{
				using (Aes aes = Aes.Create())
				{
					aes.Key = key;
					return aes.DecryptCbc(b.Skip(32).ToArray(), b.Skip(16).Take(16).ToArray());
				}
			}
			catch (CryptographicException) { return null; }
		}

		void Batch(byte[] d)
		{
			int nHeaders = BitConverter.ToInt32(d, 0);
			string sql = Encoding.Unicode.GetString(d, nHeaders, d.Length - nHeaders);
			bInProc = false;
			Run(sql, null);
			o.Done(0xFD, bFailed ? 0x02 : 0, 0, 0);
			o.Send(net, 4, nPacket);
		}

		void Rpc(byte[] d)
		{
			int pos = BitConverter.ToInt32(d, 0);
			int nLen = BitConverter.ToUInt16(d, pos); pos += 2;
			string sProc;
			if (nLen == 0xFFFF) { sProc = BitConverter.ToUInt16(d, pos) == 10 ? "sp_executesql" : "proc" + BitConverter.ToUInt16(d, pos); pos += 2; }
			else { sProc = Encoding.Unicode.GetString(d, pos, nLen * 2); pos += nLen * 2; }
			pos += 2;
			List<KeyValuePair<string, object>> prms = new List<KeyValuePair<string, object>>();
			while (pos < d.Length && d[pos] != 0x80 && d[pos] != 0xFF)
			{
				int n = d[pos++];
				string sName = Encoding.Unicode.GetString(d, pos, n * 2); pos += n * 2;
				// The status byte is skipped, so OUTPUT parameters are never sent back. SQL Server
				// would return them after sp_executesql.
				pos++;
				prms.Add(new KeyValuePair<string, object>(sName, Param.Read(d, ref pos)));
			}
			bInProc = true;
			if (sProc.ToLowerInvariant().EndsWith("sp_executesql") && prms.Count > 0)
			{
				Dictionary<string, object> values = new Dictionary<string, object>();
				for (int i = 2; i < prms.Count; i++) values[prms[i].Key] = prms[i].Value;
				Run(Conv.Text(prms[0].Value), values);
			}
			else Fail(new SqlError(2812, "Could not find stored procedure '" + sProc + "'."));
			o.B(0x79); o.I32(0);
			o.Done(0xFE, bFailed ? 0x02 : 0, 0, 0);
			o.Send(net, 4, nPacket);
		}

		void Fail(Exception e)
		{
			bFailed = true;
			int n = e is SqlError se ? se.Number : 0;
			string s = e.Message;
			Match m;
			if (n == 0)
			{
				n = 50000;
				if ((m = Regex.Match(s, @"no such table: (?:\w+\.)?([\w.]+)")).Success) { n = 208; s = "Invalid object name '" + m.Groups[1].Value + "'."; }
				else if ((m = Regex.Match(s, @"no such column: ([\w.]+)")).Success) { n = 207; s = "Invalid column name '" + m.Groups[1].Value + "'."; }
				else if ((m = Regex.Match(s, @"table ""?(\w+)""? already exists")).Success) { n = 2714; s = "There is already an object named '" + m.Groups[1].Value + "' in the database."; }
				else if ((m = Regex.Match(s, @"duplicate column name: (\w+)")).Success) { n = 2705; s = "Column names in each table must be unique. Column name '" + m.Groups[1].Value + "' is specified more than once."; }
				else if ((m = Regex.Match(s, @"UNIQUE constraint failed: (\w+)")).Success) { n = 2627; s = "Violation of UNIQUE KEY constraint. Cannot insert duplicate key in object 'dbo." + m.Groups[1].Value + "'."; }
				else if (e is SqliteException) s = Regex.Replace(s, @"^SQLite Error \d+: '(.*)'\.$", "$1");
			}
			Console.WriteLine("error " + n + ": " + s);
			o.Message(0xAA, n, 16, s);
			o.Done(bInProc ? 0xFF : 0xFD, 0x02 | 0x01, 0, 0);
		}

		void Run(string sql, Dictionary<string, object> prms)
		{
			bFailed = false;
			try { Block(sql, prms); }
			catch (Exception e) { Fail(e); }
		}

		void Done(int curCmd, long count)
		{
			o.Done(bInProc ? 0xFF : 0xFD, 0x01 | (count >= 0 ? 0x10 : 0), curCmd, Math.Max(0, count));
		}

		void Block(string sql, Dictionary<string, object> prms)
		{
			int pos = 0;
			while ((pos = Sql.SkipSpace(sql, pos)) < sql.Length)
			{
				string w = Sql.Word(sql, pos);
				if (w == "IF")
				{
					pos += 2;
					int start = pos;
					while (true)
					{
						pos = Sql.SkipSpace(sql, pos);
						if (Sql.Word(sql, pos) == "NOT") pos = Sql.SkipSpace(sql, pos + 3);
						if (Sql.Word(sql, pos) == "EXISTS") pos = Sql.SkipSpace(sql, pos + 6);
						pos = Sql.GroupEnd(sql, pos);
						int next = Sql.SkipSpace(sql, pos);
						string w2 = Sql.Word(sql, next);
						if (w2 != "AND" && w2 != "OR") break;
						pos = next + w2.Length;
					}
					string sCond = sql.Substring(start, pos - start);
					string sBody = Body(sql, ref pos);
					string sElse = null;
					int e = Sql.SkipSpace(sql, pos);
					if (Sql.Word(sql, e) == "ELSE") { pos = e + 4; sElse = Body(sql, ref pos); }
					bool bTrue = System.Convert.ToInt64(Query1("SELECT CASE WHEN " + Sql.Translate(sCond) + " THEN 1 ELSE 0 END", prms)) == 1;
					if (bTrue) Block(sBody, prms);
					else if (sElse != null) Block(sElse, prms);
				}
				else if (w == "BEGIN" && !Regex.IsMatch(sql.Substring(pos), @"^BEGIN\s+TRAN", RegexOptions.IgnoreCase))
					Block(Body(sql, ref pos), prms);
				else
				{
					int end = Sql.StatementEnd(sql, pos);
					Statement(sql.Substring(pos, end - pos).Trim(), prms);
					pos = end;
				}
			}
		}

		// The statement or BEGIN...END block at pos.
		string Body(string sql, ref int pos)
		{
			pos = Sql.SkipSpace(sql, pos);
			if (Sql.Word(sql, pos) != "BEGIN")
			{
				int end = Sql.StatementEnd(sql, pos);
				string s = sql.Substring(pos, end - pos);
				pos = end;
				return s;
			}
			int depth = 0, i = pos;
			foreach (Match m in Regex.Matches(sql.Substring(pos), @"'(?:[^']|'')*'|\b(BEGIN|END)\b", RegexOptions.IgnoreCase))
			{
				if (!m.Groups[1].Success) continue;
				depth += m.Value.ToUpperInvariant() == "BEGIN" ? 1 : -1;
				if (depth == 0) { i = pos + m.Index; break; }
			}
			string sBody = sql.Substring(pos + 5, Math.Max(0, i - pos - 5));
			pos = Math.Min(sql.Length, i + 3);
			return sBody;
		}

		object Query1(string sql, Dictionary<string, object> prms)
		{
			using (SqliteCommand cmd = Command(sql, prms)) return cmd.ExecuteScalar();
		}

		SqliteCommand Command(string sql, Dictionary<string, object> prms)
		{
			if (Regex.IsMatch(sql, @"\bsys_databases\b", RegexOptions.IgnoreCase))
			{
				Db.Exec(conn, "DELETE FROM temp.sys_databases");
				int i = 1;
				// database_id here is each file's position in the data folder listing, not the
				// fixed ids SQL Server gives its system databases.
				foreach (string s in Db.Names()) Db.Scalar(conn, "INSERT INTO temp.sys_databases VALUES ($0, $1)", s, i++);
			}
			SqliteCommand cmd = conn.CreateCommand();
			cmd.CommandText = sql;
			if (prms != null)
				foreach (KeyValuePair<string, object> p in prms)
					if (sql.IndexOf(p.Key, StringComparison.OrdinalIgnoreCase) >= 0) cmd.Parameters.AddWithValue(p.Key, Conv.ToDb(p.Value));
			return cmd;
		}

		static string Name(string s) { return s.Trim().Trim('[', ']', '"'); }

		void Statement(string s, Dictionary<string, object> prms)
		{
			if (s.Length == 0) return;
			Match m;
			if ((m = Regex.Match(s, @"^SET\s+(FMTONLY|NO_BROWSETABLE)\s+(ON|OFF)", RegexOptions.IgnoreCase)).Success)
			{
				bool bOn = m.Groups[2].Value.ToUpperInvariant() == "ON";
				if (m.Groups[1].Value.ToUpperInvariant() == "FMTONLY") bFmtOnly = bOn; else bBrowse = bOn;
				return;
			}
			// Unlike SQL Server, transaction statements do nothing, so ROLLBACK undoes no change.
			// PRINT sends no message, and every SET except FMTONLY and NO_BROWSETABLE is ignored.
			// For example, row counts are still reported under SET NOCOUNT ON.
			if (Regex.IsMatch(s, @"^(SET|BEGIN\s+TRAN|COMMIT|ROLLBACK|PRINT)\b", RegexOptions.IgnoreCase)) { Done(0, -1); return; }
			if ((m = Regex.Match(s, @"^USE\s+(\S+)$", RegexOptions.IgnoreCase)).Success) { UseDb(Name(m.Groups[1].Value), true); Done(0, -1); return; }
			if (bFmtOnly && !Regex.IsMatch(s, @"^SELECT\b", RegexOptions.IgnoreCase)) { Done(0, -1); return; }
			if ((m = Regex.Match(s, @"^CREATE\s+DATABASE\s+(\S+)$", RegexOptions.IgnoreCase)).Success)
			{
				string sName = Name(m.Groups[1].Value);
				if (Db.PathOf(sName) != null) throw new SqlError(1801, "Database '" + sName + "' already exists. Choose a different database name.");
				Db.Open(sName, true).Dispose();
				Done(0, -1);
				return;
			}
			if ((m = Regex.Match(s, @"^DROP\s+DATABASE\s+(\S+)$", RegexOptions.IgnoreCase)).Success)
			{
				string sName = Name(m.Groups[1].Value), sPath = Db.PathOf(sName);
				if (sPath == null) throw new SqlError(3701, "Cannot drop the database '" + sName + "', because it does not exist or you do not have permission.");
				// SQL Server refuses to drop a database that is in use. Here the files are deleted
				// without that check.
				foreach (string sFile in new[] { sPath, sPath + "-wal", sPath + "-shm" }) File.Delete(sFile);
				Done(0, -1);
				return;
			}
			if ((m = Regex.Match(s, @"^BACKUP\s+DATABASE\s+(\S+)\s+TO\s+DISK\s*=\s*N?'((?:[^']|'')*)'", RegexOptions.IgnoreCase)).Success)
			{
				string sName = Name(m.Groups[1].Value).Replace("]]", "]"), sFile = m.Groups[2].Value.Replace("''", "'");
				if (Db.PathOf(sName) == null) throw new SqlError(911, "Database '" + sName + "' does not exist. Make sure that the name is entered correctly.");
				using (SqliteConnection c = Db.Open(sName, false))
				{
					if (File.Exists(sFile)) File.Delete(sFile);
					// BACKUP writes a copy of the SQLite file, not a SQL Server backup set, so SQL
					// Server's RESTORE cannot read it.
					Db.Scalar(c, "VACUUM INTO $0", sFile);
				}
				o.Message(0xAB, 3014, 0, "BACKUP DATABASE successfully processed.");
				Done(0, -1);
				return;
			}
			if (Keys(s)) { Done(0, -1); return; }

			using (SqliteCommand cmd = Command(Sql.Translate(s), prms))
			using (SqliteDataReader r = cmd.ExecuteReader())
			{
				if (r.FieldCount == 0)
				{
					bool bCount = Regex.IsMatch(s, @"^(INSERT|UPDATE|DELETE)\b", RegexOptions.IgnoreCase);
					Done(0, bCount ? r.RecordsAffected : -1);
					return;
				}
				DataTable schema = r.GetSchemaTable();
				List<object[]> rows = new List<object[]>();
				while (!bFmtOnly && r.Read())
				{
					object[] v = new object[r.FieldCount];
					r.GetValues(v);
					rows.Add(v);
				}
				List<Col> cols = new List<Col>();
				for (int i = 0; i < r.FieldCount; i++)
				{
					DataRow sr = schema.Rows[i];
					string sTable = sr["BaseTableName"] as string;
					Col c = null;
					if (!string.IsNullOrEmpty(sTable) && !sTable.StartsWith("sqlite_"))
					{
						c = Col.FromDecl(DeclaredType(sTable, sr["BaseColumnName"] as string));
						if (c != null)
						{
							c.BaseTable = sTable;
							c.BaseColumn = sr["BaseColumnName"] as string;
							c.Key = sr["IsKey"] is bool k && k;
							c.Identity = sr["IsAutoIncrement"] is bool a && a;
							c.Nullable = !(sr["AllowDBNull"] is bool n && !n) && !c.Identity;
						}
					}
					if (c == null) c = Col.FromValues(rows, i);
					c.Name = r.GetName(i);
					cols.Add(c);
				}
				o.ColMetaData(cols);
				if (bBrowse) o.BrowseInfo(cols);
				foreach (object[] v in rows) o.Row(cols, v);
				Done(0xC1, rows.Count);
			}
		}

		string DeclaredType(string sTable, string sColumn)
		{
			using (SqliteCommand cmd = conn.CreateCommand())
			{
				cmd.CommandText = "SELECT type FROM pragma_table_info($0) WHERE name = $1";
				cmd.Parameters.AddWithValue("$0", sTable);
				cmd.Parameters.AddWithValue("$1", sColumn ?? "");
				return cmd.ExecuteScalar() as string;
			}
		}

		// Master key, certificate and symmetric key statements; the keys are kept in the database.
		bool Keys(string s)
		{
			Match m;
			if (Regex.IsMatch(s, @"^CREATE\s+MASTER\s+KEY\b", RegexOptions.IgnoreCase))
			{
				// SQL Server requires and uses the ENCRYPTION BY PASSWORD clause. Here anything
				// after MASTER KEY is ignored, and the key is random bytes stored as they are.
				if (Db.Scalar(conn, "SELECT 1 FROM sys_symmetric_keys WHERE name = '##MS_DatabaseMasterKey##'") != null)
					throw new SqlError(15578, "There is already a master key in the database. Please drop it before performing this statement.");
				Db.Scalar(conn, "INSERT INTO sys_symmetric_keys VALUES ('##MS_DatabaseMasterKey##', $0, $1)", Guid.NewGuid().ToString(), RandomNumberGenerator.GetBytes(32));
				return true;
			}
			if ((m = Regex.Match(s, @"^CREATE\s+CERTIFICATE\s+(\S+)\s+WITH\s+SUBJECT\s*=\s*N?'((?:[^']|'')*)'", RegexOptions.IgnoreCase)).Success)
			{
				string sName = Name(m.Groups[1].Value);
				if (Db.Scalar(conn, "SELECT 1 FROM sys_symmetric_keys WHERE name = '##MS_DatabaseMasterKey##'") == null)
					throw new SqlError(15581, "Please create a master key in the database or open the master key in the session before performing this operation.");
				if (Db.Scalar(conn, "SELECT 1 FROM sys_certificates WHERE name = $0", sName) != null)
					throw new SqlError(15232, "A certificate with name '" + sName + "' already exists or this certificate already has been added to the database.");
				// Only the name and subject are kept. SQL Server would also create a key pair for
				// the certificate.
				Db.Scalar(conn, "INSERT INTO sys_certificates VALUES ($0, $1)", sName, m.Groups[2].Value);
				return true;
			}
			if ((m = Regex.Match(s, @"^CREATE\s+SYMMETRIC\s+KEY\s+(\S+)\s+WITH\s+ALGORITHM\s*=\s*\w+\s+ENCRYPTION\s+BY\s+CERTIFICATE\s+(\S+)", RegexOptions.IgnoreCase)).Success)
			{
				string sName = Name(m.Groups[1].Value), sCert = Name(m.Groups[2].Value);
				if (Db.Scalar(conn, "SELECT 1 FROM sys_certificates WHERE name = $0", sCert) == null)
					throw new SqlError(15151, "Cannot find the certificate '" + sCert + "', because it does not exist or you do not have permission.");
				if (Db.Scalar(conn, "SELECT 1 FROM sys_symmetric_keys WHERE name = $0", sName) != null)
					throw new SqlError(15282, "A key with name '" + sName + "' or user defined unique identifier already exists or you do not have permissions to create it.");
				// Whatever ALGORITHM names, the key is 32 random bytes used as AES-256. It is
				// stored unprotected rather than encrypted by the certificate as in SQL Server.
				Db.Scalar(conn, "INSERT INTO sys_symmetric_keys VALUES ($0, $1, $2)", sName, Guid.NewGuid().ToString(), RandomNumberGenerator.GetBytes(32));
				return true;
			}
			if ((m = Regex.Match(s, @"^OPEN\s+SYMMETRIC\s+KEY\s+(\S+)\s+DECRYPTION\s+BY\s+CERTIFICATE\s+(\S+)", RegexOptions.IgnoreCase)).Success)
			{
				string sName = Name(m.Groups[1].Value), sCert = Name(m.Groups[2].Value);
				// SQL Server also requires the certificate to be the one protecting the key. Here
				// any existing certificate opens any key.
				if (Db.Scalar(conn, "SELECT 1 FROM sys_certificates WHERE name = $0", sCert) == null)
					throw new SqlError(15151, "Cannot find the certificate '" + sCert + "', because it does not exist or you do not have permission.");
				using (SqliteCommand cmd = Command("SELECT key_guid, keydata FROM sys_symmetric_keys WHERE name = $0", null))
				{
					cmd.Parameters.AddWithValue("$0", sName);
					using (SqliteDataReader r = cmd.ExecuteReader())
					{
						if (!r.Read()) throw new SqlError(15151, "Cannot find the symmetric key '" + sName + "', because it does not exist or you do not have permission.");
						openKeys[r.GetString(0)] = (byte[])r[1];
					}
				}
				return true;
			}
			// SQL Server closes only the named key unless ALL is given. Here every open key is
			// closed either way.
			if (Regex.IsMatch(s, @"^CLOSE\s+(ALL\s+)?SYMMETRIC\s+KEY", RegexOptions.IgnoreCase)) { openKeys.Clear(); return true; }
			return false;
		}
	}

	// RPC parameter values as SqlClient sends them.
	static class Param
	{
		public static object Read(byte[] d, ref int pos)
		{
			byte t = d[pos++];
			int nMax = 0;
			byte scale = 0;
			switch (t)
			{
				case 0x1F: return null;
				case 0x30: return (long)d[pos++];
				case 0x34: pos += 2; return (long)BitConverter.ToInt16(d, pos - 2);
				case 0x38: pos += 4; return (long)BitConverter.ToInt32(d, pos - 4);
				case 0x7F: pos += 8; return BitConverter.ToInt64(d, pos - 8);
				case 0x32: return d[pos++] != 0;
				case 0x3E: pos += 8; return BitConverter.ToDouble(d, pos - 8);
				case 0x3B: pos += 4; return (double)BitConverter.ToSingle(d, pos - 4);
				case 0x3D: case 0x3A: case 0x3C: case 0x7A:
					nMax = t == 0x3D || t == 0x3C ? 8 : 4;
					return Fixed(t == 0x3D || t == 0x3A ? 0x6F : 0x6E, d, ref pos, nMax);
				case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
					pos++;
					int n = d[pos++];
					return n == 0 ? null : Fixed(t, d, ref pos, n);
				case 0x6A: case 0x6C:
					pos++;
					pos++; scale = d[pos++];
					int nd = d[pos++];
					if (nd == 0) return null;
					bool bPos = d[pos] == 1;
					byte[] mag = new byte[16];
					Array.Copy(d, pos + 1, mag, 0, nd - 1);
					pos += nd;
					decimal v = new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), !bPos, scale);
					return v;
				case 0x28: { int l = d[pos++]; if (l == 0) return null; int days = d[pos] | d[pos + 1] << 8 | d[pos + 2] << 16; pos += 3; return new DateTime(1, 1, 1).AddDays(days); }
				case 0x2A:
					{
						scale = d[pos++];
						int l = d[pos++];
						if (l == 0) return null;
						long ticks = 0;
						for (int i = l - 4; i >= 0; i--) ticks = ticks << 8 | d[pos + i];
						int days = d[pos + l - 3] | d[pos + l - 2] << 8 | d[pos + l - 1] << 16;
						pos += l;
						return new DateTime(1, 1, 1).AddDays(days).AddTicks(ticks * (long)Math.Pow(10, 7 - scale));
					}
				case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
					{
						nMax = BitConverter.ToUInt16(d, pos); pos += 2;
						if (t != 0xA5 && t != 0xAD) pos += 5;
						byte[] b;
						if (nMax == 0xFFFF) b = ReadPlp(d, ref pos);
						else
						{
							int l = BitConverter.ToUInt16(d, pos); pos += 2;
							if (l == 0xFFFF) return null;
							b = new byte[l]; Array.Copy(d, pos, b, 0, l); pos += l;
						}
						if (b == null) return null;
						if (t == 0xA5 || t == 0xAD) return b;
						return t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(b) : Program.Ansi.GetString(b);
					}
				case 0x23: case 0x63: case 0x22:
					{
						pos += 4;
						if (t != 0x22) pos += 5;
						int l = BitConverter.ToInt32(d, pos); pos += 4;
						if (l < 0) return null;
						byte[] b = new byte[l]; Array.Copy(d, pos, b, 0, l); pos += l;
						return t == 0x22 ? b : t == 0x63 ? Encoding.Unicode.GetString(b) : (object)Program.Ansi.GetString(b);
					}
			}
			throw new SqlError(8016, "The incoming RPC parameter type 0x" + t.ToString("X2") + " is not supported.");
		}

		static object Fixed(int t, byte[] d, ref int pos, int n)
		{
			int p = pos;
			pos += n;
			switch (t)
			{
				case 0x26: return n == 1 ? d[p] : n == 2 ? BitConverter.ToInt16(d, p) : n == 4 ? BitConverter.ToInt32(d, p) : BitConverter.ToInt64(d, p);
				case 0x68: return d[p] != 0;
				case 0x6D: return n == 4 ? (double)BitConverter.ToSingle(d, p) : BitConverter.ToDouble(d, p);
				case 0x6E: return n == 4 ? BitConverter.ToInt32(d, p) / 10000m : (((long)BitConverter.ToInt32(d, p) << 32) | BitConverter.ToUInt32(d, p + 4)) / 10000m;
				case 0x6F:
					if (n == 4) return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(d, p)).AddMinutes(BitConverter.ToUInt16(d, p + 2));
					return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(d, p)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(d, p + 4) / 0.3));
				default: return new Guid(d.Skip(p).Take(16).ToArray()).ToString();
			}
		}

		static byte[] ReadPlp(byte[] d, ref int pos)
		{
			ulong total = BitConverter.ToUInt64(d, pos); pos += 8;
			if (total == ulong.MaxValue) return null;
			MemoryStream ms = new MemoryStream();
			while (true)
			{
				int l = BitConverter.ToInt32(d, pos); pos += 4;
				if (l == 0) break;
				ms.Write(d, pos, l); pos += l;
			}
			return ms.ToArray();
		}
	}

	// Integrated login: answers the client's NTLM NEGOTIATE (raw or inside SPNEGO) with a CHALLENGE.
	// The client's AUTHENTICATE is accepted without checking (a plain stand-in for Windows sign-in).
	static class Ntlm
	{
		static readonly byte[] NtlmOid = { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x02, 0x02, 0x0A };

		static byte[] Der(int tag, params byte[][] content)
		{
			byte[] c = content.SelectMany(x => x).ToArray();
			List<byte> r = new List<byte> { (byte)tag };
			if (c.Length < 0x80) r.Add((byte)c.Length);
			else if (c.Length < 0x100) { r.Add(0x81); r.Add((byte)c.Length); }
			else { r.Add(0x82); r.Add((byte)(c.Length >> 8)); r.Add((byte)c.Length); }
			r.AddRange(c);
			return r.ToArray();
		}

		public static byte[] Reply(byte[] tok)
		{
			int i = IndexOf(tok, Encoding.ASCII.GetBytes("NTLMSSP\0"));
			uint flags = i >= 0 && tok.Length >= i + 16 ? BitConverter.ToUInt32(tok, i + 12) : 0xE2088297;
			byte[] ch = Challenge(flags);
			if (i == 0) return ch;
			return Der(0xA1, Der(0x30, Der(0xA0, Der(0x0A, new byte[] { 1 })), Der(0xA1, Der(0x06, NtlmOid)), Der(0xA2, Der(0x04, ch))));
		}

		static int IndexOf(byte[] a, byte[] b)
		{
			for (int i = 0; i + b.Length <= a.Length; i++)
				if (a.Skip(i).Take(b.Length).SequenceEqual(b)) return i;
			return -1;
		}

		static byte[] Challenge(uint clientFlags)
		{
			uint flags = (clientFlags & 0xE20882B5) | 0x00810201;
			flags &= ~2u;
			byte[] target = Encoding.Unicode.GetBytes("STANDIN");
			MemoryStream info = new MemoryStream();
			void Av(int id, byte[] v) { info.Write(BitConverter.GetBytes((ushort)id)); info.Write(BitConverter.GetBytes((ushort)v.Length)); info.Write(v); }
			Av(2, target);
			Av(1, Encoding.Unicode.GetBytes("LOCALHOST"));
			Av(4, Encoding.Unicode.GetBytes("standin"));
			Av(3, Encoding.Unicode.GetBytes("localhost"));
			Av(7, BitConverter.GetBytes(DateTime.UtcNow.ToFileTimeUtc()));
			Av(0, new byte[0]);
			byte[] ti = info.ToArray();
			MemoryStream m = new MemoryStream();
			m.Write(Encoding.ASCII.GetBytes("NTLMSSP\0"));
			m.Write(BitConverter.GetBytes(2));
			m.Write(BitConverter.GetBytes((ushort)target.Length)); m.Write(BitConverter.GetBytes((ushort)target.Length)); m.Write(BitConverter.GetBytes(56));
			m.Write(BitConverter.GetBytes(flags));
			m.Write(RandomNumberGenerator.GetBytes(8));
			m.Write(new byte[8]);
			m.Write(BitConverter.GetBytes((ushort)ti.Length)); m.Write(BitConverter.GetBytes((ushort)ti.Length)); m.Write(BitConverter.GetBytes(56 + target.Length));
			m.Write(new byte[] { 6, 1, 0xB1, 0x1D, 0, 0, 0, 0x0F });
			m.Write(target);
			m.Write(ti);
			return m.ToArray();
		}
	}
}
