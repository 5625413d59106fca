/*
 * Stores the application's preferences and device setup in the Windows registry and reads them
 * back. Display colors live in the ten-slot static array m_rgRgb: LoadRegColors fills it from
 * defaults and then from registry values, SetRegColors writes it back, and slot 9 also sets the UI
 * frame's grey defaults. Font attributes are kept per font class as five values whose names
 * combine a shared prefix, a letter and the class number. Device settings go through
 * SetRegDevSetting and GetRegDevSetting into numbered category subkeys.
 * SaveDeviceSettingsToRegistry and LoadDeviceSettingsFromRegistry walk the wave, MIDI-in, MIDI-out
 * and synth managers through those two methods. Other methods check or set the .mid file
 * association.
 */
using System;
using System.Drawing;
using System.IO;
using System.Drawing.Printing;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace astudio
{
// Contents:
// Miscellaneous supporting functions.

public sealed partial class RegUtilAs1
{
	static public void DeleteRegSettings()
	{
		// Cached keys are released before the settings tree is deleted, so no open handle stays on
		// the keys being removed.
		RegUtilAs.ReleaseCachedKeys();
		RegistryKey regkey;
		regkey = RegUtil.FRegOpenCurUserAppKey(AsK.G_STR_APP_KEY_CU, "", false, false);
		if ((regkey != null))
		{
			// Only the settings value or subtree under the current-user application key is
			// removed; the application key itself stays.
			RegUtil.RegDelPropOrTree(regkey, RegUtilAs.G_STR_SETTINGS);
			regkey.Close();
            regkey.Dispose();
		}
		// Reloads the in-memory registry bits after the delete, so they match the registry, which
		// now has no settings.
		RegUtilAs.ReadRegBitsFromRegistry();
		SkMgr.Set(5, 38);
	}
	
	static public RegistryKey RegOpenClasses()
	{
		// On Vista and later the per-user classes key under HKEY_CURRENT_USER is used instead of
		// the machine-wide HKEY_CLASSES_ROOT.
		if (FileVer.IsWinVistaOrLater())
		{
			return RegUtil.RegOpenOrCreateKey(Registry.CurrentUser, "software\\classes", false, false);
		}
		else
		{
			return Registry.ClassesRoot;
		}
	}

	
	static public bool IsAnvilDefaultMediaPlayer()
	{
		bool IsAnvilDefaultMediaPlayerRet = false;
		RegistryKey regkeyMid;
        // On Vista and later Explorer's per-user choice decides the .mid handler, so the Progid
        // under FileExts\.mid\UserChoice is compared case-insensitively. A missing key or value
        // leaves the result false.
        if (FileVer.IsWinVistaOrLater())
        {
            regkeyMid = RegUtil.RegOpenOrCreateKey(Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.mid", false, false);
            if (regkeyMid != null)
            {
                var regUserChoice = RegUtil.RegOpenOrCreateKey(regkeyMid, "UserChoice", false, false);
                if (regUserChoice != null)
                {
                    IsAnvilDefaultMediaPlayerRet = (string.Compare(RegUtil.RegGetPropValueString(regUserChoice, "Progid"), SZ_AnvilMidFile, true) == 0);
                    regUserChoice.Close();
                }
                regkeyMid.Close();
            }
        }
        else
        {
            RegistryKey regkey;
            if (FileVer.IsWinVistaOrLater())
            {
                regkey = RegUtil.RegOpenOrCreateKey(Registry.CurrentUser, "software\\classes", false, false);
            }
            else
            {
                regkey = Registry.ClassesRoot;
            }
            if (regkey != null)
            {
                regkeyMid = RegUtil.RegOpenOrCreateKey(regkey, SZ_DotMid, false, false);
                if ((regkeyMid != null))
                {
                    // On older systems the association is the default (unnamed) value of the .mid
                    // class key; an empty value counts as not associated.
                    string szValue = RegUtil.RegGetPropValueString(regkeyMid, "");
                    if (szValue != "")
                    {
                        IsAnvilDefaultMediaPlayerRet = (string.Compare(szValue, SZ_AnvilMidFile, true) == 0);
                    }
                    regkeyMid.Close();
                }
                regkey.Close();
            }
        }
		return IsAnvilDefaultMediaPlayerRet;
		
	}

	static public void SetAnvilDefaultMediaPlayer()
	{
		// On Vista and later the native sound host is asked to register the default player through
		// a property, instead of the registry being written here.
		if (FileVer.IsWinVistaOrLater())
		{
            ((AsNative.IHostSound)g.HSnd).SetPropInt(AsNative.HSND_PROP.HSND_PROP_SET_AS_DEFAULT_MPLAYER, 1);
    	}
		else
		{
			RegistryKey keyRoot;
			RegistryKey regkey;
			if (FileVer.IsWinVistaOrLater())
			{
				keyRoot = RegUtil.RegOpenOrCreateKey(Registry.CurrentUser, "software\\classes", false, false);
			}
			else
			{
				keyRoot = Registry.ClassesRoot;
			}
			if ((keyRoot != null))
			{
				// Opens the .mid class key, creating it if needed, and sets its default value to
				// the application's ProgID.
				regkey = RegUtil.RegOpenOrCreateKey(keyRoot, SZ_DotMid, true, true);
				if ((regkey != null))
				{
					regkey.SetValue("", SZ_AnvilMidFile);
					regkey.Close();
				}
				keyRoot.Close();
			}
		}
	}
	
	static public RegistryKey RegKeyCurUserDotMid()
	{
		// Returns an open key that the caller must close.
		return RegUtil.RegOpenOrCreateKey(Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.mid", true, true);
	}

    static public void LoadRegColors()
	{
		// Slots 0 to 8 get their defaults by direct assignment. Slot 9 goes through SetRegColor so
		// the UI frame's derived grey defaults are recomputed too.
		m_rgRgb[0] = DEFAULT_ICLR_SignalFg;
		m_rgRgb[1] = DEFAULT_ICLR_SignalBg;
		m_rgRgb[2] = DEFAULT_ICLR_StaffBg;
		m_rgRgb[3] = DEFAULT_ICLR_PRollNote;
		m_rgRgb[4] = DEFAULT_ICLR_SignalText;
		m_rgRgb[5] = DEFAULT_ICLR_CtrlFg;
		m_rgRgb[6] = DEFAULT_ICLR_CtrlBg;
		m_rgRgb[7] = DEFAULT_ICLR_ActiveTrkBg;
		m_rgRgb[8] = DEFAULT_ICLR_InactiveTrkBg;
		SetRegColor(9, DEFAULT_ICLR_AsBg);
		
		int cClrSaved, Ibackclr, lng1;
		// A missing count reads as 0, so no stored colors are applied. Counts above 10 are capped
		// to the array size.
		cClrSaved = RegUtilAs.GetRegSettingLong(SZ_ColorCnt, 0);
		if (cClrSaved > 10)
		{
			cClrSaved = 10;
		}
		lng1 = 0;
		if (((lng1 < cClrSaved)))
		{
			do 
			{
				// Reads values named Clr0, Clr1, and so on. For a count of 3, Clr0 to Clr2 are
				// read and slots 3 to 9 keep their defaults. A value of -1 means the entry is
				// absent, and the default is kept.
				Ibackclr = RegUtilAs.GetRegSettingLong(SZ_Clr + System.Convert.ToString(lng1).Trim(), -1);
				if (Ibackclr != -1)
				{
					SetRegColor(lng1, Ibackclr);
				}
				lng1 = (lng1 + 1);
			}
			while (lng1 < cClrSaved);
		}
    }
	
	static public void SetRegColors()
	{
		// Colors are saved only when at least one of slots 0 to 4 differs from its default and
		// foreground and background (slots 0 and 1) differ. Otherwise the count and all ten Clr
		// values are overwritten with the empty string, which the loader reads as no saved colors.
		if (!((m_rgRgb[0] != DEFAULT_ICLR_SignalFg || m_rgRgb[1] != DEFAULT_ICLR_SignalBg || m_rgRgb[4] != DEFAULT_ICLR_SignalText || m_rgRgb[3] != DEFAULT_ICLR_PRollNote || m_rgRgb[2] != DEFAULT_ICLR_StaffBg) && m_rgRgb[0] != m_rgRgb[1]))
		{
			RegUtilAs.SetRegSetting(SZ_ColorCnt, AsK.SZ_EMPTY);
			int ICLR;
			ICLR = 0;
			do 
			{
				RegUtilAs.SetRegSetting(SZ_Clr + System.Convert.ToString(ICLR).Trim(), AsK.SZ_EMPTY);
				ICLR = (ICLR + 1);
			}
			while (ICLR <= 9);
		}
		else
		{
			// When saving, the count is always 10 and every slot is written, including slots 5 to
			// 9.
			RegUtilAs.SetRegSettingLong(SZ_ColorCnt, 10);
			int ICLR;
			ICLR = 0;
			do 
			{
				RegUtilAs.SetRegSettingLong(SZ_Clr + System.Convert.ToString(ICLR).Trim(), m_rgRgb[ICLR]);
				ICLR = (ICLR + 1);
			}
			while (ICLR <= 9);
		}
	}
	
	static public Color GetRegColor(int iClr)
	{
        // Accepts the same indices as GetRegColorRgb, including the negative ones that give
        // derived greys.
        return ColorTranslator.FromWin32(GetRegColorRgb(iClr));
    }
	
	static public int GetRegColorRgb(int iClr)
	{
		// A negative index does not read the array. It returns a grey derived from the lowest byte
		// of the background color in slot 9, which is the red channel in Win32 RGB layout. Index
		// -2 gives the lighter table (192, 255, 224 or 192) and any other negative index gives the
		// darker one (160, 160, 64 or 160).
		if (iClr < 0)
		{
            int rd;
            int b = (m_rgRgb[9] & 0xff);
			if ((b > 224))
			{
				rd = ((iClr != -2) ? 160 : 192);
			}
			else if ((b > 192))
			{
				rd = ((iClr != -2) ? 160 : 255);
			}
			else if ((b >= 128))
			{
				rd = ((iClr != -2) ? 64 : 224);
			}
			else
			{
				rd = ((iClr != -2) ? 160 : 192);
            }
            // Packs the level into all three color bytes. For rd = 160: (160 | -256) is
            // 0xFFFFFFA0, and after two shift-and-OR steps the result is 0xFFA0A0A0, grey 160 in
            // each channel. The top byte is ignored by FromWin32.
            return (int)unchecked(((unchecked((int)(rd | -256)) << 8) | rd) << 8) | rd;
		}
		else
		{
			// Non-negative indices must be 0 to 9; there is no range check before the array
			// access.
			return m_rgRgb[iClr];
		}
	}
	
	static public void SetRegColor(int iClr, Color color)
	{
		SetRegColor(iClr, ColorTranslator.ToWin32(color));
	}
	
	static public void SetRegColor(int iClr, int rgbColor)
    {
        // Slot 9 is the background. Changing it recomputes the two derived greys with the same
        // thresholds as GetRegColorRgb, so the frame defaults match what the negative indices
        // return.
        m_rgRgb[iClr] = rgbColor;
        if (iClr == 9)
        {
            int clr, clrm;
            int bt;
            bt = (m_rgRgb[9] & 0xff);
            if ((bt > 224))
            {
                bt = 160;
            }
            else if ((bt > 192))
            {
                bt = 160;
            }
            else
            {
                bt = ((bt >= 128) ? 64 : 160);
            }
            // clrm matches GetRegColorRgb for negative indices other than -2. For example, a
            // background low byte of 200 falls in the 193–224 band and gives 160.
            clrm = (int)unchecked(((unchecked((int)(bt | -256)) << 8) | bt) << 8) | bt;

            bt = (m_rgRgb[9] & 0xff);
            if ((bt > 224))
            {
                bt = 192;
            }
            else if ((bt > 192))
            {
                bt = 255;
            }
            else
            {
                bt = (
                    (bt >= 128) ? 224 : 192);
            }
            // clr matches GetRegColorRgb(-2). A low byte of 200 gives 255 here, so the frame gets
            // white and grey 160.
            clr = (int)unchecked(((unchecked((int)(bt | -256)) << 8) | bt) << 8) | bt;

            asUiCtrls.UiFrame.SetDefaultColors(ColorTranslator.FromWin32(clr), ColorTranslator.FromWin32(clrm));
        }
    }

    static public void GetRegFontAttrs(int iFontClass, ref IAddins.IFontAttrs fa, float zoom)
    {
        // Example: Font1 with no stored size and zoom 1.5 ends with fa.Size = 16 × 1.5 = 24.
        float nSize = 12;         // default size for normal fonts
        FontStyle style = FontStyle.Regular;
        if (fa == null)
        {
            fa = new AsBase.FontAttrs();
        }
        string szName = null;
        byte btCharSet = 1;
        if (iFontClass == (int)eFntClrFont.AsFCS_Font1)
        {
            nSize = 16;
        }
        else if (iFontClass == (int)eFntClrFont.AsFCS_Font4)
        {
            nSize = (float)8.25;
        }
        else if (iFontClass == (int)eFntClrFont.AsFCS_LyricsSmall)
        {
            nSize = (float)8.25;
        }
        else if (iFontClass == (int)eFntClrFont.AsFCS_PartName)
        {
            nSize = (float)8.25;
        }
        else if (iFontClass == (int)eFntClrFont.AsFCS_PageNoTitlePg || iFontClass == (int)eFntClrFont.AsFCS_PageSigTitlePg)
        {
            // The two title-page page-number classes default to size 5, and the signature one also
            // defaults to italic.
            nSize = (float)5;
            if (iFontClass == (int)eFntClrFont.AsFCS_PageSigTitlePg)
                style = FontStyle.Italic;
        }
        string szClass = System.Convert.ToString(iFontClass).Trim();
        string szName2 = RegUtilAs.GetRegSetting(AsK.SZ_SheetFont + "N" + szClass);
        if ((!String.IsNullOrEmpty(szName2)))
        {
            szName = szName2;
        }
        // With no stored name, Name stays null.
        fa.Name = szName;
        string szSize = RegUtilAs.GetRegSetting(AsK.SZ_SheetFont + "S" + szClass);
        if ((!String.IsNullOrEmpty(szSize)))
        {
            // A stored size replaces the class default before zoom is applied, so the zoom scales
            // stored sizes too.
            nSize = (float)System.Convert.ToDouble(szSize);
        }
        fa.Size = nSize * zoom;
        string szb = RegUtilAs.GetRegSetting(AsK.SZ_SheetFont + "B" + szClass);
        // The style is assigned, not combined: if both the bold and italic flags are true, Italic
        // is checked last and is the style used. A bold flag also replaces the italic default of
        // the signature class.
        if ((!String.IsNullOrEmpty(szb) && AsBase.Conv.ToBool(szb)))
        {
            style = FontStyle.Bold;
        }
        string szi = RegUtilAs.GetRegSetting(AsK.SZ_SheetFont + "I" + szClass);
        if ((!String.IsNullOrEmpty(szi) && AsBase.Conv.ToBool(szi)))
        {
            style = FontStyle.Italic;
        }
        fa.Style = style;
        string szCS = RegUtilAs.GetRegSetting(AsK.SZ_SheetFont + "C" + szClass);
        if ((!String.IsNullOrEmpty(szCS)))
        {
            // The default character set is 1 unless a value is stored.
            btCharSet = (byte)System.Convert.ToInt16(szCS);
        }
        fa.CharSet = btCharSet;
    }

    static public void GetRegFontAttrs(int iFontClass, ref IAddins.IFontAttrs fa)
    {
        // Same as the three-argument overload with zoom 1, so the stored or default size is
        // returned unscaled.
        GetRegFontAttrs(iFontClass, ref fa, 1F);
    }

    static public void SetRegFontAttrs(int iFontClass,  IAddins.IFontAttrs fa)
	{
        string szClass = System.Convert.ToString(iFontClass).Trim();
        RegUtilAs.SetRegSetting(AsK.SZ_SheetFont + "N" + szClass, fa.Name);
        RegUtilAs.SetRegSettingDbl(AsK.SZ_SheetFont + "S" + szClass, fa.Size);
        // Style is compared by equality, so only a style of exactly Bold or exactly Italic sets
        // its flag; any other combination saves both flags false.
        byte yes = (byte)((fa.Style == FontStyle.Bold) ? 1 : 0);
        RegUtilAs.SetRegSettingBool(AsK.SZ_SheetFont + "B" + szClass, (yes != 0));
        yes = (byte)((fa.Style == FontStyle.Italic) ? 1 : 0);
        RegUtilAs.SetRegSettingBool(AsK.SZ_SheetFont + "I" + szClass, (yes != 0));
        RegUtilAs.SetRegSettingLong(AsK.SZ_SheetFont + "C" + szClass, (int)fa.CharSet);
        // The small lyrics font is also pushed to the song manager right away, besides being
        // stored.
        if (iFontClass == (int)eFntClrFont.AsFCS_LyricsSmall)
        {
            SeqMgr.SetSongLyricsFont(fa, true);
        }
    }
    static public void SaveDeviceSettingsToRegistry()
    {
        int iSynth;
        AsNative.IVstEffect pVstEffect;
        int iPort;
        string strSynthName;
        string szFxPropFile;
        byte[] rgbyProps = null;
        LogUtil1.LogEntryCoded(139, 39812);

        string strNone = PageMgr.g_szNone;
        // Each default device is written as the category's default value (empty device name), and
        // the none sentinel is stored when no device is selected.
        if (Wvm.WaveDevIdIn() != -1)
            strNone = Wvm.WaveNameOrKeyIn();
        string strNone2;
        strNone2 = "";
        SetRegDevSetting(REG_WaveIn, "", strNone2, strNone);
        strNone = PageMgr.g_szNone;
        if (Wvm.WaveDevIdOut() != -1)
            strNone = Wvm.WaveNameOrKeyOut();
        strNone2 = "";
        SetRegDevSetting(REG_WaveOut, "", strNone2, strNone);

        strNone = PageMgr.g_szNone;
        // The default MIDI input is stored only when no add-in MIDI manager handler is installed.
        // The per-device flags below are written either way.
        if (null == AddinMgr.g_handlerMidiMgr)
        {
            int id = SynthMgr.GetDefaultMidiDevIdIn();
            if (id != -1)
                strNone = SynthMgr.MidiNameIn(id);
            strNone2 = "";
            SetRegDevSetting(REG_MidiIn, "", strNone2, strNone);
        }

        for (var i = 0; i < SynthMgr.MidiInDeviceCount(); i++)
        {
            string strDevName = SynthMgr.MidiNameIn(i);
            // The latency-adjust bit is always added to the stored flags. LoadMidiInDevProps uses
            // that bit to tell a stored entry from one that has no saved flags.
            SetRegDevSetting(REG_MidiIn, strDevName, "f", System.Convert.ToString((int)SynthMgr.GetDevInFlags(i) | (int)AsNative.DEVINFLG.DEVINFLG_DoAdjustForLatency));
        }
        strNone = SynthMgr.PortName(SynthMgr.PortOfSynth(SynthMgr.GetDefaultSynth()));
        strNone2 = "";
        SetRegDevSetting(REG_MidiOut, "", strNone2, strNone);

        for (var i = 0; i < SynthMgr.PortCount(); i++)
        {
            SaveMidiOutPortProps(i);
        }
        strNone = SynthMgr.GetSynthName(SynthMgr.GetDefaultSynth());
        strNone2 = "";
        SetRegDevSetting(REG_Synth, "", strNone2, strNone);

        for (iSynth = 0; iSynth < SynthMgr.SynthCount(); iSynth++)
        {
            iPort = SynthMgr.PortOfSynth(iSynth);
            pVstEffect = DXUtil.VstOfISynth(iSynth);
            // Skips synths that have no VST object and whose port has a device bus channel, and
            // any VST that is an effect. Only the remaining synths get properties saved.
            if ((pVstEffect == null && -1 != SynthMgr.DevBusChanOfPort(iPort)) ||
                (pVstEffect != null && DXUtil.IsVstiFX(pVstEffect)))
                continue;

            SaveSynthProps(iSynth);

            // The VST state is written only when saving returns 0 and yields bytes. The bytes go
            // to "<synth name>.afx" in the application data folder, and that path is stored as the
            // synth's "props" value only if the file is created.
            if ((pVstEffect != null && DXUtil.VstSaveProps(pVstEffect, ref rgbyProps) == 0 &&
                  rgbyProps != null && rgbyProps.Length > 0))
            {
                strSynthName = SynthMgr.GetSynthName(iSynth);
                string szFlName = strSynthName + ".afx";
                szFxPropFile = ShellUtil.GetAppDataPath(szFlName);
                if (DXUtil.CreateFxPropFile(szFxPropFile, rgbyProps))
                {
                    SetRegDevSetting(REG_Synth, strSynthName, "props", szFxPropFile);
                }
            }
        }
    }

        /// <summary>
        /// Restores devices in this order: wave in, wave out, MIDI in, then MIDI-out ports and
        /// synths. The result is true if any device setting was found or applied.
        /// </summary>
        static public bool LoadDeviceSettingsFromRegistry()
    {
        int id;
        bool bool1;
        string strDevName;
        int iPort;
        string strDefaultPortName = null;
        bool1 = false;
        LogUtil1.LogEntryCoded(69);
        string strNone, strNone2;
        strNone = "";
        // Empty device and property names read the category's default value, chosen by driver mode
        // the same way SetRegDevSetting chose it when writing.
        string szAudioOut = GetRegDevSetting(REG_WaveIn, strNone, strNone);
        LogUtil1.LogEntryCoded(69, REG_WaveIn, szAudioOut);
        // Looks the device up by its stored key only on Vista and later, with no ASIO playback and
        // not in a change into the modal wave state. Otherwise it resolves the stored string by
        // device name.
        if (FileVer.IsWinVistaOrLater() && Wvm.g_PlayAsio == null && (!(AudSubsys.IsInTransition() && AudSubsys.StateChangingTo() == AudSubsys.ResidentStates.WAVE_MODAL)))
        {
            var id_local = Wvm.WaveDevIdOfKey(true, szAudioOut);
            if (id_local != -1)
            {
                Wvm.SetWaveDevIdIn(id_local, false);
                bool1 = true;
            }
        }
        else
        {
            var id_local = SynthMgr.DevIdOfName(szAudioOut, true, false);
            if (id_local != -1)
            {
                Wvm.SetWaveDevIdIn(id_local, false);
                bool1 = true;
            }
        }
        strNone2 = "";
        var szAudOut = GetRegDevSetting(REG_WaveOut, strNone2, strNone2);
        LogUtil1.LogEntryCoded(69, REG_WaveOut, szAudOut);
        if (FileVer.IsWinVistaOrLater() && Wvm.g_PlayAsio == null && (!(AudSubsys.IsInTransition() && AudSubsys.StateChangingTo() == AudSubsys.ResidentStates.WAVE_MODAL)))
        {
            var id_local = Wvm.WaveDevIdOfKey(false, szAudOut);
            if (id_local != -1)
            {
                Wvm.SetWaveDevIdOut(id_local, false, false);
                bool1 = true;
            }
        }
        else
        {
            var id_Local = SynthMgr.DevIdOfName(szAudOut, false, false);
            if (id_Local != -1)
            {
                Wvm.SetWaveDevIdOut(id_Local, false, false);
                bool1 = true;
            }
        }
        strNone = "";
        strDevName = GetRegDevSetting(REG_MidiIn, strNone, strNone);

        LogUtil1.LogEntryCoded(69, REG_MidiIn, strDevName);
        // A stored MIDI-in name makes the result true even if no device by that name is found.
        if (!string.IsNullOrEmpty(strDevName))
        {
            bool1 = true;
        }
        id = SynthMgr.DevIdOfName(strDevName, true, true);
        if (null == AddinMgr.g_handlerMidiMgr)
        {
            // Without an add-in handler, an unknown stored name falls back to device 0 when
            // devices exist, unless the stored value is the none sentinel. Profile flag 1 then
            // forces no default input.
            if (id == -1 && SynthMgr.MidiInDeviceCount() > 0 && strDevName != PageMgr.g_szNone)
            {
                id = 0;
            }
            if (Profile.TestFlag(1))
            {
                id = -1;
            }
            SynthMgr.SetDefaultMidiDevIdIn(id);
        }
        RegistryKey regkey;
        regkey = RegUtilAs.GetRegDevKey(REG_MidiIn);
        if ((regkey != null))
        {
            var arrSubKeyNames = regkey.GetSubKeyNames();
            int cNames;
            // GetUpperBound(0) is -1 for an empty array. With no per-device subkeys, the default
            // input, if any, is enabled for recording.
            cNames = arrSubKeyNames.GetUpperBound(0);
            if (cNames < 0)
            {
                if (id >= 0)
                {
                    SynthMgr.SetDevInFlags(id, ((int)AsNative.DEVINFLG.DEVINFLG_DevDoRecord | (int)AsNative.DEVINFLG.DEVINFLG_DevEnable));
                }
            }
            else
            {
                for (var i2 = 0; i2 <= cNames; i2++)
                {
                    var id_Dev = SynthMgr.DevIdOfName(arrSubKeyNames[i2], true, true);
                    if (id_Dev >= 0)
                        LoadMidiInDevProps(id_Dev, id);
                }
            }
        }

        // The synth category's default value holds the default synth name, and its "p" value holds
        // that synth's port name. That port name limits which MIDI-out subkeys are handled below.
        szAudioOut = GetRegDevSetting(REG_Synth, AsK.SZ_EMPTY, AsK.SZ_EMPTY);
        LogUtil1.LogEntryCoded(69, REG_Synth, szAudioOut);
        string szSynthName;
        szSynthName = RegUtilAs.GetRegSetting(SynthMgr.SZ_MainSynth);
        if (null == AddinMgr.g_handlerMidiMgr)
        {
            strDefaultPortName = GetRegDevSetting(REG_Synth, szAudioOut, "p");
            LogUtil1.LogEntryCoded(69, strDefaultPortName);
        }

        if (null != AddinMgr.g_handlerMidiMgr && !RegUtilAs.TestRegBit(88))
        {
            SynthMgr.AddPortsForAllMidiOutDevs();
        }

        regkey = RegUtilAs.GetRegDevKey(REG_MidiOut);

        if ((regkey != null))
        {
            string[] arrSubKeyNames = regkey.GetSubKeyNames();
            for (var i3 = 0; i3 <=
                arrSubKeyNames.GetUpperBound(0); i3++)
            {
                strDevName = arrSubKeyNames[i3];
                // A subkey is handled when it matches the default port name, or always when no
                // default port name is known.
                if (strDefaultPortName == strDevName || string.IsNullOrEmpty(strDefaultPortName))
                {
                    iPort = SynthMgr.PortOfName(strDevName, false);
                    if (iPort == -1)
                    {

                        // If the port does not exist yet and the default synth was stored as a
                        // VSTi, synths for that port are loaded. Otherwise a hardware port is
                        // added only when there is no add-in handler and no port exists yet, and
                        // never for an unknown device or a mapper.
                        if (null == AddinMgr.g_handlerMidiMgr && !string.IsNullOrEmpty(szAudioOut) && GetRegDevSetting(REG_Synth, szAudioOut, "pid")
                            == AsK.STR_PROGID_VSTi)
                        {
                            LoadSynthsForPort(strDevName);
                        }
                        else
                        {
                            if (null != AddinMgr.g_handlerMidiMgr || SynthMgr.PortCount() != 0)
                            {
                                continue;
                            }
                            id = SynthMgr.DevIdOfName(strDevName, false, true);
                            if (id == -1)
                            {
                                continue;
                            }
                            if (SynthMgr.MidiDeviceIsMapper(id))
                            {
                                continue;
                            }
                            
                            SynthMgr.PortAdd(id);
                            iPort = SynthMgr.PortCount() - 1;
                            if (iPort == -1) // do we know that add port succeeded?
                            {
                                continue;
                            }
                        }
                    }

                    // Without an add-in handler, only the first subkey that gets here is
                    // processed.
                    if (null == AddinMgr.g_handlerMidiMgr)
                    {
                        break;
                    }
                }
            }
            regkey.Close();
        }
        // Loads the remaining synths, not limited to one port; finding any also makes the result
        // true.
        if (LoadSynthsForPort(null))
        {
            bool1 = true;
        }
        return bool1;
        }

        static public void LoadMidiInDevProps(int iDev, int iDevEnableIf)
    {
        int lOption;
        string szFlags = GetRegDevSetting(REG_MidiIn, SynthMgr.MidiNameIn(iDev), "f");
        LogUtil1.LogEntryCoded(69, REG_MidiIn, szFlags);
        lOption = 0;
        if (!string.IsNullOrEmpty(szFlags))
        {
            // Example: a missing entry parses as 0. Because the latency-adjust bit is clear, the
            // device is enabled if it is iDevEnableIf, and the bit is then set. Stored entries
            // already carry that bit, so their flags are applied as saved.
            lOption = System.Convert.ToInt32(szFlags);
        }
        if ((lOption & (int)AsNative.DEVINFLG.DEVINFLG_DoAdjustForLatency)==0)
        {
            if (iDev == iDevEnableIf)
            {
                lOption |= (int)AsNative.DEVINFLG.DEVINFLG_DevEnable;
            }
            lOption |= (int)AsNative.DEVINFLG.DEVINFLG_DoAdjustForLatency;
        }
        SynthMgr.SetDevInFlags(iDev, lOption);
    }

    static public void SaveMidiInDevProps(int iDev)
    {
        SetRegDevSetting(REG_MidiIn, SynthMgr.MidiNameIn(iDev), "f", System.Convert.ToString((int)SynthMgr.GetDevInFlags(iDev) | (int)AsNative.DEVINFLG.DEVINFLG_DoAdjustForLatency));
    }

    static public void SaveMidiOutPortProps(int iPort)
    {
        string strPortName = AsK.SZ_EMPTY;
        // A name is saved for VSTi synth ports and for ports that are neither VST effects nor
        // mappers. Other ports, and ports named with the none sentinel, are not written.
        if (DXUtil.PortIsVstiSynth(iPort))
        {
            strPortName = SynthMgr.PortName(iPort);
        }
        else
        {
            if (!DXUtil.PortIsVstiFX(iPort) && !SynthMgr.PortIsMapper(iPort))
            {
                strPortName = SynthMgr.PortName(iPort);
            }
        }
        if (!string.IsNullOrEmpty(strPortName) && String.Compare(PageMgr.g_szNone, strPortName) != 0)
        {
            SetRegDevSetting(REG_MidiOut, strPortName, "f", System.Convert.ToString(SynthMgr.GetPortFlags(iPort)));
        }
    }
    static public void LoadMidiOutPortProps(int iPort)
    {
        // Only ports backed by a device (PortDevice not -1) are restored.
        if ((SynthMgr.PortDevice(iPort) != -1))
        {
            string szFlags;
            int lOption;
            string strPortName = SynthMgr.PortName(iPort);
            szFlags = GetRegDevSetting(REG_MidiOut, strPortName, "f");
            LogUtil1.LogEntryCoded(69, REG_MidiOut, szFlags);
            lOption = 0;
            if (!String.IsNullOrEmpty(szFlags))
            {
                lOption = System.Convert.ToInt32(szFlags);
            }
            // Only the mute, playback-disable, prefer-not-open and recording-disable bits are
            // taken from the stored flags; every other bit is cleared.
            SynthMgr.SetPortFlags(iPort, (int)(lOption &
                ((int)AsNative.PRTFLG.PRTFLG_PortMute | (int)AsNative.PRTFLG.PRTFLG_PortPlaybackDisable |
                 (int)AsNative.PRTFLG.PRTFLG_PortPreferNotOpen | (int)AsNative.PRTFLG.PRTFLG_PortRecordingDisable)));
        }
    }

    static public void SaveSynthProps(int iSynth)
    {
        // Writes four values under the synth's name: its port name ("p"), class ProgID ("pid"),
        // path and flags ("f"). The loader uses "p" and "pid" to pick and recreate ports.
        string strSynthName = SynthMgr.GetSynthName(iSynth);
        int iPort = SynthMgr.PortOfSynth(iSynth);        
        SetRegDevSetting(REG_Synth, strSynthName, "p", SynthMgr.PortName(iPort));
        SetRegDevSetting(REG_Synth, strSynthName, "pid", SynthMgr.SynthProgId(SynthMgr.SynthIClass(iSynth)));
        
        SetRegDevSetting(REG_Synth, strSynthName, "path", SynthMgr.GetSynthPath(iSynth));
        SetRegDevSetting(REG_Synth, strSynthName, "f", System.Convert.ToString(SynthMgr.GetSynthFlags(iSynth)));
    }

	static public void SetRegDevSetting(int iCatagory, string strDevName, string strPropName, string strPropValue)
	{
		LogUtil1.LogEntryCoded(139, 39813, iCatagory, strDevName, strPropName, strPropValue);
		
		RegUtilAs.EnsureSettingsDevIsOpened();
		if ((RegUtilAs.RegkeyDevSettings() != null))
		{
			RegistryKey regkeyCat;
			// The category number, converted to a string, is the subkey name, for example "3" for
			// MIDI in.
			regkeyCat = RegUtil.RegOpenOrCreateKey(RegUtilAs.RegkeyDevSettings(), System.Convert.ToString(iCatagory), true, true);
			if ((regkeyCat != null))
			{
                // A null value is stored as the empty-string constant.
                if (strPropValue == (string)null)
                {
                    strPropValue = AsK.SZ_EMPTY;
                }
                // With no device name, strPropName is ignored. The value goes into the category
                // key under a name that depends on the driver mode: "_CA_" for wave out while
                // Wvm.g_PlayCore is set, "_ASIO_" plus the driver number while an ASIO driver is
                // selected, or the default unnamed value. Each mode therefore keeps its own
                // default device.
                if (string.IsNullOrEmpty(strDevName))
				{
					string rgchPropName;
					rgchPropName = AsK.SZ_EMPTY;
					if ((iCatagory == REG_WaveOut && Wvm.g_PlayCore != null))
					{
						rgchPropName = "_CA_";
					}
					else
					{
						if ((AsioUtl.DriverAsio() != -1))
						{
							rgchPropName = "_ASIO_" + System.Convert.ToString(AsioUtl.DriverAsio());
						}
					}
					
					regkeyCat.SetValue(rgchPropName, strPropValue);
				}
				else
				{
					RegistryKey regkeyDev;
                    // With a device name, the value is stored under a per-device subkey named
                    // after the device.
                    regkeyDev = RegUtil.RegOpenOrCreateKey(regkeyCat, strDevName, true, true);
					if ((regkeyDev != null))
					{
						regkeyDev.SetValue(strPropName, strPropValue);
						regkeyDev.Close();
					}
				}
				
				regkeyCat.Close();
			}
		}
    }

        /// <summary>
        /// Mirrors SetRegDevSetting: the same category and value-name rules apply, and an
        /// empty-string result means nothing is stored.
        /// </summary>
        static public string GetRegDevSetting(int iCatagory, string strDevName, string strPropName)
        {
            string strDevValue = AsK.SZ_EMPTY;
            RegistryKey regkeyDevMain = RegUtilAs.GetRegDevKey(iCatagory);
            if ((regkeyDevMain != null))
            {
                RegistryKey regkeyDev;
                if (string.IsNullOrEmpty(strDevName))
                {
                    string rgchSetting;
                    string rgch = "";
                    rgchSetting = "";
                    if ((iCatagory == REG_WaveOut && Wvm.g_PlayCore != null))
                    {
                        rgchSetting = "_CA_";
                    }
                    else
                    {
                        if ((AsioUtl.DriverAsio() != -1))
                        {
                            rgchSetting = "_ASIO_" + System.Convert.ToString(AsioUtl.DriverAsio());
                        }
                    }
                    rgch = RegUtil.RegGetPropValueString(regkeyDevMain, rgchSetting);
                    if (rgch != "")
                    {
                        strDevValue = rgch;
                    }
                }
                else
                {
                    regkeyDev = RegUtil.RegOpenOrCreateKey(regkeyDevMain, strDevName, true, false);
                    if ((regkeyDev != null))
                    {
                        string rgch = RegUtil.RegGetPropValueString(regkeyDev, strPropName);
                        if (rgch != "")
                        {
                            strDevValue = rgch;
                        }
                        regkeyDev.Close();
                    }
                    else if (string.Compare(strPropName, "DXlat") == 0 || (string.Compare(strPropName, "lat") == 0 && iCatagory == REG_WaveOut))
                    {
                        regkeyDev = RegUtil.RegOpenOrCreateKey(RegUtilAs.RegkeyDevSettings(), strDevName, true, false);
                        if ((regkeyDev != null))
                        {
                            string rgch1 = RegUtil.RegGetPropValueString(regkeyDev, "lat");
                            if (rgch1 != "")
                            {
                                strDevValue = rgch1;
                                SetRegDevSetting(iCatagory, strDevName, "lat", rgch1);
                            }
                            string rgch = RegUtil.RegGetPropValueString(regkeyDev, "DXlat");
                            if (rgch != "")
                            {
                                strDevValue = rgch;
                                SetRegDevSetting(iCatagory, strDevName, "DXlat", rgch);
                            }

                            regkeyDev.Close();
                            RegUtil.RegDelPropOrTree(RegUtilAs.RegkeyDevSettings(), strDevName);
                        }
                    }
                }

                regkeyDevMain.Close();
            }
            return strDevValue;
        }

    static public void DelRegSynthEntry(string strSynthName)
    {
        // Removes the synth's whole subkey ("p", "pid", "path", "f", "props") from the synth
        // category. Nothing happens if the device-settings key is not open.
        if (RegUtilAs.RegkeyDevSettings() != null)
        {
            RegistryKey regkeyPropsOfSynth;
            regkeyPropsOfSynth = RegUtil.RegOpenOrCreateKey(RegUtilAs.RegkeyDevSettings(),
                System.Convert.ToString(REG_Synth), true, false);
            if ((regkeyPropsOfSynth != null))
            {
                RegUtil.RegDelPropOrTree(regkeyPropsOfSynth, strSynthName);
                regkeyPropsOfSynth.Close();
            }
        }
    }

        /// <summary>
        /// Device category numbers, used as subkey names under the device-settings key.
        /// </summary>
        public static int REG_Synth = 5;
    
    public static int REG_MidiOut = 4;
    
    public static int REG_MidiIn = 3;
    
    public static int REG_WaveOut = 2;
    
    public static int REG_WaveIn = 1;
    
    public static int REG_Dev = 0;
    
    /// <summary>
    /// Default Win32 RGB values for the color slots. The order of slots 0 to 9 is given by the
    /// assignments in LoadRegColors.
    /// </summary>
    public static int DEFAULT_ICLR_AsBg = 12632256;
    
    public static int DEFAULT_ICLR_InactiveTrkBg = 12105912;
    
    public static int DEFAULT_ICLR_ActiveTrkBg = 16777215;
    
    public static int DEFAULT_ICLR_CtrlBg = 2105376;
    
    public static int DEFAULT_ICLR_CtrlFg = 8388479;
    
    public static int DEFAULT_ICLR_SignalText = 12632064;
    
    public static int DEFAULT_ICLR_PRollNote = 8421376;
    
    public static int DEFAULT_ICLR_StaffBg = 14875646;
    
    public static int DEFAULT_ICLR_SignalBg = 4144959;
    
    public static int DEFAULT_ICLR_SignalFg = 8372224;


        /// <summary>
        /// ProgID compared and written for the .mid association, and the extension key it belongs
        /// to.
        /// </summary>
        public static string SZ_AnvilMidFile = "AnvilMid.File";
    public static string SZ_DotMid = ".mid";
    /// <summary>
    /// Name of the stored color count, and the prefix for the numbered color values.
    /// </summary>
    public static string SZ_ColorCnt = "ClrCnt";
    public static string SZ_Clr = "Clr";
    /// <summary>
    /// Ten Win32 RGB colors indexed 0 to 9; slot 9 is the background that the derived greys come
    /// from.
    /// </summary>
    private static int[] m_rgRgb = new int[10];
}
}
