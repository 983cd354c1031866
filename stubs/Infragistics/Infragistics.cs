/*
 * Stand-in for the Infragistics WinForms controls (UltraGauge, UltraToolTipManager, UltraButton), which can't be had here.
 * Plain WinForms with only the types and members that TRMPreview's PageProgress and TRMPreviewCtl use: the gauge draws its dial
 * and needles, the tooltip manager hands its text to a WinForms ToolTip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.UltraGauge.Resources;

namespace Infragistics.Win
{
	public enum ToolTipImage { Default }
	public enum DefaultableBoolean { Default, True, False }
	public enum ToolTipDisplayStyle { Standard, Office2007 }
	public class Appearance { }
}

namespace Infragistics.Win.Misc
{
	public class UltraButton : Button { }
}

namespace Infragistics.Win.UltraWinToolTip
{
	public class UltraToolTipInfo
	{
		public UltraToolTipInfo(string toolTipText, ToolTipImage image, string title, DefaultableBoolean enabled)
		{
			ToolTipText = toolTipText;
			ToolTipTitle = title;
		}
		public string ToolTipText { get; set; }
		public string ToolTipTitle { get; set; }
	}

	public class UltraToolTipManager : Component
	{
		ToolTip tip = new ToolTip();
		public UltraToolTipManager(IContainer container) { container.Add(this); }
		public Appearance Appearance { get; set; }
		public Control ContainingControl { get; set; }
		public ToolTipDisplayStyle DisplayStyle { get; set; }
		public void SetUltraToolTip(Control control, UltraToolTipInfo info)
		{
			tip.ToolTipTitle = info.ToolTipTitle;
			tip.SetToolTip(control, info.ToolTipText);
		}
		protected override void Dispose(bool disposing) { if (disposing) tip.Dispose(); base.Dispose(disposing); }
	}
}

namespace Infragistics.UltraGauge.Resources
{
	public enum Measure { Pixels, Percent }
	public enum RadialLabelOrientation { Horizontal }
	public enum Gradient { Horizontal }

	public class BrushElement { }
	public class SolidFillBrushElement : BrushElement { public Color Color { get; set; } }
	public class SimpleGradientBrushElement : BrushElement
	{
		public Color StartColor { get; set; }
		public Color EndColor { get; set; }
		public Gradient GradientStyle { get; set; }
	}
	public class StrokeElement { public BrushElement BrushElement { get; set; } }

	public class Margin
	{
		public Margin(double left, double top, double right, double bottom, Measure measure) { }
	}

	public class Dial { public BrushElement BrushElement { get; set; } }
	public class RadialGauge
	{
		public Dial Dial { get; } = new Dial();
		public Margin Margin { get; set; }
		public List<RadialGaugeScale> Scales { get; } = new List<RadialGaugeScale>();
	}
	public class NumericAxis { public double StartValue { get; set; } public double EndValue { get; set; } }
	public class ScaleLabels
	{
		public BrushElement BrushElement { get; set; }
		public double Extent { get; set; }
		public Font Font { get; set; }
		public double Frequency { get; set; }
		public RadialLabelOrientation Orientation { get; set; }
		public double SpanMaximum { get; set; }
	}
	public class Tickmarks
	{
		public BrushElement BrushElement { get; set; }
		public StrokeElement StrokeElement { get; set; }
		public double StartExtent { get; set; }
		public double EndExtent { get; set; }
		public int StartWidth { get; set; }
		public int EndWidth { get; set; }
		public double Frequency { get; set; }
	}
	public class RadialGaugeScale
	{
		public List<NumericAxis> Axes { get; } = new List<NumericAxis>();
		public double StartAngle { get; set; }
		public double EndAngle { get; set; }
		public ScaleLabels Labels { get; } = new ScaleLabels();
		public Tickmarks MajorTickmarks { get; } = new Tickmarks();
		public Tickmarks MinorTickmarks { get; } = new Tickmarks();
		public List<RadialGaugeNeedle> Markers { get; } = new List<RadialGaugeNeedle>();
	}
	public class NeedleAnchor
	{
		public BrushElement BrushElement { get; set; }
		public Measure RadiusMeasure { get; set; }
	}
	public class RadialGaugeNeedle
	{
		public NeedleAnchor Anchor { get; } = new NeedleAnchor();
		public BrushElement BrushElement { get; set; }
		public bool AllowDrag { get; set; }
		public int StartExtent { get; set; }
		public int MidExtent { get; set; }
		public int EndExtent { get; set; }
		public int StartWidth { get; set; }
		public int MidWidth { get; set; }
		public int EndWidth { get; set; }
		public int Precision { get; set; }
		public double Value { get; set; }
		public Measure WidthMeasure { get; set; }
	}
}

namespace Infragistics.Win.UltraWinGauge
{
	public class UltraGauge : Control
	{
		public List<RadialGauge> Gauges { get; } = new List<RadialGauge>();

		public UltraGauge() { DoubleBuffered = true; }

		static Color ColorOf(BrushElement brush, Color fallback)
		{
			SolidFillBrushElement solid = brush as SolidFillBrushElement;
			return solid != null ? solid.Color : fallback;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle r = new Rectangle(0, 0, Width - 1, Height - 1);
			float cx = Width / 2f, cy = Height / 2f, radius = Math.Min(Width, Height) / 2f;
			foreach (RadialGauge gauge in Gauges)
			{
				using (Brush dial = new SolidBrush(ColorOf(gauge.Dial.BrushElement, Color.Black)))
					e.Graphics.FillEllipse(dial, r);
				foreach (RadialGaugeScale scale in gauge.Scales)
				{
					double end = scale.Axes.Count > 0 ? scale.Axes[0].EndValue : 100;
					foreach (RadialGaugeNeedle needle in scale.Markers)
					{
						double angle = (scale.StartAngle + (scale.EndAngle - scale.StartAngle) * needle.Value / end) * Math.PI / 180;
						float length = radius * needle.EndExtent / 100f;
						using (Pen pen = new Pen(ColorOf(needle.BrushElement, Color.Red), 2))
							e.Graphics.DrawLine(pen, cx, cy, cx + (float)(Math.Cos(angle) * length), cy + (float)(Math.Sin(angle) * length));
					}
				}
			}
		}
	}
}
