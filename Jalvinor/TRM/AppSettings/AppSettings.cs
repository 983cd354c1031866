using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Jalvinor.CF;

namespace Jalvinor.TRM.AppSettings
{
	/// <summary>
	/// The application's persisted settings: a Key/Value table saved as XML in FileName after each change.
	/// </summary>
	public static class SettingsBase
	{
		public const string SettingsTableName = "TRMRegistry";
		private static string msFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Jalvinor", "TRM", "Settings.xml");
		private static DataTable mTable;

		/// <summary>The settings file; setting it reloads the settings from there.</summary>
		public static string FileName
		{
			get { return msFileName; }
			set { msFileName = value; mTable = null; }
		}

		private static DataTable Table
		{
			get
			{
				if (mTable == null)
				{
					mTable = new DataTable(SettingsTableName);
					mTable.Columns.Add("Key", typeof(string));
					mTable.Columns.Add("Value", typeof(string));
					mTable.PrimaryKey = new DataColumn[] { mTable.Columns["Key"] };
					if (File.Exists(msFileName))
						mTable.ReadXml(msFileName);
				}
				return mTable;
			}
		}

		public static string GetItem(string sKey)
		{
			return GetItem(sKey, string.Empty);
		}

		public static string GetItem(string sKey, string sDefault)
		{
			DataRow row = Table.Rows.Find(sKey);
			return row != null ? row["Value"].ToString() : sDefault;
		}

		public static void SetItem(string sKey, string sValue)
		{
			DataRow row = Table.Rows.Find(sKey);
			if (row == null)
				Table.Rows.Add(sKey, sValue);
			else
				row["Value"] = sValue;
			Directory.CreateDirectory(Path.GetDirectoryName(msFileName));
			Table.WriteXml(msFileName, XmlWriteMode.WriteSchema);
		}
	}

	/// <summary>
	/// The report settings kept in SettingsBase, and the traces read so far.
	/// </summary>
	public static class TRMRegistry
	{
		private static Dictionary<string, object> mCachedItems = new Dictionary<string, object>();

		/// <summary>Folder of the report templates; by default Templates beside the program.</summary>
		public static string TemplatePath
		{
			get { return SettingsBase.GetItem("TemplatePath", Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Templates")); }
			set { SettingsBase.SetItem("TemplatePath", value); }
		}

		/// <summary>Templates translated for the program's language, in a subfolder named by the culture.</summary>
		public static string ProgramCultureTemplatePath
		{
			get { return Path.Combine(TemplatePath, Thread.CurrentThread.CurrentUICulture.Name); }
		}

		/// <summary>Templates translated for the report language (setting ReportCulture), else the program's.</summary>
		public static string ReportCultureTemplatePath
		{
			get { return Path.Combine(TemplatePath, SettingsBase.GetItem("ReportCulture", Thread.CurrentThread.CurrentUICulture.Name)); }
		}

		public static DistanceUnitTypes DistanceUnits
		{
			get { return (DistanceUnitTypes)Enum.Parse(typeof(DistanceUnitTypes), SettingsBase.GetItem("DistanceUnits", DistanceUnitTypes.Meters.ToString())); }
			set { SettingsBase.SetItem("DistanceUnits", value.ToString()); }
		}

		/// <summary>Watermark drawn across each page when not empty.</summary>
		public static string BetaVersionTag
		{
			get { return SettingsBase.GetItem("BetaVersionTag"); }
			set { SettingsBase.SetItem("BetaVersionTag", value); }
		}

		public static Dictionary<string, object> CachedItems { get { return mCachedItems; } }

		public static bool IsAvaialableTranslation(string sCulture)
		{
			return sCulture.Length > 0 && Directory.Exists(Path.Combine(TemplatePath, sCulture));
		}
	}
}
