/*
 * Static helpers for trace files and result text. A static constructor registers the SOR format
 * provider. Opening and saving pick a provider by file extension; saving first stamps the trace
 * with the product version and a save code. The class also builds trace file names from the fiber
 * and wavelength, maps nominal wavelengths to minimum distances, joins exception messages and
 * formats power readings as absolute values or as losses.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using Jalvinor.CF;
using Jalvinor.CF.IO;
using Jalvinor.CF.OTDR;
using Jalvinor.CF.OTDR.Logic;
using Jalvinor.Windows.Otdr;
using Jalvinor.CF.IO.OTDR.SOR;
using Jalvinor.CF.TestData;


namespace Jalvinor.TRM.TRMPreview
{
	public sealed class General
	{
		/// <summary>
		/// Saved traces get this value in LastChangedBy.
		/// </summary>
		internal const byte TraceSaveCode = 6;
		internal const string SOREXT = ".sor";
		internal const string SORFILTER = "OTDR File (*.sor)|*.sor";

		/// <summary>
		/// Opening and saving look up a provider here by the file's extension. The static
		/// constructor fills it before any static member is used.
		/// </summary>
		private static ProviderController<FormatProvider<CTrace>, CTrace> mProviders =
			new ProviderController<FormatProvider<CTrace>, CTrace>();
		static General()
		{
			mProviders.FormatProviders.Add(new SORFormatProvider());
		}

		internal static string[] TraceExtensions
		{
			// A new array is returned on each read, so changing it does not affect other callers.
			get { return new string[] { ".sor", ".m13", ".m85", ".s13", ".s15" }; } 
		}

		public static CDrawnTrace OpenFile(string sFileName)
		{
			return OpenFile(sFileName, false);
		}

		/// <summary>
		/// Any exception from the save is passed on to the caller.
		/// </summary>
		internal static void SaveFile(CTrace oTrace, string sFileName)
		{
			SaveFile(oTrace, sFileName, false);
		}

        internal static string UserGuidePath
        {
            get { return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "User Guides"); }
        }

        internal static string SampleDataPath
        {
            get { return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "Sample Data"); }
        }

		internal static void SaveFile(CTrace oTrace, string sFileName, bool bIgnoreWarnings)
		{
			FormatProvider<CTrace> prov = mProviders.GetProvider(Path.GetExtension(sFileName));

			string[] sVersionParts = System.Windows.Forms.Application.ProductVersion.Split(new char[] { '.' });
			oTrace.SoftwareRev = string.Empty;
			for (int i = 0; i < 3 && i < sVersionParts.Length; i++)
			{
				oTrace.SoftwareRev += sVersionParts[i];
				if (i < 2)
				{
					oTrace.SoftwareRev += ".";
				}
			}
			oTrace.LastChangedBy = TraceSaveCode;

			Stream fStream = null;
			try
			{
				// Preparation runs before the file is opened, so an exception here leaves any
				// existing file untouched.
				prov.PrePopulateSave(oTrace, bIgnoreWarnings);

				FileInfo file = new FileInfo(sFileName);
				if (!file.Exists)
				{
					fStream = file.Create();
				}
				else
				{
					// An existing file is truncated so that bytes from a longer old file do not
					// remain after the new content.
					fStream = file.Open(FileMode.Truncate);
				}

				prov.Save(oTrace, fStream, bIgnoreWarnings);
			}
			finally
			{
				if (fStream != null)
				{
					fStream.Close();
				}
			}
		}

		internal static string GenFilename(CTrace oTrace, string sFiberName, uint nFiberNum)
		{
			return GenFilename((int)oTrace.Wavelength, oTrace.FiberType, sFiberName, nFiberNum);
		}

		/// <summary>
		/// Builds name, three-digit fiber number, a fiber-type letter and the first two digits of
		/// the wavelength. Example: "Link", 7, multimode, 850 gives "Link_007_M85.sor". Other fiber
		/// types add no letter. A wavelength with fewer than two digits makes Substring throw.
		/// </summary>
		internal static string GenFilename(int nWavelength, FiberTypes eFiberType, string sFiberName, uint nFiberNum)
		{
			StringBuilder oRet = new StringBuilder();

			oRet.Append(sFiberName);
			oRet.Append("_");
			oRet.Append(nFiberNum.ToString("000"));
			oRet.Append("_");

			switch (eFiberType)
			{
				case FiberTypes.MultiMode:
					oRet.Append("M");
					break;
				case FiberTypes.SingleMode:
					oRet.Append("S");
					break;
			}

			oRet.Append(nWavelength.ToString().Substring(0, 2));
			oRet.Append(SOREXT);

			return oRet.ToString();
		}

		internal static Distance MIN_DIST_850 = new Distance(DistanceUnitTypes.Feet, 185);
		internal static Distance MIN_DIST_1300 = new Distance(DistanceUnitTypes.Feet, 960);
		internal static Distance MIN_DIST_1310 = new Distance(DistanceUnitTypes.Feet, 1470);
		internal static Distance MIN_DIST_1550 = new Distance(DistanceUnitTypes.Feet, 2630);

		/// <summary>
		/// Only 850, 1300, 1310 and 1550 are accepted; any other value throws. The distances are
		/// given in feet.
		/// </summary>
		internal static Distance GetMinimumDistance(int nNominalWavelength)
		{
			switch (nNominalWavelength)
			{
				case 850:
					return MIN_DIST_850;

				case 1300:
					return MIN_DIST_1300;
					
				case 1310:
					return MIN_DIST_1310;

				case 1550:
					return MIN_DIST_1550;

				default:
					throw new Exception("Unknown Wavelength Received");
			}
		}

		/// <summary>
		/// Any failure while opening or loading is swallowed. The caller then gets a trace that may
		/// be empty or partly loaded; its Filename is set once the file has opened.
		/// </summary>
		internal static CDrawnTrace OpenFile(string sFileName, bool bIgnoreWarnings)
		{
			FormatProvider<CTrace> prov = mProviders.GetProvider(Path.GetExtension(sFileName));

			CDrawnTrace oRet = new CDrawnTrace();

            Stream fStream = null;
			try
			{
                fStream = File.OpenRead(sFileName);
				oRet.Filename = sFileName;

				prov.Load(fStream, oRet, bIgnoreWarnings);
			}
			catch
			{ }
			finally
			{
				if (fStream != null)
				{
					fStream.Close();
				}
			}

			return oRet;
		}

		public static string FormatThresholdException<T>(InvalidThresholdsException<T> exc)
		{
			return "";
		}

		/// <summary>
		/// The result starts with a newline and puts each message on its own line, so an empty list
		/// gives "\n".
		/// </summary>
		public static string DisplayExceptions(List<Exception> exceptions)
		{
			StringBuilder output = new StringBuilder();
			output.Append("\n");

			foreach (Exception exc in exceptions)
			{
				output.Append("\n");
				if (exc is InvalidThresholdsException<float>)
				{
					output.Append(FormatThresholdException<float>(exc as InvalidThresholdsException<float>));
				}
				else
				{
					output.Append(exc.Message);
				}
			}

			return output.ToString();
		}

        /// <summary>
        /// An invalid, high or low power reading gives the matching resource text. Otherwise, with
        /// a valid reference, the result is the loss, reference minus power. A reference of -20.0,
        /// a power of -23.5 and the format "0.00" give "3.50". Without a valid reference the power
        /// is shown as it is, and a loss format adds the dBm unit and a reference-not-set note.
        /// </summary>
        public static string FormatPowerMeasurement(double power, double reference, bool formatAsLoss, string format)
        {
            string value = string.Empty;
            if (!MeasurementBase.IsValidReading(power))
            {
                value = Properties.Resources.txtNA;
            }
            else if (MeasurementBase.IsHigh(power))
            {
                value = Properties.Resources.txtHigh;
            }
            else if (MeasurementBase.IsLow(power))
            {
                value = Properties.Resources.txtLow;
            }
            else
            {
                double resultValue = power;
                if (MeasurementBase.IsValidReading(reference))
                {
                    resultValue = reference - power;
                }

                value = resultValue.ToString(format);
                if (formatAsLoss &&
                    !MeasurementBase.IsValidReading(reference))
                {
                    value += " dBm " + Properties.Resources.Ref_Not_Set;
                }
            }

            return value;
        }
	}
}
