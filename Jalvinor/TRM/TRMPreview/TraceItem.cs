/*
 * Ties a trace file to its drawn OTDR trace and draws that trace's events as a marked line on a
 * report page. TraceItem loads or wraps the trace and stamps it with the job taken from the file's
 * location data. EventLine asks the document for the traces tied to it, takes the first, and turns
 * its events into LineEvent points while positioning, then paints those points while rendering.
 * TLine is a plain line given in percentages of its parent. Positioning must run before rendering,
 * because Render only reads the coordinates and points that PositionElement stored.
 */
namespace Jalvinor.TRM.TRMPreview {
	using System;
    using Jalvinor.TRM;
	using System.Collections.Generic;
	using System.Drawing;
	using Jalvinor.Windows.Otdr;
	using Jalvinor.CF.OTDR.Logic;
	using Jalvinor.CF.TestData;
	using Jalvinor.CF.AutoTest.Logic;
	using Jalvinor.TRM.RulesSelection;
	using System.Windows.Forms;

	public class TraceItem {
		CDrawnTrace cTrace;
		FileItem fi;

		/// <summary>
		/// Loads the trace through General.OpenFile and sets its JobSite from the location data
		/// read for the same file name.
		/// </summary>
		public TraceItem( FileItem fi ) {
			Item = fi;
			Trace = General.OpenFile( fi.FileName ) as CDrawnTrace;

			Jalvinor.CF.TestData.LocationData location = new Jalvinor.CF.TestData.LocationData( fi.FileName );
			if (Trace != null)
				Trace.JobSite = location.Job;
		}
		
		/// <summary>
		/// Wraps an already loaded trace, which must be a CDrawnTrace or the cast throws; JobSite
		/// still comes from the file item's location data.
		/// </summary>
		public TraceItem(FileItem fi, CTrace trace) {
			Item = fi;
			Trace = (CDrawnTrace) trace;

			Jalvinor.CF.TestData.LocationData location = new Jalvinor.CF.TestData.LocationData( fi.FileName );
			Trace.JobSite = location.Job;

		}

		public CDrawnTrace Trace { get {return cTrace; }set{cTrace = value; }}
		public FileItem Item { get {return fi;} set{fi=value;} }
	}

#region TLine

	internal class TLine : Element {
		public TLine() {
			PositionBy = Positioning.Percentage;
		}

		/// <summary>
		/// Keeps X and Y across the base positioning, so the percentage values set for this line
		/// survive it and Render can turn them into page coordinates.
		/// </summary>
		internal override void PositionElement(PdfSharp.Drawing.XGraphics xgr) {
			float x = X, y = Y;

			base.PositionElement (xgr);

			X = x; Y = y;
		}

		/// <summary>
		/// Percentages become page units against the parent: a parent at X 50 with width 400 and an
		/// X of 25 gives 50 + 400 * 25 / 100 = 150.
		/// </summary>
		internal override void Render(PdfSharp.Drawing.XGraphics xgr) {
			this.x = Parent.X + Parent.Width * X / 100;
			this.y = Parent.Y + Parent.Height * Y / 100;
			this.x2 = Parent.X + Parent.Width * X2 / 100;
			this.y2 = Parent.Y + Parent.Height * Y2 / 100;

			float x = this.ScaleValue( this.x );
			float y = this.ScaleValue( this.y );
			float x2 = this.ScaleValue( this.x2 );
			float y2 = this.ScaleValue( this.y2 );

			xgr.DrawLine(XConvert.Pen(this.ForePen),x,y,x2,y2);
		}

		float x, y, x2, y2;
	}

#endregion		//	TLine

#region EventLine

	internal class EventLine : Element {
		/// <summary>
		/// Rebuilds the points on every call; with no trace the list stays empty and all
		/// coordinates stay zero.
		/// </summary>
		internal override void PositionElement(PdfSharp.Drawing.XGraphics xgr) {
			x = y = x2 = y2 = w = 0;
			points.Clear();
			List<Jalvinor.Windows.Otdr.CDrawnTrace> traceItems = Doc.GetTraces( this );
			if (traceItems.Count>0) {
				Jalvinor.Windows.Otdr.CDrawnTrace trace = traceItems[0];
				x = Parent.X + Parent.Width * X / 100;
				y = Parent.Y + Parent.Height * Y/ 100;
				x2 = Parent.X + Parent.Width * X2 / 100;
				y2 = Parent.Y + Parent.Height * Y2 / 100;
				w = Parent.Width * 1.0F / 100;		//	width of mark;

				float nLinkLength = trace.LinkLength.GetInUnits(Jalvinor.TRM.AppSettings.TRMRegistry.DistanceUnits);
				points.Add(new LineEvent(0,x,y,null,true));
				float fPrev = 0;
				float fDist;
				for (int n = 0; n < trace.Events.Count; n++) {
					fDist = trace.Events[n].Location.GetInUnits(Jalvinor.TRM.AppSettings.TRMRegistry.DistanceUnits);
					// The first event only seeds fPrev. Each later event sits at its share of the
					// link length and is labeled with the span from the previous event: a 10 km
					// link with events at 0, 2.5 and 6 puts points at 25% and 60%, labeled 2.50
					// and 3.50. A positive distance over a zero link length gives an infinite x,
					// which Render skips.
					if (n>0) {
						float fFrac = fDist/nLinkLength;
						float fActualDist = fDist - fPrev;
						SizeF sizef = XConvert.SizeF(xgr.MeasureString(fActualDist.ToString("0.00"),Font));
						points.Add(new LineEvent(fActualDist,x+(x2-x)*fFrac,y,trace.Events[n]));
					}
					fPrev = fDist;
				}
				points.Add(new LineEvent(nLinkLength,x2,y2,null,true));
			}
			// Span labels sit below the line, each centered between the previous point and its own
			// point, so neighboring labels can collide.
			List<RectangleF> items = new List<RectangleF>();
			float xPrev = 0;
			for (int n = 0; n < points.Count; n++) {
				LineEvent lineEvent = points[n];
				float xCurr = lineEvent.PointF.X;
				if (!lineEvent.TopOfLine) {
					SizeF sizef = XConvert.SizeF(xgr.MeasureString(lineEvent.ToString(),Font));
					float fLeft = (float)(xPrev + (xCurr-xPrev)/2.0F - sizef.Width/2.0F);

					// Walks back through the labels already placed; while the new label's top-left
					// corner lies inside one, it drops by one text height, and it only moves to an
					// earlier label once it is clear of this one.
					int k = items.Count - 1;
					while (k >= 0) {
						PointF pointF = new PointF(fLeft,lineEvent.PointF.Y + lineEvent.TextOffset);
						if (!items[k].Contains(pointF)) {
							k--;
						} else {
							lineEvent.TextOffset += sizef.Height;
						}
					}
					items.Add(new RectangleF(fLeft,lineEvent.PointF.Y + lineEvent.TextOffset,sizef.Width,sizef.Height));
				}
				xPrev = xCurr;
			}
		}

