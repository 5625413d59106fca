/*
 * Reads start-up options and writes a diagnostic log with function-level tracing. ReadCmdLine runs
 * at start-up. It merges the startup key state, registry bits and command-line switches into one
 * logging trigger, writes the switch results to registry settings, and calls LogStart when a
 * trigger is found. LogStart marks logging active, opens a log file and writes a long header about
 * the environment and registry. After that, FuncEnter and FuncExit append nested trace lines,
 * sharing the depth counter m_iLevel. The m_flags bit field holds the log-all, window-message and
 * no-help options, and LogExceptionAlwaysUlc forces a log open to record one exception and then
 * closes it.
 */
using System;
using System.Drawing;
using System.Reflection;  //Assembly, BindingFlags
using Microsoft.Win32;     //RegistryKey
using System.Text;  //StringBuilder
using System.Windows.Forms;
using AsBase;

namespace astudio
{
    public sealed partial class Profile
    {
        /// <summary>
        /// Mask of keys held at start-up, read by ReadCmdLine: bit 0x0001 is reported as Shift and
        /// bit 0x0002 as Ctrl when the log cause is chosen, and 0x0002 also turns on log-all.
        /// </summary>
        public static Byte g_iKeysPressedAtStartup;

        /// <summary>
        /// Every trace, screen and header-guard method checks this; while it is false they do
        /// nothing, and while it is true ReadCmdLine will not start a second log.
        /// </summary>
        private static Boolean m_fLoggingActive = false;
        private static Boolean m_fCmdLineHasPlayAfterInit = false;
        private static Boolean m_fCmdLineHasSong = false;
        /// <summary>
        /// Re-entry guard for LogExceptionAlwaysUlc, so a nested call made during its open, log and
        /// close sequence is dropped instead of recursing.
        /// </summary>
        private static Boolean m_fLogExceptionAlwaysOnStack = false;
        /// <summary>
        /// Option bits tested with the FL_ masks; all start clear, so help is on and log-all and
        /// window-message logging are off until ReadCmdLine or a setter changes them.
        /// </summary>
        private static int m_flags = 0;

        /// <summary>
        /// Value 4 is bit 2, which IsLogAllActive reads by shifting right by 2; ReadCmdLine also
        /// reuses the value 4 as its View/Options trigger code.
        /// </summary>
        private const int FL_LogAll = 4;
        private const int FL_Profile = 0x10;
        /// <summary>
        /// Inverted sense: a set bit means help is off, which IsHelpActive reports by negating bit
        /// 5.
        /// </summary>
        private const int FL_NoHelp = 0x20;
        private const int FL_LogWinMsgs = 0x40;

        private static String m_strLogPath;
        /// <summary>
        /// Current trace nesting depth; FuncEnter logs it then increments, FuncExit decrements then
        /// logs, so an entry and its matching exit show the same number.
        /// </summary>
        private static int m_iLevel;
        private static int m_wTestFlags;
        private static Boolean m_fInPlaybackTimerHook;
        private static int m_msecEventPrev;
        private static int m_msecEventFile;
        private static int m_iFileRecord;
        private static int m_iFilePlayback;
        private static int m_iLineMacro;
        private static int m_iFileMacro;
        private static String m_strProgIdHtmRestore;

        public Profile()
        {
        }

