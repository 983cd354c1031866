/*
 * Part of SOAPData that holds its database access. It opens the local SQL Server connection,
 * creating ClientData if it is missing, and caches every user table's columns. It also reads and
 * writes visit, patient, provider, office and window-position data. Most readers build a SQL
 * string, fetch the result text with GetDataRow and walk it with DataReaderClass.DataReader,
 * treating a null from ReadLine as no row. OpenDatabase has to succeed first. AddNewVisit and
 * LoadPatientData also use the shared CurrentPatient, CurrentVisit and CurrentProvider state.
 */
namespace SOAP3
{
	using System;
	using System.Collections.Generic;
	using System.Data.SqlClient;
	using System.Drawing.Printing;

	public partial class SOAPData
	{
		/// <summary>
		/// Returns one more than the largest sID in sTable, or 1 for an empty table; IDs 7 and 12
		/// give 13. On any error it shows a message, asks the application to exit and returns -1.
		/// </summary>
		internal int GetNextID(string sID, string sTable)
		{
			try
			{
				string sCmd = "SELECT TOP 2 " + sID;
				sCmd += " From " + sTable;
				sCmd += " ORDER BY " + sID + " Desc";
				string sRecord = GetDataRow(sCmd);
				DataReaderClass.DataReader reader = new DataReaderClass.DataReader(sRecord);
				if (reader.ReadLine() != null)
				{
					return Convert.ToInt32(reader[sID]) + 1;
				}
				else
				{
					return 1;
				}
			}
			catch (Exception)
			{
				System.Windows.Forms.MessageBox.Show("An error has occured.\nPlease restart the program or notify the front desk.");
				System.Windows.Forms.Application.Exit();
			}
			return -1;
		}

		/// <summary>
		/// Same calculation as GetNextID, except that the query goes through GetImageRow.
		/// </summary>
		internal int GetNextImageID(string sID, string sTable)
		{
			try
			{
				string sCmd = "SELECT TOP 2 " + sID;
				sCmd += " From " + sTable;
				sCmd += " ORDER BY " + sID + " Desc";
				string sRecord = GetImageRow(sCmd);
				DataReaderClass.DataReader reader = new DataReaderClass.DataReader(sRecord);
				if (reader.ReadLine() != null)
				{
					return Convert.ToInt32(reader[sID]) + 1;
				}
				else
				{
					return 1;
				}
			}
			catch (Exception)
			{
				System.Windows.Forms.MessageBox.Show("An error has occured.\nPlease restart the program or notify the front desk.");
				System.Windows.Forms.Application.Exit();
			}
			return -1;
		}

