using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AsNative;
using Xunit;

// The engine (HostSound, Midi) playing a song to the MIDI out stand-in and recording from the MIDI in stand-in.
// The stand-ins read MIDIOUT_LOG / MIDIIN_FILE from the environment, so the tests run one at a time.
[Collection("AsNativeEngine")]
public class AsNativeEngineTests : IAsNativeEventHandler, IDisposable
{
	/// <summary>
	/// Made by the constructor and deleted with everything in it by Dispose, so each test's song
	/// and logs stay apart.
	/// </summary>
	readonly string m_dir = Path.Combine(Path.GetTempPath(), "asnative" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Set by Handle_DonePlayingMidi or by the second MIDI-in event; tests wait on it for at most
	/// 20 seconds.
	/// </summary>
	readonly ManualResetEvent m_evDone = new ManualResetEvent(false);
	/// <summary>
	/// Each entry is {device id, msec since recording started, packed event}, with the status in
	/// the low byte: 90 3C 64 arrives as 0x643C90.
	/// </summary>
	readonly List<int[]> m_rgIn = new List<int[]>();
	/// <summary>
	/// Counted by Handle_MetronomeClick and polled by the metronome test's setup.
	/// </summary>
	int m_cClicks;

	public AsNativeEngineTests() { Directory.CreateDirectory(m_dir); }
	public void Dispose() { Directory.Delete(m_dir, true); }

	// Two tracks at 500 ticks per quarter and the default 120 bpm, so a tick is a millisecond
	string WriteSong()
	{
		// MThd: header length 6, format 1, two tracks, division 0x01F4 = 500 ticks per quarter.
		var rgb = new List<byte> { 0x4D, 0x54, 0x68, 0x64, 0, 0, 0, 6, 0, 1, 0, 2, 0x01, 0xF4 };
		// Track lengths are one byte and include the 4-byte end-of-track added below, so a body
		// must stay under 252 bytes. Deltas are variable-length: 0x83 0x74 is 3*128+116 = 500 and
		// 0x81 0x7A is 250.
		Action<byte[]> track = rgbTrk =>
		{
			rgb.AddRange(new byte[] { 0x4D, 0x54, 0x72, 0x6B, 0, 0, 0, (byte)(rgbTrk.Length + 4) });
			rgb.AddRange(rgbTrk);
			rgb.AddRange(new byte[] { 0, 0xFF, 0x2F, 0 });
		};
		// note 60 at 0 for 500 ticks, note 64 at 500 for 250
		track(new byte[] { 0, 0x90, 60, 100, 0x83, 0x74, 0x80, 60, 0, 0, 0x90, 64, 90, 0x81, 0x7A, 0x80, 64, 0 });
		// channel 2: program 5 at 0, note 67 at 250 for 500
		track(new byte[] { 0, 0xC1, 5, 0x81, 0x7A, 0x91, 67, 80, 0x83, 0x74, 0x81, 67, 0 });
		string strPath = Path.Combine(m_dir, "song.mid");
		File.WriteAllBytes(strPath, rgb.ToArray());
		return strPath;
	}

	// Plays the song from the clock's position after the setup; returns the logged lines as (msec, hex)
	List<Tuple<long, string>> Play(int msecFrom, Action<HostSound, Midi, MidiOutPort> setup = null)
	{
		string strLog = Path.Combine(m_dir, "out.log");
		Environment.SetEnvironmentVariable("MIDIOUT_LOG", strLog);
		HostSound hsnd = new HostSoundClass();
		Midi midi;
		MidiSequence seq;
		int hr;
		hsnd.CreateMidi(out midi);
		hsnd.CreateSequence(out seq);
		seq.Path = WriteSong();
		Assert.Equal(0, seq.Load());
		midi.Sequence = seq;
		hsnd.SetEventHandler(this);
		MidiOutPort port = midi.GetMidiOutPortForDev(0, out hr);
		Assert.Equal(0, port.SetOutStart(1));
		// The clock counts samples at 44.1 per millisecond, so 400 ms gives 400*441/10 = 17640.
		hsnd.ClockSetParam(HostSound.WE_CLK_SET_SAMPLE, msecFrom * 441 / 10);
		// The setup runs before the status calls so metronome or sync settings are in place when
		// playing starts.
		if (setup != null)
			setup(hsnd, midi, port);
		Assert.Equal(0, midi.SetStatus(3));
		Assert.Equal(0, midi.SetStatus(5));
		Assert.True(m_evDone.WaitOne(20000));
		// The last note off is at tick 750, so the clock must have passed it.
		Assert.True(hsnd.ClockGetParam(HostSound.WE_CLK_TICKS) >= 750);
		midi.SetStatus(1);
		hsnd.SetEventHandler(null);
		Environment.SetEnvironmentVariable("MIDIOUT_LOG", null);
		// A log line is "msec field hex"; the middle field is ignored.
		return File.ReadAllLines(strLog).Select(s => s.Split(' ')).Select(rg => Tuple.Create(long.Parse(rg[0]), rg[2])).ToList();
	}

	[Fact]
	public void PlaySendsEventsAtTheirTicksThenNotesOff()
	{
		var rg = Play(0);
		var rgNotes = rg.Take(7).ToList();
		// The tick-0 program change on channel 2 follows the channel 1 note on; the two note offs
		// at 500 and 750 each share a millisecond with another event.
		Assert.Equal(new[] { "903C64", "C105", "914350", "803C00", "90405A", "804000", "814300" }, rgNotes.Select(t => t.Item2));
		long msec0 = rgNotes[0].Item1;
		Assert.Equal(new long[] { 0, 0, 250, 500, 500, 750, 750 }, rgNotes.Select(t => t.Item1 - msec0));
		// B0 7B 00 and B1 7B 00 are All Notes Off, sent on both channels once the song ends.
		Assert.Contains("B07B00", rg.Skip(7).Select(t => t.Item2));
		Assert.Contains("B17B00", rg.Skip(7).Select(t => t.Item2));
	}

	[Fact]
	public void PlayFromPositionSkipsEarlierNotesButKeepsTheProgram()
	{
		var rg = Play(400);
		// From 400 ms the notes begun at 0 and 250 are not sent, but their note offs are: 803C00
		// at 500 comes 100 ms after the program change.
		Assert.Equal(new[] { "C105", "803C00", "90405A", "804000", "814300" }, rg.Take(5).Select(t => t.Item2));
		long msec0 = rg[0].Item1;
		Assert.Equal(new long[] { 0, 100, 100, 350, 350 }, rg.Take(5).Select(t => t.Item1 - msec0));
	}

	// Met.StartPlaying, then Met.Sync's lead-in of two clicks: the beats click once playing
	[Fact]
	public void MetronomeClicksOnEveryBeatAccentingTheMeasureAfterTheLeadIn()
	{
		var rg = Play(0, (hsnd, midi, port) => {
			midi.SetMetDevice(port, null, 0);
			midi.SetMetParms(9, 100, 1, 37, 76, 77);
			midi.SetMetState((int)AsBase.METSTATE_TYPE.WAVE);
			midi.SetMetState((int)AsBase.METSTATE_TYPE.LEADIN);
			// Waits up to about 2 s for the two lead-in clicks before the song starts.
			for (int i = 0; i < 2000 && m_cClicks < 2; i++)
				Thread.Sleep(1);
		}).Where(t => t.Item2.StartsWith("99") || t.Item2.StartsWith("89")).Take(7).ToList();
		// Channel 10 only: two lead-in clicks on note 37 (0x25), then 76 (0x4C) on the measure's
		// first beat and 77 on the next, 500 ms apart at 120 bpm.
		Assert.Equal(new[] { "992564", "892500", "992564", "892500", "994C64", "894C00", "994D64" }, rg.Select(t => t.Item2));
		Assert.Equal(500, rg[6].Item1 - rg[4].Item1);
	}

	// As MTC master at 25 frames a second: the full frame where playing starts, then a quarter frame every 10 ms
	[Fact]
	public void SyncMasterSendsMidiTimeCode()
	{
		var rg = Play(400, (hsnd, midi, port) => {
			hsnd.ClockSetParam(HD_CLOCK.HDCP_FPS, 25);
			midi.SetSyncMode(0x102);
		}).Where(t => t.Item2.StartsWith("F")).Take(10).ToList();
		// The full frame's last data byte is frame 10, that is 400 ms at 25 fps. Quarter frames
		// carry piece numbers 0 to 7 in the high nibble, and 0x72 holds the rate bits for 25 fps.
		// A frame is 40 ms, so a quarter frame comes every 10 ms and eight of them take about 80
		// ms.
		Assert.Equal(new[] { "F07F7F01012000000AF7", "F10A", "F110", "F120", "F130", "F140", "F150", "F160", "F172", "F10C" }, rg.Select(t => t.Item2));
		Assert.InRange(rg[9].Item1 - rg[1].Item1, 79, 81);
	}

	[Fact]
	public void RoutingSendsMidiInTransposedToTheOutPortInsteadOfTheHandler()
	{
		string strIn = Path.Combine(m_dir, "in.txt"), strLog = Path.Combine(m_dir, "out.log");
		// Lines are "msec hex"; only the first note matches the routing, so the controller and the
		// channel 2 note go to the handler.
		File.WriteAllLines(strIn, new[] { "0 903C64", "0 B00740", "10 913C64" });
		Environment.SetEnvironmentVariable("MIDIIN_FILE", strIn);
		Environment.SetEnvironmentVariable("MIDIOUT_LOG", strLog);
		HostSound hsnd = new HostSoundClass();
		Midi midi;
		int hr;
		hsnd.CreateMidi(out midi);
		hsnd.SetEventHandler(this);
		MidiOutPort portOut = midi.GetMidiOutPortForDev(0, out hr);
		portOut.SetOutStart(1);
		MidiInPort port = midi.GetMidiInPort(out hr);
		port.SetDevIdIn(0);
		// notes 0..127 of channel 1 to channel 3, two up
		Assert.Equal(0, midi.AddRouting(port, 1 | 2048, 0, 127, portOut, (2 << 16) | (2 << 8) | 0));
		port.SetInStart(1);
		for (int i = 0; i < 2000 && m_rgIn.Count < 2; i++)
			Thread.Sleep(10);
		port.SetInStart(0);
		portOut.SetOutStart(0);
		Environment.SetEnvironmentVariable("MIDIIN_FILE", null);
		Environment.SetEnvironmentVariable("MIDIOUT_LOG", null);
		// 90 3C 64 leaves as 92 3E 64: channel 1 became channel 3 and note 60 became 62.
		Assert.Equal("923E64", File.ReadAllLines(strLog)[0].Split(' ')[2]);
		Assert.Equal(new[] { 0x4007B0, 0x643C91 }, m_rgIn.Select(rgi => rgi[2]));
	}

	[Fact]
	public void RecordHandsMidiInToTheHandlerStampedSinceRecordingStarted()
	{
		string strIn = Path.Combine(m_dir, "in.txt");
		// Hex bytes may be separated by spaces.
		File.WriteAllLines(strIn, new[] { "100 90 3C 64", "350 803C00" });
		Environment.SetEnvironmentVariable("MIDIIN_FILE", strIn);
		HostSound hsnd = new HostSoundClass();
		Midi midi;
		int hr;
		hsnd.CreateMidi(out midi);
		hsnd.SetEventHandler(this);
		MidiInPort port = midi.GetMidiInPort(out hr);
		Assert.Equal(0, port.SetDevIdIn(0));
		// Stamps are counted from this tick count, so the event sent at 100 ms arrives with at
		// least 100.
		hsnd.ClockSetParam(HostSound.WE_CLK_REC_START, Environment.TickCount);
		Assert.Equal(0, port.SetInStart(1));
		Assert.True(m_evDone.WaitOne(20000));
		port.SetInStart(0);
		hsnd.SetEventHandler(null);
		Environment.SetEnvironmentVariable("MIDIIN_FILE", null);
		Assert.Equal(0x643C90, m_rgIn[0][2]);
		Assert.Equal(0x003C80, m_rgIn[1][2]);
		Assert.True(m_rgIn[0][1] >= 100);
		// The input lines are 250 ms apart (350 - 100).
		Assert.Equal(250, m_rgIn[1][1] - m_rgIn[0][1]);
	}

	// The export dialog's format label: PCM is named by its rate, bits and channels, 44.1 kHz 16 bit stereo "Audio CD"
	[Fact]
	public void WfxFormatLabelNamesPcmByRateAndCdQualityAsAudioCd()
	{
		if (astudio.Wvm.g_rgWave == null)
			astudio.Wvm.g_rgWave = new Wave[] { new Wave() };
		Assert.Equal("Audio CD", astudio.WaveConv.DecodeWfxFormatFriendlyName(astudio.WaveConv.EncodePcmWfxFormat(2, 16, 44100)));
		Assert.Equal("22.050 kHz, 8 Bit, Mono", astudio.WaveConv.DecodeWfxFormatFriendlyName(astudio.WaveConv.EncodePcmWfxFormat(1, 8, 22050)));
	}

	void IAsNativeEventHandler.Handle_MidiEvent(int idevidIn, int msecSinceRecStarted, int dwEvent)
	{
		m_rgIn.Add(new[] { idevidIn, msecSinceRecStarted, dwEvent });
		// Done is signalled at the second event, so the record test waits for exactly two inputs.
		if (m_rgIn.Count == 2)
			m_evDone.Set();
	}
	void IAsNativeEventHandler.Handle_DonePlayingMidi() { m_evDone.Set(); }
	void IAsNativeEventHandler.Handle_MetronomeClick() { m_cClicks++; }
	void IAsNativeEventHandler.Handle_Timer() { }
	void IAsNativeEventHandler.Handle_DonePlayingWave() { }
	void IAsNativeEventHandler.Handle_MidiLongEvent() { }
	void IAsNativeEventHandler.Handle_Progress(short percent) { }
	void IAsNativeEventHandler.Handle_MidiSlaveSmptePos(int msecPos) { }
	void IAsNativeEventHandler.Handle_PlayerPianoEvent() { }
	void IAsNativeEventHandler.Handle_EventFlags() { }
	void IAsNativeEventHandler.Handle_EffectAutomation(int tagEffect, int index, float value) { }
}
