using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class RegUtilAs
	{
		// Bits and keys that callers pass as enum members or named constants.
		public static void ClearRegBit(object iBit) { ClearRegBit(Convert.ToInt32(iBit)); }
		public static void SetRegBit(object iBit) { SetRegBit(Convert.ToInt32(iBit)); }
		public static void SetRegBitTo(object iBit, bool f) { SetRegBitTo(Convert.ToInt32(iBit), f); }
		public static bool TestRegBit(object iBit) { return TestRegBit(Convert.ToInt32(iBit)); }
		public static string GetRegSetting(object strPropName) { return GetRegSetting(Convert.ToString(strPropName)); }
		public static int GetRegSettingLong(object strPropName, object iDefault) { return GetRegSettingLong(Convert.ToString(strPropName), Convert.ToInt32(iDefault)); }
		public static void SetRegSetting(object strPropName, string strPropValue) { SetRegSetting(Convert.ToString(strPropName), strPropValue); }
		public static void SetRegSettingLong(object strPropName, int iPropValue) { SetRegSettingLong(Convert.ToString(strPropName), iPropValue); }

		public const int R_ACTIVE_RUNNING = 210;		// set once started (Core.Init), cleared at a clean exit
		public const int R_CHKBOX_BANK_LIST = 7;		// Compose viewer is the piano roll
		public const int R_CHKBOX_Staff4_0 = 121;		// Compose viewer is the tablature
		public const int RKeyDisableMidiInStates = 230;
		public const int RKeyNoMidiInWarning = 231;
	}
}
