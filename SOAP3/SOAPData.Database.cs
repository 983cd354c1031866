/*
 * Runs the program's SQL Server work for the SOAPData object. Most methods build a SQL string,
 * fetch rows through GetDataRow (or GetImageRow for the image store), read the first row with
 * DataReader, and copy fields into a dictionary, a DataTable or a return value. AddNewVisit
 * inserts a visit and sets the shared CurrentPatient and CurrentVisit values, which
 * LoadPatientData and GetLatestVisit read later. OpenDatabase connects to the local SQL Express
 * instance, creates ClientData if needed, then runs setup in a fixed order: init, backup,
 * certificates, the table-field cache, seed data, vital-sign control IDs and user variables.
 * Window positions are saved and restored as user variables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Management;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using DataReaderClass;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace SOAP3
{
    public partial class SOAPData
    {
        /// <summary>
        /// Finds the next free ID by sorting the column in descending order and adding one to the
        /// first value, so a highest ID of 41 gives 42 and an empty table gives 1. On any exception
        /// it shows a message and calls Application.Exit. Application.Exit returns to its caller,
        /// so the method then returns -1 and callers must be ready for that value.
        /// </summary>
        internal int GetNextID(string sID, string sTable)
        {
            string sCommand;
            try
            {
                sCommand = "SELECT TOP 2 " + sID;
                sCommand += " From " + sTable;
                sCommand += " ORDER BY " + sID + " Desc";

                // GetDataRow returns the result rows as text, DataReader parses that text, and
                // ReadLine gives null when there is no row.
                string sRow = GetDataRow(sCommand);
                DataReader dr = new DataReader(sRow);

                if (dr.ReadLine() != null)
                {
                    return System.Convert.ToInt32(dr[sID]) + 1;
                }
                return 1;
            }
            catch (Exception )
            {
                MessageBox.Show("An error has occured.\nPlease restart the program or notify the front desk.");
                Application.Exit();
            }
            return -1;
        }
        /// <summary>
        /// Same next-ID rule as GetNextID, for example a highest ID of 9 gives 10 and an empty
        /// table gives 1, but the query goes through GetImageRow to the image store.
        /// </summary>
        internal int GetNextImageID(string sID, string sTable)
        {
            string sCommand;
            try
            {
                sCommand = "SELECT TOP 2 " + sID;
                sCommand += " From " + sTable;
                sCommand += " ORDER BY " + sID + " Desc";

                string sRow = GetImageRow(sCommand);
                DataReader dr = new DataReader(sRow);

                if (dr.ReadLine() != null)
                {
                    return System.Convert.ToInt32(dr[sID]) + 1;
                }
                return 1;
            }
            catch (Exception )
            {
                MessageBox.Show("An error has occured.\nPlease restart the program or notify the front desk.");
                Application.Exit();
            }
            return -1;
        }
        /// <summary>
        /// Keeps line breaks by passing false, so CR and LF come back as the two-character escapes
        /// backslash-r and backslash-n.
        /// </summary>
        internal string ProcessStringForSQL(string sCmd)
        {
            return ProcessStringForSQL(sCmd, false);
        }
        /// <summary>
        /// Cleans text before it is put into SQL. It strips unwanted characters, doubles single
        /// quotes except those next to a comma and space, and then removes or escapes line breaks.
        /// For example, x', 'it's becomes x', 'it''s: the quotes beside the comma stay single and
        /// the apostrophe inside the word is doubled.
        /// </summary>
        internal string ProcessStringForSQL(string sCmd, bool bClearCarriageReturns)
        {
            List<char> cList = new List<char>();
            for (int i = 0; i < sCmd.Length; i++)
            {
                // Marks for removal the control characters below 32 and every character above 161.
                if ((sCmd[i] < 32 || sCmd[i] > (char)161))
                {
                    // CR and LF are spared here because the last step handles them. The curly
                    // double quotes 8220 and 8221 are also kept, even though they are above 161.
                    if (sCmd[i] != '\r' && sCmd[i] != '\n' && sCmd[i] != (char)8220 && sCmd[i] != (char)8221)
                    {
                        // Collects each unwanted character only once, so each one gets a single
                        // Replace pass over the string.
                        if (!cList.Contains(sCmd[i]))
                            cList.Add(sCmd[i]);
                    }
                }
            }
            foreach (char c in cList)
            {
                sCmd = sCmd.Replace(c.ToString(), "");
            }
            // The order matters. Delimiter quotes are parked as character 1, which the step above
            // has removed from the input, so the next step does not double them, and then turned
            // back into quotes.
            sCmd = sCmd.Replace(", '", ", \u0001");
            sCmd = sCmd.Replace("', ", "\u0001, ");
            sCmd = sCmd.Replace("'", "''");
            sCmd = sCmd.Replace("\u0001", "'");

            // True drops line breaks entirely. False turns each CR and LF into a literal backslash
            // followed by r or n, so the stored text stays on one line.
            if (bClearCarriageReturns)
            {
                sCmd = sCmd.Replace("\r", "");
                sCmd = sCmd.Replace("\n", "");
            }
            else
            {
                sCmd = sCmd.Replace("\r", "\\r");
                sCmd = sCmd.Replace("\n", "\\n");
            }

            return sCmd;
        }
        /// <summary>
        /// Sets a form's bounds from a saved left,top,width,height string. The default passed with
        /// the key centres the form on the primary screen's working area. For example, a 1920-wide
        /// area and an 800-wide form give left = 960 - 400 = 560.
        /// </summary>
        internal void RestoreWindowPosition(Form hForm)
        {
            string sRect = Screen.PrimaryScreen.WorkingArea.Width / 2 - hForm.Width / 2
                + "," + (Screen.PrimaryScreen.WorkingArea.Height / 2 - hForm.Height / 2).ToString()
                + "," + hForm.Width
                + "," + hForm.Height;
            // The form named Admin is keyed by its Name and every other form by its caption. Forms
            // that share a caption therefore share one saved position.
            string sName = hForm.Name;
            if (sName != "Admin")
                sName = hForm.Text;
            sRect = GetUserVariable("WindowsPosition:" + sName, sRect);
            string[] sSplits = sRect.Split(",".ToCharArray());
            // The saved value is applied only when it has exactly four comma-separated parts.
            // Convert.ToInt32 throws if any part is not numeric.
            if (sSplits.Length == 4)
            {
                hForm.Left = System.Convert.ToInt32(sSplits[0]);
                hForm.Top = System.Convert.ToInt32(sSplits[1]);
                hForm.Width = System.Convert.ToInt32(sSplits[2]);
                hForm.Height = System.Convert.ToInt32(sSplits[3]);
            }
        }
        /// <summary>
        /// Saves bounds only in the Normal state, so the bounds of a minimized or maximized window
        /// never replace the last normal layout. The key is built the same way as in
        /// RestoreWindowPosition.
        /// </summary>
        internal void StoreWindowPosition(Form hForm)
        {
            if (hForm.WindowState == FormWindowState.Normal)
            {
                string sRect = hForm.Left.ToString()
                    + "," + hForm.Top.ToString()
                    + "," + hForm.Width
                    + "," + hForm.Height;
                string sName = hForm.Name;
                if (sName != "Admin")
                    sName = hForm.Text;
                SetUserVariable("WindowsPosition:" + sName, sRect);
            }
        }
        /// <summary>
        /// Copies the first active OfficeData row into UserData. Dictionary.Add throws if a key
        /// such as Name is already present, so the dictionary must not already hold these keys.
        /// </summary>
        internal void LoadOfficeData(Dictionary<string, string> UserData)
        {
            System.Diagnostics.Debug.WriteLine("SQL: " + System.DateTime.Now.ToLongTimeString());

            string sCommand = "SELECT Name, Address1, City, State, Zip, Phone FROM OfficeData WHERE Active='True'";
            string sRow = GetDataRow(sCommand);
            DataReader dr = new DataReader(sRow);

            System.Diagnostics.Debug.WriteLine("SQL DONE: " + System.DateTime.Now.ToLongTimeString());

            if (dr.ReadLine() != null)
            {
                UserData.Add("Name", dr["Name"]);
                UserData.Add("Address1", dr["Address1"]);
                UserData.Add("City", dr["City"]);
                UserData.Add("State", dr["State"]);
                UserData.Add("Zip", dr["Zip"]);
                UserData.Add("Phone", dr["Phone"]);
            }
        }
        /// <summary>
        /// Fills UserData with demographics for the patient and the date of the current visit. The
        /// name is built as first name, optional initial and last name, each followed by a space;
        /// for example Ann, B, Lee gives "Ann B Lee " with a trailing space. An empty initial is
        /// skipped, so there is no double space.
        /// </summary>
        internal void LoadPatientData(Dictionary<string, string> UserData, int nPatientID)
        {
            System.Diagnostics.Debug.WriteLine("SQL1: " + System.DateTime.Now.ToLongTimeString());

            string sCommand = BuildSelectString("FirstName, Initial, LastName, AccountID, Address1, City, State, Zip, Phone, DOB, Attending", "Demographics");
            sCommand += " WHERE PatientID=" + nPatientID;
            string sRow = GetDataRow(sCommand);
            DataReader dr = new DataReader(sRow);

            System.Diagnostics.Debug.WriteLine("SQL1 DONE: " + System.DateTime.Now.ToLongTimeString());

            string sName;
            if (dr.ReadLine() != null)
            {
                sName = dr["FirstName"] + " ";
                if (dr["Initial"].Length > 0)
                    sName += dr["Initial"] + " ";
                sName += dr["LastName"] + " ";

                UserData.Add("Account", dr["AccountID"]);
                UserData.Add("PatientName", sName);
                UserData.Add("PatientAddress1", dr["Address1"]);
                UserData.Add("PatientCity", dr["City"]);
                UserData.Add("PatientState", dr["State"]);
                UserData.Add("PatientZip", dr["Zip"]);
                UserData.Add("PatientPhone", dr["Phone"]);
                // DOB and PCP are added only when their columns are non-empty. PCP is the
                // attending provider's name with title, from GetProviderName.
                if (dr["DOB"].Length > 0)
                    UserData.Add("DOB", System.Convert.ToDateTime(dr["DOB"]).ToShortDateString());
                if (dr["Attending"].Length > 0)
                    UserData.Add("PCP", GetProviderName(dr["Attending"], true));
            }


            // Uses the shared CurrentVisit value rather than a parameter, so the right visit must
            // already be current, for example after AddNewVisit.
            sCommand = "SELECT VisitDate FROM Visits WHERE PatientID=" + nPatientID + " AND VisitID=" + CurrentVisit;
            sRow = GetDataRow(sCommand);
            dr = new DataReader(sRow);
            if (dr.ReadLine() != null)
            {
                DateTime dtVisit;
                try
                {
                    dtVisit = System.Convert.ToDateTime(dr["VisitDate"]);
                    // Date is added only if absent, so a value the caller already set is kept. If
                    // VisitDate does not convert, the empty catch leaves Date out.
                    if (!UserData.ContainsKey("Date"))
                        UserData.Add("Date", dtVisit.ToShortDateString() + " at " + dtVisit.ToString("hh:mm tt"));
                }
                catch
                {
                }
            }
        }

        void Log(string sText, string sValue)
        {
        }

        /// <summary>
        /// Adds the current provider's name without a title and, if the visit has a signed date,
        /// adds that date split into a short date and a 12-hour "hh:mm tt" time.
        /// </summary>
        internal void LoadProviderData(Dictionary<string, string> UserData, int nPatientID, int nVisitID)
        {
            string sCommand;
            System.Diagnostics.Debug.WriteLine("SQL1a: " + System.DateTime.Now.ToLongTimeString());

            // CurrentProvider is turned into text, and GetProviderName returns an empty string
            // unless that text parses as an integer.
            string sName = GetProviderName(CurrentProvider.ToString(), false);
            UserData.Add("Provider", sName);

            System.Diagnostics.Debug.WriteLine("SQL1a DONE: " + System.DateTime.Now.ToLongTimeString());

            System.Diagnostics.Debug.WriteLine("SQL1b: " + System.DateTime.Now.ToLongTimeString());

            sCommand = "SELECT SignedDate FROM Visits WHERE PatientID=" + nPatientID + " AND VisitID=" + nVisitID;
            string sRow = GetDataRow(sCommand);
            DataReader dr = new DataReader(sRow);

            System.Diagnostics.Debug.WriteLine("SQL1b DONE: " + System.DateTime.Now.ToLongTimeString());

            if (dr.ReadLine() != null)
            {
                if (dr["SignedDate"].Length > 0)
                {
                    UserData.Add("SignedDate", System.Convert.ToDateTime(dr["SignedDate"]).ToShortDateString());
                    UserData.Add("SignedTime", System.Convert.ToDateTime(dr["SignedDate"]).ToString("hh:mm tt"));
                }
            }
        }
        /// <summary>
        /// Builds a one-row AccountHeader table for a printed page and adds it to Tables.
        /// DataTableCollection.Add throws if a table with that name is already in the collection.
        /// Nothing is added when the patient has no Demographics row.
        /// </summary>
        internal void LoadAccountHeader(DataTableCollection Tables, int nPatientID, int nVisitID, int nPage)
        {
            System.Diagnostics.Debug.WriteLine("SQL2: " + System.DateTime.Now.ToLongTimeString());

            string sCommand = "SELECT DateOfIllness FROM Visits WHERE PatientID=" + nPatientID + " AND VisitID=" + nVisitID;
            string sRow = GetDataRow(sCommand);
            DataReader dr = new DataReader(sRow);

            System.Diagnostics.Debug.WriteLine("SQL2 DONE: " + System.DateTime.Now.ToLongTimeString());

            string sDate = string.Empty;
            // The && stops the column from being read when no row came back. A DateOfIllness that
            // fails to parse leaves sDate empty, so the demographics accident date is used
            // instead.
            if (dr.ReadLine() != null && dr["DateOfIllness"].Length > 0)
            {
                try
                {
                    DateTime dt = DateTime.Parse(dr["DateOfIllness"]);
                    sDate = dt.ToShortDateString();
                }
                catch
                {
                }
            }

            sCommand = BuildSelectString("AccountID, DateOfAccident", "Demographics") + " WHERE PatientID=" + nPatientID;
            sRow = GetDataRow(sCommand);
            dr = new DataReader(sRow);

            if (dr.ReadLine() != null)
            {
                DataTable dtHeader = new DataTable("AccountHeader");
                dtHeader.Columns.Add("Account");
                dtHeader.Columns.Add("Date");
                dtHeader.Columns.Add("Time");
                dtHeader.Columns.Add("AccidentDate");
                dtHeader.Columns.Add("Page");

                DataRow dr2 = dtHeader.NewRow();
                dr2["Account"] = dr["AccountID"];

                // The accident date comes from the visit's DateOfIllness first, and the patient's
                // DateOfAccident only when that is empty.
                if (sDate.Length > 0)
                {
                    dr2["AccidentDate"] = System.Convert.ToDateTime(sDate).ToShortDateString();
                }
                else if (dr["DateOfAccident"].Length > 0)
                {
                    dr2["AccidentDate"] = System.Convert.ToDateTime(dr["DateOfAccident"]).ToShortDateString();
                }
                sCommand = "SELECT VisitDate FROM Visits WHERE PatientID=" + nPatientID + " AND VisitID=" + nVisitID;
                sRow = GetDataRow(sCommand);
                dr = new DataReader(sRow);

                // Uses the visit's date and time when the visit exists. Otherwise it falls back to
                // today's date with Time left empty.
                if (dr.ReadLine() != null)
                {
                    dr2["Date"] = System.Convert.ToDateTime(dr["VisitDate"]).ToShortDateString();
                    dr2["Time"] = System.Convert.ToDateTime(dr["VisitDate"]).ToString("hh:mm tt");
                }
                else
                {
                    dr2["Date"] = System.DateTime.Now.ToShortDateString();
                }
                dr2["Page"] = nPage;

                dtHeader.Rows.Add(dr2);
                Tables.Add(dtHeader);
            }
        }
        /// <summary>
        /// Returns the ID of a non-deleted visit for the patient on the given calendar day, or -1
        /// if there is none. The range runs from that day at 00:00, inclusive, to the next day at
        /// 00:00, exclusive, written as MM/dd/yyyy.
        /// </summary>
        internal int CheckVisitToday(int nPatientID, DateTime dateTime)
        {
            System.Diagnostics.Debug.WriteLine("SQL3: " + System.DateTime.Now.ToLongTimeString());

            int nID = -1;
            string sCommand = "SELECT VisitID from Visits WHERE "
                + "PatientID=" + nPatientID
                + " AND VisitDate>='" + dateTime.ToString("MM/dd/yyyy 00:00")
                + "' AND VisitDate<'" + dateTime.AddDays(1).ToString("MM/dd/yyyy 00:00")
                + "' AND (Deleted is null OR Deleted='false')";

            string sRow = GetDataRow(sCommand);
            DataReader dr = new DataReader(sRow);

            System.Diagnostics.Debug.WriteLine("SQL3 DONE: " + System.DateTime.Now.ToLongTimeString());

            // LastLine takes the final row returned, so when a day has several visits the last one
            // in the result is chosen.
            if (dr.LastLine() != null)
            {
                nID = System.Convert.ToInt32(dr["VisitID"]);
            }
            return nID;
        }
        /// <summary>
        /// Returns the visit's PatientCode. CA is returned only when no visit row exists; a row
        /// whose code is empty returns an empty string.
        /// </summary>
        internal string GetBillingCode(int nPatientID, int nVisitID)
        {
            System.Diagnostics.Debug.WriteLine("SQL4: " + System.DateTime.Now.ToLongTimeString());

            string sCode = "CA";
            string sCommand = "SELECT PatientCode FROM Visits WHERE PatientID=" + nPatientID + " AND VisitID=" + nVisitID;
            string sRow = GetDataRow(sCommand);
            DataReader dr = new DataReader(sRow);

            System.Diagnostics.Debug.WriteLine("SQL4 DONE: " + System.DateTime.Now.ToLongTimeString());

            if (dr.ReadLine() != null)
            {
                sCode = dr["PatientCode"];
            }
            return sCode;
        }
        /// <summary>
        /// Picks a case ID in this order: the visit's CaseID, then the patient's CaseID from
        /// Demographics, then 1 for code CA and 2 for any other code. The result is also 1 when the
        /// inner join finds no row, for example when the patient has no Demographics record.
        /// </summary>
        internal int GetBillingCaseID(int nPatientID, int nVisitID, string sPatientCode)
        {
            System.Diagnostics.Debug.WriteLine("SQL5: " + System.DateTime.Now.ToLongTimeString());

            int nID = 1;
            string sCommand = "SELECT Visits.CaseID, Demographics.CaseID as dCaseID FROM Visits ";
            sCommand += "INNER JOIN Demographics ON Demographics.PatientID = Visits.PatientID ";
            sCommand += "WHERE Visits.PatientID=" + nPatientID + " AND Visits.VisitID=" + nVisitID;
            string sRow = GetDataRow(sCommand);
            DataReader dr = new DataReader(sRow);

            System.Diagnostics.Debug.WriteLine("SQL5 DONE: " + System.DateTime.Now.ToLongTimeString());

            if (dr.ReadLine() != null)
            {
                if (dr["CaseID"].Length > 0)
                {
                    nID = System.Convert.ToInt32(dr["CaseID"]);
                }
                else if (dr["dCaseID"].Length > 0)
                {
                    nID = System.Convert.ToInt32(dr["dCaseID"]);
                }
                else
                {
                    if (sPatientCode == "CA")
                        nID = 1;
                    else
                        nID = 2;
                }
            }
            return nID;
        }
        /// <summary>
        /// Returns an empty name when the ID is not numeric or no provider matches. With a title it
        /// formats "Dr. Ann Lee MD": the title is trimmed and given a period if it lacks one. An
        /// empty accreditation leaves a trailing space.
        /// </summary>
        internal string GetProviderName(string sProviderID, bool bIncludeTitle)
        {
            string sName = string.Empty;
            int nProviderID;
            if (int.TryParse(sProviderID, out nProviderID))
            {
                System.Diagnostics.Debug.WriteLine("SQL6: " + System.DateTime.Now.ToLongTimeString());

                string sCommand = BuildSelectString("Title, FirstName, LastName, Initial, Accreditation", "Providers") + " WHERE ProvidersID=" + nProviderID;
                string sRow = GetDataRow(sCommand);
                DataReader dr = new DataReader(sRow);

                System.Diagnostics.Debug.WriteLine("SQL6 DONE: " + System.DateTime.Now.ToLongTimeString());

                if (dr.ReadLine() != null)
                {
                    string sFirstName = dr["FirstName"];
                    string sLastName = dr["LastName"];
                    string sInitial = dr["Initial"];
                    string sAccreditation = dr["Accreditation"];

                    if (bIncludeTitle && dr["Title"].Length > 0)
                    {
                        sName += dr["Title"].Trim();
                        if (!sName.EndsWith("."))
                            sName += ".";
                        sName += " ";
                    }

                    sName += sFirstName;

                    if (sInitial.Length > 0)
                        sName += " " + sInitial;
                    sName += " " + sLastName;
                    sName += " " + sAccreditation;
                }
            }
            return sName;
        }
        /// <summary>
        /// Returns an empty string when no Users row has this ID.
        /// </summary>
        internal string GetUserName(int nUserID)
        {
            System.Diagnostics.Debug.WriteLine("SQL7: " + System.DateTime.Now.ToLongTimeString());

            string sName = "";
            string sCommand = BuildSelectString("UserName", "Users") + " WHERE UserID=" + nUserID;
            string sRow = GetDataRow(sCommand);
            DataReader dr = new DataReader(sRow);

            System.Diagnostics.Debug.WriteLine("SQL7 DONE: " + System.DateTime.Now.ToLongTimeString());

            if (dr.ReadLine() != null)
            {
                sName = dr["UserName"];
            }
            return sName;
        }
        /// <summary>
        /// Passes an empty sHereToSee, so the provider comes from the fallback rules in the full
        /// overload.
        /// </summary>
        internal int AddNewVisit(int nPatientID, string sCode, DateTime dtVisit)
        {
            return AddNewVisit(nPatientID, sCode, dtVisit, "");
        }
        /// <summary>
        /// Inserts a visit and makes it current. It resolves the billing code, case ID and
        /// provider, builds the INSERT with the #ID# token in place of VisitID, and passes it to
        /// ExecuteInsertCommand with the key column and table. The ID returned is stored as
        /// CurrentVisit.
        /// </summary>
        internal int AddNewVisit(int nPatientID, string sCode, DateTime dtVisit, string sHereToSee)
        {
            string sCommand;
            string sCaseID = string.Empty;
            string sDOA = string.Empty;
            string sProviderID = string.Empty;
            string sAttending = string.Empty;

            // The patient record is read only when no code is passed in; otherwise sCaseID and
            // sAttending stay empty. The code is the stored PatientCode, or IN when either
            // insurance company field is set, or CA.
            if (sCode.Length == 0)
            {
                sCommand = BuildSelectString("PatientCode, InsuranceCo, ShortTermInsuranceCo, CaseID, Attending", "Demographics") + " WHERE PatientID=" + nPatientID;
                string sRow = GetDataRow(sCommand);
                DataReader dr2 = new DataReader(sRow);

                if (dr2.ReadLine() != null)
                {
                    sCode = "CA";
                    if (dr2["PatientCode"].Length > 0)
                    {
                        sCode = dr2["PatientCode"];
                    }
                    else
                    {
                        if (dr2["InsuranceCo"].Length > 0 || dr2["ShortTermInsuranceCo"].Length > 0)
                            sCode = "IN";
                    }
                    // A code of DI is changed to DE both in the patient's Demographics row and for
                    // this visit.
                    if (sCode == "DI")
                    {
                        Dictionary<string, string> UserData = new Dictionary<string, string>();
                        UserData.Add("PatientCode", "DE");
                        sCommand = BuildUpdateString(UserData, "Demographics");
                        sCommand += " WHERE PatientID=" + nPatientID;
                        ExecuteDataCommand(sCommand);
                        sCode = "DE";
                    }
                    sCaseID = dr2["CaseID"];
                    sAttending = dr2["Attending"];
                }
            }
            // With no stored case, the case is 2 for IN and 1 for every other code.
            if (sCaseID.Length == 0)
            {
                sCaseID = sCode == "IN" ? "2" : "1";
            }

            sDOA = SetDateOfAccident(nPatientID);
            sProviderID = CurrentProvider.ToString();

            // With no current provider (negative), IN and DE visits use the patient's attending
            // provider, querying it again if it was not loaded. If there is still none, every
            // Demographics row with an empty or null Attending, not only this patient's, is set to
            // provider 1.
            if(CurrentProvider < 0)
            {
                if (sCode == "IN" || sCode.ToUpper() == "DE")
                {
                    if (sAttending.Length > 0)
                    {
                        sProviderID = sAttending;
                    }
                    else
                    {
                        sCommand = BuildSelectString("Attending", "Demographics") + " WHERE PatientID=" + nPatientID;
                        string sRow = GetDataRow(sCommand);
                        DataReader dr2 = new DataReader(sRow);

                        if (dr2.ReadLine() != null)
                        {
                            sProviderID = dr2["Attending"];
                        }
                    }
                    if (sProviderID.Length == 0)
                    {
                        ExecuteDataCommand("UPDATE Demographics SET Attending=1 WHERE Len(Attending)=0 OR Attending is NULL");
                        sProviderID = "1";
                    }
                }
            }
            // Fallback chain for the provider. For example, with CurrentProvider -1, code CA and
            // no attending, "-1" becomes "" and then "1". Convert.ToInt32 throws if the ID text is
            // not numeric.
            if (sProviderID.Length == 0 || System.Convert.ToInt32(sProviderID) < 0)
                sProviderID = sAttending;
            
            if (sProviderID.Length == 0 || System.Convert.ToInt32(sProviderID) < 0)
                sProviderID = "1";

            // An explicit sHereToSee overrides every rule above.
            if(sHereToSee.Length > 0)
                sProviderID = sHereToSee;

            sCommand = "INSERT INTO Visits (";
            sCommand += "VisitID, ";
            sCommand += "PatientID, ";
            sCommand += "CaseID, ";
            sCommand += "VisitDate, ";
            sCommand += "PatientCode, ";
            sCommand += "ProviderID, ";
            sCommand += "DateOfIllness";
            sCommand += ") VALUES (";
            sCommand += "#ID#, ";
            sCommand += nPatientID + ", ";
            sCommand += System.Convert.ToInt32(sCaseID) + ", ";
            // dtVisit.ToString() uses the current culture's date and time format.
            sCommand += "'" + dtVisit.ToString() + "', ";
            sCommand += "'" + sCode.Replace("'", "''") + "', ";
            sCommand += System.Convert.ToInt32(sProviderID) + ", ";
            sCommand += "'" + sDOA.Replace("'", "''") + "'";
            sCommand += ")";

            int nVisitID = ExecuteInsertCommand(sCommand, "VisitID", "Visits");

            // Updates shared state that LoadPatientData and GetLatestVisit read.
            CurrentPatient = nPatientID;
            CurrentVisit = nVisitID;

            return nVisitID;
        }
        /// <summary>
        /// Returns the highest VisitID for CurrentPatient, or -1 when that patient has no visits.
        /// </summary>
        internal int GetLatestVisit()
        {
            System.Diagnostics.Debug.WriteLine("SQL8: " + System.DateTime.Now.ToLongTimeString());

            string sCommand = "SELECT TOP 1 VisitID FROM Visits WHERE PatientID=" + CurrentPatient + " ORDER BY VisitID Desc";
            string sRow = GetDataRow(sCommand);
            DataReader dr = new DataReader(sRow);

            System.Diagnostics.Debug.WriteLine("SQL8 DONE: " + System.DateTime.Now.ToLongTimeString());

            if (dr.ReadLine() != null)
            {
                return System.Convert.ToInt32(dr["VisitID"]);
            }
            return -1;
        }
        /// <summary>
        /// Closes the connection and runs the full OpenDatabase sequence again, including the
        /// backup.
        /// </summary>
        internal void SetServer()
        {
            SqlServer.Close();
            OpenDatabase();
        }
        internal void ResetWindowPositions()
        {
            // Passes the prefix shared by every key that StoreWindowPosition writes.
            DeleteUserVariable("WindowsPosition:");
        }

        public bool OpenDatabase()
        {
            return OpenDatabase(false);
        }
        /// <summary>
        /// Connects to localhost's SQL Express instance and switches to ClientData, then runs setup
        /// in a fixed order. The return value reflects the first connection attempt, unless the
        /// create path or InitDatabase returns false early.
        /// </summary>
        public bool OpenDatabase(bool bSkipBackup)
        {
            DatabaseOpen = GetConnection(ref dcSqlServer, new string[]{"localhost"}, "");

            bool bValid = DatabaseOpen;
            if (DatabaseOpen)
            {
                try
                {
                    string sCommand = "Use ClientData";
                    SqlCommand dcCommand = new SqlCommand(sCommand, SqlServer);
                    dcCommand.CommandTimeout = 180;
                    dcCommand.ExecuteNonQuery();
                }
                catch (Exception)
                {
                    // If switching to ClientData fails, the database is created and the connection
                    // reopened. Failure to reconnect sets bRestart and stops. A new database skips
                    // the backup.
                    SqlCommand dcCommand = new SqlCommand("CREATE DATABASE ClientData;", dcSqlServer);
                    dcCommand.ExecuteNonQuery();

                    dcSqlServer.Close();
                    DatabaseOpen = GetConnection(ref dcSqlServer, new string[] { "localhost" }, "");
                    if (!DatabaseOpen)
                    {
                        MessageBox.Show("Database Created but this system requires a manual restart. Please restart ZalmeDex.");
                        bRestart = true;
                        return false;
                    }

                    string sCommand = "Use ClientData";
                    SqlCommand dcCommand2 = new SqlCommand(sCommand, SqlServer);
                    dcCommand2.CommandTimeout = 180;
                    dcCommand2.ExecuteNonQuery();

                    bSkipBackup = true;
                }

                // InitDatabase must succeed before any other setup step.
                if (!InitDatabase())
                {
                    return false;
                }

                if (!bSkipBackup)
                {
                    BackupDatabase();
                }

                CheckCertificate(false);
                SelectCertificate();

                // Field metadata must be cached before later steps that depend on it.
                LoadTableFields();

                string sCommand2 = "SELECT * FROM Providers";
                string sRow = GetDataRow(sCommand2);
                // An empty Providers result is treated as a fresh database: Initial.xml is loaded
                // from the startup folder and the field cache is rebuilt to include what the load
                // added.
                if (sRow.Length == 0)
                {
                    LoadDatabase(Application.StartupPath + "\\Initial.xml");
                    LoadTableFields();
                }

                LoadPhysicalElements();

                LoadUserVariables();
            }

            return bValid;
        }
        /// <summary>
        /// Search tokens for the vital-sign exam controls, each in the form "|ID,".
        /// </summary>
        internal string searchHeight { get; set; }
        internal string searchWeight { get; set; }
        internal string searchBPSys { get; set; }
        internal string searchBPDia { get; set; }
        internal string searchBPSysStanding { get; set; }
        internal string searchBPDiaStanding { get; set; }
        /// <summary>
        /// Looks up the ExamControlsID of six vital-sign items and stores each as "|ID,", for
        /// example 17 becomes "|17,". When an item is missing, a fixed default from 1 to 6 is used.
        /// The LIKE patterns have no percent sign, though each underscore in them matches any
        /// single character.
        /// </summary>
        void LoadPhysicalElements()
        {
            string sCommand = "SELECT ExamControlsID FROM ExamControls WHERE ItemKey LIKE 'tabPhysical_Vital Signs_Height:'";
            string sRow = GetDataRow(sCommand);
            DataReader dr = new DataReader(sRow);
            if (dr.ReadLine() != null)
            {
                searchHeight = "|" + dr["ExamControlsID"] + ",";
            }
            else
            {
                searchHeight = "|1,";
            }
            sCommand = "SELECT ExamControlsID FROM ExamControls WHERE ItemKey LIKE 'tabPhysical_Vital Signs_Weight:'";
            sRow = GetDataRow(sCommand);
            dr = new DataReader(sRow);
            if (dr.ReadLine() != null)
            {
                searchWeight = "|" + dr["ExamControlsID"] + ",";
            }
            else
            {
                searchWeight = "|2,";
            }
            sCommand = "SELECT ExamControlsID FROM ExamControls WHERE ItemKey LIKE 'tabPhysical_Vital Signs_Blood Pressure: Seated'";
            sRow = GetDataRow(sCommand);
            dr = new DataReader(sRow);
            if (dr.ReadLine() != null)
            {
                searchBPSys = "|" + dr["ExamControlsID"] + ",";
            }
            else
            {
                searchBPSys = "|3,";
            }
            sCommand = "SELECT ExamControlsID FROM ExamControls WHERE ItemKey LIKE 'tabPhysical_Vital Signs_Blood Pressure: SeatedOver'";

            sRow = GetDataRow(sCommand);
            dr = new DataReader(sRow);
            if (dr.ReadLine() != null)
            {
                searchBPDia = "|" + dr["ExamControlsID"] + ",";
            }
            else
            {
                searchBPDia = "|4,";
            }
            sCommand = "SELECT ExamControlsID FROM ExamControls WHERE ItemKey LIKE 'tabPhysical_Vital Signs_Standing'";

            sRow = GetDataRow(sCommand);
            dr = new DataReader(sRow);
            if (dr.ReadLine() != null)
            {
                searchBPSysStanding = "|" + dr["ExamControlsID"] + ",";
            }
            else
            {
                searchBPSysStanding = "|5,";
            }
            sCommand = "SELECT ExamControlsID FROM ExamControls WHERE ItemKey LIKE 'tabPhysical_Vital Signs_StandingOver'";

            sRow = GetDataRow(sCommand);
            dr = new DataReader(sRow);
            if (dr.ReadLine() != null)
            {
                searchBPDiaStanding = "|" + dr["ExamControlsID"] + ",";
            }
            else
            {
                searchBPDiaStanding = "|6,";
            }
        }

        /// <summary>
        /// Opens a connection chosen by the array length. One element gives host\SQLEXPRESS with
        /// Windows login; two give host\instance with Windows login; three give host\SQLEXPRESS
        /// with user and password; four give host\instance with user and password. The new
        /// connection replaces the caller's variable through ref.
        /// </summary>
        internal bool GetConnection(ref System.Data.SqlClient.SqlConnection server, string[] sComputer, string sDatabase)
        {
            bool bWasFound = false;
            if (sComputer.Length == 1)
            {
                try
                {
                    string sSearch;
                    sSearch = "server=" + sComputer[0] + "\\SQLEXPRESS;Integrated Security=SSPI;";
                    // Connect Timeout (180 seconds) and database are added only when a database
                    // name is given.
                    if (sDatabase.Length > 0)
                        sSearch += "Connect Timeout=180;database=" + sDatabase + ";";
                    server = new System.Data.SqlClient.SqlConnection(sSearch);
                    server.Open();
                    bWasFound = true;
                }
                catch (Exception e1)
                {
                    // Failures for the first three forms are shown only when the host differs from
                    // this machine's name. A name such as localhost does not equal that name, so
                    // the message still appears for it.
                    if (sComputer[0].ToLower() != SystemInformation.ComputerName.ToLower())
                        MessageBox.Show("1 - Remote computer not found or No client database found on remote computer." + e1.Message); 
                }
            }
            else if (sComputer.Length == 2)
            {
                try
                {
                    string sSearch;
                    sSearch = "server=" + sComputer[0] + "\\" + sComputer[1] + ";Integrated Security=SSPI;";
                    if (sDatabase.Length > 0)
                        sSearch += "Connect Timeout=180;database=" + sDatabase + ";";
                    server = new System.Data.SqlClient.SqlConnection(sSearch);
                    server.Open();
                    bWasFound = true;
                }
                catch (Exception e2)
                {
                    if (sComputer[0].ToLower() != SystemInformation.ComputerName.ToLower())
                        MessageBox.Show("2 - Remote computer not found or No client database found on remote computer. " + e2.Message); 
                }
            }
            else if (sComputer.Length == 3)
            {
                try
                {
                    string sSearch;
                    sSearch = "server=" + sComputer[0] + "\\SQLEXPRESS;User ID=" + sComputer[1] + ";password=" + sComputer[2] + ";";
                    if (sDatabase.Length > 0)
                        sSearch += "Connect Timeout=180;database=" + sDatabase + ";";
                    server = new System.Data.SqlClient.SqlConnection(sSearch);
                    server.Open();
                    bWasFound = true;
                }
                catch (Exception e3)
                {
                    if (sComputer[0].ToLower() != SystemInformation.ComputerName.ToLower())
                        MessageBox.Show("3 - Remote computer not found or No client database found on remote computer. " + e3.Message); 
                }
            }
            else if (sComputer.Length == 4)
            {
                try
                {
                    string sSearch;
                    sSearch = "server=" + sComputer[0] + "\\" + sComputer[1] + ";User ID=" + sComputer[2] + ";password=" + sComputer[3] + ";";
                    if (sDatabase.Length > 0)
                        sSearch += "Connect Timeout=180;database=" + sDatabase + ";";
                    server = new System.Data.SqlClient.SqlConnection(sSearch);
                    server.Open();
                    bWasFound = true;
                }
                catch (Exception e4)
                {
                    MessageBox.Show("4 - Remote computer not found or No client database found on remote computer. " + e4.Message); 
                }
            }
            return bWasFound;
        }

        /// <summary>
        /// Rebuilds the table-field cache from the user tables (sysobjects xtype 'U'). Each column
        /// is stored under a key of the form "+Field|Table+", for example "+PatientID|Visits+", and
        /// each table's column list is stored by table name.
        /// </summary>
        private void LoadTableFields()
        {
            int nLoop = 0;
            // The body always runs twice. After a failure the second pass retries after a
            // one-second pause; after a success it rebuilds the same cache.
            while(nLoop++ < 2)
            {
                SqlDataReader dRdr = null;
                try
                {
                    // Clearing both caches at the start of each pass stops the keyed Adds from
                    // hitting keys left over from an earlier pass.
                    lTableFieldLengths.Clear();
                    lTableFields.Clear();

                    string sCommand = "SELECT name FROM dbo.sysobjects WHERE xtype = 'U' ";
                    SqlCommand dcCommand = new System.Data.SqlClient.SqlCommand(sCommand, SqlServer);
                    dRdr = dcCommand.ExecuteReader();

                    List<string> tables = new List<string>(); 
                    if(dRdr.HasRows)
                    while (dRdr.Read())
                    {
                        tables.Add(dRdr.GetString(0));
                    }
                    dRdr.Close();

                    for (int i = 0; i < tables.Count; i++)
                    {
                        // Rows are not read; the query is run only so GetSchemaTable can report
                        // column names, types and sizes.
                        dcCommand = new System.Data.SqlClient.SqlCommand("SELECT TOP 2 * FROM " + tables[i], SqlServer);
                        dRdr = dcCommand.ExecuteReader();
                        DataTable schema = dRdr.GetSchemaTable();

                        List<string> lFields = new List<string>();
                        for (int j = 0; j < schema.Rows.Count; j++)
                        {
                            string sField = schema.Rows[j]["ColumnName"].ToString();
                            string sType = schema.Rows[j]["DataTypeName"].ToString();
                            string sLength = schema.Rows[j]["ColumnSize"].ToString();

                            lFields.Add(sField);
                            lTableFieldLengths.Add("+" + sField + "|" + tables[i] + "+", new ColumnType(sField, sType, sLength));
                        }
                        dRdr.Close();
                        lTableFields.Add(tables[i], lFields);
                    }
                }
                catch
                {
                    // The reader is closed in the catch so the connection can run the next command
                    // on the retry.
                    if (dRdr != null && !dRdr.IsClosed)
                    {
                        dRdr.Close();
                    }
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }

        public void CloseDatabase()
        {
            dcSqlServer.Close();
        }
        /// <summary>
        /// Closes every image-store connection and the master connection, then empties the
        /// dictionary so no closed connection is looked up again.
        /// </summary>
        public void CloseImageDatabase()
        {
            foreach (SqlConnection con in dcSqlServerImages.Values)
            {
                con.Close();
            }
            dcSqlServerMaster.Close();
            dcSqlServerImages.Clear();
        }
    }
}
