/*
 * Empty marker element; Table.SplitTable adds one before each page it creates.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Elements{
	public class PageBreak : Element{
	}
}
