/*
 * Administration window that puts one CManageBase control in a Diagnosis tab, passing it the
 * caller's SOAPData and the window's status-strip label.
 */
using System.Windows.Forms;

namespace SOAP3.Controls
{
    /// <summary>
    /// Administration window: the diagnosis management control in a tab page.
    /// </summary>
    public class DataManagement2 : Form
    {
        internal CManageBase cManageBase = new CManageBase();

        public DataManagement2(SOAPData sd)
        {
            Text = "Data Management";
            ClientSize = new System.Drawing.Size(1000, 680);
            TabControl tabControl = new TabControl();
            tabControl.Dock = DockStyle.Fill;
            TabPage tabDiagnosis = new TabPage("Diagnosis");
            StatusStrip statusStrip = new StatusStrip();
            ToolStripStatusLabel statusLabel = new ToolStripStatusLabel();
            statusStrip.Items.Add(statusLabel);
            cManageBase.SD = sd;
            cManageBase.StatusBar = statusLabel;
            cManageBase.Dock = DockStyle.Fill;
            tabDiagnosis.Controls.Add(cManageBase);
            tabControl.TabPages.Add(tabDiagnosis);
            // The fill-docked tab control is added before the status strip, so the strip docks
            // first along the bottom edge and the tabs take the space that remains.
            Controls.Add(tabControl);
            Controls.Add(statusStrip);
        }
    }
}
