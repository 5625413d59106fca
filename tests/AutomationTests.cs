using System;
using System.Reflection;
using System.Windows.Forms;
using AsNative;
using astudio;
using Xunit;

// Controller data and automation through the program's own code: curves written into a track and
// read back, effect ramps, audio edits moving the data, the note ramp dialog, automation writing.
[Collection("Program")]
public class AutomationTests
{
	const BindingFlags BF = BindingFlags.Instance | BindingFlags.NonPublic;

	// A new song of one track on channel 0 holding one note of two beats at beat 1.
	static int NoteTrack()
	{
		MidiSequence seq;
		g.HSnd.CreateSequence(out seq);
		SeqMgr.SetSequenceCur(seq);
		int iTrack;
		g.Tracks.AddAt(-1, out iTrack);
		iTrack = g.Tracks.Count();
		int tq = SeqMgr.TicksPerQNote();
		TrkUtil.InsertMidiEvent(iTrack, tq, 0x9000, 0, 60, 100);
		TrkUtil.InsertMidiEvent(iTrack, 3 * tq, 0x8000, 0, 60, 0);
		return iTrack;
	}

	// A drawn curve goes into the track as events and comes back as the same curve; pitch bend is
	// scaled between the view's -100..100 and 0..16383.
	[Fact]
	public void ControllerCurveIsReadBackFromTrack()
	{
		int iTrack = NoteTrack();
		int tq = SeqMgr.TicksPerQNote();
		ITrack trk = g.Tracks[iTrack];
		CtrlUtl.CopyMidiCtrlDataToTrack(trk, -1, 7, 0, 0, 4 * tq, 0, 127, new[] { 0, 32, 64, 96, 127 }, null);
		CtrlUtl.CopyMidiCtrlDataToTrack(trk, -1, -3, 0, 0, 4 * tq, -100, 100, new[] { -100, 0, 100 }, null);
		Assert.Equal(32, CtrlUtl.GetMidiCtrlValAt(iTrack, -1, 7, 0, tq + 1));
		Assert.Equal(0, CtrlUtl.GetMidiCtrlValAt(iTrack, -1, 7, 0, tq - 1));
		Assert.Equal(8191, CtrlUtl.GetMidiCtrlValAt(iTrack, -1, -3, 0, 3 * tq));
		int[] rgi = new int[5];
		CtrlUtl.CopyMidiCtrlDataFromTrack(trk, -1, 7, 0, 4 * tq, 0, 127, rgi, null);
		Assert.Equal(new[] { 0, 32, 64, 96, 127 }, rgi);
		rgi = new int[3];
		CtrlUtl.CopyMidiCtrlDataFromTrack(trk, -1, -3, 0, 4 * tq, -100, 100, rgi, null);
		Assert.Equal(new[] { -100, 0, 100 }, rgi);
	}

	// An effect parameter's straight run is stored as one ramp (two events), read back in between
	// on the line, and handed to the audio engine as one ramp segment in samples.
	[Fact]
	public void EffectRampIsStoredAsOneRamp()
	{
		int iTrack = NoteTrack();
		int tq = SeqMgr.TicksPerQNote();
		int[] rgi = new int[101];
		for (int i = 0; i <= 100; i++)
			rgi[i] = -10000 + 200 * i;
		CtrlUtl.CopyMidiCtrlDataToTrack(g.Tracks[iTrack], -3, 5, 0, 0, 4 * tq, -16383, 16383, rgi, null);
		Assert.Equal(2, CountFxEvents(iTrack));
		Assert.InRange(CtrlUtl.GetMidiCtrlValAt(iTrack, -3, 5, -1, tq), -5001, -4999);
		Assert.Equal(10000, CtrlUtl.GetMidiCtrlValAt(iTrack, -3, 5, -1, 5 * tq));
		int[] rgStream = null;
		Assert.True(CtrlUtl.ReadCompressedWfxDataMidi(iTrack, -3, 5, ref rgStream));
		Assert.Equal(3, rgStream.Length);
		Assert.Equal((-10000 & 0xFFFFFF) | (1 << 30), rgStream[0]);
		Assert.Equal(SeqMgr.SamplesOfTicksMap(4 * tq), rgStream[1]);
		Assert.Equal(10000 | (1 << 29), rgStream[2]);
	}

