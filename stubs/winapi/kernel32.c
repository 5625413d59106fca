/* Stand-in for kernel32.dll on Linux: the calls 001_astudio/src imports (RsrcUtl.cs,
 * MDI.cs). There are no Windows modules or resources here: LoadLibraryExW and FindResourceW
 * find nothing (RsrcUtl then keeps a zero handle, IsEmbeddedHtml is false and HtmlFileContent
 * is ""). SetProcessWorkingSetSize has no working set to trim and reports success. */
#include <stddef.h>
#include <stdint.h>

void *LoadLibraryExW(const uint16_t *lpFileName, void *hFile, int dwFlags)
{
	(void)lpFileName; (void)hFile; (void)dwFlags;
	return NULL;
}

/* Imported twice, with an int type and with a string type; the type is not looked at. */
void *FindResourceW(void *hModule, const uint16_t *lpName, const void *lpType)
{
	(void)hModule; (void)lpName; (void)lpType;
	return NULL;
}

int SizeofResource(void *hModule, void *hResInfo)
{
	(void)hModule; (void)hResInfo;
	return 0;
}

void *LoadResource(void *hModule, void *hResInfo)
{
	(void)hModule; (void)hResInfo;
	return NULL;
}

void *LockResource(void *hGlobal)
{
	(void)hGlobal;
	return NULL;
}

int FreeLibrary(void *hModule)
{
	return hModule != NULL;
}

int SetProcessWorkingSetSize(void *hProcess, size_t dwMinimumWorkingSetSize, size_t dwMaximumWorkingSetSize)
{
	(void)hProcess; (void)dwMinimumWorkingSetSize; (void)dwMaximumWorkingSetSize;
	return 1;
}
