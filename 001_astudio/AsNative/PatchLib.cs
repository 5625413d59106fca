using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public class PatchLib
	{
		public int BankActive { get; set; }
		public int BankCount { get; set; }
		public short BankNew(string p0, out int p1) { throw new NotImplementedException(); }
		public System.IntPtr GetBankData(short p0, out int p1, out int p2) { throw new NotImplementedException(); }
		public string GetBankName(short p0, out int p1) { throw new NotImplementedException(); }
		public int GetBankProgToPatch(short p0, short p1, out int p2) { throw new NotImplementedException(); }
		public System.IntPtr GetPatchData(short p0, out int p1, out int p2) { throw new NotImplementedException(); }
		public string GetPatchDescription(short p0, out int p1) { throw new NotImplementedException(); }
		public int GetPatchFamily(short p0, out int p1) { throw new NotImplementedException(); }
		public string GetPatchName(short p0, out int p1) { throw new NotImplementedException(); }
		public System.IntPtr GetSynthGlobalState(out int p0, out int p1) { throw new NotImplementedException(); }
		public int Load(string p0, string p1) { throw new NotImplementedException(); }
		public int Modified { get; set; }
		public int MsecLatency { get; set; }
		public int PatchCount { get; set; }
		public int PatchNew(string p0, int p1, out int p2) { throw new NotImplementedException(); }
		public int Save(string p0, string p1) { throw new NotImplementedException(); }
		public int SetBankData(short p0, int p1) { throw new NotImplementedException(); }
		public int SetBankProgToPatch(int p0, int p1, short p2) { throw new NotImplementedException(); }
		public int SetPatchData(short p0, int p1) { throw new NotImplementedException(); }
		public int SetPatchDescription(short p0, string p1) { throw new NotImplementedException(); }
		public int SetPatchFamily(short p0, short p1) { throw new NotImplementedException(); }
		public int SetPatchName(short p0, string p1) { throw new NotImplementedException(); }
		public int SetSynthGlobalState(int p0) { throw new NotImplementedException(); }
		public short Transpose { get; set; }
	}
}