		internal string ProcessStringForSQL(string sCmd)
		{
			return ProcessStringForSQL(sCmd, false);
		}
		/// <summary>
		/// Prepares text for a quoted SQL literal. It drops characters below space or above 161,
		/// except CR, LF and the two code points named in the condition. It doubles single quotes,
		/// except those right after ", " or right before ", ". Finally it deletes line breaks or
		/// turns them into the literal text \r and \n.
		/// </summary>
		internal string ProcessStringForSQL(string sCmd, bool bClearCarriageReturns)
		{
			List<System.Char> lChars = new List<char>();
			for (int i = 0; i < sCmd.Length; i++)
			{
				// Each character to drop is collected only once, so the Replace loop below runs
				// once per distinct character.
				if (
					(sCmd[i] < ' ' || sCmd[i] > 161)
					&&
					(sCmd[i] != '\r' && sCmd[i] != '\n' && sCmd[i] != 8220 && sCmd[i] != 8221 && !lChars.Contains(sCmd[i]))
				   )
				{
					lChars.Add(sCmd[i]);
				}
			}

			foreach (char ch in lChars)
			{
				sCmd = sCmd.Replace(ch.ToString(), "");
			}

			sCmd = sCmd.Replace(", '", ", \u0001");
			sCmd = sCmd.Replace("', ", "\u0001, ");
			sCmd = sCmd.Replace("'", "''");
			sCmd = sCmd.Replace("\u0001", "'");

			if (bClearCarriageReturns)
			{
				sCmd = sCmd.Replace("\r", "");
				sCmd = sCmd.Replace("\n", "");
			}
			else
			{
				// For example, "a" CR LF "b" becomes the six characters a\r\nb.
				sCmd = sCmd.Replace("\r", "\\r");
				sCmd = sCmd.Replace("\n", "\\n");
			}

			return sCmd;
		}
		/// <summary>
		/// Moves and resizes a form from its saved user variable. The default keeps the current
		/// size and centres the form on the primary working area, so an 800-wide form on a
		/// 1920-wide area gets left 560. The key is "WindowsPosition:" plus the form's Name when
		/// that is "Admin", or its caption otherwise, the same key StoreWindowPosition writes.
		/// </summary>
		internal void RestoreWindowPosition(System.Windows.Forms.Form hForm)
		{
			string sDefault = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / 2 - hForm.Width / 2).ToString() + ","
				+ (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / 2 - hForm.Height / 2).ToString() + ","
				+ hForm.Width.ToString() + ","
				+ hForm.Height.ToString();
			string sName = hForm.Name;
			if (sName != "Admin")
			{
				sName = hForm.Text;
			}
			string sValue = GetUserVariable<string>("WindowsPosition:" + sName, sDefault);
			string[] sValues = sValue.Split(",".ToCharArray());
			// A saved value needs exactly four parts (left, top, width, height) or the form is
			// left as it is; a non-numeric part makes Convert.ToInt32 throw.
			if (sValues.Length == 4)
			{
				hForm.Left = Convert.ToInt32(sValues[0]);
				hForm.Top = Convert.ToInt32(sValues[1]);
				hForm.Width = Convert.ToInt32(sValues[2]);
				hForm.Height = Convert.ToInt32(sValues[3]);
			}
		}
		internal void StoreWindowPosition(System.Windows.Forms.Form hForm)
		{
			// Only a normal-state form is saved, so minimized or maximized bounds never replace
			// the last normal position.
			if (hForm.WindowState == System.Windows.Forms.FormWindowState.Normal)
			{
				string sValue = hForm.Left.ToString() + ","
					+ hForm.Top.ToString() + ","
					+ hForm.Width.ToString() + ","
					+ hForm.Height.ToString();
				string sName = hForm.Name;
				if (sName != "Admin")
				{
					sName = hForm.Text;
				}
				SetUserVariable("WindowsPosition:" + sName, sValue);
			}
		}
		/// <summary>
		/// Copies the first active OfficeData row into UserData, or nothing when there is none;
		/// Dictionary.Add throws if any of these keys is already present.
		/// </summary>
		internal void LoadOfficeData(Dictionary<string, string> UserData)
		{
			string sCmd = "SELECT Name, Address1, City, State, Zip, Phone FROM OfficeData WHERE Active='True'";
			string sResult = GetDataRow(sCmd);
			DataReaderClass.DataReader reader = new DataReaderClass.DataReader(sResult);
			if (reader.ReadLine() != null)
			{
				UserData.Add("Name", reader["Name"]);
				UserData.Add("Address1", reader["Address1"]);
				UserData.Add("City", reader["City"]);
				UserData.Add("State", reader["State"]);
				UserData.Add("Zip", reader["Zip"]);
				UserData.Add("Phone", reader["Phone"]);
			}
		}
		internal void LoadPatientData(Dictionary<string, string> UserData, int nPatientID)
		{
			string sCmd = BuildSelectString("FirstName, Initial, LastName, AccountID, Address1, City, State, Zip, Phone, DOB, Attending", "Demographics");
			sCmd += " WHERE PatientID=" + nPatientID.ToString();
			string sResult = GetDataRow(sCmd);
			DataReaderClass.DataReader reader = new DataReaderClass.DataReader(sResult);
			if (reader.ReadLine() != null)
			{
				string sPatientName;
				// Each name part is followed by a space and the initial only appears when present,
				// so first A, initial B, last C gives "A B C ".
				sPatientName = (string)(reader["FirstName"] + " ");
				if (reader["Initial"].Length > 0)
				{
					sPatientName += reader["Initial"] + " ";
				}
				sPatientName += reader["LastName"] + " ";

				UserData.Add("Account", reader["AccountID"]);
				UserData.Add("PatientName", sPatientName);
				UserData.Add("PatientAddress1", reader["Address1"]);
				UserData.Add("PatientCity", reader["City"]);
				UserData.Add("PatientState", reader["State"]);
				UserData.Add("PatientZip", reader["Zip"]);
				UserData.Add("PatientPhone", reader["Phone"]);
				if (reader["DOB"].Length > 0)
				{
					UserData.Add("DOB", DateTime.Parse(reader["DOB"]).ToShortDateString());
				}
				if (reader["Attending"].Length > 0)
				{
					UserData.Add("PCP", GetProviderName(reader["Attending"], true));
				}
			}

			// The visit date comes from the shared CurrentVisit, not a parameter. It is added only
			// when UserData has no "Date" key yet, and a date that fails to parse is ignored.
			sCmd = "SELECT VisitDate FROM Visits WHERE PatientID=" + nPatientID.ToString() + " AND VisitID=" + CurrentVisit.ToString();
			sResult = GetDataRow(sCmd);
			reader = new DataReaderClass.DataReader(sResult);
			if (reader.ReadLine() != null)
			{
				try
				{
					DateTime dt = DateTime.Parse(reader["VisitDate"]);
					if (!UserData.ContainsKey("Date"))
					{
						UserData.Add("Date", dt.ToShortDateString() + " at " + dt.ToString("hh:mm tt"));
					}
				} catch
				{ }
			}
		}
		
