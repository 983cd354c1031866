/*
 * Moves the practice data and its image databases between SQL Server and password-protected zip
 * archives in both directions. LoadDatabase picks a reader by file extension: ".xml" goes through
 * LoadLegacyDatabase, ".wdz" holds one tilde-separated text entry per table, and ".zip" holds one
 * DataSet XML entry per table; SaveDatabase writes the ".wdz" or XML form that matches. Before
 * rows are written back, the affected tables are dropped through ClearDatabase, which then runs
 * InitDatabase, AddVersionColumns and the certificate selection, so the da adapter dictionary must
 * be read again after that call. Image databases are handled per "ClientImages<n>" database, with
 * mnCurrentDatabase set before SqlServerImages is used. StreamZipFile writes a table in pages of
 * rows as a single XML document per zip entry, and the loaders read that document back with
 * DataSet.ReadXml.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Security.Cryptography;
using System.Management;
using ICSharpCode.SharpZipLib.Zip;
using DataReaderClass;
using Jalvinor.TRM.TRMPreview;

namespace SOAP3
{
    public partial class SOAPData
    {
        private void InitImageDatabase(int nID)
        {
            int i = 0;
            // Runs the body at most twice, and only while SqlServerImages is non-null; any
            // exception in a pass is swallowed and followed by a one-second pause before the next
            // pass.
            while (i++ < 2 && SqlServerImages != null)
            {
                try
                {
                    // The primary key on the IDENTITY column is what lets SqlCommandBuilder derive
                    // the update and delete commands for this table.
                    string sFields = "(ID int IDENTITY(1,1), ImageID int, IndexID int, Blob varchar(MAX), PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Blobs " + sFields, SqlServerImages);
                    cmd.ExecuteNonQuery();
                    SqlDataAdapter daImage = new SqlDataAdapter("select * from Blobs;", SqlServerImages);
                    SqlCommandBuilder bldImage = new SqlCommandBuilder(daImage);
                    daImage.InsertCommand = bldImage.GetInsertCommand();
                    daImage.UpdateCommand = bldImage.GetUpdateCommand();
                    daImage.DeleteCommand = bldImage.GetDeleteCommand();
                    daImage.AcceptChangesDuringUpdate = true;

                    // The Version table is created the same way, with its own IDENTITY key, so
                    // that it can also be written through a command builder.
                    sFields = "(ID int IDENTITY(1,1), CurrentVer varchar(MAX), PRIMARY KEY (ID))";
                    cmd = new SqlCommand("CREATE TABLE Version " + sFields, SqlServerImages);
                    cmd.ExecuteNonQuery();
                    daImage = new SqlDataAdapter("select * from Version;", SqlServerImages);
                    bldImage = new SqlCommandBuilder(daImage);
                    daImage.InsertCommand = bldImage.GetInsertCommand();
                    daImage.UpdateCommand = bldImage.GetUpdateCommand();
                    daImage.DeleteCommand = bldImage.GetDeleteCommand();
                    daImage.AcceptChangesDuringUpdate = true;
                }
                catch
                {
                    Thread.Sleep(1000);
                }
            }
        }

        private void OldInitImageDatabase()
        {
        }

        public void LoadDatabase(string sFileName)
        {
            // The extension is compared in lower case, so ".WDZ" and ".wdz" are treated the same;
            // any other extension skips straight to the field, version and column refresh at the
            // end.
            if (Path.GetExtension(sFileName).ToLower() == ".xml")
            {
                LoadLegacyDatabase(sFileName);
            }
            else if (Path.GetExtension(sFileName).ToLower() == ".wdz")
            {
                if (File.Exists(sFileName))
                {
                    PageProgress pg = new PageProgress();
                    pg.Show();
                    pg.Progress = "Importing Data";
                    using (ZipInputStream zipFile = new ZipInputStream(File.OpenRead(sFileName)))
                    {
                        // Archives are opened with the shared zipPW, the same password
                        // SaveDatabase uses when it writes them.
                        zipFile.Password = zipPW;
                        UTF8Encoding encoderUTF8 = new UTF8Encoding();
                        try
                        {
                            // Every table known to da is dropped and rebuilt before any entry is
                            // read, so a ".wdz" load replaces the whole database even if the
                            // archive holds only some tables.
                            ClearDatabase(null);
                            ZipEntry tEntry = null;
                            while ((tEntry = zipFile.GetNextEntry()) != null)
                            {
                                Application.DoEvents();
                                string sTableName = tEntry.Name;
                                pg.Progress = "Importing " + sTableName;
                                StringBuilder sbJson = new StringBuilder();
                                // Entries whose name is not a known table are not read, which
                                // leaves sData empty; ReadLine then returns null and the entry is
                                // skipped.
                                if (da.ContainsKey(sTableName))
                                {
                                    int i = 1;
                                    while (i > 0)
                                    {
                                        byte[] buffer = new byte[65535];
                                        // ZipInputStream.Read returns 0 at the end of the current
                                        // entry, which ends this loop for that table.
                                        i = zipFile.Read(buffer, 0, buffer.Length);
                                        sbJson.Append(encoderUTF8.GetString(buffer, 0, i));
                                    }
                                }
                                string sData = sbJson.ToString();
                                // SaveDatabase wrote GetDataRow's text, which ends in its "<SHA>...</SHA>" check: no row.
                                if (sData.EndsWith("</SHA>"))
                                    sData = sData.Substring(0, sData.LastIndexOf("<SHA>"));
                                Dictionary<string, string> tableValues = new Dictionary<string, string>();
                                Dictionary<string, string> tableTypes = new Dictionary<string, string>();
                                SortedList<int, string> tableColumns = new SortedList<int, string>();
                                StringReader srData = new StringReader(sData);
                                string sLine = srData.ReadLine();
                                if (sLine == null)
                                    continue;
                                // The first line is the header, one "name,type" item per column
                                // separated by '~', for example
                                // "ID,System.Int32~Name,System.String~Age,System.Int32".
                                string[] sItems = sLine.Split('~');
                                int nIndex = 0, nIDIndex = -1;
                                foreach( string sItem in sItems )
                                {
                                    int nPos = sItem.IndexOf(",");
                                    // Items with no comma, or with the comma first, are not
                                    // counted as columns and do not advance nIndex.
                                    if (nPos > 0)
                                    {
                                        string sKey = sItem.Substring(0, nPos);
                                        string sType = sItem.Substring(nPos+1);
                                        // The ID column is only recorded by position, so its
                                        // values are left out of the inserts and the IDENTITY
                                        // column numbers the rows again.
                                        if (sKey != "ID")
                                        {
                                            tableValues.Add(sKey, "");
                                            tableTypes.Add(sKey, sType);
                                        }
                                        else
                                            nIDIndex = nIndex;
                                        // For the example header this yields tableColumns {0:ID,
                                        // 1:Name, 2:Age}, nIDIndex 0, and tableValues keys Name
                                        // and Age.
                                        tableColumns.Add(nIndex++, sKey);
                                    }
                                }
                                string sLongLine = string.Empty;
                                while ((sLongLine = srData.ReadLine()) != null)
                                {
                                    sItems = sLongLine.Split('~');
                                    // Lines with fewer than two items, such as blank lines,
                                    // produce no insert.
                                    if (sItems.Length > 1)
                                    {
                                        for (nIndex = 0; nIndex < sItems.Length; nIndex++ )
                                        {
                                            if (nIndex != nIDIndex)
                                            {
                                                // Only string columns have their single quotes
                                                // doubled for the SQL literal: the row "5~O'Neil~40"
                                                // gives Name "O''Neil" and Age "40", and the 5 is
                                                // dropped as the ID.
                                                if (tableTypes[tableColumns[nIndex]] == "System.String")
                                                    tableValues[tableColumns[nIndex]] = sItems[nIndex].Replace("'", "''");
                                                else
                                                    tableValues[tableColumns[nIndex]] = sItems[nIndex];
                                            }
                                        }
                                        // tableValues is reused for every row of the table, and
                                        // each row overwrites the entries at the positions it
                                        // supplies.
                                        string sSQL = BuildInsertString(tableValues, sTableName);
                                        // A row that fails to insert is ignored and the next row
                                        // is tried; an exception anywhere else in the entry loop
                                        // ends the import of all remaining entries through the
                                        // outer catch.
                                        try { ExecuteInsertCommand(sSQL, "", sTableName); }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    pg.Close();
                }
            }
            else if (Path.GetExtension(sFileName).ToLower() == ".zip")
            {
                if (File.Exists(sFileName))
                {
                    PageProgress pg = new PageProgress();
                    pg.Show();
                    pg.Progress = "Importing Data";
                    // Collects the tables present in the archive so that only those are dropped
                    // later, after every entry has been read.
                    List<string> sUsedTables = new List<string>();
                    using (ZipInputStream zipFile = new ZipInputStream(File.OpenRead(sFileName)))
                    {
                        zipFile.Password = zipPW;
                        // All entries are parsed into memory first, so a file that cannot be
                        // opened or read leaves the existing tables in place.
                        Dictionary<string, DataSet> dsTables = new Dictionary<string, DataSet>();
                        try
                        {
                            ZipEntry tEntry = null;
                            while ((tEntry = zipFile.GetNextEntry()) != null)
                            {
                                Application.DoEvents();
                                string sTableName = tEntry.Name;
                                pg.Progress = "Importing " + sTableName;
                                if (da.ContainsKey(sTableName))
                                {
                                    // A table is recorded as used before its XML is parsed, so a
                                    // table whose entry fails ReadXml is still dropped but gets no
                                    // rows.
                                    sUsedTables.Add(sTableName);
                                    byte[] buffer = new byte[65535];
                                    MemoryStream streamWriter = new MemoryStream();
                                    int i = 1;
                                    while (i > 0)
                                    {
                                        i = zipFile.Read(buffer, 0, buffer.Length);
                                        streamWriter.Write(buffer, 0, i);
                                    }
                                    // The buffered entry is rewound so that ReadXml starts at its
                                    // first byte.
                                    streamWriter.Seek(0, SeekOrigin.Begin);
                                    DataSet ds = new DataSet();
                                    try
                                    {
                                        ds.ReadXml(streamWriter);
                                        dsTables.Add(sTableName, ds);
                                    }
                                    catch { }
                                }
                                // When the user stops the import, reading ends; tables whose
                                // entries were not yet read are neither dropped nor filled.
                                if (pg.Stop)
                                    break;
                            }
                            // When no entry named a known table, sUsedTables is empty and
                            // ClearDatabase drops every table in da.
                            ClearDatabase(sUsedTables);
                            foreach (string sTable in dsTables.Keys)
                            {
                                Application.DoEvents();
                                pg.Progress = "Populating " + sTable;
                                try
                                {
                                    // da is looked up after ClearDatabase has rebuilt things; rows
                                    // from ReadXml are in the Added state, so Update sends each of
                                    // them to the new table as an insert.
                                    da[sTable].Fill(dsTables[sTable], sTable);
                                    da[sTable].Update(dsTables[sTable], sTable);
                                }
                                catch (Exception e)
                                {
                                    string sMessage = e.Message;
                                }
                                if (pg.Stop)
                                    break;
                            }
                        }
                        catch { }
                    }
                    pg.Close();
                }
            }
            // These three calls run after every branch, including an unknown extension or a
            // missing file.
            LoadTableFields();
            CheckVersion();
            ResetColumns();
        }

        internal void LoadImageDatabase(string sFileName)
        {
            if (Path.GetExtension(sFileName).ToLower() == ".xml")
            {
                LoadLegacyDatabase(sFileName);
            }
            else if (Path.GetExtension(sFileName).ToLower() == ".zip")
            {
                if (File.Exists(sFileName))
                {
                    PageProgress pp = new PageProgress();
                    pp.Show();
                    string sCurrentDatabase = Path.GetFileNameWithoutExtension(sFileName);
                    // The database number is the text after the "ClientImages" prefix, for example
                    // "ClientImages3.zip" gives 3; this conversion sits outside the try, so a name
                    // of another form throws to the caller.
                    int num = Convert.ToInt32(sCurrentDatabase.Substring("ClientImages".Length));
                    mnCurrentDatabase = num;
                    // Pooled connections are dropped before the database is dropped or created,
                    // and again once the tables are recreated.
                    SqlConnection.ClearAllPools();
                    try
                    {
                        string sTableName = string.Empty;
                        Dictionary<string, DataSet> dsTables = new Dictionary<string, DataSet>();
                        // Every entry is read as DataSet XML, keyed by its entry name; a duplicate
                        // entry name makes Add throw, which ends the load through the outer catch
                        // before anything is dropped.
                        using (ZipInputStream zipFile = new ZipInputStream(File.OpenRead(sFileName)))
                        {
                            pp.Progress = "Importing Image Database #" + num.ToString();
                            zipFile.Password = zipPW;
                            ZipEntry tEntry = null;
                            while ((tEntry = zipFile.GetNextEntry()) != null)
                            {
                                sTableName = tEntry.Name;
                                byte[] buffer = new byte[65535];
                                MemoryStream streamWriter = new MemoryStream();
                                int i = 1;
                                while (i > 0)
                                {
                                    i = zipFile.Read(buffer, 0, buffer.Length);
                                    streamWriter.Write(buffer, 0, i);
                                }
                                streamWriter.Seek(0, SeekOrigin.Begin);
                                DataSet ds = new DataSet();
                                ds.ReadXml(streamWriter);
                                dsTables.Add(sTableName, ds);
                            }
                        }
                        try
                        {
                            // With mnImageDatabaseSize of 1000 and database 3, the value passed is
                            // (3 - 1) * 1000 = 2000.
                            ConfirmDatabase((num - 1) * mnImageDatabaseSize);
                            // An image database that already exists keeps its database but loses
                            // both tables, while a new name gets a database created; either way
                            // InitImageDatabase then makes empty Blobs and Version tables.
                            if (lImageDatabases.Contains(sCurrentDatabase))
                            {
                                pp.Progress = "Dropping Old Tables";
                                ExecuteImageCommand("DROP TABLE Blobs");
                                ExecuteImageCommand("DROP TABLE Version");
                            }
                            else
                            {
                                pp.Progress = "Creating: " + sCurrentDatabase;
                                CreateImageDatabase(sCurrentDatabase);
                            }
                        }
                        catch { }
                        InitImageDatabase(0);
                        SelectImageCertificate();
                        SqlConnection.ClearAllPools();
                        // Only entries named "Blobs" and "Version" are written back; any other
                        // entry is parsed but then ignored.
                        if (dsTables.ContainsKey("Blobs"))
                        {
                            pp.Progress = "Storing Images";
                            SqlDataAdapter daImage = new SqlDataAdapter("select * from Blobs;", SqlServerImages);
                            SqlCommandBuilder bldImage = new SqlCommandBuilder(daImage);
                            daImage.InsertCommand = bldImage.GetInsertCommand();
                            daImage.UpdateCommand = bldImage.GetUpdateCommand();
                            daImage.DeleteCommand = bldImage.GetDeleteCommand();
                            daImage.AcceptChangesDuringUpdate = true;
                            sTableName = "Blobs";
                            // The command builder needs the new table's key to build its commands,
                            // and Update then inserts the archived rows, which ReadXml left in the
                            // Added state.
                            daImage.Fill(dsTables[sTableName], sTableName);
                            try
                            {
                                daImage.Update(dsTables[sTableName], sTableName);
                            }
                            catch (Exception e)
                            {
                                string sMessage = e.Message;
                            }
                        }
                        if (dsTables.ContainsKey("Version"))
                        {
                            pp.Progress = "Storing Version";
                            SqlDataAdapter daImage = new SqlDataAdapter("select * from Version;", SqlServerImages);
                            SqlCommandBuilder bldImage = new SqlCommandBuilder(daImage);
                            daImage.InsertCommand = bldImage.GetInsertCommand();
                            daImage.UpdateCommand = bldImage.GetUpdateCommand();
                            daImage.DeleteCommand = bldImage.GetDeleteCommand();
                            daImage.AcceptChangesDuringUpdate = true;
                            sTableName = "Version";
                            daImage.Fill(dsTables[sTableName], sTableName);
                            try
                            {
                                daImage.Update(dsTables[sTableName], sTableName);
                            }
                            catch (Exception e)
                            {
                                string sMessage = e.Message;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    pp.Progress = "Done";
                    pp.Close();
                }
            }
        }

        private void ClearDatabase(List<string> sDelete)
        {
            // With no list, the keys are copied into a new list first, because ClearTable removes
            // entries from da and iterating da.Keys directly while it changes would throw.
            if (sDelete == null || sDelete.Count == 0)
                sDelete = new List<string>(da.Keys);
            foreach (string sKey in sDelete)
            {
                ClearTable(sKey);
            }
            bInitialized = false;
            // Rebuilding follows the drops, so tables removed here come back empty, with version
            // columns added before any rows are loaded.
            InitDatabase();
            AddVersionColumns();
            SelectCertificate();
            SelectImageCertificate();
        }

        // Tables made anew get the columns that only CheckVersion adds before rows go in: the field
        // lists are read before and after it, and the adapters are built again to write them.
        private void AddVersionColumns()
        {
            LoadTableFields();
            CheckVersion();
            LoadTableFields();
            bInitialized = false;
            InitDatabase();
        }

        public void ClearTable(string sTable)
        {
            // A table is dropped if either sTables or da knows it, and it is then removed from
            // both so that the two stay in step.
            if (sTables.Contains(sTable) || da.ContainsKey(sTable))
            {
                ExecuteDataCommand("DROP TABLE " + sTable);
                if (da.ContainsKey(sTable))
                    da.Remove(sTable);
                if (sTables.Contains(sTable))
                    sTables.Remove(sTable);
            }
        }

        private void LoadLegacyDatabase(string sFileName)
        {
            if (File.Exists(sFileName))
            {
                ClearDatabase(null);
                // sReload keeps the path of the legacy file that is being loaded.
                sReload = sFileName;
                DataSet ds = new DataSet();
                ds.ReadXml(sFileName);
                foreach (DataTable dt in ds.Tables)
                {
                    string sKey = dt.TableName;
                    if (da.ContainsKey(sKey))
                    {
                        // Each known table is emptied before loading; tables in the file that da
                        // does not know are skipped.
                        ExecuteDataCommand("DELETE FROM " + sKey);
                        if (sKey == "Version")
                        {
                            string sSQL = "INSERT INTO Version (";
                            sSQL += "VersionNum, VersionDate";
                            sSQL += ") Values (";
                            sSQL += "'1.0.0.0', ";
                            sSQL += "'" + DateTime.Now.ToString() + "'";
                            sSQL += ")";
                            ExecuteInsertCommand(sSQL, "", "Version");
                        }
                        else
                        {
                            da[sKey].Fill(ds, sKey);
                            da[sKey].Update(ds, sKey);
                        }
                    }
                }
                // After the copy, rows lacking their own numbering get one; each pair is the key
                // column and the table that holds it.
                ResetIDs("PatientID", "UserNames");
                ResetIDs("VisitID", "Visits");
                ResetIDs("CaseID", "Cases");
                ResetIDs("PaymentID", "Payments");
                ResetIDs("InsuranceID", "Insurance");
                ResetIDs("InsuranceCompanyID", "InsuranceCompany");
                ResetIDs("InsuranceClaimID", "InsuranceClaims");
                ResetIDs("TreatmentID", "Treatment");
                ResetIDs("ProvidersID", "Providers");
                ResetIDs("DiagnosisID", "Diagnosis");
                ResetIDs("ProviderInsuranceID", "ProviderInsurance");
                ResetIDs("OfficeDataID", "OfficeData");
                LoadTableFields();
                CheckVersion();
            }
        }

        /// <summary>
        /// Scans every row of sTable and gives each row whose sKey text is empty the value from
        /// GetNextID, matched by its ID; for example, Visits rows with a blank VisitID get new
        /// VisitIDs. Any exception ends the scan quietly, leaving the remaining rows unchanged.
        /// </summary>
        private void ResetIDs(string sKey, string sTable)
        {
            try
            {
                string sSQL = "SELECT ID, " + sKey + " FROM " + sTable;
                string sData = GetDataRow(sSQL);
                DataReader rd = new DataReader(sData);
                while (rd.ReadLine() != null)
                {
                    if (rd[sKey].Length == 0)
                    {
                        ExecuteDataCommand("UPDATE " + sTable + " SET " + sKey + "=" + GetNextID(sKey, sTable).ToString() + " WHERE ID=" + rd["ID"]);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// This executes a SQL query against the input database, and saves the result to the selected filename.
        /// </summary>
        /// <param name="sFileName">Full path & filename of the data container</param>
        /// <returns>True if data saved successfully, false otherwise</returns>
        public bool SaveDatabase(string sFileName)
        {
            bool bResult = true;
            // An existing archive is deleted first; if the save fails, the partly written archive
            // is still finished and left in its place.
            if (File.Exists(sFileName))
                File.Delete(sFileName);
            ZipOutputStream zipFile = new ZipOutputStream(File.Create(sFileName));
            PageProgress pp = new PageProgress();
            pp.Show();
            try
            {
                // Level 9 is the strongest compression, and zipPW is the password that
                // LoadDatabase uses to open the archive.
                zipFile.SetLevel(9);
                zipFile.Password = zipPW;
                // ".wdz" gets the tilde-separated text from GetDataRow for each table, which
                // LoadDatabase's ".wdz" reader parses; any other extension gets DataSet XML, which
                // its ".zip" reader reads back.
                if (Path.GetExtension(sFileName).ToLower() == ".wdz")
                {
                    UTF8Encoding encoderUTF8 = new UTF8Encoding();
                    foreach (string sKey in da.Keys)
                    {
                        pp.Progress = "Exporting " + sKey;
                        string sSQL = BuildSelectString("*", sKey);
                        string sData = GetDataRow(sSQL);
                        ZipEntry tEntry = new ZipEntry(sKey);
                        tEntry.DateTime = DateTime.Now;
                        zipFile.PutNextEntry(tEntry);
                        byte[] content = encoderUTF8.GetBytes(sData);
                        zipFile.Write(content, 0, content.Length);
                    }
                }
                else
                {
                    foreach (string sKey in da.Keys)
                    {
                        pp.Progress = "Exporting " + sKey;
                        SqlDataAdapter daTmp = new SqlDataAdapter("select * from " + sKey + ";", dcSqlServer);
                        SqlCommandBuilder bldTmp = new SqlCommandBuilder(daTmp);
                        daTmp.InsertCommand = bldTmp.GetInsertCommand();
                        daTmp.UpdateCommand = bldTmp.GetUpdateCommand();
                        daTmp.DeleteCommand = bldTmp.GetDeleteCommand();
                        daTmp.AcceptChangesDuringUpdate = true;

                        // Rows are written in pages of 1000, so a large table is never held in a
                        // single DataSet.
                        StreamZipFile(zipFile, daTmp, sKey, 1000);
                    }
                }
                pp.Progress = "Done";
            }
            catch
            {
                // Any failure makes the method return false, but the finally block still finishes
                // and closes the archive and the progress window.
                bResult = false;
            }
            finally
            {
                if (zipFile != null)
                {
                    zipFile.Finish();
                    zipFile.Close();
                }
                pp.Close();
            }
            return bResult;
        }

        internal void ExportImageDatabase(string sPath, List<string> lDatabases)
        {
            if (!Directory.Exists(sPath))
                Directory.CreateDirectory(sPath);
            PageProgress pp = new PageProgress();
            pp.Show();
            // First save off the images
            int num = 0;
            foreach (string sDatabase in lDatabases)
            {
                num++;
                pp.Progress = "Exporting Database #" + num.ToString() + " of " + lDatabases.Count.ToString();
                Application.DoEvents();
                // The names are expected to have the form "ClientImages<n>"; n is stored in
                // mnCurrentDatabase before the backup command runs.
                int i = Convert.ToInt32(sDatabase.Substring("ClientImages".Length));
                mnCurrentDatabase = i;
                // Single quotes in the path are doubled for the T-SQL string literal; BACKUP
                // DATABASE writes the file from the SQL Server side, so the FileStream below finds
                // the .bak only where that path is visible to both.
                string sSQL = "Backup Database " + sDatabase + " To Disk = '" + Path.Combine(sPath, sDatabase + ".bak").Replace("'", "''") + "'";
                ExecuteImageCommand(sSQL);
                pp.Progress = "Compressing Database #" + num.ToString() + " of " + lDatabases.Count.ToString();
                string sPathTo = Path.Combine(sPath, sDatabase + ".zip");
                if (File.Exists(sPathTo))
                    File.Delete(sPathTo);
                ZipOutputStream zipFile = new ZipOutputStream(File.Create(sPathTo));
                try
                {
                    zipFile.SetLevel(9);
                    zipFile.Password = zipPW;
                    ZipEntry tEntry = new ZipEntry(sDatabase + ".bak");
                    // Each entry is encrypted with 256-bit AES under the shared zipPW.
                    tEntry.AESKeySize = 256;
                    zipFile.PutNextEntry(tEntry);
                    byte[] buffer = new byte[65535];
                    int i2 = 1;
                    FileStream streamReader = new FileStream(Path.Combine(sPath, sDatabase + ".bak"), FileMode.Open);
                    while (i2 > 0)
                    {
                        i2 = streamReader.Read(buffer, 0, buffer.Length);
                        zipFile.Write(buffer, 0, i2);
                    }
                    streamReader.Close();
                    zipFile.CloseEntry();
                    zipFile.Close();
                }
                catch { }
                // The uncompressed .bak is deleted even when compressing it failed, and a user
                // stop is honored only after the current database is done.
                if (File.Exists(Path.Combine(sPath, sDatabase + ".bak")))
                    File.Delete(Path.Combine(sPath, sDatabase + ".bak"));
                if (pp.Stop)
                    break;
            }
            pp.Close();
        }

        internal void SaveImageDatabase(string sFileName)
        {
            if (File.Exists(sFileName))
                File.Delete(sFileName);
            // The last four characters are cut as the extension, so "D:\Out\Images.zip" gives the
            // folder "D:\Out\Images", which then holds one "ClientImages<n>.zip" per image
            // database.
            string sName = sFileName.Substring(0, sFileName.Length-4);

            if (!Directory.Exists(sName))
                Directory.CreateDirectory(sName);
            PageProgress pp = new PageProgress();
            pp.Show();
            pp.Progress = "Exporting Database";
            foreach (string sDatabase in lImageDatabases)
            {
                Application.DoEvents();
                sFileName = Path.Combine(sName, sDatabase + ".zip");
                // A per-database archive that already exists in the folder is left as it is and
                // not overwritten.
                if (!File.Exists(sFileName))
                {
                    ZipOutputStream zipFile = new ZipOutputStream(File.Create(sFileName));
                    zipFile.SetLevel(9);
                    zipFile.Password = zipPW;
                    try
                    {
                        int i = Convert.ToInt32(sDatabase.Substring("ClientImages".Length));
                        pp.Progress = "Exporting Database #" + i.ToString() + " of " + lImageDatabases.Count.ToString();
                        // mnCurrentDatabase is set before the adapters are built on
                        // SqlServerImages, and each archive gets a "Blobs" and a "Version" entry,
                        // the names LoadImageDatabase looks for.
                        mnCurrentDatabase = i;
                        SqlDataAdapter daTmp = new SqlDataAdapter("select * from Blobs;", SqlServerImages);
                        SqlCommandBuilder bldTmp = new SqlCommandBuilder(daTmp);
                        daTmp.InsertCommand = bldTmp.GetInsertCommand();
                        daTmp.UpdateCommand = bldTmp.GetUpdateCommand();
                        daTmp.DeleteCommand = bldTmp.GetDeleteCommand();
                        daTmp.AcceptChangesDuringUpdate = true;
                        StreamZipFile(zipFile, daTmp, "Blobs", 1000);

                        SqlDataAdapter daVersion = new SqlDataAdapter("select * from Version;", SqlServerImages);
                        SqlCommandBuilder bldVersion = new SqlCommandBuilder(daVersion);
                        daVersion.InsertCommand = bldVersion.GetInsertCommand();
                        daVersion.UpdateCommand = bldVersion.GetUpdateCommand();
                        daVersion.DeleteCommand = bldVersion.GetDeleteCommand();
                        daVersion.AcceptChangesDuringUpdate = true;
                        StreamZipFile(zipFile, daVersion, "Version", 1000);
                    }
                    catch (Exception)
                    {
                    }
                    zipFile.Close();
                }
                if (pp.Stop)
                    break;
            }
            pp.Close();
        }

        /// <summary>
        /// Writes one zip entry named sKey that holds one XML document: a hand-written opening tag,
        /// the inner XML of each page of up to nSegmentSize rows, then a hand-written closing tag.
        /// For example, 2500 rows with a page size of 1000 fill 1000, 1000, 500 and then 0, so
        /// nIndex goes 1000, 2000, 2500 and the loop ends after the pass that returns 0.
        /// </summary>
        private void StreamZipFile(ZipOutputStream zipFile, SqlDataAdapter adaptor, string sKey, int nSegmentSize)
        {
            ZipEntry tEntry = new ZipEntry(sKey);
            tEntry.DateTime = DateTime.Now;
            zipFile.PutNextEntry(tEntry);
            int nCount = 1;
            int nIndex = 0;
            MemoryStream streamSeg = new MemoryStream();
            byte[] buffer = new byte[65535];
            UTF8Encoding encoderUTF8 = new UTF8Encoding();
            byte[] results = encoderUTF8.GetBytes("<NewDataSet>\n");
            zipFile.Write(results, 0, results.Length);
            // nCount starts at 1 only so that the first page is fetched.
            while (nCount > 0)
            {
                Application.DoEvents();
                DataSet ds = new DataSet();
                ds.Tables.Add(sKey);
                // Each page query may run for up to 200 seconds.
                adaptor.SelectCommand.CommandTimeout = 200;
                nCount = adaptor.Fill(ds, nIndex, nSegmentSize, sKey);
                nIndex += nCount;
                ds.WriteXml(streamSeg);

                // WriteXml wraps each page in the default DataSet name "NewDataSet"; skipping the
                // opening tag plus two line-break bytes (14) and cutting off the closing tag's
                // length in bytes leaves only the row elements, so the pages join under the single
                // wrapper written above.
                streamSeg.Seek("<NewDataSet>".Length + 2, SeekOrigin.Begin);
                streamSeg.SetLength(streamSeg.Length - "</NewDataSet>\n".Length);
                try
                {
                    int i = 1;
                    while (i > 0)
                    {
                        i = streamSeg.Read(buffer, 0, buffer.Length);
                        zipFile.Write(buffer, 0, i);
                    }
                }
                catch
                {
                }
                finally
                {
                    // The segment stream is emptied after every page, whether or not copying it
                    // into the zip succeeded, so the next WriteXml starts at offset 0.
                    streamSeg.SetLength(0);
                }
            }
            if (streamSeg != null)
                streamSeg.Close();
            results = encoderUTF8.GetBytes("</NewDataSet>");
            zipFile.Write(results, 0, results.Length);
        }

        internal void ExportPatient(int nPatientID, string sFileName)
        {
            if (File.Exists(sFileName))
                File.Delete(sFileName);
            // A "HashTest.txt" file in the user's Personal folder is deleted before each export.
            string sTestPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "HashTest.txt");
            if (File.Exists(sTestPath))
                File.Delete(sTestPath);
            // An empty password means the entries are written as plain text; a non-empty one makes
            // ExportPatientTable pass the contents through ZalmeDex.Services.Babel.
            string sPassword = string.Empty;
            if (MessageBox.Show("Would you like to enter a password to encrypt your data?", "Encryption Password", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                Password pass = new Password(false);
                pass.Text = "Encryption Password";
                if (pass.ShowDialog() == DialogResult.OK)
                    sPassword = pass.Return;
            }
            ZipOutputStream zipFile = new ZipOutputStream(File.Create(sFileName));
            PageProgress pp = new PageProgress();
            try
            {
                zipFile.SetLevel(9);
                pp.Show();
                string sSQL = BuildSelectString("Password", "UserNames") + " WHERE PatientID=" + nPatientID.ToString();
                string sData = GetDataRow(sSQL);
                DataReader rdPW = new DataReader(sData);
                // The archive password is the patient's own Password value from UserNames, not
                // zipPW; with no UserNames row for the patient, the archive is created but gets no
                // entries.
                if (rdPW.ReadLine() != null)
                {
                    string sKey = rdPW["Password"];
                    zipFile.Password = sKey;
                    // Each table becomes one entry named after the table and holds only the rows
                    // with this PatientID; scans come last.
                    ExportPatientTable(zipFile, "Demographics", nPatientID, sPassword, pp);
                    ExportPatientTable(zipFile, "Visits", nPatientID, sPassword, pp);
                    ExportPatientTable(zipFile, "InsuranceClaims", nPatientID, sPassword, pp);
                    ExportPatientTable(zipFile, "Payments", nPatientID, sPassword, pp);
                    ExportPatientTable(zipFile, "Subjective", nPatientID, sPassword, pp);
                    ExportPatientTable(zipFile, "Objective", nPatientID, sPassword, pp);
                    ExportPatientTable(zipFile, "Assessment", nPatientID, sPassword, pp);
                    ExportPatientTable(zipFile, "Plans", nPatientID, sPassword, pp);
                    ExportPatientTable(zipFile, "UserNames", nPatientID, sPassword, pp);
                    ExportPatientTable(zipFile, "UserNotes", nPatientID, sPassword, pp);
                    ExportPatientTable(zipFile, "History", nPatientID, sPassword, pp);
                    ExportPatientTable(zipFile, "Exams", nPatientID, sPassword, pp);
                    ExportPatientScans(zipFile, nPatientID, sPassword, pp);
                }
            }
            catch(Exception)
            {
            }
            finally
            {
                if (zipFile != null)
                {
                    zipFile.Finish();
                    zipFile.Close();
                }
                pp.Close();
            }
        }

        private void ExportPatientTable(ZipOutputStream zipFile, string sTable, int nPatientID, string sPassword, PageProgress pp)
        {
            pp.Progress = "Exporting " + sTable;
            // CurrentVer is read once and kept in sDataColumns; later calls skip the query while
            // it holds text.
            if (sDataColumns == string.Empty)
            {
                string sSQL = "SELECT CurrentVer FROM Version";
                string sResult = GetDataRow(sSQL);
                DataReader rd = new DataReader(sResult);
                if (rd.ReadLine() != null)
                {
                    sDataColumns = rd["CurrentVer"];
                }
            }
            string sCommand = BuildSelectString("*", sTable) + " WHERE PatientID=" + nPatientID.ToString();
            string sData = GetDataRow(sCommand);
            // A table with no rows for the patient gets no entry, so the archive can hold fewer
            // entries than tables requested.
            if (sData.Length > 0)
            {
                ZipEntry tEntry = new ZipEntry(sTable);
                zipFile.PutNextEntry(tEntry);
                byte[] content;
                if (sPassword.Length > 0)
                {
                    // With a password, the GetDataRow text goes through ZalmeDex.Services.Babel
                    // together with sPassword and zipPW before UTF-8 encoding; without one, it is
                    // stored unchanged.
                    content = System.Text.Encoding.UTF8.GetBytes(ZalmeDex.Services.Babel(sData, sPassword, zipPW));
                }
                else
                    content = System.Text.Encoding.UTF8.GetBytes(sData);
                zipFile.Write(content, 0, content.Length);
            }
        }
        private void ExportPatientScans(ZipOutputStream zipFile, int nPatientID, string sPassword, PageProgress pp)
        {
            // The Images table rows are written first, then one entry per image, named "Blob" plus
            // its ImageID, for example "Blob42".
            ExportPatientTable(zipFile, "Images", nPatientID, sPassword, pp);
            DataReader dr = new DataReader(GetDataRow(BuildSelectString("ImageID", "Images") + " WHERE PatientID=" + nPatientID.ToString()));
            while (dr.ReadLine() != null)
            {
                // Each blob is fetched by patient and image ID and goes through the same optional
                // Babel step as the tables before it is written as UTF-8.
                string sBlob = RetrieveBlob(nPatientID.ToString(), dr["ImageID"]);
                if (sPassword.Length > 0)
                    sBlob = ZalmeDex.Services.Babel(sBlob, sPassword, zipPW);
                zipFile.PutNextEntry(new ZipEntry("Blob" + dr["ImageID"]));
                byte[] content = System.Text.Encoding.UTF8.GetBytes(sBlob);
                zipFile.Write(content, 0, content.Length);
            }
        }
    }
}
