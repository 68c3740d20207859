/*
 * Stand-in for LoadLibrary/FreeLibrary of kernel32.dll, which ComUtil.FindComsAsync (ComUtil.cs) calls
 * through DllImport. Mono maps kernel32.dll to this libkernel32.so (see SelleLin.dll.config).
 * LoadLibrary is dlopen(name, RTLD_NOW) (NULL when the library cannot be loaded);
 * FreeLibrary dlcloses a non-null handle and returns nonzero on success.
 * Environment: none (dlopen searches LD_LIBRARY_PATH for names without a slash).
 */
#include <dlfcn.h>
#include <stddef.h>

void *LoadLibrary(const char *name)
{
    if (name == NULL)
    {
        return NULL;
    }
    return dlopen(name, RTLD_NOW);
}

int FreeLibrary(void *handle)
{
    if (handle == NULL)
    {
        return 0;
    }
    return dlclose(handle) == 0;
}
