/*
 * Holds schema upgrade steps, permission checks with a break-glass fallback, small patient and
 * provider lookups, login and logoff, a reversible string encoder, Base64 helpers for images and
 * HTML, an audit writer and blob retrieval. CheckPermissions caches the decoded permission text of
 * the logged-in account in msPer, which LogOff clears. The emergency path runs only after
 * ActivateEmergencyAccess has set mbEmergencyAccessActive. ConvertToString and ConvertFromString
 * encode stored permissions, settings and audit text. Query results come back as text and are read
 * row by row through DataReaderClass.DataReader.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;
using SOAPUtil;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Drawing;
using System.Security.Cryptography;

namespace SOAP3
{
    public partial class SOAPData
    {
        bool UpdateToVersion1_0_0_4(string sVersion)
        {
            if (sVersion == "1.0.0.0")
            {
                UpdateToVersion1_0_0_2();
                return false;
            }

            string sCmd = string.Empty;
            // The cached field list stops the ALTER from running twice. The new name is added to
            // the cache straight after, so later checks in the same session see the column.
            if (!lTableFields["InsuranceClaims"].Contains("PatientInsuranceID"))
            {
                sCmd = "ALTER TABLE InsuranceClaims ADD PatientInsuranceID varchar(256);";
                ExecuteDataCommand(sCmd);

                lTableFields["InsuranceClaims"].Add("PatientInsuranceID");
            }
            
            // DateTime.Now.ToString() uses the current culture's format, so the stored VersionDate
            // text depends on the machine's regional settings.
            sCmd = "INSERT INTO Version (";
            sCmd += "VersionNum, VersionDate";
            sCmd += ") Values (";
            sCmd += "'1.0.0.4', ";
            sCmd += "'" + System.DateTime.Now.ToString() + "'";
            sCmd += ")";
            ExecuteInsertCommand(sCmd, string.Empty, "Version");

            return true;
        }

        void UpdateToVersion1_0_0_2()
        {
            SqlCommand cmd;
            try
            {
                // The empty catch swallows any failure of the DROP, such as the table not
                // existing, so the rebuild goes on either way.
                cmd = new SqlCommand("DROP TABLE ExamControls;", dcSqlServer);
                cmd.ExecuteNonQuery();
            }
            catch { }

            // The cached name and data adapter are removed before the table is recreated, so
            // neither still refers to the dropped table.
            if (sTables.Contains("ExamControls"))
            {
                sTables.Remove("ExamControls");
            }
            if (da.ContainsKey("ExamControls"))
            {
                da.Remove("ExamControls");
            }
            InitExamControls();

            try
            {
                cmd = new SqlCommand("DROP TABLE ExamDetails;", dcSqlServer);
                cmd.ExecuteNonQuery();
            }
            catch { }
            if (sTables.Contains("ExamDetails"))
            {
                sTables.Remove("ExamDetails");
            }
            if (da.ContainsKey("ExamDetails"))
            {
                da.Remove("ExamDetails");
            }
            InitExamDetails();

            string sCmd = "INSERT INTO Version (";
            sCmd += "VersionNum, VersionDate";
            sCmd += ") Values (";
            sCmd += "'1.0.0.2', ";
            sCmd += "'" + System.DateTime.Now.ToString() + "'";
            sCmd += ")";
            ExecuteInsertCommand(sCmd, string.Empty, "Version");
        }

        #region Permissions
        /// <summary>
        /// Returns true when the logged-in account holds permission eUnit at level nLevel or
        /// higher. Stored permissions are lines such as Permissions_2: a name, an underscore and a
        /// one-digit level. For example, with msPer containing Permissions_2 and nLevel 1, the
        /// digit 2 is at least 1, so the check passes. Message boxes and failure audits appear only
        /// when bDisplayMessages is true.
        /// </summary>
        internal bool CheckPermissions(bool bDisplayMessages, permissiontypes eUnit, int nLevel)
        {
            // _None needs no stored permission and passes before any lookup or licence check.
            if (eUnit == permissiontypes._None)
            {
                return true;
            }

            if (m_Type == type.Expired)//Violated don't care about permissions b/c we can't write anyway
            {
                return false;//For some types (client logs in with their own user/password), this can cause them to be logged out!!
            }
            // Until some provider's decoded permissions contain Permissions_2, the Permissions and
            // _Administration units are granted to everyone. Once a match is found, bPermissionsOK
            // stays true and the scan of all providers is skipped afterwards. Until then, the scan
            // repeats on every call for these units.
            if (eUnit == permissiontypes.Permissions ||
                eUnit == permissiontypes._Administration)
            {
                if (!bPermissionsOK)
                {
                    string sProviders = BuildSelectString("Permissions", "Providers");
                    string s = GetDataRow(sProviders);
                    DataReaderClass.DataReader drProviders = new DataReaderClass.DataReader(s);
                    while (drProviders.ReadLine() != null)
                    {
                        // A stored value whose checksum fails decodes to an empty string and so
                        // matches nothing.
                        string sPermissions = ConvertFromString(drProviders["Permissions"]);
                        if (sPermissions.IndexOf("Permissions_2") >= 0)
                        {
                            bPermissionsOK = true;
                            break;
                        }
                    }
                    if (!bPermissionsOK)
                    {
                        return true;
                    }
                }
            }
            // Enum names with a leading underscore, such as _Administration, are stored without
            // it, so the prefix is removed before searching.
            string sPerType = eUnit.ToString();
            if (sPerType.StartsWith("_"))
            {
                sPerType = sPerType.Substring(1);
            }

            // msPer is loaded once per login and reused until LogOff empties it. A non-provider
            // user (CurrentProvider below zero, CurrentUser positive) is read from Users. Everyone
            // else is read from Providers by CurrentProvider.
            if (msPer.Length == 0)
            {
                string sCmd = string.Empty;
                if (CurrentProvider < 0 && CurrentUser > 0)
                {
                    sCmd = BuildSelectString("Permissions", "Users") + " WHERE UserID=" + CurrentUser;
                }
                else
                {
                    sCmd = BuildSelectString("Permissions", "Providers") + " WHERE ProvidersID=" + CurrentProvider;
                }

                string s = GetDataRow(sCmd);
                // An empty result or a missing row denies access, with a message box only when
                // messages are enabled.
                if (s.Length == 0)
                {
                    if (bDisplayMessages)
                    {
                        MessageBox.Show("Invalid User Permissions", "Violation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    return false;
                }

                DataReaderClass.DataReader dr = new DataReaderClass.DataReader(s);
                if (dr.ReadLine() == null)
                {
                    if (bDisplayMessages)
                    {
                        MessageBox.Show("Invalid User Permissions", "Violation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    return false;
                }

                msPer = ConvertFromString(dr["Permissions"]);
            }
            // Finds the first occurrence of the type name, then the first underscore after it, and
            // reads the single character after that underscore as the level. For Permissions_2,
            // the underscore follows the 11-character name and the next character is 2. Only one
            // character is read, so levels run from 0 to 9, and a non-digit there makes
            // Convert.ToInt32 throw.
            int i = msPer.IndexOf(sPerType);
            if (i < 0)
            {
                if (bDisplayMessages)
                {
                    Audit("Invalid Permission - " + eUnit.ToString(), "Security", "Current Permissions: " + msPer);
                    MessageBox.Show("Invalid Permission", "Violation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                return false;
            }
            i = msPer.IndexOf("_", i);
            if (i < 0)
            {
                if (bDisplayMessages)
                {
                    MessageBox.Show("Invalid Permission", "Violation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                return false;
            }
            if (System.Convert.ToInt32(msPer.Substring(i + 1, 1)) >= nLevel)
            {
                return true;
            }

            // This fallback runs only when the stored level is too low and emergency access was
            // activated. An active EmergencyAccess row for the current user passes if the current
            // time is after GrantedAt and before ValidUntil and its own permission text grants the
            // level. In silent mode the grant is audited and allowed. With messages on, the user
            // must confirm a Yes/No prompt, which is audited as BROKEN GLASS; answering No denies
            // access.
            if (mbEmergencyAccessActive)
            {
                string sCmd = BuildSelectString("*", "EmergencyAccess") + " WHERE UserID=" + CurrentUser + " AND Active='true'";
                string s = GetDataRow(sCmd);
                DataReaderClass.DataReader dr = new DataReaderClass.DataReader(s);
                while (dr.ReadLine() != null)
                {
                    DateTime dtExpires = System.Convert.ToDateTime(dr["ValidUntil"]);
                    DateTime dtStarted = System.Convert.ToDateTime(dr["GrantedAt"]);
                    if (dtExpires > DateTime.Now && dtStarted < DateTime.Now)
                    {
                        string sPermissions = this.ConvertFromString(dr["Permissions"]);
                        i = sPermissions.IndexOf(sPerType);
                        if (i > 0)
                        {
                            i = sPermissions.IndexOf("_", i);
                            if (i < 0)
                            {
                                if (bDisplayMessages)
                                {
                                    MessageBox.Show("Invalid Permission", "Violation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                }
                                return false;
                            }
                            if (System.Convert.ToInt32(sPermissions.Substring(i + 1, 1)) >= nLevel)
                            {
                                if (!bDisplayMessages)
                                {
                                    Audit("Emergency Access available to: " + sPerType, "Security", "Current User" + CurrentUser);
                                    return true;
                                }

                                if (MessageBox.Show(string.Format("Do you accept responsibility for Emergency Access to {0}?", sPerType), "Restricted Access", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                {
                                    Audit("BROKEN GLASS Access to: " + sPerType, "Security", "Current User" + CurrentUser);
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any active row outside its window, whether expired or not yet started,
                        // is set inactive here, so later queries no longer return it.
                        this.ExecuteDataCommand("UPDATE EmergencyAccess SET Active='false' WHERE ID='" + dr["ID"] + "'");
                    }
                }
                // No emergency grant covered the request, so access is denied, and audited with a
                // message only when messages are enabled.
                if (bDisplayMessages)
                {
                    Audit("Unauthorized Action - " + eUnit.ToString(), "Security", "Current User" + CurrentUser);
                    MessageBox.Show("Unauthorized Action", "Violation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                return false;
            }
            // The level is too low and no emergency access is active, so access is denied without
            // a message or an audit.
            return false;
        }
        /// <summary>
        /// Reports whether the current user has any active EmergencyAccess row whose window
        /// contains the current time. Unlike CheckPermissions, it leaves stale rows as they are and
        /// does not set the active flag itself.
        /// </summary>
        internal bool CheckEmergencyAccess()
        {
            string sCmd = BuildSelectString("*", "EmergencyAccess") + " WHERE UserID=" + CurrentUser + " AND Active='true'";
            string s = GetDataRow(sCmd);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(s);
            while (dr.ReadLine() != null)
            {
                DateTime dtExpires = System.Convert.ToDateTime(dr["ValidUntil"]);
                DateTime dtStarted = System.Convert.ToDateTime(dr["GrantedAt"]);
                if (dtExpires > DateTime.Now && dtStarted < DateTime.Now)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Stores the result in mbEmergencyAccessActive, which enables the fallback in
        /// CheckPermissions until LogOff clears it.
        /// </summary>
        internal bool ActivateEmergencyAccess()
        {
            mbEmergencyAccessActive = CheckEmergencyAccess();
            return mbEmergencyAccessActive;
        }
        #endregion Permissions

        #region Direct User requests
        /// <summary>
        /// Builds "First Initial Last" and adds the initial and its space only when Initial is
        /// non-empty. For example, Ann with no initial and Lee gives "Ann Lee". No matching row
        /// gives an empty string.
        /// </summary>
        internal string GetPatientName(int DistributionPatientID)
        {
            string s = "";
            string sCmd = BuildSelectString("FirstName, Initial, LastName", "Demographics") + " WHERE PatientID=" + DistributionPatientID;
            string sData = this.GetDataRow(sCmd);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sData);
            if (dr.ReadLine() != null)
            {
                s = dr["FirstName"] + " ";
                if (dr["Initial"].Length > 0)
                {
                    s += dr["Initial"] + " ";
                }
                s += dr["LastName"];
            }
            return s;
        }
        /// <summary>
        /// Returns pipe-separated Race|Ethnicity|Sex|payer. A PatientCode of exactly CA maps to
        /// Cash, and any other value, empty included, maps to Insurance. No row gives an empty
        /// string.
        /// </summary>
        internal string GetPatientProfile(int nID)
        {
            string s = "";
            string sCmd = BuildSelectString("Race, Ethnicity, Sex, PatientCode", "Demographics") + " WHERE PatientID=" + nID;
            string sData = this.GetDataRow(sCmd);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sData);
            if (dr.ReadLine() != null)
            {
                s = dr["Race"] + "|" + dr["Ethnicity"] + "|" + dr["Sex"] + "|" + (dr["PatientCode"] == "CA" ? "Cash" : "Insurance");
            }
            return s;
        }
        internal string GetCommunicationPreference(int DistributionPatientID)
        {
            string sCmd = "SELECT ComPref FROM Demographics WHERE PatientID=" + DistributionPatientID;
            string sData = this.GetDataRow(sCmd);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sData);
            if (dr.ReadLine() != null)
            {
                return dr["ComPref"];
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// A missing row, an empty DOB or an unparsable DOB all return the current time, so callers
        /// cannot tell these cases from a real birth date of today.
        /// </summary>
        internal DateTime GetDOB(int DistributionPatientID)
        {
            string sCmd = "SELECT DOB FROM Demographics WHERE PatientID=" + DistributionPatientID;
            string sData = this.GetDataRow(sCmd);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sData);
            if (dr.ReadLine() != null)
            {
                try
                {
                    if (dr["DOB"].Length > 0)
                        return System.Convert.ToDateTime(dr["DOB"]);
                    else
                        return DateTime.Now;
                }
                catch
                {
                }
            }
            return DateTime.Now;
        }
        /// <summary>
        /// Parses dtPeriod and moves it back dDiff years. For example, dDiff 30 gives a date 30
        /// years earlier, and a negative dDiff moves forward. The result uses the current culture's
        /// format, and unparsable input returns the current time as text.
        /// </summary>
        internal string GetDOBDiff(string dtPeriod, int dDiff)
        {
            try
            {
                DateTime dt = System.DateTime.Parse(dtPeriod);
                dt = dt.AddYears(dDiff * -1);
                return dt.ToString();
            }
            catch
            {
                return DateTime.Now.ToString();
            }
        }
        /// <summary>
        /// True when DoNotSubmit text starts with t in any case, such as True or true. Empty or
        /// False text, or no matching row, gives false.
        /// </summary>
        internal bool GetDoNotSubmitSecondary(int nInsuranceID)
        {
            string sCmd = "SELECT DoNotSubmit FROM InsuranceCompany WHERE InsuranceCompanyID=" + nInsuranceID;
            string sData = this.GetDataRow(sCmd);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sData);
            if (dr.ReadLine() != null)
            {
                return dr["DoNotSubmit"].ToLower().StartsWith("t");
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Compares the Attending text exactly with the given ID string, so differently formatted
        /// numbers, such as 07 and 7, do not match.
        /// </summary>
        internal bool CheckProvider(int DistributionPatientID, string nProviderID)
        {
            string sCmd = "SELECT Attending FROM Demographics WHERE PatientID=" + DistributionPatientID;
            string sData = this.GetDataRow(sCmd);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sData);
            if (dr.ReadLine() != null)
            {
                try
                {
                    return dr["Attending"] == nProviderID;
                }
                catch
                {
                }
            }
            return false;
        }
        /// <summary>
        /// Looks up the attending provider of CurrentPatient and passes the title flag on to
        /// GetProviderName. No row or an empty Attending gives an empty string.
        /// </summary>
        internal string GetCurrentProviderName(bool bIncludeTitle)
        {
            string s = "";
            string sCmd = BuildSelectString("Attending", "Demographics") + " WHERE PatientID=" + this.CurrentPatient;
            string sData = this.GetDataRow(sCmd);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sData);
            if (dr.ReadLine() != null && dr["Attending"].Length > 0)
            {
                s = GetProviderName(dr["Attending"], bIncludeTitle);
            }
            return s;
        }
        internal string GetCurrentPracticeName()
        {
            string s = "";
            // The office ID comes from the CurrentOffice user variable, defaulting to 1, and is
            // placed straight into the SQL text.
            string sOffice = GetUserVariable<string>("CurrentOffice", "1");
            string sCmd = "SELECT Name FROM OfficeData WHERE OfficeDataID=" + sOffice;
            string sData = this.GetDataRow(sCmd);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sData);
            if (dr.ReadLine() != null && dr["Name"].Length > 0)
            {
                s = dr["Name"];
            }
            return s;
        }
        /// <summary>
        /// Falls back to 1 both when the variable is absent, through the default, and when it is
        /// stored empty.
        /// </summary>
        internal string GetCurrentOffice()
        {
            string sOffice = "1";
            sOffice = GetUserVariable<string>("CurrentOffice", "1");
            if (sOffice.Length == 0)
            {
                sOffice = "1";
            }
            return sOffice;
        }
        internal void DeleteDatabase()
        {
            ClearDatabase(null);
        }

        /// <summary>
        /// Shows the login dialog, where Int32.MinValue marks an ID that was not chosen. A provider
        /// login sets both CurrentUser and CurrentProvider to the provider ID and loads its
        /// PracticeType. A plain user gets CurrentProvider -1, which makes CheckPermissions read
        /// the Users table.
        /// </summary>
        public bool UserLogin()
        {
            UserLoginDialog dlg = new UserLoginDialog(this);
            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            if (dlg.ProviderID != System.Int32.MinValue)
            {
                CurrentUser = CurrentProvider = dlg.ProviderID;
                PracticeType = this.GetPracticeType(CurrentProvider);
            }
            else if (dlg.ID != System.Int32.MinValue)
            {
                CurrentProvider = -1;
                CurrentUser = dlg.ID;
            }
            else
            {
                return false;
            }
            // In Trial mode, reads up to 15 UserNames rows. If the reader reports a last line and
            // a Count above 12, the licence becomes Violated, but the login still continues.
            if (m_Type == type.Trial)
            {
                string sCmd = "SELECT TOP 15 * FROM UserNames";
                string s = GetDataRow(sCmd);
                DataReaderClass.DataReader dr = new DataReaderClass.DataReader(s);
                if (dr.LastLine() != null && dr.Count > 12)
                {
                    m_Type = type.Violated;
                    MessageBox.Show("Trial Limit has been violated");
                    sbError.Append("Trial Limit has been violated");
                }
            }
            // For type One without bAdmin, the login fails after the current IDs have already been
            // set, and no login audit is written.
            if (m_Type == type.One && !bAdmin)
            {
                return false;
            }
            Audit("User Login - " + CurrentProvider.ToString() + ", " + CurrentUser.ToString(), "GenOp", "");
            return true;
        }
        /// <summary>
        /// Returns 0 when there is no row or PracticeType is empty. Non-numeric text makes
        /// Convert.ToInt32 throw.
        /// </summary>
        int GetPracticeType(int nCurrentProvider)
        {
            int nType = 0;
            string sCmd = "SELECT PracticeType FROM Providers WHERE ProvidersID=" + nCurrentProvider;
            string sData = this.GetDataRow(sCmd);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sData);
            if (dr.ReadLine() != null && dr["PracticeType"].Length > 0)
            {
                nType = System.Convert.ToInt32(dr["PracticeType"]);
            }
            return nType;
        }
        #endregion Direct User requests
        #region Multi DataBase Support
        /// <summary>
        /// Appends a five-digit CRC to the text; the CRC is a ushort, so "00000" always yields five
        /// digits. It then rotates each group of four characters left by one, for example abcd
        /// becomes bcda, and a shorter tail such as ab becomes ba. The result is DES-encrypted and
        /// returned as Base64. The key bytes also serve as the IV, so the key text must encode to
        /// exactly 8 UTF-8 bytes, or CreateEncryptor throws.
        /// </summary>
        internal string ConvertToString(string sValue)
        {
            ushort nCRC = ByteArrayUtil.CRCUpdate(0, sValue);
            sValue += nCRC.ToString("00000");
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < sValue.Length; i += 4)
            {
                if (i < sValue.Length - 1)
                {
                    sb.Append(sValue[i + 1]);
                }
                if (i < sValue.Length - 2)
                {
                    sb.Append(sValue[i + 2]);
                }
                if (i < sValue.Length - 3)
                {
                    sb.Append(sValue[i + 3]);
                }
                sb.Append(sValue[i]);
            }
            sValue = sb.ToString();
            byte[] key;
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            // ComputerSN is used as the key when set, otherwise zipPW, so values encoded under one
            // key cannot be decoded under the other.
            if (ComputerSN.Length == 0)
            {
                key = encoding.GetBytes(this.zipPW);
            }
            else
            {
                key = encoding.GetBytes(ComputerSN);
            }

            SymmetricAlgorithm sa = new DESCryptoServiceProvider();
            MemoryStream outputStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(
                outputStream, sa.CreateEncryptor(key, key), CryptoStreamMode.Write);
            StreamWriter writer = new StreamWriter(cStream);
            writer.Write(sValue);
            writer.Flush();
            cStream.FlushFinalBlock();
            writer.Flush();

            // GetBuffer can be larger than the written data, so the output stream's Length limits
            // the Base64 to the encrypted bytes only.
            return System.Convert.ToBase64String(outputStream.GetBuffer(), 0, (int)outputStream.Length);
        }
        /// <summary>
        /// Delegates with bOld set to true.
        /// </summary>
        internal string ConvertFromString(string sValue)
        {
            return ConvertFromString(sValue, true);
        }
        /// <summary>
        /// Reverses ConvertToString: Base64 decode, DES decrypt with the same key choice, then undo
        /// the rotation. For example, bcda becomes abcd again and ba becomes ab. The last five
        /// characters are compared with a fresh CRC of the rest, and a mismatch returns an empty
        /// string. Invalid Base64, a wrong key or decoded text shorter than five characters throws,
        /// because nothing here catches it.
        /// </summary>
        internal string ConvertFromString(string sValue, bool bOld)
        {
            if (sValue.Length == 0)
            {
                return sValue;
            }
            byte[] key;
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            if (ComputerSN.Length == 0)
            {
                key = encoding.GetBytes(this.zipPW);
            }
            else
            {
                key = encoding.GetBytes(ComputerSN); ;
            }

            SymmetricAlgorithm sa = new DESCryptoServiceProvider();
            MemoryStream inputStream = new MemoryStream(System.Convert.FromBase64String(sValue));
            CryptoStream cStream = new CryptoStream(
                inputStream, sa.CreateDecryptor(key, key), CryptoStreamMode.Read);
            StreamReader reader = new StreamReader(cStream);

            sValue = reader.ReadToEnd();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < sValue.Length; i += 4)
            {
                if (i < sValue.Length - 3)
                {
                    sb.Append(sValue[i + 3]);
                    sb.Append(sValue[i]);
                    sb.Append(sValue[i + 1]);
                    sb.Append(sValue[i + 2]);
                }
                else if (i < sValue.Length - 2)
                {
                    sb.Append(sValue[i + 2]);
                    sb.Append(sValue[i]);
                    sb.Append(sValue[i + 1]);
                }
                else if (i < sValue.Length - 1)
                {
                    sb.Append(sValue[i + 1]);
                    sb.Append(sValue[i]);
                }
                else
                {
                    sb.Append(sValue[i]);
                }
            }
            sValue = sb.ToString();
            string sChecksum = sValue.Substring(sValue.Length - 5);
            sValue = sValue.Substring(0, sValue.Length - 5);
            if (ByteArrayUtil.CRCUpdate(0, sValue).ToString("00000") != sChecksum)
            {
                sValue = string.Empty;
            }
            return sValue;
        }
        #endregion Multi DataBase Support

        #region Base64 Conversion
        /// <summary>
        /// Loads the image file, re-encodes it as GIF and returns that as Base64. A missing file or
        /// any failure returns an empty string.
        /// </summary>
        internal string ConvertToBase64(string sFile)
        {
            string s64 = string.Empty;
            try
            {
                if (File.Exists(sFile))
                {
                    Image img = Image.FromFile(sFile);
                    MemoryStream ms = new MemoryStream();
                    img.Save(ms, ImageFormat.Gif);
                    s64 = System.Convert.ToBase64String(ms.ToArray());
                    ms.Close();
                    img.Dispose();
                }
            }
            catch
            {
            }
            return s64;
        }
        /// <summary>
        /// Returns the file's raw bytes as Base64 with no re-encoding. FileShare.ReadWrite lets the
        /// file open even while another process has it open for writing.
        /// </summary>
        internal string ConvertHTMLFileToBase64(string sFile)
        {
            string s64 = string.Empty;
            try
            {
                if (File.Exists(sFile))
                {
                    FileStream fs = File.Open(sFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    MemoryStream ms = new MemoryStream();
                    ms.SetLength(fs.Length);
                    fs.Read(ms.GetBuffer(), 0, (int)fs.Length);
                    s64 = System.Convert.ToBase64String(ms.ToArray());
                    ms.Close();
                    fs.Close();
                }
            }
            catch
            {
            }
            return s64;
        }
        /// <summary>
        /// Encodes the text as UTF-8 before Base64. A null argument throws inside the try and gives
        /// an empty string.
        /// </summary>
        internal string ConvertHTMLToBase64(string sHTML)
        {
            string s64 = string.Empty;
            try
            {
                s64 = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(sHTML));
            }
            catch
            {
            }
            return s64;
        }
        /// <summary>
        /// Decodes the Base64 to text and casts that string to T, so only string or object for T
        /// can succeed. Any other T, or invalid Base64, returns default(T).
        /// </summary>
        internal T ConvertFromBase64<T>(string sData)
        {
            T value = default(T);
            try
            {
                MemoryStream ms = new MemoryStream(System.Convert.FromBase64String(sData));
                StreamReader reader = new StreamReader(ms);
                object o = reader.ReadToEnd();
                ms.Close();
                return (T)o;
            }
            catch
            {
            }
            return value;
        }
        /// <summary>
        /// A null image or a failed save gives an empty string. Like the file overload, the output
        /// is GIF.
        /// </summary>
        internal string ConvertToBase64(Image img)
        {
            string s64 = string.Empty;
            try
            {
                if (img != null)
                {
                    MemoryStream ms = new MemoryStream();
                    img.Save(ms, ImageFormat.Gif);
                    s64 = System.Convert.ToBase64String(ms.ToArray());
                    ms.Close();
                }
            }
            catch
            {
            }
            return s64;
        }
        /// <summary>
        /// GDI+ needs the source stream to stay open for an Image made from it. Copying into a new
        /// Bitmap lets the stream and the source image be released at once. Any failure returns
        /// null.
        /// </summary>
        internal Image ConvertFromBase64(string s64)
        {
            try
            {
                MemoryStream ms = new MemoryStream(System.Convert.FromBase64String(s64));
                Image src = Image.FromStream(ms);
                Image img = new Bitmap(src);
                src.Dispose();
                ms.Close();
                return img;
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// Invalid Base64 returns an empty string rather than throwing.
        /// </summary>
        internal string ConvertHTMLFromBase64(string s64)
        {
            try
            {
                MemoryStream ms = new MemoryStream(System.Convert.FromBase64String(s64));
                StreamReader reader = new StreamReader(ms);
                string sHTML = reader.ReadToEnd();
                ms.Close();
                return sHTML;
            }
            catch
            {
            }
            return "";
        }
        #endregion Base64 Conversion

        #region Verify Administrator
        /// <summary>
        /// Finds one specific provider by first and last name, compared through the CheckEncryption
        /// column expressions. Only if that provider's Permissions is empty, it writes encoded
        /// permissions and a fixed password value. The permission text starts with the two name
        /// lines, followed by one Name_2 line per enum value, the format CheckPermissions searches.
        /// </summary>
        internal void VerifyJames()
        {
            string sCmd = BuildSelectString("*", "Providers") + " WHERE "+
                CheckEncryption("FirstName", "Providers", false) + " LIKE 'Alex' AND " +
                CheckEncryption("LastName", "Providers", false) + " LIKE 'Quavotia'";
            string s = GetDataRow(sCmd);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(s);
            if (dr.ReadLine() != null)
            {
                if (dr["Permissions"].Length == 0)
                {
                    StringBuilder sbPermissions = new StringBuilder();
                    sbPermissions.AppendLine("Alex");
                    sbPermissions.AppendLine("Quavotia");
                    // Walks enum values upward from 0 and stops at the first value whose ToString
                    // has two characters or fewer. An undefined value prints as its number, such
                    // as 15, so the loop ends after the last contiguous named value. Value 0 is
                    // skipped.
                    for (permissiontypes p = 0; p.ToString().Length > 2; p++)
                    {
                        if (p != 0)
                        {
                            string sPermission = p.ToString();
                            if (sPermission.StartsWith("_"))
                            {
                                sPermission = sPermission.Substring(1);
                            }
                            sbPermissions.Append(sPermission);
                            sbPermissions.AppendLine("_2");
                        }
                    }
                    Dictionary<string, string> dict = new Dictionary<string, string>();
                    dict.Add("Permissions", ConvertToString(sbPermissions.ToString()));
                    dict.Add("Password", "<DEFAULT_PASSWORD>");
                    sCmd = BuildUpdateString(dict, "Providers") + " WHERE ProvidersID=" + dr["ProvidersID"];
                    ExecuteDataCommand(sCmd);
                }
            }
        }
        #endregion
        /// <summary>
        /// Returns the decoded InactivityInterval setting, or 0 when it is empty, fails its
        /// checksum or is not a number. As a side effect, bEncryptData is set from the EncryptData
        /// setting when that is present. Any exception returns whatever interval was already
        /// parsed.
        /// </summary>
        internal int GetInactivityInterval()
        {
            int nInactivity = 0;
            try
            {
                string s = GetUserVariable<string>("InactivityInterval");
                if (s.Length == 0)
                {
                    nInactivity = 0;
                }
                else
                {
                    int.TryParse(ConvertFromString(s), out nInactivity);
                }
                s = GetUserVariable<string>("EncryptData");
                if (s.Length > 0)
                {
                    bEncryptData = this.ConvertFromString(s).ToLower().StartsWith("t");
                }
            }
            catch
            {
            }
            return nInactivity;
        }
        /// <summary>
        /// Clears the identity fields and msPer so the next CheckPermissions reloads permissions
        /// for the new login. bPermissionsOK is left as it is.
        /// </summary>
        internal void LogOff()
        {
            mbEmergencyAccessActive = false;
            CurrentProvider = -1;
            CurrentUser = -1;
            CurrentPatient = -1;
            msPer = string.Empty;
        }
        #region Auditing
        internal void Audit(string sItem, string sAction, string sExtra)
        {
            Audit(sItem, CurrentPatient, sAction, sExtra);
        }
        /// <summary>
        /// A negative patient ID is replaced by CurrentPatient when that is positive. The newest
        /// Audit row on AuditsServer is read and its key fields joined with ~. That text is encoded
        /// into the new row's CheckSum, so each entry carries a copy of the one before it. With no
        /// previous row, the text is kept as GetDirectDataRow returned it.
        /// </summary>
        internal void Audit(string sItem, int nPatientID, string sAction, string sExtra)
        {
            if (nPatientID < 0 && CurrentPatient > 0)
            {
                nPatientID = CurrentPatient;
            }
            if (AuditDisabled)
            {
                return;
            }
            string sCmd = "SELECT TOP 1 * FROM Audit ORDER BY ID Desc";
            string sData = GetDirectDataRow(sCmd, AuditsServer);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sData);
            if (dr.ReadLine() != null)
            {
                sData = dr["AuditID"] + "~" + dr["AuditDate"] + "~" + dr["UserID"] + "~" + dr["ProviderID"] + "~" + dr["PatientID"] + "~" + dr["VisitID"] + "~" + dr["AuditItem"];
            }
            sCmd = "INSERT INTO Audit (";
            sCmd += "AuditID, ";
            sCmd += "AuditDate, ";
            sCmd += "Action, ";
            sCmd += "UserID, ";
            sCmd += "ProviderID, ";
            sCmd += "PatientID, ";
            sCmd += "VisitID, ";
            sCmd += "OfficeID, ";
            sCmd += "AuditItem, ";
            sCmd += "CheckSum";
            sCmd += ") VALUES (";
            // #ID# is written in the AuditID slot, and the column name AuditID is passed to
            // ExecuteDirectInsertCommand along with the command.
            sCmd += "#ID#, '";
            sCmd += System.DateTime.Now.ToString() + "', '";
            // Action is the only free text written as a literal, so its quotes are doubled.
            // AuditItem and CheckSum are Base64 from ConvertToString and cannot contain quotes.
            sCmd += (sAction ?? string.Empty).Replace("'", "''") + "', ";
            sCmd += "" + CurrentUser + ", ";
            sCmd += CurrentProvider.ToString() + ", ";
            sCmd += nPatientID.ToString() + ", ";
            sCmd += CurrentVisit.ToString() + ", ";
            sCmd += GetCurrentOffice() + ", ";
            // In Verbose mode, sExtra is appended to the item text; otherwise it is dropped.
            if (Verbose)
            {
                sCmd += "'" + ConvertToString(sItem + " " + sExtra) + "', ";
            }
            else
            {
                sCmd += "'" + ConvertToString(sItem) + "', ";
            }
            sCmd += "'" + ConvertToString(sData) + "'";
            sCmd += ")";
            // Insert failures are swallowed, so a failed audit never interrupts the caller.
            try
            {
                ExecuteDirectInsertCommand(sCmd, "AuditID", "Audit", AuditsServer);
            }
            catch
            {
            }
        }
        #endregion
        /// <summary>
        /// Confirms the patient's database first; a non-numeric patient ID makes Convert.ToInt32
        /// throw. A non-numeric image ID returns an empty string. The blob is stored as chunks,
        /// which are read in IndexID order and joined.
        /// </summary>
        internal string RetrieveBlob(string sPatientID, string sID)
        {
            ConfirmDatabase(System.Convert.ToInt32(sPatientID));
            int nImageID;
            if (!int.TryParse(sID, out nImageID))
            {
                return string.Empty;
            }
            string sCmd = string.Empty;
            if (EncryptData("+Blob|Blobs+"))
            {
                // DecryptByKey needs its symmetric key already open on the SQL Server session.
                // Without it, SQL Server returns NULL for each chunk.
                sCmd = "SELECT IndexID, CONVERT(varchar(MAX), DecryptByKey(Blob)) as Blob FROM Blobs WHERE ImageID=" + nImageID + " ORDER BY IndexID";
            }
            else
            {
                sCmd = "SELECT IndexID, Blob FROM Blobs WHERE ImageID=" + nImageID + " ORDER BY IndexID";
            }
            StringBuilder sb = new StringBuilder();
            string sData = GetImageRow(sCmd);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sData);
            while (dr.ReadLine() != null)
            {
                sb.Append(dr["Blob"]);
            }
            return sb.ToString();
        }
    }
}
