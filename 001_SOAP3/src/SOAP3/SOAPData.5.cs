using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace SOAP3
{
	public partial class SOAPData
	{
        private void InitUsers()
        {
            try
            {
                if (!sTables.Contains("Users"))
                {
                    string sFields = "(ID int IDENTITY(1,1), UserID int, UserName varchar(256), Password varchar(256), Permissions varchar(2048), Deleted bit, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Users " + sFields, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Users"))
                {
                    da.Add("Users", new SqlDataAdapter("select * from Users;", dcSqlServer));
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Users"]);
                da["Users"].InsertCommand = cb.GetInsertCommand();
                da["Users"].UpdateCommand = cb.GetUpdateCommand();
                da["Users"].DeleteCommand = cb.GetDeleteCommand();
                da["Users"].AcceptChangesDuringUpdate = true;

            }
            catch { }
        }

        private void InitImages()
        {
            try
            {
                if (!sTables.Contains("Images"))
                {
                    string sFields = "(ID int IDENTITY(1,1), PatientID int, VisitID int, ScanDate datetime, Type int, DocType text, Description varchar(2048), ImageNotes varchar(2048), ImageID int, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Images " + sFields, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Images"))
                {
                    da.Add("Images", new SqlDataAdapter("select * from Images;", dcSqlServer));
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Images"]);
                da["Images"].InsertCommand = cb.GetInsertCommand();
                da["Images"].UpdateCommand = cb.GetUpdateCommand();
                da["Images"].DeleteCommand = cb.GetDeleteCommand();
                da["Images"].AcceptChangesDuringUpdate = true;

            }
            catch (Exception) { }
        }

        private void InitEmergencyAccess()
        {
            try
            {
                if (!sTables.Contains("EmergencyAccess"))
                {
                    string sFields = "(ID int IDENTITY(1,1), Active bit, UserID int, ProviderID int, GrantedBy int, GrantedAt datetime, ValidUntil datetime, Permissions varchar(2048), PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE EmergencyAccess " + sFields, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("EmergencyAccess"))
                {
                    da.Add("EmergencyAccess", new SqlDataAdapter("select * from EmergencyAccess;", dcSqlServer));
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["EmergencyAccess"]);
                da["EmergencyAccess"].InsertCommand = cb.GetInsertCommand();
                da["EmergencyAccess"].UpdateCommand = cb.GetUpdateCommand();
                da["EmergencyAccess"].DeleteCommand = cb.GetDeleteCommand();
                da["EmergencyAccess"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception) { }
        }

        private void InitUserVariables()
        {
            try
            {
                if (!sTables.Contains("UserVariables"))
                {
                    string sFields = "(ID int IDENTITY(1,1), MachineID varchar(256), Parameter varchar(64), Value varchar(max), PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE UserVariables " + sFields, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("UserVariables"))
                {
                    da.Add("UserVariables", new SqlDataAdapter("select * from UserVariables;", dcSqlServer));
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["UserVariables"]);
                da["UserVariables"].InsertCommand = cb.GetInsertCommand();
                da["UserVariables"].UpdateCommand = cb.GetUpdateCommand();
                da["UserVariables"].DeleteCommand = cb.GetDeleteCommand();
                da["UserVariables"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception) { }
        }

        private void InitLanguageCodes()
        {
            try
            {
                if (!sTables.Contains("LanguageCodes"))
                {
                    string sFields = "(ID int IDENTITY(1,1), Code text, Description text, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE LanguageCodes " + sFields, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("LanguageCodes"))
                {
                    da.Add("LanguageCodes", new SqlDataAdapter("select * from LanguageCodes;", dcSqlServer));
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["LanguageCodes"]);
                da["LanguageCodes"].InsertCommand = cb.GetInsertCommand();
                da["LanguageCodes"].UpdateCommand = cb.GetUpdateCommand();
                da["LanguageCodes"].DeleteCommand = cb.GetDeleteCommand();
                da["LanguageCodes"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception) { }
        }

        private void InitMedsAndAllergies()
        {
            try
            {
                if (!sTables.Contains("CurrentMedsAndAllergies"))
                {
                    string sFields = "(ID int IDENTITY(1,1), PatientID int, VisitID int, Code text, RXCUI text, Description text, Added datetime, Started datetime, Discontinued datetime, Notes varchar(2048), Active bit, Medication bit, MedOrder bit, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE CurrentMedsAndAllergies " + sFields, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("CurrentMedsAndAllergies"))
                {
                    da.Add("CurrentMedsAndAllergies", new SqlDataAdapter("select * from CurrentMedsAndAllergies;", dcSqlServer));
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["CurrentMedsAndAllergies"]);
                da["CurrentMedsAndAllergies"].InsertCommand = cb.GetInsertCommand();
                da["CurrentMedsAndAllergies"].UpdateCommand = cb.GetUpdateCommand();
                da["CurrentMedsAndAllergies"].DeleteCommand = cb.GetDeleteCommand();
                da["CurrentMedsAndAllergies"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception) { }
        }

        private void InitProblems()
        {
            try
            {
                if (!sTables.Contains("CurrentProblems"))
                {
                    string sFields = "(ID int IDENTITY(1,1), PatientID int, VisitID int, Code text, Description text, Added datetime, Started datetime, Discontinued datetime, Notes varchar(2048), Active bit, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE CurrentProblems " + sFields, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("CurrentProblems"))
                {
                    da.Add("CurrentProblems", new SqlDataAdapter("select * from CurrentProblems;", dcSqlServer));
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["CurrentProblems"]);
                da["CurrentProblems"].InsertCommand = cb.GetInsertCommand();
                da["CurrentProblems"].UpdateCommand = cb.GetUpdateCommand();
                da["CurrentProblems"].DeleteCommand = cb.GetDeleteCommand();
                da["CurrentProblems"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception) { }
        }

        private void InitAutoAlerts()
        {
            try
            {
                if (!sTables.Contains("AutoAlerts"))
                {
                    string sFields = "(ID int IDENTITY(1,1), Title text, Description text, Interval int, Frequency int, Criteria text, CDS int, Extended int, Reference varchar(256), Author text, Biblio text, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE AutoAlerts " + sFields, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("AutoAlerts"))
                {
                    da.Add("AutoAlerts", new SqlDataAdapter("select * from AutoAlerts;", dcSqlServer));
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["AutoAlerts"]);
                da["AutoAlerts"].InsertCommand = cb.GetInsertCommand();
                da["AutoAlerts"].UpdateCommand = cb.GetUpdateCommand();
                da["AutoAlerts"].DeleteCommand = cb.GetDeleteCommand();
                da["AutoAlerts"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception) { }
        }

        private void InitMeaningfulUse()
        {
            try
            {
                if (!sTables.Contains("MeaningfulUse"))
                {
                    string sFields = "(ID int IDENTITY(1,1), PatientID int, Description text, Criteria text, PerformedOn datetime, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE MeaningfulUse " + sFields, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("MeaningfulUse"))
                {
                    da.Add("MeaningfulUse", new SqlDataAdapter("select * from MeaningfulUse;", dcSqlServer));
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["MeaningfulUse"]);
                da["MeaningfulUse"].InsertCommand = cb.GetInsertCommand();
                da["MeaningfulUse"].UpdateCommand = cb.GetUpdateCommand();
                da["MeaningfulUse"].DeleteCommand = cb.GetDeleteCommand();
                da["MeaningfulUse"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception) { }
        }

        private void InitInfoButton()
        {
            try
            {
                if (!sTables.Contains("InfoButton"))
                {
                    string sFields = "(ID int IDENTITY(1,1), Description text, Criteria text, URL text, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE InfoButton " + sFields, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("InfoButton"))
                {
                    da.Add("InfoButton", new SqlDataAdapter("select * from InfoButton;", dcSqlServer));
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["InfoButton"]);
                da["InfoButton"].InsertCommand = cb.GetInsertCommand();
                da["InfoButton"].UpdateCommand = cb.GetUpdateCommand();
                da["InfoButton"].DeleteCommand = cb.GetDeleteCommand();
                da["InfoButton"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception) { }
        }

        private void InitQuestionnairs()
        {
            try
            {
                if (!sTables.Contains("Questionnairs"))
                {
                    string sFields = "(ID int IDENTITY(1,1), QuestionnairID text, VisitID int, PatientID int, Score int, Selections text, PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Questionnairs " + sFields, dcSqlServer);
                    cmd.ExecuteNonQuery();
                }
                if (!da.ContainsKey("Questionnairs"))
                {
                    da.Add("Questionnairs", new SqlDataAdapter("select * from Questionnairs;", dcSqlServer));
                }
                SqlCommandBuilder cb = new SqlCommandBuilder(da["Questionnairs"]);
                da["Questionnairs"].InsertCommand = cb.GetInsertCommand();
                da["Questionnairs"].UpdateCommand = cb.GetUpdateCommand();
                da["Questionnairs"].DeleteCommand = cb.GetDeleteCommand();
                da["Questionnairs"].AcceptChangesDuringUpdate = true;
            }
            catch (Exception) { }
        }

        #region User Variables

        internal void ClearUserVariables()
        {
            lVariables.Clear();
        }

        internal void LoadUserVariables()
        {
            lVariables.Clear();
            string sSQL = "SELECT * FROM UserVariables WHERE (MachineID is null OR Len(MachineID)=0 OR MachineID LIKE '" + CheckMachineID() + "')";
            string sData = GetDataRow(sSQL);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sData);

            while (dr.ReadLine() != null)
            {
                SetUserVariable(dr["ID"], dr["Parameter"], dr["Value"], false);
            }
        }

        internal void SetUserVariable(string sKey, int nValue)
        {
            SetUserVariable(string.Empty, sKey, nValue.ToString(), false);
            UpdateUserVariables();
        }

        internal void SetUserVariable(string sKey, double dValue)
        {
            SetUserVariable(string.Empty, sKey, dValue.ToString(), false);
            UpdateUserVariables();
        }

        internal void SetUserVariable(string sKey, bool bValue)
        {
            SetUserVariable(string.Empty, sKey, bValue.ToString(), false);
            UpdateUserVariables();
        }

        internal void SetUserVariable(string sKey, bool? nbValue)
        {
            SetUserVariable(string.Empty, sKey, (nbValue ?? false).ToString(), false);
            UpdateUserVariables();
        }

        internal void SetUserVariable(string sKey, string sValue)
        {
            SetUserVariable(string.Empty, sKey, sValue, false);
            UpdateUserVariables();
        }

        internal void SetUserVariable(string sID, string sKey, string sValue, bool bPracticeWide)
        {
            if (lVariables.ContainsKey(sKey))
            {
                lVariables[sKey].Value = sValue;
                return;
            }
            lVariables.Add(sKey, new UserVariable(sID, sValue, bPracticeWide));
        }

        private string GetUserVariable(string sKey)
        {
            if (lVariables.ContainsKey(sKey))
            {
                return lVariables[sKey].Value;
            }
            return string.Empty;
        }

        internal T GetUserVariable<T>(string sKey)
        {
            return GetUserVariable<T>(sKey, default(T));
        }

        internal T GetUserVariable<T>(string sKey, T defValue)
        {
            string sValue = GetUserVariable(sKey);
            object oRet = defValue;
            if (oRet == null)
                oRet = sValue;

            if (sValue.Length > 0)
            {
                try
                {
                    if (oRet is int || oRet is Int32)
                    {
                        oRet = Convert.ToInt32(sValue);
                    }
                    else if (oRet is long || oRet is Int64)
                    {
                        oRet = Convert.ToInt64(sValue);
                    }
                    else if (oRet is double || oRet is Double)
                    {
                        oRet = Convert.ToDouble(sValue);
                    }
                    else if (oRet is bool || oRet is Boolean)
                    {
                        oRet = Convert.ToBoolean(sValue);
                    }
                    else if (oRet is string || oRet == null)
                    {
                        oRet = sValue;
                    }
                }
                catch
                { }
            }
            return (T)oRet;
        }

        internal void UpdateUserVariables()
        {
            foreach (string sKey in lVariables.Keys)
            {
                try
                {
                    UserVariable uv = lVariables[sKey];

                    // Only machine-specific entries are deleted, so practice-wide settings are kept
                    if (uv.PracticeWide)
                    {
                        ExecuteDataCommand("DELETE FROM UserVariables WHERE Parameter LIKE '" + sKey + "' AND len(MachineID)>0");
                    }
                    if (uv.ID.Length == 0)
                    {
                        string sCheckKey = "";
                        if (sKey == "ProcessInfo" || uv.PracticeWide)
                        {
                            sCheckKey = "SELECT ID FROM UserVariables WHERE Parameter LIKE '" + sKey + "'";
                        }
                        else
                        {
                            sCheckKey = "SELECT ID FROM UserVariables WHERE MachineID LIKE '" + CheckMachineID() + "' AND Parameter LIKE '" + sKey + "'";
                        }

                        string sData = GetDataRow(sCheckKey);
                        DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sData);

                        if (dr.ReadLine() == null)
                        {
                            if (sKey == "ProcessInfo" || uv.PracticeWide)
                            {
                                ExecuteDataCommand(string.Format("INSERT INTO UserVariables (Parameter, Value) VALUES ('{0}','{1}')",
                                   sKey, ProcessStringForSQL(uv.Value)));

                                uv.ID = UpdateID("UserVariables", "Parameter", string.Format("'{0}'", sKey, uv.Value));
                            }
                            else
                            {
                                ExecuteDataCommand(string.Format("INSERT INTO UserVariables (MachineID, Parameter, Value) VALUES ('{0}','{1}','{2}')",
                                    CheckMachineID(),
                                    sKey, ProcessStringForSQL(uv.Value)));

                                uv.ID = UpdateID("UserVariables", "MachineID, Parameter, Value", string.Format("'{0}','{1}','{2}'",
                                    CheckMachineID(),
                                    sKey, ProcessStringForSQL(uv.Value)));
                            }
                        }
                        else
                        {
                            ExecuteDataCommand("UPDATE UserVariables SET Value='" + ProcessStringForSQL(uv.Value) + "' WHERE ID=" + dr["ID"]);
                        }
                    }
                    else
                    {
                        ExecuteDataCommand("UPDATE UserVariables SET Value='" + ProcessStringForSQL(uv.Value) + "' WHERE ID=" + uv.ID);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("UpdateUserVariable Exception: " + ex.Message);
                }
            }
        }

        internal void DeleteUserVariable(string sDelete)
        {
            List<string> lKeys = new List<string>();
            foreach (string sKey in lVariables.Keys)
            {
                if (sKey.StartsWith(sDelete))
                    lKeys.Add(sKey);
            }
            foreach (string sKey in lKeys)
            {
                string sID = lVariables[sKey].ID;
                lVariables.Remove(sKey);
                ExecuteDataCommand("DELETE UserVariables WHERE ID=" + sID);
            }
        }

        private string UpdateID(string sTable, string sParameters, string sValues)
        {
            string[] dlist = sParameters.Split(",".ToCharArray());
            string[] vlist = sValues.Split(",".ToCharArray());
            string sFilter = string.Empty;

            for (int j = 0; j < dlist.Length; j++)
            {
                if (sFilter.Length > 0)
                    sFilter += " AND ";

                sFilter += dlist[j];

                if (vlist[j].StartsWith("'"))
                    sFilter += " LIKE ";
                else
                    sFilter += "=";

                sFilter += vlist[j];

                if (vlist[j].StartsWith("'") && !vlist[j].EndsWith("'"))
                    sFilter += "%'";
            }

            string sCheckKey = "SELECT ID FROM " + sTable + " WHERE " + sFilter;
            string sData = GetDataRow(sCheckKey);
            DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sData);

            if (dr.ReadLine() != null)
            {
                return dr["ID"];
            }
            return string.Empty;
        }

        #endregion

        private void CreateImageDatabase(string sDatabase)
        {
            int nTries = 0;
            while (nTries++ < 2)
            {
                try
                {
                    SqlCommand cmd = new SqlCommand("CREATE DATABASE " + sDatabase + ";", dcSqlServerMaster);
                    cmd.ExecuteNonQuery();

                    string[] sConn = GetComputerName().Split("|".ToCharArray());
                    mnCurrentDatabase = Convert.ToInt32(sDatabase.Substring("ClientImages".Length));
                    lImageDatabases.Add(sDatabase);
                    SqlConnection Conn = null;
                    if (GetConnection(ref Conn, sConn, sDatabase))
                    {
                        dcSqlServerImages.Add(mnCurrentDatabase, Conn);

                        string sFields = "(ID int IDENTITY(1,1), ImageID int, IndexID int, Blob varchar(MAX), PRIMARY KEY (ID))";
                        cmd = new SqlCommand("CREATE TABLE Blobs " + sFields, SqlServerImages);
                        cmd.ExecuteNonQuery();
                        SqlDataAdapter da = new SqlDataAdapter("select * from Blobs;", SqlServerImages);
                        SqlCommandBuilder cb = new SqlCommandBuilder(da);
                        da.InsertCommand = cb.GetInsertCommand();
                        da.UpdateCommand = cb.GetUpdateCommand();
                        da.DeleteCommand = cb.GetDeleteCommand();
                        da.AcceptChangesDuringUpdate = true;

                        sFields = "(ID int IDENTITY(1,1), CurrentVer varchar(MAX), PRIMARY KEY (ID))";
                        cmd = new SqlCommand("CREATE TABLE Version " + sFields, SqlServerImages);
                        cmd.ExecuteNonQuery();
                        da = new SqlDataAdapter("select * from Version;", SqlServerImages);
                        cb = new SqlCommandBuilder(da);
                        da.InsertCommand = cb.GetInsertCommand();
                        da.UpdateCommand = cb.GetUpdateCommand();
                        da.DeleteCommand = cb.GetDeleteCommand();
                        da.AcceptChangesDuringUpdate = true;
                    }
                    break;
                }
                catch
                {
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }

        private void InitImageDatabase(int nID)
        {
            int nTries = 0;
            while (nTries++ < 2 && SqlServerImages != null)
            {
                try
                {
                    string sFields = "(ID int IDENTITY(1,1), ImageID int, IndexID int, Blob varchar(MAX), PRIMARY KEY (ID))";
                    SqlCommand cmd = new SqlCommand("CREATE TABLE Blobs " + sFields, SqlServerImages);
                    cmd.ExecuteNonQuery();
                    SqlDataAdapter da = new SqlDataAdapter("select * from Blobs;", SqlServerImages);
                    SqlCommandBuilder cb = new SqlCommandBuilder(da);
                    da.InsertCommand = cb.GetInsertCommand();
                    da.UpdateCommand = cb.GetUpdateCommand();
                    da.DeleteCommand = cb.GetDeleteCommand();
                    da.AcceptChangesDuringUpdate = true;

                    sFields = "(ID int IDENTITY(1,1), CurrentVer varchar(MAX), PRIMARY KEY (ID))";
                    cmd = new SqlCommand("CREATE TABLE Version " + sFields, SqlServerImages);
                    cmd.ExecuteNonQuery();
                    da = new SqlDataAdapter("select * from Version;", SqlServerImages);
                    cb = new SqlCommandBuilder(da);
                    da.InsertCommand = cb.GetInsertCommand();
                    da.UpdateCommand = cb.GetUpdateCommand();
                    da.DeleteCommand = cb.GetDeleteCommand();
                    da.AcceptChangesDuringUpdate = true;

                    break;
                }
                catch
                {
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }

        private void OldInitImageDatabase()
        {
        }

        private void ClearDatabase(List<string> sDelete)
        {
            if (sDelete == null || sDelete.Count==0)
                sDelete = new List<string>(da.Keys);

            foreach (string sTable in sDelete)
            {
                ClearTable(sTable);
            }
            bInitialized = false;
            InitDatabase();

            SelectCertificate();
            SelectImageCertificate();
        }

        public void ClearTable(string sTable)
        {
            if (sTables.Contains(sTable) || da.ContainsKey(sTable))
            {
                ExecuteDataCommand("DROP TABLE " + sTable);
                if (da.ContainsKey(sTable))
                    da.Remove(sTable);
                if (sTables.Contains(sTable))
                    sTables.Remove(sTable);
            }
        }

        private void LoadLegacyDatabase(string sFileName)
        {
            if (File.Exists(sFileName))
            {
                ClearDatabase(null);
                sReload = sFileName;
                DataSet dataSet = new DataSet();
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(sFileName, settings))
                {
                    dataSet.ReadXml(reader);
                }
                foreach(DataTable dataTable in dataSet.Tables)
                {
                    string sTable = dataTable.TableName;
                    if (da.ContainsKey(sTable))
                    {
                        ExecuteDataCommand("DELETE FROM " + sTable);
                        if (sTable == "Version")
                        {
                            string sAdd4 = "INSERT INTO Version (";
                            sAdd4 += "VersionNum, VersionDate";
                            sAdd4 += ") Values (";
                            sAdd4 += "'1.0.0.0', ";
                            sAdd4 += "'" + DateTime.Now.ToString() + "'";
                            sAdd4 += ")";
                            ExecuteInsertCommand(sAdd4, "", "Version");
                        }
                        else
                        {
                            da[sTable].Fill(dataSet, sTable);
                            da[sTable].Update(dataSet, sTable);
                        }
                    }
                }

                ResetIDs("PatientID", "UserNames");
                ResetIDs("VisitID", "Visits");
                ResetIDs("CaseID", "Cases");
                ResetIDs("PaymentID", "Payments");
                ResetIDs("InsuranceID", "Insurance");
                ResetIDs("InsuranceCompanyID", "InsuranceCompany");
                ResetIDs("InsuranceClaimID", "InsuranceClaims");
                ResetIDs("TreatmentID", "Treatment");
                ResetIDs("ProvidersID", "Providers");
                ResetIDs("DiagnosisID", "Diagnosis");
                ResetIDs("ProviderInsuranceID", "ProviderInsurance");
                ResetIDs("OfficeDataID", "OfficeData");


                LoadTableFields();
                CheckVersion();
            }
        }

        private void ResetIDs(string sKey, string sTable)
        {
            try
            {
                string sSQL = "SELECT " + sKey + " FROM " + sTable;
                string sData = GetDataRow(sSQL);
                DataReaderClass.DataReader dr = new DataReaderClass.DataReader(sData);

                while (dr.ReadLine() != null)
                {
                    if (dr[sKey].Length == 0)
                    {
                        ExecuteDataCommand("UPDATE " + sTable + " SET " + sKey + "=" + GetNextID(sKey, sTable));
                    }
                }
            }
            catch { }
        }

        public string BuildSelectString(string sColumns, string sTable)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT ");
            if (sColumns == "*")
            {
                for (int j = 0; j < lTableFields[sTable].Count; j++)
                {
                    string sCol = CheckEncryption(lTableFields[sTable][j].Trim(), sTable);
                    if (sCol.Length > 0)
                    {
                        if (query.Length > "SELECT ".Length)
                            query.Append(", ");
                        query.Append(sCol);
                    }
                }
            }
            else
            {
                List<string> cols = new List<string>(sColumns.Split(",".ToCharArray()));
                for (int j = 0; j < cols.Count; j++)
                {
                    string sCol = CheckEncryption(cols[j].Trim(), sTable);
                    if (sCol.Length > 0)
                    {
                        if (query.Length > "SELECT ".Length)
                            query.Append(", ");
                        query.Append(sCol); 
                    }
                }
            }
            query.Append(" FROM " + sTable);
            return query.ToString();
        }



        internal string BuildImageSelectString(string sColumns, string sTable)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT ");
            if (sColumns == "*")
            {
                for (int j = 0; j < lTableFields[sTable].Count; j++)
                {
                    if (query.Length > "SELECT ".Length)
                        query.Append(", ");
                    query.Append(CheckEncryption(lTableFields[sTable][j].Trim(), sTable));
                }
            }
            else
            {
                List<string> cols = new List<string>(sColumns.Split(",".ToCharArray()));
                for (int j = 0; j < cols.Count; j++)
                {
                    if (query.Length > "SELECT ".Length)
                        query.Append(", ");
                    query.Append(CheckEncryption(cols[j].Trim(), sTable));
                }
            }
            query.Append(" FROM " + sTable);
            return query.ToString();
        }

        public string BuildInsertString(Dictionary<string, string> dColumns, string sTable)
        {
            StringBuilder cols = new StringBuilder();
            StringBuilder vals = new StringBuilder();

            cols.Append("INSERT INTO ");
            cols.Append(sTable + " (");
            vals.Append(") VALUES (");

            bool first = true;
            foreach (string sKey in dColumns.Keys)
            {
                string sSearch = "+" + sKey.Trim() + "|" + sTable.Trim() + "+";
                ColumnType ct = lTableFieldLengths[sSearch];

                if (!first)
                {
                    cols.Append(", ");
                    vals.Append(", ");
                }
                if (ct.Type == "datetime" && EncryptData(sKey + "|" + sTable))
                    cols.Append("Encrypted");
                cols.Append(sKey);
                if (dColumns[sKey] == "''")
                {
                    vals.Append(dColumns[sKey]);
                }
                else
                {
                    string sVal = CheckInsertDecryption(sKey, sTable, dColumns[sKey]);
                    if (sVal.Length > 0 && sVal != dColumns[sKey])
                    {
                        vals.Append(sVal);
                    }
                    else
                    {
                        if (ct.Type == "varchar" || ct.Type == "datetime" || ct.Type == "bit" || ct.Type == "text")
                            vals.Append("'");
                        if (ct.Type == "int" || ct.Type == "money")
                        {
                            if (dColumns[sKey].Length == 0)
                                vals.Append("null");
                            else
                                vals.Append(dColumns[sKey]);
                        }
                        else
                            vals.Append(dColumns[sKey]);

                        if (ct.Type == "varchar" || ct.Type == "datetime" || ct.Type == "bit" || ct.Type == "text")
                            vals.Append("'");
                    }
                }
                first = false;
            }

            return cols.ToString() + vals.ToString() + ")";
        }


        #region Update Row
        internal string BuildUpdateString(Dictionary<string, string> dColumns, string sTable)
        {
            StringBuilder query = new StringBuilder();

            query.Append("UPDATE ");
            query.Append(sTable);
            query.Append(" SET ");

            // columns
            bool first = true;
            foreach (string sKey in dColumns.Keys)
            {
                if (!first)
                    query.Append(", ");
                first = false;

                string sQ = CheckDecryption(sKey, sTable, dColumns[sKey]);
                query.Append(sQ);
            }

            return query.ToString();
        }
        #endregion
	}
}
