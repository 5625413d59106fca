using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public class Midi
	{
		public int AddRouting(AsNative.MidiInPort p0, int p1, int p2, int p3, AsNative.MidiOutPort p4, int p5) { throw new NotImplementedException(); }
		public void DeleteAllRouting() { throw new NotImplementedException(); }
		public int DevPropInInt(short p0, short p1, out int p2) { throw new NotImplementedException(); }
		public int DevPropInStr(short p0, short p1, out string p2) { throw new NotImplementedException(); }
		public int DevPropOutInt(short p0, short p1, out int p2) { throw new NotImplementedException(); }
		public int DevPropOutStr(short p0, short p1, out string p2) { throw new NotImplementedException(); }
		public AsNative.MidiInPort GetMidiInPort(out int p0) { throw new NotImplementedException(); }
		public AsNative.MidiOutPort GetMidiOutPortForDev(short p0, out int p1) { throw new NotImplementedException(); }
		public AsNative.MidiOutPort GetMidiOutPortForRewire(int p0, out int p1) { throw new NotImplementedException(); }
		public AsNative.MidiOutPort GetMidiOutPortForVSTi(AsNative.VstEffect p0, out int p1) { throw new NotImplementedException(); }
		public int GetStatus() { throw new NotImplementedException(); }
		public int PlayerPianoStatus { get; set; }
		public AsNative.MidiSequence Sequence { get; set; }
		public void SetFlags(int p0) { throw new NotImplementedException(); }
		public int SetMetDevice(AsNative.MidiOutPort p0, AsNative.Mix p1, int p2) { throw new NotImplementedException(); }
		public int SetMetParms(short p0, short p1, short p2, short p3, short p4, short p5) { throw new NotImplementedException(); }
		public int SetMetState(int p0) { throw new NotImplementedException(); }
		public int SetMetWave(int p0, int p1) { throw new NotImplementedException(); }
		public int SetStatus(object p0) { throw new NotImplementedException(); }
		public void SetSyncMode(short p0) { throw new NotImplementedException(); }
	}
}
