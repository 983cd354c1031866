/*
 * Holds one table cell for BaseTable: its rectangle, its content (text or an image), background
 * brush, horizontal alignment, whether its border is drawn, and the row index that decides which
 * page piece shows it. BaseTable offsets Rect in place during positioning and reads the other
 * values when rendering.
 */
using System.Drawing;
using PdfSharp.Drawing;

namespace Jalvinor.TRM.TRMPreview
{
	public class CellItem
	{
		private RectangleF rect;
		private OPMItem item;
		private string sText = string.Empty;
		/// <summary>
		/// By default the background is transparent, the text is centred and the border is drawn;
		/// only the last constructor can change alignment and border.
		/// </summary>
		private Brush cBackBrush = Brushes.Transparent;
		private Image img = null;
		private XStringAlignment sa = XStringAlignment.Center;
		private bool bDrawRectangle = true;
		/// <summary>
		/// -1 ties the cell to no row, so it is positioned and drawn with every row range, like
		/// header cells.
		/// </summary>
		private int nRow = -1;

		public RectangleF Rect
		{
			get { return rect; }
			set { rect = value; }
		}

		public OPMItem Item
		{
			get { return item; }
			set { item = value; }
		}

		public string Text
		{
			get { return sText; }
			set { sText = value; }
		}

		public Brush BackBrush
		{
			get { return cBackBrush; }
			set { cBackBrush = value; }
		}

		/// <summary>
		/// A non-null Image makes BaseTable draw the picture instead of Text.
		/// </summary>
		public Image Image
		{
			get { return img; }
			set { img = value; }
		}

		public XStringAlignment Alignment
		{
			get { return sa; }
			set { sa = value; }
		}

		public bool DrawRectangle
		{
			get { return bDrawRectangle; }
			set { bDrawRectangle = value; }
		}
		public int Row
		{
			get { return nRow; }
			set { nRow = value; }
		}

		public CellItem(int nRow, string sText, RectangleF rect)
		{
			Row = nRow;
			Text = sText;
			Rect = rect;
			Item = null;
		}

		public CellItem(int nRow, Image image, RectangleF rect)
		{
			Row = nRow;
			Image = image;
			Rect = rect;
			Item = null;
		}

		public CellItem(int nRow, string sText, Brush brush, RectangleF rect)
		{
			Row = nRow;
			Text = sText;
			Rect = rect;
			BackBrush = brush;
			Item = null;
		}
		public CellItem(int nRow, RectangleF rect)
		{
			Row = nRow;
			Rect = rect;
			Item = null;
		}

		public CellItem(int nRow, RectangleF rect, OPMItem item)
		{
			Row = nRow;
			Rect = rect;
			Item = item;
		}

		public CellItem(int nRow, string sText, Brush brush, RectangleF rect, XStringAlignment alignment, bool bDrawRectangle)
		{
			Row = nRow;
			Text = sText;
			Rect = rect;
			BackBrush = brush;
			Item = null;
			Alignment = alignment;
			DrawRectangle = bDrawRectangle;
		}
	}
}
