// Example host for TRMPreviewCtl: makes a small job folder, then previews, builds, exports, prints and opens it.
//   TRMPreviewExample.exe sample DIR          write a job folder (two fibres, .sor traces, an OPM report, an image)
//   TRMPreviewExample.exe show DIR            show the control with the job's report (page and zoom by hand)
//   TRMPreviewExample.exe item FILE OUT.pdf   preview one tree selection (one file) and save it as PDF
//   TRMPreviewExample.exe report DIR OUT.pdf  build the full report and save it as PDF
//   TRMPreviewExample.exe cancel DIR          build the full report and press Cancel on its progress window
//   TRMPreviewExample.exe print DIR           build the full report and print it on the default printer
//   TRMPreviewExample.exe open FILE.sor       open a trace and list its events
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using Jalvinor.CF;
using Jalvinor.CF.IO.OTDR.SOR;
using Jalvinor.CF.OTDR.Logic;
using Jalvinor.CF.Settings;
using Jalvinor.CF.TestData;
using Jalvinor.TRM.AppSettings;
using Jalvinor.TRM.TRMPreview;
using Jalvinor.Windows.Otdr;

public static class Host
{
	public static readonly string[] Templates = { "ResultsJob.xml", "ResultsFiber.xml" };

	/// <summary>The host's part: the control, its template folder and settings.</summary>
	public static TRMPreviewCtl CreateControl()
	{
		string dir = AppDomain.CurrentDomain.BaseDirectory;
		SettingsBase.FileName = Path.Combine(Path.GetTempPath(), "TRMPreviewExample", "Settings.xml");
		TRMRegistry.TemplatePath = Path.Combine(dir, "Templates");
		TRMRegistry.DistanceUnits = DistanceUnitTypes.Meters;
		TRMPreviewCtl ctl = new TRMPreviewCtl();
		ctl.ButtonStyle = TRMPreviewCtl.eButtonStyles.NextPrev | TRMPreviewCtl.eButtonStyles.Goto;
		ctl.AllowZoom = true;
		ctl.Document.SetUserValue("Company", "Example Fibre Ltd");
		return ctl;
	}

	public static List<FileItem> Files(string dir)
	{
		List<FileItem> files = new List<FileItem>();
		foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
			files.Add(new FileItem(f));
		files.Sort((a, b) => string.CompareOrdinal(a.FileName, b.FileName));
		return files;
	}

	/// <summary>Counts, jobs, templates and pages for the files, as a host builds a full report.</summary>
	public static void BuildReport(Document doc, List<FileItem> files, bool showProgress)
	{
		Dictionary<ResultsItemType, List<string>> selected = new Dictionary<ResultsItemType, List<string>>();
		foreach (FileItem fi in files)
		{
			if (!selected.ContainsKey(fi.Type)) selected.Add(fi.Type, new List<string>());
			selected[fi.Type].Add(fi.FileName);
		}
		doc.GetCounts(files, selected, new Dictionary<ResultsItemType, List<string>>(selected));
		doc.LoadJobs(files);
		doc.Templates.Clear();
		doc.LoadTemplates(Templates, Document.CulturePath.ProgramCulture);
		doc.ProcessPages(false, false, showProgress);
	}

	/// <summary>Previews one file as a host does when it is selected in its tree.</summary>
	public static void SelectFile(Document doc, string file)
	{
		TreeItem item = new TreeItem();
		item.RootFolder = Path.GetDirectoryName(file);
		item.Display = Path.GetFileName(file);
		item.Files.Add(new FileItem(file));
		item.Type = item.Files[0].Type;
		item.HighlightedItem = 1;
		doc.ItemSelected(item);
	}

	/// <summary>Presses Cancel on the progress window as soon as it shows.</summary>
	public static Timer CancelProgress()
	{
		Timer timer = new Timer();
		timer.Interval = 1;
		timer.Tick += delegate
		{
			foreach (Form f in Application.OpenForms)
				if (f is PageProgress)
					((Button)f.Controls.Find("btnCancel", true)[0]).PerformClick();
		};
		timer.Start();
		return timer;
	}

	/// <summary>A job folder Demo.job/SiteA_SiteB.rte/C1.cbl: fibre 1 passes, fibre 2 has a 1.2 dB event and too much loss.</summary>
	public static void WriteSample(string dir)
	{
		string cable = Path.Combine(dir, "Demo.job", "SiteA_SiteB.rte", "C1.cbl");
		Directory.CreateDirectory(cable);
		for (int fiber = 1; fiber <= 2; fiber++)
			foreach (int wl in new[] { 1310, 1550 })
				WriteTrace(Path.Combine(cable, string.Format("SiteA_SiteB_C1_{0}_{1}.sor", fiber, wl)), fiber, wl, fiber == 2 ? 1.2f : 0.1f);
		File.WriteAllText(Path.Combine(cable, "C1.opm"), "Job=Demo\nEnd1=SiteA\nEnd2=SiteB\nCable=C1\nFiberType=Singlemode\nLength=3000\n" +
			"Date=2026-12-01T10:00:00\nRules=Link-SM:Cabling,TIA-568-SM:Cabling\nOLTS,1,1310,AZ,-11.2,-10.0\nOLTS,1,1550,AZ,-10.9,-10.0\n" +
			"OLTS,2,1310,AZ,-14.5,-10.0\nOLTS,2,1550,AZ,-14.1,-10.0\n");
		using (Bitmap bmp = new Bitmap(64, 48))
		{
			using (Graphics g = Graphics.FromImage(bmp)) g.Clear(Color.SteelBlue);
			bmp.Save(Path.Combine(cable, "SiteA_SiteB_C1_1_photo.png"));
		}
	}

