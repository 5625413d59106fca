/*
 * Renders one MIDI track as guitar tablature on a Graphics surface and maps mouse positions on it
 * back to song ticks. SetView1 sets zoom, output target and staff geometry. Draw1 then walks the
 * track's events from a start tick. ScanEvent collects note-ons, lyrics, chord labels and bar
 * changes; BufNote groups near-simultaneous notes into one column; FlushStrings draws that
 * column's fret numbers with its lyric and chord text. Each drawn column records an x-to-ticks
 * pair in the StaffTime m_st, which the mouse handlers and insertion-point code read back.
 * Positions are kept in unzoomed view units and become device pixels only when drawn, through
 * m_rcView and m_zoomX/m_zoomY.
 */
namespace astudio
{
	using System;

	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;

	using AsBase;
	using IAddins;

	using AsNative;

	public partial class ViewTab : IViewStaffPrint
	{
		#region Constants

		/// <summary>
		/// Staff geometry in view units at zoom 1: the top string sits CPIXELS_TOP below the view
		/// top, strings are CPIXELS_BETWEEN_STRINGS apart, and StaffHeight reports CPIXELS_HEIGHT
		/// scaled by zoom.
		/// </summary>
		const int CPIXELS_TOP = 45;
		const int CPIXELS_BOTTOM = 30;
		const int CPIXELS_BETWEEN_STRINGS = 15;
		const int CPIXELS_HEIGHT = 165;
		const int YOFFSET_CHORD_LABEL = 25;

		const int DUR_SimulateNoteOff = -2;

		const int NO_SIG_CHANGE = 100;

		const int PIXELS_10 = 10;

		const int PIXELS_END = 20;

		const int CPIXELS_LYRICS = 25;

		const int CPIXELS_LYRICS_OFFSET = 18;

		const int CPIXEL_DECOR_LYRIC = 4;

		/// <summary>
		/// Flags for MyDrawText: Justify applies m_xScaleJustify to x; IgnoreSize skips measuring
		/// unless UpdateLayoutBottom or a layout pass asks for it.
		/// </summary>
		const int MYTEXTFLAG_Justify = 1;
		const int MYTEXTFLAG_UpdateLayoutBottom = 2;
		const int MYTEXTFLAG_IgnoreSize = 4;

		const int LDW_Horizontal = 1;
		const int LDW_Vertical = 2;
		const int LDW_Diagonal = 3;

		const int STAFF_Draw1Abort = 0x0080;
		const int STAFF_Alt = 0x0400;
		const int STAFFSHIFT_Lyrics = 12;

		const int FDRAW_CalcLayout = 0x10000000;
		const int FDRAW_Justify = 0x40000000;

		const int KEYHANDLER_PIANO = 4;
		const int FONTATTRS_Lyric = 3;

		const int APP_Lyric = 22;
		const int APP_TimeToBar = 24;

		/// <summary>
		/// Event kind values compared against IMidiEvent.GetKind in ScanEvent.
		/// </summary>
		const int MidiEvent_kindNoteOn = 0x9000;
		const int MidiEvent_kindText = 0xFF01;
		const int MidiEvent_kindLyric = 0xFF05;
		const int MidiEvent_kindTimeSignature = 0xFF58;
		const int MidiEvent_kindSeqSpecific = 0xFF7F;
		
		#endregion

		#region Strings

		#endregion

		#region Types

		/// <summary>
		/// One pending text entry collected while scanning: fLyric is true for lyric text and false
		/// for chord labels, and ticksEv is the tick it belongs to.
		/// </summary>
		public struct LYRICATTR
		{
			public bool fLyric;
			public int ticksEv;
			public string str;
		};

		partial struct NOTEATTR
		{
			public int xv;
			public int yv;
			public int iString;
			public int iNote;			// original pitch
		};

		/// <summary>
		/// Hit-test list of drawn notes. AddNote fills it, NoteOfXY searches it, it grows in steps
		/// of 10, and each Draw1 empties it by resetting m_cNotes.
		/// </summary>
		NOTEATTR[] m_rgNoteAttr;
		int m_cNotes;
		int m_cNotesAlloc;
		int m_iNoteTargetPrev;	// to avoid unnecessary mouse-over invokes

		#endregion

		#region FormAttributes
		Control m_form;
		TrkTab m_formTrkTab;
		Graphics m_canvas;
		Graphics m_canvasMeasure;

		#endregion

		#region ObjAttributes
		GuitarTuning m_gtr;
		MidiEvent m_evScan;

		/// <summary>
		/// Records x positions against ticks as columns are drawn, so mouse x can be turned back
		/// into ticks and ticks into insertion-point x.
		/// </summary>
		StaffTime m_st;

		public partial struct clefAttr
		{
			/// <summary>
			/// x in view units where the next note column or bar line goes; it advances 30 per
			/// column and 15 per bar.
			/// </summary>
			public float xNoteNext;
		};

		clefAttr m_Treb;
		Brush m_brushBg;

		int[] m_rgTicksRender;
		/// <summary>
		/// Indexed by string; FlushStrings resets each entry to -1 after drawing its fret.
		/// </summary>
		int[] m_rgStringFret;				// fret each note on a string, or -1

		LYRICATTR[] m_rgLyrics;		
		IFontAttrs m_faLyric;

		bool m_fToHidden;		// the TrkTab Tool Window (drawing on TrackView)
		bool m_fToPrinter;		// just used by PrintMgr for both computer and actual printing

		int m_fType;	// STAFF_Selective, etc.

		int m_nlenMinNote;

		int m_iTrack;
		bool m_fDontShowLyricWarning;	// for erroring just once

		/// <summary>
		/// Index of the highest string, so there are m_iStringMax + 1 strings and lines.
		/// </summary>
		int m_iStringMax;		// 0..5 normal, 6..11 alt

		int m_flagsDraw;
		const int FDRAW_EndOfNotes = 0x0001;	// draw function: no more notes to scan
		const int FDRAW_Drew = 0x0002;			// draw function: drew its part
		const int FDRAW_PostambleCalled = 0x0008;	// draw function that EndOfNotes() has
		const int FDRAW_AltDrew = 0x0010;		// draw function that its alt staff drew
		
		// NOTE this forms the basis of painting/scrolling the staff.
		RectangleF m_rcView;
		float m_xvWidth;		// of a staff within the rectangle
		float m_yv1Staff;		// top vertical of staff lines
		float m_yv2Staff;		// bottom of lines
		float m_yvOffsetResult;
		
		float m_yvHeightChordLabels;
		float m_yvChordLabels;

		/// render
		float m_yvLayoutTop;
		float m_yvLayoutBottom;

		float m_yvStaffHeight;
		int m_ticksPlayNotesPrev;

		bool m_fAtRightMargin;
		float m_xvPosLastDrawn;
		/// <summary>
		/// Horizontal stretch for justified lines; 1 means no stretch.
		/// </summary>
		float m_xScaleJustify;
		int m_ticksStopAt;
		private float m_sNoteDensity4;

		private int m_pixelsAfterBar = 0;
		private int m_pixelsAfterNote = 0;
		private int m_pixelsAtEnd = 0;
		private float m_xvEndPrevLyric = 0;
		private float m_xvEndPrevChord = 0;
		float m_zoomX;
		float m_zoomY;		// zoom, x and y
		float m_zoom;		// zoom, x and y
		int m_cLyrics;	// number of entries in m_rgLyrics
		/// <summary>
		/// Capacity bound for m_rgLyrics, -1 before the first AddLyric.
		/// </summary>
		int m_ubLyrics;
		/// <summary>
		/// Index of the first lyric entry not yet consumed by GetLyric.
		/// </summary>
		int m_iLyricConsume;			// lyrics being consumed over time
		float m_yvHeightLyricsCur;
		bool m_fDrawLyrics;		// setting wants lyrics
		float m_yvHeightLyricsMax;		// height of highest lyrics
		int m_ticksEvScan;		// of m_evScan, if not null
		/// <summary>
		/// Width left unused at the right of an abortable Draw1 pass; the next pass reads it when
		/// justifying.
		/// </summary>
		float m_xvPixelsJustify;	// space in pixels we want to justify by

