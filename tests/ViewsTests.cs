using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AsBase;
using AsNative;
using astudio;
using Xunit;

// The editor views through the program's own code: images, time signatures, the tablature view.
[Collection("Program")]
public class ViewsTests
{
	// A new song of the conductor track and one track holding two notes.
	internal static int TwoNoteTrack()
	{
		MidiSequence seq;
		g.HSnd.CreateSequence(out seq);
		SeqMgr.SetSequenceCur(seq);
		Quantize.Init();
		int iTrack;
		g.Tracks.AddAt(-1, out iTrack);
		g.Tracks.AddAt(-1, out iTrack);
		iTrack = g.Tracks.Count();
		int tq = SeqMgr.TicksPerQNote();
		TrkUtil.InsertMidiEvent(iTrack, 0, 0x9000, 0, 60, 100);
		TrkUtil.InsertMidiEvent(iTrack, tq, 0x8000, 0, 60, 0);
		TrkUtil.InsertMidiEvent(iTrack, tq, 0x9000, 0, 64, 100);
		TrkUtil.InsertMidiEvent(iTrack, 2 * tq, 0x8000, 0, 64, 0);
		return iTrack;
	}

	// The glyphs follow the bitmaps in one table: adding them must leave each bitmap's size alone.
	[Fact]
	public void GlyphsDoNotOverwriteBitmapSizes()
	{
		TwoNoteTrack();
		Assert.Equal(60, ImgUtil.ImageWidth(15));		// Fret
		Assert.Equal(102, ImgUtil.ImageHeight(21));		// FretR
		Assert.Equal(11, ImgUtil.ImageWidth(76));		// x
		Assert.Equal(12, ImgUtil.ImageWidth(IMGF.WholeNote));
		Assert.Equal(22, ImgUtil.ImageWidth(IMGF.Treble));
		using (var bmp = new Bitmap(64, 64))
		using (var gr = Graphics.FromImage(bmp))
			Assert.Null(ImgUtil.ImageDrawRestore(gr, IMGF.Treble, 10, 10, 1f, null));
	}

	// The staff and tablature views read ticks per measure, then the start and number of the
	// measure that holds the tick.
	[Fact]
	public void TimeSigGivesMeasureHoldingTicks()
	{
		int iTrack = TwoNoteTrack();
		int tq = SeqMgr.TicksPerQNote();
		TrkUtil.SetTrackTimeSig1(g.Tracks[iTrack], 0, 3, 4);
		int num = 0, denom = 0, tpm = 0, ticksMeasure = 0, iMeasure = 0;
		bool f = false;
		TrkUtil.TrackTimeSig1(g.Tracks[iTrack], 7 * tq, ref num, ref denom, ref tpm, ref ticksMeasure, ref iMeasure, ref f);
		Assert.Equal(3, num);
		Assert.Equal(4, denom);
		Assert.Equal(3 * tq, tpm);
		Assert.Equal(6 * tq, ticksMeasure);
		Assert.Equal(2, iMeasure);
	}

	// The tablature view drawn on a two-note track places both notes, the second to the right.
	[Fact]
	public void TabViewPlacesBothNotes()
	{
		int iTrack = TwoNoteTrack();
		int tq = SeqMgr.TicksPerQNote();
		TrkTab form = TrkTab.CreateEditForm();
		form.Width = 900;
		form.Height = 400;
		form.SetTrackShow(iTrack, false);
		ViewTab view = form.ViewMain();
		int ticksEnd = 0, ticksLast = 0;
		using (var bmp = new Bitmap(900, 200))
		using (var gr = Graphics.FromImage(bmp))
			view.Draw1(gr, new Rectangle(0, 0, 900, 200), 0, int.MaxValue, 0, ref ticksEnd, ref ticksLast);
		float xv1 = view.XvOfTicks(0), xv2 = view.XvOfTicks(tq);
		Assert.True(xv1 >= 0);
		Assert.True(xv2 > xv1);
		Assert.True(ticksEnd >= tq);
		form.Dispose();
	}

	// The staff of the track in a Composer window of its own.
	internal static ViewStaff StaffOf(int iTrack)
	{
		TrkStaff form = TrkStaff.CreateEditForm();
		form.Width = 900;
		form.Height = 400;
		form.SetTrackShow(iTrack, true);
		form.SetViewExtent(false);
		return form.ViewMain();
	}

