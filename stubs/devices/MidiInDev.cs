// Stand-in for the sound card's MIDI in device (the winmm midiIn driver): one device. With MIDIIN_FILE set, once
// started it delivers the file's lines "milliseconds hexbytes..." at those times after the start; unset it stays silent.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace AsNative
{
	internal class MidiInDev
	{
		public const int Count = 1;
		public const string Name = "StandInMidiIn";
		Thread m_th;
		volatile bool m_fStop;

		// deliver(msec since start, packed short message: status | data1 << 8 | data2 << 16)
		public void Start(Action<int, int> deliver)
		{
			string strFile = Environment.GetEnvironmentVariable("MIDIIN_FILE");
			if (m_th != null || string.IsNullOrEmpty(strFile) || !File.Exists(strFile))
				return;
			m_fStop = false;
			string[] rgLine = File.ReadAllLines(strFile);
			m_th = new Thread(() => Run(rgLine, deliver));
			m_th.IsBackground = true;
			m_th.Start();
		}

		public void Stop()
		{
			m_fStop = true;
			if (m_th != null && m_th != Thread.CurrentThread)
				m_th.Join();
			m_th = null;
		}

		void Run(string[] rgLine, Action<int, int> deliver)
		{
			Stopwatch sw = Stopwatch.StartNew();
			foreach (string strLine in rgLine)
			{
				string[] rgTok = strLine.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (rgTok.Length < 2)
					continue;
				int msec = int.Parse(rgTok[0]);
				string strHex = string.Join("", rgTok, 1, rgTok.Length - 1);
				int dw = 0;
				for (int i = 0; i + 1 < strHex.Length && i < 6; i += 2)
					dw |= Convert.ToInt32(strHex.Substring(i, 2), 16) << (i * 4);
				while (!m_fStop && sw.ElapsedMilliseconds < msec)
					Thread.Sleep(1);
				if (m_fStop)
					return;
				deliver(msec, dw);
			}
		}
	}
}
