/*
 * Buffers barline entries and groups the notes of each measure into beams for drawing a staff.
 * BufMeasure finds or appends a barline entry in m_rgNoteAttr at a tick and merges the pending
 * measure kind into it. BufSortMeasure then works on the unsorted tail from m_cNoteAttrSorted to
 * m_cNoteAttrTotal: it may split overlapping notes, picks stems for notes on the middle staff
 * position, assigns notes to tuplet or plain beams, repairs beams over several rounds, sorts, and
 * sets continuation bits. Beams live in m_rgBeam, where ina1st < 0 marks a free slot, and each
 * note points back to its beam through iBeam. Tossing a note out of a beam flags it with 0x200 and
 * lowers m_inaReAssign, so the repair loop can place it again.
 */
using IAddins;
using System;
using addUtil;
using System.Windows.Forms;

namespace astudio
{
	public partial class ViewStaff : IViewStaffPrint
	{
		// START viewStaff.cs
		private int BufMeasure(int ticks)
		{
			// Set once ticks passes m_ticksStart; it is never cleared here.
			if (ticks > m_ticksStart)
				m_fGotOneWholeMeasure = true;
			int ina;

			// Scans backward from the newest entry for a barline (iMeasureKind != 0) already at
			// exactly ticks. It stops at the first earlier entry, so only the tail with ticksQ >=
			// ticks is searched. When the loop runs out, ina also ends at -1.
			for (ina = m_cNoteAttrTotal - 1; ina >= 0; ina--) {
				int ticksQ = m_rgNoteAttr[ina].ticksQ;
				if (ticksQ < ticks) {
					ina = -1;	// no barline at ticks yet
					break;
				}
				else if (ticksQ == ticks && m_rgNoteAttr[ina].iMeasureKind != 0) {	// 1st barline has same ticks as start as of staff (e.g. 00)
					// Reusing a barline already below m_inaNextDraw raises a debug assertion, but
					// the entry is still reused.
					if (ina < m_inaNextDraw)
						ErrMgr.DebugAssertFalseUlc(51961, m_iTrackSave, ina);
					break;
				}
			}

			if (ina < 0) { // we add a measure
				ina = BufAlloc(true);
				// When the new barline is the only unsorted entry, it counts as sorted at once;
				// otherwise it stays in the tail for BufSortMeasure.
				if (m_cNoteAttrTotal == (m_cNoteAttrSorted + 1))
					m_cNoteAttrSorted = m_cNoteAttrTotal;	// so that we can call SortMeasure to draw in real time 
				// A fresh barline starts with kind 1, which the merge below clears and replaces
				// with m_iMeasureKindNext.
				m_rgNoteAttr[ina].accidental = 100;
				m_rgNoteAttr[ina].iStaff = 100;
				m_rgNoteAttr[ina].iStaffOShifted = 100;
				m_rgNoteAttr[ina].iMeasureKind = 1;
				m_rgNoteAttr[ina].flagsAttr = 0;
			}
			// If the pending kind has 0x08 or 0x10, bits 0x02 and 0x04 of the existing kind are
			// dropped; otherwise, if the existing kind already has any of 0x02-0x10, the pending
			// kind is discarded. Example: existing 0x02 with pending 0x01 gives pending 0, then
			// (0x02 & 0x3E) | 0 = 0x02.
			if ((m_iMeasureKindNext & 0x18) != 0)
				m_rgNoteAttr[ina].iMeasureKind = (short)(m_rgNoteAttr[ina].iMeasureKind & ~0x06);
			else if ((m_rgNoteAttr[ina].iMeasureKind & 0x1E) != 0)
				m_iMeasureKindNext = 0;

			// Bit 0x01 and bits above 0x20 are cleared first, so bit 0x01 survives only if the
			// pending kind carries it.
			m_rgNoteAttr[ina].iMeasureKind = (short)(m_rgNoteAttr[ina].iMeasureKind & 0x3E);
			m_rgNoteAttr[ina].iMeasureKind = (short)(m_rgNoteAttr[ina].iMeasureKind | m_iMeasureKindNext);

			// The next staff style is consumed here and reset to -1, so it applies to one barline
			// only.
			m_rgNoteAttr[ina].xvOffsetAcc = (short)m_iStaffStyleNextBuf;
			m_iStaffStyleNextBuf = -1;
			// A barline has zero duration and no beam or track event; its raw and quantized ticks
			// are equal.
			m_rgNoteAttr[ina].ticksQ = ticks;
			m_rgNoteAttr[ina].ticksNoteRaw = ticks;
			m_rgNoteAttr[ina].ticksDurQ = 0;
			m_rgNoteAttr[ina].ticksDurRaw = 0;
			m_rgNoteAttr[ina].iBeam = -1;
			m_rgNoteAttr[ina].nlen = 0;
			m_rgNoteAttr[ina].iNote = 0;
			m_rgNoteAttr[ina].iTrkEv = -1;

			// When bit 0x40 is set, the pending kind carries over unchanged to the next call.
			if ((m_flagsDrawStaff & 0x40) == 0) // one only mark needed for the entire measure
				m_iMeasureKindNext = 1;
			return ina;
		}

