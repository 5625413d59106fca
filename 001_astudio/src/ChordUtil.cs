using System;
using System.Windows.Forms;
using System.Drawing;
using AsBase;
using AsNative;

namespace astudio
{
   public sealed partial class ChordUtil
   {
      /// <summary>
      /// One chord quality: i1, i2 and i3 are half steps above the root for voices 1 to 3, with i3
      /// = 0 marking a triad; the two strings are short and long display names.
      /// </summary>
      public struct ChordType
      {
         public sbyte    i1;
         public sbyte    i2;
         public sbyte    i3;
         public string  strNameShort;
         public string  strNameLong;
      }

      /// <summary>
      /// Accidental codes; Sharp, Flat and Natural equal the high nibble of the letter codes in
      /// m_rgNoteKeyInfo (16, 32 and 80 shifted right by 4), which is what IStaffOfNote reports.
      /// </summary>
      static public int   ACCIDENTAL_None = 0;
      static public int   ACCIDENTAL_Sharp = 1;
      static public int   ACCIDENTAL_Flat = 2;
      static public int   ACCIDENTAL_DblSharp = 3;
      static public int   ACCIDENTAL_DblFlat = 4;
      static public int   ACCIDENTAL_Natural = 5;
      static public string SZ_Natural = "Natural";

      static public int   FILL_MAX = 6;
      static public int   FILL_OPTION_Diatonic = 1;

      /// <summary>
      /// Staff layout in pixels: the four staff y values work out to 35, 67, 97 and 129, and
      /// gc_yStaffMiddleC to (97 + 67) / 2 = 82; Init places note 36 at 129 + 16 = 145 and climbs
      /// gc_yStaffKey2 for each white key.
      /// </summary>
      static public int   gc_yStaffKey = 8;
      static public int   gc_yStaffKey2 = 4;
      static public int   gc_x1Staff = 12;
      static public int   gc_y1Staff = 35;
      static public int   gc_y2Staff = gc_y1Staff + 32;
      static public int   gc_y3Staff = gc_y2Staff + 30;
      static public int   gc_y4Staff = gc_y3Staff + 32;
      static public int   gc_yStaffMiddleC = (gc_y3Staff + gc_y2Staff) / 2;
      static public int   NEXT_PREV_NONE = 0;
      static public int   NEXT_PREV_Left = 1;
      static public int   NEXT_PREV_Right = 2;
      static public int   NEXT_PREV_Up = 3;
      static public int   NEXT_PREV_Down = 4;
      static public int   NEXT_PREV_Home = 5;
      static public int   NEXT_PREV_End = 6;
      static public int   NEXT_PREV_PageUp = 7;
      static public int   NEXT_PREV_PageDown = 8;
      static public int   NEXT_PREV_RightNote = 9;
      /// <summary>
      /// Bit values for the Harmonize1 flags, tested with &amp; and combinable;
      /// CHORDHARM_OpenPosition is also read there as flags &amp; 1.
      /// </summary>
      static public int   CHORDHARM_OpenPosition = 1;
      static public int   CHORDHARM_Include7ths = 2;
      static public int   CHORDHARM_FromCache = 4;
      static public int   CHORDHARM_Enable = 8;
      static public int   CHORDHARM_Allow1Accidental = 16;
      static public int   CHORDHARM_LimitVoices = 32;
      static public int   NAMEFLAG_English = 1;
      static public int   NAMEFLAG_Octave = 2;
      static public int   NAMEFLAG_OctaveC = 4;
      static public int   NAMEFLAG_SharpNeverFlat = 8;
      static public int   ADDCHORD_NotesAtSameTimeAndDur = 0;
      static public int   ADDCHORD_Sel = 1;
      static public int   ADDCHORD_Remove = 2;

      /// <summary>
      /// Registry value name under which AddChordLabelsSel loads and saves the chosen labelling
      /// option.
      /// </summary>
      static public string SZ_ChordL = "ChordL";

      /// <summary>
      /// MODE_COUNT matches the seven names in m_rgModeName and the seven rows of the step and
      /// staff tables.
      /// </summary>
      static public int   MODE_MAJOR = 0;
      static public int   MODE_MINOR = 1;
      static public int   MODE_COUNT = 7;
      static public int   FFILLNOTES_IncludeOnlyNotesInKey = 1;
      static public int   FFILLNOTES_IncludeNone = 2;
      static public int   DLGKEY_ShowAllTracks = 1;
      static public int   DLGKEY_MatchAnyKey = 2;

      static public int   FCHORDBUILD_FromCache = 1;
      static public int   FCHORDBUILD_OpenPosition = 2;
      static public int   FCHORDBUILD_OkToSwapLockedVoices = 4;
      static public int   FCHORDBUILD_MoreThan4NotesOK = 8;
      static public int   FCHORDBUILD_Added9th = 16;

      /// <summary>
      /// Records which routine last filled the shared chord cache; Harmonize1 rebuilds unless it
      /// holds CACHE_Harmonize.
      /// </summary>
      private static sbyte m_cacheFilledBy;
      private static sbyte CACHE_Harmonize = 1;
      private static sbyte CACHE_ChordBuildCache = 2;

      /// <summary>
      /// Chord qualities indexed by the CI_ constants; the first five rows are ninth chords, for
      /// which ChordVoiceInterval adds a fifth voice 14 half steps up. Some rows share intervals,
      /// e.g. M9 and M7 both hold 4, 7, 11, so only the index tells them apart.
      /// </summary>
      static public ChordType[]  m_rgChordIntervals = 
      { 
         new ChordType { i1 = 4, i2 = 7, i3 = 11, strNameShort = "M9", strNameLong = "Major 9th"},
         new ChordType { i1 = 4, i2 = 7, i3 = 10, strNameShort = "9", strNameLong = "Dominant 9th"},
         new ChordType { i1 = 4, i2 = 7, i3 = 9, strNameShort = "6/9", strNameLong = "6th + added 9th"},
         new ChordType { i1 = 3, i2 = 7, i3 = 10, strNameShort = "m9", strNameLong = "minor 9th"}, 
         new ChordType { i1 = 3, i2 = 7, i3 = 9, strNameShort = "m6/9", strNameLong = "minor 6th + added 9th"}, 
         new ChordType { i1 = 4, i2 = 7, i3 = 11, strNameShort = "M7", strNameLong = "Major 7th"}, 
         new ChordType { i1 = 4, i2 = 7, i3 = 10, strNameShort = "7", strNameLong = "Dominant 7th"}, 
         new ChordType { i1 = 4, i2 = 7, i3 = 9, strNameShort = "6", strNameLong = "Major 6th"}, 
         new ChordType { i1 = 3, i2 = 7, i3 = 10, strNameShort = "m7", strNameLong = "minor 7th"}, 
         new ChordType { i1 = 3, i2 = 7, i3 = 9, strNameShort = "m6", strNameLong = "minor 6th"}, 
         new ChordType { i1 = 4, i2 = 8, i3 = 11, strNameShort = "+7(#5)", strNameLong = "Augmented Major 7th"}, 
         new ChordType { i1 = 4, i2 = 8, i3 = 10, strNameShort = "+7", strNameLong = "Augmented 7th"}, 
         new ChordType { i1 = 3, i2 = 7, i3 = 11, strNameShort = "mM7", strNameLong = "minor Major 7th"}, 
         new ChordType { i1 = 3, i2 = 7, i3 = 14, strNameShort = "madd9", strNameLong = "minor + added 9th"}, 
         new ChordType { i1 = 3, i2 = 6, i3 = 10, strNameShort = "m7(b5)", strNameLong = "half-diminished 7th"}, 
         new ChordType { i1 = 3, i2 = 6, i3 = 9, strNameShort = "o7", strNameLong = "diminished 7th"}, 
         new ChordType { i1 = 4, i2 = 8, i3 = 0, strNameShort = "+", strNameLong = "augmented triad"}, 
         new ChordType { i1 = 4, i2 = 7, i3 = 0, strNameShort = "", strNameLong = "Major triad"}, 
         new ChordType { i1 = 3, i2 = 7, i3 = 0, strNameShort = "m", strNameLong = "minor triad"}, 
         new ChordType { i1 = 3, i2 = 6, i3 = 0, strNameShort = "o", strNameLong = "diminished triad"}
      };

      /// <summary>
      /// Row indices into m_rgChordIntervals; CI_HighestWith5Notes and CI_HighestWith4Notes are the
      /// last rows of the ninth and seventh ranges, and CI_7_IV is 5 while CI_7_V is 6, matching
      /// the M7 and 7 rows.
      /// </summary>
      static public int   CI_M9 = 0;
      static public int   CI_9_V = 1;
      static public int   CI_69_V = 2;
      static public int   CI_m9 = 3;
      static public int   CI_m6a9 = 4;
      static public int   CI_HighestWith5Notes = 4;
      static public int   CI_7_V = 6;
      static public int   CI_7_IV = 5;
      static public int   CI_6_V = 7;
      static public int   CI_m7 = 8;
      static public int   CI_m6 = 9;
      static public int   CI_Aug57 = 10;
      static public int   CI_Aug7 = 11;
      static public int   CI_mM7 = 12;
      static public int   CI_madd9 = 13;
      static public int   CI_hd7 = 14;
      static public int   CI_d7 = 15;
      static public int   CI_HighestWith4Notes = 15;
      static public int   CI_at = 16;
      static public int   CI_Mt = 17;
      static public int   CI_mt = 18;
      static public int   CI_dt = 19;
      static public int   CI_MAX = 19;

      // This array is indexed by mode * 12 + halfsteps above the keynote
      static sbyte[]  m_rgStaffOfNoteMode = new sbyte[] {
         0, 0, 1, 2, 2, 3, 3, 4, 4, 5, 6, 6,
         0, 1, 1, 2, 2, 3, 4, 4, 5, 5, 6, 6,
         0, 1, 1, 2, 3, 3, 4, 4, 5, 5, 6, 6,
         0, 0, 1, 2, 2, 3, 3, 4, 5, 5, 6, 6,
         0, 1, 1, 2, 2, 3, 4, 4, 5, 5, 6, 6,
         0, 0, 1, 1, 2, 3, 3, 4, 4, 5, 6, 6,
         0, 0, 1, 2, 2, 3, 3, 4, 4, 5, 6, 6
      };