		private void Log(string sText, string sValue)
		{
		}
		internal void LoadProviderData(Dictionary<string, string> UserData, int nPatientID, int nVisitID)
		{
			// Uses the shared CurrentProvider, without title; signed date and time are added only
			// when the visit's SignedDate is non-empty.
			string sName = GetProviderName(CurrentProvider.ToString(), false);
			UserData.Add("Provider", sName);
			string sCmd = "SELECT SignedDate FROM Visits WHERE PatientID=" + nPatientID.ToString() + " AND VisitID=" + nVisitID.ToString();
			string sResult = GetDataRow(sCmd);
			DataReaderClass.DataReader reader = new DataReaderClass.DataReader(sResult);
			if (reader.ReadLine() != null && reader["SignedDate"].Length > 0)
			{
				UserData.Add("SignedDate", Convert.ToDateTime(reader["SignedDate"]).ToShortDateString());
				UserData.Add("SignedTime", Convert.ToDateTime(reader["SignedDate"]).ToString("hh:mm tt"));
			}
		}
		/// <summary>
		/// Adds a one-row AccountHeader table to Tables, but only when the patient has a
		/// Demographics row; DataTableCollection.Add throws if a table of that name is already
		/// there.
		/// </summary>
		internal void LoadAccountHeader(System.Data.DataTableCollection Tables, int nPatientID, int nVisitID, int nPage)
		{
			string sCmd = "SELECT DateOfIllness FROM Visits WHERE PatientID=" + nPatientID.ToString() + " AND VisitID=" + nVisitID.ToString();
			string sResult = GetDataRow(sCmd);
			DataReaderClass.DataReader reader = new DataReaderClass.DataReader(sResult);
			string sIllness = string.Empty;
			if (reader.ReadLine() != null && reader["DateOfIllness"].Length > 0)
			{
				try
				{
					DateTime dt = DateTime.Parse(reader["DateOfIllness"]);
					sIllness = dt.ToShortDateString();
				} catch
				{
				}
			}


			sCmd = BuildSelectString("AccountID, DateOfAccident", "Demographics");
			sCmd += " WHERE PatientID=" + nPatientID.ToString();
			sResult = GetDataRow(sCmd);
			reader = new DataReaderClass.DataReader(sResult);
			if (reader.ReadLine() != null)
			{
				System.Data.DataTable dtAccountHeader = new System.Data.DataTable("AccountHeader");
				dtAccountHeader.Columns.Add("Account");
				dtAccountHeader.Columns.Add("Date");
				dtAccountHeader.Columns.Add("Time");
				dtAccountHeader.Columns.Add("AccidentDate");
				dtAccountHeader.Columns.Add("Page");

				System.Data.DataRow dr = dtAccountHeader.NewRow();
				dr["Account"] = reader["AccountID"];
				// A parsed visit DateOfIllness wins over the patient's DateOfAccident; with
				// neither, AccidentDate stays empty.
				if (sIllness.Length > 0)
				{
					dr["AccidentDate"] = DateTime.Parse(sIllness).ToShortDateString();
				}
				else if (reader["DateOfAccident"].Length > 0)
				{
					dr["AccidentDate"] = DateTime.Parse(reader["DateOfAccident"]).ToShortDateString();
				}


				sCmd = "SELECT VisitDate FROM Visits WHERE PatientID=" + nPatientID.ToString() + " AND VisitID=" + nVisitID.ToString();
				sResult = GetDataRow(sCmd);
				reader = new DataReaderClass.DataReader(sResult);
				if (reader.ReadLine() != null)
				{
					dr["Date"] = DateTime.Parse(reader["VisitDate"]).ToShortDateString();
					dr["Time"] = DateTime.Parse(reader["VisitDate"]).ToString("hh:mm tt");
				}
				else
				{
					// Without a matching visit the date falls back to today and Time stays empty.
					dr["Date"] = DateTime.Now.ToShortDateString();
				}
				dr["Page"] = nPage;
				dtAccountHeader.Rows.Add(dr);
				Tables.Add(dtAccountHeader);
			}
		}