		/// <summary>
		/// Phases run in a fixed order: overlap splitting, stem choice, beam assignment, beam
		/// repair rounds, sorting, trimming at ticksMeasureNext, and continuation bits. Beams left
		/// open by earlier calls are repaired again here.
		/// </summary>
		private void BufSortMeasure(int ticksMeasureNext)
		{
			int ina;
			NOTEATTR[] rgNoteAttr = m_rgNoteAttr;

			// SetStemUp beam ticks be aligned to the most frequentlyed used note len in measure
			if (RegUtilAs.TestRegBit(219))
			{
				// Only plain notes are considered: kind 0, iNote < 128 and nlen < 14.
				// m_cNoteAttrTotal is re-read on each pass, so pieces that BufNote appends below
				// are examined too.
				for (ina = m_cNoteAttrSorted; ina < m_cNoteAttrTotal; ++ina)
				{
					// Re-read on each pass so the local reference follows m_rgNoteAttr after
					// earlier BufNote calls.
					rgNoteAttr = m_rgNoteAttr;
					// not an emphemral note after sort
					if (rgNoteAttr[ina].iMeasureKind != 0 // Note iMeasureKind has been set at ModelsToBarsStandard
						|| rgNoteAttr[ina].iNote >= 128 || rgNoteAttr[ina].nlen >= 14)
						continue;
					int ticksQ0 = rgNoteAttr[ina].ticksQ;
					int ticksDurQ0 = rgNoteAttr[ina].ticksDurQ;
					// find possible notes
					for (int ina2 = ina + 1; ina2 < m_cNoteAttrTotal; ++ina2)
					{
						rgNoteAttr = m_rgNoteAttr;
						int nlen2 = rgNoteAttr[ina2].nlen;
						int ticksQ2 = rgNoteAttr[ina2].ticksQ;
						int ticksDurQ2 = rgNoteAttr[ina2].ticksDurQ;
						if (rgNoteAttr[ina2].iMeasureKind == 0 && rgNoteAttr[ina2].iNote < 128
							&& nlen2 < 14 && IsNoteAttrUpperClef(ina) == IsNoteAttrUpperClef(ina2))
						{
							int ina1, ticksQ1, ticksDurQ1, ticksDurQNew;
							// Partial overlap, where note2 starts inside note0. Example: note0 at
							// 0 lasting 480 and note2 at 240. Note0 is cut to 240 (ticksDurQNew),
							// and its remaining 240 ticks are to be rebuffered starting at 240.
							if (ticksQ0 < ticksQ2 && ticksDurQ0 + ticksQ0 > ticksQ2)
							{
								ina1 = ina;
								ticksQ1 = ticksQ2; ticksDurQ1 = (ticksDurQ0 - ticksQ2) + ticksQ0;	// note2 will covert note1
								ticksDurQNew = (ticksQ2 - ticksQ0);
							}
							else if (ticksQ0 == ticksQ2)
							{
								// For the same start, the longer note is cut to the shorter one's
								// length, and its rest starts where the shorter one ends. Example:
								// 0/480 against 0/240 cuts the first to 240 and rebuffers 240
								// ticks at 240.
								if (ticksDurQ0 > ticksDurQ2) // note1 will cover note2
								{
									ina1 = ina;
									ticksQ1 = ticksQ0 + ticksDurQ2; ticksDurQ1 = ticksDurQ0 - ticksDurQ2;
									ticksDurQNew = ticksDurQ2;
								}
								else if (ticksDurQ2 > ticksDurQ0) // note 2 will cover note1
								{
									ina1 = ina2;
									ticksQ1 = ticksQ0 + ticksDurQ0; ticksDurQ1 = ticksDurQ2 - ticksDurQ0;
									ticksDurQNew = ticksDurQ0;
								}
								else
									continue; // convert to a single note is more complex than the benefit here
							}
							else
								continue; // convert to a single note is more complex than the benefit here
							if (ina1 >= 0)
							{
								// Remove the note1
								int iNote;
								iNote = rgNoteAttr[ina1].iNote;
								int iNoteRaw = rgNoteAttr[ina1].iNoteRaw;
								int iTrkEv = rgNoteAttr[ina1].iTrkEv;
								int ina1ToUse = ina1;

								// add extend to note2
								if (ticksDurQ1 >= m_ticksMinNote)
								{
									// Nothing changes unless the remainder reaches m_ticksMinNote;
									// shorter remainders leave both notes as they were.
									rgNoteAttr[ina1].ticksDurQ = ticksDurQNew;
									m_rgNoteAttr[ina1].ticksDurRaw = ticksDurQNew; // revert back buffered value for BufNote
									// Refreshed so that later comparisons against ina use its cut
									// length when ina1 is ina.
									ticksDurQ0 = m_rgNoteAttr[ina].ticksDurQ;
									// nlen is recomputed with bits 0x0E of the track flags cleared
									// and 0x30 set. flagsForce bit 0x10 then follows NoteLen's
									// tuplet result.
									int flags = (m_flagsNlenForTrack & ~0x0E) | 0x30;
									bool fTuplet = false;
									int ticksExtra = 0;
									int ticksDuration = (int)m_quant.NoteLen(ticksDurQNew, flags, ref fTuplet, ref ticksExtra);
									if (fTuplet)
										rgNoteAttr[ina1].flagsForce = (short)(rgNoteAttr[ina1].flagsForce | 0x10);
									else if ((rgNoteAttr[ina1].flagsForce & 0x10) != 0)
										rgNoteAttr[ina1].flagsForce = (short)(rgNoteAttr[ina1].flagsForce & ~0x10);// means it's not the final nlen
									m_rgNoteAttr[ina1].nlen = (short)ticksDuration;
									int ticksDurQFromLenNote = Quantize.DurationOfNlen((int)ticksDuration, fTuplet);
									// Ticks of the cut length not covered by the nlen become a
									// separate note, starting where the nlen's duration ends.
									// ina1Second is m_cNoteAttrTotal read before that BufNote
									// call, and the final remainder then follows it instead of
									// ina1.
									if (ticksExtra >= m_ticksMinNote)
									{
										// another
										ticksDurQFromLenNote += m_rgNoteAttr[ina1].ticksQ;
										int ina1Second = m_cNoteAttrTotal;
										ChangeInaTiePrev(ina1, ina1Second);	// ina1 may have tie prior that goes to ina1Second
										m_sn.SetIna(iNote, ina1);
										BufNote(iNoteRaw, iNote, ticksDurQFromLenNote, ticksExtra, 0, iTrkEv, true, false);
										ina1ToUse = ina1Second;	// the last buf
									}
									ChangeInaTiePrev(ina1ToUse, m_cNoteAttrTotal);	// ina1 may have tie prior that goes to ina1Second
									m_sn.SetIna(iNote, ina1ToUse);
									// The overlap remainder is buffered last, after
									// ChangeInaTiePrev and m_sn.SetIna point at its predecessor.
									BufNote(iNoteRaw, iNote, ticksQ1, ticksDurQ1, 0, iTrkEv, true, false);
								}
							} // else none covered
						}
					}			
				}
			}

			rgNoteAttr = m_rgNoteAttr;
			// The stem of a note on the middle position is decided by notes with the same tick,
			// length and kind. iLineHigh starts 12 above the middle and iLineLow 13 below. With no
			// neighbours, 12 > 13 is false and the stem goes up. With neighbours at middle+5 and
			// middle-3, 5 > 3 and the stem goes down.
			for (ina = m_cNoteAttrSorted; ina < m_cNoteAttrTotal; ++ina) {
				if (m_rgNoteAttr[ina].iStaffOShifted == m_iStaffMidStaff)	// notew can be droppped down half staf above top
				{
					bool fStemUp = true;
					int line;
					int iLineHigh = m_iNoteMidStaff + 12;
					int iLineLow = m_iNoteMidStaff - 13;	// bigger distance between together and not together
					// find out the near top high and low
					for (int inaOther = m_cNoteAttrSorted; inaOther < m_cNoteAttrTotal; ++inaOther) {
						if (ina != inaOther && m_rgNoteAttr[ina].ticksQ == m_rgNoteAttr[inaOther].ticksQ
							&& m_rgNoteAttr[ina].nlen == m_rgNoteAttr[inaOther].nlen && m_rgNoteAttr[ina].iMeasureKind == m_rgNoteAttr[inaOther].iMeasureKind)
						{
							line = m_rgNoteAttr[inaOther].iNote;
							if (line < 128) // if we don't do this test, __int8 0x80 will be interterfore the calcualtion
								if (m_rgNoteAttr[inaOther].iStaffOShifted > m_iStaffMidStaff)
								{
									if (iLineHigh > line)
										iLineHigh = line;
								}
								else
								{
									if (iLineLow < line)
										iLineLow = line;
								}
						}
					}
					// flagsForce 0x01 forces the stem down before the flagsEv 0x08 inversion. Up
					// sets 0x04 and down sets 0x08.
					if ((iLineHigh - m_iNoteMidStaff) > (m_iNoteMidStaff - iLineLow) || (rgNoteAttr[ina].flagsForce & 0x01) != 0)
						fStemUp = false;
					if ((rgNoteAttr[ina].flagsEv & 0x08) != 0) // bar represents this way
						fStemUp = !fStemUp;
					if (fStemUp)
						m_rgNoteAttr[ina].flagsForce = (short)(m_rgNoteAttr[ina].flagsForce | 0x04);
					else
						m_rgNoteAttr[ina].flagsForce = (short)(m_rgNoteAttr[ina].flagsForce | 0x08);

				}
			}
					
			// Each qualifying note joins a beam chosen by BeamAssignNoteAttr, or else opens its
			// own. BeamAddNote must directly follow BeamAlloc, because a slot with no note is
			// handed out again.
			for (ina = m_cNoteAttrSorted; ina < m_cNoteAttrTotal; ++ina) {
				if (m_rgNoteAttr[ina].iMeasureKind == 0 // not an emphemral note after sort
					&& m_rgNoteAttr[ina].iNote < 256
					&& (m_rgNoteAttr[ina].nlen > 2 || (m_rgNoteAttr[ina].flagsEv & 0x400) != 0)) {
					if (BeamAssignNoteAttr(ina) < 0) {
						int iBeam = BeamAlloc();
						BeamAddNote(iBeam, ina);
					}
				}
			}
			m_cNoteAttrSorted = m_cNoteAttrTotal;

			// At most five rounds run, ending early when a round joins or splits nothing.
			int nTimes = 0;
			do {
				int iStart;
				bool fPassed = false;
				int iBeam;

				// Steps 1 to 4 visit beams with septuplet, quintuplet, triplet and then duplet
				// masks. Step 5 visits every open beam, so tuplet beams are handled twice per
				// round.
				for (int flags_iStep = 0x01; flags_iStep <= 0x05; ++flags_iStep)
				{
				for (iBeam = 0; iBeam < m_cBeams; iBeam++)
				{
					// Reset for each beam so that only notes tossed while handling this beam are
					// revisited below.
					m_inaReAssign = -1;
					if (m_rgBeam[iBeam].ina1st >= 0 && (m_rgBeam[iBeam].flags & 0x01) == 0)
					{
						bool fStepMatch;
						switch (flags_iStep)
						{
							case 0x01:
								fStepMatch = m_rgBeam[iBeam].maskSeptuplets != 0;
								break;
							case 0x02:
								fStepMatch = m_rgBeam[iBeam].maskQuintuplets != 0;
								break;
							case 0x03:
								fStepMatch = m_rgBeam[iBeam].maskTriplets != 0;
								break;
							case 0x04:
								fStepMatch = m_rgBeam[iBeam].maskDuplets != 0;
								break;
							case 0x05:		// non-tuplet beam
								fStepMatch = true;
								break;
							default:
								fStepMatch = false;
								break;
						}
						if (fStepMatch)
						{
							if (BeamSplitClefs(iBeam))
								fPassed = true;
							if (m_rgBeam[iBeam].ina1st >= 0)
								BeamFilter(iBeam);
							// From the lowest tossed index onward, each note flagged 0x200 is
							// unflagged, and a tuplet length is requantized as a plain note. The
							// note may then join a plain beam in the same clef, before or after a
							// member. A join or a clef split requests another round.
							for (iStart = m_inaReAssign; iStart >= 0 && iStart < m_cNoteAttrTotal; ++iStart) {
								rgNoteAttr = m_rgNoteAttr;
								int flagsAttr = rgNoteAttr[iStart].flagsAttr;
								if ((flagsAttr & 0x200) != 0) {
									rgNoteAttr[iStart].flagsAttr = (short)(flagsAttr & ~0x200);
									if (rgNoteAttr[iStart].nlen >= 14)
									{
										rgNoteAttr[iStart].flagsNlen = (short)(rgNoteAttr[iStart].flagsNlen & ~0x0E);	// not tuplet
										ReQuantizeNote(iStart);
									}
									if (m_rgNoteAttr[iStart].nlen > 2
										&& BeamTryToAddNonTuplet(iStart, 0x03) >= 0)
										fPassed = true;
								}
							}
						}
					}
				}
				}
				if (!fPassed)
					break;
			} while (++nTimes < 5);

			SortNotesByTimeAndPitch(); // the only safe way
			// The trim never goes below m_inaNextDraw.
			if (m_cNoteAttrSorted > m_inaNextDraw) {
				NOTEATTR[] rgNAttr = m_rgNoteAttr;
				do {
					int i = m_cNoteAttrSorted - 1;
					if (rgNAttr[i].ticksQ < ticksMeasureNext)
						break;
					m_cNoteAttrSorted = i; // notes at or past the next measure are left for the next staff
				} while (m_cNoteAttrSorted > m_inaNextDraw);
			}

			// For drawable plain notes with nlen 3 to 13, bits 0x20 and 0x40 are set when a
			// same-clef note of the same kind starts exactly where this one ends. Bit 0x80 is
			// added when that note shares its beam. Bit 0x40 is cleared again at a default split
			// point, and earlier bits are kept.
			for (ina = m_inaNextDraw; ina < m_cNoteAttrSorted; ina++) {
				NOTEATTR[] rgNoteAttr2 = m_rgNoteAttr;
				int flagsAttr = rgNoteAttr2[ina].flagsAttr;
				if (rgNoteAttr2[ina].iMeasureKind == 0) {	// e.g. original attr is MEASURE_KIND_NOTE
					short nlen = rgNoteAttr2[ina].nlen;
					if (nlen > 2 && nlen < 14) {	// we do not put notes len 1 or 2 in default beap because act group make them beamed
						int ticksEndOfNote = rgNoteAttr2[ina].ticksDurQ + rgNoteAttr2[ina].ticksQ;
						int iBeam = rgNoteAttr2[ina].iBeam;
						for (int j = ina + 1; j < m_cNoteAttrSorted; j++) {
							if (rgNoteAttr2[j].iMeasureKind == 0) {
								short nlen2 = rgNoteAttr2[j].nlen;
								if (nlen2 > 2 && nlen2 < 14 && ticksEndOfNote == rgNoteAttr2[j].ticksQ
									&& IsNoteAttrUpperClef(ina) == IsNoteAttrUpperClef(j)) {
									flagsAttr |= 0x20 | 0x40;
									if (iBeam >= 0 && iBeam == (int)rgNoteAttr2[j].iBeam)
										flagsAttr |= 0x80;
								}
							}
						}
						if (BeamTicksSplitByDefault(ticksEndOfNote))
							flagsAttr = flagsAttr & ~0x40;	// cut off
						rgNoteAttr2[ina].flagsAttr = (short)flagsAttr;
					}
				}
			}

			// Every live beam gets flag 0x01, so later repair rounds and BeamTryToAddNonTuplet
			// skip it.
			for (int iStart = 0; iStart < m_cBeams; iStart++) {
				if (m_rgBeam[iStart].ina1st >= 0)
					m_rgBeam[iStart].flags = (sbyte)(m_rgBeam[iStart].flags | 0x01);
			}
		}

