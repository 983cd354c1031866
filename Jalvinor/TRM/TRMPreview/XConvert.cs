using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;

namespace Jalvinor.TRM.TRMPreview
{
	/// <summary>
	/// System.Drawing to PdfSharp conversions that the PdfSharp build the code was written for made implicitly.
	/// </summary>
	internal static class XConvert
	{
		public static XPen Pen(Pen pen)
		{
			return new XPen(XColor.FromArgb(pen.Color.ToArgb()), pen.Width);
		}

		public static XBrush Brush(Brush brush)
		{
			SolidBrush solid = brush as SolidBrush;
			return new XSolidBrush(XColor.FromArgb(solid != null ? solid.Color.ToArgb() : Color.Black.ToArgb()));
		}

		/// <summary>A negative width or height gives an empty rectangle, as GDI+ draws nothing for one.</summary>
		public static XRect Rect(RectangleF r) { return new XRect(r.X, r.Y, Math.Max(0, r.Width), Math.Max(0, r.Height)); }
		public static XPoint Point(PointF p) { return new XPoint(p.X, p.Y); }
		public static XSize Size(Size s) { return new XSize(s.Width, s.Height); }
		public static SizeF SizeF(XSize s) { return new SizeF((float)s.Width, (float)s.Height); }

		public static XImage Image(Image image)
		{
			MemoryStream ms = new MemoryStream();
			image.Save(ms, ImageFormat.Png);
			ms.Position = 0;
			return XImage.FromStream(ms);
		}

		/// <summary>The size of text wrapped at word breaks to the given width.</summary>
		public static SizeF MeasureString(XGraphics xgr, string text, XFont font, int width)
		{
			double lineHeight = xgr.MeasureString("X", font).Height, maxWidth = 0, lineWidth = 0;
			int lines = 1;
			foreach (string word in text.Split(' '))
			{
				double w = xgr.MeasureString(lineWidth > 0 ? " " + word : word, font).Width;
				if (lineWidth > 0 && lineWidth + w > width)
				{
					lines++;
					lineWidth = xgr.MeasureString(word, font).Width;
				}
				else
				{
					lineWidth += w;
				}
				maxWidth = Math.Max(maxWidth, lineWidth);
			}
			return new SizeF((float)maxWidth, (float)(lines * lineHeight));
		}
	}
}
