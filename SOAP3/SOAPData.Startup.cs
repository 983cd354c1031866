/*
 * Inserts appointments and checks an access key against the current database at startup.
 * InitializeComponent reads providers, offices and visit counts, may show an InitialData dialog
 * when either list is empty, then takes the stored key from the base64 "ProcessInfo" user variable
 * or fetches one through CheckSupport(GetKeyPair()) and hands it to Validate. Validate sets the
 * shared m_Type, nType and sbError, and tells the caller through bRefresh whether a new key should
 * be fetched. GetKeyPair builds the request from the same tables plus a machine ID from
 * CheckMachineID, which caches it in sMachineID.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Management;
using System.Text;
using System.Threading;
using System.Security.Cryptography;
using NewPatient;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;

namespace SOAP3

{
    public partial class SOAPData
    {
        /// <summary>
        /// Inserts the row through BuildInsertString and ExecuteInsertCommand and writes the
        /// returned ID back to app.AppointmentID. Only Description goes through
        /// ProcessStringForSQL; the dates are formatted with DateTime.ToString in the current
        /// culture.
        /// </summary>
        public void AddNewAppointment( Calendar.Appointment app, bool bCommit )
        {
            Dictionary<string, string> sList = new Dictionary<string, string>();
            sList.Add("AppointmentID","#ID#");
            sList.Add("PatientID",app.PatientID.ToString());
            sList.Add("ProviderID",app.ProviderID.ToString());
            sList.Add("Description",this.ProcessStringForSQL(app.Description, true));
            sList.Add("StartDate",app.StartDate.ToString());
            sList.Add("EndDate",app.EndDate.ToString());
            sList.Add("Category",app.Category);
            string strCommand = this.BuildInsertString(sList,"Appointments");
            int nID = this.ExecuteInsertCommand(strCommand,"AppointmentID","Appointments");
            app.AppointmentID = nID;
        }
        
        /// <summary>
        /// Returns false when the dialog reports SetSetver, when the dialog is cancelled while
        /// providers exist, or when no key validates; otherwise it returns true. Only providers
        /// whose Active value does not start with "f" count, and an active provider whose name from
        /// GetProviderName is blank is deleted. The visit count comes from the TOP 2 query and is
        /// replaced by COUNT(*) when that query succeeds. A stored key that validates but asks for
        /// a refresh is fetched once more and saved. A stored key that fails is replaced by a fresh
        /// one; if that also fails, ProcessInfo is deleted.
        /// </summary>
        public bool InitializeComponent()
        {
            this.Log("InitializeComponent", "Start");

            bool rv = true;

            StringBuilder sbKey = new StringBuilder();
            sbKey.Append(Application.ProductVersion + "~");

            List<string> sProviders = new List<string>();
            List<string> sOffices = new List<string>();

            string cmd = this.BuildSelectString("FirstName, LastName, Initial, City, State, ProvidersID, Active", "Providers");
            string s = this.GetDataRow(cmd);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(s);
            int nPrimaryProvider = -1;
            sbKey.Append("{");
            Providers.Clear();
            while (dr.ReadLine() != null)
            {
                if (!dr["Active"].ToLower().StartsWith("f"))
                    sProviders.Add( dr["FirstName"] + dr["LastName"] + dr["Initial"] + dr["City"] + dr["State"]);
				this.Log("Providers", dr["FirstName"] + dr["LastName"] + dr["Initial"] + dr["City"] + dr["State"]);

                if (nPrimaryProvider < 0)
                {
                    nPrimaryProvider = Convert.ToInt32(dr["ProvidersID"]);
                    sbKey.Append(sProviders[sProviders.Count-1]);
                }
                else
                    sbKey.Append("," + sProviders[sProviders.Count - 1]);

                if (!dr["Active"].ToLower().StartsWith("f"))
                {
                    string sProv = this.GetProviderName(dr["ProvidersID"], false).Trim();
                    if (sProv.Length > 0 && !Providers.ContainsKey(sProv))
                        Providers.Add(sProv, Convert.ToInt32(dr["ProvidersID"]));
                    else if (sProv.Length == 0)
                    {
                        int nProvidersID;
                        if (int.TryParse(dr["ProvidersID"], out nProvidersID))
                            this.ExecuteDataCommand("DELETE FROM Providers WHERE ProvidersID=" + nProvidersID.ToString());
                    }
                }
            }
			this.Log("nPrimaryProvider", nPrimaryProvider.ToString());
            sbKey.Append("}~");

            cmd = "SELECT Name, Address1, City, State from OfficeData";
            s = this.GetDataRow(cmd);
            dr = new DataReaderClass.DataReader(s);
            sbKey.Append("{");
            while (dr.ReadLine() != null)
            {
                sOffices.Add(dr["Address1"]+dr["City"]+dr["State"]);
				this.Log("OfficeData", dr["Address1"]+dr["City"]+dr["State"]);
                if (sOffices.Count > 1)
                    sbKey.Append(",");
                sbKey.Append(dr["Name"] + " " + sOffices[sOffices.Count - 1]);
            }
            sbKey.Append("}~");

            if (sProviders.Count == 0 || sOffices.Count == 0)
            {
                if (sProviders.Count == 0 || sOffices.Count == 0)
                {
					this.Log("InitialData", "");
                    InitialData cInitialData = new InitialData(this);

                    if (cInitialData.ShowDialog() == DialogResult.OK)
                    {	
						if ( cInitialData.SetSetver == true ) {
							rv = false;
							MessageBox.Show("Please Restart");
							return rv;	
						}						
						
                        cmd = this.BuildSelectString("FirstName, LastName, Initial, City, State, ProvidersID", "Providers");
                        s = this.GetDataRow(cmd);
                        dr = new DataReaderClass.DataReader(s);
                        
                        nPrimaryProvider = -1;
                        while (dr.ReadLine() != null)
                        {
                            sProviders.Add(dr["FirstName"] + dr["LastName"] + dr["Initial"] + dr["City"] + dr["State"]);
                            if (nPrimaryProvider < 0)
                                nPrimaryProvider = Convert.ToInt32(dr["ProvidersID"]);
                        }

                        cmd = "SELECT Address1, City, State from OfficeData";
                        s = this.GetDataRow(cmd);
                        dr = new DataReaderClass.DataReader(s);

                        while (dr.ReadLine() != null)
                            sOffices.Add(dr["Address1"] + dr["City"] + dr["State"]);
                    }
                    else if (sProviders.Count != 0)
                    {
                        rv = false;
                        return rv;
                    }
                }
            }

            cmd = "SELECT TOP 2 VisitDate from Visits ORDER BY VisitDate";
            s = this.GetDataRow(cmd);
            dr = new DataReaderClass.DataReader(s);
            DateTime dtOldest = DateTime.Now;
            int nVisits = 0;
            while (dr.ReadLine() != null)
            {
                try
                {
                    if (dtOldest > DateTime.Parse(dr["VisitDate"]))
                        dtOldest = DateTime.Parse(dr["VisitDate"]);
                }
                catch { this.Log("EXCEPTION", dr["VisitDate"]); }
            }
            nVisits = dr.Count;
            
            try
            {
                cmd = "SELECT COUNT(*) as Record_Count from Visits";
                SqlCommand sql = new SqlCommand(cmd, this.SqlServer);
                sql.CommandTimeout = 120;
                SqlDataReader dr2 = sql.ExecuteReader();

                if (dr2.Read())
                    nVisits = Convert.ToInt32(dr2["Record_Count"].ToString());
                dr2.Close();
            }
            catch { }
			this.Log("nVisits ", nVisits.ToString() );
            sbKey.Append(dtOldest.ToString() + "~");
            sbKey.Append(nVisits.ToString() + "~");

            string sOldKey = this.ConvertFromBase64<string>(this.GetUserVariable<string>("ProcessInfo"));
            if (sOldKey == null || sOldKey.Length == 0)
            {
                sOldKey = CheckSupport(GetKeyPair());
                if (sOldKey.Length == 0)  // no internet?
                {
                    string sPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZalmeDex");
                    if (!Directory.Exists(sPath))
                        Directory.CreateDirectory(sPath);
                    string sFile = Path.Combine(sPath, "Backup.key");
                    if (System.IO.File.Exists(sFile))
                    {
                        StreamReader sr = new StreamReader(sFile);
                        sOldKey = sr.ReadToEnd();
                        sr.Close();
                    }
                }
                bool bUnused = false;
                if (Validate(sOldKey, sProviders, sOffices, nVisits, nPrimaryProvider, ref bUnused))
                    this.SetUserVariable("ProcessInfo", System.Convert.ToBase64String(ASCIIEncoding.ASCII.GetBytes(sOldKey)));
                else
                {
                    rv = false;
                    this.DeleteUserVariable("ProcessInfo");
                }
            }
            else
            {
                bool bRefresh = false;
                if (Validate(sOldKey, sProviders, sOffices, nVisits, nPrimaryProvider, ref bRefresh))
                {
                    if (bRefresh)  // try to refresh
                    {
                        sOldKey = CheckSupport(GetKeyPair());
                        Validate(sOldKey, sProviders, sOffices, nVisits, nPrimaryProvider, ref bRefresh);
                    }
                    SetUserVariable("ProcessInfo", System.Convert.ToBase64String(ASCIIEncoding.ASCII.GetBytes(sOldKey)));
                }
                else
                {
                    sOldKey = CheckSupport(GetKeyPair());
                    if (Validate(sOldKey, sProviders, sOffices, nVisits, nPrimaryProvider, ref bRefresh))
                    {
                        if (bRefresh)  // try to refresh
                        {
                            sOldKey = CheckSupport(GetKeyPair());
                            Validate(sOldKey, sProviders, sOffices, nVisits, nPrimaryProvider, ref bRefresh);
                        }
                        SetUserVariable("ProcessInfo", System.Convert.ToBase64String(ASCIIEncoding.ASCII.GetBytes(sOldKey)));
                    }
                    else
                    {
                        rv = false;
                        DeleteUserVariable("ProcessInfo");
                    }
                }
            }

            return rv;
        }

        /// <summary>
        /// Returns false for a key shorter than 10 characters, before or after DeSquish, and for an
        /// expired type; otherwise only the provider and office comparisons can make it false. Most
        /// other problems only add text to sbError or set m_Type to Violated.
        /// </summary>
        private bool Validate(string sKey, List<string> sProviders, List<string> sOffices, int nVisits, int nPrimaryProvider, ref bool bRefresh)
        {
            this.sbError = new System.Text.StringBuilder();
            bool rv = true;

            if (sKey.Length < 10)
                return false;

            sKey = DeSquish(sKey);
            if (sKey.Length < 10)
                return false;

            Log("Unsquished Key", sKey.Length.ToString());
            // The fields read below: 0 and 1 are dates, 2 is a version, 3 and 4 hold provider and
            // office text, 5 is a day count and 6 the type field. A split giving fewer than seven
            // parts throws at sStuff[6].
            string[] sStuff = sKey.Split('_');
            if (sStuff.Length != 8 && sStuff.Length != 7)
            {
                Log("Invalid Key 052016", sKey.Length.ToString());
                sbError.AppendLine("Invalid Key 052016");
            }

			// Single is only a starting value; the switch below always overwrites m_Type.
			m_Type = SOAPData.type.Single;
			
            if (rv && sProviders.Count > 1)
                this.Log("Invalid SingleUse (020401)", "");
            if (rv && sOffices.Count > 1)
                this.Log("Invalid SingleUse (043218)", "");

            // nType is a CRC of field 6 and stays on the instance, where GetKeyPair later copies
            // its decimal digits into the request.
            nType = SOAPUtil.ByteArrayUtil.CRCUpdate(0,sStuff[6]);
			
            switch (nType)
            {
                case 0xAE95: // 44693     Full
                    this.m_Type = SOAPData.type.One;
                    break;
                case 0xC291: // 49809     Demo
                    this.m_Type = SOAPData.type.Two;
                    break;
                case 0x6AF8: // 27384     Demo Full
                    this.m_Type = SOAPData.type.Three;
                    break;
                case 0xEB20: // 60192     Full
                    this.m_Type = SOAPData.type.Four;
                    break;
                case 0xED50: // 60752	   Single User Trial Version
                    this.m_Type = SOAPData.type.Trial;
                    break;
                case 0xE02C: // 57388     Provisional
                    this.m_Type = SOAPData.type.Provisional;
                    break;
                case 0x89B7: // 35255     Single User Full
                    this.m_Type = SOAPData.type.Single;
                    break;
                case 0xF38F: // 62351     Restricted
                    this.m_Type = SOAPData.type.Restricted;
                    break;
                case nExpired: // 57373     Expired, requested during Beta, then Expired
                    this.m_Type = SOAPData.type.Expired; 
                    break;
                default:
                    this.m_Type = SOAPData.type.None;
                    break;
            }
            if ((int)this.m_Type > 4 && this.m_Type != SOAPData.type.Single)
                this.Log("Invalid SingleUse (020401)", "");

            this.Log("m_Type", this.m_Type.ToString());

            // An expired type shows a message and returns false, while a trial type only adds
            // warnings to sbError.
            if (nType == nExpired)
            {
                MessageBox.Show("Your key has expired. Please contact ZalmeDex support to re-activate your key.");
                rv = false;
                this.Log("EXCEPTION - Your ZalmeDex trial key has expired", "");
                sbError.AppendLine("EXCEPTION - Your ZalmeDex trial key has expired");
                            
            }
            else 
			if (nType == nTrial) // trial
            {
                try // installed date
                {
                    DateTime dtInstalled = DateTime.Parse(sStuff[0]); // installed date
                    DateTime dtActivated = DateTime.Parse(sStuff[1]); // Activated date
                    // Warns when the activation date plus the field 5 day count is 0 to 9 whole
                    // days ahead. Example: activated 1 Jan with 30 days and now 25 Jan at noon
                    // leaves 5.5 days, so Days is 5 and the message says 6.
                    if (rv) // expire
                        if ((dtActivated.AddDays(Convert.ToInt32(sStuff[5]))).Subtract(System.DateTime.Now).Days < 10 &&
                            (dtActivated.AddDays(Convert.ToInt32(sStuff[5]))).Subtract(System.DateTime.Now).Days >= 0)
                        {
                            Log("Your ZalmeDex trial key is expiring", "");
                            sbError.Append(string.Format("Your ZalmeDex key will expire in {0} days.\n\nPlease Contact ZalmeDex support to reactivate key.", (dtActivated.AddDays(Convert.ToInt32(sStuff[5])).Subtract(System.DateTime.Now).Days + 1)));
                        }
                        else if (dtInstalled.Subtract(System.DateTime.Now).Days < 15) // installed
                            sbError.Append(string.Format("Your ZalmeDex key will expire in {0} days.\n\nPlease Contact ZalmeDex support to reactivate key.", dtInstalled.Subtract(System.DateTime.Now).Days));
                }
                catch {
                    // Any date or day count that fails to parse marks the key Violated but leaves
                    // the return value alone.
                    Log("EXCEPTION - Your ZalmeDex trial key has expired", "");
                    sbError.AppendLine("EXCEPTION - Your ZalmeDex trial key has expired");    
                    this.m_Type = SOAPData.type.Violated;
                }
            }
            else
            {
                try
                {
                    DateTime dtPurchased = DateTime.Parse(sStuff[0]);
                    // Days since the field 0 date beyond the field 5 limit mark Violated; e.g. 100
                    // days against 90. More than 7 days always sets bRefresh.
                    if ((DateTime.Now.Subtract(dtPurchased)).Days > Convert.ToInt32(sStuff[5].Trim()))
                    {
                        Log("Your ZalmeDex key has expired 2", "");
                        sbError.AppendLine("Your ZalmeDex key has expired. (2)");
                        this.m_Type = SOAPData.type.Violated;
                    }
                    if ((DateTime.Now.Subtract(dtPurchased)).Days > 7)
                        bRefresh = true;
                }
                catch {
                    Log("EXCEPTION - Your ZalmeDex key has expired", "");
                    sbError.AppendLine("EXCEPTION - Your ZalmeDex key has expired. (3)");
                    this.m_Type = SOAPData.type.Violated;
                }

                // Fields 3 and 4, cut at their first "{", must equal the first provider and first
                // office strings from the caller. A "{" at index 0 leaves the text uncut, since n
                // must be above zero.
                if (rv)
                {
                    if (sProviders.Count > 0)
                    {
                        string sThis = sStuff[3];
                        int n = sThis.IndexOf("{");
                        if (n > 0)
                            sThis = sThis.Substring(0, n);
                        rv = rv && sThis == sProviders[0];
                    }
                    if (sOffices.Count > 0)
                    {
                        string sThis = sStuff[4];
                        int n = sThis.IndexOf("{");
                        if (n > 0)
                            sThis = sThis.Substring(0, n);
                        rv = rv && sThis == sOffices[0];
                    }
                    if (!rv)
                    {
                        this.Log("Invalid Key (772081)", "");
                        sbError.AppendLine("Invalid Key (772081)");
                    }
                }
                
                // For types with a value of 0x100 or more and a known primary provider, this scans
                // that provider's signed visits newest first and stops at the first one in the
                // last 60 days. Only an unparsable date changes state, marking Violated.
                if ((int)m_Type >= 0x100 && nVisits > 0 && nPrimaryProvider > 0)
                {
                    string cmd = "SELECT SignedDate from Visits WHERE SignedBy=" + nPrimaryProvider.ToString();
                    cmd = cmd + " ORDER BY SignedDate Desc";
                    string s = this.GetDataRow(cmd);
                    DataReaderClass.DataReader dr = new DataReaderClass.DataReader(s);
                    while (dr.ReadLine() != null)
                    {
                        try
                        {
                            DateTime dtVisit = DateTime.Parse(dr["SignedDate"]);
                            if (dtVisit > DateTime.Now.AddDays(-60))
                                break;
                        }
                        catch
                        {
                            Log("EXCEPTION 3 - Your ZalmeDex key has expired", "");
                            sbError.AppendLine("Your ZalmeDex key has expired. (4)");
                            this.m_Type = SOAPData.type.Violated;
                        }
                    }
                }
                Version vn2 = new Version(sStuff[2]);
                Version vn3 = new Version(Application.ProductVersion);
                if (rv && this.m_Type != SOAPData.type.Provisional && this.m_Type != SOAPData.type.Restricted && this.m_Type != SOAPData.type.Expired && (int)m_Type < 0x100 && sProviders.Count > 1)
                {
                    Log("Invalid Key (020401)", "");
                    sbError.AppendLine("Invalid Key (020401)");
                }
                // Each run through this branch marks office 1, and any office whose Active is
                // null, as active.
                ExecuteDataCommand("UPDATE OfficeData SET Active='True' WHERE (OfficeDataID=1 OR Active is null)");

                if (rv && this.m_Type != SOAPData.type.Provisional && this.m_Type != SOAPData.type.Restricted && this.m_Type != SOAPData.type.Expired && this.m_Type != SOAPData.type.Four && sOffices.Count > 1)
                {
                    Log("Invalid Key (043218)", "");
                    sbError.AppendLine("Invalid Key (043218)");
                }
                try
                {
                    DateTime dtPurchased = DateTime.Parse(sStuff[1]); // Activated date
                    if (rv) // expire
                        if ((dtPurchased.AddDays(Convert.ToInt32(sStuff[5]))).Subtract(System.DateTime.Now).Days < 10 &&
                            (dtPurchased.AddDays(Convert.ToInt32(sStuff[5]))).Subtract(System.DateTime.Now).Days >= 0)
                        {
                            string s = "Your ZalmeDex key is expiring\n" + string.Format("\nPlease Contact ZalmeDex support to reactivate key.", (dtPurchased.AddDays(Convert.ToInt32(sStuff[5])).Subtract(System.DateTime.Now).Days));
                        }
                }
                catch
                {
                    Log("EXCEPTION 4 - Your ZalmeDex key is expiring", "");
                }

            }
            // Restricted gets its default message only when no other error text has been recorded.
            if (m_Type == SOAPData.type.Restricted && sbError.Length == 0)
                sbError.Append("Access key has been restricted. Please contact ZalmeDex support");
            // A type whose numeric value is 16 or less always asks for a refresh, whatever the
            // date check decided.
            bRefresh = bRefresh || (int)this.m_Type <= 16;
            return rv;
        }

        /// <summary>
        /// Joins with '_' the current date, machine ID, oldest visit date, product version,
        /// provider text, office text, "10" and a GUID-shaped string, then wraps the Squash result
        /// in "#Begin#" and "#End#". The provider text is the first provider, then braces holding
        /// every provider when there are several, followed by the primary provider's details.
        /// </summary>
        private string GetKeyPair()
        {
            
            List<string> sProviders = new List<string>();
            List<string> sOffices = new List<string>();

            string cmd = this.BuildSelectString("FirstName, LastName, Initial, Title, Address1, Address2, City, State, Zip, Phone, eMail, ProvidersID", "Providers");
            string s = this.GetDataRow(cmd);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(s);
            int nPrimaryProvider = -1;
            // Starts as "#" so that Length > 1 holds only after the first row has added its
            // details.
            string sPrimaryProvider = "#";
            while (dr.ReadLine() != null)
            {
                sProviders.Add(dr["FirstName"] + dr["LastName"] + dr["Initial"] + dr["City"] + dr["State"]);
                if (nPrimaryProvider < 0)
                {
                    nPrimaryProvider = Convert.ToInt32(dr["ProvidersID"]);
                    sPrimaryProvider = sPrimaryProvider + dr["Title"] + " ";
                    sPrimaryProvider = sPrimaryProvider + dr["FirstName"] + " ";
                    sPrimaryProvider = sPrimaryProvider + dr["Initial"] + " ";
                    sPrimaryProvider = sPrimaryProvider + dr["LastName"] + " ";
                    sPrimaryProvider = sPrimaryProvider + dr["Address1"] + " ";
                    sPrimaryProvider = sPrimaryProvider + dr["Address2"] + " ";
                    sPrimaryProvider = sPrimaryProvider + dr["City"] + " ";
                    sPrimaryProvider = sPrimaryProvider + dr["State"] + " ";
                    sPrimaryProvider = sPrimaryProvider + dr["Zip"] + " ";
                    sPrimaryProvider = sPrimaryProvider + dr["Phone"] + " ";
                    sPrimaryProvider = sPrimaryProvider + dr["eMail"];
                }
            }

            cmd = "SELECT Name, Address1, City, State from OfficeData";
            s = this.GetDataRow(cmd);
            dr = new DataReaderClass.DataReader(s);
            bool bPrimaryOffice = true;
            string sOfficeName = "";
            while (dr.ReadLine() != null)
            {
                if (bPrimaryOffice)
                {
                    bPrimaryOffice = false;
                    sOfficeName = dr["Name"];
                }
                sOffices.Add(dr["Address1"] + dr["City"] + dr["State"]);
            }

            cmd = "SELECT TOP 2 VisitDate from Visits ORDER BY VisitDate";
            s = this.GetDataRow(cmd);
            dr = new DataReaderClass.DataReader(s);
            DateTime dtOldest = DateTime.Now;
            while (dr.ReadLine() != null)
            {
                // A VisitDate that fails to parse throws out of GetKeyPair, because no try block
                // surrounds this loop.
                if (dtOldest > DateTime.Parse(dr["VisitDate"]))
                    dtOldest = DateTime.Parse(dr["VisitDate"]);
            }
            StringBuilder sbKey = new StringBuilder();
            sbKey.Append(System.DateTime.Now.ToLongDateString());
            sbKey.Append("_");
            sbKey.Append(CheckMachineID());
            sbKey.Append("_");
            sbKey.Append(dtOldest.ToLongDateString());
            sbKey.Append("_");
            sbKey.Append(Application.ProductVersion);
            sbKey.Append("_");
            if (sProviders.Count > 0)
            {
                sbKey.Append(sProviders[0]);
                sbKey.Append("{");
                if (sProviders.Count > 1)
                {
                    for (int npt = 0; npt < sProviders.Count; npt++)
                    {
                        if (npt > 0)
                            sbKey.Append(",");
                        sbKey.Append(sProviders[npt]);
                    }
                }
                if (sPrimaryProvider.Length > 1)
                    sbKey.Append(sPrimaryProvider);
                sbKey.Append("}");
            }
            else
            {
                sbKey.Append("Invalid Provider");
            }
            sbKey.Append("_");
            if (sOffices.Count > 0)
            {
                // The first office's name is prefixed with "@" before its address; the brace list
                // of all offices appears only when there is more than one.
                if (sOfficeName.Length > 0)
                {
                    sbKey.Append(sOfficeName);
                    sbKey.Append("@");
                }
                sbKey.Append(sOffices[0]);
                if (sOffices.Count > 1)
                {
                    sbKey.Append("{");
                    for (int npt = 0; npt < sOffices.Count; npt++)
                    {
                        if (npt > 0)
                            sbKey.Append(",");
                        sbKey.Append(sOffices[npt]);
                    }
                    sbKey.Append("}");
                }
            }
            else
            {
                sbKey.Append("Invalid Office");
            }
            // Five digits of nType replace zeros at offsets 20, 4, 32, 31 and 12, in that order.
            // Example: 44693 puts 4 at 20, 4 at 4, 6 at 32, 9 at 31 and 3 at 12. An nType with
            // fewer than five digits throws.
            string guid = "00000000-0000-0000-0000-000000000000";
            sbKey.Append("_10_");
            guid = guid.Substring(0, 20) + nType.ToString()[0] + guid.Substring(21);
            guid = guid.Substring(0, 4) + nType.ToString()[1] + guid.Substring(5);
            guid = guid.Substring(0, 32) + nType.ToString()[2] + guid.Substring(33);
            guid = guid.Substring(0, 31) + nType.ToString()[3] + guid.Substring(32);
            guid = guid.Substring(0, 12) + nType.ToString()[4] + guid.Substring(13);
            sbKey.Append(guid);
            return "#Begin#" + Squash(sbKey.ToString()) + "#End#";
        }

        /// <summary>
        /// Returns the cached sMachineID when it is non-empty, so sMachineID must not be null.
        /// Otherwise it joins the WMI baseboard serial numbers and processor IDs. On any exception
        /// it reads ComputerID.dat from the program's application-data folder, and creates and
        /// saves a new GUID there when that file is missing or empty.
        /// </summary>
        private string CheckMachineID()
        {
            if ( sMachineID.Length > 0 )
                return sMachineID;
            StringBuilder sm = new StringBuilder();
            try
            {
                ManagementObjectCollection moc = null;
                ManagementObjectSearcher mos = new ManagementObjectSearcher("Select * From Win32_BaseBoard");
                moc = mos.Get();
                foreach (ManagementObject mo in moc)
                    sm.Append(mo["SerialNumber"].ToString());
                moc = null;
                mos = new ManagementObjectSearcher("Select * From Win32_processor");
                moc = mos.Get();
                foreach (ManagementObject mo in moc)
                    sm.Append(mo["ProcessorID"].ToString());
                sMachineID = sm.ToString();
            }
            catch
            {
                string sPath2 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZalmeDex");
                if (!Directory.Exists(sPath2))
                    Directory.CreateDirectory(sPath2);
                string sFile2 = Path.Combine(sPath2, "ComputerID.dat");
                
                if (System.IO.File.Exists(sFile2))
                {

                    StreamReader sr2 = new StreamReader(sFile2);
                    sMachineID = sr2.ReadLine();
                    sr2.Close();
                }
                if (string.IsNullOrEmpty(sMachineID))
                {

                    sMachineID = Guid.NewGuid().ToString();
                    StreamWriter sw2 = new StreamWriter(sFile2);
                    sw2.WriteLine(sMachineID);
                    sw2.Close();
                }
            }
            return sMachineID;
        }

        private void CheckForUpdate(string sData)
        {
            ParameterizedThreadStart pc = new ParameterizedThreadStart(CheckForUpdate);
            Thread t = new Thread(pc);
            t.Start(sData);
        }

    }
}
