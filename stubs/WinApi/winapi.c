/* Stand-in for the two Windows API entry points that KeyTouch calls through DllImport and that Mono
 * does not have on this machine: Kernel32.dll QueryPerformanceFrequency/QueryPerformanceCounter
 * (HiResTimer) and user32.dll GetForegroundWindow (DesktopForm.EnableHook).
 * KeyTouch.exe.config maps both library names to this library (libwinapi.so). */
#include <stdint.h>
#include <stddef.h>
#include <time.h>

int QueryPerformanceFrequency(int64_t *frequency)
{
    *frequency = 1000000000;
    return 1;
}

int QueryPerformanceCounter(int64_t *count)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    *count = (int64_t)now.tv_sec * 1000000000 + now.tv_nsec;
    return 1;
}

/* No window of the desktop is in front of the panel: Windows gives the null handle then. */
void *GetForegroundWindow(void)
{
    return NULL;
}
