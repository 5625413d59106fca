using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	// A MIDI input port: once started, what its device delivers goes through the routing to the event handler.
	public class MidiInPort
	{
		readonly Midi m_midi;
		int m_idevIn = -1;
		MidiInDev m_dev;

		internal MidiInPort(Midi midi)
		{
			m_midi = midi;
		}

		public int Flags { get; set; }
		internal int DevIdIn { get { return m_idevIn; } }
		public int GetInStart() { return m_dev != null ? 1 : 0; }

		public int SetDevIdIn(short idevIn)
		{
			if (idevIn < 0 || idevIn >= MidiInDev.Count)
				return Midi.E_BADDEVICEID;
			bool fStarted = m_dev != null;
			SetInStart(0);
			m_idevIn = idevIn;
			return fStarted ? SetInStart(1) : 0;
		}

		public int SetInStart(sbyte fStart)
		{
			if (fStart != 0)
			{
				if (m_dev != null)
					return 0;
				if (m_idevIn < 0)
					return Midi.E_BADDEVICEID;
				m_dev = new MidiInDev();
				int msecStarted = Environment.TickCount;
				m_dev.Start((msec, dwEvent) => m_midi.MidiIn(this, msecStarted + msec, dwEvent));
			}
			else if (m_dev != null)
			{
				m_dev.Stop();
				m_dev = null;
			}
			return 0;
		}

		// No system exclusive arrives from the stand-in device: buffers are queued (count returned), none fills
		public int SysexInAddBufs(short cBufs) { return cBufs; }
		public int SysexInByteCount() { return 0; }
		public int SysexInBytes(short cb, out int cbRead, out int hr) { cbRead = 0; hr = 0; return 0; }
		public void SysexInFreeBuf() { }
		public int SysexInGet() { return Midi.S_NO_SYSEX; }
	}
}