      /// <summary>
      /// Nonzero for pitch classes 1, 3, 6, 8 and 10; Init uses it to keep such a note on the staff
      /// step of the white key below, and IsBlackKey reads it directly.
      /// </summary>
      static sbyte[]    m_rgAccidentalOfDegree = new sbyte[] {
         0, 1, 0, 2, 0, 0, 1, 0, 1, 0, 2, 0};

      /// <summary>
      /// Parallel to m_rgChordCache: how many voices of each cached chord lie outside its key,
      /// compared by Harmonize1 against m_cVoicesAccidentalKeySearch.
      /// </summary>
      static sbyte[]    m_rgChordAccidentals = null;
      /// <summary>
      /// Harmonize1's search level: the accidental count being looked for, from 0 up to 3, kept
      /// between calls so a later call resumes at the same level.
      /// </summary>
      static int   m_cVoicesAccidentalKeySearch = 0;

      /// <summary>
      /// Candidate chords in the order added; m_cChordsCache is the number in use and
      /// m_ubChordsCache the last valid index, so both cache arrays have m_ubChordsCache + 1 slots
      /// and grow ten at a time in AddChordToCache.
      /// </summary>
      static private Chord[]     m_rgChordCache = null;
      static private int   m_cChordsCache = 0;
      static private int   m_ubChordsCache = -1;
      /// <summary>
      /// Index of the next cache entry Harmonize1 examines; it returns entries one at a time and
      /// resumes here on the next call.
      /// </summary>
      static int   m_iChordHarmNext = 0;
      /// <summary>
      /// The ADDCHORD_ grouping option chosen by dialog, script or registry for the current
      /// AddChordLabelsSel run.
      /// </summary>
      static int   m_iOptionAddChordLabels = 0;

      /// <summary>
      /// Keynote pitch classes along the circle of fifths: consecutive entries differ by 7 half
      /// steps mod 12, so one more sharp moves the keynote a fifth up. Lookups use
      /// m_rgiNoteFlatNaturalSharpOfMode[mode] plus the normalized signature 0..14, at most 6 + 14
      /// = 20, which is why the array has 21 entries.
      /// </summary>
      static sbyte[] m_rgiNoteFlatNaturalSharp
                     = { 4,11, 6, 1, 8, 3,10, 5, 0, 7, 2, 9, 
                        4,11, 6, 1, 8, 3,10, 5, 0 };

      /// <summary>
      /// Per mode, the offset into m_rgiNoteFlatNaturalSharp where a seven-flat signature starts;
      /// for major, offset 1 plus normalized signature 7 gives index 8, whose entry 0 makes C the
      /// keynote of key 0.
      /// </summary>
      static sbyte[] m_rgiNoteFlatNaturalSharpOfMode  // diatonic transpose
                           = {1,4,6,3,5,0,2};

      /// <summary>
      /// Each row holds the seven scale steps of one mode and sums to 12, so NoteOfDegree's running
      /// sum ends exactly on the octave.
      /// </summary>
      static sbyte[] m_rgiWholeHalfStep     // in halfsteps, indexed by mode * 7 + step
                  = {2,2,1,2,2,2,1,
                     2,1,2,2,1,2,2,
                     1,2,2,1,2,2,2,
                     2,1,2,2,2,1,2,
                     1,2,2,2,1,2,2,
                     2,2,2,1,2,2,1,
                     2,2,1,2,2,1,2};

     /// <summary>
     /// Indexed by keynote pitch class, giving a major key value from -7 to 7; entry 7 is 1, and
     /// KeynoteOfKey(1) returns 7.
     /// </summary>
     static sbyte[] m_rgiKeyMajorOfKeynote
                  = {0, -5, 2, -3,  4, -1, -6,  1, -4,  3, -2, -7};


      /// <summary>
      /// Display names indexed by mode number; FillModeNames adds them with that index as item
      /// data.
      /// </summary>
      static private string[] m_rgModeName =
                              {"Major","Minor","Locrian","Dorian","Phrygian","Lydian",
                              "Mixolydian"};

      /// <summary>
      /// Letter codes: the low nibble counts staff letters from the B below each octave's C (B_ =
      /// 0, C_ = 1 up to A_ = 6), and the high nibble is the accidental (16 sharp, 32 flat, 80
      /// natural).
      /// </summary>
      static private int B_ = 0, C_ = 1, D_ = 2, E_ = 3, F_ = 4, G_ = 5, A_ = 6,
                        Bnat_ = 80, Cnat_ = 81, Dnat_ = 82, Enat_ = 83, Fnat_ = 84,
                        Gnat_ = 85, Anat_ = 86,
                        Bb_ = 32, Cb_ = 33, Db_ = 34, Eb_ = 35, Fb_ = 36, Gb_ = 37,
                        Ab_ = 38, Bs_ = 16, Cs_ = 17, Ds_ = 18, Es_ = 19, Fs_ = 20,
                        Gs_ = 21, As_ = 22;

      /// <summary>
      /// Indexed by normalized signature row (0..14 for -7..7) times 12 plus pitch class. A plain
      /// number is a letter needing no accidental; named entries add one. Entries with + 7 lift the
      /// letter into the next octave's count: B or Bb high in an octave sits above that octave's
      /// A_, and Cb for pitch class 11 lands on the next C at 1 + 7 = 8.
      /// </summary>
      private static sbyte[] m_rgNoteKeyInfo =
                        // notename mod 12
                        // k    0  1  2  3  4  5  6  7  8  9 10	11		
    {
/*-7 */ (sbyte)Cnat_, 2, (sbyte)Dnat_, 3, 4, (sbyte)Fnat_, 5, (sbyte)Gnat_, 6, (sbyte)Anat_, 7, 8,
/*-6 */ (sbyte)Cnat_, 2, (sbyte)Dnat_, 3, (sbyte)Fb_, 4, 5, (sbyte)Gnat_, 6, (sbyte)Anat_, 7, 8,
/*-5 */ 1, 2, (sbyte)Dnat_, 3, (sbyte)Fb_, 4, 5, (sbyte)Gnat_, 6, (sbyte)Anat_, 7, (sbyte)(Cb_ + 7),
/*-4 */ 1, 2, (sbyte)Dnat_, 3, (sbyte)Enat_, 4, (sbyte)Gb_, 5, 6, (sbyte)Anat_, 7, (sbyte)(Cb_ + 7),
/*-3 */ 1, (sbyte)Db_, 2, 3, (sbyte)Enat_, 4, (sbyte)Gb_, 5, 6, (sbyte)Anat_, 7, (sbyte)(Bnat_ + 7),
/*-2 */ 1, (sbyte)Db_, 2, 3, (sbyte)Enat_, 4, (sbyte)Fs_, 5, (sbyte)Ab_, 6, 7, (sbyte)(Bnat_ + 7),
/*-1 */ 1, (sbyte)Cs_, 2, (sbyte)Eb_, 3, 4, (sbyte)Fs_, 5, (sbyte)Ab_, 6, 7, (sbyte)(Bnat_ + 7),
/*0  */ 1, (sbyte)Cs_, 2, (sbyte)Eb_, 3, 4, (sbyte)Fs_, 5, (sbyte)Gs_, 6, (sbyte)(Bb_ + 7), 7,
/*1  */ 1, (sbyte)Cs_, 2, (sbyte)Ds_, 3, (sbyte)Fnat_, 4, 5, (sbyte)Gs_, 6, (sbyte)(Bb_ + 7), 7,
/*2  */ (sbyte)Cnat_, 1, 2, (sbyte)Ds_, 3, (sbyte)Fnat_, 4, 5, (sbyte)Gs_, 6, (sbyte)As_, 7,
/*3  */ (sbyte)Cnat_, 1, 2, (sbyte)Ds_, 3, (sbyte)Es_, 4, (sbyte)Gnat_, 5, 6, (sbyte)As_, 7,
/*4  */ (sbyte)Bs_, 1, (sbyte)Dnat_, 2, 3, (sbyte)Es_, 4, (sbyte)Gnat_, 5, 6, (sbyte)As_, 7,
/*5  */ (sbyte)Bs_, 1, (sbyte)Dnat_, 2, 3, (sbyte)Es_, 4, (sbyte)Gnat_, 5, (sbyte)Anat_, 6, 7,
/*6  */ (sbyte)Bs_, 1, (sbyte)Dnat_, 2, (sbyte)Enat_, 3, 4, (sbyte)Gnat_, 5, (sbyte)Anat_, 6, 7,
/*7  */ 0, 1, (sbyte)Dnat_, 2, (sbyte)Enat_, 3, 4, (sbyte)Gnat_, 5, (sbyte)Anat_, 6, (sbyte)(Bnat_ + 7)
    };

      /// <summary>
      /// Major keys are -7..7, so larger key values count as non-major; values below -7 also return
      /// true.
      /// </summary>
      public static  bool IsMajorKey(int iKey)  // we assume only keys are passed to this
      {
         return iKey <= 7;
      }

      /// <summary>
      /// Major key to the same keynote in mode 1; e.g. 0 gives 12, which normalizes to 19 - 15 = 4,
      /// a three-flat signature. Keys below -1 add 24 instead of 12.
      /// </summary>
      static public int   ParallelMinor(int iKeyMajor)
      {
         if (iKeyMajor < -1)
            return iKeyMajor + 24;
         else
            return iKeyMajor + 12;
         
      }
      /// <summary>
      /// Reverses ParallelMinor: 12 returns 0, and values from 17 up subtract 24, e.g. 22 returns
      /// -2.
      /// </summary>
      static public int   ParallelMajor(int iKeyMinor)
      {
         if (iKeyMinor >= 17)
            return iKeyMinor - 24;
         else
            return iKeyMinor - 12;  
      }

      /// <summary>
      /// Half steps from scale step iStep to the next in the given mode; both range 0..6.
      /// </summary>
      static public int   WholeHalfStep(int mode, int iStep)
      {
         return m_rgiWholeHalfStep[mode * 7 + iStep];
      }

      /// <summary>
      /// Keeps the signature and forces mode 0; e.g. 12 → 19 - 15 = 4 → -3, the three-flat major
      /// key.
      /// </summary>
      static public int   RelativeMajor(int iKey)
      {
         int iKeyBefore = iKey;
         if (iKey < -7 || iKey > 97)
            iKeyBefore = 0;
         iKeyBefore = iKeyBefore + 7;
         int iKeyBeforeNorm = iKeyBefore - (iKeyBefore / 15) * 15;
         return iKeyBeforeNorm - 7;
      }

