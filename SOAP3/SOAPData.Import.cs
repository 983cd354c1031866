/*
 * Restores and merges database content from backup files and maps status phrases to code strings.
 * ImportDatabase reads a whole gzip XML backup into a DataSet, drops the server tables it
 * replaces, reruns database setup, then writes each table back through an adapter taken from da or
 * built on the fly. MergeDatabase reads one named entry from a password-protected zip and turns
 * each of its rows into an UPDATE keyed by PaymentID. GetSnomedCode fills the shared lSnomedCodes
 * lookup on first use and returns the code of the first key found inside the given text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataReaderClass;
using Jalvinor.TRM.TRMPreview;

namespace SOAP3
{
    public partial class SOAPData
    {
        /// <summary>
        /// Every value after None is a distinct power of two, so several can be combined with
        /// bitwise OR and each tested on its own with AND.
        /// </summary>
        public enum type : int 
        {
            None=0,
            Expired=1,
            Restricted=2,
            Violated=4,
            Trial=8,
            Provisional=16,

            Single=32,
            One=64,
            Two=128,
            Three=256,
            Four=512,

        }
        /// <summary>
        /// Values run consecutively from 0 to 24, so unlike type they overlap as bit patterns and
        /// serve as single choices, not combinations.
        /// </summary>
        public enum permissiontypes : int
        {
            _None=0,
            SOAP=1,
            Exams=2,
            History=3,
            Billing=4,
            Claims=5,
            Distributions=6,
            CDS=7,
            Demographics=8,
            Reports=9,
            Appointments=10,
            Purchases=11,
            Inventory=12,
            Marketing=13,
            ImportExport=14,
            Scanning=15,

            Permissions=16,
            Users=17,
            SignIn=18,

            _EmergencyAccess = 19,
            _Signing = 20,
            _AppData = 21,
            _SelectOffice = 22,
            _SetServer = 23,
            _Administration = 24
        }
        public bool ShowButtonBar { get { return bShowButtonBar; } set { bShowButtonBar = value; } }

        /// <summary>
        /// Restores a gzip-compressed XML DataSet into the server database. Any server table whose
        /// name matches a table in the backup is dropped and then refilled. The method returns
        /// without a word if the file is missing, and passes any failure on to the caller.
        /// </summary>
        internal void ImportDatabase(string sFileName, System.Data.SqlClient.SqlConnection dcServer)
        {
            if (!System.IO.File.Exists(sFileName)) return;
            PageProgress pgProgress = new PageProgress();
            pgProgress.Show();
            pgProgress.Progress = "Importing Data";

            System.IO.Compression.GZipStream gzBackup = new System.IO.Compression.GZipStream(System.IO.File.Open(sFileName, System.IO.FileMode.Open), System.IO.Compression.CompressionMode.Decompress);

            System.IO.MemoryStream msXml = new System.IO.MemoryStream();

            try
            {
                // The whole decompressed backup is buffered in memory, and the rewind below is
                // needed because CopyTo leaves the position at the end, where ReadXml would find
                // no data.
                gzBackup.CopyTo(msXml);

                msXml.Seek(0, System.IO.SeekOrigin.Begin);

                System.Data.DataSet ds = new System.Data.DataSet();
                ds.ReadXml(msXml);

                pgProgress.Progress = "Clearing";
                //clear tables
                List<string> deleteTables = new List<string>();
                deleteTables.Clear();
                // Lists the names of the server's user tables; the result text is parsed by
                // DataReader and read through its name column.
                string sql = "SELECT name FROM SYSOBJECTS WHERE TYPE = 'U' ORDER BY name";
                string result = GetDirectDataRow(sql, dcServer);

                DataReader dr1 = new DataReader(result);

                while (dr1.ReadLine() != null)
                {
                    deleteTables.Add(dr1["name"]);
                }
                // Loops over a copy because Remove changes deleteTables inside the loop.
                // Afterwards the list holds only server tables that the backup lacks, and the
                // table-creation switch below is skipped for any name still in it.
                foreach (string tablename in new List<string>(deleteTables))
                {
                    if (ds.Tables.Contains(tablename))
                    {
                        // Doubling a closing bracket keeps a name such as a]b inside one bracketed
                        // identifier, giving [a]]b].
                        sql = "Drop Table [" + tablename.Replace("]", "]]") + "]";
                        System.Data.SqlClient.SqlCommand sqlcommand1 = new System.Data.SqlClient.SqlCommand(sql, dcServer);
                        sqlcommand1.ExecuteNonQuery();
                        deleteTables.Remove(tablename);
                    }
                }

                // Runs after the drops and before any rows are written, so population works
                // against the schema that this setup produces.
                bInitialized = false;
                InitDatabase();
                AddVersionColumns();

                // Only the first table failure is kept; the loop goes on with the remaining tables
                // and the failure is rethrown, wrapped, once the loop ends. If tables A and B both
                // fail, the inner exception is A's.
                Exception tableFailure = null;
                foreach (System.Data.DataTable dt in ds.Tables)
                {
                    string sTableName = dt.TableName;
                    pgProgress.Progress = "Populating " + sTableName;
                    try
                    {
                        // Tables with a prepared adapter in da use it to fill and then update;
                        // every other table is created if its name is known and then handled by a
                        // generic adapter.
                        if (da.ContainsKey(sTableName))
                        {
                            da[sTableName].Fill(ds, sTableName); 
                            da[sTableName].Update(ds, sTableName);
                        }
                        else
                        {
                            if (!deleteTables.Contains(sTableName))
                            {
                                switch (sTableName)
                                {
                                    // Each case creates a reference table with a fixed schema and
                                    // an identity key; names with no case create nothing, so the
                                    // adapter below needs the table to exist already.
                                    case "LOINC":
                                        sql = "CREATE TABLE " + "LOINC" + " (ID int IDENTITY(1,1), LOINC_NUM varchar(8) NOT NULL, LongName text, Component text, Property text, Timing text, System text, Scale text, Method text, Class text, PRIMARY KEY (ID))";
                                        System.Data.SqlClient.SqlCommand sqlcmdLOINC = new System.Data.SqlClient.SqlCommand(sql, dcServer);
                                        sqlcmdLOINC.ExecuteNonQuery();
                                        break;
                                    case "CrossMap":
                                    // Both spellings create the same table, named Crossmap.
                                    case "Crossmap":
                                        sql = "CREATE TABLE Crossmap(IDi int IDENTITY(1,1), id varchar(40) NOT NULL, effectiveTime varchar(8), active varchar(1), moduleId varchar(20), refsetId varchar(20), referencedComponentId varchar(20), mapGroup varchar(1), mapPriority varchar(1), mapRule varchar(1), mapAdvice varchar(1), mapTarget varchar(8), correlationId varchar(20), PRIMARY KEY (IDi))";
                                        System.Data.SqlClient.SqlCommand sqlcmdCrossmap = new System.Data.SqlClient.SqlCommand(sql, dcServer);
                                        sqlcmdCrossmap.ExecuteNonQuery();
                                        break;
                                    case "Concepts":
                                        sql = "CREATE TABLE Concepts(IDi int IDENTITY(1,1), id varchar(20) NOT NULL, effectiveTime varchar(8), active varchar(1), moduleId varchar(20), conceptId varchar(20), languageCode varchar(8), typeId varchar(20), term varchar(256), caseSignificanceId varchar(20), PRIMARY KEY (IDi))";
                                        System.Data.SqlClient.SqlCommand sqlcmdConcepts = new System.Data.SqlClient.SqlCommand(sql, dcServer);
                                        sqlcmdConcepts.ExecuteNonQuery();
                                        break;
                                    case "RXNCONSO":
                                        sql = "CREATE TABLE RXNCONSO(ID int IDENTITY(1,1), RXCUI varchar(8) NOT NULL, LAT varchar (3) DEFAULT 'ENG' NOT NULL, TS varchar (1), LUI varchar(8), STT varchar (3), SUI varchar (8), ISPREF varchar (1), RXAUI varchar(8) NOT NULL, SAUI varchar (50), SCUI varchar (50), SDUI varchar (50), SAB varchar (20) NOT NULL, TTY varchar (20) NOT NULL, CODE varchar (50) NOT NULL, STR varchar (3000) NOT NULL, SRL varchar (10), SUPPRESS varchar (1), CVF varchar(50), PRIMARY KEY (ID))";
                                        System.Data.SqlClient.SqlCommand sqlcmdRXN = new System.Data.SqlClient.SqlCommand(sql, dcServer);
                                        sqlcmdRXN.ExecuteNonQuery();
                                        break;
                                    case "ValueSets":
                                        sql = "CREATE TABLE ValueSets(ID int IDENTITY(1,1), CMS_ID varchar(128), NQF_Number varchar(128), Value_Set_Name varchar(128), Value_Set_OID varchar(128), QDM_Category varchar(128), Code varchar(128), Description varchar(1024), Code_System varchar(128), Code_System_OID varchar(128), PRIMARY KEY (ID))";
                                        System.Data.SqlClient.SqlCommand sqlcmdValueSets = new System.Data.SqlClient.SqlCommand(sql, dcServer);
                                        sqlcmdValueSets.ExecuteNonQuery();
                                        break;

                                    default:
                                        break;
                                }
                            }
                            // SqlCommandBuilder derives the insert, update and delete commands
                            // from this select; the update and delete commands need key column
                            // information, so a table without a primary key throws here and is
                            // recorded as a table failure.
                            System.Data.SqlClient.SqlDataAdapter sqlda = new System.Data.SqlClient.SqlDataAdapter("select * from [" + sTableName.Replace("]", "]]") + "];", dcServer);
                            System.Data.SqlClient.SqlCommandBuilder scb = new System.Data.SqlClient.SqlCommandBuilder(sqlda);
                            sqlda.InsertCommand = scb.GetInsertCommand();
                            sqlda.UpdateCommand = scb.GetUpdateCommand();
                            sqlda.DeleteCommand = scb.GetDeleteCommand();
                            sqlda.AcceptChangesDuringUpdate = true;
                            sqlda.Fill(ds, sTableName);
                            sqlda.Update(ds, sTableName);
                        }
                    }
                    catch (Exception ex1)
                    {
                        string exm = ex1.Message;
                        if (tableFailure == null) tableFailure = ex1;
                    }

                    // The stop request is checked only after a table finishes; the remaining
                    // tables are skipped, but an earlier failure is still thrown.
                    if (pgProgress.Stop) break;
                }

                if (tableFailure != null) throw new InvalidOperationException("Importing table data failed.", tableFailure);
            }
            finally
            {
                // Runs on success and on failure, closing the progress window and both streams;
                // closing the gzip stream also closes the file stream it wraps.
                pgProgress.Close();
                gzBackup.Close();
                msXml.Close();
            }
        }

        /// <summary>
        /// Updates existing rows of one table from a password-protected zip backup. Only an entry
        /// whose name equals sTable exactly, and which also has an adapter in da, is read. Each row
        /// whose PaymentID parses as an integer becomes one UPDATE of whitelisted columns, sent
        /// through ExecuteDataCommand; rows with a missing or non-numeric PaymentID are skipped.
        /// </summary>
        internal void MergeDatabase(string sFileName, string sTable)
        {
            PageProgress pgProgress = new PageProgress();
            pgProgress.Show();
            pgProgress.Progress = "Importing Data";

            List<string> processedTables=new List<string>();

            using (ICSharpCode.SharpZipLib.Zip.ZipInputStream s = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(System.IO.File.OpenRead(sFileName)))
            {
                s.Password = zipPW;

                ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;

                Dictionary<string,System.Data.DataSet> datasources = new Dictionary<string,System.Data.DataSet>();

                try
                {
                    while ((theEntry= s.GetNextEntry())!=null)
                    {
                        // Lets the window process pending messages between entries, so the
                        // progress display can repaint during a long read.
                        System.Windows.Forms.Application.DoEvents();

                        string datatype = theEntry.Name;
                        if(datatype!=sTable)continue;

                        pgProgress.Progress = "Importing " + datatype;
                        if (da.ContainsKey(datatype))
                        {
                            processedTables.Add(datatype);
                            // ZipInputStream.Read returns bytes of the current entry only and
                            // returns 0 at its end, which ends the loop below.
                            byte[] data = new byte[65535];
                            System.IO.MemoryStream datastream = new System.IO.MemoryStream();

                            // read until no characters are returned; when reading from a ZipStream, Length is the uncompressed length and not the compressed length
                            int sizeRead = 1;
                            while (sizeRead > 0)
                            {
                                sizeRead = s.Read(data, 0, data.Length);
                                datastream.Write(data, 0, sizeRead);
                            }

                            datastream.Seek(0, System.IO.SeekOrigin.Begin);
                            System.Data.DataSet ds = new System.Data.DataSet();
                            try
                            {
                                ds.ReadXml(datastream);
                                datasources.Add(datatype, ds);
                            }
                            catch
                            { }

                            int iCounter = 0;
                            // A double count makes the percentage a fractional division. With 8
                            // rows, the third row shows 3 * 100 / 8 = 37.5, printed as (37.5); the
                            // counter rises before dividing, so the last row shows 100.0.
                            double iSize = ds.Tables[sTable].Rows.Count;
                            foreach (System.Data.DataRow r in ds.Tables[sTable].Rows)
                            {
                                pgProgress.Progress = "Importing " + datatype + " (" + (((iCounter+=1) * 100.0 / iSize).ToString("0.0")) + ")";
                                long paymentId;
                                // The invariant culture is used on both conversion and parse; a
                                // DBNull converts to an empty string, which fails the parse and
                                // skips the row.
                                if (!long.TryParse(Convert.ToString(r["PaymentID"], System.Globalization.CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out paymentId)) continue;
                                Dictionary<string, string> columnsToUpdate = new Dictionary<string, string>();
                                foreach (System.Data.DataColumn c in ds.Tables[0].Columns)
                                {
                                    // Only these eight column names are copied, and only if the
                                    // table has them; every other column is left unchanged on the
                                    // server.
                                    if (c.ColumnName == "Description" || c.ColumnName == "Amount" || c.ColumnName == "Amount2" || c.ColumnName == "Charge" || c.ColumnName=="Type" || c.ColumnName=="Reference" || c.ColumnName=="Source" || c.ColumnName=="Deleted")
                                    {
                                        columnsToUpdate.Add(c.ColumnName, ProcessStringForSQL(r[c.ColumnName].ToString()));
                                    }
                                }
                                // The WHERE value is the parsed long written with the invariant
                                // culture, so only an optional sign and digits reach the command
                                // text.
                                string sCommand = BuildUpdateString(columnsToUpdate, sTable) + " WHERE PaymentID=" + paymentId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                ExecuteDataCommand(sCommand);
                            }
                        }
                    }
                }
                finally
                {
                    pgProgress.Close();
                }
            }
        }

        /// <summary>
        /// Fills lSnomedCodes only while it is empty, so the fixed entries are added once and
        /// reused. Keys are lowercased, but sItem is not, so text like Every Day matches only if
        /// the caller passes it lowercased. The first key, in the collection's enumeration order,
        /// that occurs anywhere inside sItem decides the result; an empty string comes back when no
        /// key occurs.
        /// </summary>
        internal string GetSnomedCode(string sItem)
        {
            if (lSnomedCodes.Count == 0)
            {
                lSnomedCodes.Add("Unknown if ever".ToLower(), "266927001");
                lSnomedCodes.Add("Every Day".ToLower(), "449868002");
                // This code value is returned exactly as written.
                lSnomedCodes.Add("Some Days".ToLower(), "428041000124106");
                lSnomedCodes.Add("Former Smoker".ToLower(), "8517006");
                lSnomedCodes.Add("Never Smoked".ToLower(), "266919005");
                lSnomedCodes.Add("Heavy Smoker".ToLower(), "428071000124103");
                lSnomedCodes.Add("Light Smoker".ToLower(), "428061000124105");
                lSnomedCodes.Add("Smoker - Current status unknown".ToLower(), "77176002");
            }

            foreach (string s in lSnomedCodes.Keys)
            {
                if (sItem.IndexOf(s) >= 0)
                {
                    return lSnomedCodes[s];
                }
            }


            return "";
        }
    }
}
