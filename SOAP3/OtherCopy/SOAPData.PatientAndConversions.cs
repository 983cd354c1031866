using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Security;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
using CDS;
using Sql2K8Formatter;
using System.Management;

namespace SOAP3
{
    /// <summary>
    /// All non-form based data and functions go here.
    /// </summary>
    public partial class SOAPData
    {
        #region Enumerations
        /// <summary>
        /// These are the Permission types used in the system.
        /// </summary>
        public enum permissiontypes
        {
            _None,
            /// <summary>
            /// Anyone in the clinical staff who will access the screens to write notes, view patient records etc. will need this permission.
            /// </summary>
            SOAP,
            /// <summary>
            /// Anyone who needs to do exams or are in clinical staff will require this permission.
            /// </summary>
            Exams,
            /// <summary>
            /// This is your clinical staff again or can be anyone who needs to see the patient information and ideally would not be a data input personnel, such as your billing clerk or office clerk.
            /// </summary>
            History,
            /// <summary>
            /// Anyone dealing with payments or patient accounts.
            /// </summary>
            Billing,
            /// <summary>
            /// Anyone working with insurance billing.
            /// </summary>
            Claims,
            /// <summary>
            /// Printing and emailing of patient communications such as education material.
            /// </summary>
            Distributions,
            /// <summary>
            /// Clinical Decision Support module. This can be anyone, but will usually be provider or clinical staff.
            /// </summary>
            CDS,
            /// <summary>
            /// Anyone updating patient ledger or patient accounts.
            /// </summary>
            Demographics,
            /// <summary>
            /// Anyone working with reports, such as for HIPPA disclosures or insurance.
            /// </summary>
            Reports,
            /// <summary>
            /// Office personnel that work with the scheduler.
            /// </summary>
            Appointments,
            /// <summary>
            /// People who would be purchasing lab supplies or pharmaceuticals.
            /// </summary>
            Purchases,
            /// <summary>
            /// People who would be inputting new details to the inventory database or modifying current details, such as fee schedule or billing scheme with fees.
            /// </summary>
            Inventory,
            /// <summary>
            /// People who manage the direct mail marketing, just as newsletters and promotional items.
            /// </summary>
            Marketing,
            /// <summary>
            /// Exporting or importing data to/from the system.
            /// </summary>
            ImportExport,
            /// <summary>
            /// Arrange patient documents or other paper imports.
            /// </summary>
            Scanning,
            /// <summary>
            /// This would be for whoever creates and modifies permissions for users.
            /// </summary>
            Permissions,
            /// <summary>
            /// This is for whomever creates and modifies users in the system and has little restriction on what they can do. Many of the other permission can over-ride this one.
            /// </summary>
            Users,
            /// <summary>
            /// The minimum permissions required is used for simple logins. Due to HIPPA related restrictions, data can not be entered without a login.
            /// </summary>
            SignIn,
            /// <summary>
            /// This will allow a user to temporarily over-ride all the permissions to access personnel for emergencies. Within any system, it is usually only for a specific time period and every access to the system is audited and logged.
            /// </summary>
            _EmergencyAccess,
            /// <summary>
            /// This is the digital signature of a user and its corresponding permission. If a practice has a strict way of assigning hierarchy in reviewing a users competency, then may one would require a digital signature just to show occurrence and to further assign messages accordingly.
            /// </summary>
            _Signing,
            /// <summary>
            /// This one determines if a program can access outside data, such as in legacy administrators.
            /// </summary>
            _AppData,
            /// <summary>
            /// This determines if a user can update the office selection.
            /// </summary>
            _SelectOffice,
            /// <summary>
            /// This determines is a user can connect to other servers.
            /// </summary>
            _SetServer,
            /// <summary>
            /// This would be for who ever can manage databases, such as the system owner.
            /// </summary>
            _Administration,
        }
        /// <summary>
        /// These are the access types to the application.
        /// </summary>
        public enum type
        {
            /// <summary>
            /// No access.
            /// </summary>
            None = 0,
            /// <summary>
            /// An access is no longer authorized.
            /// </summary>
            Expired = 1,
            /// <summary>
            /// Access is restricted.
            /// </summary>
            Restricted = 2,
            /// <summary>
            /// Access is being abused.
            /// </summary>
            Violated = 4,
            /// <summary>
            /// An access that is for trial only.
            /// </summary>
            Trial = 8,
            /// <summary>
            /// An access that is for provisional use only.
            /// </summary>
            Provisional = 16,
            /// <summary>
            /// A single provider is authorized.
            /// </summary>
            Single = 32,
            /// <summary>
            /// ONE providers is authorized.
            /// </summary>
            One = 64,
            /// <summary>
            /// TWO providers are authorized.
            /// </summary>
            Two = 128,
            /// <summary>
            /// THREE providers are authorized.
            /// </summary>
            Three = 256,
            /// <summary>
            /// FOUR providers are authorized.
            /// </summary>
            Four = 512,
        }
        #endregion
        #region Public Functions

