using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using astudio;
using asUiCtrls;
using IAddins;

public class AddinsUiTests
{
	class SliderDriven : Slider
	{
		public void Key(Keys k) { OnKeyDown(new KeyEventArgs(k)); }
		public void Drag(int x0, int x1)
		{
			OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x0, 5, 0));
			OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x1, 5, 0));
			OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x1, 5, 0));
		}
	}

	[Fact]
	public void SliderValueRaisesValueChangedAndUserMovesRaiseScroll()
	{
		// Wired as DlgSamples' designer wires its volume slider.
		SliderDriven slider = new SliderDriven();
		slider.Minimum = 0;
		slider.Maximum = 127;
		slider.Sensitivity = EnumSliderSensitivity.NORMAL;
		slider.Size = new Size(135, 17);
		int cChanged = 0, iScrollNew = -1;
		slider.ValueChanged = (EventHandler)Delegate.Combine(slider.ValueChanged, new EventHandler((s, e) => cChanged++));
		slider.Scroll += (s, e) => iScrollNew = e.NewValue;

		slider.Value = 64;
		Assert.Equal(1, cChanged);
		Assert.Equal(-1, iScrollNew);		// a value set by code is not a user scroll
		slider.Value = 64;
		Assert.Equal(1, cChanged);
		slider.Value = 500;
		Assert.Equal(127, slider.Value);

		slider.Key(Keys.Left);
		Assert.Equal(126, slider.Value);
		Assert.Equal(126, iScrollNew);
		Assert.Equal(3, cChanged);

		slider.Value = 0;
		int xThumb = 4;
		slider.Drag(xThumb, xThumb + (135 - 8) / 2);
		Assert.InRange(slider.Value, 62, 65);
		Assert.Equal(slider.Value, iScrollNew);
	}

	[Fact]
	public void RegisteredAddinWithUserAndKeyIsNotValidNorLoaded()
	{
		string strKey = "software\\" + AsK.G_STR_APP_KEY_LM + "\\" + AddinMgr.STR_ADDINS2;
		RegUtil.m_fTestedWriteAccessToLocalMachine = true;
		// The one registration prompt of a session counts as already shown (it is modal).
		typeof(AddinMgr).GetField("m_fNoMoreRegistrationPrompts", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		Registry.LocalMachine.DeleteSubKeyTree(strKey, false);
		using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(strKey))
		{
			rk.SetValue("u1", "Some User");
			using (RegistryKey rkAddin = rk.CreateSubKey("Pro-Mix"))
			{
				rkAddin.SetValue("SetupPrefix", "pmix");
				rkAddin.SetValue("Flags", "0");
				rkAddin.SetValue("Copyright", "Copyright (c) 1998 by RalveVo");
				rkAddin.SetValue("Version", "2012.01.01,2012.01.01,2012.04.02");
				rkAddin.SetValue("u3", "0123-4567-89AB-CDEF");
			}
		}
		try
		{
			Assert.True(AddinMgr.SetState(AsBase.AddinMgrState.PagesInitialized));
			Assert.Equal(1, AddinMgr.CountAddins());
			Assert.Equal("Pro-Mix", AddinMgr.Name(0), true);		// Mono keeps key names in lower case
			Assert.Equal(0, AddinMgr.Flags(0) & (AddinMgr.ADDIN_REGFLAG_LicenseValid | AddinMgr.ADDIN_REGFLAG_LicenseFound));
			Assert.Null(AddinMgr.CreateAddinInstance(0, typeof(IAddin)));
			Assert.Null(AddinMgr.g_handlerPmix);
			Assert.True(AddinMgr.RequiresRewire(ref strKey));		// the accessory's features stay locked
		}
		finally
		{
			AddinMgr.SetState(g.STATE_Uninit);
			Registry.LocalMachine.DeleteSubKeyTree("software\\" + AsK.G_STR_APP_KEY_LM + "\\" + AddinMgr.STR_ADDINS2, false);
		}
		Assert.Equal(0, AddinMgr.CountAddins());
	}

	[Fact]
	public void PageFromPageMgrIsResizedAndHiddenThroughIAsEditForm()
	{
		// As MDI lays out its pages: set the bounds, call Resized, then ShowHide (64 hides).
		AsNative.MidiSequence seqSav = g.Seq;
		g.Seq = new AsNative.MidiSequence();
		g.Seq.Modified = 1;
		IAsEditForm pform = PageMgr.FormOf(23);		// Open and play
		try
		{
			pform.Bounds = new Rectangle(0, 0, 400, 300);
			pform.Resized();
			Control lb = pform.Controls["LbFiles"];
			Assert.Equal(new Size(pform.ClientSize.Width - 15, pform.ClientSize.Height - 50), lb.Size);
			pform.Show();
			Assert.True(pform.ShowHide(64));
			Assert.False(pform.Visible);
			Assert.Equal(1, g.Seq.Modified);
		}
		finally
		{
			PageMgr.UnloadForm(pform, true);
			g.Seq = seqSav;
		}
	}
}