        public const int PLAYBACK_Remark = 0;
        public const int PLAYBACK_Tab = 1;
        public const int PLAYBACK_MidiEvent = 2;
        public const int PLAYBACK_Button = 3;
        public const int PLAYBACK_FileOpenSong = 4;
        public const int PLAYBACK_FileSaveSong = 5;
        public const int PLAYBACK_SetPort = 6;
        public const int PLAYBACK_SetTestFlag = 7;
        public const int PLAYBACK_MouseUp = 8;
        public const int PLAYBACK_FileMenu = 19;
        public const int PLAYBACK_EditMenu = 20;
        public const int PLAYBACK_CreateTrackMenu = 21;
        public const int PLAYBACK_MouseDown = 22;
        public const int PLAYBACK_ChainMacro = 30;
        public const int PLAYBACK_NewBookmark = 7;
        public const int PLAYBACK_MixCopyToNewTrack = 9;
        public const int PLAYBACK_GotoBookmark = 0x0a;
        public const int PLAYBACK_Position = 0x0b;
        public const int PLAYBACK_WavePitch = 0x0d;
        public const int PLAYBACK_WaveVolume = 0x0e;
        public const int PLAYBACK_MixEcho = 0x0f;
        public const int PLAYBACK_MixEchoCount = 0x10;
        public const int PLAYBACK_WaveQuality = 0x11;
        public const int PLAYBACK_WaveZoom = 0x12;
        public const int PLAYBACK_SampleQuality = 0x18;
        public const int PLAYBACK_SampleAdd = 0x19;
        public const int PLAYBACK_SampleImport = 0x1a;
        public const int PLAYBACK_CoreListBox = 0x1b;
        public const int PLAYBACK_BookBack = 0x1c;
        public const int PLAYBACK_MinMax = 0x1d;
        public const int PLAYBACK_LoadPTool = 0x1f;
        public const int PLAYBACK_MixEchoTime = 0x20;
        public const int PLAYBACK_MixSaveMix = 0x21;
        public const int PLAYBACK_MixStereoCheck = 0x22;
        public const int PLAYBACK_TrackMenu = 35;
        public const int PLAYBACK_ViewMenu = 36;
        public const int PLAYBACK_HelpMenu = 37;
        public const int PLAYBACK_PracticeMenu = 38;
        public const int PLAYBACK_WaveFilter = 39;

        /// <summary>
        /// Single-bit test flags, combined with OR and checked through TestFlag; each occupies its
        /// own bit from 0x0001 to 0x1000, with ForceTest far above them at 0x100000.
        /// </summary>
        public const int TFLAG_NoMidiIn = 0x0001;
        public const int TFLAG_NoMidiOut = 0x0002;
        public const int TFLAG_NoAudioIn = 0x0004;
        public const int TFLAG_NoAudioOut = 0x0008;
        public const int TFLAG_HaltOnAsserts = 0x0010;
        public const int TFLAG_8BitAudioOnly = 0x0020;
        public const int TFLAG_HalfDuplexMIDI = 0x0040;
        public const int TFLAG_HalfDuplexWave = 0x0080;
        public const int TFLAG_HalfDuplexMidiOutWaveOut = 0x0100;
        public const int TFLAG_BadMixerPort = 0x0200;
        public const int TFLAG_HalfDuplexMidiInWaveOut = 0x0400;
        public const int TFLAG_HalfDuplexMidiOutWaveIn = 0x0800;
        public const int TFLAG_NoMxlineSrc = 0x1000;
        public const int TFLAG_ForceTest = 0x100000;
        /// <summary>
        /// Union of ForceTest with the five half-duplex bits: 0x100000 + 0x0800 + 0x0400 + 0x0100 +
        /// 0x0080 + 0x0040 = 0x100DC0; the no-port, assert, 8-bit, mixer and line-source bits are
        /// not included.
        /// </summary>
        public const int TFLAG_TestAll = 0x100DC0;

        /// <summary>
        /// Ports pair input and output per device kind: MIDI uses 0 and 1, wave audio 2 and 3, with
        /// input always even and output odd.
        /// </summary>
        public const int PORT_MIDI_OUT = 1;
        public const int PORT_MIDI_IN = 0;
        public const int PORT_WAVE_OUT = 3;
        public const int PORT_WAVE_IN = 2;

        /// <summary>
        /// Separate bits, so both can be set in one flag word.
        /// </summary>
        public const int LOGREG_Exists = 0x0001;
        public const int LOGREG_LocalMachine = 0x0002;

        public const String STR_HTMLFILE = "htmlfile";
        public const String STR_ShellExplorerCurVer = "Shell.Explorer\\CurVer";
        public const String STR_ClassIdShldocvw = "{EAB22AC3-30C1-11CF-A7EB-0000C05BAE0B}";
        public const int NEED_PLAYBACK_TIME = -1;

        public const double MEM_COMMIT_DEFAULT = 10.0f;

        public static Boolean IsLoggingActive()
        {
            return m_fLoggingActive;
        }

