/*
 * Sizes a report table of fiber test results, one row per fiber and one line per wavelength within
 * it. SizeElement reads the OPM and ORL items of the current page's report and collects fiber
 * numbers, wavelengths and flags that decide which columns exist. It then lays out header cells,
 * row cells and data cells in BaseRects, all keyed by strings. Next it fills the data cells
 * through GetValue, one item at a time. Finally it averages the two loss directions. Later steps
 * look cells up by key, so every lookup depends on the same flags that created the cells.
 */
using System;
using System.Drawing;
using Jalvinor.CF;
using Jalvinor.CF.IO;
using Jalvinor.CF.TestData;
using Jalvinor.TRM.AppSettings;


namespace Jalvinor.TRM.TRMPreview
{
    public class ORLTable : BaseTable
    {
        /// <summary>
        /// Each call rebuilds the whole layout, starting from the top-level element and the page
        /// key. When the report holds no items for the key, only the base sizing runs. When it
        /// does, the method sets Height and the text of each cell from the items. In single-fiber
        /// mode, if the current trace's fiber has no OPM or ORL item, the element is collapsed to
        /// zero size and nothing else is laid out.
        /// </summary>
        internal override void SizeElement(PdfSharp.Drawing.XGraphics xgr)
        {
            float fColWidth;
            int nRow, nWavelength;
            System.Drawing.RectangleF cell;
            SizeF size;
            PdfSharp.Drawing.XStringFormat format;
            System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> listWaves;
            System.Collections.Generic.List<string> listRows;
            System.Collections.Generic.Dictionary<int, int> listRowIndex;
            int nRowIndex;
            bool bHasAZ850, bHasZA850, bHasAZ1300, bHasZA1300;
            bool bHasLength;
            string sData, sWaveUnits;

            CopyTopLevelElement(this);
            Key = Doc.GetPageKey(DataIndex);
            // Cells are added by key below, so the collection is emptied first and each call
            // builds every cell again.
            BaseRects.Clear();

            if (Doc.OPMReports.ContainsKey(Key))
            {
                // All widths below are derived from ContentRect, so when its width is still
                // negative the base sizing runs first to set it.
                if (ContentRect.Width < 0)
                {
                    base.SizeElement(xgr);
                }
                // The measured "Fiber" string gives the height of one text line and the width of
                // the fiber number column.
                size = XConvert.MeasureString(xgr, "Fiber", this.Font, (int)this.Width);
                format = new PdfSharp.Drawing.XStringFormat()
                {
                    Alignment = PdfSharp.Drawing.XStringAlignment.Center,
                    LineAlignment = PdfSharp.Drawing.XLineAlignment.Center
                };

                // The header strip is inset 5 units from the top-left corner and 10 units narrower
                // than the content, and it is two text lines tall.
                cell = new System.Drawing.RectangleF(5, 5, ContentRect.Width - 10, size.Height * 2);
                BaseRects.Add("Header", new CellItem(-1, cell));

                bool hasFiberTraceSelected = false;
                listWaves = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>>();

                bHasAZ850 = bHasZA850 = false;
                bHasAZ1300 = bHasZA1300 = false;
                bHasLength = false;
                sWaveUnits = string.Empty;

                // Only OPM and ORL items are used. For each, the loop records distinct fiber
                // numbers, distinct AZ and ZA wavelengths, and each fiber's distinct wavelengths,
                // which set that fiber's row height. The flags record whether any AZ or ZA loss
                // (OPM) item, any AZ or ZA return loss (ORL) item, or any valid length exists.
                // Each flag switches on one column.
                foreach (OPMItem item in Doc.OPMReports[Key].Items)
                {
                    if (item.MeasurementType == MeasurementType.OPM || item.MeasurementType == MeasurementType.ORL)
                    {
                        if (!FiberNumbers.Contains(item.FiberNumber))
                        {
                            FiberNumbers.Add(item.FiberNumber);
                        }
                        if (item.FiberNumber == Doc.CurrentTraceFiberNumber)
                        {
                            hasFiberTraceSelected = true;
                        }
                        if (item.IsAZ)
                        {
                            if (!AZWavelengths.Contains(item.WaveLength))
                            {
                                AZWavelengths.Add(item.WaveLength);
                            }
                        }
                        else
                        {
                            if (!ZAWavelengths.Contains(item.WaveLength))
                            {
                                ZAWavelengths.Add(item.WaveLength);
                            }
                        }
                        if (!listWaves.ContainsKey(item.FiberNumber))
                        {
                            listWaves.Add(item.FiberNumber, new System.Collections.Generic.List<int>());
                        }
                        if (!listWaves[item.FiberNumber].Contains(item.WaveLength))
                        {
                            listWaves[item.FiberNumber].Add(item.WaveLength);
                        }

                        // Only the first non-empty units string is kept.
                        if (sWaveUnits.Length == 0)
                        {
                            sWaveUnits = item.WaveLengthUnits;
                        }

                        bHasAZ850 = bHasAZ850 || (item.IsAZ && item.MeasurementType == MeasurementType.OPM);
                        bHasZA850 = bHasZA850 || (!item.IsAZ && item.MeasurementType == MeasurementType.OPM);
                        bHasAZ1300 = bHasAZ1300 || (item.IsAZ && item.MeasurementType == MeasurementType.ORL);
                        bHasZA1300 = bHasZA1300 || (!item.IsAZ && item.MeasurementType == MeasurementType.ORL);
                        bHasLength = bHasLength || (item.FiberItem.LengthMeasurement != null && item.FiberItem.LengthMeasurement.IsValid);
                    }
                }

                // In single-fiber mode the table shows only the current trace's fiber, so the
                // element has nothing to draw when no item belongs to that fiber.
                if (SingleFiber && !hasFiberTraceSelected)
                {
                    SkipRenderBackground = true;
                    Height = 0;
                    Width = 0;
                    Text = string.Empty;
                    return;
                }

                // Sorting makes rows run in ascending fiber number and each fiber's lines run in
                // ascending wavelength, since rows and lines are laid out in list order below.
                AZWavelengths.Sort();
                ZAWavelengths.Sort();
                FiberNumbers.Sort();
                foreach (int nFiberNum in listWaves.Keys)
                {
                    listWaves[nFiberNum].Sort();
                }

                // The fiber column is the measured label width plus 10, and the wavelength column
                // directly to its right has the same width.
                cell = new System.Drawing.RectangleF(cell.Left, cell.Top, size.Width + 10, cell.Height);
                BaseRects.Add("Fiber", new CellItem(-1, Properties.Resources.txtFiber_Num, Brushes.LightGray, cell));
                cell.Offset(cell.Width, 0);
                BaseRects.Add("Wavelength", new CellItem(-1, "λ", Brushes.LightGray, cell));
                // The width left over after the fiber and wavelength columns is split evenly among
                // the remaining columns. The +5 restores the header's left inset, so the last
                // column ends at the header's right edge. Example: header width 500, wavelength
                // column ending at x=85, all flags set; then 2 + 6 = 8 columns share 420, giving
                // 52.5 each, and the last one ends at 505.
                fColWidth = (((RectangleF)(BaseRects["Header"].Rect)).Width - (cell.Left + cell.Width) + 5) / (2 +
                    (bHasAZ850 ? 1 : 0) +
                    (bHasZA850 ? 1 : 0) +
                    (bHasAZ850 && bHasZA850 ? 1 : 0) +
                    (bHasAZ1300 ? 1 : 0) +
                    (bHasZA1300 ? 1 : 0) +
                    (bHasLength ? 1 : 0));

                cell = new System.Drawing.RectangleF(cell.Left + cell.Width, cell.Top, fColWidth, cell.Height);
                // Each optional column is placed only when its flag is set, and the cell moves
                // right by one column width only then, so columns stay packed with no gaps. The
                // average column needs both loss directions.
                if (bHasAZ850)
                {
                    BaseRects.Add("Loss_AZ", new CellItem(-1, Properties.Resources.tblLossAZr, Brushes.LightGray, cell));
                    cell.Offset(cell.Width, 0);
                }

                if (bHasZA850)
                {
                    BaseRects.Add("Loss_ZA", new CellItem(-1, Properties.Resources.tblLossZAr, Brushes.LightGray, cell));
                    cell.Offset(cell.Width, 0);
                }

                if (bHasAZ850 && bHasZA850)
                {
                    BaseRects.Add("AvgLoss", new CellItem(-1, Properties.Resources.tblAvgLoss, Brushes.LightGray, cell));
                    cell.Offset(cell.Width, 0);
                }

                if (bHasAZ1300)
                {
                    BaseRects.Add("ORL_AZ", new CellItem(-1, Properties.Resources.tblORLAZr, Brushes.LightGray, cell));
                    cell.Offset(cell.Width, 0);
                }

                if (bHasZA1300)
                {
                    BaseRects.Add("ORL_ZA", new CellItem(-1, Properties.Resources.tblORLZAr, Brushes.LightGray, cell));
                    cell.Offset(cell.Width, 0);
                }

                if (bHasLength)
                {
                    BaseRects.Add("Length", new CellItem(-1, String.Format(Properties.Resources.tblLength2, Distance.UnitsAbbrev(TRMRegistry.DistanceUnits)), Brushes.LightGray, cell));
                    cell.Offset(cell.Width, 0);
                }

                BaseRects.Add("Date", new CellItem(-1, Properties.Resources.tblDate, Brushes.LightGray, cell));
                cell.Offset(cell.Width, 0);

                BaseRects.Add("Time", new CellItem(-1, Properties.Resources.tblTime, Brushes.LightGray, cell));

                // Rows start directly under the header and span its full width. Height starts at
                // the header's bottom edge and grows with each row.
                cell = new System.Drawing.RectangleF(BaseRects["Header"].Rect.Left, BaseRects["Header"].Rect.Top + BaseRects["Header"].Rect.Height,
                    BaseRects["Header"].Rect.Width, size.Height);
                Height = BaseRects["Header"].Rect.Top + BaseRects["Header"].Rect.Height;

                // In single-fiber mode the row range is just the current fiber's index in the
                // sorted list. The early return above ensures that such an index exists.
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
                    // A negative start or end is replaced by the first row or by the fiber count,
                    // so the default range covers all fibers.
                    if (StartRow < 0)
                    {
                        StartRow = 0;
                    }
                    if (EndRow < 0)
                    {
                        EndRow = FiberNumbers.Count;
                    }
                }

                listRowIndex = new System.Collections.Generic.Dictionary<int, int>();
                nRowIndex = StartRow;
                for (nRow = StartRow; nRow < EndRow; nRow++)
                {
                    // A row is one text line tall for each distinct wavelength of its fiber. A
                    // fiber with 850 and 1300 items gets a row two lines tall.
                    cell = new System.Drawing.RectangleF(cell.Left, cell.Top, cell.Width, size.Height * listWaves[FiberNumbers[nRow]].Count);
                    BaseRects.Add("Row_" + nRow.ToString(), new CellItem(nRow, "", cell));
                    cell.Offset(0, cell.Height);
                    Height += cell.Height;
                    // This map links each fiber number in the page's row range to its row index.
                    // Items whose fiber falls outside the range fail the ContainsKey test below
                    // and are skipped.
                    listRowIndex.Add(FiberNumbers[nRow], nRow);
                    nRowIndex++;
                }

                // When the document does not allow sizing, the computed height is capped at
                // MaxHeight.
                Height += TopPadding + BottomPadding + 5;
                if (!Doc.AllowSizing)
                {
                    Height = Math.Min(MaxHeight, Height);
                }
                //Iterate through all the TestItems to put each in its proper cell
                listRows = new System.Collections.Generic.List<string>();
                for (int i = 0; i < Doc.OPMReports[Key].Items.Count; i++)
                {
                    OPMItem item = Doc.OPMReports[Key].Items[i];
                    if (listRowIndex.ContainsKey(item.FiberNumber))
                    {
                        int nFibNum = item.FiberNumber;
                        String sFibNum = nFibNum.ToString();
                        if (item.MeasurementType == MeasurementType.OPM || item.MeasurementType == MeasurementType.ORL)
                        {
                            String sBaseRect = string.Empty;
                            String sText = string.Empty;
                            // The fiber's row cell gives the top and full height used for its
                            // label and for its first wavelength line.
                            cell = BaseRects["Row_" + listRowIndex[item.FiberNumber].ToString()].Rect;
                            //Add Fiber and wavelength label
                            sBaseRect = sFibNum + "_Fiber";
                            // The fiber number label spans the whole row, so a fiber with several
                            // wavelengths shows its number once.
                            if (!BaseRects.ContainsKey(sBaseRect))
                            {
                                sText = sFibNum;
                                BaseRects.Add(sBaseRect, new CellItem(listRowIndex[item.FiberNumber], sText, new RectangleF(BaseRects["Fiber"].Rect.Left, cell.Top, BaseRects["Fiber"].Rect.Width, cell.Height)));
                            }
                            cell = new System.Drawing.RectangleF(BaseRects["Wavelength"].Rect.Left, cell.Top, BaseRects["Wavelength"].Rect.Width, size.Height);
                            // Every item walks all wavelengths of its fiber. Only the first item
                            // of a fiber finds the keys missing and creates the line cells; later
                            // items add nothing. Line keys join fiber number and wavelength, so
                            // fiber 3 at 1300 gives "31300_Wavelength", and its data cells put a
                            // column prefix in front, as in "Data_Loss_AZ31300_Wavelength".
                            for (nWavelength = 0; nWavelength < listWaves[item.FiberNumber].Count; nWavelength++)
                            {
                                sBaseRect = sFibNum + listWaves[item.FiberNumber][nWavelength].ToString() + "_Wavelength";
                                listRows.Add(sBaseRect);
                                if (!BaseRects.ContainsKey(sBaseRect))
                                {
                                    sText = listWaves[item.FiberNumber][nWavelength].ToString();
                                    BaseRects.Add(sBaseRect, new CellItem(listRowIndex[item.FiberNumber], sText, new RectangleF(BaseRects["Wavelength"].Rect.Left, cell.Top, BaseRects["Fiber"].Rect.Width, cell.Height)));

                                    // A data cell is created only for columns whose header exists.
                                    // The same flags guard the writes below, so every key looked
                                    // up there exists.
                                    if (bHasAZ850)
                                    {
                                        cell = new System.Drawing.RectangleF(BaseRects["Loss_AZ"].Rect.Left, cell.Top, BaseRects["Loss_AZ"].Rect.Width, cell.Height);
                                        BaseRects.Add("Data_Loss_AZ" + sBaseRect, new CellItem(listRowIndex[item.FiberNumber], "", cell));
                                    }

                                    if (bHasZA850)
                                    {
                                        cell = new System.Drawing.RectangleF(BaseRects["Loss_ZA"].Rect.Left, cell.Top, BaseRects["Loss_ZA"].Rect.Width, cell.Height);
                                        BaseRects.Add("Data_Loss_ZA" + sBaseRect, new CellItem(listRowIndex[item.FiberNumber], "", cell));
                                    }

                                    if (bHasAZ850 && bHasZA850)
                                    {
                                        cell = new System.Drawing.RectangleF(BaseRects["AvgLoss"].Rect.Left, cell.Top, BaseRects["AvgLoss"].Rect.Width, cell.Height);
                                        BaseRects.Add("Data_AvgLoss" + sBaseRect, new CellItem(listRowIndex[item.FiberNumber], "", cell));
                                    }

                                    if (bHasAZ1300)
                                    {
                                        cell = new System.Drawing.RectangleF(BaseRects["ORL_AZ"].Rect.Left, cell.Top, BaseRects["ORL_AZ"].Rect.Width, cell.Height);
                                        BaseRects.Add("Data_ORL_AZ" + sBaseRect, new CellItem(listRowIndex[item.FiberNumber], "", cell));
                                    }

                                    if (bHasZA1300)
                                    {
                                        cell = new System.Drawing.RectangleF(BaseRects["ORL_ZA"].Rect.Left, cell.Top, BaseRects["ORL_ZA"].Rect.Width, cell.Height);
                                        BaseRects.Add("Data_ORL_ZA" + sBaseRect, new CellItem(listRowIndex[item.FiberNumber], "", cell));
                                    }

                                    if (bHasLength)
                                    {
                                        cell = new System.Drawing.RectangleF(BaseRects["Length"].Rect.Left, cell.Top, BaseRects["Length"].Rect.Width, cell.Height);
                                        BaseRects.Add("Data_Length" + sBaseRect, new CellItem(listRowIndex[item.FiberNumber], "", cell));
                                    }

                                    cell = new System.Drawing.RectangleF(BaseRects["Date"].Rect.Left, cell.Top, BaseRects["Date"].Rect.Width, cell.Height);
                                    BaseRects.Add("Data_Date" + sBaseRect, new CellItem(listRowIndex[item.FiberNumber], "", cell));

                                    cell = new System.Drawing.RectangleF(BaseRects["Time"].Rect.Left, cell.Top, BaseRects["Time"].Rect.Width, cell.Height);
                                    BaseRects.Add("Data_Time" + sBaseRect, new CellItem(listRowIndex[item.FiberNumber], "", cell));

                                    // The cursor moves down one text line, so the next
                                    // wavelength's cells sit under this one.
                                    cell.Offset(0, cell.Height);
                                }
                            }

                            //Populate the data in the table
                            sText = sFibNum + item.WaveLength.ToString() + "_Wavelength";
                            listRows.Add(sText);
                            // GetValue returns text only when the item's direction and measurement
                            // type match the requested column, so each item fills just its own
                            // cells. Date and time fit every item, so for a fiber and wavelength
                            // they end up holding the last matching item's timestamp.
                            sData = GetValue(item, item.WaveLength, "Loss_AZ");
                            if (bHasAZ850 && sData.Length > 0)
                            {
                                BaseRects["Data_Loss_AZ" + sText].Text = sData;
                            }
                            sData = GetValue(item, item.WaveLength, "Loss_ZA");
                            if (bHasZA850 && sData.Length > 0)
                            {
                                BaseRects["Data_Loss_ZA" + sText].Text = sData;
                            }

                            sData = GetValue(item, item.WaveLength, "ORL_AZ");
                            if (bHasAZ1300 && sData.Length > 0)
                            {
                                BaseRects["Data_ORL_AZ" + sText].Text = sData;
                            }
                            sData = GetValue(item, item.WaveLength, "ORL_ZA");
                            if (bHasZA1300 && sData.Length > 0)
                            {
                                BaseRects["Data_ORL_ZA" + sText].Text = sData;
                            }

                            sData = GetValue(item, item.WaveLength, "Length");
                            if (bHasLength && sData.Length > 0)
                            {
                                BaseRects["Data_Length" + sText].Text = sData;
                            }

                            sData = GetValue(item, item.WaveLength, "Date");
                            if (sData.Length > 0)
                            {
                                BaseRects["Data_Date" + sText].Text = sData;
                            }
                            sData = GetValue(item, item.WaveLength, "Time");
                            if (sData.Length > 0)
                            {
                                BaseRects["Data_Time" + sText].Text = sData;
                            }
                        }
                    }
                }

                // The average column exists only when both loss directions do. It is computed from
                // the text already written to the two loss cells, which GetValue formatted with
                // two decimals.
                if (bHasAZ850 && bHasZA850)
                {
                    for (int nCellText = 0; nCellText < listRows.Count; nCellText++)
                    {
                        double fWaveAZ, fWaveZA, fWaveAvg;
                        string sCell;

                        fWaveAvg = 0d;
                        fWaveAZ = fWaveZA = 0d;
                        // A blank loss cell is left out of the count, so a single direction
                        // averages to itself. AZ 1.20 and ZA 1.40 give 2.60 / 2 = 1.30, and AZ
                        // 1.20 alone gives 1.20 / 1 = 1.20.
                        int nValues = 0;

                        sCell = "Data_Loss_AZ" + listRows[nCellText];
                        if (BaseRects[sCell].Text.Length > 0)
                        {
                            fWaveAZ = Convert.ToDouble(BaseRects[sCell].Text);
                            nValues++;
                        }

                        sCell = "Data_Loss_ZA" + listRows[nCellText];
                        if (BaseRects[sCell].Text.Length > 0)
                        {
                            fWaveZA = Convert.ToDouble(BaseRects[sCell].Text);
                            nValues++;
                        }

                        if (nValues > 0d)
                        {
                            fWaveAvg = (fWaveAZ + fWaveZA) / nValues;
                            sCell = "Data_AvgLoss" + listRows[nCellText]; ;
                            BaseRects[sCell].Text = fWaveAvg.ToString("0.00");
                        }
                    }
                    return;
                }
            }
            else
            {
                base.SizeElement(xgr);
            }
        }