		/// <summary>
		/// Returns the VisitID of a non-deleted visit on the calendar day of dateTime, or -1. The
		/// range runs from midnight up to, but not including, the next midnight. LastLine takes the
		/// last row returned, and the query sets no order.
		/// </summary>
		internal int CheckVisitToday(int nPatientID, DateTime dateTime)
		{
			int iReturn = -1;
			string sCmd = "SELECT VisitID from Visits WHERE PatientID=" + nPatientID.ToString()
				+ " AND VisitDate>='" + dateTime.ToString("MM/dd/yyyy 00:00")
				+ "' AND VisitDate<'" + dateTime.AddDays(1).ToString("MM/dd/yyyy 00:00")
				+ "' AND (Deleted is null OR Deleted='false')";
			string sResult = GetDataRow(sCmd);
			DataReaderClass.DataReader reader = new DataReaderClass.DataReader(sResult);
			if (reader.LastLine() != null)
			{
				iReturn = Convert.ToInt32(reader["VisitID"]);
			}
			return iReturn;
		}
		internal string GetBillingCode(int nPatientID, int nVisitID)
		{
			// "CA" is kept only when the visit row is missing; a row with an empty PatientCode
			// returns "".
			string sReturn = "CA";
			string sCmd = "SELECT PatientCode FROM Visits WHERE PatientID=" + nPatientID.ToString() + " AND VisitID=" + nVisitID.ToString();
			string sResult = GetDataRow(sCmd);
			DataReaderClass.DataReader reader = new DataReaderClass.DataReader(sResult);
			if (reader.ReadLine() != null)
			{
				sReturn = reader["PatientCode"];
			}
			return sReturn;
		}

		/// <summary>
		/// Order of choice: the visit's CaseID, then the patient's Demographics CaseID, then 1 for
		/// code "CA" or 2 for any other code; with no joined row it returns 1.
		/// </summary>
		internal int GetBillingCaseID(int nPatientID, int nVisitID, string sPatientCode)
		{
			int iReturn = 1; // Cash
			string sCmd = "SELECT Visits.CaseID, Demographics.CaseID as dCaseID FROM Visits ";
			sCmd += "INNER JOIN Demographics ON Demographics.PatientID = Visits.PatientID ";
			sCmd += "WHERE Visits.PatientID=" + nPatientID.ToString()
				+ " AND Visits.VisitID=" + nVisitID.ToString();
			string sResult = GetDataRow(sCmd);
			DataReaderClass.DataReader reader = new DataReaderClass.DataReader(sResult);
			if (reader.ReadLine() != null)
			{
				if (reader["CaseID"].Length > 0)
				{
					iReturn = Convert.ToInt32(reader["CaseID"]);
				}
				else if (reader["dCaseID"].Length > 0)
				{
					iReturn = Convert.ToInt32(reader["dCaseID"]);
				}
				else if (sPatientCode == "CA")
				{
					iReturn = 1;
				}
				else
				{
					iReturn = 2;
				}
			}
			return iReturn;
		}
		/// <summary>
		/// Returns "" for an empty, non-numeric or unknown ID. Otherwise it gives title (only with
		/// bIncludeTitle, a period added if missing), first name, optional initial, last name and
		/// accreditation. So Dr, A, B, C, MD gives "Dr. A B C MD".
		/// </summary>
		internal string GetProviderName(string sProviderID, bool bIncludeTitle)
		{
			string sName = string.Empty;
			int nProviderID;
			if (sProviderID.Length > 0 && int.TryParse(sProviderID, out nProviderID))
			{
				string sCmd = BuildSelectString("Title, FirstName, LastName, Initial, Accreditation", "Providers")
					+ " WHERE ProvidersID=" + nProviderID.ToString();
				string sResult = GetDataRow(sCmd);
				DataReaderClass.DataReader reader = new DataReaderClass.DataReader(sResult);
				if (reader.ReadLine() != null)
				{
					string sFirstName = reader["FirstName"];
					string sLastName = reader["LastName"];
					string sInitial = reader["Initial"];
					string sAccreditation = reader["Accreditation"];
					if (bIncludeTitle && reader["Title"].Length > 0)
					{
						sName += reader["Title"].Trim();
						if (!sName.EndsWith("."))
						{
							sName += ".";
						}
						sName += " ";
					}
					sName += sFirstName;
					if (sInitial.Length > 0)
					{
						sName += " " + sInitial;
					}
					sName += " " + sLastName;
					sName += " " + sAccreditation;
				}
			}
			return sName;
		}
		internal string GetUserName(int nUserID)
		{
			string sName = "";
			string sCmd = BuildSelectString("UserName", "Users") + " WHERE UserID=" + nUserID.ToString();
			string sResult = GetDataRow(sCmd);
			DataReaderClass.DataReader reader = new DataReaderClass.DataReader(sResult);
			if (reader.ReadLine() != null)
			{
				sName = reader["UserName"];
			}
			return sName;
		}

