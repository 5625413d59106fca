/*
 * Maps note lengths in ticks to note-length codes and snaps note starts and lengths onto a grid.
 * Static Init builds 32-entry duration and name tables indexed by note-length code.
 * TicksPerQNoteChanged refills the durations, and a mask of usable tuplet kinds, from the current
 * ticks per quarter note. An instance is set up by the instance Init for one grid, strength,
 * sensitivity and drag/push setting, and then QuantNote is called once per note. QuantNote uses
 * NoteLen to pick the nearest table length and shifts the start toward a grid, dotted or tuplet
 * line. GetRegNlenMinNote and SetRegNlenMinNote keep the global minimum note in step with a stored
 * setting.
 */
namespace astudio {
    using System;
    using System.Runtime.InteropServices;

    public class Quantize {
        /// <summary>
        /// Bit flags for flagsNlen, set in the static constructor: dotted 1, triplet 2, quintuplet
        /// 4, septuplet 8, and FNLEN_ALL_OK 15 for all four. NoteLen and QuantNote also read the
        /// bits 0x10, 0x20 and 0x40.
        /// </summary>
        public static int FNLEN_DottedOk;
        public static int FNLEN_TripletOk;
        public static int FNLEN_QuintupletOk;
        public static int FNLEN_SeptupletOk;
        public static int FNLEN_ALL_OK;
        public static string SZ_MinNote;
        /// <summary>
        /// Global minimum note code and its tick length. GetRegNlenMinNote, SetRegNlenMinNote and
        /// TicksPerQNoteChanged each update both together, so the two stay in step.
        /// </summary>
        public static int g_nlenMinNote;
        public static int g_ticksMinNote;
        /// <summary>
        /// Duration table indexed by note-length code: 0–6 run from whole to 64th, and 7–13 are
        /// their dotted forms. 15–19 are triplets of half through 32nd, 21–25 are quintuplets and
        /// 27–31 are septuplets. Entries 14, 20 and 26 are not written by TicksPerQNoteChanged, and
        /// NoteLen's loops start past them.
        /// </summary>
        private static int[] s_mpNlenDur;
        private static string[] s_mpNlenToName;
        /// <summary>
        /// All bits are set except the tuplet flags whose count does not divide the ticks per
        /// quarter note evenly. NoteLen ANDs its flags with this mask.
        /// </summary>
        private static int s_flagsNlenValidMask;
        private int m_ticksMeasurePrevQuant;
        private int m_ticksGrid;
        private int m_nlenMinNoteDur;
        /// <summary>
        /// Exact tuplet spacings in ticks. For triplets, 0.0 means the grid divides by 3, so the
        /// integer m_ticksTripletQuant fields are used instead.
        /// </summary>
        private double m_R4ticksTriplet;
        private double m_R4ticksQuintuplet;
        private double m_R4ticksSeptuplet;
        private double m_percentStrength;
        private int m_ticksSensitivity;
        private int m_ticksDragOrPush;
        private int m_ticksGrid2;
        private int m_ticksDotQuant;
        private int m_ticksDotQuant2;
        private int m_ticksTripletQuant;
        private int m_ticksTripletQuant2;
        private bool m_fFastOptions;

