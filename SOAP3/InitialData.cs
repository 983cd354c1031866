/*
 * First-run dialog with seven labelled fields built by AddField, plus OK and Cancel from
 * DialogButtons. On OK, a filled server field is passed to SOAPData as comma-separated parts and
 * raises the restart flag. Otherwise one provider row and one office row are inserted through
 * SOAPData's insert helpers. The dialog closes with OK only when one of these two paths finishes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SOAP3;

namespace NewPatient
{
    /// <summary>
    /// First-run dialog: enters the first provider and office, or names another server to use instead.
    /// </summary>
    public class InitialData : Form
    {
        SOAPData sd;
        bool bSetServer = false;
        internal TextBox txtFirstName, txtLastName, txtOffice, txtAddress, txtCity, txtState, txtServer;

        public InitialData(SOAPData sdIn)
        {
            sd = sdIn;
            Text = "Initial Data";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(360, 260);
            txtFirstName = AddField("Provider first name", 0);
            txtLastName = AddField("Provider last name", 1);
            txtOffice = AddField("Office name", 2);
            txtAddress = AddField("Office address", 3);
            txtCity = AddField("City", 4);
            txtState = AddField("State", 5);
            txtServer = AddField("Or another server", 6);
            DialogButtons.Add(this, 190, 225, 75, btnOK_Click);
        }

        /// <summary>
        /// Puts a label and a text box on row nRow, 30 pixels per row, with the label 2 pixels
        /// lower than the box, and returns the box for the caller to keep.
        /// </summary>
        TextBox AddField(string sLabel, int nRow)
        {
            Label lbl = new Label();
            lbl.Text = sLabel;
            lbl.SetBounds(10, 12 + nRow * 30, 130, 20);
            TextBox txt = new TextBox();
            txt.SetBounds(145, 10 + nRow * 30, 205, 20);
            Controls.Add(lbl);
            Controls.Add(txt);
            return txt;
        }

        /// <summary>
        /// True when another server was named: the program must restart to use it.
        /// </summary>
        public bool SetSetver
        {
            get { return bSetServer; }
        }

        internal void btnOK_Click(object sender, EventArgs e)
        {
            // A server entry takes precedence: all other fields are then ignored and nothing is
            // inserted.
            if (txtServer.Text.Trim().Length > 0)
            {
                sd.SetComputerName(txtServer.Text.Trim().Split(','));
                bSetServer = true;
            }
            else
            {
                // Only last name and office are required; first name, address, city and state may
                // be empty.
                if (txtLastName.Text.Trim().Length == 0 || txtOffice.Text.Trim().Length == 0)
                {
                    MessageBox.Show("Please enter the provider and the office");
                    return;
                }
                Dictionary<string, string> sList = new Dictionary<string, string>();
                // The key column gets the #ID# token, and ExecuteInsertCommand receives the key
                // column and table name with the statement; the other values go through
                // ProcessStringForSQL with line breaks removed.
                sList.Add("ProvidersID", "#ID#");
                sList.Add("Active", "True");
                sList.Add("FirstName", sd.ProcessStringForSQL(txtFirstName.Text.Trim(), true));
                sList.Add("LastName", sd.ProcessStringForSQL(txtLastName.Text.Trim(), true));
                sList.Add("City", sd.ProcessStringForSQL(txtCity.Text.Trim(), true));
                sList.Add("State", sd.ProcessStringForSQL(txtState.Text.Trim(), true));
                sd.ExecuteInsertCommand(sd.BuildInsertString(sList, "Providers"), "ProvidersID", "Providers");

                sList = new Dictionary<string, string>();
                sList.Add("OfficeDataID", "#ID#");
                sList.Add("Active", "True");
                sList.Add("Name", sd.ProcessStringForSQL(txtOffice.Text.Trim(), true));
                sList.Add("Address1", sd.ProcessStringForSQL(txtAddress.Text.Trim(), true));
                // City and State are written to both the provider row and the office row.
                sList.Add("City", sd.ProcessStringForSQL(txtCity.Text.Trim(), true));
                sList.Add("State", sd.ProcessStringForSQL(txtState.Text.Trim(), true));
                sd.ExecuteInsertCommand(sd.BuildInsertString(sList, "OfficeData"), "OfficeDataID", "OfficeData");
            }
            DialogResult = DialogResult.OK;
        }
    }
}
