/*
 * Drives the Exporter form end to end and checks what it leaves behind: the CSV file it writes,
 * the user variables it saves, and the mail files it sends. The constructor opens the database
 * through SOAPData and seeds provider 901. Small helpers then add patients and appointments with
 * positional parameters. Each test clears its day, adds rows, and runs a fresh form on its own STA
 * thread. There it picks controls by name, clicks buttons or invokes the timer handler by
 * reflection, and answers modal dialogs with a polling timer. Results are checked only after that
 * thread ends.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SOAP3;
using Xunit;

namespace AppointmentExporter.Tests
{
    /// <summary>
    /// Runs the exporter as Program.Main makes it, on the SQL Server stand-in and the SMTP stand-in
    /// (port in App.config, maildir in SMTP_DIR as stubs/Smtp/smtp-stand-in.sh uses it).
    /// </summary>
    public class ExporterTests
    {
        /// <summary>
        /// The export file the tests read back. Tests delete it so they can tell whether a run
        /// wrote it again.
        /// </summary>
        static readonly string sCsv = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ZalmeDex", "Apts.csv");
        /// <summary>
        /// Messages are read from the "new" subfolder of SMTP_DIR. If the variable is unset, the
        /// /tmp folder is used instead.
        /// </summary>
        static readonly string sMailDir = Path.Combine(Environment.GetEnvironmentVariable("SMTP_DIR") ?? "/tmp/smtp-stand-in", "new");

        /// <summary>
        /// Its SqlServer connection carries all the seeding SQL. Its user variables are reloaded
        /// after a form has run.
        /// </summary>
        SOAPData sd;

        public ExporterTests()
        {
            // Setup runs through OnUiThread too, so a failure comes back wrapped and a hang fails
            // after two minutes.
            OnUiThread(() =>
            {
                sd = new SOAPData();
                sd.OpenDatabase();
                sd.CheckVersion();
                sd.OpenImageDatabases(true);
            });
            // Deleting before inserting makes the seed repeatable. Every AddAppointment row uses
            // provider 901, and its name and accreditation appear as "Ann Lee DC" in the expected
            // CSV.
            Execute("DELETE FROM Providers WHERE ProvidersID=@p0", 901);
            Execute("INSERT INTO Providers (ProvidersID, Active, Title, FirstName, Initial, LastName, Accreditation) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)", 901, true, "Dr", "Ann", "", "Lee", "DC");
        }

        void Execute(string sSql, params object[] values)
        {
            using (SqlCommand cmd = new SqlCommand(sSql, sd.SqlServer))
            {
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Converts the first column of the first row to int. The reminder test uses it to poll the
        /// sent-message log.
        /// </summary>
        int Count(string sSql)
        {
            using (SqlCommand cmd = new SqlCommand(sSql, sd.SqlServer))
                return Convert.ToInt32(cmd.ExecuteScalar());
        }

        /// <summary>
        /// Removes earlier Demographics and MeaningfulUse rows for the patient, so the reminder log
        /// count starts at zero.
        /// </summary>
        void AddPatient(int nPatientID, string sFirst, string sLast, string sPhone, string seMail)
        {
            Execute("DELETE FROM Demographics WHERE PatientID=@p0", nPatientID);
            Execute("DELETE FROM MeaningfulUse WHERE PatientID=@p0", nPatientID);
            Execute("INSERT INTO Demographics (PatientID, AccountID, FirstName, LastName, Phone, eMail) VALUES (@p0, @p0, @p1, @p2, @p3, @p4)", nPatientID, sFirst, sLast, sPhone, seMail);
        }

        /// <summary>
        /// AppointmentID is PatientID times 100 plus the start hour. Patient 9101 at 10:00 gives
        /// 910110, and patient 0 at 12:00 gives 12. EndDate is StartDate plus nMinutes, which shows
        /// as "30 mins" in the CSV.
        /// </summary>
        void AddAppointment(int nPatientID, string sDescription, DateTime dtStart, int nMinutes, string sCategory, string sComments)
        {
            Execute("INSERT INTO Appointments (AppointmentID, PatientID, ProviderID, Description, StartDate, EndDate, Category, Comments) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                nPatientID * 100 + dtStart.Hour, nPatientID, 901, sDescription, dtStart, dtStart.AddMinutes(nMinutes), sCategory, sComments);
        }

        /// <summary>
        /// Deletes StartDate values from midnight up to, but not including, the next midnight, so
        /// rows on neighbouring days remain.
        /// </summary>
        void ClearDay(DateTime dtDay)
        {
            Execute("DELETE FROM Appointments WHERE StartDate>=@p0 AND StartDate<@p1", dtDay, dtDay.AddDays(1));
        }

        /// <summary>
        /// Mono's WinForms wants a form used on the thread that made it: each run gets one thread.
        /// </summary>
        static void OnUiThread(Action a)
        {
            // The exception crosses threads through the closure. It is rethrown wrapped, with the
            // original kept as InnerException.
            Exception ex = null;
            Thread t = new Thread(() => { try { a(); } catch (Exception e) { ex = e; } });
            // As a background thread, a form that never returns does not keep the test process
            // alive after the join times out.
            t.IsBackground = true;
            // WinForms controls and modal dialogs need a single-threaded apartment.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            Assert.True(t.Join(TimeSpan.FromMinutes(2)), "the form did not finish (a message box?)");
            if (ex != null)
                throw new Exception("on the form's thread", ex);
        }

        /// <summary>
        /// Answers the next modal dialog of type T: fills it in and closes it with OK.
        /// </summary>
        static void AnswerDialog<T>(Action<T> fill) where T : Form
        {
            // A WinForms timer ticks through the message loop of its own thread. That loop is the
            // modal loop of the dialog being answered, so the timer must be started before the
            // click that opens the dialog.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += (s, e) =>
            {
                // Only a visible form of type T counts. Until one appears, each tick returns and
                // polling continues every 100 ms.
                T dlg = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dlg == null)
                    return;
                // Stopping first means no later tick can answer this dialog again or answer a
                // later one.
                timer.Stop();
                fill(dlg);
                // Setting DialogResult closes a modal form, so ShowDialog returns OK to the
                // exporter.
                dlg.DialogResult = DialogResult.OK;
            };
            timer.Start();
        }

        static Exporter StartExporter()
        {
            Exporter exp = new Exporter();
            // Shown modelessly, so the call returns and the test keeps working on the same thread.
            exp.Show();
            return exp;
        }

        /// <summary>
        /// Looks only in the form's top-level Controls. A missing name or a control of another type
        /// throws.
        /// </summary>
        static void Click(Form f, string sButton)
        {
            ((Button)f.Controls[sButton]).PerformClick();
        }

        static void ChooseDay(Form f, DateTime dtDay)
        {
            ((DateTimePicker)f.Controls["dateTimePicker1"]).Value = dtDay;
        }

        [Fact]
        public void ExportNow_WritesTheChosenDaysAppointments()
        {
            DateTime dtDay = new DateTime(2031, 3, 4);
            ClearDay(dtDay);
            AddPatient(9101, "Cal", "Doe", "555-0101", "");
            AddAppointment(9101, "", dtDay.AddHours(10), 30, "Showed", "Bring X-rays");
            AddAppointment(0, "Bob Roe (555-0102)", dtDay.AddHours(12), 15, "Important", "");
            AddAppointment(9101, "", dtDay.AddHours(14), 30, "canceled", "");
            AddAppointment(9101, "", dtDay.AddHours(15), 30, "Patient Canceled", "");
            AddAppointment(9101, "", dtDay.AddDays(1).AddHours(9), 30, "Showed", "");

            OnUiThread(() =>
            {
                Exporter exp = StartExporter();
                ChooseDay(exp, dtDay);
                // button1 exports the chosen day at once, without waiting for the set time.
                Click(exp, "button1");
                exp.Close();
            });

            // Read after OnUiThread has returned, when the form is already closed.
            string[] lines = File.ReadAllLines(sCsv);
            // The empty third line means exactly two rows. Rows in the "canceled" and "Patient
            // Canceled" categories and the next day's row are left out. The patient-0 row takes
            // its name and phone from Description.
            Assert.Equal(new string[] {
                "03/04/2031 10:00 AM, Cal Doe, 603-555-0101, Ann Lee DC, Bring X-rays, Showed, 30 mins",
                "03/04/2031 12:00 PM, Bob Roe , 603-555-0102, Ann Lee DC, , Important, 15 mins",
                "" }, lines.Take(3));
        }

        [Fact]
        public void MinuteTimer_ExportsOnceAfterTheSetTime()
        {
            DateTime dtDay = new DateTime(2031, 3, 6);
            ClearDay(dtDay);
            AddPatient(9102, "Dee", "Fox", "555-0103", "");
            AddAppointment(9102, "", dtDay.AddHours(9), 30, "Showed", "");
            // The private handler is fetched by reflection and called directly, instead of waiting
            // for the timer.
            MethodInfo tick = typeof(Exporter).GetMethod("timer1_Tick", BindingFlags.NonPublic | BindingFlags.Instance);

            OnUiThread(() =>
            {
                Exporter exp = StartExporter();
                ChooseDay(exp, dtDay);
                // Deleted so the file checked below can only come from the tick.
                File.Delete(sCsv);
                // The set time has passed: the scheduled day is yesterday.
                typeof(Exporter).GetField("dtExport", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(exp, DateTime.Now.AddDays(-1));
                // With dtExport a day back, the first tick exports the chosen day and sets
                // lblTimeLeft to "Exported".
                tick.Invoke(exp, new object[] { null, EventArgs.Empty });
                Assert.Equal("Exported", exp.Controls["lblTimeLeft"].Text);
                Assert.StartsWith("03/06/2031 9:00 AM, Dee Fox, 603-555-0103", File.ReadAllText(sCsv));

                File.Delete(sCsv);
                // A second tick for the same scheduled time must not write the file again.
                tick.Invoke(exp, new object[] { null, EventArgs.Empty });
                Assert.False(File.Exists(sCsv));
                exp.Close();
            });
        }

        [Fact]
        public void ChangeTime_HourAndPmGiveTheStoredTime()
        {
            // hour, PM, minute, label shown, hour stored
            var cases = new[] {
                Tuple.Create(12, true, 15, "Export at: 12:15 pm", "12"),
                Tuple.Create(12, false, 5, "Export at: 12:05 am", "0"),
                Tuple.Create(5, true, 30, "Export at: 5:30 pm", "17") };
            // Each case gets its own thread and a fresh form. C# gives every foreach iteration its
            // own c, so each lambda sees its own case.
            foreach (var c in cases)
            {
                OnUiThread(() =>
                {
                    Exporter exp = StartExporter();
                    // Armed before the click, because button2 opens ChangeTime modally and the
                    // click returns only after the dialog closes. SelectedIndex 1 stands for PM in
                    // the tuples.
                    AnswerDialog<ChangeTime>(dlg =>
                    {
                        ((NumericUpDown)dlg.Controls["nudHour"]).Value = c.Item1;
                        ((NumericUpDown)dlg.Controls["nudMin"]).Value = c.Item3;
                        ((ComboBox)dlg.Controls["cboAmPm"]).SelectedIndex = c.Item2 ? 1 : 0;
                    });
                    Click(exp, "button2");
                    Assert.Equal(c.Item4, exp.Controls["lblExportAt"].Text);
                    exp.Close();
                });

                // Reloaded after the form has closed. The expected values show a 24-hour stored
                // hour (12 pm gives 12, 12 am gives 0, 5 pm gives 17), while the label stays in
                // 12-hour form. The minute is stored as a plain number, such as 5.
                sd.LoadUserVariables();
                Assert.Equal(c.Item5, sd.GetUserVariable<string>("ExportHour", ""));
                Assert.Equal(c.Item3.ToString(), sd.GetUserVariable<string>("ExportMin", ""));
            }
        }

        [Fact]
        public void Reminders_OneMessagePerAddressWithTheTemplate()
        {
            DateTime dtDay = new DateTime(2031, 3, 5);
            ClearDay(dtDay);
            AddPatient(9103, "Eve", "Gray", "555-0104", "eve@example.com");
            AddPatient(9104, "Fay", "Hill", "555-0105", "fay@example.com");
            AddAppointment(9103, "", dtDay.AddHours(9), 30, "Showed", "");
            AddAppointment(9103, "", dtDay.AddHours(11), 30, "Showed", "");
            AddAppointment(9104, "", dtDay.AddHours(13), 30, "Showed", "");
            // Emptying the folder makes the file count equal the messages sent by this run.
            if (Directory.Exists(sMailDir))
                foreach (string sFile in Directory.GetFiles(sMailDir))
                    File.Delete(sFile);
            // Removing the stored setting means the true value checked at the end can only come
            // from UseSecure in the dialog.
            Execute("DELETE FROM UserVariables WHERE Parameter=@p0", "eMail Secure");

            OnUiThread(() =>
            {
                Exporter exp = StartExporter();
                // FirstNameOnly false makes {0} the full name. The assertions below show {1} as
                // the short date and {3} as the short start time.
                AnswerDialog<eMailTemplate>(dlg =>
                {
                    dlg.SMTP = "127.0.0.1";
                    dlg.Address = "office@example.com";
                    dlg.AuthUser = "";
                    dlg.AuthPassword = "";
                    dlg.Subject = "Your visit";
                    dlg.Message = "Dear {0}, see you on {1} at {3}.";
                    dlg.FirstNameOnly = false;
                    dlg.UseSecure = true;
                });
                Click(exp, "btneMailTemplate");
                ((CheckBox)exp.Controls["chkeMailReminders"]).Checked = true;
                ChooseDay(exp, dtDay);
                Click(exp, "button1");

                // The sender pauses 10 s after each appointment; each sent message is logged.
                for (int i = 0; i < 60 && Count("SELECT COUNT(*) FROM MeaningfulUse WHERE PatientID IN (9103, 9104) AND Description LIKE 'eMail Reminder Sent'") < 2; i++)
                    Thread.Sleep(1000);
                ((CheckBox)exp.Controls["chkeMailReminders"]).Checked = false;
                // The box is unchecked before closing, so no further reminders are sent.
                exp.Close();
            });

            // Each file holds one message, and its X-RcptTo header names the recipient.
            List<string> lMessages = Directory.GetFiles(sMailDir).Select(File.ReadAllText).ToList();
            Assert.Equal(2, lMessages.Count);
            string sEve = lMessages.Single(m => m.Contains("X-RcptTo: eve@example.com"));
            Assert.Contains("Subject: Your visit", sEve);
            Assert.Contains("Dear Eve Gray, see you on " + dtDay.ToShortDateString() + " at " + dtDay.AddHours(9).ToShortTimeString() + ".", sEve);
            Assert.Contains(lMessages, m => m.Contains("X-RcptTo: fay@example.com"));

            // The dialog's values are saved as the user variables "eMail Server", "eMail Subject"
            // and "eMail Secure".
            sd.LoadUserVariables();
            Assert.Equal("127.0.0.1", sd.GetUserVariable<string>("eMail Server", ""));
            Assert.Equal("Your visit", sd.GetUserVariable<string>("eMail Subject", ""));
            Assert.True(sd.GetUserVariable<bool>("eMail Secure", false));
        }
    }
}
