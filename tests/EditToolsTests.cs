using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AsBase;
using AsNative;
using astudio;
using Xunit;

// The Edit menu's tools (riffs, cues, moves and pastes with their undo, preferences, text notation),
// the event list's Save Symbolic and File > Repair Song, through the program's own code.
[Collection("Program")]
public class EditToolsTests
{
	const BindingFlags BF = BindingFlags.NonPublic | BindingFlags.Instance;

	// A new song: the conductor track, then one track per pitch, each of two quarter notes (the
	// pitch, then 4 above); the first of them is returned.
	static int NewSong(params int[] rgNote)
	{
		MidiSequence seq;
		g.HSnd.CreateSequence(out seq);
		SeqMgr.SetSequenceCur(seq);
		Quantize.Init();
		int hr, tq = SeqMgr.TicksPerQNote();
		g.Tracks.AddAt(-1, out hr);
		foreach (int iNote in rgNote)
		{
			g.Tracks.AddAt(-1, out hr);
			int iTrack = g.Tracks.Count();
			TrkUtil.InsertMidiEvent(iTrack, 0, 0x9000, 0, iNote, 100);
			TrkUtil.InsertMidiEvent(iTrack, tq, 0x8000, 0, iNote, 0);
			TrkUtil.InsertMidiEvent(iTrack, tq, 0x9000, 0, iNote + 4, 100);
			TrkUtil.InsertMidiEvent(iTrack, 2 * tq, 0x8000, 0, iNote + 4, 0);
		}
		SeqMgr.SetSeqModifiedTo(false);
		return 2;
	}

	static ViewStaff StaffOf(int iTrack)
	{
		TrkStaff form = TrkStaff.CreateEditForm();
		form.Width = 900;
		form.Height = 400;
		form.SetTrackShow(iTrack, true);
		form.SetViewExtent(false);
		return form.ViewMain();
	}

	// the caret at ticks, nothing selected
	static void Caret(ViewStaff view, int ticks) { view.RestoreSelectionState(new[] { ticks, -1, ticks, ticks, -1, -1 }, 0); }

	static ToolStripItem Edit(int iItem) { return g.MDI.EditMenuBar.DropDown.Items[iItem]; }

	// ticks * 1000 + pitch of each note of the track
	static int[] NoteOns(int iTrack)
	{
		int hr;
		var rg = new System.Collections.Generic.List<int>();
		for (MidiEvent ev = TrkUtil.TrackFirstEventOf(iTrack, 0x9000); ev != null; ev = TrkUtil.EvAdvanceToNext(ref ev, 0x9000) ? ev : null)
			if (TrkUtil.IsNoteOn(ev))
				rg.Add(ev.GetTicks(out hr) * 1000 + TrkUtil.NoteOfEvent(ev));
		return rg.ToArray();
	}

