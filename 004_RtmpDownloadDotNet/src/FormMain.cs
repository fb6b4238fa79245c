/*
 * A Windows Forms window drives one RtmpDownloadMgr through its lifecycle. The constructor
 * initializes it with a module directory, and closing the form uninitializes it. Three buttons
 * start a download, stop all downloads, or send a text command. Each handler returns at once when
 * isInitialized is false. The start handler assigns both callbacks before calling startDownload.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RtmpDownloadDotNet
{
    public class FormMain : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button buttonStartDownload;
        private System.Windows.Forms.Button buttonStopAll;
        private System.Windows.Forms.Button buttonShowDownloaders;

        /// <summary>
        /// One manager serves every handler for the life of the form; it is created with the form
        /// and initialized in the constructor.
        /// </summary>
        private RtmpDownloadMgr downloader = new RtmpDownloadMgr();

        #region  Функции - обратного вызова

/////// Обработчик события - изменились опции загрузки файла потока
private void onRtmpDownloadOptionsChangedEventHandler(UInt64 downloadId, int param)
{
}

/////// Обработчик обратного вызова при отправке RTMP-пакета
private int onSendRtmpPacketEventHandler(sbyte[] response, UInt64 downloadId, int socket,
int packetType, int requestSize, IntPtr request, 
int responseBufferSize)
{
    // Every argument is ignored, so each packet gets -1.
    return -1; // действие по-умолчанию
}

///////
#endregion

        #region Работа с формой
        public FormMain()
        {
            InitializeComponent();

            // Инициализировать модуль загрузки видео
            downloader.initialize("D:\\rtmp_download2\\src\\Debug\\");   
        }

        private void buttonStartDownload_Click(object sender, EventArgs e)
        {
            System.String proxy = "qwerty";
            System.String pageURL = "http://www.youtube.com/watch?v=MLR6HyVp6Y0&feature=relmfu";
			System.String filename = "MyVideo-01";
            System.String destination = "c:\\test.flv";
            int qualitySet = 0;

            // When the manager is not initialized, no callbacks are assigned and nothing starts.
            if (downloader.isInitialized() == false)
            {
                return;
            }

            // назначить обработчики событий
            downloader.DownloadOptionsChangedEvent = onRtmpDownloadOptionsChangedEventHandler; // событие-описатель процесса загрузки
            downloader.SendRtmpPacketEvent = onSendRtmpPacketEventHandler; // событие-обработчик RTMP-пакетов

            // The quality value 0 and the other arguments are passed as they stand.
            downloader.startDownload(proxy, pageURL, filename, destination, qualitySet);
        }

        private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (downloader.isInitialized() == false)
            {
                return;
            }
            // Uninitialize runs only after a successful initialize, so an uninitialized manager is
            // left alone.
            downloader.uninitialize();
        }

        private void buttonStopAll_Click(object sender, EventArgs e)
        {
            if (downloader.isInitialized() == false)
            {
                return;
            }
            downloader.stopDownloadAll();
        }

        private void buttonShowDownloaders_Click(object sender, EventArgs e)
        {
            if (downloader.isInitialized() == false)
            {
                return;
            }
            // The command text goes to sendCmd unchanged.
            System.String str = "/showwindow 1";
            downloader.sendCmd(str);
        }
        #endregion

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never creates components, so it stays null and only the base
            // disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The buttons stack at x 12 with y 12, 53 and 94; each is 35 high, leaving 6-pixel gaps
        /// (12 + 35 = 47, then 53).
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonStartDownload = new System.Windows.Forms.Button();
            this.buttonStopAll = new System.Windows.Forms.Button();
            this.buttonShowDownloaders = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonStartDownload
            // 
            this.buttonStartDownload.Location = new System.Drawing.Point(12, 12);
            this.buttonStartDownload.Name = "buttonStartDownload";
            this.buttonStartDownload.Size = new System.Drawing.Size(123, 35);
            this.buttonStartDownload.TabIndex = 0;
            this.buttonStartDownload.Text = "Start download";
            this.buttonStartDownload.UseVisualStyleBackColor = true;
            this.buttonStartDownload.Click += new System.EventHandler(this.buttonStartDownload_Click);
            // 
            // buttonStopAll
            // 
            this.buttonStopAll.Location = new System.Drawing.Point(12, 94);
            this.buttonStopAll.Name = "buttonStopAll";
            this.buttonStopAll.Size = new System.Drawing.Size(123, 35);
            this.buttonStopAll.TabIndex = 1;
            this.buttonStopAll.Text = "Stop all";
            this.buttonStopAll.UseVisualStyleBackColor = true;
            this.buttonStopAll.Click += new System.EventHandler(this.buttonStopAll_Click);
            // 
            // buttonShowDownloaders
            // 
            this.buttonShowDownloaders.Location = new System.Drawing.Point(12, 53);
            this.buttonShowDownloaders.Name = "buttonShowDownloaders";
            this.buttonShowDownloaders.Size = new System.Drawing.Size(123, 35);
            this.buttonShowDownloaders.TabIndex = 2;
            this.buttonShowDownloaders.Text = "Show downloaders";
            this.buttonShowDownloaders.UseVisualStyleBackColor = true;
            this.buttonShowDownloaders.Click += new System.EventHandler(this.buttonShowDownloaders_Click);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(563, 289);
            this.Controls.Add(this.buttonShowDownloaders);
            this.Controls.Add(this.buttonStopAll);
            this.Controls.Add(this.buttonStartDownload);
            this.Name = "FormMain";
            this.Text = "RTMP Downloader";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormMain_FormClosed);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
