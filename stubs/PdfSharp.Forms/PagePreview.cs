/*
 * Stand-in for PdfSharp.Forms.PagePreview of the modified GDI build of PDFsharp the code was written for, which
 * can't be had. The host's RenderEvent draws the page into a one-page PDF made with the served PDFsharp;
 * poppler's pdftoppm turns that into a bitmap shown at the chosen zoom. GraphicsPage does the same for a
 * printer's Graphics. FontResolver serves Debian's Liberation fonts (metric-compatible with Arial, Times New
 * Roman and Courier New), which PDFsharp needs under Mono.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace PdfSharp.Forms
{
	public enum Zoom { BestFit = -1, FullPage = -3, OriginalSize = -4 }

	public class FontResolver : IFontResolver
	{
		public static string FontFolder = "/usr/share/fonts/truetype/liberation";

		public static void Install()
		{
			if (GlobalFontSettings.FontResolver == null)
				GlobalFontSettings.FontResolver = new FontResolver();
		}

		public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
		{
			string family = familyName.ToLowerInvariant();
			string face = family.Contains("courier") || family.Contains("mono") ? "LiberationMono"
				: family.Contains("times") || family.Contains("serif") && !family.Contains("sans") ? "LiberationSerif" : "LiberationSans";
			string style = isBold && isItalic ? "BoldItalic" : isBold ? "Bold" : isItalic ? "Italic" : "Regular";
			return new FontResolverInfo(face + "-" + style);
		}

		public byte[] GetFont(string faceName)
		{
			return File.ReadAllBytes(Path.Combine(FontFolder, faceName + ".ttf"));
		}

		/// <summary>Draws a page through render into a PDF and rasterises it at dpi.</summary>
		public static Bitmap RenderPage(XSize size, Action<XGraphics> render, double dpi)
		{
			Install();
			PdfDocument doc = new PdfDocument();
			PdfPage page = doc.AddPage();
			page.Width = size.Width;
			page.Height = size.Height;
			using (XGraphics xgr = XGraphics.FromPdfPage(page))
				render(xgr);
			return Rasterise(doc, dpi);
		}

		/// <summary>The first page of a PDF as a bitmap, made by poppler's pdftoppm.</summary>
		public static Bitmap Rasterise(PdfDocument doc, double dpi)
		{
			string pdf = Path.GetTempFileName(), png = pdf + "-img";
			try
			{
				doc.Save(pdf);
				ProcessStartInfo psi = new ProcessStartInfo("pdftoppm", string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"-png -singlefile -r {0:0.##} \"{1}\" \"{2}\"", Math.Max(1, dpi), pdf, png));
				psi.UseShellExecute = false;
				psi.CreateNoWindow = true;
				using (Process p = Process.Start(psi))
					p.WaitForExit();
				using (Image img = Image.FromFile(png + ".png"))
					return new Bitmap(img);
			}
			finally
			{
				File.Delete(pdf);
				File.Delete(png + ".png");
			}
		}
	}

	/// <summary>An XGraphics whose drawing lands on a GDI Graphics (a printer page) when disposed.</summary>
	public class GraphicsPage : IDisposable
	{
		readonly Graphics graphics;
		readonly XSize size;
		readonly PdfDocument doc = new PdfDocument();

		public GraphicsPage(Graphics g, XSize pageSize)
		{
			FontResolver.Install();
			graphics = g;
			size = pageSize;
			PdfPage page = doc.AddPage();
			page.Width = size.Width;
			page.Height = size.Height;
			XGraphics = XGraphics.FromPdfPage(page);
		}

		public XGraphics XGraphics { get; private set; }

		public void Dispose()
		{
			XGraphics.Dispose();
			using (Bitmap bmp = FontResolver.Rasterise(doc, 150))
				graphics.DrawImage(bmp, new RectangleF(0, 0, (float)size.Width, (float)size.Height));
		}
	}

	/// <summary>Shows one page, drawn by the RenderEvent handler, at a zoom.</summary>
	public class PagePreview : UserControl
	{
		public delegate void RenderEventHandler(XGraphics xgr);
		public event RenderEventHandler RenderEvent;

		public VScrollBar vScroll = new VScrollBar();
		HScrollBar hScroll = new HScrollBar();
		Size pageSize = new Size(595, 842);
		Zoom zoom = Zoom.BestFit;
		int zoomPercent = 100;
		Bitmap bitmap;
		bool showScrollbars;

		public PagePreview()
		{
			FontResolver.Install();
			DoubleBuffered = true;
			vScroll.Dock = DockStyle.Right;
			hScroll.Dock = DockStyle.Bottom;
			vScroll.Visible = hScroll.Visible = false;
			vScroll.ValueChanged += delegate { Invalidate(); };
			hScroll.ValueChanged += delegate { Invalidate(); };
			Controls.Add(vScroll);
			Controls.Add(hScroll);
		}

		public Color DesktopColor { get; set; } = SystemColors.ControlDark;
		public Color PageColor { get; set; } = Color.White;

		public void CheckVersion(string version)
		{
			if (version != "1.0.0.0")
				throw new ArgumentException("PagePreview version " + version + " is not supported");
		}

		/// <summary>Page size in points.</summary>
		public Size PageSize
		{
			get { return pageSize; }
			set { pageSize = value; SetZoom(); }
		}

		public Zoom Zoom
		{
			get { return zoom; }
			set { zoom = value; SetZoom(); }
		}

		public int ZoomPercent
		{
			get { return zoomPercent; }
			set { zoomPercent = Math.Max(1, value); ClearBitmap(); UpdateScrollbars(); Invalidate(); }
		}

		public bool ShowScrollbars
		{
			get { return showScrollbars; }
			set { showScrollbars = value; UpdateScrollbars(); }
		}

		/// <summary>The page's rectangle in client coordinates at the current zoom and scroll position.</summary>
		public Rectangle VirtualPage
		{
			get
			{
				int w = pageSize.Width * zoomPercent / 100, h = pageSize.Height * zoomPercent / 100;
				int x = Math.Max(4, (ClientSize.Width - w) / 2), y = 4;
				if (hScroll.Visible) x = 4 - hScroll.Value;
				if (vScroll.Visible) y = 4 - vScroll.Value;
				return new Rectangle(x, y, w, h);
			}
		}

		void SetZoom()
		{
			int w = Math.Max(1, ClientSize.Width - 8 - (showScrollbars ? vScroll.Width : 0)), h = Math.Max(1, ClientSize.Height - 8);
			if (zoom == Zoom.BestFit)
				zoomPercent = Math.Max(1, w * 100 / Math.Max(1, pageSize.Width));
			else if (zoom == Zoom.FullPage)
				zoomPercent = Math.Max(1, Math.Min(w * 100 / Math.Max(1, pageSize.Width), h * 100 / Math.Max(1, pageSize.Height)));
			else if (zoom == Zoom.OriginalSize)
				zoomPercent = 100;
			ZoomPercent = zoomPercent;
		}

		void UpdateScrollbars()
		{
			Rectangle page = new Rectangle(0, 0, pageSize.Width * zoomPercent / 100 + 8, pageSize.Height * zoomPercent / 100 + 8);
			vScroll.Visible = showScrollbars && page.Height > ClientSize.Height;
			hScroll.Visible = showScrollbars && page.Width > ClientSize.Width;
			vScroll.Maximum = Math.Max(0, page.Height);
			vScroll.LargeChange = Math.Max(1, ClientSize.Height);
			vScroll.SmallChange = 20;
			hScroll.Maximum = Math.Max(0, page.Width);
			hScroll.LargeChange = Math.Max(1, ClientSize.Width);
		}

		void ClearBitmap()
		{
			if (bitmap != null) bitmap.Dispose();
			bitmap = null;
		}

		/// <summary>Draws the page again through RenderEvent.</summary>
		public override void Refresh()
		{
			ClearBitmap();
			base.Refresh();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (zoom == Zoom.BestFit || zoom == Zoom.FullPage) SetZoom();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.Clear(DesktopColor);
			Rectangle page = VirtualPage;
			if (bitmap == null && RenderEvent != null && page.Width > 0)
			{
				try
				{
					bitmap = FontResolver.RenderPage(new XSize(pageSize.Width, pageSize.Height), x => RenderEvent(x), 72.0 * zoomPercent / 100);
				}
				catch (Exception ex)
				{
					Trace.WriteLine("PagePreview: " + ex.Message);
				}
			}
			using (Brush b = new SolidBrush(PageColor))
				e.Graphics.FillRectangle(b, page);
			if (bitmap != null)
				e.Graphics.DrawImage(bitmap, page);
		}
	}
}