	// "Show next control that has been modified" walks the track's controls, then says there are no more.
	[Fact]
	public void NextCtrlParmWalksModifiedControls()
	{
		int iTrack = NoteTrack();
		TrkUtil.InsertMidiEvent(iTrack, 0, 0xB000, 0, 10, 30);
		TrkUtil.InsertMidiEvent(iTrack, 5, 0xE000, 0, 0, 70);
		CtrlUtl.InsertFxRampEvent(g.Tracks[iTrack], 9, -3, 4, 100, 0);
		int iEffp = -1, iParam = -1;
		var rgFound = new System.Collections.Generic.List<string>();
		while (CtrlUtl.NextCtrlParm(iTrack, ref iEffp, ref iParam))
			rgFound.Add(iEffp + "/" + iParam);
		Assert.Equal(new[] { "-1/10", "-1/-3", "-3/4" }, rgFound);
	}

	// Audio inserted in a track pushes its later controller data back by as long, and deleting it
	// brings the data back; the notes stay where they are.
	[Fact]
	public void InsertDeleteMovesControllerData()
	{
		int iTrack = NoteTrack();
		int tq = SeqMgr.TicksPerQNote();
		TrkUtil.InsertMidiEvent(iTrack, 0, 0xB000, 0, 7, 10);
		TrkUtil.InsertMidiEvent(iTrack, 2 * tq, 0xB000, 0, 7, 100);
		int lSample = SeqMgr.SamplesOfTicksMap(tq);
		int cSamples = SeqMgr.SamplesOfTicksMap(2 * tq) - lSample;
		CtrlUtl.InsertDelete(iTrack, lSample, cSamples);
		Assert.Equal(10, CtrlUtl.GetMidiCtrlValAt(iTrack, -1, 7, 0, 2 * tq + tq / 2));
		Assert.Equal(100, CtrlUtl.GetMidiCtrlValAt(iTrack, -1, 7, 0, 3 * tq + 1));
		Assert.Equal(tq, TrkUtil.TrackFirstEventOf(iTrack, 0x9000).GetTicks(out int hr));
		CtrlUtl.InsertDelete(iTrack, lSample, -cSamples);
		Assert.Equal(10, CtrlUtl.GetMidiCtrlValAt(iTrack, -1, 7, 0, 2 * tq - tq / 2));
		Assert.Equal(100, CtrlUtl.GetMidiCtrlValAt(iTrack, -1, 7, 0, 2 * tq + 1));
	}

	// The pitch bend range set for a track is read back from the registered parameter at its start.
	[Fact]
	public void TrackRpnIsReadBack()
	{
		int iTrack = NoteTrack();
		CtrlUtl.SetTrackRPN1(g.Tracks[iTrack], 128, 12 * 128 + 5);
		Assert.Equal(12 * 128 + 5, GetRpn(iTrack));
		Assert.Equal(1, CountEvents(iTrack, 0xB065));
	}

	// The note's MIDI effects dialog: pitch bend drawn high over the first half of the note and low
	// over the second reaches the track, re-zeroed at the note's end.
	[Fact]
	public void NoteRampDialogWritesPitchBend()
	{
		int iTrack = NoteTrack();
		int tq = SeqMgr.TicksPerQNote();
		RegUtilAs.SetRegSettingLong(CtrlUtl.SZ_RCD, -3);
		var timer = new Timer { Interval = 200 };
		timer.Tick += (s, e) =>
		{
			foreach (Form form in Application.OpenForms)
			{
				if (!(form is DlgRampProps))
					continue;
				timer.Stop();
				try
				{
					Control pict = (Control)typeof(DlgRampProps).GetField("GraphPict", BF).GetValue(form);
					int w = pict.ClientSize.Width, h = pict.ClientSize.Height;
					Mouse(form, "GraphPict_MouseDown", 0, 0);
					Mouse(form, "GraphPict_MouseMove", w - 1, 0);
					Mouse(form, "GraphPict_MouseMove", w / 2, h - 1);
					Mouse(form, "GraphPict_MouseUp", w / 2, h - 1);
					typeof(DlgRampProps).GetMethod("CmdOK_Click", BF).Invoke(form, new object[] { null, EventArgs.Empty });
				}
				finally
				{
					form.Close();
				}
				return;
			}
		};
		timer.Start();
		CtrlUtl.NoteRampMenu(TrkUtil.TrackFirstEventOf(iTrack, 0x9000));
		timer.Dispose();
		Assert.Equal(16383, CtrlUtl.GetMidiCtrlValAt(iTrack, -1, -3, 0, tq + tq / 2));
		Assert.Equal(0, CtrlUtl.GetMidiCtrlValAt(iTrack, -1, -3, 0, 2 * tq + tq / 2));
		Assert.Equal(8192, CtrlUtl.GetMidiCtrlValAt(iTrack, -1, -3, 0, 3 * tq));
	}

