using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using astudio;

// The Synthesizers page's patch libraries: the General MIDI 2 library that ships beside the exe, and the
// libraries the page writes and loads (.INS import, .MLB load).
[Collection("Program")]
public class SynthLibTests
{
	const BindingFlags BF = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

	// The page, with the program's folder where the build puts the exe and its data files (the test host's is elsewhere).
	static Ports Page()
	{
		typeof(ShellUtil).GetField("m_appPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Path.GetDirectoryName(typeof(MDI).Assembly.Location) + "/");
		Directory.CreateDirectory(SynthMgr.GetMyPatchLibPath());	// the synth replaced saves its library there
		MDI.DispatchViewSynthesizers();
		return Ports.Active();
	}

	// Chooses the synth class named strClass in the page's list, as a click on it does.
	static void Choose(Ports page, string strClass)
	{
		ListBox lb = (ListBox)typeof(Ports).GetField("SynthList", BF).GetValue(page);
		lb.SelectedIndex = Enumerable.Range(0, lb.Items.Count).First(i => lb.Items[i].ToString() == strClass);
	}

	static System.Collections.Generic.IEnumerable<Control> All(Control c)
	{
		return c.Controls.Cast<Control>().SelectMany(d => new[] { d }.Concat(All(d)));
	}

	static string[] PatchNames()
	{
		IAddins.ISynth synth = SynthMgr.SynthOfIndex(0);
		return Enumerable.Range(0, synth.PatchCount()).Select(i => synth.GetPatchName(i)).ToArray();
	}

	[Fact]
	public void GeneralMidi2ReadsTheShippedLibrary()
	{
		Ports page = Page();
		try
		{
			Choose(page, AsK.STR_GENMIDI2_FRIENDLY_CLASSNAME);
			Assert.Equal(AsK.STR_GENMIDI2_FRIENDLY_CLASSNAME, SynthMgr.GetSynthName(0));
			Assert.Equal(Enumerable.Range(0, 128).Select(i => SynthMgr.PatchNameGenMidi(i)), PatchNames());
			Assert.Equal(9, SynthMgr.SynthOfIndex(0).DrumChan);
		}
		finally
		{
			Choose(page, AsK.STR_GENMIDI_FRIENDLY_CLASSNAME);
		}
	}

	// Load on the page: the first of two .INS definitions is imported alone and saved as .MLB, which loads again.
	[Fact]
	public void ImportedDefinitionIsSavedAndLoadsAgain()
	{
		string strDir = Path.Combine(Path.GetTempPath(), "astudio_ins_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(strDir);
		string strIns = Path.Combine(strDir, "two.ins");
		File.WriteAllText(strIns, string.Join("\r\n", ".Patch Names", "[Bank A]", "0=Piano A", "1=Organ A", "[Bank B]", "0=Piano B",
			".Controller Names", "[Ctrls]", "7=Volume", ".Instrument Definitions", "[One]", "Control=Ctrls", "Patch[0]=Bank A",
			"[Two]", "Control=Ctrls", "Patch[0]=Bank B", ""));
		string strPath = strIns, strMsg = null;
		var timer = new Timer { Interval = 200 };
		timer.Tick += (s, e) => {
			foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
			{
				if (f is DlgSelSynth || f is DlgMsg)
				{
					strMsg = f is DlgMsg ? All(f).First(c => c.Name == "TextMsg").Text : strMsg;
					All(f).OfType<Button>().First(b => b.Name == "OK").PerformClick();
				}
				else if (f.GetType().Name == "DialogForm")
				{
					All(f).OfType<ComboBox>().ElementAt(1).Text = strPath;
					All(f).OfType<Button>().First(b => b.Text == "Open").PerformClick();
				}
			}
		};
		Ports page = Page();
		MethodInfo load = typeof(Ports).GetMethod("CmdLoadPatchlibOrSoundfont_Click", BF);
		timer.Start();
		try
		{
			load.Invoke(page, new object[] { null, EventArgs.Empty });
			Assert.Null(strMsg);
			Assert.Equal(new[] { "Piano A", "Organ A" }, PatchNames());
			strPath = Path.ChangeExtension(strIns, ".mlb");
			load.Invoke(page, new object[] { null, EventArgs.Empty });
			Assert.Null(strMsg);
			Assert.Equal("two", SynthMgr.GetSynthName(0));
			Assert.Equal(new[] { "Piano A", "Organ A" }, PatchNames());
			Assert.Equal("Volume", SynthMgr.SynthOfIndex(0).ControllerName(7));
		}
		finally
		{
			timer.Dispose();
			Choose(page, AsK.STR_GENMIDI_FRIENDLY_CLASSNAME);
			Directory.Delete(strDir, true);
		}
	}

	// Options, General: clearing Show Help lays the Options page out again without the help pane. The layout closes the
	// page first; the page shown again must be a new one, not the closed one (that gave an exception box).
	[Fact]
	public void ClearingShowHelpShowsTheOptionsPageAgain()
	{
		bool fHelp = Profile.IsHelpActive();
		MDI.DoMenu(g.MENU_VIEW, 27);			// Options
		CheckBox cb = (CheckBox)typeof(Options).GetField("CheckHelp", BF).GetValue(Application.OpenForms.OfType<Options>().First());
		string strMsg = null;
		var timer = new Timer { Interval = 200 };
		timer.Tick += (s, e) => { foreach (DlgMsg f in Application.OpenForms.OfType<DlgMsg>().ToList()) { strMsg = All(f).First(c => c.Name == "TextMsg").Text; f.Close(); } };
		timer.Start();
		try
		{
			typeof(Control).GetMethod("OnClick", BF).Invoke(cb, new object[] { EventArgs.Empty });
			Assert.Null(strMsg);
			Assert.Contains(Application.OpenForms.OfType<Options>(), f => f.Visible && !f.IsDisposed);
		}
		finally
		{
			timer.Dispose();
			RegUtilAs.SetRegBitTo(161, !fHelp);
			Profile.SetIsHelpActive(fHelp);
			PageMgr.HelpTerm();
			PageMgr.HelpInit();
			MDI.DoMenu(g.MENU_VIEW, 0);			// Mixer
		}
	}

	// Options, MIDI: the ticks per quarter note typed for new songs is the division of the song File > New makes.
	[Fact]
	public void FileNewTakesTheTicksPerQuarterNoteOfTheOptions()
	{
		MDI.DoMenu(g.MENU_VIEW, 27);			// Options
		Options page = Application.OpenForms.OfType<Options>().First();
		var timer = new Timer { Interval = 200 };	// "effective the next time you select New"
		timer.Tick += (s, e) => { foreach (DlgMsg f in Application.OpenForms.OfType<DlgMsg>().ToList()) f.Close(); };
		timer.Start();
		try
		{
			foreach (string strTicks in new[] { "240", "480" })	// the song left as the other tests had it
			{
				((TextBox)typeof(Options).GetField("TextTicksPerQNoteNew", BF).GetValue(page)).Text = strTicks;
				typeof(Options).GetMethod("TextTicksPerQNoteNew_LostFocus", BF).Invoke(page, new object[] { null, EventArgs.Empty });
				SeqMgr.SetSeqModifiedTo(false);
				MDI.DoMenu(g.MENU_FILE, 0);		// New Song
				Assert.Equal(int.Parse(strTicks), SeqMgr.TicksPerQNote());
			}
		}
		finally
		{
			timer.Dispose();
			MDI.DoMenu(g.MENU_VIEW, 0);			// Mixer
		}
	}

	// Mixer track menu, Change Volume for multiple tracks, by percent: the slider at 48 (60% quieter) scales the
	// volume by 60 / ((80 - 48) * 3), 100 to 63.
	[Fact]
	public void TrackVolumeByPercentScalesTheVolume()
	{
		SeqMgr.SetSeqModifiedTo(false);
		MDI.DoMenu(g.MENU_FILE, 0);			// New Song: one MIDI track
		int iTrack = SeqMgr.g_fHideTrack1 + 1;
		TrkUtil.SetTrackVol(iTrack, 100);
		Core.m_iTrackMenu = iTrack;
		g.Core.TrkListContextMenuHandler(7);
		DlgTrackPanVol dlg = Application.OpenForms.OfType<DlgTrackPanVol>().First();
		((RadioButton)typeof(DlgTrackPanVol).GetField("radioPercent", BF).GetValue(dlg)).Checked = true;
		((TrackBar)typeof(DlgTrackPanVol).GetField("trackPercent", BF).GetValue(dlg)).Value = 48;
		((Button)typeof(DlgTrackPanVol).GetField("CmdOK", BF).GetValue(dlg)).PerformClick();
		Assert.Equal(63, TrkUtil.TrackVol(iTrack));
		SeqMgr.SetSeqModifiedTo(false);
	}

	// A track's instrument (Mixer, Instrument column): the preview box shows whether a pick plays a preview note.
	[Fact]
	public void InstrumentDialogShowsPreviewSetting()
	{
		SeqMgr.SetSeqModifiedTo(false);
		MDI.DoMenu(g.MENU_FILE, 0);			// New Song: one MIDI track
		bool? fShown = null;
		var timer = new Timer { Interval = 200 };
		timer.Tick += (s, e) => {
			foreach (DlgSelInstr f in Application.OpenForms.OfType<DlgSelInstr>().ToList())
			{
				fShown = ((CheckBox)typeof(DlgSelInstr).GetField("CheckPreviewSound", BF).GetValue(f)).Checked;
				((Button)typeof(DlgSelInstr).GetField("CmdCancel", BF).GetValue(f)).PerformClick();
			}
		};
		timer.Start();
		try
		{
			SynthMgr.PromptTrackSynthBankProg(SeqMgr.g_fHideTrack1 + 1, -1, -1);
			Assert.Equal(!RegUtilAs.TestRegBit(195), fShown);
		}
		finally
		{
			timer.Dispose();
			SeqMgr.SetSeqModifiedTo(false);
		}
	}

	// Options, MIDI, "Record Program Change Events": a take holding a program change joins the track's notes.
	[Fact]
	public void RecordedProgramChangeKeepsTheTracksNotes()
	{
		string strDir = Path.Combine(Path.GetTempPath(), "astudio_recpc_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(strDir);
		string strSong = Path.Combine(strDir, "one.mid");	// 480 ticks a quarter, note 64 at 0
		File.WriteAllBytes(strSong, new byte[] { 0x4D, 0x54, 0x68, 0x64, 0, 0, 0, 6, 0, 1, 0, 2, 1, 0xE0, 0x4D, 0x54, 0x72, 0x6B, 0, 0, 0, 4,
			0, 0xFF, 0x2F, 0, 0x4D, 0x54, 0x72, 0x6B, 0, 0, 0, 13, 0, 0x90, 64, 100, 0x83, 0x60, 0x80, 64, 0, 0, 0xFF, 0x2F, 0 });
		File.WriteAllLines(Path.Combine(strDir, "in.txt"), new[] { "100 C005", "200 903C64", "400 803C00" });
		Environment.SetEnvironmentVariable("MIDIIN_FILE", Path.Combine(strDir, "in.txt"));
		bool fRecProg = RegUtilAs.TestRegBit(197);
		string strMsg = null;
		var timer = new Timer { Interval = 200 };
		timer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) { strMsg += f.GetType().Name + ":" + string.Join("|", All(f).Select(c => c.Text)); f.Close(); } };
		timer.Start();
		try
		{
			SeqMgr.SetSeqModifiedTo(false);
			SeqMgr.FileOpenSong(strSong);
			Assert.Null(strMsg);
			int iTrack = SeqMgr.g_fHideTrack1 + 1;
			g.Core.SetTrackActive(iTrack);
			RegUtilAs.SetRegBit(197);
			PosMgr.SetPosTicks(0);
			g.Core.TapeBtnClick(Core.TAPEBTN_RECORD);
			for (int i = 0; i < 300 && PosMgr.ClkPosTicks() < 960; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			g.Core.TapeBtnClick(Core.TAPEBTN_STOP);
			var rgNote = new System.Collections.Generic.List<int>();
			int hr;
			for (AsNative.MidiEvent ev = TrkUtil.TrackFirstEvent1(g.Tracks[iTrack]); ev != null; ev = TrkUtil.EvAdvanceToNextEvent(ref ev) ? ev : null)
				if (ev.GetKind(out hr) == 0x9000)
					rgNote.Add(ev.GetP1(out hr));
			Assert.Null(strMsg);
			Assert.Equal(new[] { 64, 60 }, rgNote);
		}
		finally
		{
			timer.Dispose();
			RegUtilAs.SetRegBitTo(197, fRecProg);
			Environment.SetEnvironmentVariable("MIDIIN_FILE", null);
			SeqMgr.SetSeqModifiedTo(false);
		}
	}

	// A patch list shown alphabetically (the synth dialog's Alphabetically box): the General MIDI names come out in order.
	[Fact]
	public void ProgramListSortedAlphabeticallyIsInOrder()
	{
		var lb = new ListBox();
		SynthMgr.FillProgList(lb, 0, -1, 4, 0);
		string[] rgName = lb.Items.Cast<object>().Select(o => o.ToString()).ToArray();
		Assert.Equal(128, rgName.Length);
		Assert.Equal(rgName.OrderBy(str => str, StringComparer.CurrentCulture), rgName);
	}

	// The instrument dialog closed with its window's close box, not OK: a track with no program is given none.
	[Fact]
	public void InstrumentDialogClosedByTheWindowChangesNothing()
	{
		SeqMgr.SetSeqModifiedTo(false);
		MDI.DoMenu(g.MENU_FILE, 0);			// New Song: one MIDI track
		int iTrack = SeqMgr.g_fHideTrack1 + 1;
		TrkUtil.SetSynthBankProg(iTrack, TrkUtil.TrackSynth(iTrack), -1);
		int iBankProg = TrkUtil.TrackBankProg(iTrack, false);
		TrackJobTests.Answer<DlgSelInstr>(f => f.Close());
		try
		{
			SynthMgr.PromptTrackSynthBankProg(iTrack, -1, -1);
			Assert.Equal(-1, iBankProg);
			Assert.Equal(iBankProg, TrkUtil.TrackBankProg(iTrack, false));
		}
		finally
		{
			SeqMgr.SetSeqModifiedTo(false);
		}
	}

	// The synth's patch form, Find Next from the first row for a name no patch holds: it stops where it began, with a warning.
	[Fact]
	public void FindNextWithNoMatchComesBackToTheFirstRow()
	{
		Form form = SynthMgr.SynthGetPatchLibForm(0);
		ListBox lb = (ListBox)form.GetType().GetField("PatchList", BF).GetValue(form);
		form.GetType().GetField("m_szFind", BF).SetValue(form, "no such patch");
		lb.SelectedIndex = 0;
		string strWarning = AudioTests.WithDialogs(() => form.GetType().GetMethod("CmdFindNext_Click", BF, null, Type.EmptyTypes, null).Invoke(form, null));
		Assert.NotEqual("", strWarning);
		Assert.Equal(0, lb.SelectedIndex);
	}
}
