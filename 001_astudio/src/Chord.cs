/*
 * Represents a chord as a packed int (kind, key, octave, scale degree and two option flags in
 * m_chord) plus an octave mask that says which chord tones sound in which of four octaves, and
 * turns them into note numbers. NoteOfChordKind maps a voice index to a note through ChordUtil.
 * NoteOfChord builds on it to list the sounding notes in ascending order and caches them in
 * m_rgNotesInChord. The constructor, FromInt, SetOctave, RemoveAllNotes, NullChord and
 * FillFromArrayOfNotes reset that cache to 0, which NoteOfChord reads as not yet computed. AddNote
 * and the constructor's inversion step set mask bits, while HasNote, VoiceOfChordKind, NoteNearest
 * and AddVoice compare pitch classes (notes modulo 12) against the chord.
 */
using System;
using System.Runtime.InteropServices;

namespace astudio
{
    [StructLayout(LayoutKind.Sequential)]
    public partial struct Chord
    {
        /// <summary>
        /// Packed chord word: kind in bits 16-19, key plus 7 in bits 20-24, octave in bits 25-27,
        /// degree in bits 28-30, the more-than-four-notes flag in bit 15 and the added-9th flag in
        /// bit 14; -1 marks a null chord.
        /// </summary>
        private int m_chord;
        /// <summary>
        /// One nibble per voice, voice n in bits 4n to 4n+3; bit b of a nibble means that voice
        /// sounds b octaves above the chord octave, so 0x112 puts voice 0 one octave up and voices
        /// 1 and 2 at offset 0.
        /// </summary>
        private int m_octaveMask;
        /// <summary>
        /// Up to six sorted notes, one byte each with the lowest note in the low byte and 0xFF for
        /// an empty slot; 0 means NoteOfChord must rebuild it.
        /// </summary>
        private long m_rgNotesInChord;

        /// <summary>
        /// The same -1 that NullChord writes and that IsNull and NoteOfChord test.
        /// </summary>
        public static int NULL_CHORD = -1;
        /// <summary>
        /// These flags reach m_chord through the constructor's flags argument and are read back as
        /// bits 15 and 14.
        /// </summary>
        public static int BIT_MoreThan4NotesOK = 0x8000;
        public static int BIT_Added9th = 0x4000;

