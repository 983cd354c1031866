/*
 * Holds the data for a quality report as plain public fields and turns it into XML in two stages:
 * XmlSerializer writes the object graph as it stands, then an XSLT stylesheet reshapes that raw
 * XML. A caller fills the QRDA object and its lists, then calls GenerateXmlOutput with a
 * stylesheet path; that method serializes through SerializeThisObject, saves a raw copy under the
 * user's Desktop and returns the transformed text. The nested classes are field-only records in
 * which every value is a string, so the formatting of dates and codes is left to whoever fills
 * them and to the stylesheet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Xml.Serialization;

namespace DataPortal.QRDAExt
{
    /// <summary>
    /// XmlSerializer writes the root element, named QRDA, in the urn:hl7-org:v3 namespace.
    /// </summary>
    [Serializable, XmlRoot(Namespace = "urn:hl7-org:v3", IsNullable = false)]
    public class QRDA
    {
        /// <summary>
        /// Creates every list and nested object so callers can add entries straight away;
        /// numeratorDenominatorValues and all string fields stay null, and XmlSerializer leaves
        /// null fields out of the output.
        /// </summary>
        public QRDA()
        {
            patientRoleObj = new PatientRole();
            authorObj = new Author();
            reportingParametersObj = new ReportingParameters();
            interventionColl = new List<Intervention>();
            observationObjColl = new List<Observation>();
            procedureColl = new List<Procedure>();
            physicalExamFindingsColl = new List<PhysicalExamFinding>();
            EncounterColl = new List<Encounter>();
            ProblemObservationColl = new List<ProblemObservation>();
            medicationOrderObjColl = new List<MedicationOrder>();
            providerToProviderCommunicationColl = new List<ProviderToProviderCommunication>();
            riskCategoryAssessmentsColl = new List<RiskCategoryAssessments>();
            patientCharPayerObj = new List<PatientCharacteristicPayer>();
            patientCharacteristicColl = new List<PatientCharacteristic>();
            diagnosticStudiesColl = new List<DiagnosticStudies>();
            CQMCounts = new SerializableDictionary<string, string>();
        }

        /// <summary>
        /// Each public field becomes a child element with exactly this name, so renaming one
        /// changes the XML the stylesheet receives.
        /// </summary>
        public string documentGeneratedDatetime;
        public string NQFNumber;
        public string CQMNumber;
        public string authorName;
        public string contactInfo;
        public PatientRole patientRoleObj;
        public Author authorObj;
        public List<Intervention> interventionColl;
        public List<Observation> observationObjColl;
        public ReportingParameters reportingParametersObj;
        public List<Procedure> procedureColl;
        public List<PhysicalExamFinding> physicalExamFindingsColl;
        public List<Encounter> EncounterColl;
        public List<ProblemObservation> ProblemObservationColl;
        public List<MedicationOrder> medicationOrderObjColl;
        public List<ProviderToProviderCommunication> providerToProviderCommunicationColl;
        public List<RiskCategoryAssessments> riskCategoryAssessmentsColl;
        public List<PatientCharacteristicPayer> patientCharPayerObj;
        public List<PatientCharacteristic> patientCharacteristicColl;
        public List<DiagnosticStudies> diagnosticStudiesColl;
        /// <summary>
        /// Null until a caller sets it; while null, no element for it is written.
        /// </summary>
        public NumeratorDenominatorValues numeratorDenominatorValues;
        public SerializableDictionary<string, string> CQMCounts = new SerializableDictionary<string, string>();

        public string SerializeThisObject()
        {
            XmlSerializer mySerializer = new XmlSerializer(typeof(QRDA));
            string Out = string.Empty;
            MemoryStream mStream = new MemoryStream();
            // A StreamWriter with UTF8 puts a byte order mark before the XML; the StreamReader
            // below detects it and drops it when reading back.
            StreamWriter writer = new StreamWriter(mStream, Encoding.UTF8);
            mySerializer.Serialize(writer, this);
            // Writing leaves the stream at its end, so without rewinding, ReadToEnd would return
            // an empty string.
            mStream.Position = 0;
            StreamReader reader = new StreamReader(mStream);
            Out = reader.ReadToEnd();
            return Out;
        }

        /// <summary>
        /// Serialization and the raw-file write happen before the stylesheet is touched, so a
        /// missing or broken stylesheet still leaves the raw XML on disk.
        /// </summary>
        public string GenerateXmlOutput(string xsltPath)
        {
            string rawXml = SerializeThisObject();

            // The target is a QRDA folder inside the current user's Desktop, created on first use.
            string desktopFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            string qrdaOutFolder = Path.Combine(desktopFolderPath, "QRDA");
            if (!Directory.Exists(qrdaOutFolder))
            {
                Directory.CreateDirectory(qrdaOutFolder);
            }
            // A fresh GUID with hyphens turned into underscores names each file, so every call
            // adds a new file ending in _QRDA3_RAW.xml and none is overwritten; a failure to
            // create the folder or write the file throws before any transform.
            File.WriteAllText(Path.Combine(qrdaOutFolder, System.Guid.NewGuid().ToString().Replace("-", "_") + "_QRDA3_RAW.xml"), rawXml);

            StringReader SR = null;
            StringWriter SW = null;
            StringBuilder strBuilder = new StringBuilder();
            string OutFormattedXml = string.Empty;

            try
            {
                var xslObj = new System.Xml.Xsl.XslCompiledTransform();
                // Any load or transform failure is passed on to the caller once the readers below
                // have been closed.
                xslObj.Load(xsltPath);

                SR = new StringReader(rawXml);
                var xmlReader = System.Xml.XmlReader.Create(SR);
                SW = new StringWriter(strBuilder);
                // The argument list is empty, so any xsl:param in the stylesheet keeps its default
                // value; the output collects in strBuilder through SW.
                xslObj.Transform(xmlReader, new System.Xml.Xsl.XsltArgumentList(), SW);
                // The replacement is plain text and removes every exact xmlns="" occurrence but
                // not the space before it, e.g. <id xmlns="" root="x"/> becomes <id  root="x"/>.
                OutFormattedXml = strBuilder.ToString();
                //Remove blank Xmlns
                OutFormattedXml = OutFormattedXml.Replace("xmlns=\"\"", "");
            }
            finally
            {
                // Runs on success and on failure alike; each object is closed only if it was
                // created before the failure point.
                if (SR != null)
                {
                    SR.Close();
                    SR = null;
                }
                if (SW != null)
                {
                    SW.Close();
                    SW = null;
                }
            }
            // Reached only when the stylesheet was loaded and applied.
            return OutFormattedXml;
        }
    }

    /// <summary>
    /// Like the other record types below, this has only public string fields and the implicit
    /// parameterless constructor that XmlSerializer needs, and each field is written as an element
    /// of the same name.
    /// </summary>
    [Serializable]
    public class Intervention
    {
        public string text;
        public string statusCode;
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
        public string snowmedCode;
        public string valueSet;
        public string codeSystem;
    }

    /// <summary>
    /// Unlike most entry records, this one carries originalText and value but has no text or code
    /// field.
    /// </summary>
    [Serializable]
    public class Observation
    {
        public string statusCode;
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
        public string originalText;
        public string value;
        public string valueSet;
        public string codeSystem;
    }

    [Serializable]
    public class NumeratorDenominatorValues
    {
        public string initialPatientPopulationCount;
        public string denominator;
        /// <summary>
        /// XmlSerializer writes the array as a numerator element holding one string child per item;
        /// a null array writes nothing.
        /// </summary>
        public string[] numerator;
        public string exception;
        public string denominatorException;
    }

    /// <summary>
    /// Same shape as the other entry records, except that the code field is loincCode.
    /// </summary>
    [Serializable]
    public class DiagnosticStudies
    {
        public string text;
        public string loincCode;
        public string statusCode;
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
        public string valueSet;
        public string codeSystem;
    }

    /// <summary>
    /// Has the same fields as Intervention and Procedure.
    /// </summary>
    [Serializable]
    public class ProviderToProviderCommunication
    {
        public string text;
        public string statusCode;
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
        public string snowmedCode;
        public string valueSet;
        public string codeSystem;
    }

    [Serializable]
    public class Procedure
    {
        public string text;
        public string statusCode;
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
        public string snowmedCode;
        public string valueSet;
        public string codeSystem;
    }

    /// <summary>
    /// Matches Procedure except that the code field is loincCode instead of snowmedCode.
    /// </summary>
    [Serializable]
    public class RiskCategoryAssessments
    {
        public string text;
        public string statusCode;
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
        public string loincCode;
        public string valueSet;
        public string codeSystem;
    }

    /// <summary>
    /// The code field RxNormCode keeps its capitalisation as the element name.
    /// </summary>
    [Serializable]
    public class MedicationOrder
    {
        public string text;
        public string statusCode;
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
        public string RxNormCode;
        public string valueSet;
        public string codeSystem;
    }

    [Serializable]
    public class Custodian
    {
        public string name;
        public string telecom;
        public string streetAddressLine;
        public string city;
        public string state;
        public string postalCode;
        public string country;
    }

    /// <summary>
    /// The assignedPerson_ and representedOrganization_ prefixes are part of the element names
    /// XmlSerializer writes.
    /// </summary>
    [Serializable]
    public class LegalAuthenticator
    {
        public string time;
        public string assignedEntity;
        public string streetAddressLine;
        public string city;
        public string state;
        public string postalCode;
        public string country;
        public string telecom;
        public string assignedPerson_givenName;
        public string assignedPerson_familyName;
        public string representedOrganization_name;
    }

    /// <summary>
    /// Reached through QRDA.authorObj, which the QRDA constructor creates with every field null.
    /// </summary>
    [Serializable]
    public class Author
    {
        public string fname;
        public string lname;
        public string NPI;
    }

    /// <summary>
    /// Reached through QRDA.patientRoleObj; codes and their display names are separate fields, e.g.
    /// raceCode with raceCodeDisplayName, and birthTime is plain text whose format is not checked
    /// here.
    /// </summary>
    [Serializable]
    public class PatientRole
    {
        public string streetAddressLine;
        public string city;
        public string state;
        public string postalCode;
        public string country;
        public string telecom;
        public string patientGivenName;
        public string patientFamilyName;
        public string administrativeGenderCode;
        public string birthTime;
        public string raceCode;
        public string raceCodeDisplayName;
        public string ethnicGroupCode;
        public string ethnicGroupCodeDisplayName;
        public string languageCommunication;
        public string insuranceProvider;
    }

    [Serializable]
    public class PatientCharacteristic
    {
        public string text;
        public string snowmedCode;
        public string statusCode;
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
        public string valueSet;
        public string codeSystem;
    }

    /// <summary>
    /// QRDA keeps these in the list patientCharPayerObj; this record has displayName where most
    /// others have text.
    /// </summary>
    [Serializable]
    public class PatientCharacteristicPayer
    {
        public string displayName;
        public string statusCode;
        public string snowmedCode;
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
        public string valueSet;
        public string codeSystem;
    }

    /// <summary>
    /// Carries displayNameActiveStatus in addition to the usual entry fields.
    /// </summary>
    [Serializable]
    public class ProblemObservation
    {
        public string text;
        public string snowmedCode;
        public string statusCode;
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
        public string displayNameActiveStatus;
        public string valueSet;
        public string codeSystem;
    }

    /// <summary>
    /// cptCodes is one string field, so it serializes as a single element.
    /// </summary>
    [Serializable]
    public class Encounter
    {
        public string text;
        public string statusCode;
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
        public string cptCodes;
        public string valueSet;
        public string codeSystem;
    }

    /// <summary>
    /// value and unit are separate strings, e.g. value "120" with unit "mm[Hg]" becomes two sibling
    /// elements.
    /// </summary>
    [Serializable]
    public class PhysicalExamFinding
    {
        public string text;
        public string statusCode;
        public string loincCodes;
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
        public string value;
        public string unit;
        public string valueSet;
        public string codeSystem;
    }

    /// <summary>
    /// Created empty by the QRDA constructor; the low and high times hold the two ends of a range
    /// as text handed on to the stylesheet.
    /// </summary>
    [Serializable]
    public class ReportingParameters
    {
        public string title;
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
    }

    [Serializable]
    public class MeasureSection
    {
        public string id;
        public string title;
        public string versionNeutralIdentifier;
        public string versionNumber;
        public string versionIdentifier;
    }

    /// <summary>
    /// Five values, each a string; the field names are used exactly as written for the element
    /// names XmlSerializer would produce.
    /// </summary>
    [Serializable]
    public class CMS165v2
    {
        public string IPP;
        public string DEN;
        public string DENExcluison;
        public string NUM;
        public string Exceptions;
    }
}
