using AsBase;
using astudio;
using Xunit;

// The Copy-Me page laid out with the tablature, as its accessory's page adds window 24.
[Collection("Program")]
public class CopyMePageTests
{
	// The position is before the track's first note: showing the page steps to that note, not past it.
	[Fact]
	public void ShowingPageOverTablatureStepsToTheNextNoteNotPastIt()
	{
		SeqMgr.SetSeqModifiedTo(false);
		SeqMgr.FileNew();
		while (g.Tracks.Count() <= SeqMgr.g_fHideTrack1 + 1)
			SeqMgr.InsertTrack(SeqMgr.InsertAtEndOfList);
		int iTrack = SeqMgr.g_fHideTrack1 + 1, tq = SeqMgr.TicksPerQNote();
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
