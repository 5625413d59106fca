using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security;

using AsBase;
using AsNative;


namespace astudio
{
    public sealed partial class MxlineUtil
    {

        #region Private
        // ***************************** BEGIN OF Vista constants not defined in IMixer.cs and IMixLine.cs **************************
        // control type bits
        public static int MIXERCONTROL_CT_CLASS_MASK = unchecked((int)0xF0000000);

        public static int MIXERCONTROL_CT_CLASS_CUSTOM = 0x00000000;

        public static int MIXERCONTROL_CT_CLASS_METER = 0x10000000;

        public static int MIXERCONTROL_CT_CLASS_SWITCH = 0x20000000;

        public static int MIXERCONTROL_CT_CLASS_FADER = 0x50000000;

        public static int MIXERCONTROL_CT_CLASS_LIST = 0x70000000;

        public static int MIXERCONTROL_CT_SUBCLASS_MASK = 0x0F000000;

        public static int MIXERCONTROL_CT_SC_SWITCH_BOOLEAN = 0x00000000;

        public static int MIXERCONTROL_CT_SC_METER_POLLED = 0x00000000;

        public static int MIXERCONTROL_CT_SC_LIST_SINGLE = 0x00000000;

        public static int MIXERCONTROL_CT_SC_LIST_MULTIPLE = 0x01000000;

        public static int MIXERCONTROL_CT_UNITS_MASK = 0x00FF0000;

        public static int MIXERCONTROL_CT_UNITS_BOOLEAN = 0x00010000;

        public static int MIXERCONTROL_CT_UNITS_SIGNED = 0x00020000;

        public static int MIXERCONTROL_CT_UNITS_UNSIGNED = 0x00030000;

        public static int MIXERCONTROL_CT_UNITS_DECIBELS = 0x00040000;

        public static int MIXERCONTROL_CT_UNITS_PERCENT = 0x00050000;

        // control type
        public static int MIXERCONTROL_CONTROLTYPE_BOOLEAN = 0x20010000;

        public static int MIXERCONTROL_CONTROLTYPE_MUTE = MIXERCONTROL_CONTROLTYPE_BOOLEAN + 2;

        public static int MIXERCONTROL_CONTROLTYPE_FADER = 0x50030000;

        public static int MIXERCONTROL_CONTROLTYPE_VOLUME = MIXERCONTROL_CONTROLTYPE_FADER + 1;

        public static int MIXERCONTROL_CONTROLTYPE_SINGLESELECT = 0x70010000;

        public static int MIXERCONTROL_CONTROLTYPE_MUX = MIXERCONTROL_CONTROLTYPE_SINGLESELECT + 1;

        public static int MIXERCONTROL_CONTROLTYPE_MULTIPLESELECT = 0x71010000;

        public static int MIXERCONTROL_CONTROLTYPE_MIXER = MIXERCONTROL_CONTROLTYPE_MULTIPLESELECT + 1;
        // ***************************** END OF Vista constants not defined in IMixer.cs and IMixLine.cs **************************


        public static int g_cMixerDevices;

        // To reroute WOut through a specific volume control. Such as disc-master.
        // This will only work on Vista+.
        public static string SZ_SynthAndAudioTracks = "<s & a>";

        // ***************************** BEGIN OF Classic Mixer Regkeys *****************************
        // Dev Listed
        public static string SZ_MxMixDev = "MxMixDev";

        // Name of dev listed
        public static string SZ_MxMixDevName = "MxMixDevName";

        // Stored so we can adjust the right recording input source
        public static string SZ_MxMixSrc = "MxMixSrc";

        // the volume of the dev listed
        public static string SZ_MxMixVol = "MxMixVol";

        // Used by synth mgr to find the Mixer ID
        public static string SZ_MxSynthDev = "MxSynthDev";

        // Mix should be saved ver 8598, delete Vista in mct
        public static string SZ_MxMixIn = "MxMixIn";

        // ver 8598, delete Vista in mct
        public static string SZ_MxSynthVol = "MxSynthVol";

        //  ver 8598, delete Vista in mct
        public static string SZ_MxWaveVol = "MxWaveVol";
        // ***************************** END OF Classic Mixer Regkeys *****************************


        // This volume is only applied the the "Audio In" volume of mixers of
        // the two following types:
        //      MIXERLINE_COMPONENTTYPE_SRC_MICROPHONE = 4099
        //      MIXERLINE_COMPONENTTYPE_SRC_LINE       = 4098
        // which are the mixers represented on pgEffects and pgInputs
        // ver 8598, delete Vista in mct
        public static string PAGENAME_MxlineInVol = "MxLineInVol";

        // Disable mixline on mixset fail
        private static bool m_fDisableMixline;
        public static bool IsDisabled()
        {
            return m_fDisableMixline;
        }

        private static AsNative.IMixLine m_mlPlaybackControl;
        // The volume master can be killed by some software disabling their CD output channel
        private static AsNative.IMixLine m_mlSrcVolMasterCache;
        private static AsNative.IMixLine m_mlSrcInternalSynthCache;
        private static AsNative.IMixLine m_mlSrcVolAudioOutCache;
        private static bool m_fDontWarnMixOutMixmatch;

        // Store these out parameters so the next time GetOrSetMxlineComponentVol
        // is called, we just directly use this data instead.
        private static int m_iCtrlVolMasterCache;
        private static int m_iCtrlInternalSynthCache;
        private static int m_iCtrlVolAudioOutCache;

        // cache for WaveIn dev id in this class
        // Bug 11424:  User has two Realtek Audio Drivers (SigmaTel and Conexant) with tiny difference
        // in the name.  If we query the name of the Console Mic it would return a variety of crap names
        // trying to match anything like the Mixer out src name.  Instead, we cache the value we picked in
        // the Console the first time, then use it whenever we pick a wave-in for the mixer.
        private static int m_iDevIdInMixerSrc = -1;

        private static string[] m_rgstrNameMixSrc =
            new string[] { "\"WHAT U HEAR\"",
				"WHAT U HEAR",// Don't know how name is escaped in XP, or if it even is. Verified on XP, no on Dell Dim2
				"STEREO OUT",// Verified on Dell Dim2
				"STEREO MIX", // on XP, no on Dell Dim2, this is also the exact match for name in Vista HP laptop
				"STEREO-MIX", // Verified on A42
				"STEREOMIX",// Verified on Dell Dim2 whose driver has no dash
				"MIXED OUTPUT", // Verified on HP4498s
				 "MIXAGEM ESTÉREO",// This is the Loopback name on a Vista laptop with pt-BR
				"WAVE OUT MIX", // from SCSI research
				"PC SPEAKER",// SoundMax Digital
				"STEREO MIKS", // Polish
				"LOOP BACK", // Who knows, has lived in our RC installer's ent-users.rc files for awhile now.

				// The following are from SCSI research.

				"MIXER", // Creative EP1250
				"SUM",
				"MIESZANIE",
				"WAVE UIT MIX",
				"RECORD MASTER" // Mac
			};
        #endregion


        #region Mixline Properties
        public static void Init()
        {
            int iDev = 0;
            // Mixer line handling is turned off when register bit 68 is set, when Wvm.g_PlayCore
            // exists, or on Vista and later. Many calls below then return early with defaults.
            m_fDisableMixline = RegUtilAs.TestRegBit(68) || Wvm.g_PlayCore != null || FileVer.IsWinVistaOrLater();

            if (!m_fDisableMixline)
            {
                // Count the mixer devices
                iDev = 0;
                // Counts devices until the first empty or "none" name. A gap in the device indices
                // therefore ends the count early.
                while (true)
                {
                    string strName = MixerDevName(iDev);
                    if (String.IsNullOrEmpty(strName) || strName == PageMgr.g_szNone)
                        break;
                    iDev = iDev + 1;
                }
            }
            g_cMixerDevices = iDev;
        }

        public static AsNative.IMixLine GetMixer(int iDevMixer)
        {
            if (Wvm.g_rgWave == null)
                return null;
            if (Wvm.g_rgWave[0] == null)
                return null;
            // Mixers are reached only through the first wave device, so there is no mixer without
            // it.
            return ((AsNative.iWave)Wvm.g_rgWave[0]).MixerSet((short)iDevMixer);
        }

        public static bool IsMuteCtrl(int iCtrlType)
        {
            if (m_fDisableMixline) return false;
            return (iCtrlType == MIXERCONTROL_CONTROLTYPE_MUTE);
        }

        public static bool IsMuteCtrl(AsNative.IMixCtrl mxCtrl)
        {
            int iCtrlType = mxCtrl.ControlType;
            if (m_fDisableMixline) return false;
            return (iCtrlType == MIXERCONTROL_CONTROLTYPE_MUTE);
        }


        public static bool IsMuxCtrl(AsNative.IMixCtrl mxCtrl)
        {
            return mxCtrl.ControlType == MIXERCONTROL_CONTROLTYPE_MUX;
        }
        public static bool IsMultiSelectMixerCtrl(AsNative.IMixCtrl mxCtrl)
        {
            return mxCtrl.ControlType == MIXERCONTROL_CONTROLTYPE_MIXER;
        }

        public static bool IsListCtrl(AsNative.IMixCtrl mxCtrl)
        {
            return (mxCtrl.ControlType & MIXERCONTROL_CT_CLASS_MASK) == MIXERCONTROL_CT_CLASS_LIST;
        }

        public static bool IsVolOrFaderCtrl(int iCtrlType)
        {
            if (m_fDisableMixline) return false;
            return ((iCtrlType == MIXERCONTROL_CONTROLTYPE_FADER) || (iCtrlType == MIXERCONTROL_CONTROLTYPE_VOLUME));
        }