// Menu items that show pages, through MDI.DoMenu as a click reaches it.
[Collection("Program")]
public class MenuPagesTests
{
	// File > New with at least one track after the hidden first one; that track is returned
	internal static int NewSongTrack()
	{
		SeqMgr.SetSeqModifiedTo(false);
		SeqMgr.FileNew();
		while (g.Tracks.Count() <= SeqMgr.g_fHideTrack1 + 1)
			SeqMgr.InsertTrack(SeqMgr.InsertAtEndOfList);
		return SeqMgr.g_fHideTrack1 + 1;
	}

	// A song opened with no active track (as from the command line): the Composer activates its
	// first track, stays shown and is ticked in the View menu.
	[Fact]
	public void ComposerItemShowsComposerWhenNoTrackIsActive()
	{
		NewSongTrack();
		SeqMgr.SetSeqModifiedTo(false);
		MDI.DoMenu(g.MENU_VIEW, 0);			// Mixer
		g.Core.SetTrackActive(-1);
		MDI.DoMenu(g.MENU_VIEW, 3);			// Composer
		Assert.Equal(PageMgr.PAGE_Compose, PageMgr.PageActive());
		Assert.Equal(SeqMgr.g_fHideTrack1 + 1, Core.TrackActive());
		Assert.True(g.MDI.ViewMenu_Composer.Checked);
	}

	// Help > MIDI Terminology leaves no page active (an HTML page); a setting change that reshows
	// the current page (as a new keyboard height does) then brings the Mixer back.
	[Fact]
	public void CurrentPageReshownAfterHelpPageShowsMixer()
	{
		MDI.DoMenu(g.MENU_VIEW, 0);			// Mixer
		MDI.DoMenu(g.MENU_HELP, 5);			// MIDI Terminology
		try
		{
			Assert.Equal(PageMgr.NULL_Page, PageMgr.PageActive());
			PageMgr.ReshowCurPage();
			Assert.Equal(PageMgr.PAGE_Mixer, PageMgr.PageActive());
		}
		finally
		{
			MDI.DoMenu(g.MENU_VIEW, 0);
		}
	}

	// The mouse in the mixer's cell of row iRow (0 is the header) and column iCol, found through
	// Core's own hit test; MixerPress presses and releases it there through the grid's handlers.
	static MouseEventArgs MixerCell(int iRow, int iCol, MouseButtons button)
	{
		object[] rgArgs = { 20, 0, 0, 0, 0 };
		MethodInfo miTest = typeof(Core).GetMethod("MixrTestMouse", BindingFlags.NonPublic | BindingFlags.Instance);
		while ((int)rgArgs[1] < 400 && !(miTest.Invoke(g.Core, rgArgs) == null && (int)rgArgs[2] == iRow))
			rgArgs[1] = (int)rgArgs[1] + 1;
		rgArgs[1] = (int)rgArgs[1] + 2;
		while ((int)rgArgs[0] < 800 && !(miTest.Invoke(g.Core, rgArgs) == null && (int)rgArgs[3] == iCol && (int)rgArgs[4] == 0))
			rgArgs[0] = (int)rgArgs[0] + 1;
		return new MouseEventArgs(button, 1, (int)rgArgs[0] + 3, (int)rgArgs[1], 0);
	}