      /// <summary>
      /// Same signature in mode 1, since each mode block is 15 key values wide.
      /// </summary>
      static public int   RelativeMinor(int iKeyMajor)
      {
         return iKeyMajor + 15;
      }


      /// <summary>
      /// Returns iNote's staff step in iKey, with each octave's C at a multiple of 7, and reports
      /// through the pointers the scale degree within the mode (0..6) and the accidental code to
      /// draw. Notes outside 0..127 return -1 with both outputs 0.
      /// </summary>
      public static  unsafe int     IStaffOfNote (int iNote,int iKey,short *iDegree,short *accidental)
      {
         if (iKey < -7 || iKey > 97)
         {
            ErrMgr.DebugAssertFalseUlc(15091);
            iKey = 0;
         }

         if (iNote >= 0 && iNote <= 127)  // within range
         {
            //  Find the staff, first find the degree

            int iKeyBefore = iKey;
            if (iKey < -7 || iKey > 97)
               iKeyBefore = 0;
            iKeyBefore = iKeyBefore + 7;
            // Mode and normalized signature 0..14, the same split as ModeRootOfKey.
            int iMode = iKeyBefore / 15;
            int iKeyNorm = iKeyBefore - iMode * 15;
            int ii1, lt, iNote0, iDegreeC;
            // Keynote pitch class; 0 for key 0.
            iNote0 = m_rgiNoteFlatNaturalSharp[m_rgiNoteFlatNaturalSharpOfMode[iMode] + iKeyNorm];

            iDegreeC = iNote - iNote0;
            // Truncating division leaves the remainder with the sign of the difference, so the
            // next test lifts a negative result into 0..11; e.g. -1 becomes 11.
            iDegreeC = iDegreeC / -12 * 12 + iDegreeC; // positive mod of iDegreeC
            if (iDegreeC < 0)
               iDegreeC = iDegreeC + 12;
            *iDegree = m_rgStaffOfNoteMode[iMode * 12 + iDegreeC];

            //  Accidental
            ii1 = iNote / 12;

            // (iKeyNorm - ii1) * 12 + iNote equals iKeyNorm * 12 + iNote % 12, the signature row
            // and pitch-class column of m_rgNoteKeyInfo; middle C in key 0 reads row 7, column 0,
            // entry 1.
            lt = m_rgNoteKeyInfo[(iKeyNorm - ii1) * 12 + iNote];

            *accidental = (short)(lt >> 4);  // div by 16
            // Letter plus seven per octave, minus 1 so C lands on a multiple of 7: note 60 gives 1
            // + 5 * 7 - 1 = 35.
            return (lt & 0xF) + ii1 * 7 - 1;
         }

         *iDegree = 0;
         *accidental = 0;
         return -1;
      }


      // take y pos of staff, return note
      static  public int  NoteY(int y)
      {
         y += 3; // fudge factor to let simple clicking get the right note
         // Y values shrink as notes rise, so the first note whose staff y is below the adjusted
         // click position wins; -1 means the click is above every note up to SCALE_LAST_NOTE. Init
         // must have built m_yStaff.
         for (int i = 36; i <= AsK.SCALE_LAST_NOTE; i++)
         if (y > m_yStaff[i - 36])
            return i;

         return -1;
      }


      static int[] m_yStaff = null;
      /// <summary>
      /// Builds the y position of each note from 36 to AsK.SCALE_LAST_NOTE: 145 for note 36, then 4
      /// pixels higher per white key, black keys reusing the previous y, and note 60 adding a
      /// further 14-pixel gap between the two staves.
      /// </summary>
      public static  void Init()
      {
         m_yStaff = new int[AsK.SCALE_LAST_NOTE - 36 + 1];

         for (int i = 36; i <= AsK.SCALE_LAST_NOTE; i++)
         {
            int ii1 = i - 36;
            if (ii1 == 0)
            {
               m_yStaff[0] = gc_y4Staff + 16;
            }
            else if (m_rgAccidentalOfDegree[(i & 127) % 12] != 0)
               m_yStaff[ii1] = m_yStaff[ii1 - 1];
            else
            {
               m_yStaff[ii1] = m_yStaff[ii1 - 1] - gc_yStaffKey2;
               if (i == 60)
                  m_yStaff[ii1] = m_yStaff[ii1] - 14;
            }
         }
      }

      static sbyte[] m_flatNote = { 0, 71, 76, 69, 74, 67, 72, 65 };
      static sbyte[] m_sharpNote = { 0, 77, 72, 79, 74, 69, 76, 71 };

      /// <summary>
      /// Picks from m_sharpNote or m_flatNote by the signature's count of sharps or flats, ignoring
      /// the mode; key 1 reads m_sharpNote[1], and a zero signature reads m_flatNote[0], which is
      /// 0.
      /// </summary>
      public static  int   NoteFlatSharp(int iKey)
      {
         int iKeyBefore = iKey;
         if (iKey < -7 || iKey > 97)
            iKeyBefore = 0;
         iKeyBefore = iKeyBefore + 7;
         int iKeyBeforeNorm = iKeyBefore - (iKeyBefore / 15) * 15 - 7;
         if (iKeyBeforeNorm > 0)
            return m_sharpNote[iKeyBeforeNorm];
         else
            return m_flatNote[-iKeyBeforeNorm];
      }


      /// <summary>
      /// Pitch class 0..11 of the keynote; key 1 gives index 1 + 8 = 9, whose entry is 7.
      /// </summary>
      public static  int   KeynoteOfKey(int iKey)
      {
         int iKeyBefore = iKey;
         if (iKey < -7 || iKey > 97)
            iKeyBefore = 0;
         iKeyBefore = iKeyBefore + 7;
         int iMode = iKeyBefore / 15;
         int iKeyNorm = iKeyBefore - iMode * 15;
         return m_rgiNoteFlatNaturalSharp[m_rgiNoteFlatNaturalSharpOfMode[iMode] + iKeyNorm];
      }


      /// <summary>
      /// Needs Init to have run; notes outside 36..SCALE_LAST_NOTE give -1.
      /// </summary>
      public static  int   YNote(int iNote)
      {
         if (iNote >= 36 && iNote <= AsK.SCALE_LAST_NOTE)
            return m_yStaff[iNote - 36];
         else
            return -1;
      }


      static private int   MIDDLE_C = 60;
      static private int   FCHORD_IndividualNoteChordLabels = 1;
      static private int   FCHORD_NameAsIfKeyOfC = 2;

      /// <summary>
      /// The &amp; 127 keeps the index non-negative for negative input.
      /// </summary>
      public static  bool  IsBlackKey(int iNote)
      {
         return m_rgAccidentalOfDegree[(iNote & 127) % 12] != 0;
      }


      /// <summary>
      /// Half steps from the keynote to scale step iDegree (0..13, two octaves) of the key's mode;
      /// callers add KeynoteOfKey for an absolute pitch class. In major the table holds 0, 2, 4, 5,
      /// 7, 9, 11, then 12, 14 through 23.
      /// </summary>
      public static  int   NoteOfDegree(int iDegree, int iKey)
      {
         int iKeyBefore = iKey;
         if (iKey < -7 || iKey > 97)
            iKeyBefore = 0;
         iKeyBefore = iKeyBefore + 7;
         int iMode = iKeyBefore / 15;

         // With & binding tighter than |, this is (iKey & 255) | 256, never -1, so the first call
         // always builds the table and any change of key rebuilds it.
         int keyCache = iKey & 255 | 256;

         // Degrees 1..6 are running sums of the mode's steps and 8..13 their octave copies;
         // entries 0 and 7 are fixed at 0 and 12. The first pass reads step 0 (2 in major),
         // setting entry 1 to 2 and entry 8 to 14.
         if (m_iKeyCacheNoteOfDegree != keyCache)
         {
            m_mpNoteOfDegree[0] = 0;
            m_mpNoteOfDegree[7] = 12;

            int iInterval = 1;
            while (iInterval <= 6)
            {
               // Index iMode * 7 - 1 + iInterval is step iInterval - 1 of the mode, and ii2 - 8 is
               // the previous degree.
               int ii1 = m_rgiWholeHalfStep[iMode * 7 - 1 + iInterval];
               int ii2 = iInterval + 7;
               int ii3 = m_mpNoteOfDegree[ii2 - 8] + ii1;

               m_mpNoteOfDegree[iInterval] = ii3;
               m_mpNoteOfDegree[ii2] = ii3 + 12;
               iInterval = iInterval + 1;
            }

            m_iKeyCacheNoteOfDegree = keyCache;
         }

         return m_mpNoteOfDegree[iDegree];
      }

      /// <summary>
      /// Shared by all NoteOfDegree calls; it holds the table of one key at a time.
      /// </summary>
      static int[] m_mpNoteOfDegree = new int[14];
      static int     m_iKeyCacheNoteOfDegree = -1;

      /// <summary>
      /// Replaces the active track's contents with the chord at tick 0, one measure long (measure
      /// length read at tick 0), volume 64, and marks the file changed.
      /// </summary>
      public static  void   ChordDraw(Chord chord)
      {
         int iTrack = Core.TrackActive();

         TrkUtil.EraseTrack(iTrack, -1);

         ChordInsert(chord, 0, TrkUtil.TrackTicksPerMeasure(iTrack, 0), 64, 0);
         g.Core.FileContentChanged();
      }

      public static  void   ChordInsert(Chord chord, int lticksEvent, int lticksDuration,
                                       int iVol, int  flagsEv)
      {
         // At most four voices; a negative note ends the chord early.
         for (int i = 0; i <= 3; i++)
         {
            int iNote = chord.NoteOfChord(i);
            if (iNote < 0)
               break;

            TrkUtil.NoteInsert(Core.TrackActive(), iNote, lticksEvent, lticksDuration,
                                 iVol, flagsEv);
         }
      }