	// The staff drawn as the Composer paints it; the count of its dark pixels.
	static int Draw(ViewStaff view)
	{
		int ticksEnd = 0, ticksLast = 0, c = 0;
		using (var bmp = new Bitmap(900, 300))
		using (var gr = Graphics.FromImage(bmp))
		{
			gr.Clear(Color.White);
			view.Draw1(gr, new Rectangle(0, 0, 900, 300), 0, int.MaxValue, 0, ref ticksEnd, ref ticksLast);
			for (int x = 0; x < bmp.Width; x++)
				for (int y = 0; y < bmp.Height; y++)
					if (bmp.GetPixel(x, y).GetBrightness() < 0.5f)
						c++;
		}
		return c;
	}

	internal static int[] NoteOns(ITrack trk)
	{
		int hr;
		var rg = new System.Collections.Generic.List<int>();
		for (MidiEvent ev = TrkUtil.TrackFirstEventOf1(trk, 0x9000); ev != null; ev = TrkUtil.EvAdvanceToNext(ref ev, 0x9000) ? ev : null)
			if (TrkUtil.IsNoteOn(ev))
				rg.Add(ev.GetTicks(out hr) * 1000 + TrkUtil.NoteOfEvent(ev));
		return rg.ToArray();
	}

	// Edit > Select All, then Edit > Delete Selection on the staff: the track's notes are gone.
	[Fact]
	public void StaffEditDeleteRemovesSelectedNotes()
	{
		int iTrack = TwoNoteTrack();
		ViewStaff view = StaffOf(iTrack);
		view.DispatchEdit(g.MDI.EditMenuBar.DropDown.Items[13]);
		view.DispatchEdit(g.MDI.EditMenuBar.DropDown.Items[8]);
		Assert.Empty(NoteOns(g.Tracks[iTrack]));
	}

	// The note menu on the selection: Lengthen doubles the notes, Reverse plays them backwards.
	[Fact]
	public void NoteMenuLengthensAndReverses()
	{
		int iTrack = TwoNoteTrack();
		int tq = SeqMgr.TicksPerQNote();
		ViewStaff view = StaffOf(iTrack);
		view.DispatchEdit(g.MDI.EditMenuBar.DropDown.Items[13]);
		view.DoNoteAttrMenu(15, -1);
		Assert.Equal(new[] { 64, tq * 1000 + 60 }, NoteOns(g.Tracks[iTrack]));
		view.DispatchEdit(g.MDI.EditMenuBar.DropDown.Items[13]);
		view.DoNoteAttrMenu(1, -1);
		Assert.Equal(2 * tq, TrkUtil.NoteDuration(TrkUtil.TrackFirstEventOf1(g.Tracks[iTrack], 0x9000)));
	}

	// A note of the drawn staff: "Split into two notes" makes two of half its length.
	[Fact]
	public void NoteMenuSplitsTheNote()
	{
		int iTrack = TwoNoteTrack();
		int tq = SeqMgr.TicksPerQNote();
		ViewStaff view = StaffOf(iTrack);
		Draw(view);
		view.DoNoteAttrMenu(23, 0);
		Assert.Equal(new[] { 60, tq / 2 * 1000 + 60, tq * 1000 + 64 }, NoteOns(g.Tracks[iTrack]));
	}

	// The Note Properties panel shows the note; a volume typed there and applied goes to the note.
	[Fact]
	public void NotePropertiesApplyVolume()
	{
		int iTrack = TwoNoteTrack();
		ViewStaff view = StaffOf(iTrack);
		Draw(view);
		DlgNoteProps dlg = DlgNoteProps.CreateEditForm();
		dlg.ShowHide((int)NoteProps.FRAMEPROPF.SHOW);
		view.ShowNoteProperties(0);
		NoteProps.Active().TextVol.Text = "50";
		view.NotePropsChanged();
		dlg.ShowHide((int)NoteProps.FRAMEPROPF.HIDE);
		Assert.Equal(PageMgr.Vol127OfVolUser(50), TrkUtil.NoteVol(TrkUtil.TrackFirstEventOf1(g.Tracks[iTrack], 0x9000)));
	}

	// Notation: a crescendo drawn over the staff adds its lines.
	[Fact]
	public void StaffDrawsDecorations()
	{
		int iTrack = TwoNoteTrack();
		ViewStaff view = StaffOf(iTrack);
		int cPlain = Draw(view);
		TrkUtil.InsertDecoration1(g.Tracks[iTrack], 3, 0, 2 * SeqMgr.TicksPerQNote(), 0, 40, 0);
		Assert.True(Draw(view) > cPlain + 20);
	}

