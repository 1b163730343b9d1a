/* Stands in for the modem-control lines of a real USB serial adapter: an LD_PRELOAD library that
 * lets TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC succeed on a pseudo-terminal, where Linux answers
 * ENOTTY, so Mono's SerialPort.Open (which sets DTR/RTS) opens the socat pty linked as /dev/ttyUSB<N>.
 * Build: gcc -shared -fPIC -o libptyfix.so ptyfix.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap; va_start(ap, request); void *arg = va_arg(ap, void *); va_end(ap);
    if (!real_ioctl) real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int rc = real_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg) *(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
        errno = 0;
        return 0;
    }
    return rc;
}
