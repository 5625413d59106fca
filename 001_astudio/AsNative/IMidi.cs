/*
 * Contract the MIDI engine implements: device property queries, LED status, slave time-code offset
 * and flags; Midi forwards the int property numbers to its short-property methods.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IMidi
	{
		public const int AS_INPUT_INACTIVE = 0x100;	// status off, MIDI in ports closed too
		void DevPropInStr(short idevIn, int iProp, out string str);
		int DevPropOutInt(short idevOut, int iProp, out int iVal);
		int DevPropOutStr(short idevOut, int iProp, out string str);
		int LedStatus { get; set; }
		int MsecSlaveTimeCodeOffset { get; set; }
		void SetFlags(int flags);
	}
}
