/*
 * Receiver for MIDI events, each given with its msecEvent time, evkind, channel and two
 * parameters.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public interface IAddinMidiEventHandler
	{
		void HandleMidiEvent(int msecEvent, int evkind, int iChan, int iParm1, int iParm2);
	}
}
