using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	/// <summary>
	/// Single bits 16 and 32, so both can be combined.
	/// </summary>
	public enum MidiInFlags
	{
		kfInDevIn = 16,
		kfInDevRestartMaster = 32,
	}
}
