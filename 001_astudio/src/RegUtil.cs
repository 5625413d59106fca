using System;
using System.Windows.Forms;
using AsBase;
using Microsoft.Win32;
using System.IO;
using System.Resources;

/*=====================================================================
  File:      As_Registry.cs

  Summary:   Routines to handle the Microsoft Windows registry
=====================================================================*/

namespace astudio {
	/// <summary>
	/// Static registry and Windows folder helpers. The two folder fields are filled lazily on first
	/// use and then returned unchanged for the life of the process.
	/// </summary>
	public sealed class RegUtil {

		public static string m_strWinDir;
		public static string m_strWinSysDir;

		public static string STR_RegPathWinCurrentVersion = @"SOFTWARE\Microsoft\Windows\CurrentVersion";

		/*************************************************************************
		_________________________ Registry Related Routines ______________________
		**************************************************************************/

		// Open with read or write access as specified, optionally creating the key
		// Returns null if no key can be opened or created
		public static RegistryKey RegOpenOrCreateKey(RegistryKey regkey, string strSubkey,
			bool fWritable, bool fCreate)
		{
			RegistryKey regkeyResult = null; // New registry key

			// Any exception while opening or creating, such as access denied on a writable open,
			// is swallowed and turns into a null result.
			try {
				regkeyResult = regkey.OpenSubKey(strSubkey, fWritable);
				// A key that exists but cannot be opened with the requested access also gives null
				// here, so a create is attempted on it as well.
				if (regkeyResult == null && fCreate)
					regkeyResult = regkey.CreateSubKey(strSubkey);
			}
			catch (Exception) {
				regkeyResult = null;
			}
			return regkeyResult;
		} // RegOpenOrCreateKey

		// Caller must verify string isn't too large
		public static string RegGetPropValueString(RegistryKey regkey, string strPropName) {
			string strResult;
			// A missing value gives null from GetValue and yields an empty string; the reader
			// cannot tell a missing value from an empty one.
			object objValue = regkey.GetValue(strPropName);
			if (objValue != null) {
				strResult = objValue.ToString();
				strResult = BaseFileUtil.StripTerminator(strResult);
			}
			else
				strResult = "";
			return strResult;
		} // RegGetPropValueString

		// Read the default value of a subkey; empty if the subkey or value is missing
		private static string RegGetSubkeyDefaultString(RegistryKey regkey, string strSubkey) {
			string strResult = "";
			RegistryKey regkeySub = regkey.OpenSubKey(strSubkey, false);
			if (regkeySub != null) {
				strResult = RegGetPropValueString(regkeySub, "");
				regkeySub.Close();
			}
			return strResult;
		} // RegGetSubkeyDefaultString

		// Caller must verify string isn't too large
		public static int RegGetPropValueLong(RegistryKey regkey, string strPropName, int lDefaultValue) {
			string strResult;
			object objValue = regkey.GetValue(strPropName);
			if (objValue != null) {
				strResult = objValue.ToString();
				strResult = BaseFileUtil.StripTerminator(strResult);
			} else
				strResult = "";
			if (!String.IsNullOrEmpty(strResult)) {
				// Convert.ToInt32 throws on non-numeric text or values outside the Int32 range.
				// This method has no try block, so the exception reaches the caller.
				lDefaultValue = Convert.ToInt32(strResult);
			}
			return lDefaultValue;
		} // RegGetPropValueLong

		// Open (or optionally create) an app registry key, current user
		public static RegistryKey FRegOpenCurUserAppKey(
			string strAppKey, string strSubkey, bool fCreate, bool fReadOnly) {
			RegistryKey regkeyCUApp, regkeyCompany;
			RegistryKey regkeyResult = null;

			// Open or create HKEY_CURRENT_USER\Software
			regkeyCompany = RegOpenOrCreateKey(Registry.CurrentUser, 
				"software", !fReadOnly, true);
			// The Software key is opened with the same access as the final key. A read-only
			// request opens every level read-only, although creation is still attempted for the
			// first two levels.
			if (regkeyCompany != null) {
				// Open or create HKEY_CURRENT_USER\Software\<app key>
				regkeyCUApp = RegOpenOrCreateKey(regkeyCompany, strAppKey, !fReadOnly, true);
				if (regkeyCUApp != null) {
					// Open or create HKEY_CURRENT_USER\Software\<app key>\<subkey>
					regkeyResult = RegOpenOrCreateKey(regkeyCUApp, strSubkey, !fReadOnly, fCreate);
					// Closing the parent handles does not invalidate the child key that is
					// returned. The caller owns regkeyResult and must close it.
					regkeyCUApp.Close();
				}
				regkeyCompany.Close();
			}
			return regkeyResult;
		} // FRegOpenCurUserAppKey

