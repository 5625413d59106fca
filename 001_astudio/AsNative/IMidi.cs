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
		void DevPropInStr(short p0, int p1, out string p2);
		int DevPropOutInt(short p0, int p1, out int p2);
		int DevPropOutStr(short p0, int p1, out string p2);
		int LedStatus { get; set; }
		int MsecSlaveTimeCodeOffset { get; set; }
		void SetFlags(int p0);
	}
}