	/// <summary>A 4 km trace at 1 m per point: start, a splice at 1 km, a connector at 2 km, the end at 3 km.</summary>
	static void WriteTrace(string file, int fiber, int wl, float spliceLoss)
	{
		CTrace t = new CTrace();
		t.CableID = "C1";
		t.FiberID = fiber.ToString();
		t.Wavelength = wl;
		t.OTDRLocation = "SiteA";
		t.TerminatingLocation = "SiteB";
		t.TimeStamp = new DateTime(2026, 12, 1, 10, 0, 0);
		t.PulseWidth = 100;
		t.NumberOfAverages = 1000;
		t.LossThreshold = 0.5f;
		double perMeter = t.IOR / 0.299792458 * 10;  // 100 ps units per metre
		t.DataSpacing = (int)Math.Round(perMeter * 10000);
		t.AcquisitionRange = (int)(perMeter * 4000);
		float atten = wl == 1310 ? 0.35f : 0.2f;
		float[] at = { 0, 1000, 2000, 3000 }, loss = { 0, spliceLoss, 0.3f, 0 };
		string[] code = { "1F9999", "0F9999", "1F9999", "1E9999" }, comment = { "Link Start", "", "", "Link End" };
		for (int i = 0; i < at.Length; i++)
			t.AddEvent(new CEvent { Time = (int)(at[i] * perMeter), Loss = loss[i], Reflectance = code[i][0] == '1' ? -45 : 0, LeadinLoss = atten, Code = code[i], Comment = comment[i] });
		int[] points = new int[4000];
		for (int i = 0; i < points.Length; i++)
			points[i] = i >= 3000 ? 25000 : (int)((i * atten / 1000 + (i >= 1000 ? spliceLoss : 0) + (i >= 2000 ? 0.3f : 0)) * 1000);
		t.DataPoints = points;
		t.LinkLoss = (int)((3 * atten + spliceLoss + 0.3f) * 1000);
		t.LinkORL = -35500;
		t.Markers = new[] { 0, t.Events[3].Time };
		using (Stream s = File.Create(file)) new SORFormatProvider().Save(t, s, false);
	}
}

static class Program
{
	[STAThread]
	static int Main(string[] args)
	{
		string cmd = args.Length > 0 ? args[0] : "";
		if (cmd == "sample") { Host.WriteSample(args[1]); return 0; }
		if (cmd == "open")
		{
			CDrawnTrace trace = General.OpenFile(args[1]);
			Console.WriteLine("{0} nm, fibre {1}, length {2}, loss {3:0.00} dB, {4}", trace.Wavelength, trace.FiberNumber,
				trace.LinkLength.ToString("0.0", true), trace.LinkLoss / 1000.0, trace.IsTracePass ? "pass" : "fail");
			foreach (CEvent e in trace.Events)
				Console.WriteLine("  {0,10} {1,6:0.00} dB  {2}", e.Location.ToString("0.0", true), e.Loss, e.Type);
			return 0;
		}
		if (args.Length < 2)
		{
			Console.Error.WriteLine("usage: TRMPreviewExample sample|show|item|report|cancel|print|open PATH [OUT.pdf]");
			return 2;
		}
		Form form = new Form();
		form.Size = new Size(500, 700);
		TRMPreviewCtl ctl = Host.CreateControl();
		ctl.Dock = DockStyle.Fill;
		form.Controls.Add(ctl);
		form.Show();
		Document doc = ctl.Document;
		switch (cmd)
		{
			case "item":
				Host.SelectFile(doc, Path.GetFullPath(args[1]));
				break;
			case "cancel":
				using (Host.CancelProgress()) Host.BuildReport(doc, Host.Files(args[1]), true);
				break;
			default:
				Host.BuildReport(doc, Host.Files(args[1]), false);
				break;
		}
		Console.WriteLine("{0} pages", doc.Pages.Count);
		if (args.Length > 2)
			doc.SavePDF(args[2]);
		if (cmd == "print")
			doc.Print(new PrinterSettings());
		if (cmd == "show")
		{
			form.Hide();
			doc.CurrentPage = 0;
			Application.Run(form);
		}
		return 0;
	}
}
