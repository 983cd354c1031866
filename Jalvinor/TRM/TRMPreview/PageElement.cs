/*
 * Represents one printed page and spreads its content over more pages when it overflows.
 * LayoutPage positions each child subtree in turn. When the document may not resize elements and
 * the content no longer fits, it creates a page after this one with copies of the base page's
 * header and footer, and moves the overflowing child and everything after it there with their
 * sizes reset. SizePage sets the page to the full paper size before layout.
 */
namespace Jalvinor.TRM.TRMPreview
{
    using System;
    using PdfSharp;
    using PdfSharp.Pdf;
    using PdfSharp.Drawing;

    using Jalvinor.CF.AutoTest.Logic;
    using Jalvinor.CF.TestData;
    using Jalvinor.CF.OTDR.Logic;
    using System.Windows.Forms;

	#region PageElement

	public class PageElement: Element {

		public int PageIndex {
			get {
				// One-based: the first page in the document's list returns 1.
				return Doc.Pages.IndexOf(this) + 1;
			}
		}
		public bool ContainsData {
			get {
				return bContainsData;
			}
			set {
				bContainsData = value;
			}
		}
		public Element Footer {
			get {
				return eFooter;
			}
			set {
				eFooter = value;
			}
		}
		public Element Header {
			get {
				return eHeader;
			}
			set {
				eHeader = value;
			}
		}
		public int BaseIndex {
			get {
				return mnBaseIndex;
			}
			set {
				mnBaseIndex = value;
			}
		}
		public Element PageSettings {
			get { 
				return eSettings; 
			}
			set {
                eSettings = value;
			}
		}

		internal void LayoutPage(XGraphics xgr) {

            for (int i = 0; i < Children.Count; i++)
            {
                this.mnCurrentChild = i;
                var child = this.Children[i];
                this.LayoutKids(child, xgr);
                //
                // Handle page breaks if the element cannot fit on the page
                //
                if (!this.Doc.AllowSizing)
                {
                    if (this.TopOffset + this.BottomOffset > this.ContentRect.Height)       // sum top and bottom section height is larger than content height
                    {
                        // Headers and footers sit among the children, so they are counted to tell
                        // whether a real section came before this one: with one header and one
                        // footer, i of 2 is the first section and stays, while i of 3 starts a new
                        // page.
                        int headerAndFooterCount = 0;
                        for (int j = 0; j < this.Children.Count; j++)
                        {
                            if (this.Children[j] is Footer || this.Children[j] is Header)
                            {
                                headerAndFooterCount++;
                            }
                        }
                        if(i - headerAndFooterCount > 0)                                // is this at least the second section?
                        {
                            PageElement page = this.CreateNewPage(true);
                            this.mnCurrentChild--; // Insurance in case the next element has also size
                            // After the decrement, moving starts at index i, so the overflowing
                            // child goes to the new page too; the child list then shrinks and the
                            // loop ends.
                            this.MoveChildren(page);
                        }
                    }
                }            
            }
        }
        
        private void LayoutKids(Element kid, XGraphics xgr)
        {
            // A child rejected by the render options is not positioned, and neither are its
            // descendants.
            if (this.Doc.CheckRenderOptions(kid))
            {

                kid.PositionElement(xgr);
                for (int i = 0; i < kid.Children.Count; i++)
                {
                    this.LayoutKids(kid.Children[i], xgr);
                }
            }
        }

        internal void SizePage(XGraphics xgr){

            // Starts from the full paper size before the document applies its own page sizing.
            this.X = 0;
            this.Y = 0;
            this.Width = (float)xgr.PageSize.Width;
            this.Height = (float)xgr.PageSize.Height;

            this.Doc.SizePage(this);
        }



        /// <summary>
        /// Counts the children that are neither header nor footer.
        /// </summary>
        internal int GetBiologicalKids()
        {
            int retval = 0;
            for(int i = 0;i<Children.Count;i++)
            {
                if (!(Children[i] is Footer) && !(Children[i] is Header))
                    retval++;
            }
            return retval;
        }

        internal PageElement CreateNewPage(bool bInsert){
            int nIndex = -1;
            // Each call moves the insert point one step further, so pages split from one page stay
            // in order: from a page at index 2, the first new page goes to 3 and the next to 4.
            // When the index would pass the end, the page is appended.
            if (bInsert) nIndex = Doc.Pages.IndexOf(this) + mnOffset++;
            if (nIndex < Doc.Pages.Count - 1) nIndex++;
            else bInsert = false;

            PageElement newPage = new PageElement();
            newPage.BaseIndex = BaseIndex;
            newPage.Doc = Doc;

            newPage.PageSettings = this.PageSettings;
            newPage.ApplySettings();
            newPage.DataIndex = this.DataIndex;
            // Header and footer come from the base page template, copied fresh and parented to the
            // new page.
            if (Doc.BasePages[BaseIndex].Header!=null)
            {
                newPage.Header = Doc.BasePages[BaseIndex].Header.Copy();
                newPage.Header.Parent = newPage;
				newPage.Children.Add(newPage.Header);
            }
            if (Doc.BasePages[BaseIndex].Footer!=null)
            {
                newPage.Footer = Doc.BasePages[BaseIndex].Footer.Copy();
                newPage.Footer.Parent = newPage;
				newPage.Children.Add(newPage.Footer);
            }

            if (bInsert)
                Doc.Pages.Insert(nIndex, newPage);
            else Doc.Pages.Add(newPage);

            return newPage;
            
        }

        internal void MoveChildren(PageElement page)
        {
            int n = this.mnCurrentChild + 1;

            while (Children.Count > n)
            {

                Children[n].Parent = page;
                this.ResetElement(Children[n]);
                page.AddElement(Children[n]);
                Children.RemoveAt(n);
            }
        }

        /// <summary>
        /// Sets sizes, limits and row and column sizes back to -1 throughout the subtree, so each
        /// moved element is measured again on its new page.
        /// </summary>
        internal void ResetElement(Element element)
        {

            element.Width = -1;
            element.Height = -1;
            element.MaxWidth = -1;
            element.MaxHeight = -1;

            for (int i = 0; i < element.ChildColumns.Count; i++)
                element.ChildColumns[i] = -1;
            for (int i = 0; i < element.ChildRows.Count; i++)
                element.ChildRows[i] = -1;


            for (int i = 0; i < element.Children.Count; i++)
                this.ResetElement(element.Children[i]);
        }

		internal void ApplySettings() {
            if (eSettings != null)
            {
                this.LeftPadding = eSettings.LeftPadding;
                this.TopPadding = eSettings.TopPadding;
                this.RightPadding = eSettings.RightPadding;
                this.BottomPadding = eSettings.BottomPadding;
                this.BackColor = eSettings.BackColor;
                this.PositionBy = eSettings.PositionBy;
                this.BorderStyle = eSettings.BorderStyle;
            }
		}
		/// <summary>
		/// Index of the child being laid out; MoveChildren moves everything after it.
		/// </summary>
		private int mnCurrentChild = -1;
        /// <summary>
        /// Number of pages already inserted after this one.
        /// </summary>
        private int mnOffset;
        private int mnBaseIndex = -1;

		#region Private Members

        private bool bContainsData = false;
		#endregion

		#region Footer/Header

		private Element eFooter = null;
		private Element eHeader = null;

		#endregion
        private Element eSettings;
	}

	#endregion	//	PageElement

}
