/* Stand-in for a serial port's modem lines, loaded with LD_PRELOAD: a pseudo-terminal has none,
   so where TIOCMGET or TIOCMSET fails with ENOTTY the lines are kept here and the call succeeds.
   Every other ioctl goes to the real one. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, void *);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int result = real(fd, request, arg);
    if (result == -1 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET))
    {
        if (request == TIOCMGET)
            *(int *)arg = lines;
        else
            lines = *(int *)arg;
        result = 0;
    }
    return result;
}
