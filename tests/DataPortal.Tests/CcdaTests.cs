/*
 * Checks the text that CCDAGenerator.GenerateCDA builds from one fixed patient by loading it into
 * an XmlDocument and querying it with XPath. Patient fills a PortalData with demographics, three
 * problems and one vital-signs row, and Row builds each of those rows from field/value pairs. Ns
 * binds the prefix that every query needs. The first test passes null for the sections, and the
 * second passes a selection of sections and checks that no problem or vital-signs entry is lost.
 */
using System.Collections.Generic;
using System.Xml;
using DataPortal;
using SOAP3;
using Xunit;

namespace DataPortal.Tests
{
    public class CcdaTests
    {
        /// <summary>
        /// Reads its arguments as field, value, field, value. An odd count throws at the missing
        /// value, and a repeated field keeps its last value. QrdaTests builds its rows with this
        /// method too.
        /// </summary>
        internal static Dictionary<string, string> Row(params string[] fieldsAndValues)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            for (int i = 0; i < fieldsAndValues.Length; i += 2)
                d[fieldsAndValues[i]] = fieldsAndValues[i + 1];
            return d;
        }

        /// <summary>
        /// XPath 1.0 cannot match elements in a default namespace without a prefix, so every query
        /// uses h: for the HL7 v3 namespace.
        /// </summary>
        private static XmlNamespaceManager Ns(XmlDocument doc)
        {
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("h", "urn:hl7-org:v3");
            return ns;
        }

        private static PortalData Patient()
        {
            PortalData pd = new PortalData(new SOAPData());
            pd.PPD.Values["Demographics"] = new List<Dictionary<string, string>> { Row("FirstName", "Ann", "LastName", "Lee", "Sex", "F", "DOB", "1970-03-04", "Race", "Asian") };
            // Two problems share the visit date 20240105 and one is on 20240210. The first test
            // expects them grouped by date, so Asthma, listed third, is expected second.
            pd.PPD.Values["Problems"] = new List<Dictionary<string, string>>
            {
                Row("VisitDate", "20240105", "Code", "38341003", "Description", "Hypertension", "Age", "54", "AgeAtOnset", "50"),
                Row("VisitDate", "20240210", "Code", "44054006", "Description", "Diabetes", "Age", "54", "AgeAtOnset", "53"),
                Row("VisitDate", "20240105", "Code", "195967001", "Description", "Asthma", "Age", "54", "AgeAtOnset", "20"),
            };
            pd.PPD.Values["VitalSigns"] = new List<Dictionary<string, string>> { Row("VisitDate", "20240105", "Height", "65", "Weight", "140", "BPs", "120", "BPd", "80") };
            return pd;
        }

        [Fact]
        public void GenerateCDA_HoldsThePatientsProblemsAndVitalSignsWithTheirCodes()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(CCDAGenerator.GenerateCDA(Patient(), "", null));
            XmlNamespaceManager ns = Ns(doc);

            Assert.Equal("34133-9", doc.SelectSingleNode("/h:ClinicalDocument/h:code/@code", ns).Value);
            // The DOB 1970-03-04 is expected back as 19700304000000, which is the date followed by
            // six zero digits for the time.
            Assert.Equal("19700304000000", doc.SelectSingleNode("//h:patient/h:birthTime/@value", ns).Value);
            // The race text Asian is expected back as the code 2028-9.
            Assert.Equal("2028-9", doc.SelectSingleNode("//h:patient/h:raceCode/@code", ns).Value);
            XmlNodeList problems = doc.SelectNodes("//h:section[h:code/@code='11450-4']//h:observation[h:code/@code='55607006']/h:value/@code", ns);
            Assert.Equal(new[] { "38341003", "195967001", "44054006" }, new[] { problems[0].Value, problems[1].Value, problems[2].Value });

            // The Height, Weight, BPs and BPd values 65, 140, 120 and 80 are each looked for under
            // the observation with their own code, inside the section coded 8716-3.
            XmlNode vitals = doc.SelectSingleNode("//h:section[h:code/@code='8716-3']", ns);
            Assert.Equal("65", vitals.SelectSingleNode(".//h:observation[h:code/@code='8302-2']/h:value/@value", ns).Value);
            Assert.Equal("140", vitals.SelectSingleNode(".//h:observation[h:code/@code='3141-9']/h:value/@value", ns).Value);
            Assert.Equal("120", vitals.SelectSingleNode(".//h:observation[h:code/@code='8480-6']/h:value/@value", ns).Value);
            Assert.Equal("80", vitals.SelectSingleNode(".//h:observation[h:code/@code='8462-4']/h:value/@value", ns).Value);
        }

        [Fact]
        public void GenerateCDA_KeepsTheSectionsAfterARecurringVisitDate()
        {
            // Both sections are selected by name here, so the 20240105 date seen a second time is
            // met while sections are filtered. All three problem observations and the vital-signs
            // section are still expected.
            Dictionary<string, bool> sections = new Dictionary<string, bool> { { "Problem List", true }, { "Vital Signs", true } };

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(CCDAGenerator.GenerateCDA(Patient(), "", sections));
            XmlNamespaceManager ns = Ns(doc);

            Assert.Equal(3, doc.SelectNodes("//h:section[h:code/@code='11450-4']//h:observation[h:code/@code='55607006']", ns).Count);
            Assert.NotNull(doc.SelectSingleNode("//h:section[h:code/@code='8716-3']", ns));
        }
    }
}
