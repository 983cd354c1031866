/*
 * Builds QRDA documents as XML strings from one patient's or provider's portal data. GenerateQRDA1
 * stores the given PortalData in a static field. It then calls a fixed chain of private builders,
 * each of which reads one or more record tables, matches codes against the value sets of the
 * chosen measure, and appends typed entries to a QRDA object. That object is transformed through
 * an XSL template, and two namespace declarations are then removed from the text. GenerateQRDA3
 * fills author, reporting period and per-table counts the same way, then writes the result to a
 * uniquely named file under the application data folder.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.IO;
using DataPortal.QRDAExt;

namespace DataPortal
{
  public class QRDAGenerator
  {
    /// <summary>
    /// Every private builder reads this field instead of taking a parameter. Only GenerateQRDA1 and
    /// GenerateQRDA3 assign it, so one of them must run first, and each call replaces the data the
    /// next call sees.
    /// </summary>
    private static PortalData pd;

    /// <summary>
    /// Copies fields from row 0 of the Demographics table into the patient role. The birth date
    /// goes through GetCCDDate. Race and ethnicity are each stored twice: once converted to a code
    /// by PortalData, and once as the raw text used as the display name. Insurance provider and
    /// author name are fixed strings.
    /// </summary>
    private static void GeneratePatientObject(QRDAExt.QRDA c)
    {
      c.patientRoleObj.patientGivenName = pd.GetValue("Demographics", "FirstName", 0);
      c.patientRoleObj.patientFamilyName = pd.GetValue("Demographics", "LastName", 0);
      c.patientRoleObj.administrativeGenderCode = pd.GetValue("Demographics", "Sex", 0);
      c.patientRoleObj.birthTime = pd.GetCCDDate(pd.GetValue("Demographics", "DOB", 0));
      c.patientRoleObj.raceCode = pd.GetRaceCode(pd.GetValue("Demographics", "Race", 0));
      c.patientRoleObj.raceCodeDisplayName = pd.GetValue("Demographics", "Race", 0);
      c.patientRoleObj.ethnicGroupCode = pd.GetEthnicityCode(pd.GetValue("Demographics", "Ethnicity", 0));
      c.patientRoleObj.ethnicGroupCodeDisplayName = pd.GetValue("Demographics", "Ethnicity", 0);
      c.patientRoleObj.insuranceProvider = "Other";
      c.authorName = "Auto Generated";
      c.patientRoleObj.telecom = pd.GetValue("Demographics", "Phone", 0);

      //address
      c.patientRoleObj.streetAddressLine = pd.GetValue("Demographics", "Address1", 0);
      c.patientRoleObj.city = pd.GetValue("Demographics", "City", 0);
      c.patientRoleObj.state = pd.GetValue("Demographics", "State", 0);
      c.patientRoleObj.postalCode = pd.GetValue("Demographics", "Zip", 0);
      c.patientRoleObj.country = pd.GetValue("Demographics", "Country", 0);

      //languages
      if (pd.GetValue("Demographics", "Language", 0).Length > 0)
      {
        c.patientRoleObj.languageCommunication = pd.GetValue("Demographics", "Language", 0);
      }
      else
      {
        // An empty Language value falls back to "eng", so the patient role always gets a language.
        c.patientRoleObj.languageCommunication = "eng";
      }
    }
    private static void GenerateAuthorObject(QRDAExt.QRDA c)
    {
    }
    /// <summary>
    /// Emits problem observations from two tables: Diagnosis, matched on the Snomed column, and
    /// Problems, matched on Code. Rows are first grouped by VisitDate and then walked group by
    /// group, so rows sharing a date come out together while keeping their original order within
    /// the group. Each row uses only the first value set GetValueSets returns, and a row with no
    /// match produces nothing.
    /// </summary>
    private static void GenerateDiagnosisObject(string sCQM, QRDAExt.QRDA c)
    {
      int iCount = pd.GetRecordCount("Diagnosis");
      Dictionary<string, List<Dictionary<string, string>>> dCodeDate = new Dictionary<string, List<Dictionary<string, string>>>();
      string sCurrentVisitDate = string.Empty;
      //create dictionary based on visit date
      for (int i = 0; i < iCount; i++)
      {
        string sV = pd.GetValue("Diagnosis", "VisitDate", i);
        // A list is started for each VisitDate not seen before, so rows of one date share a list
        // whatever their order.
        if (!dCodeDate.ContainsKey(sV))
        {
          dCodeDate.Add(sV, new List<Dictionary<string, string>>());
        }
        // The row dictionary itself is stored, read by index from PPD.Values. This assumes
        // GetRecordCount("Diagnosis") does not exceed the number of rows in that list.
        dCodeDate[sV].Add(pd.PPD.Values["Diagnosis"][i]);
        sCurrentVisitDate = sV;
      }

      List<ValueSet> vsList;
      foreach (string s in dCodeDate.Keys)
      {
        foreach (Dictionary<string, string> d in dCodeDate[s])
        {
          // Each row must have a Snomed column, because the dictionary indexer throws
          // KeyNotFoundException otherwise. When several value sets match, vsList[0] alone
          // supplies the code, description, OID and code system.
          vsList = pd.GetValueSets(sCQM, d["Snomed"]);
          if (vsList.Count > 0)
          {
            ProblemObservation poTemp = new ProblemObservation();
            poTemp.text = "Diagnosis, Active: " + vsList[0].Description + " (Code List: " + vsList[0].Value_Set_OID + ")";
            poTemp.snowmedCode = vsList[0].Code;
            poTemp.effectiveTimeLow = d["VisitDate"];
            // Only a start time is set from the visit date; the end stays an empty string.
            poTemp.effectiveTimeHigh = "";
            poTemp.statusCode = "completed";
            poTemp.displayNameActiveStatus = "active";
            poTemp.valueSet = vsList[0].Value_Set_OID;
            poTemp.codeSystem = vsList[0].Code_System_OID;
            c.ProblemObservationColl.Add(poTemp);
          }
        }
      }
      //regular problems
      #region regularproblems
      int numProblems = pd.GetRecordCount("Problems");
      // The variable is reset to a fresh dictionary so Problems rows are not mixed into the
      // Diagnosis groups built above.
      dCodeDate = new Dictionary<string, List<Dictionary<string, string>>>();
      sCurrentVisitDate = string.Empty;
      //create dictionary based on visit date
      for (int i = 0; i < numProblems; i++)
      {
        string sV = pd.GetValue("Problems", "VisitDate", i);
        if (!dCodeDate.ContainsKey(sV))
        {
          dCodeDate.Add(sV, new List<Dictionary<string, string>>());
        }
        dCodeDate[sV].Add(pd.PPD.Values["Problems"][i]);
        sCurrentVisitDate = sV;
      }
      //dCodeDate is Date, Problem Dictionary
      foreach (string dK in dCodeDate.Keys)
      {
        foreach (Dictionary<string, string> d in dCodeDate[dK])
        {
          vsList = pd.GetValueSets(sCQM, d["Code"]);
          if (vsList.Count > 0)
          {
            // Value sets whose code contains a period are skipped. For example, a matched code
            // "A.1" adds nothing while "A1" adds an observation. Only Problems rows get this
            // filter, not Diagnosis rows.
            if (vsList[0].Code.IndexOf(".") < 0)
            {
              ProblemObservation poTemp = new ProblemObservation();
              poTemp.text = "Diagnosis, Active: " + vsList[0].Description + " (Code List: " + vsList[0].Value_Set_OID + ")";
              poTemp.snowmedCode = vsList[0].Code;
              poTemp.effectiveTimeLow = d["VisitDate"];
              poTemp.effectiveTimeHigh = "";
              poTemp.statusCode = "completed";
              poTemp.displayNameActiveStatus = "active";
              poTemp.valueSet = vsList[0].Value_Set_OID;
              poTemp.codeSystem = vsList[0].Code_System_OID;
              c.ProblemObservationColl.Add(poTemp);
            }
          }
        }
      }
      #endregion regularproblems
    }
    /// <summary>
    /// Adds one patient characteristic per SocialHistory row whose SmokingCode matches a value set
    /// of the measure. Start and end times come from the row's Low and High columns as stored,
    /// without GetCCDDate conversion.
    /// </summary>
    private static void GeneratePatCharObject(string sCQM, QRDAExt.QRDA c)
    {
      int numSocialHistory = pd.GetRecordCount("SocialHistory");
      for (int i = 0; i < numSocialHistory; i++)
      {
        List<ValueSet> vsList = pd.GetValueSets(sCQM, pd.GetValue("SocialHistory","SmokingCode",i));
        if(vsList.Count > 0)
        {
          PatientCharacteristic pcTemp = new PatientCharacteristic();
          pcTemp.text = "Patient Characteristic: " + vsList[0].Description + " (Code List: " + vsList[0].Value_Set_OID + ")";
          pcTemp.snowmedCode = vsList[0].Code;
          pcTemp.effectiveTimeLow = pd.GetValue("SocialHistory", "Low", i);
          pcTemp.effectiveTimeHigh = pd.GetValue("SocialHistory", "High", i);
          pcTemp.statusCode = "completed";
          pcTemp.valueSet = vsList[0].Value_Set_OID;
          pcTemp.codeSystem = vsList[0].Code_System_OID;
          c.patientCharacteristicColl.Add(pcTemp);
        }
      }
    }
    /// <summary>
    /// Every Encounters row yields exactly one encounter. A matched VisitCode gives a
    /// measure-specific entry, and anything else gives a generic office visit. Start and end both
    /// equal the row's VisitDate.
    /// </summary>
    private static void GenerateEncounterObject(string sCQM, QRDAExt.QRDA c)
    {
      int iCount = pd.GetRecordCount("Encounters");
      Dictionary<string, List<Dictionary<string, string>>> dCodeDate = new Dictionary<string, List<Dictionary<string, string>>>();
      string sCurrentVisitDate = string.Empty;
      //create dictionary based on visit date
      for (int i = 0; i < iCount; i++)
      {
        string sV = pd.GetValue("Encounters", "VisitDate", i);
        if (!dCodeDate.ContainsKey(sV))
        {
          dCodeDate.Add(sV, new List<Dictionary<string, string>>());
        }
        dCodeDate[sV].Add(pd.PPD.Values["Encounters"][i]);
        sCurrentVisitDate = sV;
      }

      List<ValueSet> vsList;
      foreach (string s in dCodeDate.Keys)
      {
        foreach (Dictionary<string, string> d in dCodeDate[s])
        {
          // Starts empty so that a row without a VisitCode column, or with an unmatched code,
          // falls to the else branch instead of being dropped.
          vsList = new List<ValueSet>();

          if (d.ContainsKey("VisitCode"))
          {
            vsList = pd.GetValueSets(sCQM, d["VisitCode"]);
          }
          if (vsList.Count > 0)
          {
            Encounter encTemp = new Encounter();
            encTemp.text = "Encounter, Performed: " + vsList[0].Description + " (Code List: " + vsList[0].Value_Set_OID + ")";
            encTemp.cptCodes = vsList[0].Code;
            encTemp.effectiveTimeLow = d["VisitDate"];
            encTemp.effectiveTimeHigh = d["VisitDate"];
            encTemp.statusCode = "completed";
            encTemp.valueSet = vsList[0].Value_Set_OID;
            encTemp.codeSystem = vsList[0].Code_System_OID;
            c.EncounterColl.Add(encTemp);
          }
          else
          {
            // The fallback uses a fixed code and value-set OID that must stay consistent with the
            // text set below; no codeSystem is assigned in this branch.
            Encounter encTemp = new Encounter();//generic office visit
            encTemp.text = "Encounter, Performed: Office Visit (Code List: 2.16.840.1.113883.3.464.1003.101.12.1001)";
            encTemp.cptCodes = "99201";
            encTemp.effectiveTimeLow = d["VisitDate"];
            encTemp.effectiveTimeHigh = d["VisitDate"];
            encTemp.statusCode = "completed";
            encTemp.valueSet = "2.16.840.1.113883.3.464.1003.101.12.1001";
            c.EncounterColl.Add(encTemp);
          }
        }
      }
    }
    /// <summary>
    /// Builds medication orders from Medications rows matched on Code. The start time is the
    /// Started column as stored, while the end time is the Added column converted through
    /// GetCCDDate. Status is "new" rather than "completed".
    /// </summary>
    private static void GenerateMedicationObject(string sCQM, QRDAExt.QRDA c)
    {
      int iCount = pd.GetRecordCount("Medications");
      Dictionary<string, List<Dictionary<string, string>>> dCodeDate = new Dictionary<string, List<Dictionary<string, string>>>();
      string sCurrentVisitDate = string.Empty;
      //create dictionary based on visit date
      for (int i = 0; i < iCount; i++)
      {
        string sV = pd.GetValue("Medications", "VisitDate", i);
        if (!dCodeDate.ContainsKey(sV))
        {
          dCodeDate.Add(sV, new List<Dictionary<string, string>>());
        }
        dCodeDate[sV].Add(pd.PPD.Values["Medications"][i]);
        sCurrentVisitDate = sV;
      }

      List<ValueSet> vsList;
      foreach (string s in dCodeDate.Keys)
      {
        foreach (Dictionary<string, string> d in dCodeDate[s])
        {
          vsList = pd.GetValueSets(sCQM, d["Code"]);
          if (vsList.Count > 0)
          {
            //build the object
            MedicationOrder moTemp = new MedicationOrder();
            moTemp.text = "Medication, Order: " + vsList[0].Description + " (Code List " + vsList[0].Value_Set_OID + ")";
            moTemp.RxNormCode = vsList[0].Code;
            moTemp.effectiveTimeLow = d["Started"];
            moTemp.effectiveTimeHigh = pd.GetCCDDate(d["Added"]);
            moTemp.statusCode = "new";
            moTemp.valueSet = vsList[0].Value_Set_OID;
            moTemp.codeSystem = vsList[0].Code_System_OID;
            c.medicationOrderObjColl.Add(moTemp);
          }
        }
      }
    }
    /// <summary>
    /// Referrals and Counseling rows both become interventions in the same collection, with
    /// referrals appended first. Rows with an empty Code are skipped before any value-set lookup,
    /// and start and end are both the row's VisitDate.
    /// </summary>
    private static void GenerateInterventionObject(string sCQM, QRDAExt.QRDA c)
    {
      int iCount = pd.GetRecordCount("Referrals");

      //referrals
      for (int i = 0; i < iCount; i++)
      {
        if (pd.GetValue("Referrals", "Code", i).Length > 0)
        {
          //add referrals
          List<ValueSet> vsList = pd.GetValueSets(sCQM, pd.GetValue("Referrals", "Code", i));
          if (vsList.Count > 0)
          {
            //build the object
            Intervention moTemp = new Intervention();
            moTemp.text = "Intervention, Performed: " + vsList[0].Description + " (Code List: " + vsList[0].Value_Set_OID + ")";
            moTemp.snowmedCode = vsList[0].Code;
            moTemp.effectiveTimeLow = pd.GetValue("Referrals", "VisitDate", i);
            moTemp.effectiveTimeHigh = pd.GetValue("Referrals", "VisitDate", i);
            moTemp.statusCode = "completed";
            moTemp.valueSet = vsList[0].Value_Set_OID;
            moTemp.codeSystem = vsList[0].Code_System_OID;
            c.interventionColl.Add(moTemp);
          }
        }
      }
      //counseling
      iCount = pd.GetRecordCount("Counseling");

      // iCount now holds the Counseling row count; the loop reads that table by index exactly as
      // the referral loop above does.
      for (int i = 0; i < iCount; i++)
      {
        if (pd.GetValue("Counseling", "Code", i).Length > 0)
        {
          //add counseling
          List<ValueSet> vsList = pd.GetValueSets(sCQM, pd.GetValue("Counseling", "Code", i));
          if (vsList.Count > 0)
          {
            //build the object
            Intervention moTemp = new Intervention();
            moTemp.text = "Intervention, Performed: " + vsList[0].Description + " (Code List: " + vsList[0].Value_Set_OID + ")";
            moTemp.snowmedCode = vsList[0].Code;
            moTemp.effectiveTimeLow = pd.GetValue("Counseling", "VisitDate", i);
            moTemp.effectiveTimeHigh = pd.GetValue("Counseling", "VisitDate", i);
            moTemp.statusCode = "completed";
            moTemp.valueSet = vsList[0].Value_Set_OID;
            moTemp.codeSystem = vsList[0].Code_System_OID;
            c.interventionColl.Add(moTemp);
          }
        }
      }

    }
    /// <summary>
    /// Keeps Procedures rows only when Comment or Description contains "procedure" in any letter
    /// case, then matches them on Code. Three more builders scan the same table for other keywords,
    /// so one row can produce several entries: a Comment of "Risk procedure" yields both a
    /// procedure and a risk category assessment.
    /// </summary>
    private static void GenerateProcedureObject(string sCQM, QRDAExt.QRDA c)
    {
      int iCount = pd.GetRecordCount("Procedures");
      Dictionary<string, List<Dictionary<string, string>>> dCodeDate = new Dictionary<string, List<Dictionary<string, string>>>();
      string sCurrentVisitDate = string.Empty;
      //create dictionary based on visit date
      for (int i = 0; i < iCount; i++)
      {
        string sV = pd.GetValue("Procedures", "VisitDate", i);
        if (!dCodeDate.ContainsKey(sV))
        {
          dCodeDate.Add(sV, new List<Dictionary<string, string>>());
        }
        dCodeDate[sV].Add(pd.PPD.Values["Procedures"][i]);
        sCurrentVisitDate = sV;
      }

      List<ValueSet> vsList;
      foreach (string s in dCodeDate.Keys)
      {
        foreach (Dictionary<string, string> d in dCodeDate[s])
        {
          // Lowercasing both columns makes the test case-insensitive. Both columns must exist in
          // every row, since the indexer throws when a key is absent.
          if (d["Comment"].ToLower().IndexOf("procedure") >= 0 || d["Description"].ToLower().IndexOf("procedure") >= 0)
          {
            vsList = pd.GetValueSets(sCQM, d["Code"]);
            if (vsList.Count > 0)
            {
              Procedure procTemp = new Procedure();
              procTemp.text = "Procedure, Performed: " + vsList[0].Description + " (Code List: " + vsList[0].Value_Set_OID + ")";
              procTemp.snowmedCode = vsList[0].Code;
              // The time comes from the group key, the VisitDate read through GetValue, rather
              // than from the row dictionary.
              procTemp.effectiveTimeLow = s;
              procTemp.effectiveTimeHigh = s;
              procTemp.statusCode = "completed";
              procTemp.valueSet = vsList[0].Value_Set_OID;
              procTemp.codeSystem = vsList[0].Code_System_OID;
              c.procedureColl.Add(procTemp);
            }
          }
        }
      }
    }
    /// <summary>
    /// Groups Procedures rows by VisitDate, as GenerateProcedureObject does. It selects rows whose
    /// Comment or Description contains "consultation" in any case and emits provider-to-provider
    /// communications dated by the group key.
    /// </summary>
    private static void GenerateProvToProvCommObject(string sCQM, QRDAExt.QRDA c)
    {
      int iCount = pd.GetRecordCount("Procedures");
      Dictionary<string, List<Dictionary<string, string>>> dCodeDate = new Dictionary<string, List<Dictionary<string, string>>>();
      string sCurrentVisitDate = string.Empty;
      //create dictionary based on visit date
      for (int i = 0; i < iCount; i++)
      {
        string sV = pd.GetValue("Procedures", "VisitDate", i);
        if (!dCodeDate.ContainsKey(sV))
        {
          dCodeDate.Add(sV, new List<Dictionary<string, string>>());
        }
        dCodeDate[sV].Add(pd.PPD.Values["Procedures"][i]);
        sCurrentVisitDate = sV;
      }

      List<ValueSet> vsList;
      foreach (string s in dCodeDate.Keys)
      {
        foreach (Dictionary<string, string> d in dCodeDate[s])
        {
          if (d["Comment"].ToLower().IndexOf("consultation") >= 0 || d["Description"].ToLower().IndexOf("consultation") >= 0)
          {
            vsList = pd.GetValueSets(sCQM, d["Code"]);
            if (vsList.Count > 0)
            {
              ProviderToProviderCommunication provTemp = new ProviderToProviderCommunication();
              provTemp.text = "Communication: From Provider to Provider: " + vsList[0].Description + " (Code List: " + vsList[0].Value_Set_OID + ")";
              provTemp.snowmedCode = vsList[0].Code;
              provTemp.effectiveTimeLow = s;
              provTemp.effectiveTimeHigh = s;
              provTemp.statusCode = "completed";
              provTemp.valueSet = vsList[0].Value_Set_OID;
              provTemp.codeSystem = vsList[0].Code_System_OID;
              c.providerToProviderCommunicationColl.Add(provTemp);
            }
          }
        }
      }
    }
    /// <summary>
    /// Selects Procedures rows whose Type contains the letter x in either case, so a Type of "X"
    /// qualifies and "Lab" does not. It emits diagnostic studies that carry the matched code in
    /// loincCode.
    /// </summary>
    private static void GenerateDiagnosticStudiesCommObject(string sCQM, QRDAExt.QRDA c)
    {
      int iCount = pd.GetRecordCount("Procedures");
      Dictionary<string, List<Dictionary<string, string>>> dCodeDate = new Dictionary<string, List<Dictionary<string, string>>>();
      string sCurrentVisitDate = string.Empty;
      //create dictionary based on visit date
      for (int i = 0; i < iCount; i++)
      {
        string sV = pd.GetValue("Procedures", "VisitDate", i);
        if (!dCodeDate.ContainsKey(sV))
        {
          dCodeDate.Add(sV, new List<Dictionary<string, string>>());
        }
        dCodeDate[sV].Add(pd.PPD.Values["Procedures"][i]);
        sCurrentVisitDate = sV;
      }

      List<ValueSet> vsList;
      foreach (string s in dCodeDate.Keys)
      {
        foreach (Dictionary<string, string> d in dCodeDate[s])
        {
          if (d["Type"].ToLower().IndexOf("x") >= 0)
          {
            vsList = pd.GetValueSets(sCQM, d["Code"]);
            if (vsList.Count > 0)
            {
              DiagnosticStudies procTemp = new DiagnosticStudies();
              procTemp.text = "Diagnostic Study, Performed: " + vsList[0].Description + " (Code List: " + vsList[0].Value_Set_OID + ")";
              procTemp.loincCode = vsList[0].Code;
              procTemp.effectiveTimeLow = s;
              procTemp.effectiveTimeHigh = s;
              procTemp.statusCode = "completed";
              procTemp.valueSet = vsList[0].Value_Set_OID;
              procTemp.codeSystem = vsList[0].Code_System_OID;
              c.diagnosticStudiesColl.Add(procTemp);            
            }
          }
        }
      }
    }
    /// <summary>
    /// For each VitalSigns row, adds up to three findings: systolic and diastolic pressure in mmHg
    /// and BMI in kg/m2, each with a fixed code and value-set OID. An empty column is skipped, so a
    /// row with BPs "120", BPd "" and BMI "24" adds two findings. Values are passed on as text
    /// without parsing.
    /// </summary>
    private static void GeneratePhysicalExamCommObject(QRDAExt.QRDA c)
    {
      //vital signs
      int numVitalSigns = pd.GetRecordCount("VitalSigns");
      for (int i = 0; i < numVitalSigns; i++)
      {
        string sVisitDate = pd.GetValue("VitalSigns", "VisitDate", i);
        string sBPs = pd.GetValue("VitalSigns", "BPs", i);
        if (sBPs.Length > 0)
        {
          PhysicalExamFinding pefTemp = new PhysicalExamFinding();
          pefTemp.text = "Physical Exam, Finding: Systolic Blood Pressure (Code List: 2.16.840.1.113883.3.526.3.1032)";
          pefTemp.loincCodes = "8480-6";
          pefTemp.effectiveTimeLow = sVisitDate;
          pefTemp.effectiveTimeHigh = sVisitDate;
          pefTemp.statusCode = "completed";
          pefTemp.value = sBPs;
          pefTemp.unit = "mmHg";
          pefTemp.valueSet = "2.16.840.1.113883.3.526.3.1032";
          c.physicalExamFindingsColl.Add(pefTemp);
        }
        string sBPd = pd.GetValue("VitalSigns", "BPd", i);
        if (sBPd.Length > 0)
        {
          PhysicalExamFinding pefTemp = new PhysicalExamFinding();
          pefTemp.text = "Physical Exam, Finding: Diastolic Blood Pressure (Code List: 2.16.840.1.113883.3.526.3.1033)";
          pefTemp.loincCodes = "8462-4";
          pefTemp.effectiveTimeLow = sVisitDate;
          pefTemp.effectiveTimeHigh = sVisitDate;
          pefTemp.statusCode = "completed";
          pefTemp.value = sBPd;
          pefTemp.unit = "mmHg";
          pefTemp.valueSet = "2.16.840.1.113883.3.526.3.1033";
          c.physicalExamFindingsColl.Add(pefTemp);
        }
        string sBMI = pd.GetValue("VitalSigns", "BMI", i);
        if (sBMI.Length > 0)
        {
          PhysicalExamFinding pefTemp = new PhysicalExamFinding();
          pefTemp.text = "Physical Exam, Finding: BMI LOINC Value (Code List: 2.16.840.1.113883.3.600.1.681)";
          pefTemp.loincCodes = "39156-5";
          pefTemp.effectiveTimeLow = sVisitDate;
          pefTemp.effectiveTimeHigh = sVisitDate;
          pefTemp.statusCode = "completed";
          pefTemp.value = sBMI;
          pefTemp.unit = "kg/m2";
          pefTemp.valueSet = "2.16.840.1.113883.3.600.1.681";
          c.physicalExamFindingsColl.Add(pefTemp);
        }
      }



    }
    /// <summary>
    /// Groups Procedures rows by VisitDate again. It selects rows whose Comment or Description
    /// contains "risk" in any case and emits risk category assessments dated by the group key.
    /// </summary>
    private static void GenerateRiskCatAssessmentCommObject(string sCQM, QRDAExt.QRDA c)
    {
      int iCount = pd.GetRecordCount("Procedures");
      Dictionary<string, List<Dictionary<string, string>>> dCodeDate = new Dictionary<string, List<Dictionary<string, string>>>();
      string sCurrentVisitDate = string.Empty;
      //create dictionary based on visit date
      for (int i = 0; i < iCount; i++)
      {
        string sV = pd.GetValue("Procedures", "VisitDate", i);
        if (!dCodeDate.ContainsKey(sV))
        {
          dCodeDate.Add(sV, new List<Dictionary<string, string>>());
        }
        dCodeDate[sV].Add(pd.PPD.Values["Procedures"][i]);
        sCurrentVisitDate = sV;
      }

      List<ValueSet> vsList;
      foreach (string s in dCodeDate.Keys)
      {
        foreach (Dictionary<string, string> d in dCodeDate[s])
        {
          if (d["Comment"].ToLower().IndexOf("risk") >= 0 || d["Description"].ToLower().IndexOf("risk") >= 0)
          {
            vsList = pd.GetValueSets(sCQM, d["Code"]);
            if (vsList.Count > 0)
            {
              RiskCategoryAssessments procTemp = new RiskCategoryAssessments();
              procTemp.text = "Risk Category Assessment: " + vsList[0].Description + " (Code List: " + vsList[0].Value_Set_OID + ")";
              procTemp.loincCode = vsList[0].Code;
              procTemp.effectiveTimeLow = s;
              procTemp.effectiveTimeHigh = s;
              procTemp.statusCode = "completed";
              procTemp.valueSet = vsList[0].Value_Set_OID;
              procTemp.codeSystem = vsList[0].Code_System_OID;
              c.riskCategoryAssessmentsColl.Add(procTemp);
            }
          }
        }
      }
    }
    /// <summary>
    /// The title keeps the start and stop strings exactly as given, while the two effective times
    /// go through GetCCDDate.
    /// </summary>
    private static void GenerateReportingObject(QRDAExt.QRDA c, string dtStart, string dtStop)
    {
      ReportingParameters reportObj = new ReportingParameters();
      reportObj.title = "Reporting period: " + dtStart + " - " + dtStop;
      reportObj.effectiveTimeLow = pd.GetCCDDate(dtStart);
      reportObj.effectiveTimeHigh = pd.GetCCDDate(dtStop);
      c.reportingParametersObj = reportObj;
    }
    private static void GenerateNumDenomValues(QRDAExt.QRDA c)
    {
      NumeratorDenominatorValues nObj = new NumeratorDenominatorValues();
      nObj.initialPatientPopulationCount = "2";
      nObj.numerator = new string[] { "1", "2" };
      nObj.denominator = "2";
      c.numeratorDenominatorValues = nObj;
    }
    /// <summary>
    /// Entry point for a single-patient document. A fresh QRDA is created on each call, and the
    /// order of the builder calls fixes which collections are filled and in what sequence entries
    /// are appended.
    /// </summary>
    public static string GenerateQRDA1(PortalData pdIn, string sCQM, string sPatientName, string dtStart, string dtStop)
    {
      // Must come first, because every builder below reads the static field.
      pd = pdIn;
      QRDAExt.QRDA c = new QRDAExt.QRDA();
      c.documentGeneratedDatetime = pd.GetCCDDate();
      c.CQMNumber = sCQM;
      GeneratePatientObject(c);
      GenerateDiagnosisObject(sCQM, c);
      GeneratePatCharObject(sCQM, c);
      GenerateEncounterObject(sCQM, c);
      GenerateMedicationObject(sCQM, c);
      GenerateInterventionObject(sCQM, c);
      GenerateProcedureObject(sCQM, c);
      GenerateProvToProvCommObject(sCQM, c);
      GenerateDiagnosticStudiesCommObject(sCQM, c);
      GeneratePhysicalExamCommObject(c);
      GenerateRiskCatAssessmentCommObject(sCQM, c);
      GenerateReportingObject(c, dtStart, dtStop);
      string sXML = c.GenerateXmlOutput("Templates\\\\QRDA1.xsl");

      //clean up xml a bit
      //clear the extraneous namespaces
      sXML = sXML.Replace("xmlns=\"\"", "");
      // Together with the line above, this removes empty default-namespace declarations and the n1
      // prefix declaration for the HL7 v3 namespace, by plain text replacement over the whole
      // string.
      sXML = sXML.Replace("xmlns:n1=\"urn:hl7-org:v3\"", "");

      // The QRDA folder under AppDataPath is created when missing. This entry point returns the
      // XML text itself rather than a file path.
      string sFolderPath = Path.Combine(pd.AppDataPath, "QRDA");
      if (!Directory.Exists(sFolderPath))
      {
        Directory.CreateDirectory(sFolderPath);
      }

      return sXML;
    }

    /// <summary>
    /// Flattens row 0 of every PPD table into CQMCounts entries keyed "Table-Column", turning
    /// spaces into underscores and parentheses into hyphens. For example, table "Blood Pressure
    /// (Adult)" and column "Num Count" give the key "Blood_Pressure_-Adult--Num_Count". Each table
    /// needs at least one row, or the [0] index throws. The pd parameter hides the static field of
    /// the same name.
    /// </summary>
    private static void AddCQMCounts(QRDAExt.QRDA c, PortalData pd)
    {
      foreach (string sKey1 in pd.PPD.Values.Keys)
      {
        foreach (string sKey2 in pd.PPD.Values[sKey1][0].Keys)
        {
          // A Profile column holds pipe-separated name=value pairs, and each pair becomes its own
          // entry. "Age 18=5|Age 65=3" gives keys ending "-Age_18" and "-Age_65" with values "5"
          // and "3". Only spaces in those names are replaced, not parentheses.
          if (sKey2 == "Profile")
          {
            string[] sArr = pd.PPD.Values[sKey1][0][sKey2].Split(new char[] { '|' });
            foreach (string s in sArr)
            {
              string[] sVals = s.Split(new char[] { '=' });
              // Pieces without exactly one equals sign, such as an empty piece or "a=b=c", are
              // ignored.
              if (sVals.Length == 2)
              {
                c.CQMCounts.Add(sKey1.Replace(" ", "_").Replace("(", "-").Replace(")", "-") + "-" + sVals[0].Replace(" ", "_"), sVals[1]);
              }
            }
          }
          else
          {
            c.CQMCounts.Add(sKey1.Replace(" ", "_").Replace("(", "-").Replace(")", "-") + "-" + sKey2.Replace(" ", "_").Replace("(", "-").Replace(")", "-"), pd.PPD.Values[sKey1][0][sKey2]);
          }
        }
      }
    }
    /// <summary>
    /// Entry point for the provider-level report. It sets the static field, fills author, reporting
    /// period and counts, and transforms through the QRDA3 template. It then writes the XML to disk
    /// and returns the full file path rather than the XML.
    /// </summary>
    public static string GenerateQRDA3(PortalData pdIn, string dtStart, string dtStop)
    {
      pd = pdIn;
      string sFilename = string.Empty;

      QRDAExt.QRDA c = new QRDAExt.QRDA();
      c.documentGeneratedDatetime = pd.GetCCDDate();

      //prov name
      string sProvName = pd.CurrentProvider;
      // CurrentProvider is read as "first|last". A value without a pipe leaves sProv with one
      // element, and sProv[1] then throws IndexOutOfRangeException.
      string[] sProv = sProvName.Split(new char[] { '|' });
      c.authorObj.fname = sProv[0];
      c.authorObj.lname = sProv[1];

      // Sets fields on the QRDA's existing reportingParametersObj instead of building a new object
      // through GenerateReportingObject.
      c.reportingParametersObj.title = "Reporting period: " + dtStart + " - " + dtStop;
      c.reportingParametersObj.effectiveTimeLow = pd.GetCCDDate(dtStart);
      c.reportingParametersObj.effectiveTimeHigh = pd.GetCCDDate(dtStop);

      AddCQMCounts(c, pd);

      string sXML = c.GenerateXmlOutput("Templates\\\\QRDA3.xsl");

      //clean up xml a bit
      //clear the extraneous namespaces
      sXML = sXML.Replace("xmlns=\"\"", "");
      // Removes the same two namespace declarations as in GenerateQRDA1, so both report kinds come
      // out with matching root markup.
      sXML = sXML.Replace("xmlns:n1=\"urn:hl7-org:v3\"", "");

      // The folder must exist before writing, because File.WriteAllText does not create missing
      // directories.
      string sFolderPath = Path.Combine(pd.AppDataPath, "QRDA");
      if (!Directory.Exists(sFolderPath))
      {
        Directory.CreateDirectory(sFolderPath);
      }

      //output to file
      string file = System.Guid.NewGuid().ToString().Replace("-", "_") + "_QRDA3.xml";
      // The name built above from a new GUID, with hyphens changed to underscores, differs on each
      // call, so earlier reports in the folder are not overwritten.
      sFilename = Path.Combine(sFolderPath, file);
      File.WriteAllText(sFilename, sXML);

      return sFilename;
    }
  }
}
