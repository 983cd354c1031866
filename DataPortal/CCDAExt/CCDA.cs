/*
 * Holds C-CDA data as plain public fields and builds the document text in two steps. XmlSerializer
 * first writes the object graph to an in-memory string. Then an XslCompiledTransform, loaded from
 * a stylesheet path, rewrites that XML into the output. Callers fill the nested classes. Some of
 * their constructors pre-create a child object or a list, so those elements appear even when
 * empty. The list fields of CCDA itself start null, and null members are left out of the
 * serialized XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Xsl;

namespace DataPortal.CCDAExt
{
    /// <summary>
    /// The C-CDA payload as CCDAGenerator fills it. It is serialized as it stands and then turned
    /// into the clinical document by a stylesheet; each public field becomes an element of that name.
    /// </summary>
    [Serializable]
    public class CCDA
    {
        public string CCDACode;
        public string CCDADisplayName;
        public string CCDAEffectiveTimeValue;
        public string Chiefcomplaint;
        public PatientRole patientRoleObj;
        public Address FacilityAddressObj;
        public AssignedPerson PrimaryProviderObj;
        public List<AssignedPerson> careTeamObj;
        public List<Problem> problemListObj;
        public List<Result> resultListObj;
        public List<EncounterDiagnosis> encounterDiagnosisListObj;
        public List<Encounter> encounterListObj;
        public List<VitalSign> vitalSignListObj;
        public List<SocialHistory> socialHistoryListObj;
        public List<Procedure> procedureListObj;
        public List<CarePlan> carePlanListObj;
        public List<Instructions> instructionListObj;
        public List<Medication> medicationListObj;
        public List<Immunization> immunizationListObj;
        public List<Allergy> allergyListObj;
        public List<FunctionalStatus> FunctionalStatusListObj;
        public List<Referral> ReferralListObj;
        /// <summary>
        /// Uses the same Medication type as medicationListObj, so both lists serialize with the
        /// same child layout.
        /// </summary>
        public List<Medication> medicationAdministedListObj;

        /// <summary>
        /// Serializes this payload and returns the result of the stylesheet at xsltPath applied to it.
        /// </summary>
        public string GenerateXmlOutput(string xsltPath)
        {
            // XmlSerializer needs public parameterless constructors on every reachable type; a
            // type that breaks this throws InvalidOperationException when the serializer is built.
            StringWriter swRaw = new StringWriter();
            new XmlSerializer(typeof(CCDA)).Serialize(swRaw, this);

            // The stylesheet is loaded and compiled again on every call; a missing or invalid file
            // throws here.
            XslCompiledTransform xslObj = new XslCompiledTransform();
            xslObj.Load(xsltPath);
            StringBuilder sbOut = new StringBuilder();
            // The reader and the output writer are disposed after the transform; sbOut still holds
            // the text, so it is read after the using block.
            using (XmlReader xr = XmlReader.Create(new StringReader(swRaw.ToString())))
            using (StringWriter swOut = new StringWriter(sbOut))
            {
                // An empty argument list passes no parameters, so any xsl:param in the stylesheet
                // falls back to its default.
                xslObj.Transform(xr, new XsltArgumentList(), swOut);
            }
            return sbOut.ToString();
        }
    }

    [Serializable]
    public class PatientRole
    {
        public string mrn;
        public string patientFamilyName;
        public string patientGivenName;
        public string administrativeGenderCode;
        public string administrativeGenderDisplayName;
        public string birthTime;
        public string raceCode;
        public string raceCodeDisplayName;
        public string ethnicGroupCode;
        public string ethnicGroupCodeDisplayName;
        public string maritalStatusCode;
        public string maritalStatusDisplayName;
        public string languageCommunication;
        public string languageCommunicationDisplayname;
        public string languageCommunicationModeCodeCode;
        public string languageCommunicationModeCodeDisplayName;
        public string languageCommunicationPreferenceInd;
        public Address patientAddress;

        /// <summary>
        /// The address is created up front so callers can set its fields without a null check.
        /// </summary>
        public PatientRole()
        {
            patientAddress = new Address();
        }
    }

    [Serializable]
    public class AssignedEntity
    {
        public AssignedPerson assignedPersonObj;

        /// <summary>
        /// The same pattern applies here: assignedPersonObj is ready to fill and serializes as an
        /// element even when none of its fields are set.
        /// </summary>
        public AssignedEntity()
        {
            assignedPersonObj = new AssignedPerson();
        }
    }

    [Serializable]
    public class AssignedPerson
    {
        public string prefix;
        public string givenName;
        public string familyName;
        public string phone;
        public string visitDate;
        public string streetAddressLine;
        public string city;
        public string state;
        public string postalCode;
    }

    [Serializable]
    public class Immunization
    {
        public string status;
        public string effectiveTimeLow;
        public string routeCodeCode;
        public string routeCodeDisplayName;
        public string doseQuantityValue;
        public string doseQuantityUnit;
        public ManufacturedMaterial manufacturedMaterialObj;

        /// <summary>
        /// Only the material is pre-created; the string fields stay null and are left out of the
        /// XML until set.
        /// </summary>
        public Immunization()
        {
            manufacturedMaterialObj = new ManufacturedMaterial();
        }
    }

    [Serializable]
    public class Medication
    {
        public string status;
        public string effectiveTimeHigh;
        public string effectiveTimePeriodUnit;
        public string effectiveTimePeriodValue;
        public string routeCodeCode;
        public string routeCodeDisplayName;
        public string doseQuantityValue;
        public string doseQuantityUnit;
        public string rateQuantityValue;
        public string rateQuantityUnit;
        public string administrationUnitCode;
        public string administrationUnitDisplayName;
        /// <summary>
        /// Unlike in Immunization, this stays null, so its element is absent unless a caller
        /// assigns one.
        /// </summary>
        public ManufacturedMaterial manufacturedMaterialObj;
        public string participantPlayingEntityCode;
        public string participantPlayingEntityDisplayName;
        public string findingCode;
        public string findingDisplayName;
        public string findingEffectiveTimeHigh;
        public string findingEffectiveTimeLow;
        public string findingStatus;
        public List<MedicationSupply> medicationSupplyObjLst;
        public string preconditionValueCode;
        public string preconditionValueDisplayName;

        /// <summary>
        /// The list starts empty, which serializes as an empty medicationSupplyObjLst element
        /// rather than none.
        /// </summary>
        public Medication()
        {
            medicationSupplyObjLst = new List<MedicationSupply>();
        }
    }

    [Serializable]
    public class MedicationSupply
    {
        public string supplyEffectiveTimeHigh;
        public string supplyEffectiveTimeLow;
        public string supplyStatus;
        public string supplyRepeatNumber;
        public string supplyQuantity;
        public ManufacturedMaterial manufacturedMaterialObj;
        public AssignedPerson authorAssignedPersonObj;

        /// <summary>
        /// Both children are pre-created, so each supply entry carries material and author elements
        /// even when unset.
        /// </summary>
        public MedicationSupply()
        {
            manufacturedMaterialObj = new ManufacturedMaterial();
            authorAssignedPersonObj = new AssignedPerson();
        }
    }
}