        public static bool IsVolOrFaderCtrl(AsNative.IMixCtrl mxCtrl)
        {
            int iCtrlType = mxCtrl.ControlType;
            if (m_fDisableMixline) return false;
            return ((iCtrlType == MIXERCONTROL_CONTROLTYPE_FADER) || (iCtrlType == MIXERCONTROL_CONTROLTYPE_VOLUME));
        }

        public static string ComponentName(AsNative.IMixLine ml)
        {
            if (null == ml)
                return PageMgr.g_szNone;

            // By compoment name first, then ml name.
            string strName;
            int iComponentType = ml.ComponentType;
            strName = ml.Name;

            // If you update this, also update StandardControlField.DisplayName()
            // Because this strings are used for one Problem Solver, keep them same.
            switch (iComponentType)
            {
            case NativeConstants.MIXERLINE_COMPONENTTYPE_DST_LINE:
            case NativeConstants.MIXERLINE_COMPONENTTYPE_DST_MONITOR:
                strName = "Monitor";
                break;
            case NativeConstants.MIXERLINE_COMPONENTTYPE_DST_SPEAKERS:
                strName = "Speakers";
                break;
            case NativeConstants.MIXERLINE_COMPONENTTYPE_DST_HEADPHONES:
                strName = "Headphones";
                break;
            case NativeConstants.MIXERLINE_COMPONENTTYPE_DST_TELEPHONE:
                strName = "Phone";
                break;
            case NativeConstants.MIXERLINE_COMPONENTTYPE_DST_WAVEIN:
                strName = "Mix";
                break;
            case NativeConstants.MIXERLINE_COMPONENTTYPE_DST_VOICEIN:
                strName = "Voice";
                break;

            case NativeConstants.MIXERLINE_COMPONENTTYPE_SRC_LINE:
                strName = "Line-In";
                break;
            case NativeConstants.MIXERLINE_COMPONENTTYPE_SRC_MICROPHONE:
                strName = "Mic";
                break;
            case NativeConstants.MIXERLINE_COMPONENTTYPE_SRC_SYNTHESIZER:
                strName = "Synth tracks";
                break;
            case NativeConstants.MIXERLINE_COMPONENTTYPE_SRC_COMPACTDISC:
                strName = "Music CD";
                break;
            case NativeConstants.MIXERLINE_COMPONENTTYPE_SRC_TELEPHONE:
                strName = "Phone";
                break;
            case NativeConstants.MIXERLINE_COMPONENTTYPE_SRC_PCSPEAKER:
                strName = "PC Speakers";
                break;
            default:
                break;
            }

            return strName;
        }

        public static string MixerDevName(int iDevMixer)
        {
            // -1 means no device. The empty string is also what ends the device count in Init.
            if (iDevMixer != -1 && !m_fDisableMixline)
            {
                AsNative.IMixLine ml = GetMixer(iDevMixer);
                if (ml != null)
                    return ml.Name;
            }
            return "";
        }


        /// <summary>
        /// Set the volume of the given MixLine control
        /// </summary>
        /// <param name="ml"> Either muxer source or control </param>
        /// <param name="iSrc"> idx of source, or -1 if ml is the control to set </param>
        /// <param name="iCtrl"> idx of ctrl to adjust value </param>
        /// <param name="iChan"> channel (generally leave at -1) </param>
        /// <param name="valNew"> val to set </param>
        public static void SetMxLineVal(AsNative.IMixLine ml, int iSrc, int iCtrl, int iChan, int valNew)
        {
            LogUtil1.LogEntryCoded(101, iSrc, iCtrl, iChan, valNew);
            if (ml == null)
                return;

            AsNative.IMixLine mlSrc;
            AsNative.IMixCtrl mlCtrl;
            int hr;
            int i;

            // iSrc -1 means ml itself holds the control. Otherwise a source index beyond
            // Connections is rejected.
            if (iSrc == -1)
                mlSrc = ml;
            else if (iSrc < ml.Connections)
            {
                mlSrc = ml.Source(/*Me:iparmInOut:*/ (short)iSrc/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ _/*iMe:iparmInOut*/);
            }
            else
            {
                ErrMgr.DebugAssertFalseUlc(1256);
                return;
            }
            if (mlSrc == null)
                return;

            // Set iCtrl on every iSrc
            if (iCtrl < mlSrc.Controls)
            {
                mlCtrl = mlSrc.GetCtrl(/*Me:iparmInOut:*/ (short)iCtrl/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ hr/*iMe:iparmInOut*/);
                if (hr != 0)
                    LogUtil1.LogEntryCoded(101, iSrc, iCtrl, iChan, valNew, hr);
                else
                {
                    hr = mlCtrl.SetIntValue(/*Me:iparmInOut:*/ (short)iChan/*iMe:iparmInOut*/, valNew);

                    // If setting the value failed on all channels, then try every channel to set for a control
                    if (hr != 0 && iChan == -1 && mlSrc.Channels > 1)
                    {
                        i = 0;
                        while (i < mlSrc.Channels)
                        {
                            hr = mlCtrl.SetIntValue(/*Me:iparmInOut:*/ (short)i/*iMe:iparmInOut*/, valNew);
                            if (hr != 0)
                                LogUtil1.LogEntryCoded(101, iSrc, iCtrl, i, valNew, hr);
                            i = i + 1;
                        }
                    }
                }
            }
            else
            {
                ErrMgr.DebugAssertFalseUlc(1257);
            }
        }

        public static void LogMxlineDevs()
        {
            AsNative.IMixLine node;
            int i = 0;

            // 0x10999 Log out the MixLines
            if (Profile.IsLoggingActive() && !m_fDisableMixline)
            {
                node = GetMixer(0);
                if (node != null)
                {
                    do
                    {
                        LogMxline(node, 0);
                        i = i + 1;
                        node = MxlineUtil.GetMixer(i);
                    }
                    while (node != null);
                }
            }
        }
        public static void LogMxline(AsNative.IMixLine node, int cSpaces)
        {
            AsNative.IMixCtrl mc;
            string str;
            int lValue;
            int i, hr;
            int j, cConn, cCtrl, cChans;
            short childId;

            AsNative.IMixLine mlChild;
            String mlName;

            int LogEnabled;
            String strval;
            try
            {
                if (node == null)
                {
                    ErrMgr.DebugAssertFalseUlc(1253);
                    return;
                }

                // Log out line info
                cCtrl = node.Controls;
                cConn = node.Connections;
                cChans = node.Channels;
                mlName = node.Name;

                str = new string(' ', cSpaces + 1) + mlName + ": type:" + node.ComponentType + ", lines:" + cConn + ", ctrls:" + cCtrl + ", chans:" + cChans;

                // Log it
                LogUtil.LogEntry(str);

                // For each ctrl
                i = 0;
                while (i < cCtrl)
                {
                    lValue = 0;

                    mc = node.GetCtrl(/*Me:iparmInOut:*/ (short)i/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ hr/*iMe:iparmInOut*/);
                    if (hr != 0)
                        LogUtil1.LogEntryCoded(184, 3251, hr);
                    else
                    {
                        // For each channel/child
                        j = 0;
                        while (j < cChans)
                        {
                            childId = (short)j;
                            // The first pass logs channel 0 and then the whole-control value. It
                            // then jumps j to the last channel, so only one more line is logged
                            // per control.
                            if (j == 0)
                            {
                                // 0x0b32 MixerLogCtrl: %1:  %2:%3 type: %4 min:%5 max:%6 cur:%7  hr:%8

                                hr = mc.GetIntValue(/*Me:iparmInOut:*/ (short)0, out /*Me:iparmInOut:*/ lValue/*iMe:iparmInOut*/);

                                str = new string(' ', cSpaces + 1) + System.Convert.ToString(i) + "." + System.Convert.ToString(0)
                                    + ":" + mc.NameShort
                                    + " type: " + StrUtl.HexStr(mc.ControlType) + " min:" + mc.Min
                                    + " max:" + mc.Max + " cur:" + lValue + " hr:" + StrUtl.HexStr(hr);
                                LogUtil.LogEntry(str);
                                childId = -1;

                                hr = mc.GetIntValue(/*Me:iparmInOut:*/ (short)-1/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ lValue/*iMe:iparmInOut*/);
                                j = cChans - 1;
                            }

                            int type = mc.ControlType;
                            str = new string(' ', cSpaces + 1) + System.Convert.ToString(i) + "." + System.Convert.ToString(childId) + ": " + mc.Name + ":" + mc.NameShort
                                  + " type: " + StrUtl.HexStr(type) + " min:" + mc.Min + " max:" + mc.Max;
                            LogUtil.LogEntry(str);

                            if (type == MIXERCONTROL_CONTROLTYPE_SINGLESELECT
                                || type == MIXERCONTROL_CONTROLTYPE_MUX
                                || type == MIXERCONTROL_CONTROLTYPE_MULTIPLESELECT
                                || type == MIXERCONTROL_CONTROLTYPE_MIXER
                                || IsListCtrl(mc))
                            {
                                // If type is list, use "GetStrValue"
                                // Because it has "text list", but "int value list" doesn't have its name.
                                // If user tries enable this coponent, new string value should be written.
                                hr = mc.GetStrValue(/*Me:iparmInOut:*/ childId, out /*Me:iparmInOut:*/ strval/*iMe:iparmInOut*/);

                                // For list controls the integer value is logged in hex as the
                                // enabled bits, next to the item text.
                                hr = mc.GetIntValue(/*Me:iparmInOut:*/ childId, out /*Me:iparmInOut:*/ LogEnabled/*iMe:iparmInOut*/);

                                // Bug: 11586 - Log out mixer enabled value as hex.
                                str = strval + "enabled=0x" + System.Convert.ToString(LogEnabled, 16) + "\r\n" + str;
                                if (hr != 0)
                                    ErrMgr.DebugAssertFalseUlc(1254);
                            }
                            else
                            {
                                str = str + " Cur:" + lValue + " hr:" + StrUtl.HexStr(hr);
                            }

                            // Log the ctrl
                            // 0x0b32 MixerLogCtrl: %1:  %2:%3 type: %4 min:%5 max:%6 cur:%7  hr:%8
                            // "       490: 0:STEREO MIX: type: 0x5030000 min:0 max:1 cur:1  hr:0x0"
                            LogUtil.LogEntry(str);

                            //  Next child
                            j = j + 1;
                        }
                    }
                    // Next control
                    i = i + 1;
                }

                // For each source
                i = 0;
                while (i < cConn)
                {
                    mlChild = node.Source(/*Me:iparmInOut:*/ (short)i/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ _/*iMe:iparmInOut*/);
                    // Recurses into each source, indenting 3 more spaces per level.
                    LogMxline(mlChild, cSpaces + 3);
                    // Next child
                    i = i + 1;
                }
            }
            catch (System.Exception e)
            {
                LogUtil.LogExceptionUlc(7216, e);
            }
        }

