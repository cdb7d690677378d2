/* Replacement for the three Kernel32 calls that DllInvoke imports (LoadLibrary, GetProcAddress,
 * FreeLibrary), over dlopen, dlsym and dlclose. Kernel32 does not exist on Linux; the dllmap in
 * NewwcttjNet.dll.config points DllInvoke's DllImport names at this library under Mono. */
#include <dlfcn.h>

void *LoadLibrary(const char *path)
{
    return dlopen(path, RTLD_NOW);
}

void *GetProcAddress(void *lib, const char *funcName)
{
    return dlsym(lib, funcName);
}

int FreeLibrary(void *lib)
{
    return dlclose(lib) == 0;
}
