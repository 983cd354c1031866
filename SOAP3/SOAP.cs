/*
 * Declares a Windows Forms form that exposes a read-write DataChanged flag, backed by a private
 * boolean field, alongside internal setup methods and a key-down handler.
 */
namespace SOAP3
{
	using System.Windows.Forms;

	public class SOAP : System.Windows.Forms.Form
	{
		#region Properties
		private bool bDateChanged;

		public bool DataChanged
		{
			set
			{
				this.bDateChanged = value;
			}
			get
			{
				return this.bDateChanged;
			}
		}
		#endregion

		#region InitFunctions
		internal void Init(SOAPData sdIn)
		{

		}

		internal void Reset()
		{

		}

		internal void LoadCurrentPatient()
		{

		}
		#endregion

		#region FormEvents
		internal void SOAP_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{

		}

		#endregion
	}
}
