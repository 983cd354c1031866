/*
 * Declares a COM interface for reading and writing the text of a status bar column chosen by
 * index. It is IUnknown-only, so both calls are reached through vtable slots in declaration order.
 */
namespace Dymo
{

    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("8B361F44-1EFC-4FF3-B64B-DBDDC1B2291B")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FOleAutomation)]
    public interface IDymoStatusBar
    {

        /// <summary>
        /// Text crosses as a BSTR in both directions, and the signature sets no index range.
        /// Because PreserveSig is not set, a failing HRESULT for an index becomes an exception.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        string GetColumnText([System.Runtime.InteropServices.In()] int Index);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetColumnText([System.Runtime.InteropServices.In()] int Index, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Value);
    }
}