        /// <summary>
        /// Sets the grid from the start resolution and precomputes the half-grid, dotted and tuplet
        /// spacings. Example with 480 ticks per quarter and nlenMinNoteStart 4: grid
        /// 480/(1&lt;&lt;2) = 120 and half-grid 60. Dotted is 180 with half 90, triplet is 80 with
        /// half 40 (120 divides by 3), quintuplet is 48.0 and septuplet is about 34.29.
        /// </summary>
        public void Init(int ticksMeasurePrev, int nlenMinNoteStart, int nlenMinNoteDur, int iPercentStrength, int iPercentSensitivity, int iDragOrPush)
        {
            int ticksGrid;
            int ticksDot;
            int ticksTriplet;
            double ticksTripletExact;
            double ticksGridExact;
            this.m_ticksMeasurePrevQuant = ticksMeasurePrev;
            // Matches the duration table for codes 2 through 6: a quarter divides by 1 and a 64th
            // by 16.
            this.m_ticksGrid = ticksGrid = (SeqMgr.TicksPerQNote() / (1 << (nlenMinNoteStart - 2)));
            this.m_ticksGrid2 = (ticksGrid / 2);
            ticksDot = ((ticksGrid * 3) / 2);
            this.m_ticksDotQuant = ticksDot;
            this.m_ticksDotQuant2 = (ticksDot / 2);
            ticksGridExact = (double)(ticksGrid);
            this.m_R4ticksTriplet = ticksTripletExact = (ticksGridExact * 0.6666666666666666);
            // The integer triplet spacing is exact only when the grid divides by 3. In that case
            // m_R4ticksTriplet is reset to 0.0, which tells QuantNote to take the integer path.
            if ((ticksGrid % 3) == 0)
            {
                ticksTriplet = (int)ticksTripletExact;
                this.m_ticksTripletQuant = ticksTriplet;
                this.m_ticksTripletQuant2 = (ticksTriplet / 2);
                this.m_R4ticksTriplet = 0.0;
            }
            this.m_R4ticksQuintuplet = (ticksGridExact * 0.4);
            this.m_R4ticksSeptuplet = (ticksGridExact * 0.2857142857142857);
            this.m_nlenMinNoteDur = nlenMinNoteDur;
            // Strength becomes a fraction (100 → 1.0), and sensitivity is a percentage of the
            // grid. Drag/push is a quarter grid per 100, so 100 gives 30 ticks on a 120-tick grid.
            this.m_percentStrength = (double)(iPercentStrength * 0.01);
            this.m_ticksSensitivity = ((ticksGrid * iPercentSensitivity) / 100);
            this.m_ticksDragOrPush = ((ticksGrid * iDragOrPush) / 400);
            // With full strength and no sensitivity or drag, QuantNote snaps exactly and skips the
            // scaled and random path.
            if ((iPercentStrength == 100) && (iPercentSensitivity == 0) && (iDragOrPush == 0))
            {
                this.m_fFastOptions = true;
            }
            else
            {
                this.m_fFastOptions = false;
            }
        }

        /// <summary>
        /// Allocates the 32-entry tables, fills the durations (which needs the arrays) and then
        /// builds the names. The loop names 7–13 "Dotted …". For base codes 0–5 it also names 14–19
        /// Triplet, 20–25 Quintuplet and 26–31 Septuplet, so 16 becomes "Quarter Triplet".
        /// </summary>
        public static void Init()
        {
            int nlen;
            int nlenTriplet;
            s_mpNlenDur = new int[0x20];
            s_mpNlenToName = new string[0x20];
            TicksPerQNoteChanged();
            s_mpNlenToName[0] = "Whole";
            s_mpNlenToName[1] = "Half";
            s_mpNlenToName[2] = "Quarter";
            s_mpNlenToName[3] = "8th";
            s_mpNlenToName[4] = "16th";
            s_mpNlenToName[5] = "32nd";
            s_mpNlenToName[6] = "64th";
            nlen = 0;
            do
            {
                nlenTriplet = nlen + 14;
                s_mpNlenToName[nlenTriplet - 7] = "Dotted " + s_mpNlenToName[nlen];
                if (nlen < 6)
                {
                    s_mpNlenToName[nlenTriplet] = s_mpNlenToName[nlen] + " Triplet";
                    s_mpNlenToName[nlenTriplet + 6] = s_mpNlenToName[nlen] + " Quintuplet";
                    s_mpNlenToName[nlenTriplet + 12] = s_mpNlenToName[nlen] + " Septuplet";
                }
                nlen += 1;
            }
            while (nlen <= 6);
        }

