/*
 * Declares a COM interface over sidebar items addressed by integer ID, with get and set calls for
 * each item's enabled, checked and visible state. It is IUnknown-only, so calls go through vtable
 * slots in declaration order, and flags are passed as ints.
 */
namespace Dymo
{

    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("437B2CF0-DFF1-41B5-8056-7C120C32D857")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FOleAutomation)]
    public interface IDymoSidebar
    {

        /// <summary>
        /// Every getter and setter takes the ID first; which IDs are valid is decided by the
        /// component, not by these signatures.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetEnabled([System.Runtime.InteropServices.In()] int ID);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetEnabled([System.Runtime.InteropServices.In()] int ID, [System.Runtime.InteropServices.In()] int Value);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetChecked([System.Runtime.InteropServices.In()] int ID);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetChecked([System.Runtime.InteropServices.In()] int ID, [System.Runtime.InteropServices.In()] int Value);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetVisible([System.Runtime.InteropServices.In()] int ID);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetVisible([System.Runtime.InteropServices.In()] int ID, [System.Runtime.InteropServices.In()] int Value);
    }
}