		int m_ticksPrev;
		int m_ticksMin;
		int m_ticksMeasurePrev;
		int m_ticksPerMeasureScan;
		int m_ticksMeasureDrawn;

		// note scanner
		float m_xvMeasureDrawn;
		/// <summary>
		/// Buffered pitches for the current column, held highest first.
		/// </summary>
		int[] m_rgBufNote;	// sorted by pitch
		int m_cBufNotes;
		int m_ubBufNotes;

		int m_iLineLyricMin;		// inclusive
		int m_iLineLyricMax;		// inclusive

		#endregion

		#region IViewStaff
		public virtual void SetTrackOrLoop(int iTrackOrLoop)
		{
			// Only values from -1 upward that differ from the current track reload the fret
			// layout; style and minimum note length are refreshed on every call.
			if (iTrackOrLoop >= -1 && iTrackOrLoop != m_iTrack) {
				m_iTrack = iTrackOrLoop;
				FretPropsChanged();
			}

			SetStaffStyle();
			m_nlenMinNote = Quantize.GetRegNlenMinNote();
		}

		public virtual void SetType(int fType)
		{
			m_fType = fType;
		}

		public virtual void SetDensity(int iNotesPerLine)
		{
			// The setting is inverted so higher densities give less spacing. Example: 16 becomes
			// 34, giving 34/17+12 = 14 pixels after a bar and 34/8+13 = 17 after a note; integer
			// division makes m_sNoteDensity4 equal 1 for any input from 0 to 50.
			iNotesPerLine = 50 - iNotesPerLine;

			m_sNoteDensity4 = iNotesPerLine / 200 + 1;
			m_pixelsAfterBar = iNotesPerLine / 17 + 12;
			m_pixelsAfterNote = iNotesPerLine / 8 + 13;
		}

		public virtual void SetViewAlt(IViewStaffPrint viewAlt)
		{
		}

		public virtual void SetView1(
			Control formOrControl,
			Graphics canvasMeasure,
			float zoom,						// percentage rendered size
			RectangleF rcClient,
			int iLineLyricMin,	// for lyric line
			int iLineLyricMax,	// for lyric line
			float yvOffset,
			int iNoteRightMargin,//0..100
			float ySpaceBetweenClefsAdj,
			// returned
			ref float yTopClefConductorsScore,
			ref float yStaffHeight
			)
		{
			m_form = formOrControl;
			m_canvasMeasure = canvasMeasure;
			// When no TrkTab is found for the control, output is treated as going to the printer.
			m_formTrkTab = CastUtilAs.TrkTabOfObj(formOrControl);

			m_zoomY = zoom;
			m_zoomX = zoom;
			m_zoom = zoom;

			Graphics g = m_canvasMeasure;
			if (g != null) {
				// Zoom is scaled by the measuring canvas DPI relative to 96, so zoom 1 at 144 DPI
				// gives 1.5; m_zoom keeps the plain value for font sizes and StaffHeight.
				m_zoomX = g.DpiX * m_zoomX / 96f;
				m_zoomY = m_canvasMeasure.DpiY * m_zoomY / 96f;
			}

			// our lyric attrs, scaled by zoom
			RegUtilAs1.GetRegFontAttrs(FONTATTRS_Lyric, ref m_faLyric, m_zoom);

			#region GET_FORM_TYPE
			m_fToHidden = false;
			m_fToPrinter = false;

			m_iLineLyricMin = iLineLyricMin;
			m_iLineLyricMax = iLineLyricMax;

			m_brushBg = Brushes.White;

			// Picks the target. No TrkTab means printer, a control named Hidden is the tool
			// window, and the TrkTab itself is the normal view. Any other control returns here
			// with zoom and font set but the view rectangle and width untouched.
			if (m_formTrkTab == null) {
				m_fToPrinter = true;
			} else if (this.m_form.Name == "Hidden") {
				m_fToHidden = true;
			} else if (this.m_form == this.m_formTrkTab) {
			} else {
				return;
			}
			#endregion

			// yStaffHeight is read as the view rectangle's height; only yTopClefConductorsScore is
			// written back.
			RectangleF re = new RectangleF(rcClient.Left, rcClient.Top, rcClient.Width, yStaffHeight);
			m_rcView = re;
			// Width in view units: 900 device pixels at zoom 1.5 give 600.
			float wideScreen = m_rcView.Width / m_zoomX;
			m_xvWidth = wideScreen;
			m_st.RecordInit(m_form, (int) wideScreen, m_zoomX, false);

			bool fToHiddenOrPrinter = m_fToPrinter;
			if (fToHiddenOrPrinter) {
				// Printer chord labels get a fixed y, shifted up by the caller's offset.
				m_yvChordLabels = 12 - yvOffset;
			}

			m_yvHeightLyricsCur = CPIXELS_LYRICS;
			m_yvHeightLyricsMax = CPIXELS_LYRICS;
			if (fToHiddenOrPrinter) {
				m_yvHeightLyricsCur = CPIXELS_LYRICS;
			}

			// Right-margin reserve from a 0..100 setting, with the two formulas meeting near 50: 0
			// gives 10, 50 gives 50, 51 gives 53 and 100 gives 240 view pixels.
			if (iNoteRightMargin <= 50) {
				m_pixelsAtEnd = PIXELS_END / 2 - (int)(iNoteRightMargin * -0.8f);
			} else {
				m_pixelsAtEnd = -140 - (int)(iNoteRightMargin * -3.8f);
			}

			SetStaffStyle();

			TrkTab trkTab = m_formTrkTab;
			if (trkTab != null && ((Control)trkTab).Visible) {
				ShowInsertionPoint(PosMgr.GetPosTicks());
			}

			float yvTopCull = m_yv1Staff;
			// Device y of the top string line.
			yTopClefConductorsScore = (float) (m_rcView.Top + (m_zoomY * yvTopCull));
		}

