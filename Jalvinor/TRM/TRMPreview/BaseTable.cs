/*
 * Positions and draws a table of text and image cells whose rectangles are kept in BaseRects under
 * string keys. PositionElement runs first: it shifts the cells of rows StartRow up to EndRow
 * (exclusive) by the table's X and Y, plus every non-row cell that belongs to that range or to no
 * row. When the rows grow taller than MaxHeight, it moves the rest onto a new page. Render then
 * draws only those same cells, and the drawing helpers pass every coordinate and font size through
 * ScaleValue first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using PdfSharp;
using PdfSharp.Drawing;


namespace Jalvinor.TRM.TRMPreview
{
	public class BaseTable : Element
	{
		private string msKey = string.Empty;
		/// <summary>
		/// PositionElement reads the "Header" key directly and looks up "Row_" plus the row index
		/// for each row in range, so these entries must exist before positioning.
		/// </summary>
		private Dictionary<string, CellItem> mBaseRects = new Dictionary<string, CellItem>();
		private List<int> mnAZWavelengths = new List<int>();
		private List<int> mnZAWavelengths = new List<int>();
		private List<int> mnWavelengths = new List<int>();
		private List<int> mnFiberNumbers = new List<int>();
		
		/// <summary>
		/// A value of -1 means unset. PositionElement does nothing while either bound is negative,
		/// and EndRow is exclusive.
		/// </summary>
		private int mnStartRow = -1;
		private int mnEndRow = -1;
		/// <summary>
		/// Template that is copied to hold the overflow rows when the table is split across pages.
		/// </summary>
		private Element topLevelElement = null;
		private bool bHasLegend = false;

		public Dictionary<string, CellItem> BaseRects
		{
			get { return mBaseRects; }
		}

		public List<int> FiberNumbers
		{
			get { return mnFiberNumbers; }
		}

		public List<int> AZWavelengths
		{
			get { return mnAZWavelengths; }
		}

		public List<int> ZAWavelengths
		{
			get { return mnZAWavelengths; }
		}

		public List<int> Wavelengths
		{
			get { return mnWavelengths; }
		}

		public string Key
		{
			get { return msKey; }
			set { msKey = value; }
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
			get { return topLevelElement;}
			set { topLevelElement = value;}
		}

		public bool HasLegend
		{
			get { return bHasLegend;}
			set { bHasLegend = value;}
		}
		/// <summary>
		/// Walks up from element to the ancestor whose parent is a PageElement and stores a copy of
		/// it, only if none is stored yet.
		/// </summary>
		internal void CopyTopLevelElement(Element element)
		{
			if (TopLevelElement == null)
			{
				Element p;
				for (p = element; p != null; p = p.Parent)
				{
					if (p.Parent is PageElement)
						break;
				}
				TopLevelElement = p.Copy();
			}
		}
		/// <summary>
		/// RectangleF is a struct, so it is copied, shifted by the table origin and assigned back;
		/// calling Offset on the property's value directly would be lost.
		/// </summary>
		internal void OffsetRect(CellItem cellItem)
		{
			RectangleF rect = cellItem.Rect;
			rect.Offset(X, Y);
			cellItem.Rect = rect;
		}

		/// <summary>
		/// Recurses through children and sets the range on each BaseTable it reaches, without
		/// descending into that table's own children.
		/// </summary>
		internal void SetStartAndEndRows(Element element, int nStartRow, int nEndRow, Element topLevelElement)
		{
			if (element is BaseTable)
			{
				((BaseTable)element).StartRow = nStartRow;
				((BaseTable)element).EndRow = nEndRow;
				((BaseTable)element).TopLevelElement = topLevelElement;
			}
			else
			{
				for (int i = 0; i < element.Children.Count; i++)
					SetStartAndEndRows(element.Children[i], nStartRow, nEndRow, topLevelElement);
			}
		}
		/// <summary>
		/// Callers pass unscaled layout coordinates. The rectangle and the font size are both
		/// scaled here, so text stays in proportion to the cell.
		/// </summary>
		internal void DrawString(XGraphics xgr, string text, XFont font, Brush brush, RectangleF rectangleF, XStringFormat sf)
		{
			RectangleF rect = new RectangleF(ScaleValue(rectangleF.Left),
											ScaleValue(rectangleF.Top),
											ScaleValue(rectangleF.Width),
											ScaleValue(rectangleF.Height));
			XFont f = new XFont(font.Name, (double)ScaleValue((float)font.Size));
			xgr.DrawString(text, f, XConvert.Brush(brush), XConvert.Rect(rect), sf);
			return;
		}

		internal void DrawRectangle(XGraphics xgr, Pen pen, Brush brush, RectangleF rectangleF)
		{
			RectangleF rect = new RectangleF(ScaleValue(rectangleF.Left),
											ScaleValue(rectangleF.Top),
											ScaleValue(rectangleF.Width),
											ScaleValue(rectangleF.Height));
			xgr.DrawRectangle(XConvert.Pen(pen), XConvert.Brush(brush), XConvert.Rect(rect));
			return;
		}

		internal void DrawRectangle(XGraphics xgr, Pen pen, RectangleF rectangleF)
		{
			RectangleF rect = new RectangleF(ScaleValue(rectangleF.Left),
											ScaleValue(rectangleF.Top),
											ScaleValue(rectangleF.Width),
											ScaleValue(rectangleF.Height));
			xgr.DrawRectangle(XConvert.Pen(pen), XConvert.Rect(rect));
			return;
		}

		internal void DrawImage(XGraphics xgr, Image image, float x, float y)
		{
			float left = ScaleValue(x);
			float top = ScaleValue(y);

			xgr.DrawImage(XConvert.Image(image), left, top);
			return;
		}

		internal void DrawImage(XGraphics xgr, Image image, float x, float y, float w, float h)
		{
			float left = ScaleValue(x);
			float top = ScaleValue(y);
			float dw = ScaleValue(w);
			float dh = ScaleValue(h);

			xgr.DrawImage(XConvert.Image(image), left, top, dw, dh);
			return;
		}

		internal void DrawCell(XGraphics xgr, CellItem cellItem, XFont Font, Brush brush)
		{
			XStringFormat sf = new XStringFormat();
			sf.Alignment = cellItem.Alignment;
			sf.LineAlignment = XLineAlignment.Center;
			RectangleF rect = new RectangleF(ScaleValue(cellItem.Rect.Left),
											ScaleValue(cellItem.Rect.Top),
											ScaleValue(cellItem.Rect.Width),
											ScaleValue(cellItem.Rect.Height));
			XFont f = new XFont(Font.Name, (double)ScaleValue((float)Font.Size));
			xgr.DrawString(cellItem.Text, f, XConvert.Brush(brush), XConvert.Rect(rect), sf);
		}

		/// <summary>
		/// The running height starts at the header's height and adds each row height in turn.
		/// </summary>
		internal override void PositionElement(XGraphics xgr)
		{
			if (StartRow < 0 || EndRow < 0)
				return;

			Doc.SetContainsData(this, EndRow > 0);

			base.PositionElement(xgr);
			RectangleF rf = BaseRects["Header"].Rect;
			float y = rf.Height;

			int i;
			for (i = StartRow; i < EndRow; i++)
			{
				OffsetRect(BaseRects["Row_" + i.ToString()]);
				y += BaseRects["Row_" + i.ToString()].Rect.Height;
				// Example: header 20, rows 15 each, MaxHeight 100, rows 0 to 10. The height
				// reaches 110 at i=5, so the copy gets rows 5 to 10 (5 to 9 with a legend) and
				// this table keeps 0 to 5. A range of a single row never splits, so one oversized
				// row cannot create pages endlessly.
				if (!Doc.AllowSizing && y > MaxHeight && (EndRow - StartRow) > 1)
				{
					Element topElement = TopLevelElement.Copy();
					Doc.CountChildren(topElement);
					if (HasLegend)
						EndRow -= 1;
					SetStartAndEndRows(topElement, i, EndRow, TopLevelElement);
					// Setting EndRow to i also ends the loop on its next check, so rows after the
					// split are not offset here.
					EndRow = i;
					PageElement pageElementOrig = GetPageElement(this);
					PageElement pageElement = pageElementOrig.CreateNewPage(true);
					pageElement.AddElement(topElement);
					pageElement.ResetElement(topElement);
					topElement.Parent = pageElement;
					topElement.MaxHeight = -1;
					topElement.MaxWidth = -1;
					pageElementOrig.MoveChildren(pageElement);
				}
			}
			// Row cells were shifted in the loop above. Other cells are shifted here when their
			// Row is negative (drawn in every page piece) or inside the kept range.
			foreach(string s in BaseRects.Keys)
			{
				if (!s.StartsWith("Row_", StringComparison.CurrentCulture))
				{
					if (BaseRects[s].Row < 0 || (BaseRects[s].Row >= StartRow && BaseRects[s].Row < EndRow))
					{
						OffsetRect(BaseRects[s]);
					}
				}
			}
		}
		internal override void Render(XGraphics xgr)
		{
			base.Render(xgr);
			XStringFormat sf = new XStringFormat();
			sf.Alignment = XStringAlignment.Center;
			sf.LineAlignment = XLineAlignment.Center;

			float rectX;
			float rectY;

			foreach (string s in BaseRects.Keys)
			{
				if (BaseRects[s].Row < 0 || (BaseRects[s].Row >= StartRow && BaseRects[s].Row < EndRow))
				{
					if(BaseRects[s].DrawRectangle)
						DrawRectangle(xgr, ForePen, BaseRects[s].BackBrush, BaseRects[s].Rect);
					if (BaseRects[s].Image != null)
					{
						// The image is fitted 2 units inside the cell height with its aspect ratio
						// kept, then centred. Example: a 42×22 image in a 100×22 cell gives a
						// height of 20, a width of 40/20×20=40, and a left of
						// Left+50−20+1=Left+31.
						rectY = BaseRects[s].Rect.Height - 2;
						rectX = ((float)(BaseRects[s].Image.Width - 2) / (float)(BaseRects[s].Image.Height - 2)) * (BaseRects[s].Rect.Height - 2);
						DrawImage(xgr, BaseRects[s].Image, BaseRects[s].Rect.Left + ((BaseRects[s].Rect.Width / 2) - (rectX / 2)) + 1, BaseRects[s].Rect.Top + ((BaseRects[s].Rect.Height / 2) - (rectY/2)) + 1, rectX, rectY);
					}
					else
						DrawCell(xgr, BaseRects[s], Font, ForeBrush);
				}
			}
		}
	}
}
