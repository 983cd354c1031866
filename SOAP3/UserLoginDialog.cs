using System;
using System.Windows.Forms;
using DataReaderClass;

namespace SOAP3
{
    /// <summary>
    /// Login: checks a name and password against the Users table, then against the active providers
    /// (name "FirstName LastName"). ProviderID or ID is set for the one found, else Int32.MinValue.
    /// </summary>
    public class UserLoginDialog : Form
    {
        SOAPData sd;
        internal TextBox txtName = new TextBox();
        internal TextBox txtPassword = new TextBox();
        int nProviderID = Int32.MinValue;
        int nID = Int32.MinValue;

        public UserLoginDialog(SOAPData sdIn)
        {
            sd = sdIn;
            Text = "Login";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(300, 110);
            Label lblName = new Label();
            lblName.Text = "Name";
            lblName.SetBounds(10, 12, 80, 20);
            Label lblPassword = new Label();
            lblPassword.Text = "Password";
            lblPassword.SetBounds(10, 42, 80, 20);
            txtName.SetBounds(95, 10, 195, 20);
            txtPassword.SetBounds(95, 40, 195, 20);
            txtPassword.UseSystemPasswordChar = true;
            Controls.AddRange(new Control[] { lblName, txtName, lblPassword, txtPassword });
            DialogButtons.Add(this, 130, 75, 75, btnOK_Click);
        }

        public int ProviderID
        {
            get { return nProviderID; }
        }

        public int ID
        {
            get { return nID; }
        }

        internal void btnOK_Click(object sender, EventArgs e)
        {
            string sName = txtName.Text.Trim();
            DataReader dr = new DataReader(sd.GetDataRow(sd.BuildSelectString("UserID, UserName, Password, Deleted", "Users")));
            while (dr.ReadLine() != null)
            {
                if (!dr["Deleted"].ToLower().StartsWith("t") && string.Compare(dr["UserName"], sName, true) == 0
                    && dr["Password"] == txtPassword.Text)
                {
                    nID = Convert.ToInt32(dr["UserID"]);
                }
            }
            dr = new DataReader(sd.GetDataRow(sd.BuildSelectString("ProvidersID, FirstName, LastName, Password, Active", "Providers")));
            while (nID == Int32.MinValue && dr.ReadLine() != null)
            {
                if (!dr["Active"].ToLower().StartsWith("f") && string.Compare(dr["FirstName"] + " " + dr["LastName"], sName, true) == 0
                    && dr["Password"] == txtPassword.Text)
                {
                    nProviderID = Convert.ToInt32(dr["ProvidersID"]);
                }
            }
            if (nID == Int32.MinValue && nProviderID == Int32.MinValue)
            {
                MessageBox.Show("Unknown name or wrong password");
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
