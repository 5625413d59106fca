// Stand-in for the sound card's MIDI out device (the winmm midiOut driver): one device. While MIDIOUT_LOG is set it
// appends one line per message it is sent: milliseconds since it was opened, port name, message bytes in hex.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace AsNative
{
	internal class MidiOutDev
	{
		public const int Count = 1;
		public const string Name = "StandInMidiOut";
		static readonly object s_lock = new object();
		readonly Stopwatch m_sw = Stopwatch.StartNew();
		string m_strLog { get { return Environment.GetEnvironmentVariable("MIDIOUT_LOG"); } }

		// Milliseconds since the device was opened
		public long Msec { get { return m_sw.ElapsedMilliseconds; } }

		// The message is played at msec (device time); a stream device plays each message at its stamp.
		public void Send(long msec, byte[] rgb, int cb)
		{
			if (string.IsNullOrEmpty(m_strLog))
				return;
			StringBuilder sb = new StringBuilder();
			sb.Append(msec).Append(' ').Append(Name).Append(' ');
			for (int i = 0; i < cb; i++)
				sb.Append(rgb[i].ToString("X2"));
			sb.Append('\n');
			lock (s_lock)
				File.AppendAllText(m_strLog, sb.ToString());
		}
	}
}