        public static AsNative.IMixLine AudioSrc(int iComponentType, int iDevMixer)
        {
            AsNative.IMixLine ml, mlRet;
            int i, c;

            if (iDevMixer == -1)
                return null;
            if (m_fDisableMixline)
                return null;


            // Traverse the mixers
            ml = GetMixer(iDevMixer);
            if (null == ml)
            {
                LogUtil1.LogEntryCoded(71, iComponentType, "<Bad Dev>");
                return null;
            }

            c = ml.Connections;
            // Returns the first source whose component type matches. Later matches are ignored.
            for (i = 0; i < c; i++)
            {
                mlRet = ml.Source(/*Me:iparmInOut:*/ (short)i/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ _/*iMe:iparmInOut*/);
                if (mlRet != null)
                {
                    if (mlRet.ComponentType == iComponentType)
                    {
                        if (Profile.IsLoggingActive())
                            LogUtil1.LogEntryCoded(71, iComponentType, mlRet.Name);
                        return mlRet;
                    }
                }
            }

            LogUtil1.LogEntryCoded(71, iComponentType, PageMgr.g_szNone);
            return null;
        }

        public static AsNative.IMixLine RecordingControl()
        {
            int iDevIdOfMix;
            // On Vista and later the mixer is found from the wave-in device chosen for the mixer.
            // Earlier systems use the mixer output device.
            if (FileVer.IsWinVistaOrLater())
                iDevIdOfMix = Wvm.MixerDevIdOfWaveInOut(WaveInDevIdInOfMixer(), true);
            else
                iDevIdOfMix = Wvm.MixerDevIdOut();

            return AudioSrc(NativeConstants.MIXERLINE_COMPONENTTYPE_DST_WAVEIN, iDevIdOfMix);
        }

        public static AsNative.IMixLine PlaybackControl()
        {
            // Cache the playback control to make other code easier to debug
            if (m_mlPlaybackControl == null)
                m_mlPlaybackControl = AudioSrc(NativeConstants.MIXERLINE_COMPONENTTYPE_DST_SPEAKERS, Wvm.MixerDevIdOut());
            return m_mlPlaybackControl;
        }
        /// <summary>
        /// Clears the line caches. The cached control indices stay, but they are only used while a
        /// cached line is set.
        /// </summary>
        public static void InvalidateMxlineCache()
        {
            MxlineUtil.m_mlPlaybackControl = null;
            MxlineUtil.m_mlSrcVolMasterCache = null;
            MxlineUtil.m_mlSrcInternalSynthCache = null;
            MxlineUtil.m_mlSrcVolAudioOutCache = null;
        }



        // Using the current mixer id, returns and iCtrlMux where the source for recording is chooseable.
        /// <summary>
        /// Returns and iCtrlMux where the source for recording is chooseable.
        /// </summary>
        /// <param name="iCtrlMux"> The position of the mux/multiselect/mixer></param>
        /// <param name="fMultiSelectMixer"> Two modes supported, single-source mux is 0, and multiselect mixer is 1 </param>
        /// <returns></returns>
        public static AsNative.IMixLine FindRecMuxOrMultiSelectCtrl(ref int iCtrlMux, ref bool fMultiSelectMixer)
        {
            fMultiSelectMixer = false;
            if (m_fDisableMixline)
                return null;

            AsNative.IMixLine mm;
            int i, lIndex;
            iCtrlMux = -1;
            int iDevIdOfMix;
            if (FileVer.IsWinVistaOrLater())
                iDevIdOfMix = Wvm.MixerDevIdOfWaveInOut(WaveInDevIdInOfMixer(), true);
            else
                iDevIdOfMix = Wvm.MixerDevIdOut();

            mm = AudioSrc(NativeConstants.MIXERLINE_COMPONENTTYPE_DST_WAVEIN, iDevIdOfMix);
            if (null != mm)
            {
                i = 0;
                while (i < mm.Controls)
                {
                    // The control fetch result is not checked, so a null control here throws.
                    AsNative.IMixCtrl mc = mm.GetCtrl(/*Me:iparmInOut:*/ (short)i/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ lIndex/*iMe:iparmInOut*/);

                    // A multiselect mixer control and a single-select mux are both accepted.
                    // Whichever comes first wins.
                    if (mc.ControlType == MIXERCONTROL_CONTROLTYPE_MIXER)
                    {
                        iCtrlMux = i;
                        fMultiSelectMixer = true;
                        break;
                    }
                    else
                    if (mc.ControlType == MIXERCONTROL_CONTROLTYPE_MUX)
                    {
                        iCtrlMux = i;
                        break;
                    }
                    i++;
                }
            }
            return mm;
        }
        #endregion


        #region Volume controls
        public static int GetVolMaster()
        {
            // VolMaster is the speaker
            int iVol = 0;

            // 64, mid-range on the 0..127 scale, is returned whenever the real volume cannot be
            // read.
            if (m_fDisableMixline)
                return 64;

            if (m_mlPlaybackControl == null)
                m_mlPlaybackControl = AudioSrc(NativeConstants.MIXERLINE_COMPONENTTYPE_DST_SPEAKERS, Wvm.MixerDevIdOut());

            if (GetOrSetMxlineComponentVol(m_mlPlaybackControl, NativeConstants.MIXERLINE_COMPONENTTYPE_DST_SPEAKERS, ref iVol, false,
                                ref m_mlSrcVolMasterCache, ref m_iCtrlVolMasterCache))
            {
                return iVol;
            }
            else
            {
                return 64;
            }
        }

        /// <summary>
        /// Returns if the volume master hasn't been killed.
        /// </summary>
        /// <param name="iVolMaster">The new volume incase of SetVolMaster.</param>
        /// <returns></returns>
        public static bool SetVolMaster(int iVolMaster)
        {
            if (m_fDisableMixline)
                return false;

            int iCtrl = 0;
            AsNative.IMixLine m;

            if (m_mlPlaybackControl == null)
            {
                m_mlPlaybackControl = AudioSrc(NativeConstants.MIXERLINE_COMPONENTTYPE_DST_SPEAKERS, Wvm.MixerDevIdOut());
            }
            // Writes pass a throwaway cache so the read cache for the master volume is left
            // unchanged.
            m = null;
            return GetOrSetMxlineComponentVol(m_mlPlaybackControl, NativeConstants.MIXERLINE_COMPONENTTYPE_DST_SPEAKERS, ref iVolMaster, true,
                                          ref m, ref iCtrl);
        }

        public static bool GetOrSetInternalSynthVol(ref int iVol, bool fSet)
        {
            // In Vista and Windows 7 the Synth volume is automatically controlled by the WaveOut control.
            if (FileVer.IsWinVistaOrLater())
                return false;

            // We're hardcoded to store the play-back control
            // Because we need to search for the types:
            //   'MIXERLINE_COMPONENTTYPE_SRC_DIGITAL/MIXERLINE_COMPONENTTYPE_SRC_WAVEOUT/MIXERLINE_COMPONENTTYPE_SRC_SYNTHESIZER',
            // Needs to be in the play-back control 
            if (m_mlPlaybackControl == null)
            {
                m_mlPlaybackControl = AudioSrc(NativeConstants.MIXERLINE_COMPONENTTYPE_DST_SPEAKERS, Wvm.MixerDevIdOut());
            }
            return GetOrSetMxlineComponentVol(m_mlPlaybackControl, NativeConstants.MIXERLINE_COMPONENTTYPE_SRC_SYNTHESIZER, ref iVol, fSet, ref m_mlSrcInternalSynthCache, ref m_iCtrlInternalSynthCache);
        }

        public static int GetVolAudioOut()
        {
            /// There is no volume control for WaveOut.  Instead there is AudioOut in the
            /// Play-Back Control.  I have no idea why this should have a different volume.
            /// If a "WaveOut" control shows up in the Play-Control, then it is used for
            /// setting tracks volume instead.  Ugh...

            // We're hardcoded to store the play-back control
            // Because we need to search for the types:
            //   'MIXERLINE_COMPONENTTYPE_SRC_DIGITAL/MIXERLINE_COMPONENTTYPE_SRC_WAVEOUT/MIXERLINE_COMPONENTTYPE_SRC_SYNTHESIZER',
            // Needs to be in the Play-Back control.
            if (m_mlPlaybackControl == null)
            {
                m_mlPlaybackControl = AudioSrc(NativeConstants.MIXERLINE_COMPONENTTYPE_DST_SPEAKERS, Wvm.MixerDevIdOut());
            }
            int iVol = 0;
            if (GetOrSetMxlineComponentVol(m_mlPlaybackControl, NativeConstants.MIXERLINE_COMPONENTTYPE_SRC_WAVEOUT, ref iVol, false, ref m_mlSrcVolAudioOutCache, ref m_iCtrlVolAudioOutCache))
            {
                return iVol;
            }
            else
            {
                return 64;
            }
        }

