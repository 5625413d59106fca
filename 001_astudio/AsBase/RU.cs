using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class RU
	{
		public static int bitAsLog { get; set; }
		public static int bitAutoTie { get; set; }
		public static int bitCheckForNewVersionAtStartup { get; set; }
		public static object bitChkAudioSubsysChangedSF { get; set; }
		public static int bitClipWndTNotes { get; set; }
		public static int bitDefaultAudioStereoOut { get; set; }
		public static int bitDelayRecording { get; set; }
		public static int bitDisableBeam { get; set; }
		public static int bitDisableDuplex { get; set; }
		public static int bitDisshowRests { get; set; }
		public static int bitDoNotUseMidiOutAllowMidiFiles { get; set; }
		public static int bitDoPlaybackVuTracks { get; set; }
		public static int bitFloatingPointMixing { get; set; }
		public static object bitHiddenAsLogPrompted { get; set; }
		public static object bitHiddenCheckedForNewVerAtStartupPrompted { get; set; }
		public static int bitLitClicksToClefChg { get; set; }
		public static int bitMonitorAudioEffects { get; set; }
		public static int bitMonitorAudioSrc { get; set; }
		public static int bitMonoAudio { get; set; }
		public static object bitMultiFileRec { get; set; }
		public static int bitNoGraphAliasing { get; set; }
		public static int bitnoHelp { get; set; }
		public static int bitNoRecordVuTracks { get; set; }
		public static int bitNoSound { get; set; }
		public static int bitNoTemplate { get; set; }
		public static int bitNoTimeLimitWarning { get; set; }
		public static int bitRecAndPlaySysex { get; set; }
		public static int bitRecNoOverlapRests { get; set; }
		public static int bitRecNoRests { get; set; }
		public static int bitRecProgChg { get; set; }
		public static int bitRecTracksFromChnnls { get; set; }
		public static int bitReload { get; set; }
		public static int bitSFDisabled { get; set; }
		public static int bitSongFolderIsLastFolder { get; set; }
		public static int bitStaffUseDoReMi { get; set; }
		public static int bitStopSendsAllNotesOff { get; set; }
		public static int bitUseRewire { get; set; }
		public static int bitVol127 { get; set; }
		public static int bitVuMeterPlayMasterDisable { get; set; }
	}
}
