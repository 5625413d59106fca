using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class ViewStaff
	{
		// The decoration where DecorDrop1 put it: its offsets are from the x of its ticks and from
		// below the second staff line (below the lyrics, lyric room is added). Variable-width ones
		// reach to the x of their last tick, or to the right margin when that is on a later line
		// (1 is returned then, so that the next line goes on with it). flagsDraw 1 draws it; 4 with
		// 1 or 2 inverts the left or right grab handle of the selected one.
		public unsafe int DecorDraw(MidiEvent ev, int flagsDraw)
		{
			int iDecor, xvOffset, yvOffset, xvWidth, yvHeight, ticksWidth, degreesRotate, hr;
			if (ev == null)
			{
				return 0;
			}
			ChordUtil.DecodeStaffDecorParm(ev, &iDecor, &xvOffset, &yvOffset, &xvWidth, &yvHeight, &ticksWidth, &degreesRotate);
			int ticks = ev.GetTicks(out hr);
			float xv = m_stShared.XvOfTicks(ticks) + xvOffset - 1;
			float yv = m_yv2Staff + 8f + yvOffset;
			if (yvOffset > m_yvHeightLyricsCur && m_fDrawLyrics)
			{
				yv += m_yvHeightLyricsCur;
			}
			int iec = 0;
			float width = xvWidth, height = yvHeight;
			if (ChordUtil.IsDecorVariableWidthHeight(iDecor))
			{
				int ticksMax = 0;
				float xvEnd;
				if (m_stShared.GetTicksMax(ref ticksMax) && ticks + ticksWidth > ticksMax)
				{
					xvEnd = m_xvWidth;
					iec = 1;
				}
				else
				{
					xvEnd = m_stShared.XvOfTicks(ticks + ticksWidth);
				}
				width = Math.Max(4f, xvEnd - xv + xvWidth);
				if (height < 4f)
				{
					height = 8f;
				}
			}
			RectangleF rcv = new RectangleF(xv, yv, width, height);
			bool fSelected = m_evDecorSelected != null && m_evDecorSelected.TrackOffset == ev.TrackOffset;
			if (fSelected)
			{
				m_rcvDecorSelected = rcv;
				m_iDecorEvSel = iDecor;
			}
			if ((flagsDraw & 4) != 0)
			{
				float xvHandle = (flagsDraw & 1) != 0 ? rcv.Left : rcv.Right - 4f;
				int l = (int)XZoomOfView(XJustify(xvHandle)), r = (int)XZoomOfView(XJustify(xvHandle + 4f));
				int t = (int)YZoomOfView(rcv.Top), b = (int)YZoomOfView(rcv.Bottom);
				if (m_canvas != null)
				{
					UiDraw.InvertRect(m_canvas, l, t, r, b);
				}
				else if (m_pformTrkStaff != null)
				{
					UiDraw.InvertRect(m_pformTrkStaff, l, t, r, b);
				}
				return iec;
			}
			if (m_canvas == null || m_fToHidden)
			{
				return iec;
			}
			float xj = XJustify(xv), xjEnd = XJustify(rcv.Right);
			int[] rgImg = null;
			switch (iDecor)
			{
			case 3:		// crescendo, decrescendo: lines from a point to the open end
			case 4:
				float xjPoint = iDecor == 3 ? xj : xjEnd, xjOpen = iDecor == 3 ? xjEnd : xj;
				LineDrawWide(xjPoint, yv + height / 2f, xjOpen, yv, 1f, 0);
				LineDrawWide(xjPoint, yv + height / 2f, xjOpen, yv + height, 1f, 0);
				break;
			case 5: rgImg = new int[] { IMGF.Pause }; break;
			case 6: rgImg = new int[] { IMGF.n1P, IMGF.n1P }; break;
			case 7: rgImg = new int[] { IMGF.n1P }; break;
			case 8: rgImg = new int[] { IMGF.n1M, IMGF.n1P }; break;
			case 9: rgImg = new int[] { IMGF.n1M, IMGF.n1F }; break;
			case 10: rgImg = new int[] { IMGF.n1F }; break;
			case 11: rgImg = new int[] { IMGF.n1F, IMGF.n1F }; break;
			case 12: rgImg = new int[] { IMGF.n1Segno }; break;
			case 13: rgImg = new int[] { IMGF.n1Coda }; break;
			case 14: rgImg = new int[] { IMGF.n1D, IMGF.n1C }; break;
			case 15: rgImg = new int[] { IMGF.n1D, IMGF.n1S }; break;
			case 16: rgImg = new int[] { IMGF.n1TR }; break;
			case 17:	// 1st and 2nd ending: a bracket over the measure and its number
			case 18:
				LineDrawWide(xj, yv + height, xj, yv, 1f, 2);
				LineDrawWide(xj, yv, xjEnd, yv, 1f, 1);
				MyImageDraw(iDecor == 17 ? IMGF.n1One : IMGF.n1Two, xj + 3f, yv + 2f);
				break;
			case 20:	// text: its font link, a 0 and the text follow the position (TrkUtil.InsertDecoration1)
				string strParm = TrkUtil.EvStringParm(ev);
				int ich = strParm.IndexOf('\0', Math.Min(8, strParm.Length));
				if (ich > 0)
				{
					float widthText, heightText;
					IFontAttrs fa = FontAttrs.FromLink(System.Text.Encoding.UTF8.GetString(StrUtl.RgbOfStr(strParm.Substring(8, ich - 8))));
					MyDrawText(SeqMgr.CodepageGetString(StrUtl.RgbOfStr(strParm.Substring(ich + 1))), xv, yv, fa, 1, &widthText, &heightText);
				}
				break;
			case 22: case 23: case 24: case 25: case 26: case 27: case 28:
				rgImg = new int[] { new int[] { IMGF.WRest, IMGF.HRest, IMGF.QRest, IMGF.n8Rest, IMGF.n16Rest, IMGF.n32Rest, IMGF.n32Rest }[iDecor - 22] };
				break;
			case 29:	// slur above the notes, below them
			case 30:
				ArcWide1(xj, yv, xjEnd, yv + height, iDecor == 29 ? ArcFlag_Umbrella : ArcFlag_None, 0);
				break;
			case 32: rgImg = new int[] { IMGF.n1Grace }; break;
			case 33: rgImg = new int[] { IMGF.Pause1 }; break;
			}
			if (rgImg != null)
			{
				foreach (int img in rgImg)
				{
					MyImageDraw(img, xj, yv);
					xj += ImgUtil.ImageWidth(img);
				}
			}
			return iec;
		}

		// The Edit menu on this staff (tags as MDI's Edit menu sets them). The selection is taken as
		// EditCopy takes it: the raw ticks of the notes drawn in it, the notes of the selected clef.
		public void DispatchEdit(ToolStripItem mi)
		{
			if (m_trk == null)
			{
				return;
			}
			EnsureSelEndAfterStart();
			int iEdit = (int)mi.Tag;
			long flbit = MDI.MpIndexToMask(iEdit);
			// the dialogs, the move to another track, the all-tracks edits, reverse and invert capture their own undo steps
			if (((MDI.EDMASK_Cut | MDI.EDMASK_PasteMix | MDI.EDMASK_PasteInsert | MDI.EDMASK_PasteSpecial | MDI.EDMASK_Delete
				| MDI.EDMASK_Silent | MDI.EDMASK_InsertMidiEvent) & flbit) != 0)
			{
				MyCaptureUndo(mi.Text);
			}
			int ticksStart = m_ticksSelStartRawMin;
			int ticksEnd = m_ticksSelEnd == -1 ? -1 : m_ticksSelEndRawMax;
			int iNoteLow = 0, iNoteHigh = 127;
			Sel sel;
			switch (iEdit)
			{
			case 0:
				Undo.UndoDispatch();
				break;
			case 1:
				Undo.RedoDispatch();
				break;
			case 2:
				if (EditCopy())
				{
					DeleteSelection(ticksStart, ticksEnd, true);
				}
				break;
			case 3:
				EditCopy();
				return;
			case 5:		// the pastes as the piano roll's DispatchEdit makes them
				EditPaste(TrkUtil.MERGETRACK_DEFAULT_Paste);
				break;
			case 6:
				EditPaste(TrkUtil.MERGETRACK_DEFAULT_Paste | 128);
				break;
			case 7:
				EditPaste(256);
				break;
			case 8:
				if (DecorSelected())
				{
					TrkUtil.EventDelete(m_evDecorSelected);
					SelectionClear();
				}
				else
				{
					DeleteSelection(ticksStart, ticksEnd, true);
				}
				break;
			case 9:
				GetSelNoteRange(ref iNoteLow, ref iNoteHigh);
				MoveNotesToAnotherTrack(ticksStart, ticksEnd, iNoteLow, iNoteHigh);
				break;
			case 10:
				DeleteSelection(ticksStart, ticksEnd, false);
				break;
			case 11:
				ReverseSelection();
				break;
			case 12:
				InvertSelection();
				break;
			case 13:
				EditSelectAll(CLEFSEL_Both);
				return;
			case 15:
				EditCopyAllTracks();
				return;
			case 16:
				EditPasteAllTracks();
				break;
			case 17:
			case 18:
				sel = new Sel();
				sel.SetTicks(m_ticksSelStart, m_ticksSelEnd);
				TrkUtil.EditTrackInsDelTimeMenu(iEdit == 17 ? 6 : 7, sel);
				break;
			case 21:
				new DlgEvNew().ShowDlg(m_trk, m_ticksSelStart);
				break;
			case 23:
				int ina = INoteAttrSelected();
				ShowDlgChangeNotes(ina >= 0 ? m_rgNoteAttr[ina].iNoteRaw : 60);
				break;
			case 24:
				g.Core.EditStartEndTimes(m_ticksSelStart, m_ticksSelEnd, false);
				return;
			case 25:
				TrkUtil.QuantizeMenu(false, true);
				break;
			case 29:
				RiffMgr.Insert(m_trk, m_ticksSelStart, m_ticksSelEnd, m_pformTrkStaff);
				break;
			case 30:
				RiffMgr.CopyToRiff(m_trk, m_ticksSelStart, m_ticksSelEnd);
				return;
			default:
				PageMgr.ErrSound();
				return;
			}
			g.Core.FileContentChanged();
			PageMgr.InvalidateWinIfVisible(m_pformTrkStaff);
		}

		// the notes of the selection go (DeleteNotes keeps the time when one clef is selected)
		void DeleteSelection(int ticksStart, int ticksEnd, bool fDeleteTime)
		{
			if (ticksEnd == -1)
			{
				return;
			}
			SelectionHilite(false);
			DeleteNotes(ticksStart, ticksEnd, fDeleteTime);
			ResetSelEnd();
			PosMgr.SetPosTicks(m_ticksSelStart);
		}

		// The note menu's items (tags as MDI sets them on mnuNoteAttrBar) on the note ina, or,
		// where the item is shown for no note, on the selection.
		public void DoNoteAttrMenu(int iMenuItem, int ina)
		{
			if (m_trk == null)
			{
				return;
			}
			EnsureSelEndAfterStart();
			MidiEvent ev = EvNoteAttr(ina, false);
			int hr;
			int ticks = ev != null ? ev.GetTicks(out hr) : m_ticksSelStartRawMin;
			int iNote = ev != null ? TrkUtil.NoteOfEvent(ev) : 0;
			bool fRange = m_ticksSelEnd != -1 && m_ticksSelEnd != m_ticksSelStart;
			int iNoteLow = 0, iNoteHigh = 127;
			string strUndo = g.MDI.mnuNoteAttrBar.Items.Count > iMenuItem ? g.MDI.mnuNoteAttrBar.Items[iMenuItem].Text : "";
			switch (iMenuItem)
			{
			case 0:
				ShowNoteProperties(ev != null ? ina : INoteAttrSelected());
				return;
			case 1:		// lengthen, shorten: as the keys of the same names, following notes move in insert mode
			case 2:
				MyCaptureUndo(strUndo);
				if (ev != null)
				{
					ChangeNotes(ticks, ticks + 1, iNote, iNote, -1, iMenuItem == 1 ? -3 : -2, 0, 0, !RegUtilAs.TestRegBit(226));
				}
				else
				{
					IterateOverRange(0, -1, iMenuItem == 1 ? -3 : -2, 0, 0, !RegUtilAs.TestRegBit(226));
				}
				break;
			case 4:
				MyCaptureUndo(strUndo);
				ToggleTieToNext(ina, ev);
				break;
			case 5:
				if (ev == null)
				{
					return;
				}
				MyCaptureUndo(strUndo);
				ToggleBeamToNext(ina, ev);
				break;
			case 6:		// staccato: the marker after the note-on
				if (ev == null)
				{
					return;
				}
				MyCaptureUndo(strUndo);
				if (TrkUtil.GetStaccatoEv(ev))
				{
					MidiEvent evNext;
					ev.Clone(out evNext);
					while (TrkUtil.EvAdvanceToNextEvent(ref evNext) && !TrkUtil.IsSeqSpecificEvent(evNext, 14))
					{
					}
					TrkUtil.EventDelete(evNext);
				}
				else
				{
					TrkUtil.InsertMetaEventAfter(ev, 0, 0xff7f, TrkUtil.SeqSpecific(14));
				}
				break;
			case 7:
				if (ina < 0)
				{
					return;
				}
				PosMgr.SetPosTicks(m_rgNoteAttr[ina].ticksQ);
				m_pformTrkStaff.ShowLyricsEditor();
				return;
			case 8:		// the verse's syllables from this note's on move to the note before (which has
			case 9:		// none) or after: ShiftLyrics on the verse written a note at a time, "=" where a note has none
				if (ina < 0)
				{
					return;
				}
				List<int> rgTicks = new List<int>();
				for (MidiEvent evT = TrkUtil.TrackFirstEventOf1(m_trk, 0x9000); evT != null; evT = TrkUtil.EvAdvanceToNext(ref evT, 0x9000) ? evT : null)
				{
					int ticksT = evT.GetTicks(out hr);
					if (TrkUtil.IsNoteOn(evT) && (rgTicks.Count == 0 || rgTicks[rgTicks.Count - 1] != ticksT))
					{
						rgTicks.Add(ticksT);
					}
				}
				int iNoteAt = rgTicks.IndexOf(m_rgNoteAttr[ina].ticksNoteRaw);
				if (iNoteAt < 0)
				{
					return;
				}
				int iFirst = Math.Max(0, iNoteAt - 1), iStrLyric = 0;
				string strVerse = "";
				for (int i = iFirst; i < rgTicks.Count; i++)
				{
					if (i == iNoteAt)
					{
						iStrLyric = strVerse.Length;
					}
					string strSyl = GetLyricVerse(rgTicks[i], m_iLineLyricMin).Replace("\r", "").Replace("=", "");
					strVerse += strSyl.Length == 0 ? "=" : strSyl + "\r";
				}
				if (iMenuItem == 8 && (iStrLyric == 0 || strVerse[iStrLyric - 1] != '='))
				{
					PageMgr.ErrSound();
					return;
				}
				MyCaptureUndo(strUndo);
				ShiftLyrics(ref strVerse, iStrLyric, iMenuItem == 8);
				for (int i = iFirst, ich = 0; i < rgTicks.Count; i++)
				{
					string strSyl = "";
					if (ich < strVerse.Length && strVerse[ich] == '=')
					{
						ich++;
					}
					else if (ich < strVerse.Length)
					{
						int ichEnd = strVerse.IndexOf('\r', ich);
						strSyl = strVerse.Substring(ich, ichEnd - ich);
						ich = ichEnd + 1;
					}
					SetVerseOfNote(rgTicks[i], m_iLineLyricMin, strSyl);
				}
				break;
			case 10:	// the chord label at the note
				if (ev == null)
				{
					return;
				}
				MidiEvent evLabel = null;
				string strLabel = ChordUtil.FindChordLabel(m_trk, ticks, ref evLabel) ? TrkUtil.EvStringParm(evLabel).Substring(3) : "";
				string strNew = DlgMsg.InputBox("Chord label", strLabel).Trim();
				if (strNew.Length == 0 || strNew == strLabel)
				{
					return;
				}
				MyCaptureUndo(strUndo);
				if (evLabel != null)
				{
					TrkUtil.EventDelete(evLabel);
				}
				TrkUtil.InsertChordLabel(m_trk, ticks, strNew);
				break;
			case 11:	// arpeggiated chord, other clef: the note's flags
			case 18:
				if (ev == null)
				{
					return;
				}
				MyCaptureUndo(strUndo);
				int flag = iMenuItem == 11 ? 512 : 8;
				TrkUtil.SetNoteFlagsEv(ev, flag, (TrkUtil.GetNoteFlagsEv(ev) & flag) ^ flag);
				break;
			case 12:
				CtrlUtl.NoteRampMenu(ev);
				return;
			case 14:
				g.Core.TransposeMenu(false);
				return;
			case 15:
				ReverseSelection();
				break;
			case 16:
				InvertSelection();
				break;
			case 17:
				ShowDlgChangeNotes(iNote);
				return;
			case 19:	// this note and the higher ones of the track go to a new track after it
				if (ev == null)
				{
					return;
				}
				int iTrackNew = TrkUtil.TrackCreate(0, m_iTrackSave + 1);
				if (iTrackNew < 0)
				{
					return;
				}
				TrkUtil.MergeTrack(g.Seq, m_iTrackSave, g.Seq, iTrackNew, 0, int.MaxValue, 0, iNote, 127, 32802);
				break;
			case 20:
				if (fRange || ev == null)
				{
					GetSelNoteRange(ref iNoteLow, ref iNoteHigh);
					MoveNotesToAnotherTrack(m_ticksSelStartRawMin, fRange ? m_ticksSelEndRawMax : -1, iNoteLow, iNoteHigh);
				}
				else
				{
					MoveNotesToAnotherTrack(ticks, -1, iNote, iNote);
				}
				break;
			case 21:	// the selection plays over and over
				RecPlay.StartEndSetLoopPlaybackTimes(SeqMgr.MsecOfTicks(m_ticksSelStartRawMin), SeqMgr.MsecOfTicks(m_ticksSelEndRawMax), true, true);
				RecPlay.StartEndTimesChanged();
				PosMgr.SetPosTicks(m_ticksSelStartRawMin);
				RecPlay.PlayButton();
				return;
			case 23:	// split in the middle; join with the note of this pitch before or after
			case 24:
			case 25:
				if (ev == null)
				{
					return;
				}
				MidiEvent evOther = iMenuItem == 23 ? ev : EvNoteOfPitchNextPrev(ev, iMenuItem == 25);
				int dur = TrkUtil.NoteDuration(ev);
				if (evOther == null || (iMenuItem == 23 && dur < 2))
				{
					PageMgr.ErrSound();
					return;
				}
				MyCaptureUndo(strUndo);
				int iVol = TrkUtil.NoteVol(ev), iChan = TrkUtil.NoteChan(ev);
				int ticksFrom = Math.Min(ticks, evOther.GetTicks(out hr));
				int ticksTo = Math.Max(ticks + dur, evOther.GetTicks(out hr) + TrkUtil.NoteDuration(evOther));
				if (iMenuItem != 23)
				{
					TrkUtil.DeleteNoteOnOffEvents(ref evOther, false);
					ev = EvNoteOn(ticks, iNote, iChan);
				}
				TrkUtil.DeleteNoteOnOffEvents(ref ev, false);
				if (iMenuItem == 23)
				{
					TrkUtil.NoteInsertChan(m_trk, iNote, ticks, dur / 2, iVol, iChan, 0);
					TrkUtil.NoteInsertChan(m_trk, iNote, ticks + dur / 2, dur - dur / 2, iVol, iChan, 0);
				}
				else
				{
					TrkUtil.NoteInsertChan(m_trk, iNote, ticksFrom, ticksTo - ticksFrom, iVol, iChan, 0);
				}
				break;
			case 26:
			case 27:
				if (ev == null)
				{
					return;
				}
				StretchCompressToStartOfMeasure(ticks, iMenuItem == 26, false);
				break;
			case 29:
			case 30:
			case 31:
				EditSelectAll(iMenuItem == 29 ? CLEFSEL_Top : iMenuItem == 30 ? CLEFSEL_Bottom : CLEFSEL_Both);
				return;
			case 32:
				Undo.UndoDispatch();
				break;
			case 33:
				Undo.RedoDispatch();
				break;
			case 34:	// the note, or bar line, under the mouse, else the selection
				if (ina >= 0 && !fRange && m_rgNoteAttr[ina].iNote > 128)
				{
					MidiEvent evBar = null;
					MyCaptureUndo(strUndo);
					if (TrkUtil.HrEventOfIndex(m_trk, m_rgNoteAttr[ina].iTrkEv, ref evBar) == 0)
					{
						TrkUtil.EventDelete(evBar);
					}
				}
				else if (ev != null && !fRange)
				{
					MyCaptureUndo(strUndo);
					TrkUtil.DeleteNoteOnOffEvents(ref ev, false);
				}
				else
				{
					DispatchEdit(g.MDI.EditMenuBar.DropDown.Items[8]);
					return;
				}
				break;
			case 35:	// cut, copy: the Edit menu's items of those tags
				DispatchEdit(g.MDI.EditMenuBar.DropDown.Items[2]);
				return;
			case 36:
				DispatchEdit(g.MDI.EditMenuBar.DropDown.Items[3]);
				return;
			case 37:
				MyCaptureUndo(strUndo);
				EditPaste(TrkUtil.MERGETRACK_DEFAULT_Paste);
				break;
			default:
				PageMgr.ErrSound();
				return;
			}
			g.Core.FileContentChanged();
			PageMgr.InvalidateWinIfVisible(m_pformTrkStaff);
		}

		// line iVerse of the lyric of the note at ticks becomes strVerse, as SetLyricVerse makes it
		// for a note drawn on the staff
		void SetVerseOfNote(int ticks, int iVerse, string strVerse)
		{
			MidiEvent evLy = null;
			string strPrev = "", strNext = "";
			if (GetLyricVerse(ticks, iVerse) == strVerse)
			{
				return;
			}
			if (FindLyric(ticks, ref evLy))
			{
				string strLyric = TrkUtil.LyricOfEvent(evLy);
				int ichStart = 0, ichEnd = 0;
				TrkUtil.GetLineFromStr1(iVerse, strLyric, ref ichStart, ref ichEnd);
				strPrev = ichStart >= 0 ? strLyric.Substring(0, ichStart) : strLyric;
				if (ichStart >= 0 && ichEnd + 1 < strLyric.Length)
				{
					strNext = strLyric.Substring(ichEnd + 1);
				}
				TrkUtil.EventDeleteKeepPtr(ref evLy, false);
			}
			TrkUtil.InsertLyric(m_trk, iVerse, ticks, ref strPrev, ref strVerse, ref strNext);
		}

		// the note-on of iNote on iChan at ticks
		MidiEvent EvNoteOn(int ticks, int iNote, int iChan)
		{
			int hr;
			MidiEvent ev = TrkUtil.TrackFirstEventAtOrAfter1(m_trk, ticks);
			while (ev != null && ev.GetTicks(out hr) == ticks)
			{
				if (TrkUtil.IsNoteOn(ev) && TrkUtil.NoteOfEvent(ev) == iNote && TrkUtil.NoteChan(ev) == iChan)
				{
					return ev;
				}
				if (!TrkUtil.EvAdvanceToNextEvent(ref ev))
				{
					break;
				}
			}
			return null;
		}

		// the next (or the last earlier) note-on of the same pitch and channel
		MidiEvent EvNoteOfPitchNextPrev(MidiEvent evOn, bool fNext)
		{
			int hr;
			int ticks = evOn.GetTicks(out hr), iNote = TrkUtil.NoteOfEvent(evOn), iChan = TrkUtil.NoteChan(evOn);
			MidiEvent evFound = null;
			for (MidiEvent ev = TrkUtil.TrackFirstEventOf1(m_trk, 0x9000); ev != null; ev = TrkUtil.EvAdvanceToNext(ref ev, 0x9000) ? ev : null)
			{
				int ticksEv = ev.GetTicks(out hr);
				if (!TrkUtil.IsNoteOn(ev) || TrkUtil.NoteOfEvent(ev) != iNote || TrkUtil.NoteChan(ev) != iChan)
				{
					continue;
				}
				if (fNext && ticksEv > ticks)
				{
					return ev;
				}
				if (!fNext && ticksEv < ticks)
				{
					ev.Clone(out evFound);
				}
				if (ticksEv >= ticks && !fNext)
				{
					break;
				}
			}
			return evFound;
		}

		// Changes the selected notes (flagsIterate 1: with no range, the notes at the caret, else
		// those of the chord before it). iVol 0..127 sets the volume, -2 makes it a tenth quieter,
		// -3 a tenth louder; durationNew sets the duration, -2 halves it, -3 doubles it; -1 leaves
		// either as it is. The flags of flagsEvMask become those of flagsEv. With
		// fShiftFollowingNotes what follows a chord moves by the change of its end.
		public void IterateOverRange(int flagsIterate, int iVol, int durationNew, int flagsEv, int flagsEvMask, bool fShiftFollowingNotes)
		{
			if (m_trk == null)
			{
				return;
			}
			EnsureSelEndAfterStart();
			int iNoteLow = 0, iNoteHigh = 127;
			if (m_ticksSelEnd != -1 && m_ticksSelEnd != m_ticksSelStart)
			{
				GetSelNoteRange(ref iNoteLow, ref iNoteHigh);
				ChangeNotes(m_ticksSelStartRawMin, m_ticksSelEndRawMax, iNoteLow, iNoteHigh, iVol, durationNew, flagsEv, flagsEvMask, fShiftFollowingNotes);
			}
			else if ((flagsIterate & 1) != 0)
			{
				int ina = INoteAttrOfTicksHigh(m_ticksSelStart, true);
				while (ina >= 0 && m_rgNoteAttr[ina].iMeasureKind != 0)
				{
					ina--;
				}
				if (ina < 0)
				{
					return;
				}
				int ticksMin = int.MaxValue, ticksMax = -1;
				for (int i = 0; i < m_cNoteAttrSorted; i++)
				{
					if (m_rgNoteAttr[i].iMeasureKind == 0 && m_rgNoteAttr[i].ticksQ == m_rgNoteAttr[ina].ticksQ)
					{
						ticksMin = Math.Min(ticksMin, m_rgNoteAttr[i].ticksNoteRaw);
						ticksMax = Math.Max(ticksMax, m_rgNoteAttr[i].ticksNoteRaw);
					}
				}
				ChangeNotes(ticksMin, ticksMax + 1, 0, 127, iVol, durationNew, flagsEv, flagsEvMask, fShiftFollowingNotes);
			}
		}

		// IterateOverRange on the notes iNoteLow..iNoteHigh that start in [ticksFrom, ticksTo), a
		// chord at a time from the last: the note-ons stay (their flags and markers with them), the
		// note-offs move.
		void ChangeNotes(int ticksFrom, int ticksTo, int iNoteLow, int iNoteHigh, int iVol, int durationNew, int flagsEv, int flagsEvMask, bool fShiftFollowingNotes)
		{
			int hr;
			List<int[]> rgNotes = new List<int[]>();	// ticks, note, channel, duration
			for (MidiEvent ev = TrkUtil.TrackFirstEventAtOrAfter1(m_trk, ticksFrom); ev != null && ev.GetTicks(out hr) < ticksTo;
				ev = TrkUtil.EvAdvanceToNextEvent(ref ev) ? ev : null)
			{
				int iNote = TrkUtil.NoteOfEvent(ev);
				if (TrkUtil.IsNoteOn(ev) && iNote >= iNoteLow && iNote <= iNoteHigh)
				{
					rgNotes.Add(new int[] { ev.GetTicks(out hr), iNote, TrkUtil.NoteChan(ev), TrkUtil.NoteDuration(ev) });
				}
			}
			int ticksMinNote = Math.Max(1, Quantize.TicksOfNlen(m_nlenMinNote));
			for (int iLast = rgNotes.Count - 1, iFirst; iLast >= 0; iLast = iFirst - 1)
			{
				int ticks = rgNotes[iLast][0], ticksEndOld = 0, ticksEndNew = 0;
				for (iFirst = iLast; iFirst > 0 && rgNotes[iFirst - 1][0] == ticks; iFirst--)
				{
				}
				for (int i = iFirst; i <= iLast; i++)
				{
					int dur = rgNotes[i][3];
					if (durationNew >= 0)
					{
						dur = durationNew;
					}
					else if (durationNew == -2)
					{
						dur = Math.Max(ticksMinNote, dur / 2);
					}
					else if (durationNew == -3)
					{
						dur = dur * 2;
					}
					ticksEndOld = Math.Max(ticksEndOld, ticks + rgNotes[i][3]);
					ticksEndNew = Math.Max(ticksEndNew, ticks + dur);
					rgNotes[i][3] = dur;
				}
				if (fShiftFollowingNotes && ticksEndNew > ticksEndOld)
				{
					TrkUtil.InsertTicksAtPos1(m_trk, ticksEndOld, ticksEndNew - ticksEndOld);
				}
				else if (fShiftFollowingNotes && ticksEndNew < ticksEndOld)
				{
					Sel sel = new Sel();
					sel.SetTicks(ticksEndNew, ticksEndOld);
					TrkUtil.TrkDelSel1(m_trk, sel, true, m_pformTrkStaff, this, 0, 127, false);
				}
				for (int i = iFirst; i <= iLast; i++)
				{
					MidiEvent evOn = EvNoteOn(ticks, rgNotes[i][1], rgNotes[i][2]);
					if (evOn == null)
					{
						continue;
					}
					if (iVol != -1)
					{
						int vol = TrkUtil.NoteVol(evOn);
						int dVol = Math.Max(1, vol / 10);
						vol = iVol == -2 ? vol - dVol : iVol == -3 ? vol + dVol : iVol;
						evOn.SetP2(out hr, (short)Math.Max(1, Math.Min(127, vol)));
					}
					if (flagsEvMask != 0)
					{
						TrkUtil.SetNoteFlagsEv(evOn, flagsEvMask, flagsEv);
					}
					if (durationNew != -1 && TrkUtil.NoteDuration(evOn) != rgNotes[i][3])
					{
						MidiEvent evOff = TrkUtil.EvMatchingNoteOff(evOn);
						if (evOff != null)
						{
							evOff.DeleteEvent();
						}
						TrkUtil.InsertMidiEvent1(m_trk, ticks + rgNotes[i][3], 0x8000, rgNotes[i][2], rgNotes[i][1], 0);
					}
				}
			}
		}

		// The note's properties (ina -2: the notes selected) in the Note Properties panel when it is
		// shown, else in the dialog, whose OK applies them.
		public void ShowNoteProperties(int ina)
		{
			if (NoteProps.IsEditFormVisible())
			{
				InitNoteProps(ina);
				return;
			}
			if (ina == -1)
			{
				return;
			}
			DlgNoteProps dlg = DlgNoteProps.CreateDlgForm();
			dlg.SetTrackOrLoop(m_iTrackSave);
			MidiEvent evOff = null;
			if (InitNoteProps(dlg.PNoteProps(), ina, EvNoteAttr(ina, false), ref evOff) && dlg.ShowDlg())
			{
				UpdateChangedNoteProps(dlg.PNoteProps(), ina);
			}
			PageMgr.Dispose(dlg);
		}
		// the staff lines (both staves with two clefs) across the view, then the clef and the signatures;
		// with a grid, the time line past them: one grid length per quarter note space (23, as the
		// mouse reads it) from the grid start the preamble snapped to, where SetGridXvOfTicks puts notes
		public void StaffDraw()
		{
			float yv2 = (m_cClefs == 2 ? m_yv3StaffAdj : m_yv1StaffAdj) + 32f;
			if (!m_fToHidden)
			{
				StaffLines(0f, m_yv1StaffAdj, m_xvWidth, yv2);
			}
			DrawStaffStyle();
			DrawSignatures();
			m_xvGrid0 = XVNoteNextStaff();
			for (int iGrid = 0; m_nlenGrid != 0 && m_xvGrid0 + iGrid * 23f <= m_xvWidth; iGrid++)
			{
				RecordXvOfTicks(m_xvGrid0 + iGrid * 23f, m_ticksMeasurePrev + iGrid * Quantize.TicksOfNlen(m_nlenGrid));
			}
		}
		// What the note properties changed goes to the note InitNoteProps showed them for (by its
		// place in the track), or with ina -2 to the notes selected; a cancel puts the note's own
		// values back in the panel.
		public void UpdateChangedNoteProps(NoteProps pNoteProps, int ina)
		{
			int iNote = 0, iVol127 = 0, ticksStart = 0, ticksDur = 0, flagsEv = 0, flagsEvMask = 0, flagsOut = 0, hr;
			if (pNoteProps == null)
			{
				return;
			}
			if (pNoteProps.CancelPressed())
			{
				if (pNoteProps == NoteProps.Active() && NoteProps.IsEditFormVisible())
				{
					InitNoteProps(m_inaNoteProps);
				}
				return;
			}
			if (!pNoteProps.GetResults(ref iNote, ref iVol127, ref ticksStart, ref ticksDur, ref flagsEv, ref flagsEvMask, ref flagsOut))
			{
				return;
			}
			bool fShift = (flagsOut & NoteProps.NOTEPROPSOUT_ShiftFollowingNotes) != 0;
			if (ina == -2)
			{
				MyCaptureUndo("Note properties");
				IterateOverRange(0, (flagsOut & NoteProps.NOTEPROPSOUT_VolChanged) != 0 ? iVol127 : -1,
					(flagsOut & NoteProps.NOTEPROPSOUT_DurationChanged) != 0 ? ticksDur : -1, flagsEv,
					(flagsOut & NoteProps.NOTEPROPSOUT_FlagsEvChanged) != 0 ? flagsEvMask : 0, fShift);
				g.Core.FileContentChanged();
				return;
			}
			MidiEvent ev;
			if (ina < 0 || m_otrkNoteProps < 0 || m_trk.EventAtOffset(m_otrkNoteProps, out ev) != 0 || ev == null || !TrkUtil.IsNoteOn(ev))
			{
				return;
			}
			MyCaptureUndo("Note properties");
			int ticksOld = ev.GetTicks(out hr), durOld = TrkUtil.NoteDuration(ev), iChan = TrkUtil.NoteChan(ev);
			if ((flagsOut & NoteProps.NOTEPROPSOUT_VolChanged) != 0 && iVol127 >= 0)
			{
				ev.SetP2(out hr, (short)iVol127);
			}
			if ((flagsOut & NoteProps.NOTEPROPSOUT_PitchChanged) != 0 && iNote >= 0)
			{
				MidiEvent evOff = TrkUtil.EvMatchingNoteOff(ev);
				ev.SetP1(out hr, (short)iNote);
				if (evOff != null)
				{
					evOff.SetP1(out hr, (short)iNote);
				}
			}
			if ((flagsOut & NoteProps.NOTEPROPSOUT_FlagsEvChanged) != 0)
			{
				TrkUtil.SetNoteFlagsEv(ev, flagsEvMask, flagsEv);
			}
			if ((flagsOut & (NoteProps.NOTEPROPSOUT_StartTimeChanged | NoteProps.NOTEPROPSOUT_DurationChanged)) != 0)
			{
				if ((flagsOut & NoteProps.NOTEPROPSOUT_DurationChanged) == 0 || ticksDur < 1)
				{
					ticksDur = durOld;
				}
				if (m_fSwing8thNotes)
				{
					TrkUtil.ConvertTimeToSwing(ref ticksStart, ref ticksDur, m_trk);
				}
				if ((flagsOut & NoteProps.NOTEPROPSOUT_StartTimeChanged) == 0)
				{
					ticksStart = ticksOld;
				}
				iNote = TrkUtil.NoteOfEvent(ev);
				if (ticksStart != ticksOld)
				{
					TrkUtil.ShiftNoteStart(ev, ticksStart - ticksOld);
				}
				ChangeNotes(ticksStart, ticksStart + 1, iNote, iNote, -1, ticksDur, 0, 0, fShift);
			}
			g.Core.FileContentChanged();
		}
		// the time signature at m_xvTimeSig when it differs from the one last drawn: the common-time
		// glyph, or the numerator over the denominator on each staff
		public void DrawTimeSig()
		{
			if (m_tsNumerator == 0 || (m_tsNumerator == m_tsNumeratorLastDrawn && m_tsDenominator == m_tsDenominatorLastDrawn
				&& m_fCommonOrCutTime == m_fCommonOrCutTimeLastDrawn))
			{
				return;
			}
			float xv = m_xvTimeSig + m_pixelsAfterSig;
			float width;
			if (m_fCommonOrCutTime)
			{
				MyImageDrawZoomed(IMGF.n1Common, XJustify(xv), m_yv1StaffAdj + 7f, 1f);
				if (m_cClefs == 2)
				{
					MyImageDrawZoomed(IMGF.n1Common, XJustify(xv), m_yv3StaffAdj + 7f, 1f);
				}
				width = ImgUtil.ImageWidth(IMGF.n1Common);
			}
			else
			{
				width = Math.Max(TimeSigNumDraw(m_tsNumerator, xv, 0f), TimeSigNumDraw(m_tsDenominator, xv, 16f));
			}
			m_tsNumeratorLastDrawn = m_tsNumerator;
			m_tsDenominatorLastDrawn = m_tsDenominator;
			m_fCommonOrCutTimeLastDrawn = m_fCommonOrCutTime;
			m_Treb.xvNoteNext = xv + width;
			m_Bass.xvNoteNext = xv + width;
		}

		// one number of the time signature, yvOffset below each staff's top line; there are glyphs for
		// 1 to 9 and 12 (after 9). Returns its width.
		float TimeSigNumDraw(int num, float xv, float yvOffset)
		{
			string strNum = num.ToString();
			float xvDigit = xv;
			for (int ich = 0; ich < strNum.Length; ich++)
			{
				int img = (num == 12) ? m_imgFontNum1 + 9 : m_imgFontNum1 + (strNum[ich] - '1');
				if (strNum[ich] != '0')
				{
					MyImageDrawZoomed(img, XJustify(xvDigit), m_yv1StaffAdj + yvOffset, 1f);
					if (m_cClefs == 2)
					{
						MyImageDrawZoomed(img, XJustify(xvDigit), m_yv3StaffAdj + yvOffset, 1f);
					}
					xvDigit += ImgUtil.ImageWidth(img);
				}
				if (num == 12)
				{
					break;
				}
			}
			return xvDigit - xv;
		}
	}
}
