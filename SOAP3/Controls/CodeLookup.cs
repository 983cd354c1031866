/*
 * Dialog for choosing a diagnosis code. Search lists up to 100 active concept terms containing the
 * typed text. Double-click or OK then takes the selected row's concept ID and term and looks up
 * its ICD-9 and ICD-10 codes over the same connection. The four read-only properties hold results
 * only after the dialog closes with OK.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace SOAP3.Controls
{
    /// <summary>
    /// Looks a diagnosis up by words of its SNOMED term in the code tables (Concepts, Crossmap for ICD-9,
    /// and the ICD-10 code of a Diagnosis row with the same SNOMED code).
    /// </summary>
    public class CodeLookup : Form
    {
        SOAPData sd;
        internal TextBox txtSearch = new TextBox();
        internal ListBox lbResults = new ListBox();
        DataTable dtResults = new DataTable();
        /// <summary>
        /// All four stay empty strings until btnOK_Click accepts a row.
        /// </summary>
        string sDescription = "", sICD9 = "", sICD10 = "", sSnomed = "";

        public CodeLookup(SOAPData sdIn)
        {
            sd = sdIn;
            Text = "Code Lookup";
            ClientSize = new System.Drawing.Size(480, 320);
            txtSearch.SetBounds(10, 10, 370, 20);
            Button btnSearch = new Button();
            btnSearch.Text = "Search";
            btnSearch.SetBounds(390, 8, 80, 25);
            btnSearch.Click += new EventHandler(btnSearch_Click);
            lbResults.SetBounds(10, 40, 460, 240);
            lbResults.DisplayMember = "term";
            // Double-clicking a row runs the OK handler, so either way accepts the selection.
            lbResults.DoubleClick += new EventHandler(btnOK_Click);
            Controls.AddRange(new Control[] { txtSearch, btnSearch, lbResults });
            DialogButtons.Add(this, 300, 288, 80, btnOK_Click);
            // This is set after DialogButtons.Add, which had made OK the accept button, so Enter
            // in the search box searches instead of closing.
            AcceptButton = btnSearch;
        }

        public string Description { get { return sDescription; } }
        public string ICD9 { get { return sICD9; } }
        public string ICD10 { get { return sICD10; } }
        public string Snomed { get { return sSnomed; } }

        internal void btnSearch_Click(object sender, EventArgs e)
        {
            SqlDataAdapter da = new SqlDataAdapter("SELECT TOP 100 conceptId, term FROM Concepts WHERE active='1' AND term LIKE @term ORDER BY term", sd.SqlServer);
            // The trimmed text is wrapped in % on both sides, so it matches anywhere in the term;
            // empty text gives "%%" and lists the first 100 active terms by name.
            da.SelectCommand.Parameters.AddWithValue("@term", "%" + txtSearch.Text.Trim() + "%");
            dtResults = new DataTable();
            da.Fill(dtResults);
            lbResults.DataSource = dtResults;
        }

        static string Lookup(SqlConnection server, string sSQL, string sCode)
        {
            SqlCommand cmd = new SqlCommand(sSQL, server);
            cmd.Parameters.AddWithValue("@code", sCode);
            object o = cmd.ExecuteScalar();
            // Returns "" when the query finds no row or a database null, so a concept without a
            // mapping leaves that code empty.
            return o == null || o == DBNull.Value ? "" : o.ToString();
        }

        internal void btnOK_Click(object sender, EventArgs e)
        {
            DataRowView row = lbResults.SelectedItem as DataRowView;
            // With nothing selected the click does nothing and the dialog stays open.
            if (row == null)
                return;
            sSnomed = row["conceptId"].ToString();
            sDescription = row["term"].ToString();
            sICD9 = Lookup(sd.SqlServer, "SELECT TOP 1 mapTarget FROM Crossmap WHERE active='1' AND referencedComponentId=@code", sSnomed);
            sICD10 = Lookup(sd.SqlServer, "SELECT TOP 1 ICD10 FROM Diagnosis WHERE Snomed=@code", sSnomed);
            DialogResult = DialogResult.OK;
        }
    }
}