        /// <summary>
        /// Chooses a note for chord voice iVoiceParm and writes it into an empty (negative) slot of
        /// rgiNoteOfVoiceCur, scanning slots 5 down to 0. Each empty slot whose previous note lies
        /// strictly between 0 and iNoteMax offers the nearest pitch within five semitones of that
        /// note that belongs to the voice. The first empty slot without a usable previous note
        /// instead seeds the note from the chord and ends the scan.
        /// </summary>
        public void AddVoice(int iVoiceParm, int[] rgiNoteOfVoicePrev, int[] rgiNoteOfVoiceCur, int[] rgiVoicesRepresented, int iNoteMax, int flags)
        {
            int noteNew = 0;
            int i;
            int jVoice = 0;
            int t1;
            int i2;
            int iFor;
            int i1;
            int iN;
            // Best distance so far; 1000 exceeds any distance in the five-semitone window, so the
            // first match is always taken.
            int noteVoicePrev = 1000;
            i = 5;
            do
            {
                if (rgiNoteOfVoiceCur[i] < 0)
                {
                    // Current note was not provided, use prev note as target
                    i1 = rgiNoteOfVoicePrev[i];
                    if (i1 > 0 && i1 < iNoteMax)
                    {
                        // Now seek nearest voice member in prev or current chord
                        iN = i1 - 5;
                        i2 = i1 + 5;  // search space
                        while (iN <= i2)
                        {
                            if (VoiceOfChordKind(iN) == iVoiceParm)
                            {
                                // Strict comparison keeps the earlier, higher slot and, within one
                                // slot, the lower pitch when distances tie.
                                if (Math.Abs(iN - rgiNoteOfVoicePrev[i]) < noteVoicePrev)
                                {
                                    noteVoicePrev = Math.Abs(iN - rgiNoteOfVoicePrev[i]);
                                    noteNew = iN;
                                    jVoice = i;
                                }
                            }
                            iN++;
                        }
                    }
                    else
                    {
                        // Prev note out of range, seed voice from chord alone
                        noteNew = NoteOfChordKind(iVoiceParm);

                        //set to current octave of the chord
                        noteNew = (((m_chord >> 25) & 7) - noteNew / AsK.MOD_12) * AsK.MOD_12 + noteNew;
                        //and shift the melody note an 8va up
                        if ((flags & 1) != 0 && iVoiceParm == 1)
                            noteNew += AsK.MOD_12;

                        //if the voice above is set and we're adding a voice
                        //that's more than an octave below it, shift it up
                        if (i == 4 || i == 3 || i == 2 || i == 1)
                        {
                            // Keeps the new note within an octave of the voice above: with 72
                            // above and 52 seeded, the gap 20 exceeds 12, so 52 becomes 64 and the
                            // gap 8.
                            t1 = rgiNoteOfVoiceCur[i + 1];
                            if (t1 >= 0 &&
                                (iFor = t1 - noteNew) > 0xC)
                            {
                                do
                                {
                                    noteNew += AsK.MOD_12;
                                    iFor -= AsK.MOD_12;
                                } while (iFor > 0xC);
                            }
                        }
                        jVoice = i;  // for use with correct voice below
                        // Seeding ends the scan, so lower slots are not examined.
                        break;
                    }
                }
                i--;
            } while (i >= 0);

            // Raises a note below 36 by whole octaves to its lowest copy at or above 36: 20 gives
            // (15/12)*12 + 20 + 12 = 44, 30 gives 42 and 24 gives 36.
            if (noteNew < 36)
            {
                noteNew = ((36 - noteNew - 1) / AsK.MOD_12) * AsK.MOD_12 + noteNew + AsK.MOD_12;
            }
            // Runs after the raise, so when both limits apply the upper bound AsK.SCALE_LAST_NOTE
            // wins.
            if (noteNew > AsK.SCALE_LAST_NOTE)
            {
                do
                {
                    noteNew -= AsK.MOD_12;
                } while (noteNew > AsK.SCALE_LAST_NOTE);
            }

            // Only a slot above 0 is written and counted, so a match in slot 0, or no match at
            // all, leaves both arrays unchanged.
            if (jVoice > 0)
            {
                rgiVoicesRepresented[iVoiceParm] += 1;
                rgiNoteOfVoiceCur[jVoice] = noteNew;
            }
        }

        /// <summary>
        /// Returns the note of chord voice iVoice relative to octave 0: the degree's note in the
        /// key plus the key's keynote plus the voice's interval. The chord octave and the octave
        /// mask are not applied here; NoteOfChord adds them.
        /// </summary>
        public int NoteOfChordKind(int iVoice)
        {
            int iChord = m_chord;
            int k;
            int i;
            int i2;
            int i1 = (iChord >> 16) & 0xF;
            // Undoes the offset of 7 that lets keys from -7 to 24 fit the 5-bit field.
            int src = ((iChord >> 20) & 0x1F) - 7;

            // specialized code for added 9th tones
            if (iVoice == 3 && i1 == 0 && ((iChord >> 14) & 1) != 0)
            {
                // With the added-9th flag, voice 3 of chord kind 0 is a ninth, 14 semitones above
                // the root.
                k = 14;
            }
            else
            {
                // *** Get the interval between the base note + this voice
                i2 = (iChord >> 28) & 7;
                k = ChordUtil.ChordVoiceInterval(i1, i2, iVoice);    // returns an INTERVAL
                // A negative interval means the chord has no such voice, so -1 is returned.
                if (k < 0)  // error check
                    return -1;
            }

            // transpose ref note to key
            i = ChordUtil.KeynoteOfKey(src);

            return ChordUtil.NoteOfDegree(m_chord >> 28 & 7, src) + i +
                     k;	// what is degree of key of this chord
        }