	// Touch mode while playing: what was written between touching and letting go replaces the
	// track's data there, and the old value comes back where it was let go.
	[Fact]
	public void TouchWriteReplacesOnlyTouchedStretch()
	{
		int iTrack = NoteTrack();
		int tq = SeqMgr.TicksPerQNote();
		TrkUtil.InsertMidiEvent(iTrack, 0, 0xB000, 0, 7, 20);
		g.Core.SetTrackActive(iTrack);
		var handler = new Handler();
		int irg = AutomationUtil.RegisterHandler(handler, iTrack, -1, 7, -1);
		try
		{
			AutomationUtil.SetModeUI(AutomationUtil.AUTOMODE_Touch);
			AutomationUtil.StartPlaying();
			PosMgr.SetPosTicks(tq);
			AutomationUtil.AutoWrite(irg, 90, 0);
			PosMgr.SetPosTicks(2 * tq);
			AutomationUtil.AutoWrite(irg, 100, 0);
			PosMgr.SetPosTicks(3 * tq);
			AutomationUtil.AutoWrite(irg, AutomationUtil.VAL_TOUCH_UP, 0);
			AutomationUtil.DonePlaying();
		}
		finally
		{
			AutomationUtil.UnRegisterHandler(handler);
			AutomationUtil.SetModeUI(AutomationUtil.AUTOMODE_Play);
		}
		Assert.Equal(20, CtrlUtl.GetMidiCtrlValAt(iTrack, -1, 7, 0, tq - 1));
		Assert.Equal(90, CtrlUtl.GetMidiCtrlValAt(iTrack, -1, 7, 0, tq));
		Assert.Equal(100, CtrlUtl.GetMidiCtrlValAt(iTrack, -1, 7, 0, 3 * tq - 1));
		Assert.Equal(20, CtrlUtl.GetMidiCtrlValAt(iTrack, -1, 7, 0, 3 * tq));
	}

	class Handler : IAutomationHandler
	{
		public void OnMidiRemoteAutomation(int iParam, int iVal) { }
		public void UpdateSlidersBasedOnSongPosition() { }
		public void StartPlaying() { }
		public void DonePlaying() { }
	}

	static void Mouse(Form form, string strMethod, int x, int y)
	{
		typeof(DlgRampProps).GetMethod(strMethod, BF | BindingFlags.Public).Invoke(form,
			new object[] { null, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
	}

	static unsafe int GetRpn(int iTrack)
	{
		bool fDefaulted;
		return CtrlUtl.GetTrackRPN1(g.Tracks[iTrack], 128, false, &fDefaulted);
	}

	static int CountFxEvents(int iTrack)
	{
		int c = 0;
		for (MidiEvent ev = TrkUtil.FirstSeqSpecificEvent(iTrack, 50); ev != null; TrkUtil.NextSeqSpecificEvent(iTrack, ref ev, 50))
			c++;
		return c;
	}

	static int CountEvents(int iTrack, int kind)
	{
		int c = 0;
		for (MidiEvent ev = TrkUtil.TrackFirstEventOf(iTrack, kind); ev != null; ev = TrkUtil.EvAdvanceToNext(ref ev, kind) ? ev : null)
			c++;
		return c;
	}
}