        public static bool SetVolAudioOut(int iVolAudioOut)
        {
            // In Vista and Windows 7 the WaveOut volume is automatically controlled by the Synth control.
            if (FileVer.IsWinVistaOrLater())
                return false;

            if (m_fDisableMixline)
                return false;

            AsNative.IMixLine m = null;
            int iCtrlVolMasterCache = 0;

            /// There is no volume control for WaveOut.  Instead there is AudioOut in the
            /// Play-Back Control.  I have no idea why this should have a different volume.
            /// If a "WaveOut" control shows up in the Play-Control, then it is used for
            /// setting tracks volume instead.  Ugh...

            return GetOrSetMxlineComponentVol(PlaybackControl(), NativeConstants.MIXERLINE_COMPONENTTYPE_SRC_WAVEOUT, ref iVolAudioOut, true,
                                              ref m, ref iCtrlVolMasterCache);
        }







        // Set or get volume from fader or volume control associated with a component

        /// <param name="ml">Source Mixer (not necessarily control which we need to find and set the volume off).</param>
        public static bool GetOrSetMxlineComponentVol(AsNative.IMixLine ml, int iComponentType, ref int iVol, bool fSet,
                                                      ref AsNative.IMixLine mlSrcCache, ref int iCtrlCache)
        {
            int hr;

            bool fDidSomething = false;
            try
            {
                int i, j;
                int lMin, lMax, lValue;
                AsNative.IMixCtrl ctrl;

                //Only used for ui,Init to no value so we can log it
                if (!fSet)
                    iVol = 0;

                // A reading uses the cached line and control index from an earlier search. A write
                // always searches again and sets every matching fader.
                if (mlSrcCache != null && !fSet)
                {
                    ctrl = mlSrcCache.GetCtrl(/*Me:iparmInOut:*/ (short)iCtrlCache/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ hr/*iMe:iparmInOut*/);
                    if (hr == 0)
                    {
                        lMin = ctrl.Min;
                        lMax = ctrl.Max;

                        // Get the value
                        hr = ctrl.GetIntValue(/*Me:iparmInOut:*/ (short)-1/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ lValue/*iMe:iparmInOut*/);

                        // Convert to volume %
                        if (hr == 0 && IsVolOrFaderCtrl(ctrl))
                        {
                            // Maps the control range onto 0..127. For example min 0, max 65535 and
                            // value 32768 gives 63. A control with max equal to min divides by
                            // zero; the catch below turns that into false.
                            iVol = (lValue - lMin) * 127 / (lMax - lMin);
                            fDidSomething = true;
                        }
                        else
                        {
                            ErrMgr.DebugAssertFalseUlc(6363);
                        }
                    }
                    else
                    {
                        ErrMgr.DebugAssertFalseUlc(6364);
                    }
                }
                else if (ml != null)
                {
                    LogUtil1.LogEntryCoded(102, ml.Name, iComponentType, iVol, fSet);

                    // Get or set the volume control component by control type not exclusively by component type
                    fDidSomething = GetOrSetMxlineFaders(ml, iComponentType, ref iVol, fSet,
                                                  ref mlSrcCache, ref iCtrlCache);

                    // Scan MxLinecomponent and below for faders
                    if (!fDidSomething || fSet)
                    {

                        // For each line component under this node, do this
                        int cConns = ml.Connections;
                        for (i = 0; i < cConns; i++)
                        {
                            AsNative.IMixLine mlSrc;
                            mlSrc = ml.Source(/*Me:iparmInOut:*/ (short)i/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ j/*iMe:iparmInOut*/);
                            if (mlSrc != null)
                            {
                                // Scan each source below
                                // Bug 11837
                                // There was a bug where FinalSet -> if we save settings by opening

                                // the settings and changing it from USB to Mix, we get another set
                                // call on the USB rather than the Mix, which crashes the program
                                if (mlSrc.Connections > 0)
                                {
                                    if (GetOrSetMxlineComponentVol(mlSrc, iComponentType, ref iVol, fSet, ref mlSrcCache, ref iCtrlCache))
                                    {
                                        fDidSomething = true;
                                        if (!fSet)
                                            break;
                                    }
                                }

                                // Try to get or set controls
                                // Bug 11837
                                // There was a bug where FinalSet -> if we save settings by opening
                                // the settings and changing it from USB to Mix, we get another set
                                // call on the USB rather than the Mix, which crashes the program
                                if (GetOrSetMxlineFaders(mlSrc, iComponentType, ref iVol, fSet, ref mlSrcCache, ref iCtrlCache))
                                {
                                    fDidSomething = true;
                                    if (!fSet)
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                LogUtil.LogExceptionUlc(7217, e);
                fDidSomething = false;
            }

            return fDidSomething;
        }

        // Search for volume or fader, in a line with (the same 
        // exact componentType/!fx) || (idx of control and speaker)
        public static bool GetOrSetMxlineFaders(AsNative.IMixLine mlSrc, int iComponentType, ref int iVol, bool fSet,
                                                ref AsNative.IMixLine mlSrcCache, ref int iCtrlCache)
        {

            int hr;
            int fx;
            AsNative.IMixCtrl ctrl;
            bool fDidSomething = false;

            // line match
            if (mlSrc.ComponentType == iComponentType)
            {
                for (int j = 0; j < mlSrc.Controls; j++)
                {
                    ctrl = mlSrc.GetCtrl(/*Me:iparmInOut:*/ (short)j/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ hr/*iMe:iparmInOut*/);
                    if (hr == 0)
                    {
                        // Get the value: There was a bug that a volume control would not get set in Windows 7 this
                        // is why GetIntValue is not in the IsVolOrFaderCtrl conditional.
                        hr = ctrl.GetIntValue(/*Me:iparmInOut:*/ (short)-1/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ fx/*iMe:iparmInOut*/);
                        if (hr == 0)
                        {
                            int lMin = ctrl.Min;
                            int lMax = ctrl.Max;

                            if (IsVolOrFaderCtrl(ctrl))
                            {
                                if (fSet)
                                {
                                    // Calc volume in range of min/max of control
                                    int lNewVal = iVol * (lMax - lMin) / 127 + lMin;

                                    // The write is skipped when a mono control already holds the
                                    // value. Multi-channel lines are always written per channel.
                                    if (lNewVal != fx || mlSrc.Channels > 1)
                                    {
                                        for (int i = 0; i < mlSrc.Channels; i++)
                                        {
                                            hr = ctrl.SetIntValue(/*Me:iparmInOut:*/ (short)i/*iMe:iparmInOut*/, lNewVal);
                                            if (hr != 0)
                                                break;
                                        }
                                    }

                                    if (hr == 0)
                                        fDidSomething = true;
                                }
                                else
                                {
                                    // Convert to volume %
                                    iVol = (fx - lMin) * 127 / (lMax - lMin);

                                    // Save in static vars so we don't have to search for this control linearly next
                                    // time
                                    mlSrcCache = mlSrc;
                                    iCtrlCache = j;

                                    fDidSomething = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            LogUtil1.LogEntryCoded(149, mlSrc.Name, iComponentType, iVol, fSet, fDidSomething);

            return fDidSomething;
        }


        #endregion


        #region Audio Source Handling


        /// <summary>
        /// On Vista and Windows 7 IWaveIn and IWaveOut can be mapped to one or both 
        /// of the DeviceStatus{Source = 1, Target = 2, Bidir = 3} endpoints. (SourceEndDev/TargetEndDev)
        /// 
        /// Target Endpoints are for Playback, and have a fader (master/volume) and meter control.
        /// These target endpoints in Windows Vista are actual endpoints and not to be confused with
        /// the concept of a waveOut device in XP.
        /// 
        /// Source endpoints are for Recording, and have a multiplexor control.
        /// </summary>
        /// <param name="lb"> The combo to add the names of the various combo options too. </param>
        /// <param name="ml"> The source mixer `Connections` and `Controls`. </param>
        /// <param name="fIncludeNone"> If we insert text of "None" to first in the combo. </param>
        public static void FillAudioSrcCombo(System.Windows.Forms.ComboBox lb, AsNative.IMixLine ml, bool fIncludeNone)
        {
            int i;
            AsNative.IMixLine mlSrc;
            int hr;
            string strName;

            if (FileVer.IsWinVistaOrLater())
            {
                // Here we use the RecMan device list not the Mixer line list because
                // for the mixer recording controls may preceed the actual hardware endpoints
                // and cause us to initialize the state control wrongly. - SR 2857, 2865, 2868
                int ctlNames = fIncludeNone ? 1 : 0;
                Wvm.FillWavePortInCombo(lb, ctlNames);
            }
            else
            {
                if (ml == null)
                    return;

                lb.Items.Clear();

                // First insert an empty string in the combo
                if (fIncludeNone)
                    UiCtrl.CtrlAddItem(lb, PageMgr.g_szNone);

                // Add the names of the rest to it
                int cConns = ml.Connections;
                for (i = 0; i < cConns; i++)
                {
                    mlSrc = ml.Source(/*Me:iparmInOut:*/ (short)i/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ hr/*iMe:iparmInOut*/);
                    if (mlSrc != null)
                    {
                        strName = ComponentName(mlSrc);
                        UiCtrl.CtrlAddItem(lb, strName);
                    }
                }
            }
        }

        /// <summary>
        /// Given a combo + item name.
        /// Select the listitem in the combo with that item name. Will deselect any other item in the list.
        /// </summary>
        /// <param name="cb"> The combo to select a list item in </param>
        /// <param name="strDevName"> The text to select </param>
        public static void SetIndexOfAudioSrcCombo(System.Windows.Forms.ComboBox cb, string strDevName)
        {
            LogUtil1.LogEntryCoded(139, 5915, strDevName);

            UiCtrl.SetListIndexOfText(cb, strDevName);
        }


        public static bool FindSynthAndAudioSrc(int maskDesired)
        {
            bool fMultSel = false;
            int src, retBits = 0, iCtrlMux = 0, i;
            AsNative.IMixLine mlMux, mlCtrl;

            mlMux = FindRecMuxOrMultiSelectCtrl(ref iCtrlMux, ref fMultSel);

            // no-mixer flag
            if (Profile.TestFlag(4096))
                return false;

            if (mlMux == null)
                return false;

            // Not settable if it is single source
            if (maskDesired == 3 && iCtrlMux != -1 && !fMultSel)
                return false;

            // How many conns in MUX
            src = mlMux.Connections;

            for (i = 0; i < src; i++)
            {
                mlCtrl = mlMux.Source(/*Me:iparmInOut:*/ (short)i/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ _/*iMe:iparmInOut*/);

                if (mlCtrl != null)
                {
                    if (mlCtrl.ComponentType == NativeConstants.MIXERLINE_COMPONENTTYPE_SRC_SYNTHESIZER)
                        retBits |= 1;
                    if (mlCtrl.ComponentType == NativeConstants.MIXERLINE_COMPONENTTYPE_SRC_WAVEOUT)
                        retBits |= 2;
                }
            }
            // Bit 1 is synth and bit 2 is wave out. All bits in maskDesired must be present.
            return (retBits & maskDesired) == maskDesired;
        }

        public static string GetNameOfMixerInputSource()
        {
            // Vista: Must be a wavein endpoint id in the mixer
            String strRet = "";
            if (FileVer.IsWinVistaOrLater())
            {
                strRet = Wvm.WaveNameIn(WaveInDevIdInOfMixer());
                // If the name is "", then were in legacy mode where we save out the source mixers
                // name in the reg
                if (!String.IsNullOrEmpty(strRet))
                    return strRet;
            }

            // no-mixer flag
            if (Profile.TestFlag(4096))
                return strRet;

            // The Xp way is to...
            // If the Mixer audio dev hasn't changed, then the last source used.
            // Needed for the device filter to support someone switching between USB speaker
            // and analog speakers. This will allow the switch source method to accomodate the
            // switch back and forth without resetting the source.
            int iDevIdOut = Wvm.MixerDevIdOut();
            // The saved source is used only while the mixer index and name both match the current
            // device, so switching devices does not apply a stale source.
            if (RegUtilAs.GetRegSettingLong(SZ_MxMixDev, -1) == iDevIdOut
                && RegUtilAs.GetRegSetting(SZ_MxMixDevName) == MxlineUtil.MixerDevName(iDevIdOut))
            {
                strRet = RegUtilAs.GetRegSetting(SZ_MxMixSrc);
                if (!String.IsNullOrEmpty(strRet))
                {
                    // selected item
                    if (GetMixlineSrc(strRet) == null)
                    {
                        RegUtilAs.SetRegSetting(SZ_MxMixSrc, "");
                        // get rid of invalid reg sz
                        strRet = "";
                    }
                }
            }

            // If there wasn't anything in the reg where to read recording input source,
            // then read the one from the mixer (because you need a valid one to set).
            if (String.IsNullOrEmpty(strRet))
            {
                strRet = GetNameOfDefaultMixerInputSource();
                // empty src
                if (!String.IsNullOrEmpty(strRet))
                {
                    // And since it's the right place, save it as if the user set it.
                    SetNameOfMixerInputSource(strRet);
                }
            }

            return strRet;
        }
        public static AsNative.IMixLine GetMixlineSrc(string SrcName)
        {
            int iAnyOnion = 0;
            bool fMultSel = false;
            AsNative.IMixLine ml;
            AsNative.IMixLine mlSrc;
            int i;


            ml = FindRecMuxOrMultiSelectCtrl(ref iAnyOnion, ref fMultSel);

            if (ml != null)
            {
                int c = ml.Connections;
                for (i = 0; i < c; i++)
                {
                    mlSrc = ml.Source(/*Me:iparmInOut:*/ (short)i/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ _/*iMe:iparmInOut*/);
                    if (null != mlSrc)
                    {
                        // Compared against the display name from ComponentName, the same form that
                        // is saved.
                        if (SrcName == ComponentName(mlSrc))
                        {
                            return mlSrc;
                        }
                    }
                }
            }
            return null;
        }


        // Return the name, but not needed otherwise.
        public static string GetNameOfSynthInputSource()
        {
            string strRet = "";
            bool fMultSel = false;
            int iAnyOnion = 0;

            AsNative.IMixLine ml = FindRecMuxOrMultiSelectCtrl(ref iAnyOnion, ref fMultSel);
            if (ml != null)
            {
                int c = ml.Connections;
                for (int i = 0; i < c; i++)
                {
                    AsNative.IMixLine mlSrc;
                    mlSrc = ml.Source(/*Me:iparmInOut:*/ (short)i/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ _/*iMe:iparmInOut*/);
                    if (mlSrc != null)
                    {
                        if (mlSrc.ComponentType == NativeConstants.MIXERLINE_COMPONENTTYPE_SRC_SYNTHESIZER)
                        {
                            strRet = ComponentName(mlSrc);
                            break;
                        }
                    }
                }
            }
            return strRet;
        }


        // strSrc must be component name, i.e. Synth reverb, Mix, etc.
        // This must set the Vista endpoint id even in compatibility mode for Vista, or
        // it will jump to VScene from Vista interfaces in Vscene.
        public static void SetNameOfMixerInputSource(string strSrc)
        {
            LogUtil1.LogEntryCoded(139, 5912, strSrc);
            if (FileVer.IsWinVistaOrLater())
            {
                // On Vista and later the device id is cached so later wave-in picks reuse this
                // choice and do not match by name again.
                m_iDevIdInMixerSrc = SynthMgr.DevIdOfName(strSrc, true, false);

                RegUtilAs.SetRegSetting(SZ_MxMixIn, strSrc);
            }
            else
            {
                int iDevIdOut = Wvm.MixerDevIdOut();
                RegUtilAs.SetRegSettingLong(SZ_MxMixDev, iDevIdOut);
                RegUtilAs.SetRegSetting(SZ_MxMixDevName, MixerDevName(iDevIdOut));
                RegUtilAs.SetRegSetting(SZ_MxMixSrc, strSrc);
            }
        }
        #endregion


        #region Volume of Mixer Input Source
        /// <summary>
        /// Stores the volume of the mixer input source in the registry.
        /// </summary>
        /// <param name="iSrcMix">1 mix, 2 synth, 3 audio tracks, 4 synth and audio tracks, 5 line-in</param>
        /// <param name="iVol">For the volume of the mixer input source to set.</param>
        public static void SetVolOfMixerInputSource(int iSrcMix, int iVol)
        {
            LogUtil1.LogEntryCoded(198, iSrcMix, iVol);

            // While Wvm.g_PlayCore is set, every source maps to the mix volume key.
            if (Wvm.g_PlayCore != null)
                iSrcMix = 1;
            switch (iSrcMix)
            {
                case 1: // mix
                    RegUtilAs.SetRegSettingLong(SZ_MxMixVol, iVol);
                    break;
                case 2: // synth
                    RegUtilAs.SetRegSettingLong(SZ_MxSynthVol, iVol);
                    break;
                case 3: // audio tracks
                    RegUtilAs.SetRegSettingLong(SZ_MxWaveVol, iVol);
                    break;
                // Source 4 is made of sources 2 and 3 and has no key of its own, so nothing is
                // stored.
                case 4: // synth and audio tracks
                    break;
                case 5: // line-in
                    RegUtilAs.SetRegSettingLong(PAGENAME_MxlineInVol, iVol);
                    break;
            }
        }

        /// <summary>
        /// Gets the stored volume of the mixer input source from the registry.
        /// </summary>
        public static int GetVolOfMixerInputSource(int iSrcMix)
        {
            if (Wvm.g_PlayCore != null)
                iSrcMix = 1;
            switch (iSrcMix)
            {
                case 1: // mix
                    // 64 is the default: mid-range on the 0..127 volume scale.
                    return RegUtilAs.GetRegSettingLong(SZ_MxMixVol, 64);
                case 2: // synth
                    return RegUtilAs.GetRegSettingLong(SZ_MxSynthVol, 64);
                case 3: // audio tracks
                    return RegUtilAs.GetRegSettingLong(SZ_MxWaveVol, 64);
                case 4: // synth and audio tracks
                    break;
                case 5: // line-in
                    return RegUtilAs.GetRegSettingLong(PAGENAME_MxlineInVol, 64);
            }
            // Unknown sources and source 4 return 0.
            return 0;
        }



        /// <summary>
        /// Selects the recording source of the mixer and sets the volume of its controls.
        /// </summary>
        /// <param name="iSrcMix">1 mix, 2 synth, 3 audio tracks, 4 synth and audio tracks, 5 line-in</param>
        /// <param name="iVolSrcParm">Volume to set, or -1 to use the stored volume</param>
        public static void MlSetAudioSrc(int iSrcMix, int iVolSrcParm)
        {
            int i, j, iCtrlMux = 0, lIndex, k;
            string strSrcName = null;
            bool fMuteImplied = false;
            AsNative.IMixLine mlMux, mlCtrl;
            AsNative.IMixCtrl mcCtrl = null;
            bool fMultSel = false;
            // 33 entries covers the mux positions that can appear in the selection bitmask.
            sbyte[] mpMuxToSrc = new sbyte[33];

            LogUtil1.LogEntryCoded(68, 1, iSrcMix, iVolSrcParm);

            mlMux = MxlineUtil.FindRecMuxOrMultiSelectCtrl(ref iCtrlMux, ref fMultSel);
            if (mlMux == null)
            {
                ErrMgr.DebugAssertFalseUlc(3163);
                return;
            }

            // If setting the src, then calc this now for fMuteImplied
            if (iSrcMix == 1)
            {
                // We need a name to look for ComponentTypes
                if (iCtrlMux != -1 || fMultSel)
                    strSrcName = GetNameOfMixerInputSource();
            }

            // If the iCtrlMux is found we build the map every time so
            // we don't have to pay for error correction
            if (iCtrlMux != -1)
            {
                MixlineBuildMpMuxToSrc(mlMux, iCtrlMux, mpMuxToSrc);

                // Get the multiselect data once for the mixer
                if (fMultSel)
                {
                    mcCtrl = mlMux.GetCtrl((short)iCtrlMux, out lIndex);
                    if (mcCtrl != null && lIndex == 0)
                    {
                        int valCur;
                        int hr = mcCtrl.GetIntValue((short)-1, out valCur);
                        if (hr != 0)
                            mcCtrl.GetIntValue((short)0, out valCur);
                        // On the multiselect path the current value must carry the top-bit flag.
                        // Otherwise bits cannot be set per source, so the function leaves without
                        // changing anything.
                        if ((valCur & Int32.MinValue) == 0)
                        {
                            ErrMgr.DebugAssertFalseUlc(6372);
                            return;
                        }

                    }
                    else
                    {
                        ErrMgr.DebugAssertFalseUlc(1258);
                        return;
                    }
                }
            }


            // Set iValueNew
            int iValueNew = ~Int32.MaxValue;

            int cSources = mlMux.Connections;
            LogUtil1.LogEntryCoded(68, 2, iCtrlMux, fMultSel, cSources);


            for (i = 0; i < cSources; i++)
            {
                // -1 means no stored volume was picked for this source. It is replaced by 64 if
                // the source is still to be enabled.
                int mValue = -1;

                int lConn;
                mlCtrl = mlMux.Source( /*Me:iparmInOut:*/ (short)i/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ lConn/*iMe:iparmInOut*/);
                if (null != mlCtrl)
                {
                    fMuteImplied = false;
                    int iComponentType = mlCtrl.ComponentType;

                    // Set the value to set the mux to
                    if (iSrcMix == 4)
                    {
                        if (NativeConstants.MIXERLINE_COMPONENTTYPE_SRC_SYNTHESIZER == iComponentType)
                        {
                            fMuteImplied = true;
                            mValue = GetVolOfMixerInputSource(2);
                            LogUtil1.LogEntryCoded(68, 3, 4, i, mValue);
                        }
                        else if (NativeConstants.MIXERLINE_COMPONENTTYPE_SRC_WAVEOUT == iComponentType)
                        {
                            fMuteImplied = true;
                            mValue = GetVolOfMixerInputSource(3);
                            LogUtil1.LogEntryCoded(68, 4, 4, i, mValue);
                        }
                    }
                    else
                    {
                        if (iSrcMix == 1)
                        {
                            // have to check component names because there just isn't a dedicated mixer source SrcType
                            // like wave, synth and line have.
                            // Without a mux or multiselect control every source is taken.
                            fMuteImplied = ComponentName(mlCtrl) == strSrcName
                                || (iCtrlMux == -1 && !fMultSel);
                        }
                        else if (iSrcMix == 2)
                        {
                            fMuteImplied = NativeConstants.MIXERLINE_COMPONENTTYPE_SRC_SYNTHESIZER == iComponentType;
                        }
                        else if (iSrcMix == 3)
                        {
                            fMuteImplied = NativeConstants.MIXERLINE_COMPONENTTYPE_SRC_WAVEOUT == iComponentType;
                        }
                        else if (iSrcMix == 5)
                        {
                            fMuteImplied = NativeConstants.MIXERLINE_COMPONENTTYPE_SRC_LINE == iComponentType;
                        }

                        if (fMuteImplied)
                        {
                            mValue = GetVolOfMixerInputSource(iSrcMix);
                            LogUtil1.LogEntryCoded(68, 5, iSrcMix, i, mValue);
                        }
                    }

                    // Bug: 9322 iVolSrcParm will always override mValue unless -1
                    if (iVolSrcParm != -1)
                    {
                        mValue = iVolSrcParm;
                    }

                    if (fMuteImplied && mValue == -1)
                    {
                        ErrMgr.DebugAssertFalseUlc(7527);
                        mValue = 64;
                    }


                    if (iCtrlMux != -1)
                    {
                        // get the bit for the src
                        if (fMultSel)
                        {
                            j = MpSrcToMux(mpMuxToSrc, i);
                            // A source missing from the map cannot be given a bit, so the whole
                            // update stops before any selection is written.
                            if (j < 0)
                            {
                                ErrMgr.DebugAssertFalseUlc(1259);
                                return;
                            }
                            if (fMuteImplied)
                                iValueNew |= (1 << j);
                            else
                                iValueNew &= ~(1 << j);
                        }

                        // A single-select mux takes the map position of the chosen source
                        // directly.
                        if (fMuteImplied && !fMultSel)
                            SetMxlineMuxSrc(mlMux, iCtrlMux, i, mpMuxToSrc);
                    }

                    // Set switch and slider of every control of the source
                    for (k = 0; k < mlCtrl.Controls; k++)
                    {
                        AsNative.IMixCtrl mc = mlCtrl.GetCtrl(/*Me:iparmInOut:*/ (short)k/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ j/*iMe:iparmInOut*/);
                        if (j == 0)
                        {
                            int lMin, lMax;
                            lMin = mc.Min;
                            lMax = mc.Max;
                            // Mute switches are only driven when there is no single-select mux to
                            // pick the source.
                            if (iCtrlMux == -1 || fMultSel)
                            {
                                if (IsMuteCtrl(mc))
                                {
                                    // unmute the selected source, mute the others
                                    int iMute;
                                    // The unselected sources are muted by writing the control's
                                    // max. The selected one gets min to unmute it.
                                    if (fMuteImplied) // unmute
                                        iMute = lMin;
                                    else // mute
                                        iMute = lMax;

                                    SetMxLineVal(mlCtrl, -1, k, -1, iMute);
                                    LogUtil1.LogEntryCoded(68, 6, i, k, iMute);

                                }
                            }

                            if (IsVolOrFaderCtrl(mc))
                            {
                                int iValueNewFader;

                                if (fMuteImplied)
                                    iValueNewFader = lMax * mValue / 127;
                                else
                                    iValueNewFader = lMin;

                                SetMxLineVal(mlCtrl, -1, k, -1, iValueNewFader);
                                LogUtil1.LogEntryCoded(68, 7, i, k, iValueNewFader);
                            }
                        }
                    }
                }

                // A single-select mux can only have one source, so the loop stops at the first
                // selected source.
                if (fMuteImplied && iCtrlMux != -1 && !fMultSel)
                    break;
            }


            if (mcCtrl != null)
            {
                // Set multi-or-single select control for wave-in/mix-out
                // SR 2865
                // We want to call once on the Mux and once on the list if
                // this a multiselect combo.
                if (mcCtrl.SetIntValue(-1, iValueNew) != 0)
                    mcCtrl.SetIntValue(0, iValueNew);
            }

            MxlineUtil.LogMxline(mlMux, 0);
        }


        /// <summary>
        /// Makes a list of which src the mux is for each contro
        /// If the src does not exist on an even mux control, a different mux is inserted.
        /// This is reasonable on mixers where a different source can map to a mux control
        /// depending on some other src's value being set. This prevents control misalignment.
        /// </summary>
        public static void MixlineBuildMpMuxToSrc(AsNative.IMixLine mx, int iCtrlMux, sbyte[] mpMuxToSrc)
        {
            int i, j, iCtrl, iSLeft, iSRight, iAnyOnion, cConn;
            AsNative.IMixCtrl mc;
            string strNames = null;

            // Loop thru mpMuxToSrc, fill it with 1:1
            for (i = 0; i <= mpMuxToSrc.GetUpperBound(0); i++)
                mpMuxToSrc[i] = (sbyte)i;

            mc = mx.GetCtrl((short)iCtrlMux, out iAnyOnion);
            if (iAnyOnion == 0)
            {
                // The mux item names come back as one comma-separated string. The whole-control
                // read (-1) is tried first, then channel 0.
                int hr = mc.GetStrValue((short)-1, out strNames);
                if (hr != 0)
                {
                    hr = mc.GetStrValue((short)0, out strNames);
                    if (hr != 0)
                    {
                        return;
                    }
                }

                cConn = mx.Connections;

                for (iCtrl = 0; iCtrl < cConn; iCtrl++)
                {
                    AsNative.IMixLine ml = mx.Source(/*Me:iparmInOut:*/ (short)iCtrl/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ iAnyOnion/*iMe:iparmInOut*/);
                    string strName = ml.Name;
                    iSLeft = -1;
                    j = 0;
                    // Walks the comma-separated names, comparing each against the source line
                    // name. A match at position j maps mux entry j to source iCtrl. A name after
                    // the final comma is never compared, because only text ending in a comma is
                    // checked.
                    do
                    {
                        iSRight = strNames.IndexOf(',', (iSLeft + 1));
                        if (iSRight > iSLeft)
                        {
                            // The length check comes before Substring so an exact-length match is
                            // needed. A name that is only a prefix of a longer item does not
                            // match.
                            if (iSRight - iSLeft - 1 == strName.Length)
                            {
                                if (strNames.Substring((iSLeft + 1), iSRight - iSLeft - 1) == strName)
                                {
                                    mpMuxToSrc[j] = (sbyte)iCtrl;
                                    break;
                                }
                            }
                            iSLeft = iSRight;
                            j++;
                        }
                        else
                            break;
                    } while (j < cConn);
                }
            }
        }

        /// <summary>
        /// Find iSrc in mpMuxToSrc, returns iSrcxxx, -1 if not found
        /// The iSrc must have existed in the mux for the fader+switch pair to be active.
        /// If the user changes to a different version of the same driver/hardware, then other controls may be added
        /// which confuses our crude searching method.
        /// </summary>
        /// <param name="mpMuxToSrc"></param>
        /// <param name="iSrc"></param>
        /// <returns></returns>
        public static int MpSrcToMux(sbyte[] mpMuxToSrc, int iSrc)
        {
            int iCtrl;
            for (iCtrl = 0; iCtrl <= mpMuxToSrc.GetUpperBound(0); iCtrl++)
            {
                if (iSrc == mpMuxToSrc[iCtrl])
                    return iCtrl;
            }
            ErrMgr.DebugAssertFalseUlc(1260);
            return -1;
        }


        /// <summary>
        /// To restore the mixer state, we call this function during find.
        /// </summary>
        /// <param name="iSrc"> iSrc is the desired starting mixer line, our index starts at zero. </param>
        public static void MlSaveAudioSrcState(int iSrc, AsNative.IMixLine ml,
                                        int[] rgIndecies, int[] rgValues, ref int irgNext)
        {
            if (ml == null)
            {
                return;
            }

            // Get the controls
            int cCtrls = ml.Controls;

            // Only if you have 64 or less will it be transferred because iSrc
            if (cCtrls > 63)
                cCtrls = 63; // just being pedantic to Vista+

            int j, cChans;
            for (j = 0; j < cCtrls; j++)
            {
                AsNative.IMixCtrl mc;
                int hr;

                mc = ml.GetCtrl(/*Me:iparmInOut:*/ (short)j/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ _/*iMe:iparmInOut*/);
                int val;

                // Don't dump out meter or custom controls
                int iCtrlClass = mc.ControlType & MIXERCONTROL_CT_CLASS_MASK;
                if (iCtrlClass != MIXERCONTROL_CT_CLASS_METER && iCtrlClass != MIXERCONTROL_CT_CLASS_CUSTOM)
                {
                    cChans = ml.Channels;
                    // Only if you have 8 or less will it be transferred
                    if (cChans > 7)
                        cChans = 7; // just being pedantic to Vista+

                    // Loop through channels, grab current values
                    for (int i = 0; i < cChans; i++)
                    {
                        int iRestoreIdx = i + 1;
                        hr = mc.GetIntValue(/*Me:iparmInOut:*/ (short)i/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ val/*iMe:iparmInOut*/);

                        // If this fails, then try to get the master value of the control instead
                        if (hr != 0 && i == 0)
                        {
                            hr = mc.GetIntValue(/*Me:iparmInOut:*/ (short)-1/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ val/*iMe:iparmInOut*/);
                            // Once the per-channel read has failed, the whole-control value is
                            // taken through channel -1 and the loop is forced to end. So this
                            // control stores a single entry with slot 0, which the restore side
                            // detects through its low 3 bits.
                            i = cChans - 1;
                            iRestoreIdx = 0; // Just x.X00 for MASTER
                        }

                        // Check for room
                        if (irgNext >= rgIndecies.GetUpperBound(0))
                        {
                            ErrMgr.DebugAssertFalseUlc(1261);
                            return;
                        }

                        // This involves bits in the top word to be transferred as well, which is safe on Vista+,
                        // See DevAudioIn::RunIt.

                        // Save out index
                        iRestoreIdx = ((iSrc * 64 + j) * 8) + iRestoreIdx;
                        LogUtil1.LogEntryCoded(103, irgNext, StrUtl.HexStr(iRestoreIdx), ValOfMuxOrMultiSelectCtrl(val));

                        // Setup restore index
                        rgIndecies[irgNext] = iRestoreIdx;

                        // save out value
                        rgValues[irgNext] = val;

                        // Incr out counter
                        irgNext++;
                    }
                }
            }

            // Now children
            int cConns = ml.Connections;
            // Child indices become the iSrc of the next level, so they are capped to keep iSrc *
            // 64 within its field.
            if (cConns > 63)// => iSrc will be too large
                cConns = 63;
            for (int iLine = 0; iLine < cConns; iLine++)
            {
                AsNative.IMixLine mlChild;
                int hr;
                mlChild = ml.Source(/*Me:iparmInOut:*/ (short)iLine/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ hr/*iMe:iparmInOut*/);
                MlSaveAudioSrcState(iLine, mlChild, rgIndecies, rgValues, ref irgNext);
            }
        }

        // ****************************************************************************
        // Function: MlSetAudioSrcState(ml, iSrc, &rgIndecies, &rgValues, irgNext, cCtrlVals)
        // Purpose:  Restore the audio source to saved state
        // Inputs:   iSrc - iSrc is the ceiling mixer line (we index src at 0)
        //           ml - IMixLine ctrl that we need to get to
        //           rgIndecies - array to read index info into
        //           rgValues - array to read values info into
        //           irgNext - next int readable from rgIndecies
        //           cCtrlVals - count of how many controls we read in
        // ****************************************************************************
        public static void MlSetAudioSrcState(int iSrc, AsNative.IMixLine ml,
                                               int[] rgIndecies, int[] rgValues, ref int irgNext,
                                               int cCtrlVals, bool fLogAll)
        {

            if (ml == null)
            {
                return;
            }

            // Get the controls
            if (fLogAll)
                LogUtil1.LogEntryCoded(104, ml.Name, ml.Channels, ml.Connections, ml.Controls, irgNext);

            int cCtrls = ml.Controls;

            // Only if you have 64 or less will it be transferred because iSrc
            if (cCtrls > 63)
                cCtrls = 63; // just being pedantic to Vista+
            int hr;

            for (int iCtrl = 0; iCtrl < cCtrls; iCtrl++)
            {
                AsNative.IMixCtrl mc = ml.GetCtrl(/*Me:iparmInOut:*/ (short)iCtrl/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ hr/*iMe:iparmInOut*/);
                int iCtrlType;
                iCtrlType = mc.ControlType;

                // Meter and custom controls were not saved
                int iCtrlClass = iCtrlType & MIXERCONTROL_CT_CLASS_MASK;
                if (iCtrlClass != MIXERCONTROL_CT_CLASS_METER && iCtrlClass != MIXERCONTROL_CT_CLASS_CUSTOM)
                {
                    int iChanMin;

                    int iChanMax = ml.Channels - 1;

                    // Only if you have 8 or less will it be transferred
                    if (iChanMax > 6)
                        iChanMax = 6; // just being pedantic to Vista+

                    // Which of the two modes are we in? do we set only one value
                    // or the entire mixer line.  Because of the way we write out
                    // state data, if the bit isn't set then there wasn't enough
                    // room.  Otherwise, we were a mixer line and wrote out multiple
                    // values
                    if ((rgIndecies[irgNext] & (8 - 1)) == 0)
                    {
                        iChanMin = -1;
                        iChanMax = -1;
                    }
                    else
                    {
                        iChanMin = 0;
                    }

                    // Loop through channels, set current values
                    for (int iChan = iChanMin; iChan <= iChanMax; iChan++)
                    {
                        int iValue = ValOfMuxOrMultiSelectCtrl(rgValues[irgNext]);

                        // Get the x.yy.xx index bits
                        int iMixIndex = rgIndecies[irgNext];

                        // The saved value must belong to this place
                        if (iSrc != (iMixIndex / (64 * 8))
                            || iCtrl != ((iMixIndex / (8)) & (64 - 1))
                            || (iChan + 1) != (iMixIndex & (8 - 1)))
                        {
                            ErrMgr.DebugAssertFalseUlc(1263);
                            LogUtil1.LogEntryCoded(106, iSrc, irgNext, StrUtl.HexStr(rgIndecies[irgNext]));
                            return;
                        }

                        hr = mc.SetIntValue(/*Me:iparmInOut:*/ (short)iChan/*iMe:iparmInOut*/, iValue);
                        if (fLogAll)
                            LogUtil1.LogEntryCoded(105, iSrc, iCtrl, iChan, StrUtl.HexStr(rgIndecies[irgNext]), iValue, hr);

                        // This might work to set the entire control if the sub channel is selected incorrectly
                        // should probably fix data instead.
                        if (hr != 0)
                            if (iCtrlType != MIXERCONTROL_CONTROLTYPE_MUX &&
                                iCtrlType != MIXERCONTROL_CONTROLTYPE_MIXER &&
                                iChan == -1 && ml.Channels > 1)
                            {
                                for (int i = 0; i < ml.Channels; i++)
                                {
                                    hr = mc.SetIntValue(/*Me:iparmInOut:*/ (short)i/*iMe:iparmInOut*/, iValue);
                                    if (hr != 0)
                                        break;
                                }
                            }

                        irgNext++;
                        // cCtrlVals is the number of entries that were read in. Past it, the
                        // arrays hold no saved data for this walk.
                        if (irgNext > cCtrlVals)
                        {
                            ErrMgr.DebugAssertFalseUlc(1263);
                            LogUtil1.LogEntryCoded(106, iSrc, irgNext, StrUtl.HexStr(rgIndecies[irgNext]));
                            return;
                        }
                    }
                }
            }

            // Now children
            int cConns = ml.Connections;
            if (cConns > 63)// => iSrc will be too large
                cConns = 63;
            for (int iLine = 0; iLine < cConns; iLine++)
            {
                AsNative.IMixLine mlChild;
                mlChild = ml.Source(/*Me:iparmInOut:*/ (short)iLine/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ hr/*iMe:iparmInOut*/);
                MlSetAudioSrcState(iLine, mlChild, rgIndecies, rgValues, ref irgNext, cCtrlVals, fLogAll);
            }
        }

        /// <summary>
        /// Get multiselect array information.
        /// </summary>
        /// <param name="valCur"></param>
        /// <returns></returns>
        public static int ValOfMuxOrMultiSelectCtrl(int valCur)
        {
            // Only a value with the top bit set is read as a selection bitmask. Any other value
            // passes through unchanged.
            if ((valCur & Int32.MinValue) == 0)
                return valCur;
            else
            {
                // The top bit alone, with no source bit set, means nothing is selected and maps to
                // -1.
                if (valCur == Int32.MinValue)
                    return -1;
                else
                {
                    int iShiftSteps = 0;
                    // Returns the index of the lowest set bit. For example 0x80000004 shifts twice
                    // and returns 2. The loop always ends, because the top bit is set.
                    if (0 == (valCur & 1))
                    {
                        while (0 == (valCur & 1))
                        {
                            valCur = valCur >> 1;
                            iShiftSteps++;
                        }
                    }
                    return iShiftSteps;
                }
            }
        }

        /// <summary>
        /// Get the src of the current mux ctrl using the map.
        /// </summary>
        /// <param name="mx"></param>
        /// <param name="iCtrlMux"></param>
        /// <param name="mpMuxToSrc"></param>
        /// <returns></returns>
        public static int MixlineSrcOfMux(AsNative.IMixLine mx, int iCtrlMux, sbyte[] mpMuxToSrc)
        {
            int iVal, iVal_, iShiftedBits;

            int hr;
            AsNative.IMixCtrl mc = mx.GetCtrl((short)iCtrlMux, out hr);
            hr = mc.GetIntValue((short)-1, out iVal);
            if (hr != 0)
            {
                hr = mc.GetIntValue((short)0, out iVal);
                if (hr != 0)
                {
                    ErrMgr.DebugAssertFalseUlc(1264);
                    return -1;
                }
            }

            iVal_ = iVal;
            // Same bitmask decoding as ValOfMuxOrMultiSelectCtrl. A plain value is used directly
            // as the mux position.
            if ((iVal & Int32.MinValue) != 0)
            {
                if (iVal == Int32.MinValue)
                    return -1;

                iShiftedBits = 0;
                if (0 == (iVal & 1))
                {
                    while (0 == (iVal_ & 1))
                    {
                        iVal_ = iVal_ >> 1;
                        iShiftedBits++;
                    }
                }
                iVal = iShiftedBits;
            }

            // Get the ctrl num from the bit set for multiselect controls
            if (iVal >= 0 && iVal <= ((mpMuxToSrc).GetUpperBound(0)))
                return mpMuxToSrc[iVal];
            return -1;
        }


        /// <summary>
        /// Is the source position in the mixer on for the mixer line multiselect
        /// control?
        /// </summary>
        /// <param name="mxCtrl"> mixer line multiselect control </param>
        /// <param name="iSrc"> the source in the mixer control we should check </param>
        /// <returns> Is the given source enabled? </returns>
        public static bool IsMultiSelectSrcSelected(AsNative.IMixCtrl mxCtrl, int iSrc)
        {
            int iValOrBits, valCur;

            if (MIXERCONTROL_CONTROLTYPE_MIXER != mxCtrl.ControlType)
            {
                ErrMgr.DebugAssertFalseUlc(6367);
                return false;
            }

            int hr;
            hr = mxCtrl.GetIntValue((short)-1, out valCur);
            if (hr != 0)
            {
                hr = mxCtrl.GetIntValue((short)0, out valCur);
                if (hr != 0)
                {
                    ErrMgr.DebugAssertFalseUlc(6368);
                    return false;
                }
            }

            // A multiselect value is expected to carry the top bit. Without it the value cannot be
            // read as a bitmask, so the answer is false.
            if ((valCur & Int32.MinValue) == 0)
            {
                mxCtrl.GetIntValue((short)-1, out valCur);
                ErrMgr.DebugAssertFalseUlc(6369);
                return false;
            }

            // Return value
            return ((1 << iSrc) & valCur) != 0;

        }

        #endregion


        public static void WarnIfWaveOutIsNotMixer()
        {
            // Only warns when there is more than one mixer and no play wave is present. Once the
            // user picks "don't show again" with Yes, the warning is skipped for the rest of the
            // session.
            if (g_cMixerDevices > 1 && WOut.PlayWave() == null)
            {
                int iDevIdOutTmp = Wvm.MixerDevIdOfWaveInOut(Wvm.WaveDevIdOut(), false);

                if (iDevIdOutTmp != Wvm.MixerDevIdOut() && iDevIdOutTmp != -1 && !m_fDontWarnMixOutMixmatch)
                {
                    DlgMsg msg = new DlgMsg(130);
                    msg.AddLine("Warning:  Your Audio Mixing device is set to be different than your Audio Out device.\r\n"
                        + "Do you want to change your Audio Mixing device to be the same as your Audio Out device?");
                    if (msg.ShowFormCentered() == DialogResult.Yes)
                    {
                        Wvm.SetMixerDevIdOut(iDevIdOutTmp);
                        if (msg.DontShowAgainPressed())
                            m_fDontWarnMixOutMixmatch = true;
                    }
                }
            }
        }


        // Read the mixer input source name from Line-In or Mix (along with AV or other variants)
        private static string GetNameOfDefaultMixerInputSource()
        {
            int iAnyOnion = 0;
            bool fMultSel = false;

            string strRet = "";
            AsNative.IMixLine mmCtrl = MxlineUtil.FindRecMuxOrMultiSelectCtrl(
                ref iAnyOnion, ref fMultSel);
            // no-mixer flag
            if (mmCtrl != null && !Profile.TestFlag(4096))
            {
                // Candidates are tried in array order, so earlier entries take priority. Each is
                // matched as a case-insensitive substring of the source display names.
                foreach (string strNameMixSrc in m_rgstrNameMixSrc)
                {
                    if (FindMixerSrc(mmCtrl, strNameMixSrc, ref strRet))
                    {
                        LogUtil1.LogEntryCoded(98, strRet);
                        break;
                    }
                }
            }
            LogUtil1.LogEntryCoded(139, 5913, strRet);
            return strRet;
        }

        /// <summary> Given a ml mixer, searh for and destructively
        /// set pstrResult to null if not found </summary>
        /// <param name="ml">Mixer line to search</param>
        /// <param name="strSrcFind">String to search for, not case sensitive</param>
        /// <param name="strResult">String found</param>
        /// <returns></returns>

        private static bool FindMixerSrc(AsNative.IMixLine ml, string strSrcFind, ref string strResult)
        {
            strSrcFind = strSrcFind.ToUpper();
            int i;
            string strTemp;

            int cConns = ml.Connections;
            for (i = 0; i < cConns; i++)
            {
                AsNative.IMixLine mlSrc;
                mlSrc = ml.Source( /*Me:iparmInOut:*/ (short)i/*iMe:iparmInOut*/, out /*Me:iparmInOut:*/ _/*iMe:iparmInOut*/);
                if (mlSrc != null)
                {
                    strTemp = MxlineUtil.ComponentName(mlSrc);
                    strResult = strTemp;
                    // A substring match, so "MIXER" can also match other names that contain it.
                    if (strResult.ToUpper().IndexOf(strSrcFind) >= 0)
                    {
                        return !String.IsNullOrEmpty(strResult);
                    }
                }
            }
            // On failure strResult is reset to empty, even if a name was assigned during the loop.
            strResult = "";
            return !String.IsNullOrEmpty(strResult);
        }

        /// <summary>
        /// Set the src of the mixer line mux
        /// </summary>
        /// <param name="mx">The mixer line of the mux</param>
        /// <param name="iCtrlMux">The control index that is the mux</param>
        /// <param name="iSrc">iSrc is the source to multiselect low bit pulse at</param>
        /// <param name="mpMuxToSrc">Map</param>
        private static void SetMxlineMuxSrc(AsNative.IMixLine mx, int iCtrlMux, int iSrc, sbyte[] mpMuxToSrc)
        {
            int iCtrl = 0;
            // Writes the mux position mapped to iSrc. If no position maps to it, nothing is
            // written.
            for (iCtrl = 0; iCtrl <= mpMuxToSrc.GetUpperBound(0); iCtrl++)
            {
                if (mpMuxToSrc[iCtrl] == iSrc)
                {
                    SetMxLineVal(mx, -1, iCtrlMux, -1, iCtrl);
                    LogUtil1.LogEntryCoded(68, 8, iCtrlMux, iCtrl);
                    return;
                }
            }
            ErrMgr.DebugAssertFalseUlc(1265);
        }

    }// class
}// namespace
