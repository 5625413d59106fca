/*
 * Contract for a VST effect or instrument: capability queries, filter information read and set as
 * int, float or string, saved and loaded properties, bank or program files, latency, a property
 * page and a MIDI out port.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IVstEffect
	{
		int AutoStream(int iParam, int pAutomationStream);
		int CanDo(string strCanDo);
		int FilterInfoInt(int iParm, int iParm1, out int hr);
		float FilterInfoR4(int iParm, int iParm1, out int hr);
		string FilterInfoStr(int iParm, int iParm1, out int hr);
		void InitVsti();
		int LoadProps(int hProps);
		int LoadSaveBankProg(string strPath, int flags);
		int MsecLatency { get; set; }
		string Name { get; set; }
		System.IntPtr SaveProps(out int cb, out int hr);
		void SetDuration(int cSamples);
		void SetFilterInfoInt(int iParm, int iParm1, int lValue);
		void SetFilterInfoR4(int iParm, int iParm1, float flValue);
		void SetMidiOutPort(AsNative.MidiOutPort port);
		void ShowPropPage1(int hwndOwner, int xLeft, int yTop, string strCaption);
		int Tag { get; set; }
	}
}
