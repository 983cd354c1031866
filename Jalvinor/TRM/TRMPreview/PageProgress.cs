/*
 * Shows a top-most fixed dialog with a status label, a radial percentage gauge, a memory label and
 * a Cancel button while a report is built. The caller drives it: each set of Progress repaints the
 * window and pumps the message queue, which is what lets a Cancel click and needle moves from
 * Percent show up while the caller's work keeps the UI thread busy. Cancel only raises a flag that
 * the caller must poll through Stop. A Ctrl plus right-click gesture hides or shows the gauge and
 * memory label and resizes the window to match.
 */
using System;
using System.Windows.Forms;
using Infragistics.UltraGauge.Resources;
using Infragistics.Win.UltraWinGauge;

namespace Jalvinor.TRM.TRMPreview
{
    /// <summary>
    /// Simple dialog window that shows progress information.  Displays percentage of processing completed and allows processing to be canceled
    /// This window is displayed while Preview (or Print) report is being generated.
    /// </summary>
    public partial class PageProgress : Form
    {
        /// <summary>
        /// Set only by the Cancel button and never cleared, so once canceled this instance reports
        /// Stop as true for the rest of its life.
        /// </summary>
        bool mbStop;
        /// <summary>
        /// The gauge parts are fields so the constructor can assemble them and Percent can later
        /// move myNeedle directly.
        /// </summary>
        RadialGauge myRadialGauge = new RadialGauge();
        RadialGaugeScale myScale = new RadialGaugeScale();
        NumericAxis numericAxis1 = new NumericAxis();
        RadialGaugeNeedle myNeedle = new RadialGaugeNeedle();
        SolidFillBrushElement mySolidFillBrushElement = new SolidFillBrushElement();
        SolidFillBrushElement mySolidFillBrushElementMajor = new SolidFillBrushElement();
        SolidFillBrushElement mySolidFillBrushElementMinor = new SolidFillBrushElement();
        SolidFillBrushElement mySolidFillBrushElementMinorStroke = new SolidFillBrushElement();
        StrokeElement myStrokeElement = new StrokeElement();
        SolidFillBrushElement mySolidFillBrushElement2 = new SolidFillBrushElement();
        SimpleGradientBrushElement mySimpleGradientBrushElement = new SimpleGradientBrushElement();
        SolidFillBrushElement mySolidFillBrushElement1 = new SolidFillBrushElement();

        public PageProgress()
        {
            // Must run first, because the code below adds the assembled gauge to ultraGauge1,
            // which InitializeComponent creates.
            InitializeComponent();

            mySolidFillBrushElement.Color = System.Drawing.Color.Black;
            myRadialGauge.Dial.BrushElement = mySolidFillBrushElement;
            myRadialGauge.Margin = new Margin(1, 1, 1, 1, Measure.Pixels);
            // The axis covers 0 to 100, so a Percent value maps directly to a needle position on
            // the scale.
            numericAxis1.EndValue = 100D;
            myScale.Axes.Add(numericAxis1);
            // The scale sweeps from 135 to 405 degrees, an arc of 270 degrees.
            myScale.EndAngle = 405D;
            myScale.StartAngle = 135D;
            mySolidFillBrushElement1.Color = System.Drawing.Color.White;
            myScale.Labels.BrushElement = mySolidFillBrushElement1;
            myScale.Labels.Extent = 65D;
            myScale.Labels.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            // Labels every 20 units give six labels, 0 through 100.
            myScale.Labels.Frequency = 20D;
            myScale.Labels.Orientation = RadialLabelOrientation.Horizontal;
            myScale.Labels.SpanMaximum = 18D;
            mySolidFillBrushElementMajor.Color = System.Drawing.Color.FromArgb(((System.Int32)(((System.Byte)(189)))), ((System.Int32)(((System.Byte)(189)))), ((System.Int32)(((System.Byte)(189)))));
            myScale.MajorTickmarks.BrushElement = mySolidFillBrushElementMajor;
            myScale.MajorTickmarks.EndExtent = 95D;
            myScale.MajorTickmarks.EndWidth = 3;
            // Major ticks every 10 units give eleven marks; the minor ticks below fall every 2
            // units between them.
            myScale.MajorTickmarks.Frequency = 10D;
            myScale.MajorTickmarks.StartExtent = 85D;
            myScale.MajorTickmarks.StartWidth = 3;
            mySolidFillBrushElementMinor.Color = System.Drawing.Color.FromArgb(((System.Int32)(((System.Byte)(240)))), ((System.Int32)(((System.Byte)(240)))), ((System.Int32)(((System.Byte)(240)))));
            myScale.MinorTickmarks.BrushElement = mySolidFillBrushElementMinor;
            myScale.MinorTickmarks.EndExtent = 90D;
            myScale.MinorTickmarks.EndWidth = 1;
            myScale.MinorTickmarks.Frequency = 2D;
            myScale.MinorTickmarks.StartExtent = 85D;
            mySolidFillBrushElementMinorStroke.Color = System.Drawing.Color.FromArgb(((System.Int32)(((System.Byte)(135)))), ((System.Int32)(((System.Byte)(135)))), ((System.Int32)(((System.Byte)(135)))));
            myStrokeElement.BrushElement = mySolidFillBrushElementMinorStroke;
            myScale.MinorTickmarks.StrokeElement = myStrokeElement;
            myNeedle.Anchor.BrushElement = mySimpleGradientBrushElement;
            mySimpleGradientBrushElement.EndColor = System.Drawing.Color.WhiteSmoke;
            mySimpleGradientBrushElement.GradientStyle = Gradient.Horizontal;
            mySimpleGradientBrushElement.StartColor = System.Drawing.Color.Gray;
            myNeedle.Anchor.RadiusMeasure = Measure.Percent;
            mySolidFillBrushElement2.Color = System.Drawing.Color.Red;
            myNeedle.BrushElement = mySolidFillBrushElement2;
            myNeedle.AllowDrag = true;
            myNeedle.EndExtent = 65;
            myNeedle.EndWidth = 1;
            myNeedle.MidExtent = 0;
            myNeedle.MidWidth = 3;
            myNeedle.Precision = 1;
            myNeedle.StartExtent = -20;
            myNeedle.StartWidth = 3;
            // This starting value is shown until the caller first sets Percent.
            myNeedle.Value = 95;
            myNeedle.WidthMeasure = Measure.Percent;
            myScale.Markers.Add(myNeedle);
            myRadialGauge.Scales.Add(myScale);
            // Only after this add does the configured gauge appear in the designer-created
            // control.
            ultraGauge1.Gauges.Add(myRadialGauge);
            
        }