      /// <summary>
      /// Plays every chord note until NoteOfChord returns a negative value. iVolBassNote replaces
      /// iVol for notes where ChordKindHasBassNote is true, only when the two volumes differ, and
      /// volumes above 127 are clamped; the arrays hold 10 notes.
      /// </summary>
      public static  void   ChordPlay(Chord chord, int flags, int iVol,
         int iVolBassNote, int  msecDur)
      {
         int cbNotes;
         int[]  rgiNotes = new int[10];
         int[]  rgiVol   = new int[10];

         cbNotes = 0;
         // Collection starts at voice 0, the bass note.
         int iNote = chord.NoteOfChord(0);

         if (iNote >= 0)
         {
            do
            {
               int iVolT = iVol;
               if (iVol != iVolBassNote && chord.ChordKindHasBassNote(iNote))
                  iVolT = iVolBassNote;
               if (iVolT > 127)
                  iVolT = 127;

               rgiNotes[cbNotes] = iNote;
               rgiVol[cbNotes] = iVolT;

               cbNotes = cbNotes + 1;
               iNote = chord.NoteOfChord(cbNotes);
            } while (iNote >= 0);
         }

         SynthMgr.PlayNotes(rgiNotes, rgiVol, cbNotes, flags, msecDur);
      }


      public static  void  IntervalPlay(int iNote1, int iNote2, int  flags, int iVol,
      int  msecDur)
      {
         int[]  rgiNotes = new int[2];
         int[]  rgiVol   = new int[2];

         rgiNotes[0] = iNote1; rgiNotes[1] = iNote2;
         rgiVol[0] = iVol; rgiVol[1] = iVol;

         SynthMgr.PlayNotes(rgiNotes, rgiVol, 2, flags, msecDur);
      }


      /// <summary>
      /// A negative channel is reported as 0; track -1 reports bank/program -1 without calling
      /// TrackBankProg.
      /// </summary>
      public static unsafe void GetTrackNoteInfo(int iTrack, int* iPort, int* iChan, int* iBankProg)
      {
         *iPort = TrkUtil.TrackPort(iTrack);
         int iChanT = TrkUtil.TrackChan(iTrack);
         *iChan = iChanT;
         if (iChanT < 0)
            *iChan = 0;

         if (iTrack == -1)
            *iBankProg = -1;
         else
            *iBankProg = TrkUtil.TrackBankProg(iTrack);
      }


      /// <summary>
      /// Clears the combo, then by flag: 4 adds a localized item with data -8,
      /// FFILLNOTES_IncludeOnlyNotesInKey adds keys -7..7 (mode 0) and FFILLNOTES_IncludeNone adds
      /// keys 8..22 (mode 1), each item carrying its key value.
      /// </summary>
      public static  void  FillKeySigCombo(ComboBox KeySigCombo, int flags)
      {
         KeySigCombo.Items.Clear();

         if ((flags & 4) != 0)
            Localize1.CtrlAddItemIds(KeySigCombo, 365, -8);

         if ((flags & FFILLNOTES_IncludeOnlyNotesInKey)  != 0)
         {
            for (int k = -7; k <= 7; ++k)
               UiCtrl.CtrlAddItem(KeySigCombo, NameOfKey(k, true), k);
         }

         if ((flags & FFILLNOTES_IncludeNone) != 0)
         {
            for (int k = 8; k <= 22; ++k)
            UiCtrl.CtrlAddItem(KeySigCombo, NameOfKey(k, true), k);
         }
      }


      public static  unsafe void  ShowKeySigDialog(int* iKey, Point ptScreen, int flags)
      {
         DlgKeySig          dlg = new DlgKeySig();

         dlg.ShowDlg(iKey, ptScreen, flags);
      }


      /// <summary>
      /// Splits a key into mode and root 0..14, the inverse of KeyOfModeRoot; e.g. 12 gives mode 1,
      /// root 4, and KeyOfModeRoot(1, 4) = 4 + 15 - 7 = 12. Out-of-range keys become mode 0, root
      /// 7.
      /// </summary>
      public static unsafe void ModeRootOfKey(int iKey, int* mode, int* rootNote)
      {
         if (iKey < -7 || iKey > 97)
            iKey = 0;
         iKey += 7;
         *mode = iKey / 15;
         *rootNote = iKey - *mode * 15;
      }

      public static int KeyOfModeRoot(int mode, int rootNote)
      {
         return rootNote + mode * 15 - 7;
      }

      /// <summary>
      /// Appends without clearing, unlike FillRootNamesOfMode.
      /// </summary>
      public static  void  FillModeNames(ComboBox KeySigCombo)
      {
         for (int i = 0; i < MODE_COUNT; i++)
            UiCtrl.CtrlAddItem(KeySigCombo, m_rgModeName[i], i);
      }


      /// <summary>
      /// Lists all 15 signatures of one mode; item data 0..14 is the root value KeyOfModeRoot
      /// takes.
      /// </summary>
      public static  void  FillRootNamesOfMode(ComboBox KeySigCombo, int mode)
      {
         UiCtrl.ListClear(KeySigCombo);

         for (int i = 0; i < MODE_COUNT * 2 + 1; i++)    // for root notes
            UiCtrl.CtrlAddItem(KeySigCombo, NameOfKey(mode * 15 - 7 + i, false), i);
      }



      /// <summary>
      /// Calls Harmonize1 without voice ranges, so CHORDHARM_LimitVoices has no effect.
      /// </summary>
      public static  Chord  Harmonize(int iNoteSoprano, Chord chordPrev,
      int  flags, int iKey)
      {
         return Harmonize1(iNoteSoprano, chordPrev, flags, iKey, null, null);
      }

      /// <summary>
      /// Returns one harmonization of iNoteSoprano per call, or a null chord when none remain. A
      /// rebuild stores HarmonizeOld's chord first, then up to 44 generated voicings (11 shapes
      /// times 4 voice rotations). Calls with CHORDHARM_FromCache on a valid cache continue where
      /// the last stopped, serving chords with 0 accidentals, then, with
      /// CHORDHARM_Allow1Accidental, 1, 2 and 3.
      /// </summary>
      public static  Chord  Harmonize1(int iNoteSoprano, Chord chordPrev,
      int flags, int iKey, int[] rgVoiceLowNote, int[] rgVoiceHighNote)
      {
         int   ii1, iDegree, iChord;
         int[]  rgNotes = new int[6];
         int[]  rgiNoteAdd = new int[6];
         Chord chord;
         bool fSearch = true;

         chord = new Chord();

         // Any of these conditions discards the cache; resetting the count reuses the arrays.
         if ((flags & CHORDHARM_FromCache) == 0 || m_cChordsCache <= 0 || m_cacheFilledBy != CACHE_Harmonize)
         {
            m_cChordsCache = 0;
            m_cacheFilledBy = CACHE_Harmonize;

            chord = HarmonizeOld(iNoteSoprano, chordPrev, flags, iKey);
            // A null first result ends the call: nothing is searched and a null chord is returned.
            if (chord.IsNull())
               fSearch = false;
            else
            {
               if (null != rgVoiceLowNote && (flags & CHORDHARM_LimitVoices) != 0)
                  chord.LimitVoices(rgVoiceLowNote, rgVoiceHighNote);
               AddChordToCache(chord);

               iKey = chord.KeyOfChord(); // keyature may have been altered to have
               // an accidental in one of the voices

               bool isInKey = IsNoteInKey(iNoteSoprano, iKey);

               // Widens the search to chords with accidentals for this call when the melody note
               // is outside the key; the widened flag is not stored, so later cached calls use
               // only the caller's flags.
               if (!isInKey)
                  flags |= CHORDHARM_Allow1Accidental;  // relax the restrictions


               int iHalfStep = 3;
               while (chordPrev.NoteOfChord(iHalfStep) < 0) {
                  iHalfStep--;
                  if (iHalfStep < 0) break;
               }

               int iPrevBass = chordPrev.NoteOfChord(0);

               int iOpenPos = flags & 1;
               // Shape by iChord: iChord % 4 of 0 uses degree 6, of 1 degree 1, of 2 and 3 degree
               // 4, except iChord 10 on degree 0; iChord 0..3 are triads and 4..10 add a seventh.
               // Example iChord 2: iSopRange 4, ifirst 4 + 3 = 7, offsets 0, 4, 7 plus a doubled
               // soprano.
               for (iChord = 0; iChord <= 10; iChord++)
               {
                  int  iSopRange = 3;
                  int  iNSoprano = 0;
                  if (iChord >= 4)
                     iNSoprano = 2;
                  int ii2 = iChord % 4;
                  if (ii2 < 2)
                  {
                     iDegree = 1;
                     if (ii2 == 0)
                     {
                        iDegree = 6;
                        if (iChord == 4)
                           iNSoprano = 3;
                     }
                     else
                     {
                        if (iChord == 9)
                           iNSoprano = 4;
                     }
                  }
                  else
                  {
                     iSopRange = 4;
                     iDegree = 4;
                     if (iChord < 4)
                     {
                        if (iChord == 3)
                           iNSoprano = 1;
                     }
                     else
                     {
                        if (iChord == 10)
                           iDegree = 0;
                     }
                  }

                  // configure diddly chord

                  int  ifirst = iSopRange + 3 + ((iChord&1) == 0 ? 0 : 1);
                  // Seventh voice is 3 above ifirst for iChord 4..7 and 4 above for 8..10; e.g.
                  // iChord 5 has iSopRange 3, ifirst 7 and seventh 10.
                  int  iseventh = 0; 
                  if (iChord >= 4)
                     iseventh = ifirst + 3;
                  if (iChord >= 8)
                     iseventh = ifirst + 4;

                  rgiNoteAdd[3] = -1;
                  if (iseventh > 0)
                     rgiNoteAdd[3] = iseventh + iNoteSoprano;

                  rgiNoteAdd[2] = ifirst + iNoteSoprano;
                  rgiNoteAdd[1] = iSopRange + iNoteSoprano;
                  rgiNoteAdd[0] = iNoteSoprano;
                  // Triads double the soprano in the fourth slot.
                  if (iChord < 4)
                     rgiNoteAdd[3] = iNoteSoprano;

                  for (int voice = 0; voice <= 3; voice++)
                  {
                     for (ii1 = 0; ii1 <= 3; ii1++)
                        rgNotes[ii1] = rgiNoteAdd[ii1];

                     // Each drop happens only above note 24 and only after the previous drop, so 0
                     // to 3 of the first slots fall an octave.
                     if (iOpenPos != 0 && g.Rnd.NextDouble() > 0.25)	 // random 75% open position
                     {
                        if (rgNotes[0] > 24) // limit this to bass clef.
                        {
                           rgNotes[0] -= 12;
                           if (g.Rnd.NextDouble() > 0.25)
                           {
                              if (rgNotes[1] > 24)
                              {
                                 rgNotes[1] -= 12;
                                 if (g.Rnd.NextDouble() > 0.25)
                                 {
                                    if (rgNotes[2] > 24)
                                       rgNotes[2] -= 12;
                                 }
                              }
                           }
                        }
                     }

                     // Shifting every note by -iInterval puts slot `voice` on the soprano pitch,
                     // so the four rotations try the melody as each chord member.
                     int iInterval = rgNotes[voice] - iNoteSoprano;

                     // Root pitch after the shift: slot 0 minus the degree's major-scale offset;
                     // its octave, iBass / 12, goes to the Chord constructor.
                     int iBass = rgNotes[0] - iInterval - NoteOfDegree(iDegree, 0);

                     chord = new Chord(iNSoprano, iDegree, iKey, iBass / 12, 0, 0);

                     // The chord is refilled with the shifted notes; a rejected note drops this
                     // candidate.
                     chord.RemoveAllNotes();
                     bool fChordOk = true;
                     int  cNotes = 0;
                     do
                     {
                        if (!chord.AddNote(rgNotes[cNotes] - iInterval, true))
                        {
                           fChordOk = false;
                           break;
                        }

                        cNotes = cNotes + 1;
                     } while (cNotes <= 3);

                     if (!fChordOk)
                        continue;

                     if (null != rgVoiceLowNote && (flags & CHORDHARM_LimitVoices) != 0)
                        chord.LimitVoices(rgVoiceLowNote, rgVoiceHighNote);

                     AddChordToCache(chord);
                  }
               }

               // Restart the search at the first entry and the zero-accidental level.
               m_cVoicesAccidentalKeySearch = 0;
               m_iChordHarmNext = 0;
            }
         }  // if we had to fill the cache.  (else cache was already valid)

         // Up to four passes over the cache, one per accidental count 0..3, each scanning from
         // m_iChordHarmNext to the end.
         while (fSearch && m_cVoicesAccidentalKeySearch < 4)
         {
   
            int  searchFor;
            if ((flags & CHORDHARM_Allow1Accidental) != 0) 
               searchFor = m_cVoicesAccidentalKeySearch;
            else
            { 
               // Without the flag only the zero-accidental pass runs.
               if (m_cVoicesAccidentalKeySearch > 0)
                  break;
               searchFor = 0;
            }

            if (m_iChordHarmNext < m_cChordsCache)
            {
               do
               {
                  if (m_rgChordAccidentals[m_iChordHarmNext] == searchFor)
                  {
                     Chord chordFound = m_rgChordCache[m_iChordHarmNext];
                     // Advances past the returned chord so the next call continues after it.
                     m_iChordHarmNext = m_iChordHarmNext + 1;
                     return chordFound;
                  }
                  m_iChordHarmNext = m_iChordHarmNext + 1;

               } while (m_iChordHarmNext < m_cChordsCache);
            }

            // Pass exhausted: start over at the next accidental count.
            m_iChordHarmNext = 0;
            m_cVoicesAccidentalKeySearch = m_cVoicesAccidentalKeySearch + 1;
         }

         // Nothing left: reset the level so a later call begins again at count 0.
         m_cVoicesAccidentalKeySearch = 0;
         Chord chordNull = new Chord();

         chordNull.NullChord();
         return chordNull;
      }


