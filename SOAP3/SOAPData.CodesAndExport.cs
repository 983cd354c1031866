/*
 * Turns column encryption on or off in the data database and in every image database, using a SQL
 * Server symmetric key, and records in each database's Version table which columns are currently
 * encrypted. It also provides helpers for removing a patient, classifying payment descriptions,
 * visit dates, CCD dates, race and language codes, age, and exporting a database to a
 * gzip-compressed XML file. CheckComponent reads the recorded list from Version.CurrentVer and
 * passes it by reference to CheckImageColumn and CheckDataColumn. Those methods add or remove
 * entries as they convert columns, and CheckComponent then writes the list back. The image
 * database number is held in mnCurrentDatabase, which both CheckComponent and ConfirmDatabase set.
 */
using System;
using System.Data;
using System.IO;
using DataReaderClass;
using System.Collections.Generic;
using System.Net.Mail;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using System.Data.SqlClient;
using System.Management;
using Jalvinor.TRM.TRMPreview;

namespace SOAP3
{
	public partial class SOAPData
	{
		/// <summary>
		/// bOn true encrypts and false decrypts. Image databases are handled first, one at a time,
		/// and the data database last. Pressing stop on the progress window ends the image loop
		/// after the current database and skips the data phase entirely.
		/// </summary>
		internal void CheckComponent(bool bOn)
		{
			List<string> lCurrentColumns = new List<string>();
			string sSQL = string.Empty;
			string sRow = string.Empty;
			System.Text.StringBuilder sTemp = new System.Text.StringBuilder();
			DataReader dr = null;
			PageProgress Bar = new PageProgress();
			Bar.Show();
			Bar.Progress = (bOn ? "Encrypting" : "Decrypting") + " Images";
			foreach (string sID in lImageDatabases) {
				// Database names carry a zero-padded number after the prefix, so
				// "ClientImages00003" gives "00003" and then 3. This is the same format
				// ConfirmDatabase uses when it builds names.
				mnCurrentDatabase = Convert.ToInt32(sID.Substring("ClientImages".Length));
				Bar.Progress = (bOn ? "Encrypting" : "Decrypting") + " Image Database #" + mnCurrentDatabase.ToString();
				
				lCurrentColumns = new List<string>();
				
				sSQL = "SELECT ID, CurrentVer FROM Version";
				sRow = GetImageRow(sSQL);
				dr = new DataReader(sRow);
				
				// With no Version row the list stays empty. The ID check further down then chooses
				// INSERT over UPDATE.
				if (dr.ReadLine() != null) {
					// CurrentVer is stored as "+Col|Table+Col|Table+", so splitting on '+' yields
					// empty entries at both ends. The rebuild loop below skips those empty
					// entries.
					lCurrentColumns = new List<string>(dr["CurrentVer"].Split('+'));
				}
				
				// dIndex of lCurrentColumns are:  ColumnName|TableName
				CheckImageColumn("Blob", "Blobs", bOn, ref lCurrentColumns);
				
				// Rebuilds the stored form from the list. For example, ["", "Blob|Blobs", ""]
				// becomes "+Blob|Blobs+". An empty list gives an empty string with no surrounding
				// plus signs.
				sTemp.Length = 0;
				for (int dIndex = 0; dIndex <= lCurrentColumns.Count - 1; dIndex++) {
					if (lCurrentColumns[dIndex].Length > 0) {
						sTemp.Append("+");
						sTemp.Append(lCurrentColumns[dIndex]);
					}
				}
				if (sTemp.Length > 0) {
					sTemp.Append("+");
				}
				
				
				// An empty ID means no Version row was read, so a new row is inserted; otherwise
				// the existing row is updated in place.
				if (dr["ID"].Length == 0) {
					ExecuteImageCommand("INSERT INTO Version (CurrentVer) Values ('" + sTemp + "')");
				} else {
					ExecuteImageCommand("UPDATE Version SET CurrentVer='" + sTemp + "' WHERE ID=" + dr["ID"]);
				}
				
				// The stop flag is checked only after a database's list has been saved. This keeps
				// each database's record in step with the columns that were actually converted.
				if (Bar.Stop) {
					break;
				}
			}
			
			// The data database is processed only if the image phase was not stopped.
			if (!Bar.Stop) {
				Bar.Progress = (bOn ? "Encrypting" : "Decrypting") + " Data";
				lCurrentColumns = new List<string>();
				
				sSQL = "SELECT ID, CurrentVer FROM Version";
				sRow = GetDataRow(sSQL);
				dr = new DataReader(sRow);
				
				if (dr.ReadLine() != null) {
					lCurrentColumns = new List<string>(dr["CurrentVer"].Split('+'));
				}
				
				// dIndex of lCurrentColumns are:  ColumnName|TableName
				
				CheckDataColumn("FirstName", "Demographics", bOn, ref lCurrentColumns);
				// Each call handles one Column|Table pair against the shared list. Every pair must
				// exist in lTableFieldLengths under the key "+Column|Table+", because
				// CheckDataColumn looks up the column type there.
				CheckDataColumn("Initial", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("LastName", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("AccountID", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("Address1", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("Address2", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("City", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("State", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("Zip", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("Phone", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("WorkPhone", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("eMail", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("DirecteMail", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("HealthVaultID", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("DOB", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("SSN", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("Sex", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("MaritalStatus", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("Condition", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("DateOfAccident", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("PatientStatus", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("InsuranceCo", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("InsuredFirstName", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("InsuredLastName", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("InsuredInitial", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("InsuredAddress1", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("InsuredAddress2", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("InsuredCity", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("InsuredState", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("InsuredZip", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("InsuredPhone", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("InsuredDOB", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("InsuredSex", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("ReferredBy", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("ReferringPhysician", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("MailingInfo", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("EmergencyContact", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("EmployerContact", "Demographics", bOn, ref lCurrentColumns);
				CheckDataColumn("Description", "Images", bOn, ref lCurrentColumns);
				CheckDataColumn("Description", "Appointments", bOn, ref lCurrentColumns);
				CheckDataColumn("Comments", "Appointments", bOn, ref lCurrentColumns);
				CheckDataColumn("Diagnosis", "Assessment", bOn, ref lCurrentColumns);
				CheckDataColumn("Prognosis", "Assessment", bOn, ref lCurrentColumns);
				CheckDataColumn("Goals", "Assessment", bOn, ref lCurrentColumns);
				CheckDataColumn("ItemInfo", "Exams", bOn, ref lCurrentColumns);
				CheckDataColumn("ItemInfo", "History", bOn, ref lCurrentColumns);
				CheckDataColumn("ExamControls", "ExamDetails", bOn, ref lCurrentColumns);
				CheckDataColumn("Description", "ExamDetails", bOn, ref lCurrentColumns);
				CheckDataColumn("Description", "Payments", bOn, ref lCurrentColumns);
				CheckDataColumn("Treatment", "Plans", bOn, ref lCurrentColumns);
				CheckDataColumn("Title", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("FirstName", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("Initial", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("LastName", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("Accreditation", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("Address1", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("Address2", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("City", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("State", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("Zip", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("Phone", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("Fax", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("eMail", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("SSN", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("TaxID", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("GroupNPI", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("NPI", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("StateLicense", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("SpecialtyLicense", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("DEA", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("Password", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("Permissions", "Providers", bOn, ref lCurrentColumns);
				CheckDataColumn("Description", "Subjective", bOn, ref lCurrentColumns);
				CheckDataColumn("Location", "Subjective", bOn, ref lCurrentColumns);
				CheckDataColumn("UserName", "UserNames", bOn, ref lCurrentColumns);
				CheckDataColumn("Password", "UserNames", bOn, ref lCurrentColumns);
				CheckDataColumn("CommentDate", "UserNotes", bOn, ref lCurrentColumns);
				CheckDataColumn("Comment", "UserNotes", bOn, ref lCurrentColumns);
				CheckDataColumn("UserName", "Users", bOn, ref lCurrentColumns);
				CheckDataColumn("Password", "Users", bOn, ref lCurrentColumns);
				CheckDataColumn("Permissions", "Users", bOn, ref lCurrentColumns);
				CheckDataColumn("GrantedAt", "EmergencyAccess", bOn, ref lCurrentColumns);
				CheckDataColumn("ValidUntil", "EmergencyAccess", bOn, ref lCurrentColumns);
				CheckDataColumn("Permissions", "EmergencyAccess", bOn, ref lCurrentColumns);
				
				// Same rebuild as in the image loop, producing the "+Col|Table+...+" form for the
				// data database's Version row.
				sTemp.Length = 0;
				for (int dIndex = 0; dIndex <= lCurrentColumns.Count - 1; dIndex++) {
					if (lCurrentColumns[dIndex].Length > 0) {
						sTemp.Append("+");
						sTemp.Append(lCurrentColumns[dIndex]);
					}
				}
				if (sTemp.Length > 0) {
					sTemp.Append("+");
				}
				
				if (dr["ID"].Length == 0) {
					ExecuteDataCommand("INSERT INTO Version (CurrentVer) Values ('" + sTemp + "')");
				} else {
					ExecuteDataCommand("UPDATE Version SET CurrentVer='" + sTemp + "' WHERE ID=" + dr["ID"]);
				}
			}
			
			// The progress window closes whether the run finished or was stopped.
			Bar.Close();
		}
		/// <summary>
		/// There are three cases. A datetime column is encrypted into a separate varchar column
		/// named "Encrypted" plus the column name, and the list records that name, for example
		/// "EncryptedDOB|Demographics". Any other type is encrypted in place through a temporary
		/// column, and the list records the plain pair. Nothing is run when the list already
		/// matches the requested state, so repeated calls leave the database unchanged.
		/// </summary>
		private void CheckDataColumn(string sColumn, string sTable, bool bOn, ref List<string> lCurrentColumns)
		{
			string sDBColumn = sColumn + "|" + sTable;
			// The key has the same plus-wrapped form used in CurrentVer, for example
			// "+DOB|Demographics+".
			ColumnType CT = lTableFieldLengths["+" + sDBColumn + "+"];
			
			if (CT.Type == "datetime") {
				// For datetime, we need a different column to store it.
				string sEncryptColumn = "Encrypted" + sColumn;
				string sEncryptDBColumn = sEncryptColumn + "|" + sTable;
				
				if (bOn == true && !lCurrentColumns.Contains(sEncryptDBColumn)) {
					// Turning Encryption On = create an EncryptedColumn based on the datetime.
					
					string sSQL = string.Empty;
					// The varchar column is added only if it is not already in the cached field
					// list. The cache is updated at once so later checks in the same run see the
					// new column.
					if (!(lTableFields[sTable].Contains(sEncryptColumn))) {
						sSQL = "ALTER TABLE " + sTable + " ADD " + sEncryptColumn + " varchar(256);";
						ExecuteDataCommand(sSQL);
						lTableFields[sTable].Add(sEncryptColumn);
					}
					
					// EncryptByKey and DecryptByKey need the symmetric key open, so every branch
					// opens it before its first encrypt or decrypt statement.
					sSQL = "OPEN SYMMETRIC KEY PasswordFieldSymmetricKey DECRYPTION BY CERTIFICATE PasswordFieldCertificate; ";
					ExecuteDataCommand(sSQL);
					
					// Encrypt from datetime to varchar
					sSQL = "UPDATE " + sTable + " SET " + sEncryptColumn + " = EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'), CONVERT(varchar(256), " + sColumn + "))";
					// The date is first converted to varchar(256) text and then encrypted into the
					// new column.
					ExecuteDataCommand(sSQL);
					
					// Null the column because otherwise we can't decrypt it.
					sSQL = "UPDATE " + sTable + " SET " + sColumn + " = NULL;";
					// The source datetime column is cleared only after its encrypted copy has been
					// written. Reversing these two steps would lose the values.
					ExecuteDataCommand(sSQL);
					
					lCurrentColumns.Add(sEncryptColumn + "|" + sTable);
				} else if (bOn == false && lCurrentColumns.Contains(sEncryptDBColumn)) {
					// Turning Encryption Off = undo.
					string sSQL = string.Empty;
					// If the encrypted column is missing, only the list entry is removed.
					// Otherwise each value is decrypted, read as varchar(256) and converted back
					// to the original type. The Encrypted column itself is left in place.
					if (lTableFields[sTable].Contains(sEncryptColumn)) {
						sSQL = "OPEN SYMMETRIC KEY PasswordFieldSymmetricKey DECRYPTION BY CERTIFICATE PasswordFieldCertificate; ";
						ExecuteDataCommand(sSQL);
						
						sSQL = "UPDATE " + sTable + " SET " + sColumn + " = CONVERT(" + CT.Type + ", Convert(varchar(256), DecryptByKey(" + sEncryptColumn + ")))";
						ExecuteDataCommand(sSQL);
					}
					lCurrentColumns.Remove(sEncryptColumn + "|" + sTable);
				}
			} else if (bOn == true && !lCurrentColumns.Contains(sDBColumn)) {
				// The temporary column uses the declared type at MAX size; for example, CT.Type
				// "varchar" gives "varchar(MAX)". Values are encrypted into it first, and the next
				// statement writes them back into the original column.
				string sCommand = "ALTER TABLE " + sTable + " ADD EncryptedData " + CT.Type + "(MAX);";
				ExecuteDataCommand(sCommand);
				sCommand = "OPEN SYMMETRIC KEY PasswordFieldSymmetricKey DECRYPTION BY CERTIFICATE PasswordFieldCertificate; ";
				ExecuteDataCommand(sCommand);
				
				// Encrypt the strings
				sCommand = "UPDATE " + sTable + " SET EncryptedData = EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'), " + sColumn + ")";
				ExecuteDataCommand(sCommand);
				
				// Put the result of the encryption in
				sCommand = "UPDATE " + sTable + " SET " + sColumn + " = EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'), CONVERT(" + CT.Type + "(" + CT.Length + "), DecryptByKey(EncryptedData)));";
				// Each value is decrypted from the temporary column, converted to the declared
				// size (for example varchar(50) when CT.Length is 50), and encrypted again into
				// the original column. The temporary column is then dropped.
				ExecuteDataCommand(sCommand);
				
				// Delete the column
				sCommand = "ALTER TABLE " + sTable + " DROP COLUMN EncryptedData;";
				ExecuteDataCommand(sCommand);
				lCurrentColumns.Add(sDBColumn);
			} else if (!bOn && lCurrentColumns.Contains(sDBColumn)) {
				// Turning off an encrypted column.
				string sCommand = "ALTER TABLE " + sTable + " ADD DecryptedData " + CT.Type + "(MAX);";
				// Decryption mirrors the encrypt path. Values are decrypted into DecryptedData at
				// MAX size, then converted to the declared length and stored back in the original
				// column. After that the temporary column is dropped and the list entry removed.
				ExecuteDataCommand(sCommand);
				
				sCommand = "OPEN SYMMETRIC KEY PasswordFieldSymmetricKey DECRYPTION BY CERTIFICATE PasswordFieldCertificate; ";
				ExecuteDataCommand(sCommand);
				
				// Decrypt the strings
				sCommand = "UPDATE " + sTable + " SET DecryptedData = CONVERT(" + CT.Type + "(MAX), DecryptByKey(" + sColumn + "))";
				ExecuteDataCommand(sCommand);
				
				// Put the result of the previous line into the encrypted column
				sCommand = "UPDATE " + sTable + " SET " + sColumn + " = CONVERT(" + CT.Type + "(" + CT.Length + "), DecryptedData)";
				ExecuteDataCommand(sCommand);
				
				// Delete the column
				sCommand = "ALTER TABLE " + sTable + " DROP COLUMN DecryptedData;";
				ExecuteDataCommand(sCommand);
				
				lCurrentColumns.Remove(sDBColumn);
			}
		}
		/// <summary>
		/// Same temporary-column procedure as the non-datetime branch of CheckDataColumn, but sent
		/// through ExecuteImageCommand. It has no datetime case, so the list records the plain
		/// Column|Table pair.
		/// </summary>
		private void CheckImageColumn(string sColumn, string sTable, bool bOn, ref List<string> lCurrentColumns)
		{
			string sDBColumn = sColumn + "|" + sTable;
			ColumnType CT = lTableFieldLengths["+" + sDBColumn + "+"];
			
			if (bOn == true && !lCurrentColumns.Contains(sDBColumn)) {
				string sCommand = "ALTER TABLE " + sTable + " ADD EncryptedData " + CT.Type + "(MAX);";
				ExecuteImageCommand(sCommand);
				sCommand = "OPEN SYMMETRIC KEY PasswordFieldSymmetricKey DECRYPTION BY CERTIFICATE PasswordFieldCertificate; ";
				ExecuteImageCommand(sCommand);
				
				// Encrypt the strings
				sCommand = "UPDATE " + sTable + " SET EncryptedData = EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'), " + sColumn + ")";
				ExecuteImageCommand(sCommand);
				
				// Put the result of the encryption in
				sCommand = "UPDATE " + sTable + " SET " + sColumn + " = EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'), CONVERT(" + CT.Type + "(" + CT.Length + "), DecryptByKey(EncryptedData)));";
				ExecuteImageCommand(sCommand);
				
				// Delete the column
				sCommand = "ALTER TABLE " + sTable + " DROP COLUMN EncryptedData;";
				ExecuteImageCommand(sCommand);
				lCurrentColumns.Add(sDBColumn);
			} else if (!bOn && lCurrentColumns.Contains(sDBColumn)) {
				// Turning off an encrypted column.
				string sCommand = "ALTER TABLE " + sTable + " ADD DecryptedData " + CT.Type + "(MAX);";
				ExecuteImageCommand(sCommand);
				
				sCommand = "OPEN SYMMETRIC KEY PasswordFieldSymmetricKey DECRYPTION BY CERTIFICATE PasswordFieldCertificate; ";
				ExecuteImageCommand(sCommand);
				
				// Decrypt the strings
				sCommand = "UPDATE " + sTable + " SET DecryptedData = CONVERT(" + CT.Type + "(MAX), DecryptByKey(" + sColumn + "))";
				ExecuteImageCommand(sCommand);
				
				// Put the result of the previous line into the encrypted column
				sCommand = "UPDATE " + sTable + " SET " + sColumn + " = CONVERT(" + CT.Type + "(" + CT.Length + "), DecryptedData)";
				ExecuteImageCommand(sCommand);
				
				// Delete the column
				sCommand = "ALTER TABLE " + sTable + " DROP COLUMN DecryptedData;";
				ExecuteImageCommand(sCommand);
				
				lCurrentColumns.Remove(sDBColumn);
			}
		}
				
		/// <summary>
		/// Picks the image database that holds a given ID. For example, with mnImageDatabaseSize
		/// 1000, ID 2500 gives 2500/1000+1 = 3, so "ClientImages00003", and ID 999 gives database
		/// 1. It creates that database if it is not in lImageDatabases. It returns true only when
		/// the current database number changed.
		/// </summary>
		internal bool ConfirmDatabase(int nID)
		{
			int nNeeded = nID / mnImageDatabaseSize + 1;
			bool bReturn = (mnCurrentDatabase != nNeeded);
			mnCurrentDatabase = nNeeded;
			
			string sDBName = "ClientImages" + nNeeded.ToString("00000");
			if (!lImageDatabases.Contains("ClientImages" + nNeeded.ToString("00000"))) {
				CreateImageDatabase(sDBName);
			}
			
			return bReturn;
		}
		
		/// <summary>
		/// Stores the latest payload from the remote source so other code can read it from
		/// sRemoteResponse.
		/// </summary>
		private void dsc_DataReady(object sender, string sData)
		{
			sRemoteResponse = sData;
		}
		
		/// <summary>
		/// A non-numeric ID returns without deleting anything. A parsed ID is rewritten in
		/// canonical form, so " 42" becomes "42" before it is placed in SQL. Every table whose
		/// cached fields include PatientID has that patient's rows deleted.
		/// </summary>
		internal void RemovePatient(string sPatientID)
		{
			int nPatientID;
			if (!int.TryParse(sPatientID, out nPatientID)) {
				return;
			}
			sPatientID = nPatientID.ToString();
			
			foreach (string sTable in lTableFields.Keys) {
				if (lTableFields[sTable].Contains("PatientID")) {
					if (sTable == "Images") {
						// Image rows are read before they are deleted, because their ImageIDs are
						// needed to delete the matching Blobs. The image database is selected by
						// passing the patient ID to ConfirmDatabase.
						string sSQL = BuildSelectString("*", "Images") + " WHERE PatientID=" + sPatientID;
						string sDR = GetDataRow(sSQL);
						
						ConfirmDatabase(Convert.ToInt32(sPatientID));
						DataReader dr = new DataReader(sDR);
						while (dr.ReadLine() != null) {
							ExecuteImageCommand("DELETE Blobs WHERE ImageID=" + dr["ImageID"]);
						}
						ExecuteDataCommand("DELETE " + sTable + " WHERE PatientID=" + sPatientID);
					} else {
						ExecuteDataCommand("DELETE " + sTable + " WHERE PatientID=" + sPatientID);
					}
				}
			}
		}
		
		/// <summary>
		/// Case-insensitive match anywhere in the text. "Patient CoPay" and "coinsurance" both
		/// return true, the second through "coins".
		/// </summary>
		internal bool CheckDescriptionForCoPay(string sDescription)
		{
			if (sDescription.ToLower().IndexOf("copay") >= 0 || sDescription.ToLower().IndexOf("co-pay") >= 0 || sDescription.ToLower().IndexOf("coins") >= 0 || sDescription.ToLower().IndexOf("co-ins") >= 0) {
				return true;
			} else {
				return false;
			}
		}
		
		/// <summary>
		/// Matches only at the start. "Deductible" returns true, but "Annual deductible" returns
		/// false.
		/// </summary>
		internal bool CheckDescriptionForDeductible(string sDescription)
		{
			if (sDescription.ToLower().IndexOf("dedu") == 0) {
				return true;
			} else {
				return false;
			}
		}
		
		/// <summary>
		/// The returned list starts with sSince and then adds the current visit's date. If the
		/// current exam ID starts with "-", the number after the minus is looked up as another
		/// exam; for example "-17" looks up exam 17, and that exam's visit date is added as a third
		/// entry. A failure converting that third date is ignored, but a failure converting the
		/// current visit's date is not caught.
		/// </summary>
		internal List<string> GetDateSince(string sSince)
		{
			List<string> sReturn = new List<string>(new string[] {sSince});
			
			string sSQL = "SELECT ExamDetails.ExamID, Visits.VisitDate FROM ExamDetails ";
			sSQL += " INNER JOIN Visits ON Visits.VisitID=ExamDetails.VisitID";
			sSQL += " WHERE ExamDetails.PatientID=" + CurrentPatient + " AND ExamDetails.VisitID=" + CurrentVisit;
			string sRow = GetDataRow(sSQL);
			DataReader dr = new DataReader(sRow);
			
			if (dr.ReadLine() != null) {
				sReturn.Add(Convert.ToDateTime(dr["VisitDate"]).ToShortDateString());
				if (dr["ExamID"].StartsWith("-")) {
					sSQL = "SELECT ExamDetails.ExamID, Visits.VisitDate FROM ExamDetails ";
					sSQL += " INNER JOIN Visits ON Visits.VisitID=ExamDetails.VisitID";
					sSQL += " WHERE ExamDetails.PatientID=" + CurrentPatient + " AND ExamDetails.ExamID=" + dr["ExamID"].Substring(1);
					sRow = GetDataRow(sSQL);
					dr = new DataReader(sRow);
					if (dr.ReadLine() != null) {
						try {
							sReturn.Add(Convert.ToDateTime(dr["VisitDate"]).ToShortDateString());
						} catch {}
					}
				}
			}
			
			return sReturn;
		}
		
		/// <summary>
		/// A string that cannot be converted to a date gives an empty result instead of an
		/// exception.
		/// </summary>
		internal string GetCCDDate(string dateTime)
		{
			try {
				return GetCCDDate(Convert.ToDateTime(dateTime));
			} catch {
				// Do nothing.
			}
			return string.Empty;
		}
		
		internal string GetCCDDate()
		{
			return GetCCDDate(DateTime.Now);
		}
		/// <summary>
		/// Builds a 14-digit stamp from a 4-digit year and two digits each for month, day, hour,
		/// minute and second. HH is 24-hour, so 2 PM becomes 14.
		/// </summary>
		internal string GetCCDDate(DateTime dateTime)
		{
			// CCD date/time format = YYYYMMDDHHMMSS in military time.
			return dateTime.ToString("yyyyMMddHHmmss").Replace(":", "");
		}
		
		internal string GetRaceCode(string sRace)
		{
			//  NCID: 20110909000000 EXTENSION: 2.16.840.1.113883.6.238 Race Category:
			//          2106 - 3 White
			//          1002 - 5 American Indian
			//          2054 - 5 Black
			//          2028 - 9 Asian
			//          2076 - 8 Other Pacific Islander
			//          2131 - 1 Other
			//          ASKU
			
			string sReturn = "2106-3";
			// Matching is exact and case-sensitive. Any unlisted value, and null, keeps the
			// default "2106-3".
			switch (sRace) {
				case "White":
					sReturn = "2106-3";
					break;
				case "American Indian":
					sReturn = "1002-5";
					break;
				case "Black":
					sReturn = "2054-5";
					break;
				case "Asian":
					sReturn = "2028-9";
					break;
				case "Other Pacific Islander":
					sReturn = "2076-8";
					break;
				case "Other":
					sReturn = "2131-1";
					break;
				case "Declines to Specify":
					sReturn = "ASKU";
					break;
			}
			
			return sReturn;
		}
		
		
		/// <summary>
		/// Codes are loaded lazily on first access. If the LanguageCodes table has no rows, the
		/// dictionary stays empty and the query runs again on every access.
		/// </summary>
		public Dictionary<string, string> LanguageCodes {
			get {
				if (lLanguageCodes.Count == 0) {
					LoadCodes();
				}
				return lLanguageCodes;
			}
		}
		
		/// <summary>
		/// Maps Description to Code. A duplicate Description in the table makes Dictionary.Add
		/// throw partway through loading.
		/// </summary>
		private void LoadCodes()
		{
			if (lLanguageCodes.Count == 0) {
				string sSQL = "SELECT * FROM LanguageCodes";
				string sRow = GetDataRow(sSQL);
				DataReader dr = new DataReader(sRow);
				while (dr.ReadLine() != null) {
					lLanguageCodes.Add(dr["Description"], dr["Code"]);
				}
			}
		}
		
		/// <summary>
		/// Reverse lookup from code to description by a linear scan, returning the first match
		/// found. An unknown code gives "Please Select".
		/// </summary>
		internal string GetLanguage(string sCode)
		{
			if (lLanguageCodes.Count == 0) {
				LoadCodes();
			}
			foreach (string sCodeItem in lLanguageCodes.Keys) {
				if (lLanguageCodes[sCodeItem] == sCode) {
					return sCodeItem;
				}
			}
			return "Please Select";
		}
		
		internal int GetAge()
		{
			int nAge = 0;
			
			string sSQL = "SELECT DOB FROM Demographics WHERE PatientID=" + CurrentPatient;
			string sRow = GetDataRow(sSQL);
			DataReader dr = new DataReader(sRow);
			
			if (dr.ReadLine() != null) {
				try {
					if (dr["DOB"].Length > 0) {
						DateTime dtDOB = Convert.ToDateTime(dr["DOB"]);
						// Age is whole years, turning over on the birthday. An empty DOB, a missing
						// patient or an unparsable DOB gives 0.
						DateTime dtToday = DateTime.Today;
						nAge = dtToday.Year - dtDOB.Year;
						// Subtracts one year when this year's birthday has not yet arrived. For
						// example, with a 30-year difference and a birthday in December while
						// today is in June, the age is 29.
						if (dtDOB.Date > dtToday.AddYears(-nAge)) {
							nAge--;
						}
					}
				} catch {
					
				}
			}
			
			return nAge;
		}
		
		/// <summary>
		/// Returns the stored text as read from the database. If there is no matching visit, it
		/// falls back to the current time formatted by the current culture.
		/// </summary>
		internal string GetCurrentVisitDate()
		{
			string sSQL = "SELECT VisitDate from Visits WHERE VisitID=" + CurrentVisit;
			string sRow = GetDataRow(sSQL);
			DataReader dr = new DataReader(sRow);
			if (dr.ReadLine() != null) {
				return dr["VisitDate"];
			}
			return DateTime.Now.ToString();
		}
		
		//===================
		// Import / Export
		//===================
		internal void ExportDatabase(string sFileName)
		{
			// Exports from the default connection, dcSqlServer.
			ExportDatabase(sFileName, dcSqlServer);
		}
		/// <summary>
		/// Any existing file is deleted first, so a failed export leaves no file behind. Every user
		/// table (sysobjects type 'U', sorted by name) is loaded into a DataTable of the same name.
		/// The whole set is then written as gzip-compressed XML. Exceptions propagate to the
		/// caller, and the progress window is closed in the finally block.
		/// </summary>
		internal void ExportDatabase(string sFileName, SqlConnection dcServer)
		{
			DataSet dsDatabase = new DataSet();
			
			if (File.Exists(sFileName)) {
				File.Delete(sFileName);
			}

			PageProgress Prog = new PageProgress();
			Prog.Show();
			
			try {
				List<string> lTables = new List<string>();
				lTables.Clear();
				string sSQL = "SELECT name FROM SYSOBJECTS WHERE TYPE = 'U' ORDER BY name";
				// Queries go through the connection passed in rather than the default one, so any
				// server can be exported.
				string sDR = GetDirectDataRow(sSQL, dcServer);
				DataReader dr = new DataReader(sDR);
				
				while (dr.ReadLine() != null) {
					lTables.Add(dr["name"]);
				}
				
				foreach (string sTable in lTables) {
					Prog.Progress = "Exporting " + sTable;
					sSQL = "SELECT * FROM " + sTable;
					sDR = GetDirectDataRow(sSQL, dcServer);
					dr = new DataReader(sDR);
					
					DataTable nTable = new DataTable(sTable);
					dsDatabase.Tables.Add(nTable);
					
					// Columns are created from the reader before any row is added, so each row
					// fits the table's schema.
					dr.AddColumns(nTable);
					
					while (dr.ReadLine() != null) {
						// A row that cannot be added stops the export, so no file is written
						// with rows missing.
						try {
							DataRow drTable = dr.AddRow(nTable);
							// Marks each loaded row as Unchanged, so the DataSet holds it as
							// existing data rather than as a pending addition.
							drTable.AcceptChanges();
						} catch {
							throw;
						}
					}
				}
				
				Prog.Progress = "Compressing";
				StreamZipFile(sFileName, dsDatabase, 1000);
				Prog.Progress = "Export Complete";
			} finally {
				Prog.Close();
			}
			
			Prog.Close();
		}
		
		/// <summary>
		/// The whole DataSet is serialized to XML in memory and then gzip-compressed into the file.
		/// FileMode.Create overwrites any file of that name.
		/// </summary>
		private void StreamZipFile(string sFileName, DataSet ds, int nSegmentSize)
		{
			MemoryStream ms = new MemoryStream();
			ds.WriteXml(ms);
			// Rewinding is required. After WriteXml the position is at the end, so CopyTo would
			// otherwise copy nothing.
			ms.Seek(0,SeekOrigin.Begin);
			using (System.IO.Compression.GZipStream stream = new System.IO.Compression.GZipStream(new FileStream(sFileName, FileMode.Create, FileAccess.Write),
		                                                                                     	System.IO.Compression.CompressionMode.Compress))
			{
				
				ms.CopyTo(stream);
				stream.Close();
			}
			ms.Close();
		}
		
		internal void ImportDatabase(string sFileName)
		{
			// Imports into the default connection, dcSqlServer.
			ImportDatabase(sFileName, dcSqlServer);
		}
	}
}
