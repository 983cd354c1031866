using System;
using System.Drawing;
using System.Windows.Forms;
using PdfSharp.Forms;

namespace Jalvinor.TRM.TRMPreview
{
	/// <summary>
	/// A small popup that sets the zoom of a page preview: a slider for the percentage and buttons for
	/// the fitted zooms. It closes when it loses the focus.
	/// </summary>
	internal class PreviewZoom : Form
	{
		private PagePreview preview;
		private TrackBar tbZoom = new TrackBar();

		public PreviewZoom(PagePreview pagePreview)
		{
			preview = pagePreview;
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			StartPosition = FormStartPosition.Manual;
			ShowInTaskbar = false;
			ClientSize = new Size(200, 75);
			tbZoom.SetBounds(0, 0, 200, 45);
			tbZoom.Minimum = 10;
			tbZoom.Maximum = 300;
			tbZoom.TickFrequency = 10;
			tbZoom.Value = Math.Max(10, Math.Min(300, preview.ZoomPercent));
			tbZoom.ValueChanged += delegate { preview.ZoomPercent = tbZoom.Value; };
			Button btnWidth = new Button();
			btnWidth.SetBounds(0, 45, 100, 30);
			btnWidth.Text = "Fit Width";
			btnWidth.Click += delegate { preview.Zoom = Zoom.BestFit; Close(); };
			Button btnPage = new Button();
			btnPage.SetBounds(100, 45, 100, 30);
			btnPage.Text = "Show Page";
			btnPage.Click += delegate { preview.Zoom = Zoom.FullPage; Close(); };
			Controls.AddRange(new Control[] { tbZoom, btnWidth, btnPage });
			Deactivate += delegate { Close(); };
		}
	}
}