		internal int AddNewVisit(int nPatientID, string sCode, DateTime dtVisit)
		{
			return AddNewVisit(nPatientID, sCode, dtVisit, "");
		}
		/// <summary>
		/// Inserts a Visits row and makes the patient and the new visit current. When sCode is
		/// empty, the code, case and attending come from Demographics. When a code is given, the
		/// case follows from that code and no attending is read.
		/// </summary>
		internal int AddNewVisit(int nPatientID, string sCode, DateTime dtVisit, string sHereToSee)
		{
			string sCmd = string.Empty;
			string sCaseID = string.Empty;
			string sAccident = string.Empty;
			string sAttending = string.Empty;
			if (sCode.Length == 0)
			{
				sCmd = BuildSelectString("PatientCode, InsuranceCo, ShortTermInsuranceCo, CaseID, Attending", "Demographics") + " WHERE PatientID=" + nPatientID.ToString();
				string sReturn = GetDataRow(sCmd);
				DataReaderClass.DataReader reader = new DataReaderClass.DataReader(sReturn);
				if (reader.ReadLine() != null)
				{
					// The stored PatientCode is used first, then "IN" if either insurance company
					// field is filled, else "CA".
					sCode = "CA";
					if (reader["PatientCode"].Length > 0)
					{
						sCode = reader["PatientCode"];
					}
					else if (reader["InsuranceCo"].Length > 0 || reader["ShortTermInsuranceCo"].Length > 0)
					{
						sCode = "IN";
					}
					
					if (sCode == "DI") // Convert Disability claim into an DE (DEFERRED) charge
					{
						Dictionary<string, string> dsUpdate = new Dictionary<string, string>();
						dsUpdate.Add("PatientCode", "DE");
						sCmd = BuildUpdateString(dsUpdate, "Demographics");
						sCmd += " WHERE PatientID=" + nPatientID.ToString();
						ExecuteDataCommand(sCmd);
						sCode = "DE";
					}
					sCaseID = reader["CaseID"];
					sAttending = reader["Attending"];
				}
			}
			if (sCaseID.Length == 0)
			{
				// When no CaseID was found: 2 for "IN", 1 for any other code.
				sCaseID = (sCode == "IN") ? "2" : "1";
			}
			sAccident = SetDateOfAccident(nPatientID);
			string sProvider = CurrentProvider.ToString();
			// A negative CurrentProvider sends "IN" and "DE" visits to the patient's attending
			// provider, which is read again from Demographics if not already loaded.
			if (CurrentProvider < 0)
			{
				if (sCode == "IN" || sCode.ToUpper() == "DE")
				{
					if (sAttending.Length > 0)
					{
						sProvider = sAttending;
					}
					else
					{
						sCmd = BuildSelectString("Attending", "Demographics") + " WHERE PatientID=" + nPatientID.ToString();
						string sRetVal = GetDataRow(sCmd);
						DataReaderClass.DataReader reader = new DataReaderClass.DataReader(sRetVal);
						if (reader.ReadLine() != null)
						{
							sProvider = reader["Attending"];
						}
					}
					if (sProvider.Length == 0)
					{
						// This sets Attending to 1 on every Demographics row whose Attending is
						// empty or null, not only this patient's.
						ExecuteDataCommand("UPDATE Demographics SET Attending=1 WHERE Len(Attending)=0 OR Attending is NULL");
						sProvider = "1";
					}
				}
			}
			// An empty or negative provider then falls back to the attending value and finally to
			// 1; a non-numeric provider string makes Convert.ToInt32 throw.
			if (sProvider.Length == 0 || Convert.ToInt32(sProvider) < 0)
			{
				sProvider = sAttending;
			}
			if (sProvider.Length == 0 || Convert.ToInt32(sProvider) < 0)
			{
				sProvider = "1";
			}
			int nHereToSee;
			// A numeric sHereToSee overrides every choice above.
			if (sHereToSee.Length > 0 && int.TryParse(sHereToSee, out nHereToSee))
			{
				sProvider = nHereToSee.ToString();
			}
			sCmd = "INSERT INTO Visits (";
			sCmd += "VisitID, ";
			sCmd += "PatientID, ";
			sCmd += "CaseID, ";
			sCmd += "VisitDate, ";
			sCmd += "PatientCode, ";
			sCmd += "ProviderID, ";
			sCmd += "DateOfIllness";
			sCmd += ") VALUES (";
			sCmd += "#ID#, ";
			sCmd += nPatientID.ToString() + ", ";
			sCmd += sCaseID + ", ";
			sCmd += "'" + dtVisit.ToString() + "', ";
			sCmd += "'" + sCode.Replace("'", "''") + "', ";
			sCmd += sProvider + ", ";
			sCmd += "'" + sAccident + "'";
			sCmd += ")";

			// #ID# stays in the statement for ExecuteInsertCommand, whose result becomes the new
			// VisitID.
			int nVisitID = ExecuteInsertCommand(sCmd, "VisitID", "Visits");
			CurrentPatient = nPatientID;
			CurrentVisit = nVisitID;
			return CurrentVisit;
		}
		internal int GetLatestVisit()
		{
			// Returns the highest VisitID for CurrentPatient, or -1 when there is none.
			string sCmd = "SELECT TOP 1 VisitID FROM Visits WHERE PatientID=" + CurrentPatient.ToString() + " ORDER BY VisitID Desc";
			string sRetVal = GetDataRow(sCmd);
			DataReaderClass.DataReader reader = new DataReaderClass.DataReader(sRetVal);
			if (reader.ReadLine() != null)
			{
				return Convert.ToInt32(reader["VisitID"]);
			}
			return -1;
		}
		/// <summary>
		/// OpenDatabase() always connects to localhost and runs the backup step again.
		/// </summary>
		internal void SetServer()
		{
			SqlServer.Close();
			OpenDatabase();
		}
		internal void ResetWindowPositions()
		{
			// This is the same key prefix that StoreWindowPosition and RestoreWindowPosition put
			// before each form's name.
			DeleteUserVariable("WindowsPosition:");
		}

