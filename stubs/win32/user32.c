/* Stand-in for the Windows display driver and input calls of user32.dll (Mono resolves [DllImport("user32.dll")] to
   libuser32.so next to the exe or in the working directory).
   - EnumDisplaySettings: the modes of the X screen (sizes and rates from RandR, pixel depths from the screen), the
     current mode for ENUM_CURRENT_SETTINGS / ENUM_REGISTRY_SETTINGS.
   - ChangeDisplaySettings: records the request and changes nothing (succeeds only when the mode asked is the current one).
   - keybd_event / mouse_event: delivered to the X server through XTest; recorded when there is no X display or no XTest.
   - ShowCursor: the display counter of Windows; the cursor is hidden through XFixes while the counter is below 0.
   Xlib, Xrandr, XTest and Xfixes are loaded with dlopen, so this builds and loads without them. */
#include <dlfcn.h>
#include <stdint.h>
#include <string.h>
#include "record.h"

typedef void Display;
typedef struct { int width, height, mwidth, mheight; } XRRScreenSize;

static void *lib(const char *name)
{
	return dlopen(name, RTLD_NOW | RTLD_GLOBAL);
}

#define FN(handle, ret, name, args) ret (*name) args = handle ? (ret (*) args)dlsym(handle, #name) : NULL

/* DEVMODEA as declared in Display.cs (156 bytes, natural alignment as the marshaller lays it out) */
typedef struct {
	char dmDeviceName[32];
	int16_t dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
	int32_t dmFields, dmPositionX, dmPositionY, dmDisplayOrientation, dmDisplayFixedOutput;
	int16_t dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
	char dmFormName[32];
	int16_t dmLogPixels, dmBitsPerPel;
	int32_t dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
	int32_t dmICMMethod, dmICMIntent, dmMediaType, dmDitherType, dmReserved1, dmReserved2, dmPanningWidth, dmPanningHeight;
} DEVMODEA;

#define ENUM_CURRENT_SETTINGS (-1)
#define ENUM_REGISTRY_SETTINGS (-2)
#define DM_BITSPERPEL 0x40000
#define DM_PELSWIDTH 0x80000
#define DM_PELSHEIGHT 0x100000
#define DM_DISPLAYFREQUENCY 0x400000
#define MAX_MODES 512

typedef struct { int w, h, bpp, hz; } mode;

/* the X screen's modes, current one first in *cur; returns the number of modes, -1 without a display */
static int x_modes(mode *modes, mode *cur)
{
	void *x11 = lib("libX11.so.6"), *xrr = lib("libXrandr.so.2");
	FN(x11, Display *, XOpenDisplay, (const char *));
	FN(x11, int, XCloseDisplay, (Display *));
	FN(x11, int, XDefaultScreen, (Display *));
	FN(x11, int, XDisplayWidth, (Display *, int));
	FN(x11, int, XDisplayHeight, (Display *, int));
	FN(x11, int, XDefaultDepth, (Display *, int));
	FN(x11, int *, XListDepths, (Display *, int, int *));
	FN(x11, int, XFree, (void *));
	FN(x11, unsigned long, XRootWindow, (Display *, int));
	FN(xrr, XRRScreenSize *, XRRSizes, (Display *, int, int *));
	FN(xrr, short *, XRRRates, (Display *, int, int, int *));
	FN(xrr, void *, XRRGetScreenInfo, (Display *, unsigned long));
	FN(xrr, short, XRRConfigCurrentRate, (void *));
	FN(xrr, void, XRRFreeScreenConfigInfo, (void *));
	Display *dpy = XOpenDisplay ? XOpenDisplay(NULL) : NULL;
	if (!dpy)
		return -1;
	int scr = XDefaultScreen(dpy), n = 0;
	int bpp = XDefaultDepth(dpy, scr);
	cur->w = XDisplayWidth(dpy, scr);
	cur->h = XDisplayHeight(dpy, scr);
	cur->bpp = bpp == 24 ? 32 : bpp;
	cur->hz = 0;
	if (XRRGetScreenInfo) {
		void *info = XRRGetScreenInfo(dpy, XRootWindow(dpy, scr));
		if (info) {
			cur->hz = XRRConfigCurrentRate(info);
			XRRFreeScreenConfigInfo(info);
		}
	}

	int nsizes = 0, ndepths = 0;
	XRRScreenSize *sizes = XRRSizes ? XRRSizes(dpy, scr, &nsizes) : NULL;
	int *depths = XListDepths(dpy, scr, &ndepths);
	/* Windows lists each size at each colour depth (8, 16, 32 bits per pixel) */
	for (int b = 8; b <= 32; b *= 2) {
		int have = 0;
		for (int d = 0; d < ndepths; d++)
			if (depths[d] == b || (b == 16 && depths[d] == 15) || (b == 32 && depths[d] == 24))
				have = 1;
		if (!have)
			continue;
		for (int s = 0; s < (sizes ? nsizes : 1); s++) {
			int w = sizes ? sizes[s].width : cur->w, h = sizes ? sizes[s].height : cur->h;
			int nrates = 0;
			short *rates = XRRRates && sizes ? XRRRates(dpy, scr, s, &nrates) : NULL;
			for (int r = 0; r < (nrates ? nrates : 1) && n < MAX_MODES; r++)
				modes[n++] = (mode){ w, h, b, nrates ? rates[r] : cur->hz };
		}
	}
	if (depths)
		XFree(depths);
	XCloseDisplay(dpy);
	return n;
}

