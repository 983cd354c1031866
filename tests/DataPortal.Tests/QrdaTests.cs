using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using DataPortal;
using SOAP3;
using Xunit;

// The classes share the SQL stand-in's ClientData and the integrated-login library, so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataPortal.Tests
{
    public class QrdaTests : IDisposable
    {
        private const string CQM = "CMS9999v1";
        private SOAPData sd;
        /// <summary>
        /// A GUID in the name keeps each instance's directory separate, and Dispose deletes it
        /// recursively.
        /// </summary>
        private string sDir = Path.Combine(Path.GetTempPath(), "dataportal-tests-" + Guid.NewGuid().ToString("N"));

        private void Execute(string sSql, params object[] values)
        {
            SqlCommand cmd = new SqlCommand(sSql, sd.SqlServer);
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            cmd.ExecuteNonQuery();
        }

        public QrdaTests()
        {
            sd = new SOAPData();
            sd.OpenDatabase();
            sd.CheckVersion();
            // The table is created only where it is missing, with the columns that the inserts
            // below use.
            if (sd.GetDirectDataRow("SELECT name FROM SYSOBJECTS WHERE name='ValueSets'").Length == 0)
                Execute("CREATE TABLE ValueSets(ID int IDENTITY(1,1), CMS_ID varchar(128), NQF_Number varchar(128), Value_Set_Name varchar(128), Value_Set_OID varchar(128), QDM_Category varchar(128), Code varchar(128), Description varchar(1024), Code_System varchar(128), Code_System_OID varchar(128), PRIMARY KEY (ID))");
            Execute("DELETE FROM ValueSets WHERE CMS_ID=@p0", CQM);
            // The single value-set row, putting code 99213 in value set 1.2.3.4.
            Execute("INSERT INTO ValueSets (CMS_ID, Value_Set_OID, Code, Description, Code_System_OID) VALUES (@p0, '1.2.3.4', '99213', 'Office Visit', '2.16.840.1.113883.6.12')", CQM);
            Directory.CreateDirectory(sDir);
        }

        public void Dispose()
        {
            Execute("DELETE FROM ValueSets WHERE CMS_ID=@p0", CQM);
            Directory.Delete(sDir, true);
        }

        private static XmlNamespaceManager Ns(XmlDocument doc)
        {
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("h", "urn:hl7-org:v3");
            return ns;
        }

        [Fact]
        public void GenerateQRDA1_ListsTheEncounters()
        {
            PortalData pd = new PortalData(sd);
            pd.AppDataPath = sDir;
            pd.PPD.Values["Demographics"] = new List<Dictionary<string, string>> { CcdaTests.Row("FirstName", "Ann", "LastName", "Lee") };
            pd.PPD.Values["Encounters"] = new List<Dictionary<string, string>>
            {
                CcdaTests.Row("VisitDate", "20240105", "VisitCode", "99213"),
                CcdaTests.Row("VisitDate", "20240210"),
                CcdaTests.Row("VisitDate", "20240105", "VisitCode", "99499"),
            };

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(QRDAGenerator.GenerateQRDA1(pd, CQM, "Ann Lee", "2024-01-01", "2024-12-31"));
            XmlNamespaceManager ns = Ns(doc);

            // Three encounters go in and three come out. The first uses 99213 from the value set
            // and carries its OID as sdtc:valueSet. The one without a VisitCode and the one with
            // 99499, which is not in the set, are both expected as 99201.
            XmlNodeList enc = doc.SelectNodes("//h:entry/h:encounter/h:code", ns);
            Assert.Equal(3, enc.Count);
            Assert.Equal("99213", enc[0].Attributes["code"].Value);
            Assert.Equal("1.2.3.4", enc[0].Attributes["sdtc:valueSet"].Value);
            Assert.Equal("99201", enc[1].Attributes["code"].Value);
            Assert.Equal("99201", enc[2].Attributes["code"].Value);
            // The period start 2024-01-01 is expected as 20240101000000 on the low bound in the
            // section coded 55187-9.
            Assert.Equal("20240101000000", doc.SelectSingleNode("//h:section[h:code/@code='55187-9']//h:low/@value", ns).Value);
        }

        [Fact]
        public void GenerateQRDA3_WritesTheCountsToTheFileItReturns()
        {
            // Deleting first clears any row left by an earlier run that stopped before reaching
            // its finally.
            Execute("DELETE FROM Providers WHERE ProvidersID=@p0", 9901);
            Execute("INSERT INTO Providers (ProvidersID, Active, FirstName, LastName) VALUES (@p0, 1, @p1, @p2)", 9901, "Paul", "Stone");
            // The author name is expected to come from the current provider, hence Paul Stone in
            // the asserts below.
            sd.CurrentProvider = 9901;
            try
            {
                PortalData pd = new PortalData(sd);
                pd.AppDataPath = sDir;
                // The profile holds three name=count pairs and one segment without '='. The test
                // expects that segment to give no observation, so three observations are checked.
                pd.PPD.Values["CMS 165 (v2)"] = new List<Dictionary<string, string>> { CcdaTests.Row("Profile", "IPP=2|DEN=2|NUM=1|bad") };

                string sFile = QRDAGenerator.GenerateQRDA3(pd, "2024-01-01", "2024-12-31");

                // The returned path points into a QRDA folder under AppDataPath.
                Assert.Equal(Path.Combine(sDir, "QRDA"), Path.GetDirectoryName(sFile));
                XmlDocument doc = new XmlDocument();
                doc.Load(sFile);
                XmlNamespaceManager ns = Ns(doc);
                Assert.Equal("Paul", doc.SelectSingleNode("//h:author//h:given", ns).InnerText);
                Assert.Equal("Stone", doc.SelectSingleNode("//h:author//h:family", ns).InnerText);
                XmlNodeList obs = doc.SelectNodes("//h:organizer/h:component/h:observation", ns);
                Assert.Equal(3, obs.Count);
                // The text joins the section key with the count name. Spaces become underscores
                // and each bracket becomes a hyphen, so CMS 165 (v2) with IPP gives
                // CMS_165_-v2--IPP.
                Assert.Equal("CMS_165_-v2--IPP", obs[0].SelectSingleNode("h:text", ns).InnerText);
                Assert.Equal("2", obs[0].SelectSingleNode("h:value/@value", ns).Value);
                Assert.Equal("CMS_165_-v2--NUM", obs[2].SelectSingleNode("h:text", ns).InnerText);
                Assert.Equal("1", obs[2].SelectSingleNode("h:value/@value", ns).Value);
            }
            finally
            {
                Execute("DELETE FROM Providers WHERE ProvidersID=@p0", 9901);
            }
        }
    }
}