	// open() shows a modal dialog of the type named; fill gets it once it is up, and closes it.
	static void WithDialog(string strType, Action<Form> fill, Action open)
	{
		EventHandler idle = null;
		idle = (s, e) => {
			Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.GetType().Name == strType);
			if (f == null)
				return;
			Application.Idle -= idle;
			fill(f);
		};
		Application.Idle += idle;
		open();
		Application.Idle -= idle;
	}

	static System.Collections.Generic.IEnumerable<Control> All(Control ctl)
	{
		foreach (Control c in ctl.Controls)
			foreach (Control d in new[] { c }.Concat(All(c)))
				yield return d;
	}
	static Control Ctl(Form f, string strName) { return f.Controls.Find(strName, true)[0]; }
	static void Press(Form f, string strName) { ((Button)Ctl(f, strName)).PerformClick(); }

	// Copy selected notes to Riff lists "New Riff" and keeps the notes under the name typed; Insert
	// Riff puts them at the caret and leaves the riff in the library, still there after an exit and a
	// new start.
	[Fact]
	public void RiffIsCopiedInsertedAndKept()
	{
		int iTrack = NewSong(60);
		int tq = SeqMgr.TicksPerQNote();
		ViewStaff view = StaffOf(iTrack);
		view.DispatchEdit(Edit(13));
		string strRiff = "riff " + Guid.NewGuid().ToString("N");
		WithDialog("DlgRiffCopy", f => {
			Assert.Equal("New Riff", ((ComboBox)Ctl(f, "RiffNameCombo")).Items[0].ToString());
			Ctl(f, "RiffNameCombo").Text = strRiff;
			Press(f, "OK");
		}, () => view.DispatchEdit(Edit(30)));
		Caret(view, 2 * tq);
		WithDialog("DlgRiffInsert", f => {
			UiCtrl.SetListIndexOfItemData((ComboBox)Ctl(f, "RiffNameCombo"), RiffMgr.HriffOfName(strRiff));
			Press(f, "OK");
		}, () => view.DispatchEdit(Edit(29)));
		Assert.Equal(new[] { 60, tq * 1000 + 64, 2 * tq * 1000 + 60, 3 * tq * 1000 + 64 }, NoteOns(iTrack));
		RiffMgr.Term();
		RiffMgr.Init();
		Assert.NotEqual(-1, RiffMgr.HriffOfName(strRiff));
	}

	// New cue: a marker of the name at the song position, listed in the cue list; choosing it there
	// goes back to it, delete takes it out. Both leave the song modified (to be saved).
	[Fact]
	public void NewCueIsMarkerAtPositionInCueList()
	{
		int iTrack = NewSong(60);
		g.Core.SetTrackActive(iTrack);
		PosMgr.SetPosTicks(960);
		g.Core.InsertCue("verse");
		Assert.True(SeqMgr.IsSeqModified());
		MidiEvent ev = TrkUtil.TrackFirstEventOf(iTrack, 0xFF06);
		int hr;
		Assert.Equal(960, ev.GetTicks(out hr));
		Assert.Equal("verse", TrkUtil.EvStringParm(ev));
		ComboBox cb = (ComboBox)typeof(Core).GetField("ComboCueList", BF).GetValue(g.Core);
		Assert.Equal(new[] { "verse" }, cb.Items.Cast<object>().Select(o => o.ToString()).ToArray());
		PosMgr.SetPosTicks(0);
		g.Core.SetPosOfCue("verse");
		Assert.Equal(960, PosMgr.GetPosTicks());
		SeqMgr.SetSeqModifiedTo(false);
		typeof(Core).GetMethod("DeleteCue_Click", BF).Invoke(g.Core, new object[] { null, EventArgs.Empty });
		Assert.Null(TrkUtil.TrackFirstEventOf(iTrack, 0xFF06));
		Assert.True(SeqMgr.IsSeqModified());
	}

	// Move Selection to another track, then Undo: one step puts back both tracks.
	[Fact]
	public void MoveToAnotherTrackIsUndoneInBothTracks()
	{
		int iTrack = NewSong(60, 48);
		int[] rgSrc = NoteOns(iTrack), rgDst = NoteOns(iTrack + 1);
		ViewStaff view = StaffOf(iTrack);
		view.DispatchEdit(Edit(13));
		WithDialog("DlgMoveTrk", f => {
			UiCtrl.SetListIndexOfItemData((ComboBox)Ctl(f, "ComboDstTrack"), iTrack + 1);
			Press(f, "CmdOK");
		}, () => view.DispatchEdit(Edit(9)));
		Assert.Empty(NoteOns(iTrack));
		Assert.Equal(4, NoteOns(iTrack + 1).Length);
		Undo.UndoDispatch();
		Assert.Equal(rgSrc, NoteOns(iTrack));
		Assert.Equal(rgDst, NoteOns(iTrack + 1));
	}

	// Paste to All Tracks, then Undo: one step puts back every track it pasted into.
	[Fact]
	public void PasteToAllTracksIsOneUndoStep()
	{
		int iTrack = NewSong(60, 48);
		int tq = SeqMgr.TicksPerQNote();
		int[] rg1 = NoteOns(iTrack), rg2 = NoteOns(iTrack + 1);
		ViewStaff view = StaffOf(iTrack);
		view.DispatchEdit(Edit(13));
		view.DispatchEdit(Edit(15));
		Caret(view, 4 * tq);
		view.DispatchEdit(Edit(16));
		Assert.Equal(4, NoteOns(iTrack + 1).Length);
		Undo.UndoDispatch();
		Assert.Equal(rg1, NoteOns(iTrack));
		Assert.Equal(rg2, NoteOns(iTrack + 1));
	}

	// With a grid in the Composer, notes go on a time line: a quarter note two 8th-grid steps on.
	[Fact]
	public void GridPutsNotesAtGridSteps()
	{
		int tq = SeqMgr.TicksPerQNote(), ticksEnd = 0, ticksLast = 0;
		ViewStaff view = StaffOf(NewSong(60));
		TrkStaff.Active().SetGrid(3);
		using (var bmp = new System.Drawing.Bitmap(900, 300))
			view.Draw1(System.Drawing.Graphics.FromImage(bmp), new System.Drawing.Rectangle(0, 0, 900, 300), 0, int.MaxValue, 0, ref ticksEnd, ref ticksLast);
		float xv0 = view.XvOfTicks(0), xv8 = view.XvOfTicks(tq / 2);
		Assert.True(xv0 > 0 && xv8 > xv0);
		Assert.Equal(2 * (xv8 - xv0), view.XvOfTicks(tq) - xv0);
	}

	// Edit > Preferences... shows the Options page.
	[Fact]
	public void PreferencesShowsOptionsPage()
	{
		NewSong(60);
		PageMgr.ShowPageForce(0);
		MDI.DoMenu(g.MENU_EDIT, 33);
		Assert.Equal(PageMgr.PAGE_Options, PageMgr.PageActive());
		PageMgr.ShowPageForce(0);
	}

	// Insert Notation > Text... asks for the text (and its font); the text goes into the track at
	// the song position and shows on the staff.
	[Fact]
	public void TextNotationAsksForItsText()
	{
		int iTrack = NewSong(60);
		g.Core.SetTrackActive(iTrack);
		PageMgr.ShowPageForce(Core.PAGE_TRACK);
		WithDialog("DlgMsg", f => {
			Ctl(f, "TextMsg").Text = "dolce";
			Press(f, "OK");
		}, () => MDI.DoMenu(g.MENU_DECOR, 6));
		PageMgr.ShowPageForce(0);
		MidiEvent ev = TrkUtil.TrackFirstEventOf(iTrack, 0xFF7F);
		while (ev != null && !TrkUtil.EvStringParm(ev).EndsWith("\0dolce"))
			ev = TrkUtil.EvAdvanceToNext(ref ev, 0xFF7F) ? ev : null;
		Assert.NotNull(ev);
	}

	// Event List > Save Symbolic: a line per event of the track, the last one its last event.
	[Fact]
	public void SaveSymbolicEndsWithTheLastEvent()
	{
		int iTrack = NewSong(60);
		g.Core.SetTrackActive(iTrack);
		PageMgr.ShowPageForce(PageMgr.PAGE_EventList);
		TrkEventList form = Application.OpenForms.OfType<TrkEventList>().First();
		string strPath = Path.Combine(Path.GetTempPath(), "symbolic_" + Guid.NewGuid().ToString("N") + ".txt");
		WithDialog("DialogForm", f => {
			All(f).OfType<ComboBox>().First(c => c.Text == "").Text = strPath;
			All(f).OfType<Button>().First(b => b.Text == "Save").PerformClick();
		}, () => typeof(TrkEventList).GetMethod("Save_Click", BF).Invoke(form, new object[] { null, EventArgs.Empty }));
		PageMgr.ShowPageForce(0);
		string[] rgLine = File.ReadAllLines(strPath);
		File.Delete(strPath);
		Assert.Equal(g.Tracks[iTrack].EventCount, rgLine.Length);
		Assert.Contains("Note Off", rgLine.Last());
	}

	// File > Repair Song: what it repairs leaves the song modified (it is to be saved to a new file).
	[Fact]
	public void RepairSongLeavesSongModified()
	{
		int iTrack = NewSong(60);
		TrkUtil.InsertMidiEvent(iTrack, 0, 0xB000, 0, 7, 100);
		TrkUtil.InsertMidiEvent(iTrack, 0, 0xB000, 0, 7, 100);
		SeqMgr.SetSeqModifiedTo(false);
		string strMsg = null;
		WithDialog("DlgMsg", f => {
			strMsg = Ctl(f, "TextMsg").Text;
			Press(f, "OK");
		}, () => RepairSong.DoRepairSong());
		Assert.Contains("Removed 1 redundant MIDI Controller event", strMsg);
		Assert.NotEqual(0, g.Seq.Modified);
	}
}
