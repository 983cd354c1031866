/*
 * Reads tilde-separated text into ADO.NET tables: the first line is a header of name,type pairs,
 * and each later line is a record split the same way. If the text ends with a closing SHA tag,
 * that checksum block is cut off and compared before parsing. ReadLine or LastLine sets the
 * current record used by the indexer and AddRow, and AddColumns builds the table's columns before
 * AddRow fills them.
 */
namespace DataReaderClass
{
	using System;
	using System.IO;
	using System.Text;
	using System.Data;
	using System.Collections.Generic;
	

	
	public class DataReader
	{
		System.IO.StringReader str;
		string[] sItems;
		int nCount;
		Dictionary<string, int> lIndex = new Dictionary<string, int>();
		Dictionary<int, string> lTypeIndex = new Dictionary<int, string>();

		public DataReader(string sData) 
		{
			if (sData.EndsWith("</SHA>"))
			{
				int nEnd = sData.LastIndexOf("<SHA");
				if (nEnd < 0)
				{
					nEnd = sData.IndexOf("<SHA");
					if (nEnd < 0)
						throw new Exception("Invalid CRC");
				}
				
				int nEndCRC = sData.LastIndexOf("</SHA>");
				if (nEndCRC < 0)
					throw new Exception("Invalid CRC");
				// The offset of five skips the opening tag, so for text ending in <SHA>abc</SHA>
				// the extracted value is abc, and everything before <SHA is hashed.
				string sSHA = sData.Substring(nEnd+5, nEndCRC-(nEnd+5));
				sData = sData.Substring(0,nEnd);
				byte[] hashed;
				using (System.Security.Cryptography.SHA1 hash = new System.Security.Cryptography.SHA1CryptoServiceProvider())
					hashed = hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(sData));
				// The hash bytes are turned into text by UTF-8 decoding, and that text must equal
				// the tagged value or construction throws.
				string sNewSHA = System.Text.Encoding.UTF8.GetString( hashed );
				if (sNewSHA != sSHA)
					throw new Exception("CheckSum Error");

			}

			this.str = new System.IO.StringReader(sData);
			string sLine = str.ReadLine();
			if(sLine != null)
			{
				GetColumnIndex(sLine, out lIndex, out lTypeIndex);
			}
		}

		/// <summary>
		/// Header items that don't split into exactly two comma parts are skipped but still take up
		/// a position; a repeated name makes Add throw.
		/// </summary>
		private void GetColumnIndex(string sLine, out Dictionary<string, int> lIndex, out Dictionary<int, string> lTypeIndex)
		{
			lIndex = new Dictionary<string, int>();
			lTypeIndex = new Dictionary<int, string>();
			string[] sItems = sLine.Split("~".ToCharArray());
			for(int i = 0; i < sItems.Length; i++)
			{
				string[] sIndexType = sItems[i].Split(",".ToCharArray());
				if(sIndexType.Length == 2)
				{
					lIndex.Add(sIndexType[0], i);
					lTypeIndex.Add(i, sIndexType[1]);
				}
			}
		}

		/// <summary>
		/// Consumes every remaining line, counting each one, and keeps only the last; returns null
		/// when nothing remains or that last line is empty.
		/// </summary>
		public string[] LastLine()
		{
			this.sItems = null;
			string strLine = "";
			string sLastLine = "";
			while( (strLine = str.ReadLine()) != null)
			{
				nCount++;
				sLastLine = strLine;
			}

			if(sLastLine.Length > 0)
			{
				sItems = sLastLine.Split("~".ToCharArray());
				return sItems;
			}
			return null;
		}

		public string[] ReadLine()
		{
			this.sItems = null;
			string strLine = str.ReadLine();
			if( strLine != null)
			{
				nCount++;
				sItems = strLine.Split("~".ToCharArray());
				return sItems;
			}
			return null;
		}

		/// <summary>
		/// Reading before any record, or after the end, yields an empty string; an unknown column
		/// name throws KeyNotFoundException.
		/// </summary>
		public string this[string index]
		{
			get
			{
				if(sItems != null)
					return sItems[lIndex[index]];
				return "";
			}
			set
			{
				sItems[lIndex[index]] = value;
			}
		}

		public int Count
		{
			get
			{
				return nCount;
			}
		}

		public void AddColumns(DataTable dt)
		{
			SortedList<int, string> lIndexes = new SortedList<int, string>();
			foreach(string sIndex in lIndex.Keys)
			{
				lIndexes.Add(lIndex[sIndex], sIndex);
			}
			// Adds columns in order of their parsed header positions.
			foreach(KeyValuePair<int, string> kv in lIndexes)
			{
				DataColumn dc = dt.Columns.Add(kv.Value);
				dc.DataType = Type.GetType(lTypeIndex[kv.Key]);
			}
		}

		public DataRow AddRow(DataTable dt)
		{
			DataRow dr = null;
			if(lIndex.Keys.Count > 0)
			{
				dr = dt.NewRow();
				foreach(string sIndex in lIndex.Keys)
				{
					string strValue = sItems[lIndex[sIndex]];
					if(strValue.Length > 0)
					{
						if(lTypeIndex[lIndex[sIndex]] == "System.Decimal")
						{
							// strip off the last two digits.
							dr[sIndex] = strValue.Length > 2 ? strValue.Substring(0, strValue.Length-2) : "0";
						}
						else
							dr[sIndex] = strValue;
					}
				}
				dt.Rows.Add(dr);
			}
			return dr;
		}

		public bool ContainsColumn(string sColumn)
		{
			return lIndex.ContainsKey(sColumn);
		}
	}
}
