using System;
using System.Linq;
using System.Windows.Forms;
using AsBase;
using AsNative;
using astudio;
using Xunit;

// The Edit menu's items through the program's own code: what the piano roll offers, the names of
// Insert MIDI Event's kinds, and Change Notes (the staff's Edit items are in ViewsTests).
[Collection("Program")]
public class EditMenuTests
{
	// The piano roll offers the items its DispatchEdit handles: Repeat in a Loop, not Paste Over.
	[Fact]
	public void PianoRollOffersLoopNotPasteOver()
	{
		using (TrkRoll roll = new TrkRoll())
			roll.SetEditFocus();
		Assert.False(g.MDI.EditMenuBar.DropDown.Items[4].Enabled);
		Assert.True(g.MDI.EditMenuBar.DropDown.Items[28].Enabled);
	}

	// Insert MIDI Event names tempo, pitch bend and channel pressure (-2, -3, -4) as it writes them.
	[Fact]
	public void EventKindsAreNamedAsWritten()
	{
		Assert.Equal(new[] { "Tempo", "Pitch Bend", "Channel Pressure" },
			Array.ConvertAll(new[] { -2, -3, -4 }, i => CtrlUtl.SynthControllerName(0, i)));
	}

	// Change Notes as its dialog answers, over the whole track when there is no selection (end -1):
	// new note -1 deletes the notes, a volume changes only their volume.
	[Fact]
	public void ChangeNotesDeletesOrSetsVolume()
	{
		int iTrack = ViewsTests.TwoNoteTrack();
		TrkUtil.ReplaceNotes(g.Tracks[iTrack], 0, -1, 64, -1, 0);
		TrkUtil.ReplaceNotes(g.Tracks[iTrack], 0, -1, 60, 0, 50);
		Assert.Equal(new[] { 60 }, ViewsTests.NoteOns(g.Tracks[iTrack]));
		Assert.Equal(50, TrkUtil.NoteVol(TrkUtil.TrackFirstEventOf1(g.Tracks[iTrack], 0x9000)));
	}

	// Insert MIDI Event's Program Change (track, bank/program, caret) lands at the caret on the track's channel;
	// the Synthesizers page's ticks -1 sets the track's starting program.
	[Fact]
	public void ProgramChangeLandsAtTheCaretOnTheTrackChannel()
	{
		int hr, iTrack = ViewsTests.TwoNoteTrack();
		TrkUtil.SetTrackChan(iTrack, 1);
		TrkUtil.SetTrackBankProgAt(iTrack, 40, 960);
		TrkUtil.SetTrackBankProgAt(iTrack, 41, -1, 1);
		MidiEvent ev = TrkUtil.TrackFirstEventOf(iTrack, 0xC000);
		Assert.Equal(new[] { 0, 41, 1 }, new[] { ev.GetTicks(out hr), ev.GetP1(out hr), ev.GetChan(out hr) });
		Assert.True(TrkUtil.EvAdvanceToNext(ref ev, 0xC000));
		Assert.Equal(new[] { 960, 40, 1 }, new[] { ev.GetTicks(out hr), ev.GetP1(out hr), ev.GetChan(out hr) });
	}

	// Delete Selection from All Tracks (the dialog's OK) is one undo step that puts the notes back.
	[Fact]
	public void DeleteTimeFromAllTracksIsUndone()
	{
		int iTrack = ViewsTests.TwoNoteTrack();
		int[] rg = ViewsTests.NoteOns(g.Tracks[iTrack]);
		Sel sel = new Sel();
		sel.SetTicks(0, SeqMgr.TicksPerQNote());
		TrackJobTests.Answer<DlgInsDelTime>(f => ((Button)f.Controls.Find("CmdOK", true)[0]).PerformClick());
		TrkUtil.EditTrackInsDelTimeMenu(6, sel);
		Assert.NotEqual(rg, ViewsTests.NoteOns(g.Tracks[iTrack]));
		Undo.UndoDispatch();
		Assert.Equal(rg, ViewsTests.NoteOns(g.Tracks[iTrack]));
	}

	// Paste Special's options closed with the window's close box paste nothing and keep the flags passed in.
	[Fact]
	public void PasteOptionsClosedByTheCloseBoxCancel()
	{
		int ff = 0x0F;
		TrackJobTests.Answer<DlgPaste>(f => f.Close());
		Assert.False(new DlgPaste().ShowDlg(ref ff));
		Assert.Equal(0x0F, ff);
	}
}