        public static Boolean IsLogAllActive()
        {
            // True when bit 2 (value 4, FL_LogAll) is set; for example m_flags = 0x24 gives (0x24
            // >> 2) & 1 = 1.
            return ((m_flags >> 2) & 1) != 0;
        }

        public static Boolean IsLogWinMsgsActive()
        {
            // Bit 6 is FL_LogWinMsgs (0x40).
            return ((m_flags >> 6) & 1) != 0;
        }

        public static Boolean IsHelpActive()
        {
            // Moves FL_NoHelp down to bit 0 and inverts it, so help counts as active only while
            // that bit is clear; m_flags = 0x20 gives ~1 & 1 = 0, false.
            return (~(m_flags >> 5) & 1) != 0;
        }

        public static void SetLoggingActive(Boolean f)
        {
            // Only changes the flag; unlike LogStart it opens no file and writes no header.
            m_fLoggingActive = f;
        }

        public static Boolean CmdLineHasPlayAfterInit()
        {
            return m_fCmdLineHasPlayAfterInit;
        }

        public static Boolean CmdLineHasSong()
        {
            return m_fCmdLineHasSong;
        }

        public static Boolean TestFlag(Int32 iFlag)
        {
            // True if any bit of iFlag is set in m_wTestFlags, so a multi-bit mask such as
            // TFLAG_TestAll passes when just one of its bits is on.
            return (Boolean)((m_wTestFlags & iFlag) != 0);
        }

