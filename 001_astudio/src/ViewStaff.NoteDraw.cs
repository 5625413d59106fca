/*
 * Lays out notes on a one- or two-clef staff view, deciding which clef each note belongs to, which
 * way its stem points and where it sits in x and y. Beamed notes that straddle clefs are split
 * into separate beams. Each beam in m_rgBeam spans note indexes ina1st..inaLast of m_rgNoteAttr,
 * and each note points back to it through iBeam; a beam whose ina1st is below zero is treated as
 * empty. NoteDraw1 advances two per-clef x cursors, m_Treb and m_Bass, keeping them in step.
 * XJustifyInit must run before XJustify, XUnJustify or MyDrawText with flag 1. Lyrics stored by
 * AddLyric are read in tick order by GetLyricOfINote through the shared m_iLyricConsume cursor.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using addUtil;
using IAddins;

namespace astudio {
    public partial class ViewStaff : IViewStaffPrint {
        /// <summary>
        /// Splits beam iBeam when its notes fall in both clefs. The beam keeps the clef of the
        /// majority, and every note in the other clef moves to one new beam with the opposite bit
        /// 2. Example: five beamed notes with two in the upper clef gives (5+1)/2 = 3; since 2 &lt;
        /// 3 the beam stays lower and the two upper notes move. Returns true only when the new
        /// beam's index is below iBeam. Returns false when nothing was split or allocation failed.
        /// </summary>
        bool BeamSplitClefs(int iBeam)
        {
            int iBeamu, ina1st, inaLast, ina;

            int flagsBeam = m_rgBeam[iBeam].flags;
            // When bit 1 is set on the beam, no split is attempted at all.
            if ((flagsBeam & (1)) >0)
                return false;
            if ((m_rgBeam[iBeam].ina1st < 0))
                return false;
            iBeamu =  -1;
            ina1st = m_rgBeam[iBeam].ina1st;
            inaLast = m_rgBeam[iBeam].inaLast;
            if (ina1st < 0 || inaLast < 0)
                return false;
            // When the first and last notes share one tick, the group is a chord rather than a
            // run, so the beam is released instead of split.
            if ((m_rgNoteAttr[ina1st].ticksQ == m_rgNoteAttr[inaLast].ticksQ))
            {
                BeamFree(iBeam);
                return false;
            }
            bool fRet = false;

            // Determine the number of notes of this beam that are in the upper
            // staff. Halve the total and see if the upper # reaches it. And while
            // we're at it, total the number of notes in the NoteAttr array around
            // this beam %cNoteAttrBeam.
            //
            int cNoteAttrBeam = 0;
            int cup = 0;
            for (ina = ina1st; ina <= inaLast; ina++)
            {
                if ((m_rgNoteAttr[ina].iBeam == iBeam))
                {
                    cNoteAttrBeam =  cNoteAttrBeam + 1;
                    if (IsNoteAttrUpperClef(ina) == true)
                    {
                        cup =  cup + 1;
                    }
                }
            }
            // start out with up/down set to the flags on 'the beam' (bit
            // Cleared above)
            //
            m_rgBeam[iBeam].flags = (sbyte)(flagsBeam & ((~1)));
            
            // see if the number of treble clef notes > half this beam's total
            if ((cup >= ((cNoteAttrBeam + 1) / 2)))
            {
                // Bit 2 marks the beam as belonging to the upper clef; a tie counts as upper
                // because of the rounding up in (count + 1) / 2.
                m_rgBeam[iBeam].flags = (sbyte)(m_rgBeam[iBeam].flags | 2);
            }
            int inaPrev = -1;
            for (ina = ina1st; ina <= inaLast; ina++)
            {
                if ((m_rgNoteAttr[ina].iBeam == iBeam))
                {
                    // compare to what we've determined this beam should be 
                    int fup = (m_rgBeam[iBeam].flags & 2)>>1;
                    // Only notes whose clef differs from the beam's chosen clef move; the rest
                    // keep iBeam and may redefine the beam's ends.
                    if ((IsNoteAttrUpperClef(ina) ? 1 : 0) != fup)
                    {
                        if ((iBeamu == -1))
                        {
                            // The new beam is allocated once, at the first mismatching note, so
                            // every off-clef note goes to that single beam even when the notes are
                            // not adjacent.
                            iBeamu = BeamAlloc();
                            if (iBeamu < 0)
                                goto LErr;
                            if (iBeamu < iBeam)
                                fRet = true;
                            m_rgBeam[iBeamu].ina1st = (short)ina;
                            // copy the tuplet masks of 'the beam'
                            m_rgBeam[iBeamu].maskDuplets = m_rgBeam[iBeam].maskDuplets;
                            m_rgBeam[iBeamu].maskTriplets = m_rgBeam[iBeam].maskTriplets;
                            m_rgBeam[iBeamu].maskQuintuplets = m_rgBeam[iBeam].maskQuintuplets;
                            m_rgBeam[iBeamu].maskSeptuplets = m_rgBeam[iBeam].maskSeptuplets;
                            // The new beam takes all of the old beam's flags except bit 2, which
                            // it gets as the opposite of the old beam's bit 2.
                            m_rgBeam[iBeamu].flags = (sbyte)(m_rgBeam[iBeam].flags & ((~2)));
                            if ((m_rgBeam[iBeam].flags & 2) == 0)
                            {
                                m_rgBeam[iBeamu].flags = (sbyte)(m_rgBeam[iBeamu].flags | (2));
                            }
                        }
                        m_rgBeam[iBeamu].inaLast = (short)ina;
                        m_rgNoteAttr[ina].iBeam = (short)iBeamu;
                        // If the moving note was the old beam's first note, ina1st is cleared; the
                        // next note that stays (the else branch) becomes the new first note.
                        if ((m_rgBeam[iBeam].ina1st == ina))
                        {
                            m_rgBeam[iBeam].ina1st = -1;
                        }
                        // If the moving note was the old beam's last note, the end falls back to
                        // inaPrev, the most recent note that stayed, or -1 if none stayed yet.
                        if ((m_rgBeam[iBeam].inaLast == ina))
                        {
                            m_rgBeam[iBeam].inaLast = (short)inaPrev;
                        }
                    }
                    else
                    {
                        if ((m_rgBeam[iBeam].ina1st < 0))
                        {
                            m_rgBeam[iBeam].ina1st = (short)ina;
                        }
                        inaPrev = ina;
                    }
                }
            }
            return fRet;
        LErr:
            return false;
        }

        /// <summary>
        /// Draws every beam that still has a first note, then clears ina1st so the same beam is
        /// skipped by later calls until it is filled again.
        /// </summary>
        void BeamDrawLines()
        {
            for (int iBeam=0; iBeam < m_cBeams; iBeam++)
            {
                if (m_rgBeam[iBeam].ina1st >= 0)
                {
                    BeamDraw(iBeam);
                    m_rgBeam[iBeam].ina1st = -1;
                }
            }
        }

        /// <summary>
        /// Computes the y of a beam end from the staff step's y. An up stem (bit 1) moves 27.35
        /// upward, is capped at yvMidClef, subtracts the delta and is floored at 0. A down stem
        /// moves the other way, is at least yvMidClef, adds the delta and is capped at the same
        /// bound YvMax returns. Example: staff y 100, mid 90, delta 5, up gives 72.65 - 5 = 67.65.
        /// Down gives 127.35 + 5 = 132.35 unless the cap is lower.
        /// </summary>
        float YvBeamTail(int iStaff, int flagsForce, 
            float yvDeltaFromNoteheadToBeam, float yvMidClef)
        {
            float yvReturn;
            // YMyStaff1 can return -10000 for an off-range step. The up path then clamps to 0, and
            // the down path lifts the value to yvMidClef before adding the delta.
            yvReturn = YMyStaff1(iStaff, flagsForce);

            if ((flagsForce & 1) >0)
            {
                yvReturn = yvReturn - 27.35f;
                if (yvReturn > yvMidClef)
                {
                    yvReturn = yvMidClef;
                }
                yvReturn = yvReturn - yvDeltaFromNoteheadToBeam;
                if (yvReturn < 0f)
                {
                    yvReturn = 0f;
                }
            }
            else
            {
                yvReturn = yvReturn + 27.35f;
                if (yvReturn < yvMidClef)
                {
                    yvReturn = yvMidClef;
                }
                yvReturn = yvReturn + yvDeltaFromNoteheadToBeam;
                float yvMax;
                if ((m_flagsType & 128) >0)
                {
                    yvMax = m_yvStaffHeight;
                }
                else
                {
                    yvMax = m_yvHeight - 3f;
                }
                
                if (yvReturn  > yvMax)
                {
                    yvReturn = yvMax;
                }
            }
            return yvReturn;
        }

        /// <summary>
        /// Moves note ina out of its current beam into the beam held in *iBeamNew. If *iBeamNew is
        /// negative, it allocates that beam and writes its index back, so the caller can pass the
        /// same variable for several notes. The new beam's tuplet mask gains the bit of the slot
        /// this note occupies. Nothing happens for a note with no beam.
        /// </summary>
        private unsafe void BeamMoveNoteToNewBeam(int ina, int* iBeamNew)
        {
            int iBeamOld = m_rgNoteAttr[ina].iBeam;
            if (iBeamOld >= 0)
            {
                int flagsBeam = m_rgBeam[iBeamOld].flags;
                short nlen = m_rgNoteAttr[ina].nlen;
                short flagsForce = m_rgNoteAttr[ina].flagsForce;
                int ticksDurQ = m_rgNoteAttr[ina].ticksDurQ;
                // The note's length, forced flags and duration are saved before BeamTossNote and
                // written back after it, so the note keeps them in its new beam.
                BeamTossNote(ina, true, true);

                int ina1stNew;

                // If removing the note left the old beam empty, there is no old first note left to
                // measure tuplet slots from.
                if ((m_rgBeam[iBeamOld].ina1st < 0))
                {
                    iBeamOld =  -1;
                }
                m_rgNoteAttr[ina].nlen = nlen;
                m_rgNoteAttr[ina].flagsForce = flagsForce;
                m_rgNoteAttr[ina].ticksDurQ = ticksDurQ;
                if ((*iBeamNew < 0))
                {
                    int iBeam = BeamAlloc();
                    *iBeamNew = iBeam;
                    // A freshly allocated beam starts with the old beam's flags, which keeps its
                    // clef and direction bits.
                    m_rgBeam[iBeam].flags = (sbyte)flagsBeam;
                }
                int iBeamNew2 = *iBeamNew;
                // A failed allocation leaves *iBeamNew negative, and the note is then left with no
                // beam entry set here.
                if (iBeamNew2 >= 0)
                {
                    m_rgNoteAttr[ina].iBeam = (short)iBeamNew2;
                    if ((iBeamOld >= 0))
                    {
                        // The reference note for tuplet slots is the old beam's remaining first
                        // note, or the moved note itself when the old beam emptied.
                        ina1stNew = m_rgBeam[iBeamOld].ina1st;
                    }
                    else
                    {
                        ina1stNew = ina;
                    }
                    if ((ina1stNew >= 0))
                    {
                        int ticksQ = m_rgNoteAttr[ina1stNew].ticksQ;
                        int ticksDurQNew = m_rgNoteAttr[ina1stNew].ticksDurQ;
                        
                        // The tuplet size comes from the new beam's masks, checked in order so a
                        // later nonzero mask wins; 2 is used only when no triplet, quintuplet or
                        // septuplet mask is set.
                        int nTuplet = 2; 
                        if ((m_rgBeam[*iBeamNew].maskTriplets != 0))
                        {
                            nTuplet =  3;
                        }
                        if ((m_rgBeam[*iBeamNew].maskQuintuplets != 0))
                        {
                            nTuplet =  5;
                        }
                        if ((m_rgBeam[*iBeamNew].maskSeptuplets != 0))
                        {
                            nTuplet =  7;
                        }

                        int ticksScan = 0;
                        // Walks nTuplet slots of ticksDurQNew ticks each and sets the bit of every
                        // slot whose offset from the note matches the reference tick within 2
                        // ticks. Example: reference tick 960, slot length 160, triplet, note at
                        // 1280: at slot 2, 1280 - 320 = 960, so bit 4 is set.
                        for (int nSwook=0; nSwook<nTuplet; nSwook++)
                        {
                            int ticksDiff;
                            ticksDiff = m_rgNoteAttr[ina].ticksQ - ticksScan;
                            if ((Math.Abs(ticksDiff - ticksQ) < 3))
                            {
                                if ((nTuplet == 2))
                                {
                                    m_rgBeam[*iBeamNew].maskDuplets = 
                                        (sbyte)(m_rgBeam[*iBeamNew].maskDuplets | (1 << nSwook));
                                }
                                else if ((nTuplet == 3))
                                {
                                    m_rgBeam[*iBeamNew].maskTriplets = 
                                        (sbyte)(m_rgBeam[*iBeamNew].maskTriplets |
                                        (1 << nSwook));
                                }
                                else if ((nTuplet == 5))
                                {
                                    m_rgBeam[*iBeamNew].maskQuintuplets = 
                                        (sbyte)(m_rgBeam[*iBeamNew].maskQuintuplets | 
                                        (1 << nSwook));
                                }
                                else
                                {
                                    m_rgBeam[*iBeamNew].maskSeptuplets = 
                                        (sbyte)(m_rgBeam[*iBeamNew].maskSeptuplets | 
                                        (1 << nSwook));
                                }
                            }
                            ticksScan = ticksDurQNew + ticksScan;
                        }
                    }
                    // The first note to join fills ina1st. Every call sets inaLast to this note,
                    // so the range ends at the note moved most recently.
                    if ((m_rgBeam[*iBeamNew].ina1st == -1))
                    {
                        m_rgBeam[*iBeamNew].ina1st = (short)ina;
                    }
                    m_rgBeam[*iBeamNew].inaLast = (short)ina;
                }
            }
        }

        /// <summary>
        /// Draws a vertical stem with a pen width and x nudge that depend on scale: 1 and 0.5 at
        /// exactly one point per pixel, otherwise 0.875 and 0.125.
        /// </summary>
        void DrawStemLine(float xjStem, float yv1, float yv2)
        {
            // Draw off by .5 or .125 pixels to the right
            //
            float widthPen;

            if ((m_pointsPerPixelX == 1.0f))
            {
                widthPen = 1f;
                xjStem = xjStem + 0.5f;
            }
            else
            {
                widthPen = 0.875f;
                xjStem = xjStem + 0.125f;
            }
            LineDrawWide(xjStem, yv1, xjStem, yv2, widthPen, 2);
        }

        // Set NoteAttribute flags that indicate user's wishes wrt stem up/down.
        // No flag bits set means that we will make our own determination.
        // If all the notes are forced to one direction the beam will go that way too.
        //
        
        unsafe void SetForceFlags(int ina1st, int inaLast, ref int flagsForce, bool* fStemSqueezed)
        {
            int ibitDir; // 0 None, 1==up, 2==down
            int ina;
            int cinaUp;
            int i2nd;
            int ibitDirPrev;
            float ypPrev;
            float ypCur;
            bool fMovedOne;
            bool fAllRests;

            // Works only on a group whose notes all share one tick, and returns early without
            // touching flagsForce if any note differs. It also returns early when notes ask for
            // conflicting forced directions. Otherwise it picks a direction, ORs it into the
            // caller's flagsForce and marks adjacent notes for sideways shifting.
            fMovedOne = false;
            cinaUp = 0;
            *fStemSqueezed = false;
            // are all the notes forced up or down?
            //
            ibitDir = 0;
            for (ina = ina1st; ina <= inaLast; ina++)
            {
                // A note at another tick means this is not a single chord, so the method gives up
                // with fStemSqueezed still false.
                if ((ina > ina1st) && (m_rgNoteAttr[ina].ticksQ != m_rgNoteAttr[ina1st].ticksQ))
                {
                    return;
                }
                int fStemDirWant = m_rgNoteAttr[ina].flagsForce & (1 |2);
                if ((ibitDir == 0))
                {
                    ibitDir = fStemDirWant;
                }
                else if (ibitDir != fStemDirWant & fStemDirWant != 0)
                {
                    return;
                }
            }
            // if we get through all this the beam doesn't have a forced direction
            if ((ibitDir == 0))
            {
                for (ina = ina1st; ina <= inaLast; ina++)
                {
                    // With caller bit 4, any note below three steps above mid staff forces
                    // direction 1. With bit 8, any note above three steps below forces 2. A note
                    // that does not trigger these falls through to the count below.
                    if ((flagsForce & 4)>0)
                    {
                        if ((m_rgNoteAttr[ina].iStaffOShifted < (m_iStaffMidStaff + 3)))
                        {
                            ibitDir = 1;
                            goto LEndRuleo;
                        }
                    }
                    else if (((flagsForce & 8)>0) && (m_rgNoteAttr[ina].iStaffOShifted > (m_iStaffMidStaff - 3)))
                    {
                        ibitDir = 2;
                        goto LEndRuleo;
                    }

                    // cinaUp counts notes that IsNoteattrStemDown reports as down, plus mid-clef
                    // notes when the first note sits below mid staff.
                    if ((IsNoteattrStemDown(ina) == true))
                    {
                        cinaUp = cinaUp + 1;
                    }
                    else if ((IStaffCropToStaff(m_rgNoteAttr[ina].iStaff) == m_iStaffMidStaff))
                    {
                        if ((m_rgNoteAttr[ina1st].iStaff < m_iStaffMidStaff))
                        {
                            cinaUp = cinaUp + 1;
                        }
                    }
                }
                ibitDir = 1;
                // More than half counted picks direction 2. Example: three notes with two counted,
                // 2 > 3/2 = 1, so 2; with one counted, direction 1.
                if ((cinaUp > ((inaLast - ina1st + 1) / 2)))
                {
                    ibitDir = 2;
                }
            }
            LEndRuleo:
            if ((ibitDir & (1 |2)) == 0)
            {
                ErrMgr.DebugAssertFalseUlc(1241);
                goto LSkipDbg;
            }
            // non-head notes all assume this dir
            // mask out existing bits (Cannot have both!)
            for (ina = ina1st; ina <= inaLast; ina++)
            {
                // Every note inherits the caller's bits 4 and 8.
                m_rgNoteAttr[ina].flagsForce = 
                    (short)(m_rgNoteAttr[ina].flagsForce | (flagsForce & (4 | 8)));
                // Bit 32 is cleared on every note except ina1st for direction 1, or except inaLast
                // for direction 2.
                if (((((ibitDir & 1) > 0) && (ina != ina1st)) || (((ibitDir & 2) > 0) && (ina != inaLast))))
                {
                    // forced dir not applied to head
                    m_rgNoteAttr[ina].flagsForce = (short)(m_rgNoteAttr[ina].flagsForce & (~32));
                }
            }
        LSkipDbg:
            flagsForce = flagsForce | ibitDir;

            fAllRests = m_rgNoteAttr[ina1st].nlen == 0;
            if (ina1st + 1 <= inaLast)
            {
                ibitDirPrev = ina1st;
        
                // ibitDirPrev holds the index of the previous note in the pair, not a direction.
                // Notes whose y values are under 8 apart get bit 512 unless the previous note
                // already has it. Thus three close notes mark only the middle one. Off-range notes
                // (the -10000 sentinel) are never paired.
                for (i2nd=ina1st+1; i2nd <= inaLast; i2nd++)
                {
                    if (m_rgNoteAttr[i2nd].nlen != 0)
                    {
                        fAllRests = false;
                    }
                    ypPrev = YMyStaff1(m_rgNoteAttr[ibitDirPrev].iStaffOShifted, flagsForce);
                    ypCur = YMyStaff1(m_rgNoteAttr[i2nd].iStaffOShifted, flagsForce);

                    if (ypPrev != -10000f && ypCur != -10000f)
                    {
                        if (Math.Abs(ypPrev - ypCur) < 8f)
                        {
                            if ((short)(m_rgNoteAttr[ibitDirPrev].flagsForce & 512)== 0)
                            {
                                m_rgNoteAttr[i2nd].flagsForce = (short)(m_rgNoteAttr[i2nd].flagsForce | 512);
                                fMovedOne = true;
                            }
                        }
                    }
                    ibitDirPrev = ibitDirPrev + 1;
                }
                // Squeeze is reported only when some note was marked, the group is not all rests
                // (nlen 0) and the direction is not 1; then bit 1024 is added to flagsForce.
                if ((fMovedOne && !fAllRests) && ((flagsForce & 1)== 0))
                {
                    *fStemSqueezed = true;
                    // set note squeeze flag
                    flagsForce = (flagsForce | 1024);
                }

            }
        }

        /// <summary>
        /// Pushes both clef cursors right so the next note clears the previous lyric and chord. The
        /// lyric end is extended by three hyphen widths when a hyphen sits between lyrics. Example:
        /// cursor 100, lyric end 95, hyphen width 4 gives 107; chord end 110 wins, so both clefs
        /// move to 110. The cursors never move left here.
        /// </summary>
        void MakeRoomForLyrics(int ina1st, int inaLast)
        {
            float xvNextNew;
            float xvJustMax;
            float xvThis = XVNoteNextStaff();
            xvNextNew = xvThis;
            xvJustMax = m_xvEndPrevLyric;
            if (m_fHyphenBetweenLyrics == true)
            {
                xvJustMax = (m_widthHyphen * 3f) + xvJustMax;
            }
            if (xvThis < xvJustMax)
            {
                xvNextNew = xvJustMax;
            }
            if (xvNextNew < m_xvEndPrevChord)
            {
                xvNextNew = m_xvEndPrevChord;
            }

            if (xvThis < xvNextNew)
            {
                SetStaffXvNoteNext(xvNextNew);
            }
        }

        /// <summary>
        /// Computes the x of note ina and writes it to *xvStemParm. It advances the clef cursor
        /// chosen by flagsAttr bit 16 and records the stem direction used. A note with nonzero
        /// iMeasureKind trips a debug assert and is skipped.
        /// </summary>
        unsafe void NoteDraw1(int ina, int nlen, int flagsForce, float* xvStemParm)
        {
            float xvShiftImgStemDown = 4f;
            bool fStemUp = false;
            float xv;
            int f;
            bool fTrebOrBass;
            int ticks;
            int ticksPrev;

            if ((m_rgNoteAttr[ina].iMeasureKind != 0))
            {
                ErrMgr.DebugAssertFalseUlc(1242);
                return;
            }
            
            ticks = m_rgNoteAttr[ina].ticksQ;
            m_rgNoteAttr[ina].ticksDrawn = ticks;
            MyAccidentalDrawState(ina, false);
            SetGridXvOfTicks(ticks);
            fTrebOrBass = (m_rgNoteAttr[ina].flagsAttr & (16)) >> 4>0;
            bool fChordAdjNow = false;
            // A note at or before the previous tick of its own clef reuses the previous x as a
            // chord member. When no direction is forced, it copies the previous stem direction and
            // skips the direction logic below.
            if ((fTrebOrBass == true))
            {
                ticksPrev = m_Treb.ticksNotePrev;
                if ((ticks <= ticksPrev))
                {
                    m_Treb.xvNoteNext = m_Treb.xvNotePrev;
                    if ((((flagsForce & 3) == 0)))
                    {
                        fStemUp = false;
                        if ((m_Treb.fPrevUp == true))
                        {
                            fStemUp = true;
                        }
                        fChordAdjNow = true;
                    }
                }
                else if ((ticks <= m_Bass.ticksNotePrev && m_Bass.xvNotePrev >= m_Treb.xvNotePrev))
                {
                    m_Treb.xvNoteNext = m_Bass.xvNotePrev;
                }
                else if ((m_Treb.xvNoteNext < m_Bass.xvNoteNext))
                {
                    m_Treb.xvNoteNext = m_Bass.xvNoteNext;
                }
                m_Treb.xvNotePrev = m_Treb.xvNoteNext;
                xv = m_Treb.xvNoteNext;
            }
            else
            {
                // Bass Clef Note
                ticksPrev = m_Bass.ticksNotePrev;
                if ((ticks <= ticksPrev))
                {
                    m_Bass.xvNoteNext = m_Bass.xvNotePrev;
                    if (((flagsForce & 3) == 0))
                    {
                        fStemUp = false;
                        if ((m_Bass.fPrevUp == true))
                        {
                            fStemUp = true;
                        }
                        fChordAdjNow = true;
                    }
                }
                else if (((ticks <= m_Treb.ticksNotePrev) && m_Treb.xvNotePrev >= m_Bass.xvNotePrev))
                {
                    m_Bass.xvNoteNext = m_Treb.xvNotePrev;
                }
                else if ((m_Bass.xvNoteNext < m_Treb.xvNoteNext))
                {
                    m_Bass.xvNoteNext = m_Treb.xvNoteNext;
                }
                m_Bass.xvNotePrev = m_Bass.xvNoteNext;
                xv = m_Bass.xvNoteNext;
            }

            // Bits 128 and 4096 each add 7, so a note with both moves 14 to the right.
            if ((flagsForce & 128)>0)
            {
                xv = xv + 7f;
            }
            if ((flagsForce & 4096)>0)
            {
                // Shift squeezed notes to the right
                xv = xv + 7f;
            }
            // Lengths above 6 are treated as 6 for the rest of this method.
            if ((nlen > 6))
            {
                nlen = 6;
            }
            f = flagsForce & (512 |1024);
            if (f == 512 || f == (512 |1024))
            {
                flagsForce = flagsForce | 8192;
            }

            // determine stem direction
            if ((fChordAdjNow == false && nlen > 0))
            {
                fStemUp = true;
                if (((flagsForce & 1) == 0))
                {
                    if (((flagsForce & 2)> 0 || (IsNoteattrStemDown(ina) == true)))
                    {
                        fStemUp = false;
                    }
                }
            }

            // Up-stem notes shift left by m_xvShiftImgStemUp and are marked with flagsAttr bit 8.
            // Zero-length notes move 4 right when up and 4 left otherwise, and do not update
            // fPrevUp.
            if ((fStemUp == true))
            {
                if ((nlen > 0))
                {
                    xv = xv - m_xvShiftImgStemUp;
                    if ((fTrebOrBass))
                    {
                        m_Treb.fPrevUp = true;
                    }
                    else
                    {
                        m_Bass.fPrevUp = true;
                    }
                }
                else
                {
                    xv = xv + xvShiftImgStemDown;
                }
                m_rgNoteAttr[ina].flagsAttr = (short)(m_rgNoteAttr[ina].flagsAttr | (8));
            }
            else if ((nlen > 0))
            {
                if ((fTrebOrBass))
                {
                    m_Treb.fPrevUp = false;
                }
                else
                {
                    m_Bass.fPrevUp = false;
                }
            }
            else
            {
                xv = xv - xvShiftImgStemDown;
            }

            // Notes carrying both 512 and 1024 get another 7 to the right.
            if ((f & (1536 ))== (1536 ))
            {
                xv = xv + 7f;
            }
            if ((flagsForce & (16))> 0)
            {
                m_rgNoteAttr[ina].flagsAttr = (short)(m_rgNoteAttr[ina].flagsAttr | (4));
            }
            // Near the left edge (xv below 38), a note with stored bit 64 that is not tied to an
            // earlier note at index 1 or above moves 8 right; e.g. 35 becomes 43.
            if ((((xv - 30f) < 8f)))
            {
                if (((m_rgNoteAttr[ina].flagsForce & 64))!=((short)0) 
                    && (m_rgNoteAttr[ina].inaTiedToPrev < 1))
                {
                    xv = xv + 8f;
                }
            }

            *xvStemParm = xv;
        }

        /// <summary>
        /// Unless m_flagsType bit 2048 is set, moves iStaff by whole octaves of 7 steps until it is
        /// within m_iStaffLowNote..m_iStaffHighNote. Example: high 40, step 52 goes to 45 then 38.
        /// </summary>
        void DoOctaveShift(ref short iStaff)
        {
            if ((m_flagsType & 2048)==0)
            {
                if ((iStaff > m_iStaffHighNote))
                {
                    do
                    {
                        iStaff = (short)(iStaff - 7);
                    } while (!(iStaff <= m_iStaffHighNote));
                }
                if ((iStaff < m_iStaffLowNote))
                {
                    do
                    {
                        iStaff = (short)(iStaff + 7);
                    } while (!(iStaff >= m_iStaffLowNote));
                }
            }
        }

        /// <summary>
        /// Appends a lyric or text event and records the tick of the note it follows. When the
        /// count reaches capacity, the capacity grows by 10 and the array is sized one past it;
        /// e.g. count 20 on capacity 20 gives capacity 30 and length 31.
        /// </summary>
        void AddLyric(bool fLyric, string strVerses, int ticksEv)
        {
            int iLyric;
            int iLyric2;
            int iNote;
            int ticks;
            int cLyrics = m_cLyrics;
            iLyric =  cLyrics;
            cLyrics = cLyrics + 1;
            m_cLyrics = cLyrics;
            if (cLyrics >= m_ubLyrics)
            {
                iLyric2 = cLyrics + 10;
                m_ubLyrics = iLyric2;
                Array.Resize(ref m_rgLyrics, iLyric2 + 1);
            }
            m_rgLyrics[iLyric].fLyric = fLyric;
            m_rgLyrics[iLyric].str = strVerses;
            m_rgLyrics[iLyric].ticksEv = ticksEv;
            m_rgLyrics[iLyric].ticksEvPrev =  -1;
            // update previous note %ticksNotePrev
            iNote = 0;
            // ticksEvPrev keeps the last note tick strictly before ticksEv in array order, which
            // is the latest earlier note when the first m_cNoteAttrSorted entries are
            // tick-ordered. It stays -1 when no note comes earlier, and an event at a note's own
            // tick does not count that note.
            if ((m_cNoteAttrSorted > 0))
            {
                do
                {
                    // lyrics or texts at the same tick are attached to the next note
                    ticks = m_rgNoteAttr[iNote].ticksQ;
                    if ((ticksEv > ticks))
                    {
                        m_rgLyrics[iLyric].ticksEvPrev = ticks;
                    }
                    iNote =  iNote + 1;
                } while (!(iNote >= m_cNoteAttrSorted));
            }
        }

        /// <summary>
        /// Collects all lyric (fLyric true) or text (false) entries for note ina, starting at
        /// m_iLyricConsume and stopping at the first entry past the note. Lyrics are merged line by
        /// line with what was already collected, while texts are concatenated. With fConsume, the
        /// cursor moves past every qualifying entry of either kind, so a later call will not see
        /// them. Returns an empty string when nothing matches.
        /// </summary>
        string GetLyricOfINote(int ina, bool fLyric, bool fConsume)
        {
            int i;
            string strJustVerses;

            string strSum = "";
            int ticks = m_rgNoteAttr[ina].ticksNoteRaw;

            int ticksNote = ticks;
            if ((m_fSwing8thNotes == true) && m_rgNoteAttr[ina].nlen == 3)
            {
                ticksNote = ticks;
            }
            i = m_iLyricConsume;
            if ((i < m_cLyrics))
            {
                do
                {
                    string strLine;
                    string strLyr;
                    bool fMore1 = default;
                    bool fMore2 = default;

                    ticks = m_rgLyrics[i].ticksEv;
                    int ticksQ = m_rgNoteAttr[ina].ticksQ;

                    // Only entries whose preceding note tick is earlier than this note's raw tick
                    // belong to it; others are passed over without consuming.
                    if ((ticksNote > m_rgLyrics[i].ticksEvPrev))
                    {
                        // Scanning stops at the first entry after both the quantized and raw tick.
                        // A measure-kind note also stops at an entry on its exact tick.
                        if ((ticks > ticksQ && ticks > 
                              m_rgNoteAttr[ina].ticksNoteRaw)
                            || (ticks == ticksQ && m_rgNoteAttr[ina].iMeasureKind != 0)) 
                        {
                            break;
                        }
                        if ((m_rgLyrics[i].fLyric == fLyric))
                        {
                            // Line iLine of the collected text, plus a separating space when
                            // nonempty, is joined with line iLine of the new entry, lines
                            // separated by CRLF. At most 8 lines are merged, and merging ends once
                            // neither source reports more lines.
                            if ((fLyric == true && !string.IsNullOrEmpty(strSum)))
                            {
                                string strSum2 = "";
                                int iLine = 0;
                                do
                                {
                                    strLine = TrkUtil.GetLineFromStr(iLine, strSum, ref fMore2);
                                    strLyr = TrkUtil.GetLineFromStr(iLine, m_rgLyrics[i].str, ref fMore1);
                                    if (strLine == " ")
                                        strLine = "";
                                    if (!(string.IsNullOrEmpty(strLine)))
                                    {
                                        strLine = strLine + " ";
                                    }
                                    if ((iLine > 0))
                                    {
                                         strSum2 = strSum2 + "\r\n";
                                    }
                                    strSum2 = strSum2 + strLine + strLyr;
                                    if (!(fMore1) && !(fMore2))
                                    {
                                        break;
                                    }
                                    iLine = iLine + 1;
                                } while (iLine <= 7);
                                strSum = strSum2;
                            }
                            else
                            {
                                strSum = strSum + m_rgLyrics[i].str;
                            }
                        }
                        if ((fConsume == true))
                        {
                            m_iLyricConsume = i + 1;
                        }
                    }
                    i =  i + 1;
                } while (!(i >= m_cLyrics));
            }
            strJustVerses = strSum;
            return strJustVerses;
        }

        /// <summary>
        /// Creates the Graphics for the staff form and keeps it in m_canvas for MyDrawText. Low
        /// interpolation is used when zoomed out and nearest neighbor otherwise. A half-pixel
        /// offset is set and smoothing is turned off.
        /// </summary>
        void MyCreateGraphics()
        {
            // get the context for the report our user is drawing
            m_canvas = m_pformTrkStaff.CreateGraphics();
            Graphics Context = m_canvas;

            if (m_zoom < 1f)
            {
                Context.InterpolationMode
                    = System.Drawing.Drawing2D.InterpolationMode.Low;
            }
            else
            {
                Context.InterpolationMode
                    = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            }
            Context.PixelOffsetMode = 
                System.Drawing.Drawing2D.PixelOffsetMode.Half;
            Context.SmoothingMode = 
                System.Drawing.Drawing2D.SmoothingMode.None;
        }

        /// <summary>
        /// Returns the image width from ImgUtil. Above zoom 1, five accidental images use fixed
        /// widths instead.
        /// </summary>
        float MyImageWidth(int iImg)
        {
            float wReturn;

            wReturn = ImgUtil.ImageWidth(iImg);
            if (m_zoom > 1.0f)
            {
                if ((iImg == IMGF.Sharp))
                {
                    wReturn = 6f;
                }
                else if ((iImg == IMGF.Flat))
                {
                    wReturn = 5.25f;
                }
                else if ((iImg == IMGF.Natural))
                {
                    wReturn = 5.625f;
                }
                else if ((iImg == IMGF.Sharp2))
                {
                    wReturn = 6.125f;
                }
                else if ((iImg == IMGF.Flat2))
                {
                    wReturn = 8.625f;
                }
            }
            return wReturn ;
        }

        /// <summary>
        /// Draws black text at view coordinates mapped by m_rcView origin plus zoom, truncated to
        /// whole device units. Flag 1 applies justification to x first. The size is measured unless
        /// flag 4 is set without flag 2 and layout bit 268435456 is clear; when not measured,
        /// *widthText and *heightText keep the caller's values.
        /// </summary>
        unsafe void MyDrawText(string strText, float x, float yv, IFontAttrs fa, int flags, 
            float* widthText, float* heightText)
        {
            float f1;
            float xv;
            if ((flags & 1) > 0)
            {
                xv = XJustify(x);
            }
            else
            {
                xv = x;
            }

            float xP = (float)(m_rcView.Left + m_zoomX * xv);
            float yP = (float)(m_rcView.Top + m_zoomY * yv);

            UiText.DrawTextBlack(strText, (int)xP, (int)yP, fa, m_canvas);

            if ((flags & 4) == 0 || ((flags & 2)) > 0 || (m_flagsDrawStaff & 268435456) != 0)
            {
                MyTextSize(strText, fa, widthText, heightText);

                // In layout mode, text drawn with flag 2 widens m_yvLayoutTop and m_yvLayoutBottom
                // to cover its top and its top plus height.
                if ((m_flagsDrawStaff & 268435456) != 0)
                {
                    if ((flags & 2) > 0)
                    {
                        if ((yv < m_yvLayoutTop))
                        {
                            m_yvLayoutTop = yv;
                        }
                        f1 = *heightText + yv;
                        if ((f1 > m_yvLayoutBottom))
                        {
                            m_yvLayoutBottom = f1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives the same lower bound that YvBeamTail applies to down-stem beam tails.
        /// </summary>
        float YvMax()
        {
            // check the page mode flag and decide whether or not to have
            // everything be confined to the staff (plus note extensions),
            // or allow the entire page
            if ((m_flagsType & 128) != 0)
            {
                return m_yvStaffHeight;
            }
            else
            {
                return m_yvHeight - 3f;
            }
        }

        float YvMidClef(bool fUpperClef)
        {
            float yvReturn;
            if ((fUpperClef == true))
            {
                yvReturn = (m_yv2Staff + m_yv1Staff) * 0.5f;
                int ibitChoice = m_iStaffStyle;
                if ((ibitChoice == 1 || ibitChoice == 14))
                {
                    yvReturn = yvReturn - 8f;
                }

            }
            else
            {
                yvReturn = (m_yv4Staff + m_yv3Staff) * 0.5f;
            }
            return yvReturn;
        }

        /// <summary>
        /// Sets the justification origin at the rightmost clef cursor and a scale that stretches
        /// the remaining width. Without flag 1073741824, m_xvPixelsJustify is zeroed, so the scale
        /// stays 1. A positive amount is used only if twice it fits within the width; a negative
        /// one always compresses.
        /// </summary>
        void XJustifyInit(int flagsDrawStaff)
        {
            float xvJustWhereToBePix;
            float xvNextNew;
            xvNextNew = XVNoteNextStaff() ;

            m_xvJustifyLeft = xvNextNew;

            m_xScaleJustify = 1f;

            if ((flagsDrawStaff & 1073741824) == 0)
            {
                m_xvPixelsJustify = 0f;
            }
            if ((m_xvPixelsJustify != 0f))
            {
                if ((m_xvPixelsJustify > 0f))
                {
                    if ((((m_xvPixelsJustify * 2f) <= m_xvWidth) && m_xvWidth >0))
                    {
                        xvJustWhereToBePix = m_xvWidth - xvNextNew;
                        // Example: width 800, origin 200, amount 100 gives 600 / 500 = 1.2, so x
                        // 700 maps to 200 + 500 × 1.2 = 800, the right edge. An amount of -100
                        // gives 600 / 700, about 0.857.
                        m_xScaleJustify = 
                            xvJustWhereToBePix / (xvJustWhereToBePix - m_xvPixelsJustify);
                    }
                }
                else
                {
                    xvJustWhereToBePix = m_xvWidth - xvNextNew;
                    m_xScaleJustify = 
                        xvJustWhereToBePix / (xvJustWhereToBePix - m_xvPixelsJustify);
                }
            }
        }

        /// <summary>
        /// Scales distances right of m_xvJustifyLeft by m_xScaleJustify; positions at or left of
        /// the origin are unchanged.
        /// </summary>
        float XJustify(float xv)
        {
            if (((m_xScaleJustify != 1f) && (xv > m_xvJustifyLeft)))
            {
                xv = ((xv - m_xvJustifyLeft) * m_xScaleJustify) + m_xvJustifyLeft;
            }
            return xv;
        }

        /// <summary>
        /// Inverts XJustify; with the example scale 1.2 and origin 200, 800 maps back to 700.
        /// </summary>
        float XUnJustify(float xj)
        {
            if ((xj > m_xvJustifyLeft))
            {
                xj = (xj - m_xvJustifyLeft) / m_xScaleJustify + m_xvJustifyLeft;
            }
            return xj;
        }

        /// <summary>
        /// Maps staff step iStaff to a y: gc_yStaffKey2 per step below m_iStaffHighLine, measured
        /// from m_yv1Staff. Returns -10000 for steps outside the note range unless m_flagsType bit
        /// 128 or 2048 is set; SetForceFlags checks for that value.
        /// </summary>
        float YMyStaff1(int iStaff, int flagsForce)
        {
            int flagsType = m_flagsType;
            if (((flagsType & 128) == 0) && ((flagsType & 2048) == 0))
            {
                if ((iStaff < m_iStaffLowNote) || (iStaff > m_iStaffHighNote))
                {
                    return  -10000f;
                }
            }
            int iStepsDown = m_iStaffHighLine - iStaff ;
            float yReturn = ChordUtil.gc_yStaffKey2 * iStepsDown + m_yv1Staff ;

            // With more than one clef, lower-clef notes drop by 16, the lyric height and the space
            // between clefs, plus 8 for style 2 with multiple styles. The clef test matches
            // IsUpperClef: bit 4 means upper, bit 8 lower, otherwise the step compared with
            // m_iStaffHighNote - 14.
            if (m_cClefs != 1)
            {
                if ((flagsForce & 4) == 0)
                {
                    bool fUpper = false;
                    if ((flagsForce & 8) == 0)
                    {
                        fUpper = iStaff >= m_iStaffHighNote - 14;
                    }
                    if (!fUpper) 
                    {
                        yReturn = yReturn + 16f;
                        // StyleBigTreble puts some writing between the staves
                        if ((m_iStaffStyle == 2))
                        {
                            if ((m_fMultipleStyles == true))
                            {
                                // Kind of a KLUDGE FIX: When multiple clef styles appear in the
                                // same view you get the unwanted effect where the top line of
                                // the bass clef changes position instead of the bottom line.
                                //
                                yReturn = yReturn + 8f;
                            }
                        }
                        // Lyrics go between the two staves.
                        if ((m_fDrawLyrics == true))
                        {
                            yReturn = m_yvHeightLyricsCur + yReturn;
                        }
                        yReturn = m_yzSpaceBetweenClefsAdj + yReturn;
                    }
                }
            }
            return yReturn;
        }

        // clip up or down relative to max and min staff notes
        int IStaffCropToStaff(int iStaff)
        {
            // Returns the octave equivalent of iStaff inside the note range. Example: high 40,
            // step 50: (50 - 40 - 1) / 7 = 1, so 50 - 14 = 36; step 47 gives 40. With low 10, step
            // 2 gives 2 + 7 + 7 = 16 and step 3 gives 10.
            int iStaffReturn;
            int iStaffHigh = m_iStaffHighNote;
            if ((iStaff > iStaffHigh))
            {
                iStaff = (int)(-7 - ((iStaff - iStaffHigh - 1) / 7) * 7 + iStaff);
            }
            int iStaffLow = m_iStaffLowNote;
            if ((iStaff < iStaffLow))
            {
                iStaff = (int)((iStaffLow - iStaff - 1) / 7) * 7 + iStaff + 7;
            }

            iStaffReturn = iStaff;
            return iStaffReturn;
        }

        /// <summary>
        /// Decides the clef of note ina using the first note it is tied or chorded back to. A
        /// negative index gives false and a single clef gives true.
        /// </summary>
        bool IsNoteAttrUpperClef(int ina)
        {
            int inaChord1st;
            NOTEATTR[] pina;
            int iStaff;
            int flagsForce;

            if (ina < 0)
            {
                return false;
            }
            if ((m_cClefs == 1))
            {
                return true;
            }

            while ((true))
            {
                pina = m_rgNoteAttr;
                // The walk continues while flagsAttr bit 256 is set. It stops at an index that is
                // negative or not earlier than the current note, so it cannot loop.
                if ((((short)(pina[ina].flagsAttr & (256))) == 0))
                {
                    break;
                }
                inaChord1st = pina[ina].inaTiedToPrev;
                if ((inaChord1st < 0 || inaChord1st >= ina))
                {
                    break;
                }
                ina = inaChord1st;
            }
            iStaff = pina[ina].iStaffOShifted;
            flagsForce = pina[ina].flagsForce;
            return IsUpperClef(iStaff, flagsForce);
        }

        /// <summary>
        /// Bit 4 forces upper and bit 8 forces lower; otherwise steps from m_iStaffHighNote - 14
        /// upward are upper, e.g. 26 and above when the high note is 40.
        /// </summary>
        bool IsUpperClef(int iStaff, int flagsForce)
        {
            // always call IsNoteAttrUpperClef, it deals well with notes tied to
            // preceding unjustified notes
            if ((m_cClefs == 1))
            {
                return true;
            }
            if ((flagsForce & 4) > 0)
            {
                return true;
            }
            if ((flagsForce & 8) > 0)
            {
                return false;
            }
            bool fUpper;
            if ((iStaff >= m_iStaffHighNote - 14))
            {
                fUpper = true;
            }
            else
            {
                fUpper = false;
            }
            return fUpper;
        }

        /// <summary>
        /// Decides the stem direction of note ina. Forced bits decide first, with bit 2 (down)
        /// checked before bit 1 (up).
        /// </summary>
        bool IsNoteattrStemDown(int ina)
        {
            int iStaffOShifted;
            int flagsForce;
            NOTEATTR[] pina = m_rgNoteAttr;
            flagsForce = pina[ina].flagsForce;
            if ((flagsForce & 2) >0)
            {
                return true;
            }
            if ((flagsForce & 1) >0)
            {
                return false;
            }
            iStaffOShifted = pina[ina].iStaffOShifted;
            bool fIsTrebleOrUpper = IsNoteAttrUpperClef(ina);

            // A cross-clef note points down only far enough into the other clef. From upper to
            // lower it needs a step above m_iStaffLowNote + 20; from lower to upper, at least
            // m_iStaffLowNote + 8. Otherwise it points up.
            if (((short)(pina[ina].flagsEv & 8) != 0) ||
                (fIsTrebleOrUpper != IsUpperClef(iStaffOShifted, flagsForce)))
            {
                // There's an opposing clef marking in the note struct or its
                // correct position is in the other staff.
                //
                if (fIsTrebleOrUpper == true)
                {
                    // upper to lower
                    if ((iStaffOShifted > m_iStaffLowNote + 20))
                    {
                        return true;
                    }
                }
                else
                {
                    // lower to upper
                    if ((iStaffOShifted >= m_iStaffLowNote + 8))
                    {
                        return true;
                    }
                }
            }
            else 
            {
                // note has a correct clef for wherever it's set on the staff.
                if ((IsStemDown(iStaffOShifted) == true))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Decides the stem direction from staff position alone. With two clefs, the step points up
        /// (false) when it is low enough and below m_iStaffHighLine minus 4, or minus 2 for styles
        /// 4 and 6. Low enough means under m_iStaffLowNote + 6 for styles 3 and 5 and + 8
        /// otherwise, or at or above m_iStaffMidStaff.
        /// </summary>
        bool IsStemDown(int iStaff)
        {
            int ststyle;
            int iMidStaff;

            if ((m_cClefs == 2))
            {
                ststyle = m_iStaffStyle;
                if ((ststyle == 3 || ststyle == 5))
                {
                    if ((iStaff < m_iStaffLowNote + 6 || iStaff >= m_iStaffMidStaff))
                    {
                        if ((iStaff < (m_iStaffHighLine - 4)))
                        {
                            return false;
                        }
                    }
                }
                else if ((ststyle == 4 || ststyle == 6))
                {
                    if ((iStaff < m_iStaffLowNote + 8 || iStaff >= m_iStaffMidStaff))
                    {
                        if ((iStaff < (m_iStaffHighLine - 2)))
                        {
                            return false;
                        }
                    }
                }
                else //if regular clef.
                {
                    if ((iStaff < m_iStaffLowNote + 8 || iStaff >= m_iStaffMidStaff))
                    {
                        if ((iStaff < (m_iStaffHighLine - 4)))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            else 
            {
                // With one clef, the middle is the average of high and low notes. Example: 40 and
                // 10 give 25. Styles 1, 14, 23 and 24 point down from 26, and the others point
                // down from 24.
                iMidStaff = (m_iStaffHighNote + m_iStaffLowNote) / 2;
                if ((m_iStaffStyle == 1 || m_iStaffStyle == 14 
                    || m_iStaffStyle == 23 || m_iStaffStyle == 24))
                {
                    return iStaff > iMidStaff;
                }
                return iStaff >= iMidStaff - 1;
            }
        }
        // xv is best known x for intra staff element
        // but align unstemmed notes only if appropriate
        // staffviewstaff must remember this, two staffs per
        // staffviewstaff
        // I wish I could generalize to multiple staffs but
        // this is a good quick start

        void SetStaffXvNoteNext(float xvNew)
        {
            // Every x of both clef cursors is set to one value, so the next note in either clef,
            // including a chord member reusing xvNotePrev, lands there.
            m_Bass.xvNoteNext  = xvNew;
            m_Bass.xvNotePrev = xvNew;
            m_Bass.xvNoteEndPrev = xvNew;

            m_Treb.xvNoteNext  = xvNew;
            m_Treb.xvNotePrev = xvNew;
            m_Treb.xvNoteEndPrev = xvNew;
        }

        /// <summary>
        /// Returns the rightmost of the two clef cursors; the bass cursor wins only when strictly
        /// greater.
        /// </summary>
        float XVNoteNextStaff()
        {
            if (m_Bass.xvNoteNext > m_Treb.xvNoteNext)
                return m_Bass.xvNoteNext;
            return m_Treb.xvNoteNext;
        }
    }
}
