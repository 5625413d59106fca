using System;

namespace AsBase
{
	// Registry bits (RegUtilAs.TestRegBit: 256 bits in the words "f1".."f8") of the options page.
	public static class RU
	{
		public const int bitAsLog = 1;
		public const int bitAutoTie = 2;
		public const int bitCheckForNewVersionAtStartup = 3;
		public const int bitChkAudioSubsysChangedSF = 5;
		public const int bitDefaultAudioStereoOut = 8;
		public const int bitDelayRecording = 9;
		public const int bitClipWndTNotes = 10;
		public const int bitDisableBeam = 12;
		public const int bitDisableDuplex = 13;
		public const int bitDisshowRests = 14;
		public const int bitDoNotUseMidiOutAllowMidiFiles = 15;
		public const int bitFloatingPointMixing = 16;
		public const int bitHiddenAsLogPrompted = 18;
		public const int bitHiddenCheckedForNewVerAtStartupPrompted = 20;
		public const int bitLitClicksToClefChg = 21;
		public const int bitSFDisabled = 25;
		public const int bitNoRecordVuTracks = 26;
		public const int bitDoPlaybackVuTracks = 29;
		public const int bitMonitorAudioEffects = 31;
		public const int bitMonitorAudioSrc = 34;
		public const int bitMonoAudio = 35;
		public const int bitMultiFileRec = 37;
		public const int bitNoGraphAliasing = 39;
		public const int bitNoSound = 40;
		public const int bitNoTemplate = 42;
		public const int bitNoTimeLimitWarning = 43;
		public const int bitRecAndPlaySysex = 44;
		public const int bitRecNoOverlapRests = 45;
		public const int bitRecNoRests = 46;
		public const int bitRecProgChg = 47;
		public const int bitRecTracksFromChnnls = 48;
		public const int bitReload = 49;
		public const int bitSongFolderIsLastFolder = 51;
		public const int bitVol127 = 53;
		public const int bitStaffUseDoReMi = 54;
		public const int bitStopSendsAllNotesOff = 55;
		public const int bitVuMeterPlayMasterDisable = 56;
		public const int bitnoHelp = 161;
		public const int bitUseRewire = 199;
	}
}
