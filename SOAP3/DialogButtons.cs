using System;
using System.Windows.Forms;

namespace SOAP3
{
    static class DialogButtons
    {
        /// <summary>
        /// Adds OK (calling onOK) and Cancel side by side at (x, y) and makes them the form's accept and cancel buttons.
        /// </summary>
        internal static void Add(Form form, int x, int y, int nWidth, EventHandler onOK)
        {
            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.SetBounds(x, y, nWidth, 25);
            btnOK.Click += onOK;
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(x + nWidth + 10, y, nWidth, 25);
            form.Controls.Add(btnOK);
            form.Controls.Add(btnCancel);
            form.AcceptButton = btnOK;
            form.CancelButton = btnCancel;
        }
    }
}
