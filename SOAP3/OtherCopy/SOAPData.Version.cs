/*
 * Brings the database schema and some stored data in line with this build, and decides access by
 * permission level. CheckVersion records the running assembly version in a per-user file and warns
 * when an older build follows a newer one. It reads the schema version from the Version table to
 * run the stepwise upgrades, adds missing columns tracked in the lTableFields cache, calls
 * CheckCodes and CheckSpelling, then re-encodes Permissions values that fail to decode.
 * CheckPermissions caches one decoded permission string in msPer, compares a one-digit level per
 * named entry and falls back to time-limited EmergencyAccess grants, which CheckEmergencyAccess
 * tests on their own.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Data.OleDb;
using System.IO;
using System.Reflection;
using DataReaderClass;

namespace SOAP3
{
    public partial class SOAPData
    {
        /// <summary>
        /// Returns false only when a call to UpdateToVersion1_0_0_4 from the switch reports
        /// failure. Every other path returns true, including one where the catch below handled an
        /// error, and each such path first runs the permissions repair. Every ALTER is gated on
        /// lTableFields, so that cache must already hold the table and column names before this is
        /// called.
        /// </summary>
        public bool CheckVersion()
        {
            // The try covers the version file, the stepwise upgrades, the column additions,
            // CheckCodes and CheckSpelling. An exception in any of them skips the rest of that
            // sequence and goes to the catch, and the permissions repair after it still runs.
            try
            {
                // Set only when the running build is older than the recorded one. It drives the
                // warning below and nothing else in this method.
                bool bUpdatorRestart = false;
                // This is the running assembly's four-part version. It is compared numerically
                // with the last version run on this machine for this user.
                string sVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                // LocalUserAppDataPath ends in a folder named for the product version. Taking its
                // parent puts the Log_ folder where every build of this executable finds the same
                // file, which is what lets one build see the version another build wrote.
                string sCheckVersionDir = Path.Combine(Path.GetDirectoryName(Application.LocalUserAppDataPath), "Log_" + Path.GetFileNameWithoutExtension(Application.ExecutablePath));
                if (!Directory.Exists(sCheckVersionDir))
                {
                    // The folder is created before the read so that the write further down always
                    // has somewhere to go.
                    Directory.CreateDirectory(sCheckVersionDir); 
                }
                //Check latest version
                if (File.Exists(Path.Combine(sCheckVersionDir, "LastVersionRun")))
                {
                     // Only the first line is used. An empty file makes ReadLine return null and
                     // skips the comparison. A first line that is not a valid version string makes
                     // new Version throw, which goes to the catch.
                     StreamReader sr = new StreamReader(Path.Combine(sCheckVersionDir, "LastVersionRun"));
                     string sLastVersion = sr.ReadLine();
                     sr.Close();
                     if (sLastVersion != null)
                     {
                         Version vCurVersion = new Version(sVersion);
                         Version vLastVersion = new Version(sLastVersion);
                         if (vCurVersion.CompareTo(vLastVersion) < 0)
                         {
                             bUpdatorRestart = true;
                         }
                         if (bUpdatorRestart)
                         {
                             // The warning only informs. The method goes on with the file update
                             // and the upgrades whichever button is pressed.
                             MessageBox.Show("You are using an older version than the last one you ran", "WARNING", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                         }
                     }
                }

                if (!Directory.Exists(sCheckVersionDir))
                {
                    Directory.CreateDirectory(sCheckVersionDir);
                }
                // The file is rewritten with the current version even after the warning. A second
                // run of the same older build therefore shows no warning.
                StreamWriter sw = new StreamWriter(Path.Combine(sCheckVersionDir, "LastVersionRun"));
                sw.WriteLine(sVersion);
                sw.Close();
 
                // sVersion is reused here for the schema version stored in the database, not the
                // assembly version. It stays empty when the Version table returns no row.
                sVersion = "";
                String sCommand = "SELECT VersionNum FROM Version";
                // Both upgrade methods insert a new Version row rather than changing one, and the
                // query has no ORDER BY, so several rows can be present. The value used is
                // whichever row dr.LastLine selects.
                String sResponse = GetDataRow(sCommand);
                DataReader dr = new DataReader(sResponse);
                if (dr.LastLine() != null)
                {
                    sVersion = dr["VersionNum"];
                }
                switch (sVersion)
                {
                    // An empty value, meaning no Version row, skips the stepwise upgrades. The
                    // column checks below still run.
                    case "":
                        break;
                    case "1.0.0.0":
                        UpdateToVersion1_0_0_2();
                        if (!UpdateToVersion1_0_0_4(@"1.0.0.2"))
                            return false;
                        break;
                    case "1.0.0.2":
                    case "1.0.0.3":
                        if (!UpdateToVersion1_0_0_4(sVersion))
                            return false;
                        break;
                    case "1.0.0.4":
                            if (!lTableFields[@"InsuranceClaims"].Contains(@"PatientInsuranceID"))
                            {
                                UpdateToVersion1_0_0_4(sVersion);
                            }
                        break;
                }

                // Each block below adds one column only if the table is known and the column is
                // not yet listed in lTableFields. The cache is updated straight after each ALTER
                // so later checks in the same run do not add the column twice.
                if (lTableFields.ContainsKey("Images"))
                {
                    if (!lTableFields["Images"].Contains("DocType"))
                    {
                        // Added without NOT NULL or a DEFAULT, so SQL Server leaves the new column
                        // NULL in every existing row. The same holds for each ALTER below, except
                        // IsTreatment.
                        sCommand = "ALTER TABLE Images ADD DocType text;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Images"].Add("DocType");
                    }
                }

                if (lTableFields.ContainsKey("InfoButton"))
                {
                    if (!lTableFields["InfoButton"].Contains("SearchType"))
                    {
                        sCommand = "ALTER TABLE InfoButton ADD SearchType text;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["InfoButton"].Add("SearchType");
                    }
                }

                // Each column has its own ContainsKey check, even when the table was checked just
                // above, so any single block can be moved or removed without affecting the others.
                if (lTableFields.ContainsKey("Plans"))
                {
                    if (!lTableFields["Plans"].Contains("EquivalentCodes"))
                    {
                        sCommand = "ALTER TABLE Plans ADD EquivalentCodes text;";
                        ExecuteDataCommand(sCommand);
                        // bVersionRestart is not declared in this method, so the value outlives
                        // the call. This method only ever sets it to true. It never reads it or
                        // clears it.
                        lTableFields["Plans"].Add("EquivalentCodes");
                        // bVersionRestart is set for most added columns. The DocType, SearchType,
                        // CoIns and Active additions leave it unchanged.
                        bVersionRestart = true;
                    }
                }

                if (lTableFields.ContainsKey("Plans"))
                {
                    if (!lTableFields["Plans"].Contains("DiagPtrs"))
                    {
                        sCommand = "ALTER TABLE Plans ADD DiagPtrs text;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Plans"].Add("DiagPtrs");
                        bVersionRestart = true;
                    }
                }

                if (lTableFields.ContainsKey("Assessment"))
                {
                    if (!lTableFields["Assessment"].Contains("EquivalentCodes"))
                    {
                        sCommand = "ALTER TABLE Assessment ADD EquivalentCodes text;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Assessment"].Add("EquivalentCodes");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("Assessment"))
                {
                    if (!lTableFields["Assessment"].Contains("Deleted"))
                    {
                        // Existing rows get NULL in Deleted, not false. Only rows written later
                        // can carry an explicit value.
                        sCommand = "ALTER TABLE Assessment ADD Deleted bit;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Assessment"].Add("Deleted");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("ExamDetails"))
                {
                    if (!lTableFields["ExamDetails"].Contains("ExamID"))
                    {
                        sCommand = "ALTER TABLE ExamDetails ADD ExamID int;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["ExamDetails"].Add("ExamID");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("ExamDetails"))
                {
                    if (!lTableFields["ExamDetails"].Contains("Description"))
                    {
                        sCommand = "ALTER TABLE ExamDetails ADD Description varchar(2048);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["ExamDetails"].Add("Description");
                        bVersionRestart = true;
                    }
                }

                // This duplicates the addition done in UpdateToVersion1_0_0_4. That method adds
                // the name to lTableFields, so this block does nothing after it has run, and it
                // covers databases that skipped that step.
                if (lTableFields.ContainsKey("InsuranceClaims"))
                {
                    if (!lTableFields["InsuranceClaims"].Contains("PatientInsuranceID"))
                    {
                        sCommand = "ALTER TABLE InsuranceClaims ADD PatientInsuranceID varchar(256);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["InsuranceClaims"].Add("PatientInsuranceID");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("Demographics"))
                {
                    if (!lTableFields["Demographics"].Contains("CoIns"))
                    {
                        sCommand = "ALTER TABLE Demographics ADD CoIns money;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Demographics"].Add("CoIns");
                    }
                }
                if (lTableFields.ContainsKey("Demographics"))
                {
                    if (!lTableFields["Demographics"].Contains("EmergencyContact"))
                    {
                        sCommand = "ALTER TABLE Demographics ADD EmergencyContact varchar(2048);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Demographics"].Add("EmergencyContact");
                        bVersionRestart = true;
                    }
                }

                if (lTableFields.ContainsKey("Demographics"))
                {
                    if (!lTableFields["Demographics"].Contains("EmployerContact"))
                    {
                        sCommand = "ALTER TABLE Demographics ADD EmployerContact varchar(2048);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Demographics"].Add("EmployerContact");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("Demographics"))
                {
                    if (!lTableFields["Demographics"].Contains("Race"))
                    {
                        sCommand = "ALTER TABLE Demographics ADD Race varchar(64);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Demographics"].Add("Race");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("Demographics"))
                {
                    if (!lTableFields["Demographics"].Contains("Ethnicity"))
                    {
                        sCommand = "ALTER TABLE Demographics ADD Ethnicity varchar(64);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Demographics"].Add("Ethnicity");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("Demographics"))
                {
                    if (!lTableFields["Demographics"].Contains("Language"))
                    {
                        // SQL Server rejects a value longer than the declared size with a
                        // truncation error. Language allows only 16 characters, against 64 for
                        // Race, Ethnicity and Country.
                        sCommand = "ALTER TABLE Demographics ADD Language varchar(16);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Demographics"].Add("Language");
                        bVersionRestart = true;
                    }
                }

                if (lTableFields.ContainsKey("Demographics"))
                {
                    if (!lTableFields["Demographics"].Contains("Country"))
                    {
                        sCommand = "ALTER TABLE Demographics ADD Country varchar(64);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Demographics"].Add("Country");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("Demographics"))
                {
                    if (!lTableFields["Demographics"].Contains("DirecteMail"))
                    {
                        sCommand = "ALTER TABLE Demographics ADD DirecteMail varchar(256);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Demographics"].Add("DirecteMail");
                        bVersionRestart = true;
                    }
                }

                if (lTableFields.ContainsKey("Demographics"))
                {
                    if (!lTableFields["Demographics"].Contains("HealthVaultID"))
                    {
                        sCommand = "ALTER TABLE Demographics ADD HealthVaultID varchar(256);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Demographics"].Add("HealthVaultID");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("Demographics"))
                {
                    if (!lTableFields["Demographics"].Contains("ManagedInsuranceCo"))
                    {
                        sCommand = "ALTER TABLE Demographics ADD ManagedInsuranceCo varchar(256);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Demographics"].Add("ManagedInsuranceCo");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("Demographics"))
                {
                    if (!lTableFields["Demographics"].Contains("ShortTermInsuranceCo"))
                    {
                        sCommand = "ALTER TABLE Demographics ADD ShortTermInsuranceCo varchar(256);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Demographics"].Add("ShortTermInsuranceCo");
                        bVersionRestart = true;
                    }
                }

                if (lTableFields.ContainsKey("OfficeData"))
                {
                    if (!lTableFields["OfficeData"].Contains("Country"))
                    {
                        sCommand = "ALTER TABLE OfficeData ADD Country varchar(64);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["OfficeData"].Add("Country");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("OfficeData"))
                {
                    if (!lTableFields["OfficeData"].Contains("Active"))
                    {
                        sCommand = "ALTER TABLE OfficeData ADD Active bit;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["OfficeData"].Add("Active");
                    }

                }

                if (lTableFields.ContainsKey("UserNotes"))
                {
                    if (!lTableFields["UserNotes"].Contains("ShowAlert"))
                    {
                        sCommand = "ALTER TABLE UserNotes ADD ShowAlert varchar(256);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["UserNotes"].Add("ShowAlert");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("UserNotes"))
                {
                    if (!lTableFields["UserNotes"].Contains("NoteID"))
                    {
                        sCommand = "ALTER TABLE UserNotes ADD NoteID int;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["UserNotes"].Add("NoteID");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("UserNotes"))
                {
                    if (!lTableFields["UserNotes"].Contains("Status"))
                    {
                        sCommand = "ALTER TABLE UserNotes ADD Status varchar(256);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["UserNotes"].Add("Status");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("UserNotes"))
                {
                    if (!lTableFields["UserNotes"].Contains("ImageID"))
                    {
                        sCommand = "ALTER TABLE UserNotes ADD ImageID int;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["UserNotes"].Add("ImageID");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("UserNotes"))
                {
                    if (!lTableFields["UserNotes"].Contains("IsOrder"))
                    {
                        sCommand = "ALTER TABLE UserNotes ADD IsOrder bit;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["UserNotes"].Add("IsOrder");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("Images"))
                {
                    if (!lTableFields["Images"].Contains("ImageNotes"))
                    {
                        sCommand = "ALTER TABLE Images ADD ImageNotes varchar(2048);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Images"].Add("ImageNotes");
                        bVersionRestart = true;
                    }
                }

                if (lTableFields.ContainsKey("Diagnosis"))
                {
                    if (!lTableFields["Diagnosis"].Contains("Deleted"))
                    {
                        sCommand = "ALTER TABLE Diagnosis ADD Deleted bit;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Diagnosis"].Add("Deleted");
                        bVersionRestart = true;
                    }
                }

                if (lTableFields.ContainsKey("Diagnosis"))
                {
                    if (!lTableFields["Diagnosis"].Contains("Snomed"))
                    {
                        sCommand = "ALTER TABLE Diagnosis ADD Snomed varchar(256);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Diagnosis"].Add("Snomed");
                        bVersionRestart = true;
                    }
                }

                if (lTableFields.ContainsKey("Diagnosis"))
                {
                    if (!lTableFields["Diagnosis"].Contains("ICD10"))
                    {
                        sCommand = "ALTER TABLE Diagnosis ADD ICD10 varchar(256);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Diagnosis"].Add("ICD10");
                        bVersionRestart = true;
                    }
                }

                if (lTableFields.ContainsKey("Treatment"))
                {
                    if (!lTableFields["Treatment"].Contains("Snomed"))
                    {
                        sCommand = "ALTER TABLE Treatment ADD Snomed varchar(256);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Treatment"].Add("Snomed");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("Treatment"))
                {
                    if (!lTableFields["Treatment"].Contains("IsTreatment"))
                    {
                        // Rows that already exist take the default, so current treatments read as
                        // IsTreatment true after the upgrade.
                        sCommand = "ALTER TABLE Treatment ADD IsTreatment bit DEFAULT 'True';";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Treatment"].Add("IsTreatment");
                        bVersionRestart = true;
                    }
                }

                if (lTableFields.ContainsKey("Treatment"))
                {
                    if (!lTableFields["Treatment"].Contains("IsDurableProduct"))
                    {
                        sCommand = "ALTER TABLE Treatment ADD IsDurableProduct bit;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Treatment"].Add("IsDurableProduct");
                        bVersionRestart = true;
                    }
                }

                // From here on, several columns of one table share a single ContainsKey check. The
                // per-column Contains tests inside still keep each ALTER to its first run.
                if (lTableFields.ContainsKey("AutoAlerts"))
                {
                    if (!lTableFields["AutoAlerts"].Contains("CDS"))
                    {
                        sCommand = "ALTER TABLE AutoAlerts ADD CDS int;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["AutoAlerts"].Add("CDS");
                        bVersionRestart = true;
                    }

                    if (!lTableFields["AutoAlerts"].Contains("Reference"))
                    {
                        sCommand = "ALTER TABLE AutoAlerts ADD Reference varchar(256);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["AutoAlerts"].Add("Reference");
                        bVersionRestart = true;
                    }
                    if (!lTableFields["AutoAlerts"].Contains("Biblio"))
                    {
                        sCommand = "ALTER TABLE AutoAlerts ADD Biblio varchar(256);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["AutoAlerts"].Add("Biblio");
                        bVersionRestart = true;
                    }
                    if (!lTableFields["AutoAlerts"].Contains("Author"))
                    {
                        // Author is declared as text, unlike the varchar(256) columns Reference
                        // and Biblio beside it.
                        sCommand = "ALTER TABLE AutoAlerts ADD Author text;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["AutoAlerts"].Add("Author");
                        bVersionRestart = true;
                    }
                    if (!lTableFields["AutoAlerts"].Contains("Extended"))
                    {
                        sCommand = "ALTER TABLE AutoAlerts ADD Extended int;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["AutoAlerts"].Add("Extended");
                        bVersionRestart = true;
                    }
                }

                // The three columns are independent. A database that already has MedOrder still
                // gets RXCUI and VisitID when they are missing.
                if (lTableFields.ContainsKey("CurrentMedsAndAllergies"))
                {
                    if (!lTableFields["CurrentMedsAndAllergies"].Contains("MedOrder"))
                    {
                        sCommand = "ALTER TABLE CurrentMedsAndAllergies ADD MedOrder bit;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["CurrentMedsAndAllergies"].Add("MedOrder");
                        bVersionRestart = true;
                    }
                    if (!lTableFields["CurrentMedsAndAllergies"].Contains("RXCUI"))
                    {
                        sCommand = "ALTER TABLE CurrentMedsAndAllergies ADD RXCUI text;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["CurrentMedsAndAllergies"].Add("RXCUI");
                        bVersionRestart = true;
                    }
                    if (!lTableFields["CurrentMedsAndAllergies"].Contains("VisitID"))
                    {
                        sCommand = "ALTER TABLE CurrentMedsAndAllergies ADD VisitID int;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["CurrentMedsAndAllergies"].Add("VisitID");
                        bVersionRestart = true;
                    }
                    
                }

                if (lTableFields.ContainsKey("CurrentProblems"))
                {
                    if (!lTableFields["CurrentProblems"].Contains("VisitID"))
                    {
                        sCommand = "ALTER TABLE CurrentProblems ADD VisitID int;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["CurrentProblems"].Add("VisitID");
                        bVersionRestart = true;
                    }
                }
                // Snomed is varchar(64) here, while the Snomed columns added to Diagnosis and
                // Treatment are varchar(256).
                if (lTableFields.ContainsKey("History"))
                {
                    if (!lTableFields["History"].Contains("Snomed"))
                    {
                        sCommand = "ALTER TABLE History ADD Snomed varchar(64);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["History"].Add("Snomed");
                        bVersionRestart = true;
                    }
                    if (!lTableFields["History"].Contains("AccessDate"))
                    {
                        sCommand = "ALTER TABLE History ADD AccessDate datetime;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["History"].Add("AccessDate");
                        bVersionRestart = true;
                    }
                }

                if (lTableFields.ContainsKey("Demographics"))
                {
                    if (!lTableFields["Demographics"].Contains("ComPref"))
                    {
                        sCommand = "ALTER TABLE Demographics ADD ComPref varchar(256);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Demographics"].Add("ComPref");
                        bVersionRestart = true;
                    }
                }

                if (lTableFields.ContainsKey("Providers"))
                {
                    if (!lTableFields["Providers"].Contains("PracticeType"))
                    {
                        sCommand = "ALTER TABLE Providers ADD PracticeType int;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Providers"].Add("PracticeType");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("InsuranceCompany"))
                {
                    if (!lTableFields["InsuranceCompany"].Contains("DoNotSubmit"))
                    {
                        sCommand = "ALTER TABLE InsuranceCompany ADD DoNotSubmit bit;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["InsuranceCompany"].Add("DoNotSubmit");
                        bVersionRestart = true;
                    }
                    if (!lTableFields["InsuranceCompany"].Contains("Qualifier"))
                    {
                        sCommand = "ALTER TABLE InsuranceCompany ADD Qualifier text;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["InsuranceCompany"].Add("Qualifier");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("Payments"))
                {
                    if (!lTableFields["Payments"].Contains("Taxable"))
                    {
                        sCommand = "ALTER TABLE Payments ADD Taxable bit;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Payments"].Add("Taxable");
                        bVersionRestart = true;
                    }
                    if (!lTableFields["Payments"].Contains("Schedules"))
                    {
                        sCommand = "ALTER TABLE Payments ADD Schedules varchar(256);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Payments"].Add("Schedules");
                        bVersionRestart = true;
                    }
                }
                if (lTableFields.ContainsKey("Plans"))
                {
                    if (!lTableFields["Plans"].Contains("Exercises"))
                    {
                        sCommand = "ALTER TABLE Plans ADD Exercises text;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Plans"].Add("Exercises");
                        bVersionRestart = true;
                    }
                }
                // The Visits columns follow the same pattern. SignOutTime is datetime, so it stays
                // NULL for visits recorded before the change.
                if (lTableFields.ContainsKey("Visits"))
                {
                    if (!lTableFields["Visits"].Contains("InsInfo"))
                    {
                        sCommand = "ALTER TABLE Visits ADD InsInfo varchar(256);";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Visits"].Add("InsInfo");
                        bVersionRestart = true;
                    }
                    if (!lTableFields["Visits"].Contains("SignOutTime"))
                    {
                        sCommand = "ALTER TABLE Visits ADD SignOutTime datetime;";
                        ExecuteDataCommand(sCommand);
                        lTableFields["Visits"].Add("SignOutTime");
                        bVersionRestart = true;
                    }
                }
                // Language codes are loaded and text corrections are run only after the schema
                // changes above have succeeded. An exception earlier skips both.
                CheckCodes();
                // CheckCodes and CheckSpelling touch different tables. Their order matters only in
                // that an exception in CheckCodes stops CheckSpelling from running.
                CheckSpelling();

             }
            catch (Exception x)
            {
                try
                {
                    // This re-reads the Version table only to test whether the database is
                    // reachable. If that second query also throws, the message shows both errors;
                    // otherwise the original error is shown.
                    String sVersion = "";
                    String sCommand = "SELECT VersionNum FROM Version";
                    String sResponse = GetDataRow(sCommand);
                    DataReader dr = new DataReader(sResponse);
                    if (dr.LastLine() != null)
                    {
                        sVersion = dr["VersionNum"];
                    }
                    // Only the message text of the original exception is shown. Its type and stack
                    // trace are not kept.
                    MessageBox.Show(x.Message);
                }
                catch (Exception ex)
                {
                    // The reachability error comes first, then a blank line, then the original
                    // error.
                    MessageBox.Show(ex.Message + "\n\n" + x.Message);
                }
            }

            // Every user's stored Permissions value is tested. A value that makes
            // ConvertFromString throw is read again with the alternate flag, re-encoded with
            // ConvertToString and written back, so later CheckPermissions calls can decode it.
            String sCheckPerm = BuildSelectString("UserID, Permissions", "Users");
            // This query and the loops below sit outside the try, so any exception here leaves
            // CheckVersion instead of being shown in a message box.
            String checkPerm = GetDataRow(sCheckPerm);
            DataReader drCheckPerm = new DataReader(checkPerm);

            while (drCheckPerm.ReadLine() != null)
            {
                try
                {
                    // The decoded value is thrown away. The call is made only to find out whether
                    // it throws.
                    ConvertFromString(drCheckPerm["Permissions"]);
                }
                catch
                {
                    // The true argument selects the alternate decoding. If that also throws, the
                    // exception is not caught in this method.
                    String x = ConvertFromString(drCheckPerm["Permissions"], true);
                    x = ConvertToString(x);
                    Dictionary<string, string> lFields = new Dictionary<string, string>();
                    lFields.Add("Permissions", x);
                    // One UPDATE is built per failing row, so each bad value is replaced on its
                    // own and rows that decode are never rewritten.
                    sCheckPerm = BuildUpdateString(lFields, "Users") + " WHERE UserID=" + drCheckPerm["UserID"];
                    ExecuteDataCommand(sCheckPerm);
                }
            }

            // The same repair is applied to the Providers table, keyed by ProvidersID.
            sCheckPerm = BuildSelectString("ProvidersID, Permissions", "Providers");
            checkPerm = GetDataRow(sCheckPerm);
            drCheckPerm = new DataReader(checkPerm);

            while (drCheckPerm.ReadLine() != null)
            {
                try
                {
                    ConvertFromString(drCheckPerm["Permissions"]);
                }
                catch
                {
                    String x = ConvertFromString(drCheckPerm["Permissions"], true);
                    x = ConvertToString(x);
                    Dictionary<string, string> lFields = new Dictionary<string, string>();
                    lFields.Add("Permissions", x);
                    // The row key is ProvidersID here, matching the column selected above, rather
                    // than UserID.
                    sCheckPerm = BuildUpdateString(lFields, "Providers") + " WHERE ProvidersID=" + drCheckPerm["ProvidersID"];
                    ExecuteDataCommand(sCheckPerm);
                }
            }

            // Reached whenever no stepwise upgrade returned false, whether or not the schema steps
            // raised an error.
            return true;
        }
        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal. For example,
        /// O'Brien becomes O''Brien. A null input gives null back.
        /// </summary>
        private static string EscapeSqlLiteral(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }
        /// <summary>
        /// Makes fixed text corrections in two tables. Each part selects the matching rows first,
        /// then updates them one by one by ID.
        /// </summary>
        private void CheckSpelling()
        {
            // LIKE in SQL Server is usually case-insensitive under default collations, so both
            // spellings are fixed below. Each matching row is rewritten with its corrected text.
            String sSelectCommand = "SELECT ID, Description FROM Objective WHERE Description LIKE '%Trapezious%'";
            String sResult;
            sResult = GetDataRow(sSelectCommand);
            DataReader dr = new DataReader(sResult);
            while (dr.ReadLine() != null)
            {
                // Replace is case-sensitive, so only the two spellings shown are changed. For
                // example, TRAPEZIOUS can be selected by LIKE but is written back unchanged, so it
                // is selected again on every run. Corrected rows stop matching and are not
                // selected again.
                String sC = dr["Description"].Replace("Trapezious", "Trapezius");
                sC = sC.Replace("trapezious", "trapezius");
                // The text is escaped before it is placed in quotes, so a description such as
                // "patient's trapezius" keeps its apostrophe instead of ending the literal early.
                ExecuteDataCommand("UPDATE Objective SET Description='" + EscapeSqlLiteral(sC) + "' WHERE ID=" + dr["ID"]);
            }
            sSelectCommand = "SELECT ID, ItemKey FROM ExamControls WHERE ItemKey LIKE '%Suppine%'";
            sResult = GetDataRow(sSelectCommand);
            dr = new DataReader(sResult);
            while (dr.ReadLine() != null)
            {
                // Every occurrence of "Suppine" in an ItemKey is replaced with "Seated", not just
                // the misspelling.
                String sC = dr["ItemKey"].Replace("Suppine", "Seated");
                // Once rewritten, the key no longer contains Suppine, so later runs select nothing
                // here and make no updates.
                ExecuteDataCommand("UPDATE ExamControls SET ItemKey='" + EscapeSqlLiteral(sC) + "' WHERE ID=" + dr["ID"]);
            }
        }
        /// <summary>
        /// Fills LanguageCodes from a tab-separated text file the first time the table is found
        /// empty. Any row already present skips the import.
        /// </summary>
        private void CheckCodes()
        {
            String sSelectCommand = "SELECT * FROM LanguageCodes";
            String sResult;
            // An empty result string stands for no rows. Any returned content, even a single row,
            // counts as already loaded.
            sResult = GetDataRow(sSelectCommand);

            // Codes are loaded only when the table is empty, so the file is never imported twice.
            if (sResult.Length == 0)
            {
                // This is a relative path, resolved against the process's current working
                // directory. If the file is missing, nothing is loaded and no error is raised.
                String sFile = "LanguageCodes.txt";
                if (File.Exists(sFile))
                {
                    StreamReader sr;
                    sr = new StreamReader(sFile);
                    String sLine = "";
                    // Each line becomes its own INSERT as it is read. If an insert throws partway,
                    // the earlier rows stay in the table, and later runs then see a non-empty
                    // table and skip the import.
                    while ((sLine = sr.ReadLine()) != null)
                    {
                        // For example, "en" a tab then "English" splits into two parts and is
                        // inserted. A line with a third tab-separated field is skipped, as is a
                        // line with no tab.
                        String[] s = sLine.Split('\t');
                        // Only lines with exactly two tab-separated fields, a code and a
                        // description, are inserted. Blank or malformed lines are skipped.
                        if (s.Length == 2)
                        {
                            ExecuteDataCommand("INSERT INTO LanguageCodes (Code, Description) VALUES ('" + EscapeSqlLiteral(s[0]) + "','" + EscapeSqlLiteral(s[1])  + "')");
                        }
                    }
                    sr.Close();
                }
            }
 
        }
        private bool UpdateToVersion1_0_0_4(string sVersion)
        {
            if (sVersion == "1.0.0.0")
            {
                UpdateToVersion1_0_0_2();
                return false;
            }
            string sCommand = string.Empty;
            // The cache is indexed directly, so InsuranceClaims must already be a key. Otherwise
            // the indexer throws KeyNotFoundException, which ends up in CheckVersion's catch.
            if (!lTableFields[@"InsuranceClaims"].Contains(@"PatientInsuranceID"))
            {
                sCommand = "ALTER TABLE InsuranceClaims ADD PatientInsuranceID varchar(256);";
                ExecuteDataCommand(sCommand);
                lTableFields[@"InsuranceClaims"].Add(@"PatientInsuranceID");
            }
            // A new Version row is inserted instead of updating the existing one. The date text
            // uses DateTime.ToString, so its format follows the current culture.
            sCommand = "INSERT INTO Version (";
            sCommand += "VersionNum, VersionDate";
            sCommand += ") Values (";
            sCommand += "'1.0.0.4', ";
            sCommand += "'" + DateTime.Now.ToString() + "'";
            sCommand += ")";
            ExecuteInsertCommand(sCommand, "", "Version");
            return true;
        }
        private void UpdateToVersion1_0_0_2()
        {
            try
            {
                // A failed drop is ignored, so a database without this table still goes on to
                // recreate it.
                SqlCommand cmd = new SqlCommand("DROP TABLE ExamControls;", dcSqlServer);
                cmd.ExecuteNonQuery();
            }
            catch { }

            // The cached table list and adapter entry are removed before InitExamControls, which
            // rebuilds them for the new table.
            if (sTables.Contains(@"ExamControls"))
            {
                sTables.Remove(@"ExamControls");
            }
            if (da.ContainsKey(@"ExamControls"))
            {
                da.Remove(@"ExamControls");
            }

            // InitExamControls runs only after the entries above are removed. The same order, drop
            // then clear then init, is kept for ExamDetails below.
            InitExamControls();

            try
            {
                // This is the same drop-and-recreate sequence as above, applied to ExamDetails.
                SqlCommand cmd = new SqlCommand("DROP TABLE ExamDetails;", dcSqlServer);
                cmd.ExecuteNonQuery();
            }
            catch { }

            if (sTables.Contains(@"ExamDetails"))
            {
                sTables.Remove(@"ExamDetails");
            }
            if (da.ContainsKey(@"ExamDetails"))
            {
                da.Remove(@"ExamDetails");
            }

            InitExamDetails();
            string sCommand = "INSERT INTO Version (";
            sCommand += "VersionNum, VersionDate";
            sCommand += ") Values (";
            sCommand += "'1.0.0.2', ";
            sCommand += "'" + DateTime.Now.ToString() + "'";
            sCommand += ")";
            ExecuteInsertCommand(sCommand, "", "Version");
        }
        /// <summary>
        /// Decides whether the current user or provider holds permission eUnit at level nLevel or
        /// higher. bDisplayMessages controls message boxes, most audit entries, and whether an
        /// emergency grant needs the user's confirmation.
        /// </summary>
        internal bool CheckPermissions(bool bDisplayMessages, permissiontypes eUnit, int nLevel)
        {
            // INTERNAL requests are always allowed and are never looked up or audited.
            if (eUnit == permissiontypes.INTERNAL)
            {
                return true;
            }

            // An expired session is refused before any lookup and shows no message.
            if (m_Type == type.Expired)
            {
                return false;
            }

            // The enum member name is the text searched for, so renaming a member changes which
            // stored entry matches.
            string sPer = eUnit.ToString();
            // Enum member names that start with an underscore are stored without it, so "_X" is
            // looked up as "X".
            if (sPer.StartsWith(@"_"))
            {
                sPer = sPer.Substring(1);
            }
            // An empty msPer means permissions have not been loaded yet. They are read from the
            // database once and then reused by every later call until msPer is cleared elsewhere.
            if (msPer.Length == 0)
            {
                String sCommand = string.Empty;
                // A user with no provider record is checked against Users. Every other case,
                // including CurrentProvider 0 or above, reads Providers by CurrentProvider.
                if (CurrentProvider < 0 && CurrentUser > 0)
                {
                    sCommand = BuildSelectString("Permissions", "Users") + " WHERE UserID=" + CurrentUser.ToString();
                }
                else
                {
                    sCommand = BuildSelectString("Permissions", "Providers") + " WHERE ProvidersID=" + CurrentProvider.ToString();
                }
                // msPer is filled only on success, so a failed lookup leaves it empty and the next
                // call queries the database again.
                String response = GetDataRow(sCommand);
                if (response.Length == 0)
                {
                    if (bDisplayMessages)
                    {
                        MessageBox.Show("Invalid User Permissions", "Violation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }

                    return false;
                }
                DataReader dr = new DataReader(response);
                if (dr.ReadLine() == null)
                {
                    if (bDisplayMessages)
                    {
                        MessageBox.Show("Invalid User Permissions", "Violation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }

                    return false;
                }

                // The cached string belongs to whichever Users or Providers row was read at that
                // moment. Changing CurrentUser or CurrentProvider does not refresh it in this
                // method.
                msPer = ConvertFromString(dr["Permissions"]);
            }
            // This is a plain substring search for the permission name anywhere in the decoded
            // string. The underscore search that follows starts at the match, so it picks up the
            // separator that belongs to that entry.
            int nPos = msPer.IndexOf(sPer);
            // When the name is not found, access is denied outright and emergency grants are not
            // consulted. Only interactive calls are audited.
            if (nPos < 0)
            {
                if (bDisplayMessages)
                {
                    // The audit details carry the whole decoded permission string, not just the
                    // entry that was missing.
                    Audit(@"Invalid Permission - " + eUnit.ToString(), @"Security", @"Current Permissions: " + msPer);
                    MessageBox.Show("Invalid Permission", "Violation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return false;
            }

            nPos = msPer.IndexOf("_", nPos);
            // A name with no underscore after it is denied without audit or emergency check. The
            // next step reads one character past the underscore. An underscore at the very end
            // makes Substring throw ArgumentOutOfRangeException, and a non-digit makes
            // Convert.ToInt32 throw FormatException. Neither is caught here.
            if (nPos < 0)
            {
                if (bDisplayMessages)
                {
                    MessageBox.Show("Invalid Permission", "Violation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                return false;
            }
            // The permission string holds entries of the form name, underscore, then a single
            // digit level, and only that one character after the underscore is read. For example,
            // if msPer contains "Billing_3" and nLevel is 2, then 3 >= 2 and access is granted.
            // With nLevel 4 the same entry falls through to the emergency-access check.
            if (Convert.ToInt32(msPer.Substring(nPos + 1, 1)) >= nLevel)
            {
                return true;
            }

            //  Access restricted.  Check for Emergency Access
            if (mbEmergencyAccessActive)
            {
                // Grants are queried on every call, never cached the way msPer is. They are looked
                // up by CurrentUser even when the normal check read Providers.
                String sCommand = BuildSelectString("*", "EmergencyAccess") + " WHERE UserID=" + CurrentUser.ToString() + " AND Active='true'";
                String response = GetDataRow(sCommand);
                DataReader dr = new DataReader(response);
                while (dr.ReadLine() != null)
                {
                    // Both dates come from the row and are parsed by Convert.ToDateTime under the
                    // current culture. dtNow holds the grant's GrantedAt value, not the current
                    // time.
                    DateTime dtValid = Convert.ToDateTime(dr["ValidUntil"]);
                    DateTime dtNow = Convert.ToDateTime(dr["GrantedAt"]);
                    // A grant counts only when the current time lies strictly between GrantedAt
                    // and ValidUntil. Rows outside that window are marked inactive in the else
                    // branch, so they are skipped by later queries.
                    if (dtValid > DateTime.Now && dtNow < DateTime.Now)
                    {
                        // Each grant carries its own encoded Permissions, decoded with the same
                        // one-argument ConvertFromString as msPer.
                        String sPers = ConvertFromString(dr["Permissions"]);
                        nPos = sPers.IndexOf(sPer);
                        // A grant that does not name this permission is skipped, and the loop
                        // moves on to the next row.
                        if (nPos >= 0)
                        {
                            nPos = sPers.IndexOf("_", nPos);
                            if (nPos < 0)
                            {
                                if (bDisplayMessages)
                                {
                                    MessageBox.Show("Invalid Permission", "Violation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }

                                // A grant that names the permission with no underscore after it
                                // ends the whole check with a denial, even if a later row would
                                // have allowed it.
                                return false;
                            }
                            // The level rule matches the normal check: one digit after the
                            // underscore, compared with nLevel, read from the grant's own
                            // Permissions value.
                            if (Convert.ToInt32(sPers.Substring(nPos + 1, 1)) >= nLevel)
                            {
                                // In interactive use the user must accept responsibility before
                                // access is given, and only an accepted grant is audited as
                                // "BROKEN GLASS". Non-interactive calls grant access straight away
                                // and write a different audit entry.
                                if (bDisplayMessages)
                                {
                                    // Answering No denies at once, without audit and without
                                    // trying the remaining grants.
                                    if (DialogResult.Yes == MessageBox.Show(string.Format("Do you accept responsibility for Emergency Access to {0}?", sPer), "Restricted Access", MessageBoxButtons.YesNo))
                                    {
                                        Audit(@"BROKEN GLASS Access to: " + sPer, @"Security", @"Current User" + CurrentUser.ToString());
                                        return true;
                                    }
                                    else
                                        return false;
                                }
                                else
                                {
                                    Audit(@"Emergency Access available to: " + sPer, @"Security", @"Current User" + CurrentUser.ToString());
                                    return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A grant whose GrantedAt is still in the future also fails the window
                        // test, so it lands here and is deactivated as well.
                        ExecuteDataCommand("UPDATE EmergencyAccess SET Active='false' WHERE ID='" + EscapeSqlLiteral(dr["ID"]) + "'");
                    }
                }
                // Getting here means no grant covered this permission at the needed level. Only
                // interactive calls are audited and shown a message.
                if (bDisplayMessages)
                {
                    Audit(@"Unauthorized Action - " + eUnit.ToString(), @"Security", @"Current User" + CurrentUser.ToString());
                    MessageBox.Show("Unauthorized Action", "Violation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return false;
            }
            else
            {
                // With emergency access switched off, a level that is too low is denied quietly:
                // no message and no audit, whatever bDisplayMessages says.
                return false;
            }
        }

        /// <summary>
        /// Returns true if any active grant for CurrentUser is within its time window right now.
        /// Unlike CheckPermissions, it does not deactivate rows whose window has passed.
        /// </summary>
        internal bool CheckEmergencyAccess()
        {
            // Uses the same query and the same strict time window as the emergency branch of
            // CheckPermissions, but ignores each grant's Permissions, so any grant in its window
            // counts.
            String sCommand = BuildSelectString("*", "EmergencyAccess") + " WHERE UserID=" + CurrentUser.ToString() + " AND Active='true'";
            String response = GetDataRow(sCommand);
            DataReader dr = new DataReader(response);
            while (dr.ReadLine() != null)
            {
                DateTime dtValid = Convert.ToDateTime(dr["ValidUntil"]);
                DateTime dtNow = Convert.ToDateTime(dr["GrantedAt"]);
                if (dtValid > DateTime.Now && dtNow < DateTime.Now)
                {
                    return true;
                }
            }
            // Also returned when the user has no active rows at all, or when every active row
            // falls outside its window.
            return false;
        }
    }
}
