using System;
using System.Security.Cryptography;
using System.Text;
using DataReaderClass;
using Xunit;

namespace SOAPUtil.Tests
{
	public class DataReaderTests
	{
		// The text SOAPData builds from rows: a header of name,type pairs, then one line a row, '~' between fields.
		const string Rows = "ID,System.Int32~Note,System.String\n1~first\\r\\nsecond\n2~plain\n3~last\n";

		[Fact]
		public void ReadsRowsByColumnNameAndGivesBackLineBreaks()
		{
			DataReader dr = new DataReader(Rows);
			Assert.Equal(new[] { "ID", "Note" }, dr.Columns.Keys);
			Assert.Equal("", dr["ID"]);

			Assert.NotNull(dr.ReadLine());
			Assert.Equal("1", dr["ID"]);
			Assert.Equal("first\r\nsecond", dr["Note"]);

			string[] last = dr.LastLine();
			Assert.Equal(new[] { "3", "last" }, last);
			Assert.Equal("last", dr["Note"]);
			Assert.Equal(3, dr.Count);
			Assert.Null(dr.ReadLine());
		}

		[Fact]
		public void ChecksTheShaFingerprintSOAPDataAppends()
		{
			string sha = Encoding.UTF8.GetString(new SHA1CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(Rows)));
			DataReader dr = new DataReader(Rows + "<SHA>" + sha + "</SHA>");
			dr.ReadLine();
			Assert.Equal("1", dr["ID"]);

			Exception ex = Assert.Throws<Exception>(() => new DataReader(Rows.Replace("plain", "plane") + "<SHA>" + sha + "</SHA>"));
			Assert.Equal("CheckSum Error", ex.Message);
		}

		[Fact]
		public void AddColumnsAndAddRowFillATable()
		{
			// The header item "Note" has no type and is skipped; money comes with four decimals and loses two.
			DataReader dr = new DataReader("ID,System.Int32~Note~Fee,System.Decimal\n1~x~12.3400\n2~y~5\n");
			System.Data.DataTable dt = new System.Data.DataTable();
			dr.AddColumns(dt);
			Assert.Equal("ID", dt.Columns[0].ColumnName);
			Assert.Equal(typeof(decimal), dt.Columns["Fee"].DataType);
			while (dr.ReadLine() != null)
				dr.AddRow(dt);
			Assert.Equal(12.34m, dt.Rows[0]["Fee"]);
			Assert.Equal(0m, dt.Rows[1]["Fee"]);
		}
	}
}
