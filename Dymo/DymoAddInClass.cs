/*
 * Binds managed code to an external COM class, so none of the calls here run in a C# body.
 * Creating an instance with new makes the runtime create the COM object whose class identifier is
 * in the Guid attribute. The runtime then forwards each extern member marked InternalCall to that
 * object. The public virtual members carry dispatch identifiers and serve callers holding the
 * class type. The explicit blocks route calls made through IDymoAddIn, IDymoAddIn2, IDymoAddIn3
 * and IDymoAddIn4 references to the same object, with strings crossing as BSTR and objects as
 * VARIANT.
 */
namespace Dymo
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport marks the class as implemented outside managed code, so no member may have a body.
    /// ClassInterfaceType.None stops the runtime from building an extra class interface, leaving
    /// only the listed ones. Changing the Guid points the class at a different COM object, and new
    /// throws a COMException if no class is registered under it.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), Guid("09DAFAE2-8EB0-11D2-8E5D-00A02415E90F")]
    public class DymoAddInClass : IDymoAddIn5, DymoAddIn, IDymoAddIn, IDymoAddIn2, IDymoAddIn3, IDymoAddIn4
    {
        /// <summary>
        /// FileName is passed as a BSTR and the result is whatever flag the COM object reports;
        /// nothing here checks the path or null. A failing HRESULT surfaces as an exception rather
        /// than as false, because the method is not marked PreserveSig.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern bool Open([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern bool Save();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern bool SaveAs([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        /// <summary>
        /// Copies and bShowDialog pass through unchanged, so any limit on the copy count, such as
        /// rejecting zero or a negative number, is left to the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern bool Print([In] int Copies, [In] bool bShowDialog);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern void Hide();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern void Show();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern void SysTray([In] bool State);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern void Quit();
        /// <summary>
        /// FileName declares only a getter, so managed code cannot assign it, and each read
        /// converts the returned BSTR into a new managed string.
        /// </summary>
        [DispId(9)]
        public virtual extern string FileName
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        public virtual extern bool SelectPrinter([In, MarshalAs(UnmanagedType.BStr)] string Printer);
        /// <summary>
        /// The whole result arrives as one BSTR, and nothing here splits it into separate printer
        /// names, so any parsing falls to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetDymoPrinters();
        /// <summary>
        /// Dispatch identifiers sit in separate ranges: 1 to 11, 201, 202, 203 and 206, 301 to 306,
        /// 401 to 402, and 601 to 606. IDispatch-based callers pick members by these numbers rather
        /// than by name, so they must match the ones the COM object assigns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(301)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetMRULabelFiles();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(302)]
        public virtual extern bool Open2([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        /// <summary>
        /// The count and GetMRULabelFileName together let a caller walk the list by index. The COM
        /// object decides whether Index starts at zero or one, and the managed side does no range
        /// check on Index here or in OpenMRULabelFile.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(303)]
        public virtual extern int GetMRULabelFileCount();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(304)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetMRULabelFileName([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(305)]
        public virtual extern bool OpenMRULabelFile([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(306)]
        public virtual extern bool OpenMRULabelFileByName([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        /// <summary>
        /// Tray has the same int type that GetCurrentPaperTray returns, so a value read there can
        /// be passed back here; what each number means is defined by the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(401)]
        public virtual extern bool Print2([In] int Copies, [In] bool bShowDlg, [In] int Tray);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(402)]
        public virtual extern int GetCurrentPaperTray();
        /// <summary>
        /// StartPrintJob and EndPrintJob take and return nothing, so any state they open or close
        /// lives in the COM object. The managed class tracks no pairing and will not call
        /// EndPrintJob if an exception interrupts the caller in between.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(201)]
        public virtual extern void StartPrintJob();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(202)]
        public virtual extern void EndPrintJob();
        /// <summary>
        /// The printer is named by the argument rather than read from current state, so it need not
        /// be the one chosen with SelectPrinter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(203)]
        public virtual extern bool IsTwinTurboPrinter([In, MarshalAs(UnmanagedType.BStr)] string PrinterName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(206)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetCurrentPrinterName();
        /// <summary>
        /// The 601 to 606 members appear only as public members, with no explicit block, so if
        /// IDymoAddIn5 declares them, these public methods are what implement it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(601)]
        public virtual extern bool SmartPasteFromClipboard();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(602)]
        public virtual extern bool SmartPasteFromFile([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(603)]
        public virtual extern bool SmartPasteFromString([In, MarshalAs(UnmanagedType.BStr)] string StrBuf);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(604)]
        public virtual extern bool OpenURL([In, MarshalAs(UnmanagedType.BStr)] string URLFileName);
        /// <summary>
        /// Buffer is typed as object and marshaled as a VARIANT, so the runtime converts the
        /// managed value passed, such as an array or a string, into the matching VARIANT type.
        /// Which contents the COM object accepts is not checked here.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(605)]
        public virtual extern bool OpenStream([In, MarshalAs(UnmanagedType.Struct)] object Buffer);
        /// <summary>
        /// The returned VARIANT comes back as a plain object that callers must cast themselves; its
        /// type matches the parameter of OpenStream.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(606)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object SaveStream();

        /// <summary>
        /// This block is reached only through a reference typed as IDymoAddIn. Its members carry no
        /// DispId and must match that interface's signatures exactly, or the class stops compiling.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn.Open([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn.Save();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn.SaveAs([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn.Print([In] int Copies, [In] bool bShowDialog);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDymoAddIn.Hide();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDymoAddIn.Show();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDymoAddIn.SysTray([In] bool State);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDymoAddIn.Quit();
        /// <summary>
        /// As on the public FileName, the InternalCall and MarshalAs attributes sit on the getter,
        /// so reads through an IDymoAddIn reference marshal the same BSTR.
        /// </summary>
        extern string IDymoAddIn.FileName
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn.SelectPrinter([In, MarshalAs(UnmanagedType.BStr)] string Printer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        extern string IDymoAddIn.GetDymoPrinters();

        /// <summary>
        /// The IDymoAddIn2 block repeats all eleven IDymoAddIn members and adds six list members,
        /// so a caller holding only an IDymoAddIn2 reference still reaches Open, Print and the
        /// rest.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn2.Open([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn2.Save();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn2.SaveAs([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn2.Print([In] int Copies, [In] bool bShowDialog);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDymoAddIn2.Hide();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDymoAddIn2.Show();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDymoAddIn2.SysTray([In] bool State);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDymoAddIn2.Quit();
        extern string IDymoAddIn2.FileName
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn2.SelectPrinter([In, MarshalAs(UnmanagedType.BStr)] string Printer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        extern string IDymoAddIn2.GetDymoPrinters();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        extern string IDymoAddIn2.GetMRULabelFiles();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn2.Open2([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern int IDymoAddIn2.GetMRULabelFileCount();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        extern string IDymoAddIn2.GetMRULabelFileName([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn2.OpenMRULabelFile([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn2.OpenMRULabelFileByName([In, MarshalAs(UnmanagedType.BStr)] string FileName);

        /// <summary>
        /// IDymoAddIn3 repeats the seventeen IDymoAddIn2 members and adds Print2 and
        /// GetCurrentPaperTray, nineteen in all. Each needs its own explicit extern, because one C#
        /// explicit implementation cannot serve two interfaces.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn3.Open([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn3.Save();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn3.SaveAs([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn3.Print([In] int Copies, [In] bool bShowDialog);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDymoAddIn3.Hide();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDymoAddIn3.Show();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDymoAddIn3.SysTray([In] bool State);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDymoAddIn3.Quit();
        extern string IDymoAddIn3.FileName
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn3.SelectPrinter([In, MarshalAs(UnmanagedType.BStr)] string Printer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        extern string IDymoAddIn3.GetDymoPrinters();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        extern string IDymoAddIn3.GetMRULabelFiles();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn3.Open2([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern int IDymoAddIn3.GetMRULabelFileCount();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        extern string IDymoAddIn3.GetMRULabelFileName([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn3.OpenMRULabelFile([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn3.OpenMRULabelFileByName([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn3.Print2([In] int Copies, [In] bool bShowDlg, [In] int Tray);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern int IDymoAddIn3.GetCurrentPaperTray();

        /// <summary>
        /// IDymoAddIn4 carries the nineteen IDymoAddIn3 members plus four more. DymoAddIn inherits
        /// it and declares nothing, so a DymoAddIn reference reaches the COM object through these
        /// explicit members.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn4.Open([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn4.Save();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn4.SaveAs([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn4.Print([In] int Copies, [In] bool bShowDialog);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDymoAddIn4.Hide();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDymoAddIn4.Show();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDymoAddIn4.SysTray([In] bool State);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDymoAddIn4.Quit();
        extern string IDymoAddIn4.FileName
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn4.SelectPrinter([In, MarshalAs(UnmanagedType.BStr)] string Printer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        extern string IDymoAddIn4.GetDymoPrinters();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        extern string IDymoAddIn4.GetMRULabelFiles();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn4.Open2([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern int IDymoAddIn4.GetMRULabelFileCount();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        extern string IDymoAddIn4.GetMRULabelFileName([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn4.OpenMRULabelFile([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn4.OpenMRULabelFileByName([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn4.Print2([In] int Copies, [In] bool bShowDlg, [In] int Tray);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern int IDymoAddIn4.GetCurrentPaperTray();
        /// <summary>
        /// StartPrintJob and EndPrintJob appear here and among the public members but not in the
        /// IDymoAddIn3 block, so code holding only an IDymoAddIn3 reference cannot reach them
        /// without a cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDymoAddIn4.StartPrintJob();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IDymoAddIn4.EndPrintJob();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IDymoAddIn4.IsTwinTurboPrinter([In, MarshalAs(UnmanagedType.BStr)] string PrinterName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        extern string IDymoAddIn4.GetCurrentPrinterName();
    }
}
