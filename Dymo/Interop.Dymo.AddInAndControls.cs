/*
 * Declares managed views of COM interfaces for a label add-in and its toolbar controls, so C# code
 * can call them through interface references. IDymoAddIn3, IDymoAddIn4 and IDymoAddIn5 form a
 * chain in which each level repeats every inherited member and then appends its own, making
 * IDymoAddIn5 the widest view. The spin control and radio button group interfaces pair getters
 * with setters and exchange callback objects together with an integer event id. The remaining
 * interfaces declare no members of their own and serve as type names, some by inheriting one
 * richer interface. No member has a managed body, so every call goes to the object behind the
 * reference.
 */
namespace Dymo
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// IDymoAddIn2 plus Print2 and GetCurrentPaperTray (DispIds 401-402). As in IDymoAddIn2, the base
    /// members are declared again with "new" in the same order, so the later methods keep their slots.
    /// No GUID of this interface is known.
    /// </summary>
    public interface IDymoAddIn3 : IDymoAddIn2
    {
        /// <summary>
        /// InternalCall with MethodCodeType.Runtime gives the member no managed body; the runtime
        /// routes the call to the object. DispId(1) is the number a late-bound caller uses to reach
        /// Open.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        new bool Open([MarshalAs(UnmanagedType.BStr), In] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        new bool Save();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        new bool SaveAs([MarshalAs(UnmanagedType.BStr), In] string FileName);
        /// <summary>
        /// The bool parameter and result carry no MarshalAs. Here and in every other bool member of
        /// this file, they use the default COM marshalling for bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        new bool Print([In] int Copies, [In] bool bShowDialog);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        new void Hide();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        new void Show();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        new void SysTray([In] bool State);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)]
        new void Quit();
        /// <summary>
        /// Only a getter is declared, so FileName can be read but not set through these interfaces.
        /// The string comes back as a BSTR, and the property and its getter both carry DispId 9.
        /// </summary>
        [DispId(9)]
        new string FileName
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// SelectPrinter takes the printer name as a BSTR and reports its outcome as a bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
        new bool SelectPrinter([MarshalAs(UnmanagedType.BStr), In] string Printer);
        /// <summary>
        /// GetDymoPrinters returns one BSTR, not an array, so a caller that needs separate entries
        /// has to split the string itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(11)]
        [return: MarshalAs(UnmanagedType.BStr)]
        new string GetDymoPrinters();
        /// <summary>
        /// DispIds jump from 11 to 301 here. The numbers must match what the object reports for
        /// late binding, and the gap does not change any member's position.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(301)]
        [return: MarshalAs(UnmanagedType.BStr)]
        new string GetMRULabelFiles();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(302)]
        new bool Open2([MarshalAs(UnmanagedType.BStr), In] string FileName);
        /// <summary>
        /// The int Index that the next members take has no managed code to check it, so any value
        /// is passed straight to the object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(303)]
        new int GetMRULabelFileCount();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(304)]
        [return: MarshalAs(UnmanagedType.BStr)]
        new string GetMRULabelFileName([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(305)]
        new bool OpenMRULabelFile([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(306)]
        new bool OpenMRULabelFileByName([MarshalAs(UnmanagedType.BStr), In] string FileName);
        /// <summary>
        /// Print2 and GetCurrentPaperTray are not marked new because this level adds them; Print2
        /// takes an int Tray after the copy count and dialog flag that Print also takes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(401)]
        bool Print2([In] int Copies, [In] bool bShowDlg, [In] int Tray);
        /// <summary>
        /// Returns the tray as an int, the same type Print2 takes for its Tray argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(402)]
        int GetCurrentPaperTray();
    }

    /// <summary>
    /// IDymoAddIn3 plus the print-job and printer-name members (DispIds 201-206). No GUID is known.
    /// </summary>
    public interface IDymoAddIn4 : IDymoAddIn3
    {
        /// <summary>
        /// When changing any of the three add-in interfaces, keep names, order and attributes
        /// identical in the other two, since each repeats the one before it member for member.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        new bool Open([MarshalAs(UnmanagedType.BStr), In] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        new bool Save();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        new bool SaveAs([MarshalAs(UnmanagedType.BStr), In] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        new bool Print([In] int Copies, [In] bool bShowDialog);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        new void Hide();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        new void Show();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        new void SysTray([In] bool State);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)]
        new void Quit();
        [DispId(9)]
        new string FileName
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
        new bool SelectPrinter([MarshalAs(UnmanagedType.BStr), In] string Printer);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(11)]
        [return: MarshalAs(UnmanagedType.BStr)]
        new string GetDymoPrinters();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(301)]
        [return: MarshalAs(UnmanagedType.BStr)]
        new string GetMRULabelFiles();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(302)]
        new bool Open2([MarshalAs(UnmanagedType.BStr), In] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(303)]
        new int GetMRULabelFileCount();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(304)]
        [return: MarshalAs(UnmanagedType.BStr)]
        new string GetMRULabelFileName([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(305)]
        new bool OpenMRULabelFile([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(306)]
        new bool OpenMRULabelFileByName([MarshalAs(UnmanagedType.BStr), In] string FileName);
        /// <summary>
        /// Print2 and GetCurrentPaperTray now carry new, because IDymoAddIn3 declared them first.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(401)]
        new bool Print2([In] int Copies, [In] bool bShowDlg, [In] int Tray);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(402)]
        new int GetCurrentPaperTray();
        /// <summary>
        /// The 201-206 group is declared after the 401-402 group, so a member's position follows
        /// declaration order, not its DispId value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(201)]
        void StartPrintJob();
        /// <summary>
        /// StartPrintJob and EndPrintJob take and return nothing, and nothing in these declarations
        /// ties one call to the other.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(202)]
        void EndPrintJob();
        /// <summary>
        /// IsTwinTurboPrinter takes the printer name as a BSTR and answers with a bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(203)]
        bool IsTwinTurboPrinter([MarshalAs(UnmanagedType.BStr), In] string PrinterName);
        /// <summary>
        /// GetCurrentPrinterName has DispId 206; no member here uses 204 or 205.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(206)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetCurrentPrinterName();
    }

    /// <summary>
    /// IDymoAddIn4 plus the smart-paste, URL and stream members (DispIds 601-606); it is the default
    /// interface of DymoAddInClass. No GUID is known.
    /// </summary>
    public interface IDymoAddIn5 : IDymoAddIn4
    {
        /// <summary>
        /// Everything from Open to GetCurrentPrinterName repeats IDymoAddIn4 with new, in the same
        /// order, before the six members this level adds.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        new bool Open([MarshalAs(UnmanagedType.BStr), In] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        new bool Save();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        new bool SaveAs([MarshalAs(UnmanagedType.BStr), In] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        new bool Print([In] int Copies, [In] bool bShowDialog);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        new void Hide();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        new void Show();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        new void SysTray([In] bool State);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)]
        new void Quit();
        [DispId(9)]
        new string FileName
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
        new bool SelectPrinter([MarshalAs(UnmanagedType.BStr), In] string Printer);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(11)]
        [return: MarshalAs(UnmanagedType.BStr)]
        new string GetDymoPrinters();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(301)]
        [return: MarshalAs(UnmanagedType.BStr)]
        new string GetMRULabelFiles();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(302)]
        new bool Open2([MarshalAs(UnmanagedType.BStr), In] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(303)]
        new int GetMRULabelFileCount();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(304)]
        [return: MarshalAs(UnmanagedType.BStr)]
        new string GetMRULabelFileName([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(305)]
        new bool OpenMRULabelFile([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(306)]
        new bool OpenMRULabelFileByName([MarshalAs(UnmanagedType.BStr), In] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(401)]
        new bool Print2([In] int Copies, [In] bool bShowDlg, [In] int Tray);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(402)]
        new int GetCurrentPaperTray();
        /// <summary>
        /// The print-job members repeat here with new because IDymoAddIn4 introduced them.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(201)]
        new void StartPrintJob();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(202)]
        new void EndPrintJob();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(203)]
        new bool IsTwinTurboPrinter([MarshalAs(UnmanagedType.BStr), In] string PrinterName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(206)]
        [return: MarshalAs(UnmanagedType.BStr)]
        new string GetCurrentPrinterName();
        /// <summary>
        /// The three SmartPaste members differ only in their argument: none, a FileName, or a
        /// StrBuf, the last two passed as BSTR; each reports a bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(601)]
        bool SmartPasteFromClipboard();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(602)]
        bool SmartPasteFromFile([MarshalAs(UnmanagedType.BStr), In] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(603)]
        bool SmartPasteFromString([MarshalAs(UnmanagedType.BStr), In] string StrBuf);
        /// <summary>
        /// OpenURL takes its one argument as a BSTR and reports a bool, like the other open
        /// members.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(604)]
        bool OpenURL([MarshalAs(UnmanagedType.BStr), In] string URLFileName);
        /// <summary>
        /// UnmanagedType.Struct on an object parameter marshals it as a VARIANT, so Buffer may hold
        /// any value a VARIANT can carry; which values the object accepts is decided on its side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(605)]
        bool OpenStream([MarshalAs(UnmanagedType.Struct), In] object Buffer);
        /// <summary>
        /// SaveStream hands back a VARIANT unwrapped to object, so the caller must inspect or cast
        /// the result before use.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(606)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object SaveStream();
    }

    /// <summary>
    /// Callback a plug-in hands to a toolbar button, spin control or menu with an event id. Its members
    /// are not known.
    /// </summary>
    public interface IDymoNotifyEvent
    {
    }

    /// <summary>
    /// Callback a plug-in hands to a radio button group for item clicks. Its members are not known.
    /// </summary>
    public interface IDymoTBGroupCtrlEvent
    {
    }

    /// <summary>
    /// Spin control of a toolbar, with the members DymoTBSpinCtrlClass implements beyond
    /// IDymoToolbarObject, in the class's order. No GUID is known.
    /// </summary>
    public interface IDymoTBSpinCtrl
    {
        /// <summary>
        /// Unlike the add-in interfaces, the spin control members carry no DispId, so only their
        /// order here ties them to the control; reordering them changes which method a call
        /// reaches.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        double GetMinValue();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetMinValue([In] double Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        double GetMaxValue();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetMaxValue([In] double Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        double GetStepValue();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetStepValue([In] double Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        double GetValue();
        /// <summary>
        /// No managed check keeps the value passed to SetValue between the minimum and maximum set
        /// above.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetValue([In] double Value);
        /// <summary>
        /// The spin type and caption position cross as enum values, and their declarations lie
        /// outside this file.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        EnumDymoSpinType GetSpinType();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetSpinType([In] EnumDymoSpinType Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        EnumDymoCaptionPos GetCaptionPos();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetCaptionPos([In] EnumDymoCaptionPos Value);
        /// <summary>
        /// Width and height are plain ints with separate getters and setters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetWidth();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetWidth([In] int Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetHeight();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetHeight([In] int Value);
        /// <summary>
        /// SetCaptionFontStyle has no getter here, so a caller cannot read back the style it set.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetCaptionFontStyle([In] int Value);
        /// <summary>
        /// Each event is read back as its handler plus its EventID through an out parameter, and
        /// set with the id first and the handler second; the handler crosses as a COM interface
        /// pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDymoNotifyEvent GetOnSpinUp(out int EventID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetOnSpinUp([In] int EventID, [In, MarshalAs(UnmanagedType.Interface)] IDymoNotifyEvent EventHandler);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDymoNotifyEvent GetOnSpinDn(out int EventID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetOnSpinDn([In] int EventID, [In, MarshalAs(UnmanagedType.Interface)] IDymoNotifyEvent EventHandler);
        /// <summary>
        /// The enter-key event follows the same get and set pattern as the two spin events.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDymoNotifyEvent GetOnEnterKeyPressed(out int EventID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetOnEnterKeyPressed([In] int EventID, [In, MarshalAs(UnmanagedType.Interface)] IDymoNotifyEvent EventHandler);
    }

    /// <summary>
    /// Radio button group of a toolbar, with the members DymoTBRadioBtnGroupClass implements beyond
    /// IDymoToolbarObject, in the class's order. No GUID is known.
    /// </summary>
    public interface IDymoTBRadioBtnGroup
    {
        /// <summary>
        /// SetColumns has no matching getter in this interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetColumns([In] int Value);
        /// <summary>
        /// AddItem takes the caption and tooltip as BSTRs and returns an int; GetItemCaption,
        /// SetItemCaption and SetCheckedItem take an int ItemID, and GetCheckedItem returns an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int AddItem([In, MarshalAs(UnmanagedType.BStr)] string Caption, [In, MarshalAs(UnmanagedType.BStr)] string Tooltip);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetCheckedItem();
        /// <summary>
        /// The item-click handler uses the same out-id pattern as the spin control but takes an
        /// IDymoTBGroupCtrlEvent.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDymoTBGroupCtrlEvent GetOnItemClick(out int EventID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetOnItemClick([In] int EventID, [In, MarshalAs(UnmanagedType.Interface)] IDymoTBGroupCtrlEvent EventHandler);
        /// <summary>
        /// SetCaptionFontStyle sits at a different position here than in IDymoTBSpinCtrl; because
        /// position matters, the two declarations cannot be moved into a shared base without
        /// changing slots.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetCaptionFontStyle([In] int Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetItemCaption([In] int ItemID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetItemCaption([In] int ItemID, [In, MarshalAs(UnmanagedType.BStr)] string Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetCheckedItem([In] int ItemID);
        /// <summary>
        /// The caption position pair comes last here, while in IDymoTBSpinCtrl it sits before the
        /// size members.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        EnumDymoCaptionPos GetCaptionPos();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetCaptionPos([In] EnumDymoCaptionPos Value);
    }

    /// <summary>
    /// Coclass interface of the spin control: the same as IDymoTBSpinCtrl.
    /// </summary>
    public interface DymoTBSpinCtrl : IDymoTBSpinCtrl
    {
    }

    /// <summary>
    /// Coclass interface of the radio button group: the same as IDymoTBRadioBtnGroup.
    /// </summary>
    public interface DymoTBRadioBtnGroup : IDymoTBRadioBtnGroup
    {
    }

    /// <summary>
    /// Coclass interface of the toolbar button: the same as IDymoToolBtn.
    /// </summary>
    public interface DymoToolBtn : IDymoToolBtn
    {
    }

    /// <summary>
    /// Coclass interface of the toolbar: the same as IDymoToolbar.
    /// </summary>
    public interface DymoToolbar : IDymoToolbar
    {
    }

    /// <summary>
    /// Coclass interface of the shell menu: the same as IDymoShellMenu.
    /// </summary>
    public interface DymoShellMenu : IDymoShellMenu
    {
    }

    /// <summary>
    /// Coclass interface of the tape label program: the same as IDymoTape2.
    /// </summary>
    public interface DymoTape : IDymoTape2
    {
    }

    /// <summary>
    /// The combo box a toolbar adds. Its members are not known.
    /// </summary>
    public interface DymoTBCmb
    {
    }

    /// <summary>
    /// The label a toolbar adds. Its members are not known.
    /// </summary>
    public interface DymoTBLabel
    {
    }

    /// <summary>
    /// The checkbox group a toolbar adds. Its members are not known.
    /// </summary>
    public interface DymoTBCheckboxGroup
    {
    }

    /// <summary>
    /// The measurement control a toolbar adds. Its members are not known.
    /// </summary>
    public interface DymoMeasurementCtrl
    {
    }

    /// <summary>
    /// The shell that starts and stops a plug-in. Its members are not known.
    /// </summary>
    public interface DymoShell
    {
    }
}
