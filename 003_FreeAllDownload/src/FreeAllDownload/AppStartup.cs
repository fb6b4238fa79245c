/*
 * Starts the application as a single instance. The first process to create the named mutex shows a
 * splash, builds the main form, passes it an optional command-line URL and runs the message loop,
 * and it turns startup failures into error dialogs. A later process instead finds the running one
 * by process name, forwards its whole command line to that window with WM_COPYDATA and brings it
 * to the front.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    internal static class AppStartup
    {
        private const int WM_COPYDATA = 74;
        private const int CopyDataId = 100;

        /// <summary>
        /// Kept in a static field so the owned mutex stays referenced for the whole run; createdNew
        /// comes back false when another process already holds the name.
        /// </summary>
        private static object s_instanceMutex;

        internal static void Run()
        {
            IntPtr crashHandler = default(IntPtr);
            SystemHelper.createCrashHandler(ref crashHandler);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            CrashLogger.AppInitializer.InitializeLogging();

            string[] args = Environment.GetCommandLineArgs();
            string programName = Assembly.GetExecutingAssembly().GetName().Name;
            Main mainForm = null;
            Splash splash = null;
            string mutexName = programName + WRiHFN9W0AdeEQWxAd.c4GGqxXdQeo5hPl95b.PA74iAZWa7(47918);
            bool createdNew = true;
            s_instanceMutex = new Mutex(true, mutexName, out createdNew);

            if (createdNew)
            {
                try
                {
                    // A splash failure is swallowed so startup continues with splash left null,
                    // which each handler below checks before closing it.
                    splash = Splash.ShowSplash(programName, new Bitmap(typeof(AlnoZa.Resources.CommonData).Assembly.GetManifestResourceStream(WRiHFN9W0AdeEQWxAd.c4GGqxXdQeo5hPl95b.PA74iAZWa7(47932))));
                }
                catch
                {
                }

                try
                {
                    mainForm = new Main();
                    mainForm.SetSplash(splash);
                    // args[0] is the executable path, so a second element is the first user
                    // argument.
                    if (args.Length > 1)
                    {
                        string url = args[1];
                        if (url.IndexOf(WRiHFN9W0AdeEQWxAd.c4GGqxXdQeo5hPl95b.PA74iAZWa7(48022)) != 0 || url.IndexOf(WRiHFN9W0AdeEQWxAd.c4GGqxXdQeo5hPl95b.PA74iAZWa7(48048)) != 0)
                            mainForm.m_sUrlFromTheCommandLine = url;
                    }
                    Application.Run(mainForm);
                }
                catch (CaughtAndHandledException)
                {
                    if (splash != null)
                        splash.Close();
                    mainForm = null;
                }
                catch (TypeLoadException ex)
                {
                    if (splash != null)
                        splash.Close();
                    string message = AlnoZa.Resources.CommonData.SystemError + WRiHFN9W0AdeEQWxAd.c4GGqxXdQeo5hPl95b.PA74iAZWa7(48068) + ex.Message;
                    ShowRetCodeForm errorForm = new ShowRetCodeForm(Programs.GetHumanName(programName), message, ShowRetCodeForm.Mode.SystemError);
                    errorForm.Icon = Properties.Resources.main_icon;
                    errorForm.ShowModal((IWin32Window)null);
                }
                catch (Exception ex)
                {
                    if (splash != null)
                        splash.Close();
                    ShowRetCodeForm errorForm = new ShowRetCodeForm(Programs.GetHumanName(programName), ex.Message, ShowRetCodeForm.Mode.InternalError);
                    errorForm.ProgramPageUrlSubstring = Programs.GetProgramPageUrlSubstring(programName);
                    errorForm.Icon = Properties.Resources.main_icon;
                    errorForm.ShowModal((IWin32Window)null);
                }
                // The first instance ends here once the main form closes; the code below runs only
                // when the mutex already existed.
                return;
            }

            IntPtr otherWindow = IntPtr.Zero;
            // Takes the first other process whose name matches the assembly name
            // case-insensitively; if its main window handle is zero, nothing is sent.
            foreach (Process process in Process.GetProcesses())
            {
                if (process.ProcessName.ToLower().Equals(programName.ToLower()) && process.Id != Process.GetCurrentProcess().Id)
                {
                    otherWindow = process.MainWindowHandle;
                    break;
                }
            }

            if (otherWindow != IntPtr.Zero)
            {
                string data = "";
                // Each argument, including the executable path, is followed by the same separator
                // string.
                foreach (string arg in args)
                    data = data + arg + WRiHFN9W0AdeEQWxAd.c4GGqxXdQeo5hPl95b.PA74iAZWa7(48074);

                byte[] bytes = Encoding.Default.GetBytes(data);
                int length = bytes.Length;
                WinApi.COPYDATASTRUCT copyData = default(WinApi.COPYDATASTRUCT);
                // Tags the payload with id 100, which the receiving window reads from dwData.
                copyData.dwData = (IntPtr)CopyDataId;
                copyData.lpData = data;
                // cbData is the byte count of data in the system default code page plus one, so 10
                // bytes gives 11.
                copyData.cbData = length + 1;
                WinApi.SendMessage(otherWindow, WM_COPYDATA, 0, ref copyData);
                WinApi.SetForegroundWindow(otherWindow);
            }

            Application.Exit();
        }
    }
}
