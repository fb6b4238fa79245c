/*
 * Declares the interop definitions for a native download engine whose library file name is
 * DllName. It covers result codes tied to RtmpDownloadException's constants, per-download
 * lifecycle states, and cdecl delegate types the engine calls back through. Two structs group
 * those delegates as events: one carries start, pause, progress, failure and option notifications
 * keyed by a download id, and the other is a packet hook that fills a response buffer and returns
 * an Int32.
 */
using System;
using System.Runtime.InteropServices;

namespace RtmpDownload
{
    public class RtmpDownloadDefs
    {
        /// <summary>
        /// A const rather than a static field, so it can be used in attribute arguments such as
        /// DllImport, which accept only compile-time constants.
        /// </summary>
        public const string DllName = "nxplib.dll";

        /// <summary>
        /// Results of the engine's exports; the values are RtmpDownloadException's codes.
        /// </summary>
        public enum RETURN_CODES
        {
            /// <summary>
            /// Binding each member to the exception's constant keeps the two sets of codes equal;
            /// for example, RETCODE_BUFFER_TOO_SMALL is 5, the same value as overflowCapacity.
            /// </summary>
            RETCODE_SUCCESS = RtmpDownloadException.success,
            RETCODE_BUFFER_TOO_SMALL = RtmpDownloadException.overflowCapacity,
            RETCODE_LIBRARY_NOT_LOADED = RtmpDownloadException.dllNotLoaded
        };

        public enum ChangeItemDetails
        {
            /// <summary>
            /// Unknown is 0, the value an uninitialised field of this enum holds.
            /// </summary>
            Unknown = 0,
            OutputChanged = 1
        };

        public enum DownloadState
        {
            /// <summary>
            /// States are spaced by tens, and Unknown = 0 is what a default DownloadState holds, so
            /// it never reads as Ready.
            /// </summary>
            Unknown = 0,
            Ready = 10,
            InQueue = 20,
            InProcess = 30,
            Completed = 40,
            Paused = 50,
            Resumed = 60,
            Stopped = 70,
            Failed = 80
        };

        /// <summary>
        /// Cdecl must match the native side's calling convention. A delegate handed to native code
        /// must also stay referenced from managed code for as long as the engine may call it, or
        /// the garbage collector can reclaim it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void RtmpDownloadStarted_EventHandler(UInt64 downloadId);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void RtmpDownloadComplete_EventHandler(UInt64 downloadId);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void RtmpDownloadPaused_EventHandler(UInt64 downloadId);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void RtmpDownloadResumed_EventHandler(UInt64 downloadId);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void RtmpDownloadStopped_EventHandler(UInt64 downloadId);
        /// <summary>
        /// Progress carries the running byte count as signed 64 bits, alongside single-precision
        /// progress, elapsed-time and speed values.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void RtmpDownloadProgress_EventHandler(UInt64 downloadId, Int64 downloadedBytes,
                                                        Single progress, Single elapsedTime, Single speed);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void RtmpDownloadFailed_EventHandler(UInt64 downloadId, Int32 error1, Int32 error2);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void RtmpDownloadOptionsChanged_EventHandler(UInt64 downloadId, Int32 param);
        /// <summary>
        /// The native caller owns the request buffer, so it comes in as an IntPtr; the response
        /// array is marshalled as a plain pointer, sized by responseBufferSize and copied back to the
        /// engine when the handler returns.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 SendRtmpPacket_EventHandler([In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 6)] SByte[] response,
                                                          UInt64 downloadId, Int32 socket, Int32 packetType,
                                                          Int32 requestSize, IntPtr request,
                                                          Int32 responseBufferSize);

        /// <summary>
        /// Because this is a struct, copying it copies the delegate references behind its events,
        /// so handlers added to a copy do not reach the original instance.
        /// </summary>
        public struct RtmpDownloadCallback
        {
            public event RtmpDownloadStarted_EventHandler downloadStartedEventHandler;
            public event RtmpDownloadComplete_EventHandler downloadCompleteEventHandler;
            public event RtmpDownloadPaused_EventHandler downloadPausedEventHandler;
            public event RtmpDownloadResumed_EventHandler downloadResumedEventHandler;
            public event RtmpDownloadStopped_EventHandler downloadStoppedEventHandler;
            public event RtmpDownloadProgress_EventHandler downloadProgressEventHandler;
            public event RtmpDownloadFailed_EventHandler downloadFailedEventHandler;
            public event RtmpDownloadOptionsChanged_EventHandler downloadOptionsChangedEventHandler;
        }

        /// <summary>
        /// Holds the single packet hook; the value-copy rule described for RtmpDownloadCallback
        /// applies here too.
        /// </summary>
        public struct SendRtmpPacketCallback
        {
            public event SendRtmpPacket_EventHandler sendRtmpPacketEventHandler;
        }
    }
}
