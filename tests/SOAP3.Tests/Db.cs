using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOAP3.Tests
{
	/// <summary>
	/// Opens SOAPData on the SQL Server stand-in in the program's start order, up to the licence check.
	/// </summary>
	static class Db
	{
		internal static SOAPData Open()
		{
			SOAPData sd = new SOAPData();
			Assert.True(sd.OpenDatabase());
			sd.CheckVersion();
			// The program's own setting for the server of the image databases: this machine.
			sd.SetUserVariable("ComputerName", "localhost");
			sd.OpenImageDatabases(true);
			return sd;
		}

		internal static object Scalar(SOAPData sd, string sSQL)
		{
			return new SqlCommand(sSQL, sd.SqlServer).ExecuteScalar();
		}

		/// <summary>
		/// Runs action while a modal dialog is up: each timer tick hands the open forms to onTick.
		/// </summary>
		internal static T WithDialogs<T>(Func<T> action, Action<Form> onTick)
		{
			// Forms and their timer need a thread of their own with a message loop, as the program's main thread.
			T result = default(T);
			Exception error = null;
			System.Threading.Thread thread = new System.Threading.Thread(() =>
			{
				Timer timer = new Timer();
				timer.Interval = 100;
				timer.Tick += delegate
				{
					foreach (Form f in new System.Collections.ArrayList(Application.OpenForms))
						onTick(f);
				};
				timer.Start();
				try
				{
					result = action();
				}
				catch (Exception ex)
				{
					error = ex;
				}
				timer.Stop();
			});
			thread.SetApartmentState(System.Threading.ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (error != null)
				throw error;
			return result;
		}
	}
}
