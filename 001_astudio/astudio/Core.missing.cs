using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class Core
	{
		public int ABOVE_STAFF_ROWS__TRACK1_AT_ROW { get; set; }
		public int AUTOMATION_OFF_0 { get; set; }
		public int AUTOMATION_PLAYBACK_RECORD_MAN_2 { get; set; }
		public int CAP_AUTOMIXVOL { get; set; }
		public int CAP_VOLMIX { get; set; }
		public int COL_PAN { get; set; }
		public int COL_VOLUME { get; set; }
		public static int COLMIXR_METC { get; set; }
		public static int COLMIXR_VOLINPUT { get; set; }
		public int DEFAULT_VOL_MIX_WAVE_PLUS { get; set; }
		public int ECHO_LINE_OK { get; set; }
		public int ECHO_SYN_OK { get; set; }
		public int ECHO_WIN_OK { get; set; }
		public static int EIEFFP_TRACK_SUMMARY { get; set; }
		public static int EIEFFP_VSTI { get; set; }
		public static int EIHIDETRACK_PMIX { get; set; }
		public static int EIHIDETRACK_PMIX_ALLAUTO { get; set; }
		public static int EIHIDETRACK_Rearrange { get; set; }
		public int ERR_SLOW_OUT { get; set; }
		public int ERR_SLOW_RECORD { get; set; }
		public int EVT_CTL_STATE_CHANGE { get; set; }
		public int FOR_MASTER_WAVE_QUALITY { get; set; }
		public static dynamic g_Core { get; set; }
		public int IMG_15x15_MetRight { get; set; }
		public int IMG_15x15_MetXTick { get; set; }
		public static int iWaveForm { get; set; }
		public void MixrPict_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) { throw new NotImplementedException(); }
		public int PAGE_AUDIO { get; set; }
		public int PAGE_LANDMARK { get; set; }
		public int PAGE_METRONOME { get; set; }
		public int PAGE_TRACK { get; set; }
		public int SHOW_VOLMIX { get; set; }
		public int SHOWFIELD_MASK_AudioOut { get; set; }
		public const int TAPEBTN_PLAY = 1;
		public const int TAPEBTN_RECORD = 2;
		public const int TAPEBTN_REWIND = 3;
		public const int TAPEBTN_SKIP = 4;
		public const int TAPEBTN_STOP = 5;
		public const int TAPEBTN_VU_MONITOR = 6;
		public int TIMER_CONTROLLER { get; set; }
		public int TIMER_DEVADDED_REMOVED { get; set; }
		public int TIMER_LATENCY { get; set; }
		public int TIMER_LOG_ANVIL_NATIVE { get; set; }
		public int TIMER_PERFORMER { get; set; }
		public int TIMER_SCROLLSELECT { get; set; }
		public int TIMER_SEQ { get; set; }
		public int TIMER_SYNTH_PROMPT { get; set; }
		public int TIMER_TRACKING_FADER { get; set; }
		public int TIMER_US428 { get; set; }
		public int TIMER_WMM { get; set; }
		public int TIMEUNIT_MSEC_2 { get; set; }
		public int TIMEUNIT_TICK_0 { get; set; }
		public int TOOLBAR_DX_FILTERS_ACTION_SHOW_DLG { get; set; }
		public int TOOLBAR_DX_FILTERS_ACTION_SHOW_MENU { get; set; }
		public int TOOLBAR_IMAGE_ECHO_SEND_OFF { get; set; }
		public void TrkNotesAudioDraw(System.Drawing.Graphics p0, int p1, System.Drawing.Rectangle p2) { throw new NotImplementedException(); }
		public bool TrkNotesGetWaveSel(ref AsNative.Wave p0, ref int p1, ref int p2, ref int p3, ref int p4) { throw new NotImplementedException(); }
		public short TYPE_WAVE { get; set; }
		public int UPDATE1_DELAY_SHOWPAGE { get; set; }
		public int UPDATE1_SCROLL_POS { get; set; }
		public void UpdateFreeSpace() { throw new NotImplementedException(); }
		public int VIEWSTATE_Audio { get; set; }
		public const int VOL_ACTION_DBLCLICK = 7;
		public const int VOL_ACTION_DRAG = 8;
		public const int VOL_ACTION_MOUSEUP = 9;
	}
}
