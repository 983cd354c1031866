/*
 * Opens the numbered ClientImages databases on the local SQL Server, keeping one connection per
 * numeric suffix, and makes sure each has the master key, certificate and symmetric key used for
 * password fields. It then offers to back up any image database whose newest scan is later than
 * its latest zip. Backups have SQL Server write a .bak file into the backup folder, copy it into a
 * password-protected AES-256 zip entry with SharpZipLib, and delete the .bak. Zip names start with
 * a yyyyMMdd date, so a sorted file list ends with the newest backup. InitDatabase caches the user
 * table names once, runs the table initializers, and sets up the separate Audits database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;

namespace SOAP3
{
    public partial class SOAPData
    {
        // open image databases
        internal bool OpenImageDatabases(bool bSkipBackup)
        {
            // Set only when the sys.databases listing finishes without an exception; it also ends
            // the retry loop.
            bool bOpen = false;
            // Keeps the last ClientImages name seen, which later selects the database whose table
            // fields are loaded.
            string sTable = string.Empty;
            // Fetched first because GetBackupLocation also creates the folder that the backup
            // checks list files from.
            string sBackupLocation = GetBackupLocation();

            // open master
            ImageDatabaseOpen = GetConnection(ref dcSqlServerMaster, new string[] { "localhost" }, "");
            // find the image databases
            for (int nCount = 0; nCount++ < 2 && !bOpen; )
            {
                // This block runs at most twice; a failure waits one second and retries the whole
                // listing. The Contains checks below keep entries from doubling up on a retry.
                try
                {
                    // Lists every database on the server; only names with the ClientImages prefix
                    // are used below.
                    string sSQL = "SELECT name FROM sys.databases";
                    SqlCommand dcSql = new SqlCommand(sSQL, dcSqlServerMaster);
                    SqlDataReader dr = dcSql.ExecuteReader();
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // skip Master, Model, ReportServer$SQLEXPRESS, ReportServer$SQLEXPRESSTempDB
                            string sDatabase = dr.GetString(0);
                            // The text after the prefix is the database index, so ClientImages3
                            // gives index 3.
                            if (sDatabase.StartsWith("ClientImages"))
                            {
                                sTable = sDatabase;
                                // get index
                                try
                                {
                                    // A suffix that is not a number, including an empty one, makes
                                    // Convert throw, and the inner catch skips that database
                                    // without adding it to lImageDatabases.
                                    mnCurrentDatabase = Convert.ToInt32(sDatabase.Substring("ClientImages".Length));
                                    // open the database
                                    SqlConnection dcSql2 = null;
                                    if (GetConnection(ref dcSql2, new string[] { "localhost" }, sDatabase))
                                    {
                                        // Only the first connection for an index is kept; a
                                        // connection opened again on a retry is closed instead of
                                        // being left open.
                                        if (!dcSqlServerImages.ContainsKey(mnCurrentDatabase))
                                        {
                                            dcSqlServerImages.Add(mnCurrentDatabase, dcSql2);
                                        }
                                        else
                                        {
                                            dcSql2.Close();
                                        }
                                    }
                                    // open the certificate
                                    for (int i = 0; i++ < 6; )
                                    {
                                        // The key setup is attempted up to six times and stops
                                        // once SqlServerImages reports a state other than Closed;
                                        // DoEvents lets the UI process messages between tries.
                                        Application.DoEvents();
                                        // CheckCertificate creates the key objects only where they
                                        // are missing, and SelectImageCertificate then opens the
                                        // symmetric key for this session.
                                        CheckCertificate(true);
                                        SelectImageCertificate();
                                        if (SqlServerImages.State != ConnectionState.Closed)
                                            break;
                                    }
                                    // The name is recorded whether or not GetConnection succeeded,
                                    // and lImageDatabases is what the backup check below walks.
                                    if (!lImageDatabases.Contains(sDatabase))
                                        lImageDatabases.Add(sDatabase);
                                }
                                catch { }
                            }
                        }
                    }
                    dr.Close();
                    // Reached only after the reader finished; an exception skips this line, waits,
                    // and lists again.
                    bOpen = true;
                }
                catch
                {
                    System.Threading.Thread.Sleep(1000);
                }
            }

            // back up
            if (!bSkipBackup)
            {
                // Returns the databases that have no zip yet or have scans newer than their latest
                // zip.
                List<string> backupDatabases = CheckImageBackup(sBackupLocation);
                if (backupDatabases.Count > 0)
                {
                    // One prompt covers every listed database; answering No skips all of them, and
                    // they are offered again on the next open because nothing is recorded.
                    if (MessageBox.Show(string.Format("{0} Image databases need to be backed up. Proceed now?", backupDatabases.Count), "Backup needed", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        foreach (string sDatabase in backupDatabases)
                        {
                            BackupImageDatabase(sBackupLocation, sDatabase);
                        }
                    }
                }
            }

            // get a list of fields for each table of the last image database
            if (bOpen && sTable.Length > 0 && SqlServerImages != null)
                LoadImageTableFields(sTable);

            return bOpen;
        }

        // get a list of fields for each table of an image database
        private void LoadImageTableFields(string sDatabase)
        {
            // Both passes run because there is no exit on success; the ContainsKey checks make the
            // second pass add nothing that the first already stored.
            for (int nCount = 0; nCount++ < 2; )
            {
                try
                {
                    // xtype 'U' restricts the list to user tables.
                    string sSQL = "SELECT name FROM dbo.sysobjects WHERE xtype = 'U' ";
                    // mnCurrentDatabase is set to the given database before querying SqlServerImages.
                    mnCurrentDatabase = Convert.ToInt32(sDatabase.Substring("ClientImages".Length));

                    SqlCommand dcSql = new SqlCommand(sSQL, SqlServerImages);
                    SqlDataReader dr = dcSql.ExecuteReader();
                    List<string> lTableNames = new List<string>();
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                            lTableNames.Add(dr.GetString(0));
                    }
                    // The reader is closed before the per-table queries, because SqlClient allows
                    // only one open reader per connection unless multiple active result sets are
                    // enabled.
                    dr.Close();

                    for (int nTable = 0; nTable < lTableNames.Count; nTable++)
                    {
                        // Brackets, with any ] doubled, let table names containing spaces or
                        // brackets through, and TOP 1 keeps the query small while still exposing
                        // the column schema.
                        sSQL = "SELECT TOP 1 * FROM [" + lTableNames[nTable].Replace("]", "]]") + "]";
                        dcSql = new SqlCommand(sSQL, SqlServerImages);
                        dr = dcSql.ExecuteReader();
                        // The schema table has one row per column, with its name, SQL type name
                        // and size.
                        DataTable dt = dr.GetSchemaTable();
                        List<string> lFieldNames = new List<string>();

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string sCol = dt.Rows[i]["ColumnName"].ToString();
                            string sTyp = dt.Rows[i]["DataTypeName"].ToString();
                            string sWid = dt.Rows[i]["ColumnSize"].ToString();
                            lFieldNames.Add(sCol);
                            // Keys take the form +Column|Table+, for example +ScanDate|Images+; an
                            // existing key is left unchanged, so the first description of a column
                            // is the one kept.
                            if (!lTableFieldLengths.ContainsKey("+" + sCol + "|" + lTableNames[nTable] + "+"))
                                lTableFieldLengths.Add("+" + sCol + "|" + lTableNames[nTable] + "+", new ColumnType(sCol, sTyp, sWid));
                        }
                        dr.Close();
                        // Maps each table to its column names in schema order, keeping the first
                        // list stored for a table.
                        if (!lTableFields.ContainsKey(lTableNames[nTable]))
                            lTableFields.Add(lTableNames[nTable], lFieldNames);
                    }
                }
                catch
                {
                    // A failed pass waits one second before the loop starts over.
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }

        // open user certificate
        private void CheckCertificate(bool bImage)
        {
            // Builds three statements, each guarded by IF NOT EXISTS so that repeated calls change
            // nothing once the objects exist. The order matters: the certificate is created
            // without a password and so depends on the database master key, and the symmetric key
            // is encrypted by the certificate.
            StringBuilder sbCommand = new StringBuilder();
            sbCommand.AppendLine("IF NOT EXISTS (");
            sbCommand.AppendLine("SELECT * FROM sys.symmetric_keys WHERE name = N'##MS_DatabaseMasterKey##'");
            sbCommand.AppendLine(")");
            // ComputerSN becomes the master key password, with a null value replaced and single
            // quotes doubled so the value cannot end the SQL literal.
            sbCommand.AppendLine("CREATE MASTER KEY ENCRYPTION BY PASSWORD = '" + (ComputerSN ?? string.Empty).Replace("'", "''") + "'");
            // bImage chooses whether the statement runs on the image connection or the data
            // connection.
            if (bImage)
                ExecuteImageCommand(sbCommand.ToString());
            else
                ExecuteDataCommand(sbCommand.ToString());

            // Setting Length to 0 empties the builder so it can be reused for the next statement.
            sbCommand.Length = 0;
            sbCommand.AppendLine("IF NOT EXISTS (");
            sbCommand.AppendLine("SELECT * FROM sys.certificates WHERE name = N'PasswordFieldCertificate'");
            sbCommand.AppendLine(")");
            sbCommand.AppendLine("CREATE CERTIFICATE PasswordFieldCertificate WITH SUBJECT = 'Password Fields';");
            if (bImage)
                ExecuteImageCommand(sbCommand.ToString());
            else
                ExecuteDataCommand(sbCommand.ToString());

            sbCommand.Length = 0;
            sbCommand.AppendLine("IF NOT EXISTS (");
            sbCommand.AppendLine("SELECT * FROM sys.symmetric_keys WHERE name = N'PasswordFieldSymmetricKey'");
            sbCommand.AppendLine(")");
            sbCommand.AppendLine("CREATE SYMMETRIC KEY PasswordFieldSymmetricKey");
            // The symmetric key uses AES-256 and can only be opened through
            // PasswordFieldCertificate.
            sbCommand.AppendLine("WITH ALGORITHM = AES_256");
            sbCommand.AppendLine("ENCRYPTION BY CERTIFICATE PasswordFieldCertificate;");
            if (bImage)
                ExecuteImageCommand(sbCommand.ToString());
            else
                ExecuteDataCommand(sbCommand.ToString());
        }

        /// <summary>
        /// Opens the symmetric key on the data connection only when both the certificate and the
        /// key exist. In SQL Server an opened key lasts only for its session, so each connection
        /// that decrypts needs its own call.
        /// </summary>
        public void SelectCertificate()
        {
            string sCommand = "IF EXISTS (SELECT * FROM sys.certificates WHERE name = N'PasswordFieldCertificate') AND EXISTS (SELECT * FROM sys.symmetric_keys WHERE name = N'PasswordFieldSymmetricKey')";
            sCommand += "OPEN SYMMETRIC KEY PasswordFieldSymmetricKey DECRYPTION BY CERTIFICATE PasswordFieldCertificate; ";
            ExecuteDataCommand(sCommand);
        }
        /// <summary>
        /// Image-connection counterpart of SelectCertificate, called after CheckCertificate(true)
        /// for each image database.
        /// </summary>
        public void SelectImageCertificate()
        {
            string sCommand = "IF EXISTS (SELECT * FROM sys.certificates WHERE name = N'PasswordFieldCertificate') AND EXISTS (SELECT * FROM sys.symmetric_keys WHERE name = N'PasswordFieldSymmetricKey')";
            sCommand += "OPEN SYMMETRIC KEY PasswordFieldSymmetricKey DECRYPTION BY CERTIFICATE PasswordFieldCertificate; ";
            ExecuteImageCommand(sCommand);
        }

        // create the new database if it doesn't exist
        public bool OldOpenImageDatabase()
        {
            // Performs no work and always returns true.
            bool bOpen = true;

            return bOpen;
        }

        // backup folder of the database and image backups
        private string GetBackupLocation()
        {
            // The default is a Backup folder inside the parent of
            // Application.LocalUserAppDataPath.
            string sBackupLocation = Path.Combine(Path.GetDirectoryName(Application.LocalUserAppDataPath), "Backup");
            // A stored user variable under the key BackupLoacation replaces the default; that
            // spelling must match the one used when the value is saved.
            sBackupLocation = GetUserVariable<string>("BackupLoacation", sBackupLocation);
            // The folder has to exist before the backups list files in it, or
            // Directory.GetFiles throws.
            if (!Directory.Exists(sBackupLocation))
            {
                Directory.CreateDirectory(sBackupLocation);
            }
            return sBackupLocation;
        }

        // backup database
        public void BackupDatabase()
        {
            // The zip is named by today's date.
            BackupDatabase(Path.Combine(GetBackupLocation(), DateTime.Now.ToString("yyyyMMdd") + "-Backup.zip"));
        }

        // backup database
        private string BackupDatabase(string sFile)
        {
            // Returns an empty string when the backup succeeds or is not needed, or the exception
            // message when zipping fails.
            string sError = string.Empty;

            // build single SQL database
            // check date against backup date
            // if any date is greater; backup
            // if files don't exist; backup
            bool bBackup = false;
            string sTable = string.Empty;
            string directory = Path.GetDirectoryName(sFile);
            // Only names beginning with 2 and ending in -Backup.zip count. With a yyyyMMdd prefix,
            // sorting them as text puts them in date order, so the last entry is the newest.
            List<string> backupFiles = new List<string>(Directory.GetFiles(directory, "2*-Backup.zip"));
            if (backupFiles.Count > 0)
            {
                backupFiles.Sort();
                string backupFile = Path.GetFileNameWithoutExtension(backupFiles[backupFiles.Count - 1]);
                // The first eight characters are parsed as the date, so a matching file whose name
                // does not start with a valid date throws here.
                DateTime backupDate = DateTime.ParseExact(backupFile.Substring(0, 8), "yyyyMMdd", null);
                // Sorted ascending so that LastLine returns the most recent value.
                sTable = "SELECT LastUpdated from Visits ORDER BY LastUpdated";
                string xmlRow = GetDataRow(sTable);
                DataReaderClass.DataReader dr = new DataReaderClass.DataReader(xmlRow);
                // An empty table leaves bBackup false, and the next table is checked.
                if (dr.LastLine() != null)
                {
                    DateTime date = Convert.ToDateTime(dr["LastUpdated"]);
                    // backupDate is midnight of the zip's day, so any change later that day
                    // triggers a new backup, and File.Create then overwrites that day's zip.
                    bBackup = date > backupDate;
                }
                if (!bBackup)
                {
                    // Payments is checked only when Visits did not already trigger a backup.
                    sTable = "SELECT PaymentDate from Payments ORDER BY PaymentDate";
                    xmlRow = GetDataRow(sTable);
                    dr = new DataReaderClass.DataReader(xmlRow);
                    if (dr.LastLine() != null)
                    {
                        DateTime date = Convert.ToDateTime(dr["PaymentDate"]);
                        bBackup = date > backupDate;
                    }
                }
                if (!bBackup)
                {
                    sTable = "SELECT AuditDate from Audit ORDER BY AuditDate";
                    // Audit rows live in the separate Audits database, so they are read directly
                    // through AuditsServer.
                    xmlRow = GetDirectDataRow(sTable, AuditsServer);
                    dr = new DataReaderClass.DataReader(xmlRow);
                    if (dr.LastLine() != null)
                    {
                        DateTime date = Convert.ToDateTime(dr["AuditDate"]);
                        bBackup = date > backupDate;
                    }
                }
            }
            else
            {
                // With no earlier zip in the folder, a backup always runs.
                bBackup = true;
            }

            if (bBackup)
            {
                // back up
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);
                // The BACKUP path is resolved by the SQL Server instance, so it must be a location
                // that server can write to.
                string sData = Path.Combine(directory, "Data.bak");
                // Quotes in the path are doubled so they stay inside the SQL literal.
                sTable = "Backup Database ClientData To Disk = '" + sData.Replace("'", "''") + "'";
                // LastError is cleared so that the check below reflects only this backup command.
                LastError = string.Empty;
                ExecuteDataCommand(sTable);
                if (File.Exists(sData))
                {
                    // compress the backup
                    ZipOutputStream s = new ZipOutputStream(File.Create(sFile));
                    try
                    {
                        s.SetLevel(9); // 0 - store only to 9 - means best compression

                        // Together with AESKeySize below, the password makes SharpZipLib encrypt
                        // the entry with AES-256.
                        s.Password = zipPW;

                        ZipEntry entry = new ZipEntry("Data.bak");
                        entry.DateTime = DateTime.Now;
                        entry.AESKeySize = 256;
                        s.PutNextEntry(entry);

                        // Copies the .bak in 64 KB blocks; size starts at 1 so the loop is
                        // entered, and the final zero-byte read writes nothing and ends the loop.
                        byte[] data = new byte[65535];
                        int size = 1;
                        using (FileStream fs = new FileStream(Path.Combine(directory, "Data.bak"), FileMode.Open))
                        {
                            while (size > 0)
                            {
                                size = fs.Read(data, 0, data.Length);
                                s.Write(data, 0, size);
                            }
                        }
                        // CloseEntry completes the entry before Close writes the zip directory.
                        s.CloseEntry();
                        s.Close();
                    }
                    catch (Exception xe)
                    {
                        // The zip may be left incomplete; the .bak is still deleted below.
                        sError = xe.Message;
                        try { s.Close(); } catch { }
                    }
                    // delete the backup
                    File.Delete(Path.Combine(directory, "Data.bak"));
                }
                else if (LastError.Length <= 0)
                {
                    // Shown only when no .bak appeared and no error was recorded; if LastError is
                    // set, this method shows nothing.
                    MessageBox.Show("SQL Backup failed. Please contact support.");
                }
            }
            return sError;
        }

        // check image backups
        private List<string> CheckImageBackup(string sPath)
        {
            // Collects the names from lImageDatabases that need a backup, either because they have
            // no zip or because they have a scan after the cut-off.
            List<string> lBackups = new List<string>();
            string sTable = string.Empty;

            // build individual SQL databases
            // check date against backup date
            // if any date is greater; backup
            // if files don't exist; backup
            foreach (string sDatabase in lImageDatabases)
            {
                bool bBackup = false;
                // The pattern includes the database name, so each database's zips are checked
                // separately.
                List<string> backupFiles = new List<string>(Directory.GetFiles(sPath, "2*" + sDatabase + "-Scans.zip"));
                if (backupFiles.Count > 0)
                {
                    backupFiles.Sort();
                    string backupFile = Path.GetFileNameWithoutExtension(backupFiles[backupFiles.Count - 1]);
                    // Takes the date of the newest zip for this database.
                    DateTime backupDate = DateTime.ParseExact(backupFile.Substring(0, 8), "yyyyMMdd", null);
                    // overlap backups from midnight until 11:59
                    backupDate = backupDate.AddHours(23);
                    // Moves the cut-off to 23:59 on the zip's day, so only scans after that time
                    // mark the database.
                    backupDate = backupDate.AddMinutes(59);

                    int nDatabase = Convert.ToInt32(sDatabase.Substring("ClientImages".Length));
                    // Each database covers a block of mnImageDatabaseSize patient IDs. With a size
                    // of 1000 and database 3, nStart is 3000 and the range is 2000 to 2999.
                    // BETWEEN includes both ends.
                    int nStart = nDatabase * mnImageDatabaseSize;
                    sTable = "SELECT ScanDate from Images WHERE PatientID BETWEEN " + (nStart - mnImageDatabaseSize) + " AND " + (nStart - 1) + " ORDER BY ScanDate";
                    // Scan dates come from the Images table through GetDataRow, and the patient-ID
                    // range picks the rows that belong to this image database.
                    string xmlRow = GetDataRow(sTable);
                    DataReaderClass.DataReader dr = new DataReaderClass.DataReader(xmlRow);
                    // When no scans fall in the range, a database that already has a zip is not
                    // listed.
                    if (dr.LastLine() != null)
                    {
                        DateTime date = Convert.ToDateTime(dr["ScanDate"]);
                        bBackup = date > backupDate;
                        if (bBackup)
                        {
                            lBackups.Add(sDatabase);
                        }
                    }
                }
                else
                {
                    // no backup found
                    lBackups.Add(sDatabase);
                }
            }
            return lBackups;
        }

        // get last update
        internal string GetLastUpdate(string sDatabase)
        {
            // Uses the same patient-ID range as CheckImageBackup; a name without a numeric suffix
            // throws here.
            int nDatabase = Convert.ToInt32(sDatabase.Substring("ClientImages".Length));
            int nStart = nDatabase * mnImageDatabaseSize;
            // Sorted newest first, so the first row read holds the latest ScanDate.
            string sTable = "SELECT Top 2 ScanDate from Images WHERE PatientID BETWEEN " + (nStart - mnImageDatabaseSize) + " AND " + (nStart - 1) + " ORDER BY ScanDate Desc";
            string xmlRow = GetDataRow(sTable);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(xmlRow);
            // Returns that ScanDate as text, or an empty string when the range has no scans.
            if (dr.ReadLine() != null)
            {
                return dr["ScanDate"];
            }
            return "";
        }

        // backup database
        private void BackupImageDatabase(string sPath, string sFile)
        {
            // Checks again, independently of CheckImageBackup, but with the cut-off at midnight of
            // the zip's day instead of 23:59.
            string sTable = string.Empty;

            // build individual SQL databases
            // check date against backup date
            // if any date is greater; backup
            // if files don't exist; backup
            List<string> backupFiles = new List<string>(Directory.GetFiles(sPath, "2*" + sFile + "-Scans.zip"));
            // Without an earlier zip for this database, the code goes straight to the backup.
            if (backupFiles.Count > 0)
            {
                backupFiles.Sort();
                string backupFile = Path.GetFileNameWithoutExtension(backupFiles[backupFiles.Count - 1]);
                DateTime backupDate = DateTime.ParseExact(backupFile.Substring(0, 8), "yyyyMMdd", null);

                int nDatabase = Convert.ToInt32(sFile.Substring("ClientImages".Length));
                int nStart = nDatabase * mnImageDatabaseSize;
                sTable = "SELECT Top 2 ScanDate from Images WHERE PatientID BETWEEN " + (nStart - mnImageDatabaseSize) + " AND " + (nStart - 1) + " ORDER BY ScanDate Desc";
                string xmlRow = GetDataRow(sTable);
                DataReaderClass.DataReader dr = new DataReaderClass.DataReader(xmlRow);
                // The first row is the newest scan. Only a scan after the cut-off continues to the
                // backup, and an empty result also continues.
                if (dr.ReadLine() != null)
                {
                    DateTime date = Convert.ToDateTime(dr["ScanDate"]);
                    if (date <= backupDate)
                    {
                        // we don't need a backup
                        return;
                    }
                }
            }

            // back up
            sTable = "Backup Database [" + sFile.Replace("]", "]]") + "] To Disk = '" + Path.Combine(sPath, sFile + ".bak").Replace("'", "''") + "'";
            // Runs on the image connection; the database name is bracket-escaped and the path
            // quote-escaped.
            ExecuteImageCommand(sTable);
            // If no .bak appeared, the method returns without creating a zip and without any
            // message.
            if (!File.Exists(Path.Combine(sPath, sFile + ".bak")))
                return;

            // compress the backup
            string sDestination = Path.Combine(sPath, DateTime.Now.ToString("yyyyMMdd") + sFile + "-Scans.zip");
            // The name is today's date, then the database, then -Scans.zip, which is the form the
            // checks above search for; a zip from earlier today is overwritten.
            ZipOutputStream s = new ZipOutputStream(File.Create(sDestination));
            try
            {
                s.SetLevel(9); // 0 - store only to 9 - means best compression
                s.Password = zipPW;

                ZipEntry entry = new ZipEntry(sFile + ".bak");
                entry.AESKeySize = 256;
                s.PutNextEntry(entry);

                // Same 64 KB copy loop as the data backup, ending on a zero-byte read.
                byte[] data = new byte[65535];
                int size = 1;
                using (FileStream fs = new FileStream(Path.Combine(sPath, sFile + ".bak"), FileMode.Open))
                {
                    while (size > 0)
                    {
                        size = fs.Read(data, 0, data.Length);
                        s.Write(data, 0, size);
                    }
                }
                s.CloseEntry();
                s.Close();
            }
            catch
            {
                // Failures are ignored here, and the .bak is still deleted below.
                try { s.Close(); } catch { }
            }
            // delete the backup
            File.Delete(Path.Combine(sPath, sFile + ".bak"));
        }

        internal bool TableExisits(string sName)
        {
            // Looks only in the cached sTables list, which stays empty until InitDatabase runs;
            // the comparison is case-sensitive.
            return sTables.Contains(sName);
        }

        public bool InitDatabase()
        {
            // The setup runs once per instance; later calls return at once.
            if (bInitialized)
                return true;

            // build a list of table names so we can check for new tables
            sTables.Clear();
            // Lists the user tables reachable through GetDataRow, sorted by name.
            string sTable = "SELECT name FROM SYSOBJECTS WHERE TYPE = 'U' ORDER BY name";
            string xmlRow = GetDataRow(sTable);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(xmlRow);
            while (dr.ReadLine() != null)
            {
                sTables.Add(dr["name"]);
            }

            // sTables is filled before these calls, so any of them that uses TableExisits sees the
            // tables as they were at the start.
            InitVisits();
            InitInsurance();
            InitInsuranceCompany();
            InitProviders();
            InitInsuranceClaims();
            InitPayments();
            InitDemographics();
            InitSubjective();
            InitObjective();
            InitAssessment();
            InitPlans();
            InitDiagnosis();
            InitTreatment();
            InitSchedules();
            InitLists();
            InitMuscles();
            InitOfficeData();
            InitAdditionalCharges();
            InitProviderInsurance();
            InitUserNames();
            InitUserNotes();
            InitUserDocuments();
            InitAppointments();
            InitAppointmentColors();
            InitCases();
            InitVersion();
            InitHistoryItems();
            InitHistory();
            InitExamControls();
            InitExamItems();
            InitExamDetails();
            InitExams();
            InitUsers();
            InitImages();

            // v1.3.340 items
            InitEmergencyAccess();

            // v1.3.350 items
            InitUserVariables();
            InitLanguageCodes();
            // v1.3.396 items
            InitMedsAndAllergies();

            // v1.3.400 - Problems
            InitProblems();

            // v1.3.410
            InitAutoAlerts();

            // v1.3.415
            InitMeaningfulUse();

            // v1.3.420
            InitInfoButton();

            // v1.3.495
            InitQuestionnairs();

            // Runs last; its result is ignored, so InitDatabase returns true even when the Audits
            // database cannot be reached.
            InitAudits();

            // not sure about this
            AuditDisabled = true;
            // Set only after every step above has run.
            bInitialized = true;
            return true;
        }

        // audits
        private bool InitAudits()
        {
            // create Audits database; if it doesn't exist
            string s = GetComputerName();
            // GetComputerName gives a |-separated list of server names. The first attempt connects
            // to the Audits database itself, and if that fails, a server-level connection is used
            // to create it.
            if (!GetConnection(ref AuditsServer, s.Split('|'), "Audits"))
            {
                // create audits database
                if (GetConnection(ref AuditsServer, s.Split('|'), ""))
                {
                    try
                    {
                        // Errors such as the database already existing are ignored, and the
                        // reconnect below decides whether setup continues.
                        SqlCommand dcSql = new SqlCommand("CREATE DATABASE Audits;", AuditsServer);
                        dcSql.ExecuteNonQuery();
                    }
                    catch (System.Exception)
                    { }
                    // Closes the server-level connection before the same field is reused for the
                    // Audits database.
                    AuditsServer.Close();
                }
                if (!GetConnection(ref AuditsServer, s.Split('|'), "Audits"))
                {
                    // ok, we tried
                    return false;
                }
            }
            // open connection
            if (AuditsServer.State == System.Data.ConnectionState.Open)
            {
                // check for Audits table
                List<string> sTables = new List<string>();
                // Reads the Audits database's user tables directly through AuditsServer.
                string sTable = "SELECT name FROM SYSOBJECTS WHERE TYPE = 'U' ORDER BY name";
                string xmlRow = GetDirectDataRow(sTable, AuditsServer);
                DataReaderClass.DataReader dr = new DataReaderClass.DataReader(xmlRow);
                while (dr.ReadLine() != null)
                {
                    sTables.Add(dr["name"]);
                }

                // Only when Audit is missing is any old Audits table dropped and the Audit table
                // created, with an identity ID as its primary key.
                if (!sTables.Contains("Audit"))
                {
                    // drop legacy table
                    string sAuditBuild = "IF (EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'Audits')) BEGIN DROP TABLE Audits; END";
                    // Uses the overload that runs the command on the given connection.
                    ExecuteDataCommand(sAuditBuild, AuditsServer);

                    sAuditBuild = "CREATE TABLE Audit (ID int IDENTITY(1,1), AuditID int, AuditDate datetime, UserID int, ProviderID int, PatientID int, VisitID int, OfficeID int, AuditItem varchar(256), Action varchar(64), CheckSum varchar(1024), PRIMARY KEY (ID))";
                    ExecuteDataCommand(sAuditBuild, AuditsServer);
                }
            }
            else if (s.Split('|')[0].ToLower() != SystemInformation.ComputerName.ToLower())
            {
                // Shown only when the connection is not open and the first listed server is not
                // this machine, compared without regard to case.
                MessageBox.Show("Audits database not found on THIS computer");
            }

            // A fresh create also builds the Audit table before returning true.
            return true;
        }

    }
}
