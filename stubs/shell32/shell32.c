/*
 * Stand-in for the Windows shell's SHFileOperation (shell32.dll), for PelriRex's
 * NativeMethods.SendToRecycleBin under Mono: FO_DELETE moves the path in pFrom into the desktop's
 * recycle bin folder, $XDG_DATA_HOME/Trash/files (else ~/.local/share/Trash/files). A path on
 * another device is moved by mv. Returns 0 on success, non-zero when the path cannot be moved.
 * Under Mono the structure's strings arrive as UTF-8; build: gcc -shared -fPIC -o libshell32.so shell32.c
 */
#include <errno.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/wait.h>
#include <unistd.h>

#define FO_DELETE 3
#define ERROR_NOT_SUPPORTED 50
#define ERROR_PATH_NOT_FOUND 3

/* the 64-bit shell's layout: each field at its natural alignment */
typedef struct {
	void *hwnd;
	uint32_t wFunc;
	const char *pFrom;
	const char *pTo;
	uint16_t fFlags;
	int32_t fAnyOperationsAborted;
	void *hNameMappings;
	const char *lpszProgressTitle;
} SHFILEOPSTRUCT;

/* Creates each missing folder of path, as mkdir -p. */
static int make_dirs(char *path)
{
	for (char *p = path + 1; *p; p++) {
		if (*p == '/') {
			*p = '\0';
			if (mkdir(path, 0700) != 0 && errno != EEXIST) {
				*p = '/';
				return -1;
			}
			*p = '/';
		}
	}
	return mkdir(path, 0700) != 0 && errno != EEXIST ? -1 : 0;
}

static int move_with_mv(const char *from, const char *to)
{
	pid_t pid = fork();
	if (pid == 0) {
		execlp("mv", "mv", "--", from, to, (char *)NULL);
		_exit(127);
	}
	int status;
	if (pid < 0 || waitpid(pid, &status, 0) < 0)
		return -1;
	return WIFEXITED(status) && WEXITSTATUS(status) == 0 ? 0 : -1;
}

int SHFileOperation(SHFILEOPSTRUCT *op)
{
	if (op == NULL || op->wFunc != FO_DELETE)
		return ERROR_NOT_SUPPORTED;
	if (op->pFrom == NULL || access(op->pFrom, F_OK) != 0)
		return ERROR_PATH_NOT_FOUND;

	char trash[PATH_MAX];
	const char *data = getenv("XDG_DATA_HOME");
	if (data != NULL && *data)
		snprintf(trash, sizeof trash, "%s/Trash/files", data);
	else
		snprintf(trash, sizeof trash, "%s/.local/share/Trash/files", getenv("HOME") ? getenv("HOME") : "");
	if (make_dirs(trash) != 0)
		return errno ? errno : 1;

	/* the name the path has in the bin; an older one of the same name is kept */
	char from[PATH_MAX];
	snprintf(from, sizeof from, "%s", op->pFrom);
	size_t len = strlen(from);
	while (len > 1 && from[len - 1] == '/')
		from[--len] = '\0';
	const char *name = strrchr(from, '/') ? strrchr(from, '/') + 1 : from;
	char to[PATH_MAX];
	snprintf(to, sizeof to, "%s/%s", trash, name);
	for (int i = 2; access(to, F_OK) == 0; i++)
		snprintf(to, sizeof to, "%s/%s.%d", trash, name, i);

	if (rename(from, to) == 0)
		return 0;
	if (errno == EXDEV)
		return move_with_mv(from, to) == 0 ? 0 : 1;
	op->fAnyOperationsAborted = 1;
	return errno ? errno : 1;
}
