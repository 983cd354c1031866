/*
 * Makes sure each SQL Server table the program uses exists, and registers a data adapter that can
 * write changes back to it. Every Init method follows the same three steps. If sTables does not
 * list the table name, it runs CREATE TABLE on dcSqlServer. If da has no adapter under that name,
 * it adds one that selects all columns. It then has a SqlCommandBuilder generate insert, update
 * and delete commands from that adapter's select. The calls need sTables filled and dcSqlServer
 * open beforehand, and InitDemographics is the only one that traces a failure; the rest swallow
 * any exception.
 */
using System;
using System.Data.SqlClient;

namespace SOAP3
{
    public partial class SOAPData
    {
        /// <summary>
        /// Sets up the patient demographics table, which keeps one row per patient: the UNIQUE
        /// constraint on PatientID makes the server reject a second row for the same patient when
        /// the adapter's insert runs.
        /// </summary>
        private void InitDemographics()
        {
            // Any exception from the SQL steps ends the method and is written to the trace output. Steps after the
            // one that threw do not run, so the adapter can be left registered but without
            // commands.
            try
            {
                // The name check is only as good as sTables. If the table exists in the database
                // but its name is missing from sTables, CREATE TABLE raises a SQL error, control
                // jumps to the catch, and no adapter is registered on that call.
                if (!sTables.Contains("Demographics"))
                {
                    // ID IDENTITY(1,1) has the server number rows 1, 2, 3 and so on. ID is also
                    // the primary key, the one column the command builder can rely on to find a
                    // row again. With PatientID UNIQUE, inserting a row with PatientID 7 when one
                    // already exists fails at Update time with a SqlException.
                    string sDemographics = "(ID int IDENTITY(1,1), PatientID int NOT NULL UNIQUE, AccountID varchar(256) NOT NULL, FirstName varchar(256) NOT NULL, ";
                    sDemographics += "LastName varchar(256) NOT NULL, Initial varchar(256), Address1 varchar(256), Address2 varchar(256), City varchar(256), ";
                    sDemographics += "State varchar(256), Zip varchar(64), Country varchar(64), Phone varchar(64), WorkPhone varchar(64), eMail varchar(256), DirecteMail varchar(256), HealthVaultID varchar(256), ComPref varchar(256), DOB datetime, ";
                    sDemographics += "Race varchar(64), Ethnicity varchar(64), Language varchar(16), ";
                    // The money columns are fixed-point with four decimal places, so a co-pay of
                    // 25.5 is stored and read back as 25.5000.
                    sDemographics += "SSN varchar(64), Sex varchar(16), MaritalStatus varchar(16), Attending int, CoPay money, CoIns money, Deductible money, ";
                    sDemographics += "ManagedInsuranceCo varchar(256), ShortTermInsuranceCo varchar(256), InsuranceCo varchar(256), InsuranceType int, PatientCode varchar(256), PatientStatus varchar(256), OtherInsurance bit, Condition varchar(256), ";
                    sDemographics += "DateOfAccident datetime, VisitsLeft int, CaseID int, InsuredFirstName varchar(256), InsuredLastName varchar(256), InsuredInitial varchar(256), ";
                    sDemographics += "InsuredAddress1 varchar(256), InsuredAddress2 varchar(256), InsuredCity varchar(256), InsuredState varchar(256), InsuredZip varchar(64), InsuredPhone varchar(64), ";
                    sDemographics += "InsuredDOB datetime, InsuredSex varchar(16), InsuredRelationship int, ReferredBy varchar(256), ReferringPhysician varchar(256), MailingInfo varchar(256), ";
                    // EmergencyContact and EmployerContact take up to 2048 characters; longer
                    // values make the insert or update fail rather than being cut silently by the
                    // server.
                    sDemographics += "EncryptedDOB varchar(256), EncryptedDateOfAccident varchar(256), EncryptedInsuredDOB varchar(256), EmergencyContact varchar(2048), EmployerContact varchar(2048), ";
                    sDemographics += "Inactive bit ";
                    sDemographics += "PRIMARY KEY (ID))";

                    // ExecuteNonQuery needs dcSqlServer to be open already; on a closed connection
                    // it throws InvalidOperationException, which is caught below.
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Demographics " + sDemographics, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                // The guard makes a repeated call reuse the adapter already stored under this
                // name, keeping its select text, instead of adding a second entry for the same
                // key.
                if (!da.ContainsKey("Demographics"))
                {
                    da.Add("Demographics", new SqlDataAdapter("select * from Demographics;", dcSqlServer));
                }

                // The builder reads the schema that the adapter's SELECT returns, so the table
                // must already exist. It needs a key column in that result to generate update and
                // delete commands; the ID primary key supplies it.
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Demographics"]);
                // The generated insert leaves out the identity ID column, because the server
                // assigns it.
                da["Demographics"].InsertCommand = cb.GetInsertCommand();
                // With the builder's default settings, the update and delete WHERE clauses compare
                // the row's original column values. If another writer changed the row in between,
                // zero rows are affected and Update throws DBConcurrencyException.
                da["Demographics"].UpdateCommand = cb.GetUpdateCommand();
                da["Demographics"].DeleteCommand = cb.GetDeleteCommand();
                // After each row is written successfully, the adapter calls AcceptChanges on it.
                // The row becomes Unchanged, so a second Update call does not send it again.
                da["Demographics"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception ex)
            {
                // Concatenating the exception uses its ToString, so the trace holds the exception
                // type, message and stack trace, not just the message.
                System.Diagnostics.Trace.TraceError("InitDemographics failed: " + ex);
            }
        }

        /// <summary>
        /// Same create, register and build sequence for the Subjective table, which holds many rows
        /// per patient and visit since neither PatientID nor VisitID is unique.
        /// </summary>
        private void InitSubjective()
        {
            // The catch at the end of this method is empty. A failed CREATE TABLE or command build
            // leaves no trace, and the steps after the one that failed are skipped.
            try
            {
                if (!sTables.Contains("Subjective"))
                {
                    // Seven columns are NOT NULL. A DataRow that leaves any of them null, for
                    // example Intensity, is rejected by the server when the adapter's insert runs,
                    // not when the row is added locally.
                    string sSubjective = "(ID int IDENTITY(1,1), ComplaintID int, PatientID int NOT NULL, VisitID int NOT NULL, Description varchar(2048) NOT NULL, Location varchar(2049) NOT NULL, Frequency int NOT NULL, Intensity int NOT NULL, IsFront int NOT NULL, Points varchar(2048), Deleted bit, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Subjective " + sSubjective, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("Subjective"))
                {
                    da.Add("Subjective", new SqlDataAdapter("select * from Subjective;", dcSqlServer));
                }

                // A fresh builder is made on every call, so the three commands always reflect the
                // table's schema at the time of this call.
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Subjective"]);
                da["Subjective"].InsertCommand = cb.GetInsertCommand();
                da["Subjective"].UpdateCommand = cb.GetUpdateCommand();
                da["Subjective"].DeleteCommand = cb.GetDeleteCommand();
                da["Subjective"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prepares the Objective table and its adapter, with the same guarded create-then-register
        /// steps as the other Init methods.
        /// </summary>
        private void InitObjective()
        {
            try
            {
                if (!sTables.Contains("Objective"))
                {
                    // Side, Areas and Deleted are nullable and have no default. A row written
                    // without Deleted stores NULL, not 0, so a filter on Deleted = 0 would not
                    // match it.
                    string sObjective = "(ID int IDENTITY(1,1), PatientID int NOT NULL, VisitID int NOT NULL, Description varchar(2048) NOT NULL, Type int NOT NULL, IsFront int NOT NULL, Side int, Areas varchar(256), Deleted bit, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Objective " + sObjective, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("Objective"))
                {
                    da.Add("Objective", new SqlDataAdapter("select * from Objective;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["Objective"]);
                da["Objective"].InsertCommand = cb.GetInsertCommand();
                da["Objective"].UpdateCommand = cb.GetUpdateCommand();
                da["Objective"].DeleteCommand = cb.GetDeleteCommand();
                da["Objective"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prepares the Assessment table and its adapter.
        /// </summary>
        private void InitAssessment()
        {
            try
            {
                if (!sTables.Contains("Assessment"))
                {
                    // EquivalentCodes uses the legacy text type, which SQL Server cannot compare
                    // with =. The builder therefore leaves it out of the update and delete WHERE
                    // clauses, and a change made only to that column is not part of the
                    // concurrency check.
                    string sAssessment = "(ID int IDENTITY(1,1), PatientID int NOT NULL, VisitID int NOT NULL, Diagnosis varchar(256), Phase varchar(256), Prognosis varchar(256), Goals varchar(256), EquivalentCodes text, Deleted bit, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Assessment " + sAssessment, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("Assessment"))
                {
                    da.Add("Assessment", new SqlDataAdapter("select * from Assessment;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["Assessment"]);
                da["Assessment"].InsertCommand = cb.GetInsertCommand();
                da["Assessment"].UpdateCommand = cb.GetUpdateCommand();
                da["Assessment"].DeleteCommand = cb.GetDeleteCommand();
                da["Assessment"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prepares the Plans table and its adapter.
        /// </summary>
        private void InitPlans()
        {
            try
            {
                if (!sTables.Contains("Plans"))
                {
                    // EquivalentCodes, DiagPtrs and Exercises are text columns. Like Assessment's,
                    // they are excluded from the original-value comparison in the generated update
                    // and delete commands.
                    string sPlans = "(ID int IDENTITY(1,1), PatientID int NOT NULL, VisitID int NOT NULL, Treatment varchar(256), Units varchar(256), Frequence varchar(256), FunctionalGoals varchar(256), EquivalentCodes text, DiagPtrs text, Exercises text, Deleted bit, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Plans " + sPlans, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("Plans"))
                {
                    da.Add("Plans", new SqlDataAdapter("select * from Plans;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["Plans"]);
                da["Plans"].InsertCommand = cb.GetInsertCommand();
                da["Plans"].UpdateCommand = cb.GetUpdateCommand();
                da["Plans"].DeleteCommand = cb.GetDeleteCommand();
                da["Plans"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prepares the Diagnosis lookup table, which has no PatientID or VisitID column and so is
        /// not tied to any one patient.
        /// </summary>
        private void InitDiagnosis()
        {
            try
            {
                if (!sTables.Contains("Diagnosis"))
                {
                    // DiagnosisID is a plain nullable int with no UNIQUE constraint, so duplicates
                    // are accepted. Only the identity ID identifies a row for the adapter's update
                    // and delete.
                    string sDiagnosis = "(ID int IDENTITY(1,1), DiagnosisID int, Areas varchar(512), DiagnosisText varchar(256), ICD9 varchar(256), ICD10 varchar(256), EquivalentCode varchar(256), Modifier varchar(256), Snomed varchar(256), Type varchar(256), PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Diagnosis " + sDiagnosis, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("Diagnosis"))
                {
                    da.Add("Diagnosis", new SqlDataAdapter("select * from Diagnosis;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["Diagnosis"]);
                da["Diagnosis"].InsertCommand = cb.GetInsertCommand();
                da["Diagnosis"].UpdateCommand = cb.GetUpdateCommand();
                da["Diagnosis"].DeleteCommand = cb.GetDeleteCommand();
                da["Diagnosis"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }

        }
        /// <summary>
        /// Prepares the Treatment table and its adapter.
        /// </summary>
        private void InitTreatment()
        {
            try
            {
                if (!sTables.Contains("Treatment"))
                {
                    // The server converts the default 'True' to bit 1. A column default applies
                    // only to INSERT statements that leave the column out, and the builder's
                    // insert lists every non-identity column, so rows written through this adapter
                    // store whatever value the DataRow holds, including NULL.
                    string sTreatment = "(ID int IDENTITY(1,1), TreatmentID int, TreatmentText varchar(256), CPT varchar(256), Modifier varchar(256), EquivalentCode varchar(256), Snomed varchar(256), Type varchar(256), NumAreas int, Weight int, Price money, CashPrice money, IsTreatment bit DEFAULT 'True', IsDurableProduct bit, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Treatment " + sTreatment, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("Treatment"))
                {
                    da.Add("Treatment", new SqlDataAdapter("select * from Treatment;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["Treatment"]);
                da["Treatment"].InsertCommand = cb.GetInsertCommand();
                da["Treatment"].UpdateCommand = cb.GetUpdateCommand();
                da["Treatment"].DeleteCommand = cb.GetDeleteCommand();
                da["Treatment"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }

        }
        /// <summary>
        /// Prepares the Schedules table and its adapter.
        /// </summary>
        private void InitSchedules()
        {
            try
            {
                if (!sTables.Contains("Schedules"))
                {
                    // No foreign keys are declared, so TreatmentID and InsuranceCompanyID are not
                    // checked against any other table. Covered is money, so 12.345 is stored as
                    // 12.3450.
                    string sSchedules = "(ID int IDENTITY(1,1), SchedulesID int, TreatmentID int, InsuranceCompanyID int, Covered money, Excluded bit, BillToPatient bit, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Schedules " + sSchedules, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("Schedules"))
                {
                    da.Add("Schedules", new SqlDataAdapter("select * from Schedules;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["Schedules"]);
                da["Schedules"].InsertCommand = cb.GetInsertCommand();
                da["Schedules"].UpdateCommand = cb.GetUpdateCommand();
                da["Schedules"].DeleteCommand = cb.GetDeleteCommand();
                da["Schedules"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prepares the Lists table and its adapter.
        /// </summary>
        private void InitLists()
        {
            try
            {
                if (!sTables.Contains("Lists"))
                {
                    // Type, Item and Code are all nullable with no uniqueness, so the same Type
                    // and Item pair can appear in many rows.
                    string sLists = "(ID int IDENTITY(1,1), Type varchar(256), Item varchar(256), Code varchar(256), PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Lists " + sLists, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("Lists"))
                {
                    da.Add("Lists", new SqlDataAdapter("select * from Lists;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["Lists"]);
                da["Lists"].InsertCommand = cb.GetInsertCommand();
                da["Lists"].UpdateCommand = cb.GetUpdateCommand();
                da["Lists"].DeleteCommand = cb.GetDeleteCommand();
                da["Lists"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prepares the Muscles table and its adapter; apart from ID it has only two nullable
        /// varchar(256) columns.
        /// </summary>
        private void InitMuscles()
        {
            try
            {
                if (!sTables.Contains("Muscles"))
                {
                    string sMuscles = "(ID int IDENTITY(1,1), Area varchar(256), Muscle varchar(256), PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Muscles " + sMuscles, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("Muscles"))
                {
                    da.Add("Muscles", new SqlDataAdapter("select * from Muscles;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["Muscles"]);
                da["Muscles"].InsertCommand = cb.GetInsertCommand();
                da["Muscles"].UpdateCommand = cb.GetUpdateCommand();
                da["Muscles"].DeleteCommand = cb.GetDeleteCommand();
                da["Muscles"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prepares the OfficeData table and its adapter.
        /// </summary>
        private void InitOfficeData()
        {
            try
            {
                if (!sTables.Contains("OfficeData"))
                {
                    // OfficeDataID has no UNIQUE constraint, and Active is a nullable bit, so an
                    // unset flag reads back as DBNull rather than false.
                    string sOfficeData = "(ID int IDENTITY(1,1), OfficeDataID int, Name varchar(256), Address1 varchar(256), Address2 varchar(256), City varchar(256), State varchar(256), Zip varchar(64), Country varchar(256), Phone varchar(64), Fax varchar(64), Active bit, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE OfficeData " + sOfficeData, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("OfficeData"))
                {
                    da.Add("OfficeData", new SqlDataAdapter("select * from OfficeData;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["OfficeData"]);
                da["OfficeData"].InsertCommand = cb.GetInsertCommand();
                da["OfficeData"].UpdateCommand = cb.GetUpdateCommand();
                da["OfficeData"].DeleteCommand = cb.GetDeleteCommand();
                da["OfficeData"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Prepares the AdditionalCharges table and its adapter.
        /// </summary>
        private void InitAdditionalCharges()
        {
            try
            {
                if (!sTables.Contains("AdditionalCharges"))
                {
                    // Description and Type are text columns and Price is money, so only ID and
                    // Price take part in the original-value WHERE comparison of the generated
                    // update and delete commands.
                    string sStuff = "(ID int IDENTITY(1,1), Description Text, Price Money, Type Text, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE AdditionalCharges " + sStuff, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("AdditionalCharges"))
                {
                    da.Add("AdditionalCharges", new SqlDataAdapter("select * from AdditionalCharges;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["AdditionalCharges"]);
                da["AdditionalCharges"].InsertCommand = cb.GetInsertCommand();
                da["AdditionalCharges"].UpdateCommand = cb.GetUpdateCommand();
                da["AdditionalCharges"].DeleteCommand = cb.GetDeleteCommand();
                da["AdditionalCharges"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prepares the UserNames table and its adapter.
        /// </summary>
        private void InitUserNames()
        {
            try
            {
                if (!sTables.Contains("UserNames"))
                {
                    // UserName has no UNIQUE constraint, so the table accepts two rows with the
                    // same name. PatientID is nullable and is not linked to Demographics by any
                    // declared constraint.
                    string sNames = "(ID int IDENTITY(1,1), PatientID int, UserName varchar(256), Password varchar(256), ClientSince datetime, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE UserNames " + sNames, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("UserNames"))
                {
                    da.Add("UserNames", new SqlDataAdapter("select * from UserNames;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["UserNames"]);
                da["UserNames"].InsertCommand = cb.GetInsertCommand();
                da["UserNames"].UpdateCommand = cb.GetUpdateCommand();
                da["UserNames"].DeleteCommand = cb.GetDeleteCommand();
                da["UserNames"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prepares the UserNotes table and its adapter.
        /// </summary>
        private void InitUserNotes()
        {
            try
            {
                if (!sTables.Contains("UserNotes"))
                {
                    // Comment is varchar(MAX), which holds up to 2^31-1 bytes. New, IsOrder and
                    // Deleted are nullable bits with no defaults.
                    string sNotes = "(ID int IDENTITY(1,1), NoteID int, ImageID int, PatientID int, VisitID int, CommentDate datetime, Comment varchar(MAX), ShowAlert varchar(256), Status varchar(256), Type int, IsOrder bit, New bit, Deleted bit, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE UserNotes " + sNotes, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("UserNotes"))
                {
                    da.Add("UserNotes", new SqlDataAdapter("select * from UserNotes;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["UserNotes"]);
                da["UserNotes"].InsertCommand = cb.GetInsertCommand();
                da["UserNotes"].UpdateCommand = cb.GetUpdateCommand();
                da["UserNotes"].DeleteCommand = cb.GetDeleteCommand();
                da["UserNotes"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prepares the UserDocuments table and its adapter.
        /// </summary>
        private void InitUserDocuments()
        {
            try
            {
                if (!sTables.Contains("UserDocuments"))
                {
                    // Filename is limited to 256 characters and Description to 2048. A longer
                    // value makes the write fail at Update time.
                    string sDocuments = "(ID int IDENTITY(1,1), PatientID int, VisitID int, ScanDate datetime, Filename varchar(256), Description varchar(2048), Type int, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE UserDocuments " + sDocuments, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("UserDocuments"))
                {
                    da.Add("UserDocuments", new SqlDataAdapter("select * from UserDocuments;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["UserDocuments"]);
                da["UserDocuments"].InsertCommand = cb.GetInsertCommand();
                da["UserDocuments"].UpdateCommand = cb.GetUpdateCommand();
                da["UserDocuments"].DeleteCommand = cb.GetDeleteCommand();
                da["UserDocuments"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Public, so it can be called from outside the class as well. Repeating the call neither
        /// recreates the table nor adds a second adapter, because both steps are guarded. Each call
        /// still builds a new builder and reassigns the three commands.
        /// </summary>
        public void InitAppointments()
        {
            try
            {
                if (!sTables.Contains("Appointments"))
                {
                    // StartDate and EndDate are independent nullable datetime columns; nothing in
                    // the schema requires EndDate to follow StartDate.
                    string sAppointments = "(ID int IDENTITY(1,1), AppointmentID int, PatientID int, ProviderID int, Description varchar(2048), StartDate datetime, EndDate datetime, Category varchar(256), Comments varchar(256), Reminder bit, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Appointments " + sAppointments, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("Appointments"))
                {
                    da.Add("Appointments", new SqlDataAdapter("select * from Appointments;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["Appointments"]);
                da["Appointments"].InsertCommand = cb.GetInsertCommand();
                da["Appointments"].UpdateCommand = cb.GetUpdateCommand();
                da["Appointments"].DeleteCommand = cb.GetDeleteCommand();
                da["Appointments"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Public like InitAppointments, with the same guarded steps, so calling it again only
        /// rebuilds the adapter's commands.
        /// </summary>
        public void InitAppointmentColors()
        {
            try
            {
                if (!sTables.Contains("AppointmentColors"))
                {
                    // AppointmentCategory is UNIQUE, so each category maps to at most one colour
                    // row, and SQL Server lets only one row hold NULL there. Red, Green and Blue
                    // are plain ints with no range check; nothing limits them to 0 through 255.
                    string sAppointmentColors = "(ID int IDENTITY(1,1), AppointmentCategory int UNIQUE, Description text, Red int, Green int, Blue int, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE AppointmentColors " + sAppointmentColors, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("AppointmentColors"))
                {
                    da.Add("AppointmentColors", new SqlDataAdapter("select * from AppointmentColors;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["AppointmentColors"]);
                da["AppointmentColors"].InsertCommand = cb.GetInsertCommand();
                da["AppointmentColors"].UpdateCommand = cb.GetUpdateCommand();
                da["AppointmentColors"].DeleteCommand = cb.GetDeleteCommand();
                da["AppointmentColors"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Prepares the HistoryItems table and its adapter.
        /// </summary>
        private void InitHistoryItems()
        {
            try
            {
                if (!sTables.Contains("HistoryItems"))
                {
                    // decimal(6,4) keeps six digits, four of them after the point, so Location
                    // ranges from -99.9999 to 99.9999. A value of 1.23456 is rounded to 1.2346,
                    // and 123.5 overflows and fails the write.
                    string sItems = "(ID int IDENTITY(1,1), HistoryItemsID int, Description varchar(2048), Location decimal(6,4), PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE HistoryItems " + sItems, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("HistoryItems"))
                {
                    da.Add("HistoryItems", new SqlDataAdapter("select * from HistoryItems;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["HistoryItems"]);
                da["HistoryItems"].InsertCommand = cb.GetInsertCommand();
                da["HistoryItems"].UpdateCommand = cb.GetUpdateCommand();
                da["HistoryItems"].DeleteCommand = cb.GetDeleteCommand();
                da["HistoryItems"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prepares the History table and its adapter. History shares the HistoryItemsID column
        /// name with HistoryItems, but no constraint ties the two tables together.
        /// </summary>
        private void InitHistory()
        {
            try
            {
                if (!sTables.Contains("History"))
                {
                    string sHistory = "(ID int IDENTITY(1,1), PatientID int, HistoryItemsID int, ItemInfo varchar(256), Snomed varchar(64), PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE History " + sHistory, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("History"))
                {
                    da.Add("History", new SqlDataAdapter("select * from History;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["History"]);
                da["History"].InsertCommand = cb.GetInsertCommand();
                da["History"].UpdateCommand = cb.GetUpdateCommand();
                da["History"].DeleteCommand = cb.GetDeleteCommand();
                da["History"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prepares the ExamControls table and its adapter.
        /// </summary>
        private void InitExamControls()
        {
            try
            {
                if (!sTables.Contains("ExamControls"))
                {
                    // Besides the identity key, the table holds only ExamControlsID and ItemKey,
                    // both nullable.
                    string sControls = "(ID int IDENTITY(1,1), ExamControlsID int, ItemKey varchar(256) PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE ExamControls " + sControls, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("ExamControls"))
                {
                    da.Add("ExamControls", new SqlDataAdapter("select * from ExamControls;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["ExamControls"]);
                da["ExamControls"].InsertCommand = cb.GetInsertCommand();
                da["ExamControls"].UpdateCommand = cb.GetUpdateCommand();
                da["ExamControls"].DeleteCommand = cb.GetDeleteCommand();
                da["ExamControls"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prepares the ExamItems table and its adapter.
        /// </summary>
        private void InitExamItems()
        {
            try
            {
                if (!sTables.Contains("ExamItems"))
                {
                    // ItemKey is nullable and not unique, so several items may carry the same key.
                    string sItems = "(ID int IDENTITY(1,1), ExamItemsID int, ItemKey varchar(256), Description varchar(2048), ReportText varchar(256), PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE ExamItems " + sItems, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("ExamItems"))
                {
                    da.Add("ExamItems", new SqlDataAdapter("select * from ExamItems;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["ExamItems"]);
                da["ExamItems"].InsertCommand = cb.GetInsertCommand();
                da["ExamItems"].UpdateCommand = cb.GetUpdateCommand();
                da["ExamItems"].DeleteCommand = cb.GetDeleteCommand();
                da["ExamItems"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prepares the ExamDetails table and its adapter.
        /// </summary>
        private void InitExamDetails()
        {
            try
            {
                if (!sTables.Contains("ExamDetails"))
                {
                    // ExamControls here is a varchar(2048) column, not a reference to the
                    // ExamControls table; nothing in the schema links the two.
                    string sDetails = "(ID int IDENTITY(1,1), PatientID int, VisitID int, ExamControls varchar(2048), ExamID int, Description varchar(2048), PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE ExamDetails " + sDetails, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("ExamDetails"))
                {
                    da.Add("ExamDetails", new SqlDataAdapter("select * from ExamDetails;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["ExamDetails"]);
                da["ExamDetails"].InsertCommand = cb.GetInsertCommand();
                da["ExamDetails"].UpdateCommand = cb.GetUpdateCommand();
                da["ExamDetails"].DeleteCommand = cb.GetDeleteCommand();
                da["ExamDetails"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prepares the Exams table and its adapter.
        /// </summary>
        private void InitExams()
        {
            try
            {
                if (!sTables.Contains("Exams"))
                {
                    // Positive is a nullable bit, so a row can be true, false or unset. PatientID
                    // and VisitID are nullable in this table.
                    string sExams = "(ID int IDENTITY(1,1), PatientID int, VisitID int, ExamItemsID int, ItemInfo varchar(256), Positive bit, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Exams " + sExams, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("Exams"))
                {
                    da.Add("Exams", new SqlDataAdapter("select * from Exams;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["Exams"]);
                da["Exams"].InsertCommand = cb.GetInsertCommand();
                da["Exams"].UpdateCommand = cb.GetUpdateCommand();
                da["Exams"].DeleteCommand = cb.GetDeleteCommand();
                da["Exams"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prepares the Version table and its adapter.
        /// </summary>
        private void InitVersion()
        {
            try
            {
                if (!sTables.Contains("Version"))
                {
                    // CurrentVer is varchar(MAX). The builder treats such long columns like text
                    // and leaves them out of the WHERE comparison in the update and delete
                    // commands.
                    string sVersion = "(ID int IDENTITY(1,1), VersionNum varchar(256), VersionDate datetime, CurrentVer varchar(MAX), PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Version " + sVersion, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("Version"))
                {
                    da.Add("Version", new SqlDataAdapter("select * from Version;", dcSqlServer));
                }

                SqlCommandBuilder cb = new SqlCommandBuilder(da["Version"]);
                da["Version"].InsertCommand = cb.GetInsertCommand();
                da["Version"].UpdateCommand = cb.GetUpdateCommand();
                da["Version"].DeleteCommand = cb.GetDeleteCommand();
                da["Version"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prepares the Providers table and its adapter; only the way the column list is built
        /// differs from the other Init methods.
        /// </summary>
        private void InitProviders()
        {
            try
            {
                if (!sTables.Contains("Providers"))
                {
                    // The column list is built one column per statement. Each piece ends with a
                    // comma and space, so adding or removing a column means editing just that one
                    // line.
                    string sProviders = "(ID int IDENTITY(1,1), ";
                    sProviders += "ProvidersID int, ";
                    sProviders += "Active bit, ";
                    sProviders += "Title varchar(256), ";
                    sProviders += "FirstName varchar(256), ";
                    sProviders += "Initial varchar(256), ";
                    sProviders += "LastName varchar(256), ";
                    sProviders += "Accreditation varchar(256), ";
                    sProviders += "Address1 varchar(256), ";
                    sProviders += "Address2 varchar(256), ";
                    sProviders += "City varchar(256), ";
                    sProviders += "State varchar(256), ";
                    sProviders += "Zip varchar(256), ";
                    sProviders += "Phone varchar(256), ";
                    sProviders += "Fax varchar(256), ";
                    sProviders += "eMail varchar(256), ";
                    sProviders += "SSN varchar(256), ";
                    sProviders += "TaxID varchar(256), ";
                    sProviders += "GroupNPI varchar(256), ";
                    sProviders += "NPI varchar(256), ";
                    sProviders += "StateLicense varchar(256), ";
                    sProviders += "SpecialtyLicense varchar(256), ";
                    sProviders += "DEA varchar(256), ";
                    sProviders += "MaxCash money, ";
                    sProviders += "AcceptAssignment bit, ";
                    sProviders += "Password varchar(256), ";
                    sProviders += "PracticeType int, ";
                    sProviders += "Permissions varchar(2048), ";
                    // The key clause closes both the column list and the parenthesis opened by the
                    // first piece.
                    sProviders += "PRIMARY KEY (ID))";

                    SqlCommand cmd = new SqlCommand("CREATE TABLE Providers " + sProviders, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }

                if (!da.ContainsKey("Providers"))
                {
                    da.Add("Providers", new SqlDataAdapter("select * from Providers;", dcSqlServer));
                }

                // Providers needs a builder of its own because each builder is tied to the single
                // adapter passed to its constructor.
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Providers"]);
                da["Providers"].InsertCommand = cb.GetInsertCommand();
                da["Providers"].UpdateCommand = cb.GetUpdateCommand();
                da["Providers"].DeleteCommand = cb.GetDeleteCommand();
                // As in the other tables, rows become Unchanged after a successful write, so
                // provider edits are sent once per change.
                da["Providers"].AcceptChangesDuringUpdate = true;
            }
            catch
            {
            }
        }
    }
}
