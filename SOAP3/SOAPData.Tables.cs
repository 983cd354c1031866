/*
 * Makes sure a fixed set of SQL Server tables exists and registers, under each table's name, a
 * data adapter that can read and write that table. Every Init method takes the same path. When
 * sTables does not contain the name, it runs a CREATE TABLE built from its column list on
 * dcSqlServer. It then adds a "select * from" adapter to da if that key is absent, and uses a
 * SqlCommandBuilder to give the adapter insert, update and delete commands. dcSqlServer must
 * already be open whenever a table has to be created, because ExecuteNonQuery needs an open
 * connection. No schema here refers to another table, so the Init methods can run in any order.
 */
using System;
using System.Data.SqlClient;

using System.Windows.Forms;

namespace SOAP3 {
	public partial class SOAPData {

		#region Local functions

        /// <summary>
        /// Creates the Payments table when it is missing and prepares its adapter; every other Init
        /// method here repeats these steps with its own name and columns. Any exception, such as a
        /// failed CREATE TABLE or a schema lookup error, is swallowed by the empty catch, so the
        /// caller gets no signal. If the failure happens after the adapter was added, da keeps an
        /// adapter that may lack some or all of its insert, update and delete commands.
        /// </summary>
        private void InitPayments() {
            try {
                // The name is checked exactly as written. If the table exists in the database but
                // sTables does not report it, CREATE TABLE fails and the catch ends the method
                // before any adapter is set up.
                if (!sTables.Contains("Payments")) {
                    // ID is an identity column that starts at 1 and steps by 1, so the first three
                    // rows inserted get IDs 1, 2 and 3; PaymentID is a separate nullable int that
                    // the server does not fill. PatientID, VisitID, Description and PaymentDate
                    // are NOT NULL, so an adapter Update of a row with DBNull in any of them
                    // throws a SqlException.
                    string sTableCreate = "(ID int IDENTITY(1,1), PaymentID int, " + 
                                            "PatientID int NOT NULL, " +
                                            "VisitID int NOT NULL, " +
                                            "InsuranceCoID int, OfficeID int, " +
                                            "Description varchar(2048) NOT NULL, " +
                                            "PaymentDate datetime NOT NULL, " +
                                            "Amount money, " +
                                            "Amount2 money, " +
                                            "Charge bit, Type int, Reference int, Quantity int, Source varchar(256), Taxable bit, Schedules varchar(256), Deleted bit, " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE Payments " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                // The key check lets repeated calls reuse the existing adapter instead of adding a
                // second entry under the same name. The adapter's select returns every column, and
                // the command builder derives its statements from that result.
                if (!da.ContainsKey("Payments")) {
                    da.Add("Payments", new SqlDataAdapter("select * from Payments;", dcSqlServer)); 
                }
                // The builder reads the schema of the select's result, including the ID primary
                // key; without a key or unique column it could not generate the update and delete
                // commands. A new builder and new commands are created on every call, even when
                // the adapter already existed.
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Payments"]);
                // The generated insert leaves out the identity column ID, so the server assigns
                // it. Update and delete find a row by its original values, so if that row was
                // changed or removed in the database after it was read, Update throws
                // DBConcurrencyException.
                da["Payments"].InsertCommand = cb.GetInsertCommand();
                da["Payments"].UpdateCommand = cb.GetUpdateCommand();
                da["Payments"].DeleteCommand = cb.GetDeleteCommand();
                // With this set, each row that Update writes successfully is accepted at once: its
                // RowState goes back to Unchanged, and a later Update does not send it again.
                da["Payments"].AcceptChangesDuringUpdate = true;
            }
            catch { }
        }

        /// <summary>
        /// Sets up the Insurance table the same way. PaymentDate, CompanyID, Amount and Reference
        /// are all NOT NULL, so a row needs all four before Update succeeds; only InsuranceID,
        /// Deleted and FullyDistributed may stay empty.
        /// </summary>
        private void InitInsurance() {
            try {
                if (!sTables.Contains("Insurance")) {
                    // Money columns such as Amount reach a DataTable as decimal, and bit columns
                    // as bool. A bit left NULL, such as an unset Deleted, reads back as DBNull
                    // rather than false.
                    string sTableCreate = "(ID int IDENTITY(1,1), InsuranceID int, " +
                                            "PaymentDate datetime NOT NULL, CompanyID int NOT NULL, Amount money NOT NULL, Reference int NOT NULL, Deleted bit, FullyDistributed bit, " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE Insurance " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Insurance")) {
                    da.Add("Insurance", new SqlDataAdapter("select * from Insurance;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Insurance"]);
                da["Insurance"].InsertCommand = cb.GetInsertCommand();
                da["Insurance"].UpdateCommand = cb.GetUpdateCommand();
                da["Insurance"].DeleteCommand = cb.GetDeleteCommand();
                da["Insurance"].AcceptChangesDuringUpdate = true;
            }
            catch { }
        }

        /// <summary>
        /// Sets up InsuranceClaims. Besides PaymentDate, PatientID, VisitID, CompanyID and Amount,
        /// both SentOn (stored as varchar text) and Paid are NOT NULL, while Submit and Deleted may
        /// be NULL. A claim row therefore needs SentOn and Paid filled before it can be saved.
        /// </summary>
        private void InitInsuranceClaims() {
            try {
                if (!sTables.Contains("InsuranceClaims")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), InsuranceClaimID int, " +
                                            "PaymentDate datetime NOT NULL, PatientID int NOT NULL, VisitID int NOT NULL, CompanyID int NOT NULL, Amount money NOT NULL, " +
                                            "SentOn varchar(256) NOT NULL, Submit bit, Paid bit NOT NULL, Deleted bit, " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE InsuranceClaims " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("InsuranceClaims")) {
                    da.Add("InsuranceClaims", new SqlDataAdapter("select * from InsuranceClaims;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["InsuranceClaims"]);
                da["InsuranceClaims"].InsertCommand = cb.GetInsertCommand();
                da["InsuranceClaims"].UpdateCommand = cb.GetUpdateCommand();
                da["InsuranceClaims"].DeleteCommand = cb.GetDeleteCommand();
                da["InsuranceClaims"].AcceptChangesDuringUpdate = true;
            }
            catch { }
        }

        /// <summary>
        /// Sets up InsuranceCompany. Name is the only NOT NULL column; address, phone, fax and
        /// PayerID are optional varchar(256), and Qualifier is a text column, so a company row can
        /// be saved with only a Name.
        /// </summary>
        private void InitInsuranceCompany() {
            try {
                if (!sTables.Contains("InsuranceCompany")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), InsuranceCompanyID int, " +
                                            "Name varchar(256) NOT NULL, Address1 varchar(256), Address2 varchar(256), City varchar(256), State varchar(256), Zip varchar(256), Phone varchar(256), Fax varchar(256), " +
                                            "DoNotSubmit bit, Qualifier text, PayerID varchar(256), " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE InsuranceCompany " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("InsuranceCompany")) {
                    da.Add("InsuranceCompany", new SqlDataAdapter("select * from InsuranceCompany;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["InsuranceCompany"]);
                da["InsuranceCompany"].InsertCommand = cb.GetInsertCommand();
                da["InsuranceCompany"].UpdateCommand = cb.GetUpdateCommand();
                da["InsuranceCompany"].DeleteCommand = cb.GetDeleteCommand();
                da["InsuranceCompany"].AcceptChangesDuringUpdate = true;
            }
            catch { }
        }

        /// <summary>
        /// Sets up ProviderInsurance. Here InsuranceID is varchar(256), unlike the int InsuranceID
        /// in the Insurance table, so its values read back as strings. CompanyID is the only
        /// required column.
        /// </summary>
        private void InitProviderInsurance() {
            try {
                if (!sTables.Contains("ProviderInsurance")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), ProviderInsuranceID int, " +
                                            "ProviderID int, InsuranceID varchar(256), CompanyID int NOT NULL, " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE ProviderInsurance " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("ProviderInsurance")) {
                    da.Add("ProviderInsurance", new SqlDataAdapter("select * from ProviderInsurance;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["ProviderInsurance"]);
                da["ProviderInsurance"].InsertCommand = cb.GetInsertCommand();
                da["ProviderInsurance"].UpdateCommand = cb.GetUpdateCommand();
                da["ProviderInsurance"].DeleteCommand = cb.GetDeleteCommand();
                da["ProviderInsurance"].AcceptChangesDuringUpdate = true;
            }
            catch { }
        }

        /// <summary>
        /// Sets up Visits. Only PatientID and VisitDate must be filled; VisitID, CaseID, ProviderID
        /// and the signing columns may stay NULL. VisitDate, LastUpdated, DateOfIllness, SignedDate
        /// and SignOutTime read as DateTime or DBNull, and SentOn is varchar(256), as in
        /// InsuranceClaims.
        /// </summary>
        private void InitVisits() {
            try {
                if (!sTables.Contains("Visits")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), VisitID int, PatientID int NOT NULL, CaseID int, ProviderID int, " +
                                            "VisitDate datetime NOT NULL, LastUpdated datetime, DateOfIllness datetime, InsInfo varchar(256), " +
                                            "SignedDate datetime, SignOutTime datetime, SignedBy int, PatientCode varchar(256), SentOn varchar(256), Deleted bit, VisitType int, " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE Visits " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Visits")) {
                    da.Add("Visits", new SqlDataAdapter("select * from Visits;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Visits"]);
                da["Visits"].InsertCommand = cb.GetInsertCommand();
                da["Visits"].UpdateCommand = cb.GetUpdateCommand();
                da["Visits"].DeleteCommand = cb.GetDeleteCommand();
                da["Visits"].AcceptChangesDuringUpdate = true;
            }
            catch { }
        }

        /// <summary>
        /// Sets up Cases. Its only columns besides ID are an int CaseID and a Description of up to
        /// 2048 characters. Neither is NOT NULL, so an all-empty row can be inserted and gets just
        /// a new ID.
        /// </summary>
        private void InitCases() {
            try {
                if (!sTables.Contains("Cases")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), CaseID int, " +
                                            "Description varchar(2048), " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE Cases " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Cases")) {
                    da.Add("Cases", new SqlDataAdapter("select * from Cases;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Cases"]);
                da["Cases"].InsertCommand = cb.GetInsertCommand();
                da["Cases"].UpdateCommand = cb.GetUpdateCommand();
                da["Cases"].DeleteCommand = cb.GetDeleteCommand();
                da["Cases"].AcceptChangesDuringUpdate = true;
            } catch { }
        }

        /// <summary>
        /// Sets up Demographics, by far the widest table here. PatientID is both NOT NULL and
        /// UNIQUE, so inserting a second row with an existing PatientID fails with a SqlException
        /// during Update. AccountID, FirstName and LastName are also required.
        /// </summary>
        private void InitDemographics() {
            try {
                if (!sTables.Contains("Demographics")) {
                   // EncryptedDOB, EncryptedDateOfAccident and EncryptedInsuredDOB are
                   // varchar(256) columns beside the datetime DOB, DateOfAccident and InsuredDOB
                   // columns. The schema does nothing to keep each pair in step. CoPay, CoIns and
                   // Deductible are money columns read as decimal.
                   string sTableCreate = "(ID int IDENTITY(1,1), PatientID int NOT NULL UNIQUE, AccountID varchar(256) NOT NULL, FirstName varchar(256) NOT NULL, " +
                                        "LastName varchar(256) NOT NULL, Initial varchar(256), Address1 varchar(256), Address2 varchar(256), City varchar(256), " +
                                        "State varchar(256), Zip varchar(64), Country varchar(64), Phone varchar(64), WorkPhone varchar(64), eMail varchar(256), DirecteMail varchar(256), HealthVaultID varchar(256), ComPref varchar(256), DOB datetime, " +
                                        "Race varchar(64), Ethnicity varchar(64), Language varchar(16), " +
                                        "SSN varchar(64), Sex varchar(16), MaritalStatus varchar(16), Attending int, CoPay money, CoIns money, Deductible money, " +
                                        "ManagedInsuranceCo varchar(256), ShortTermInsuranceCo varchar(256), InsuranceCo varchar(256), InsuranceType int, PatientCode varchar(256), PatientStatus varchar(256), OtherInsurance bit, Condition varchar(256), " +
                                        "DateOfAccident datetime, VisitsLeft int, CaseID int, InsuredFirstName varchar(256), InsuredLastName varchar(256), InsuredInitial varchar(256), " +
                                        "InsuredAddress1 varchar(256), InsuredAddress2 varchar(256), InsuredCity varchar(256), InsuredState varchar(256), InsuredZip varchar(64), InsuredPhone varchar(64), " +
                                        "InsuredDOB datetime, InsuredSex varchar(16), InsuredRelationship int, ReferredBy varchar(256), ReferringPhysician varchar(256), MailingInfo varchar(256), " +
                                        "EncryptedDOB varchar(256), EncryptedDateOfAccident varchar(256), EncryptedInsuredDOB varchar(256), EmergencyContact varchar(2048), EmployerContact varchar(2048), " +
                                        "Inactive bit " +
                                        "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE Demographics " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Demographics")) {
                    da.Add("Demographics", new SqlDataAdapter("select * from Demographics;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Demographics"]);
                da["Demographics"].InsertCommand = cb.GetInsertCommand();
                da["Demographics"].UpdateCommand = cb.GetUpdateCommand();
                da["Demographics"].DeleteCommand = cb.GetDeleteCommand();
                da["Demographics"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception ex) { System.Diagnostics.Trace.TraceError("InitDemographics failed: " + ex); }
        }

        /// <summary>
        /// Sets up Subjective. PatientID, VisitID, Description, Location, Frequency, Intensity and
        /// IsFront are all NOT NULL, so a row must set all seven before Update. IsFront is an int
        /// column rather than a bit, so it reads back as an int, not a bool.
        /// </summary>
        private void InitSubjective() {
            try {
                if (!sTables.Contains("Subjective")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), ComplaintID int, PatientID int NOT NULL, VisitID int NOT NULL, Description varchar(2048) NOT NULL, Location varchar(2049) NOT NULL, Frequency int NOT NULL, Intensity int NOT NULL, IsFront int NOT NULL, " +
                                            "Points varchar(2048), Deleted bit, " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE Subjective " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Subjective")) {
                    da.Add("Subjective", new SqlDataAdapter("select * from Subjective;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Subjective"]);
                da["Subjective"].InsertCommand = cb.GetInsertCommand();
                da["Subjective"].UpdateCommand = cb.GetUpdateCommand();
                da["Subjective"].DeleteCommand = cb.GetDeleteCommand();
                da["Subjective"].AcceptChangesDuringUpdate = true;
            } catch { }
        }

        /// <summary>
        /// Sets up Objective. PatientID, VisitID, Description, Type and IsFront are required, and
        /// IsFront is again an int; Side and Areas are optional. Unlike Subjective's ComplaintID,
        /// there is no per-row id column besides the identity ID.
        /// </summary>
        private void InitObjective() {
            try {
                if (!sTables.Contains("Objective")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), PatientID int NOT NULL, VisitID int NOT NULL, Description varchar(2048) NOT NULL, Type int NOT NULL, IsFront int NOT NULL, Side int, Areas varchar(256), Deleted bit, " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE Objective " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Objective")) {
                    da.Add("Objective", new SqlDataAdapter("select * from Objective;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Objective"]);
                da["Objective"].InsertCommand = cb.GetInsertCommand();
                da["Objective"].UpdateCommand = cb.GetUpdateCommand();
                da["Objective"].DeleteCommand = cb.GetDeleteCommand();
                da["Objective"].AcceptChangesDuringUpdate = true;
            } catch { }
        }

        /// <summary>
        /// Sets up Assessment, which needs only PatientID and VisitID. Diagnosis, Phase, Prognosis
        /// and Goals are optional varchar(256), and EquivalentCodes is a text column that reads
        /// into a DataTable as a string.
        /// </summary>
        private void InitAssessment() {
            try {
                if (!sTables.Contains("Assessment")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), PatientID int NOT NULL, VisitID int NOT NULL, Diagnosis varchar(256), Phase varchar(256), Prognosis varchar(256), Goals varchar(256), EquivalentCodes text, Deleted bit, " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE Assessment " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Assessment")) {
                    da.Add("Assessment", new SqlDataAdapter("select * from Assessment;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Assessment"]);
                da["Assessment"].InsertCommand = cb.GetInsertCommand();
                da["Assessment"].UpdateCommand = cb.GetUpdateCommand();
                da["Assessment"].DeleteCommand = cb.GetDeleteCommand();
                da["Assessment"].AcceptChangesDuringUpdate = true;
            } catch { }
        }

        /// <summary>
        /// Sets up Plans, which also needs only PatientID and VisitID. EquivalentCodes, DiagPtrs
        /// and Exercises are text columns, while Treatment, Units, Frequence and FunctionalGoals
        /// are varchar(256). Both kinds read into a DataTable as strings.
        /// </summary>
        private void InitPlans() {
            try {
                if (!sTables.Contains("Plans")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), PatientID int NOT NULL, VisitID int NOT NULL, Treatment varchar(256), Units varchar(256), Frequence varchar(256), FunctionalGoals varchar(256), EquivalentCodes text, DiagPtrs text, Exercises text, Deleted bit, " +
                                             "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE Plans " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Plans")) {
                    da.Add("Plans", new SqlDataAdapter("select * from Plans;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Plans"]);
                da["Plans"].InsertCommand = cb.GetInsertCommand();
                da["Plans"].UpdateCommand = cb.GetUpdateCommand();
                da["Plans"].DeleteCommand = cb.GetDeleteCommand();
                da["Plans"].AcceptChangesDuringUpdate = true;
            } catch { }
        }

        /// <summary>
        /// Sets up Diagnosis. No column is NOT NULL or UNIQUE, so the table accepts duplicate ICD9,
        /// ICD10, Snomed or DiagnosisText values; rows are told apart only by ID. Areas allows up
        /// to 512 characters, the other strings 256.
        /// </summary>
        private void InitDiagnosis() {
            try {
                if (!sTables.Contains("Diagnosis")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), DiagnosisID int, Areas varchar(512), DiagnosisText varchar(256), ICD9 varchar(256), ICD10 varchar(256), EquivalentCode varchar(256), Modifier varchar(256), " +
                                            "Snomed varchar(256), Type varchar(256), " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE Diagnosis " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Diagnosis")) {
                    da.Add("Diagnosis", new SqlDataAdapter("select * from Diagnosis;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Diagnosis"]);
                da["Diagnosis"].InsertCommand = cb.GetInsertCommand();
                da["Diagnosis"].UpdateCommand = cb.GetUpdateCommand();
                da["Diagnosis"].DeleteCommand = cb.GetDeleteCommand();
                da["Diagnosis"].AcceptChangesDuringUpdate = true;
            } catch { }
        }

        /// <summary>
        /// Sets up Treatment. Price and CashPrice are money columns read as decimal, NumAreas and
        /// Weight are ints, and IsDurableProduct is a nullable bit.
        /// </summary>
        private void InitTreatment() {
            try {
                if (!sTables.Contains("Treatment")) {
                    // SQL Server converts the string 'True' to 1 for a bit column, so IsTreatment
                    // defaults to 1, but only for an INSERT that leaves that column out.
                    string sTableCreate = "(ID int IDENTITY(1,1), TreatmentID int, TreatmentText varchar(256), CPT varchar(256), Modifier varchar(256), EquivalentCode varchar(256), Snomed varchar(256), " +
                                            "Type varchar(256), NumAreas int, Weight int, Price money, CashPrice money, IsTreatment bit DEFAULT 'True', IsDurableProduct bit, " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE Treatment " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Treatment")) {
                    da.Add("Treatment", new SqlDataAdapter("select * from Treatment;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Treatment"]);
                da["Treatment"].InsertCommand = cb.GetInsertCommand();
                da["Treatment"].UpdateCommand = cb.GetUpdateCommand();
                da["Treatment"].DeleteCommand = cb.GetDeleteCommand();
                da["Treatment"].AcceptChangesDuringUpdate = true;
            } catch { }
        }

        /// <summary>
        /// Sets up Schedules. Each row holds a TreatmentID, an InsuranceCompanyID, a Covered money
        /// amount and the Excluded and BillToPatient flags. None of these is NOT NULL or UNIQUE, so
        /// the table allows several rows for the same treatment and company pair.
        /// </summary>
        private void InitSchedules() {
            try {
                if (!sTables.Contains("Schedules")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), SchedulesID int, TreatmentID int, InsuranceCompanyID int, Covered money, Excluded bit, BillToPatient bit, " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE Schedules " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Schedules")) {
                    da.Add("Schedules", new SqlDataAdapter("select * from Schedules;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Schedules"]);
                da["Schedules"].InsertCommand = cb.GetInsertCommand();
                da["Schedules"].UpdateCommand = cb.GetUpdateCommand();
                da["Schedules"].DeleteCommand = cb.GetDeleteCommand();
                da["Schedules"].AcceptChangesDuringUpdate = true;
            } catch { }
        }
        
        /// <summary>
        /// Sets up Lists with three optional varchar(256) columns: Type, Item and Code. Nothing is
        /// unique, so identical rows are allowed and only ID tells them apart.
        /// </summary>
        private void InitLists() {
            try {
                if (!sTables.Contains("Lists")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), Type varchar(256), Item varchar(256), Code varchar(256), " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE Lists " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Lists")) {
                    da.Add("Lists", new SqlDataAdapter("select * from Lists;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Lists"]);
                da["Lists"].InsertCommand = cb.GetInsertCommand();
                da["Lists"].UpdateCommand = cb.GetUpdateCommand();
                da["Lists"].DeleteCommand = cb.GetDeleteCommand();
                da["Lists"].AcceptChangesDuringUpdate = true;
            } catch { }
        }

        /// <summary>
        /// Sets up Muscles with two optional strings, Area and Muscle. The same Area may appear on
        /// any number of rows, because no column is UNIQUE.
        /// </summary>
        private void InitMuscles() {
            try {
                if (!sTables.Contains("Muscles")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), Area varchar(256), Muscle varchar(256), " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE Muscles " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Muscles")) {
                    da.Add("Muscles", new SqlDataAdapter("select * from Muscles;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Muscles"]);
                da["Muscles"].InsertCommand = cb.GetInsertCommand();
                da["Muscles"].UpdateCommand = cb.GetUpdateCommand();
                da["Muscles"].DeleteCommand = cb.GetDeleteCommand();
                da["Muscles"].AcceptChangesDuringUpdate = true;
            } catch { }
        }

        /// <summary>
        /// Sets up OfficeData. Active is a nullable bit, so a row can hold true, false or DBNull,
        /// and the schema does not limit how many rows are active at once.
        /// </summary>
        private void InitOfficeData() {
            try {
                if (!sTables.Contains("OfficeData")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), OfficeDataID int, Name varchar(256), Address1 varchar(256), Address2 varchar(256), City varchar(256), State varchar(256), " +
                                            "Zip varchar(64), Country varchar(256), Phone varchar(64), Fax varchar(64), Active bit, " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE OfficeData " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("OfficeData")) {
                    da.Add("OfficeData", new SqlDataAdapter("select * from OfficeData;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["OfficeData"]);
                da["OfficeData"].InsertCommand = cb.GetInsertCommand();
                da["OfficeData"].UpdateCommand = cb.GetUpdateCommand();
                da["OfficeData"].DeleteCommand = cb.GetDeleteCommand();
                da["OfficeData"].AcceptChangesDuringUpdate = true;
            } catch { }
        }

        /// <summary>
        /// Sets up AdditionalCharges. Its type names are written in mixed case (Text, Money), which
        /// SQL Server accepts. Description and Type are text columns and Price is money read as
        /// decimal, all nullable.
        /// </summary>
        private void InitAdditionalCharges() {
            try {
                if (!sTables.Contains("AdditionalCharges")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), Description Text, Price Money, Type Text, " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE AdditionalCharges " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("AdditionalCharges")) {
                    da.Add("AdditionalCharges", new SqlDataAdapter("select * from AdditionalCharges;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["AdditionalCharges"]);
                da["AdditionalCharges"].InsertCommand = cb.GetInsertCommand();
                da["AdditionalCharges"].UpdateCommand = cb.GetUpdateCommand();
                da["AdditionalCharges"].DeleteCommand = cb.GetDeleteCommand();
                da["AdditionalCharges"].AcceptChangesDuringUpdate = true;
            } catch { }
        }

        /// <summary>
        /// Sets up UserNames with PatientID, UserName, Password and ClientSince, all nullable.
        /// UserName has no UNIQUE constraint, so the table accepts the same name more than once.
        /// </summary>
        private void InitUserNames() {
            try {
                if (!sTables.Contains("UserNames")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), PatientID int, UserName varchar(256), Password varchar(256), ClientSince datetime, " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE UserNames " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("UserNames")) {
                    da.Add("UserNames", new SqlDataAdapter("select * from UserNames;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["UserNames"]);
                da["UserNames"].InsertCommand = cb.GetInsertCommand();
                da["UserNames"].UpdateCommand = cb.GetUpdateCommand();
                da["UserNames"].DeleteCommand = cb.GetDeleteCommand();
                da["UserNames"].AcceptChangesDuringUpdate = true;
            } catch { }
        }

        /// <summary>
        /// Sets up UserNotes. Comment is varchar(MAX), so unlike the 256 and 2048 limits elsewhere
        /// it can hold up to about 2 GB of text. ShowAlert and Status are strings, and IsOrder, New
        /// and Deleted are nullable bits.
        /// </summary>
        private void InitUserNotes() {
            try {
                if (!sTables.Contains("UserNotes")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), NoteID int, ImageID int, PatientID int, VisitID int, CommentDate datetime, Comment varchar(MAX), ShowAlert varchar(256), Status varchar(256), Type int, IsOrder bit, New bit, Deleted bit, " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE UserNotes " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("UserNotes")) {
                    da.Add("UserNotes", new SqlDataAdapter("select * from UserNotes;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["UserNotes"]);
                da["UserNotes"].InsertCommand = cb.GetInsertCommand();
                da["UserNotes"].UpdateCommand = cb.GetUpdateCommand();
                da["UserNotes"].DeleteCommand = cb.GetDeleteCommand();
                da["UserNotes"].AcceptChangesDuringUpdate = true;
            } catch { }
        }

        /// <summary>
        /// Sets up UserDocuments. Filename is varchar(256) and no column holds binary data, so this
        /// table stores only text and numbers about a document, never its bytes.
        /// </summary>
        private void InitUserDocuments() {
            try {
                if (!sTables.Contains("UserDocuments")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), PatientID int, VisitID int, ScanDate datetime, Filename varchar(256), Description varchar(2048), Type int, " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE UserDocuments " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("UserDocuments")) {
                    da.Add("UserDocuments", new SqlDataAdapter("select * from UserDocuments;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["UserDocuments"]);
                da["UserDocuments"].InsertCommand = cb.GetInsertCommand();
                da["UserDocuments"].UpdateCommand = cb.GetUpdateCommand();
                da["UserDocuments"].DeleteCommand = cb.GetDeleteCommand();
                da["UserDocuments"].AcceptChangesDuringUpdate = true;
            } catch { }
        }

		/// <summary>
		/// Sets up Appointments. Unlike most Init methods here, it is public, so code outside
		/// SOAPData can call it; a repeated call only rebuilds the adapter's commands. StartDate
		/// and EndDate are both nullable, and the schema does not check that EndDate follows
		/// StartDate.
		/// </summary>
		public void InitAppointments() {
            try {
                if (!sTables.Contains("Appointments")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), AppointmentID int, PatientID int, ProviderID int, Description varchar(2048), StartDate datetime, EndDate datetime, Category varchar(256), Comments varchar(256), Reminder bit, " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE Appointments " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Appointments")) {
                    da.Add("Appointments", new SqlDataAdapter("select * from Appointments;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Appointments"]);
                da["Appointments"].InsertCommand = cb.GetInsertCommand();
                da["Appointments"].UpdateCommand = cb.GetUpdateCommand();
                da["Appointments"].DeleteCommand = cb.GetDeleteCommand();
                da["Appointments"].AcceptChangesDuringUpdate = true;
            } catch { }
		}

        /// <summary>
        /// Also public. AppointmentCategory is UNIQUE, so each category has at most one row; a
        /// second row for the same category fails on Update, and SQL Server allows only one NULL in
        /// that column. Red, Green and Blue are plain ints with no range limit in the schema.
        /// </summary>
        public void InitAppointmentColors() {
            try {
                if (!sTables.Contains("AppointmentColors")) {
                    string sTableCreate = "(ID int IDENTITY(1,1), AppointmentCategory int UNIQUE, Description text, Red int, Green int, Blue int, " +
                                            "PRIMARY KEY (ID))";
                    SqlCommand dcmd = new SqlCommand("CREATE TABLE AppointmentColors " + sTableCreate, dcSqlServer);
                    dcmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("AppointmentColors")) {
                    da.Add("AppointmentColors", new SqlDataAdapter("select * from AppointmentColors;", dcSqlServer)); 
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["AppointmentColors"]);
                da["AppointmentColors"].InsertCommand = cb.GetInsertCommand();
                da["AppointmentColors"].UpdateCommand = cb.GetUpdateCommand();
                da["AppointmentColors"].DeleteCommand = cb.GetDeleteCommand();
                da["AppointmentColors"].AcceptChangesDuringUpdate = true;
            } catch { }
        }
		#endregion 
	}

}
