/*
 * Exposes a creatable COM coclass for a spin control to .NET, and none of its methods has a
 * managed body: the runtime routes each extern call to the COM object. Minimum, maximum, step and
 * current value cross as doubles, width and height as ints, and spin type and caption position as
 * enums. Three event slots (spin up, spin down and Enter key) each have a getter that returns the
 * handler, with its id in an out parameter, and a setter that takes both. The caption, tooltip,
 * ID, visibility, checked and enabled members match those of the radio-button group wrapper.
 */
namespace Dymo
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// ComImport with this Guid means constructing the class creates the COM object by that CLSID.
    /// With no class interface generated, members are reached through the listed interfaces.
    /// </summary>
    [ComImport()]
    [Guid("D6FC6B23-0196-4183-876F-E603FE87DA05")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class DymoTBSpinCtrlClass : IDymoTBSpinCtrl, DymoTBSpinCtrl, IDymoToolbarObject
    {
        
        #pragma warning disable 0626
        /// <summary>
        /// No managed code relates Value to the minimum, maximum or step. Any clamping or rounding
        /// is left to the COM object, so calling GetValue after SetValue is how a caller sees what
        /// was kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern double GetMinValue();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetMinValue([In()] double Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern double GetMaxValue();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetMaxValue([In()] double Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern double GetStepValue();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetStepValue([In()] double Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern double GetValue();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetValue([In()] double Value);
        /// <summary>
        /// EnumDymoSpinType is passed as its underlying integer, and the managed side does not
        /// check that the value is a defined member.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern EnumDymoSpinType GetSpinType();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetSpinType([In()] EnumDymoSpinType Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern EnumDymoCaptionPos GetCaptionPos();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetCaptionPos([In()] EnumDymoCaptionPos Value);
        /// <summary>
        /// Width and Height are plain ints that pass through unchanged, with no unit conversion in
        /// this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetWidth();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetWidth([In()] int Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetHeight();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetHeight([In()] int Value);
        /// <summary>
        /// This class has no matching getter, so a caption font style set here cannot be read back
        /// through it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetCaptionFontStyle([In()] int Value);
        /// <summary>
        /// The handler is returned as an interface pointer and its id through the out parameter,
        /// matching the two arguments SetOnSpinUp takes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IDymoNotifyEvent GetOnSpinUp(out int EventID);
        /// <summary>
        /// The handler must implement IDymoNotifyEvent so the marshaler can pass it as a COM
        /// interface pointer, and it is stored with the supplied EventID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetOnSpinUp([In()] int EventID, [In()] [MarshalAs(UnmanagedType.Interface)] IDymoNotifyEvent EventHandler);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IDymoNotifyEvent GetOnSpinDn(out int EventID);
        /// <summary>
        /// The spin-down slot works the same way as spin-up but is separate, so each handler is set
        /// on its own.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetOnSpinDn([In()] int EventID, [In()] [MarshalAs(UnmanagedType.Interface)] IDymoNotifyEvent EventHandler);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IDymoNotifyEvent GetOnEnterKeyPressed(out int EventID);
        /// <summary>
        /// The Enter-key slot uses the same IDymoNotifyEvent type as the spin events, so one
        /// handler object may be registered for all three, told apart by EventID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetOnEnterKeyPressed([In()] int EventID, [In()] [MarshalAs(UnmanagedType.Interface)] IDymoNotifyEvent EventHandler);
        /// <summary>
        /// The BSTR returned by the COM object is converted to a managed string by the marshaler.
        /// </summary>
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
        /// <summary>
        /// GetID has no setter here, so the id can only be read.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetID();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetVisible();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetVisible([In()] int Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetChecked();
        /// <summary>
        /// Like Visible and Enabled, Checked is an int and crosses without boolean conversion.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetChecked([In()] int Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetEnabled();
        /// <summary>
        /// The int passes to the COM object unchanged, and any meaning given to values other than
        /// the ones the caller expects is decided there.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetEnabled([In()] int Value);
    }
}
