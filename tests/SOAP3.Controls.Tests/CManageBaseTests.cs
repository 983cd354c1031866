/*
 * Drives the CManageBase control inside a shown DataManagement2 form against the database, finding
 * its child controls by name and clicking them. The first test creates code tables holding one
 * concept unique to the run and looks it up through the modal CodeLookup. It then adds the
 * diagnosis, edits and saves it from the grid, and checks the Diagnosis table after each step. The
 * second test checks that an empty table still gives the grid a source with its columns.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Windows.Forms;
using DataReaderClass;
using Xunit;

namespace SOAP3.Controls.Tests
{
	// DataManagement2 holding CManageBase on a SOAPData opened on the SQL stand-in, as the example hosts it.
	public class CManageBaseTests : IDisposable
	{
		readonly SOAPData mSD = new SOAPData();
		DataManagement2 mForm;

		public CManageBaseTests()
		{
			mSD.OpenDatabase();
			mSD.CheckVersion();
			mSD.OpenImageDatabases(true);
		}

		public void Dispose()
		{
			// mForm is only set by the tests, so it is still null if a test fails before creating
			// the form.
			if (mForm != null)
				mForm.Dispose();
		}

		void Execute(string sSQL, params string[] values)
		{
			SqlCommand cmd = new SqlCommand(sSQL, mSD.SqlServer);
			for (int ii = 0; ii < values.Length; ii++)
				cmd.Parameters.AddWithValue("@p" + ii, values[ii]);
			cmd.ExecuteNonQuery();
		}

		Control Find(string sName)
		{
			// Searches all nested controls and takes the first match. A missing name throws when
			// indexing the empty array.
			return mForm.cManageBase.Controls.Find(sName, true)[0];
		}

		// The code tables as SOAPData's restore creates them, with one concept and its ICD-9 map.
		void AddCodeTables(string sConceptId, string sTerm, string sICD9)
		{
			string sTables = mSD.GetDataRow("SELECT name FROM SYSOBJECTS WHERE TYPE = 'U' ORDER BY name");
			// A name matches only when it is framed by newlines in the returned text, so a table
			// whose name merely contains Concepts is not taken for it.
			if (sTables.IndexOf("\nConcepts\n") < 0)
				Execute("CREATE TABLE Concepts(IDi int IDENTITY(1,1), id varchar(20) NOT NULL, effectiveTime varchar(8), active varchar(1), moduleId varchar(20), conceptId varchar(20), languageCode varchar(8), typeId varchar(20), term varchar(256), caseSignificanceId varchar(20), PRIMARY KEY (IDi))");
			if (sTables.IndexOf("\nCrossmap\n") < 0)
				Execute("CREATE TABLE Crossmap(IDi int IDENTITY(1,1), id varchar(40) NOT NULL, effectiveTime varchar(8), active varchar(1), moduleId varchar(20), refsetId varchar(20), referencedComponentId varchar(20), mapGroup varchar(1), mapPriority varchar(1), mapRule varchar(1), mapAdvice varchar(1), mapTarget varchar(8), correlationId varchar(20), PRIMARY KEY (IDi))");
			// The concept ID fills both id and conceptId in Concepts, and both id and
			// referencedComponentId in Crossmap, which ties the map row to the concept.
			Execute("INSERT INTO Concepts (id, active, conceptId, term) VALUES (@p0, '1', @p0, @p1)", sConceptId, sTerm);
			Execute("INSERT INTO Crossmap (id, active, referencedComponentId, mapTarget) VALUES (@p0, '1', @p0, @p1)", sConceptId, sICD9);
		}

		DataGridViewRow GridRow(string sICD9)
		{
			foreach (DataGridViewRow dr in ((DataGridView)Find("dgDiagnosis")).Rows)
				if (dr.Cells["ICD9"].Value.ToString() == sICD9)
					return dr;
			// Returns null when no grid row has that ICD9, and the callers assert against that.
			return null;
		}

		DataReader StoredRow(string sICD9)
		{
			DataReader dRead = new DataReader(mSD.GetDataRow("SELECT DiagnosisText, ICD9, Modifier, Snomed, Type FROM Diagnosis WHERE ICD9='" + sICD9 + "'"));
			// ReadLine moves onto the first matching row, so the returned reader's indexer reads
			// that row.
			Assert.NotNull(dRead.ReadLine());
			return dRead;
		}

		[Fact]
		public void LookupThenAddThenSaveStoresAndUpdatesADiagnosis()
		{
			// The last seven digits of the tick count make the term and codes unique to the run.
			// For example, 0042137 gives ICD-9 90042137 and SNOMED 398100042137.
			string sUnique = (DateTime.Now.Ticks % 10000000).ToString("D7");
			string sTerm = "Tension headache " + sUnique, sICD9 = "9" + sUnique, sSnomed = "39810" + sUnique;
			AddCodeTables(sSnomed, sTerm, sICD9);
			mForm = new DataManagement2(mSD);
			mForm.Show();

			// Lookup opens CodeLookup modally; once it is up, search for the term and take the first hit.
			Timer timer = new Timer();
			timer.Interval = 50;
			// The click below does not return while CodeLookup is open, but this timer still ticks
			// in the dialog's modal loop. Stopping the timer first keeps a later tick from acting
			// again. Clicking OK ends the dialog, so the click returns and the asserts run.
			timer.Tick += (sender, e) =>
			{
				foreach (Form f in Application.OpenForms)
				{
					CodeLookup cl = f as CodeLookup;
					if (cl == null)
						continue;
					timer.Stop();
					cl.txtSearch.Text = sUnique;
					cl.btnSearch_Click(null, null);
					cl.lbResults.SelectedIndex = 0;
					cl.btnOK_Click(null, null);
					break;
				}
			};
			timer.Start();
			((Button)Find("btnSearchSnomed")).PerformClick();
			timer.Dispose();
			Assert.Equal(sTerm, Find("txtDiagnosis").Text);
			Assert.Equal(sICD9, Find("txtICD9").Text);
			Assert.Equal(sSnomed, Find("txtSnomed").Text);

			((Button)Find("btnAddDiagnosis")).PerformClick();
			DataReader dRead = StoredRow(sICD9);
			Assert.Equal(sTerm, dRead["DiagnosisText"]);
			Assert.Equal(sSnomed, dRead["Snomed"]);
			Assert.NotNull(GridRow(sICD9));

			// Both edited cells must be written back to the stored row when Save is clicked.
			GridRow(sICD9).Cells["DiagnosisText"].Value = sTerm + " edited";
			GridRow(sICD9).Cells["Modifier"].Value = "25";
			((Button)Find("btnSave")).PerformClick();
			Assert.Equal(sTerm + " edited", StoredRow(sICD9)["DiagnosisText"]);
			Assert.Equal("25", StoredRow(sICD9)["Modifier"]);
		}

		[Fact]
		public void AnEmptyTableStillGivesTheGridItsColumns()
		{
			// The tick digits give a table name unique to the run, and the table is dropped in
			// finally.
			string sTable = "EmptyDiagnosis" + (DateTime.Now.Ticks % 10000000).ToString("D7");
			Execute("CREATE TABLE " + sTable + " (ID int IDENTITY(1,1), DiagnosisText varchar(256), Type varchar(256), PRIMARY KEY (ID))");
			try
			{
				SOAPData sd = new SOAPData();
				sd.OpenDatabase();     // reads the new table's columns
				mForm = new DataManagement2(sd);
				DataGridView dg = new DataGridView();
				// A separate DataGridView is enough here. Its DataSource is expected to be a
				// DataTable whose columns follow the table's column order even with no rows.
				mForm.cManageBase.SetGridFilter(dg, sTable, "All");
				Assert.Equal(new[] { "ID", "DiagnosisText", "Type" }, ((System.Data.DataTable)dg.DataSource).Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
			}
			finally
			{
				Execute("DROP TABLE " + sTable);
			}
		}
	}
}
