/*
 * Plain serializable record types with public fields and no logic of their own, and every value,
 * including effective times, codes and statuses, is kept as an unparsed string. Some types nest
 * others: Result holds ResultObs entries, VitalSign holds VitalSignObs entries, Encounter holds an
 * Address and a Performer, and Performer, EncounterDiagnosis and ComponentOf hold AssignedEntity
 * objects. Where a constructor is shown, it pre-creates the nested objects or lists so callers can
 * fill them without null checks, and types without constructors leave every field null until set.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DataPortal.CCDAExt
{
    /// <summary>
    /// Each code is stored as a separate code and display-name pair, and the period as separate low
    /// and high strings, and nothing here checks one against the other.
    /// </summary>
    [Serializable]
    public class DocumentationOf
    {
        public string codeCode;
        public string codeDisplayName;
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
    }

    [Serializable]
    public class Result
    {
        public string codeCode;
        public string codeDisplayName;
        public string status;
        public List<ResultObs> resultObs;
        public Result()
        {
            // The list starts empty, so observations can be added to a new Result at once without
            // a null check.
            resultObs = new List<ResultObs>();
        }
    }

    [Serializable]
    public class ResultObs
    {
        public string codeCode;
        public string codeDisplayName;
        public string status;
        public string effectiveTime;
        public string valueValue;
        public string valueUnit;
        public string interpretationCode;
    }

    [Serializable]
    public class Performer
    {
        public string functionCodeCode;
        public string functionCodeDisplayName;
        public string timeLow;
        public string timeHigh;
        public AssignedEntity assignedEntityObj;
        public Performer()
        {
            // Creating the nested object up front means a new Performer exposes assignedEntityObj
            // ready to fill, which Encounter relies on through its own provider field.
            assignedEntityObj = new AssignedEntity();
        }
    }

    [Serializable]
    public class FunctionalStatus
    {
        public String Text;
        public String Status;
        public String effectiveTime;
    }

    [Serializable]
    public class Referral
    {
        public String Reason;
        public String Details;
        public String Status;
        public String effectiveTime;
    }

    [Serializable]
    public class ComponentOf
    {
        public string codeCode;
        public string codeDisplayName;
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
        /// <summary>
        /// Unlike the nested objects in Performer and EncounterDiagnosis, neither AssignedEntity
        /// field here is created by a constructor, so both stay null until a caller assigns them.
        /// </summary>
        public AssignedEntity responsiblePartyAssignedEntityObj;
        public AssignedEntity encounterParticipantAssignedEntityObj;
    }

    [Serializable]
    public class EncounterDiagnosis
    {
        public string effectiveTime;
        public string valueCode;
        public string valueDisplayName;
        /// <summary>
        /// The performer is kept as plain text next to the structured performerAssignedEntityObj,
        /// and nothing in this type keeps the two in step.
        /// </summary>
        public string performer;
        public string status;
        public AssignedEntity performerAssignedEntityObj;
        public EncounterDiagnosis()
        {
            performerAssignedEntityObj = new AssignedEntity();
        }
    }

    [Serializable]
    public class Encounter
    {
        public String text;
        public String effectiveTimeLow;
        public String effectiveTimeHigh;
        /// <summary>
        /// All values sit in one string, and no splitting or format is applied here.
        /// </summary>
        public String cptCodes;
        public String encounterlocation;
        public Address encounteraddress;
        public Performer provider;
        public Encounter()
        {
            // Both nested objects are created here, so a new Encounter carries an empty provider,
            // including provider.assignedEntityObj through the Performer constructor, and an empty
            // address.
            provider = new Performer();
            encounteraddress = new Address();
        }
    }

    [Serializable]
    public class Procedure
    {
        public string codeCode;
        public string codeDisplayName;
        public string status;
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
        public string targetSiteCodeCode;
        public string targetSiteCodeDisplayName;
    }

    [Serializable]
    public class SocialHistory
    {
        public string status;
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
        public string valueCode;
        public string valueDisplayName;
    }


    [Serializable]
    public class VitalSign
    {
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
        public string status;
        /// <summary>
        /// The field is a list even though its name is singular, and the constructor starts it
        /// empty so readings can be appended at once.
        /// </summary>
        public List<VitalSignObs> Observation;

        public VitalSign()
        {
            Observation = new List<VitalSignObs>();
        }
    }

    [Serializable]
    public class VitalSignObs
    {
        public string codeCode;
        public string codeDisplayName;
        public string status;
        public string effectiveTime;
        public string valueValue;
        public string valueUnit;
    }

    [Serializable]
    public class Problem
    {
        public string topLevelEffectiveTimeLow;
        public string topLevelEffectiveTimeHigh;
        public string status;
        public string ageAtOnset;
        public string age;
        public string healthStatusCode;
        public string healthStatusCodeDisplayName;
        /// <summary>
        /// Status appears in three places (status, problemStatus and the status-template code
        /// pair), each set on its own with no rule linking them.
        /// </summary>
        public string problemStatus;
        public string problemNameCode;
        public string problemNameDisplayName;
        public string problemStatusTemplateCode;
        public string problemStatusTemplateCodeDisplayName;
    }
    [Serializable]
    public class CarePlan
    {
        public string status;
        public string codeCode;
        public string codeDisplayName;
        public string text;
    }

    [Serializable]
    public class Instructions
    {
        public string status;
        public string codeCode;
        public string codeDisplayName;
        public string text;
    }

    [Serializable]
    public class ManufacturedMaterial
    {
        public string manufacturedMaterialCode;
        public string manufacturedMaterialDisplayName;
        public string manufacturedMaterialOriginalText;
        public string manufacturedMaterialTranslationCode;
        public string manufacturedMaterialTranslationDisplayName;
    }

    [Serializable]
    public class Allergy
    {
        /// <summary>
        /// Times are held at three levels, the outer allergy entry, the inner observation and the
        /// reaction, each as its own low and high string pair.
        /// </summary>
        public string allergyLevelEffectiveTimeLow;
        public string allergyLevelEffectiveTimeHigh;
        public string effectiveTimeLow;
        public string effectiveTimeHigh;
        public string participantCode;
        public string participantDisplayName;
        //		Reaction Observation
        public string status;
        public string reactionEffectiveTimeLow;
        public string reactionEffectiveTimeHigh;
        public string reactionValueCode;
        public string reactionValueDisplayName;
        public string severityCode;
        public string severityDisplayName;
        //		Status Observation
        public string allergyStatusCode;
        public string allergyStatusValueCode;
        public string allergyStatusValueDisplayName;
    }

    [Serializable]
    public class Address
    {
        public string name;
        public string streetAddressLine;
        public string city;
        public string state;
        public string postalCode;
        public string country;
        public string phone;

    }

}
