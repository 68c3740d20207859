/*
 * Stand-in for the modem-control lines of a real serial port, for use on pseudo-terminals.
 * Mono's SerialPort sets DTR/RTS and reads CTS/CD with TIOCM* ioctls, which a Linux pty refuses
 * with ENOTTY ("Inappropriate ioctl for device"). Preloaded (LD_PRELOAD=.../ptymodem.so), this
 * ioctl wrapper keeps the TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC bits per terminal file descriptor in
 * memory when the real call fails with ENOTTY, and succeeds. Every other call passes through.
 * Environment: none.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <pthread.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

#define MAX_FDS 4096

typedef int (*ioctl_fn)(int, unsigned long, void *);

static int lines[MAX_FDS];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

int ioctl(int fd, unsigned long request, ...)
{
    static ioctl_fn real_ioctl;
    va_list ap;
    void *arg;
    int saved_errno = errno;
    int rc;
    int *bits;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);

    if (!real_ioctl)
    {
        real_ioctl = (ioctl_fn)dlsym(RTLD_NEXT, "ioctl");
        if (!real_ioctl)
        {
            errno = ENOSYS;
            return -1;
        }
    }

    rc = real_ioctl(fd, request, arg);
    if (rc != -1 || errno != ENOTTY || fd < 0 || fd >= MAX_FDS || arg == NULL)
    {
        return rc;
    }
    if (request != TIOCMGET && request != TIOCMSET && request != TIOCMBIS && request != TIOCMBIC)
    {
        return rc;
    }
    if (!isatty(fd))
    {
        errno = ENOTTY;
        return rc;
    }

    bits = (int *)arg;
    pthread_mutex_lock(&lock);
    switch (request)
    {
    case TIOCMGET:
        *bits = lines[fd];
        break;
    case TIOCMSET:
        lines[fd] = *bits;
        break;
    case TIOCMBIS:
        lines[fd] |= *bits;
        break;
    case TIOCMBIC:
        lines[fd] &= ~*bits;
        break;
    }
    pthread_mutex_unlock(&lock);
    errno = saved_errno;
    return 0;
}
