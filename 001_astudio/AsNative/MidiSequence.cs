using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public class MidiSequence
	{
		public void Duration(int p0, out int p1) { throw new NotImplementedException(); }
		public int FindTempoAt(int p0, ref int p1, ref int p2) { throw new NotImplementedException(); }
		public int Format { get; set; }
		public int GetSongFlags() { throw new NotImplementedException(); }
		public int Load() { throw new NotImplementedException(); }
		public int MillisecsOfTicks1(int p0, ref int p1, out double p2) { throw new NotImplementedException(); }
		public sbyte Modified { get; set; }
		public string Path { get; set; }
		public int Save() { throw new NotImplementedException(); }
		public int SetConstantTempo(int p0) { throw new NotImplementedException(); }
		public void SetSongFlags(int p0) { throw new NotImplementedException(); }
		public int SetTempoAt(int p0, int p1) { throw new NotImplementedException(); }
		public int TicksOfMillisecs(int p0, ref int p1, out int p2) { throw new NotImplementedException(); }
		public int TimeDivision { get; set; }
		public AsNative.Tracks Tracks { get; set; }
		public void Unload() { throw new NotImplementedException(); }
	}
}
