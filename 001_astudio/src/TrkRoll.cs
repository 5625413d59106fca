/*
 * Hosts a vertical stack of ViewRoll note-grid views: one for the active track and one for each
 * loop shown beside it. A toolbar sets grid resolution, note duration, tuplet division, zoom,
 * snap-to-grid and note volume. Mouse, MIDI, edit and scroll requests go to the view at
 * m_iViewActive, or to every entry of m_rgView, which is sized to m_cView and is null when empty.
 * Layout1 sizes the form and the views area. VScrollScreenUpdateVal places the views one below
 * another by the screen scroll offset, and OnPaint draws a cached background bitmap and then each
 * view. Toolbar choices persist as registry settings and pass through DurationOfCombo to give grid
 * and note lengths in ticks, while static fields record the active instance and the one shown
 * modally by ShowDlg.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;
using asUiCtrls;

namespace astudio
{
public partial class TrkRoll : IAsEditForm
{
	public static int           PIXELS_RHYTHM_ZOOM_MIN = 4;
	public static int           PIXELS_RHYTHM_ZOOM_MAX = 16;
	
	/// <summary>
	/// Registry value names for the toolbar choices, kept apart for rhythm tracks (rhy) and other
	/// tracks (roll): the resolution combo index, the duration combo index and the tuplet combo
	/// index.
	/// </summary>
	public static string        SZ_rhyRes      = "rhyRes";
	public static string        SZ_rhyDur      = "rhyDur";
	public static string        SZ_rhyPlet     = "rhyPlet";
	public static string        SZ_rollRes     = "rollRes";
	public static string        SZ_rollDur     = "rollDur";
	public static string        SZ_rollPlet    = "rollPlet";
	/// <summary>
	/// Registry value read into m_iOctaveBase by AfterConstructed, with 3 as its default.
	/// </summary>
	public static string        SZ_PRB         = "PRB";
	public static string        SZ_RV1         = "RV1";
	public static string        SZ_RV2         = "RV2";
	public static string        SZ_RV3         = "RV3";
	public static string        SZ_RV4         = "RV4";

	/// <summary>
	/// Views in top-to-bottom display order, because VScrollScreenUpdateVal stacks them by index.
	/// AddView and HideView resize the array to exactly m_cView entries and set it to null when the
	/// last view is removed.
	/// </summary>
	ViewRoll                    [] m_rgView;
	/// <summary>
	/// Cached image of every view's background. Null means the next OnPaint rebuilds it through
	/// CaptureBackground, so layout, zoom, grid, scroll and play-state changes all set it to null.
	/// </summary>
	System.Drawing.Bitmap       m_bmAutoredraw = null;
	int                         m_cView = 0;
	/// <summary>
	/// Set by the Cancel button and read by ShowDlg as its result after the modal loop ends.
	/// </summary>
	bool                        m_fCancel;
	/// <summary>
	/// While true, OnMouseDown and OnMouseUp pass nothing to the views. ShowHide clears it on every
	/// call.
	/// </summary>
	bool                        m_fBusy;

	public VScrollBar VScrollScreen;
	private System.Windows.Forms.ComboBox ViewerCombo;
	public System.Windows.Forms.ComboBox TimeSigCombo;
	private System.Windows.Forms.ComboBox ResCombo;
	private System.Windows.Forms.ComboBox DurCombo;
	private System.Windows.Forms.Button CmdSnapToGridStartOn;
	private System.Windows.Forms.Button CmdSnapToGridStartOff;
	private System.Windows.Forms.Button CmdSnapToGridDurOn;
	private System.Windows.Forms.Button CmdSnapToGridDurOff;
	private TextBox TextTmp;
	private System.Windows.Forms.Button InsertRest;
	private System.Windows.Forms.ComboBox ResTriplet;
	private System.Windows.Forms.ComboBox DurTriplet;
	private System.Windows.Forms.Button ZoomIn;
	private System.Windows.Forms.Button ZoomOut;
	public VScrollBar VScrollView;
        private System.Windows.Forms.Button CmdMixer;
        public System.Windows.Forms.Button CmdAddSound;
        public System.Windows.Forms.Button CmdAddSound1;
        private System.Windows.Forms.Button ShowLoops;
        private System.Windows.Forms.Button CmdOK;
        private System.Windows.Forms.Button CmdHelp;
        private System.Windows.Forms.Button CmdCancel;
	public System.Windows.Forms.HScrollBar PosScrollView;

	/// <summary>
	/// Raised around code that sets combo values itself, so that handlers checking it do not treat
	/// those changes as user input.
	/// </summary>
	bool            m_fIgnoreEvents;
	/// <summary>
	/// Set while Layout1 changes the form height, so that the Resized callback this triggers does
	/// not start another layout.
	/// </summary>
	bool            m_fIgnoreResize;
	/// <summary>
	/// Makes WarnIfGridTooSmall show its message at most once per form instance.
	/// </summary>
	bool            m_fWarnedGridToSmall;
	int             m_timeMax;      // last tick of data in the track
	/// <summary>
	/// Last value passed to SetTrackShow. Layout1 sets the form height only while it is above 0,
	/// and it starts at -2 so a new form is not resized before a track is shown.
	/// </summary>
	int             m_iTrackLastShown = -2;

	bool m_fUsingAutoredraw;
	/// <summary>
	/// Client rectangle in which views are drawn. Layout1 sets Y and a Height capped to the screen,
	/// and VScrollScreenUpdate narrows Width when the screen scrollbar appears.
	/// </summary>
	Rectangle m_rcViewsVisible;
	/// <summary>
	/// Index into m_rgView of the view receiving edits, or -1 when none. It must stay below
	/// m_cView, and Layout1 resets it to -1 if it does not.
	/// </summary>
	int m_iViewActive;
	/// <summary>
	/// Index of the view whose splitter is being dragged, or -1. While it is set, SetTrackOrLoop is
	/// refused and mouse moves resize views.
	/// </summary>
	int m_iViewSplitterDrag;
	int m_ySplitterMouseDown;
	/// <summary>
	/// Pixels already applied in the current splitter drag, so that each mouse move applies only
	/// the new change.
	/// </summary>
	int m_cPixelsMovedSplitPrev;
	int m_ticksPos;
	int m_iOctaveBase;
	/// <summary>
	/// Selected ResCombo index. 0 is a quarter note's ticks and each step halves it, through
	/// DurationOfCombo.
	/// </summary>
	int m_iResolutionGrid;
	/// <summary>
	/// Note resolution for DurationOfCombo. For rhythm tracks it is the DurCombo index; otherwise
	/// it is that index minus 2, so the two extra leading entries give -2 and -1.
	/// </summary>
	int m_iResolutionNote;
	/// <summary>
	/// Item data of the selected ResTriplet entry, with 2 as the plain division; it starts at 2 in
	/// AfterConstructed.
	/// </summary>
	int m_iResNoteDiv;
	/// <summary>
	/// Grid divisions per quarter note, computed as (1 &lt;&lt; m_iResolutionGrid) * m_iResNoteDiv
	/// / 2. Grid 2 with division 2 gives 4, and with division 3 gives 6.
	/// </summary>
	int m_lDivResolution;
	int m_durationGrid;
	double m_iScaleDotted;
	int m_durationNote;
	bool m_fRhythmTrack;
	bool m_fTestTicksDur;
	int m_heightPrev;
	int m_yHeightViewsTotal;
	/// <summary>
	/// Screen scroll value last applied to view positions. Layout1 sets it to -1 so that the next
	/// VScrollScreenUpdateVal always repositions, since a scrollbar value never equals -1 here.
	/// </summary>
	int m_iScrollScreenCur;

	bool            m_fSnapToGridStart;
	bool            m_fSnapToGridDur;
	bool            m_fInPaint;

	static DlgAddSound                  m_pdlgAddSound = null;
	/// <summary>
	/// Last constructed instance, set in AfterConstructed and cleared by ShowDlg or ShowHide flag
	/// 64.
	/// </summary>
	static TrkRoll                      m_ptrkRollActive = null;
	/// <summary>
	/// Non-null only while ShowDlg runs, and that is what IsModal tests.
	/// </summary>
	static TrkRoll                      m_ptrkRollModal = null;

	/// <summary>
	/// Static guard shared by every instance: Layout1 and SetTrackShow return at once while a
	/// layout is in progress, which blocks re-entry through Resized or SetTrackOrLoop.
	/// </summary>
	static bool                         m_fLayoutOnStack = false;
	string                              m_strTooltipPrev;
	/// <summary>
	/// Grid zoom width in pixels, doubled by ZoomIn and halved by ZoomOut, and passed to each view
	/// by SetZoom and InitView.
	/// </summary>
	int                                 m_widthSquare;
	bool                                m_fRefreshOccurred;
	bool                                m_fWasPlaying = false;

	private System.Windows.Forms.Label SynthProgName;
	//
	// Designer
	//
#region Designer

	public TrkRoll()
	{
		m_cView = 0;

		InitializeComponent();
		// Must follow InitializeComponent, because it sets images, items and positions on the
		// controls that call creates.
		AfterConstructed();
	}

	private void acpd()
	{
		if (components != null) components.Dispose();
	}
	/// <summary>
	/// When disposing, frees the designer container before the base form, and the finally block
	/// ensures the base still runs if that throws.
	/// </summary>
	protected override void Dispose(bool b)
	{
		if (b) {
			try {
				acpd();
			} finally {
				base.Dispose(true);
			}
		} else {
			base.Dispose(false);
		}
	}
#endregion // Designer

	private System.Windows.Forms.TextBox Text1;
	private System.Windows.Forms.Button CmdEditSamples;
	private System.Windows.Forms.CheckBox CheckInsertMode;
	private System.Windows.Forms.CheckBox CheckLockScore;
	public asUiCtrls.Slider SliderVolume;
	private System.Windows.Forms.Label LabelNoteVol;
	System.ComponentModel.IContainer components;
	private System.Windows.Forms.Label Label3;
	private System.Windows.Forms.Label Label4;
	private System.Windows.Forms.Label Label6;
	private System.Windows.Forms.ToolTip ToolTip1;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ViewerCombo = new System.Windows.Forms.ComboBox();
			this.DurTriplet = new System.Windows.Forms.ComboBox();
			this.CmdSnapToGridStartOn = new System.Windows.Forms.Button();
			this.CmdSnapToGridStartOff = new System.Windows.Forms.Button();
			this.CmdSnapToGridDurOn = new System.Windows.Forms.Button();
			this.CmdSnapToGridDurOff = new System.Windows.Forms.Button();
			this.VScrollScreen = new System.Windows.Forms.VScrollBar();
			this.TextTmp = new System.Windows.Forms.TextBox();
			this.InsertRest = new System.Windows.Forms.Button();
			this.ZoomIn = new System.Windows.Forms.Button();
			this.ZoomOut = new System.Windows.Forms.Button();
			this.VScrollView = new System.Windows.Forms.VScrollBar();
			this.CmdMixer = new System.Windows.Forms.Button();
			this.CmdAddSound1 = new System.Windows.Forms.Button();
			this.CmdAddSound = new System.Windows.Forms.Button();
			this.ShowLoops = new System.Windows.Forms.Button();
			this.PosScrollView = new System.Windows.Forms.HScrollBar();
			this.CmdOK = new System.Windows.Forms.Button();
			this.CmdHelp = new System.Windows.Forms.Button();
			this.CmdCancel = new System.Windows.Forms.Button();
			this.TimeSigCombo = new System.Windows.Forms.ComboBox();
			this.ResCombo = new System.Windows.Forms.ComboBox();
			this.DurCombo = new System.Windows.Forms.ComboBox();
			this.ResTriplet = new System.Windows.Forms.ComboBox();
			this.CmdEditSamples = new System.Windows.Forms.Button();
			this.CheckInsertMode = new System.Windows.Forms.CheckBox();
			this.CheckLockScore = new System.Windows.Forms.CheckBox();
			this.SliderVolume = new asUiCtrls.Slider();
			this.SynthProgName = new System.Windows.Forms.Label();
			this.LabelNoteVol = new System.Windows.Forms.Label();
			this.Label3 = new System.Windows.Forms.Label();
			this.Label4 = new System.Windows.Forms.Label();
			this.Label6 = new System.Windows.Forms.Label();
			this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			//
			// ViewerCombo
			//
			this.ViewerCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ViewerCombo.Location = new System.Drawing.Point(4, 1);
			this.ViewerCombo.Name = "ViewerCombo";
			this.ViewerCombo.Size = new System.Drawing.Size(82, 21);
			this.ViewerCombo.TabIndex = 0;
			this.ViewerCombo.SelectedIndexChanged += new System.EventHandler(this.ViewerCombo_SelectedIndexChanged);
			this.ViewerCombo.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ViewerCombo_KeyUp);
			this.ViewerCombo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ViewerCombo_KeyDown);
			//
			// CmdMixer
			//
			this.CmdMixer.Location = new System.Drawing.Point(87, 1);
			this.CmdMixer.Name = "CmdMixer";
			this.CmdMixer.Size = new System.Drawing.Size(50, 21);
			this.CmdMixer.TabIndex = 1;
			this.CmdMixer.Text = "Mixer";
			this.CmdMixer.UseVisualStyleBackColor = true;
			this.CmdMixer.Click += new System.EventHandler(this.CmdMixer_Click);
			//
			// Label3
			//
			this.Label3.Location = new System.Drawing.Point(139, 4);
			this.Label3.Name = "Label3";
			this.Label3.Size = new System.Drawing.Size(33, 17);
			this.Label3.TabIndex = 2;
			this.Label3.Text = "Time:";
			//
			// TimeSigCombo
			//
			this.TimeSigCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.TimeSigCombo.Location = new System.Drawing.Point(174, 1);
			this.TimeSigCombo.Name = "TimeSigCombo";
			this.TimeSigCombo.Size = new System.Drawing.Size(49, 21);
			this.TimeSigCombo.TabIndex = 3;
			this.ToolTip1.SetToolTip(this.TimeSigCombo, "Beats per measure / Which note equals one beat");
			this.TimeSigCombo.SelectedIndexChanged += new System.EventHandler(this.TimeSigCombo_SelectedIndexChanged);
			//
			// Label4
			//
			this.Label4.Location = new System.Drawing.Point(225, 4);
			this.Label4.Name = "Label4";
			this.Label4.Size = new System.Drawing.Size(31, 17);
			this.Label4.TabIndex = 4;
			this.Label4.Text = "Grid:";
			this.ToolTip1.SetToolTip(this.Label4, "Smallest note duration indicated by grid");
			//
			// ResCombo
			//
			this.ResCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ResCombo.Location = new System.Drawing.Point(258, 1);
			this.ResCombo.Name = "ResCombo";
			this.ResCombo.Size = new System.Drawing.Size(72, 21);
			this.ResCombo.TabIndex = 5;
			this.ToolTip1.SetToolTip(this.ResCombo, "Smallest note duration indicated by the grid");
			this.ResCombo.SelectedIndexChanged += new System.EventHandler(this.ResCombo_SelectedIndexChanged);
			//
			// ResTriplet
			//
			this.ResTriplet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ResTriplet.Location = new System.Drawing.Point(332, 1);
			this.ResTriplet.Name = "ResTriplet";
			this.ResTriplet.Size = new System.Drawing.Size(57, 21);
			this.ResTriplet.TabIndex = 6;
			this.ToolTip1.SetToolTip(this.ResTriplet, "Grid divisions");
			this.ResTriplet.SelectedIndexChanged += new System.EventHandler(this.ResTriplet_SelectedIndexChanged);
			//
			// Label6
			//
			this.Label6.Location = new System.Drawing.Point(391, 4);
			this.Label6.Name = "Label6";
			this.Label6.Size = new System.Drawing.Size(33, 17);
			this.Label6.TabIndex = 7;
			this.Label6.Text = "Note:";
			this.ToolTip1.SetToolTip(this.Label6, "Note duration");
			//
			// DurCombo
			//
			this.DurCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.DurCombo.Location = new System.Drawing.Point(426, 1);
			this.DurCombo.Name = "DurCombo";
			this.DurCombo.Size = new System.Drawing.Size(72, 21);
			this.DurCombo.TabIndex = 8;
			this.ToolTip1.SetToolTip(this.DurCombo, "Note duration");
			this.DurCombo.SelectedIndexChanged += new System.EventHandler(this.DurCombo_SelectedIndexChanged);
			//
			// DurTriplet
			//
			this.DurTriplet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.DurTriplet.Location = new System.Drawing.Point(498, 1);
			this.DurTriplet.Name = "DurTriplet";
			this.DurTriplet.Size = new System.Drawing.Size(57, 21);
			this.DurTriplet.TabIndex = 9;
			this.ToolTip1.SetToolTip(this.DurTriplet, "Note duration");
			this.DurTriplet.SelectedIndexChanged += new System.EventHandler(this.DurTriplet_SelectedIndexChanged);
			//
			// InsertRest
			//
			this.InsertRest.Location = new System.Drawing.Point(558, 0);
			this.InsertRest.Name = "InsertRest";
			this.InsertRest.Size = new System.Drawing.Size(21, 21);
			this.InsertRest.TabIndex = 10;
			this.ToolTip1.SetToolTip(this.InsertRest, "Insert rest at current position");
			this.InsertRest.Click += new System.EventHandler(this.InsertRest_Click);
			//
			// ZoomIn
			//
			this.ZoomIn.Location = new System.Drawing.Point(581, 0);
			this.ZoomIn.Name = "ZoomIn";
			this.ZoomIn.Size = new System.Drawing.Size(21, 21);
			this.ZoomIn.TabIndex = 11;
			this.ToolTip1.SetToolTip(this.ZoomIn, "Zoom in so notes appear larger");
			this.ZoomIn.Click += new System.EventHandler(this.ZoomIn_Click);
			//
			// ZoomOut
			//
			this.ZoomOut.Location = new System.Drawing.Point(604, 0);
			this.ZoomOut.Name = "ZoomOut";
			this.ZoomOut.Size = new System.Drawing.Size(21, 21);
			this.ZoomOut.TabIndex = 12;
			this.ToolTip1.SetToolTip(this.ZoomOut, "Zoom out so you can see more notes");
			this.ZoomOut.Click += new System.EventHandler(this.ZoomOut_Click);
			//
			// CmdSnapToGridStartOn
			//
			this.CmdSnapToGridStartOn.Location = new System.Drawing.Point(627, 0);
			this.CmdSnapToGridStartOn.Name = "CmdSnapToGridStartOn";
			this.CmdSnapToGridStartOn.Size = new System.Drawing.Size(21, 21);
			this.CmdSnapToGridStartOn.TabIndex = 13;
			this.CmdSnapToGridStartOn.Visible = false;
			this.ToolTip1.SetToolTip(this.CmdSnapToGridStartOn, "Note start times are forced to \"snap to grid\"");
			this.CmdSnapToGridStartOn.Click += new System.EventHandler(this.CmdSnapToGrid_Click);
			//
			// CmdSnapToGridStartOff
			//
			this.CmdSnapToGridStartOff.Location = new System.Drawing.Point(627, 0);
			this.CmdSnapToGridStartOff.Name = "CmdSnapToGridStartOff";
			this.CmdSnapToGridStartOff.Size = new System.Drawing.Size(21, 21);
			this.CmdSnapToGridStartOff.TabIndex = 29;
			this.CmdSnapToGridStartOff.Visible = false;
			this.ToolTip1.SetToolTip(this.CmdSnapToGridStartOff, "Note start times are NOT forced to \"snap to grid\"");
			this.CmdSnapToGridStartOff.Click += new System.EventHandler(this.CmdSnapToGrid_Click);
			//
			// CmdSnapToGridDurOn
			//
			this.CmdSnapToGridDurOn.Location = new System.Drawing.Point(650, 0);
			this.CmdSnapToGridDurOn.Name = "CmdSnapToGridDurOn";
			this.CmdSnapToGridDurOn.Size = new System.Drawing.Size(21, 21);
			this.CmdSnapToGridDurOn.TabIndex = 13;
			this.CmdSnapToGridDurOn.Visible = false;
			this.ToolTip1.SetToolTip(this.CmdSnapToGridDurOn, "Note durations are forced to \"snap to grid\"");
			this.CmdSnapToGridDurOn.Click += new System.EventHandler(this.CmdSnapToGrid_Click);
			//
			// CmdSnapToGridDurOff
			//
			this.CmdSnapToGridDurOff.Location = new System.Drawing.Point(650, 0);
			this.CmdSnapToGridDurOff.Name = "CmdSnapToGridDurOff";
			this.CmdSnapToGridDurOff.Size = new System.Drawing.Size(21, 21);
			this.CmdSnapToGridDurOff.TabIndex = 29;
			this.CmdSnapToGridDurOff.Visible = false;
			this.ToolTip1.SetToolTip(this.CmdSnapToGridDurOff, "Note durations are NOT forced to \"snap to grid\"");
			this.CmdSnapToGridDurOff.Click += new System.EventHandler(this.CmdSnapToGrid_Click);
			//
			// LabelNoteVol
			//
			this.LabelNoteVol.Location = new System.Drawing.Point(4, 32);
			this.LabelNoteVol.Name = "LabelNoteVol";
			this.LabelNoteVol.Size = new System.Drawing.Size(60, 17);
			this.LabelNoteVol.TabIndex = 24;
			this.LabelNoteVol.Text = "Note Vol:";
			//
			// SliderVolume
			//
			this.SliderVolume.AutoScale = false;
			this.SliderVolume.BorderColor = System.Drawing.Color.DarkGray;
			this.SliderVolume.Image = 9;
			this.SliderVolume.Location = new System.Drawing.Point(52, 37);
			this.SliderVolume.Maximum = 100;
			this.SliderVolume.Minimum = 0;
			this.SliderVolume.Name = "SliderVolume";
			this.SliderVolume.Sensitivity = 50;
			this.SliderVolume.Size = new System.Drawing.Size(70, 17);
			this.SliderVolume.Style = 0;
			this.SliderVolume.TabIndex = 14;
			this.ToolTip1.SetToolTip(this.SliderVolume, "Sets volume of next note inserted");
			this.SliderVolume.Value = 0;
			this.SliderVolume.ValueChanged = ((System.EventHandler)(System.Delegate.Combine(this.SliderVolume.ValueChanged, new System.EventHandler(this.SliderVolume_ValueChanged))));
			this.SliderVolume.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SliderVolume_Scroll);
			this.SliderVolume.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SliderVolume_MouseUp);
			//
			// CmdAddSound
			//
			this.CmdAddSound.Location = new System.Drawing.Point(132, 28);
			this.CmdAddSound.Name = "CmdAddSound";
			this.CmdAddSound.Size = new System.Drawing.Size(90, 21);
			this.CmdAddSound.TabIndex = 15;
			this.CmdAddSound.Text = "Add Sounds...";
			this.CmdAddSound.UseVisualStyleBackColor = true;
			this.ToolTip1.SetToolTip(this.CmdAddSound, "Add sounds to the active loop");
			this.CmdAddSound.Click += new System.EventHandler(this.CmdAddSound_Click);
			//
			// ShowLoops
			//
			this.ShowLoops.Location = new System.Drawing.Point(230, 28);
			this.ShowLoops.Name = "ShowLoops";
			this.ShowLoops.Size = new System.Drawing.Size(90, 21);
			this.ShowLoops.TabIndex = 16;
			this.ShowLoops.Text = "Show Loops...";
			this.ShowLoops.UseVisualStyleBackColor = true;
			this.ShowLoops.Click += new System.EventHandler(this.ShowLoops_Click);
			//
			// CmdEditSamples
			//
			this.CmdEditSamples.Location = new System.Drawing.Point(327, 28);
			this.CmdEditSamples.Name = "CmdEditSamples";
			this.CmdEditSamples.Size = new System.Drawing.Size(90, 21);
			this.CmdEditSamples.TabIndex = 17;
			this.CmdEditSamples.Text = "Edit Samples...";
			this.CmdEditSamples.UseVisualStyleBackColor = true;
			this.CmdEditSamples.Click += new System.EventHandler(this.CmdEditSamples_Click);
			//
			// CheckInsertMode
			//
			this.CheckInsertMode.Location = new System.Drawing.Point(417, 28);
			this.CheckInsertMode.Name = "CheckInsertMode";
			this.CheckInsertMode.Size = new System.Drawing.Size(85, 17);
			this.CheckInsertMode.TabIndex = 8;
			this.CheckInsertMode.Text = "Insert Mode";
			this.ToolTip1.SetToolTip(this.CheckInsertMode, "Insert / Overwrite Mode");
			this.CheckInsertMode.Click += new System.EventHandler(this.CheckInsertMode_Click);
			//
			// CheckLockScore
			//
			this.CheckLockScore.Location = new System.Drawing.Point(502, 28);
			this.CheckLockScore.Name = "CheckLockScore";
			this.CheckLockScore.Size = new System.Drawing.Size(85, 17);
			this.CheckLockScore.TabIndex = 8;
			this.CheckLockScore.Text = "Lock Score";
			this.ToolTip1.SetToolTip(this.CheckLockScore, "Check this to experiment with notes on the piano without inserting them into the " +
					"song.");
			this.CheckLockScore.Click += new System.EventHandler(this.CheckLockScore_Click);
			//
			// VScrollScreen
			//
			this.VScrollScreen.LargeChange = 1;
			this.VScrollScreen.Location = new System.Drawing.Point(623, 40);
			this.VScrollScreen.Maximum = 32767;
			this.VScrollScreen.Name = "VScrollScreen";
			this.VScrollScreen.Size = new System.Drawing.Size(17, 114);
			this.VScrollScreen.TabIndex = 28;
			this.VScrollScreen.Visible = false;
			this.VScrollScreen.Cursor = Cursors.Arrow;
			this.VScrollScreen.ValueChanged += new System.EventHandler(this.VScrollScreen_ValueChanged);
			//
			// TextTmp
			//
			this.TextTmp.Location = new System.Drawing.Point(73, 129);
			this.TextTmp.Name = "TextTmp";
			this.TextTmp.Size = new System.Drawing.Size(41, 20);
			this.TextTmp.TabIndex = 18;
			this.TextTmp.Text = "Text1";
			this.TextTmp.Visible = false;
			//
			// VScrollView
			//
			this.VScrollView.LargeChange = 1;
			this.VScrollView.Location = new System.Drawing.Point(607, 40);
			this.VScrollView.Name = "VScrollView";
			this.VScrollView.Size = new System.Drawing.Size(17, 114);
			this.VScrollView.TabIndex = 26;
			this.VScrollView.Cursor = Cursors.Arrow;
			this.VScrollView.ValueChanged += new System.EventHandler(this.VScrollView_ValueChanged);
			this.VScrollView.Scroll += new System.Windows.Forms.ScrollEventHandler(this.VScrollView_Scroll);
			//
			// CmdAddSound1
			//
			this.CmdAddSound1.Location = new System.Drawing.Point(251, 129);
			this.CmdAddSound1.Name = "CmdAddSound1";
			this.CmdAddSound1.Size = new System.Drawing.Size(90, 21);
			this.CmdAddSound1.TabIndex = 19;
			this.CmdAddSound1.Text = "add sounds";
			this.CmdAddSound1.UseVisualStyleBackColor = true;
			this.ToolTip1.SetToolTip(this.CmdAddSound1, "Add sounds to this loop");
			this.CmdAddSound1.Click += new System.EventHandler(this.CmdAddSound1_Click);
			this.CmdAddSound1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CmdAddSound1_MouseDown);
			//
			// PosScrollView
			//
			this.PosScrollView.LargeChange = 1;
			this.PosScrollView.Location = new System.Drawing.Point(89, 89);
			this.PosScrollView.Name = "PosScrollView";
			this.PosScrollView.Size = new System.Drawing.Size(227, 17);
			this.PosScrollView.TabIndex = 23;
			this.PosScrollView.Cursor = Cursors.Arrow;
			this.PosScrollView.Visible = false;
			this.PosScrollView.Scroll += new System.Windows.Forms.ScrollEventHandler(this.PosScrollView_Scroll);
			//
			// CmdHelp
			//
			this.CmdHelp.Location = new System.Drawing.Point(267, 40);
			this.CmdHelp.Name = "Help";
			this.CmdHelp.Size = new System.Drawing.Size(50, 20);
			this.CmdHelp.TabIndex = 22;
			this.CmdHelp.Text = "Help";
			this.CmdHelp.UseVisualStyleBackColor = true;
			this.CmdHelp.Visible = false;
			this.CmdHelp.Click += new System.EventHandler(this.CmdHelp_Click);
			//
			// CmdOK
			//
			this.CmdOK.BackColor = System.Drawing.Color.Cyan;
			this.CmdOK.Location = new System.Drawing.Point(154, 40);
			this.CmdOK.Name = "OK";
			this.CmdOK.Size = new System.Drawing.Size(50, 20);
			this.CmdOK.TabIndex = 20;
			this.CmdOK.Text = "OK";
			this.CmdOK.Visible = false;
			this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
			//
			// CmdCancel
			//
			this.CmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CmdCancel.Location = new System.Drawing.Point(202, 40);
			this.CmdCancel.Name = "Cancel";
			this.CmdCancel.Size = new System.Drawing.Size(50, 20);
			this.CmdCancel.TabIndex = 21;
			this.CmdCancel.Text = "Cancel";
			this.CmdCancel.UseVisualStyleBackColor = true;
			this.CmdCancel.Visible = false;
			this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
			//
			// SynthProgName
			//
			this.SynthProgName.Location = new System.Drawing.Point(4, 1);
			this.SynthProgName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.SynthProgName.Name = "SynthProgName";
			this.SynthProgName.Size = new System.Drawing.Size(135, 21);
			this.SynthProgName.TabIndex = 18;
			this.SynthProgName.Click += new System.EventHandler(this.SynthProgName_Click);
			//
			// TrkRoll
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CmdCancel;
			this.ClientSize = new System.Drawing.Size(655, 215);
			this.ControlBox = false;
			this.Controls.Add(this.DurTriplet);
			this.Controls.Add(this.CmdSnapToGridStartOn);
			this.Controls.Add(this.CmdSnapToGridStartOff);
			this.Controls.Add(this.CmdSnapToGridDurOn);
			this.Controls.Add(this.CmdSnapToGridDurOff);
			this.Controls.Add(this.VScrollScreen);
			this.Controls.Add(this.TextTmp);
			this.Controls.Add(this.InsertRest);
			this.Controls.Add(this.ZoomIn);
			this.Controls.Add(this.ZoomOut);
			this.Controls.Add(this.VScrollView);
			this.Controls.Add(this.CmdMixer);
			this.Controls.Add(this.CmdAddSound1);
			this.Controls.Add(this.CmdAddSound);
			this.Controls.Add(this.ShowLoops);
			this.Controls.Add(this.PosScrollView);
			this.Controls.Add(this.CmdOK);
			this.Controls.Add(this.CmdHelp);
			this.Controls.Add(this.CmdCancel);
			this.Controls.Add(this.ViewerCombo);
			this.Controls.Add(this.TimeSigCombo);
			this.Controls.Add(this.ResCombo);
			this.Controls.Add(this.DurCombo);
			this.Controls.Add(this.ResTriplet);
			this.Controls.Add(this.CmdEditSamples);
			this.Controls.Add(this.CheckInsertMode);
			this.Controls.Add(this.CheckLockScore);
			this.Controls.Add(this.SliderVolume);
			this.Controls.Add(this.SynthProgName);
			this.Controls.Add(this.LabelNoteVol);
			this.Controls.Add(this.Label3);
			this.Controls.Add(this.Label4);
			this.Controls.Add(this.Label6);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TrkRoll";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

	public static TrkRoll Active()
	{
		return m_ptrkRollActive;
	}

	public static TrkRoll ActiveModal()
	{
		return m_ptrkRollModal;
	}


	/// <summary>
	/// True only for the non-modal editor while it is visible; a modal instance never counts.
	/// </summary>
	public static bool IsEditFormVisible()
	{
		return (m_ptrkRollModal == null && m_ptrkRollActive != null
			&& m_ptrkRollActive.Visible);
	}

	public static bool IsModal()
	{
		return (m_ptrkRollModal != null);
	}

	public bool GetSnapToGridStart()
	{
		return (m_fSnapToGridStart);
	}

	public bool GetSnapToGridDur()
	{
		return (m_fSnapToGridDur);
	}

	/// <summary>
	/// Moves a y coordinate by the screen scroll offset. For example, y 300 with the screen
	/// scrolled by 120 becomes 180.
	/// </summary>
	unsafe public void MapScrolledY(int* y)
	{
		*y -= m_iScrollScreenCur;
	}

	/// <summary>
	/// Forwards to the active instance, if any, which passes the change to each of its views.
	/// </summary>
	static public void NotifyTrackIndexChange(int flags, int iTrack, int iTrackNew)
	{
		// to propagate to other views:
		if (m_ptrkRollActive != null)
			m_ptrkRollActive.NotifyTrackIndexChange1(flags, iTrack,iTrackNew);
	}

	/// <summary>
	/// Each flag bit acts on its own, in this order. Bit 2 shows the form, and in modal mode blocks
	/// until OK or Cancel. Bit 8 shows a staff-edit hint. Bit 128 saves the views. Bit 32 saves
	/// views and releases keyboard, MIDI and view state. Bit 64 hides, closes and forgets the
	/// active instance.
	/// </summary>
	public override bool ShowHide(int flags)
	{
		m_fBusy = false;
		m_fIgnoreEvents = false;

		// Show functions:
		if ((flags & 2) != 0) {
			// Loads the active track first, so the settings restored below act on a form that
			// already has its views.
			SetTrackOrLoop(Core.TrackActive());
			UiCtrl.SetCtrlListIndex(ViewerCombo, 1);
			PageMgr.SetKeyHandler(3);

			// Share input with the synthesizer if we are not modal.
			if (!IsModal()) {
				SynthMgr.SetMidiHandler(8);
			}

			// The slider works in user units. Its maximum is the user value of MIDI volume 127,
			// and its position comes from the stored default note volume, 64 when unset.
			SliderVolume.Maximum = PageMgr.VolUserOfVol127(127);
			UiCtrl.SetCheckBox(CheckLockScore,
				RegUtilAs.TestRegBit(118));
			UiCtrl.SetCtrlValue(SliderVolume,
				PageMgr.VolUserOfVol127(RegUtilAs.GetRegSettingLong(
				TrkCompose.SZ_VolNoteDef, 64)));

			// Both registry bits hold the inverse of their snap flag, matching what
			// CmdSnapToGrid_Click writes.
			bool fNotSnapToGridStart = !RegUtilAs.TestRegBit(208);
			m_fSnapToGridStart = fNotSnapToGridStart;

			bool fNotSnapToGridDur = !RegUtilAs.TestRegBit(160);
			m_fSnapToGridDur = fNotSnapToGridDur;

			UpdateControls();

			// restore main cursor if it is still waiting
			if (this.Cursor == Cursors.WaitCursor &&
				g.MDI.Cursor == Cursors.Default) {
				this.Cursor = Cursors.Default;
			}

			// Modal mode shows the dialog frame and OK, Cancel and Help. It uses at least 820
			// pixels of width, or the MDI client width minus 10 if larger.
			if (IsModal())
			{
				FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
				this.ControlBox = true;
				CmdHelp.Visible = true;
				CmdCancel.Visible = true;
				CmdOK.Visible = true;
				CmdEditSamples.Visible = false;

				int widthModal = MDI.GetClientWidth() - 10;
				if (widthModal < 820) {
					widthModal = 820;
				}
				UiCtrl.SetCtrlWidth(this, widthModal);
				Layout1(true);
				MDI.SetTopLeftWithinMDI(this);

				// Run this modally
				bool fInModalDialogPrev = MDI.InModalDialog;
				MDI.SetTopLeftWithinMDI(this);
				MDI.InModalDialog = true;

				// This blocks until CmdOK or CmdCancel closes the form.
				this.ShowDialog();

				// Restores the key handler and the previous modal flag only after ShowDialog
				// returns.
				PageMgr.SetKeyHandler(0);
				MDI.InModalDialog = fInModalDialogPrev;
			}
			else {
				PageMgr.ShowFormFlickerFree(this);
			}
		}

		if ((flags & 8) != 0) {
			LoopMgr.ShowStaffEditHint();
		}

		if ((flags & 128) != 0 && m_cView > 0) {
			SaveViews();
		}

		// Views are saved before SetTrackOrLoop(-1) removes them all, so their state survives the
		// next load.
		if ((flags & 32) != 0) {
			if (m_cView > 0) SaveViews();

			PageMgr.SetKeyHandler(0);
			g.MDI.SetFocusCutCopy(1, 0L, 0L);

			if (!IsModal())
			{
				SynthMgr.SetMidiHandler(8);
			}
			PosMgr.SetScrollsPerMeasure(1);
			SetTrackOrLoop(-1);

			// close the add sound dialog box
			if (Visible && m_pdlgAddSound != null)
			{
				ErrMgr.DebugAssertFalseUlc(1278);
				m_pdlgAddSound.CloseDialog();
			}

			// The next paint must rebuild the background, since the views have been removed.
			m_bmAutoredraw = null;
		}

		if ((flags & 64) != 0) {
			Hide();
			Close();
			m_ptrkRollActive = null;
			SynthMgr.SetMidiHandlerDefault();
		}

		return true;
	}

	/// <summary>
	/// Refused during a splitter drag, because removing or reordering views would invalidate the
	/// dragged index. -1 hides all views and the form.
	/// </summary>
	public override void SetTrackOrLoop(int iTrackOrLoop)
	{
		if (m_iViewSplitterDrag != -1) {
			LogUtil1.LogEntryCoded(139, 9716);
			return;
		}
		bool fVisible = (-1 != iTrackOrLoop);
		SetTrackShow(iTrackOrLoop, fVisible);
	}

	/// <summary>
	/// Stores the position and updates the views without forcing them to scroll to the top.
	/// </summary>
	public override void UpdatePosScroll(int ticksScroll)
	{
		m_ticksPos = ticksScroll;
		UpdatePos(false);
	}
	public override void UpdatePosition(bool fForceTop)
	{
		m_ticksPos = PosMgr.GetPosTicks();
		UpdatePos(fForceTop);
	}

	public override void SelectionClear()
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView)
			m_rgView[iView].SelectionClear();
	}

	/// <summary>
	/// Relayout runs only after handle creation, when not suppressed by Layout1's own resize, and
	/// while visible with non-zero width. The OK button is placed in every created case.
	/// </summary>
	public override void Resized()
	{
	    if (Created) {
		if (!m_fIgnoreResize &&
			UiCtrl.GetCtrlWidth(this) > 0 && Visible)
		{
			Layout();
			InvalidateAllViews(true);
		}
		LocateOkBtn();
	    }
	}

	public override void DelayScroll()
	{
	}

	public override void ResumeScroll()
	{
	}

	/// <summary>
	/// Fills above and below the views area with the background brush, then paints the cached
	/// bitmap and lets each view draw inside the clip of the damaged part of that area. m_fInPaint
	/// stops a nested paint from redrawing, and nothing is drawn after a file format error or past
	/// the running state.
	/// </summary>
	protected override void OnPaint(PaintEventArgs epaint)
	{
		Graphics g;
		Rectangle rectIntersection;
		Region regionPrev;

		var brushBackground = astudio.g.Core.BrushBackground();
		g = epaint.Graphics;

		// ugly - shouldn't have to do this ***
		g.FillRectangle(brushBackground, CmdAddSound1.Bounds);
		base.OnPaint(epaint);

	      if (!m_fInPaint && !ErrMgr.FileFormatErr() && astudio.g.State() <= astudio.g.GSTATE_Running) {
		g.FillRectangle(brushBackground, 0, 0, Width, m_rcViewsVisible.Y);
		g.FillRectangle(brushBackground, 0, m_rcViewsVisible.Bottom, Width,
				Height - m_rcViewsVisible.Bottom);

		if (PageMgr.DoesPaintUpdateInclude(epaint, m_rcViewsVisible)) {
			m_fInPaint = true;
			// Switching between playing and stopped discards the cached background, so it is
			// captured again for the new state.
			if (m_fWasPlaying != RecPlay.IsPlaying()) {
				m_bmAutoredraw = null;
				m_fWasPlaying = RecPlay.IsPlaying();
			}
			if (m_bmAutoredraw == null) {
				CaptureBackground(g);
			}
			g.DrawImage(m_bmAutoredraw, 0,0);

			// update only our display area
			Rectangle rectPaint = epaint.ClipRectangle;
			// Clipping to the overlap of the damage and the views area keeps view drawing off the
			// toolbar strip.
			rectIntersection = Rectangle.Intersect(
				m_rcViewsVisible, rectPaint);
			regionPrev = g.Clip;
			g.Clip = new Region(rectIntersection);
			for (int i = 0; i < m_cView; ++i) {
				m_rgView[i].Draw1(g, rectIntersection, 4);
			}
			g.Clip = regionPrev;
			m_fInPaint = false;
		}
	      }
	}

	protected override void OnFormClosed(FormClosedEventArgs e)
	{
		PageMgr.FormIsUnloaded(11);

		base.OnFormClosed(e);
	}

	/// <summary>
	/// When busy, even the base handler is skipped. When a samples dialog or wave editor is open,
	/// the views get nothing but the base handler still runs.
	/// </summary>
	protected override void OnMouseDown(MouseEventArgs e)
	{
		if (!m_fBusy) {
			// let the waveform editor have the event first!
			if (DlgSamples.DlgSamplesVisible() == null &&
				TrkWave.Active() == null) {
				for (int i = 0; i < m_cView; ++i) {
					m_rgView[i].MouseDown(e);
				}
			}
			base.OnMouseDown(e);
		}
	}

	protected override void OnMouseMove(MouseEventArgs e)
	{
		// During a splitter drag every move resizes views. Above the views area the cursor is
		// reset, since the views handle only their own region.
		if (m_iViewSplitterDrag != -1) {
			SplitterDragMouseMove(e);
		}
		else if (e.Y >= m_rcViewsVisible.Top) {
			for (int i = 0; i < m_cView; ++i) {
				m_rgView[i].MouseMove(e);
			}
		}
		else {
			this.Cursor = Cursors.Default;
		}
		base.OnMouseMove(e);
	}

	protected override void OnMouseUp(MouseEventArgs e)
	{
		// Ending a drag takes priority. A busy form drops the release, including the base handler.
		if (m_iViewSplitterDrag != -1) {
			SplitterDragEnd();
		}
		else if (m_fBusy) {
			return;
		}
		else {
			// let the waveform editor have the event first!
			if (DlgSamples.DlgSamplesVisible() == null &&
				TrkWave.Active() == null) {
				for (int i = 0; i < m_cView; ++i) {
					m_rgView[i].MouseUp(e);
				}
			}
		}
		base.OnMouseUp(e);
	}

	protected override void OnMouseLeave(EventArgs e)
	{
		// Leaving the form ends any drag, so a release outside it cannot leave the splitter stuck.
		if (m_iViewSplitterDrag != -1) {
			SplitterDragEnd();
		}
		g.Core.MousePosMsec(-1);
		base.OnMouseLeave(e);
	}

	protected override void OnMouseWheel(MouseEventArgs e)
	{
 		PosMgr.SetPosMouseWheel(e);
		base.OnMouseWheel(e);
	}

	/// <summary>
	/// The string holds four-character records, two characters for the track read at i and two for
	/// the loop at i+2. Only the track of each record is remapped through TrackIndexUpdate; loops
	/// are copied unchanged.
	/// </summary>
	static public void UpdateViewInfoForTrackIndexChange(ref string strViews,
		int flags, int iTrackSave, int iTrackNew)
	{
		int i, l;
		string strT1 = "";

		l = strViews.Length;
		int iLoop;
		int iTrack;
		for (i = 0; i < l; i = i + 4) {
			iTrack = StrUtl.I3fffIn(strViews, i);
			iLoop = StrUtl.I3fffIn(strViews, i + 2);
			TrkUtil.TrackIndexUpdate(flags, iTrackSave, iTrackNew, ref iTrack);
			strT1 = strT1 +
				StrUtl.Str3fff(iTrack) +
				StrUtl.Str3fff(iLoop);
		}
		strViews = strT1;
	}

	public bool IsBusy
	{
		get { return m_fBusy; }
		set { m_fBusy = value; }
	}

	public void NotifyTrackIndexChange1(int flags, int iTrack, int iTrackNew)
	{
		for (int iView = 0; iView < m_cView; ++iView) {
			// to propagate to other views:
			m_rgView[iView].NotifyTrackIndexChange(flags, iTrack,iTrackNew);
		}
	}

	/// <summary>
	/// Creates the bitmap at client size on first use and reuses it after that. It then clears it
	/// to the background colour and has each view draw its background clipped to the views area,
	/// with flags 3 for the active view and 2 for the others.
	/// </summary>
	public void CaptureBackground(Graphics canvasScreen)
	{
		Graphics g;
		int i,flags;
		Region regionPrev;

		if (m_bmAutoredraw == null)
			m_bmAutoredraw = new Bitmap(ClientSize.Width,
				ClientSize.Height, canvasScreen);
		g = Graphics.FromImage(m_bmAutoredraw);

		Color backColor = astudio.g.Core.BackColor;
		g.Clear(backColor);

		for (i = 0; i < m_cView; ++i) {
			flags = 2;
			if (i == m_iViewActive)
				flags = 3;

			regionPrev = g.Clip;
			g.Clip = new Region(m_rcViewsVisible);
			m_rgView[i].Draw2(g, m_rcViewsVisible, flags);
			g.Clip = regionPrev;
		}

		if (g != null) { g.Dispose(); g = null; }
	}

	/// <summary>
	/// Removes all views when given -1, or when the loop main to the given track or loop has no
	/// view yet, then adds that main view. Layout runs when the view count or height changed or
	/// when hidden, and the matching view becomes active last.
	/// </summary>
	public void SetTrackShow(int iTrackOrLoop, bool fShow)
	{
		int i;
		int iTrack = -1;
		bool fValidViews;

		// Global override: if we are rendering loops to tracks right now,
		// do not allow views to be sliced-and-diced.
		// This prevents bugs from side-effects generated while we are
		// rendering loops to tracks.
		if (LoopMgr.IsRenderingToTracks() || m_fLayoutOnStack) {
			return;
		}

		// saving track lets us try to show it again if we try,
		// (if we sensed a valid track to look at)
		m_iTrackLastShown = iTrackOrLoop;

		// Remembers the count so that a change can trigger layout. It becomes -2 after a full
		// removal, so that any new view always counts as a change.
		int cViewPrev = m_cView;

		// create the list of views
		if (-1 == iTrackOrLoop) {
			fValidViews = false;
		} else {
			iTrack = LoopMgr.ILoopMain(iTrackOrLoop);
			fValidViews = (ViewOfILoop(iTrack) != null);
		}

		// save current views as we switch the track for display
		if (fShow && !fValidViews && -1 != iTrackOrLoop) {
			SaveViews();
		}

		if (-1 == iTrackOrLoop || !fValidViews) {
			// remove from list - called by UI
			for (i = m_cView - 1; i >= 0; --i)
			{
				HideView(i, true);
			}
			cViewPrev = -2;

			// Hide us if we received a message to
			// hide all tracks.
			if (iTrackOrLoop < 0 && Visible) {
				Hide();
			}
		}

		// Make a view out of the main one, if any.
		if (iTrackOrLoop > SeqMgr.g_fHideTrack1 && m_cView == 0) {
			if (iTrack != -1) {
				AddView(iTrack);
			} else {
				astudio.g.Core.SetTrackActive(-1);
			}
		}

		if ((m_cView != cViewPrev && m_cView > 0) ||
			m_heightPrev != Height || !Visible || !fShow) {
			m_heightPrev = Height;
			Layout1(fShow);
		}

		if (fValidViews && m_iViewSplitterDrag == -1) {
			SetActiveView(ViewOfILoop(iTrack));
		}
		LocateButtons();
	}

	/// <summary>
	/// Marks this as the modal instance, then blocks in ShowHide(2) until OK or Cancel. Afterwards
	/// it removes all views and clears both static instances, so later calls to Active return null.
	/// Returns false when Cancel was pressed.
	/// </summary>
	public bool ShowDlg()
	{
		m_ptrkRollModal = this;
		m_fCancel = false;

		ShowHide(2);
		SetTrackOrLoop(-1);

		m_ptrkRollModal = null;
		m_ptrkRollActive = null;

		return !m_fCancel;
	}

	public void ContextMenuHandler(int iMenu)
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView) {
			m_rgView[iView].ContextMenuHandler(iMenu);
		}
	}

	/// <summary>
	/// Sets the time-signature combo to the signature in force at ticksPos. m_fIgnoreEvents is
	/// raised meanwhile so the combo handler does not write the value back, and its previous value
	/// is restored so nested callers keep their own suppression.
	/// </summary>
	public void MyUpdateTimeSig(ITrack trk, int ticksPos)
	{
		int denScoreNow = 0, numScoreNow = 0, durMeasure = 0, numTimeSig = 0, denTimeSig = 0;
		bool fImplicit = false;
		bool fIgnoreEventsPrev;

		TrkUtil.TrackTimeSig1(trk, ticksPos, ref numTimeSig, ref denTimeSig,
			ref numScoreNow, ref denScoreNow, ref durMeasure, ref fImplicit);

		// ignore handler.
		fIgnoreEventsPrev = m_fIgnoreEvents;
		m_fIgnoreEvents = true;

		// update the combobox which encodes time sig numerator/denominator pairs
		SeqMgr.UpdateTimeSig(TimeSigCombo, numTimeSig, denTimeSig);

		// restore old setting
		m_fIgnoreEvents = fIgnoreEventsPrev;
	}

	public int GetNoteDuration()
	{
		return m_durationNote;
	}

	/// <summary>
	/// Replaces a zero grid duration with 1 before returning it, so callers can divide by it.
	/// </summary>
	public void GetDurationGrid(ref int durationGrid, ref int iNoteDiv)
	{
		if (m_durationGrid == 0) {
			m_durationGrid = 1;
		}
		durationGrid = m_durationGrid;
		iNoteDiv = m_iResNoteDiv;
	}

	public void Reposition(int iPosition, int iShiftAltCtrl)
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView) {
			m_rgView[iView].Reposition(iPosition, iShiftAltCtrl);
		}
	}

	public void HandleMidiEvent(int idevidIn, int msecEvent,
		int evkind, int iChan, int iParm1)
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView) {
			m_rgView[iView].HandleMidiEvent(idevidIn, msecEvent,
				evkind, iChan,iParm1);
		}
	}

	/// <summary>
	/// Acts only on tracks of kind 1. It builds a label of program name and synth name, or only the
	/// synth name when no program name applies. SoundFont synths use their percussion program name,
	/// and other synths drop a program that is not a drum on a drum channel. The label goes on the
	/// picker button and the change reaches every view.
	/// </summary>
	public void SetSynthBankProg(int iTrack, int iSynth, int iBankProg)
	{
		if (TrkUtil.TrackKind(iTrack) == 1) {
			string strBankProg;
			if (SynthMgr.SynthIsSfont(iSynth)) {
				strBankProg = SynthMgr.SynthOfIndex(iSynth).
				GetPercBankProgName(iBankProg);
			} else {
				strBankProg = SynthMgr.GetBankProgName(
					TrkUtil.TrackSynth(iTrack),
					iBankProg);
				if (strBankProg == PageMgr.g_szNone ||
					(SynthMgr.SynthDrumChan(iSynth) != -1 &&
					! SynthMgr.SynthProgIsDrum(iSynth, iBankProg)))
					strBankProg = null;
			}
			string strTooltip;
			if (String.IsNullOrEmpty(strBankProg)) {
				strBankProg = SynthMgr.GetSynthName(iSynth);
			} else {
				strBankProg = strBankProg + ":" +
				SynthMgr.GetSynthName(iSynth);
			}
			if (SynthMgr.SynthDrumChan(iSynth) == -1) {
				strTooltip = "Track's Program - Click to change this track's output synthesizer, bank, or program (instrument)";
			} else {
				strTooltip = "Track's Synthesizer - Click to change this track's output synthesizer, bank, or program (instrument)";
			}
			ToolTip1.SetToolTip(SynthProgName, strTooltip);

			int iroot;
			// For a name starting with the standard's title, e.g. "General MIDI - Kit:Synth", the
			// first 12 characters are removed, giving " - Kit:Synth", and then the leading " - ",
			// giving "Kit:Synth".
			if (strBankProg.Length > 12) {
				iroot = strBankProg.IndexOf("General MIDI");
				if (iroot >= 0) {
					strBankProg = StrUtl.Left(strBankProg, iroot) + strBankProg.Substring(12);
					if (StrUtl.Left(strBankProg, 3) == " - ") {
						strBankProg = strBankProg.Substring(3);
					}
				}
			}

			UiCtrl.SetCtrlCaption(SynthProgName, strBankProg);

			for (int iView = 0; iView < m_cView; ++iView) {
				m_rgView[iView].SetSynthBankProg(iTrack, iSynth, iBankProg);
			}
		}
	}

	private void InsertRest_Click(object sender,System.EventArgs e)
	{
		InsertRest_Click();
	}

	public void InsertRest_Click()
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView) {
			m_rgView[iView].InsertRest();
		}
	}

	/// <summary>
	/// Returns the grid divisions per quarter note as the divisor, at least 1, with a multiplier of
	/// 1. For example, grid 2 with tuplet division 3 gives 6.
	/// </summary>
	unsafe public void GetMultDiv(int* lMult, int* lDiv)
	{
		int div = m_lDivResolution;
		*lDiv  = div;
		if (div <= 0) {
			*lDiv = 1;
		}
		*lMult = 1;
	}

	public ITrack TrkActive()
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView) {
			return LoopMgr.TrackOfLoop(m_rgView[iView].ILoop);
		}
		return null;
	}

	public bool IsInstVisibleInActiveView(int iInst)
	{
		int iView = m_iViewActive;
		if (iView >= 0 && m_rgView[iView] != null) {
			bool fVisible = (m_rgView[iView].IrgInstOfIInst(iInst) >= 0);
			return fVisible;
		}
		return false;
	}

	/// <summary>
	/// Values 256 through 511 name loop iInst-256. Adding such a loop is refused, with a warning
	/// and *fChanged false, when it already contains the active loop, because that would make a
	/// loop contain itself. Otherwise the view reports whether it changed, the project is marked
	/// modified and the active loop is invalidated.
	/// </summary>
	unsafe public bool AddInstToActiveView(int iInst, bool fAdd, bool* fChanged)
	{
		int iView = m_iViewActive;
		if (iView < 0) {
			return false;
		}

		// Loops can't have child loops, because loops can't be nested.
		if (iInst >= 256 && iInst <= 256 + 255 && fAdd) {
			int iInst1 = iInst - 256;
			ViewRoll vr1 = ViewOfILoop(iInst1);

			if (vr1 != null && (vr1.HasChild(m_rgView[iView].ILoop) ||
				LoopMgr.LoopHasChild(iInst1, m_rgView[iView].ILoop))) {
				ErrMgr.MsgWarning0(
					"Unable to add loop \"" +
					LoopMgr.LoopName(iInst1) + "\" " +
					"because a Loop cannot refer to itself");
				*fChanged = false;
				return false;
			}
		}

		// Now actually do the conversion
		*fChanged = m_rgView[m_iViewActive].AddInst(iInst,fAdd);

		// Make the project modified
		SeqMgr.SetSeqModified();
		InvalidateActiveLoop(true);
		return true;
	}

	public void InvalidateActiveLoop(bool fForSaveOnly)
	{
		int iView = m_iViewActive;
		if (iView >= 0) {
			LoopMgr.InvalidateLoop(m_rgView[iView].ILoop, true);
		}
	}

	public void SetNoteRange(int iNote1, int cMidiNotes, int cInstShow)
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView) {
			m_rgView[iView].SetNoteRange(iNote1, cMidiNotes, cInstShow);
		}
	}

	public void SetInstCheckboxes(ListBox ProgList, int iClass)
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView) {
			m_rgView[iView].SetInstCheckboxes(ProgList, iClass);
		}
	}

	public void HidingPage()
	{
		if (m_pdlgAddSound != null) {
			m_pdlgAddSound.CloseDialog();
		}
	}

	public void CmdEditSamples_Click(object sender, System.EventArgs e)
	{
		LogUtil1.LogControlClick(CmdEditSamples);
		int iView = m_iViewActive;
		if (iView < 0 || iView >= m_cView)
			return;

		ViewRoll vrActive = m_rgView[iView];
		if (vrActive == null)
			return;

		// Counts non-MIDI sounds before the samples dialog, so that PromptScrollToTopForNewSounds
		// can tell whether any were added.
		int cNonMidiNotesPrev = vrActive.CNonMidiNotes();

		// Samples are added to the existing active loop.
		DlgSamples.ShowDlgSamples(-1, /* fLoopExists */ true);

		PromptScrollToTopForNewSounds(cNonMidiNotesPrev, vrActive);
		Layout();
	}

	public void CheckInsertMode_Click(object sender, System.EventArgs e)
	{
		LogUtil1.LogControlClick(CheckInsertMode);
		// Registry bit 226 holds the inverse of the checkbox, which UpdateControls reverses again
		// when it sets the box.
		bool fInsertPrev = (UiCtrl.TestCheckBox(CheckInsertMode) == false);
		RegUtilAs.SetRegBitTo(226,fInsertPrev);
	}

	public void CheckLockScore_Click(object sender, System.EventArgs e)
	{
		// Skipped while the code itself sets the box, e.g. in ShowHide, so the stored bit is not
		// written back.
		if (!m_fIgnoreEvents) {
			RegUtilAs.SetRegBitTo(118,
				UiCtrl.TestCheckBox(CheckLockScore));
		}
	}

	public void DispatchEdit(ToolStripItem mi)
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView) {
			m_rgView[iView].DispatchEdit(mi);
		}
	}

	public void NoteAttrMenu(int iMenuItem)
	{
		int iView = m_iViewActive;
		if (m_rgView[iView] != null) {
			m_rgView[iView].NoteAttrMenu(iMenuItem);
		}
		else {
			ErrMgr.DebugAssertFalseUlc(1487);
		}
	}

	public void UpdateTempo()
	{
		// Just redraw all views
		InvalidateAllViews(false);
	}

	public bool TransposeSelection(int iNoteTranspose, int flags)
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView) {
			return m_rgView[iView].TransposeSelection(iNoteTranspose, flags);
		}
		return false;
	}

	public void MyCaptureUndo(string strUndoTip)
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView) {
			m_rgView[iView].MyCaptureUndo(strUndoTip);
		}
	}

	/// <summary>
	/// Produces the four-character records that AddViewsForOtherVisibleTracks and
	/// UpdateViewInfoForTrackIndexChange read, with one record per view in display order, using the
	/// saved track and loop indexes.
	/// </summary>
	public string EncodeOtherVisibleTracks()
	{
		int i;
		string sz1 = "";

		for (i = 0; i < m_cView; ++i) {
			int iLoop = m_rgView[i].ILoop;
			int iTrackSave = LoopMgr.ITrackSaveOfLoop(iLoop);
			int iLoopSave = LoopMgr.ILoopSave(iLoop);
			sz1 = sz1 + StrUtl.Str3fff(iTrackSave);
			sz1 = sz1 + StrUtl.Str3fff(iLoopSave);
		}
		return sz1;
	}

	/// <summary>
	/// Reads the records written by EncodeOtherVisibleTracks and adds a view for each loop that
	/// still loads, unless it is already shown. Records that resolve to -1 are skipped.
	/// </summary>
	public void AddViewsForOtherVisibleTracks(string strViews)
	{
		// Try to see if we can see any loops for tracks that we used to see.
		int iLen = strViews.Length;
		if (0 < iLen) {
			int iLoopSave = -1;
			int iTrackSave = -1;
			int i;
			for (i = 0; i < iLen; i = i + 4) {
				iTrackSave = StrUtl.I3fffIn(strViews, i);
				iLoopSave = StrUtl.I3fffIn(strViews, i + 2);
				LoopMgr.ILoopMain(iTrackSave);
				int iLoopToSee = LoopMgr.ILoopLoadITrackSave(iTrackSave, iLoopSave);
				if (iLoopToSee != -1 ) {
					if (ViewOfILoop(iLoopToSee) == null) {
						AddView(iLoopToSee);
					}
				}
			}
		}
	}

	// Views can 1) have parent loops, in which case they do not show tracks, or 2) display tracks.
	public void AddView(int iLoop)
	{
		// A loop already in a view triggers a debug assertion and no second view, so each loop
		// appears in at most one view. A new view goes at the bottom, at the current zoom.
		Profile.FuncEnter(Profile.ePf.TrkRoll_AddView, iLoop);

		int i;
		bool fFound = false;
		for (i = 0; i < m_cView; ++i) {
			// Dont add same track more than once
			if (m_rgView[i].ILoop == iLoop) {
				ErrMgr.DebugAssertFalseUlc(1281);
				fFound = true;
				break;
			}
		}

		if (!fFound) {
			++m_cView;
			Array.Resize(ref m_rgView, m_cView);
			m_rgView[m_cView - 1] = new ViewRoll(this);
			m_rgView[m_cView - 1].InitView(iLoop, m_widthSquare);
		}

		Profile.FuncExit(Profile.ePf.TrkRoll_AddView);
	}

	/// <summary>
	/// Clears the active view if it is the one removed, and moves a later active index down by one
	/// so it still names the same view. The array is then compacted, and layout runs with fShow set
	/// to the inverse of fVisibleNextLoad.
	/// </summary>
	public void HideView(int irgView, bool fVisibleNextLoad)
	{
		int i;

		if (m_iViewActive == irgView) {
			SetActiveView(null);
		}

		if (m_iViewActive > irgView) {
			--m_iViewActive;
		}

		for (i = irgView; i < m_cView - 1; ++i)
			m_rgView[i] = m_rgView[i+1];
		--m_cView;

		m_rgView[m_cView] = null;

		// make smaller array
		if (m_cView > 0) {
			Array.Resize(ref m_rgView, m_cView);
		} else {
			m_rgView = null;
		}
		Layout1(!fVisibleNextLoad);
	}

	public void Layout()
	{
		Layout1(true);
	}

	/// <summary>
	/// Returns without work during another layout or when no tracks exist. It places the toolbar,
	/// in one row at 1200 scaled pixels or wider and otherwise in a second row 25 pixels down. It
	/// then sizes the views area and the form, repositions the views and makes the first view
	/// active if none is.
	/// </summary>
	public void Layout1(bool fShow)
	{
		int  med, i;
		int rhyCombosLeft;
		int yButtons;
		int cScreenYTry;

		if (m_fLayoutOnStack || ((ITracks)g.Tracks).Count() == 0)
			return;

		Profile.FuncEnter(Profile.ePf.TrkRoll_Layout, fShow);

		if (m_bmAutoredraw != null) {
			m_bmAutoredraw.Dispose();
			m_bmAutoredraw = null;
		}

		if (UiCtrl.ClientWidth(this) < MDI.ScaleX(1200)) {
			rhyCombosLeft = 0;
			yButtons = MDI.ScaleY(25);
		} else {
			rhyCombosLeft = CmdSnapToGridDurOff.Right + 4;
			yButtons = 1;
		}

		LabelNoteVol.Top = yButtons + 5;
		SliderVolume.Top = yButtons + 7;
		CmdAddSound.Top = yButtons;
		ShowLoops.Top = yButtons;
		CmdEditSamples.Top = yButtons;
		CheckInsertMode.Top = yButtons + 4;
		CheckLockScore.Top = yButtons + 4;
		m_rcViewsVisible.Y = MDI.ScaleY(26) + yButtons;

		LabelNoteVol.Left = rhyCombosLeft;
		SliderVolume.Left = LabelNoteVol.Right + 2;
		CmdAddSound.Left = SliderVolume.Right + 2;

		LocateButtons();

		try {
			m_fLayoutOnStack = true;

			// repeat the layout until we see the bottom bar on the screen
			// - trade off properly sizing our views
			// while ensuring that we are visible
			bool fWarningShown = false;
			// Runs at most twice. The second pass happens only when the non-modal form shows, the
			// mixer has at least 5 rows, and the bottom plus 73 pixels runs past the screens;
			// MDI.LayoutForms then rearranges the forms before the retry.
			for (;;) {
				m_yHeightViewsTotal = 0;
				if (m_iViewActive < 0) {
					PosScrollView.Visible = false;
				}
				for (i = 0; i < m_cView; ++i) {
					m_rgView[i].SetZoom(m_widthSquare);

					// we need to know ahead of time how much space we
					// are going to have, to choose an initial scrollbar
					// value.  in other words, all the views must have
					// a reasonable idea about how big they should get.
					int yTry = m_rgView[i].GetHeight();
					m_yHeightViewsTotal += yTry;
				}

				// Available height is the MDI client height minus the views top, the scrollbar
				// height and 15. Non-modal forms also subtract their own top, or the minimum core
				// height when hidden. A negative result becomes 0, and the views area takes the
				// smaller of this and the total view height.
				int yMenuExtra = -15;
				cScreenYTry = MDI.GetClientHeight() -
					m_rcViewsVisible.Top - PosScrollView.Height +
					yMenuExtra;
				if (!IsModal()) {
					if (fShow) {
						cScreenYTry = cScreenYTry - Top;
					}
					else {
						cScreenYTry = cScreenYTry -
							MDI.ScaleY(Core.YPIXELS_MIN_CORE_HEIGHT);
					}
				}
				if (cScreenYTry < 0)
					cScreenYTry = 0;

				int yHeight = (m_yHeightViewsTotal > cScreenYTry) ? cScreenYTry : m_yHeightViewsTotal;
				m_rcViewsVisible.Height = yHeight;

				int heightWindow = m_rcViewsVisible.Bottom + 1;

				// room for the OK / Cancel / Help buttons
				if (IsModal()) heightWindow = heightWindow + 50;
				m_fIgnoreResize = true;

				// catch for a small window:
				if (heightWindow < MDI.ScaleY(135)) {
					heightWindow = MDI.ScaleY(135);
				}

				if (m_iTrackLastShown > 0) {
					if (fShow) {
						// fill a small gap left below the window
						int yBottom = Top + heightWindow;
						med = MDI.GetClientHeight() - yBottom;
						if (med >= 1 && med <= 30) {
							heightWindow = med + heightWindow;
						}
					}
					UiCtrl.SetCtrlHeight(this, heightWindow);
					if (IsModal()) LocateOkBtn();
				}

				// -1 forces VScrollScreenUpdateVal to place every view again, even if the scroll
				// value did not change.
				m_iScrollScreenCur = -1;
				VScrollScreenUpdate();
				if (fWarningShown || ! fShow || IsModal() ||
					astudio.g.Core.MixrRowMax() < 5 ||
					Bottom + 73 <= UiCtrl.ScreensHeight()) {
						break;
				}
				MDI.LayoutForms();
				fWarningShown = true;
			}

			if (!IsModal())
			{
				PageMgr.ResizeHelp(this);
			}

			m_fIgnoreResize = false;

			if (m_iViewActive >= m_cView) {
				ErrMgr.DebugAssertFalseUlc(1282);
				m_iViewActive = -1;
			}
			if (fShow && m_iViewActive < 0 && m_cView > 0) {
				SetActiveView(m_rgView[0]);
			}
			InvalidateAllViews(true);
		}
		catch (System.Exception e) {
			ErrMgr.ShowExceptionUlc(7313, e);
		}
		// Runs after the catch as well, so an exception during layout cannot leave the static
		// guard set.
		m_fLayoutOnStack = false;
		Profile.FuncExit(Profile.ePf.TrkRoll_Layout);
	}

	/// <summary>
	/// When the active view really changes, the old view loses focus. The new view is scrolled into
	/// sight, gains focus and everything is redrawn. For a shown track, the toolbar then switches
	/// between rhythm and roll modes, restores that mode's saved combo indexes and updates the
	/// synth label and m_timeMax.
	/// </summary>
	public void SetActiveView(ViewRoll vr)
	{
		int trk = -1;
		int irg = -1;
		if (vr != null) {
			trk = vr.TrackIndex;
			irg = IndexOfView(vr);
		}
		// Change the main window if the active view really changed.
		int irgActivePrev;
		if (irg != (irgActivePrev = m_iViewActive)) {
			// Inactivate the current view.
			if (irgActivePrev >= 0 && irgActivePrev < m_cView) {
				m_rgView[irgActivePrev].FocusChange(false);
			}


			// we are switching to this view, so scroll it into view for good measure.
			if (irg != -1 && !IsViewScrolledIntoView(irg)) {
				ScrollViewIntoView(irg);
			}


			// Set and propagate the newly active view.
			m_iViewActive = irg;

			// Inform our new active view that it is active.
			if (irg >= 0) {
				m_rgView[irg].FocusChange(true);
			}
			// A change in whether we have a view or not should invalidate the whole client.
			InvalidateAllViews(true);
		}

		if (trk > SeqMgr.g_fHideTrack1) {
			int iPos;
			int trkKind = TrkUtil.TrackKind(trk);
			m_fRhythmTrack = (trkKind == 1);

			if (m_fRhythmTrack && !IsModal()) {
				ViewerCombo.Visible = false;
			}
			else {
				ViewerCombo.Visible = (! IsModal());
			}

			CmdMixer.Visible = (m_fRhythmTrack || IsModal()) == false;
			SynthProgName.Visible = m_fRhythmTrack;

			// save the global track state
			astudio.g.Core.SetTrackActive(trk);

			if (m_fRhythmTrack) {
				// Rhythm tracks use the 6-entry duration list and other tracks use 8 entries, the
				// extra two at the front. The list is refilled only when the count does not match.
				if (DurCombo.Items.Count != 6) {
					FillDurCombo(DurCombo,false);
				}

				iPos = RegUtilAs.GetRegSettingLong(SZ_rhyDur, 2);
				// At 240 ticks per quarter note or less, finer indexes are capped. Resolution
				// index 3 is 240/8 = 30 ticks, and index 4 would be 15. The roll duration cap is 5
				// because its indexes are offset by 2.
				if (iPos > 3  && SeqMgr.TicksPerQNote() <= 240) {
					iPos = 3;
				}
				UiCtrl.SetCtrlListIndex(DurCombo, iPos);
				UiCtrl.SetCtrlListIndex(ResTriplet,
					RegUtilAs.GetRegSettingLong(SZ_rhyPlet, 0));

				iPos = RegUtilAs.GetRegSettingLong(SZ_rhyRes, 2);
				if (iPos > 3  && SeqMgr.TicksPerQNote() <= 240) {
					iPos = 3;
				}
				UiCtrl.SetCtrlListIndex(ResCombo, iPos);
			}
			else {
				if (DurCombo.Items.Count != 8) {
					FillDurCombo(DurCombo,true);
				}

				iPos = RegUtilAs.GetRegSettingLong(SZ_rollDur, 2);
				if (iPos > 5  && SeqMgr.TicksPerQNote() <= 240) {
					iPos = 5;
				}
				UiCtrl.SetCtrlListIndex(DurCombo, iPos);
				UiCtrl.SetCtrlListIndex(ResTriplet,
					RegUtilAs.GetRegSettingLong(SZ_rollPlet, 0));

				iPos = RegUtilAs.GetRegSettingLong(SZ_rollRes, 2);
				if (iPos > 3  && SeqMgr.TicksPerQNote() <= 240) {
					iPos = 3;
				}
				UiCtrl.SetCtrlListIndex(ResCombo, iPos);
			}
			SetNoteDuration();
			int iInst  = TrkUtil.TrackSynth(trk);

			// sync the picker button to the active track info
			SynthProgName.Visible = (trkKind == 1);
			int iBankProg  = TrkUtil.TrackBankProg(trk);

			// no program is selected for standard percussion
			if (trkKind == 1
				&& SynthMgr.SynthDrumChan(iInst) != -1) {
				if (SynthMgr.SynthIsSfont(iInst)) {
					if (SynthMgr.SynthOfIndex(iInst).GetPercBankProgName(iBankProg) ==
						PageMgr.SZ_GMStandard)
						iBankProg = -1;
				}
				else if (! SynthMgr.SynthProgIsDrum(iInst, iBankProg)) {
					iBankProg = -1;
				}
			}
			SetSynthBankProg(trk, iInst, iBankProg);
			m_timeMax = SeqMgr.TicksDuration();
		}
	}

	/// <summary>
	/// Active non-global view
	/// </summary>
	public int ILoopActive()
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView) {
			return m_rgView[iView].ILoop;
		}
		return -1;
	}

	public bool IsLoopVisible(int iLoop)
	{
		int i;
		for (i = 0; i < m_cView; ++i) {
			if (m_rgView[i].ILoop == iLoop)
				return true;
		}
		return false;
	}

	public  ViewRoll ViewOfILoop(int iLoop)
	{
		int i;
		for (i = 0; i < m_cView; ++i) {
			if (m_rgView[i].ILoop == iLoop)
				return m_rgView[i];
		}
		return null;
	}

	public int IndexOfView(ViewRoll vr)
	{
		int i;
		for (i = 0; i < m_cView; ++i) {
			if (m_rgView[i] == vr)
				return i;
		}
		return -1;
	}

	// Notify views that a sample is about to be deleted
	public void SampleDeleted(int iSample)
	{
		for (int i = 0; i < m_cView; ++i) {
			m_rgView[i].SampleDeleted(iSample);
		}
	}

	// Notify views that a loop index changed or a loop was deleted
	public void LoopIndexChange(int iLoopOld, int iLoopNew)
	{
		// After a view is removed the next view moves into slot i, so i is stepped back so that it
		// is not skipped.
		for (int i = 0; i < m_cView; ++i) {
			if (m_rgView[i].ILoop == iLoopOld && iLoopNew == -1) {
				HideView(i, false);
				--i;
			}
			else {
				m_rgView[i].LoopIndexChange(iLoopOld, iLoopNew);
			}
		}
	}

	public void AddRestsIfNecessaryTicks(int ticks)
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView) {
			m_rgView[iView].AddRestsIfNecessaryTicks(ticks);
		}
	}

	public void ShowPosScrollView(int x, int y)
	{
		PosScrollView.Top = y;
		PosScrollView.Left = x;
		PosScrollView.Visible = true;
	}

	public void ShowVScrollView(bool fShow, int x, int y, int height)
	{
		if (fShow) {
			VScrollView.Top = y;
			VScrollView.Left = x;
			VScrollView.Height = height;
		}
		VScrollView.Visible = (fShow);
	}

	public void InvalidateBackground()
	{
		m_bmAutoredraw = null;
	}

	public void InvalidateAllViews(bool fRedrawBackground)
	{
		if (fRedrawBackground)
			m_bmAutoredraw = null;
		PageMgr.InvalidateWinIfVisible(this);
	}

	public void UpdateControls()
	{
		UiCtrl.SetCheckBox(CheckInsertMode,
			(RegUtilAs.TestRegBit(226) == false));
		CmdSnapToGridStartOn.Visible = m_fSnapToGridStart;
		CmdSnapToGridStartOff.Visible = (m_fSnapToGridStart == false);
		CmdSnapToGridDurOn.Visible = m_fSnapToGridDur;
		CmdSnapToGridDurOff.Visible = (m_fSnapToGridDur == false);
	}

	unsafe public bool GetSelection(int* ticksStart, int* ticksEnd, int* iLoop)
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView) {
			return m_rgView[iView].GetSelection(out *ticksStart, out *ticksEnd, out *iLoop);
		}
		*ticksStart = 0;
		*ticksEnd = 0;
		*iLoop = -1;
		return false;
	}

	/// <summary>
	/// Sets the scrollbar value with events suppressed, so the view moving it is not fed its own
	/// change.
	/// </summary>
	public void UpdatePosScrollView(int iPosScroll)
	{
		m_fIgnoreEvents = true;
		UiCtrl.SetCtrlValue(PosScrollView, iPosScroll);
		m_fIgnoreEvents = false;
	}

	/// <summary>
	/// Sets the tooltip only when the text changes, to avoid resetting it on every mouse move.
	/// </summary>
	public void SetToolTip(string strToolTip)
	{
		if (m_strTooltipPrev != strToolTip) {
			m_strTooltipPrev = strToolTip;
			ToolTip1.SetToolTip(this, strToolTip);
		}
	}

	/// <summary>
	/// Begins a drag only for a view in m_rgView, and records where the mouse went down. The drag
	/// index is set even when the view is not found, to -1 in that case.
	/// </summary>
	public void SplitterDragStart(ViewRoll vr, int yMouseDown)
	{
		System.Windows.Forms.Cursor cursor;

		if (vr != null) {
			int irg = IndexOfView(vr);
			m_iViewSplitterDrag = irg;
			if (irg >= 0) {
				m_ySplitterMouseDown = yMouseDown;
				m_cPixelsMovedSplitPrev = 0;
				cursor = Cursors.NoMoveVert;
				Cursor.Current = cursor;
			}
		}
	}

	public void SplitterDragEnd()
	{
		Cursor.Current = Cursors.Default;
		m_iViewSplitterDrag = -1;
	}

	private void SaveViews()
	{
		int i;

		for (i = 0; i < m_cView; ++i) {
			m_rgView[i].SaveView(true);
		}
	}

	/// <summary>
	/// Clicking the visible "On" button turns snapping off and "Off" turns it on. Start buttons
	/// change start snapping and the others change duration snapping; each registry bit stores the
	/// inverse. UpdateControls then swaps which button of each pair is visible.
	/// </summary>
	private void CmdSnapToGrid_Click(object sender, System.EventArgs e)
	{
		bool fTurnOn;
		if (sender.Equals(CmdSnapToGridStartOn) ||
			sender.Equals(CmdSnapToGridDurOn)) {
			fTurnOn = false;
		}
		else {
			fTurnOn = true;
		}

		if (sender.Equals(CmdSnapToGridStartOn) ||
			sender.Equals(CmdSnapToGridStartOff)) {
			m_fSnapToGridStart = fTurnOn;
			RegUtilAs.SetRegBitTo(208,
				(fTurnOn == false));
		}
		else {
			m_fSnapToGridDur = fTurnOn;
			RegUtilAs.SetRegBitTo(160,
				(fTurnOn == false));
		}
		UpdateControls();
	}

	/// <summary>
	/// Converts the slider's user value to the 0-127 scale, and writes the default note volume only
	/// when it differs from the stored one.
	/// </summary>
	private void SliderVolume_ValueChanged(object sender, System.EventArgs e)
	{
		int iValue = PageMgr.Vol127OfVolUser(SliderVolume.Value);
		if (RegUtilAs.GetRegSettingLong(TrkCompose.SZ_VolNoteDef, 64) != iValue) {
			RegUtilAs.SetRegSettingLong(TrkCompose.SZ_VolNoteDef, iValue);
		}
	}

	private void SliderVolume_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		TextTmp.Visible = false;
	}

	/// <summary>
	/// Shows the new value in a text box beside the slider while it is dragged.
	/// SliderVolume_MouseUp hides it again.
	/// </summary>
	private void SliderVolume_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
	{
		TextTmp.Left = SliderVolume.Right;
		TextTmp.Top = SliderVolume.Top - 1;
		TextTmp.Height = SliderVolume.Height;
		// Note that tooltips dont show when windows are not active,
		// so this is necessary
		Color infoBkColor = SystemColors.Info;
		TextTmp.BackColor = infoBkColor;
		Color ForeColor = SystemColors.InfoText;
		TextTmp.ForeColor = ForeColor;
		TextTmp.Text = Convert.ToString(e.NewValue);
		TextTmp.Visible = true;
		SliderVolume.Visible = true;
		UiCtrl.SetCtrlFocus(SliderVolume);
		SliderVolume.BringToFront();
	}

	/// <summary>
	/// When the views are taller than the area, the screen scrollbar appears at its right edge and
	/// the area narrows by its width plus 2. For example, 900 total against 600 visible leaves 300
	/// hidden and sets Maximum to 300 * 1.06 + 16 = 334. LargeChange is never below m_widthSquare.
	/// </summary>
	private void VScrollScreenUpdate()
	{
		m_rcViewsVisible.Width = ClientSize.Width;
		int iVisible = m_yHeightViewsTotal - m_rcViewsVisible.Height;
		if (iVisible <= 0) {
			VScrollScreen.Visible = false;
			VScrollScreen.Value = 0;
		}
		else {
			m_rcViewsVisible.Width = m_rcViewsVisible.Width -
				VScrollScreen.Width;
			VScrollScreen.Top = m_rcViewsVisible.Top;
			VScrollScreen.Left = m_rcViewsVisible.Width;
			VScrollScreen.Height = ClientSize.Height -
				VScrollScreen.Top;
			m_rcViewsVisible.Width = m_rcViewsVisible.Width - 2;
			VScrollScreen.Maximum = (int)(iVisible * 1.06 + 16);

			// Set large change, needs to change as we resize
			int nLargeChange = m_widthSquare;
			int cn = iVisible / 16 - (nLargeChange & iVisible);
			if (cn < nLargeChange) {
				cn = nLargeChange;
			}
			VScrollScreen.LargeChange = cn;


			VScrollScreen.Visible = true;
		}
		VScrollScreenUpdateVal();
	}

	/// <summary>
	/// Returns if the value was already applied. Otherwise it places each view in index order
	/// starting at the area top minus the scroll value, each directly below the last. For example,
	/// top 51, scroll 100 and heights 200 and 300 put the views at y -49 and 151.
	/// </summary>
	private void VScrollScreenUpdateVal()
	{
		int iView;
		int cn;
		int y;

		// Avoid scroll update on same value.
		if (m_iScrollScreenCur == VScrollScreen.Value) {
			return;
		}
		// Get scroll position one time.
		m_iScrollScreenCur = VScrollScreen.Value;

		y = m_rcViewsVisible.Top - m_iScrollScreenCur;
		for (iView = 0; iView < m_cView; ++iView) {
			cn = m_rgView[iView].GetHeight();

			m_rgView[iView].SetExtent(m_rcViewsVisible.Left, y,
				m_rcViewsVisible.Width, cn);

			// change the projected "y"
			y = cn + y;
		}
		InvalidateAllViews(true);
	}

	private void VScrollScreen_ValueChanged(object sender, System.EventArgs e)
	{
		VScrollScreenUpdateVal();
	}

	private void ZoomIn_Click(object sender, System.EventArgs e)
	{
		SetZoom(m_widthSquare << 1);
	}

	private void ZoomOut_Click(object sender, System.EventArgs e)
	{
		SetZoom(m_widthSquare / 2);
	}

	/// <summary>
	/// Relayouts only on a real change. Zoom in stays enabled below 16 scaled pixels and zoom out
	/// above 4. Since AfterConstructed starts at 16, only zoom out is enabled at first, and halving
	/// goes 16, 8, 4.
	/// </summary>
	private void SetZoom(int widthGrid)
	{
		if (m_widthSquare != widthGrid) {
			m_widthSquare = widthGrid;
			Layout();
		}
		ZoomIn.Enabled = m_widthSquare < MDI.ScaleX(16);
		ZoomOut.Enabled = m_widthSquare > MDI.ScaleX(4);
	}



	/// <summary>
	/// Places Help, then Cancel, then OK from the right edge leftward with 5-pixel gaps and 5
	/// pixels above the bottom. The screen scrollbar's width is skipped when it shows.
	/// </summary>
	private void LocateOkBtn()
	{
		int xx;
		int yy;

		xx = -5 - CmdHelp.Width;
		xx = ClientSize.Width + xx;
		if (VScrollScreen.Visible) {
			xx = xx - VScrollScreen.Width;
		}
		CmdHelp.Left = xx;
		xx = -5 - CmdCancel.Width + xx;
		CmdCancel.Left = xx;
		xx = -5 - CmdOK.Width + xx;
		CmdOK.Left = xx;

		yy = -5 - CmdHelp.Height;
		yy = ClientSize.Height + yy;
		CmdHelp.Top = yy;
		CmdCancel.Top = yy;
		CmdOK.Top = yy;

		CmdHelp.Enabled = true;
	}

	/// <summary>
	/// Sets images, colours and combo contents, registers this as the active instance and sets
	/// defaults. These are zoom 16 scaled pixels, division 2, resolution index 2 and tuplet index
	/// 0, with no views and no active view. It stops early, after the assertion, when past the
	/// running state.
	/// </summary>
	private void AfterConstructed()
	{
		System.Drawing.Color c;

		// force top left left corner for visibility in MDI rectangle
		ViewerCombo.Location = new Point(4 - ViewerCombo.Margin.Left, 1);

		if (AddinMgr.g_handlerMultiView != null) {
			ShowLoops.Text = "Show Tracks...";
		}

		c = astudio.g.Core.BackColor;
		BackColor = c;
		
		// shouldn't have to do this.
		m_ptrkRollActive = this;

		SetStyle(ControlStyles.Opaque, true);

		PosScrollView.Maximum = 1073741823;

		InsertRest.Image = ImgUtil.ImageRsrc(40);
		ZoomIn.Image = ImgUtil.ImageRsrc(41);
		ZoomOut.Image = ImgUtil.ImageRsrc(42);
		CmdSnapToGridStartOff.Image = ImgUtil.ImageRsrc(69);
		CmdSnapToGridStartOn.Image = ImgUtil.ImageRsrc(70);
		CmdSnapToGridDurOff.Image = ImgUtil.ImageRsrc(43);
		CmdSnapToGridDurOn.Image = ImgUtil.ImageRsrc(44);

		PageMgr.CheckCursor(CheckInsertMode);
		PageMgr.CheckCursor(CheckLockScore);

		m_bmAutoredraw = null;

		if (g.State() > g.GSTATE_Running) {
			ErrMgr.DebugAssertFalseUlc(1280);
			return;
		}

		LocalizeGen.LocalizeForm(this);

		m_cView = 0;
		m_rcViewsVisible.X = 0;
		m_rcViewsVisible.Y = CmdAddSound.Top + MDI.ScaleY(26);
		m_rcViewsVisible.Width = ClientSize.Width;
		m_rcViewsVisible.Height = ClientSize.Height - m_rcViewsVisible.Y;
		m_iViewActive = -1;
		int iResBase = MDI.ScaleX(16);

		m_widthSquare = iResBase;

		SetZoom(iResBase);

		m_iOctaveBase = RegUtilAs.GetRegSettingLong(SZ_PRB, 3);

		m_lDivResolution = 1;
		m_iScaleDotted = 1;

		// ignore events while the viewer combo is filled
		m_fIgnoreEvents = true;

		// Events stay suppressed while the viewer list fills, so selecting items does not switch
		// editors.
		PageMgr.InstrumentViewerFillCombo(ViewerCombo, this.ToolTip1);

		m_fIgnoreEvents = false;

		m_iViewSplitterDrag = -1;

		SliderVolume.Maximum = PageMgr.VolUserOfVol127(127);
		FillTripletList(ResTriplet);
		FillTripletList(DurTriplet);
		UiCtrl.SetCtrlListIndex(ResTriplet, 0);
		UiCtrl.SetCtrlListIndex(DurTriplet, 0);

		//handle div resolution 
		m_iResNoteDiv = 2;

		FillDurCombo(ResCombo,false);
		UiCtrl.SetCtrlListIndex(ResCombo, 2);


		SeqMgr.TimeSigComboInit(TimeSigCombo);

		UpdateTempo();
	}

	private void CmdMixer_Click(object sender, System.EventArgs e)
	{
		PageMgr.ShowMixer();
	}

	private void CmdOK_Click(object sender, System.EventArgs e)
	{
		Close();
	}

	private void CmdCancel_Click(object sender, System.EventArgs e)
	{
		m_fCancel = true;
		this.Hide();
	}

	private void CmdHelp_Click(object sender, System.EventArgs e)
	{
		LogUtil1.LogControlClick(CmdHelp);
		PageMgr.ShowHtmlHelpInNewWindow("WdRhy");
	}

	/// <summary>
	/// Adds the same six tuplet entries to both tuplet combos; the handlers read each entry's item
	/// data.
	/// </summary>
	private void FillTripletList(System.Windows.Forms.ComboBox cb)
	{
		Localize1.CtrlAddItemIds(cb, 366, 2);
		Localize1.CtrlAddItemIds(cb, 367, 2);
		Localize1.CtrlAddItemIds(cb, 368, 3);
		Localize1.CtrlAddItemIds(cb, 369, 6);
		Localize1.CtrlAddItemIds(cb, 370, 10);
		Localize1.CtrlAddItemIds(cb, 371, 14);
	}

	/// <summary>
	/// Clears and refills the list. With fIncludeWholeNote it gets 8 entries, two before the 6
	/// shared ones, which is why roll-mode duration indexes are offset by 2.
	/// </summary>
	void FillDurCombo(System.Windows.Forms.ComboBox cb, bool fIncludeWholeNote)
	{
		cb.Items.Clear();
		if (fIncludeWholeNote) {
			Localize1.CtrlAddItemIds(cb, 378, 0);
			Localize1.CtrlAddItemIds(cb, 379, 0);
		}
		Localize1.CtrlAddItemIds(cb, 380, 0);
		Localize1.CtrlAddItemIds(cb, 381, 0);
		Localize1.CtrlAddItemIds(cb, 382, 0);
		Localize1.CtrlAddItemIds(cb, 383, 0);
		Localize1.CtrlAddItemIds(cb, 384, 0);
		Localize1.CtrlAddItemIds(cb, 385, 0);
	}

	/// <summary>
	/// Grid duration comes from the resolution index. Note duration is twice the note resolution's
	/// ticks divided by the tuplet item data, and times 3/2 when the second tuplet entry is chosen.
	/// At 480 ticks per quarter note, resolution 0 gives 960/2 = 480, or 960/3 = 320 with division
	/// 3, or 720 with the second entry.
	/// </summary>
	private void SetNoteDuration()
	{
		if (DurTriplet.SelectedIndex >= 0) {
			int ires = UiCtrl.ItemDataOfSelectedIndex(DurTriplet);

			m_durationGrid = DurationOfCombo(m_iResolutionGrid);

			if (ires > 0) {
				m_durationNote = (DurationOfCombo(m_iResolutionNote) << 1) / ires;

				if (DurTriplet.SelectedIndex == 1) {
					m_durationNote = (m_durationNote * 3) / 2;
				}
			} else {
				ErrMgr.DebugAssertFalseUlc(1279);
			}
			WarnIfGridTooSmall();
		}
	}

	/// <summary>
	/// Warns once when either duration is under 24 ticks at fewer than 960 ticks per quarter note.
	/// </summary>
	private void WarnIfGridTooSmall()
	{
		if (! m_fWarnedGridToSmall) {
		    if (m_durationNote < 24 || m_durationGrid < 24) {
			    if (SeqMgr.TicksPerQNote() < 960) {
					ErrMgr.MsgWarning0(
					"To accurately display and play a grid with such short notes, you should:\r\n" +
					" o  Select the menu View / Options\r\n" +
					" o  Select the MIDI tab\r\n" +
					" o  Set MIDI ticks per quarter note to 960\r\n" +
					" o  Select New from the File menu");
				    m_fWarnedGridToSmall = true;
			    }
		    }
		}
	}

	/// <summary>
	/// Negative indexes multiply a quarter note's ticks and positive ones divide them. At 480
	/// ticks, -2 gives 1920 and 3 gives 60. A shift that yields a non-positive divisor, such as 1
	/// &lt;&lt; 31, falls back to 1.
	/// </summary>
	private int DurationOfCombo(int iCombo)
	{
		if (iCombo < 0) {
			return SeqMgr.TicksPerQNote() * (1 << -iCombo);
		}
		else {
			int denominator = (1 << iCombo);
			if (denominator <= 0) {
				denominator = 1;
			}
			return SeqMgr.TicksPerQNote() / denominator;
		}
	}

	/// <summary>
	/// Lays out the second toolbar row from left to right after the add-sound button. The loop
	/// button is left out in modal mode.
	/// </summary>
	private void LocateButtons()
	{
		int xx;

		if (g.State() <= g.GSTATE_Running) {
			xx = CmdAddSound.Right + 2;

			// hide when modal
			if (! IsModal()) {
				ShowLoops.Left = xx;
				xx = ShowLoops.Width + xx + 2;
				ShowLoops.Visible = true;
			}
			else {
				ShowLoops.Visible = false;
			}

			CmdEditSamples.Left = xx;
			CheckInsertMode.Left = CmdEditSamples.Right + 4;
			CheckLockScore.Left = CheckInsertMode.Right + 4;
		}
	}

	private int MyITrackActive()
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView) {
			return m_rgView[iView].TrackIndex;
		}
		return -1;
	}

	/// <summary>
	/// While playing, only the main track view updates when no loop plays, and only the playing
	/// loop's view updates when one does. When stopped, views holding a local position are skipped.
	/// </summary>
	private void UpdatePos(bool fForceTop)
	{
		int i;
		ViewRoll vr;
		int iLoop;
		int iLoopPlaying;
		bool fPlaying = RecPlay.IsPlaying();
		iLoopPlaying = LoopMgr.ILoopPlaying();

		for (i = 0; i < m_cView; ++i) {
			vr = m_rgView[i];
			iLoop = vr.ILoop;
			// while playing, update only the main track view when the
			// main track plays, or the view of the loop that is playing.
			if (fPlaying) {
				if (! ((!LoopMgr.IsLoop(iLoop) && iLoopPlaying == -1) || iLoop == iLoopPlaying)) {
					continue;
				}
			} else if (vr.IsPosLocal) {
				// relevant views have valid local pos set right before we get
				// here
				continue;
			}
			m_rgView[i].UpdatePos(m_ticksPos, fForceTop);
		}
	}

	/// <summary>
	/// Brings the active view's position up to date before it recomputes scrollbars, so a changed
	/// grid or zoom keeps the cursor on screen.
	/// </summary>
	private void SetViewsScroll()
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView) {
			// We need to update our active view's local position so
			// that new zoom levels are able to keep the cursor on the screen.
			// We could get here before the playback cursor has been updated.
			if (!m_rgView[iView].IsPosLocal)
				m_rgView[m_iViewActive].UpdatePos(PosMgr.GetPosTicks(), true);

			// refresh scrollbars with different screen measures
			m_rgView[m_iViewActive].SetScroll();
		}
	}

	/// <summary>
	/// y is the movement since the previous mouse move. For example, pressing at 200 with 5 pixels
	/// already applied and moving to 212 gives 7, and the applied total becomes 12. The views from
	/// the dragged one upward are offered this change. A shrink then hands the pixels freed,
	/// cDeltaChange, to the views below until none remain.
	/// </summary>
	private void SplitterDragMouseMove(MouseEventArgs e)
	{
		int y;
		int rbChange;
		int dstep;
		int i;
		int cDeltaChange;
		int deltaAdd;
		int dydThutm;

		cDeltaChange = 0;
		dydThutm = m_cPixelsMovedSplitPrev;
		y = e.Y - dydThutm - m_ySplitterMouseDown;


		if (y != 0) {
			m_cPixelsMovedSplitPrev = dydThutm + y;
			dstep = 1;
			if (y <= 0) {
				dstep = -dstep;
			}
			rbChange = dstep;

			// give pixels to the views above the splitter
			for (i = m_iViewSplitterDrag; i >= 0; --i) {
				if ((deltaAdd = m_rgView[i].SplitterAdd(y)) != 0) {
					cDeltaChange = cDeltaChange - deltaAdd;
					y = y - deltaAdd;
					if (rbChange * y >= 0)
						break;
				}
			}

			// reclaim pixels from others and take from below
			if (y < 0) {
				for (i = m_iViewSplitterDrag + 1; i < m_cView; ++i) {
					if (cDeltaChange <= 0)
						break;
					cDeltaChange = cDeltaChange - m_rgView[i].SplitterAdd(cDeltaChange);
				}
			}
			MDI.LayoutForms();
		}
	}

	/// <summary>
	/// Returns the first view whose region contains y, or -1.
	/// </summary>
	private int IViewOfY(int y)
	{
		for (int i = 0; i < m_cView; ++i) {
			if (m_rgView[i].IsYPartOfView(y)) {
				return i;
			}
		}
		return -1;
	}

	private bool IsViewScrolledIntoView(int iView)
	{
		if (iView >= 0 && iView < m_cView) {
			System.Drawing.Rectangle r = m_rgView[iView].Extent;
			return m_rcViewsVisible.IntersectsWith(r);
		}
		return false;
	}

	/// <summary>
	/// Computes the scroll value that brings the view's top to the area top, then relayouts. For
	/// example, area top 51, scroll 100 and view top 400 give 449. Values outside 0 to Maximum are
	/// ignored.
	/// </summary>
	private void ScrollViewIntoView(int iView)
	{
		if (iView >= 0 && iView < m_cView) {
			int i;
			System.Drawing.Rectangle r = m_rgView[iView].Extent;

			int yOffset = m_iScrollScreenCur - m_rcViewsVisible.Top;
			i = r.Top + yOffset;
			if (i >= 0 && i <= VScrollScreen.Maximum) {
				UiCtrl.SetCtrlValue(VScrollScreen, i);
				Layout1(true);
			}
		}
	}

	/// <summary>
	/// Shown only when sounds were added, the view has more sounds than rows shown, and the user
	/// has not chosen to hide this message; that choice sets bit 212.
	/// </summary>
	private void PromptScrollToTopForNewSounds(int cNonMidiNotesPrev, ViewRoll vrActive)
	{
		if (!RegUtilAs.TestRegBit(212) &&
			cNonMidiNotesPrev < vrActive.CNonMidiNotes() &&
			vrActive.CInst() > vrActive.CInstShow())
		{
			var msg = new DlgMsg(2);
			msg.AddLine("Scroll to the top of the grid to see the new sounds");
			msg.ShowFormCentered();
			if (msg.DontShowAgainPressed()) {
				RegUtilAs.SetRegBit(212);
			}
		}
	}

	/// <summary>
	/// Opens the track program picker at the label's position. It is ignored while playing or
	/// recording, or when no view is active.
	/// </summary>
	private void SynthProgName_Click(object sender, System.EventArgs e)
	{
		if (! RecPlay.IsPlayingOrRecording() && m_iViewActive >= 0) {
			int iTrack = MyITrackActive();
			if (iTrack != -1) {
				SynthMgr.PromptTrackSynthBankProg(iTrack,
					SynthProgName.Top, SynthProgName.Left);
			}
		}
	}

	/// <summary>
	/// Applies the chosen signature from the start of the measure that holds the active view's
	/// position. It is skipped while MyUpdateTimeSig sets the combo.
	/// </summary>
	private void TimeSigCombo_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		LogUtil1.LogControlClick(TimeSigCombo);
		if (!m_fIgnoreEvents) {
			int iview = m_iViewActive;

			if (iview >= 0 && iview < m_cView) {
				ITrack trk = LoopMgr.TrackOfLoop(m_rgView[iview].ILoop);

				// start of the measure at the current location
				int ticksMeasureStart, ticksPos;
				ticksPos = m_rgView[m_iViewActive].GetTicksPos();
				ticksMeasureStart = TrkUtil.TrackMeasureStart1(
					trk, ticksPos);

				SeqMgr.SetTimeSigCombo(LoopMgr.TrackOfLoop(m_rgView[m_iViewActive].ILoop),
					ticksMeasureStart, TimeSigCombo);
			}
		}
	}

	// Triplet selector combo -----------------
	private void ResTriplet_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		LogUtil1.LogControlClick(ResTriplet);

		int dotted, ires;
		if (ResTriplet.SelectedIndex >= 0) {
			m_iResNoteDiv = UiCtrl.ItemDataOfSelectedIndex(ResTriplet);
		}
		m_iScaleDotted = 1;
		if (ResTriplet.SelectedIndex == 1) {
			m_iScaleDotted = 3;
		}
		// For divisions above 2, the grid index is raised by one when the note is as fine as the
		// grid and the division is 3, then clamped to the ResCombo range. A note longer than a
		// quarter with division 3 first resets DurCombo to index 2.
		if (m_iResNoteDiv > 2) {
			if (m_iResolutionNote < 0 && m_iResNoteDiv == 3) {
				// Compensate 6 tuplets and 10-tuplets for triplets duration
				UiCtrl.SetCtrlListIndex(DurCombo, 2);
			}
			// "Downgrade": Cannot have a higher resolution note duration, so change it.
			ires = m_iResolutionGrid;
			dotted = ires;
			if (m_iResolutionNote >= ires && m_iResNoteDiv == 3) {
				// Compensate Grid resolution for triplets
				++dotted;
			}
			if (dotted < 0) {
				dotted = 0;
			}
			if (dotted >= ResCombo.Items.Count) {
				dotted = ResCombo.Items.Count - 1;
			}
			UiCtrl.SetCtrlListIndex(ResCombo, dotted);
		}

		if (m_fRhythmTrack) {
			RegUtilAs.SetRegSettingLong(SZ_rhyPlet, ResTriplet.SelectedIndex);
		}
		else {
			RegUtilAs.SetRegSettingLong(SZ_rollPlet, ResTriplet.SelectedIndex);
		}

		// Recomputes the divisions per quarter note, then note duration, scrollbars and the
		// background in turn.
		m_lDivResolution = (1 << m_iResolutionGrid) * m_iResNoteDiv / 2;

		SetNoteDuration();
		SetViewsScroll();
		InvalidateAllViews(true);
	}

	private void DurTriplet_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		LogUtil1.LogControlClick(ResTriplet);
		SetNoteDuration();
	}

	/// <summary>
	/// Cached controller displays are flushed first because they depend on the grid. The note
	/// duration index, offset by 2 outside rhythm tracks, is lowered so the note is never finer
	/// than the grid. For example, roll grid index 3 caps DurCombo at 5.
	/// </summary>
	private void ResCombo_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		LogUtil1.LogControlClick(ResCombo);

		int ires;
		CtrlUtl.FlushControllers();

		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView)
		{
			// cached display of controllers must be flushed whenever
			// resolution changes.
			m_rgView[iView].UpdateAutom();
		}
		ires = ResCombo.SelectedIndex;
		m_iResolutionGrid = ires;
		m_lDivResolution = m_iResNoteDiv * (1 << ires) / 2;
		m_durationGrid = DurationOfCombo(ires);

		// Change note resolution to stay consistent with the grid resolution
		if (m_fRhythmTrack == false) {
			ires += 2;
		}
		if (DurCombo.SelectedIndex > ires && ires < DurCombo.Items.Count) {
			UiCtrl.SetCtrlListIndex(DurCombo, ires);
		}
		if (m_fRhythmTrack) {
			RegUtilAs.SetRegSettingLong(SZ_rhyRes, ResCombo.SelectedIndex);
		}
		else {
			RegUtilAs.SetRegSettingLong(SZ_rollRes, ResCombo.SelectedIndex);
		}
		SetViewsScroll();
		InvalidateAllViews(true);

		if (PageMgr.IsFormVisible(19)) {
			(PageMgr.FormOf(19) as Autom).
				RefreshCtrls(true);
		}

		WarnIfGridTooSmall();
	}


	/// <summary>
	/// Outside rhythm tracks the index is shifted down by 2. A note longer than a quarter note
	/// resets a division-3 tuplet choice. The grid is then raised to at least the note resolution,
	/// or, when unchanged with divisions above 2, the views are redrawn.
	/// </summary>
	private void DurCombo_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		LogUtil1.LogControlClick(ResCombo);

		int ires;
		ires = DurCombo.SelectedIndex;
		m_iResolutionNote = ires;
		if (m_fRhythmTrack) {
			RegUtilAs.SetRegSettingLong(SZ_rhyDur, DurCombo.SelectedIndex);
		}
		else {
			ires = ires - 2;
			m_iResolutionNote = ires;
			if (ires < 0 && m_iResNoteDiv == 3) {
				// Compensate 6 tuplets and 10-tuplets for triplets duration
				UiCtrl.SetCtrlListIndex(ResTriplet, 0);
			}
			RegUtilAs.SetRegSettingLong(SZ_rollDur, DurCombo.SelectedIndex);
		}

		// "Downgrade": The grid should not be shorter than the note resolution
		ires = m_iResolutionNote;
		if (ResCombo.SelectedIndex < ires && ResCombo.Items.Count > ires) {
			UiCtrl.SetCtrlListIndex(ResCombo, ires);
		}
		else {
			if (m_iResNoteDiv > 2) {
				// Update the color mask for triplets
				InvalidateAllViews(true);
			}
		}
		SetNoteDuration();
	}

	/// <summary>
	/// Ignored while a samples dialog or wave editor is open. For each dialog entry in order, it
	/// hides views now unselected and adds views for newly selected loops, creating a loop on the
	/// active track for entry -1. Kept views move up to their selection rank, so views follow the
	/// dialog order. Layout runs only when something changed.
	/// </summary>
	private void ShowLoops_Click(object sender, System.EventArgs e)
	{
		int i;
		bool fChanged = false;

		// Protect all editing operations while we do this, page is a MODELESS mdi child
		if (DlgSamples.DlgSamplesVisible() == null &&
			TrkWave.Active() == null) {
			int iPosDisp;
			int iMt2ToShow;

			// ------- Determine loops to view
			DlgShowLoops dlg = new DlgShowLoops();
			MDI.SetTopLeftWithinMDI(dlg, ShowLoops);

			if (dlg.ShowDlg(MyITrackActive())) {
				int cTracks = dlg.LoopsToViewList.Items.Count;
				int cTracksSelected;

				for (cTracksSelected = 0, i = 0;
					i <= cTracks - 1; ++i) {
					int iLoop = UiCtrl.ItemDataOfIndex(
						dlg.LoopsToViewList, i);

					// Do we already show this one?
					iPosDisp = 0;
					int cViewsAlreadyShown = m_cView;
					while (iPosDisp < m_cView) {
						if (m_rgView[iPosDisp].ILoop == iLoop)
							break;
						++iPosDisp;
					}
					int cAlreadyShown = cViewsAlreadyShown;

					// We do show this one already
					if (iPosDisp < cAlreadyShown) {
						if (! UiCtrl.IsItemSelected(dlg.LoopsToViewList, i)) {
							// Close the loop view, since not
							// selected anymore.
							LoopMgr.InvalidateLoop(m_rgView[iPosDisp].ILoop, true);

							// Hide the view that was created
							HideView(iPosDisp, false);
							fChanged = true;
						}
						else {
							// Keep the views in the order of the selection.
							if (iPosDisp < cTracksSelected)
							{
								// Inactivate first.
								int irgActivePrev;
								if ((irgActivePrev = m_iViewActive) >= 0 && irgActivePrev < m_cView) {
									m_rgView[irgActivePrev].FocusChange(false);
								}

								// We do not care to reset active view,
								// since we are now moving a view around.
								m_iViewActive = -1;

								var vrMove = m_rgView[iPosDisp];

								int irg4;
								// Shifts the views from iPosDisp up to the rank down by one, then
								// puts the moved view at rank cTracksSelected.
								for (irg4 = iPosDisp; irg4 <= cTracksSelected - 1; ++irg4) {
									m_rgView[irg4] = m_rgView[irg4 + 1];
								}
								m_rgView[cTracksSelected] = vrMove;

								fChanged = true;
							}
							++cTracksSelected;
						}
					}
					else {
						if (UiCtrl.IsItemSelected(dlg.LoopsToViewList, i)) {
							// ..Display a new loop

							// User has asked to create a loop and
							// show it.
							if (iLoop == -1) {
								// starting on the current main track
								iMt2ToShow = MyITrackActive();
								if (iMt2ToShow == -1)
									continue;

								iLoop = LoopMgr.CreateNewLoop(iMt2ToShow, true,
									-1, true, true, true);
								if (iLoop == -1)
									continue;
							}

							AddView(iLoop);
							LoopMgr.InvalidateLoop(iLoop, true);

							fChanged = true;
							++cTracksSelected;
						}
					}
				}

				// Ensure there is an active view
				if (m_iViewActive == -1 && m_cView > 0) {
					fChanged = true;
				}
			}
			dlg.Close();

			if (fChanged) {
				Layout();
			}
		}
	}

	private void CmdAddSound1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
	{
	}

	private void CmdAddSound1_Click(object sender, System.EventArgs e)
	{
		ShowAddSoundsDialog();
		if (g.State() <= g.GSTATE_Running) {
			UiCtrl.SetCtrlFocus(CmdAddSound);
		}
	}

	private void CmdAddSound_Click(object sender, System.EventArgs e)
	{
		ShowAddSoundsDialog();
	}

	/// <summary>
	/// Any key other than Alt suppresses the selection handler, so arrowing through the list does
	/// not switch editors; KeyUp clears the flag.
	/// </summary>
	private void ViewerCombo_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
	{
		if (e.KeyCode != System.Windows.Forms.Keys.Menu && !e.Alt) {
			m_fIgnoreEvents = true;
		}
	}

	private void ViewerCombo_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
	{
		// ensure this is only for mouse clicks, not key navigate
		if (ViewerCombo.SelectedIndex != 1) {
			UiCtrl.SetCtrlListIndex(ViewerCombo, 1);
		}
		m_fIgnoreEvents = false;
	}

	/// <summary>
	/// Index 1 stays in this editor. Picking another entry first renders loops to tracks. When the
	/// track still has loops, the user must agree to flatten them; otherwise the combo returns to
	/// index 1 and no switch happens.
	/// </summary>
	private void ViewerCombo_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		int iTrack = MyITrackActive();
		if (iTrack != -1 && !m_fIgnoreEvents) {
			if (ViewerCombo.SelectedIndex != 1) {
				LoopMgr.LoopsRenderToTracks(true);
				if (LoopMgr.DoesTrackHaveLoops(iTrack)) {
					if (ErrMgr.MsgPromptStr(
					"This track contains loops which will be merged into the track and lost if you continue.\r\n" +
					"Do you still want to change to a Staff view?", MessageBoxButtons.YesNo) == DialogResult.Yes) {
						LoopMgr.ExplodeAndFlattenTrack(iTrack);
					}
					else {
						ViewerCombo.SelectedIndex = 1;
					}
				}
			}
			if (ViewerCombo.SelectedIndex != 1) {
				PageMgr.InstrumentViewerClick(
					ViewerCombo.SelectedIndex);
			}
		}
	}

	/// <summary>
	/// While the thumb is still moving, the view may delay updating its references; only EndScroll
	/// triggers a full update.
	/// </summary>
	private void PosScrollView_Scroll(object sender,
		System.Windows.Forms.ScrollEventArgs e)
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView) {
			bool fDelayUpdateReferences = (e.Type !=
				ScrollEventType.EndScroll);

			// handle scroll and pass value also
			m_rgView[m_iViewActive].PosScrollChanging(e.NewValue,
				fDelayUpdateReferences);
		}
	}

	private void VScrollView_ValueChanged(object sender, System.EventArgs e)
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView) {
			m_rgView[m_iViewActive].
				HandleVScrollView(VScrollView.Value);
		}
	}

	private void VScrollView_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
	{
		int iView = m_iViewActive;
		if (iView >= 0 && iView < m_cView) {
			m_rgView[m_iViewActive].HandleVScrollView(e.NewValue);
		}
	}
}
}