		// Delete a registry setting or an entire tree rooted at a term
		public static void RegDelPropOrTree(RegistryKey regkeyParent, string strPropName) {
			try {
				// A value is tried first. A name that is both a value and a subkey therefore only
				// loses the value on this call.
				regkeyParent.DeleteValue(strPropName);
				return; // Success
			} catch (Exception) {
			}
			try {
				regkeyParent.DeleteSubKeyTree(strPropName);
			} catch (Exception) {
				// the property may not exist, so let it go.
			}
		} // RegDelPropOrTree

		public static void RegDeleteKeyTree(RegistryKey regkeyParent, string strSubkey) {
			try {
				RegistryKey regkeyChild = regkeyParent.OpenSubKey(strSubkey, true);
				if (regkeyChild != null) { // Clear the child first
					string[] sChildSubKeys = regkeyChild.GetSubKeyNames();
					// GetUpperBound(0) is -1 for an empty array, so a key with no children skips
					// the loop and is deleted directly.
					for (int i = 0; i <= sChildSubKeys.GetUpperBound(0); i++) {
						if (!String.IsNullOrEmpty(sChildSubKeys[i]))
							RegDeleteKeyTree(regkeyChild, sChildSubKeys[i]);
					}
					// DeleteSubKey fails on a key that still has children, so every child must be
					// removed first. Any failure stops the whole delete without a report.
					regkeyChild.Close();
					// Now delete the child
					regkeyParent.DeleteSubKey(strSubkey);
				}
			}
			catch (Exception) {
			}
		} // RegDeleteKeyTree

		// For Windows usage only.
		// Returns true iff progId is registered and its server file exists.
		public static bool IsProgIdInstalled(string progId, ref string strErrMsg, ref string strDllPath) {
			string PathReg;
			string name = null;
			bool result = false;
			PathReg = null;
			string xstr = null;
			try {
				strErrMsg = "";
				// Get the current version progId, if any.
				name = progId;
				// The CurVer default value redirects a version-independent ProgID to the current
				// versioned one, for example "X.Y" to "X.Y.3".
				xstr = RegGetSubkeyDefaultString(Registry.ClassesRoot, progId + @"\CurVer");
				if (!String.IsNullOrEmpty(xstr))
					name = xstr;

				// Next get the CLSID subkey and value for the object.
				PathReg = name + @"\CLSID";
				xstr = RegGetSubkeyDefaultString(Registry.ClassesRoot, PathReg);
				if (String.IsNullOrEmpty(xstr)) {
					strErrMsg += @"Registry has no entry for " + PathReg;
				}
				else {
					// Next, find the path under \HKCR\CLSID\<clsid>\InprocServer32:
					PathReg = @"CLSID\" + xstr + @"\InprocServer32";
					string strPath = RegGetSubkeyDefaultString(Registry.ClassesRoot, PathReg);
					strDllPath = strPath;
					if (String.IsNullOrEmpty(strPath)) {
						PathReg = @"CLSID\" + xstr + @"\LocalServer32";
						// Out-of-process servers register under LocalServer32 instead. That path
						// may carry command-line arguments, which would make the file-exists check
						// fail.
						strDllPath = RegGetSubkeyDefaultString(Registry.ClassesRoot, PathReg);
					}
					if (String.IsNullOrEmpty(strDllPath))
						strErrMsg += @"Registry has no entry for " + PathReg;
					else if (BaseFileUtil.FileExists(strDllPath))
						result = true;
					else
						strErrMsg += @"File not found: " + strDllPath;
				}
			}
			catch (Exception) {
			}
			return result;
		} // IsProgIdInstalled

		//--------------------------Windows Stuff----------------------------
		public static string GetWindowsSysDir() {
			string sysdir = null;
			if (String.IsNullOrEmpty(m_strWinSysDir)) {
				// 64-bit OS hack
				sysdir = System.Environment.GetEnvironmentVariable("SystemRoot") + @"\SysWow64";
				// The SysWow64 folder only exists on 64-bit Windows. Its presence decides between
				// the 32-bit system folder and Environment.SystemDirectory.
				if (!BaseFileUtil.FileExists(sysdir))
					sysdir = System.Environment.SystemDirectory;

				sysdir = BaseFileUtil.StripTerminator(sysdir);
				AddDirSep(ref sysdir);
				m_strWinSysDir = sysdir;
			}
			return m_strWinSysDir;
		} // GetWindowsSysDir() with Sep
		public static string GetWindowsDir() {
			string sysdir = null;
			if (String.IsNullOrEmpty(m_strWinDir)) {
				// If SystemRoot is unset, sysdir is null, and StripTerminator and AddDirSep then
				// receive null.
				sysdir = System.Environment.GetEnvironmentVariable("SystemRoot");
				sysdir = BaseFileUtil.StripTerminator(sysdir);
				AddDirSep(ref sysdir);
				m_strWinDir = sysdir;
			}

			return m_strWinDir;
		} // GetWindowsDir() with Sep