		public bool OpenDatabase()
		{
			return OpenDatabase(false);
		}
		/// <summary>
		/// Connects to local SQLEXPRESS with Windows authentication and selects ClientData,
		/// creating it and reconnecting if USE fails. It then runs, in order, InitDatabase, the
		/// backup (skipped on request or for a new database), the certificate steps, the column
		/// cache and the user variables. It returns false if the first connect fails, if
		/// InitDatabase fails, or if the reconnect after creation fails (with bRestart set).
		/// </summary>
		public bool OpenDatabase(bool bSkipBackup)
		{
			DatabaseOpen = GetConnection(ref dcSqlServer, new string[] { "localhost" }, "");
			bool DatabaseReturn = DatabaseOpen;
			if (DatabaseOpen)
			{
				try
				{
					// check for and open a DB if it exists
					string sCmd = "Use ClientData";
					SqlCommand DBextantRes = new SqlCommand(sCmd, SqlServer);
					DBextantRes.CommandTimeout = 180;
					DBextantRes.ExecuteNonQuery();
				} catch (Exception)
				{
					// it doesn't so make a new one
					SqlCommand CreateDB = new SqlCommand("CREATE DATABASE ClientData;", dcSqlServer);
					CreateDB.ExecuteNonQuery();
					dcSqlServer.Close();
					// and retry the connection
					DatabaseOpen = GetConnection(ref dcSqlServer, new string[] { "localhost" }, "");
					if (!DatabaseOpen)
					{
						System.Windows.Forms.MessageBox.Show("Database Created but this system requires a manual restart. Please restart WonderDoc.");
						bRestart = true;
						return false;
					}
					string sCmd1 = "Use ClientData";
					SqlCommand DBUse = new SqlCommand(sCmd1, SqlServer);
					DBUse.CommandTimeout = 180;
					DBUse.ExecuteNonQuery();
					bSkipBackup = true; // no point in backing up a new database
				}

				if (!InitDatabase())
				{
					return false;
				}

				if (!bSkipBackup)
				{
					BackupDatabase();
				}

				CheckCertificate(false);
				SelectCertificate();


				LoadTableFields();
				LoadUserVariables();
			}
			return DatabaseReturn;
		}
		/// <summary>
		/// Tokens of the form "|id," set by LoadPhysicalElements; ExamControls ID 42 gives "|42,".
		/// </summary>
		internal string searchHeight { get; set; }
		internal string searchWeight { get; set;}
		internal string searchBPSys { get; set;}
		internal string searchBPDia { get; set;}
		internal string searchBPSysStanding { get; set;}
		internal string searchBPDiaStanding { get; set;}
		/// <summary>
		/// Each ItemKey is matched with LIKE, where every underscore matches any one character;
		/// when no row matches, the token gets a fixed fallback ID.
		/// </summary>
		private void LoadPhysicalElements()
		{
			string sCmd = "SELECT ExamControlsID FROM ExamControls WHERE ItemKey LIKE 'tabPhysical_Vital Signs_Height:'";
			string sResult = GetDataRow(sCmd);
			DataReaderClass.DataReader reader = new DataReaderClass.DataReader(sResult);
			if (reader.ReadLine() != null)
			{
				searchHeight = "|" + reader["ExamControlsID"] + ",";
			}
			else
			{
				searchHeight = "|1,";
			}
			sCmd = "SELECT ExamControlsID FROM ExamControls WHERE ItemKey LIKE 'tabPhysical_Vital Signs_Weight:'";
			sResult = GetDataRow(sCmd);
			reader = new DataReaderClass.DataReader(sResult);
			if (reader.ReadLine() != null)
			{
				searchWeight = "|" + reader["ExamControlsID"] + ",";
			}
			else
			{
				searchWeight = "|2,";
			}
			sCmd = "SELECT ExamControlsID FROM ExamControls WHERE ItemKey LIKE 'tabPhysical_Vital Signs_Blood Pressure: Seated'";
			sResult = GetDataRow(sCmd);
			reader = new DataReaderClass.DataReader(sResult);
			if (reader.ReadLine() != null)
			{
				searchBPSys = "|" + reader["ExamControlsID"] + ",";
			}
			else
			{
				searchBPSys = "|3,";
			}
			sCmd = "SELECT ExamControlsID FROM ExamControls WHERE ItemKey LIKE 'tabPhysical_Vital Signs_Blood Pressure: SeatedOver'";
			sResult = GetDataRow(sCmd);
			reader = new DataReaderClass.DataReader(sResult);
			if (reader.ReadLine() != null)
			{
				searchBPDia = "|" + reader["ExamControlsID"] + ",";
			}
			else
			{
				searchBPDia = "|4,";
			}
			sCmd = "SELECT ExamControlsID FROM ExamControls WHERE ItemKey LIKE 'tabPhysical_Vital Signs_Standing'";
			sResult = GetDataRow(sCmd);
			reader = new DataReaderClass.DataReader(sResult);
			if (reader.ReadLine() != null)
			{
				searchBPSysStanding = "|" + reader["ExamControlsID"] + ",";
			}
			else
			{
				searchBPSysStanding = "|5,";
			}
			sCmd = "SELECT ExamControlsID FROM ExamControls WHERE ItemKey LIKE 'tabPhysical_Vital Signs_StandingOver'";
			sResult = GetDataRow(sCmd);
			reader = new DataReaderClass.DataReader(sResult);
			if (reader.ReadLine() != null)
			{
				searchBPDiaStanding = "|" + reader["ExamControlsID"] + ",";
			}
			else
			{
				searchBPDiaStanding = "|6,";
			}
		}

