/*
 * Positions a cover page as any element would, then marks it with the document as holding data.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Elements{
  // CoverPage Element
  //*************************************************************************************************
  public class CoverPage: Element{
	internal override void PositionElement(XGraphics xgr){
		base.PositionElement(xgr);
		Doc.SetContainsData(this);
	}
  }
}
