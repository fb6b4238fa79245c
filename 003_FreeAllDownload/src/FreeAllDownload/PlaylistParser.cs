using System.Collections.Generic;
using System.Text;
using System.Threading;
using AlnoZa.Utils;

namespace FreeAllDownload
{
	/// <summary>
	/// Reads the entries of playlist links one after another on a worker thread through the download-helper engine
	/// (dlhpr.parsePlaylist) and hands each result to completedEventHandler.
	/// </summary>
	public class PlaylistParser
	{
		public delegate void OnCompletedEventHandler(uint id, int error_code, string error_msg, string playlist_content_utf8);
		public OnCompletedEventHandler completedEventHandler;

		class Task { public ulong Id; public string Url; public int UrlType, UrlSubtype; }

		const uint BUFFER_CHARS = 64000;
		readonly List<Task> tasks = new List<Task>();
		Thread thread;
		volatile bool stop;

		public bool IsFinished { get { lock (tasks) return tasks.Count == 0 && (thread == null || !thread.IsAlive); } }

		public void AddTask(ulong id, string url, int urlType, int urlSubtype)
		{
			lock (tasks)
			{
				tasks.Add(new Task { Id = id, Url = url, UrlType = urlType, UrlSubtype = urlSubtype });
				if (thread != null && thread.IsAlive)
					return;
				stop = false;
				thread = new Thread(run) { IsBackground = true };
				thread.Start();
			}
		}

		/// <summary>Drops the item's playlist; a running parse of it is stopped unless keepRunning.</summary>
		public void RemoveTask(DliItem item, bool keepRunning)
		{
			DliItemInfo info = item.UserData as DliItemInfo;
			if (info == null)
				return;
			lock (tasks)
				tasks.RemoveAll(t => t.Id == info.Id);
			if (!keepRunning)
				dlhpr.stopParsingPlaylist(item.Url);
		}

		public void RemoveAllTasks()
		{
			lock (tasks)
				tasks.Clear();
			dlhpr.stopParsingPlaylist(null);
		}

		public void Stop()
		{
			stop = true;
			RemoveAllTasks();
		}

		void run()
		{
			while (!stop)
			{
				Task task;
				lock (tasks)
				{
					if (tasks.Count == 0)
						return;
					task = tasks[0];
					tasks.RemoveAt(0);
				}
				StringBuilder info = new StringBuilder((int)BUFFER_CHARS), content = new StringBuilder((int)BUFFER_CHARS);
				int ret = dlhpr.parsePlaylist((uint)task.Id, task.Url, task.UrlType, task.UrlSubtype, info, BUFFER_CHARS, content, BUFFER_CHARS);
				if (!stop && completedEventHandler != null)
					completedEventHandler((uint)task.Id, ret, info.ToString(), content.ToString());
			}
		}
	}
}
