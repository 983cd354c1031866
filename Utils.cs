/*
 * Reads the machine's total physical memory through the Win32 GlobalMemoryStatusEx call and
 * returns it in bytes, throwing a Win32Exception with the system error code when the call fails.
 */
using System.Runtime.InteropServices;

public class Utils{

    [DllImport("kernel32.dll", SetLastError = true)]
    static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX buffer);
    public static ulong GetPhysicalMemory(){
        MEMORYSTATUSEX memoryStatus = new MEMORYSTATUSEX();
        // The call needs the structure's own size in its length field before it will fill it in.
        memoryStatus.length = Marshal.SizeOf(memoryStatus);

        if (!GlobalMemoryStatusEx(ref memoryStatus)){
            int errorCode = Marshal.GetLastWin32Error();
            throw new System.ComponentModel.Win32Exception(errorCode);
        }

        return memoryStatus.totalPhys;
    }

    struct MEMORYSTATUSEX{
        public int length;
        public int memoryLoad;
        public ulong totalPhys;
        public ulong availPhys;
        public ulong totalPageFile;
        public ulong availPageFile;
        public ulong totalVirtual;
        public ulong availVirtual;
        public ulong availExtendedVirtual;
    }
}
