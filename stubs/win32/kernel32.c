/* Stand-in for the system clock and time-zone calls of kernel32.dll that DateChange reaches (SetLocalTime,
   SetTimeZoneInformation): records what was asked and succeeds; this machine's clock and time zone are never changed.
   Mono's own config maps kernel32.dll to __Internal (the process itself), so this library is loaded with LD_PRELOAD. */
#include <stdint.h>
#include "record.h"

typedef struct { uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds; } SYSTEMTIME;

typedef struct {
	int32_t Bias;
	uint16_t StandardName[32];
	SYSTEMTIME StandardDate;
	int32_t StandardBias;
	uint16_t DaylightName[32];
	SYSTEMTIME DaylightDate;
	int32_t DaylightBias;
} TIME_ZONE_INFORMATION;

int SetLocalTime(const SYSTEMTIME *t)
{
	record("kernel32 SetLocalTime(%04u-%02u-%02u %02u:%02u:%02u.%03u)", t->wYear, t->wMonth, t->wDay, t->wHour,
	       t->wMinute, t->wSecond, t->wMilliseconds);
	return 1;
}

static const char *name(const uint16_t *w, char *buf)
{
	int i;
	for (i = 0; i < 32 && w[i]; i++)
		buf[i] = w[i] < 128 ? (char)w[i] : '?';
	buf[i] = 0;
	return buf;
}

static const char *when(const SYSTEMTIME *t, char *buf)
{
	snprintf(buf, 64, "month %u, week %u, day %u, %02u:%02u", t->wMonth, t->wDay, t->wDayOfWeek, t->wHour, t->wMinute);
	return buf;
}

int SetTimeZoneInformation(const TIME_ZONE_INFORMATION *tz)
{
	char s[33], d[33], sd[64], dd[64];
	record("kernel32 SetTimeZoneInformation(bias %d min, standard \"%s\" %+d min from %s, daylight \"%s\" %+d min from %s)",
	       tz->Bias, name(tz->StandardName, s), tz->StandardBias, when(&tz->StandardDate, sd),
	       name(tz->DaylightName, d), tz->DaylightBias, when(&tz->DaylightDate, dd));
	return 1;
}