		// Add the final backslash to a path, validating that is okay to do so
		public static void AddDirSep(ref string strPathName) {
			// An empty string makes Substring throw here, because the start index becomes -1.
			string strSlash = strPathName.Substring(strPathName.Length - 1, 1);
			if (strSlash != "/" && strSlash != @"\") {
				// Trim runs only when a separator is added. For example, "C:\Win " becomes
				// "C:\Win\", while "C:\Win\" is returned untouched.
				strPathName = strPathName.Trim() + @"\";
			}
		} // AddDirSep

		// <summary>Set the application's installation directory</summary>
		public static void SetMyAppDir(string strPath) {
			RegistryKey regkey = null;
			try {
				string szKey = @"SOFTWARE\DalleRix\";
				regkey = Registry.LocalMachine.OpenSubKey( szKey, true );
				if( regkey != null ) {
					regkey.SetValue( "Path12", strPath );
					regkey.Close();
				}
			}
			catch( Exception ) {
			}
		} // SetMyAppDir

		public static string MyAppDir() {
			RegistryKey regkey = null;
			string strResult = "";
			try {
				string szKey = @"SOFTWARE\DalleRix\";
				regkey = Registry.LocalMachine.OpenSubKey(szKey, false);
				if (regkey != null) {
					// SetMyAppDir writes "Path12" and this reads the same value.
					strResult = RegGetPropValueString(regkey, "Path12");
					regkey.Close();
				}
			}
			catch (Exception) {
			}
			return strResult;
		} // MyAppDir

		public static bool m_fTestedWriteAccessToLocalMachine = false;
		public static bool m_fGotWriteAccessToLocalMachine = false;

		public static bool GotWriteAccessToLocalMachine() {
			if (!m_fTestedWriteAccessToLocalMachine) {
				// On Vista and later the probe is skipped and the result stays false. The tested
				// flag is still set, so the answer is cached either way.
				if (!FileVer.IsWinVistaOrLater()) {
					string szSubkey = @"software\classes\" + AsK.G_STR_APP_KEY_LM;
					RegistryKey regkeyOld = RegOpenOrCreateKey(Registry.LocalMachine, szSubkey, false, false);
					bool fExisted = (regkeyOld != null);
					if (regkeyOld != null)
						regkeyOld.Close();
					RegistryKey regkeyAs = RegOpenOrCreateKey(Registry.LocalMachine, 
						szSubkey, true, true);
					if (regkeyAs != null) {
						m_fGotWriteAccessToLocalMachine = true;
						regkeyAs.Close();
						// Delete the subkey used for the write-access test
						try {
							if (!fExisted)
								Registry.LocalMachine.DeleteSubKey(szSubkey);
						}
						catch (Exception) {
						}
					}
				}
				m_fTestedWriteAccessToLocalMachine = true;
			}
			return m_fGotWriteAccessToLocalMachine;
		} // GotWriteAccessToLocalMachine

		// Open or create subkeys in HKLM\software\<app key>\..., readonly or not
		public static bool FRegOpenLocalMachineAppKey(string strAppKey,
			string strSubkey, ref RegistryKey regkeyResult, bool fCreate, bool fReadOnly) {

			RegistryKey regkey = RegOpenOrCreateKey(Registry.LocalMachine,
				@"software\" + strAppKey + @"\" + strSubkey, !fReadOnly, fCreate );
			regkeyResult = regkey;
			return (regkey != null);
		} // FRegOpenLocalMachineAppKey

		//--------------------------Version Stuff-----------------------------

		public static String VerString(int major, int minor, int Revision) {
			string res = major + "."; // Build VerString
			// Minor and revision are zero-padded to two digits. For example, (3, 5, 12) gives
			// "3.05.12". A negative value is also padded, so -1 gives "0-1".
			if (minor <= 9)
				res += "0";
			res += minor + ".";
			if (Revision <= 9)
				res += "0";
			return res + Revision;
		} // VerString

		private static String GetWindowsDirX(int i) {
			String sysdir = null;
			if (i == 0)
				sysdir = System.Environment.GetEnvironmentVariable("SystemRoot");
			else if (i == 1) {
				// 64-bit OS hack
				sysdir = System.Environment.GetEnvironmentVariable("SystemRoot") + @"\SysWow64";
				if (!BaseFileUtil.FileExists(sysdir))
					sysdir = System.Environment.SystemDirectory;
			}
			else sysdir = "";

			sysdir = BaseFileUtil.StripTerminator(sysdir);

			AddDirSep(ref sysdir);
			return sysdir;
		} // GetWindowsDir() with Sep
		
	} // RegUtil
	
} // albedex
