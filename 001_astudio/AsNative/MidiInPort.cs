using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public class MidiInPort
	{
		public int Flags { get; set; }
		public int GetInStart() { throw new NotImplementedException(); }
		public int SetDevIdIn(short p0) { throw new NotImplementedException(); }
		public int SetInStart(sbyte p0) { throw new NotImplementedException(); }
		public int SysexInAddBufs(short p0) { throw new NotImplementedException(); }
		public int SysexInByteCount() { throw new NotImplementedException(); }
		public int SysexInBytes(short p0, out int p1, out int p2) { throw new NotImplementedException(); }
		public void SysexInFreeBuf() { throw new NotImplementedException(); }
		public int SysexInGet() { throw new NotImplementedException(); }
	}
}
