/*
 * Draws OTDR trace graphs in a report element. SizeElement, which must run before Render, fetches
 * this element's traces from the document, resets zoom where required, and groups the traces into
 * traceCollection: one shared collection when Overlay is set, or one collection per trace sorted
 * by wavelength otherwise; it then fixes the element height. PositionElement reports to the
 * document whether there is anything to draw. Render colours the traces and hands traceCollection
 * and the first listed trace to an OTDRGraphElement, which draws into the padded, scaled content
 * rectangle.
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
using RectangleF = System.Drawing.RectangleF;

namespace Jalvinor.TRM.TRMPreview
{
    //===============================================================================================
    /// <summary>
    /// This is an element used to print a graph of a trace from an OTDR.
    /// </summary>
    internal class TraceGraph : Element
    {
        /// <summary>
        /// Built in SizeElement and only read in Render; it stays null until a sizing pass finds
        /// traces.
        /// </summary>
        CTraces[] traceCollection = null;                                                           //Collection of the trace structures that comprise all of the traces to be printed.
        bool bOverlay = false;                                                                      //Field to hold the setting to determine if traces are overlaid
        /// <summary>
        /// Replaced on every SizeElement call with the document's traces for this element; its
        /// count drives sizing, the data flag and rendering.
        /// </summary>
        List<CDrawnTrace> lstTracesToPrint = new List<CDrawnTrace>();                               //List od the traces to print.

        //===========================================================================================
        /// <summary>
        /// Get/set the global Overlay status.  There is a check box in the Summary section that will allow setting this in
        /// code so that all traces can be overlay in the Summary report by setting this prior to creating the report.
        /// </summary>
        public bool Overlay
        {
            // Must be set before SizeElement, which uses it to choose how traceCollection is
            // built, and left alone until Render, which uses it again for colouring.
            get { return bOverlay; }
            set { bOverlay = value; }
        }
        //===========================================================================================
        /// <summary>
        /// Size the element by ContentRect if passed in or by content or attribute.  The Xgr is
        /// to facilitate measuring of content
        /// This sizes the element by setting a fixed height and building the trace collections to be drawn.
        /// </summary>
        /// <param name="xgr">Graphics structure used to compute sizing of content</param>
        internal override void SizeElement(XGraphics xgr)
        {
            lstTracesToPrint = Doc.GetTraces(this);                                               //Load the list of traces from the document
            if (lstTracesToPrint.Count > 0)                                                      //Test if traces have been loaded
            {
                if (ContentRect.Width < 0)                                                              //Test if the size of content has been measured
                    base.SizeElement(xgr);                                                              //If not, do that
                // Only a value whose text starts with a lowercase "t" counts as true, so "true"
                // enables it while "True" does not; the default "false" keeps saved zoom.
                bool bPrintUnzoomed = ((Jalvinor.TRM.AppSettings.SettingsBase.GetItem("PrintUnzoomed", "false")).ToString().StartsWith("t", StringComparison.OrdinalIgnoreCase)); //Test for the startup setting of PrintUnzoomed being true by examining the first letter of the string value of the setting.
                foreach (CDrawnTrace trace in lstTracesToPrint)
                {
                    // A trace keeps its zoom factors only when it was zoomed and printing unzoomed
                    // is not requested; every other trace is drawn at factor 1.
                    if (bPrintUnzoomed || !(trace as CTrace).Zoomed)
                    {
                        (trace as CTrace).HZoomFactor = 1;
                        (trace as CTrace).VZoomFactor = 1;
                    }
                }
                if (Overlay)                                                                        //Test if the image is to be overlaied with index = 0 as black and index > 0 as gray
                {
                    traceCollection = new CTraces[1];                                               //Set up only one CTraces collection that will contain a list of all traces to be printed (0 => black, > 0 => gray).
                    traceCollection[0] = new CTraces(); 
                    for (int i = 0; i < lstTracesToPrint.Count; i++)                                //Move through the collection of traces.
                    {
                        // Inserting each trace at the front reverses the order, so a list A, B, C
                        // becomes C, B, A in the collection.
                        traceCollection[0].Insert(0, lstTracesToPrint[i] as CTrace);                //Insert each trace at the front of the CTraces list.
                        // After the loop the active index is Count - 1, the slot now holding the
                        // first trace of the list; with A, B, C it is 2, pointing at A.
                        traceCollection[0].ActiveTraceIndex = i;                                    //Keep resetting the focused trace to the current trace in the collection.
                    }
                }
                else                                                                                //This section is for printing a sequential set of traces
                {
                    //Create a collection if CTraces objects, one for each drawnTrace.
                    //Each collection will only have 1 CTraces object as set by the ActiveTraceIndex parameter set to = 0;
                    lstTracesToPrint.Sort(new TraceWavelengthComparer());                           //Sort the list of traces by wavelength
                    // Sorting above also reorders lstTracesToPrint itself, so Render's primary
                    // trace is the lowest wavelength here, while the overlay branch keeps the
                    // document's order. Each collection holds a single trace so each graph shows
                    // one trace.
                    traceCollection = new CTraces[lstTracesToPrint.Count];
                    for (int i = 0; i < lstTracesToPrint.Count; i++ )
                    {
                        traceCollection[i] = new CTraces();
                        traceCollection[i].Add(lstTracesToPrint[i] as CTrace);
                        traceCollection[i].ActiveTraceIndex = 0;
                    }
                }
                // Height is fixed at 120 plus padding plus a margin of 5, whatever the number of
                // traces or overlay mode.
                Height = 120 + (TopPadding + BottomPadding) + 5;                                    //Set the height of the element and move on.
            } //Else do the base sizing because make sure width and/or height gets initialized so we can continue to work.
            else
                base.SizeElement(xgr);            
        }

        //===========================================================================================
        /// <summary>
        /// Position the element by computing the location it will ultimately be located on the page.
        /// Call the base routine to position the element, then tell the document whether the element contains data.
        /// </summary>
        /// <param name="xgr">Graphics structure used to compute sizing of content</param>
        internal override void PositionElement(XGraphics xgr)
        {
            base.PositionElement(xgr);
            // The flag comes from the list SizeElement left behind, so positioning must follow
            // sizing.
            Doc.SetContainsData(this, lstTracesToPrint.Count > 0);                                //Tell the document that the element will contain data when rendered.
        }

        //===========================================================================================
        /// <summary>
        /// Draw the element, including formatting and position information.
        /// This is what obtains the trace in its final display form.  It establishes the rectangle and sets the colors for the destination
        /// graphics stream.  This is where the base OTDRGraphElement is created to draw the trace.
        /// </summary>
        /// <param name="xgr">Graphics structure used to draw elements</param>
        internal override void Render(XGraphics xgr)
        {
            base.Render(xgr);
            if (lstTracesToPrint.Count > 0)
            {
                for (int i = 0; i < lstTracesToPrint.Count; i++)                                        //Move through the collection of traces set up to be rendered.
                {
                    // The same setting and test as in SizeElement, read again here once per trace.
                    bool bPrintUnzoomed = ((Jalvinor.TRM.AppSettings.SettingsBase.GetItem("PrintUnzoomed", "false")).ToString().StartsWith("t", StringComparison.OrdinalIgnoreCase));     //Test for the startup setting of PrintUnzoomed being true by examining the first letter of the string value of the setting.
                    if (bPrintUnzoomed || !(lstTracesToPrint[i] as CTrace).Zoomed)
                    {
                        (lstTracesToPrint[i] as CTrace).HZoomFactor = 1;                                    //Set the horizontal zoom to the reference value of 1
                        (lstTracesToPrint[i] as CTrace).VZoomFactor = 1;                                    //Set the vertical zoom to the reference value of 1
                    }
                    if (!Overlay)                                                                       //Test if the traces are to be overlaid.
                    {
                        // Without overlay each collection holds a single trace, so every trace is
                        // drawn in black.
                        lstTracesToPrint[i].TraceColor = Color.Black;                                       //All of the traces, because the traceCollection[i] has but one entery, the primary trace.
                    }
                }
                if (Overlay)                                                                        //Test if the image is to be overlaied with index = 0 as black and index > 0 as gray
                {
                    // In greyscale the first trace in list order is black and the rest gray;
                    // otherwise ColorHelper assigns colours through a new collection holding the
                    // same traces in list order.
                    if (Doc.UseGreyScale)
                    {
                        for (int i = 0; i < lstTracesToPrint.Count; i++ )
                            lstTracesToPrint[i].TraceColor = i == 0 ? Color.Black : Color.Gray;
                    }
                    else
                    {
                        CTraces trc = new CTraces();
                        foreach (CDrawnTrace t in lstTracesToPrint)
                        {
                            trc.Add(t as CTrace);           //Copy the list into the trace collection
                        }
                        ColorHelper.ColorTraces(trc);       //Color the traces as to the ColorHelpers rules
                    }
                }
                RectangleF r = new RectangleF(ScaleValue(ContentRect.Left), ScaleValue(ContentRect.Top), ScaleValue(ContentRect.Width), ScaleValue(ContentRect.Height));                     //This is the rectangle defined by the fields in the XML file for TraceGraph
                // The fit test uses the unscaled width: when it is no more than the side padding
                // plus 5, only the base rendering is drawn.
                if ((int)(ContentRect.Width - (LeftPadding + RightPadding) - 5) > 0)                          //Test if there is space to render the trace graph element.
                {
                    // The first trace of the list is passed as the primary trace alongside the
                    // collections built in SizeElement.
                    OTDRGraphElement oge = new OTDRGraphElement(traceCollection, lstTracesToPrint[0]);          //Instantiate the drawing element for the trace collection [OTDRGraphElement(CTraces[], DrawnTrace)]
                    // ScaleValue(1) yields the current scale factor itself, so the graph scales
                    // its drawing by the same amount as the rest of the element.
                    oge.Scale = ScaleValue(1);                                                                  //Do scaling
                    oge.DrawWavelengthLayer = !Overlay;                                                         //If overlay, do not draw the wavelength layer
                    // The origin is the scaled content corner moved in by the left and top
                    // padding, and the width excludes both side paddings; the height passed is the
                    // full scaled content height.
                    oge.Render(new System.Drawing.Point((int)(r.X + ScaleValue(LeftPadding)), (int)(r.Y + ScaleValue(TopPadding))), (int)(r.Width - (ScaleValue(LeftPadding) + ScaleValue(RightPadding))), (int)r.Height, xgr, false);//Render the image
                }
            }
        }
    }
}
