/*
 * Overlays a fixed set of fourteen clickable patches on the body picture and tracks which of them
 * are selected. The constructor and the Load handler both run Init: the first run creates the
 * patches, assigns tags 200 to 213 and builds the tag-to-index map, and a later run only moves the
 * existing patches. A click toggles a patch between its base colour and yellow, then setSelected
 * rebuilds the selected list and text from the colours, then the updated event fires. Callers can
 * also select by tag through selectIndex and reset everything through clearSelected.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SOAP3
{
	/// <summary>
	/// Body outline with clickable diagnosis areas.
	/// </summary>
    public partial class DiagnosisAreas : UserControl, UpdatedDelegateInterface
    {
        public DiagnosisAreas()
        {

            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Sizes and places the patches from the control's size at construction. The Load
            // handler calls Init again so that positions follow any size the control has by then.
            Init();
        }

        #region Data
        /// <summary>
        /// Internal ArrayList that contains all the areas created in this widget.
        /// </summary>
        protected ArrayList m_aAreas = new ArrayList();
        /// <summary>
        /// ArrayList containing the currently selected touch area.
        /// </summary>
        protected ArrayList m_aSelected = new ArrayList();

        /// <summary>
        /// When true, a click without Ctrl or Shift clears every other selection first. While
        /// false, clicks add to the selection.
        /// </summary>
        protected bool m_bSingleSelection = false;
        /// <summary>
        /// Only clearSelected and the property setter write this. setSelected and selectIndex leave
        /// it unchanged.
        /// </summary>
        protected int m_nSelectedAreas = 0;
        /// <summary>
        /// Set at the end of the first Init. Later Init calls reuse the patches in m_aAreas by
        /// position instead of creating duplicates.
        /// </summary>
        private bool bIsInitialized = false;
        /// <summary>
        /// Lower-case area names of the selected patches, joined with ", ", as rebuilt by
        /// setSelected.
        /// </summary>
        protected string m_nSelectedAreasString = "";

        /// <summary>
        /// Maps each patch's Tag (a boxed int, 200 to 213) to its index in m_aAreas. It is filled
        /// once by BuildMap.
        /// </summary>
        private Hashtable map = new Hashtable();
        #endregion
        #region Accessors

        /// <summary>
        /// Returns the live list, not a copy. Changing it breaks the index positions that Init and
        /// map rely on.
        /// </summary>
        public ArrayList Areas
        {
            get
            {
                return m_aAreas;
            }
        }

        /// <summary>
        /// Also the live list. selectIndex appends to it, and setSelected and clearSelected empty
        /// it.
        /// </summary>
        public ArrayList selected
        {
            get
            {
                return m_aSelected;
            }
        }
        public bool singleSelection
        {
            get
            {
                return m_bSingleSelection;
            }
            set
            {
                m_bSingleSelection = value;
            }
        }
        public int selectedAreas
        {
            get
            {
                return m_nSelectedAreas;
            }
            set
            {
                m_nSelectedAreas = value;
            }
        }
        public string selectedAreasString
        {
            get
            {
                return m_nSelectedAreasString;
            }
            set
            {
                m_nSelectedAreasString = value;
            }
        }
        #endregion
        #region Implementation

        /// <summary>
        /// Resets every patch and the selection state without firing the updated event. Patches
        /// whose IsSpinal equals 2 are handled through baseColour and a repaint; all other patches
        /// get their BackColor set back to baseColour.
        /// </summary>
        public void clearSelected()
        {
            m_aSelected.Clear();
            foreach (SOAPpb area in m_aAreas)
            {
                // For these patches the highlight is held in baseColour, so clearing sets
                // baseColour to gray and calls Refresh to repaint.
                if (area.IsSpinal == 2)
                {
                    area.baseColour = Color.Gray;
                    area.Refresh();
                }
                else
                {
                    area.BackColor = area.baseColour;
                }
            }
            selectedAreas = 0;
            selectedAreasString = "";
        }
        /// <summary>
        /// Selectes a touch area specified by sIndex
        /// </summary>
        /// <param name="sIndex"></param>
        public void selectIndex(string sIndex)
        {
            // An empty string selects nothing. A null string throws at Length, and a non-numeric
            // string makes Convert.ToInt32 throw.
            if (sIndex.Length == 0)
                return;

            selectIndex(Convert.ToInt32(sIndex));
        }
        /// <summary>
        /// Slectes a touch area specified by an Index
        /// </summary>
        /// <param name="nIndex">The number of the area.</param>
        public void selectIndex(int nIndex)
        {
            if (map.Contains(nIndex))
            {
                // The map gives the patch's position in m_aAreas. For example, tag 205 maps to
                // index 5, the sixth patch created.
                SOAPpb pbTemp = (SOAPpb)m_aAreas[(int)map[nIndex]];

                // Patches with IsSpinal equal to 2 show selection through baseColour and a
                // repaint. All others show it through BackColor.
                if (pbTemp.IsSpinal == 2)
                {
                    pbTemp.baseColour = Color.Yellow;
                    pbTemp.Refresh();
                }
                else
                {
                    pbTemp.BackColor = Color.Yellow;
                }

                // There is no duplicate check, so selecting the same tag twice adds the same patch
                // twice.
                m_aSelected.Add(pbTemp);
            }	
        }

        private void Areas_Load(object sender, EventArgs e)
        {
            Init();
        }
        /// <summary>
        /// Builds each patch in a fixed order, so each tag 200+i sits at index i. The else branches
        /// depend on that order to find the existing patch again.
        /// </summary>
        private void Init()
        {
            SOAPpb pb;

            if (!bIsInitialized)
            {
                pb = new SOAPpb(200);
                pb.Click += new EventHandler(pb_Click);
                pb.Tag = 200;
                pb.Area = "Head";
                pb.BackColor = System.Drawing.Color.Orange;
                pb.baseColour = pb.BackColor;
                this.Controls.Add(pb);
                m_aAreas.Add(pb);
                pb.BringToFront();
            }
            else
            {
                // Reached on later calls: the first patch created is always Head.
                pb = (SOAPpb)m_aAreas[0];
            }

            pb.Height = 20;
            pb.Width = 30;
            // Positions are fractions of the control's current size, with each product truncated
            // to int. At the designer size of 148x544, Head lands at Left 74, Top (int)65.28 = 65.
            pb.Left = this.Width / 2;
            pb.Top = (int)(this.Height * .12);

            if (!bIsInitialized)
            {
                pb = new SOAPpb(201);
                pb.Click += new EventHandler(pb_Click);
                pb.Tag = 201;
                pb.Area = "Neck";
                pb.BackColor = System.Drawing.Color.Orange;
                pb.baseColour = pb.BackColor;
                this.Controls.Add(pb);
                m_aAreas.Add(pb);
                pb.BringToFront();
            }
            else
            {
                pb = (SOAPpb)m_aAreas[1];
            }
            pb.Height = 20;
            pb.Width = 30;
            pb.Left = this.Width / 2;
            pb.Top = (int)(this.Height * .22);

            if (!bIsInitialized)
            {
                pb = new SOAPpb(202);
                pb.Click += new EventHandler(pb_Click);
                pb.Tag = 202;
                pb.Area = "Upper Back";
                pb.BackColor = System.Drawing.Color.Orange;
                pb.baseColour = pb.BackColor;
                this.Controls.Add(pb);
                m_aAreas.Add(pb);
                pb.BringToFront();
            }
            else
            {
                pb = (SOAPpb)m_aAreas[2];
            }
            pb.Height = 20;
            pb.Width = 30;
            // Example at 148x544: Left is (int)111.0 = 111 and Top is (int)146.88 = 146.
            pb.Left = (int)(this.Width * .75);
            pb.Top = (int)(this.Height * .27);

            if (!bIsInitialized)
            {
                pb = new SOAPpb(203);
                pb.Click += new EventHandler(pb_Click);
                pb.Tag = 203;
                pb.Area = "Shoulder";
                pb.BackColor = System.Drawing.Color.Orange;
                pb.baseColour = pb.BackColor;
                this.Controls.Add(pb);
                m_aAreas.Add(pb);
                pb.BringToFront();
            }
            else
            {
                pb = (SOAPpb)m_aAreas[3];
            }
            pb.Height = 20;
            pb.Width = 30;
            pb.Left = (int)(this.Width * .5);
            pb.Top = (int)(this.Height * .30);

            if (!bIsInitialized)
            {
                pb = new SOAPpb(204);
                pb.Click += new EventHandler(pb_Click);
                pb.Tag = 204;
                pb.Area = "Elbow";
                pb.BackColor = System.Drawing.Color.Orange;
                pb.baseColour = pb.BackColor;
                this.Controls.Add(pb);
                m_aAreas.Add(pb);
                pb.BringToFront();
            }
            else
            {
                pb = (SOAPpb)m_aAreas[4];
            }
            pb.Height = 20;
            pb.Width = 30;
            pb.Left = (int)(this.Width * .5);
            pb.Top = (int)(this.Height * .41);

            if (!bIsInitialized)
            {
                pb = new SOAPpb(205);
                pb.Click += new EventHandler(pb_Click);
                pb.Tag = 205;
                pb.Area = "Wrist";
                pb.BackColor = System.Drawing.Color.Orange;
                pb.baseColour = pb.BackColor;
                this.Controls.Add(pb);
                m_aAreas.Add(pb);
                pb.BringToFront();
            }
            else
            {
                pb = (SOAPpb)m_aAreas[5];
            }
            pb.Height = 20;
            pb.Width = 30;
            pb.Left = (int)(this.Width * .18);
            pb.Top = (int)(this.Height * .41);

            if (!bIsInitialized)
            {
                pb = new SOAPpb(206);
                pb.Click += new EventHandler(pb_Click);
                pb.Tag = 206;
                pb.Area = "Chest";
                pb.BackColor = System.Drawing.Color.Orange;
                pb.baseColour = pb.BackColor;
                this.Controls.Add(pb);
                m_aAreas.Add(pb);
                pb.BringToFront();
            }
            else
            {
                pb = (SOAPpb)m_aAreas[6];
            }
            pb.Height = 20;
            pb.Width = 30;
            pb.Left = (int)(this.Width * .24);
            pb.Top = (int)(this.Height * .32);

            if (!bIsInitialized)
            {
                pb = new SOAPpb(207);
                pb.Click += new EventHandler(pb_Click);
                pb.Tag = 207;
                pb.Area = "Abdomine";
                pb.BackColor = System.Drawing.Color.Orange;
                pb.baseColour = pb.BackColor;
                this.Controls.Add(pb);
                m_aAreas.Add(pb);
                pb.BringToFront();
            }
            else
            {
                pb = (SOAPpb)m_aAreas[7];
            }
            pb.Height = 20;
            pb.Width = 30;
            pb.Left = (int)(this.Width * .24);
            pb.Top = (int)(this.Height * .48);

            if (!bIsInitialized)
            {
                pb = new SOAPpb(208);
                pb.Click += new EventHandler(pb_Click);
                pb.Tag = 208;
                pb.Area = "Pelvis";
                pb.BackColor = System.Drawing.Color.Orange;
                pb.baseColour = pb.BackColor;
                this.Controls.Add(pb);
                m_aAreas.Add(pb);
                pb.BringToFront();
            }
            else
            {
                pb = (SOAPpb)m_aAreas[8];
            }
            pb.Height = 20;
            pb.Width = 30;
            pb.Left = (int)(this.Width * .24);
            pb.Top = (int)(this.Height * .62);

            if (!bIsInitialized)
            {
                pb = new SOAPpb(209);
                pb.Click += new EventHandler(pb_Click);
                pb.Tag = 209;
                pb.Area = "Mid Back";
                pb.BackColor = System.Drawing.Color.Orange;
                pb.baseColour = pb.BackColor;
                this.Controls.Add(pb);
                m_aAreas.Add(pb);
                pb.BringToFront();
            }
            else
            {
                pb = (SOAPpb)m_aAreas[9];
            }
            pb.Height = 20;
            pb.Width = 30;
            pb.Left = (int)(this.Width * .75);
            pb.Top = (int)(this.Height * .45);

            if (!bIsInitialized)
            {
                pb = new SOAPpb(210);
                pb.Click += new EventHandler(pb_Click);
                pb.Tag = 210;
                pb.Area = "Lower Back";
                pb.BackColor = System.Drawing.Color.Orange;
                pb.baseColour = pb.BackColor;
                this.Controls.Add(pb);
                m_aAreas.Add(pb);
                pb.BringToFront();
            }
            else
            {
                pb = (SOAPpb)m_aAreas[10];
            }
            pb.Height = 20;
            pb.Width = 30;
            pb.Left = (int)(this.Width * .75);
            pb.Top = (int)(this.Height * .62);

            if (!bIsInitialized)
            {
                pb = new SOAPpb(211);
                pb.Click += new EventHandler(pb_Click);
                pb.Tag = 211;
                pb.Area = "Hip";
                pb.BackColor = System.Drawing.Color.Orange;
                pb.baseColour = pb.BackColor;
                this.Controls.Add(pb);
                m_aAreas.Add(pb);
                pb.BringToFront();
            }
            else
            {
                pb = (SOAPpb)m_aAreas[11];
            }
            pb.Height = 20;
            pb.Width = 30;
            pb.Left = (int)(this.Width * .5);
            pb.Top = (int)(this.Height * .53);

            if (!bIsInitialized)
            {
                pb = new SOAPpb(212);
                pb.Click += new EventHandler(pb_Click);
                pb.Tag = 212;
                pb.Area = "Knee";
                pb.BackColor = System.Drawing.Color.Orange;
                pb.baseColour = pb.BackColor;
                this.Controls.Add(pb);
                m_aAreas.Add(pb);
                pb.BringToFront();
            }
            else
            {
                pb = (SOAPpb)m_aAreas[12];
            }
            pb.Height = 20;
            pb.Width = 30;
            pb.Left = (int)(this.Width * .5);
            pb.Top = (int)(this.Height * .77);

            if (!bIsInitialized)
            {
                pb = new SOAPpb(213);
                pb.Click += new EventHandler(pb_Click);
                pb.Tag = 213;
                pb.Area = "Foot";
                pb.BackColor = System.Drawing.Color.Orange;
                pb.baseColour = pb.BackColor;
                this.Controls.Add(pb);
                m_aAreas.Add(pb);
                pb.BringToFront();
            }
            else
            {
                pb = (SOAPpb)m_aAreas[13];
            }
            pb.Height = 20;
            pb.Width = 30;
            pb.Left = (int)(this.Width * .5);
            pb.Top = (int)(this.Height * .89);

            //Create Hash Table
            if (!bIsInitialized)
                BuildMap();

            // Setting this flag last means the map is built only after all fourteen patches are in
            // m_aAreas.
            bIsInitialized = true;
        }
        /// <summary>
        /// Pairs each patch Tag with its list position. Hashtable.Add throws on a duplicate key,
        /// which is why this runs only on the first Init.
        /// </summary>
        private void BuildMap()
        {			
            int nCount = 0;
            foreach (SOAPpb pb in m_aAreas)
            {
                map.Add(pb.Tag, nCount++);
            }
        }

        /// <summary>
        /// Shared click handler for every patch. The sender is the clicked patch.
        /// </summary>
        void pb_Click(object sender, EventArgs e)
        {
            // ModifierKeys must equal Control or Shift exactly to keep the selection, so pressing
            // Ctrl and Shift together still clears when singleSelection is on.
            if (ModifierKeys != Keys.Control && ModifierKeys != Keys.Shift && singleSelection)
            {
                clearSelected();
            }
            SOAPpb pb = (SOAPpb)sender;

            // Toggles the patch by comparing against its base colour. An orange patch turns
            // yellow, and a yellow one goes back to orange.
            if (pb.BackColor == pb.baseColour)
            {
                pb.BackColor = Color.Yellow;
            }
            else
            {
                pb.BackColor = pb.baseColour;
            }

            // setSelected runs before the event fires, so handlers read an up-to-date selected
            // list and selectedAreasString.
            setSelected();
            FireUpdatedEvent();
        }

        /// <summary>
        /// Rebuilds the selected list and text from scratch, taking as selected every patch whose
        /// BackColor differs from its baseColour.
        /// </summary>
        public void setSelected()
        {
            m_aSelected.Clear();
            m_nSelectedAreasString = "";
            // The text follows list order, not click order. Clicking Knee and then Head gives
            // "head, knee".
            foreach (SOAPpb area in m_aAreas)
            {
                if (area.BackColor != area.baseColour)
                {
                    m_aSelected.Add(area);
                    // The separator goes only between names, so a single selection gives just
                    // "knee" with no trailing comma.
                    if (m_nSelectedAreasString.Length > 0)
                        m_nSelectedAreasString += ", ";
                    m_nSelectedAreasString += area.Area.ToLower();
                }
            }
        }
        /// <summary>
        /// Raised after each click once the selection has been rebuilt. The delegate takes no
        /// arguments, so handlers read the state through the accessors.
        /// </summary>
        public event UpdatedDelegate updated;

        public void FireUpdatedEvent()
        {
            // Checking for null lets the event fire safely when no handler is attached.
            if (updated != null)
                updated();
        }

        #endregion

    }
}