		public virtual bool Draw1(
			Graphics canvas, 
			Rectangle rcClipRectangle,
			int ticksStart,		// beginning drawing
			int ticksStopAt,		// sort of arbitrary selection
			int flagsDrawStaff,		// result flags
			ref int posEnd,			// last note scanned
			ref int posLastMeasure	// last measure, or int.MaxValue all were drawn, 0 if none
			)
		{
			bool fDrewSomething = false;
			
			// Each pass starts with empty lyric and note buffers and with no margin hit and no
			// justify stretch.
			m_flagsDraw = flagsDrawStaff;
			m_rgLyrics = null;
			m_ubLyrics = -1;
			m_iLyricConsume = 0;
			m_cLyrics = 0;

			#region RENDERING_STATE
			m_rgBufNote = null;
			m_ubBufNotes = -1;
			m_cBufNotes = 0;

			m_fAtRightMargin = false;
			m_xvPosLastDrawn = -1;

			m_yvHeightChordLabels = 0;

			m_xvMeasureDrawn = 0;
			m_xScaleJustify = 1.00f;

			m_xvEndPrevLyric = 0;
			m_xvEndPrevChord = 0;

			// The stop tick limits bar drawing and posEnd only when STAFF_Draw1Abort is set; the
			// scan loop below still stops at the ticksStopAt argument.
			m_ticksStopAt = int.MaxValue;
			if ((m_fType & STAFF_Draw1Abort) != 0) {
				m_ticksStopAt = ticksStopAt;
			}
			// Notes within this many ticks of the previous note share a column; 480 ticks per
			// quarter gives 60.
			m_ticksMin = SeqMgr.TicksPerQNote() / 8;

			// MaxValue makes the first MouseMove after a draw play no notes.
			m_ticksPlayNotesPrev = int.MaxValue;
			#endregion

			if (Profile.IsLoggingActive()) {
				LogUtil1.LogEntryCoded(206, 1,
					rcClipRectangle.Width, rcClipRectangle.Height,
					ticksStart, ticksStopAt, flagsDrawStaff);
				LogUtil1.LogEntryCoded(206, 2,
					m_iTrack, m_fType, m_ticksMin, m_zoom);
				LogUtil1.LogEntryCoded(206, 3,
					m_xvWidth, m_pixelsAtEnd, m_Treb.xNoteNext);

				LogUtil1.LogEntryCoded(206, 4,
					m_faLyric.Name, m_faLyric.Size, m_faLyric.CharSet);
			}

			// Returns false before taking the canvas when m_iTrack exceeds the count from
			// g.Tracks.
			if (m_iTrack > ((ITracks) g.Tracks).Count()) {
				return fDrewSomething;
			}

			m_canvas = canvas;
			
			bool fPrevErrOnce = ErrMgr.ReportingErrOnce();
			// During the pass each error is reported only once; the previous setting is restored
			// before returning.
			ErrMgr.ReportErrOnlyOnce(true);
			{
				// Alt staffs and tracks at 0 or below draw nothing and return false.
				if ((m_fType & STAFF_Alt) == 0 && m_iTrack > 0) {
					
					MidiEvent ev = FirstEventAtOrAfter(ticksStart);
					m_evScan = ev;
					// With no event at or after ticksStart, the end flag is set up front so the
					// scan loop is skipped.
					if (ev == null) {
						m_flagsDraw |= FDRAW_EndOfNotes;
						m_ticksEvScan = -1;
					} else {
						int e;
						m_ticksEvScan = ((IMidiEvent) ev).GetTicks(out e);
					}

					m_ticksPrev = m_ticksEvScan;

					m_st.RecordInit(m_form, (int) m_xvWidth, m_zoomX, false);

					SetStaffStyle();
					
					m_yvLayoutTop = m_yv1Staff;
					m_yvLayoutBottom = m_yv2Staff;

					// If we're in justify, change its scaling.
					int flagsDraw = m_flagsDraw;
					// m_xvPixelsJustify holds the width left over by a previous pass. It is
					// dropped unless justify is requested with a real stop tick. When it is at
					// most half the width the line is stretched: width 600 with 100 left gives
					// 600/500 = 1.2, so content ending at 500 reaches 600.
					if ((flagsDraw & FDRAW_Justify) == 0 || ticksStopAt == int.MaxValue) {
						m_xvPixelsJustify = 0;
					}
					if ((flagsDraw & FDRAW_Justify) != 0 && m_xvPixelsJustify > 0) {
						if (m_xvPixelsJustify > 0) {
							if (m_xvPixelsJustify * 2 <= m_xvWidth) {
								if (m_xvWidth > 0) {
									m_xScaleJustify = m_xvWidth / (m_xvWidth - m_xvPixelsJustify);
								}
							}
						} else {
							m_xScaleJustify = m_xvWidth / (m_xvWidth - m_xvPixelsJustify);
						}
					}

					#region SEEK_TO_TIMESIG
					int tsNumerator = 0;
					int tsDenominator = 0;
					int tsNumeratorPrev = 0;
					int tsDenominatorPrev = 0;
					int ticksPerMeasurePrev = 0;
					int ticksMeasureBefore = 0;
					int sigExtra = 0;
					bool fSigExtra = false;
					// Gets ticks per measure and the start tick of the measure containing
					// ticksStart; bar lines are counted from that measure start.
					TrkUtil.TrackTimeSig1(((ITracks) g.Tracks)[m_iTrack], ticksStart,
						ref tsNumerator, ref tsDenominator, ref m_ticksPerMeasureScan, ref m_ticksMeasurePrev, ref sigExtra, ref fSigExtra);
					m_ticksMeasureDrawn = m_ticksMeasurePrev;

					if (ticksStart > 0) {
						int ticksBefore = ticksStart - 1;

						TrkUtil.TrackTimeSig1(((ITracks) g.Tracks)[m_iTrack], ticksBefore,
							ref tsNumeratorPrev, ref tsDenominatorPrev, ref ticksPerMeasurePrev, ref ticksMeasureBefore, ref sigExtra, ref fSigExtra);
					}

					#endregion
					StaffDraw(canvas);

					// Prepares the per-string fret array before any column is built.
					m_gtr.InitStrings(ref m_rgStringFret);

					// Empties the hit-test list so only this pass's notes can be hovered.
					m_cNotes = 0;
					if ((m_flagsDraw & FDRAW_EndOfNotes) == 0) {
						// Scans one event at a time until the margin is hit, the scan reaches
						// ticksStopAt, or events run out.
						while (! m_fAtRightMargin) {
							this.ScanEvent();
							if (m_ticksPrev >= ticksStopAt || (m_flagsDraw & FDRAW_EndOfNotes) != 0) {
								break;
							}
						}
					}

					// A column still buffered when the margin stopped the scan is not drawn in
					// this pass.
					if (! m_fAtRightMargin && m_ticksPrev < m_ticksStopAt) {
						this.FlushStrings();
					}

					// posEnd starts as the tick of the last buffered note. Running out of events
					// turns it into MaxValue and records a (-1, -1) end entry in m_st.
					posEnd = m_ticksPrev;

					IMidiEvent value;
					int kindEnd;
					if ((value = m_evScan) == null || value.GetKind(out kindEnd) == 0xffff) {
						m_st.RecordXvOfTicks(-1, -1);
						posEnd = int.MaxValue;
					}

					int ticksMeasureDrawn = m_ticksMeasureDrawn;
					posLastMeasure = ticksMeasureDrawn;

					// For abortable draws, a margin stop reports the last bar's tick as posEnd.
					// The width right of the last bar is kept for the next pass's justify: width
					// 600 with the last bar at 520 leaves 80.
					if ((m_fType & STAFF_Draw1Abort) != 0) {
						if (m_fAtRightMargin) {
							posEnd = ticksMeasureDrawn;
						}
						if ((m_flagsDraw & FDRAW_EndOfNotes) != 0) {
							posEnd = int.MaxValue;
						} else {
							int ticksStopAtLocal = m_ticksStopAt;

							if (posEnd > ticksStopAtLocal) {
								posEnd = ticksStopAtLocal;
							}
						}

						float xvRemainder = m_xvWidth - m_xvMeasureDrawn;
						m_xvPixelsJustify = xvRemainder;

						if (xvRemainder < 0) {
							m_xvPixelsJustify = 0;
						}
					}

					if (posEnd == int.MaxValue) {
						posLastMeasure = int.MaxValue;
					}

					m_yvOffsetResult = 0;

					// Layout pass: the height is the span reached by strings and text, plus the
					// chord-label height, plus 75. The offset tells the caller how far the staff
					// sits below the layout top when chord labels take room above it.
					if ((m_flagsDraw & FDRAW_CalcLayout) != 0) {
						m_yvStaffHeight = (m_yvLayoutBottom - m_yvLayoutTop) + 
							m_yvHeightChordLabels + 75;

						if (m_yvHeightChordLabels > 0) {
							m_yvOffsetResult = m_yv1Staff - m_yvLayoutTop + 
								m_yvHeightChordLabels;
						}
					}

					// Returns false only when neither FDRAW_Drew nor FDRAW_AltDrew is set and all
					// notes were consumed; an unfinished pass returns true.
					if ((((m_flagsDraw & (FDRAW_Drew | FDRAW_AltDrew)) == 0)
							&& posEnd == int.MaxValue) == false) {
						fDrewSomething = true;
					}
				}
			}

			ErrMgr.ReportErrOnlyOnce(fPrevErrOnce);
			this.m_canvas = null;	// do not dangle
			return fDrewSomething;
		}

