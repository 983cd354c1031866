/*
 * Builds the event table: a header of seven labelled columns, then one row for each event of every
 * trace, in trace order and then event order. Each row has a wavelength cell filled only on a
 * trace's first event, and an event number that restarts at 1 for each trace. It also has a
 * location, an icon cell and three numeric cells. The icon name comes from classifying the event,
 * and the matching GIF is read from the template Images folder. The constructor needs the same
 * folder, because it loads seven icons up front.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using PdfSharp.Drawing;
using Jalvinor.Windows.Otdr;

using Jalvinor.CF;
using Jalvinor.CF.OTDR;
using Jalvinor.CF.OTDR.Logic;

using Jalvinor.TRM.TRMPreview.Properties;

namespace Jalvinor.TRM.TRMPreview
{
    public class OTDREvents : BaseTable
    {
        /// <summary>
        /// Holds the icons loaded at construction, keyed by file name without the .gif extension.
        /// </summary>
        private Dictionary<string, Image> eventImages = new Dictionary<string, Image>();

        /// <summary>
        /// Image.FromFile throws when a file is absent, so creating the table requires all seven
        /// GIFs under TemplatePath's Images folder.
        /// </summary>
        public OTDREvents()
        {
            AddImage("EIEnd");
            AddImage("EIMultiple");
            AddImage("EINonRef");
            AddImage("EISingleRef");
            AddImage("EIStart");
            AddImage("EISpan");
            AddImage("EIGainer");
        }

        /// <summary>
        /// Checks run in priority order and the first match wins: span, the two TR marker types,
        /// end, start, multiple, reflective single, gainer, then non-reflective. For example, a
        /// reflective Single event that is also a gainer gets EISingleRef. End and start also match
        /// the comments "Link End" and "Link Start" when Type differs. Every returned name needs a
        /// GIF in the Images folder, because sizing loads the file by this name.
        /// </summary>
        private string GetEventIcon(CEvent oEvent)
        {
            if (oEvent.IsSpan) return "EISpan";

            if (oEvent.TRType == TREventType.EndMarker) return "EITRend";

            if (oEvent.TRType == TREventType.SegmentMarker) return "EITRmarker";

            if (oEvent.Type == EventTypes.End || oEvent.Comment == "Link End") return "EIEnd";

            if (oEvent.Type == EventTypes.Start || oEvent.Comment == "Link Start") return "EIStart";

            if (oEvent.Type == EventTypes.Multiple) return "EIMultiple";

            if (oEvent.Type == EventTypes.Single && oEvent.IsReflective) return "EISingleRef";

            if (oEvent.IsGainer) return "EIGainer";

            return "EINonRef";
        }

        /// <summary>
        /// The dictionary rejects a second image under the same name, so each name can be added
        /// only once.
        /// </summary>
        private void AddImage(string sName)
        {
            string localPath = Path.Combine(AppSettings.TRMRegistry.TemplatePath, "Images");
            eventImages.Add(sName, Image.FromFile(Path.Combine(localPath, sName + ".gif")));
        }

        internal override void SizeElement(XGraphics xgr)
        {
            // Base sizing runs first so ContentRect is available, and the check below repeats it
            // only if the width is still negative.
            base.SizeElement(xgr);
            CopyTopLevelElement(this);
            Key = Doc.GetPageKey(DataIndex);
            BaseRects.Clear();

            if (this.ContentRect.Width < 0) base.SizeElement(xgr);
            SizeF fSize = XConvert.MeasureString(xgr, "Fiber", Font, (int)Width);
            XStringFormat XSFormat = new XStringFormat();
            XSFormat.Alignment = XStringAlignment.Center;
            XSFormat.LineAlignment = XLineAlignment.Center;

            // Rows are one text line plus 3 units of spacing, and the header is two rows tall.
            float height = fSize.Height + 3;
            float y = 5 + TopPadding;
            RectangleF headerRect = new RectangleF(5 + LeftPadding, 5 + TopPadding, ContentRect.Width - 10, height * 2);
            BaseRects.Add("Header", new CellItem(-1, headerRect));

            float x = headerRect.Left;
            // Column widths are percentages of the header width: 15 for the wavelength, 10 for the
            // event number and 15 for each of the other five, totalling 100; a header 500 wide
            // gives 75, 50 and five columns of 75.
            float width = headerRect.Width * 15 / 100;
            headerRect = new RectangleF(x, headerRect.Top, width, headerRect.Height);
            BaseRects.Add("HeaderCol0_0", new CellItem(-1, Resources.tblWavelength, Brushes.LightGray, headerRect));
            x += width;

            width = BaseRects["Header"].Rect.Width * 10 / 100;
            headerRect = new RectangleF(x, headerRect.Top, width, headerRect.Height);
            BaseRects.Add("HeaderCol0_1", new CellItem(-1, Resources.tblNum, Brushes.LightGray, headerRect));
            x += width;

            width = BaseRects["Header"].Rect.Width * 15 / 100;
            headerRect = new RectangleF(x, headerRect.Top, width, headerRect.Height);
            BaseRects.Add("HeaderCol0_2", new CellItem(-1, string.Format(Resources.tblLocation, Distance.UnitsAbbrev(AppSettings.TRMRegistry.DistanceUnits)), Brushes.LightGray, headerRect));
            x += width;

            width = BaseRects["Header"].Rect.Width * 15 / 100;
            headerRect = new RectangleF(x, headerRect.Top, width, headerRect.Height);
            BaseRects.Add("HeaderCol0_3", new CellItem(-1, Resources.tblType, Brushes.LightGray, headerRect));
            x += width;

            width = BaseRects["Header"].Rect.Width * 15 / 100;
            headerRect = new RectangleF(x, headerRect.Top, width, headerRect.Height);
            BaseRects.Add("HeaderCol0_4", new CellItem(-1, Resources.tblLeadIn, Brushes.LightGray, headerRect));
            x += width;

            width = BaseRects["Header"].Rect.Width * 15 / 100;
            headerRect = new RectangleF(x, headerRect.Top, width, headerRect.Height);
            BaseRects.Add("HeaderCol0_5", new CellItem(-1, Resources.tblReflectance, Brushes.LightGray, headerRect));
            x += width;

            width = BaseRects["Header"].Rect.Width * 15 / 100;
            headerRect = new RectangleF(x, headerRect.Top, width, headerRect.Height);
            BaseRects.Add("HeaderCol0_6", new CellItem(-1, Resources.tblLoss, Brushes.LightGray, headerRect));

            // Height starts at the header's top offset plus its two rows and a 10-unit margin, and
            // each event adds one row height.
            Height = y + height * 2 + 10;
            RectangleF cellRect = new RectangleF(BaseRects["Header"].Rect.Left, BaseRects["Header"].Rect.Top + BaseRects["Header"].Rect.Height, BaseRects["Header"].Rect.Width, height);
            List<CDrawnTrace> traces = Doc.GetTraces(this);

            StartRow = 0;
            int eventCounter = 0;
            string localPath = Path.Combine(AppSettings.TRMRegistry.TemplatePath, "Images");
            
            // eventCounter runs across all traces, so row numbers are unique in the whole table,
            // while the column keys combine trace index, event index and column.
            for (int i = 0; i < traces.Count; i++)
            {
                for (int j = 0; j < traces[i].Events.Count; j++)
                {
                    BaseRects.Add("Row_" + eventCounter.ToString(), new CellItem(eventCounter, cellRect));

                    for (int k = 0; k < 7; k++)
                    {
                        string key = "Col_" + i.ToString() + "_" + j.ToString() + "_" + k.ToString();
                        // Data cells reuse the left edge and width of the header cell with the
                        // same column index, which keeps the columns aligned.
                        RectangleF rect = new RectangleF(BaseRects["HeaderCol0_" + k.ToString()].Rect.Left, cellRect.Top, BaseRects["HeaderCol0_" + k.ToString()].Rect.Width, cellRect.Height);
                        string text = string.Empty;
                        Image image = null;

                        switch (k)
                        {
                            case 0:
                                // The wavelength is written once per trace, on its first event,
                                // and the cell is left blank for the rest.
                                if (j == 0) text = traces[i].Wavelength.ToString();
                                break;
                            case 1:
                                text = (j + 1).ToString();
                                break;
                            case 2:
                                text = ((Distance)traces[i].Events[j].Location).InCurrentUnits.ToString(Format);
                                break;
                            case 3:
                                // The icon is read from disk for each event under the name chosen
                                // by GetEventIcon; a missing file makes Image.FromFile throw.
                                image = Image.FromFile(Path.Combine(localPath, this.GetEventIcon(traces[i].Events[j]) + ".gif"));
                                break;
                            case 4:
                                text = traces[i].Events[j].LeadinLoss.ToString(Format);
                                break;
                            case 5:
                                text = traces[i].Events[j].Reflectance.ToString(Format);
                                break;
                            case 6:
                                // A loss of exactly zero shows the EmptyField resource text
                                // instead of a formatted number.
                                if (traces[i].Events[j].Loss != 0) text = traces[i].Events[j].Loss.ToString(Format);
                                else
                                {
                                    text = Resources.EmptyField;
                                }
                                break;
                        }
                        // Icon cells carry an image and no text, and all other columns carry text,
                        // which may be empty.
                        if (image != null) BaseRects.Add(key, new CellItem(eventCounter, image, rect));
                        else BaseRects.Add(key, new CellItem(eventCounter, text, rect));
                    }
                    eventCounter++;
                    cellRect.Offset(0, height);
                    Height += height;
                }
                // A one-unit gap separates each trace's block of rows from the next.
                cellRect.Offset(0, 1);
            }
            // EndRow equals the total number of events across all traces, one past the last row
            // number.
            EndRow = eventCounter;
        }
    }
}
