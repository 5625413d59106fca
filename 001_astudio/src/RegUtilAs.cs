using System;
using System.Windows.Forms;
using AsBase;
using addUtil;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Resources;
using System.IO;
// Ideal xx to have one registry utility, to avoid multiple
// registry references with conflicting versions.
namespace astudio {
	/// <summary>
	/// Cached HKCU settings key plus 256 on/off option flags packed into eight Int32 words. The
	/// words are persisted as settings "f1".."f8".
	/// </summary>
	public sealed partial class RegUtilAs {
		public static string G_STR_SETTINGS = "Settings";

		public static string SZ_DefaultIcon = "DefaultIcon";
		public static string SZ_Shell = "shell";
		public static string SZ_Play = "Play";
		public static string SZ_Open = "open";
		public static string SZ_Command = "command";
		public static string SZ_oemId = "oemId";
		public static string SZ_oemSplash = "oemSplash";
		public static string SZ_oemSplImg = "oemSplImg";

		public static void EnsureCuSettingsKeyIsOpened() {
			if (m_regkeySettings == null)
				m_regkeySettings = RegUtil.FRegOpenCurUserAppKey(AsK.G_STR_APP_KEY_CU,
					G_STR_SETTINGS, true, false);
		} // EnsureCuSettingsKeyIsOpened


		/*************************************************************************
		_______________________ App settings from Registry _______________________
		**************************************************************************/
		public static void ReadRegBitsFromRegistry() {
			// Registry settings stored in Int32 buckets, not as strings.
			int i = 0;
			int ix;
			string strValue;
			int lValue = 0; int lResult;
			do {
				// Word i is stored under the 1-based name "f" + (i + 1), so m_rglRegBits[0] is
				// "f1" and m_rglRegBits[7] is "f8".
				ix = i + 1;
				strValue = GetRegSetting("f" + Convert.ToString(ix));
				// Missing or non-numeric text resets the word to 0 rather than keeping its
				// previous value.
				if (!String.IsNullOrEmpty(strValue) && Conv.ToInt32(strValue, ref lValue))
					lResult = (int)lValue;
				else
					lResult = 0;
				m_rglRegBits[i] = lResult;
				i = ix;
			} while (i <= 7);

			if (FileVer.IsWinNt()) { // 0x40000000
				// Bit 30 of word 0 is tested directly. SetRegBitTo1 is called with 25, and since 1
				// << 25 masks only the low 5 bits, that sets bit 25 rather than bit 30.
				if ((byte)(m_rglRegBits[0] >> 30 & 1) == 0)
					SetRegBitTo1(25, true, true);
			}
			if (FileVer.IsWinVistaOrLater()) {
				// 0x80 in F5
				if ((byte)(m_rglRegBits[4] >> 7 & 1) == 0) {
					// For iBit 62 the word is 1 (62 >> 5) and the mask is 1 << 30. For iBit 135
					// the word is 4 and the mask is 1 << 7, which is the bit tested in word 4 just
					// above.
					SetRegBitTo1(62, true, true);
					SetRegBitTo1(135, true, true);
				}
			}

		} // ReadRegBitsFromRegistry

		static int[] m_rglRegBits = new int[8]; // initialized to 0

		public static void ReleaseCachedKeys() {
			if (m_regkeyDevSettings != null) {
				m_regkeyDevSettings.Close();
				m_regkeyDevSettings = null;
			}
			if (m_regkeySettings != null) {
				m_regkeySettings.Close();
				// RegistryKey.Close already disposes the key, so this second Dispose has nothing
				// left to release.
				IDisposable d= m_regkeySettings as IDisposable;
				if (d != null)
					d.Dispose();
				m_regkeySettings = null;
			}
		} // ReleaseCachedKeys

		public static string GetRegSetting(string strPropName) {
			// Assure that the registry tree is open
			if (m_regkeySettings == null)
				m_regkeySettings =
					RegUtil.FRegOpenCurUserAppKey(AsK.G_STR_APP_KEY_CU, G_STR_SETTINGS, true, false);

			if (m_regkeySettings != null) {
				string strResult = RegUtil.RegGetPropValueString(m_regkeySettings, strPropName);
				if (!String.IsNullOrEmpty(strResult))
					return strResult;
			}
			return "";
		} // GetRegSetting

		//  An empty value deletes the setting. If the cached key was deleted,
		//  it is reopened and the write is retried once.
		public static void SetRegSetting(string strPropName, string strPropValue) {
			IOException ioe = null;
			// The loop runs at most twice. A second pass happens only after an IOException whose
			// HRESULT equals 1018, once the stale cached key has been dropped.
			bool fNeedNewKey = true;
			int i = 0;
			while (fNeedNewKey) {
				i++;
				if (i > 2)
					break;

				fNeedNewKey = false;

				try {
					EnsureCuSettingsKeyIsOpened();
					if (m_regkeySettings != null) {
						if (String.IsNullOrEmpty(strPropValue)) {
							RegUtil.RegDelPropOrTree(m_regkeySettings, strPropName);
						}
						else {
							m_regkeySettings.SetValue(strPropName, strPropValue);
						}
					}
				}
				catch (IOException ex) {
					ioe = ex;
					// Any other IOException leaves fNeedNewKey false, so the loop ends and the
					// write is lost without a report.
					if (ioe.HResult == 1018) { // ERROR_KEY_DELETED
						ReleaseCachedKeys();
						fNeedNewKey = true;
					}
					continue;
				}
				catch (Exception) {
				}
			} // while fNeedNewKey
		}  // SetRegSetting