      /// <summary>
      /// Tests the major-scale offsets 0, 2, 4, 5, 7, 9, 11 above the keynote whatever the mode;
      /// e.g. note 66 in key 0 gives 6 and returns false.
      /// </summary>
      public static  bool IsNoteInKey(int iNote, int iKey)
      {
         int note = (iNote - KeynoteOfKey(iKey)) % 12;

         return (note == 0 || note == 2 || note == 4 || 
                 note == 5 || note == 7 || note == 9 || note == 11);
      }


      // For an iNote in C Major, what amount of key is needed at
      // this iDegree
      public static  int  AccidentalOfDegreeKey(int iDegree, int iKey)
      {
         // iChordType holds the signature count -7..7. For sharp keys the result is
         // ACCIDENTAL_Sharp when (iDegree < 3 ? 0 : -7) + 2 * iDegree + count exceeds 5; for flat
         // keys ACCIDENTAL_Flat when it is below -1; otherwise 0. Examples: one sharp, degree 6:
         // -7 + 12 + 1 = 6 → 1; degree 0: 1 → 0; one flat, degree 3: -7 + 6 - 1 = -2 → 2.
         int iKeyBefore = iKey;
         if (iKey < -7 || iKey > 97)
            iKeyBefore = 0;
         iKeyBefore = iKeyBefore + 7;
         int iChordType = iKeyBefore - (iKeyBefore / 15) * 15 - 7;

         int ii2;
         if (iChordType >= 0)
         {
            int ii1 = iDegree < 3 ? 0 : -7;
            ii2 = ii1 + (iDegree * 2 + iChordType);
            if (ii2 > 5)
               return 1;
         }
         else
         {
            int ii1 = iDegree < 3 ? 0 : -7;
            ii2 = ii1 + (iDegree * 2 + iChordType);
            if (ii2 < -1)
               return 2;
         }

         return 0;
      }

      // On our grand staff from 90 down to 30.  This guy converts to MIDI notes.
      public static  int  NoteOfIStaff(int iStaff, int iKey)
      {
         if (iKey < -7 || iKey > 97)
         {
            ErrMgr.DebugAssertFalseUlc(1509);
            iKey = 0;
         }

         // Reverses IStaffOfNote for a staff step in iKey: octave from step / 7, then the step
         // within the octave relative to the keynote. Example, key 0 and step 35: octave 5,
         // keynote 0, relative step 0, result 60.
         short  iStaffRel = 0;
         var iOctaveK = iStaff / 7;

         var iOctave = iOctaveK;
         // Find the staff, first find the degree

         int iKeyBefore = iKey;
         if (iKey < -7 || iKey > 97)
            iKeyBefore = 0;
         iKeyBefore = iKeyBefore + 7;
         var mode = iKeyBefore / 15;
         int iKeyNorm = iKeyBefore - mode * 15;

         int iKeynote = m_rgiNoteFlatNaturalSharp[m_rgiNoteFlatNaturalSharpOfMode[mode] + iKeyNorm];

         // Step within the octave minus the mode table's staff degree at the keynote's pitch
         // class.
         iStaffRel = (short)(iStaff - iOctaveK * 7 - m_rgStaffOfNoteMode[mode * 12 + iKeynote]);

         // For the key values listed here the relative step moves down or up one before wrapping.
         if (iKey <= -4 || iKey == 38 || (iKey >= 68 && iKey <= 73) || (iKey >= 83 && iKey <= 85))
            iStaffRel = (short)(iStaffRel - 1);
         else if ((iKey >= 18 && iKey <= 22) || iKey == 29 || (iKey >= 31 && iKey <= 37) ||
                  (iKey >= 51 && iKey <= 52) || (iKey >= 62 && iKey <= 67))
            iStaffRel = (short)(iStaffRel + 1);

         // A negative step borrows an octave, e.g. -1 becomes 6 in the octave below.
         if (iStaffRel < 0)
         {
            iStaffRel = (short)(iStaffRel + 7);
            iOctave = iOctave - 1;
         }

         // NoteOfDegree accepts up to 13, covering a step of 7 after the +1 adjustment.
         return iOctave * 12 + (iKeynote + NoteOfDegree(iStaffRel, iKey));
      }

      public unsafe static  string  NameOfNote(int iNote, int iKey, short *accidental)
      {
         // Names with NAMEFLAG_English only.
         return NameOfNote1(iNote, iKey, accidental, NAMEFLAG_English);
      }

      public static  string   NameOfKey(int iKey)
      {
         return NameOfKey(iKey, true);
      }

      /// <summary>
      /// Decoration id groups: ids here carry only the four-byte header, IsDecorXY ids add an
      /// offset, and every other id, including those outside all three lists, uses the long form
      /// with offset, size, tick width and rotation.
      /// </summary>
      public static bool IsDecorNoParms(int iDecor)
      {
         return iDecor == 0 || iDecor == 1 || iDecor == 19 || iDecor == 21 || iDecor == 31;
      }

      public static bool IsDecorXY(int iDecor)
      {
         return (iDecor == 5) ||
                (iDecor >= 6 && iDecor <= 11) ||
                (iDecor >= 12 && iDecor <= 16) ||
                (iDecor == 20) ||
                (iDecor >= 22 && iDecor <= 28) ||
                (iDecor >= 32 && iDecor <= 38);
      }

      public static bool IsDecorVariableWidthHeight(int iDecor)
      {
         return (iDecor >= 2 && iDecor <= 4) ||
                iDecor == 17 || iDecor == 18 ||
                iDecor == 29 || iDecor == 30;
      }

