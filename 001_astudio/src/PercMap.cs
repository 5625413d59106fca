/*
 * Keeps a percussion map as a flat byte array of three-byte records, one per drum, each holding
 * the MIDI note, the staff note it is drawn on and a note head index. A drum's index is its record
 * position, so drum n starts at byte n * 3, and every lookup, edit, delete and move works on that
 * stride. Each change sets a modified flag. SaveToTrack writes the whole array into a
 * sequencer-specific event at the start of a track only while that flag is set, and LoadFromTrack
 * reads it back and clears the flag. A static clipboard array lets a map be copied from one
 * instance and pasted into another.
 */
using System;
using System.Windows.Forms;

using AsBase;
using IAddins;
using AsNative;

namespace astudio
{
    public class PercMap
    {
        // note head codes
        public static byte INOTEHEAD_QNote;
        public static byte INOTEHEAD_Triangle;
        public static byte INOTEHEAD_Diamond;
        public static byte INOTEHEAD_X;
        public static byte INOTEHEAD_Slash;
        public static byte INOTEHEAD_CircX;
        public static byte INOTEHEAD_DiamondOutline;
        /// <summary>
        /// Seven head codes, 0 to 6, match the seven rows drawn by DlgPercProps and the cases
        /// handled by ImgNoteHead.
        /// </summary>
        public static int INOTEHEAD_COUNT;
        private static int C_PERC_DEFAULT;
        /// <summary>
        /// Byte offsets of the MIDI note, staff note and head within a record.
        /// </summary>
        private static int I_MIDI;
        private static int I_STAFF;
        private static int I_FLAGS;
        private const int SEQSPEC_PERCMAP = 47;	// sequence specific event id of the map
        /// <summary>
        /// Set by every mutator; SaveToTrack writes only while it is set.
        /// </summary>
        private bool m_fModified;		// to speed up persistence saving

        /// <summary>
        /// Each field is a byte, so a note above 255 passed to a setter is truncated when stored.
        /// </summary>
        private byte[] m_mpMidiToPercStaff;		// (Midi,Staff,ImgHead) midi drum, staff note, head image

        /// <summary>
        /// Shared by all instances; copy and paste each clone the array, so later edits to either
        /// map never reach the other.
        /// </summary>
        private static byte[] s_mpMidiToPercStaff_Clipboard = null;

        static PercMap()
        {
            INOTEHEAD_QNote = 0;
            INOTEHEAD_Triangle = 1;
            INOTEHEAD_Diamond = 2;
            INOTEHEAD_X = 3;
            INOTEHEAD_Slash = 4;
            INOTEHEAD_CircX = 5;
            INOTEHEAD_DiamondOutline = 6;
            INOTEHEAD_COUNT = 7;
            C_PERC_DEFAULT = 20;
            I_MIDI = 0;
            I_STAFF = 1;
            I_FLAGS = 2;
        }

        public PercMap()
        {
            // The default map stays in use until LoadFromTrack finds a map event or
            // PasteFromClipboard replaces it.
            m_mpMidiToPercStaff = new byte[]{35, 64, 0, 36, 65, 0, 38, 72, 0, 40, 72, 0, 41, 67, 0, 42, 79, 3, 43, 
                        69, 0, 44, 62, 3, 45, 71, 0, 46, 79, 5, 47, 74, 0, 48, 76, 0, 49, 81, 6, 50, 
                        77, 0, 51, 77, 5, 54, 71, 1, 56, 76, 1, 76, 76, 1, 77, 72, 1, 81, 81, 1};
            m_fModified = false;
        }

        //---------------------------------------------------------------------------
        // convert 

        // -----------------------------------------------------------
        // primary replacements for gc_mpMidiToPercStaff()

        // return 0 - # of Drums, else -1
        public int DrumOfMidiNote(int iNoteMidi)
        {
            var i = 0;
            int cb;
            byte[] mp = m_mpMidiToPercStaff;
            cb = mp.Length;
            // Scans record by record and returns the first match; a match at byte 6 gives drum 6 /
            // 3 = 2.
            while (i < cb) 
            {
                if (mp[i] == iNoteMidi)
                    return i / 3;
                i += 3;
            }
            return -1;
        }

