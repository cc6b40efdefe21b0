/*
 * Stand-in for the Windows shell32/user32 calls of the shell (019 frmTop, Help > Manual):
 * ShellExecuteA opens the file with the desktop's opener (xdg-open), GetDesktopWindow has no
 * window to give. Mono maps shell32.dll and user32 here through DalleRex.exe.config (dllmap).
 */
#include <spawn.h>
#include <sys/types.h>

extern char **environ;

unsigned int GetDesktopWindow(void)
{
	return 0;
}

/* Returns 5 when no opener is installed, the code the caller reports as "no PDF reader". */
unsigned int ShellExecuteA(unsigned int hWnd, const char *op, const char *file, const char *params, const char *dir, unsigned int show)
{
	pid_t pid;
	char *argv[] = { "xdg-open", (char *)file, 0 };
	if (posix_spawnp(&pid, "xdg-open", 0, 0, argv, environ) != 0)
		return 5;
	return 42;
}
