/*
 * Declares an empty COM interface that only inherits IDymoAddIn4, giving that interface set
 * another name.
 */
namespace Dymo
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("8FC5B862-8569-479B-A842-F730189B213A"), TypeLibType((short) 0x1050), ComVisible(false)]
    public interface DymoAddIn : IDymoAddIn4
    {
    }
}
