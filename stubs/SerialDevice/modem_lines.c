/*
 * Stand-in for a serial device's modem-control lines (DTR, RTS, CTS, DSR).
 *
 * The serial device here is a pseudo-terminal pair made with socat, and Linux pseudo-terminals
 * have no modem lines: SerialPort.Open, which raises DTR and RTS as SerialPortReader asks, fails
 * on them with "Inappropriate ioctl for device". Loaded with LD_PRELOAD, this answers those
 * requests as a device with the lines up would, and passes every other ioctl on unchanged.
 * Build: gcc -shared -fPIC -O2 -o modem_lines.so modem_lines.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    va_start(args, request);
    void *argument = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int result = real_ioctl(fd, request, argument);
    if (result == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET)
            *(int *)argument = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR;
        return 0;
    }
    return result;
}
