/*
 * Resolves, formats and draws one text field on a printed report page. SizeElement drives the
 * work: it calls QueryDataSource, which picks a reader by DataSource (a job table, trace data,
 * power-meter reports, images, settings, user or registry values) and then applies an optional
 * formula and a date or number format. The text is shortened to MaxLength and measured, and it
 * wraps to the available width when Wrap is set. PositionElement then reports a non-empty field to
 * the document, and Render draws the stored Text. Both of these read the Text that sizing
 * produced, so SizeElement must run before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Jalvinor.CF.AutoTest.Logic;

namespace Jalvinor.TRM.TRMPreview
{
    /// <summary>
    /// A report field whose value is looked up afresh on each sizing pass. Which value it shows is
    /// decided by members it uses but does not declare here: DataSource, Field, Function, Format,
    /// DataIndex, Index and the Wrap and size settings. Operator and Property are declared here.
    /// </summary>
    public class Data : Element 
    {
        /// <summary>
        /// Backing value for Operator; in this class it is only stored and returned, and no lookup
        /// reads it.
        /// </summary>
        string msOperator = string.Empty;
        /// <summary>
        /// Backing value for Property. It holds a sub-selector such as passed, count or isvaliddate
        /// for the power-meter and calibration-date lookups. GetOPMInfoValue may fill it in itself.
        /// </summary>
        string msProperty = string.Empty;

        /// <summary>
        /// Both constructors make sure the test standards are loaded, so rule checks in the
        /// power-meter lookups have standards to work with.
        /// </summary>
        public Data()
        {
            LoadRules();
        }

        /// <summary>
        /// Does the same rule loading as the parameterless constructor and nothing else.
        /// </summary>
        public Data(string sPath)
        {
            LoadRules();
        }

        public string Operator
        {
            get { return msOperator; }
            set { msOperator = value; }
        }

        /// <summary>
        /// Setting this before a query changes what the power-meter and calibration-date lookups
        /// return. The default power-meter branch also writes the second part of Field into it when
        /// it is empty, and that value then stays for every later query on this field.
        /// </summary>
        public string Property
        {
            get { return msProperty; }
            set { msProperty = value; }
        }

        /// <summary>
        /// Recomputes Text from the data source on every call, then derives Width and Height from
        /// the measured text plus padding before base sizing runs.
        /// </summary>
        internal override  void SizeElement(PdfSharp.Drawing.XGraphics xgr)
        {
            this.Text = QueryDataSource(null);
            // Over-long text is cut back to a word or punctuation break near the limit and gets
            // "..." appended. Example: MaxLength 20 and "The quick brown fox jumps over". The last
            // space inside the first 20 characters is at index 19, which is not more than 10
            // characters before the limit, so the text becomes "The quick brown fox...".
            if (MaxLength > 0 && Text.Length > MaxLength)
            {
                int nIndex = Text.Substring(0, MaxLength).LastIndexOfAny(" .,;".ToCharArray());
                // With no break character, or one more than 10 characters before the limit, the
                // text is cut hard at MaxLength. The "..." is added on top of that, so the shown
                // text can be up to MaxLength + 3 characters long.
                if (nIndex < 0 || nIndex < MaxLength - 10)
                {
                    nIndex = MaxLength;
                }
                this.Text = Text.Substring(0, nIndex) + "...";
            }
            // Spaces are swapped for '#' only in this measuring copy, so each space is measured as
            // a visible glyph; the drawn Text keeps its real spaces.
            string sText = Text;
            sText = sText.Replace(" ", "#");
            SizeF fSz = XConvert.SizeF(xgr.MeasureString(sText, Font));
            // Without Wrap the size is that of a single unbroken line; with Wrap the same text is
            // measured again against a width limit, which makes it taller.
            if (Wrap)
            {
                float width = MaxWidth;
                // A negative MaxWidth means no width was given. The nearest ancestor that has a
                // size supplies it: that ancestor's content width minus its horizontal padding and
                // the direct parent's left and right offsets.
                if (MaxWidth < 0)
                {
                    SizingParent sizingParent = new SizingParent();
                    GetParentWithSize(Parent, ref sizingParent);
                    width = sizingParent.ParentWithWidth.ContentRect.Width - sizingParent.HorizPadding - Parent.LeftOffset - Parent.RightOffset;
                }
                // The text is laid out in 90% of the room it has, so the measured height allows
                // for the extra lines this causes. Example: a width of 200 is measured as 180.
                fSz = XConvert.MeasureString(xgr, sText, Font, (int)(width * .9));
            }
            // Padding is added on both axes after measuring, so Width and Height are the outer
            // size that base sizing and later positioning work with.
            Width = fSz.Width + (LeftPadding + RightPadding);
            Height = fSz.Height + (TopPadding + BottomPadding);
            base.SizeElement(xgr);
        }

        /// <summary>
        /// Positions the field through the base class, then marks the document as holding data only
        /// when the field has text. Empty fields leave that mark untouched.
        /// </summary>
        internal override void PositionElement(PdfSharp.Drawing.XGraphics xgr)
        {
            base.PositionElement(xgr);
            if (this.Text.Length > 0) Doc.SetContainsData(this);
        }

        /// <summary>
        /// Draws the Text stored by sizing. All coordinates and the font size go through
        /// ScaleValue, so the page scale is applied here and not during sizing.
        /// </summary>
        internal override void Render(PdfSharp.Drawing.XGraphics xgr)
        {
            // An element flagged not to render draws nothing, not even its base drawing.
            if (!RenderElement) return;
            // The font is rebuilt on each call at the scaled size, with the same face name as
            // Font.
            PdfSharp.Drawing.XFont xfont = new PdfSharp.Drawing.XFont(Font.Name, ScaleValue((float)Font.Size));
            float x = ScaleValue(X);
            float y = ScaleValue(Y);
            float width = ScaleValue(Width);
            float height = ScaleValue(Height);
            // An empty field skips everything, including the base drawing, so it leaves no mark on
            // the page.
            if (Text.Length > 0)
            {
                base.Render(xgr);
                // Wrapped text is drawn into the scaled box, with 10 units added to its height so
                // the last line is not left out of the box.
                if (Wrap)
                {
                    xgr.DrawString(this.Text, xfont, XConvert.Brush(ForeBrush)
                        , XConvert.Rect(new RectangleF(x, y, width, height + 10)), PdfSharp.Drawing.XStringFormat.TopLeft);
                }
                else
                {
                    // Unwrapped text is drawn from a single top-left point with no box, so nothing
                    // limits it to Width.
                    xgr.DrawString(Text, xfont, XConvert.Brush(ForeBrush), XConvert.Point(new PointF(x, y)), PdfSharp.Drawing.XStringFormat.TopLeft);
                }
            }
        }

        /// <summary>
        /// Returns the field's text in four steps: a job-table lookup or a named reader, then
        /// Function, then Format. testElement goes only to the trace readers, where a non-null
        /// element makes them read that element's trace instead of this one's. Any empty result
        /// skips both the formula and the formatting.
        /// </summary>
        public string QueryDataSource(Element testElement)
        {
            string sResult = string.Empty;
            // A DataSource that names a table in the job data always goes to the table lookup,
            // even if it also matches one of the reader names below.
            if (Doc.JobDataReference.Data.Tables.Contains(DataSource))
            {
                sResult = GetDataTableValue();
            }
            else
            {
                switch(DataSource)
                {
                    case "OTDREnum":
                        sResult = GetOTDREnumValue(testElement);
                        break;
                    case "OTDRInfo":
                        sResult = GetOTDRInfoValue(testElement);
                        break;
                    case "OPMCableInfo":
                    case "OPMFiberInfo":
                    case "OPMInfo":
                        sResult = GetOPMInfoValue();
                        break;
                    case "ImageInfo":
                        sResult = GetImageInfoValue();
                        break;
                    // PageInfo, Page and any name not listed leave the result empty.
                    case "PageInfo":
                        break;
                    case "Page":
                        break;
                    case "Settings":
                        sResult = Doc.GetSettingsValue(Field);
                        break;
                    case "User":
                        sResult = Doc.GetUserValue(Field);
                        break;
                    case "Registry":
                        sResult = Doc.GetRegistryValue(Field);
                        break;
                    default:
                        break;
                }
            }

            // The value is put into the Function expression and evaluated, and the result is
            // turned back into text.
            if (sResult.Length > 0 && Function.Length > 0)
            {
                string sFunction = Function;
                // Every letter n in the expression is replaced, and commas in the value become
                // dots first so the calculator sees a dot decimal. Example: value "1,5" and
                // Function "n*2" give "1.5*2", which evaluates to 3.
                sFunction = sFunction.Replace("n", sResult.Replace(",", "."));
                Jalvinor.TRM.Calc.mcCalc calc = new Jalvinor.TRM.Calc.mcCalc();
                sResult = calc.evaluate(sFunction).ToString();
            }
            // Format is applied only to a non-empty value. If any parse or format step throws, the
            // empty catch keeps the value as it stood after the formula.
            if (sResult.Length > 0 && Format.Length > 0)
            {
                try
                {
                    // "Long" and "Short" are keywords for the long and short date forms. Any other
                    // Format is a custom .NET pattern, used for a date-time or a number depending
                    // on the value.
                    if (Format == "Long")
                    {
                        DateTime dtTime = System.Convert.ToDateTime(sResult, System.Globalization.CultureInfo.InvariantCulture);
                        sResult = dtTime.ToLongDateString();
                    }
                    else if (Format == "Short")
                    {
                        DateTime dtTime = System.Convert.ToDateTime(sResult, System.Globalization.CultureInfo.InvariantCulture);
                        sResult = dtTime.ToShortDateString();
                    }
                    else if (sResult.IndexOfAny(":/".ToCharArray()) > 0)
                    {
                        DateTime dtTime = System.Convert.ToDateTime(sResult, System.Globalization.CultureInfo.InvariantCulture);
                        sResult = dtTime.ToString(Format);
                    }
                    else
                    {
                        // Other values are parsed as numbers with the current culture. Example:
                        // "12.3456" with Format "0.00" gives "12.35" when the culture uses a dot.
                        double dblResult = System.Convert.ToDouble(sResult);
                        sResult = dblResult.ToString(Format);
                    }
                }
                catch { };
            }
            return sResult;
        }

        /// <summary>
        /// Builds computed values for a job table whose Field is not a real column. It starts from
        /// the Fiber row at DataIndex and climbs through ParentID values, each used as a row
        /// position in the parent table. Then it counts cables, fibers and result types below the
        /// chosen row. The Field names at the end pick which tally is returned as text.
        /// </summary>
        private string GetCount()
        {
            string sResult = string.Empty;
            int nFibers = 0;
            int nCables = 0;
            int nTraces = 0;
            // Maps each result type to the number of fibers that have at least one file of that
            // type. It is not a count of files.
            System.Collections.Generic.Dictionary<Jalvinor.CF.Settings.ResultsItemType, int> dictResultTypeCount 
                = new System.Collections.Generic.Dictionary<Jalvinor.CF.Settings.ResultsItemType, int>();
            DataRow row = Doc.JobDataReference.Data.Tables["Fiber"].Rows[DataIndex];
            List<int> lstWaveLengths = new List<int>();
            bool isFiberValid = false;
            
            // Cable: finds the cable row from the fiber's ParentID, then counts every fiber whose
            // ParentID equals that cable position.
            if (DataSource == "Cable")
            {
                int nCableIndex = System.Convert.ToInt32(row["ParentID"]);
                row = Doc.JobDataReference.Data.Tables["Cable"].Rows[nCableIndex];
                for (int i = 0; i < Doc.JobDataReference.Data.Tables["Fiber"].Rows.Count; i++)
                {
                    int nParentCableID = System.Convert.ToInt32(Doc.JobDataReference.Data.Tables["Fiber"].Rows[i]["ParentID"]);
                    if (nParentCableID == nCableIndex)
                    {
                        nFibers++;
                        // Each fiber row holds its list of result files. The type of each file is
                        // worked out from the file itself.
                        List<string> lstFiles = (List<string>)Doc.JobDataReference.Data.Tables["Fiber"].Rows[i]["ContainedFileList"];
                        // This list is reset for every fiber, so a fiber with two trace files and
                        // one power-meter file adds 1 to Trace and 1 to the optical-results type,
                        // not 2 and 1.
                        List<Jalvinor.CF.Settings.ResultsItemType> lstAdded = new List<Jalvinor.CF.Settings.ResultsItemType>();
                        for (int j = 0; j < lstFiles.Count; j++)
                        {
                            Jalvinor.CF.Settings.ResultsItemType nrt = Jalvinor.CF.TestData.TreeItem.GetTypeFromFile(lstFiles[j]);
                            // Power-meter result files trigger a scan of the report for the
                            // current page. It gathers each distinct wavelength and checks the
                            // power readings.
                            if (nrt == Jalvinor.CF.Settings.ResultsItemType.ContinuityIROpticalResults
                                || nrt == Jalvinor.CF.Settings.ResultsItemType.ATIROpticalResults)
                            {
                                string sKey = Doc.GetPageKey(DataIndex);
                                for (int k = 0; Doc.OPMReports.ContainsKey(sKey) && k < Doc.OPMReports[sKey].Items.Count; k++)
                                {
                                    OPMItem item = Doc.OPMReports[sKey].Items[k];
                                    if (item.MeasurementType == Jalvinor.CF.TestData.MeasurementType.WaveLength
                                        && !lstWaveLengths.Contains(item.WaveLength))
                                    {
                                        lstWaveLengths.Add(item.WaveLength);
                                    }
                                    else if (item.MeasurementType == Jalvinor.CF.TestData.MeasurementType.Power)
                                    {
                                        // Each power item overwrites the flag, so only the last
                                        // power reading scanned decides HasATResults.
                                        isFiberValid = Jalvinor.CF.TestData.MeasurementBase.IsValidReading(item.Value);
                                    }
                                }
                            }

                            if (!lstAdded.Contains(nrt))
                            {
                                lstAdded.Add(nrt);
                                if (!dictResultTypeCount.ContainsKey(nrt))
                                {
                                    dictResultTypeCount.Add(nrt, 0);
                                }
                                dictResultTypeCount[nrt]++;
                            }
                        }
                    }
                }
            }
            else if (DataSource == "Route")
            {
                // Route: climbs fiber, cable, route, then counts cables under that route. Fibers
                // are matched against each cable's row position i, and each fiber's result types
                // are tallied as in the Cable branch. The wavelength list and the power flag are
                // not filled here.
                int nCableIndex = System.Convert.ToInt32(row["ParentID"]);
                row = Doc.JobDataReference.Data.Tables["Cable"].Rows[nCableIndex];
                int nRouteID = System.Convert.ToInt32(row["ParentID"]);
                row = Doc.JobDataReference.Data.Tables["Route"].Rows[nRouteID];
                for (int i = 0; i < Doc.JobDataReference.Data.Tables["Cable"].Rows.Count; i++)
                {
                    int nParentRouteID = System.Convert.ToInt32(Doc.JobDataReference.Data.Tables["Cable"].Rows[i]["ParentID"]);
                    if (nParentRouteID == nRouteID)
                    {
                        nCables++;
                        for (int j = 0; j < Doc.JobDataReference.Data.Tables["Fiber"].Rows.Count; j++)
                        {
                            int nParentCableID = System.Convert.ToInt32(Doc.JobDataReference.Data.Tables["Fiber"].Rows[j]["ParentID"]);
                            // A fiber's ParentID is compared with the cable's row position in the
                            // Cable table, in the same way the upward climb treats ParentID.
                            if (nParentCableID == i)
                            {
                                nFibers++;
                                List<string> lstFiles = (List<string>)Doc.JobDataReference.Data.Tables["Fiber"].Rows[j]["ContainedFileList"];
                                List<Jalvinor.CF.Settings.ResultsItemType> lstAdded = new List<Jalvinor.CF.Settings.ResultsItemType>();
                                for (int k = 0; k < lstFiles.Count; k++)
                                {
                                    Jalvinor.CF.Settings.ResultsItemType nrt = Jalvinor.CF.TestData.TreeItem.GetTypeFromFile(lstFiles[k]);
                                    if (!lstAdded.Contains(nrt))
                                    {
                                        lstAdded.Add(nrt);
                                        if (!dictResultTypeCount.ContainsKey(nrt))
                                        {
                                            dictResultTypeCount.Add(nrt, 0);
                                        }
                                        dictResultTypeCount[nrt]++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (DataSource == "JobClass")
            {
                // JobClass only climbs to the class row and counts nothing. Every count field
                // therefore gives "0", OPMWavelengths gives an empty string and HasATResults gives
                // "False".
                int nCableIndex = System.Convert.ToInt32(row["ParentID"]);
                row = Doc.JobDataReference.Data.Tables["Cable"].Rows[nCableIndex];
                int nRouteID = System.Convert.ToInt32(row["ParentID"]);
                row = Doc.JobDataReference.Data.Tables["Route"].Rows[nRouteID];
                int nClassID = System.Convert.ToInt32(row["ParentID"]);
                row = Doc.JobDataReference.Data.Tables["JobClass"].Rows[nClassID];
            }

            // CableCount is only non-zero for Route, and OPMWavelengths and HasATResults only
            // carry data for Cable. Unknown Field names give an empty string.
            switch (Field)
            {
                case "CableCount":
                    sResult = nCables.ToString();
                    break;
                case "FiberCount":
                    sResult = nFibers.ToString();
                    break;
                // TraceCount adds up six trace-like types: Trace, SingleModeTrace, MultiModeLink,
                // MultiModeTrace, Link and MultiTest. A type that is missing from the dictionary
                // counts as 0.
                case "TraceCount":
                    nTraces = (dictResultTypeCount.ContainsKey(Jalvinor.CF.Settings.ResultsItemType.Trace) ? dictResultTypeCount[Jalvinor.CF.Settings.ResultsItemType.Trace] : 0);
                    nTraces += (dictResultTypeCount.ContainsKey(Jalvinor.CF.Settings.ResultsItemType.SingleModeTrace)
                        ? dictResultTypeCount[Jalvinor.CF.Settings.ResultsItemType.SingleModeTrace] : 0);
                    nTraces += (dictResultTypeCount.ContainsKey(Jalvinor.CF.Settings.ResultsItemType.MultiModeLink)
                        ? dictResultTypeCount[Jalvinor.CF.Settings.ResultsItemType.MultiModeLink] : 0);
                    nTraces += (dictResultTypeCount.ContainsKey(Jalvinor.CF.Settings.ResultsItemType.MultiModeTrace)
                        ? dictResultTypeCount[Jalvinor.CF.Settings.ResultsItemType.MultiModeTrace] : 0);
                    nTraces += (dictResultTypeCount.ContainsKey(Jalvinor.CF.Settings.ResultsItemType.Link)
                        ? dictResultTypeCount[Jalvinor.CF.Settings.ResultsItemType.Link] : 0);
                    nTraces += (dictResultTypeCount.ContainsKey(Jalvinor.CF.Settings.ResultsItemType.MultiTest)
                        ? dictResultTypeCount[Jalvinor.CF.Settings.ResultsItemType.MultiTest] : 0);
                    sResult = nTraces.ToString();
                    break;
                // Single-mode traces are the plain Trace type plus SingleModeTrace.
                case "SingleModeTraceCount":
                    nTraces = (dictResultTypeCount.ContainsKey(Jalvinor.CF.Settings.ResultsItemType.Trace)
                        ? dictResultTypeCount[Jalvinor.CF.Settings.ResultsItemType.Trace] : 0);
                    nTraces += (dictResultTypeCount.ContainsKey(Jalvinor.CF.Settings.ResultsItemType.SingleModeTrace)
                        ? dictResultTypeCount[Jalvinor.CF.Settings.ResultsItemType.SingleModeTrace] : 0);
                    sResult = nTraces.ToString();
                    break;
                // Multi-mode traces are MultiModeLink plus MultiModeTrace.
                case "MultiModeTraceCount":
                    nTraces = (dictResultTypeCount.ContainsKey(Jalvinor.CF.Settings.ResultsItemType.MultiModeLink)
                        ? dictResultTypeCount[Jalvinor.CF.Settings.ResultsItemType.MultiModeLink] : 0);
                    nTraces += (dictResultTypeCount.ContainsKey(Jalvinor.CF.Settings.ResultsItemType.MultiModeTrace)
                        ? dictResultTypeCount[Jalvinor.CF.Settings.ResultsItemType.MultiModeTrace] : 0);
                    sResult = nTraces.ToString();
                    break;
                // Power-meter results are the two optical-results types counted earlier.
                case "OPMCount":
                    nTraces = (dictResultTypeCount.ContainsKey(Jalvinor.CF.Settings.ResultsItemType.ContinuityIROpticalResults)
                        ? dictResultTypeCount[Jalvinor.CF.Settings.ResultsItemType.ContinuityIROpticalResults] : 0);
                    nTraces += (dictResultTypeCount.ContainsKey(Jalvinor.CF.Settings.ResultsItemType.ATIROpticalResults)
                        ? dictResultTypeCount[Jalvinor.CF.Settings.ResultsItemType.ATIROpticalResults] : 0);
                    sResult = nTraces.ToString();
                    break;
                // Wavelengths are sorted and joined with ", ". Example: collected 1550 then 1310
                // gives "1310, 1550".
                case "OPMWavelengths":
                    lstWaveLengths.Sort();
                    StringBuilder sb = new StringBuilder();
                    for (int k = 0; k < lstWaveLengths.Count; k++)
                    {
                        if (sb.Length > 0) sb.Append(", ");
                        sb.Append((lstWaveLengths[k]).ToString());
                    }
                    sResult = sb.ToString();
                    break;
                // Gives "True" or "False" from the last power reading seen in the Cable scan, and
                // "False" when none was seen.
                case "HasATResults":
                    sResult = isFiberValid.ToString();
                    break;
                default:
                    break;
            }
            return sResult;
        }

        /// <summary>
        /// Reads a value from the job table named by DataSource; it is only called when that table
        /// exists.
        /// </summary>
        private string GetDataTableValue()
        {
            string sResult = string.Empty;
            DataTable table = Doc.JobDataReference.Data.Tables[DataSource];

            // "RowCount" is checked first, so it gives the table's row count even if the table
            // also has a column with that name.
            if (Field == "RowCount")
            {
                sResult = table.Rows.Count.ToString();
            }
            else if (table.Columns.Contains(Field))
            {
                // A real column is read from the row tied to the current fiber. Any other Field
                // name falls through to the computed counts.
                sResult = GetFieldValue();
            }
            else
            {
                sResult = GetCount();
            }

            return sResult;
        }

        /// <summary>
        /// Climbs from the Fiber row at DataIndex to the row of the DataSource table, using each
        /// ParentID as a row position in the next table up. Any DataSource other than Cable, Route
        /// or JobClass reads the Fiber row itself.
        /// </summary>
        private string GetFieldValue()
        {
            DataRow row = Doc.JobDataReference.Data.Tables["Fiber"].Rows[DataIndex];
            if (DataSource == "Cable")
            {
                // One step up: fiber to cable.
                row = Doc.JobDataReference.Data.Tables["Cable"].Rows[System.Convert.ToInt32(row["ParentID"])];
            }
            else if (DataSource == "Route")
            {
                // Two steps up: fiber to cable to route.
                row = Doc.JobDataReference.Data.Tables["Cable"].Rows[System.Convert.ToInt32(row["ParentID"])];
                row = Doc.JobDataReference.Data.Tables["Route"].Rows[System.Convert.ToInt32(row["ParentID"])];
            }
            else if (DataSource == "JobClass")
            {
                // Three steps up: fiber to cable to route to job class.
                row = Doc.JobDataReference.Data.Tables["Cable"].Rows[System.Convert.ToInt32(row["ParentID"])];
                row = Doc.JobDataReference.Data.Tables["Route"].Rows[System.Convert.ToInt32(row["ParentID"])];
                row = Doc.JobDataReference.Data.Tables["JobClass"].Rows[System.Convert.ToInt32(row["ParentID"])];
            }
            // A null database value gives an empty string here, because DBNull converts to empty
            // text.
            return row[Field].ToString();
        }

        /// <summary>
        /// Reads from the power-meter report stored under the current page's key. A missing report
        /// gives an empty string. Field is a dotted path: its first part picks the branch and later
        /// parts pick sub-values, as in "LaunchCord.Length".
        /// </summary>
        private string GetOPMInfoValue()
        {
            string sResult = string.Empty;
            string sKey = Doc.GetPageKey(DataIndex);

            if (Doc.OPMReports.ContainsKey(sKey))
            {
                string[] fields = Field.Split(".".ToCharArray());
                // "Filename" is matched with exact case and before the report-count check. Every
                // other first part is compared in lower case.
                if (fields[0] == "Filename")
                {
                    sResult = Path.GetFileName(Doc.OPMReports[sKey].FileName);
                }
                else if (Doc.OPMReports.Count > 0)
                {
                    switch(fields[0].ToLower())
                    {
                        // Gives "True" when any item belongs to the fiber currently shown, and
                        // otherwise an empty string rather than "False".
                        case "containscurrentfiber":
                            for (int i = 0; i < Doc.OPMReports[sKey].Items.Count; i++)
                            {
                                OPMItem item = Doc.OPMReports[sKey].Items[i];
                                if (item.FiberItem.FiberNumber == Doc.CurrentTraceFiberNumber)
                                {
                                    sResult = "True";
                                    break;
                                }
                            }
                            break;
                        case "rowcount":
                            sResult = Doc.OPMReports[sKey].RowCount.ToString();
                            break;
                        // Checks only the first wavelength item of the current fiber. For each of
                        // its rules that the job knows and that is an OPM standard, a Fail on the
                        // power state for this wavelength and direction, or on the length state,
                        // makes the result "False".
                        case "fiberpassfail":
                            bool bPass = true;
                            for (int i = 0; i < Doc.OPMReports[sKey].Items.Count; i++)
                            {
                                OPMItem item = Doc.OPMReports[sKey].Items[i];
                                if (item.MeasurementType == Jalvinor.CF.TestData.MeasurementType.WaveLength && item.FiberNumber == Doc.CurrentTraceFiberNumber)
                                {
                                    for (int j = 0; j < item.Rules.Count; j++)
                                    {
                                        if (Doc.OPMReports[sKey].Job.Rules.ContainsKey(item.Rules[j].Key))
                                        {
                                            Jalvinor.CF.TestData.Rule rule = Doc.OPMReports[sKey].Job.Rules[item.Rules[j].Key];
                                            if (rule.StandardsType == Jalvinor.CF.TestData.ATStandardsTypes.OPM)
                                            {
                                                Dictionary<string, Jalvinor.CF.TestData.ThresholdStates> dictPower = rule.CheckAllPowerMeasurements(item.FiberItem);
                                                Jalvinor.CF.TestData.ThresholdStates nLen = rule.GetLengthThreshState(item.FiberItem);
                                                Jalvinor.CF.Settings.TestDirections nWaveDir 
                                                    = item.IsAZ ? Jalvinor.CF.Settings.TestDirections.AtoZ : Jalvinor.CF.Settings.TestDirections.ZtoA;
                                                // The power states are keyed by wavelength and test
                                                // direction, so the item's A-to-Z flag picks which
                                                // reading is checked.
                                                string sKey1 = Jalvinor.CF.TestData.PowerMeasurement.MakeKey(item.WaveLength, nWaveDir);
                                                if (dictPower.ContainsKey(sKey1))
                                                {
                                                    // The pass flag is combined with &=, so one Fail
                                                    // keeps it false for the rest of the checks.
                                                    bPass &= (dictPower[sKey1] != Jalvinor.CF.TestData.ThresholdStates.Fail);
                                                }
                                                bPass &= (nLen != Jalvinor.CF.TestData.ThresholdStates.Fail);
                                                // The result is written only when an OPM rule was
                                                // checked, so an item with no such rule leaves the
                                                // field empty.
                                                sResult = bPass.ToString();
                                            }
                                        }
                                    }
                                    // Stops after the first matching wavelength item of the
                                    // current fiber.
                                    break;
                                }
                            }
                            break;
                        // Looks at the job's full rule list. Property picks the value: passed,
                        // count, or by default the description of the rule at Index.
                        case "overallrules":
                            Jalvinor.CF.TestData.RuleList lstRules = Doc.OPMReports[sKey].Job.Rules;
                            switch (Property.ToLower())
                            {
                                // Runs the same power and length checks as fiberpassfail over
                                // every wavelength item of every fiber. The result is "True" when
                                // no OPM rule was checked at all.
                                case "passed":
                                    bool bOverallRulesPassed = true;
                                    for (int i = 0; i < Doc.OPMReports[sKey].Items.Count; i++)
                                    {
                                        OPMItem item = Doc.OPMReports[sKey].Items[i];
                                        if (item.MeasurementType == Jalvinor.CF.TestData.MeasurementType.WaveLength)
                                        {
                                            for (int j = 0; j < item.Rules.Count; j++)
                                            {
                                                if (Doc.OPMReports[sKey].Job.Rules.ContainsKey(item.Rules[j].Key))
                                                {
                                                    Jalvinor.CF.TestData.Rule rule = Doc.OPMReports[sKey].Job.Rules[item.Rules[j].Key];
                                                    if (rule.StandardsType == Jalvinor.CF.TestData.ATStandardsTypes.OPM)
                                                    {
                                                        Dictionary<string, Jalvinor.CF.TestData.ThresholdStates> dictPower = rule.CheckAllPowerMeasurements(item.FiberItem);
                                                        Jalvinor.CF.TestData.ThresholdStates nLen = rule.GetLengthThreshState(item.FiberItem);
                                                        Jalvinor.CF.Settings.TestDirections nWaveDir
                                                            = item.IsAZ ? Jalvinor.CF.Settings.TestDirections.AtoZ : Jalvinor.CF.Settings.TestDirections.ZtoA;
                                                        string sKey1 = Jalvinor.CF.TestData.PowerMeasurement.MakeKey(item.WaveLength, nWaveDir);
                                                        if (dictPower.ContainsKey(sKey1))
                                                        {
                                                            bOverallRulesPassed &= (dictPower[sKey1] != Jalvinor.CF.TestData.ThresholdStates.Fail);
                                                        }
                                                        bOverallRulesPassed &= (nLen != Jalvinor.CF.TestData.ThresholdStates.Fail);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    sResult = bOverallRulesPassed.ToString();
                                    break;
                                case "count":
                                    sResult = lstRules.Count.ToString();
                                    break;
                                default:
                                    // An Index outside the list leaves the field empty.
                                    if (Index >= 0 && lstRules.Count > Index)
                                    {
                                        sResult = lstRules[Index].Description;
                                    }
                                    break;
                            }
                            break;
                        // These three names share one block and differ only in which report rule
                        // list is used and in nType.
                        case "cablingrules":
                        case "applicationrules":
                        case "userrules":
                            Jalvinor.CF.TestData.RuleList lstARules = Doc.OPMReports[sKey].CablingRules;
                            // nType picks how an item's rules are counted: 0 counts OPM standards
                            // for cabling, 1 counts OTDR standards for application, 2 counts
                            // editable or user-defined rules.
                            int nType = 0;
                            if(fields[0].ToLower()=="applicationrules")
                            {
                                lstARules = Doc.OPMReports[sKey].ApplicationRules;
                                nType = 1;
                            }
                            else if (fields[0].ToLower()=="userrules")
                            {
                                lstARules = Doc.OPMReports[sKey].UserRules;
                                nType = 2;
                            }
                                switch (Property.ToLower())
                                {
                                    // For each item, finds the item's Index-th rule (counting from
                                    // 0) of the chosen kind and checks its status against the
                                    // item's fiber. An Index outside the chosen list skips all
                                    // items.
                                    case "passed":
                                        bool bCablingRulesPassed = true;
                                        bool bPassedOne = false;
                                        if (Index >= 0 && lstARules.Count > Index)
                                        {
                                            for (int i = 0; i < Doc.OPMReports[sKey].Items.Count; i++)
                                            {
                                                int nStdsCount = 0;
                                                int j = 0;
                                                // Counts matching rules until Index + 1 are found or
                                                // the rules run out. Example: Index 1, nType 0,
                                                // rules [OPM, OTDR, OPM]. Positions 0 and 2 match,
                                                // so the loop stops with the count at 2 and j at 3.
                                                for (; nStdsCount < Index + 1 && j < Doc.OPMReports[sKey].Items[i].Rules.Count; j++)
                                                {
                                                    switch (nType)
                                                    {
                                                        case 0:
                                                            if (Doc.OPMReports[sKey].Items[i].Rules[j].StandardsType
                                                                == Jalvinor.CF.TestData.ATStandardsTypes.OPM)
                                                            {
                                                                nStdsCount++;
                                                            }
                                                            break;
                                                        case 1:
                                                            if (Doc.OPMReports[sKey].Items[i].Rules[j].StandardsType
                                                                == Jalvinor.CF.TestData.ATStandardsTypes.OTDR)
                                                            {
                                                                nStdsCount++;
                                                            }
                                                            break;
                                                        case 2:
                                                            if (Doc.OPMReports[sKey].Items[i].Rules[j].IsEditable
                                                                || Doc.OPMReports[sKey].Items[i].Rules[j].RulesType == Jalvinor.CF.TestData.ATRulesTypes.UserDefined)
                                                            {
                                                                nStdsCount++;
                                                            }
                                                            break;
                                                    }
                                                }
                                                // Both are stepped back so that j points at the last
                                                // rule that matched. In the example the count
                                                // becomes 1, which equals Index, and j becomes 2,
                                                // the second OPM rule. With too few matches the
                                                // count ends below Index and the item is skipped.
                                                nStdsCount--;
                                                j--;
                                                // The rule is used only if the count hit Index
                                                // exactly, the item has more than Index rules and
                                                // the rule's key is in the chosen list.
                                                if (nStdsCount == Index && j < Doc.OPMReports[sKey].Items[i].Rules.Count
                                                    && Index < Doc.OPMReports[sKey].Items[i].Rules.Count
                                                    && lstARules.ContainsKey(Doc.OPMReports[sKey].Items[i].Rules[j].Key))
                                                {
                                                    Jalvinor.CF.TestData.ThresholdStates nThresh = 
                                                        lstARules[Doc.OPMReports[sKey].Items[i].Rules[j].Key].CheckStatus(Doc.OPMReports[sKey].Items[i].FiberItem);
                                                    // Warning and NotSet are ignored, Pass marks that
                                                    // something passed and Fail clears the overall pass.
                                                    switch (nThresh)
                                                    {
                                                        case Jalvinor.CF.TestData.ThresholdStates.Warning:
                                                        case Jalvinor.CF.TestData.ThresholdStates.NotSet:
                                                            break;
                                                        case Jalvinor.CF.TestData.ThresholdStates.Pass:
                                                            bPassedOne = true;
                                                            break;
                                                        case Jalvinor.CF.TestData.ThresholdStates.Fail:
                                                            bCablingRulesPassed = false;
                                                            break;
                                                    }
                                                }
                                            }
                                        }
                                        // The result is "True" only if at least one rule passed
                                        // and none failed. Example: one item passing and one
                                        // failing gives "False", and no rule checked gives
                                        // "False".
                                        sResult = (bCablingRulesPassed && bPassedOne).ToString();
                                        break;
                                    case "count":
                                        sResult = lstARules.Count.ToString();
                                        break;
                                    default:
                                        if (Index >= 0 && lstARules.Count > Index)
                                        {
                                            sResult = lstARules[Index].Description;
                                        }
                                        break;
                            }
                            break;
                        // Uses only the first item. Of its rules found in the user list, the last
                        // one wins, and an editable rule gets " (Name)" after its description. Any
                        // exception is logged and the value found so far is kept.
                        case "userrulename":
                            try
                            {
                                if (Doc.OPMReports[sKey].Items.Count > 0)
                                {
                                    Jalvinor.CF.TestData.RuleList lstUserRules = Doc.OPMReports[sKey].UserRules;
                                    OPMItem item = Doc.OPMReports[sKey].Items[0];
                                    if (lstUserRules.Count > 0)
                                    {
                                        sResult = string.Empty;
                                        // There is no break in this loop, so each later match
                                        // overwrites an earlier one.
                                        foreach (Jalvinor.CF.TestData.RuleInfo ri in item.Rules)
                                        {
                                            if (lstUserRules.ContainsKey(ri.Key))
                                            {
                                                Jalvinor.CF.TestData.Rule rule = lstUserRules[ri.Key];
                                                sResult = rule.Description;
                                                if (rule.IsEditable)
                                                {
                                                    sResult += " (" + rule.Name + ")";
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch(Exception ex)
                            {
                                Jalvinor.CF.IO.ExceptionLogger.AddToDefLog(ex, "QueryDataSource 'cablingrulename' failed", true);
                            }
                            break;
                        // Names the cabling rule used by the first item. A non-editable rule from
                        // the report's cabling list wins at once. An editable one, or an OPM rule
                        // from the job, only becomes a fallback written as "Description (Name)". A
                        // job rule that is neither OPM nor OTDR also wins at once, and OTDR job
                        // rules are skipped.
                        case "cablingrulename":
                            try
                            {
                                if (Doc.OPMReports[sKey].Items.Count > 0)
                                {
                                    Jalvinor.CF.TestData.RuleList LstCablingRules = Doc.OPMReports[sKey].CablingRules;
                                    OPMItem item = Doc.OPMReports[sKey].Items[0];
                                    if (LstCablingRules.Count > 0)
                                    {
                                        string sTemp = string.Empty;
                                        sResult = string.Empty;
                                        foreach (Jalvinor.CF.TestData.RuleInfo ri in item.Rules) // item.Rules are those used
                                        {
                                            if (LstCablingRules.ContainsKey(ri.Key))    // rule is one of the cabling types
                                            {
                                                Jalvinor.CF.TestData.Rule rule = LstCablingRules[ri.Key];
                                                // An editable cabling rule does not end the search;
                                                // a later non-editable match can still replace it.
                                                if (rule.IsEditable)
                                                {
                                                    sTemp = rule.Description;
                                                    sTemp += " (" + rule.Name + ")";
                                                    continue;
                                                }

                                                sResult = rule.Description;
                                                if (rule.IsEditable)
                                                {
                                                    sResult += " (" + rule.Name + ")";
                                                }
                                                break;
                                            }
                                            else if (Doc.OPMReports[sKey].Job.Rules.ContainsKey(ri.Key))   // else is rule from job
                                            {
                                                Jalvinor.CF.TestData.Rule rule = Doc.OPMReports[sKey].Job.Rules[ri.Key];
                                                // OPM job rules are only kept as a fallback. Each
                                                // new one replaces the one before, so the last one
                                                // seen is kept.
                                                if (rule.StandardsType == Jalvinor.CF.TestData.ATStandardsTypes.OPM)
                                                {
                                                    sTemp = rule.Description;
                                                    sTemp += " (" + rule.Name + ")";
                                                }
                                                else if (rule.StandardsType != Jalvinor.CF.TestData.ATStandardsTypes.OTDR)
                                                {
                                                    // A job rule of any other standard than OPM or OTDR
                                                    // ends the search.
                                                    sResult = rule.Description;
                                                    if (rule.IsEditable)
                                                    {
                                                        sResult += " (" + rule.Name + ")";
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                        // When nothing ended the search, the last fallback found
                                        // is shown instead.
                                        if (sResult.Length == 0 && sTemp.Length > 0)
                                        {
                                            sResult = sTemp;
                                        }
                                    }
                                }
                            }
                            catch(Exception ex)
                            {
                                Jalvinor.CF.IO.ExceptionLogger.AddToDefLog(ex, "QueryDataSource 'cablingrulename' failed", true);
                            }
                            break;
                        // Shows the description of the application rule at Index. An Index outside
                        // the list leaves the field empty, and any exception is logged.
                        case "applicationrulename":
                            try
                            {
                                Jalvinor.CF.TestData.RuleList LstAppRules = Doc.OPMReports[sKey].ApplicationRules;
                                if (Index >= 0 && LstAppRules.Count > Index)
                                {
                                    sResult = LstAppRules[Index].Description;
                                }
                            }
                            catch(Exception ex)
                            {
                                Jalvinor.CF.IO.ExceptionLogger.AddToDefLog(ex, "QueryDataSource 'applicationrulename' failed", true);
                            }
                            break;
                        // Needs a second path part, such as "LaunchCord.Length". The length is
                        // shown as its value, a space and the unit abbreviation, and any other
                        // part is read from the cord by property name. Without a launch cord, or
                        // without a second part, the field stays empty.
                        case "launchcord":
                            if (Doc.OPMReports[sKey].Items.Count > 0 && Doc.OPMReports[sKey].Items[0].FiberItem.TestMethod.Cords.ContainsKey("Launch"))
                            {
                                if (fields.Length > 1)
                                {
                                    if (fields[1].ToLower() == "length")
                                    {
                                        sResult = Doc.OPMReports[sKey].Items[0].FiberItem.TestMethod.Cords["Launch"].LengthMeasurement.Length.ToString() +" "
                                            + Doc.OPMReports[sKey].Items[0].FiberItem.TestMethod.Cords["Launch"].LengthMeasurement.Length.DistanceUnitsAbbrev;
                                    }
                                    else
                                    {
                                        sResult = Doc.GetProperty(Doc.OPMReports[sKey].Items[0].FiberItem.TestMethod.Cords["Launch"], fields[1]);
                                    }
                                }
                            }
                            break;
                        // Works the same way as launchcord, for the receive cord of the first
                        // item's test method.
                        case "receivecord":
                            if (Doc.OPMReports[sKey].Items.Count > 0 && Doc.OPMReports[sKey].Items[0].FiberItem.TestMethod.Cords.ContainsKey("Receive"))
                            {
                                if (fields.Length > 1)
                                {
                                    if (fields[1].ToLower() == "length")
                                    {
                                        sResult = Doc.OPMReports[sKey].Items[0].FiberItem.TestMethod.Cords["Receive"].LengthMeasurement.Length.ToString() +" "
                                            + Doc.OPMReports[sKey].Items[0].FiberItem.TestMethod.Cords["Receive"].LengthMeasurement.Length.DistanceUnitsAbbrev;
                                    }
                                    else
                                    {
                                        sResult = Doc.GetProperty(Doc.OPMReports[sKey].Items[0].FiberItem.TestMethod.Cords["Receive"], fields[1]);
                                    }
                                }
                            }
                            break;
                        // Lists the first item's loss limits for each wavelength. The rules come
                        // from the job's cabling types for the fiber's type; if there are none,
                        // the report's cabling rules are used, then its user rules.
                        case "losslimit":
                            sResult = string.Empty;
                            try
                            {
                                OPMItem item = Doc.OPMReports[sKey].Items[0];
                                Jalvinor.CF.TestData.RuleList lstCablingRules = Doc.OPMReports[sKey].Job.Rules.GetCablingTypes(item.FiberItem.FiberType);
                                if (lstCablingRules.Count == 0 && Doc.OPMReports[sKey].CablingRules.Count > 0)
                                {
                                    lstCablingRules = Doc.OPMReports[sKey].CablingRules;
                                }
                                if (lstCablingRules.Count == 0 && Doc.OPMReports[sKey].UserRules.Count > 0)
                                {
                                    lstCablingRules = Doc.OPMReports[sKey].UserRules;
                                }
                                if (lstCablingRules.Count > 0)
                                {
                                    // Only the first of the item's rules that is found in the
                                    // chosen list is used.
                                    foreach (Jalvinor.CF.TestData.RuleInfo ri in item.Rules)
                                    {
                                        if (lstCablingRules.ContainsKey(ri.Key))
                                        {
                                            Jalvinor.CF.TestData.Rule rule = lstCablingRules[ri.Key];
                                            Jalvinor.CF.TestData.LossData limit = new Jalvinor.CF.TestData.LossData();
                                            SortedList<int, Jalvinor.CF.TestData.LossData> thresholds = rule.GetLossThresholds(item.FiberItem);
                                            StringBuilder sb = new StringBuilder();
                                            for (int i = 0; i < thresholds.Count; i++)
                                            {
                                                if (sb.Length > 0) sb.Append(", ");
                                                // The thresholds are sorted by wavelength, so the
                                                // output is in ascending order. Example: two keys
                                                // give "1310nm (0.75 dB), 1550nm (0.60 dB)", with
                                                // each maximum shown to two decimals.
                                                sb.Append(thresholds.Keys[i].ToString() + "nm (" + thresholds[thresholds.Keys[i]].Max.ToString("0.00") + " dB)");
                                            }
                                            sResult = sb.ToString();
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Jalvinor.CF.IO.ExceptionLogger.AddToDefLog(ex, "QueryDataSource 'losslimit' failed", true);
                            }
                            break;
                        // Chooses its rule list the same way as losslimit, then shows the first
                        // matching rule's length threshold in the distance units set in the
                        // application registry, followed by the unit name.
                        case "lengthlimit":
                            sResult = string.Empty;
                            try
                            {
                                OPMItem item = Doc.OPMReports[sKey].Items[0];
                                Jalvinor.CF.TestData.RuleList lstCablingRules = Doc.OPMReports[sKey].Job.Rules.GetCablingTypes(item.FiberItem.FiberType);
                                if (lstCablingRules.Count == 0 && Doc.OPMReports[sKey].CablingRules.Count > 0)
                                {
                                    lstCablingRules = Doc.OPMReports[sKey].CablingRules;
                                }
                                if (lstCablingRules.Count == 0 && Doc.OPMReports[sKey].UserRules.Count > 0)
                                {
                                    lstCablingRules = Doc.OPMReports[sKey].UserRules;
                                }
                                if (lstCablingRules.Count > 0)
                                {
                                    foreach (Jalvinor.CF.TestData.RuleInfo ri in item.Rules)
                                    {
                                        if (lstCablingRules.ContainsKey(ri.Key))
                                        {
                                            Jalvinor.CF.TestData.Rule rule = lstCablingRules[ri.Key];
                                            sResult = rule.LengthThreshold.GetInUnits(Jalvinor.TRM.AppSettings.TRMRegistry.DistanceUnits).ToString();
                                            int nDecimal = sResult.IndexOf(".");
                                            // Reformats to two decimals when two or more digits
                                            // follow the dot. Example: "12.3456" becomes "12.35",
                                            // while "12.3" is kept as it is.
                                            if (nDecimal > 0 && sResult.Length - nDecimal > 2)
                                            {
                                                sResult = System.Convert.ToDouble(sResult).ToString("0.00");
                                            }
                                            sResult += " " + Jalvinor.TRM.AppSettings.TRMRegistry.DistanceUnits.ToString();
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Jalvinor.CF.IO.ExceptionLogger.AddToDefLog(ex, "QueryDataSource 'lengthlimit' failed", true);
                            }
                            break;
                        // Shows the first item's GIR value for that item's wavelength, and nothing
                        // when no value is stored for it.
                        case "gir":
                            if (Doc.OPMReports[sKey].Items.Count > 0)
                            {
                                OPMItem item = Doc.OPMReports[sKey].Items[0];
                                if (item.FiberItem.FiberTypeActualInfo.GIRValues.ContainsKey(item.WaveLength))
                                {
                                    float result = item.FiberItem.FiberTypeActualInfo.GIRValues[item.WaveLength];
                                    sResult = result.ToString();
                                }
                            }
                            break;
                        // Shows the first item's fiber length Time divided by 10. The field stays
                        // empty when there is no length.
                        case "propagationdelay":
                            if (Doc.OPMReports[sKey].Items.Count > 0)
                            {
                                OPMItem item = Doc.OPMReports[sKey].Items[0];
                                if (item.FiberItem.Length != null)
                                {
                                    float result = item.FiberItem.Length.Time / 10;
                                    sResult = result.ToString();
                                }
                            }
                            break;
                        // Any other first part is read from the report by property name. The
                        // second path part, or Property, then refines or replaces that value.
                        default:
                            sResult = Doc.GetProperty(Doc.OPMReports[sKey], fields[0]);
                            // Writes the second path part into Property only when Property is
                            // empty. That value stays for later queries, so a later change to
                            // Field keeps the old selector.
                            if (fields.Length > 1 && Property.Length == 0)
                            {
                                Property = fields[1];
                            }
                            if (Property.Length > 0)
                            {
                                switch (Property.ToLower())
                                {
                                    // "length" keeps the property value unchanged.
                                    case "length":
                                        break;
                                    case "count":
                                        // "count" on "items" gives the number of report items. For
                                        // other properties the value is kept.
                                        if (fields[0].ToLower() == "items")
                                        {
                                            sResult = Doc.OPMReports[sKey].Items.Count.ToString();
                                        }
                                        break;
                                    case "fiberitem":
                                        // Reads the property named by the third path part from the
                                        // first item's fiber, as in "Items.FiberItem.Name".
                                        if (fields.Length > 2 && Doc.OPMReports[sKey].Items.Count > 0)
                                        {
                                            sResult = Doc.GetProperty(Doc.OPMReports[sKey].Items[0].FiberItem, fields[2]);
                                        }
                                        break;
                                    // A value that parses as a date-time is valid only if its year
                                    // is after 2000. A value that does not parse is valid unless
                                    // it contains "0001".
                                    case "isvaliddate":
                                        try
                                        {
                                            System.DateTime dt = System.DateTime.Parse(sResult);
                                            sResult = (dt.Year > 2000 ? "True" : "False");
                                        }
                                        catch
                                        {
                                            sResult = (sResult.IndexOf("0001") < 0 ? "True" : "False");
                                        }
                                        break;
                                    default:
                                        // Any other selector is used only by "keys", where the
                                        // second path part is a number index into the report's
                                        // Keys.
                                        switch (fields[0].ToLower())
                                        {
                                            case "keys":
                                                sResult = Doc.OPMReports[sKey].Keys[System.Convert.ToInt32(fields[1])];
                                                break;
                                            default:
                                                break;
                                        }
                                        break;
                                }
                            }
                            // A value starting with "enum" loses everything up to and including
                            // its first dot. Example: "enumX.Y" becomes "Y".
                            if (sResult.StartsWith("enum"))
                            {
                                int nIndex = sResult.IndexOf(".");
                                if (nIndex > 0)
                                {
                                    sResult = sResult.Substring(nIndex + 1);
                                }
                            }
                            break;
                    }
                }
            }
            return sResult;
        }

        /// <summary>
        /// Reads a trace property and translates it through the localizer as a cable-type enum
        /// name. A negative DataIndex, or a trace index outside Doc.Traces, leaves the field empty.
        /// </summary>
        private string GetOTDREnumValue(Element testElement)
        {
            string sResult = string.Empty;
            if (DataIndex >= 0)
            {
                // The trace index comes from this element unless another element was passed in, in
                // which case that element's index is used.
                int nIndex = Doc.GetIndex(this);
                if (testElement != null) nIndex = Doc.GetIndex(testElement);
                if (nIndex >= 0 && Doc.Traces.Count > nIndex)
                {
                    sResult = Doc.GetProperty(Doc.Traces[nIndex].Trace, Field);
                    // Every property value gets the "enum_TestCableTypes." prefix before
                    // translation, whatever Field is.
                    sResult = Jalvinor.CF.OTDR.Logic.Localizer.GetString("enum_TestCableTypes." + sResult);
                    // For "Filename" only the file-name part of the translated value is kept.
                    if (Field == "Filename")
                    {
                        sResult = Path.GetFileName(sResult);
                    }
                    // When the lookup gives nothing, "events.count" falls back to the trace's
                    // event count.
                    if (sResult.Length == 0)
                    {
                        switch (Field.ToLower())
                        {
                            case "events.count":
                                sResult = Doc.Traces[nIndex].Trace.Events.Count.ToString();
                                break;
                        }
                    }
                }
            }
            return sResult;
        }

        /// <summary>
        /// Reads trace details for this element, or for testElement when one is given. It starts
        /// from the trace property named by Field, then lets cursor paths, display-range paths and
        /// whole-Field keywords replace that value. A negative DataIndex, or a trace index out of
        /// range, gives an empty string.
        /// </summary>
        private string GetOTDRInfoValue(Element testElement)
        {
            string sResult = string.Empty;
            if (DataIndex >= 0)
            {
                int nIndex = Doc.GetIndex(this);
                if (testElement != null) nIndex = Doc.GetIndex(testElement);
                if (nIndex >= 0 && Doc.Traces.Count > nIndex)
                {
                    // The plain property value is the default result that the cases below may
                    // replace.
                    sResult = Doc.GetProperty(Doc.Traces[nIndex].Trace, Field);
                    string[] fields = Field.Split(".".ToCharArray());
                    // Cursor paths look like "Cursor.A.Location.X". "A" is cursor 0 and "B" is
                    // cursor 1, and a missing cursor keeps the default value.
                    if (fields[0].ToLower().StartsWith("cursor"))
                    {
                        Jalvinor.CF.OTDR.Logic.CCursor cursor = null;
                        if (fields.Length > 1)
                        {
                            switch (fields[1].ToLower())
                            {
                                case "a":
                                    if (Doc.Traces[nIndex].Trace.Cursors.Count > 0)
                                    {
                                        cursor = Doc.Traces[nIndex].Trace.Cursors[0];
                                    }
                                    break;
                                case "b":
                                    if (Doc.Traces[nIndex].Trace.Cursors.Count > 1)
                                    {
                                        cursor = Doc.Traces[nIndex].Trace.Cursors[1];
                                    }
                                    break;
                            }
                        }
                        if (cursor != null && fields.Length > 2)
                        {
                            switch (fields[2].ToLower())
                            {
                                case "location":
                                    // A location path needs a fourth part naming the location
                                    // property.
                                    sResult = Doc.GetProperty(cursor.Location, fields[3]);
                                    break;
                                case "loss":
                                    // Copies the trace's data points and shows the raw integer at
                                    // the cursor's point position. A position past the end keeps
                                    // the default value.
                                    int[] data = new int[cursor.Location.Trace.DataPointCount];
                                    cursor.Location.Trace.GetDataPointArray().CopyTo(data, 0);
                                    int nIndex1 = cursor.Location.Points;
                                    if (data.Length > nIndex1)
                                    {
                                        sResult = data[nIndex1].ToString();
                                    }
                                    break;
                            }
                        }
                    }
                    // Only "distanceunits" is handled under a display-range path; it gives the
                    // trace's distance units.
                    if (fields[0].ToLower().StartsWith("displayrange") && fields.Length > 1)
                    {
                        switch (fields[1].ToLower())
                        {
                            case "distanceunits":
                                sResult = Doc.Traces[nIndex].Trace.DistanceUnits.ToString();
                                break;
                        }
                    }
                    // These cases match the whole Field in lower case and replace whatever was
                    // found above.
                    switch (Field.ToLower())
                    {
                        case "lsaattenuation":
                            // The LSA loss needs at least two cursors. The trace is wrapped in a
                            // new one-trace collection with index 0 active, because the calculator
                            // works on a collection.
                            if (Doc.Traces[nIndex].Trace.Cursors.Count > 1)
                            {
                                Jalvinor.Windows.Otdr.CLSAFiberAtten calc = new Jalvinor.Windows.Otdr.CLSAFiberAtten();
                                Jalvinor.CF.OTDR.Logic.CTraces traces = new Jalvinor.CF.OTDR.Logic.CTraces();
                                traces.Add(Doc.Traces[nIndex].Trace);
                                traces.ActiveTraceIndex = 0;
                                calc.Traces = traces;
                                // Format is applied here, and QueryDataSource applies it again to
                                // the number it gets back.
                                if (Format.Length > 0)
                                {
                                    float fResult = calc.CalculateLSALoss();
                                    sResult = fResult.ToString(Format);
                                }
                                else
                                {
                                    float fResult = calc.CalculateLSALoss();
                                    sResult = fResult.ToString();
                                }
                            }
                            break;
                        case "filename":
                            // Unlike GetOTDREnumValue, this drops both the folder and the
                            // extension.
                            sResult = Path.GetFileNameWithoutExtension(sResult);
                            break;
                        case "containssinglemode":
                            // The trace is cast to CTrace to read its fiber type. The result is
                            // "True" or "False".
                            bool bContainsSingleMode = ((Jalvinor.CF.OTDR.Logic.CTrace)Doc.Traces[nIndex].Trace).FiberType == Jalvinor.CF.TestData.FiberTypes.SingleMode;
                            sResult = bContainsSingleMode.ToString();
                            break;
                        case "containsmultimode":
                            sResult = (((Jalvinor.CF.OTDR.Logic.CTrace)Doc.Traces[nIndex].Trace).FiberType == Jalvinor.CF.TestData.FiberTypes.MultiMode).ToString();
                            break;
                        case "singlemodetraces":
                            // Both per-mode trace lists are taken from the document's user values,
                            // not from the trace.
                            sResult = Doc.GetUserValue("SingleModeTraces");
                            break;
                        case "multimodetraces":
                            sResult = Doc.GetUserValue("MultiModeTraces");
                            break;
                        case "traces":
                            // Counts the traces linked to this element, even when testElement was
                            // passed.
                            int nTraces = this.Doc.GetTraces(this).Count;
                            sResult = nTraces.ToString();
                            break;
                        case "overallpassfail":
                            // The traces come from testElement. The result is "True" only if every
                            // trace passes, and it is "True" for an empty list.
                            List<Jalvinor.Windows.Otdr.CDrawnTrace> traces1 = Doc.GetTraces(testElement);
                            bool bPass = true;
                            for (int i = 0; i < traces1.Count; i++)
                            {
                                bPass &= traces1[i].IsTracePass;
                            }
                            sResult = bPass.ToString();
                            break;
                        case "caldate":
                            switch(Property.ToLower())
                            {
                                // Uses the same validity test as the report isvaliddate case: a
                                // parsed year after 2000, or for text that does not parse, no
                                // "0001" in it.
                                case "isvaliddate":
                                    try
                                    {
                                        System.DateTime dt = System.DateTime.Parse(sResult);
                                        sResult = (dt.Year > 2000 ? "True" : "False");
                                    }
                                    catch
                                    {
                                        sResult = (sResult.IndexOf("0001") < 0 ? "True" : "False");
                                    }
                                    break;
                            }
                            break;
                    }
                    // If everything above left the field empty, "events.count" falls back to the
                    // trace's event count.
                    if (sResult.Length == 0)
                    {
                        switch (Field.ToLower())
                        {
                            case "events.count":
                                sResult = Doc.Traces[nIndex].Trace.Events.Count.ToString();
                                break;
                        }
                    }
                }
            }
            return sResult;
        }

        /// <summary>
        /// Reads from the list of image files linked to this element. A negative DataIndex, or an
        /// unknown Field, gives an empty string.
        /// </summary>
        private string GetImageInfoValue()
        {
            string sResult = string.Empty;

            if (DataIndex >= 0)
            {
                List<string> lstImages = Doc.GetImages(this);
                switch (Field.ToLower())
                {
                    case "filename":
                        // The image at DataIndex is used; an index past the list leaves the field
                        // empty.
                        if (lstImages.Count > DataIndex)
                        {
                            sResult = Path.GetFileName(lstImages[DataIndex]);
                        }
                        break;
                    case "end":
                        if (lstImages.Count > DataIndex)
                        {
                            sResult = Path.GetFileName(lstImages[DataIndex]);
                            // "end" is the file name up to its first '-'. Example: "A1-F003.jpg"
                            // gives "A1". With no dash, or a dash in first place, the whole name
                            // is kept.
                            int nIndex = sResult.IndexOf("-");
                            if (nIndex > 0)
                            {
                                sResult = sResult.Substring(0, nIndex);
                            }
                        }
                        break;
                    case "endaz":
                        // Shows the first location of the first image taken A to Z.
                        for (int i = 0; i < lstImages.Count; i++)
                        {
                            Jalvinor.CF.TestData.LocationData loc = new Jalvinor.CF.TestData.LocationData(lstImages[i]);
                            if (loc.IsAtoZ)
                            {
                                sResult = loc.Loc1;
                                break;
                            }
                        }
                        break;
                    case "endza":
                        // Shows the second location of the first image not taken A to Z.
                        for (int i = 0; i < lstImages.Count; i++)
                        {
                            Jalvinor.CF.TestData.LocationData loc = new Jalvinor.CF.TestData.LocationData(lstImages[i]);
                            if (!loc.IsAtoZ)
                            {
                                sResult = loc.Loc2;
                                break;
                            }
                        }
                        break;
                    case "cableid":
                        // The first non-empty current cable ID wins. Only if no image has one is
                        // the plain cable ID searched for, again taking the first non-empty one.
                        for (int i = 0; i < lstImages.Count; i++)
                        {
                            Jalvinor.CF.TestData.LocationData loc = new Jalvinor.CF.TestData.LocationData(lstImages[i]);
                            if (loc.CurrentCableID.Length > 0)
                            {
                                sResult = loc.CurrentCableID;
                                break;
                            }
                        }
                        for (int i = 0; sResult.Length == 0 && i < lstImages.Count; i++)
                        {
                            Jalvinor.CF.TestData.LocationData loc = new Jalvinor.CF.TestData.LocationData(lstImages[i]);
                            if (loc.CableID.Length > 0)
                            {
                                sResult = loc.CableID;
                                break;
                            }
                        }
                        break;
                    // Both of these always leave the field empty.
                    case "hasend1":
                        break;
                    case "hasend2":
                        break;
                }
            }
            return sResult;
        }

        /// <summary>
        /// Loads the test standards from the "Rules" folder beside the executable, only while none
        /// are loaded yet.
        /// </summary>
        private void LoadRules()
        {
            // Because of this check the load runs once per process, and every later Data object
            // skips it.
            if (ATStandards.SupportedStandards.Count == 0)
            {
                string sRuleDir = System.IO.Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), @"Rules");
                ATStandards.LoadRules(sRuleDir);
            }
        }
    }
}