      /// <summary>
      /// Builds the decoration bytes: header 0x05, 0x0F, 26, iDecor, then 7-bit fields. Offsets and
      /// width are biased by 0x2000 so -8192..8191 become 14-bit values split into high (&gt;&gt;
      /// 7) and low (&amp; 0x7F) bytes; e.g. xvOffset -10 → 8182 → bytes 63 and 118.
      /// </summary>
      public static byte[] EncodeStaffDecorParm(int iDecor, int xvOffset, int yvOffset, int xvWidth, int yvHeight,
                                                   int ticksWidth, int degreesRotate)
      {
         byte[] result;
         int     ii2;
         if (IsDecorNoParms(iDecor))
         {
            result = new byte[4];
         }
         else
         {
            xvOffset = xvOffset + 0x2000;
            yvOffset = yvOffset + 0x2000;

            if (IsDecorXY(iDecor))
            {
               result = new byte[8];

               // XY form: y high, y low, x high, x low in bytes 4 to 7.
               result[4] = (byte)(yvOffset >> 7);
               result[5] = (byte)(yvOffset & 0x7F);
               result[6] = (byte)(xvOffset >> 7);
               result[7] = (byte)(xvOffset & 0x7F);
            }
            else
            {

               // Long form: byte 4 y low, 5 height as one byte, 6–7 x, 8–9 width, 10 y high, 11–12
               // low 14 bits of ticksWidth, 13–14 the remaining bits, 15 rotation; length is 13,
               // 15 or 16 depending on which trailing fields are needed.
               xvWidth = xvWidth + 0x2000;

               int ii1 = ticksWidth & 0x3FFF;
               ii2 = ticksWidth >> 14;

               // Rotation forces 16 bytes even when ticks fit in 14 bits; it is clamped to ±89 and
               // stored halved around 0x40, so decoding gives an even angle: 45 → 22 + 64 = 86 →
               // 86 * 2 - 128 = 44.
               if (degreesRotate != 0)
               {
                  result = new byte[16];
                  if (degreesRotate < -89)
                     degreesRotate = -89;
                  else if (degreesRotate > 89)
                     degreesRotate = 89;
                  result[15] = (byte)(degreesRotate / 2 + 0x40);
               }
               else if (ii2 != 0)
               {
                  result = new byte[15];
               }
               else
               {
                  result = new byte[13];
               };

               result[4] = (byte)(yvOffset & 0x7F);
               result[5] = (byte)yvHeight;
               result[6] = (byte)(xvOffset >> 7);
               result[7] = (byte)(xvOffset & 0x7F);
               result[8] = (byte)(xvWidth >> 7);
               result[9] = (byte)(xvWidth & 0x7F);
               result[10] = (byte)(yvOffset >> 7);
               if (result.Length > 13)
               {
                  result[13] = (byte)(ii2 >> 7);
                  result[14] = (byte)(ii2 & 0x7F);
               }
               result[11] = (byte)(ii1 >> 7);
               result[12] = (byte)(ii1 & 0x7F);
            }
         }

         result[0] = 0x05;
         result[1] = 0x0F;
         result[2] = 26;
         result[3] = (byte)iDecor;

         return result;
      }

      /// <summary>
      /// Reverses EncodeStaffDecorParm, zeroing each output first and filling only fields the
      /// string is long enough for; XY decorations get fixed sizes by id instead of stored ones.
      /// </summary>
      public unsafe static   void DecodeStaffDecorParm(MidiEvent ev, int* iDecor, int* xvOffset, int* yvOffset,
                                                   int* xvWidth, int* yvHeight,
                                                   int* ticksWidth, int* degreesRotate)
      {
         byte[] pS2 = StrUtl.RgbOfStr(TrkUtil.EvStringParm(ev));
         int cby = pS2.Length;
         int iGraph;

         int ticks;

         ev.GetTicks(out ticks);

         *xvOffset = 0; *xvWidth = 0; *yvOffset = 0; *yvHeight = 0; *ticksWidth = 0; *degreesRotate = 0; *iDecor = 0;

         if (cby >= 4)
         {
            *iDecor = pS2[3];
            if (IsDecorXY(*iDecor))
            {
               // (pS2[6] - 64) * 128 equals pS2[6] * 128 - 8192, the same bias removal as for y;
               // the width and height set after it are defaults that the id checks below override.
               if (cby >= 8)
               {
                  *yvOffset = pS2[4] * 128 + pS2[5];
                  *xvOffset = (pS2[6] - 64) * 128 +
                             pS2[7];  // can be off of staff
                  *yvOffset = *yvOffset - 8192;

                  *xvWidth = 22;
                  *yvHeight = 15;
                  switch (*iDecor)
                  {
                     case 7:
                     case 10:
                     case 12:
                     case 13:
                     case 16:
                        *xvWidth = 14;
                        break;
                  }

                  if (*iDecor == 32)
                  {
                     *xvWidth = 13;
                     *yvHeight = 21;
                  }
                  if (*iDecor == 33)
                  {
                     *xvWidth = 15;
                     *yvHeight = 17;
                  }
                  switch (*iDecor)
                  {
                     case 14:
                     case 15:
                        *xvWidth = 26;
                        *yvHeight = 12;
                        break;
                  }
                  if (*iDecor == 5)
                  {
                     *xvWidth = 12;
                     *yvHeight = 6;
                  }
               }
            }
            else if (IsDecorVariableWidthHeight(*iDecor) && cby >= 11)
            {
               *xvOffset = pS2[6] * 128 + pS2[7];
               *yvOffset = pS2[10] * 128 + pS2[4];
               *yvHeight = pS2[5];
               *xvWidth = pS2[8] * 128 + pS2[9];
               *xvOffset = *xvOffset - 8192;
               *yvOffset = *yvOffset - 8192;
               *xvWidth = *xvWidth - 8192;
               // Tick width needs header byte 2 to be 26 and at least 13 bytes; bytes 13–14 add
               // multiples of 16384, and rotation is read only from a 16th byte.
               if (pS2[2] == 26 && cby >= 13)
               {
                  iGraph = pS2[12] + pS2[11] * 128;
                  *ticksWidth = iGraph;
                  if (cby >= 15)
                  {
                     *ticksWidth = (pS2[13] * 128 + pS2[14]) * 16384 + iGraph;
                     if (cby >= 16)
                        *degreesRotate = pS2[15] * 2 - 128;
                  }
               }
            }
         }
      }

      /// <summary>
      /// These overloads pass 0 and 128 as the last two arguments, and 0 for any missing key or
      /// flags.
      /// </summary>
      public static void FillNoteNames(ComboBox cb, int iKey, int flags)
      {
         FillNoteNames(cb, iKey, flags, 0, 128);
      }

      public static void FillNoteNames(ComboBox cb, int iKey)
      {
         FillNoteNames(cb, iKey, 0, 0, 128);
      }


      public static void FillNoteNames(ComboBox cb)
      {
         FillNoteNames(cb, 0, 0, 0, 128);
      }

         /// <summary>
         /// Item data 2..6 pairs with each label; the selection comes from the stored minimum note
         /// length in Quantize.
         /// </summary>
         public static  void  FillMinNoteCombo(ComboBox cb)
         {
               cb.Items.Clear();
               UiCtrl.CtrlAddItem(cb, "quarter notes", 2);
               UiCtrl.CtrlAddItem(cb, "8th notes", 3);
               UiCtrl.CtrlAddItem(cb, "16th notes", 4);
               UiCtrl.CtrlAddItem(cb, "32nd notes", 5);
               UiCtrl.CtrlAddItem(cb, "64th notes", 6);
               UiCtrl.SetListIndexOfItemData(cb, Quantize.GetRegNlenMinNote());
         }

         /// <summary>
         /// Clears entries 0 through 0x4A, 75 in all; the array needs at least that many.
         /// </summary>
         public static  void  AccidentalReset(sbyte[] rgStaffMeasureState)
         {
               for (int i = 0; i <= 0x4A; i++)
                  rgStaffMeasureState[i] = 0;
         }

      /// <summary>
      /// Adds or removes chord labels in the tick range; ticksSelEnd -1 means the whole track from
      /// tick 0. Notes are grouped by equal start tick (ADDCHORD_NotesAtSameTimeAndDur) or by
      /// measure, and each closed group goes to FindChords with its notes, durations, count, group
      /// tick or measure, and icNotesParallel.
      /// </summary>
      public static  void   AddChordLabelsSel(ITrack trk, int ticksSelStart, int ticksSelEnd)
      {
         int flags;
         int ticks;
         int q;
         int p1 = 0, tickMit2 = 0, num = 0, measCur = 0, bar = 0;
         bool fTimeSig = false;
         MidiEvent evT = null;

         int[]  rgiNote = new int[4 * 32];
         int[]  rgNoteDuration = new int[4 * 32];

         int icNotes = 0;
         int icNotesParallel;
         int scorePrev = 0;
         bool fParallel, chordLabelsNotInDialog;

         if (ticksSelEnd == -1)
            ticksSelStart = 0;

         // Defaults for the two options come from registry bits 164 and 222.
         chordLabelsNotInDialog = RegUtilAs.TestRegBit(164);
         fParallel = RegUtilAs.TestRegBit(222);
         // A script supplies the option and both booleans in that order, skipping the dialog.
         if (Script.IsActive())
         {
            m_iOptionAddChordLabels = Script.GetNextIntArg();
            chordLabelsNotInDialog = Script.GetNextBoolArg();
            fParallel = Script.GetNextBoolArg();
         }
         else
         {
            DlgAddChordLabelsOptions dlg = new DlgAddChordLabelsOptions();


            m_iOptionAddChordLabels = RegUtilAs.GetRegSettingLong(SZ_ChordL, 0);
            // Cancelling leaves the track and settings unchanged.
            if (!dlg.ShowDlg(ref m_iOptionAddChordLabels, ref chordLabelsNotInDialog, ref fParallel))
               return;
         }

         // Removal deletes each type 22 event by refetching the first after every delete until
         // none remain, then returns without saving settings.
         if (m_iOptionAddChordLabels == ADDCHORD_Remove)
         {
            MidiEvent evFirstLabel;
            evFirstLabel = TrkUtil.FirstSeqSpecificEvent1(trk, 22);
            if (null != evFirstLabel)
            {
               do
               {
                  TrkUtil.EventDelete(evFirstLabel);
                  evFirstLabel = TrkUtil.FirstSeqSpecificEvent1(trk, 22);
               }
               while (null != evFirstLabel);
            }
            TrkStaff.InvalidateIfVisible();
            return;
         }

         // Settings are saved only on the labelling path.
         RegUtilAs.SetRegSettingLong(SZ_ChordL, m_iOptionAddChordLabels);
         RegUtilAs.SetRegBitTo(164, chordLabelsNotInDialog);
         RegUtilAs.SetRegBitTo(222, fParallel);

         PageMgr.HourGlass(true);
         g.Core.UpdateProgress(0);

         int percentCur;
         int percentPrev = 0;
         int cbTrk = trk.ByteCount;

         evT = TrkUtil.TrackFirstEventOf1(trk, 0x9000);

         icNotesParallel = 0;
         // 0 when the option is off, 1 when on, 3 when parallel is also set.
         if (chordLabelsNotInDialog)
         {
            icNotesParallel = 1;
            if (fParallel)
               icNotesParallel = 3;
         }

         if (null != evT)
         {
            // Stops at the end event kind 0xFFFF; progress is byte offset over track size, pushed
            // in steps of at least 5 percent.
            while (evT.GetKind(out flags) != 0xFFFF)
            {
               percentCur = evT.TrackOffset * 100 / cbTrk;
               if (percentCur > 100)
                  percentCur = 100;
               if (percentCur - percentPrev >= 5)
               {
                  g.Core.UpdateProgress(percentCur);
                  percentPrev = percentCur;
               }

               q = evT.GetTicks(out flags);

               // Events past ticksSelEnd end the scan.
               if (ticksSelEnd != -1 && q > ticksSelEnd)
                  break;

               int v1 = evT.GetP1(out flags);

               if (v1 >= 0)
               {
                  ticks = q;
                  if (ticks >= ticksSelStart)
                  {
                     int durNote = TrkUtil.NoteDuration(evT);
                     if (m_iOptionAddChordLabels == ADDCHORD_NotesAtSameTimeAndDur)
                     {
                        // A new start tick closes the previous group, so the first note calls
                        // FindChords with icNotes 0 unless it starts at tick 0.
                        if (ticks != scorePrev)
                        {
                           // evT is passed by reference, so the loop continues from whatever event
                           // FindChords leaves in it.
                           FindChords(trk, rgiNote, rgNoteDuration, icNotes, scorePrev, icNotesParallel, ref evT);
                           scorePrev = ticks;
                           icNotes = 0;
                        }
                     }
                     else     // notes in the same measure
                     {
                        // TrackTimeSig1 sets measCur for this tick; a change of measure closes the
                        // group.
                        TrkUtil.TrackTimeSig1(trk, ticks, ref p1, ref tickMit2,
                                             ref num, ref measCur, ref bar, ref fTimeSig);
                        if (scorePrev != measCur)
                        {
                           FindChords(trk, rgiNote, rgNoteDuration, icNotes, scorePrev, icNotesParallel, ref evT);
                           scorePrev = measCur;
                           icNotes = 0;
                        }
                     }
                     // At most 128 notes per group; further notes are dropped. Durations are
                     // recorded only in same-time mode; in measure mode they stay 0.
                     if (icNotes < 4 * 32)
                     {
                        rgiNote[icNotes] = v1;
                        if (m_iOptionAddChordLabels == ADDCHORD_NotesAtSameTimeAndDur)
                           rgNoteDuration[icNotes] = durNote;
                        icNotes = icNotes + 1;
                     }
                  }
               }
               TrkUtil.EvAdvanceToNext(ref evT, 0x9000);

               if (null == evT)
                  break;
            }
         }

         // Flushes the last group.
         FindChords(trk, rgiNote, rgNoteDuration, icNotes, scorePrev, icNotesParallel, ref evT);

         g.Core.UpdateProgress(-1);
         PageMgr.HourGlass(false);
      }