        public static void ReadCmdLine()
        {
            Int32 iCmdLen;
            Int32 iTemp;
            String strArg;
            String strParm, s, strVersion;
            // l is the logging trigger. It starts as the key mask, and each later trigger
            // overwrites it instead of OR-ing into it, so the last one wins: registry bit 166
            // gives 4, /LOG gives 8 and /LOGALL gives 16.
            Int32 l = g_iKeysPressedAtStartup;
            if ((l & 0x0002) != 0)  //VK_RCONTROL 
                m_flags = m_flags | FL_LogAll;

            // Replaces the whole key mask with 4, which later selects the View/Options cause; it
            // does not itself set the log-all flag.
            if (RegUtilAs.TestRegBit(166))  //Menu.VersionPlayback
                l = 0x0004;

            if (RegUtilAs.TestRegBit(161))  //Menu.ViewOptionsAlwaysShowHelp
                m_flags = m_flags | FL_NoHelp;

            String strCmdLine = Environment.CommandLine;

            strArg = strCmdLine;
            Int32 iOffSt;
            Boolean fUseHereScript = false;
            Boolean fCmdLineHasMixer = false;

            // A null or empty command line skips all switch handling, leaving only the key and
            // registry triggers.
            if (!String.IsNullOrEmpty(strCmdLine))
            {
                strArg = strCmdLine.Trim();
                //don't want song to be exe name
                iCmdLen = strArg.IndexOf('"', 1);
                // A quoted executable path ends at the closing quote found by the search from
                // index 1; an unquoted one ends at the first later space, or takes the whole
                // string when there is none, leaving no arguments.
                if (iCmdLen < 0)  //not quoted
                {
                    iCmdLen = strArg.IndexOf(' ', 1);  //skip leading space if any
                    if (iCmdLen <= 0)
                        iCmdLen = strArg.Length;
                }
                // StrUtl.Skip is given one past the end of the executable name, so what remains is
                // the argument text.
                strArg = StrUtl.Skip(strArg, iCmdLen+1);
                strVersion = strArg.Trim();
                // A leading switch means no song path was given.
                if (StrUtl.Left(strVersion, 1) == "/")
                    strVersion = "";

                // A quoted song path is taken from between the first two quotes, so "C:\m\a.mid"
                // /PLAY yields C:\m\a.mid; an unmatched quote gives null, which counts as no song.
                iOffSt = strVersion.IndexOf('"', 0);
                if (iOffSt >= 0)
                {
                    iTemp = strVersion.IndexOf('"', (iOffSt+1));
                    if (iTemp > 0)
                        strVersion = StrUtl.Mid(strVersion, (iOffSt+1), (iTemp-iOffSt-1));
                    else
                        strVersion = null;
                }
                else
                {
                    // Unquoted paths stop at the first slash; the length passed to StrUtl.Left
                    // ends one character before it, where the separating space normally sits, and
                    // a slash at index 0 was already handled above.
                    iOffSt = strVersion.IndexOf('/', 0);
                    if (iOffSt > 0)
                        strVersion = StrUtl.Left(strVersion, (iOffSt-1));
                }
                // Upper-casing makes every switch test case-insensitive while the song path keeps
                // its case. Each test is a plain substring search, so overlapping switches such as
                // /LOG inside /LOGALL both match.
                strArg = strArg.ToUpper();

                // The song is stored with track "1" unless /SCRIPT appears anywhere, and it also
                // makes the compose page the initial page below.
                if (!String.IsNullOrEmpty(strVersion) &&
                      (strArg.IndexOf("/SCRIPT") < 0))
                {
                    RegUtilAs.SetRegSetting(Core.SZ_path, strVersion);
                    RegUtilAs.SetRegSetting(Core.SZ_track, "1");
                    m_fCmdLineHasSong = true;
                    fUseHereScript = true;
                }

                if (strArg.IndexOf("/T") >= 0)       //-v-
                {
                    Script.OpenScriptFile();  //run the test script
                    iOffSt = strArg.IndexOf("/DA");
                    if (iOffSt >= 0)
                    {
                        // Skips "/DA" plus one separator character and reads up to the next space,
                        // so "/DA 1F /X" gives "1F", parsed as hex 31; a non-hex token makes
                        // Convert.ToInt32 throw. Only checked when /T is present.
                        s = strArg.Substring(iOffSt+4);  //get hex num after the switch
                        iTemp = s.IndexOf(' ', 0);
                        if (iTemp >= 0)
                            s = s.Substring(0, iTemp);
                        AddinMgr.DisableAddins(Convert.ToInt32(s,16));
                    }
                }

                if (strArg.IndexOf("/WM-") >= 0)  //Windows multimedia
                {
                    RegUtilAs.ClearRegBit(68);  //Menu.ViewOptionsPlayNativeAudio;
                }
                if (strArg.IndexOf("/WM+") >= 0)
                {
                    RegUtilAs.SetRegBit(68);  //Menu.ViewOptionsPlayNativeAudio
                }
                if (strArg.IndexOf("/DX-") >= 0)
                {
                    RegUtilAs.SetRegSetting(AudSubsys.SZ_AsioDriver, "");
                }
                if (strArg.IndexOf("/RESET") >= 0)
                {
                    RegUtilAs1.DeleteRegSettings();
                }
                if (strArg.IndexOf("/SIMD-") >= 0)
                {
                    RegUtilAs.SetRegSettingLong("simd", Int32.MinValue);
                }
                if (strArg.IndexOf("/MIX") >= 0)        //-v-
                {
                    fCmdLineHasMixer = true;
                }
                if (strArg.IndexOf("/PLAY") >= 0)
                {
                    m_fCmdLineHasPlayAfterInit = true;
                }

                if (strArg.IndexOf("/UNREG") >= 0)
                {
                    AddinMgr.UnregisterAllAccessories();
                }
                if (strArg.IndexOf("/NOHELP") >= 0)
                {
                    m_flags = m_flags | FL_NoHelp;
                }
                if (strArg.IndexOf("/LOG") >= 0)
                {
                    l = 8;
                }
                if (strArg.IndexOf("/LOGALL") >= 0)
                {
                    m_flags = m_flags | FL_LogAll;
                    l = 16;
                }
                // The mixer switch outranks a song when choosing the initial page; with neither,
                // the stored page setting is left unchanged.
                if (fCmdLineHasMixer)
                    RegUtilAs.SetRegSetting(PageMgr.SZ_InitPage, PageMgr.PAGENAME_Mixer);
                else if (fUseHereScript)
                    RegUtilAs.SetRegSetting(PageMgr.SZ_InitPage, PageMgr.PAGENAME_Compose);
            }

            // Logging starts only when a trigger is present, registry bit 120 is clear and no log
            // is already running.
            if ((l != 0) &&
                !RegUtilAs.TestRegBit(120) &&   //disable profiling
                !m_fLoggingActive)
            {
                String strCause = "";
                // The cause is picked in priority order: key bits first, then 4, then 8 or 16. For
                // example /LOGALL leaves l = 16, so only the last branch matches and the cause
                // reads as a command line switch.
                if ((l & (0x0001 | 0x0002)) != 0)
                {
                    if ((l & 0x0001) != 0)  //VK_SHIFT)
                        strParm = "Shift";
                    else                    //VK_CONTROL
                        strParm = "Ctrl";
                    strCause = "holding the " + strParm + " key down while starting Anvil Studio";
                }
                else if ((l & FL_LogAll) != 0)
                {
                    strCause = "a View/Options setting";
                }
                else if ((l & (0x0008 | 0x0010)) != 0)
                {
                    strCause = "a command line switch";
                }
                LogStart("This diagnostic log file was created by " + strCause,
                    "\r\nPlease include a description of the problem you encountered.\r\nPlease copy any error messages that were displayed on the screen.");
                // After the header, logs the raw command line in its original case, but only when
                // argument text was left after the executable name.
                if (!string.IsNullOrEmpty(strArg))
                    LogUtil.LogEntry("Cmd:" + strCmdLine);
            }
        }

