/*
 * Stand-in for dlnet.dll, the maker's native network library, which can't be had here.
 * Built on Linux as a shared object named dlnet.dll so that the [DllImport("dlnet.dll")]
 * calls of dlnet.cs load it. It exports only the functions the project's code calls.
 */
#include <arpa/inet.h>
#include <errno.h>
#include <fcntl.h>
#include <netdb.h>
#include <netinet/in.h>
#include <poll.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

/* Size of the caller's GetHostName buffer: dlnet.HOSTNAME_LEN on the C# side. */
#define HOSTNAME_LEN 256
/* Port that CheckHostExist connects to; a refusal answers as well as a connection. */
#define CHECK_PORT 80

static struct sockaddr_in make_addr(const unsigned char *ip, int port)
{
    struct sockaddr_in sa;
    memset(&sa, 0, sizeof(sa));
    sa.sin_family = AF_INET;
    sa.sin_port = htons(port);
    memcpy(&sa.sin_addr, ip, 4);
    return sa;
}

void InitLib(void)
{
}

void FreeLib(void)
{
}

/* A TCP connect within Timeout milliseconds: a connection or a refusal both mean the host answered. */
int CheckHostExist(unsigned char *IPAddress, int Timeout)
{
    struct sockaddr_in sa = make_addr(IPAddress, CHECK_PORT);
    int s = socket(AF_INET, SOCK_STREAM, 0);
    int answered = 0;
    if (s < 0)
        return 0;
    fcntl(s, F_SETFL, fcntl(s, F_GETFL, 0) | O_NONBLOCK);
    if (connect(s, (struct sockaddr *)&sa, sizeof(sa)) == 0 || errno == ECONNREFUSED)
        answered = 1;
    else if (errno == EINPROGRESS)
    {
        struct pollfd pfd = { s, POLLOUT, 0 };
        int err = 0;
        socklen_t len = sizeof(err);
        if (poll(&pfd, 1, Timeout) == 1 && getsockopt(s, SOL_SOCKET, SO_ERROR, &err, &len) == 0)
            answered = (err == 0 || err == ECONNREFUSED);
    }
    close(s);
    return answered;
}

/* The address's entry in /proc/net/arp: its six bytes in memory order, *bRetVal set when found. */
uint64_t HostExistARP(unsigned char *IPAddress, int *bRetVal)
{
    char want[INET_ADDRSTRLEN], line[256], ip[64], hw[64];
    unsigned int b[6];
    uint64_t mac = 0;
    FILE *f = fopen("/proc/net/arp", "r");
    *bRetVal = 0;
    if (f == NULL)
        return 0;
    inet_ntop(AF_INET, IPAddress, want, sizeof(want));
    while (fgets(line, sizeof(line), f) != NULL)
    {
        if (sscanf(line, "%63s %*s %*s %63s", ip, hw) == 2 && strcmp(ip, want) == 0
            && sscanf(hw, "%x:%x:%x:%x:%x:%x", &b[0], &b[1], &b[2], &b[3], &b[4], &b[5]) == 6)
        {
            unsigned char bytes[8] = { 0 };
            for (int i = 0; i < 6; i++)
                bytes[i] = (unsigned char)b[i];
            memcpy(&mac, bytes, sizeof(mac));
            *bRetVal = 1;
            break;
        }
    }
    fclose(f);
    return mac;
}

/* Reverse lookup of the address into hostname, at most HOSTNAME_LEN bytes with its end. */
int GetHostName(unsigned char *IPAddress, char *hostname)
{
    struct sockaddr_in sa = make_addr(IPAddress, 0);
    return getnameinfo((struct sockaddr *)&sa, sizeof(sa), hostname, HOSTNAME_LEN, NULL, 0, NI_NAMEREQD) == 0;
}

/* The next dotted-quad address, carrying from octet to octet; the caller's marshaller frees it. */
char *increment_address(const char *address_string)
{
    struct in_addr a;
    char *next = malloc(INET_ADDRSTRLEN);
    if (inet_pton(AF_INET, address_string, &a) != 1)
        a.s_addr = 0;
    a.s_addr = htonl(ntohl(a.s_addr) + 1);
    inet_ntop(AF_INET, &a, next, INET_ADDRSTRLEN);
    return next;
}
