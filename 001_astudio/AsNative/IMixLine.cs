/*
 * Contract for a mixer line: channel, connection and control counts, plus its controls and source
 * lines looked up by index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public interface IMixLine
	{
		int Channels { get; set; }
		int ComponentType { get; set; }
		int Connections { get; set; }
		int Controls { get; set; }
		AsNative.IMixCtrl GetCtrl(short iCtrl, out int hr);
		string Name { get; set; }
		AsNative.IMixLine Source(short iSrc, out int hr);
	}
}