        /// <summary>
        /// Rebuilds the durations from the current ticks per quarter note. With 480, the plain
        /// lengths are 1920, 960, 480, 240, 120, 60 and 30, and the dotted quarter (9) is 720. The
        /// quarter triplet (16) is 320, the quarter quintuplet (22) is 192, and the quarter
        /// septuplet (28) is 960/7 truncated to 137.
        /// </summary>
        public static void TicksPerQNoteChanged()
        {
            int nlen;
            int ticksPerQNote = SeqMgr.TicksPerQNote();
            s_mpNlenDur[0] = ticksPerQNote << 2;
            nlen = 1;
            do {
                s_mpNlenDur[nlen] = s_mpNlenDur[nlen - 1] / 2;
                nlen += 1;
            }
            while (nlen <= 6);
            nlen = 7;
            do {
                s_mpNlenDur[nlen] = (s_mpNlenDur[nlen - 7] * 3) / 2;
                nlen += 1;
            }
            while (nlen <= 13);
            nlen = 15;
            do {
                s_mpNlenDur[nlen] = (s_mpNlenDur[nlen - 14] * 2) / 3;
                nlen += 1;
            }
            while (nlen <= 19);
            nlen = 21;
            do {
                s_mpNlenDur[nlen] = (s_mpNlenDur[nlen - 20] * 2) / 5;
                nlen += 1;
            }
            while (nlen <= 25);
            nlen = 27;
            do {
                s_mpNlenDur[nlen] = (s_mpNlenDur[nlen - 26] * 2) / 7;
                nlen += 1;
            }
            while (nlen <= 31);
            // Refreshes the cached minimum-note ticks, since the table just changed.
            g_ticksMinNote = s_mpNlenDur[g_nlenMinNote];
            // Clears a tuplet flag when the ticks per quarter note do not divide by that tuplet's
            // count. With 480, 480 % 7 = 4, so septuplets (8) are cleared and the mask is ~8,
            // while triplets and quintuplets stay allowed.
            s_flagsNlenValidMask = -1;
            if ((ticksPerQNote % 7) != 0)
            {
                s_flagsNlenValidMask = s_flagsNlenValidMask & -9;
            }
            if ((ticksPerQNote % 5) != 0)
            {
                s_flagsNlenValidMask = s_flagsNlenValidMask & -5;
            }
            if ((ticksPerQNote % 3) != 0)
            {
                s_flagsNlenValidMask = s_flagsNlenValidMask & -3;
            }
        }

        /// <summary>
        /// Codes outside 0–31 give 0 instead of indexing the table.
        /// </summary>
        public static int TicksOfNlen(int nlen)
        {
            if ((nlen >= 0) && (nlen <= 31))
            {
                return s_mpNlenDur[nlen];
            }
            return 0;
        }

        public static string NameOfNlen(int nlen)
        {
            if ((nlen >= 0) && (nlen <= 31))
            {
                return s_mpNlenToName[nlen];
            }
            return "";
        }

        /// <summary>
        /// Adding 7 moves a plain code to its dotted entry, so (2, true) gives the dotted quarter.
        /// A result past 31 gives 0.
        /// </summary>
        public static int DurationOfNlen(int nlen, [MarshalAs(UnmanagedType.U1)] bool fDotted)
        {
            if (fDotted)
            {
                nlen += 7;
            }
            if ((nlen >= 0) && (nlen <= 31))
            {
                return s_mpNlenDur[nlen];
            }
            return 0;
        }

        /// <summary>
        /// Reads the stored value, which is kept as code minus 2, so the default 2 gives the 16th
        /// (code 4); outside 0–6 it falls back to 4. It then steps down while the ticks per quarter
        /// note can't be split into that note. With 100 ticks, the 64th needs a multiple of 16
        /// (100&amp;15 = 4), giving the 32nd; that needs a multiple of 8 (100&amp;7 = 4), giving
        /// the 16th. Since 100&amp;3 = 0, the result is 4, which is 25 ticks.
        /// </summary>
        public static int GetRegNlenMinNote()
        {
            int ticksPerQNote;
            int nlen;
            ticksPerQNote = SeqMgr.TicksPerQNote();
            nlen = RegUtilAs.GetRegSettingLong(SZ_MinNote, 2) + 2;
            if ((nlen < 0) || (nlen > 6))
            {
                nlen = 4;
            }
            if ((nlen >= 6) && ((ticksPerQNote & 15) != 0))
            {
                nlen = 5;
            }
            if ((nlen >= 5) && ((ticksPerQNote & 7) != 0))
            {
                nlen = 4;
            }
            if ((nlen >= 4) && ((ticksPerQNote & 3) != 0))
            {
                nlen = 3;
            }
            g_nlenMinNote = nlen;
            g_ticksMinNote = s_mpNlenDur[g_nlenMinNote];
            return g_nlenMinNote;
        }

        /// <summary>
        /// Ignores codes outside 0–6 and stores code minus 2 to match GetRegNlenMinNote. It then
        /// updates both globals and tells the active compose track, if there is one.
        /// </summary>
        public static void SetRegNlenMinNote(int nlen)
        {
            if ((nlen >= 0) && (nlen <= 6))
            {
                RegUtilAs.SetRegSettingLong(SZ_MinNote, nlen - 2);
                g_nlenMinNote = nlen;
                g_ticksMinNote = s_mpNlenDur[g_nlenMinNote];
                if (TrkCompose.Active() != null)
                {
                    TrkCompose.Active().UpdateNlenMinNote();
                }
            }
        }

