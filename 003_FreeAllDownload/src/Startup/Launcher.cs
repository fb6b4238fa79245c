/*
 * Starts the application as a single instance. It sets up crash handling, logging and Windows
 * Forms rendering, then claims a named mutex whose name comes from the assembly's short name. If
 * the mutex already exists, it finds the other process by name, sends it this command line in a
 * WM_COPYDATA message, brings that window forward and exits. Otherwise it shows a splash screen,
 * passes the first argument to the main form unless it starts with either of two prefixes, and
 * runs the form's message loop. Each framework call goes through a small wrapper that takes and
 * returns object, and callers cast the result.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Startup
{
    static class Launcher
    {
        /// <summary>
        /// Holds the named mutex while the process runs. The static field keeps it reachable, so
        /// the name stays claimed for as long as this instance lives.
        /// </summary>
        static object instanceMutex;

        /// <summary>
        /// Must run before any form is created, because SetCompatibleTextRenderingDefault throws
        /// once a window exists. That is why the visual settings come first and the splash and main
        /// form come later. Returns when the main form's message loop ends or when an error dialog
        /// is closed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void StartApplication()
        {
            IntPtr crashHandler = IntPtr.Zero;
            AlnoZa.Utils.SystemHelper.createCrashHandler(ref crashHandler);
            EnableVisualStyles();
            SetCompatibleTextRendering(false);
            InitializeCore();

            // Element zero is the program's own path, so user arguments start at index one. That
            // is why only index one is handed to the main form below.
            string[] commandLine = (string[])GetCommandLineArgs();
            string appName = (string)GetAssemblyShortName(GetAssemblyName(GetExecutingAssembly()));
            FreeAllDownload.Main mainForm = null;
            AlnoZa.Utils.Splash splash = null;
            // The name is the assembly short name plus a fixed suffix, so every copy started under
            // the same executable name competes for the same mutex.
            string mutexName = (string)ConcatStrings(appName, StringTable.ds4xrFDpfM55IJeW0x.e9q5McRa7D(47622));

            bool createdNew = true;
            IntPtr mainWindowHandle = IntPtr.Zero;

            // Passing true asks for initial ownership. createdNew comes back false when another
            // process already created a mutex with this name, and this process then does not own
            // it.
            instanceMutex = new System.Threading.Mutex(true, mutexName, out createdNew);
            if (!createdNew)
            {
                Process[] processes = (Process[])GetProcesses();
                for (int i = 0; i < processes.Length; i++)
                {
                    Process proc = processes[i];
                    // Both names are lowercased so the match ignores case. The current process has
                    // the same name, so its own id is skipped and the loop stops at the first
                    // other match.
                    if (StringEquals(ToLowerText(GetProcessName(proc)), ToLowerText(appName)))
                    {
                        if (GetProcessId(proc) == GetProcessId(GetCurrentProcess()))
                        {
                            continue;
                        }
                        // This handle is zero when the matching process has no main window. In
                        // that case nothing is sent, but this instance still exits.
                        mainWindowHandle = GetMainWindowHandle(proc);
                        break;
                    }
                }
                if (IsHandleDifferent(mainWindowHandle, IntPtr.Zero))
                {
                    // We found an instance
                    // Send to it the command line arguments
                    AlnoZa.Utils.WinApi.COPYDATASTRUCT copyDataStruct;
                    copyDataStruct.dwData = IntToIntPtr(100);
                    string args = "";
                    string[] strs = commandLine;
                    // Every element, including the program path at index zero, is appended with a
                    // separator after it. For {"a.exe", "b"} the result is "a.exe", separator,
                    // "b", separator.
                    for (int i = 0; i < strs.Length; i++)
                    {
                        string str = strs[i];
                        args = (string)ConcatThreeStrings(args, str, StringTable.ds4xrFDpfM55IJeW0x.e9q5McRa7D(47778));
                    }
                    copyDataStruct.lpData = args;
                    byte[] asciiStrBytes = (byte[])GetEncodedBytes(GetDefaultEncoding(), args);
                    // The byte count is taken in the default encoding, plus one for a terminating
                    // zero, so ten ASCII characters give 11.
                    copyDataStruct.cbData = asciiStrBytes.Length + 1;
                    // 74 is WM_COPYDATA. SendMessage waits until the other window has handled the
                    // data, so SetForegroundWindow runs only afterwards.
                    AlnoZa.Utils.WinApi.SendMessage(mainWindowHandle, 74, 0, ref copyDataStruct);
                    AlnoZa.Utils.WinApi.SetForegroundWindow(mainWindowHandle);
                }
                // Exits without entering a message loop. The return keeps this second instance
                // from creating a splash or main form.
                ExitApplication();
                return;
            }

            try
            {
                // The splash image is read as a resource from the assembly that holds CommonData.
                // Any failure here is swallowed and splash stays null, which is why each catch
                // below checks it before closing.
                splash = AlnoZa.Utils.Splash.ShowSplash(appName, new Bitmap((System.IO.Stream)GetManifestResourceStream2(GetTypeFromHandle(typeof(AlnoZa.Resources.CommonData).TypeHandle).Assembly, StringTable.ds4xrFDpfM55IJeW0x.e9q5McRa7D(47636))));
            }
            catch
            {
            }

            try
            {
                mainForm = new FreeAllDownload.Main();
                // The main form receives the splash even when it is null because showing it
                // failed.
                mainForm.SetSplash(splash);
                // Only the first user argument is considered, and any further arguments are
                // ignored.
                if (commandLine.Length > 1)
                {
                    string url = commandLine[1];
                    // IndexOf returns zero only when the text starts with the prefix, so an
                    // argument that starts with either prefix is dropped; any other argument,
                    // such as the path that file association passes, is kept.
                    if (IndexOfText(url, StringTable.ds4xrFDpfM55IJeW0x.e9q5McRa7D(47726)) != 0 && IndexOfText(url, StringTable.ds4xrFDpfM55IJeW0x.e9q5McRa7D(47752)) != 0)
                    {
                        mainForm.m_sUrlFromTheCommandLine = url;
                    }
                }
                // Blocks until the main form closes. Exceptions that escape the form's constructor
                // or Application.Run land in the catches below.
                RunForm(mainForm);
            }
            catch (AlnoZa.AppFxApi.CaughtAndHandledException)
            {
                // This exception type gets no dialog; the splash is only closed and the form
                // reference dropped.
                if (splash != null)
                {
                    CloseForm(splash);
                }
                mainForm = null;
            }
            catch (TypeLoadException ex)
            {
                // A TypeLoadException is reported as a system error. Its catch must come before
                // the general Exception catch, since C# rejects a more specific catch placed after
                // a broader one.
                if (splash != null)
                {
                    CloseForm(splash);
                }
                // The text is the system error title, a fixed separator, then the exception
                // message.
                string message = (string)ConcatThreeStrings(GetSystemErrorTitle(), StringTable.ds4xrFDpfM55IJeW0x.e9q5McRa7D(47772), GetExceptionMessage(ex));
                AlnoZa.DialogForms.ShowRetCodeForm errorForm = new AlnoZa.DialogForms.ShowRetCodeForm(AlnoZa.Utils.Programs.GetHumanName(appName), message, AlnoZa.DialogForms.ShowRetCodeForm.Mode.SystemError);
                SetFormIcon(errorForm, FreeAllDownload.Properties.Resources.main_icon);
                errorForm.ShowModal((IWin32Window)null);
            }
            catch (Exception ex)
            {
                if (splash != null)
                {
                    CloseForm(splash);
                }
                // Any other exception is shown as an internal error. Unlike the system-error path,
                // this dialog also gets the program page URL substring.
                AlnoZa.DialogForms.ShowRetCodeForm errorForm = new AlnoZa.DialogForms.ShowRetCodeForm(AlnoZa.Utils.Programs.GetHumanName(appName), (string)GetExceptionMessage(ex), AlnoZa.DialogForms.ShowRetCodeForm.Mode.InternalError);
                errorForm.ProgramPageUrlSubstring = AlnoZa.Utils.Programs.GetProgramPageUrlSubstring(appName);
                SetFormIcon(errorForm, FreeAllDownload.Properties.Resources.main_icon);
                errorForm.ShowModal((IWin32Window)null);
            }
        }

        /// <summary>
        /// Like the helpers below, this wraps a single framework call. NoInlining keeps each of
        /// them as a separate call at run time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void EnableVisualStyles()
        {
            Application.EnableVisualStyles();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetCompatibleTextRendering(bool defaultValue)
        {
            Application.SetCompatibleTextRenderingDefault(defaultValue);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeCore()
        {
            // Called before the command line is read, so logging is set up before any splash or
            // form exists.
            CrashLogger.AppInitializer.InitializeLogging();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCommandLineArgs()
        {
            return Environment.GetCommandLineArgs();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetExecutingAssembly()
        {
            return System.Reflection.Assembly.GetExecutingAssembly();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAssemblyName(object assembly)
        {
            return ((System.Reflection.Assembly)assembly).GetName();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAssemblyShortName(object assemblyName)
        {
            return ((System.Reflection.AssemblyName)assemblyName).Name;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second)
        {
            // String concatenation treats a null part as empty, so a null argument adds nothing
            // instead of throwing.
            return ((string)first) + ((string)second);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetManifestResourceStream2(object assembly, object name)
        {
            // GetManifestResourceStream returns null when no resource has that name. The Bitmap
            // constructor then throws, and the splash block's empty catch swallows it.
            return ((System.Reflection.Assembly)assembly).GetManifestResourceStream((string)name);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int IndexOfText(object text, object value)
        {
            // IndexOf(string) compares using the current culture. It returns -1 when value is
            // absent and 0 when text starts with it.
            return ((string)text).IndexOf(((string)value));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RunForm(object form)
		{
			// Shows the form and runs the message loop on this thread until the form closes.
			Application.Run((Form)form);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseForm(object form)
        {
            ((System.Windows.Forms.Form)form).Close();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSystemErrorTitle()
        {
            return AlnoZa.Resources.CommonData.SystemError;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object exception)
        {
            return ((System.Exception)exception).Message;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatThreeStrings(object first, object second, object third)
        {
            return ((string)first) + ((string)second) + ((string)third);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetFormIcon(object form, object icon)
        {
            ((System.Windows.Forms.Form)form).Icon = (System.Drawing.Icon)icon;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetProcesses()
        {
            return System.Diagnostics.Process.GetProcesses();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetProcessName(object process)
        {
            return ((System.Diagnostics.Process)process).ProcessName;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ToLowerText(object text)
        {
            // ToLower follows current-culture casing rules, so the process-name match in
            // StartApplication depends on the user's culture.
            return ((string)text).ToLower();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool StringEquals(object text, object value)
        {
            // Equals(string) is ordinal and case-sensitive, which is why both sides are lowercased
            // before it is called.
            return ((string)text).Equals(((string)value));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetProcessId(object process)
        {
            return ((System.Diagnostics.Process)process).Id;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCurrentProcess()
        {
            return System.Diagnostics.Process.GetCurrentProcess();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static IntPtr GetMainWindowHandle(object process)
        {
            return ((System.Diagnostics.Process)process).MainWindowHandle;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsHandleDifferent(IntPtr first, IntPtr second)
        {
            return first != second;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDefaultEncoding()
        {
            // Encoding.Default depends on the runtime and system settings, so for non-ASCII
            // arguments the byte count sent in cbData can differ from the character count.
            return System.Text.Encoding.Default;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetEncodedBytes(object encoding, object text)
        {
            return ((System.Text.Encoding)encoding).GetBytes(((string)text));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static IntPtr IntToIntPtr(int value)
        {
            // Converts to a pointer-sized integer. Here it is used only to fill dwData.
            return (System.IntPtr)value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ExitApplication()
        {
            // Application.Exit closes open forms and message loops on all threads. At the
            // second-instance point none have started, so it is the return after this call that
            // ends StartApplication.
            Application.Exit();
        }
    }
}