        /// <summary>
        /// Returns the iVoiceGet-th lowest sounding note (0 to 5), or -1 for a null chord or an
        /// empty slot. On first use it walks the octave mask one octave at a time, turns each set
        /// bit into NoteOfChordKind plus the octave times 12, insertion-sorts the results and packs
        /// them into m_rgNotesInChord; later calls only unpack one byte.
        /// </summary>
        public int NoteOfChord(int iVoiceGet)
        {
            int iBPDest;
            int jn;
            int[] cNotes;
            int jn2, i, iCountNotes, iMask2, iBitStart, iMask, iCurNote, iTear, iOctave;
            int iChordIn = m_chord;

            if (iChordIn == -1)
                return -1;

            if (m_rgNotesInChord == 0)
            {
                cNotes = new int[6];

                for (i = 0; i <= 5; i++)
                    cNotes[i] = -1;

                iOctave = (iChordIn >> 25) & 7;

                // Only voices 0-3 are read unless bit 15 is set, in which case the nibbles of
                // voices 0-5 are read.
                iMask2 = 0x10000;
                if (((m_chord >> 15) & 1) != 0)
                    iMask2 = 0x1000000;

                // jn is the octave bit within each nibble (1, 2, 4, 8) and iMask that bit moved to
                // the current voice's nibble; the walk ends after the fourth octave.
                jn = 1;

                iMask = 1;
                iBitStart = 0;
                iCountNotes = 0;

                iOctave *= 12;

                do
                {
                    if ((m_octaveMask & iMask) != 0)
                    {
                        iCurNote = NoteOfChordKind(iBitStart) + iOctave;
                        if (iCurNote != -1)
                        {
                            // Shifts larger notes up one slot until the new note's place is found,
                            // keeping cNotes ascending.
                            for (iBPDest = iCountNotes; iBPDest > 0; iBPDest -= 1)
                            {
                                jn2 = (cNotes[iBPDest - 1]);
                                if (iCurNote > jn2) break;
                                cNotes[iBPDest] = jn2;
                            }

                            cNotes[iBPDest] = iCurNote;
                            // At most six notes are kept; placing the sixth stops the whole walk.
                            if (iCountNotes >= 5) break;
                            iCountNotes += 1;
                        }
                    }

                    iMask <<= 4;
                    iBitStart += 1;

                    if (iMask >= iMask2)
                    {
                        jn <<= 1;
                        if (jn >= 16)
                            break;
                        iMask = jn;
                        iBitStart = 0;
                        iOctave += AsK.MOD_12; // 12
                    }
                } while (true);

                // Packs from slot 5 down so slot 0 ends in the low byte; -1 is stored as 0xFF.
                for (i = 5; i >= 0; i -= 1)
                {
                    m_rgNotesInChord <<= 8;
                    m_rgNotesInChord = (long)((long)cNotes[i] & 0xFF | m_rgNotesInChord);
                }
            }

            // Maps the stored 0xFF back to -1.
            iTear = (int)(((long)m_rgNotesInChord) >> (iVoiceGet * 8));
            iTear &= 0xFF;
            if (iTear == 0xFF)
                iTear = -1;

            return iTear;
        }