	// Chord labels: C, E and G of one duration at one time are a C major chord.
	[Fact]
	public void FindChordsLabelsCMajor()
	{
		int iTrack = TwoNoteTrack();
		ITrack trk = g.Tracks[iTrack];
		MidiEvent ev = null;
		ChordUtil.FindChords(trk, new[] { 64, 60, 67 }, new[] { 480, 480, 480 }, 3, 960, 0, ref ev);
		Assert.True(ChordUtil.FindChordLabel(trk, 960, ref ev));
		Assert.Equal("C", TrkUtil.EvStringParm(ev).Substring(3));
	}

	// Harmonizing puts a chord of the key under the melody note, the note on top.
	[Fact]
	public void HarmonizeKeepsSopranoOnTop()
	{
		Chord chordPrev = new Chord();
		chordPrev.NullChord();
		Chord chord = ChordUtil.Harmonize(67, chordPrev, 0, 0);
		Assert.False(chord.IsNull());
		int i = 0;
		while (i < 5 && chord.NoteOfChord(i + 1) >= 0)
			Assert.True(ChordUtil.IsNoteInKey(chord.NoteOfChord(i++), 0));
		Assert.Equal(67, chord.NoteOfChord(i));
	}

	// A MIDI note played while the Composer shows the staff goes into the track, with its undo.
	[Fact]
	public void MidiNoteOnComposerInsertsNote()
	{
		int iTrack = TwoNoteTrack();
		g.Core.SetTrackActive(iTrack);
		PageMgr.ShowPageForce(Core.PAGE_TRACK);
		Assert.True(TrkStaff.IsEditFormVisible());
		TrkCompose.Active().HandleMidiEvent(0, 0, 0x9000, 67, 100);
		PageMgr.ShowPageForce(0);
		Assert.Contains(67, Array.ConvertAll(NoteOns(g.Tracks[iTrack]), n => n % 1000));
	}

