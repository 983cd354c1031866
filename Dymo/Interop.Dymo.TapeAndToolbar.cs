/*
 * Declares .NET bindings for the COM interfaces of a native component, so managed code can call it
 * through runtime callable wrappers. Each member is an InternalCall stub with no managed body. The
 * runtime forwards each call to the matching slot in the COM object's vtable, or for dual
 * interfaces it may call through IDispatch by DispId. IDymoTape2 extends IDymoTape. The
 * shell-extension, button, toolbar and toolbar-object interfaces each stand alone. The toolbar
 * methods return further interface-typed objects and report int ids through out parameters.
 */
namespace Dymo
{
  using System;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  
  /// <summary>
  /// No InterfaceType is given, so the runtime treats this interface as dual. Early-bound calls use
  /// vtable slots in declaration order, after the seven IUnknown and IDispatch entries, and
  /// late-bound calls use the DispIds. TypeLibType 80 is FDual combined with FHidden. Counting
  /// through the members, the FileName getter is slot 7, LabelOrientation's getter and setter are 8
  /// and 9, and SetTapeWidth is the last, at slot 36.
  /// </summary>
  [ComImport()]
  [TypeLibType((System.Int16)(80))]
  [Guid("37F075D4-37FE-43CF-9AE0-BA7F4136B470")]
  public interface IDymoTape
  {
    
