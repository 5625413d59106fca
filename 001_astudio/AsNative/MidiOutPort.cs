using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	// A MIDI output port: a device (SetDevIdOut), a VSTi or a ReWire device; only the device kind has hardware here.
	public class MidiOutPort : AsNative.IMidiOutPort
	{
		readonly Midi m_midi;
		int m_idevOut = -1;
		MidiOutDev m_dev;
		short m_volL = -1, m_volR = -1;
		byte[] m_rgbSysex = new byte[0];
		int m_cbSysex;
		bool m_fSysexStarted;
		internal long m_msecPlayBase;	// device msec when the song started playing

		internal MidiOutPort(Midi midi, int idevOut)
		{
			m_midi = midi;
			m_idevOut = idevOut;
		}

		public int EliminateFeedback { get; set; }
		public int Flags { get; set; }
		public int GetDevIdOut() { return m_idevOut; }
		public int GetOutStart() { return m_dev != null ? 1 : 0; }
		// No SoundFont card here, so no SoundFont patch library; strId is the accessory id its file is saved with
		public AsNative.PatchLib GetPatchlibUtil(string strId, int lParam, object varParam) { return new AsNative.PatchLib(strId); }

		// 0 the port's version: from 4 on it times events itself (OutEventLater), as a preview's note-off needs
		// (SynthMgr.PlayNote1); the others are its device's (Midi.DevPropOutInt)
		public int GetPropInt(int iProp)
		{
			int iVal;
			if (iProp == 0)
				return 4;
			m_midi.DevPropOutInt((short)m_idevOut, (short)iProp, out iVal);
			return iVal;
		}

		public int GetSysexOutStart() { return m_fSysexStarted ? 1 : 0; }

		public int GetVolumeOut(out short volL, out short volR)
		{
			volL = m_volL;
			volR = m_volR;
			return m_volL < 0 ? Midi.E_NOTSUPPORTED : 0;
		}

		// A short message now: status, iParm1 and iParm2 data bytes
		public void OutEvent(short status, int iParm1, int iParm2)
		{
			if (m_dev != null)
				Send(m_dev.Msec, status, iParm1, iParm2);
		}

		// A short message msecDelay msec from now; status -1 only keeps the port busy for that time
		public int OutEventLater(int msecDelay, short status, short iParm1, short iParm2)
		{
			if (m_dev == null)
				return Midi.E_PORT_NOT_STARTED;
			if (status != -1)
				Send(m_dev.Msec + Math.Max(msecDelay, 0), status, iParm1, iParm2);
			return 0;
		}

		internal void Send(long msec, int status, int iParm1, int iParm2)
		{
			int cb = status == 0xF2 ? 3 : status == 0xF1 || status == 0xF3 ? 2 : status >= 0xF0 ? 1 : ((status & 0xF0) == 0xC0 || (status & 0xF0) == 0xD0) ? 2 : 3;
			if (m_dev != null)
				m_dev.Send(msec, new byte[] { (byte)status, (byte)iParm1, (byte)iParm2 }, cb);
		}

		internal long DevMsec { get { return m_dev != null ? m_dev.Msec : 0; } }

		public void SetDevIdOut(short idevOut)
		{
			bool fStarted = m_dev != null;
			SetOutStart(0);
			m_idevOut = idevOut;
			if (fStarted)
				SetOutStart(1);
		}
		void IMidiOutPort.SetDevIdOut(int idevOut) { SetDevIdOut((short)idevOut); }

		// Opens (1) or closes (0) the device; closing sends all notes off first
		public int SetOutStart(sbyte fStart)
		{
			if (fStart != 0)
			{
				if (m_dev == null)
				{
					// the MIDI mapper (-1) passes everything to the one device
					if (m_idevOut < -1 || m_idevOut >= MidiOutDev.Count)
						return Midi.E_BADDEVICEID;
					m_dev = new MidiOutDev();
				}
			}
			else if (m_dev != null)
			{
				AllNotesOff(m_dev.Msec);
				m_dev = null;
			}
			return 0;
		}

		internal void AllNotesOff(long msec)
		{
			for (int iChan = 0; iChan < 16; iChan++)
			{
				Send(msec, 0xB0 | iChan, 64, 0);
				Send(msec, 0xB0 | iChan, 123, 0);
			}
		}

		public int SetSysexOutStart(sbyte fStart)
		{
			m_fSysexStarted = fStart != 0;
			return m_dev == null && m_fSysexStarted ? Midi.E_PORT_NOT_STARTED : 0;
		}

		public int SetVolumeOut(short volL, short volR)
		{
			m_volL = volL;
			m_volR = volR;
			return 0;
		}

		public void SysexOutByte(short b)
		{
			if (m_cbSysex == m_rgbSysex.Length)
				Array.Resize(ref m_rgbSysex, m_cbSysex + 64);
			m_rgbSysex[m_cbSysex++] = (byte)b;
		}

		public void SysexOutInit() { m_cbSysex = 0; }

		public void SysexOutPut()
		{
			if (m_dev != null && m_cbSysex > 0)
				m_dev.Send(m_dev.Msec, m_rgbSysex, m_cbSysex);
			m_cbSysex = 0;
		}

		public void SysexOutWait() { }
	}
}
