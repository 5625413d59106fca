/*
 * Reads the operating-system version once, when the class is first used, and answers platform
 * questions from it. Type initialization computes boolean flags for NT, Vista, 7 and 8 or later,
 * and the Is... methods return those flags unchanged. StrOsVersion maps the same version to a
 * short name. GetFileVersionEntire turns a file's FileVersionInfo text into a compact one-line or
 * multi-line suffix for log entries, and returns "<not found>" when GetFileVerInfo fails.
 */
using System;
using System.Diagnostics;

using AsBase;
using AsNative;

namespace astudio
{
	public sealed partial class FileVer
	{
		static OperatingSystem m_os = System.Environment.OSVersion;

		public static bool IsWinNt()
			{
			return m_fWinNtOrLater;
			}

#pragma warning disable 0414
		/// <summary>
		/// Static field initializers run in textual order before the static constructor body, so
		/// m_os is already set here and in the constructor.
		/// </summary>
		static bool m_fWinNtOrLater = (m_os.Platform == PlatformID.Win32NT) ? true : false;
#pragma warning restore 0414

		static bool m_fWinVistaOrLater;
		static bool m_fWin7OrLater;
		static bool m_fWin8OrLater;
		static FileVer()
			{
			// Each flag requires the NT platform and compares the major version, then the minor;
			// for version 6.1 this gives Vista and Win7 true and Win8 false, and any major version
			// above 6 sets all three.
			m_fWinVistaOrLater = (m_os.Platform == PlatformID.Win32NT && m_os.Version.Major >= 6)    ? true : false;
			m_fWin7OrLater     = (m_os.Platform == PlatformID.Win32NT && (m_os.Version.Major > 6 || (m_os.Version.Major == 6 && m_os.Version.Minor >= 1)) ) ? true : false;
			m_fWin8OrLater     = (m_os.Platform == PlatformID.Win32NT && (m_os.Version.Major > 6 || (m_os.Version.Major == 6 && m_os.Version.Minor >= 2)) ) ? true : false;
			}

		public static bool IsWinVistaOrLater()		{return m_fWinVistaOrLater;}
		public static bool IsWin7OrLater()			{return m_fWin7OrLater;}
		public static bool IsWin8OrLater()			{return m_fWin8OrLater;}


		public static string StrOsVersion()
			{
			// Win9x versions are matched by exact minor number; NT versions above 6.2, such as 6.3
			// or 10.0, fall through to WinFuture.
			if (m_os.Platform == PlatformID.Win32Windows)
				{
				// It's Win9x
				if (m_os.Version.Major == 4 && m_os.Version.Minor == 0)
					{
					return "Win95";
					}

				if (m_os.Version.Major == 4 && m_os.Version.Minor == 10)
					{
					return "Win98";
					}
				
				if (m_os.Version.Major == 4 && m_os.Version.Minor == 90)
					{
					return "WinME";
					}
				
				return "Win9x";
				}

			// It's WinNT
			if (m_os.Version.Major <= 4)
				{
				// It's NT4 or older
				return "WinNT";
				}

			if (m_os.Version.Major == 5 && m_os.Version.Minor == 0)
				{
				return "Win2k";
				}

			if (m_os.Version.Major == 5 && m_os.Version.Minor == 1)
				{
				return "WinXP";
				}

			if (m_os.Version.Major == 6 && m_os.Version.Minor == 0)
				{
				return "WinVista";
				}

			if (m_os.Version.Major == 6 && m_os.Version.Minor == 1)
				{
				return "Win7";
				}

			if (m_os.Version.Major == 6 && m_os.Version.Minor == 2)
				{
				return "Win8";
				}

			return "WinFuture";
			} // End of StrOsVersion()


		public static string GetFileVersionEntire(string strFilename)
			{
			string strRet = null;
			FileVersionInfo pFileVers = null;
			strRet = null;
			if (GetFileVerInfo(strFilename, ref pFileVers))
				{
				strRet = (pFileVers.ToString() + 
						" FilePriv=" + pFileVers.FilePrivatePart +
						" ProdPriv=" + pFileVers.ProductPrivatePart);

				// Each string passed is a FileVersionInfo.ToString label followed by a blank or
				// False value, so the text left over is mostly the fields that carry data plus the
				// private part numbers appended above.
				StrUtl.FilterOut(ref strRet, "File:             ");
				StrUtl.FilterOut(ref strRet, "InternalName:     \r\n");
				StrUtl.FilterOut(ref strRet, "OriginalFilename: \r\n");
				StrUtl.FilterOut(ref strRet, "FileVersion:      \r\n");
				StrUtl.FilterOut(ref strRet, "FileDescription:  \r\n");
				StrUtl.FilterOut(ref strRet, "FileDescription:   \r\n");
				StrUtl.FilterOut(ref strRet, "Product:          \r\n");
				StrUtl.FilterOut(ref strRet, "ProductVersion:   \r\n");
				StrUtl.FilterOut(ref strRet, "Debug:            False\r\n");
				StrUtl.FilterOut(ref strRet, "Patched:          False\r\n");
				StrUtl.FilterOut(ref strRet, "PreRelease:       False\r\n");
				StrUtl.FilterOut(ref strRet, "PrivateBuild:     False\r\n");
				StrUtl.FilterOut(ref strRet, "SpecialBuild:     False\r\n");
				StrUtl.FilterOut(ref strRet, "Language:         \r\n");

				if (strRet.Length > 50)
					{
					// Extensive additional info, 
					// so we'll format this one better.
					strRet = "\r\n" + strRet;
					}
				else
					{
					// Short results lose one trailing CRLF and are wrapped in parentheses:
					// "1.0\r\n" (length 5) trims to "1.0" and becomes " (1.0)"; a result of
					// exactly two characters is not trimmed.
					int ilenT;
					ilenT = strRet.Length;
					if (ilenT > 2)
						{
						ilenT -= 2;
						if (strRet.Substring(ilenT) == "\r\n")
							{
							strRet = strRet.Substring(0, ilenT);
							}
						}
					
					strRet = " (" + strRet + ")";
					}
				}
			else
				{
				strRet = "<not found>";
				}
				
			return strRet;
			}

		} // End of class FileVer.
}
