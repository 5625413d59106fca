/*
 * Renders and edits one track or loop as a piano-roll view: a column of row keys (MIDI notes,
 * samples, loops), a time grid of note bars, and a selection bar above the grid, all hosted on a
 * TrkRoll form that owns the shared scroll bars and menus. InitView binds the view to a loop and
 * its saved track. It restores the row list from the loop's view-info string through LoadView, or
 * builds it from the notes in the track, and SaveView writes that string back. SetExtent computes
 * the layout boundaries that drawing, hit-testing and scrolling then share. Draw2 paints through
 * m_canvas, and helpers called outside painting create a short-lived Graphics instead. Edits
 * arrive through MouseDown, KeyEvent and DispatchEdit, capture undo through LoopMgr, and finish
 * with TestTicksDur1 to keep the duration and end-of-rest markers in step.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using AsNative;
using AsBase;
using MidiEvent = AsNative.MidiEvent;

namespace astudio
{
	public partial class ViewRoll
	{
		/// <summary>
		/// ROLLPAINT values are bits OR-ed into Draw2's flagsPaint. Notes paints the note bars,
		/// Frame repaints the background, row keys, grid and border, and ActiveView is passed to
		/// DrawFrame as the expected active state.
		/// </summary>
		public static int     ROLLPAINT_Notes = 4;
		public static int     ROLLPAINT_Frame = 2;
		public static int     ROLLPAINT_ActiveView = 1;
		/// <summary>
		/// Flags for AddInstForAllNotesInTrack; only the RIFFS bit is tested there, and it limits
		/// additions to instrument numbers of 512 and up.
		/// </summary>
		static int            ADDINST_RIFFS = 2;
		static int            ADDINST_PASTING = 1;
		static int            PIXELS_FUDGE = 4;
		/// <summary>
		/// Modes for TestTicksDur1: 0 only recomputes the duration, 1 also deletes surplus
		/// end-of-rest events and writes a new one, and 2 does the same but passes true as
		/// SetEndOfRest1's last argument.
		/// </summary>
		static int            TESTTICKS_ExplicitEndOfRest = 2;
		static int            TESTTICKS_OkToModifyTrack = 1;
		static int            TESTTICKS_DontModifyTrack = 0;
		/// <summary>
		/// Values returned by EvOfTicksNoteOn. The low three bits (POS_OverMask) tell where in a
		/// note a tick falls, and bits 16 and 32 (POS_ClipMask) mark a note that runs past the left
		/// or right edge of the visible grid.
		/// </summary>
		static int            POS_ClipMask = 48;
		static int            POS_ClipRight = 32;
		static int            POS_ClipLeft = 16;
		static int            POS_ClipNone = 0;
		static int            POS_OverMask = 7;
		static int            POS_OverEndOfNote = 3;
		static int            POS_OverMidNote = 2;
		static int            POS_OverStartOfNote = 1;
		static int            POS_OverNone = 0;

		/// <summary>
		/// Row list of the view. AddInst keeps it ordered by ClassOfIInst class with higher classes
		/// first, so all class 0 (MIDI note) rows come last; CNonMidiNotes and SetNoteRange depend
		/// on that order. The list is null when there are no rows.
		/// </summary>
		ViewInstInfo[]        m_rgInst;
		AsNative.ITrack       m_trk;
		int                   m_iTrackSave;
		int                   m_iLoop;
		/// <summary>
		/// Number of rows; every method that resizes m_rgInst keeps this equal to its length.
		/// </summary>
		int                   m_cInst;
		/// <summary>
		/// Number of rows that fit in the grid; rows m_iVScrollView through UbRgInstShow() are the
		/// ones drawn.
		/// </summary>
		int                   m_cInstShow;
		/// <summary>
		/// Index of the first visible row. EnsureInstPropsInRange and UpdateVScrollView move it to
		/// the middle of the scroll range when it falls outside that range.
		/// </summary>
		int                   m_iVScrollView;
		int                   m_cMidiNotes;
		/// <summary>
		/// Pixels of frame height left over after the whole rows, kept so that GetHeight reproduces
		/// the height SetExtent was given; SplitterAdd also changes it.
		/// </summary>
		int                   m_cPixelsSplitExtra;
		TrkRoll               m_pformRoll;
		/// <summary>
		/// Drawing surface, set only while Draw2 runs. Helpers that find it null create their own
		/// Graphics from the form and dispose it.
		/// </summary>
		Graphics              m_canvas;
		static Brush          s_brushNoteOn;
		static Pen            s_penLightEdge;
		/// <summary>
		/// Set once Select All has run; from then on DrawSelHint no longer shows the drag-to-select
		/// hint in any view.
		/// </summary>
		static bool           s_fNoSelectionHintNeeded = false;
		Rectangle             m_rcFrame;
		Rectangle             m_rcSelectionBar;
		Rectangle             m_rcGrid;
		Rectangle             m_rcDrag;
		float                 m_scale;
		int                   m_iKindTrack;
		int                   m_iSynth;
		int                   m_iBankProg;
		int                   m_widthSquare;
		int                   m_heightSquare;
		int                   m_xLeftGrid;
		int                   m_xRightGrid;
		int                   m_yTopGrid;
		int                   m_yBottomGrid;
		int                   m_yTopSplitter;
		int                   m_yBottomSplitter;
		int                   m_xLeftNames;
		int                   m_yTopSel;
		int                   m_ticksLeft;
		int                   m_ticksRight;
		int                   m_ticksScrollMax;
		int                   m_ticksDur;
		int                   m_x1DurPrev;
		int                   m_durationGrid;
		int                   m_iNoteDiv;
		int                   m_xDragPrev;
		int                   m_yDragPrev;
		int                   m_xMouseDown;
		int                   m_yMouseDown;
		bool                  m_fSelectingRight;
		int                   m_iDragPosition;
		int                   m_irgInstDragNew;
		int                   m_irgHilitePrev;
		bool                  m_fMouseUpDelNote;
		bool                  m_fInsertedNoteWhileMouseDown;
		int                   m_cDelayUpdatePos;
		bool                  m_fIgnoreUpdatePos;
		/// <summary>
		/// While true, TestTicksDur1 returns at once. DispatchEdit sets it for the length of an
		/// edit, so the duration check runs once afterwards.
		/// </summary>
		bool                  m_fDelaySetEndOfRest;
		/// <summary>
		/// Insertion position in ticks. It is used directly when the position is local; otherwise
		/// the global position is read from PosMgr.
		/// </summary>
		int                   m_ticksPos;
		/// <summary>
		/// Note being dragged; while this is non-null, TestTicksDur1 asserts and changes nothing.
		/// </summary>
		MidiEvent             m_evNoteOnDrag;
		bool                  m_fUpdateAutom;
		bool                  m_fSelectionExtendOnStack;
		bool                  m_fQuantSel;
		int                   m_msecScrollSelectPrevStart;
		int                   m_msecScrollSelectPrevEnd;
		int                   m_xScrollSelectPrev;
		int                   m_ticksSelStart;
		bool                  m_fActiveView;
		/// <summary>
		/// -1 means there is no selection. GetSelection then returns false, and EditDelete and
		/// TransposeSelection do nothing.
		/// </summary>
		int                   m_ticksSelEnd;
		int                   m_xMenu;
		int                   m_yMenu;
		/// <summary>
		/// True when the view keeps its own position and scroll factor (a modal roll or a loop)
		/// instead of following the global position in PosMgr.
		/// </summary>
		bool                  m_fPosScrollViewIsLocal;
		double                m_dScrollFactor;
		int                   m_iScrollsPerMeasure;

		/// <summary>
		/// One row of the view. iInst is the instrument number: below 128 for MIDI notes, and loop
		/// index + 256 for loops, as SaveView and LoadView treat it. The row also holds its key
		/// name and whether a keyboard key for it is held down.
		/// </summary>
		struct ViewInstInfo
		{
			public int     iInst;
			public string  strName;
			public bool    fKeyIsDown;
		} // ViewInstInfo

		/// <summary>
		/// Rewrites the other-tracks part of a saved view-info string after tracks are renumbered.
		/// The header is 5 characters and each row takes 2, so the row list ends at cInst * 2 + 5.
		/// The length of the embedded string sits 6 characters later and the string itself 8
		/// characters later. Example: 3 rows end the list at 11, put the length at 17 and the
		/// string at 19. That substring goes through TrkRoll's method of the same name and is
		/// spliced back with its new length.
		/// </summary>
		public static void UpdateViewInfoForTrackIndexChange(ref string strViewInfo,
			int flags, int iTrackSave, int iTrackNew)
		{
			int cTracks;

			if (!String.IsNullOrEmpty(strViewInfo)) {
				int coordFileVersion = AsBase.StrUtl.IffIn(strViewInfo, 0);
				if (coordFileVersion >= 1) {
					int cInst = AsBase.StrUtl.I3fffIn(strViewInfo, 3);
					// Row counts are stored as count - 1 masked to 14 bits, so 0x3fff encodes an
					// empty list: -1 + 1 = 0.
					if (cInst == 0x3fff) {
						cInst = -1;
					}
					cInst = cInst + 1;
					int cbTot = strViewInfo.Length;
					if (cInst > 0) {
						// A string shorter than the header plus two characters per row is
						// malformed and is left unchanged.
						if (cbTot < cInst * 2 + 5) {
							ErrMgr.DebugAssertFalseUlc(1316);
						} else {
							cTracks = cInst * 2 + 5;
							// Version 1 strings end after the row list and carry no other-tracks
							// part.
							if (coordFileVersion >= 2 && cTracks + 8 <= cbTot) {
								int cinstT = AsBase.StrUtl.I3fffIn(strViewInfo, cTracks + 6);
								string strT = AsBase.StrUtl.Mid(strViewInfo, cTracks + 8, cinstT);
								TrkRoll.UpdateViewInfoForTrackIndexChange(ref strT, flags, iTrackSave, iTrackNew);
								strViewInfo = AsBase.StrUtl.Left(strViewInfo, cTracks + 6) +
									AsBase.StrUtl.Str3fff(cinstT) + strT;
							}
						}
					}
				}
			}
		} // UpdateViewInfoForTrackIndexChange

		/// <summary>
		/// Builds the note brush and edge pen from stored colour 3. Both are static, so each new
		/// view replaces them for all views.
		/// </summary>
		public ViewRoll(TrkRoll formParent)
		{
			int rgbNoteOn;

			m_pformRoll = formParent;
			m_cInst = 0;
			m_cInstShow = 0;
			m_cPixelsSplitExtra = 0;

			rgbNoteOn = RegUtilAs1.GetRegColorRgb(3);
			s_brushNoteOn = new SolidBrush(ColorTranslator.FromWin32(rgbNoteOn));
			int rgbNoteEdge = 0;
			// The edge colour keeps only which RGB channels are present: each nonzero channel of
			// the note colour becomes 0xf0 in the edge colour. Example: 0x000080ff yields
			// 0x0000f0f0.
			if ((rgbNoteOn & 0x00ff0000) != 0) {
				rgbNoteEdge = 0x00f00000;
			}
			if ((rgbNoteOn & 0x0000ff00) != 0) {
				rgbNoteEdge = rgbNoteEdge | (0x0000f000);
			}
			if ((rgbNoteOn & 0x000000ff) != 0) {
				rgbNoteEdge = rgbNoteEdge | (0x000000f0);
			}
			s_penLightEdge = new Pen(ColorTranslator.FromWin32(rgbNoteEdge));

			m_scale = 1;
			m_iSynth = -1;
			m_fIgnoreUpdatePos = false;
			m_cDelayUpdatePos = 0;
			m_fDelaySetEndOfRest = false;
			m_fUpdateAutom = false;

			Profile.FuncEnter(98, -1);
			m_irgHilitePrev = -1;
			// Default square size until InitView or SetZoom supplies the grid width.
			m_widthSquare = 12;
			m_heightSquare = 12;
			m_iLoop = -1;
			m_iTrackSave = -1;
			Profile.FuncExit(98);
		} // ViewRoll

		public int ILoop { get { return m_iLoop; } set { m_iLoop = value; } }
		public Rectangle Extent { get { return m_rcFrame; } }
		public int TrackIndex { get { return m_iTrackSave; } set { m_iTrackSave = value; } }
		public bool IsPosLocal { get { return m_fPosScrollViewIsLocal; } }

		public int CInst()
		{
			return m_cInst;
		} // CInst

		public int CInstShow()
		{
			return m_cInstShow;
		} // CInstShow

		public void SetTicksPos(int ticksPos)
		{
			m_ticksPos = ticksPos;
		} // SetTicksPos

		public int GetTicksPos()
		{
			return m_ticksPos;
		} // GetTicksPos

		public void UpdateAutom()
		{
			m_fUpdateAutom = true;
		} // UpdateAutom

		/// <summary>
		/// Covers the band from the selection bar down to the frame's bottom, the same band
		/// MouseDown reacts to.
		/// </summary>
		public bool IsYPartOfView(int y)
		{
			if (y >= m_yTopSel && y <= m_rcFrame.Bottom) {
				return true;
			}
			return false;
		} // IsYPartOfView

		/// <summary>
		/// Binds the view to loop iLoop. When both the loop and its saved track are unchanged, only
		/// the square size is updated. For a new loop, LoadView is tried first. If there is no
		/// usable saved layout, the rows are built from the track's notes, the row counts and
		/// scroll position come from stored settings, and the result is saved at once. The
		/// selection, scroll range, duration and synth settings are then refreshed.
		/// </summary>
		public void InitView(int iLoop, int widthGrid)
		{
			int             iKindTrack;
			int             iSynth;

			Profile.FuncEnter(98, iLoop);
			m_irgHilitePrev = -1;
			m_widthSquare = widthGrid;
			m_heightSquare = widthGrid;
			// -1 detaches the view; m_trk keeps its previous value.
			if (iLoop == -1) {
				m_iLoop = -1;
				m_iTrackSave = -1;
			} else if (iLoop != m_iLoop ||
				m_iTrackSave != LoopMgr.ITrackSaveOfLoop(iLoop)) {
				m_iLoop = iLoop;
				m_iTrackSave = LoopMgr.ITrackSaveOfLoop(iLoop);
				m_trk = LoopMgr.TrackOfLoop(m_iLoop);
				iKindTrack = TrkUtil.TrackKind(m_iTrackSave);
				m_iKindTrack = iKindTrack;
				// Kind 2 tracks are not shown in this view, so it is detached again.
				if (iKindTrack == 2) {
					ErrMgr.DebugAssertFalseUlc(1285);
					m_iTrackSave = -1;
					m_iLoop = -1;
					return;
				} else {
					// A modal roll or a loop keeps its own position and scroll factor; any other
					// view follows the global position.
					if (TrkRoll.IsModal() || LoopMgr.IsLoop(m_iLoop)) {
						m_fPosScrollViewIsLocal = true;
					} else {
						m_fPosScrollViewIsLocal = false;
					}

					if (!LoadView()) {
						m_cInstShow = RegUtilAs.GetRegSettingLong(TrkRoll.SZ_RV1, 12);
						int cGmScroll = RegUtilAs.GetRegSettingLong(TrkRoll.SZ_RV2, 60);
						// RV2 holds the number of rows below the visible ones, which is how
						// HandleVScrollView stores it. Subtracting it and the visible count from
						// the row total gives the first visible row. Out-of-range results are
						// recentred by EnsureInstPropsInRange, which AddInstForAllNotesInTrack
						// calls.
						m_iVScrollView = m_cInst - cGmScroll - m_cInstShow;
						AddInstForAllNotesInTrack(0);
						// An empty kind 1 view gets a starting row for instrument 38.
						if (m_rgInst == null) {
							if (m_iKindTrack == 1) {
								AddInst(38, true);
							}
						}
						// Whether the loops are up to date is read before SaveView writes the view
						// info. ValidateTrack then runs afterwards only in that case.
						bool fValidate = LoopMgr.AreLoopsInTrackUpToDate(m_iTrackSave, true);
						SaveView(true);
						if (fValidate) {
							LoopMgr.ValidateTrack(m_iTrackSave, true, true);
						}
					}
					SelectionClear();
					m_pformRoll.MyUpdateTimeSig(m_trk, m_ticksPos);
					// The view starts scrolled to the left edge.
					m_ticksLeft = 0;
					SetScroll();
					SetScrollMax(-1);

					TestTicksDur1(-1, TESTTICKS_OkToModifyTrack);
					iSynth = TrkUtil.TrackSynth(m_iTrackSave);
					m_iSynth = iSynth;
					m_iBankProg = TrkUtil.TrackBankProg(m_iTrackSave);

					// For kind 1 tracks on a synth with a drum channel, bank/program 0 is replaced
					// by -1 in two cases. On soundfont synths this happens when its percussion
					// name equals PageMgr.SZ_GMStandard; on other synths, when it is not a drum
					// program.
					if (m_iKindTrack == 1) {
						if (SynthMgr.SynthDrumChan(iSynth) != -1) {
							if (m_iBankProg == 0) {
								if (SynthMgr.SynthIsSfont(iSynth)) {
									if (SynthMgr.SynthOfIndex(m_iSynth).GetPercBankProgName(m_iBankProg)
										== PageMgr.SZ_GMStandard) {
										m_iBankProg = -1;
									}
								} else {
									if (!SynthMgr.SynthProgIsDrum(iSynth, m_iBankProg)) {
										m_iBankProg = -1;
									}
								}
							}
						}
					}
					// A view that follows the global position picks it up now, unless playback is
					// moving it.
					if (!RecPlay.IsPlaying() && !m_fPosScrollViewIsLocal) {
						UpdatePos(PosMgr.GetPosTicks(), false);
					}
				}
			}
			Profile.FuncExit(98);
		} // InitView

		/// <summary>
		/// Encodes the row list as the view-info string that LoadView reads and stores it on the
		/// loop. The string holds one character each for version 2, visibility and track kind. Then
		/// come the row count minus one and each row as two-character values, followed by rows
		/// shown, scroll position, a zero, and the length and text of the other visible tracks.
		/// Loop rows are re-encoded through ILoopSave and class 3 rows as 512. The sequence's
		/// modified flag is restored afterwards, so saving the layout alone does not mark the
		/// sequence as changed.
		/// </summary>
		public void SaveView(bool fVisible)
		{
			// Nothing is saved for a track index beyond the track list, or for a loop whose saved
			// track is below g_fHideTrack1 + 1.
			if (m_iTrackSave > g.Tracks.Count() || LoopMgr.ITrackSaveOfLoop(m_iLoop) < SeqMgr.g_fHideTrack1 + 1) {
				return;
			}
			int i;
			int inst;
			int iLoopAct = 0;
			bool fModifiedSave = SeqMgr.IsSeqModified();
			// The row count is stored as m_cInst - 1 & 0x3fff, so 0 rows encode as 0x3fff, which
			// LoadView decodes back to 0.
			string strViewInfo = AsBase.StrUtl.Str(2) + AsBase.StrUtl.Str(fVisible == true ? 1 : 0) +
				AsBase.StrUtl.Str(m_iKindTrack) + AsBase.StrUtl.Str3fff(m_cInst - 1 & 0x3fff);
			i = 0;
			if (0 < m_cInst) {
				do
				{
					inst = m_rgInst[i].iInst;
					int iClass = LoopMgr.ClassOfIInst(inst, ref iLoopAct);
					if (iClass == 2) {
						inst = LoopMgr.ILoopSave(iLoopAct) + 256;
					} else if (iClass == 3) {
						inst = 512;
					}
					strViewInfo = strViewInfo + AsBase.StrUtl.Str3fff(inst);
					i = i + 1;

				} while (i < m_cInst);
			}
			strViewInfo = strViewInfo + AsBase.StrUtl.Str3fff(m_cInstShow) + AsBase.StrUtl.Str3fff(m_iVScrollView) + AsBase.StrUtl.Str3fff(0);
			string strViewInfoT = "";
			// Only a track view records the other tracks shown with it; loop views store an empty
			// part with length 0.
			if (!LoopMgr.IsLoop(m_iLoop)) {
				strViewInfoT = m_pformRoll.EncodeOtherVisibleTracks();
			}
			int cinstT  = strViewInfoT.Length;
			strViewInfo = strViewInfo + AsBase.StrUtl.Str3fff(cinstT) + strViewInfoT;
			LoopMgr.SaveViewInfo(m_iLoop, strViewInfo);
			SeqMgr.SetSeqModifiedTo(fModifiedSave);
		} // SaveView

		/// <summary>
		/// Reports the number of MIDI rows and the instrument of the last MIDI row in array order.
		/// SetNoteRange fills the MIDI rows from the highest note down, so that is the lowest note:
		/// rows 59 down to 36 give iNote1 = 36 and cMidiNotes = 24. With no MIDI rows, iNote1 is
		/// -1.
		/// </summary>
		public void GetNoteRange(out int iNote1, out int cMidiNotes, out int cInstShow)
		{
			int inst;
			int i;

			iNote1 = -1;
			cMidiNotes = 0;
			i = 0;
			if (0 < m_cInst) {
				do
				{
					inst = m_rgInst[i].iInst;
					if (inst < 128) {
						cMidiNotes = cMidiNotes + 1;
						iNote1 = inst;
					}
					i = i + 1;

				} while (i < m_cInst);
			}
			cInstShow = m_cInstShow;
		} // GetNoteRange

		/// <summary>
		/// Skips painting entirely when the invalid area misses this view's frame.
		/// </summary>
		public void Draw1(Graphics canvas, Rectangle rcClipRectangle, int flagsPaint)
		{
			if (rcClipRectangle.IntersectsWith(m_rcFrame)) {
				Draw2(canvas, rcClipRectangle, flagsPaint);
			}
		} // Draw1

		/// <summary>
		/// Paints the parts selected by flagsPaint. The frame pass clears the frame and draws the
		/// row keys, grid and border. Note bars are drawn only when rows are shown and both the
		/// passed clip rectangle and the Graphics clip bounds reach the grid. The selection bar is
		/// drawn on every call, as foreground only when notes are painted. Exceptions are logged,
		/// and m_canvas is cleared on exit so that later helpers make their own Graphics.
		/// </summary>
		public void Draw2(Graphics canvas, Rectangle rcClipRectangle, int flagsPaint)
		{
			RectangleF rcGridT;

			try {
				m_canvas = canvas;
				m_pformRoll.GetDurationGrid(ref m_durationGrid, ref m_iNoteDiv);
				if ((flagsPaint & ROLLPAINT_Frame) != 0) {
					m_canvas.FillRectangle(Brushes.White, m_rcFrame);
					DrawIrgInsts();
					DrawGrid();
					DrawFrame((flagsPaint & ROLLPAINT_ActiveView) != 0);
				}
				if (m_cInstShow > 0 &&
					(flagsPaint & ROLLPAINT_Notes) != 0 &&
					rcClipRectangle.IntersectsWith(m_rcGrid)) {
					rcGridT = m_rcGrid;
					RectangleF rcClipRectangleF = m_canvas.VisibleClipBounds;
					if (rcClipRectangleF.IntersectsWith(rcGridT)) {
						DrawNotes();
					}
				}
				bool fForeground = (flagsPaint & ROLLPAINT_Notes) != 0;
				DrawSel(fForeground);
			} catch (Exception e) {
				LogUtil.LogExceptionUlc(9898, e);
			}
			m_canvas = null;
		} // Draw2

		/// <summary>
		/// Clears the selection by setting its end to -1. The start is kept; DispatchEdit quantises
		/// it and uses it as the position for paste and the other commands.
		/// </summary>
		public void SelectionClear()
		{
			m_ticksSelEnd = -1;
			m_pformRoll.Invalidate(m_rcSelectionBar, false);
			m_pformRoll.SetEditFocus();
		} // SelectionClear

		/// <summary>
		/// Returns true when a selection exists; the out values are filled either way.
		/// </summary>
		public bool GetSelection(out int ticksStart, out int ticksEnd, out int iLoop)
		{
			ticksStart = m_ticksSelStart;
			ticksEnd = m_ticksSelEnd;
			iLoop = m_iLoop;
			if (m_ticksSelEnd == -1) {
				return false;
			} else {
				return true;
			}
		} // GetSelection

		public bool GetSelection(out int ticksSelStart, out int ticksSelEnd)
		{
			ticksSelStart = m_ticksSelStart;
			ticksSelEnd = m_ticksSelEnd;
			if (m_ticksSelEnd == -1) {
				return false;
			} else {
				return true;
			}
		} // GetSelection

		/// <summary>
		/// Linear search for the row holding instrument iInst; returns -1 when it is absent.
		/// IrgInstOfInst below computes the same result.
		/// </summary>
		public int IrgInstOfIInst(int iInst)
		{
			int irgInstMax = m_cInst;
			int irgInst = 0;
			ViewInstInfo[] rgInst = m_rgInst;
			if (0 < irgInstMax) {
				do
				{
					if (rgInst[irgInst].iInst == iInst) {
						break;
					}
					irgInst = irgInst + 1;
				} while (irgInst < irgInstMax);
			}
			if (irgInst >= irgInstMax) {
				return -1;
			} else {
				return irgInst;
			}
		} // IrgInstOfIInst

		public int IrgInstOfInst(int iInst)
		{
			int irgInstMax = m_cInst;
			int irgInst = 0;
			ViewInstInfo[] rgInst = m_rgInst;
			if (0 < irgInstMax) {
				do
				{
					if (iInst == rgInst[irgInst].iInst) {
						break;
					}
					irgInst = irgInst + 1;
				} while (irgInst < irgInstMax);
			}
			if (irgInst >= irgInstMax) {
				return -1;
			} else {
				return irgInst;
			}
		} // IrgInstOfInst

		/// <summary>
		/// Handles a keyboard key for row irgInst being pressed or released. For kind 0 tracks the
		/// index counts from the bottom of the row list, so with 10 rows, key 0 maps to row 9.
		/// fKeyIsDown drops repeated key-down events until the key is released. The key face is
		/// redrawn pressed or raised when it is visible. Class 0 and 1 rows are inserted or
		/// sounded, while other classes are recorded only on key down while recording beyond VU
		/// level.
		/// </summary>
		public void KeyEvent(int irgInst, bool fKeyUp)
		{
			int iLoopAct = 0;
			int ievClass, inst, evkind;
			ViewInstInfo[] rgInst;
			bool fVisible;

			int cInst = m_cInst;
			if (irgInst >= cInst) {
				ErrMgr.DebugAssertFalseUlc(1304);
			} else {
				if (m_iKindTrack == 0) {
					irgInst = cInst - irgInst - 1;
				}
				rgInst = m_rgInst;
				inst = rgInst[irgInst].iInst;
				if (irgInst >= m_iVScrollView && irgInst < UbRgInstShow()) {
					fVisible = true;
				} else {
					fVisible = false;
				}
				if (fKeyUp == true) {
					// Release uses the note-off kind 0x8000 and press uses 0x9000, the same kinds
					// that MyDeleteNote and HandleMidiEvent test.
					evkind = 0x8000;
					if (fVisible) {
						FrameIrgInst(irgInst, true);
					}
					m_rgInst[irgInst].fKeyIsDown = false;
				} else {
					if (rgInst[irgInst].fKeyIsDown) {
						return;
					}
					rgInst[irgInst].fKeyIsDown = true;
					evkind = 0x9000;
					if (fVisible) {
						FrameIrgInst(irgInst, false);
					}
				}
				if (m_iTrackSave != -1) {
					ievClass = LoopMgr.ClassOfIInst(inst, ref iLoopAct);
					if (ievClass == 0 || ievClass == 1) {
						// During playback that is not recording, a key press inserts the row's
						// instrument at the current position.
						if (RecPlay.IsPlaying() && !RecPlay.IsRecording()) {
							if (evkind == 0x9000) {
								InsertInstAtCurPos(Environment.TickCount, inst, true);
							}
						} else {
							// Class 0 rows sound the note on the track's channel at velocity 127.
							// Class 1 rows are inserted through HandleMidiEvent, timed from the
							// start of recording.
							if (ievClass == 0) {
								SynthMgr.HandleMidiEvent(evkind,
									TrkUtil.TrackChan(m_iTrackSave), iLoopAct, 127);
							} else {
								if (evkind == 0x9000) {
									HandleMidiEvent(-1, Environment.TickCount - PosMgr.MsecRecStarted(),
										0x9000, -1, inst);
								}
							}
						}

					} else {
						if (RecPlay.IsRecordingMoreThanVu() && !fKeyUp) {
							RecPlay.RecordInstEvent(m_trk, ievClass, iLoopAct);
						}
					}
				}
			}
		} // KeyEvent

		/// <summary>
		/// Reacts only to note-on and note-off events. fEchoActiveTrack starts true for events with
		/// device -1 and is cleared for MIDI notes (127 and below) when the active track's synth
		/// can echo. It is passed to InsertInstAtCurPos for note-ons while not playing. When it is
		/// false, MIDI notes are sent to the active track's synth at velocity 64.
		/// </summary>
		public void HandleMidiEvent(int idevidIn, int msecEvent, int evkind, int iChan, int iInst)
		{
			bool fEchoActiveTrack;

			if (evkind == 0x9000 || evkind == 0x8000) {
				fEchoActiveTrack = (idevidIn == -1);
				if (iInst <= 127 && SynthMgr.CanEchoToActiveTracksSynth()) {
					fEchoActiveTrack = false;
				}

				if (evkind == 0x9000) {
					if (!RecPlay.IsPlaying()) {
						InsertInstAtCurPos(msecEvent, iInst, fEchoActiveTrack);
					}
				}
				if (!fEchoActiveTrack) {
					if (iInst <= 127) {
						SynthMgr.CanEchoToActiveTracksSynth();
						SynthMgr.ActiveTrackEchoMidiEvent(evkind, iInst, 64);
					}
				}
			}
		} // HandleMidiEvent

		/// <summary>
		/// Inserts a rest of the current note value at the quantised position, as one undo step. If
		/// Quantize1 returns 480 and the note value is 240, the track must end at or after 720; a
		/// shorter duration is asserted and raised to that value. TestTicksDur1 with
		/// ExplicitEndOfRest then rewrites the end-of-rest marker, and all views are repainted
		/// without the background.
		/// </summary>
		public void InsertRest()
		{
			int ticks, ticksDur;

			ticks = m_pformRoll.Quantize1(m_ticksPos);
			int ticksPerMeasureT;
			int noteValue = m_pformRoll.GetNoteDuration();
			ticksPerMeasureT = TrkUtil.TrackTicksPerMeasure1(m_trk, ticks);
			LoopMgr.CaptureUndoLoop(m_iLoop, "Insert Rest");
			TrkUtil.InsertTicksAtPos1(m_trk, ticks, noteValue);
			ticksDur = TrkUtil.TrackDur1(m_trk);
			int ticksEndOfRest = ticks + noteValue;
			if (ticksEndOfRest > ticksDur) {
				ErrMgr.DebugAssertFalseUlc(1314);
				ticksDur = ticksEndOfRest;
			}
			TestTicksDur1(ticksDur, TESTTICKS_ExplicitEndOfRest);
			LoopMgr.InvalidateTrack(m_iTrackSave, false);
			m_pformRoll.InvalidateAllViews(false);
		} // InsertRest

		/// <summary>
		/// Dispatches a mouse press by region. Only presses between the selection bar's top and the
		/// frame's bottom count, and they make this view active. The splitter band starts a resize,
		/// and the name column plays a row (left) or opens the loop/track or row menu (right). The
		/// grid marks or deletes notes, and the strip above the grid starts a selection. A right
		/// press outside the name column can also delete with Shift or open the note-attribute
		/// menu.
		/// </summary>
		public void MouseDown(MouseEventArgs e)
		{
			MouseButtons mb = e.Button;
			MDI mdi = g.MDI;
			int xMouse = e.X;
			int yMouse = e.Y;
			m_pformRoll.ContextMenuStrip = null;
			m_fInsertedNoteWhileMouseDown = false;
			int inst, ievClass, irgInst, ticks;
			int iLoopAct = 0;

			if (yMouse >= m_yTopSel && yMouse <= m_rcFrame.Bottom) {
				if (!m_fActiveView) {
					m_pformRoll.SetActiveView(this);
				}
				m_fMouseUpDelNote = false;
				if (mb == MouseButtons.Left && yMouse > m_yTopSplitter && yMouse < m_yBottomSplitter) {
					m_pformRoll.SplitterDragStart(this, yMouse);
				} else {
					// Tick and row under the mouse. A point outside the rows gives row -1 and
					// instrument 0.
					ticks = TicksOfX(xMouse);
					irgInst = IrgInstOfY(yMouse);
					inst = 0;
					if (irgInst >= 0) {
						inst = m_rgInst[irgInst].iInst;
					}
					ievClass = LoopMgr.ClassOfIInst(inst, ref iLoopAct);
					if (mb != MouseButtons.None) {
						m_xMouseDown = xMouse;
						m_yMouseDown = yMouse;
						m_fSelectingRight = false;
					}
					if (xMouse >= m_xLeftNames && xMouse < m_xLeftGrid) {
						// if mouse is over the name of a note or loop
						if (mb == MouseButtons.Left) {
							// play this note or loop
							if (irgInst >= 0 && irgInst < m_cInst) {
								FrameIrgInst(irgInst, false);
								PlayIrgInst(irgInst);
							}
						} else if (mb == MouseButtons.Right) {
							// A right click above the rows, where IrgInstOfY gives -1, opens the
							// menu for the whole loop or track.
							if (irgInst < 0) {
								// context menu for the loop or track
								bool fLoop = LoopMgr.IsLoop(m_iLoop);
								if (fLoop) {
									mdi.mnuRhythmContext_RenameLoop.Text = "Rename Loop...";
								} else {
									mdi.mnuRhythmContext_RenameLoop.Text = "Rename Track...";
								}
								mdi.mnuRhythmContext_EditWithLoopEditor.Visible = false;
								mdi.mnuRhythmContext_EditWithStaffEditor.Visible = true;
								mdi.mnuRhythmContext_EditWithStaffEditor.Enabled =
									!LoopMgr.LoopHasAnyChild(m_iLoop) ? true : false;
								mdi.mnuRhythmContext_AssignSoundToKey.Visible = false;
								mdi.mnuRhythmContext_MoveNotesToNewLoop.Visible = !fLoop ? true : false;
								mdi.mnuRhythmContext_RenameLoop.Visible = true;
								mdi.mnuRhythmContext_AddSounds.Visible = true;
								mdi.mnuRhythmContext_HideLoop.Visible = fLoop;
								mdi.mnuRhythmContext_DeleteLoop.Visible = fLoop;
								mdi.mnuRhythmContext_HideInst.Visible = false;
								mdi.mnuRhythmContext_ChangeOrDelAllOfThisNote.Visible = false;
								mdi.mnuRhythmContext_DelAllOfThisNote.Visible = false;
								mdi.mnuRhythmContext_EditThisSample.Visible = false;
								mdi.mnuRhythmContext_PlayLoopOnce.Visible = fLoop;
								mdi.mnuRhythmContext_PlayLoopRepeatedly.Visible = fLoop;
								string szT;
								if (m_iKindTrack == 0) {
									szT = "Add Sounds, change range of notes...";
								} else {
									szT = "Add Sounds...";
								}
								mdi.mnuRhythmContext_AddSounds.Text = szT;
								m_pformRoll.ContextMenuStrip = mdi.mnuRhythmContextBar;
								Point point = new Point(xMouse, yMouse);
								TrkRoll canvas = m_pformRoll;
								m_pformRoll.ContextMenuStrip.Show(canvas, point);
							} else if (irgInst < m_cInst) {
								// context menu for a midi note, sample, or loop
								for (int i = 0; i <= 14; i++) {
									// Items 0 to 14 are hidden except item 9; the items this row's
									// class needs are shown again below.
									if (i != 9) {
										mdi.mnuRhythmContextBar.Items[i].Visible = false;
									}
								}
								int iClass = LoopMgr.ClassOfIInst(m_rgInst[irgInst].iInst, ref iLoopAct);
								bool fIsLoop = iClass == 2;
								mdi.mnuRhythmContext_EditWithLoopEditor.Visible =
									(fIsLoop && !m_pformRoll.IsLoopVisible(iLoopAct)) ? true : false;
								mdi.mnuRhythmContext_EditWithStaffEditor.Visible = fIsLoop;
								mdi.mnuRhythmContext_EditWithStaffEditor.Enabled =
									(fIsLoop && !LoopMgr.LoopHasAnyChild(iLoopAct)) ? true : false;
								mdi.mnuRhythmContext_EditThisSample.Visible = (iClass == 1);
								mdi.mnuRhythmContext_AssignSoundToKey.Visible = true;
								if (m_iKindTrack != 0 || iClass != 0) {
									mdi.mnuRhythmContext_HideInst.Visible = true;
								}
								if (iClass == 0) {
									mdi.mnuRhythmContext_ChangeOrDelAllOfThisNote.Visible = true;
								} else {
									mdi.mnuRhythmContext_DelAllOfThisNote.Visible = true;
								}
								m_pformRoll.ContextMenuStrip = mdi.mnuRhythmContextBar;
								Point point = new Point(xMouse, yMouse);
								TrkRoll canvas = m_pformRoll;
								m_pformRoll.ContextMenuStrip.Show(canvas, point);
							}
						}
					} else {
						if (yMouse >= m_yTopGrid) {
							m_xDragPrev = xMouse;
							m_yDragPrev = yMouse;
							// A Shift-click in the grid deletes under its own undo step;
							// m_xDragPrev = -1 marks that no drag follows.
							if (AsBase.UiCtrl.IsShiftKeyPressed()) {
								MyCaptureUndo("Delete");
								InsertDeleteNote(irgInst, ticks, false, true);
								m_xDragPrev = -1;

							} else if (ievClass == 0) {
								if (TrkUtil.IsNoteIn1(m_trk, ticks, ticks, inst, null, false)) {
									m_fMouseUpDelNote = true;
								}

							} else if (ievClass == 1) {
								if (RegUtilAs.TestRegBit(71)) {
									if (TrkUtil.IsInstIn(m_trk, m_iLoop, ticks, ticks, inst, false)) {
										m_fMouseUpDelNote = true;
									}
								}
							}

						} else {
							// A press above the grid starts a new selection from the mouse x.
							SelectionClear();
							SelectionExtend(mb, xMouse);
						}
						// right mouse button
						if (mb == MouseButtons.Right) {
							// While the samples dialog is shown, right clicks in the grid only
							// beep.
							if (DlgSamples.DlgSamplesVisible() != null) {
								PageMgr.ErrSound();
							} else if (AsBase.UiCtrl.IsShiftKeyPressed()) {
								LoopMgr.CaptureUndoLoop(m_iLoop, "Delete");
								InsertDeleteNote(irgInst, ticks, false, true);
							} else if (NoteAttrMenuBuild(xMouse, yMouse)) {
								// build context menu for the note attributes
								if (MDI.NonMdiChildVisible()) {
									MDI.InModalDialog = true;
								}
								m_pformRoll.ContextMenuStrip = mdi.mnuNoteAttrBar;
								Point point = new Point(xMouse, yMouse);
								TrkRoll canvas = m_pformRoll;
								m_pformRoll.ContextMenuStrip.Show(canvas, point);
								// After the attribute menu opens, the drag state is reset so that
								// no drag follows this press.
								m_xDragPrev = -1;
								m_evNoteOnDrag = null;
							}
						}
					}
				}
			}
		} // MouseDown

		public void GetSynthBankProg(out int iSynth, out int iBankProg)
		{
			iSynth = m_iSynth;
			iBankProg = m_iBankProg;
		} // GetSynthBankProg

		/// <summary>
		/// Applies a synth or bank/program change for track iTrack; other tracks are ignored. For
		/// kind 1 views, the stored names of class 0 rows are blanked and the frame and background
		/// are repainted.
		/// </summary>
		public void SetSynthBankProg(int iTrack, int iSynth, int iBankProg)
		{
			int i;
			int iLoopAct = 0;

			if (m_iTrackSave == iTrack) {
				m_iSynth = iSynth;
				m_iBankProg = iBankProg;
				if (m_iKindTrack == 1) {
					i = 0;
					if (0 < m_cInst) {
						do
						{
							if (LoopMgr.ClassOfIInst(m_rgInst[i].iInst, ref iLoopAct)
								== 0) {
								m_rgInst[i].strName = "";
							}
							i = i + 1;
						} while (i < m_cInst);
					}
					if (m_pformRoll.Visible) {
						m_pformRoll.Invalidate(m_rcFrame, false);
					}
					if (m_pformRoll.Visible) {
						m_pformRoll.InvalidateBackground();
					}
				}
			}
		} // SetSynthBankProg

		public void SetZoom(int widthGrid)
		{
			m_widthSquare = widthGrid;
			m_heightSquare = widthGrid;
		} // SetZoom

		/// <summary>
		/// Height the view needs: the visible rows (or 6 pixels when none are shown), plus the
		/// position scroll bar, 34 scaled pixels and the leftover split pixels. Example: 10 rows of
		/// 12 pixels, a 16-pixel bar and an unscaled 34 give 170 plus m_cPixelsSplitExtra.
		/// </summary>
		public int GetHeight()
		{
			int extentHeight = m_cInstShow * m_heightSquare;
			if (extentHeight <= 0) {
				extentHeight = 6;
			}
			return m_pformRoll.PosScrollView.Height + MDI.ScaleY(34) +
				m_cPixelsSplitExtra + extentHeight;
		} // GetHeight

		/// <summary>
		/// True when this view shows iLoop, or when any view of its loop rows (instrument 256 and
		/// up) does, checked recursively. Each nested loop needs a view in the form; a missing one
		/// is asserted and that branch is skipped.
		/// </summary>
		public bool HasChild(int iLoop)
		{
			if (m_iLoop == iLoop) {
				return true;
			}
			int i = 0;
			if (0 < m_cInst) {
				do
				{
					int inst = m_rgInst[i].iInst;
					if (inst >= 256) {
						ViewRoll viewT = m_pformRoll.ViewOfILoop(inst - 256);
						if (viewT == null) {
							ErrMgr.DebugAssertFalseUlc(1315);
						} else {
							if (viewT.HasChild(iLoop)) {
								return true;
							}
						}
					}
					i = i + 1;
				} while (i < m_cInst);
			}
			return false;
		} // HasChild

		/// <summary>
		/// Sets the MIDI note range of a kind 0 view; other kinds are ignored. The MIDI rows after
		/// the non-MIDI rows are refilled from the highest note down: iNote1 36 with 24 notes fills
		/// them with 59, 58 and so on down to 36. A changed shown count triggers a form layout. Any
		/// change is written to settings RV1 to RV4 and marks the sequence as modified.
		/// </summary>
		public void SetNoteRange(int iNote1, int cMidiNotes,
			int cInstShow)
		{
			int i;
			int irg;
			bool fInvalidate;
			int inst;
			bool fExpandNoteRange;

			if (m_iKindTrack == 0) {
				fExpandNoteRange = (cInstShow == m_cInstShow ? false : true);
				fInvalidate = fExpandNoteRange;

				if (cMidiNotes < 0) {
					ErrMgr.DebugAssertFalseUlc(1289);
					cMidiNotes = 0;
				} else if (cMidiNotes > 0) {
					// The start is clamped to 0..127 and the count to the notes left up to 127:
					// iNote1 120 with 20 notes becomes 8 notes, 120..127.
					if (iNote1 < 0) {
						iNote1 = 0;
					} else if (iNote1 > 127) {
						iNote1 = 127;
					}
					if (iNote1 + cMidiNotes > 128) {
						cMidiNotes = 128 - iNote1;
					}
				}
				irg = CNonMidiNotes();
				// Array.Resize keeps the leading non-MIDI rows in place; only the MIDI tail is
				// added or dropped.
				if (cMidiNotes + irg != m_cInst) {
					m_cInst = cMidiNotes + irg;
					m_cMidiNotes = cMidiNotes;
					if (cMidiNotes + irg <= 0) {
						m_rgInst = null;
					} else {
						Array.Resize<ViewInstInfo>(ref m_rgInst, cMidiNotes + irg);
					}
				}

				m_cInstShow = cInstShow;
				EnsureInstPropsInRange();
				inst = cMidiNotes + iNote1 - 1;
				i = irg;
				if (irg < m_cInst) {
					do
					{
						// Only rows whose note changes lose their stored name and force a repaint.
						if (m_rgInst[i].iInst != inst) {
							m_rgInst[i].iInst = inst;
							m_rgInst[i].strName = "";
							fInvalidate = true;
						}
						inst = inst - 1;
						i = i + 1;
					} while (i < m_cInst);
				}
				if (fExpandNoteRange) {
					m_pformRoll.Layout();
				}
				if (fInvalidate) {
					int cVisibleInstT = m_cInstShow;
					// Stored as the number of rows below the view, the same form that InitView
					// reads back.
					int cGmInstOffscreenT = m_cInst - cVisibleInstT - m_iVScrollView;
					if (cVisibleInstT > 0) {
						RegUtilAs.SetRegSettingLong(TrkRoll.SZ_RV1, cInstShow);
					}
					RegUtilAs.SetRegSettingLong(TrkRoll.SZ_RV2, cGmInstOffscreenT);
					RegUtilAs.SetRegSettingLong(TrkRoll.SZ_RV3, iNote1);
					RegUtilAs.SetRegSettingLong(TrkRoll.SZ_RV4, cMidiNotes);
					SeqMgr.SetSeqModified();
				}
			}
		} // SetNoteRange

		/// <summary>
		/// Selects each list item whose item data equals the index ClassOfIInst reports for some
		/// row of class iClass, and deselects the rest.
		/// </summary>
		public void SetInstCheckboxes(ListBox ProgList, int iClass)
		{
			int cItems;
			int iItem;
			int inst;
			int i;
			bool fSelected;
			int iLoopAct = 0;

			i = 0;
			cItems = ProgList.Items.Count;
			if (0 < cItems) {
				do
				{
					fSelected = false;
					inst = AsBase.UiCtrl.ItemDataOfIndex(ProgList, i);
					iItem = 0;
					if (0 < m_cInst) {
						do
						{
							if (LoopMgr.ClassOfIInst(m_rgInst[iItem].iInst, ref iLoopAct) == iClass &&
								iLoopAct == inst) {
								fSelected = true;
								break;
							}
							iItem = iItem + 1;

						} while (iItem < m_cInst);
					}
					AsBase.UiCtrl.SetItemSelected(ProgList, i, fSelected);
					i = i + 1;
				} while (i < ProgList.Items.Count);
			}
		} // SetInstCheckboxes

		/// <summary>
		/// Lays out the view inside the given rectangle and derives every boundary that drawing and
		/// hit-testing use. The grid starts 19 scaled pixels below the top. The rows shown are the
		/// height, minus 34 scaled pixels and the scroll bar, divided by the square height, and the
		/// leftover pixels go to m_cPixelsSplitExtra. Example: height 200, a 16-pixel bar, unscaled
		/// pixels and 12-pixel squares give 150 / 12 = 12 rows and 6 spare pixels. The shown count
		/// is then capped at the row total.
		/// </summary>
		public void SetExtent(int x1, int y1, int width, int height)
		{
			int yBottomGrid;
			int yTopGrid;
			int yTopSplitter;
			int yBottomSplitter;
			int yTop;
			int xLeftGrid;
			int xRightGrid;
			int cInstShow;
			int cInstTot;
			int ilocal, cinstshow;
			Rectangle rcSelectionBar, rcGrid;
			bool fScrollMax;

			Rectangle rcFrame = new Rectangle(x1, y1, width, height);
			m_rcFrame = rcFrame;
			// A right edge of 0 means this is the first layout, so the position is synced at the
			// end.
			fScrollMax = (m_xRightGrid == 0 ? true : false);
			yTop = y1;
			m_yTopSel = yTop + 2;
			m_yTopGrid = MDI.ScaleY(19) + yTop;
			if (m_yTopGrid > m_rcFrame.Bottom) {
				m_yTopGrid = m_rcFrame.Bottom;
			}
			cInstShow = (m_rcFrame.Height - MDI.ScaleY(34) -
				m_pformRoll.PosScrollView.Height) / m_heightSquare;
			m_cInstShow = cInstShow;
			if (cInstShow < 0) {
				m_cInstShow = 0;
			}
			// GetHeight includes the old extra pixels, so adding them back leaves only the height
			// minus the row-derived height.
			m_cPixelsSplitExtra = height - GetHeight() + m_cPixelsSplitExtra;
			if (m_cInstShow < 0) {
				m_cInstShow = 0;
			}
			cInstTot = m_cInst;
			if (m_cInstShow > cInstTot) {
				m_cInstShow = cInstTot;
			}
			if (m_iKindTrack != 1) {
				cinstshow = m_cInstShow;
				if (cinstshow > 0) {
					RegUtilAs.SetRegSettingLong(TrkRoll.SZ_RV1, cinstshow);
				}
			}
			ilocal = m_cInstShow;
			// With no rows, the grid is kept 2 pixels tall.
			yBottomGrid = m_yTopGrid + m_heightSquare * ilocal;
			m_yBottomGrid = yBottomGrid;
			if (ilocal == 0) {
				m_yBottomGrid = yBottomGrid + 2;
			}
			if (m_yBottomGrid > m_rcFrame.Bottom) {
				m_yBottomGrid = m_rcFrame.Bottom;
			}
			yBottomSplitter = m_rcFrame.Bottom;
			m_yBottomSplitter = yBottomSplitter;
			// The bottom 6 pixels of the frame are the splitter band that MouseDown tests.
			yTopSplitter = yBottomSplitter - 6;
			m_yTopSplitter = yTopSplitter;
			if (yTopSplitter < m_rcFrame.Top) {
				m_yTopSplitter = m_rcFrame.Top;
			}
			m_xLeftNames = x1 + 2;
			m_xLeftGrid = MDI.ScaleX(100) + x1;
			int xRightGridTemp = m_rcFrame.Right - MDI.ScaleX(20);
			xLeftGrid = m_xLeftGrid;
			// The right edge is pulled left so the grid holds whole columns. Left 100, tentative
			// right 437 and 12-pixel squares give 337 % 12 = 1, so the grid ends at 436.
			xRightGrid = xRightGridTemp - ((xRightGridTemp - xLeftGrid) % m_widthSquare);
			m_xRightGrid = xRightGrid;
			// The selection bar spans the grid's width, from 2 pixels below the top to the pixel
			// row above the grid.
			rcSelectionBar = new Rectangle(xLeftGrid, 2 + yTop, xRightGrid - xLeftGrid + 2, -1 - (2 + yTop) + m_yTopGrid);
			m_rcSelectionBar = rcSelectionBar;
			yTopGrid = m_yTopGrid;
			xLeftGrid = m_xLeftGrid;
			rcGrid = new Rectangle(xLeftGrid, yTopGrid, 1 - xLeftGrid + m_xRightGrid, 1 - yTopGrid + m_yBottomGrid);
			m_rcGrid = rcGrid;

			SetScroll();
			if (m_fActiveView) {
				UpdateVScrollView();
			}
			if (fScrollMax) {
				UpdatePos(m_ticksPos, false);
			}
			m_fUpdateAutom = true;
		} // SetExtent

		/// <summary>
		/// Grows or shrinks the view within limits and returns the amount applied. Shrinking is
		/// capped at the pixels of the shown rows, and growing at the pixels of the rows not shown.
		/// Example: 5 of 8 rows shown at 12 pixels turn a request of -100 into -60, and +100 into
		/// 36.
		/// </summary>
		public int SplitterAdd(int cPixelsRequested)
		{
			int cPixelsSplit;
			int cInstShow = m_cInstShow;
			int heightSquare = m_heightSquare;
			int cPixelsMaxShrink = cInstShow * heightSquare;
			if (cPixelsRequested < 0) {
				cPixelsSplit = -cPixelsMaxShrink;
				if (cPixelsSplit < cPixelsRequested) {
					cPixelsSplit = cPixelsRequested;
				}
			} else {
				int cPixelsMaxExpand = m_cInst * heightSquare - cPixelsMaxShrink;
				cPixelsSplit = cPixelsMaxExpand;
				if (cPixelsSplit > cPixelsRequested) {
					cPixelsSplit = cPixelsRequested;
				}
			}
			m_cPixelsSplitExtra = m_cPixelsSplitExtra + cPixelsSplit;
			return cPixelsSplit;
		} // SplitterAdd

		/// <summary>
		/// Adds (fAdd true) or removes the row for iInst. It returns false when the row is already
		/// present or already absent. A new row is placed after the last row whose class is not
		/// lower than its own, shifting lower-class rows down; a class 2 row added to rows of
		/// classes 2, 1, 0 lands before the class 1 row. The shown count grows only when every row
		/// was already shown.
		/// </summary>
		public bool AddInst(int iInst, bool fAdd)
		{
			int iLoopAct = 0;
			int iclass;
			int iNew;
			int i;
			bool fFound;
			int cinstnew;

			fFound = false;
			i = 0;
			if (0 < m_cInst) {
				do
				{
					if (m_rgInst[i].iInst == iInst) {
						fFound = true;
						break;
					}
					i = i + 1;

				} while (i < m_cInst);
			}
			if (fFound == fAdd) {
				return false; // nothing to do
			}
			if (fAdd) {
				iclass = LoopMgr.ClassOfIInst(iInst, ref iLoopAct);
				cinstnew = m_cInst + 1;
				m_cInst = cinstnew;
				int cInstShowT;
				cInstShowT = m_cInstShow + 1;
				if (cinstnew == cInstShowT) {
					m_cInstShow = cInstShowT;
				}
				Array.Resize<ViewInstInfo>(ref m_rgInst, cinstnew);
				iNew = m_cInst - 1 - 1;
				if (iNew >= 0) {
					while (LoopMgr.ClassOfIInst(m_rgInst[iNew].iInst, ref iLoopAct) < iclass) {
						m_rgInst[iNew + 1] = m_rgInst[iNew];
						iNew = iNew - 1;
						if (iNew < 0) {
							break;
						}
					}
				}
				iNew = iNew + 1;
				m_rgInst[iNew].iInst = iInst;
				m_rgInst[iNew].strName = "";
				if (iclass == 0) {
					m_cMidiNotes = m_cMidiNotes + 1;
				}
			} else {
				HideIrgInst(i);
			}
			return true;
		} // AddInst

		// called when the window node gets or loses focus
		public void FocusChange(bool fGettingFocus)
		{
			// Each call must change the focus state; a repeated state is asserted.
			bool fSame = (fGettingFocus == m_fActiveView ? true : false);
			ErrMgr.DebugAssertUlc(1286, fSame == false);
			m_fActiveView = fGettingFocus;
			// Gaining focus pushes this view's synth settings to the form, sets up the shared
			// scroll bars for this view and rechecks the duration.
			if (fGettingFocus) {
				m_pformRoll.SetSynthBankProg(m_iTrackSave, m_iSynth, m_iBankProg);
				MySetScrollChange();
				m_fActiveView = true;
				if (m_iTrackSave >= 0) {
					TestTicksDur1(-1, TESTTICKS_OkToModifyTrack);
				} else {
					ErrMgr.DebugAssertFalseUlc(1287);
				}
				SetScroll();
				UpdateVScrollView();
				LocateScrollBar();
				m_pformRoll.SetEditFocus();
				m_pformRoll.MyUpdateTimeSig(m_trk, m_ticksPos);
			}
			m_fUpdateAutom = true;
		} // FocusChange

		/// <summary>
		/// Runs the Edit command named by the menu item's Tag. Commands outside the first mask list
		/// capture undo first, named after the item text. End-of-rest fixes are held off during the
		/// command and done once afterwards by TestTicksDur1, except for the commands in the second
		/// mask list. Paste flags start from the default, add 2048 when the clipboard came from
		/// this track, and clear bit 4 in loops.
		/// </summary>
		public void DispatchEdit(ToolStripItem mi)
		{
			int i;
			long flbit;
			Sel sel;

			EnsureSelEndAfterStart();
			int midIndex = (int)mi.Tag;
			flbit = MDI.MpIndexToMask(midIndex);
			if (((MDI.EDMASK_SelectAll | MDI.EDMASK_ChangeNotes | MDI.EDMASK_Copy |
				MDI.EDMASK_InsertMidiEvent | MDI.EDMASK_Undo | MDI.EDMASK_Redo | MDI.EDMASK_CopyToRiff |
				MDI.EDMASK_AllTracksCopy | MDI.EDMASK_AllTracksPaste |
				MDI.EDMASK_AllTracksDelSel | MDI.EDMASK_AllTracksInsRests) &
				flbit) == 0) {
				string strUndoTip = mi.Text;
				LoopMgr.CaptureUndoLoop(m_iLoop, strUndoTip);
			}
			m_fDelaySetEndOfRest = true;
			i = TrkUtil.MERGETRACK_DEFAULT_Paste;
			if (m_iTrackSave == ClipUtl.ITrackLastCopy()) {
				i = i | 2048;
			}
			if (LoopMgr.IsLoop(m_iLoop)) {
				i = i & ~4;
			}
			int ticksSelEnd = m_ticksSelEnd;
			if (ticksSelEnd == -1 || ticksSelEnd == m_ticksSelStart) {
				// if the end of the selection is not set
				// or the start and end of the selection are the same
				// force the start of the selection onto a beat
				// when the user chooses paste
				m_ticksSelStart = m_pformRoll.Quantize1(m_ticksSelStart);
			}
			switch (midIndex) {
				case 0:
					Undo.UndoDispatch();
					break;
				case 1:
					Undo.RedoDispatch();
					break;
				case 2:
					// A cut copies first. EditCopy returns true on every path, so the delete
					// always follows.
					if (!(EditCopy())) {
						break;
					}
					EditDelete(true);
					break;
				case 3:
					EditCopy();
					break;
				case 5:
					EditPaste(i);
					break;
				case 6:
					EditPaste(i | 128);
					break;
				case 7:
					// Keeps only the same-track bit from the default flags and adds 256.
					EditPaste(i & 2048 | 256);
					break;
				case 8:
					EditDelete(true);
					break;
				case 10:
					EditDelete(false);
					break;
				case 13:
					// Select All spans from 0 to the track's duration and turns off the selection
					// hint.
					m_ticksSelStart = 0;
					m_ticksSelEnd = TrkUtil.TrackDur1(m_trk);
					s_fNoSelectionHintNeeded = true;
					InvalidateSel();
					break;
				case 15:
					TrkUtil.CopyAllTracks1(m_iTrackSave, m_ticksSelStart, m_ticksSelEnd);
					break;
				case 16:
					TrkUtil.PasteAllTracks1(m_pformRoll, m_iTrackSave, m_ticksSelStart, m_ticksSelEnd);
					break;
				case 17:
					sel = new Sel();
					sel.SetTicks(m_ticksSelStart, m_ticksSelEnd);
					TrkUtil.EditTrackInsDelTimeMenu(6, sel);
					break;
				case 18:
					sel = new Sel();
					sel.SetTicks(m_ticksSelStart, m_ticksSelEnd);
					TrkUtil.EditTrackInsDelTimeMenu(7, sel);
					break;
				case 21:
					new DlgEvNew().ShowDlg(m_trk, m_ticksSelStart);
					break;
				case 23:
					ShowDlgChangeNotes(35);
					// needed for the icon
					LoopMgr.InvalidateTrack(m_iTrackSave, true);
					break;
				case 24:
					m_fDelaySetEndOfRest = false;
					g.Core.EditStartEndTimes(m_ticksSelStart, m_ticksSelEnd, false);
					break;
				case 28:
					EditReplaceWithLoop();
					break;
				case 29:
					LoopMgr.InvalidateTrack(m_iTrackSave, false);
					RiffMgr.Insert(m_trk, m_ticksSelStart, m_ticksSelEnd, m_pformRoll);
					break;
				case 30:
					RiffMgr.CopyToRiff(m_trk, m_ticksSelStart, m_ticksSelEnd);
					break;
				default:
					ErrMgr.DebugAssertFalseUlc(1296);
					break;
			}
			m_fDelaySetEndOfRest = false;
			if (m_fActiveView) {
				if (((MDI.EDMASK_SelectAll | MDI.EDMASK_Copy | MDI.EDMASK_InsertMidiEvent |
					MDI.EDMASK_CopyToRiff | MDI.EDMASK_AllTracksInsRests | MDI.EDMASK_AllTracksDelSel |
					MDI.EDMASK_ReplaceWithLoop) & flbit) == 0) {
					TestTicksDur1(-1, TESTTICKS_OkToModifyTrack);
				}

				if (m_pformRoll.Visible) {
					m_pformRoll.Invalidate(m_rcFrame, false);
				}
				m_pformRoll.SetEditFocus();
			}
		} // DispatchEdit

		/// <summary>
		/// Called when tracks are renumbered. Flags 3 with equal indices means the local track
		/// object changed, so m_trk is fetched again. Otherwise this view's duration is rechecked
		/// unless flags is 1, and TrkUtil maps m_iTrackSave to the new numbering.
		/// </summary>
		public void NotifyTrackIndexChange(int flags, int iTrackSave, int iTrackNew)
		{
			if (iTrackSave == iTrackNew && flags == 3) { // update the local track
				m_trk = LoopMgr.TrackOfLoop(m_iLoop);
			} else {
				if (m_iTrackSave == iTrackSave) {
					if (flags != 1) { // not delete, everything else move or copy from
						// or insert or other update
						TestTicksDur1(-1, TESTTICKS_OkToModifyTrack);
					}
				}
				TrkUtil.TrackIndexUpdate(flags, iTrackSave, iTrackNew, ref m_iTrackSave);
			}
		} // NotifyTrackIndexChange

		/// <summary>
		/// Follows a loop renumbering. When the view's own loop moves, m_iLoop is updated, or m_trk
		/// is fetched again when the index is unchanged; if its own loop goes to -1, the method
		/// returns at once. Loop rows for iLoopOld are renumbered to iLoopNew + 256, or removed
		/// when iLoopNew is negative.
		/// </summary>
		public void LoopIndexChange(int iLoopOld, int iLoopNew)
		{
			int i;
			int inst;
			int iLoopAct = 0;

			int iLoop = m_iLoop;
			if (iLoopOld == iLoop) {
				if (iLoopNew == -1) {
					return;
				}
				if (iLoopOld == iLoopNew) {
					m_trk = LoopMgr.TrackOfLoop(iLoop);
				} else {
					m_iLoop = iLoopNew;
				}
			}
			i = 0;
			if (0 < m_cInst) {
				do
				{
					if (LoopMgr.ClassOfIInst(m_rgInst[i].iInst, ref iLoopAct) == 2) {
						if (iLoopAct == iLoopOld) {
							if (iLoopNew < 0) {
								HideIrgInst(i);
								// HideIrgInst shifts later rows down, so the index steps back to
								// revisit this slot.
								i = i - 1;
							} else {
								inst = iLoopNew + 256;
								m_rgInst[i].iInst = inst;
							}
						}
					}
					i = i + 1;
				} while (i < m_cInst);
			}
		} // LoopIndexChange

		/// <summary>
		/// Transposes the selected span across notes 0 to 127; returns false when there is no
		/// selection.
		/// </summary>
		public bool TransposeSelection(int iNoteTranspose, int flags)
		{
			int ticksSelEnd = m_ticksSelEnd;
			if (ticksSelEnd != -1) {
				TrkUtil.TransposeTrackTieBreakEvents(m_trk, iNoteTranspose,
					m_ticksSelStart, ticksSelEnd, 0,
					127, flags, false);
				return true;
			} else {
				return false;
			}
		} // TransposeSelection

		/// <summary>
		/// Removes the rows for deleted sample iSampleOld and renumbers rows of later samples down
		/// by one, so each still names the same sample: with sample 3 deleted, the row for sample 5
		/// becomes sample 4.
		/// </summary>
		public void SampleDeleted(int iSampleOld)
		{
			int cInst;
			int i;
			int index = 0;
			int inst;

			cInst = m_cInst;
			i = 0;
			if (0 < cInst) {
				do
				{
					inst = m_rgInst[i].iInst;
					if (LoopMgr.ClassOfIInst(inst, ref index) == 1) {
						if (index >= iSampleOld) {
							if (index == iSampleOld) {
								HideIrgInst(i);
								i = i - 1;
							} else {
								m_rgInst[i].iInst = inst - 1;
							}
						}
					}
					i = i + 1;

				} while (i < m_cInst);
			}
		} // SampleDeleted

		public void AddRestsIfNecessaryTicks(int ticks)
		{
			TestTicksDur1(ticks, TESTTICKS_ExplicitEndOfRest);
		} // AddRestsIfNecessaryTicks

		public void MyCaptureUndo(string strUndoTip)
		{
			LoopMgr.CaptureUndoLoop(m_iLoop, strUndoTip);
		} // MyCaptureUndo

		/// <summary>
		/// Scroll bar callback. For kinds other than 1, the position is stored as the number of
		/// rows below the view: 20 rows, position 5 and 8 shown store 7.
		/// </summary>
		public void HandleVScrollView(int iValue)
		{
			m_iVScrollView = iValue;
			if (m_iKindTrack != 1) {
				int iTrackGmOfs = m_cInst - iValue - m_cInstShow;
				RegUtilAs.SetRegSettingLong(TrkRoll.SZ_RV2, iTrackGmOfs);
			}
			m_pformRoll.InvalidateAllViews(true);
		} // HandleVScrollView

		/// <summary>
		/// Counts the rows before the first class 0 row. With AddInst's ordering, this is the
		/// number of non-MIDI rows and also the index of the first MIDI row.
		/// </summary>
		public int CNonMidiNotes()
		{
			int irg = 0;
			int iLoop = 0;
			ViewInstInfo[] rgInst;

			int cInst = m_cInst;
			if (cInst > 0) {
				rgInst = m_rgInst;
				while (LoopMgr.ClassOfIInst(rgInst[irg].iInst, ref iLoop) != 0) {
					irg = irg + 1;
					if (irg >= cInst) {
						break;
					}
				}
			}
			return irg;
		} // CNonMidiNotes

		/// <summary>
		/// Deletes the selected span (and its time when fDeleteTime is set), then re-renders the
		/// loops into the loop's saved track.
		/// </summary>
		void EditDelete(bool fDeleteTime)
		{
			if (m_ticksSelEnd != -1) {
				Sel sel = new Sel();
				sel.SetTicks(m_ticksSelStart, m_ticksSelEnd);
				TrkUtil.TrkDelSel1(m_trk, sel, fDeleteTime, m_pformRoll, null, 0, 127, true);
				int iLoop = m_iLoop;
				if (iLoop >= 0) {
					LoopMgr.LoopsRenderToTrack(LoopMgr.ITrackSaveOfLoop(iLoop));
				}
			}
		} // EditDelete

		/// <summary>
		/// Index of the last visible row, capped at the last row: scroll 5 with 12 shown and 14
		/// rows gives 16, capped to 13.
		/// </summary>
		int UbRgInstShow()
		{
			int irgLast = m_cInstShow + m_iVScrollView - 1;
			int cInst = m_cInst;
			if (irgLast >= cInst) {
				irgLast = cInst - 1;
			}
			return irgLast;
		} // UbRgInstShow

		void InvalidateAllViews(bool fRedrawBackground)
		{
			m_pformRoll.InvalidateAllViews(fRedrawBackground);
		} // InvalidateAllViews

		void InvalidateFrame()
		{
			if (m_pformRoll.Visible) {
				m_pformRoll.Invalidate(m_rcFrame, false);
			}
		} // InvalidateFrame

		void InvalidateGrid()
		{
			if (m_pformRoll.Visible) {
				m_pformRoll.Invalidate(m_rcGrid, false);
			}
		} // InvalidateGrid

		void InvalidateSel()
		{
			m_pformRoll.Invalidate(m_rcSelectionBar, false);
		} // InvalidateSel

		/// <summary>
		/// Top y of a row in the scrolled view: row 7 with scroll 3, 12-pixel squares and grid top
		/// 40 is at 88.
		/// </summary>
		int YofIrgInst(int irgInst)
		{
			return (irgInst - m_iVScrollView) * m_heightSquare + m_yTopGrid;
		} // YofIrgInst

		/// <summary>
		/// Shows the row scroll bar only for the active view, and only when not all rows fit. Its
		/// maximum is the number of hidden rows. A position outside 0..maximum-1 is recentred, and
		/// all views repaint when the bar changes. The bar is then placed right of the grid, or
		/// hidden.
		/// </summary>
		void UpdateVScrollView()
		{
			bool fShow;

			if (m_fActiveView && m_cInstShow < m_cInst) {
				fShow = true;
			} else {
				fShow = false;
			}
			if (fShow) {
				int iMax = m_cInst - m_cInstShow;
				if (m_pformRoll.VScrollView.Value != m_iVScrollView || m_pformRoll.VScrollView.Maximum != iMax) {
					m_pformRoll.VScrollView.Maximum = iMax;
					if (m_cInstShow > 0) {
						m_pformRoll.VScrollView.LargeChange = 1;
					}
					int iPos = m_iVScrollView;
					if (iPos < 0 || iPos >= iMax) {
						m_iVScrollView = iMax / 2;
					}
					AsBase.UiCtrl.SetCtrlValue(m_pformRoll.VScrollView, m_iVScrollView);
					m_pformRoll.InvalidateAllViews(true);
				}
			}
			int yTopGrid = m_yTopGrid;
			m_pformRoll.ShowVScrollView(fShow, m_xRightGrid + 3, yTopGrid, m_yBottomGrid - yTopGrid);
		} // UpdateVScrollView

		void SetEditFocus()
		{
			m_pformRoll.SetEditFocus();
		} // SetEditFocus

		/// <summary>
		/// Restores the row list from the loop's view-info string, in the format SaveView writes.
		/// It returns false, leaving InitView to build defaults, when the string is empty, older
		/// than version 1, saved for another track kind, too short, or lists no rows. Rows are read
		/// two characters at a time from offset 5, and entries that no longer resolve are dropped.
		/// </summary>
		bool LoadView()
		{
			int iLoopAct = 0;
			int cSkipped = 0;
			bool fSeparator = false;

			string strViewInfo = LoopMgr.GetLoopViewInfo(m_iLoop);
			if (!String.IsNullOrEmpty(strViewInfo)) {
				int coordFileVersion = AsBase.StrUtl.IffIn(strViewInfo, 0);
				int iKindTrack = AsBase.StrUtl.IffIn(strViewInfo, 2);
				if (coordFileVersion >= 1 && iKindTrack == m_iKindTrack) {
					int cInstT = AsBase.StrUtl.I3fffIn(strViewInfo, 3);
					if (cInstT == 0x3fff) {
						cInstT = -1;
					}
					m_cInst = cInstT + 1;
					int cbTot = strViewInfo.Length;
					int cInst = m_cInst;
					m_cInstShow = cInst;
					if (cInst > 0 && cbTot < cInst * 2 + 5) {
						ErrMgr.DebugAssertFalseUlc(1316);
						m_cInst = 0;
						m_cInstShow = 0;
						return false;
					}
					m_cMidiNotes = 0;
					if (cInst <= 0) {
						m_rgInst = null;
					} else {
						Array.Resize<ViewInstInfo>(ref m_rgInst, cInst);
						int iNew = 0;
						int iRead = 0;
						int ich = 5;
						if (0 < m_cInst) {
							do
							{
								int inst = AsBase.StrUtl.I3fffIn(strViewInfo, ich);
								ich = ich + 2;
								bool fStored = false;
								// 512 marks a separator row. It is not stored; instead, the
								// track's rows at 512 and up are added after reading.
								if (inst == 512) {
									fSeparator = true;
								} else {
									bool fValid = true;
									int iClass = LoopMgr.ClassOfIInst(inst, ref iLoopAct);
									if (iClass == 2) {
										// Loop rows are mapped through ILoopLoad. A result of 255
										// means it returned -1, so the row is dropped.
										inst = LoopMgr.ILoopLoad(m_iLoop, iLoopAct) + 256;
										if (inst == 255) {
											fValid = false;
										}
									} else if (iClass == 0) {
										m_cMidiNotes = m_cMidiNotes + 1;
									} else if (iClass == 1 && iLoopAct >= SampleMgr.SampleCount()) {
										fValid = false;
									}
									if (fValid && inst != -1) {
										m_rgInst[iNew].iInst = inst;
										m_rgInst[iNew].strName = "";
										iNew = iNew + 1;
										fStored = true;
									}
								}
								if (!fStored) {
									cSkipped = cSkipped + 1;
								}
								iRead = iRead + 1;
							} while (iRead < m_cInst);
							// Skipped entries shrink the array, so m_cInst matches the rows kept.
							if (cSkipped > 0) {
								int cInstNew = m_cInst - cSkipped;
								m_cInst = cInstNew;
								Array.Resize<ViewInstInfo>(ref m_rgInst, cInstNew);
							}
							if (fSeparator) {
								AddInstForAllNotesInTrack(ADDINST_RIFFS);
							}
						}
						string strOtherTracks = null;
						// Version 2 strings also carry rows shown, scroll position and the other
						// visible tracks; those views are added after the rows are settled.
						if (coordFileVersion >= 2 && ich + 8 <= cbTot) {
							m_cInstShow = AsBase.StrUtl.I3fffIn(strViewInfo, ich);
							m_iVScrollView = AsBase.StrUtl.I3fffIn(strViewInfo, ich + 2);
							int cchOther = AsBase.StrUtl.I3fffIn(strViewInfo, ich + 6);
							strOtherTracks = AsBase.StrUtl.Mid(strViewInfo, ich + 8, cchOther);
						}
						// At least one MIDI row is shown beyond the non-MIDI rows.
						int cInstShowMin = CNonMidiNotes() + 1;
						if (m_cInstShow < cInstShowMin) {
							m_cInstShow = cInstShowMin;
						}
						EnsureInstPropsInRange();
						if (strOtherTracks != null) {
							m_pformRoll.AddViewsForOtherVisibleTracks(strOtherTracks);
						}
						return true;
					}
				}
			}
			return false;
		} // LoadView

		/// <summary>
		/// Scans every note of the loop, adds any missing rows, and returns whether a row was
		/// added. Non-MIDI instruments get rows, and in kind 1 views so do MIDI notes; with
		/// ADDINST_RIFFS only instruments from 512 up are added. Other kinds then set their MIDI
		/// range from the lowest to the highest note found, or from settings RV3/RV4 when there are
		/// none, widened upward to fill the shown rows. Example: notes 60..64, 2 non-MIDI rows and
		/// 12 shown give 12 &gt; 7, so the range becomes 60..69.
		/// </summary>
		bool AddInstForAllNotesInTrack(int flags)
		{
			int iInst = 0;
			int cRepeat = 0;
			int msecRepeat = 0;

			Profile.FuncEnter(101);
			bool fAdded = false;
			MidiEvent ev = null;
			int iNoteMax = -1;
			int iNoteMin = 128;
			int cInstShow = m_cInstShow;
			if (LoopMgr.EvNextLoopNote(ref ev, m_iLoop, ref iInst, ref cRepeat, ref msecRepeat)) {
				do
				{
					if (iInst >= 0) {
						if (iInst < 128) {
							if (iInst < iNoteMin) {
								iNoteMin = iInst;
							}
							if (iInst > iNoteMax) {
								iNoteMax = iInst;
							}
						}
						if (iInst >= 128 || m_iKindTrack == 1) {
							int irg = 0;
							int cInst = m_cInst;
							while (irg < cInst && m_rgInst[irg].iInst != iInst) {
								irg = irg + 1;
							}
							if (irg >= cInst) {
								if ((flags & ADDINST_RIFFS) == 0 || iInst >= 512) {
									AddInst(iInst, true);
									fAdded = true;
								}
							}
						}
					}
				} while (LoopMgr.EvNextLoopNote(ref ev, m_iLoop, ref iInst, ref cRepeat, ref msecRepeat));
			}
			if (m_iKindTrack != 1) {
				if (iNoteMax == -1) {
					iNoteMin = RegUtilAs.GetRegSettingLong(TrkRoll.SZ_RV3, 0);
					int cMidiNotes = RegUtilAs.GetRegSettingLong(TrkRoll.SZ_RV4, 128);
					iNoteMax = iNoteMin + cMidiNotes - 1;
				}
				int cNonMidi = CNonMidiNotes();
				// The shown rows cover every non-MIDI row plus at least one MIDI row.
				if (cInstShow < cNonMidi + 1) {
					cInstShow = cNonMidi + 1;
				}
				if (cInstShow > iNoteMax + (cNonMidi - iNoteMin) + 1) {
					iNoteMax = iNoteMin + (cInstShow - cNonMidi) - 1;
				}
				SetNoteRange(iNoteMin, iNoteMax - iNoteMin + 1, cInstShow);
			}
			EnsureInstPropsInRange();
			Profile.FuncExit(101);
			return fAdded;
		} // AddInstForAllNotesInTrack

		/// <summary>
		/// For the active view only, moves the form's shared Add Sound button and position scroll
		/// bar to just below this grid, and sizes the bar to the grid width. Positions that have
		/// not changed are not reassigned.
		/// </summary>
		void LocateScrollBar()
		{
			if (m_fActiveView) {
				int yScroll = m_yBottomGrid + 2;
				int yAddSound = yScroll - 2;
				if (m_pformRoll.CmdAddSound1.Top != yAddSound) {
					Point ptAddSound = new Point(m_xLeftNames + 2, yAddSound);
					m_pformRoll.CmdAddSound1.Location = ptAddSound;
				}
				int widthScroll = m_xRightGrid - m_xLeftGrid;
				if (widthScroll < 0) {
					widthScroll = 0;
				}
				if (m_pformRoll.PosScrollView.Top != yScroll || m_pformRoll.PosScrollView.Width != widthScroll) {
					Point ptScroll = new Point(m_pformRoll.PosScrollView.Left, yScroll);
					m_pformRoll.PosScrollView.Location = ptScroll;
					m_pformRoll.PosScrollView.Width = widthScroll;
				}
			}
		} // LocateScrollBar

		/// <summary>
		/// Removes row irgInst, shifting later rows up and shrinking the array. The shown count is
		/// capped at the new total, and an empty list becomes null. Out-of-range indices are
		/// asserted and ignored.
		/// </summary>
		void HideIrgInst(int irgInst)
		{
			if (irgInst >= 0 && irgInst < m_cInst) {
				if (m_rgInst[irgInst].iInst < 128) {
					m_cMidiNotes = m_cMidiNotes - 1;
				}
				int i = irgInst;
				if (irgInst < m_cInst - 1) {
					do
					{
						m_rgInst[i] = m_rgInst[i + 1];
						i = i + 1;
					} while (i < m_cInst - 1);
				}
				int cInstNew = m_cInst - 1;
				m_cInst = cInstNew;
				if (m_cInstShow > cInstNew) {
					m_cInstShow = cInstNew;
				}
				if (cInstNew > 0) {
					Array.Resize<ViewInstInfo>(ref m_rgInst, cInstNew);
				} else {
					m_rgInst = null;
				}
			} else {
				ErrMgr.DebugAssertFalseUlc(1288);
			}
		} // HideIrgInst

		/// <summary>
		/// Copies the selection into this track's clipboard track, using the default copy flags
		/// plus 2080 and with bit 4 cleared in loops. The result is true on every path.
		/// </summary>
		bool EditCopy()
		{
			ClipUtl.ClearClipboard(m_iTrackSave);
			int flags = TrkUtil.MERGETRACK_DEFAULT_Copy | 2080;
			if (LoopMgr.IsLoop(m_iLoop)) {
				flags = flags & ~4;
			}
			int cMerged = 0;
			TrkUtil.MergeTrack1(m_trk, ClipUtl.ClipboardTrackActive(), m_ticksSelStart, m_ticksSelEnd,
				0, 0, 127, 0, flags, ref cMerged);
			return true;
		} // EditCopy

		/// <summary>
		/// Pastes at the selection, adds rows for any new instruments the paste brought in, and
		/// re-renders loops into their track. New rows need a full form layout; otherwise only this
		/// frame repaints.
		/// </summary>
		void EditPaste(int lFlags)
		{
			TrkUtil.MidiEditPaste1(m_trk, m_pformRoll, m_ticksSelStart, m_ticksSelEnd, lFlags);
			bool fAdded = AddInstForAllNotesInTrack(ADDINST_PASTING);
			int iLoop = m_iLoop;
			if (iLoop >= 0) {
				LoopMgr.LoopsRenderToTrack(LoopMgr.ITrackSaveOfLoop(iLoop));
			}
			if (fAdded) {
				m_pformRoll.Layout();
			} else if (m_pformRoll.Visible) {
				m_pformRoll.Invalidate(m_rcFrame, false);
			}
		} // EditPaste

		/// <summary>
		/// Paints the frame decorations: background margins around the grid, the name header
		/// (yellow when active), the splitter bar, the loop or track name, a corner image for the
		/// active view and the border. It also places the shared scroll bar. When forms 19 and 11
		/// are visible and m_fUpdateAutom is set, it points the automation form at this track or
		/// loop and its visible time span.
		/// </summary>
		void DrawFrame(bool fActiveView)
		{
			// The caller's idea of the active view should match this view's; a mismatch is
			// asserted and corrected.
			if (fActiveView != m_fActiveView) {
				ErrMgr.DebugAssertFalseUlc(1297);
				m_fActiveView = fActiveView;
				LocateScrollBar();
			}
			int iTrack = LoopMgr.ITrackSaveOfLoop(m_iLoop);
			if (iTrack >= SeqMgr.g_fHideTrack1 && iTrack <= g.Tracks.Count()) {
				LocateScrollBar();
				Brush brushBack = g.Core.BrushBackground();
				m_canvas.FillRectangle(brushBack, 0, m_rcFrame.Top, 4, m_rcFrame.Height);
				m_canvas.FillRectangle(brushBack, m_xRightGrid + 1, m_rcFrame.Top, m_rcFrame.Right - m_xRightGrid - 1, m_rcFrame.Height);
				m_canvas.FillRectangle(brushBack, 0, m_yBottomGrid + 1, m_rcFrame.Width, m_rcFrame.Bottom - m_yBottomGrid - 1);
				Brush brushName;
				if (m_fActiveView) {
					brushName = Brushes.Yellow;
				} else {
					brushName = brushBack;
				}
				m_canvas.FillRectangle(brushName, m_xLeftNames, m_yTopSel, m_xLeftGrid - m_xLeftNames, m_yTopGrid - m_yTopSel);
				PageMgr.DrawSplitterBar(m_canvas, m_rcFrame.Bottom - 6, m_rcFrame.Width);
				string strName = LoopMgr.LoopName(m_iLoop);
				strName = UiText.LeftAlign(strName, m_pformRoll, m_xLeftGrid - m_xLeftNames - 4);
				int dyText;
				if (!MDI.IsLargeDPI()) {
					dyText = 3;
				} else {
					dyText = 1;
				}
				m_canvas.DrawString(strName, m_pformRoll.Font, Brushes.Black, m_xLeftNames + 2f, (float)(m_yTopSel + dyText));
				if (m_fActiveView) {
					ImgUtil.ImageDraw(m_canvas, 20, m_xRightGrid + 2, m_yBottomGrid + 2, m_scale);
				}
				UiDraw.RectFrame(m_canvas, m_rcFrame.Left, m_rcFrame.Top, m_rcFrame.Right, m_rcFrame.Bottom, Pens.Gray, Pens.White);
				// The frame repaint wipes any row highlight, so the remembered one is forgotten.
				m_irgHilitePrev = -1;
				if (PageMgr.IsFormVisible(19) && PageMgr.IsFormVisible(11)) {
					Autom autom = (Autom)PageMgr.FormOf(19);
					if (m_fUpdateAutom) {
						if (!LoopMgr.IsLoop(m_iLoop)) {
							autom.SetTrackOrLoop(m_iTrackSave);
						} else if (m_fActiveView) {
							autom.SetTrackOrLoop(LoopMgr.ITrackOrLoopOfLoop(m_iLoop));
						}
						autom.SetDataExtent(m_xLeftGrid, m_xRightGrid);
						autom.SetTimeScale(0, m_ticksLeft, m_ticksRight);
					}
				}
			}
		} // DrawFrame

		void DrawIrgInsts()
		{
			// Draws each visible row key together with its grid band.
			int irgLast = m_iVScrollView + m_cInstShow - 1;
			if (irgLast >= m_cInst) {
				irgLast = m_cInst - 1;
			}
			int irg = m_iVScrollView;
			if (irg <= irgLast) {
				do
				{
					DrawIrgInstKey(irg, false, true);
					irg = irg + 1;
				} while (irg <= irgLast);
			}
		} // DrawIrgInsts

		/// <summary>
		/// Draws the 3D edge of a row key, raised or pressed, by swapping the dark and light pens.
		/// Outside kind 1 views, keys whose instrument is 1, 3, 6, 8 or 10 modulo 12 (the black
		/// keys in MIDI numbering) use light gray as the light pen, and all those keys end 2 pixels
		/// shorter. Rows outside the visible range are asserted and skipped.
		/// </summary>
		void FrameIrgInst(int irgInst, bool fRaised)
		{
			if (irgInst >= m_iVScrollView && irgInst <= UbRgInstShow()) {
				bool fOwnCanvas = (m_canvas == null);
				if (fOwnCanvas) {
					m_canvas = m_pformRoll.CreateGraphics();
				}
				Pen penLight = Pens.White;
				int yTop = m_yTopGrid + (irgInst - m_iVScrollView) * m_heightSquare + 2;
				int yBottom = yTop + m_heightSquare - 2;
				int xRight = m_xLeftGrid - 1;
				if (m_iKindTrack != 1) {
					xRight = xRight - 2;
					int iNote = m_rgInst[irgInst].iInst % 12;
					if (iNote == 1 || iNote == 3 || iNote == 6 || iNote == 8 || iNote == 10) {
						penLight = Pens.LightGray;
					}
				}
				Pen penTopLeft = Pens.Black;
				Pen penBottomRight = penLight;
				if (fRaised) {
					penBottomRight = penTopLeft;
					penTopLeft = penLight;
				}
				UiDraw.RectFrame3D(m_canvas, m_xLeftNames, yTop, xRight, yBottom, true, 1, penTopLeft, penBottomRight);
				if (fOwnCanvas) {
					PageMgr.Dispose(m_canvas);
					m_canvas = null;
				}
			} else {
				ErrMgr.DebugAssertFalseUlc(1517);
			}
		} // FrameIrgInst

		/// <summary>
		/// Draws the horizontal lines between visible rows, stopping at the grid bottom. Where the
		/// class changes from the row above, an extra light line one pixel higher and a dark gray
		/// line mark the boundary. In kind 0 views, the line at the top of each class 0 row whose
		/// ClassOfIInst index is 11 modulo 12 is black.
		/// </summary>
		void DrawBlacknoteBackground()
		{
			int iClassPrev = 0;
			int iLoopAct = 0;
			int irg = m_iVScrollView;
			if (irg <= UbRgInstShow()) {
				do
				{
					int iClass = LoopMgr.ClassOfIInst(m_rgInst[irg].iInst, ref iLoopAct);
					int irgFirst = m_iVScrollView;
					if (irg > irgFirst) {
						int y = m_heightSquare * (irg - irgFirst) + m_yTopGrid;
						if (y >= m_yBottomGrid) {
							break;
						}
						Pen pen = Pens.LightGray;
						if (iClass != iClassPrev) {
							int yT = y - 1;
							m_canvas.DrawLine(Pens.LightGray, m_xLeftGrid, yT, m_xRightGrid, yT);
							pen = Pens.DarkGray;
						} else if (iClass == 0 && m_iKindTrack == 0) {
							if (iLoopAct % 12 == 11) {
								pen = Pens.Black;
							}
						}
						m_canvas.DrawLine(pen, m_xLeftGrid, y, m_xRightGrid, y);
					}
					iClassPrev = iClass;
					irg = irg + 1;
				} while (irg <= UbRgInstShow());
			}
		} // DrawBlacknoteBackground

		/// <summary>
		/// Draws the selection bar during playback, or when no hint is painted. The background pass
		/// clears the bar and draws the times. The foreground pass inverts a non-empty selection in
		/// the active view, or else draws the insertion point. A light salmon tick marks the
		/// duration when it falls inside the grid.
		/// </summary>
		void DrawSel(bool fForeground)
		{
			if (RecPlay.IsPlaying() || !DrawSelHint(fForeground)) {
				int xDur = XOfTicks(m_ticksDur);
				if (!fForeground) {
					m_canvas.FillRectangle(g.Core.BrushBackground(), m_rcSelectionBar);
					DrawSelTimes();
				} else {
					if (!RecPlay.IsPlaying() && m_ticksSelEnd != -1 && m_ticksSelEnd != m_ticksSelStart) {
						if (m_fActiveView) {
							SelectionInvert(m_ticksSelStart, m_ticksSelEnd);
						}
					} else if (!RecPlay.IsPlaying() || m_iLoop == LoopMgr.ILoopPlaying() || !m_fPosScrollViewIsLocal) {
						// The insertion point is drawn unless playback is running for another loop
						// in a view with a local position.
						DrawSelInsertionPoint();
					}
				}
				m_x1DurPrev = xDur;
				if (xDur >= m_xLeftGrid && xDur <= m_xRightGrid) {
					m_canvas.DrawLine(Pens.LightSalmon, xDur, m_yTopSel, xDur, m_yTopGrid - 1);
				}
			}
		} // DrawSel

		/// <summary>
		/// Draws a row key: a white or black fill (black keys 3 pixels shorter), the row name when
		/// squares are wider than 8 pixels, a raised edge, and a dot image at the 16-pixel zoom.
		/// When fHiliteGrid is set, it also draws the row's grid band. Kind 1 views shade every
		/// fourth row (indices 3, 7, 11 and so on) gray; others shade black-key rows gray and
		/// white-key rows antique white.
		/// </summary>
		void DrawIrgInstKey(int irgInst, bool fDot, bool fHiliteGrid)
		{
			int iLoopAct = 0;

			if (irgInst >= m_iVScrollView && irgInst <= UbRgInstShow()) {
				bool fOwnCanvas = (m_canvas == null);
				if (fOwnCanvas) {
					m_canvas = m_pformRoll.CreateGraphics();
				}
				int yTop = m_yTopGrid + (irgInst - m_iVScrollView) * m_heightSquare + 2;
				int inst = m_rgInst[irgInst].iInst;
				int iClass = LoopMgr.ClassOfIInst(inst, ref iLoopAct);
				int xRight = m_xLeftGrid - 2;
				Brush brush = Brushes.White;
				bool fBlackKey = false;
				if (m_iKindTrack != 1 && iClass == 0) {
					int iNote = inst % 12;
					if (iNote == 1 || iNote == 3 || iNote == 6 || iNote == 8 || iNote == 10) {
						fBlackKey = true;
						brush = Brushes.Black;
						xRight = xRight - 3;
					}
				}
				m_canvas.FillRectangle(brush, m_xLeftNames, yTop, xRight - m_xLeftNames, m_heightSquare - 2);
				if (m_widthSquare > 8) {
					string strName = NameOfIrgInst(irgInst);
					strName = UiText.LeftAlign(strName, m_pformRoll, m_xLeftGrid - m_xLeftNames - 4);
					int yText;
					if (MDI.IsLargeDPI()) {
						yText = yTop - 1;
					} else {
						yText = yTop + 1;
					}
					Brush brushText;
					if (fBlackKey) {
						brushText = Brushes.White;
					} else {
						brushText = Brushes.Black;
					}
					m_canvas.DrawString(strName, m_pformRoll.Font, brushText, m_xLeftNames + 4f, (float)yText);
				}
				FrameIrgInst(irgInst, true);
				if (fDot && m_widthSquare == MDI.ScaleX(16)) {
					ImgUtil.ImageDraw(m_canvas, 3, m_xLeftGrid - 15, yTop + 3, m_scale);
				}
				if (fHiliteGrid) {
					if (m_iKindTrack == 1) {
						if ((irgInst & 3) == 3) {
							brush = Brushes.LightGray;
						}
					} else {
						if (fBlackKey) {
							brush = Brushes.LightGray;
						} else {
							brush = Brushes.AntiqueWhite;
						}
					}
					m_canvas.FillRectangle(brush, m_xLeftGrid, yTop, m_xRightGrid - m_xLeftGrid, m_heightSquare - 2);
				}
				if (fOwnCanvas) {
					PageMgr.Dispose(m_canvas);
					m_canvas = null;
				}
			} else {
				ErrMgr.DebugAssertUlc(19851, m_cInstShow == 0);
			}
		} // DrawIrgInstKey

		void DrawClearSel()
		{
			m_canvas.FillRectangle(g.Core.BrushBackground(), m_rcSelectionBar);
		} // DrawClearSel

		/// <summary>
		/// Inverts the selection bar between the two tick positions, each clamped to the grid
		/// edges.
		/// </summary>
		void SelectionInvert(int ticksSelStart, int ticksSelEnd)
		{
			int xStart = XOfTicks(ticksSelStart);
			int xEnd = XOfTicks(ticksSelEnd);
			int xLeft = m_xLeftGrid;
			if (xStart < xLeft) {
				xStart = xLeft;
			}
			int xRight = m_xRightGrid;
			if (xStart > xRight) {
				xStart = xRight;
			}
			if (xEnd < xLeft) {
				xEnd = xLeft;
			}
			if (xEnd > xRight) {
				xEnd = xRight;
			}
			UiDraw.InvertRect(m_pformRoll, xStart, m_yTopSel, xEnd, m_yTopGrid - 1);
		} // SelectionInvert

		/// <summary>
		/// Draws the insertion marker unless position updates are being delayed or the marker lies
		/// outside the grid.
		/// </summary>
		void DrawSelInsertionPoint()
		{
			if (m_cDelayUpdatePos <= 0) {
				int xPos = XOfTicks(m_ticksPos);
				if (xPos >= m_xLeftGrid && xPos <= m_xRightGrid) {
					ImgUtil.ImageDraw(m_canvas, 0, xPos - 4, m_yTopSel + 1, m_scale);
					int ticksSelEnd = m_ticksSelEnd;
					if (ticksSelEnd == -1 || m_ticksSelStart == ticksSelEnd) {
						XOfTicks(m_ticksPos);
					}
				}
			}
		} // DrawSelInsertionPoint

		/// <summary>
		/// Picks the hint for the selection bar: make the view active, add sounds when there are no
		/// rows, or drag to select until Select All has run. Only the background pass draws the
		/// hint and returns true. The foreground pass always returns false, so DrawSel still paints
		/// its foreground.
		/// </summary>
		bool DrawSelHint(bool fForeground)
		{
			string strHint;

			if (!m_fActiveView) {
				string strKind;
				if (m_fPosScrollViewIsLocal) {
					strKind = "loop";
				} else {
					strKind = "track";
				}
				strHint = "here to make this " + strKind + " active";
			} else if (m_cInst <= 0) {
				strHint = "the   [ Add Sounds ]   button";
			} else {
				if (s_fNoSelectionHintNeeded) {
					return false;
				}
				strHint = "and drag the mouse here to select notes";
			}
			if (!fForeground) {
				m_canvas.FillRectangle(g.Core.BrushBackground(), m_rcSelectionBar);
				Brush brush;
				if (m_fActiveView) {
					brush = Brushes.Blue;
				} else {
					brush = Brushes.DarkSlateGray;
				}
				m_canvas.DrawString("hint:  click " + strHint, m_pformRoll.Font, brush, m_xLeftGrid + 8f, m_rcFrame.Top + 4f);
				return true;
			}
			return false;
		} // DrawSelHint

		/// <summary>
		/// Paints the note bars for the visible span. Notes begun before the left edge are drawn
		/// first: a note-off found first after the edge is drawn from the edge, and each of the 128
		/// notes the first event reports as down before the edge is drawn from its down time. Then
		/// each loop note is drawn in order until one starts right of the grid. The furthest end
		/// seen is passed to TestTicksDur1 without modifying the track.
		/// </summary>
		void DrawNotes()
		{
			int iInst = 0;
			int cRepeat = 0;
			int msecRepeat = 0;
			int ticksEndMax = 0;
			int iT;

			MidiEvent ev = TrkUtil.TrackFirstEventAtOrAfter1(m_trk, m_ticksLeft);
			if (ev != null) {
				if (((IMidiEvent)ev).GetKind(out iT) == 0x8000 && ((IMidiEvent)ev).GetTicks(out iT) > m_ticksLeft) {
					int ticksT = m_ticksLeft;
					DrawNote(((IMidiEvent)ev).GetP1(out iT), ticksT, ((IMidiEvent)ev).GetTicks(out iT) - ticksT, true, 0, 0);
				}
				int iNote = 0;
				do
				{
					int ticksDown = ((IMidiEvent)ev).TicksNoteDown((short)iNote);
					if (ticksDown >= 0 && ticksDown < m_ticksLeft) {
						int ticksOff = TrkUtil.TicksNoteOff1(ev, iNote);
						if (ticksOff > ticksDown) {
							DrawNote(iNote, ticksDown, ticksOff - ticksDown, true, 0, 0);
						}
					}
					iNote = iNote + 1;
				} while (iNote < 128);
			}
			bool fNote = LoopMgr.IsLoopNote(ev, m_iLoop, ref iInst, ref cRepeat, ref msecRepeat);
			if (!fNote) {
				fNote = LoopMgr.EvNextLoopNote(ref ev, m_iLoop, ref iInst, ref cRepeat, ref msecRepeat);
			}
			while (fNote) {
				int ticksEvent = ((IMidiEvent)ev).GetTicks(out iT);
				int ticksDur;
				// An instrument of -1 is skipped and counts as zero length.
				if (iInst == -1) {
					ticksDur = 0;
				} else {
					ticksDur = LoopMgr.TicksDurOfIInst(ev, iInst);
					if (!DrawNote(iInst, ticksEvent, ticksDur, true, cRepeat, msecRepeat)) {
						break;
					}
				}
				int ticksEnd = ticksEvent + ticksDur;
				if (ticksEnd > ticksEndMax) {
					ticksEndMax = ticksEnd;
				}
				fNote = LoopMgr.EvNextLoopNote(ref ev, m_iLoop, ref iInst, ref cRepeat, ref msecRepeat);
			}
			TestTicksDur1(ticksEndMax, TESTTICKS_DontModifyTrack);
		} // DrawNotes

		/// <summary>
		/// Draws one note bar. It returns false only when the note starts right of the visible
		/// span, which ends DrawNotes' loop. Notes without a row, clipped left, or outside the grid
		/// vertically are skipped, and loop rows are light green. Repeated notes get a repeat image
		/// and, when msecRepeat is positive, a divider at each interval; with 100 ms, dividers fall
		/// at 100, 200, 300 ms and so on, up to the note's end or the grid edge.
		/// </summary>
		bool DrawNote(int iInst, int ticksEvent, int ticksDur, bool fOn, int cRepeat, int msecRepeat)
		{
			int iLoopAct = 0;

			int irgInst = IrgInstOfIInst(iInst);
			if (irgInst >= 0) {
				Rectangle rcNote = new Rectangle();
				bool fForceNoteDuration = RegUtilAs.TestRegBit(71) && cRepeat > 0;
				int iClip = NoteRect(ref rcNote, ticksEvent, ticksDur, irgInst, fForceNoteDuration);
				if (iClip == 1) {
					return false;
				}
				if (iClip == 0) {
					Brush brush = Brushes.Gray;
					if (fOn) {
						brush = s_brushNoteOn;
						if (LoopMgr.ClassOfIInst(iInst, ref iLoopAct) == 2) {
							brush = Brushes.LightGreen;
						}
					}
					m_canvas.FillRectangle(brush, rcNote);
					if (m_heightSquare > 8) {
						m_canvas.DrawLine(s_penLightEdge, rcNote.Left, rcNote.Top, rcNote.Right, rcNote.Top);
						m_canvas.DrawLine(s_penLightEdge, rcNote.Left, rcNote.Top, rcNote.Left, rcNote.Bottom);
						m_canvas.DrawLine(Pens.DarkSlateGray, rcNote.Left, rcNote.Bottom, rcNote.Right, rcNote.Bottom);
						m_canvas.DrawLine(Pens.DarkSlateGray, rcNote.Right, rcNote.Top, rcNote.Right, rcNote.Bottom);
					}
					if (cRepeat > 0) {
						int x = rcNote.Left + 1;
						if (rcNote.Right - rcNote.Left > 33) {
							x = x + 4;
						}
						ImgUtil.ImageDraw(m_canvas, 27, x, rcNote.Top - 1, m_scale);
						if (msecRepeat > 0) {
							int msec = msecRepeat;
							int ticks = SeqMgr.TicksOfMsec(msecRepeat);
							while (ticks <= ticksDur) {
								x = XOfTicks(ticks + ticksEvent);
								if (x > m_xRightGrid) {
									break;
								}
								if (x > m_xLeftGrid) {
									m_canvas.DrawLine(Pens.DarkSlateGray, x, rcNote.Top, x, rcNote.Bottom);
									m_canvas.DrawLine(s_penLightEdge, x + 2, rcNote.Top, x + 2, rcNote.Bottom);
								}
								msec = msecRepeat + msec;
								ticks = SeqMgr.TicksOfMsec(msec);
							}
						}
					}
				}
			}
			return true;
		} // DrawNote

		/// <summary>
		/// Computes a note's rectangle and a clip code: 0 visible, 1 starts right of the view, -1
		/// lies left of it, -2 lies above or below the grid. Width scales ticks by iNoteDiv ×
		/// square width / (2 × grid duration), less the 4-pixel fudge. With iNoteDiv 2, 12-pixel
		/// squares and a 120-tick grid, a 120-tick note ends 8 pixels after x1. The bar is 5/12 of
		/// a square tall plus 2, set a quarter square down: 7 pixels at offset 3 for 12-pixel
		/// squares.
		/// </summary>
		int NoteRect(ref Rectangle rcNote, int ticksEvent, int ticksDur, int irgInst, bool fForceNoteDuration)
		{
			int iClip = 0;
			int iLoopAct = 0;

			if (ticksEvent > m_ticksRight) {
				return 1;
			}
			if (ticksEvent + ticksDur < m_ticksLeft) {
				return -1;
			}
			int yTop = (irgInst - m_iVScrollView) * m_heightSquare + m_yTopGrid;
			int x1 = XOfTicks(ticksEvent) + 1;
			double x2Exact = (double)m_iNoteDiv * (double)m_widthSquare * ticksDur / (m_durationGrid * 2d) + (x1 - PIXELS_FUDGE);
			double xRightGrid = m_xRightGrid;
			if (x2Exact > xRightGrid) {
				x2Exact = xRightGrid;
			}
			int x2 = (int)x2Exact;
			// Unless setting bit 71 is set or the duration is forced, sample and loop rows are
			// drawn one square wide, whatever their duration.
			if (!fForceNoteDuration && !RegUtilAs.TestRegBit(71)) {
				int iClass = LoopMgr.ClassOfIInst(m_rgInst[irgInst].iInst, ref iLoopAct);
				if (iClass == 1 || iClass == 2) {
					x2 = m_widthSquare + (x1 - PIXELS_FUDGE);
				}
			}
			if (x1 < m_xLeftGrid) {
				x1 = m_xLeftGrid;
				if (x2 < m_xLeftGrid) {
					x2 = m_xLeftGrid;
					iClip = -1;
				}
			}
			// Every bar is at least 4 pixels wide.
			if (x2 < x1 + PIXELS_FUDGE) {
				x2 = x1 + PIXELS_FUDGE;
			}
			if (x2 > m_xRightGrid) {
				x2 = m_xRightGrid;
				if (x1 > m_xRightGrid) {
					x1 = m_xRightGrid;
					iClip = 1;
				}
			}
			int heightSquare = m_heightSquare;
			rcNote = new Rectangle(x1, heightSquare / 4 + yTop, x2 - x1, heightSquare * 5 / 12 + 2);
			if (rcNote.Bottom < m_yTopGrid || rcNote.Top > m_yBottomGrid) {
				iClip = -2;
			}
			return iClip;
		} // NoteRect

		/// <summary>
		/// Inverts the drag rectangle, creating a Graphics when called outside painting.
		/// </summary>
		void InvertNoteRect()
		{
			bool fOwnCanvas = (m_canvas == null);
			if (fOwnCanvas) {
				m_canvas = m_pformRoll.CreateGraphics();
			}
			UiDraw.InvertRect(m_canvas, m_rcDrag.Left, m_rcDrag.Top, m_rcDrag.Right, m_rcDrag.Bottom);
			if (fOwnCanvas) {
				PageMgr.Dispose(m_canvas);
				m_canvas = null;
			}
		} // InvertNoteRect

		/// <summary>
		/// Returns the row under y, or -1 above or below the rows: grid top 40, 12-pixel squares
		/// and scroll 3 put y 70 in row 5.
		/// </summary>
		int IrgInstOfY(int y)
		{
			int yTopGrid = m_yTopGrid;
			if (y >= yTopGrid && y < m_yBottomGrid) {
				int irgInst = (y - yTopGrid) / m_heightSquare + m_iVScrollView;
				if (irgInst < m_cInst) {
					return irgInst;
				}
			}
			return -1;
		} // IrgInstOfY

		void MyUpdateTimeSig()
		{
			m_pformRoll.MyUpdateTimeSig(m_trk, m_ticksPos);
		} // MyUpdateTimeSig

		int MyMeasureStart(int ticksPos)
		{
			return TrkUtil.TrackMeasureStart1(m_trk, ticksPos);
		} // MyMeasureStart

		int MyTicksPerMeasure(int ticksPos)
		{
			return TrkUtil.TrackTicksPerMeasure1(m_trk, ticksPos);
		} // MyTicksPerMeasure

		void MyInvalidateLoop()
		{
			LoopMgr.InvalidateTrack(m_iTrackSave, false);
		} // MyInvalidateLoop

		/// <summary>
		/// When a drag leaves the start after the end, both ends are quantised and swapped: start
		/// 960 and end 480 become 480..960 when both already sit on the grid.
		/// </summary>
		void EnsureSelEndAfterStart()
		{
			int ticksStart = m_ticksSelStart;
			int ticksEnd = m_ticksSelEnd;
			if (ticksStart > ticksEnd && ticksEnd != -1) {
				m_ticksSelStart = m_pformRoll.Quantize1(ticksStart);
				int ticksEndQ = m_pformRoll.Quantize1(m_ticksSelEnd);
				int ticksT = m_ticksSelStart;
				m_ticksSelStart = ticksEndQ;
				m_ticksSelEnd = ticksT;
			}
		} // EnsureSelEndAfterStart

		/// <summary>
		/// Sounds a row while not playing: a MIDI note on the track's channel at the volume
		/// slider's level, a sample, or a loop played once. Class 3 rows are silent.
		/// </summary>
		void PlayIrgInst(int irgInst)
		{
			int iLoopAct = 0;

			if (!RecPlay.IsPlaying()) {
				int iClass = LoopMgr.ClassOfIInst(m_rgInst[irgInst].iInst, ref iLoopAct);
				if (iClass == 0) {
					MyPlayRhythmNote(iLoopAct);
				} else if (iClass == 1) {
					SampleMgr.SamplePlay(iLoopAct);
				} else if (iClass == 2) {
					LoopMgr.LoopPlay(iLoopAct, 0, false);
				} else if (iClass != 3) {
					ErrMgr.DebugAssertFalseUlc(1313);
				}
			}
		} // PlayIrgInst

		void MyPlayRhythmNote(int iNote)
		{
			int iTrack = m_iTrackSave;
			SynthMgr.PlayNote(iNote, TrkUtil.TrackChan(iTrack), iTrack,
				PageMgr.Vol127OfVolUser(m_pformRoll.SliderVolume.Value), 450);
		} // MyPlayRhythmNote

		/// <summary>
		/// Finds a note on row irgInst that covers ticksSearch and reports where in it the tick
		/// falls. Samples and loops count as one grid duration long unless setting bit 71 is set.
		/// The first quarter is the start, the last quarter the end, and the rest the middle: a
		/// note at 480 lasting 240 gives start for 500, middle for 560 and end from 660. Notes cut
		/// by the left edge cannot report their start, nor those cut by the right edge their end;
		/// both report middle plus the clip bit. Without a match, iPosition stays POS_OverNone.
		/// </summary>
		MidiEvent EvOfTicksNoteOn(int ticksSearch, int irgInst, out int iPosition)
		{
			int iLoop = 0;
			int ticksDur = 0;
			int ticksEvent = 0;
			bool fFound = false;
			MidiEvent ev;

			iPosition = POS_OverNone;
			ev = null;
			if (EvOfNextTicksNoteOn(ref ev, irgInst)) {
				do
				{
					int iint;
					ticksEvent = ((IMidiEvent)ev).GetTicks(out iint);
					if (ticksEvent <= ticksSearch) {
						ticksDur = LoopMgr.TicksDurOfIInst(ev, m_rgInst[irgInst].iInst);
						if (!RegUtilAs.TestRegBit(71)) {
							int lClass = LoopMgr.ClassOfIInst(m_rgInst[irgInst].iInst, ref iLoop);
							if (lClass == 1 || lClass == 2) {
								ticksDur = m_durationGrid;
							}
						}
						if ((ticksDur + ticksEvent) >= ticksSearch) {
							fFound = true;
							break;
						}
					}
				} while (EvOfNextTicksNoteOn(ref ev, irgInst));
			}
			if (fFound) {
				iPosition = POS_OverStartOfNote;
				if (ticksSearch >= ticksDur / 4 + ticksEvent) {
					iPosition = POS_OverMidNote;
					if (ticksSearch >= ticksDur * 3 / 4 + ticksEvent) {
						iPosition = POS_OverEndOfNote;
					}
				}
				if (ticksEvent < m_ticksLeft) {
					if (iPosition == POS_OverStartOfNote) {
						iPosition = POS_OverMidNote;
					}
					iPosition = iPosition | POS_ClipLeft;
				}
				if (ticksDur + ticksEvent > m_ticksRight) {
					int iposT = iPosition;
					if ((iposT & POS_OverMask) == POS_OverEndOfNote) {
						iPosition = iposT & POS_ClipMask | POS_OverMidNote;
					}
					iPosition = iPosition | POS_ClipRight;
				}
			}
			return ev;
		} // EvOfTicksNoteOn

		/// <summary>
		/// Advances ev to the next loop note on this row's instrument and keeps the cursor in ev,
		/// so repeated calls continue the scan. Returns false when none remain or irgInst is
		/// negative.
		/// </summary>
		bool EvOfNextTicksNoteOn(ref MidiEvent ev, int irgInst)
		{
			int iInstEv = 0;
			int cRepeat = 0;
			int msecRepeat = 0;
			int inst;

			if (irgInst < 0) {
				ErrMgr.DebugAssertFalseUlc(1317);
				return false;
			}
			inst = m_rgInst[irgInst].iInst;
			if (LoopMgr.EvNextLoopNote(ref ev, m_iLoop, ref iInstEv, ref cRepeat,
				ref msecRepeat)) {
				do
				{
					if (iInstEv == inst) {
						return true;
					}
				} while (LoopMgr.EvNextLoopNote(ref ev, m_iLoop, ref iInstEv, ref cRepeat,
					ref msecRepeat));
			}
			return false;
		} // EvOfNextTicksNoteOn

		/// <summary>
		/// A note-on is deleted together with its note-off; any other event is deleted alone.
		/// </summary>
		void MyDeleteNote(ref MidiEvent ev)
		{
			int kind;

			if (((IMidiEvent)ev).GetKind(out kind) == 0x9000) {
				TrkUtil.DeleteNoteOnOffEvents(ref ev, false);
			} else {
				TrkUtil.EventDeleteKeepPtr(ref ev, false);
			}
		} // MyDeleteNote

		/// <summary>
		/// Moves the position locally, or through PosMgr with flag 1 when fForceTop is set.
		/// </summary>
		void MySetPosition(int ticksPos, bool fForceTop)
		{
			if (m_fPosScrollViewIsLocal) {
				UpdatePos(ticksPos, fForceTop);
			} else {
				int flags;
				if (fForceTop == false) {
					flags = 0;
				} else {
					flags = 1;
				}
				PosMgr.SetPosTicksFlags(ticksPos, flags);
			}
		} // MySetPosition

		int MyGetPositionTicks()
		{
			int ticksPosT;
			if (m_fPosScrollViewIsLocal) {
				ticksPosT = m_ticksPos;
			} else {
				ticksPosT = PosMgr.GetPosTicks();
			}
			return ticksPosT;
		} // MyGetPositionTicks

		/// <summary>
		/// Sets the scroll range to the loop duration (when ticks is -1) or to the given ticks, but
		/// never below the visible span. A local view divides a fixed constant by that range to get
		/// its scroll factor, falling back to 1 for zero or less, and updates the form's position
		/// bar when active. A global view tells PosMgr that the content changed.
		/// </summary>
		void SetScrollMax(int ticks)
		{
			int ticksViewDiff;
			int ticksRight = m_ticksRight;
			int ticksLeft = m_ticksLeft;
			if (ticks == -1) {
				ticks = LoopMgr.TicksDurOfLoop(m_iLoop);
			}
			ticksViewDiff = ticksRight - ticksLeft;
			if (ticks < ticksViewDiff) {
				ticks = ticksViewDiff;
			}
			m_ticksScrollMax = ticks;
			if (m_fPosScrollViewIsLocal) {
				if (ticks > 0) {
					m_dScrollFactor = 9.663676407e+08 / ticks;
				} else {
					m_dScrollFactor = 1.0d;
				}
				if (m_dScrollFactor <= 0) {
					m_dScrollFactor = 1.0d;
				}
				if (m_iScrollsPerMeasure > 0) {
					MySetScrollChange();
				} else {
					ErrMgr.DebugAssertFalseUlc(1318);
				}
				if (m_fActiveView) {
					int posScrollT = PosMgr.PosScrollOfTicks(m_ticksLeft, m_dScrollFactor);
					m_pformRoll.UpdatePosScrollView(posScrollT);
				}
			} else {
				if (m_fActiveView) {
					PosMgr.FileContentChanged();
					MySetScrollChange();
				}
			}
		} // SetScrollMax

		// basically a wrapper for TestTicksDur1 which modifies the track if needed
		void TestTicksDur(int ticks)
		{
			TestTicksDur1(ticks, TESTTICKS_OkToModifyTrack);
		} // TestTicksDur

		/// <summary>
		/// Brings the recorded duration and the end-of-rest marker into line with the loop's
		/// content. It returns early while edits are batched, during a note drag, or when ticks is
		/// within the current duration; ticks -1 always proceeds. The new duration is the loop's
		/// duration, or ticks if later. Local views only repaint when it changes; global views with
		/// a modify mode rewrite the end-of-rest on both the view's track and its saved track. The
		/// sequence's modified flag is restored at the end.
		/// </summary>
		void TestTicksDur1(int ticks, int iModify)
		{
			int ticksTrkNew, iTrack;

			if (m_fDelaySetEndOfRest) {
				return;
			}
			// fixups will be done at the end
			if (m_evNoteOnDrag != null) {
				ErrMgr.DebugAssertFalseUlc(1320);
				return;
			}
			if (ticks > -1 && ticks <= m_ticksDur) {
				return;
			}
			bool fModifiedSave = SeqMgr.IsSeqModified();
			iTrack = LoopMgr.ITrackSaveOfLoop(m_iLoop);
			// The loop's saved track must be a valid track index.
			if (iTrack < SeqMgr.g_fHideTrack1 || iTrack > g.Tracks.Count()) {
				ErrMgr.DebugAssertFalseUlc(1319);
				return;
			}
			AsNative.ITrack trkSave = g.Tracks[iTrack];
			if (iModify != 0) {
				// delete existing end of rests
				TrkUtil.DeleteExtraEndOfRests1(m_trk, true);
				if (m_trk != trkSave) {
					TrkUtil.DeleteExtraEndOfRests1(trkSave, true);
				}
			}

			// add the safety end of rest at the end
			ticksTrkNew = LoopMgr.TicksDurOfLoop(m_iLoop);
			if (ticks > ticksTrkNew) {
				ticksTrkNew = ticks;
			}
			// A duration reaching past the scroll range widens it.
			if (ticksTrkNew >= m_ticksScrollMax) {
				// refresh the scrollbar maximum
				SetScrollMax(ticksTrkNew);
			}
			if (m_fPosScrollViewIsLocal) {
				// dont redraw the canvas unless the duration changes
				if (m_ticksDur != ticksTrkNew) {
					// dont redraw the notes, since we didn't change them at all
					// but redraw the righthand side where duration went to/from 0
					m_pformRoll.InvalidateAllViews(false);
					m_ticksDur = ticksTrkNew;
				}
			} else {
				if (iModify != 0) {
					// only set the end of rest when there is a loop
					if (m_iLoop >= 0) {
						TrkUtil.SetEndOfRest1(m_trk, ticksTrkNew, iModify == TESTTICKS_ExplicitEndOfRest);
						if (m_trk != trkSave) {
							TrkUtil.SetEndOfRest1(trkSave, ticksTrkNew, iModify == TESTTICKS_ExplicitEndOfRest);
						}
					}

					if (m_ticksDur != ticksTrkNew) {
						g.Core.FileContentChanged();
					}
				}
				m_ticksDur = ticksTrkNew;
			}
			SeqMgr.SetSeqModifiedTo(fModifiedSave);
		} // TestTicksDur1

		/// <summary>
		/// Shows the change-notes dialog, starting from instrument iDrumExisting and 36. On
		/// confirmation, the selection's notes are replaced as one undo step. New rows trigger a
		/// layout; otherwise all views repaint.
		/// </summary>
		void ShowDlgChangeNotes(int iDrumExisting)
		{
			DlgChangeNotes dlg = new DlgChangeNotes();
			bool fChange;

			int iMidiNew = 36;
			int flags = 0;

			fChange = dlg.ShowDlg(m_trk, true, ref iDrumExisting, ref iMidiNew, ref flags);
			if (fChange) {
				LoopMgr.CaptureUndoLoop(m_iLoop, "Change notes");
				if (TrkUtil.ReplaceNotes(m_trk, m_ticksSelStart, m_ticksSelEnd,
					iDrumExisting, iMidiNew, flags)) {
					if (AddInstForAllNotesInTrack(0)) {
						m_pformRoll.Layout();
					} else {
						m_pformRoll.InvalidateAllViews(true);
					}
				}
			}
		} // ShowDlgChangeNotes

		/// <summary>
		/// Asks for a name and options, then replaces the selection with a new loop. ticksLoopDur
		/// and ticksPerQNote hold MsecOfTicksInt results, so the dialog receives milliseconds.
		/// </summary>
		void EditReplaceWithLoop()
		{
			int ticksLoopDur;
			int flags;
			int barFirst;
			string strName;
			DlgLoopRefProps DlgLoopRef;

			strName = LoopMgr.UniqueLoopName();
			ticksLoopDur = SeqMgr.MsecOfTicksInt(m_ticksSelEnd - m_ticksSelStart);
			int ticksPerQNote = SeqMgr.MsecOfTicksInt(SeqMgr.TicksPerQNote());

			DlgLoopRef = new DlgLoopRefProps();
			flags = 0;
			barFirst = 0;
			int ticksT;
			int ticksPerMeasureT;
			ticksT = m_ticksSelStart;
			ticksPerMeasureT = TrkUtil.TrackTicksPerMeasure1(m_trk, ticksT);
			if (DlgLoopRef.ShowDlg(ticksLoopDur, ticksPerQNote, ref flags, ref barFirst, ref strName,
				ticksPerMeasureT)) {
				LoopMgr.DoEditReplaceWithLoop(m_iLoop, m_ticksSelStart, m_ticksSelEnd,
					flags, barFirst, strName);
			}
		} // EditReplaceWithLoop

		/// <summary>
		/// Sets the shared position bar's steps for the active view, using the local scroll factor
		/// when the position is local.
		/// </summary>
		void MySetScrollChange()
		{
			if (m_fActiveView) {
				if (m_fPosScrollViewIsLocal) {
					PosMgr.SetScrollChange1(m_pformRoll.PosScrollView, m_dScrollFactor);
				} else {
					PosMgr.SetScrollChange(m_pformRoll.PosScrollView);
				}
			}
		} // MySetScrollChange

		void EnsureInstPropsInRange()
		{
			// never show more instruments than there are
			int cInstTot = m_cInst;
			if (m_cInstShow > cInstTot) {
				m_cInstShow = cInstTot;
			}
			// if the position of the instruments is out-of-bounds, reset it to the middle
			int iInstPos = m_iVScrollView;
			// Example: 20 rows with 8 shown allow positions 0..11, so 12 or -1 resets the position
			// to 6.
			if (iInstPos < 0 || iInstPos >= (cInstTot - m_cInstShow)) {
				m_iVScrollView = (cInstTot - m_cInstShow) / 2;
			}
		} // EnsureInstPropsInRange
	} // public class ViewRoll
} // namespace astudio
