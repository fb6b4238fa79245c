/*
 * Starts the program as a single instance. The first launch takes a named mutex, shows a splash
 * image, then runs the main form and hands it the second command-line argument as a link. A later
 * launch finds the mutex already taken, looks for another process with the same name and sends its
 * whole argument list to that process's main window as a WM_COPYDATA message, then exits. The
 * small wrappers below take and return object and cast inside, so a wrongly typed argument throws
 * InvalidCastException at the cast rather than at compile time.
 */
namespace Launcher
{
	using System ;
	using System. Collections ;
	using System. ComponentModel ;
	using System. Diagnostics ;
	using System. Drawing ;
	using System. IO ;
	using System. Reflection ;
	using System. Runtime. InteropServices ;
	using System. Runtime. CompilerServices ;
	using System. Text ;
	using System. Threading ;
	using System. Windows. Forms ;

	using AlnoZa ;
	using AlnoZa. Utils ;
	using AlnoZa. Resources ;
	using AlnoZa. AppFxApi ;
	using AlnoZa. DialogForms ;

	static class StartupHelper
	{
		/// <summary>
		/// Holds the named mutex for the life of the process; the static field keeps it reachable,
		/// so the name stays taken while the first instance runs.
		/// </summary>
		static object s_instanceMutex ;

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static void RunLauncher ( )
		{
			IntPtr crashHandle = IntPtr. Zero ;
			AlnoZa.Utils.SystemHelper. createCrashHandler ( ref crashHandle ) ;
			EnableVisualStyles ( ) ;
			// Must run before any window is created, since WinForms rejects this setting once a
			// window exists; the splash and main form come later.
			SetCompatibleTextRendering ( false ) ;
			InitializeLogging ( ) ;
			string [ ] args = ( string [ ] ) GetCommandLineArgs ( ) ;
			string assemblyName = ( string ) GetSimpleName ( GetAssemblyNameObject ( GetExecutingAssembly ( ) ) ) ;
			FreeAllDownload. Main mainForm = null ;
			Splash splash = null ;
			// The name is the assembly's simple name plus a fixed suffix, so every launch of the
			// same executable contends for the same mutex.
			string mutexName = ( string ) ConcatTwoStrings ( assemblyName , StringTable. StringTable. Get ( 43264 ) ) ;
			bool createdNew ;
			// With initiallyOwned true, createdNew is true only in the process that creates the
			// mutex; a second launch gets false and takes the branch after this block.
			s_instanceMutex = new Mutex ( true , mutexName , out createdNew ) ;
			if ( createdNew )
			{
				try
				{
					// Any failure in reading the embedded image or showing the splash is swallowed
					// and leaves splash null, which is why every handler below checks it before
					// closing.
					Bitmap prestart = new Bitmap ( ( Stream ) GetManifestResourceStream2 ( typeof ( CommonData ). Assembly , StringTable. StringTable. Get ( 43278 ) ) ) ;
					splash = AlnoZa.Utils.Splash. ShowSplash ( assemblyName , prestart ) ;
				}
				catch
				{}
				try
				{
					mainForm = new FreeAllDownload. Main ( ) ;
					mainForm . SetSplash ( splash ) ;
					// args[0] is the program path, so only the first real argument is looked at
					// and any further ones are ignored.
					if ( args . Length > 1 )
					{
						// In case of file association.
						string url = args [ 1 ] ;
						// Both checks are "not at position 0", so a link that contains either
						// marker later on, or none, is kept; an argument that starts with either
						// marker is dropped.
						if ( IndexOfText ( url , StringTable. StringTable. Get ( 43368 ) ) != 0 && IndexOfText ( url , StringTable. StringTable. Get ( 43394 ) ) != 0 )
						{
							mainForm . m_sUrlFromTheCommandLine = url ;
						}
					}
					// Blocks until the main form closes; exceptions thrown while it runs land in
					// the handlers below.
					RunMainForm ( mainForm ) ;
				}
				catch ( CaughtAndHandledException )
				{
					// For this exception type the launcher only closes the splash and shows no
					// dialog.
					if ( splash != null )
					{
						CloseForm ( splash ) ;
					}
					mainForm = null ;
				}
				catch ( TypeLoadException typeLoadException )
				{
					if ( splash != null )
					{
						CloseForm ( splash ) ;
					}
					// The dialog text is the system-error caption, a fixed separator text and the
					// exception message joined in that order.
					string message = ( string ) ConcatThreeStrings ( GetSystemErrorCaption ( ) , StringTable. StringTable. Get ( 43414 ) , GetExceptionMessage ( typeLoadException ) ) ;
					ShowRetCodeForm errorForm = new ShowRetCodeForm ( AlnoZa.Utils.Programs. GetHumanName ( assemblyName ) , message , ShowRetCodeForm. Mode. SystemError ) ;
					SetFormIcon ( errorForm , FreeAllDownload.Properties.Resources.main_icon ) ;
					errorForm . ShowModal ( null ) ;
				}
				catch ( System.Exception exception )
				{
					if ( splash != null )
					{
						CloseForm ( splash ) ;
					}

					// Every other exception is shown in InternalError mode, which also gets the
					// program page link part set on the next line.
					ShowRetCodeForm errorForm = new ShowRetCodeForm ( AlnoZa.Utils.Programs. GetHumanName ( assemblyName ) , ( string ) GetExceptionMessage ( exception ) , ShowRetCodeForm. Mode. InternalError ) ;
					errorForm . ProgramPageUrlSubstring = AlnoZa.Utils.Programs. GetProgramPageUrlSubstring ( assemblyName ) ;
					SetFormIcon ( errorForm , FreeAllDownload.Properties.Resources.main_icon ) ;
					errorForm . ShowModal ( null ) ;
				}
				// The first instance leaves here once the form or the error dialog closes; the
				// code below runs only for later launches.
				return ;
			}

			IntPtr mainWindowHandle = IntPtr. Zero ;
			Process [ ] processes = ( Process [ ] ) GetProcesses ( ) ;
			for ( int i = 0 ; i < processes. Length ; i ++ )
			{
				Process process = processes [ i ] ;
				// Both names are lowercased first, so the match ignores case.
				if ( ! TextEquals ( ToLowerText ( GetProcessName ( process ) ) , ToLowerText ( assemblyName ) ) )
					continue ;
				// The current process has the same name and would otherwise match itself.
				if ( GetProcessId ( process ) == GetProcessId ( GetCurrentProcess ( ) ) )
					continue ;
				// The loop stops at the first other match even if its MainWindowHandle is zero,
				// for example when it has no main window yet; then nothing is sent.
				mainWindowHandle = GetMainWindowHandle ( process ) ;
				break ;
			}
			if ( HandlesDiffer ( mainWindowHandle , IntPtr. Zero ) )
			{
				string data = "" ;
				foreach ( string arg in args )
				{
					// Every argument, including the program path, is followed by the same
					// separator; for arguments {path, link} data becomes path, separator, link,
					// separator.
					data = ( string ) ConcatThreeStrings ( data , arg , StringTable. StringTable. Get ( 43420 ) ) ;
				}
				byte [ ] bytes = ( byte [ ] ) GetEncodedBytes ( GetDefaultEncoding ( ) , data ) ;

				WinApi. COPYDATASTRUCT copyDataStruct = default ( WinApi. COPYDATASTRUCT ) ;
				copyDataStruct. dwData = ToIntPtr ( 100 ) ;
				copyDataStruct. lpData = data ;
				// The size is one more than the byte count of data in the default encoding, while
				// lpData carries the string itself.
				copyDataStruct. cbData = bytes. Length + 1 ;
				// 0x004a is WM_COPYDATA; SendMessage waits until the receiving window has handled
				// it, so data stays valid for the whole call.
				WinApi. SendMessage ( mainWindowHandle , 0x004a , ( IntPtr ) 0 , ref copyDataStruct ) ;
				WinApi. SetForegroundWindow ( mainWindowHandle ) ;
			}
			// Reached whether or not a window was found, so a second launch never stays running.
			ExitApplication ( ) ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static void EnableVisualStyles ( )
		{
			Application. EnableVisualStyles ( ) ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static void SetCompatibleTextRendering ( bool defaultValue )
		{
			Application. SetCompatibleTextRenderingDefault ( defaultValue ) ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static void InitializeLogging ( )
		{
			CrashLogger. AppInitializer. InitializeLogging ( ) ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static object GetCommandLineArgs ( )
		{
			return Environment. GetCommandLineArgs ( ) ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static object GetExecutingAssembly ( )
		{
			return Assembly. GetExecutingAssembly ( ) ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static object GetAssemblyNameObject ( object assembly )
		{
			return ( ( Assembly ) assembly ). GetName ( ) ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static object GetSimpleName ( object assemblyName )
		{
			return ( ( AssemblyName ) assemblyName ). Name ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static object ConcatTwoStrings ( object first , object second )
		{
			return ( String ) first + ( String ) second;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static object GetManifestResourceStream2 ( object assembly , object name )
		{
			return ( ( Assembly ) assembly ). GetManifestResourceStream ( ( string ) name ) ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static int IndexOfText ( object text , object value )
		{
			// Returns 0 only when value occurs at the very start of text, and -1 when it is
			// absent; the comparison is culture-sensitive.
			return ( ( string ) text ). IndexOf ( ( string ) value ) ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static void RunMainForm ( object form )
		{
			Application. Run ( ( Form ) form ) ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static void CloseForm ( object form )
		{
			( ( Form ) form ). Close ( ) ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static object GetSystemErrorCaption ( )
		{
			return CommonData. SystemError ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static object GetExceptionMessage ( object exception )
		{
			return ( ( Exception ) exception ). Message ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static object ConcatThreeStrings ( object first , object second , object third )
		{
			return ( ( string ) first ) + ( string ) second + ( string ) third;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static void SetFormIcon ( object form , object icon )
		{
			( ( Form ) form ). Icon = ( Icon ) icon ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static object GetProcesses ( )
		{
			return Process. GetProcesses ( ) ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static object GetProcessName ( object process )
		{
			return ( ( Process ) process ). ProcessName ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static object ToLowerText ( object text )
		{
			return ( ( string ) text ). ToLower ( ) ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static bool TextEquals ( object text , object value )
		{
			// Ordinal, case-sensitive comparison; RunLauncher lowercases both sides before calling
			// it.
			return ( (string)text ). Equals ( (string)value ) ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static int GetProcessId ( object process )
		{
			return ( ( Process ) process ). Id ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static object GetCurrentProcess ( )
		{
			return Process. GetCurrentProcess ( ) ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static IntPtr GetMainWindowHandle ( object process )
		{
			return ( ( Process ) process ). MainWindowHandle ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static bool HandlesDiffer ( IntPtr first , IntPtr second )
		{
			return first != second ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static object GetDefaultEncoding ( )
		{
			// Used only to compute cbData for the copied data.
			return Encoding. Default ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static object GetEncodedBytes ( object encoding , object text )
		{
			return ( ( Encoding ) encoding ). GetBytes ( ( string ) text );
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static IntPtr ToIntPtr ( int value )
		{
			return (IntPtr) value ;
		}

		[ MethodImpl ( MethodImplOptions. NoInlining ) ]
		internal static void ExitApplication ( )
		{
			// Asks the message loops of this process to end; in a second launch no form has been
			// run.
			Application. Exit ( ) ;
		}
	}
}