	// A right click in the selection, between the notes, opens the selection's menu (Transpose...).
	[Fact]
	public void RightClickInSelectionShowsSelectionMenu()
	{
		int iTrack = TwoNoteTrack();
		ViewStaff view = StaffOf(iTrack);
		Draw(view);
		view.DispatchEdit(g.MDI.EditMenuBar.DropDown.Items[13]);
		g.MDI.mnuNoteAttr_Transpose.Visible = false;
		TrkStaff form = TrkStaff.Active();
		int x = (form.XvOfTicks(0) + form.XvOfTicks(SeqMgr.TicksPerQNote())) / 2;
		view.MouseDown(new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Right, 1, x, 10, 0));
		g.MDI.mnuNoteAttrBar.Close();
		Assert.True(g.MDI.mnuNoteAttr_Transpose.Available);
	}

	// Edit > Select All on the staff offers Cut, Copy and Delete, as a mouse selection does.
	[Fact]
	public void StaffSelectAllEnablesCutCopyDelete()
	{
		ViewStaff view = StaffOf(TwoNoteTrack());
		view.SelectionClear();
		view.DispatchEdit(g.MDI.EditMenuBar.DropDown.Items[13]);
		Assert.All(new[] { 2, 3, 8 }, i => Assert.True(g.MDI.EditMenuBar.DropDown.Items[i].Enabled));
	}

	// Paste Insert at the start: the notes that were there move on by the clip's length exactly.
	[Fact]
	public void StaffPasteInsertMovesNotesByClipLength()
	{
		int iTrack = TwoNoteTrack();
		int tq = SeqMgr.TicksPerQNote();
		ViewStaff view = StaffOf(iTrack);
		foreach (int i in new[] { 13, 3, 6 })
			view.DispatchEdit(g.MDI.EditMenuBar.DropDown.Items[i]);
		Assert.Equal(new[] { 60, tq * 1000 + 64, 2 * tq * 1000 + 60, 3 * tq * 1000 + 64 }, NoteOns(g.Tracks[iTrack]));
	}

	// Edit > Stretch / Compress time in the Composer: the quantize dialog's stretch mode, 2/1 typed
	// there, makes the selected notes twice as long and as far apart.
	[Fact]
	public void ComposerStretchDoublesSelection()
	{
		int iTrack = TwoNoteTrack();
		int tq = SeqMgr.TicksPerQNote();
		g.Core.SetTrackActive(iTrack);
		PageMgr.ShowPageForce(Core.PAGE_TRACK);
		ViewStaff view = TrkStaff.Active().ViewMain();
		view.DispatchEdit(g.MDI.EditMenuBar.DropDown.Items[13]);
		EventHandler idle = null;
		idle = (s, e) => {
			DlgQuant dlg = Application.OpenForms.OfType<DlgQuant>().FirstOrDefault();
			if (dlg == null)
				return;
			Application.Idle -= idle;
			dlg.Controls.Find("textScaleNum", true)[0].Text = "2";
			dlg.Controls.Find("textScaleDenom", true)[0].Text = "1";
			((Button)dlg.Controls.Find("CmdOk", true)[0]).PerformClick();
		};
		Application.Idle += idle;
		view.DispatchEdit(g.MDI.EditMenuBar.DropDown.Items[25]);
		Application.Idle -= idle;
		PageMgr.ShowPageForce(0);
		Assert.Equal(new[] { 60, 2 * tq * 1000 + 64 }, NoteOns(g.Tracks[iTrack]));
		Assert.Equal(2 * tq, TrkUtil.NoteDuration(TrkUtil.TrackFirstEventOf1(g.Tracks[iTrack], 0x9000)));
	}

	// View > Mixer Automation lays the automation page out under the mixer (its resize does not resize
	// it again without end).
	[Fact]
	public void ViewMixerAutomationShowsPage()
	{
		TwoNoteTrack();
		g.MDI.ViewMenu_MixerAutomation.PerformClick();
		Assert.True(PageMgr.HasFormBeenAddedToMDI(18));
		PageMgr.ShowPageForce(0);
	}

	// Opens a modal dialog as the program does and presses "Form.Button" each time that form shows,
	// in turn (fill first sets what the user picks), then tells whether the main window is enabled:
	// Mono enables the windows that ShowDialog disabled when the dialog closes, not when it hides.
	static bool MainEnabledAfter(Action open, Action<Form> fill, params string[] rgPress)
	{
		int i = 0;
		EventHandler idle = (s, e) => {
			string[] rg = i < rgPress.Length ? rgPress[i].Split('.') : null;
			Form f = rg == null ? null : Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.GetType().Name == rg[0]);
			if (f == null)
				return;
			if (i++ == 0 && fill != null)
				fill(f);
			((Button)f.Controls.Find(rg[1], true)[0]).PerformClick();
		};
		Application.Idle += idle;
		open();
		Application.Idle -= idle;
		return g.MDI.Enabled;
	}

	// The Composer's key signature button: OK sets the key picked (D flat major) and enables the
	// main window again.
	[Fact]
	public void KeySigDialogOkEnablesMainWindow()
	{
		int iTrack = TwoNoteTrack();
		g.Core.SetTrackActive(iTrack);
		PageMgr.ShowPageForce(Core.PAGE_TRACK);
		bool fEnabled = MainEnabledAfter(() => TrkCompose.Active().CmdKeySig_Click(null, EventArgs.Empty),
			f => ((ComboBox)f.Controls.Find("ComboRootNote", true)[0]).SelectedIndex = 2, "DlgKeySig.CmdOK");
		PageMgr.ShowPageForce(0);
		Assert.True(fEnabled);
		Assert.Equal(-5, TrkUtil.TrackKey1(g.Tracks[iTrack], 0));
	}

	// The Performer's sequence tool: Properties opens its loop editor modally; OK there enables
	// the main window again.
	[Fact]
	public void SequenceToolPropertiesOkEnablesMainWindow()
	{
		const System.Reflection.BindingFlags BF = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
		SeqMgr.SetSeqModifiedTo(false);
		PageMgr.ShowPageIfNotActive(g.PAGE_SOUND_BOARD);
		Form page = PageMgr.FormOf(PageMgr.iPerform);
		typeof(Performer).GetField("m_iWidPopup", BF).SetValue(null, typeof(Performer).GetMethod("AddRunPtool", BF).Invoke(null, new object[] { 5, 200, 100 }));
		bool fEnabled = MainEnabledAfter(() => typeof(Performer).GetMethod("DispatchPToolContextMenu", BF).Invoke(page, new object[] { 0 }), null, "TrkRoll.OK");
		typeof(Performer).GetField("m_fModified", BF).SetValue(null, false);		// "No" to saving the program
		PageMgr.ShowMixer();
		Assert.True(fEnabled);
	}

	// Composer > Samples: Edit opens the sample in the wave editor; its Close goes back to the
	// samples dialog, and closing that leaves the main window enabled.
	[Fact]
	public void WaveEditorCloseEnablesMainWindow()
	{
		TwoNoteTrack();
		string strDir = SeqMgr.SongDir(), strSong = SeqMgr.SongFilename();
		string strDirNew = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "astudio_samples_" + Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(strDirNew);
		SeqMgr.SetSongDir(strDirNew + System.IO.Path.DirectorySeparatorChar);		// the sample's new wave file goes here
		SeqMgr.SetSongFilename("samples");		// a named song: no Save As first
		SampleMgr.AddSample("tone");
		bool fEnabled = MainEnabledAfter(() => DlgSamples.ShowDlgSamples(-1, true), null,
			"DlgSamples.CmdEditSample", "TrkWave.CloseBtn", "DlgSamples.CmdClose");
		SampleMgr.UnloadSamples();
		SeqMgr.SetSongDir(strDir);
		SeqMgr.SetSongFilename(strSong);
		System.IO.Directory.Delete(strDirNew, true);
		Assert.True(fEnabled);
	}

	// File > Open (its first recent song) of a 90 bpm song: the Metronome page's tempo box shows 90, and ticking a box
	// there keeps the song's tempo (the box held the tempo shown before the open and wrote it into the song).
	[Fact]
	public void MetronomePageKeepsTheOpenedSongsTempo()
	{
		string strPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "astudio_90bpm_" + Guid.NewGuid().ToString("N") + ".mid");
		System.IO.File.WriteAllBytes(strPath, new byte[] { 0x4D, 0x54, 0x68, 0x64, 0, 0, 0, 6, 0, 0, 0, 1, 1, 0xE0, 0x4D, 0x54, 0x72, 0x6B,
			0, 0, 0, 20, 0, 0xFF, 0x51, 3, 0x0A, 0x2C, 0x2B, 0, 0x90, 60, 100, 0x83, 0x60, 0x80, 60, 0, 0, 0xFF, 0x2F, 0 });
		SeqMgr.SetSeqModifiedTo(false);		// no save prompt
		MDI.RecentFileListAdd(strPath);
		MDI.m_rgRecentFileMenuItems[0].PerformClick();
		PageMgr.ShowPageForce(4);
		Form met = Application.OpenForms.Cast<Form>().First(f => f is Met);
		Assert.Equal("90", met.Controls.Find("TextTempo", true)[0].Text);
		for (int i = 0; i < 2; i++)		// ticked and cleared again
			typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.Invoke(met.Controls.Find("CheckSilentWhenNoPlayRec", true)[0], new object[] { EventArgs.Empty });
		Assert.Equal(666667, SeqMgr.TempoUsecPerQnote());
		SeqMgr.FileNewMenu();
		System.IO.File.Delete(strPath);
	}

	// A seventh chord on degree V of C major is the dominant seventh G B D F, whose seventh is in the key.
	[Fact]
	public void SeventhChordOnFifthDegreeIsDominant()
	{
		TwoNoteTrack();
		Chord chord = new Chord();
		chord.FromInt((4 << 28) | (4 << 25) | (7 << 20) | (2 << 16) | 0x1111);	// degree V, octave 4, key C, 7th, tones 0-3
		int[] rgNote = Enumerable.Range(0, 4).Select(i => chord.NoteOfChord(i)).ToArray();
		Assert.Equal(new[] { 55, 59, 62, 65 }, rgNote);
	}

	// Composer showing two staves, the second for a track the song no longer holds (as after deleting it):
	// the track list change clears that staff and the first keeps its track.
	[Fact]
	public void ComposerKeepsFirstStaffWhenSecondTrackGoes()
	{
		int iTrack = TwoNoteTrack();
		TrkStaff form = TrkStaff.CreateEditForm();
		int[] rgiTrackOrLoop = (int[])typeof(TrkStaff).GetField("m_rgiTrackOrLoop", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
		rgiTrackOrLoop[0] = iTrack;
		rgiTrackOrLoop[1] = iTrack + 1;		// the track the song no longer holds
		for (int i = 2; i < 8; i++)
			rgiTrackOrLoop[i] = -1;
		form.TrackListChanged();
		Assert.Equal(iTrack, rgiTrackOrLoop[0]);
		Assert.Equal(-1, rgiTrackOrLoop[1]);
		form.Dispose();
	}
}
