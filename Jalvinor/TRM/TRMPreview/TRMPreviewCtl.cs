/*
 * A page preview for a multi-page report document. The control hosts a PdfSharp PagePreview and
 * gives it a Document built around that preview. All navigation inputs set the document's
 * zero-based CurrentPage and call pagePreview.Refresh. On each render, pagePreview_RenderEvent
 * brings the buttons, slider and goto box back in line with that page before the document draws
 * itself. The zoom handlers change Zoom or ZoomPercent, then decide whether scrollbars are needed
 * by comparing the virtual page with the preview size.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using PdfSharp.Drawing;
using PdfSharp.Forms;
using PdfSharp.Pdf;

using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinToolTip;

namespace Jalvinor.TRM.TRMPreview
{
	/// <summary>
	/// Summary description for TRMPreviewCtl.
	/// </summary>
	public class TRMPreviewCtl : System.Windows.Forms.UserControl
	{
		#region Enums
		/// <summary>
		/// Zoom Levels
		/// </summary>
		public enum eZoomLevel
		{
			/// <summary>
			/// Fit as much as can be fit without vertical scrolling
			/// </summary>
			BestFit,
			/// <summary>
			/// Show a full page at a time
			/// </summary>
			FullPage
		}
		/// <summary>
		/// Buttons to show on the preview
		/// </summary>
		[Flags]
		public enum eButtonStyles
		{
			/// <summary>
			/// No buttons
			/// </summary>
			None = 1,
			/// <summary>
			/// Next/Prev
			/// </summary>
			NextPrev = 2,
			/// <summary>
			/// Goto Page
			/// </summary>
			Goto = 4,
			/// <summary>
			/// Slider among other things
			/// </summary>
			Slider = 8,
		}
		#endregion
		#region Fields
		/// <summary>
		/// Document to preview
		/// </summary>
		private Document doc = null;
		private System.ComponentModel.IContainer components;
		private PdfSharp.Forms.PagePreview pagePreview;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		/// <summary>
		/// Holds one-based page numbers, so it is converted to and from the zero-based CurrentPage.
		/// </summary>
		private System.Windows.Forms.TrackBar tbPage;
		private System.Windows.Forms.TextBox txtGoto;
		/// <summary>
		/// Delays the goto box: the page changes one second after the last keystroke.
		/// </summary>
		private System.Windows.Forms.Timer timer1;
		private Infragistics.Win.Misc.UltraButton btnPrev;
		private Infragistics.Win.Misc.UltraButton btnNext;
		private System.Windows.Forms.Panel pnlZoomControl;
		private System.Windows.Forms.Button btnZoomMinus;
		private System.Windows.Forms.Button btnZoomPlus;
		private System.Windows.Forms.Button btnFitHeight;
		private System.Windows.Forms.Button btnFitWidth;
		private Infragistics.Win.UltraWinToolTip.UltraToolTipManager ToolTipMgr;
		private bool mbAllowZoom = true;
		/// <summary>
		/// Defaults to NextPrev only, so the goto box and slider are off until ButtonStyle is set.
		/// </summary>
		private eButtonStyles eButtons = eButtonStyles.NextPrev;
		#endregion
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public TRMPreviewCtl()
		{
			InitializeComponent();
			pagePreview.CheckVersion("1.0.0.0");
			pagePreview.ShowScrollbars = this.AutoScroll;
			// Must come after InitializeComponent, because the document is bound to the
			// pagePreview created there.
			doc = new Document(pagePreview);
		}
		#endregion
		#region Properties
		/// <summary>
		/// Allow zooming via keyboard
		/// </summary>
		public bool AllowZoom
		{
			get { return mbAllowZoom; }
			set {
				mbAllowZoom = value;
				// Also blocks the right-click zoom popup, because ShowZoomControl checks
				// AllowZoom.
				pnlZoomControl.Visible = mbAllowZoom;
			}
		}
		/// <summary>
		/// Get/set which buttons will be present when the control is drawn
		/// </summary>
		public eButtonStyles ButtonStyle
		{
			get { return eButtons; }
			set { 
				this.eButtons = value;
				panel1.Visible = ((eButtons & eButtonStyles.NextPrev) == eButtonStyles.NextPrev);
				panel2.Visible = ((eButtons & eButtonStyles.Slider) == eButtonStyles.Slider);
				// txtGoto sits inside panel1, so it can only be shown when NextPrev is also set.
				txtGoto.Visible = panel1.Visible && ((eButtons & eButtonStyles.Goto) == eButtonStyles.Goto);
				SizeButtons();
			}
		}
		/// <summary>
		/// Get at the underlying document in case it must have named destinations added
		/// </summary>
		public Document Document { get { return doc; } }
		/// <summary>
		/// Get the displayed rectangle in its native coordinates.
		/// </summary>
		public RectangleF PreviewRect { get { return (RectangleF)pagePreview.VirtualPage; } }
		/// <summary>
		/// Wrapper for pagePreview.ShowScrollbars
		/// </summary>
		public bool ShowScrollbars { get { return pagePreview.ShowScrollbars; } set { pagePreview.ShowScrollbars = value; } }
		#endregion
		#region Methods
		/// <summary>
		/// Parses text as a one-based page, clamps it to the page count and stores it zero-based.
		/// For example, "7" with 5 pages becomes 5, so CurrentPage is 4. With no pages the clamp
		/// gives 0 and CurrentPage becomes -1, which the render handler skips.
		/// </summary>
		private void SetPage(string sPage)
		{
			// Stops the goto timer, which would otherwise keep ticking every second, and cancels a
			// pending tick after Enter.
			timer1.Enabled=false;
			if (sPage.Length > 0)
			{
				try
				{
					// Non-numeric or overflowing text throws here and lands in the empty catch, so
					// the current page is kept.
					int nPage = Convert.ToInt32(sPage);
					nPage = Math.Max(1, nPage);
					nPage = Math.Min(this.Document.Pages.Count, nPage);
					if (this.Document.CurrentPage != nPage-1 || txtGoto.Text != nPage.ToString())
					{
						this.Document.CurrentPage = nPage - 1;
						// Repaints, and the render handler rewrites the box text if the value was
						// clamped.
						this.pagePreview.Refresh();
					}
					txtGoto.SelectionStart = txtGoto.Text.Length;
				}
				// an errored number is not an error
				catch
				{
				}
			}
		}
		private void ShowZoomControl(int x, int y)
		{
			if (!AllowZoom)
				return;
			// Show a little zoom control and set zoom parms
			PreviewZoom pz = new PreviewZoom(pagePreview);
			System.Drawing.Rectangle bounds = this.RectangleToScreen(pagePreview.ClientRectangle);
			// Click coordinates are relative to the preview, so they are offset by its screen
			// rectangle to place the popup under the cursor.
			pz.Location = new Point(x + bounds.Left, y + bounds.Top);
			// Modal: the control waits until the popup closes, then disposes it.
			pz.ShowDialog();
			pz.Dispose();
		}
		/// <summary>
		/// Splits the control width between the buttons. For example, with width 300 and a 40-pixel
		/// goto box: Prev is 130, the box starts at 130, and Next is 130 wide at 170. Next takes
		/// the remainder, so odd widths still fill.
		/// </summary>
		private void SizeButtons()
		{
			if ((eButtons & eButtonStyles.Goto) == eButtonStyles.Goto)
			{
				btnPrev.Width = this.Width / 2 - txtGoto.Width/2;
				txtGoto.Left = btnPrev.Width;
				btnNext.Width = this.Width - btnPrev.Width - txtGoto.Width;
				btnNext.Left = txtGoto.Left + txtGoto.Width;
			}
			else
			{
				btnPrev.Width = this.Width / 2;
				btnNext.Width = this.Width - btnPrev.Width;
				btnNext.Left = btnPrev.Width;
			}
		}
		/// <summary>
		/// Set the zoom level on the control
		/// </summary>
		/// <param name="zoom">Desired zoom level</param>
		public void SetZoom(eZoomLevel zoom)
		{
			// Scrollbars are turned on before the zoom changes. Afterwards they stay only if the
			// virtual page is larger than the preview in either direction.
			pagePreview.ShowScrollbars = true;
			if (zoom == eZoomLevel.BestFit)
				pagePreview.Zoom = Zoom.BestFit;
			else if (zoom == eZoomLevel.FullPage)
				pagePreview.Zoom = Zoom.FullPage;
			pagePreview.ShowScrollbars = pagePreview.VirtualPage.Width > pagePreview.Width
				|| pagePreview.VirtualPage.Height > pagePreview.Height;

		}

		/// <summary>
		/// Wire this up to control vertical scroll wheel scrolls
		/// </summary>
		/// <param name="e">Standard Event Parameters</param>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// Moves the vertical scrollbar by SmallChange per wheel notch. If a step up would not
			// stay above Minimum, it snaps to 0 instead. For example, Value 5 with SmallChange 10
			// goes to 0.
			if (pagePreview.ShowScrollbars)
			{
				// scrolldown
				if (e.Delta < 0 && pagePreview.vScroll.Value + pagePreview.vScroll.Height + 
					pagePreview.vScroll.SmallChange < pagePreview.vScroll.Maximum)
					 pagePreview.vScroll.Value += pagePreview.vScroll.SmallChange;
				// scrollup
				else if (e.Delta > 0 && pagePreview.vScroll.Value - pagePreview.vScroll.SmallChange > pagePreview.vScroll.Minimum)
					pagePreview.vScroll.Value -= pagePreview.vScroll.SmallChange;
				else if (e.Delta > 0)
					pagePreview.vScroll.Value = 0;
			}
			// Still raises MouseWheel for the control's own subscribers.
			base.OnMouseWheel (e);
		}

		#endregion
		#region Event Handlers
		/// <summary>
		/// Handle a click event on the preview by passing it up one level
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event parameters</param>
		private void pagePreview_Click(object sender, System.EventArgs e)
		{
			// Raises the control's own Click, so the host sees clicks on the preview surface.
			base.OnClick (e);
		}
		/// <summary>
		/// Pass up double click event
		/// </summary>
		/// <param name="sender">Standard Event Parameters</param>
		/// <param name="e">Standard Event Parameters</param>
		private void pagePreview_DoubleClick(object sender, System.EventArgs e)
		{
			base.OnDoubleClick (e);
		}

		/// <summary>
		/// Runs on every repaint of the preview. A negative CurrentPage means there is nothing to
		/// show, so neither the UI update nor the drawing happens.
		/// </summary>
		private void pagePreview_RenderEvent(XGraphics xgr)
		{
			if (doc.CurrentPage >= 0)
			{
				this.btnNext.Enabled = this.Document.CurrentPage < this.Document.Pages.Count-1;
				this.btnPrev.Enabled = this.Document.CurrentPage > 0;
				tbPage.Minimum = 1;
				// Keeps Maximum at least Minimum when the document has no pages.
				tbPage.Maximum = Math.Max(tbPage.Minimum, this.Document.Pages.Count);
				tbPage.Value = Math.Min(tbPage.Maximum, this.Document.CurrentPage+1);
				// Only assigns when different, because a text change raises TextChanged and
				// restarts the goto timer.
				if (txtGoto.Text != (this.Document.CurrentPage+1).ToString())
					txtGoto.Text = (this.Document.CurrentPage+1).ToString();
				this.doc.Render(xgr);
			}
		}

		private void panel1_Resize(object sender, System.EventArgs e)
		{
			SizeButtons();
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			// The bounds check keeps CurrentPage inside the document. The button enable states are
			// refreshed by the render handler.
			if (doc.CurrentPage < doc.Pages.Count-1)
			{
				doc.CurrentPage++;
				pagePreview.Refresh();
			}
		}

		private void btnPrev_Click(object sender, System.EventArgs e)
		{
			if (doc.CurrentPage > 0)
			{
				doc.CurrentPage--;
				pagePreview.Refresh();
			}
		}

		private void btnZoomMinus_Click(object sender, System.EventArgs e)
		{
			// Steps down by 10 only from 20 or more, so the smallest zoom is between 10 and 19.
			// For example, the designer's 43 goes 33, 23, 13 and then stops.
			if (pagePreview.ZoomPercent >= 20)
			{
				pagePreview.ZoomPercent -= 10;
				pagePreview.ShowScrollbars = pagePreview.VirtualPage.Width > pagePreview.Width
					|| pagePreview.VirtualPage.Height > pagePreview.Height;
			}
		}

		private void btnZoomPlus_Click(object sender, System.EventArgs e)
		{
			if (pagePreview.ZoomPercent < 300)
			{
				// Scrollbar visibility is decided from the size after the increase, with 24 and
				// 20 pixel margins. Stepping from below 300 allows up to 309.
				pagePreview.ZoomPercent += 10;
				pagePreview.ShowScrollbars = pagePreview.VirtualPage.Width >= pagePreview.Width - 24
					|| pagePreview.VirtualPage.Height >= pagePreview.Height - 20;
			}
		}

		private void btnFitHeight_Click(object sender, System.EventArgs e)
		{
			// A full page fits without scrolling, so the scrollbars are hidden outright.
			pagePreview.Zoom = Zoom.FullPage;
			pagePreview.ShowScrollbars = false;
		}

		private void btnFitWidth_Click(object sender, System.EventArgs e)
		{
			pagePreview.ShowScrollbars = true;
			pagePreview.Zoom = Zoom.BestFit;
			pagePreview.ShowScrollbars = pagePreview.VirtualPage.Width > pagePreview.Width
				|| pagePreview.VirtualPage.Height > pagePreview.Height;
		}

		private void tbPage_ValueChanged(object sender, System.EventArgs e)
		{
			// Also fires when the render handler sets the slider Value, which sets the same page
			// again.
			this.Document.CurrentPage = tbPage.Value-1;
			pagePreview.Refresh();
		}

		private void txtGoto_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Enter jumps at once, without waiting for the timer.
			if (e.KeyCode == Keys.Return)
				SetPage(this.txtGoto.Text);
		}

		private void txtGoto_TextChanged(object sender, System.EventArgs e)
		{
			// Restarting on each keystroke means typing "12" waits for both digits instead of
			// jumping to page 1.
			timer1.Enabled=false;
			timer1.Interval=1000;
			timer1.Enabled=true;
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// SetPage disables the timer, so each pause triggers only one jump.
			SetPage(this.txtGoto.Text);
		}

		private void pagePreview_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
				ShowZoomControl(e.X, e.Y);
		}
		#endregion
		#region Windows Forms Designer Stuff
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The container owns timer1 and ToolTipMgr. Child controls are disposed by the
				// base call.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TRMPreviewCtl));
			Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo1 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Fit Width", Infragistics.Win.ToolTipImage.Default, ((string)(null)), Infragistics.Win.DefaultableBoolean.Default);
			Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo2 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Show Page", Infragistics.Win.ToolTipImage.Default, ((string)(null)), Infragistics.Win.DefaultableBoolean.Default);
			Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo3 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Zoom In", Infragistics.Win.ToolTipImage.Default, ((string)(null)), Infragistics.Win.DefaultableBoolean.Default);
			Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo4 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Zoom Out", Infragistics.Win.ToolTipImage.Default, ((string)(null)), Infragistics.Win.DefaultableBoolean.Default);
			this.pagePreview = new PdfSharp.Forms.PagePreview();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnNext = new Infragistics.Win.Misc.UltraButton();
			this.btnPrev = new Infragistics.Win.Misc.UltraButton();
			this.txtGoto = new System.Windows.Forms.TextBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.tbPage = new System.Windows.Forms.TrackBar();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.pnlZoomControl = new System.Windows.Forms.Panel();
			this.btnFitWidth = new System.Windows.Forms.Button();
			this.btnFitHeight = new System.Windows.Forms.Button();
			this.btnZoomPlus = new System.Windows.Forms.Button();
			this.btnZoomMinus = new System.Windows.Forms.Button();
			this.ToolTipMgr = new Infragistics.Win.UltraWinToolTip.UltraToolTipManager(this.components);
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tbPage)).BeginInit();
			this.pnlZoomControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// pagePreview
			// 
			resources.ApplyResources(this.pagePreview, "pagePreview");
			this.pagePreview.BackColor = System.Drawing.SystemColors.Control;
			this.pagePreview.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pagePreview.DesktopColor = System.Drawing.SystemColors.ControlDark;
			this.pagePreview.Name = "pagePreview";
			this.pagePreview.PageColor = System.Drawing.Color.GhostWhite;
			this.pagePreview.PageSize = new System.Drawing.Size(595, 772);
			this.pagePreview.Zoom = PdfSharp.Forms.Zoom.BestFit;
			this.pagePreview.ZoomPercent = 43;
			this.pagePreview.DoubleClick += new System.EventHandler(this.pagePreview_DoubleClick);
			this.pagePreview.Click += new System.EventHandler(this.pagePreview_Click);
			this.pagePreview.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pagePreview_MouseDown);
			this.pagePreview.RenderEvent += new PdfSharp.Forms.PagePreview.RenderEventHandler(this.pagePreview_RenderEvent);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btnNext);
			this.panel1.Controls.Add(this.btnPrev);
			this.panel1.Controls.Add(this.txtGoto);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			this.panel1.Resize += new System.EventHandler(this.panel1_Resize);
			// 
			// btnNext
			// 
			resources.ApplyResources(this.btnNext, "btnNext");
			this.btnNext.Name = "btnNext";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnPrev
			// 
			resources.ApplyResources(this.btnPrev, "btnPrev");
			this.btnPrev.Name = "btnPrev";
			this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click);
			// 
			// txtGoto
			// 
			resources.ApplyResources(this.txtGoto, "txtGoto");
			this.txtGoto.Name = "txtGoto";
			this.txtGoto.TextChanged += new System.EventHandler(this.txtGoto_TextChanged);
			this.txtGoto.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtGoto_KeyDown);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.tbPage);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// tbPage
			// 
			resources.ApplyResources(this.tbPage, "tbPage");
			this.tbPage.Name = "tbPage";
			this.tbPage.ValueChanged += new System.EventHandler(this.tbPage_ValueChanged);
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// pnlZoomControl
			// 
			this.pnlZoomControl.Controls.Add(this.btnFitWidth);
			this.pnlZoomControl.Controls.Add(this.btnFitHeight);
			this.pnlZoomControl.Controls.Add(this.btnZoomPlus);
			this.pnlZoomControl.Controls.Add(this.btnZoomMinus);
			resources.ApplyResources(this.pnlZoomControl, "pnlZoomControl");
			this.pnlZoomControl.Name = "pnlZoomControl";
			// 
			// btnFitWidth
			// 
			this.btnFitWidth.Image = Jalvinor.TRM.TRMPreview.Properties.Resources.FitWidth;
			resources.ApplyResources(this.btnFitWidth, "btnFitWidth");
			this.btnFitWidth.Name = "btnFitWidth";
			resources.ApplyResources(ultraToolTipInfo1, "ultraToolTipInfo1");
			this.ToolTipMgr.SetUltraToolTip(this.btnFitWidth, ultraToolTipInfo1);
			this.btnFitWidth.UseVisualStyleBackColor = true;
			this.btnFitWidth.Click += new System.EventHandler(this.btnFitWidth_Click);
			// 
			// btnFitHeight
			// 
			this.btnFitHeight.Image = Jalvinor.TRM.TRMPreview.Properties.Resources.FitHeight;
			resources.ApplyResources(this.btnFitHeight, "btnFitHeight");
			this.btnFitHeight.Name = "btnFitHeight";
			resources.ApplyResources(ultraToolTipInfo2, "ultraToolTipInfo2");
			this.ToolTipMgr.SetUltraToolTip(this.btnFitHeight, ultraToolTipInfo2);
			this.btnFitHeight.UseVisualStyleBackColor = true;
			this.btnFitHeight.Click += new System.EventHandler(this.btnFitHeight_Click);
			// 
			// btnZoomPlus
			// 
			this.btnZoomPlus.Image = Jalvinor.TRM.TRMPreview.Properties.Resources.MGlassPlus;
			resources.ApplyResources(this.btnZoomPlus, "btnZoomPlus");
			this.btnZoomPlus.Name = "btnZoomPlus";
			resources.ApplyResources(ultraToolTipInfo3, "ultraToolTipInfo3");
			this.ToolTipMgr.SetUltraToolTip(this.btnZoomPlus, ultraToolTipInfo3);
			this.btnZoomPlus.UseVisualStyleBackColor = true;
			this.btnZoomPlus.Click += new System.EventHandler(this.btnZoomPlus_Click);
			// 
			// btnZoomMinus
			// 
			this.btnZoomMinus.Image = Jalvinor.TRM.TRMPreview.Properties.Resources.MGlassMinus;
			resources.ApplyResources(this.btnZoomMinus, "btnZoomMinus");
			this.btnZoomMinus.Name = "btnZoomMinus";
			resources.ApplyResources(ultraToolTipInfo4, "ultraToolTipInfo4");
			this.ToolTipMgr.SetUltraToolTip(this.btnZoomMinus, ultraToolTipInfo4);
			this.btnZoomMinus.UseVisualStyleBackColor = true;
			this.btnZoomMinus.Click += new System.EventHandler(this.btnZoomMinus_Click);
			// 
			// ToolTipMgr
			// 
			this.ToolTipMgr.ContainingControl = this;
			// 
			// TRMPreviewCtl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.pagePreview);
			this.Controls.Add(this.pnlZoomControl);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Name = "TRMPreviewCtl";
			resources.ApplyResources(this, "$this");
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.tbPage)).EndInit();
			this.pnlZoomControl.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
