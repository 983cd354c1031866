/*
 * Holds the shared state of a database-backed practice application and wraps its SQL Server
 * access. Reads go through GetDataRow, GetDirectDataRow or GetImageRow, which flatten a result set
 * into text: a header line of name,type pairs joined by '~', then one '~'-joined line per row, and
 * an optional SHA1 block; DataReader parses that text back. Writes go through the Execute*Command
 * methods. Each waits up to about ten seconds for its connection to open, and each refuses command
 * text containing UPDATE or INSERT while m_Type is Violated or Restricted. CheckEncryption,
 * CheckDecryption and CheckInsertDecryption build SQL fragments that wrap columns in DecryptByKey
 * or EncryptByKey, using lTableFieldLengths, lTableFields and the column list that EncryptData
 * caches from the Version table.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Win32;
using System.Text;
using System.IO;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Data.OleDb;
using DataReaderClass;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using System.Management;
using System.Collections.Generic;

namespace SOAP3
{
    public partial class SOAPData
    {
        bool bEncryptData;
        bool bRestart = false;
        bool bInitialized = false;

        /// <summary>
        /// When true, GetDirectDataRow and GetImageRow append a SHA1 block to every non-empty
        /// result text; an empty result never gets one.
        /// </summary>
        bool bUseCRC = true;
        public int nType = 92734;
        private const int n1 = 44693;
        private const int n2 = 49809;
        private const int n4 = 27384;
        private const int n8 = 60192;
        /// <summary>
        /// Every Execute*Command method checks this first: Violated or Restricted makes them return
        /// false or -1 for any command text containing UPDATE or INSERT.
        /// </summary>
        public type m_Type;
        private const int nTrial = 60752;

        private const int nProvisional = 57388;
        private const int nSingle = 35255;
        private const int nRestricted = 62351;
        private const int nExpired = 57373;

        protected string msPer = string.Empty;

        bool mbEmergencyAccessActive;

        /// <summary>
        /// Keyed by "+Column|Table+", for example "+VisitDate|Visits+"; the encryption helpers
        /// build exactly this form, so a key written any other way is never found.
        /// </summary>
        Dictionary<string, ColumnType> lTableFieldLengths = new Dictionary<string, ColumnType>();
        /// <summary>
        /// Column names per table; the helpers look here for a companion "Encrypted" + column name
        /// to decide whether a non-varchar value is stored encrypted.
        /// </summary>
        Dictionary<string, List<string>> lTableFields = new Dictionary<string, List<string>>();

        List<string> lImageDatabases = new List<string>();
        int mnImageDatabaseSize = 50; // Default Max Size in MB

        string msComputerSN = string.Empty;
        string msZipPW = string.Empty;

        /// <summary>
        /// zipPW reads characters at fixed indexes of this text, so changing its wording or
        /// shortening it changes or breaks that value.
        /// </summary>
        string msCopyright = "This program and all its contents a copyrighted. 2004, 2005, 2006, 2007, 2008, 2009, 2010, 2011, 2012, 2013, 2014";

        /// <summary>
        /// zipPW also reads fixed indexes of this text, so it must keep its exact content and
        /// length.
        /// </summary>
        string msGenericError = "An error has occurred. Please notify ZalmeDex tech support 8-5 eastern.";

        public bool bVersionRestart = false;

        SqlConnection dcSqlServerMaster = null;
        public SqlConnection AuditsServer = null;
        SqlConnection dcSqlServer = null; // Associated with Main Database
        /// <summary>
        /// Keyed by image database number; SqlServerImages returns the entry whose key equals
        /// mnCurrentDatabase, or null if there is none.
        /// </summary>
        SortedList<int,SqlConnection> dcSqlServerImages = new SortedList<int, SqlConnection>(); // Associated with Image Databases

        Dictionary<string, SqlDataAdapter> da = new Dictionary<string, SqlDataAdapter>();

        // Sets Current Database
        int mnCurrentDatabase = 0;
        bool bDatabaseOpen = false;
        bool bImageDatabaseOpen = false;

        /// <summary>
        /// All start at -1 and change only through the matching Current* and LastBackupDay
        /// properties.
        /// </summary>
        int nCurrentPatient = -1;
        int nCurrentVisit = -1;
        int nCurrentProvider = -1;
        int nCurrentUser = -1;
        int nLastBackupDay = -1;

        bool bAdmin = false;

        bool mbLoggedOff = false;
        Form mhCurrentForm;

        // Image Columns Used
        string sDataColumns = "Empty";
        /// <summary>
        /// Both hold the "Empty" sentinel until EncryptData caches Version.CurrentVer from the
        /// matching database; ResetColumns puts the sentinel back so the next check reloads.
        /// </summary>
        string sImageColumns = "Empty";

        bool bDeductibleAsInsurance = false; // Some Payers use PatientPortion, other use Insurance, on EOB, to capture the Deductible

        Thread mProcThread;
        public StringBuilder sbError;
        bool bPermissionsOK;

        public Dictionary<string, int> Providers = new Dictionary<string, int>();

        List<String> sTables = new List<String>();

        Dictionary<string, UserVariable> lVariables = new Dictionary<String, UserVariable>();

        string sReload = "";

        bool bInitializeOnce = true;

        string sMachineID = "";

        string sRemoteResponse = string.Empty;

        // Used to keep track of language codes
        Dictionary<string, string> lLanguageCodes = new Dictionary<string, string>();
        Dictionary<string, string> lSnomedCodes = new Dictionary<string, string>();
        private bool bShowButtonBar = true;

        public SOAPData()
        {
        }

        /// <summary>
        /// Returns the part of the stored ComputerSN after a name and an eight-character ddMMyyyy
        /// date. On first use it stores ConvertToString(sName + date + zipPW) and returns zipPW. If
        /// the stored value starts with sName, it drops sName.Length + 8 characters; for a
        /// three-character name that is 11. Otherwise it drops the current machine name length + 8.
        /// Substring throws if the stored value is shorter than that prefix.
        /// </summary>
        private string GetComputer(string sName)
        {
            msComputerSN = this.GetUserVariable<string>("ComputerSN");
            if (msComputerSN.Length == 0)
            {
                string sPW = zipPW;
                msComputerSN = ConvertToString(sName + DateTime.Now.ToString("ddMMyyyy") + sPW);
                SetUserVariable("ComputerSN", msComputerSN);
                msComputerSN = sPW;
            }
            else if (msComputerSN.StartsWith(sName))
            {
                msComputerSN = msComputerSN.Substring(sName.Length + DateTime.Now.ToString("ddMMyyyy").Length);
            }
            else
            {
                msComputerSN = msComputerSN.Substring(SystemInformation.ComputerName.Length + DateTime.Now.ToString("ddMMyyyy").Length);
            }

            return msComputerSN;
        }


        /// <summary>
        /// Defaults to the machine name when no ComputerName variable is stored; a trailing "||" is
        /// cut off, so "SRV||" becomes "SRV".
        /// </summary>
        internal string GetComputerName()
        {
            string sCN = this.GetUserVariable<string>("ComputerName", SystemInformation.ComputerName);
            if (sCN.EndsWith("||"))
            {
                sCN = sCN.Substring(0, sCN.Length - 2);
            }
            return sCN;        
        }

        /// <summary>
        /// Joins the names with "|", so {"A","B"} gives "A|B" and an empty array gives "". The
        /// result overwrites Server.dat in an application folder under the roaming ApplicationData
        /// directory, creating the folder first, and is then saved as the ComputerName user
        /// variable.
        /// </summary>
        public void SetComputerName(string[] sComputerName)
        {
            string sCN = "";
            foreach (string s in sComputerName)
            {
                if (sCN.Length > 0)
                {
                    sCN += "|";
                }
                sCN += s;
            }

            string sPath = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZalmeDex");
            if (!Directory.Exists(sPath))
            {
                Directory.CreateDirectory(sPath);
            }

            string sPath1 = System.IO.Path.Combine(sPath, "Server.dat");

            System.IO.StreamWriter sw = new System.IO.StreamWriter(sPath1);
            sw.WriteLine(sCN);
            sw.Close();

            SetUserVariable("ComputerName", sCN);

        }

        public bool ShowMax { get; set; }

        public bool Verbose { get; set; }

        public bool AuditDisabled { get; set; }

        public bool ShowAcupuncture { get; set; }

        public int PracticeType { get; set; }

        public int VisitIDLimit { get; set; }

        public string SelectedAreas { get; set; }
        public string SelectedExtremities { get; set; }
        public string SelectedMuscles { get; set; }
        public string SelectedTendernessAreas { get; set; }

        public int NumberOfAreas { get; set; }

        public SqlConnection SqlServer
        {
            get { return dcSqlServer; }
        }
        /// <summary>
        /// Yields null when no image connection is registered for mnCurrentDatabase; GetImageRow,
        /// ExecuteImageCommand and ExecuteInsertImageCommand test for that before use.
        /// </summary>
        public SqlConnection SqlServerImages
        {
            get {
                if (dcSqlServerImages.ContainsKey(mnCurrentDatabase))
                {
                    return dcSqlServerImages[mnCurrentDatabase];    
                }
                return null;
            }
        }
        public List<String> ImageDatabases
        {
            get { return lImageDatabases; }
        }

        public Dictionary<string, SqlDataAdapter> DA
        {
            get { return da; }
        }

        public bool DatabaseOpen
        {
            get { return bDatabaseOpen; }
            set { bDatabaseOpen = value; }
        }
        public bool ImageDatabaseOpen
        {
            get { return bImageDatabaseOpen; }
            set { bImageDatabaseOpen = value; }
        }


        public string ComputerSN
        {
            get { return msComputerSN; }
        }

        /// <summary>
        /// Rebuilt on every read from characters at fixed positions in msCopyright and
        /// msGenericError plus one literal. Both strings must keep at least 83 and 63 characters,
        /// or the indexer throws.
        /// </summary>
        private string zipPW
        {
            get {
                string sTemp = msCopyright[82].ToString() + msCopyright[42].ToString() + msGenericError[62].ToString() + msCopyright[76].ToString() + "v" + msGenericError[33].ToString() + msCopyright[58].ToString() + msGenericError[5].ToString();

                return sTemp;
            }        
        }

        
        public bool Admin
        {
            get { return bAdmin; }
            set { bAdmin = value; }
        }

        public int CurrentPatient
        {
            get { return nCurrentPatient; }
            set { nCurrentPatient = value; }
        }
        public int CurrentVisit
        {
            get { return nCurrentVisit; }
            set { nCurrentVisit = value; }
        }
        public int CurrentProvider
        {
            get { return nCurrentProvider; }
            set { nCurrentProvider = value; }
        }
        public int CurrentUser
        {
            get { return nCurrentUser; }
            set { nCurrentUser = value; }
        }

        public int LastBackupDay
        {
            get { return nLastBackupDay; }
            set { nLastBackupDay = value; }
        }
        /// <summary>
        /// Call after the open databases change, so the next EncryptData call rereads
        /// Version.CurrentVer instead of using the cached list.
        /// </summary>
        internal void ResetColumns()
        {
            sDataColumns = "Empty";
            sImageColumns = "Empty";
        }

        public bool LoggedOff
        {
            get { return mbLoggedOff; }
            set { mbLoggedOff = value; }
        }

        public Form CurrentForm
        {
            get { return mhCurrentForm; }
            set { mhCurrentForm = value; }
        }

        public bool DeductibleAsInsurance
        {
            get { return bDeductibleAsInsurance; }
            set { bDeductibleAsInsurance = value; }
        }

       

        /// <summary>
        /// sCheck is a "+Column|Table+" key. Keys for the Blobs table are checked against the image
        /// database's Version.CurrentVer and all others against the main database's, each loaded
        /// once and cached. The result is a plain substring test. If the Version query yields no
        /// row, the cache stays "Empty"; the query is retried on the next call and this call
        /// returns false.
        /// </summary>
        internal bool EncryptData(string sCheck)
        {

            // The index must be above 0; keys always start with "+", so "|Blobs" can never sit at
            // position 0.
            if (sCheck.IndexOf("|Blobs") > 0)
            {
                if (sImageColumns == "Empty")
                {
                    string sCmd = "SELECT CurrentVer FROM Version";
                    string sImageRow = GetImageRow(sCmd);
                    DataReader dr1 = new DataReader(sImageRow);
                    if (dr1.ReadLine() != null)
                    {
                        sImageColumns = dr1["CurrentVer"];
                    }
                }
                return (sImageColumns.IndexOf(sCheck) >= 0);
            }
            else
            {
                if (sDataColumns == "Empty")
                {
                    string sCmd = "SELECT CurrentVer FROM Version";
                    string sDataRow = GetDataRow(sCmd);
                    DataReader dr1 = new DataReader(sDataRow);
                    if (dr1.ReadLine() != null)
                    {
                        sDataColumns = dr1["CurrentVer"];
                    }
                }
                return (sDataColumns.IndexOf(sCheck) >= 0);
            }
        }

        /// <summary>
        /// Returns a SELECT expression for one column. It returns "" for names starting with
        /// "Encrypted" and for columns absent from lTableFieldLengths. lTableFields[sTable] throws
        /// if the table itself is unknown. Example: VisitDate in Visits is datetime and
        /// EncryptedVisitDate is flagged. The result is "CONVERT(datetime, Convert(varchar(256),
        /// DecryptByKey(Visits.EncryptedVisitDate))) as VisitDate".
        /// </summary>
        public string CheckEncryption(string sColumn, string sTable, bool bIncludeAs)
        {
            // Check Database Versioning Code and Encrypt per that Master Column, Table Table
            string sReturn = string.Empty; ;

            if (sColumn.StartsWith("Encrypted"))
            {
                return sReturn;
            }

            string sColumnTable = "+" + sColumn.Trim() + "|" + sTable.Trim() + "+";

            // Check For Column
            if (!lTableFieldLengths.ContainsKey(sColumnTable))
            {
                return sReturn;
            }

            ColumnType ct = lTableFieldLengths[sColumnTable];

            // varchar columns are decrypted in place, converted back to varchar of the stored
            // length, and flagged by their own key.
            if (ct.Type == "varchar")
            {
                if (EncryptData(sColumnTable))
                {
                    sReturn = "CONVERT(" + lTableFieldLengths[sColumnTable].Type + "(" + lTableFieldLengths[sColumnTable].Length + "), DecryptByKey(" + sTable + "." + sColumn + "))" + (bIncludeAs ? " as " + sColumn : "");
                }
                else
                {
                    sReturn = sTable + "." + sColumn;
                }
            }
            else
            {
                // Other types keep the ciphertext in a companion column, and the companion's key
                // decides whether to decrypt it.
                string sColumn2 = "Encrypted" + sColumn.Trim();
                if (lTableFields[sTable].Contains(sColumn2))
                {
                    // Many Datetime fields have Encrypted columns, enable decryption and encrypted for those fields
                    string sColumn3 = "+" + sColumn2.Trim() + "|" + sTable.Trim() + "+";
                    if (EncryptData(sColumn3))
                    {
                        sReturn = "CONVERT(" + lTableFieldLengths[sColumnTable].Type + ", Convert(varchar(256), DecryptByKey(" + sTable + "." + sColumn2 + ")))" + (bIncludeAs ? " as " + sColumn : "");
                    }
                    else
                    {
                        sReturn = sTable + "." + sColumn;
                    }
                }
                else
                {
                    sReturn = sTable + "." + sColumn;
                }
            }

            return sReturn;
        }

        /// <summary>
        /// Always adds the " as Column" alias, so the decrypted expression keeps the plain column
        /// name in the result.
        /// </summary>
        public string CheckEncryption(string sColumn, string sTable)
        {
            return CheckEncryption(sColumn, sTable, true);
        }

        /// <summary>
        /// Builds the "Column=value" text for an UPDATE. Unlike CheckEncryption, it throws
        /// KeyNotFoundException when the column is not in lTableFieldLengths. With an empty value,
        /// an int column gives "Col=NULL"; with "5" it gives "Col=5" unquoted. varchar and bit
        /// values are quoted, or wrapped in EncryptByKey with the PasswordFieldSymmetricKey key.
        /// </summary>
        private string CheckDecryption(string sColumn, string sTable, string sValue)
        {
            // May have to encrypt      
            string sReturn = sColumn + "=";

            // A literal pair of quotes is treated as empty. The text, datetime and other branches
            // then write NULL, while varchar and bit write ''.
            if (sValue == "''")
            {
                sValue = string.Empty;
            }

            string sColumnTable = "+" + sColumn.Trim() + "|" + sTable.Trim() + "+";

            ColumnType ct = lTableFieldLengths[sColumnTable];

            if (ct.Type == "varchar" || ct.Type == "bit")
            {
                // Encrypt
                if (!EncryptData(sColumnTable))
                {
                    sReturn += "'" + sValue + "'";
                }
                else
                {
                    sReturn += "EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'), '" + sValue + "')";
                }
            }
            else if (ct.Type == "text")
            {
                if (sValue.Length==0 || sValue=="null")
                {
                    sReturn = sReturn + "NULL";
                }
                else
                {
                    sReturn += "'" + sValue + "'";                    
                }
            }
            else if (ct.Type == "datetime")
            {
                // Many Datetime fields have Encrypted columns, enable encryption and decryption for those fields
                string sColumn2 = "Encrypted" + sColumn.Trim();
                // Here the base column's key must be flagged first, and the companion's key is
                // tested only after that.
                if (lTableFields[sTable].Contains(sColumn2) && EncryptData(sColumnTable))
                {
                    // The base column is blanked and the companion set, giving for example
                    // "VisitDate='', EncryptedVisitDate=EncryptByKey(...)".
                    sReturn = sReturn + "'', " + sColumn2 + "=";
                    if (sValue.Length == 0)
                    {
                        sReturn = sReturn + "NULL";
                    }
                    else
                    {
                        string sColumn3 = "+" + sColumn2.Trim() + "|" + sTable.Trim() + "+";
                        if (EncryptData(sColumn3))
                        {
                            // The date is parsed as datetime first, then encrypted as its
                            // varchar(256) text, the same form CheckEncryption converts back.
                            sReturn = sReturn + "EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'), CONVERT(varchar(256), Convert(datetime, '" + sValue + "')))";
                        }
                        else
                        {
                            sReturn = sReturn + "'" + sValue + "'";
                        }
                    }
                }
                else
                {
                    if (sValue.Length == 0 || sValue=="null")
                    {
                        sReturn = sReturn + "NULL";
                    }
                    else
                    {
                        sReturn = sReturn + "'" + sValue + "'";
                    }
                }
            }
            else
            {
                if (sValue.Length == 0 || sValue=="null")
                {
                    sReturn = sReturn + "NULL";
                }
                else
                {
                    sReturn += sValue;
                }
            }
            return sReturn;
        }


        /// <summary>
        /// Returns only the value text for an INSERT. In the plain cases sValue comes back exactly
        /// as given, while the EncryptByKey forms put it inside single quotes themselves. As in
        /// CheckDecryption, an unknown column or table throws KeyNotFoundException.
        /// </summary>
        private string CheckInsertDecryption(string sColumn, string sTable, string sValue)
        {

            string sReturn = string.Empty;

            string sColumnTable = "+" + sColumn.Trim() + "|" + sTable.Trim() + "+";

            ColumnType ct = lTableFieldLengths[sColumnTable];

            if (ct.Type == "varchar")
            {
                // Encrypt
                if (!EncryptData(sColumnTable))
                {
                    sReturn = sValue;
                }
                else
                {
                    sReturn = "EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'), '" + sValue + "')";
                }
            }
            else if (ct.Type == "datetime")
            {
                // Many Datetime fields have Encrypted columns, enable encryption and decryption for those fields
                string sColumn2 = "Encrypted" + sColumn.Trim();
                if (lTableFields[sTable].Contains(sColumn2))
                {
                    string sColumn3 = "+" + sColumn2.Trim() + "|" + sTable.Trim() + "+";
                    if (EncryptData(sColumn3))
                    {
                        sReturn = "EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'), CONVERT(varchar(256), Convert(datetime, '" + sValue + "')))";
                    }
                    else
                    {
                        sReturn = sValue;
                    }
                }
                else
                {
                    sReturn = sValue;
                }
            }
            else 
            {
                // Non-varchar, non-datetime columns are also encrypted when an Encrypted companion
                // is flagged, but as a quoted string with no datetime conversion.
                string sColumn2 = "Encrypted" + sColumn.Trim();
                if (lTableFields[sTable].Contains(sColumn2))
                {
                    string sColumn3 = "+" + sColumn2.Trim() + "|" + sTable.Trim() + "+";
                    if (EncryptData(sColumn3))
                    {
                        sReturn = "EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'), '" + sValue + "')";
                    }
                    else
                    {
                        sReturn = sValue;
                    }
                }
                else
                {
                    sReturn = sValue;
                }
            }
            return sReturn;
        }


        /// <summary>
        /// Falls back in order. It uses Demographics.DateOfAccident when the row exists and the
        /// value is non-empty. Otherwise it uses the earliest VisitDate, which is also written back
        /// to Demographics. With no visits it uses the current time, which is returned but not
        /// saved.
        /// </summary>
        internal string SetDateOfAccident(int nPatientID)
        {
            string sDOA = "";
            // Grab from Demographics
            string sCmd = "SELECT DateOfAccident FROM Demographics WHERE PatientID=" + nPatientID.ToString();
            string sDataRow = GetDataRow(sCmd);
            DataReader dr0 = new DataReader(sDataRow);
            if (dr0.ReadLine() == null || dr0["DateOfAccident"].Length == 0)
            {
                // Grab First Visit Date
                sCmd = "SELECT VisitDate FROM Visits WHERE PatientID=" + nPatientID.ToString() + " ORDER BY VisitDate";
                sDataRow = GetDataRow(sCmd);
                DataReader dr1 = new DataReader(sDataRow);
                if (dr1.ReadLine() != null)
                {
                    sDOA = dr1["VisitDate"];
                    Dictionary<string, string> lColumns = new Dictionary<string, string>();
                    lColumns.Add("DateOfAccident", sDOA);
                    sCmd = BuildUpdateString(lColumns, "Demographics");
                    sCmd += " WHERE PatientID=" + nPatientID.ToString();
                    ExecuteDataCommand(sCmd);
                }
                else
                {
                    sDOA = System.DateTime.Now.ToString();
                }
            }
            else
            {
                sDOA = dr0["DateOfAccident"];
            }
            return sDOA;
        }

        /// <summary>
        /// Removes every row of sTable for the patient; returns false when the command fails or
        /// throws, and ExecuteDataCommand has already shown the error then.
        /// </summary>
        private bool ClearDataRows(string sTable, int nPatientID)
        {
            bool bReturn = false;
            try
            {
                string dCmd = "DELETE FROM " + sTable + " WHERE PatientID=" + nPatientID.ToString();
                bReturn = ExecuteDataCommand(dCmd);
            }
            catch
            {

            }
            return bReturn;
        }

        /// <summary>
        /// Makes up to three attempts, but GetDirectDataRow catches its own query errors. So a
        /// retry happens only for an exception it lets escape, and an empty result counts as done
        /// and returns at once.
        /// </summary>
        public string GetDataRow(string sCmd)
        {
            int nLimit = 3;            
            while(nLimit-- > 0)
            {
                try
                {
                    return GetDirectDataRow(sCmd);
                }
                catch
                {
                }
            }
            return "";
        }

        public string GetDirectDataRow(string sCmd)
        {
            return GetDirectDataRow(sCmd, SqlServer);
        }

        /// <summary>
        /// Returns "" for a null connection, for a query with no rows and after two failed attempts
        /// one second apart. Example: columns ID int and Name text, one row (1, "A\r\nB"). That
        /// gives "ID,System.Int32~Name,System.String\n1~A&lt;br&gt;B\n" followed by the SHA block.
        /// </summary>
        public string GetDirectDataRow(string sCmd, SqlConnection server)
        {
            if (server == null)
            {
                return "";
            }
 
            int nLimit = 0;
            int nTimeOut = 0;
            // Polls the state up to ten times a second apart, then goes on even if the connection
            // is still not open; the command then throws and is handled by the retry loop.
            while (nTimeOut++ < 10)
            {
                if (server.State != ConnectionState.Open)
                {
                    Thread.Sleep(1000);          
                }
                else
                {
                    break;
                }
            }

            while (nLimit++ < 2)
            {
                SqlDataReader dr = null;
                try
                {
                    SqlCommand myCommand = new SqlCommand(sCmd, server);
                    dr = myCommand.ExecuteReader();

                    StringBuilder sData = new StringBuilder();

                    bool bHeading = true;
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            if (bHeading)
                            {
                                bHeading = false;
                                // Type
                                for (int i = 0; i < dr.FieldCount; i++)
                                {
                                    if (i > 0)
                                    {
                                        sData.Append("~");
                                    }
                                    sData.Append(dr.GetName(i));
                                    sData.Append(",");
                                    sData.Append(dr.GetFieldType(i).ToString());
                                }
                                sData.Append("\n");
                            }

                            for (int i = 0; i < dr.FieldCount; i++)
                            {
                                if (i > 0)
                                {
                                    sData.Append("~");
                                }
                                string s1 = dr.GetValue(i).ToString();

                                // Shield Carriage Returns
                                if (s1.IndexOf("\r\n") >= 0)
                                {
                                    s1 = s1.Replace("\r\n", "<br>");
                                }
                                else
                                    if (s1.IndexOf("\r") >= 0)
                                    {
                                        s1 = s1.Replace("\r", "<br>");
                                    }
                                    else
                                        if (s1.IndexOf("\n") >= 0)
                                        {
                                            s1 = s1.Replace("\n", "<br>");
                                        }
                                sData.Append(s1);
                            }
                            sData.Append("\n");
                        }
                    }
                    dr.Close();
                    string s = sData.ToString();
                    if (bUseCRC && s.Length > 0)
                    {
                        // Append a SHA1 fingerprint of the entire data set
                        System.Security.Cryptography.SHA1 sha = new System.Security.Cryptography.SHA1CryptoServiceProvider();

                        // The 20 hash bytes are turned into text with UTF8.GetString, not hex, so
                        // a reader must rebuild the block the same way to compare it.
                        byte[] hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(s));

                        string sCRC = "<SHA>" + System.Text.Encoding.UTF8.GetString(hash) + "</SHA>";

                        return s + sCRC;
                    }
                    else
                    {
                        return s;
                    }
                }
                catch (Exception ex1)
                {
                    string sEM = ex1.Message;
                    if (dr != null)
                    {
                        dr.Close();
                    }
                    Thread.Sleep(1000);
                }
            }
            return "";
        }

        /// <summary>
        /// Replays text in the GetDirectDataRow format as inserts into table sKey. Header entries
        /// without a comma after position 0 are skipped and do not advance the column index. The ID
        /// column is kept out of lColumns, so each insert carries no ID. Lines that split into
        /// fewer than two fields are skipped. Insert failures do not stop the loop.
        /// </summary>
        private void SetDataRows(string sKey, string sData)
        {
            Dictionary<string, string> lColumns = new Dictionary<string, string>();
            SortedList<int, string> sColumns = new SortedList<int, string>();

            StringReader sr = new StringReader(sData);
            string sLine = sr.ReadLine();
            string[] sLine2 = sLine.Split(new char[] { '~' });
            int nIndex = 0;
            int nIDIndex = -1;
            // Add the Columns, save the index for ID
            foreach (string s1 in sLine2)
            {
                int nIndex3 = s1.IndexOf(",");
                if (nIndex3 > 0)
                {
                    string s2 = s1.Substring(0, nIndex3);
                    string s3 = s1.Substring(nIndex3 + 1);
                    if (s2 != "ID")
                    {
                        lColumns.Add(s2, "");
                    }
                    else
                    {
                        nIDIndex = nIndex;
                    }
                    sColumns.Add(nIndex, s2);
                    nIndex++;
                }
            }

            string sLine4 = string.Empty;

            // Add the Data
            while ((sLine4 = sr.ReadLine()) != null)
            {
                string[] sLine3 = sLine4.Split(new char[] { '~' });
                if (sLine3.Length > 1)
                {
                    nIndex = 0;
                    while (nIndex < sLine3.Length)
                    {
                        if (nIndex != nIDIndex)
                        {
                            lColumns[sColumns[nIndex]] = ProcessStringForSQL(sLine3[nIndex]);
                        }
                        nIndex++;
                    }
                    string sInsert = BuildInsertString(lColumns, sKey);
                    try
                    {
                        // An empty sID means ExecuteInsertCommand generates no ID and leaves any
                        // #ID# text alone.
                        ExecuteInsertCommand(sInsert, "", sKey);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Same replay, except values in sColumn are swapped for lNewImageIDs[old value]. A value
        /// missing from that map throws KeyNotFoundException outside the try, ending the whole
        /// import at that row.
        /// </summary>
        private void SetDataRows(string sKey, string sData, string sColumn, Dictionary<string,string> lNewImageIDs)
        {
            Dictionary<string, string> lColumns = new Dictionary<string, string>();
            SortedList<int, string> sColumns = new SortedList<int, string>();

            StringReader sr = new StringReader(sData);
            string sLine = sr.ReadLine();
            string[] sLine2 = sLine.Split(new char[] { '~' });
            int nIndex = 0;
            int nIDIndex = -1;
            // Add the Columns, save the index for ID
            foreach (string s1 in sLine2)
            {
                int nIndex3 = s1.IndexOf(",");
                if (nIndex3 > 0)
                {
                    string s2 = s1.Substring(0, nIndex3);
                    string s3 = s1.Substring(nIndex3 + 1);
                    if (s2 != "ID")
                    {
                        lColumns.Add(s2, "");
                    }
                    else
                    {
                        nIDIndex = nIndex;
                    }
                    sColumns.Add(nIndex, s2);
                    nIndex++;
                }
            }

            string sLine4 = string.Empty;

            // Add the Data
            while ((sLine4 = sr.ReadLine()) != null)
            {
                string[] sLine3 = sLine4.Split(new char[] { '~' });
                if (sLine3.Length > 1)
                {
                    nIndex = 0;
                    while (nIndex < sLine3.Length)
                    {
                        if (nIndex != nIDIndex)
                        {
                            if (sColumns[nIndex] == sColumn)
                            {
                                lColumns[sColumns[nIndex]] = lNewImageIDs[sLine3[nIndex]];
                            }
                            else
                            {
                                lColumns[sColumns[nIndex]] = ProcessStringForSQL(sLine3[nIndex]);
                            }
                        }
                        nIndex++;
                    }
                    string sInsert = BuildInsertString(lColumns, sKey);
                    try
                    {
                        ExecuteInsertCommand(sInsert, "", sKey);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Same text format and two attempts as GetDirectDataRow, but on the current image
        /// connection with a 120-second timeout. There is no wait for the connection to open, and
        /// line breaks in values are not replaced, so a multi-line value spans several text lines.
        /// </summary>
        public string GetImageRow(string sCmd)
        {
            if (SqlServerImages == null)
            {
                return "";
            }
            
            int nLimit = 0;
            while (nLimit++ < 2)
            {
                SqlDataReader dr = null;
                try
                {
                    SqlCommand myCommand = new SqlCommand(sCmd, SqlServerImages);
                    myCommand.CommandTimeout = 120;
                    dr = myCommand.ExecuteReader();

                    StringBuilder sData = new StringBuilder();

                    bool bHeading = true;
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            if (bHeading)
                            {
                                bHeading = false;
                                // Type
                                for (int i = 0; i < dr.FieldCount; i++)
                                {
                                    if (i > 0)
                                    {
                                        sData.Append("~");
                                    }
                                    sData.Append(dr.GetName(i));
                                    sData.Append(",");
                                    sData.Append(dr.GetFieldType(i).ToString());
                                }
                                sData.Append("\n");
                            }

                            for (int i = 0; i < dr.FieldCount; i++)
                            {
                                if (i > 0)
                                {
                                    sData.Append("~");
                                }
                                sData.Append(dr.GetValue(i).ToString());
                            }
                            sData.Append("\n");
                        }
                    }
                    dr.Close();
                    string s = sData.ToString();
                    if (bUseCRC && s.Length > 0)
                    {
                        // Append a SHA1 fingerprint of the entire data set
                        System.Security.Cryptography.SHA1 sha = new System.Security.Cryptography.SHA1CryptoServiceProvider();

                        byte[] hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(s));

                        string sCRC = "<SHA>" + System.Text.Encoding.UTF8.GetString(hash) + "</SHA>";

                        return s + sCRC;
                    }
                    else
                    {
                        return s;
                    }
                }
                catch
                {
                    if (dr != null)
                    {
                        dr.Close();
                    }
                    Thread.Sleep(1000);
                }
            }
            return "";
        }

        public string LastError { get; set; }    

        /// <summary>
        /// The license guard matches UPDATE or INSERT anywhere in the uppercased text, including
        /// inside quoted values, while DELETE and other commands pass. On failure it records
        /// LastError, shows the message with the command text, and returns false.
        /// </summary>
        internal bool ExecuteDataCommand(string sCmd)
        {
            if (m_Type == type.Violated || m_Type == type.Restricted)
            {
                if (sCmd.ToUpper().IndexOf("UPDATE") >= 0 || sCmd.ToUpper().IndexOf("INSERT") >= 0)
                {
                    return false;
                }
            }

            int nTimeOut = 0;
            while (nTimeOut++ < 10)
            {
                if (SqlServer.State != ConnectionState.Open)
                {
                    Thread.Sleep(1000);
                }
                else
                {
                    break;
                }
            }

            try
            {
                SqlCommand myCommand = new SqlCommand(sCmd, SqlServer);
                // 180 seconds, against the SqlCommand default of 30, so long updates and deletes
                // are not cut off.
                myCommand.CommandTimeout = 180;
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                LastError = e.Message;
                MessageBox.Show("edc: " + e.Message + "\n" + sCmd);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same as the single-argument form but on the given connection; a failure is shown with
        /// the "edc2" prefix and LastError is not set.
        /// </summary>
        internal bool ExecuteDataCommand(string sCmd, SqlConnection server)
        {
            if (m_Type == type.Violated || m_Type == type.Restricted)
            {
                if (sCmd.ToUpper().IndexOf("UPDATE") >= 0 || sCmd.ToUpper().IndexOf("INSERT") >= 0)
                {
                    return false;
                }
            }

            int nTimeOut = 0;
            while (nTimeOut++ < 10)
            {
                if (server.State != ConnectionState.Open)
                {
                    Thread.Sleep(1000);
                }
                else
                {
                    break;
                }
            }

            try
            {
                SqlCommand myCommand = new SqlCommand(sCmd, server);
                myCommand.CommandTimeout = 180;
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                string sM = e.Message;
                MessageBox.Show("edc2: " + e.Message + "\n" + sCmd);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs on the current image connection with a 360-second timeout. Returns false when there
        /// is no image connection or the command fails, without a message and without setting
        /// LastError.
        /// </summary>
        internal bool ExecuteImageCommand(string sCmd)
        {
            if (m_Type == type.Violated || m_Type == type.Restricted)
            {
                if (sCmd.ToUpper().IndexOf("UPDATE") >= 0 || sCmd.ToUpper().IndexOf("INSERT") >= 0)
                {
                    return false;
                }
            }

            if (SqlServerImages == null)
            {
                return false;
            }

            int nTimeOut = 0;
            while (nTimeOut++ < 10)
            {
                if (SqlServerImages.State != ConnectionState.Open)
                {
                    Thread.Sleep(1000);
                }
                else
                {
                    break;
                }
            }

            try
            {
                SqlCommand myCommand = new SqlCommand(sCmd, SqlServerImages);
                myCommand.CommandTimeout = 360;
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                string sMessage = e.Message;
                return false;
            }
            return true;
        }
         
        /// <summary>
        /// When sID is non-empty, GetNextID supplies the next key, which replaces every "#ID#" in
        /// the command and is returned. It returns 0 when sID is empty and -1 when blocked or
        /// failed. No CommandTimeout is set, so the 30-second default applies.
        /// </summary>
        public int ExecuteInsertCommand(string sCmd, string sID, string sTable)
        {
            if (m_Type == type.Violated || m_Type == type.Restricted)
            {
                if (sCmd.ToUpper().IndexOf("UPDATE") >= 0 || sCmd.ToUpper().IndexOf("INSERT") >= 0)
                {
                    return -1;
                }
            }

            int nTimeOut = 0;
            while (nTimeOut++ < 10)
            {
                if (SqlServer.State != ConnectionState.Open)
                {
                    Thread.Sleep(1000);
                }
                else
                {
                    break;
                }
            }

            try
            {
                // This local n1 hides the class constant of the same name inside the block.
                int n1 = 0;
                if (sID.Length > 0)
                {
                    n1 = GetNextID(sID, sTable);
                    sCmd = sCmd.Replace("#ID#", n1.ToString());
                }
                SqlCommand myCommand = new SqlCommand(sCmd, SqlServer);
                myCommand.ExecuteNonQuery();
                return n1;
            }
            catch (Exception e)
            {
                string sMessage = e.Message;
                MessageBox.Show(e.Message + "\n" + sCmd);
                return -1;
            }                 
        }

        /// <summary>
        /// Computes the next key on the given connection as the highest existing value + 1: a table
        /// whose top ID is 41 gives 42, and an empty table gives 1. Only the first row of the TOP 2
        /// query is read. A non-numeric ID makes Convert.ToInt32 throw, which is caught and returns
        /// -1.
        /// </summary>
        public int ExecuteDirectInsertCommand(string sCmd, string sID, string sTable, SqlConnection server)
        {
            if (m_Type == type.Violated || m_Type == type.Restricted)
            {
                if (sCmd.ToUpper().IndexOf("UPDATE") >= 0 || sCmd.ToUpper().IndexOf("INSERT") >= 0)
                {
                    return -1;
                }
            }

            int nTimeOut = 0;
            while (nTimeOut++ < 10)
            {
                if (server.State != ConnectionState.Open)
                {
                    Thread.Sleep(1000);
                }
                else
                {
                    break;
                }
            }

            try
            {
                int n1 = 0;
                if (sID.Length > 0)
                {
                    string sCmd1 = "SELECT TOP 2 " + sID;
                    sCmd1 += " From " + sTable + " ORDER BY " + sID + " Desc";
                    string sDataRow = GetDirectDataRow(sCmd1, server);
                    DataReader dr1 = new DataReader(sDataRow);
                    if (dr1.ReadLine() != null)
                    {
                        n1 = Convert.ToInt32(dr1[sID]) + 1;
                    }
                    else
                    {
                        n1 = 1;
                    }
                    sCmd = sCmd.Replace("#ID#", n1.ToString());
                }
                SqlCommand myCommand = new SqlCommand(sCmd, server);
                myCommand.ExecuteNonQuery();
                return n1;
            }
            catch (Exception e)
            {
                string sMessage = e.Message;
                MessageBox.Show(e.Message + "\n" + sCmd);
                return -1;
            }
        }

        /// <summary>
        /// Unlike ExecuteInsertCommand, GetNextImageID is called even when sID is empty; "#ID#" is
        /// replaced before running on the image connection, and -1 means blocked, no image
        /// connection, or failure.
        /// </summary>
        public int ExecuteInsertImageCommand(string sCmd, string sID, string sTable)
        {
            if (m_Type == type.Violated || m_Type == type.Restricted)
            {
                if (sCmd.ToUpper().IndexOf("UPDATE") >= 0 || sCmd.ToUpper().IndexOf("INSERT") >= 0)
                {
                    return -1;
                }
            }

            if (SqlServerImages == null)
            {
                return -1;
            }

            int nTimeOut = 0;
            while (nTimeOut++ < 10)
            {
                if (SqlServerImages.State != ConnectionState.Open)
                {
                    Thread.Sleep(1000);
                }
                else
                {
                    break;
                }
            }

            try
            {
                int n1 = GetNextImageID(sID, sTable);
                sCmd = sCmd.Replace("#ID#", n1.ToString());
                SqlCommand myCommand = new SqlCommand(sCmd, SqlServerImages);
                myCommand.ExecuteNonQuery();
                return n1;
            }
            catch (Exception e)
            {
                string sMessage = e.Message;
                MessageBox.Show(e.Message + "\n" + sCmd);
                return -1;
            }
        }   
    }

}