      public static void AddChordLabelsSel(int iTrack, int ticksSelStart, int ticksSelEnd)
      {
         // Track numbers are 1-based; other values do nothing.
         if (iTrack >= 1 && iTrack<= g.Tracks.Count())
         {
            ITrack trk = (ITrack)g.Tracks[iTrack];                        
            AddChordLabelsSel(trk, ticksSelStart, ticksSelEnd);
         }
      }

      /// <summary>
      /// Finds the first type 22 event at or after ticks; returns true with ev set only when it is
      /// exactly at ticks, otherwise ev is null.
      /// </summary>
      public static  bool FindChordLabel(ITrack trk, int ticks, ref MidiEvent ev)
      {
         ev = null;
         TrkUtil.NextSeqSpecificEvent1(trk, ref ev, 22);

         if (null != ev)
         {
            do
            {
               int p;
               if (ev.GetTicks(out p) >= ticks)
               {
                  break;
               }
               TrkUtil.NextSeqSpecificEvent1(trk, ref ev, 22);

            } while (null != ev);
         }

         if (null == ev)
            return false;

         int ticksT;
         if (ev.GetTicks(out ticksT) > ticks)
         {
            ev = null;
            return false;
         }
         else
            return true;
      }


      /// <summary>
      /// Kinds 0..8 have their own names; any other value, negatives included, is "9th". The
      /// numbering matches the cases in CiOfKindDegree.
      /// </summary>
      public static  string   ChordKindName(int iKind)
      {
         if (iKind == 0)
            return "Triad";
         if (iKind == 1)
            return "Augmented";
         if (iKind == 2)
            return "7th";
         if (iKind == 3)
            return "Diminished 7th";
         if (iKind == 4)
            return "minor Major 7th";
         if (iKind == 5)
            return "Augmented 5th & 7th";
         if (iKind == 6)
            return "Augmented 7th";
         if (iKind == 7)
            return "6th";
         if (iKind == 8)
            return "6/9";

         return "9th";
      }

      /// <summary>
      /// irgChord must be 0..CI_MAX.
      /// </summary>
      public static string IrgChordName(int irgChord)
      {
         return m_rgChordIntervals[irgChord].strNameShort;
      }

      public static string IrgChordNameLong(int irgChord)
      {
         return m_rgChordIntervals[irgChord].strNameLong;
      }

      /// <summary>
      /// Picks the m_rgChordIntervals row for a chord kind and scale degree 0..6, choosing the
      /// major or minor quality by degree; e.g. kind 2 on degree 4 → CI_7_V (4, 7, 10), on degree 1
      /// → CI_m7. Unknown kinds give the major triad.
      /// </summary>
      public static  int CiOfKindDegree(int iChordKind, int iDegree)
      {
            switch (iChordKind)
            {
               default:
                  return CI_Mt;

               case 0:   // triad
                  switch (iDegree)
                  {
                     case 0:
                     case 3:
                     case 4:
                        return CI_Mt;

                     case 6:
                        return CI_dt;

                     default:
                        return CI_mt;
                  }

               case 1:   // augmented
                  return CI_at;

               case 2:   // 7th
                  switch (iDegree)
                  {
                     case 4:
                        return CI_7_V;

                     case 0:
                     case 3:
                        return CI_7_IV;

                     case 6:
                        return CI_hd7;

                     default:
                        return CI_m7;
                  }


               case 3:   // diminished 7th
                  return CI_d7;

               case 4:   // minor Major 7th
                  return CI_mM7;

               case 5:   // augmented 5th & 7th
                  return CI_Aug57;

               case 6:   // augmented 7th
                  return CI_Aug7;

               case 7:   // 6th
                  switch (iDegree)
                  {
                     case 0:
                     case 3:
                     case 4:
                        return CI_6_V;

                     default:
                        return CI_m6;
                  }

               case 8:   // 6/9
                  switch (iDegree)
                  {
                     case 0:
                     case 3:
                     case 4:
                        return CI_69_V;

                     default:
                        return CI_m6a9;
                  }

               case 9:   // 9th
                  switch (iDegree)
                  {
                     case 4:
                        return CI_9_V;

                     case 0:
                     case 3:
                        return CI_M9;

                     default:
                        return CI_m9;
                  }
            }
      }

      /// <summary>
      /// Half steps above the root for voices 0..4: 0 for voice 0, the row's intervals for 1..3,
      /// and 14 for voice 4 of a ninth row; other voices give 0. Example: kind 9, degree 0 (CI_M9):
      /// voice 3 → 11, voice 4 → 14; a triad's voice 3 → 0.
      /// </summary>
      public static  int ChordVoiceInterval(int iChordKind, int iDegree, int iVoice)
      {
         int ci = CiOfKindDegree(iChordKind, iDegree);

         if (ci <= CI_HighestWith5Notes && iVoice == 4)
            return 14;

         if (iVoice == 1)
            return m_rgChordIntervals[ci].i1;

         if (iVoice == 2)
            return m_rgChordIntervals[ci].i2;

         if (iVoice == 3)
            return m_rgChordIntervals[ci].i3;

         return 0;
      }

      /// <summary>
      /// Appends the chord with its count of voices 0..3 outside its key. The first call finds 0
      /// &gt;= -1, sets the bound to 9 and Array.Resize creates 10-slot arrays from null.
      /// </summary>
      private static void AddChordToCache(Chord chord)
      {
         // Count accidentals for search-later purposes.

         int accidentalCount = 0;
         int iNote;
         int iKey = chord.KeyOfChord();
         for (int i = 0; i <= 3; i++)
         {
            iNote = chord.NoteOfChord(i);

            if (iNote >= 0 && !IsNoteInKey(iNote, iKey))
               accidentalCount = accidentalCount + 1;
         }

         if (m_cChordsCache >= m_ubChordsCache)
         {
            m_ubChordsCache += 10;
            System.Array.Resize(ref m_rgChordCache, m_ubChordsCache + 1);
            System.Array.Resize(ref m_rgChordAccidentals, m_ubChordsCache + 1);
         }

         m_rgChordCache[m_cChordsCache] = chord;
         m_rgChordAccidentals[m_cChordsCache] = (sbyte)accidentalCount;

         m_cChordsCache = m_cChordsCache + 1;
      }

