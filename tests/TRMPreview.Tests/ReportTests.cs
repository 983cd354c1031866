/*
 * Drives TRMPreviewCtl on a shown form through the Host helpers. Each test gets a fresh sample job
 * folder, loads the rules folder, builds a report or selects a file, and then inspects the
 * Document's pages, elements, table cells, PDF or print state. xUnit makes a new instance for
 * every test, so the constructor and Dispose give each test its own control and folder and delete
 * the folder afterwards. Find searches the element tree depth first, and Cells gathers the text of
 * every cell of one table type across all pages. BuildWithFiberElements swaps a modified fiber
 * template into the built report to test template loops and label sizing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using Jalvinor.CF.AutoTest.Logic;
using Jalvinor.TRM.AppSettings;
using Jalvinor.TRM.TRMPreview;
using Jalvinor.Windows.Otdr;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace TRMPreview.Tests
{
	// TRMPreviewCtl on a shown form, driven as examples/TRMPreview drives it, over the example's job folder:
	// Demo.job/SiteA_SiteB.rte/C1.cbl with fibres 1 (passes) and 2 (too much loss, a 1.2 dB splice).
	public class ReportTests : IDisposable
	{
		/// <summary>
		/// A new GUID for each instance keeps the tests' sample folders apart.
		/// </summary>
		readonly string msDir = Path.Combine(Path.GetTempPath(), "TRMPreviewTests", Guid.NewGuid().ToString("N"));
		readonly Form mForm = new Form();
		readonly TRMPreviewCtl mCtl;

		public ReportTests()
		{
			Host.WriteSample(msDir);
			ATStandards.LoadRules(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Rules"));
			mCtl = Host.CreateControl();
			mForm.Controls.Add(mCtl);
			// The form is shown so the control gets a window handle and can lay out and draw.
			mForm.Show();
		}

		public void Dispose()
		{
			mForm.Dispose();
			Directory.Delete(msDir, true);
		}

		Document Doc { get { return mCtl.Document; } }
		string Cable { get { return Path.Combine(msDir, "Demo.job", "SiteA_SiteB.rte", "C1.cbl"); } }

		/// <summary>
		/// Returns the element itself if it is a T, otherwise the first match found depth first
		/// among its children, or null.
		/// </summary>
		T Find<T>(Element e) where T : Element
		{
			if (e is T) return (T)e;
			foreach (Element kid in e.Children)
			{
				T found = Find<T>(kid);
				if (found != null) return found;
			}
			return null;
		}

		[Fact]
		public void ReportHasAJobAndAFiberPagePerFiberAndCounts()
		{
			Host.BuildReport(Doc, Host.Files(msDir), false);

			List<string> rows = new List<string>();
			foreach (DataRow row in Doc.JobDataReference.Data.Tables["Fiber"].Rows)
				rows.Add(row["FiberNumber"] + ":" + ((List<string>)row["ContainedFileList"]).Count);
			// Fibre 1 lists four files and fibre 2 three.
			Assert.Equal(new[] { "1:4", "2:3" }, rows.ToArray());
			// Three pages: the job page plus one page per fibre.
			Assert.Equal(3, Doc.Pages.Count);
			// The key of page 1 joins the job, route and cable names with '/', without the .job,
			// .rte and .cbl endings.
			Assert.Equal("Demo/SiteA_SiteB/C1", Doc.GetPageKey(1));
			Assert.Equal("2", Doc.GetUserValue("FiberCount"));
			Assert.Equal("4", Doc.GetUserValue("TraceCount"));
		}

		[Fact]
		public void JobSummaryIsLaidOutOncePerJob()
		{
			Host.BuildReport(Doc, Host.Files(msDir), false);

			Assert.Single(Doc.Pages, p => Find<OLTS_Table>(p) != null);
		}

		[Fact]
		public void EachPageHasOneFooterAndATableThatFitsIsNotSplit()
		{
			Host.BuildReport(Doc, Host.Files(msDir), false);

			foreach (PageElement page in Doc.Pages)
				Assert.Single(page.Children, e => e is Footer);
			OTDRLossTable loss = Find<OTDRLossTable>(Doc.Pages[0]);
			// StartRow 0 and EndRow 2 mean all rows of the loss table stay together on the first
			// page.
			Assert.Equal(new[] { 0, 2 }, new[] { loss.StartRow, loss.EndRow });
		}

		[Fact]
		public void AnEmptyJobFolderGivesAnEmptyReport()
		{
			string empty = Path.Combine(msDir, "empty");
			Directory.CreateDirectory(empty);

			Host.BuildReport(Doc, Host.Files(empty), false);

			// An empty folder still gives one page, marked as holding no data.
			Assert.False(Assert.Single(Doc.Pages).ContainsData);
		}

		[Fact]
		public void RulesMarkTheFailingFiber()
		{
			Host.BuildReport(Doc, Host.Files(msDir), false);

			OLTS_Table table = Find<OLTS_Table>(Doc.Pages[0]);
			Assert.Equal("Pass", table.BaseRects["1_PF"].Text);
			Assert.Equal("Fail", table.BaseRects["2_PF"].Text);
			// The failing fibre's 1310 A->Z headroom is negative, shown with a leading minus.
			Assert.StartsWith("-", table.BaseRects["2_1310_AZ_Headroom"].Text);
		}

		[Fact]
		public void AnOpmReportAtOneWavelengthShowsEachFibersWorstState()
		{
			// Only 1310 nm measured, while the rules also have 1550 nm limits; fibre 1 passes A->Z and
			// is marginal Z->A (2.8 dB of a 3.0 dB budget with a 0.3 dB margin).
			File.WriteAllText(Path.Combine(Cable, "C1.opm"), "Job=Demo\nEnd1=SiteA\nEnd2=SiteB\nCable=C1\nFiberType=Singlemode\nLength=3000\n" +
				"Date=2026-12-01T10:00:00\nRules=Link-SM:Cabling,TIA-568-SM:Cabling\nOLTS,1,1310,AZ,-11.0,-10.0\nOLTS,1,1310,ZA,-12.8,-10.0\n" +
				"OLTS,2,1310,AZ,-14.5,-10.0\n");

			Host.BuildReport(Doc, Host.Files(msDir), false);

			OLTS_Table table = Find<OLTS_Table>(Doc.Pages[0]);
			// The worse direction decides. Fibre 1 passes A->Z, and its Z->A loss is -12.8 minus
			// -10.0, which is 2.8 dB, within 0.3 dB of the 3.0 dB budget. The result is Marginal.
			Assert.Equal("Marginal", table.BaseRects["1_PF"].Text);
			Assert.Equal("Fail", table.BaseRects["2_PF"].Text);
		}

		[Fact]
		public void PhotosOfAFiberShowEvenWithASecondOrADamagedPhoto()
		{
			string photo = Path.Combine(Cable, "SiteA_SiteB_C1_1_photo.png");
			File.Copy(photo, Path.Combine(Cable, "SiteA_SiteB_C1_1_photo2.png"));
			// The second photo of fibre 1 and the non-image file for fibre 2 must not stop the
			// page from being laid out with data.
			File.WriteAllText(Path.Combine(Cable, "SiteA_SiteB_C1_2_photo.png"), "not a picture");
			Jalvinor.CF.TestData.TreeItem item = new Jalvinor.CF.TestData.TreeItem();
			item.RootFolder = Cable;
			item.Display = Path.GetFileName(photo);
			item.Type = Jalvinor.CF.Settings.ResultsItemType.Image;
			foreach (string f in new[] { "SiteA_SiteB_C1_1_photo.png", "SiteA_SiteB_C1_1_photo2.png", "SiteA_SiteB_C1_2_photo.png" })
				item.Files.Add(new Jalvinor.CF.TestData.FileItem(Path.Combine(Cable, f)));
			// Index 1 highlights the second file, the copied photo.
			item.HighlightedItem = 1;

			Doc.ItemSelected(item);
			Doc.SavePDF(Path.Combine(msDir, "photos.pdf"));

			Assert.Single(Doc.Pages);
			Assert.True(Doc.Pages[0].ContainsData);
		}

		// Builds the report with a fiber template that adds the elements to ResultsFiber.xml's body.
		void BuildWithFiberElements(string elements)
		{
			string fiber = Path.Combine(TRMRegistry.TemplatePath, "ExtraFiber.xml");
			File.WriteAllText(fiber, File.ReadAllText(Path.Combine(TRMRegistry.TemplatePath, "ResultsFiber.xml")).Replace("</Body>", elements + "</Body>"));
			try
			{
				Host.BuildReport(Doc, Host.Files(msDir), false);
				// After the normal build, the templates are swapped for the extra one and the
				// pages are processed again, so Pages[0] is laid out from it.
				Doc.Templates.Clear();
				Doc.LoadTemplates(new[] { "ExtraFiber.xml" }, Document.CulturePath.ProgramCulture);
				Doc.ProcessPages(false, false, false);
			}
			finally
			{
				// The template is removed even if the build throws, so it doesn't stay in the
				// template folder for later tests.
				File.Delete(fiber);
			}
		}

		[Fact]
		public void TwoLoopsOnAPageGiveTheirCopiesInOrderPerWavelength()
		{
			BuildWithFiberElements("<Foreach Section=\"SingleMode\"><Label Text=\"A\" Alignment=\"Left\"/></Foreach>" +
				"<Foreach Section=\"SingleMode\"><Label Text=\"B\" Alignment=\"Left\"/></Foreach>");

			List<string> copies = new List<string>();
			foreach (Element e in Doc.Pages[0].Children)
				if (e.Text == "A" || e.Text == "B")
					copies.Add(e.Text + e.Wavelength);
			// Each loop makes one copy per single-mode wavelength. The second loop's copies follow
			// all of the first loop's copies rather than interleaving with them.
			Assert.Equal(new[] { "A1310S", "A1550S", "B1310S", "B1550S" }, copies.ToArray());
		}

		[Fact]
		public void ALabelCutToItsMaxLengthIsSizedForTheCutText()
		{
			BuildWithFiberElements("<Label Text=\"Fiber under test\" MaxLength=\"12\" Alignment=\"Top\"/><Label Text=\"Fiber under...\" Alignment=\"Top\"/>");

			List<Element> labels = Doc.Pages[0].Children.FindAll(e => e.Text == "Fiber under...");
			Assert.Equal(2, labels.Count);
			// Cutting "Fiber under test" at 12 characters leaves "Fiber under " and, with "...",
			// shows "Fiber under...". The cut label must be exactly as wide as a label given that
			// text outright.
			Assert.Equal(labels[1].Width, labels[0].Width);
		}

		List<string> Cells<T>() where T : BaseTable
		{
			List<string> texts = new List<string>();
			foreach (PageElement page in Doc.Pages)
			{
				T table = Find<T>(page);
				if (table != null)
					foreach (CellItem cell in table.BaseRects.Values)
						texts.Add(cell.Text);
			}
			return texts;
		}

		[Fact]
		public void TraceAndLossTablesShowTheSameLinkLossAndOrl()
		{
			Host.BuildReport(Doc, Host.Files(msDir), false);

			List<string> trace = Cells<OTDRTable>(), loss = Cells<OTDRLossTable>();
			Assert.Contains("1.45", trace);
			Assert.Contains("35.50", trace);
			Assert.Contains("1.45", loss);
			// Link loss reads 1.45 in both tables. ORL has two decimals in the trace table (35.50)
			// and none trailing in the loss table (35.5).
			Assert.Contains("35.5", loss);
		}

		[Fact]
		public void PdfHasTheReportPages()
		{
			Host.BuildReport(Doc, Host.Files(msDir), false);
			string pdf = Path.Combine(msDir, "report.pdf");

			Doc.SavePDF(pdf);

			PdfDocument read = PdfReader.Open(pdf, PdfDocumentOpenMode.Import);
			Assert.Equal(3, read.PageCount);
			// The PDF page width, in points, equals the document's print width.
			Assert.Equal(Doc.PrintBounds.Width, read.Pages[0].Width.Point);
		}

		[Fact]
		public void PrintSendsEveryPageToTheDefaultPrinter()
		{
			Host.BuildReport(Doc, Host.Files(msDir), false);

			Doc.Print(new PrinterSettings());

			// After printing, CurrentPage is the index of the last page, so the print went through
			// every page.
			Assert.Equal(Doc.Pages.Count - 1, Doc.CurrentPage);
		}

		[Fact]
		public void CancelOnProgressStopsAfterTheFirstFiber()
		{
			using (Host.CancelProgress())
				Host.BuildReport(Doc, Host.Files(msDir), true);

			// The progress is cancelled, so only the job page and the first fibre's page are
			// built: two pages.
			Assert.Equal(2, Doc.Pages.Count);
		}

		[Fact]
		public void SelectingATraceShowsItsTracePage()
		{
			string sor = Path.Combine(Cable, "SiteA_SiteB_C1_2_1550.sor");

			Host.SelectFile(Doc, sor);

			Assert.Single(Doc.Pages);
			Assert.Equal(2, Doc.CurrentTraceFiberNumber);
			Assert.Single(Doc.Traces);
			// Selecting a file also records its path as LastPath.
			Assert.Equal(sor, SettingsBase.GetItem("LastPath"));
		}

		[Fact]
		public void ButtonsPageAndZoomThroughTheReport()
		{
			Host.BuildReport(Doc, Host.Files(msDir), false);
			PdfSharp.Forms.PagePreview preview = (PdfSharp.Forms.PagePreview)mCtl.Controls.Find("pagePreview", true)[0];
			int zoom = preview.ZoomPercent;

			((Button)mCtl.Controls.Find("btnNext", true)[0]).PerformClick();
			((Button)mCtl.Controls.Find("btnNext", true)[0]).PerformClick();
			((Button)mCtl.Controls.Find("btnPrev", true)[0]).PerformClick();
			((Button)mCtl.Controls.Find("btnZoomPlus", true)[0]).PerformClick();

			// From page 0, Next, Next, Prev leaves page 1. The one zoom click adds 10 percent.
			Assert.Equal(1, Doc.CurrentPage);
			Assert.Equal(zoom + 10, preview.ZoomPercent);
			using (Bitmap bmp = new Bitmap(preview.Width, preview.Height))
			{
				preview.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
				Rectangle page = preview.VirtualPage;
				int dark = 0;
				// Samples every second column and row inside the drawn page, clipped to the
				// bitmap. More than 50 dark samples show the page was drawn and not left blank.
				for (int x = Math.Max(0, page.Left); x < Math.Min(bmp.Width, page.Right); x += 2)
					for (int y = Math.Max(0, page.Top); y < Math.Min(bmp.Height, page.Bottom); y += 2)
						if (bmp.GetPixel(x, y).GetBrightness() < 0.5f) dark++;
				Assert.True(dark > 50, "page drawn: " + dark);
			}
		}

		[Fact]
		public void PrintUnzoomedSettingUnzoomsATrace()
		{
			Host.SelectFile(Doc, Path.Combine(Cable, "SiteA_SiteB_C1_1_1310.sor"));
			CDrawnTrace trace = Doc.Traces[0].Trace;
			trace.Zoomed = true;
			trace.HZoomFactor = 2;
			// With PrintUnzoomed set, saving the PDF resets the trace's horizontal zoom from 2 to
			// 1.
			SettingsBase.SetItem("PrintUnzoomed", true.ToString());

			Doc.SavePDF(Path.Combine(msDir, "trace.pdf"));

			Assert.Equal(1, trace.HZoomFactor);
		}

		[Fact]
		public void OpeningATraceReadsItsEventsAndLength()
		{
			CDrawnTrace trace = General.OpenFile(Path.Combine(Cable, "SiteA_SiteB_C1_2_1550.sor"));

			Assert.Equal(4, trace.Events.Count);
			// The link length is 3000 m, compared to 0 decimals. Event 1 is the 1.2 dB splice that
			// makes this trace fail.
			Assert.Equal(3000, trace.LinkLength.GetInUnits(Jalvinor.CF.DistanceUnitTypes.Meters), 0);
			Assert.Equal(1.2f, trace.Events[1].Loss, 3);
			Assert.False(trace.IsTracePass);
		}
	}
}
