/*
 * Creates the SQL Server tables and data adapters this class works with, keeps a cache of user
 * variables backed by the UserVariables table, and builds numbered image databases. Each Init
 * method creates its table when the name is missing from sTables. It then registers a select-all
 * adapter in da under the table name and lets SqlCommandBuilder derive that adapter's insert,
 * update and delete commands. LoadUserVariables fills lVariables from the rows for this machine or
 * for no machine. The setters change the cache and then call UpdateUserVariables, which writes
 * every cached entry back and uses UpdateID to learn the ID of rows it inserts.
 * CreateImageDatabase makes a new image database with Blobs and Version tables and registers its
 * connection under a number taken from the database name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Management;
using DataReaderClass;

namespace SOAP3
{
    public partial class SOAPData
    {
        /// <summary>
        /// Same sequence as the other Init methods: create the table if needed, register an adapter
        /// keyed by the table name, then build its commands. Any exception is dropped by the empty
        /// catch, so the method can return with the table, the adapter or its commands missing.
        /// </summary>
        void InitHistoryItems()
        {
            try
            {
                // The check is by table name only, so an existing table with different columns is
                // left as it is.
                if (!sTables.Contains("HistoryItems"))
                {
                    // Location decimal(6,4) keeps 6 digits with 4 after the point, so values run
                    // from -99.9999 to 99.9999.
                    String sCommand = "(ID int IDENTITY(1,1), HistoryItemsID int, Description varchar(2048), Location decimal(6,4), PRIMARY KEY (ID))";
                    // The table has to exist before the command builder below reads its schema
                    // from the select, which is why creation comes first.
                    SqlCommand cmd = new SqlCommand("CREATE TABLE HistoryItems " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                // The guard lets the method run more than once: Dictionary.Add would throw on a
                // key that is already present.
                if (!da.ContainsKey("HistoryItems"))
                {
                    da.Add("HistoryItems", new SqlDataAdapter("select * from HistoryItems;", dcSqlServer));
                }
                // SqlCommandBuilder generates its commands from the columns the adapter's select
                // returns; the ID primary key is what lets it build the update and delete
                // commands.
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["HistoryItems"]);
                da["HistoryItems"].InsertCommand = builder1.GetInsertCommand();
                da["HistoryItems"].UpdateCommand = builder1.GetUpdateCommand();
                da["HistoryItems"].DeleteCommand = builder1.GetDeleteCommand();
                // Rows written through this adapter are marked unchanged after a successful
                // Update, so they are not sent again.
                da["HistoryItems"].AcceptChangesDuringUpdate = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// HistoryItemsID and PatientID are plain int columns with no foreign key, so any link to
        /// other tables exists only through matching values.
        /// </summary>
        void InitHistory()
        {
            try
            {
                if (!sTables.Contains("History"))
                {
                    String sCommand = "(ID int IDENTITY(1,1), PatientID int, HistoryItemsID int, ItemInfo varchar(256), Snomed varchar(64), PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE History " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("History"))
                {
                    da.Add("History", new SqlDataAdapter("select * from History;", dcSqlServer));
                }
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["History"]);
                da["History"].InsertCommand = builder1.GetInsertCommand();
                da["History"].UpdateCommand = builder1.GetUpdateCommand();
                da["History"].DeleteCommand = builder1.GetDeleteCommand();
                da["History"].AcceptChangesDuringUpdate = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Sets up ExamControls in the same create, register and build order as the other tables.
        /// </summary>
        void InitExamControls()
        {
            try
            {
                if (!sTables.Contains("ExamControls"))
                {
                    String sCommand = "(ID int IDENTITY(1,1), ExamControlsID int, ItemKey varchar(256) PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE ExamControls " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("ExamControls"))
                {
                    da.Add("ExamControls", new SqlDataAdapter("select * from ExamControls;", dcSqlServer));
                }
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["ExamControls"]);
                da["ExamControls"].InsertCommand = builder1.GetInsertCommand();
                da["ExamControls"].UpdateCommand = builder1.GetUpdateCommand();
                da["ExamControls"].DeleteCommand = builder1.GetDeleteCommand();
                da["ExamControls"].AcceptChangesDuringUpdate = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// ItemKey and ReportText are capped at 256 characters and Description at 2048; longer
        /// values are rejected by SQL Server when rows are written.
        /// </summary>
        void InitExamItems()
        {
            try
            {
                if (!sTables.Contains("ExamItems"))
                {
                    String sCommand = "(ID int IDENTITY(1,1), ExamItemsID int, ItemKey varchar(256), Description varchar(2048), ReportText varchar(256), PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE ExamItems " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("ExamItems"))
                {
                    da.Add("ExamItems", new SqlDataAdapter("select * from ExamItems;", dcSqlServer));
                }
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["ExamItems"]);
                da["ExamItems"].InsertCommand = builder1.GetInsertCommand();
                da["ExamItems"].UpdateCommand = builder1.GetUpdateCommand();
                da["ExamItems"].DeleteCommand = builder1.GetDeleteCommand();
                da["ExamItems"].AcceptChangesDuringUpdate = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// ExamControls here is a varchar(2048) column in ExamDetails, separate from the
        /// ExamControls table set up above.
        /// </summary>
        void InitExamDetails()
        {
            try
            {
                if (!sTables.Contains("ExamDetails"))
                {
                    String sCommand = "(ID int IDENTITY(1,1), PatientID int, VisitID int, ExamControls varchar(2048), ExamID int, Description varchar(2048), PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE ExamDetails " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("ExamDetails"))
                {
                    da.Add("ExamDetails", new SqlDataAdapter("select * from ExamDetails;", dcSqlServer));
                }
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["ExamDetails"]);
                da["ExamDetails"].InsertCommand = builder1.GetInsertCommand();
                da["ExamDetails"].UpdateCommand = builder1.GetUpdateCommand();
                da["ExamDetails"].DeleteCommand = builder1.GetDeleteCommand();
                da["ExamDetails"].AcceptChangesDuringUpdate = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// The Positive bit column comes back as a bool, or DBNull when no value was stored.
        /// </summary>
        void InitExams()
        {
            try
            {
                if (!sTables.Contains("Exams"))
                {
                    String sCommand = "(ID int IDENTITY(1,1), PatientID int, VisitID int, ExamItemsID int, ItemInfo varchar(256), Positive bit, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Exams " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Exams"))
                {
                    da.Add("Exams", new SqlDataAdapter("select * from Exams;", dcSqlServer));
                }
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["Exams"]);
                da["Exams"].InsertCommand = builder1.GetInsertCommand();
                da["Exams"].UpdateCommand = builder1.GetUpdateCommand();
                da["Exams"].DeleteCommand = builder1.GetDeleteCommand();
                da["Exams"].AcceptChangesDuringUpdate = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// CurrentVer is varchar(MAX), so its length is not capped by the column.
        /// </summary>
        void InitVersion()
        {
            try
            {
                if (!sTables.Contains("Version"))
                {
                    String sCommand = "(ID int IDENTITY(1,1), VersionNum varchar(256), VersionDate datetime, CurrentVer varchar(MAX), PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Version " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Version"))
                {
                    da.Add("Version", new SqlDataAdapter("select * from Version;", dcSqlServer));
                }
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["Version"]);
                da["Version"].InsertCommand = builder1.GetInsertCommand();
                da["Version"].UpdateCommand = builder1.GetUpdateCommand();
                da["Version"].DeleteCommand = builder1.GetDeleteCommand();
                da["Version"].AcceptChangesDuringUpdate = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// The column list is built one piece at a time; the last piece closes both the PRIMARY KEY
        /// clause and the outer parenthesis.
        /// </summary>
        void InitProviders()
        {
            try
            {
                if (!sTables.Contains("Providers"))
                {
                    string sCommand = "(ID int IDENTITY(1,1), ";
                    sCommand += "ProvidersID int, ";
                    sCommand += "Active bit, ";
                    sCommand += "Title varchar(256), ";
                    sCommand += "FirstName varchar(256), ";
                    sCommand += "Initial varchar(256), ";
                    sCommand += "LastName varchar(256), ";
                    sCommand += "Accreditation varchar(256), ";
                    sCommand += "Address1 varchar(256), ";
                    sCommand += "Address2 varchar(256), ";
                    sCommand += "City varchar(256), ";
                    sCommand += "State varchar(256), ";
                    sCommand += "Zip varchar(256), ";
                    sCommand += "Phone varchar(256), ";
                    sCommand += "Fax varchar(256), ";
                    sCommand += "eMail varchar(256), ";
                    sCommand += "SSN varchar(256), ";
                    sCommand += "TaxID varchar(256), ";
                    sCommand += "GroupNPI varchar(256), ";
                    sCommand += "NPI varchar(256), ";
                    sCommand += "StateLicense varchar(256), ";
                    sCommand += "SpecialtyLicense varchar(256), ";
                    sCommand += "DEA varchar(256), ";
                    // MaxCash uses the SQL money type, which keeps four decimal places.
                    sCommand += "MaxCash money, ";
                    sCommand += "AcceptAssignment bit, ";
                    sCommand += "Password varchar(256), ";
                    sCommand += "PracticeType int, ";
                    sCommand += "Permissions varchar(2048), ";
                    sCommand += "PRIMARY KEY (ID))";

                    SqlCommand cmd = new SqlCommand("CREATE TABLE Providers " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Providers"))
                {
                    da.Add("Providers", new SqlDataAdapter("select * from Providers;", dcSqlServer));
                }
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["Providers"]);
                da["Providers"].InsertCommand = builder1.GetInsertCommand();
                da["Providers"].UpdateCommand = builder1.GetUpdateCommand();
                da["Providers"].DeleteCommand = builder1.GetDeleteCommand();
                da["Providers"].AcceptChangesDuringUpdate = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Deleted is a bit column in the row, so removing a user through it leaves the row in the
        /// table.
        /// </summary>
        void InitUsers()
        {
            try
            {
                if (!sTables.Contains("Users"))
                {
                    String sCommand = "(ID int IDENTITY(1,1), UserID int, UserName varchar(256), Password varchar(256), Permissions varchar(2048), Deleted bit, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Users " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Users"))
                {
                    da.Add("Users", new SqlDataAdapter("select * from Users;", dcSqlServer));
                }
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["Users"]);
                da["Users"].InsertCommand = builder1.GetInsertCommand();
                da["Users"].UpdateCommand = builder1.GetUpdateCommand();
                da["Users"].DeleteCommand = builder1.GetDeleteCommand();
                da["Users"].AcceptChangesDuringUpdate = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// DocType uses the text type, unlike the varchar columns around it.
        /// </summary>
        void InitImages()
        {
            try
            {
                if (!sTables.Contains("Images"))
                {
                    String sCommand = "(ID int IDENTITY(1,1), PatientID int, VisitID int, ScanDate datetime, Type int, DocType text, Description varchar(2048), ImageNotes varchar(2048), ImageID int, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Images " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Images"))
                {
                    da.Add("Images", new SqlDataAdapter("select * from Images;", dcSqlServer));
                }
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["Images"]);
                da["Images"].InsertCommand = builder1.GetInsertCommand();
                da["Images"].UpdateCommand = builder1.GetUpdateCommand();
                da["Images"].DeleteCommand = builder1.GetDeleteCommand();
                da["Images"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// GrantedAt and ValidUntil are stored as plain datetimes; nothing in this method compares
        /// them.
        /// </summary>
        void InitEmergencyAccess()
        {
            try
            {
                if (!sTables.Contains("EmergencyAccess"))
                {
                    String sCommand = "(ID int IDENTITY(1,1), Active bit, UserID int, ProviderID int, GrantedBy int, GrantedAt datetime, ValidUntil datetime, Permissions varchar(2048), PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE EmergencyAccess " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("EmergencyAccess"))
                {
                    da.Add("EmergencyAccess", new SqlDataAdapter("select * from EmergencyAccess;", dcSqlServer));
                }
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["EmergencyAccess"]);
                da["EmergencyAccess"].InsertCommand = builder1.GetInsertCommand();
                da["EmergencyAccess"].UpdateCommand = builder1.GetUpdateCommand();
                da["EmergencyAccess"].DeleteCommand = builder1.GetDeleteCommand();
                da["EmergencyAccess"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rows with a null or empty MachineID apply to every machine; rows with a MachineID apply
        /// to that machine only, as LoadUserVariables and UpdateUserVariables read them.
        /// </summary>
        void InitUserVariables()
        {
            try
            {
                if (!sTables.Contains("UserVariables"))
                {
                    String sCommand = "(ID int IDENTITY(1,1), MachineID varchar(256), Parameter varchar(64), Value varchar(max), PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE UserVariables " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("UserVariables"))
                {
                    da.Add("UserVariables", new SqlDataAdapter("select * from UserVariables;", dcSqlServer));
                }
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["UserVariables"]);
                da["UserVariables"].InsertCommand = builder1.GetInsertCommand();
                da["UserVariables"].UpdateCommand = builder1.GetUpdateCommand();
                da["UserVariables"].DeleteCommand = builder1.GetDeleteCommand();
                da["UserVariables"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Code and Description are both text columns with no length cap.
        /// </summary>
        void InitLanguageCodes()
        {
            try
            {
                if (!sTables.Contains("LanguageCodes"))
                {
                    String sCommand = "(ID int IDENTITY(1,1), Code text, Description text, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE LanguageCodes " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("LanguageCodes"))
                {
                    da.Add("LanguageCodes", new SqlDataAdapter("select * from LanguageCodes;", dcSqlServer));
                }
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["LanguageCodes"]);
                da["LanguageCodes"].InsertCommand = builder1.GetInsertCommand();
                da["LanguageCodes"].UpdateCommand = builder1.GetUpdateCommand();
                da["LanguageCodes"].DeleteCommand = builder1.GetDeleteCommand();
                da["LanguageCodes"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The table is named CurrentMedsAndAllergies, and that name, not the method name, is the
        /// key used in sTables and da.
        /// </summary>
        void InitMedsAndAllergies()
        {
            try
            {
                if (!sTables.Contains("CurrentMedsAndAllergies"))
                {
                    String sCommand = "(ID int IDENTITY(1,1), PatientID int, VisitID int, Code text, RXCUI text, Description text, Added datetime, Started datetime, Discontinued datetime, Notes varchar(2048), Active bit, Medication bit, MedOrder bit, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE CurrentMedsAndAllergies " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("CurrentMedsAndAllergies"))
                {
                    da.Add("CurrentMedsAndAllergies", new SqlDataAdapter("select * from CurrentMedsAndAllergies;", dcSqlServer));
                }
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["CurrentMedsAndAllergies"]);
                da["CurrentMedsAndAllergies"].InsertCommand = builder1.GetInsertCommand();
                da["CurrentMedsAndAllergies"].UpdateCommand = builder1.GetUpdateCommand();
                da["CurrentMedsAndAllergies"].DeleteCommand = builder1.GetDeleteCommand();
                da["CurrentMedsAndAllergies"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The table and its adapter key are CurrentProblems.
        /// </summary>
        void InitProblems()
        {
            try
            {
                if (!sTables.Contains("CurrentProblems"))
                {
                    String sCommand = "(ID int IDENTITY(1,1), PatientID int, VisitID int, Code text, Description text, Added datetime, Started datetime, Discontinued datetime, Notes varchar(2048), Active bit, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE CurrentProblems " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("CurrentProblems"))
                {
                    da.Add("CurrentProblems", new SqlDataAdapter("select * from CurrentProblems;", dcSqlServer));
                }
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["CurrentProblems"]);
                da["CurrentProblems"].InsertCommand = builder1.GetInsertCommand();
                da["CurrentProblems"].UpdateCommand = builder1.GetUpdateCommand();
                da["CurrentProblems"].DeleteCommand = builder1.GetDeleteCommand();
                da["CurrentProblems"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Interval, Frequency, CDS and Extended are ints; Reference is the only column capped at
        /// 256 characters.
        /// </summary>
        void InitAutoAlerts()
        {
            try
            {
                if (!sTables.Contains("AutoAlerts"))
                {
                    String sCommand = "(ID int IDENTITY(1,1), Title text, Description text, Interval int, Frequency int, Criteria text, CDS int, Extended int, Reference varchar(256), Author text, Biblio text, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE AutoAlerts " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("AutoAlerts"))
                {
                    da.Add("AutoAlerts", new SqlDataAdapter("select * from AutoAlerts;", dcSqlServer));
                }
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["AutoAlerts"]);
                da["AutoAlerts"].InsertCommand = builder1.GetInsertCommand();
                da["AutoAlerts"].UpdateCommand = builder1.GetUpdateCommand();
                da["AutoAlerts"].DeleteCommand = builder1.GetDeleteCommand();
                da["AutoAlerts"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// PerformedOn records a datetime for each row, tied to a patient only through PatientID.
        /// </summary>
        void InitMeaningfulUse()
        {
            try
            {
                if (!sTables.Contains("MeaningfulUse"))
                {
                    String sCommand = "(ID int IDENTITY(1,1), PatientID int, Description text, Criteria text, PerformedOn datetime, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE MeaningfulUse " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("MeaningfulUse"))
                {
                    da.Add("MeaningfulUse", new SqlDataAdapter("select * from MeaningfulUse;", dcSqlServer));
                }
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["MeaningfulUse"]);
                da["MeaningfulUse"].InsertCommand = builder1.GetInsertCommand();
                da["MeaningfulUse"].UpdateCommand = builder1.GetUpdateCommand();
                da["MeaningfulUse"].DeleteCommand = builder1.GetDeleteCommand();
                da["MeaningfulUse"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Description, Criteria and URL are all text columns.
        /// </summary>
        void InitInfoButton()
        {
            try
            {
                if (!sTables.Contains("InfoButton"))
                {
                    String sCommand = "(ID int IDENTITY(1,1), Description text, Criteria text, URL text, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE InfoButton " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("InfoButton"))
                {
                    da.Add("InfoButton", new SqlDataAdapter("select * from InfoButton;", dcSqlServer));
                }
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["InfoButton"]);
                da["InfoButton"].InsertCommand = builder1.GetInsertCommand();
                da["InfoButton"].UpdateCommand = builder1.GetUpdateCommand();
                da["InfoButton"].DeleteCommand = builder1.GetDeleteCommand();
                da["InfoButton"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// QuestionnairID is a text column, while VisitID and PatientID are ints.
        /// </summary>
        void InitQuestionnairs()
        {
            try
            {
                if (!sTables.Contains("Questionnairs"))
                {
                    String sCommand = "(ID int IDENTITY(1,1), QuestionnairID text, VisitID int, PatientID int, Score int, Selections text, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Questionnairs " + sCommand, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Questionnairs"))
                {
                    da.Add("Questionnairs", new SqlDataAdapter("select * from Questionnairs;", dcSqlServer));
                }
                SqlCommandBuilder builder1 = new SqlCommandBuilder(da["Questionnairs"]);
                da["Questionnairs"].InsertCommand = builder1.GetInsertCommand();
                da["Questionnairs"].UpdateCommand = builder1.GetUpdateCommand();
                da["Questionnairs"].DeleteCommand = builder1.GetDeleteCommand();
                da["Questionnairs"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Empties only the in-memory cache; no rows in UserVariables are touched.
        /// </summary>
        internal void ClearUserVariables()
        {
            lVariables.Clear();
        }

        /// <summary>
        /// Rebuilds the cache from the database, discarding any cached value that was not saved.
        /// </summary>
        internal void LoadUserVariables()
        {
            lVariables.Clear();

            // Picks rows with no machine (null or empty) plus rows whose MachineID matches this
            // machine through LIKE, so % or _ in the ID would act as wildcards.
            string sQuery = "SELECT * FROM " + "UserVariables" + " WHERE (MachineID is null OR Len(MachineID)=0 OR MachineID LIKE '" + ProcessStringForSQL(CheckMachineID()) + "')";
            String sReader = GetDataRow(sQuery);
            DataReader dr = new DataReader(sReader);
            while (dr.ReadLine() != null)
            {
                // Every loaded entry gets PracticeWide false, even rows with no machine. When the
                // same Parameter appears twice, the second row only replaces Value and keeps the
                // first row's ID. With no ORDER BY, which row comes first is not fixed.
                SetUserVariable(dr["ID"], dr["Parameter"], dr["Value"], false);
            }
        }

        /// <summary>
        /// Each typed setter turns the value into a string, stores it under an empty ID, and then
        /// saves every cached variable, not only this one.
        /// </summary>
        internal void SetUserVariable(string sKey, int nValue)
        {
            // An empty ID marks a new key as not yet stored, so UpdateUserVariables looks it up or
            // inserts it; an existing key keeps its ID.
            SetUserVariable(string.Empty, sKey, nValue.ToString(), false);
            UpdateUserVariables();
        }

        internal void SetUserVariable(string sKey, double dValue)
        {
            SetUserVariable(string.Empty, sKey, dValue.ToString(), false);
            UpdateUserVariables();
        }

        internal void SetUserVariable(string sKey, bool bValue)
        {
            // Stores "True" or "False", which Convert.ToBoolean parses back.
            SetUserVariable(string.Empty, sKey, bValue.ToString(), false);
            UpdateUserVariables();
        }
        internal void SetUserVariable(string sKey, bool? nbValue)
        {
            // A null bool? is stored as "False", because GetValueOrDefault returns false.
            SetUserVariable(string.Empty, sKey, nbValue.GetValueOrDefault().ToString(), false);
            UpdateUserVariables();
        }

        internal void SetUserVariable(string sKey, string sValue)
        {
            SetUserVariable(string.Empty, sKey, sValue, false);
            UpdateUserVariables();
        }

        /// <summary>
        /// Changes only the cache; the caller decides when to save.
        /// </summary>
        internal void SetUserVariable(string sID, string sKey, string sValue, bool bPracticeWide)
        {
            if (lVariables.ContainsKey(sKey))
            {
                // For an existing key only Value changes; the stored ID and the PracticeWide flag
                // stay as they were.
                lVariables[sKey].Value = sValue;
            }
            else
            {
                // The ID and the PracticeWide flag are set only here, when the key is first added.
                lVariables.Add(sKey, new UserVariable(sID, sValue, bPracticeWide));
            }
        }

        /// <summary>
        /// Returns an empty string for a key that is not cached, which the generic getters treat as
        /// no value.
        /// </summary>
        string GetUserVariable(string sKey)
        {
            if (lVariables.ContainsKey(sKey))
            {
                return lVariables[sKey].Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// With no default given, a missing or unparsable int key returns 0 and a bool key returns
        /// false.
        /// </summary>
        internal T GetUserVariable<T>(string sKey)
        {
            return GetUserVariable<T>(sKey, default(T));
        }

        /// <summary>
        /// Converts the cached string to the runtime type of defValue. For example, a stored "12"
        /// with default 5 gives 12, while a stored "abc" makes Convert.ToInt32 throw, so 5 is
        /// returned.
        /// </summary>
        internal T GetUserVariable<T>(string sKey, T defValue)
        {
            string rstr = GetUserVariable(sKey);

            // Boxing the default lets the type tests below look at its runtime type; a boxed
            // non-null bool? tests as bool.
            object rvalue = defValue;

            // When the default is null, such as for string, the cached string takes its place, so
            // a missing string key returns "" rather than null.
            if (rvalue == null)
                rvalue = rstr;

            // An empty or missing value skips conversion and the default is returned unchanged.
            if (rstr.Length > 0)
            {
                // A failed conversion is caught and leaves rvalue as the default. Types with no
                // branch here, such as float or decimal, also come back as the default.
                try
                {
                    if (rvalue is Int32 || rvalue is int)
                    {
                        rvalue = Convert.ToInt32(rstr);
                    }
                    else if ((rvalue is Int64) || rvalue is long)
                    {
                        rvalue = Convert.ToInt64(rstr);
                    }
                    else if (rvalue is double)
                    {
                        rvalue = Convert.ToDouble(rstr);
                    }
                    else if (rvalue is bool)
                    {
                        rvalue = Convert.ToBoolean(rstr);
                    }
                    else if (rvalue is string || rvalue == null)
                    {
                        rvalue = rstr;
                    }
                }
                catch
                {
                }
            }

            // The cast unboxes or casts back to T and needs rvalue to hold that exact type.
            return (T)rvalue;
        }

        /// <summary>
        /// Writes every cached variable to UserVariables, finding or creating its row. Each
        /// variable has its own try, so one failure shows a message and the loop moves on to the
        /// next.
        /// </summary>
        internal void UpdateUserVariables()
        {
            foreach (string str in lVariables.Keys)
            {
                try
                {
                    UserVariable uvVariable = lVariables[str];
                    // Parameter and machine ID are passed through ProcessStringForSQL before they
                    // are placed inside the quoted SQL text below.
                    string sParameter = ProcessStringForSQL(str);
                    string sMachineID = ProcessStringForSQL(CheckMachineID());

                    // A practice-wide variable first deletes every per-machine row for the same
                    // Parameter, so only rows with no machine remain for it.
                    if (uvVariable.PracticeWide)
                    {
                        ExecuteDataCommand("DELETE FROM UserVariables WHERE Parameter LIKE '" + sParameter + "' AND len(MachineID)>0");
                    }

                    // An empty ID means this entry has no known row yet, so one is looked up or
                    // inserted.
                    if (uvVariable.ID.Length == 0)
                    {
                        String sSelect = "";
                        // ProcessInfo and practice-wide entries are matched by Parameter alone on
                        // any machine; others must also match this machine's ID.
                        if (str == "ProcessInfo" || uvVariable.PracticeWide)
                        {
                            sSelect = "SELECT ID FROM UserVariables WHERE Parameter LIKE '" + sParameter + "'";
                        }
                        else
                        {
                            sSelect = "SELECT ID FROM UserVariables WHERE MachineID LIKE '" + sMachineID + "' AND Parameter LIKE '" + sParameter + "'";
                        }
                        string sReader = GetDataRow(sSelect);
                        DataReader dr = new DataReader(sReader);
                        // No matching row leads to an insert; a match updates the row that was
                        // found.
                        if (dr.ReadLine() == null)
                        {
                            if (str == "ProcessInfo" || uvVariable.PracticeWide)
                            {
                                // This insert leaves MachineID null, which makes the row apply to
                                // every machine when LoadUserVariables reads it.
                                ExecuteDataCommand(string.Format("INSERT INTO UserVariables (Parameter, Value) VALUES ('{0}','{1}')", sParameter, ProcessStringForSQL(uvVariable.Value)));
                                // Reads back the new row's ID by Parameter so later saves can
                                // update by ID.
                                uvVariable.ID = UpdateID("UserVariables", "Parameter", string.Format("'{0}'", sParameter, uvVariable.Value));
                            }
                            else
                            {
                                ExecuteDataCommand(string.Format("INSERT INTO UserVariables (MachineID, Parameter, Value) VALUES ('{0}','{1}','{2}')", sMachineID, sParameter, ProcessStringForSQL(uvVariable.Value)));
                                // Searches for the inserted row by machine, parameter and value,
                                // all quoted, so each is compared with LIKE in UpdateID.
                                uvVariable.ID = UpdateID("UserVariables", "MachineID, Parameter, Value", string.Format("'{0}','{1}','{2}'", sMachineID, sParameter, ProcessStringForSQL(uvVariable.Value)));
                            }
                        }
                        else
                        {
                            // The found ID is used only for this update and is not stored in the
                            // entry, so the next save searches again.
                            ExecuteDataCommand("UPDATE UserVariables SET Value='" + ProcessStringForSQL(uvVariable.Value) + "' WHERE ID=" + dr["ID"]);
                        }
                    }
                    else
                    {
                        // A known ID is updated directly, whatever machine the row belongs to.
                        ExecuteDataCommand("UPDATE UserVariables SET Value='" + ProcessStringForSQL(uvVariable.Value) + "' WHERE ID=" + uvVariable.ID);
                    }
                }
                catch (Exception e)
                {
                    // Shows the failure for this variable and continues with the remaining keys.
                    MessageBox.Show("UpdateUserVariable Exception: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Removes every cached variable whose key starts with sDelete, together with its row. An
        /// empty sDelete matches every key.
        /// </summary>
        internal void DeleteUserVariable(string sDelete)
        {
            // Keys are gathered first because removing entries while looping over the dictionary's
            // Keys would throw.
            List<string> lKeys = new List<string>();
            foreach (string str in lVariables.Keys)
            {
                if (str.StartsWith(sDelete))
                {
                    lKeys.Add(str);
                }
            }

            foreach (string str in lKeys)
            {
                string sID = lVariables[str].ID;
                lVariables.Remove(str);
                // Deletes the database row by the ID cached for the entry.
                ExecuteDataCommand("DELETE UserVariables WHERE ID=" + sID);
            }
        }

        /// <summary>
        /// Finds the ID of a row from comma-separated column and value lists matched by position,
        /// returning the first match's ID or an empty string.
        /// </summary>
        string UpdateID(string sTable, string sParameters, string sValues)
        {
            // Both lists are split on commas, so a value that contains a comma becomes several
            // pieces; only as many pieces as there are columns are used.
            string[] sPs = sParameters.Split(',');
            string[] sVs = sValues.Split(',');

            string sSearch = string.Empty;
            for (int i = 0; i < sPs.Length; ++i)
            {
                if (sSearch.Length > 0)
                {
                    sSearch += " AND ";
                }

                sSearch += sPs[i];
                
                // Quoted values are compared with LIKE and unquoted ones with =.
                if (sVs[i].StartsWith("'"))
                {
                    sSearch += " LIKE ";
                }
                else
                {
                    sSearch += "=";
                }
                
                sSearch += sVs[i];
                
                // A piece that opens a quote but does not close it gets %' added, turning it into
                // a prefix match. For example, values 'M1','P','a,b' with three columns give
                // MachineID LIKE 'M1' AND Parameter LIKE 'P' AND Value LIKE 'a%'.
                if (sVs[i].StartsWith("'") && !sVs[i].EndsWith("'"))
                {
                    sSearch += "%'";
                }
            }

            // The first row returned decides the result when several rows match.
            sSearch = "SELECT ID FROM " + sTable + " WHERE " + sSearch;
            string sReader = GetDataRow(sSearch);
            DataReader dr = new DataReader(sReader);
            if (dr.ReadLine() != null)
            {
                return dr["ID"];
            }
            return string.Empty;
        }

        /// <summary>
        /// Creates and sets up a new image database named like ClientImagesN on the master
        /// connection, then registers its connection under N.
        /// </summary>
        private void CreateImageDatabase(string sDatabase)
        {
            int nCount = 0;
            // nCount allows two passes through the body; when a pass fails, the catch waits one
            // second before the next one.
            while (nCount++ < 2)
            {
                try
                {
                    // CREATE DATABASE runs on the master connection, since the new database does
                    // not exist yet.
                    SqlCommand cmd = new SqlCommand("CREATE DATABASE " + sDatabase + ";", dcSqlServerMaster);
                    cmd.ExecuteNonQuery();

                    // The computer name string is split on | into the pieces GetConnection uses to
                    // connect.
                    string[] sServerConnection = GetComputerName().Split("|".ToCharArray());

                    // The number after the ClientImages prefix becomes the current database
                    // number; for example, ClientImages3 gives 3. A name with no number after the
                    // prefix throws here and falls to the catch.
                    mnCurrentDatabase = Convert.ToInt32(sDatabase.Substring("ClientImages".Length));

                    // The name is listed before the connection is tried, so it is kept even if
                    // GetConnection fails.
                    lImageDatabases.Add(sDatabase);

                    SqlConnection scLinkage = null;
                    // The tables below are created only when a connection to the new database is
                    // made.
                    if (GetConnection(ref scLinkage, sServerConnection, sDatabase))
                    {
                        // mnCurrentDatabase was set just above and is the key for the new
                        // connection.
                        dcSqlServerImages.Add(mnCurrentDatabase, scLinkage);

                        string sCommand = "(ID int IDENTITY(1,1), ImageID int, IndexID int, Blob varchar(MAX), PRIMARY KEY (ID))";
                        // Blobs and Version are created on SqlServerImages after the new
                        // connection has been added under the current number.
                        cmd = new SqlCommand("CREATE TABLE Blobs " + sCommand, SqlServerImages);
                        cmd.ExecuteNonQuery();

                        // This local da is a single adapter that hides the class's adapter
                        // dictionary, so nothing is registered in that dictionary here.
                        SqlDataAdapter da = new SqlDataAdapter("select * from Blobs;", SqlServerImages);
                        SqlCommandBuilder builder = new SqlCommandBuilder(da);
                        da.InsertCommand = builder.GetInsertCommand();
                        da.UpdateCommand = builder.GetUpdateCommand();
                        da.DeleteCommand = builder.GetDeleteCommand();
                        da.AcceptChangesDuringUpdate = true;

                        // The image database's Version table has only ID and CurrentVer, unlike
                        // the main database's Version table.
                        sCommand = "(ID int IDENTITY(1,1), CurrentVer varchar(MAX), PRIMARY KEY (ID))";
                        cmd = new SqlCommand("CREATE TABLE Version " + sCommand, SqlServerImages);
                        cmd.ExecuteNonQuery();

                        da = new SqlDataAdapter("select * from Version;", SqlServerImages);
                        builder = new SqlCommandBuilder(da);
                        da.InsertCommand = builder.GetInsertCommand();
                        da.UpdateCommand = builder.GetUpdateCommand();
                        da.DeleteCommand = builder.GetDeleteCommand();
                        da.AcceptChangesDuringUpdate = true;

                        // The new database gets its key and certificate as the ones opened at the start.
                        CheckCertificate(true);
                        SelectImageCertificate();
                        // Loads the field information for the new database once its tables and
                        // certificate are in place.
                        LoadImageTableFields(sDatabase);
                    }
                }
                catch
                {
                    // Waits one second after a failure before the loop counter allows another
                    // pass.
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }
    }
}
