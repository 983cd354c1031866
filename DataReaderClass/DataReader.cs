/*
 * Parses tilde-separated text whose first line is a header of "name,type" items, after checking
 * and removing an optional "<SHA>...</SHA>" trailer. The constructor turns the header into two
 * maps, name to position and position to type name, and every later member reads them. ReadLine or
 * LastLine then advances through the text and keeps the current split row for the indexer, AddRow
 * and IsValid, so one of them must return a row first. AddColumns shapes a DataTable from the
 * header, and AddRow copies the current row into it.
 */
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace DataReaderClass
{
	public class DataReader
	{
		TextReader str;
		string[] sItems;
		int nCount = 0;
		Dictionary<string, int> lIndex = new Dictionary<string, int>();
		Dictionary<int, string> lTypeIndex = new Dictionary<int, string>();

		public DataReader(string sData)
		{
			if (sData.EndsWith("</SHA>"))
			{
				int nSHA;
				int nSHA2;
				nSHA = sData.LastIndexOf("<SHA");
				if (nSHA < 0)
				{
					nSHA = sData.IndexOf("<SHA");
					if (nSHA < 0)
						throw new Exception("Invalid CRC");
				}

				nSHA2 = sData.LastIndexOf("</SHA>");
				if (nSHA2 < 0)
					throw new Exception("Invalid CRC");

				// For "a<SHA>zz</SHA>", nSHA is 1 and nSHA2 is 8, so the checksum text is "zz" and
				// only "a" is left to hash and parse.
				string sCRC = sData.Substring(nSHA + 5, nSHA2 - (nSHA + 5));
				sData = sData.Substring(0, nSHA);

				byte[] data;
				using (var mySHA = new SHA1CryptoServiceProvider())
					data = mySHA.ComputeHash(Encoding.UTF8.GetBytes(sData));

				string text = Encoding.UTF8.GetString(data);
				if (text != sCRC)
				{
					throw new Exception("CheckSum Error");
				}
			}

			str = new StringReader(sData);
			string firstLine = str.ReadLine();

			if (firstLine != null)
			{
				// Empty input leaves both maps empty, so Columns is empty and AddRow returns null
				// without touching the table.
				GetColumnIndex(firstLine, out lIndex, out lTypeIndex);
			}
		}

		private void GetColumnIndex(string sLine, out Dictionary<string, int> lIndex,
															out Dictionary<int, string> lTypeIndex)
		{
			lIndex = new Dictionary<string, int>();
			lTypeIndex = new Dictionary<int, string>();
			string[] a = sLine.Split("~".ToCharArray());
			for (int i = 0; i < a.Length; i++)
			{
				string[] b = a[i].Split(",".ToCharArray());
				// An item without exactly one comma is skipped but still uses up its position, so
				// later columns keep the index of their field in each data line; a repeated name
				// makes Add throw.
				if (b.Length == 2)
				{
					lIndex.Add(b[0], i);
					lTypeIndex.Add(i, b[1]);
				}
			}
		}

		public Dictionary<string, int> Columns
		{
			get { return lIndex; }
		}

		public string[] LastLine()
		{
			// Always reset these
			sItems = null;

			string sLine = "";
			string sLast = "";
			// Reads and counts every remaining line, so any ReadLine after this returns null.
			while ((sLine = str.ReadLine()) != null)
			{
				nCount++;
				sLast = sLine;
			}
			if (sLast.Length > 0)
			{
				sItems = sLast.Split("~".ToCharArray());
				return sItems;
			}
			return null;
		}

		public string[] ReadLine()
		{
			// Always reset these
			sItems = null;

			string aLine = str.ReadLine();
			if (aLine != null)
			{
				nCount++;
				sItems = aLine.Split("~".ToCharArray());

				return sItems;
			}
			return null;
		}

		public string this[string index]
		{
			get
			{
				if (sItems != null)
				{
					// Is this a string, and does it contain any special chars in it
					if (lTypeIndex[lIndex[index]] == "System.String")
					{
						// Runs only when the value holds a backslash followed by r; then both
						// backslash-r and backslash-n become real CR and LF, and the result is
						// stored back in the row for later reads.
						if (sItems[lIndex[index]].IndexOf("\\r") >= 0)
						{
							sItems[lIndex[index]] = sItems[lIndex[index]].Replace("\\r", "\r").Replace("\\n", "\n");
						}
						return sItems[lIndex[index]];
					}
					return sItems[lIndex[index]];
				}
				else
				{
					return "";
				}
			}
			set { sItems[lIndex[index]] = value; }
		}

		public int Count
		{
			get { return nCount; }
		}

		public void AddColumns(DataTable dt)
		{
			// The SortedList orders names by header position, so the table's columns follow the
			// order of the file.
			SortedList<int, string> sl = new SortedList<int, string>();

			foreach (string key in lIndex.Keys)
			{
				sl.Add(lIndex[key], key);
			}

			foreach (KeyValuePair<int, string> kv in sl)
			{
				var col = dt.Columns.Add(kv.Value);
				col.DataType = Type.GetType(lTypeIndex[kv.Key]);
			}
		}

		public DataRow AddRow(DataTable dt)
		{
			DataRow row = null;
			if (lIndex.Keys.Count > 0)
			{
				row = dt.NewRow();
				foreach (string key in lIndex.Keys)
				{
					string x = sItems[lIndex[key]];
					if (x.Length > 0)
					{
						if (lTypeIndex[lIndex[key]] == "System.Decimal")
						{
							// Decimals drop their last two characters: "1050" is stored as "10",
							// and "7" or "50" becomes "0".
							row[key] = x.Length > 2 ? x.Substring(0, x.Length - 2) : "0";
						}
						else
						{
							row[key] = x;
						}
					}
				}
				dt.Rows.Add(row);
			}
			return row;
		}

		public bool ContainsColumn(string sColumn)
		{
			return lIndex.ContainsKey(sColumn);
		}

		public bool IsValid()
		{
			return sItems.Length == lIndex.Count;
		}
	}
}
