/*
 * Lays out and draws one box of a report page and, through its Children list, a whole tree of
 * boxes. Sizing runs top-down: SizeElement checks whether the box renders, finds an ancestor with
 * a usable size, sets a first size from PositionBy, caps the maximums, sizes every child, and then
 * fits the box to its content. Each child writes its width and height into the parent's
 * ChildColumns/ChildRows grid and its side offsets. Later siblings read those values, so the order
 * of children matters. PositionElement then places boxes against the parent's sides, Render draws
 * backgrounds before children, and Copy rebuilds a tree through reflection.
 */
using System;
using System.Collections.Generic;

using Jalvinor.Windows.Otdr;
using Jalvinor.CF.TestData;
using Jalvinor.CF.Settings;
using Jalvinor.CF.OTDR.Logic;

using System.Drawing;
using System.Reflection;

using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;

using System.Globalization;
using System.Linq;

namespace Jalvinor.TRM.TRMPreview
{
    public class Element : IElementClonable, IDisposable
    {
        /// <summary>
        /// Where a box sits in its parent. Left, Top, Right and Bottom stack boxes along that side
        /// of the parent's content rectangle. Center centres the box and ignores offsets. Floating
        /// places it by OrigX/OrigY percentages of the page and keeps it out of the parent's row
        /// and column sizes.
        /// </summary>
        public enum Alignments
        {
            Left,
            Top,
            Right,
            Bottom,
            HorizCenter,
            VertCenter,
            Center,
            RightOnDecimal,
            Floating,
            None
        }

        /// <summary>
        /// Chooses how RenderBackground draws the box. Radius and Rectangle fill the content
        /// rectangle and outline it in the back colour. The Inner styles outline it in the fore
        /// colour instead. The Outer styles also draw a fore-colour outline around the whole
        /// element rectangle, padding included.
        /// </summary>
        public enum BorderStyles
        {
            None,
            Radius,
            Rectangle,
            InnerRadius,
            InnerRectangle,
            OuterRadius,
            OuterRectangle
        }

        /// <summary>
        /// How GetInitialSize picks the first size. Fill takes what the sized ancestor has left.
        /// Percentage reads OrigWidth/OrigHeight as percentages. Automatic takes the parent's
        /// content area when no size is set. Content and MatchedContent turn on DynamicSizing so
        /// the box fits its children. GetInitialSize has no case for Relative or Absolute, so those
        /// keep whatever Width and Height were already set.
        /// </summary>
        public enum Positioning
        {
            Automatic,
            Percentage,
            Relative,
            Fill,
            Content,
            MatchedContent,
            Absolute
        }

        /// <summary>
        /// Stored per element in RenderOption. CheckRender hands the element to
        /// Doc.CheckRenderOptions, which decides from this value whether the box takes part in the
        /// current layout.
        /// </summary>
        public enum RenderOptions
        {
            Normal,
            SkipElement,
            SkipBlock,
            OncePerReport,
            OncePerJob,
            OncePerRoute,
            OncePerCable,
            OncePerFiber,
            OncePerPage,
            EveryPage,
            SkipFirstPage
        }

        /// <summary>
        /// BackColor's setter keeps this colour, hBackBrush and hBackPen in step, so the three
        /// always describe the same colour after any assignment.
        /// </summary>
        private Color hBackColor = Color.White;
        private Brush hBackBrush = new SolidBrush(Color.White);
        private Pen hBackPen = new Pen(Color.White);
        private Alignments eAlignment = Alignments.Left;
        private Alignments eAlignText = Alignments.Left;
        /// <summary>
        /// Default border is a rounded rectangle, so a box draws a filled background unless
        /// BorderStyle or SkipRenderBackground says otherwise.
        /// </summary>
        private BorderStyles eBStyle = BorderStyles.Radius;

        /// <summary>
        /// Child boxes in the order they are sized, positioned and drawn; earlier children claim
        /// parent offsets and grid cells before later ones.
        /// </summary>
        private List<Element> kids = new List<Element>();
        /// <summary>
        /// Grid of column widths filled in while children are sized; a child writes the larger of
        /// the cell and its own width into the cell at its Column index.
        /// </summary>
        private List<float> lChildColumns = new List<float>();
        /// <summary>
        /// Column index into the parent's ChildColumns; -1 until a layout assigns one.
        /// </summary>
        private int nColumn = -1;
        /// <summary>
        /// Grid of row heights, filled the same way as lChildColumns but by each child's Row and
        /// Height.
        /// </summary>
        private List<float> lChildRows = new List<float>();
        private int nRow = -1;
        /// <summary>
        /// Expression read by EvaluateConditional; an empty string makes the box render.
        /// </summary>
        private string sConditional = string.Empty;
        private int nDataIndex = -1;
        private string sDataSource = string.Empty;
        private string sDirection = string.Empty;
        private string sField = string.Empty;
        private string sWavelength = string.Empty;
        private string msDescription = string.Empty;
        /// <summary>
        /// Cached document; the Doc getter fills it from the nearest ancestor that has one.
        /// </summary>
        private Document pDoc;
        private string sFiberType = string.Empty;
        private string sFileName = string.Empty;
        private bool bDynamicSizing;
        /// <summary>
        /// Unicode encoding lets the PDF font output characters outside the single-byte range.
        /// </summary>
        PdfSharp.Drawing.XPdfFontOptions pdfOptions;
        PdfSharp.Drawing.XFont xFont;
        private Color hForeColor = Color.Black;
        private Pen hPen = new Pen(Color.Black);
        private Brush hBrush = new SolidBrush(Color.Black);
        private string sFormat = string.Empty;
        private string sFunction = string.Empty;
        /// <summary>
        /// A negative size means unset; GetInitialSize and GetDynamicContentSize test for below
        /// zero, and SizeElements treats zero or less as unset.
        /// </summary>
        private float fHeight = -1f;
        private string msHelpText = string.Empty;
        private int nIndex = -1;
        /// <summary>
        /// Filled by GetMaximums from the parent and the sized ancestor when still negative.
        /// </summary>
        private float fMaxHeight = -1f;
        private int mnMaxLength = 0;
        private float fMaxWidth = -1f;
        private string sName = string.Empty;
        /// <summary>
        /// Running totals of space taken along each side by children aligned there; children add to
        /// them during sizing and again during positioning.
        /// </summary>
        private float fLeftOffset;
        private float fTopOffset;
        private float fRightOffset;
        private float fBottomOffset;
        /// <summary>
        /// Starts at int.MaxValue; Copy carries it over unchanged.
        /// </summary>
        int nOrder = int.MaxValue;
        /// <summary>
        /// Percentages read during sizing and floating placement; a negative value means the
        /// percentage is not set.
        /// </summary>
        private float fOrigHeight = -1f;
        private float fOrigWidth = -1f;
        private float fOrigMaxHeight = -1f;
        private float fOrigMaxWidth = -1f;
        private float fOrigX = -1f;
        private float fOrigY = -1f;
        private float fLeftPadding = 0f;
        private float fTopPadding = 0f;
        private float fRightPadding = 0f;
        private float fBottomPadding = 0f;
        private string sParameters = string.Empty;
        private Element pParent;
        private Positioning ePosition = Positioning.Automatic;
        /// <summary>
        /// Once false this stays false: CheckRender returns early without asking the document or
        /// the conditional again.
        /// </summary>
        private bool bRenderElement = true;
        private RenderOptions eRenderOptions = RenderOptions.Normal;
        private bool bRequiredElement = true;
        /// <summary>
        /// Lets Content positioning clear Width and Height to -1 once; GetInitialSize then sets it
        /// false so later passes keep the computed size.
        /// </summary>
        private bool bResizeElement = true;
        /// <summary>
        /// Each element owns its own PageSection; Copy adds the section types into the copy's own
        /// instance.
        /// </summary>
        private PageSection eSection = new PageSection();
        private bool bShowHighlighted = false;
        private bool bShowPassFail = true;
        private bool mbSingleFiber = false;
        /// <summary>
        /// Set when a box is hidden or sized automatically, so RenderBackground draws nothing for
        /// it.
        /// </summary>
        private bool bSkipRenderBackground = false;
        private string sText = string.Empty;
        private float fWidth = -1f;
        private bool bWrap = false;
        /// <summary>
        /// Position is -1 until PositionElement places the box; X2 and Y2 are stored and copied
        /// alongside.
        /// </summary>
        private float fX = -1f;
        private float fX2 = -1f;
        private float fY = -1f;
        private float fY2 = -1f;

