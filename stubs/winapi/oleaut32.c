/* Stand-in for oleaut32.dll on Linux: Mono's Marshal.GetHRForException, which the program calls to read an
 * exception's HRESULT, first hands the exception to SetErrorInfo. There is no COM here to keep error objects,
 * so SetErrorInfo keeps nothing and reports success (S_OK). */

int SetErrorInfo(unsigned int dwReserved, void *perrinfo) { (void)dwReserved; (void)perrinfo; return 0; }