	static void MixerPress(MouseEventArgs e)
	{
		foreach (string strHandler in new[] { "MixrPict_MouseDown", "MixrPict_MouseUp" })
			typeof(Core).GetMethod(strHandler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(g.Core, new object[] { null, e });
	}

	// A click on a track's row in the mixer makes that track the active one.
	[Fact]
	public void MixerRowClickMakesItsTrackActive()
	{
		SeqMgr.SetSeqModifiedTo(false);
		SeqMgr.FileNew();
		while (g.Tracks.Count() <= SeqMgr.g_fHideTrack1 + 2)
			SeqMgr.InsertTrack(SeqMgr.InsertAtEndOfList);
		SeqMgr.SetSeqModifiedTo(false);
		MDI.DoMenu(g.MENU_VIEW, 0);			// Mixer
		g.Core.SetTrackActive(SeqMgr.g_fHideTrack1 + 1);
		MixerPress(MixerCell(2, 1, MouseButtons.Left));
		Assert.Equal(Core.m_iTrackTopMixr + 1, Core.TrackActive());
	}

	// A click on a track's kind cell in the mixer drops the shared list down with the track kinds.
	[Fact]
	public void MixerKindCellClickShowsKindList()
	{
		SeqMgr.SetSeqModifiedTo(false);
		SeqMgr.FileNew();
		SeqMgr.SetSeqModifiedTo(false);
		MDI.DoMenu(g.MENU_VIEW, 0);			// Mixer
		MixerPress(MixerCell(1, 2, MouseButtons.Left));
		var cb = (ComboBox)typeof(Core).GetField("ComboListBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(g.Core);
		typeof(Core).GetMethod("ComboListBoxHide", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(g.Core, new object[] { false });
		Assert.Equal(5, cb.Items.Count);
		Assert.Equal("Rhythm", cb.Items[1].ToString());
	}

	// A right click on a track's on cell in the mixer cycles it like a left click: On to Mute.
	[Fact]
	public void MixerOnCellRightClickMutesTrack()
	{
		SeqMgr.SetSeqModifiedTo(false);
		SeqMgr.FileNew();
		SeqMgr.SetSeqModifiedTo(false);
		MDI.DoMenu(g.MENU_VIEW, 0);			// Mixer
		int iTrack = Core.m_iTrackTopMixr;		// row 1
		Assert.False(TrkUtil.TrackFlag(iTrack, 1));
		MixerPress(MixerCell(1, 3, MouseButtons.Right));
		Assert.True(TrkUtil.TrackFlag(iTrack, 1));
	}

	// File > Open and Play lists the songs of the song's folder (My Music only when that is gone).
	[Fact]
	public void OpenAndPlayItemListsSongsOfSongFolder()
	{
		string strDir = Path.Combine(Path.GetTempPath(), "astudio_oap_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(strDir, "music"));
		File.WriteAllBytes(Path.Combine(strDir, "tune.mid"), new byte[0]);
		FieldInfo fiMusic = typeof(ShellUtil).GetField("m_pathMyMusic", BindingFlags.NonPublic | BindingFlags.Static);
		object oMusicSav = fiMusic.GetValue(null);
		string strSongDirSav = SeqMgr.SongDir();
		fiMusic.SetValue(null, Path.Combine(strDir, "music"));
		SeqMgr.SetSongDir(strDir);
		try
		{
			MDI.DoMenu(g.MENU_FILE, 2);			// Open and Play
			Assert.Equal(PageMgr.PAGE_OpenAndPlay, PageMgr.PageActive());
			ListBox lb = (ListBox)PageMgr.FormOf(23).Controls["LbFiles"];
			Assert.Equal(1, lb.Items.Count);
			Assert.Equal("tune", lb.Items[0].ToString());
		}
		finally
		{
			SeqMgr.SetSongDir(strSongDirSav);
			fiMusic.SetValue(null, oMusicSav);
			MDI.DoMenu(g.MENU_VIEW, 0);
			Directory.Delete(strDir, true);
		}
	}

	// The Copy-Me page laid out with the tablature, as its accessory's page adds window 24: from before the
	// track's first note, showing the page steps to that note, not past it.
	[Fact]
	public void ShowingPageOverTablatureStepsToTheNextNoteNotPastIt()
	{
		int iTrack = NewSongTrack(), tq = SeqMgr.TicksPerQNote();
		TrkUtil.NoteInsert(iTrack, 60, tq, tq / 2, 100, 0);
		TrkUtil.NoteInsert(iTrack, 62, 2 * tq, tq / 2, 100, 0);
		SeqMgr.SetSeqModifiedTo(false);
		g.Core.SetTrackActive(iTrack);
		PageMgr.InstrumentViewerClick(2);		// tablature
		PageMgr.ShowPageForce(PageMgr.PAGE_Compose);
		PosMgr.SetPosTicks(0);
		try
		{
			MDI.StartAddingForms();
			MDI.AddForm(g.Core);
			AddinMgr.g_studio.AddWin(20);
			AddinMgr.g_studio.AddWin(24);
			MDI.DoneAddingForms();
			Assert.True(CopyMePage.IsActive() && TrkTab.Active() != null);
			Assert.Equal(tq, PosMgr.GetPosTicks());
		}
		finally
		{
			MDI.DoMenu(g.MENU_VIEW, 0);			// Mixer: the page is hidden
			PageMgr.InstrumentViewerClick(0);
			SeqMgr.SetSeqModifiedTo(false);
		}
	}
}

[Collection("Program")]
public class PracticeNotesTests
{
	// Practice > Notes: the page holds the status line that names the note to play and the keyboard
	// to play it on; a note played counts as a try.
	[Fact]
	public void NotesDrillShowsItsPromptAndCountsANotePlayed()
	{
		MDI.DoMenu(g.MENU_TOOLS, 0);
		try
		{
			Assert.Equal(PageMgr.PAGE_PracticeNotes, PageMgr.PageActive());
			Assert.True(MDI.FormIsAdded(g.Core));
			Assert.True(MDI.FormIsAdded(PageMgr.FormOf(4)));
			Control status = g.Core.Controls["Status"];
			Assert.EndsWith(" 0 of 0 right", status.Text);
			SynthMgr.HandleMidiEvent(0x9000, 0, 20, 100);		// below the drill's notes: wrong
			SynthMgr.HandleMidiEvent(0x8000, 0, 20, 0);
			Assert.EndsWith(" 0 of 1 right", status.Text);
		}
		finally
		{
			MDI.DoMenu(g.MENU_VIEW, 0);
		}
	}
}

// The transport on the keyboard, with the shortcuts a first run starts with (SkMgr.Init).
[Collection("Program")]
public class ShortcutKeysTests
{
	[Fact]
	public void SpaceReleasePlaysAtTheFirstRun()
	{
		RegUtilAs.ClearRegBit(90);		// settings that never held the shortcuts
		SkMgr.Init();
		g.Core.Show();
		TrkUtil.NoteInsert(MenuPagesTests.NewSongTrack(), 60, 0, 1920, 100, 0);
		PosMgr.SetPosTicks(0);
		try
		{
			Assert.True(PageMgr.HandleKeyEvent((int)Keys.Space, AsBase.KMASK.KeyUp));
			Assert.True(RecPlay.IsPlayingMidi());
		}
		finally
		{
			RecPlay.StopButton();
			SeqMgr.SetSeqModifiedTo(false);
		}
	}
}

// Accessory menu items with no add-in loaded (AccVerify refuses every licence): the item's purchase prompt.
[Collection("Program")]
public class AccessoryMenuTests
{
	[Fact]
	public void PrintWithoutPrintSheetAccessoryShowsItsPurchasePrompt()
	{
		string strMsg = null;
		var timer = new Timer { Interval = 200 };
		timer.Tick += (s, e) => {
			foreach (DlgMsg dlg in Application.OpenForms.OfType<DlgMsg>().ToList())
			{
				strMsg = dlg.Controls.Find("TextMsg", true)[0].Text;
				dlg.Close();
			}
		};
		timer.Start();
		try
		{
			object item = typeof(MDI).GetField("FileMenu_Print", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(g.MDI);
			g.MDI.AddinMenu_Click(item, EventArgs.Empty);
		}
		finally
		{
			timer.Dispose();
		}
		Assert.StartsWith("Printing sheet music requires", strMsg);
		Assert.Contains("optional Print-Sheet accessory.", strMsg);
	}
}

// The studio object the program hands to add-ins (AddinMgr.g_studio), as an add-in calls it.
[Collection("Program")]
public class StudioTests
{
	[Fact]
	public void TrackProgReadsBackTheProgramSet()
	{
		int iTrack = MenuPagesTests.NewSongTrack();
		AddinMgr.g_studio.SetTrackProg(iTrack, 40, 0);
		Assert.Equal(40, AddinMgr.g_studio.TrackProg(iTrack));
		SeqMgr.SetSeqModifiedTo(false);
	}
}