        internal bool ActivateEmergencyAccess()
        {
            mbEmergencyAccessActive = CheckEmergencyAccess();
            return mbEmergencyAccessActive;
        }

        /// <summary>
        /// This is used to get the name of any patient in the demographics.
        /// </summary>
        /// <param name="DistributionPatientID">The patient ID to name.</param>
        /// <returns>The name, or none if the patient does not exist.</returns>
        internal string GetPatientName(int DistributionPatientID)
        {
            string sPatientName = "";

            string sSQL = BuildSelectString("FirstName, Initial, LastName", "Demographics") + " WHERE PatientID=" + DistributionPatientID.ToString();
            string sResultXML = GetDataRow(sSQL);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sResultXML);
            
            if (dr.ReadLine() != null)
            {
                sPatientName = dr["FirstName"] + " ";
                if (dr["Initial"].Length > 0)
                {
                    sPatientName = sPatientName + dr["Initial"] + " ";
                }
                sPatientName = sPatientName + dr["LastName"];
            }
            return sPatientName;
        }


        /// <summary>
        /// This is used to get basic profile data from the demographic.
        /// </summary>
        /// <param name="nID">The patient ID.</param>
        /// <returns>The profile, or none if the patient does not exist.</returns>
        internal  string GetPatientProfile(int nID)
        {
            string sPatientName = "";

            string sSQL = BuildSelectString("Race, Ethnicity, Sex, PatientCode", "Demographics") + " WHERE PatientID=" + nID.ToString();
            string sResultXML = GetDataRow(sSQL);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sResultXML);
            if (dr.ReadLine() != null)
            {
                sPatientName = dr["Race"] + "|" + dr["Ethnicity"] + "|" + dr["Sex"] + "|" + (dr["PatientCode"] == "CA" ? "Cash" : "Insurance");
            }
            return sPatientName;
        }

        /// <summary>
        /// This is used to get the patient communication preference for updates.
        /// </summary>
        /// <param name="DistributionPatientID">The patient ID to obtain the preference from.</param>
        /// <returns>The communication preference as CA = call, NE = none, TE = text, EM = email.</returns>
        internal string GetCommunicationPreference(int DistributionPatientID)
        {
            string sSQL = "SELECT ComPref FROM Demographics WHERE PatientID=" + DistributionPatientID.ToString();
            string sResultXML = GetDataRow(sSQL);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sResultXML);
            if (dr.ReadLine() != null)
            {
                return dr["ComPref"];
            }
            return string.Empty;
        }
        /// <summary>
        /// This is used to get the date of birth.
        /// </summary>
        /// <param name="DistributionPatientID">The patient ID.</param>
        /// <returns>The date of birth, or the current date if none is known.</returns>
        internal DateTime GetDOB(int DistributionPatientID)
        {
            string sSQL = "SELECT DOB FROM Demographics WHERE PatientID=" + DistributionPatientID.ToString();
            string sResultXML = GetDataRow(sSQL);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sResultXML);
            if (dr.ReadLine() != null)
            {
                try
                {
                    if (dr["DOB"].Length > 0)
                    {
                        return System.Convert.ToDateTime(dr["DOB"]);
                    }
                    else { return DateTime.Now; }
                }
                catch { }
            }
            return DateTime.Now;
        }
        internal string GetDOBDiff(string dtPeriod, int dDiff)
        {
            try
            {
                DateTime dt = DateTime.Parse(dtPeriod);
                dt = dt.AddYears(dDiff * -1);
                return dt.ToString();
            }
            catch { }
            return DateTime.Now.ToString();
        }
        internal bool GetDoNotSubmitSecondary(int nInsuranceID)
        {
            string sSQL = "SELECT DoNotSubmit FROM InsuranceCompany WHERE InsuranceCompanyID=" + nInsuranceID.ToString();
            string sResultXML = GetDataRow(sSQL);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sResultXML);
            if (dr.ReadLine() != null)
            {
                return dr["DoNotSubmit"].ToLower().StartsWith("t");
            }
            return false;
        }

        /// <summary>
        /// This is used to verify if the user is of that provider..
        /// </summary>
        /// <param name="DistributionPatientID">The patient ID.</param>
        /// <param name="nProviderID">The provider to check.</param>
        /// <returns>True if the provider is the attending one of the patient.</returns>
        internal bool CheckProvider(int DistributionPatientID, string nProviderID)
        {
            string sSQL = "SELECT Attending FROM Demographics WHERE PatientID=" + DistributionPatientID.ToString();
            string sResultXML = GetDataRow(sSQL);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sResultXML);

            if (dr.ReadLine() != null)
            {
                try
                {
                    return (dr["Attending"] == nProviderID);
                }
                catch { }
            }
            return false;
        }

        /// <summary>
        /// This gets the current provider full name, even from multiple records.
        /// </summary>
        /// <returns>The full provider name.</returns>
        internal string GetCurrentProviderName(bool bIncludeTitle)
        {
            string sName = "";
            string sSQL = BuildSelectString("Attending", "Demographics") + " WHERE PatientID=" + CurrentPatient;
            string sResultXML = GetDataRow(sSQL);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sResultXML);
            if(dr.ReadLine()!=null)
            {
                if(dr["Attending"].Length>0)
                {
                    sName = GetProviderName(dr["Attending"],bIncludeTitle);
                }
            }
            return sName;
        }
        
        /// <summary>
        /// This is used to get the current practice name configured.
        /// </summary>
        /// <returns>The practice name, or none if not configured</returns>
        internal string GetCurrentPracticeName()
        {
            string sName = "";
            string sOffice = GetUserVariable<string>("CurrentOffice", "1");
            string sSQL = "SELECT Name FROM OfficeData WHERE OfficeDataID="+sOffice;
            string sResultXML = GetDataRow(sSQL);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sResultXML);
            if (dr.ReadLine() != null)
            {
                if (dr["Name"].Length > 0)
                {
                    sName = dr["Name"];
                }
            }
            return sName;
        }

        /// <summary>
        /// This gets the current office configured.
        /// </summary>
        /// <returns>The office ID, or 1 if not configured</returns>
        internal string GetCurrentOffice()
        {
            string sName = "1";
            sName = GetUserVariable<string>("CurrentOffice","1");
            if (sName.Length == 0)
            {
                sName = "1";
            }
            return sName;
        }

        /// <summary>
        /// This will completely clear the database of all patient data. It should only be used for administrative tasks and backing up.
        /// </summary>
        internal void DeleteDatabase()
        {
            ClearDatabase(null);
        }

        /// <summary>
        /// This is used to prepare a string for encryption, and then encrypt it.
        /// </summary>
        /// <param name="sValue">The unencrypted string.</param>
        /// <returns>The encrypted string.</returns>
        internal string ConvertToString(string sValue)
        {
            // calculate digit to add to check for errors due to character changes
            // and add to string
            ushort tmpcrc = SOAPUtil.ByteArrayUtil.CRCUpdate((ushort)0, sValue);
            sValue = sValue + tmpcrc.ToString("00000");
            // now, mix characters
            StringBuilder sMixed = new StringBuilder();
            for (int i = 0; i < sValue.Length; i += 4)
            {
                if (i < sValue.Length - 1)
                {
                    sMixed.Append(sValue[i + 1]);
                }
                if (i < sValue.Length - 2)
                {
                    sMixed.Append(sValue[i + 2]);
                }
                if (i < sValue.Length - 3)
                {
                    sMixed.Append(sValue[i + 3]);
                }
                sMixed.Append(sValue[i]);
            }
            sValue = sMixed.ToString();
            // now encrypt
            UTF8Encoding ue = new UTF8Encoding();
            byte[] bb;
            if (ComputerSN.Length == 0)
            {
                bb = ue.GetBytes(zipPW);
            }
            else
            {
                bb = ue.GetBytes(ComputerSN);
            }
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(bb, bb), CryptoStreamMode.Write);
            StreamWriter sw = new StreamWriter(cs);
            sw.Write(sValue);
            sw.Flush();
            cs.FlushFinalBlock();
            sw.Flush();
            return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);

        }

        /// <summary>
        /// This will remove any encryption from the string (if necessary).
        /// </summary>
        /// <param name="sValue">The encrypted string.</param>
        /// <returns>The unencrypted string or empty if bad.</returns>
        internal string ConvertFromString(string sValue)
        {
            return ConvertFromString(sValue, true);
        }

        /// <summary>
        /// This will remove any encryption from the string (if necessary).
        /// </summary>
        /// <param name="sValue">The encrypted string.</param>
        /// <returns>The unencrypted string or empty if bad.</returns>
        internal string ConvertFromString(string sValue, bool bOld)
        {
            if (sValue.Length == 0)
            {
                return sValue;
            }
            // now decrypt
            UTF8Encoding ue = new UTF8Encoding();
            byte[] bb;
            if (ComputerSN.Length == 0)
            {
                bb = ue.GetBytes(zipPW);
            }
            else
            {
                bb = ue.GetBytes(ComputerSN);
            }
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream(Convert.FromBase64String(sValue));
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(bb, bb), CryptoStreamMode.Read);
            StreamReader sr = new StreamReader(cs);
            sValue = sr.ReadToEnd();
            // now, unmix characters
            StringBuilder sMixed = new StringBuilder();
            for (int i = 0; i < sValue.Length; i += 4)
            {
                if (i < sValue.Length - 3)
                {
                    sMixed.Append(sValue[i + 3]);
                    sMixed.Append(sValue[i]);
                    sMixed.Append(sValue[i + 1]);
                    sMixed.Append(sValue[i + 2]);
                }
                else if (i < sValue.Length - 2)
                {
                    sMixed.Append(sValue[i + 2]);
                    sMixed.Append(sValue[i]);
                    sMixed.Append(sValue[i + 1]);
                }
                else if (i < sValue.Length - 1)
                {
                    sMixed.Append(sValue[i + 1]);
                    sMixed.Append(sValue[i]);
                }
                else
                {
                    sMixed.Append(sValue[i]);
                }
            }
            sValue = sMixed.ToString();
            // compare check digit
            string sTempCheck = sValue.Substring(sValue.Length - 5);
            sValue = sValue.Substring(0, sValue.Length - 5);
            if (SOAPUtil.ByteArrayUtil.CRCUpdate((ushort)0, sValue).ToString("00000") != sTempCheck)
            {
                sValue = string.Empty; // invalid value, did not decrypt properly
            }
            return sValue;
        }

        /// <summary>
        /// This is used to convert an image file the file name supplied to a string..
        /// </summary>
        /// <param name="sFile">The file name.</param>
        /// <returns>The base64 string or EMPTY if file does not exist.</returns>
        internal string ConvertToBase64(string sFile)
        {
            string sResult = string.Empty;
            try
            {
                if (File.Exists(sFile))
                {
                    Image img = Image.FromFile(sFile);
                    MemoryStream ms = new MemoryStream();
                    img.Save(ms, ImageFormat.Gif);
                    sResult = Convert.ToBase64String(ms.ToArray());
                    ms.Close();
                    img.Dispose();
                    img = null;
                }
            }
            catch { } // ignore bad image formats
            return sResult;
        }

        /// <summary>
        /// This is used to convert an HTML file the file name supplied to a string..
        /// </summary>
        /// <param name="sFile">The file name.</param>
        /// <returns>The base64 string or EMPTY if file does not exist.</returns>
        internal string ConvertHTMLFileToBase64(string sFile)
        {
            string sResult = string.Empty;
            try
            {
                if (File.Exists(sFile))
                {
                    FileStream fs = File.Open(sFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    MemoryStream ms = new MemoryStream();
                    ms.SetLength(fs.Length);
                    fs.Read(ms.GetBuffer(), 0, (int)fs.Length);
                    sResult = Convert.ToBase64String(ms.ToArray());
                    ms.Close();
                    fs.Close();
                }
            }
            catch { } // ignore unreadable files
            return sResult;
        }
        /// <summary>
        /// This is used to convert a string to base64.
        /// </summary>
        /// <param name="sHTML">The HTML text.</param>
        /// <returns>The base64 string or EMPTY if string is empty.</returns>
        internal string ConvertHTMLToBase64(string sHTML)
        {
            string sResult = string.Empty;
            try
            {
                sResult = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(sHTML));
            }
            catch { } // ignore bad input
            return sResult;
        }
        internal T ConvertFromBase64<T>(string sData)
        {
            T xResult = default(T);
            try
            {
                MemoryStream ms = new MemoryStream(Convert.FromBase64String(sData));
                StreamReader sr = new StreamReader(ms);
                object retValue = (object)sr.ReadToEnd();
                ms.Close();
                return (T)retValue;
            }
            catch { } // ignore bad input
            return xResult;
        }

        /// <summary>
        /// This is used to convert an image to a string.
        /// </summary>
        /// <param name="img">The image pointer.</param>
        /// <returns>The base64 string or EMPTY if image reference is null.</returns>
        internal string ConvertToBase64(Image img)
        {
            string sResult = string.Empty;
            try
            {
                if (img != null)
                {
                    MemoryStream ms = new MemoryStream();
                    img.Save(ms, ImageFormat.Gif);
                    sResult = Convert.ToBase64String(ms.ToArray());
                    ms.Close();
                }
            }
            catch (Exception) { } // ignore bad image formats
            return sResult;
        }

        /// <summary>
        /// This will convert a base64 string to an image.
        /// </summary>
        /// <param name="s64">The base64 string.</param>
        /// <returns>A pointer to the image or none on fail.</returns>
        internal Image ConvertFromBase64(string s64)
        {
            Image img;
            try
            {
                MemoryStream ms = new MemoryStream(Convert.FromBase64String(s64));
                using (Image imgTemp = Image.FromStream(ms))
                {
                    img = new Bitmap(imgTemp);
                }
                ms.Close();
                return img;
            }
            catch { } // ignore bad image formats
            return null;
        }

        /// <summary>
        /// This will convert a base64 string to an HTML string.
        /// </summary>
        /// <param name="s64">The base64 string.</param>
        /// <returns>A HTML formatted string or blank.</returns>
        internal string ConvertHTMLFromBase64(string s64)
        {
            string sResult = "";
            try
            {
                MemoryStream ms = new MemoryStream(Convert.FromBase64String(s64));
                StreamReader sr = new StreamReader(ms);
                sResult = sr.ReadToEnd();
                ms.Close();
                return sResult;
            }
            catch { } // ignore bad input
            return "";
        }

        /// <summary>
        /// This will give the built-in provider account all permissions if it has none.
        /// </summary>
        internal void VerifyJames()
        {
            string sSQL = BuildSelectString("*", "Providers") + " WHERE " + CheckEncryption("FirstName","Providers",false)+" LIKE 'Morgan' AND "+CheckEncryption("LastName","Providers",false) + " LIKE 'Quavotia'";
            string sResultXML = GetDataRow(sSQL);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sResultXML);
            if (dr.ReadLine() != null)
            {
                if (dr["Permissions"].Length == 0)
                {
                    StringBuilder sbPermissions = new StringBuilder();
                    sbPermissions.AppendLine("Morgan");
                    sbPermissions.AppendLine("Quavotia");
                    for (permissiontypes pt = permissiontypes._None; pt.ToString().Length>2; pt++)
                    {
                        if (pt != permissiontypes._None)
                        {
                            string sPermission = pt.ToString();
                            if (sPermission.StartsWith("_"))
                            {
                                sPermission = sPermission.Substring(1);
                            }
                            sbPermissions.Append(sPermission);
                            sbPermissions.AppendLine("_2");
                        }
                    }
                    Dictionary<string, string> lData = new Dictionary<string, string>();
                    lData.Add("Permissions", ConvertToString(sbPermissions.ToString()));
                    lData.Add("Password", "<DEFAULT_PASSWORD>");
                    sSQL = BuildUpdateString(lData, "Providers") + " WHERE ProvidersID=" + dr["ProvidersID"];
                    ExecuteDataCommand(sSQL);
                }
            }
        }

        internal int GetInactivityInterval()
        {
            int nResult = 0;
            try
            {
                string sInactivityInterval = this.GetUserVariable<string>("InactivityInterval");
                if (sInactivityInterval.Length == 0)
                {
                    nResult = 0;
                }
                else
                {
                    nResult = Convert.ToInt32(ConvertFromString(sInactivityInterval));
                }
                sInactivityInterval = this.GetUserVariable<string>("EncryptData");
                if (sInactivityInterval.Length > 0)
                {
                    bEncryptData = ConvertFromString(sInactivityInterval).ToLower().StartsWith("t");
                }
            }
            catch { }
            return nResult;
        }
        /// <summary>
        /// This is used to reset the session on logoff.
        /// </summary>
        internal void LogOff()
        {
            mbEmergencyAccessActive = false;
            CurrentProvider = -1;
            CurrentUser = -1;
            CurrentPatient = -1;
            msPer = string.Empty;
        }

        /// <summary>
        /// This is used to audit a transaction in the system for the current patient.
        /// </summary>
        /// <param name="sItem">The text of the XML transaction.</param>
        /// <param name="sAction">The transaction action.</param>
        internal void Audit(string sItem, string sAction, string sExtra)
        {
            Audit(sItem, CurrentPatient, sAction, sExtra);
        }

        /// <summary>
        /// This is used to audit a transaction in the system.
        /// </summary>
        /// <param name="sItem">The text of the XML transaction.</param>
        /// <param name="sAction">The transaction action.</param>
        internal void Audit(string sItem, int nPatientID, string sAction, string sExtra)
        {
            if (nPatientID < 0)
            {
                if (CurrentPatient > 0)
                {
                    nPatientID = CurrentPatient;
                }
            }
            if (AuditDisabled)
            {
                return;
            }
            string sSQL = "SELECT TOP 1 * FROM Audit ORDER BY ID Desc";
            string sFieldValues = GetDirectDataRow(sSQL, AuditsServer);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sFieldValues);
            if (dr.ReadLine() != null)
            {
                sFieldValues = dr["AuditID"] + "~" + dr["AuditDate"] + "~" + dr["UserID"] + "~" + dr["ProviderID"] + "~" + dr["PatientID"] + "~" + dr["VisitID"] + "~" + dr["AuditItem"];

            }
            sSQL = "INSERT INTO Audit (";
            sSQL = sSQL + "AuditID, ";
            sSQL = sSQL + "AuditDate, ";
            sSQL = sSQL + "Action, ";
            sSQL = sSQL + "UserID, ";
            sSQL = sSQL + "ProviderID, ";
            sSQL = sSQL + "PatientID, ";
            sSQL = sSQL + "VisitID, ";
            sSQL = sSQL + "OfficeID, ";
            sSQL = sSQL + "AuditItem, ";
            sSQL = sSQL + "CheckSum";
            sSQL = sSQL + ") VALUES (";
            sSQL = sSQL + "#ID#, '";
            sSQL = sSQL + DateTime.Now.ToString() + "', '";
            sSQL = sSQL + (sAction ?? string.Empty).Replace("'", "''") + "', ";
            sSQL = sSQL + CurrentUser + ", ";
            sSQL = sSQL + CurrentProvider.ToString() + ", ";
            sSQL = sSQL + nPatientID.ToString() + ", ";
            sSQL = sSQL + CurrentVisit.ToString() + ", ";
            sSQL = sSQL + GetCurrentOffice() + ", ";
            if (Verbose)
            {
                sSQL = sSQL + "'" + ConvertToString(sItem + " " + sExtra) + "', ";
            }
            else
            {
                sSQL = sSQL + "'" + ConvertToString(sItem) + "', ";
            }
            sSQL = sSQL + "'" + ConvertToString(sFieldValues) + "'";
            sSQL = sSQL + ")";
            try
            {
                ExecuteDirectInsertCommand(sSQL, "AuditID", "Audit", AuditsServer);
            }
            catch{ }
        }

        internal string RetrieveBlob(string sPatientID, string sID)
        {
            ConfirmDatabase(Convert.ToInt32(sPatientID));
            string sSQL = "";
            if (EncryptData("+Blob|Blobs+"))
            {
                sSQL = "SELECT IndexID, CONVERT(varchar(MAX), DecryptByKey(Blob)) as Blob FROM Blobs WHERE ImageID=" + sID + " ORDER BY IndexID";
            }
            else
            {
                sSQL = "SELECT IndexID, Blob FROM Blobs WHERE ImageID=" + sID + " ORDER BY IndexID";
            }
            StringBuilder blob = new StringBuilder();
            string result = GetImageRow(sSQL);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(result);
            while (dr.ReadLine() != null)
            {
                blob.Append(dr["Blob"]);
            }
            return blob.ToString();
        }

        /// <summary>
        /// This will confirm that the image database is selected.
        /// </summary>
        /// <param name="nID">The patient ID.</param>
        /// <returns>True if they were different.</returns>
        internal bool ConfirmDatabase(int nID)
        {
            int nDatabase = (nID / mnImageDatabaseSize) + 1;
            bool bResult = (mnCurrentDatabase != nDatabase);
            mnCurrentDatabase = nDatabase;
            string sName = "ClientImages" + nDatabase.ToString("00000");
            if (!lImageDatabases.Contains("ClientImages" + nDatabase.ToString("00000")))
            {
                CreateImageDatabase(sName);
            }
            return bResult;
        }
        private void dsc_DataReady(object sender, string sData)
        {
            sRemoteResponse = sData;
        }

        /// <summary>
        /// This is used to remove all reference to a single patient.
        /// </summary>
        /// <param name="sPatientID">The patient ID to remove.</param>
        internal void RemovePatient(string sPatientID)
        {
            foreach(string sTable in lTableFields.Keys)
            {
                if (lTableFields[sTable].Contains("PatientID"))
                {
                    if (sTable == "Images")
                    {
                        string sSQL = BuildSelectString("*", "Images") + " WHERE PatientID=" + sPatientID;
                        string sResult = GetDataRow(sSQL);
                        this.ConfirmDatabase(Convert.ToInt32(sPatientID));
                        DataReaderClass.DataReader drRead = new DataReaderClass.DataReader(sResult);
                        while (drRead.ReadLine() != null)
                        {
                            ExecuteImageCommand("DELETE Blobs WHERE ImageID=" + drRead["ImageID"]);
                        }
                        ExecuteDataCommand("DELETE " + sTable + " WHERE PatientID=" + sPatientID);
                    }
                    else
                    {
                        ExecuteDataCommand("DELETE " + sTable + " WHERE PatientID=" + sPatientID);
                    }
                }
            }
        }

        internal bool CheckDescriptionForCoPay(string sDescription)
        {
            if (sDescription.ToLower().IndexOf("copay") >= 0 || sDescription.ToLower().IndexOf("co-pay") >= 0 || sDescription.ToLower().IndexOf("coins") >= 0 || sDescription.ToLower().IndexOf("co-ins") >= 0)
            {
                return true;
            }
            return false;
        }
        internal bool CheckDescriptionForDeductible(string sDescription)
        {
            if (sDescription.ToLower().IndexOf("dedu") == 0)
            {
                return true;
            }
            return false;
        }
        internal List<string> GetDateSince(string sSince)
        {
            List<string> lDates = new List<string>();
            lDates.Add(sSince);
            string sSQL = "SELECT ExamDetails.ExamID, Visits.VisitDate FROM ExamDetails ";
            sSQL += " INNER JOIN Visits ON Visits.VisitID=ExamDetails.VisitID";
            sSQL += " WHERE ExamDetails.PatientID=" + CurrentPatient + " AND ExamDetails.VisitID=" + CurrentVisit.ToString();
            string sResult = GetDataRow(sSQL);
            DataReaderClass.DataReader drRead = new DataReaderClass.DataReader(sResult);
            if (drRead.ReadLine() != null)
            {
                lDates.Add(Convert.ToDateTime(drRead["VisitDate"]).ToShortDateString());
                if (drRead["ExamID"].StartsWith("-"))
                {
                    sSQL = "SELECT ExamDetails.ExamID, Visits.VisitDate FROM ExamDetails ";
                    sSQL += " INNER JOIN Visits ON Visits.VisitID=ExamDetails.VisitID";
                    sSQL += " WHERE ExamDetails.PatientID=" + CurrentPatient + " AND ExamDetails.ExamID=" + drRead["ExamID"].Substring(1);
                    sResult = GetDataRow(sSQL);
                    drRead = new DataReaderClass.DataReader(sResult);
                    if (drRead.ReadLine() != null)
                    {
                        try
                        {
                            lDates.Add(Convert.ToDateTime(drRead["VisitDate"]).ToShortDateString());
                        }
                        catch { }
                    }
                }

            }
            return lDates;
        }

        internal string GetCCDDate(string dateTime)
        {
            try
            {
                return GetCCDDate(Convert.ToDateTime(dateTime));
            }
            catch {  }
            return string.Empty;
        }

        internal string GetCCDDate()
        {
            return GetCCDDate(DateTime.Now);
        }

        internal string GetCCDDate(DateTime dateTime)
        {
            return dateTime.ToString("yyyyMMddHHmmss").Replace(":","");
        }

        internal string GetRaceCode(string sRace)
        {
            string sResult = "2106-3";
            switch (sRace)
            {
                case "White":
                    sResult = "2106-3";
                    break;
                case "American Indian":
                    sResult = "1002-5";
                    break;
                case "Black":
                    sResult = "2054-5";
                    break;
                case "Asian":
                    sResult = "2028-9";
                    break;
                case "Other Pacific Islander":
                    sResult = "2076-8";
                    break;
                case "Other":
                    sResult = "2131-1";
                    break;
                case "Declines to Specify":
                    sResult = "ASKU";
                    break;
            }
            return sResult;
        }

        public Dictionary<string, string> LanguageCodes
        {
            get
            {
                if (lLanguageCodes.Count == 0)
                {
                    LoadCodes();
                }
                return lLanguageCodes;
            }
        }

        private void LoadCodes()
        {
            if (lLanguageCodes.Count == 0)
            {
                string sSQL = "SELECT * FROM LanguageCodes";
                string sResult = GetDataRow(sSQL);
                DataReaderClass.DataReader drRead = new DataReaderClass.DataReader(sResult);
                while (drRead.ReadLine() != null)
                {
                    lLanguageCodes.Add(drRead["Description"], drRead["Code"]);
                }
            }

        }
        internal string GetLanguage(string sCode)
        {
            if (lLanguageCodes.Count == 0)
            {
                LoadCodes();
            }

            foreach (string Language in lLanguageCodes.Keys)
            {
                if (lLanguageCodes[Language] == sCode)
                {
                    return Language;
                }
            }
            return "Please Select";

        }
        internal int GetAge()
        {
            int nAge = 0;
            string sSQL = "SELECT DOB FROM Demographics WHERE PatientID=" + CurrentPatient.ToString();
            string sResult = GetDataRow(sSQL);
            DataReaderClass.DataReader drRead = new DataReaderClass.DataReader(sResult);
            if (drRead.ReadLine() != null)
            {
                try
                {
                    if (drRead["DOB"].Length > 0)
                    {
                        DateTime dtPatient = Convert.ToDateTime(drRead["DOB"]);
                        DateTime dtToday = DateTime.Today;
                        nAge = dtToday.Year - dtPatient.Year;
                        if (dtPatient.Date > dtToday.AddYears(-nAge))
                        {
                            nAge--;
                        }
                    }
                }
                catch { }
            }
            return nAge;
        }
        internal string GetCurrentVisitDate()
        {
            string sSQL = "SELECT VisitDate from Visits WHERE VisitID=" + CurrentVisit.ToString();
            string sResult = GetDataRow(sSQL);
            DataReaderClass.DataReader drRead = new DataReaderClass.DataReader(sResult);
            if (drRead.ReadLine() != null)
            {
                return drRead["VisitDate"];
            }
            return DateTime.Now.ToString();
        }
        internal void ExportDatabase(string sFileName)
        {
            ExportDatabase(sFileName, dcSqlServer);
        }

        internal void ExportDatabase(string sFileName, SqlConnection dcServer)
        {
        }

        private void StreamZipFile(string sFileName, DataSet ds, int nSegmentSize)
        {
            MemoryStream xmlStream = new MemoryStream();
            ds.WriteXml(xmlStream);
            xmlStream.Seek(0, SeekOrigin.Begin);
            using (GZipStream compressionStream = new GZipStream(new FileStream(sFileName, FileMode.Create, FileAccess.Write), CompressionMode.Compress) )
            {
                xmlStream.CopyTo(compressionStream);
                compressionStream.Close();
            }
            xmlStream.Close();
        }

        /// <summary>
        /// This is to import a patient from a file and add it to the current database.
        /// </summary>
        /// <param name="sFileName">The name of the file.</param>
        internal void ImportDatabase(string sFileName)
        {
            ImportDatabase(sFileName, dcSqlServer);
        }

        internal void ImportDatabase(string sFileName, SqlConnection dcServer)
        {
        }
        internal void MergeDatabase(string sFileName, string sTable)
        {
        }

        internal string GetSnomedCode(string sItem)
        {
            if (lSnomedCodes.Count == 0)
            {
                lSnomedCodes.Add("unknown if ever", "266927001");
                lSnomedCodes.Add("every day", "449868002");
                lSnomedCodes.Add("some days", "428041000124106");
                lSnomedCodes.Add("former smoker", "8517006");
                lSnomedCodes.Add("never smoked", "266919005");
                lSnomedCodes.Add("heavy smoker", "428071000124103");
                lSnomedCodes.Add("light smoker", "428061000124105");
                lSnomedCodes.Add("smoker - current status unknown","77176002");
            }
            foreach (string Key in lSnomedCodes.Keys)
            {
                if (sItem.IndexOf(Key) >= 0)
                {
                    return lSnomedCodes[Key];
                }
            }
            return "";
        }

        public bool ShowButtonBar
        {
            get { return bShowButtonBar; }
            set { bShowButtonBar = value; }
        }

        #endregion
    }
    /// <summary>
    /// This is used to setup strong column data and types during export and import.
    /// </summary>
    class ColumnType
    {
        public string Name = string.Empty;
        public string Type = string.Empty;
        public string Length = string.Empty;
        public ColumnType(string sName, string sType, string sLength)
        {
            Name = sName;
            Type = sType;
            if (Convert.ToInt32(sLength) > 9000)
            {
                Length = "MAX";
            }
            else
            {
                Length = sLength;
            }
        }
    }
    public class UserVariable
    {
        public String ID { get; set; }
        public String Value { get; set; }
        public bool PracticeWide { get; set; }

        public UserVariable(string sID, string sValue, bool bPracticeWide)
        {
            ID = sID;
            Value = sValue;
            PracticeWide = bPracticeWide;
        }
    }
}
