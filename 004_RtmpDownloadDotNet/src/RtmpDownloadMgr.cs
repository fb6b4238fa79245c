using System;
using RtmpDownload;

namespace RtmpDownloadDotNet
{
    /// <summary>
    /// Joins FormMain to the engine: loads and starts it, hands it the callback structs (kept in fields
    /// while the engine holds their delegates), passes its calls on and frees the library on uninitialize.
    /// </summary>
    public class RtmpDownloadMgr
    {
        private RtmpDownloadWrapper wrapper = new RtmpDownloadWrapper();
        private RtmpDownloadDefs.RtmpDownloadCallback downloadCallback;
        private RtmpDownloadDefs.SendRtmpPacketCallback sendRtmpPacketCallback;
        private bool initialized;

        public RtmpDownloadDefs.RtmpDownloadOptionsChanged_EventHandler DownloadOptionsChangedEvent { get; set; }
        public RtmpDownloadDefs.SendRtmpPacket_EventHandler SendRtmpPacketEvent { get; set; }

        /// <summary>
        /// Leaves isInitialized() false when the engine can't be loaded or started.
        /// </summary>
        public void initialize(string dllDirectory)
        {
            try
            {
                wrapper.loadDll(dllDirectory);
                wrapper.start();
                downloadCallback = new RtmpDownloadDefs.RtmpDownloadCallback();
                downloadCallback.downloadOptionsChangedEventHandler += onDownloadOptionsChanged;
                wrapper.setDownloadCallback(downloadCallback);
                sendRtmpPacketCallback = new RtmpDownloadDefs.SendRtmpPacketCallback();
                sendRtmpPacketCallback.sendRtmpPacketEventHandler += onSendRtmpPacket;
                wrapper.setSendRtmpPacketCallback(sendRtmpPacketCallback);
                initialized = true;
            }
            catch (RtmpDownloadException ex)
            {
                Console.Error.WriteLine("RTMP engine not initialized: " + ex.Message);
                wrapper.freeDll();
            }
        }

        public bool isInitialized()
        {
            return initialized;
        }

        public void uninitialize()
        {
            initialized = false;
            wrapper.stop();
            wrapper.freeDll();
        }

        public UInt64 startDownload(string proxy, string pageUrl, string fileName, string destination, int quality)
        {
            return wrapper.startDownload(proxy, pageUrl, fileName, destination, quality);
        }

        public void stopDownloadAll()
        {
            wrapper.stopDownloadAll();
        }

        public void sendCmd(string cmd)
        {
            wrapper.sendCmd(cmd);
        }

        private void onDownloadOptionsChanged(UInt64 downloadId, int param)
        {
            DownloadOptionsChangedEvent?.Invoke(downloadId, param);
        }

        private int onSendRtmpPacket(sbyte[] response, UInt64 downloadId, int socket, int packetType,
                                     int requestSize, IntPtr request, int responseBufferSize)
        {
            var handler = SendRtmpPacketEvent;
            return handler == null ? -1 : handler(response, downloadId, socket, packetType, requestSize, request, responseBufferSize);
        }
    }
}
