/*
 * Sizes and draws a text label whose numbered placeholders are filled from a comma-separated
 * parameter list. SizeElement and Render do the same substitution, so the size measured matches
 * the text drawn.
 */
namespace Jalvinor.TRM.TRMPreview
{
    using System;
    using System.Drawing;
    using PdfSharp;
    using PdfSharp.Pdf;
    using PdfSharp.Drawing;

    using Jalvinor.CF.AutoTest.Logic;
    using Jalvinor.CF.TestData;
    using Jalvinor.CF.OTDR.Logic;

    internal class Label: Element
    {
        #region Element

        internal override void SizeElement(XGraphics xgr)
        {
            //	Test Length
            if (MaxLength > 0)
            {
                // Cuts Text at the last space or punctuation within MaxLength, unless that break
                // falls more than ten characters short of the limit. With MaxLength 30, a break at
                // 25 keeps 25 characters plus "...", while a break at 15 keeps all 30.
                int n;
                if (Text.Length > MaxLength)
                {
                    n = Text.Substring(0,MaxLength).LastIndexOfAny(" .,;".ToCharArray());
                    if (n < 0 || n < MaxLength - 10) n = MaxLength;
                    Text = Text.Substring(0,n) + "...";
                }
            }

            string txt = this.Text;	//	default...

            // Placeholder {n} takes the nth parameter: "wavelength" inserts the document's
            // wavelength for this label, and "direction" inserts AZ when the label sits in an AZ
            // section and ZA otherwise; any other name leaves the placeholder as written.
            if (Parameters.Length > 0)
            {
                string[] parms = Parameters.Split(",".ToCharArray());
                for (int n = 0; n < parms.Length; n++)
                {
                    string pname = "{" + n.ToString() + "}";
                    int nIndex = txt.IndexOf(pname);
                    if (nIndex >= 0)
                    {
                        switch (parms[n].ToLower())
                        {
                            case "wavelength" :
                                txt = txt.Replace(pname,Doc.GetWaveLength(this));
                                break;
                            case "direction" :
                                txt = txt.Replace(pname,(Doc.GetSectionTypes(this).Contains(PageSection.SectionTypes.AZ) ? "AZ" : "ZA"));
                                break;
                        }
                    }
                }
            }
            // Spaces are measured as '#', so each counts with the width of that glyph.
            txt = txt.Replace(" ", "#");
            SizeF size = XConvert.SizeF(xgr.MeasureString(txt,Font));
            if (Wrap)
            {
                // A negative MaxWidth means no set limit: the width comes from the nearest sized
                // ancestor, less its padding and the parent's offsets, and text wraps at 90% of
                // it.
                float fMax = MaxWidth;
                if (this.MaxWidth < 0)
                {
                    SizingParent sp = new SizingParent();
                    GetParentWithSize(Parent,ref sp);
                    fMax = sp.ParentWithWidth.ContentRect.Width - sp.HorizPadding - Parent.LeftOffset - Parent.RightOffset;

                }
                size = XConvert.MeasureString(xgr,txt,Font,(int)(fMax*0.9));
            }
            Width = size.Width + LeftPadding + RightPadding;
            Height = size.Height + TopPadding + BottomPadding;
            base.SizeElement (xgr);
        }

        internal override void Render(XGraphics xgr)
        {
            PdfSharp.Drawing.XFont xfont = new PdfSharp.Drawing.XFont(Font.Name,ScaleValue((float)Font.Size));
            float x = ScaleValue(X);
            float y = ScaleValue(Y);
            float w = ScaleValue(Width);
            float h = ScaleValue(Height);

            string txt = this.Text;

            if (Parameters.Length > 0)
            {
                string[] parms = Parameters.Split(",".ToCharArray());
                for (int n = 0; n < parms.Length; n++)
                {
                    string pname = "{" + n.ToString() + "}";
                    int nIndex = txt.IndexOf(pname);
                    if (nIndex >= 0)
                    {
                        switch (parms[n].ToLower())
                        {
                            case "wavelength" :
                                txt = txt.Replace(pname,Doc.GetWaveLength(this));
                                break;
                            case "direction" :
                                txt = txt.Replace(pname,(Doc.GetSectionTypes(this).Contains(PageSection.SectionTypes.AZ) ? "AZ" : "ZA"));
                                break;
                        }
                    }
                }
            }
            // Empty text draws nothing, not even what the base element draws.
            if (txt.Length > 0)
            {
                base.Render (xgr);

                // Wrapped text goes in a box ten units taller than measured; unwrapped text is
                // drawn from its top-left point.
                if (Wrap)
                {
                    //	x,y unchanged
                    //	height increased
                    //	width unchanged
                    xgr.DrawString(txt,xfont,XConvert.Brush(this.ForeBrush),XConvert.Rect(new RectangleF(x,y,w,h+10)),XStringFormats.TopLeft);
                }
                else
                {
                    xgr.DrawString(txt,xfont,XConvert.Brush(this.ForeBrush),XConvert.Point(new PointF(x,y)),XStringFormats.TopLeft);
                }
            }
        }

        #endregion	//	Element
	}
}
