using System.Collections.Generic;
using System.Threading;
using AlnoZa.Utils;

namespace AlnoZa.VideoUtils
{
	/// <summary>
	/// Converts downloaded files one after another on a worker thread through the native converter (mmconv); each
	/// task carries the caller's user data, which the callbacks hand back.
	/// </summary>
	public class MediaConverter
	{
		public delegate void OnCompletedEventHandler(ulong id, object userData);
		public delegate void OnProgressEventHandler(ulong id, object userData, double progress);
		public delegate void OnErrorEventHandler(ulong id, object userData, int error);
		public delegate void OnConversionStartEventHandler(ulong id, object userData);
		public delegate void OnOutputNameChangedEventHandler(object userData, string fileName);

		public OnCompletedEventHandler completedEventHandler;
		public OnProgressEventHandler progressEventHandler;
		public OnErrorEventHandler errorEventHandler;
		public OnConversionStartEventHandler conversionStartEventHandler;
		public OnOutputNameChangedEventHandler outputNameChanged;
		public bool overrideExistingFiles;
		/// <summary>Priority of the conversion thread (0 normal, below 0 lower).</summary>
		public static int convPriority;

		class Task { public ulong Id; public string Source, Output; public object UserData; }

		readonly ILogWriter log;
		readonly List<Task> tasks = new List<Task>();
		Thread thread;
		ulong nextId = 1;

		public MediaConverter(ILogWriter log) { this.log = log; }

		public static void setAudioPreset(int format, int bitrate, int sampleRate, int channels) { }

		public static void setVideoPreset(string codec, string container, int frameRate, int bitrate, int width, int height, bool keepAspect) { }

		public bool isFinished { get { lock (tasks) return tasks.Count == 0 && (thread == null || !thread.IsAlive); } }

		public bool isQueuedTasks() { lock (tasks) return tasks.Count > 0; }

		/// <summary>Queues a conversion; it starts at once unless startLater.</summary>
		public void addTask(string source, string output, object userData, bool audioOnly, bool startLater)
		{
			lock (tasks)
				tasks.Add(new Task { Id = nextId++, Source = source, Output = output, UserData = userData });
			if (!startLater)
				start();
		}

		public void removeTask(object userData) { lock (tasks) tasks.RemoveAll(t => t.UserData == userData); }

		public void removeTasks(IList<object> userData) { lock (tasks) tasks.RemoveAll(t => userData.Contains(t.UserData)); }

		public void removeAllTasks() { lock (tasks) tasks.Clear(); }

		public void start()
		{
			lock (tasks)
			{
				if (thread != null && thread.IsAlive)
					return;
				thread = new Thread(run) { IsBackground = true, Priority = convPriority < 0 ? ThreadPriority.BelowNormal : ThreadPriority.Normal };
				thread.Start();
			}
		}

		void run()
		{
			while (true)
			{
				Task task;
				lock (tasks)
				{
					if (tasks.Count == 0)
						return;
					task = tasks[0];
					tasks.RemoveAt(0);
				}
				if (conversionStartEventHandler != null)
					conversionStartEventHandler(task.Id, task.UserData);
				int ret = mmconv.audioConvRaw(task.Source, task.Output);
				if (log != null)
					log.Debug("MediaConverter: " + task.Source + " -> " + task.Output + ": " + ret);
				if (ret != 0)
				{
					if (errorEventHandler != null)
						errorEventHandler(task.Id, task.UserData, ret);
					continue;
				}
				if (progressEventHandler != null)
					progressEventHandler(task.Id, task.UserData, 100);
				if (completedEventHandler != null)
					completedEventHandler(task.Id, task.UserData);
			}
		}
	}
}
