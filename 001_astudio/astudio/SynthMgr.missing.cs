using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class SynthMgr
	{
		// Sequencer-specific chunks of track 1 that hold the synths' channel and zone maps.
		public enum chunkKind { chSynths = 1, chChanMap = 33, chZoneMap = 34 }
		public static int DevIdOfName(string p0, bool p1, bool p2, bool p3) { throw new NotImplementedException(); }
		public static int DUPLEX_CM_MidiAllowStart { get; set; }
		public static int E_FAIL { get; set; }
		public static int ERR_NoFreeChanForInstrument { get; set; }
		public static int ERR_SetChanOrPort { get; set; }
		public static int fMidiOutInput { get; set; }
		public static short fMidiOutSynced { get; set; }
		public static int fSynthEchoNotify { get; set; }
		public static int IClassOfSynthMapper() { throw new NotImplementedException(); }
		public static int LOGSYN_MacroRemote { get; set; }
		public const int MacroDelEditKey = 1;
		public const int MacroDelNote = 2;
		public const int MacroErase = 3;
		public const int MacroEraseSong = 4;
		public static int MacroMC { get; set; }
		public const int MacroNextStep = 5;
		public const int MacroPlay = 6;
		public const int MacroRec = 7;
		public const int MacroRew = 8;
		public const int MacroStop = 9;
		public const int MacroVolumeValue = 10;
		public static int MapStyleChanAllowNone { get; set; }
		public static int MapStyleChanAuto { get; set; }
		public static int MIDICONTROL { get; set; }
		public static int MidiHandlerExc { get; set; }
		public static int MidiHandlerRemAutomationForExc { get; set; }
		public static int MIDIPITCHBEND { get; set; }
		public static int MIDIREMOTE { get; set; }
		public static int MM_CTRL_LocalControlOnOff { get; set; }
		public static void PlayNotes(int[] p0, int[] p1, int p2, int p3, int p4) { throw new NotImplementedException(); }
		public static int PROFBIT_DisableMidIn { get; set; }
		public static int PROFBIT_DisableMidInOut { get; set; }
		public static int PROFBIT_DisableMidInWaveout { get; set; }
		public static int RmPort_US428_BASE { get; set; }
		public static object RsB_UIDisableSwipeAndAutoSense { get; set; }
		public static short TrackKindAudio { get; set; }
		public enum MIDI_HANDLER
		{
			UIMIDI_AUTOMATION = 0,
		}
	}
}
