/*
 * Scans a track's events into buffered measures and draws them in timeline order, and handles the
 * edits offered by the per-note context menu. ScanAndDrawUntil repeats a scan pass and a draw
 * pass. The scan pass feeds ScanEvent and grows a boundary tick. The draw pass walks
 * m_rgTicksRender up to that boundary, the right margin or m_ticksStopAt, and calls itself on
 * m_viewAlt to keep the alternate view scanned to the same boundary. Bits of m_flagsDrawStaff
 * carry scan and draw state between passes. m_rgNoteAttr holds per-note entries, which
 * SortNotesByTimeAndPitch orders and the menu, tie and beam methods read by index. X positions are
 * recorded in both m_stShared and m_st.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using IAddins;
using AsBase;
using AsNative;


namespace astudio
{
	/// <summary>
	/// Zero or more ViewStaff can be displayed in a widscreen TrkEdit view or a 8.5x11 print page. 
	/// For each ViewStaff we have treble clef and bass clef parts. 
	/// </summary>
	public partial class ViewStaff : IViewStaffPrint
	{
		/// <summary>
		/// With ticksUntil equal to Int32.MaxValue it scans and draws until the staff ends. With
		/// any other value it only scans once and leaves the loop, and the value is not used beyond
		/// that comparison.
		/// </summary>
		private void ScanAndDrawUntil(int ticksUntil) 
		{
			int ticksCacheStart = 0;
			int ticks = 0;
			int ticksKeySig = 0;
			AsNative.MidiEvent ev;
			int ticksMinMeasureStart, ticksScanResult;
			int flagsPreScan, flags, ticksWas;
			int evkind, kindSeqSpecific, iDecor;
			bool fWrappedMeasure = false;
			bool fStaffDone = false;

			// Only the primary view may draw to the end. Other views are driven through
			// viewAlt.ScanAndDrawUntil with a finite tick.
			if (!m_fPrimaryView && ticksUntil == Int32.MaxValue) 
			{
				ErrMgr.DebugAssertFalseUlc(1220);
				return;
			}
			
			for (;;)
			{
				// While bit 1 is set the scan phase is skipped. Outside alternate-view drawing the
				// loop ends here, and the staff counts as done only when drawing to the end.
				flagsPreScan = m_flagsDrawStaff & 1;
				if (flagsPreScan != 0 && !m_fDrawViewAlt)
				{
					fStaffDone = ticksUntil == Int32.MaxValue;
					break;
				}
				// The boundary starts just past the last drawn measure. For example, a measure
				// drawn at 1920 with 1920 ticks per measure gives 3840.
				ticksCacheStart = m_ticksPerMeasureDrawn + m_ticksMeasureDrawn;
				if (flagsPreScan == 0)
				{
					bool fScannedAll = false;
					for (;;)
					{
						ticks = m_ticksEvScan;
						ev = m_evScan;
						bool fStop = false;
						bool fRecordMeasure = true;
						if (ev != null)
						{
							evkind = m_evkindScan;
							// 0xff7f is a MIDI sequencer-specific meta event. Kinds 23 and 26
							// whose decoration index is in the listed set, and lie at or before
							// the boundary, are scanned without recording a measure. Kind 49 never
							// stops the scan.
							if (evkind == 0xff7f)
							{
								kindSeqSpecific = ev.SeqSpecificKind();
								if (kindSeqSpecific == 23 || kindSeqSpecific == 26)
								{
									int veSilentNotUsed;
									iDecor = StrUtl.IffIn(m_evScan.GetStringParam(out veSilentNotUsed), 3);
									if ((iDecor == 0 || iDecor == 1 || iDecor == 17 || iDecor == 18
										  || iDecor == 19 || iDecor == 21 || iDecor == 31)
										&& m_ticksEvScan <= ticksCacheStart)
										fRecordMeasure = false;
									else
										fStop = m_ticksEvScan >= ticksCacheStart;
								}
								else if (kindSeqSpecific == 49)
									fRecordMeasure = false;
								else
									fStop = m_ticksEvScan >= ticksCacheStart;
							}
							else if (evkind == 0x8000 || evkind == 0xff58 || evkind == 0xff59)
								fStop = ticks > ticksCacheStart;
							else
								fStop = m_ticksEvScan >= ticksCacheStart;
						}
						if (fStop)
							break;

						// Remembers the measure start before ScanEvent, so a change afterward
						// shows that the scan crossed into a new measure.
						if (fRecordMeasure)
							ticksKeySig = m_ticksMeasureRead;
						ScanEvent();
						flags = m_flagsDrawStaff;
						// Bit 64 marks that the scan reached the end. It is replaced by bit 128,
						// and the boundary becomes the last scanned tick.
						if ((flags & 64) != 0)
						{
							fScannedAll = true;
							break;
						}
						if ((flags & 33) != 0)
							break;
						ticksWas = m_ticksMeasureRead;
						// Crossing a measure start past the boundary pushes the boundary forward
						// to it.
						if (ticksWas != ticksKeySig)
						{
							if (ticksWas > ticksCacheStart)
								ticksCacheStart = ticksWas;
						}
					}
					if (fScannedAll)
					{
						ticksCacheStart = ticks;
						m_flagsDrawStaff = (m_flagsDrawStaff & ~64) | 128;
					}
					BufSortMeasure(ticksCacheStart);
				}
				ViewStaff viewAlt = m_viewAlt;

				// Scans the alternate view to the same boundary. If this view's scan is not
				// finished, bit 16 is set.
				if (viewAlt != null)
				{
					viewAlt.ScanAndDrawUntil(ticksCacheStart);
					flags = m_flagsDrawStaff;
					if ((flags & 1) == 0)
						m_flagsDrawStaff = flags | 16;
				}
				// For a finite ticksUntil the loop ends after the scan.
				if (ticksUntil != Int32.MaxValue)
					break;

				if (m_sigScanned != 0)
					BufScannedSigAllViews(ticksCacheStart);
				if (TicksMaxScannedAllViews() >= ticksCacheStart)
					BufMeasureAllViews(ticksCacheStart);
			
				// Builds the ordered list of ticks to render, then draws entries from
				// m_irgTicksRenderNext onward.
				FillRgTicks1(ref m_rgTicksRender, ref m_ubRgTicksRender, ref m_cRgTicksRender);
				BufFlush(m_ticksMeasureDrawn, true);

				while (m_irgTicksRenderNext < m_cRgTicksRender)
				{
					// draw in timeline order
					ticksScanResult = m_rgTicksRender[m_irgTicksRenderNext];
					if (ticksScanResult >= m_ticksStopAt)
					{
						fStaffDone = true;
						break;
					}
					// Once scanning is finished (bit 1), a tick equal to the boundary is drawn.
					// Otherwise only ticks before it are drawn, because the next measure is not
					// buffered yet.
					if ((m_flagsDrawStaff & 1) != 0)
					{
						if (ticksScanResult > ticksCacheStart)
							break;
					} 
					else if (ticksScanResult >= ticksCacheStart)
						break;

					// The second call with false runs only when the staff has more than one clef.
					RestDrawFlush(ticksScanResult, true);

					if (m_cClefs > 1)
						RestDrawFlush(ticksScanResult, false);

					BufFlush(ticksScanResult, false);
					++m_irgTicksRenderNext;

					float xvNoteNext;
					// Takes the larger next-note x of the two clefs. If it hits the margin, the
					// loop stops before m_ticksLeftOfRightMargin is updated, so that field keeps
					// the last tick drawn fully left of the margin.
					if (m_Bass.xvNoteNext > m_Treb.xvNoteNext)
						xvNoteNext = m_Bass.xvNoteNext;
					else
						xvNoteNext = m_Treb.xvNoteNext;
					if (TestForRightMargin1(xvNoteNext))
						break;
					m_ticksLeftOfRightMargin = ticksScanResult;
				}
				if (fStaffDone)
					break;

				// Shifts undrawn entries to the front, using ticksMinMeasureStart as the write
				// index. With a count of 5 and a next index of 3, entries 3 and 4 move to 0 and 1,
				// and the count becomes 2.
				ticksMinMeasureStart = 0;
				while (m_irgTicksRenderNext < m_cRgTicksRender)
				{
					m_rgTicksRender[ticksMinMeasureStart] = m_rgTicksRender[m_irgTicksRenderNext];
					++ticksMinMeasureStart;
					++m_irgTicksRenderNext;
				}
				m_cRgTicksRender = ticksMinMeasureStart;
				m_irgTicksRenderNext = 0;

				if (ticks >= Int32.MaxValue || TestForRightMargin1(XVNoteNextStaff()))
				{
					fStaffDone = true;
					break;
				}
				BufFlush(ticksCacheStart, true);
				if (m_fToPrinter
				  && m_fPrimaryView
				  && !m_fDrawViewAlt
				  && DrewLastEvent())
				{
					fStaffDone = true;
					break;
				}
				BufFlush(ticksCacheStart, true);
				if ((m_flagsDrawStaff & 32) != 0)
				{
					fStaffDone = true;
					break;
				}
				BufNotesThatTieIntoMeasure(m_ticksMeasureDrawn);
				if (((m_flagsDrawStaff & 1) != 0
				  && m_fPrimaryView
				  && !m_fDrawViewAlt)
				  || TestForRightMargin1(XVNoteNextStaff()))
				{
					fStaffDone = true;
					break;
				}
				// If the boundary did not advance, a measure is forced once. A second stall ends
				// the staff, so the loop cannot repeat without progress.
				if (ticksCacheStart == m_ticksPerMeasureDrawn + m_ticksMeasureDrawn)
				{
					ErrMgr.DebugAssertFalseUlc(1221);
					if (fWrappedMeasure)
					{
						fStaffDone = true;
						break;
					}
					BufMeasureAllViews(ticksCacheStart);
					fWrappedMeasure = true;
				}
			}

			// When done, a final measure is buffered at the end of the measure being read, unless
			// the next measure kind is 1.
			if (fStaffDone && m_iMeasureKindNext != 1)
			{
				BufMeasure(m_ticksPerMeasureScan + m_ticksMeasureRead);
				return;
			}
			// Runs when the scan reached m_ticksStopAt within the boundary. The next entry's
			// measure kind, with bit 32 masked, decides whether to flush at the stop tick.
			if (ticks >= (ticksMinMeasureStart = m_ticksStopAt) && ticksMinMeasureStart <= ticksCacheStart)
			{
				int inaNext = m_inaNextDraw;
				if (inaNext < m_cNoteAttrSorted && inaNext >= 0)
				{
					int iMeasureKind = m_rgNoteAttr[inaNext].iMeasureKind & ~32;
					if ((iMeasureKind & 4) != 0 || iMeasureKind == 8 || iMeasureKind == 16)
						BufFlush(ticksMinMeasureStart, true);
				}
				if (m_ticksLastMeasure <= ticksCacheStart)
					SetRollback();
			}
		}

		/// <summary>
		/// Writes beam bits 256 and 16 (mask 272) from attribute bits 128 and 64. Attribute 0 gives
		/// 256, 128|64 gives 16, and 128 or 64 alone gives 0.
		/// </summary>
		private void ToggleBeamToNext(int ina, AsNative.MidiEvent ev)
		{
			int flagsEv = 0;
			int ia;
			short flags;
			short flagsAttr = m_rgNoteAttr[ina].flagsAttr;
			flags = (short) (flagsAttr & 128);
			if (flags == 0)
				ia = 0;
			else
				ia = 1;
			if (ia == ((flagsAttr & 64) >> 6))
			{
				flagsEv = 256;
				if (flags != 0)
					flagsEv = 16;
			}
			TrkUtil.SetNoteFlagsEv(ev, 272, flagsEv);
		}

		/// <summary>
		/// When attribute bit 1 is set, the note is split in two at a break tick. Otherwise the
		/// note-on found by ITrkEvOfTiedNote is merged through InsertTieBreak1.
		/// </summary>
		private void ToggleTieToNext(int ina, AsNative.MidiEvent ev)
		{
			AsNative.MidiEvent ev3, ev1;
			int ticks, ticksOff, s, hr, index, iTrkEvTied;
			int pitch, chan, vol, note, offset, vol1, chan1;
			bool fStaccato;
			int ticksMeasureStart = 0;
			if (ina < 0 || ev == null)
				return;
			int ticksDrawn = m_rgNoteAttr[ina].ticksDrawn;
			int ticksPerMeasure = TrkUtil.TrackTicksPerMeasure1(m_trk, ticksDrawn, ref ticksMeasureStart);
			ticks = ev.GetTicks(out hr);
			// Splits at the measure end when the matching note-off lies beyond it, or at the tick
			// of a sequencer-specific 13 event standing in for the note-off.
			if ((m_rgNoteAttr[ina].flagsAttr & 1) != 0)
			{
				ticksOff = ticksMeasureStart + ticksPerMeasure;
				pitch = TrkUtil.NoteOfEvent(ev);
				vol = TrkUtil.NoteVol(ev);
				chan = TrkUtil.NoteChan(ev);
				fStaccato = false;
				ev3 = TrkUtil.EvMatchingNoteOff(ev);
				if (ev3 == null)
				{
					ErrMgr.DebugAssertFalseUlc(12290);
				}
				else
				{
					if (ev3.GetTicks(out hr) > ticksOff)
					{
						ticks = ticksOff;
					}
					else if (TrkUtil.IsSeqSpecificEvent(ev3, 13))
					{
						// Saves the index before deleting ev3, so the event that followed ev3 can
						// be read again at index s and removed when staccato.
						s = ev3.GetIndex(out hr);
						fStaccato = TrkUtil.GetStaccatoEv(ev3);
						ticks = ev3.GetTicks(out hr);
						TrkUtil.EventDelete(ev3);
						if (fStaccato)
						{
							ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(m_trk, s, ref ev3));
							TrkUtil.IsSeqSpecificEvent(ev3, 14);
							TrkUtil.EventDelete(ev3);
						}
					}
					// Inserts a note-off and a fresh note-on with the same channel, pitch and
					// volume at the split tick. A staccato marker (kind 14) is then re-added after
					// the new note-on.
					TrkUtil.InsertMidiEvent1(m_trk, ticks, 0x8000, chan, pitch, 0);
					index = TrkUtil.InsertMidiEvent1(m_trk, ticks, 0x9000, chan, pitch, vol);
					if (fStaccato)
					{
						ErrMgr.MsgIfHresult(m_trk.EventAtOffset(index, out ev));
						if (ev == null)
						{
							ErrMgr.DebugAssertFalseUlc(12291);
						}
						else
						{
							ev.GetKind(out hr);
							TrkUtil.InsertMetaEventAfter(ev, 0, 0xff7f, TrkUtil.SeqSpecific(14));
						}
					}
				}
			}
			else if ((iTrkEvTied = ITrkEvOfTiedNote(ev, ina)) >= 0)
			{
				ev1 = TrkUtil.EvMatchingNoteOff(ev);
				if (ev1 == null)
				{
					ErrMgr.DebugAssertFalseUlc(12292);
				}
				else
				{
					offset = 0;
					// Keeps the note-off index only for a real 0x8000 note-off. When the tied
					// note-on comes earlier, deleting it first shifts the note-off down one: tied
					// at 10 and note-off at 14 means it is deleted at 13.
					if ((ev1.GetKind(out hr) & 0xf000) == 0x8000)
					{
						offset = ev1.GetIndex(out hr);
						if (iTrkEvTied < offset)
							offset = offset - 1;
					}
					ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(m_trk, iTrkEvTied, ref ev));
					ticksDrawn = ev.GetTicks(out hr);
					note = TrkUtil.NoteOfEvent(ev);
					vol1 = TrkUtil.NoteVol(ev);
					chan1 = TrkUtil.NoteChan(ev);
					fStaccato = TrkUtil.GetStaccato(m_trk, iTrkEvTied);
					if (TrkUtil.GetNoteFlagsEv(ev) != 0)
					{
						s = ev.GetIndex(out hr);
						TrkUtil.SetNoteFlagsEv(ev, -1, 0);
						ErrMgr.MsgIfHresult(m_trk.Event(s, 1, out ev));
						if (ev == null)
							return;
						ev.GetKind(out hr);
					}
					TrkUtil.EventDelete(ev);
					// An offset of 0 means no note-off was recorded, so nothing further is
					// deleted.
					if (offset != 0)
					{
						ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(m_trk, offset, ref ev1));
						if (ev1 != null)
						{
							ev1.GetKind(out hr);
							TrkUtil.EventDelete(ev1);
						}
					}
					index = TrkUtil.InsertTieBreak1(m_trk, ticksDrawn, note, vol1, chan1);
					if (fStaccato)
					{
						ErrMgr.MsgIfHresult(m_trk.EventAtOffset(index, out ev));
						if (ev == null)
						{
							ErrMgr.DebugAssertFalseUlc(12293);
						}
						else
						{
							TrkUtil.IsSeqSpecificEvent(ev, 13);
							TrkUtil.InsertMetaEventAfter(ev, 0, 0xff7f, TrkUtil.SeqSpecific(14));
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the track index of a same-pitch note-on that continues this note, or -1. The
		/// note event must have State bit 16.
		/// </summary>
		private int ITrkEvOfTiedNote(AsNative.MidiEvent ev, int ina)
		{
			int note, hr, ticksEnd, ticksNextMeasure;
			AsNative.ITrack trk;
			note = TrkUtil.NoteOfEvent(ev);
			int ticksThis = m_rgNoteAttr[ina].ticksDrawn;
			int ticksPerMeasure = TrkUtil.TrackTicksPerMeasure1(m_trk, ticksThis);
			ticksNextMeasure = TrkUtil.TrackMeasureStart1(m_trk, ticksThis) + ticksPerMeasure;

			if ((ev.State & 16) == 0)
				return -1;
			// A note reaching the next measure start is matched only against events exactly at
			// that tick. For example, with 1920 ticks per measure, a note at 1440 lasting 480 ends
			// at 1920, and the search runs at 1920.
			if (ev.GetTicks(out hr) + TrkUtil.NoteDuration(ev) >= ticksNextMeasure)
			{
				if ((trk = m_trk) != null)
				{
					if (ticksNextMeasure == 0)
						ev = TrkUtil.TrackFirstEvent1(trk);
					else
						ev = TrkUtil.TrackFirstEventAtOrAfter1(trk, ticksNextMeasure);
				}
				else
					ev = null;
				while (ev != null)
				{
					// The search ends at the 0xffff kind or once events pass the measure start.
					if (ev.GetKind(out hr) == 0xffff || ev.GetTicks(out hr) > ticksNextMeasure)
						return -1;
					if ((ev.GetKind(out hr) & 0xf000) == 0x9000
							&& ev.GetP1(out hr) == note)
					{
						return ev.GetIndex(out hr);
					}
					TrkUtil.EvAdvanceToNextEvent(ref ev);
				}
				return -1;
			}
			if (m_rgNoteAttr[ina].iTrkEv == -1)
				return -1;

			// Within a measure, the search starts at the first event at or after the note end and
			// spans ticksDurQ past that event's tick.
			ticksEnd = ev.GetTicks(out hr) + TrkUtil.NoteDuration(ev);
			ev = FirstEventAtOrAfter(ticksEnd);
			NOTEATTR[] rgNoteAttr = m_rgNoteAttr;
			ticksEnd = ev.GetTicks(out hr) + rgNoteAttr[ina].ticksDurQ;
			if (ev != null && ev.GetKind(out hr) != 0xffff)
			{
				do
				{
					if (ev.GetTicks(out hr) > ticksEnd)
						return -1;
					if (TrkUtil.IsNoteOn(ev) && TrkUtil.NoteOfEvent(ev) == note)
						return ev.GetIndex(out hr);
					TrkUtil.EvAdvanceToNextEvent(ref ev); 
				} while (ev.GetKind(out hr) != 0xffff);
			}
			return -1;
		}

		/// <summary>
		/// Rescales time so that the span from the time-signature start (iTrkEv) to the new measure
		/// start fits ticksTs. For example, with ticksTs 1920, iTrkEv 0 and a new start of 1440,
		/// the ratio is 1.333 and the cursor moves to 1920.
		/// </summary>
		private void StretchCompressToStartOfMeasure(int ticksNewStartOfMeasure,
			[MarshalAs(UnmanagedType.U1)]bool fStretch, [MarshalAs(UnmanagedType.U1)]bool fAllTracks)
		{
			int ticks1, iTrkEv = 0, ticksTs = 0, num = 0, denom = 0, ticksVel = 0;
			AsNative.ITrack trk;
			double ratio;
			string szUndoPayload;
			bool has_DiffTime = false;
			TrkUtil.TrackTimeSig1(m_trk, ticksNewStartOfMeasure, ref denom, ref ticksVel, 
				ref ticksTs, ref iTrkEv, ref num, ref has_DiffTime);
			if (fStretch)
				szUndoPayload = "Stretch";
			else
				szUndoPayload = "Compress";
			// Undo is captured before the track changes.
			MyCaptureUndo(szUndoPayload);
			if (fStretch)
			{
				ratio = (double) ticksTs/(ticksNewStartOfMeasure - iTrkEv);
				ticks1 = iTrkEv + ticksTs;
			}
			else
			{
				// Compress re-reads the time signature just before iTrkEv, so the ratio is
				// measured from the previous signature's start.
				TrkUtil.TrackTimeSig1(m_trk, iTrkEv - 1, ref denom, ref ticksVel, 
					ref ticksTs, ref iTrkEv, ref num, ref has_DiffTime);
				ratio = (double) ticksTs/(ticksNewStartOfMeasure - iTrkEv);
				ticks1 = iTrkEv;
			}
			// Passes a null track instead of m_trk when fAllTracks is set.
			trk = fAllTracks ? null : m_trk;
			TrkUtil.TrackScaleTime((AsNative.MidiSequence)null, trk, ratio, iTrkEv, ticksNewStartOfMeasure);
			PosMgr.SetPosTicks(ticks1);
			m_ticksSelEnd = -1;
		}

		/// <summary>Record xv => ticksNote, don't allow window-sorted notes to straddle left margin</summary>
		private void RecordXvOfTicks(float xvNote, int ticksNote)
		{
			// Screen drawing clamps x to the view width. Printing and hidden drawing keep the raw
			// x.
			if (!m_fToHidden && !m_fToPrinter && xvNote > m_xvWidth)
				xvNote = m_xvWidth;
			int intN = (int) (double) xvNote;
			m_stShared.RecordXvOfTicks(intN, ticksNote);
			m_st.RecordXvOfTicks(intN, ticksNote);
		}
		/// <summary>Record xv of ticks... but only when not gridding</summary>
		private void RecordXvOfTicks1(float xvNote, int ticksNote)
		{
			// Negative x is clamped to 0, and nothing is recorded while m_nlenGrid is nonzero.
			if (xvNote < 0)
				xvNote = 0.0f;
			if (m_nlenGrid == 0)
				RecordXvOfTicks(xvNote, ticksNote);
		}
		/// <summary>Record xv of a measure</summary>
		private void RecordMeasureXvOfTicks(float xMeasure, int ticks)
		{
			int intN = (int) (double) xMeasure;
			m_stShared.RecordMeasureXvOfTicks(intN, ticks);
			m_st.RecordMeasureXvOfTicks(intN, ticks);
		}
		private void RecordRollback([MarshalAs(UnmanagedType.U1)] bool fRecord)
		{
			m_stShared.RecordRollback(fRecord);
			m_st.RecordRollback(fRecord);
		}

		/// <summary>
		/// Inserts a decoration only when a staff form exists, then invalidates that form so the
		/// decoration is redrawn.
		/// </summary>
		private void DecorDrop1(int iDecor, int ticks, float xv, float yv, int xvWidthDelta)
		{
			float yv1;
			if (m_pformTrkStaff != null)
			{
				int ticks2 = -1;
				if (ChordUtil.IsDecorVariableWidthHeight(iDecor))
				{
					// Variable-size decorations get an end tick one measure after ticks.
					ticks2 = TrkUtil.TrackTicksPerMeasure1(m_trk, ticks) + ticks;
				}
				// Take the hit test xv, convert to xvStaff
				int xv2 = (int) (double) xv - m_pformTrkStaff.XvOfTicks(ticks) + 1;

				int veSilent; byte silent;
				// Decorations 22 to 28 snap y to the rest position for index iDecor-22. They use
				// the same single-clef or high-staff test as NoteRank.
				if (iDecor >= 22 && iDecor <= 28)
				{
					veSilent = MyIStaffOfY(yv);
					silent = m_cClefs == 1 || veSilent >= m_iStaffHighNote - 14
						? (byte)1 : (byte)0;
					yv = YofRest(iDecor - 22, silent != 0) - 8f;
				}
				// y is stored relative to m_yv2Staff + 8, with the lyrics band removed when the
				// point lies below it.
				yv1 = yv - (m_yv2Staff + 8f);
				if (yv1 > m_yvHeightLyricsCur && m_fDrawLyrics)
					yv1 = yv1 - m_yvHeightLyricsCur;
				TrkUtil.InsertDecoration1(m_trk, iDecor, ticks, ticks2, xv2, 
					(int) (double) yv1, xvWidthDelta);
				PageMgr.InvalidateWinIfVisible(m_pformTrkStaff);
			}
		}

		private void NoteAttrMenuBuildAndDispatch(int ina, [MarshalAs(UnmanagedType.U1)] bool fLyricsOnly, Point ptDisplayMenu)
		{
			if (!NoteAttrMenuBuild(ina, fLyricsOnly))
				return;

			// Marks a modal state while a non-MDI child window is visible, before the shared menu
			// is attached to the staff form and shown.
			if (MDI.NonMdiChildVisible())
				MDI.InModalDialog = true;

			m_pformTrkStaff.ContextMenuStrip = g.MDI.mnuNoteAttrBar;
			TrkStaff pform = m_pformTrkStaff;
			pform.ContextMenuStrip.Show(pform, ptDisplayMenu);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool NoteAttrMenuBuild(int inaMenu, [MarshalAs(UnmanagedType.U1)] bool fLyricOnly)
		{
			bool fNote = false, fEditable, fWholeClefs;
			bool fTieVis = false, fTieChecked = false, fLyricVis = false, fBarBeat = false, fStaccato = false;
			bool fStaccatoChecked = false;
			bool fCompress = false;
			int flagsAttr = 0;
			AsNative.MidiEvent ev = null;
 
			// m_inaMenu is stored before any early return, so menu handlers see the index even
			// when no menu is built.
			m_inaMenu = inaMenu;
			if (CopyMePage.IsActive())
				return false;

			if (inaMenu >= 0)
			{
				if (fLyricOnly)
				{
					AsNative.MidiEvent evLyric = null;
					if (FindLyric(m_rgNoteAttr[inaMenu].ticksQ, ref evLyric))
						fLyricVis = true;
				}
				else if (m_rgNoteAttr[inaMenu].iNote > 128)
				{
					fBarBeat = true;
				}
				else
				{
					int iTrkEv = m_rgNoteAttr[inaMenu].iTrkEv;
					if (iTrkEv < 0)
						return false;
					ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(m_trk, iTrkEv, ref ev));
					if (ev == null)
					{
						ErrMgr.DebugAssertFalseUlc(1224);
						return false;
					}
					if ((ev.State & 16) == 0)
					{
						ErrMgr.DebugAssertFalseUlc(1354);
						return false;
					}

					NOTEATTR[] rgNoteAttr = m_rgNoteAttr;
					flagsAttr = rgNoteAttr[inaMenu].flagsAttr;
					if ((flagsAttr & 2) != 0)
					{
						fStaccato = true;
						fStaccatoChecked = TrkUtil.GetStaccato(m_trk, rgNoteAttr[inaMenu].iTrkEvNoteOn);
					}
					if ((flagsAttr & 1) != 0)
					{
						fTieVis = true;
						fTieChecked = true;
					}
					else
					{
						if (ITrkEvOfTiedNote(ev, inaMenu) >= 0)
							fTieVis = true;
						fTieChecked = false;
					}
					fNote = true;
					int ticksDrawn = m_rgNoteAttr[inaMenu].ticksDrawn;
					// Compress is enabled only when the note's measure starts after tick 0, so
					// that a previous signature segment exists.
					if (ticksDrawn > 0 && TrkUtil.TrackMeasureStart1(m_trk, ticksDrawn) > 0)
						fCompress = true;
				}
			}
			fEditable = fNote || ClefSelected() != 0;
			// Whole-clef actions need a clef selection (CLEFSEL_Both) and no note.
			fWholeClefs = !fNote && ClefSelected() == CLEFSEL_Both;

			// Every item is hidden and enabled, except Undo, whose enabled state is kept. Each
			// item is then shown only for the current case.
			foreach (ToolStripItem item in g.MDI.mnuNoteAttrBar.Items)
			{
				item.Visible = false;
				if (item != g.MDI.mnuNoteAttr_Undo)
					item.Enabled = true;
			}
			g.MDI.mnuNoteAttr_Properties.Visible = fEditable && !NoteProps.IsEditFormVisible();
			g.MDI.mnuNoteAttr_Lengthen.Visible = fEditable;
			g.MDI.mnuNoteAttr_Shorten.Visible = fEditable;
			g.MDI.mnuNoteAttr_sep1.Visible = fEditable;
			g.MDI.mnuNoteAttr_TieToNext.Visible = fTieVis;
			g.MDI.mnuNoteAttr_TieToNext.Checked = fTieChecked;
			// Beam is shown for attribute bit 32 and checked for bit 128, the same bit
			// ToggleBeamToNext reads.
			g.MDI.mnuNoteAttr_BeamToNext.Visible = ((flagsAttr >> 5) & 1) != 0;
			g.MDI.mnuNoteAttr_BeamToNext.Checked = ((flagsAttr >> 7) & 1) != 0;
			g.MDI.mnuNoteAttr_Staccato.Visible = fStaccato;
			g.MDI.mnuNoteAttr_Staccato.Checked = fStaccatoChecked;
			g.MDI.mnuNoteAttr_MoveNoteToOtherClef.Visible = fNote;
			g.MDI.mnuNoteAttr_MoveNoteToOtherClef.Checked = 
				fNote && (m_rgNoteAttr[inaMenu].flagsEv & 8) != 0;
			g.MDI.mnuNoteAttr_MoveNoteAndHigherToNewTrack.Visible = fNote && m_iLoop == -1;
			g.MDI.mnuNoteAttr_Lyrics.Visible = fNote || (fLyricOnly && inaMenu >= 0);
			g.MDI.mnuNoteAttr_ShiftLyricsLeft.Visible = fLyricVis;
			g.MDI.mnuNoteAttr_ShiftLyricsRight.Visible = fLyricVis;
			g.MDI.mnuNoteAttr_ChordLabel.Visible = fNote;
			g.MDI.mnuNoteAttr_ArpeggiatedChord.Visible = fNote;
			g.MDI.mnuNoteAttr_ArpeggiatedChord.Checked = 
				fNote && (m_rgNoteAttr[inaMenu].flagsEv & 512) != 0;
			g.MDI.mnuNoteAttr_MidiEffects.Visible = fNote && AddinMgr.g_handlerPmix != null;
			g.MDI.mnuNoteAttr_Reverse.Visible = fWholeClefs;
			g.MDI.mnuNoteAttr_Transpose.Visible = fWholeClefs;
			g.MDI.mnuNoteAttr_Invert.Visible = fWholeClefs;
			g.MDI.mnuNoteAttr_ChangeOrDelAllOfThisNote.Visible = fNote;
			g.MDI.mnuNoteAttr_MoveToTrack.Visible = fEditable && m_iLoop == -1;
			g.MDI.mnuNoteAttr_PlaySelectionInALoop.Visible = fWholeClefs;
			g.MDI.mnuNoteAttr_sep2.Visible = fEditable;
			g.MDI.mnuNoteAttr_SplitInto2Notes.Visible = fNote;
			g.MDI.mnuNoteAttr_JoinWithPrevNote.Visible = fNote;
			g.MDI.mnuNoteAttr_JoinWithNextNote.Visible = fNote;
			g.MDI.mnuNoteAttr_StretchToStartOfMeasure.Visible = fNote;
			g.MDI.mnuNoteAttr_CompressToStartOfMeasure.Visible = fNote;
			g.MDI.mnuNoteAttr_CompressToStartOfMeasure.Enabled = fCompress;
			g.MDI.mnuNoteAttr_sep3.Visible = fNote;
			g.MDI.mnuNoteAttr_SelectAllTreble.Visible = m_cClefs > 1;
			g.MDI.mnuNoteAttr_SelectAllBass.Visible = m_cClefs > 1;
			g.MDI.mnuNoteAttr_SelectAll.Visible = true;
			g.MDI.mnuNoteAttr_Undo.Visible = true;
			g.MDI.mnuNoteAttr_Redo.Visible = true;
			g.MDI.mnuNoteAttr_Delete.Visible = fEditable || fBarBeat;
			g.MDI.mnuNoteAttr_Cut.Visible = m_ticksSelEnd != -1 || fBarBeat;
			g.MDI.mnuNoteAttr_Copy.Visible = m_ticksSelEnd != -1 || fBarBeat;
			g.MDI.mnuNoteAttr_Paste.Visible = ClipUtl.ClipboardHasMidiData(true);
			return true;
		}

		/// <summary>Is the point inside the selected range of ticks?</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool InSelectedRange(float xv, float yv)
		{
			int ticksSelStart = m_ticksSelStart;
			// An empty selection (start equal to end) is reset to -1, as a side effect.
			if (ticksSelStart == m_ticksSelEnd)
				m_ticksSelEnd = -1;
			int ticksSelEnd = m_ticksSelEnd;
			if (ticksSelEnd == -1)
				return false;

			int ticksLow, ticksHigh;
			// Start and end may be in either order.
			if (ticksSelStart > ticksSelEnd)
			{
				ticksLow = ticksSelEnd;
				ticksHigh = ticksSelStart;
			}
			else
			{
				ticksLow = ticksSelStart;
				ticksHigh = ticksSelEnd;
			}
			StaffTime st = m_stShared;
			return xv >= st.XvOfTicks(ticksLow)
				&& xv <= st.XvOfTicks(ticksHigh)
				&& yv >= m_yvSelTop
				&& yv <= m_yvSelBottom + m_yvHeight;
		}

		/// <summary>
		/// Selection sort of entries from m_inaNextDraw onward, by ticksQ and then NoteRank. Only
		/// entries with iMeasureKind 0 are compared or swapped, so measure entries keep their
		/// positions.
		/// </summary>
		private void SortNotesByTimeAndPitch()
		{
			int n1, n2;
			int noteRank;
			NOTEATTR[] rgNoteAttr;
			int iNote2;
			int ia2, nN, nW, cqi;
			ia2 = m_inaNextDraw;
			cqi = m_cNoteAttrSorted;
			for (iNote2 = ia2 + 1; ia2 < cqi; ia2++, iNote2++)
			{
				n1 = ia2;
				rgNoteAttr = m_rgNoteAttr;
				if (rgNoteAttr[ia2].iMeasureKind == 0)
				{
					noteRank = NoteRank(ia2);
					if (iNote2 < cqi)
					{
						for (n2 = iNote2; n2 < cqi; n2++)
						{
							if (rgNoteAttr[n2].iMeasureKind != 0)
								continue;

							nW = NoteRank(n2);
							nN = rgNoteAttr[n2].ticksQ - rgNoteAttr[n1].ticksQ;
							if (nN < 0 || (nN == 0 && nW < noteRank))
							{
								n1 = n2;
								noteRank = nW;
							}
						}
						if (n1 != ia2) 
							SwapEntries(ia2, n1);
					}
				}
				// Re-reads the count on each pass.
				cqi = m_cNoteAttrSorted;
			}
		}

		private int NoteRank(int ina)
		{
			NOTEATTR[] pno = m_rgNoteAttr;
			int noteRank = pno[ina].iNote;
			int flagsForce = pno[ina].flagsForce;
			int iStaffOShifted = pno[ina].iStaffOShifted;
			// Adds 128 for a single-clef staff, for force bit 4, or for an unforced (no bit 8)
			// note at or above m_iStaffHighNote - 14. At equal ticks such notes sort after the
			// rest; for example, 60 becomes 188.
			if (m_cClefs == 1
				|| (flagsForce & 4) != 0
				|| ((flagsForce & 8) == 0 && iStaffOShifted >= m_iStaffHighNote - 14))
				noteRank += 128;
			return noteRank;
		}
	}
}