        /// <summary>
        /// Every element starts with its own 10-point Arial font; the Font setter can replace it,
        /// and Copy shares the reference.
        /// </summary>
        public Element()
        {
            pdfOptions = new XPdfFontOptions(PdfSharp.Pdf.PdfFontEncoding.Unicode);
            xFont = new XFont("Arial", 10, XFontStyle.Regular, pdfOptions);
        }

        /// <summary>
        /// Creates a child by its class name, looked up in this namespace in the executing
        /// assembly; a name with no matching type falls back to a plain Element. A Header or Footer
        /// is also registered on the nearest PageElement, and the search starts at this element.
        /// The new child gets this as Parent and is appended last, so it is sized and drawn after
        /// existing children.
        /// </summary>
        internal Element AddChild(string sType)
        {
            Element element;
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            element = myAssembly.CreateInstance(typeof(Element).Namespace + "." + sType) as Element;
            if (element == null)
            {
                element = new Element();
            }
            else if (element is Header)
            {
                PageElement pageElement = GetPageElement(this);
                pageElement.Header = element;
            }
            else if (element is Footer)
            {
                PageElement pageElement = GetPageElement(this);
                pageElement.Footer = element;
            }
            element.Parent = this;
            Children.Add(element);
            return element;
        }

        /// <summary>
        /// Appends an existing element and makes this element its Parent, as AddChild does; a null
        /// argument is ignored.
        /// </summary>
        public void AddElement(Element element)
        {
            if (element == null)
            {
                return;
            }
            element.Parent = this;
            Children.Add(element);
        }

        /// <summary>
        /// Evaluates Conditional left to right with no precedence. For example "A OR B AND C" gives
        /// (A or B) and C. Every term is evaluated even when the result is already decided. A term
        /// is cut at the first " AND " or " OR ", evaluated by the private overload, and combined
        /// with the running result using the keyword that came before it. An empty Conditional
        /// skips the loop and returns true.
        /// </summary>
        public bool EvaluateConditional()
        {
            bool bOut = true;
            string sAll = Conditional;
            string sOperator = string.Empty;
            while (sAll.Length > 0)
            {
                string sTest = sAll;
                int nAnd = sAll.IndexOf(" AND ");
                int nOr = sAll.IndexOf(" OR ");
                // Cut at whichever keyword appears first. The remainder keeps its keyword so the
                // check below can read the operator; with no keyword left the whole rest is one
                // term.
                if (nAnd > 0)
                {
                    if (nOr < 0 || nOr > nAnd)
                    {
                        sTest = sAll.Substring(0, nAnd).Trim();
                        sAll = sAll.Substring(nAnd).Trim();
                    }
                }
                if (nOr > 0)
                {
                    if (nAnd < 0 || nAnd > nOr)
                    {
                        sTest = sAll.Substring(0, nOr).Trim();
                        sAll = sAll.Substring(nOr).Trim();
                    }
                }
                // On the first term sOperator is empty, so the default case replaces the initial
                // true with the term's value.
                bool bVal = EvaluateConditional(sTest);
                switch (sOperator)
                {
                    case "AND":
                        bOut = bOut && bVal;
                        break;
                    case "OR":
                        bOut = bOut || bVal;
                        break;
                    default:
                        bOut = bVal;
                        break;
                }
                // Drops the keyword and carries it to the next term. If the rest starts with
                // neither keyword, parsing ends and any leftover text is ignored.
                if (sAll.StartsWith("OR "))
                {
                    sOperator = "OR";
                    sAll = sAll.Substring(2).Trim();
                }
                else if (sAll.StartsWith("AND "))
                {
                    sOperator = "AND";
                    sAll = sAll.Substring(3).Trim();
                }
                else
                {
                    sOperator = string.Empty;
                    sAll = string.Empty;
                }
            }
            return bOut;
        }

        /// <summary>
        /// Evaluates one term, in one of two forms. The first is "Source.Field[.Index][.Property]"
        /// followed by an operator made of the characters ! = &gt; ^ and then a value. The second
        /// is a bare keyword such as HasTrace. A leading operator character ends at index 0, which
        /// the check below rejects, so "!HasImage" is handled as a keyword. For example
        /// "Src.Fld=abc" splits into "Src.Fld", "=" and "abc".
        /// </summary>
        private bool EvaluateConditional(string sTest)
        {
            bool bOut = true;
            int nIndex = sTest.IndexOfAny("!=>^".ToCharArray());
            if (nIndex > 0)
            {
                string sTest1 = sTest.Substring(0, nIndex);
                int nAfter = nIndex;
                // Gathers the whole run of operator characters, so two-character operators such as
                // "!=" or "^=" are kept together.
                while (nAfter < sTest.Length && (sTest[nAfter] == '!' || sTest[nAfter] == '=' || sTest[nAfter] == '>' || sTest[nAfter] == '^'))
                {
                    nAfter++;
                }
                string sOper = sTest.Substring(nIndex, nAfter - nIndex);
                string sTest2 = sTest.Substring(nAfter);

                // A term with at least two dotted parts is resolved through a temporary Data
                // element that shares this element's document, data index and wavelength. A third
                // part sets Property. A fourth part makes the third an integer Index and the
                // fourth the Property. The string QueryDataSource returns is what gets compared.
                string[] sArray = sTest1.Split(".".ToCharArray());
                string sVal = string.Empty;
                string sProperty = string.Empty;
                if (sArray.Length > 1)
                {
                    Data element = new Data();
                    element.Doc = Doc;
                    element.DataIndex = DataIndex;
                    element.DataSource = sArray[0];
                    element.Field = sArray[1];
                    element.Wavelength = Wavelength;
                    if (sArray.Length > 3)
                    {
                        element.Index = Convert.ToInt32(sArray[2]);
                        element.Operator = sOper;
                        element.Property = sArray[3];
                    }
                    else if (sArray.Length > 2)
                    {
                        element.Property = sArray[2];
                        element.Operator = sOper;
                    }

                    sVal = element.QueryDataSource(this);
                }
                // Picks the comparison type. With four parts only a "Length" property counts. With
                // three parts the third part is used. With two, a field named RowCount compares as
                // a count. Anything else compares as text.
                if (sArray.Length > 3)
                {
                    if (sArray[3] == "Length")
                    {
                        sProperty = sArray[3];
                    }
                }
                else if (sArray.Length > 2)
                {
                    sProperty = sArray[2];
                }
                else if (sArray.Length > 1)
                {
                    if (sArray[1] == "RowCount")
                    {
                        sProperty = "count";
                    }
                }
                // "length" compares the length of the returned text with the integer value, and
                // "count" parses the returned text as an integer. An empty count result leaves the
                // term true. Text comparison lowercases both sides, so "Abc" equals "abc".
                switch (sProperty.ToLower())
                {
                    case "length":
                        bOut = Evaluate(sVal.Length, sOper, Convert.ToInt32(sTest2));
                        break;
                    case "count":
                        if (sVal.Length > 0)
                        {
                            bOut = Evaluate(Convert.ToInt32(sVal), sOper, Convert.ToInt32(sTest2));
                        }
                        break;
                    default:
                        bOut = Evaluate(sVal.ToLower(), sOper, sTest2.ToLower());
                        break;
                }
            }
            else
            {
                // Keyword terms read document state. The trace keywords use this element's index
                // from Doc.GetIndex: HasTrace is true when that index is valid and below the trace
                // count. HasNoTrace is true when the index is negative or there are no traces. The
                // OPM keywords check for a report under the page key of the document's ParentID.
                // An unknown keyword leaves the term true.
                int nIndex2 = Doc.GetIndex(this);
                switch (sTest)
                {
                    case "HasTrace":
                        bOut = (nIndex2 < 0) ? false : (Doc.Traces.Count > nIndex2);
                        break;
                    case "HasOPM":
                        bOut = Doc.OPMReports.ContainsKey(Doc.GetPageKey(Doc.ParentID));
                        break;
                    case "HasNoTrace":
                        bOut = (nIndex2 < 0) ? true : (Doc.Traces.Count == 0);
                        break;
                    case "HasNoOPM":
                        bOut = !Doc.OPMReports.ContainsKey(Doc.GetPageKey(Doc.ParentID));
                        break;
                    // Image keywords count the files Doc.GetImages returns for this element, with
                    // the AZ and ZA variants restricted to one test direction.
                    case "HasImage":
                        List<string> lCallList = Doc.GetImages(this);
                        bOut = (lCallList.Count > 0);
                        break;
                    case "HasImageAZ":
                        List<string> lCallListAZ = Doc.GetImages(this, Jalvinor.CF.Settings.TestDirections.AZ);
                        bOut = (lCallListAZ.Count > 0);
                        break;
                    case "HasImageZA":
                        List<string> lCallListZA = Doc.GetImages(this, Jalvinor.CF.Settings.TestDirections.ZA);
                        bOut = (lCallListZA.Count > 0);
                        break;
                    case "!HasImage":
                        List<string> lCallList2 = Doc.GetImages(this);
                        bOut = (lCallList2.Count == 0);
                        break;
                    // True when at least one drawn trace matches every section type of this
                    // element: SingleMode and MultiMode test the fiber type, AZ needs the OTDR at
                    // end one, and ZA needs it at end two with the ends different. With no section
                    // types any trace matches, so the result is whether a trace exists; an empty
                    // trace list gives false. The loop stops at the first match.
                    case "ContainsSectionType":
                        List<PageSection.SectionTypes> lSectionTypes = Doc.GetSectionTypes(this);
                        List<CDrawnTrace> lDraw = Doc.GetTraces(this);
                        bool b = false;
                        for (int nDraw = 0; !b && nDraw < lDraw.Count; nDraw++)
                        {
                            CDrawnTrace element = lDraw[nDraw];
                            bool bThis = true;
                            for (int nST = 0; nST < lSectionTypes.Count; nST++)
                            {
                                switch (lSectionTypes[nST])
                                {
                                    case PageSection.SectionTypes.SingleMode:
                                        bThis = bThis && element.FiberType == FiberTypes.SM;
                                        break;
                                    case PageSection.SectionTypes.MultiMode:
                                        bThis = bThis && element.FiberType == FiberTypes.MM;
                                        break;
                                    case PageSection.SectionTypes.AZ:
                                        bThis = bThis && element.OTDRLocation == element.EndOneSite;
                                        break;
                                    case PageSection.SectionTypes.ZA:
                                        bThis = bThis && element.OTDRLocation == element.EndTwoSite && element.EndOneSite != element.EndTwoSite;
                                        break;
                                }
                            }
                            b = bThis;
                        }
                        bOut = b;
                        break;
                    default:
                        break;
                }
            }
            return bOut;
        }

