/* Stand-in for wininet.dll (WinInet) on Linux: the calls that 002_asupgr/src/AsUpgr.cs and
 * 001_astudio/src/modWinInet.cs import. InternetOpenUrlA does a real HTTP/1.0 GET of
 * http://host[:port]/path over a socket; other schemes, a failed connection or a status other
 * than 2xx give 0. Handles are small ints, as the callers declare them. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>
#include <netdb.h>
#include <sys/socket.h>

#define MAX_H 64
#define INTERNET_CONNECTION_LAN 0x02
#define INTERNET_CONNECTION_CONFIGURED 0x40
#define INTERNET_OPTION_REQUEST_FLAGS 23

typedef struct { int used, fd; char buf[4096]; int beg, end; } hinet;
static hinet g_h[MAX_H];

static int new_handle(int fd)
{
	int i;
	for (i = 1; i < MAX_H; i++)
		if (!g_h[i].used) {
			g_h[i].used = 1; g_h[i].fd = fd; g_h[i].beg = g_h[i].end = 0;
			return i;
		}
	return 0;
}

static hinet *get(int h) { return (h > 0 && h < MAX_H && g_h[h].used) ? &g_h[h] : NULL; }

/* Fills the buffer from the socket when it is empty: >0 bytes, 0 at end, -1 on error. */
static int fill(hinet *p)
{
	int n;
	if (p->beg < p->end) return p->end - p->beg;
	if (p->fd < 0) return 0;
	n = (int)recv(p->fd, p->buf, sizeof p->buf, 0);
	p->beg = 0; p->end = n > 0 ? n : 0;
	return n;
}

/* The stand-in reaches the network through plain sockets: a configured LAN. */
int InternetGetConnectedState(int *lpdwFlags, int dwReserved)
{
	(void)dwReserved;
	if (lpdwFlags) *lpdwFlags = INTERNET_CONNECTION_LAN | INTERNET_CONNECTION_CONFIGURED;
	return 1;
}

int InternetOpenA(const char *sAgent, int lAccessType, const char *sProxyName, const char *sProxyBypass, int lFlags)
{
	(void)sAgent; (void)lAccessType; (void)sProxyName; (void)sProxyBypass; (void)lFlags;
	return new_handle(-1);
}

int InternetOpenUrlA(int hInternet, const char *szUrl, const char *szHeaders, int dwHeadersLength, int dwFlags, int *dwContext)
{
	char host[256], port[8] = "80", req[2048], line[1024];
	const char *p, *path, *colon;
	struct addrinfo hints, *res, *ai;
	int fd = -1, n = 0, h, state = 0;
	hinet *q;
	(void)szHeaders; (void)dwHeadersLength; (void)dwFlags; (void)dwContext;

	if (!get(hInternet) || !szUrl || strncasecmp(szUrl, "http://", 7) != 0) return 0;
	p = szUrl + 7;
	path = strchr(p, '/');
	if (!path) path = p + strlen(p);
	colon = memchr(p, ':', (size_t)(path - p));
	if ((colon ? colon : path) - p >= (int)sizeof host || (colon && path - colon - 1 >= (int)sizeof port)) return 0;
	snprintf(host, sizeof host, "%.*s", (int)((colon ? colon : path) - p), p);
	if (colon) snprintf(port, sizeof port, "%.*s", (int)(path - colon - 1), colon + 1);

	memset(&hints, 0, sizeof hints);
	hints.ai_family = AF_UNSPEC;
	hints.ai_socktype = SOCK_STREAM;
	if (getaddrinfo(host, port, &hints, &res) != 0) return 0;
	for (ai = res; ai; ai = ai->ai_next) {
		fd = socket(ai->ai_family, ai->ai_socktype, ai->ai_protocol);
		if (fd < 0) continue;
		if (connect(fd, ai->ai_addr, ai->ai_addrlen) == 0) break;
		close(fd); fd = -1;
	}
	freeaddrinfo(res);
	if (fd < 0) return 0;

	n = snprintf(req, sizeof req, "GET %s HTTP/1.0\r\nHost: %s\r\n\r\n", *path ? path : "/", host);
	if (n >= (int)sizeof req || send(fd, req, (size_t)n, 0) != n || !(h = new_handle(fd))) { close(fd); return 0; }
	q = &g_h[h];

	/* Status line, then header lines up to the blank one; what follows is the body. */
	n = 0;
	for (;;) {
		char c;
		if (fill(q) <= 0) break;
		c = q->buf[q->beg++];
		if (c == '\r') continue;
		if (c != '\n') { if (n < (int)sizeof line - 1) line[n++] = c; continue; }
		line[n] = 0;
		if (state == 0) {
			int code = 0;
			if (sscanf(line, "HTTP/%*d.%*d %d", &code) != 1 || code < 200 || code > 299) break;
			state = 1;
		}
		else if (n == 0) { state = 2; break; }
		n = 0;
	}
	if (state != 2) { close(fd); q->used = 0; return 0; }
	return h;
}

int InternetQueryDataAvailable(int hFile, int *dwNumberOfBytesAvailable, int *dwFlags, int *dwContext)
{
	hinet *p = get(hFile);
	int n;
	(void)dwFlags; (void)dwContext;
	if (!p || (n = fill(p)) < 0) return 0;
	if (dwNumberOfBytesAvailable) *dwNumberOfBytesAvailable = n;
	return 1;
}

int InternetReadFile(int hFile, void *sBuffer, int lNumBytesToRead, int *lNumberOfBytesRead)
{
	hinet *p = get(hFile);
	int n;
	if (lNumberOfBytesRead) *lNumberOfBytesRead = 0;
	if (!p || lNumBytesToRead < 0 || (n = fill(p)) < 0) return 0;
	if (n > lNumBytesToRead) n = lNumBytesToRead;
	memcpy(sBuffer, p->buf + p->beg, (size_t)n);
	p->beg += n;
	if (lNumberOfBytesRead) *lNumberOfBytesRead = n;
	return 1;
}

int InternetCloseHandle(int hInet)
{
	hinet *p = get(hInet);
	if (!p) return 0;
	if (p->fd >= 0) close(p->fd);
	p->used = 0;
	return 1;
}

/* Only INTERNET_OPTION_REQUEST_FLAGS is named by the callers: nothing comes from a cache, so 0. */
int InternetQueryOptionA(int hInternet, int lOption, void *sBuffer, int *lBufferLength)
{
	if (!get(hInternet) || lOption != INTERNET_OPTION_REQUEST_FLAGS || !lBufferLength) return 0;
	if (!sBuffer || *lBufferLength < 4) { *lBufferLength = 4; return 0; }
	memset(sBuffer, 0, 4);
	*lBufferLength = 4;
	return 1;
}
