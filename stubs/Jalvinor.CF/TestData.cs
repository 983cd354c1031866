/*
 * Stand-in for the maker's Jalvinor.CF.TestData and Jalvinor.CF.AutoTest.Logic libraries (test file locations,
 * the job/route/cable/fiber hierarchy, power measurements and the pass/fail rules), which can't be had.
 * Only the members TRMPreview calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using Jalvinor.CF.Settings;

namespace Jalvinor.CF.TestData
{
	public enum ThresholdStates { NotSet, NA, NotApplicable, Pass, Marginal, Warning, Fail }
	public enum FiberTypes { Unknown, Singlemode, Multimode, SingleMode = Singlemode, MultiMode = Multimode, SM = Singlemode, MM = Multimode }
	public enum MeasurementType { Value, OPM, ORL, Loss, OLTS, OTDR, Power, WaveLength }
	public enum ATStandardsTypes { OPM, OTDR, LossThreshold, System }
	public enum ATRulesTypes { Standard, Cabling, Application, UserDefined }

	public class FileItem
	{
		public FileItem(string fileName) { FileName = fileName; Type = TreeItem.GetTypeFromFile(fileName); }
		public string FileName { get; set; }
		public ResultsItemType Type { get; set; }
	}

	public class TreeItem
	{
		public string Display { get; set; } = "";
		public string RootFolder { get; set; } = "";
		public ResultsItemType Type { get; set; }
		public int FiberNumber { get; set; }
		/// <summary>1-based index into Files of the highlighted file, 0 for none.</summary>
		public int HighlightedItem { get; set; }
		public List<FileItem> Files { get; } = new List<FileItem>();

		public static ResultsItemType GetTypeFromFile(string fileName)
		{
			if (Directory.Exists(fileName))
			{
				switch (Path.GetExtension(fileName.TrimEnd('/', '\\')).ToLowerInvariant())
				{
					case ".job": return ResultsItemType.Job;
					case ".rte": return ResultsItemType.Route;
					case ".cbl": return ResultsItemType.Cable;
					default: return ResultsItemType.Folder;
				}
			}
			switch (Path.GetExtension(fileName).ToLowerInvariant())
			{
				case ".sor":
					return Jalvinor.CF.IO.OTDR.SOR.SORFormatProvider.ReadFiberType(fileName) == FiberTypes.Multimode
						? ResultsItemType.MultiModeOTDR : ResultsItemType.SingleModeOTDR;
				case ".s13": case ".s15": return ResultsItemType.SingleModeSOR;
				case ".m13": case ".m85": return ResultsItemType.MultiModeSOR;
				case ".opm": return ResultsItemType.OPM;
				case ".bmp": return ResultsItemType.Bitmap;
				case ".jpg": case ".jpeg": case ".png": case ".gif": return ResultsItemType.Image;
				default: return ResultsItemType.None;
			}
		}
	}

	/// <summary>
	/// Where a test file belongs, from its path and name: folders Job.job\Route.rte\Cable.cbl and a name
	/// Site1_Site2_Cable_Fiber_Wavelength (the first site is where the test was taken from).
	/// </summary>
	public class LocationData
	{
		public LocationData() { }

		public LocationData(string fileName)
		{
			FileName = fileName;
			string ext = Path.GetExtension(fileName).ToLowerInvariant();
			IsImage = ext == ".bmp" || ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".gif";
			string[] folders = fileName.Split('/', '\\');
			for (int i = 0; i < folders.Length - 1; i++)
			{
				string f = folders[i], name = Path.GetFileNameWithoutExtension(f);
				if (f.EndsWith(".job", StringComparison.OrdinalIgnoreCase)) Job = name;
				else if (f.EndsWith(".rte", StringComparison.OrdinalIgnoreCase)) Route = name;
				else if (f.EndsWith(".cbl", StringComparison.OrdinalIgnoreCase)) CableID = name;
			}
			RootFolder = Path.GetDirectoryName(fileName) ?? "";
			string[] parts = Path.GetFileNameWithoutExtension(fileName).Split('_');
			if (parts.Length >= 5)
			{
				Loc1 = parts[0];
				Loc2 = parts[1];
				CurrentCableID = parts[2];
				int n;
				if (int.TryParse(parts[parts.Length - 2], out n)) FiberNumber = n;
			}
			string[] ends = Route.Split('_');
			IsAtoZ = ends.Length != 2 || Loc1.Length == 0 || Loc1 == ends[0];
		}

		public string FileName { get; set; } = "";
		public string RootFolder { get; set; } = "";
		public string Job { get; set; } = "";
		public string Route { get; set; } = "";
		public string CableID { get; set; } = "";
		public string CurrentCableID { get; set; } = "";
		public int FiberNumber { get; set; }
		public string Loc1 { get; set; } = "";
		public string Loc2 { get; set; } = "";
		public bool IsAtoZ { get; set; } = true;
		public bool IsImage { get; set; }
		ResultsItemType? type;
		public ResultsItemType Type
		{
			get { return type ?? (type = TreeItem.GetTypeFromFile(FileName)).Value; }
			set { type = value; }
		}
	}

	/// <summary>A list that is also looked up by a key taken from each item.</summary>
	public class KeyedList<T> : List<T>
	{
		readonly Func<T, string> key;
		public KeyedList(Func<T, string> key) { this.key = key; }
		public bool ContainsKey(string k) { return Find(x => key(x) == k) != null; }
		public T this[string k] { get { return Find(x => key(x) == k); } }
	}

	public class JobClass
	{
		public JobClass(string name) { Name = name; }
		public string Name { get; set; }
		public string Key { get { return Name; } }
		public KeyedList<Route> Routes { get; } = new KeyedList<Route>(r => r.Key);
		public RuleList Rules { get; } = new RuleList();
	}

	public class Route
	{
		public Route(string key)
		{
			string[] ends = key.Split(new[] { '_' }, 2);
			End1 = ends[0];
			End2 = ends.Length > 1 ? ends[1] : "";
		}
		public string End1 { get; set; }
		public string End2 { get; set; }
		public string Key { get { return End1 + "_" + End2; } }
		public CableList Cables { get; } = new CableList();
	}

	public class CableList : KeyedList<Cable>
	{
		public CableList() : base(c => c.CableID) { }
		public bool ContainsCableID(string id) { return ContainsKey(id); }
	}

	public class Cable
	{
		public Cable(string id) { CableID = id; }
		public string CableID { get; set; }
		public string Key { get { return CableID; } }
		public FiberList Fibers { get; } = new FiberList();
	}

	public class FiberList : List<Fiber>
	{
		public bool ContainsFiberNumber(int n) { return GetFiber(n) != null; }
		public Fiber GetFiber(int n) { return Find(f => f.FiberNumber == n); }
	}

	public class LengthMeasurement
	{
		public Distance Length { get; set; }
		public bool IsValid { get { return Length != null && Length.Meters > 0; } }
	}

	public class Cord
	{
		public string Name { get; set; } = "";
		public LengthMeasurement LengthMeasurement { get; } = new LengthMeasurement();
	}

	public class TestMethod
	{
		public string Name { get; set; } = "";
		public Dictionary<string, Cord> Cords { get; } = new Dictionary<string, Cord>();
	}

	public class FiberTypeActualInfo
	{
		public Dictionary<int, float> GIRValues { get; } = new Dictionary<int, float>();
	}

	public class Fiber
	{
		public Fiber(int number) { FiberNumber = number; }
		public int FiberNumber { get; set; }
		public string Name { get; set; } = "";
		public FiberTypes FiberType { get; set; }
		public string InstrumentLocation { get; set; } = "";
		public List<string> ContainedFileList { get; } = new List<string>();
		public Distance Length { get { return LengthMeasurement.Length; } }
		public Distance OriginalLength { get; set; }
		public LengthMeasurement LengthMeasurement { get; } = new LengthMeasurement();
		public TestMethod TestMethod { get; } = new TestMethod();
		public FiberTypeActualInfo FiberTypeActualInfo { get; } = new FiberTypeActualInfo();
		/// <summary>Keyed by PowerMeasurement.MakeKey (wavelength and direction).</summary>
		public Dictionary<string, MeasurementBase> Measurements { get; } = new Dictionary<string, MeasurementBase>();

		public SortedList<int, LossData> GetLossLimits(Rule rule) { return rule.GetLossThresholds(this); }
	}

	public class MeasurementBase
	{
		public const double INVALID_READING = double.NaN;
		const double HIGH = 99, LOW = -99;

		public static bool IsValidReading(double v) { return !double.IsNaN(v) && !double.IsInfinity(v) && v > LOW && v < HIGH; }
		public static bool IsHigh(double v) { return !double.IsNaN(v) && v >= HIGH; }
		public static bool IsLow(double v) { return !double.IsNaN(v) && v <= LOW; }
	}

	/// <summary>A power reading and its reference; the loss is Reference - Value.</summary>
	public class PowerMeasurement : MeasurementBase
	{
		public int WaveLength { get; set; }
		public TestDirections Direction { get; set; }
		public double Value { get; set; } = INVALID_READING;
		public double Reference { get; set; } = INVALID_READING;
		public double Loss { get { return Reference - Value; } }
		public ThresholdStates ThresholdState { get; set; }
		/// <summary>Allowed loss minus measured loss, set by Rule.EvaluateThreshold.</summary>
		public double ThresholdDiff { get; set; } = INVALID_READING;

		public static string MakeKey(int waveLength, TestDirections direction)
		{
			bool az = direction == TestDirections.AZ || direction == TestDirections.AtoZ;
			return waveLength.ToString() + (az ? TestDirections.AZ : TestDirections.ZA).ToString();
		}
	}

	public class LossData
	{
		public double Max { get; set; }
		public double Margin { get; set; }
	}

	public class RuleInfo
	{
		public RuleInfo(string key, ATRulesTypes type) { Key = key; RulesType = type; }
		public string Key { get; set; }
		public ATRulesTypes RulesType { get; set; }
		public ATStandardsTypes StandardsType { get; set; }
		public bool IsEditable { get; set; }
	}

	/// <summary>
	/// A pass/fail rule. Loss limit per wavelength: Fixed dB plus PerKm dB times the fibre length;
	/// a reading within Margin dB of the limit is Marginal. An empty FiberType applies to all fibres.
	/// </summary>
	public class Rule
	{
		public string Key { get; set; } = "";
		public string Name { get; set; } = "";
		public string Description { get; set; } = "";
		public bool IsEditable { get; set; }
		public ATStandardsTypes StandardsType { get; set; }
		public FiberTypes FiberType { get; set; }
		public double Margin { get; set; }
		public Distance LengthThreshold { get; set; } = new Distance(DistanceUnitTypes.Meters, float.MaxValue);
		/// <summary>Wavelength to (fixed dB, dB per km).</summary>
		public SortedList<int, double[]> LossThresholds { get; } = new SortedList<int, double[]>();

		public SortedList<int, LossData> GetLossThresholds(Fiber fiber)
		{
			double km = fiber.Length != null ? fiber.Length.Meters / 1000 : 0;
			SortedList<int, LossData> ret = new SortedList<int, LossData>();
			foreach (KeyValuePair<int, double[]> t in LossThresholds)
				ret.Add(t.Key, new LossData { Max = t.Value[0] + t.Value[1] * km, Margin = Margin });
			return ret;
		}

		public ThresholdStates EvaluateThreshold(Fiber fiber, PowerMeasurement pm)
		{
			SortedList<int, LossData> limits = GetLossThresholds(fiber);
			if (!limits.ContainsKey(pm.WaveLength) || !MeasurementBase.IsValidReading(pm.Value) || !MeasurementBase.IsValidReading(pm.Reference))
				return ThresholdStates.NA;
			pm.ThresholdDiff = limits[pm.WaveLength].Max - pm.Loss;
			if (pm.ThresholdDiff < 0) return ThresholdStates.Fail;
			return pm.ThresholdDiff < Margin ? ThresholdStates.Marginal : ThresholdStates.Pass;
		}

		/// <summary>The state of each of the fibre's power measurements, NotApplicable where this rule has no limit.</summary>
		public Dictionary<string, ThresholdStates> CheckAllPowerMeasurements(Fiber fiber)
		{
			Dictionary<string, ThresholdStates> ret = new Dictionary<string, ThresholdStates>();
			foreach (KeyValuePair<string, MeasurementBase> m in fiber.Measurements)
			{
				PowerMeasurement pm = m.Value as PowerMeasurement;
				if (pm == null) continue;
				ThresholdStates s = EvaluateThreshold(fiber, pm);
				ret[m.Key] = s == ThresholdStates.NA ? ThresholdStates.NotApplicable : s;
			}
			return ret;
		}

		/// <summary>Fail if the length or any reading fails, else Pass if any reading passes, else NotSet.</summary>
		public ThresholdStates CheckStatus(Fiber fiber)
		{
			Dictionary<string, ThresholdStates> states = CheckAllPowerMeasurements(fiber);
			if (GetLengthThreshState(fiber) == ThresholdStates.Fail || states.ContainsValue(ThresholdStates.Fail)) return ThresholdStates.Fail;
			return states.ContainsValue(ThresholdStates.Pass) || states.ContainsValue(ThresholdStates.Marginal) ? ThresholdStates.Pass : ThresholdStates.NotSet;
		}

		public ThresholdStates GetLengthThreshState(Fiber fiber)
		{
			if (fiber.Length == null || !fiber.LengthMeasurement.IsValid) return ThresholdStates.NotApplicable;
			return fiber.Length.Meters > LengthThreshold.Meters ? ThresholdStates.Fail : ThresholdStates.Pass;
		}
	}

	public class RuleList : KeyedList<Rule>
	{
		public RuleList() : base(r => r.Key) { }

		public RuleList GetCablingTypes(FiberTypes fiberType)
		{
			RuleList ret = new RuleList();
			ret.AddRange(FindAll(r => r.StandardsType != ATStandardsTypes.System && (r.FiberType == FiberTypes.Unknown || r.FiberType == fiberType)));
			return ret;
		}
	}

	public class InvalidThresholdsException<T> : Exception
	{
		public InvalidThresholdsException(string message, T value) : base(message) { Value = value; }
		public T Value { get; private set; }
	}

	/// <summary>The job/route/cable/fibre hierarchy of a set of test files and its tables.</summary>
	public class JobList : KeyedList<JobClass>
	{
		public JobList() : base(j => j.Name) { }

		public DataSet Data { get; private set; } = new DataSet();

		/// <summary>
		/// Builds the tables JobClass, Route, Cable and Fiber; each row's ID is its row index and ParentID the
		/// row index of its parent.
		/// </summary>
		public void CreateTables()
		{
			DataSet ds = new DataSet("JobList");
			DataTable tJob = Table(ds, "JobClass", "Name");
			DataTable tRoute = Table(ds, "Route", "End1", "End2", "Name");
			DataTable tCable = Table(ds, "Cable", "CableID");
			DataTable tFiber = Table(ds, "Fiber", "FiberNumber", "Name", "FiberType", "InstrumentLocation");
			tFiber.Columns["FiberNumber"].DataType = typeof(int);
			tFiber.Columns.Add("ContainedFileList", typeof(List<string>));
			foreach (JobClass job in this)
			{
				int jobID = tJob.Rows.Count;
				tJob.Rows.Add(jobID, -1, job.Name);
				foreach (Route route in job.Routes)
				{
					int routeID = tRoute.Rows.Count;
					tRoute.Rows.Add(routeID, jobID, route.End1, route.End2, route.Key);
					foreach (Cable cable in route.Cables)
					{
						int cableID = tCable.Rows.Count;
						tCable.Rows.Add(cableID, routeID, cable.CableID);
						foreach (Fiber fiber in cable.Fibers)
							tFiber.Rows.Add(tFiber.Rows.Count, cableID, fiber.FiberNumber, fiber.Name, fiber.FiberType.ToString(), fiber.InstrumentLocation, fiber.ContainedFileList);
					}
				}
			}
			Data = ds;
		}

		static DataTable Table(DataSet ds, string name, params string[] columns)
		{
			DataTable t = ds.Tables.Add(name);
			t.Columns.Add("ID", typeof(int));
			t.Columns.Add("ParentID", typeof(int));
			foreach (string c in columns) t.Columns.Add(c, typeof(string));
			return t;
		}

		public new void Clear() { base.Clear(); Data = new DataSet(); }
	}
}

namespace Jalvinor.CF.AutoTest.Logic
{
	using Jalvinor.CF.TestData;

	/// <summary>
	/// The standard rules, loaded from *.rule files: lines "Name=Value" (Key, Name, Description, Type =
	/// ATStandardsTypes, FiberType, Margin, MaxLength in metres, and per wavelength "Loss1310=fixed dB,dB per km").
	/// </summary>
	public static class ATStandards
	{
		public static Dictionary<string, Rule> SupportedStandards { get; } = new Dictionary<string, Rule>();

		public static void LoadRules(string folder)
		{
			if (!Directory.Exists(folder)) return;
			foreach (string file in Directory.GetFiles(folder, "*.rule"))
			{
				Rule rule = ReadRule(file);
				SupportedStandards[rule.Key] = rule;
			}
		}

		public static Rule ReadRule(string file)
		{
			Rule rule = new Rule { Key = Path.GetFileNameWithoutExtension(file) };
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				int eq = line.IndexOf('=');
				if (line.StartsWith("#") || eq < 0) continue;
				string name = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
				switch (name)
				{
					case "Key": rule.Key = value; break;
					case "Name": rule.Name = value; break;
					case "Description": rule.Description = value; break;
					case "Type": rule.StandardsType = (ATStandardsTypes)Enum.Parse(typeof(ATStandardsTypes), value); break;
					case "FiberType": rule.FiberType = (FiberTypes)Enum.Parse(typeof(FiberTypes), value); break;
					case "Margin": rule.Margin = double.Parse(value, CultureInfo.InvariantCulture); break;
					case "MaxLength": rule.LengthThreshold = new Distance(DistanceUnitTypes.Meters, float.Parse(value, CultureInfo.InvariantCulture)); break;
					default:
						if (!name.StartsWith("Loss")) throw new FormatException(file + ": unknown line " + line);
						string[] v = value.Split(',');
						rule.LossThresholds[int.Parse(name.Substring(4))] = new double[] {
							double.Parse(v[0], CultureInfo.InvariantCulture), v.Length > 1 ? double.Parse(v[1], CultureInfo.InvariantCulture) : 0 };
						break;
				}
			}
			return rule;
		}

		public static Rule GetRule(string key)
		{
			Rule rule;
			return SupportedStandards.TryGetValue(key, out rule) ? rule : null;
		}
	}
}
