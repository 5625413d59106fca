/* Stand-in for user32.dll on Linux: ShowWindow and ShowCursor as src/UiDraw.CS imports them.
 * Windows Forms under Mono shows its own windows and cursor; these change nothing and report
 * success (ShowWindow: the window was visible; ShowCursor: the display count it would have). */

static int g_cursor;	/* 0 = shown, as at start */

int ShowWindow(void *hWnd, int nCmdShow) { (void)hWnd; (void)nCmdShow; return 1; }
int ShowCursor(int bShow) { return bShow ? ++g_cursor : --g_cursor; }