		/// <summary>
		/// Host, instance, user and password come from sComputer. One part means host on
		/// SQLEXPRESS. Two parts add an instance. Three parts are host, user and password on
		/// SQLEXPRESS. Four parts are host, instance, user and password. Any other count returns
		/// false without trying. Timeout and database are added only for a non-empty sDatabase, and
		/// server is replaced before Open, so a failed open leaves the new unopened connection.
		/// </summary>
		internal bool GetConnection(ref SqlConnection server, string[] sComputer, string sDatabase)
		{
			bool Database = false;
			if (sComputer.Length == 1)
			{
				try
				{
					string sClient = "server=" + sComputer[0] + "\\SQLEXPRESS;Integrated Security=SSPI;";
					if (sDatabase.Length > 0)
					{
						sClient += "Connect Timeout=180;database=" + sDatabase + ";";
					}
					server = new SqlConnection(sClient);
					server.Open();
					Database = true;
				} catch (Exception Exc)
				{
					// Don't bother telling the user if no client db is found in their local machine scan.
					if (sComputer[0].ToLower() != System.Windows.Forms.SystemInformation.ComputerName.ToLower())
					{
						System.Windows.Forms.MessageBox.Show("1 - Remote computer not found or No client database found on remote computer." + Exc.Message);
					}
				}
			}
			else if (sComputer.Length == 2)
			{
				try
				{
					// Connect using alternate computer\service
					string sClient = "server=" + sComputer[0] + "\\" + sComputer[1] + ";Integrated Security=SSPI;";
					if (sDatabase.Length > 0)
					{
						sClient += "Connect Timeout=180;database=" + sDatabase + ";";
					}
					server = new SqlConnection(sClient);
					server.Open();
					Database = true;
				} catch (Exception Exc)
				{
					// Don't bother telling the user if no client db is found in their local machine scan.
					if (sComputer[0].ToLower() != System.Windows.Forms.SystemInformation.ComputerName.ToLower())
					{
						System.Windows.Forms.MessageBox.Show("2 - Remote computer not found or No client database found on remote computer. " + Exc.Message);
					}
				}
			}
			else if (sComputer.Length == 3)
			{
				try
				{
					// Connect using different username/password
					string sClient = "server=" + sComputer[0] + "\\SQLEXPRESS;User ID=" 
						+ sComputer[1] + ";password=" + sComputer[2] + ";";
					if (sDatabase.Length > 0)
					{
						sClient += "Connect Timeout=180;database=" + sDatabase + ";";
					}
					server = new SqlConnection(sClient);
					server.Open();
					Database = true;
				} catch (Exception Exc)
				{
					// Don't bother telling the user if no client db is found in their local machine scan.
					if (sComputer[0].ToLower() != System.Windows.Forms.SystemInformation.ComputerName.ToLower())
					{
						System.Windows.Forms.MessageBox.Show("3 - Remote computer not found or No client database found on remote computer. " + Exc.Message);
					}
				}
			}
			else if (sComputer.Length == 4)
			{
				try
				{
					// Connect using alternate computer\service and username/password
					string sClient = "server=" + sComputer[0] + "\\" + sComputer[1]
						+ ";User ID=" + sComputer[2] + ";password=" + sComputer[3] + ";";
					if (sDatabase.Length > 0)
					{
						sClient += "Connect Timeout=180;database=" + sDatabase + ";";
					}
					server = new SqlConnection(sClient);
					server.Open();
					Database = true;
				} catch (Exception Exc)
				{
					// Unlike the shorter forms, a four-part failure is reported even for this
					// machine's own name.
					System.Windows.Forms.MessageBox.Show("4 - Remote computer not found or No client database found on remote computer. " + Exc.Message);
				}
			}
			return Database;
		}

