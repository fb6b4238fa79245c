using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RtmpDownload;
using RtmpDownloadDotNet;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class RtmpTests
    {
        [DllImport("libc")] static extern int dup(int fd);
        [DllImport("libc")] static extern int dup2(int fd, int fd2);
        [DllImport("libc")] static extern int fflush(IntPtr stream);

        /// <summary>What the engine prints to the native standard error while the action runs.</summary>
        static string EngineOutput(Action action)
        {
            string path = Path.GetTempFileName();
            using (var file = File.OpenWrite(path))
            {
                int saved = dup(2);
                dup2((int)file.SafeFileHandle.DangerousGetHandle(), 2);
                try { action(); }
                finally { fflush(IntPtr.Zero); dup2(saved, 2); }
            }
            return File.ReadAllText(path);
        }

        static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        static RtmpDownloadWrapper LoadedWrapper()
        {
            var wrapper = new RtmpDownloadWrapper();
            wrapper.loadDll(null);
            return wrapper;
        }

        [Fact]
        public void FormButtonsReachTheEngine()
        {
            using (var form = new FormMain())
            {
                form.Show();
                var downloader = Field<RtmpDownloadMgr>(form, "downloader");
                Assert.True(downloader.isInitialized());
                var engine = LoadedWrapper();

                string started = EngineOutput(() => Field<Button>(form, "buttonStartDownload").PerformClick());
                Assert.Contains("key=qwerty, url=http://", started);
                Assert.Contains("answered -1 (default action)", started);
                ulong id = engine.downloadIdAt(engine.downloadCount() - 1);
                Assert.Equal("MyVideo-01", engine.getDownloadTitle(id));
                Assert.Equal("c:\\test.flv", engine.getDownloadOutput(id));
                Assert.Equal(RtmpDownloadDefs.DownloadState.InProcess, engine.getDownloadState(id));

                Assert.Contains("hrtmp_sendCmd(/showwindow 1)",
                    EngineOutput(() => Field<Button>(form, "buttonShowDownloaders").PerformClick()));

                Field<Button>(form, "buttonStopAll").PerformClick();
                for (int i = 0; i < engine.downloadCount(); i++)
                    Assert.Equal(RtmpDownloadDefs.DownloadState.Stopped, engine.getDownloadState(engine.downloadIdAt(i)));

                Assert.Contains("hrtmp_stop()", EngineOutput(form.Close));
                Assert.False(downloader.isInitialized());
                Assert.False(Field<RtmpDownloadWrapper>(downloader, "wrapper").isDllLoaded());
                engine.freeDll();
            }
        }

        [Fact]
        public void SendPacketCallbackGetsTheNewDownload()
        {
            var mgr = new RtmpDownloadMgr();
            mgr.initialize(null);
            ulong called = 0, id = 0;
            mgr.SendRtmpPacketEvent = (response, downloadId, socket, type, size, request, bufferSize) =>
            {
                called = downloadId;
                response[0] = (sbyte)'o';
                return 0;
            };
            string engine = EngineOutput(() => id = mgr.startDownload("key", "rtmp://localhost/a", "a", "a.flv", 1));
            Assert.Equal(id, called);
            Assert.Contains("answered 0, response \"o\"", engine);
            mgr.uninitialize();
        }

        [Fact]
        public void LongTextTakesTheSecondPass()
        {
            var engine = LoadedWrapper();
            engine.start();
            string title = new string('t', 5000);
            ulong id = engine.startDownload("k", "u", title, "o", 0);
            Assert.Equal(title, engine.getDownloadTitle(id));
            engine.freeDll();
        }

        [Fact]
        public void UnknownStateReadsAsUnknown()
        {
            var convert = typeof(RtmpDownloadWrapper).GetMethod("intToDownloadState", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Equal(RtmpDownloadDefs.DownloadState.Unknown, convert.Invoke(new RtmpDownloadWrapper(), new object[] { 99 }));
            Assert.Equal(RtmpDownloadDefs.DownloadState.Paused, convert.Invoke(new RtmpDownloadWrapper(), new object[] { 50 }));
        }

        [Fact]
        public void CallsBeforeLoadFailWithNotLoaded()
        {
            var ex = Assert.Throws<RtmpDownloadException>(() => new RtmpDownloadWrapper().start());
            Assert.Equal((int)RtmpDownloadDefs.RETURN_CODES.RETCODE_LIBRARY_NOT_LOADED, ex.SystemError);
        }

        delegate int TNoSuch();

        [Fact]
        public void MissingExportFailsInit()
        {
            var holder = new ProcedureHolder<TNoSuch>("hrtmp_noSuchExport");
            Assert.Equal(RtmpDownloadException.procAddrNotInitialized,
                Assert.Throws<RtmpDownloadException>(() => holder.getProc()).CustomError);
            IntPtr module = WinSysUtils.LoadLibrary(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, RtmpDownloadDefs.DllName));
            Assert.Equal(RtmpDownloadException.getProcAddrFailed,
                Assert.Throws<RtmpDownloadException>(() => holder.init(module)).CustomError);
            WinSysUtils.FreeLibrary(module);
        }
    }
}
