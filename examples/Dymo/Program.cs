namespace DymoExample
{
    using System;
    using System.IO;
    using Dymo;
    using DymoLabel;

    /// <summary>
    /// The host's part: print two copies of a label through IDymoAddIn5 and of a tape label through IDymoTape2.
    /// On Windows the objects are new DymoAddInClass() and new DymoTapeClass(); under Mono there is no COM, so
    /// the stand-ins of the DYMO Label program take their place.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            string sLabel = Path.Combine(Path.GetTempPath(), "example.label");
            File.WriteAllText(sLabel, "Patient: Jane Doe");

            IDymoAddIn5 addIn = new DymoLabelProgram();
            if (!addIn.Open(sLabel))
                return Fail("label: open " + sLabel);
            addIn.SmartPasteFromString("Patient: Jane Doe\nVisit: 2024-03-01");
            string sPrinter = addIn.GetDymoPrinters().Split('|')[0];
            if (!addIn.SelectPrinter(sPrinter) || !addIn.Print(2, false))
                return Fail("label: print on " + sPrinter);
            Console.WriteLine("Label " + addIn.FileName + ": 2 copies on " + addIn.GetCurrentPrinterName());

            IDymoTape2 tape = new DymoTapeProgram();
            if (!tape.Open(sLabel))
                return Fail("tape: open " + sLabel);
            tape.AddText("Room 3", "Arial,10", false, false);
            sPrinter = tape.GetPrinters().Split('|')[0];
            if (!tape.SelectPrinter(sPrinter) || !tape.Print(2))
                return Fail("tape: print on " + sPrinter);
            Console.WriteLine("Tape label " + tape.FileName + ": 2 copies on " + sPrinter);
            return 0;
        }

        static int Fail(string sWhat)
        {
            Console.Error.WriteLine("failed: " + sWhat);
            return 1;
        }
    }
}
