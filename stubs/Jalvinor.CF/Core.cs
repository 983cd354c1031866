/*
 * Stand-in for the maker's shared libraries Jalvinor.CF (distances, settings enums, logging, file format
 * providers), which are not in the code base and can't be had. Only the members TRMPreview calls.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Jalvinor.CF
{
	public enum DistanceUnitTypes { Feet, Meters, Miles }

	/// <summary>A length kept in metres, shown in its own unit.</summary>
	public class Distance
	{
		const double FEET = 0.3048, MILES = 1609.344, LIGHT = 0.299792458; // metres per nanosecond
		double meters;

		public Distance(DistanceUnitTypes unit, float value)
		{
			Units = unit;
			meters = value * PerUnit(unit);
		}

		public static Distance FromMeters(double m, DistanceUnitTypes unit)
		{
			Distance d = new Distance(unit, 0);
			d.meters = m;
			return d;
		}

		public DistanceUnitTypes Units { get; set; }
		public double Meters { get { return meters; } }
		/// <summary>Group index used for Time.</summary>
		public double IOR { get; set; } = 1.4677;

		static double PerUnit(DistanceUnitTypes unit)
		{
			return unit == DistanceUnitTypes.Feet ? FEET : unit == DistanceUnitTypes.Miles ? MILES : 1.0;
		}

		public static string UnitsAbbrev(DistanceUnitTypes unit)
		{
			return unit == DistanceUnitTypes.Feet ? "ft" : unit == DistanceUnitTypes.Miles ? "mi" : "m";
		}

		public float GetInUnits(DistanceUnitTypes unit) { return (float)(meters / PerUnit(unit)); }
		public float InCurrentUnits { get { return GetInUnits(Units); } }
		public string DistanceUnitsAbbrev { get { return UnitsAbbrev(Units); } }
		/// <summary>One-way propagation time in nanoseconds.</summary>
		public float Time { get { return (float)(meters * IOR / LIGHT); } }

		public string ToString(string format, bool withUnits)
		{
			return InCurrentUnits.ToString(format) + (withUnits ? " " + DistanceUnitsAbbrev : "");
		}
		public override string ToString() { return ToString("0.00", false); }
	}
}

namespace Jalvinor.CF.Settings
{
	public enum ResultsItemType
	{
		None, Drive, Network, Folder, Job, Route, Cable, Fiber, WaveLength, Link, NetworkLink, MultiTest,
		SingleModeOLTS, MultiModeOLTS, SingleModeOTDR, MultiModeOTDR, SingleModeSOR, MultiModeSOR,
		SingleModeTrace, MultiModeTrace, MultiModeLink, Trace, OPM, Bitmap, Element, Image,
		ATIROpticalResults, ContinuityIROpticalResults, REPORT_ONE_SITE
	}

	public enum TestDirections { AZ, ZA, AtoZ, ZtoA }
}

namespace Jalvinor.CF.IO
{
	public static class ExceptionLogger
	{
		public static string LogFile = Path.Combine(Path.GetTempPath(), "Jalvinor.log");

		public static void AddToDefLog(Exception ex, string message, bool withTrace)
		{
			try { File.AppendAllText(LogFile, DateTime.Now.ToString("s") + " " + message + ": " + (withTrace ? ex.ToString() : ex.Message) + Environment.NewLine); }
			catch { }
		}
	}

	public abstract class FormatProvider<T>
	{
		/// <summary>File extensions, lower case with the dot.</summary>
		public abstract string[] Extensions { get; }
		public abstract void Load(Stream stream, T target, bool ignoreWarnings);
		public virtual void PrePopulateSave(T target, bool ignoreWarnings) { }
		public abstract void Save(T source, Stream stream, bool ignoreWarnings);
	}

	public class ProviderController<P, T> where P : FormatProvider<T>
	{
		public List<P> FormatProviders { get; } = new List<P>();

		public P GetProvider(string extension)
		{
			foreach (P p in FormatProviders)
				if (Array.IndexOf(p.Extensions, extension.ToLowerInvariant()) >= 0)
					return p;
			throw new NotSupportedException("No format provider for " + extension);
		}
	}
}

namespace Jalvinor.CF.AutoTest { internal static class Namespace { } }
namespace Jalvinor.CF.OTDR { internal static class Namespace { } }
namespace Jalvinor.CF.IO.OTDR.Logic { internal static class Namespace { } }