		/// <summary>
		/// Draws the base line, then a square marker per point: red for events that fail on loss,
		/// the fore brush for the two ends, green for the rest.
		/// </summary>
		internal override void Render(PdfSharp.Drawing.XGraphics xgr) {
			if (Parent != null) {
				PdfSharp.Drawing.XFont xfont = new PdfSharp.Drawing.XFont(Font.Name,ScaleValue((float)Font.Size));
				float px = ScaleValue(x);
				float py = ScaleValue(y);
				float px2 = ScaleValue(x2);
				float py2 = ScaleValue(y2);
				float wScaled = ScaleValue(this.w);
				xgr.DrawLine(XConvert.Pen(this.BackPen),px,py,px2,py2);
				float xPrev = 0;
				for (int n = 0; n < points.Count; n++) {
					LineEvent lineEvent = points[n];
					var xtemp = lineEvent.PointF.X;
					if (float.IsInfinity(xtemp)) continue;
					PointF pointf = new PointF(ScaleValue(lineEvent.PointF.X),ScaleValue(lineEvent.PointF.Y));
					float fCurrX = pointf.X;
					if ((lineEvent.Event != null) && lineEvent.Event.IsLossFail) {
						xgr.DrawRectangle((PdfSharp.Drawing.XBrush)PdfSharp.Drawing.XBrushes.Red,pointf.X - wScaled/2,pointf.Y - wScaled/2,wScaled,wScaled);
					} else if (lineEvent.TopOfLine) {
						xgr.DrawRectangle(XConvert.Brush(ForeBrush),pointf.X - wScaled/2,pointf.Y - wScaled/2,wScaled,wScaled);
					} else {
						xgr.DrawRectangle((PdfSharp.Drawing.XBrush)PdfSharp.Drawing.XBrushes.Green,pointf.X - wScaled/2,pointf.Y - wScaled/2,wScaled,wScaled);
					}
					
					// End labels go 20 units above the line; span labels go below it, pushed down
					// by the offset found while positioning, and reflective events also get a
					// vertical tick across the line.
					if (lineEvent.TopOfLine) {
						xgr.DrawString(lineEvent.ToString(),xfont,XConvert.Brush(this.ForeBrush),pointf.X,pointf.Y - 20);
					} else {
						SizeF sizef = XConvert.SizeF(xgr.MeasureString(lineEvent.ToString(),xfont));
						float left = (float)(xPrev + (fCurrX-xPrev)/2.0F - sizef.Width/2.0F);
					
						xgr.DrawString(lineEvent.ToString(),xfont,XConvert.Brush(this.ForeBrush),left,pointf.Y + ScaleValue(lineEvent.TextOffset) + 10);
						if (lineEvent.Event.IsReflective) {
							xgr.DrawLine(XConvert.Pen(this.BackPen),pointf.X,pointf.Y - 10,pointf.X,pointf.Y + 10);
						}
					}
					xPrev = fCurrX;
				}
			}
		}

		private float x,y,x2,y2,w;
		private List<LineEvent> points = new List<LineEvent>();
	}

	/// <summary>
	/// One point on the event line: its position, the distance shown as its label, the extra
	/// downward label offset, and its event, which is null for the two ends.
	/// </summary>
	internal class LineEvent {
		PointF pt;
		float fDistance;
		float fTextOffset;
		bool bTopOfLine;
		Jalvinor.CF.OTDR.Logic.CEvent eventObj;

		public PointF PointF {get{return this.pt;} set{pt = value;}}
		public float Distance {get{return fDistance;} set{fDistance = value;}}
		public float TextOffset {get{return fTextOffset;} set{fTextOffset = value;}}
		public bool TopOfLine {get{return bTopOfLine;}}
		public Jalvinor.CF.OTDR.Logic.CEvent Event {get{return eventObj;}set{eventObj = value;}}

		/// <summary>
		/// Leaves TopOfLine false, so the point is treated as an event span with its label below
		/// the line.
		/// </summary>
		public LineEvent(float Distance, float X, float Y, CEvent Event) {
			this.eventObj = Event;
			this.fDistance = Distance;
			pt = new PointF(X,Y);
		}

		public LineEvent(float Distance, float X, float Y, CEvent Event, bool TopOfLine) {
			this.eventObj = Event;
			this.bTopOfLine = TopOfLine;
			this.fDistance = Distance;
			pt = new PointF(X,Y);
		}

		public override string ToString() {
			return this.fDistance.ToString("0.00");
		}
	}

#endregion

}
