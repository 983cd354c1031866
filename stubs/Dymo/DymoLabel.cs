/*
 * Stand-in for the DYMO Label program, the COM server behind Dymo.DymoAddInClass and Dymo.DymoTapeClass, which
 * can't be had here (no COM, no Windows). A plain class for each of IDymoAddIn5 and IDymoTape2: it opens a label
 * file, takes text, and prints by writing each print job (file, printer, copies, text) as a text file to the folder
 * that stands for its one printer: $DYMO_PRINTER_DIR, else dymo-printer in the temp folder. It has no window and no
 * clipboard.
 */
namespace DymoLabel
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using Dymo;

    /// <summary>
    /// What the label and the tape program share: the open label file, its text, the printer and the print job.
    /// </summary>
    public abstract class DymoProgram
    {
        public const string PrinterName = "DYMO Stand-in Printer";

        protected string m_sFileName = "";
        protected StringBuilder m_sbText = new StringBuilder();
        protected string m_sPrinter = PrinterName;
        protected List<string> m_MRUFiles = new List<string>();
        private StringBuilder m_sbJob;   // the job between StartPrintJob and EndPrintJob, else null

        public string FileName
        {
            get { return m_sFileName; }
        }

        public bool Open(string FileName)
        {
            if (!File.Exists(FileName))
                return false;
            m_sbText = new StringBuilder(File.ReadAllText(FileName));
            m_sFileName = FileName;
            m_MRUFiles.Remove(FileName);
            m_MRUFiles.Insert(0, FileName);
            return true;
        }

        public bool Save()
        {
            if (m_sFileName == "")
                return false;
            File.WriteAllText(m_sFileName, m_sbText.ToString());
            return true;
        }

        public bool SaveAs(string FileName)
        {
            m_sFileName = FileName;
            return Save();
        }

        public bool SelectPrinter(string PrinterName)
        {
            if (PrinterName != DymoProgram.PrinterName)
                return false;
            m_sPrinter = PrinterName;
            return true;
        }

        public bool SmartPasteFromFile(string FileName)
        {
            m_sbText = new StringBuilder(File.ReadAllText(FileName));
            return true;
        }

        public bool SmartPasteFromClipboard()
        {
            // This throws NotSupportedException, where the DYMO Label program pastes the
            // clipboard's contents into the label.
            throw new NotSupportedException("The DYMO stand-in has no clipboard.");
        }

        public bool OpenURL(string URLFileName)
        {
            Uri uri = new Uri(URLFileName);
            return uri.IsFile && Open(uri.LocalPath);
        }

        public void Hide() { }
        public void Show() { }
        public void Quit() { }

        public void StartPrintJob()
        {
            m_sbJob = new StringBuilder();
        }

        public void EndPrintJob()
        {
            if (m_sbJob != null)
                Spool(m_sbJob.ToString());
            m_sbJob = null;
        }

        protected bool PrintLabel(int Copies, string sSettings)
        {
            string sPage = "File: " + m_sFileName + "\nPrinter: " + m_sPrinter + "\nCopies: " + Copies + "\n"
                + sSettings + "\n" + m_sbText + "\n";
            if (m_sbJob != null)
                m_sbJob.Append(sPage);
            else
                Spool(sPage);
            return true;
        }

        private static void Spool(string sJob)
        {
            string sDir = Environment.GetEnvironmentVariable("DYMO_PRINTER_DIR");
            if (string.IsNullOrEmpty(sDir))
                sDir = Path.Combine(Path.GetTempPath(), "dymo-printer");
            Directory.CreateDirectory(sDir);
            int nJob = 1;
            while (File.Exists(Path.Combine(sDir, "job" + nJob + ".txt")))
                nJob++;
            File.WriteAllText(Path.Combine(sDir, "job" + nJob + ".txt"), sJob);
        }
    }

    /// <summary>
    /// The label program, as DymoAddInClass hands it out.
    /// </summary>
    public class DymoLabelProgram : DymoProgram, IDymoAddIn5
    {
        private int m_nTray;

        /// <summary>
        /// bShowDialog is ignored and no print dialog appears; the DYMO Label program shows its
        /// print dialog when it is true.
        /// </summary>
        public bool Print(int Copies, bool bShowDialog)
        {
            return Print2(Copies, bShowDialog, m_nTray);
        }

        public bool Print2(int Copies, bool bShowDlg, int Tray)
        {
            m_nTray = Tray;
            return PrintLabel(Copies, "Tray: " + Tray);
        }

        public int GetCurrentPaperTray()
        {
            return m_nTray;
        }

        public string GetDymoPrinters()
        {
            return PrinterName;
        }

        public string GetCurrentPrinterName()
        {
            return m_sPrinter;
        }

        // the stand-in printer prints from one roll
        public bool IsTwinTurboPrinter(string PrinterName)
        {
            return false;
        }

        public void SysTray(bool State) { }

        public string GetMRULabelFiles()
        {
            return string.Join("|", m_MRUFiles.ToArray());
        }

        public bool Open2(string FileName)
        {
            return Open(FileName);
        }

        public int GetMRULabelFileCount()
        {
            return m_MRUFiles.Count;
        }

        public string GetMRULabelFileName(int Index)
        {
            return m_MRUFiles[Index];
        }

        public bool OpenMRULabelFile(int Index)
        {
            return Open(m_MRUFiles[Index]);
        }

        public bool OpenMRULabelFileByName(string FileName)
        {
            return m_MRUFiles.Contains(FileName) && Open(FileName);
        }

        public bool SmartPasteFromString(string StrBuf)
        {
            m_sbText = new StringBuilder(StrBuf);
            return true;
        }

        public bool OpenStream(object Buffer)
        {
            m_sbText = new StringBuilder(Encoding.UTF8.GetString((byte[])Buffer));
            return true;
        }

        public object SaveStream()
        {
            return Encoding.UTF8.GetBytes(m_sbText.ToString());
        }
    }

    /// <summary>
    /// The tape program, as DymoTapeClass hands it out.
    /// </summary>
    public class DymoTapeProgram : DymoProgram, IDymoTape2
    {
        private static readonly int[] s_TapeWidths = { 6, 9, 12, 19, 24 };   // mm, the tapes the stand-in printer takes
        private int m_nTapeWidth = 12;
        private List<int> m_TabStops = new List<int>();

        public int LabelOrientation { get; set; }
        public int TextAlignment { get; set; }
        public int LabelLength { get; set; }
        public int BorderMode { get; set; }
        public bool SysTray { get; set; }

        public bool Print(int Copies)
        {
            return PrintLabel(Copies, "Tape width: " + m_nTapeWidth);
        }

        public string GetPrinters()
        {
            return PrinterName;
        }

        /// <summary>
        /// FontFormat and both effects are ignored and the text is only appended as a plain line,
        /// where the DYMO tape program lays it out in the given font.
        /// </summary>
        public bool AddText(string TextString, string FontFormat, bool OutlineEffect, bool ShadowEffect)
        {
            return AddLine(TextString);
        }

        public bool AddBarcode(string Data, int Format, int Size, int TextPosition)
        {
            return AddLine("Barcode: " + Data);
        }

        public bool AddPicture(string FileName)
        {
            return AddLine("Picture: " + FileName);
        }

        private bool AddLine(string sLine)
        {
            if (m_sbText.Length > 0)
                m_sbText.Append('\n');
            m_sbText.Append(sLine);
            return true;
        }

        public bool PasteText()
        {
            return SmartPasteFromClipboard();
        }

        public bool PastePicture()
        {
            return SmartPasteFromClipboard();
        }

        public int AddTabStop(int Position, int Style)
        {
            m_TabStops.Add(Position);
            return m_TabStops.Count - 1;
        }

        public bool DeleteTabStop(int TabIndex)
        {
            if (TabIndex < 0 || TabIndex >= m_TabStops.Count)
                return false;
            m_TabStops.RemoveAt(TabIndex);
            return true;
        }

        public bool New()
        {
            m_sFileName = "";
            m_sbText = new StringBuilder();
            m_TabStops.Clear();
            return true;
        }

        public bool IsTapeWidthSupported(int Width)
        {
            return Array.IndexOf(s_TapeWidths, Width) >= 0;
        }

        public bool SetTapeWidth(int Width)
        {
            if (!IsTapeWidthSupported(Width))
                return false;
            m_nTapeWidth = Width;
            return true;
        }
    }
}
