/*
 * Wraps a native download engine library that is loaded at run time: loadDll finds and loads the
 * DLL, then binds each ProcedureHolder to one exported function by name, and freeDll unloads the
 * module and clears the holders. Every engine call first passes checkDll, fetches its delegate
 * with getProc, calls it and turns any return code other than RETCODE_SUCCESS into an
 * RtmpDownloadException that carries the code. Values come back through ref parameters or, for
 * text, through a char buffer that is grown once when the library reports it too small. The opened
 * flag, guarded by openedLocker, is the shared state that gates every engine call, so loadDll must
 * succeed before start or any download operation.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;


namespace RtmpDownload
{
		/// <summary>
		/// An instance is usable only between a successful loadDll and the next freeDll. Calling
		/// loadDll on an instance that is already loaded returns at once, so loading from another
		/// directory needs freeDll first.
		/// </summary>
		internal class RtmpDownloadWrapper
		{
				/// <summary>
				/// True only after loadDll has bound every procedure, and reset by freeDll. It is
				/// read and written only inside lock(openedLocker), through isDllLoaded and the two
				/// assignments.
				/// </summary>
				private bool opened;
				/// <summary>
				/// Guards only opened; hDllModule and the holders are changed outside this lock.
				/// </summary>
				private volatile object openedLocker = new object();

				/// <summary>
				/// Module handle from LoadLibrary, where zero means nothing is loaded. freeDll
				/// tests for a nonzero value to decide whether FreeLibrary must be called.
				/// </summary>
				private IntPtr hDllModule;
				/// <summary>
				/// Each holder pairs one delegate type with the export name given in the
				/// constructor. init binds it against hDllModule and clear drops the binding, so
				/// every holder field must appear in the constructor, in loadDll and in freeDll.
				/// </summary>
				private ProcedureHolder<TStart> startDelegate;
				private ProcedureHolder<TStop> stopDelegate;
				private ProcedureHolder<TStartDownload> startDownloadDelegate;
				private ProcedureHolder<TPauseDownload> pauseDownloadDelegate;
				private ProcedureHolder<TResumeDownload> resumeDownloadDelegate;
				private ProcedureHolder<TStopDownload> stopDownloadDelegate;
				private ProcedureHolder<TStopDownloadAll> stopDownloadAllDelegate;
				private ProcedureHolder<TExistsDownload> existsDownloadDelegate;
				private ProcedureHolder<TDownloadCount> downloadCountDelegate;
				private ProcedureHolder<TDownloadIdAt> downloadIdAtDelegate;

				private ProcedureHolder<TGetDownloadUrl> getDownloadUrlDelegate;
				private ProcedureHolder<TGetDownloadTitle> getDownloadTitleDelegate;
				private ProcedureHolder<TGetDownloadOutput> getDownloadOutputDelegate;
				private ProcedureHolder<TGetDownloadDuration> getDownloadDurationDelegate;
				private ProcedureHolder<TIsDownloadComplete> isDownloadCompleteDelegate;
				private ProcedureHolder<TGetDownloadState> getDownloadStateDelegate;
				private ProcedureHolder<TGetDownloadProgress> getDownloadProgressDelegate;
				private ProcedureHolder<TGetDownloadElapsedTime> getDownloadElapsedTimeDelegate;
				private ProcedureHolder<TGetDownloadSpeed> getDownloadSpeedDelegate;

				private ProcedureHolder<TSetDownloadCallback> setDownloadCallbackDelegate;
				private ProcedureHolder<TSetSendRtmpPacketCallback> setSendRtmpPacketCallbackDelegate;

				private ProcedureHolder<TSendCmd2Item> sendCmd2ItemDelegate;
				private ProcedureHolder<TSendCmd> sendCmdDelegate;

				private ProcedureHolder<TIs3rdPluginInstalled> is3rdPluginInstalledDelegate;
		

				/// <summary>
				/// Only records export names and loads nothing. Until loadDll succeeds, every
				/// engine method throws RETCODE_LIBRARY_NOT_LOADED through checkDll.
				/// </summary>
				public RtmpDownloadWrapper()
				{
						opened = false;
						hDllModule = new IntPtr(0);

						// These strings are the export names looked up when loadDll calls init, so
						// they must match the library's exports exactly.
						startDelegate = new ProcedureHolder<TStart>("hrtmp_start");
						stopDelegate = new ProcedureHolder<TStop>("hrtmp_stop");
						startDownloadDelegate = new ProcedureHolder<TStartDownload>("hrtmp_startDownload");
						pauseDownloadDelegate = new ProcedureHolder<TPauseDownload>("hrtmp_pauseDownload");
						resumeDownloadDelegate = new ProcedureHolder<TResumeDownload>("hrtmp_resumeDownload");
						stopDownloadDelegate = new ProcedureHolder<TStopDownload>("hrtmp_stopDownload");
						stopDownloadAllDelegate = new ProcedureHolder<TStopDownloadAll>("hrtmp_stopDownloadAll");
						existsDownloadDelegate = new ProcedureHolder<TExistsDownload>("hrtmp_existsDownload");
						downloadCountDelegate = new ProcedureHolder<TDownloadCount>("hrtmp_downloadCount");
						downloadIdAtDelegate = new ProcedureHolder<TDownloadIdAt>("hrtmp_downloadIdAt");

						getDownloadUrlDelegate = new ProcedureHolder<TGetDownloadUrl>("hrtmp_getDownloadUrl");
						getDownloadTitleDelegate = new ProcedureHolder<TGetDownloadTitle>("hrtmp_getDownloadTitle");
						getDownloadOutputDelegate = new ProcedureHolder<TGetDownloadOutput>("hrtmp_getDownloadOutput");
						getDownloadDurationDelegate = new ProcedureHolder<TGetDownloadDuration>("hrtmp_getDownloadDuration");
						isDownloadCompleteDelegate = new ProcedureHolder<TIsDownloadComplete>("hrtmp_isDownloadComplete");
						getDownloadStateDelegate = new ProcedureHolder<TGetDownloadState>("hrtmp_getDownloadState");
						getDownloadProgressDelegate = new ProcedureHolder<TGetDownloadProgress>("hrtmp_getDownloadProgress");
						getDownloadElapsedTimeDelegate = new ProcedureHolder<TGetDownloadElapsedTime>("hrtmp_getDownloadElapsedTime");
						getDownloadSpeedDelegate = new ProcedureHolder<TGetDownloadSpeed>("hrtmp_getDownloadSpeed");

						// The export names for the two callback setters end in Functions, unlike
						// the names of the methods that call them.
						setDownloadCallbackDelegate = new ProcedureHolder<TSetDownloadCallback>("hrtmp_setDownloadCallbackFunctions");
						setSendRtmpPacketCallbackDelegate = new ProcedureHolder<TSetSendRtmpPacketCallback>("hrtmp_setSendRtmpPacketCallbackFunctions");

						sendCmd2ItemDelegate = new ProcedureHolder<TSendCmd2Item>("hrtmp_sendCmd2Item");
						sendCmdDelegate = new ProcedureHolder<TSendCmd>("hrtmp_sendCmd");

						is3rdPluginInstalledDelegate = new ProcedureHolder<TIs3rdPluginInstalled>("hrtmp_is3rdPluginInstalled");
				}


				/// <summary>
				/// Needs a loaded DLL. freeDll does not call stop, so a caller that unloads the
				/// library has to stop the engine itself first.
				/// </summary>
				public void start()
				{
						checkDll();
						TStart method = startDelegate.getProc();
						
						int resultStart = method();
						if (resultStart != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(resultStart, "Failed to start engine.");
				}
				

				public void stop()
				{
						checkDll();
						TStop method = stopDelegate.getProc();    
			
						int resultStop = method();
						if (resultStop != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(resultStop, "Failed to stop engine.");
				}

				/// <summary>
				/// The engine writes the new item's id through the ref parameter, and that id is
				/// returned only when the call succeeds. The four strings are passed as
				/// NUL-terminated UTF-16 pointers, as the LPWStr attributes on TStartDownload
				/// specify, and videoFormat is passed unchanged.
				/// </summary>
				public UInt64 startDownload(string key, string url, string title, string output, int videoFormat)
				{
						checkDll();
						TStartDownload method = startDownloadDelegate.getProc();

						UInt64 downloadId = 0;
						int resultStart = method(ref downloadId, key, url, title, output, videoFormat);
						if (resultStart != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(resultStart, "Failed to start download.");
						return downloadId;
				}

				/// <summary>
				/// Pause, resume and stop by id share one pattern: the id goes straight to the
				/// library, and any non-success code becomes an exception.
				/// </summary>
				public void pauseDownload(UInt64 id)
				{
						checkDll();
						TPauseDownload method = pauseDownloadDelegate.getProc();
						int resultPause = method(id);
						if (resultPause != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(resultPause, "Failed to pause download.");
				}

				public void resumeDownload(UInt64 id)
				{
						checkDll();
						TResumeDownload method = resumeDownloadDelegate.getProc();
						int resultResume = method(id);
						if (resultResume != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(resultResume, "Failed to resume download.");
				}


				public void stopDownload(UInt64 id)
				{
						checkDll();
						TStopDownload method = stopDownloadDelegate.getProc();
						int resultStop = method(id);
						if (resultStop != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(resultStop, "Failed to stop download.");
				}

				/// <summary>
				/// Stops every item in one native call rather than looping over ids.
				/// </summary>
				public void stopDownloadAll()
				{
						checkDll();
						TStopDownloadAll method = stopDownloadAllDelegate.getProc();
						int resStop = method();
						if (resStop != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(resStop, "Failed to stop all.");
				}

				/// <summary>
				/// The ref flag carries the answer, while the return code only reports whether the
				/// query itself ran. A false result and an exception therefore mean different
				/// things.
				/// </summary>
				public bool existsDownload(UInt64 id)
				{
						checkDll();
						TExistsDownload method = existsDownloadDelegate.getProc();

						bool exists = false;
						int resultGetExists = method(id, ref exists);
						if (resultGetExists != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(resultGetExists, "Failed to check the existence of the item.");

						return exists;
				}

				/// <summary>
				/// The count comes back through the ref parameter and starts at 0.
				/// </summary>
				public int downloadCount()
				{
						checkDll();
						TDownloadCount method = downloadCountDelegate.getProc();
						int count = 0;
						int resultGetExists = method(ref count);
						if (resultGetExists != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(resultGetExists, "Failed to get the number of items.");
						return count;
				}

				/// <summary>
				/// The index is not range-checked here. It is passed as is, and any non-success
				/// code is thrown.
				/// </summary>
				public UInt64 downloadIdAt(int downloadIndex)
				{
						checkDll();
						TDownloadIdAt method = downloadIdAtDelegate.getProc();
						UInt64 id = 0;
						int resultGetIdAt = method(downloadIndex, ref id);
						if (resultGetIdAt != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(resultGetIdAt, "Failed to get item by index.");
						return id;
				}

				/// <summary>
				/// Works in two tries. A 4096-char array is passed with its length by ref, and if
				/// the library answers RETCODE_BUFFER_TOO_SMALL, the size it wrote back into
				/// buffSize sets the length of a new array for a single retry. For example, a
				/// reported size of 6000 allocates 6000 chars and calls again; a failure on that
				/// second call throws.
				/// </summary>
				public string getDownloadUrl(UInt64 id)
				{
						checkDll();
						TGetDownloadUrl method = getDownloadUrlDelegate.getProc();

						char[] buff = new char[4096];
						int buffSize = 4096;
						int result = method(id, buff, ref buffSize);
						// Only RETCODE_BUFFER_TOO_SMALL leads to the retry. Every other failure
						// code falls through to the throw below with the first result.
						if ((result != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS) && (result == (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_BUFFER_TOO_SMALL))
						{
								buff = new char[buffSize];
								result = method(id, buff, ref buffSize);
						}
						if (result != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(result, "Failed to get the item's url.");

						// Copies chars up to the first NUL or up to buffSize as the library left
						// it, whichever comes first. A 10-char URL followed by a terminator in the
						// 4096-char buffer stops the loop at index 10.
						StringBuilder strBuild = new StringBuilder();
						for (int i = 0; i < buffSize; i++)
						{
								if (buff[i] == '\0')
										break;
								strBuild.Append(buff[i]);
						}

						return strBuild.ToString();
				}

				/// <summary>
				/// Uses the same two-try buffer handling and NUL-terminated copy as getDownloadUrl,
				/// applied to the title export.
				/// </summary>
				public string getDownloadTitle(UInt64 id)
				{
						checkDll();
						TGetDownloadTitle method = getDownloadTitleDelegate.getProc();

						char[] buff = new char[4096];
						int buffSize = 4096;
						int result = method(id, buff, ref buffSize);
						if ((result != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS) && (result == (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_BUFFER_TOO_SMALL))
						{
								buff = new char[buffSize];
								result = method(id, buff, ref buffSize);
						}
						if (result != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(result, "Failed to get the item's title.");

						StringBuilder strBuild = new StringBuilder();
						for (int i = 0; i < buffSize; i++)
						{
								if (buff[i] == '\0')
										break;
								strBuild.Append(buff[i]);
						}

						return strBuild.ToString();
				}

				/// <summary>
				/// Uses the same two-try buffer handling as getDownloadUrl, applied to the output
				/// export.
				/// </summary>
				public string getDownloadOutput(UInt64 id)
				{
						checkDll();
						TGetDownloadOutput method = getDownloadOutputDelegate.getProc();

						char[] buff = new char[4096];
						int buffSize = 4096;
						int result = method(id, buff, ref buffSize);
						if ((result != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS) && (result == (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_BUFFER_TOO_SMALL))
						{
								buff = new char[buffSize];
								result = method(id, buff, ref buffSize);
						}
						if (result != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(result, "Failed to get the item's output.");

						StringBuilder strBuild = new StringBuilder();
						for (int i = 0; i < buffSize; i++)
						{
								if (buff[i] == '\0')
										break;
								strBuild.Append(buff[i]);
						}

						return strBuild.ToString();
				}

				/// <summary>
				/// The numeric getters share one shape: a zero-initialized local is filled through
				/// ref and returned only on success. Duration arrives as a double, while progress,
				/// elapsed time and speed are floats.
				/// </summary>
				public double getDownloadDuration(UInt64 id)
				{
						checkDll();
						TGetDownloadDuration method = getDownloadDurationDelegate.getProc();

						double duration = 0;
						int result = method(id, ref duration);
						if (result != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(result, "Failed to get the item's duration.");
						return duration;
				}


				/// <summary>
				/// Returns the library's completion flag directly. getDownloadState reports a finer
				/// state that includes its own Completed member.
				/// </summary>
				public bool isDownloadComplete(UInt64 id)
				{
						checkDll();
						TIsDownloadComplete method = isDownloadCompleteDelegate.getProc();

						bool complete = false;
						int result = method(id, ref complete);
						if (result != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(result, "Failed to get the item's state.");
						return complete;
				}

				/// <summary>
				/// intToDownloadState translates the raw int, so a value that no enum member names
				/// comes back as Unknown rather than as an unnamed enum value.
				/// </summary>
				public RtmpDownloadDefs.DownloadState getDownloadState(UInt64 id)
				{
						checkDll();
						TGetDownloadState method = getDownloadStateDelegate.getProc();
			
						int state = 0;
						int result = method(id, ref state);
						if (result != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(result, "Failed to get the item's state.");
						return intToDownloadState(state);
				}

				/// <summary>
				/// Returned exactly as the library wrote it, with no scaling or clamping here.
				/// </summary>
				public float getDownloadProgress(UInt64 id)
				{
						checkDll();
						TGetDownloadProgress method = getDownloadProgressDelegate.getProc();

						float progress = 0;
						int result = method(id, ref progress);
						if (result != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(result, "Failed to get the item's progress.");
						return progress;
				}

				public float getDownloadElapsedTime(UInt64 id)
				{
						checkDll();
						TGetDownloadElapsedTime method = getDownloadElapsedTimeDelegate.getProc();

						float time = 0;
						int result = method(id, ref time);
						if (result != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(result, "Failed to get the item's elapsed time.");
						return time;
				}

				
				public float getDownloadSpeed(UInt64 id)
				{
						checkDll();
						TGetDownloadSpeed method = getDownloadSpeedDelegate.getProc();
			
						float speed = 0;
						int result = method(id, ref speed);
						if (result != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(result, "Failed to get the item's speed.");
						return speed;
				}

				/// <summary>
				/// The delegate is handed to native code, and this class keeps no reference to
				/// callback. The caller must therefore keep the delegate reachable for as long as
				/// the library may invoke it, or the garbage collector may reclaim it.
				/// </summary>
				public void setDownloadCallback(RtmpDownloadDefs.RtmpDownloadCallback callback)
				{
						checkDll();
						TSetDownloadCallback method = setDownloadCallbackDelegate.getProc();

						int result = method(callback);
						if (result != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(result, "Failed to set the 'download'-callback.");
				}

				/// <summary>
				/// The same lifetime rule as in setDownloadCallback applies to this callback.
				/// </summary>
				public void setSendRtmpPacketCallback(RtmpDownloadDefs.SendRtmpPacketCallback callback)
				{
						checkDll();
						TSetSendRtmpPacketCallback method = setSendRtmpPacketCallbackDelegate.getProc();

						int result = method(callback);
						if (result != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(result, "Failed to set the 'send RTMP packet'-callback.");
				}

				/// <summary>
				/// cmd is passed as a NUL-terminated UTF-16 string together with the target id,
				/// whereas sendCmd takes no id.
				/// </summary>
				public void sendCmd2Item(UInt64 id, string cmd)
				{
						checkDll();
						TSendCmd2Item method = sendCmd2ItemDelegate.getProc();
			
						int result = method(id, cmd);
						if (result != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(result, "Failed to send command.");
				}

				public void sendCmd(string cmd)
				{
						checkDll();
						TSendCmd method = sendCmdDelegate.getProc();
						int result = method(cmd);
						if (result != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(result, "Failed to send command.");
				}

				/// <summary>
				/// Still requires the DLL to be loaded, even though it starts no download.
				/// </summary>
				public bool is3rdPluginInstalled()
				{
						checkDll();
						TIs3rdPluginInstalled method = is3rdPluginInstalledDelegate.getProc();
						bool installed = false;
						int result = method(ref installed);
						if (result != (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_SUCCESS)
								throw new RtmpDownloadException(result, "Failed to check the installation of the 3rdparty plugins.");

						return installed;
				}


				/// <summary>
				/// The lock keeps this read ordered with the writes in loadDll and freeDll. The
				/// value can still change as soon as the lock is released.
				/// </summary>
				public bool isDllLoaded()
				{
						lock(openedLocker)
					  {
								return opened;
						}
				}

				/// <summary>
				/// Resolves the DLL path, loads the module, binds every export and only then sets
				/// opened. Any failure frees whatever was loaded and throws, so a partial load
				/// never leaves opened true. A second call while loaded returns immediately and
				/// ignores dllDirectory.
				/// </summary>
				public void loadDll(string dllDirectory)
				{
						if (isDllLoaded())
								return;

						try
						{
								//-- get full path
								string dllFilePath = "";
								// Tries three places in order: dllDirectory if the file exists
								// there, then the application base directory, then the bare
								// DllName. If dllDirectory is given but lacks the file while the
								// base directory holds it, the base-directory path is used; if
								// neither has it, LoadLibrary gets the bare name and runs its own
								// search.
								if (!String.IsNullOrEmpty(dllDirectory))
								{
										dllFilePath = Path.Combine(dllDirectory, RtmpDownloadDefs.DllName);
										if (!File.Exists(dllFilePath))
												dllFilePath = "";
								}
								if (String.IsNullOrEmpty(dllFilePath))
								{
										dllFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, RtmpDownloadDefs.DllName);
										if (!File.Exists(dllFilePath))
												dllFilePath = RtmpDownloadDefs.DllName; //-- Search DLL in PATH-directories
								}

								//-- load
								if (!String.IsNullOrEmpty(dllDirectory) && Directory.Exists(dllDirectory))
										WinSysUtils.SetDllDirectory(dllDirectory);
								// SetDllDirectory, called only when the directory exists, adds
								// dllDirectory to the loader's search path. Libraries that the DLL
								// itself depends on can then also be found there.
								hDllModule = WinSysUtils.LoadLibrary(dllFilePath);
								if (hDllModule.ToInt64() == 0)
								{
										// Read right after LoadLibrary and before freeDll or any
										// other platform call, because with SetLastError=true the
										// code is kept only until the next such call.
										int errCode = Marshal.GetLastWin32Error();
										// No module is loaded at this point, so this call
										// releases nothing.
										freeDll();
										StringBuilder strBuild = new StringBuilder();
										strBuild.Append("Dll '");
										strBuild.Append(dllFilePath);
										strBuild.Append("' not loaded. Error: ");
										strBuild.Append(errCode.ToString());
										strBuild.Append(",");
										strBuild.Append(((int)RtmpDownloadDefs.RETURN_CODES.RETCODE_LIBRARY_NOT_LOADED).ToString());
										strBuild.Append(".");

										// Carries both the Win32 error and
										// RETCODE_LIBRARY_NOT_LOADED. Being an
										// RtmpDownloadException, it is caught by the first catch
										// below, where freeDll runs again before it is rethrown.
										throw new RtmpDownloadException(errCode, (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_LIBRARY_NOT_LOADED, strBuild.ToString());
								}

								//-- get procedures
								startDelegate.init(hDllModule);
								// Each init binds one export against the module. If any of them
								// throws, the catch blocks unload the module and clear every
								// holder, including those already bound.
								stopDelegate.init(hDllModule);
								startDownloadDelegate.init(hDllModule);
								pauseDownloadDelegate.init(hDllModule);
								resumeDownloadDelegate.init(hDllModule);
								stopDownloadDelegate.init(hDllModule);
								stopDownloadAllDelegate.init(hDllModule);
								existsDownloadDelegate.init(hDllModule);
								downloadCountDelegate.init(hDllModule);
								downloadIdAtDelegate.init(hDllModule);

								getDownloadUrlDelegate.init(hDllModule);
								getDownloadTitleDelegate.init(hDllModule);
								getDownloadOutputDelegate.init(hDllModule);
								getDownloadDurationDelegate.init(hDllModule);
								isDownloadCompleteDelegate.init(hDllModule);
								getDownloadStateDelegate.init(hDllModule);
								getDownloadProgressDelegate.init(hDllModule);
								getDownloadElapsedTimeDelegate.init(hDllModule);
								getDownloadSpeedDelegate.init(hDllModule);


								setDownloadCallbackDelegate.init(hDllModule);
								setSendRtmpPacketCallbackDelegate.init(hDllModule);

								sendCmd2ItemDelegate.init(hDllModule);
								sendCmdDelegate.init(hDllModule);

								is3rdPluginInstalledDelegate.init(hDllModule);
						}
						catch (RtmpDownloadException ex)
						{
								// hDllModule is nonzero when a failure came after LoadLibrary, so
								// this unloads the module and clears every holder.
								freeDll();
								throw ex;
						}
						catch (Exception ex)
						{
								// Any other exception raised in the try block is wrapped with 0 as
								// the first code and RETCODE_LIBRARY_NOT_LOADED as the second,
								// after cleanup.
								freeDll();
								throw new RtmpDownloadException(0, (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_LIBRARY_NOT_LOADED, "Faile to load DLL. " + ex.Message);
						}


						// Set only after every export is bound, so checkDll lets calls through
						// only when all holders have been initialized.
						lock (openedLocker)
					  {
								opened = true;
						}
				}

				/// <summary>
				/// Releases nothing unless a module is loaded. The module is freed before the
				/// cached procedures are cleared and before opened is reset.
				/// </summary>
				public void freeDll()
				{
						// Returns only when opened is false and no handle is held. A failed load
						// with a nonzero handle still gets past this check, because the handle is
						// not zero.
						if (!isDllLoaded() && hDllModule.ToInt64() == 0)
								return;

						// The result of FreeLibrary is ignored, and the handle is zeroed either
						// way.
						if (hDllModule.ToInt64() != 0)
						{
								WinSysUtils.FreeLibrary(hDllModule);
								hDllModule = new IntPtr(0);
						}
						startDelegate.clear();
						stopDelegate.clear();
						startDownloadDelegate.clear();
						pauseDownloadDelegate.clear();
						resumeDownloadDelegate.clear();
						stopDownloadDelegate.clear();
						stopDownloadAllDelegate.clear();
						existsDownloadDelegate.clear();
						downloadCountDelegate.clear();
						downloadIdAtDelegate.clear();

						getDownloadUrlDelegate.clear();
						getDownloadTitleDelegate.clear();
						getDownloadOutputDelegate.clear();
						getDownloadDurationDelegate.clear();
						isDownloadCompleteDelegate.clear();
						getDownloadStateDelegate.clear();
						getDownloadProgressDelegate.clear();
						getDownloadElapsedTimeDelegate.clear();
						getDownloadSpeedDelegate.clear();

						setDownloadCallbackDelegate.clear();
						setSendRtmpPacketCallbackDelegate.clear();

						sendCmd2ItemDelegate.clear();
						sendCmdDelegate.clear();

						is3rdPluginInstalledDelegate.clear();
			
						lock(openedLocker)
					  {
								opened = false;
						}
				}


				/// <summary>
				/// Guards every engine method. Code 0 with RETCODE_LIBRARY_NOT_LOADED marks a call
				/// made before loadDll succeeded or after freeDll.
				/// </summary>
				private void checkDll()
				{
						if (!isDllLoaded())
								throw new RtmpDownloadException(0, (int)RtmpDownloadDefs.RETURN_CODES.RETCODE_LIBRARY_NOT_LOADED, "Library not loaded");
				}

				/// <summary>
				/// A plain enum cast; intToDownloadState goes the other way but checks each member.
				/// </summary>
				private int downloadStateToInt(RtmpDownloadDefs.DownloadState state)
				{
						return (int)state;
				}

				/// <summary>
				/// Compares the value against each of the nine members in turn instead of casting,
				/// so only named values pass through. Any other integer ends at the fallback below.
				/// </summary>
				private RtmpDownloadDefs.DownloadState intToDownloadState(int state)
				{
						if (state == (int)RtmpDownloadDefs.DownloadState.Unknown)
								return RtmpDownloadDefs.DownloadState.Unknown;
						if (state == (int)RtmpDownloadDefs.DownloadState.Ready)
								return RtmpDownloadDefs.DownloadState.Ready;
						if (state == (int)RtmpDownloadDefs.DownloadState.InQueue)
								return RtmpDownloadDefs.DownloadState.InQueue;
						if (state == (int)RtmpDownloadDefs.DownloadState.InProcess)
								return RtmpDownloadDefs.DownloadState.InProcess;
						if (state == (int)RtmpDownloadDefs.DownloadState.Completed)
								return RtmpDownloadDefs.DownloadState.Completed;
						if (state == (int)RtmpDownloadDefs.DownloadState.Paused)
								return RtmpDownloadDefs.DownloadState.Paused;
						if (state == (int)RtmpDownloadDefs.DownloadState.Resumed)
								return RtmpDownloadDefs.DownloadState.Resumed;
						if (state == (int)RtmpDownloadDefs.DownloadState.Stopped)
								return RtmpDownloadDefs.DownloadState.Stopped;
						if (state == (int)RtmpDownloadDefs.DownloadState.Failed)
								return RtmpDownloadDefs.DownloadState.Failed;

						// Fallback for any integer that matches no member, which gives the same
						// result as a value equal to Unknown.
						return RtmpDownloadDefs.DownloadState.Unknown;
				}





				//typedef int (*DOWNLOAD_COUNT)(int& count);
				private delegate int TDownloadCount(ref int count);

				//typedef int (*DOWNLOAD_ID_AT)(int downloadIndex, unsigned __int64& downloadId);
				private delegate int TDownloadIdAt(int downloadIndex, ref UInt64 downloadId);

				//typedef int (*EXISTS_DOWNLOAD)(unsigned __int64 downloadId, bool& exists);
				private delegate int TExistsDownload(UInt64 downloadId, ref bool exists);

				//typedef int (*GET_DOWNLOAD_DURATION)(unsigned __int64 downloadId, double& duration);
				private delegate int TGetDownloadDuration(UInt64 downloadId, ref double duration);

				//typedef int (*GET_DOWNLOAD_ELAPSED_TIME)(unsigned __int64 downloadId, float& time);
				private delegate int TGetDownloadElapsedTime(UInt64 downloadId, ref float time);

				//typedef int (*GET_DOWNLOAD_OUTPUT)(unsigned __int64 downloadId, const _TCHAR* buffer, int& bufferSize);
				[UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
				private delegate int TGetDownloadOutput(UInt64 downloadId, [In, Out, MarshalAs(UnmanagedType.LPArray)]
            char[] buffer, ref int bufferSize);

				//typedef int (*GET_DOWNLOAD_PROGRESS)(unsigned __int64 downloadId, float& progress);
				private delegate int TGetDownloadProgress(UInt64 downloadId, ref float progress);

				//typedef int (*GET_DOWNLOAD_SPEED)(unsigned __int64 downloadId, float& speed);
				private delegate int TGetDownloadSpeed(UInt64 downloadId, ref float speed);

				//typedef int (*GET_DOWNLOAD_STATE)(unsigned __int64 downloadId, int& state);
				private delegate int TGetDownloadState(UInt64 downloadId, ref int state);

				//typedef int (*GET_DOWNLOAD_TITLE)(unsigned __int64 downloadId, const _TCHAR* buffer, int& bufferSize);
				[UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
				private delegate int TGetDownloadTitle(UInt64 downloadId,
            [In, Out, MarshalAs(UnmanagedType.LPArray)]
            char[] buffer, ref int bufferSize);

				//typedef int (*GET_DOWNLOAD_URL)(unsigned __int64 downloadId, const _TCHAR* buffer, int& bufferSize);
				[UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
				private delegate int TGetDownloadUrl(UInt64 downloadId,
            [In, Out, MarshalAs(UnmanagedType.LPArray)]
            char[] buffer, ref int bufferSize);

				//typedef int (*IS_3RDPARTY_PLUGIN_INSTALLED)(bool& installed);
				private delegate int TIs3rdPluginInstalled(ref bool installed);

				//typedef int (*IS_DOWNLOAD_COMPLETE)(unsigned __int64 downloadId, bool& exists);
				private delegate int TIsDownloadComplete(UInt64 downloadId, ref bool exists);

				//typedef int (*PAUSE_DOWNLOAD)(unsigned __int64 downloadId);
				private delegate int TPauseDownload(UInt64 downloadId);

				//typedef int (*RESUME_DOWNLOAD)(unsigned __int64 downloadId);
				private delegate int TResumeDownload(UInt64 downloadId);

				//typedef int (*SEND_CMD)(const _TCHAR* cmd);
				private delegate int TSendCmd(
            [MarshalAs(UnmanagedType.LPWStr)]
            string cmd);
				//typedef int (*SEND_CMD2ITEM)(unsigned __int64 downloadId, const _TCHAR* cmd);
				private delegate int TSendCmd2Item(UInt64 downloadId,
            [MarshalAs(UnmanagedType.LPWStr)]
            string cmd);

				//typedef int (*SET_DOWNLOAD_CALLBACK)(DOWNLOAD_EVENT_CALLBACK callback);
				private delegate int TSetDownloadCallback(RtmpDownloadDefs.RtmpDownloadCallback callback);

				//typedef int (*SET_SENDRTMPCOMMAND_CALLBACK)(SENDRTMPCOMMAND_CALLBACK  callback);
				private delegate int TSetSendRtmpPacketCallback(RtmpDownloadDefs.SendRtmpPacketCallback callback);

				//typedef int (*START)(); 
				private delegate int TStart();

				//typedef int (*START_DOWNLOAD)(unsigned __int64& downloadId, const _TCHAR* key, const _TCHAR* url, const _TCHAR* title, const _TCHAR* output, int videoFormat);
				private delegate int TStartDownload(
            ref UInt64 downloadId,
            [MarshalAs(UnmanagedType.LPWStr)]
            string key,
            [MarshalAs(UnmanagedType.LPWStr)]
            string url,
            [MarshalAs(UnmanagedType.LPWStr)]
            string title,
            [MarshalAs(UnmanagedType.LPWStr)]
            string output,
            int videoFormat);
				//typedef int (*STOP)(); 
				private delegate int TStop();

				//typedef int (*STOP_DOWNLOAD)(unsigned __int64 downloadId);
				private delegate int TStopDownload(UInt64 downloadId);

				// typedef int (*STOP_DOWNLOAD_ALL)(); 
				private delegate int TStopDownloadAll();
			
		}

}
