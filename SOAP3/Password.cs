/*
 * Builds a fixed-size password dialog in code, with a second masked box shown only when
 * confirmation is requested. The OK handler closes it with DialogResult.OK only when the check
 * passes, and Return then reads the first box.
 */
using System;
using System.Windows.Forms;

namespace SOAP3
{
    /// <summary>
    /// Asks for a password; with bConfirm it must be typed twice alike. Return holds it after OK.
    /// </summary>
    public class Password : Form
    {
        bool bConfirm;
        internal TextBox txtPassword = new TextBox();
        internal TextBox txtConfirm = new TextBox();

        public Password(bool bConfirmIn)
        {
            bConfirm = bConfirmIn;
            Text = "Password";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            // The client area is 30 pixels taller when the confirm box is shown, which leaves room
            // for it.
            ClientSize = new System.Drawing.Size(260, bConfirm ? 105 : 75);
            txtPassword.SetBounds(10, 10, 240, 20);
            txtPassword.UseSystemPasswordChar = true;
            txtConfirm.SetBounds(10, 40, 240, 20);
            txtConfirm.UseSystemPasswordChar = true;
            txtConfirm.Visible = bConfirm;
            Controls.AddRange(new Control[] { txtPassword, txtConfirm });
            // This runs after ClientSize is set, because the button row is placed 32 pixels above
            // the bottom edge.
            DialogButtons.Add(this, 90, ClientSize.Height - 32, 75, btnOK_Click);
        }

        public string Return
        {
            get { return txtPassword.Text; }
        }

        internal void btnOK_Click(object sender, EventArgs e)
        {
            if (bConfirm && txtConfirm.Text != txtPassword.Text)
            {
                MessageBox.Show("The passwords differ");
                // Leaving DialogResult unset keeps the dialog open so both boxes can be retyped.
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