		public virtual void DrawResults1(
			ref float yzStaffHeightResult,
			ref float yzOffsetResult, 
			ref float yzTopClefLine,
			ref float yzBottomClefLine, ref int flags)
		{
			// Converts the last Draw1 and SetStaffStyle results to device units. The clef lines
			// are the top and bottom string lines: with top 0, zoom 2 and six strings they are 90
			// and 240.
			yzStaffHeightResult = (m_yvStaffHeight * m_zoomY);
			yzOffsetResult = (m_yvOffsetResult * m_zoomY);

			float yz1;
			float yz2;
			yz1 = m_yv1Staff;
			yzTopClefLine = (float) ((double) m_rcView.Top + (m_zoomY * yz1));
			yz2 = (m_iStringMax * 15) + m_yv1Staff;
			yzBottomClefLine = (float) ((double) m_rcView.Top + (m_zoomY * yz2));
			flags = 0;
		}

		public virtual float StaffHeight()
		{
			// Refreshes the style, but the returned height is the fixed 165 scaled by m_zoom
			// (247.5 at 1.5), whatever the string count.
			SetStaffStyle();

			return CPIXELS_HEIGHT * m_zoom;
		}

		public virtual void SetBarNums(int iBarNum, int cBars)
		{
			;
		}

		public virtual int GetBarNums()
		{
			return 0;
		}
		#endregion

		#region constructors
		public ViewTab()
		{
			m_st = new StaffTime();
			m_faLyric = new FontAttrs();
			m_zoom = 1;

			m_cNotes = 0;
			m_cNotesAlloc = 0;
			m_iNoteTargetPrev = -1;

			// Density 50 gives 12 pixels after a bar and 13 after a note.
			SetDensity(50);

			m_brushBg = Brushes.White;

			this.m_canvas = null;
		}
		#endregion

		#region myCode
		public void FretPropsChanged()
		{
			string labelInstrument = null;
			// Creates the tuning on first use, then reloads it from the instrument label of
			// m_iTrack and updates the string count that all geometry uses.
			if (m_gtr == null) {
				m_gtr = new GuitarTuning();
			}

			GuitarTuning.TrkLoadFretProps(m_iTrack, ref labelInstrument);
			m_gtr.LoadProps(labelInstrument);
			m_iStringMax = m_gtr.StringMax();
		}

		public int GetStaffType()
		{
			return m_fType;
		}

		public void SetNlenMinNote(int nlenMinNote)
		{
			this.m_nlenMinNote = nlenMinNote;
		}

		public void SetStaffStyle()
		{
			// Bit 12 of m_fType turns lyrics on. Strings run down from y 45 (highest index) in
			// steps of 15; six strings (m_iStringMax 5) put the bottom string at 120 and the staff
			// height at 150.
			m_fDrawLyrics = (m_fType >> STAFFSHIFT_Lyrics & 1) != 0;

			float yStaffTop;
			float yStaffHeight;
			float yStaffBottom;

			yStaffTop = 45;

			yStaffHeight = (m_iStringMax * 15) + yStaffTop;
			m_yv1Staff = yStaffTop;
			m_yv2Staff = yStaffHeight;

			yStaffBottom = yStaffHeight + 30;

			m_yvStaffHeight = yStaffBottom;
		}

		public void RecordRollback(bool fRecord)
		{
			m_st.RecordRollback(fRecord);
		}

		public int TicksOfXv(float xv)
		{
			return m_st.TicksOfXv((int) xv);
		}

		public float XvOfTicks(int ticks)
		{
			return m_st.XvOfTicks(ticks);
		}

		public float XvOfTicks1(int ticks)
		{
			return m_st.XvOfTicks1(ticks);
		}

		public void RecordXvOfTicks(float xNote, int ticksNote)
		{
			m_st.RecordXvOfTicks((int) xNote, ticksNote);
		}

		public void RecordXvOfTicks1(float xNote, int ticksNote)
		{
			m_st.RecordXvOfTicks((int) xNote, ticksNote);
		}

		public void ShowInsertionPoint(int ticksPos)
		{
			// Does nothing in piano key-handler mode or before a form is set.
			if (PageMgr.GetKeyHandler() != KEYHANDLER_PIANO && m_form != null) {
				float xvPos = m_st.XvOfTicks1(ticksPos);	// ticks to the left if not found
				
				{
					// Redraws only when the position moved: the old line is removed first, then
					// the new x is recorded even if it is not drawn.
					if (xvPos != m_xvPosLastDrawn) {
						this.HideInsertionPoint();
					
						m_xvPosLastDrawn = xvPos;
						if (xvPos > 0) {
							// Outside Draw1 there is no canvas, so a temporary Graphics is made on
							// the TrkTab and disposed afterwards; during Draw1 the drawing canvas
							// is used.
							bool fCreatedGraph = this.m_canvas == null;
							if (fCreatedGraph) {
								m_canvas = ((Control)m_formTrkTab).CreateGraphics();
							}

							float yvTop = m_yv1Staff;
							float yvBot = m_iStringMax * 15 + m_yv1Staff;
							// The line runs from 5 units above the top string to 5 below the
							// bottom string, at the unjustified x.
							UiDraw.InvertLine(m_canvas,
								(int) XZoomOfView(m_xvPosLastDrawn), (int) YZoomOfView(yvTop - 5),
								(int) XZoomOfView(m_xvPosLastDrawn), (int) YZoomOfView(yvBot + 5));

							if (fCreatedGraph) {
								PageMgr.Dispose(m_canvas);
								m_canvas = null;
							}
						}
					}
				}
			}
		}

		public void SelectionClear()
		{
			TrkTab trkTab = m_formTrkTab;
			// Re-shows the insertion point at the current song position when the TrkTab is
			// visible.
			if (trkTab != null && ((Control)trkTab).Visible) {
				ShowInsertionPoint(PosMgr.GetPosTicks());
			}
		}

		public void MouseDown(MouseEventArgs e)
		{
			int ticksNew;

			// Device x is divided by zoom only; rcView.Left is not subtracted.
			float x = e.X / m_zoomX;

			// With a multi-view handler active, clicking an unfocused view makes this track
			// active.
			if ((AddinMgr.g_handlerMultiView != null) && (! m_formTrkTab.ViewHasFocus(this))) {
				g.Core.SetTrackActive(m_iTrack);
			}

			if (e.Button == MouseButtons.Left) {
				TrkTab trkTab = m_formTrkTab;
				if (trkTab != null && ((Control)trkTab).Visible) {
					ShowInsertionPoint(PosMgr.GetPosTicks());
				}
				
				// Shows the caret at the clicked tick without moving the song position; MouseUp
				// commits it. The 17-unit shift lines the click up with column x.
				ticksNew = m_st.TicksOfXv((int) (x - 17));	// my 0 for cursor isn't at this pixel
				ShowInsertionPoint(ticksNew);
			}
		}

		public void MouseUp(MouseEventArgs e)
		{
			int ticksNew;
			float x;

			x = (e.X / m_zoomX);
			ticksNew = m_st.TicksOfXv((int) (x - 17));	// my 0 for cursor isn't at this pixel
			ShowInsertionPoint(ticksNew);
			// Sets the song position, so a press-and-drag ends at the release point.
			PosMgr.SetPosTicks(ticksNew);
		}