        /// <summary>
        /// Uses the minimum note this instance received in Init.
        /// </summary>
        public int NoteLen(int ticksDur, int flagsNlen, ref bool flagDot, ref int ticksErr) {
            return NoteLen(ticksDur, flagsNlen, ref flagDot, ref ticksErr, this.m_nlenMinNoteDur);
        }

        /// <summary>
        /// Finds the table entry nearest ticksDur among plain lengths down to nlenMinNoteDur, plus
        /// the tuplet kinds that flagsNlen allows after masking. A strict &lt; keeps the first of
        /// equal candidates, so plain beats dotted and tuplets on ties. Example with 480 ticks per
        /// quarter, minimum 4 and ticksDur 700: the quarter is 220 off and the dotted quarter 20
        /// off, so it returns 2 with flagDot true and ticksErr -20.
        /// </summary>
        public static int NoteLen(int ticksDur, int flagsNlen, ref bool flagDot, ref int ticksErr, int nlenMinNoteDur)
        {
            int nlen;
            int diff;
            int nlenUndotted;
            flagDot = false;
            // Starts above any real error, so the first qualifying candidate always wins.
            ticksErr = 0x7fffffff;
            int nlenBest = 0;
            int ticksMinNote = s_mpNlenDur[nlenMinNoteDur];
            flagsNlen = flagsNlen & s_flagsNlenValidMask;
            // Bit 0x10 skips any candidate longer than ticksDur by a minimum note or more, so the
            // result is never rounded up that far. If nothing passes, which happens when ticksDur
            // ≤ 0, nlenBest stays 0.
            if ((flagsNlen & 16) != 0)
            {
                for (nlen = 0; nlen <= nlenMinNoteDur; nlen++)
                {
                    diff = s_mpNlenDur[nlen] - ticksDur;
                    if (diff < ticksMinNote)
                    {
                        diff = Math.Abs(diff);
                        if (diff < ticksErr)
                        {
                            ticksErr = diff;
                            nlenBest = nlen;
                        }
                    }
                }
                if ((flagsNlen & 1) != 0)
                {
                    // In this branch the dotted codes stop one short of the minimum note's dotted
                    // form (7 to nlenMinNoteDur+6), while the other branch includes it.
                    for (nlen = 7; nlen < nlenMinNoteDur + 7; nlen++)
                    {
                        diff = s_mpNlenDur[nlen] - ticksDur;
                        if (diff < ticksMinNote)
                        {
                            diff = Math.Abs(diff);
                            if (diff < ticksErr)
                            {
                                ticksErr = diff;
                                nlenBest = nlen;
                            }
                        }
                    }
                }
                if ((flagsNlen & 2) != 0)
                {
                    // Tuplet loops cover base lengths from half down to one step above the minimum
                    // note. With minimum 4 that means the half, quarter and 8th triplets (15–17).
                    for (nlen = 15; nlen < nlenMinNoteDur + 14; nlen++)
                    {
                        diff = s_mpNlenDur[nlen] - ticksDur;
                        if (diff < ticksMinNote)
                        {
                            diff = Math.Abs(diff);
                            if (diff < ticksErr)
                            {
                                ticksErr = diff;
                                nlenBest = nlen;
                            }
                        }
                    }
                }
                if ((flagsNlen & 4) != 0)
                {
                    for (nlen = 21; nlen < nlenMinNoteDur + 20; nlen++)
                    {
                        diff = s_mpNlenDur[nlen] - ticksDur;
                        if (diff < ticksMinNote)
                        {
                            diff = Math.Abs(diff);
                            if (diff < ticksErr)
                            {
                                ticksErr = diff;
                                nlenBest = nlen;
                            }
                        }
                    }
                }
                if ((flagsNlen & 8) != 0)
                {
                    for (nlen = 27; nlen < nlenMinNoteDur + 26; nlen++)
                    {
                        diff = s_mpNlenDur[nlen] - ticksDur;
                        if (diff < ticksMinNote)
                        {
                            diff = Math.Abs(diff);
                            if (diff < ticksErr)
                            {
                                ticksErr = diff;
                                nlenBest = nlen;
                            }
                        }
                    }
                }
            }
            else
            {
                for (nlen = 0; nlen <= nlenMinNoteDur; nlen++)
                {
                    diff = Math.Abs(s_mpNlenDur[nlen] - ticksDur);
                    if (diff < ticksErr)
                    {
                        ticksErr = diff;
                        nlenBest = nlen;
                    }
                }
                if ((flagsNlen & 1) != 0)
                {
                    for (nlen = 7; nlen < nlenMinNoteDur + 8; nlen++)
                    {
                        diff = Math.Abs(s_mpNlenDur[nlen] - ticksDur);
                        if (diff < ticksErr)
                        {
                            ticksErr = diff;
                            nlenBest = nlen;
                        }
                    }
                }
                if ((flagsNlen & 2) != 0)
                {
                    for (nlen = 15; nlen < nlenMinNoteDur + 14; nlen++)
                    {
                        diff = Math.Abs(s_mpNlenDur[nlen] - ticksDur);
                        if (diff < ticksErr)
                        {
                            ticksErr = diff;
                            nlenBest = nlen;
                        }
                    }
                }
                if ((flagsNlen & 4) != 0)
                {
                    for (nlen = 21; nlen < nlenMinNoteDur + 20; nlen++)
                    {
                        diff = Math.Abs(s_mpNlenDur[nlen] - ticksDur);
                        if (diff < ticksErr)
                        {
                            ticksErr = diff;
                            nlenBest = nlen;
                        }
                    }
                }
                if ((flagsNlen & 8) != 0)
                {
                    for (nlen = 27; nlen < nlenMinNoteDur + 26; nlen++)
                    {
                        diff = Math.Abs(s_mpNlenDur[nlen] - ticksDur);
                        if (diff < ticksErr)
                        {
                            ticksErr = diff;
                            nlenBest = nlen;
                        }
                    }
                }
            }
            // Signed error: positive when the played note is longer than the chosen length.
            ticksErr = ticksDur - s_mpNlenDur[nlenBest];
            // Dotted picks 7–13 fold back to 0–6, and tuplet codes are returned unchanged.
            nlenUndotted = nlenBest - 7;
            if ((nlenUndotted >= 0) && (nlenUndotted <= 6))
            {
                flagDot = true;
                nlenBest = nlenUndotted;
            }
            return nlenBest;
        }

