/*
 * Reads a power-meter report file into a job with one route and one cable, plus a flat list of
 * readings. The constructor sorts lines into header pairs and comma rows in one pass, then builds
 * the job, resolves the rules through the shared standards list, and turns each row into an
 * OPMItem and a PowerMeasurement kept on its fiber. All items share one page key and one rule
 * list. GetKey reads the route the constructor adds, so it works only once that route exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Jalvinor.CF;
using Jalvinor.CF.AutoTest.Logic;
using Jalvinor.CF.Settings;
using Jalvinor.CF.TestData;

namespace Jalvinor.TRM.TRMPreview
{
	/// <summary>
	/// One reading of a power-meter report: a fiber's power (dBm) and its reference at one wavelength and
	/// direction.
	/// </summary>
	public class OPMItem
	{
		public string Key { get; set; }
		public Fiber FiberItem { get; set; }
		/// <summary>
		/// Reads through FiberItem, so it throws while FiberItem is null.
		/// </summary>
		public int FiberNumber { get { return FiberItem.FiberNumber; } }
		public MeasurementType MeasurementType { get; set; }
		public int WaveLength { get; set; }
		public string WaveLengthUnits { get { return "nm"; } }
		public bool IsAZ { get; set; }
		public double Value { get; set; }
		public double Reference { get; set; }
		public bool UnknownReference { get { return !MeasurementBase.IsValidReading(Reference); } }
		public DateTime TimeStamp { get; set; }
		public List<RuleInfo> Rules { get; set; }
	}

	/// <summary>
	/// A power-meter (OPM) report file for one cable. Lines "Name=Value" give Job, End1, End2, Cable,
	/// FiberType, Length (metres), Date and Rules (key:Cabling|Application|UserDefined, comma separated);
	/// then each line "Type,Fiber,Wavelength,AZ|ZA,Value,Reference" is one reading, Type a MeasurementType.
	/// </summary>
	public class OPMReport
	{
		/// <summary>
		/// Holds the single key the constructor adds for its one cable.
		/// </summary>
		private List<string> mKeys = new List<string>();

		public OPMReport(string sFile)
		{
			FileName = sFile;
			Items = new List<OPMItem>();
			CablingRules = new RuleList();
			ApplicationRules = new RuleList();
			UserRules = new RuleList();
			// Rules load from the Rules folder beside the executable only while no standard is
			// loaded yet, so later reports reuse them.
			if (ATStandards.SupportedStandards.Count == 0)
			{
				ATStandards.LoadRules(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Rules"));
			}
			Dictionary<string, string> header = new Dictionary<string, string>();
			List<string[]> rows = new List<string[]>();
			foreach (string sLine in File.ReadAllLines(sFile))
			{
				string s = sLine.Trim();
				if (s.Length == 0 || s.StartsWith("#"))
					continue;
				// A line with '=' after its first character is a header pair, and a repeated name
				// keeps its last value; any other line, including one starting with '=', is a
				// reading row.
				int nEq = s.IndexOf('=');
				if (nEq > 0)
					header[s.Substring(0, nEq).Trim()] = s.Substring(nEq + 1).Trim();
				else
					rows.Add(s.Split(','));
			}
			Job = new JobClass(Get(header, "Job"));
			Route route = new Route(Get(header, "End1") + "_" + Get(header, "End2"));
			Cable cable = new Cable(Get(header, "Cable"));
			Job.Routes.Add(route);
			route.Cables.Add(cable);
			// GetKey reads Job.Routes[0], so this must come after the route is added.
			string sKey = GetKey(cable.CableID);
			mKeys.Add(sKey);

			List<RuleInfo> lRules = new List<RuleInfo>();
			foreach (string sRule in Get(header, "Rules").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = sRule.Split(':');
				// A rule with no type part counts as Cabling; an unknown type name makes
				// Enum.Parse throw.
				ATRulesTypes type = parts.Length > 1 ? (ATRulesTypes)Enum.Parse(typeof(ATRulesTypes), parts[1].Trim()) : ATRulesTypes.Cabling;
				RuleInfo ri = new RuleInfo(parts[0].Trim(), type);
				lRules.Add(ri);
				Rule rule = ATStandards.GetRule(ri.Key);
				// A key the standards don't know stays in lRules without standards data, but it
				// joins neither the job nor the three lists.
				if (rule == null)
					continue;
				ri.StandardsType = rule.StandardsType;
				ri.IsEditable = rule.IsEditable;
				Job.Rules.Add(rule);
				(type == ATRulesTypes.Application ? ApplicationRules : type == ATRulesTypes.UserDefined ? UserRules : CablingRules).Add(rule);
			}

			// A missing FiberType, Length or Date takes the default shown. Length and Date parse
			// with the invariant culture, so "12.5" means 12.5 metres in any locale.
			FiberTypes fiberType = (FiberTypes)Enum.Parse(typeof(FiberTypes), Get(header, "FiberType", "Unknown"));
			float fLength = float.Parse(Get(header, "Length", "0"), CultureInfo.InvariantCulture);
			DateTime dt = DateTime.Parse(Get(header, "Date", "2000-01-01"), CultureInfo.InvariantCulture);
			foreach (string[] row in rows)
			{
				// The first row for a fiber number creates the fiber with the header's type and
				// length, and later rows reuse it.
				int nFiber = int.Parse(row[1]);
				Fiber fiber = cable.Fibers.GetFiber(nFiber);
				if (fiber == null)
				{
					fiber = new Fiber(nFiber);
					fiber.FiberType = fiberType;
					fiber.LengthMeasurement.Length = new Distance(DistanceUnitTypes.Meters, fLength);
					cable.Fibers.Add(fiber);
				}
				OPMItem item = new OPMItem();
				item.Key = sKey;
				item.FiberItem = fiber;
				item.MeasurementType = (MeasurementType)Enum.Parse(typeof(MeasurementType), row[0].Trim());
				item.WaveLength = int.Parse(row[2]);
				// Only the exact text "ZA" means ZA, so "za" or a blank field counts as AZ.
				item.IsAZ = row[3].Trim() != "ZA";
				item.Value = double.Parse(row[4], CultureInfo.InvariantCulture);
				// A row with five fields gets an invalid reference, which makes UnknownReference
				// true.
				item.Reference = row.Length > 5 ? double.Parse(row[5], CultureInfo.InvariantCulture) : MeasurementBase.INVALID_READING;
				item.TimeStamp = dt;
				item.Rules = lRules;
				Items.Add(item);
				PowerMeasurement pm = new PowerMeasurement();
				pm.WaveLength = item.WaveLength;
				pm.Direction = item.IsAZ ? TestDirections.AZ : TestDirections.ZA;
				pm.Value = item.Value;
				pm.Reference = item.Reference;
				// A second row with the same wavelength and direction replaces the fiber's
				// measurement, while Items keeps both rows.
				fiber.Measurements[PowerMeasurement.MakeKey(pm.WaveLength, pm.Direction)] = pm;
			}
		}

		private static string Get(Dictionary<string, string> header, string sName, string sDefault = "")
		{
			return header.ContainsKey(sName) ? header[sName] : sDefault;
		}

		public string FileName { get; private set; }
		public JobClass Job { get; private set; }
		public List<OPMItem> Items { get; private set; }
		public RuleList CablingRules { get; private set; }
		public RuleList ApplicationRules { get; private set; }
		public RuleList UserRules { get; private set; }
		/// <summary>The page keys of the report's cables.</summary>
		public List<string> Keys { get { return mKeys; } }

		/// <summary>Number of fibers the report holds readings for.</summary>
		public int RowCount
		{
			get
			{
				// Counts distinct fibers rather than rows, so readings at 1310 and 1550 for fiber
				// 3 count once.
				List<int> lFibers = new List<int>();
				foreach (OPMItem item in Items)
					if (!lFibers.Contains(item.FiberNumber))
						lFibers.Add(item.FiberNumber);
				return lFibers.Count;
			}
		}

		/// <summary>The key Document.GetPageKey gives the cable's pages: Job/End1_End2/CableID.</summary>
		public string GetKey(string sCableID)
		{
			// Uses only the first route, which is the single route the constructor adds.
			return Job.Name + "/" + Job.Routes[0].Key + "/" + sCableID;
		}
	}
}
