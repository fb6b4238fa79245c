/* Stands in for the Windows user32.dll calls on the program's start path (AlnoZa.Utils.WinApi).
   There is no Windows window manager here: no window takes part in a clipboard viewer chain or receives
   WM_COPYDATA, so each call reports that nothing was done. ExitWindowsEx (the shutdown after downloads) does not
   shut the machine down: it prints the request to standard error and answers that it was taken. */
#include <stdint.h>
#include <stdio.h>

intptr_t SetClipboardViewer(intptr_t hWndNewViewer) { (void)hWndNewViewer; return 0; }

intptr_t SendMessage(intptr_t hWnd, int msg, intptr_t wParam, void *lParam)
{
	(void)hWnd; (void)msg; (void)wParam; (void)lParam;
	return 0;
}

int SetForegroundWindow(intptr_t hWnd) { (void)hWnd; return 0; }

int ExitWindowsEx(unsigned int flags, unsigned int reason)
{
	fprintf(stderr, "user32 ExitWindowsEx flags 0x%x reason 0x%x: not shutting down\n", flags, reason);
	return 1;
}
