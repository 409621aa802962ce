/* Shared by the Windows DLL stand-ins: appends one line saying what was asked to the file named by STANDIN_LOG
   (default: standin.log in the working directory). */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <time.h>

static void record(const char *fmt, ...)
{
	const char *name = getenv("STANDIN_LOG");
	FILE *f = fopen(name && *name ? name : "standin.log", "a");
	if (!f)
		return;
	time_t t = time(NULL);
	char when[32];
	strftime(when, sizeof when, "%Y-%m-%d %H:%M:%S", localtime(&t));
	fprintf(f, "%s ", when);
	va_list ap;
	va_start(ap, fmt);
	vfprintf(f, fmt, ap);
	va_end(ap);
	fputc('\n', f);
	fclose(f);
}
