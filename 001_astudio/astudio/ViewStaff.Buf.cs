using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	// The note buffer's writer and its drawing: BufNote fills m_rgNoteAttr as the scan reads the
	// track, BufFlush draws the sorted entries (bar lines, signatures, chords, ties, beams) in time
	// order, and DrawPostamble ends the line.
	partial class ViewStaff
	{
		static ViewStaff()
		{
			CLEFSEL_None = 0; CLEFSEL_Top = 1; CLEFSEL_Bottom = 2; CLEFSEL_Both = 3;
			LYRIC_FONT_SIZE_DEFAULT = 12f;
			FDRAW_EndOfNotes = 1; FDRAW_Drew = 2; FDRAW_PostambleCalled = 8; FDRAW_AltDrew = 16;
			LDW_Horizontal = 1; LDW_Vertical = 2; LDW_Diagonal = 0; LDW_Invert = 4; LDW_AlignBottom = 8;
			MYTEXTFLAG_Justify = 1; MYTEXTFLAG_UpdateLayout = 2; MYTEXTFLAG_IgnoreSize = 4;
			NOTEATTR_TiedToNext = 1; NOTEATTR_CanBeStaccato = 2; NOTEATTR_Dotted = 4; NOTEATTR_TailUp = 8;
			NOTEATTR_UpperClef = 16; NOTEATTR_BeamToNextEnable = 32; NOTEATTR_BeamToNextByDefault = 64;
			NOTEATTR_BeamToNext = 128; NOTEATTR_TieBreak = 256; NOTEATTR_ReAssignBeam = 512;
			FORCE_Up = 1; FORCE_Down = 2; FORCE_UpperClef = 4; FORCE_LowerClef = 8; FORCE_Dot = 16;
			FORCE_Staccato = 32; FORCE_TieBreak = 64; FORCE_MakeRoomTie = 128; FORCE_Squeeze = 512;
			FORCE_ChordSqueezed = 1024; FORCE_ClefSqueeze = 4096; FORCE_HideStem = 16384;
			MEASURE_Note = 0; MEASURE_Normal = 1; MEASURE_BeginRepeat = 2; MEASURE_EndRepeat = 4;
			MEASURE_EndBeginRepeat = 6; MEASURE_DoubleBar = 8; MEASURE_DoubleEndBar = 16; MEASURE_NewLine = 32;
			BEAMFLAG_ReadyToDraw = 1; BEAMFLAG_UpperClef = 2;
			DOTDRAW_NoAdvance = 1; DOTDRAW_ShiftX = 2;
			ArcFlag_None = 0; ArcFlag_Right = 1; ArcFlag_Left = 2; ArcFlag_Umbrella = 4;
			NO_SIG_CHANGE = 100;
		}

		/*---- buffering ----*/

		// One note (or a bar-beat marker above 255) read by the scan: quantized, placed on the
		// staff, and tied to the entry of the same pitch before it when fTieBreak.
		public void BufNote(int iNoteRaw, int iNote, int ticks, int dur, int flagsEv, int iTrkEv, bool fTieBreak, bool fQuantize)
		{
			int inaPrev = (iNote >= 0 && iNote < 128) ? m_sn.Ina(iNote) : -1;
			int ina = BufAlloc(false);
			m_rgNoteAttr[ina] = new NOTEATTR();
			m_rgNoteAttr[ina].ticksNoteRaw = ticks;
			m_rgNoteAttr[ina].ticksDurRaw = dur;
			m_rgNoteAttr[ina].iNoteRaw = (short)iNoteRaw;
			m_rgNoteAttr[ina].iNote = (short)iNote;
			m_rgNoteAttr[ina].flagsEv = (short)flagsEv;
			m_rgNoteAttr[ina].flagsNlen = (short)m_flagsNlenForTrack;
			m_rgNoteAttr[ina].iBeam = -1;
			m_rgNoteAttr[ina].iTrkEv = iTrkEv;
			m_rgNoteAttr[ina].iTrkEvNoteOn = iTrkEv;
			if (iNote < 128)
			{
				short iDegree = 0, accidental = 0;
				int iStaff;
				unsafe { iStaff = ChordUtil.IStaffOfNote(iNote, m_iKey, &iDegree, &accidental); }
				m_rgNoteAttr[ina].iStaff = (short)iStaff;
				m_rgNoteAttr[ina].accidental = accidental;
				short iStaffO = (short)IStaffOfPercNote(iStaff);
				DoOctaveShift(ref iStaffO);
				m_rgNoteAttr[ina].iStaffOShifted = iStaffO;
				m_rgNoteAttr[ina].flagsForce = (short)FlagsForceOfFlagsEv(flagsEv, iStaffO);
			}
			else
			{
				m_rgNoteAttr[ina].iStaff = (short)m_iStaffMidStaff;
				m_rgNoteAttr[ina].iStaffOShifted = (short)m_iStaffMidStaff;
			}
			if (fQuantize)
			{
				ReQuantizeNote(ina);
			}
			else
			{
				m_rgNoteAttr[ina].ticksQ = ticks;
				m_rgNoteAttr[ina].ticksDurQ = dur;
				bool fDotted = false;
				int ticksExtra = 0;
				m_rgNoteAttr[ina].nlen = (short)m_quant.NoteLen(dur, 1, ref fDotted, ref ticksExtra);
				if (fDotted)
					m_rgNoteAttr[ina].flagsForce |= 0x10;
			}
			if (m_rgNoteAttr[ina].ticksDurQ <= 0)
				m_rgNoteAttr[ina].ticksDurQ = m_ticksMinNoteTuplets;
			if (IsUpperClef(m_rgNoteAttr[ina].iStaffOShifted, m_rgNoteAttr[ina].flagsForce))
				m_rgNoteAttr[ina].flagsAttr |= 16;
			if (fTieBreak && inaPrev >= 0 && inaPrev < ina)
			{
				m_rgNoteAttr[ina].inaTiedToPrev = (short)(inaPrev + 1);
				m_rgNoteAttr[ina].flagsForce |= 64;
				m_rgNoteAttr[ina].iTrkEvNoteOn = m_rgNoteAttr[inaPrev].iTrkEvNoteOn;
				m_rgNoteAttr[inaPrev].flagsAttr |= 1;
			}
			if (iNote >= 0 && iNote < 128)
				m_sn.SetIna(iNote, ina);
		}

		// A bar line at ticks in this view and each alternate view; the measure read from here on
		// is the one the time signature at ticks gives.
		public void BufMeasureAllViews(int ticks)
		{
			if (m_viewAlt != null)
				m_viewAlt.BufMeasureAllViews(ticks);
			BufMeasure(ticks);
			m_ticksMeasureRead = ticks;
			m_ticksMeasurePrev = ticks;
			if (!HasNoMeasures())
				m_ticksPerMeasureScan = TrkUtil.TrackTicksPerMeasure1(m_trk, ticks);
		}

		// The time and key signatures the scan met (m_sigScanned: numerator << 8 | denominator,
		// and key + 8 << 16) go on the bar line at ticks, in every view.
		public void BufScannedSigAllViews(int ticks)
		{
			if (m_viewAlt != null)
				m_viewAlt.BufScannedSigAllViews(ticks);
			int sig = m_sigScanned;
			m_sigScanned = 0;
			if ((sig & 0xffff) != 0)
			{
				int num = (sig >> 8) & 0xff, denom = sig & 0xff;
				BufMeasureTimeSig(ticks, num, denom);
				if (ticks >= m_ticksMeasureRead)
					m_ticksPerMeasureScan = TrkUtil.TicksPerMeasureNumDenom(num, denom);
			}
			if ((sig >> 16) != 0)
				BufMeasureKeySig(ticks, (sig >> 16) - 8);
		}

		// Notes still sounding at the start of the measure at ticks were cut at its bar line:
		// their next piece (at most a measure) is buffered here, tied to the piece before.
		public void BufNotesThatTieIntoMeasure(int ticks)
		{
			for (int iNote = 0; iNote < 128; iNote++)
			{
				if (!m_sn.IsNoteOn(iNote) || m_sn.TicksNoteStarted(iNote) >= ticks)
					continue;
				int ticksOff = m_sn.TicksNoteOff(iNote);
				if (ticksOff - ticks < m_ticksMinNoteTuplets)
					continue;
				int iTrkEv = m_sn.TrkEventIndexOfNoteOnPrevMeasureReset(iNote);
				int inaPrev = m_sn.Ina(iNote);
				if (iTrkEv < 0 && inaPrev >= 0)
					iTrkEv = m_rgNoteAttr[inaPrev].iTrkEv;
				int dur = Math.Min(ticksOff - ticks, m_ticksPerMeasureScan);
				BufNote(MapPercNoteStaffToRaw(iNote), iNote, ticks, dur, 0, iTrkEv, true, false);
			}
		}

		// The distinct ticks of the sorted notes not drawn yet, added in order to the render list.
		public void FillRgTicks1(ref int[] rgTicks, ref int ub, ref int c)
		{
			for (int ina = m_inaNextDraw; ina < m_cNoteAttrSorted; ina++)
			{
				if (m_rgNoteAttr[ina].iMeasureKind != 0)
					continue;
				int ticks = m_rgNoteAttr[ina].ticksQ;
				int i = m_irgTicksRenderNext;
				while (i < c && rgTicks[i] < ticks)
					i++;
				if (i < c && rgTicks[i] == ticks)
					continue;
				if (c >= ub)
				{
					ub = c + 20;
					Array.Resize(ref rgTicks, ub + 1);
				}
				Array.Copy(rgTicks, i, rgTicks, i + 1, c - i);
				rgTicks[i] = ticks;
				c++;
			}
		}

		/*---- drawing ----*/

		// Rests on one clef from its last note's end up to ticks.
		public void RestDrawFlush(int ticks, bool fUpperClef)
		{
			// a hidden-rest marker (m_ticksEndOfRest) past the clef's end moves the rests' start
			if (m_ticksEndOfRest > 0 && m_ticksEndOfRest <= ticks)
			{
				if (fUpperClef && m_Treb.ticksOfEndOfNote < m_ticksEndOfRest)
					m_Treb.ticksOfEndOfNote = m_ticksEndOfRest;
				else if (!fUpperClef && m_Bass.ticksOfEndOfNote < m_ticksEndOfRest)
					m_Bass.ticksOfEndOfNote = m_ticksEndOfRest;
			}
			RestDraw(ticks, fUpperClef);
		}

		// Draws the sorted entries up to ticks in order. With fMeasureOnly the entries at ticks
		// itself are drawn only while they are bar lines (the notes there follow the next rests).
		public void BufFlush(int ticks, bool fMeasureOnly)
		{
			while (m_inaNextDraw < m_cNoteAttrSorted)
			{
				int ina = m_inaNextDraw;
				int ticksQ = m_rgNoteAttr[ina].ticksQ;
				if (ticksQ > ticks || (ticksQ == ticks && fMeasureOnly && m_rgNoteAttr[ina].iMeasureKind == 0))
					break;
				if (m_rgNoteAttr[ina].iMeasureKind != 0)
				{
					MeasureDraw(ina);
					m_inaNextDraw++;
					continue;
				}
				if (m_rgNoteAttr[ina].iNote >= 256)
				{
					m_inaNextDraw++;
					continue;
				}
				bool fUpper = (m_rgNoteAttr[ina].flagsAttr & 16) != 0;
				int inaLast = ina;
				while (inaLast + 1 < m_cNoteAttrSorted && m_rgNoteAttr[inaLast + 1].iMeasureKind == 0
					&& m_rgNoteAttr[inaLast + 1].ticksQ == ticksQ && m_rgNoteAttr[inaLast + 1].iNote < 256
					&& ((m_rgNoteAttr[inaLast + 1].flagsAttr & 16) != 0) == fUpper)
				{
					inaLast++;
				}
				RestDrawFlush(ticksQ, fUpper);
				ChordDraw(ina, inaLast, fUpper);
				m_inaNextDraw = inaLast + 1;
			}
		}

		// A bar line entry: the bar (by its kind), then a changed key or time signature or
		// staff style; the next measure starts after it.
		void MeasureDraw(int ina)
		{
			int ticks = m_rgNoteAttr[ina].ticksQ;
			int kind = m_rgNoteAttr[ina].iMeasureKind & ~32;
			RestDrawFlush(ticks, true);
			if (m_cClefs > 1)
				RestDrawFlush(ticks, false);
			float xv = XVNoteNextStaff();
			if (ticks > m_ticksStart || (kind & ~1) != 0)
			{
				float yv1 = m_yv1StaffAdj, yv2 = (m_cClefs == 2 ? m_yv3StaffAdj : m_yv1StaffAdj) + 32f;
				float xj = XJustify(xv);
				if (kind == 8 || kind == 16 || (kind & 4) != 0)
				{
					LineDrawWide(xj, yv1, xj, yv2, 1f, 2);
					LineDrawWide(xj + 4f, yv1, xj + 4f, yv2, kind == 8 ? 1f : 3f, 2);
					xv += 7f;
				}
				else if ((kind & 2) != 0)
				{
					LineDrawWide(xj, yv1, xj, yv2, 3f, 2);
					LineDrawWide(xj + 5f, yv1, xj + 5f, yv2, 1f, 2);
					xv += 7f;
				}
				else
				{
					LineDrawWide(xj, yv1, xj, yv2, 1f, 2);
				}
				RecordMeasureXvOfTicks(xv, ticks);
				xv += m_pixelsAfterBar;
			}
			SetMeasureTime(ticks);
			m_ticksPerMeasureDrawn = TrkUtil.TrackTicksPerMeasure1(m_trk, ticks);
			SetStaffXvNoteNext(xv);
			if (m_rgNoteAttr[ina].xvOffsetAcc >= 0 && m_rgNoteAttr[ina].xvOffsetAcc != m_iStaffStyle)
			{
				m_iStaffStyleNextDraw = m_rgNoteAttr[ina].xvOffsetAcc;
				DrawStaffStyle();
			}
			int iKey = m_rgNoteAttr[ina].accidental;
			if (iKey != NO_SIG_CHANGE && iKey != m_iKey)
			{
				m_iKey = iKey;
				DrawKeySignature(iKey);
			}
			if (m_rgNoteAttr[ina].iStaff != 100)
			{
				m_tsNumerator = m_rgNoteAttr[ina].iStaff;
				m_tsDenominator = m_rgNoteAttr[ina].iStaffOShifted;
				m_xvTimeSig = XVNoteNextStaff();
				DrawTimeSig();
			}
			SetStaffXvNoteNext(XVNoteNextStaff());
			m_xvMeasurePrev = XVNoteNextStaff();
		}

		// The notes of one clef at one tick: one stem, the note at its end drawn with its flag.
		unsafe void ChordDraw(int ina1st, int inaLast, bool fUpper)
		{
			int flagsForce = m_rgNoteAttr[ina1st].flagsForce & (4 | 8);
			bool fSqueezed;
			SetForceFlags(ina1st, inaLast, ref flagsForce, &fSqueezed);
			MakeRoomForLyrics(ina1st, inaLast);
			int ticks = m_rgNoteAttr[ina1st].ticksQ;
			int ticksEnd = ticks;
			float xvStem = 0f, yvTop = float.MaxValue, yvBottom = float.MinValue, xvRight = 0f;
			bool fStemUp = true;
			int nlenStem = 0;
			bool fBeamed = false;
			for (int ina = ina1st; ina <= inaLast; ina++)
			{
				int nlen = m_rgNoteAttr[ina].nlen;
				int nlenDraw = NlenDrawn(nlen);
				float xvThis;
				NoteDraw1(ina, nlenDraw, flagsForce | m_rgNoteAttr[ina].flagsForce, &xvThis);
				if (ina == ina1st)
					xvStem = xvThis;
				fStemUp = (m_rgNoteAttr[ina].flagsAttr & 8) != 0;
				float yv = YMyStaff1(m_rgNoteAttr[ina].iStaffOShifted, m_rgNoteAttr[ina].flagsForce);
				if (yv == -10000f)
					continue;
				float xj = XJustify(xvThis);
				LedgerLinesDraw(xj, m_rgNoteAttr[ina].iStaffOShifted, m_rgNoteAttr[ina].flagsForce);
				m_rgNoteAttr[ina].xvStem = xj;
				m_rgNoteAttr[ina].xvNotehead = xj;
				m_rgNoteAttr[ina].yvNotehead = yv - ChordUtil.gc_yStaffKey2;
				yvTop = Math.Min(yvTop, yv);
				yvBottom = Math.Max(yvBottom, yv);
				nlenStem = Math.Max(nlenStem, nlenDraw);
				fBeamed |= m_rgNoteAttr[ina].iBeam >= 0;
				int img;
				if (nlenDraw == 0)
					img = IMGF.WholeNote;
				else if (nlenDraw == 1)
					img = fStemUp ? IMGF.UHNoteNS : IMGF.DHNoteNS;
				else
					img = fStemUp ? IMGF.UQNoteNS : IMGF.DQNoteNS;
				MyImageDrawZoomed(img, xj, yv, 1f);
				xvRight = Math.Max(xvRight, xvThis + ImgUtil.ImageWidth(img));
				ticksEnd = Math.Max(ticksEnd, ticks + m_rgNoteAttr[ina].ticksDurQ);
				RecordXvOfTicks1(xvThis, ticks);
				if (m_rgNoteAttr[ina].inaTiedToPrev > 0)
					ArcWide(m_rgNoteAttr[ina].inaTiedToPrev - 1, ina, 0);
			}
			// the stem and, unbeamed, the flags of an eighth or shorter
			if (nlenStem > 0 && yvTop != float.MaxValue && !fBeamed)
			{
				float xj = XJustify(xvStem) + (fStemUp ? 7f : 0f);
				float yvTail = fStemUp ? yvTop - 27.35f : yvBottom + 27.35f;
				DrawStemLine(xj, fStemUp ? yvBottom : yvTop, yvTail);
				for (int iFlag = 0; iFlag < nlenStem - 2; iFlag++)
				{
					float yvFlag = fStemUp ? yvTail + iFlag * 6f : yvTail - iFlag * 6f;
					LineDrawWide(xj, yvFlag, xj + 7f, yvFlag + (fStemUp ? 9f : -9f), 1f, 0);
				}
			}
			for (int ina = ina1st; ina <= inaLast; ina++)
			{
				if ((m_rgNoteAttr[ina].flagsAttr & 4) != 0 && m_rgNoteAttr[ina].xvNotehead != 0f)
					MyImageDrawZoomed(IMGF.Dot, m_rgNoteAttr[ina].xvNotehead + 11f, m_rgNoteAttr[ina].yvNotehead, 1f);
			}
			float xvNext = xvRight + m_pixelsAfterNote;
			if ((m_rgNoteAttr[inaLast].flagsAttr & 4) != 0)
				xvNext += m_pixelsAfterDot + 5f;
			if (fUpper)
			{
				m_Treb.ticksNotePrev = ticks;
				m_Treb.ticksOfEndOfNote = Math.Max(m_Treb.ticksOfEndOfNote, ticksEnd);
				m_Treb.xvNoteNext = Math.Max(m_Treb.xvNoteNext, xvNext);
				m_Treb.xvNoteEndPrev = m_Treb.xvNoteNext;
			}
			else
			{
				m_Bass.ticksNotePrev = ticks;
				m_Bass.ticksOfEndOfNote = Math.Max(m_Bass.ticksOfEndOfNote, ticksEnd);
				m_Bass.xvNoteNext = Math.Max(m_Bass.xvNoteNext, xvNext);
				m_Bass.xvNoteEndPrev = m_Bass.xvNoteNext;
			}
			m_ticksLastNoteDrawn = ticks;
			m_flagsDrawStaff |= FDRAW_Drew;
			// a beam is drawn once its last note is
			for (int ina = ina1st; ina <= inaLast; ina++)
			{
				int iBeam = m_rgNoteAttr[ina].iBeam;
				if (iBeam >= 0 && m_rgBeam[iBeam].ina1st >= 0 && m_rgBeam[iBeam].inaLast <= inaLast)
				{
					BeamDraw(iBeam);
					m_rgBeam[iBeam].ina1st = -1;
				}
			}
		}

		// tuplet lengths (14 and up, in steps of 6) are drawn as their plain length
		static int NlenDrawn(int nlen)
		{
			while (nlen >= 14)
				nlen -= (nlen >= 26) ? 26 : (nlen >= 20 ? 20 : 14);
			return Math.Min(nlen, 6);
		}

		// short lines for a note above or below the staff lines of its clef
		void LedgerLinesDraw(float xj, int iStaff, int flagsForce)
		{
			bool fUpper = IsUpperClef(iStaff, flagsForce);
			float yvTopLine = fUpper || m_cClefs == 1 ? m_yv1StaffAdj : m_yv3StaffAdj;
			float yv = YMyStaff1(iStaff, flagsForce);
			for (float yvLine = yvTopLine - 8f; yvLine >= yv - 0.5f; yvLine -= 8f)
				LineDrawWide(xj - 3f, yvLine, xj + 11f, yvLine, 1f, 1);
			for (float yvLine = yvTopLine + 40f; yvLine <= yv + 0.5f; yvLine += 8f)
				LineDrawWide(xj - 3f, yvLine, xj + 11f, yvLine, 1f, 1);
		}

		// Stems of the beam's notes up (or down) to a straight beam from its first to its last
		// note, one line for eighths and one more for each shorter length.
		public void BeamDraw(int iBeam)
		{
			int ina1st = m_rgBeam[iBeam].ina1st, inaLast = m_rgBeam[iBeam].inaLast;
			if (ina1st < 0 || inaLast < ina1st || inaLast >= m_cNoteAttrTotal)
				return;
			bool fUp = (m_rgNoteAttr[ina1st].flagsAttr & 8) != 0;
			float yvMid = YvMidClef(IsNoteAttrUpperClef(ina1st));
			float yvFirst = 0f, yvLast = 0f, xjFirst = 0f, xjLast = 0f;
			int cNotes = 0;
			float yvExtreme = fUp ? float.MaxValue : float.MinValue;
			for (int ina = ina1st; ina <= inaLast; ina++)
			{
				if (m_rgNoteAttr[ina].iBeam != iBeam || m_rgNoteAttr[ina].xvNotehead == 0f)
					continue;
				float yvTail = YvBeamTail(m_rgNoteAttr[ina].iStaffOShifted, (fUp ? 1 : 2) | (m_rgNoteAttr[ina].flagsForce & 12), 0f, yvMid);
				yvExtreme = fUp ? Math.Min(yvExtreme, yvTail) : Math.Max(yvExtreme, yvTail);
				float xj = m_rgNoteAttr[ina].xvNotehead + (fUp ? 7f : 0f);
				if (cNotes++ == 0)
				{
					xjFirst = xj;
					yvFirst = yvTail;
				}
				xjLast = xj;
				yvLast = yvTail;
			}
			if (cNotes < 2)
				return;
			// the slant is at most 4 units and the beam clears every note's own stem length
			float slant = Math.Max(-4f, Math.Min(4f, yvLast - yvFirst));
			float yv0 = yvExtreme + (fUp ? (slant > 0 ? 0 : -slant) : (slant > 0 ? -slant : 0));
			float yvBeam1 = fUp ? Math.Min(yvFirst, yv0) : Math.Max(yvFirst, yv0 - slant);
			float yvBeam2 = yvBeam1 + slant;
			int nlenPrev = -1;
			float xjPrev = 0f;
			for (int ina = ina1st; ina <= inaLast; ina++)
			{
				if (m_rgNoteAttr[ina].iBeam != iBeam || m_rgNoteAttr[ina].xvNotehead == 0f)
					continue;
				float xj = m_rgNoteAttr[ina].xvNotehead + (fUp ? 7f : 0f);
				float yvBeam = xjLast == xjFirst ? yvBeam1 : yvBeam1 + (yvBeam2 - yvBeam1) * (xj - xjFirst) / (xjLast - xjFirst);
				float yvHead = m_rgNoteAttr[ina].yvNotehead + ChordUtil.gc_yStaffKey2;
				m_rgNoteAttr[ina].xvStem = xj;
				DrawStemLine(xj, yvHead, yvBeam);
				int nlen = NlenDrawn(m_rgNoteAttr[ina].nlen);
				if (nlenPrev >= 0)
				{
					float yvPrev = xjLast == xjFirst ? yvBeam1 : yvBeam1 + (yvBeam2 - yvBeam1) * (xjPrev - xjFirst) / (xjLast - xjFirst);
					for (int iLine = 0; iLine < Math.Min(nlen, nlenPrev) - 2; iLine++)
					{
						float dy = fUp ? iLine * 5f : -iLine * 5f;
						LineDrawWide(xjPrev, yvPrev + dy, xj + 1f, yvBeam + dy, 3f, fUp ? 1 : 9);
					}
				}
				nlenPrev = nlen;
				xjPrev = xj;
			}
		}

		// Keeps in a beam only notes shorter than a quarter that are not cut from the one before
		// by a beat the time signature beams apart; the rest are tossed to be re-assigned.
		public void BeamFilter(int iBeam)
		{
			int inaPrev = -1;
			for (int ina = m_rgBeam[iBeam].ina1st; ina >= 0 && ina <= m_rgBeam[iBeam].inaLast; ina++)
			{
				if (m_rgNoteAttr[ina].iBeam != iBeam)
					continue;
				int nlen = m_rgNoteAttr[ina].nlen;
				bool fToss = (nlen <= 2 || (nlen >= 14 && NlenDrawn(nlen) <= 2)) && (m_rgNoteAttr[ina].flagsEv & 0x400) == 0;
				if (!fToss && inaPrev >= 0 && m_rgNoteAttr[ina].ticksQ != m_rgNoteAttr[inaPrev].ticksQ
					&& BeamTicksSplitByDefault(m_rgNoteAttr[ina].ticksQ) && (m_rgNoteAttr[inaPrev].flagsEv & 16) == 0)
				{
					fToss = true;
				}
				if (fToss)
				{
					BeamTossNote(ina, true, true);
					if (m_rgBeam[iBeam].ina1st < 0)
						return;
				}
				else
					inaPrev = ina;
			}
			if (m_rgBeam[iBeam].ina1st >= 0
				&& m_rgNoteAttr[m_rgBeam[iBeam].ina1st].ticksQ == m_rgNoteAttr[m_rgBeam[iBeam].inaLast].ticksQ)
				BeamFree(iBeam);
		}

		// Ends the line: open beams and ties to the right margin are drawn, saved images are put
		// out, and the tick the next line starts at is returned (Int32.MaxValue: all drawn).
		public int DrawPostamble()
		{
			if (m_iTrackSave > 0 && m_cNoteAttrTotal > 0)
			{
				BeamDrawLines();
				DrawTiesAtRightMargin();
			}
			m_cBeams = 0;
			m_ubRgBeam = -1;
			m_rgBeam = null;
			if (!m_fToHidden)
				DecorFlush(Int32.MaxValue, true);
			if (m_cImgSave > 0)
			{
				int cImg = m_cImgRollback > 0 && (m_flagsDrawStaff & 1) == 0 ? m_cImgRollback : m_cImgSave;
				m_cImgSave = -1;
				for (int i = 0; i < cImg; i++)
					MyImageDrawZoomed(m_rgImgSave[i].img, m_rgImgSave[i].xj, m_rgImgSave[i].yv, m_rgImgSave[i].zoomImg);
			}
			m_cImgSave = -1;
			m_flagsDrawStaff |= FDRAW_PostambleCalled;
			int ticksEnd;
			bool fAllDrawn = (m_flagsDrawStaff & 1) != 0 && m_inaNextDraw >= m_cNoteAttrSorted && m_cNoteAttrSorted >= m_cNoteAttrTotal;
			if (fAllDrawn || m_iTrackSave <= 0)
				ticksEnd = Int32.MaxValue;
			else if ((m_flagsType & 128) != 0 && m_ticksRollback > m_ticksStart)
				ticksEnd = m_ticksRollback;
			else
				ticksEnd = Math.Max(m_ticksStart + 1, m_ticksMeasureDrawn);
			m_ticksEndPrev = ticksEnd;
			m_inaNextDraw = 0;
			return ticksEnd;
		}

		// An alternate view that drew to a wider right edge sets the width the views justify to.
		public void ComputeMinXPixelsJustify(ref float xvPixelsJustify)
		{
			float xv = m_xvWidth - XVNoteNextStaff();
			if (xv < xvPixelsJustify)
				xvPixelsJustify = xv;
		}

		// A tie or slur arc in the box from (xjLeft, yvTop) to (xjRight, yvBottom): bowed up with
		// ArcFlag_Umbrella, else down; an open end (ArcFlag_Left, ArcFlag_Right) is at the margin.
		public void ArcWide1(float xjLeft, float yvTop, float xjRight, float yvBottom, int flags, int widthExtra)
		{
			if (m_canvas == null || m_fToHidden || xjRight <= xjLeft)
				return;
			float x1 = XZoomOfView(xjLeft), x2 = XZoomOfView(xjRight);
			float yEnds = YZoomOfView((flags & 4) != 0 ? yvBottom : yvTop);
			float yPeak = YZoomOfView((flags & 4) != 0 ? yvTop : yvBottom);
			float dx = (x2 - x1) / 4f;
			using (GraphicsPath path = new GraphicsPath())
			{
				path.AddBezier(x1, yEnds, x1 + dx, yPeak, x2 - dx, yPeak, x2, yEnds);
				float thick = (1.5f + widthExtra) * m_zoomY * ((flags & 4) != 0 ? 1f : -1f);
				path.AddBezier(x2, yEnds, x2 - dx, yPeak - thick, x1 + dx, yPeak - thick, x1, yEnds);
				m_canvas.FillPath(Brushes.Black, path);
			}
		}

		// Draws the accidental a note needs in its measure (the key's own needs none; a note
		// back to the key after another accidental gets a natural) before the note, and makes room.
		public void MyAccidentalDrawState(int ina, bool fStateOnly)
		{
			int iStaff = m_rgNoteAttr[ina].iStaff;
			if (iStaff < 0 || iStaff >= m_rgStaffMeasureState.Length || m_rgNoteAttr[ina].iNote >= 128)
				return;
			int accidental = m_rgNoteAttr[ina].accidental;
			int stateWas = m_rgStaffMeasureState[iStaff];
			m_rgStaffMeasureState[iStaff] = (sbyte)(accidental == 5 ? 0 : accidental);
			int accDraw = accidental == stateWas || (accidental == 5 && stateWas == 0) ? 0 : (accidental == 0 ? 5 : accidental);
			int img = ImgOfAccidental(accDraw);
			if (fStateOnly || img < 0)
				return;
			bool fUpper = (m_rgNoteAttr[ina].flagsAttr & 16) != 0;
			float xv = fUpper ? m_Treb.xvNoteNext : m_Bass.xvNoteNext;
			float yv = YMyStaff1(m_rgNoteAttr[ina].iStaffOShifted, m_rgNoteAttr[ina].flagsForce);
			if (yv != -10000f)
				MyImageDrawZoomed(img, XJustify(xv), yv, 1f);
			float width = ImgUtil.ImageWidth(img) + 2f;
			if (fUpper)
				m_Treb.xvNoteNext += width;
			else
				m_Bass.xvNoteNext += width;
		}

		// Size of text in view units, measured on the measuring canvas when there is one.
		public unsafe void MyTextSize(string strText, IFontAttrs fa, float* widthText, float* heightText)
		{
			Graphics gr = m_canvasMeasure ?? m_canvas;
			float height = 0f;
			float width = UiText.TextWidthHeight(strText, fa, gr, ref height);
			*widthText = width / m_zoomX;
			*heightText = height / m_zoomY;
		}
	}
}
