/*
 * Named integer values for the rest of the program: bit flags for accessory windows, slot indices
 * for a window table and for tape-transport buttons, staff clef readings, and bit positions for
 * stored settings. Each group is a struct holding only static int fields, so it acts as a named
 * scope, and values are read as ACC.Sheet, IWIN.Staff and so on. In IWIN and REGBIT, later values
 * are computed from an earlier field (MIN or MAX). That works only because C# runs static field
 * initializers in the order they appear in the text. The fields are static rather than const, so
 * they are not compile-time constants and cannot serve as switch case labels or attribute
 * arguments.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;

        /// <summary>
        /// Bits for ::GetAccessories() and ::AutoFixTitleBarNames().
        /// </summary>
        public struct ACC
        {
            /// <summary>
            /// Each value is a single bit, so several accessories combine into one int with bitwise
            /// OR and are tested with AND. For example, MAudio1 | Sheet gives 1 + 4 = 5; then (5
            /// &amp; Sheet) != 0 while (5 &amp; MidiMgr) == 0.
            /// </summary>
            public static int MAudio1 = 1;
            public static int MAudio2 = 2;
            public static int Sheet = 4;
            public static int MidiMgr = 8;
            public static int MultiView = 0x10;
            public static int CopyMe = 0x20;
            /// <summary>
            /// PMix is 0x80 = 128. The bit 0x40 between CopyMe and PMix has no name here, so a mask
            /// built only from these fields never has it set.
            /// </summary>
            public static int PMix = 0x80;
            /// <summary>
            /// The flags continue above 0x80 with Tools1 = 0x100 = 256 and Exer1 = 0x200 = 512. A
            /// new flag needs a bit not already taken, or two accessories would test as the same
            /// one.
            /// </summary>
            public static int Tools1 = 0x100;
            public static int Exer1 = 0x200;
        }

        /// <summary>
        /// Win_s index into ::Win_s.
        /// </summary>
        public struct IWIN
        {
            /// <summary>
            /// MIN is the base every other index adds to. It must stay declared first, because the
            /// initializers below read it in textual order.
            /// </summary>
            public static int MIN = 0;
            /// <summary>
            /// Indices run contiguously from MIN + 0 (Core) to MIN + 24 (CopyMe), so a table
            /// indexed by them needs MAX - MIN + 1 = 25 slots.
            /// </summary>
            public static int Core = MIN + 0;
            public static int Options = MIN + 1;
            public static int Accessories = MIN + 2;
            public static int Latency = MIN + 3;
            public static int Kybd = MIN + 4;
            public static int Met = MIN + 5;
            public static int Ports = MIN + 6;
            public static int Ptools = MIN + 7;
            public static int Mxline = MIN + 8;
            public static int Comments = MIN + 9;
            public static int Compose = MIN + 10;
            public static int Rhythm = MIN + 11;
            public static int Staff = MIN + 12;
            public static int EventList = MIN + 13;
            public static int Wave = MIN + 14;
            public static int WaveLab = MIN + 15;
            public static int Addin_msetup = MIN + 16;
            public static int TestMidiConnections = MIN + 17;
            public static int AutomMixer = MIN + 18;
            public static int AutomTrack = MIN + 19;
            public static int Tab = MIN + 20;
            public static int Help = MIN + 21;
            public static int NoteProps = MIN + 22;
            public static int OpenAndPlay = MIN + 23;
            public static int CopyMe = MIN + 24;
            /// <summary>
            /// MAX equals the last index, CopyMe (24), and is inclusive, so a loop over every
            /// window uses i &lt;= MAX. A window added after CopyMe also needs MAX moved to the new
            /// last entry, or loops bounded by MAX skip the new slot.
            /// </summary>
            public static int MAX = CopyMe;
        }

        /// <summary>
        /// Index into ::m_apButtonTape.
        /// </summary>
        public struct TAPEBTN
        {
            /// <summary>
            /// Zero-based button positions, each one higher than the last, from Rewind (0) to
            /// SkipSong (5).
            /// </summary>
            public static int Rewind = 0;
            public static int Stop = 1;
            public static int Play = 2;
            public static int Record = 3;
            public static int VU = 4;
            public static int SkipSong = 5;
            /// <summary>
            /// COUNT is one past the last index (6 = SkipSong + 1), so it is an exclusive bound and
            /// the size a button array needs. IWIN.MAX, by contrast, is inclusive.
            /// </summary>
            public static int COUNT = 6;
        }

        /// <summary>
        /// Different readings of a staff.
        /// </summary>
        public struct STAFFSTYLE
        {
            /// <summary>
            /// Sequential codes from 0 to 26. Short variants sit at later numbers with no fixed
            /// offset from their full forms: Treble is 0 and TrebleShort 13, while Soprano is 8 and
            /// SopranoShort 17. Code must map between them by name, not by adding a constant.
            /// </summary>
            public static int Treble = 0;
            public static int Bass = 1;
            public static int TrebleAndBass = 2;
            public static int Treble2 = 3;
            public static int Bass2 = 4;
            public static int TrebleHigh2 = 5;
            public static int BassLow2 = 6;
            public static int Guitar = 7;
            public static int Soprano = 8;
            public static int MezzoSoprano = 9;
            public static int Alto = 10;
            public static int Tenor = 11;
            public static int Baritone = 12;
            public static int TrebleShort = 13;
            public static int BassShort = 14;
            public static int Tenor8 = 15;
            public static int GuitarShort = 16;
            public static int SopranoShort = 17;
            public static int MezzoSopranoShort = 18;
            public static int AltoShort = 19;
            public static int TenorShort = 20;
            public static int BaritoneShort = 21;
            public static int Tenor8Short = 22;
            public static int BassGuitar = 23;
            public static int BassGuitarShort = 24;
            /// <summary>
            /// Percussion (25) and PercussionShort (26) are the highest codes, so the valid range
            /// is 0 through 26.
            /// </summary>
            public static int Percussion = 25;
            public static int PercussionShort = 26;
        }

        /// <summary>
        /// Bits for ::RegReadBit() and ::RegWriteBit().
        /// </summary>
        public struct REGBIT
        {
            /// <summary>
            /// UB_RegBits stands apart from the bit numbers below: it is a fixed 7 and is not
            /// computed from MAX.
            /// </summary>
            public static int UB_RegBits = 7;
            /// <summary>
            /// MAX is both the highest bit number and the base of the countdown. Each setting is
            /// MAX minus an offset, so NotInsertMode gets 226 and DisableMultiTrackWarn gets 226 -
            /// 226 = 0, giving bit numbers 0 through 226 (227 positions). MAX must stay above every
            /// field that reads it, since static initializers run in text order. If it moved below
            /// them, each would read 0 and go negative; ChordAdvanced, for instance, would become
            /// -1.
            /// </summary>
            public static int MAX = 226;
            public static int NotInsertMode = MAX - 0;
            public static int ChordAdvanced = MAX - 1;
            public static int DlgPanVolPercent = MAX - 2;
            public static int REGBIT8_UNUSED = -8;
            public static int ChordKeyOfC = MAX - 4;
            public static int ChordDontInsertLabel = MAX - 5;
            public static int SigChangeAllTracks = MAX - 6;
            public static int EnableAutoTie = MAX - 7;
            public static int HideLyrics = MAX - 8;
            public static int StartEndLimitsPlayOrRecord = MAX - 9;
            public static int REGBIT7_UNUSED = int.MinValue;
            /// <summary>
            /// Offsets are not contiguous. After StartEndLimitsPlayOrRecord (offset 9, bit 217),
            /// the next offset is 14, so bit numbers 216 down to 213 carry no name here.
            /// </summary>
            public static int DontTellNewGridNotes = MAX - 14;
            public static int DontWarnLockedScore = MAX - 15;
            public static int UnexpectedTermination = MAX - 16;
            public static int DisableSeptuplets = MAX - 17;
            public static int rhyNoSnapStart = MAX - 18;
            public static int DontAskSaveDiffTimeSig = MAX - 19;
            public static int DisableWarnSurroundSound = MAX - 20;
            public static int CopyMeNoSoundWhenKeysPressed = MAX - 21;
            public static int REGBIT6_UNUSED = int.MinValue;
            public static int CopyMeSoundWhenAdv = MAX - 22;
            public static int CopyMeHideHintsOnKybd = MAX - 23;
            public static int CopyMeAdvWhenAllPressedNotesExactMatch = MAX - 24;
            public static int CopyMeAdvWhenAllDesiredNotesArePressed = MAX - 25;
            public static int DisableShowStaffEditLoopHint = MAX - 26;
            /// <summary>
            /// Worked example of the countdown: EnableRewire is 226 - 27 = 199.
            /// </summary>
            public static int EnableRewire = MAX - 27;
            public static int RecTempo = MAX - 28;
            public static int RecProgChg = MAX - 29;
            public static int CrashedWhileDlgShowTipOnStack = MAX - 30;
            public static int SilentProgSel = MAX - 31;
            public static int DontWarnPrefAudOut = MAX - 32;
            public static int AsioMonoChans = MAX - 33;
            public static int ClickGridToChangePos = MAX - 34;
            public static int REGBIT5_UNUSED = -131072;
            public static int CheckForNewVersionAtStartup = MAX - 36;
            public static int RecOnlyActiveTrackMidi = MAX - 37;
            public static int NoAntiAlias = MAX - 38;
            public static int REGBIT4_UNUSED = int.MinValue;
            public static int WdmInVistaOrLater = MAX - 39;
            public static int UseFileNewTemplate = MAX - 40;
            public static int IgnoreWinStreamSampleRate = MAX - 41;
            public static int HasRunVer2011_03_01_OrLater = MAX - 42;
            public static int DefaultMonoMix = MAX - 43;
            public static int DisableQuintuplets = MAX - 44;
            public static int DisableTriplets = MAX - 45;
            public static int DontReloadSongOnStartup = MAX - 46;
            public static int HasRunVer2011OrLater = MAX - 47;
            public static int LoadSaveToFolderForNewSongs = MAX - 48;
            public static int ShiftFollowing = MAX - 49;
            public static int ShowNoteProps = MAX - 50;
            /// <summary>
            /// TipKybd uses offset 52, so bit 175 (offset 51) between ShowNoteProps (176) and
            /// TipKybd (174) has no name.
            /// </summary>
            public static int TipKybd = MAX - 52;
            public static int StartEndDoesntLimitRecord = MAX - 54;
            public static int DontAskIEdefault = MAX - 55;
            public static int SlowHtmlWarn = MAX - 56;
            public static int EnableEcho = MAX - 57;
            public static int LogAlways = MAX - 60;
            public static int ChordN = MAX - 62;
            public static int LyrSep = MAX - 63;
            public static int PitOct = MAX - 64;
            public static int NoHelp = MAX - 65;
            public static int rhyNoSnapDur = MAX - 66;
            public static int REGBIT3_UNUSED = int.MinValue;
            /// <summary>
            /// DontWarnBufSize jumps from offset 66 to 82, so bit numbers 159 down to 145 are left
            /// without names in this list.
            /// </summary>
            public static int DontWarnBufSize = MAX - 82;
            public static int DontAskVstiProperties = MAX - 83;
            public static int StopSendsAllNotesOff = MAX - 84;
            public static int LatNoAudio = MAX - 85;
            public static int LatNoMidi = MAX - 86;
            public static int IncreaseDefAudioOutBufs = MAX - 88;
            public static int WarnInteralSynthVol0 = MAX - 89;
            public static int TipCtrlStraightLine = MAX - 90;
            public static int Not1stRunOnVista = MAX - 91;
            public static int FloatingPointMixing = MAX - 92;
            public static int KybdSizeTall = MAX - 93;
            public static int TipAudioTracks = MAX - 94;
            public static int TipSliderAutomation = MAX - 95;
            public static int TipComboAutomation = MAX - 96;
            public static int TipStaffTracks = MAX - 97;
            public static int DontAskNoSoundDevices = MAX - 98;
            public static int REGBIT2_UNUSED = int.MinValue;
            public static int MviewActive = MAX - 100;
            public static int MviewScroll1TimeWarning = MAX - 101;
            public static int KybdSizeShort = MAX - 102;
            public static int MviewScroll = MAX - 103;
            public static int ShowCapo = MAX - 104;
            public static int Tablature = MAX - 105;
            public static int NeverCreateLogFile = MAX - 106;
            public static int DontAskAgainBadTicksPerQNote = MAX - 107;
            public static int LockScore = MAX - 108;
            public static int AdvancedQuantCtrls = MAX - 109;
            public static int HideKybd = MAX - 110;
            public static int REGBIT1_UNUSED = int.MinValue;
            public static int ShowNeckOnRight = MAX - 112;
            public static int TipMinNote = MAX - 113;
            public static int HideNotesWhilePlaying = MAX - 114;
            public static int DefaultStereoTrack = MAX - 115;
            public static int DefaultStereoAudio = MAX - 116;
            public static int ShowAllMidiCtrlEvents = MAX - 117;
            public static int NoDefaultWaveZoom = MAX - 118;
            public static int DisableWaveAutoScale = MAX - 119;
            public static int DisableVuRecPerTrack = MAX - 120;
            public static int DontAskAgainEraseNotes = MAX - 121;
            public static int DontWarnNoMidiIn = MAX - 122;
            public static int VuMonitorAudioSrc = MAX - 123;
            public static int VuMonitorAudioEffects = MAX - 124;
            public static int TipStaffGrid = MAX - 125;
            public static int DontAskConvertInvTrack1 = MAX - 126;
            public static int ConvertMultChan = MAX - 127;
            public static int DontAskConvertMultChan = MAX - 128;
            public static int AskedSaveInMidi1Format = MAX - 129;
            /// <summary>
            /// DoReMi is 226 - 132 = 94. Offsets 130 and 131 (bits 96 and 95) are skipped just
            /// above it.
            /// </summary>
            public static int DoReMi = MAX - 132;
            public static int MultiFileRec = MAX - 133;
            public static int WarnNotDefaultFolder = MAX - 134;
            public static int DefaultedCtrlRec = MAX - 136;
            public static int NeverAskToVisitCatalog = MAX - 137;
            public static int MsetupUseSingleMidiOut = MAX - 138;
            public static int DisableAskProMix = MAX - 139;
            public static int ReduceBufCount = MAX - 140;
            public static int SpMidiDynPolyphony = MAX - 141;
            public static int DisableAskSpMidi = MAX - 142;
            public static int RecordMetWarn = MAX - 143;
            public static int RecordPcKeysWarn = MAX - 145;
            public static int AskedNoRewindAfterCreateTrack = MAX - 146;
            public static int NoRewindAfterCreateTrack = MAX - 147;
            public static int HideBigPos = MAX - 148;
            public static int DontAskLoopTimePad = MAX - 150;
            public static int StartEndLimitsPlayback = MAX - 151;
            public static int DelayRecording = MAX - 152;
            public static int ForceAllTracksToDefaultBank = MAX - 154;
            public static int ShowNotesDuration = MAX - 155;
            public static int DisableExportFormats = MAX - 156;
            public static int DisableMixLine = MAX - 158;
            public static int DontPromptExportWma = MAX - 160;
            public static int DontPromptImportWma = MAX - 162;
            public static int MidiOutAlwaysOpen = MAX - 164;
            /// <summary>
            /// Before giving a new setting an unnamed offset, check every field here: nothing in
            /// the code stops two names from producing the same bit number, and two settings
            /// sharing a number would read and write each other's value.
            /// </summary>
            public static int InitFailed = MAX - 168;
            public static int DontAskWarnIfNotMicOrLine = MAX - 170;
            public static int Vol127 = MAX - 173;
            public static int DisableBeeps = MAX - 174;
            public static int DisableDottedRests = MAX - 175;
            public static int ShowFrets = MAX - 176;
            public static int NoDurationLimit = MAX - 177;
            public static int DisableExportWavWarn = MAX - 178;
            public static int UseMidiEffects = MAX - 180;
            public static int ReverbDistortWarning = MAX - 182;
            public static int IgnoreCantMixFastEnough = MAX - 185;
            public static int RecAndPlaySysex = MAX - 188;
            public static int HelpTextureBg = MAX - 189;
            public static int RecNoRests = MAX - 190;
            public static int DontAskDxOk = MAX - 191;
            public static int ShowKeyNames = MAX - 193;
            public static int SetDxLatency = MAX - 194;
            public static int UserChangedDisableSoundFont1 = MAX - 196;
            public static int DisableVuPlayMaster = MAX - 197;
            public static int DisableDuplexTest1 = MAX - 198;
            public static int DisableAudioInInUse = MAX - 199;
            public static int DisableVuPlayPerTrack = MAX - 200;
            public static int DisableSoundFont1 = MAX - 201;
            public static int HasRunVer1999_10_04OrLater = MAX - 202;
            public static int HideComposeAutomation = MAX - 203;
            public static int DisableBeams = MAX - 204;
            public static int DisableWarn2NotesSameTime = MAX - 206;
            public static int DontAskErase = MAX - 207;
            public static int ForceDirectShow = MAX - 209;
            public static int WarnTrkNotesClick = MAX - 214;
            public static int RecMultiTrackMidi = MAX - 215;
            public static int HideTrkNotes = MAX - 216;
            public static int SilentSwipe = MAX - 217;
            public static int PianoRoll = MAX - 219;
            public static int SaveInMidi1FormatWarning = MAX - 220;
            public static int DisableAudioOutInUse = MAX - 222;
            public static int DisableMaxRecordWarn = MAX - 224;
            /// <summary>
            /// DisableMultiTrackWarn uses the full offset and lands on bit 0, the lowest position.
            /// A new setting cannot use an offset above 226 without producing a negative bit
            /// number.
            /// </summary>
            public static int DisableMultiTrackWarn = MAX - 226;
        }
