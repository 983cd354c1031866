    /*
     * Defines a tree of layout elements that size, position and paint themselves onto a PdfSharp
     * XGraphics surface. Each node holds style (colors with matching pens and brushes, font,
     * border), geometry (X, Y, Width, Height, padding, edge offsets), grid tracks (ChildRows,
     * ChildColumns) and data-binding strings used by EvaluateConditional. SizeElement recurses
     * through the children and adds each one's outer size to the parent's edge offsets, so
     * siblings sized later see the space taken by earlier ones. It then clears its own offsets, so
     * PositionElement starts from zero and consumes the offsets again as it places siblings edge
     * by edge. Render paints the background and then the children, and Copy clones a subtree by
     * reflection.
     */
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using PdfSharp.Drawing;
    using PdfSharp.Pdf;

    namespace Elements
    {
        /// <summary>
        /// Basic page rendering element object;
        /// </summary>
        public class Element : IElementClonable
        {
            /// <summary>
            /// Default background color; the BackColor setter keeps this, BackBrush and BackPen in
            /// step, so set colors only through that property.
            /// </summary>
            Color hBackColor = Color.White;
            public Alignments Alignment
            {
                get { return eAlignment; }
                set { eAlignment = value; }
            }
            Alignments eAlignment = Alignments.Left;
            public Alignments AlignText
            {
                get { return eAlignText; }
                set { eAlignText = value; }
            }
            Alignments eAlignText = Alignments.Left;
            public Brush BackBrush
            {
                get { return hBackBrush; }
            }
            Brush hBackBrush = Brushes.White;
            public Color BackColor
            {
                get { return hBackColor; }
                // A new pen and brush are built on every assignment, so BackPen and BackBrush
                // always match the last color set.
                set { hBackColor = value; hBackBrush = new SolidBrush(value); hBackPen = new Pen(value); }
            }
            public Pen BackPen
            {
                get { return hBackPen; }
            }
            Pen hBackPen = Pens.White;
            public BorderStyles BorderStyle { get { return eBStyle; } set { eBStyle = value; } }
            /// <summary>
            /// Defaults to rounded borders, so RenderBackground draws a rounded fill unless another
            /// style is chosen.
            /// </summary>
            BorderStyles eBStyle = BorderStyles.Radius;
            public List<Element> Children
            {
                get { return kids; }
            }
            List<Element> kids = new List<Element>();
            public List<float> ChildColumns
            {
                get { return lChildColumns; }
            }
            /// <summary>
            /// Per-column widths of this element's grid, indexed by a child's Column; the sizing
            /// passes only raise entries and never add them, so the list must be filled before
            /// sizing.
            /// </summary>
            List<float> lChildColumns = new List<float>();
            public int Column
            {
                get { return nColumn; }
                set { nColumn = value; }
            }
            /// <summary>
            /// -1 means the child is in no grid column; SizeElement skips such children when it
            /// updates ChildColumns.
            /// </summary>
            int nColumn = -1;
            public List<float> ChildRows
            {
                get { return lChildRows; }
            }
            /// <summary>
            /// Per-row heights of this element's grid, indexed by a child's Row, kept the same way
            /// as ChildColumns.
            /// </summary>
            List<float> lChildRows = new List<float>();
            public int Row
            {
                get { return nRow; }
                set { nRow = value; }
            }
            int nRow = -1;
            public string Conditional
            {
                get { return sConditional; }
                set { sConditional = value; }
            }
            /// <summary>
            /// Comparison text such as "Source.Field=value" or "Source.Field.Length&gt;3", read by
            /// EvaluateConditional; empty means always true.
            /// </summary>
            string sConditional = "";
            public int DataIndex
            {
                get { return nDataIndex; }
                set { nDataIndex = value; }
            }
            /// <summary>
            /// Record index passed to data queries; SizeElement copies it down to every child
            /// before sizing that child.
            /// </summary>
            int nDataIndex = -1;
            public string DataSource
            {
                get { return sDataSource; }
                set { sDataSource = value; }
            }
            string sDataSource = "";
            public string Direction
            {
                get { return sDirection; }
                set { sDirection = value; }
            }
            string sDirection = "";
            public string Field
            {
                get { return sField; }
                set { sField = value; }
            }
            string sField = "";
            public string Wavelength
            {
                get { return sWavelength; }
                set { sWavelength = value; }
            }
            string sWavelength = "";
            public Document Doc
            {
                get
                {
                    if (pDoc == null)
                    {
                        Element el = Parent;
                        while (el != null)
                        {
                            if (el is Document)
                                break;
                            el = el.Parent;
                        }
                        pDoc = (Document)el;
                    }
                    return pDoc;
                }
                set { pDoc = value; }
            }
            Document pDoc = null;
            public bool DynamicSizing
            {
                get { return bDynamicSizing; }
                set { bDynamicSizing = value; }
            }
            /// <summary>
            /// When true the element grows to fit its children; SizeElement turns it on for Content
            /// positioning and hands it only to children that have children of their own.
            /// </summary>
            bool bDynamicSizing = false;
            public string FileName
            {
                get { return sFileName; }
                set { sFileName = value; }
            }
            string sFileName = "";
            XPdfFontOptions pdfOptions;
            public XFont Font
            {
                get { return xFont; }
                set { xFont = value; }
            }
            XFont xFont;
            public FontStyle FontStyle
            {
                get { return xStyle; }
                set { xStyle = value; }
            }
            /// <summary>
            /// A default FontStyle is the zero value, which is FontStyle.Regular.
            /// </summary>
            FontStyle xStyle = new FontStyle();
            public Pen ForePen
            {
                get { return hPen; }
            }
            public Brush ForeBrush
            {
                get { return hBrush; }
            }
            public Color ForeColor
            {
                get { return hForeColor; }
                // As with BackColor, the pen and brush are rebuilt so ForePen and ForeBrush match
                // the fore color.
                set { hForeColor = value; hPen = new Pen(value); hBrush = new SolidBrush(value); }
            }
            Color hForeColor = Color.Black;
            Pen hPen = Pens.Black;
            Brush hBrush = Brushes.Black;
            public string Format
            {
                get { return sFormat; }
                set { sFormat = value; }
            }
            string sFormat = "";
            public string Function
            {
                get { return sFunction; }
                set { sFunction = value; }
            }
            string sFunction = "";
            public float Height
            {
                get { return nHeight; }
                set { nHeight = value; }
            }
            /// <summary>
            /// -1 marks an unset size; Automatic sizing only fills in Width and Height when both
            /// are still negative.
            /// </summary>
            float nHeight = -1f;
            public int Index
            {
                get { return nIndex; }
                set { nIndex = value; }
            }
            int nIndex = 0;
            public int MaxHeight
            {
                get { return nMaxHeight; }
                set { nMaxHeight = value; }
            }
            /// <summary>
            /// Read as a percentage of the parent's content height, used to cap Height for Top and
            /// Bottom alignment under Content positioning.
            /// </summary>
            int nMaxHeight = -1;
            public int MaxWidth
            {
                get { return nMaxWidth; }
                set { nMaxWidth = value; }
            }
            int nMaxWidth = -1;
            public float LeftOffset
            {
                get { return nLeftOffset; }
                set { nLeftOffset = value; }
            }
            /// <summary>
            /// The four offsets count the space already taken along each edge by children;
            /// SizeElement builds them up and then clears them, and PositionElement builds them up
            /// again.
            /// </summary>
            float nLeftOffset = 0;
            public float TopOffset
            {
                get { return nTopOffset; }
                set { nTopOffset = value; }
            }
            float nTopOffset = 0;
            public float RightOffset
            {
                get { return nRightOffset; }
                set { nRightOffset = value; }
            }
            float nRightOffset = 0;
            public float BottomOffset
            {
                get { return nBottomOffset; }
                set { nBottomOffset = value; }
            }
            float nBottomOffset = 0;
            public int Order
            {
                get { return nOrder; }
                set { nOrder = value; }
            }
            /// <summary>
            /// int.MaxValue as the default puts elements with no set Order after any that have one
            /// when sorted by Order.
            /// </summary>
            int nOrder = int.MaxValue;
            public float OrigHeight
            {
                get { return nOrigHeight; }
                set { nOrigHeight = value; }
            }
            /// <summary>
            /// Read as a percentage of the parent's content size by Percentage and Content sizing;
            /// negative means not given and lets dynamic sizing take the size from the children.
            /// </summary>
            float nOrigHeight = -1f;
            public float OrigWidth
            {
                get { return nOrigWidth; }
                set { nOrigWidth = value; }
            }
            float nOrigWidth = -1f;
            public float LeftPadding
            {
                get { return nLeftPadding; }
                set { nLeftPadding = value; }
            }
            float nLeftPadding = 0;
            public float TopPadding
            {
                get { return nTopPadding; }
                set { nTopPadding = value; }
            }
            float nTopPadding = 0;
            public float RightPadding
            {
                get { return nRightPadding; }
                set { nRightPadding = value; }
            }
            float nRightPadding = 0;
            public float BottomPadding
            {
                get { return nBottomPadding; }
                set { nBottomPadding = value; }
            }
            float nBottomPadding = 0;
            public Element Parent
            {
                get { return pParent; }
                set { pParent = value; }
            }
            Element pParent = null;
            public Positioning PositionBy
            {
                get { return ePosition; }
                set { ePosition = value; }
            }
            Positioning ePosition = Positioning.Automatic;
            /// <summary>
            /// The inner box that holds content; X and Y point at its top-left corner after
            /// PositionElement has added the padding.
            /// </summary>
            public RectangleF ContentRect
            {
                get { return new RectangleF(X, Y, Width, Height); }
            }
            public RectangleF ElementRect
            {
                // The outer box, which includes padding. Example: X=20, Y=30, Width=100, Height=50
                // with padding 5 on every side gives (15, 25, 110, 60).
                get { return new RectangleF(X - LeftPadding, Y - TopPadding, Width + (LeftPadding + RightPadding), Height + (TopPadding + BottomPadding)); }
            }
            public bool RenderElement
            {
                get { return bRenderElement; }
                set { bRenderElement = value; }
            }
            bool bRenderElement = true;
            public RenderOptions RenderOption
            {
                get { return eRenderOptions; }
                set { eRenderOptions = value; }
            }
            RenderOptions eRenderOptions = RenderOptions.Normal;
            public bool RequiredElement
            {
                get { return bRequiredElement; }
                set { bRequiredElement = value; }
            }
            bool bRequiredElement = true;
            public bool ResizeElement
            {
                get { return bResizeElement; }
                set { bResizeElement = value; }
            }
            bool bResizeElement = true;
            public bool ShowHighlighted
            {
                get { return bShowHighlighted; }
                set { bShowHighlighted = value; }
            }
            bool bShowHighlighted = false;
            public bool SkipRenderBackground
            {
                get { return bSkipRenderBackground; }
                set { bSkipRenderBackground = value; }
            }
            bool bSkipRenderBackground = false;
            public string Text
            {
                get { return sText; }
                set { sText = value; }
            }
            string sText = "";
            public float Width
            {
                get { return nWidth; }
                set { nWidth = value; }
            }
            float nWidth = -1f;
            public bool Wrap
            {
                get { return bWrap; }
                set { bWrap = value; }
            }
            bool bWrap = true;
            public float X
            {
                get { return nX; }
                set { nX = value; }
            }
            float nX = -1f;
            public float Y
            {
                get { return nY; }
                set { nY = value; }
            }
            float nY = -1f;
            public Element()
            {
                // Every element starts with 10-point regular Arial using Unicode encoding, so
                // subclasses only have to set a font when they need a different one.
                pdfOptions = new XPdfFontOptions(PdfFontEncoding.Unicode);
                xFont = new XFont("Arial", 10, XFontStyle.Regular, pdfOptions);
            }

            /// <summary>
            /// Creates a child by type name in the Elements namespace, for example "Table" creates
            /// Elements.Table, and links it both ways.
            /// </summary>
            internal Element AddChild(string sType)
            {
                Element ele;

                System.Reflection.Assembly thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                ele = thisAssembly.CreateInstance("Elements." + sType) as Element;
                // CreateInstance returns null for an unknown name and the cast gives null for a
                // type that is not an Element, so both cases fall back to a plain Element.
                if (ele == null)
                    ele = new Element();

                ele.Parent = this;
                Children.Add(ele);

                return ele;
            }

            public void AddElement(Element element)
            {
                // A null argument is ignored without error.
                if (element == null)
                    return;

                element.Parent = this;
                Children.Add(element);
            }

            /// <summary>
            /// Evaluate the Conditional to see if it is true or false.
            /// </summary>
            public bool EvaluateConditional()
            {
                // Starts true, so an empty Conditional, one with no operator, or one whose
                // operator is the first character counts as true.
                bool isTrue = true;

                char[] comparers = "!=><".ToCharArray();
                int operatorPos = Conditional.IndexOfAny(comparers);
                if (operatorPos > 0)
                {
                    string CompareA = Conditional.Substring(0, operatorPos);
                    // Takes every character of the run of !, =, > and <, so "!=", ">=" and "<="
                    // are read as two-character operators.
                    int i = operatorPos;
                    while (i < Conditional.Length && (Conditional[i] == '!' || Conditional[i] == '=' || Conditional[i] == '>' || Conditional[i] == '<'))
                        i++;
                    string Operator = Conditional.Substring(operatorPos, i - operatorPos);
                    string CompareB = Conditional.Substring(i);

                    string[] dataSource = CompareA.Split(".".ToCharArray());
                    string vA = "";
                    string vB = "";

                    // With a dotted left side the first part names the data source and the second
                    // the field, queried at this element's DataIndex. With no dot vA stays empty
                    // and is compared against the right side as it stands.
                    if (dataSource.Length > 1)
                    {
                        Data pData = new Data();
                        pData.Doc = Doc;
                        pData.DataIndex = DataIndex;
                        pData.DataSource = dataSource[0];
                        pData.Field = dataSource[1];
                        vA = pData.QueryDataSource();
                    }
                    // A third dotted part picks a mode: "Length" compares the length of the
                    // queried value, "count" leaves the result true, and anything else means a
                    // plain comparison.
                    if (dataSource.Length > 2)
                        vB = dataSource[2];

                    switch (vB.ToLower())
                    {
                        case "count":
                            break;
                        case "length":
                            // Example: "Fiber.Name.Length>3" queries Fiber.Name, and a value
                            // "ABCD" gives Evaluate(4, ">", 3), which is true. A right side that
                            // is not an integer makes Convert.ToInt32 throw a FormatException.
                            isTrue = Evaluate(vA.Length, Operator, Convert.ToInt32(CompareB));
                            break;
                        default:
                            // Both sides are lower-cased first, so "Route.Type=Aerial" also
                            // matches a stored "AERIAL".
                            isTrue = Evaluate(vA.ToLower(), Operator, CompareB.ToLower());
                            break;
                    }
                }

                return isTrue;
            }

            /// <summary>
            /// String comparison by operator name; any operator without a case, including "&gt;"
            /// and "&lt;", gives false.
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
                        return sString1.StartsWith(sString2);
                    case "EndsWith":
                        return sString1.EndsWith(sString2);
                    case "Contains":
                        return sString1.Contains(sString2);
                }

                return false;
            }

            /// <summary>
            /// Integer comparison by operator; an operator without a case gives false and does not
            /// throw.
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
                    case "<":
                        return (nValue1 < nValue2);
                    case ">=":
                        return (nValue1 >= nValue2);
                    case "<=":
                        return (nValue1 <= nValue2);
                }

                return false;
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
                string[] sArr = sPadding.Split(",".ToCharArray());
                if (sArr.Length == 4)
                {
                    LeftPadding = (float)Convert.ToDouble(sArr[0]);
                    TopPadding = (float)Convert.ToDouble(sArr[1]);
                    RightPadding = (float)Convert.ToDouble(sArr[2]);
                    BottomPadding = (float)Convert.ToDouble(sArr[3]);
                }
            }

            /// <summary>
            /// A simpler grid pass: sizes each child recursively, then raises that child's row and
            /// column track to its content size (without padding).
            /// </summary>
            public void SizeElements(XGraphics xgr)
            {
                for (int i = 0; i < Children.Count; i++)
                {
                    Children[i].SizeElements(xgr);
                    // Indexes the tracks with the child's Row and Column as they are, so every
                    // child must hold valid indices and the tracks must already be long enough.
                    // The default -1 throws ArgumentOutOfRangeException.
                    ChildRows[Children[i].Row] = Math.Max(ChildRows[Children[i].Row], Children[i].Height);
                    ChildColumns[Children[i].Column] = Math.Max(ChildColumns[Children[i].Column], Children[i].Width);
                }
                // Only an unset or zero size is taken from the track sums. Example: columns [40,
                // 60] give Width 100.
                if (Width <= 0)
                {
                    Width = 0;
                    for (int i = 0; i < ChildColumns.Count; i++)
                        Width += ChildColumns[i];
                }
                if (Height <= 0)
                {
                    Height = 0;
                    for (int i = 0; i < ChildRows.Count; i++)
                        Height += ChildRows[i];
                }
            }

            /// <summary>
            /// Resolves this element's size from its PositionBy mode and its parent, sizes the
            /// children, grows to fit them if dynamic, and then reports its outer size into the
            /// parent's edge offset. The parent must be set except for Absolute, since the other
            /// modes read Parent.
            /// </summary>
            internal virtual void SizeElement(XGraphics xgr)
            {
                switch (PositionBy)
                {
                    case Positioning.Automatic:
                        // Only an element with neither size set fills the whole parent content
                        // area. It then skips its own background, as it would just cover the
                        // parent.
                        if (Width < 0 && Height < 0)
                        {
                            SkipRenderBackground = true;
                            Width = Parent.ContentRect.Width;
                            Height = Parent.ContentRect.Height;
                        }
                        break;
                    case Positioning.Percentage:
                        if (Parent.ContentRect.Width > 0)
                        {
                            // Example: parent content width 400 and OrigWidth 25 give Width 100.
                            // With no percentage the full parent width is taken. A parent
                            // dimension of zero or less leaves that dimension unchanged.
                            if (OrigWidth > 0)
                                Width = (Parent.ContentRect.Width * OrigWidth) / 100;
                            else
                                Width = Parent.ContentRect.Width;
                        }
                        if (Parent.ContentRect.Height > 0)
                        {
                            if (OrigHeight > 0)
                                Height = (Parent.ContentRect.Height * OrigHeight) / 100;
                            else
                                Height = Parent.ContentRect.Height;
                        }
                        break;
                    case Positioning.Fill:
                        if (Parent.ContentRect.Width > 0 && Parent.ContentRect.Height > 0)
                        {
                            switch (Alignment)
                            {
                                case Alignments.Left:
                                    // Takes only the width still free after earlier siblings
                                    // recorded their space in the parent's offsets. Example:
                                    // parent width 500 with a 120-wide left sibling gives 380.
                                    // Children listed before the filler must therefore be sized
                                    // first, and alignments other than Left and Top keep the
                                    // current size.
                                    Width = Parent.ContentRect.Width - Parent.RightOffset - Parent.LeftOffset;
                                    Height = Parent.ContentRect.Height;
                                    break;
                                case Alignments.Top:
                                    Width = Parent.ContentRect.Width;
                                    Height = Parent.ContentRect.Height - Parent.BottomOffset - Parent.TopOffset;
                                    break;
                            }
                        }
                        break;
                    case Positioning.Content:
                        DynamicSizing = true;
                        // ResizeElement works as a one-shot flag: the first Content pass clears
                        // both sizes to -1 so they are rebuilt from the children, and later passes
                        // keep the size already found.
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
                                Height = Parent.Height;
                                // Side-docked content spans the parent's full height, and its
                                // width is an OrigWidth percentage only when one is given.
                                if (OrigWidth > 0)
                                {
                                    Width = (Parent.ContentRect.Width * OrigWidth) / 100;
                                }
                                break;
                            case Alignments.Top:
                            case Alignments.Bottom:
                                Width = Parent.Width;
                                if (OrigHeight > 0)
                                {
                                    // The height is raised to at least OrigHeight percent of the
                                    // parent and then capped at MaxHeight percent. Example: parent
                                    // 600, OrigHeight 10, MaxHeight 50 keep Height between 60 and
                                    // 300.
                                    Height = Math.Max(Height, (Parent.ContentRect.Height * OrigHeight) / 100);
                                }
                                if (MaxHeight > 0)
                                {
                                    Height = Math.Min(Height, (Parent.ContentRect.Height * MaxHeight) / 100);
                                }
                                break;
                        }
                        break;
                    case Positioning.Absolute:
                    default:
                        break;

                }

                // Turns the outer size found above into the content size. Example: Width 200 with
                // left and right padding 10 each becomes 180. Absolute elements keep their sizes
                // exactly as given.
                if (PositionBy != Positioning.Absolute)
                {
                    if (Width > 0)
                        Width -= LeftPadding + RightPadding;
                    if (Height > 0)
                        Height -= TopPadding + BottomPadding;
                }

                for (int i = 0; i < Children.Count; i++)
                {
                    Element element = Children[i];
                    element.DataIndex = DataIndex;
                    // A child inherits dynamic sizing only if it has children of its own to
                    // measure. Leaf children keep fixed sizes.
                    element.DynamicSizing = (DynamicSizing && element.Children.Count > 0);
                    element.SizeElement(xgr);
                    // A dynamic parent grows to cover each child as it is sized, so it ends at
                    // least as large as its largest child.
                    if (element.Parent.DynamicSizing)
                    {
                        element.Parent.Width = Math.Max(element.Parent.Width, element.Width);
                        element.Parent.Height = Math.Max(element.Parent.Height, element.Height);
                    }
                    // Tracks record the child's outer size, content plus padding, so grid sums
                    // below include padding. Children with Row or Column -1, or beyond the track
                    // lists, are skipped here.
                    if (element.Column >= 0 && ChildColumns.Count > element.Column)
                        ChildColumns[element.Column] = Math.Max(ChildColumns[element.Column], element.Width + element.LeftPadding + element.RightPadding);
                    if (element.Row >= 0 && ChildRows.Count > element.Row)
                        ChildRows[element.Row] = Math.Max(ChildRows[element.Row], element.Height + element.TopPadding + element.BottomPadding);
                }

                if (DynamicSizing)
                    if (this is Table || this is Column)
                    {
                        if (OrigWidth < 0 || PositionBy == Positioning.Content)
                            if (ChildColumns.Count > 0)
                            {
                                Width = 0;
                                for (int i = 0; i < ChildColumns.Count; i++)
                                    Width += ChildColumns[i];
                            }
                        if (OrigHeight < 0 || PositionBy == Positioning.Content)
                            if (ChildRows.Count > 0)
                            {
                                Height = 0;
                                for (int i = 0; i < ChildRows.Count; i++)
                                    Height += ChildRows[i];
                            }
                    }
                    else
                    {
                        if (OrigWidth < 0 || PositionBy == Positioning.Content)
                            if (ChildColumns.Count > 0)
                            {
                                float nWidth = 0;
                                for (int i = 0; i < ChildColumns.Count; i++)
                                    nWidth += ChildColumns[i];
                                Width = Math.Max(Width, nWidth);
                            }
                        if (OrigHeight < 0 || PositionBy == Positioning.Content)
                            if (ChildRows.Count > 0)
                            {
                                float nHeight = 0;
                                for (int i = 0; i < ChildRows.Count; i++)
                                    nHeight += ChildRows[i];
                                Height = Math.Max(Height, nHeight);
                            }
                    }

                // Adds this element's outer size to the parent's offset on the side it docks to,
                // which is how a later Fill sibling learns how much space is left. Centered
                // alignments take no edge space.
                if (Parent != null)
                    switch (Alignment)
                    {
                        case Alignments.Left:
                            Parent.LeftOffset += ElementRect.Width;
                            break;
                        case Alignments.Right:
                            Parent.RightOffset += ElementRect.Width;
                            break;
                        case Alignments.Bottom:
                            Parent.BottomOffset += ElementRect.Height;
                            break;
                        case Alignments.Top:
                            Parent.TopOffset += ElementRect.Height;
                            break;
                        case Alignments.HorizCenter:
                        case Alignments.VertCenter:
                        default:
                            break;
                    }

                // Clears the offsets built up by this element's own children, so PositionElement
                // can use them again from zero to place those children.
                LeftOffset = 0;
                TopOffset = 0;
                RightOffset = 0;
                BottomOffset = 0;
            }

            /// <summary>
            /// Sets X and Y to this element's content origin inside the parent, and advances the
            /// parent's offset for edge alignments so the next sibling is placed after this one.
            /// Call it for siblings in the order they should stack, after sizing has reset the
            /// parent's offsets.
            /// </summary>
            internal virtual void PositionElement(XGraphics xgr)
            {
                if (Parent != null)
                {
                    float ChildColumnWidth;
                    float ChildRowHeight;
                    switch (Alignment)
                    {
                        case Alignments.Left:
                            // Example: parent content X=10 and LeftOffset 0, child Width 100 with
                            // padding 5 and 5: X becomes 10 and LeftOffset 110, so the next
                            // left-docked sibling starts at 120.
                            X = Parent.LeftOffset + Parent.ContentRect.X;
                            Y = Parent.ContentRect.Y;
                            Parent.LeftOffset += (Width + (LeftPadding + RightPadding));
                            break;
                        case Alignments.Right:
                            // Counts back from the parent's right content edge past the space
                            // already taken on the right and this element's outer width.
                            X = Parent.ContentRect.X + Parent.ContentRect.Width - (Parent.RightOffset + Width + LeftPadding + RightPadding);
                            Y = Parent.ContentRect.Y;
                            Parent.RightOffset += (Width + (LeftPadding + RightPadding));
                            break;
                        case Alignments.Bottom:
                            X = Parent.ContentRect.X;
                            // ElementRect.Height equals Height plus the vertical padding, so
                            // bottom docking stacks upward just as top docking stacks downward.
                            Y = Parent.ContentRect.Y + Parent.ContentRect.Height - (Parent.BottomOffset + ElementRect.Height);
                            Parent.BottomOffset += ElementRect.Height;
                            break;
                        case Alignments.Top:
                            X = Parent.ContentRect.X;
                            Y = Parent.TopOffset + Parent.ContentRect.Y;
                            Parent.TopOffset += (Height + (TopPadding + BottomPadding));
                            break;
                        case Alignments.Center:
                            // Centers on the grid's total size when the element has tracks, and on
                            // its own size otherwise. The horizontal position is still shifted by
                            // any space taken on the left.
                            ChildColumnWidth = Width;
                            if (ChildColumns.Count > 0)
                            {
                                ChildColumnWidth = 0;
                                for (int i = 0; i < ChildColumns.Count; i++)
                                    ChildColumnWidth += ChildColumns[i];
                            }
                            ChildRowHeight = Height;
                            if (ChildRows.Count > 0)
                            {
                                ChildRowHeight = 0;
                                for (int i = 0; i < ChildRows.Count; i++)
                                    ChildRowHeight += ChildRows[i];
                            }
                            X = Parent.LeftOffset + Parent.ContentRect.X + (Parent.ContentRect.Width / 2) - (ChildColumnWidth / 2);
                            Y = Parent.ContentRect.Y + (Parent.ContentRect.Height / 2) - (ChildRowHeight / 2);
                            break;
                        case Alignments.HorizCenter:
                            X = Parent.LeftOffset + Parent.ContentRect.X + (Parent.ContentRect.Width / 2) - (Width / 2);
                            Y = Parent.ContentRect.Y;
                            break;
                        case Alignments.VertCenter:
                            X = Parent.LeftOffset + Parent.ContentRect.X;
                            Y = Parent.ContentRect.Y + (Parent.ContentRect.Height / 2) - (Height / 2);
                            break;
                    }
                    // Moves from the outer corner to the content corner. This runs for every
                    // alignment, including those with no case above, which keep their old X and Y.
                    X += LeftPadding;
                    Y += TopPadding;
                }
            }
            internal virtual void Render(XGraphics xgr)
            {
                // A disabled element hides its whole subtree, since its children are only drawn
                // from here.
                if (RenderElement == false)
                    return;

                // The background is painted first so the children draw over it.
                RenderBackground(xgr);
                for (int j = 0; j < Children.Count; j++)
                {
                    Element element = Children[j];
                    element.Render(xgr);
                }
            }
            internal virtual void RenderBackground(XGraphics xgr)
            {
                if (SkipRenderBackground)
                    return;

                // Fixed radius value; the rounded corners use half of it, 20 by 20 units.
                int nRadius = 40;
                int nHeight = nRadius / 2;

                // Nothing is drawn unless the content box is larger than the padding on both axes,
                // so empty or collapsed elements leave no border marks.
                if (ContentRect.Width > (LeftPadding + RightPadding) && ContentRect.Height > (TopPadding + BottomPadding))
                    switch (BorderStyle)
                    {
                        case BorderStyles.None:
                            break;
                        case BorderStyles.Radius:
                            // Fills the content box with the back color and outlines it in the
                            // same color, with rounded corners.
                            xgr.DrawRoundedRectangle(BackPen, BackBrush, ContentRect, new Size(nHeight, nHeight));
                            break;
                        case BorderStyles.Rectangle:
                            // Fills and outlines the content box in the back color, then outlines
                            // the padded outer box in the fore color.
                            xgr.DrawRectangle(BackPen, BackBrush, ContentRect);
                            xgr.DrawRectangle(ForePen, ElementRect);
                            break;
                    }
            }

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
                None,
            }

            public enum BorderStyles
            {
                None,
                Radius,
                Rectangle,
            }

            /// <summary>
            /// Clones this element and its subtree by reflection, creating the same runtime type
            /// from this assembly.
            /// </summary>
            public Element Copy()
            {
                Element ele;

                System.Reflection.Assembly thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();

                string eleType = this.GetType().ToString();

                ele = thisAssembly.CreateInstance(eleType) as Element;
                System.Reflection.PropertyInfo[] prop = this.GetType().GetProperties();
                System.Reflection.PropertyInfo[] nprop = ele.GetType().GetProperties();

                // Both property arrays come from the same type, so index i refers to the same
                // property on each. Only writable properties are copied, so read-only ones such as
                // ChildRows and ChildColumns start empty in the copy. Values are assigned as they
                // are, so reference-typed values such as Font are shared, and the copy's Parent is
                // the original's parent.
                for (int i = 0; i < prop.Length; i++)
                {
                    System.Reflection.PropertyInfo Param = prop[i];
                    System.Reflection.PropertyInfo nParam = nprop[i];

                    object o = Param.GetValue(this, null);
                    if (Param.CanWrite)
                        nParam.SetValue(ele, o, null);
                }

                // Children are read-only and skipped above, so they are cloned here one by one and
                // relinked to the new parent.
                for (int i = 0; i < Children.Count; i++)
                {
                    Element child = Children[i].Copy();
                    child.Parent = ele;
                    ele.Children.Add(child);
                }

                return ele;
            }

            /// <summary>
            /// PositionBy modes read by SizeElement; Absolute keeps the given sizes and padding as
            /// they are.
            /// </summary>
            public enum Positioning
            {
                Automatic,
                Percentage,
                Relative,
                Fill,
                Content,
                Absolute,
            }

            /// <summary>
            /// Repeat and skip policies stored on each element through RenderOption; Render itself
            /// checks only RenderElement.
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
                SkipFirstPage,
            }
        }
    }
