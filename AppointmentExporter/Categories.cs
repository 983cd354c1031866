/*
 * Declares an enumeration of thirteen named categories, whose underlying values run from 0
 * (Blocked_Time) to 12 (Canceled) in declaration order.
 */
#region Using directives

using System.Windows.Forms;
using AppointmentExporter.Properties;
using ICSharpCode.SharpZipLib.Zip;

#endregion

namespace AppointmentExporter
{
    public enum Categories
    {
        Blocked_Time, 
        LMOM, 
        LM_Person, 
        LM_Patient, 
        Showed, 
        Seen_As_Needed, 
        ReExam, 
        No_Future, 
        NC_NS, 
        Messages, 
        Maintenance,
		Important,
		Canceled
    };

}