        /// <summary>
        /// Writes an entry line "&gt;depth id, ticks, p1, p2", showing null parameters as
        /// "&lt;null&gt;", then deepens the level. At depth 2, FuncEnter(42, "a", null) logs "&gt;2
        /// 42, &lt;ticks&gt;, a, &lt;null&gt;" and leaves depth 3. While logging is off, neither
        /// the line nor the depth changes.
        /// </summary>
        public static void FuncEnter(Int32 iProf, Object oParm1, Object oParm2)
        {
            String sParam1, sParam2;

            if (m_fLoggingActive)
            {
                if (oParm2 == null)
                    sParam2 = "<null>";
                else
                    sParam2 = oParm2.ToString(); 

                if (oParm1 == null)
                    sParam1 = "<null>";
                else
                    sParam1 = oParm1.ToString(); 

                String sComma = ", ";

                LogUtil.LogEntry(">" + Convert.ToString(m_iLevel) + " " + Convert.ToString(iProf) + sComma +
                   Convert.ToString(Environment.TickCount) +
                   sComma + sParam1 + sComma + sParam2);
                m_iLevel = m_iLevel + 1;
            }
        }

        /// <summary>
        /// Same entry format and depth step with a single parameter.
        /// </summary>
        public static void FuncEnter(Int32 iProf, Object oParm1)
        {
            if (m_fLoggingActive)
            {
                String sParam1;
                if (oParm1 == null)
                    sParam1 = "<null>";
                else
                    sParam1 = oParm1.ToString();

                LogUtil.LogEntry(">" + Convert.ToString(m_iLevel) + " " + Convert.ToString(iProf) + ", " +
                   Convert.ToString(Environment.TickCount) + ", " + sParam1);
                m_iLevel = m_iLevel + 1;
            }
        }

        /// <summary>
        /// Same entry format and depth step with no parameters.
        /// </summary>
        public static void FuncEnter(Int32 iProf)
        {
            if (m_fLoggingActive)
            {
                LogUtil.LogEntry(">" + Convert.ToString(m_iLevel) + " " + Convert.ToString(iProf) + ", " +
                   Convert.ToString(Environment.TickCount));
                m_iLevel = m_iLevel + 1;
            }
        }

        /// <summary>
        /// Unlike FuncEnter, acts only while the process state is at or below SoundFileOpen; in
        /// later states the exit is neither logged nor counted against the depth.
        /// </summary>
        public static void FuncExit(Int32 iProf, Object oParm1)
        {
            String sParam1;

            if (m_fLoggingActive)
            {
                if (g.State() <= (Int32)AsMgr.PROCSTATE.SoundFileOpen)
                {
	                // Decrementing before logging makes the exit line show the same depth as its
	                // entry line.
	                m_iLevel = m_iLevel - 1;
                    if (oParm1 == null)
                        sParam1 = "<null>";
                    else
                        sParam1 = oParm1.ToString();

                    LogUtil.LogEntry("<" + Convert.ToString(m_iLevel) + " " + Convert.ToString(iProf) + ", " +
                         sParam1);
                }
            }
        }