        /// <summary>
        /// Returns the text for one column of one item, or an empty string when the item's
        /// wavelength differs from nWavelength or the item does not supply that column. Loss and
        /// return loss need a matching direction and measurement type. Length needs a valid length
        /// measurement. Date and time always produce text for any item with a matching wavelength.
        /// </summary>
        private String GetValue(OPMItem item, int nWavelength, string sType)
        {
            string sResult = string.Empty;
            if (item.WaveLength != nWavelength)
            {
                return sResult;
            }

            switch (sType)
            {
                case "Loss_AZ":
                    if (item.IsAZ && item.MeasurementType == MeasurementType.OPM)
                    {
                        sResult = item.Value.ToString("0.00");
                    }
                    break;
                case "Loss_ZA":
                    if (!item.IsAZ && item.MeasurementType == MeasurementType.OPM)
                    {
                        sResult = item.Value.ToString("0.00");
                    }
                    break;
                case "ORL_AZ":
                    if (item.IsAZ && item.MeasurementType == MeasurementType.ORL)
                    {
                        sResult = item.Value.ToString("0.00");
                    }
                    break;
                case "ORL_ZA":
                    if (!item.IsAZ && item.MeasurementType == MeasurementType.ORL)
                    {
                        sResult = item.Value.ToString("0.00");
                    }
                    break;
                case "Length":
                    if (item.FiberItem.LengthMeasurement != null && item.FiberItem.LengthMeasurement.IsValid)
                    {
                        sResult = item.FiberItem.Length.ToString("0.00", false);
                    }
                    break;
                case "Date":
                    sResult = item.TimeStamp.ToShortDateString();
                    break;
                case "Time":
                    sResult = item.TimeStamp.ToShortTimeString();
                    break;
            }
            return sResult;
        }
    }
}
