/*
 * Declares a COM menu item interface reachable only through IUnknown and a vtable. The item's
 * caption and its enabled, visible and checked states are read and written as get/set pairs. Its
 * child items are found, added, inserted and deleted by integer ID, and a select handler is
 * attached as an IDymoNotifyEvent paired with an event ID. Child items come back as DymoShellMenu
 * interface pointers.
 */
namespace Dymo
{

    /// <summary>
    /// InterfaceIsIUnknown means there is no IDispatch, so declaration order alone fixes each
    /// vtable slot. FOleAutomation marks the types as automation-compatible so the standard type
    /// library marshaler can carry calls between apartments.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("58726226-DCDE-41CF-AD79-7F8A89332E20")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FOleAutomation)]
    public interface IDymoShellMenu
    {

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        string GetCaption();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetCaption([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Value);

        /// <summary>
        /// Enabled, visible and checked flags are 32-bit ints rather than bool in both getters and
        /// setters.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetEnabled();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetEnabled([System.Runtime.InteropServices.In()] int Value);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetVisible();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetVisible([System.Runtime.InteropServices.In()] int Value);

        /// <summary>
        /// There is no setter for this flag; the separator choice is passed only when a child is
        /// created through AddSubMenu or InsertSubMenu.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int IsSeparator();

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        DymoShellMenu GetSubMenu([System.Runtime.InteropServices.In()] int ID);

        /// <summary>
        /// GetNextSubMenuID takes no argument, so the walk position is kept by the object behind
        /// this interface, and a walk begins with GetFirstSubMenuID.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetFirstSubMenuID();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetNextSubMenuID();

        /// <summary>
        /// The new child comes back as the return value and its ID through pID. That ID is what
        /// GetSubMenu, DeleteSubMenu and InsertSubMenu take.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        DymoShellMenu AddSubMenu([System.Runtime.InteropServices.In()] int IsSeparator, out int pID);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void DeleteSubMenu([System.Runtime.InteropServices.In()] int ID);

        /// <summary>
        /// The new child is placed relative to the existing ID given in BeforeThisSubMenuID,
        /// whereas AddSubMenu has no position argument.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        DymoShellMenu InsertSubMenu([System.Runtime.InteropServices.In()] int IsSeparator, [System.Runtime.InteropServices.In()] int BeforeThisSubMenuID, out int pID);

        /// <summary>
        /// The select handler and its EventID travel together: GetOnSelect returns both, and
        /// SetOnSelect takes both.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        IDymoNotifyEvent GetOnSelect(out int EventID);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetOnSelect([System.Runtime.InteropServices.In()] int EventID, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] IDymoNotifyEvent EventHandler);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetChecked();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetChecked([System.Runtime.InteropServices.In()] int Value);
    }
}
