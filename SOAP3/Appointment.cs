using System;
using System.Drawing;

namespace Calendar
{
    /// <summary>
    /// One appointment as SOAPData stores it in the Appointments table and the exporter lists it.
    /// </summary>
    public class Appointment
    {
        public int AppointmentID;
        public int PatientID;
        public int ProviderID;
        public string PatientName = "";
        public string PatientFirstName = "";
        public string Phone = "";
        public string eMail = "";
        public string Category = "";
        public string Description = "";
        public string Comments = "";
        public DateTime StartDate;
        public DateTime EndDate;
        public Color Color;
        public Color BorderColor;
    }
}
