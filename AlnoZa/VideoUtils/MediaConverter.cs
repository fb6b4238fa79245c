using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using AlnoZa.Utils;

namespace AlnoZa.VideoUtils
{
	/// <summary>
	/// The conversions after download: a queue of tasks run one at a time on a worker thread through the native
	/// converter (mmconv). The output takes the extension of the preset's container. The handlers are called on the
	/// worker thread.
	/// </summary>
	public class MediaConverter
	{
		public delegate void OnConversionStartEventHandler(ulong id, object userData);
		public delegate void OnProgressEventHandler(ulong id, object userData, double progress);
		public delegate void OnCompletedEventHandler(ulong id, object userData);
		/// <summary>The converter's error code (mmconv: 1 the input can't be read, 2 the output can't be written).</summary>
		public delegate void OnErrorEventHandler(ulong id, object userData, int error);
		public delegate void OnOutputNameChangedEventHandler(object userData, string fileName);

		public OnConversionStartEventHandler conversionStartEventHandler;
		public OnProgressEventHandler progressEventHandler;
		public OnCompletedEventHandler completedEventHandler;
		public OnErrorEventHandler errorEventHandler;
		public OnOutputNameChangedEventHandler outputNameChanged;

		/// <summary>An output that exists is replaced; otherwise the new one gets an index in its name.</summary>
		public bool overrideExistingFiles;
		/// <summary>The worker's priority: 0 below normal, 1 normal, 2 above normal.</summary>
		public static int convPriority = 1;
		/// <summary>1 when the encoder may use the graphics card.</summary>
		public static int acceleratorActivated;

		static int s_audioFormat, s_audioBitrate, s_audioSampleRate, s_audioChannels;
		static string s_videoCodec, s_container;
		static int s_videoFrameRate, s_videoBitrate, s_videoWidth, s_videoHeight;
		static bool s_videoFlag;

		class Task
		{
			public ulong Id;
			public string Source, Output;
			public object UserData;
			public bool KeepAudio, Removed;
		}

		readonly ILogWriter m_log;
		readonly object m_lock = new object();
		readonly List<Task> m_queue = new List<Task>();
		Task m_current;
		Thread m_worker;
		ulong m_lastId;

		public MediaConverter(ILogWriter log)
		{
			m_log = log;
		}

		/// <summary>The audio settings of the next conversions.</summary>
		public static void setAudioPreset(int format, int bitrate, int sampleRate, int channels)
		{
			s_audioFormat = format; s_audioBitrate = bitrate; s_audioSampleRate = sampleRate; s_audioChannels = channels;
		}

		/// <summary>The video settings of the next conversions; the container names the output's extension.</summary>
		public static void setVideoPreset(string codec, string container, int frameRate, int bitrate, int width, int height, bool flag)
		{
			s_videoCodec = codec; s_container = container; s_videoFrameRate = frameRate; s_videoBitrate = bitrate;
			s_videoWidth = width; s_videoHeight = height; s_videoFlag = flag;
		}

		/// <summary>Queues the conversion of source into output; keepAudio takes the source's sound as it is.</summary>
		public void addTask(string source, string output, object userData, bool keepAudio, bool startNow)
		{
			lock (m_lock)
				m_queue.Add(new Task { Id = ++m_lastId, Source = source, Output = output, UserData = userData, KeepAudio = keepAudio });
			if (startNow)
				start();
		}

		/// <summary>Takes the item's task out of the queue; a running one is stopped and its output deleted.</summary>
		public void removeTask(object userData)
		{
			removeTasks(new List<object> { userData });
		}

		public void removeTasks(IList<object> userDatas)
		{
			lock (m_lock)
			{
				m_queue.RemoveAll(t => userDatas.Contains(t.UserData));
				if (m_current != null && userDatas.Contains(m_current.UserData))
					m_current.Removed = true;
			}
		}

		public void removeAllTasks()
		{
			lock (m_lock)
			{
				m_queue.Clear();
				if (m_current != null)
					m_current.Removed = true;
			}
		}

		/// <summary>Starts the worker on the queued tasks, unless it runs already.</summary>
		public void start()
		{
			lock (m_lock)
			{
				if (m_worker != null || m_queue.Count == 0)
					return;
				m_worker = new Thread(Run) { IsBackground = true, Name = "MediaConverter" };
				m_worker.Priority = convPriority <= 0 ? ThreadPriority.BelowNormal : convPriority == 1 ? ThreadPriority.Normal : ThreadPriority.AboveNormal;
				m_worker.Start();
			}
		}

		/// <summary>Nothing queued and nothing running.</summary>
		public bool isFinished
		{
			get { lock (m_lock) return m_worker == null && m_queue.Count == 0; }
		}

		/// <summary>Tasks wait for start().</summary>
		public bool isQueuedTasks()
		{
			lock (m_lock) return m_worker == null && m_queue.Count > 0;
		}

		void Run()
		{
			while (true)
			{
				Task task;
				lock (m_lock)
				{
					if (m_queue.Count == 0)
					{
						m_current = null;
						m_worker = null;
						return;
					}
					task = m_current = m_queue[0];
					m_queue.RemoveAt(0);
				}
				Convert(task);
			}
		}

		void Convert(Task task)
		{
			if (conversionStartEventHandler != null)
				conversionStartEventHandler(task.Id, task.UserData);

			string output = task.Output;
			if (!string.IsNullOrEmpty(s_container))
				output = Path.ChangeExtension(output, "." + s_container);
			if (!overrideExistingFiles && File.Exists(output))
				output = FileUtils.AppendIndexToFileName(output);
			if (output != task.Output && outputNameChanged != null)
				outputNameChanged(task.UserData, output);

			if (m_log != null && m_log.IsDebugEnabled)
				m_log.Debug(string.Format("MediaConverter: {0} -> {1}; audio {2} {3} kbit/s {4} Hz {5} ch{6}; video {7} {8} {9} kbit/s {10}x{11} {12} fps{13}; accelerator {14}",
					task.Source, output, s_audioFormat, s_audioBitrate, s_audioSampleRate, s_audioChannels, task.KeepAudio ? " (kept)" : "",
					s_videoCodec, s_container, s_videoBitrate, s_videoWidth, s_videoHeight, s_videoFrameRate, s_videoFlag ? "" : " (off)", acceleratorActivated));

			int result;
			try
			{
				string folder = Path.GetDirectoryName(output);
				if (!string.IsNullOrEmpty(folder))
					Directory.CreateDirectory(folder);
				mmconv.ProgressCallback progress = percent =>
				{
					if (!task.Removed && progressEventHandler != null)
						progressEventHandler(task.Id, task.UserData, percent);
				};
				result = mmconv.convertFile(task.Source, output, progress);
				GC.KeepAlive(progress);
			}
			catch (IOException)
			{
				result = 2;
			}

			if (task.Removed)
			{
				try { File.Delete(output); }
				catch (IOException) { }
				return;
			}
			if (result == 0)
			{
				if (completedEventHandler != null)
					completedEventHandler(task.Id, task.UserData);
			}
			else
			{
				if (m_log != null)
					m_log.Error(string.Format("MediaConverter: {0} -> {1} failed, result {2}", task.Source, output, result));
				if (errorEventHandler != null)
					errorEventHandler(task.Id, task.UserData, result);
			}
		}
	}
}
