/*
 * Lays out a grid of end-face photos, one cell per fibre, and splits the grid across pages when it
 * does not fit. SizeElement first builds a template copy of the branch from the page-level
 * ancestor down to this element. It then groups image files into ImageItem entries keyed by job,
 * route, cable and fibre, and sets the row count and height. PositionElement lays out rows from
 * StartRow until space runs out, sends the remaining rows to a copy of the template on a new page,
 * and trims EndRow. Render then draws only those rows.
 */
using System;
using System.Collections.Generic;
using PdfSharp.Drawing;
using System.Drawing;
using Jalvinor.TRM.TRMPreview.Properties;

namespace Jalvinor.TRM.TRMPreview
{
    class ImageSummary : Element
    {
        /// <summary>
        /// Grid shape from the last SizeElement call. Both stay 0 when no images are found, which
        /// makes PositionElement skip row layout.
        /// </summary>
        private int nRows, nCols;
        /// <summary>
        /// Height of one grid row: 120 for the photo when there is room for it, plus four text
        /// lines of the element's font.
        /// </summary>
        private float fRowHeight;
        /// <summary>
        /// Copy of the page-level branch holding only the path to this element, and each overflow
        /// page is built from a fresh copy of it. A non-null value also stops SizeElement from
        /// rebuilding it, which is how overflow copies keep pointing at the first one.
        /// </summary>
        private Element topLevelElement;
        /// <summary>
        /// Entries are sorted by ImageItem.Key, so the zero-padded fibre number sets the order of
        /// cells within one job, route and cable.
        /// </summary>
        SortedList<string, ImageItem> lImageItems = new SortedList<string, ImageItem>();
        /// <summary>
        /// Layout boxes for the rows placed on this page; entry 0 belongs to StartRow, not to grid
        /// row 0.
        /// </summary>
        List<Element> lRows = new List<Element>();

