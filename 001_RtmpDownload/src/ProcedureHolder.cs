using System;
using System.Runtime.InteropServices;

namespace RtmpDownload
{
    /// <summary>
    /// One export of the engine: named when made, resolved by init from a loaded module, handed out
    /// as a delegate by getProc and forgotten by clear.
    /// </summary>
    internal class ProcedureHolder<T> where T : class
    {
        private readonly string procName;
        private T proc;

        public ProcedureHolder(string procName)
        {
            this.procName = procName;
        }

        public void init(IntPtr module)
        {
            IntPtr address = WinSysUtils.GetProcAddress(module, procName);
            if (address == IntPtr.Zero)
                throw new RtmpDownloadException(RtmpDownloadException.getProcAddrFailed, Marshal.GetLastWin32Error(),
                                                "Procedure '" + procName + "' not found.");
            proc = Marshal.GetDelegateForFunctionPointer(address, typeof(T)) as T;
        }

        public T getProc()
        {
            if (proc == null)
                throw new RtmpDownloadException(RtmpDownloadException.procAddrNotInitialized,
                                                "Procedure '" + procName + "' not initialized.");
            return proc;
        }

        public void clear()
        {
            proc = null;
        }
    }
}
