/*
 * Declares the shared state of the Core editing form, which also receives native events. Most of
 * it is static: layout constants, parallel lookup tables for toolbar tools and mixer columns,
 * timer-hook bit flags, and fields tracking the transport, VU meter, mixer grid, faders and
 * track-notes view. The constructor builds the designer controls first and then runs
 * AfterConstructed. If either step throws, the constructor disposes the base class before the
 * exception propagates. A private helper disposes the designer component container when one
 * exists.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using addUtil;
using AsNative;
using AsBase;
using asUiCtrls;
using IAddins;

namespace astudio
  {
  public partial class Core : IAsEditForm, IAsNativeEventHandler 
    {
    #region Consts
    
    /// <summary>
    /// Minimum height of the core form in pixels: 27&lt;&lt;4 = 27*16 = 432.
    /// </summary>
    public static int YPIXELS_MIN_CORE_HEIGHT = (27<<4);
    public static string SZ_path = "path";
    
    /// <summary>
    /// Key strings for tracks and volume settings; the public ones can be read by other classes.
    /// </summary>
    public static string SZ_track  = "track";
    public static string SZ_VolMaster = "VolMaster";
    public static string SZ_VolAudio = "VolAudio";
    public static string SZ_VolSyn = "VolSyn";
    public static string SZ_VolMon = "VolMon";
    public static int VUDRAW_ShowSpikeLine;
    public static int VUDRAW_PreserveSpike;
    /// <summary>
    /// Private key strings. "on" and "On" differ only in case and are kept as separate constants.
    /// </summary>
    private static string SZ_solo   = "solo";
    private static string SZ_on     = "on";
    private static string SZ_CapOn     = "On";
    private static string SZ_mute   = "mute";
    private static string SZ_SmpteOffset = "SmpteOffset";
    private static string SZ_top     = "top";
    private static string SZ_left    = "left";
    private static string SZ_cx      = "cx";
    private static string SZ_cy      = "cy";
    private static string SZ_delayC = "delayC";
    private static string SZ_delayT = "delayT";
    private static string SZ_col = "col";
    private static string SZ_AudioLag = "AudioLag";

    static int vbFakeMaximize = -1;

    /// <summary>
    /// Length of a VU spike in milliseconds: ((1&lt;&lt;10)-(1&lt;&lt;6))/2 = (1024-64)/2 = 480.
    /// </summary>
    static int MSEC_VuSpike = ((1<<10)-(1<<6))/2;
    /// <summary>
    /// Mouse action codes ordered -1, 0, 1, so down, scroll and up can be compared by sign or
    /// order.
    /// </summary>
    static int ACTION_MouseDown  = -1;
    static int ACTION_Scroll     =  0;
    static int ACTION_MouseUp    =  1;

    /// <summary>
    /// Tape buttons sit 1&lt;&lt;4 = 16 pixels from the top. The mixer picture starts 26 pixels
    /// lower, at 42.
    /// </summary>
    static int YTOP_TAPEBTN = (1<<4);
    static int YTOP_MIXRPICT = YTOP_TAPEBTN+26;

    static int TOOL_WIDTH_PIXELS = 18;

    /// <summary>
    /// Tool indices run 0 through 10 with no gaps, so TOOL_COUNT comes to 11. Each index selects an
    /// entry by position in m_rgToolIds and m_rgToolImgs.
    /// </summary>
    static int TOOL_Tempo       = 0;
    static int TOOL_Met         = 1;
    static int TOOL_Sync        = 2;
    static int TOOL_fx          = 3;
    static int TOOL_PortSettings= 4;
    static int TOOL_TrkNotes    = 5;
    static int TOOL_Swipe       = 6;
    static int TOOL_SynthProps  = 7;
    static int TOOL_EchoSyn     = 8;
    static int TOOL_Ctrl        = 9;
    static int TOOL_Help        = 10;
    static int TOOL_COUNT       = TOOL_Help+1;

    /// <summary>
    /// Resource ids laid out parallel to the TOOL_ indices, eleven entries. Adding, removing or
    /// reordering a tool means changing this table, m_rgToolImgs and the constants together, or
    /// indices will point at the wrong tool.
    /// </summary>
    static short[] m_rgToolIds = 
        { AMR.IdTool_Tempo, 
            AMR.IdTool_Met,   
            AMR.IdTool_Sync,        
            AMR.IdTool_fx,
            AMR.IdTool_PortSettings,
            AMR.IdTool_TrkNotes,
            AMR.IdTool_Swipe,
            AMR.IdTool_SynthProps,
            AMR.IdTool_EchoSyn,
            AMR.IdTool_Ctrl,
            AMR.IdTool_Help
        };

    /// <summary>
    /// Image index for each tool, equal to the tool's own index: entry 3 is TOOL_fx, which is 3.
    /// Images must therefore be stored in the same order as the tools.
    /// </summary>
    static short[] m_rgToolImgs = 
        { (short)TOOL_Tempo,
            (short)TOOL_Met,
            (short)TOOL_Sync,
            (short)TOOL_fx,
            (short)TOOL_PortSettings,
            (short)TOOL_TrkNotes,
            (short)TOOL_Swipe,
            (short)TOOL_SynthProps,
            (short)TOOL_EchoSyn,
            (short)TOOL_Ctrl,
            (short)TOOL_Help
        };

    /// <summary>
    /// Twelve mixer column headers, matching ITRKCOL_ICON (0) through ITRKCOL_Notes (11) by
    /// position. ITRKCOL_Name and ITRKCOL_On use literal strings; the other columns come from AMR.
    /// </summary>
    static string[] m_rgColMixrNames =
        {
        AMR.S_col_trk,
        "name",
        AMR.S_col_kind,
        "on",
        AMR.S_col_device,
        AMR.S_col_chan,
        AMR.S_col_program,
        AMR.S_col_vol,
        AMR.S_col_pan,
        AMR.S_col_fx,
        AMR.S_col_Offset,
        AMR.S_col_notes
        };

    /// <summary>
    /// The two "Prev" indices start at -1, a value no tool index from 0 to 10 can take.
    /// </summary>
    static int m_cToolsVisible = 0;
    static int m_iToolMousePrev = -1;
    static int m_iToolMouseTipPrev = -1;
    #endregion Consts

    #region Ui
    public System.Windows.Forms.Button CmdStartRewireSlaveApps;
    public System.Windows.Forms.ComboBox ComboAutomation;
    /// <summary>
    /// Tempo and time-signature values read at the current position, stored as shorts except the
    /// time signature.
    /// </summary>
    static short m_bpmTempoDisplayed;
    static short m_nlenTempoBeat;
    static short m_bpqTempoAtCurPos;
    static int m_dwTimeSigAtCurPos;

    #endregion Ui

    #region Brushes 

    /// <summary>
    /// Fill colours for the active track, inactive tracks and the background. These are instance
    /// fields, so each Core instance creates its own SolidBrush objects.
    /// </summary>
    Brush m_brBgActiveTrack  = new SolidBrush(Color.FromArgb(200,190,230));
    Brush m_brBgInactiveTrack  = new SolidBrush(Color.FromArgb(215,215,215));
    Brush m_brBackground = new SolidBrush(Color.FromArgb(230,230,230));

    #endregion Brushes

    #region Statuses
    static int m_timeGetTime;
    static int m_iMenuBarLater = 0;
    static object m_oMenuItemLater;

    static int m_maskTimerHook;
    static int m_msecTimerInterval;
    static int    m_OneSecondCountdown;
    /// <summary>
    /// Starts at 64 before any CPU usage has been measured.
    /// </summary>
    static int m_maxRecentCpuUsage = 64;
    static int m_timePrevControllers;

    /// <summary>
    /// Each mask is a distinct single bit, 1 through 1&lt;&lt;10 = 1024. They can be OR-ed together
    /// into m_maskTimerHook and tested one at a time with AND.
    /// </summary>
    public static int TIMERMASK_WaveMgr = (1);
    public static int TIMERMASK_Ptools = (1<<1);
    public static int TIMERMASK_Autom = (1<<2);
    public static int TIMERMASK_MixrFader = (1<<3);
    public static int TIMERMASK_PromptTrackSynth = (1<<4);
    public static int TIMERMASK_US428 = (1<<5);
    public static int TIMERMASK_LogMidi = (1<<6);
    public static int TIMERMASK_StaffScrollSelect = (1<<7);
    public static int TIMERMASK_PausePlaylist = (1<<8);
    public static int TIMERMASK_Latency = (1<<9);
    public static int TIMERMASK_DevAddedRemoved = (1<<10);

    static int m_msecDevAddedRemoved;

    /// <summary>
    /// Previous flag values, kept so later checks can compare against them.
    /// </summary>
    static int m_flagsPrevMet;
    static int m_flagsPrevRtas;
    static int m_flagsPrevRecording;
    static int m_flagsPrevPlaying;
    static int m_flagsPrevStartEndRecPlayLoop;

    #endregion Statuses

    #region Local variables

    #region Ui vars

    static bool m_fLoaded;

    // Transport
    static bool m_fVolScrollActive = false;

    // VU
    static bool m_fShowMasterVu;
    static bool m_fBigPosVisible;

    /// <summary>
    /// Starts false; a flag for whether the timer is currently running.
    /// </summary>
    static bool m_fInTimer = false;

    // track
    static int m_iTrackActive = 0;
    static int m_iKindTrackActive;
    static int m_nChanActiveTrack;

    #region VU

    static int m_msecVuMasterSpike;
    static int m_widthVuMaster;
    static int m_heightVuMaster;
    static int m_xRightVuPlayMaster;
    static bool m_fVuPlayDrawn;

    #endregion VU

    static int m_iPercentProgressPrev;

    // Volume control
    static int m_iVolValPrev;
    static string SZ_sndvol32Exe;
    static string SZ_sndvolExe;
    static Mxline m_pformMxline;
    static Process m_procSndVol;
    static Process m_procSndVolRec;

    #endregion Ui Vars

    static bool m_fIgnoreEvents;

    static bool m_fIgnoreComboListBoxClick;
    /// <summary>
    /// Boolean "OnStack" flags, each marking that a specific routine is already executing.
    /// </summary>
    static bool m_fSetMixrHeightOnStack;
    static bool m_MixrPictMouseMove_OnStack;
    static bool m_fMixrTracks = false;

    static int m_maskShowFields;
    static int m_ypixelsForMixr;
    static int m_maskUpdate1;
    static bool m_fDoUpdatesOnStack;
    /// <summary>
    /// Counters that start at 0. Names suggest updates and track-note redraws are deferred while
    /// they are non-zero; only the declarations are visible here.
    /// </summary>
    static int m_cUpdatesFrozen = 0;
    static int m_cTrkNotesFrozen = 0;

    static int m_iViewStateCur;
    /// <summary>
    /// The next view state starts as AMR.S_unknownViewState, unlike m_iViewStateCur, which defaults
    /// to 0.
    /// </summary>
    static int m_iViewStateNext = AMR.S_unknownViewState;

    static bool m_fIgnoreCueClick = false;
    static bool m_fIgnoreTrackComboClick;

    static int m_iChan;


    /// <summary>
    /// Combo-list state uses the PLS_ values: 0 means none, and 1 to 3 name the field being set
    /// (track kind, audio input device, channel).
    /// </summary>
    static int m_iStateComboListBox = 0;
    static int PLS_NONE = 0;
    static int PLS_InSetTrackKind = 1;
    static int PLS_InSetAudioInDevice = 2;
    static int PLS_InSetChan = 3;
    static int m_iTrackComboListBox;
    static int m_iColSlider;
    static int m_iTrackSlider;
    /// <summary>
    /// Starts at (1&lt;&lt;30)-1 = 1073741823, a very large value.
    /// </summary>
    static int m_yTopCountdown=((1<<30)-1);
    #region Track Notes Dialog

    static int m_xTrkNotesCursorOld;
    /// <summary>
    /// -1 is used as "no previous track", since valid track indices start at 0.
    /// </summary>
    static int m_iTrackTrkNotesPrev = -1;
    static int m_ticksTrkNotesPrev;
    static bool m_fTrkNotesEditMenuEnabled;
    static bool m_fTrkNotesDurationChanged;
    static bool m_fTrkNotesVisible;
    static int m_msecLeftTrkNotes;
    static int m_msecWidthTrkNotes;
    static int m_ticksLeftTrkNotes;
    static int m_ticksRightTrkNotes;
    static int m_ticksPerMeasureTrkNotes;
    /// <summary>
    /// Pixel-per-tick and pixel-per-millisecond scales for the track-notes view, kept as doubles so
    /// fractional scales are not truncated.
    /// </summary>
    static double m_dPixelsPerTickTrkNotes;
    static double m_dPixelsPerMsecTrkNotes;
    static int m_iTrackMeasureGridTrkNotes;
    static int m_iTrackSelTrkNotes;
    static int m_ticksSelStartTrkNotes;
    static int m_ticksSelEndTrkNotes;
    static bool m_fSelHilitedTrkNotes;

    #endregion Track Notes Dialog
    #endregion Local variables

    #region Global vars manipulated
    /// <summary>
    /// CPOINT_MAX = 128 sets the length of m_rgMixinPaintAttr.
    /// </summary>
    static int CPOINT_MAX = 128;
    


    
    /// <summary>
    /// Fixed array of 128 paint attributes, shared by every instance.
    /// </summary>
    public static typeMixinWavePaintAttr[] m_rgMixinPaintAttr = new  typeMixinWavePaintAttr[CPOINT_MAX];

    public static System.Drawing.Rectangle m_rcLedStatus;
    public static int C_LED = 0;
    public static int MIDILED_DisplayMask = (0);
    public static int CPIXELS_PER_ROW_MIXR = 18;

    public static int m_cpixelsComboListBoxFixed;
    public static int m_cpixelsComboListBoxVar;

    public static int m_iDlgTransposecSteps;
    public static int m_iDlgTransposeFlags;

    /// <summary>
    /// Mixer column indices are chained, each one equal to the previous plus one. ITRKCOL_NULL is
    /// -1, ICON is 0, Notes is 11 and ITRKCOL_MAX is 12. Inserting a column shifts every later
    /// index and needs a matching name in m_rgColMixrNames.
    /// </summary>
    public static int ITRKCOL_NULL = -1;
    public static int ITRKCOL_ICON = 0;
    public static int ITRKCOL_Name = ITRKCOL_ICON +1;
    public static int ITRKCOL_Kind = ITRKCOL_Name  +1;
    public static int ITRKCOL_On = ITRKCOL_Kind +1;
    public static int ITRKCOL_Device = ITRKCOL_On +1;
    public static int ITRKCOL_Chan = ITRKCOL_Device +1;
    public static int ITRKCOL_Program = ITRKCOL_Chan +1;
    public static int ITRKCOL_Vol = ITRKCOL_Program + 1;
    public static int ITRKCOL_Pan = ITRKCOL_Vol + 1;
    public static int ITRKCOL_fx = ITRKCOL_Pan + 1;
    public static int ITRKCOL_TimeShift = ITRKCOL_fx + 1;
    public static int ITRKCOL_Notes = ITRKCOL_TimeShift + 1;
    public static int ITRKCOL_MAX = ITRKCOL_Notes +1;
    /// <summary>
    /// ROWMAXMIXR_MAX = 10 sets the length of m_rgMixrRowAttr.
    /// </summary>
    public static int ROWMAXMIXR_MAX = 10;

    public static int PIXEL_FADER_MIN = 5;
    /// <summary>
    /// Minimum column width in pixels: 24.
    /// </summary>
    public static int MIXR_cxColMin = (24);
    public static int TMOUSE_Divider;
    /// <summary>
    /// The highest mixer column starts at ITRKCOL_Notes, which is 11.
    /// </summary>
    public static int m_iColMaxMixr = ITRKCOL_Notes;

    public static bool m_fMixrMouseDown;
    public static int m_iColMixrMouseDown;
    public static int m_lMixrPictTipPrev;
    /// <summary>
    /// Bit mask for tape buttons; 0 at start.
    /// </summary>
    public static int m_maskTapeMouseDown = 0;
    /// <summary>
    /// -1 is used as "no track", since valid track indices start at 0.
    /// </summary>
    public static int m_iTrackMenu = -1;

    /// <summary>
    /// One attribute entry for each of up to 10 mixer rows.
    /// </summary>
    public static MixrRowAttr[] m_rgMixrRowAttr 
      = new MixrRowAttr[ROWMAXMIXR_MAX];

    public static bool m_fShowingTrackFaders;
    public static bool m_fShowingTrackPanFaders;
    public static int m_iRowTrackingFader;
    public static int m_iColTrackingFader;
    /// <summary>
    /// The 127 in these names points to a 0 to 127 range; the declarations here do not enforce it.
    /// </summary>
    public static int m_iVal127TrackingFader; 
    public static int m_iVal127TrackingFaderPrev;
    public static int m_iFaderStableCountdown;
    public static int m_xMouseOffsetFader;
    public static int m_xVolPanPrev;
    public static int m_widthFaderDial;


    #region MIDI Led:
    public static int m_lMidiLedPrev;

    #endregion GuiMidiLed

    public static string m_szTimePos;

    public static int m_msecPrevUpdatePosText;
    public static int m_iStateEchoSyn = 0;


    /// <summary>
    /// One column attribute for each mixer column: ITRKCOL_MAX = 12 entries, indexed by the
    /// ITRKCOL_ constants.
    /// </summary>
    public static MixrColAttr[]  m_rgColMixr = new MixrColAttr[ITRKCOL_MAX];

    public static Button[] m_rgTapeBtn;
    public static int m_cColsMixr;
    public static int m_cyPerRowMixr;
    public static int m_cxMixrDivider;
    public static int m_iColMixrResize;
    public static int m_xColMixrResize;
    public static int m_iTrackTopMixr;
    public static int m_cTracksInMixrPict;
    public static int m_xLeftVolFaderCol;
    public static int m_xLeftPanFaderCol;
    #endregion Global vars manipulated

    #region VarsForLog

    #region MIDI LOG
    /// <summary>
    /// Log values taken from the previous pass, kept so the next pass can compare against them.
    /// </summary>
    static public int m_logprevFlagsLog;
    static public int m_logprevClkPosMsec;
    static public int m_logprevMsecEndRecPlay;


    #endregion /MIDI LOG
    #endregion /VarsForLog

    
    /// <summary>
    /// Builds the controls, then runs AfterConstructed. fSuccess becomes true only after both calls
    /// return, so an exception from either one takes the finally branch and calls the base class's
    /// Dispose(true). The exception itself is not caught and reaches the caller.
    /// </summary>
    public Core()
      {
        bool fSuccess = false;

        try
          {
            // Runs before AfterConstructed, so the designer control fields are already assigned
            // when AfterConstructed runs.
            InitializeComponent();

            AfterConstructed(); 
            fSuccess = true;
          }
      finally
        {
          // Reached only when InitializeComponent or AfterConstructed threw, leaving the form
          // partly built.
          if (!fSuccess)
              {
                base.Dispose(true);
              } 
        } // end try/finally
      }// end Core()


    #region Windows Form Designer generated code
    private System.Windows.Forms.Button AudioOutSrc;
    private System.Windows.Forms.TextBox TextTmp;

    public System.Windows.Forms.ComboBox ComboTrack;
    public System.Windows.Forms.PictureBox MixrPict;
    public System.Windows.Forms.Button CmdPosText;
    private System.Windows.Forms.TextBox HintLoopEdit;

    public System.Windows.Forms.Button TapeBtn_Rew;

    private System.Windows.Forms.Button CmdDur;
    private System.Windows.Forms.Button DeleteCue;
    private System.Windows.Forms.Button NewCue;
    private System.Windows.Forms.Label Status;
    private System.Windows.Forms.Label ProgressLabel;
    private System.Windows.Forms.Label CueLabel;
    private System.Windows.Forms.Button CmdMousePosText;
    private System.Windows.Forms.Button CmdExitLoopEdit;
    public System.Windows.Forms.Label LabelDur;
    public System.Windows.Forms.Label LabelPosText;
    public System.Windows.Forms.Label LabelPosStartEnd;
    public System.Windows.Forms.Label LabelBigPos;
    public System.Windows.Forms.HScrollBar PosScroll;
    private System.Windows.Forms.VScrollBar MixrScroll;

    private System.Windows.Forms.CheckBox CheckRecordMonitor;
    public Slider SliderVolMaster;
    public Slider SliderVolAudioMix;
    public Slider SliderVolSynth;
    public Slider SliderVolAudioOut;
    public Slider SliderSensitivity;

    public Slider SliderTmp;
    public Slider SliderRecordMonitor;
    private System.Windows.Forms.Label LabelQuality;
    private System.Windows.Forms.Label LabelFreeDisk1;
    private System.Windows.Forms.Label LabelFreeDisk2;
    private System.Windows.Forms.Label LabelRamUsage1;
    private System.Windows.Forms.Label LabelRamUsage2;
    private System.Windows.Forms.Label LabelCpu1;
    private System.Windows.Forms.Label LabelCpu2;
    private System.Windows.Forms.CheckBox CheckAutoScale;
    private System.Windows.Forms.ComboBox ComboListBox;
    private System.Windows.Forms.Button TapeBtn_SkipSong;
    private System.Windows.Forms.Button TapeBtn_Rec;
    private System.Windows.Forms.Button TapeBtn_Vu;
    private System.Windows.Forms.Button TapeBtn_Play;
    private System.Windows.Forms.PictureBox PictVuMaster;

    private System.Windows.Forms.ComboBox ComboCueList;
    private System.Windows.Forms.Button CmdAudioOut;
    private System.Windows.Forms.Button AudioInSrc;
    private System.Windows.Forms.Label LabelMousePosText;

    private System.Windows.Forms.CheckBox CheckAutoMixVol;

    private System.Windows.Forms.Label LabelVolMaster;
    private System.Windows.Forms.Label LabelVolAudioOut;
    private System.Windows.Forms.Label LabelVolSynth;
    private System.Windows.Forms.Button TapeBtn_Stop;
    private System.Windows.Forms.Button CmdEditTrack;
    private System.Windows.Forms.Button CmdStep;
    private System.Windows.Forms.Label TrackLabel;
    private System.Windows.Forms.PictureBox PictToolbar;
    private System.Windows.Forms.ToolTip ToolTip1;
    private System.Windows.Forms.PictureBox Progress;
    private System.ComponentModel.IContainer components;


    #region IDisposable Support
    /// <summary>
    /// Disposes the designer component container if one exists; does nothing when components is
    /// null.
    /// </summary>
    private void acor() {     
      System.ComponentModel.IContainer b = components;
      if(b != null) { b.Dispose(); }
    }
    #endregion IDisposable Support

    #endregion Windows Form Designer generated code
  } // end astudio.Core Winform decl

} // end astudio namespace