        /// <summary>
        /// Half-open range [StartRow, EndRow) of grid rows shown by this instance. A value of -1
        /// means unset, and SizeElement replaces it with the whole grid.
        /// </summary>
        private int mnStartRow = -1;
        private int mnEndRow = -1;
        public ImageSummary()
        {
        }
        public List<Element> Rows
        {
            get { return lRows; }
        }
        public int StartRow
        {
            get { return mnStartRow; }
            set { mnStartRow = value; }
        }
        public int EndRow
        {
            get { return mnEndRow; }
            set { mnEndRow = value; }
        }
        public Element TopLevelElement
        {
            get { return topLevelElement; }
            set { topLevelElement = value; }
        }
        /// <summary>
        /// Rebuilds lImageItems from the image files Doc reports for this element and returns the
        /// number of distinct keys. Two files for the same fibre therefore count once, because a
        /// file whose key already exists is merged into that entry.
        /// </summary>
        private int GetImageCount()
        {
            foreach (ImageItem item in lImageItems.Values)
            {
                foreach (Image im in item.Images.Values)
                {
                    im.Dispose();
                }
            }
            lImageItems.Clear();
            List<string> l = Doc.GetAllImages(this);
            for (int j=0;j<l.Count;j++)
            {
                ImageItem ii = new ImageItem(l[j]);
                if (ii.Images.Count == 0)
                {
                    continue;
                }
                if (!lImageItems.ContainsKey(ii.Key))
                {
                    lImageItems.Add(ii.Key, ii);
                }
                else
                {
                    lImageItems[ii.Key].Add(ii);
                }
            }
            return lImageItems.Count;
        }
        /// <summary>
        /// Shifts an element and its whole subtree by the same amount, recursing through the
        /// children.
        /// </summary>
        private void OffsetElements(Element element, float fOffsetX, float fOffsetY)
        {
            element.X += fOffsetX;
            element.Y += fOffsetY;
                for (int i = 0; i < element.Children.Count; i++)
                {
                    OffsetElements(element.Children[i], fOffsetX, fOffsetY);
                }
        }
        /// <summary>
        /// Positions an element, then sets each child's Parent before recursing, so the child's own
        /// positioning can see it. Doc is told this element has data whenever any image item
        /// exists.
        /// </summary>
        private void PositionElements(Element element, XGraphics xgr)
        {
            element.PositionElement(xgr);
            for (int i = 0; i < element.Children.Count; i++)
            {
                element.Children[i].Parent = element;
                PositionElements(element.Children[i], xgr);
            }
            if (lImageItems.Count > 0)
            {
                Doc.SetContainsData(this);
            }
        }
        /// <summary>
        /// Sets every size, maximum and child column and row measure in the subtree back to -1. The
        /// copied branch is then measured afresh rather than reusing the original's sizes.
        /// </summary>
        private void ResetElement(Element element)
        {
            element.Width = -1;
            element.Height = -1;
            element.MaxWidth = -1f;
            element.MaxHeight = -1f;
            for (int i = 0; i < element.ChildColumns.Count; i++)
            {
                element.ChildColumns[i] = -1f;
            }
            for (int i = 0; i < element.ChildRows.Count; i++)
            {
                element.ChildRows[i] = -1f;
            }
            for (int i = 0; i < element.Children.Count; i++)
            {
                ResetElement(element.Children[i]);
            }
        }
        /// <summary>
        /// Walks a copied branch and gives the first ImageSummary found on each path the row range
        /// and template to use. Recursion stops at an ImageSummary, so any nested below it are left
        /// untouched.
        /// </summary>
        internal void SetStartAndEndRows(Element element, int nStartRow, int nEndRow, Element topLevelElement)
        {
            if (element is ImageSummary)
            {
                ((ImageSummary)element).StartRow = nStartRow;
                ((ImageSummary)element).EndRow = nEndRow;
                ((ImageSummary)element).TopLevelElement = topLevelElement;
            }
            else
            {
                for (int i = 0; i < element.Children.Count; i++)
                {
                    SetStartAndEndRows(element.Children[i], nStartRow, nEndRow, topLevelElement);
                }
            }
        }
        internal override void SizeElement(XGraphics xgr)
        {
            // Only the first instance builds the template; overflow copies receive it through
            // SetStartAndEndRows.
            if (TopLevelElement == null)
            {
                // Records the child index at each level from this element up to the ancestor whose
                // parent is a PageElement, and index 0 is this element's position in its Parent.
                // Example: if this element is child 2 of a box that is child 1 of a page-level
                // block, the list is [2, 1] and e ends on that block.
                List<int> childIndeces = new List<int>();
                Element e = Parent;
                childIndeces.Add(e.Children.IndexOf(this));
                while (e != null && !(e.Parent is PageElement))
                {
                    childIndeces.Add(e.Parent.Children.IndexOf(e));
                    e = e.Parent;
                }
                TopLevelElement = e.Copy();
                e = TopLevelElement;
                // Walks the copy back down using the recorded indices, skipping index 0, to reach
                // the copy of Parent. It then removes all of that copy's children except the one
                // at this element's index, so the template carries only the path to the grid and
                // no sibling content.
                for (int j = childIndeces.Count - 1; j > 0; j--)
                {
                    e = e.Children[childIndeces[j]];
                }
                for (int k = e.Children.Count - 1; k >= 0; k--)
                {
                    if (k != childIndeces[0])
                    {
                        e.Children.RemoveAt(k);
                    }
                }
                Doc.CountChildren(TopLevelElement);
                ResetElement(TopLevelElement);
            }

            int nImages = GetImageCount();
            if (nImages > 0)
            {
                // Uses two columns when there are two or more fibres, else one. Rows round up, so
                // 5 fibres give 2 columns and 3 rows with the last row half full.
                nCols = (nImages > 1) ? 2 : 1;
                nRows = (int)Math.Ceiling((float)nImages/ (float)nCols);
                // With no width set yet, takes the parent's width less this element's horizontal
                // padding.
                if (ContentRect.Width < 0)
                {
                    Width = Parent.Width - LeftPadding - RightPadding;
                }
                // This width only decides whether the 120-high photo band is reserved;
                // PositionElement computes the row width it actually uses.
                float fWidth = ContentRect.Width/nCols;
                fWidth -= X2 * nCols;
                fRowHeight = 0;
                if (fWidth > 0)
                {
                    fRowHeight = 120;
                }
                SizeF s = XConvert.SizeF(xgr.MeasureString("A", Font));
                fRowHeight += s.Height * 4f;
                Height = fRowHeight * nRows;
                ResizeElement = false;
            }
            else
            {
                nCols = 0;
                nRows = 0;
                fRowHeight = 0;
            }
            // A fresh element shows the whole grid, while an overflow copy keeps the range set by
            // SetStartAndEndRows.
            if (StartRow < 0) StartRow = 0;
            if (EndRow < 0) EndRow = nRows;
            base.SizeElement(xgr);
        }

