/*
 * Stand-in for the maker's Trace_Net drawing library (the OTDR trace graph and its event table), which can't
 * be had. Draws with PDFsharp on an XGraphics; only the members TRMPreview calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Jalvinor.CF.OTDR.Logic;
using Jalvinor.Windows.Otdr;
using PdfSharp.Drawing;

namespace Trace_Net
{
	public class TraceWavelengthComparer : IComparer<CDrawnTrace>
	{
		public int Compare(CDrawnTrace x, CDrawnTrace y) { return x.Wavelength.CompareTo(y.Wavelength); }
	}

	/// <summary>Draws the traces as level (dB) over distance in a framed grid.</summary>
	public class OTDRGraphElement
	{
		readonly CTraces[] collections;
		readonly CDrawnTrace primary;

		public OTDRGraphElement(CTraces[] collections, CDrawnTrace primary) { this.collections = collections; this.primary = primary; }

		public float Scale { get; set; } = 1;
		public bool DrawWavelengthLayer { get; set; } = true;

		public void Render(Point origin, int width, int height, XGraphics xgr, bool measureOnly)
		{
			if (measureOnly || width <= 0 || height <= 0) return;
			XFont font = new XFont("Arial", 7 * Scale);
			double top = origin.Y, left = origin.X + 30 * Scale, w = width - 30 * Scale, h = height - 14 * Scale;
			double maxDist = 0, maxDb = 1;
			foreach (CTraces c in collections)
				foreach (CTrace t in c)
				{
					if (t.DataPointCount > 0) maxDist = Math.Max(maxDist, t.PointDistance(t.DataPointCount - 1).InCurrentUnits / t.HZoomFactor);
					foreach (int p in t.DataPoints) maxDb = Math.Max(maxDb, p / 1000.0 / t.VZoomFactor);
				}
			if (maxDist <= 0) maxDist = 1;
			XPen grid = new XPen(XColors.LightGray, 0.5 * Scale);
			for (int i = 0; i <= 5; i++)
			{
				xgr.DrawLine(grid, left + w * i / 5, top, left + w * i / 5, top + h);
				xgr.DrawLine(grid, left, top + h * i / 5, left + w, top + h * i / 5);
				xgr.DrawString((maxDist * i / 5).ToString("0.##"), font, XBrushes.Black, left + w * i / 5, top + h + 8 * Scale, XStringFormats.BottomCenter);
				xgr.DrawString((-maxDb * i / 5).ToString("0.#"), font, XBrushes.Black, left - 2, top + h * i / 5, XStringFormats.CenterRight);
			}
			xgr.DrawRectangle(new XPen(XColors.Black, 0.5 * Scale), left, top, w, h);
			foreach (CTraces c in collections)
				foreach (CTrace t in c)
				{
					if (t.DataPointCount < 2) continue;
					int step = Math.Max(1, t.DataPointCount / (int)Math.Max(1, w));
					List<XPoint> pts = new List<XPoint>();
					for (int i = 0; i < t.DataPointCount; i += step)
					{
						double x = t.PointDistance(i).InCurrentUnits / t.HZoomFactor / maxDist, y = t.DataPoints[i] / 1000.0 / t.VZoomFactor / maxDb;
						if (x <= 1) pts.Add(new XPoint(left + w * x, top + h * Math.Min(1, y)));
					}
					if (pts.Count > 1) xgr.DrawLines(new XPen(XColor.FromArgb(t.TraceColor.ToArgb()), 0.75 * Scale), pts.ToArray());
				}
			if (DrawWavelengthLayer && primary != null)
				xgr.DrawString(primary.Wavelength.ToString("0") + " nm", font, XBrushes.Black, left + w - 2, top + 2, XStringFormats.TopRight);
		}
	}

	/// <summary>The key events of the traces as a table: number, location, loss, reflectance, pass/fail.</summary>
	public class OTDREventTableElement
	{
		readonly CDrawnTrace[] traces;

		public OTDREventTableElement(CDrawnTrace[] traces, CDrawnTrace primary) { this.traces = traces; }

		public float Scale { get; set; } = 1;
		public bool ShowPassFail { get; set; }
		public int RenderedHeight { get; private set; }

		public void Render(Point origin, int width, int height, XGraphics xgr, bool measureOnly)
		{
			XFont font = new XFont("Arial", 7 * Scale);
			double row = font.GetHeight() + 2 * Scale, y = origin.Y;
			string[] head = { "#", "Location", "Loss (dB)", "Refl. (dB)", "nm", ShowPassFail ? "P/F" : "" };
			double col = width / (double)head.Length;
			Action<string[], bool> line = (cells, bold) =>
			{
				if (!measureOnly)
				{
					if (bold) xgr.DrawRectangle(XBrushes.LightGray, origin.X, y, width, row);
					for (int i = 0; i < cells.Length; i++)
						xgr.DrawString(cells[i], font, XBrushes.Black, new XRect(origin.X + col * i, y, col, row), XStringFormats.Center);
				}
				y += row;
			};
			line(head, true);
			foreach (CDrawnTrace t in traces)
				for (int i = 0; i < t.Events.Count; i++)
				{
					CEvent e = t.Events[i];
					line(new[] { (i + 1).ToString(), e.Location.ToString("0.00", true), e.Loss.ToString("0.00"), e.IsReflective ? e.Reflectance.ToString("0.00") : "",
						t.Wavelength.ToString("0"), ShowPassFail ? (e.IsLossFail ? "Fail" : "Pass") : "" }, false);
				}
			RenderedHeight = (int)Math.Ceiling(y - origin.Y);
		}
	}
}