static void fill(DEVMODEA *dm, mode m)
{
	strncpy(dm->dmDeviceName, "DISPLAY", sizeof dm->dmDeviceName);
	dm->dmSize = sizeof(DEVMODEA);
	dm->dmFields = DM_BITSPERPEL | DM_PELSWIDTH | DM_PELSHEIGHT | DM_DISPLAYFREQUENCY;
	dm->dmBitsPerPel = m.bpp;
	dm->dmPelsWidth = m.w;
	dm->dmPelsHeight = m.h;
	dm->dmDisplayFrequency = m.hz;
}

int EnumDisplaySettings(const char *device, int iModeNum, DEVMODEA *dm)
{
	static mode modes[MAX_MODES];
	mode cur;
	int n = x_modes(modes, &cur);
	if (n < 0)
		return 0;
	if (iModeNum == ENUM_CURRENT_SETTINGS || iModeNum == ENUM_REGISTRY_SETTINGS)
		fill(dm, cur);
	else if (iModeNum >= 0 && iModeNum < n)
		fill(dm, modes[iModeNum]);
	else
		return 0;
	return 1;
}

int ChangeDisplaySettings(DEVMODEA *dm, int flags)
{
	static mode modes[MAX_MODES];
	mode cur;
	if (!dm) {
		record("user32 ChangeDisplaySettings(NULL, 0x%x): back to the registry mode", flags);
		return 0;
	}
	record("user32 ChangeDisplaySettings(%dx%d, %d bpp, %d Hz, fields 0x%x, flags 0x%x)", dm->dmPelsWidth, dm->dmPelsHeight,
	       dm->dmBitsPerPel, dm->dmDisplayFrequency, dm->dmFields, flags);
	if (x_modes(modes, &cur) >= 0 && dm->dmPelsWidth == cur.w && dm->dmPelsHeight == cur.h)
		return 0;	/* DISP_CHANGE_SUCCESSFUL: already the mode */
	return -1;		/* DISP_CHANGE_FAILED: the display is left as it is */
}

/* one connection to the X server for the input calls */
static Display *input_dpy(void **x11, void **xtst)
{
	static Display *dpy;
	static void *h11, *htst;
	if (!dpy) {
		h11 = lib("libX11.so.6");
		htst = lib("libXtst.so.6");
		FN(h11, Display *, XOpenDisplay, (const char *));
		FN(htst, int, XTestQueryExtension, (Display *, int *, int *, int *, int *));
		int a, b, c, d;
		if (XOpenDisplay)
			dpy = XOpenDisplay(NULL);
		if (dpy && (!XTestQueryExtension || !XTestQueryExtension(dpy, &a, &b, &c, &d)))
			htst = NULL;
	}
	*x11 = h11;
	*xtst = htst;
	return dpy;
}

/* Windows virtual-key code -> X keysym */
static unsigned long keysym(unsigned char vk)
{
	static const struct { unsigned char vk; unsigned long ks; } map[] = {
		{ 0x08, 0xff08 }, { 0x09, 0xff09 }, { 0x0d, 0xff0d }, { 0x10, 0xffe1 }, { 0x11, 0xffe3 }, { 0x12, 0xffe9 },
		{ 0x1b, 0xff1b }, { 0x20, 0x0020 }, { 0x21, 0xff55 }, { 0x22, 0xff56 }, { 0x23, 0xff57 }, { 0x24, 0xff50 },
		{ 0x25, 0xff51 }, { 0x26, 0xff52 }, { 0x27, 0xff53 }, { 0x28, 0xff54 }, { 0x2d, 0xff63 }, { 0x2e, 0xffff },
	};
	for (unsigned i = 0; i < sizeof map / sizeof map[0]; i++)
		if (map[i].vk == vk)
			return map[i].ks;
	if ((vk >= '0' && vk <= '9'))
		return vk;
	if (vk >= 'A' && vk <= 'Z')
		return vk - 'A' + 'a';
	if (vk >= 0x70 && vk <= 0x87)		/* F1..F24 */
		return 0xffbe + vk - 0x70;
	return 0;
}

