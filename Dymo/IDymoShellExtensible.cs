/*
 * Declares the COM contract of an extension component that works with a DymoShell. The component
 * is started and stopped with the shell and a size. It then receives file open and save requests
 * and dialog filter and default name queries. It also receives edit, print, zoom and font
 * commands, preview dialog events, toolbar tool and sidebar clicks, preference settings, and undo,
 * redo and focus queries. No member has a body: each call crosses the COM boundary through runtime
 * interop, with strings passed as BSTRs and int used for flags, handles and counts. Because the
 * interface is dual, late-bound callers find a member by its DispId while early-bound callers use
 * its vtable slot, and the two orders differ.
 */
namespace Dymo
{
    /// <summary>
    /// ComImport with this Guid makes the runtime treat the type as the existing COM interface with
    /// that IID, so the GUID must stay as it is or casting a COM object to this interface fails.
    /// FDual marks it as exposed both through IDispatch and through a vtable. No method sets
    /// PreserveSig, so a failing HRESULT from the component surfaces as an exception, and each
    /// non-void return type stands for the hidden retval parameter.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("01D0E518-DB81-4C93-BC72-340571D771B5")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDual)]
    public interface IDymoShellExtensible
    {

        /// <summary>
        /// Vtable slots follow declaration order, not DispId order, so OnStart (202) and OnStop
        /// (203) sit ahead of SetSize (201). Moving or inserting a member shifts every later slot
        /// and misroutes early-bound calls. Shell goes across as an interface pointer. cx and cy
        /// are In/Out, so the callee reads the values passed and can write new ones that the caller
        /// sees after the call.
        /// </summary>
        [System.Runtime.InteropServices.DispId(202)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnStart([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] DymoShell Shell, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref int cx, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref int cy);

        /// <summary>
        /// Takes the shell interface only as input; nothing comes back to the caller.
        /// </summary>
        [System.Runtime.InteropServices.DispId(203)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnStop([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] DymoShell Shell);

        /// <summary>
        /// Same In/Out contract as the size in OnStart: a caller passing cx = 300 reads back
        /// another value if the callee writes one, and still reads 300 if it does not.
        /// </summary>
        [System.Runtime.InteropServices.DispId(201)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetSize([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref int cx, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref int cy);

        [System.Runtime.InteropServices.DispId(204)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnNew();

        /// <summary>
        /// FileName and NoPrompt are in-only, while LabelName is out-only. The callee allocates
        /// that BSTR, and the marshaler turns it into a string and frees the native copy.
        /// </summary>
        [System.Runtime.InteropServices.DispId(205)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int OnOpen([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string LabelName, [System.Runtime.InteropServices.In()] int NoPrompt);

        /// <summary>
        /// Returned BSTRs become managed strings during marshaling, so the caller holds no native
        /// string memory afterwards.
        /// </summary>
        [System.Runtime.InteropServices.DispId(206)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetDefaultDirectory();

        [System.Runtime.InteropServices.DispId(207)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetDefaultFileName();

        /// <summary>
        /// Two strings come back from one call: the filter as the return value and DefaultExt
        /// through the out parameter.
        /// </summary>
        [System.Runtime.InteropServices.DispId(208)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetOpenFilter([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string DefaultExt);

        /// <summary>
        /// Same shape as GetOpenFilter but a separate call, so open and save dialogs can be given
        /// different filters and extensions.
        /// </summary>
        [System.Runtime.InteropServices.DispId(209)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetSaveFilter([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string DefaultExt);

        /// <summary>
        /// Both arguments are in-only, and the int result is the call's retval.
        /// </summary>
        [System.Runtime.InteropServices.DispId(210)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int OnSave([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName, [System.Runtime.InteropServices.In()] int SaveOption);

        [System.Runtime.InteropServices.DispId(211)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int IsLabelModified();

        /// <summary>
        /// All seven arguments travel in only, so the callee cannot change them for the caller.
        /// cfMask and the color in SetViewBackground are the only unsigned values in the interface.
        /// </summary>
        [System.Runtime.InteropServices.DispId(212)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnFontChange([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string FontName, [System.Runtime.InteropServices.In()] int FontSize, [System.Runtime.InteropServices.In()] int FontStyle, [System.Runtime.InteropServices.In()] int FontType, [System.Runtime.InteropServices.In()] int FontColor, [System.Runtime.InteropServices.In()] uint cfMask, [System.Runtime.InteropServices.In()] int Charset);

        /// <summary>
        /// ComAliasName records that this parameter is the standard OLE_COLOR type; at the interop
        /// level it is a plain 32-bit unsigned value.
        /// </summary>
        [System.Runtime.InteropServices.DispId(213)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] 
        void SetViewBackground([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.ComAliasName("StdType.OLE_COLOR")] uint RGBColor);

        /// <summary>
        /// Zoom is passed by value, and the call has no result.
        /// </summary>
        [System.Runtime.InteropServices.DispId(214)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnZoom([System.Runtime.InteropServices.In()] int Zoom);

        [System.Runtime.InteropServices.DispId(215)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetFocus();

        /// <summary>
        /// GetFocusHandle (217) is declared before BeforePreviewDlg (216), so here too the
        /// declaration order, not the DispId order, is what early-bound callers depend on.
        /// </summary>
        [System.Runtime.InteropServices.DispId(217)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetFocusHandle();

        [System.Runtime.InteropServices.DispId(216)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void BeforePreviewDlg();

        /// <summary>
        /// IsOK is an int, as the interface uses int rather than bool for its flags everywhere
        /// except OnOpenURL.
        /// </summary>
        [System.Runtime.InteropServices.DispId(218)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AfterPreviewDlg([System.Runtime.InteropServices.In()] int IsOK);

        [System.Runtime.InteropServices.DispId(219)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnPreviewDlgSelChange([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);

        [System.Runtime.InteropServices.DispId(220)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int OnPreviewDlgPaint([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName, [System.Runtime.InteropServices.In()] int DCHandle);

        [System.Runtime.InteropServices.DispId(221)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetFriendlyComponentName();

        /// <summary>
        /// Selected carries both the Out attribute and the C# out modifier, so nothing is passed in
        /// for it and its value comes only from the callee; the other four arguments are in-only.
        /// </summary>
        [System.Runtime.InteropServices.DispId(222)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int OnEnumPrinter([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string DriverName, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string PrinterName, [System.Runtime.InteropServices.Out()] out int Selected, [System.Runtime.InteropServices.In()] int Category, [System.Runtime.InteropServices.In()] int Attributes);

        [System.Runtime.InteropServices.DispId(223)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnEditMenuClick();

        [System.Runtime.InteropServices.DispId(224)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnEditCut();

        /// <summary>
        /// OnEditPaste is the only edit command here that takes an argument.
        /// </summary>
        [System.Runtime.InteropServices.DispId(225)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnEditPaste([System.Runtime.InteropServices.In()] int PrintCopies);

        [System.Runtime.InteropServices.DispId(226)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnEditCopy();

        [System.Runtime.InteropServices.DispId(227)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnEditDelete();

        [System.Runtime.InteropServices.DispId(228)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnEditSelectAll();

        /// <summary>
        /// Copies is passed in, and the int result comes back as the retval.
        /// </summary>
        [System.Runtime.InteropServices.DispId(229)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int OnPrint([System.Runtime.InteropServices.In()] int Copies);

        /// <summary>
        /// Value, CurrentRec and TotalRec are all in-only, and the int return is the retval.
        /// </summary>
        [System.Runtime.InteropServices.DispId(230)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int OnSmartPaste([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Value, [System.Runtime.InteropServices.In()] int CurrentRec, [System.Runtime.InteropServices.In()] int TotalRec);

        /// <summary>
        /// Enum parameters such as EnumDymoMeasurementUnit cross COM as their underlying integer
        /// value, so the enum's numbers must match the ones the component expects.
        /// </summary>
        [System.Runtime.InteropServices.DispId(231)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetMeasurementUnit([System.Runtime.InteropServices.In()] EnumDymoMeasurementUnit Value);

        /// <summary>
        /// SetPrefOptLong and SetPrefOptBSTR share the EnumDymoPrefOpt key and differ only in the
        /// value type: a 32-bit integer here and a BSTR in the next method. The signatures do not
        /// enforce which setter fits a given key.
        /// </summary>
        [System.Runtime.InteropServices.DispId(232)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetPrefOptLong([System.Runtime.InteropServices.In()] EnumDymoPrefOpt PrefOpt, [System.Runtime.InteropServices.In()] int Value);

        [System.Runtime.InteropServices.DispId(233)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetPrefOptBSTR([System.Runtime.InteropServices.In()] EnumDymoPrefOpt PrefOpt, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Value);

        /// <summary>
        /// Horizontal and vertical alignment arrive through separate calls, each with its own enum
        /// type.
        /// </summary>
        [System.Runtime.InteropServices.DispId(234)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnSetTextHorzAlignment([System.Runtime.InteropServices.In()] EnumDymoTextHorzAlignment Value);

        [System.Runtime.InteropServices.DispId(235)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnSetTextVertAlignment([System.Runtime.InteropServices.In()] EnumDymoTextVertAlignment Value);

        /// <summary>
        /// The six sidebar handlers take no arguments, and each returns an int as its retval.
        /// </summary>
        [System.Runtime.InteropServices.DispId(236)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int OnSidebarAddrBookClick();

        [System.Runtime.InteropServices.DispId(237)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int OnSidebarDesignClick();

        [System.Runtime.InteropServices.DispId(238)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int OnSidebarHelpClick();

        [System.Runtime.InteropServices.DispId(239)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int OnSidebarUserGuideClick();

        [System.Runtime.InteropServices.DispId(240)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int OnSidebarDymoWebsiteClick();

        [System.Runtime.InteropServices.DispId(241)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int OnSidebarBuyLabelsClick();

        /// <summary>
        /// AddrStr, passed in as a BSTR, is the only data that comes with an address book
        /// selection.
        /// </summary>
        [System.Runtime.InteropServices.DispId(242)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnAddrBookEntrySelect([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string AddrStr);

        /// <summary>
        /// The ten tool handlers are argument-free notifications with no result.
        /// </summary>
        [System.Runtime.InteropServices.DispId(243)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnTextToolClick();

        [System.Runtime.InteropServices.DispId(244)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnAddrToolClick();

        [System.Runtime.InteropServices.DispId(245)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnGraphicToolClick();

        [System.Runtime.InteropServices.DispId(246)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnRectToolClick();

        [System.Runtime.InteropServices.DispId(247)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnHLineToolClick();

        [System.Runtime.InteropServices.DispId(248)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnVLineToolClick();

        [System.Runtime.InteropServices.DispId(249)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnBarcodeToolClick();

        [System.Runtime.InteropServices.DispId(250)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnCounterToolClick();

        [System.Runtime.InteropServices.DispId(251)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnDateTimeToolClick();

        [System.Runtime.InteropServices.DispId(252)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnCircularTextToolClick();

        /// <summary>
        /// ParentHWnd carries a window handle as a 32-bit int.
        /// </summary>
        [System.Runtime.InteropServices.DispId(253)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ShowPreferencesTab([System.Runtime.InteropServices.In()] int ParentHWnd);

        [System.Runtime.InteropServices.DispId(254)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnEditUndo();

        [System.Runtime.InteropServices.DispId(255)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnEditRedo();

        /// <summary>
        /// CanUndo and CanRedo return int flags as their retval rather than bool.
        /// </summary>
        [System.Runtime.InteropServices.DispId(256)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int CanUndo();

        [System.Runtime.InteropServices.DispId(257)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int CanRedo();

        /// <summary>
        /// IsCancel is the only data passed when the preferences tab is closed.
        /// </summary>
        [System.Runtime.InteropServices.DispId(258)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ClosePreferencesTab([System.Runtime.InteropServices.In()] int IsCancel);

        /// <summary>
        /// Only the printer name is passed, whereas OnEnumPrinter also gets the driver name,
        /// category and attributes.
        /// </summary>
        [System.Runtime.InteropServices.DispId(259)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int OnSelectPrinter([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string PrinterName);

        /// <summary>
        /// EnableSmartPaste and EnablePasteButton take nothing and return an int.
        /// </summary>
        [System.Runtime.InteropServices.DispId(260)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int EnableSmartPaste();

        [System.Runtime.InteropServices.DispId(261)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int EnablePasteButton();

        [System.Runtime.InteropServices.DispId(262)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnInsertDefaultAddress([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string AddrText);

        /// <summary>
        /// Returns two values: an int as the retval, and the text through an out BSTR that the
        /// marshaler converts and frees.
        /// </summary>
        [System.Runtime.InteropServices.DispId(263)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetSelectedText([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string SelText);

        /// <summary>
        /// Nothing comes back directly. Both sizes arrive through out ints, which the C# out
        /// modifier makes out-only even without an Out attribute.
        /// </summary>
        [System.Runtime.InteropServices.DispId(264)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetLabelSize(out int cx_in_twips, out int cy_in_twips);

        [System.Runtime.InteropServices.DispId(265)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int HasFocus();

        [System.Runtime.InteropServices.DispId(266)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnF1Help();

        /// <summary>
        /// Neither StartPrintJob nor EndPrintJob carries a job identifier, so any job state between
        /// them lives in the object behind the interface.
        /// </summary>
        [System.Runtime.InteropServices.DispId(267)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void StartPrintJob();

        [System.Runtime.InteropServices.DispId(268)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void EndPrintJob();

        /// <summary>
        /// OnOpenURL is the only member returning bool. COM interop marshals it by default as
        /// VARIANT_BOOL, so any nonzero value from the component reads as true and zero as false.
        /// </summary>
        [System.Runtime.InteropServices.DispId(269)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool OnOpenURL([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string URL);
    }
}