      /// <summary>
      /// Repeats four passes over a four-voice array kept ascending from index 0 until one full
      /// round changes nothing: lower voice 2 by octaves below voice 3, drop duplicates and swap
      /// crossed voices, raise any voice more than 12 below the next, and move a voice that sits
      /// exactly an octave below the next.
      /// </summary>
      private static void AdjustChord(Chord chord, int[] rgiNoteOfVoiceCur)
      {
         int ii1, iVoice, iNote;
         bool meaningOfLife;

         do
         {
            meaningOfLife = false;

            // top check
            int iTopNote = rgiNoteOfVoiceCur[3 - 1];

            // Voice 3 at or below voice 2: lower voice 2 an octave at a time while it is at least
            // 12, until it falls below voice 3.
            if (rgiNoteOfVoiceCur[4 - 1] <= iTopNote)
            {
               while (iTopNote >= 12)
               {
                  rgiNoteOfVoiceCur[3 - 1] = iTopNote - 12;
                  meaningOfLife = true;

                  iTopNote = rgiNoteOfVoiceCur[3 - 1];
                  if (rgiNoteOfVoiceCur[4 - 1] > iTopNote)
                     break;
               }
            }

            for (int i = 1; i >= 0; i--)
            {
               iNote = rgiNoteOfVoiceCur[i];
               int iNoteHigher = rgiNoteOfVoiceCur[i + 1];
               // Pairs (1,2) then (0,1); equal notes drop the lower, crossed notes swap.
               if (iNoteHigher == iNote)
               {
                  // just move the same note down an octave
                  rgiNoteOfVoiceCur[i] = iNote - 12;
                  meaningOfLife = true;
               }
               else if (iNoteHigher < iNote)
               {
                  // voice inversion
                  int temp1 = iNoteHigher;
                  rgiNoteOfVoiceCur[i + 1] = iNote;
                  rgiNoteOfVoiceCur[i] = temp1;
                  meaningOfLife = true;
               }

            }

            // Raise the lower of each adjacent pair until the gap is at most 12.
            for (int i = 0; i <= 2; i++)
            {
               int iNoteLow = rgiNoteOfVoiceCur[i];
               if (rgiNoteOfVoiceCur[i + 1] - iNoteLow > 12)
               {
                  meaningOfLife = true;
                  do
                  {
                     rgiNoteOfVoiceCur[i] = iNoteLow + 12;
                     iNoteLow = rgiNoteOfVoiceCur[i];
                  } while (rgiNoteOfVoiceCur[i + 1] - iNoteLow > 12);
               }
            }

            // One octave max or a fifth min.between consecutive notes
            for (int i = 1; i <= 2; i++)
            {
               iNote = rgiNoteOfVoiceCur[i];
               int iNoteHigher = rgiNoteOfVoiceCur[i + 1];

               // Exact octave gap: look through the chord's notes (NoteOfChordKind 0..5, stopping
               // at a negative) for voice i's pitch class.
               if (iNoteHigher - iNote == 12)
               {
                  // iNote = note we're moving

                  ii1 = iNote;
                  // Remainder with the sign of the note, 0..11 for non-negative notes.
                  ii1 = ii1 / -12 * 12 + ii1; // note % Octave
                  bool foundIt = false;
                  for (iVoice = 0; iVoice <= 5; iVoice++) // any voice with same note is cool
                  {
                     int iNoteAnother = chord.NoteOfChordKind(iVoice);
                     if (iNoteAnother < 0)
                        break;

                     if (iNoteAnother - iNoteAnother / 12 * 12 == ii1)
                     {
                        foundIt = true;
                        break;
                     }
                  }

                  // Not found, or found at index 0: the expected and old notes differ by the row's
                  // i2 interval, so voice i moves up by i2, e.g. 7 for a major triad.
                  if (!foundIt || iVoice == 0)
                  {
                     int iKind, iKey, iDegree, iKN, iNoteExpected;
                     // make sure that that voice is used to represent the
                     // bass note of the chord anyway as a little courtesy

                     iKind = chord.KindOfChord();
                     iKey = chord.KeyOfChord();
                     iDegree = chord.DegreeOfChord();
                     int ci = CiOfKindDegree(iKind, iDegree);
                     int iInterval = m_rgChordIntervals[ci].i2; // note interval

                     iKN = KeynoteOfKey(iKey);
                     iNoteExpected = NoteOfDegree(chord.DegreeOfChord(), iKey) + iKN + iInterval;

                     int iKey0 = chord.KeyOfChord();
                     int ciT = CiOfKindDegree(chord.KindOfChord(), chord.DegreeOfChord());
                     int iKeyN = KeynoteOfKey(iKey0);
                     int iNoteOld = NoteOfDegree(chord.DegreeOfChord(), iKey0) + iKeyN;

                     rgiNoteOfVoiceCur[i]
                        = rgiNoteOfVoiceCur[i] + iNoteExpected - iNoteOld;

                  }
                  else
                  {
                     // Ok found the bass note of the chord
                     // make it the octave above

                     int iKey = chord.KeyOfChord();
                     int ciT = CiOfKindDegree(chord.KindOfChord(), chord.DegreeOfChord());
                     int iKeyN = KeynoteOfKey(iKey);
                     int iNoteExpected = NoteOfDegree(chord.DegreeOfChord(), iKey) + iKeyN;

                     // Otherwise voice i shifts by the root's note minus the matched note, plus
                     // 12.
                     rgiNoteOfVoiceCur[i] = rgiNoteOfVoiceCur[i] + (iNoteExpected - chord.NoteOfChordKind(iVoice)) + 12;
                  }
                  meaningOfLife = true;
               }
            }
         } while (meaningOfLife);
      }

      /// <summary>
      /// True when some other note with the same duration as the root lies cHalfSteps above the
      /// root's pitch class, allowing up to two octaves; 0 is always true. Example: root 60, note
      /// 62: 2, and 2 + 12 = 14 matches an added ninth; root 67, note 60: -7 + 12 = 5.
      /// </summary>
      private static bool FindInterval(int[] rgNote, int[] rgNoteDuration, int cNotes, int irgRootNote, int cHalfSteps)
      {
         if (cHalfSteps == 0)
            return true;

         int irgNote, interval;
         int iNote = rgNote[irgRootNote] % 12;
         for (irgNote = 0; irgNote < cNotes; ++irgNote)
         {
            if (irgRootNote != irgNote && rgNoteDuration[irgRootNote] == rgNoteDuration[irgNote])
            {
               interval = rgNote[irgNote] % 12 - iNote;
               if (interval == cHalfSteps || interval + 12 == cHalfSteps ||
                  interval + 24 == cHalfSteps)
                  return true;
            }
         }
         return false;
      }

      /// <summary>
      /// Sets the label at ticksInsert to strLabel: equal text is left alone, different text
      /// replaces the old label, and an empty string only deletes it. The caller's iterator
      /// evPreserve has its index and state bit 0 saved, the index is shifted by one for each
      /// deletion or insertion, and the event at that index is looked up again into evPreserve.
      /// </summary>
      private static void InsertChordSymbol(ITrack trk, int ticksInsert, string strLabel,
                                            ref MidiEvent evPreserve)
      {
         int evStatePres = 0, indexPres;
         int ticksT;
         string strLabelT;

         MidiEvent evT = null;
         indexPres = -1;
         evT = evPreserve;
         if (null != evT)
         {
            if (evT.GetKind(out ticksT) != 0xFFFF)
            {
               indexPres = evPreserve.GetIndex(out ticksT);
               evStatePres = evPreserve.State & 1;
            }
         }


         if (FindChordLabel(trk, ticksInsert, ref evT))
         {
            strLabelT = evT.GetStringParam(out ticksT);
            strLabelT = strLabelT.Substring(3); // strip off time stamp

            // Unchanged label: return early, leaving evPreserve as it was.
            if (strLabel == strLabelT)
               return;

            TrkUtil.EventDelete(evT);
            indexPres--;
         }

         if (!string.IsNullOrEmpty(strLabel))
         {

            TrkUtil.InsertChordLabel(trk, ticksInsert, strLabel);
            indexPres++;
         }

         // evPreserve stays null unless the adjusted index is non-negative.
         evPreserve = null;

         if (indexPres >= 0)
         {
            ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(trk, indexPres, evStatePres, ref evPreserve));
         }
      }

     

      /// <summary>
      /// Places iNote's pitch class in each octave from just above iNoteFloor up to iNoteCeiling
      /// and scores each by its smaller distance to floor or ceiling (a side is ignored when it is
      /// -1 or 128). A placement replaces *iNoteBest and is returned only when its score is
      /// strictly below the current best's, which starts at 128 when *iNoteBest is -1; otherwise -1
      /// is returned. Example: 64, floor 48, ceiling 72: 52 scores 4, 64 scores 8, result 52.
      /// </summary>
      private static unsafe int OctaveTransposeBetween(int iNote, int iNoteFloor, int iNoteCeiling, int* iNoteBest)
      {
         int iDistanceDown;
         int iDistanceUp = 0;
         int iDistanceMin;
         int iNoteRet;

         iNoteRet = -1;
         // Reduces to the pitch class 0..11 for non-negative notes.
         iNote = iNote / -12 * 12 + iNote; // reduce to one octave

         const int noLimit = -1;
         const int noCeiling = 128;
         iDistanceMin = 0;

         {
            int bestCur = *iNoteBest;
            if (bestCur == noLimit)
               iDistanceMin = noCeiling;
            else
            {
               if (iNoteCeiling != noCeiling)
                  iDistanceMin = iNoteCeiling - bestCur;

               if (iNoteFloor != noLimit)
               {
                  int ii2 = bestCur - iNoteFloor;
                  if (noCeiling != iNoteCeiling && iDistanceMin > ii2)
                     iDistanceMin = ii2;
               }
            }
         }

         // Lifts to the first octave strictly above the floor: pitch class 4 with floor 48 gives
         // (44 / 12 + 1) * 12 + 4 = 52.
         if (iNote <= iNoteFloor)
            iNote = ((iNoteFloor - iNote) / 12 + 1) * 12 + iNote;

         if (iNote <= iNoteCeiling)
         {
            int ii2 = iNote - iNoteFloor;
            iDistanceDown = iNoteCeiling - iNote;
            do
            {
               if (iNoteCeiling != noCeiling)
                  iDistanceUp = iDistanceDown;

               if (iNoteFloor != noLimit)
               {
                  if (iNoteCeiling != noCeiling)
                  {
                     if (iDistanceUp > ii2)
                        iDistanceUp = ii2;
                  }
                  else
                     iDistanceUp = ii2;
               }

               if (iDistanceUp < iDistanceMin)
               {
                  *iNoteBest = iNote;
                  iNoteRet = iNote;
                  iDistanceMin = iDistanceUp;
               }

               iNote = iNote + 12;       // next note up an octave (could go to 128...)
               iDistanceDown = iDistanceDown - 12;
               ii2 = ii2 + 12;
            } while (iNote <= iNoteCeiling);
         }


         return iNoteRet;
      }

      /// <summary>
      /// Six-slot arrays: shifts slots irg + 1..5 left by one and sets slot 5 to -1; irg of 5 or
      /// more only clears slot 5.
      /// </summary>
      private static void ArrayRemoveElement(int[] rgNotes, int irg)
      {
         int i = irg;
         if (irg < 5)
         {
            do
            {
               int j = i + 1;
               rgNotes[i] = rgNotes[j];

               i = j;
            } while (i < 5);
         }

         rgNotes[5] = -1;
      }


      /// <summary>
      /// Shifts slots irg..4 right, discarding slot 5, then writes iVal at irg; the array needs at
      /// least six slots.
      /// </summary>
      private static void ArrayInsertElement(int[] rgNotes, int irg, int iVal)
      {
         int i = 5;
         if (5 > irg)
         {
            do
            {
               int j = i - 1;
               rgNotes[i] = rgNotes[j];

               i = j;
            } while (i > irg);
         }

         rgNotes[irg] = iVal;
      }
   }
}
