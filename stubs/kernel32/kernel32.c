/*
 * Stand-in for the named-pipe client calls of Windows' kernel32.dll that the add-in imports
 * (PipeNative), for Mono on Linux: a pipe \\.\pipe\NAME is the Unix socket NAME.pipe in the folder
 * $KERNEL32_PIPE_DIR (default /tmp), which the helper stand-in listens on. A handle is the
 * socket's file descriptor; errors are kept per thread for GetLastError, with Windows' codes.
 */
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <time.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_BROKEN_PIPE 109
#define ERROR_SEM_TIMEOUT 121
#define ERROR_NO_DATA 232

static __thread uint32_t last_error;

static int fail(uint32_t error)
{
    last_error = error;
    return 0;
}

static int socket_path(const char *name, struct sockaddr_un *address)
{
    const char *dir = getenv("KERNEL32_PIPE_DIR");
    const char *base = strrchr(name, '\\');
    memset(address, 0, sizeof(*address));
    address->sun_family = AF_UNIX;
    return snprintf(address->sun_path, sizeof(address->sun_path), "%s/%s.pipe",
                    dir && *dir ? dir : "/tmp", base ? base + 1 : name) < (int)sizeof(address->sun_path);
}

static int open_pipe(const char *name)
{
    struct sockaddr_un address;
    int fd;
    if (!socket_path(name, &address) || (fd = socket(AF_UNIX, SOCK_STREAM | SOCK_CLOEXEC, 0)) < 0)
        return -1;
    if (connect(fd, (struct sockaddr *)&address, sizeof(address)) < 0) {
        close(fd);
        return -1;
    }
    if (fd == 0) { /* handle 0 is NULL for Windows */
        int higher = fcntl(fd, F_DUPFD_CLOEXEC, 3);
        close(fd);
        fd = higher;
    }
    return fd;
}

intptr_t CreateFile(const char *name, uint32_t access, uint32_t share, void *security,
                    uint32_t disposition, uint32_t flags, uint32_t template_file)
{
    int fd = open_pipe(name);
    if (fd < 0) {
        fail(ERROR_FILE_NOT_FOUND);
        return -1;
    }
    last_error = 0;
    return fd;
}

int WaitNamedPipe(const char *name, uint32_t timeout)
{
    struct timespec pause = {0, 50 * 1000 * 1000};
    for (uint32_t waited = 0; ; waited += 50) {
        int fd = open_pipe(name);
        if (fd >= 0) {
            close(fd);
            return 1;
        }
        if (waited >= timeout)
            return fail(ERROR_SEM_TIMEOUT);
        nanosleep(&pause, NULL);
    }
}

int SetNamedPipeHandleState(intptr_t pipe, uint32_t *mode, void *max_collection, void *timeout)
{
    return pipe > 0 ? 1 : fail(ERROR_INVALID_HANDLE);
}

uint32_t GetLastError(void)
{
    return last_error;
}

int DisconnectNamedPipe(intptr_t pipe)
{
    return pipe > 0 && shutdown((int)pipe, SHUT_RDWR) == 0 ? 1 : fail(ERROR_INVALID_HANDLE);
}

int CloseHandle(intptr_t handle)
{
    return handle > 0 && close((int)handle) == 0 ? 1 : fail(ERROR_INVALID_HANDLE);
}

/* Only the byte count is peeked; a peer that has closed is a broken pipe, as on Windows. */
int PeekNamedPipe(intptr_t pipe, void *buffer, uint32_t size, uint32_t *read, uint32_t *available, uint32_t *left)
{
    struct pollfd poller = {(int)pipe, POLLIN, 0};
    int count = 0;
    if (pipe <= 0)
        return fail(ERROR_INVALID_HANDLE);
    if (poll(&poller, 1, 0) < 0 || ioctl((int)pipe, FIONREAD, &count) < 0)
        return fail(ERROR_BROKEN_PIPE);
    if (count == 0 && (poller.revents & (POLLIN | POLLHUP | POLLERR)))
        return fail(ERROR_BROKEN_PIPE);
    if (read) *read = 0;
    if (available) *available = (uint32_t)count;
    if (left) *left = 0;
    return 1;
}

int ReadFile(intptr_t file, void *buffer, uint32_t size, uint32_t *read, void *overlapped)
{
    ssize_t count;
    do {
        count = recv((int)file, buffer, size, 0);
    } while (count < 0 && errno == EINTR);
    if (read) *read = count > 0 ? (uint32_t)count : 0;
    return count > 0 ? 1 : fail(ERROR_BROKEN_PIPE);
}

int WriteFile(intptr_t file, const void *buffer, uint32_t size, uint32_t *written, void *overlapped)
{
    uint32_t done = 0;
    while (done < size) {
        ssize_t count = send((int)file, (const char *)buffer + done, size - done, MSG_NOSIGNAL);
        if (count < 0 && errno == EINTR)
            continue;
        if (count <= 0)
            break;
        done += (uint32_t)count;
    }
    if (written) *written = done;
    return done == size ? 1 : fail(ERROR_NO_DATA);
}
