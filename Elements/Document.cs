/*
 * Turns XML report templates into laid-out pages and renders them through PDFsharp to a PDF file,
 * a PDF string, a printer or the preview control. LoadTemplates keeps only templates whose root
 * carries the expected version, takes page settings from them and reads each template body into
 * one template page element held in eElementContainer. It then assigns orders, sorts, finds the
 * header and footer, and unless refresh is disabled calls ProcessPages. ProcessPages sizes that
 * template page against a fresh PageElement and walks its children, adding pages as elements
 * overflow or break. The Once* flags, CurrentPage and the shared xgrSizing measuring surface are
 * document state read by every stage.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;
using System;
using System.Data;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Drawing;
using PdfSharp.Drawing;

namespace Elements
{
	public class Document : Element
	{
		/// <summary>
		/// Outcome of laying out one element: keep it on the current page, move it to a new page,
		/// or place it and then start a new page.
		/// </summary>
		public enum LayoutActions
		{ None, ResetPage, PageBreak }
		/// <summary>
		/// Holds the template page built by LoadTemplates; LayoutPage reads its children by index
		/// and ProcessPages always uses index 0.
		/// </summary>
		List<Element>	eElementContainer = new List<Element>();
		/// <summary>
		/// The versioned templates are filtered in a first pass, so Templates is rebuilt with only
		/// the accepted files before their bodies are read in a second pass.
		/// </summary>
		public void LoadTemplates(bool bFirstPageOnly)
		{
			if (Templates.Count == 0)
				return;
			//Initialize Sizing
			PdfSharp.Pdf.PdfDocument doc = new PdfSharp.Pdf.PdfDocument();
			// A throwaway one-page PDF sized to the current PrintBounds supplies the XGraphics
			// used to measure text and elements during sizing and positioning.
			PdfSharp.Pdf.PdfPage page = new PdfSharp.Pdf.PdfPage();
			page.Width = PrintBounds.Width;
			page.Height = PrintBounds.Height;
			doc.Pages.Add(page);
			xgrSizing = XGraphics.FromPdfPage(page);

			Preview.PageSize = new Size((int)PrintBounds.Width, (int)PrintBounds.Height);
			List<string> sTemplatesIn = new List<string>();
			foreach (string sFile in Templates)
			{
				if (File.Exists(sFile) && sFile.ToLower().EndsWith("xml"))
				{
					XmlDocument xDoc = new XmlDocument();
					xDoc.Load(sFile);
					if (VerifyVersion(xDoc))
					{
						sTemplatesIn.Add(sFile);
						// LoadSettings replaces eSettings each time, so when several templates are
						// accepted the last one's PageSettings are what CreatePage applies.
						LoadSettings(xDoc.SelectSingleNode("Template/PageSettings"));
					}
				}
			}
			// The container is rebuilt from scratch, so repeated loads do not stack elements from
			// earlier calls.
			eElementContainer.Clear();

			eElementContainer.Add(CreatePage());
			Templates.Clear();

			foreach (string sFile in sTemplatesIn)
			{
				Templates.Add(sFile);
				if (File.Exists(sFile))
				{
					XmlDocument xDoc = new XmlDocument();
					xDoc.Load(sFile);
					XmlNode xBody = xDoc.SelectSingleNode("Template/Body");
					if (xBody != null)
						ReadElements(xBody, eElementContainer[0]);
				}
			}
			{
				// Elements whose Order is still int.MaxValue get descending values walked from the
				// end, so they keep document order and sort after explicitly ordered ones;
				// children at indices 0,1,2 get MaxValue-2, MaxValue-1, MaxValue and stay 0,1,2.
				// Distinct values matter because List.Sort is not stable.
				int	nOrder = int.MaxValue;
				for (int j=eElementContainer.Count-1;j>=0;j--)
				{
					if (eElementContainer[j].Order == int.MaxValue)
						eElementContainer[j].Order = nOrder--;
				}
				eElementContainer.Sort(SortPageElements);
				// Only the direct children of each container entry are numbered and sorted here;
				// nOrder keeps counting down across all of them.
				for (int j=eElementContainer.Count-1;j>=0;j--)
				{
					Element	xChildren = eElementContainer[j];
					for (int i=xChildren.Children.Count-1;i>=0;i--)
					{
						if (xChildren.Children[i].Order == int.MaxValue)
							xChildren.Children[i].Order = nOrder--;
					}
					xChildren.Children.Sort(SortPageElements);
				}
				// Header and footer lookup and the OPM check run after sorting so they see the
				// final tree.
				CheckOPMUsage(eElementContainer);
				FindHeadersAndFooters(eElementContainer[0]);
				if (!DisableRefresh)
					ProcessPages(bFirstPageOnly);
			}
		}
		/// <summary>
		/// Walks the whole element tree depth first; the flag is only ever set to true here, never
		/// cleared.
		/// </summary>
		void CheckOPMUsage(List<Element> eContainer)
		{
			for(int i=0;i<eContainer.Count;i++)
			{
				Element	eKid = eContainer[i];
				if (eKid.DataSource.StartsWith("OPM") && eKid.RenderOption == RenderOptions.OncePerFiber)
				{
					CreatePageForEachOPMFiber = true;
				}
				CheckOPMUsage(eKid.Children);
			}
		}
		/// <summary>
		/// An element renders only if its conditional passes; for a Once* render option the
		/// matching document flag then decides, and any other option keeps the conditional result.
		/// </summary>
		private bool CheckRenderOptions(Element kid)
		{
			bool bResult = kid.EvaluateConditional();
			if (bResult)
			{
				switch (kid.RenderOption)
				{
					case RenderOptions.OncePerReport:
						bResult = OncePerReport;
						break;
					case RenderOptions.OncePerJob:
						bResult = OncePerJob;
						break;
					case RenderOptions.OncePerRoute:
						bResult = OncePerRoute;
						break;
					case RenderOptions.OncePerCable:
						bResult = OncePerCable;
						break;
					case RenderOptions.OncePerFiber:
						bResult = OncePerFiber;
						break;
				}
			}
			return bResult;
		}
		/// <summary>
		/// Starts a new processing run with every Once* flag true so once-only elements render on
		/// the first pass.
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
		/// Each Row or Column added here is a -1 placeholder; this method only counts them and
		/// stamps each child's Row and Column, then recurses. In a container with Alignment None, a
		/// child opens a new row at column 0 when its alignment differs from the previous child's
		/// or is Top; children [Top, Left] land in rows 0 and 1, column 0.
		/// </summary>
		private void CountChildren(Element eContainer)
		{//calculate the row and column for each child
			//calculate the number of row and columns in the container
			eContainer.ChildRows.Clear();
			eContainer.ChildColumns.Clear();
			int nRow = 0;
			int nCol = 0;
			// Starts as None, so a first child whose alignment is also None takes the else branch
			// instead of opening a row.
			Element.Alignments kidAlignment = Element.Alignments.None;
			for(int i=0;i<eContainer.Children.Count;i++)
			{
				if (eContainer.Alignment == Element.Alignments.None)
				{//default all elements to vertical alignment
					if (kidAlignment != eContainer.Children[i].Alignment || eContainer.Children[i].Alignment == Element.Alignments.Top)
					{
						nCol = 0;
						nRow = eContainer.ChildRows.Count;
						eContainer.ChildRows.Add(-1);
						if (eContainer.ChildColumns.Count == 0)
							eContainer.ChildColumns.Add(-1);
					}
					else
					{
						if (eContainer.Children[i].Alignment == Element.Alignments.None)
						{//horizontal alignment
							nRow++;
							eContainer.ChildColumns.Add(-1);
						}
					}
				}
				else
				{//container is aligned horizontally
					// In a horizontally aligned container the roles swap: an alignment change or a
					// None child opens a new column at row 0, and repeated Top children step down
					// a row.
					if (kidAlignment != eContainer.Children[i].Alignment || eContainer.Children[i].Alignment == Element.Alignments.None)
					{
						nCol = eContainer.ChildColumns.Count;
						nRow = 0;
						eContainer.ChildColumns.Add(-1);
						if (eContainer.ChildRows.Count == 0)
							eContainer.ChildRows.Add(-1);
					}
					else
					{
						if (eContainer.Children[i].Alignment == Element.Alignments.Top)
						{//horizontal alignment
							nRow++;
							eContainer.ChildRows.Add(-1);
						}
					}
				}
				eContainer.Children[i].Column = nCol;
				eContainer.Children[i].Row = nRow;
				kidAlignment = eContainer.Children[i].Alignment;
				CountChildren(eContainer.Children[i]);
			}
		}
		/// <summary>
		/// The page is parented to the document, sized to PrintBounds and given the template page
		/// settings; AddPage sets Index again before adding it.
		/// </summary>
		private PageElement CreatePage()
		{
			PageElement	pg = new PageElement();
			pg.Parent = this;
			pg.Index = Pages.Count;
			pg.SetPageSize(PrintBounds);
			pg.ApplySettings(eSettings);
			return pg;
		}
		/// <summary>
		/// Page settings parsed from the last accepted template's PageSettings node.
		/// </summary>
		private Element	eSettings = null;
		XGraphics	xgrSizing = null;
		/// <summary>
		/// Draws the tag only when it is non-empty, after the page content, so the rotated
		/// transform it leaves on xgr does not affect that page's own drawing.
		/// </summary>
		private void DrawWatermark(XGraphics xgr)
		{
			if (BetaVersionTag.Length > 0)
			{
				XFont fontWatermark = new XFont("Arial", 180);
				SizeF	szWatermark = xgr.MeasureString(BetaVersionTag, fontWatermark);
				// Rotating about the page centre by minus atan(height/width) lays the text along
				// the diagonal; for an 800 by 600 page that is about -36.87 degrees. Alpha 10
				// keeps the red text very faint.
				xgr.TranslateTransform(PrintBounds.Width/2, PrintBounds.Height/2);
				xgr.RotateTransform(-Math.Atan(PrintBounds.Height/PrintBounds.Width) * 180/Math.PI);
				xgr.TranslateTransform(-1*PrintBounds.Width/2, -1*PrintBounds.Height/2);
				XStringFormat	xsfWatermark = new XStringFormat();
				xsfWatermark.Alignment = XStringAlignment.Near;
				xsfWatermark.LineAlignment = XLineAlignment.Near;
				XBrush	brWatermark = new XSolidBrush(XColor.FromArgb(10, 255, 0, 0));
				xgr.DrawString(BetaVersionTag, fontWatermark, brWatermark, new XPoint((PrintBounds.Width - szWatermark.Width)/2, (PrintBounds.Height - szWatermark.Height)/2), xsfWatermark);
			}
		}
		#region Process Page
		/// <summary>
		/// Depth-first search; when several headers or footers exist, the last one visited is the
		/// one kept.
		/// </summary>
		private void FindHeadersAndFooters(Element element)
		{
			if (element is Header)
				eHeader = element;
			else if (element is Footer)
				eFooter = element;
			for (int i=0;i<element.Children.Count;i++)
			{
				FindHeadersAndFooters(element.Children[i]);
			}
		}
		/// <summary>
		/// Lays out the top-level template children onto real pages and returns the page current at
		/// the end, which may differ from the one passed in because overflows, breaks and table
		/// splits replace it through ref.
		/// </summary>
		Element LayoutPage(ref Element page, int nFiber)
		{//place Elements on page
			// Each new page starts again from this data index, so data rows are not skipped when
			// an element moves to a following page.
			int nDataIndexSave = page.DataIndex; //save incase a new page is inserted
			bool	bEvaluateHeaderFooter = false;
			Element	eRetried = null;
			for (int i=0;i<eElementContainer[nFiber].Children.Count;i++)
			{
				Element	eKid = eElementContainer[nFiber].Children[i];
				// Runs only for the first child processed after a page change; for a ResetPage
				// that child is the same element again. Cover pages, headers and footers do not
				// trigger adding the header and footer.
				if (bEvaluateHeaderFooter == true)
				{
					if (!(eKid is CoverPage || eKid is Header || eKid is Footer))
					{
						if (eHeader != null)
							((PageElement)page).AddHeaderFooter(eHeader);
						if (eFooter != null)
							((PageElement)page).AddHeaderFooter(eFooter);
					}
				}
				bEvaluateHeaderFooter = false;
				if (CheckRenderOptions(eKid))
				{
					eKid.Parent = page;
					LayoutActions layout = LayoutPageElements(eKid);
					switch (layout)
					{
						case LayoutActions.ResetPage:
							{//create new page that element will belong to
								// The element did not fit. It is tried again on a fresh page. If
								// it cannot fit on an empty page either, it is placed there as it is.
								if (eKid == eRetried)
								{
									page.AddElement(eKid);
									break;
								}
								eRetried = eKid;
								i--; //reprocess this child
								page = AddPage();
								page.DataIndex = nDataIndexSave;
								bEvaluateHeaderFooter = true;
								break;
							}
						case LayoutActions.PageBreak:
							{
								page.AddElement(eKid);
								page = AddPage();
								page.DataIndex = nDataIndexSave;
								bEvaluateHeaderFooter = true;
								break;
							}
						case LayoutActions.None:
						default:
							{
								page.AddElement(eKid);
								break;
							}
					}
					if (eKid is Table)
					{
						((Table)eKid).SplitTable(ref page, nDataIndexSave, nFiber);
					}
				}
			}
			return page;
		}
		/// <summary>
		/// Recursively positions an element and its subtree. For a container the result is the last
		/// child's result, which is how a PageBreak added as a cover page's last child reaches
		/// LayoutPage.
		/// </summary>
		LayoutActions	LayoutPageElements(Element eContainer)
		{
			LayoutActions	layoutResult = LayoutActions.None;
			if (eContainer == null)
				return layoutResult;
			if (eContainer is PageBreak)
			{
				return LayoutActions.PageBreak;
			}
			eContainer.RenderElement = CheckRenderOptions(eContainer);
			if (eContainer.RenderElement == false)
				return layoutResult;
			eContainer.PositionElement(xgrSizing);
			if(eContainer.Parent is PageElement)
			{//Position element & check to see if new page is needed
				switch (eContainer.Alignment)
				{//set x position
					case Element.Alignments.Left:
					case Element.Alignments.Right:
					case Element.Alignments.Bottom:
					case Element.Alignments.HorizCenter:
					case Element.Alignments.VertCenter:
					case Element.Alignments.Center:
						break;
					case Element.Alignments.Top:
						// Only Top-aligned elements placed directly on a page are checked: with
						// page height 1000 and bottom offset 50, Y 900 and height 120 give 1020 >
						// 950, so ResetPage.
						if (eContainer.Y + eContainer.Height > eContainer.Parent.Height - eContainer.Parent.BottomOffset)
						{
							return LayoutActions.ResetPage;
						}
						break;
				}
			}
			for(int i=0;i<eContainer.Children.Count;i++)
			{
				Element	eKid = eContainer.Children[i];
				layoutResult = LayoutPageElements(eKid);
			}
			return layoutResult;
		}
	
		/// <summary>
		/// Called after the first pass so Once* elements stop rendering; the argument is not read.
		/// </summary>
		private void SetRenderFlags(int nRow)
		{
			OncePerReport = false;
			OncePerJob = false;
			OncePerRoute = false;
			OncePerCable = false;
			OncePerFiber = false;
		}
		/// <summary>
		/// Computes the grid, then sizes the tree against the current page; the page margins are
		/// saved first and restored after, so ResetPositions and SizeElement cannot change them.
		/// </summary>
		private void SizeElements(Element eContainer)
		{
			if (eContainer == null)
				return;
			CountChildren(eContainer);
			float	fHorizOffset = Pages[CurrentPage].LeftOffset;
			float	fVertOffset = Pages[CurrentPage].TopOffset;
			float	fRightOffset = Pages[CurrentPage].RightOffset;
			float	fBottomOffset = Pages[CurrentPage].BottomOffset;
			Pages[CurrentPage].ResetPositions(eContainer);
			eContainer.SizeElement(xgrSizing);
			Pages[CurrentPage].LeftOffset = fHorizOffset;
			Pages[CurrentPage].TopOffset = fVertOffset;
			Pages[CurrentPage].RightOffset = fRightOffset;
			Pages[CurrentPage].BottomOffset = fBottomOffset;
		}
		#endregion
		/// <summary>
		/// Ascending Order comparison used by List.Sort.
		/// </summary>
		private int SortPageElements(Element a, Element b)
		{
			return a.Order.CompareTo(b.Order);
		}
		/// <summary>
		/// Accepts a template only when its root Template element has an attribute named version
		/// (any case) with the exact value 1.0.0.0.
		/// </summary>
		private	bool VerifyVersion(XmlDocument xDoc)
		{
			XmlNode	xNode = xDoc.SelectSingleNode("Template");
			if (xNode.Attributes.Count > 0)
			{
				for (int i=0;i<xNode.Attributes.Count;i++)
				{
					string	sName = xNode.Attributes[i].Name.ToLower();
					string	sVal = xNode.Attributes[i].Value;
					if (sName == "version" && sVal == "1.0.0.0")
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// A missing PageSettings node leaves eSettings as a blank Element, because ParseXML
		/// returns at once on null.
		/// </summary>
		private void LoadSettings(XmlNode settings)
		{
			eSettings = new Element();
			ParseXML(ref eSettings, settings);
		}
		/// <summary>
		/// Attributes are applied first, then each child node by its name through ParseXMLValue;
		/// text nodes are named #text and match no setting.
		/// </summary>
		private void ParseXML(ref Element root, XmlNode node)
		{
			if (node == null)
				return;
			//looks at the nodes attribues
			if (node.Attributes != null)
			{
				if (node.Attributes.Count > 0)
				{
					for (int i=0;i<node.Attributes.Count;i++)
						ParseXMLValue(ref root, node.Attributes[i]);
				}
			}
			if (node.HasChildNodes)
			{
				for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
				{
					ParseXMLValue(ref root, child);
				}
			}
		}
		private void ParseXMLValue(ref Element root, XmlNode node)
		{
			//Only use Node value if it is not empty.  Otherwise always use the InnerText
			string	sValue = node.Value;
			if ((sValue == null) || (sValue.Length == 0))
				sValue = node.InnerText;
			if (sValue.Length == 0)
				return;
			switch (node.Name.ToLower())
			{
				case "alignment":
				{
					// An alignment value is first looked up as a key in the settings registry, and
					// the stored value replaces it when one is found.
					string sSetting = GetSettingsValue(sValue);
					if (sSetting.Length > 0) sValue = sSetting;
					root.Alignment = (Element.Alignments)GetENum(typeof(Element.Alignments), sValue);
					break;
				}
				case "alignimage":
				{
					((ImageElement)root).SetAlignment(sValue);
					break;
				}
				case "aligntext":
				{
					root.AlignText = (Element.Alignments)GetENum(typeof(Element.Alignments), sValue);
					break;
				}
				case "backcolor":
				{
					// A comma after the first character means an r,g,b triple, so 255,0,0 gives
					// red; otherwise the text is taken as a color name such as Red.
					if (sValue.IndexOf(",") > 0)
					{
						string[]	sColor = sValue.Split(",".ToCharArray());
						if (sColor.Length >= 3)
							root.BackColor = Color.FromArgb(System.Convert.ToInt32(sColor[0]), System.Convert.ToInt32(sColor[1]), System.Convert.ToInt32(sColor[2]));
					}
					else
						root.BackColor = Color.FromName(sValue);
					break;
				}
				case "borderstyle":
				{
					root.BorderStyle = (Element.BorderStyles)GetENum(typeof(Element.BorderStyles), sValue);
					break;
				}
				case "conditional":
				{
					root.Conditional = sValue;
					break;
				}
				case "datasource":
				{
					root.DataSource = sValue;
					break;
				}
				case "datarelation":
				{
					((Column)root).DataRelation = sValue;
					break;
				}
				case "direction":
				{
					root.Direction = sValue;
					break;
				}
				case "field":
				{
					// Field becomes the Text only when no Text is set yet; a text value parsed
					// later still overwrites it.
					if (root.Text.Length == 0) //Text always overrides Field
						root.Text = sValue;
					root.Field = sValue;
					break;
				}
				case "filename":
				{
					root.FileName = sValue;
					break;
				}
				case "fontsize":
				{
					// The new Font takes the FontStyle current at this moment, so a fontstyle
					// value parsed after fontsize does not reach this Font here.
					root.Font = new System.Drawing.Font(root.Font.Name, (float)System.Convert.ToDouble(sValue), root.FontStyle);
					break;
				}
				case "fontstyle":
				{
					// Style flags are only added, never removed; the words are matched as
					// substrings in any case.
					if (sValue.ToLower().IndexOf("underlined") >= 0)
						root.FontStyle |= System.Drawing.FontStyle.Underline;
					if (sValue.ToLower().IndexOf("bold") >= 0)
						root.FontStyle |= System.Drawing.FontStyle.Bold;
					break;
				}
				case "forecolor":
				{
					if (sValue.IndexOf(",") > 0)
					{
						string[]	sColor = sValue.Split(",".ToCharArray());
						if (sColor.Length >= 3)
							root.ForeColor = Color.FromArgb(System.Convert.ToInt32(sColor[0]), System.Convert.ToInt32(sColor[1]), System.Convert.ToInt32(sColor[2]));
					}
					else
						root.ForeColor = Color.FromName(sValue);
					break;
				}
				case "format":
				{
					root.Format = sValue;
					break;
				}
				case "function":
				{
					root.Function = sValue;
					break;
				}
				case "height":
				{
					root.OrigHeight = (float)System.Convert.ToDouble(sValue);
					break;
				}
				case "isbase64":
				{
					((ImageElement)root).IsBase64 = sValue.ToLower().StartsWith("t");
					break;
				}
				case "maintainrows":
				{
					((Column)root).MaintainRows = sValue.ToLower().StartsWith("t");
					break;
				}
				case "maxheight":
				{
					root.MaxHeight = System.Convert.ToInt32(sValue);
					break;
				}
				case "maxwidth":
				{
					root.MaxWidth = System.Convert.ToInt32(sValue);
					break;
				}
				case "merge":
				{
					((Column)root).Merge = (Column.MergeStyle)GetENum(typeof(Column.MergeStyle), sValue);
					break;
				}
				case "order":
				{
					root.Order = System.Convert.ToInt32(sValue);
					break;
				}
				case "padding":
				{
					root.SetPadding(sValue);
					break;
				}
				case "positioning":
				{
					root.PositionBy = (Element.Positioning)GetENum(typeof(Element.Positioning), sValue);
					break;
				}
				case "renderoption":
				{
					root.RenderOption = (Element.RenderOptions)GetENum(typeof(Element.RenderOptions), sValue);
					break;
				}
				case "requiredelement":
				{
					root.RequiredElement = sValue.ToLower().StartsWith("t");
					break;
				}
				case "showhighlighted":
				{
					root.ShowHighlighted = sValue.ToLower().StartsWith("t");
					break;
				}
				case "sizing":
				{
					((ImageElement)root).Sizing = (ImageElement.ImageSizing)GetENum(typeof(ImageElement.ImageSizing), sValue);
					break;
				}
				case "text":
				{
					root.Text = sValue;
					break;
				}
				case "wavelength":
				{
					root.Wavelength = sValue;
					break;
				}
				case "width":
				{
					root.OrigWidth = (float)System.Convert.ToDouble(sValue);
					break;
				}
				case "wrap":
				{
					root.Wrap = sValue.ToLower().StartsWith("t");
					break;
				}
				case "x":
				{
					root.X = (float)System.Convert.ToDouble(sValue);
					break;
				}
				case "x2":
				{
					root.Width = (float)System.Convert.ToDouble(sValue);
					break;
				}
				case "y":
				{
					root.Y = (float)System.Convert.ToDouble(sValue);
					break;
				}
				case "y2":
				{
					root.Height = (float)System.Convert.ToDouble(sValue);
					break;
				}
			}
		}
		/// <summary>
		/// Builds the element tree from template XML. A node with attributes becomes a new child of
		/// the current container; an attribute-less node other than pagebreak adds nothing and its
		/// children go to the current container.
		/// </summary>
		private void ReadElements(XmlNode node, Element Parent)
		{
			if (node == null)
				return;
			Element	eContainer = Parent;
			if (node.Name.ToLower() == "template")
			{
				// A nested Template node with a FileName pulls in another template's Body from
				// Templates\Elements beside the executable, reading it into the current container
				// without adding an element.
				XmlNode	xAtt = node.Attributes.GetNamedItem("FileName");
				if (xAtt != null)
				{
					string	sFile = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath),@"Templates\Elements\" + xAtt.Value);
					if (File.Exists(sFile))
					{
						XmlDocument xDoc = new XmlDocument();
						xDoc.Load(sFile);
						XmlNode	xBody = xDoc.SelectSingleNode("Template/Body");
						if (xBody != null)
							ReadElements(xBody, eContainer);
					}
				}
			}
			else
			{
				if (node.Attributes.Count > 0)
				{ 
					eContainer = eContainer.AddChild(node.Name);
					ParseXML(ref eContainer, node);
				}
				else
				{
					if (node.Name.ToLower() == "pagebreak")
						eContainer = eContainer.AddChild(node.Name);
				}
			}
			if (node.HasChildNodes)
			{
				for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
				{//insert children (going up)
					ReadElements(child, eContainer);
				}
			}
			// A cover page gets a trailing PageBreak after its children. If the cover page had
			// attributes the break is its own last child, otherwise it is added to the parent.
			if (node.Name.ToLower() == "coverpage")
				eContainer = eContainer.AddChild("PageBreak");
		}
		#region Process Pages

		/// <summary>
		/// Full layout run: fresh pages, reset Once* flags, size the template page against the
		/// first page, lay it out, then number the pages from 1.
		/// </summary>
		public void ProcessPages(bool bFirstPageOnly)
		{
			//Process template pages into preview pages
			Pages.Clear();
			ClearRenderFlags();
			// AddPage also makes the new page current, which SizeElements relies on through
			// CurrentPage.
			Element pgParent = AddPage();
			pgParent.Text = "Page " + Pages.Count.ToString();
			SizeElements(eElementContainer[0]);
			LayoutPage(ref pgParent, 0);
			//Update page indexes and titles
			for (int i=0;i<Pages.Count;i++)
			{
				PageElement	pg = Pages[i];
				pg.UpdatePageData(pg, i+1);
			}
			// AddPage guarantees at least one page, so CurrentPage always ends at 0 and the
			// preview refreshes.
			int nFirstPage = 0;
			if (nFirstPage < Pages.Count)
				CurrentPage = nFirstPage;
			else
				CurrentPage = 0;
		}
		#endregion
		/// <summary>
		/// Each PageElement becomes one PDF page sized to PrintBounds; CurrentPage is moved to each
		/// page before it renders and is left on the last page.
		/// </summary>
		public void SavePDF(string sFile)
		{
			PdfSharp.Pdf.PdfDocument doc = new PdfSharp.Pdf.PdfDocument();
			for (int i=0;i<Pages.Count;i++)
			{
				PdfSharp.Pdf.PdfPage page = new PdfSharp.Pdf.PdfPage();
				page.Width = PrintBounds.Width;
				page.Height = PrintBounds.Height;
				doc.Pages.Add(page);
				XGraphics xgr = XGraphics.FromPdfPage(page);
				CurrentPage = i;
				Pages[i].Render(xgr);
				DrawWatermark(xgr);
			}
			doc.Save(sFile);
		}
		public string GetPDF()
		{
			PdfSharp.Pdf.PdfDocument doc = new PdfSharp.Pdf.PdfDocument();
			for (int i=0;i<Pages.Count;i++)
			{
				PdfSharp.Pdf.PdfPage page = new PdfSharp.Pdf.PdfPage();
				page.Width = PrintBounds.Width;
				page.Height = PrintBounds.Height;
				doc.Pages.Add(page);
				XGraphics xgr = XGraphics.FromPdfPage(page);
				CurrentPage = i;
				Pages[i].Render(xgr);
				DrawWatermark(xgr);
			}
			MemoryStream stream = new MemoryStream();
			// The stream is saved without closing so it can be rewound and read back as the
			// returned string.
			doc.Save(stream, false);
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			StreamReader reader = new StreamReader(stream);
			string sContent = reader.ReadToEnd();
			reader.Close();
			stream.Close();
			return sContent;
		}
		private void pd_BeginPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
		{
		}
		/// <summary>
		/// Renders the current page, then advances and asks for another page while any remain; with
		/// 3 pages, pages 0 and 1 set HasMorePages and page 2 ends the job.
		/// </summary>
		private void pd_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
		{
			XGraphics xgr = XGraphics.FromGraphics(e.Graphics, new PdfSharp.Drawing.XSize(Pages[CurrentPage].Width,Pages[CurrentPage].Height));
			Pages[CurrentPage].Render(xgr);
			DrawWatermark(xgr);
			if (CurrentPage < Pages.Count-1)
			{
				CurrentPage++;
				e.HasMorePages = true;
			}
		}
		private void pd_EndPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
		{
		}
		public void Print(PrinterSettings ps)
		{//make sure page size is set to PrintBounds before calling this
			System.Drawing.Printing.PrintDocument pd = new PrintDocument();
			pd.PrinterSettings = ps;
			pd.BeginPrint += new System.Drawing.Printing.PrintEventHandler(pd_BeginPrint);
			pd.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(pd_PrintPage);
			pd.EndPrint += new System.Drawing.Printing.PrintEventHandler(pd_EndPrint);
			// Printing starts from the first page because pd_PrintPage advances CurrentPage
			// itself.
			CurrentPage = 0;
			pd.Print();
			// PrintDocument.Print runs the whole job before returning, so the handlers can be
			// detached here; a new delegate over the same method removes the one added.
			pd.BeginPrint -= new System.Drawing.Printing.PrintEventHandler(pd_BeginPrint);
			pd.PrintPage -= new System.Drawing.Printing.PrintPageEventHandler(pd_PrintPage);
			pd.EndPrint -= new System.Drawing.Printing.PrintEventHandler(pd_EndPrint);
		}
		/// <summary>
		/// Draws only the current page, and only when CurrentPage is a valid index into Pages.
		/// </summary>
		internal override void Render(XGraphics xgr)
		{
			if (Pages != null && CurrentPage >= 0 && CurrentPage < Pages.Count)
			{
				Pages[CurrentPage].Render(xgr);
				DrawWatermark(xgr);
			}
		}
		PdfSharp.Forms.PagePreview	ppc;
		RectangleF	boundsRect;
		/// <summary>
		/// Bounds come from the default printer, and a one-page PDF of that size supplies the
		/// measuring surface until LoadTemplates rebuilds it.
		/// </summary>
		public Document(PdfSharp.Forms.PagePreview pagePreview)
		{
			ppc = pagePreview;
			SetPrinterBounds();
			PdfSharp.Pdf.PdfDocument doc = new PdfSharp.Pdf.PdfDocument();
			PdfSharp.Pdf.PdfPage page = new PdfSharp.Pdf.PdfPage();
			page.Width = PrintBounds.Width;
			page.Height = PrintBounds.Height;
			doc.Pages.Add(page);
			xgrSizing = XGraphics.FromPdfPage(page);
		}
		public string BetaVersionTag
		{
			get	{return msBetaVersionTag;}
			set	{msBetaVersionTag = value;}
		}
		string	msBetaVersionTag = "";
		#region PageElement Properties
		int	nPrevReportCoverID = -1;
		int	nPrevJobCoverID = -1;
		int	nPrevRouteCoverID = -1;
		int	nPrevCableCoverID = -1;
		int	nPrevFiberCoverID = -1;
		/// <summary>
		/// Reads and writes the flag of the page at CurrentPage.
		/// </summary>
		public bool ContainsData 
		{
			get {return Pages[CurrentPage].ContainsData;}
			set {Pages[CurrentPage].ContainsData = value;}
		}
		bool	bCreatePageForEachOPMFiber = false;
		public bool CreatePageForEachOPMFiber
		{
			get {return bCreatePageForEachOPMFiber;}
			set {bCreatePageForEachOPMFiber = value;}
		}
		int	nCurrentPage = -1;
		/// <summary>
		/// Every assignment refreshes the preview, including each step of saving and printing.
		/// </summary>
		public int CurrentPage
		{//Page index in Pages
			get	{return nCurrentPage;}
			set	
			{	
				nCurrentPage = value;
				Preview.Refresh();
			}
		}
		DataSet ds = new DataSet();
		public System.Data.DataSet	Data
		{//Pointer to the supplied Data
			get	{return ds;}
		}
		bool	bDisableRefresh = false;
		public bool DisableRefresh
		{
			get {return bDisableRefresh;}
			set {bDisableRefresh = value;}
		}
		Element	eFooter = null;
		public Elements.Element Footer
		{
			get	{return eFooter;}
		}
		Element	eHeader = null;
		public Element Header
		{
			get	{return eHeader;}
		}
		int	nHighlightedItem = -1;
		public int HighlightedItem
		{
			get	{return nHighlightedItem;}
			set {nHighlightedItem = value;}
		}
		bool	bOncePerReport = true;
		public bool OncePerReport
		{
			get	{return bOncePerReport;}
			set	{bOncePerReport = value;}
		}
		bool	bOncePerJob = true;
		public bool OncePerJob
		{
			get	{return bOncePerJob;}
			set	{bOncePerJob = value;}
		}
		bool	bOncePerRoute = true;
		public bool OncePerRoute
		{
			get	{return bOncePerRoute;}
			set {bOncePerRoute = value;}
		}
		bool	bOncePerCable = true;
		public bool OncePerCable
		{
			get	{return bOncePerCable;}
			set	{bOncePerCable = value;}
		}
		bool	bOncePerFiber = true;
		public bool OncePerFiber
		{
			get {return bOncePerFiber;}
			set	{bOncePerFiber = value;}
		}
		int	nParentID = -1;
		public int ParentID
		{
			get {return nParentID;}
			set {nParentID = value;}
		}
		List<PageElement> pgs = new List<PageElement>();
		public List<PageElement> Pages
		{
			get	{return pgs;}
		}
		public PdfSharp.Forms.PagePreview Preview
		{
			get {return ppc;}
		}
		public System.Drawing.RectangleF PrintBounds
		{
			get	{return boundsRect;}
		}
		public void SetPrinterBounds()
		{
			System.Drawing.Printing.PrinterSettings ps = new PrinterSettings();
			SetPrinterBounds(ps);
		}
		public void SetPrinterBounds(System.Drawing.Printing.PrinterSettings ps)
		{
			System.Drawing.RectangleF pb1;
			// In landscape the printable area's width and height are swapped, so an 850 by 1100
			// area gives 1100 by 850 bounds.
			if (ps.DefaultPageSettings.Landscape)
			{
				pb1 = new RectangleF(0,0,
					ps.DefaultPageSettings.PrintableArea.Height, ps.DefaultPageSettings.PrintableArea.Width);
			}
			else
			{
				pb1 = new RectangleF(0,0,
					ps.DefaultPageSettings.PrintableArea.Width, ps.DefaultPageSettings.PrintableArea.Height);
			}
			boundsRect = pb1;
		}
		public DataSet Settings
		{
			get	{return settings;}
			set	{settings = value;}
		}
		DataSet	settings = null;
		List<string>	sTemplates = new List<string>();
		public List<string>	Templates
		{	
			get {return sTemplates;}
		}
		Dictionary<string, string> dUserData = new Dictionary<string, string>();
		public Dictionary<string, string>	UserData
		{	
			get {return dUserData;}
			set {dUserData = value;}
		}
		Dictionary<string, System.Drawing.Image> dImages = new Dictionary<string, System.Drawing.Image>();
		public Dictionary<string, System.Drawing.Image>	Images
		{	
			get {return dImages;}
		}
		List<int>	nWaveLengths = new List<int>();
		public List<int> WaveLengths
		{
			get {return nWaveLengths;}
		}
		/// <summary>
		/// Appends a page, makes it current and titles it with its 1-based number, for example Page
		/// 3 for the third page.
		/// </summary>
		public PageElement AddPage()
		{
			PageElement	pg = CreatePage();
			pg.Index = Pages.Count;
			Pages.Add(pg);
			CurrentPage = Pages.Count-1;
			pg.Text = "Page " + Pages.Count.ToString();
			return Pages[CurrentPage];
		}
		#endregion
		/// <summary>
		/// Matches a public field name of the given enum type exactly and case-sensitively, and
		/// returns null when nothing matches.
		/// </summary>
		internal object GetENum(Type type, string sValue)
		{
			FieldInfo[] fi = type.GetFields();
			foreach (FieldInfo field in fi)
			{
				if (field.Name == sValue)
				{
					object o = field.GetValue(type);
					return o;
				}
			}
			return null;
		}
		/// <summary>
		/// Usable height of a fresh page: for a height of 1100, padding of 50 and 50, a header of
		/// 80 and a footer of 60, this gives 860.
		/// </summary>
		public float GetNewPageSpace()
		{
			float	fHt = PrintBounds.Height;
			if (eSettings != null)
				fHt -= eSettings.TopPadding + eSettings.BottomPadding;
			if (eHeader != null)
				fHt -= eHeader.Height;
			if (eFooter != null)
				fHt -= eFooter.Height;
			return fHt;
		}
		/// <summary>
		/// Finds a public property by exact name and returns its value as text, or an empty string
		/// when no property matches.
		/// </summary>
		internal string GetProperty(object target, string sValue)
		{
			Type	typeInfo = target.GetType();
			PropertyInfo[] fi = typeInfo.GetProperties();
			foreach (PropertyInfo field in fi)
			{
				if (field.Name == sValue)
				{
					object o = field.GetValue(target, null);
					return o.ToString();
				}
			}
			return "";
		}
		/// <summary>
		/// Looks up Field in the Key column of the TRMRegistry settings table and returns the first
		/// row's Value, or an empty string. Single quotes are doubled for the RowFilter expression,
		/// so a'b becomes Key='a''b'.
		/// </summary>
		internal string GetSettingsValue(string Field)
		{
			string sValue = "";
			if (Settings != null && Settings.Tables.Contains("TRMRegistry"))
			{
				DataView	dView = new DataView(Settings.Tables["TRMRegistry"]);
				dView.RowFilter = "Key='" + (Field == null ? "" : Field.Replace("'", "''")) + "'";
				if (dView.Count > 0)
					sValue = dView[0]["Value"].ToString();
			}
			return sValue;
		}
		public string GetUserValue(string sKey)
		{
			if (dUserData.ContainsKey(sKey))
				return dUserData[sKey];
			else
				return "";
		}
		/// <summary>
		/// The current page is marked as containing data only if the element and every ancestor up
		/// to the root have RequiredElement set; one false anywhere in the chain gives false.
		/// </summary>
		internal void SetContainsData(Element element)
		{
			bool bRequired = element.RequiredElement;
			Element	p = element;
			while (p != null)
			{
				bRequired = bRequired && p.RequiredElement;
				p = p.Parent;
			}
			ContainsData = bRequired;
		}
		/// <summary>
		/// Adds the key or overwrites its value; GetUserValue returns an empty string for keys
		/// never set.
		/// </summary>
		public void SetUserValue(string sKey, string sValue)
		{
			if (!dUserData.ContainsKey(sKey))
				dUserData.Add(sKey, sValue);
			else
				dUserData[sKey] = sValue;
		}
	}
}