        /// <summary>
        /// Same depth and state rules as the overload above, without a parameter.
        /// </summary>
        public static void FuncExit(Int32 iProf)
        {
            if (m_fLoggingActive)
            {
                if (g.State() <= (Int32)AsMgr.PROCSTATE.SoundFileOpen)
                {
	                m_iLevel = m_iLevel - 1;
                    LogUtil.LogEntry("<" + Convert.ToString(m_iLevel) + " " + Convert.ToString(iProf));
                }
            }
        }

        /// <summary>
        /// Logs versions of system and bundled DLLs and assemblies, then the add-in DLLs and
        /// whether a WMA encoder is installed. The LOGFLAGS value passed with each name is
        /// OR-combined where two apply.
        /// </summary>
        public static void LogRegistryEntries()
        {
            LogUtil.LogDllVersion("mscoree.dll", 0);
            LogUtil.LogDllVersion("advapi32.dll", 0);
            LogUtil.LogDllVersion("msacm32.dll", 0);
            LogUtil.LogDllVersion("msi.dll", 0);
            LogUtil.LogDllVersion("ole32.dll", 0);
            LogUtil.LogDllVersion("oleaut32.dll", 0);
            LogUtil.LogDllVersion("winmm.dll", 0);

            LogUtil.LogDllVersion("Rewire.dll", LogUtil.LOGFLAGS_SysDir);
            LogUtil.LogDllVersion("AsNative.dll", LogUtil.LOGFLAGS_AppDir);
            LogUtil.LogDllVersion("AsDirX.dll", LogUtil.LOGFLAGS_AppDir);
            LogUtil.LogDllVersion("AsRewire.dll", LogUtil.LOGFLAGS_AppDir | LogUtil.LOGFLAGS_SysDir);
            LogUtil.LogDllVersion("Html.dll", LogUtil.LOGFLAGS_AppDir);

            LogUtil.LogAssembly(null, 0);
            LogUtil.LogAssembly("addUtil.dll", LogUtil.LOGFLAGS_AppDir);
            LogUtil.LogAssembly("AsBase.dll", LogUtil.LOGFLAGS_AppDir);
            LogUtil.LogAssembly("AsUiCtrls.dll", LogUtil.LOGFLAGS_AppDir);
            LogUtil.LogAssembly("InteropAsNative.dll", LogUtil.LOGFLAGS_AppDir);
            LogUtil.LogAssembly("IAddins2.dll", LogUtil.LOGFLAGS_AppDir);
            LogUtil.LogAssembly("interopShell.dll", LogUtil.LOGFLAGS_AppDir);
            LogUtil.LogAssembly("interopwmencoder.dll", LogUtil.LOGFLAGS_AppDir | LogUtil.LOGFLAGS_SysDir);

            AddinMgr.LogAddinDlls();

            LogUtil.LogEntry("WMA=" + Convert.ToString(WaveConv.IsWmaEncoderInstalled()));
        }

        public static void SetLogAllActive(Boolean fOn)
        {
            // Setting ORs the bit in and clearing ANDs with its complement, so the other m_flags
            // bits are untouched.
            if (fOn)
                m_flags = m_flags | FL_LogAll;
            else
                m_flags = m_flags & ~FL_LogAll;
        }

        public static void SetLogWinMsgsActive(Boolean fOn)
        {
            if (fOn)
                m_flags = m_flags | FL_LogWinMsgs;
            else
                m_flags = m_flags & ~FL_LogWinMsgs;
        }

        /// <summary>
        /// Inverse sense: passing true clears FL_NoHelp and false sets it.
        /// </summary>
        public static void SetIsHelpActive(Boolean fHelpActive)
        {
            if (fHelpActive)
                m_flags = m_flags & ~FL_NoHelp;
            else
                m_flags = m_flags | FL_NoHelp;
        }

