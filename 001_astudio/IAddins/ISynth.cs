/*
 * Synthesizer contract covering banks and patches with their names, families and descriptions, the
 * drum channel and drum names, keyboard zones, transposition and latency, and loading, saving and
 * the modified flag for the file at Path.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public interface ISynth
	{
		int BankActive { get; set; }
		int BankCount();
		int BankNum(int iBank);
		int BankSelMethod { get; set; }
		string ControllerName(int iCtrl);
		int DrumChan { get; set; }
		void DrumInfo(int iBankProg, int iDrum, ref int iNote, ref string strName);
		string GetPatchDescription(int iPatch);
		int GetPatchFamily(int iPatch);
		/// <summary>
		/// The patch library is available both as an object and as its form.
		/// </summary>
		object GetPatchLib();
		System.Windows.Forms.Form GetPatchLibForm();
		string GetPatchName(int iPatch);
		string GetPercBankProgName(int iProg);
		/// <summary>
		/// InitSynth takes the host, an id string for error text, a port object and the path of a
		/// patch library.
		/// </summary>
		bool InitSynth(IAddins.IStudio studio, string strSynthIdForErrs, object port, string strPathPatchlib);
		bool IsSfontSynth();
		void LoadBank(string strPath);
		bool LoadProgToPatch(int iProg, int iPatch);
		bool Modified { get; set; }
		int MsecLatency { get; set; }
		int PatchCount();
		bool PatchIsDrum(int iPatch);
		string Path { get; set; }
		bool Save();
		int SetPatchDescription(int iPatch, string strNewValue);
		int SetPatchFamily(int iPatch, int iFamily);
		int SetPatchName(int iPatch, string strName);
		/// <summary>
		/// Each zone setter takes a zone index and one value: channel, low note, high note or
		/// transpose.
		/// </summary>
		void SetZoneChan(int iZone, int iValue);
		void SetZoneNoteHigh(int iZone, int iValue);
		void SetZoneNoteLow(int iZone, int iValue);
		void SetZoneTranspose(int iZone, int iValue);
		string SynthName { get; set; }
		string SynthProps();
		int Transpose { get; set; }
	}
}
