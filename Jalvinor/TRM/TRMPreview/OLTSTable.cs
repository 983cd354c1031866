/*
 * Lays out and fills the cells of a loss-results table for one report page. SizeElement finds the
 * page's OPM report by page key, gathers fiber numbers and wavelengths from its loss items, and
 * builds header rectangles. It then adds one row per fiber in the StartRow..EndRow range and
 * stores every cell in BaseRects under keys such as "12_Date" or "12_1310_AZ", so later items for
 * the same fiber do not add duplicates. A fiber's pass/fail state is folded across all its items
 * by CheckFiberState, which keeps the worst state seen in mFiberPassFail. Threshold rules come
 * from the report's job first and otherwise from ATStandards, which LoadRules fills once from a
 * Rules folder beside the executable.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using PdfSharp.Drawing;

using Jalvinor.CF;
using Jalvinor.CF.Settings;
using Jalvinor.CF.TestData;
using Jalvinor.CF.AutoTest.Logic;
using Jalvinor.TRM.AppSettings;
using Jalvinor.TRM.TRMPreview.Properties;
using Jalvinor.CF.IO.OTDR.Logic;
using System.Threading;


namespace Jalvinor.TRM.TRMPreview
{
	/// <summary>
	/// Class <c>OLTSTable</c> represents an Optical Loss Test Set table
	/// report element and controls formatting for this element in a report.
	/// </summary>
	public class OLTSTable : BaseTable
	{
		/// <summary>
		/// Determines the test result for the given fiber number, adjusting
		/// the threshold state, if necessary.
		/// </summary>
		/// <param name="nFiberNum"></param>
		/// <param name="newState"></param>
		/// <returns></returns>
		private ThresholdStates CheckFiberState(int nFiberNum, ThresholdStates newState)
		{
			// Starts from the new state and raises it to the stored state when the stored one is
			// worse, so a fiber never improves once a worse result is recorded. For example,
			// stored Marginal plus new Pass gives Marginal, and stored Pass plus new Fail gives
			// Fail.
			ThresholdStates LowestState = newState;

			// The first state seen for a fiber is stored as it is, even NA.
			if(!this.mFiberPassFail.ContainsKey(nFiberNum))
			{
				//Save the lowest threshold state
				this.mFiberPassFail.Add(nFiberNum, LowestState);
			}
			else
			{
				//Evalueate lowest threshold state against current state
				switch(this.mFiberPassFail[nFiberNum])
				{
					// A stored Pass only lifts NA; a new Marginal or Fail passes through unchanged
					// and replaces the stored Pass.
					case ThresholdStates.Pass:
						//If the new state is not applicable, adjust the LowestState
						if(LowestState == ThresholdStates.NA)
						{
							LowestState = ThresholdStates.Pass;
						}
						break;
					// A stored NA means nothing has been judged yet, so any new state replaces it;
					// for example, NA then Fail stores Fail.
					case ThresholdStates.NA:
						//Do nothing
						break;
					// A stored Marginal absorbs Pass and NA, but a new Fail still gets through.
					case ThresholdStates.Marginal:
						//If the new state is pass or not applicable, adjust the LowestState
						if(LowestState == ThresholdStates.NA || LowestState == ThresholdStates.Pass)
						{
							LowestState = ThresholdStates.Marginal;
						}
						break;
					// Fail is final: no later state for this fiber can replace it.
					case ThresholdStates.Fail:
						//Always keep the Fail state
						LowestState = ThresholdStates.Fail;
						break;
				}
				//Save the lowest threshold state
				this.mFiberPassFail[nFiberNum] = LowestState;
			}

			//Return the current threshold state
			return LowestState;
		}

		/// <summary>
		/// Get the factory storage length rounded to the second decimal point in selected units without the
		/// original length applied.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		private string GetLengthInSelectedUnits(OPMItem item)
		{
			// Uses the distance units chosen in the registry settings.
			return this.GetLengthInSelectedUnits(item, TRMRegistry.DistanceUnits);
		}

		/// <summary>
		/// Get the factory storage length rounded to the second decimal point in the specified units without the
		/// original length applied.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="unitType"></param>
		/// <returns></returns>
		private string GetLengthInSelectedUnits(OPMItem item, DistanceUnitTypes unitType)
		{
			// Only a period is searched for as the decimal point, so a string without one is
			// returned as ToString produced it.
			string retVal = item.FiberItem.Length.GetInUnits(unitType).ToString();
			int nIndex = retVal.IndexOf(".");
			// Rounding only happens with more than two decimals: "12.5" has 2 characters from the
			// point on and stays as it is, while "1234.5678" has 5 and becomes "1234.57".
			if(nIndex > 0 && (retVal.Length - nIndex) > 2)
			{
				retVal = Convert.ToDouble(retVal).ToString("0.00");
				// Values that round to a whole number drop the decimals, so "3.001" becomes "3.00"
				// and then "3".
				if(retVal.EndsWith(".00"))
				{
					retVal = retVal.Substring(0, retVal.Length - 3);
				}
			}

			return retVal;
		}

		/// <summary>
		/// Loads rule standards if necessary.
		/// </summary>
		private void LoadRules()
		{
			//Load the Rule Standards only if none are loaded yet
			if(ATStandards.SupportedStandards.Count == 0)
			{
				// ATStandards is static, so the rules loaded here are shared by every table and
				// load only while its list is empty.
				ATStandards.LoadRules(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Rules"));
			}
		}

		/// <summary>
		/// Measures the string to calculate the rectangle that bounds the string.
		/// </summary>
		/// <param name="xgr"></param>
		internal override void SizeElement(PdfSharp.Drawing.XGraphics xgr)
		{
			// Rules must be loaded before the Pass/Fail step below, which falls back to
			// ATStandards.SupportedStandards when a job lacks a rule.
			this.CopyTopLevelElement(this);
			this.LoadRules();
			// The page key selects this page's OPM report; without one, all the table work below
			// is skipped and only base sizing runs.
			this.Key = this.Doc.GetPageKey(this.DataIndex);

			//
			//Initialize all subrectangles
			//
			this.BaseRects.Clear();

			//Prepare the subrectangles if the OPMReport has been created for this page
			if(this.Doc.OPMReports.ContainsKey(this.Key))
			{
				//Calculate unique column rectangle
				RectangleF rect = ContentRect;

				//Cehck if the ContentRect is empty
				if(rect.Width < 0)
				{
					//Measure base sizing
					base.SizeElement(xgr);
				}

                // The width of "Fiber" sets the fiber column width, and its height sets the row
                // height: header and fiber rows are two text lines tall, one for M/R and one for
                // R/M.
                SizeF size = XConvert.SizeF(xgr.MeasureString("Fiber", this.Font));

                XStringFormat format = new XStringFormat();
                format.Alignment = XStringAlignment.Center;
                format.LineAlignment = XLineAlignment.Center;

                string lengthFormat = string.Empty;
                if(this.Doc.OPMReports[this.Key].Items.Count > 0 && lengthFormat.Length == 0)
                {
                    // The length unit label comes from the first item only, and only when its
                    // length measurement is valid; otherwise the Length header has no unit.
                    OPMItem item = this.Doc.OPMReports[this.Key].Items[0];
                    if(item.FiberItem.LengthMeasurement != null && item.FiberItem.LengthMeasurement.IsValid)
                    {
                        lengthFormat = "(" + item.FiberItem.Length.DistanceUnitsAbbrev + ")";
                    }
                }

				//Header
                RectangleF row = new RectangleF(
                    5,
                    5,
                    ContentRect.Width - 10,
                    (size.Height * 2));
                // The header spans the content width with a 5-unit inset on each side.
                this.BaseRects.Add("Header", new CellItem(-1, row));

                //Fiber number skeleton
                int c = 0;
                // Set when any loss item belongs to CurrentTraceFiberNumber; in single-fiber mode
                // the table is hidden without it.
                bool hasA = false;
                // Set when any A-to-Z loss item has a valid reference reading; passed with each AZ
                // reading to FormatPowerMeasurement.
                bool hasB = false;
                // Same as hasB, but for Z-to-A items.
                bool hasR = false;
                string waveLengthUnits = string.Empty;
                
                //Gather config data
                for(int i = 0; i < this.Doc.OPMReports[this.Key].Items.Count; i++)
				{
					OPMItem item = this.Doc.OPMReports[this.Key].Items[i];

					// Only loss measurements add fibers and wavelength columns; other types are
					// ignored here and in the fill pass.
					if(item.MeasurementType == MeasurementType.Loss)
					{
                        if (!this.FiberNumbers.Contains(item.FiberNumber))
                        {
                            this.FiberNumbers.Add(item.FiberNumber);
                        }

                        if(item.FiberNumber == this.Doc.CurrentTraceFiberNumber)
                        {
                            hasA = true;
                        }

                        if (item.IsAZ)
                        {
                            if (!this.AZWavelengths.Contains(item.WaveLength))
                            {
                                this.AZWavelengths.Add(item.WaveLength);
                            }

                            hasB = hasB || MeasurementBase.IsValidReading(item.Reference);
                        }
                        else
                        {
                            if (!this.ZAWavelengths.Contains(item.WaveLength))
                            {
                                this.ZAWavelengths.Add(item.WaveLength);
                            }
                            hasR = hasR || MeasurementBase.IsValidReading(item.Reference);
                        }

                        if (!this.Wavelengths.Contains(item.WaveLength))
                        {
                            this.Wavelengths.Add(item.WaveLength);
                        }

                        if(waveLengthUnits.Length == 0)
                        {
                            waveLengthUnits = item.WaveLengthUnits;
                        }
					}
				}

                //Content layout sort
                this.AZWavelengths.Sort();
                // Sorting puts columns in ascending wavelength and rows in ascending fiber number
                // whatever the item order; the wavelength index used for column keys depends on
                // this order.
                this.ZAWavelengths.Sort();
                this.Wavelengths.Sort();
                this.FiberNumbers.Sort();

                //Fiber
                row = new RectangleF(
                    row.Left,
                    row.Top,
                    (size.Width + 10),
                    row.Height);
                // The fiber column is the "Fiber" text width plus 10.
                this.BaseRects.Add("Fiber", new CellItem(-1, Resources.txtFiber_Num, Brushes.LightGray, row));

                //Other column headers
                float columnWidth = (this.BaseRects["Header"].Rect.Width - (row.Width * 2)) / (float)6.0; // contents width minus two fiber columns divided by caculated column total
                row = new RectangleF(
                    row.Left,
                    row.Top,
                    columnWidth,
                    row.Height);
                // Date takes the left edge first, where the Fiber rectangle was placed, and Time
                // follows it.
                this.BaseRects.Add("Date", new CellItem(-1, Resources.txtDate_of_Test, Brushes.LightGray, row));

                row.Offset(columnWidth, 0);
                this.BaseRects.Add("Time", new CellItem(-1, Resources.txtTime, Brushes.LightGray, row));

                // Fiber is moved right past Date and Time, to left = 5 + 2 * columnWidth.
                row = this.BaseRects["Fiber"].Rect;
                row.Offset(columnWidth * 2, 0);
                this.BaseRects["Fiber"].Rect = row;
                
                row.Offset(row.Width, 0);
                // M-R sits right of Fiber at the same width but only one text line tall, the top
                // half of the header.
                row = new RectangleF(row.Left, row.Top, row.Width, size.Height);
                this.BaseRects.Add("M-R", new CellItem(-1, "", Brushes.LightGray, row));

                // R-M goes directly below M-R in the bottom half.
                row.Offset(0, row.Height);
                row = new RectangleF(row.Left, row.Top, row.Width, row.Height);
                this.BaseRects.Add("R-M", new CellItem(-1, "", Brushes.LightGray, row));

                // Loss is a top-half header right of the M-R/R-M column; its wavelength subcolumns
                // go in the bottom half.
                row = new RectangleF(
                    row.Left + row.Width,
                    this.BaseRects["M-R"].Rect.Top,
                    columnWidth,
                    this.BaseRects["M-R"].Rect.Height);
                this.BaseRects.Add("Loss", new CellItem(-1, Resources.txtLoss, Brushes.LightGray, row));

                // Each wavelength subcolumn gets an equal share of the Loss width; 70 wide with 2
                // wavelengths gives 35 each.
                row = new RectangleF(
                    row.Left,
                    this.BaseRects["R-M"].Rect.Top,
                    columnWidth / (float)this.Wavelengths.Count,
                    this.BaseRects["R-M"].Rect.Height);
                for(int i = 0; i < this.Wavelengths.Count; i++)
                {
                    string waveKey = "Wave" + i.ToString();
                    string waveLength = string.Empty;
                    waveLength = this.Wavelengths[i].ToString() + " nm";
                    this.BaseRects.Add(waveKey, new CellItem(-1, waveLength, Brushes.LightGray, row));
                    // The rectangle is not moved after the last subcolumn, so its right edge is
                    // the right edge of the Loss block, which the next header starts from.
                    if(i < this.Wavelengths.Count - 1)
                    {
                        row.Offset (row.Width, 0);
                    }
                }

                // Length and P/F span the full header height, taken from the Fiber rectangle.
                row = new RectangleF(
                    row.Left + row.Width,
                    this.BaseRects["M-R"].Rect.Top,
                    columnWidth,
                    this.BaseRects["Fiber"].Rect.Height);
                this.BaseRects.Add("Length", new CellItem(-1, Resources.txtLength + " " + lengthFormat, Brushes.LightGray, row));

                row.Offset(columnWidth, 0);
                this.BaseRects.Add("PF", new CellItem(-1, Resources.txtPF, Brushes.LightGray, row));

                // Headroom repeats the Loss layout: top-half title and per-wavelength subcolumns
                // below it.
                row = new RectangleF(
                    row.Left + row.Width,
                    this.BaseRects["M-R"].Rect.Top,
                    columnWidth,
                    this.BaseRects["M-R"].Rect.Height);
                this.BaseRects.Add("Headroom", new CellItem(-1, Resources.txtHeadroom, Brushes.LightGray, row));

                row = new RectangleF(
                    row.Left,
                    this.BaseRects["R-M"].Rect.Top,
                    columnWidth / (float)this.Wavelengths.Count,
                    this.BaseRects["R-M"].Rect.Height);
                // These subcolumns use "WaveHeadroom" keys with the same index as the "Wave" keys,
                // so both line up on one wavelength.
                for (int i = 0; i < this.Wavelengths.Count; i++)
                {
                    string waveKey = "WaveHeadroom" + i.ToString();
                    string waveLength = string.Empty;
                    waveLength = this.Wavelengths[i].ToString() + " nm";
                    this.BaseRects.Add(waveKey, new CellItem(-1, waveLength, Brushes.LightGray, row));
                    if (i < this.Wavelengths.Count - 1)
                    {
                        row.Offset(row.Width, 0);
                    }
                }

                // In single-fiber mode, if the current trace fiber has no loss item, the element
                // collapses to zero width and height with no text and skips its background.
                if (this.SingleFiber && !hasA)
                {
                    this.SkipRenderBackground = true;
                    this.Height = 0;
                    this.Width = 0;
                    this.Text = string.Empty;
                    return;
                }

                // Set range of rows to display.
                if(this.SingleFiber)
                {
                    // The row range becomes the index of the current fiber in the sorted list, one
                    // row long; hasA guarantees a match.
                    for(int n = 0; n < this.FiberNumbers.Count; n++)
                    {
                        if(this.FiberNumbers[n] == this.Doc.CurrentTraceFiberNumber)
                        {
                            this.StartRow = n;
                            this.EndRow = this.StartRow + 1;
                        }
                    }
                }
                else
                {
                    // A negative StartRow or EndRow means no range was set, so all fibers are
                    // shown; EndRow is then capped at the fiber count, so a range of 10..20 over
                    // 12 fibers becomes 10..12.
                    if(this.StartRow < 0)
                    {
                        this.StartRow = 0;
                    }

                    if(this.EndRow < 0)
                    {
                        this.EndRow = this.FiberNumbers.Count;
                    }

                    this.EndRow = Math.Min(this.EndRow, this.FiberNumbers.Count);
                }

                //Calculate the starting rectangle for rows
                row = this.BaseRects["Header"].Rect;
                // The first fiber row starts directly below the header, at the header's width and
                // two text lines tall.
                row = new RectangleF(
                    row.Left,
                    this.BaseRects["Header"].Rect.Top + this.BaseRects["Header"].Rect.Height,
                    this.BaseRects["Header"].Rect.Width,
                    (size.Height * 2));
                // Height collects from the header's bottom edge; each row and the optional note
                // row add to it.
                this.Height = this.BaseRects["Header"].Rect.Top + this.BaseRects["Header"].Rect.Height;

                //Fiber Number redirection
                Dictionary<int, int> fiberRows = new Dictionary<int, int>();

                //Create the rows
                int activeRow = this.StartRow;
                // Row keys use the row index; after the loop activeRow equals EndRow, the index
                // later used by the modified-length note row.
                for(int f = this.StartRow; f < this.EndRow; f++)
                {
                    this.BaseRects.Add("Row_" + f.ToString(), new CellItem(f, "", row));
                    row.Offset(0, size.Height * 2);
                    this.Height += (size.Height * 2);
                    // fiberRows maps fiber number to row index for fibers in range only; items for
                    // other fibers are skipped in the fill pass.
                    fiberRows.Add(this.FiberNumbers[f], f);
                    activeRow++;
                }

                // Set when any shown length has an original length, which adds a note row at the
                // end.
                bool isModified = false;

                //Fill in cell values with test results
                for(int i = 0; i < this.Doc.OPMReports[this.Key].Items.Count; i++)
                {
                    OPMItem item = this.Doc.OPMReports[this.Key].Items[i];
                    if (fiberRows.ContainsKey(item.FiberNumber))
                    {
                        string fiberNum = item.FiberNumber.ToString();

                        if(item.MeasurementType == MeasurementType.Loss)
                        {
                            //
                            //Get wavelength data from column headers
                            //
                            string key = string.Empty;
                            string val = string.Empty;
                            // The fiber's row rectangle gives the top edge for all of its cells.
                            RectangleF rh = this.BaseRects["Row_" + fiberRows[item.FiberNumber]].Rect;
                            string wavePrefix = "Wave";
                            int index = 0;
                            // Every loss item's wavelength was added to Wavelengths in the
                            // gathering pass, so this search finds it; index then selects both the
                            // WaveN and WaveHeadroomN columns.
                            for(; this.Wavelengths[index] != item.WaveLength; index++);
                            wavePrefix += index.ToString();


                            //
                            //Show date of test
                            //
                            key = fiberNum + "_Date";
                            // Per-fiber cells are keyed by fiber number, so the first loss item
                            // for a fiber in report order supplies its date and time and later
                            // items are skipped.
                            if(this.BaseRects.ContainsKey(key) == false)
                            {
                                // When a translation exists for the current culture the resource
                                // date format is used; otherwise the culture's short date pattern
                                // is used.
                                if (TRMRegistry.IsAvaialableTranslation(Thread.CurrentThread.CurrentCulture.Name))
                                {
                                    val = item.TimeStamp.ToString(Jalvinor.TRM.TRMPreview.Properties.Resources.dateFormat);
                                }
                                else
                                {
                                    val = item.TimeStamp.ToShortDateString();
                                }
                                this.BaseRects.Add(key, new CellItem(fiberRows[item.FiberNumber], val, new RectangleF(this.BaseRects["Date"].Rect.Left, rh.Top, this.BaseRects["Date"].Rect.Width, rh.Height)));
                            }


                            //
                            //Show time of measurement
                            //
                            key = fiberNum + "_Time";
                            if(this.BaseRects.ContainsKey(key) == false)
                            {
                                val = item.TimeStamp.ToShortTimeString();
                                this.BaseRects.Add(key, new CellItem(fiberRows[item.FiberNumber], val, new RectangleF(this.BaseRects["Time"].Rect.Left, rh.Top, this.BaseRects["Time"].Rect.Width, rh.Height)));
                            }


                            //
                            //Show fiber number
                            //
                            key = fiberNum + "_Fiber";
                            if(this.BaseRects.ContainsKey(key) == false)
                            {
                                val = fiberNum;
                                this.BaseRects.Add(key, new CellItem(fiberRows[item.FiberNumber], val, new RectangleF(this.BaseRects["Fiber"].Rect.Left, rh.Top, this.BaseRects["Fiber"].Rect.Width, rh.Height)));
                            }


                            //
                            //Show M/R and R/M subheaders
                            //
                            key = fiberNum + "_MR";
                            if(this.BaseRects.ContainsKey(key) == false)
                            {
                                val = Resources.txtMR;
                                // The M/R label fills the top half of the fiber row and the R/M
                                // label the bottom half, the latter in the alternate grey.
                                this.BaseRects.Add(key, new CellItem(fiberRows[item.FiberNumber], val, new RectangleF(this.BaseRects["M-R"].Rect.Left, rh.Top, this.BaseRects["M-R"].Rect.Width, this.BaseRects["M-R"].Rect.Height)));
                                key = fiberNum + "_RM";
                                val = Resources.txtRM;
                                this.BaseRects.Add(key, new CellItem(fiberRows[item.FiberNumber], val, mAltRowBrush, new RectangleF(this.BaseRects["R-M"].Rect.Left, rh.Top + this.BaseRects["M-R"].Rect.Height, this.BaseRects["R-M"].Rect.Width, this.BaseRects["R-M"].Rect.Height)));
                            }


                            //
                            // Add power recordings
                            //
                            key = fiberNum + "_" + item.WaveLength + ((item.IsAZ == true) ? "_AZ" : "_ZA");
                            if(this.BaseRects.ContainsKey(key) == false)
                            {
                                // && binds tighter than ||, so the flag is hasB for AZ items and
                                // hasR for ZA items.
                                val = General.FormatPowerMeasurement(item.Value, item.Reference, (item.IsAZ == true && hasB || item.IsAZ == false && hasR), this.Format);
                                if(item.IsAZ == true)
                                {
                                    this.BaseRects.Add(key, new CellItem(fiberRows[item.FiberNumber], val, new RectangleF(BaseRects[wavePrefix].Rect.Left, rh.Top, BaseRects[wavePrefix].Rect.Width, this.BaseRects["M-R"].Rect.Height)));
                                }
                                else
                                {
                                    this.BaseRects.Add(key, new CellItem(fiberRows[item.FiberNumber], val, new RectangleF(BaseRects[wavePrefix].Rect.Left, rh.Top + BaseRects["M-R"].Rect.Height, BaseRects[wavePrefix].Rect.Width, this.BaseRects["R-M"].Rect.Height)));
                                }
                            }


                            //
                            //Display fiber length in factory units without Length Offset applied, just as the LegacyMeasureDefault does
                            //
                            key = fiberNum + "_Length";
                            if(this.BaseRects.ContainsKey(key) == false)
                            {
                                // The length cell appears only for a positive length; an asterisk
                                // marks a fiber with an original length and triggers the note row.
                                if(item.FiberItem.Length != null && item.FiberItem.Length.InCurrentUnits > 0)
                                {
                                    val = this.GetLengthInSelectedUnits(item);
                                    if(item.FiberItem.OriginalLength != null)
                                    {
                                        val += "*";
                                        isModified = true;
                                    }
                                    this.BaseRects.Add(key, new CellItem(fiberRows[item.FiberNumber], val, new RectangleF(this.BaseRects["Length"].Rect.Left, rh.Top, this.BaseRects["Length"].Rect.Width, this.BaseRects["Length"].Rect.Height)));
                                }
                            }


                            //
                            // Set Pass/Fail states, colors, etc
                            //
                            key = fiberNum + "_PF";
                            // Stays NA unless a loss-threshold rule evaluates this item, and then
                            // becomes the fiber's folded worst state.
                            ThresholdStates testState = ThresholdStates.NA;
                            val = string.Empty;
                            PowerMeasurement pwr = null;
                            // The measurement is looked up by wavelength plus direction name, such
                            // as 1310 with "AZ"; an AZ item with no AZ entry falls back to the ZA
                            // entry.
                            if(item.IsAZ == true && item.FiberItem.Measurements.ContainsKey(item.WaveLength + TestDirections.AZ.ToString()))
                            {
                                pwr = (PowerMeasurement)item.FiberItem.Measurements[item.WaveLength + TestDirections.AZ.ToString()];
                            }
                            else if(item.FiberItem.Measurements.ContainsKey(item.WaveLength + TestDirections.ZA.ToString()))
                            {
                                pwr = (PowerMeasurement)item.FiberItem.Measurements[item.WaveLength + TestDirections.ZA.ToString()];
                            }

                            if(pwr != null)
                            {
                                // This starting value is only shown if the headroom calculation
                                // below runs, because val is reset to empty before it.
                                double calcHeadroom = pwr.ThresholdDiff;
                                double lossValue = MeasurementBase.INVALID_READING;
                                LossData fiberLossLimit = new LossData();
                                // Rules are tried in item order, with a job rule taking precedence
                                // over a standard of the same key; the loop stops at the first
                                // loss-threshold rule with a limit for this wavelength, and
                                // earlier rules still feed the fiber state.
                                for(int r = 0; r < item.Rules.Count; r++)
                                {
                                    Rule rule = null;
                                    if(this.Doc.OPMReports[this.Key].Job.Rules.ContainsKey(item.Rules[r].Key))
                                    {
                                        rule = this.Doc.OPMReports[this.Key].Job.Rules[item.Rules[r].Key];
                                    }
                                    else if(ATStandards.SupportedStandards.ContainsKey(item.Rules[r].Key))
                                    {
                                        rule = ATStandards.SupportedStandards[item.Rules[r].Key];
                                    }

                                    if(rule != null && rule.StandardsType == ATStandardsTypes.LossThreshold)
                                    {
                                        // The evaluated state is stored on the measurement and
                                        // folded into the fiber's worst state.
                                        pwr.ThresholdState = rule.EvaluateThreshold(item.FiberItem, pwr);
                                        testState = this.CheckFiberState(item.FiberNumber, pwr.ThresholdState);
                                        if(pwr.ThresholdState != ThresholdStates.NA)
                                        {
                                            SortedList<int, LossData> lossLimits = item.FiberItem.GetLossLimits(rule);
                                            if(lossLimits.ContainsKey(item.WaveLength))
                                            {
                                                //Check length as well
                                                if(item.FiberItem.Length != null && rule.LengthThreshold.GetInUnits(DistanceUnitTypes.Meters) < Convert.ToDouble(this.GetLengthInSelectedUnits(item, DistanceUnitTypes.Meters)))
                                                {
                                                    string lengthKey = item.FiberNumber.ToString() + "_Length";
                                                    if(this.BaseRects.ContainsKey(lengthKey))
                                                    {
                                                        this.BaseRects[lengthKey].BackBrush = Brushes.Red;
                                                    }
                                                    testState = this.CheckFiberState(item.FiberNumber, ThresholdStates.Fail);
                                                }
                                                // The limit's Max is the allowed loss that headroom
                                                // is measured against.
                                                fiberLossLimit = lossLimits[item.WaveLength];
                                                lossValue = fiberLossLimit.Max;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // testState is the fiber's worst state so far, not this item's
                                // alone; NA keeps the element's own background.
                                Brush brush = this.BackBrush;
                                switch(testState)
                                {
                                    case ThresholdStates.NA:
                                        val = Jalvinor.TRM.TRMPreview.Properties.Resources.txtNA;
                                        break;
                                    case ThresholdStates.Pass:
                                        val = Jalvinor.TRM.TRMPreview.Properties.Resources.txtPass;
                                        brush = Brushes.Lime;
                                        break;
                                    case ThresholdStates.Fail:
                                        val = Jalvinor.TRM.TRMPreview.Properties.Resources.txtFail;
                                        brush = Brushes.Red;
                                        break;
                                    case ThresholdStates.Marginal:
                                        val = Jalvinor.TRM.TRMPreview.Properties.Resources.txtMarginal;
                                        brush = Brushes.Yellow;
                                        break;
                                }

                                // The P/F cell exists only for fibers with a positive length; the
                                // first item creates it and later items overwrite it with the
                                // fiber's folded state once a rule has judged them.
                                if (item.FiberItem.Length != null && item.FiberItem.Length.InCurrentUnits > 0)
                                {
                                    if (this.BaseRects.ContainsKey(key) == false)
                                    {
                                        this.BaseRects.Add(key, new CellItem(fiberRows[item.FiberNumber], val, brush, new RectangleF(this.BaseRects["PF"].Rect.Left, rh.Top, this.BaseRects["PF"].Rect.Width, this.BaseRects["PF"].Rect.Height)));
                                    }
                                    else if (testState != ThresholdStates.NA)
                                    {
                                        this.BaseRects[key].BackBrush = brush;
                                        this.BaseRects[key].Text = val;
                                    }
                                } 


                                //
                                //Add headroom
                                //
                                key = fiberNum + "_" + item.WaveLength + ((item.IsAZ == true) ? "_AZ" : "_ZA") + "_Headroom";
                                // AZ cells use the element background and ZA cells the alternate
                                // grey, matching the M/R and R/M stripes.
                                brush = (item.IsAZ == true) ? this.BackBrush : mAltRowBrush;
                                val = string.Empty;
                                // Calculate position-dependent losses
                                if(Jalvinor.CF.TestData.MeasurementBase.IsValidReading(item.Value) == true && Jalvinor.CF.TestData.MeasurementBase.IsValidReading(item.Reference) == true && Jalvinor.CF.TestData.MeasurementBase.IsValidReading(lossValue) == true)
                                {
                                    // Loss is reference minus reading, and headroom is the allowed
                                    // loss minus that: reference -5.00 and reading -7.30 give
                                    // 2.30, so a 3.00 limit leaves 0.70 and a 2.00 limit gives
                                    // -0.30, shown in red.
                                    double signalLossAtWavelength = item.Reference - item.Value;
                                    calcHeadroom = Math.Round(lossValue - signalLossAtWavelength, 2);
                                    if(calcHeadroom < 0) brush = Brushes.Red;
                                    val = calcHeadroom.ToString(this.Format);
                                }
                                // With no valid reference, reading or limit, the headroom cell is
                                // still added but left empty.
                                if(this.BaseRects.ContainsKey(key) == false)
                                {
                                    if(item.IsAZ == true)
                                    {
                                        this.BaseRects.Add(key, new CellItem(fiberRows[item.FiberNumber], val, brush, new RectangleF(this.BaseRects["WaveHeadroom" + index.ToString()].Rect.Left, rh.Top, this.BaseRects["WaveHeadroom" + index.ToString()].Rect.Width, this.BaseRects["WaveHeadroom" + index.ToString()].Rect.Height)));
                                    }
                                    else
                                    {
                                        this.BaseRects.Add(key, new CellItem(fiberRows[item.FiberNumber], val, brush, new RectangleF(this.BaseRects["WaveHeadroom" + index.ToString()].Rect.Left, rh.Top + BaseRects["M-R"].Rect.Height, this.BaseRects["WaveHeadroom" + index.ToString()].Rect.Width, this.BaseRects["WaveHeadroom" + index.ToString()].Rect.Height)));
                                    }
                                }


                                //
                                //Highlight Fail
                                //
                                key = fiberNum + "_" + item.WaveLength + ((item.IsAZ == true) ? "_AZ" : "_ZA");
                                // The reading cell takes the headroom brush, so a reading with
                                // negative headroom is highlighted red and others keep their row
                                // stripe.
                                if(this.BaseRects.ContainsKey(key) == true)
                                {
                                    this.BaseRects[key].BackBrush = brush;
                                }
                            }
                        }
                    }
                }

                //Add modified length notice
                if(isModified == true)
                {
                    //Draw modified length note in new row
                    row = new RectangleF(
                        this.BaseRects["Header"].Rect.Left,
                        this.Height,
                        this.BaseRects["Header"].Rect.Width,
                        size.Height);
                    // The note row goes below the last fiber row, one text line tall, and EndRow
                    // grows by one so the row range includes it.
                    this.Height += size.Height;
                    this.BaseRects.Add("Row_" + activeRow.ToString(), new CellItem(activeRow, "", Brushes.LightBlue, row));
                    this.EndRow += 1;

                    // The note text is inset by 5 and aligned to the left.
                    this.BaseRects.Add("ModifiedLength", new CellItem(activeRow, Resources.Length_Modified, Brushes.LightBlue, new RectangleF(this.BaseRects["Header"].Rect.Left + 5, row.Top, this.BaseRects["Header"].Rect.Width - 5, size.Height), XStringAlignment.Near, false));

                }

				// Padding plus a 5-unit margin is added once, after all rows.
				this.Height += this.TopPadding + this.BottomPadding + 5;

                // Display all fibers on one page if requested by user
				if(!this.Doc.AllowSizing)
				{
					// When sizing is not allowed, the height is capped at MaxHeight.
					this.Height = Math.Min(this.MaxHeight, this.Height);
				}
			}
			else
			{
				//Measure the base sizing
				base.SizeElement(xgr);
			}
		}

		#region Private Data Memebers
		/// <summary>
		/// Worst threshold state per fiber number, filled by CheckFiberState; it is never cleared
		/// in this class, so it keeps states across SizeElement calls on the same instance.
		/// </summary>
		private Dictionary<int, ThresholdStates> mFiberPassFail = new Dictionary<int, ThresholdStates>();
		/// <summary>
		/// Shared light grey brush used for the R/M label and for ZA headroom cells.
		/// </summary>
		private static Brush mAltRowBrush = new SolidBrush(Color.FromArgb(232, 232, 232));
		#endregion
	}
}