		public static void SetRegSettingLong(string strPropName, int iPropValue) {
			SetRegSetting(strPropName, Convert.ToString(iPropValue));
		} // SetRegSettingLong

		public static void SetRegSettingDbl(string strPropName, double dPropValue) {
			SetRegSetting(strPropName, Convert.ToString(dPropValue));
		} // SetRegSettingDbl

		public static void SetRegSettingBool(string strPropName, bool fPropValue) {
			SetRegSetting(strPropName, Convert.ToString(fPropValue));
		} // SetRegSettingBool

		public static int GetRegSettingLong(string strPropName, int iDefault) {
			string strResult = GetRegSetting(strPropName);
			int iResult = 0;
			if (!String.IsNullOrEmpty(strResult) && Conv.ToInt32(strResult, ref iResult))
				return iResult;
			return iDefault;
		} // GetRegSettingLong

		public static double GetRegSettingDbl(string strPropName, double valDefault) {
			string strResult = GetRegSetting(strPropName);
			Double dResult = 0;
			if (!String.IsNullOrEmpty(strResult) && Conv.ToDouble(strResult, ref dResult))
				return dResult;
			return valDefault;
		} // GetRegSettingDbl

		// Get a subkey from the Settings level of the tree
		public static RegistryKey GetRegSettingSubkey(string strSubkeyName, bool fCreate, bool fReadOnly) {
			// This does not open the Settings key itself. It returns null until another call has
			// opened it.
			if (m_regkeySettings != null)
				return RegUtil.RegOpenOrCreateKey(m_regkeySettings, strSubkeyName,
					!fReadOnly, fCreate);
			return null;
		} // GetRegSettingSubkey

		// Sets the value of a bit (the registry settings hold 256 bits
		// of TRUE/FALSE controls)
		public static void SetRegBit(int iBit) {
			SetRegBitTo1(iBit, true, true);
		} // SetRegBit

		// Sets the value of a bit false (the registry settings hold 256 bits
		// of TRUE/FALSE controls)
		public static void ClearRegBit(int iBit) {
			SetRegBitTo1(iBit, false, true);
		}
		public static bool TestRegBit(int iBit) {
			int ix, iy;
			unchecked {
				// The word index is iBit / 32. C# masks the shift count of 1 << iBit to 5 bits, so
				// the bit within the word is iBit % 32. Any iBit outside 0..255 indexes past the
				// array and throws.
				ix = (Int32)iBit >> 5;
				iy = (int)(UInt32)(1 << iBit);
			}
			return ((UInt32)(m_rglRegBits[ix]) & (uint)iy) != 0;
		} // TestRegBit

		public static void ToggleRegBit(int iBit) {
			int ix, iy;
			unchecked {
				ix = (int)((UInt32)iBit >> 5);
				iy = (int)(UInt32)(1 << iBit);
			}
			bool fPrevious = (int)(UInt32)(m_rglRegBits[ix] & iy) != 0;
			SetRegBitTo1(iBit, !fPrevious, true);
		} // ToggleRegBit

		public static void SetRegBitTo( int iBit, bool f ) {
			SetRegBitTo1( iBit, f, true  );
		} // SetRegBitTo


		public static void SetRegBitTo1(int iBit, bool f, bool fUpdateRegistry) {
			int ix, iy;
			unchecked {
				ix = (int)((UInt32)iBit >> 5);
				iy = 1 << iBit;
			}
			int lPrevious = m_rglRegBits[ix];
			if (f) {
				int il = m_rglRegBits[ix] | iy;
				m_rglRegBits[ix] = il;
			}
			else {
				int il = m_rglRegBits[ix] & ~iy;
				m_rglRegBits[ix] = il;
			}

			// If the word was changed, save it to the user registry
			if (fUpdateRegistry && m_rglRegBits[ix] != lPrevious) {
				int lWord = m_rglRegBits[ix];
				SetRegSetting("f" + Convert.ToString(ix + 1), Convert.ToString(lWord));
			}
		} // SetRegBitTo1

		private static RegistryKey m_regkeySettings = null; // \HKCU\Settings, May 00
		private static RegistryKey m_regkeyDevSettings = null; // \HKCU\Settings\dev, May 00

		// Get the registry key for dev settings
		public static RegistryKey RegkeyDevSettings() {
			return m_regkeyDevSettings;
		} // RegkeyDevSettings

		// Return useful regkey, or null if none
		public static RegistryKey GetRegDevKey(int iCatagory) {
			// Assure that the registry tree is open
			if (m_regkeyDevSettings == null)
				m_regkeyDevSettings = m_regkeySettings != null ?
					RegUtil.RegOpenOrCreateKey(m_regkeySettings, "dev",
					true, false) : null;

			if (m_regkeyDevSettings != null)
				return RegUtil.RegOpenOrCreateKey(m_regkeyDevSettings, Convert.ToString(iCatagory), true, true);
			return null;
		} // GetRegDevKey

		// Open or create the settings\dev subkey if it isn't open yet
		public static void EnsureSettingsDevIsOpened() {
			if (m_regkeyDevSettings == null)
				m_regkeyDevSettings = m_regkeySettings != null ?
					RegUtil.RegOpenOrCreateKey(m_regkeySettings, "dev",
					true, true) : null;
		} //EnsureSettingsDevIsOpened
	} // RegUtilAs
}
