/*
 * Declares a managed handle to a COM component that builds, saves and prints tape labels. Because
 * of ComImport and the Guid, `new DymoTapeClass()` activates the component registered under that
 * class ID, and no managed code runs. No member has a body. Each extern member is marked
 * InternalCall with the Runtime code type, so the runtime supplies a stub that forwards the call
 * through COM. Strings cross as BSTRs, and the int and bool arguments are passed by value with
 * [In]. Calls made through IDymoTape use the explicit block at the end, which repeats the six
 * properties and the nineteen methods numbered 207-225, but none of the 300-range members.
 */
namespace Dymo
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Coclass for the tape-label document and application. It implements both IDymoTape2 and
    /// IDymoTape. The public members serve calls made through the class and IDymoTape2, while the
    /// explicit IDymoTape members further down bind calls made through IDymoTape separately.
    /// </summary>
    [ComImport()]
    [Guid("4F776706-065B-41CF-915E-73EEBE3A1F39")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DymoTapeClass : IDymoTape2, DymoTape, IDymoTape
    {
        
        #pragma warning disable 0626
        /// <summary>
        /// FileName has only a getter, so the document's name can't be assigned from managed code.
        /// The BStr return marshaling turns the component's BSTR into a managed string.
        /// </summary>
        [DispId(201)]
        public virtual extern string FileName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// LabelOrientation, TextAlignment, LabelLength and BorderMode are plain ints, not enums.
        /// Any int value is passed to the component unchecked on the managed side, and the
        /// component decides what values are valid.
        /// </summary>
        [DispId(202)]
        public virtual extern int LabelOrientation { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [param: In()]
        set; }
        [DispId(203)]
        public virtual extern int TextAlignment { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [param: In()]
        set; }
        [DispId(204)]
        public virtual extern int LabelLength { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [param: In()]
        set; }
        [DispId(205)]
        public virtual extern int BorderMode { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [param: In()]
        set; }
        /// <summary>
        /// SysTray is the only bool property. Like the int properties it has both a getter and a
        /// setter, and each accessor is a separate runtime stub.
        /// </summary>
        [DispId(206)]
        public virtual extern bool SysTray { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [param: In()]
        set; }
        /// <summary>
        /// DispId 207 fixes the dispatch ID used for late-bound calls to this member. IDs 207-225
        /// must stay in step with the type library or late-bound callers reach the wrong member.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(207)]
        public virtual extern bool Open([In()] [MarshalAs(UnmanagedType.BStr)] string FileName);
        /// <summary>
        /// Save takes no file name, unlike SaveAs and Open. Its bool result is whatever the
        /// component reports.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(208)]
        public virtual extern bool Save();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(209)]
        public virtual extern bool SaveAs([In()] [MarshalAs(UnmanagedType.BStr)] string FileName);
        /// <summary>
        /// Copies goes to the component unchanged, so Print(3) sends 3. Zero or negative counts are
        /// not checked here.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(210)]
        public virtual extern bool Print([In()] int Copies);
        /// <summary>
        /// Hide, Show and Quit return void. A failure from them reaches the caller only as an
        /// exception thrown for a failing HRESULT, not as a false result.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(211)]
        public virtual extern void Hide();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(212)]
        public virtual extern void Show();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(213)]
        public virtual extern void Quit();
        /// <summary>
        /// GetPrinters returns all of its data in one BSTR rather than an array. The signature
        /// fixes no separator, so callers must split the text the way the component formats it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(214)]
        public virtual extern string GetPrinters();
        /// <summary>
        /// PrinterName is passed as a BSTR. The bool result is the component's answer, and the name
        /// is not checked against GetPrinters on the managed side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(215)]
        public virtual extern bool SelectPrinter([In()] [MarshalAs(UnmanagedType.BStr)] string PrinterName);
        /// <summary>
        /// FontFormat is a string, not a font object. OutlineEffect and ShadowEffect are separate
        /// bools, so all four combinations can be passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(216)]
        public virtual extern bool AddText([In()] [MarshalAs(UnmanagedType.BStr)] string TextString, [In()] [MarshalAs(UnmanagedType.BStr)] string FontFormat, [In()] bool OutlineEffect, [In()] bool ShadowEffect);
        /// <summary>
        /// Format, Size and TextPosition are bare ints that only the component interprets. Only
        /// Data is marshaled as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(217)]
        public virtual extern bool AddBarcode([In()] [MarshalAs(UnmanagedType.BStr)] string Data, [In()] int Format, [In()] int Size, [In()] int TextPosition);
        /// <summary>
        /// AddPicture takes a path as a BSTR. PasteText and PastePicture below take no arguments
        /// and read their input from the component's side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(218)]
        public virtual extern bool AddPicture([In()] [MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(219)]
        public virtual extern bool PasteText();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(220)]
        public virtual extern bool PastePicture();
        /// <summary>
        /// AddTabStop returns an int, not a bool like the other Add methods. DeleteTabStop takes an
        /// int TabIndex.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(221)]
        public virtual extern int AddTabStop([In()] int Position, [In()] int Style);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(222)]
        public virtual extern bool DeleteTabStop([In()] int TabIndex);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(223)]
        public virtual extern bool New();
        /// <summary>
        /// IsTapeWidthSupported and SetTapeWidth take the same int Width. A width can therefore be
        /// checked with the first call before the second applies it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(224)]
        public virtual extern bool IsTapeWidthSupported([In()] int Width);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(225)]
        public virtual extern bool SetTapeWidth([In()] int Width);
        /// <summary>
        /// DispIds 301-305 form a separate range from 201-225. These five members have no
        /// counterpart in the explicit IDymoTape block below.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(301)]
        public virtual extern bool SmartPasteFromClipboard();
        /// <summary>
        /// SmartPasteFromFile takes a path as a BSTR, while SmartPasteFromClipboard above takes no
        /// input.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(302)]
        public virtual extern bool SmartPasteFromFile([In()] [MarshalAs(UnmanagedType.BStr)] string FileName);
        /// <summary>
        /// URLFileName is marshaled like every other string here, as an [In] BSTR. The managed side
        /// does not check its form.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(303)]
        public virtual extern bool OpenURL([In()] [MarshalAs(UnmanagedType.BStr)] string URLFileName);
        /// <summary>
        /// StartPrintJob and EndPrintJob take no arguments and return void. Their names mark the
        /// start and end of a print job, and any failure shows up only as an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(304)]
        public virtual extern void StartPrintJob();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(305)]
        public virtual extern void EndPrintJob();
        /// <summary>
        /// The explicit IDymoTape block carries no DispId attributes and binds through IDymoTape's
        /// own declarations. Its signatures and marshaling must match those declarations exactly,
        /// or calls through IDymoTape fail.
        /// </summary>
        extern string IDymoTape.FileName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// These four int properties mirror the public ones with DispIds 202-205. They keep the
        /// same get and set pair, each with its own runtime stub.
        /// </summary>
        extern int IDymoTape.LabelOrientation { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [param: In()]
        set; }
        extern int IDymoTape.TextAlignment { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [param: In()]
        set; }
        extern int IDymoTape.LabelLength { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [param: In()]
        set; }
        extern int IDymoTape.BorderMode { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [param: In()]
        set; }
        extern bool IDymoTape.SysTray { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [param: In()]
        set; }
        /// <summary>
        /// Open through IDymoTape takes the same BSTR path as the public Open with DispId 207. The
        /// two are still separate stubs, one for each interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IDymoTape.Open([In()] [MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IDymoTape.Save();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IDymoTape.SaveAs([In()] [MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IDymoTape.Print([In()] int Copies);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern void IDymoTape.Hide();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern void IDymoTape.Show();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern void IDymoTape.Quit();
        /// <summary>
        /// The BStr return marshaling must be repeated on the explicit GetPrinters, because
        /// attributes on the public member do not carry over to this one.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        extern string IDymoTape.GetPrinters();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IDymoTape.SelectPrinter([In()] [MarshalAs(UnmanagedType.BStr)] string PrinterName);
        /// <summary>
        /// AddText repeats the public signature exactly: two BSTRs followed by two [In] bools.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IDymoTape.AddText([In()] [MarshalAs(UnmanagedType.BStr)] string TextString, [In()] [MarshalAs(UnmanagedType.BStr)] string FontFormat, [In()] bool OutlineEffect, [In()] bool ShadowEffect);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IDymoTape.AddBarcode([In()] [MarshalAs(UnmanagedType.BStr)] string Data, [In()] int Format, [In()] int Size, [In()] int TextPosition);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IDymoTape.AddPicture([In()] [MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IDymoTape.PasteText();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IDymoTape.PastePicture();
        /// <summary>
        /// The explicit AddTabStop keeps the int return of the public member, so both paths give
        /// the caller the same result type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern int IDymoTape.AddTabStop([In()] int Position, [In()] int Style);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IDymoTape.DeleteTabStop([In()] int TabIndex);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IDymoTape.New();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IDymoTape.IsTapeWidthSupported([In()] int Width);
        /// <summary>
        /// SetTapeWidth ends the IDymoTape block. The block runs through the counterparts of
        /// DispIds 201-225 and has none for 301-305.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IDymoTape.SetTapeWidth([In()] int Width);
    }
}