        /// <summary>
        /// The first call sets m_fLoggingActive and, in early process states when a sound handle
        /// exists, sets a property on that handle. The header block in the try runs on every call.
        /// Output goes to a fixed file name on the desktop.
        /// </summary>
        public static void LogStart(String strHdr, String strSuffix) 
        {
            String s;
            RegistryKey rkey = null;
            s = null;
            Exception ex = null;
            if (!m_fLoggingActive)
            {
                m_fLoggingActive = true;
                if (g.State() <= (Int32)AsMgr.PROCSTATE.SoundFileOpen)
                {
                    if (g.HSnd != null)
                    {
                        g.HSnd.SetPropInt(1, 15);
                    }
                }
            }
            try
            {
                //start logging with strong informational "header"
                m_strLogPath = ShellUtil.GetMyDesktopPath();
                // With no desktop path the log falls back to the root of drive c:.
                if (string.IsNullOrEmpty(m_strLogPath))
                    m_strLogPath = "c:";

                m_strLogPath = m_strLogPath + "\\AnvilStudioLog.txt";

                // The header string becomes the log's opening entry; every later LogEntry appends
                // after it.
                LogUtil.LogOpen(m_strLogPath, strHdr, true);
                LogUtil.LogEntry("Please email this log file to " + AsK.G_STR_EMAIL + strSuffix + "\r\n");
                LogUtil.LogEntry(new string('-', 55));
                DateTime dt = DateTime.Now;
                LogUtil.LogEntry("AStudio log created " + dt.ToString() + " " + ShellUtil.AppPath());
                LogUtil.LogEntry("Version " + MDI.AppVersion1());
                LogUtil.LogEntry(".Net version " + System.Environment.Version.ToString());
                LogUtil.LogEntry("Locale [" + Convert.ToString(StrUtl.DecSep()) + "]," +
                    Convert.ToString(UnicodeUtl.GetActiveCodePage()));
                LogUtil.LogWindowsVersion();
                LogUtil1.LogMachineSpeed();
                LogUtil.LogEntry(ShellUtil.GetMyMusicPath());
                LogUtil.LogEntry(ShellUtil.GetMyDocumentsPath());
                LogUtil.LogEntry(ShellUtil.GetMyDesktopPath());
                LogUtil.LogEntry(RegUtil.MyAppDir());
                LogUtil.LogEntry(ShellUtil.GetAppDataPath1(AsK.G_STR_APP_TITLE, "", true));
                // Dumps the application's user and machine registry trees, then a coded entry
                // saying whether the machine key is writable.
                LogUtil.LogRegTree1(Microsoft.Win32.Registry.CurrentUser, 
                    "software\\" + AsK.G_STR_APP_KEY_CU);
                LogUtil.LogRegTree1(Microsoft.Win32.Registry.LocalMachine,
                    "software\\" + AsK.G_STR_APP_KEY_LM);
                LogUtil1.LogEntryCoded(119, RegUtil.GotWriteAccessToLocalMachine());

                LogUtil.LogRegTree1(Microsoft.Win32.Registry.ClassesRoot, RegUtilAs1.SZ_DotMid);
                LogUtil.LogRegTree1(Microsoft.Win32.Registry.ClassesRoot, RegUtilAs1.SZ_AnvilMidFile);
                // Reads the default value of the .mid key. If it names a class other than the
                // application's own, that class's tree is logged too, showing which program owns
                // the association. The key is closed afterwards.
                rkey = RegUtil.RegOpenOrCreateKey(Registry.ClassesRoot, RegUtilAs1.SZ_DotMid, false, false);
                if (rkey != null)
                {
                    s = RegUtil.RegGetPropValueString(rkey, "");
                    if (s != RegUtilAs1.SZ_AnvilMidFile)
                    {
                        if (!string.IsNullOrEmpty(s))
                            LogUtil.LogRegTree1(Microsoft.Win32.Registry.ClassesRoot, s);
                    }
                    rkey.Close();
                }
                LogRegistryEntries();

                LogUtil.LogAllLoadedAssemblies();
                // Hardware listings are written only once Wvm.g_rgWave exists.
                if (Wvm.g_rgWave != null)
                {
                    SynthMgr.LogMidiHardware();
                    Wvm.LogAudioHardware();
                    SFontUtil.LogSfontDevs();
                }
                LogUtil.LogEntry("ACP:" + Convert.ToString(UnicodeUtl.GetActiveCodePage()));
                MDI.CkbMemAvail("Init");
                // Three entries under code 195, parts 1 to 3, snapshot the page, update, freeze
                // and record/play state at the moment logging starts.
                LogUtil1.LogEntryCoded(195, 1, PageMgr.PageActive(), PageMgr.GetKeyHandler(), 
                    PageMgr.IsShowPageOnStack(), Core.IsSetMixrHeightOnStack(),
                    Core.IsSetMixrHeightOnStack(),
                    Met.IsSyncOnStack());
                LogUtil1.LogEntryCoded(195, 2, Core.IsDoUpdatesOnStack(), 
                    Core.CUpdatesFrozen(),
                    MDI.CFormsFrozen());
                LogUtil1.LogEntryCoded(195, 3, RecPlay.RecState(), RecPlay.PlayState(),
                    RecPlay.IsStopPlayingOnStack(), RecPlay.GetDynPaused(),
                    PosMgr.IsPosScrollChangingIsOnStack(), PosMgr.IsUpdatePositionOnStack());
            }
            catch(Exception excep)
            {
                // Any failure while writing the header is logged under location 3512 and
                // swallowed, so LogStart never throws to its caller and m_fLoggingActive stays
                // true.
                ex = excep;
                LogUtil.LogExceptionUlc(3512, ex);
            }
        }