        // return 0 - # of Drums, else -1
        public int DrumOfStaffNote(int iNoteStaff)
        {
            var i = 0;
            int cb;
            byte[] mp = m_mpMidiToPercStaff;
            cb = mp.Length;
            while (i < cb) 
            {
                // Compares the second byte of each record, so when several drums share a staff
                // note the earliest one wins.
                if(mp[i + 1] == iNoteStaff)
                    return i / 3;
                i += 3;
            }
            return -1;
        }

        // Out: flagsPerc
        // RETVAL: staff node of midiNote
        public int StaffNoteOfMidiNote(int iNoteMidi, ref byte flagsPerc)
        {
            // flagsPerc is reset to 0 even when no record matches, and in that case -1 is
            // returned.
            flagsPerc = 0;
            var i = 0;
            int cb;
            byte[] mp = m_mpMidiToPercStaff;
            cb = mp.Length;
            var iRet = -1;
            while (i < cb)
            {
                if (mp[i] == iNoteMidi)
                {
                    iRet = mp[i + 1];
                    flagsPerc = mp[i + 2];
                    break;
                }
                i += 3;
            }
            return iRet;
        }

        public void SetStaffNoteOfDrum(int iDrum, int iNoteStaff, byte flagsPerc)
        {
            var i = iDrum * 3;
            // An index outside the map is ignored without error.
            if (i >= 0 && i < m_mpMidiToPercStaff.Length)
            {
                m_mpMidiToPercStaff[i + 1] = (byte)iNoteStaff;
                m_mpMidiToPercStaff[i + 2] = flagsPerc;
                m_fModified = true;
            }
        }

        public void DeleteDrum(int iDrum)
        {
            var i = iDrum * 3;
            int cb = m_mpMidiToPercStaff.Length;

            if (i >= 0 && i < cb)
            {
                // Shifts every byte after the deleted record left by three, one byte at a time,
                // then trims the tail; with four drums (12 bytes), deleting drum 1 copies bytes 6
                // to 11 into 3 to 8 and resizes to 9.
                int cbResize = cb - 3;
                while (i < cbResize)
                {
                    byte[] b = m_mpMidiToPercStaff;
                    b[i] = b[i + 3];
                    i += 1;
                }
                Array.Resize(ref m_mpMidiToPercStaff, cbResize);
                m_fModified = true;
            }
        }

        // ! returns Drum
        public int AddDrum(int iNoteMidi)
        {
            // The new record gets staff note 60 and head 0, and its index is the old length over
            // three, so a 60-byte map returns drum 20; duplicates are not checked here, which
            // DlgPercProps does before calling.
            var cb = m_mpMidiToPercStaff.Length;
            Array.Resize(ref m_mpMidiToPercStaff, cb + 3);
            m_mpMidiToPercStaff[cb] = (byte)iNoteMidi;
            m_mpMidiToPercStaff[cb + 1] = 60;
            m_mpMidiToPercStaff[cb + 2] = (byte)0;
            m_fModified = true;
            return cb / 3;
        }

        // -----------------------------------------------------------

        private void ResizeArray(ref byte[] rgb, int cbNew)
        {
            Array.Resize(ref rgb, cbNew);
        }

        public int MidiNoteOfDrum(int iDrum)
        {
            var i = iDrum * 3;
            // Returns -1 for a negative or too-large index.
            if (i >= 0 && i < m_mpMidiToPercStaff.Length)
                return m_mpMidiToPercStaff[i];
            return -1;
        }

        public int DrumCount()
        {
            return m_mpMidiToPercStaff.Length / 3;
        }

        public string DrumName(int iTrack, int iDrum)
        {
            var szRet = "";
            var i = iDrum * 3;
            if (i >= 0 && i < m_mpMidiToPercStaff.Length)
            {
                var iMidiNote = m_mpMidiToPercStaff[i];
                szRet = TrkUtil.DrumName(iTrack, iMidiNote);
                // Falls back to a one-based MIDI label when the track gives no name for the note.
                if (string.IsNullOrEmpty(szRet))
                    szRet = "midi " + Convert.ToString(iMidiNote + 1);
            }
            return szRet;
        }

