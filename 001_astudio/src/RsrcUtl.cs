using System;
using System.Runtime.InteropServices;
using System.Resources;
using AsBase;

/*=====================================================================
  File:      AsRsrc13.cs

  Summary:   Provide access to embedded string resources and to html
			 resources embedded in Html.dll.
=====================================================================*/

namespace astudio {
	// Routines to access string resources from non-stringtables .dlls.

	// Warning CA1060 : Microsoft.Design : Because it calls LoadLibrary, RsrcUtl.cs:27 
	// in RsrcUtl.LoadLibrary(String,IntPtr,UInt32) can elevate their security privileges when 
	// running partially trusted
	public sealed class RsrcUtl {
		private const string FS_STR_HtmlDLL = "Html.dll";

		/*+++++++++++++++++++++++ Internal Methods +++++++++++++++++++++++++ AiStringRsrc */
		[DllImport(@"Kernel32.dll", CallingConvention = CallingConvention.Winapi, 
			ExactSpelling = true, 
			CharSet = CharSet.Unicode, EntryPoint = "LoadLibraryExW", SetLastError = true)]
		private static extern IntPtr LoadLibraryEx(String lpFileName, IntPtr hFile, Int32 dwFlags);

		/*+++++++++++++++++++++++++ Access Html String Table DLL +++++++++++++++++++* AiStringRsrc */
		[DllImport(@"Kernel32.dll", CallingConvention = CallingConvention.Winapi, 
			ExactSpelling = true, 
			CharSet = CharSet.Unicode, EntryPoint = "FindResourceW", SetLastError = true)]
		private static extern IntPtr FindResource(IntPtr hModule, String lpName, Int32 lpType);
		[DllImport(@"Kernel32.dll", CallingConvention = CallingConvention.Winapi, 
			ExactSpelling = true, 
			CharSet = CharSet.Unicode, EntryPoint = "FindResourceW", SetLastError = true)]
		private static extern IntPtr FindResource(IntPtr hModule, String lpName, String lpType);
		[DllImport(@"Kernel32.dll", CallingConvention = CallingConvention.Winapi, 
			ExactSpelling = true, 
			CharSet = CharSet.Unicode, EntryPoint = "SizeofResource", SetLastError = true)]
		private static extern int SizeofResource(IntPtr hModule, IntPtr hResInfo);
		[DllImport(@"Kernel32.dll", CallingConvention = CallingConvention.Winapi, 
			ExactSpelling = true, 
			CharSet = CharSet.Unicode, EntryPoint = "LoadResource", SetLastError = true)]
		private static extern IntPtr LoadResource(IntPtr hModule, IntPtr hResInfo);
		[DllImport(@"Kernel32.dll", CallingConvention = CallingConvention.Winapi, 
			ExactSpelling = true, 
			CharSet = CharSet.Unicode, EntryPoint = "FreeLibrary", SetLastError = true)]
		private static extern bool FreeLibrary(IntPtr hModule);
		[DllImport(@"Kernel32.dll", CallingConvention = CallingConvention.Winapi, 
			ExactSpelling = true, 
			CharSet = CharSet.Unicode, EntryPoint = "LockResource", SetLastError = true)]
		private static extern IntPtr LockResource(IntPtr hGlobal);

		// Replace tokens in embedded strings
		private static string StringRsrcReplace(string str, string arg, string replace) {
			int i;
			string resultString = str; // Copy initially
			// Each pass searches on from the end of the text just inserted, so a replacement that
			// contains arg is not searched again. An empty arg matches at every search position,
			// so it loops forever.
			i = str.IndexOf(arg);
			if (i >= 0) {
				// Loop until all instances of arg are replace
				do {
					resultString = resultString.Substring(0, i) + replace +
						resultString.Substring(arg.Length + i);
					i = resultString.IndexOf(arg, i + (replace ?? "").Length);
				}
				while (i >= 0);
			}
			return resultString;
		} // StringRsrcReplace

		// Constants documented on Microsoft's LoadLibraryEx() web page.
		// Looked these constants up in the Platform SDK's WinBase.h:
		/*  DontResolveDllReferences         1
		*  LoadLibraryAsDatafile            2
		*  LoadWithAlteredSearchPath        8
		*  IgnoreCodeAuthorizationLevel     0x00000010
		*  LoadLibraryAsDatafileExclusive   0x00000040
		*  LoadLibraryAsImageResource       0x00000020
		*/
		static int RT_HTML = 23; // Looked this value up in the Platform SDK's WinBase.h
		static int DontResolveDllReferences = 1;
		static int LoadLibraryAsDatafile = 2;
		static int LoadWithAlteredSearchPath = 8;
		static int IgnoreCodeAuthorizationLevel = 16;
		static int LoadLibraryAsDatafileExclusive = 64;
		static int LoadLibraryAsImageREsource = 32;
		/*+++++++++++++++++++++++++ Environment for this class ++++++++++++++++++* AiStringRsrc */
		// Cache module handle of Html.dll
		static IntPtr m_hModuleHtml = IntPtr.Zero;

		// ResourceManager object that reads resources from a .resources file
		static ResourceManager m_rsmgr = null;

