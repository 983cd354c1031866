/*
 * Turns one PortalData record set into a clinical summary document. GenerateCDA stores its input
 * in the shared static field, fills a CCDA object section by section through the Get builders,
 * serializes it with an XSL template and returns the XML text. Every builder reads only that
 * static field, so it must run after GenerateCDA has set it. The public builders called on their
 * own see whatever data the last GenerateCDA call left there. Most multi-row sections are grouped
 * by their VisitDate before mapping, so rows of one date come out next to each other. When an HTML
 * path is given, the XML is also transformed by a second stylesheet, written to that file and
 * opened.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using System.Windows.Forms;
using DataPortal.CCDAExt;


namespace DataPortal
{
    /// <summary>
    /// All members are static and share the one pd field, so instances carry no state and each
    /// GenerateCDA call replaces the data that every builder reads.
    /// </summary>
    public class CCDAGenerator
    {
        /// <summary>
        /// Portal data of the latest GenerateCDA call. It is null until the first call, so any
        /// builder run before then throws a NullReferenceException when it dereferences it.
        /// </summary>
        static PortalData pd;

        #region CCDA

        /// <summary>
        /// Fills the PatientRole data
        /// </summary>
        /// <returns>List PatientRole</returns>
        private static PatientRole GetPatientObject()
        {
            // Every field comes from the single Demographics record through the two-argument
            // GetValue. Display values are kept alongside the codes that GetRaceCode,
            // GetEthnicityCode and GetCCDDate derive from those same values.
            PatientRole obj = new PatientRole();
            obj.patientFamilyName = pd.GetValue("Demographics", "LastName");
            obj.patientGivenName = pd.GetValue("Demographics", "FirstName");
            obj.administrativeGenderCode = pd.GetValue("Demographics", "Sex");
            // Only the exact code "F" gives Female. "M", an empty value, a lower-case "f" or any
            // other code all display as Male, while the code itself is passed through unchanged.
            obj.administrativeGenderDisplayName = (obj.administrativeGenderCode == "F") ? "Female" : "Male";
            // The race code is looked up from the same display text that is stored on the next
            // line, so code and name come from one Demographics value.
            obj.raceCode = pd.GetRaceCode(pd.GetValue("Demographics", "Race"));
            obj.raceCodeDisplayName = pd.GetValue("Demographics", "Race");
            obj.ethnicGroupCode = pd.GetEthnicityCode(pd.GetValue("Demographics", "Ethnicity"));
            obj.ethnicGroupCodeDisplayName = pd.GetValue("Demographics", "Ethnicity");
            // DOB is converted by GetCCDDate before it is stored, rather than kept as the raw
            // stored text.
            obj.birthTime = pd.GetCCDDate(pd.GetValue("Demographics", "DOB"));
 
            // The address fields and the Phone value are written into the patientAddress object
            // that obj already holds.
            obj.patientAddress.streetAddressLine = pd.GetValue("Demographics", "Address1");
            obj.patientAddress.city = pd.GetValue("Demographics", "City");
            obj.patientAddress.state = pd.GetValue("Demographics", "State");
            obj.patientAddress.country = pd.GetValue("Demographics", "Country");
            obj.patientAddress.postalCode = pd.GetValue("Demographics", "Zip");
            obj.patientAddress.phone = pd.GetValue("Demographics", "Phone");

            // Any status whose upper-cased text contains the letter M counts as married. "Married"
            // becomes "MARRIED" and matches at index 0, while "Single", "Divorced" or an empty
            // value find no M and fall to Single. GetValue must return a non-null string here,
            // since ToUpper is called on it directly.
            if (pd.GetValue("Demographics", "PatientStatus").ToUpper().IndexOf("M") >= 0)
            {
                obj.maritalStatusCode = "M";
                obj.maritalStatusDisplayName = "Married";
            }
            else
            {
                obj.maritalStatusCode = "S";
                obj.maritalStatusDisplayName = "Single";
            }

            // The language code and the language name fall back independently. A record with the
            // code "spa" but an empty LanguageName therefore pairs that code with the display name
            // English.
            if (pd.GetValue("Demographics", "Language").Length > 0)
            {
                obj.languageCommunication = pd.GetValue("Demographics", "Language");
            }
            else
            {
                obj.languageCommunication = "eng";
            }

            if (pd.GetValue("Demographics", "LanguageName").Length > 0)
            {
                obj.languageCommunicationDisplayname = pd.GetValue("Demographics", "LanguageName");
            }
            else
            {
                obj.languageCommunicationDisplayname = "English";
            }

            // Mode and preference are fixed for every patient, and the preference indicator is the
            // string "true", not a boolean.
            obj.languageCommunicationModeCodeCode = "ESP";
            obj.languageCommunicationModeCodeDisplayName = "Expressed spoken";
            obj.languageCommunicationPreferenceInd = "true";

            // The record number is copied as text with no check for an empty value.
            obj.mrn = pd.GetValue("Demographics", "HealthVaultID");

            return obj;
        }

        /// <summary>
        /// Fills the Immunizatation list
        /// </summary>
        /// <returns>List of Immunizatation</returns>
        private static List<Immunization> GetImmunizationListObj()
        {
            // Rows are grouped by VisitDate first and then mapped to one Immunization each. The
            // result has as many entries as there are Immunizations records, reordered so that
            // rows sharing a date sit together.
            List<Immunization> List = new List<Immunization>();

            // iCnt bounds both GetValue and the direct pd.PPD row access below, so the
            // Immunizations row list must hold at least that many entries.
            int i, iCnt = pd.GetRecordCount("Immunizations");

            // Maps each distinct VisitDate text to the row dictionaries with that date. Keys are
            // compared as exact strings, so the same day written in two formats forms two buckets.
            Dictionary<string, List<Dictionary<string, string>>> allItems = new Dictionary<string, List<Dictionary<string, string>>>();

            string sCurrentDate = string.Empty;

            //Bucket immunization based on immunization date since a given immunization can have multiple types
            for (i = 0; i < iCnt; i++)
            {
                var sTempDate = pd.GetValue("Immunizations", "VisitDate", i);

                // A bucket is opened for each date not seen before, so rows of one date share a
                // bucket whatever their order.
                if (!allItems.ContainsKey(sTempDate))
                {
                    allItems.Add(sTempDate, new List<Dictionary<string, string>>());
                }

                // The stored item is the row dictionary at the same index i that GetValue just
                // read, so the field lookups below see that row's keys.
                allItems[sTempDate].Add(pd.PPD.Values["Immunizations"][i]);

                sCurrentDate = sTempDate;
            }


            //Loop through the bucketed immunization and fill the data
            foreach (var key in allItems.Keys)
            {
                // Each row is read with the dictionary indexer, which throws a
                // KeyNotFoundException when a row lacks a key such as RouteCode or Unit.
                foreach (var thisItem in allItems[key])
                {

                    Immunization obj = new Immunization();
                    // Status is fixed to completed. Started becomes the low effective time, and no
                    // high time is set here.
                    obj.status = "completed";
                    obj.effectiveTimeLow = thisItem["Started"];
                    obj.routeCodeCode = thisItem["RouteCode"];
                    obj.routeCodeDisplayName = thisItem["RouteDescription"];
                    obj.doseQuantityValue = thisItem["Quantity"];
                    obj.doseQuantityUnit = thisItem["Unit"];
                    obj.manufacturedMaterialObj.manufacturedMaterialCode = thisItem["ManufacturedCode"];
                    obj.manufacturedMaterialObj.manufacturedMaterialDisplayName = thisItem["ManufacturedName"];
                    // The row's Code and Description go into the translation fields, while
                    // ManufacturedCode and ManufacturedName supply the primary material code and
                    // name.
                    obj.manufacturedMaterialObj.manufacturedMaterialTranslationCode = thisItem["Code"];
                    obj.manufacturedMaterialObj.manufacturedMaterialTranslationDisplayName = thisItem["Description"];

                    List.Add(obj);
                }
            }
            return List;
        }

        /// <summary>
        /// Fills the CarePlan list
        /// </summary>
        /// <returns>List of CarePlan</returns>
        private static List<CarePlan> GetCarePlan()
        {
            // Only rows with a non-empty Goal produce an entry, so a care-plan row holding only an
            // instruction adds nothing here. GetInstructions reads the same CarePlan rows for
            // their Instruction field.
            List<CarePlan> List = new List<CarePlan>();

            int iCnt = pd.GetRecordCount("CarePlan");

            for (int i = 0; i < iCnt; i++)
            {
                string s = pd.GetValue("CarePlan", "Goal", i);
                if (s.Length > 0)
                {
                    CarePlan obj = new CarePlan();
                    // Goal entries and instruction entries carry the same fixed code and differ
                    // only by display name.
                    obj.codeCode = "409073007";
                    obj.codeDisplayName = "Goal";
                    obj.text = s;
                    obj.status = "completed";
                    List.Add(obj);
                }
            }
            return List;
        }

        private static List<Instructions> GetInstructions()
        {
            // Mirrors GetCarePlan over the same CarePlan records. A row with both Goal and
            // Instruction yields one entry in each list, while a row with only a Goal yields none
            // here.
            List<Instructions> List = new List<Instructions>();

            int iCnt = pd.GetRecordCount("CarePlan");

            for (int i = 0; i < iCnt; i++)
            {
                string s = pd.GetValue("CarePlan", "Instruction", i);
                if (s.Length > 0)
                {
                    Instructions obj = new Instructions();
                    obj.codeCode = "409073007";
                    obj.codeDisplayName = "Instruction";
                    obj.text = s;
                    obj.status = "completed";
                    List.Add(obj);
                }
            }
            return List;
        }


        /// <summary>
        /// Fills the SocialHistory list
        /// </summary>
        /// <returns>List of SocialHistory</returns>
        private static List<SocialHistory> GetSocialHistoryObj()
        {
            // Every SocialHistory row yields one entry with no filtering, so a row with empty
            // smoking values still appears. High and Low are copied exactly as stored.
            List<SocialHistory> List = new List<SocialHistory>();

            int i, iCnt = pd.GetRecordCount("SocialHistory");

            for (i = 0; i < iCnt; i++)
            {
                SocialHistory obj = new SocialHistory();
                obj.effectiveTimeHigh = pd.GetValue("SocialHistory", "High", i);
                obj.effectiveTimeLow = pd.GetValue("SocialHistory", "Low", i);
                obj.valueCode = pd.GetValue("SocialHistory", "SmokingCode", i);
                obj.valueDisplayName = pd.GetValue("SocialHistory", "Smoking", i);
                List.Add(obj);
            }
            return List;
        }

        /// <summary>
        /// Fills the VitalSigns list
        /// </summary>
        /// <returns>List of VitalSign</returns>
        private static List<VitalSign> GetVitalSignsLstObj()
        {
            // Each VitalSigns row yields one VitalSign whose observations are only the
            // measurements present in that row. A row with no values still adds a VitalSign with
            // an empty Observation list.
            List<VitalSign> List = new List<VitalSign>();

            int i, iCnt = pd.GetRecordCount("VitalSigns");

            for (i = 0; i < iCnt; i++)
            {
                VitalSign obj = new VitalSign();
                // The low and high times both take the VisitDate, and every observation below
                // reuses it as its own effective time.
                obj.effectiveTimeLow = obj.effectiveTimeHigh = pd.GetValue("VitalSigns", "VisitDate", i);

                //Height
                string sTmp = pd.GetValue("VitalSigns", "Height", i);
                // Values are copied as text with fixed units: height in in, weight in lbs and
                // pressures in mm[Hg]. No conversion is done, so the source must already use those
                // units.
                if (sTmp.Length > 0)
                {
                    VitalSignObs objObs = new VitalSignObs();
                    objObs.codeCode = "8302-2";
                    objObs.codeDisplayName = "Height";
                    objObs.status = "completed";
                    objObs.effectiveTime = obj.effectiveTimeLow;
                    objObs.valueValue = sTmp;
                    objObs.valueUnit = "in";
                    obj.Observation.Add(objObs);
                }

                //Weight
                sTmp = pd.GetValue("VitalSigns", "Weight", i);
                if (sTmp.Length > 0)
                {
                    VitalSignObs objObs = new VitalSignObs();
                    objObs.codeCode = "3141-9";
                    objObs.codeDisplayName = "Patient Body Weight - Measured";
                    objObs.status = "completed";
                    objObs.effectiveTime = obj.effectiveTimeLow;
                    objObs.valueValue = sTmp;
                    objObs.valueUnit = "lbs";
                    obj.Observation.Add(objObs);
                }

                //Blood Pressure
                string sSys = pd.GetValue("VitalSigns", "BPs", i), sDaisys = pd.GetValue("VitalSigns", "BPd", i);
                // Systolic and diastolic are added as a pair only when both are present. BPs 120
                // with BPd 80 adds two observations, while BPs 120 with an empty BPd adds neither.
                if (sSys.Length > 0 && sDaisys.Length > 0)
                {
                    VitalSignObs objObs = new VitalSignObs();
                    objObs.codeCode = "8480-6";
                    objObs.codeDisplayName = "BP - Systolic";
                    objObs.status = "completed";
                    objObs.effectiveTime = obj.effectiveTimeLow;
                    objObs.valueValue = sSys;
                    objObs.valueUnit = "mm[Hg]";
                    obj.Observation.Add(objObs);

                    objObs = new VitalSignObs();
                    objObs.codeCode = "8462-4";
                    objObs.codeDisplayName = "BP - Diastolic";
                    objObs.status = "completed";
                    objObs.effectiveTime = obj.effectiveTimeLow;
                    objObs.valueValue = sDaisys;
                    objObs.valueUnit = "mm[Hg]";
                    obj.Observation.Add(objObs);
                }

                List.Add(obj);
            }
            return List;
        }

        /// <summary>
        /// Fills the Procedures list
        /// </summary>
        /// <returns>List of Procedures</returns>
        private static List<Procedure> GetProceduresLstObj()
        {
            // Rows are grouped by VisitDate like the other sections and then filtered, so only
            // rows whose Type contains an upper-case X become Procedure entries.
            List<Procedure> List = new List<Procedure>();

            int i, iCnt = pd.GetRecordCount("Procedures");

            Dictionary<string, List<Dictionary<string, string>>> allItems = new Dictionary<string, List<Dictionary<string, string>>>();

            string sCurrentDate = string.Empty;

            //Bucket Procedures based on Procedures date since a given Procedures can have multiple types
            for (i = 0; i < iCnt; i++)
            {
                var sTempDate = pd.GetValue("Procedures", "VisitDate", i);

                if (!allItems.ContainsKey(sTempDate))
                {
                    allItems.Add(sTempDate, new List<Dictionary<string, string>>());
                }

                allItems[sTempDate].Add(pd.PPD.Values["Procedures"][i]);

                sCurrentDate = sTempDate;
            }


            //Loop through the bucketed Procedures and fill the data
            foreach (var key in allItems.Keys)
            {
                foreach (var thisItem in allItems[key])
                {
                    // The test is case-sensitive and matches X anywhere in Type, so a lower-case x
                    // does not qualify. Type itself then becomes the display name.
                    if (thisItem["Type"].IndexOf("X")>=0)
                    {
                        Procedure obj = new Procedure();
                        obj.codeCode = thisItem["Code"];
                        obj.codeDisplayName = thisItem["Type"];
                        // The same Code fills both the procedure code and the target-site code,
                        // with Description as the site display name.
                        obj.targetSiteCodeCode = thisItem["Code"];
                        obj.targetSiteCodeDisplayName = thisItem["Description"];
                        obj.status = "completed";
                        // DatePerformed becomes the high time, and the low time is set to an empty
                        // string.
                        obj.effectiveTimeHigh = thisItem["DatePerformed"];
                        obj.effectiveTimeLow = ""; //it is not available in the data source
                        List.Add(obj);
                    }
                }
            }
            return List;
        }

        /// <summary>
        /// Fills the Allergy list
        /// </summary>
        /// <returns>List of Allergy</returns>
        private static List<Allergy> GetAllergyListObj()
        {
            // Each Allergies row becomes one Allergy. The VisitDate bucket key is reused as the
            // high effective time, and a reaction is pulled out of the free-text Notes when they
            // contain the word reaction.
            List<Allergy> List = new List<Allergy>();

            int i, iCnt = pd.GetRecordCount("Allergies");

            Dictionary<string, List<Dictionary<string, string>>> allItems = new Dictionary<string, List<Dictionary<string, string>>>();

            string sCurrentDate = string.Empty;

            //Bucket Allergy based on Allergy date since a given Allergy can have multiple types
            for (i = 0; i < iCnt; i++)
            {
                var sTempDate = pd.GetValue("Allergies", "VisitDate", i);

                if (!allItems.ContainsKey(sTempDate))
                {
                    allItems.Add(sTempDate, new List<Dictionary<string, string>>());
                }

                allItems[sTempDate].Add(pd.PPD.Values["Allergies"][i]);

                sCurrentDate = sTempDate;
            }


            //Loop through the bucketed Allergy and fill the data
            foreach (var key in allItems.Keys)
            {
                foreach (var thisItem in allItems[key])
                {

                    Allergy obj = new Allergy();
                    obj.effectiveTimeLow = thisItem["Started"];
                    // key is this row's own VisitDate, since rows are bucketed by exactly that
                    // value.
                    obj.effectiveTimeHigh = key;
                    obj.participantCode = thisItem["Code"];
                    obj.participantDisplayName = thisItem["Description"];

                    // The status code and the status display name are both set to Active for every
                    // allergy.
                    obj.allergyStatusValueDisplayName = obj.allergyStatusCode = "Active";

                    string sNotes = thisItem["Notes"];
                    // No Reaction is the default when Notes has no match, and the reaction times
                    // are set only when a match is found.
                    string sReaction = "No Reaction";
                    obj.reactionValueDisplayName = sReaction;
                    // The search is case-insensitive through the lower-cased copy, but the
                    // positions are applied to the original Notes, so the reaction text keeps its
                    // own casing.
                    int iIndex = sNotes.ToLower().IndexOf("reaction");
                    if (iIndex >= 0)
                    {
                        // Notes of "Penicillin\nReaction: hives\n..." find reaction at 11, so
                        // iIndex becomes 19. The next newline is at 26, which gives ": hives"; the
                        // colon is dropped below, leaving " hives" with its leading space.
                        iIndex += "reaction".Length;
                        int iNextNL = sNotes.IndexOf("\n", iIndex);
                        // When no newline follows, IndexOf returns -1 and the rest of Notes is
                        // taken untrimmed, so "Reaction: rash" yields " rash" once the colon is
                        // removed.
                        if (iNextNL > 0)
                        {
                            sReaction = sNotes.Substring(iIndex, iNextNL - iIndex).Trim();
                        }
                        else
                        {
                            sReaction = sNotes.Substring(iIndex);
                        }

                        // One leading colon is removed, and only when it is the very first
                        // character. "Reaction - rash" therefore keeps " - rash".
                        if (sReaction.StartsWith(":"))
                        {
                            sReaction = sReaction.Substring(1);
                        }

                        obj.reactionEffectiveTimeHigh = key;
                        obj.reactionEffectiveTimeLow = thisItem["Started"];
                        obj.reactionValueDisplayName = sReaction;
                    }


                    List.Add(obj);
                }
            }
            return List;
        }

        /// <summary>
        /// Fills the problemList list
        /// </summary>
        /// <returns>List of Problem</returns>
        private static List<Problem> GetProblemListObj()
        {
            // Each Problems row becomes one Problem, grouped by VisitDate. Code and Description
            // fill both the problem name fields and the health status fields.
            List<Problem> List = new List<Problem>();

            int i, iCnt = pd.GetRecordCount("Problems");

            Dictionary<string, List<Dictionary<string, string>>> allItems = new Dictionary<string, List<Dictionary<string, string>>>();

            string sCurrentDate = string.Empty;

            //Bucket problems based on problem date since a given date can have multiple problems
            for (i = 0; i < iCnt; i++)
            {
                var sTempDate = pd.GetValue("Problems", "VisitDate", i);

                if (!allItems.ContainsKey(sTempDate))
                {
                    allItems.Add(sTempDate, new List<Dictionary<string, string>>());
                }

                allItems[sTempDate].Add(pd.PPD.Values["Problems"][i]);

                sCurrentDate = sTempDate;
            }


            //Loop through the bucketed problems and fill the data
            foreach (var key in allItems.Keys)
            {
                foreach (var thisItem in allItems[key])
                {

                    Problem obj = new Problem();
                    obj.age = thisItem["Age"];
                    obj.ageAtOnset = thisItem["AgeAtOnset"];
                    obj.problemNameCode = obj.healthStatusCode = thisItem["Code"];
                    obj.problemNameDisplayName = obj.healthStatusCodeDisplayName = thisItem["Description"];
                    obj.problemStatus = "completed";
                    // problemStatus is completed, while the status shown for the problem is
                    // Active, set on both the template display field and the status field.
                    obj.problemStatusTemplateCodeDisplayName = obj.status = "Active";

                    // Started is preferred for the onset time, with VisitDate as the fallback; if
                    // a row has neither key, the low time is not assigned. This is the only
                    // builder that checks for a key before reading it.
                    if (thisItem.ContainsKey("Started")){
                        obj.topLevelEffectiveTimeLow = thisItem["Started"];
                    }else if(thisItem.ContainsKey("VisitDate")){
                        obj.topLevelEffectiveTimeLow = thisItem["VisitDate"];
                    }
                    
                    // The high time is the bucket key, which equals this row's VisitDate.
                    obj.topLevelEffectiveTimeHigh = key;
                    List.Add(obj);
                }
            }
            return List;
        }

        /// <summary>
        /// Fills the ResultObs list
        /// </summary>
        /// <returns>List of Result</returns>
        private static List<Result> GetResultListObj()
        {
            // Each Results row becomes one Result holding a single ResultObs, so rows from the
            // same date are not merged into one entry. The bucketing only groups them by date.
            List<Result> List = new List<Result>();

            int i, iCnt = pd.GetRecordCount("Results");

            Dictionary<string, List<Dictionary<string, string>>> allItems = new Dictionary<string, List<Dictionary<string, string>>>();

            string sCurrentDate = string.Empty;

            //Bucket results based on result date since a given result can have multiple types (weight, lipid profile, etc.)
            for (i = 0; i < iCnt; i++)
            {
                var sTempDate = pd.GetValue("Results", "VisitDate", i);

                if (!allItems.ContainsKey(sTempDate))
                {
                    allItems.Add(sTempDate, new List<Dictionary<string, string>>());
                }

                allItems[sTempDate].Add(pd.PPD.Values["Results"][i]);

                sCurrentDate = sTempDate;
            }


            //Loop through the bucketed results and fill the data
            foreach (var key in allItems.Keys)
            {
                foreach (var thisItem in allItems[key])
                {

                    Result obj = new Result();
                    obj.codeCode = thisItem["Code"];
                    obj.codeDisplayName = thisItem["Description"];
                    obj.status = "active";

                    ResultObs objObs = new ResultObs();
                    objObs.codeCode = thisItem["Code"];
                    // The observation's display name comes from Comment, while the outer Result
                    // uses Description. Code fills both, and the row's own Status is passed
                    // through.
                    objObs.codeDisplayName = thisItem["Comment"];
                    objObs.status = thisItem["Status"];
                    objObs.effectiveTime = thisItem["DatePerformed"];
                    objObs.valueValue = thisItem["Value"];
                    objObs.valueUnit = thisItem["Units"];
                    obj.resultObs.Add(objObs);

                    List.Add(obj);
                }
            }
            return List;
        }


        /// <summary>
        /// Fills the EncounterDiagnosis list
        /// </summary>
        /// <returns>List of EncounterDiagnosis</returns>
        public static List<EncounterDiagnosis> GetEncounterDiagnosisObj()
        {
            // Each Diagnosis row becomes one EncounterDiagnosis, grouped by VisitDate, and every
            // one gets the same performer text taken from the first Attending record.
            List<EncounterDiagnosis> List = new List<EncounterDiagnosis>();

            int i, iCnt = pd.GetRecordCount("Diagnosis");

            Dictionary<string, List<Dictionary<string, string>>> allItems = new Dictionary<string, List<Dictionary<string, string>>>();

            string sCurrentDate = string.Empty;

            //Bucket Diagnosis based on Diagnosis date since a given Diagnosis can have multiple types
            for (i = 0; i < iCnt; i++)
            {
                var sTempDate = pd.GetValue("Diagnosis", "VisitDate", i);

                if (!allItems.ContainsKey(sTempDate))
                {
                    allItems.Add(sTempDate, new List<Dictionary<string, string>>());
                }

                allItems[sTempDate].Add(pd.PPD.Values["Diagnosis"][i]);

                sCurrentDate = sTempDate;
            }


            //Loop through the bucketed Diagnosis and fill the data
            foreach (var key in allItems.Keys)
            {
                foreach (var thisItem in allItems[key])
                {

                    EncounterDiagnosis obj = new EncounterDiagnosis();
                    obj.effectiveTime = thisItem["VisitDate"];
                    obj.valueCode = thisItem["Code"];
                    obj.valueDisplayName = thisItem["Description"];
                    // Title, first name and last name are joined with single spaces, so an empty
                    // title leaves a leading space. Index 0 is read for every diagnosis, whichever
                    // row is being mapped.
                    obj.performer = pd.GetValue("Attending", "Title", 0) + " " + pd.GetValue("Attending", "FirstName", 0) + " " + pd.GetValue("Attending", "LastName", 0);
                    obj.status = "Active";
                    List.Add(obj);
                }
            }
            return List;
        }

        /// <summary>
        /// Fills the EncounterList list
        /// </summary>
        /// <returns>List of Encounter</returns>
        public static List<Encounter> GetEncounterlLstObj()
        {
            // Each Encounters row yields one Encounter. Its location and address come from
            // OfficeData and are shared by all encounters, while the provider comes from the
            // fields of the encounter row itself.
            List<Encounter> List = new List<Encounter>();

            int i, iCnt = pd.GetRecordCount("Encounters");

            Dictionary<string, List<Dictionary<string, string>>> allItems = new Dictionary<string, List<Dictionary<string, string>>>();

            string sCurrentDate = string.Empty;

            //Bucket Encounters based on Encounters date since a given Encounters can have multiple types
            for (i = 0; i < iCnt; i++)
            {
                var sTempDate = pd.GetValue("Encounters", "VisitDate", i);

                if (!allItems.ContainsKey(sTempDate))
                {
                    allItems.Add(sTempDate, new List<Dictionary<string, string>>());
                }

                allItems[sTempDate].Add(pd.PPD.Values["Encounters"][i]);

                sCurrentDate = sTempDate;
            }


            //Loop through the bucketed Encounters and fill the data
            foreach (var key in allItems.Keys)
            {
                foreach (var thisItem in allItems[key])
                {
                    Encounter obj = new Encounter();
                    // The visit is recorded as a point in time, with low and high both set to
                    // VisitDate.
                    obj.effectiveTimeHigh = thisItem["VisitDate"];
                    obj.effectiveTimeLow = thisItem["VisitDate"];
                    // The visit code and the text are fixed for every encounter, whatever the row
                    // holds.
                    obj.cptCodes = "99201";
                    obj.text = "Routine Visit";
                    obj.encounterlocation = pd.GetValue("OfficeData", "Name");
                    obj.encounteraddress.streetAddressLine = pd.GetValue("OfficeData", "Address1");
                    obj.encounteraddress.city = pd.GetValue("OfficeData", "City");
                    obj.encounteraddress.state = pd.GetValue("OfficeData", "State");
                    // Unlike GetFacilityAddressObj, no USA default is applied here, so an empty
                    // Country stays empty.
                    obj.encounteraddress.country = pd.GetValue("OfficeData", "Country");
                    obj.encounteraddress.postalCode = pd.GetValue("OfficeData", "Zip");

                    // Provider fields are read from the encounter row with the dictionary indexer,
                    // so a row missing LastName, Title, Phone or any of these keys throws a
                    // KeyNotFoundException.
                    obj.provider.assignedEntityObj.assignedPersonObj.familyName = thisItem["LastName"];
                    obj.provider.assignedEntityObj.assignedPersonObj.givenName = thisItem["FirstName"];
                    obj.provider.assignedEntityObj.assignedPersonObj.prefix = thisItem["Title"];
                    obj.provider.assignedEntityObj.assignedPersonObj.streetAddressLine = thisItem["Address1"];
                    obj.provider.assignedEntityObj.assignedPersonObj.city = thisItem["City"];
                    obj.provider.assignedEntityObj.assignedPersonObj.state = thisItem["State"];
                    obj.provider.assignedEntityObj.assignedPersonObj.postalCode = thisItem["Zip"];
                    obj.provider.assignedEntityObj.assignedPersonObj.phone = thisItem["Phone"];

                    List.Add(obj);
                }
            }
            return List;
        }

        /// <summary>
        /// Fills the FacilityAddress data
        /// </summary>
        /// <returns>List FacilityAddress</returns>
        public static Address GetFacilityAddressObj()
        {
            // Reads the single OfficeData record. Country is the only field given a fallback: it
            // defaults to USA when the stored value is empty.
            Address obj = new Address();
            obj.name = pd.GetValue("OfficeData", "Name");
            obj.streetAddressLine = pd.GetValue("OfficeData", "Address1");
            obj.city = pd.GetValue("OfficeData", "City");
            obj.state = pd.GetValue("OfficeData", "State");
            obj.country = pd.GetValue("OfficeData", "Country");
            if (obj.country.Length == 0)
            {
                obj.country = "USA";
            }
            obj.postalCode = pd.GetValue("OfficeData", "Zip");
            obj.phone = pd.GetValue("OfficeData", "Phone");
            return obj;
        }

        /// <summary>
        /// Fills the Provider data
        /// </summary>
        /// <returns>AssignedPerson PrimaryProvider</returns>
        public static AssignedPerson GetProviderObj()
        {
            // Uses the unindexed GetValue on Providers, the same form used for single-record
            // sections such as Demographics and OfficeData.
            AssignedPerson obj = new AssignedPerson();
            obj.familyName = pd.GetValue("Providers", "LastName");
            obj.givenName = pd.GetValue("Providers", "FirstName");
            obj.prefix = pd.GetValue("Providers", "Title");
            obj.phone = pd.GetValue("Providers", "Phone");

            return obj;
        }

        /// <summary>
        /// Fills the Care Team data
        /// </summary>
        /// <returns>AssignedPerson List careTeam</returns>
        public static List<AssignedPerson> GetCareTeamObj()
        {
            // The loop runs once per Attending record but reads the Providers record at the same
            // index. The list length follows the Attending count, while names, phones and visit
            // dates come from Providers; with three Attending rows, Providers rows 0 to 2 are
            // read.
            List<AssignedPerson> objList = new List<AssignedPerson>();

            int iCnt = pd.GetRecordCount("Attending");

            for(int i=0;i<iCnt;i++){
                AssignedPerson obj = new AssignedPerson();
                obj.familyName = pd.GetValue("Providers", "LastName", i);
                obj.givenName = pd.GetValue("Providers", "FirstName", i);
                obj.prefix = pd.GetValue("Providers", "Title", i);
                obj.phone = pd.GetValue("Providers", "Phone", i);
                obj.visitDate = pd.GetValue("Providers", "VisitDate", i);

                objList.Add(obj);
            }

            return objList;
        }

        /// <summary>
        /// Fills the FunctionalStatus list
        /// </summary>
        /// <returns>List of FunctionalStatus</returns>
        public static List<FunctionalStatus> GetFunctionalStatusListObj()
        {
            // Returns a list of exactly one entry even when FunctionalStatus holds nothing,
            // because no count or emptiness test comes first. The text and date come from the
            // unindexed GetValue.
            List<FunctionalStatus> List = new List<FunctionalStatus>();

            FunctionalStatus obj = new FunctionalStatus();
            obj.Text = pd.GetValue("FunctionalStatus", "FunctionalStatus");
            obj.Status = "completed";
            obj.effectiveTime = pd.GetValue("FunctionalStatus", "VisitDate");

            List.Add(obj);

            return List;
        }


        /// <summary>
        /// Fills the Referral list
        /// </summary>
        /// <returns>List of Referral</returns>
        public static List<Referral> GetReferralListObj()
        {
            // Every row is mapped, but only those with a non-empty Reason are added. The Physician
            // value is stored as the details text.
            List<Referral> List = new List<Referral>();

            int i, iCnt = pd.GetRecordCount("Referrals");

            for (i = 0; i < iCnt; i++)
            {

                Referral obj = new Referral();
                obj.Reason = pd.GetValue("Referrals", "Reason", i);
                obj.Details = pd.GetValue("Referrals", "Physician", i);
                obj.Status = "completed";
                obj.effectiveTime = pd.GetValue("Referrals", "VisitDate", i);
                if (obj.Reason.Length>0)
                {
                    List.Add(obj);
                }
            }
            return List;
        }

        /// <summary>
        /// Fills the Medication list
        /// </summary>
        /// <returns>List of Medication</returns>
        public static List<Medication> GetMedicationListObj()
        {
            // Each Medications row becomes one Medication, grouped by VisitDate. Only Started,
            // Notes, Code, Description and RXCUI come from the row; every other field is set to an
            // empty string.
            List<Medication> List = new List<Medication>();

            int i, iCnt = pd.GetRecordCount("Medications");

            Dictionary<string, List<Dictionary<string, string>>> allItems = new Dictionary<string, List<Dictionary<string, string>>>();

            string sCurrentDate = string.Empty;

            //Bucket Medication based on Medication date since a given Medication can have multiple types
            for (i = 0; i < iCnt; i++)
            {
                var sTempDate = pd.GetValue("Medications", "VisitDate", i);

                if (!allItems.ContainsKey(sTempDate))
                {
                    allItems.Add(sTempDate, new List<Dictionary<string, string>>());
                }

                allItems[sTempDate].Add(pd.PPD.Values["Medications"][i]);

                sCurrentDate = sTempDate;
            }


            //Loop through the bucketed Medication and fill the data
            foreach (var key in allItems.Keys)
            {
                foreach (var thisItem in allItems[key])
                {

                    Medication obj = new Medication();
                    obj.status = "completed";
                    // Started is stored as the high effective time, and the Notes text is placed
                    // in the period value with an empty period unit.
                    obj.effectiveTimeHigh = thisItem["Started"];
                    obj.effectiveTimePeriodUnit = "";
                    obj.effectiveTimePeriodValue = thisItem["Notes"];
                    obj.routeCodeCode = "";
                    obj.routeCodeDisplayName = "";
                    obj.doseQuantityValue = "";
                    obj.doseQuantityUnit = "";
                    obj.rateQuantityValue = "";
                    obj.rateQuantityUnit = "";
                    obj.administrationUnitCode = "";
                    obj.administrationUnitDisplayName = "";
                    // A new ManufacturedMaterial is assigned to obj.manufacturedMaterialObj.
                    // Description serves as both the primary and the translation display name,
                    // with RXCUI as the translation code.
                    ManufacturedMaterial obm = new ManufacturedMaterial();
                    obm.manufacturedMaterialCode = thisItem["Code"];
                    obm.manufacturedMaterialDisplayName = thisItem["Description"];
                    obm.manufacturedMaterialTranslationCode = thisItem["RXCUI"];
                    obm.manufacturedMaterialTranslationDisplayName = thisItem["Description"];
                    obj.manufacturedMaterialObj = obm;
                    obj.participantPlayingEntityCode = "";
                    obj.participantPlayingEntityDisplayName = "";
                    obj.findingCode = "";
                    obj.findingDisplayName = "";
                    obj.findingEffectiveTimeHigh = "";
                    obj.findingEffectiveTimeLow = "";
                    obj.findingStatus = "";
                    // One MedicationSupply whose fields are all empty is added to
                    // medicationSupplyObjLst of each medication built here.
                    MedicationSupply objm = new MedicationSupply();
                    objm.supplyEffectiveTimeHigh = "";
                    objm.supplyEffectiveTimeLow = "";
                    objm.supplyStatus = "";
                    objm.supplyRepeatNumber = "";
                    objm.supplyQuantity = "";
                    objm.manufacturedMaterialObj.manufacturedMaterialCode = "";
                    objm.manufacturedMaterialObj.manufacturedMaterialDisplayName = "";
                    objm.manufacturedMaterialObj.manufacturedMaterialTranslationCode = "";
                    objm.manufacturedMaterialObj.manufacturedMaterialTranslationCode = "";
                    objm.authorAssignedPersonObj.familyName = "";
                    objm.authorAssignedPersonObj.givenName = "";
                    objm.authorAssignedPersonObj.prefix = "";
                    obj.medicationSupplyObjLst.Add(objm);

                    obj.preconditionValueCode = "";
                    obj.preconditionValueDisplayName = "";
                    List.Add(obj);
                }
            }
            return List;
        }

        /// <summary>
        /// Fills the Medication administed list
        /// </summary>
        /// <returns>List of Medication administed</returns>
        public static List<Medication> GetAdminMedicationListObj()
        {
            // Applies the same mapping as GetMedicationListObj to the AdminMedications records,
            // producing Medication objects for the administered-medications section.
            List<Medication> List = new List<Medication>();

            // Rows are bucketed by VisitDate exactly as for regular medications, so entries of one
            // date come out together.
            int i, iCnt = pd.GetRecordCount("AdminMedications");

            Dictionary<string, List<Dictionary<string, string>>> allItems = new Dictionary<string, List<Dictionary<string, string>>>();

            string sCurrentDate = string.Empty;

            //Bucket Medication based on Medication date since a given Medication can have multiple types
            for (i = 0; i < iCnt; i++)
            {
                var sTempDate = pd.GetValue("AdminMedications", "VisitDate", i);

                if (!allItems.ContainsKey(sTempDate))
                {
                    allItems.Add(sTempDate, new List<Dictionary<string, string>>());
                }

                allItems[sTempDate].Add(pd.PPD.Values["AdminMedications"][i]);

                sCurrentDate = sTempDate;
            }


            //Loop through the bucketed Medication and fill the data
            foreach (var key in allItems.Keys)
            {
                foreach (var thisItem in allItems[key])
                {

                    Medication obj = new Medication();
                    obj.status = "completed";
                    obj.effectiveTimeHigh = thisItem["Started"];
                    obj.effectiveTimePeriodUnit = "";
                    obj.effectiveTimePeriodValue = thisItem["Notes"];
                    obj.routeCodeCode = "";
                    obj.routeCodeDisplayName = "";
                    obj.doseQuantityValue = "";
                    obj.doseQuantityUnit = "";
                    obj.rateQuantityValue = "";
                    obj.rateQuantityUnit = "";
                    obj.administrationUnitCode = "";
                    obj.administrationUnitDisplayName = "";
                    ManufacturedMaterial obm = new ManufacturedMaterial();
                    obm.manufacturedMaterialCode = thisItem["Code"];
                    obm.manufacturedMaterialDisplayName = thisItem["Description"];
                    obm.manufacturedMaterialTranslationCode = thisItem["RXCUI"];
                    obm.manufacturedMaterialTranslationDisplayName = thisItem["Description"];
                    obj.manufacturedMaterialObj = obm;
                    obj.participantPlayingEntityCode = "";
                    obj.participantPlayingEntityDisplayName = "";
                    obj.findingCode = "";
                    obj.findingDisplayName = "";
                    obj.findingEffectiveTimeHigh = "";
                    obj.findingEffectiveTimeLow = "";
                    obj.findingStatus = "";
                    MedicationSupply objm = new MedicationSupply();
                    objm.supplyEffectiveTimeHigh = "";
                    objm.supplyEffectiveTimeLow = "";
                    objm.supplyStatus = "";
                    objm.supplyRepeatNumber = "";
                    objm.supplyQuantity = "";
                    objm.manufacturedMaterialObj.manufacturedMaterialCode = "";
                    objm.manufacturedMaterialObj.manufacturedMaterialDisplayName = "";
                    objm.manufacturedMaterialObj.manufacturedMaterialTranslationCode = "";
                    objm.manufacturedMaterialObj.manufacturedMaterialTranslationCode = "";
                    objm.authorAssignedPersonObj.familyName = "";
                    objm.authorAssignedPersonObj.givenName = "";
                    objm.authorAssignedPersonObj.prefix = "";
                    obj.medicationSupplyObjLst.Add(objm);

                    obj.preconditionValueCode = "";
                    obj.preconditionValueDisplayName = "";
                    List.Add(obj);
                }
            }
            return List;
        }

        /// <summary>
        /// Calls the serializer and creates the C-CDA output
        /// </summary>
        /// <param name="pdIn">Portal data for which to generate the CCDA</param>
        /// <param name="sHTML">Path of the html file to save. If not specified then it will not be saved</param>
        /// <param name="lSections">Sections to add to CCDA payload. If null then all sections will be added</param>
        /// <returns>XML string of the CCDA payload</returns>
        public static string GenerateCDA(PortalData pdIn, string sHTML, Dictionary<string, bool> lSections)
        {
            // This assignment must come first, because every builder below reads pd. The value
            // also stays set after this call returns.
            pd = pdIn;

            string sbXml = String.Empty;
            CCDA ccda = new CCDA();
            // The document code is fixed; only the display name depends on the visit.
            ccda.CCDACode = "34133-9";
            // A positive VisitID picks the singular Episode name, while zero or a negative value
            // picks Episodes.
            if (pd.VisitID > 0)
                ccda.CCDADisplayName = "Summarization of Episode Note";
            else
                ccda.CCDADisplayName = "Summarization of Episodes Note";

            // The unindexed GetCCDDate supplies the document time. ChiefComplaint is read from the
            // Encounters section whichever sections are requested.
            ccda.CCDAEffectiveTimeValue = pd.GetCCDDate();
            ccda.Chiefcomplaint = pd.GetValue("Encounters", "ChiefComplaint");

            // The patient block is filled in every case, independent of the section selection.
            ccda.patientRoleObj = GetPatientObject();

            // With a section map, only keys whose value is true and whose text matches a case
            // label exactly are built. Unknown keys and false entries leave that CCDA field
            // untouched.
            if (lSections != null)
            {
                // Any exception from a builder ends the loop at once and is discarded. Sections
                // already assigned are kept, the failing section and any not yet reached stay
                // unset, and processing continues to serialization.
                try
                {
                    foreach (var item in lSections.Keys)
                    {
                        if (lSections[item] == false) continue;

                        // Labels are case- and space-sensitive: "Care Team" matches, but
                        // "CareTeam" or "care team" falls to default and is ignored.
                        switch (item)
                        {
                            case "Facility": ccda.FacilityAddressObj = GetFacilityAddressObj();
                                break;
                            case "Provider": ccda.PrimaryProviderObj = GetProviderObj(); break;
                            case "Care Team": ccda.careTeamObj = GetCareTeamObj();
                                break;
                            case "Problem List": ccda.problemListObj = GetProblemListObj();
                                break;
                            case "Results": ccda.resultListObj = GetResultListObj();
                                break;
                            case "Encounter Diagnosis": ccda.encounterDiagnosisListObj = GetEncounterDiagnosisObj();
                                break;
                            case "Encounter List": ccda.encounterListObj = GetEncounterlLstObj();
                                break;
                            case "Vital Signs": ccda.vitalSignListObj = GetVitalSignsLstObj();
                                break;
                            case "Social History": ccda.socialHistoryListObj = GetSocialHistoryObj();
                                break;
                            case "Procedures": ccda.procedureListObj = GetProceduresLstObj();
                                break;
                            case "Care Plan": ccda.carePlanListObj = GetCarePlan();
                                break;
                            case "Instructions": ccda.instructionListObj = GetInstructions();
                                break;
                            case "Medication List": ccda.medicationListObj = GetMedicationListObj();
                                break;
                            case "Immunization List": ccda.immunizationListObj = GetImmunizationListObj(); 
                                break;
                            case "Allergy List": ccda.allergyListObj = GetAllergyListObj();
                                break;
                            case "Functional Status": ccda.FunctionalStatusListObj = GetFunctionalStatusListObj();
                                break;
                            case "Referrals": ccda.ReferralListObj = GetReferralListObj();
                                break;
                            case "Administered Medications": ccda.medicationAdministedListObj = GetAdminMedicationListObj();
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch { }
            }
            else
            {
                // A null map builds every section in a fixed order. There is no try/catch here, so
                // a builder exception propagates to the caller.
                ccda.FacilityAddressObj = GetFacilityAddressObj();
                ccda.PrimaryProviderObj = GetProviderObj(); 
                ccda.careTeamObj = GetCareTeamObj();
                ccda.problemListObj = GetProblemListObj();
                ccda.resultListObj = GetResultListObj();
                ccda.encounterDiagnosisListObj = GetEncounterDiagnosisObj();
                ccda.encounterListObj = GetEncounterlLstObj();
                ccda.vitalSignListObj = GetVitalSignsLstObj();
                ccda.socialHistoryListObj = GetSocialHistoryObj();
                ccda.procedureListObj = GetProceduresLstObj();
                ccda.carePlanListObj = GetCarePlan();
                ccda.instructionListObj = GetInstructions();
                ccda.medicationListObj = GetMedicationListObj();
                ccda.immunizationListObj = GetImmunizationListObj();
                ccda.allergyListObj = GetAllergyListObj();
                
                ccda.FunctionalStatusListObj = GetFunctionalStatusListObj();
                ccda.ReferralListObj = GetReferralListObj();
                ccda.medicationAdministedListObj = GetAdminMedicationListObj();
            }

            sbXml = ccda.GenerateXmlOutput(@"Templates\\ccda.xsl");
            // Empty namespace declarations are stripped from the returned text only; the HTML
            // transform below still reads the unmodified sbXml.
            var sXMLData = sbXml.Replace("xmlns=\"\"", "");

            StringReader srXml = null;

            // sHTML must not be null, since its Length is read. An empty string skips the HTML
            // output entirely.
            if (sHTML.Length > 0)
            {
                srXml = null;
                StringBuilder sbHtml = new StringBuilder();
                String sHtmlValue = String.Empty;
                // The second stylesheet, CDA.xsl, renders the generated XML as HTML into sbHtml
                // through a StringWriter.
                System.Xml.Xsl.XslCompiledTransform t = new System.Xml.Xsl.XslCompiledTransform();
                t.Load(@"Templates\\CDA.xsl");
                srXml = new StringReader(sbXml);
                XmlReaderSettings xrs = new XmlReaderSettings();
                // With DTD processing set to Ignore, a DOCTYPE in the generated XML is skipped.
                // The default Prohibit setting would raise an XmlException instead.
                xrs.DtdProcessing = DtdProcessing.Ignore;

                XmlReader xr = XmlReader.Create(srXml, xrs);//Create XmlReader object
                System.IO.StringWriter wr = new System.IO.StringWriter(sbHtml);

                // The empty XsltArgumentList passes no parameters to the stylesheet.
                t.Transform(xr, new System.Xml.Xsl.XsltArgumentList(), wr);
                sHtmlValue = sbHtml.ToString();
                // WriteAllText creates the file at sHTML or overwrites an existing one.
                File.WriteAllText(sHTML, sHtmlValue);

                // The file is started only after it has been fully written, and the XML is still
                // returned afterwards.
                System.Diagnostics.Process.Start(sHTML);
            }

            // The returned XML is the namespace-stripped text, whether or not HTML was written.
            return sXMLData;
        }
        #endregion
    }
}
