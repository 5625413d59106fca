/*
 * P/Invoke bindings for the Windows wininet.dll, used to check connection state, open a session
 * and a URL, read data and close handles. Handles and status results pass as plain ints, and
 * several signatures use raw pointers, so callers need an unsafe context. Strings go to native
 * code as ANSI copies in unmanaged global memory. GetByteFromString makes such a copy, and
 * InternetOpenWrp wraps InternetOpen by allocating, calling and freeing the buffers itself.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace astudio
{
  public sealed class modWinInet
  {
      // INTERNET_OPEN_TYPE_* *****
      public static int INTERNET_OPEN_TYPE_PRECONFIG = 0; // Connects using IE proxy settings
      public static int INTERNET_OPEN_TYPE_DIRECT = 1; // Do not use IE proxy settings, connect directly
      public static int INTERNET_OPEN_TYPE_PROXY = 3; // Sets Internet Options for Proxy and Port number settings

      public static int INTERNET_INVALID_PORT_NUMBER = 0;  // uses the protocol-specified default

      public static int FTP_TRANSFER_TYPE_ASCII = 0x00000001;
      public static int FTP_TRANSFER_TYPE_BINARY = 0x00000002;

      public static int INTERNET_FLAG_PASSIVE = 0x08000000; // Used for FTP connections

      // INTERET_CONNECTION_* ***** returned in LPDWORD lpdwFlags from InternetGetConnectedState()
      public static int INTERNET_CONNECTION_MODEM = 0x1;
      public static int INTERNET_CONNECTION_LAN = 0x2;
      public static int INTERNET_CONNECTION_PROXY = 0x4;
      public static int INTERNET_CONNECTION_MODEM_BUSY = 0x8;
      public static int INTERNET_RAS_INSTALLED = 0x10;
      public static int INTERNET_CONNECTION_OFFLINE = 0x20;
      public static int INTERNET_CONNECTION_CONFIGURED = 0x40;

      public static int INTERNET_FLAG_RAW_DATA = 0x40000000; // returns data in chunks of around 1k.
      public static int INTERNET_FLAG_EXISTING_CONNECT = 0x20000000;

      public static int INTERNET_OPTION_REQUEST_FLAGS = 23; // Specifies behavior for HTTP network requests with respect to caching and connection reuse.

      /// <summary>
      /// Each import names an exact entry point. The ANSI A variants are paired with CharSet.Ansi,
      /// and SetLastError lets Marshal.GetLastWin32Error report the native error after a failed
      /// call.
      /// </summary>
      [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
      unsafe public static extern int InternetGetConnectedState(int* lpdwFlags, int dwReserved);
      /// <summary>
      /// The returned int is the session handle passed as hInternet to InternetOpenUrl and
      /// InternetQueryOption. It is later released with InternetCloseHandle.
      /// </summary>
      [DllImport("wininet.dll", EntryPoint = "InternetOpenA", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
      public static extern int InternetOpen(System.IntPtr sAgent, int lAccessType, System.IntPtr sProxyName, System.IntPtr sProxyBypass, int lFlags);
      [DllImport("wininet.dll", EntryPoint = "InternetOpenUrlA", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
      unsafe public static extern int InternetOpenUrl(int hInternet, System.IntPtr szUrl, System.IntPtr szHeaders, int dwHeadersLength, int dwFlags, int* dwContext);
      [DllImport("wininet.dll", EntryPoint = "InternetQueryDataAvailable", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
      unsafe public static extern int InternetQueryDataAvailable(int hFile, int* dwNumberOfBytesAvailable, int* dwFlags, int* dwContext);
      /// <summary>
      /// Reads at most lNumBytesToRead bytes into sBuffer and writes the count actually read
      /// through lNumberOfBytesRead. The caller owns sBuffer and must size it.
      /// </summary>
      [DllImport("wininet.dll", EntryPoint = "InternetReadFile", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
      unsafe public static extern int InternetReadFile(int hFile, System.IntPtr sBuffer, int lNumBytesToRead, int* lNumberOfBytesRead);
      [DllImport("wininet.dll", EntryPoint = "InternetCloseHandle", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
      public static extern int InternetCloseHandle(int hInet);
      [DllImport("wininet.dll", EntryPoint = "InternetQueryOptionA", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
      unsafe public static extern int InternetQueryOption(int hInternet, int lOption, void* sBuffer, int* lBufferLength);

      /// <summary>
      /// The returned unmanaged ANSI copy belongs to the caller, who must release it with
      /// Marshal.FreeHGlobal.
      /// </summary>
      public static System.IntPtr GetByteFromString(string Buf)
      {
          return System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(Buf);
      }

      /// <summary>
      /// Replaces Buf with a new managed string read from the ANSI buffer at pBuf. pBuf itself is
      /// not freed.
      /// </summary>
      public static void GetStringFromByte(ref string Buf, System.IntPtr pBuf)
      {
          Buf = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(pBuf);
      }

      public static int InternetOpenWrp(ref string sAgent, int lAccessType, ref string sProxyName, ref string sProxyBypass, int lFlags)
      {
		  int rval;
          // Each string gets its own unmanaged ANSI buffer that lives across the native call. All
          // three are freed before returning.
          System.IntPtr pAgent = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(sAgent);
          System.IntPtr pProxyName = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(sProxyName);
          System.IntPtr pProxyBypass = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(sProxyBypass);
          rval = InternetOpen(pAgent, lAccessType, pProxyName, pProxyBypass, lFlags);

          // Each ref string is read back from its buffer before FreeHGlobal releases it, because
          // the buffer cannot be read once freed.
          sAgent = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(pAgent);
          System.Runtime.InteropServices.Marshal.FreeHGlobal(pAgent);

          sProxyName = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(pProxyName);
          System.Runtime.InteropServices.Marshal.FreeHGlobal(pProxyName);
          sProxyBypass = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(pProxyBypass);
          System.Runtime.InteropServices.Marshal.FreeHGlobal(pProxyBypass);
          return rval;
      }
  } // end of modWinInet
} // end of namespace
