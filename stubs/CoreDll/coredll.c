/* Stand-in for Windows CE's CoreDll.DLL: only CreateProcess, which SysWin32 calls.
   The desktop has no Pocket PC programs to start, so it reports the call on
   standard output and answers nonzero (started). */
#include <stdio.h>

int CreateProcess(const char *imageName, const char *cmdLine, void *processAttributes,
                  void *threadAttributes, int inheritHandles, int creationFlags,
                  void *environment, void *currentDir, unsigned char *startInfo, void *processInfo)
{
	printf("CreateProcess: %s %s\n", imageName, cmdLine);
	fflush(stdout);
	return 1;
}
