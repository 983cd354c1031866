/*
 * Measures text plus padding to size a label, optionally wrapping it to the nearest ancestor with
 * a positive width. Positioning can re-center it horizontally within its parent. Rendering draws
 * the text into a rectangle when wrapping, or at a point otherwise, and skips empty text.
 */
using System;
using System.Drawing;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Elements{
	/// <summary>
	/// Text element sized to its text and padding, wrapping to the nearest sized ancestor.
	/// </summary>
	class Label : Element{
		internal override void SizeElement(XGraphics xgr){
			string sTextCopy = Text;
			// Spaces become "#" so the measured width covers the whole text.
			sTextCopy = sTextCopy.Replace(" ", "#");
			SizeF size = xgr.MeasureString(sTextCopy, Font);
			if(Wrap){
				Element tempElement = this;
				// Climbs parents until one has a positive width; ends null if none does.
				for(float f = tempElement.Width; tempElement != null && f <= 0; tempElement = tempElement.Parent, f = tempElement != null ? tempElement.Width : 0);

				if(tempElement != null && tempElement.Width > 0 && size.Width > (tempElement.Width - (tempElement.LeftOffset + tempElement.RightOffset))){
					Width = Math.Min(size.Width, tempElement.Width - (tempElement.LeftOffset + tempElement.RightOffset));
					size = xgr.MeasureString(sTextCopy, Font, (int)Width);
				}
			}
			// The clamped Width only bounds the second measurement; here it is replaced by the
			// measured size plus padding.
			Width = size.Width + (LeftPadding + RightPadding);
			Height = size.Height + (TopPadding + BottomPadding);
			base.SizeElement(xgr);
		}

		internal override void PositionElement(XGraphics xgr){
		  base.PositionElement(xgr);

		  if(Text.Length > 0){
			switch(AlignText){
			case Alignments.HorizCenter:
				{
				SizeF size = xgr.MeasureString(Text, Font, (int)Width);
				// Centering sets X from the parent's X and width.
				X = Parent.X + (Parent.Width / 2.0f) - (size.Width / 2.0f);
				break;
				}
			}
		  }
		}

		internal override void Render(XGraphics xgr){
		  if(Text.Length > 0){
			base.Render(xgr);

			if(Wrap){
				// The rectangle lets DrawString break lines within Width.
				xgr.DrawString(Text, Font, ForeBrush,
					new RectangleF(X, Y, Width, Height + 10), XStringFormats.TopLeft);
			}else{
				xgr.DrawString(Text, Font, ForeBrush,
					new PointF(X, Y), XStringFormats.TopLeft);
			}
		  }
		}
	}
}
