using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	// Device kinds of ReportDeviceInUse: 0 audio in, 1 audio out, 2 MIDI in, 3 MIDI out
	public static class DeviceType
	{
		public const int kDtMidiOutDevice = 3;
	}
}
