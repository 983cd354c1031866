/*
 * Defines header and footer elements, both created with RequiredElement turned off.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Elements{
  public class Header : Element{
	public Header(){
		RequiredElement = false;
	}
  }
  public class Footer : Element{
	public Footer(){
		RequiredElement = false;
	}
  }
}
