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
		public static void ClearRegBit(object p0) { throw new NotImplementedException(); }
		public static System.Drawing.Color GetRegColor(int p0) { throw new NotImplementedException(); }
		public static void GetRegFontAttrs(int p0, ref IAddins.IFontAttrs p1) { throw new NotImplementedException(); }
		public static string GetRegSetting(object p0) { throw new NotImplementedException(); }
		public static float GetRegSettingDbl(string p0, int p1) { throw new NotImplementedException(); }
		public static byte GetRegSettingLong(object p0, object p1) { throw new NotImplementedException(); }
		public static bool LoadSynthsForPort(string p0) { throw new NotImplementedException(); }
		public static object R_ACTIVE_RUNNING { get; set; }
		public static object R_CHKBOX_BANK_LIST { get; set; }
		public static object R_CHKBOX_Staff4_0 { get; set; }
		public static object RKeyDisableMidiInStates { get; set; }
		public static object RKeyNoMidiInWarning { get; set; }
		public static void SetRegBit(object p0) { throw new NotImplementedException(); }
		public static void SetRegBitTo(object p0, bool p1) { throw new NotImplementedException(); }
		public static void SetRegSetting(object p0, string p1) { throw new NotImplementedException(); }
		public static void SetRegSettingLong(object p0, int p1) { throw new NotImplementedException(); }
		public static bool TestRegBit(object p0) { throw new NotImplementedException(); }
	}
}
