/*
 * Checks the program's start steps against the server: OpenDatabase creating ClientData and
 * missing tables, CheckVersion restoring a dropped column, the first-run InitialData dialog, the
 * licence check, and user login. Schema tests change the database and then reopen through Db.Open,
 * so the repair is done by the open itself. Dialog-driven steps run through Db.WithDialogs, whose
 * timer fills in or answers the forms.
 */
using System;
using System.Windows.Forms;
using NewPatient;
using Xunit;

namespace SOAP3.Tests
{
	/// <summary>
	/// The program's start on the SQL Server stand-in: database, schema, first-run data, licence and login.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void OpenDatabaseCreatesClientDataAndItsMissingTables()
		{
			SOAPData sd = Db.Open();
			// Dropping a table and reopening shows that OpenDatabase recreates it.
			sd.ExecuteDataCommand("DROP TABLE Questionnairs");

			sd = Db.Open();
			Assert.Equal(1, Convert.ToInt32(Db.Scalar(sd, "SELECT COUNT(*) FROM sys.databases WHERE name='ClientData'")));
			Assert.Equal(1, Convert.ToInt32(Db.Scalar(sd, "SELECT COUNT(*) FROM dbo.sysobjects WHERE xtype='U' AND name='Questionnairs'")));
			Assert.Equal(1, Convert.ToInt32(Db.Scalar(sd, "SELECT COUNT(*) FROM dbo.sysobjects WHERE xtype='U' AND name='Providers'")));
		}

		[Fact]
		public void CheckVersionAddsAMissingColumn()
		{
			SOAPData sd = Db.Open();
			sd.ExecuteDataCommand("ALTER TABLE InfoButton DROP COLUMN SearchType");

			sd = Db.Open();
			// COUNT of a column succeeds only if the column exists again. The re-added column
			// holds no values, so the count is 0.
			Assert.Equal(0, Convert.ToInt32(Db.Scalar(sd, "SELECT COUNT(SearchType) FROM InfoButton")));
		}

		[Fact]
		public void InitialDataStoresTheFirstProviderAndOffice()
		{
			SOAPData sd = Db.Open();
			InitialData dlg = new InitialData(sd);
			dlg.txtFirstName.Text = "Ann";
			// The apostrophe must survive into the stored row. The query finds it with the quote
			// doubled.
			dlg.txtLastName.Text = "O'Hara";
			dlg.txtOffice.Text = "Main Street Clinic";
			dlg.txtCity.Text = "Springfield";
			dlg.btnOK_Click(null, EventArgs.Empty);

			Assert.Equal(DialogResult.OK, dlg.DialogResult);
			Assert.False(dlg.SetSetver);
			Assert.Equal("Ann", Db.Scalar(sd, "SELECT FirstName FROM Providers WHERE LastName='O''Hara'"));
			Assert.Equal("Springfield", Db.Scalar(sd, "SELECT City FROM OfficeData WHERE Name='Main Street Clinic'"));
		}

		[Fact]
		public void InitializeComponentRefusesWithoutALicenceKey()
		{
			SOAPData sd = Db.Open();
			if (Convert.ToInt32(Db.Scalar(sd, "SELECT COUNT(*) FROM Providers")) == 0)
				sd.ExecuteDataCommand("INSERT INTO Providers (ProvidersID, Active, FirstName, LastName) VALUES (1, 'True', 'Ann', 'Lee')");
			if (Convert.ToInt32(Db.Scalar(sd, "SELECT COUNT(*) FROM OfficeData")) == 0)
				sd.ExecuteDataCommand("INSERT INTO OfficeData (OfficeDataID, Name, City) VALUES (1, 'Clinic', 'Springfield')");
			sd.DeleteUserVariable("ProcessInfo");

			// The licence service can't be reached: its error box is answered.
			Assert.False(Db.WithDialogs(() => sd.InitializeComponent(), f => { if (f.Modal) f.DialogResult = DialogResult.OK; }));
		}

		[Fact]
		public void UserLoginAcceptsAStoredUserAndRefusesAWrongPassword()
		{
			SOAPData sd = Db.Open();
			sd.ExecuteDataCommand("DELETE FROM Users WHERE UserID=77");
			sd.ExecuteDataCommand("INSERT INTO Users (UserID, UserName, Password, Deleted) VALUES (77, 'frontdesk', 'secret', 'False')");

			// The name is typed in a different case than stored, so the match ignores case. The
			// login sets the user and leaves CurrentProvider at -1.
			Assert.True(Login(sd, "FrontDesk", "secret"));
			Assert.Equal(77, sd.CurrentUser);
			Assert.Equal(-1, sd.CurrentProvider);

			Assert.False(Login(sd, "frontdesk", "wrong"));
		}

		static bool Login(SOAPData sd, string sName, string sPassword)
		{
			bool bTried = false;
			return Db.WithDialogs(() => sd.UserLogin(), f =>
			{
				UserLoginDialog dlg = f as UserLoginDialog;
				if (dlg == null)
				{
					// Modal forms other than the dialog captioned Login are the message boxes
					// shown on refusal, and each is answered OK.
					if (f.Modal && f.Text != "Login")
						f.DialogResult = DialogResult.OK;   // the refusal's message box
				}
				else if (!bTried)
				{
					bTried = true;
					dlg.txtName.Text = sName;
					dlg.txtPassword.Text = sPassword;
					// Clicked after this tick, so that the next tick can answer its message box.
					dlg.BeginInvoke((MethodInvoker)delegate { dlg.btnOK_Click(null, EventArgs.Empty); });
				}
				else if (dlg.Visible)
					dlg.DialogResult = DialogResult.Cancel;
			});
		}
	}
}
