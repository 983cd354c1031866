/*
 * Runs SOAPData's data jobs against a live SQL Server and checks what they leave in the tables and
 * files. Most tests start with Db.Open and clear the fixed IDs they use before inserting rows,
 * because the tests share one server and run one at a time. Jobs that may show WinForms dialogs
 * run through NoBoxes or Db.WithDialogs, which run them on an STA thread whose timer answers modal
 * forms. File jobs write into a shared soap3-datajobs folder under the temp path. Image tests rely
 * on ConfirmDatabase placing a patient's images in ClientImages database number PatientID / 50 +
 * 1, and WithScan seeds one scan stored as two blob chunks.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace SOAP3.Tests
{
	/// <summary>
	/// SOAPData's data jobs on the SQL Server stand-in: files, visits, permissions, encryption, patient export, image databases.
	/// </summary>
	public class DataJobsTests
	{
		/// <summary>
		/// Returns a path in the shared soap3-datajobs temp folder, creating the folder if needed
		/// and deleting a file left there by an earlier run, so the asserts can't pass on stale
		/// output.
		/// </summary>
		static string TempFile(string sName)
		{
			string sPath = Path.Combine(Path.GetTempPath(), "soap3-datajobs");
			Directory.CreateDirectory(sPath);
			sPath = Path.Combine(sPath, sName);
			if (File.Exists(sPath))
				File.Delete(sPath);
			return sPath;
		}

		// Runs a job on a thread of its own; a message box it shows fails the test after being answered.
		static void NoBoxes(Action action)
		{
			string sBox = null;
			// Every open form is handed over on each timer tick; only modal ones are answered, so
			// forms the job shows without blocking are left alone.
			Db.WithDialogs<bool>(() => { action(); return true; }, f =>
			{
				if (f.Modal)
				{
					sBox = f.Text;
					// Answering the box closes it so the job can go on and the thread can end; an
					// unanswered modal box would keep Join waiting.
					f.DialogResult = DialogResult.OK;
				}
			});
			// Only the caption of the last box answered is kept; null means the job showed no
			// modal box.
			Assert.Null(sBox);
		}

		[Fact]
		public void SaveDatabaseThenLoadDatabaseGivesTheRowsBack()
		{
			SOAPData sd = Db.Open();
			// Deleting before inserting makes the insert repeatable on a server that earlier runs
			// have used.
			sd.ExecuteDataCommand("DELETE FROM Users WHERE UserID=91");
			sd.ExecuteDataCommand("INSERT INTO Users (UserID, UserName, Password, Deleted) VALUES (91, 'wdz user', 'pw', 'False')");
			// Deleted is a column that only CheckVersion adds.
			sd.ExecuteDataCommand("DELETE FROM Diagnosis WHERE DiagnosisID=91");
			// Deleted is written as the string 'True' and later read back as the boolean true, so
			// the load must keep it as a bit value.
			sd.ExecuteDataCommand("INSERT INTO Diagnosis (DiagnosisID, ICD10, Deleted) VALUES (91, 'M54.5', 'True')");
			string sFile = TempFile("all.wdz");

			// SaveDatabase must both return true and show no message box.
			NoBoxes(() => Assert.True(sd.SaveDatabase(sFile)));
			// Only the Users row is removed, so finding it again after the load proves it came
			// from the file.
			sd.ExecuteDataCommand("DELETE FROM Users WHERE UserID=91");
			NoBoxes(() => sd.LoadDatabase(sFile));

			Assert.Equal("wdz user", Db.Scalar(sd, "SELECT UserName FROM Users WHERE UserID=91"));
			Assert.Equal(true, Db.Scalar(sd, "SELECT Deleted FROM Diagnosis WHERE DiagnosisID=91"));
		}

		[Fact]
		public void BackupDatabaseZipsTheServersBackupWhenAVisitChangedToday()
		{
			SOAPData sd = Db.Open();
			// Adding a visit dated now gives the database a change made today before the backup
			// runs.
			sd.AddNewVisit(4106, "", DateTime.Now);
			// The zip is expected in a Backup folder beside the app's local data folder, named
			// with today's date in yyyyMMdd form followed by -Backup.zip. It is deleted first so
			// that an older zip can't satisfy the asserts.
			string sZip = Path.Combine(Path.GetDirectoryName(Application.LocalUserAppDataPath), "Backup", DateTime.Now.ToString("yyyyMMdd") + "-Backup.zip");
			File.Delete(sZip);

			NoBoxes(() => sd.BackupDatabase());

			var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(sZip);
			// The backup entry must be non-empty and encrypted with 256-bit AES.
			Assert.True(zip.GetEntry("Data.bak").Size > 0);
			Assert.Equal(256, zip.GetEntry("Data.bak").AESKeySize);
			zip.Close();
		}

		[Fact]
		public void LoadDatabaseOfALegacyXmlFileGivesARowWithoutAnIDTheNextOne()
		{
			SOAPData sd = Db.Open();
			string sFile = TempFile("legacy.xml");
			// The XML holds a Version table and two Providers rows. The second row has no
			// ProvidersID, which is what the load must fill in.
			File.WriteAllText(sFile, "<NewDataSet><Version><VersionNum>1.0.0.0</VersionNum></Version>" +
				"<Providers><ProvidersID>5</ProvidersID><FirstName>Old</FirstName><LastName>One</LastName></Providers>" +
				"<Providers><FirstName>Old</FirstName><LastName>Two</LastName></Providers></NewDataSet>");

			NoBoxes(() => sd.LoadDatabase(sFile));

			Assert.Equal(5, Convert.ToInt32(Db.Scalar(sd, "SELECT ProvidersID FROM Providers WHERE LastName='One'")));
			// The row given an ID keeps 5, and the row without one gets the next value, 6.
			Assert.Equal(6, Convert.ToInt32(Db.Scalar(sd, "SELECT ProvidersID FROM Providers WHERE LastName='Two'")));
		}

		[Fact]
		public void AVisitAddedTodayIsFoundAndIsTheLatest()
		{
			SOAPData sd = Db.Open();
			sd.ExecuteDataCommand("DELETE FROM Visits WHERE PatientID=4101");
			// With every visit of patient 4101 deleted, CheckVisitToday returns -1.
			Assert.Equal(-1, sd.CheckVisitToday(4101, DateTime.Now));

			// AddNewVisit returns the new visit's ID and makes that visit the current one.
			int nVisit = sd.AddNewVisit(4101, "", DateTime.Now);

			Assert.Equal(nVisit, sd.CurrentVisit);
			Assert.Equal(nVisit, sd.CheckVisitToday(4101, DateTime.Now));
			// The previous day gives -1, so the check matches the calendar day and not just any
			// visit of the patient.
			Assert.Equal(-1, sd.CheckVisitToday(4101, DateTime.Now.AddDays(-1)));
			Assert.Equal(nVisit, sd.GetLatestVisit());

			// The day's last minute counts, seconds and all.
			nVisit = sd.AddNewVisit(4101, "", DateTime.Today.AddDays(-2).AddSeconds(86390));
			Assert.Equal(nVisit, sd.CheckVisitToday(4101, DateTime.Today.AddDays(-2)));
			// A tilde in a value stays a tilde; only the quotes inside the value are doubled.
			Assert.Equal("1, 'a~b''c', 2", sd.ProcessStringForSQL("1, 'a~b'c', 2"));
		}

		[Fact]
		public void PatientProviderAndAccountHeaderDataAreLoadedForTheVisit()
		{
			SOAPData sd = Db.Open();
			sd.ExecuteDataCommand("DELETE FROM Providers WHERE ProvidersID=76");
			sd.ExecuteDataCommand("DELETE FROM Demographics WHERE PatientID=4160");
			sd.ExecuteDataCommand("DELETE FROM Visits WHERE PatientID=4160");
			// Active is given as the string 'true'. Provider 76 is the ID that the patient's
			// Attending field names below.
			sd.ExecuteDataCommand("INSERT INTO Providers (ProvidersID, Active, Title, FirstName, LastName) VALUES (76, 'true', 'Dr', 'Ann', 'Lee')");
			// DOB '02/03/1980' is read month first, as 3 February 1980. Attending '76' links the
			// patient to provider 76.
			sd.ExecuteDataCommand("INSERT INTO Demographics (PatientID, AccountID, FirstName, Initial, LastName, DOB, Attending, DateOfAccident) VALUES (4160, 'A4160', 'Eve', 'K', 'Quill', '02/03/1980', '76', '01/01/2020')");
			// The visit starts at 14:30, which the Date value later shows as "at 02:30 PM" after
			// the short date.
			int nVisit = sd.AddNewVisit(4160, "", new DateTime(2026, 5, 6, 14, 30, 0));
			// SignedDate's time 09:15 feeds SignedTime. DateOfIllness is set so the header can
			// prefer it over the patient's DateOfAccident.
			sd.ExecuteDataCommand("UPDATE Visits SET SignedDate='05/07/2026 09:15', DateOfIllness='04/30/2026' WHERE VisitID=" + nVisit);
			sd.CurrentProvider = 76;

			var data = new System.Collections.Generic.Dictionary<string, string>();
			sd.LoadPatientData(data, 4160);
			sd.LoadProviderData(data, 4160, nVisit);
			// First name, initial and last name are joined by spaces, and a trailing space is left
			// at the end.
			Assert.Equal("Eve K Quill ", data["PatientName"]);
			Assert.Equal(new DateTime(1980, 2, 3).ToShortDateString(), data["DOB"]);
			// PCP puts a period after the title. PCP and Provider are compared trimmed, so padding
			// around them doesn't matter.
			Assert.Equal("Dr. Ann Lee", data["PCP"].Trim());
			Assert.Equal(new DateTime(2026, 5, 6).ToShortDateString() + " at 02:30 PM", data["Date"]);
			Assert.Equal("Ann Lee", data["Provider"].Trim());
			Assert.Equal("09:15 AM", data["SignedTime"]);

			// The visit's date of illness comes before the patient's date of accident.
			var ds = new System.Data.DataSet();
			// The last argument is the page number, which comes back in the header as the string
			// "2".
			sd.LoadAccountHeader(ds.Tables, 4160, nVisit, 2);
			System.Data.DataRow header = ds.Tables["AccountHeader"].Rows[0];
			Assert.Equal("A4160", header["Account"]);
			Assert.Equal(new DateTime(2026, 4, 30).ToShortDateString(), header["AccidentDate"]);
			Assert.Equal("2", header["Page"]);
			sd.ExecuteDataCommand("DELETE FROM Providers WHERE ProvidersID=76");
		}

		[Fact]
		public void CheckPermissionsRefusesAUserWithoutThePermission()
		{
			SOAPData sd = Db.Open();
			sd.ExecuteDataCommand("DELETE FROM Users WHERE UserID=78");
			// Permissions is stored in ConvertToString form, holding SOAP_2: the SOAP area at
			// level 2.
			sd.ExecuteDataCommand("INSERT INTO Users (UserID, UserName, Password, Deleted, Permissions) VALUES (78, 'scribe', 'pw', 'False', '" + sd.ConvertToString("SOAP_2") + "')");
			// The current provider is set to -1, as after a user login, so the check rests on user
			// 78's Permissions.
			sd.CurrentProvider = -1;
			sd.CurrentUser = 78;

			Assert.True(sd.CheckPermissions(false, SOAPData.permissiontypes.SOAP, 2));
			// The stored level 2 grants level 2 but refuses level 3.
			Assert.False(sd.CheckPermissions(false, SOAPData.permissiontypes.SOAP, 3));
			// Billing isn't listed at all, so even level 1 of it is refused.
			Assert.False(sd.CheckPermissions(false, SOAPData.permissiontypes.Billing, 1));
		}

		[Fact]
		public void EmergencyAccessGrantsItsLevelIsAuditedAndEndsAtLogOff()
		{
			// The first open of a fresh server makes the Audits database, the next one its Audit table.
			Db.Open();
			SOAPData sd = Db.Open();
			// Auditing is switched on so that activation writes an Audit row.
			sd.AuditDisabled = false;
			sd.ExecuteDataCommand("DELETE FROM Users WHERE UserID=79");
			sd.ExecuteDataCommand("DELETE FROM EmergencyAccess WHERE UserID=79");
			sd.ExecuteDataCommand("INSERT INTO Users (UserID, UserName, Password, Deleted, Permissions) VALUES (79, 'nurse', 'pw', 'False', '" + sd.ConvertToString("SOAP_1") + "')");
			// The grant is active, runs from yesterday to tomorrow, and lists an Emergency line
			// and SOAP_3, joined by a newline before conversion.
			sd.ExecuteDataCommand("INSERT INTO EmergencyAccess (Active, UserID, GrantedAt, ValidUntil, Permissions) VALUES ('true', 79, '" +
				DateTime.Now.AddDays(-1).ToString() + "', '" + DateTime.Now.AddDays(1).ToString() + "', '" + sd.ConvertToString("Emergency\nSOAP_3") + "')");
			sd.CurrentProvider = -1;
			sd.CurrentUser = 79;
			// Before activation, the user's own SOAP_1 refuses level 3.
			Assert.False(sd.CheckPermissions(false, SOAPData.permissiontypes.SOAP, 3));

			Assert.True(sd.ActivateEmergencyAccess());
			Assert.True(sd.CheckPermissions(false, SOAPData.permissiontypes.SOAP, 3));
			// The newest Audit row for user 79 is read through the AuditsServer connection. It is
			// stored in ConvertToString form.
			string sItem = Convert.ToString(new System.Data.SqlClient.SqlCommand("SELECT TOP 1 AuditItem FROM Audit WHERE UserID=79 ORDER BY ID Desc", sd.AuditsServer).ExecuteScalar());
			Assert.Equal("Emergency Access available to: SOAP", sd.ConvertFromString(sItem));

			sd.LogOff();
			// CurrentUser is set again after LogOff. A refusal then shows the emergency level
			// ended with the session, even though the grant row is still there.
			sd.CurrentUser = 79;
			Assert.False(sd.CheckPermissions(false, SOAPData.permissiontypes.SOAP, 3));
		}

		[Fact]
		public void VerifyJamesGivesTheBuiltInProviderEveryPermission()
		{
			SOAPData sd = Db.Open();
			sd.ExecuteDataCommand("DELETE FROM Providers WHERE ProvidersID=77");
			// Provider 77 starts with empty Permissions, so any Billing or Scanning right it has
			// afterwards was given by VerifyJames.
			sd.ExecuteDataCommand("INSERT INTO Providers (ProvidersID, Active, FirstName, LastName, Permissions) VALUES (77, 'true', 'Alex', 'Quavotia', '')");

			try
			{
				sd.VerifyJames();

				sd.CurrentProvider = 77;
				Assert.True(sd.CheckPermissions(false, SOAPData.permissiontypes.Billing, 2));
				Assert.True(sd.CheckPermissions(false, SOAPData.permissiontypes.Scanning, 2));
			}
			finally
			{
				// A provider holding Permissions_2 ends the open administration of a new practice that the other tests use.
				sd.ExecuteDataCommand("DELETE FROM Providers WHERE ProvidersID=77");
			}
		}

		[Fact]
		public void EncryptionOnStoresCiphertextAndReadsPlainText()
		{
			// No image database at the start: the first scan makes one during the session.
			SOAPData sd = Db.Open();
			// Every image database is dropped so that ConfirmDatabase below has to create one. The
			// pools are then cleared so the next Db.Open gets new connections.
			foreach (string sImages in sd.ImageDatabases)
				Db.Scalar(sd, "DROP DATABASE " + sImages);
			System.Data.SqlClient.SqlConnection.ClearAllPools();
			sd = Db.Open();
			sd.ExecuteDataCommand("DELETE FROM Demographics WHERE PatientID=4102");
			sd.ExecuteDataCommand("INSERT INTO Demographics (PatientID, AccountID, FirstName, LastName) VALUES (4102, 'A4102', 'Zed', 'Quill')");
			// ConfirmDatabase prepares the image database of patient 4102, which
			// ExecuteImageCommand then writes to.
			sd.ConfirmDatabase(4102);
			sd.ExecuteImageCommand("INSERT INTO Blobs (ImageID, IndexID, Blob) VALUES (9160, 1, 'QW5rbGUg')");
			try
			{
				// CheckComponent(true) switches encryption on and must show no box. The finally
				// block switches it off again.
				NoBoxes(() => sd.CheckComponent(true));
				// The column list read before is dropped, as after any change of it.
				sd.ResetColumns();
				// While encryption is on, the blob still reads back as the same Base64 text.
				Assert.Equal("QW5rbGUg", sd.RetrieveBlob("4102", "9160"));
				// A raw query no longer sees 'Zed', but a query built by BuildSelectString and
				// read through GetDataRow still does.
				Assert.NotEqual("Zed", Convert.ToString(Db.Scalar(sd, "SELECT FirstName FROM Demographics WHERE PatientID=4102")));
				Assert.Contains("Zed", sd.GetDataRow(sd.BuildSelectString("FirstName", "Demographics") + " WHERE PatientID=4102"));

				// A date written while encryption is on reads back.
				var dDOB = new System.Collections.Generic.Dictionary<string, string>();
				dDOB.Add("DOB", "03/04/1991");
				// BuildUpdateString builds the UPDATE for the dictionary's columns. With
				// encryption on, the date still has to be stored in a form that reads back.
				sd.ExecuteDataCommand(sd.BuildUpdateString(dDOB, "Demographics") + " WHERE PatientID=4102");
				// GetDataRow returns the '~'-separated text, header line first, that DataReader
				// parses.
				DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sd.GetDataRow(sd.BuildSelectString("DOB", "Demographics") + " WHERE PatientID=4102"));
				Assert.NotNull(dr.ReadLine());
				// Only the date part is compared, since the value read back may carry a time of
				// day.
				Assert.Equal(new DateTime(1991, 3, 4), Convert.ToDateTime(dr["DOB"]).Date);
			}
			finally
			{
				NoBoxes(() => sd.CheckComponent(false));
				sd.ResetColumns();
			}
			// After switching off, the raw column holds 'Zed' again, so turning encryption off
			// restores the plain stored values. The blob is also unchanged.
			Assert.Equal("Zed", Db.Scalar(sd, "SELECT FirstName FROM Demographics WHERE PatientID=4102"));
			Assert.Equal("QW5rbGUg", sd.RetrieveBlob("4102", "9160"));
		}

		[Fact]
		public void ExportPatientWithAPasswordWritesCiphertextAndTheScans()
		{
			SOAPData sd = Db.Open();
			sd.ExecuteDataCommand("DELETE FROM Demographics WHERE PatientID=4104");
			sd.ExecuteDataCommand("DELETE FROM UserNames WHERE PatientID=4104");
			sd.ExecuteDataCommand("DELETE FROM Images WHERE PatientID=4104");
			sd.ExecuteDataCommand("INSERT INTO Demographics (PatientID, AccountID, FirstName, LastName) VALUES (4104, 'A4104', 'Una', 'Quill')");
			// The zip is opened below with this stored UserNames password. The 'secret' typed into
			// the dialog is a separate value.
			sd.ExecuteDataCommand("INSERT INTO UserNames (PatientID, UserName, Password) VALUES (4104, 'una', 'zipkey')");
			sd.ExecuteDataCommand("INSERT INTO Images (PatientID, ImageID, ScanDate, Description) VALUES (4104, 9104, '01/02/2020', 'Knee')");
			sd.ConfirmDatabase(4104);
			sd.ExecuteImageCommand("DELETE FROM Blobs WHERE ImageID=9104");
			sd.ExecuteImageCommand("INSERT INTO Blobs (ImageID, IndexID, Blob) VALUES (9104, 1, 'QUJD')");
			string sFile = TempFile("patient.zip");

			// Any Password dialog gets 'secret' and OK. Any other modal form is answered Yes.
			Db.WithDialogs<bool>(() => { sd.ExportPatient(4104, sFile); return true; }, f =>
			{
				Password pass = f as Password;
				if (pass != null)
				{
					pass.txtPassword.Text = "secret";
					pass.DialogResult = DialogResult.OK;
				}
				else if (f.Modal)
					f.DialogResult = DialogResult.Yes;   // "Would you like to enter a password"
			});

			var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(sFile);
			zip.Password = "zipkey";
			string sDemographics = new StreamReader(zip.GetInputStream(zip.GetEntry("Demographics"))).ReadToEnd();
			// The Demographics entry must be Base64 text that no longer contains the patient's
			// last name.
			Assert.DoesNotContain("Quill", sDemographics);
			Assert.NotEmpty(Convert.FromBase64String(sDemographics));
			Assert.NotNull(zip.GetEntry("Images"));
			// Blob entries are named Blob plus the ImageID. The content must differ from the
			// stored Base64 yet still decode as Base64.
			string sBlob = new StreamReader(zip.GetInputStream(zip.GetEntry("Blob9104"))).ReadToEnd();
			Assert.NotEqual("QUJD", sBlob);
			Assert.NotEmpty(Convert.FromBase64String(sBlob));
			zip.Close();
		}

		[Fact]
		public void GetLastUpdateOfAnImageDatabaseCountsOnlyItsOwnPatients()
		{
			SOAPData sd = Db.Open();
			// Patients 50 to 99 fall in database 2 (for example 99 / 50 + 1 = 2) and patient 100
			// in database 3. Clearing 50 to 100 leaves database 2 with no images.
			sd.ExecuteDataCommand("DELETE FROM Images WHERE PatientID BETWEEN 50 AND 100");
			sd.ExecuteDataCommand("INSERT INTO Images (PatientID, ImageID, ScanDate, Description) VALUES (100, 9100, '01/02/2020', 'Spine')");

			// Patient 100 is kept in ClientImages00003 (ConfirmDatabase: 100 / 50 + 1).
			Assert.Equal("", sd.GetLastUpdate("ClientImages00002"));
			// An image database whose patients have no images gives "". Only the date part of the
			// last scan date is compared.
			Assert.Equal(new DateTime(2020, 1, 2), Convert.ToDateTime(sd.GetLastUpdate("ClientImages00003")).Date);
		}
		// Patient 4150's images live in ClientImages00084 (4150 / 50 + 1).
		static SOAPData WithScan(int nPatientID, int nImageID)
		{
			SOAPData sd = Db.Open();
			sd.ExecuteDataCommand("DELETE FROM Images WHERE PatientID=" + nPatientID);
			sd.ExecuteDataCommand("INSERT INTO Images (PatientID, ImageID, ScanDate, Description) VALUES (" + nPatientID + ", " + nImageID + ", '" + DateTime.Now.ToString() + "', 'Scan')");
			sd.ConfirmDatabase(nPatientID);
			sd.ExecuteImageCommand("DELETE FROM Blobs WHERE ImageID=" + nImageID);
			// IndexID 2 is inserted before IndexID 1, so the expected "QUJDREVG" shows the chunks
			// are joined by IndexID, not by insert order.
			sd.ExecuteImageCommand("INSERT INTO Blobs (ImageID, IndexID, Blob) VALUES (" + nImageID + ", 2, 'REVG')");
			sd.ExecuteImageCommand("INSERT INTO Blobs (ImageID, IndexID, Blob) VALUES (" + nImageID + ", 1, 'QUJD')");
			return sd;
		}

		[Fact]
		public void RetrieveBlobJoinsTheChunksAndRemovePatientDeletesThem()
		{
			SOAPData sd = WithScan(4150, 9150);
			sd.ExecuteDataCommand("DELETE FROM Demographics WHERE PatientID=4150");
			sd.ExecuteDataCommand("INSERT INTO Demographics (PatientID, AccountID, FirstName, LastName) VALUES (4150, 'A4150', 'Ida', 'Quill')");
			// Reached through WithScan's ConfirmDatabase for patient 4150: 4150 / 50 + 1 = 84.
			Assert.Contains("ClientImages00084", sd.ImageDatabases);

			Assert.Equal("QUJDREVG", sd.RetrieveBlob("4150", "9150"));

			// RemovePatient takes the patient's blobs, Images rows and Demographics row.
			// Afterwards RetrieveBlob gives an empty string rather than null.
			sd.RemovePatient("4150");
			Assert.Equal("", sd.RetrieveBlob("4150", "9150"));
			Assert.Null(Db.Scalar(sd, "SELECT FirstName FROM Demographics WHERE PatientID=4150"));
			Assert.Null(Db.Scalar(sd, "SELECT ImageID FROM Images WHERE PatientID=4150"));
		}

		[Fact]
		public void SaveImageDatabaseThenLoadImageDatabaseGivesTheBlobsBack()
		{
			SOAPData sd = WithScan(4151, 9151);
			string sFile = TempFile("images.wdi");
			// SaveImageDatabase writes ClientImages00084.zip into an images folder beside the
			// given file. The folder is cleared first so that only this run's zips are there.
			string sFolder = Path.Combine(Path.GetDirectoryName(sFile), "images");
			if (Directory.Exists(sFolder))
				Directory.Delete(sFolder, true);

			NoBoxes(() => sd.SaveImageDatabase(sFile));
			// The blobs are deleted, so finding them after the load proves they came from the zip.
			sd.ExecuteImageCommand("DELETE FROM Blobs WHERE ImageID=9151");
			NoBoxes(() => sd.LoadImageDatabase(Path.Combine(sFolder, "ClientImages00084.zip")));

			Assert.Equal("QUJDREVG", sd.RetrieveBlob("4151", "9151"));
		}

		[Fact]
		public void ExportImageDatabaseAndTheImageBackupZipTheServersBackup()
		{
			SOAPData sd = WithScan(4152, 9152);
			string sFolder = Path.Combine(Path.GetTempPath(), "soap3-datajobs", "export");
			// ExportImageDatabase writes a zip named after each listed database, holding that
			// database's server backup as an AES-256 entry.
			NoBoxes(() => sd.ExportImageDatabase(sFolder, new System.Collections.Generic.List<string> { "ClientImages00084" }));
			var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(Path.Combine(sFolder, "ClientImages00084.zip"));
			Assert.True(zip.GetEntry("ClientImages00084.bak").Size > 0);
			Assert.Equal(256, zip.GetEntry("ClientImages00084.bak").AESKeySize);
			zip.Close();

			// A database with no backup yet is backed up at the next open, once the user agrees.
			string sBackup = Path.Combine(Path.GetDirectoryName(Application.LocalUserAppDataPath), "Backup");
			// Backups of this database from earlier runs are deleted. Their names start with a
			// date, hence the "2*" pattern. Without them, the open finds no backup and asks for
			// one.
			foreach (string sOld in Directory.GetFiles(sBackup, "2*ClientImages00084-Scans.zip"))
				File.Delete(sOld);
			string sAsked = null;
			// Each modal box is answered Yes and its caption is recorded.
			Db.WithDialogs<bool>(() => sd.OpenImageDatabases(false), f =>
			{
				if (f.Modal)
				{
					sAsked = f.Text;
					f.DialogResult = DialogResult.Yes;
				}
			});
			Assert.Equal("Backup needed", sAsked);
			// Assert.Single with a value checks that ClientImages00084 is listed exactly once
			// after the reopen.
			Assert.Single(sd.ImageDatabases, "ClientImages00084");
			// The date-named backup puts the yyyyMMdd date straight before the database name, with
			// no dash.
			zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(Path.Combine(sBackup, DateTime.Now.ToString("yyyyMMdd") + "ClientImages00084-Scans.zip"));
			Assert.True(zip.GetEntry("ClientImages00084.bak").Size > 0);
			Assert.Equal(256, zip.GetEntry("ClientImages00084.bak").AESKeySize);
			zip.Close();
		}

		[Fact]
		public void ExportDatabaseThenImportDatabaseGivesTheRowsBack()
		{
			SOAPData sd = Db.Open();
			sd.ExecuteDataCommand("DELETE FROM Users WHERE UserID=92");
			sd.ExecuteDataCommand("INSERT INTO Users (UserID, UserName, Password, Deleted) VALUES (92, 'gz user', 'pw', 'False')");
			// A code table that only an import creates, under the name its CREATE TABLE gives it.
			sd.ExecuteDataCommand("IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'Crossmap') CREATE TABLE Crossmap (IDi int IDENTITY(1,1), id varchar(40) NOT NULL, mapTarget varchar(8), PRIMARY KEY (IDi))");
			sd.ExecuteDataCommand("DELETE FROM Crossmap WHERE id='gz map'");
			sd.ExecuteDataCommand("INSERT INTO Crossmap (id, mapTarget) VALUES ('gz map', '339.0')");
			sd.ExecuteDataCommand("DELETE FROM Diagnosis WHERE DiagnosisID=92");
			sd.ExecuteDataCommand("INSERT INTO Diagnosis (DiagnosisID, ICD10, Deleted) VALUES (92, 'M54.5', 'True')");
			string sFile = TempFile("all.gz");

			NoBoxes(() => sd.ExportDatabase(sFile));
			// Only the Users row is removed before the import. The Crossmap and Diagnosis checks
			// show the other tables come through the .gz file too.
			sd.ExecuteDataCommand("DELETE FROM Users WHERE UserID=92");
			// ImportDatabase's modal boxes are answered OK here rather than failing the test as
			// NoBoxes would.
			Db.WithDialogs<bool>(() => { sd.ImportDatabase(sFile); return true; }, f => { if (f.Modal) f.DialogResult = DialogResult.OK; });

			Assert.Equal("gz user", Db.Scalar(sd, "SELECT UserName FROM Users WHERE UserID=92"));
			Assert.Equal("339.0", Db.Scalar(sd, "SELECT mapTarget FROM Crossmap WHERE id='gz map'"));
			Assert.Equal(true, Db.Scalar(sd, "SELECT Deleted FROM Diagnosis WHERE DiagnosisID=92"));
		}
		[Fact]
		public void AddNewAppointmentStoresItUnderANewID()
		{
			SOAPData sd = Db.Open();
			Calendar.Appointment app = new Calendar.Appointment();
			app.PatientID = 4105;
			app.ProviderID = 1;
			app.Description = "Follow-up";
			app.Category = "Showed";
			app.StartDate = new DateTime(2031, 5, 6, 9, 0, 0);
			app.EndDate = app.StartDate.AddMinutes(30);
			sd.AddNewAppointment(app, true);

			// AddNewAppointment writes the new ID back into the appointment object.
			Assert.True(app.AppointmentID > 0);
			Assert.Equal("Follow-up", Db.Scalar(sd, "SELECT Description FROM Appointments WHERE AppointmentID=" + app.AppointmentID));
		}

		[Fact]
		public void WindowPositionsAndUserVariablesAreStoredAndRestored()
		{
			SOAPData sd = Db.Open();
			sd.SetUserVariable("Test Variable", 42);
			System.Windows.Forms.Form form = new System.Windows.Forms.Form();
			form.Text = "Position Test";
			form.SetBounds(11, 22, 333, 244);
			sd.StoreWindowPosition(form);

			// A fresh SOAPData reads the variable and the window position, so both must have been
			// stored in the database, not just held in memory.
			sd = Db.Open();
			Assert.Equal(42, sd.GetUserVariable<int>("Test Variable", 0));
			// InactivityInterval is stored in ConvertToString form and read back by
			// GetInactivityInterval as the number 15.
			sd.SetUserVariable("InactivityInterval", sd.ConvertToString("15"));
			Assert.Equal(15, sd.GetInactivityInterval());
			System.Windows.Forms.Form restored = new System.Windows.Forms.Form();
			restored.Text = "Position Test";
			// A new form with the same caption gets the stored bounds back, so positions are found
			// by the form's Text.
			sd.RestoreWindowPosition(restored);
			Assert.Equal(new System.Drawing.Rectangle(11, 22, 333, 244), restored.Bounds);
		}
	}
}
