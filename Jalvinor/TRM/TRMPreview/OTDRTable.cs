/*
 * Lays out the summary table by filling BaseRects with header and data cells and growing the
 * element's Height as it goes. The header block is three text lines tall: group labels on the
 * first line and eight column labels on the two below. Traces from Doc are first reduced to one
 * per wavelength. Rows are then emitted in the order of Doc.WaveLengths, and wavelengths with no
 * trace are skipped. StartRow and EndRow bracket the data rows, so each CellItem's row number
 * places it in that range.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.XPath;

using PdfSharp.Drawing;
using Jalvinor.Windows.Otdr;

using Jalvinor.CF;
using Jalvinor.CF.AutoTest;
using Jalvinor.CF.OTDR;
using Jalvinor.CF.OTDR.Logic;
using Jalvinor.CF.Settings;
using Jalvinor.CF.TestData;

using Jalvinor.TRM.TRMPreview.Properties;

namespace Jalvinor.TRM.TRMPreview
{
    public class OTDRTable : BaseTable
    {
        internal override void SizeElement(XGraphics xgr)
        {
            CopyTopLevelElement(this);
            Key = Doc.GetPageKey(DataIndex);
            // Clearing first lets each sizing pass add the same keys again.
            BaseRects.Clear();

            // ContentRect must have a usable width before the header is derived from it, so the
            // base sizing is run when that width is negative.
            if (this.ContentRect.Width < 0) base.SizeElement(xgr);
            // One measured line of text sets every row height, and all vertical sizes below are
            // multiples of fSize.Height.
            SizeF fSize = XConvert.MeasureString(xgr, "Fiber", Font, (int)Width);
            XStringFormat XSFormat = new XStringFormat();
            XSFormat.Alignment = XStringAlignment.Center;
            XSFormat.LineAlignment = XLineAlignment.Center;

            float y = 5 + TopPadding;
            // The header sits 5 units inside the padded content area and is 10 narrower, leaving a
            // 5-unit margin on each side; one of its three lines holds the group labels and the
            // other two hold the column labels.
            RectangleF headerRect = new RectangleF(5 + LeftPadding, 5 + TopPadding, ContentRect.Width - 10, fSize.Height * 3);
            BaseRects.Add("Header", new CellItem(-1, headerRect));

            // Setup the first row
            headerRect = new RectangleF(headerRect.Left, y, headerRect.Width, fSize.Height);
            BaseRects.Add("HeaderRow0", new CellItem(-1, headerRect));
            // There are eight equal columns: the first group label spans five (wavelength to GIR)
            // and the second spans three (length, ORL, loss); for a header 400 wide each column is
            // 50, so the groups are 250 and 150.
            float width = BaseRects["Header"].Rect.Width / 8;
            float x = BaseRects["Header"].Rect.Left;

            headerRect = new RectangleF(x, y, width * 5, headerRect.Height);
            BaseRects.Add("HeaderCol0_0", new CellItem(-1, Resources.tblTraceSettings, Brushes.LightGray, headerRect));
            x += width * 5;

            headerRect = new RectangleF(x, y, width * 3, headerRect.Height);
            BaseRects.Add("HeaderCol0_1", new CellItem(-1, Resources.tblLinkResults, Brushes.LightGray, headerRect));

            // Setup the second row
            x = BaseRects["Header"].Rect.Left;
            // Column labels start one line below the group labels and are two lines tall, filling
            // the rest of the header.
            y += fSize.Height;
            headerRect = new RectangleF(BaseRects["Header"].Rect.Left, y, BaseRects["Header"].Rect.Width, fSize.Height * 2);
            BaseRects.Add("HeaderRow1", new CellItem(-1, headerRect));

            for (int i = 0; i < 8; i++)
            {
                headerRect = new RectangleF(x, y, width, headerRect.Height);
                BaseRects.Add("HeaderCol1_" + i.ToString(), new CellItem(-1, headerRect));
                x += width;
            }
            BaseRects["HeaderCol1_0"].Text = Resources.tblWavelength;
            BaseRects["HeaderCol1_0"].BackBrush = Brushes.LightGray;
            // Range and length labels carry the abbreviation of the configured distance unit,
            // matching the values the rows convert with InCurrentUnits.
            BaseRects["HeaderCol1_1"].Text = string.Format(Resources.tblRange, Distance.UnitsAbbrev(AppSettings.TRMRegistry.DistanceUnits));
            BaseRects["HeaderCol1_1"].BackBrush = Brushes.LightGray;
            BaseRects["HeaderCol1_2"].Text = Resources.tblPulseWidth;
            BaseRects["HeaderCol1_2"].BackBrush = Brushes.LightGray;
            BaseRects["HeaderCol1_3"].Text = Resources.tblAverages;
            BaseRects["HeaderCol1_3"].BackBrush = Brushes.LightGray;
            BaseRects["HeaderCol1_4"].Text = Resources.tblGIR;
            BaseRects["HeaderCol1_4"].BackBrush = Brushes.LightGray;
            BaseRects["HeaderCol1_5"].Text = string.Format(Resources.tblLength, Distance.UnitsAbbrev(AppSettings.TRMRegistry.DistanceUnits));
            BaseRects["HeaderCol1_5"].BackBrush = Brushes.LightGray;
            BaseRects["HeaderCol1_6"].Text = Resources.tblORL;
            BaseRects["HeaderCol1_6"].BackBrush = Brushes.LightGray;
            BaseRects["HeaderCol1_7"].Text = Resources.tblLoss;
            BaseRects["HeaderCol1_7"].BackBrush = Brushes.LightGray;

            // The starting height covers the header plus its offset and margins; each data row
            // adds one line height below it.
            Height = fSize.Height * 3 + 15 + TopPadding;
            // The first data row starts directly under the header, spans its full width and moves
            // down one line for every emitted row.
            RectangleF cellRect = new RectangleF(BaseRects["Header"].Rect.Left, BaseRects["Header"].Rect.Top + BaseRects["Header"].Rect.Height, BaseRects["Header"].Rect.Width, fSize.Height);
            List<CDrawnTrace> traces = Doc.GetTraces(this);

            if (traces.Count > 0)
            {
                Dictionary<string, CDrawnTrace> ourTraces = new Dictionary<string, CDrawnTrace>();

                // Only the first trace seen for each wavelength is kept, so later traces with the
                // same wavelength text do not appear in the table.
                for (int i = 0; i < traces.Count; i++)
                    if (!ourTraces.ContainsKey(traces[i].Wavelength.ToString()))
                        ourTraces.Add(traces[i].Wavelength.ToString(), traces[i]);

                StartRow = 0;
                int row = 0;
                for (int i = 0; i < Doc.WaveLengths.Count; i++)
                {
                    // The last character of each document wavelength entry is dropped so the rest
                    // can match a key built from a trace's Wavelength.ToString(); an empty entry
                    // would make Substring throw.
                    string WL = Doc.WaveLengths[i].Substring(0, Doc.WaveLengths[i].Length - 1);

                    if (ourTraces.ContainsKey(WL))
                    {
                        // Row numbers count only emitted rows, while the column keys below use the
                        // wavelength index i; both stay unique because each wavelength yields at
                        // most one row.
                        BaseRects.Add("Row_" + row.ToString(), new CellItem(row, cellRect));
                        x = BaseRects["Header"].Rect.Left;

                        for (int col = 0; col < 8; col++)
                        {
                            string key = "Col_" + i.ToString() + "_" + col.ToString();
                            RectangleF rect = new RectangleF(x, cellRect.Top, width, cellRect.Height);
                            string text = string.Empty;

                            switch (col)
                            {
                                case 0:
                                    text = WL;
                                    break;
                                case 1:
                                    text = ourTraces[WL].Range.InCurrentUnits.ToString(Format);
                                    break;
                                case 2:
                                    text = ourTraces[WL].PulseWidth.ToString();
                                    break;
                                case 3:
                                    text = ourTraces[WL].NumberOfAverages.ToString();
                                    break;
                                case 4:
                                    // The GIR column shows the trace's IOR to four decimals.
                                    text = ourTraces[WL].IOR.ToString("0.0000");
                                    break;
                                case 5:
                                    text = ourTraces[WL].LinkLength.InCurrentUnits.ToString("0.00");
                                    break;
                                case 6:
                                    text = (ourTraces[WL].LinkORL / -1000.0f).ToString("0.00");
                                    // An asterisk marks the ORL when the trace's launch or receive
                                    // cable flag is false, and the loss column below uses the same
                                    // rule.
                                    if (!ourTraces[WL].LaunchCable || !ourTraces[WL].ReceiveCable) text = "* " + text;
                                    break;
                                case 7:
                                    text = (ourTraces[WL].LinkLoss / 1000.0f).ToString("0.00");
                                    if (!ourTraces[WL].LaunchCable || !ourTraces[WL].ReceiveCable) text = "* " + text;
                                    break;
                            }
                            BaseRects.Add(key, new CellItem(row, text, rect));
                            x += width;
                        }
                        row++;
                        // Moving the cell rectangle and growing Height by the same line keeps the
                        // element's size in step with its rows.
                        cellRect.Offset(0, fSize.Height);
                        Height += fSize.Height;
                    }
                }
                // EndRow is one past the last row number; when there are no traces, no rows are
                // added and StartRow and EndRow are not assigned in this pass.
                EndRow = row;
            }
        }
    }
}
