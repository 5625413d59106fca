/*
 * Integer bit numbers for option settings, each handed to the registry bit test to read one stored
 * on/off flag. Every value lies between 2 and 219, so all fit inside the 256 available bits, and
 * no two constants here share a bit. Some of the same bit numbers are declared again in other
 * classes under other names. The bit with the value 53 is one example: changing a number here does
 * not change those other declarations, so settings read through both names would then split apart.
 */
using System;

namespace AsBase
{
	// Registry bits (RegUtilAs.TestRegBit: 256 bits in the words "f1".."f8") of the options page: the bits of
	// project.REGBIT (MAX - n) that the code reads for the same settings (DontReloadSongOnStartup 180, LogAlways 166, ...).
	public static class RU
	{
		public const int bitAsLog = 166;
		public const int bitAutoTie = 219;
		public const int bitCheckForNewVersionAtStartup = 190;
		public const int bitChkAudioSubsysChangedSF = 30;
		public const int bitDefaultAudioStereoOut = 110;
		public const int bitDelayRecording = 74;
		public const int bitClipWndTNotes = 10;
		public const int bitDisableBeam = 22;
		public const int bitDisableDuplex = 28;
		public const int bitDisshowRests = 51;
		public const int bitDoNotUseMidiOutAllowMidiFiles = 62;
		public const int bitFloatingPointMixing = 134;
		public const int bitHiddenAsLogPrompted = 120;
		public const int bitHiddenCheckedForNewVerAtStartupPrompted = 89;
		public const int bitLitClicksToClefChg = 192;
		public const int bitSFDisabled = 25;
		public const int bitNoRecordVuTracks = 106;
		public const int bitDoPlaybackVuTracks = 26;
		public const int bitMonitorAudioEffects = 102;
		public const int bitMonitorAudioSrc = 103;
		public const int bitMonoAudio = 183;
		public const int bitMultiFileRec = 93;
		public const int bitNoGraphAliasing = 188;
		public const int bitNoSound = 52;
		public const int bitNoTemplate = 186;
		public const int bitNoTimeLimitWarning = 2;
		public const int bitRecAndPlaySysex = 38;
		public const int bitRecNoOverlapRests = 189;
		public const int bitRecNoRests = 36;
		public const int bitRecProgChg = 197;
		public const int bitRecTracksFromChnnls = 11;
		/// <summary>
		/// The same bit number as the song-reload setting named in the header comment, so a change
		/// must keep both in step.
		/// </summary>
		public const int bitReload = 180;
		public const int bitSongFolderIsLastFolder = 178;
		/// <summary>
		/// Bit 53 is also REG_BIT.PAN_INT_127 and RA.HeliumVol, so reading any of these names tests
		/// one stored flag.
		/// </summary>
		public const int bitVol127 = 53;
		public const int bitStaffUseDoReMi = 94;
		public const int bitStopSendsAllNotesOff = 142;
		public const int bitVuMeterPlayMasterDisable = 29;
		public const int bitnoHelp = 161;
		public const int bitUseRewire = 199;
	}
}