        /// <summary>
        /// Sets the mask bit that makes iNote sound, returning false if its pitch class is no chord
        /// tone. The octave offset is desired octave minus chord octave minus the octave of the
        /// voice's base note: chord octave 4, voice note 16 and iNote 64 give 5 - 4 - 1 = 0. With
        /// fOkToTransposeNoteByOctaves an offset outside 0-3 is clamped and an occupied bit moves
        /// the note to another octave; without it both cases fail.
        /// </summary>
        public bool AddNote(int iNote, bool fOkToTransposeNoteByOctaves)
        {
            int iOffsetOctave;  // signed and we need it this way!
            int i2, nValueOfChordNote = 0;
            int iDesiredOctave;
            int ValueOfBMP = 0;
            int j;

            iDesiredOctave = iNote / AsK.MOD_12;

            // Determine octave note is in.
            iNote = iNote - (iDesiredOctave * AsK.MOD_12);

            // Takes the first matching voice, so a pitch class shared by two voices goes to the
            // lower voice index.
            for (i2 = 0; i2 <= 5; i2++)
            {
                // returns -1 if the note does not exist in the chord
                nValueOfChordNote = NoteOfChordKind(i2);
                if ((nValueOfChordNote >= 0)
                            && (nValueOfChordNote == (int)nValueOfChordNote / AsK.MOD_12 * AsK.MOD_12 + iNote))
                    break;
            }

            if (i2 <= 5)
            {
                // make   octave relative to the root key of chord
                iOffsetOctave = (nValueOfChordNote / -AsK.MOD_12 - ((m_chord >> 25) & 7) + (iDesiredOctave));

                for (j = 0; j < 4; j++)
                {
                    if (iOffsetOctave < 0)
                    {
                        if (!fOkToTransposeNoteByOctaves)
                            return false;
                        iOffsetOctave = 0;
                    }
                    else if (iOffsetOctave > 3)
                    {
                        if (!fOkToTransposeNoteByOctaves)
                            return false;
                        iOffsetOctave = 3;
                    }

                    // Each nibble of the mask holds the octaves of one chord note
                    ValueOfBMP = (1 << (i2 << 2)) * (1 << (iOffsetOctave));

                    // A free bit ends the search; otherwise the next offset is tried, wrapping 3
                    // to 0, and a fourth occupied bit fails.
                    if ((m_octaveMask & ValueOfBMP) == 0)
                        break;

                    if (!fOkToTransposeNoteByOctaves || j >= 3)
                        return false;

                    iOffsetOctave += 1;
                    if (iOffsetOctave > 3)
                        iOffsetOctave = 0;
                }

                m_octaveMask |= ValueOfBMP;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests the sounding notes from NoteOfChord; the scan stops at the first empty slot
        /// because filled slots come first.
        /// </summary>
        public bool HasNote(int iNote)
        {
            // Reduces iNote to its pitch class: iNote / -12 truncates toward zero, so 64 gives -5
            // * 12 + 64 = 4.
            iNote = (int)iNote / -AsK.MOD_12 * AsK.MOD_12 + iNote;
            for (int i = 0; i <= 5; i += 1)
            {
                int j = NoteOfChord(i);
                if (j < 0)
                    break;
                if (j - j / AsK.MOD_12 * AsK.MOD_12 == iNote)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first voice whose pitch class equals iNote's, ignoring octaves and the mask.
        /// It returns 0 both for voice 0 and for a pitch outside the chord, and stops at the first
        /// voice NoteOfChordKind rejects.
        /// </summary>
        public int VoiceOfChordKind(int iNote)
        {
            iNote = (int)iNote / -AsK.MOD_12 * AsK.MOD_12 + iNote;

            for (int i = 0; i <= 5; i += 1)
            {
                int j = NoteOfChordKind(i);

                if (j < 0)
                    break;
                if (iNote == (int)j - (int)j / AsK.MOD_12 * AsK.MOD_12)
                    return i;
            }

            return 0;
        }

        /// <summary>
        /// Returns the closest pitch within five semitones of iNote whose voice is above 0, taking
        /// the lower one on a tie, or 1000 when none qualifies; voice 0 and non-chord pitches both
        /// yield 0 and are skipped.
        /// </summary>
        public int NoteNearest(int iNote)
        {
            //we sweep 5 notes below to 5 above, to get nearest voice
            int iNoteCur;
            int iOffset;
            int iNoteFinal = 1000;
            iNoteCur = iNote - 5;
            int iLim = iNote + 5;
            if (iNoteCur <= iLim)
            {
                iOffset = iNoteCur - iNote;
                do
                {
                    if ((VoiceOfChordKind(iNoteCur) > 0)
                                        && (Math.Abs(iOffset) < Math.Abs(iNoteFinal - iNote)))
                    {
                        iNoteFinal = iNoteCur;
                    }
                    iNoteCur++;
                    iOffset++;
                } while (iNoteCur <= iLim);
            }

            return iNoteFinal;
        }

        /// <summary>
        /// Compares only the cached sorted notes, so chords of different kind, key or degree with
        /// the same sounding notes are equal. The NoteOfChord(0) calls fill both caches first; the
        /// argument is a struct copy, so the caller's value keeps its own cache.
        /// </summary>
        public bool IsEqualTo(Chord chord)
        {
            NoteOfChord(0);
            chord.NoteOfChord(0);
            int iEqual;
            if (m_rgNotesInChord == chord.m_rgNotesInChord)
            {
                iEqual = 1;
            }
            else
            {
                iEqual = 0;
            }
            return (iEqual != 0);
        }

        /// <summary>
        /// Writes the number of non-empty slots through cNotes and returns all six slots, with -1
        /// for the empty ones.
        /// </summary>
        public unsafe int[] ArrayOfNotes(int* cNotes)
        {
            int j;
            int[] rgNotes = new int[6];  // array of ints

            *cNotes = 0;
            for (j = 0; j <= 5; j++)
            {
                rgNotes[j] = NoteOfChord(j);
                if (rgNotes[j] != -1)
                    (*cNotes)++;
            }

            return rgNotes;
        }

        /// <summary>
        /// Rebuilds the mask from the first six entries, skipping -1, without transposing. It
        /// returns false at the first note that does not fit, and earlier notes stay in the mask.
        /// </summary>
        public bool FillFromArrayOfNotes(int[] rgNotes)
        {
            int n;
            n = m_octaveMask = 0;

            m_rgNotesInChord = 0;
            do
            {
                if (rgNotes[n] != -1 && !AddNote(rgNotes[n], false))
                    return false;
                n += 1;
            } while (n <= 5);

            return true;
        }


        /// <summary>
        /// Packs the arguments into m_chord, gives each chord note one bit at octave offset 0, then
        /// raises low voices an octave to reach the requested inversion.
        /// </summary>
        public Chord(int iChordKind, int iDegree, int iKey, int iOctave, int inversion, int flags)
        {
            int k;
            int i2;

            // flags is ORed in unmasked, so it can set the bit 15 and bit 14 options.
            int iChord = (((((iDegree & 7) << 3) | (iOctave & 7)) << 9 | iChordKind & 15) << 16) |
                                        (((iKey + 7) * 0x00100000) & 0x01F00000) | flags;
            m_chord = iChord;
            m_rgNotesInChord = 0;

            // Kinds 0 and 1 have three notes, four with the added 9th; other kinds have four, or
            // five when more notes are allowed and the chord is kind 8 or 9 or has the added 9th.
            if (iChordKind < 2)
            {
                if (((iChord >> 14) & 1) != 0)
                {
                    k = 4;
                    m_octaveMask = 0x1111;
                }
                else
                {
                    k = 3;
                    m_octaveMask = 0x111;
                }
            }
            else
            {
                k = 4;
                m_octaveMask = 0x1111;
                if ((iChord & 0x8000) != 0)
                {
                    if ((iChord & 0x4000) != 0 || iChordKind == 9 || iChordKind == 8)
                    {
                        k = 5;
                        m_octaveMask = 0x11111;
                    }
                }
            }

            if (inversion < 0)
                inversion = 0;
            if (inversion >= k)
                inversion = k - 1;

            if (inversion > 0)
            {
                int i = 16;
                int j = 1;
                k = k - 1;
                if (k >= 0)
                {
                    // Finds the first voice whose pitch class is lower than the one before it; j
                    // ends as that voice's index, 0 when all rise, and i as its offset-0 bit.
                    for (i2 = 0; i2 <= k; i2++)
                    {
                        if ((NoteOfChordKind(i2) % 12) > (NoteOfChordKind(i2 + 1) % 12))
                            break;
                        if (++j >= k + 1)
                        {
                            j = 0;
                            i = 1;
                        }
                        else
                            i <<= 4;
                    }
                }
                // Adding the offset-0 bit to a nibble holding 1 makes it 2, one octave up; voices
                // are raised cyclically from j until j equals the inversion. For a rising triad
                // (0x111), inversion 1 gives 0x112 and inversion 2 gives 0x122.
                if ((int)inversion != (int)j)
                {
                    int iMask = m_octaveMask;
                    do
                    {
                        iMask += (int)i;
                        if (++j >= k + 1)
                        {
                            j = 0;
                            i = 1;
                        }
                        else
                            i <<= 4;
                    } while ((int)inversion != (int)j);
                    m_octaveMask = iMask;
                }
            }
        }

        /// <summary>
        /// Joins the upper half of m_chord with the low 16 mask bits; bits 14 and 15 and the
        /// nibbles of voices 4 and 5 do not survive a FromInt(ToInt()) round trip.
        /// </summary>
        public int ToInt()
        {
            return m_chord & -65536 | m_octaveMask & 0xFFFF;
        }

        /// <summary>
        /// Clears the note cache so NoteOfChord recomputes from the new mask.
        /// </summary>
        public void FromInt(int iChord)
        {
            m_chord = iChord & -65536;
            m_octaveMask = iChord & 0xFFFF;

            m_rgNotesInChord = 0;
        }

        public bool MoreThan4NotesOK()
        {
            return (((m_chord >> 15) & 1) != 0);
        }

        public bool Added9th()
        {
            return (((m_chord >> 14) & 1) != 0);
        }

        public int KeyOfChord()
        {
            return ((m_chord >> 20) & 0x1F) - 7;
        }

        public int DegreeOfChord()
        {
            return (m_chord >> 28) & 7;
        }

        public int OctaveOfChord()
        {
            return (m_chord >> 25) & 7;
        }

        /// <summary>
        /// Tests whether iNote shares the pitch class of voice 0 for this kind and degree; the mask
        /// and inversion are not consulted. If ChordUtil reports no voice 0, the note is -1, whose
        /// remainder matches no non-negative note.
        /// </summary>
        public bool ChordKindHasBassNote(int iNote)
        {
            int iVoice;
            int nNoteOfChord;
            int iOctave = 0;
            int iChord = m_chord;
            int iChordKind = ((iChord >> 16) & 15);
            int iKey = ((iChord >> 20) & 0x1F) - 7;
            int key;
            int iDegree = ((m_chord >> 28) & 7);

            iVoice = ChordUtil.ChordVoiceInterval(iChordKind, iDegree, iOctave);
            if (iVoice >= 0)
            {
                key = ChordUtil.KeynoteOfKey(iKey);
                nNoteOfChord = ChordUtil.NoteOfDegree((m_chord >> 28) & 7, iKey) + key + iVoice;
            }
            else
                nNoteOfChord = -1;

            return ((int)(nNoteOfChord - (int)nNoteOfChord / AsK.MOD_12 * AsK.MOD_12) == iNote - (int)iNote / AsK.MOD_12 * AsK.MOD_12);
        }

        /// <summary>
        /// Replaces bits 25-27 and clears the cache, since every cached note includes the octave
        /// times 12.
        /// </summary>
        public void SetOctave(int iOctave)
        {
            m_chord = (m_chord & ~0x0E000000) | (iOctave << 25);
            m_rgNotesInChord = 0;
        }

        /// <summary>
        /// Keeps kind, key, degree and octave but clears every voice bit, so NoteOfChord then
        /// yields -1 in all slots.
        /// </summary>
        public void RemoveAllNotes()
        {
            m_octaveMask = 0;
            m_rgNotesInChord = 0;
        }

        /// <summary>
        /// After this, NoteOfChord returns -1 for every voice.
        /// </summary>
        public void NullChord()
        {
            m_chord = -1;
            m_octaveMask = 0;
            m_rgNotesInChord = 0;
        }
        public bool IsNull()
        {
            return (m_chord == -1);
        }
    };
}