        /// <summary>
        /// Get/set the text that is displayed in the window
        /// </summary>
        public string Progress
        {
            get {
                return label1.Text;
            }
            set {
                label1.Text = value;
                // Refresh paints the new text at once; DoEvents then handles pending input such as
                // a Cancel click, which would otherwise wait until the caller's loop gives up the
                // UI thread. DoEvents can also run other queued handlers before this setter
                // returns.
                this.Refresh();
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Set the text in the memory label.
        /// Used during development of the product to assist in finding memory issues.
        /// </summary>
        public string Memory { set { lblMem.Text = value; } }
        /// <summary>
        /// Set the percentage for the gauge
        /// </summary>
        public float Percent { set { myNeedle.Value = value; } }

        /// <summary>
        /// Read only property to indicate if the cancel button has been pushed.
        /// </summary>
        public bool Stop { get { return mbStop; } }

        /// <summary>
        /// Show or hide the Cancel button.
        /// </summary>
        public void ShowCancelButton(bool bShow) { btnCancel.Visible = bShow; }

        // ===============================================================================================
        /// <summary>
        /// Handler for the Cancel button click event.
        /// Sets the stop flag and the return value of the dialog to Cancel.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            mbStop = true;
            // Setting DialogResult closes the form when it was shown with ShowDialog; the flag is
            // what the caller reads through Stop.
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Holds the Control key state of the most recent KeyDown; nothing else resets it, so it
        /// stays true after Ctrl is released until a key is pressed without Ctrl. KeyPreview, set
        /// in the designer, lets the form see keys even when the button has focus.
        /// </summary>
        bool bControl;
        private void PageProgress_MouseDown(object sender, MouseEventArgs e)
        {
            if (bControl && e.Button == MouseButtons.Right)
            {
                // The width removed or restored is the gauge width plus its left offset counted
                // twice, one margin per side; with Left 12 and Width 100 the window, label and
                // button all shift by 124 pixels.
                float iWidth = ultraGauge1.Left * (float)2 + ultraGauge1.Width;
                // The gauge's visibility decides the direction, so the two branches must stay
                // exact inverses for the layout to return to its original size.
                if (ultraGauge1.Visible)
                {
                    ultraGauge1.Visible = false;
                    lblMem.Visible = false;
                    this.Width -= (int)iWidth;
                    label1.Left -= (int)iWidth;
                    btnCancel.Left -= (int)iWidth;
                }
                else
                {
                    ultraGauge1.Visible = true;
                    lblMem.Visible = true;
                    this.Width += (int)iWidth;
                    label1.Left += (int)iWidth;
                    btnCancel.Left += (int)iWidth;
                    
                }
            }
        }

        private void PageProgress_KeyDown(object sender, KeyEventArgs e)
        {
            bControl = e.Control;
        }
    }
}
