/*
 * Exports one day's appointments to a comma-separated file on a daily schedule and can also send
 * reminder e-mails for them. The constructor loads stored preferences through `sd` and works out
 * the next export time. A one-minute timer then calls `ShowTimeLeft`, which runs `ExportNow` once
 * that time has passed. `ExportNow` reads the day shown in the date picker through
 * `GetAllAppointments`, works out a name and phone for each appointment, writes the file and logs
 * each reminder. It then passes the e-mail candidates to `SendeMail` on a separate thread.
 * `nHour`, `nMin`, `dtExport` and the e-mail settings are shared by these steps and are saved on
 * closing or from the template dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Threading;

using Calendar;
using DataReaderClass;
using SOAP3;

namespace AppointmentExporter
{
    public partial class Exporter : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label lblTimeLeft;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button1;
        private CheckBox checkBox1;
        private CheckBox checkBox2;
        private CheckBox checkBox3;
        private CheckBox checkBox4;
        private CheckBox checkBox5;
        private CheckBox checkBox6;
        private CheckBox checkBox7;
        private Label lblExportAt;
        private Button button2;
        private DateTimePicker dateTimePicker1;
        private Label label4;
        private ImageList imageList1;
        private Label lblLastExport;
        private CheckBox chkeMailReminders;
        private Button btneMailTemplate;

        /// <summary>
        /// Mail options loaded from stored user variables. `SendeMail` reads them at send time:
        /// `bUseSecure` picks the SSL client setup, and `bFirstNameOnly` picks which name fills the
        /// message.
        /// </summary>
        private bool bUseSecure;
        private bool bFirstNameOnly;

        /// <summary>
        /// Daily export time in 24-hour form. It defaults to 17:30 and is replaced by the stored
        /// ExportHour and ExportMin values.
        /// </summary>
        int nHour = 17;
        int nMin = 30;
        /// <summary>
        /// Starts one day back, so the first time the schedule comes due it passes the 60-minute
        /// guard in `ShowTimeLeft`.
        /// </summary>
        DateTime dtLastExported = DateTime.Now.AddDays(-1);
        /// <summary>
        /// Only the date part is used. The export moment is always rebuilt from this date plus
        /// `nHour` and `nMin`.
        /// </summary>
        DateTime dtExport = DateTime.Now;

        string sSubject = string.Empty;
        string sAddress = string.Empty;
        string sSMTP = string.Empty;
        string sMessage = string.Empty;
        string sAuthUser = string.Empty;
        string sAuthPassword = string.Empty;

        /// <summary>
        /// The one data-access object used for user variables, queries and commands throughout the
        /// form, including from the mail thread.
        /// </summary>
        SOAPData sd;

        /// <summary>
        /// Maps `(int)DayOfWeek` (0 = Sunday to 6 = Saturday) to its day checkbox. It stays empty
        /// until late in the constructor, which is why its users test `Count` first.
        /// </summary>
        Dictionary<int, CheckBox> lChecks = new Dictionary<int, CheckBox>();

        public Exporter()
        {
            
            InitializeComponent();
            // The database is opened before anything else, because every preference read below
            // goes through `sd`.
            sd = new SOAPData();
            sd.Admin = true;
            sd.OpenDatabase(true);




            // One 16x16 swatch per category. `GetCategoryColor` looks these up by the `Categories`
            // enum name, so each key has to match an enum name.
            imageList1.Images.Add("Blocked_Time", CreateAppBitmap(131, 213, 186));
            imageList1.Images.Add("LMOM", CreateAppBitmap(255, 249, 97));
            imageList1.Images.Add("LM_Person", CreateAppBitmap(255, 206, 89));
            imageList1.Images.Add("LM_Patient", CreateAppBitmap(244, 156, 95));
            imageList1.Images.Add("Showed", CreateAppBitmap(140, 212, 131));
            imageList1.Images.Add("Seen_as_Needed", CreateAppBitmap(181, 197, 146));
            imageList1.Images.Add("ReExam", CreateAppBitmap(43, 83, 148));
            imageList1.Images.Add("No_Future", CreateAppBitmap(201, 208, 223));
            imageList1.Images.Add("NC_NS", CreateAppBitmap(6, 6, 6));
            imageList1.Images.Add("Messages", CreateAppBitmap(212, 81, 146));
            imageList1.Images.Add("Maintenance", CreateAppBitmap(47, 128, 103));

            imageList1.Images.Add("Important", CreateAppBitmap(154, 129, 212));
            imageList1.Images.Add("Canceled", CreateAppBitmap(174, 30, 37));

            // These defaults are set first so they act as fallbacks in the `GetUserVariable` calls
            // below. In the message template, `{0}` is the name, `{1}` the date, `{2}` the
            // provider and `{3}` the time, in the order `SendeMail` passes them.
            sSubject = "Chiropractic Appointment Reminder";
            sMessage = "This is a reminder that {0} has an appointment on {1} with {2} at {3}.";


            // Now restore the users preferences for export/reminder days
            checkBox1.Checked = sd.GetUserVariable<bool>("ExportSun", true);  
            checkBox2.Checked = sd.GetUserVariable<bool>("ExportMon", true);  
            checkBox3.Checked = sd.GetUserVariable<bool>("ExportTue", true);  
            checkBox4.Checked = sd.GetUserVariable<bool>("ExportWed", true);  
            checkBox5.Checked = sd.GetUserVariable<bool>("ExportThu", true);  
            checkBox6.Checked = sd.GetUserVariable<bool>("ExportFri", true);  
            checkBox7.Checked = sd.GetUserVariable<bool>("ExportSat", true);  
            chkeMailReminders.Checked = sd.GetUserVariable<bool>("eMailReminders", false);
            // The hour and minute are stored as strings. An empty stored value keeps the 17 and 30
            // defaults.
            string sHour = sd.GetUserVariable<string>("ExportHour", "17");
            if (sHour.Length > 0)
                nHour = Convert.ToInt32(sHour);
            sHour = sd.GetUserVariable<string>("ExportMin", "30");
            if (sHour.Length > 0)
                nMin = Convert.ToInt32(sHour);


            // Assigning `chkeMailReminders.Checked` above may already have fired its handler and
            // loaded some of these settings. Reading them here sets them for either state of the
            // box.
            sSubject = sd.GetUserVariable<string>("eMail Subject", sSubject);
            sAddress = sd.GetUserVariable<string>("eMail Address", "");
            sSMTP = sd.GetUserVariable<string>("eMail Server", "");
            sMessage = sd.GetUserVariable<string>("eMail Message", sMessage);
            sAuthUser = sd.GetUserVariable<string>("eMail AuthUser", "");
            sAuthPassword = sd.GetUserVariable<string>("eMail AuthPassword", "");
            bUseSecure = sd.GetUserVariable<bool>("eMail Secure", false);
            bFirstNameOnly = sd.GetUserVariable<bool>("eMail FirstNameOnly", false);
            
            // Filled only after every checkbox has its stored state. Until then `DayCheckChanged`
            // and `SetDatePicker` skip their work.
            lChecks.Add(0, checkBox1);
            lChecks.Add(1, checkBox2);
            lChecks.Add(2, checkBox3);
            lChecks.Add(3, checkBox4);
            lChecks.Add(4, checkBox5);
            lChecks.Add(5, checkBox6);
            lChecks.Add(6, checkBox7);

            // If today's export time has already passed at startup, the next export moves to
            // tomorrow. Opening the form late therefore does not trigger an immediate export.
            DateTime dtScheduled = new DateTime(dtExport.Year, dtExport.Month, dtExport.Day, nHour, nMin, 0);
            if (dtScheduled < DateTime.Now)         // Set for the next day
                dtExport = dtScheduled.AddDays(1);

            // The picker date, the countdown label and the export-time label are all drawn from
            // `dtExport`, `nHour` and `nMin`, so these calls come after those are final.
            SetDatePicker();
            ShowTimeLeft();
            ShowExportAt();
         }



       
        /// <summary>
        /// Builds a 16x16 swatch for one category colour. Border pixels use half of each component:
        /// rows 0 and 15 in columns 2 to 13, rows 1 and 14 in columns 1 to 14, and all of columns 0
        /// and 15. Every other pixel gets a vertical gradient.
        /// </summary>
        private Bitmap CreateAppBitmap(int R, int G, int B)
        {
            Bitmap b = new Bitmap(16, 16);

            for (int y = 0; y < 16; y++)
            {
                for (int x = 0; x < 16; x++)
                {

                    Color c = Color.FromArgb(0, 0, 0, 0);
                    if ((y == 0 || y == 15) && (x > 1 && x < 14))
                    {
                        c = Color.FromArgb(255, R / 2, G / 2, B / 2);
                    }
                    else if ((y == 1 || y == 14) && (x > 0 && x < 15))
                    {
                        c = Color.FromArgb(255, R / 2, G / 2, B / 2);
                    }
                    else if (x == 0 || x == 15)
                    {
                        c = Color.FromArgb(255, R / 2, G / 2, B / 2);
                    }
                    else
                    {
                        // The gradient factor is `(14 - y) * 0.05`, so it is 0.65 at row 1 and
                        // 0.05 at row 13. Lower rows are closer to the base colour.
                        float percentChange = 14 - y;
                        percentChange *= 0.05F;

                        // Each component is scaled by `1 + factor`, capped at 255 and truncated to
                        // an int. For example, 212 at factor 0.65 gives 349.8, which is capped to
                        // 255.
                        int r = (int)Math.Min(255, R + R * percentChange);
                        r = (int)Math.Max(0, r);
                        
                        int g = (int)Math.Min(255, G + G * percentChange);
                        g = (int)Math.Max(0, g);

                        int blue = (int)Math.Min(255, B + B * percentChange);
                        blue = (int)Math.Max(0, blue);

                        c = Color.FromArgb(255, r, g, blue);
                    }
                    b.SetPixel(x, y, c);
                }

            }

            return b;
        }

        /// <summary>
        /// Saves the day checkboxes, the reminder flag and the export time as strings so the
        /// constructor can restore them next time. The e-mail template settings are saved in
        /// `btneMailTemplate_Click` instead.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            sd.SetUserVariable("ExportSun", checkBox1.Checked.ToString());
            sd.SetUserVariable("ExportMon", checkBox2.Checked.ToString());
            sd.SetUserVariable("ExportTue", checkBox3.Checked.ToString());
            sd.SetUserVariable("ExportWed", checkBox4.Checked.ToString());
            sd.SetUserVariable("ExportThu", checkBox5.Checked.ToString());
            sd.SetUserVariable("ExportFri", checkBox6.Checked.ToString());
            sd.SetUserVariable("ExportSat", checkBox7.Checked.ToString());
            sd.SetUserVariable("eMailReminders", chkeMailReminders.Checked.ToString());
            sd.SetUserVariable("ExportHour", nHour.ToString());
            sd.SetUserVariable("ExportMin", nMin.ToString());

            base.OnClosing(e);
        }

        /// <summary>
        /// Sets the picker to the day whose appointments the next export will send. That is the
        /// first checked weekday after the scheduled export day.
        /// </summary>
        private void SetDatePicker()
        {
            DateTime dtScheduled = new DateTime(dtExport.Year, dtExport.Month, dtExport.Day, nHour, nMin, 0);

            // If the scheduled time is already past, the search starts from tomorrow's slot
            // instead.
            if (dtScheduled < DateTime.Now)
                dtScheduled = dtScheduled.AddDays(1);
            if (lChecks.Count > 0)
            {
                // Worked example: the export is scheduled on Friday (dow 5) and only Monday is
                // checked. i=1 gives index 6 (Saturday, not checked). i=2 gives index 7, which
                // wraps to 0 (Sunday, not checked). i=3 gives index 1 (Monday, checked). The
                // picker becomes Friday + 3 days.
                int dow = (int)dtScheduled.DayOfWeek; // 0=Sun - 6=Sat
                bool bShow = false;
                int i = 1;      // Always set to next day if there are no days checked
                // Only offsets 1 to 6 are tested. When no other weekday is checked, the loop ends
                // with i = 7, so the picker lands one week after the scheduled day.
                while (!bShow && i < 7)
                {
                    int index = dow + i;            // Get the next day
                    if (index > 6)
                        index = index - 7;          // Wrap to Sunday
                    if (lChecks[index].Checked)
                        bShow = true;
                    else
                        i++;
                }
                dateTimePicker1.Value = dtScheduled.AddDays(i);
            }
        }

        /// <summary>
        /// Runs about once a minute, using the interval set on `timer1`. The timer is stopped while
        /// `ShowTimeLeft` runs, which may include a whole export. Re-enabling it starts a fresh
        /// interval.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Enabled = false;
            ShowTimeLeft();
            timer1.Enabled = true;
        }

        /// <summary>
        /// Updates the countdown label and starts the export once the scheduled moment has passed.
        /// It is called on each tick and after any change to the time or the days.
        /// </summary>
        private void ShowTimeLeft()
        {
            DateTime dtScheduled = new DateTime(dtExport.Year, dtExport.Month, dtExport.Day, nHour, nMin, 0);
            TimeSpan ts = dtScheduled - DateTime.Now;

            // Only the `Hours` and `Minutes` parts of the span are shown, without days. For
            // example, scheduled 17:30 at 15:10 gives 2 and 20, shown as "2 Hours 20 Minutes".
            if (ts.Hours == 0 && ts.Minutes == 0)
                lblTimeLeft.Text = "Next export in: Less than a minute";
            else
                lblTimeLeft.Text = "Next export in: " + ts.Hours + " Hours " + ts.Minutes + " Minutes";

            if (dtScheduled < DateTime.Now)
            {
                ts = DateTime.Now - dtLastExported;
                // Worked example: with the last export at 17:30 yesterday, the gap is far above 60
                // minutes, so the export runs. A second check within the hour does nothing.
                if (ts.TotalMinutes > 60)       // Don't export more than once per hour
                {
                    
                    // `dtExport` moves forward first so the next schedule is tomorrow's.
                    // `SetDatePicker` is then called after the export, so the date exported is the
                    // one the picker showed before this run.
                    dtExport = dtExport.AddDays(1);
                    lblTimeLeft.Text = "Exporting...";
                    ExportNow();
                    SetDatePicker();
                    dtLastExported = DateTime.Now;
                    lblTimeLeft.Text = "Exported";

                }
            }
        }

        /// <summary>
        /// Formats `nHour:nMin` as 12-hour time. For example, 17 becomes 5 pm, 0 becomes 12 am, and
        /// 12 becomes 0 and then 12 pm, so the label reads "Export at: 5:30 pm".
        /// </summary>
        private void ShowExportAt()
        {
            int nH = nHour;
            string sSuffix = " am";

            if (nH >= 12)
            {
                nH = nH - 12;
                sSuffix = " pm";
            }
            if (nH == 0)
                nH = 12;

            lblExportAt.Text = "Export at: " + nH + ":" + nMin.ToString("00") + sSuffix;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            ExportNow();
        }

        /// <summary>
        /// Opens the time dialog with the current 24-hour values and converts its answer back to
        /// 24-hour form.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            ChangeTime dlg = new ChangeTime(nHour, nMin);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The dialog returns a 12-hour value plus a PM flag; 12 counts as 0, so 12 AM
                // gives 0, 12 PM gives 12 and 5 PM gives 17.
                nHour = dlg.Hour % 12;
                if (dlg.PM)       // Set to military time
                    nHour+= 12;
                if (nHour >= 24)  // Wrap around to 0
                    nHour = 0;
                nMin = dlg.Min;
                // `dtExport` keeps its date. If the new time is already past on that date, this
                // call can start an export at once, subject to the 60-minute guard.
                ShowTimeLeft();
                ShowExportAt();
            }
        }

        /// <summary>
        /// Shared by all seven day checkboxes. Changes fired before `lChecks` is filled, such as
        /// those from `InitializeComponent` and the restore in the constructor, are ignored.
        /// </summary>
        private void DayCheckChanged(object sender, EventArgs e)
        {

            if (lChecks.Count > 0)
            {
                SetDatePicker();
                ShowTimeLeft();
            }
        }

        /// <summary>
        /// Writes the export for the picker's date, logs a phone-reminder row for each written
        /// line, and starts the e-mail thread. It is reached from the Export Now button and from
        /// the scheduled run in `ShowTimeLeft`.
        /// </summary>
        private void ExportNow()
        {

            // The picker's value is cut back to midnight. `GetAllAppointments` then covers that
            // whole day.
            DateTime dt = dateTimePicker1.Value;
            DateTime startDate = new DateTime(dt.Year, dateTimePicker1.Value.Month, dateTimePicker1.Value.Day, 0, 0, 0);
            List<Appointment> lAppointment = GetAllAppointments(startDate);

            StringBuilder sbOut = new StringBuilder();

            List<Appointment> lEMailAppointments = new List<Appointment>();

            for (int i = 0; i < lAppointment.Count; i++)
            {
                // Substring test on the enum name in any case, as GetCategory reads categories, so
                // any category list containing "canceled" is skipped.
                if (lAppointment[i].Category.IndexOf(Categories.Canceled.ToString(), StringComparison.OrdinalIgnoreCase) < 0)
                {
                    // Get the patient name and phone

                    string sName = "";
                    string sPhone = "";
                    string seMail = "";

                    // Appointments linked to a patient take the name, phone and e-mail from the
                    // demographics record. The phone falls back to the work phone when the main
                    // one is empty.
                    if (lAppointment[i].PatientID > 0)
                    {
                        string sQuery = "SELECT ";
                        sQuery += sd.CheckEncryption("FirstName", "Demographics") + ", ";
                        sQuery += sd.CheckEncryption("LastName", "Demographics") + ", ";
                        sQuery += sd.CheckEncryption("Phone", "Demographics") + ", ";
                        sQuery += sd.CheckEncryption("eMail", "Demographics") + ", ";
                        sQuery += sd.CheckEncryption("WorkPhone", "Demographics") + " ";
                        sQuery += "FROM Demographics WHERE PatientID=" + lAppointment[i].PatientID.ToString();

                        string sSoap = sd.GetDataRow(sQuery);
                        DataReader dr = new DataReader(sSoap);
                        // If no demographics row comes back, the name and phone stay empty, so the
                        // length test further down skips this appointment.
                        if (dr.ReadLine() != null)
                        {
                            sName = dr["FirstName"] + " " + dr["LastName"];
                            sPhone = dr["Phone"];
                            seMail = dr["eMail"];


                            if (sPhone.Length == 0)
                                sPhone = dr["WorkPhone"];

                        }

                        lAppointment[i].eMail = seMail;
                    }
                    else
                    {
                        // Without a patient link, the name and phone come from the appointment's
                        // own phone field and its description text. `seMail` stays empty, so these
                        // appointments are never queued for e-mail.
                        sPhone = lAppointment[i].Phone;
                        string sDesc = lAppointment[i].Description;
                        // Handles the form "Name (phone)". For example, "Ann Lee (555-1234)" gives
                        // the name "Ann Lee " and, if no phone was stored, the phone "555-1234". A
                        // "(" at position 0 does not count and falls to the digit scan below.
                        int nPos = sDesc.IndexOf("(");
                        if (nPos > 0)
                        {
                            sName = sDesc.Substring(0, nPos);
                            nPos++;


                            int nEnd = sDesc.IndexOf(")", nPos);

                            if (sPhone.Length == 0 && nEnd > 0)
                                sPhone = sDesc.Substring(nPos, nEnd - nPos);

                        }
                        else
                        {
                            // Handles the form "Name phone text". The name runs up to the first
                            // digit, and the phone runs from there to the next letter. For
                            // example, "Ann Lee 555-1234 new" gives "Ann Lee " and "555-1234 ". A
                            // description with no digit gives no name.
                            nPos = 0;
                            while (nPos < sDesc.Length)
                            {
                                if (Char.IsDigit(sDesc[nPos]))
                                    break;
                                nPos++;
                            }
                            if (nPos < sDesc.Length)
                            {
                                sName = sDesc.Substring(0, nPos);
                                int nPos2 = nPos;
                                while (nPos2 < sDesc.Length)
                                {
                                    if (Char.IsLetter(sDesc[nPos2]))
                                        break;
                                    nPos2++;
                                }
                                if (sPhone.Length == 0 && nPos2 <= sDesc.Length)
                                    sPhone = sDesc.Substring(nPos, nPos2 - nPos);
                            }
                        }

                    }

                    // Phones with 7 or fewer characters after cleaning are dropped by the next
                    // check, as are empty names.
                    sPhone = CleanPhoneNumber(sPhone);

                    if (sName.Length > 0 && sPhone.Length > 7)
                    {
                        // Commas are removed because the output separates fields with ", ".
                        sName = sName.Replace(",", "");
                        sPhone = sPhone.Replace(",", "");


                        // Each line holds the start time, name, phone, provider, comments,
                        // category list and length in minutes.
                        sbOut.Append(lAppointment[i].StartDate.ToString("MM/dd/yyyy h:mm tt") + ", ");
                        sbOut.Append(sName + ", ");
                        sbOut.Append(sPhone + ", ");

                        sbOut.Append(sd.GetProviderName(lAppointment[i].ProviderID.ToString(), false) + ", ");
                        sbOut.Append(lAppointment[i].Comments + ", ");
                        sbOut.Append(lAppointment[i].Category + ", ");
                        sbOut.Append((lAppointment[i].EndDate - lAppointment[i].StartDate).TotalMinutes + " mins\r\n");



                        // Logs a row with the appointment's `PatientID`, which may be zero or
                        // negative for appointments without a patient link.
                        string sLog = "INSERT INTO MeaningfulUse (";
                        sLog += "PatientID, Description, Criteria, PerformedOn";
                        sLog += ") Values (";
                        sLog += lAppointment[i].PatientID.ToString() + ", ";
                        sLog += "'Phone Reminder Sent', ";
                        sLog += "'Reminder Sent', ";
                        sLog += "'" + DateTime.Now.ToString() + "'";
                        sLog += ")";

                        sd.ExecuteDataCommand(sLog);
                    }
                    // E-mail needs the reminder box checked, a patient address and a configured
                    // sender address. The queue is filled even for appointments left out of the
                    // file for lack of a usable phone.
                    if(chkeMailReminders.Checked && seMail.Length > 0 && sAddress.Length > 0)
                        lEMailAppointments.Add(lAppointment[i]);
                }
            }


            // The active office's name, address and phone are appended after the appointment lines
            // when a row is found.
            string sQuery2 = "SELECT Name, Address1, City, State, Zip, Phone FROM OfficeData WHERE Active='True'";

            string sSOAP2 = sd.GetDataRow(sQuery2);
            DataReader dr2 = new DataReader(sSOAP2);
            if (dr2.ReadLine() != null)
            {
                sbOut.Append("\r\n" + dr2["Name"] + "\r\n");
                sbOut.Append(dr2["Address1"] + "\r\n");
                sbOut.Append(dr2["City"] + " ");
                sbOut.Append(dr2["State"] + "  ");
                sbOut.Append(dr2["Zip"] + "\r\n");
                sbOut.Append(dr2["Phone"] + "\r\n");
            }




            // The file is written into the parent folder. Creating the subfolder path also creates
            // that parent.
            string sFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ZalmeDex");
            string sRecord = Path.Combine(sFolder, "PhoneTreeAppointments");
            // Creating PhoneTreeAppointments also creates ZalmeDex, the folder the file below is
            // written into.
            if (!Directory.Exists(sRecord))
                Directory.CreateDirectory(sRecord);


            sRecord = "Apts.csv";
            sRecord = Path.Combine(sFolder, sRecord);
   

    
            // The `StreamWriter(path)` constructor overwrites the file, so each export replaces
            // the previous one.
            StreamWriter s = new StreamWriter(sRecord);
            s.WriteLine(sbOut.ToString());
            s.Close();

            lblLastExport.Text = "Last Export on: " + DateTime.Now.ToString("MMMM dd, yyyy  h:mmtt");

            // Mail is sent on a separate thread so the form is not held up by the pauses between
            // messages in `SendeMail`.
            ParameterizedThreadStart tsStart = new ParameterizedThreadStart(SendeMail);
            Thread tSend = new Thread(tsStart);
            tSend.Start(lEMailAppointments);

        }

        /// <summary>
        /// Sends one reminder per distinct address in the queued list. Sender, server, template and
        /// credentials are read from the form's fields at the moment each message is built.
        /// </summary>
        private void SendeMail(object param)
        {
            List<Appointment> lAppointments = (List<Appointment>)param;

            List<string> lSent = new List<string>();


            foreach (Appointment appointment in lAppointments)
            {
                // `lSent` makes sure only the first appointment for a given address gets a
                // message.
                if (!lSent.Contains(appointment.eMail))
                {
                    lSent.Add(appointment.eMail);
                    try
                    {

                        System.Net.Mail.MailAddress fromAddress = new System.Net.Mail.MailAddress(sAddress);
                        System.Net.Mail.MailAddress toAddress = new System.Net.Mail.MailAddress(appointment.eMail);

                        string sMsg = "";

                        // `PatientName` and `PatientFirstName` come from `GetAllAppointments`.
                        string sName = appointment.PatientName;
                        if (bFirstNameOnly)
                            sName = appointment.PatientFirstName;

                        // The argument count follows the highest placeholder found past position
                        // 0, whether `{3}`, `{2}` or `{1}`. If none is found, the body stays
                        // empty.
                        if (sMessage.IndexOf("{3}") > 0)
                            sMsg = string.Format(sMessage, sName, appointment.StartDate.ToShortDateString(), sd.GetProviderName(appointment.ProviderID.ToString(), true), appointment.StartDate.ToShortTimeString());
                        else if (sMessage.IndexOf("{2}") > 0)
                            sMsg = string.Format(sMessage, sName, appointment.StartDate.ToShortDateString(), sd.GetProviderName(appointment.ProviderID.ToString(), true));
                        else if (sMessage.IndexOf("{1}") > 0)
                            sMsg = string.Format(sMessage, sName, appointment.StartDate.ToShortDateString());



                        using (System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage(fromAddress, toAddress))
                        {
                            message.Subject = sSubject;
                            message.Body = sMsg;

                            // Credentials are used only when both the user and the password are
                            // set. With `bUseSecure`, port 587 and SSL are also set; otherwise the
                            // client uses its default port.
                            if (sAuthUser.Length > 0 && sAuthPassword.Length > 0)
                            {
                                if (bUseSecure)
                                {
                                    System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient();
                                    smtp.Host = sSMTP;
                                    smtp.Port = 587;
                                    smtp.EnableSsl = true;
                                    smtp.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
                                    smtp.UseDefaultCredentials = false;
                                    smtp.Credentials = new System.Net.NetworkCredential(sAuthUser, sAuthPassword);
                                    smtp.Send(message);
                                }
                                else
                                {
                                    using (System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient(sSMTP))
                                    {
                                        smtp.Credentials = new System.Net.NetworkCredential(sAuthUser, sAuthPassword);
                                        smtp.Send(message);
                                    }
                                }
                            }
                            else
                            {
                                using (System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient(sSMTP))
                                {
                                    smtp.Send(message);
                                }
                            }
                        }

                        // Only a successful send reaches this log, because any exception above
                        // jumps to the catch for this address.
                        if (appointment.PatientID > 0)
                        {
                            string sLog2 = "INSERT INTO MeaningfulUse (";
                            sLog2 += "PatientID, Description, Criteria, PerformedOn";
                            sLog2 += ") Values (";
                            sLog2 += appointment.PatientID.ToString() + ", ";
                            sLog2 += "'eMail Reminder Sent', ";
                            sLog2 += "'Reminder Sent', ";
                            sLog2 += "'" + DateTime.Now.ToString() + "'";
                            sLog2 += ")";

                            sd.ExecuteDataCommand(sLog2);
                        }


                    }
                    catch (Exception)
                    {
                    }
                }



                // Waits 10 seconds after each queued appointment, including ones skipped as
                // duplicates.
                System.Threading.Thread.Sleep(10000);
            }
        }

        /// <summary>
        /// Loads every appointment whose start lies between the given midnight and the next
        /// midnight, inclusive at both ends and ordered by start. Demographics are left-joined, so
        /// appointments without a patient record still come back with empty patient fields.
        /// </summary>
        private List<Appointment> GetAllAppointments(DateTime dateTime)
        {
            List<Appointment> lResults = new List<Appointment>();



            string sQuery = "";
            sQuery += "SELECT ";
            sQuery += sd.CheckEncryption("FirstName", "Demographics") + ", ";
            sQuery += sd.CheckEncryption("LastName", "Demographics") + ", ";
            sQuery += sd.CheckEncryption("Phone", "Demographics") + ", ";
            sQuery += sd.CheckEncryption("WorkPhone", "Demographics") + ", ";
            sQuery += sd.CheckEncryption("Attending", "Demographics") + ", ";
            sQuery += "Appointments.AppointmentID, Appointments.PatientID, Appointments.ProviderID, Appointments.Description, Appointments.StartDate, Appointments.EndDate, Appointments.Category, Appointments.Comments ";
            sQuery += "FROM Appointments ";
            sQuery += "LEFT OUTER JOIN Demographics ON Appointments.PatientID = Demographics.PatientID ";
            // The bounds are formatted with `DateTime.ToString()`, so the text follows the current
            // culture's date format.
            sQuery += "WHERE Appointments.StartDate>='" + dateTime.ToString() + "' " +
                      "AND Appointments.StartDate<='" + dateTime.AddDays(1).ToString() + "' ";
            sQuery += "ORDER BY Appointments.StartDate";


            string sSoap = sd.GetDataRow(sQuery);
            DataReader dr = new DataReader(sSoap);
            while (dr.ReadLine() != null)
            {
                Appointment appointment = new Appointment();

                
                appointment.PatientID = Convert.ToInt32(dr["PatientID"]);
                // An empty `ProviderID` leaves the appointment's provider at the value it is
                // created with.
                if (dr["ProviderID"].Length > 0)
                    appointment.ProviderID = Convert.ToInt32(dr["ProviderID"]);
                appointment.PatientName = dr["FirstName"] + " " + dr["LastName"];
                appointment.PatientFirstName = dr["FirstName"];
                appointment.Phone = dr["Phone"];
                if (appointment.Phone.Length == 0)
                    appointment.Phone = dr["WorkPhone"];
                    
                appointment.AppointmentID = Convert.ToInt32(dr["AppointmentID"]);
                appointment.StartDate = Convert.ToDateTime(dr["StartDate"]);
                appointment.EndDate = Convert.ToDateTime(dr["EndDate"]);
                appointment.Category = dr["Category"];
                // The colour comes from the first recognised category. If none is recognised, it
                // falls back to `Blocked_Time`.
                List<Categories> lCategories = GetCategory(appointment.Category);
                appointment.Color = GetCategoryColor(lCategories.Count > 0 ? lCategories[0] : Categories.Blocked_Time);
                appointment.BorderColor = appointment.Color;
                appointment.Description = dr["Description"];
                appointment.Comments = dr["Comments"];

                lResults.Add(appointment);
            }

            return lResults;
        }


     

        /// <summary>
        /// Keeps only digits and dashes. A result of 7 to 9 characters gets a fixed area prefix,
        /// and a leading "1-" is removed afterwards.
        /// </summary>
        private string CleanPhoneNumber(string sPhone)
        {
            string sOut = "";
            for (int i = 0; i < sPhone.Length; i++)
            {
                if (Char.IsDigit(sPhone[i]) || sPhone[i] == '-')
                    sOut += sPhone[i];
            }

            // The length test runs before "1-" is stripped. For example, "1-555-1234" has 10
            // characters, so it gets no prefix and then becomes "555-1234". "555-1234" has 8
            // characters, so it gets the prefix.
            if (sOut.Length < 10 && sOut.Length >= 7)
                sOut = "603-" + sOut;
            if (sOut.StartsWith("1-"))
                sOut = sOut.Substring(2);

            return sOut;
        }


        /// <summary>
        /// Reads pixel (8,13) of the category's swatch, an interior gradient pixel with factor
        /// 0.05. For example, Showed (140,212,131) gives (147,222,137).
        /// </summary>
        public Color GetCategoryColor(Categories eCategory)
        {
            Image im = imageList1.Images[eCategory.ToString()];

            Color c = ((Bitmap)im).GetPixel(8, 13);

            return c;
        }

        // Return a list of categories since an appointment can have multiple categories
        public List<Categories> GetCategory(string sCategory)
        {
            // Categories are separated by ";". Each part is trimmed and lower-cased, duplicates
            // are kept, and unrecognised text adds nothing.
            string[] sCat = sCategory.Split(";".ToCharArray());

            List<Categories> lCat = new List<Categories>();

            for (int i = 0; i < sCat.Length; i++)
            {
                switch (sCat[i].ToLower().Trim())
                {

                    case "showed":
                    case "patient showed":
                        lCat.Add(Categories.Showed);
                        break;
                    case "lmom":
                        lCat.Add(Categories.LMOM);
                        break;
                    case "maintenance":
                    case "maintanance patient":
                    case "maintenance patient":
                        lCat.Add(Categories.Maintenance);
                        break;
                    // "personal" maps to `Messages`, the same as "messages" and "birthday".
                    case "personal":
                        lCat.Add(Categories.Messages);
                        break;
                    case "nc_ns":
                    case "ns/nc":
                    case "nc/ns":
                        lCat.Add(Categories.NC_NS);
                        break;
                    case "canceled":
                    case "patient canceled":
                        lCat.Add(Categories.Canceled);
                        break;
                    case "lm_patient":
					case "lm w/ patient":
                        lCat.Add(Categories.LM_Patient);
                        break;
                    case "reexam":
                    case "re-exam":
                        lCat.Add(Categories.ReExam);
                        break;
                    case "messages":
                    case "birthday":
                        lCat.Add(Categories.Messages);
                        break;
                    case "lm_person":
					case "lm w/ person":
                        lCat.Add(Categories.LM_Person);
                        break;
                    case "important":
                        lCat.Add(Categories.Important);
                        break;
                    case "seen_as_needed":
                    case "patient seen as neede":
					case "patient seen as needed":
                        lCat.Add(Categories.Seen_As_Needed);
                        break;
                    case "no_future":
					case "no future appointments":
                        lCat.Add(Categories.No_Future);
                        break;
                    case "blocked_time":
                    // An empty part maps to `Blocked_Time`, so an empty category string gives a
                    // list holding only `Blocked_Time`.
                    case "":
                        lCat.Add(Categories.Blocked_Time);
                        break;


                }
            }

            return lCat;
        }

        /// <summary>
        /// Shows the e-mail settings dialog filled with the current values. On OK, each setting is
        /// stored and then copied into the fields used by `SendeMail`.
        /// </summary>
        private void btneMailTemplate_Click(object sender, EventArgs e)
        {
            eMailTemplate dlg = new eMailTemplate();
            dlg.Subject = sSubject;
            dlg.SMTP = sSMTP;
            dlg.Address = sAddress;
            dlg.Message = sMessage;
            dlg.AuthUser = sAuthUser;
            dlg.AuthPassword = sAuthPassword;
            dlg.FirstNameOnly = bFirstNameOnly;
            dlg.UseSecure = bUseSecure;




            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The template settings are stored through the four-argument `SetUserVariable`
                // overload, unlike the day and time preferences saved in `OnClosing`.
                sd.SetUserVariable(string.Empty, "eMail Subject", dlg.Subject, true);
                sd.SetUserVariable(string.Empty, "eMail Address", dlg.Address, true);
                sd.SetUserVariable(string.Empty, "eMail Server", dlg.SMTP, true);
                sd.SetUserVariable(string.Empty, "eMail Message", dlg.Message, true);
                sd.SetUserVariable(string.Empty, "eMail AuthUser", dlg.AuthUser, true);
                sd.SetUserVariable(string.Empty, "eMail AuthPassword", dlg.AuthPassword, true);
                sd.SetUserVariable(string.Empty, "eMail FirstNameOnly", dlg.FirstNameOnly.ToString(), true);
                sd.SetUserVariable(string.Empty, "eMail Secure", dlg.UseSecure.ToString(), true);

                sSubject = dlg.Subject;
                sSMTP = dlg.SMTP;
                sAddress = dlg.Address;
                sMessage = dlg.Message;
                sAuthUser = dlg.AuthUser;
                sAuthPassword = dlg.AuthPassword;
                bFirstNameOnly = dlg.FirstNameOnly;
                bUseSecure = dlg.UseSecure;
            }
        }

        /// <summary>
        /// Turning reminders on reloads the stored mail settings, keeping the current values as
        /// fallbacks. It opens the template dialog when no sender address is set, because without
        /// one `ExportNow` queues no mail.
        /// </summary>
        private void chkeMailReminders_CheckedChanged(object sender, EventArgs e)
        {
            if (chkeMailReminders.Checked)
            {

                sSubject = sd.GetUserVariable<string>("eMail Subject", sSubject);
                sAddress = sd.GetUserVariable<string>("eMail Address", sAddress);
                sSMTP = sd.GetUserVariable<string>("eMail Server", sSMTP);
                sMessage = sd.GetUserVariable<string>("eMail Message", sMessage);
                sAuthUser = sd.GetUserVariable<string>("eMail AuthUser", sAuthUser);
                sAuthPassword = sd.GetUserVariable<string>("eMail AuthPassword", sAuthPassword);

                // This can also run inside the constructor, when the stored reminder flag is
                // restored as true.
                if (sAddress.Length == 0)       // User hasn't defined a email address
                    btneMailTemplate_Click(null, null);
            }

        }




    }
}
