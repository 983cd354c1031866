using System;
using System.Windows.Forms;

namespace SOAP3
{
    static class Program
    {
        /// <summary>
        /// Opens the data, checks the licence, logs the user in and shows the SOAP window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            SOAPData sd = new SOAPData();
            if (!sd.OpenDatabase())
                return;
            sd.CheckVersion();
            sd.OpenImageDatabases(false);
            if (!sd.InitializeComponent())
            {
                MessageBox.Show("No valid licence was found.", "SOAP");
                return;
            }
            if (!sd.UserLogin())
                return;
            SOAP soap = new SOAP();
            soap.Init(sd);
            soap.LoadCurrentPatient();
            Application.Run(soap);
        }
    }
}
