/*
 * Builds data tables and their cells for page layout. Table.SizeElement sets column widths, then
 * AddTable makes one Row per DataRow of the DataTable named by DataSource: GenerateRow copies the
 * header element tree and RetrieveData fills each copied Column from the row.
 * Table.PositionElement gives each row a page index, SplitTable then moves the rows of later pages
 * into copies of the table on new pages, and Render draws only rows whose Page matches the table's
 * Page, so these steps must run in that order. Columns share their parent's ChildColumns and
 * ChildRows lists, each cell raising its slot to its own size, and PageElement and Data handle
 * page setup and single values.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Collections.Generic;
using Microsoft.Win32;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Jalvinor.TRM.TRMPreview.Properties;

namespace Elements{
	/// <summary>
	/// The header columns are the table's Children and the data rows live in lRows; each table
	/// instance renders only the rows whose Page equals its own Page.
	/// </summary>
	public class Table : Element{
		List<Row> lRows = new List<Row>();
		/// <summary>
		/// Height of the header alone, captured in SizeElement before the data rows are added;
		/// pagination and each split copy start from it.
		/// </summary>
		float nHeaderHeight;
		int nPage;

		public Table(){
			PositionBy = Positioning.Content;
		}

		public float HeaderHeight{
			get{ return nHeaderHeight;}
			set{ nHeaderHeight = value;}
		}

		public int Page{
			get{ return nPage;}
			set{ nPage = value;}
		}

		public List<Row> Rows{
			get{ return lRows;}
		}

		/// <summary>
		/// Scans the rows in order, and each time Row.Page changes it ends the current page with a
		/// PageBreak, opens a page through Doc.AddPage with copies of the header and footer, and
		/// places a copy of this table holding only that page's rows. Rows on page 0 start nothing,
		/// because nOldRowPage starts at 0. Pages must not decrease along the list, which
		/// PositionElement ensures. page is passed by ref, so the caller ends holding the last page
		/// created.
		/// </summary>
		internal void SplitTable(ref Element page, int nDataIndex, int nFiber){
			int nOldRowPage = 0;
			for(int i = 0; i < Rows.Count; i++){
				if(nOldRowPage != Rows[i].Page){
					// Add the page break
					nOldRowPage = Rows[i].Page;
					page.AddElement(new PageBreak());

					// Add a new page
					page = Doc.AddPage();
					page.DataIndex = nDataIndex;
					((PageElement)page).ContainsData = true;

					if(Doc.Header != null){
						((PageElement)page).AddHeaderFooter(Doc.Header);
					}

					if(Doc.Footer != null){
						((PageElement)page).AddHeaderFooter(Doc.Footer);
					}

					// Start a new table and set the rows
					Table newTable = (Table)this.Copy();
					// Places the copy at the new page's content origin, below whatever TopOffset
					// already reserves there, such as a top header.
					newTable.X = page.ContentRect.X + newTable.LeftPadding;
					newTable.Y = page.ContentRect.Y + page.TopOffset + newTable.TopPadding;

					// Offset all of the elements
					float nOffsetX = newTable.X - X;
					float nOffsetY = newTable.Y - Y;
					int l;
					for(l = 0; l < newTable.Children.Count; l++){
						newTable.Children[l].X += nOffsetX;
						newTable.Children[l].Y += nOffsetY;
					}

					newTable.Height = newTable.HeaderHeight;
					for(int j = 0; j < Rows.Count; j++){
						if(Rows[j].Page == nOldRowPage){
							// The same Row objects are added, not duplicates, so shifting them
							// also changes the entries in this table's list; this table does not
							// draw them, because their Page differs from its own.
							newTable.Rows.Add(Rows[j]);
							OffsetElements(newTable.Rows[newTable.Rows.Count - 1], nOffsetX, nOffsetY);
							newTable.Height += newTable.Rows[newTable.Rows.Count - 1].Height;
						}
					}

					// Reserves the copy's height plus padding on the new page, so later elements
					// are placed below it.
					page.TopOffset += newTable.Height + newTable.TopPadding + newTable.BottomPadding;
					newTable.Page = nOldRowPage;
					page.AddElement(newTable);
					Doc.SetContainsData((Element)this);
				}
			}
		}

		/// <summary>
		/// Replaces lRows with one Row per DataRow and returns the sum of their heights; an empty
		/// DataTable leaves no rows and returns 0. Each row copies the table's element tree, fills
		/// it from the DataRow, and sizes the cells before its height is read.
		/// </summary>
		float AddTable(System.Data.DataTable dt, XGraphics xgr){
			float nTotalHeight = 0;
			lRows.Clear();
			for(int i = 0; i < dt.Rows.Count; i++){
				System.Data.DataRow dr = dt.Rows[i];
				Row row = new Row();
				row.Alignment = Alignment;
				row.GenerateRow(this);
				row.RetrieveData(row, dr, xgr);
				row.SizeElements(xgr);

				float nRowHeight = row.Height;
				nTotalHeight += nRowHeight;
				for(int j = 0; j < row.Children.Count; j++){
					// Under Top or Bottom alignment, cells with Alignment None are stretched to
					// the full row height, so the cell borders in a row line up.
					if(row.Alignment == Alignments.Top){
						if(row.Children[j].Alignment == Alignments.None){
							row.Children[j].Height = nRowHeight;
						}
					}else if(Alignment == Alignments.Bottom){
						if(row.Children[j].Alignment == Alignments.None){
							row.Children[j].Height = nRowHeight;
						}
					}
				}
				row.Height = nRowHeight;
				lRows.Add(row);
			}
			return nTotalHeight;
		}

		/// <summary>
		/// Moves an element and all of its descendants by the same amount.
		/// </summary>
		void OffsetElements(Element element, float nOffsetX, float nOffsetY){
			element.X += nOffsetX;
			element.Y += nOffsetY;
			for(int i = 0; i < element.Children.Count; i++){
				OffsetElements(element.Children[i], nOffsetX, nOffsetY);
			}
		}

		/// <summary>
		/// Sets each child's Parent before recursing, so the copied cells take their positions from
		/// the copied row tree rather than from the original table.
		/// </summary>
		void PositionElements(Element element, XGraphics xgr){
			element.PositionElement(xgr);
			for(int i = 0; i < element.Children.Count; i++){
				element.Children[i].Parent = element;
				PositionElements(element.Children[i], xgr);
			}
		}

		/// <summary>
		/// The available width is the parent's content width less this table's side padding, scaled
		/// by OrigWidth percent when positive. For example, content 500, padding 10 and 10, and
		/// OrigWidth 50 give 480 × 50 / 100 = 240.
		/// </summary>
		internal override void SizeElement(XGraphics xgr){
			float nTempWidth = Parent.ContentRect.Width - LeftPadding - RightPadding;

			if(OrigWidth > 0){
				nTempWidth = (float)((float)nTempWidth * (float)OrigWidth / 100.0f);
			}

			float nTotalWidth = nTempWidth;

			// First we determine how many cells have no width specified
			int nColWithNoSize = 0;
			for(int i = 0; i < Children.Count; i++){
				if(Children[i] is Column){
					Column col = (Column)Children[i];
					switch(Alignment){
						case Alignments.Left:
							break;
						case Alignments.Top:
						case Alignments.Bottom:
							if(col.OrigWidth >= 0){
								col.Width = (float)((float)nTotalWidth * (float)col.OrigWidth / 100.0f);
								nTempWidth -= col.Width;
							}else{
								nColWithNoSize++;
							}
							break;
					}
				}
			}

			// Now we calculate the size for the unspecified cells
			for(int i = 0; i < Children.Count; i++){
				if(Children[i] is Column){
					Column col = (Column)Children[i];
					switch(Alignment){
						case Alignments.Left:
							break;
						case Alignments.Top:
						case Alignments.Bottom:
							if(col.OrigWidth < 0){
								// nColWithNoSize is at least 1 whenever this branch runs, because
								// this column was counted in the first pass.
								col.Width = nTempWidth / nColWithNoSize;
							}
							break;
					}
				}
			}

			base.SizeElement(xgr);
			// Recorded before the data rows are added, so it covers the header alone.
			HeaderHeight = Height;
			for(int i = 0; i < Children.Count; i++){
				if(Alignment == Alignments.Top){
					if(Children[i].Alignment == Alignments.None){
						Children[i].Height = Height;
					}
				}else if(Alignment == Alignments.Bottom){
					if(Children[i].Alignment == Alignments.None){
						Children[i].Height = Height;
					}
				}
			}

			// Rows are built only when the document's data holds a table with the DataSource name;
			// the table's height then grows by the total height of the rows.
			if(Doc != null && Doc.Data.Tables.Contains(DataSource)){
				Height += AddTable(Doc.Data.Tables[DataSource], xgr);
			}
		}

		void Log(string sText, string sValue){
		}

		/// <summary>
		/// Paginates the rows. The first page has the parent's height, less its bottom reserve,
		/// below this table's Y, and each later page has Doc.GetNewPageSpace() minus four header
		/// heights. lPageHeights[p] sums the row heights on page p. Each row's Y is counted from
		/// this table's Y even on later pages, which SplitTable later shifts. The final Height is
		/// the header plus the rows of page 0 only.
		/// </summary>
		internal override void PositionElement(XGraphics xgr){
			base.PositionElement(xgr);

			if(lRows.Count > 0){
			  Doc.SetContainsData((Element)this);
			  float nAvailablePageHeight = Parent.Height - Parent.BottomOffset - Y;
			  List<float> lPageHeights = new List<float>();
			  lPageHeights.Add(0.0f);
			  int nPages = 0;

			  Height = HeaderHeight;
			  for(int i = 0; i < lRows.Count; i++){
				// Calculate for new page
				if(Height + lPageHeights[nPages] + lRows[i].Height >= nAvailablePageHeight){
				  nPages++;
				  lPageHeights.Add(0.0f);
				  nAvailablePageHeight = (Doc.GetNewPageSpace() - (HeaderHeight * 4));
				}
				lRows[i].Page = nPages;
				lRows[i].X = X;
				lRows[i].Y = Y + Height + lPageHeights[nPages];

				// Position the row elements
				PositionElements(lRows[i], xgr);

				lPageHeights[nPages] += lRows[i].Height;
			  }
			  Height += lPageHeights[0];
			}
		}

		/// <summary>
		/// The base call draws the table and its header columns. Then only the cells of rows on
		/// this instance's page are drawn; the Row elements themselves are not rendered.
		/// </summary>
		internal override void Render(PdfSharp.Drawing.XGraphics xgr){
			base.Render(xgr);

			// Render the rows
			for(int i = 0; i < lRows.Count; i++){
				if(lRows[i].Page == Page){
					for(int j = 0; j < lRows[i].Children.Count; j++){
						lRows[i].Children[j].Render(xgr);
					}
				}
			}
		}
	}

	public class Column : Element{
		public enum MergeStyle{
			None,
			Columns,
			Rows
		}

		/// <summary>
		/// A non-empty DataRelation makes RetrieveData skip filling this column's text from the
		/// data row.
		/// </summary>
		string sDataRelation = "";
		/// <summary>
		/// Set by a child ColumnHeader while it is sized; when present, its text replaces the
		/// column's own text for measuring and for header drawing.
		/// </summary>
		ColumnHeader cHeader;
		/// <summary>
		/// True for the copies inside data rows, set by RetrieveData; it switches Render and
		/// ColumnHeader.RenderBackground from header drawing to data drawing.
		/// </summary>
		bool bIsData;
		/// <summary>
		/// When set, RetrieveData writes a placeholder into the cell so it keeps one line of
		/// height, then blanks it.
		/// </summary>
		bool bMaintainRows;
		MergeStyle eMerge;

		public Column(){
			BorderStyle = BorderStyles.Rectangle;
			PositionBy = Positioning.Content;
		}

		public ColumnHeader Header{
			get{ return cHeader;}
			set{ cHeader = value;}
		}

		public string DataRelation{
			get{ return sDataRelation;}
			set{ sDataRelation = value;}
		}

		public bool IsData{
			get{ return bIsData;}
			set{ bIsData = value;}
		}

		public bool MaintainRows{
			get{ return bMaintainRows;}
			set{ bMaintainRows = value;}
		}

		public MergeStyle Merge{
			get{ return eMerge;}
			set{ eMerge = value;}
		}

		/// <summary>
		/// Height is saved before base.SizeElement and restored after it. A negative Width is
		/// replaced by the measured text width wrapped at the parent's width. A negative Height is
		/// replaced by one text line, or two when the unwrapped text is wider than Width. The
		/// result then raises this cell's slot in the parent's ChildColumns and ChildRows, so each
		/// grid column and grid row takes the size of its largest cell.
		/// </summary>
		internal override void SizeElement(XGraphics xgr){
		  ResizeElement = false;
		  float nHeight = Height;
		  base.SizeElement(xgr);
		  Height = nHeight;

		  string sText = Text;
		  if(Header != null){
			  sText = Header.Text;
		  }

		  if(Width < 0){
			SizeF size = xgr.MeasureString(sText.Trim(), Font, (int)Parent.Width);
			Width = size.Width;
		  }

		  if(Height < 0){
			SizeF size = xgr.MeasureString(sText.Trim(), Font);
			if(size.Width > Width){
				Height = (float)(size.Height * 2);
			}else{
				Height = size.Height;
			}
		  }
		  Parent.ChildColumns[Column] = Math.Max(Parent.ChildColumns[Column], Width);
		  Parent.ChildRows[Row] = Math.Max(Parent.ChildRows[Row], Height);
		}

		/// <summary>
		/// X is the parent's left offset and content X plus the widths of all earlier grid columns,
		/// plus padding, with Y found the same way from the rows. For example, ChildColumns of [60,
		/// 90] and Column 2 give an offset of 150. Without a parent, the position is left
		/// unchanged.
		/// </summary>
		internal override void PositionElement(XGraphics xgr){
		  if(Parent != null){
			X = Parent.LeftOffset + Parent.ContentRect.X;
			for(int i = 0; i < Column; i++){
				X += Parent.ChildColumns[i];
			}
			Y = Parent.TopOffset + Parent.ContentRect.Y;
			for(int j = 0; j < Row; j++){
				Y += Parent.ChildRows[j];
			}
			X += LeftPadding;
			Y += TopPadding;
		  }
		}

		/// <summary>
		/// Header cells draw Header.Text with the header's font and brush, and data cells draw
		/// their own Text. Centering uses X + Width/2 − textWidth/2, so a width of 90 with text 40
		/// wide starts 25 in; otherwise the text is inset by 2 units.
		/// </summary>
		internal override void Render(XGraphics xgr){
		  if(!IsData && Header != null){
			  if(Header.Text.Length > 0){
				base.Render(xgr);

				switch(Header.AlignText){
				case Alignments.HorizCenter:
					{
					SizeF size = xgr.MeasureString(Header.Text, Header.Font, (int)Width);
					xgr.DrawString(Header.Text, Header.Font, Header.ForeBrush,
						new RectangleF(X + (Width / 2.0f) - (size.Width / 2.0f), Y, Width, size.Height), XStringFormats.TopLeft);
					break;
					}
				default:
					xgr.DrawString(Header.Text, Header.Font, Header.ForeBrush,
						new PointF(X + 2, Y + 2), XStringFormats.TopLeft);
					break;
				}
			  }
		  }else{
			  // Data cells are drawn when they have text or children; an empty leaf cell draws
			  // nothing, not even its background.
			  if(Text.Length > 0 || Children.Count > 0){
				base.Render(xgr);

				switch(AlignText){
				case Alignments.HorizCenter:
					{
					SizeF size = xgr.MeasureString(Text, Font, (int)Width);
					xgr.DrawString(Text, Font, ForeBrush,
						new RectangleF(X + (Width / 2.0f) - (size.Width / 2.0f), Y + 2, Width, Height), XStringFormats.TopLeft);
					break;
					}
				default:
					xgr.DrawString(Text, Font, ForeBrush,
						new RectangleF(X + 2, Y + 2, Width, Height + 10), XStringFormats.TopLeft);
					break;
				}
			  }
		  }
		}

		void Log(string sText, string sValue){
		}
	}

	/// <summary>
	/// Requires a Column parent, since the casts below fail otherwise. During sizing it registers
	/// itself as the parent's Header.
	/// </summary>
	public class ColumnHeader : Element{
		internal override void SizeElement(XGraphics xgr){
			base.SizeElement(xgr);
			((Column)Parent).Header = this;
		}

		internal override void Render(XGraphics xgr){
			base.Render(xgr);
		}

		/// <summary>
		/// For header columns only, it fills the parent's content box and outlines the parent's
		/// element box before the base background.
		/// </summary>
		internal override void RenderBackground(XGraphics xgr){
		  if(!((Column)Parent).IsData){
			  xgr.DrawRectangle(BackPen, BackBrush, Parent.ContentRect);
			  xgr.DrawRectangle(ForePen, Parent.ElementRect);
		  }
		  base.RenderBackground(xgr);
		}
	}

	public class Row : Element{
		/// <summary>
		/// Page index set by Table.PositionElement and read by SplitTable and Table.Render.
		/// </summary>
		int nPage;

		public int Page{
		  get{ return nPage;}
		  set{ nPage = value;}
		}

		/// <summary>
		/// Copies each child of the table into this row, then walks the original tree and the
		/// copied tree in step, depth first, with explicit stacks: elements and copies hold the
		/// path, and indexes holds the next child to visit at each level. Each copied node gets the
		/// copy above it as Parent, and an empty ChildColumns or ChildRows list gets one -1 for
		/// each slot in the original, so the Math.Max in Column.SizeElement can raise it. Children
		/// are matched by index, so each copy must keep the original's child order and count.
		/// </summary>
		internal void GenerateRow(Table table){
			int i;
			for(i = 0; i < table.Children.Count; i++){
				Children.Add(table.Children[i].Copy());
			}

			// Now we walk the tree for the columns
			bool bScaning = true;

			// Set the initial values
			List<Element> elements = new List<Element>();
			List<int> indexes = new List<int>();
			List<Element> copies = new List<Element>();

			elements.Add((Element)table);
			indexes.Add(0);
			copies.Add((Element)this);

			while(bScaning){
			  // Fix the parent
			  if(copies.Count > 1){
				// The root, this Row, keeps whatever Parent it already has; only the copies below
				// it are relinked.
				copies[copies.Count - 1].Parent = copies[copies.Count - 2];
			  }

				// Fix the column and row arrays
				if(copies[copies.Count - 1].ChildColumns.Count == 0){
					for(int j = 0; j < elements[elements.Count - 1].ChildColumns.Count; j++){
						copies[copies.Count - 1].ChildColumns.Add(-1);
					}
				}
				if(copies[copies.Count - 1].ChildRows.Count == 0){
					for(int j = 0; j < elements[elements.Count - 1].ChildRows.Count; j++){
						copies[copies.Count - 1].ChildRows.Add(-1);
					}
				}

				// Now we find the right branch
				if(indexes[indexes.Count - 1] < elements[elements.Count - 1].Children.Count){
					elements.Add(elements[elements.Count - 1].Children[indexes[indexes.Count - 1]]);
					copies.Add(copies[copies.Count - 1].Children[indexes[indexes.Count - 1]]);
					indexes[indexes.Count - 1]++;
					indexes.Add(0);
				}else{
					// Popping the root empties the stacks and ends the walk.
					if(elements.Count > 0){
						elements.RemoveAt(elements.Count - 1);
						indexes.RemoveAt(indexes.Count - 1);
						copies.RemoveAt(copies.Count - 1);
						bScaning = copies.Count > 0;
					}else{
						bScaning = false;
					}
				}
			}
		}

		/// <summary>
		/// Fills every Column in the tree from one DataRow, the element first and then its
		/// children. A missing or null ID column gives DataIndex 0. Text starts empty, or "." when
		/// MaintainRows is set. Cells with Alignment None restart at height 0, so they grow only
		/// from their measured text.
		/// </summary>
		internal void RetrieveData(Element element, System.Data.DataRow dr, XGraphics xgr){
			// ID preprocessing
			int nID = 0;
			if(dr.Table.Columns.Contains("ID") && dr["ID"] != DBNull.Value){
				nID = Convert.ToInt32(dr["ID"]);
			}

			if(element is Column){
				Column col = (Column)element;
				col.IsData = true;
				col.DataIndex = nID;
				col.Text = "";
				if(col.MaintainRows){
					col.Text = ".";
				}
				if(col.Alignment == Alignments.None){
					col.Height = 0.0f;
				}
				if(col.DataRelation.Length <= 0){
					// For a Field of "TimeStamp|HH:mm", the part after '|' is the DateTime format
					// applied to the parsed TimeStamp value; without a '|' part, or with an empty
					// value, the text is left unchanged.
					if(col.Field.StartsWith("TimeStamp") && dr.Table.Columns.Contains("TimeStamp")){
						string[] sTimes = col.Field.Split("|".ToCharArray());
						if(sTimes.Length > 1 && dr["TimeStamp"].ToString().Length > 0){
							DateTime dt = DateTime.Parse(dr["TimeStamp"].ToString());
							col.Text = dt.ToString(sTimes[1]);
						}
					}else if(col.Direction.Length > 0){
						// The value column is named from WaveLength plus the direction: Direction
						// "ZA" gives, for example, "1550 Z->A", and any other value gives "1550
						// A->Z".
						string sLabel = dr["WaveLength"] + ((col.Direction == "ZA")? " Z->A":" A->Z");
						if(dr.Table.Columns.Contains(sLabel) && dr[sLabel] != DBNull.Value){
							double nValue = Convert.ToDouble(dr[sLabel]);
							// Double.MaxValue marks a missing Reference. Otherwise the reference
							// is subtracted from the value, and a missing reference adds the
							// Ref_Not_Set resource text after the number.
							double nReference = Double.MaxValue;
							if(dr["Reference"] != DBNull.Value && dr["Reference"].ToString().Length > 0){
								nReference = Convert.ToDouble(dr["Reference"]);
								nValue -= nReference;
							}
							if(col.Format.Length > 0){
								col.Text = nValue.ToString(col.Format);
							}else{
								col.Text = nValue.ToString();
							}
							if(nReference == Double.MaxValue){
								col.Text += " " + Resources.Ref_Not_Set;
							}
						}
					}else{
						if(dr.Table.Columns.Contains(col.Field)){
							if(col.Format.Length > 0 && dr[col.Field] != DBNull.Value){
								// Asterisks are removed and the text trimmed before parsing, so
								// "12.5*" with a format is read as 12.5 and then formatted.
								string sTextToFormat = dr[col.Field].ToString();
								sTextToFormat = sTextToFormat.Replace("*", "");
								double nNumber = Convert.ToDouble(sTextToFormat.Trim());
								col.Text = nNumber.ToString(col.Format);
							}else{
								col.Text = dr[col.Field].ToString();
							}
						}
					}
				}

				if(col.Text.Length > 0){
					// Every letter n in Function is replaced by the cell text. The expression is
					// evaluated by mcCalc.evaluate, and the result is formatted with the column's
					// Format.
					if(col.Function.Length > 0){
						string sToCalc = col.Function;
						sToCalc = sToCalc.Replace("n", col.Text);
						Calc.mcCalc calc = new Calc.mcCalc();
						col.Text = calc.evaluate(sToCalc).ToString(col.Format);
					}
					// The height grows to the text measured as wrapped at the column's width, and
					// a cell with empty text collapses to 0.
					SizeF size = xgr.MeasureString(col.Text, col.Font, (int)col.Width);
					col.Height = Math.Max(col.Height, size.Height);
				}else{
					col.Height = 0;
				}
				// The MaintainRows placeholder has already been measured, so it is blanked here;
				// the cell keeps its line height but shows nothing.
				if(col.Text == ".") col.Text = " ";
			}

			for(int i = 0; i < element.Children.Count; i++){
				RetrieveData(element.Children[i], dr, xgr);
			}
		}

		void Log(string sText, string sValue){
		}
	}

	public class PageElement : Element{
		/// <summary>
		/// Set by SplitTable for the pages it creates; the flag is only stored here.
		/// </summary>
		bool bContainsData;

		public bool ContainsData{
			get{ return bContainsData;}
			set{ bContainsData = value;}
		}

		public bool IsCoverPage{
			get{
				return (Children.Count > 0 && Children[0] is CoverPage);
			}
		}

		public int PageNumber{
			get{ return Index + 1;}
		}

		/// <summary>
		/// Adds a copy of the header or footer. Top alignment reserves its height plus padding
		/// through TopOffset and Bottom alignment through BottomOffset, while any other alignment
		/// reserves nothing and null adds nothing.
		/// </summary>
		internal void AddHeaderFooter(Element element){
			if(element != null){
				AddElement(element.Copy());
				switch(element.Alignment){
				case Alignments.Top:
					TopOffset += element.Height + element.TopPadding + element.BottomPadding;
					break;
				case Alignments.Bottom:
					BottomOffset += element.Height + element.TopPadding + element.BottomPadding;
					break;
				}
			}
		}

		/// <summary>
		/// Copies padding, colour, positioning and border from the settings element, then shrinks
		/// the page box by that padding. For example, X 0 and Width 600 with padding of 20 on each
		/// side give X 20 and Width 560; each further call shrinks the box again.
		/// </summary>
		public void ApplySettings(Element eSettings){
			if(eSettings != null){
				LeftPadding = eSettings.LeftPadding;
				TopPadding = eSettings.TopPadding;
				RightPadding = eSettings.RightPadding;
				BottomPadding = eSettings.BottomPadding;
				BackColor = eSettings.BackColor;
				PositionBy = eSettings.PositionBy;
				BorderStyle = eSettings.BorderStyle;

				X += LeftPadding;
				Y += TopPadding;
				Width -= LeftPadding + RightPadding;
				Height -= TopPadding + BottomPadding;
			}
		}

		/// <summary>
		/// Zeroes the four offsets on the element and all its descendants and marks every
		/// descendant, but not the element itself, for resizing.
		/// </summary>
		public void ResetPositions(Element element){
			element.LeftOffset = 0;
			element.TopOffset = 0;
			element.RightOffset = 0;
			element.BottomOffset = 0;

			foreach(Element sub in element.Children){
				sub.ResizeElement = true;
				ResetPositions(sub);
			}
		}

		/// <summary>
		/// Fits the largest box with PrintBounds' aspect ratio into bounds, anchored at the top
		/// left. With PrintBounds of 600×800 and bounds of 400×400, the height 400 allows a width
		/// of 300 &lt; 400, giving 300×400. Bounds of 300×800 instead give a width of 300 and a
		/// height of 400.
		/// </summary>
		public void SetPageSize(RectangleF bounds){
			float nNewWidth = bounds.Width;
			float nNewHeight = bounds.Height;

			float nNewAspectHeight = nNewHeight * Doc.PrintBounds.Width / Doc.PrintBounds.Height;
			if(nNewAspectHeight < nNewWidth){
				nNewWidth = nNewAspectHeight;
			}else{
				nNewHeight = nNewWidth * Doc.PrintBounds.Height / Doc.PrintBounds.Width;
			}

			X = bounds.Left;
			Y = bounds.Top;
			Width = nNewWidth;
			Height = nNewHeight;
		}

		/// <summary>
		/// Writes the page number into every Data element with DataSource "Page" in the subtree,
		/// since QueryDataSource leaves those empty.
		/// </summary>
		internal void UpdatePageData(Element element, int nPage){
			if(element is Data){
				Data data = (Data)element;
				if(data.DataSource == "Page"){
					Element parent = element.Parent;
					while(!(parent is PageElement)){
						parent = parent.Parent;
					}
					element.Text = nPage.ToString();
				}
			}

			for(int i = 0; i < element.Children.Count; i++){
				UpdatePageData(element.Children[i], nPage);
			}
		}
	}

	public class Data : Element{
		internal override void PositionElement(XGraphics xgr){
			base.PositionElement(xgr);
			Doc.SetContainsData(this);
		}

		/// <summary>
		/// Spaces are replaced by '#' before measuring, so they count as visible characters. With
		/// Wrap set, the first element from this one upward with a positive width bounds the text,
		/// less that element's left and right offsets, and wider text is clamped to that width and
		/// measured again as wrapped. Width and height then add padding, and the wrapped height is
		/// set again after base.SizeElement.
		/// </summary>
		internal override void SizeElement(XGraphics xgr){
			Text = QueryDataSource();

			// We need to see if we are wrapping
			string sTextCopy = Text;
			sTextCopy = sTextCopy.Replace(" ", "#");
			SizeF size = xgr.MeasureString(sTextCopy, Font);
			if(Wrap){
				Element tempElement = this;
				for(float f = tempElement.Width; tempElement != null && f <= 0; tempElement = tempElement.Parent, f = tempElement.Width);

				if(tempElement.Width > 0 && size.Width > (tempElement.Width - (tempElement.LeftOffset + tempElement.RightOffset))){
					Width = Math.Min(size.Width, tempElement.Width - (tempElement.LeftOffset + tempElement.RightOffset));
					size = xgr.MeasureString(sTextCopy, Font, (int)Width);
				}
			}
			Width = size.Width + (LeftPadding + RightPadding);
			Height = size.Height + (TopPadding + BottomPadding);
			base.SizeElement(xgr);
			if(Wrap){
				Height = size.Height + (TopPadding + BottomPadding);
			}
		}

		/// <summary>
		/// Empty text draws nothing. Wrapped text is drawn into its box with 10 units of extra
		/// height, and unwrapped text at a single point.
		/// </summary>
		internal override void Render(XGraphics xgr){
			if(Text.Length > 0){
				base.Render(xgr);

				if(Wrap){
					xgr.DrawString(Text, Font, ForeBrush,
						new RectangleF(X, Y, Width, Height + 10), XStringFormats.TopLeft);
				}else{
					xgr.DrawString(Text, Font, ForeBrush,
						new PointF(X, Y), XStringFormats.TopLeft);
				}
			}
		}

		public string QueryDataSource(){
			string sValue = "";
			switch(DataSource){
			case "User":
				sValue = Doc.GetUserValue(Field);
				break;
			case "Settings":
				sValue = Doc.GetSettingsValue(Field);
				break;
			case "Page":
				break;
			}
			if(sValue.Length > 0 && Function.Length > 0){
				string sToCalc = Function;
				sToCalc = sToCalc.Replace("n", sValue);
				Calc.mcCalc calc = new Calc.mcCalc();
				sValue = calc.evaluate(sToCalc).ToString();
			}

			if(sValue.Length > 0 && Format.Length > 0){
				double nValue = Convert.ToDouble(sValue);
				sValue = nValue.ToString(Format);
			}

			return sValue;
		}
	}
}
