/*
 * Dialog that splits a 24-hour time into 12-hour hour, minute and AM/PM controls; callers read
 * Hour, Min and PM back after the OK delegate sets DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AppointmentExporter
{
    /// <summary>
    /// Picks the daily export time in 12-hour form: Hour is 1-12, PM tells the half of the day.
    /// </summary>
    public class ChangeTime : System.Windows.Forms.Form
    {
        private NumericUpDown nudHour;
        private NumericUpDown nudMin;
        private ComboBox cboAmPm;

        public ChangeTime(int hour24, int min)
        {
            InitializeComponent();

            // Hour 0 becomes 12 AM and 12 stays 12 PM; 13 gives 1 with index 1 (PM).
            int nH = hour24 % 12;
            if (nH == 0)
                nH = 12;
            nudHour.Value = nH;
            // A minute outside 0-59 throws when assigned.
            nudMin.Value = min;
            cboAmPm.SelectedIndex = hour24 >= 12 ? 1 : 0;
        }

        public int Hour
        {
            get { return (int)nudHour.Value; }
        }

        public int Min
        {
            get { return (int)nudMin.Value; }
        }

        public bool PM
        {
            get { return cboAmPm.SelectedIndex == 1; }
        }

        private void InitializeComponent()
        {
            this.nudHour = new NumericUpDown();
            this.nudMin = new NumericUpDown();
            this.cboAmPm = new ComboBox();

            this.nudHour.Name = "nudHour";
            this.nudHour.Minimum = 1;
            this.nudHour.Maximum = 12;
            this.nudHour.Location = new Point(12, 12);
            this.nudHour.Size = new Size(45, 20);

            this.nudMin.Name = "nudMin";
            this.nudMin.Minimum = 0;
            this.nudMin.Maximum = 59;
            this.nudMin.Location = new Point(63, 12);
            this.nudMin.Size = new Size(45, 20);

            this.cboAmPm.Name = "cboAmPm";
            this.cboAmPm.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboAmPm.Items.AddRange(new object[] { "AM", "PM" });
            this.cboAmPm.Location = new Point(114, 12);
            this.cboAmPm.Size = new Size(50, 21);

            this.ClientSize = new Size(180, 80);
            this.Controls.AddRange(new Control[] { this.nudHour, this.nudMin, this.cboAmPm });
            SOAP3.DialogButtons.Add(this, 12, 45, 75, delegate { this.DialogResult = DialogResult.OK; });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Export Time";
        }
    }
}
