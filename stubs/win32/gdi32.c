/* Stand-in for the font call of gdi32.dll (AddFontResource, used by Utils.InstallCustomFontsFromGUI): records the font
   file asked for and answers as Windows does, the number of fonts added (1 for a readable file, 0 otherwise); nothing
   is installed on this machine. Mono's own config maps gdi32.dll to libgdiplus, so run.sh maps it here for galneTra.exe
   (a dllmap in galneTra.exe.config). The name is UTF-16 (CharSet.Unicode). */
#include <stdint.h>
#include <unistd.h>
#include "record.h"

int AddFontResource(const uint16_t *lpFileName)
{
	char name[1024];
	int i;
	for (i = 0; i < (int)sizeof name - 1 && lpFileName[i]; i++)
		name[i] = lpFileName[i] < 128 ? (char)lpFileName[i] : '?';
	name[i] = 0;
	int added = access(name, R_OK) == 0;
	record("gdi32 AddFontResource(%s) = %d", name, added);
	return added;
}
