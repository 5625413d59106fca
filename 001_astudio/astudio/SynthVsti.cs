using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	public class SynthVsti : IAddins.ISynth
	{
		public void SetVsti(AsNative.IVstEffect p0) { throw new NotImplementedException(); }
		public void ShowPropertiesDialog() { throw new NotImplementedException(); }
		public int BankActive { get; set; }
		public int BankCount() { throw new NotImplementedException(); }
		public int BankNum(int iBank) { throw new NotImplementedException(); }
		public int BankSelMethod { get; set; }
		public string ControllerName(int iCtrl) { throw new NotImplementedException(); }
		public int DrumChan { get; set; }
		public void DrumInfo(int iBankProg, int iDrum, ref int iNote, ref string strName) { throw new NotImplementedException(); }
		public string GetPatchDescription(int iPatch) { throw new NotImplementedException(); }
		public int GetPatchFamily(int iPatch) { throw new NotImplementedException(); }
		public object GetPatchLib() { throw new NotImplementedException(); }
		public System.Windows.Forms.Form GetPatchLibForm() { throw new NotImplementedException(); }
		public string GetPatchName(int iPatch) { throw new NotImplementedException(); }
		public string GetPercBankProgName(int iProg) { throw new NotImplementedException(); }
		public bool InitSynth(IAddins.IStudio studio, string strSynthIdForErrs, object port, string strPathPatchlib) { throw new NotImplementedException(); }
		public bool IsSfontSynth() { throw new NotImplementedException(); }
		public void LoadBank(string strPath) { throw new NotImplementedException(); }
		public bool LoadProgToPatch(int iProg, int iPatch) { throw new NotImplementedException(); }
		public bool Modified { get; set; }
		public int MsecLatency { get; set; }
		public int PatchCount() { throw new NotImplementedException(); }
		public bool PatchIsDrum(int iPatch) { throw new NotImplementedException(); }
		public string Path { get; set; }
		public bool Save() { throw new NotImplementedException(); }
		public int SetPatchDescription(int iPatch, string strNewValue) { throw new NotImplementedException(); }
		public int SetPatchFamily(int iPatch, int iFamily) { throw new NotImplementedException(); }
		public int SetPatchName(int iPatch, string strName) { throw new NotImplementedException(); }
		public void SetZoneChan(int iZone, int iValue) { throw new NotImplementedException(); }
		public void SetZoneNoteHigh(int iZone, int iValue) { throw new NotImplementedException(); }
		public void SetZoneNoteLow(int iZone, int iValue) { throw new NotImplementedException(); }
		public void SetZoneTranspose(int iZone, int iValue) { throw new NotImplementedException(); }
		public string SynthName { get; set; }
		public string SynthProps() { throw new NotImplementedException(); }
		public int Transpose { get; set; }
	}
}
