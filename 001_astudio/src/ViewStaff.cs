/*
 * Renders one track or loop as staff notation on a Graphics canvas and converts positions between
 * unzoomed view units and zoomed device coordinates. SetTrackOrLoop picks the track or loop and
 * its per-track note-length flags, and SetType and SetDensity set the drawing type and horizontal
 * spacing. SetView1 then binds the control and measuring canvas, works out the zoom, staff height
 * and view rectangle, and decides whether output goes to a printer, a hidden control or a
 * TrkStaff. Draw1 runs one pass with a caller's canvas: preamble, justification setup, an event
 * scan drawn to the end, and postamble. DrawResults1 reads back the zoomed geometry. Ticks-to-x
 * mapping goes through the shared StaffTime, and m_canvas is non-null only while Draw1 is running.
 */
using AsBase;
using AsNative;
using IAddins;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace astudio
{
    public partial class ViewStaff : IViewStaffPrint
    {

        public static int CLEFSEL_None;
        public static int CLEFSEL_Top;
        public static int CLEFSEL_Bottom;
        public static int CLEFSEL_Both;
        static int YSTAFF_HIDESTEM;
        static int s_dlgTransposeInvertFlags;
        static int s_dlgTransposecInvertMidpoint;
        static int GSS_Quant;
        static int GSS_Narrow;
        static int GSS_Wide;
        /// <summary>
        /// Canvas being drawn into. Draw1 sets it on entry and clears it on exit, so a non-null
        /// value means a pass is in progress and another Draw1 call returns false at once.
        /// </summary>
        System.Drawing.Graphics m_canvas;
        /// <summary>
        /// Canvas used only for its DPI in SetView1; when present, the zoom is scaled by DPI/96.
        /// </summary>
        System.Drawing.Graphics m_canvasMeasure;
        System.Windows.Forms.Control m_pform;
        /// <summary>
        /// The control seen as a TrkStaff, or null. When set, Draw1 also tests the canvas clip
        /// bounds, and a track change clears the selection.
        /// </summary>
        TrkStaff m_pformTrkStaff;
        ImgRestore m_imgPitchDragRestore = null;
        ImgRestore m_imgPitchDragRestoreAcc = null;
        ImgRestore m_imgFingerRestore;
        System.Drawing.Brush m_brushBg;
        System.Drawing.Drawing2D.SmoothingMode m_smoothingMode;
        /// <summary>
        /// SetView1 sets at most one of these two flags: printer for a null control, hidden for a
        /// control named "Hidden".
        /// </summary>
        bool m_fToHidden;
        bool m_fToPrinter;
        int m_flagsType;
        int m_nlenMinNote;
        bool m_fSwing8thNotes;
        bool m_fVersesBeyondThisLine;

        /// <summary>
        /// Bit 1 is always set by SetTrackOrLoop; bits 2, 4 and 8 are added when track flags 0x200,
        /// 0x400 and 0x800 are clear. Example: only 0x400 set gives 1|2|8 = 11.
        /// </summary>
        int m_flagsNlenForTrack;
        /// <summary>
        /// Index of the track that is saved for the current track or loop. Draw1 draws nothing
        /// unless it lies from 1 to g.Tracks.Count() inclusive.
        /// </summary>
        int m_iTrackSave;
        /// <summary>
        /// -1 when a plain track is shown rather than a loop; IsEditingLoop tests exactly this.
        /// </summary>
        int m_iLoop;
        AsNative.ITrack m_trk;

        bool m_fMultipleStyles;

        /// <summary>
        /// DrawResults1 takes the bottom clef line from m_yv2Staff when this is 1 and from
        /// m_yv4Staff otherwise.
        /// </summary>
        int m_cClefs;
        int m_iStaffLowNote;
        int m_iStaffHighNote;
        int m_iStaffHighLine;
        int m_iStaffMidStaff;
        /// <summary>
        /// Threshold for IsNoteUpperStaff: notes at or above it count as upper staff.
        /// </summary>
        int m_iNoteMidStaff;
        int m_nlenGrid;
        float m_xvGrid0;
        float m_xvPast1stSig;
        bool m_fForPrintSheet;
        private int m_iKey;
        private int m_iKeyLastDrawn;
        private int m_iStaffStyle;
        private int m_iStaffStyleNextBuf;
        private int m_iStaffStyleNextDraw;
        private int m_iStaffStyleLastDrawn;
        // Time signature values on which to draw
        private int m_tsNumerator;
        private int m_tsDenominator;
        private bool m_fCommonOrCutTime;
        private int m_tsNumeratorLastDrawn;
        private int m_tsDenominatorLastDrawn;
        private bool m_fCommonOrCutTimeLastDrawn;
        private int m_cBars;
        private int m_iBarNum;
        static float LYRIC_FONT_SIZE_DEFAULT;
        static int FORCE_Nothing;
        static int FORCE_Up;
        static int FORCE_Down;
        static int FORCE_UpperClef;
        static int FORCE_LowerClef;
        static int FORCE_Dot;
        static int FORCE_Staccato;
        static int FORCE_TieBreak;
        static int FORCE_MakeRoomTie;
        static int FORCE_Squeeze;
        static int FORCE_ChordSqueezed;
        static int FORCE_ClefSqueeze;
        static int FORCE_HideStem;
        int m_flagsDrawStaff;
        static int FDRAW_EndOfNotes;
        static int FDRAW_Drew;
        static int FDRAW_PostambleCalled;
        static int FDRAW_AltDrew;
        static int FDRAW_NewLine;
        static int FDRAW_ScannedUpBeat;
        static int FDRAW_BufferredUpBeat;
        static int FDRAW_SkippedPrintingBarNumForUpBeat;
        static int BEAMADD_SameClef;
        static int BEAMADD_PrefixOK;
        static int LDW_Horizontal;
        static int LDW_Vertical;
        static int LDW_Diagonal;
        static int LDW_Invert;
        static int LDW_AlignBottom;
        static int DOTDRAW_NoAdvance;
        static int DOTDRAW_ShiftX;
        static int DUR_NoteOff;
        static int INOTE_EndOfRest;
        static int ArcFlag_None;
        static int ArcFlag_Left;
        static int ArcFlag_Right;
        static int ArcFlag_Umbrella;
        static int MYTEXTFLAG_Justify;
        static int MYTEXTFLAG_UpdateLayout;
        static int MYTEXTFLAG_IgnoreSize;
        static int MEASURE_Note;
        static int MEASURE_Normal;
        static int MEASURE_BeginRepeat;
        static int MEASURE_EndRepeat;
        static int MEASURE_EndBeginRepeat;
        static int MEASURE_DoubleBar;
        static int MEASURE_DoubleEndBar;
        static int MEASURE_NewLine;
        static int YOFFSET_CHORD_LABEL;
        /// <summary>
        /// Staff area in zoomed coordinates. Its Left and Top are the origin of all zoom/view
        /// conversions, and its height comes from StaffHeight in SetView1.
        /// </summary>
        System.Drawing.RectangleF m_rcView;
        /// <summary>
        /// Width and height in view units, found by dividing the zoomed rectangle size by m_zoomX
        /// and m_zoomY.
        /// </summary>
        float m_xvWidth;
        float m_yvHeight;
        int m_sigScanned;
        static int CPIXELS_LYRICS;
        static int CPIXELS_LYRICS_OFFSET;
        static int CPIXELS_DECOR_LYRIC;
        static int CPIXELS_YOFFSET_TO_TAIL;
        static int CPIXELS_PAST_CLEF_SIGN;
        static int XD_Tie;
        static int XD_ShiftStem;
        float m_xvShiftImgStemUp;
        float m_xvShiftImgStemDown;
        /// <summary>
        /// Upper clef top line in view units. SetView1 and DrawResults1 convert it to zoomed y by
        /// adding m_rcView.Top.
        /// </summary>
        float m_yv1Staff;
        float m_yv2Staff;
        float m_yvLyricTop;
        float m_yv3Staff;
        float m_yv4Staff;
        float m_yv1StaffAdj;
        float m_yv2StaffAdj;
        float m_yv3StaffAdj;
        float m_yv4StaffAdj;
        float m_yvHeightChordLabels;
        float m_yvHeightBarNums;
        float m_yvChordLabels;
        float m_yvLayoutTop;
        float m_yvLayoutBottom;
        float m_yvLayoutBottomNote;
        float m_yvLayoutTempoTop;
        float m_yzTopClefConductorsScore;
        float m_yvOffsetTopLineResult;
        float m_yvStaffHeight;
        float m_yvHeightLyricsMax;
        float m_yvHeightLyricsMaxInit;
        float m_yvHeightLyricsCur;
        float m_yzSpaceBetweenClefsAdj;
        clefAttr m_Treb;
        clefAttr m_Bass;
        int m_ticksStart;
        int m_ticksLastMeasure;
        int m_ticksLastNote;
        int m_ticksPlayNotesPrev;
        int m_ticksMeasurePrev;
        int m_ticksPerMeasureScan;
        int m_iMeasureKindNext;
        int m_ticksPerMeasureDrawn;
        float m_xvMeasurePrev;
        int m_ticksMeasureRead;
        int m_ticksMeasureDrawn;
        int m_ticksLeftOfRightMargin;
        bool m_fSelectionExtendOnStack;
        static int NO_SIG_CHANGE;
        bool m_fGotOneWholeMeasure;
        float m_xvLeftControllerWin;
        int m_ticksPosIndicatorPrev;
        int m_ticksSelStart;
        int m_ticksSelEnd;
        int m_ticksSelStartRawMin;
        int m_ticksSelStartRawMax;
        int m_ticksSelEndRawMin;
        int m_ticksSelEndRawMax;
        int m_ticksLastNoteDrawn;
        int m_ticksEndOfTrack;
        float m_yvSelTop;
        float m_yvSelBottom;
        static int Y_SEL_MARGIN;
        static int Y_HIDE_NOTE;
        bool m_fSelectionHilited;
        bool m_fAtRightMargin;
        bool m_fDrewBeyondRightMargin;
        int m_ticksMinNote;
        int m_ticksMinNote2;
        int m_ticksMinNoteTuplets;
        float m_xvScrollSelectPrev;
        float m_yvScrollSelectPrev;
        int m_msecScrollSelectPrev;
        /// <summary>
        /// Ticks/x conversions go through m_stShared. Inside a TrkStaff, SetView1 replaces it with
        /// the control's shared StaffTime so the views agree on positions. m_st is initialised
        /// separately with this view's width.
        /// </summary>
        StaffTime m_stShared;
        StaffTime m_st;
        StaffNotes m_sn;
        DlgNoteProps m_pdlgModelessStartTime = null;
        int m_inaModelessStartTime;
        int m_inaReAssign;
        int m_inaNoteProps;
        int m_ticksStartNoteProps;
        int m_otrkNoteProps;
        int m_ticksSelNotePropsPrev;
        AsNative.MidiEvent m_evNoteOnProps;
        AsNative.MidiEvent m_evNoteOffProps;
        PercMap m_percMap = null;
        float m_xvTicksLastDrawn;
        float m_xScaleJustify;
        float m_xvJustifyLeft;
        float m_xvTimeSig;
        static int IMG_ARC;
        int m_cImgSave;
        int m_ubImgSave = -1;
        IMG_SAVE[] m_rgImgSave = null;
        int m_cImgRollback;
        int m_ticksRollback;
        int m_ticksStopAt;
        static int PIXELS_10;
        static int PIXELS_END;
        float m_sNoteDensity;
        float m_pixelsAfterStaff;
        float m_pixelsAfterDot;
        float m_pixelsAfterBar;
        float m_pixelsAfterSig;
        float m_pixelsAfterNote;
        float m_pixelsAtEnd;
        /// <summary>
        /// m_zoom is the caller's zoom. m_zoomX and m_zoomY equal it, or with a measuring canvas
        /// they are scaled by DPI/96.
        /// </summary>
        float m_zoomX;
        float m_zoomY;
        float m_zoom;
        /// <summary>
        /// Equal to 1/zoom, or to 15 divided by the DPI-scaled zoom when a measuring canvas is
        /// given.
        /// </summary>
        float m_pointsPerPixelX;
        float m_pointsPerPixelY;
        bool m_fNot2007Stems;
        ChordState[] m_rgChordState;
        int m_cChordState;
        int m_iChordStateNextPass1 = 0;
        int m_iChordStateNextPass2 = 0;
        int m_cLyrics;
        int m_ubLyrics = -1;
        int m_iLyricConsume;
        LYRICATTR[] m_rgLyrics = null;
        bool m_fDontShowLyricWarning;
        float m_widthHyphen;
        float m_heightLyricText;
        float m_xvStartPrevLyric;
        float m_xvWidthPrevLyric;
        float m_xvEndPrevLyric;
        float m_xvEndPrevChord;
        bool m_fHyphenBetweenLyrics;
        LYRICLINEATTR[] m_rgLyricLine = new LYRICLINEATTR[8];
        int m_iLineLyricMin;
        int m_iLineLyricMax;
        static int NOTEATTR_TiedToNext;
        static int NOTEATTR_CanBeStaccato;
        static int NOTEATTR_Dotted;
        static int NOTEATTR_TailUp;
        static int NOTEATTR_UpperClef;
        static int NOTEATTR_BeamToNextEnable;
        static int NOTEATTR_BeamToNextByDefault;
        static int NOTEATTR_BeamToNext;
        static int NOTEATTR_TieBreak;
        static int NOTEATTR_ReAssignBeam;
        NOTEATTR[] m_rgNoteAttr;
        int m_ubRgNoteAttr = -1;
        int m_cNoteAttrTotal;
        int m_cNoteAttrSorted;
        int m_inaNextDraw;
        int m_inaLastBeam;
        int m_inaMenu;
        int m_verNoteAttr;
        bool m_fPrimaryView;
        /// <summary>
        /// Companion view. Draw1 starts its scan with this view's justification and afterwards may
        /// ask it for the justify pixel value.
        /// </summary>
        ViewStaff m_viewAlt;
        /// <summary>
        /// Current scan event with its ticks and kind cached. With no event at or after the start,
        /// ticks is -1, kind is 0xFFFF and draw flag bit 0x1 is set.
        /// </summary>
        AsNative.MidiEvent m_evScan;
        int m_ticksEvScan;
        int m_evkindScan;
        int m_ubRgTicksRender = -1;
        int m_cRgTicksRender;
        int[] m_rgTicksRender = null;
        int m_irgTicksRenderNext;
        int m_ticksEndOfRest;
        Quantize m_quant;
        sbyte[] m_rgStaffMeasureState;
        bool m_fDrawViewAlt;
        static int BEAMFLAG_ReadyToDraw;
        static int BEAMFLAG_UpperClef;
        int m_iNoteTargetPrev;
        BEAM_ATTR[] m_rgBeam = null;
        int m_cBeams;
        int m_ubRgBeam = -1;
        float m_xvPixelsJustify;
        bool m_fDrawLyrics;
        static int DECOR_DRAW_Image;
        static int DECOR_DRAW_Outline;
        static int DECOR_DRAW_Xor;
        static int SIZING_NONE;
        static int SIZING_LEFT;
        static int SIZING_RIGHT;
        static int SIZING_TOP;
        static int SIZING_BOTTOM;
        static int SIZING_MOVE;
        static int TICKS_QUANT_FUDGE;
        int m_cDecor;
        int m_cDecorPreserveHidden;
        int m_cDecorToDraw;
        int m_ubRgDecor = -1;
        int m_ticksEndPrev;
        AsNative.MidiEvent[] m_rgEvDecor = null;
        AsNative.MidiEvent m_evDecorSelected = null;
        RectangleF m_rcvDecorSelected;
        int m_iDecorEvSel = -1;
        int m_iSizingMouseDown;
        bool m_fDecorMoved;
        int m_degreesRotateSelected;
        float m_xvMouseDown;
        float m_yvMouseDown;
        int m_buttonsDown;
        int m_iEvSampleRefSelected = -1;
        int m_ticksSampDragPrev;
        private IFontAttrs m_faLyric;
        private IFontAttrs m_faVa;
        private IFontAttrs m_faTriplet;
        float m_scaleLyricFont;
        int m_imgFontNum1;
        int m_inaPitchDrag = -1;
        bool m_fNoteDragTime;
        int m_ticksPitchDragPrev;
        int m_iNotePitchDragPrev;
        int m_iNoteMouseOverKybdPrev;
        float m_xvPitchDragPrev;
        float m_yvPitchDragPrev;
        int m_accidentalPitchDragPrev;

        /// <summary>
        /// Creates the helper objects and resets every lazily sized array to null with its matching
        /// bound field set to -1. Selection start fields begin at 0 and end fields at -1, and
        /// m_zoom is set to 1 before spacing is computed.
        /// </summary>
        public ViewStaff()
        {
            m_faLyric = new FontAttrs();
            m_faVa = new FontAttrs();
            m_faTriplet = new FontAttrs();
            m_stShared = new StaffTime();
            m_st = new StaffTime();
            m_sn = new StaffNotes();
            m_fForPrintSheet = false;
            m_rgStaffMeasureState = new sbyte[78];
            m_rgLyricLine = new LYRICLINEATTR[8];
            m_imgPitchDragRestore = null;
            m_imgPitchDragRestoreAcc = null;
            m_fSelectionHilited = true;
            m_iChordStateNextPass1 = 0;
            m_iChordStateNextPass2 = 0;
            m_cChordState = 0;
            m_percMap = null;
            m_rgImgSave = null;
            m_ubImgSave = -1;
            m_rgLyrics = null;
            m_ubLyrics = -1;
            m_rgTicksRender = null;
            m_ubRgTicksRender = -1;
            m_rgEvDecor = null;
            m_ubRgDecor = -1;
            m_rgNoteAttr = null;
            m_ubRgNoteAttr = -1;
            m_zoom = 1;
            // A slider value of 50 makes the numerator zero: density 1, staff and dot gaps 4, bar
            // 7, signature 8, note 8.4.
            SetDensity(50);
            m_canvas = null;
            m_inaPitchDrag = -1;
            m_inaModelessStartTime = -1;
            m_ubRgBeam = -1;
            m_ubRgTicksRender = -1;
            m_brushBg = System.Drawing.Brushes.White;
            m_ticksSelStart = 0;
            m_ticksSelStartRawMin = 0;
            m_ticksSelStartRawMax = 0;
            m_evDecorSelected = null;
            m_iDecorEvSel = -1;
            m_iEvSampleRefSelected = -1;
            m_ticksSelEndRawMax = -1;
            m_ticksSelEndRawMin = -1;
            m_ticksSelEnd = -1;
        }
        /// <summary>
        /// Scales view units by m_zoomX, then offsets by the view's left edge. Example: Left 10,
        /// zoomX 2, xv 5 gives 20. XViewOfZoom reverses it: (20 - 10) / 2 = 5. Both depend on
        /// SetView1 having set the zoom and rectangle.
        /// </summary>
        public float XZoomOfView(double xv)
        {
            return (float)(m_rcView.Left + m_zoomX * xv);
        }

        public float YZoomOfView(double yv)
        {
            // Same mapping vertically, using m_rcView.Top and m_zoomY.
            return (float)(m_rcView.Top + m_zoomY * yv);
        }

        public float XViewOfZoom(double xz)
        {
            return (float)(((xz) - (m_rcView.Left)) / (m_zoomX));
        }

        public float YViewOfZoom(double yz)
        {
            return (float)(((yz) - (m_rcView.Top)) / (m_zoomY));
        }

        public bool IsSelectionHilited()
        {
            return m_fSelectionHilited;
        }

        /// <summary>
        /// A beam slot is free when its first note index is negative. m_rgBeam must be allocated
        /// and iBeam in range.
        /// </summary>
        public bool BeamIsFree(int iBeam)
        {
            return m_rgBeam[iBeam].ina1st < 0;
        }

        public int GetStaffType()
        {
            return m_flagsType;
        }

        public int GetKey()
        {
            return m_iKey;
        }

        public void SetGrid(int nlen)
        {
            m_nlenGrid = nlen;
        }

        /// <summary>
        /// Read-and-clear: the flag is reset on every call, so a second call returns false until
        /// drawing sets it again.
        /// </summary>
        public bool AnyVersesBeyondThisLine()
        {
            bool fVersesBeyond = m_fVersesBeyondThisLine;
            m_fVersesBeyondThisLine = false;
            return fVersesBeyond;
        }

        /// <summary>
        /// The int cast truncates toward zero before the shared StaffTime is asked; 12.9 and 12.1
        /// both map as x 12.
        /// </summary>
        public int TicksOfXv(float xv)
        {
            return m_stShared.TicksOfXv((int)xv);
        }

        public int TicksOfXv1(float xv)
        {
            return m_stShared.TicksOfXv1((int)xv);
        }

        public float XvOfTicks(int ticks)
        {
            return m_stShared.XvOfTicks(ticks);
        }

        public float XvOfTicks1(int ticks)
        {
            return m_stShared.XvOfTicks1(ticks);
        }

        public float XvOfTicksMeasure(int ticks)
        {
            return m_stShared.XvOfTicksMeasure(ticks);
        }

        /// <summary>
        /// Gives the treble and bass clefs the same next-note x position.
        /// </summary>
        public void SetTrebAndBassXvNoteNext(float xv)
        {
            m_Treb.xvNoteNext = xv;
            m_Bass.xvNoteNext = xv;
        }

        public void SetTrebXvNoteNext(float xv)
        {
            m_Treb.xvNoteNext = xv;
        }

        public void SetBassXvNoteNext(float xv)
        {
            m_Bass.xvNoteNext = xv;
        }

        public float YMyStaff(int iStaff)
        {
            // Same as YMyStaff1 with a zero second argument.
            return YMyStaff1(iStaff, 0);
        }

        public bool IsNoteUpperStaff(int iNote)
        {
            return iNote >= m_iNoteMidStaff ? true : false;
        }

        public bool IsEditingLoop()
        {
            return m_iLoop != -1 ? true : false;
        }

        public void SetForPrintSheet()
        {
            m_fForPrintSheet = true;
        }

        public bool HasPercMap()
        {
            return m_percMap != null ? true : false;
        }

        public int ClefCount()
        {
            return m_cClefs;
        }

        /// <summary>
        /// The argument encodes three cases: values below -1 name a loop, -1 means no track, and
        /// values of 0 or more index g.Tracks. Afterwards swing, the note-length flags and the
        /// minimum note length are refreshed on every call, even if the track did not change.
        /// </summary>
        public virtual void SetTrackOrLoop(int iTrackOrLoop)
        {
            // While printing a sheet during loop editing, the argument is replaced by the loop
            // being edited.
            if (m_fForPrintSheet && TrkCompose.IsEditingLoop())
            {
                iTrackOrLoop = LoopMgr.ITrackOrLoopOfLoop(TrkCompose.LoopBeingEdited());
            }
            int iTrackSave;
            if (iTrackOrLoop < -1)
            {
                int iLoop = LoopMgr.ILoopOfITrackOrLoop(iTrackOrLoop);
                m_iLoop = iLoop;
                // For a loop, the saved track index comes from the loop and m_trk is the loop's
                // own track.
                iTrackSave = LoopMgr.ITrackSaveOfLoop(iLoop);
                m_trk = LoopMgr.TrackOfLoop(m_iLoop);
            }
            else
            {
                iTrackSave = iTrackOrLoop;
                m_iLoop = -1;
                if (iTrackOrLoop == -1)
                    m_trk = null;
                else
                    m_trk = g.Tracks[iTrackOrLoop];
            }

            // m_iTrackSave starts at zero, so a first call that resolves to track 0 does not count
            // as a change. A real change clears the selection (only with a TrkStaff attached) and
            // drops the percussion map.
            if (iTrackSave != m_iTrackSave)
            {
                m_iTrackSave = iTrackSave;
                if (m_pformTrkStaff != null)
                    SelectionClear();
                m_percMap = null;
            }

            m_fSwing8thNotes = TrkUtil.DoesTrackSwing(m_trk);
            m_flagsNlenForTrack = 1;
            if (!TrkUtil.TrackFlag(iTrackSave, 0x200))
                m_flagsNlenForTrack = m_flagsNlenForTrack | 2;
            if (!TrkUtil.TrackFlag(iTrackSave, 0x400))
                m_flagsNlenForTrack = m_flagsNlenForTrack | 4;
            if (!TrkUtil.TrackFlag(iTrackSave, 0x800))
                m_flagsNlenForTrack = m_flagsNlenForTrack | 8;
            m_nlenMinNote = Quantize.GetRegNlenMinNote();
        }

        public virtual void SetType(int flagsType)
        {
            m_flagsType = flagsType;
        }

        /// <summary>
        /// Spacing falls as the slider rises, since everything is linear in 50 minus the slider.
        /// Example: slider 33 gives numerator 17, density 1.085, rNotesPerLine 1.0, staff and dot
        /// gaps 5, bar 8, signature 9, note about 11.23.
        /// </summary>
        public virtual void SetDensity(int iNotesPerLineSlider)
        {
            float rNotesPerLine;
            float numerator = 50 - iNotesPerLineSlider;
            m_sNoteDensity = numerator * 0.005f + 1;
            rNotesPerLine = numerator * 0.0588235294f;
            float eachStaffSpace = rNotesPerLine + 4;
            m_pixelsAfterStaff = eachStaffSpace;
            m_pixelsAfterDot = eachStaffSpace;
            m_pixelsAfterBar = rNotesPerLine + 7;
            m_pixelsAfterSig = rNotesPerLine + 8;
            m_pixelsAfterNote = numerator * 0.1666666667f + 8.4f;
        }

        private void SetViewAlt(ViewStaff viewAlt)
        {
            m_viewAlt = (ViewStaff)(viewAlt);
        }

        /// <summary>
        /// Casting fails with InvalidCastException if viewAlt is some other IViewStaffPrint
        /// implementation.
        /// </summary>
        public virtual void SetViewAlt(IAddins.IViewStaffPrint viewAlt)
        {
            ViewStaff vsviewAlt = (ViewStaff)viewAlt;
            SetViewAlt(vsviewAlt);
        }

        /// <summary>
        /// Stores the control and canvas, sets the zoom, fonts and stem offsets, and builds the
        /// view rectangle from the client rectangle and staff height. yzStaffHeight is returned
        /// before the mode check. If the control is neither null, "Hidden" nor the TrkStaff, the
        /// method returns early, leaving the chord labels, lyrics, image font, styles and
        /// yzTopClefConductorsScore unchanged.
        /// </summary>
        public virtual void SetView1(Control formOrControl, Graphics canvasMeasure, float zoom, RectangleF rcClient, int iLineLyricMin, int iLineLyricMax,
            float yzOffsetTopLine, int iNoteRightMargin, float yzSpaceBetweenClefsAdj, ref float yzTopClefConductorsScore,
            ref float yzStaffHeight)
        {
            int imgFontNum1;
            int measureRedundancyTest;
            m_pform = formOrControl;
            m_canvasMeasure = canvasMeasure;
            m_pformTrkStaff = CastUtilAs.TrkStaffOfObj(formOrControl);
            float pointsPerPixel = 1.0f / zoom;
            m_pointsPerPixelX = pointsPerPixel;
            m_pointsPerPixelY = pointsPerPixel;
            m_zoomY = zoom;
            m_zoomX = zoom;
            m_zoom = zoom;
            if (m_canvasMeasure != null)
            {
                // Example: zoom 1 on a 144-DPI canvas gives m_zoomX 1.5 and m_pointsPerPixelX 15 /
                // 1.5 = 10.
                m_zoomX = m_canvasMeasure.DpiX * m_zoomX / 96;
                float dpiY = m_canvasMeasure.DpiY;
                m_zoomY = dpiY * m_zoomY / 96;
                m_pointsPerPixelX = 15 / m_zoomX;
                m_pointsPerPixelY = 15 / m_zoomY;
            }

            UpdateFonts();
            m_yzTopClefConductorsScore = yzTopClefConductorsScore;
            m_fToHidden = false;
            m_fToPrinter = false;
            m_iLineLyricMin = iLineLyricMin;
            m_iLineLyricMax = iLineLyricMax;
            m_brushBg = System.Drawing.Brushes.White;
            m_xvShiftImgStemUp = -7.12f;
            // Below zoom 4 the stem image offsets scale with zoom. At zoom 2, the up offset is
            // -7.1 - 0.2 = -7.3 and the down offset is 0.75 - 0.2 = 0.55. At 4 or above they stay
            // -7.12 and 0.6.
            if (m_zoom < 4)
            {
                m_xvShiftImgStemUp = (float)(-7.1 - (4 - m_zoom) * 0.1);
            }
            m_xvShiftImgStemDown = 0.6f;
            if (m_zoom < 4)
            {
                m_xvShiftImgStemDown = (float)(0.75 - (4 - m_zoom) * 0.1);
            }

            // The staff height sets the rectangle's height and is also handed back to the caller
            // in zoomed units.
            float yzStaffHeightResult = StaffHeight();
            yzStaffHeight = (float)yzStaffHeightResult;

            System.Drawing.RectangleF rcView;
            rcView = new System.Drawing.RectangleF(rcClient.Left, rcClient.Top + yzOffsetTopLine, rcClient.Width, yzStaffHeightResult);
            m_rcView = rcView;
            m_xvWidth = m_rcView.Width / m_zoomX;
            m_yvHeight = m_rcView.Height / m_zoomY;
            m_st.RecordInit(m_pform, (int)m_xvWidth, m_zoomX, false);
            m_pixelsAtEnd = 0;
            // Output mode is chosen by the control: null means printer, name "Hidden" means
            // hidden, and the attached TrkStaff means on-screen editing.
            if (m_pform == null)
            {
                // Printing song sheets encounters a view of a null control.
                m_fToPrinter = true;
            }
            else if (m_pform.Name == "Hidden")
            {
                m_fToHidden = true;
            }
            else if (m_pform == m_pformTrkStaff)
            {
                Debug.Assert(m_pform.Name == "TrkStaff");
                TrkStaff trkStaff = (TrkStaff)(m_pform);
                m_stShared = trkStaff.StaffTimeShared();
                System.Drawing.Color bg = trkStaff.BackColor;
                // The stock white brush is reused for a white background; any other color gets a
                // new SolidBrush.
                if (bg == System.Drawing.Color.White)
                {
                    m_brushBg = System.Drawing.Brushes.White;
                }
                else
                {
                    m_brushBg = new System.Drawing.SolidBrush(bg);
                }
                // Only the TrkStaff view leaves 40 pixels of room at the end.
                m_pixelsAtEnd = 40;
            }
            else
            {
                return;
            }
            m_yvChordLabels = 0;
            if (m_fToPrinter)
            {
                // Converts the zoomed top offset to view units. Example: offset 30 at zoomY 2
                // gives 15 - 15 = 0.
                m_yvChordLabels = (float)(15 - yzOffsetTopLine / m_zoomY);
            }
            m_yzSpaceBetweenClefsAdj = yzSpaceBetweenClefsAdj;
            // Views outside a TrkStaff get 30 more units between clefs.
            if (m_pformTrkStaff == null)
            {
                m_yzSpaceBetweenClefsAdj = yzSpaceBetweenClefsAdj + 30;
            }
            // Math.Round uses banker's rounding: scale 1.2 gives 22.5, which rounds to 22. When
            // printing, this is then replaced by the maximum lyric height.
            m_yvHeightLyricsCur = (float)Math.Round(m_scaleLyricFont * 18.75f);
            // TSFONT setting, default 1: values 2 and 3 pick alternate numeral images, and any
            // other value picks the standard one.
            int imgFontStyle = RegUtilAs.GetRegSettingLong("TSFONT", 1);
            if (imgFontStyle == 2)
            {
                imgFontNum1 = IMGF.n1alt1;
            }
            else if (imgFontStyle == 3)
            {
                imgFontNum1 = IMGF.n1alt2;
            }
            else
            {
                imgFontNum1 = IMGF.n1;
            }

            m_imgFontNum1 = imgFontNum1;
            if (m_fToPrinter)
            {
                m_yvHeightLyricsCur = m_yvHeightLyricsMax;
            }
            if (0 == TrkUtil.TrackClefsMultStyles(m_iTrackSave))
            {
                measureRedundancyTest = 0;
            }
            else
            {
                measureRedundancyTest = 1;
            }
            // True when the track reports multiple clef styles.
            m_fMultipleStyles = measureRedundancyTest != 0;
            SetStaffStyle(TrkUtil.TrackStaffStyle(m_iTrackSave));
            SetEditFocus();
            // Reads m_yv1Staff after SetStaffStyle and SetEditFocus have run, and returns its
            // zoomed y through the ref parameter.
            double yv = m_yv1Staff;
            float yzOffsetTopClef = (float)(m_rcView.Top + m_zoomY * yv);
            yzTopClefConductorsScore = (float)yzOffsetTopClef;
        }

        public virtual bool Draw1(System.Drawing.Graphics canvas, Rectangle rcClipRectangle, int ticksStart, int ticksStopAt,
            int flagsDrawStaff, ref int ticksEnd, ref int ticksLastMeasure)
        {
            RectangleF rcClipRectangleF = new RectangleF(rcClipRectangle.Left, rcClipRectangle.Top,
                rcClipRectangle.Right, rcClipRectangle.Bottom);
            if (!rcClipRectangleF.IsEmpty && !rcClipRectangleF.IntersectsWith(m_rcView))
            {
                return false;
            }

            // Track 0 and out-of-range indexes are rejected, as are all loops whose saved track
            // falls outside 1..Count.
            if (m_iTrackSave <= 0 || m_iTrackSave > g.Tracks.Count())
            {
                return false;
            }
            if (m_pformTrkStaff != null)
            {
                RectangleF vcb = canvas.VisibleClipBounds;
                if (!vcb.IntersectsWith(m_rcView))
                {
                    return false;
                }
            }
            // Guards against re-entry while a pass is drawing.
            if (m_canvas != null)
            {
                return false;
            }
            if (AsNative.Profile.IsLoggingActive())
            {
                LogUtil1.LogEntryCoded(196, rcClipRectangle.Width, rcClipRectangle.Height, ticksStart, ticksStopAt,
                    flagsDrawStaff, m_iTrackSave);
            }
            m_canvas = canvas;
            // Below zoom 1 images are interpolated; at 1 or above they use nearest neighbor.
            if (m_zoom < 1)
            {
                canvas.InterpolationMode = InterpolationMode.Low;
            }
            else
            {
                canvas.InterpolationMode = InterpolationMode.NearestNeighbor;
            }
            m_canvas.PixelOffsetMode = PixelOffsetMode.Half;
            m_canvas.SmoothingMode = SmoothingMode.None;
            // Saves the error-reporting mode before switching to report-once, and restores it
            // after the postamble.
            bool fReportOnce = astudio.ErrMgr.ReportingErrOnce();
            astudio.ErrMgr.ReportErrOnlyOnce(true);
            m_fPrimaryView = true;
            // With type flag 0x80 set, the start is moved to a measure start via
            // TrackMeasureStart1.
            if ((m_flagsType & 0x80) != 0)
            {
                ticksStart = TrkUtil.TrackMeasureStart1(m_trk, ticksStart);
            }
            DrawPreamble(ticksStart, ticksStopAt, flagsDrawStaff, m_stShared);

            XJustifyInit(flagsDrawStaff);

            m_cDecorPreserveHidden = m_cDecor;
            // With type flag 0x400 set, the event scan is skipped but the preamble and postamble
            // still run.
            if ((m_flagsType & 0x400) == 0)
            {
                if (m_iTrackSave > 0)
                {
                    var viewAlt = m_viewAlt;
                    if (viewAlt != null)
                    {
                        // The companion view is initialised with the same justification, StaffTime
                        // and canvas so both scans line up.
                        m_fDrawViewAlt = viewAlt.ScanAltViewInit(ticksStart, ticksStopAt, flagsDrawStaff, m_xvJustifyLeft, m_xScaleJustify,
                            m_stShared, m_canvas);
                    }
                    AsNative.MidiEvent evScan = FirstEventAtOrAfter(ticksStart);
                    m_evScan = evScan;
                    int parentKindStatus;
                    int status;
                    if (evScan == null)
                    {
                        m_flagsDrawStaff = m_flagsDrawStaff | 0x1;
                        m_ticksEvScan = -1;
                        m_evkindScan = 0xFFFF;
                    }
                    else
                    {
                        status = evScan.State;
                        m_ticksEvScan = evScan.GetTicks(out parentKindStatus);
                        m_evkindScan = evScan.GetKind(out parentKindStatus);
                    }

                    m_irgTicksRenderNext = 0;
                    m_cRgTicksRender = 0;
                    SmoothingMode newSmoothingMode;
                    // Smoothing is off only at exactly zoom 1 with registry bit 188 set; otherwise
                    // it is antialiased. The choice is kept in m_smoothingMode.
                    if (m_zoom == 1 && RegUtilAs.TestRegBit(188))
                    {
                        newSmoothingMode = SmoothingMode.None;
                    }
                    else
                    {
                        newSmoothingMode = SmoothingMode.AntiAlias;
                    }

                    m_smoothingMode = newSmoothingMode;
                    canvas.SmoothingMode = newSmoothingMode;
                    // Passing int.MaxValue sets no tick limit from here; the scan stops by its own
                    // rules.
                    ScanAndDrawUntil(int.MaxValue);
                }
            }

            // When the postamble returns int.MaxValue, ticksLastMeasure is reported as
            // int.MaxValue too; otherwise it comes from m_ticksLastMeasure.
            int ticksEndResult = DrawPostamble();
            ticksEnd = ticksEndResult;
            ticksLastMeasure = ticksEndResult == int.MaxValue ? int.MaxValue : m_ticksLastMeasure;

            astudio.ErrMgr.ReportErrOnlyOnce(fReportOnce);
            var viewAltAgain = m_viewAlt;
            if (viewAltAgain != null)
            {
                // Draw flag 0x10000000 asks the companion view to update m_xvPixelsJustify.
                if ((m_flagsDrawStaff & 0x10000000) != 0)
                {
                    viewAltAgain.ComputeMinXPixelsJustify(ref m_xvPixelsJustify);
                }
            }

            // Clearing the canvas lets the next Draw1 call run.
            m_canvas = null;

            // Returns true when either draw flag bit in 0x12 is set or the end ticks are not
            // int.MaxValue.
            return 0 != (m_flagsDrawStaff & 0x12) || ticksEnd != int.MaxValue;

        }

        /// <summary>
        /// Heights are only scaled by zoomY, while clef line positions are also offset by
        /// m_rcView.Top. flags is 1 when drawing went beyond the right margin, otherwise 0.
        /// </summary>
        public virtual void DrawResults1(ref float yzStaffHeightResult, ref float yzOffsetTopLineResult,
            ref float yzTopClefLine, ref float yzBottomClefLine, ref int flags)
        {
            yzStaffHeightResult = m_yvStaffHeight * m_zoomY;
            yzOffsetTopLineResult = m_yvOffsetTopLineResult * m_zoomY;
            double yv = m_yv1Staff;
            yzTopClefLine = (float)(m_rcView.Top + m_zoomY * yv);
            float yv2 = (float)(m_cClefs == 1 ? m_yv2Staff : m_yv4Staff);
            yzBottomClefLine = (float)(m_rcView.Top + m_zoomY * yv2);
            flags = m_fDrewBeyondRightMargin ? 1 : 0;
        }

    }   /* End of ViewStaff Class */
}   /* End of astudio Namespace */