        public static void LogStart(String strHdr)
        {
            // Uses the same default request text that ReadCmdLine passes.
            LogStart(strHdr, "\r\nPlease include a description of the problem you encountered.\r\nPlease copy any error messages that were displayed on the screen.");
        }

        public static void LogHeaderCallback()
        {
        }

        public static void LogScreenInfo()
        {
            Screen[] rgScreens;
            Screen screenTmp;

            // Logs the combined screen size, the MDI auto-scale values and twips per pixel, then
            // one code-115 entry per screen with its working area's top, left, bottom and right
            // and its primary flag; nothing is written while logging is off.
            if (m_fLoggingActive)
            {
                SizeF autoScaleDimensions = g.MDI.AutoScaleDimensions;
                SizeF autoScaleSize = g.MDI.AutoScaleDimensions;
                LogUtil1.LogEntryCoded(115, UiCtrl.ScreensWidth(), UiCtrl.ScreensHeight(), 
                    autoScaleSize.Width,
                    autoScaleDimensions.Height, 
                    MDI.TwipsFromPixelsX(1), 
                    MDI.TwipsFromPixelsY(1));
                rgScreens = Screen.AllScreens;
                for(Int32 l=0; l<rgScreens.Length; l++)
                {
                    screenTmp = rgScreens[l];
                    Rectangle rect0 = screenTmp.WorkingArea;
                    Rectangle rect1 = screenTmp.WorkingArea;
                    Rectangle rect2 = screenTmp.WorkingArea;
                    Rectangle rect3 = screenTmp.WorkingArea;
                    LogUtil1.LogEntryCoded(115, rect3.Top, rect2.Left, rect1.Bottom, rect0.Right, screenTmp.Primary); 
                }

            }
        }

        /// <summary>
        /// Records an exception even when logging is off. It opens a log with an empty header if
        /// needed, writes the exception, then closes the log; the guard flag drops re-entrant calls
        /// made during that sequence.
        /// </summary>
        public static void LogExceptionAlwaysUlc(Int32 lUniqueLocationInSource, Exception ex, Object oParm1)
        {
            if (!m_fLogExceptionAlwaysOnStack)
            {
                m_fLogExceptionAlwaysOnStack = true;
                if (!m_fLoggingActive)
                {
                    LogStart("");
                }
                LogUtil.LogExceptionUlc(lUniqueLocationInSource, ex, oParm1);
                LogUtil.LogClose(true);  //finish the log
                m_fLogExceptionAlwaysOnStack = false;
            }
        }

        public static void LogExceptionAlwaysUlc(Int32 lUniqueLocationInSource, Exception ex)
        {
            // Passes null as the extra parameter.
            LogExceptionAlwaysUlc(lUniqueLocationInSource, ex, null);
        }

        private static String StrOfObj(Object oParm)
        {
            // Uses the same null formatting as the trace methods.
            if (oParm == null)
                return "<null>";
            else
                return oParm.ToString();
        }
    }
}