		/// <summary>
		/// Event bits 0x01 and 0x02 pass through unchanged. Bit 0x08 off the middle position
		/// becomes 0x08 when iStaffOShifted &gt;= m_iStaffHighNote - 14, and 0x04 otherwise; these
		/// are the stem down/up bits BufSortMeasure uses. Example: with m_iStaffHighNote 40,
		/// position 26 gives 0x08 and 25 gives 0x04.
		/// </summary>
		private int FlagsForceOfFlagsEv(int flagsEv, int iStaffOShifted)
		{
			int flagForce = 0;
			if ((flagsEv & 0x01) != 0)
				flagForce = 0x01;
			if ((flagsEv & 0x02) != 0)
				flagForce |= 0x02;
			if ((flagsEv & 0x08) != 0 && iStaffOShifted != m_iStaffMidStaff)
			{
				if (iStaffOShifted >= m_iStaffHighNote - 14)
					flagForce |= 0x08;
				else
					flagForce |= 0x04;
			}
			return flagForce;
		}

		/// <summary>
		/// Rebuilds timing from the raw ticks: it quantizes start and duration in place, recomputes
		/// nlen, and sets or clears tuplet bit 0x10. flagsAttr 0x100 strips bits 0x0E only from the
		/// flags passed in. Callers wanting a plain result clear those bits in flagsNlen first.
		/// </summary>
		private void ReQuantizeNote(int ina)
		{
			m_rgNoteAttr[ina].ticksQ = m_rgNoteAttr[ina].ticksNoteRaw;
			m_rgNoteAttr[ina].ticksDurQ = m_rgNoteAttr[ina].ticksDurRaw;
			int flagsNlen = m_rgNoteAttr[ina].flagsNlen;
			if ((m_rgNoteAttr[ina].flagsAttr & 0x100) != 0)
				flagsNlen = (flagsNlen & ~0x0E);
			m_quant.QuantNote(ref m_rgNoteAttr[ina].ticksQ, ref m_rgNoteAttr[ina].ticksDurQ, flagsNlen);
			bool fTuplet = false;
			int ticksExtra = 0;
			m_rgNoteAttr[ina].nlen = (short)m_quant.NoteLen(m_rgNoteAttr[ina].ticksDurQ, 1, ref fTuplet, ref ticksExtra);
			m_rgNoteAttr[ina].flagsForce = (short)(m_rgNoteAttr[ina].flagsForce & ~0x10);
			if (fTuplet)
				m_rgNoteAttr[ina].flagsForce = (short)(m_rgNoteAttr[ina].flagsForce | 0x10);
		}

