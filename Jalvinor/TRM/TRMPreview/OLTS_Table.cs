/*
 * Sizes and positions every cell of the OLTS results table before drawing, storing each header,
 * data and legend cell as a rectangle in BaseRects under a string key. SizeElement first makes a
 * pass over the report items to collect fiber numbers, wavelengths and the rules of the first
 * item, and builds a two-line header from them. A second pass fills each fiber row, putting the AZ
 * reading in the upper half and the ZA reading in the lower half. The pass/fail state of a whole
 * fiber is combined across its wavelengths and directions through CheckFiberState and the
 * mFiberPassFail dictionary. A legend row of wavelength numbers and rule letters closes the table,
 * and Height grows with every row added.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using PdfSharp.Drawing;
using Jalvinor.CF;
using Jalvinor.CF.AutoTest.Logic;
using Jalvinor.CF.IO.OTDR.SOR;
using Jalvinor.CF.OTDR.Logic;
using Jalvinor.CF.Settings;
using Jalvinor.CF.TestData;
using Jalvinor.TRM.AppSettings;
using Jalvinor.TRM.Calc;
using Jalvinor.TRM.RulesSelection;
using Jalvinor.Windows.Otdr;

namespace Jalvinor.TRM.TRMPreview
{
    /// <summary>
    /// Table element whose SizeElement fills the inherited BaseRects, row range and Height. Cell
    /// keys such as "Wave0", "M-R" or "12_Length" are written in the header step and read back in
    /// the row step, so renaming one breaks the other.
    /// </summary>
    public class OLTS_Table : BaseTable
    {
        /// <summary>
        /// Brush for alternate rows
        /// </summary>
        private Brush mAltRowBrush = new SolidBrush(Color.FromArgb(232, 232, 232));
        /// <summary>
        /// Pass/fail state of each entire fiber.  
        /// Example:  If one wavelength fails, we need to indicate
        /// that all wavelengths fail for that same fiber.
        /// </summary>
        private Dictionary<int, ThresholdStates> mFiberPassFail = new Dictionary<int, ThresholdStates>();
        /// <summary>
        /// Checks on the pass/fail state of a fiber and if required, take corrective action
        /// </summary>
        /// <param name="nFiberNum"></param>
        /// <param name="newState"></param>
        /// <returns></returns>
        private ThresholdStates CheckFiberState(int nFiberNum, ThresholdStates newState)
        {
            // Combines newState with the fiber's stored state and returns the result. Fail
            // outranks Marginal, Marginal outranks Pass and Pass outranks NotApplicable, except
            // that a stored NotApplicable simply takes whatever new state arrives.
            ThresholdStates retValue = newState;
           
            // The first state seen for a fiber is stored unchanged, even NotApplicable.
            if (!mFiberPassFail.ContainsKey(nFiberNum))
            {
                mFiberPassFail.Add(nFiberNum, retValue);
            }
            else
            {
                switch (mFiberPassFail[nFiberNum])
                {
                    // Pass holds against NotApplicable but gives way to Marginal or Fail, which
                    // pass through unchanged.
                    case ThresholdStates.Pass:
                        if (retValue == ThresholdStates.NotApplicable)
                        {
                            retValue = ThresholdStates.Pass;
                        }
                        break;
                    // Fail is final: no later state can lift a failed fiber back.
                    case ThresholdStates.Fail:
                        retValue = ThresholdStates.Fail;
                        break;
                    // Marginal holds against NotApplicable or Pass and only Fail replaces it; for
                    // example, stored Marginal with a new Pass gives Marginal.
                    case ThresholdStates.Marginal:
                        if (retValue == ThresholdStates.NotApplicable || retValue == ThresholdStates.Pass)
                        {
                            retValue = ThresholdStates.Marginal;
                        }
                        break;
                    // A stored NotApplicable adopts the new state as it is.
                    case ThresholdStates.NotApplicable:
                        break;
                }
                // The combined result becomes the stored state, so the next call for this fiber
                // compares against it.
                mFiberPassFail[nFiberNum] = retValue;
            }
            return retValue;
        }

        /// <summary>
        /// Gets a fiber length in the selected units
        /// </summary>
        /// <param name="item">An item from the opmreport</param>
        /// <returns></returns>
        private string GetLengthInSelectedUnits(OPMItem item)
        {
            // Uses the distance unit chosen in the application registry settings.
            return GetLengthInSelectedUnits(item, TRMRegistry.DistanceUnits);
        }

        /// <summary>
        /// Returns the fiber length as text with at most two decimals; values with fewer decimals
        /// keep their own digits.
        /// </summary>
        private string GetLengthInSelectedUnits(OPMItem item, DistanceUnitTypes unitType)
        {
            string retVal = item.FiberItem.Length.GetInUnits(unitType).ToString();
            // Only a period counts as the decimal mark here, so a value written with a comma
            // separator is returned exactly as ToString produced it.
            int periodIndex = retVal.IndexOf(".");
            // Reformats only when two or more digits follow the period: 12.3 stays as it is, while
            // 12.347 becomes 12.35.
            if (periodIndex > 0 && retVal.Length - periodIndex > 2)
            {
                retVal = Convert.ToDouble(retVal).ToString("0.00");
                // A value that rounds to whole units drops its ".00", so 5.001 is shown as 5.
                if (retVal.EndsWith(".00"))
                {
                    retVal = retVal.Substring(0, retVal.Length - 3);
                }
            }
            return retVal;
        }

        private void LoadRules()
        {
            // Loads the rule files from the Rules folder beside the executable only when no
            // standards are loaded yet, so repeated sizing does not reload them.
            if (ATStandards.SupportedStandards.Count == 0)
            {
                ATStandards.LoadRules(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), "Rules"));
            }
        }

        /// <summary>
        /// Sizes the various cells of the OLTS table to include all the data.
        /// </summary>
        /// <param name="xgr"></param>
        internal override void SizeElement(XGraphics xgr)
        {
            // This table always appends a legend row, built at the end of this method.
            HasLegend = true;
            CopyTopLevelElement(this);            
            LoadRules();
            // Key selects the OPM report shown on this page; every later lookup in Doc.OPMReports
            // uses it.
            Key = Doc.GetPageKey(DataIndex);
            // The layout is rebuilt from scratch on each call, because every cell below is added
            // by key.
            BaseRects.Clear();
            if (Doc.OPMReports.ContainsKey(Key))
            {
                // A negative content width means the base sizing has not run yet, and the header
                // width below depends on it.
                if (ContentRect.Width < 0)
                {
                    base.SizeElement(xgr);
                }
                SizeF headerSize = XConvert.SizeF(xgr.MeasureString("Fiber", Font));
                XStringFormat sFormat = new XStringFormat();
                sFormat.Alignment = XStringAlignment.Center;
                sFormat.LineAlignment = XLineAlignment.Center;
                string units = string.Empty;
                //Get unit used for fiber length
                if (Doc.OPMReports[Key].Items.Count > 0 && units.Length == 0)
                {
                    // The unit for the Length header comes from the first item only, and only when
                    // its length measurement is valid; otherwise the header has no unit suffix.
                    OPMItem tempItem = Doc.OPMReports[Key].Items[0];
                    if (tempItem.FiberItem.LengthMeasurement != null && tempItem.FiberItem.LengthMeasurement.IsValid)
                    {
                        units = "(" + tempItem.FiberItem.Length.DistanceUnitsAbbrev + ")";
                    }
                }
                // The header band is inset 5 units from the left and top and spans two text lines:
                // the upper line holds group titles and the lower line holds sub-columns.
                RectangleF newRect = new RectangleF(5f, 5f, ContentRect.Width - 10, headerSize.Height * 2);
                BaseRects.Add("Header", new CellItem(-1, newRect));
                // Set when the fiber currently shown as a trace has OLTS data; single-fiber mode
                // needs this below.
                bool currentTraceFiberValid = false;
                bool azValid = false;
                bool zaValid = false;
                string units2 = string.Empty;
                // First pass: collects the distinct fiber numbers and wavelengths of OLTS items,
                // both overall and per direction, and records whether any reference in each
                // direction is valid.
                for (int i = 0; i < Doc.OPMReports[Key].Items.Count; i++)
                {
                    OPMItem item = Doc.OPMReports[Key].Items[i];
                    if (item.MeasurementType == MeasurementType.OLTS)
                    {
                        if (!FiberNumbers.Contains(item.FiberNumber))
                        {
                            FiberNumbers.Add(item.FiberNumber);
                        }
                        if (item.FiberNumber == Doc.CurrentTraceFiberNumber)
                        {
                            currentTraceFiberValid = true;
                        }
                        if (item.IsAZ)
                        {
                            if (!AZWavelengths.Contains(item.WaveLength))
                            {
                                AZWavelengths.Add(item.WaveLength);
                            }
                            // Once any AZ item has a valid reference, azValid stays true; the flag
                            // is later passed to the loss formatter for every AZ cell.
                            azValid = azValid | MeasurementBase.IsValidReading(item.Reference);
                        }
                        else
                        {
                            if (!ZAWavelengths.Contains(item.WaveLength))
                            {
                                ZAWavelengths.Add(item.WaveLength);
                            }
                            zaValid = zaValid | MeasurementBase.IsValidReading(item.Reference);
                        }
                        if (!Wavelengths.Contains(item.WaveLength))
                        {
                            Wavelengths.Add(item.WaveLength);
                        }
                        if (units2.Length == 0)
                        {
                            units2 = item.WaveLengthUnits;
                        }
                    }
                }
                // Sorting fixes the column order and the 1-based wavelength numbers used in the
                // rule sub-headers and the legend.
                AZWavelengths.Sort();
                ZAWavelengths.Sort();
                Wavelengths.Sort();
                FiberNumbers.Sort();                
                // standards holds System-type rules, which drive the P/F and headroom columns;
                // standards2 holds all other rules, and each of those gets its own lettered column
                // group.
                Dictionary<string, Rule> standards = new Dictionary<string, Rule>();
                Dictionary<string, Rule> standards2 = new Dictionary<string, Rule>();
                int numLossRates = 0;
                // Find out how many standards are being applied
                if (Doc.OPMReports[Key].Items.Count > 0)
                {
                    // Rules are read from the first item only, with at most 26 non-System rules,
                    // one per letter A to Z. numLossRates counts their threshold wavelengths, and
                    // each one takes a narrow mark column.
                    for (int i = 0; standards2.Count < 26 && i < Doc.OPMReports[Key].Items[0].Rules.Count; i++)
                    {
                        // Find rule within the Job
                        Jalvinor.CF.TestData.Rule standard = null;
                        // A rule key defined in the job is used before a rule of the same key in
                        // the loaded standards; a key found in neither is skipped.
                        if (Doc.OPMReports[Key].Job.Rules.ContainsKey(Doc.OPMReports[Key].Items[0].Rules[i].Key))
                        {
                            standard = Doc.OPMReports[Key].Job.Rules[Doc.OPMReports[Key].Items[0].Rules[i].Key];
                        }
                        // Find rule within the Standards
                        else if (ATStandards.GetRule(Doc.OPMReports[Key].Items[0].Rules[i].Key) != null)
                        {
                            standard = ATStandards.GetRule(Doc.OPMReports[Key].Items[0].Rules[i].Key);
                        }
                        if (standard != null)
                        {
                            if (standard.StandardsType != ATStandardsTypes.System)
                            {
                                standards2.Add(Doc.OPMReports[Key].Items[0].Rules[i].Key, standard);
                                numLossRates += standard.LossThresholds.Count;
                            }
                            else
                            {
                                standards.Add(Doc.OPMReports[Key].Items[0].Rules[i].Key, standard);
                            }
                        }
                    }
                }
                // In single-fiber mode, a current trace fiber without OLTS data gives an empty,
                // zero-size element with no background.
                if (SingleFiber && !currentTraceFiberValid)
                {
                    SkipRenderBackground = true;
                    Height = 0;
                    Width = 0;
                    Text = string.Empty;
                    return;
                }
                headerSize = XConvert.SizeF(xgr.MeasureString("W", Font));
                // Rule mark cells are roughly square: their width is the text line height plus 2.
                float letterW = headerSize.Height + 2;
                headerSize = XConvert.SizeF(xgr.MeasureString("Fiber", Font));
                // The Fiber column, and the M-R/R-M label column created after it, are each as
                // wide as the word "Fiber" plus 10.
                newRect = new RectangleF(newRect.Left, newRect.Top, headerSize.Width + 10, newRect.Height);
                String cHeader;
                BaseRects.Add("Fiber", new CellItem(-1, Properties.Resources.txtFiber_Num, Brushes.LightGray, newRect));
                // The width left after the two narrow columns and all rule mark cells is shared by
                // six equal columns: Date, Time, Loss, Length, P/F and Headroom. Example: a header
                // 500 wide, a fiber column 40 wide, letterW 12 and 4 loss rates give (500 - 80 -
                // 48) / 6 = 62.
                float colW = (BaseRects["Header"].Rect.Width - newRect.Width * 2 - letterW * numLossRates) / 6;
                newRect = new RectangleF(newRect.Left, newRect.Top, colW, newRect.Height);
                BaseRects.Add("Date", new CellItem(-1, Properties.Resources.txtDate_of_Test, Brushes.LightGray, newRect));
                newRect.Offset(colW, 0);
                BaseRects.Add("Time", new CellItem(-1, Properties.Resources.txtTime, Brushes.LightGray, newRect));
                // Fiber was created first only so colW could be computed; it is now moved right
                // past Date and Time, giving the order Date, Time, Fiber.
                newRect = BaseRects["Fiber"].Rect;
                newRect.Offset(colW * 2, 0);
                BaseRects["Fiber"].Rect = newRect;
                newRect.Offset(newRect.Width, 0);
                // M-R and R-M split the header height into two one-line halves, starting at the
                // right edge of Fiber.
                newRect = new RectangleF(newRect.Left, newRect.Top, newRect.Width, headerSize.Height);
                BaseRects.Add("M-R", new CellItem(-1, "", Brushes.LightGray, newRect));
                newRect.Offset(0, newRect.Height);
                newRect = new RectangleF(newRect.Left, newRect.Top, newRect.Width, newRect.Height);
                BaseRects.Add("R-M", new CellItem(-1, "", Brushes.LightGray, newRect));
                // Group header cells sit on the upper (M-R) line, and their per-wavelength
                // sub-cells sit on the lower (R-M) line.
                newRect = new RectangleF(newRect.Left + newRect.Width, BaseRects["M-R"].Rect.Top,
                        colW, BaseRects["M-R"].Rect.Height);
                BaseRects.Add("Loss", new CellItem(-1, Properties.Resources.txtLoss, Brushes.LightGray, newRect));
                // Each wavelength gets an equal share of the Loss column: with colW 62 and two
                // wavelengths, each sub-cell is 31 wide.
                newRect = new RectangleF(newRect.Left, BaseRects["R-M"].Rect.Top, colW / Wavelengths.Count, BaseRects["R-M"].Rect.Height);
                for (int i = 0; i < Wavelengths.Count; i++)
                {
                    string key = "Wave" + i.ToString();
                    string headerVal = string.Empty;
                    int val = Wavelengths[i];
                    headerVal = val.ToString() + " nm";
                    BaseRects.Add(key, new CellItem(-1, headerVal, Brushes.LightGray, newRect));
                    // The last sub-cell is not offset, so newRect ends on it and the next column
                    // starts at its right edge.
                    if (i < Wavelengths.Count - 1)
                    {
                        newRect.Offset(newRect.Width, 0);
                    }
                }
                // Length and P/F span both header lines.
                newRect = new RectangleF(newRect.Left + newRect.Width, BaseRects["M-R"].Rect.Top,
                        colW, BaseRects["Fiber"].Rect.Height);
                BaseRects.Add("Length", new CellItem(-1, Properties.Resources.txtLength + " " + units, Brushes.LightGray, newRect));
                newRect.Offset(colW, 0);
                BaseRects.Add("PF", new CellItem(-1, Properties.Resources.txtPF, Brushes.LightGray, newRect));
                newRect = new RectangleF(newRect.Left + newRect.Width, BaseRects["M-R"].Rect.Top,
                        colW, BaseRects["M-R"].Rect.Height);
                BaseRects.Add("Headroom", new CellItem(-1, Properties.Resources.txtHeadroom, Brushes.LightGray, newRect));
                // Headroom sub-columns repeat the Loss layout, one per wavelength in the same
                // order, under keys "WaveHeadroom" plus the index.
                newRect = new RectangleF(newRect.Left, BaseRects["R-M"].Rect.Top, colW / Wavelengths.Count, BaseRects["R-M"].Rect.Height);
                for (int i = 0; i < Wavelengths.Count; i++)
                {
                    string key = "WaveHeadroom" + i.ToString();
                    string headerVal = string.Empty;
                    int val = Wavelengths[i];
                    headerVal = val.ToString() + " nm";
                    BaseRects.Add(key, new CellItem(-1, headerVal, Brushes.LightGray, newRect));
                    if (i < Wavelengths.Count - 1)
                    {
                        newRect.Offset(newRect.Width, 0);
                    }
                }
                int curRuleIndex = 0;
                // Steps past the last headroom sub-cell to where the rule columns begin.
                newRect.Offset(newRect.Width, 0);
                foreach (string ruleName in standards2.Keys)
                {
                    // A rule's letter cell spans one letterW per threshold wavelength; the letter
                    // is the rule's position in standards2, with A for the first.
                    newRect = new RectangleF(newRect.Left, BaseRects["M-R"].Rect.Top, letterW * standards2[ruleName].LossThresholds.Count, BaseRects["M-R"].Rect.Height);
                    char lIndex = (char)('A' + curRuleIndex);
                    BaseRects.Add(standards2[ruleName].Key, new CellItem(-1, lIndex.ToString(), Brushes.LightGray, newRect));
                    newRect = new RectangleF(newRect.Left, BaseRects["R-M"].Rect.Top, letterW, BaseRects["R-M"].Rect.Height);
                    foreach (int wLength in standards2[ruleName].LossThresholds.Keys)
                    {
                        // The sub-cell label is the wavelength's 1-based position in the sorted
                        // list, matching the numbered legend entries, while its key is the rule
                        // key plus the 0-based index that the row step looks up.
                        int curWaveIndex = Wavelengths.IndexOf(wLength);
                        if (curWaveIndex >= 0)
                        {
                            BaseRects.Add(standards2[ruleName].Key + curWaveIndex.ToString(), new CellItem(-1, (curWaveIndex + 1).ToString(), Brushes.LightGray, newRect));
                        }
                        newRect.Offset(newRect.Width, 0);
                    }
                    curRuleIndex++;
                }
                // In single-fiber mode the row range shrinks to the current trace fiber's row;
                // otherwise a negative StartRow or EndRow means unset and defaults to all fibers.
                if (SingleFiber)
                {
                    for (int i = 0; i < FiberNumbers.Count; i++)
                    {
                        if (FiberNumbers[i] == Doc.CurrentTraceFiberNumber)
                        {
                            StartRow = i;
                            EndRow = StartRow + 1;
                        }
                    }
                }
                else
                {
                    if (StartRow < 0)
                    {
                        StartRow = 0;
                    }
                    if (EndRow < 0)
                    {
                        EndRow = FiberNumbers.Count;
                    }
                }
                newRect = new RectangleF(BaseRects["Header"].Rect.Left,
                    BaseRects["Header"].Rect.Top + BaseRects["Header"].Rect.Height,
                    BaseRects["Header"].Rect.Width,
                    headerSize.Height * 2);
                // Height starts at the bottom of the header and grows by two text lines per row.
                Height = BaseRects["Header"].Rect.Top + BaseRects["Header"].Rect.Height;
                Dictionary<int, int> rowByFiberNumber = new Dictionary<int, int>();
                int legendRow = StartRow;
                // Each visible row is two lines tall, one for AZ and one for ZA. rowByFiberNumber
                // maps a fiber to its row so the second pass can place cells, and fibers outside
                // the range get no cells; legendRow ends equal to EndRow.
                for (int i = StartRow; i < EndRow; i++)
                {
                    BaseRects.Add("Row_" + i.ToString(), new CellItem(i, "", newRect));
                    newRect.Offset(0, headerSize.Height * 2);
                    Height += headerSize.Height * 2;
                    rowByFiberNumber.Add(FiberNumbers[i], i);
                    legendRow++;
                }
                // Set when any shown length was edited; this adds the asterisk note to the legend.
                bool modifiedLength = false;
                for (int i = 0; i < Doc.OPMReports[Key].Items.Count; i++)
                {
                    OPMItem item = Doc.OPMReports[Key].Items[i];
                    // Second pass: only items whose fiber has a visible row get cells, and several
                    // items of one fiber add to the same row.
                    if (rowByFiberNumber.ContainsKey(item.FiberNumber))
                    {
                        string curFiberNumVal = item.FiberNumber.ToString();
                        if (item.MeasurementType == MeasurementType.OLTS)
                        {                            
                            string key = string.Empty;
                            string val = string.Empty;
                            newRect = BaseRects["Row_" + rowByFiberNumber[item.FiberNumber]].Rect;
                            string waveKey = "Wave";
                            int waveIndex = 0;
                            // Finds the column of this item's wavelength; the item is OLTS, so the
                            // first pass collected its wavelength.
                            while (Wavelengths[waveIndex] != item.WaveLength)
                            {
                                waveIndex++;
                            }
                            waveKey += waveIndex.ToString();
                            key = curFiberNumVal + "_Date";
                            if (!BaseRects.ContainsKey(key))
                            {
                                // Date, Time, Fiber and the M-R/R-M labels are written once per
                                // fiber, from the first item met, and the ContainsKey checks skip
                                // later items. The date uses the resource date format only for
                                // cultures with a translation, and otherwise the culture's short
                                // date.
                                if (TRMRegistry.IsAvaialableTranslation(Thread.CurrentThread.CurrentCulture.Name))
                                {
                                    val = item.TimeStamp.ToString(Properties.Resources.dateFormat);
                                }
                                else
                                {
                                    val = item.TimeStamp.ToShortDateString();
                                }
                                BaseRects.Add(key, new CellItem(rowByFiberNumber[item.FiberNumber], val, new RectangleF(BaseRects["Date"].Rect.Left, newRect.Top, BaseRects["Date"].Rect.Width, newRect.Height)));
                            }
                            key = curFiberNumVal + "_Time";
                            if (!BaseRects.ContainsKey(key))
                            {
                                // Time always uses the culture's short time format.
                                val = item.TimeStamp.ToShortTimeString();
                                BaseRects.Add(key, new CellItem(rowByFiberNumber[item.FiberNumber], val, new RectangleF(BaseRects["Time"].Rect.Left, newRect.Top, BaseRects["Time"].Rect.Width, newRect.Height)));
                            }
                            key = curFiberNumVal + "_Fiber";
                            if (!BaseRects.ContainsKey(key))
                            {
                                val = curFiberNumVal;
                                BaseRects.Add(key, new CellItem(rowByFiberNumber[item.FiberNumber], val, new RectangleF(BaseRects["Fiber"].Rect.Left, newRect.Top, BaseRects["Fiber"].Rect.Width, newRect.Height)));
                            }
                            key = curFiberNumVal + "_MR";
                            if (!BaseRects.ContainsKey(key))
                            {
                                val = Properties.Resources.txtMR;
                                BaseRects.Add(key, new CellItem(rowByFiberNumber[item.FiberNumber], val, new RectangleF(BaseRects["M-R"].Rect.Left, newRect.Top, BaseRects["M-R"].Rect.Width, BaseRects["M-R"].Rect.Height)));
                                key = curFiberNumVal + "_RM";
                                val = Properties.Resources.txtRM;
                                BaseRects.Add(key, new CellItem(rowByFiberNumber[item.FiberNumber], val, new RectangleF(BaseRects["R-M"].Rect.Left, newRect.Top + BaseRects["M-R"].Rect.Height, BaseRects["R-M"].Rect.Width, BaseRects["R-M"].Rect.Height)));
                            }
                            // One loss cell per fiber, wavelength and direction, for example key
                            // "12_1310_AZ"; AZ goes on the upper line of the row and ZA on the
                            // lower line.
                            key = curFiberNumVal + "_" + item.WaveLength + (item.IsAZ ? "_AZ" : "_ZA");
                            if (!BaseRects.ContainsKey(key))
                            {
                                // The validity flag is chosen per direction across the whole
                                // report, not per item.
                                val = General.FormatPowerMeasurement(item.Value, item.Reference, item.IsAZ && azValid || !item.IsAZ && zaValid, Format);
                                if (item.IsAZ)
                                {
                                    BaseRects.Add(key, new CellItem(rowByFiberNumber[item.FiberNumber], val, new RectangleF(BaseRects[waveKey].Rect.Left, newRect.Top, BaseRects[waveKey].Rect.Width, BaseRects["M-R"].Rect.Height)));
                                }
                                else
                                {
                                    BaseRects.Add(key, new CellItem(rowByFiberNumber[item.FiberNumber], val, new RectangleF(BaseRects[waveKey].Rect.Left, newRect.Top + BaseRects["M-R"].Rect.Height, BaseRects[waveKey].Rect.Width, BaseRects["R-M"].Rect.Height)));
                                }
                            }
                            key = curFiberNumVal + "_Length";
                            // Length is shown only when positive; the P/F cell below uses the same
                            // condition, so a fiber without a length shows neither.
                            if (!BaseRects.ContainsKey(key) && item.FiberItem.Length != null && item.FiberItem.Length.InCurrentUnits > 0)
                            {
                                val = GetLengthInSelectedUnits(item);
                                // A set OriginalLength marks an edited length, and the asterisk
                                // refers to the legend note.
                                if (item.FiberItem.OriginalLength != null)
                                {
                                    val += "*";
                                    modifiedLength = true;
                                }
                                BaseRects.Add(key, new CellItem(rowByFiberNumber[item.FiberNumber], val, new RectangleF(BaseRects["Length"].Rect.Left, newRect.Top, BaseRects["Length"].Rect.Width, BaseRects["Length"].Rect.Height)));
                            }
                            key = curFiberNumVal + "_PF";
                            ThresholdStates state = ThresholdStates.NotApplicable;
                            val = string.Empty;
                            PowerMeasurement measure = null;
                            // Looks up the fiber's stored measurement for this wavelength by
                            // wavelength plus direction name. The AZ key is tried first for AZ
                            // items, and otherwise the ZA key is used, so an AZ item without an AZ
                            // entry uses the ZA measurement.
                            if ((item.IsAZ && item.FiberItem.Measurements.ContainsKey(item.WaveLength.ToString() + TestDirections.AZ.ToString())))
                            {
                                measure = (PowerMeasurement)item.FiberItem.Measurements[item.WaveLength.ToString() + TestDirections.AZ.ToString()];
                            }
                            else if (item.FiberItem.Measurements.ContainsKey(item.WaveLength.ToString() + TestDirections.ZA.ToString()))
                            {
                                measure = (PowerMeasurement)item.FiberItem.Measurements[item.WaveLength.ToString() + TestDirections.ZA.ToString()];
                            }
                            if (measure != null)
                            {
                                double thresholdDiff = measure.ThresholdDiff;
                                double maxLoss = MeasurementBase.INVALID_READING;
                                LossData budgetData = new LossData();
                                // Each System rule is evaluated and combined into the fiber's
                                // overall state until one applies and has a loss budget for this
                                // wavelength. That rule's Max becomes maxLoss and the loop stops,
                                // so rules after it are not evaluated for this item.
                                foreach (Rule curRule in standards.Values)
                                {
                                    measure.ThresholdState = curRule.EvaluateThreshold(item.FiberItem, measure);
                                    state = CheckFiberState(item.FiberNumber, measure.ThresholdState);
                                    if (measure.ThresholdState != ThresholdStates.NotApplicable)
                                    {
                                        SortedList<int, LossData> budget= item.FiberItem.GetLossLimits(curRule);
                                        if (budget.ContainsKey(item.WaveLength))
                                        {
                                            // Both lengths are compared in miles, the fiber length
                                            // going through its two-decimal text form first. A
                                            // fiber longer than the rule's length limit turns its
                                            // Length cell red and fails the whole fiber.
                                            if (item.FiberItem.Length != null && curRule.LengthThreshold.GetInUnits(DistanceUnitTypes.Miles) < 
                                                (float)Convert.ToDouble(GetLengthInSelectedUnits(item, DistanceUnitTypes.Miles)))
                                            {
                                                string tempID = item.FiberNumber + "_Length";
                                                if (BaseRects.ContainsKey(tempID))
                                                {
                                                    BaseRects[tempID].BackBrush = Brushes.Red;
                                                }
                                                state = CheckFiberState(item.FiberNumber, ThresholdStates.Fail);
                                            }
                                            budgetData = budget[item.WaveLength];
                                            maxLoss = budgetData.Max;
                                            break;
                                        }
                                    }
                                }
                                Brush backBrush = BackBrush;
                                // The P/F text and colour come from the combined fiber state, not
                                // from this item alone.
                                switch (state)
                                {
                                    case ThresholdStates.NotApplicable:
                                        val = Properties.Resources.txtNA;
                                        break;
                                    case ThresholdStates.Pass:
                                        val = Properties.Resources.txtPass;
                                        backBrush = Brushes.Lime;
                                        break;
                                    case ThresholdStates.Fail:
                                        val = Properties.Resources.txtFail;
                                        backBrush = Brushes.Red;
                                        break;
                                    case ThresholdStates.Marginal:
                                        val = Properties.Resources.txtMarginal;
                                        backBrush = Brushes.Yellow;
                                        break;
                                }
                                // The first item of a fiber creates the P/F cell. A later item
                                // changes it when the combined state is Marginal or Fail, so the
                                // worst result on any wavelength or direction shows for the whole
                                // fiber.
                                if (item.FiberItem.Length != null && item.FiberItem.Length.InCurrentUnits > 0)
                                {
                                    if (!BaseRects.ContainsKey(key))
                                    {
                                        BaseRects.Add(key, new CellItem(rowByFiberNumber[item.FiberNumber], val, backBrush, new RectangleF(BaseRects["PF"].Rect.Left, newRect.Top, BaseRects["PF"].Rect.Width, BaseRects["PF"].Rect.Height)));
                                    }
                                    else if (state == ThresholdStates.Marginal || state == ThresholdStates.Fail)
                                    {
                                        BaseRects[key].BackBrush = backBrush;
                                        BaseRects[key].Text = val;
                                    }
                                }                                
                                key = curFiberNumVal + "_" + item.WaveLength + (item.IsAZ ? "_AZ" : "_ZA") + "_Headroom";
                                // The headroom background alternates by direction: the element's
                                // own background for AZ, light gray for ZA.
                                backBrush = item.IsAZ ? BackBrush : mAltRowBrush;
                                val = string.Empty;
                                // Headroom is computed only when the reading, the reference and
                                // the budget maximum are all valid; otherwise the cell stays
                                // blank.
                                if (MeasurementBase.IsValidReading(item.Value) && MeasurementBase.IsValidReading(item.Reference) &&
                                    MeasurementBase.IsValidReading(maxLoss))
                                {
                                    // Loss is reference minus reading, and headroom is the budget
                                    // maximum minus that loss. Example: reference -3.00 and
                                    // reading -5.50 give a loss of 2.50; a maximum of 3.20 leaves
                                    // 0.70, while a maximum of 2.00 gives -0.50 and a red cell.
                                    double actLoss = item.Reference - item.Value;
                                    thresholdDiff = Math.Round(maxLoss - actLoss, 2);
                                    if (thresholdDiff < 0)
                                    {
                                        backBrush = Brushes.Red;
                                    }
                                    val = thresholdDiff.ToString(Format);
                                }
                                if (!BaseRects.ContainsKey(key))
                                {
                                    if (item.IsAZ)
                                    {
                                        BaseRects.Add(key, new CellItem(rowByFiberNumber[item.FiberNumber], val, backBrush, new RectangleF(BaseRects["WaveHeadroom" + waveIndex].Rect.Left, newRect.Top, BaseRects["WaveHeadroom" + waveIndex].Rect.Width, BaseRects["WaveHeadroom" + waveIndex].Rect.Height)));
                                    }
                                    else
                                    {
                                        BaseRects.Add(key, new CellItem(rowByFiberNumber[item.FiberNumber], val, backBrush, new RectangleF(BaseRects["WaveHeadroom" + waveIndex].Rect.Left, newRect.Top + BaseRects["M-R"].Rect.Height, BaseRects["WaveHeadroom" + waveIndex].Rect.Width, BaseRects["WaveHeadroom" + waveIndex].Rect.Height)));
                                    }
                                }
                                // The loss cell made earlier takes the same background as its
                                // headroom cell, so a negative headroom also reddens the loss
                                // value.
                                key = curFiberNumVal + "_" + item.WaveLength + (item.IsAZ ? "_AZ" : "_ZA");
                                if (BaseRects.ContainsKey(key))
                                {
                                    BaseRects[key].BackBrush = backBrush;
                                }
                            }
                            // Non-System rules: each gets a mark per wavelength and direction,
                            // checked against all of the fiber's power measurements independently
                            // of the System rule result above.
                            foreach (string ruleName in standards2.Keys)
                            {
                                Rule curRule = standards2[ruleName];
                                Dictionary<string, ThresholdStates> measurementToStateMap = curRule.CheckAllPowerMeasurements(item.FiberItem);
                                ThresholdStates lengthThreshState = curRule.GetLengthThreshState(item.FiberItem);
                                TestDirections direction = item.IsAZ ? TestDirections.AZ : TestDirections.ZA;
                                string powerMeasurementKey = PowerMeasurement.MakeKey(item.WaveLength, direction);
                                ThresholdStates measureState = measurementToStateMap[powerMeasurementKey];
                                Image image = null;
                                // A NotApplicable result leaves a blank gray cell; any other
                                // result is shown as the image for its state.
                                if (measureState != ThresholdStates.NotApplicable)
                                {
                                    if (lengthThreshState == ThresholdStates.Fail) // Length is too long for rule
                                    {
                                        measureState = ThresholdStates.Fail;
                                    }
                                    image = RulesSelection.RulesSelection.GetImage(measureState);
                                }
                                key = ruleName + "_" + curFiberNumVal + "_" + item.WaveLength + (item.IsAZ ? "_AZ" : "_ZA");
                                // A mark cell is created only where the rule has a threshold for
                                // this wavelength, that is, where its header sub-cell exists; AZ
                                // marks go on the upper line and ZA marks on the lower line.
                                if (!BaseRects.ContainsKey(key) && BaseRects.ContainsKey(ruleName + waveIndex.ToString()))
                                {
                                    if (item.IsAZ)
                                    {
                                        if (image == null)
                                        {
                                            BaseRects.Add(key, new CellItem(rowByFiberNumber[item.FiberNumber], "", Brushes.LightGray,
                                                new RectangleF(BaseRects[ruleName + waveIndex.ToString()].Rect.Left, newRect.Top, BaseRects[ruleName + waveIndex.ToString()].Rect.Width,
                                                    BaseRects[ruleName + waveIndex.ToString()].Rect.Height)));
                                        }
                                        else
                                        {
                                            BaseRects.Add(key, new CellItem(rowByFiberNumber[item.FiberNumber], image,
                                                new RectangleF(BaseRects[ruleName + waveIndex.ToString()].Rect.Left, newRect.Top, BaseRects[ruleName + waveIndex.ToString()].Rect.Width,
                                                    BaseRects[ruleName + waveIndex.ToString()].Rect.Height)));
                                        }
                                    }
                                    else
                                    {
                                        if (image == null)
                                        {
                                            BaseRects.Add(key, new CellItem(rowByFiberNumber[item.FiberNumber], "", Brushes.LightGray,
                                                new RectangleF(BaseRects[ruleName + waveIndex.ToString()].Rect.Left, newRect.Top + BaseRects["M-R"].Rect.Height, BaseRects[ruleName + waveIndex.ToString()].Rect.Width, 
                                                    BaseRects[ruleName + waveIndex.ToString()].Rect.Height)));
                                        }
                                        else
                                        {

                                            BaseRects.Add(key, new CellItem(rowByFiberNumber[item.FiberNumber], image,
                                                new RectangleF(BaseRects[ruleName + waveIndex.ToString()].Rect.Left, newRect.Top + BaseRects["M-R"].Rect.Height, BaseRects[ruleName + waveIndex.ToString()].Rect.Width,
                                                    BaseRects[ruleName + waveIndex.ToString()].Rect.Height)));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The legend holds one line per wavelength and one per lettered rule, plus one for
                // the modified-length note when it is used.
                float rowHeight = Wavelengths.Count * headerSize.Height + standards2.Count * headerSize.Height;
                if (modifiedLength)
                {
                    rowHeight += headerSize.Height;
                }
                newRect = new RectangleF(BaseRects["Header"].Rect.Left,
                    Height,
                    BaseRects["Header"].Rect.Width,
                    rowHeight);
                Height += rowHeight;
                BaseRects.Add("Row_" + legendRow.ToString(), new CellItem(legendRow, "", Brushes.LightBlue, newRect));
                // The legend is stored as one more row after the last fiber, so EndRow is raised
                // to include it in the drawn range.
                EndRow++;
                // Legend lines are indented 5 units, left-aligned and one text line tall, stacked
                // downward from the top of the legend row.
                newRect = new RectangleF(BaseRects["Header"].Rect.Left + 5f,
                    newRect.Top,
                    BaseRects["Header"].Rect.Width - 5f,
                    headerSize.Height);
                if (modifiedLength)
                {
                    BaseRects.Add("ModifiedLength", new CellItem(legendRow, Properties.Resources.Length_Modified,
                        Brushes.LightBlue, newRect, XStringAlignment.Near, false));
                    newRect.Offset(0, newRect.Height);
                }
                for (int i = 0; i < Wavelengths.Count; i++)
                {
                    // Entries read like "1 = 1310" and explain the numbers used in the rule
                    // sub-headers.
                    BaseRects.Add("Wavelength_" + i.ToString(), new CellItem(legendRow, (i + 1).ToString() + " = " + Wavelengths[i].ToString(),
                        Brushes.LightBlue, newRect, XStringAlignment.Near, false));
                    newRect.Offset(0, newRect.Height);
                }
                curRuleIndex = 0;
                foreach (string ruleName in standards2.Keys)
                {
                    char lIndex = (char)('A' + curRuleIndex);
                    // Letters are assigned in the same order as in the header loop above, so A
                    // here names the same rule as column A.
                    BaseRects.Add("RuleName_" + curRuleIndex.ToString(), new CellItem(legendRow, lIndex.ToString() + " = " + standards2[ruleName].Description + " (" + standards2[ruleName].Name + ")",
                        Brushes.LightBlue, newRect, XStringAlignment.Near, false));
                    newRect.Offset(0, newRect.Height);
                    curRuleIndex++;
                }
                // Padding is added once, after all rows and the legend.
                Height += TopPadding + BottomPadding + 5f;
                // Unless the document allows resizing, the height is capped at MaxHeight.
                if (!Doc.AllowSizing)
                {
                    Height = Math.Min(MaxHeight, Height);
                }
            }
            else
            {
                // When there is no report for this page key, only the base sizing applies.
                base.SizeElement(xgr);
            }
        }
    }
}