		public void MouseMove(MouseEventArgs e)
		{
			int iNote;
			int iNoteTargetPrev;
			int ticksNote;
			float x;
			float y;

			x = e.X / m_zoomX;
			y = e.Y / m_zoomY;

			// A tick is reported only inside the view's x range, between the top and bottom
			// strings, and when not playing or recording; elsewhere -1 is reported.
			if (x >= m_rcView.Left && x <= m_rcView.Right && 
					y >= m_yv1Staff && y <= m_yv2Staff && ! RecPlay.IsPlayingOrRecording()) {
				ticksNote = m_st.TicksOfXv((int) (x - 17));
				g.Core.MousePosTicks(ticksNote);

				// Swipe playback runs only for rightward motion: moving from tick 960 to 1200
				// plays the track's notes between them. The previous tick is kept when the pointer
				// leaves the staff.
				if (ticksNote > m_ticksPlayNotesPrev && SynthMgr.UIEnableSwipe && ! RecPlay.IsPlaying()) {
					SynthMgr.TrackPlayNotes(m_iTrack, m_ticksPlayNotesPrev, ticksNote);
				}
				m_ticksPlayNotesPrev = ticksNote;
			} else {
				g.Core.MousePosTicks(-1);
			}

			// With the edit keyboard visible, the previously hovered pitch is released before the
			// new one is highlighted, so at most one key shows as hovered.
			if (Kybd.IsEditFormVisible()) {
				iNote = NoteOfXY((int) x, (int) y);
				iNoteTargetPrev = m_iNoteTargetPrev;
				if (iNoteTargetPrev >= 0 && iNoteTargetPrev != iNote) {
					Kybd.Active().MouseOverKey(iNoteTargetPrev, false);
					m_iNoteTargetPrev = -1;
				}
				if (iNote >= 0) {
					Kybd.Active().MouseOverKey(iNote, true);
					m_iNoteTargetPrev = iNote;
				}
			}
		}

		public bool IsOverFinger(float x, float y)
		{
			bool fOverFinger;

			fOverFinger = false;
			// Two zones around the insertion point x: above y 18, x strictly between pos and
			// pos+30; above y 26, x within 4 units of pos+12. With pos 100, (110, 10) hits and
			// (135, 10) misses.
			if (y < 6 * 3 && Math.Abs(x - 15 - m_xvPosLastDrawn) < 15) {
				fOverFinger = true;
			} else if (y < 6 * 4 + 2 && Math.Abs(x - 12 - m_xvPosLastDrawn) < 12 / 3.0) {
				fOverFinger = true;
			}

			return fOverFinger;
		}

		public void BufMeasure(int ticksMeasure)
		{
			// Flushes the pending column first so its notes stay left of the bar. The bar is drawn
			// at the justified x, while m_xvMeasureDrawn keeps the unjustified x used later for
			// the leftover width.
			FlushStrings();

			float x;
			float xScaledJustify;
			float yv1;
			float yv2;

			x = m_Treb.xNoteNext;
			xScaledJustify = m_xScaleJustify * x;

			m_xvMeasureDrawn = m_Treb.xNoteNext;

			yv1 = m_yv1Staff;
			yv2 = m_yv2Staff;
			LineDrawWideOffset(xScaledJustify, yv1, xScaledJustify, yv2, 1, LDW_Vertical);
			x = m_Treb.xNoteNext + 15;
			m_Treb.xNoteNext = x;
			TestForRightMargin();

			m_ticksMeasureDrawn = ticksMeasure;
		}
		#endregion

		#region continuation
		private float XZoomOfView(double xv)
		{
			// View to device: Left 10, zoomX 1.5 and x 100 give 160; XViewOfZoom turns 160 back
			// into 100.
			return (float) ((double) m_rcView.Left + (m_zoomX * xv));
		}

		private float YZoomOfView(double yv)
		{
			return (float) ((double) m_rcView.Top + (m_zoomY * yv));
		}

		private float XViewOfZoom(double xz)
		{
			return (float) (((double) xz - m_rcView.Left) / m_zoomX);
		}

		private float YViewOfZoom(double yz)
		{
			return (float) (((double) yz - m_rcView.Top) / m_zoomY);
		}

		private float XJustify(float x)
		{
			return m_xScaleJustify * x;
		}

		private float XUnJustify(float xJust)
		{
			return xJust / m_xScaleJustify;	// 0 must map to 0
		}

		void SetTrebXNoteNext(float x)
		{
			m_Treb.xNoteNext = x;
		}

		float XNoteNextStaff()
		{
			return m_Treb.xNoteNext;
		}

		void SetMeasureTime(int ticks)
		{
			m_ticksMeasureDrawn = ticks;
		}

		private void BufNote(
			int iNote,
			int ticksNote
			)
		{
			LogUtil1.LogEntryCoded(206, 5, iNote, ticksNote, m_cBufNotes);

			// A gap larger than m_ticksMin from the previous note closes the current column, so
			// close notes stay stacked.
			if (Math.Abs(ticksNote - m_ticksPrev) > m_ticksMin) {
				this.FlushStrings();
			}

			// Draws every bar line between the current measure and the note. With measure length
			// 1920, last bar at 0 and a note at 4000, bars go at 1920 and 3840. No bars are drawn
			// once the note is at or past m_ticksStopAt.
			if (ticksNote >= m_ticksPerMeasureScan + m_ticksMeasureDrawn) {
				while (ticksNote < m_ticksStopAt) {
					this.BufMeasure(m_ticksPerMeasureScan + m_ticksMeasureDrawn);
					if (ticksNote < m_ticksPerMeasureScan + m_ticksMeasureDrawn) {
						break;
					}
				}
			}

			int x;
			int ubBufNotes = m_ubBufNotes;
			// Capacity grows by 10 whenever the count reaches m_ubBufNotes; the first note gets an
			// array of 10.
			if (m_cBufNotes >= ubBufNotes) {
				int ub = ubBufNotes + 10;
				m_ubBufNotes = ub;
				Array.Resize(ref m_rgBufNote, ub + 1);
			}

			// Finds the first slot holding a lower pitch, so the buffer stays highest first and
			// equal pitches go after existing ones.
			int i = 0;
			int cBufNotes = m_cBufNotes;
			if (0 < cBufNotes) {
				while (m_rgBufNote[i] >= iNote) {
					++i;
					if (i >= m_cBufNotes) {
						break;
					}
				}
			}

			// Shifts the tail up one slot: inserting 59 into [64, 60, 55] gives [64, 60, 59, 55].
			x = cBufNotes;
			int j = 1 + i;
			if (x >= j) {
				do {
					m_rgBufNote[x] = m_rgBufNote[x - 1];
					x--;
				} while (x >= j);	// push them all up to fill in the middle
			}
			m_rgBufNote[i] = iNote;
			m_cBufNotes++;

			// m_ticksPrev becomes the tick that FlushStrings records for this column.
			m_ticksPrev = ticksNote;
		}

