/*
 * Helper methods of the main form count download items, set output folders for items and their
 * sub-items, clamp the maximized window's size, and may launch a settings helper program.
 * GetStatistics reads downloadView and downloadQueue, and PrepareItemFolder writes the folder into
 * the info object that DownloadHelper returns for an item. PromptToCloseRunningApps checks a
 * registry flag with Is64OSFlagSet, polls IsAppRunning while the user keeps answering OK, and only
 * then calls RunProcess, logging any exception instead of throwing it. QueueSavedLinks sends the
 * queue's known tags back through AddUrlsToQueue.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using Newtonsoft.Json;
using RtmpDownload;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.RockIdHelper;
using AlnoZa.Resources;
using AlnoZa.Utils;
using DownloadHelpers;

namespace FreeAllDownload
{
    partial class Main
    {
        #region private methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DownloadStatistics GetStatistics()
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("Collecting download statistics");
            }

            int multiCount = 0, singleCount = 0, queuedMultiCount = 0, queuedSingleCount = 0;

            // Items that are also in downloadQueue are skipped here so each queued item lands only
            // in the queued totals. For example, if the view holds A (single), B (multi) and C
            // (single) and the queue holds C, the result is singleCount 1, multiCount 1 and
            // queuedSingleCount 1.
            foreach (DliItem item in downloadView.Items)
            {
                if (downloadQueue.Items.Contains(item))
                {
                    continue;
                }

                if (item.IsMultiItem)
                {
                    multiCount++;
                }
                else
                {
                    singleCount++;
                }
            }
            // Queue items are counted whether or not they also appear in downloadView.
            foreach (DliItem item in downloadQueue.Items)
            {
                if (item.IsMultiItem)
                {
                    queuedMultiCount++;
                }
                else
                {
                    queuedSingleCount++;
                }
            }

            // The constructor takes the counts in the order single, queued single, multi, queued
            // multi, not in the order the locals are declared.
            return new DownloadStatistics(singleCount, queuedSingleCount, multiCount, queuedMultiCount);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrepareItemFolder(DliItem item, string outputFolder)
        {
            DliItemInfo info;
            if (Log.IsDebugEnabled)
            {
                Log.Debug("DoDownload: item state != Ready");
            }

            // Only Ready items get a folder; any other state returns with the item's info
            // untouched.
            if (item.State != DliItem.ItemState.Ready)
            {
                return;
            }

            // Without item info there is nowhere to store the folder, so the method stops.
            if (!DownloadHelper.TryGetItemInfo(item, out info))
            {
                return;
            }

            string playlistTitle = AlnoZa.Utils.FileUtils.MakeSafeName(item.Title);

            string newOutputFolder;

            // A playlist subfolder is used only for multi items when the preference is on. With
            // outputFolder "D:\Video" and a title that MakeSafeName leaves as "My List", the
            // result is "D:\Video\My List". Otherwise the given folder is used as it is.
            if (item.IsMultiItem == true && GetProvider().getBool(PreferenceKeys.CreateFolderForPlaylist.ToString()))
            {
                newOutputFolder = Path.Combine(outputFolder, playlistTitle);
            }
            else
            {
                newOutputFolder = outputFolder;
            }

            CheckFolder(outputFolder);

            info.OutputFolder = newOutputFolder;
            if (item.IsMultiItem == true)
            {
                // Only sub-items whose info is found and was detected successfully inherit the
                // parent's folder. The rest keep whatever folder they already had.
                foreach (DliItem subItem in info.SubItems)
                {
                    DliItemInfo subInfo;
                    if (DownloadHelper.TryGetItemInfo(subItem, out subInfo))
                    {
                        if (subInfo.InfoDetectedSuccessfully)
                        {
                            subInfo.OutputFolder = info.OutputFolder;
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void HandleGetMinMaxInfo(IntPtr hWnd, IntPtr lParam)
        {
            // The structure is copied out of the message pointer, changed, and written back at the
            // end, because editing the copy alone would not reach the caller.
            MINMAXINFO minMaxInfo = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            IntPtr monitor = WinApiGraphics.MonitorFromWindow(hWnd, WinApiGraphics.MONITOR_DEFAULTTONEAREST);

            if (monitor != IntPtr.Zero)
            {
                WinApiGraphics.MONITORINFO monitorInfo = new WinApiGraphics.MONITORINFO();
                WinApiGraphics.GetMonitorInfo(monitor, ref monitorInfo);

                // The maximized window sits at MaximizedModeLeft, 0 with a fixed width. Its height
                // is the primary screen's working area minus 36, so a 1040-pixel working area
                // gives 1004. Resizing keeps the width fixed and the height between 530 and 1280.
                minMaxInfo.ptMaxPosition.X = MaximizedModeLeft;
                minMaxInfo.ptMaxPosition.Y = 0;
                minMaxInfo.ptMaxSize.X = MaximizedModeMaxWidth;
                minMaxInfo.ptMaxSize.Y = Screen.PrimaryScreen.WorkingArea.Height - 36;
                minMaxInfo.ptMaxTrackSize = new POINT(MaximizedModeMaxWidth, 1280);
                minMaxInfo.ptMinTrackSize = new POINT(MaximizedModeMaxWidth, 530);
            }

            // When no monitor is found, the structure is written back with the values it arrived
            // with.
            Marshal.StructureToPtr(minMaxInfo, lParam, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Is64OSFlagSet()
        {
            bool result = false;
            // The key is opened read-only under HKLM, and a missing key or value leaves the result
            // false.
            using (RegistryKey productRegistryKey = Registry.LocalMachine.OpenSubKey(Programs.DVS_REG_ROOT, false))
            {
                if (productRegistryKey != null)
                {
                    object o64 = productRegistryKey.GetValue("Is64OS");
                    if (o64 != null)
                    {
                        // The cast assumes an integer value; any other type throws, and
                        // PromptToCloseRunningApps catches that.
                        result = ((int)o64 == 1);
                    }
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsAppRunning()
        {
            bool result = false;
            Process[] processes = Process.GetProcesses();
            foreach (Process proc in processes)
            {

                string procName;
                try
                {
                    // Reading ProcessName can throw, for example for a process that has already
                    // exited. Such processes are treated as having an empty name and are skipped.
                    procName = proc.ProcessName;
                }
                catch (Exception)
                {
                    procName = "";
                }

                if (string.IsNullOrEmpty(procName))
                {
                    continue;
                }

                // The name is compared, ignoring case, with this program's own entry assembly file
                // name. Another running copy of this program therefore counts as running; the
                // current one does not.
                if (proc.Id != Process.GetCurrentProcess().Id && string.Compare(procName, Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetEntryAssembly().Location), true) == 0)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int RunProcess()
        {
            // Code 2 is returned when either required file is missing, before any process is
            // started.
            int returnCode = 2;

            // Both files are looked up in the common bin folder, and their names come from the
            // ToolID enum member names.
            string toolPath = Path.Combine(FileUtils.GetDvsPath(FileUtils.DvsFolderType.CommonBin), Programs.ToolID.SettingsHelper.ToString() + ".exe");
            string insthprPath = Path.Combine(FileUtils.GetDvsPath(FileUtils.DvsFolderType.CommonBin), Programs.ToolID.insthpr.ToString() + ".dll");

            if (Log.IsTraceEnabled)
            {
                Log.Trace("Checking settings helper file - " + toolPath);
                Log.Trace("Checking settings helper dll - " + insthprPath);
            }
            if (!File.Exists(toolPath))
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("Settings helper file not found - " + toolPath);
                }
                return returnCode;
            }

            if (!File.Exists(insthprPath))
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("Settings helper dll file not found - " + insthprPath);
                }
                return returnCode;
            }

            int exitCode = 0;
            StringBuilder sb = new StringBuilder();
            // The only argument is the DLL path in double quotes after a leading space, so paths
            // that contain spaces reach the helper as a single argument.
            sb.Append(" \"").Append(insthprPath).Append("\"");
            try
            {
                ProcessStartInfo si = new ProcessStartInfo();
                si.FileName = toolPath;
                si.Arguments = sb.ToString();
                using (Process process = Process.Start(si))
                {
                    // The calling thread blocks until the helper exits, and its exit code becomes
                    // the return value.
                    process.WaitForExit();
                    exitCode = process.ExitCode;
                }
            }
            catch (System.ComponentModel.Win32Exception notFoundEx)
            {
                // When the helper cannot be started, the Win32 error code is returned in place of
                // an exit code.
                exitCode = notFoundEx.NativeErrorCode;
                if (Log.IsErrorEnabled)
                {
                    Log.Error("Run settings helper program problem (not found)" + toolPath + "Exception: " + notFoundEx.ToString());
                }
            }
            catch (Exception ex)
            {
                // Any other failure is reported as 13, which keeps it apart from the missing-file
                // code 2.
                exitCode = 13;
                if (Log.IsErrorEnabled)
                {
                    Log.Error("Run settings helper program problem" + toolPath + "Exception: " + ex.ToString());
                }
            }

            return exitCode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PromptToCloseRunningApps()
        {
            try
            {
                // Nothing happens unless the registry flag read by Is64OSFlagSet equals 1.
                if (Is64OSFlagSet())
                {
                    bool runHelper = false;

                    // If no other copy is running, the helper runs at once without showing a
                    // dialog.
                    if (!IsAppRunning())
                    {
                        runHelper = true;
                    }
                    else
                    {
                        string taskName = Programs.GetHumanName(Id);
                        string message = T._("How to solve the problem. Please fix the problem on the settings page, click the Save button [right bottom], then Cancel and close the application, run it again and install the file");

                        // Each OK waits 200 ms and checks again, and the loop ends as soon as no
                        // other copy remains. Cancel ends the loop with runHelper still false, so
                        // the helper is not started.
                        DialogResult result = MessageBox.Show(message, taskName, MessageBoxButtons.OKCancel);
                        while (result == DialogResult.OK)
                        {
                            System.Threading.Thread.Sleep(200);
                            if (!IsAppRunning())
                            {
                                runHelper = true;
                                break;
                            }
                            result = MessageBox.Show(message, taskName, MessageBoxButtons.OKCancel);
                        }
                    }

                    if (runHelper)
                    {
                        int exitCode = this.RunProcess();

                        // A non-zero exit code is only logged; nothing else reacts to it.
                        if (exitCode != 0 && Log.IsErrorEnabled)
                        {
                            Log.Error("Settings helper run problem, exit code: " + exitCode.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Registry, process-scan and dialog failures are all caught here and logged rather
                // than passed on to the caller.
                if (Log.IsErrorEnabled)
                {
                    Log.Error("Getting OS info from registry" + ex.ToString());
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueueSavedLinks()
        {
            // With no known tags, nothing is queued and AddUrlsToQueue is not called.
            if (downloadQueue.GetKnownTags().Count <= 0)
            {
                return;
            }

            // The known tags (the saved list's links) are joined and passed back to AddUrlsToQueue
            // as the link text.
            string links = downloadQueue.JoinKnownTags();
            AddUrlsToQueue(links, true, false, true, true, false);
        }
        #endregion
    }
}
