/*
 * STAND-IN for kernel32.dll's SetLocalTime, which this machine lacks.
 * Off Windows, Mono maps kernel32.dll to this library (the dllmap in the
 * service's App.config), so PCI273's PInvoke stays as it is. It never sets
 * this machine's clock: it appends the date and time it is given to the
 * file named by the environment variable PC273_CLOCK_LOG and returns success.
 */
#include <stdio.h>
#include <stdlib.h>

typedef struct
{
    short wYear;
    short wMonth;
    short wDayOfWeek;
    short wDay;
    short wHour;
    short wMinute;
    short wSecond;
    short wMilliseconds;
} SYSTEMTIME;

int SetLocalTime(const SYSTEMTIME *st)
{
    const char *logName = getenv("PC273_CLOCK_LOG");
    FILE *log;

    if (logName == NULL || (log = fopen(logName, "a")) == NULL)
        return 0;

    fprintf(log, "%04d-%02d-%02d %02d:%02d:%02d\n", st->wYear, st->wMonth, st->wDay,
        st->wHour, st->wMinute, st->wSecond);
    fclose(log);
    return 1;
}
