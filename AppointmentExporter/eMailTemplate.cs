/*
 * Dialog for the reminder mail settings, where each public property reads or writes one text box
 * or check box directly, so callers set them before showing and read them after OK. AddField puts
 * a label and a text box on one row and returns the box. InitializeComponent stacks the rows 26
 * pixels apart, then enlarges the message box and places the hint and check boxes below it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AppointmentExporter
{
    /// <summary>
    /// Edits the reminder e-mail: sender address, SMTP server and login, subject and the message
    /// template ({0} name, {1} date, {2} provider, {3} time).
    /// </summary>
    public class eMailTemplate : System.Windows.Forms.Form
    {
        private TextBox txtAddress;
        private TextBox txtSMTP;
        private TextBox txtAuthUser;
        private TextBox txtAuthPassword;
        private TextBox txtSubject;
        private TextBox txtMessage;
        private CheckBox chkFirstNameOnly;
        private CheckBox chkUseSecure;

        public eMailTemplate()
        {
            InitializeComponent();
        }

        public string Address
        {
            get { return txtAddress.Text; }
            set { txtAddress.Text = value; }
        }

        public string SMTP
        {
            get { return txtSMTP.Text; }
            set { txtSMTP.Text = value; }
        }

        public string AuthUser
        {
            get { return txtAuthUser.Text; }
            set { txtAuthUser.Text = value; }
        }

        /// <summary>
        /// The text is masked on screen only; the property returns and accepts plain text.
        /// </summary>
        public string AuthPassword
        {
            get { return txtAuthPassword.Text; }
            set { txtAuthPassword.Text = value; }
        }

        public string Subject
        {
            get { return txtSubject.Text; }
            set { txtSubject.Text = value; }
        }

        public string Message
        {
            get { return txtMessage.Text; }
            set { txtMessage.Text = value; }
        }

        public bool FirstNameOnly
        {
            get { return chkFirstNameOnly.Checked; }
            set { chkFirstNameOnly.Checked = value; }
        }

        public bool UseSecure
        {
            get { return chkUseSecure.Checked; }
            set { chkUseSecure.Checked = value; }
        }

        /// <summary>
        /// The label sits 3 pixels below nTop so it lines up with the box, and both are added to
        /// Controls here, so callers keep only the returned box.
        /// </summary>
        private TextBox AddField(string sLabel, string sName, int nTop)
        {
            Label label = new Label();
            label.Text = sLabel;
            label.Location = new Point(12, nTop + 3);
            label.Size = new Size(100, 17);

            TextBox txt = new TextBox();
            txt.Name = sName;
            txt.Location = new Point(115, nTop);
            txt.Size = new Size(260, 20);

            this.Controls.Add(label);
            this.Controls.Add(txt);
            return txt;
        }

        /// <summary>
        /// Message is made 80 pixels high after AddField, so the hint label starts at 226, just
        /// below it (142 + 80 + 4).
        /// </summary>
        private void InitializeComponent()
        {
            this.txtAddress = AddField("From Address:", "txtAddress", 12);
            this.txtSMTP = AddField("SMTP Server:", "txtSMTP", 38);
            this.txtAuthUser = AddField("User Name:", "txtAuthUser", 64);
            this.txtAuthPassword = AddField("Password:", "txtAuthPassword", 90);
            this.txtAuthPassword.PasswordChar = '*';
            this.txtSubject = AddField("Subject:", "txtSubject", 116);
            this.txtMessage = AddField("Message:", "txtMessage", 142);
            this.txtMessage.Multiline = true;
            this.txtMessage.Size = new Size(260, 80);

            Label lblHint = new Label();
            lblHint.Text = "{0} name, {1} date, {2} provider, {3} time";
            lblHint.Location = new Point(115, 226);
            lblHint.Size = new Size(260, 17);

            this.chkFirstNameOnly = new CheckBox();
            this.chkFirstNameOnly.Name = "chkFirstNameOnly";
            this.chkFirstNameOnly.Text = "First name only";
            this.chkFirstNameOnly.Location = new Point(115, 244);
            this.chkFirstNameOnly.Size = new Size(120, 17);

            this.chkUseSecure = new CheckBox();
            this.chkUseSecure.Name = "chkUseSecure";
            this.chkUseSecure.Text = "Secure (SSL)";
            this.chkUseSecure.Location = new Point(240, 244);
            this.chkUseSecure.Size = new Size(120, 17);

            this.ClientSize = new Size(387, 307);
            this.Controls.AddRange(new Control[] { lblHint, this.chkFirstNameOnly, this.chkUseSecure });
            SOAP3.DialogButtons.Add(this, 219, 272, 75, delegate { this.DialogResult = DialogResult.OK; });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "eMail Template";
        }
    }
}