		/// <summary>
		/// Shrinks a live beam's range to its first and last notes that still point at iBeam. If
		/// none do, both ends become -1, which also frees the slot.
		/// </summary>
		private void BeamSet1stLast(int iBeam)
		{
			if (m_rgBeam[iBeam].ina1st >= 0)
			{
				int ina;
				int inaFirst = -1;
				int inaLast = -1;

				for (ina = m_rgBeam[iBeam].ina1st; ina <= m_rgBeam[iBeam].inaLast; ++ina)
				{
					if (m_rgNoteAttr[ina].iBeam == iBeam)
					{
						if (inaFirst < 0) inaFirst = ina;
						inaLast = ina;
					}
				}
				m_rgBeam[iBeam].ina1st = (short)inaFirst;
				m_rgBeam[iBeam].inaLast = (short)inaLast;
			}
		}

		/// <summary>
		/// Returns the beam the note was put in, or -1. Tuplet lengths (nlen &gt;= 14) and flagsEv
		/// 0x400 notes are first matched to tuplet beams. Other notes, and tuplets without a match,
		/// go to BeamTryToAddNonTuplet unless registry bit 22 is set.
		/// </summary>
		private int BeamAssignNoteAttr(int ina)
		{
			int iBeam;
			int n;
			int ticksQ = m_rgNoteAttr[ina].ticksQ;
			NOTEATTR[] rgNoteAttr = m_rgNoteAttr;
			int lenTuplet;
			int ticksGroup;
			int ticksDurNote = Quantize.DurationOfNlen(rgNoteAttr[ina].nlen, (rgNoteAttr[ina].flagsForce & 0x10) != 0);
			// don't allow non-tuplets to shift around in the middle of a tuplet beam
			if (rgNoteAttr[ina].nlen >= 14 || (rgNoteAttr[ina].flagsEv & 0x400) != 0)
			{
				// Group size is 2 for flagsEv 0x400 alone, 3 for nlen 14-19, 5 for 20-25 and 7 for
				// 26 and up.
				lenTuplet = 1 + 1;
				if (rgNoteAttr[ina].nlen >= 14)
					lenTuplet = 1 + 2;
				if (rgNoteAttr[ina].nlen >= 20)
					lenTuplet = 1 + 4;
				if (rgNoteAttr[ina].nlen >= 26)
					lenTuplet = 1 + 6;
				// Newest beams are tried first, and a beam fits when its first note has the same
				// duration, clef and tuplet kind. Slots start at ticks0 and repeat every
				// ticksDurNote ticks, and a note within 2 ticks of slot n sets bit n. Example: a
				// triplet with ticks0 960 and duration 160 has slots 960, 1120 and 1280, so a note
				// at 1121 sets bit 1.
				for (iBeam = m_cBeams - 1; iBeam >= 0; --iBeam)
				{
					int inaFirst;
					if (m_rgBeam[iBeam].ina1st >= 0 && (inaFirst = m_rgBeam[iBeam].ina1st) >= 0
						&& ticksDurNote == m_rgNoteAttr[inaFirst].ticksDurQ && IsNoteAttrUpperClef(inaFirst) == IsNoteAttrUpperClef(ina))
					{
						if ((lenTuplet == 1 + 1 && 0 != m_rgBeam[iBeam].maskDuplets)
							|| (lenTuplet == 1 + 2 && 0 != m_rgBeam[iBeam].maskTriplets)
							|| (lenTuplet == 1 + 4 && 0 != m_rgBeam[iBeam].maskQuintuplets)
							|| (lenTuplet == 1 + 6 && m_rgBeam[iBeam].maskSeptuplets != 0))
						{
							ticksGroup = m_rgBeam[iBeam].ticks0;
							for (n = 0; n < lenTuplet; ++n)
							{
								int diff = Math.Abs(ticksQ - ticksGroup);
								if (diff < 3)
								{
									if (lenTuplet == 1 + 1)
										m_rgBeam[iBeam].maskDuplets |= (sbyte)(1 << n);
									else if (lenTuplet == 1 + 2)
										m_rgBeam[iBeam].maskTriplets |= (sbyte)(1 << n);
									else if (lenTuplet == 1 + 4)
										m_rgBeam[iBeam].maskQuintuplets |= (sbyte)(1 << n);
									else
										m_rgBeam[iBeam].maskSeptuplets |= (sbyte)(1 << n);
									BeamAddNote(iBeam, ina);
									return iBeam;
								}
								ticksGroup += ticksDurNote;
							}
						}
					}
				}

				int ticksCur = m_rgNoteAttr[ina].ticksDurQ;
				int ticksQ2 = m_rgNoteAttr[ina].ticksQ;
				// Without a match, a new tuplet beam starts at the boundary before the note, in
				// steps of ticksCur * lenTuplet / 2 from m_ticksMeasureDrawn. Example: a 160-tick
				// triplet note 400 ticks in gives a step of 240 and Restless 160. That is a
				// multiple of 160, so ticks0 is 240 ticks in and n = 1.
				int Restless = (ticksQ2 - m_ticksMeasureDrawn) % (ticksCur * lenTuplet / 2);	// if Restless == 0, the note fits the tuplet
				if (Restless % ticksCur == 0)
				{
					ticksGroup = ticksQ2 - Restless;
					n = (ticksQ2 - ticksGroup) / ticksCur;
					if (n < lenTuplet)
					{
						iBeam = BeamAlloc();
						m_rgBeam[iBeam].ina1st = (short)ina;
						m_rgBeam[iBeam].ticks0 = ticksGroup;
						if (m_rgNoteAttr[ina].nlen >= 26)
							m_rgBeam[iBeam].maskSeptuplets = (sbyte)(1 << n);
						else if (m_rgNoteAttr[ina].nlen >= 20)
							m_rgBeam[iBeam].maskQuintuplets = (sbyte)(1 << n);
						else if (m_rgNoteAttr[ina].nlen >= 14)
							m_rgBeam[iBeam].maskTriplets = (sbyte)(1 << n);
						else
							m_rgBeam[iBeam].maskDuplets = (sbyte)(1 << n);
						BeamAddNote(iBeam, ina);
						return iBeam;
					}
				}
			}

			// not tuplet join
			if (m_rgNoteAttr[ina].nlen >= 14)
			{
				// A tuplet length left without a tuplet beam is requantized as a plain note before
				// plain beaming is tried.
				rgNoteAttr[ina].flagsNlen = (short)(rgNoteAttr[ina].flagsNlen & ~0x0E);
				ReQuantizeNote(ina);
			}
			// With flags 0, the clef is not checked and only joins alongside or after members are
			// tried.
			if (!RegUtilAs.TestRegBit(22) && m_rgNoteAttr[ina].nlen > 2)
				return BeamTryToAddNonTuplet(ina, 0);
			return -1;
		}