        /// <summary>
        /// Text comparison; any operator not listed returns false.
        /// </summary>
        private bool Evaluate(string sString1, string sOperator, string sString2)
        {
            switch (sOperator)
            {
                case "=":
                    return (sString1 == sString2);
                case "!=":
                    return (sString1 != sString2);
                case "StartsWith":
                    return (sString1.StartsWith(sString2));
                case "EndsWith":
                    return (sString1.EndsWith(sString2));
                case "Contains":
                    return (sString1.Contains(sString2));
                default:
                    return false;
            }
        }

        /// <summary>
        /// Integer comparison in which '^' stands for less-than, so "^=" is less-than-or-equal. Any
        /// operator not listed returns false.
        /// </summary>
        private bool Evaluate(int nValue1, string sOperator, int nValue2)
        {
            switch (sOperator)
            {
                case "=":
                    return (nValue1 == nValue2);
                case "!=":
                    return (nValue1 != nValue2);
                case ">":
                    return (nValue1 > nValue2);
                case "^":
                    return (nValue1 < nValue2);
                case ">=":
                    return (nValue1 >= nValue2);
                case "^=":
                    return (nValue1 <= nValue2);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Walks up from the given element, which counts itself, and returns the first PageElement,
        /// or null when the chain ends without one.
        /// </summary>
        internal PageElement GetPageElement(Element element)
        {
            Element parent = element;
            while (parent != null && !(parent is PageElement))
            {
                parent = parent.Parent;
            }
            return parent as PageElement;
        }

        /// <summary>
        /// Converts a layout value into print units in proportion to the print width: 1100 is the
        /// divisor when the bounds are wider than tall, 850 otherwise. For example, with portrait
        /// bounds 425 wide, 100 becomes 100 * 425 / 850 = 50; with landscape bounds 1100 wide, 100
        /// stays 100.
        /// </summary>
        public float ScaleValue(float fIn)
        {
            RectangleF rc = Doc.PrintBounds;
            if (rc.Height < Doc.PrintBounds.Width)
            {
                return fIn * Doc.PrintBounds.Width / 1100f;
            }
            return fIn * Doc.PrintBounds.Width / 850f;
        }

        public void SetPadding(float Left, float Top, float Right, float Bottom)
        {
            LeftPadding = Left;
            TopPadding = Top;
            RightPadding = Right;
            BottomPadding = Bottom;
        }

        public void SetPadding(string sPadding)
        {
            string[] sVals = sPadding.Split(",".ToCharArray());
            if (sVals.Length == 4)
            {
                LeftPadding = (float)Convert.ToDouble(sVals[0], CultureInfo.InvariantCulture);
                TopPadding = (float)Convert.ToDouble(sVals[1], CultureInfo.InvariantCulture);
                RightPadding = (float)Convert.ToDouble(sVals[2], CultureInfo.InvariantCulture);
                BottomPadding = (float)Convert.ToDouble(sVals[3], CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Sizes the subtree without CheckRender or any ancestor: each child sizes itself first,
        /// then raises its grid cells to its own size. A floating child zeroes its cells, and later
        /// children in the same cell can raise them again. Both grid lists must already hold an
        /// entry for every child's Row and Column. An unset own size becomes the sum of the grid,
        /// e.g. columns 100 and 50 give Width 150.
        /// </summary>
        public void SizeElements(XGraphics xgr)
        {
            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].SizeElements(xgr);
                if (Children[i].Alignment != Alignments.Floating)
                {
                    ChildRows[Children[i].Row] = Math.Max(ChildRows[Children[i].Row], Children[i].Height);
                    ChildColumns[Children[i].Column] = Math.Max(ChildColumns[Children[i].Column], Children[i].Width);
                }
                else
                {
                    ChildRows[Children[i].Row] = 0f;
                    ChildColumns[Children[i].Column] = 0;
                }
            }
            if (Width <= 0f)
            {
                Width = 0f;
                for (int i = 0; i < ChildColumns.Count; i++)
                {
                    Width += ChildColumns[i];
                }
            }
            if (Height <= 0f)
            {
                Height = 0f;
                for (int i = 0; i < ChildRows.Count; i++)
                {
                    Height += ChildRows[i];
                }
            }
        }

        /// <summary>
        /// The steps run in a fixed order. Children need this box's first size and maximums before
        /// they size themselves. Fitting to content needs the grid the children filled. SetOffsets
        /// comes last so the parent receives the final size. A hidden box returns after CheckRender
        /// has zeroed it, so it adds nothing to the parent's offsets.
        /// </summary>
        internal virtual void SizeElement(PdfSharp.Drawing.XGraphics xgr)
        {
            if (!CheckRender())
            {
                return;
            }

            SizingParent ParentWithSize = new SizingParent();

            // Starts at the parent: the result supplies ParentWithWidth, ParentWithHeight and
            // their HorizPadding and VertPadding for every sizing step below.
            GetParentWithSize(Parent, ref ParentWithSize);

            GetInitialSize(ParentWithSize);

            GetMaximums(ParentWithSize);

            SizeChildren(ParentWithSize, xgr);

            GetDynamicSize(ParentWithSize);

            SetOffsets();
        }

        /// <summary>
        /// Recurses up the parent chain until SizingParent.SetSize accepts an element, and returns
        /// that element.
        /// </summary>
        internal Element GetParentWithSize(Element element, ref SizingParent ParentWithSize)
        {
            if (ParentWithSize.SetSize(element))
            {
                return element;
            }
            return GetParentWithSize(element.Parent, ref ParentWithSize);
        }

        /// <summary>
        /// Sets the first Width and Height from PositionBy. Fill takes the sized ancestor's content
        /// less its padding, then subtracts every positive column (Left/Right) or row (Top/Bottom)
        /// already in the parent's grid. Example: content 800, padding 20, columns 100, 0 and 50
        /// give 800 - 20 - 150 = 630. Cells are written after each child sizes, so a Fill box takes
        /// only the space of siblings sized before it.
        /// </summary>
        private void GetInitialSize(SizingParent ParentWithSize)
        {
            switch (PositionBy)
            {
                case Positioning.Fill:
                    Width = ParentWithSize.ParentWithWidth.ContentRect.Width - ParentWithSize.HorizPadding;
                    Height = ParentWithSize.ParentWithHeight.ContentRect.Height - ParentWithSize.VertPadding;
                    if (Alignment == Alignments.Left || Alignment == Alignments.Right)
                    {
                        for (int i = 0; i < Parent.ChildColumns.Count; i++)
                        {
                            if (Parent.ChildColumns[i] > 0f)
                            {
                                Width -= Parent.ChildColumns[i];
                            }
                        }
                    }
                    else if (Alignment == Alignments.Top || Alignment == Alignments.Bottom)
                    {
                        for (int i = 0; i < Parent.ChildRows.Count; i++)
                        {
                            if (Parent.ChildRows[i] > 0f)
                            {
                                Height -= Parent.ChildRows[i];
                            }
                        }
                    }
                    break;
                // Reads OrigWidth as a percentage of the parent's content width, e.g. 25 of 400
                // gives 100. When the parent has no positive width yet, the sized ancestor's
                // content less padding is used instead. With no percentage the box takes the
                // parent's full content width when positive. Height follows the same rules.
                case Positioning.Percentage:
                    if (OrigWidth > 0f)
                    {
                        if (Parent.ContentRect.Width > 0f)
                        {
                            Width = Parent.ContentRect.Width * OrigWidth / 100f;
                        }
                        else
                        {
                            Width = (ParentWithSize.ParentWithWidth.ContentRect.Width - ParentWithSize.HorizPadding) * OrigWidth / 100f;
                        }
                    }
                    else if (Parent.ContentRect.Width > 0f)
                    {
                        Width = Parent.ContentRect.Width;
                    }
                    if (OrigHeight > 0f)
                    {
                        if (Parent.ContentRect.Height > 0f)
                        {
                            Height = Parent.ContentRect.Height * OrigHeight / 100f;
                        }
                        else
                        {
                            Height = (ParentWithSize.ParentWithHeight.ContentRect.Height - ParentWithSize.VertPadding) * OrigHeight / 100f;
                        }
                    }
                    else if (Parent.ContentRect.Height > 0f)
                    {
                        Height = Parent.ContentRect.Height;
                    }

                    break;
                // Takes the parent's content area only when both sizes are unset. Such a box also
                // stops drawing a background. If just one size is set, nothing changes here.
                case Positioning.Automatic:
                    if (Width < 0f && Height < 0f)
                    {
                        SkipRenderBackground = true;
                        Width = Parent.ContentRect.Width;
                        Height = Parent.ContentRect.Height;
                    }
                    break;
                // Turns on fitting to children. For Left/Right alignment a set OrigWidth gives a
                // percentage width and the ancestor's full height; Top/Bottom do the same with
                // OrigHeight. Otherwise the size stays -1, and GetDynamicContentSize's Math.Max
                // calls replace it.
                case Positioning.Content:
                case Positioning.MatchedContent:
                    DynamicSizing = true;
                    if (ResizeElement)
                    {
                        ResizeElement = false;
                        Height = -1;
                        Width = -1;
                    }
                    switch (Alignment)
                    {
                        case Alignments.Left:
                        case Alignments.Right:
                            if (OrigWidth > 0f)
                            {
                                Width = (ParentWithSize.ParentWithWidth.ContentRect.Width - ParentWithSize.HorizPadding) * OrigWidth / 100f;
                                Height = ParentWithSize.ParentWithHeight.ContentRect.Height - ParentWithSize.VertPadding;
                            }
                            break;
                        case Alignments.Top:
                        case Alignments.Bottom:
                            if (OrigHeight > 0f)
                            {
                                Height = (ParentWithSize.ParentWithHeight.ContentRect.Height - ParentWithSize.VertPadding) * OrigHeight / 100f;
                                Width = ParentWithSize.ParentWithWidth.ContentRect.Width - ParentWithSize.HorizPadding;
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// An unset maximum inherits the parent's positive maximum, capped by the sized ancestor's
        /// content less padding; a set maximum is just capped by that content. Left alignment then
        /// removes the parent's left and right offsets already claimed by earlier siblings, and Top
        /// alignment removes the top and bottom offsets. Example: content 800, offsets 200 and 100
        /// give 500; OrigMaxWidth 50 then caps it at min(500, 400) = 400.
        /// </summary>
        private void GetMaximums(SizingParent ParentWithSize)
        {
            if (MaxWidth < 0f)
            {
                if (Parent.MaxWidth > 0f)
                {
                    MaxWidth = Math.Min(Parent.MaxWidth, ParentWithSize.ParentWithWidth.ContentRect.Width - ParentWithSize.HorizPadding);
                }
                else
                {
                    MaxWidth = ParentWithSize.ParentWithWidth.ContentRect.Width - ParentWithSize.HorizPadding;
                }
            }
            else
            {
                MaxWidth = Math.Min(MaxWidth, ParentWithSize.ParentWithWidth.ContentRect.Width - ParentWithSize.HorizPadding);
            }
            if (MaxHeight < 0f)
            {
                if (Parent.MaxHeight > 0f)
                {
                    MaxHeight = Math.Min(Parent.MaxHeight, ParentWithSize.ParentWithHeight.ContentRect.Height - ParentWithSize.VertPadding);
                }
                else
                {
                    MaxHeight = ParentWithSize.ParentWithHeight.ContentRect.Height - ParentWithSize.VertPadding;
                }
            }
            else
            {
                MaxHeight = Math.Min(MaxHeight, ParentWithSize.ParentWithHeight.ContentRect.Height - ParentWithSize.VertPadding);
            }
            switch (Alignment)
            {
                case Alignments.Left:
                    MaxWidth -= Parent.LeftOffset + Parent.RightOffset;
                    break;
                case Alignments.Top:
                    MaxHeight -= Parent.TopOffset + Parent.BottomOffset;
                    break;
            }

            if (OrigMaxWidth > 0f)
            {
                MaxWidth = Math.Min(MaxWidth, (ParentWithSize.ParentWithWidth.ContentRect.Width - ParentWithSize.HorizPadding) * OrigMaxWidth / 100f);
            }
            if (OrigMaxHeight > 0f)
            {
                MaxHeight = Math.Min(MaxHeight, (ParentWithSize.ParentWithHeight.ContentRect.Height - ParentWithSize.VertPadding) * OrigMaxHeight / 100f);
            }
        }

        /// <summary>
        /// Each child gets this element's DataIndex before sizing, so its conditions and data
        /// lookups use the same record, and it fits its content only when this box does and it has
        /// children of its own. After sizing, the child widens its grid cells. Fill children skip
        /// the axis they stretch along (Top/Bottom skip columns, Left/Right skip rows), floating
        /// ones zero their cells, and cells past the end of a list are not written.
        /// </summary>
        private void SizeChildren(SizingParent ParentWithSize, XGraphics xgr)
        {
            for (int i = 0; i < Children.Count; i++)
            {
                Element element = Children[i];
                element.DataIndex = DataIndex;
                element.DynamicSizing = (DynamicSizing && element.Children.Count > 0);
                float fTopOffset = TopOffset;
                element.SizeElement(xgr);
                // A table sets its height after the base sizing has claimed the whole content
                // height for it, so the offset takes the final height.
                if (element.Alignment == Alignments.Top)
                {
                    TopOffset = fTopOffset + element.ElementRect.Height;
                }
                if (element.Column >= 0 && ChildColumns.Count > element.Column)
                {
                    if (element.PositionBy != Positioning.Fill || (element.Alignment != Alignments.Top && element.Alignment != Alignments.Bottom))
                    {
                        if (element.Alignment != Alignments.Floating)
                        {
                            ChildColumns[element.Column] = Math.Max(ChildColumns[element.Column], element.Width);
                        }
                        else
                        {
                            ChildColumns[element.Column] = 0f;
                        }
                    }
                }
                if (element.Row >= 0 && ChildRows.Count > element.Row)
                {
                    if (element.PositionBy != Positioning.Fill || (element.Alignment != Alignments.Left && element.Alignment != Alignments.Right))
                    {
                        if (element.Alignment != Alignments.Floating)
                        {
                            ChildRows[element.Row] = Math.Max(ChildRows[element.Row], element.Height);
                        }
                        else
                        {
                            ChildRows[element.Row] = 0f;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs only for boxes with DynamicSizing, which comes from Content/MatchedContent
        /// positioning or from the parent in SizeChildren.
        /// </summary>
        private void GetDynamicSize(SizingParent ParentWithSize)
        {
            if (DynamicSizing)
            {
                GetDynamicContentSize(ParentWithSize);
                MatchContent();
            }
        }

        /// <summary>
        /// Fits the box to the sums of its grid. A set OrigMaxWidth caps the content width at that
        /// percentage of the ancestor width less this box's own padding. A set OrigWidth gives a
        /// percentage width but never less than content plus padding. Otherwise the width grows to
        /// content plus padding, capped by MaxWidth unless Doc.AllowSizing. Example: columns 120
        /// and 80, padding 5 and 5, MaxWidth 150: 150 without AllowSizing, 210 with it. Height
        /// follows the same pattern.
        /// </summary>
        private void GetDynamicContentSize(SizingParent ParentWithSize)
        {
            float AllColumns = 0f;
            for (int i = 0; i < ChildColumns.Count; i++)
            {
                AllColumns += ChildColumns[i];
            }
            float AllRows = 0f;
            for (int i = 0; i < ChildRows.Count; i++)
            {
                AllRows += ChildRows[i];
            }

            if (OrigMaxWidth > 0f)
            {
                if (AllColumns >= 0f)
                {
                    Width = Math.Min(AllColumns, (ParentWithSize.ParentWithWidth.ContentRect.Width - (LeftPadding + RightPadding)) * OrigMaxWidth / 100f);
                }
                else
                {
                    Width = (ParentWithSize.ParentWithWidth.ContentRect.Width - ParentWithSize.HorizPadding) * OrigMaxWidth / 100f;
                }
            }
            else if (OrigWidth > 0f)
            {
                Width = (ParentWithSize.ParentWithWidth.ContentRect.Width - ParentWithSize.HorizPadding) * OrigWidth / 100f;
                Width = Math.Max(Width, AllColumns + LeftPadding + RightPadding);
            }
            else if (AllColumns >= 0f)
            {
                if (Doc.AllowSizing)
                {
                    Width = Math.Max(Width, AllColumns + LeftPadding + RightPadding);
                }
                else
                {
                    Width = Math.Max(Width, Math.Min(MaxWidth, AllColumns + LeftPadding + RightPadding));
                }
            }
            else
            {
                Width = Math.Max(Width, MaxWidth);
            }
            if (OrigMaxHeight > 0f)
            {
                if (AllRows > 0f)
                {
                    Height = Math.Min(AllRows, (ParentWithSize.ParentWithHeight.ContentRect.Height - ParentWithSize.VertPadding) * OrigMaxHeight / 100f);
                }
                else
                {
                    Height = (ParentWithSize.ParentWithHeight.ContentRect.Height - ParentWithSize.VertPadding) * OrigMaxHeight / 100f;
                }
            }
            else if (OrigHeight > 0f)
            {
                Height = (ParentWithSize.ParentWithHeight.ContentRect.Height - ParentWithSize.VertPadding) * OrigHeight / 100f;
                Height = Math.Max(Height, AllRows + TopPadding + BottomPadding);
            }
            else if (AllRows >= 0f)
            {
                if (Doc.AllowSizing)
                {
                    Height = Math.Max(Height, AllRows + TopPadding + BottomPadding);
                }
                else
                {
                    Height = Math.Max(Height, Math.Min(MaxHeight, AllRows + TopPadding + BottomPadding));
                }
            }
            else
            {
                Height = Math.Max(Height, MaxHeight);
            }
        }

        /// <summary>
        /// Gives side-aligned children a common size. The first pass finds the tallest Left/Right
        /// child and the widest Top/Bottom child, skipping Fill children and those with a set
        /// percentage; Center children count on both axes. The second pass assigns those values,
        /// Fill children included, and Center children only grow. Example: Left children 30 and 50
        /// high both end at 50. The locals shadow the MaxWidth and MaxHeight fields, leaving those
        /// untouched.
        /// </summary>
        private void MatchContent()
        {
            float fMaxWidth = 0f;
            float fMaxHeight = 0f;
            for (int i = 0; i < Children.Count; i++)
            {
                Element element = Children[i];
                switch (element.Alignment)
                {
                    case Alignments.Left:
                    case Alignments.Right:
                        if (element.OrigHeight < 0f && element.PositionBy != Positioning.Fill)
                        {
                            fMaxHeight = Math.Max(fMaxHeight, element.Height);
                        }
                        break;
                    case Alignments.Top:
                    case Alignments.Bottom:
                        if (element.OrigWidth < 0f && element.PositionBy != Positioning.Fill)
                        {
                            fMaxWidth = Math.Max(fMaxWidth, element.Width);
                        }
                        break;
                    case Alignments.Center:
                        if (element.OrigWidth < 0f && element.PositionBy != Positioning.Fill)
                        {
                            fMaxWidth = Math.Max(fMaxWidth, element.Width);
                        }
                        if (element.OrigHeight < 0f && element.PositionBy != Positioning.Fill)
                        {
                            fMaxHeight = Math.Max(fMaxHeight, element.Height);
                        }
                        break;
                }
            }
            for (int i = 0; i < Children.Count; i++)
            {
                Element element = Children[i];
                switch (element.Alignment)
                {
                    case Alignments.Left:
                    case Alignments.Right:
                        if (element.OrigHeight < 0)
                        {
                            element.Height = fMaxHeight;
                        }
                        break;
                    case Alignments.Top:
                    case Alignments.Bottom:
                        if (element.OrigWidth < 0)
                        {
                            element.Width = fMaxWidth;
                        }
                        break;
                    case Alignments.Center:
                        if (element.OrigWidth < 0f)
                        {
                            element.Width = Math.Max(element.Width, fMaxWidth);
                        }
                        if (element.OrigHeight < 0f)
                        {
                            element.Height = Math.Max(element.Height, fMaxHeight);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Adds this box's outer size to the parent's offset on its side, so siblings sized later
        /// see less room in GetMaximums. The box's own offsets are then reset to zero: its children
        /// added to them while sizing, and PositionElement must start from an empty side.
        /// </summary>
        private void SetOffsets()
        {
            if (Parent != null)
            {
                switch (Alignment)
                {
                    case Alignments.Left:
                        Parent.LeftOffset += ElementRect.Width;
                        break;
                    case Alignments.Top:
                        Parent.TopOffset += ElementRect.Height;
                        break;
                    case Alignments.Right:
                        Parent.RightOffset += ElementRect.Width;
                        break;
                    case Alignments.Bottom:
                        Parent.BottomOffset += ElementRect.Height;
                        break;
                }
            }

            LeftOffset = 0f;
            TopOffset = 0f;
            RightOffset = 0f;
            BottomOffset = 0f;
        }

        /// <summary>
        /// Decides once per element whether it shows. The document's render options are asked
        /// first, and the conditional only when they pass. A hidden box gets zero size, empty text
        /// and no background, so its grid cells and parent offsets gain nothing from it.
        /// </summary>
        internal bool CheckRender()
        {
            if (!RenderElement)
            {
                return false;
            }
            RenderElement = Doc.CheckRenderOptions(this);
            if (RenderElement)
            {
                RenderElement = EvaluateConditional();
            }

            if (!RenderElement)
            {
                SkipRenderBackground = true;
                Height = 0f;
                Width = 0f;
                Text = string.Empty;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Places the box against the parent's content rectangle and advances the parent's offset
        /// for that side. Example: content X 10 and width 500 with a Right box 100 wide gives X =
        /// 10 + 500 - 100 = 410; the next Right box 50 wide then lands at 10 + 500 - 150 = 360.
        /// Center, VertCenter and HorizCenter read offsets but do not advance them. A root box
        /// without a parent keeps its X and Y.
        /// </summary>
        internal virtual void PositionElement(XGraphics xgr)
        {
            if (Parent != null)
            {
                switch (Alignment)
                {
                    case Alignments.Left:
                        X = Parent.LeftOffset + Parent.ContentRect.X;
                        Y = Parent.ContentRect.Y;
                        Parent.LeftOffset += ElementRect.Width;
                        break;
                    case Alignments.Top:
                        X = Parent.ContentRect.X;
                        Y = Parent.TopOffset + Parent.ContentRect.Y;
                        Parent.TopOffset += ElementRect.Height;
                        break;
                    case Alignments.Right:
                        X = Parent.ContentRect.X + Parent.ContentRect.Width - (Parent.RightOffset + ElementRect.Width);
                        Y = Parent.ContentRect.Y;
                        Parent.RightOffset += ElementRect.Width;
                        break;
                    case Alignments.Bottom:
                        X = Parent.ContentRect.X;
                        Y = Parent.ContentRect.Y + Parent.ContentRect.Height - (Parent.BottomOffset + ElementRect.Height);
                        Parent.BottomOffset += ElementRect.Height;
                        break;
                    case Alignments.Center:
                        X = Parent.ContentRect.X + (Parent.ContentRect.Width / 2) - (this.Width / 2);
                        Y = Parent.ContentRect.Y + (Parent.ContentRect.Height / 2) - (this.Height / 2);
                        break;
                    case Alignments.VertCenter:
                        X = Parent.LeftOffset + Parent.ContentRect.X;
                        Y = Parent.ContentRect.Y + (Parent.ContentRect.Height / 2) - (Height / 2);
                        break;
                    case Alignments.HorizCenter:
                        X = Parent.LeftOffset + Parent.ContentRect.X + (Parent.ContentRect.Width / 2) - (Width / 2);
                        Y = Parent.ContentRect.Y;
                        break;
                    // Floating boxes use percentages of the page's content size, or of the
                    // parent's when no PageElement is above it; e.g. content width 800 and OrigX
                    // 25 give X = 200.
                    case Alignments.Floating:
                        Element elemPage = GetPageElement(Parent);
                        if (elemPage == null)
                        {
                            elemPage = Parent;
                        }
                        X = elemPage.ContentRect.Width * OrigX / 100f;
                        Y = elemPage.ContentRect.Height * OrigY / 100f;
                        break;
                }
                if (Alignment != Alignments.Floating && Alignment != Alignments.Center)
                {
                    X += 0;
                    Y += 0;
                }
                // Every positioned element in a cover section is reported to Doc.SetContainsData.
                if (Section.IsCover)
                {
                    Doc.SetContainsData(this);
                }
            }
        }

        /// <summary>
        /// Draws nothing while the document is loading or when this box is hidden; a hidden box
        /// skips its whole subtree. The background goes first so children draw over it.
        /// </summary>
        internal virtual void Render(PdfSharp.Drawing.XGraphics xgr)
        {
            if (Doc.Loading) { return; }
            if (!RenderElement) { return; }
            RenderBackground(xgr);

            for (int i = 0; i < Children.Count; i++)
            {
                Element element = Children[i];
                element.Render(xgr);
            }
        }

        /// <summary>
        /// Scales both rectangles from layout to print units before drawing. The corner size is
        /// ScaleValue(40 / 2), truncated to an int: with portrait print width 425 it is 20 * 425 /
        /// 850 = 10. Nothing is drawn when the content rectangle has no positive width and height,
        /// as for boxes CheckRender zeroed or padding larger than the box.
        /// </summary>
        internal virtual void RenderBackground(PdfSharp.Drawing.XGraphics xgr)
        {
            if (SkipRenderBackground)
            {
                return;
            }
            RectangleF rc = new RectangleF(ScaleValue(ContentRect.Left), ScaleValue(ContentRect.Top), ScaleValue(ContentRect.Width), ScaleValue(ContentRect.Height));
            RectangleF rcOut = new RectangleF(ScaleValue(ElementRect.Left), ScaleValue(ElementRect.Top), ScaleValue(ElementRect.Width), ScaleValue(ElementRect.Height));
            int nDiam = 40;
            int nDiam2 = (int)ScaleValue(nDiam / 2);
            if (rc.Width > 0 && rc.Height > 0)
            {
                switch (BorderStyle)
                {
                    case BorderStyles.None:
                        break;
                    case BorderStyles.Radius:
                        xgr.DrawRoundedRectangle(XConvert.Pen(BackPen), XConvert.Brush(BackBrush), XConvert.Rect(rc), XConvert.Size(new Size(nDiam2, nDiam2)));
                        break;
                    case BorderStyles.Rectangle:
                        xgr.DrawRectangle(XConvert.Pen(BackPen), XConvert.Brush(BackBrush), XConvert.Rect(rc));
                        break;
                    case BorderStyles.InnerRadius:
                        xgr.DrawRoundedRectangle(XConvert.Pen(ForePen), XConvert.Brush(BackBrush), XConvert.Rect(rc), XConvert.Size(new Size(nDiam2, nDiam2)));
                        break;
                    case BorderStyles.InnerRectangle:
                        xgr.DrawRectangle(XConvert.Pen(ForePen), XConvert.Brush(BackBrush), XConvert.Rect(rc));
                        break;
                    case BorderStyles.OuterRadius:
                        xgr.DrawRoundedRectangle(XConvert.Pen(BackPen), XConvert.Brush(BackBrush), XConvert.Rect(rc), XConvert.Size(new Size(nDiam2, nDiam2)));
                        xgr.DrawRoundedRectangle(XConvert.Pen(ForePen), XConvert.Rect(rcOut), XConvert.Size(new Size(nDiam2, nDiam2)));
                        break;
                    case BorderStyles.OuterRectangle:
                        xgr.DrawRectangle(XConvert.Pen(BackPen), XConvert.Brush(BackBrush), XConvert.Rect(rc));
                        xgr.DrawRectangle(XConvert.Pen(ForePen), XConvert.Rect(rcOut));
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a new instance of this element's runtime type by name through reflection, which
        /// needs a public parameterless constructor, and copies the properties onto it. Doc, Font
        /// and Parent are copied as the same references, so a copied root still points at the
        /// original's parent. The colour setters build fresh pens and brushes for the copy. The
        /// grid lists and side offsets are not carried over, so the copy starts with empty grids
        /// and zero offsets.
        /// </summary>
        public Element Copy()
        {
            Element DrawInfoOut;
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            string typeName = this.GetType().ToString();
            DrawInfoOut = myAssembly.CreateInstance(typeName) as Element;

            DrawInfoOut.Alignment = Alignment;
            DrawInfoOut.AlignText = AlignText;
            DrawInfoOut.BackColor = BackColor;
            DrawInfoOut.BorderStyle = BorderStyle;
            DrawInfoOut.BottomPadding = BottomPadding;
            DrawInfoOut.Conditional = Conditional;
            DrawInfoOut.Column = Column;
            DrawInfoOut.DataIndex = DataIndex;
            DrawInfoOut.DataSource = DataSource;
            DrawInfoOut.Description = Description;
            DrawInfoOut.Direction = Direction;
            DrawInfoOut.Doc = Doc;
            DrawInfoOut.DynamicSizing = DynamicSizing;
            DrawInfoOut.FiberType = FiberType;
            DrawInfoOut.Field = Field;
            DrawInfoOut.FileName = FileName;
            DrawInfoOut.Font = Font;
            DrawInfoOut.ForeColor = ForeColor;
            DrawInfoOut.Format = Format;
            DrawInfoOut.Function = Function;
            DrawInfoOut.Height = Height;
            DrawInfoOut.HelpText = HelpText;
            DrawInfoOut.Index = Index;
            DrawInfoOut.LeftPadding = LeftPadding;
            DrawInfoOut.MaxHeight = MaxHeight;
            DrawInfoOut.MaxLength = MaxLength;
            DrawInfoOut.MaxWidth = MaxWidth;
            DrawInfoOut.Name = Name;
            DrawInfoOut.Order = Order;
            DrawInfoOut.OrigHeight = OrigHeight;
            DrawInfoOut.OrigMaxHeight = OrigMaxHeight;
            DrawInfoOut.OrigMaxWidth = OrigMaxWidth;
            DrawInfoOut.OrigWidth = OrigWidth;
            DrawInfoOut.OrigX = OrigX;
            DrawInfoOut.OrigY = OrigY;
            DrawInfoOut.Parameters = Parameters;
            DrawInfoOut.Parent = Parent;
            DrawInfoOut.PositionBy = PositionBy;
            DrawInfoOut.RenderElement = RenderElement;
            DrawInfoOut.RenderOption = RenderOption;
            DrawInfoOut.RequiredElement = RequiredElement;
            DrawInfoOut.ResizeElement = ResizeElement;
            DrawInfoOut.RightPadding = RightPadding;
            DrawInfoOut.Row = Row;
            foreach (PageSection.SectionTypes sectionType in Section.SectionType)
            {
                DrawInfoOut.Section.SectionType.Add(sectionType);
            }
            DrawInfoOut.ShowHighlighted = ShowHighlighted;
            DrawInfoOut.ShowPassFail = ShowPassFail;
            DrawInfoOut.SingleFiber = SingleFiber;
            DrawInfoOut.SkipRenderBackground = SkipRenderBackground;
            DrawInfoOut.Text = Text;
            DrawInfoOut.TopPadding = TopPadding;
            DrawInfoOut.Wavelength = Wavelength;
            DrawInfoOut.Width = Width;
            DrawInfoOut.Wrap = Wrap;
            DrawInfoOut.X = X;
            DrawInfoOut.X2 = X2;
            DrawInfoOut.Y = Y;
            DrawInfoOut.Y2 = Y2;
            // Copies state held by the subclasses; the checks are exclusive, so a type that
            // matched more than one test would receive only the first branch's properties.
            if (this is PageElement)
            {
                ((PageElement)DrawInfoOut).BaseIndex = ((PageElement)this).BaseIndex;
                ((PageElement)DrawInfoOut).PageSettings = ((PageElement)this).PageSettings;
            }
            else if (this is TraceGraph)
            {
                ((TraceGraph)DrawInfoOut).Overlay = ((TraceGraph)this).Overlay;
            }
            else if (this is TraceSummary)
            {
                ((TraceSummary)DrawInfoOut).OverlayTraces = ((TraceSummary)this).OverlayTraces;
            }
            else if (this is ImageElement)
            {
                ((ImageElement)DrawInfoOut).Image = ((ImageElement)this).Image;
                ((ImageElement)DrawInfoOut).Sizing = ((ImageElement)this).Sizing;
            }

            // Children are copied recursively and repointed at the new element, so the copied
            // subtree has its own Parent chain.
            for (int i = 0; i < Children.Count; i++)
            {
                Element element = Children[i].Copy();
                element.Parent = DrawInfoOut;
                DrawInfoOut.Children.Add(element);
            }
            return DrawInfoOut;
        }

        #region Properties
        public Alignments Alignment
        {
            get
            {
                return eAlignment;
            }
            set
            {
                eAlignment = value;
            }
        }

        public Alignments AlignText
        {
            get
            {
                return eAlignText;
            }
            set
            {
                eAlignText = value;
            }
        }

        /// <summary>
        /// Rebuilt whenever BackColor is set; used for the outline of Radius, Rectangle and the
        /// fill stage of the Outer styles.
        /// </summary>
        public Pen BackPen
        {
            get
            {
                return hBackPen;
            }
        }

        public Brush BackBrush
        {
            get
            {
                return hBackBrush;
            }
        }

        /// <summary>
        /// Each assignment creates a new brush and pen from the colour, so BackBrush and BackPen
        /// always match it.
        /// </summary>
        public Color BackColor
        {
            get
            {
                return hBackColor;
            }
            set
            {
                hBackColor = value;
                hBackBrush = new SolidBrush(value);
                hBackPen = new Pen(value);
            }
        }

        public BorderStyles BorderStyle
        {
            get
            {
                return eBStyle;
            }
            set
            {
                eBStyle = value;
            }
        }

        /// <summary>
        /// Returns the live list; AddChild and Copy append to it directly, and its order drives
        /// sizing, positioning and drawing.
        /// </summary>
        public List<Element> Children
        {
            get
            {
                return kids;
            }
        }

        /// <summary>
        /// Live list indexed by a child's Column; entries must exist before sizing writes into
        /// them.
        /// </summary>
        public List<float> ChildColumns
        {
            get
            {
                return lChildColumns;
            }
        }

        public int Column
        {
            get { return nColumn; }
            set { nColumn = value; }
        }

        public List<float> ChildRows
        {
            get
            {
                return lChildRows;
            }
        }

        public int Row
        {
            get { return nRow; }
            set { nRow = value; }
        }

        /// <summary>
        /// Syntax: terms joined by " AND " or " OR ", each either a dotted data reference with an
        /// operator and value or a bare keyword.
        /// </summary>
        public string Conditional
        {
            get
            {
                return sConditional;
            }
            set
            {
                sConditional = value;
            }
        }

        /// <summary>
        /// Overwritten on every child by SizeChildren, so a child's own value holds only until its
        /// parent sizes.
        /// </summary>
        public int DataIndex
        {
            get
            {
                return nDataIndex;
            }
            set
            {
                nDataIndex = value;
            }
        }

        public string DataSource
        {
            get
            {
                return sDataSource;
            }
            set
            {
                sDataSource = value;
            }
        }

        public string Direction
        {
            get { return sDirection; }
            set { sDirection = value; }
        }

        public string Field
        {
            get { return sField; }
            set { sField = value; }
        }

        /// <summary>
        /// Gets/Sets the wavelength of the trace used for this element.
        /// </summary>
        public string Wavelength
        {
            get { return sWavelength; }
            set { sWavelength = value; }
        }

        public string Description
        {
            get
            {
                return msDescription;
            }
            set
            {
                msDescription = value;
            }
        }

        /// <summary>
        /// The first read without a set value walks up the parents to the first with a document and
        /// caches it here, so later changes higher in the tree are not seen. The walk needs some
        /// ancestor with a document.
        /// </summary>
        public Document Doc
        {
            set
            {
                pDoc = value;
            }
            get
            {
                if (pDoc == null)
                {
                    Element pParent = this.Parent;
                    while (pParent != null && pParent.Doc == null)
                    {
                        pParent = pParent.Parent;
                    }
                    pDoc = pParent.Doc;
                }
                return pDoc;
            }
        }

        public bool DynamicSizing
        {
            get
            {
                return bDynamicSizing;
            }
            set
            {
                bDynamicSizing = value;
            }
        }

        public string FiberType
        {
            get { return sFiberType; }
            set { sFiberType = value; }
        }

        public string FileName
        {
            get { return sFileName; }
            set { sFileName = value; }
        }

        public XFont Font
        {
            set
            {
                xFont = value;
            }
            get
            {
                return xFont;
            }
        }

        /// <summary>
        /// Rebuilt whenever ForeColor is set; draws the outlines of the Inner and Outer border
        /// styles.
        /// </summary>
        public Pen ForePen
        {
            get
            {
                return hPen;
            }
        }

        public Brush ForeBrush
        {
            get
            {
                return hBrush;
            }
        }

        /// <summary>
        /// Each assignment creates a new pen and brush, keeping ForePen and ForeBrush in step with
        /// the colour.
        /// </summary>
        public Color ForeColor
        {
            get
            {
                return hForeColor;
            }
            set
            {
                hForeColor = value;
                hPen = new Pen(value);
                hBrush = new SolidBrush(value);
            }
        }

        public string Format
        {
            get
            {
                return sFormat;
            }
            set
            {
                sFormat = value;
            }
        }

        public string Function
        {
            get
            {
                return sFunction;
            }
            set
            {
                sFunction = value;
            }
        }

        /// <summary>
        /// -1 means unset; CheckRender sets 0 for hidden boxes and MatchContent may overwrite it
        /// with a sibling's size.
        /// </summary>
        public float Height
        {
            get
            {
                return fHeight;
            }
            set
            {
                fHeight = value;
            }
        }

        public string HelpText
        {
            get
            {
                return msHelpText;
            }
            set
            {
                msHelpText = value;
            }
        }

        public int Index
        {
            get
            {
                return nIndex;
            }
            set
            {
                nIndex = value;
            }
        }

        /// <summary>
        /// -1 until GetMaximums fills it; GetDynamicContentSize caps the height by it when the
        /// document does not allow sizing.
        /// </summary>
        public float MaxHeight
        {
            get
            {
                return fMaxHeight;
            }
            set
            {
                fMaxHeight = value;
            }
        }

        public int MaxLength
        {
            get
            { return mnMaxLength; }
            set { mnMaxLength = value; }
        }

        public float MaxWidth
        {
            get
            {
                return fMaxWidth;
            }
            set
            {
                fMaxWidth = value;
            }
        }

        public string Name
        {
            get
            {
                return sName;
            }
            set
            {
                sName = value;
            }
        }

        /// <summary>
        /// Grows as Left-aligned children are sized and again as they are positioned; SetOffsets
        /// resets it to zero between the two.
        /// </summary>
        public float LeftOffset
        {
            get
            {
                return fLeftOffset;
            }
            set
            {
                fLeftOffset = value;
            }
        }

        public float TopOffset
        {
            get
            {
                return fTopOffset;
            }
            set
            {
                fTopOffset = value;
            }
        }

        public float RightOffset
        {
            get
            {
                return fRightOffset;
            }
            set
            {
                fRightOffset = value;
            }
        }

        public float BottomOffset
        {
            get
            {
                return fBottomOffset;
            }
            set
            {
                fBottomOffset = value;
            }
        }

        public int Order
        {
            get { return nOrder; }
            set { nOrder = value; }
        }

        /// <summary>
        /// Percentage height for Percentage and Content positioning; a negative value also lets
        /// MatchContent set the height.
        /// </summary>
        public float OrigHeight
        {
            get { return fOrigHeight; }
            set { fOrigHeight = value; }
        }

        public float OrigWidth
        {
            get { return fOrigWidth; }
            set { fOrigWidth = value; }
        }

        public float OrigMaxHeight
        {
            get { return fOrigMaxHeight; }
            set { fOrigMaxHeight = value; }
        }

        public float OrigMaxWidth
        {
            get { return fOrigMaxWidth; }
            set { fOrigMaxWidth = value; }
        }

        /// <summary>
        /// Percentage of the page content width used by Floating placement; OrigY does the same for
        /// height.
        /// </summary>
        public float OrigX
        {
            get { return fOrigX; }
            set { fOrigX = value; }
        }

        public float OrigY
        {
            get { return fOrigY; }
            set { fOrigY = value; }
        }

        /// <summary>
        /// Subtracted in ContentRect, so padding shrinks the area children are laid out in without
        /// changing the outer size.
        /// </summary>
        public float LeftPadding
        {
            get
            {
                return fLeftPadding;
            }
            set
            {
                fLeftPadding = value;
            }
        }

        public float TopPadding
        {
            get
            {
                return fTopPadding;
            }
            set
            {
                fTopPadding = value;
            }
        }

        public float RightPadding
        {
            get
            {
                return fRightPadding;
            }
            set
            {
                fRightPadding = value;
            }
        }

        public float BottomPadding
        {
            get
            {
                return fBottomPadding;
            }
            set
            {
                fBottomPadding = value;
            }
        }

        public string Parameters
        {
            get
            {
                return sParameters;
            }
            set
            {
                sParameters = value;
            }
        }

        public Element Parent
        {
            get
            {
                return pParent;
            }
            set
            {
                pParent = value;
            }
        }

        public Positioning PositionBy
        {
            get
            {
                return ePosition;
            }
            set
            {
                ePosition = value;
            }
        }

        /// <summary>
        /// Inner rectangle after padding. Example: X 10, Width 200, paddings 5 and 15 give X 15 and
        /// width 180. It can come out negative when padding exceeds the size.
        /// </summary>
        public RectangleF ContentRect
        {
            get
            {
                return new RectangleF(X + LeftPadding, Y + TopPadding, Width - (LeftPadding + RightPadding), Height - (TopPadding + BottomPadding));
            }
        }

        /// <summary>
        /// Outer rectangle; SetOffsets and PositionElement use its size to claim room along the
        /// parent's sides.
        /// </summary>
        public RectangleF ElementRect
        {
            get
            {
                return new RectangleF(X, Y, Width, Height);
            }
        }

        /// <summary>
        /// Once CheckRender stores false here, later checks and Render skip the box and its
        /// subtree.
        /// </summary>
        public bool RenderElement
        {
            get
            {
                return bRenderElement;
            }
            set
            {
                bRenderElement = value;
            }
        }

        public RenderOptions RenderOption
        {
            get
            {
                return eRenderOptions;
            }
            set
            {
                eRenderOptions = value;
            }
        }

        public bool RequiredElement
        {
            get
            {
                return bRequiredElement;
            }
            set
            {
                bRequiredElement = value;
            }
        }

        public bool ResizeElement
        {
            get
            {
                return bResizeElement;
            }
            set
            {
                bResizeElement = value;
            }
        }

        /// <summary>
        /// Read-only; callers add section types to the returned object, which ContainsSectionType
        /// and cover handling read.
        /// </summary>
        public PageSection Section
        {
            get
            {
                return eSection;
            }
        }

        public bool ShowHighlighted
        {
            get
            {
                return bShowHighlighted;
            }
            set
            {
                bShowHighlighted = value;
            }
        }

        public bool ShowPassFail
        {
            get
            {
                return bShowPassFail;
            }
            set
            {
                bShowPassFail = value;
            }
        }

        public bool SingleFiber
        {
            get
            {
                return mbSingleFiber;
            }
            set
            {
                mbSingleFiber = value;
            }
        }

        public bool SkipRenderBackground
        {
            get
            {
                return bSkipRenderBackground;
            }
            set
            {
                bSkipRenderBackground = value;
            }
        }

        /// <summary>
        /// Cleared by CheckRender when the box is hidden.
        /// </summary>
        public string Text
        {
            get
            {
                return sText;
            }
            set
            {
                sText = value;
            }
        }

        public float Width
        {
            get
            {
                return fWidth;
            }
            set
            {
                fWidth = value;
            }
        }

        public bool Wrap
        {
            get
            {
                return bWrap;
            }
            set
            {
                bWrap = value;
            }
        }

        public float X
        {
            get
            {
                return fX;
            }
            set
            {
                fX = value;
            }
        }

        public float X2
        {
            get
            {
                return fX2;
            }
            set
            {
                fX2 = value;
            }
        }

        public float Y
        {
            get
            {
                return fY;
            }
            set
            {
                fY = value;
            }
        }

        public float Y2
        {
            get
            {
                return fY2;
            }
            set
            {
                fY2 = value;
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the four drawing objects held at the time of the call; child elements are not
        /// disposed here.
        /// </summary>
        public void Dispose()
        {
            if (hBackBrush != null)
            {
                hBackBrush.Dispose();
            }
            if (hBackPen != null)
            {
                hBackPen.Dispose();
            }
            if (hPen != null)
            {
                hPen.Dispose();
            }
            if (hBrush != null)
            {
                hBrush.Dispose();
            }
        }

        #endregion
    }
}
