/*
 * A PictureBox that shows part of its parent SOAPImageControl's base image and, when highlighted,
 * draws the same part of the highlighted image clipped to the parent's style shape. Its position
 * and size are kept as fractions of the parent's size, which are captured on the first
 * Parent_Resize call and reapplied on later ones. The same fractions pick the source rectangle
 * from the image. Clicking toggles the highlight and repaints.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


namespace SOAPImageControls
{
	public class Segment : System.Windows.Forms.PictureBox
	{
		public delegate void CheckFrontBackHandler(object sender, bool bFront);
		public event CheckFrontBackHandler CheckFrontBack;

		public enum eFrontBack
		{
			Front,
			Back,
			Both
		}
		public enum eSide
		{
			Left,
			Center,
			Right
		}
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        private string msArea = string.Empty;
        private int mnSegment;
        private eSide meSide = eSide.Center;
        private eFrontBack meFrontBack;
        private bool mbHighlighted;
		/// <summary>
		/// nX starting at -1 marks the four fractions as not yet captured. Example: a segment 50
		/// wide at X=100 in a 400-wide parent gives nX 0.25 and nW 0.125.
		/// </summary>
		private float nX = -1, nY, nW, nH;
		
		public Segment()
		{
            InitializeComponent();
		}

        public string Area 
        {
            get { return msArea; }
            set { msArea = value; }
        }
        public int SegmentNum
        {
            get { return mnSegment; }
            set { mnSegment = value; }
        }
        public eSide Side 
        {
            get { return meSide; }
            set { meSide = value; }
        }
        public eFrontBack FrontBack
        {
            get { return meFrontBack; }
            set { meFrontBack = value; }
        }
        public bool Highlighted 
        {
            get { return mbHighlighted; }
            set
            {
                mbHighlighted = value;
                // The event is raised only when the highlight turns on and FrontBack is Front or
                // Back, with true meaning Front. Turning the highlight off never raises it.
                if (mbHighlighted && FrontBack != eFrontBack.Both)
                {
                    SendCheckFrontBack(FrontBack == eFrontBack.Front);
                }
            }
        }

	    private void InitializeComponent()
	    {
			this.components = new System.ComponentModel.Container();
		}

		private void SendCheckFrontBack(bool bFront)
		{
			if (CheckFrontBack != null)
				CheckFrontBack(this, bFront);
		}

		private void Parent_Resize(object sender, System.EventArgs e)
		{
			// The first call records the current layout as fractions and returns without moving
			// anything. Later calls scale those fractions, so widening the parent from 400 to 800
			// moves X from 100 to 200 and width from 50 to 100. The int casts truncate.
			if (nX < 0)
			{
				nX = (float)this.Location.X / (float)this.Parent.Width;
				nY = (float)this.Location.Y / (float)this.Parent.Height;
				nW = (float)this.Width / (float)this.Parent.Width;
				nH = (float)this.Height / (float)this.Parent.Height;
				return;
			}

			this.Location = new Point((int)(this.Parent.Width * nX), (int)(this.Parent.Height * nY));
			this.Width = (int)(this.Parent.Width * nW);
			this.Height = (int)(this.Parent.Height * nH);
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged (e);
			if (DesignMode) return;

			if (this.Parent != null)
			{
				this.Parent.Resize += new EventHandler(Parent_Resize);
				// A Tag of "Added" captures the fractions at once from the current layout, rather
				// than waiting for the parent's first resize.
				if (this.Tag != null && this.Tag.ToString() == "Added")
				{
					Parent_Resize(null, null);				
				}		
			}
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick (e);
			// Setting Highlighted may raise CheckFrontBack before Refresh repaints.
			this.Highlighted = !this.Highlighted;
			this.Refresh();

		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			// Outside design mode the parent must be a SOAPImageControl, or the cast fails.
			if (!this.DesignMode && ((SOAPImageControl)this.Parent).BaseImage != null)
			{
				// The fractions are applied to the image's pixel size. This takes the part of the
				// image at the same relative position that the segment holds inside its parent.
				RectangleF rcfHighlightRect = new RectangleF(nX * ((SOAPImageControl)this.Parent).BaseImage.Width, nY * ((SOAPImageControl)this.Parent).BaseImage.Height, nW * ((SOAPImageControl)this.Parent).BaseImage.Width, nH * ((SOAPImageControl)this.Parent).BaseImage.Height);
				pe.Graphics.DrawImage(((SOAPImageControl)this.Parent).BaseImage, this.ClientRectangle, rcfHighlightRect, GraphicsUnit.Pixel);

				if (this.Highlighted)
				{
					GraphicsPath gpr;
					// The highlighted image is drawn over the plain one. RoundRect clips to
					// corners of radius 5, Ellipse clips to the inscribed ellipse, and Rectangle
					// fills the whole client area.
					switch(((SOAPImageControl)this.Parent).Style)
					{
						case SOAPImageControl.eStyle.RoundRect:
							gpr = RoundedRectangle.Create(this.ClientRectangle, 5);
							pe.Graphics.SetClip(gpr);
							pe.Graphics.DrawImage(((SOAPImageControl)this.Parent).BaseImageHighlighted, this.ClientRectangle, rcfHighlightRect, GraphicsUnit.Pixel);
							gpr.Dispose();
							break;
						case SOAPImageControl.eStyle.Rectangle:
							pe.Graphics.DrawImage(((SOAPImageControl)this.Parent).BaseImageHighlighted, this.ClientRectangle, rcfHighlightRect, GraphicsUnit.Pixel);
							break;
						case SOAPImageControl.eStyle.Ellipse:
							GraphicsPath pthEllipse = new GraphicsPath();
							pthEllipse.AddEllipse(this.ClientRectangle);
							pe.Graphics.SetClip(pthEllipse);
							pe.Graphics.DrawImage(((SOAPImageControl)this.Parent).BaseImageHighlighted, this.ClientRectangle, rcfHighlightRect, GraphicsUnit.Pixel);
							pthEllipse.Dispose();
							break;
					}
				}
			}
			base.OnPaint (pe);
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			base.OnPaintBackground (pevent);
		}
	}
}
