/*
 * Builds a loss table for one fibre-table row: a fibre number column, then loss and optical return
 * loss columns for each direction, each split by wavelength. GetTraces finds the traces stored in
 * the same folder as that row's files. SizeElement sorts them into AZ and ZA groups by whether the
 * trace end matches the OTDR location. It then adds every header and data cell to BaseRects under
 * text keys and sets the height from the fibre rows in StartRow to EndRow. With no traces the
 * table takes no space and draws nothing.
 */
using System;
using PdfSharp.Drawing;
using System.Drawing;
using Jalvinor.TRM.TRMPreview.Properties;
using Jalvinor.Windows.Otdr;

namespace Jalvinor.TRM.TRMPreview
{
    public class OTDRLossTable : BaseTable
    {
        /// <summary>
        /// Returns an empty list when the job data has no Fiber table or the row at DataIndex has
        /// no files.
        /// </summary>
        private System.Collections.Generic.List<CDrawnTrace> GetTraces()
        {
            System.Collections.Generic.List<CDrawnTrace> dtList = new System.Collections.Generic.List<CDrawnTrace>();
            if (!Doc.JobDataReference.Data.Tables.Contains("Fiber"))
            {
                return dtList;
            }
            int nRow = DataIndex;
            System.Collections.Generic.List<string> lsFileNames = new System.Collections.Generic.List<string>();
            if (Doc.JobDataReference.Data.Tables["Fiber"].Rows.Count > nRow)
            {
                System.Data.DataRow dr = Doc.JobDataReference.Data.Tables["Fiber"].Rows[nRow];
                lsFileNames = (System.Collections.Generic.List<string>)dr["ContainedFileList"];
            }
            if (lsFileNames.Count > 0)
            {
                // Only the folder of the first listed file is used. A trace matches when its file
                // name begins with that folder text followed by a separator, so traces in deeper
                // folders under it are taken too.
                string s = System.IO.Path.GetDirectoryName(lsFileNames[0]);
                if (s.Length > 0 && !s.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) s += System.IO.Path.DirectorySeparatorChar;
                for (int j = 0; j < Doc.Traces.Count; j++)
                {
                    if (Doc.Traces[j].Item.FileName.StartsWith(s))
                    {
                        dtList.Add(Doc.Traces[j].Trace);
                    }
                }
            }
            return dtList;
        }
        internal override void SizeElement(XGraphics xgr)
        {
            System.Collections.Generic.List<CDrawnTrace> dtList = GetTraces();
            if (dtList.Count > 0)
            {
                bool bTrunks = false;
                bool bDrops = false;
                System.Collections.Generic.List<int> lWaveLenTrunks = new System.Collections.Generic.List<int>();
                System.Collections.Generic.List<int> lWaveLenDrops = new System.Collections.Generic.List<int>();
                // A trace whose EndOneSite differs from its OTDRLocation goes to the ZA group,
                // otherwise to AZ. Distinct wavelengths are kept per group. Distinct fibre numbers
                // are appended to FiberNumbers in the order first seen, which sets the row order.
                for (int i = 0; i < dtList.Count; i++)
                {
                    if (dtList[i].EndOneSite != dtList[i].OTDRLocation)
                    {
                        bDrops = true;
                        if (!lWaveLenDrops.Contains((int)dtList[i].Wavelength)) lWaveLenDrops.Add((int)dtList[i].Wavelength);
                    }
                    else
                    {
                        bTrunks = true;
                        if (!lWaveLenTrunks.Contains((int)dtList[i].Wavelength)) lWaveLenTrunks.Add((int)dtList[i].Wavelength);
                    }
                    if (!FiberNumbers.Contains((int)dtList[i].FiberNumber)) FiberNumbers.Add((int)dtList[i].FiberNumber);
                }
                // Sorting makes the wavelength sub-columns run from shortest to longest, left to
                // right.
                lWaveLenTrunks.Sort();
                lWaveLenDrops.Sort();
                CopyTopLevelElement(this);
                this.Key = Doc.GetPageKey(DataIndex);
                BaseRects.Clear();
                // Base sizing runs only when no width is set yet, so the cell layout below has a
                // width to divide.
                if (ContentRect.Width < 0)
                {
                    base.SizeElement(xgr);
                }
                // One text line, measured on the fibre label, sets every row height and the first
                // column's width.
                SizeF sfDef = XConvert.MeasureString(xgr, "Fiber", Font, (int)Width);
                // The header is two lines tall and inset by 5 from the padding on each side.
                // HeaderCol0 spans both lines, and HeaderRow0 is the first line to its right.
                RectangleF rf = new RectangleF(5 + LeftPadding, 5 + TopPadding, ContentRect.Width - 10, sfDef.Height * 2);
                BaseRects.Add("Header", new CellItem(-1, rf));
                RectangleF rf2 = new RectangleF(rf.Left, rf.Top, sfDef.Width, rf.Height);
                BaseRects.Add("HeaderCol0", new CellItem(-1, Resources.tblFiberNum, Brushes.LightGray, rf2));
                rf = new RectangleF(rf.Left + rf2.Width, rf.Top, rf.Width - rf2.Width, sfDef.Height);
                BaseRects.Add("HeaderRow0", new CellItem(-1, rf));
                // With both groups, the rest of the first line is cut into four equal columns in
                // the order loss AZ, loss ZA, ORL AZ, ORL ZA. With one group it is cut in two. For
                // example, 400 units gives 100 per column with both groups and 200 with one.
                if (bTrunks && bDrops)
                {
                    float fCellWidth = rf.Width / 4;
                    rf2 = new RectangleF(rf.Left, rf.Top, fCellWidth, rf.Height);
                    BaseRects.Add("HeaderCol1", new CellItem(-1, Resources.tblLossAZ, Brushes.LightGray, rf2));
                    rf2.Offset(fCellWidth, 0);
                    BaseRects.Add("HeaderCol2", new CellItem(-1, Resources.tblLossZA, Brushes.LightGray, rf2));
                    rf2.Offset(fCellWidth, 0);
                    BaseRects.Add("HeaderCol3", new CellItem(-1, Resources.tblORLAZ, Brushes.LightGray, rf2));
                    rf2.Offset(fCellWidth, 0);
                    BaseRects.Add("HeaderCol4", new CellItem(-1, Resources.tblORLZA, Brushes.LightGray, rf2));
                }
                else if (bTrunks)
                {
                    float fCellWidth = rf.Width / 2;
                    rf2 = new RectangleF(rf.Left, rf.Top, fCellWidth, rf.Height);
                    BaseRects.Add("HeaderCol1", new CellItem(-1, Resources.tblLossAZ, Brushes.LightGray, rf2));
                    rf2.Offset(fCellWidth, 0);
                    BaseRects.Add("HeaderCol3", new CellItem(-1, Resources.tblORLAZ, Brushes.LightGray, rf2));
                }
                else if (bDrops)
                {
                    float fCellWidth = rf.Width / 2;
                    rf2 = new RectangleF(rf.Left, rf.Top, fCellWidth, rf.Height);
                    BaseRects.Add("HeaderCol2", new CellItem(-1, Resources.tblLossZA, Brushes.LightGray, rf2));
                    rf2.Offset(fCellWidth, 0);
                    BaseRects.Add("HeaderCol4", new CellItem(-1, Resources.tblORLZA, Brushes.LightGray, rf2));
                }
                // The second header line holds one sub-column per wavelength inside each group
                // column, keyed by column prefix plus wavelength, such as LossAZ1310.
                rf.Offset(0, sfDef.Height);
                BaseRects.Add("HeaderRow1", new CellItem(-1, rf));
                if (bTrunks)
                {
                    // A group column is split evenly, so a 100-wide LossAZ column with wavelengths
                    // 1310 and 1550 gives two 50-wide cells.
                    float fCellWidth = (BaseRects["HeaderCol1"].Rect).Width / lWaveLenTrunks.Count;
                    rf2 = new RectangleF((BaseRects["HeaderCol1"].Rect).Left, BaseRects["HeaderRow1"].Rect.Top, fCellWidth, BaseRects["HeaderRow1"].Rect.Height);
                    for (int i = 0; i < lWaveLenTrunks.Count; i++)
                    {
                        BaseRects.Add("LossAZ" + lWaveLenTrunks[i], new CellItem(-1, lWaveLenTrunks[i] + " nm", Brushes.LightGray, rf2));
                        rf2.Offset(fCellWidth, 0);
                    }
                    fCellWidth = (BaseRects["HeaderCol3"].Rect).Width / lWaveLenTrunks.Count;
                    rf2 = new RectangleF((BaseRects["HeaderCol3"].Rect).Left, BaseRects["HeaderRow1"].Rect.Top, fCellWidth, BaseRects["HeaderRow1"].Rect.Height);
                    for (int i = 0; i < lWaveLenTrunks.Count; i++)
                    {
                        BaseRects.Add("ORLAZ" + lWaveLenTrunks[i], new CellItem(-1, lWaveLenTrunks[i] + " nm", Brushes.LightGray, rf2));
                        rf2.Offset(fCellWidth, 0);
                    }
                }
                if (bDrops)
                {
                    float fCellWidth = (BaseRects["HeaderCol2"].Rect).Width / lWaveLenDrops.Count;
                    rf2 = new RectangleF((BaseRects["HeaderCol2"].Rect).Left, BaseRects["HeaderRow1"].Rect.Top, fCellWidth, BaseRects["HeaderRow1"].Rect.Height);
                    for (int i = 0; i < lWaveLenDrops.Count; i++)
                    {
                        BaseRects.Add("LossZA" + lWaveLenDrops[i], new CellItem(-1, lWaveLenDrops[i] + " nm", Brushes.LightGray, rf2));
                        rf2.Offset(fCellWidth, 0);
                    }
                    fCellWidth = (BaseRects["HeaderCol4"].Rect).Width / lWaveLenDrops.Count;
                    rf2 = new RectangleF((BaseRects["HeaderCol4"].Rect).Left, BaseRects["HeaderRow1"].Rect.Top, fCellWidth, BaseRects["HeaderRow1"].Rect.Height);
                    for (int i = 0; i < lWaveLenDrops.Count; i++)
                    {
                        BaseRects.Add("ORLZA" + lWaveLenDrops[i], new CellItem(-1, lWaveLenDrops[i] + " nm", Brushes.LightGray, rf2));
                        rf2.Offset(fCellWidth, 0);
                    }
                }
                // Unset row bounds cover all fibres, while a range set from outside limits the
                // table to part of them.
                if (StartRow < 0) this.StartRow = 0;
                if (EndRow < 0) this.EndRow = (FiberNumbers.Count);
                // Maps each fibre number to its row index, which both positions the data cells and
                // tags each CellItem with its row.
                System.Collections.Generic.Dictionary<int, int> dFibers = new System.Collections.Generic.Dictionary<int, int>();
                // Height counts two header lines, then one line per row, then padding plus 5 for
                // the inset.
                Height = sfDef.Height * 2;
                rf = new RectangleF((BaseRects["Header"].Rect).Left, rf.Top, BaseRects["Header"].Rect.Width, sfDef.Height);
                for (int i = StartRow; i < EndRow; i++)
                {
                    // Each row sits one line below the previous, starting one line under the
                    // second header line.
                    rf.Offset(0, sfDef.Height);
                    BaseRects.Add("Row_" + i, new CellItem(i, "", rf));
                    Height += sfDef.Height;
                    dFibers.Add(FiberNumbers[i], i);
                }
                Height += TopPadding + BottomPadding + 5;
                // Traces for fibres outside the row range are skipped. Data cells take the left
                // edge and width of the matching wavelength header and the row of the trace's
                // fibre.
                for (int i = 0; i < dtList.Count; i++)
                {
                    if (dFibers.ContainsKey((int)dtList[i].FiberNumber))
                    {
                        int nFiberNo = (int)dtList[i].FiberNumber;
                        rf = (BaseRects["Row_" + dFibers[nFiberNo].ToString()]).Rect;
                        // The fibre number cell is added once per fibre, however many traces that
                        // fibre has.
                        if (!BaseRects.ContainsKey("Fiber" + nFiberNo.ToString()))
                        {
                            rf2 = new RectangleF(rf.Left, rf.Top, (BaseRects["HeaderCol0"].Rect).Width, rf.Height);
                            BaseRects.Add("Fiber" + nFiberNo.ToString(), new CellItem(dFibers[(int)dtList[i].FiberNumber], nFiberNo.ToString(), rf2));
                        }
                        if (dtList[i].EndOneSite != dtList[i].OTDRLocation)
                        {
                            rf2 = new RectangleF((BaseRects["LossZA" + dtList[i].Wavelength]).Rect.Left, rf.Top,
                                ( BaseRects["LossZA" + dtList[i].Wavelength]).Rect.Width, rf.Height);
                            // The trace index is part of the key, so two traces with the same
                            // fibre and wavelength still get separate entries. Loss is divided by
                            // 1000, so 350 becomes 0.35 before formatting with Format, and ORL by
                            // -1000, so -45000 becomes 45.
                            BaseRects.Add("LossZA" + i + "_" + dtList[i].Wavelength + nFiberNo, 
                                new CellItem(dFibers[(int)dtList[i].FiberNumber], (dtList[i].LinkLoss/ 1000.0f).ToString(Format),
                                    rf2));
                            rf2 = new RectangleF((BaseRects["ORLZA" + dtList[i].Wavelength]).Rect.Left, rf.Top,
                                (BaseRects["ORLZA" + dtList[i].Wavelength]).Rect.Width, rf.Height);
                            BaseRects.Add("ORLZA" + i + "_" + dtList[i].Wavelength + nFiberNo, 
                                new CellItem(dFibers[(int)dtList[i].FiberNumber], (dtList[i].LinkORL / -1000.0f).ToString(Format),
                                    rf2));
                        }
                        else
                        {
                            rf2 = new RectangleF((BaseRects["LossAZ" + dtList[i].Wavelength]).Rect.Left, rf.Top,
                                (BaseRects["LossAZ" + dtList[i].Wavelength]).Rect.Width, rf.Height);
                            BaseRects.Add("LossAZ" + i + "_" + dtList[i].Wavelength + nFiberNo, 
                                new CellItem(dFibers[(int)dtList[i].FiberNumber], (dtList[i].LinkLoss/ 1000.0f).ToString(Format),
                                    rf2));

                            rf2 = new RectangleF((BaseRects["ORLAZ" + dtList[i].Wavelength]).Rect.Left, rf.Top,
                                (BaseRects["ORLAZ" + dtList[i].Wavelength]).Rect.Width, rf.Height);
                            BaseRects.Add("ORLAZ" + i + "_" + dtList[i].Wavelength + nFiberNo, 
                                new CellItem(dFibers[(int)dtList[i].FiberNumber], (dtList[i].LinkORL / - 1000.0f).ToString(Format),
                                    rf2));
                        }
                    }
                }
            }
            else
            {
                // With no traces the table is collapsed to zero size, with no background and no
                // text.
                SkipRenderBackground = true;
                Height = 0;
                Width = 0;
                Text = string.Empty;
            }
        }
    }
}
