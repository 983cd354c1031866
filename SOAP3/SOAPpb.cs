/*
 * Extends PictureBox with an index fixed at construction plus settable colour, area, label and
 * spinal values; none of them is drawn or used within this class.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SOAP3
{
    /// <summary>
    /// Inherited PictureBox for spinal chart
    /// </summary>
    public class SOAPpb : PictureBox
    {
        protected int m_nIndex;
        protected int m_bIsSpinal;

        /// <summary>
        /// Starts as orange until a caller sets baseColour.
        /// </summary>
        protected Color cBaseColour = Color.Orange;
        public Color baseColour { get { return cBaseColour; } set { cBaseColour = value; } }
        public int Index { get { return m_nIndex; } }
        public int IsSpinal { get { return m_bIsSpinal; } set { m_bIsSpinal = value; } }
        
        protected string m_sArea = "";
        public string Area { get { return m_sArea; } set { m_sArea = value; } }

        protected string m_sLabel = "";
        public string Label { get { return m_sLabel; } set { m_sLabel = value; } }

        /// <summary>
        /// The index is set only here; Index has no setter.
        /// </summary>
        public SOAPpb(int nIndex)
            : base()
        {
            m_nIndex = nIndex;
        }
    }
}
