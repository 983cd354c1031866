/*
 * Builds report pages from XML templates for the test files behind a tree selection and draws them
 * to the preview, a printer or a PDF. ItemSelected records the selection. LoadJobs places trace,
 * OPM and image files in a job/route/cable/fiber hierarchy whose Fiber table drives layout.
 * LoadTemplates and LoadPages parse templates into base pages, and ProcessPages copies those pages
 * per fiber row, expands Foreach loops per wavelength, then sizes and lays them out. The Get
 * lookups read the hierarchy, traces and images through an element's DataIndex, Index and
 * ancestors; GetCounts separately stores selection counts as user values.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using PdfSharp.Drawing;
using PdfSharp.Forms;
using PdfSharp.Pdf;
using Jalvinor.CF;
using Jalvinor.CF.TestData;
using Jalvinor.CF.Settings;
using Jalvinor.TRM.AppSettings;
using Jalvinor.TRM.TRMPreview.Properties;
using Jalvinor.CF.IO.OTDR.SOR;
using System.Collections.Generic;
using Jalvinor.Windows.Otdr;

namespace Jalvinor.TRM.TRMPreview
{
    /// <summary>
    /// Acts as the root of the element tree: SizePage attaches parentless pages to it, and
    /// ParseXMLValue writes a template's description and help text onto it.
    /// </summary>
    public class Document:Element
    {
        /// <summary>
        /// Keeps the preview control that every CurrentPage change refreshes, and takes the print
        /// bounds from the default printer's orientation so bounds exist before any page is sized.
        /// </summary>
        public Document(PagePreview pagePreview)
        {
            ppc = pagePreview;
            SetPrinterBounds();
        }

        private PagePreview ppc;
        private RectangleF boundsRect;
        /// <summary>
        /// Graphics of a throwaway PDF page that ProcessPages creates at PrintBounds size;
        /// CreatePages and SizePage measure with it, so neither works before ProcessPages has run
        /// once.
        /// </summary>
        private XGraphics xgrSizing;
        /// <summary>
        /// Raised by SetContainsData while a page is laid out; CreatePages resets it before each
        /// layout and copies it onto the page, and RemovePagesWithNoData later drops pages where it
        /// stayed false.
        /// </summary>
        private bool mbContainsData;
        private bool bCreatePageForEachOPMFiber;
        /// <summary>
        /// Tree item whose highlighted file narrows traces and images; ItemSelected leaves it null
        /// when no file is highlighted.
        /// </summary>
        private TreeItem tiCurrentItem;
        private bool bDisableRefresh;
        /// <summary>
        /// Last tree selection; GetSelectedItem clears it when the loaded traces cover more than
        /// one fiber number.
        /// </summary>
        private TreeItem tiLastSelectedItem;
        private bool mbLoading;
        private DataSet settings;
        private bool mbUseGreyScale;
        /// <summary>
        /// IDs from the previous Fiber row, compared by SetRenderFlags to decide which OncePer
        /// flags to raise; -1 means no row has been seen since ClearRenderFlags.
        /// </summary>
        private int nPrevReportCoverID = -1;
        private int nPrevJobCoverID = -1;
        private int nPrevRouteCoverID = -1;
        private int nPrevCableCoverID = -1;
        private int nPrevFiberCoverID = -1;
        private bool mbAllowSizing = true;
        /// <summary>
        /// Index into pgs of the page that Render, printing and saving draw; -1 until the first
        /// processing.
        /// </summary>
        private int nCurrentPage = -1;
        /// <summary>
        /// Fiber number of the row being processed; GetHighlightedFileName compares it with the
        /// highlighted tree item so a highlighted file only applies to its own fiber.
        /// </summary>
        private int mnCurrentTraceFiberNumber = -1;
        private List<FileItem> lImages = new List<FileItem>();
        private JobList mJobs = new JobList();
        /// <summary>
        /// Per-cable OPM reports keyed by the cable key from OPMReport.GetKey; each value is a
        /// separate load of the file, pruned to that cable's items.
        /// </summary>
        private Dictionary<string, OPMReport> lOPMReports = new Dictionary<string, OPMReport>();
        /// <summary>
        /// Flags for the OncePer render options, read by CheckRenderOptions; true means the current
        /// row is the first of a new report, job, route, cable or fiber.
        /// </summary>
        private bool bOncePerReport = true;
        private bool bOncePerJob = true;
        private bool bOncePerRoute = true;
        private bool bOncePerCable = true;
        private bool bOncePerFiber = true;
        private int nParentID = -1;
        /// <summary>
        /// BasePgs holds one page per template page as parsed; pgs holds the copies that are laid
        /// out, rendered, printed and saved.
        /// </summary>
        private List<PageElement> BasePgs = new List<PageElement>();
        private List<PageElement> pgs = new List<PageElement>();
        private List<string> sTemplates = new List<string>();
        private List<TraceItem> lTraces = new List<TraceItem>();
        /// <summary>
        /// Named string values for templates, filled by GetCounts and ItemSelected and read through
        /// GetUserValue.
        /// </summary>
        private Dictionary<string, string> dUserData = new Dictionary<string, string>();
        /// <summary>
        /// Distinct wavelength tags of the loaded traces, such as 1310S or 850M (wavelength plus
        /// first letter of the fiber type), sorted by WavelengthSorter; ProcessLoops repeats
        /// Foreach contents once per matching tag.
        /// </summary>
        private List<string> sWaveLengths = new List<string>();
        private DateTime dtStart = DateTime.Now;
        /// <summary>
        /// Page copies made by the first CreatePages call after ProcessPages starts, taken after
        /// loop expansion, so later fiber rows copy these instead of repeating the expansion.
        /// </summary>
        private List<PageElement> mlStoredPages = new List<PageElement>();
        /// <summary>
        /// Maps each Foreach element found in the base page being copied to the children it had
        /// before expansion; cleared for each base page.
        /// </summary>
        private Dictionary<Element, List<Element>> mlLoops = new Dictionary<Element, List<Element>>();
        public enum LayoutActions
        {
            None,
            ResetPage,
            PageBreak
        }
        /// <summary>
        /// Chooses which culture folder LoadTemplates tries before the default TemplatePath; None
        /// always uses the default.
        /// </summary>
        public enum CulturePath
        {
            None,
            ProgramCulture,
            ReportCulture
        }
        /// <summary>
        /// Set by ProcessPages from its argument; when true, page 0 may grow to fit its content.
        /// </summary>
        public bool AllowSizing
        {
            get { return mbAllowSizing; }
            set { mbAllowSizing = value; }
        }
        public bool ContainsData
        {
            get { return mbContainsData; }
            set { mbContainsData = value; }
        }
        /// <summary>
        /// Set to true by CheckOPMUsage when any element reads OPM data once per fiber.
        /// </summary>
        public bool CreatePageForEachOPMFiber
        {
            get { return bCreatePageForEachOPMFiber; }
            set { bCreatePageForEachOPMFiber = value; }
        }
        public TreeItem CurrentItem
        {
            get { return tiCurrentItem; }
            set { tiCurrentItem = value; ; }
        }
        /// <summary>
        /// Every assignment refreshes the preview, including each page step in Print, pd_PrintPage
        /// and SavePDF.
        /// </summary>
        public int CurrentPage
        {
            get { return nCurrentPage; }
            set
            {
                nCurrentPage = value;
                Preview.Refresh();
            }
        }
        public int CurrentTraceFiberNumber
        {
            get { return mnCurrentTraceFiberNumber; }
            set { mnCurrentTraceFiberNumber = value; }
        }
        public DataSet Data
        {
            get { return ds; }
        }
        private DataSet ds = new DataSet();
        public bool DisableRefresh
        {
            get { return bDisableRefresh; }
            set { bDisableRefresh = value; }
        }
        public List<FileItem> Images
        {
            get { return lImages; }
        }
        public JobList JobDataReference
        {
            get { return mJobs; }
        }
        public TreeItem LastSelectedItem
        {
            get { return tiLastSelectedItem; }
            set { tiLastSelectedItem = value; }
        }
        /// <summary>
        /// True while ProcessPages rebuilds the pages.
        /// </summary>
        public bool Loading
        {
            get { return mbLoading; }
            set { mbLoading = value; }
        }
        public Dictionary<string, OPMReport> OPMReports
        {
            get
            {
                return lOPMReports;
            }
        }
        public bool OncePerReport
        {
            get { return bOncePerReport; }
            set { bOncePerReport = value; }
        }
        public bool OncePerJob
        {
            get { return bOncePerJob; }
            set { bOncePerJob = value; }
        }
        public bool OncePerRoute
        {
            get { return bOncePerRoute; }
            set { bOncePerRoute = value; }
        }
        public bool OncePerCable
        {
            get { return bOncePerCable; }
            set { bOncePerCable = value; }
        }
        public bool OncePerFiber
        {
            get { return bOncePerFiber; }
            set { bOncePerFiber = value; }
        }
        /// <summary>
        /// ParentID of the Fiber row being processed, set by ProcessPages for each row.
        /// </summary>
        public int ParentID
        {
            get { return nParentID; }
            set { nParentID = value; }
        }
        public List<PageElement> BasePages
        {
            get { return BasePgs; }
        }
        public List<PageElement> Pages
        {
            get { return pgs; }
        }
        public PagePreview Preview
        {
            get { return ppc; }
        }
        public RectangleF PrintBounds
        {
            get { return boundsRect; }
            set { boundsRect = value; }
        }
        public DataSet Settings
        {
            get { return settings; }
            set { settings = value; }
        }
        public List<string> Templates
        {
            get { return sTemplates; }
        }
        public List<TraceItem> Traces
        {
            get { return lTraces; }
        }
        public Dictionary<string, string> UserData
        {
            get { return dUserData; }
            set { dUserData = value; }
        }
        public bool UseGreyScale
        {
            get { return mbUseGreyScale; }
            set { mbUseGreyScale = value; }
        }
        public List<string> WaveLengths
        {
            get { return sWaveLengths; }
        }

        /// <summary>
        /// Assigns each child a Row and Column in its container's grid and rebuilds ChildRows and
        /// ChildColumns with one -1 slot per row or column, recursing through the whole subtree.
        /// Right counts as Left and Bottom as Top. Example in a container aligned None: children
        /// Top, Top, Left, Left get rows 0, 1, 2, 2, all in column 0, and ChildRows ends with three
        /// slots. ProcessPages later sums page 0's row entries as its content height.
        /// </summary>
        public void CountChildren(Element eContainer)
        {
            eContainer.ChildRows.Clear();
            eContainer.ChildColumns.Clear();
            Element.Alignments ePrev = Element.Alignments.None;
            int nRow = 0;
            int nColumn = 0;
            for (int i = 0; i < eContainer.Children.Count; i++)
            {
                Element.Alignments eCurr = eContainer.Children[i].Alignment;
                switch (eCurr)
                {
                    case Element.Alignments.Right: eCurr = Element.Alignments.Left; break;
                    case Element.Alignments.Bottom: eCurr = Element.Alignments.Top; break;
                }
                // In a None container, a change of alignment or any Top child opens a new row at
                // column 0, adding the first column slot if none exists yet.
                if (eContainer.Alignment == Element.Alignments.None)
                {
                    if (ePrev != eCurr || eCurr == Element.Alignments.Top)
                    {
                        nColumn = 0;
                        nRow = eContainer.ChildRows.Count;
                        eContainer.ChildRows.Add(-1f);
                        if (eContainer.ChildColumns.Count == 0) eContainer.ChildColumns.Add(-1f);
                    }
                    else if (eCurr == Element.Alignments.None)
                    {
                        nRow++;
                        eContainer.ChildColumns.Add(-1f);
                    }
                }
                else
                {
                    // In an aligned container children run across: a change of alignment or a None
                    // child opens a new column at row 0, and a Top child after a Top child stacks
                    // one row lower.
                    if (ePrev != eCurr || eCurr == Element.Alignments.None)
                    {
                        nColumn = eContainer.ChildColumns.Count;
                        nRow = 0;
                        eContainer.ChildColumns.Add(-1f);
                        if (eContainer.ChildRows.Count == 0) eContainer.ChildRows.Add(-1f);
                    }
                    else if (eCurr == Element.Alignments.Top)
                    {
                        nRow++;
                        eContainer.ChildRows.Add(-1f);
                    }
                }
                eContainer.Children[i].Column = nColumn;
                eContainer.Children[i].Row = nRow;
                ePrev = eCurr;
                // Recursion happens after this child's position is set, so nested containers get
                // their own grids too.
                CountChildren(eContainer.Children[i]);
            }
        }

        /// <summary>
        /// Computes summary counts for the selection and stores them as user values: traces,
        /// fibers, OPM and OLTS results, images, wavelengths, jobs, routes and cables. Both
        /// dictionaries are keyed by item type and hold file paths or keys; selectedItems is what
        /// was selected, selectedItemsWithData what has files. The method adds WaveLength, Job,
        /// Route and Cable entries to selectedItemsWithData, and CheckMinimumsWithData can replace
        /// lists in selectedItems, so callers see both dictionaries changed afterwards.
        /// </summary>
        public void GetCounts(List<FileItem> files, Dictionary<ResultsItemType, List<string>> selectedItems, Dictionary<ResultsItemType, List<string>> selectedItemsWithData)
        {
            int nCount = 0;
            int nTotal = 0;
            // SORs
            if (selectedItemsWithData.ContainsKey(ResultsItemType.SingleModeOLTS)) nTotal += selectedItemsWithData[ResultsItemType.SingleModeOLTS].Count;
            if (selectedItemsWithData.ContainsKey(ResultsItemType.SingleModeOTDR)) nTotal += selectedItemsWithData[ResultsItemType.SingleModeOTDR].Count;
            if (selectedItemsWithData.ContainsKey(ResultsItemType.SingleModeSOR)) nTotal += selectedItemsWithData[ResultsItemType.SingleModeSOR].Count;
            SetUserValue("SingleModeTraces", nTotal.ToString());
            int nMultiModeTotal = 0;
            if (selectedItemsWithData.ContainsKey(ResultsItemType.MultiModeOLTS)) nMultiModeTotal += selectedItemsWithData[ResultsItemType.MultiModeOLTS].Count;
            if (selectedItemsWithData.ContainsKey(ResultsItemType.MultiModeOTDR)) nMultiModeTotal += selectedItemsWithData[ResultsItemType.MultiModeOTDR].Count;
            if (selectedItemsWithData.ContainsKey(ResultsItemType.MultiModeSOR)) nMultiModeTotal += selectedItemsWithData[ResultsItemType.MultiModeSOR].Count;
            SetUserValue("MultiModeTraces", nMultiModeTotal.ToString());
            SetUserValue("TraceCount", (nMultiModeTotal + nTotal).ToString());
            // Fiber sets are keyed by folder, so a fiber number counts once per folder. Example:
            // fibers 1 and 2 under folder A and fiber 1 under folder B give a count of 3.
            Dictionary<string, List<int>> lSingleModeFibers = new Dictionary<string, List<int>>();
            Dictionary<string, List<int>> lMultiModeFibers = new Dictionary<string, List<int>>();
            Dictionary<string, List<int>> lFiberAll = new Dictionary<string, List<int>>();
            Dictionary<string, List<int>> lOPMFibers = new Dictionary<string, List<int>>();
            Dictionary<string, List<int>> lOLTSFibers = new Dictionary<string, List<int>>();
            // OPM/OLTS
            if (selectedItemsWithData.ContainsKey(ResultsItemType.OPM))
            {
                List<string> list = selectedItemsWithData[ResultsItemType.OPM];

                for (int i = 0; i < list.Count; i++)
                {
                    // Each OPM report is loaded from its path, and the report's folder becomes the
                    // key for the fiber sets.
                    OPMReport opm = new OPMReport(list[i]);
                    string rootFolder = Path.GetDirectoryName(list[i]);
                    bool bOLTSOPM = false;
                    List<int> lwaveFiberNumbers = new List<int>();

                    for (int j = 0; j < opm.Items.Count; j++)
                    {
                        OPMItem item = opm.Items[j];

                        // Only OTDR-type items contribute fiber numbers and wavelengths; a Value
                        // item with a finite value marks the whole report as OLTS instead of OPM.
                        if (item.MeasurementType == MeasurementType.OTDR)
                        {
                            if (!lwaveFiberNumbers.Contains(item.FiberNumber))
                            {
                                lwaveFiberNumbers.Add(item.FiberNumber);
                            }
                            // Wavelengths found in OPM reports join the WaveLength list of
                            // selectedItemsWithData, which the wavelength counts below read.
                            string sWave = item.WaveLength.ToString();
                            if (!selectedItemsWithData.ContainsKey(ResultsItemType.WaveLength))
                            {
                                List<string> lWave = new List<string>();
                                lWave.Add(sWave);
                                selectedItemsWithData.Add(ResultsItemType.WaveLength, lWave);
                            }
                            else
                            {
                                List<string> lWave = selectedItemsWithData[ResultsItemType.WaveLength];
                                if (!lWave.Contains(sWave))
                                {
                                    lWave.Add(sWave);
                                }
                            }
                            // && binds tighter than ||: multimode fibers and unknown-type fibers
                            // below 1305 count as multimode, while singlemode fibers and unknown
                            // ones at 1305 or above count as singlemode. Example: an unknown fiber
                            // at 850 is multimode, at 1310 singlemode.
                            if (item.FiberItem.FiberType == FiberTypes.Multimode || item.FiberItem.FiberType == FiberTypes.Unknown && item.WaveLength < 1305)
                            {
                                if (!lMultiModeFibers.ContainsKey(rootFolder))
                                {
                                    List<int> ln = new List<int>();
                                    ln.Add(item.FiberNumber);
                                    lMultiModeFibers.Add(rootFolder, ln);
                                }
                                else
                                {
                                    List<int> ln = lMultiModeFibers[rootFolder];
                                    if (!ln.Contains(item.FiberNumber))
                                    {
                                        ln.Add(item.FiberNumber);
                                    }
                                }
                            }
                            else if (item.FiberItem.FiberType == FiberTypes.Singlemode || item.FiberItem.FiberType == FiberTypes.Unknown && item.WaveLength >= 1305)
                            {
                                if (!lSingleModeFibers.ContainsKey(rootFolder))
                                {
                                    List<int> ln = new List<int>();
                                    ln.Add(item.FiberNumber);
                                    lSingleModeFibers.Add(rootFolder, ln);
                                }
                                else
                                {
                                    List<int> ln = lSingleModeFibers[rootFolder];
                                    if (!ln.Contains(item.FiberNumber))
                                    {
                                        ln.Add(item.FiberNumber);
                                    }
                                }
                            }
                            if (!lFiberAll.ContainsKey(rootFolder))
                            {
                                List<int> ln = new List<int>();
                                ln.Add(item.FiberNumber);
                                lFiberAll.Add(rootFolder, ln);
                            }
                            else
                            {
                                List<int> ln = lFiberAll[rootFolder];
                                if (!ln.Contains(item.FiberNumber))
                                {
                                    ln.Add(item.FiberNumber);
                                }
                            }
                        }
                        else if (item.MeasurementType == MeasurementType.Value && !double.IsInfinity(item.Value))
                        {
                            bOLTSOPM = true;
                        }
                    }

                    // The report's fiber list goes to the OLTS or the OPM set, but only for the
                    // first report of that kind in a folder; later ones in the same folder add
                    // nothing to these two counts.
                    if (bOLTSOPM)
                    {
                        if (!lOLTSFibers.ContainsKey(rootFolder))
                        {
                            lOLTSFibers.Add(rootFolder, lwaveFiberNumbers);
                        }
                    }
                    else
                    {
                        if (!lOPMFibers.ContainsKey(rootFolder))
                        {
                            lOPMFibers.Add(rootFolder, lwaveFiberNumbers);
                        }
                    }
                    // Adds the report's job, route and cable keys to selectedItemsWithData, so the
                    // WithData counts below include selections that only hold OPM reports.
                    AccumulateJobRouteCable(opm, selectedItemsWithData);
                }
                // Counts report files, not fibers.
                SetUserValue("OLTSOPMResults", list.Count.ToString());
                nCount = 0;
                foreach (string key in lOPMFibers.Keys)
                {
                    nCount += lOPMFibers[key].Count;
                }
                SetUserValue("OPMFibers", nCount.ToString());
                nCount = 0;
                foreach (string key in lOLTSFibers.Keys)
                {
                    nCount += lOLTSFibers[key].Count;
                }
                SetUserValue("OLTSFibers", nCount.ToString());
            }
            else
            {
                SetUserValue("OLTSOPMResults", "0");
                SetUserValue("OPMFibers", "0");
                SetUserValue("OLTSFibers", "0");
            }
            // SOR-type files add fiber numbers parsed from their names both to the set for their
            // mode and to the all-fiber set.
            if (selectedItemsWithData.ContainsKey(ResultsItemType.SingleModeOLTS))
            {
                AccumulateSORCounts(lSingleModeFibers, selectedItemsWithData[ResultsItemType.SingleModeOLTS]);
                AccumulateSORCounts(lFiberAll, selectedItemsWithData[ResultsItemType.SingleModeOLTS]);
            }
            if (selectedItemsWithData.ContainsKey(ResultsItemType.SingleModeOTDR))
            {
                AccumulateSORCounts(lSingleModeFibers, selectedItemsWithData[ResultsItemType.SingleModeOTDR]);
                AccumulateSORCounts(lFiberAll, selectedItemsWithData[ResultsItemType.SingleModeOTDR]);
            }
            if (selectedItemsWithData.ContainsKey(ResultsItemType.MultiModeOLTS))
            {
                AccumulateSORCounts(lMultiModeFibers, selectedItemsWithData[ResultsItemType.MultiModeOLTS]);
                AccumulateSORCounts(lFiberAll, selectedItemsWithData[ResultsItemType.MultiModeOLTS]);
            }
            if (selectedItemsWithData.ContainsKey(ResultsItemType.MultiModeOTDR))
            {
                AccumulateSORCounts(lMultiModeFibers, selectedItemsWithData[ResultsItemType.MultiModeOTDR]);
                AccumulateSORCounts(lFiberAll, selectedItemsWithData[ResultsItemType.MultiModeOTDR]);
            }
            nTotal = 0;
            // Bitmaps count toward Images but add no fibers; Element and Image files also add
            // their location's fiber to FiberCount.
            if (selectedItemsWithData.ContainsKey(ResultsItemType.Bitmap))
            {
                nTotal += selectedItemsWithData[ResultsItemType.Bitmap].Count;
                for (int i = 0; i < selectedItemsWithData[ResultsItemType.Bitmap].Count; i++)
                {
                    LocationData ld = new LocationData(selectedItemsWithData[ResultsItemType.Bitmap][i]);
                }
            }
            if (selectedItemsWithData.ContainsKey(ResultsItemType.Element))
            {
                nTotal += selectedItemsWithData[ResultsItemType.Element].Count;
                for (int i = 0; i < selectedItemsWithData[ResultsItemType.Element].Count; i++)
                {
                    LocationData ld = new LocationData(selectedItemsWithData[ResultsItemType.Element][i]);
                    if (!lFiberAll.ContainsKey(ld.RootFolder))
                    {
                        List<int> ln = new List<int>();
                        ln.Add(ld.FiberNumber);
                        lFiberAll.Add(ld.RootFolder, ln);
                    }
                    else
                    {
                        List<int> ln = lFiberAll[ld.RootFolder];
                        if (!ln.Contains(ld.FiberNumber))
                        {
                            ln.Add(ld.FiberNumber);
                        }
                    }
                }
            }
            if (selectedItemsWithData.ContainsKey(ResultsItemType.Image))
            {
                nTotal += selectedItemsWithData[ResultsItemType.Image].Count;
                for (int i = 0; i < selectedItemsWithData[ResultsItemType.Image].Count; i++)
                {
                    LocationData ld = new LocationData(selectedItemsWithData[ResultsItemType.Image][i]);
                    if (!lFiberAll.ContainsKey(ld.RootFolder))
                    {
                        List<int> ln = new List<int>();
                        ln.Add(ld.FiberNumber);
                        lFiberAll.Add(ld.RootFolder, ln);
                    }
                    else
                    {
                        List<int> ln = lFiberAll[ld.RootFolder];
                        if (!ln.Contains(ld.FiberNumber))
                        {
                            ln.Add(ld.FiberNumber);
                        }
                    }
                }
            }
            SetUserValue("Images", nTotal.ToString());
            nCount = 0;
            foreach (string key in lSingleModeFibers.Keys)
            {
                nCount += lSingleModeFibers[key].Count;
            }
            SetUserValue("SingleModeFibers", nCount.ToString());
            nCount = 0;
            foreach (string key in lMultiModeFibers.Keys)
            {
                nCount += lMultiModeFibers[key].Count;
            }
            SetUserValue("MultiModeFibers", nCount.ToString());
            nCount = 0;
            foreach (string key in lFiberAll.Keys)
            {
                nCount += lFiberAll[key].Count;
            }
            SetUserValue("FiberCount", nCount.ToString());

            // Wavelengths are split at 1305 into two lists, each sorted numerically and joined
            // with commas. Example: 1550, 850, 1310 and 1300 give MultiModeWaveLengths "850,
            // 1300", SingleModeWaveLengths "1310, 1550" and WaveLengthCount 4.
            List<int> wave1 = new List<int>();
            List<int> wave2 = new List<int>();

            if (selectedItemsWithData.ContainsKey(ResultsItemType.WaveLength))
            {
                List<string> lWave = selectedItemsWithData[ResultsItemType.WaveLength];
                for (int i = 0; i < lWave.Count; i++)
                {
                    int n = Convert.ToInt32(lWave[i]);
                    if (n < 1305)
                    {
                        wave1.Add(n);
                    }
                    if (n >= 1305)
                    {
                        wave2.Add(n);
                    }
                }
            }

            string s = string.Empty;
            wave1.Sort();
            for (int i = 0; i < wave1.Count; i++)
            {
                if (s.Length > 0)
                {
                    s += ", ";
                }
                s += wave1[i].ToString();
            }
            SetUserValue("MultiModeWaveLengths", s.Trim());
            s = string.Empty;
            wave2.Sort();
            for (int i = 0; i < wave2.Count; i++)
            {
                if (s.Length > 0)
                {
                    s += ", ";
                }
                s += wave2[i].ToString();
            }
            SetUserValue("SingleModeWaveLengths", s.Trim());
            SetUserValue("WaveLengthCount", (wave1.Count + wave2.Count).ToString());

            // The six count values are stored before CheckMinimumsWithData runs, so JobCount,
            // RouteCount and CableCount reflect the lists as passed in.
            StoreUserValue("JobCount", selectedItems, ResultsItemType.Job);
            StoreUserValue("RouteCount", selectedItems, ResultsItemType.Route);
            StoreUserValue("CableCount", selectedItems, ResultsItemType.Cable);
            StoreUserValue("JobCountWithData", selectedItemsWithData, ResultsItemType.Job);
            StoreUserValue("RouteCountWithData", selectedItemsWithData, ResultsItemType.Route);
            StoreUserValue("CableCountWithData", selectedItemsWithData, ResultsItemType.Cable);
            // Each check returns true and swaps in the with-data list when more keys have data
            // than were selected, as when AccumulateJobRouteCable has added keys from OPM reports.
            bool bMultiJob = CheckMinimumsWithData(selectedItems, selectedItemsWithData, ResultsItemType.Job);
            bool bMultiRoute = CheckMinimumsWithData(selectedItems, selectedItemsWithData, ResultsItemType.Route);
            bool bMultiCable = CheckMinimumsWithData(selectedItems, selectedItemsWithData, ResultsItemType.Cable);
            SetUserValue("MultiJobFiles", bMultiJob.ToString());
            SetUserValue("MultiRouteFiles", bMultiRoute.ToString());
            SetUserValue("MultiCableFiles", bMultiCable.ToString());

        }

        /// <summary>
        /// Adds keys for the report's job and for every route and cable with a non-empty key to the
        /// Job, Route and Cable lists of items, creating the lists as needed and skipping
        /// duplicates. Keys come from GetKey, so they take a path form when the report's path
        /// contains the matching extension. A report without a job adds nothing.
        /// </summary>
        private void AccumulateJobRouteCable(OPMReport report, Dictionary<ResultsItemType, List<string>> items)
        {
            JobClass job = report.Job;
            if (job == null) return;

            List<string> list;
            if (!items.ContainsKey(ResultsItemType.Job))
            {
                list = new List<string>();
                items.Add(ResultsItemType.Job, list);
            }
            string sKey = GetKey(report.FileName, job.Key, ResultsItemType.Job);
            if (!items[ResultsItemType.Job].Contains(sKey))
            {
                items[ResultsItemType.Job].Add(sKey);
            }
            for (int i = 0; i < job.Routes.Count; i++)
            {
                Route route = job.Routes[i];
                // A route with an empty key is skipped together with all of its cables.
                if (route.Key.Length > 0)
                {
                    if (!items.ContainsKey(ResultsItemType.Route))
                    {
                        List<string> l = new List<string>();
                        items.Add(ResultsItemType.Route, l);
                    }
                    sKey = GetKey(report.FileName, route.Key, ResultsItemType.Route);
                    if (!items[ResultsItemType.Route].Contains(sKey))
                    {
                        items[ResultsItemType.Route].Add(sKey);
                    }
                    for (int j = 0; j < route.Cables.Count; j++)
                    {
                        Cable cable = route.Cables[j];
                        if (cable.Key.Length > 0)
                        {
                            if (!items.ContainsKey(ResultsItemType.Cable))
                            {
                                List<string> l = new List<string>();
                                items.Add(ResultsItemType.Cable, l);
                            }
                            sKey = GetKey(report.FileName, cable.Key, ResultsItemType.Cable);
                            if (!items[ResultsItemType.Cable].Contains(sKey))
                            {
                                items[ResultsItemType.Cable].Add(sKey);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns a job, route or cable key into a path-like key based on the report's file name. If
        /// the lowercased name contains the matching extension (.job, .rte or .cbl) past position
        /// 0, the result is either the name up to and including that extension, when the key text
        /// appears in the name, or the folder in front of that component plus key plus extension.
        /// Without the extension the key is returned unchanged.
        /// </summary>
        private string GetKey(string sFileName, string sKey, ResultsItemType resultsItemType)
        {
            int nIndex = -1;
            string sFile = sFileName.ToLower();
            switch (resultsItemType)
            {
                case ResultsItemType.Job:
                    // Example: file C:\X\Alpha.job\r.opm with key Beta finds .job at 10 and no
                    // beta, the last backslash before it is at 4, so the result is C:\X\Beta.job;
                    // with key Alpha the result is C:\X\Alpha.job.
                    nIndex = sFile.IndexOf(".job");
                    if (nIndex > 0)
                    {
                        // The key is searched case-insensitively anywhere in the full name, and
                        // the result keeps the file name's original casing.
                        if (sFile.IndexOf(sKey.ToLower()) <= 0)
                        {
                            nIndex = sFileName.Substring(0, nIndex).LastIndexOf("\\");
                            if (nIndex > 0)
                            {
                                sKey = sFileName.Substring(0, nIndex+1) + sKey + ".job";
                            }
                        }
                        else
                        {
                            sKey = sFileName.Substring(0, nIndex + 4);
                        }
                    }
                    break;
                case ResultsItemType.Route:
                    nIndex = sFile.IndexOf(".rte");
                    if (nIndex > 0)
                    {
                        if (sFile.IndexOf(sKey.ToLower()) <= 0)
                        {
                            nIndex = sFileName.Substring(0, nIndex).LastIndexOf("\\");
                            if (nIndex > 0)
                            {
                                sKey = sFileName.Substring(0, nIndex+1) + sKey + ".rte";
                            }
                        }
                        else
                        {
                            sKey = sFileName.Substring(0, nIndex + 4);
                        }
                    }
                    break;
                case ResultsItemType.Cable:
                    nIndex = sFile.IndexOf(".cbl");
                    if (nIndex > 0)
                    {
                        if (sFile.IndexOf(sKey.ToLower()) <= 0)
                        {
                            nIndex = sFileName.Substring(0, nIndex).LastIndexOf("\\");
                            if (nIndex > 0)
                            {
                                sKey = sFileName.Substring(0, nIndex+1) + sKey + ".cbl";
                            }
                        }
                        else
                        {
                            sKey = sFileName.Substring(0, nIndex + 4);
                        }
                    }
                    break;
            }
            return sKey;
        }
        /// <summary>
        /// Adds fiber numbers parsed from SOR-style file names to lItems, keyed by folder and
        /// without duplicates. The number is the text after the last underscore minus its
        /// extension. Example: C:\J\A_B_12.sor adds 12 under C:\J. Names with no underscore after
        /// position 0, or whose tail is not an integer, are skipped; the conversion error is
        /// swallowed by the empty catch.
        /// </summary>
        private void AccumulateSORCounts(Dictionary<string, List<int>> lItems, List<string> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                int nIndex = list[i].LastIndexOf("_");
                if (nIndex > 0)
                {
                    // Site1_Site2_Cable_Fiber_Wavelength: the fiber number is the part before the wavelength.
                    int nStart = list[i].LastIndexOf("_", nIndex - 1) + 1;
                    string sFiberNumber = list[i].Substring(nStart, nIndex - nStart);
                    try
                    {
                        int nFiberNumber = Convert.ToInt32(sFiberNumber);
                        string rootFolder = Path.GetDirectoryName(list[i]);
                        if (!lItems.ContainsKey(rootFolder))
                        {
                            List<int> ln = new List<int>();
                            ln.Add(nFiberNumber);
                            lItems.Add(rootFolder, ln);
                        }
                        else
                        {
                            List<int> ln = lItems[rootFolder];
                            if (!ln.Contains(nFiberNumber))
                            {
                                ln.Add(nFiberNumber);
                            }
                        }
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Stores how many entries the list for the type holds, or 0 when the type has no list.
        /// </summary>
        private void StoreUserValue(string sKey, Dictionary<ResultsItemType, List<string>> items, ResultsItemType resultsItemType)
        {
            if (items.ContainsKey(resultsItemType))
            {
                SetUserValue(sKey, items[resultsItemType].Count.ToString());
            }
            else
            {
                SetUserValue(sKey, "0");
            }
        }
        /// <summary>
        /// Returns true when itemsWithData holds more entries for the type than items does, and
        /// then makes items refer to the same list object as itemsWithData, so later changes to one
        /// show in both. When either dictionary lacks the type the result is false. Example: 1
        /// selected job and 2 jobs with data returns true.
        /// </summary>
        private bool CheckMinimumsWithData(Dictionary<ResultsItemType, List<string>> items, Dictionary<ResultsItemType, List<string>> itemsWithData, ResultsItemType resultsItemType)
        {
            bool bOldest = false;
            if (items.ContainsKey(resultsItemType) && itemsWithData.ContainsKey(resultsItemType))
            {
                int n = Convert.ToInt32(items[resultsItemType].Count);
                int nt = Convert.ToInt32(itemsWithData[resultsItemType].Count);
                if (nt > n)
                {
                    bOldest = true;
                    items[resultsItemType] = itemsWithData[resultsItemType];
                }
            }
            return bOldest;
        }
        /// <summary>
        /// Finds an enum member by exact, case-sensitive name through reflection and returns it
        /// boxed, or null when no public field matches. The template parser casts the result
        /// straight to the enum type, so an unknown name throws and ends that template's load in
        /// the catch around it.
        /// </summary>
        internal object GetENum(Type type, string sValue)
        {
            object ERet;
            FieldInfo[] fia = type.GetFields();
            foreach (FieldInfo fi in fia)
            {
                if (fi.Name == sValue)
                {
                    ERet = fi.GetValue(type);
                    return ERet;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the index into Traces of the trace an element should show, or -1. The fiber's
        /// file list comes from the Fiber row whose number matches the last selected Fiber tree
        /// item, else from the row at element.DataIndex. Candidates from GetTraceIndexes are picked
        /// by element.Index when it is set; with Index unset and DataIndex at 0 or above, the first
        /// candidate is used. An Index past the end gives -1.
        /// </summary>
        internal int GetIndex(Element element)
        {
            int nIndex = -1;
            List<string> lFiles = new List<string>();

            int nItemDataIndex = element.DataIndex;
            if (JobDataReference.Data.Tables["Fiber"] != null)
            {
                // called when the user double clicks directly on a trace element.
                if (LastSelectedItem != null && LastSelectedItem.Type == ResultsItemType.Fiber)
                {
                    for (int i = 0; i < JobDataReference.Data.Tables["Fiber"].Rows.Count; i++)
                    {
                        // Fiber numbers are compared as text, and the first matching row wins even
                        // if another cable has a fiber with the same number.
                        if (JobDataReference.Data.Tables["Fiber"].Rows[i]["FiberNumber"].ToString() == LastSelectedItem.FiberNumber.ToString())
                        {
                            lFiles = (List<string>)JobDataReference.Data.Tables["Fiber"].Rows[i]["ContainedFileList"];
                            break;
                        }
                    }
                }
                // Falls back to the row at DataIndex when the tree item is not a fiber or no row
                // matched; the bounds check keeps DataIndex values outside the table from being
                // used.
                if (lFiles.Count == 0 && JobDataReference.Data.Tables.Contains("Fiber") && JobDataReference.Data.Tables["Fiber"].Rows.Count>nItemDataIndex && nItemDataIndex>=0)
                {
                    DataRow row = JobDataReference.Data.Tables["Fiber"].Rows[nItemDataIndex];
                    lFiles = (List<string>)row["ContainedFileList"];
                }
            }

            string sHighlightedFileName = GetHighlightedFileName(element);
            List<int> lTraceIndexes = GetTraceIndexes(element, lFiles, sHighlightedFileName);
            if (element.Index >= 0 && lTraceIndexes.Count>element.Index)
            {
                nIndex = lTraceIndexes[element.Index];
            }
            else if (element.Index < 0 && element.DataIndex > 0 && lTraceIndexes.Count > 0)
            {
                nIndex = lTraceIndexes[0];
            }
            else if (element.Index < 0 && element.DataIndex >= 0 && lTraceIndexes.Count > element.DataIndex)
            {
                nIndex = lTraceIndexes[element.DataIndex];
            }

            return nIndex;
        }
        /// <summary>
        /// Returns every loaded image that shares job, cable and location pair with the element's
        /// fiber row, judged from location data parsed from the row's first file. An empty value on
        /// the row's side matches anything, and the two locations match in either order, so a row
        /// for A/B matches an image for B/A. When the first check fails, a second one runs that
        /// uses CableID for the empty-cable test.
        /// </summary>
        public List<string> GetAllImages(Element element)
        {
            if (!JobDataReference.Data.Tables.Contains("Fiber"))
            {
                return new List<string>();
            }
            int nIndex = element.DataIndex;
            LocationData ldHighlighted = null;
            if (JobDataReference.Data.Tables["Fiber"].Rows.Count > nIndex)
            {
                DataRow row = JobDataReference.Data.Tables["Fiber"].Rows[nIndex];
                List<string> l = (List<string>)row["ContainedFileList"];
                ldHighlighted = new LocationData(l[0]);
                // A non-empty current cable ID replaces the parsed cable ID, so both cable tests
                // end up comparing current cable IDs.
                if (ldHighlighted.CurrentCableID.Length > 0)
                {
                    ldHighlighted.CableID = ldHighlighted.CurrentCableID;
                }
            }
            List<string> lList = new List<string>();
            for (int i = 0; i < Images.Count; i++)
            {
                LocationData ldImage = new LocationData(Images[i].FileName);
                bool bCableMatches = ldHighlighted.CurrentCableID.Length == 0 || ldHighlighted.CurrentCableID == ldImage.CurrentCableID;
                bool bJobMatches = ldHighlighted.Job.Length == 0 || ldHighlighted.Job == ldImage.Job;
                bool bLocationMatches = true;
                if (bLocationMatches && ldHighlighted.Loc1.Length > 0)
                {
                    bLocationMatches = (ldHighlighted.Loc1 == ldImage.Loc1 || ldHighlighted.Loc1 == ldImage.Loc2) &&
                        (ldHighlighted.Loc2 == ldImage.Loc1 || ldHighlighted.Loc2 == ldImage.Loc2);
                }
                if (!bJobMatches || !bLocationMatches || !bCableMatches)
                {
                    bCableMatches = ldHighlighted.CableID.Length == 0 || ldHighlighted.CurrentCableID == ldImage.CurrentCableID;
                    bJobMatches = ldHighlighted.Job.Length == 0 || ldHighlighted.Job == ldImage.Job;
                    if (ldHighlighted.Loc1.Length > 0)
                    {
                        bLocationMatches = (ldHighlighted.Loc1 == ldImage.Loc1 || ldHighlighted.Loc1 == ldImage.Loc2) &&
                            (ldHighlighted.Loc2 == ldImage.Loc1 || ldHighlighted.Loc2 == ldImage.Loc2);
                    }
                }

                if (bJobMatches && bLocationMatches && bCableMatches)
                {
                    lList.Add(ldImage.FileName);
                }
            }
            return lList;
        }
        /// <summary>
        /// Collects loaded traces that share job, cable and location pair with the element's fiber
        /// row and honour the element's direction, then narrows them with GetTraceIndexes. Trace
        /// header fields are compared first; when they fail, the job, cable and location tests are
        /// repeated against location data parsed from the trace's file name, so traces with
        /// incomplete headers can still match.
        /// </summary>
        public List<CDrawnTrace> GetAllTraces(Element element)
        {
            List<CDrawnTrace> lList = new List<CDrawnTrace>();
            if (!JobDataReference.Data.Tables.Contains("Fiber"))
            {
                return lList;
            }
            int nIndex = element.DataIndex;
            LocationData ldHighlighted = null;
            if (JobDataReference.Data.Tables["Fiber"].Rows.Count > nIndex)
            {
                DataRow row = JobDataReference.Data.Tables["Fiber"].Rows[nIndex];
                List<string> l = (List<string>)row["ContainedFileList"];
                ldHighlighted = new LocationData(l[0]);
            }
            List<string> lFiles = new List<string>();
            for (int i = 0; i < Traces.Count; i++)
            {
                CDrawnTrace trace = Traces[i].Trace;
                bool bCableMatches = ldHighlighted.CableID.Length == 0 || ldHighlighted.CableID == trace.CableID;
                bool bJobMatches = ldHighlighted.Job.Length == 0 || ldHighlighted.Job == trace.JobSite;
                bool bLocationMatches = true;
                // Direction ZA keeps traces taken at the end-two site; any other non-empty
                // direction keeps those taken at the end-one site.
                if (element.Direction.Length > 0)
                {
                    bLocationMatches = element.Direction == "ZA" ? (trace.OTDRLocation == trace.EndTwoSite) : (trace.OTDRLocation == trace.EndOneSite);
                }
                if (bLocationMatches && ldHighlighted.Loc1.Length > 0)
                {
                    bLocationMatches = (ldHighlighted.Loc1 == trace.EndOneSite || ldHighlighted.Loc1 == trace.EndTwoSite) &&
                        (ldHighlighted.Loc2 == trace.EndOneSite || ldHighlighted.Loc2 == trace.EndTwoSite);
                }
                if (!bJobMatches || !bLocationMatches || !bCableMatches)
                {
                    LocationData ld = new LocationData(trace.Filename);
                    bCableMatches = ldHighlighted.CableID.Length == 0 || ldHighlighted.CableID == ld.CableID;
                    bJobMatches = ldHighlighted.Job.Length == 0 || ldHighlighted.Job == ld.Job;
                    if (ldHighlighted.Loc1.Length > 0)
                    {
                        bLocationMatches = (ldHighlighted.Loc1 == ld.Loc1 || ldHighlighted.Loc1 == ld.Loc2) &&
                            (ldHighlighted.Loc2 == ld.Loc1 || ldHighlighted.Loc2 == ld.Loc2);
                    }
                }

                if (bJobMatches && bLocationMatches && bCableMatches)
                {
                    lFiles.Add(trace.Filename);
                }
            }
            string sHighlightedFileName = GetHighlightedFileName(element);
            List<int> lTraceIndexes = GetTraceIndexes(element, lFiles, sHighlightedFileName);
            // An in-range Index returns that single trace; otherwise all candidates are returned.
            // Example: Index -1, DataIndex 3 and two candidates fail the second test (2 > 3 is
            // false), and the third test returns both.
            if (element.Index >= 0 && lTraceIndexes.Count > element.Index)
            {
                lList.Add(Traces[lTraceIndexes[element.Index]].Trace);
            }
            else if (lTraceIndexes.Count > element.DataIndex)
            {
                for (int i = 0; i < lTraceIndexes.Count; i++)
                {
                    lList.Add(Traces[lTraceIndexes[i]].Trace);
                }
            }
            else if (element.DataIndex > 0 && lTraceIndexes.Count > 0)
            {
                for (int i = 0; i < lTraceIndexes.Count; i++)
                {
                    lList.Add(Traces[lTraceIndexes[i]].Trace);
                }
            }

            return lList;
        }
        /// <summary>
        /// Returns the highlighted file alone when GetHighlightedFileName yields one. Otherwise it
        /// returns the image files of the element's fiber row, filtered by the nearest section
        /// types: with neither AZ nor ZA listed every image is kept, with AZ the A-to-Z ones, with
        /// ZA the others, and with both all of them.
        /// </summary>
        public List<string> GetImages(Element element)
        {
            List<string> lList = new List<string>();
            if (!JobDataReference.Data.Tables.Contains("Fiber"))
            {
                return lList;
            }
            string sHighlightedFileName = GetHighlightedFileName(element);
            if (sHighlightedFileName.Length > 0)
            {
                lList.Add(sHighlightedFileName);
            }
            else
            {
                int nIndex = element.DataIndex;
                List<string> lFiles = new List<string>();
                if (nIndex >= 0 && JobDataReference.Data.Tables["Fiber"].Rows.Count > nIndex)
                {
                    DataRow row = JobDataReference.Data.Tables["Fiber"].Rows[nIndex];
                    lFiles = (List<string>)row["ContainedFileList"];
                    List<PageSection.SectionTypes> lTypes = GetSectionTypes(element);
                    for (int i = 0; i < lFiles.Count; i++)
                    {
                        LocationData ld = new LocationData(lFiles[i]);
                        if (ld.IsImage)
                        {
                            if ((!lTypes.Contains(PageSection.SectionTypes.AZ) && !lTypes.Contains(PageSection.SectionTypes.ZA)) ||
                                (ld.IsAtoZ && lTypes.Contains(PageSection.SectionTypes.AZ)) || (!ld.IsAtoZ && lTypes.Contains(PageSection.SectionTypes.ZA)))
                            {
                                lList.Add(lFiles[i]);
                            }
                        }
                    }
                }
            }
            return lList;
        }
        /// <summary>
        /// Same lookup with the direction given by the caller: only A-to-Z images for AZ and only
        /// the others for ZA, with no keep-all case.
        /// </summary>
        public List<string> GetImages(Element element, TestDirections direction)
        {
            List<string> lList = new List<string>();
            if (!JobDataReference.Data.Tables.Contains("Fiber"))
            {
                return lList;
            }
            string sHighlightedFileName = GetHighlightedFileName(element);
            if (sHighlightedFileName.Length > 0)
            {
                lList.Add(sHighlightedFileName);
            }
            else
            {
                int nIndex = element.DataIndex;
                List<string> lFiles = new List<string>();
                if (nIndex >= 0 && JobDataReference.Data.Tables["Fiber"].Rows.Count > nIndex)
                {
                    DataRow row = JobDataReference.Data.Tables["Fiber"].Rows[nIndex];
                    lFiles = (List<string>)row["ContainedFileList"];
                    for (int i = 0; i < lFiles.Count; i++)
                    {
                        LocationData ld = new LocationData(lFiles[i]);
                        if (ld.IsImage)
                        {
                            if ((ld.IsAtoZ && direction == TestDirections.AZ) || (!ld.IsAtoZ && direction == TestDirections.ZA))
                            {
                                lList.Add(lFiles[i]);
                            }
                        }
                    }
                }
            }
            return lList;
        }
        /// <summary>
        /// Returns the traces for the element's fiber row. The file list of the row at DataIndex,
        /// or an empty list when DataIndex is out of range, is narrowed by GetTraceIndexes. Then
        /// one trace is chosen by Index, or all candidates are returned when Index is unset. With
        /// an out-of-range DataIndex only a highlighted file can still produce traces.
        /// </summary>
        public List<CDrawnTrace> GetTraces(Element element)
        {
            List<CDrawnTrace> lList = new List<CDrawnTrace>();
            if (!JobDataReference.Data.Tables.Contains("Fiber"))
            {
                return lList;
            }
            int nIndex = element.DataIndex;
            List<string> lFiles = new List<string>();
            if (nIndex>=0 && JobDataReference.Data.Tables["Fiber"].Rows.Count > nIndex)
            {
                DataRow row = JobDataReference.Data.Tables["Fiber"].Rows[nIndex];
                lFiles = (List<string>)row["ContainedFileList"];
            }

            string sHighlightedFileName = GetHighlightedFileName(element);
            List<int> lTraceIndexes = GetTraceIndexes(element, lFiles, sHighlightedFileName);
            if (element.Index >= 0 && lTraceIndexes.Count > element.Index)
            {
                lList.Add(Traces[lTraceIndexes[element.Index]].Trace);
            }
            else if (element.Index < 0 && lTraceIndexes.Count > element.DataIndex)
            {
                for (int i = 0; i < lTraceIndexes.Count; i++)
                {
                    lList.Add(Traces[lTraceIndexes[i]].Trace);
                }
            }
            else if (element.Index < 0 && element.DataIndex > 0 && lTraceIndexes.Count > 0)
            {
                for (int i = 0; i < lTraceIndexes.Count; i++)
                {
                    lList.Add(Traces[lTraceIndexes[i]].Trace);
                }
            }

            return lList;
        }

        /// <summary>
        /// Builds a job/route/cable key for a Fiber row, such as J1/A_B/C7, by following ParentID
        /// from the Fiber row through the Cable, Route and JobClass tables. ParentID is used as a
        /// row position in the parent table, so each table's rows must stay in ID order.
        /// ProcessPages uses the key to tell whether a cable has already produced pages. A negative
        /// row or a missing Fiber table gives an empty key.
        /// </summary>
        public string GetPageKey(int nRow)
        {
            string sKey=string.Empty;
            if (JobDataReference.Data.Tables.Contains("Fiber") && nRow >= 0)
            {
                DataRow row = JobDataReference.Data.Tables["Fiber"].Rows[nRow];
                int nCableParent = Convert.ToInt32(row["ParentID"]);

                row = JobDataReference.Data.Tables["Cable"].Rows[Convert.ToInt32(row["ParentID"])];
                sKey = row["CableID"].ToString();

                row = JobDataReference.Data.Tables["Route"].Rows[Convert.ToInt32(row["ParentID"])];
                sKey = row["End1"].ToString() + "_" + row["End2"].ToString() + "/" + sKey;

                row = JobDataReference.Data.Tables["JobClass"].Rows[Convert.ToInt32(row["ParentID"])];
                sKey = row["Name"].ToString() + "/" + sKey;
            }
            return sKey;
        }
        /// <summary>
        /// Reads a public property by exact name through reflection and returns it as text: a date
        /// as the current culture's short date, null as empty, anything else through ToString. An
        /// unknown name or a getter that throws also gives an empty string.
        /// </summary>
        internal string GetProperty(object target, string sValue)
        {
            try
            {
                PropertyInfo[] pia = target.GetType().GetProperties();
                foreach (PropertyInfo pi in pia)
                {
                    if (pi.Name == sValue)
                    {
                        object o = pi.GetValue(target, null);
                        if (o == null)
                        {
                            return string.Empty;
                        }
                        if (o is DateTime)
                        {
                            return ((DateTime)o).ToShortDateString();
                        }
                        else
                        {
                            return o.ToString();
                        }
                    }
                }
            }
            catch
            {
            }
            return string.Empty;
        }
        /// <summary>
        /// Reads the named item from the application settings through SettingsBase.
        /// </summary>
        internal string GetRegistryValue(string Field)
        {
            string Ret = SettingsBase.GetItem(Field);
            return Ret;
        }
        /// <summary>
        /// Looks up Field in the Key column of the settings table and returns the first match's
        /// Value, or empty when there is no data set, no table or no match. Single quotes are
        /// doubled so the key stays one literal in the row filter: a'b becomes Key='a''b'. A null
        /// Field is looked up as an empty key.
        /// </summary>
        internal string GetSettingsValue(string Field)
        {
            string ERet = string.Empty;
            if (Settings != null && Settings.Tables.Contains(SettingsBase.SettingsTableName))
            {
                DataView dv = new DataView(Settings.Tables[SettingsBase.SettingsTableName]);
                dv.RowFilter = "Key='" + (Field ?? string.Empty).Replace("'", "''") + "'";
                if (dv.Count > 0)
                {
                    ERet = dv[0]["Value"].ToString();
                }
            }
            return ERet;
        }
        /// <summary>
        /// Unknown keys read as empty, so a template shows nothing instead of failing.
        /// </summary>
        public string GetUserValue(string sKey)
        {
            if (dUserData.ContainsKey(sKey))
            {
                return dUserData[sKey];
            }
            return string.Empty;
        }
        /// <summary>
        /// Returns the nearest wavelength tag on the element or its ancestors; ProcessLoops puts a
        /// tag on each loop copy, so elements inside a copy inherit that tag.
        /// </summary>
        public string GetWaveLength(Element element)
        {
            Element parent = element;
            while (parent != null)
            {
                if (parent.Wavelength.Length > 0)
                {
                    return parent.Wavelength;
                }
                parent = parent.Parent;
            }
            return string.Empty;
        }
        /// <summary>
        /// Handles a tree selection: records it, stores the path to reopen as LastPath, reloads the
        /// item's files, chooses one template for the item type and rebuilds the preview for a
        /// single page. HighlightedItem counts from 1 into item.Files, and 0 means no file is
        /// highlighted; when a file is highlighted, its type, not the tree item's, chooses the
        /// template. Refresh stays disabled while files and templates load.
        /// </summary>
        public void ItemSelected(TreeItem item)
        {
            LastSelectedItem = item;
            DisableRefresh = true;
            SetUserValue("CurrentPath", item.RootFolder);
            ResultsItemType resultsItemType;
            switch (item.Type)
            {
                case ResultsItemType.Drive:
                case ResultsItemType.Network:
                case ResultsItemType.Folder:
                case ResultsItemType.Job:
                case ResultsItemType.Route:
                case ResultsItemType.Cable:
                    // Containers store their folder; fiber and file items store folder plus
                    // display name; a highlighted file below overwrites either with its full path.
                    SettingsBase.SetItem("LastPath", item.RootFolder + "\\");
                    break;
                case ResultsItemType.Fiber:
                    SettingsBase.SetItem("LastPath", item.RootFolder + "\\" + item.Display);
                    break;
                case ResultsItemType.SingleModeOLTS:
                case ResultsItemType.SingleModeOTDR:
                case ResultsItemType.SingleModeSOR:
                case ResultsItemType.MultiModeOLTS:
                case ResultsItemType.MultiModeOTDR:
                case ResultsItemType.MultiModeSOR:
                case ResultsItemType.OPM:
                case ResultsItemType.Element:
                case ResultsItemType.Bitmap:
                case ResultsItemType.Image:
                case ResultsItemType.NetworkLink:
                    SettingsBase.SetItem("LastPath", item.RootFolder + "\\" + item.Display);
                    break;
                default:
                    break;
            }
            resultsItemType = item.Type;
            // CurrentItem is kept only when a file is highlighted, which is the case
            // GetHighlightedFileName and CheckSectionType look for.
            if (item.HighlightedItem > 0)
            {
                CurrentItem = item;
                FileItem fi = item.Files[item.HighlightedItem - 1];
                resultsItemType = fi.Type;
                SettingsBase.SetItem("LastPath", item.Files[item.HighlightedItem - 1].FileName);
                SettingsBase.SetItem("LastItem", item.HighlightedItem.ToString());
            }
            else
            {
                CurrentItem = null;
                SettingsBase.SetItem("LastItem", "0");
            }

            // Templates is cleared before LoadTemplates appends to it, so only the template chosen
            // here is used.
            Templates.Clear();
            LoadJobs(item.Files);
            switch (resultsItemType)
            {
                case ResultsItemType.Job:
                    string[] sa0 = new string[1] { "ResultsJob.xml" };
                    LoadTemplates(sa0, CulturePath.ProgramCulture);
                    break;
                case ResultsItemType.Route:
                    string[] sa1 = new string[1] { "ResultsRoute.xml" };
                    LoadTemplates(sa1, CulturePath.ProgramCulture);
                    break;
                case ResultsItemType.Cable:
                    string[] sa2 = new string[1] { "ResultsCable.xml" };
                    LoadTemplates(sa2, CulturePath.ProgramCulture);
                    break;
                case ResultsItemType.Fiber:
                    string[] sa3 = new string[1] { "ResultsFiber.xml" };
                    LoadTemplates(sa3, CulturePath.ProgramCulture);
                    break;
                case ResultsItemType.SingleModeOLTS:
                case ResultsItemType.SingleModeOTDR:
                case ResultsItemType.SingleModeSOR:
                case ResultsItemType.NetworkLink:
                case ResultsItemType.MultiModeOLTS:
                case ResultsItemType.MultiModeOTDR:
                case ResultsItemType.MultiModeSOR:
                    string[] sa4 = new string[1] { "ResultsTrace.xml" };
                    LoadTemplates(sa4, CulturePath.ProgramCulture);
                    break;
                case ResultsItemType.OPM:
                    string[] sa5 = new string[1] { "ResultsOPM.xml" };
                    LoadTemplates(sa5, CulturePath.ProgramCulture);
                    break;
                case ResultsItemType.Element:
                case ResultsItemType.Bitmap:
                case ResultsItemType.Image:
                    string[] sa6 = new string[1] { "ResultsImage.xml" };
                    LoadTemplates(sa6, CulturePath.ProgramCulture);
                    break;
                case ResultsItemType.Folder:
                    string[] sa7 = new string[1] { "ResultsFolder.xml" };
                    LoadTemplates(sa7, CulturePath.ProgramCulture);
                    break;
                // Drives, networks and wavelength nodes load no template, so BasePages is not
                // rebuilt for them.
                case ResultsItemType.Drive:
                case ResultsItemType.Network:
                case ResultsItemType.WaveLength:
                    break;
                default:
                    string[] sa8 = new string[1] { "ResultsFolder.xml" };
                    LoadTemplates(sa8, CulturePath.ProgramCulture);
                    break;
            }

            DisableRefresh = false;
            // Arguments: sizing allowed, single page only, no progress window.
            ProcessPages(true, true, false);
        }

        /// <summary>
        /// Rebuilds the hierarchy and test data for a file list. Job data, traces, OPM reports and
        /// images are cleared, and each trace, OPM or image file is placed under its job, route,
        /// cable and fiber. The data tables and the trace, image and wavelength lists are built
        /// only when at least one job resulted. UnstructuredFlag is reset first and set again by
        /// any file that needed default names.
        /// </summary>
        public void LoadJobs(List<FileItem> files)
        {
            JobDataReference.Clear();
            Traces.Clear();
            OPMReports.Clear();
            Images.Clear();
            SettingsBase.SetItem("UnstructuredFlag", false.ToString());
            for (int i = 0; i < files.Count; i++)
            {
                FileItem fi = files[i];
                string sFile = fi.FileName;
                switch (fi.Type)
                {
                    case ResultsItemType.Drive:
                    case ResultsItemType.Network:
                    case ResultsItemType.Folder:
                    case ResultsItemType.Job:
                    case ResultsItemType.Route:
                    case ResultsItemType.Cable:
                    case ResultsItemType.Fiber:
                    case ResultsItemType.WaveLength:
                        break;
                    case ResultsItemType.SingleModeOLTS:
                    case ResultsItemType.SingleModeOTDR:
                    case ResultsItemType.SingleModeSOR:
                    case ResultsItemType.NetworkLink:
                        GetTraceJob(fi);
                        break;
                    case ResultsItemType.MultiModeOLTS:
                    case ResultsItemType.MultiModeOTDR:
                    case ResultsItemType.MultiModeSOR:
                        GetTraceJob(fi);
                        break;
                    case ResultsItemType.OPM:
                        GetOPMReports(sFile);
                        break;
                    case ResultsItemType.Bitmap:
                    case ResultsItemType.Element:
                    case ResultsItemType.Image:
                        GetImageJob(fi);
                        break;
                    default:
                        break;
                }
            }
            if (files.Count > 0 && JobDataReference.Count > 0)
            {
                JobDataReference.CreateTables();
                LoadTestData(files);
            }
        }
        /// <summary>
        /// Places an image file in the hierarchy using location data parsed from its name, filling
        /// a missing job, cable or route with Unstructured, UnknownCable or End1_End2 and marking
        /// the load unstructured. A missing fiber number is taken from the second
        /// underscore-separated part of the name, for example 7 in X_7_A; a non-numeric part leaves
        /// it unchanged. A new fiber records Loc1 as instrument location for A-to-Z files and Loc2
        /// otherwise.
        /// </summary>
        private void GetImageJob(FileItem fi)
        {
            JobClass job = null;
            Route route = null;
            Cable cable = null;
            Fiber fiber = null;
            bool bUnstructured = false;

            LocationData ld = new LocationData(fi.FileName);
            if (ld.Job.Length == 0)
            {
                ld.Job = "Unstructured";
                bUnstructured = true;
            }
            string[] items = Path.GetFileNameWithoutExtension(fi.FileName).Split("_".ToCharArray());
            if (ld.CableID.Length == 0)
            {
                ld.CableID = "UnknownCable";
                bUnstructured = true;
            }
            if (ld.Route.Length == 0)
            {
                ld.Route = "End1_End2";
                bUnstructured = true;
            }

            if (!JobDataReference.ContainsKey(ld.Job))
            {
                job = new JobClass(ld.Job);
                JobDataReference.Add(job);
            }
            else
            {
                job = JobDataReference[ld.Job];
            }
            if (!job.Routes.ContainsKey(ld.Route))
            {
                route = new Route(ld.Route);
                job.Routes.Add(route);
            }
            else
            {
                route = job.Routes[ld.Route];
            }
            // A non-empty current cable ID that the route lacks creates a cable under that ID;
            // otherwise the cable is looked up, or created, by the parsed CableID.
            if (ld.CurrentCableID.Length > 0 && !route.Cables.ContainsCableID(ld.CurrentCableID))
            {
                cable = new Cable(ld.CurrentCableID);
                route.Cables.Add(cable);
            }
            else if (!route.Cables.ContainsCableID(ld.CableID))
            {
                cable = new Cable(ld.CableID);
                route.Cables.Add(cable);
            }
            else
            {
                cable = route.Cables[ld.CableID];
            }

            if (ld.FiberNumber == 0 && items.Length > 1)
            {
                try
                {
                    ld.FiberNumber = Convert.ToInt32(items[1]);
                }
                catch { }
            }

            if (!cable.Fibers.ContainsFiberNumber(ld.FiberNumber))
            {
                fiber = new Fiber(ld.FiberNumber);
                fiber.ContainedFileList.Add(fi.FileName);
                fiber.InstrumentLocation = ld.IsAtoZ ? ld.Loc1 : ld.Loc2;
                cable.Fibers.Add(fiber);
            }
            else
            {
                fiber = cable.Fibers.GetFiber(ld.FiberNumber);
            }
            // Lists the file on a fiber that already existed; a new fiber already got it, and the
            // check keeps it from being listed twice.
            if (!fiber.ContainedFileList.Contains(fi.FileName))
            {
                fiber.ContainedFileList.Add(fi.FileName);
            }
            if (bUnstructured)
            {
                SettingsBase.SetItem("UnstructuredFlag", bUnstructured.ToString());
            }
        }
        /// <summary>
        /// Places a trace file in the hierarchy. A missing job becomes Unstructured. A missing
        /// cable or route comes from the trace header, then from underscore-separated parts of the
        /// file name, then from defaults that mark the load unstructured. Traces read for this are
        /// cached for LoadTestData.
        /// </summary>
        private void GetTraceJob(FileItem fi)
        {
            JobClass job = null;
            Route route = null;
            Cable cable = null;
            Fiber fiber = null;
            bool bUnstructured = false;

            LocationData ld = new LocationData(fi.FileName);
            // A zero fiber number from the name makes SUDS.LoadFile supply the location data
            // instead.
            if (ld.FiberNumber == 0)
            {
                ld = Jalvinor.CF.IO.Logic.SUDS.LoadFile(fi.FileName);
            }
            if (ld.Job.Length == 0)
            {
                ld.Job = "Unstructured";
                bUnstructured = true;
            }
            string[] items = Path.GetFileNameWithoutExtension(fi.FileName).Split("_".ToCharArray());
            DistanceUnitTypes ValuesDistanceUnits = TRMRegistry.DistanceUnits;
            // Cable fallback: a header CableID longer than two characters, else the third part
            // from the end of the name. Example: Site1_Site2_Cab9_12_1310 gives Cab9; a name with
            // two parts or fewer gives UnknownCable.
            if (ld.CableID.Length == 0)
            {
                TraceItem ti;
                // Traces are read once per file name and kept in TRMRegistry.CachedItems; the
                // current distance unit is set again on every reuse so cached traces follow the
                // setting.
                if (!TRMRegistry.CachedItems.ContainsKey(fi.FileName))
                {
                    ti = new TraceItem(fi);
                    ti.Trace.DistanceUnits = ValuesDistanceUnits;
                    TRMRegistry.CachedItems.Add(fi.FileName, ti);
                }
                else
                {
                    ti = (TraceItem)TRMRegistry.CachedItems[fi.FileName];
                    ti.Trace.DistanceUnits = ValuesDistanceUnits;
                }
                if (ti.Trace.CableID.Length > 2)
                {
                    ld.CableID = ti.Trace.CableID;
                }
                else if (items.Length > 2)
                {
                    ld.CableID = items[items.Length - 3];
                }
                else
                {
                    ld.CableID = "UnknownCable";
                    bUnstructured = true;
                }
            }
            if (ld.Route.Length == 0)
            {
                TraceItem ti;
                if (!TRMRegistry.CachedItems.ContainsKey(fi.FileName))
                {
                    ti = new TraceItem(fi);
                    ti.Trace.DistanceUnits = ValuesDistanceUnits;
                    TRMRegistry.CachedItems.Add(fi.FileName, ti);
                }
                else
                {
                    ti = (TraceItem)TRMRegistry.CachedItems[fi.FileName];
                    ti.Trace.DistanceUnits = ValuesDistanceUnits;
                }
                // Route fallback: both header sites, or one site doubled; then parts five and four
                // from the end (Site1_Site2_Cab9_12_1310 gives Site1_Site2); for four-part names
                // the fourth part from the end doubled (Site1_Cab9_12_1310 gives Site1_Site1);
                // else End1_End2.
                if (ti.Trace.EndOneSite.Length > 0 && ti.Trace.EndTwoSite.Length > 0)
                {
                    ld.Route = ti.Trace.EndOneSite + "_" + ti.Trace.EndTwoSite;
                }
                else if (ti.Trace.EndOneSite.Length > 0)
                {
                    ld.Route = ti.Trace.EndOneSite + "_" + ti.Trace.EndOneSite;
                }
                else if (ti.Trace.EndTwoSite.Length > 0)
                {
                    ld.Route = ti.Trace.EndTwoSite + "_" + ti.Trace.EndTwoSite;
                }
                else if (items.Length > 4)
                {
                    ld.Route = items[items.Length - 5] + "_" + items[items.Length - 4];
                }
                else if (items.Length > 3)
                {
                    ld.Route = items[items.Length - 4] + "_" + items[items.Length - 4];
                }
                else
                {
                    ld.Route = "End1_End2";
                    bUnstructured = true;
                }
            }

            if (!JobDataReference.ContainsKey(ld.Job))
            {
                job = new JobClass(ld.Job);
                JobDataReference.Add(job);
            }
            else
            {
                job = JobDataReference[ld.Job];
            }
            if (!job.Routes.ContainsKey(ld.Route))
            {
                route = new Route(ld.Route);
                job.Routes.Add(route);
            }
            else
            {
                route = job.Routes[ld.Route];
            }
            if (!route.Cables.ContainsCableID(ld.CableID))
            {
                cable = new Cable(ld.CableID);
                route.Cables.Add(cable);
            }
            else
            {
                cable = route.Cables[ld.CableID];
            }

            if (!cable.Fibers.ContainsFiberNumber(ld.FiberNumber))
            {
                fiber = new Fiber(ld.FiberNumber);
                fiber.ContainedFileList.Add(fi.FileName);
                fiber.InstrumentLocation = ld.IsAtoZ ? ld.Loc1 : ld.Loc2;
                cable.Fibers.Add(fiber);
            }
            else
            {
                fiber = cable.Fibers.GetFiber(ld.FiberNumber);
            }
            if (!fiber.ContainedFileList.Contains(fi.FileName))
            {
                fiber.ContainedFileList.Add(fi.FileName);
            }
            if (bUnstructured)
            {
                SettingsBase.SetItem("UnstructuredFlag", bUnstructured.ToString());
            }
        }
        /// <summary>
        /// Merges an OPM report's job, routes, cables and fibers into the hierarchy and stores a
        /// per-cable copy of the report in OPMReports. A missing file is ignored. Routes are
        /// matched by End1_End2, cables by CableID and fibers by number, and each fiber gets the
        /// report path in its file list.
        /// </summary>
        private void GetOPMReports(string sFile)
        {
            if (!File.Exists(sFile)) return;
            JobClass job = null;
            Route route = null;
            Cable cable = null;
            Fiber fiber = null;
            OPMReport opm = new OPMReport(sFile);

            if (!JobDataReference.ContainsKey(opm.Job.Name))
            {
                job = opm.Job;
                JobDataReference.Add(job);
            }
            else
            {
                job = JobDataReference[opm.Job.Name];
            }
            for (int i = 0; i < opm.Job.Routes.Count; i++)
            {
                route = opm.Job.Routes[i];
                if (!job.Routes.ContainsKey(route.End1 + "_" + route.End2))
                {
                    job.Routes.Add(route);
                }
                else
                {
                    route = job.Routes[route.End1 + "_" + route.End2];
                }
                // The loop's increment reloads the report from disk, so each cable after the first
                // gets a fresh report whose Items can be pruned to that cable without touching the
                // copy stored for the previous cable.
                for (int j = 0; j < opm.Job.Routes[i].Cables.Count; opm = new OPMReport(sFile), j++)
                {
                    cable = opm.Job.Routes[i].Cables[j];
                    string sKey = opm.GetKey(cable.CableID);
                    List<OPMItem> l = new List<OPMItem>();
                    for (int k = 0; k < opm.Items.Count; k++)
                    {
                        // Keeps items whose key is this cable's key or OPM; the others are
                        // collected first and removed afterwards, so nothing is removed while the
                        // list is being indexed.
                        if (opm.Items[k].Key != sKey && opm.Items[k].Key!="OPM")
                        {
                            l.Add(opm.Items[k]);
                        }
                    }
                    for (int k = 0; k < l.Count; k++)
                    {
                        opm.Items.Remove(l[k]);
                    }
                    // The first report stored for a cable key is kept; a later file with the same
                    // key still adds to the hierarchy but not to OPMReports.
                    if (!OPMReports.ContainsKey(sKey))
                    {
                        OPMReports.Add(sKey, opm);
                    }

                    if (!route.Cables.ContainsCableID(cable.CableID))
                    {
                        route.Cables.Add(cable);
                    }
                    else
                    {
                        cable = route.Cables[cable.CableID];
                    }
                    for (int k = 0; k < opm.Job.Routes[i].Cables[j].Fibers.Count; k++)
                    {
                        fiber = opm.Job.Routes[i].Cables[j].Fibers[k];
                        if (!cable.Fibers.ContainsFiberNumber(fiber.FiberNumber))
                        {
                            cable.Fibers.Add(fiber);
                        }
                        else
                        {
                            fiber = cable.Fibers.GetFiber(fiber.FiberNumber);
                        }
                        if (!fiber.ContainedFileList.Contains(sFile))
                        {
                            fiber.ContainedFileList.Add(sFile);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Replaces the hierarchy with a single job and builds its tables; Traces, Images and
        /// WaveLengths keep their previous contents.
        /// </summary>
        public void LoadJobs(JobClass job)
        {
            JobDataReference.Clear();
            JobDataReference.Add(job);
            JobDataReference.CreateTables();
        }

        /// <summary>
        /// Prints all laid-out pages starting at page 0; PrintDocument.Print raises the page events
        /// before it returns, and the handlers are detached afterwards.
        /// </summary>
        public void Print(PrinterSettings ps)
        {
            PrintDocument pd = new PrintDocument();
            pd.PrinterSettings = ps;
            pd.BeginPrint += new PrintEventHandler(pd_BeginPrint);
            pd.PrintPage += new PrintPageEventHandler(pd_PrintPage);
            pd.EndPrint += new PrintEventHandler(pd_EndPrint);
            CurrentPage = 0;
            pd.Print();
            pd.BeginPrint -= new PrintEventHandler(pd_BeginPrint);
            pd.PrintPage -= new PrintPageEventHandler(pd_PrintPage);
            pd.EndPrint -= new PrintEventHandler(pd_EndPrint);
        }
        private void pd_BeginPrint(object sender, PrintEventArgs e) { }
        /// <summary>
        /// Draws the current page and watermark at the page's own size and asks for another page
        /// until the last one is done. CurrentPage advances here, which refreshes the preview each
        /// time. At least one page must exist.
        /// </summary>
        private void pd_PrintPage(object sender, PrintPageEventArgs e)
        {
            XGraphics xgr;
            using (PdfSharp.Forms.GraphicsPage gp = new PdfSharp.Forms.GraphicsPage(e.Graphics, new XSize(Pages[CurrentPage].Width, Pages[CurrentPage].Height)))
            {
                xgr = gp.XGraphics;
                Pages[CurrentPage].Render(xgr);
                DrawWatermark(xgr);
            }
            if (CurrentPage < Pages.Count - 1)
            {
                CurrentPage++;
                e.HasMorePages = true;
            }
        }
        private void pd_EndPrint(object sender, PrintEventArgs e) { }
        /// <summary>
        /// Adds each named template that exists in the chosen folder, ends in xml, parses and
        /// passes VerifyVersion to Templates, then rebuilds the base pages from all templates. The
        /// culture-specific folder is used only when it is set and exists; otherwise TemplatePath
        /// is used. Files that fail to load are skipped silently.
        /// </summary>
        public void LoadTemplates(string[] sTemplates, CulturePath culturePath)
        {
            string sDefaultFolder = TRMRegistry.TemplatePath;
            string sFolder = sDefaultFolder;
            string sLastFolder = string.Empty;
            switch (culturePath)
            {
                case CulturePath.ProgramCulture:
                    sLastFolder = TRMRegistry.ProgramCultureTemplatePath;
                    break;
                case CulturePath.ReportCulture:
                    sLastFolder = TRMRegistry.ReportCultureTemplatePath;
                    break;
                case CulturePath.None:
                    break;
            }

            if (sLastFolder.Length > 0 && Directory.Exists(sLastFolder))
            {
                sFolder = sLastFolder;
            }

            for (int i = 0; i < sTemplates.Length; i++)
            {
                string sFile = Path.Combine(sFolder, sTemplates[i]);
                if (File.Exists(sFile))
                {
                    if (sFile.ToLower().EndsWith("xml"))
                    {
                        XmlDocument xDoc = new XmlDocument();
                        try
                        {
                            xDoc.Load(sFile);
                            if (VerifyVersion(xDoc))
                            {
                                Templates.Add(sFile);
                            }
                        }
                        catch { }
                    }
                }
            }
            LoadPages();
        }
        /// <summary>
        /// Rebuilds BasePages from every loaded template: each template's Template/Body starts a
        /// new page, and page breaks inside it add more. A template that fails while being read
        /// stops at that point and keeps the pages already added. Afterwards the first page that
        /// has settings lends them to every page without, so one PageSettings block can size a
        /// whole set of templates.
        /// </summary>
        public void LoadPages()
        {
            BasePages.Clear();
            for (int i = 0; i < Templates.Count; i++)
            {
                if (File.Exists(Templates[i]))
                {
                    XmlDocument xDoc = new XmlDocument();
                    try
                    {
                        xDoc.Load(Templates[i]);
                        XmlNode root = xDoc.SelectSingleNode("Template/Body");
                        if (root != null)
                        {
                            Element parent = AddBasePage();
                            this.ReadElements(root, ref parent, new List<PageSection.SectionTypes>());
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            Element rootPage = null;
            for (int i = 0; i < BasePages.Count && rootPage == null; i++)
            {
                rootPage = BasePages[i].PageSettings;
            }
            if (rootPage != null)
            {
                for (int i = 0; i < BasePages.Count; i++)
                {
                    if (BasePages[i].PageSettings == null)
                    {
                        BasePages[i].PageSettings = rootPage;
                        BasePages[i].ApplySettings();
                    }
                }
            }
        }
        /// <summary>
        /// Creates an empty page bound to this document and appends it to BasePages; ReadElements
        /// then adds the following elements to it.
        /// </summary>
        private Element AddBasePage()
        {
            PageElement page = new PageElement();
            page.Doc = this;
            BasePages.Add(page);
            return page;
        }
        /// <summary>
        /// Rebuilds Pages for the current data. When the selection resolves to one fiber number
        /// only that fiber's row is laid out, and bSinglePageOnly also stops after one row;
        /// otherwise every Fiber row is processed, with an optional progress window that can stop
        /// the run. Without Fiber data the base pages are laid out once. Pages without data are
        /// then dropped and, when sizing is allowed, page 0 grows to its content and the preview is
        /// sized to it.
        /// </summary>
        public void ProcessPages(bool bAllowSizing, bool bSinglePageOnly, bool bShowProgress)
        {
            StartLog();
            Log("ProcessPages");
            mlStoredPages.Clear();
            CurrentPage = 0;
            Loading = true;
            // A one-page PDF document of PrintBounds size exists only to provide xgrSizing for
            // measuring.
            PdfDocument document = new PdfDocument();
            PdfPage page = new PdfPage();
            page.Width = PrintBounds.Width;
            page.Height = PrintBounds.Height;
            document.Pages.Add(page);
            xgrSizing = XGraphics.FromPdfPage(page);
            Pages.Clear();
            // Render flags are reset so the first processed row counts as a new report, job,
            // route, cable and fiber.
            ClearRenderFlags();
            CurrentTraceFiberNumber = GetSelectedItem();
            AllowSizing = bAllowSizing;
            bool bPreview = CurrentTraceFiberNumber > 0;
            Log("Start");

            // The DataTableCollection indexer returns null for a missing table, so data without a
            // Fiber table takes the else branch.
            if (JobDataReference.Count > 0 && JobDataReference.Data.Tables["Fiber"] != null)
            {
                List<string> sPages = new List<string>();
                int nRow = 0;
                // Preview mode starts at the first Fiber row with the selected number; if none
                // matches, nRow ends at the row count and no row is processed.
                if (bPreview)
                {
                    nRow = 0;
                    while (nRow < JobDataReference.Data.Tables["Fiber"].Rows.Count)
                    {
                        int nFiberNumber = Convert.ToInt32(JobDataReference.Data.Tables["Fiber"].Rows[nRow]["FiberNumber"]);
                        if (nFiberNumber == CurrentTraceFiberNumber)
                        {
                            break;
                        }
                        else
                        {
                            nRow++;
                        }
                    }
                }

                // The progress object always exists, so Stop can be checked even when the window
                // is never shown.
                PageProgress pp = new PageProgress();
                if (!bPreview && !bSinglePageOnly)
                {
                    if (bShowProgress)
                    {
                        pp.Show();
                    }
                }
                int nCount = 0;

                while (nRow < JobDataReference.Data.Tables["Fiber"].Rows.Count && !pp.Stop)
                {
                    // Drops pages without data that were added since the previous call and returns
                    // the new page count, so each row's leftovers are pruned before the next row
                    // adds pages.
                    nCount = RemovePagesWithNoData(nCount);
                    Log("Processing Row# " + nRow.ToString());
                    pp.Progress = string.Format(Resources.Progress, nRow + 1, JobDataReference.Data.Tables["Fiber"].Rows.Count.ToString());
                    SetRenderFlags(nRow);
                    DataRow row = JobDataReference.Data.Tables["Fiber"].Rows[nRow];
                    // ParentID and CurrentTraceFiberNumber describe this row during layout;
                    // GetHighlightedFileName compares against the fiber number.
                    ParentID = Convert.ToInt32(row["ParentID"]);
                    CurrentTraceFiberNumber = Convert.ToInt32(row["FiberNumber"]);
                    string sKey = GetPageKey(nRow);
                    List<string> lFiles = (List<string>)JobDataReference.Data.Tables["Fiber"].Rows[nRow]["ContainedFileList"];
                    // A row is skipped only when its cable key already produced pages and none of
                    // its files is a .sor file. Example: a cable with only OPM files gets pages
                    // for its first fiber row only, while every fiber with a SOR file gets its own
                    // pages.
                    bool bNotSORsInCable = sPages.Contains(sKey);

                    for (int i = 0; bNotSORsInCable && i < lFiles.Count; i++)
                    {
                        if (Path.GetExtension(lFiles[i]).ToLower() == ".sor")
                        {
                            bNotSORsInCable = false;
                        }
                    }

                    if (!bNotSORsInCable)
                    {
                        if (!sPages.Contains(sKey))
                        {
                            sPages.Add(sKey);
                        }
                        CreatePages(nRow);
                    }
                    if (bPreview || bSinglePageOnly)
                    {
                        break;
                    }
                    nRow++;
                }
                pp.Close();
            }
            else if (BasePages.Count > 0)
            {
                CreatePages(0);
            }
            Log("Create Done");
            // Final pass over all pages; it removes nothing when only one page exists.
            RemovePagesWithNoData(0);

            if (AllowSizing && Pages.Count>0)
            {
                // Content height is the sum of page 0's row heights; the page keeps its template
                // height unless content plus top and bottom padding is taller.
                float nDataHeight = 0;
                for (int i = 0; i < Pages[0].ChildRows.Count; i++)
                {
                    nDataHeight += Pages[0].ChildRows[i];
                }
                Pages[0].Height = Math.Max(Pages[0].Height, nDataHeight + Pages[0].TopPadding + Pages[0].BottomPadding);
                Preview.PageSize = new Size((int)xgrSizing.PageSize.Width, (int)Pages[0].Height);
                Preview.ShowScrollbars = true;
                Preview.ZoomPercent += 10; // Force calculation of settings
                Preview.Zoom = Zoom.BestFit; // Force calculation of settings
                // Scrollbars stay only when the zoomed page is larger than the control.
                Preview.ShowScrollbars = Preview.VirtualPage.Width > Preview.Width || Preview.VirtualPage.Height > Preview.Height;
            }
            else
            {
                Preview.PageSize = new Size((int)xgrSizing.PageSize.Width, (int)xgrSizing.PageSize.Height);
            }

            Log("Preview Sized - Done");
            Loading = false;
            CurrentPage = 0;
        }
        /// <summary>
        /// Removes pages from nStartPage on whose ContainsData is false and returns the remaining
        /// count; one page always stays. Indexes are collected first
        /// and removed from the highest down, so earlier removals do not shift later ones. Example:
        /// 5 pages, start 2, pages 2 and 4 empty: page 4 then page 2 go, and 3 is returned.
        /// </summary>
        private int RemovePagesWithNoData(int nStartPage)
        {
            List<int> lPagesWithNoData = new List<int>();
            for (int i = nStartPage; Pages.Count > 1 && i < Pages.Count; i++)
            {
                if (!Pages[i].ContainsData)
                {
                    lPagesWithNoData.Add(i);
                }
            }
            for (int i = lPagesWithNoData.Count - 1; i >= 0 && Pages.Count > 1; i--)
            {
                Pages.RemoveAt(lPagesWithNoData[i]);
            }
            return Pages.Count;
        }
        /// <summary>
        /// Returns the fiber number to preview, or 0 to process every row. It returns 0 and clears
        /// LastSelectedItem when the loaded traces span more than one fiber number; the scan stops
        /// as soon as two distinct numbers are seen. Fiber and trace items give their fiber number;
        /// containers and other file types give 0.
        /// </summary>
        private int GetSelectedItem()
        {
            int nRet = 0;

            if (LastSelectedItem != null)
            {
                List<uint> lFibers = new List<uint>();
                for (int i = 0; i < Traces.Count && lFibers.Count <= 1; i++)
                {
                    if (!lFibers.Contains(Traces[i].Trace.FiberNumber))
                    {
                        lFibers.Add(Traces[i].Trace.FiberNumber);
                    }
                }
                if (lFibers.Count > 1)
                {
                    LastSelectedItem = null;
                    return nRet;
                }
                switch (LastSelectedItem.Type)
                {
                    case ResultsItemType.Drive:
                    case ResultsItemType.Network:
                    case ResultsItemType.Folder:
                    case ResultsItemType.Job:
                    case ResultsItemType.Route:
                    case ResultsItemType.Cable:
                    case ResultsItemType.OPM:
                    case ResultsItemType.Element:
                    case ResultsItemType.Bitmap:
                    case ResultsItemType.Image:
                    case ResultsItemType.WaveLength:
                        break;
                    case ResultsItemType.Fiber:
                        nRet = LastSelectedItem.FiberNumber;
                        break;
                    case ResultsItemType.SingleModeOLTS:
                    case ResultsItemType.MultiModeOTDR:
                    case ResultsItemType.MultiModeSOR:
                    case ResultsItemType.MultiModeOLTS:
                    case ResultsItemType.SingleModeOTDR:
                    case ResultsItemType.SingleModeSOR:
                    case ResultsItemType.NetworkLink:
                        nRet =  LastSelectedItem.FiberNumber;
                        break;
                }
            }
            return nRet;
        }
        /// <summary>
        /// Records when processing started.
        /// </summary>
        private void StartLog()
        {
            dtStart = DateTime.Now;
        }
        private void Log(string sText)
        {
        }
        /// <summary>
        /// Appends pages for one Fiber row. The first call after ProcessPages clears mlStoredPages
        /// copies each base page, expands its Foreach loops and caches the result; later calls copy
        /// the cache. Each new page is then sized and laid out for the row, unless
        /// GetBiologicalKids returns 0 for it and it is not the only page, in which case it is
        /// dropped.
        /// </summary>
        private void CreatePages(int nDataIndex)
        {
            Log("CreatePages DataIndex="+nDataIndex.ToString());
            if (BasePages.Count > 0)
            {
                // Only pages from nStart on belong to this row; earlier ones were laid out for
                // previous rows.
                int nStart = Pages.Count;
                // Setup pages
                if (mlStoredPages.Count == 0)
                {
                    for (int i = 0; i < BasePages.Count; i++)
                    {
                        Log("CreatePages BasePage=" + i.ToString());
                        // Copy Base pages
                        PageElement pBase = (PageElement)BasePages[i].Copy();
                        Log("CreatePages Base Copied");
                        // BaseIndex ties each copy back to its template page.
                        BasePages[i].BaseIndex = i;
                        pBase.BaseIndex = i;
                        mlLoops.Clear();
                        Pages.Add(pBase);
                        Log("Call FindLoops");
                        FindLoops(pBase);
                        Log("Call ProcessLoops");
                        ProcessLoops(pBase);
                        Log("End ProcessLoops");
                    }
                }
                else
                {
                    for (int i = 0; i < mlStoredPages.Count; i++)
                    {
                        Log("CreatePages CopyPage=" + i.ToString());
                        Pages.Add((PageElement)mlStoredPages[i].Copy());
                    }
                }

                bool bStorePages = false;
                // Store Pages if necessary
                if (mlStoredPages.Count == 0)
                {
                    bStorePages = true;
                    for (int i = 0; i < Pages.Count; i++)
                    {
                        mlStoredPages.Add((PageElement)Pages[i].Copy());
                    }
                }

                for (int i = nStart; i < Pages.Count; i++)
                {
                    Log("CreatePages Page=" + i.ToString());
                    PageElement page = Pages[i];

                    // DataIndex tells the Get lookups which Fiber row this page shows.
                    if (page.GetBiologicalKids() > 0 || Pages.Count == 1)
                    {
                        page.DataIndex = nDataIndex;

                        Log("Call SizePage");
                        page.SizePage(xgrSizing);
                        // ContainsData is reset so the value copied afterwards reflects only this
                        // page's layout.
                        ContainsData = false;
                        Log("Call LayoutPage");
                        page.LayoutPage(xgrSizing);
                        page.ContainsData = ContainsData;
                        Log("End LayoutPage");
                    }
                    else
                    {
                        Log("Remove Page"+i.ToString());
                        // On the caching call the pages after this one are the base copies still
                        // to come, each with its entry at the end of the cache, so this page's entry
                        // lies as far from the cache's end (pages inserted by the layout have none);
                        // i steps back because the list shrinks.
                        if (bStorePages)
                        {
                            mlStoredPages.RemoveAt(mlStoredPages.Count - (Pages.Count - i));
                        }
                        i--;
                        Pages.Remove(page);
                    }
                }
            }
        }
        /// <summary>
        /// Walks the tree children first and records each Foreach element with a snapshot of its
        /// current children, so nested loops are registered before the loops that contain them.
        /// </summary>
        private void FindLoops(Element element)
        {
            for (int i = 0; i < element.Children.Count; i++)
            {
                FindLoops(element.Children[i]);
            }
            if (element is Foreach)
            {
                mlLoops.Add(element, new List<Element>());
                for (int i = 0; i < element.Children.Count; i++)
                {
                    mlLoops[element].Add(element.Children[i]);
                }
            }
        }
        /// <summary>
        /// Replaces each recorded Foreach with copies of its children, one set per wavelength tag
        /// whose mode fits the loop's section: M tags for MultiMode, S tags for SingleMode. The
        /// first loop fixes the target container and position; copies go there in order and take
        /// the loop's section types and the tag. A PageBreak child instead starts a new page and
        /// continues after its leading headers and footers. Example: tags 850M, 1310S and 1550S
        /// with a SingleMode loop holding one graph give graphs tagged 1310S and 1550S.
        /// </summary>
        private void ProcessLoops(PageElement page)
        {
            Element p = null;
            int nIndex = 0;
            foreach (Element element in mlLoops.Keys)
            {
                Element parent = element.Parent;
                if (p == null)
                {
                    p = parent;
                    nIndex = parent.Children.IndexOf(element);
                }

                List<Element> kids = mlLoops[element];
                parent.Children.Remove(element);
                // A tag ending in U, from an unknown fiber type, fits neither mode, and a loop
                // whose section names neither mode produces no copies.
                for (int i = 0; i < WaveLengths.Count; i++)
                {
                    if ((WaveLengths[i].EndsWith("M") && element.Section.SectionType.Contains(PageSection.SectionTypes.MultiMode)) ||
                        (WaveLengths[i].EndsWith("S") && element.Section.SectionType.Contains(PageSection.SectionTypes.SingleMode)))
                    {
                        for (int j = 0; j < kids.Count; j++)
                        {
                            Element e = kids[j].Copy();
                            if (e is PageBreak)
                            {
                                p = page.CreateNewPage(false); 
                                nIndex = 0;
                                while (nIndex < p.Children.Count && (p.Children[nIndex] is Header || p.Children[nIndex] is Footer))
                                {
                                    nIndex++;
                                }
                            }
                            else
                            {
                                e.Section.SectionType = element.Section.SectionType;
                                e.Wavelength=WaveLengths[i];
                                e.Parent = p;
                                p.Children.Insert(nIndex++, e);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Draws the current page and the watermark; an out-of-range CurrentPage draws nothing.
        /// </summary>
        internal override void Render(XGraphics xgr)
        {
            if (Pages != null && CurrentPage >= 0 && CurrentPage < Pages.Count)
            {
                Pages[CurrentPage].Render(xgr);
                DrawWatermark(xgr);
            }
        }
        /// <summary>
        /// Writes every page to a new PDF at sFile, one PDF page of PrintBounds size per layout
        /// page, each with the watermark. CurrentPage is set to each page in turn, refreshing the
        /// preview, and stays on the last page.
        /// </summary>
        public void SavePDF(string sFile)
        {
            PdfDocument document = new PdfDocument();
            for (int i = 0; i < Pages.Count; i++)
            {
                XGraphics xgr;
                PdfPage page = new PdfPage();
                page.Width = PrintBounds.Width;
                page.Height = PrintBounds.Height;
                document.Pages.Add(page);
                xgr = XGraphics.FromPdfPage(page);

                CurrentPage = i;
                Pages[i].Render(xgr);
                DrawWatermark(xgr);
            }
            document.Save(sFile);
        }
        /// <summary>
        /// Raises the document's ContainsData flag when the element and every ancestor are marked
        /// RequiredElement; one ancestor that is not required leaves the flag unchanged.
        /// </summary>
        internal void SetContainsData(Element element)
        {
            // call routine to set data
            bool bContainsData = element.RequiredElement;
            Element e = element;
            while (e != null && bContainsData)
            {
                bContainsData = bContainsData && e.RequiredElement;
                e = e.Parent;
            }
            if (bContainsData)
            {
                SetContainsData(element, bContainsData);
            }
        }
        /// <summary>
        /// Same ancestor test, but ORs in bValue, so passing false never clears a flag already
        /// raised during this page's layout.
        /// </summary>
        internal void SetContainsData(Element element, bool bValue)
        {
            bool bContainsData = element.RequiredElement;
            Element e = element;
            while (e != null && bContainsData)
            {
                bContainsData = bContainsData && e.RequiredElement;
                e = e.Parent;
            }
            if (bContainsData)
            {
                ContainsData = ContainsData || bValue;
            }
        }
        /// <summary>
        /// A new PrinterSettings targets the default printer.
        /// </summary>
        public void SetPrinterBounds()
        {
            PrinterSettings ps = new PrinterSettings();
            SetPrinterBounds(ps);
        }
        /// <summary>
        /// Only orientation is read: landscape gives bounds of 1100 by 850, portrait 850 by 1100,
        /// both at origin 0,0.
        /// </summary>
        public void SetPrinterBounds(PrinterSettings ps)
        {
            if (ps.DefaultPageSettings.Landscape)
            {
                PrintBounds = new RectangleF(0f, 0f, 1100f, 850f);
            }
            else
            {
                PrintBounds = new RectangleF(0f, 0f, 850f, 1100f);
            }
        }
        /// <summary>
        /// Adds or overwrites, so GetCounts and ItemSelected can run repeatedly.
        /// </summary>
        public void SetUserValue(string sKey, string sValue)
        {
            if (!dUserData.ContainsKey(sKey))
            {
                dUserData.Add(sKey, sValue);
            }
            else
            {
                dUserData[sKey] = sValue;
            }
        }

        /// <summary>
        /// Searches the element tree and sets CreatePageForEachOPMFiber when any element reads a
        /// data source starting with OPM and renders once per fiber; this method only ever sets the
        /// flag to true.
        /// </summary>
        private void CheckOPMUsage(List<Element> eContainer)
        {
            for (int i = 0; i < eContainer.Count; i++)
            {
                if (eContainer[i].DataSource.StartsWith("OPM") && eContainer[i].RenderOption == Element.RenderOptions.OncePerFiber)
                {
                    CreatePageForEachOPMFiber = true;
                }
                CheckOPMUsage(eContainer[i].Children);
            }
        }
        /// <summary>
        /// Decides whether an element renders on the current row: elements with RenderElement false
        /// or SkipElement never do, OncePer options follow the flags SetRenderFlags raised for this
        /// row, and the other options pass.
        /// </summary>
        internal bool CheckRenderOptions(Element kid)
        {
            bool bRender = kid.RenderElement;
            if (bRender)
            {
                switch (kid.RenderOption)
                {
                    case Element.RenderOptions.Normal:
                    case Element.RenderOptions.OncePerPage:
                    case Element.RenderOptions.EveryPage:
                    case Element.RenderOptions.SkipFirstPage:
                        break;
                    case Element.RenderOptions.SkipElement:
                        return false;
                    case Element.RenderOptions.OncePerReport:
                        bRender = OncePerReport;
                        break;
                    case Element.RenderOptions.OncePerJob:
                        bRender = OncePerJob;
                        break;
                    case Element.RenderOptions.OncePerRoute:
                        bRender = OncePerRoute;
                        break;
                    case Element.RenderOptions.OncePerCable:
                        bRender = OncePerCable;
                        break;
                    case Element.RenderOptions.OncePerFiber:
                        bRender = OncePerFiber;
                        break;
                }
            }
            return bRender;
        }
        /// <summary>
        /// Filters a trace against section types. With a highlighted file in the current item, only
        /// traces whose name up to the last underscore matches that file's, ignoring case, pass.
        /// Each listed type then narrows further: SingleMode and MultiMode by fiber type, AZ by
        /// testing from end one, ZA by testing from end two with distinct ends; page and summary
        /// types do not filter. Example: [SingleMode, AZ] needs a singlemode trace taken at end
        /// one.
        /// </summary>
        private bool CheckSectionType(List<PageSection.SectionTypes> types, CDrawnTrace trace)
        {
            bool bRender = true;
            if (CurrentItem != null && CurrentItem.HighlightedItem > 0)
            {
                string sTraceFile = trace.Filename.ToLower();
                int n = sTraceFile.LastIndexOf("_");
                if (n > 0)
                {
                    sTraceFile = sTraceFile.Substring(0, n);
                }
                string sGridFile = CurrentItem.Files[CurrentItem.HighlightedItem - 1].FileName.ToLower();
                n = sGridFile.LastIndexOf("_");
                if (n > 0)
                {
                    sGridFile = sGridFile.Substring(0, n);
                }
                bRender = sTraceFile == sGridFile;
            }
            if (bRender)
            {
                foreach (PageSection.SectionTypes typ in types)
                {
                    switch (typ)
                    {
                        case PageSection.SectionTypes.SingleMode:
                            bRender = bRender && trace.FiberType == FiberTypes.Singlemode;
                            break;
                        case PageSection.SectionTypes.MultiMode:
                            bRender = bRender && trace.FiberType == FiberTypes.Multimode;
                            break;
                        case PageSection.SectionTypes.AZ:
                            bRender = bRender && trace.OTDRLocation == trace.EndOneSite;
                            break;
                        case PageSection.SectionTypes.ZA:
                            bRender = bRender && trace.OTDRLocation == trace.EndTwoSite && trace.EndOneSite != trace.EndTwoSite;
                            break;
                        case PageSection.SectionTypes.CoverPage:
                        case PageSection.SectionTypes.JobSummary:
                        case PageSection.SectionTypes.RouteSummary:
                        case PageSection.SectionTypes.CableSummary:
                        case PageSection.SectionTypes.FiberSummary:
                        case PageSection.SectionTypes.Result:
                        case PageSection.SectionTypes.ClosingPage:
                            // used by different pages, so no filtering
                            break;
                    }
                }
            }
            return bRender;
        }
        /// <summary>
        /// Resets the previous-row IDs to -1 and all flags to true, so OncePer elements render when
        /// no row is processed, and the next SetRenderFlags sees every level as new.
        /// </summary>
        private void ClearRenderFlags()
        {
            nPrevReportCoverID = -1;
            nPrevJobCoverID = -1;
            nPrevRouteCoverID = -1;
            nPrevCableCoverID = -1;
            nPrevFiberCoverID = -1;
            OncePerReport = true;
            OncePerJob = true;
            OncePerRoute = true;
            OncePerCable = true;
            OncePerFiber = true;
        }
        /// <summary>
        /// When TRMRegistry.BetaVersionTag is non-empty, draws it in 180-point Arial, red at alpha
        /// 10 of 255, centred on the page and turned about the centre to run up along the diagonal.
        /// Example: for 850 by 1100 bounds the angle is -atan(1100/850), about -52.3 degrees.
        /// </summary>
        private void DrawWatermark(XGraphics xgr)
        {
            if (TRMRegistry.BetaVersionTag.Length > 0)
            {
                XFont f = new XFont("Arial", 180);
                SizeF size;
                size = XConvert.SizeF(xgr.MeasureString(TRMRegistry.BetaVersionTag, f));
                xgr.TranslateTransform(boundsRect.Width / 2, boundsRect.Height / 2);
                xgr.RotateTransform(-Math.Atan(boundsRect.Height / boundsRect.Width) * 180 / Math.PI);
                xgr.TranslateTransform(-boundsRect.Width / 2, -boundsRect.Height / 2);
                XStringFormat sf = new XStringFormat();
                sf.Alignment = XStringAlignment.Near;
                sf.LineAlignment = XLineAlignment.Near;
                XBrush brsh = new XSolidBrush(XColor.FromArgb(10, 255, 0, 0));
                xgr.DrawString(TRMRegistry.BetaVersionTag, f, brsh, new XPoint((boundsRect.Width - size.Width) / 2, (boundsRect.Height - size.Height) / 2), sf);
            }
        }
        /// <summary>
        /// Returns a file-name prefix for the current item's highlighted file when the element
        /// shows highlighted files and that item's fiber is the one being processed, else empty.
        /// Trace types keep the name up to one character past the last underscore, so
        /// C:\d\A_B_3_1310.sor becomes C:\d\A_B_3_1; OPM files lose the extension; other types keep
        /// the full name. GetTraceIndexes matches traces that start with this prefix.
        /// </summary>
        private string GetHighlightedFileName(Element element)
        {
            string sFile = string.Empty;
            if (!element.ShowHighlighted)
            {
                return sFile;
            }
            if (CurrentItem != null && CurrentItem.HighlightedItem > 0 && CurrentItem.FiberNumber == CurrentTraceFiberNumber)
            {
                int nIndex = -1;
                sFile = CurrentItem.Files[CurrentItem.HighlightedItem - 1].FileName;
                switch (CurrentItem.Files[CurrentItem.HighlightedItem - 1].Type)
                {
                    case ResultsItemType.SingleModeOLTS:
                    case ResultsItemType.SingleModeOTDR:
                    case ResultsItemType.MultiModeOLTS:
                    case ResultsItemType.MultiModeOTDR:
                    case ResultsItemType.SingleModeSOR:
                    case ResultsItemType.MultiModeSOR:
                    case ResultsItemType.NetworkLink:
                        nIndex = sFile.LastIndexOf("_");
                        if (nIndex > 0)
                        {
                            sFile = sFile.Substring(0, nIndex + 2);
                        }
                        break;
                    case ResultsItemType.OPM:
                        nIndex = sFile.LastIndexOf(".");
                        if (nIndex > 0)
                        {
                            sFile = sFile.Substring(0, nIndex);
                        }
                        break;
                }
            }
            return sFile;
        }
        /// <summary>
        /// Returns indexes into Traces for an element. A highlighted prefix selects every trace
        /// starting with it and skips all other filters. Otherwise traces listed in sFiles must fit
        /// the element's fiber type and direction and pass CheckSectionType. When the element or an
        /// ancestor has a wavelength tag, only traces whose fiber-type letter matches the tag's
        /// suffix are kept, exact matches at the front; without a tag every passing trace is kept
        /// in Traces order.
        /// </summary>
        private List<int> GetTraceIndexes(Element element, List<string> sFiles, string sHighlightedFileName)
        {
            List<int> list = new List<int>();
            for (int i = 0; i < Traces.Count; i++)
            {
                CDrawnTrace trace = Traces[i].Trace;
                if (sHighlightedFileName.Length > 0)
                {
                    if (trace.Filename.StartsWith(sHighlightedFileName))
                    {
                        list.Add(i);
                    }
                }
                else if (sFiles.Contains(trace.Filename))
                {
                    bool bRender = true;
                    // FiberType is stored lowercased: a value starting with m needs a multimode
                    // trace, and any other value must start with s and needs a singlemode trace.
                    if (element.FiberType.Length > 0)
                    {
                        if (element.FiberType.StartsWith("m"))
                        {
                            bRender = bRender && (element.FiberType.StartsWith("m") && trace.FiberType == FiberTypes.Multimode);
                        }
                        else
                        {
                            bRender = bRender && (element.FiberType.StartsWith("s") && trace.FiberType == FiberTypes.Singlemode);
                        }
                    }
                    if (element.Direction.Length > 0)
                    {
                        bRender = bRender && (element.Direction == "ZA" ? (trace.OTDRLocation == trace.EndTwoSite) : (trace.OTDRLocation == trace.EndOneSite));
                    }
                    if (bRender)
                    {
                        List<PageSection.SectionTypes> lTypes = GetSectionTypes(element);
                        bRender = CheckSectionType(lTypes, trace);
                        if (bRender)
                        {
                            Element parent = element;
                            while (parent != null && parent.Wavelength.Length == 0)
                            {
                                parent = parent.Parent;
                            }
                            if (parent != null && parent.Wavelength.Length > 0)
                            {
                                // The trace's tag uses the same wavelength-plus-letter form as
                                // WaveLengths. Example: ancestor tag 1550S with singlemode traces
                                // at 1310 and 1550 gives the 1550 index first, then the 1310 one.
                                // Each exact match is inserted at position 0, so several exact
                                // matches end up in reverse order.
                                string sWave = trace.Wavelength.ToString() + trace.FiberType.ToString().Substring(0, 1);
                                if (lTypes.Contains(PageSection.SectionTypes.SingleMode))
                                {
                                    if (trace.FiberType.ToString().StartsWith("S") && parent.Wavelength.EndsWith("S"))
                                    {
                                        if (sWave == parent.Wavelength)
                                        {
                                            list.Insert(0, i);
                                        }
                                        else
                                        {
                                            list.Add(i);
                                        }
                                    }
                                }
                                else if (lTypes.Contains(PageSection.SectionTypes.MultiMode))
                                {
                                    if (trace.FiberType.ToString().StartsWith("M") && parent.Wavelength.EndsWith("M"))
                                    {
                                        if (sWave == parent.Wavelength)
                                        {
                                            list.Insert(0, i);
                                        }
                                        else
                                        {
                                            list.Add(i);
                                        }
                                    }
                                }
                                else
                                {
                                    if (parent.Wavelength.EndsWith(trace.FiberType.ToString().Substring(0, 1)))
                                    {
                                        if (sWave == parent.Wavelength)
                                        {
                                            list.Insert(0, i);
                                        }
                                        else
                                        {
                                            list.Add(i);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                list.Add(i);
                            }
                        }
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Returns the section types of the nearest element, itself included, that lists any, or an
        /// empty list when none does; this is how elements inherit sections from their containers.
        /// </summary>
        public List<PageSection.SectionTypes> GetSectionTypes(Element element)
        {
            Element parent = element;
            while (parent != null && parent.Section.SectionType.Count == 0)
            {
                parent = parent.Parent;
            }
            if (parent != null)
            {
                return parent.Section.SectionType;
            }
            return new List<PageSection.SectionTypes>();
        }
        /// <summary>
        /// Appends a text dump of the element subtree to sString, one line per element, indented
        /// one space per level counting the element itself, with type, text, height, alignment and
        /// positioning.
        /// </summary>
        private void BuildElementString(ref StringBuilder sString, Element kid)
        {
            sString.Append("\r\n");
            Element parent = kid;
            while (parent != null)
            {
                sString.Append(" ");
                parent = parent.Parent;
            }
            sString.Append(kid.ToString() + " " + kid.Text + "(height=" + kid.Height.ToString() + " align=" + kid.Alignment.ToString() + " pos=" + kid.PositionBy.ToString() + ")");

            for (int i = 0; i < kid.Children.Count; i++)
            {
                BuildElementString(ref sString, kid.Children[i]);
            }
        }

        /// <summary>
        /// Depth-first search that returns the element itself when it is a TraceSummary, else the
        /// first TraceSummary among its descendants, or null.
        /// </summary>
        private TraceSummary FindTraceSummary(Element kid)
        {
            TraceSummary SummaryElement = null;
            if (kid is TraceSummary)
            {
                SummaryElement = (TraceSummary)kid;
            }
            for (int i = 0; SummaryElement == null && i < kid.Children.Count; i++)
            {
                SummaryElement = FindTraceSummary(kid.Children[i]);
            }
            return SummaryElement;
        }
        /// <summary>
        /// Fills Traces, Images and WaveLengths from the file list once the hierarchy exists. Trace
        /// files reuse the cached TraceItem for their name or create and cache one, get the current
        /// distance unit either way, and add their wavelength tag once. Image files are added once.
        /// At the end tags are sorted by WavelengthSorter and traces by SortTraces.
        /// </summary>
        private void LoadTestData(List<FileItem> files)
        {
            DistanceUnitTypes ValuesDistanceUnits = TRMRegistry.DistanceUnits;
            WaveLengths.Clear();
            for (int i = 0; i < files.Count; i++)
            {
                FileItem fi = files[i];
                switch (fi.Type)
                {
                    case ResultsItemType.Drive:
                    case ResultsItemType.Network:
                    case ResultsItemType.Folder:
                    case ResultsItemType.Job:
                    case ResultsItemType.Route:
                    case ResultsItemType.Cable:
                    case ResultsItemType.Fiber:
                        break;
                    case ResultsItemType.SingleModeOLTS:
                    case ResultsItemType.SingleModeOTDR:
                    case ResultsItemType.SingleModeSOR:
                    case ResultsItemType.NetworkLink:
                    case ResultsItemType.MultiModeOLTS:
                    case ResultsItemType.MultiModeOTDR:
                    case ResultsItemType.MultiModeSOR:
                        TraceItem ti;
                        if (!TRMRegistry.CachedItems.ContainsKey(fi.FileName))
                        {
                            ti = new TraceItem(fi);
                            ti.Trace.DistanceUnits = ValuesDistanceUnits;
                            Traces.Add(ti);
                            TRMRegistry.CachedItems.Add(fi.FileName, ti);
                        }
                        else
                        {
                            ti = (TraceItem)TRMRegistry.CachedItems[fi.FileName];
                            ti.Trace.DistanceUnits = ValuesDistanceUnits;
                            Traces.Add(ti);
                        }
                        string sWave = ti.Trace.Wavelength.ToString() + ti.Trace.FiberType.ToString().Substring(0, 1);
                        if (!WaveLengths.Contains(sWave))
                        {
                            WaveLengths.Add(sWave);
                        }

                        break;
                    case ResultsItemType.Bitmap:
                    case ResultsItemType.Element:
                    case ResultsItemType.Image:
                        if (!Images.Contains(fi))
                        {
                            Images.Add(fi);
                        }
                        break;
                    default:
                        break;
                }
            }
            WaveLengths.Sort(this.WavelengthSorter);
            Traces.Sort(SortTraces);
        }
        /// <summary>
        /// Compares wavelength tags as text after padding four-character tags with a leading zero,
        /// so three-digit wavelengths sort before four-digit ones: 850M becomes 0850M and sorts
        /// before 1300M, which sorts before 1310S.
        /// </summary>
        private int WavelengthSorter(string wave1, string wave2)
        {
            if (wave1.Length == 4)
            {
                wave1 = "0" + wave1;
            }
            if (wave2.Length == 4)
            {
                wave2 = "0" + wave2;
            }
            return wave1.CompareTo(wave2);
        }

        /// <summary>
        /// Sets the OncePer flags for a Fiber row: each is true only when that level's ID differs
        /// from the previous row's, and the report flag only for the first row since
        /// ClearRenderFlags. Cable and route rows are found by using ParentID as a row position.
        /// Example: fiber 4 then fiber 5 in the same cable, route and job: on the second row only
        /// OncePerFiber is true.
        /// </summary>
        private void SetRenderFlags(int nRow)
        {
            OncePerReport = false;
            OncePerJob = false;
            OncePerRoute = false;
            OncePerCable = false;
            OncePerFiber = false;

            DataRow row = JobDataReference.Data.Tables["Fiber"].Rows[nRow];
            int nFiberID = Convert.ToInt32(row["ID"]);
            int nCableID = Convert.ToInt32(row["ParentID"]);
            int nRouteID = Convert.ToInt32(JobDataReference.Data.Tables["Cable"].Rows[nCableID]["ParentID"]);
            int nJobID = Convert.ToInt32(JobDataReference.Data.Tables["Route"].Rows[nRouteID]["ParentID"]);
            if (nPrevReportCoverID != 0)
            {
                OncePerReport = true;
                nPrevReportCoverID = 0;
            }
            if (nPrevJobCoverID != nJobID)
            {
                OncePerJob = true;
                nPrevJobCoverID = nJobID;
            }
            if (nPrevRouteCoverID != nRouteID)
            {
                OncePerRoute = true;
                nPrevRouteCoverID = nRouteID;
            }
            if (nPrevCableCoverID != nCableID)
            {
                OncePerCable = true;
                nPrevCableCoverID = nCableID;
            }
            if (nPrevFiberCoverID != nFiberID)
            {
                OncePerFiber = true;
                nPrevFiberCoverID = nFiberID;
            }
        }
        /// <summary>
        /// Sizes a page with the measuring graphics: a page without a parent is attached to the
        /// document, its grid is rebuilt by CountChildren, then SizeElement runs. xgrSizing comes
        /// from ProcessPages, so this needs a prior ProcessPages.
        /// </summary>
        internal void SizePage(PageElement pageElement)
        {
            if (pageElement != null)
            {
                if (pageElement.Parent == null)
                {
                    pageElement.Parent = this;
                }
                this.CountChildren(pageElement);
                pageElement.SizeElement(xgrSizing);
            }
        }
        /// <summary>
        /// Orders elements by their Order value.
        /// </summary>
        private int SortPageElements(Element a, Element b)
        {
            return a.Order.CompareTo(b.Order);
        }
        /// <summary>
        /// Orders traces by item type, then by file name up to the last underscore, then by
        /// wavelength, so all wavelengths of one measurement sit together. Example: A_3_1550.sor
        /// and A_3_1310.sor of the same type share the name A_3 and sort by wavelength, 1310 first.
        /// </summary>
        private int SortTraces(TraceItem a, TraceItem b)
        {
            if (a.Item.Type == b.Item.Type)
            {
                string filea = GetFileName(a.Trace.Filename);
                string fileb = GetFileName(b.Trace.Filename);
                if (filea == fileb)
                {
                    return a.Trace.Wavelength.CompareTo(b.Trace.Wavelength);
                }
                else
                {
                    return filea.CompareTo(fileb);
                }
            }
            else
            {
                return a.Item.Type.CompareTo(b.Item.Type);
            }
        }
        /// <summary>
        /// Cuts a name at its last underscore; a name with no underscore, or only one at position
        /// 0, is returned whole.
        /// </summary>
        private string GetFileName(string sFile)
        {
            int n = sFile.LastIndexOf("_");
            if (n > 0)
            {
                return sFile.Substring(0, n);
            }
            else
            {
                return sFile;
            }
        }
        /// <summary>
        /// Accepts a template only when its Template root has an attribute named version, in any
        /// case, whose value is exactly 1.0.0.0. A document whose root is not Template gives a null
        /// node and throws, which the catch in LoadTemplates absorbs by skipping the file.
        /// </summary>
        private bool VerifyVersion(XmlDocument xDoc)
        {
            XmlNode xNode = xDoc.SelectSingleNode("Template");
            if (xNode.Attributes.Count > 0)
            {
                for (int i = 0; i < xNode.Attributes.Count; i++)
                {
                    string sKey = xNode.Attributes[i].Name.ToLower();
                    string sVal = xNode.Attributes[i].Value;
                    if (sKey == "version" && sVal == "1.0.0.0")
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Parses a PageSettings node into a settings element and applies it to the page that
        /// GetPageElement finds for Parent; nothing happens when there is no such page.
        /// </summary>
        private void LoadSettings(XmlNode settings, ref Element Parent)
        {
            PageElement page = GetPageElement(Parent);
            if (page != null)
            {
                Element pageSettings = new Element();
                this.ParseXML(ref pageSettings, settings);
                page.PageSettings = pageSettings;
                page.ApplySettings();
            }
        }
        /// <summary>
        /// Applies every attribute and then every child node of node to root; child nodes are read
        /// through their inner text, so a property can be written as an attribute or as a child
        /// element, and a later one overrides an earlier one.
        /// </summary>
        private void ParseXML(ref Element root, XmlNode node)
        {
            if (node == null)
            {
                return;
            }
            if (node.Attributes != null && node.Attributes.Count > 0)
            {
                for (int i = 0; i < node.Attributes.Count; i++)
                {
                    ParseXMLValue(ref root, node.Attributes[i]);
                }
            }
            if (node.HasChildNodes)
            {
                XmlNode k = node.FirstChild;
                while (k != null)
                {
                    ParseXMLValue(ref root, k);
                    k = k.NextSibling;
                }
            }
        }
        /// <summary>
        /// Sets one property of root from a node's name and value. The value is the node's own
        /// value or, for elements, its inner text; an empty value is ignored. Booleans are true
        /// when the value starts with t in any case, decimals are read with the invariant culture,
        /// and unknown names are ignored.
        /// </summary>
        private void ParseXMLValue(ref Element root, XmlNode node)
        {
            string sValue;
            sValue = node.Value;
            if (sValue == null || sValue.Length == 0)
            {
                sValue = node.InnerText;
            }
            if (sValue.Length == 0)
            {
                return;
            }

            switch (node.Name.ToLower())
            {
                case "alignment":
                    // An alignment value is first tried as a settings key, so a template can name
                    // a setting whose Value holds the alignment; otherwise the value itself names
                    // the member.
                    string sAlign = this.GetSettingsValue(sValue);
                    if (sAlign.Length > 0)
                    {
                        sValue = sAlign;
                    }
                    root.Alignment = (Element.Alignments)this.GetENum(typeof(Element.Alignments), sValue);
                    break;
                case "alignimage":
                    ((ImageElement)root).SetAlignment(sValue);
                    break;
                case "aligntext":
                    root.AlignText = (Element.Alignments)this.GetENum(typeof(Element.Alignments), sValue);
                    break;
                case "backcolor":
                    // Colors are r,g,b with at least three integer parts, such as 255,0,0, or a
                    // known color name; a comma-separated value with fewer parts leaves the color
                    // unchanged.
                    int nPos = sValue.IndexOf(",");
                    if (nPos > 0)
                    {
                        string[] values = sValue.Split(",".ToCharArray());
                        if (values.Length >= 3)
                        {
                            root.BackColor = Color.FromArgb(Convert.ToInt32(values[0]), Convert.ToInt32(values[1]), Convert.ToInt32(values[2]));
                        }
                    }
                    else
                    {
                        root.BackColor = Color.FromName(sValue);
                    }
                    break;
                case "borderstyle":
                    root.BorderStyle = (Element.BorderStyles)this.GetENum(typeof(Element.BorderStyles), sValue);
                    break;
                case "conditional":
                    root.Conditional = sValue;
                    break;
                case "datasource":
                    root.DataSource = sValue;
                    break;
                case "description":
                    // Description and help text are set on the document, not on the element.
                    this.Description = sValue;
                    break;
                case "direction":
                    root.Direction = sValue;
                    break;
                case "fibertype":
                    root.FiberType = sValue.ToLower();
                    break;
                case "field":
                    // A field also becomes the element's text when no text has been set yet.
                    if (root.Text.Length == 0)
                    {
                        root.Text = sValue;
                    }
                    root.Field = sValue;
                    break;
                case "filename":
                    root.FileName = sValue;
                    break;
                case "fontsize":
                    // Keeps the current font family and changes only the size.
                    root.Font = new XFont(root.Font.Name, (float)Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "forecolor":
                    int n = sValue.IndexOf(",");
                    if (n > 0)
                    {
                        string[] values = sValue.Split(",".ToCharArray());
                        if (values.Length >= 3)
                        {
                            root.ForeColor = Color.FromArgb(Convert.ToInt32(values[0]), Convert.ToInt32(values[1]), Convert.ToInt32(values[2]));
                        }
                    }
                    else
                    {
                        root.ForeColor = Color.FromName(sValue);
                    }
                    break;
                case "format":
                    root.Format = sValue;
                    break;
                case "function":
                    root.Function = sValue;
                    break;
                case "height":
                    root.OrigHeight = (float)Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "helptext":
                    this.HelpText = sValue;
                    break;
                case "increment":
                    // Increment is stored in OrigX.
                    root.OrigX = (float)Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "index":
                    root.Index = Convert.ToInt32(sValue);
                    break;
                case "maxheight":
                    root.OrigMaxHeight = Convert.ToInt32(sValue);
                    break;
                case "maxlength":
                    root.MaxLength = Convert.ToInt32(sValue);
                    break;
                case "maxwidth":
                    root.OrigMaxWidth = Convert.ToInt32(sValue);
                    break;
                case "name":
                    root.Name = sValue;
                    break;
                case "order":
                    root.Order = Convert.ToInt32(sValue);
                    break;
                case "overlay":
                    ((TraceGraph)root).Overlay = sValue.ToLower().StartsWith("t");
                    break;
                case "padding":
                    root.SetPadding(sValue);
                    break;
                case "parameters":
                    root.Parameters = sValue;
                    break;
                case "positioning":
                    root.PositionBy = (Element.Positioning)this.GetENum(typeof(Element.Positioning), sValue);
                    break;
                case "renderoption":
                    root.RenderOption = (Element.RenderOptions)this.GetENum(typeof(Element.RenderOptions), sValue);
                    break;
                case "requiredelement":
                    root.RequiredElement = sValue.ToLower().StartsWith("t");
                    break;
                case "section":
                    // Sections are a |-separated list of SectionTypes names, appended to any the
                    // element inherited.
                    string[] sTypes = sValue.Split("|".ToCharArray());
                    foreach (string type in sTypes)
                    {
                        PageSection.SectionTypes typ = (PageSection.SectionTypes)this.GetENum(typeof(PageSection.SectionTypes), type);
                        root.Section.SectionType.Add(typ);
                    }
                    break;
                case "showhighlighted":
                    root.ShowHighlighted = sValue.ToLower().StartsWith("t");
                    break;
                case "showpassfail":
                    root.ShowPassFail = sValue.ToLower().StartsWith("t");
                    break;
                case "singlefiber":
                    root.SingleFiber = sValue.ToLower().StartsWith("t");
                    break;
                case "sizing":
                    ((ImageElement)root).Sizing = (ImageElement.ImageSizing)this.GetENum(typeof(ImageElement.ImageSizing), sValue);
                    break;
                case "text":
                    root.Text = sValue;
                    break;
                case "wavelength":
                    root.Wavelength = sValue;
                    break;
                case "width":
                    root.OrigWidth = (float)Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "wrap":
                    root.Wrap = sValue.ToLower().StartsWith("t");
                    break;
                case "x":
                    root.X = (float)Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
                    root.OrigX = root.X;
                    break;
                case "x2":
                    root.X2 = (float)Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "y":
                    root.Y = (float)Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
                    root.OrigY = root.Y;
                    break;
                case "y2":
                    root.Y2 = (float)Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                // These names are accepted and not applied here.
                case "border":
                case "render":
                case "id":
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Builds the element tree from a template node. A Template node includes an element file
        /// and reads its body into the current element. Any other node with attributes becomes a
        /// child named after the node, takes the inherited section types and its own properties,
        /// then receives its own children. Text nodes and attribute-less nodes other than PageBreak
        /// and PageSettings pass their children on to the current element.
        /// </summary>
        private void ReadElements(XmlNode node, ref Element Parent, List<PageSection.SectionTypes> sectionTypes)
        {
            if (node == null)
            {
                return;
            }
            Element element = Parent;
            switch (node.Name.ToLower())
            {
                case "template":
                    XmlNode file = node.Attributes.GetNamedItem("FileName");
                    if (file != null)
                    {
                        string sFile;
                        // Element files are looked up under the report culture path first, then
                        // under TemplatePath; a file found in neither is skipped.
                        sFile = Path.Combine(TRMRegistry.ReportCultureTemplatePath, Path.Combine("Elements", file.Value));
                        if (!File.Exists(sFile))
                        {
                            sFile = Path.Combine(TRMRegistry.TemplatePath, Path.Combine("Elements", file.Value));
                        }
                        if (File.Exists(sFile))
                        {
                            List<PageSection.SectionTypes> lSection = new List<PageSection.SectionTypes>();
                            XmlNode secs = node.Attributes.GetNamedItem("Section");
                            // A Section attribute on the include replaces the inherited section
                            // types; without it the included elements inherit the caller's.
                            if (secs != null)
                            {
                                string[] sSecs = secs.Value.Split("|".ToCharArray());
                                foreach (string sec in sSecs)
                                {
                                    lSection.Add((PageSection.SectionTypes)this.GetENum(typeof(PageSection.SectionTypes), sec));
                                }
                            }
                            else if (sectionTypes.Count > 0)
                            {
                                for (int i = 0; i < sectionTypes.Count; i++)
                                {
                                    lSection.Add(sectionTypes[i]);
                                }
                            }
                            XmlDocument xDoc = new XmlDocument();
                            try
                            {
                                xDoc.Load(sFile);
                                XmlNode root = xDoc.SelectSingleNode("Template/Body");
                                if (root != null)
                                {
                                    this.ReadElements(root, ref element, lSection);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    break;
                default:
                    if (node.Attributes != null && node.Attributes.Count > 0)
                    {
                        element = element.AddChild(node.Name);
                        for (int i = 0; i < sectionTypes.Count; i++)
                        {
                            element.Section.SectionType.Add(sectionTypes[i]);
                        }
                        ParseXML(ref element, node);
                    }
                    else if (node.Name.ToLower() == "pagebreak")
                    {
                        // An attribute-less PageBreak inside a Foreach stays as a child for
                        // ProcessLoops; elsewhere it starts a new base page and, through the ref
                        // parameter, makes the caller add the following siblings to that page.
                        if (element is Foreach)
                        {
                            element = element.AddChild(node.Name);
                        }
                        else
                        {
                            Parent = AddBasePage();
                        }
                    }
                    else if (node.Name.ToLower() == "pagesettings")
                    {
                        // Only an attribute-less PageSettings node reaches here; it sets the page
                        // settings and returns, so its children are not read as elements.
                        LoadSettings(node, ref element);
                        return;
                    }
                    break;
            }
            if (node.HasChildNodes)
            {
                XmlNode kid = node.FirstChild;
                while (kid != null)
                {
                    // Children are read with element passed by ref, so a page break among them
                    // sends the remaining siblings to the new page.
                    ReadElements(kid, ref element, sectionTypes);
                    kid = kid.NextSibling;
                }
            }
        }
    }
}