		public static void Init(ResourceManager rsmgr) {
			m_rsmgr = rsmgr;
			// The DLL is found by the normal search order from its bare name. It is mapped as data
			// only, so its code never runs and only its resources are read.
			m_hModuleHtml = LoadLibraryEx(FS_STR_HtmlDLL, IntPtr.Zero,
				// DONT_RESOLVE_DLL_REFERENCES -> Deprecated
				DontResolveDllReferences + LoadLibraryAsDatafile);
			// A failed load leaves the handle zero. FindResource then fails, so IsEmbeddedHtml
			// returns false and HtmlFileContent returns "".
			if (m_hModuleHtml == System.IntPtr.Zero)
				System.Runtime.InteropServices.Marshal.GetLastWin32Error();
		} // Init ctor

		public static void Term() {
			// Release module handles. One LibHandle (DllRefCount) per LoadLibrary call,
			// so release them all.

			FreeLibrary(m_hModuleHtml);
			// IntPtr is a value type and never implements IDisposable, so d is always null.
			IDisposable d = (object)m_hModuleHtml as IDisposable;
			if (d != null) d.Dispose();
			m_hModuleHtml = IntPtr.Zero;
		} // Term dtor

		public static string StringRsrc(int idsRsrcName) {
			// Get the string from the .resources file embedded in the module
			return (String)(m_rsmgr.GetObject(Convert.ToString(idsRsrcName)));
		} // StringRsrc

		public static string StringRsrc0(int ids) {
			// The stored string uses the "%c" token for a line break, which is turned into CRLF
			// before any argument substitution.
			return StringRsrcReplace((String)(m_rsmgr.GetObject(Convert.ToString(ids)))
				, @"%c", "\r\n");
		} // StringRsrc0

		//' Replace tokens in embedded string with variable strings
		public static string StringRsrc1(int ids, string s1) {
			// Line breaks are expanded before "%1" is replaced. Because of this, a "%c" inside s1
			// stays literal, while a "%2" inside s1 is replaced in StringRsrc2 and StringRsrc3.
			return StringRsrcReplace(StringRsrcReplace((String)(m_rsmgr.
				GetObject(Convert.ToString(ids))), @"%c", "\r\n"), @"%1", s1);
		} // StringRsrc1

		public static string StringRsrc2(int ids, string s1, string s2) {
			return StringRsrcReplace(StringRsrc1(ids, s1), @"%2", s2);
		}// StringRsrc2

		public static string StringRsrc3(int ids, string s1, string s2, String s3) {
			return StringRsrcReplace(StringRsrcReplace(StringRsrc1(ids, s1), @"%2", s2), @"%3", s3);
		} // StringRsrc3

		/*++++++++++++++++++++++ Methods for .htm resource files in Html.dll +++++ AiHTMLRsrc */
		// Loading html embedded in Html.dll is faster than loading it from disk.
		// See Microsoft's: LoadLibrary, LoadLibraryEx web pages.
		public static bool IsEmbeddedHtml(string strRsrcName) {
			// Shave off any bookmark suffix (e.g. N.htm#TOPIC66)
			int i = strRsrcName.IndexOf("#");
			if (i >= 0)
				strRsrcName = StrUtl.Left(strRsrcName, i);

			// Resources are named by the base name plus ".htm" and typed as RT_HTML (23). For
			// example, "N.htm#TOPIC66" becomes the base "N.htm" and is looked up as "N.htm.htm".
			IntPtr hResInfo = FindResource(m_hModuleHtml, strRsrcName + ".htm",
				(Int32)RT_HTML);

			return hResInfo != System.IntPtr.Zero;
		} // IsEmbeddedHtml

		// Get the embedded Html.dll resource html normally associated with a .htm file
		// e.g. call RsrcUtl.HtmlFileContent("N") to fetch embedded resource N.htm from Html.dll.
		// KNOWN LIMITATION strRsrcName must be a base file name.
		// Return html content from an embedded (and translated) html file

		public static string HtmlFileContent( string strRsrcName ) {
			string strResult = "";
			int i;

			// Shave off any bookmark suffix (e.g. N.htm#TOPIC66)
			i = strRsrcName.IndexOf( "#" );
			if( i >= 0 )
				strRsrcName = StrUtl.Left( strRsrcName, i );

			IntPtr hResInfo = FindResource( m_hModuleHtml,
				strRsrcName + ".htm", (Int32)RT_HTML );

			if( hResInfo != System.IntPtr.Zero ) {
				Int32 cb = SizeofResource( m_hModuleHtml, hResInfo );
				IntPtr hRes = LoadResource( m_hModuleHtml, hResInfo );

				// LockResource returns a pointer into the mapped module, which stays valid until
				// Term frees the library. The bytes are therefore copied out at once.
				if( hRes != System.IntPtr.Zero && cb != 0 ) {
					IntPtr ptr = LockResource( hRes );
					if( ptr != System.IntPtr.Zero ) {
						byte[] rg = new byte[cb];
						System.Runtime.InteropServices.Marshal.Copy( ptr, rg, 0, cb );
						// The raw resource bytes are converted without any length prefix or
						// terminator; cb alone decides how many bytes are used.
						strResult = StrUtl.StrOfRgb( rg );
					}
				}
			}
			return strResult;
		} // HtmlFileContent
	} // RsrcUtl
}