#define KEYEVENTF_KEYUP 0x2

void keybd_event(unsigned char bVk, unsigned char bScan, unsigned int dwFlags, int dwExtraInfo)
{
	void *x11, *xtst;
	Display *dpy = input_dpy(&x11, &xtst);
	FN(x11, unsigned char, XKeysymToKeycode, (Display *, unsigned long));
	FN(x11, int, XFlush, (Display *));
	FN(xtst, int, XTestFakeKeyEvent, (Display *, unsigned int, int, unsigned long));
	unsigned long ks = keysym(bVk);
	unsigned char code = dpy && XTestFakeKeyEvent && ks ? XKeysymToKeycode(dpy, ks) : 0;
	if (!code) {
		record("user32 keybd_event(vk 0x%02x, scan 0x%02x, flags 0x%x)", bVk, bScan, dwFlags);
		return;
	}
	/* X repeats a held key where Windows does not repeat an injected one: a key-down is one press, released at once */
	if (!(dwFlags & KEYEVENTF_KEYUP)) {
		XTestFakeKeyEvent(dpy, code, 1, 0);
		XTestFakeKeyEvent(dpy, code, 0, 0);
		XFlush(dpy);
	}
}

#define MOUSEEVENTF_MOVE 0x1
#define MOUSEEVENTF_ABSOLUTE 0x8000

void mouse_event(int dwFlags, int dx, int dy, int cButtons, int dwExtraInfo)
{
	static const struct { int flag, button, press; } buttons[] = {
		{ 0x02, 1, 1 }, { 0x04, 1, 0 }, { 0x08, 3, 1 }, { 0x10, 3, 0 }, { 0x20, 2, 1 }, { 0x40, 2, 0 },
	};
	void *x11, *xtst;
	Display *dpy = input_dpy(&x11, &xtst);
	FN(x11, int, XFlush, (Display *));
	FN(x11, int, XDefaultScreen, (Display *));
	FN(x11, int, XDisplayWidth, (Display *, int));
	FN(x11, int, XDisplayHeight, (Display *, int));
	FN(xtst, int, XTestFakeButtonEvent, (Display *, unsigned int, int, unsigned long));
	FN(xtst, int, XTestFakeMotionEvent, (Display *, int, int, int, unsigned long));
	FN(xtst, int, XTestFakeRelativeMotionEvent, (Display *, int, int, unsigned long));
	if (!dpy || !XTestFakeButtonEvent) {
		record("user32 mouse_event(flags 0x%llx, dx %lld, dy %lld, data %lld)", (long long)dwFlags, (long long)dx,
		       (long long)dy, (long long)cButtons);
		return;
	}
	if (dwFlags & MOUSEEVENTF_MOVE) {
		int scr = XDefaultScreen(dpy);
		if (dwFlags & MOUSEEVENTF_ABSOLUTE)
			XTestFakeMotionEvent(dpy, scr, (int)(dx * XDisplayWidth(dpy, scr) / 65536),
					     (int)(dy * XDisplayHeight(dpy, scr) / 65536), 0);
		else
			XTestFakeRelativeMotionEvent(dpy, (int)dx, (int)dy, 0);
	}
	for (unsigned i = 0; i < sizeof buttons / sizeof buttons[0]; i++)
		if (dwFlags & buttons[i].flag)
			XTestFakeButtonEvent(dpy, buttons[i].button, buttons[i].press, 0);
	XFlush(dpy);
}

int ShowCursor(int bShow)
{
	static int counter;
	void *x11, *xtst;
	counter += bShow ? 1 : -1;
	Display *dpy = input_dpy(&x11, &xtst);
	void *xfixes = lib("libXfixes.so.3");
	FN(x11, int, XDefaultScreen, (Display *));
	FN(x11, unsigned long, XRootWindow, (Display *, int));
	FN(x11, int, XFlush, (Display *));
	FN(xfixes, void, XFixesHideCursor, (Display *, unsigned long));
	FN(xfixes, void, XFixesShowCursor, (Display *, unsigned long));
	if (dpy && XFixesHideCursor && counter == (bShow ? 0 : -1)) {
		(bShow ? XFixesShowCursor : XFixesHideCursor)(dpy, XRootWindow(dpy, XDefaultScreen(dpy)));
		XFlush(dpy);
	}
	return counter;
}
