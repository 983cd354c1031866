using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using SOAP3;

namespace DataPortal
{
    /// <summary>
    /// The data of one patient the document generators read: PPD.Values holds, per table, its rows
    /// as field -> value maps. Visit, provider and value sets come from the SOAPData it is made with.
    /// </summary>
    public class PortalData
    {
        public class PortalPatientData
        {
            public Dictionary<string, List<Dictionary<string, string>>> Values = new Dictionary<string, List<Dictionary<string, string>>>();
        }

        private SOAPData sdData;

        public PortalPatientData PPD = new PortalPatientData();

        /// <summary>
        /// Folder under which the generators keep their output (QRDA\).
        /// </summary>
        public string AppDataPath { get; set; }

        public PortalData(SOAPData sd)
        {
            sdData = sd;
            AppDataPath = Path.GetDirectoryName(Application.LocalUserAppDataPath);
        }

        /// <summary>
        /// The visit the document is for; zero or less means all visits.
        /// </summary>
        public int VisitID
        {
            get { return sdData.CurrentVisit; }
        }

        /// <summary>
        /// The current provider as "FirstName|LastName".
        /// </summary>
        public string CurrentProvider
        {
            get
            {
                SqlCommand cmd = new SqlCommand("SELECT FirstName, LastName FROM Providers WHERE ProvidersID=@id", sdData.SqlServer);
                cmd.Parameters.AddWithValue("@id", sdData.CurrentProvider);
                using (SqlDataReader rdr = cmd.ExecuteReader())
                {
                    if (rdr.Read())
                        return rdr["FirstName"].ToString() + "|" + rdr["LastName"].ToString();
                }
                return "";
            }
        }

        public int GetRecordCount(string sTable)
        {
            return PPD.Values.ContainsKey(sTable) ? PPD.Values[sTable].Count : 0;
        }

        public string GetValue(string sTable, string sField)
        {
            return GetValue(sTable, sField, 0);
        }

        /// <summary>
        /// Returns "" for a missing table, row or field.
        /// </summary>
        public string GetValue(string sTable, string sField, int nRow)
        {
            string sValue;
            if (nRow < 0 || nRow >= GetRecordCount(sTable) || !PPD.Values[sTable][nRow].TryGetValue(sField, out sValue) || sValue == null)
                return "";
            return sValue;
        }

        public string GetCCDDate()
        {
            return sdData.GetCCDDate();
        }

        public string GetCCDDate(string sDate)
        {
            return sdData.GetCCDDate(sDate);
        }

        public string GetRaceCode(string sRace)
        {
            return sdData.GetRaceCode(sRace);
        }

        public string GetEthnicityCode(string sEthnicity)
        {
            // CDC ethnicity codes (2.16.840.1.113883.6.238); anything else counts as not Hispanic.
            string sReturn = "2186-5";
            switch (sEthnicity)
            {
                case "Hispanic or Latino":
                    sReturn = "2135-2";
                    break;
                case "Declines to Specify":
                    sReturn = "ASKU";
                    break;
            }
            return sReturn;
        }

        /// <summary>
        /// The value sets of measure sCQM that hold sCode.
        /// </summary>
        public List<ValueSet> GetValueSets(string sCQM, string sCode)
        {
            List<ValueSet> lReturn = new List<ValueSet>();
            SqlCommand cmd = new SqlCommand("SELECT Description, Value_Set_OID, Code, Code_System_OID FROM ValueSets WHERE CMS_ID=@cqm AND Code=@code", sdData.SqlServer);
            cmd.Parameters.AddWithValue("@cqm", sCQM);
            cmd.Parameters.AddWithValue("@code", sCode);
            using (SqlDataReader rdr = cmd.ExecuteReader())
            {
                while (rdr.Read())
                {
                    ValueSet vs = new ValueSet();
                    vs.Description = rdr["Description"].ToString();
                    vs.Value_Set_OID = rdr["Value_Set_OID"].ToString();
                    vs.Code = rdr["Code"].ToString();
                    vs.Code_System_OID = rdr["Code_System_OID"].ToString();
                    lReturn.Add(vs);
                }
            }
            return lReturn;
        }
    }
}
