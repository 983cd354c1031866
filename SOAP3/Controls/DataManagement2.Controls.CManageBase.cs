/*
 * User control for managing Diagnosis table rows and linking them to areas. dgDiagnosis is loaded
 * from the database. Checking a row there copies it into dgSelectedDiagnosis, and clicking a row
 * loads it into the text boxes for editing or for Add. Links are kept in each row's Areas column
 * as a pipe-delimited token list such as "|3|7|". Subclasses supply the area controls by
 * overriding the virtual hooks, which can delegate to the ArrayList or SortedList<int, Segment>
 * overloads here. SD and StatusBar must be assigned before the control loads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using DataReaderClass;
using SOAPImageControls;
using System.Collections;

namespace SOAP3.Controls
{
    public partial class CManageBase : UserControl
    {
        /// <summary>
        /// Data access object supplied through SD. Every query and command goes through it, so it
        /// must be set before Load runs; Load returns early only in design mode.
        /// </summary>
        SOAPData sd;
        /// <summary>
        /// Set while the code itself changes checkboxes or text boxes. Diagnosis_TextChanged and
        /// dgDiagnosis_CellValueChanged then skip those changes, so no row is marked edited and no
        /// second entry is added to the selected grid.
        /// </summary>
        bool IgnoreEvents = false;
        /// <summary>
        /// When false, Save links the checked diagnoses to the highlighted areas. When true,
        /// checking a row clears the others, its areas are shown through SelectIndex, and Save
        /// rewrites its Areas.
        /// </summary>
        internal bool bDirection = false;
        bool bWriteXML = false;
        /// <summary>
        /// Index in dgDiagnosis of the row whose values were edited in the text boxes, or -1.
        /// StoreChangedDiagnosis copies the text boxes into that row and resets it.
        /// </summary>
        private int nDiagnosisChangedRow = -1;
        /// <summary>
        /// Index of the dgDiagnosis row last loaded into the text boxes, or -1. It is reset after
        /// each reload because the old index no longer points to the same row.
        /// </summary>
        private int nDisplayedRow = -1;
        /// <summary>
        /// Row of dgSelectedDiagnosis last clicked, read later by timer1_Tick.
        /// </summary>
        private DataGridViewRow selectedRow = null;
        /// <summary>
        /// Assigned through StatusBar; Load clears its text, so it must be set before the control
        /// loads.
        /// </summary>
        private ToolStripStatusLabel statusBar1;

        public CManageBase()
        {
            InitializeComponent();
        }

        public SOAPData SD
        {
            get { return sd; }
            set { sd = value; }
        }

        public ToolStripStatusLabel StatusBar
        {
            get { return this.statusBar1; }
            set { this.statusBar1 = value; }
        }

        /// <summary>
        /// Called by Save after the grid rows are written; the current mode decides how Areas are
        /// rewritten.
        /// </summary>
        private void UpdateDatabase()
        {
            if( !this.bDirection )      // Update the Selected Areas field loop through the selected diagnosis
                this.UpdateSelectedArea();
            else
                this.UpdateSelectedDiagnosis();
        }

        /// <summary>
        /// Links the highlighted areas to exactly the checked diagnoses. ClearSelectedAreas first
        /// strips those areas from every Diagnosis row, then each checked diagnosis gets them
        /// appended again, so a diagnosis that was unchecked loses them. Rows are matched on
        /// DiagnosisText and ICD9 with LIKE, and only the first row read back is updated.
        /// </summary>
        private void UpdateSelectedArea()
        {
            this.ClearSelectedAreas();
            foreach( DataGridViewRow dr in this.dgSelectedDiagnosis.Rows )
            {
                string sDiagnosis = this.sd.ProcessStringForSQL( dr.Cells["SelectedDiagnosisDescription"].Value.ToString() );
                string sICD9 = this.sd.ProcessStringForSQL( dr.Cells["SelectedICD9"].Value.ToString() );
                string sICD10 = dr.Cells["SelectedICD10"].Value.ToString();
                string sSelectString = this.sd.BuildSelectString("ID, Areas", "Diagnosis") + " WHERE DiagnosisText LIKE '" + sDiagnosis + "' AND ICD9 LIKE '" + sICD9 + "'";
                string sDataRow = this.sd.GetDataRow(sSelectString);
                DataReader dRead = new DataReader(sDataRow);
                if( dRead.ReadLine() != null )
                {
                    string sAreas = dRead["Areas"].ToString();
                    // An empty Areas becomes "|" so appended tokens keep the leading delimiter:
                    // with the appending overloads, "" plus highlighted areas 3 and 7 becomes
                    // "|3|7|".
                    if( sAreas.Length == 0 ) sAreas = "|";
                    sAreas = this.GetSelectedAreas(sAreas);
                    sd.ExecuteDataCommand("UPDATE Diagnosis SET Areas='" + sd.ProcessStringForSQL(sAreas) + "' WHERE ID=" + dRead["ID"]);
                }
            }
        }

        /// <summary>
        /// Rewrites the Areas of each checked diagnosis. ClearAreas removes the areas the subclass
        /// treats as unselected, then GetSelectedAreas appends the selected ones. Tokens the
        /// subclass does not handle are kept.
        /// </summary>
        private void UpdateSelectedDiagnosis()
        {
            foreach( DataGridViewRow dr in this.dgSelectedDiagnosis.Rows )
            {
                string sDiagnosis = this.sd.ProcessStringForSQL(dr.Cells["SelectedDiagnosisDescription"].Value.ToString());
                string sICD9 = this.sd.ProcessStringForSQL(dr.Cells["SelectedICD9"].Value.ToString());
                string sICD10 = dr.Cells["SelectedICD10"].Value.ToString();

                string sSelectString = this.sd.BuildSelectString("ID, Areas", "Diagnosis") + " WHERE DiagnosisText LIKE '" + sDiagnosis + "' AND ICD9 LIKE '" + sICD9 + "'";
                string sDataRow = this.sd.GetDataRow(sSelectString);
                DataReader dRead = new DataReader(sDataRow);
                if( dRead.ReadLine() != null )
                {
                    // Must run before Areas is read below, because ClearAreas writes its result
                    // back into the reader row.
                    this.ClearAreas(dRead);
                    string sAreas = dRead["Areas"].ToString();
                    if( sAreas.Length == 0 ) sAreas = "|";
                    sAreas = this.GetSelectedAreas(sAreas);
                    sd.ExecuteDataCommand("UPDATE Diagnosis SET Areas='" + sd.ProcessStringForSQL(sAreas) + "' WHERE ID=" + dRead["ID"]);
                }
            }
        }

        /// <summary>
        /// Sets column 0 of every row whose Areas contains sFilter as a plain substring, so a
        /// filter "1" also matches "|11|". Rows that do not match keep their current value.
        /// </summary>
        internal void SetGridCheck(string sTable, DataGridView dg, bool bSet, string sFilter)
        {
            foreach( DataGridViewRow dr in dg.Rows )
            {
                if( dr.Cells["Areas"].Value.ToString().IndexOf(sFilter) >= 0 )
                    dr.Cells[0].Value = bSet;
            }
        }

        /// <summary>
        /// Reloads dg from sTable, filtered by Type unless sType is "All". For Diagnosis it also
        /// hides rows marked Deleted unless Show Deleted is checked. The DataTable is named after
        /// sTable, which btnRemoveDiagnosis_Click reads back through DataSource.ToString().
        /// </summary>
        internal void SetGridFilter(DataGridView dg, string sTable, string sType)
        {
            string sSelectString = sd.BuildSelectString( "*", sTable );
            if( sType != "All" )
                sSelectString += " WHERE Type='" + sType + "'";

            // The connector depends on whether a Type clause was added: with "All" the query gains
            // " WHERE (Deleted ...", otherwise " AND (Deleted ...".
            if( sTable == "Diagnosis" && !this.chkShowDeleted.Checked )
                sSelectString += ( sType != "All" ? " AND" : " WHERE" ) + " (Deleted is NULL OR Deleted='false')";

            DataTable dt = new DataTable( sTable );
            string sDataRow = sd.GetDataRow( sSelectString );
            // When the filtered query returns nothing, the grid still needs its columns, because
            // Load and the click handlers look up columns such as ID, Areas and ICD9 by name.
            if( sDataRow.Length > 0 )
            {
                DataReader dRead = new DataReader( sDataRow );
                dRead.AddColumns( dt );
                while( dRead.ReadLine() != null )
                    dRead.AddRow( dt );
            }
            else
            {
                // This unfiltered query only supplies the columns. No rows are added in this
                // branch, so the grid shows an empty table.
                sSelectString = sd.BuildSelectString( "*", sTable );
                sDataRow = sd.GetDataRow( sSelectString );
                DataReader dr = new DataReader( sDataRow );
                dr.AddColumns( dt );
                if( dt.Columns.Count == 0 )     // An empty table gives no header line: take the columns from the query
                    new System.Data.SqlClient.SqlDataAdapter( sSelectString, sd.SqlServer ).Fill( dt );
            }

            dg.DataSource = dt;
        }

        /// <summary>
        /// Hook for UpdateSelectedDiagnosis. The base does nothing, so the Areas read from the row
        /// are kept and only appended to.
        /// </summary>
        internal virtual void ClearAreas( DataReader dr )
        {
        }

        /// <summary>
        /// Removes the "|n|" token of each listed item and keeps one delimiter. Removing 3 from
        /// "|3|7|" finds index 0 and joins "" with the text from index 2, giving "|7|". Only the
        /// first occurrence of each token goes, and the result is written back into the reader row.
        /// </summary>
        internal void ClearAreas( DataReader dr, ArrayList arrayList )
        {
            string sAreas = dr["Areas"].ToString();
            for( int ii = 0; ii < arrayList.Count; ii++ )
            {
                SOAPpb bpp = (SOAPpb)arrayList[ii];
                string sFindString = "|" + bpp.Index + "|";
                int nIndex = sAreas.IndexOf( sFindString );
                if( nIndex >= 0 ) sAreas = sAreas.Substring( 0, nIndex ) + sAreas.Substring( nIndex + sFindString.Length - 1 );
            }

            dr["Areas"] = sAreas;
        }

        /// <summary>
        /// Same removal as the ArrayList overload, but only for segments that are not highlighted,
        /// so highlighted ones stay linked.
        /// </summary>
        internal void ClearAreas( DataReader dr, SortedList<int, Segment> segments )
        {
            string sAreas = dr["Areas"].ToString();
            foreach( int nKey in segments.Keys )
            {
                if( !segments[nKey].Highlighted )
                {
                    string sFindString = "|" + segments[nKey].SegmentNum + "|";
                    int nIndex = sAreas.IndexOf( sFindString );
                    if( nIndex >= 0 ) sAreas = sAreas.Substring( 0, nIndex ) + sAreas.Substring( nIndex + sFindString.Length - 1 );
                }
            }

            dr["Areas"] = sAreas;
        }

        /// <summary>
        /// Hook for UpdateSelectedArea; the base clears nothing.
        /// </summary>
        internal virtual void ClearSelectedAreas()
        {
        }

        /// <summary>
        /// For each highlighted segment, finds every Diagnosis row whose Areas contains its "|n|"
        /// token and writes the row back without it. The LIKE pattern only narrows the rows;
        /// IndexOf confirms the token before the update.
        /// </summary>
        internal void ClearSelectedAreas( SortedList<int, Segment> segments )
        {
            foreach( int nKey in segments.Keys )
            {
                if( segments[nKey].Highlighted )
                {
                    string sFindString = "|" + segments[nKey].SegmentNum.ToString() + "|";
                    string sSelectString = sd.BuildSelectString( "ID, Areas", "Diagnosis" );
                    sSelectString += " WHERE Areas like '%" + sFindString + "%'";
                    string sDataRow = sd.GetDataRow( sSelectString );
                    DataReader dr = new DataReader( sDataRow );

                    while( dr.ReadLine() != null )
                    {
                        string sSelectedAreas = dr["Areas"];
                        int nIndex = sSelectedAreas.IndexOf( sFindString );
                        if( nIndex >= 0 )
                        {
                            sSelectedAreas = sSelectedAreas.Substring( 0, nIndex ) + sSelectedAreas.Substring( nIndex + sFindString.Length - 1 );
                            sd.ExecuteDataCommand( "UPDATE Diagnosis SET Areas='" + sd.ProcessStringForSQL( sSelectedAreas ) + "' WHERE ID=" + dr["ID"] );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as the Segment overload, but for every listed item, with no highlight test.
        /// </summary>
        internal void ClearSelectedAreas( ArrayList arrayList )
        {
            for( int ii = 0; ii < arrayList.Count; ii++ )
            {
                SOAPpb bpp = (SOAPpb)arrayList[ii];
                string sFindString = "|" + bpp.Index + "|";
                string sSelectString = sd.BuildSelectString( "ID, Areas", "Diagnosis" );
                sSelectString += " WHERE Areas like '%" + sFindString + "%'";
                string sDataRow = sd.GetDataRow( sSelectString );
                DataReader dr = new DataReader( sDataRow );

                while( dr.ReadLine() != null )
                {
                    string sSelectedAreas = dr["Areas"];
                    int nIndex = sSelectedAreas.IndexOf( sFindString );
                    if( nIndex >= 0 )
                    {
                        sSelectedAreas = sSelectedAreas.Substring( 0, nIndex ) + sSelectedAreas.Substring( nIndex + sFindString.Length - 1 );
                        sd.ExecuteDataCommand( "UPDATE Diagnosis SET Areas='" + sd.ProcessStringForSQL( sSelectedAreas ) + "' WHERE ID=" + dr["ID"] );
                    }
                }
            }
        }

        /// <summary>
        /// Unchecks every available diagnosis and empties the selected grid. EndEdit commits any
        /// cell being edited before the values are changed.
        /// </summary>
        internal virtual void ClearSelections()
        {
            this.dgDiagnosis.EndEdit();
            foreach( DataGridViewRow dr in this.dgDiagnosis.Rows )
                dr.Cells[0].Value = false;
            this.dgSelectedDiagnosis.EndEdit();
            this.dgSelectedDiagnosis.Rows.Clear();
            this.EnableButtons();
        }

        /// <summary>
        /// Add needs a non-blank description and ICD9; ICD10, modifier and Snomed may be empty.
        /// </summary>
        internal virtual void EnableButtons()
        {
            this.btnAddDiagnosis.Enabled = (this.txtDiagnosis.Text.Trim().Length > 0 && this.txtICD9.Text.Trim().Length > 0);
        }

        /// <summary>
        /// Type value used to filter and insert Diagnosis rows. The base returns "", which
        /// SetGridFilter turns into Type=''; only "All" drops the filter.
        /// </summary>
        internal virtual string GetDiagnosisType()
        {
            return "";
        }

        /// <summary>
        /// Hook that appends the selected areas to a pipe-delimited list; the base returns the list
        /// unchanged.
        /// </summary>
        internal virtual string GetSelectedAreas( string sSelectedAreas )
        {
            return sSelectedAreas;
        }

        /// <summary>
        /// Appends "n|" for each listed item whose "|n|" token is missing, so the input must end
        /// with "|". For example, "|3|" with items 3 and 7 gives "|3|7|", and items already present
        /// are not duplicated.
        /// </summary>
        internal string GetSelectedAreas( string sSelectedAreas, ArrayList arrayList )
        {
            for( int ii = 0; ii < arrayList.Count; ii++ )
            {
                SOAPpb bpp = (SOAPpb)arrayList[ii];
                string sSearchString = "|" + bpp.Index + "|";
                if( sSelectedAreas.IndexOf( sSearchString ) < 0 ) sSelectedAreas = sSelectedAreas + bpp.Index + "|";
            }

            return sSelectedAreas;
        }

        /// <summary>
        /// Same append, for highlighted segments only. Keys are walked in SortedList order, so new
        /// tokens are added in ascending key order.
        /// </summary>
        internal string GetSelectedAreas( string sSelectedAreas, SortedList<int, Segment> segments )
        {
            foreach ( int nKey in segments.Keys )
            {
                if( segments[ nKey ].Highlighted )
                {
                    string sSearchString = "|" + segments[ nKey ].SegmentNum + "|";
                    if( sSelectedAreas.IndexOf( sSearchString ) < 0 ) sSelectedAreas = sSelectedAreas + segments[ nKey ].SegmentNum + "|";
                }
            }

            return sSelectedAreas;
        }

        /// <summary>
        /// Called with each area token of a checked diagnosis in direction mode; the base does
        /// nothing.
        /// </summary>
        internal virtual void SelectIndex( string sItem )
        {
        }

        /// <summary>
        /// Receives the mode being left, since btnDirection_Click calls it before flipping
        /// bDirection.
        /// </summary>
        internal virtual void SetDirection( bool bDirection )  // Must be overridden
        {
        }

        /// <summary>
        /// Assumes the third parent up is the DataManagement2 form; the cast throws if the control
        /// is hosted differently.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            ((DataManagement2)this.Parent.Parent.Parent).Close();
        }

        private void CManageBase_Load( object sender, EventArgs e )
        {
            // Design mode stops here because SD is not assigned in the designer.
            if( DesignMode == true ) return;

            this.SetGridFilter( dgDiagnosis, "Diagnosis", GetDiagnosisType() );
            // The DataGridView column indexer returns null for a missing name, so each of these
            // lines throws if the Diagnosis table lacks that column.
            this.dgDiagnosis.Columns["ID"].Visible = false;
            this.dgDiagnosis.Columns["Areas"].Visible = false;
            this.dgDiagnosis.Columns["Type"].Visible = false;

            // Throws if StatusBar was not assigned before the control loaded.
            this.StatusBar.Text = "";
            this.dgDiagnosis.Columns["DiagnosisID"].HeaderText = "ID";
            this.dgDiagnosis.Columns["DiagnosisID"].Width = 20;
            this.dgDiagnosis.Columns["DiagnosisText"].HeaderText = "Available Diagnosis";
            this.dgDiagnosis.Columns["ICD9"].Width = 30;
            this.dgDiagnosis.Columns["Modifier"].Width = 30;
            this.dgDiagnosis.Columns["ICD10"].Width = 30;
            this.dgDiagnosis.Columns["Snomed"].Width = 50;

            this.dgDiagnosis.Columns["DiagnosisText"].SortMode = DataGridViewColumnSortMode.Automatic;
            dgDiagnosis.Sort( dgDiagnosis.Columns["DiagnosisText"], System.ComponentModel.ListSortDirection.Ascending );
            this.EnableButtons();
        }

        /// <summary>
        /// Inserts a Diagnosis row from the text boxes, with the next DiagnosisID and empty Areas,
        /// then reloads the grid.
        /// </summary>
        private void btnAddDiagnosis_Click( object sender, EventArgs e )
        {
            if( !sd.CheckPermissions( true, SOAPData.permissiontypes._Administration, 2 ) ) return;

                string sDiagnosisType = GetDiagnosisType();

            // The duplicate test covers only the rows currently loaded, which are filtered by type
            // and, unless Show Deleted is checked, exclude deleted rows. A match on ICD9 alone
            // cancels the add without any message.
            for( int ii = 0; ii < this.dgDiagnosis.Rows.Count; ii++ )  // This acts like a unique index on diagnosis ICD9 pairs
            {
                if( this.dgDiagnosis.Rows[ii].Cells["ICD9"].Value.ToString().Trim() == this.txtICD9.Text.Trim() )
                    return;                                                 // Do not add
            }

            int nDiagnosisID = this.sd.GetNextID( "DiagnosisID", "Diagnosis" );
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add( "DiagnosisID", nDiagnosisID.ToString() );
            dict.Add( "Areas", "" );
            dict.Add( "DiagnosisText", sd.ProcessStringForSQL( txtDiagnosis.Text ) );
            dict.Add( "ICD9", sd.ProcessStringForSQL( this.txtICD9.Text ) );
            dict.Add( "ICD10", sd.ProcessStringForSQL( this.txtICD10.Text ) );
            dict.Add( "Modifier", sd.ProcessStringForSQL( this.txtModifier.Text ) );
            dict.Add( "Type", sDiagnosisType );
            dict.Add( "Snomed", sd.ProcessStringForSQL( txtSnomed.Text ) );

            string sInsertString = this.sd.BuildInsertString( dict, "Diagnosis" );
            this.sd.ExecuteDataCommand( sInsertString );

            // Reloading rebuilds the rows, so both row indexes go back to -1. Otherwise a later
            // Save could copy the text boxes into whatever row now sits at the old index.
            this.SetGridFilter( this.dgDiagnosis, "Diagnosis", GetDiagnosisType() );
            this.nDiagnosisChangedRow = -1;
            this.nDisplayedRow = -1;
        }

        /// <summary>
        /// Order matters here: selections from the old mode are cleared, the subclass is told the
        /// old mode, then the flag and the label are switched.
        /// </summary>
        private void btnDirection_Click(object sender, EventArgs e)
        {
            this.ClearSelections();
            this.SetDirection( this.bDirection );

            this.bDirection = !this.bDirection;
            this.lblDirection.Text = this.bDirection ? "Select Areas for the Selected Diagnosis and Plans" : "Select Diagnosis and Plans for the Selected Area";
        }

        private void btnRemoveDiagnosis_Click(object sender, EventArgs e)
        {
            if( !sd.CheckPermissions( true, SOAPData.permissiontypes._Administration, 2 ) ) return;
            // Requires exactly one selected row.
            if( this.dgDiagnosis.SelectedRows.Count != 1 ) return;

            DataGridViewRow dr = this.dgDiagnosis.SelectedRows[0];
            // DataTable.ToString returns its TableName, which SetGridFilter sets. Diagnosis rows
            // are only marked Deleted='True' and the grid reloaded; rows of any other table are
            // deleted outright.
            if( this.dgDiagnosis.DataSource.ToString() == "Diagnosis" )
            {
                    // Mark as inactive
                sd.ExecuteDataCommand("UPDATE " + this.dgDiagnosis.DataSource.ToString() + " SET Deleted='True' WHERE ID=" + dr.Cells["ID"].Value.ToString());
                this.SetGridFilter( this.dgDiagnosis, "Diagnosis", GetDiagnosisType() );
                return;
            }

             sd.ExecuteDataCommand("DELETE " + this.dgDiagnosis.DataSource.ToString() + " WHERE ID=" + dr.Cells["ID"].Value.ToString());
            this.dgDiagnosis.Rows.Remove(this.dgDiagnosis.SelectedRows[0]);
        }

        /// <summary>
        /// Fills description, ICD9, ICD10 and Snomed when the lookup dialog closes with OK. The
        /// description and ICD9 boxes raise Diagnosis_TextChanged, so if a row is displayed it is
        /// marked changed and Save copies these values into it.
        /// </summary>
        private void btnSearchSnomed_Click( object sender, EventArgs e )
        {
            CodeLookup cl = new CodeLookup( sd );
            DialogResult dlgResult = cl.ShowDialog();
            if( dlgResult == DialogResult.OK )
            {
                txtDiagnosis.Text = cl.Description;
                txtICD9.Text = cl.ICD9;
                txtICD10.Text = cl.ICD10;
                txtSnomed.Text = cl.Snomed;
            }
        }

        /// <summary>
        /// StoreChangedDiagnosis runs first so edits still in the text boxes reach the grid. Every
        /// loaded row is then written back in full, including Deleted, before Areas are rewritten
        /// and the grid reloaded.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if( !sd.CheckPermissions( true, SOAPData.permissiontypes._Administration, 2 ) ) return;

            this.StoreChangedDiagnosis();

            foreach( DataGridViewRow dr in this.dgDiagnosis.Rows )
            {
                string sIDKey = dr.Cells["ID"].Value.ToString();
                string sSQL = "UPDATE Diagnosis SET";
                sSQL += " DiagnosisText='" + sd.ProcessStringForSQL(dr.Cells["DiagnosisText"].Value.ToString()) + "',";
                sSQL += " ICD9='" + sd.ProcessStringForSQL(dr.Cells["ICD9"].Value.ToString()) + "',";
                sSQL += " ICD10='" + sd.ProcessStringForSQL(dr.Cells["ICD10"].Value.ToString()) + "',";
                sSQL += " Modifier='" + sd.ProcessStringForSQL(dr.Cells["Modifier"].Value.ToString()) + "',";
                sSQL += " Snomed='" + sd.ProcessStringForSQL(dr.Cells["Snomed"].Value.ToString()) + "',";
                // A database null in Deleted converts to an empty string and is written back as
                // ''.
                sSQL += " Deleted='" + sd.ProcessStringForSQL(dr.Cells["Deleted"].Value.ToString()) + "'";
                sSQL += " WHERE ID=" + sIDKey;
                sd.ExecuteDataCommand( sSQL );
            }
            // Runs after the rows are written, so the area lookups, which match on DiagnosisText
            // and ICD9, find the saved values.
            this.UpdateDatabase();
            this.SetGridFilter(this.dgDiagnosis, "Diagnosis", GetDiagnosisType());
            this.nDisplayedRow = -1;

            this.EnableButtons();
        }

        private void Diagnosis_TextChanged( object sender, EventArgs e )
        {
            if( this.IgnoreEvents ) return;
            // With no row displayed, nDisplayedRow is -1, so the edit marks nothing and only feeds
            // Add.
            this.nDiagnosisChangedRow = this.nDisplayedRow;
            this.EnableButtons();
        }

        // Text-box edits of the displayed row go into its grid cells.
        private void StoreChangedDiagnosis()
        {
            // Snomed is not copied, so only description, ICD9, ICD10 and modifier edits reach the
            // grid.
            if( this.nDiagnosisChangedRow >= 0 ) 
            {
                dgDiagnosis.Rows[ this.nDiagnosisChangedRow ].Cells["DiagnosisText"].Value = this.txtDiagnosis.Text.Trim();
                dgDiagnosis.Rows[ this.nDiagnosisChangedRow ].Cells["ICD9"].Value = this.txtICD9.Text.Trim();
                dgDiagnosis.Rows[ this.nDiagnosisChangedRow ].Cells["ICD10"].Value = this.txtICD10.Text.Trim();
                dgDiagnosis.Rows[ this.nDiagnosisChangedRow ].Cells["Modifier"].Value = this.txtModifier.Text.Trim();
            }
            this.nDiagnosisChangedRow = -1;
        }

        /// <summary>
        /// A click on a data row toggles its checkbox when it lands in column 0, then loads the row
        /// into the text boxes. Header clicks have row index -1 and are ignored.
        /// </summary>
        private void dgDiagnosis_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if( e.RowIndex >= 0 )
            {
                DataGridViewRow dr = dgDiagnosis.Rows[e.RowIndex];
                if( e.ColumnIndex == 0 )     // Hit the check box
                {
                    // Stops dgDiagnosis_CellValueChanged from adding or removing the entry a
                    // second time while this handler changes column 0.
                    this.IgnoreEvents = true;
                    // In direction mode this unchecks every row, including the clicked one. The
                    // branch below therefore always checks it, and only one diagnosis stays
                    // selected.
                    if( this.bDirection ) this.ClearSelections();

                    object oValue = dr.Cells[0].Value;
                    if( oValue == null || ( oValue != null && (bool)oValue == false ) )
                    {
                        dr.Cells[0].Value = true;
                        int nIndex = this.dgSelectedDiagnosis.Rows.Add( 1 );
                        this.dgSelectedDiagnosis["SelectedDiagnosisDescription", nIndex].Value = dr.Cells["DiagnosisText"].Value;
                        this.dgSelectedDiagnosis["SelectedICD9", nIndex].Value = dr.Cells["ICD9"].Value;
                        this.dgSelectedDiagnosis["SelectedICD10", nIndex].Value = dr.Cells["ICD10"].Value;
                        this.dgSelectedDiagnosis["SelectedDiagnosis", nIndex].Value = true;
                    }
                    else
                    {
                        dr.Cells[0].Value = false;
                        // Entries are matched on DiagnosisText and ICD9 joined by "|"; every
                        // matching entry in the selected grid is removed.
                        string sFindString = dr.Cells["DiagnosisText"].Value.ToString() + "|" + dr.Cells["ICD9"].Value.ToString();
                        foreach( DataGridViewRow drow in this.dgSelectedDiagnosis.Rows )
                        {
                            string sFindString1 = drow.Cells["SelectedDiagnosisDescription"].Value.ToString() + "|" + drow.Cells["SelectedICD9"].Value.ToString();
                            if( sFindString == sFindString1 )
                                this.dgSelectedDiagnosis.Rows.Remove( drow );
                        }
                    }
                    this.IgnoreEvents = false;

                    if( this.bDirection && (bool)dr.Cells[0].Value )
                    { // Select each area listed in the '|' separated Areas string
                        string sAreas = dr.Cells["Areas"].Value.ToString();
                        // For example, Areas "|3|7|" splits into "", "3", "7", "". The empty
                        // pieces are skipped, so SelectIndex gets "3" and then "7".
                        string[] sAreasArray = sAreas.Split( "|".ToCharArray() );
                        foreach( string sItem in sAreasArray )
                        {
                            if( sItem.Length > 0 )
                                this.SelectIndex( sItem );
                        }
                    }
                }

                // Edits of the previously displayed row are saved into its cells before the text
                // boxes are overwritten with the clicked row. In the reverse order those edits
                // would be lost.
                this.StoreChangedDiagnosis();

                // Loading the boxes must not count as an edit, so the text-change handler is
                // suppressed.
                this.IgnoreEvents = true;
                this.txtDiagnosis.Text = dr.Cells["DiagnosisText"].Value.ToString();
                this.txtICD9.Text = dr.Cells["ICD9"].Value.ToString();
                this.txtICD10.Text = dr.Cells["ICD10"].Value.ToString();
                this.txtModifier.Text = dr.Cells["Modifier"].Value.ToString();
                this.txtSnomed.Text = dr.Cells["Snomed"].Value.ToString();
                this.nDisplayedRow = dr.Index;
                this.IgnoreEvents = false;
            }
        }

        /// <summary>
        /// Keeps the selected grid in step with column 0 for changes made outside the click
        /// handler, such as ClearSelections and timer1_Tick.
        /// </summary>
        private void dgDiagnosis_CellValueChanged( object sender, DataGridViewCellEventArgs e )
        {
            if( this.IgnoreEvents ) return;

            if( e.ColumnIndex == 0 && e.RowIndex >= 0 )     // This could be reported twice
            {
                DataGridViewRow dr = dgDiagnosis.Rows[ e.RowIndex ];
                bool bSelected = (bool)dr.Cells[0].Value;
                if( bSelected == true )
                {
                    int nIndex = this.dgSelectedDiagnosis.Rows.Add(1);
                    this.dgSelectedDiagnosis["SelectedDiagnosisDescription", nIndex].Value = dr.Cells["DiagnosisText"].Value;
                    this.dgSelectedDiagnosis["SelectedICD9", nIndex].Value = dr.Cells["ICD9"].Value;
                    this.dgSelectedDiagnosis["SelectedICD10", nIndex].Value = dr.Cells["ICD10"].Value;
                    this.dgSelectedDiagnosis["SelectedDiagnosis", nIndex].Value = true;
                }
                else
                {
                    string sFindString = dr.Cells["DiagnosisText"].Value.ToString() + "|" + dr.Cells["ICD9"].Value.ToString();
                    foreach( DataGridViewRow drow in this.dgSelectedDiagnosis.Rows )
                    {
                        string sFindString1 = drow.Cells["SelectedDiagnosisDescription"].Value.ToString() + "|" + drow.Cells["SelectedICD9"].Value.ToString();
                        if( sFindString == sFindString1 )
                            this.dgSelectedDiagnosis.Rows.Remove( drow );
                    }
                }
            }
        }

        /// <summary>
        /// Only records the row and starts timer1; the uncheck happens in timer1_Tick after this
        /// handler has returned.
        /// </summary>
        private void dgSelectedDiagnosis_CellMouseClick( object sender, DataGridViewCellMouseEventArgs e )
        {
            if( e.RowIndex >= 0 )
            {
                this.selectedRow = this.dgSelectedDiagnosis.Rows[e.RowIndex];
                this.timer1.Enabled = true;
            }
        }

        /// <summary>
        /// Disabled first so the tick runs once per click. Unchecking the matching dgDiagnosis rows
        /// raises dgDiagnosis_CellValueChanged, which removes the entry from the selected grid;
        /// this method never removes it directly.
        /// </summary>
        private void timer1_Tick( object sender, EventArgs e )
        {
            this.timer1.Enabled = false;
            this.dgDiagnosis.EndEdit();
            string sFindString = this.selectedRow.Cells["SelectedDiagnosisDescription"].Value.ToString() + "|" + this.selectedRow.Cells["SelectedICD9"].Value.ToString();
            this.dgDiagnosis.EndEdit();
            foreach( DataGridViewRow dr in this.dgDiagnosis.Rows )
            {
                string sFindString1 = dr.Cells["DiagnosisText"].Value.ToString() + "|" + dr.Cells["ICD9"].Value.ToString();
                if( sFindString1 == sFindString )
                {
                    dr.Cells[0].Value = false;
                }
            }
        }

        /// <summary>
        /// Reloads so the Deleted filter in SetGridFilter is applied or dropped to match the
        /// checkbox.
        /// </summary>
        private void chkShowDeleted_CheckedChanged( object sender, EventArgs e )
        {
            this.SetGridFilter( this.dgDiagnosis, "Diagnosis", GetDiagnosisType() );
        }
    }
}