        // ! from moves up, to moves down
        public void MoveDrumTo(int iDrumFrom, int iDrumTo)
        {
            var iFrom = iDrumFrom * 3;
            var iTo = iDrumTo * 3;
            byte[] percmap = m_mpMidiToPercStaff;
            var cbPercmap = percmap.Length;
            int i, iMax;
            int iMidi;
            int iStaff;
            int iFlags;
            // Saves the source record, closes its gap, reopens a gap at iTo and writes the record
            // there, so the array length never changes.
            if (iFrom < cbPercmap && iTo < cbPercmap && iFrom >= 0 && iTo >= 0)
            {
                iMidi = m_mpMidiToPercStaff[iFrom];
                iStaff = m_mpMidiToPercStaff[iFrom + 1];
                iFlags = m_mpMidiToPercStaff[iFrom + 2];
                // The left shift is skipped when the source is the last record, since nothing
                // follows it.
                if (iFrom < cbPercmap - 3)
                {
                    i = iFrom;
                    while (i < (m_mpMidiToPercStaff.Length - 3))
                    {
                        percmap = m_mpMidiToPercStaff;
                        percmap[i] = percmap[i + 3];
                        i += 1;
                    }
                }
                cbPercmap = m_mpMidiToPercStaff.Length;
                // Moves bytes from iTo onward right by three, starting at the end; moving drum 0
                // to 2 in A B C D gives B C D D after both shifts and B C A D after the write,
                // while moving drum 3 to 0 gives A A B C and then D A B C.
                iMax = iTo + 3;
                if (cbPercmap > iMax)
                {
                    i = cbPercmap;
                    while (i > iMax)
                    {
                        i -= 1;
                        percmap = m_mpMidiToPercStaff;
                        percmap[i] = percmap[i - 3];
                    }
                }
                m_mpMidiToPercStaff[iTo] = (byte)iMidi;
                m_mpMidiToPercStaff[iTo + 1] = (byte)iStaff;
                m_mpMidiToPercStaff[iTo + 2] = (byte)iFlags;
                m_fModified = true;
            }
        }

        public int ImgNoteHead(int flagsPerc)
        {
            // Heads 1 to 6 map onto consecutive image ids starting at IMGF.n1Triangle, so 3 gives
            // n1Triangle + 2; 0 and any other value give the plain quarter-note image.
            int img = IMGF.UQNoteNS;
            switch (flagsPerc)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    img = flagsPerc + IMGF.n1Triangle - 1;
                    break;
            }
            return img;
        }

        //---------------------------------------------------------------------------
        // accessory UI code

        public void SaveToTrack(int iTrack)
        {
            // When modified, removes map events of this id and inserts one at the start of the
            // track holding a header, the byte count and the map bytes as a string.
            if (m_fModified)
            {
                // save new value if track events are available

                TrkUtil.DeleteAllSeqSpecificEvents(iTrack, SEQSPEC_PERCMAP);
                string str = TrkUtil.SeqSpecific(SEQSPEC_PERCMAP) +
                        StrUtl.Str3fff(m_mpMidiToPercStaff.Length) +
                        StrUtl.StrOfRgb(m_mpMidiToPercStaff);
                TrkUtil.InsertSeqSpecificEventStartOfTrack(iTrack, str);
                m_fModified = false;
            }
        }

        public void LoadFromTrack(int iTrack)
        {
            int cb;
            int cbMap;
            MidiEvent pev;
            pev = TrkUtil.FirstSeqSpecificEvent(iTrack, SEQSPEC_PERCMAP);
            // With no map event, or one that is too short, the current map, whether default or
            // pasted, is kept.
            if (pev != null)
            {
                string sb;
                sb = TrkUtil.EvStringParm(pev);
                cb = TrkUtil.EvStringParm(pev).Length;
                // The byte count is read at character 3 and the map bytes start at character 5, so
                // a string shorter than count + 5 is ignored.
                if (cb >= 5)
                {
                    cbMap = StrUtl.I3fffIn(sb, 3);
                    byte[] rgb = StrUtl.RgbOfStr(sb);
                    if (cb >= (cbMap + 5))
                    {
                        m_mpMidiToPercStaff = StrUtl.RgbMid(rgb, 5, cbMap);
                    }
                }
            }
            // The flag is cleared either way, so a map that was not loaded is not saved until it
            // changes.
            m_fModified = false;
        }

        public void CopyToClipboard()
        {
            // The clone keeps the clipboard unchanged by later edits to this map.
            s_mpMidiToPercStaff_Clipboard = (byte[])m_mpMidiToPercStaff.Clone();
        }

        public void PasteFromClipboard()
        {
            // Nothing happens until some map has been copied, and each paste gets its own clone.
            if (s_mpMidiToPercStaff_Clipboard != null)
            {
                m_mpMidiToPercStaff = (byte[])s_mpMidiToPercStaff_Clipboard.Clone();
                m_fModified = true;
            }
        }

    }
}
