using System;
using System.Windows.Forms;

namespace AppointmentExporter
{
    static class Program
    {
        /// <summary>
        /// Shows the exporter; its timer runs the daily export while the window is open.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new Exporter());
        }
    }
}
