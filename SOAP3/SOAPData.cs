/*
 * Part of the SOAPData class that holds session state and the low-level SQL helpers the rest of
 * the class builds on. Session state covers the current patient, visit, provider and user, a main
 * data connection, numbered image connections and a progress window. Reads go through GetDataRow,
 * GetDirectDataRow and GetImageRow, which flatten a result set into text: a header line of
 * name,type pairs joined by '~', then one '~'-joined line per row, with an optional SHA tag at the
 * end. Writes go through ExecuteDataCommand, ExecuteImageCommand and the insert helpers, which
 * refuse UPDATE or INSERT text when m_Type is Violated or Restricted. EncryptData caches each
 * database's Version.CurrentVer text and looks for a "+column|table+" marker in it, and
 * CheckEncryption, CheckDecryption and CheckInsertDecryption use that answer to wrap columns and
 * values in DecryptByKey or EncryptByKey expressions.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

using DataReaderClass;
using ICSharpCode.SharpZipLib.Zip;
using Jalvinor.TRM.TRMPreview;

namespace SOAP3
{
    public partial class SOAPData
    {
        public bool Verbose { get; set; }

        public bool AuditDisabled { get; set; }

        public int nType = 92734;
        private const int n1 = 44693;
        private const int n2 = 49809;
        private const int n4 = 27384;
        private const int n8 = 60192;

        private const int nTrial = 60752;
        private const int nProvisional = 57388;
        private const int nSingle = 35255;
        private const int nRestricted = 62351;
        private const int nExpired = 57373;

        private bool bEncryptData;
        private bool bRestart;
        private bool bInitializeOnce = true;
        public bool ShowMax { get; set; }
        private bool bInitialized;
        /// <summary>
        /// Keyed by "+column|table+" (for example "+Name|Patients+") and giving the column's SQL
        /// type name and length; CheckEncryption returns an empty string for a missing key, while
        /// CheckDecryption and CheckInsertDecryption index it directly and throw
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<String, ColumnType> lTableFieldLengths = new Dictionary<String, ColumnType>();
        /// <summary>
        /// Table name to its column names; the encryption helpers look here for an "Encrypted" +
        /// column companion before they decide how to read or write a non-varchar column.
        /// </summary>
        private Dictionary<String, List<String>> lTableFields = new Dictionary<String, List<String>>();
        public type m_Type;
        public int PracticeType { get; set; }
        private List<string> lImageDatabases = new List<string>();
        private int mnImageDatabaseSize = 50;
        /// <summary>
        /// When true, GetDirectDataRow and GetImageRow append an &lt;SHA&gt;...&lt;/SHA&gt; tag
        /// holding a SHA-1 hash of the returned text, but only when that text is non-empty.
        /// </summary>
        private bool bUseCRC = true;
        private bool mbEmergencyAccessActive;
        public bool bVersionRestart;
        private SqlConnection dcSqlServerMaster;
        private SqlConnection dcSqlServer = null;
        /// <summary>
        /// Image connections keyed by database number; SqlServerImages returns the entry for
        /// mnCurrentDatabase, or null if none was added under that number.
        /// </summary>
        private SortedList<int, SqlConnection> dcSqlServerImages = new SortedList<int, SqlConnection>();
        private Dictionary<string, SqlDataAdapter> da = new Dictionary<string, SqlDataAdapter>();
        public SqlConnection AuditsServer;

        private string msComputerSN = string.Empty;
        private string msZipPW = string.Empty;
        protected string msPer = string.Empty;

        /// <summary>
        /// zipPW reads characters at fixed positions from this string and the next one, so editing
        /// either text changes the value zipPW returns, and shortening them below the indices it
        /// uses makes it throw IndexOutOfRangeException.
        /// </summary>
        private string msCopyright = "This program and all its contents a copyrighted. 2004, 2005, 2006, 2007, 2008, 2009, 2010, 2011, 2012, 2013, 2014";
        private string msGenericError = "An error has occurred. Please notify ZalmeDex tech support 8-5 eastern.";

        /// <summary>
        /// Selects which entry of dcSqlServerImages every image helper works against through
        /// SqlServerImages.
        /// </summary>
        private int mnCurrentDatabase = 0;
        /// <summary>
        /// The current patient, visit, provider and user ids, and the last backup day, start at -1
        /// until a caller sets them through the matching properties.
        /// </summary>
        private int nCurrentPatient = -1;
        private int nCurrentVisit = -1;
        private int nCurrentProvider = -1;
        private int nCurrentUser = -1;
        private int nLastBackupDay = -1;
        public Boolean ShowAcupuncture { get; set; }

        private PageProgress pp = new PageProgress();

        public PageProgress ProgressDisplay
        {
            get { return pp; }
        }

        /// <summary>
        /// The getter returns the text shown in the progress window. The setter shows the window if
        /// it is hidden, then splits the value on '|': "Saving records|Backup" sets the caption to
        /// "Backup" and the progress text to "Saving records".
        /// </summary>
        public string ProgressMessage
        {
            get { return pp.Progress; }
            set
            {
                if (!pp.Visible)
                    pp.Show();

                String sMessage = value;
                String[] sSplit = sMessage.Split('|');
                if (sSplit.Length > 1)
                {
                    pp.Text = sSplit[1];
                }
                else
                {
                    pp.Text = "Progress";
                    // A cancel button is shown only when no caption part was given; the captioned
                    // branch leaves the button as it was.
                    pp.ShowCancelButton(true);
                }
                pp.Progress = sSplit[0];
                // Pumps pending window messages so the progress window repaints while the caller
                // keeps the UI thread busy with its work.
                Application.DoEvents();
            }
        }

        public void HideProgress()
        {
            pp.Hide();
        }

        /// <summary>
        /// "Empty" marks the cached Version.CurrentVer text as not loaded; EncryptData fills these
        /// on first use and ResetColumns puts the marker back.
        /// </summary>
        private string sDataColumns = "Empty";
        private string sImageColumns = "Empty";

        private bool bDatabaseOpen = false;
        private bool bImageDatabaseOpen = false;

        private bool bAdmin;
        public int VisitIDLimit { get; set; }
        private bool mbLoggedOff;
        private Form mhCurrentForm;
        private bool bDeductibleAsInsurance;
        private Thread mProcThread;
        public Dictionary<String, int> Providers = new Dictionary<string, int>();
        private List<String> sTables = new List<string>();
        private Dictionary<String, UserVariable> lVariables = new Dictionary<string, UserVariable>();
        public string SelectedAreas { get; set; }
        public string SelectedExtremities { get; set; }
        public string SelectedMuscles { get; set; }
        public string SelectedTendernessAreas { get; set; }
        public int NumberOfAreas { get; set; }
        public StringBuilder sbError;
        private bool bPermissionsOK;
        private String sReload = "";
        private String sMachineID = "";
        private string sRemoteResponse = string.Empty;
        private Dictionary<String, String> lLanguageCodes = new Dictionary<string, string>();
        private Dictionary<String, String> lSnomedCodes = new Dictionary<string, string>();
        private bool bShowButtonBar = true;

        public SqlConnection SqlServer
        {
            get { return dcSqlServer; }
        }
        /// <summary>
        /// Returns null when no image connection is registered for the current database number,
        /// which is why every image helper checks for null before it uses this.
        /// </summary>
        public SqlConnection SqlServerImages
        {
            get {
                if (dcSqlServerImages.ContainsKey(mnCurrentDatabase))
                    return dcSqlServerImages[mnCurrentDatabase];
                else
                    return null; 
            }
        }

        public List<string> ImageDatabases
        {
            get { return lImageDatabases; }
        }

        public Dictionary<String, SqlDataAdapter> DA
        {
            get { return da; }
        }

        public bool DatabaseOpen
        {
            set { bDatabaseOpen = value; }
            get { return bDatabaseOpen; }
        }

        public bool ImageDatabaseOpen
        {
            set { bImageDatabaseOpen = value; }
            get { return bImageDatabaseOpen; }
        }

        public string ComputerSN
        {
            get { return msComputerSN; }
        }

        private bool EmergencyAccessActive
        {
            set { mbEmergencyAccessActive = value; }
            get { return mbEmergencyAccessActive; }
        }

        /// <summary>
        /// Returns the machine id part of the ComputerSN user variable. On first use, when the
        /// variable is empty, it stores a value built from sName, today's date and zipPW, and
        /// returns zipPW itself.
        /// </summary>
        private String GetComputer(String sName)
        {
            msComputerSN = GetUserVariable<string>("ComputerSN");

            // If it is the first time running or prior to version 5 the server name isn't stored
            // in the variable so convert the machine id to the server name
            if (msComputerSN.Length == 0)
            {
                string sZipPW = zipPW;
                // The date is formatted as ddMMyyyy, which is eight characters for a four-digit
                // year; the later branches strip exactly that many characters after the name.
                msComputerSN = ConvertToString(sName + DateTime.Now.ToString("ddMMyyyy") + sZipPW);
                SetUserVariable("ComputerSN", msComputerSN);
                msComputerSN = sZipPW;
            }
            else if (msComputerSN.StartsWith(sName))
            {
                // Only the length of today's date is used, not its value: with sName "SRV" the
                // first 3 + 8 = 11 characters are dropped and the rest is returned.
                msComputerSN = msComputerSN.Substring(sName.Length + DateTime.Now.ToString("ddMMyyyy").Length);
            }
            else
            {
                // Strip off server name and extract machine id.
                msComputerSN = msComputerSN.Substring(SystemInformation.ComputerName.Length + DateTime.Now.ToString("ddMMyyyy").Length);
            }

            return msComputerSN;
        }

        internal string GetComputerName()
        {
            // Falls back to the local machine name when the variable is unset, and drops a
            // trailing "||" so the caller gets the plain joined name.
            string sValue = GetUserVariable<string>("ComputerName", SystemInformation.ComputerName);
            if (sValue.EndsWith("||"))
                sValue = sValue.Substring(0, sValue.Length - 2);
            return sValue;
        }

        /// <summary>
        /// Joins the parts with '|' (["A","B"] becomes "A|B"), writes that single line to
        /// Server.dat in a subfolder of the roaming application-data folder, and saves the same
        /// value in the ComputerName user variable.
        /// </summary>
        public void SetComputerName(string[] sComputerName)
        {
            string sName = "";
            foreach (string sPart in sComputerName)
            {
                if (sName.Length > 0)
                    sName += "|";
                sName += sPart;
            }

            string sPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZalmeDex");
            if (!Directory.Exists(sPath))
                Directory.CreateDirectory(sPath);
            string sFilename = Path.Combine(sPath, "Server.dat");

            // StreamWriter with only a path overwrites any existing Server.dat, so the file holds
            // only the latest name.
            StreamWriter sw = new StreamWriter(sFilename);
            sw.WriteLine(sName);
            sw.Close();

            SetUserVariable("ComputerName", sName);
        }

        private string zipPW
        {
            get
            {
                // Built at each call from characters at fixed positions of msCopyright and
                // msGenericError plus a literal character; GetComputer uses the result on its
                // first-run path.
                return "" + msCopyright[82] + msCopyright[42] + msGenericError[62] + msCopyright[76] + "v" + msGenericError[33] + msCopyright[58] + msGenericError[5];
            }
        }

        public bool Admin
        {
            set { bAdmin = value; }
            get { return bAdmin; }
        }

        public int CurrentPatient
        {
            set { nCurrentPatient = value; }
            get { return nCurrentPatient; }
        }

        public int CurrentVisit
        {
            set { nCurrentVisit = value; }
            get { return nCurrentVisit; }
        }

        public int CurrentProvider
        {
            set { nCurrentProvider = value; }
            get { return nCurrentProvider; }
        }

        public int CurrentUser
        {
            set { nCurrentUser = value; }
            get { return nCurrentUser; }
        }

        public int LastBackupDay
        {
            set { nLastBackupDay = value; }
            get { return nLastBackupDay; }
        }

        /// <summary>
        /// Forces the next EncryptData call for each database to query the Version table again, for
        /// example after the stored markers change.
        /// </summary>
        internal void ResetColumns()
        {
            sDataColumns = "Empty";
            sImageColumns = "Empty";
        }

        public bool LoggedOff
        {
            set { mbLoggedOff = value; }
            get { return mbLoggedOff; }
        }

        public Form CurrentForm
        {
            set { mhCurrentForm = value; }
            get { return mhCurrentForm; }
        }

        public bool DeductibleAsInsurance
        {
            set { bDeductibleAsInsurance = value; }
            get { return bDeductibleAsInsurance; }
        }

        /// <summary>
        /// Answers whether a "+column|table+" marker appears in the database's Version.CurrentVer
        /// text. Keys containing "|Blobs" past the first character are checked against the image
        /// database, and all other keys against the data database.
        /// </summary>
        internal bool EncryptData(string sCheck)
        {
            // Load either images or data table columns
            if (sCheck.IndexOf("|Blobs") > 0)
            {
                // The query runs only while the cache holds the "Empty" marker; if the Version
                // table returns no row the marker stays and the query repeats on the next call.
                if (sImageColumns == "Empty")
                {
                    String sCmd = "SELECT CurrentVer FROM Version";
                    String sRow = GetImageRow(sCmd);

                    DataReader dr = new DataReader(sRow);
                    if (dr.ReadLine() != null)
                    {
                        sImageColumns = dr["CurrentVer"];
                    }
                }
                // A plain substring test, so "+Notes|Blobs+" matches only if that exact text, plus
                // signs included, appears in the cached value.
                return sImageColumns.IndexOf(sCheck) >= 0;
            }

            if (sDataColumns == "Empty")
            {
                String sCmd = "SELECT CurrentVer FROM Version";
                String sRow = GetDataRow(sCmd);

                DataReader dr = new DataReader(sRow);
                if (dr.ReadLine() != null)
                {
                    sDataColumns = dr["CurrentVer"];
                }
            }
            return sDataColumns.IndexOf(sCheck) >= 0;
        }

        /// <summary>
        /// Returns the SELECT expression for a column. Encrypted* columns and columns missing from
        /// lTableFieldLengths give an empty string, which callers have to handle themselves.
        /// </summary>
        public string CheckEncryption(String sColumn, String sTable, Boolean bIncludeAs)
        {
            String sTableName = String.Empty;

            // The encrypted version of the column aren't show to the client
            // so the selection shouldn't be handled any differently
            if (sColumn.StartsWith("Encrypted"))
                return sTableName;

            // For an encrypted varchar column Name of length 50 in Patients this gives
            // "CONVERT(varchar(50), DecryptByKey(Patients.Name)) as Name", or "Patients.Name" when
            // the marker is absent.
            String sType = "+" + sColumn.Trim() + "|" + sTable.Trim() + "+";
            if (!lTableFieldLengths.ContainsKey(sType))
                return sTableName;

            ColumnType ct = lTableFieldLengths[sType];
            if (ct.Type == "varchar")
            {
                if (EncryptData(sType))
                    sTableName = "CONVERT(" + lTableFieldLengths[sType].Type + "(" +
                              lTableFieldLengths[sType].Length + "), DecryptByKey(" + sTable + "." + sColumn +
                              "))" + (bIncludeAs ? " as " + sColumn : "");
                else
                    sTableName = sTable + "." + sColumn;
            }
            else
            {
                // Check to see if we have an encrypted version
                String sEncrypted = "Encrypted" + sColumn.Trim();
                // lTableFields is indexed directly here, so a table missing from it throws
                // KeyNotFoundException. When the companion is in use, its decrypted bytes go
                // through varchar(256) and back to the column's own type, aliased to the plain
                // column name.
                if (lTableFields[sTable].Contains(sEncrypted))
                {
                    // Check to see if we should be using it
                    String sCheck = "+" + sEncrypted + "|" + sTable.Trim() + "+";
                    if (EncryptData(sCheck))
                        sTableName = "CONVERT(" + lTableFieldLengths[sType].Type + ", Convert(varchar(256), DecryptByKey(" + sTable + "." + sEncrypted + ")))" + (bIncludeAs ? " as " + sColumn : "");
                    else
                        sTableName = sTable + "." + sColumn;
                }
                else
                    sTableName = sTable + "." + sColumn;
            }

            return sTableName;
        }

        /// <summary>
        /// Same as the three-argument form with the "as column" alias always added.
        /// </summary>
        public string CheckEncryption(String sColumn, String sTable)
        {
            return CheckEncryption(sColumn, sTable, true);
        }

        /// <summary>
        /// Builds a "column=value" fragment for an UPDATE SET list, choosing how to write the value
        /// from the column's stored type and its encryption marker. The column must be in
        /// lTableFieldLengths.
        /// </summary>
        private string CheckDecryption(String sColumn, String sTable, String sValue)
        {
            String sResult = sColumn + "=";

            // A literal pair of quotes is treated as an empty value, so the varchar branch writes
            // '' and not ''''.
            if (sValue == "''")
                sValue = string.Empty;

            String sType = "+" + sColumn.Trim() + "|" + sTable.Trim() + "+";
            ColumnType ct = lTableFieldLengths[sType];
            // varchar and bit values are quoted as given, or wrapped in EncryptByKey with the key
            // named PasswordFieldSymmetricKey when the marker is set; text columns become NULL for
            // an empty or "null" value.
            if (ct.Type == "varchar" || ct.Type == "bit")
            {
                if (!EncryptData(sType))
                    sResult += "'" + sValue + "'";
                else
                    sResult += "EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'), '" + sValue + "')";
            }
            else if (ct.Type == "text")
            {
                if (sValue.Length == 0 || sValue == "null")
                    sResult += "NULL";
                else
                    sResult += "'" + sValue + "'";
            }
            else if (ct.Type == "datetime")
            {
                // Check to see if we have an encrypted version of this column.
                // If we have one, then update it and null out the plain text field
                // as it won't be checked anymore
                String sEncrypted = "Encrypted" + sColumn.Trim();
                if (lTableFields[sTable].Contains(sEncrypted) && EncryptData("+" + sEncrypted + "|" + sTable.Trim() + "+"))
                {
                    // The plain datetime column is set to '' and the companion gets the value: DOB
                    // with "1/2/2000" gives "DOB='', EncryptedDOB=EncryptByKey(...,
                    // CONVERT(varchar(256), Convert(datetime, '1/2/2000')))".
                    sResult += "'', " + sEncrypted + "=";

                    if (sValue.Length == 0)
                        sResult += "NULL";
                    else
                    {
                        String sCheck = "+" + sEncrypted + "|" + sTable.Trim() + "+";
                        if (EncryptData(sCheck))
                            sResult += "EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'), CONVERT(varchar(256), Convert(datetime, '" + sValue + "')))";
                        else
                            sResult += "'" + sValue + "'";
                    }
                }
                else
                {
                    if (sValue.Length == 0 || sValue == "null")
                        sResult += "NULL";
                    else
                        sResult += "'" + sValue + "'";
                }
            }
            else if (sValue.Length == 0 || sValue == "null")
                sResult += "NULL";
            else
                sResult += sValue;

            return sResult;
        }

        /// <summary>
        /// Builds one value expression for an INSERT VALUES list. In the plain case it returns the
        /// value unchanged, so any quoting is the caller's job; it wraps the value in EncryptByKey
        /// only when the column's marker, or its Encrypted companion's marker, is set.
        /// </summary>
        private string CheckInsertDecryption(String sColumn, String sTable, String sValue)
        {
            String sResult = String.Empty;

            String sType = "+" + sColumn.Trim() + "|" + sTable.Trim() + "+";
            ColumnType ct = lTableFieldLengths[sType];
            if (ct.Type == "varchar")
            {
                if (!EncryptData(sType))
                    sResult = sValue;
                else
                    sResult = "EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'), '" + sValue + "')";
            }
            else if (ct.Type == "datetime")
            {
                // Check for encrypted version of this field
                String sEncrypted = "Encrypted" + sColumn.Trim();
                // A datetime with an enabled companion is stored as an encrypted varchar(256) of
                // the converted date; otherwise the value passes through as given.
                if (lTableFields[sTable].Contains(sEncrypted))
                {
                    String sCheck = "+" + sEncrypted + "|" + sTable.Trim() + "+";
                    if (EncryptData(sCheck))
                        sResult = "EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'), CONVERT(varchar(256), Convert(datetime, '" + sValue + "')))";
                    else
                        sResult = sValue;
                }
                else
                    sResult = sValue;
            }
            else
            {
                // For every type other than varchar and datetime, the companion column decides
                // whether the value is encrypted, the same way as in the datetime branch.
                String sEncrypted = "Encrypted" + sColumn.Trim();
                if (lTableFields[sTable].Contains(sEncrypted))
                {
                    String sCheck = "+" + sEncrypted + "|" + sTable.Trim() + "+";
                    if (EncryptData(sCheck))
                        sResult = "EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'), '" + sValue + "')";
                    else
                        sResult = sValue;
                }
                else
                    sResult = sValue;
            }

            return sResult;
        }

        /// <summary>
        /// Returns the patient's DateOfAccident. When it is missing or empty, the earliest
        /// VisitDate is used and written back to Demographics; with no visits at all, the current
        /// time is returned and nothing is saved.
        /// </summary>
        internal string SetDateOfAccident(int nPatientID)
        {
            String sDateAccident = "";

            // Check to see if an accident has been selected
            String sCmd = "SELECT DateOfAccident FROM Demographics WHERE PatientID=" + nPatientID.ToString();
            String sRow = GetDataRow(sCmd);
            DataReader drAccident = new DataReader(sRow);

            // Covers both a missing Demographics row and an empty date; with a missing row the
            // later UPDATE matches no rows, so the date is returned but not stored.
            if (drAccident.ReadLine() == null || drAccident["DateOfAccident"].Length == 0)
            {
                // Get visit row
                sCmd = "SELECT VisitDate FROM Visits WHERE PatientID=" + nPatientID.ToString() + " ORDER BY VisitDate";
                // ORDER BY VisitDate is ascending, so the first row read is the earliest visit.
                sRow = GetDataRow(sCmd);

                DataReader dr = new DataReader(sRow);
                if (dr.ReadLine() != null)
                {
                    sDateAccident = dr["VisitDate"];

                    Dictionary<String, String> lColumns = new Dictionary<string, string>();
                    lColumns.Add("DateOfAccident", sDateAccident);

                    sCmd = BuildUpdateString(lColumns, "Demographics");
                    sCmd += " WHERE PatientID=" + nPatientID.ToString();
                    ExecuteDataCommand(sCmd);
                }
                else
                    sDateAccident = DateTime.Now.ToString();
            }
            else
            {
                sDateAccident = drAccident["DateOfAccident"];
            }

            return sDateAccident;
        }

        /// <summary>
        /// Deletes every row of the table for the patient. ExecuteDataCommand's false result is
        /// passed back, and any exception that escapes it is swallowed and also reported as false.
        /// </summary>
        private bool ClearDataRows(string sTable, int nPatientID)
        {
            bool bResult = false;
            try
            {
                String sCmd = "DELETE FROM " + sTable + " WHERE PatientID=" + nPatientID.ToString();
                bResult = ExecuteDataCommand(sCmd);
            }
            catch { }
            return bResult;
        }

        /// <summary>
        /// Makes up to three attempts through GetDirectDataRow on the main connection and returns
        /// "" if all three throw. An empty result or a failure handled inside GetDirectDataRow also
        /// comes back as "", so callers can't tell those cases apart.
        /// </summary>
        public String GetDataRow(String sCmd)
        {
            int nTries = 3;
            while (nTries-- > 0)
            {
                try
                {
                    return GetDirectDataRow(sCmd);
                }
                catch (Exception ex)
                {
                }
            }
            return "";
        }

        public String GetDirectDataRow(String sCmd)
        {
            return GetDirectDataRow(sCmd, SqlServer);
        }

        /// <summary>
        /// Returns "" for a null connection. Otherwise it polls up to ten times, one second apart,
        /// for the connection to be Open, then runs the query anyway and makes two tries, with a
        /// one-second pause after a failure.
        /// </summary>
        public String GetDirectDataRow(string sCmd, SqlConnection server)
        {
            if (server == null)
                return "";

            int nCheck = 0;
            while (nCheck++ < 10 && server.State != ConnectionState.Open)
                Thread.Sleep(1000);

            SqlDataReader dr = null;
            int nTries = 0;
            while (nTries++ < 2)
            {
                try
                {
                    SqlCommand cmd = new SqlCommand(sCmd, server);
                    dr = cmd.ExecuteReader();
                    StringBuilder sb = new StringBuilder();

                    bool bColumns = true;
                    // A query with no rows produces "" with no header line, because the header is
                    // written only when the first row is read.
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // Put each column name ahead of each data row
                            if (bColumns)
                            {
                                bColumns = false;
                                // The header looks like "Name,System.String~Age,System.Int32" and
                                // a data line like "Ann~42"; each line ends with "\n".
                                for (int nLoop = 0; nLoop < dr.FieldCount; nLoop++)
                                {
                                    if (nLoop > 0)
                                        sb.Append("~");
                                    sb.Append(dr.GetName(nLoop));
                                    sb.Append(",");
                                    sb.Append(dr.GetFieldType(nLoop).ToString());
                                }
                                sb.Append("\n");
                            }
                            for (int nLoop2 = 0; nLoop2 < dr.FieldCount; nLoop2++)
                            {
                                if (nLoop2 > 0)
                                    sb.Append("~");
                                string value = dr.GetValue(nLoop2).ToString();
                                // Line breaks inside a value become "<br>" so each row stays on
                                // one text line. CRLF is checked first so a pair turns into a
                                // single "<br>", not two.
                                if (value.IndexOf("\r\n") >= 0)
                                {
                                    value = value.Replace("\r\n", "<br>");
                                }
                                else if (value.IndexOf("\r") >= 0)
                                {
                                    value = value.Replace("\r", "<br>");
                                }
                                else if (value.IndexOf("\n") >= 0)
                                {
                                    value = value.Replace("\n", "<br>");
                                }

                                sb.Append(value);
                            }
                            sb.Append("\n");
                        }
                    }
                    dr.Close();

                    String sResult = sb.ToString();
                    // The hash bytes are turned into text with UTF-8 and appended after the last
                    // row's newline, so they follow the data as a separate final line.
                    if (bUseCRC && sResult.Length > 0)
                    {
                        System.Security.Cryptography.SHA1 sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
                        byte[] bResult = sha1.ComputeHash(Encoding.UTF8.GetBytes(sResult));
                        String sCheck = "<SHA>" + Encoding.UTF8.GetString(bResult) + "</SHA>";

                        return (sResult + sCheck);
                    }
                    else
                        return sResult;
                }
                catch (Exception ex)
                {
                    if (dr != null)
                        dr.Close();
                    Thread.Sleep(1000);
                }
            }
            return "";
        }

        /// <summary>
        /// Inserts every row of a text block in GetDirectDataRow's format into table sKey. sData
        /// must have at least one line, because an empty string makes ReadLine return null and the
        /// Split call throw.
        /// </summary>
        private void SetDataRows(String sKey, String sData)
        {
            Dictionary<String, String> lColumns = new Dictionary<string, string>();
            SortedList<int, String> lColumnOrder = new SortedList<int, String>();

            StringReader sr = new StringReader(sData);

            // Parse first line to get the columns
            String[] sColumn = sr.ReadLine().Split('~');

            int nLoop2 = 0;
            int nIDIndex = -1;
            foreach (String sPart in sColumn)
            {
                int nIndex = sPart.IndexOf(",");
                // Only the part before the first comma is kept as the column name. The ID column's
                // position is remembered so its value can be skipped and not inserted.
                if (nIndex > 0)
                {
                    String sColumnName = sPart.Substring(0, nIndex);
                    String sData2 = sPart.Substring(nIndex + 1);
                    if (sColumnName != "ID")
                        lColumns.Add(sColumnName, "");
                    else
                        nIDIndex = nLoop2;
                    // lColumnOrder maps each field position to its column name, so the position of
                    // a value in a data line finds the right column.
                    lColumnOrder.Add(nLoop2++, sColumnName);
                }
            }

            // Start building the insert string.
            String sLine = string.Empty;
            while ((sLine = sr.ReadLine()) != null)
            {
                String[] sTemp = sLine.Split('~');
                // Lines that split into a single field, such as an empty line, are skipped.
                // lColumns is reused, so every row overwrites the previous row's values before its
                // insert is built.
                if (sTemp.Length > 1)
                {
                    // Set each column - except ID
                    for (nLoop2 = 0; nLoop2 < sTemp.Length; nLoop2++)
                        if (nLoop2 != nIDIndex)
                            lColumns[lColumnOrder[nLoop2]] = ProcessStringForSQL(sTemp[nLoop2]);

                    String sCmd = BuildInsertString(lColumns, sKey);
                    try
                    {
                        // No id column name is passed, so no "#ID#" substitution happens; a failed
                        // insert is dropped and the loop moves on to the next row.
                        ExecuteInsertCommand(sCmd, "", sKey);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Same row copy as the two-argument form, except that values in column sColumn are swapped
        /// for new ids through lNewImageIDs (old id to new id) before the insert.
        /// </summary>
        private void SetDataRows(String sKey, String sData, String sColumn, Dictionary<String, String> lNewImageIDs)
        {
            Dictionary<String, String> lColumns = new Dictionary<string, string>();
            SortedList<int, String> lColumnOrder = new SortedList<int, String>();

            StringReader sr = new StringReader(sData);

            // Parse first line to get the columns
            String[] sColumns = sr.ReadLine().Split('~');

            int nLoop2 = 0;
            int nIDIndex = -1;
            foreach (String sPart in sColumns)
            {
                int nIndex = sPart.IndexOf(",");
                if (nIndex > 0)
                {
                    String sColumnName = sPart.Substring(0, nIndex);
                    String sData2 = sPart.Substring(nIndex + 1);
                    if (sColumnName != "ID")
                        lColumns.Add(sColumnName, "");
                    else
                        nIDIndex = nLoop2;
                    lColumnOrder.Add(nLoop2++, sColumnName);
                }
            }

            // Start building the insert string.
            String sLine = string.Empty;
            while ((sLine = sr.ReadLine()) != null)
            {
                String[] sTemp = sLine.Split('~');

                if (sTemp.Length > 1)
                {
                    // Set each column - except ID
                    for (nLoop2 = 0; nLoop2 < sTemp.Length; nLoop2++)
                        if (nLoop2 != nIDIndex)
                        {
                            if (lColumnOrder[nLoop2] == sColumn)
                                lColumns[lColumnOrder[nLoop2]] = lNewImageIDs[sTemp[nLoop2]];
                            else
                                lColumns[lColumnOrder[nLoop2]] = ProcessStringForSQL(sTemp[nLoop2]);
                        }

                    String sCmd = BuildInsertString(lColumns, sKey);
                    try
                    {
                        ExecuteInsertCommand(sCmd, "", sKey);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Reads from the current image connection in the same text format as GetDirectDataRow,
        /// with a 120-second timeout. Unlike that method it does not wait for the connection to
        /// open and does not replace line breaks inside values.
        /// </summary>
        public String GetImageRow(String sCmd)
        {
            if (SqlServerImages == null)
                return "";

            SqlDataReader dr = null;
            int nTries = 0;
            while (nTries++ < 2)
            {
                try
                {
                    SqlCommand cmd = new SqlCommand(sCmd, SqlServerImages);
                    cmd.CommandTimeout = 120;
                    dr = cmd.ExecuteReader();
                    StringBuilder sb = new StringBuilder();

                    bool bColumns = true;
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // Put each column name ahead of each data row
                            if (bColumns)
                            {
                                bColumns = false;
                                for (int nLoop = 0; nLoop < dr.FieldCount; nLoop++)
                                {
                                    if (nLoop > 0)
                                        sb.Append("~");
                                    sb.Append(dr.GetName(nLoop));
                                    sb.Append(",");
                                    sb.Append(dr.GetFieldType(nLoop).ToString());
                                }
                                sb.Append("\n");
                            }
                            for (int nLoop2 = 0; nLoop2 < dr.FieldCount; nLoop2++)
                            {
                                if (nLoop2 > 0)
                                    sb.Append("~");
                                sb.Append(dr.GetValue(nLoop2).ToString());
                            }
                            sb.Append("\n");
                        }
                    }
                    dr.Close();

                    String sResult = sb.ToString();
                    if (bUseCRC && sResult.Length > 0)
                    {
                        System.Security.Cryptography.SHA1 sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
                        byte[] bResult = sha1.ComputeHash(Encoding.UTF8.GetBytes(sResult));
                        String sCheck = "<SHA>" + Encoding.UTF8.GetString(bResult) + "</SHA>";
                        return (sResult + sCheck);
                    }
                    else
                        return sResult;
                }
                catch (Exception ex)
                {
                    if (dr != null)
                        dr.Close();
                    Thread.Sleep(1000);
                }
            }
            return "";
        }

        /// <summary>
        /// Set only by the single-argument ExecuteDataCommand; the other helpers show or discard
        /// their errors without touching it.
        /// </summary>
        public string LastError { get; set; }

        internal bool ExecuteDataCommand(String sCmd)
        {
            // The check is a substring match on the upper-cased command, so any text containing
            // UPDATE or INSERT, even inside a literal, is refused, while DELETE and SELECT still
            // run.
            if (m_Type == type.Violated || m_Type == type.Restricted)
            {
                if (sCmd.ToUpper().IndexOf("UPDATE") >= 0 || sCmd.ToUpper().IndexOf("INSERT") >= 0)
                    return false;
            }

            int nCheck = 0;
            // SqlServer must be set: a null connection throws here, outside the try, and is not
            // caught by the handler below.
            while (nCheck++ < 10 && SqlServer.State != ConnectionState.Open)
                Thread.Sleep(1000);

            try
            {
                SqlCommand cmd = new SqlCommand(sCmd, SqlServer);
                cmd.CommandTimeout = 180;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The error is recorded, shown in a message box together with the failing SQL, and
                // reported to the caller as false.
                LastError = ex.Message;
                MessageBox.Show("edc: " + ex.Message + "\n" + sCmd);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same as the single-argument form but against the given connection; its error box is
        /// prefixed "edc2:" and LastError is left unchanged.
        /// </summary>
        internal bool ExecuteDataCommand(String sCmd, SqlConnection server)
        {
            if (m_Type == type.Violated || m_Type == type.Restricted)
            {
                if (sCmd.ToUpper().IndexOf("UPDATE") >= 0 || sCmd.ToUpper().IndexOf("INSERT") >= 0)
                    return false;
            }

            int nCheck = 0;
            while (nCheck++ < 10 && server.State != ConnectionState.Open)
                Thread.Sleep(1000);

            try
            {
                SqlCommand cmd = new SqlCommand(sCmd, server);
                cmd.CommandTimeout = 180;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                String sMessage = ex.Message;
                MessageBox.Show("edc2: " + ex.Message + "\n" + sCmd);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs a non-query on the current image connection with a 360-second timeout. Blocked
        /// commands, a missing connection and any failure all return false with no message.
        /// </summary>
        internal bool ExecuteImageCommand(String sCmd)
        {
            if (m_Type == type.Violated || m_Type == type.Restricted)
            {
                if (sCmd.ToUpper().IndexOf("UPDATE") >= 0 || sCmd.ToUpper().IndexOf("INSERT") >= 0)
                    return false;
            }

            if (SqlServerImages == null)
                return false;

            int nCheck = 0;
            while (nCheck++ < 10 && SqlServerImages.State != ConnectionState.Open)
                Thread.Sleep(1000);

            try
            {
                SqlCommand cmd = new SqlCommand(sCmd, SqlServerImages);
                cmd.CommandTimeout = 360;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                String sMessage = ex.Message;
                return false;
            }

            return true;
        }


        /// <summary>
        /// Execute command and return new id
        /// </summary>
        /// <param name="sCmd"></param>
        /// <returns></returns>
        public int ExecuteInsertCommand(String sCmd, String sID, String sTable)
        {
            if (m_Type == type.Violated || m_Type == type.Restricted)
            {
                if (sCmd.ToUpper().IndexOf("UPDATE") >= 0 || sCmd.ToUpper().IndexOf("INSERT") >= 0)
                    return -1;
            }

            int nCheck = 0;
            while (nCheck++ < 10 && SqlServer.State != ConnectionState.Open)
                Thread.Sleep(1000);

            try
            {
                // Get next id
                int nID = 0;
                if (sID.Length > 0)
                {
                    // Get next id from table
                    nID = GetNextID(sID, sTable);
                    sCmd = sCmd.Replace("#ID#", nID.ToString());
                }
                SqlCommand cmd = new SqlCommand(sCmd, SqlServer);
                // No CommandTimeout is set, so SqlCommand's default of 30 seconds applies, unlike
                // the 180 seconds used by ExecuteDataCommand.
                cmd.ExecuteNonQuery();
                return nID;
            }
            catch (Exception ex)
            {
                String sMessage = ex.Message;
                MessageBox.Show(ex.Message + "\n" + sCmd);
                return -1;
            }
             
        }


        /// <summary>
        /// Like ExecuteInsertCommand, but on the given connection, and it works out the next id
        /// itself from the current highest value of column sID.
        /// </summary>
        public int ExecuteDirectInsertCommand(String sCmd, String sID, String sTable, SqlConnection server)
        {
            if (m_Type == type.Violated || m_Type == type.Restricted)
            {
                if (sCmd.ToUpper().IndexOf("UPDATE") >= 0 || sCmd.ToUpper().IndexOf("INSERT") >= 0)
                    return -1;
            }

            int nCheck = 0;
            while (nCheck++ < 10 && server.State != ConnectionState.Open)
                Thread.Sleep(1000);

            try
            {
                // Get next id
                int nID = 0;
                if (sID.Length > 0)
                {
                    // Get next id from table
                    String sCmd2 = "SELECT TOP 2 " + sID;
                    // Sorting descending puts the highest id first, so a highest id of 41 gives
                    // 42; when the read yields no row the id starts at 1.
                    sCmd2 += " From " + sTable + " ORDER BY " + sID + " Desc";
                    String sRow = GetDirectDataRow(sCmd2, server);

                    DataReader dr = new DataReader(sRow);
                    if (dr.ReadLine() != null)
                        nID = Convert.ToInt32(dr[sID]) + 1;
                    else
                        nID = 1;

                    sCmd = sCmd.Replace("#ID#", nID.ToString());
                }
                SqlCommand cmd = new SqlCommand(sCmd, server);
                cmd.ExecuteNonQuery();
                return nID;
            }
            catch (Exception ex)
            {
                String sMessage = ex.Message;
                MessageBox.Show(ex.Message + "\n" + sCmd);
                return -1;
            }
        }

        /// <summary>
        /// Inserts on the current image connection. It fetches an id from GetNextImageID whether or
        /// not sID is empty, and returns -1 when blocked, when there is no image connection, or on
        /// failure.
        /// </summary>
        public int ExecuteInsertImageCommand(String sCmd, String sID, String sTable)
        {
            if (m_Type == type.Violated || m_Type == type.Restricted)
            {
                if (sCmd.ToUpper().IndexOf("UPDATE") >= 0 || sCmd.ToUpper().IndexOf("INSERT") >= 0)
                    return -1;
            }

            if (SqlServerImages == null)
                return -1;

            int nCheck = 0;
            while (nCheck++ < 10 && SqlServerImages.State != ConnectionState.Open)
                Thread.Sleep(1000);

            try
            {
                // Get next id
                int nID = GetNextImageID(sID, sTable);

                // Every "#ID#" in the command becomes the new id; a command without the
                // placeholder runs unchanged, but it still returns that id.
                sCmd = sCmd.Replace("#ID#", nID.ToString());

                SqlCommand cmd = new SqlCommand(sCmd, SqlServerImages);
                
                cmd.ExecuteNonQuery();
                return nID;
            }
            catch (Exception ex)
            {
                String sMessage = ex.Message;
                MessageBox.Show(ex.Message + "\n" + sCmd);
                return -1;
            }
        }
    }
}