		/// <summary>
		/// Maps each user table (sysobjects xtype 'U') to its column names, and "+column|table+" to
		/// a ColumnType. The loop body runs twice whether or not the first pass succeeds; a failed
		/// pass closes any open reader and waits one second.
		/// </summary>
		private void LoadTableFields()
		{
			int iRetryCounter = 0;
			while (iRetryCounter++ < 2)
			{ 
				SqlDataReader reader = null;
				try
				{
					// Clearing at the start of each pass keeps the second pass from hitting
					// duplicate keys or keeping a failed pass's partial data.
					lTableFieldLengths.Clear();
					lTableFields.Clear();
					string sCmd = "SELECT name FROM dbo.sysobjects WHERE xtype = 'U' ";
					SqlCommand cmd = new SqlCommand(sCmd, SqlServer);
					reader = cmd.ExecuteReader();
					List<string> tables = new List<string>();
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							tables.Add(reader.GetString(0));
						}
					}
					reader.Close();

					for (int i = 0; i < tables.Count; i++)
					{
						// The rows are never read; the query only gives GetSchemaTable the column
						// list.
						cmd = new SqlCommand("SELECT TOP 2 * FROM " + tables[i], SqlServer);
						reader = cmd.ExecuteReader();
						System.Data.DataTable dt = reader.GetSchemaTable();
						List<string> fields = new List<string>();
						for (int j = 0; j < dt.Rows.Count; j++)
						{
							string sFieldName = dt.Rows[j]["ColumnName"].ToString();
							string sTypeName = dt.Rows[j]["DataTypeName"].ToString();
							string sTypeSize = dt.Rows[j]["ColumnSize"].ToString();
							fields.Add(sFieldName);
							lTableFieldLengths.Add("+" + sFieldName + "|" + tables[i] + "+", new ColumnType(sFieldName, sTypeName, sTypeSize));
						}
						reader.Close();
						lTableFields.Add(tables[i], fields);
					}
				} catch
				{
					if (reader != null && !reader.IsClosed)
					{
						reader.Close();
					}
					System.Threading.Thread.Sleep(1000);
				}
			}
		}
		public void CloseDatabase()
		{
			dcSqlServer.Close();
		}

		public void CloseImageDatabase()
		{
			foreach (SqlConnection cImageServer in dcSqlServerImages.Values)
			{
				cImageServer.Close();
			}
			dcSqlServerMaster.Close();
			dcSqlServerImages.Clear();
		}

	}
}
