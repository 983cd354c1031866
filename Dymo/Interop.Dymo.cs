/*
 * Declares managed views of COM types so .NET code can drive toolbar objects, the add-in
 * automation interface and file events. The two coclass wrappers have no method bodies. Each
 * extern member is forwarded by the runtime to the underlying COM object, and `new` on either
 * class activates the coclass identified by its Guid. The enums carry the integer codes both sides
 * exchange. The event interface and delegates describe file open and save notifications, and
 * IDymoAddIn2 restates IDymoAddIn before adding its recent-files methods. Guids, DispIds, member
 * order and enum values must match the registered type library, because the COM side binds to
 * those rather than to the managed names.
 */
namespace Dymo
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// TypeLibType 2 is the FCanCreate flag. ClassInterfaceType.None means no extra class interface
    /// is generated, so callers reach members through this class or through the interfaces it
    /// lists. Casting an instance to one of those interfaces performs a QueryInterface on the COM
    /// object.
    /// </summary>
    [Guid("1F629C2B-88B0-46AE-8E01-BB24F6F87B8F"), TypeLibType((short) 2), ComImport, ClassInterface(ClassInterfaceType.None)]
    public class DymoToolBtnClass : IDymoToolBtn, DymoToolBtn, IDymoToolbarObject
    {
        /// <summary>
        /// InternalCall with MethodCodeType.Runtime marks a body that the runtime supplies. The
        /// call goes through the COM interface slot, and because PreserveSig is not set, a failing
        /// HRESULT comes back as an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetBitmapSize();
        /// <summary>
        /// The click handler and its event ID come back together: the interface is the return value
        /// and the ID arrives through the out parameter, mirroring the pair that SetOnClick takes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IDymoNotifyEvent GetOnClick(out int EventID);
        /// <summary>
        /// Flag getters and setters such as visible, checked and enabled pass a plain int with no
        /// bool marshaling, so the integer the COM side uses reaches the caller unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetVisible();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetVisible([In] int Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetChecked();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetChecked([In] int Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetEnabled();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetEnabled([In] int Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetID();
        /// <summary>
        /// Both arguments are passed as raw ints, with no validation on the managed side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetBitmap([In] int hInstanceValue, [In] int BmpResID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetOnClick([In] int EventID, [MarshalAs(UnmanagedType.Interface), In] IDymoNotifyEvent EventHandler);
        /// <summary>
        /// BStr marshaling converts the returned COM string into a managed string and releases the
        /// native copy. The setters below convert the managed string into a BSTR that lasts only
        /// for the duration of the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetCaption();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetCaption([MarshalAs(UnmanagedType.BStr), In] string Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetToolTipString();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetToolTipString([In, MarshalAs(UnmanagedType.BStr)] string Value);
    }

    /// <summary>
    /// Uses the same activation and forwarding model as DymoToolBtnClass, but for a toolbar
    /// container. Each Add method returns the child control's interface and reports a numeric ID
    /// through pID.
    /// </summary>
    [Guid("890A5062-F1E9-4449-A036-4493E815BD80"), TypeLibType((short) 2), ClassInterface(ClassInterfaceType.None), ComImport]
    public class DymoToolbarClass : IDymoToolbar, DymoToolbar
    {
        /// <summary>
        /// IsSeparator is passed as an int. The ID written to pID is an int of the same form that
        /// GetButton takes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern DymoToolBtn AddButton([In] int IsSeparator, out int pID);
        /// <summary>
        /// Button height and width are set on the toolbar rather than per button, and no unit or
        /// range check happens on the managed side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetButtonHeight();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetButtonHeight([In] int Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetButtonWidth();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetButtonWidth([In] int Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern DymoTBSpinCtrl AddSpinControl(out int pID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetVisible();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetVisible([In] int Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetID();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern DymoTBCmb AddComboBox(out int pID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern DymoTBLabel AddLabel(out int pID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern DymoTBRadioBtnGroup AddRadioButtonGroup(out int pID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern DymoTBCheckboxGroup AddCheckboxGroup(out int pID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern DymoMeasurementCtrl AddMeasurementCtrl(out int pID);
        /// <summary>
        /// The COM side decides what happens for an ID it does not know, whether that is a null
        /// result or a failing HRESULT surfacing as an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern DymoToolBtn GetButton([In] int ID);
    }

    /// <summary>
    /// Enum values are the integers sent across COM, so they must not be renumbered. The Guid ties
    /// each enum to its type-library entry.
    /// </summary>
    [Guid("75BC6D9F-7480-4ADB-AE2B-270D92FF5BCC")]
    public enum EnumDymoCaptionPos
    {
        ctTopCaption = 0,
        ctLeftCaption = 1,
        ctBottomCaption = 2,
        ctRightCaption = 3
    }

    [Guid("50C823DF-D45F-4119-B517-DE83A4ACF241")]
    public enum EnumDymoFolderType
    {
        ctLabelFolder = 0,
        ctAddrBookFolder = 1,
        ctClipartFolder = 2
    }

    /// <summary>
    /// Font styles are bit flags declared without a FlagsAttribute, so combinations are built with
    /// bitwise OR. For example, ctFSBold | ctFSUnderline = 1 | 4 = 5, and ToString on that value
    /// prints "5" rather than the names. Outline (512) and Shadow (1024) sit above the unused bits
    /// 16 to 256.
    /// </summary>
    [Guid("64C4D9E3-4859-41AD-AB50-A6E9DA4151DF")]
    public enum EnumDymoFontStyle
    {
        ctFSBold = 1,
        ctFSItalic = 2,
        ctFSUnderline = 4,
        ctFSStrikeout = 8,
        ctFSShadow = 1024,
        ctFSOutline = 512
    }

    /// <summary>
    /// Draw states are also single bits, so one value can report several states at once. A selected
    /// item with focus arrives as 1 | 16 = 17, and each state is tested with (value &amp;
    /// ctODS_FOCUS) != 0.
    /// </summary>
    [Guid("13787013-FFC4-498B-B750-322147F4764C")]
    public enum EnumDymoItemDrawState
    {
        ctODS_SELECTED = 1,
        ctODS_GRAYED = 2,
        ctODS_DISABLED = 4,
        ctODS_CHECKED = 8,
        ctODS_FOCUS = 16,
        ctODS_DEFAULT = 32,
        ctODS_COMBOBOXEDIT = 64,
        ctODS_HOTLIGHT = 128,
        ctODS_INACTIVE = 256
    }

    [Guid("2D1CE351-0CD7-4348-9C7C-D3823E6F81E1")]
    public enum EnumDymoMeasurementUnit
    {
        ctEnglish = 0,
        ctMetric = 1
    }

    /// <summary>
    /// Preference options are consecutive indexes from 0 to 9 rather than flags, so each value
    /// names exactly one option.
    /// </summary>
    [Guid("E4F0DBDA-07C0-4F98-9C32-03C145E372FA")]
    public enum EnumDymoPrefOpt
    {
        ctDefaultLogoFile = 0,
        ctSupressSavePrompt = 1,
        ctPasteAndPrint = 2,
        ctMinimizeToSysTray = 3,
        ctDisplayRulers = 4,
        ctFontName = 5,
        ctFontSize = 6,
        ctFontStyles = 7,
        ctFontCharset = 8,
        ctShowLabelShadow = 9
    }

    /// <summary>
    /// Fixed IDs run contiguously from 1 to 99 and fall into blocks: menus and menu items 1 to 66,
    /// toolbars 67 to 69, sidebar buttons 70 to 75 and toolbar buttons 76 to 99.
    /// </summary>
    [Guid("CAEBE9FA-9DD1-41B5-8C0E-2D1252C88CE8")]
    public enum EnumDymoShellFixedIDs
    {
        idFileMenu = 1,
        idEditMenu = 2,
        idFormatMenu = 3,
        idAddrBookMenu = 4,
        idHelpMenu = 5,
        idFileNewMenu = 6,
        idFileOpenMenu = 7,
        idFileSaveMenu = 8,
        idFileSaveAsMenu = 9,
        idFileRevertToSavedMenu = 10,
        idFileAddInMgrMenu = 11,
        idFilePrintMenu = 12,
        idFileChangePrinterMenu = 13,
        idFileExitMenu = 14,
        idEditCutMenu = 15,
        idEditCopyMenu = 16,
        idEditPasteMenu = 17,
        idEditDeleteMenu = 18,
        idEditSelectAllMenu = 19,
        idEditSmartPasteMenu = 20,
        idEditSmartPasteFromClipboardMenu = 21,
        idEditSmartPasteFromFileMenu = 22,
        idEditZoomMenu = 23,
        idEditZoom50Menu = 24,
        idEditZoom75Menu = 25,
        idEditZoom100Menu = 26,
        idEditZoom150Menu = 27,
        idEditZoom200Menu = 28,
        idEditZoomToFitMenu = 29,
        idEditPreferencesMenu = 30,
        idFormatBoldMenu = 31,
        idFormatItalicMenu = 32,
        idFormatUnderlineMenu = 33,
        idFormatAlignLeftMenu = 34,
        idFormatCenterMenu = 35,
        idFormatAlignRightMenu = 36,
        idFormatCenterBlockMenu = 37,
        idFormatFontPropertiesMenu = 38,
        idAddrBookSaveToMenu = 39,
        idAddrBookCheckAddrMenu = 40,
        idAddrBookInsertDefaultAddrMenu = 41,
        idAddrBookIPostageMenu = 42,
        idAddrBookIPostagePrintMenu = 43,
        idAddrBookIPostageBuyMenu = 44,
        idAddrBookIPostageRatesMenu = 45,
        idAddrBookNewMenu = 46,
        idAddrBookOpenMenu = 47,
        idAddrBookImportMenu = 48,
        idAddrBookExportMenu = 49,
        idAddrBookViewMenu = 50,
        idAddrBookNewEntryMenu = 51,
        idHelpContentsMenu = 52,
        idHelpIndexMenu = 53,
        idHelpDymoWebsiteMenu = 54,
        idHelpBuyLabelsMenu = 55,
        idHelpSoftwareUpdatesMenu = 56,
        idHelpTechSupportMenu = 57,
        idHelpRegisterMenu = 58,
        idHelpAboutMenu = 59,
        idEditObjResizeMenu = 60,
        idEditObjAlignMenu = 61,
        idEditObjBringToFrontMenu = 62,
        idEditObjSendToBackMenu = 63,
        idEditObjPropertiesMenu = 64,
        idEditObjSettingsMenu = 65,
        idEditViewDesignerMenu = 66,
        idMainToolbar = 67,
        idFontToolbar = 68,
        idDesignerToolbar = 69,
        idSidebarAddrBookBtn = 70,
        idSidebarDesignerBtn = 71,
        idSidebarHelpBtn = 72,
        idSidebarUserGuideBtn = 73,
        idSidebarDymoWebsiteBtn = 74,
        idSidebarBuyLabelsBtn = 75,
        /// <summary>
        /// Toolbar buttons are grouped by their toolbar: designer 76 to 85, font 86 to 93 and main
        /// 94 to 99.
        /// </summary>
        idDesignerTBTextBtn = 76,
        idDesignerTBAddrBtn = 77,
        idDesignerTBGraphicBtn = 78,
        idDesignerTBRectBtn = 79,
        idDesignerTBHLineBtn = 80,
        idDesignerTBVLineBtn = 81,
        idDesignerTBBarcodeBtn = 82,
        idDesignerTBCounterBtn = 83,
        idDesignerTBDateTimeBtn = 84,
        idDesignerTBCircularTextBtn = 85,
        idFontTBBoldBtn = 86,
        idFontTBItalicBtn = 87,
        idFontTBUnderlineBtn = 88,
        idFontTBLeftAlignBtn = 89,
        idFontTBCenterBtn = 90,
        idFontTBRightAlignBtn = 91,
        idFontTBCenterBlockBtn = 92,
        idFontTBSettingsBtn = 93,
        idMainTBNewBtn = 94,
        idMainTBOpenBtn = 95,
        idMainTBSaveBtn = 96,
        idMainTBPrintBtn = 97,
        idMainTBPasteBtn = 98,
        idMainTBCheckAddrBtn = 99
    }

    /// <summary>
    /// Shift states start at 2, leaving bit 1 unused. Shift and Ctrl held together arrive as 2 | 4
    /// = 6.
    /// </summary>
    [Guid("5A507BEF-24CA-4495-8CF9-42F4F4F94F7B")]
    public enum EnumDymoShiftState
    {
        ctShiftKey = 2,
        ctCtrlKey = 4,
        ctAltKey = 8
    }

    [Guid("C3B4D9EC-7CC8-46CC-B38E-CDC01D5392B7")]
    public enum EnumDymoSpinType
    {
        ctIntegerSpin = 0,
        ctDoubleSpin = 1
    }

    [Guid("D1EA432C-42ED-485D-BA49-62EB70001EB7")]
    public enum EnumDymoTBCmbStyle
    {
        ctDropDown = 0,
        ctSimple = 1,
        ctDropDownList = 2,
        ctOwnerDrawFixed = 3,
        ctOwnerDrawVariable = 4
    }

    [Guid("5DEB3918-710D-4658-992B-9AFFD44B9F7A")]
    public enum EnumDymoTabStopEventType
    {
        ctAddTabStop = 0,
        ctDeleteTabStop = 1,
        ctMoveTabStop = 2
    }

    [Guid("E805D858-DC00-4C88-80AE-5960654E9AF8")]
    public enum EnumDymoTabStopStyle
    {
        ctTSLeftAlign = 0,
        ctTSRightAlign = 1,
        ctTSCenterAlign = 2,
        ctTSDecimalAlign = 3
    }

    [Guid("F9DD091D-FC55-4728-A15D-527392567DF4")]
    public enum EnumDymoTextHorzAlignment
    {
        ctLeftAlign = 0,
        ctRightAlign = 1,
        ctCenterAlign = 2,
        ctCenterBlock = 3
    }

    [Guid("3F1A9859-8FB8-4938-8FE5-AD8E32F68699")]
    public enum EnumDymoTextVertAlignment
    {
        ctTopAlign = 0,
        ctMiddleAlign = 1,
        ctBottomAlign = 2
    }

    /// <summary>
    /// InterfaceIsIDispatch means calls into a sink implementing this interface arrive through
    /// IDispatch.Invoke by DispId. They are matched by the numbers 0xc9 (201) and 0xca (202), not
    /// by the method names.
    /// </summary>
    [ComImport, Guid("35114CAA-117E-479D-9487-FB5E78AD527D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDLSEventsEvents
    {
        /// <summary>
        /// The file name arrives as a BSTR and is converted to a managed string before the sink
        /// method runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xc9)]
        void OnDLSFileSave([MarshalAs(UnmanagedType.BStr), In] string sFileName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xca)]
        void OnDLSFileOpen([MarshalAs(UnmanagedType.BStr), In] string sFileName);
    }

    /// <summary>
    /// Both delegates share the single-string signature of the sink methods, so a handler of either
    /// type can receive the file name exactly as OnDLSFileOpen or OnDLSFileSave gets it.
    /// ComVisible(false) keeps the delegates hidden from COM.
    /// </summary>
    [ComVisible(false)]
    public delegate void IDLSEventsEvents_OnDLSFileOpenEventHandler([MarshalAs(UnmanagedType.BStr), In] string sFileName);

    [ComVisible(false)]
    public delegate void IDLSEventsEvents_OnDLSFileSaveEventHandler([MarshalAs(UnmanagedType.BStr), In] string sFileName);

    /// <summary>
    /// With no InterfaceType attribute, the interface is treated as dual, and TypeLibType 80
    /// combines the FDual and FHidden flags. Calls go through the vtable, whose slots follow the
    /// member order here, so reordering members would send calls to the wrong slots even with the
    /// DispIds unchanged.
    /// </summary>
    [ComImport, Guid("09DAFAE1-8EB0-11D2-8E5D-00A02415E90F"), TypeLibType((short) 80)]
    public interface IDymoAddIn
    {
        /// <summary>
        /// Each bool result uses the default COM-interface marshaling, VARIANT_BOOL, which turns
        /// the COM side's result into a managed true or false.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        bool Open([MarshalAs(UnmanagedType.BStr), In] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        bool Save();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        bool SaveAs([MarshalAs(UnmanagedType.BStr), In] string FileName);
        /// <summary>
        /// Copies and bShowDialog are passed straight through, and nothing on the managed side
        /// checks that Copies is positive.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        bool Print([In] int Copies, [In] bool bShowDialog);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        void Hide();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        void Show();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        void SysTray([In] bool State);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)]
        void Quit();
        /// <summary>
        /// Only a getter is declared, so the DispId 9 property can be read but not assigned through
        /// this interface.
        /// </summary>
        [DispId(9)]
        string FileName
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
        bool SelectPrinter([MarshalAs(UnmanagedType.BStr), In] string Printer);
        /// <summary>
        /// Printers come back as a single BSTR rather than an array, so any splitting into
        /// individual names is left to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(11)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDymoPrinters();
    }

    /// <summary>
    /// COM interop does not inherit vtable slots from a base interface. IDymoAddIn2 therefore
    /// restates every IDymoAddIn member with `new`, in the same order and with the same DispIds,
    /// before its own members. Removing or reordering them would shift every slot that follows.
    /// </summary>
    [ComImport, Guid("BCABF570-E1B4-4D4A-B8B8-C46E632CF0B3"), TypeLibType((short) 80)]
    public interface IDymoAddIn2 : IDymoAddIn
    {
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
        /// <summary>
        /// The recent-files members are numbered from DispId 301, apart from the base members' 1 to
        /// 11.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(301)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetMRULabelFiles();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(302)]
        bool Open2([MarshalAs(UnmanagedType.BStr), In] string FileName);
        /// <summary>
        /// GetMRULabelFileCount and GetMRULabelFileName work as a pair: read the count, then ask
        /// for each name by Index. The valid Index range is decided by the COM side, since Index is
        /// passed through unchecked.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(303)]
        int GetMRULabelFileCount();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(304)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetMRULabelFileName([In] int Index);
        /// <summary>
        /// OpenMRULabelFile selects a file by the same Index that GetMRULabelFileName takes, while
        /// OpenMRULabelFileByName takes the file name itself. Both report their result as a bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(305)]
        bool OpenMRULabelFile([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(306)]
        bool OpenMRULabelFileByName([MarshalAs(UnmanagedType.BStr), In] string FileName);
    }
}
