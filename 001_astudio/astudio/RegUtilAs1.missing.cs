using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class RegUtilAs1
	{
		// Font classes of GetRegFontAttrs that have their own default size.
		public enum eFntClrFont { AsFCS_Font1 = 1, AsFCS_Font4 = 4, AsFCS_LyricsSmall = 6, AsFCS_PartName = 7, AsFCS_PageNoTitlePg = 8, AsFCS_PageSigTitlePg = 9 }

		// Creates the synths that SaveSynthProps stored for a MIDI out port (null: every port) and
		// restores the default synth. Returns true if a synth was made.
		public static bool LoadSynthsForPort(string strPortName)
		{
			bool fLoaded = false;
			RegistryKey regkeyCat = RegUtilAs.GetRegDevKey(REG_Synth);
			if (regkeyCat == null)
				return false;
			foreach (string strSynthName in regkeyCat.GetSubKeyNames())
			{
				string strPort = GetRegDevSetting(REG_Synth, strSynthName, "p");
				if (strPortName != null && strPort != strPortName)
					continue;
				int iPort = SynthMgr.PortOfName(strPort, false);
				int iClass = SynthMgr.IClassOfProgId(GetRegDevSetting(REG_Synth, strSynthName, "pid"));
				if (iPort == -1 || iClass == -1 || SynthMgr.SynthOfName(strSynthName) != -1)
					continue;
				int iSynth = SynthMgr.SynthAddInstance(iClass, strSynthName, iPort, GetRegDevSetting(REG_Synth, strSynthName, "path"));
				if (iSynth == -1)
					continue;
				string szFlags = GetRegDevSetting(REG_Synth, strSynthName, "f");
				if (!string.IsNullOrEmpty(szFlags))
					SynthMgr.SetSynthFlags(iSynth, Convert.ToInt32(szFlags));
				fLoaded = true;
			}
			regkeyCat.Close();
			if (strPortName == null)
			{
				int iSynthDefault = SynthMgr.SynthOfName(GetRegDevSetting(REG_Synth, AsK.SZ_EMPTY, AsK.SZ_EMPTY));
				if (iSynthDefault != -1)
					SynthMgr.SetDefaultSynth(iSynthDefault);
			}
			return fLoaded;
		}
	}
}
