/*
 * Draws an OTDR event table for the traces the document assigns to this element. SizeElement
 * fetches the traces, sorts them by wavelength, and runs an OTDREventTableElement pass within the
 * available width and MaxHeight to learn its rendered height, which becomes the element's height.
 * PositionElement reports whether there is data, and Render builds a fresh table element with the
 * current scale and pass/fail setting and draws it into the padded content rectangle. Sizing must
 * come first, since it supplies both the list and its order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Jalvinor.CF.OTDR.Logic;
using Jalvinor.TRM.AppSettings;
using Jalvinor.Windows.Otdr;
using PdfSharp.Drawing;
using Trace_Net;

namespace Jalvinor.TRM.TRMPreview
{
    //===============================================================================================
    /// <summary>
    /// This is the table that comprises the Trace event information.  This is a pretty straight-forward
    /// implenentation in TRMPreview.  The element accesses the collection of traces supplied by the document.
    /// Uses the GraphUIs OTDREventTableElement to format the content
    /// </summary>
    internal class TraceEventTable: Element
    {
        /// <summary>
        /// Replaced on every sizing pass; Render uses whatever list and order SizeElement left.
        /// </summary>
        List<CDrawnTrace> lstTracesToPrint = new List<CDrawnTrace>();                           //List of the traces that have been selected by the Summary Form to be printed or previewed.

        //===========================================================================================
        /// <summary>
        /// Size the element by ContentRect if passed in or by content or attribute.  The Xgr is
        /// to facilitate measuring of content
        /// This sizes the element and if not already done, sets the width and height of the element based on
        /// the width and height of the content of the cell containing the element.
        /// </summary>
        /// <param name="xgr">Graphics structure used to compute sizing of content</param>
        internal override void SizeElement(XGraphics xgr)
        {
            lstTracesToPrint = Doc.GetTraces(this);                                               //Load the list of traces from the document
            if (lstTracesToPrint.Count > 0)                                                      //Test if there are traces to display
            {
                RectangleF r = this.ContentRect;                                                        //Get the boundary for this element
                // A negative width means no bounds were supplied, so base sizing computes them
                // before the table is measured against ContentRect.
                if (r.Width < 0)                                                                        //Test if graphics stream says no boundary
                {
                    base.SizeElement(xgr);                                                              //Use our own boundaries
                }
                lstTracesToPrint.Sort(new TraceWavelengthComparer());                                   //Sort the list to get the traces in the required order for printig from LOW to HIGH wavelength.
                // After sorting, the first trace, the lowest wavelength, is passed as the primary
                // trace.
                OTDREventTableElement oete = new OTDREventTableElement(lstTracesToPrint.ToArray(), lstTracesToPrint[0]); //Instantiate the base element that will handle the content for this element.
                // This pass passes true where the final draw passes false and is used only for its
                // RenderedHeight; the space offered is the width inside the side padding and
                // MaxHeight less top and bottom padding.
                oete.Render(new Point(1000, 0), (int)(ContentRect.Width - (LeftPadding + RightPadding)), (int)(MaxHeight - (TopPadding + BottomPadding)), xgr, true);//Do this to find the space needed for this element.
                // A rendered height of 80 with padding 2 at top and bottom gives an element height
                // of 89.
                Height = oete.RenderedHeight + (TopPadding + BottomPadding) + 5;                        //Set the height of the element and move on.
            }
            else
                base.SizeElement(xgr);                              //This prevents having a null height and empty template applications from fialing
        }

        //===========================================================================================
        /// <summary>
        /// Position the element by computing the location it will ultimately be located on the page.
        /// This calls the base element routine and then tells the document whether the element contains data.
        /// </summary>
        /// <param name="xgr">Graphics structure used to compute sizing of content</param>
        internal override void PositionElement(XGraphics xgr)
        {
            base.PositionElement(xgr);
            // The flag comes from the list SizeElement left behind, so positioning must follow
            // sizing.
            Doc.SetContainsData(this, lstTracesToPrint.Count > 0);
        }

        //===========================================================================================
        /// <summary>
        /// Draw the element, including formatting and position information.
        /// Uses the OTDREventTableElement to actually draw the information for the table.
        /// </summary>
        /// <param name="xgr">Graphics structure used to draw elements</param>
        internal override void Render(XGraphics xgr)
        {
            base.Render(xgr);
            if (lstTracesToPrint.Count > 0)
            {
                // A new table element is built for the draw, so nothing from the measuring pass
                // carries over; only this one receives the scale and the pass/fail setting.
                OTDREventTableElement oete = new OTDREventTableElement(lstTracesToPrint.ToArray(), lstTracesToPrint[0]);
                oete.Scale = ScaleValue(1);
                oete.ShowPassFail = ShowPassFail;
                RectangleF r = new RectangleF(ScaleValue(ContentRect.Left), ScaleValue(ContentRect.Top), ScaleValue(ContentRect.Width), ScaleValue(ContentRect.Height));
                // The origin is the scaled content corner moved in by the left and top padding,
                // and the width excludes both side paddings.
                oete.Render(new System.Drawing.Point((int)(r.X + ScaleValue(LeftPadding)), (int)(r.Y + ScaleValue(TopPadding))), (int)(r.Width - (ScaleValue(LeftPadding) + ScaleValue(RightPadding))), (int)r.Height, xgr, false);
            }
        }
    }
}
