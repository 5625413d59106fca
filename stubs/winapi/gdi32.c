/* Stand-in for gdi32.dll on Linux: the calls src/UiDraw.CS imports. There is no GDI device
 * context here (Mono's Graphics.GetHdc gives its own handle): each call draws nothing and reports
 * success; the Create/Get/Select calls give a non-zero handle. */
#include <stdint.h>

#define R2_COPYPEN 13
#define GM_COMPATIBLE 1
#define SIMPLEREGION 2

typedef struct { float eM11, eM12, eM21, eM22, eDx, eDy; } XFORM;

static int g_rop2 = R2_COPYPEN, g_mode = GM_COMPATIBLE;
static char g_obj;	/* the one object every handle below points at */

int SetROP2(void *hDC, int drawMode) { int old = g_rop2; (void)hDC; g_rop2 = drawMode; return old; }
int Rectangle(void *hDC, int left, int top, int right, int bottom) { (void)hDC; (void)left; (void)top; (void)right; (void)bottom; return 1; }
int LineTo(void *hDC, int x, int y) { (void)hDC; (void)x; (void)y; return 1; }
int MoveToEx(void *hDC, int x, int y, void *ppointOld) { (void)hDC; (void)x; (void)y; (void)ppointOld; return 1; }
int PaintRgn(void *hdc, void *hrgn) { (void)hdc; (void)hrgn; return 1; }
int SetWorldTransform(void *hdc, const XFORM *lpXform) { (void)hdc; (void)lpXform; return 1; }
int SetGraphicsMode(void *hdc, int iMode) { int old = g_mode; (void)hdc; g_mode = iMode; return old; }
void *CreateEllipticRgn(int l, int t, int r, int b) { (void)l; (void)t; (void)r; (void)b; return &g_obj; }
void *CreateRectRgn(int l, int t, int r, int b) { (void)l; (void)t; (void)r; (void)b; return &g_obj; }
int CombineRgn(void *hrgnDest, void *hrgnSrc1, void *hrgnSrc2, int fnCombineMode) { (void)hrgnDest; (void)hrgnSrc1; (void)hrgnSrc2; (void)fnCombineMode; return SIMPLEREGION; }
int DeleteObject(void *hObject) { return hObject != 0; }
void *SelectObject(void *hdc, void *hgdiobj) { (void)hdc; (void)hgdiobj; return &g_obj; }
void *GetStockObject(int fnObject) { (void)fnObject; return &g_obj; }
