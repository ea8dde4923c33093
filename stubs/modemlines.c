/*
 * Stand-in for the modem-control lines of a serial port, for LD_PRELOAD.
 * A pseudo-terminal has no such lines, so TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC fail on it
 * with ENOTTY, and Mono's SerialPort.Open fails with them. Where the real call fails so, this
 * answers as a line would, keeping the line bits in memory; every other call is left as it is.
 * Build: gcc -shared -fPIC -o modemlines.so modemlines.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lineBits;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*realIoctl)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);

    if (!realIoctl)
        realIoctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int result = realIoctl(fd, request, arg);
    if (result != -1 || errno != ENOTTY)
        return result;

    int *bits = arg;
    switch (request)
    {
    case TIOCMGET: *bits = lineBits; return 0;
    case TIOCMSET: lineBits = *bits; return 0;
    case TIOCMBIS: lineBits |= *bits; return 0;
    case TIOCMBIC: lineBits &= ~*bits; return 0;
    default: return result;
    }
}