		private void FlushStrings()
		{
			int i, j;
			string strLyric;
			float x = 0;
			float y;
			int ptempA = 0;
			int ptempB = 0;

			i = 0;
			// Maps each buffered pitch to a string and fret with m_rgStringFret; only pitches with
			// a valid string and fret enter the hit-test list.
			if (0 < m_cBufNotes) {
				do {
					m_gtr.MapNoteToStringAndFret(m_rgBufNote[i], ref ptempA, ref ptempB, 
						m_rgStringFret);
					LogUtil1.LogEntryCoded(206, 6, m_rgBufNote[i], ptempA, ptempB);
					if (ptempA >= 0 && ptempB >= 0) {
						this.AddNote((int) m_Treb.xNoteNext, ptempA, ptempB, m_rgBufNote[i]);
					}
					++i;
				} while (i < m_cBufNotes);
			}
			m_cBufNotes = 0;

			// Moves the column right if needed, so a pending lyric or chord label does not overlap
			// the previous one.
			MakeRoomForLyrics(m_ticksPrev);

			IFontAttrs fa;
			string strFigure;
			Graphics g;
			float widthFig = 0, heightFig = 0, heightText = 0;
			int iLast;

			fa = m_faLyric;

			strFigure = "1";

			g = m_canvasMeasure;
			if (g == null) {
				g = this.m_canvas;
			}

			// The height of a digit in the lyric font, in view units, is used to center fret
			// numbers on their lines.
			UiText.TextWidthHeight(strFigure, fa, g, ref heightFig);
			heightFig = heightFig / m_zoomY;

			j = 0;
			if (m_iStringMax >= 0) {
				i = 0;
				do {
					// String 0 is drawn lowest: with m_iStringMax 5, string 0 sits at y 120 and
					// string 5 at 45, each shifted up half a digit height.
					iLast = m_rgStringFret[i];
					LogUtil1.LogEntryCoded(206, 7, i, iLast);
					if (iLast >= 0) {
						x = m_Treb.xNoteNext;
						y = ((m_iStringMax - i) * 15) + m_yv1Staff - (heightFig * 0.5f);
						string t = System.Convert.ToString(iLast);
						MyDrawText(t, x, y, m_faLyric, MYTEXTFLAG_Justify | 
							MYTEXTFLAG_IgnoreSize, ref widthFig, ref heightText);
						// Each drawn fret records its x for m_ticksPrev, so mouse positions map
						// back to this column.
						m_st.RecordXvOfTicks((int) x, m_ticksPrev);
						m_rgStringFret[i] = -1;
						j = 1;
					}
					++i;
				} while (i <= m_iStringMax);
				if (j != 0) {
					// Lyrics are read without consuming before the chord-label read consumes every
					// entry up to m_ticksPrev; swapping the two calls would drop the lyric. Lyrics
					// and chords are shown only when at least one fret was drawn.
					strLyric = GetLyric(m_ticksPrev, true, false);
					if (! string.IsNullOrEmpty(strLyric)) {
						DrawLyric(strLyric, x);
					}
					strLyric = GetLyric(m_ticksPrev, false, true);
					if (! string.IsNullOrEmpty(strLyric)) {
						DrawChordLabel(x, ref strLyric);
					}
					// The next column starts 30 view units to the right.
					m_Treb.xNoteNext = 30 + m_Treb.xNoteNext;
				}
			}
			TestForRightMargin();
		}

		private void AddLyric(
			bool fLyric,
			string strVerses,
			int ticksEv
			)
		{
			int i;
			int j;
			i = m_cLyrics;
			j = i + 1;
			m_cLyrics = j;
			// Grows in steps of 10, and the first call sizes the array to 11. Entries stay in scan
			// order, which the tick cutoff in GetLyric relies on.
			if (j >= m_ubLyrics) {
				Array.Resize(ref m_rgLyrics, j + 10);
				m_ubLyrics = m_cLyrics + 10;
			}
			m_rgLyrics[i].fLyric = fLyric;
			m_rgLyrics[i].str = strVerses;
			m_rgLyrics[i].ticksEv = ticksEv;
		}

		private string GetLyric(int ticksEv, bool fLyric, bool fConsume)
		{
			int i;

			string str = "";
			i = m_iLyricConsume;
			// Walks from the consume index while entries are at or before ticksEv, joining those
			// of the requested kind with spaces. For entries (0,"la",lyric), (0,"C",chord),
			// (480,"di",lyric): GetLyric(0, true, false) gives "la", and GetLyric(0, false, true)
			// gives "C" and moves the consume index to 2. Returns "" when nothing matches.
			if (i < m_cLyrics) {
				do {
					if (m_rgLyrics[i].ticksEv > ticksEv) {
						break;
					}
					if (m_rgLyrics[i].fLyric == fLyric) {
						if (! String.IsNullOrEmpty(str)) {
							str += " ";
						}
						str += m_rgLyrics[i].str;
					}
					if (fConsume) {
						m_iLyricConsume = i + 1;
					}
					++i;
				} while (i < m_cLyrics);
			}
			return str;
		}

		private void MakeRoomForLyrics(int ticksEv)
		{
			float xvNoteNext;
			float xNew;

			xvNoteNext = m_Treb.xNoteNext;
			xNew = xvNoteNext;
			// Only pushes right. The lyric end applies only if a lyric is pending and the chord
			// end only if a chord label is pending; neither read consumes.
			if (! string.IsNullOrEmpty(GetLyric(ticksEv, true, false))) {
				if (xvNoteNext < m_xvEndPrevLyric) {
					xNew = m_xvEndPrevLyric;
				}
			}
			if (! string.IsNullOrEmpty(GetLyric(ticksEv, false, false)) && xNew < m_xvEndPrevChord) {
				xNew = m_xvEndPrevChord;
			}
			if (xvNoteNext < xNew) {
				m_Treb.xNoteNext = xNew;
			}
		}

		private void DrawLyric(string strVerses, float x1)
		{
			int i;
			float heightLyric;
			float yOffset;
			float x2;
			string strLyric;
			float widthLyric = 0;
			int iLineLyric;
			float widthLyricMaxThis = 0;
			float heightLyricsMax;
			bool fSyllableDone = false;
			float yOffsetBase;
			bool fSyllableDecorated = false;
			float heightDrawn = 0;

			// -1 asks for a default x near the start of the current slot.
			if (x1 == -1) {
				x1 = m_pixelsAfterBar / 2 + (m_Treb.xNoteNext - 10);
			}
			// Lyric lines start 11 units below the bottom string.
			yOffset = m_yv2Staff + 11;
			yOffsetBase = yOffset;

			if (this.m_form != null) {
				heightLyric = 0;

				// Draws verse lines m_iLineLyricMin through m_iLineLyricMax. An empty line ends
				// the loop, and a single space keeps its slot but draws nothing.
				i = m_iLineLyricMin;
				if (i <= m_iLineLyricMax) {
					iLineLyric = i + 1;
					do {
						strLyric = TrkUtil.GetLineFromStr(i, strVerses, ref fSyllableDone);
						if (String.IsNullOrEmpty(strLyric)) {	// done
							break;
						}

						if (strLyric != " ") {
							// The first non-blank line's height, plus 4 for decoration, spaces
							// every line.
							if (heightLyric == 0) {
								// didn't measure it yet
								IFontAttrs faLyric = m_faLyric;
								Graphics g = m_canvasMeasure;
								if (g == null) {
									g = m_canvas;
								}
								widthLyric = UiText.TextWidthHeight(strLyric, faLyric, g, ref heightLyric);
								
								widthLyric = widthLyric / m_zoomX;
								heightLyric = heightLyric / m_zoomY;
								heightLyric = heightLyric + CPIXEL_DECOR_LYRIC;
							}

							// Line i sits i line heights below the base, so a minimum line of 2
							// starts two lines down.
							yOffset = i * heightLyric + yOffsetBase;

							MyDrawText(strLyric, x1, yOffset, m_faLyric, MYTEXTFLAG_Justify, ref widthLyric, ref heightDrawn);

							yOffset = iLineLyric * heightLyric + yOffsetBase;

							if (widthLyric > widthLyricMaxThis) {
								widthLyricMaxThis = widthLyric;
							}
						}
						++i;
						++iLineLyric;
					} while(i <= m_iLineLyricMax);
				}

				// Keep an eye on height too.
				heightLyricsMax = yOffset - yOffsetBase;
				if (heightLyricsMax > m_yvHeightLyricsMax) {
					m_yvHeightLyricsMax = heightLyricsMax;
				}
			} else {
				// Without a form, only the first verse line is drawn.
				string strLine = TrkUtil.GetLineFromStr(0, strVerses, ref fSyllableDecorated);
				MyDrawText(strLine, x1, yOffset, m_faLyric, MYTEXTFLAG_Justify, ref widthLyricMaxThis, ref heightDrawn);
			}

			// End of this lyric for later overlap checks: with m_pixelsAfterNote 13 and a 40-unit
			// line at x1 100, it ends at 100 + 40 + 6 + 7 = 153.
			x2 = m_pixelsAfterNote / 2 + (widthLyricMaxThis) + x1 + 7;

			m_xvEndPrevLyric = x2;
		}

