/*
 * Exposes a creatable COM coclass to .NET as a class with no managed logic. Every method is an
 * extern that the runtime forwards to the COM object, marshaling strings as BSTRs and handlers as
 * COM interface pointers. The members form getter/setter pairs over the group's caption, tooltip,
 * caption position, visibility, checked and enabled state. There are also item calls that take or
 * return an int item value, and an event pair for item clicks. All state lives in the COM object,
 * so reads return whatever it holds at that moment.
 */
namespace Dymo
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// ComImport with this Guid makes `new DymoTBRadioBtnGroupClass()` create the COM object by
    /// that CLSID. Because ClassInterfaceType.None is set, callers reach members only through the
    /// interfaces listed after the class name.
    /// </summary>
    [ComImport()]
    [Guid("2D7FF4A4-D646-4C70-9403-80A5D189B794")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DymoTBRadioBtnGroupClass : IDymoTBRadioBtnGroup, DymoTBRadioBtnGroup, IDymoToolbarObject
    {
        
        #pragma warning disable 0626
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetColumns([In()] int Value);
        /// <summary>
        /// Both strings are converted to BSTRs on the way in, and the int result is returned from
        /// the COM object with no managed-side check.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int AddItem([In()] [MarshalAs(UnmanagedType.BStr)] string Caption, [In()] [MarshalAs(UnmanagedType.BStr)] string Tooltip);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetCheckedItem();
        /// <summary>
        /// The handler comes back as an interface pointer and the id through the out parameter, the
        /// same two values SetOnItemClick takes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IDymoTBGroupCtrlEvent GetOnItemClick(out int EventID);
        /// <summary>
        /// The handler is marshaled as a COM interface, so the object passed must implement
        /// IDymoTBGroupCtrlEvent for the marshaler to produce that pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetOnItemClick([In()] int EventID, [In()] [MarshalAs(UnmanagedType.Interface)] IDymoTBGroupCtrlEvent EventHandler);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetCaptionFontStyle([In()] int Value);
        /// <summary>
        /// The returned BSTR is converted by the marshaler into a managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetItemCaption([In()] int ItemID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetItemCaption([In()] int ItemID, [In()] [MarshalAs(UnmanagedType.BStr)] string Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetCheckedItem([In()] int ItemID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern EnumDymoCaptionPos GetCaptionPos();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetCaptionPos([In()] EnumDymoCaptionPos Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetCaption();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetCaption([In()] [MarshalAs(UnmanagedType.BStr)] string Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetToolTipString();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetToolTipString([In()] [MarshalAs(UnmanagedType.BStr)] string Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetID();
        /// <summary>
        /// Visible, Checked and Enabled cross as int rather than bool, so no boolean conversion is
        /// applied and the COM side sees the exact number passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetVisible();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetVisible([In()] int Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetChecked();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetChecked([In()] int Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetEnabled();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetEnabled([In()] int Value);
    }
}
