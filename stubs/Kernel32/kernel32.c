/* Stand-in for the performance counter of Windows' kernel32.dll (QueryPerformanceFrequency,
   QueryPerformanceCounter), which TwinCAT.Scope2.Tools (TimeStat) calls; that assembly's dllmap
   points kernel32.dll here elsewhere than on Windows. The counter is the monotonic clock in
   nanoseconds. */
#include <stdint.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))

EXPORT int QueryPerformanceFrequency(int64_t *frequency)
{
    *frequency = 1000000000LL;
    return 1;
}

EXPORT int QueryPerformanceCounter(int64_t *count)
{
    struct timespec now;
    if (clock_gettime(CLOCK_MONOTONIC, &now) != 0)
        return 0;
    *count = (int64_t)now.tv_sec * 1000000000LL + now.tv_nsec;
    return 1;
}

/* Stand-in for user32's DestroyIcon, which TwinCAT.Scope2.Tools and CalreTra.TcDriveManager
   (IconHelper) call after Icon.FromHandle(Bitmap.GetHicon()); their dllmaps point that one entry of
   user32.dll here. Mono's
   icons keep their image in the managed Icon, so no window-system handle is left to free. */
EXPORT int DestroyIcon(void *icon)
{
    return icon != 0;
}
