using System.Timers;
using System.Windows.Forms;
using System.Security.Cryptography;
using AlnoZa.AppFx;
using AlnoZa.Common;
using AlnoZa.Common.IO;
using AlnoZa.Common.Logic;
using AlnoZa.Controls;
using AlnoZa.RockIdHelpers;
using AlnoZa.DialogForms;
using AlnoZa.Resources;
using AlnoZa.SubscriptionMgr;
using AlnoZa.TroubleShooter;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.YouTubeEnc;
using AlnoZa.YouTubeEnc.UpgradeSuccess;
using FreeDownload;
using FreeDownload.Downloader;
using HtmlAgilityPack;
using RtmpDownloader;


namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
    }
}