        /// <summary>
        /// Strips the dotted or tuplet offset to get the plain base code: 28, 22, 16 and 9 all give
        /// 2. The checks run from the largest offset down, so any code up to 31 gets exactly one
        /// subtraction.
        /// </summary>
        public static int NoteLenNoDottedTriplet(int nlen)
        {
            if ((nlen >= 26))
            {
                nlen = nlen - 26;
            }
            if ((nlen >= 20))
            {
                nlen = nlen - 20;
            }
            if ((nlen >= 14))
            {
                nlen = nlen - 14;
            }
            if ((nlen >= 7))
            {
                nlen = nlen - 7;
            }
            return nlen;
        }

        /// <summary>
        /// Quantizes one note in place. ticksStart moves toward a line measured from the previous
        /// measure, unless bit 0x40 is set; when bit 0x20 is set, ticksDur also moves toward the
        /// length NoteLen picked. Returns that length code, plain if the note is dotted. The
        /// instance Init must run first.
        /// </summary>
        public int QuantNote(ref int ticksStart, ref int ticksDur, int flagsNlen)
        {
            int ticksShift;
            double ticksExact;
            int ticksShiftDot;
            int ticksErr = 0;
            int ticksHalfGrid;
            int ticksFromMeasure;
            int ticksHalfTriplet;
            int nlen = 0;
            int ticksHalfDot;
            int ticksDurOrig = ticksDur;
            bool fDot = false;
            // A zero or negative duration skips length matching, leaving nlen 0 and ticksErr 0, so
            // only the start can move.
            if ((ticksDurOrig > 0))
            {
                nlen = NoteLen(ticksDurOrig, flagsNlen, ref fDot, ref ticksErr, this.m_nlenMinNoteDur);
                // Under 0x10, an error larger than a grid step is cut to its remainder over the
                // minimum note, so only the sub-step part is trimmed. For example, 250 with a
                // 120-tick minimum becomes 10.
                if ((((flagsNlen & 0x10) != 0) && (ticksErr > this.m_ticksGrid)))
                {
                    ticksErr = ticksErr % s_mpNlenDur[this.m_nlenMinNoteDur];
                }
            }
            ticksFromMeasure = ticksStart - this.m_ticksMeasurePrevQuant;
            ticksHalfGrid = this.m_ticksGrid2;
            // Signed distance to the nearest grid line, from -half up to just under half, for
            // starts at or after the measure. On a 120-tick grid, offset 250 gives (60+250)%120-60
            // = 10, moving back to 240; offset 305 gives 5-60 = -55, moving forward to 360.
            ticksShift = (((ticksHalfGrid + ticksFromMeasure) % this.m_ticksGrid) - ticksHalfGrid);
            // Dotted notes and tuplets may use their own spacing; plain notes keep the grid shift.
            if ((nlen >= 7) || fDot)
            {
                if (fDot)
                {
                    ticksHalfDot = this.m_ticksDotQuant2;
                    ticksShiftDot = (((ticksHalfDot + ticksFromMeasure) % this.m_ticksDotQuant) - ticksHalfDot);
                    // A dotted note takes whichever of the grid shift and the dotted-grid shift is
                    // smaller.
                    if ((Math.Abs(ticksShiftDot) < Math.Abs(ticksShift)))
                    {
                        ticksShift = ticksShiftDot;
                    }
                }
                else
                {
                    // Codes 15–19 are triplets, 21–25 quintuplets and 27–31 septuplets. Dotted
                    // picks never reach here, because NoteLen folded them to 0–6.
                    if ((nlen < 20))
                    {
                        if (this.m_R4ticksTriplet == 0.0)
                        {
                            ticksHalfTriplet = this.m_ticksTripletQuant2;
                            ticksShift = (((ticksHalfTriplet + ticksFromMeasure) % this.m_ticksTripletQuant) - ticksHalfTriplet);
                        }
                        else
                        {
                            // With a non-integer spacing, the shift is the remainder past the last
                            // tuplet line. For starts at or after the measure it is never
                            // negative, and the note moves back to that line. With a 100-tick grid
                            // the spacing is 66.67, so offset 100 gives 33.
                            ticksExact = ticksFromMeasure;
                            ticksShift = (int)(ticksExact - (int)(ticksExact / this.m_R4ticksTriplet) * this.m_R4ticksTriplet);
                        }
                    }
                    else
                    {
                        if ((nlen < 26))
                        {
                            ticksExact = ticksFromMeasure;
                            ticksShift = (int)(ticksExact - (int)(ticksExact / this.m_R4ticksQuintuplet) * this.m_R4ticksQuintuplet);
                        }
                        else
                        {
                            ticksExact = ticksFromMeasure;
                            ticksShift = (int)(ticksExact - (int)(ticksExact / this.m_R4ticksSeptuplet) * this.m_R4ticksSeptuplet);
                        }
                    }
                }
            }
            // Fast path: applies the whole shift and, if asked, the whole length error.
            if (this.m_fFastOptions)
            {
                if (((flagsNlen & 0x40) == 0))
                {
                    ticksStart = ticksStart - ticksShift;
                }
                if (((flagsNlen & 0x20) != 0))
                {
                    ticksDur = ticksDur - ticksErr;
                }
            }
            else
            {
                // Otherwise a shift is applied only when it reaches the sensitivity. It is scaled
                // by strength, and g.Rnd.NextDouble() times the drag/push ticks is added.
                if ((((flagsNlen & 0x40) == 0) && (Math.Abs(ticksShift) >= this.m_ticksSensitivity)))
                {
                    ticksStart = ticksStart + (int)(g.Rnd.NextDouble() * this.m_ticksDragOrPush - this.m_percentStrength * ticksShift);
                }
                // The length is corrected only when the error is strictly above the sensitivity,
                // scaled by strength. With strength 50% and an error of 40, it trims 20 ticks.
                if ((((flagsNlen & 0x20) != 0) && (Math.Abs(ticksErr) > this.m_ticksSensitivity)))
                {
                    ticksDur = ticksDur - (int)(this.m_percentStrength * ticksErr);
                }
            }
            // A start cannot fall before 0, and a negative length becomes 1; a length of exactly 0
            // is left as it is.
            if ((ticksStart < 0))
            {
                ticksStart = 0;
            }
            if ((ticksDur < 0))
            {
                ticksDur = 1;
            }
            return nlen;
        }

        static Quantize()
        {
            FNLEN_ALL_OK = 15;
            FNLEN_SeptupletOk = 8;
            FNLEN_QuintupletOk = 4;
            FNLEN_TripletOk = 2;
            FNLEN_DottedOk = 1;
            SZ_MinNote = "MinNote";
        }
    }

}
