/*
 * Stand-in for kernel32's LoadLibraryW and GetProcAddress under Mono. Mono's own config maps
 * kernel32.dll into the runtime, which has neither; ConsoleInterface.dll.config sends
 * ConsoleInterface's kernel32 imports here instead, on systems other than Windows.
 */
#include <dlfcn.h>
#include <limits.h>
#include "widepath.h"

/* Opens a library; a path holding a slash is taken relative to the working folder. */
void* LoadLibraryW(const uint16_t* FileName)
{
	char Path[PATH_MAX];
	WidePathToPath(FileName, Path, sizeof Path);
	return dlopen(Path, RTLD_NOW);
}

void* GetProcAddress(void* Module, const char* ProcName)
{
	return dlsym(Module, ProcName);
}
