/*
 * Draws a line with ForePen; X, Y, Width and Height are percentages of the parent box that give
 * the start and end points. For example, X 50 with parent X 10 and width 200 gives 110.
 */
using PdfSharp.Drawing;

namespace Elements.Objects{
  class Line : Element{
	float x, y, x2, y2;

	internal override void SizeElement(XGraphics xgr){
	}

	internal override void PositionElement(XGraphics xgr){
	}

	internal override void Render(PdfSharp.Drawing.XGraphics xgr){
		x = Parent.X + (float)(Parent.Width * X) / 100.0f;
		y = Parent.Y + (float)(Parent.Height * Y) / 100.0f;
		x2 = Parent.X + (float)(Parent.Width * Width) / 100.0f;
		y2 = Parent.Y + (float)(Parent.Height * Height) / 100.0f;

		xgr.DrawLine(ForePen, x, y, x2, y2);
	}
  }
}