    /// <summary>
    /// Only a getter is declared, so there is no setter slot and assigning this property from
    /// managed code does not compile.
    /// </summary>
    [DispId(201)]
    string FileName
    {
      [return: MarshalAs(UnmanagedType.BStr)]
      [DispId(201)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      get;
    }
    
    /// <summary>
    /// The getter and setter each take their own vtable slot while sharing one DispId.
    /// </summary>
    [DispId(202)]
    int LabelOrientation
    {
      [DispId(202)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      get;
      [DispId(202)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      [param: In()]
      set;
    }
    
    [DispId(203)]
    int TextAlignment
    {
      [DispId(203)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      get;
      [DispId(203)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      [param: In()]
      set;
    }
    
    [DispId(204)]
    int LabelLength
    {
      [DispId(204)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      get;
      [DispId(204)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      [param: In()]
      set;
    }
    
    [DispId(205)]
    int BorderMode
    {
      [DispId(205)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      get;
      [DispId(205)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      [param: In()]
      set;
    }
    
    [DispId(206)]
    bool SysTray
    {
      [DispId(206)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      get;
      [DispId(206)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      [param: In()]
      set;
    }
    
    /// <summary>
    /// No method here is marked PreserveSig, so the runtime checks the native HRESULT. A failing
    /// code throws an exception, and the declared bool is the retval output, marshalled as a COM
    /// VARIANT_BOOL.
    /// </summary>
    [DispId(207)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool Open([In()] [MarshalAs(UnmanagedType.BStr)] string FileName);
    
    [DispId(208)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool Save();
    
    [DispId(209)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool SaveAs([In()] [MarshalAs(UnmanagedType.BStr)] string FileName);
    
    /// <summary>
    /// The managed side does not check Copies, so zero or negative counts reach the native code
    /// unchanged.
    /// </summary>
    [DispId(210)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool Print([In()] int Copies);
    
    /// <summary>
    /// Hide, Show and Quit return void, so a failure shows only as an exception raised from the
    /// HRESULT.
    /// </summary>
    [DispId(211)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Hide();
    
    [DispId(212)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Show();
    
    [DispId(213)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Quit();
    
    /// <summary>
    /// The whole printer list comes back as one BSTR. Its layout is set by the native side and
    /// nothing here splits it.
    /// </summary>
    [return: MarshalAs(UnmanagedType.BStr)]
    [DispId(214)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    string GetPrinters();
    
    [DispId(215)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool SelectPrinter([In()] [MarshalAs(UnmanagedType.BStr)] string PrinterName);
    
    /// <summary>
    /// The font is given as one FontFormat string passed as is, and the two effect flags cross as
    /// COM booleans.
    /// </summary>
    [DispId(216)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool AddText([In()] [MarshalAs(UnmanagedType.BStr)] string TextString, [In()] [MarshalAs(UnmanagedType.BStr)] string FontFormat, [In()] bool OutlineEffect, [In()] bool ShadowEffect);
    
    [DispId(217)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool AddBarcode([In()] [MarshalAs(UnmanagedType.BStr)] string Data, [In()] int Format, [In()] int Size, [In()] int TextPosition);
    
    [DispId(218)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool AddPicture([In()] [MarshalAs(UnmanagedType.BStr)] string FileName);
    
    [DispId(219)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool PasteText();
    
    [DispId(220)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool PastePicture();
    
    /// <summary>
    /// AddTabStop returns an int, unlike its bool neighbours. DeleteTabStop takes an int index, and
    /// nothing in these declarations ties that index to AddTabStop's result.
    /// </summary>
    [DispId(221)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    int AddTabStop([In()] int Position, [In()] int Style);
    
    [DispId(222)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool DeleteTabStop([In()] int TabIndex);
    
    [DispId(223)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool New();
    
    /// <summary>
    /// Nothing in the interface makes a caller check IsTapeWidthSupported before calling
    /// SetTapeWidth, so the call order is left to the caller.
    /// </summary>
    [DispId(224)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool IsTapeWidthSupported([In()] int Width);
    
    [DispId(225)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool SetTapeWidth([In()] int Width);
  }

  /// <summary>
  /// Redeclares every IDymoTape member with "new" so the managed vtable order matches the derived
  /// COM interface; removing or reordering these entries shifts the slots that calls through
  /// IDymoTape2 land on.
  /// </summary>
  [ComImport()]
  [TypeLibType((System.Int16)(64))]
  [Guid("04C956F2-6DCD-46A0-AA58-23120F94E80B")]
  public interface IDymoTape2 : IDymoTape
  {
    
    [DispId(201)]
    new string FileName
    {
      [return: MarshalAs(UnmanagedType.BStr)]
      [DispId(201)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      get;
    }
    
    [DispId(202)]
    new int LabelOrientation
    {
      [DispId(202)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      get;
      [DispId(202)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      [param: In()]
      set;
    }
    
    [DispId(203)]
    new int TextAlignment
    {
      [DispId(203)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      get;
      [DispId(203)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      [param: In()]
      set;
    }
    
    [DispId(204)]
    new int LabelLength
    {
      [DispId(204)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      get;
      [DispId(204)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      [param: In()]
      set;
    }
    
    [DispId(205)]
    new int BorderMode
    {
      [DispId(205)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      get;
      [DispId(205)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      [param: In()]
      set;
    }
    
    [DispId(206)]
    new bool SysTray
    {
      [DispId(206)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      get;
      [DispId(206)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      [param: In()]
      set;
    }
    
    [DispId(207)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new bool Open([In()] [MarshalAs(UnmanagedType.BStr)] string FileName);
    
    [DispId(208)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new bool Save();
    
    [DispId(209)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new bool SaveAs([In()] [MarshalAs(UnmanagedType.BStr)] string FileName);
    
    [DispId(210)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new bool Print([In()] int Copies);
    
    [DispId(211)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new void Hide();
    
    [DispId(212)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new void Show();
    
    [DispId(213)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new void Quit();
    
    [return: MarshalAs(UnmanagedType.BStr)]
    [DispId(214)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new string GetPrinters();
    
    [DispId(215)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new bool SelectPrinter([In()] [MarshalAs(UnmanagedType.BStr)] string PrinterName);
    
    [DispId(216)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new bool AddText([In()] [MarshalAs(UnmanagedType.BStr)] string TextString, [In()] [MarshalAs(UnmanagedType.BStr)] string FontFormat, [In()] bool OutlineEffect, [In()] bool ShadowEffect);
    
    [DispId(217)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new bool AddBarcode([In()] [MarshalAs(UnmanagedType.BStr)] string Data, [In()] int Format, [In()] int Size, [In()] int TextPosition);
    
    [DispId(218)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new bool AddPicture([In()] [MarshalAs(UnmanagedType.BStr)] string FileName);
    
    [DispId(219)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new bool PasteText();
    
    [DispId(220)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new bool PastePicture();
    
    [DispId(221)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new int AddTabStop([In()] int Position, [In()] int Style);
    
    [DispId(222)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new bool DeleteTabStop([In()] int TabIndex);
    
    [DispId(223)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new bool New();
    
    [DispId(224)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new bool IsTapeWidthSupported([In()] int Width);
    
    [DispId(225)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new bool SetTapeWidth([In()] int Width);
    
    /// <summary>
    /// This is the first member past the inherited set. The 30 IDymoTape entries fill slots 7
    /// through 36, so it lands at slot 37. Its DispIds start at 301, outside the inherited 201 to
    /// 225 range, so late-bound names resolve without overlap.
    /// </summary>
    [DispId(301)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool SmartPasteFromClipboard();
    
    [DispId(302)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool SmartPasteFromFile([In()] [MarshalAs(UnmanagedType.BStr)] string FileName);
    
    [DispId(303)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool OpenURL([In()] [MarshalAs(UnmanagedType.BStr)] string URLFileName);
    
    /// <summary>
    /// StartPrintJob and EndPrintJob both return void, so their outcomes show only as exceptions.
    /// No managed code enforces that the two are called as a pair.
    /// </summary>
    [DispId(304)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void StartPrintJob();
    
    [DispId(305)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void EndPrintJob();
  }
  
  /// <summary>
  /// This interface is dual by default, like IDymoTape, and it is also numbered from DispId 201. It
  /// does not derive from IDymoTape, so the same DispId names a different member in each interface.
  /// Values pass through Get and Set methods rather than properties, and every Add method returns
  /// an int instead of a bool.
  /// </summary>
  [ComImport()]
  [Guid("75AE2960-DD22-47FC-A05D-6731515DFA93")]
  [TypeLibType((System.Int16)(64))]
  public interface IDymoTapeShellExt
  {
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(201)]
    int GetVerticalLabel();
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(202)]
    void SetVerticalLabel([In()] int Value);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(203)]
    int GetTextAlignment();
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(204)]
    void SetTextAlignment([In()] int Value);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(205)]
    int GetBorderMode();
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(206)]
    void SetBorderMode([In()] int Value);
    
    /// <summary>
    /// The font is split into name, size, style, mask and charset arguments, instead of IDymoTape's
    /// single FontFormat string. cfMask is unsigned and is passed through unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(207)]
    int AddText([In()] [MarshalAs(UnmanagedType.BStr)] string TextString, [In()] [MarshalAs(UnmanagedType.BStr)] string FontName, [In()] int FontSize, [In()] int FontStyle, [In()] uint cfMask, [In()] int Charset);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(208)]
    int AddBarcode([In()] [MarshalAs(UnmanagedType.BStr)] string Data, [In()] int Format, [In()] int Size, [In()] int TextPos);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(209)]
    int AddPicture([In()] [MarshalAs(UnmanagedType.BStr)] string FileName);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(210)]
    int PasteText();
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(211)]
    int PastePicture();
    
    /// <summary>
    /// AddTapStop takes only a position, with no style argument as in IDymoTape.AddTabStop. Calls
    /// are bound by slot or DispId, not by name, so the member name has no effect on which native
    /// function runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(212)]
    int AddTapStop([In()] int Position);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(213)]
    int DeleteTapStop([In()] int TabIndex);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(214)]
    bool IsTapeWidthSupported([In()] int Width);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(215)]
    bool SetTapeWidth([In()] int Width);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(216)]
    int GetLabelLength();
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(217)]
    void SetLabelLength([In()] int Value);
  }
  
  /// <summary>
  /// InterfaceType 1 is InterfaceIsIUnknown, so this interface has no IDispatch part and its
  /// members are reached only by vtable slot. GetBitmapSize is slot 3, right after QueryInterface,
  /// AddRef and Release, and each later member follows in order. TypeLibType 256 is FOleAutomation.
  /// </summary>
  [ComImport()]
  [TypeLibType((System.Int16)(256))]
  [Guid("5BC61055-2CBC-4725-A1E8-0E401114FB64")]
  [InterfaceType((System.Int16)1)]
  public interface IDymoToolBtn
  {
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    int GetBitmapSize();
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetBitmap([In()] int hInstanceValue, [In()] int BmpResID);
    
    /// <summary>
    /// GetOnClick mirrors SetOnClick's two arguments. It returns the handler as an interface
    /// pointer and writes the event id to an out parameter.
    /// </summary>
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    IDymoNotifyEvent GetOnClick(out int EventID);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetOnClick([In()] int EventID, [In()] [MarshalAs(UnmanagedType.Interface)] IDymoNotifyEvent EventHandler);
  }
  
  /// <summary>
  /// This interface is also IUnknown-only, so AddButton is slot 3 and GetButton, the last member,
  /// is slot 17. Each Add method returns the new control marshalled as an interface and writes an
  /// int id to pID.
  /// </summary>
  [ComImport()]
  [Guid("3CBE571E-4291-4C11-A5DB-D08D9C73F6D5")]
  [TypeLibType((System.Int16)(256))]
  [InterfaceType((System.Int16)1)]
  public interface IDymoToolbar
  {
    
    /// <summary>
    /// IsSeparator is an int rather than a bool, so the caller passes a numeric flag that crosses
    /// without conversion.
    /// </summary>
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    DymoToolBtn AddButton([In()] int IsSeparator, out int pID);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    int GetButtonHeight();
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetButtonHeight([In()] int Value);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    int GetButtonWidth();
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetButtonWidth([In()] int Value);
    
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    DymoTBSpinCtrl AddSpinControl(out int pID);
    
    /// <summary>
    /// Visibility travels as a plain int here, with no boolean marshalling, and IDymoToolbarObject
    /// does the same.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    int GetVisible();
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetVisible([In()] int Value);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    int GetID();
    
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    DymoTBCmb AddComboBox(out int pID);
    
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    DymoTBLabel AddLabel(out int pID);
    
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    DymoTBRadioBtnGroup AddRadioButtonGroup(out int pID);
    
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    DymoTBCheckboxGroup AddCheckboxGroup(out int pID);
    
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    DymoMeasurementCtrl AddMeasurementCtrl(out int pID);
    
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    DymoToolBtn GetButton([In()] int ID);
  }
  
  /// <summary>
  /// This interface is IUnknown-only, so its members are reached only by slot, from GetCaption at 3
  /// to SetEnabled at 13. Caption and tooltip text pass as BSTRs, while the visible, checked and
  /// enabled states pass as ints.
  /// </summary>
  [ComImport()]
  [TypeLibType((System.Int16)(256))]
  [Guid("1A7F2F9E-1FDC-48CF-B61C-E8EEEE72C54F")]
  [InterfaceType((System.Int16)1)]
  public interface IDymoToolbarObject
  {
    
    [return: MarshalAs(UnmanagedType.BStr)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    string GetCaption();
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetCaption([In()] [MarshalAs(UnmanagedType.BStr)] string Value);
    
    [return: MarshalAs(UnmanagedType.BStr)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    string GetToolTipString();
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetToolTipString([In()] [MarshalAs(UnmanagedType.BStr)] string Value);
    
    /// <summary>
    /// GetID has no matching setter, so managed code can read the id but not change it.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    int GetID();
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    int GetVisible();
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetVisible([In()] int Value);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    int GetChecked();
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetChecked([In()] int Value);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    int GetEnabled();
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetEnabled([In()] int Value);
  }
}
