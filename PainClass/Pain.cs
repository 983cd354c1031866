/*
 * Shows a body outline image scaled to fit the control and lets the user mark it. Three stacked
 * picture boxes form the layers: the background image at the bottom, a transparent layer that
 * outlines the area under the cursor, and a transparent ink bitmap on top that takes the mouse.
 * Setting side picks a resource image and a named set of hit rectangles, each placed as fractions
 * of the fitted image rectangle and mostly mirrored left to right. Presses and moves are
 * hit-tested against those rectangles, draw markers and ink, and raise events with the side, the
 * area name and the point in percent of the image. A small counter tracks whether a complaint has
 * begun, which decides whether later areas replace the current one or are appended to a list of
 * additional areas. The image must be set, directly or through side, before layers and areas
 * exist, and a colour must be set before presses are accepted.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace PainClass
{
	/// <summary>
	/// A user control that implements UpdatedDelegateInterface and raises four events; its state
	/// lives in the fields below and is changed through the properties, mouse handlers and public
	/// methods of this class.
	/// </summary>
	public class Pain : System.Windows.Forms.UserControl, UpdatedDelegateInterface
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox pbDrawing;
		private System.Windows.Forms.PictureBox pbAreas;
		private System.Windows.Forms.PictureBox pbImage;
	
		/// <summary>
		/// Rectangle of the area under the cursor, outlined by pbAreas_Paint; a zero width means
		/// nothing is outlined.
		/// </summary>
		protected System.Drawing.RectangleF areaRect = new RectangleF(0, 0, 0, 0);
		/// <summary>
		/// Complaint state: 0 idle, 1 after a left press that has not yet reached an area, 2 once
		/// an area was reached; ShowAreas moves 1 to 2, MouseUp moves 1 back to 0, and clear or
		/// clearComplaintSet return it to 0.
		/// </summary>
		protected int nComplaintSet = 0;
		protected bool	bShowContextMenu = false;
		protected DrawStyle	eStyle = DrawStyle.Line;
		/// <summary>
		/// Name of the area chosen when the complaint started; later presses compare against it
		/// before appending to additionalAreas.
		/// </summary>
		protected string areaText = "";
		/// <summary>
		/// Extra area names gathered while the complaint state is 2; each entry is prefixed with a
		/// comma and space, so a non-empty value begins with one.
		/// </summary>
		protected string additionalAreas = "";
		/// <summary>
		/// Maps each hit rectangle, in the same coordinates as ImageRect, to its area name; rebuilt
		/// by CalculateAreas. Hashtable enumeration order is not defined, so where rectangles
		/// overlap the order of matches is not fixed.
		/// </summary>
		protected Hashtable imageAreas = new Hashtable();
		/// <summary>
		/// Ink pen and marker brush; both stay null until InitializeLayers runs or colour is set.
		/// </summary>
		Pen hPen;
		Brush hBrush;
		protected Color hColour = Color.Black;
		protected Color hColourArea = Color.Black;
		protected string sIndication = "";
		/// <summary>
		/// Set by the colour setter and never cleared here; until it is true a left press only
		/// shows a prompt.
		/// </summary>
		bool bIndicationSet = false;
		protected bool bDrawColour = true;
		/// <summary>
		/// Guards InitializeLayers so the re-parenting and the first ink bitmap happen once.
		/// </summary>
		bool bOnce = false;
		Image pbBackImage = null;
		/// <summary>
		/// Fitted image rectangle computed by CheckSize, exposed through X, Y, W and H.
		/// </summary>
		float nX, nY;
		float nW, nH;
		protected string sSide = "";

		protected ContextMenu hContextMenu = new ContextMenu();
		/// <summary>
		/// True between a left press on the ink layer and the next release; MouseMove draws only
		/// while it is set.
		/// </summary>
		protected bool bMouseDownHere = false;
		/// <summary>
		/// Holds each press point in percent of the image followed by drag points in ink-layer
		/// pixels.
		/// </summary>
		protected ArrayList points = new ArrayList();
		/// <summary>
		/// Outline pen for the hover ellipse and the AreaEllipse marker, one pixel wide; red until
		/// colourArea replaces it.
		/// </summary>
		private Pen pColourArea = new Pen(Color.Red);
		/// <summary>
		/// Last drag point; an X of -1 marks that no segment has started, so the first move after a
		/// press only records a point.
		/// </summary>
		Point prevPt = new Point(-1, -1);
		/// <summary>
		/// Where the context menu opens and where OnContextMenuClick hit-tests: the press point, or
		/// the centre of the pressed area in AreaEllipse style.
		/// </summary>
		Point pMenuLocation;

		/// <summary>
		/// Releases the designer component container before the base control cleanup.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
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
			this.pbDrawing = new System.Windows.Forms.PictureBox();
			this.pbAreas = new System.Windows.Forms.PictureBox();
			this.pbImage = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pbDrawing)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbAreas)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbImage)).BeginInit();
			this.SuspendLayout();
			// 
			// pbDrawing
			// 
			this.pbDrawing.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pbDrawing.Location = new System.Drawing.Point(0, 0);
			this.pbDrawing.Name = "pbDrawing";
			this.pbDrawing.Size = new System.Drawing.Size(285, 502);
			this.pbDrawing.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pbDrawing.TabIndex = 17;
			this.pbDrawing.TabStop = false;
			this.pbDrawing.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbDrawing_MouseDown);
			this.pbDrawing.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pbDrawing_MouseMove);
			this.pbDrawing.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pbDrawing_MouseUp);
			// 
			// pbAreas
			// 
			this.pbAreas.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pbAreas.Location = new System.Drawing.Point(0, 0);
			this.pbAreas.Name = "pbAreas";
			this.pbAreas.Size = new System.Drawing.Size(285, 502);
			this.pbAreas.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pbAreas.TabIndex = 16;
			this.pbAreas.TabStop = false;
			this.pbAreas.Paint += new System.Windows.Forms.PaintEventHandler(this.pbAreas_Paint);
			// 
			// pbImage
			// 
			this.pbImage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pbImage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pbImage.Location = new System.Drawing.Point(0, 0);
			this.pbImage.Name = "pbImage";
			this.pbImage.Size = new System.Drawing.Size(285, 502);
			this.pbImage.TabIndex = 15;
			this.pbImage.TabStop = false;
			this.pbImage.Resize += new System.EventHandler(this.pbImage_Resize);
			this.pbImage.Paint += new System.Windows.Forms.PaintEventHandler(this.pbImage_Paint);
			// 
			// Pain
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.pbDrawing);
			this.Controls.Add(this.pbAreas);
			this.Controls.Add(this.pbImage);
			this.Name = "Pain";
			this.Size = new System.Drawing.Size(285, 502);
			((System.ComponentModel.ISupportInitialize)(this.pbDrawing)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbAreas)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbImage)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Only builds the three picture boxes; layering waits until an image gives the control
		/// something to fit.
		/// </summary>
		public Pain()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Replaces the ink with a blank bitmap of the current ink-layer size and restores its
		/// transparent parenting; unlike clear it leaves the complaint state, Points and
		/// additionalAreas alone. A zero-sized layer is skipped because Bitmap needs positive
		/// dimensions.
		/// </summary>
		internal void Reset()
		{
			if (pbDrawing.Width > 0 && pbDrawing.Height > 0)
			{
				Bitmap newMap = new Bitmap(pbDrawing.Width, pbDrawing.Height);
				pbDrawing.Image = newMap;
				pbDrawing.Parent = pbAreas;
				pbDrawing.BackColor = Color.Transparent;
			}
		}

		/// <summary>
		/// Stacks the layers once an image exists: pbAreas becomes a child of pbImage and pbDrawing
		/// a child of pbAreas, each with a transparent background. WinForms transparency shows the
		/// parent control, so this nesting is what lets the image and the hover outline appear
		/// under the ink.
		/// </summary>
		void InitializeLayers()
		{
			if (pbBackImage == null)
				return;

			if (bOnce)
				return;

			bOnce = true;	

			// Areas layer is child of the image.  Background is transparent so the image shows through
			pbAreas.Parent = pbImage;				
			pbAreas.BackColor = Color.Transparent;

			// Drawing area is child of the areas layer.  Background is transparent so the layers below show through
			Bitmap newMap = new Bitmap(pbDrawing.Width, pbDrawing.Height);
			pbDrawing.Image = newMap;
			pbDrawing.Parent = pbAreas;				
			pbDrawing.BackColor = Color.Transparent;
			
			// Default ink tools in black; a colour set before the first image has its pen and
			// brush replaced here while bIndicationSet stays true, so colour should be set after
			// the image for it to take effect.
			hBrush = new SolidBrush(Color.Black);
			hPen = new Pen(Color.Black, 3);
		}

		/// <summary>
		/// Background image; the setter refits the layout through CheckSize, which reads the
		/// image's size, so the value must not be null.
		/// </summary>
		public Image image
		{
			get
			{
				return this.pbBackImage;
			}
			set
			{
				pbBackImage = value;
				CheckSize();
			}
		}

		/// <summary>
		/// Draws the background scaled into ImageRect rather than the box's own size, so the
		/// margins around the fitted image stay empty.
		/// </summary>
		private void pbImage_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (pbBackImage != null)
			{
				e.Graphics.DrawImage(pbBackImage, ImageRect);
			}
		}

		public float X
		{
			get{ return nX; }
			set{ nX = value; }
		}

		public float Y
		{
			get{ return nY; }
			set{ nY = value; }
		}

		public float W
		{
			get{ return nW; }
			set{ nW = value; }
		}

		public float H
		{
			get{ return nH; }
			set{ nH = value; }
		}

		/// <summary>
		/// Fitted image rectangle rebuilt from the four fields on every read; the area rectangles
		/// and the percent conversions are all relative to it.
		/// </summary>
		RectangleF ImageRect
		{
			get{ return new RectangleF(nX, nY, nW, nH); }
		}

		/// <summary>
		/// Refits when the bottom layer resizes; it docks to fill the control, so this follows
		/// control resizes.
		/// </summary>
		private void pbImage_Resize(object sender, System.EventArgs e)
		{
			if (pbBackImage != null)
				CheckSize();
		}

		/// <summary>
		/// Fits the image inside the control keeping its aspect ratio and centres it. It first
		/// tries full width; if the resulting height is too tall it uses full height instead.
		/// Example: a 400x600 image in a 300x500 control gives height 450 at width 300, so X=0,
		/// Y=25; a 200x800 image gives height 1200, too tall, so H=500, W=125, X=87.5, Y=0.
		/// </summary>
		private void CheckSize()
		{
			// The products and quotients of int sizes use integer division before the float
			// assignment, so fractional sizes are truncated.
			float hh = (pbBackImage.Height * this.Width) / pbBackImage.Width;
			float ww = this.Width;
			if (hh > this.Height)
			{
				hh = this.Height;
				ww = (pbBackImage.Width * this.Height) / pbBackImage.Height;
			}

			// this.Width / 2 is integer division too; with a width of 285 and a full-width image,
			// X comes out as 142 - 142.5 = -0.5.
			float xx = (this.Width / 2) - (ww / 2);
			float yy = (this.Height / 2) - (hh / 2);
			// Layers and areas are rebuilt only when the geometry changes, so repeated resize
			// events at the same size do no work.
			if (X != xx || Y != yy || H != hh || W != ww)
			{
				X = xx;
				Y = yy;
				W = ww;
				H = hh;
				// InitializeLayers does nothing after its first run; CalculateAreas must follow
				// the new X, Y, W and H because every area is placed from them.
				InitializeLayers();
				CalculateAreas();
			}
		}

		/// <summary>
		/// The live hit table itself; it is cleared and refilled whenever the areas are
		/// recalculated.
		/// </summary>
		public Hashtable areas
		{
			get{ return imageAreas; }
		}

		/// <summary>drawing image</summary>
		public Image drawing
		{
			get
			{
				return this.pbDrawing.Image;
			}
			set
			{
				// Mouse drawing and setSelection draw into this image through Graphics.FromImage,
				// so it must be non-null once presses arrive.
				this.pbDrawing.Image = value;
			}
		}

		/// <summary>colour of drawn ink</summary>
		public Color colour
		{
			// Rebuilds the 3-pixel ink pen and the marker brush in the new colour and marks that a
			// description was chosen, which unlocks presses in pbDrawing_MouseDown.
			set
			{
				hColour = value;
				hBrush = new SolidBrush(hColour);
				hPen = new Pen(hColour, 3);
				bIndicationSet = true;
			}
		}

		/// <summary>colour of drawn highlighted areas</summary>
		public Color colourArea
		{
			set
			{
				hColourArea = value;
				// Only the outline pen changes; the hover ellipse picks it up on the next repaint
				// of pbAreas.
				pColourArea = new Pen(hColourArea, 1);
			}
		}

		/// <summary>text for displayed ink</summary>
		public string indication
		{
			get{ return sIndication; }
			// Text drawn centred on the press point when drawStyle is String.
			set{ sIndication = value; }
		}

		/// <summary>whether to draw ink or not</summary>
		public bool drawColour
		{
			get{ return bDrawColour; }
			// Turns off freehand ink in MouseMove only; press markers from setSelection are still
			// drawn.
			set{ bDrawColour = value; }
		}

		/// <summary>style used to mark a selection</summary>
		public DrawStyle drawStyle
		{
			get{ return eStyle; }
			// Chooses the marker setSelection draws; AreaEllipse also moves the reported click
			// point and the menu location to the area centre.
			set{ eStyle = value; }
		}


		/// <summary>
		/// Side name picks both the image and the area set. SetImage compares in lower case, but
		/// CalculateAreas matches the exact strings HyperFront, Front, HyperBack and Back, so any
		/// other spelling loads an image and leaves the previous areas in place.
		/// </summary>
		public string side
		{
			get{ return sSide; }
			set
			{
				// Stored first so the CalculateAreas run inside the image setter's CheckSize
				// already sees the new side.
				sSide = value;
				SetImage();
				// Runs again for the case where the new image fits to the same rectangle and
				// CheckSize skipped its rebuild.
				CalculateAreas();
			}
		}

		/// <summary>whether to show context menu or not</summary>
		public bool showContextMenu
		{
			// When true, each accepted left press on the ink layer opens contextMenu, whether or
			// not it hit an area.
			get{ return bShowContextMenu; }
			set{ bShowContextMenu = value; }
		}

		/// <summary>context menu shown on click</summary>
		public ContextMenu contextMenu
		{
			// Menu filled by addContextMenuItem; it is created with the control and never
			// replaced.
			get{ return hContextMenu; }
		}

		/// <summary>points in drawn ink</summary>
		public ArrayList Points
		{
			// Returned live; clearComplaintSet empties this same list.
			get{ return points; }
		}

		public string AdditionalAreas
		{
			// Read-only view of the names appended during a complaint; reset by clear and whenever
			// ShowAreas takes a new starting area.
			get{ return additionalAreas; }
		}

		/// <summary>Clear the drawn ink</summary>
		public void clear()
		{
			// The blank ink and complaint reset happen only for a positive layer size;
			// additionalAreas is cleared either way.
			if (pbDrawing.Width > 0 && pbDrawing.Height > 0)
			{
				Bitmap newMap = new Bitmap(pbDrawing.Width, pbDrawing.Height);
				pbDrawing.Image = newMap;
				pbDrawing.Parent = pbAreas;
				pbDrawing.BackColor = Color.Transparent;
				clearComplaintSet();
			}
			additionalAreas = string.Empty;
		}

		public void clearComplaintSet()
		{
			// Ends any complaint in progress so the next press starts at state 1 again.
			nComplaintSet = 0;
			Points.Clear();
		}

		public void setComplaintSet(int value)
		{
			// Sets the complaint state directly; 2 makes later presses append to additionalAreas,
			// while 0 or 1 let ShowAreas pick a new starting area.
			nComplaintSet = value;
		}

		/// <summary>
		/// Every item shares OnContextMenuClick, which tells items apart by their Text, so items
		/// with the same text cannot be distinguished.
		/// </summary>
		public void addContextMenuItem(string sItem)
		{
			contextMenu.MenuItems.Add(sItem, new EventHandler(OnContextMenuClick));
		}

		/// <summary>
		/// A left press needs a chosen colour, starts state 1 if idle, marks and records the point,
		/// then fires clicked for each area containing it. Example: with nothing started, a press
		/// in Right Hand sets state 1, and the closing ShowAreas call sees state 1 inside an area,
		/// fires complaintSet and updated, and leaves state 2; a later press in Right Wrist appends
		/// ", Right Wrist" to additionalAreas.
		/// </summary>
		private void pbDrawing_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only if left mouse button was pressed
			if (e.Button == MouseButtons.Left)
			{
				// Set before the colour check, so even a refused press enables MouseMove tracking
				// until release.
				bMouseDownHere = true;
				if (!bIndicationSet)
				{
					MessageBox.Show("Please select a description.");
					// Returning here also skips ShowAreas, so a refused press changes neither the
					// hover outline nor the complaint state.
					return;
				}
				if (nComplaintSet == 0)
					nComplaintSet = 1;
				// Converted to percent of the image and back inside setSelection, so the marker
				// lands on the truncated percent position rather than the exact pixel.
				Point pt = TranslatePoint(new Point(e.X, e.Y), true);
				setSelection(pt);
				Points.Add(pt);
				pMenuLocation = e.Location;
				// Hit-tests the raw press location; overlapping rectangles each fire clicked.
				foreach (RectangleF rc in areas.Keys)
				{
					if (rc.Contains(e.Location))
					{
						Point ptt = pt;
						// In AreaEllipse style the reported point and the menu location move to
						// the centre of the hit rectangle.
						if (drawStyle == DrawStyle.AreaEllipse)
						{
							pMenuLocation = new Point((int)(rc.Left + (rc.Width / 2)), (int)(rc.Top + (rc.Height / 2)));
							ptt = TranslatePoint(pMenuLocation, true);
						}
						// Appends only during an active complaint and only for names other than
						// the starting area; IndexOf is a substring test, so a name found inside
						// one already listed, such as Mid Back within Upper Mid Back, is not
						// added.
						if (nComplaintSet == 2 && areas[rc].ToString() != areaText && additionalAreas.IndexOf(areas[rc].ToString()) < 0)
							additionalAreas = additionalAreas + ", " + areas[rc].ToString();
						FireClickedEvent(areas[rc].ToString(), ptt);
					}
				}
                // Opens at pMenuLocation whatever the hit result; the chosen item is resolved
                // later by OnContextMenuClick.
                if (showContextMenu) 
                {
					contextMenu.Show(this, pMenuLocation);
                }
			}
			// Runs for every button, including right presses, so the hover outline and area
			// updates follow the press.
			ShowAreas(e);
		}

		/// <summary>
		/// Updates the hover area first, then extends the freehand stroke only while a left press
		/// that began here is held and drawColour is on.
		/// </summary>
		private void pbDrawing_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ShowAreas(e); 
			if (bMouseDownHere && bDrawColour && e.Button == MouseButtons.Left)
			{
				Point ptCurrent = new Point(e.X, e.Y);
				// The first move after a press has no previous point, so it only stores one; each
				// later move draws a 3-pixel segment and records its end in pixels.
				if (prevPt.X >= 0)
				{
					Graphics g = Graphics.FromImage(pbDrawing.Image);
					Points.Add(ptCurrent);
					g.DrawLine(hPen, prevPt, ptCurrent);
				}
				prevPt = ptCurrent;
				// Refresh repaints at once so the stroke follows the cursor.
				pbDrawing.Refresh();
			}
		}

		/// <summary>
		/// Ends the stroke and drops a complaint that never reached an area; state 2 survives
		/// release so the next press can append areas.
		/// </summary>
		private void pbDrawing_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			prevPt.X = -1;
			bMouseDownHere = false;
			if (nComplaintSet == 1)
				nComplaintSet = 0;
		}

		/// <summary>
		/// Outlines the hover rectangle as an ellipse on the middle layer, which shows through the
		/// transparent ink layer.
		/// </summary>
		private void pbAreas_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (areaRect.Width > 0)
			{	
				e.Graphics.DrawEllipse(pColourArea, areaRect);
			}
		}

		/// <summary>
		/// Reports the chosen menu item for every area containing pMenuLocation, passing that
		/// location in percent; if no area contains it, nothing is raised.
		/// </summary>
		private void OnContextMenuClick(object sender, System.EventArgs e)
		{
			string sItem = ((MenuItem)sender).Text;
			foreach (RectangleF rc in areas.Keys)
			{
				if (rc.Contains(pMenuLocation))
				{
					Point pt = TranslatePoint(new Point(pMenuLocation.X, pMenuLocation.Y), true);
					FireContextMenuSelected(areas[rc].ToString(), sItem, pt);
				}
			}
		}

		/// <summary>
		/// Hides the hover outline; Invalidate schedules the repaint instead of painting now.
		/// </summary>
		public void ClearAreas()
		{
			areaRect = new RectangleF(0, 0, 0, 0);
			pbAreas.Invalidate();
		}

		/// <summary>
		/// Recomputes the hover area from the cursor on every move and press; the outline goes to
		/// the last containing rectangle in enumeration order. While state is below 2, each
		/// containing area becomes areaText, fires updated and empties additionalAreas, and in
		/// state 1 it also fires complaintSet once per containing area.
		/// </summary>
		private void ShowAreas(System.Windows.Forms.MouseEventArgs e)
		{
			ClearAreas();

			bool bSwitch = false;
			foreach (RectangleF rc in areas.Keys)
			{
				if (rc.Contains(e.Location))
				{
					areaRect = rc;
				}

				if (nComplaintSet < 2 && rc.Contains(e.Location))
				{
					if (nComplaintSet == 1)
					{
						bSwitch = true;
						FireComplaintSetEvent();
					}
					areaText = areas[rc].ToString();
					FireUpdatedEvent(areaText);
					additionalAreas = "";
				}

			}
			// The switch to 2 waits until the loop ends so every overlapping area in this pass is
			// still treated as a starting area.
			if (bSwitch)
				nComplaintSet = 2;
		}

		/// <summary>
		/// Maps the side text to a resource image ignoring case: exactly back or front pick the
		/// plain images, text containing back after its first character picks HyperBack, and
		/// anything else non-empty picks HyperFront. An empty side leaves the image as it was.
		/// </summary>
		private void SetImage()
		{
			if (sSide.Length > 0)
			{
				if (sSide.ToLower() == "back")
					image = SOAP3.Properties.Resources.Back;
				else if (sSide.ToLower() == "front")
					image = SOAP3.Properties.Resources.Front;
				else if (sSide.ToLower().IndexOf("back") > 0)
					image = SOAP3.Properties.Resources.HyperBack;
				else
					image = SOAP3.Properties.Resources.HyperFront;
			}
		}
		
		/// <summary>
		/// Keeps the first description for a rectangle; a later rectangle equal in position and
		/// size is ignored.
		/// </summary>
		void AddArea(RectangleF rc, string sDescription)
		{
			if (!areas.Contains(rc))
				areas.Add(rc,sDescription);
        }

		/// <summary>
		/// Rebuilds the hit table for the current side from ImageRect. Each area is given as
		/// fractions of the image width and height from its top-left corner; most are defined once
		/// and mirrored with InvertRect for the other half. On Front and HyperFront the rectangle
		/// on the image's left is named Right, while on Back and HyperBack it is named Left.
		/// </summary>
		void CalculateAreas()
		{
			switch (sSide)
			{
				case "HyperFront":
				// Cleared inside each known case, so an unrecognised side keeps the old table.
				areas.Clear();

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.13), ImageRect.Top + (ImageRect.Height * 0.48), ImageRect.Width * 0.15, ImageRect.Height * 0.12), "Right Hand");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.13), ImageRect.Top + (ImageRect.Height * 0.48), ImageRect.Width * 0.15, ImageRect.Height * 0.12)), "Left Hand");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.18), ImageRect.Top + (ImageRect.Height * 0.36), ImageRect.Width * 0.17, ImageRect.Height * 0.13), "Right Lower Arm");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.18), ImageRect.Top + (ImageRect.Height * 0.36), ImageRect.Width * 0.17, ImageRect.Height * 0.13)), "Left Lower Arm");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.25), ImageRect.Top + (ImageRect.Height * 0.27), ImageRect.Width * 0.12, ImageRect.Height * 0.1), "Right Upper Arm");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.25), ImageRect.Top + (ImageRect.Height * 0.27), ImageRect.Width * 0.12, ImageRect.Height * 0.1)), "Left Upper Arm");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.26), ImageRect.Top + (ImageRect.Height * 0.18), ImageRect.Width * 0.13, ImageRect.Height * 0.08), "Right Shoulder");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.26), ImageRect.Top + (ImageRect.Height * 0.18), ImageRect.Width * 0.13, ImageRect.Height * 0.08)), "Left Shoulder");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.36), ImageRect.Top + (ImageRect.Height * 0.2), ImageRect.Width * 0.13, ImageRect.Height * 0.11), "Right Chest");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.36), ImageRect.Top + (ImageRect.Height * 0.2), ImageRect.Width * 0.13, ImageRect.Height * 0.11)), "Left Chest");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.37), ImageRect.Top + (ImageRect.Height * 0.14), ImageRect.Width * 0.13, ImageRect.Height * 0.06), "Right Neck");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.37), ImageRect.Top + (ImageRect.Height * 0.14), ImageRect.Width * 0.13, ImageRect.Height * 0.06)), "Left Neck");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.43), ImageRect.Top + (ImageRect.Height * 0.09), ImageRect.Width * 0.07, ImageRect.Height * 0.06), "Right Jaw");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.43), ImageRect.Top + (ImageRect.Height * 0.09), ImageRect.Width * 0.07, ImageRect.Height * 0.06)), "Left Jaw");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.36), ImageRect.Top + (ImageRect.Height * 0.3), ImageRect.Width * 0.12, ImageRect.Height * 0.16), "Right Abdomine");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.36), ImageRect.Top + (ImageRect.Height * 0.3), ImageRect.Width * 0.12, ImageRect.Height * 0.16)), "Left Abdomine");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.32), ImageRect.Top + (ImageRect.Height * 0.46), ImageRect.Width * 0.18, ImageRect.Height * 0.25), "Right Thigh");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.32), ImageRect.Top + (ImageRect.Height * 0.46), ImageRect.Width * 0.18, ImageRect.Height * 0.25)), "Left Thigh");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.33), ImageRect.Top + (ImageRect.Height * 0.75), ImageRect.Width * 0.16, ImageRect.Height * 0.16), "Right Calf");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.33), ImageRect.Top + (ImageRect.Height * 0.75), ImageRect.Width * 0.16, ImageRect.Height * 0.16)), "Left Calf");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.38), ImageRect.Top + (ImageRect.Height * 0.91), ImageRect.Width * 0.12, ImageRect.Height * 0.08), "Right Foot");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.38), ImageRect.Top + (ImageRect.Height * 0.91), ImageRect.Width * 0.12, ImageRect.Height * 0.08)), "Left Foot");
					break;

				case "Front":
				areas.Clear();

					// With ImageRect at 0, 25 and 300 by 450, this Right Hand rectangle is x 18, y
					// 250, 54 wide and 40.5 high, and its mirror starts at x 228.
					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.06), ImageRect.Top + (ImageRect.Height * 0.5), ImageRect.Width * 0.18, ImageRect.Height * 0.09), "Right Hand");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.06), ImageRect.Top + (ImageRect.Height * 0.5), ImageRect.Width * 0.18, ImageRect.Height * 0.09)), "Left Hand");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.13), ImageRect.Top + (ImageRect.Height * 0.47), ImageRect.Width * 0.1, ImageRect.Height * 0.04), "Right Wrist");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.13), ImageRect.Top + (ImageRect.Height * 0.47), ImageRect.Width * 0.1, ImageRect.Height * 0.04)), "Left Wrist");

					// Centred areas start at half the width minus half their own width and are
					// added without a mirrored copy.
					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width / 2) - (ImageRect.Width * 0.11), ImageRect.Top + (ImageRect.Height * 0.01), ImageRect.Width * 0.22, ImageRect.Height * 0.14), "Head");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width / 2) - (ImageRect.Width * 0.09), ImageRect.Top + (ImageRect.Height * 0.14), ImageRect.Width * 0.18, ImageRect.Height * 0.035), "Neck");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.2), ImageRect.Top + (ImageRect.Height * 0.18), ImageRect.Width * 0.2, ImageRect.Height * 0.1), "Right Shoulder");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.2), ImageRect.Top + (ImageRect.Height * 0.18), ImageRect.Width * 0.2, ImageRect.Height * 0.1)), "Left Shoulder");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.2), ImageRect.Top + (ImageRect.Height * 0.25), ImageRect.Width * 0.15, ImageRect.Height * 0.07), "Right Upper Arm");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.2), ImageRect.Top + (ImageRect.Height * 0.25), ImageRect.Width * 0.15, ImageRect.Height * 0.07)), "Left Upper Arm");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.2), ImageRect.Top + (ImageRect.Height * 0.33), ImageRect.Width * 0.12, ImageRect.Height * 0.05), "Right Elbow");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.2), ImageRect.Top + (ImageRect.Height * 0.33), ImageRect.Width * 0.12, ImageRect.Height * 0.05)), "Left Elbow");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.15), ImageRect.Top + (ImageRect.Height * 0.38), ImageRect.Width * 0.14, ImageRect.Height * 0.09), "Right Lower Arm");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.15), ImageRect.Top + (ImageRect.Height * 0.38), ImageRect.Width * 0.14, ImageRect.Height * 0.09)), "Left Lower Arm");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.28), ImageRect.Top + (ImageRect.Height * 0.54), ImageRect.Width * 0.22, ImageRect.Height * 0.13), "Right Thigh");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.28), ImageRect.Top + (ImageRect.Height * 0.54), ImageRect.Width * 0.22, ImageRect.Height * 0.13)), "Left Thigh");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.3), ImageRect.Top + (ImageRect.Height * 0.67), ImageRect.Width * 0.2, ImageRect.Height * 0.08), "Right Knee");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.3), ImageRect.Top + (ImageRect.Height * 0.67), ImageRect.Width * 0.2, ImageRect.Height * 0.08)), "Left Knee");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.32), ImageRect.Top + (ImageRect.Height * 0.75), ImageRect.Width * 0.17, ImageRect.Height * 0.1), "Right Calf");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.32), ImageRect.Top + (ImageRect.Height * 0.75), ImageRect.Width * 0.17, ImageRect.Height * 0.1)), "Left Calf");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.36), ImageRect.Top + (ImageRect.Height * 0.84), ImageRect.Width * 0.14, ImageRect.Height * 0.06), "Right Lower Leg");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.36), ImageRect.Top + (ImageRect.Height * 0.84), ImageRect.Width * 0.14, ImageRect.Height * 0.06)), "Left Lower Leg");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.34), ImageRect.Top + (ImageRect.Height * 0.89), ImageRect.Width * 0.16, ImageRect.Height * 0.1), "Right Foot");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.34), ImageRect.Top + (ImageRect.Height * 0.89), ImageRect.Width * 0.16, ImageRect.Height * 0.1)), "Left Foot");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width / 2) - (ImageRect.Width * 0.15), ImageRect.Top + (ImageRect.Height * 0.14), ImageRect.Width * 0.3, ImageRect.Height * 0.25), "Chest");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.28), ImageRect.Top + (ImageRect.Height * 0.42), ImageRect.Width * 0.1, ImageRect.Height * 0.13), "Right Hip");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.28), ImageRect.Top + (ImageRect.Height * 0.42), ImageRect.Width * 0.1, ImageRect.Height * 0.13)), "Left Hip");
					break;

				case "HyperBack":
				areas.Clear();

					// Back views use the same placement pattern with Left and Right names swapped
					// relative to the front views.
					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.13), ImageRect.Top + (ImageRect.Height * 0.48), ImageRect.Width * 0.13, ImageRect.Height * 0.11), "Left Hand");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.13), ImageRect.Top + (ImageRect.Height * 0.48), ImageRect.Width * 0.13, ImageRect.Height * 0.11)), "Right Hand");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.19), ImageRect.Top + (ImageRect.Height * 0.34), ImageRect.Width * 0.12, ImageRect.Height * 0.15), "Left Back Lower Arm");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.19), ImageRect.Top + (ImageRect.Height * 0.34), ImageRect.Width * 0.12, ImageRect.Height * 0.15)), "Right Back Lower Arm");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.25), ImageRect.Top + (ImageRect.Height * 0.24), ImageRect.Width * 0.1, ImageRect.Height * 0.11), "Left Back Upper Arm");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.25), ImageRect.Top + (ImageRect.Height * 0.24), ImageRect.Width * 0.1, ImageRect.Height * 0.11)), "Right Back Upper Arm");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.42), ImageRect.Top + (ImageRect.Height * 0.07), ImageRect.Width * 0.08, ImageRect.Height * 0.05), "Left Back Jaw");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.42), ImageRect.Top + (ImageRect.Height * 0.07), ImageRect.Width * 0.08, ImageRect.Height * 0.05)), "Right Back Jaw");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.42), ImageRect.Top + (ImageRect.Height * 0.11), ImageRect.Width * 0.08, ImageRect.Height * 0.05), "Left Back Neck");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.42), ImageRect.Top + (ImageRect.Height * 0.11), ImageRect.Width * 0.08, ImageRect.Height * 0.05)), "Right Back Neck");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.32), ImageRect.Top + (ImageRect.Height * 0.15), ImageRect.Width * 0.17, ImageRect.Height * 0.04), "Left Back Upper Shoulder");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.32), ImageRect.Top + (ImageRect.Height * 0.15), ImageRect.Width * 0.17, ImageRect.Height * 0.04)), "Right Back Upper Shoulder");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.25), ImageRect.Top + (ImageRect.Height * 0.17), ImageRect.Width * 0.13, ImageRect.Height * 0.08), "Left Back Shoulder");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.25), ImageRect.Top + (ImageRect.Height * 0.17), ImageRect.Width * 0.13, ImageRect.Height * 0.08)), "Right Back Shoulder");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.33), ImageRect.Top + (ImageRect.Height * 0.2), ImageRect.Width * 0.16, ImageRect.Height * 0.06), "Left Upper Back");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.33), ImageRect.Top + (ImageRect.Height * 0.2), ImageRect.Width * 0.16, ImageRect.Height * 0.06)), "Right Upper Back");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.33), ImageRect.Top + (ImageRect.Height * 0.25), ImageRect.Width * 0.16, ImageRect.Height * 0.16), "Left Mid Back");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.33), ImageRect.Top + (ImageRect.Height * 0.25), ImageRect.Width * 0.16, ImageRect.Height * 0.16)), "Right Mid Back");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.32), ImageRect.Top + (ImageRect.Height * 0.42), ImageRect.Width * 0.18, ImageRect.Height * 0.12), "Left Buttock");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.32), ImageRect.Top + (ImageRect.Height * 0.42), ImageRect.Width * 0.18, ImageRect.Height * 0.12)), "Right Buttock");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.32), ImageRect.Top + (ImageRect.Height * 0.54), ImageRect.Width * 0.18, ImageRect.Height * 0.13), "Left Back Thigh");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.32), ImageRect.Top + (ImageRect.Height * 0.54), ImageRect.Width * 0.18, ImageRect.Height * 0.13)), "Right Back Thigh");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.34), ImageRect.Top + (ImageRect.Height * 0.67), ImageRect.Width * 0.14, ImageRect.Height * 0.07), "Left Back Knee");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.34), ImageRect.Top + (ImageRect.Height * 0.67), ImageRect.Width * 0.14, ImageRect.Height * 0.07)), "Right Back Knee");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.33), ImageRect.Top + (ImageRect.Height * 0.74), ImageRect.Width * 0.16, ImageRect.Height * 0.18), "Left Back Calf");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.33), ImageRect.Top + (ImageRect.Height * 0.74), ImageRect.Width * 0.16, ImageRect.Height * 0.18)), "Right Back Calf");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.38), ImageRect.Top + (ImageRect.Height * 0.92), ImageRect.Width * 0.12, ImageRect.Height * 0.07), "Left Foot");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.38), ImageRect.Top + (ImageRect.Height * 0.92), ImageRect.Width * 0.12, ImageRect.Height * 0.07)), "Right Foot");
					break;

				case "Back":
				areas.Clear();	

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.06), ImageRect.Top + (ImageRect.Height * 0.5), ImageRect.Width * 0.18, ImageRect.Height * 0.09), "Left Hand");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.06), ImageRect.Top + (ImageRect.Height * 0.5), ImageRect.Width * 0.18, ImageRect.Height * 0.09)), "Right Hand");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.13), ImageRect.Top + (ImageRect.Height * 0.47), ImageRect.Width * 0.1, ImageRect.Height * 0.04), "Left Wrist");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.13), ImageRect.Top + (ImageRect.Height * 0.47), ImageRect.Width * 0.1, ImageRect.Height * 0.04)), "Right Wrist");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width / 2) - (ImageRect.Width * 0.11), ImageRect.Top + (ImageRect.Height * 0.01), ImageRect.Width * 0.22, ImageRect.Height * 0.14), "Head");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width / 2) - (ImageRect.Width * 0.09), ImageRect.Top + (ImageRect.Height * 0.14), ImageRect.Width * 0.18, ImageRect.Height * 0.035), "Neck");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.20), ImageRect.Top + (ImageRect.Height * 0.18), ImageRect.Width * 0.2, ImageRect.Height * 0.1), "Left Shoulder");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.20), ImageRect.Top + (ImageRect.Height * 0.18), ImageRect.Width * 0.2, ImageRect.Height * 0.1)), "Right Shoulder");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.2), ImageRect.Top + (ImageRect.Height * 0.25), ImageRect.Width * 0.15, ImageRect.Height * 0.07), "Left Upper Arm");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.2), ImageRect.Top + (ImageRect.Height * 0.25), ImageRect.Width * 0.15, ImageRect.Height * 0.07)), "Right Upper Arm");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.2), ImageRect.Top + (ImageRect.Height * 0.33), ImageRect.Width * 0.12, ImageRect.Height * 0.05), "Left Elbow");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.2), ImageRect.Top + (ImageRect.Height * 0.33), ImageRect.Width * 0.12, ImageRect.Height * 0.05)), "Right Elbow");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.15), ImageRect.Top + (ImageRect.Height * 0.38), ImageRect.Width * 0.14, ImageRect.Height * 0.09), "Left Lower Arm");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.15), ImageRect.Top + (ImageRect.Height * 0.38), ImageRect.Width * 0.14, ImageRect.Height * 0.09)), "Right Lower Arm");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.28), ImageRect.Top + (ImageRect.Height * 0.54), ImageRect.Width * 0.22, ImageRect.Height * 0.13), "Left Thigh");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.28), ImageRect.Top + (ImageRect.Height * 0.54), ImageRect.Width * 0.22, ImageRect.Height * 0.13)), "Right Thigh");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.3), ImageRect.Top + (ImageRect.Height * 0.67), ImageRect.Width * 0.2, ImageRect.Height * 0.08), "Left Knee");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.3), ImageRect.Top + (ImageRect.Height * 0.67), ImageRect.Width * 0.2, ImageRect.Height * 0.08)), "Right Knee");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.32), ImageRect.Top + (ImageRect.Height * 0.75), ImageRect.Width * 0.17, ImageRect.Height * 0.1), "Left Calf");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.32), ImageRect.Top + (ImageRect.Height * 0.75), ImageRect.Width * 0.17, ImageRect.Height * 0.1)), "Right Calf");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.36), ImageRect.Top + (ImageRect.Height * 0.84), ImageRect.Width * 0.14, ImageRect.Height * 0.06), "Left Lower Leg");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.36), ImageRect.Top + (ImageRect.Height * 0.84), ImageRect.Width * 0.14, ImageRect.Height * 0.06)), "Right Lower Leg");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.34), ImageRect.Top + (ImageRect.Height * 0.89), ImageRect.Width * 0.16, ImageRect.Height * 0.1), "Left Foot");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.34), ImageRect.Top + (ImageRect.Height * 0.89), ImageRect.Width * 0.16, ImageRect.Height * 0.1)), "Right Foot");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width * 0.28), ImageRect.Top + (ImageRect.Height * 0.42), ImageRect.Width * 0.22, ImageRect.Height * 0.13), "Left Buttocks");
					AddArea(InvertRect(RectangleW(ImageRect.Left + (ImageRect.Width * 0.28), ImageRect.Top + (ImageRect.Height * 0.42), ImageRect.Width * 0.22, ImageRect.Height * 0.13)), "Right Buttocks");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width / 2) - (ImageRect.Width * 0.15), ImageRect.Top + (ImageRect.Height * 0.18), ImageRect.Width * 0.3, ImageRect.Height * 0.07), "Upper Mid Back");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width / 2) - (ImageRect.Width * 0.15), ImageRect.Top + (ImageRect.Height * 0.25), ImageRect.Width * 0.3, ImageRect.Height * 0.07), "Mid Back");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width / 2) - (ImageRect.Width * 0.15), ImageRect.Top + (ImageRect.Height * 0.32), ImageRect.Width * 0.3, ImageRect.Height * 0.07), "Lower Mid Back");

					AddArea(RectangleW(ImageRect.Left + (ImageRect.Width / 2) - (ImageRect.Width * 0.14), ImageRect.Top + (ImageRect.Height * 0.39), ImageRect.Width * 0.28, ImageRect.Height * 0.07), "Lower Back");
					break;
			}
		}

		/// <summary>
		/// Narrows the double arithmetic of the area formulas to a float rectangle.
		/// </summary>
		RectangleF RectangleW(double x, double y, double w, double h)
		{
			return new RectangleF((float)x,(float)y,(float)w,(float)h);
		}

		/// <summary>
		/// Mirrors a rectangle about the vertical centre line of ImageRect, keeping its size and
		/// top. New left = X + W - (left - X) - width; with X=0 and W=300, a rectangle at 18 that
		/// is 54 wide moves to 228, so its right edge sits 18 from the image's right edge.
		/// </summary>
		RectangleF InvertRect(RectangleF rc)
		{
			return RectangleW(X + W - (rc.Left - X) - rc.Width, rc.Top, rc.Width, rc.Height);
		}

		/// <summary>
		/// Raised by ShowAreas with the side and area name while the complaint has not moved past
		/// its start.
		/// </summary>
		public event UpdatedDelegate updated;

		/// <summary>
		/// Raised when a press in state 1 first reaches an area; it carries no data.
		/// </summary>
		public event ComplaintSet complaintSet;

		/// <summary>
		/// Raised for each area hit by a left press, with the point in percent of the image.
		/// </summary>
		public event ClickedDelegate clicked;

		/// <summary>
		/// Raised from OnContextMenuClick with side, area, item text and the menu point in percent.
		/// </summary>
		public event ContextMenuDelegate contextMenuSelected;

		/// <summary>
		/// Each Fire method checks for subscribers and passes side from the property; they are
		/// public, so outside callers can raise the same notifications.
		/// </summary>
		public void FireUpdatedEvent(string sArea)
		{
			if (updated != null)
			{
				updated(side, sArea);
			}
		}

		public void FireComplaintSetEvent()
		{
			if (complaintSet != null)
			{
				complaintSet();
			}
		}

		public void FireClickedEvent(string sArea, Point pt)
		{
			if (clicked != null)
			{
				clicked(side, sArea, pt);
			}
		}

		public void FireContextMenuSelected(string sArea, string sItem, Point pt)
		{
			if (contextMenuSelected != null)
			{
				contextMenuSelected(side, sArea, sItem, pt);
			}
		}

		/// <summary>
		/// Converts between control pixels and whole percentages of ImageRect. To percent: (p - X)
		/// * 100 / W, truncated; back: X + p * W / 100, truncated. With X=0 and W=300, pixel 151
		/// gives 50, which converts back to 150, so a round trip can lose up to about W/100 pixels.
		/// </summary>
		private Point TranslatePoint(Point pt, bool bToPercentage)
		{
			Point ptOut = new Point();
			if (bToPercentage)
			{
				ptOut.X = (int)((pt.X - ImageRect.X) * 100 / ImageRect.Width);
				ptOut.Y = (int)((pt.Y - ImageRect.Y) * 100 / ImageRect.Height);
			}
			else
			{
				ptOut.X = (int)(ImageRect.X + (pt.X * ImageRect.Width / 100));
				ptOut.Y = (int)(ImageRect.Y + (pt.Y * ImageRect.Height / 100));			
			}
			return ptOut;
		}

		/// <summary>Mark the selection at the given point</summary>
		internal void setSelection(Point ptt)
		{
			// Takes a percent point, so stored points can be replayed at the current image size;
			// it converts to pixels first.
			Point pt = TranslatePoint(ptt, false);
			// Draws one marker per area containing the point; a point outside every area draws
			// nothing.
			foreach (RectangleF rc in areas.Keys)
			{
				if (rc.Contains(pt))
				{
					Graphics myGraphics = Graphics.FromImage(pbDrawing.Image);

					switch (eStyle)
					{
						case DrawStyle.Line:
							// A 3x3 dot centred on the point; only this style refreshes the ink
							// box itself before the final control refresh.
							myGraphics.FillEllipse(hBrush, pt.X - 1, pt.Y - 1, 3, 3);
							pbDrawing.Refresh();
							break;

						case DrawStyle.String:
							// The indication text is centred on the point using the control's Font
							// and the ink brush.
							SizeF sz = myGraphics.MeasureString(sIndication, Font);
							Point ptDraw = new Point((int)(pt.X - (sz.Width/2)), (int)(pt.Y - (sz.Height/2)));
							myGraphics.DrawString(sIndication, Font, hBrush, ptDraw);
							break;

						case DrawStyle.Triangle:
							// Small filled triangle with its apex 3 pixels above the point and its
							// base 3 pixels below.
							Point[] pts = new Point[3];
							pts[0] = new Point(pt.X, pt.Y - 3);
							pts[1] = new Point(pt.X - 3, pt.Y + 3);
							pts[2] = new Point(pt.X + 3, pt.Y + 3);
							myGraphics.FillPolygon(hBrush, pts);
							break;

						case DrawStyle.AreaEllipse:
							// Outlines the whole area into the ink bitmap, so unlike the hover
							// outline it stays until the ink is cleared.
							myGraphics.DrawEllipse(pColourArea, rc);
							break;
					}
				}
			}
			// Refresh repaints the control and its child layers so the new markers appear.
			this.Refresh();
		}


        /// <summary>
        /// Marker shapes for setSelection; AreaEllipse also changes the point a press reports.
        /// </summary>
        public enum DrawStyle
        {
            Line,
            Triangle,
            AreaEllipse,
            String
        }
	}
}