		private void DrawChordLabel(float x, ref string strChord)
		{
			if (! string.IsNullOrEmpty(strChord)) {
				// By default y is 25 above the top string; printer output uses the stored
				// m_yvChordLabels and the hidden tool window uses the top string line.
				float yOffset = m_yv1Staff - YOFFSET_CHORD_LABEL;
				if (m_fToPrinter) {
					yOffset = m_yvChordLabels;
				}
				if (m_fToHidden) {
					yOffset = m_yv1Staff;
				}
				float widthChord = 0, heightChord = 0;
				MyDrawText(strChord, x, yOffset, m_faLyric, MYTEXTFLAG_Justify, ref widthChord, ref heightChord);
				if ((m_flagsDraw & FDRAW_CalcLayout) != 0 && heightChord > m_yvHeightChordLabels) {
					m_yvHeightChordLabels = heightChord;
				}
				// The next chord may start half the note spacing plus 9 past this label's x; the
				// label's width is not included.
				float xEnd = m_pixelsAfterNote / 2 + x;
				m_xvEndPrevChord = xEnd + 9;
			}
		}

		private void MyTextSize(string strChord, IFontAttrs fa, ref float widthText, ref float heightText)
		{
			Graphics g;
			// Measures on the measuring canvas if present, otherwise on the drawing canvas, and
			// converts the result to view units.
			Graphics g1 = m_canvasMeasure;
			if (g1 != null) {
				g = g1;
			}
			else {
				g = m_canvas;
			}
			widthText = UiText.TextWidthHeight(strChord, fa, g, ref heightText);
			widthText = widthText / m_zoomX;
			heightText = heightText / m_zoomY;
		}

		private void MyDrawText(string strText, float x, float y, IFontAttrs fa, int flags, ref float widthText, ref float heightText)
		{
			float xDev;
			float yDev;
			float xRel;

			// x is justified when asked, then both coordinates become device pixels; y is never
			// justified.
			if ((flags & MYTEXTFLAG_Justify) != 0) {
				xDev = m_xScaleJustify * x;
			} else {
				xDev = x;
			}

			xRel = (float)(m_rcView.Left + (m_zoomX * xDev));
			yDev = (float)(m_rcView.Top + (m_zoomY * y));

			UiText.DrawTextBlack(strText, ((int)xRel), ((int)yDev), fa, m_canvas);

			// see if we still need to measure it, now for height at least.

			if ((flags & MYTEXTFLAG_IgnoreSize) == 0 || (flags & MYTEXTFLAG_UpdateLayoutBottom) != 0 ||
					(m_flagsDraw & FDRAW_CalcLayout) != 0) {

				// Measures unless IgnoreSize is set with neither UpdateLayoutBottom nor a layout
				// pass. In a layout pass the text's bottom extends m_yvLayoutBottom.
				MyTextSize(strText, fa, ref widthText, ref heightText);

				if ((m_flagsDraw & FDRAW_CalcLayout) != 0) {
					float yBottom = heightText + y;
						if (yBottom > m_yvLayoutBottom) {
							m_yvLayoutBottom = yBottom;
						}
				}
			}
		}

		private void MyDrawText(string strText, float x, float y, IFontAttrs fa, int flags, ref float widthText)
		{
			float heightText = 0;

			this.MyDrawText(strText, x, y, fa, flags, ref widthText, ref heightText);
		}

		private void MyDrawText(string strText, float x, float y, IFontAttrs fa, int flags)
		{
			float heightText = 0;
			float widthText = 0;

			// This overload always adds IgnoreSize, so it measures only in layout passes.
			this.MyDrawText(strText, x, y, fa, flags | MYTEXTFLAG_IgnoreSize, ref widthText, ref heightText);
		}
		#endregion

		#region drawing
		private void LineDrawWide(float x1, float y1, float x2, float y2, 
			int iWidth, int flags)
		{
			LineDrawWideOffset(x1, y1, x2, y2, iWidth, flags);
		}

		private void LineDrawWideOffset(float x1, float y1, float x2, float y2,
			int iWidth, int flags)
		{
			// For one-pixel lines, both ends are converted to device pixels and drawn with the
			// shared black pen.
			if (iWidth == 1) {
				float yDev2 = (float)((double)m_rcView.Top + (m_zoomY * y2));
				float xDev2 = (float)((double)m_rcView.Left + (m_zoomX * x2));
				float yDev1 = (float)((double)m_rcView.Top + (m_zoomY * y1));
				float xDev1 = (float)((double)m_rcView.Left + (m_zoomX * x1));
				m_canvas.DrawLine(Pens.Black, xDev1, yDev1, xDev2, yDev2);
			} else {
				Pen pen = new Pen(Color.Black, m_zoomX * iWidth);
				pen.SetLineCap(LineCap.Square, LineCap.Square, DashCap.Flat);

				float yDev2 = (float)((double)m_rcView.Top + (m_zoomY * y2));
				float xDev2 = (float)((double)m_rcView.Left + (m_zoomX * x2));
				float yDev1 = (float)((double)m_rcView.Top + (m_zoomY * y1));
				float xDev1 = (float)((double)m_rcView.Left + (m_zoomX * x1));
				m_canvas.DrawLine(Pens.Black, xDev1, yDev1, xDev2, yDev2);

				if (pen != null) {
					pen.Dispose();
				}
			}
		}
		#endregion

		#region tab
		private void ScanEvent()
		{
			// process MidiEvent m_evScan
			MidiEvent ev;
			int ticksEv;
			int kind;
			int p1;
			string strTemp;
			int zoomCode;
			int numerator;
			int denominator;
			char ch0;
			bool fAddLyric;

			ev = m_evScan;
			int e;
			// A null event or the end kind sets the end flag, which stops the caller's loop.
			if (ev == null || ((IMidiEvent) ev).GetKind(out e) == 0xffff) {	// no more events/notes
				m_flagsDraw |= FDRAW_EndOfNotes;
				return;
			}

			IMidiEvent evScan = m_evScan;
			ticksEv = evScan.GetTicks(out e);
			kind = evScan.GetKind(out e);
			LogUtil1.LogEntryCoded(206, 4, ticksEv, kind, TrkUtil.Symbolic(this.m_evScan));

			if (kind == MidiEvent_kindSeqSpecific) {
				zoomCode = evScan.SeqSpecificKind();
				// APP_Lyric entries become chord labels, with the first 3 characters of the string
				// dropped.
				if (zoomCode == APP_Lyric) {	// text and label events can also be lyrics or chordlabels
					strTemp = evScan.GetStringParam(out e).Substring(3);
					// m_ticksEvScan equals this event's tick here, because it was set when the
					// scan reached this event.
					AddLyric(false, strTemp, m_ticksEvScan);
				} else if (zoomCode == APP_TimeToBar) {
					// A bar marker closes the column and draws a bar at the event tick.
					FlushStrings();
					m_ticksMeasurePrev = ticksEv;
					BufMeasure(ticksEv);
				}
			} else if (kind == MidiEvent_kindNoteOn) {
				p1 = evScan.GetP1(out e);
				// The note-on pitch goes into the column buffer; BufNote decides when it is drawn.
				this.BufNote(p1, ticksEv);
			} else if (m_fDrawLyrics && (kind == MidiEvent_kindText || 
					kind == MidiEvent_kindLyric)) {
				fAddLyric = true;
				if (kind == MidiEvent_kindText) {
					// a leading slash or backslash marks text as a lyric; strip it off.
					// At the start of the track only marked text counts.
					strTemp = evScan.GetStringParam(out e);
					ch0 = (char) StrUtl.IffIn(strTemp, 0);
					if (ch0 == '\\' || ch0 == '/') {
						strTemp = StrUtl.Skip(strTemp, 1);
					} else if (ticksEv == 0) {
						fAddLyric = false;
					}
				} else {
					strTemp = TrkUtil.LyricOfEvent(m_evScan);
				}

				// A lone CR or LF is not added.
				if (fAddLyric && strTemp.Length == 1) {
					ch0 = (char) StrUtl.IffIn(strTemp, 0);
					if (ch0 == '\r' || ch0 == '\n') {
						fAddLyric = false;
					}
				}

				if (fAddLyric) {
					AddLyric(true, strTemp, m_ticksEvScan);
				}
			} else if (kind == MidiEvent_kindTimeSignature) {
				string temp = evScan.GetStringParam(out e);
				// The numerator is byte 0 and the denominator is 2 to the power of byte 1, so 6
				// and 3 give 6/8. The bar is drawn with the old measure length before the new one
				// applies.
				numerator = StrUtl.IffIn(temp, 0);
				denominator = 1 << StrUtl.IffIn(temp, 1);
				FlushStrings();
				BufMeasure(ticksEv);
				m_ticksPerMeasureScan = TrkUtil.TicksPerMeasureNumDenom(numerator, denominator);
				m_ticksMeasurePrev = ticksEv;	// at measure line instead of note
			}

			// advance to next event, flag if none
			if ((m_flagsDraw & FDRAW_EndOfNotes) == 0) {
				// m_ticksEvScan follows the new event only when the advance succeeds.
				if (TrkUtil.EvAdvanceToNextEvent(ref m_evScan)) {
					ticksEv = ((IMidiEvent) m_evScan).GetTicks(out e);
					m_ticksEvScan = ticksEv;
				}
			}
		}

