using Xunit;
using AsBase;
using AsNative;
using astudio;

// The program's own classes as boot.cs joins them: main window, pages and the undo stack.
[Collection("Program")]
public class OwnClassesTests
{
	// View menu items (designer Tag) and the page each names.
	[Theory]
	[InlineData(3, 1)]		// Composer
	[InlineData(9, 13)]		// Event List
	[InlineData(11, 12)]	// Track Comments
	[InlineData(14, 5)]		// Latency
	[InlineData(15, 4)]		// Metronome + Tempo
	[InlineData(21, 3)]		// Performer
	[InlineData(22, 11)]	// Audio Lab
	[InlineData(27, 6)]		// Options
	public void ViewMenuItemShowsItsPage(int iTag, int iPage)
	{
		if (iPage == PageMgr.PAGE_Compose || iPage >= PageMgr.PAGE_Comments)
			SeqMgr.InsertTrack(SeqMgr.InsertAtEndOfList);
		SeqMgr.SetSeqModifiedTo(false);		// as after a save: no page asks to save the song
		MDI.DoMenu(g.MENU_VIEW, iTag);
		Assert.Equal(iPage, PageMgr.PageActive());
	}

	[Fact]
	public void SynthesizersItemShowsSynthsPage()
	{
		MDI.DispatchViewSynthesizers();
		Assert.Equal(PageMgr.PAGE_Synths, PageMgr.PageActive());
	}

	[Fact]
	public void UndoRemovesAndRedoRestoresInsertedNote()
	{
		SeqMgr.InsertTrack(SeqMgr.InsertAtEndOfList);
		int iTrack = g.Tracks.Count();
		ITrack trk = (ITrack)g.Tracks[iTrack];
		int cEvBefore = trk.EventCount;

		Undo.CaptureUndoTrack(iTrack, "Insert Note");
		TrkUtil.InsertMidiEvent(iTrack, 0, 0x9000, 0, 60, 100);
		int cEvAfter = trk.EventCount;
		Assert.True(cEvAfter > cEvBefore);

		Undo.UndoDispatch();
		Assert.Equal(cEvBefore, ((ITrack)g.Tracks[iTrack]).EventCount);
		Undo.RedoDispatch();
		Assert.Equal(cEvAfter, ((ITrack)g.Tracks[iTrack]).EventCount);
	}
}
