/*
 * Measures a page-number label during layout and, at draw time, replaces its "#" marker with the
 * page index before drawing it. Sizing must run before rendering, because it rewrites Text so that
 * each run of "#" becomes a single "#".
 */
using System;
using PdfSharp.Drawing;

namespace Jalvinor.TRM.TRMPreview
{
	internal class PageNumber : Element
	{
		public PageNumber()
		{
		}

		#region Element Overrides

		/// <summary>
		/// Size the element. Calls sizeelements for all the elements that this
		/// contains.
		/// </summary>
		/// <param name="xgr">The PdfSharp XGraphics to use to size the element and its members.</param>
		internal override void SizeElement(XGraphics xgr)
		{
			// Start with the text
			string s = this.Text;
			// The size comes from the text before the "#" runs are collapsed, so a marker such as
			// "##" adds its full measured width.
			System.Drawing.SizeF sf = XConvert.SizeF(xgr.MeasureString(s, this.Font));
			this.Width = sf.Width + (this.LeftPadding + this.RightPadding);
			this.Height = sf.Height + (this.TopPadding + this.BottomPadding);

			int pos = s.IndexOf("##");	// A hack to get Report to create ##5 under the cursor
			while (pos >= 0)
			{
				// Each pass halves a run, so "####" becomes "##" and then "#". The loop stops only
				// when no "##" remains.
				s = s.Replace("##", "#");
				pos = s.IndexOf("##");
			}
			this.Text = s;

			base.SizeElement (xgr);
		}

		/// <summary>
		/// Render this PageNumber; fill in with the actual page number.
		/// </summary>
		/// <param name="xgr">The PdfSharp XGraphics to use to size the element and its members.</param>
		internal override void Render(XGraphics xgr)
		{
			XFont f = new XFont(this.Font.Name, this.ScaleValue((float)this.Font.Size));
			float x = this.ScaleValue(this.X);
			float y = this.ScaleValue(this.Y);
			float w = this.ScaleValue(this.Width);
			float h = this.ScaleValue(this.Height);
			string s = this.Text;
			PageElement pe = GetPageElement(this);
			// Every "#" becomes the page index, so "Page #" on index 3 becomes "Page 3".
			s = this.Text.Replace("#", pe.PageIndex.ToString());
			// Empty text skips the base rendering as well as the string.
			if (s.Length > 0)
			{
				base.Render (xgr);
				if (this.Wrap)
					xgr.DrawString(s, f, XConvert.Brush(this.ForeBrush), XConvert.Rect(new System.Drawing.RectangleF(x, y, w, h + 10)), XStringFormat.TopLeft);
				else
					xgr.DrawString(s, f, XConvert.Brush(this.ForeBrush), XConvert.Point(new System.Drawing.PointF(x, y)), XStringFormat.TopLeft);
			}
		}
		#endregion
	}
}
