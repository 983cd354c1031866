/*
 * Checks selection in a DiagnosisAreas control on a shown form, clicking areas by Index and
 * counting the updated events.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SOAP3.Controls.Tests
{
	// DiagnosisAreas on a shown form, as the example hosts it; areas clicked by their Index (200 Head … 213 Foot).
	public class DiagnosisAreasTests : IDisposable
	{
		readonly Form mForm = new Form();
		readonly DiagnosisAreas mAreas = new DiagnosisAreas();
		int mUpdated;

		public DiagnosisAreasTests()
		{
			mAreas.updated += () => mUpdated++;
			mForm.Controls.Add(mAreas);
			mForm.Show();
		}

		public void Dispose()
		{
			mForm.Dispose();
		}

		void Click(int nIndex)
		{
			// OnClick is protected, so it is called through reflection on every area whose Index
			// matches.
			foreach (SOAPpb pb in mAreas.Areas)
				if (pb.Index == nIndex)
					typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pb, new object[] { EventArgs.Empty });
		}

		[Fact]
		public void ClicksGiveTheSelectedAreasInAreaOrder()
		{
			Click(212);
			Click(200);
			// Knee was clicked first, yet head is listed first. Clicking 212 a second time removes
			// knee again.
			Assert.Equal("head, knee", mAreas.selectedAreasString);
			Assert.Equal(2, mAreas.selected.Count);
			Assert.Equal(2, mUpdated);
			Click(212);
			Assert.Equal("head", mAreas.selectedAreasString);
		}

		[Fact]
		public void SingleSelectionKeepsOnlyTheLastArea()
		{
			mAreas.singleSelection = true;
			Click(212);
			Click(200);
			Assert.Equal("head", mAreas.selectedAreasString);
		}
	}
}
