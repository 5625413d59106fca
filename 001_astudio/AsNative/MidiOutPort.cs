using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public class MidiOutPort
	{
		public int EliminateFeedback { get; set; }
		public int Flags { get; set; }
		public int GetDevIdOut() { throw new NotImplementedException(); }
		public int GetOutStart() { throw new NotImplementedException(); }
		public AsNative.PatchLib GetPatchlibUtil(string p0, int p1, object p2) { throw new NotImplementedException(); }
		public int GetPropInt(int p0) { throw new NotImplementedException(); }
		public int GetSysexOutStart() { throw new NotImplementedException(); }
		public int GetVolumeOut(out short p0, out short p1) { throw new NotImplementedException(); }
		public void OutEvent(short p0, int p1, int p2) { throw new NotImplementedException(); }
		public int OutEventLater(int p0, short p1, short p2, short p3) { throw new NotImplementedException(); }
		public void SetDevIdOut(short p0) { throw new NotImplementedException(); }
		public int SetOutStart(sbyte p0) { throw new NotImplementedException(); }
		public int SetSysexOutStart(sbyte p0) { throw new NotImplementedException(); }
		public int SetVolumeOut(short p0, short p1) { throw new NotImplementedException(); }
		public void SysexOutByte(short p0) { throw new NotImplementedException(); }
		public void SysexOutInit() { throw new NotImplementedException(); }
		public void SysexOutPut() { throw new NotImplementedException(); }
		public void SysexOutWait() { throw new NotImplementedException(); }
	}
}
