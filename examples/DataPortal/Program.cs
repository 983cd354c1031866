/*
 * Seeds the SQL database with a provider and one measure's value-set codes, then fills a
 * PortalData's PPD.Values with one patient's records and passes it to the C-CDA and QRDA
 * generators, which write their output under dataportal-out. Each section is a list of
 * field-to-value rows. QRDA III uses a second PortalData that carries only population counts. The
 * Direct host and port are read from the arguments only after every document is written; the C-CDA
 * is then sent as an attachment and fetched again over a second connection signed in as the
 * recipient. The database must be opened and version-checked before any Execute call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using DataPortal;
using SOAP3;

// Writes a patient's C-CDA (and its HTML), QRDA I and QRDA III, then sends the C-CDA over Direct from
// clinic@direct.local to lab@direct.local and receives it there.
//   DataPortalExample.exe <direct host> <direct port>
class Program
{
    /// <summary>
    /// Turns alternating names and values into a dictionary, so Row("A", "1", "B", "2") gives A=1
    /// and B=2. Arguments must come in pairs: with an odd count, the last name reads one past the
    /// end and throws IndexOutOfRangeException. A name given twice keeps its later value.
    /// </summary>
    static Dictionary<string, string> Row(params string[] fieldsAndValues)
    {
        Dictionary<string, string> d = new Dictionary<string, string>();
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
            d[fieldsAndValues[i]] = fieldsAndValues[i + 1];
        return d;
    }

    static void Execute(SOAPData sd, string sSql, params object[] values)
    {
        SqlCommand cmd = new SqlCommand(sSql, sd.SqlServer);
        for (int i = 0; i < values.Length; i++)
            cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }

    static void Main(string[] args)
    {
        // Every output file goes under this absolute path; CreateDirectory does nothing when the
        // folder already exists.
        string sOut = Path.GetFullPath("dataportal-out");
        Directory.CreateDirectory(sOut);

        SOAPData sd = new SOAPData();
        sd.OpenDatabase();
        sd.CheckVersion();

        // The signed-in provider, and a measure's value sets as the ValueSets import brings them.
        Execute(sd, "DELETE FROM Providers WHERE ProvidersID=@p0", 900);
        // The DELETE just above clears any earlier row for id 900, so repeated runs end with a
        // single provider row.
        Execute(sd, "INSERT INTO Providers (ProvidersID, Active, Title, FirstName, LastName) VALUES (@p0, 1, 'Dr.', 'Paul', 'Stone')", 900);
        sd.CurrentProvider = 900;
        // The table is looked up by name in SYSOBJECTS and created only when that query gives no
        // row, so a database that already has it keeps its rows.
        if (sd.GetDirectDataRow("SELECT name FROM SYSOBJECTS WHERE name='ValueSets'").Length == 0)
            Execute(sd, "CREATE TABLE ValueSets(ID int IDENTITY(1,1), CMS_ID varchar(128), NQF_Number varchar(128), Value_Set_Name varchar(128), Value_Set_OID varchar(128), QDM_Category varchar(128), Code varchar(128), Description varchar(1024), Code_System varchar(128), Code_System_OID varchar(128), PRIMARY KEY (ID))");
        // Clearing this measure's rows first keeps reruns from adding the two codes a second time.
        Execute(sd, "DELETE FROM ValueSets WHERE CMS_ID=@p0", "CMS165v2");
        // These codes come back below: the first in the first Problems row and the Diagnosis
        // Snomed field, the second as the first encounter's VisitCode. The second encounter has no
        // VisitCode, and the second problem's code is not in the set.
        Execute(sd, "INSERT INTO ValueSets (CMS_ID, Value_Set_OID, Code, Description, Code_System_OID) VALUES (@p0, @p1, @p2, @p3, @p4)", "CMS165v2", "2.16.840.1.113883.3.464.1003.104.12.1011", "38341003", "Essential Hypertension", "2.16.840.1.113883.6.96");
        Execute(sd, "INSERT INTO ValueSets (CMS_ID, Value_Set_OID, Code, Description, Code_System_OID) VALUES (@p0, @p1, @p2, @p3, @p4)", "CMS165v2", "2.16.840.1.113883.3.464.1003.101.12.1001", "99213", "Office Visit", "2.16.840.1.113883.6.12");

        PortalData pd = new PortalData(sd);
        pd.AppDataPath = sOut;
        // Dates in these rows are yyyyMMdd text, except the Demographics DOB and the Medications
        // Added field, which use yyyy-MM-dd.
        pd.PPD.Values["Demographics"] = new List<Dictionary<string, string>> { Row("FirstName", "Ann", "LastName", "Lee", "Sex", "F", "DOB", "1970-03-04", "Race", "Asian", "Ethnicity", "Not Hispanic or Latino", "Address1", "1 Main St", "City", "Springfield", "State", "IL", "Zip", "62701", "Phone", "555-0100") };
        pd.PPD.Values["OfficeData"] = new List<Dictionary<string, string>> { Row("Name", "Springfield Clinic", "Address1", "9 Oak Ave", "City", "Springfield", "State", "IL", "Zip", "62702", "Phone", "555-0199") };
        pd.PPD.Values["Providers"] = new List<Dictionary<string, string>> { Row("Title", "Dr.", "FirstName", "Paul", "LastName", "Stone", "Phone", "555-0198", "VisitDate", "20240105") };
        pd.PPD.Values["Attending"] = new List<Dictionary<string, string>> { Row("Title", "Dr.", "FirstName", "Paul", "LastName", "Stone") };
        pd.PPD.Values["Encounters"] = new List<Dictionary<string, string>>
        {
            Row("VisitDate", "20240105", "VisitCode", "99213", "ChiefComplaint", "Headache", "Title", "Dr.", "FirstName", "Paul", "LastName", "Stone", "Address1", "9 Oak Ave", "City", "Springfield", "State", "IL", "Zip", "62702", "Phone", "555-0198"),
            Row("VisitDate", "20240210", "Title", "Dr.", "FirstName", "Paul", "LastName", "Stone", "Address1", "9 Oak Ave", "City", "Springfield", "State", "IL", "Zip", "62702", "Phone", "555-0198"),
        };
        pd.PPD.Values["Problems"] = new List<Dictionary<string, string>>
        {
            Row("VisitDate", "20240105", "Code", "38341003", "Description", "Essential Hypertension", "Age", "54", "AgeAtOnset", "50"),
            Row("VisitDate", "20240210", "Code", "44054006", "Description", "Type 2 Diabetes", "Age", "54", "AgeAtOnset", "53"),
        };
        pd.PPD.Values["Diagnosis"] = new List<Dictionary<string, string>> { Row("VisitDate", "20240105", "Code", "I10", "Description", "Essential Hypertension", "Snomed", "38341003") };
        // Rows need not share fields: the second reading leaves out Height and BMI. The 23.3
        // matches 703 × 140 / 65², about 23.29.
        pd.PPD.Values["VitalSigns"] = new List<Dictionary<string, string>>
        {
            Row("VisitDate", "20240105", "Height", "65", "Weight", "140", "BPs", "142", "BPd", "91", "BMI", "23.3"),
            Row("VisitDate", "20240210", "Weight", "138", "BPs", "128", "BPd", "82"),
        };
        pd.PPD.Values["Medications"] = new List<Dictionary<string, string>> { Row("VisitDate", "20240105", "Started", "20240105", "Added", "2024-01-05", "Notes", "once daily", "Code", "314076", "Description", "Lisinopril 10 MG Oral Tablet", "RXCUI", "314076") };
        // The Notes value holds a line break, so the generators get multi-line text in a single
        // field.
        pd.PPD.Values["Allergies"] = new List<Dictionary<string, string>> { Row("VisitDate", "20240105", "Started", "20200101", "Code", "7980", "Description", "Penicillin", "Notes", "Reaction: hives\nsince childhood") };
        pd.PPD.Values["SocialHistory"] = new List<Dictionary<string, string>> { Row("Low", "20100101", "High", "20240105", "SmokingCode", "8517006", "Smoking", "Former smoker") };

        // With an empty path, the call's result is the document text, which is saved here. The
        // call below passes a path instead and ignores the result.
        string sCcda = CCDAGenerator.GenerateCDA(pd, "", null);
        File.WriteAllText(Path.Combine(sOut, "ccda.xml"), sCcda);
        Console.WriteLine("C-CDA: " + Path.Combine(sOut, "ccda.xml"));
        string sHtml = Path.Combine(sOut, "ccda.html");
        try
        {
            CCDAGenerator.GenerateCDA(pd, sHtml, null);
        }
        catch (Win32Exception ex)
        {
            // The HTML is written before it is handed to the desktop's opener; without one, Mono throws here.
            Console.WriteLine("(no program to show the HTML: " + ex.Message + ")");
        }
        Console.WriteLine("HTML: " + sHtml);

        // The measure id matches the CMS_ID whose value sets were inserted above, and the two
        // dates bound the reporting period.
        File.WriteAllText(Path.Combine(sOut, "qrda1.xml"), QRDAGenerator.GenerateQRDA1(pd, "CMS165v2", "Ann Lee", "2024-01-01", "2024-12-31"));
        Console.WriteLine("QRDA I: " + Path.Combine(sOut, "qrda1.xml"));

        PortalData pdCounts = new PortalData(sd);
        pdCounts.AppDataPath = sOut;
        // The counts travel in one row under the measure's title, as a Profile string of
        // NAME=count pairs joined by '|': IPP and DEN are 2, NUM is 1 and DENEX is 0.
        pdCounts.PPD.Values["CMS 165 (v2)"] = new List<Dictionary<string, string>> { Row("Profile", "IPP=2|DEN=2|NUM=1|DENEX=0") };
        // The generator's return value is printed as it comes and is not saved to a file.
        Console.WriteLine("QRDA III: " + QRDAGenerator.GenerateQRDA3(pdCounts, "2024-01-01", "2024-12-31"));

        // The arguments are read only here, after every file is written. A missing host or port
        // (IndexOutOfRangeException) or a non-numeric port (FormatException) stops the run with
        // the documents already on disk.
        string sHost = args[0];
        int nPort = int.Parse(args[1]);
        string sMessage;
        // Send returns false and leaves the reason in sMessage; the one attachment is the C-CDA
        // file written above.
        bool bSent = new DirectMailConnect(sHost, nPort, "clinic@direct.local", "clinic").Send(new[] { "lab@direct.local" }, "Summary of care for Ann Lee", "C-CDA attached.", new[] { Path.Combine(sOut, "ccda.xml") }, out sMessage);
        Console.WriteLine("Direct send: " + (bSent ? "sent" : "failed " + sMessage));
        // A second connection, signed in as the recipient, fetches a message, and its ErrorMessage
        // is printed alongside the counts whether it is empty or not.
        DirectMailConnect.ReceivedMessage rm = new DirectMailConnect(sHost, nPort, "lab@direct.local", "lab").Receive();
        Console.WriteLine("Direct receive at " + rm.Recipient + ": from " + rm.Sender + ", \"" + rm.Subject + "\", " + rm.Attachments.Count + " part(s) " + rm.ErrorMessage);
        // A part with an empty FileName is shown as "(text)"; binary parts print their byte count
        // and the others print their text.
        foreach (DirectMailConnect.MessageAttachment ma in rm.Attachments)
            Console.WriteLine("  " + (ma.FileName.Length > 0 ? ma.FileName : "(text)") + ": " + (ma.IsBinary ? ma.BinaryData.Length + " bytes" : ma.TextData));
    }
}