		private void SetEndOfNotes()
		{
			m_flagsDraw |= FDRAW_EndOfNotes;	// nothing more to do, don't call us again
		}

		private void HideInsertionPoint()
		{
			float yvTop;
			float yvBot;
			float xvPos;
			bool fCreatedGraph;

			// Draws InvertLine again at the recorded x, over the same extent ShowInsertionPoint
			// uses, then marks the line hidden with -1. Outside Draw1 a temporary Graphics is
			// used.
			if (m_xvPosLastDrawn >= 0) {
				fCreatedGraph = this.m_canvas == null; 
				if (fCreatedGraph) {
					m_canvas = ((Control)m_formTrkTab).CreateGraphics();
				}

				if (m_xvPosLastDrawn >= 0) {
					yvTop = m_yv1Staff;
					yvBot = m_iStringMax * CPIXELS_BETWEEN_STRINGS + m_yv1Staff + 5;
					xvPos = m_xvPosLastDrawn;
					yvTop -= 5;

					float x = (float) (m_rcView.Left + (m_zoomX * xvPos));
					float yBottom = (float) ((double) m_rcView.Top + (m_zoomY * yvBot));
					float yTop = (float) ((double) m_rcView.Top + (m_zoomY * yvTop));
					float xRight = (float) (m_rcView.Left + (m_zoomX * xvPos));

					UiDraw.InvertLine(m_canvas, (int) xRight, (int) yTop, (int) x, (int) yBottom);

					m_xvPosLastDrawn = -1;
				}

				if (fCreatedGraph) {
					PageMgr.Dispose(m_canvas);
					m_canvas = null;
				}
			}
		}

		private MidiEvent FirstEventAtOrAfter(int ticks)
		{
			// Tick 0 starts from the track's first event.
			if (ticks == 0) {
				return TrkUtil.TrackFirstEvent(m_iTrack);
			}

			return TrkUtil.TrackFirstEventAtOrAfter(m_iTrack, ticks);
		}

		private void StaffLines(
			Graphics canvas,
			float x1,
			float y1,
			float x2,
			float y2
			)
		{
			int i;
			int max;
			float yOffset;
			float yDev;
			float xDev;
			float xRel;
			float yRel;
			float yRel1;

			// Draws the bounding rectangle, then one horizontal line per string from x1 to x2,
			// with the highest index at the top.
			yRel = (float)(m_rcView.Top + (m_zoomY * y1));
			xRel = (float)(m_rcView.Left + (m_zoomX * x1));

			canvas.DrawRectangle(Pens.Black, xRel, yRel, m_zoomX * (x2 - x1), m_zoomY * (y2 - y1));

			i = 0;
			max = m_iStringMax;
			if (i <= m_iStringMax) {
				do {
					yOffset = m_yv1Staff + ((max - i) * CPIXELS_BETWEEN_STRINGS);
					yRel1 = (float) (m_rcView.Top + (m_zoomY * yOffset));
					xDev = (float) (m_rcView.Left + (m_zoomX * x2));
					yDev = (float) (m_rcView.Top + (m_zoomY * yOffset));
					xRel = (float) (m_rcView.Left + (m_zoomX * x1));
					canvas.DrawLine(Pens.Black, xRel, yDev, xDev, yRel1);

					++i;
					max = m_iStringMax;
				} while (i <= max);
			}
		}

		private float YvOfString(int iString)
		{
			// Same formula FlushStrings uses: string m_iStringMax sits at m_yv1Staff and string 0
			// lowest.
			return (m_iStringMax - iString) * 15.0f + m_yv1Staff;
		}

		private bool TestForRightMargin()
		{
			// Unless bit 0x20000000 of m_flagsDraw is set, the margin is reached when the next x
			// plus the reserve exceeds the width. With reserve 50 and width 600, any x above 550
			// hits it. Once set, the flag stays until the next Draw1.
			if ((m_flagsDraw & 0x20000000) == 0) {
				float xRight = m_Treb.xNoteNext;
				if (m_pixelsAtEnd + xRight > m_xvWidth) {
					m_fAtRightMargin = true;
				}
			}
			return m_fAtRightMargin;
		}

		private void BufMeasureTimeSig(int ticksMeasure, int tsNumerator, int tsDenominator)
		{
			BufMeasure(ticksMeasure);
		}

		private void AddNote(int xv, int iString, int iFret, int iNote)
		{
			float yv;
			int cNotesAlloc;
			int rgNoteAttrSiz;

			cNotesAlloc = m_cNotesAlloc;
			// Grows in steps of 10. Stores the unjustified column x, the string line y and the
			// pitch for NoteOfXY.
			if (m_cNotes >= cNotesAlloc) {
				rgNoteAttrSiz = cNotesAlloc + 10;
				m_cNotesAlloc = rgNoteAttrSiz;
				Array.Resize<NOTEATTR>(ref m_rgNoteAttr, rgNoteAttrSiz);
			}

			m_rgNoteAttr[this.m_cNotes].xv = xv;
			yv = (m_iStringMax - iString) * 15 + m_yv1Staff;
			m_rgNoteAttr[this.m_cNotes].yv = (int)yv;
			m_rgNoteAttr[this.m_cNotes].iNote = iNote;
			++m_cNotes;
		}

		private int NoteOfXY(int xv, int yv)
		{
			int i;

			i = 0;
			// Returns the pitch of the first note whose point, shifted 13 units right, is within 6
			// units each way. A note at (200, 60) is hit for x 207..219 and y 54..66; returns -1
			// if none.
			if (0 < m_cNotes) {
				do {
					if(Math.Abs(xv - m_rgNoteAttr[i].xv - 13) < 7
							&& Math.Abs(yv - m_rgNoteAttr[i].yv) < 7) {
						return m_rgNoteAttr[i].iNote;
					}
					++i;
				} while (i < m_cNotes);
			}
			return -1;
		}
		#endregion
	}
}
