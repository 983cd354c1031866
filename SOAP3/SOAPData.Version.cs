/*
 * Manages version and schema upkeep for SOAPData: it posts XML to remote update and support
 * endpoints, encodes and decodes strings, and migrates the local database at startup. Squish
 * encodes a string in three steps: it appends a five-digit checksum, shuffles the characters in
 * groups of three, then DES-encrypts and Base64-encodes the result; DeSquish reverses each step
 * and checks the checksum. CheckVersion drives the migration: it records the executable version in
 * a per-user file, runs the version-specific updates named by the database's Version table, and
 * then adds any columns missing from the shared lTableFields map. Each added column is also
 * recorded in that map, and most additions set bVersionRestart. After that it fixes two
 * misspellings, seeds LanguageCodes from a text file, and rewrites any Users or Providers
 * permission strings that fail to parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using DataReaderClass;
using System.Reflection;
using SOAPUtil;

namespace SOAP3
{
    public partial class SOAPData
    {
        /// <summary>
        /// Posts the XML passed in to the update endpoint and reports failures through message
        /// boxes; nothing is returned and the response body is never read. The object parameter is
        /// cast to string, so a non-string argument throws InvalidCastException, which the general
        /// catch then reports.
        /// </summary>
        private void CheckForUpdate(object sParams)
        {
            System.Net.WebRequest myRequest = null;
            System.Net.WebResponse myResponse = null;

            try
            {
                // A null argument passes this cast, and StreamWriter.WriteLine(null) then writes
                // only a line terminator.
                string sRequest = (string)sParams;
                string sUrl = "http://updates.example/CheckForUpdate/CheckForUpdate.aspx";

                // WebRequest.Create picks the request type from the URL scheme; an unsupported
                // scheme would throw and end up in the general catch.
                myRequest = System.Net.WebRequest.Create(sUrl);
                myRequest.Method = "POST";
                myRequest.ContentType = "text/xml";
                // The body has to be written and the request stream closed before GetResponse is
                // called; closing the writer also closes the underlying request stream.
                StreamWriter stOut = new StreamWriter(myRequest.GetRequestStream());
                stOut.WriteLine(sRequest);
                stOut.Close();
                // GetResponse throws WebException for transport failures and for error status
                // codes, so any non-success reply lands in the first catch.
                myResponse = myRequest.GetResponse();

                // The response stream is fetched and closed without being read, so the exchange
                // completes but nothing from the server reaches the caller.
                Stream rStream = myResponse.GetResponseStream();
                myResponse.Close();
                rStream.Close();
            }
            catch (System.Net.WebException webEx)
            {
                // WebException is caught before Exception because it derives from it; the "webEx "
                // and "Ex " prefixes tell the two failure kinds apart in the message box.
                MessageBox.Show("webEx " + webEx.Message);
            }
            catch (Exception Ex)
            {
                MessageBox.Show("Ex " + Ex.Message);
            }
            finally
            {
                // Runs on both success and failure; any exception from these extra close calls is
                // swallowed by the empty catch, so cleanup cannot replace the error already
                // reported.
                try
                {
                    if (myRequest != null)
                        myRequest.GetRequestStream().Close();
                    if (myResponse != null)
                        myResponse.GetResponseStream().Close();
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Posts sData to the support endpoint and returns the response body as a string. On any
        /// failure it shows the error and returns the input text unchanged, because sData is
        /// reassigned only after the whole response has been read.
        /// </summary>
        private string CheckSupport(String sData)
        {
            System.Net.WebRequest myRequest = null;
            System.Net.WebResponse myResponse = null;

            try
            {
                string sUrl = "http://updates.example/CheckForUpdate/Support.aspx";

                myRequest = System.Net.WebRequest.Create(sUrl);
                myRequest.Method = "POST";
                myRequest.ContentType = "text/xml";
                StreamWriter stOut = new StreamWriter(myRequest.GetRequestStream());
                stOut.WriteLine(sData);
                stOut.Close();
                // As in CheckForUpdate, the request body is complete and its stream closed before
                // the response is requested.
                myResponse = myRequest.GetResponse();

                // Read the response
                Stream rStream = myResponse.GetResponseStream();
                StreamReader sr = new StreamReader(rStream);
                // Example: if sData is "<q/>" and the server replies "<ok/>", the method returns
                // "<ok/>"; if GetResponse throws, this line never runs and "<q/>" comes back.
                sData = sr.ReadToEnd();
                sr.Close();
                myResponse.Close();
                rStream.Close();
            }
            catch (System.Net.WebException webEx)
            {
                // Unlike CheckForUpdate, the message carries no prefix, so a transport failure and
                // any other failure look the same to the user.
                MessageBox.Show(webEx.Message);
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
            finally
            {
                // Exceptions from these close calls are discarded so that they cannot mask the
                // value about to be returned.
                try
                {
                    if (myRequest != null)
                        myRequest.GetRequestStream().Close();
                    if (myResponse != null)
                        myResponse.GetResponseStream().Close();
                }
                catch
                {
                }
            }

            // Callers cannot tell a failed call from a reply that happens to equal the request
            // text, since both return the same string.
            return (sData);
        }
        /// <summary>
        /// Reverses Squish: Base64-decodes, DES-decrypts with the same key, undoes the
        /// three-character shuffle, then splits off and checks the trailing five-digit checksum. It
        /// returns the original text, or an empty string for input that is too short, starts with
        /// "#Begin", is malformed, or fails the checksum.
        /// </summary>
        private string DeSquish(String sKey)
        {
            // Anything shorter than five characters cannot hold an encoded value, and text
            // starting with "#Begin" is treated as not encoded; both return empty without
            // attempting to decrypt.
            if (sKey.Length < 5 || sKey.StartsWith("#Begin"))
                return ("");
            try
            {
                UTF8Encoding encoding = new UTF8Encoding();
                // The key is the UTF-8 bytes of an eight-character ASCII string, giving the eight
                // bytes DES needs. The same bytes are used as the IV, and they must match Squish
                // and Squash exactly, or decryption yields garbage or a padding error.
                byte[] key = encoding.GetBytes("CHANGEME");

                System.Security.Cryptography.DESCryptoServiceProvider myDes = new System.Security.Cryptography.DESCryptoServiceProvider();

                // FromBase64String throws on anything that is not Base64, such as Squash's
                // dash-separated hex, and the catch below turns that into an empty result.
                MemoryStream myStream = new MemoryStream(Convert.FromBase64String(sKey));

                System.Security.Cryptography.CryptoStream cStreamRead =
                    new System.Security.Cryptography.CryptoStream(myStream,
                    myDes.CreateDecryptor(key, key), System.Security.Cryptography.CryptoStreamMode.Read);

                // StreamReader decodes as UTF-8 by default, matching the UTF-8 that StreamWriter
                // produces by default in Squish.
                StreamReader myReader = new StreamReader(cStreamRead);

                sKey = myReader.ReadToEnd();

                StringBuilder sb = new StringBuilder();

                // Undoes Squish's shuffle group by group: a full group "BCA" is restored by taking
                // positions 2,0,1 to give "ABC", a two-character tail "ED" is swapped back to
                // "DE", and a single trailing character is kept as-is. So "BCAED" becomes "ABCDE".
                for (int iKey = 0; iKey < sKey.Length; iKey += 3)
                {
                    if (iKey < sKey.Length - 2)
                    {
                        sb.Append(sKey[iKey + 2]);
                        sb.Append(sKey[iKey + 0]);
                        sb.Append(sKey[iKey + 1]);
                    }
                    else if (iKey < sKey.Length - 1)
                    {
                        sb.Append(sKey[iKey + 1]);
                        sb.Append(sKey[iKey + 0]);
                    }
                    else
                        sb.Append(sKey[iKey]);
                }
                sKey = sb.ToString();

                // The last five characters are the checksum Squish appended. If the decrypted text
                // is shorter than five characters, Substring throws and the catch returns empty.
                string tempKey = sKey.Substring(sKey.Length - 5);
                sKey = sKey.Substring(0, sKey.Length - 5);
                // The checksum is recomputed over the remaining text and formatted the same
                // zero-padded way; any difference means the value was altered or built with
                // another key, and the result is cleared.
                if (ByteArrayUtil.CRCUpdate(0, sKey).ToString("00000") != tempKey)
                {
                    sKey = String.Empty;
                }

            }
            catch
            {
                // Every failure, whether bad Base64, bad padding or an index error, collapses to
                // an empty string, so callers see only "empty" and never the reason.
                sKey = String.Empty;
            }

            return (sKey);
        }
        /// <summary>
        /// Encodes a string so DeSquish can recover it: it appends a checksum, shuffles the
        /// characters, DES-encrypts, and returns Base64.
        /// </summary>
        private string Squish(String sKey)
        {
            ushort crc = ByteArrayUtil.CRCUpdate(0, sKey);
            // A ushort is 0 to 65535, so the "00000" format always gives exactly five digits; for
            // example, a CRC of 123 becomes "00123". DeSquish depends on this fixed width to split
            // the checksum off the end.
            sKey = sKey + crc.ToString("00000");

            // Rearrange the key     
            StringBuilder sb = new StringBuilder();

            // Each group of three characters is written as second, third, first, and a shorter
            // tail as second, first. For example, "ABCDE" becomes "BCA" + "ED" = "BCAED". The
            // bound checks stop the tail from indexing past the end.
            for (int iKey = 0; iKey < sKey.Length; iKey += 3)
            {
                if (iKey < sKey.Length - 1)
                    sb.Append(sKey[iKey + 1]);
                if (iKey < sKey.Length - 2)
                    sb.Append(sKey[iKey + 2]);
                sb.Append(sKey[iKey]);
            }
            sKey = sb.ToString();

            UTF8Encoding encoding = new UTF8Encoding();
            byte[] key = encoding.GetBytes("CHANGEME");

            System.Security.Cryptography.DESCryptoServiceProvider myDes = new System.Security.Cryptography.DESCryptoServiceProvider();

            MemoryStream myStream = new MemoryStream();
            System.Security.Cryptography.CryptoStream cStreamWrite =
                new System.Security.Cryptography.CryptoStream(myStream,
                myDes.CreateEncryptor(key, key), System.Security.Cryptography.CryptoStreamMode.Write);
            // StreamWriter over a stream writes UTF-8 without a byte-order mark by default, which
            // is the encoding DeSquish's reader assumes.
            StreamWriter myWriter = new StreamWriter(cStreamWrite);
            myWriter.Write(sKey);
            // The first Flush pushes the buffered text into the crypto stream. FlushFinalBlock
            // then pads and writes the last cipher block; without it the final partial block would
            // be missing and decryption would fail.
            myWriter.Flush();
            cStreamWrite.FlushFinalBlock();
            myWriter.Flush();
            // GetBuffer can return an array longer than the data written, so only the first Length
            // bytes are encoded.
            return (Convert.ToBase64String(myStream.GetBuffer(), 0, (int)myStream.Length));
        }
        /// <summary>
        /// Applies the same checksum, shuffle and DES encryption as Squish, but returns the cipher
        /// bytes as dash-separated hex from BitConverter rather than Base64. DeSquish's Base64
        /// decoding therefore does not accept its output.
        /// </summary>
        private String Squash(String sKey)
        {
            ushort crc = ByteArrayUtil.CRCUpdate(0, sKey);
            sKey = sKey + crc.ToString("00000");
            // Rearrange the key     
            StringBuilder sb = new StringBuilder();

            for (int iKey = 0; iKey < sKey.Length; iKey += 3)
            {
                if (iKey < sKey.Length - 1)
                    sb.Append(sKey[iKey + 1]);
                if (iKey < sKey.Length - 2)
                    sb.Append(sKey[iKey + 2]);
                sb.Append(sKey[iKey]);
            }
            sKey = sb.ToString();

            UTF8Encoding encoding = new UTF8Encoding();
            byte[] key = encoding.GetBytes("CHANGEME");

            System.Security.Cryptography.DESCryptoServiceProvider myDes = new System.Security.Cryptography.DESCryptoServiceProvider();

            MemoryStream myStream = new MemoryStream();
            System.Security.Cryptography.CryptoStream cStreamWrite =
                new System.Security.Cryptography.CryptoStream(myStream,
                    myDes.CreateEncryptor(key, key), System.Security.Cryptography.CryptoStreamMode.Write);
            StreamWriter myWriter = new StreamWriter(cStreamWrite);
            myWriter.Write(sKey);
            // Closing the writer flushes it and closes the crypto stream, which writes the padded
            // final block; closing the crypto stream again afterwards has no further effect.
            myWriter.Close();
            cStreamWrite.Close();
            // MemoryStream.ToArray still works after the stream is closed, and it returns only the
            // bytes written.
            byte[] b = myStream.ToArray();
            myStream.Close();

            // Output is two uppercase hex digits per byte separated by dashes, for example
            // "0A-1B-FF".
            return (BitConverter.ToString(b));
        }

        /// <summary>
        /// Runs the startup checks. It compares the executable version with the last one run and
        /// warns on a downgrade, applies version-specific database updates, adds missing columns,
        /// fixes known misspellings and seeds language codes, and then re-encodes unreadable
        /// permission strings. It returns false only when a version update reports failure;
        /// otherwise it returns true, even after an error has been shown in the catch.
        /// </summary>
        public Boolean CheckVersion()
        {
            try
            {
                Boolean Restart = false;

                String sExeVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                // The log folder sits one level above the per-user local application data path,
                // with a name built from "Log_" plus the executable's file name without its
                // extension.
                String sLogPath = Path.Combine(Path.GetDirectoryName(Application.LocalUserAppDataPath), "Log_" + Path.GetFileNameWithoutExtension(Application.ExecutablePath));

                if (!Directory.Exists(sLogPath))
                    Directory.CreateDirectory(sLogPath);
                // A missing marker file, for example on first run, skips the downgrade check
                // entirely.
                if (File.Exists(Path.Combine(sLogPath, "LastVersionRun")))
                {
                    StreamReader srIn = new StreamReader(Path.Combine(sLogPath, "LastVersionRun"));
                    String sVer = srIn.ReadLine();
                    srIn.Close();
                    // An empty file makes ReadLine return null, so no comparison is made.
                    if (sVer != null)
                    {
                        // The Version constructor throws on text that is not a valid version
                        // string, which sends control to the outer catch and skips all the
                        // database work.
                        Version exeVersion = new Version(sExeVersion);
                        Version oldVersion = new Version(sVer);
                        if (exeVersion.CompareTo(oldVersion) < 0)
                            Restart = true;
                        if (Restart == true)
                            MessageBox.Show("You are using an older version than the last one you ran", "WARNING", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                if (!Directory.Exists(sLogPath))
                    Directory.CreateDirectory(sLogPath);
                // The current version is written whether or not a warning was shown, so the next
                // run compares against this one.
                StreamWriter srOut = new StreamWriter(Path.Combine(sLogPath, "LastVersionRun"));
                srOut.WriteLine(sExeVersion);
                srOut.Close();

                // sExeVersion is reused here to hold the database's stored version; it stays empty
                // when the Version query yields no row.
                sExeVersion = "";
                String sSQL = "SELECT VersionNum FROM Version";
                String sStringVer = GetDataRow(sSQL);
                DataReader drVer = new DataReader(sStringVer);
                // VersionNum is read only when LastLine returns a non-null result.
                if (drVer.LastLine() != null)
                    sExeVersion = drVer["VersionNum"];
                switch (sExeVersion)
                {
                    case "": break;
                    case "1.0.0.0":
                        UpdateToVersion1_0_0_2();
                        if (!UpdateToVersion1_0_0_4("1.0.0.2"))
                            return (false);
                        break;
                    case "1.0.0.2":
                    case "1.0.0.3":
                        if (!UpdateToVersion1_0_0_4(sExeVersion))
                            return (false);
                        break;
                    case "1.0.0.4":
                        // This lookup indexes lTableFields without the ContainsKey guard used
                        // below, and the update's return value is ignored in this case.
                        if (!lTableFields["InsuranceClaims"].Contains("PatientInsuranceID"))
                            UpdateToVersion1_0_0_4(sExeVersion);
                        break;
                }

                // Each block below follows one pattern: if the table is known and the column is
                // missing, it runs ALTER TABLE and records the column in lTableFields, so later
                // checks in this pass see it as present. This makes each addition run at most once
                // per schema.
                if (lTableFields.ContainsKey("Images") && !lTableFields["Images"].Contains("DocType"))
                {
                    sSQL = "ALTER TABLE Images ADD DocType text;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Images"].Add("DocType");
                }
                // Like the DocType block above, this addition does not set bVersionRestart.
                if (lTableFields.ContainsKey("InfoButton") && !lTableFields["InfoButton"].Contains("SearchType"))
                {
                    sSQL = "ALTER TABLE InfoButton ADD SearchType text;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["InfoButton"].Add("SearchType");
                }
                if (lTableFields.ContainsKey("Plans") && !lTableFields["Plans"].Contains("EquivalentCodes"))
                {
                    sSQL = "ALTER TABLE Plans ADD EquivalentCodes text;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Plans"].Add("EquivalentCodes");
                    // Sets the shared bVersionRestart flag; from here on, every column addition
                    // sets it except Demographics.CoIns and OfficeData.Active.
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Plans") && !lTableFields["Plans"].Contains("DiagPtrs"))
                {
                    sSQL = "ALTER TABLE Plans ADD DiagPtrs text;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Plans"].Add("DiagPtrs");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Assessment") && !lTableFields["Assessment"].Contains("EquivalentCodes"))
                {
                    sSQL = "ALTER TABLE Assessment ADD EquivalentCodes text;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Assessment"].Add("EquivalentCodes");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Assessment") && !lTableFields["Assessment"].Contains("Deleted"))
                {
                    sSQL = "ALTER TABLE Assessment ADD Deleted bit;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Assessment"].Add("Deleted");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("ExamDetails") && !lTableFields["ExamDetails"].Contains("ExamID"))
                {
                    sSQL = "ALTER TABLE ExamDetails ADD ExamID int;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["ExamDetails"].Add("ExamID");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("ExamDetails") && !lTableFields["ExamDetails"].Contains("Description"))
                {
                    sSQL = "ALTER TABLE ExamDetails ADD Description varchar(2048);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["ExamDetails"].Add("Description");
                    bVersionRestart = true;
                }
                // Runs after the switch, so it adds PatientInsuranceID only if the table is known
                // and the column is still missing after any version update above.
                if (lTableFields.ContainsKey("InsuranceClaims") && !lTableFields["InsuranceClaims"].Contains("PatientInsuranceID"))
                {
                    sSQL = "ALTER TABLE InsuranceClaims ADD PatientInsuranceID varchar(256);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["InsuranceClaims"].Add("PatientInsuranceID");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Demographics") && !lTableFields["Demographics"].Contains("CoIns"))
                {
                    // Like DocType and SearchType, this money column is added without setting
                    // bVersionRestart.
                    sSQL = "ALTER TABLE Demographics ADD CoIns money;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Demographics"].Add("CoIns");
                }
                if (lTableFields.ContainsKey("Demographics") && !lTableFields["Demographics"].Contains("EmergencyContact"))
                {
                    sSQL = "ALTER TABLE Demographics ADD EmergencyContact varchar(2048);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Demographics"].Add("EmergencyContact");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Demographics") && !lTableFields["Demographics"].Contains("EmployerContact"))
                {
                    sSQL = "ALTER TABLE Demographics ADD EmployerContact varchar(2048);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Demographics"].Add("EmployerContact");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Demographics") && !lTableFields["Demographics"].Contains("Race"))
                {
                    sSQL = "ALTER TABLE Demographics ADD Race varchar(64);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Demographics"].Add("Race");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Demographics") && !lTableFields["Demographics"].Contains("Ethnicity"))
                {
                    sSQL = "ALTER TABLE Demographics ADD Ethnicity varchar(64);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Demographics"].Add("Ethnicity");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Demographics") && !lTableFields["Demographics"].Contains("Language"))
                {
                    sSQL = "ALTER TABLE Demographics ADD Language varchar(16);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Demographics"].Add("Language");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Demographics") && !lTableFields["Demographics"].Contains("Country"))
                {
                    sSQL = "ALTER TABLE Demographics ADD Country varchar(64);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Demographics"].Add("Country");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Demographics") && !lTableFields["Demographics"].Contains("DirecteMail"))
                {
                    sSQL = "ALTER TABLE Demographics ADD DirecteMail varchar(256);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Demographics"].Add("DirecteMail");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Demographics") && !lTableFields["Demographics"].Contains("HealthVaultID"))
                {
                    sSQL = "ALTER TABLE Demographics ADD HealthVaultID varchar(256);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Demographics"].Add("HealthVaultID");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Demographics") && !lTableFields["Demographics"].Contains("ManagedInsuranceCo"))
                {
                    sSQL = "ALTER TABLE Demographics ADD ManagedInsuranceCo varchar(256);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Demographics"].Add("ManagedInsuranceCo");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Demographics") && !lTableFields["Demographics"].Contains("ShortTermInsuranceCo"))
                {
                    sSQL = "ALTER TABLE Demographics ADD ShortTermInsuranceCo varchar(256);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Demographics"].Add("ShortTermInsuranceCo");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("OfficeData") && !lTableFields["OfficeData"].Contains("Country"))
                {
                    sSQL = "ALTER TABLE OfficeData ADD Country varchar(64);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["OfficeData"].Add("Country");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("OfficeData") && !lTableFields["OfficeData"].Contains("Active"))
                {
                    // This bit column is added without setting bVersionRestart.
                    sSQL = "ALTER TABLE OfficeData ADD Active bit;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["OfficeData"].Add("Active");
                }
                if (lTableFields.ContainsKey("UserNotes") && !lTableFields["UserNotes"].Contains("ShowAlert"))
                {
                    sSQL = "ALTER TABLE UserNotes ADD ShowAlert varchar(256);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["UserNotes"].Add("ShowAlert");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("UserNotes") && !lTableFields["UserNotes"].Contains("NoteID"))
                {
                    sSQL = "ALTER TABLE UserNotes ADD NoteID int;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["UserNotes"].Add("NoteID");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("UserNotes") && !lTableFields["UserNotes"].Contains("Status"))
                {
                    sSQL = "ALTER TABLE UserNotes ADD Status varchar(256);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["UserNotes"].Add("Status");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("UserNotes") && !lTableFields["UserNotes"].Contains("ImageID"))
                {
                    sSQL = "ALTER TABLE UserNotes ADD ImageID int;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["UserNotes"].Add("ImageID");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("UserNotes") && !lTableFields["UserNotes"].Contains("IsOrder"))
                {
                    sSQL = "ALTER TABLE UserNotes ADD IsOrder bit;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["UserNotes"].Add("IsOrder");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Images") && !lTableFields["Images"].Contains("ImageNotes"))
                {
                    sSQL = "ALTER TABLE Images ADD ImageNotes varchar(2048);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Images"].Add("ImageNotes");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Diagnosis") && !lTableFields["Diagnosis"].Contains("Deleted"))
                {
                    sSQL = "ALTER TABLE Diagnosis ADD Deleted bit;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Diagnosis"].Add("Deleted");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Diagnosis") && !lTableFields["Diagnosis"].Contains("Snomed"))
                {
                    sSQL = "ALTER TABLE Diagnosis ADD Snomed varchar(256);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Diagnosis"].Add("Snomed");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Diagnosis") && !lTableFields["Diagnosis"].Contains("ICD10"))
                {
                    sSQL = "ALTER TABLE Diagnosis ADD ICD10 varchar(256);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Diagnosis"].Add("ICD10");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Treatment") && !lTableFields["Treatment"].Contains("Snomed"))
                {
                    sSQL = "ALTER TABLE Treatment ADD Snomed varchar(256);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Treatment"].Add("Snomed");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Treatment") && !lTableFields["Treatment"].Contains("IsTreatment"))
                {
                    // This is the only added column that declares a default value.
                    sSQL = "ALTER TABLE Treatment ADD IsTreatment bit DEFAULT 'True';";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Treatment"].Add("IsTreatment");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Treatment") && !lTableFields["Treatment"].Contains("IsDurableProduct"))
                {
                    sSQL = "ALTER TABLE Treatment ADD IsDurableProduct bit;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Treatment"].Add("IsDurableProduct");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("AutoAlerts") && !lTableFields["AutoAlerts"].Contains("CDS"))
                {
                    sSQL = "ALTER TABLE AutoAlerts ADD CDS int;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["AutoAlerts"].Add("CDS");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("AutoAlerts") && !lTableFields["AutoAlerts"].Contains("Reference"))
                {
                    sSQL = "ALTER TABLE AutoAlerts ADD Reference varchar(256);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["AutoAlerts"].Add("Reference");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("AutoAlerts") && !lTableFields["AutoAlerts"].Contains("Biblio"))
                {
                    sSQL = "ALTER TABLE AutoAlerts ADD Biblio varchar(256);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["AutoAlerts"].Add("Biblio");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("AutoAlerts") && !lTableFields["AutoAlerts"].Contains("Author"))
                {
                    sSQL = "ALTER TABLE AutoAlerts ADD Author text;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["AutoAlerts"].Add("Author");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("AutoAlerts") && !lTableFields["AutoAlerts"].Contains("Extended"))
                {
                    sSQL = "ALTER TABLE AutoAlerts ADD Extended int;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["AutoAlerts"].Add("Extended");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("CurrentMedsAndAllergies") && !lTableFields["CurrentMedsAndAllergies"].Contains("MedOrder"))
                {
                    sSQL = "ALTER TABLE CurrentMedsAndAllergies ADD MedOrder bit;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["CurrentMedsAndAllergies"].Add("MedOrder");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("CurrentMedsAndAllergies") && !lTableFields["CurrentMedsAndAllergies"].Contains("RXCUI"))
                {
                    sSQL = "ALTER TABLE CurrentMedsAndAllergies ADD RXCUI text;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["CurrentMedsAndAllergies"].Add("RXCUI");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("CurrentMedsAndAllergies") && !lTableFields["CurrentMedsAndAllergies"].Contains("VisitID"))
                {
                    sSQL = "ALTER TABLE CurrentMedsAndAllergies ADD VisitID int;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["CurrentMedsAndAllergies"].Add("VisitID");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("CurrentProblems") && !lTableFields["CurrentProblems"].Contains("VisitID"))
                {
                    sSQL = "ALTER TABLE CurrentProblems ADD VisitID int;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["CurrentProblems"].Add("VisitID");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("History") && !lTableFields["History"].Contains("Snomed"))
                {
                    sSQL = "ALTER TABLE History ADD Snomed varchar(64);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["History"].Add("Snomed");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("History") && !lTableFields["History"].Contains("AccessDate"))
                {
                    sSQL = "ALTER TABLE History ADD AccessDate datetime;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["History"].Add("AccessDate");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Demographics") && !lTableFields["Demographics"].Contains("ComPref"))
                {
                    sSQL = "ALTER TABLE Demographics ADD ComPref varchar(256);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Demographics"].Add("ComPref");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Providers") && !lTableFields["Providers"].Contains("PracticeType"))
                {
                    sSQL = "ALTER TABLE Providers ADD PracticeType int;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Providers"].Add("PracticeType");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("InsuranceCompany") && !lTableFields["InsuranceCompany"].Contains("DoNotSubmit"))
                {
                    sSQL = "ALTER TABLE InsuranceCompany ADD DoNotSubmit bit;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["InsuranceCompany"].Add("DoNotSubmit");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("InsuranceCompany") && !lTableFields["InsuranceCompany"].Contains("Qualifier"))
                {
                    sSQL = "ALTER TABLE InsuranceCompany ADD Qualifier text;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["InsuranceCompany"].Add("Qualifier");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Payments") && !lTableFields["Payments"].Contains("Taxable"))
                {
                    sSQL = "ALTER TABLE Payments ADD Taxable bit;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Payments"].Add("Taxable");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Payments") && !lTableFields["Payments"].Contains("Schedules"))
                {
                    sSQL = "ALTER TABLE Payments ADD Schedules varchar(256);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Payments"].Add("Schedules");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Plans") && !lTableFields["Plans"].Contains("Exercises"))
                {
                    sSQL = "ALTER TABLE Plans ADD Exercises text;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Plans"].Add("Exercises");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Visits") && !lTableFields["Visits"].Contains("InsInfo"))
                {
                    sSQL = "ALTER TABLE Visits ADD InsInfo varchar(256);";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Visits"].Add("InsInfo");
                    bVersionRestart = true;
                }
                if (lTableFields.ContainsKey("Visits") && !lTableFields["Visits"].Contains("SignOutTime"))
                {
                    sSQL = "ALTER TABLE Visits ADD SignOutTime datetime;";
                    ExecuteDataCommand(sSQL);
                    lTableFields["Visits"].Add("SignOutTime");
                    bVersionRestart = true;
                }
                // These two run only if every step before them in the try completed without
                // throwing.
                CheckCodes();
                CheckSpelling();
            }
            catch (Exception ex)
            {
                // Reports the migration error. The stored version is re-read here but not used
                // further. If that read also fails, both messages are shown together.
                try
                {
                    String sExeVersion = "";
                    String sSQL = "SELECT VersionNum FROM Version";
                    String sStringVer = GetDataRow(sSQL);
                    DataReader drVer = new DataReader(sStringVer);
                    if (drVer.LastLine() != null)
                        sExeVersion = drVer["VersionNum"];
                    MessageBox.Show(ex.Message);
                }
                catch (Exception ex1)
                {
                    MessageBox.Show(ex1.Message + "\n\n" + ex.Message);
                }
            }

            // Convert Permissions
            String sSQL1 = BuildSelectString("UserID, Permissions", "Users");
            // The permission conversion sits outside the try, so it runs even after a migration
            // error was reported, and any exception here propagates to the caller.
            String sStringDR = GetDataRow(sSQL1);
            DataReader drNext = new DataReader(sStringDR);
            while (drNext.ReadLine() != null)
            {
                try
                {
                    // Used only as a probe: if the one-argument parse succeeds, the stored value
                    // is left untouched.
                    ConvertFromString(drNext["Permissions"]);
                }
                catch
                {
                    // A value the one-argument form rejects is parsed again with the second
                    // argument set to true, re-encoded by ConvertToString, and written back to
                    // that user's row.
                    String sPermStr = ConvertFromString(drNext["Permissions"], true);
                    sPermStr = ConvertToString(sPermStr);
                    Dictionary<String, String> ColVals = new Dictionary<string, string>();
                    ColVals.Add("Permissions", sPermStr);
                    // The UserID value from the row is appended to the WHERE clause as-is, without
                    // quoting.
                    sSQL1 = BuildUpdateString(ColVals, "Users") +
                            " WHERE UserID=" + drNext["UserID"];
                    ExecuteDataCommand(sSQL1);
                }
            }
            // Applies the same probe-and-rewrite to the Providers table, keyed by ProvidersID.
            sSQL1 = BuildSelectString("ProvidersID, Permissions", "Providers"); ;
            sStringDR = GetDataRow(sSQL1);
            drNext = new DataReader(sStringDR);
            while (drNext.ReadLine() != null)
            {
                try
                {
                    ConvertFromString(drNext["Permissions"]);
                }
                catch
                {
                    String sPermStr = ConvertFromString(drNext["Permissions"], true);
                    sPermStr = ConvertToString(sPermStr);
                    Dictionary<String, String> ColVals = new Dictionary<string, string>();
                    ColVals.Add("Permissions", sPermStr);
                    sSQL1 = BuildUpdateString(ColVals, "Providers") +
                            " WHERE ProvidersID=" + drNext["ProvidersID"];
                    ExecuteDataCommand(sSQL1);
                }
            }
            // Reached after both the normal path and the catch path, so true does not mean every
            // step succeeded.
            return (true);
        }
        /// <summary>
        /// Corrects two known misspellings in stored text. Each pass selects matching rows with
        /// LIKE and writes every one back, whether or not the replacement changed it.
        /// </summary>
        private void CheckSpelling()
        {
            String sSQL = "SELECT ID, Description FROM Objective WHERE Description LIKE '%Trapezious%'";
            String sStringDR = GetDataRow(sSQL);
            DataReader drNext = new DataReader(sStringDR);
            while (drNext.ReadLine() != null)
            {
                // Only the capitalised and the lower-case forms are replaced. A row matched by
                // LIKE in another casing, for example "TRAPEZIOUS", is written back unchanged.
                String sTemp = drNext["Description"].Replace("Trapezious", "Trapezius");
                sTemp = sTemp.Replace("trapezious", "trapezius");
                // Single quotes are doubled so the text can sit inside a SQL string literal; for
                // example, "pt's" becomes "pt''s".
                ExecuteDataCommand("UPDATE Objective SET Description='" + sTemp.Replace("'", "''") + "' WHERE ID=" + drNext["ID"]);
            }
            sSQL = "SELECT ID, ItemKey FROM ExamControls WHERE ItemKey LIKE '%Suppine%'";
            sStringDR = GetDataRow(sSQL);
            drNext = new DataReader(sStringDR);
            while (drNext.ReadLine() != null)
            {
                // Every occurrence of "Suppine" in ItemKey is replaced with "Seated", not just a
                // corrected spelling of the same word.
                String sTemp = drNext["ItemKey"].Replace("Suppine", "Seated");
                ExecuteDataCommand("UPDATE ExamControls SET ItemKey='" + sTemp.Replace("'", "''") + "' WHERE ID=" + drNext["ID"]);
            }
        }
        /// <summary>
        /// Seeds LanguageCodes from a tab-separated file, but only when the table query yields an
        /// empty string; if the table already has rows, nothing happens.
        /// </summary>
        private void CheckCodes()
        {
            String sSQL = "SELECT * FROM LanguageCodes";
            String sStringDR = GetDataRow(sSQL);
            if (sStringDR.Length == 0)
            {
                // A relative file name resolves against the process's current working directory,
                // so a missing file there leaves the table empty without any message.
                String sFileName = "LanguageCodes.txt";
                if (File.Exists(sFileName))
                {
                    StreamReader srIn = new StreamReader(sFileName);
                    try
                    {
                    String sNextLine = "";
                    while ((sNextLine = srIn.ReadLine()) != null)
                    {
                        String[] sVer = sNextLine.Split('\t');
                        // Only lines with exactly two tab-separated fields are inserted. For
                        // example, "en\tEnglish" becomes ('en','English'), while a line with three
                        // fields or with no tab is skipped.
                        if (sVer.Length == 2)
                            ExecuteDataCommand("INSERT INTO LanguageCodes (Code, Description) VALUES ('" + sVer[0].Replace("'", "''")
                                                                                                     + "','" + sVer[1].Replace("'", "''") + "')");
                    }
                    }
                    finally
                    {
                    // The reader is closed even if an insert throws; that exception still
                    // propagates out of CheckCodes.
                    srIn.Close();
                    }
                }
            }
        }
    }
}