		/// <summary>
		/// Puts ina1 into the newest open plain beam, meaning no tuplet mask and flag 0x01 clear.
		/// ina1 must start with a member or exactly where a member ends. Flags 0x02 also allows
		/// ending exactly where a member starts, and flags 0x01 skips members in the other clef.
		/// </summary>
		private int BeamTryToAddNonTuplet(int ina1, int flags)
		{
			NOTEATTR[] rgNoteAttr = m_rgNoteAttr;
			int ticks1 = rgNoteAttr[ina1].ticksQ;
			int iBeam;
			int ina;
			BEAM_ATTR[] rgBeam = m_rgBeam;

			for (iBeam = m_cBeams - 1; iBeam >= 0; --iBeam)
			{
				if (rgBeam[iBeam].ina1st >= 0 && (rgBeam[iBeam].flags & 0x01) == 0	// beam imported from Notepad file is unbroken
					&& rgBeam[iBeam].maskDuplets == 0 && rgBeam[iBeam].maskTriplets == 0
					&& rgBeam[iBeam].maskQuintuplets == 0 && rgBeam[iBeam].maskSeptuplets == 0)
				{
					for (ina = rgBeam[iBeam].ina1st; ina <= rgBeam[iBeam].inaLast; ina++)
					{
						if (rgNoteAttr[ina].iBeam == iBeam)
						{
							// don't mix up upper and lower clef
							if ((flags & 0x01) != 0 &&
								IsNoteAttrUpperClef(ina1) != IsNoteAttrUpperClef(ina))
								continue;
							int ticksNote = rgNoteAttr[ina].ticksQ;
							if (ticks1 == ticksNote)
							{
								BeamAddNote(iBeam, ina1);
								return iBeam;
							}
							// Joining after a member is refused when the member has flagsEv 0x10
							// or the join falls at m_ticksMeasureRead. At a default split point,
							// the join needs flagsEv 0x100 on the member. Refusals keep scanning
							// the beam, except at m_ticksMeasureRead, which moves on to the next
							// beam.
							if (ticks1 == rgNoteAttr[ina].ticksDurQ + ticksNote) // previous note addition
							{
								int flagsEv = rgNoteAttr[ina].flagsEv;
								if ((flagsEv & 0x10) == 0)	// good to be joined beyond tsden
								{
									if (ticks1 == m_ticksMeasureRead)
										break;	// don't join across the barline
									// don't join tsnum/3/8last and another note with tsnum/3/8 ticks; force split it even the current note is force non-beam
									if (!BeamTicksSplitByDefault(ticks1) || (flagsEv & 0x100) != 0)
									{
										BeamAddNote(iBeam, ina1);
										return iBeam;
									}
								}
							}
							else if ((flags & 0x02) != 0 && ticksNote == rgNoteAttr[ina1].ticksDurQ + ticks1
								&& (rgNoteAttr[ina1].flagsEv & 0x10) == 0)
							{	// next note addition
								// This case uses ina1's own flags, and a refusal abandons the rest
								// of this beam.
								if (!BeamTicksSplitByDefault(ticksNote) || (rgNoteAttr[ina1].flagsEv & 0x100) != 0)
								{
									BeamAddNote(iBeam, ina1);
									return iBeam;
								}
								break;
							}
						}						
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Offsets are measured from m_ticksMeasureRead, and only denominators 2, 4, 8 and 16 can
		/// split. Compound meters split every measure*3/numerator ticks, e.g. every 720 ticks in a
		/// 1440-tick 6/8 measure. Other meters split each beat, e.g. every 480 ticks in a 1920-tick
		/// 4/4 measure, and 3/8 never splits.
		/// </summary>
		private bool BeamTicksSplitByDefault(int ticks)
		{
			switch (m_tsDenominator)
			{
				case 2:
				case 4:
				case 8:
				case 16:
					{
						int cNum = m_tsNumerator;
						if (cNum >= 6 && cNum % 3 == 0) // calc binary beam unit
						{
							if ((ticks - m_ticksMeasureRead) % (m_ticksPerMeasureScan * 3 / cNum) != 0)
								break;
							// a ternary beam unit found, split at file notes end
							return true;
						}
						else if ((ticks - m_ticksMeasureRead) % (m_ticksPerMeasureScan / cNum) == 0)
						{
							if (!(cNum == 3 && m_tsDenominator == 8)) // don't split 3/8
								return true;
						}
						break;
					}
			}
			return false;	// no split
		}					

		/// <summary>
		/// Returns the lowest free slot, adding 10 slots when all are taken: m_ubRgBeam 9 (10
		/// slots) grows to 19 (20 slots). The cleared slot keeps ina1st -1, so it stays free until
		/// a note is added.
		/// </summary>
		private int BeamAlloc()
		{
			int iBeam;
			int iBeamThis;
			for (iBeam = 0; iBeam <= m_ubRgBeam; ++iBeam)
				if (m_rgBeam[iBeam].ina1st < 0)
					break;
			if (iBeam > m_ubRgBeam)	// q full; expand the buffer size
			{
				m_ubRgBeam = iBeam + (10 - 1);
				Array.Resize(ref m_rgBeam, m_ubRgBeam + 1);
				for (iBeamThis = iBeam; iBeamThis <= m_ubRgBeam; ++iBeamThis)
					m_rgBeam[iBeamThis].ina1st = -1;
			}

			m_rgBeam[iBeam].maskDuplets = 0;
			m_rgBeam[iBeam].maskTriplets = 0;
			m_rgBeam[iBeam].maskQuintuplets = 0;
			m_rgBeam[iBeam].maskSeptuplets = 0;
			m_rgBeam[iBeam].flags = 0;
			m_rgBeam[iBeam].ticks0 = -1;
			m_rgBeam[iBeam].ina1st = -1;
			m_rgBeam[iBeam].inaLast = -1;

			// m_cBeams is one past the highest slot handed out, and beam loops stop there.
			if (iBeam >= m_cBeams)
				m_cBeams = iBeam + 1;
			return iBeam;
		}

		/// <summary>
		/// The slot is marked free before its notes are tossed, so BeamTossNote skips the range
		/// updates and cannot free it twice. The tossed notes are flagged for reassignment.
		/// </summary>
		private void BeamFree(int iBeam)
		{
			if (m_rgBeam[iBeam].ina1st >= 0)	// not freed yet
			{
				int ina1;
				int inaLast;

				ina1 = m_rgBeam[iBeam].ina1st;
				inaLast = m_rgBeam[iBeam].inaLast;
				m_rgBeam[iBeam].ina1st = -1;
				BeamTossNotes(iBeam, ina1, inaLast); // re-assigh later
			}
		}

		/// <summary>
		/// Sets membership bit 0x2000, which BeamTossNote clears, and widens the beam range and
		/// m_inaLastBeam to this index. The range may enclose notes of other beams.
		/// </summary>
		private void BeamAddNote(int iBeam, int ina)
		{
			m_rgNoteAttr[ina].iBeam = (short)iBeam;
			m_rgNoteAttr[ina].flagsForce = (short)(m_rgNoteAttr[ina].flagsForce | 0x2000);
			if (m_rgBeam[iBeam].ina1st < 0 || m_rgBeam[iBeam].ina1st > ina)
				m_rgBeam[iBeam].ina1st = (short)ina;
			if (m_rgBeam[iBeam].inaLast < ina)
				m_rgBeam[iBeam].inaLast = (short)ina;
			if (m_inaLastBeam < ina)
				m_inaLastBeam = ina;
		}

		/// <summary>
		/// A negative bound tosses nothing.
		/// </summary>
		private void BeamTossNotes(int iBeam, int ina1, int ina2)
		{
			if (ina1 >= 0 && ina2 >= 0)
			{
				for (int ina = ina1; ina <= ina2; ina++)
				{
					if (m_rgNoteAttr[ina].iBeam == iBeam)
						BeamTossNote(ina, true, true);
				}
			}
		}

		/// <summary>
		/// With fReassignToAnotherBeam, the note gets bit 0x200, and m_inaReAssign drops to the
		/// lowest such index. On a live beam, each end that sat on the note moves inward to the
		/// nearest member. A sole member leaves both ends on itself.
		/// </summary>
		private void BeamTossNote(int ina, bool fOkToDeleteBeam, bool fReassignToAnotherBeam)
		{
			m_rgNoteAttr[ina].flagsForce = (short)(m_rgNoteAttr[ina].flagsForce & ~0x2000);
			int iBeam = m_rgNoteAttr[ina].iBeam;
			if (iBeam == -1) { ErrMgr.DebugAssertFalseUlc(1235); return; }
			if (fReassignToAnotherBeam)
			{
				m_rgNoteAttr[ina].flagsAttr = (short)(m_rgNoteAttr[ina].flagsAttr | 0x200);
				int ina2 = m_inaReAssign;
				if (ina2 == -1 || ina < ina2)
					m_inaReAssign = ina;
			}
			m_rgNoteAttr[ina].iBeam = -1;

			if (m_rgBeam[iBeam].ina1st >= 0)	// if beam has not been freed yet
			{
				if (m_rgBeam[iBeam].ina1st == ina)
				{
					for (int ina2 = ina + 1; ina2 <= m_rgBeam[iBeam].inaLast; ina2++)
					{
						if (m_rgNoteAttr[ina2].iBeam == iBeam)
						{
							m_rgBeam[iBeam].ina1st = (short)ina2;	// there's note left to the beam
							break;
						}
					}
				}
				if (m_rgBeam[iBeam].inaLast == ina)
				{
					for (int ina2 = ina - 1; ina2 >= m_rgBeam[iBeam].ina1st; ina2--)
					{
						if (m_rgNoteAttr[ina2].iBeam == iBeam)
						{
							m_rgBeam[iBeam].inaLast = (short)ina2;	// there's left to the beam
							break;
						}
					}
				}
				if (fOkToDeleteBeam)
				{
					// A beam whose ends share a tick is freed and its remaining notes are
					// reassigned, unless TestForRightMargin1 holds and the beam starts before
					// m_inaNextDraw. Tossing a sole member therefore frees its beam whenever that
					// condition allows.
					if (!TestForRightMargin1(XVNoteNextStaff()) || m_rgBeam[iBeam].ina1st >= m_inaNextDraw)
						if (m_rgNoteAttr[(int)m_rgBeam[iBeam].ina1st].ticksQ == m_rgNoteAttr[(int)m_rgBeam[iBeam].inaLast].ticksQ)
							BeamFree(iBeam);
				}
			}
		}
		// END viewStaff.cs
    }
}
