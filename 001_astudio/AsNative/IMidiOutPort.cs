/*
 * Contract for a MIDI output port: its device id, whether output is started, flags, and sending
 * one short message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IMidiOutPort
	{
		int Flags { get; set; }
		int GetDevIdOut();
		int GetOutStart();
		void OutEvent(short status, int iParm1, int iParm2);
		void SetDevIdOut(int idevOut);
	}
}
