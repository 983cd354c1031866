/*
 * Builds one window holding a Pain chart, a DiagnosisAreas control and a SOAPImageControl that
 * contains two Segment children, and routes their events into one shared Label. Every handler
 * replaces the label's text except complaintSet, which appends to it. The database is opened only
 * when the button is clicked, never at startup.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PainClass;
using SOAP3;
using SOAP3.Controls;
using SOAPImageControls;

namespace SOAP3Controls.Example
{
    // A form with the Pain body chart, DiagnosisAreas and a SOAPImageControl with two Segments; each event is
    // written into the status line. The button opens DataManagement2 (CManageBase) on SOAPData on the SQL Server.
    static class Program
    {
        /// <summary>
        /// Windows Forms needs the single-threaded apartment on its UI thread, which [STAThread]
        /// gives Main.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Form form = new Form();
            form.Text = "SOAP3 controls";
            form.ClientSize = new Size(760, 590);
            Label status = new Label();
            status.SetBounds(10, 560, 600, 20);

            Pain pain = new Pain();
            pain.Location = new Point(10, 10);
            form.Controls.Add(pain);
            pain.side = "Front";
            pain.colour = Color.Red;
            // clicked replaces the whole status text and complaintSet appends to it, so a
            // complaint set after a click shows both messages.
            pain.clicked += (side, area, pt) => status.Text = "Pain: clicked " + side + " " + area;
            pain.complaintSet += () => status.Text += " (complaint set)";

            DiagnosisAreas areas = new DiagnosisAreas();
            areas.Location = new Point(305, 10);
            // The handler reads selectedAreasString at the moment of each update rather than
            // storing it.
            areas.updated += () => status.Text = "DiagnosisAreas: " + areas.selectedAreasString;
            form.Controls.Add(areas);

            SOAPImageControl image = new SOAPImageControl();
            image.SetBounds(470, 10, 250, 500);
            // Both bitmaps are 250 by 500, the size SetBounds gave the control.
            image.BaseImage = Filled(Color.LightGray);
            image.BaseImageHighlighted = Filled(Color.Yellow);
            image.Style = SOAPImageControl.eStyle.RoundRect;
            form.Controls.Add(image);
            string[] names = { "Head", "Lower Back" };
            for (int ii = 0; ii < names.Length; ii++)
            {
                Segment segment = new Segment();
                segment.Area = names[ii];
                // SegmentNum comes out as 200 and 201. The first segment is Front and the second
                // Back, and their tops sit 200 pixels apart, at 20 and 220.
                segment.SegmentNum = 200 + ii;
                segment.FrontBack = ii == 0 ? Segment.eFrontBack.Front : Segment.eFrontBack.Back;
                segment.SetBounds(95, 20 + ii * 200, 60, 50);
                segment.Tag = "Added";
                segment.CheckFrontBack += (sender, bFront) => status.Text = "Segment: " + ((Segment)sender).Area + (bFront ? " (front)" : " (back)");
                image.Controls.Add(segment);
            }

            Button btnData = new Button();
            btnData.Text = "Data Management";
            btnData.SetBounds(620, 555, 130, 25);
            btnData.Click += (sender, e) =>
            {
                SOAPData sd = new SOAPData();
                // Each click opens its own SOAPData; when OpenDatabase returns false the click
                // does nothing, and CheckVersion runs before the form is shown.
                if (!sd.OpenDatabase())
                    return;
                sd.CheckVersion();
                new DataManagement2(sd).Show();
            };
            form.Controls.Add(status);
            form.Controls.Add(btnData);
            Application.Run(form);
        }

        static Bitmap Filled(Color c)
        {
            Bitmap bmp = new Bitmap(250, 500);
            using (Graphics g = Graphics.FromImage(bmp))
                g.Clear(c);
            return bmp;
        }
    }
}