        internal override void PositionElement(XGraphics xgr)
        {
            base.PositionElement(xgr);
            if (nRows > 0)
            {
                SizingParent sp = new SizingParent();
                Doc.GetParentWithSize(Parent, ref sp);
                // Space left from this element's top down to the parent's bottom offset. A row
                // whose bottom would reach it starts the next page.
                float fMaxHeight = Parent.Height - Parent.BottomOffset-Y;
                // Row box width is the content width per column less a share of the X2 gaps. With
                // width 500, two columns and X2 of 10, each row box is 250 - 5 = 245.
                float fWidth = ContentRect.Width/ nCols;
                fWidth -= X2 * (nCols - 1) / nCols;
                // Height is rebuilt only from the rows that fit, so after an overflow it covers
                // just this page's part.
                Height = 0;
                lRows.Clear();
                for (int Row = StartRow; Row < EndRow; Row++)
                {
                    // On overflow, a new copy of the template is given rows Row to the old EndRow
                    // and placed on a new page, while this element keeps the rows before Row.
                    // pg.MoveChildren runs after the copy is added, and the loop stops so no
                    // further rows are placed here.
                    if ((Height + fRowHeight) >= fMaxHeight)
                    {
                        Element newTopLevelElement = TopLevelElement.Copy();
                        Doc.CountChildren(newTopLevelElement);
                        SetStartAndEndRows(newTopLevelElement, Row, EndRow, TopLevelElement);
                        EndRow = Row;
                        PageElement pg = GetPageElement(this);
                        PageElement pgNew = pg.CreateNewPage(true);
                        pgNew.AddElement(newTopLevelElement);
                        newTopLevelElement.Parent = pgNew;
                        newTopLevelElement.MaxHeight = -1;
                        newTopLevelElement.MaxWidth = -1;
                        pg.MoveChildren(pgNew);
                        break;
                    }
                    else
                    {
                        // i is the local index into lRows, which Render reads with its own counter
                        // starting at StartRow.
                        int i = lRows.Count;
                        lRows.Add(new Element());
                        lRows[i].X = X;
                        lRows[i].Y = Y + Height;
                        lRows[i].Width = fWidth;
                        lRows[i].Height = fRowHeight;
                        PositionElements(lRows[i], xgr);
                        Height += fRowHeight;
                    }
                }
                Doc.SetContainsData(this, true);
            }
        }
        internal override void Render(XGraphics xgr)
        {
            base.Render(xgr);
            // n counts rows on this page and indexes lRows, while i is the grid row. k = j + i *
            // nCols is the item index, so with two columns, row 3 column 1 is item 7. Cells past
            // the last item are left empty.
            int n = 0;
            for (int i = StartRow; i < EndRow; i++)
            {
                for (int j = 0; j < nCols; j++)
                {
                    int k = j + i * nCols;
                    if (lImageItems.Keys.Count > k)
                    {
                        int x = (int)(lRows[n].X + (lRows[n].Width) * j + LeftPadding + (X2 * j));
                        int y = (int)(lRows[n].Y + TopPadding);
                        // Scales the first photo to 120 high, keeping its aspect ratio: a 640 by
                        // 480 image gives 120 * 640 / 480 = 160 wide. If that is wider than the
                        // row width divided by the column count, width becomes the full row width
                        // and height is scaled to match.
                        int nWidth = (int)(120f * lImageItems[lImageItems.Keys[k]].Images[lImageItems[lImageItems.Keys[k]].Images.Keys[0]].Width) /
                            lImageItems[lImageItems.Keys[k]].Images[lImageItems[lImageItems.Keys[k]].Images.Keys[0]].Height;
                        int nHeight = 120;
                        if (nWidth > (lRows[n].Width / nCols))
                        {
                            nHeight = (int)((float)lRows[n].Width * lImageItems[lImageItems.Keys[k]].Images[lImageItems[lImageItems.Keys[k]].Images.Keys[0]].Height) /
                                lImageItems[lImageItems.Keys[k]].Images[lImageItems[lImageItems.Keys[k]].Images.Keys[0]].Width;
                            nWidth = (int)lRows[n].Width;
                        }
                        XFont xff = new XFont(Font.Name, ScaleValue((float)Font.Size));
                        // Draws two label lines, the fibre number then the end location, and
                        // places the photo under them. Loc2 is shown for REPORT_ONE_SITE data and
                        // Loc1 otherwise. Coordinates are in layout units and pass through
                        // ScaleValue when drawn.
                        string s = "Fiber: " + lImageItems[lImageItems.Keys[k]].Data[lImageItems[lImageItems.Keys[k]].Data.Keys[0]].FiberNumber.ToString();
                        xgr.DrawString(s, xff, XConvert.Brush(ForeBrush), ScaleValue(x), ScaleValue(y));
                        SizeF sf = XConvert.SizeF(xgr.MeasureString("A", Font));
                        y += (int)sf.Height;
                        s = "End : " + (lImageItems[lImageItems.Keys[k]].Data[lImageItems[lImageItems.Keys[k]].Data.Keys[0]].Type == Jalvinor.CF.Settings.ResultsItemType.REPORT_ONE_SITE ? lImageItems[lImageItems.Keys[k]].Data[lImageItems[lImageItems.Keys[k]].Data.Keys[0]].Loc2 : lImageItems[lImageItems.Keys[k]].Data[lImageItems[lImageItems.Keys[k]].Data.Keys[0]].Loc1);
                        xgr.DrawString(s, xff, XConvert.Brush(ForeBrush), ScaleValue(x), ScaleValue(y));
                        y = (int)(y + sf.Height);
                        RectangleF r = new RectangleF(ScaleValue(x), ScaleValue(y), ScaleValue(nWidth), ScaleValue(nHeight));
                        xgr.DrawImage(XConvert.Image(lImageItems[lImageItems.Keys[k]].Images[lImageItems[lImageItems.Keys[k]].Images.Keys[0]]), XConvert.Rect(r));
                        // The fibre's second photo sits 5 units right of the first at the same top
                        // and is sized by the same rules. Its end label is drawn one text line
                        // above its top, level with the first photo's end label.
                        if (lImageItems[lImageItems.Keys[k]].Images.Keys.Count>1)
                        {
                            x = x + nWidth + 5;
                            nWidth = (int)(120f * lImageItems[lImageItems.Keys[k]].Images[lImageItems[lImageItems.Keys[k]].Images.Keys[1]].Width) /
                                lImageItems[lImageItems.Keys[k]].Images[lImageItems[lImageItems.Keys[k]].Images.Keys[1]].Height;
                            nHeight = 120;
                            if (nWidth > (lRows[n].Width / nCols))
                            {
                                nHeight = (int)((float)lRows[n].Width * lImageItems[lImageItems.Keys[k]].Images[lImageItems[lImageItems.Keys[k]].Images.Keys[1]].Height) /
                                    lImageItems[lImageItems.Keys[k]].Images[lImageItems[lImageItems.Keys[k]].Images.Keys[1]].Width;
                                nWidth = (int)lRows[n].Width;
                            }
                            r = new RectangleF(ScaleValue(x), ScaleValue(y), ScaleValue(nWidth), ScaleValue(nHeight));
                            xgr.DrawImage(XConvert.Image(lImageItems[lImageItems.Keys[k]].Images[lImageItems[lImageItems.Keys[k]].Images.Keys[1]]), XConvert.Rect(r));
                            s = "End : " + (lImageItems[lImageItems.Keys[k]].Data[lImageItems[lImageItems.Keys[k]].Data.Keys[1]].Type == Jalvinor.CF.Settings.ResultsItemType.REPORT_ONE_SITE ? lImageItems[lImageItems.Keys[k]].Data[lImageItems[lImageItems.Keys[k]].Data.Keys[1]].Loc2 : lImageItems[lImageItems.Keys[k]].Data[lImageItems[lImageItems.Keys[k]].Data.Keys[1]].Loc1);
                            xgr.DrawString(s, xff, XConvert.Brush(ForeBrush), r.Left, ScaleValue( y - sf.Height));
                        }
                        y += lImageItems[lImageItems.Keys[k]].Images[lImageItems[lImageItems.Keys[k]].Images.Keys[0]].Height;
                    }
                }
                n++;
            }
        }
    }
    /// <summary>
    /// Groups the files for one fibre. Slot 0 holds the end that is not REPORT_ONE_SITE and slot 1
    /// the REPORT_ONE_SITE end, so the sorted keys keep them in a fixed order.
    /// </summary>
    class ImageItem
    {
        private SortedList<int, Image> img = new SortedList<int, Image>();
        private SortedList<int, Jalvinor.CF.TestData.LocationData> data = new SortedList<int, Jalvinor.CF.TestData.LocationData>();
        public SortedList<int, Image> Images
        {
            get { return img; }
        }
        public SortedList<int, Jalvinor.CF.TestData.LocationData> Data
        {
            get { return data; }
        }
        public string Key
        {
            get
            {
                if (data.Count > 0)
                {
                    // The fibre number is padded to five digits so that string sorting matches
                    // numeric order. For example, 7 becomes 00007 and sorts before 00012.
                    return data[data.Keys[0]].Job + "~" + data[data.Keys[0]].Route + "~" + data[data.Keys[0]].CableID + "~" + data[data.Keys[0]].FiberNumber.ToString("00000");
                }
                return "";
            }
        }
        public ImageItem(string sFileName)
        {
            Jalvinor.CF.TestData.LocationData ld = new Jalvinor.CF.TestData.LocationData(sFileName);
            int nIndex = 0;
            if (ld.Type == Jalvinor.CF.Settings.ResultsItemType.REPORT_ONE_SITE)
            {
                nIndex = 1;
            }
            // An image that fails to load is skipped while its location data is still kept,
            // leaving Images without that slot.
            try
            {
                img.Add(nIndex, Image.FromFile(sFileName));
            }
            catch
            {
            }
            data.Add(nIndex, ld);
        }
        /// <summary>
        /// Merges the first entry of another item into this one, at the slot its type selects.
        /// If that slot is already taken, such as two files of the same end type for one fibre,
        /// the other item is dropped and its image released.
        /// </summary>
        internal void Add(ImageItem ii)
        {
            int nIndex = 0;
            if (ii.Data[ii.Data.Keys[0]].Type == Jalvinor.CF.Settings.ResultsItemType.REPORT_ONE_SITE)
            {
                nIndex = 1;
            }
            if (img.ContainsKey(nIndex) || data.ContainsKey(nIndex))
            {
                foreach (Image im in ii.Images.Values)
                {
                    im.Dispose();
                }
                return;
            }
            img.Add(nIndex, ii.Images[ii.Images.Keys[0]]);
            data.Add(nIndex, ii.Data[ii.Data.Keys[0]]);
        }
    }
    /// <summary>
    /// Sizing is overridden with an empty body, so this element does none of the base sizing.
    /// </summary>
    public class Foreach : Element
    {
        internal override void SizeElement(XGraphics xgr)
        {
            
        }
    }
    /// <summary>
    /// Used to help with sizing elements that are contained inside of other elements
    /// </summary>
    public class SizingParent
    {
        /// <summary>
        /// Nearest ancestors found with a positive content width and height; each stays null while
        /// the walk is still searching.
        /// </summary>
        private Element eParentWithWidth, eParentWithHeight;
        /// <summary>
        /// Running sum of left plus right padding of each element passed before a width was found.
        /// </summary>
        private float fHorizPadding;
        private float fVertPadding;
        public Element ParentWithWidth
        {
            get
            {
                return eParentWithWidth;
            }
        }
        public Element ParentWithHeight
        {
            get
            {
                return eParentWithHeight;
            }
        }
        public float HorizPadding
        {
            get
            {
                return fHorizPadding;
            }
        }
        public float VertPadding
        {
            get
            {
                return fVertPadding;
            }
        }
        /// <summary>
        /// Sets the size of a parent. Also checks if it should continue checking up the tree
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        internal bool SetSize(Element e)
        {
            if (eParentWithWidth == null)
            {
                if (e.ContentRect.Width > 0)
                {
                    eParentWithWidth = e;
                }
                else
                {
                    // Padding of elements without their own width is summed. A child with padding
                    // 5 and 5 under a parent 300 wide gives HorizPadding 10 and ParentWithWidth
                    // set to the parent.
                    fHorizPadding += e.LeftPadding + e.RightPadding;
                }
            }
            if (eParentWithHeight == null)
            {
                if (e.ContentRect.Height > 0)
                {
                    eParentWithHeight = e;
                }
                else
                {
                    fVertPadding += e.TopPadding + e.BottomPadding;
                }
            }
            if (eParentWithWidth != null && eParentWithHeight != null)
            {
                return true;    //both are not null so no need to continue
            }
            else if (e.Parent == null)  //if one of them is null, then there is no other parent and it should just use the local width or height
            {
                // At the root, whichever side is still missing falls back to the root itself.
                if (eParentWithWidth == null)
                {
                    eParentWithWidth = e;
                }
                if (eParentWithHeight == null)
                {
                    eParentWithHeight = e;
                }
                return true;
            }
            else
            {
                return false; // one of the parents is null. Continue
            }
        }
    }
}
